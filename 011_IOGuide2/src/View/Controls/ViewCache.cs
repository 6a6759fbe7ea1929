/*
 * On every Loaded event, sets its content to the instance of ContentType from the SimpleIoc
 * default container, so ContentType must be set before loading.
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
            Content = SimpleIoc.Default.GetInstance(ContentType);
        }
    }
}
