/*
 * On every Loaded event, sets its content to the instance of ContentType from the SimpleIoc
 * default container, so ContentType must be set before loading. The one instance moves from the
 * cache that held it before, as a template shown again builds a new cache.
 */
using GalaSoft.MvvmLight.Ioc;
using System;
using System.Windows;
using System.Windows.Controls;

namespace IOGuide2.View.Controls
{
    public class ViewCache : UserControl
    {
        public Type ContentType { get; set; }

        public ViewCache()
        {
            Loaded += OnLoaded;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            var view = SimpleIoc.Default.GetInstance(ContentType);
            if (view is FrameworkElement { Parent: ContentControl holder } && holder != this)
            {
                holder.Content = null;
            }
            Content = view;
        }
    }
}
