/*
 * Drag adorner for an IO item that, while hovering over a list view, puts the dragged item into
 * the list's bound collection, hides the row generated for it and draws a placeholder adorner over
 * that row's image. RemoveFromListView undoes both steps, using the _sourceAdorner reference that
 * AddToListView stored. Calls are expected in pairs: AddToListView on entering the list,
 * RemoveFromListView on leaving it.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Imaging;
using CommonServiceLocator;
using IOGuide2.Core.Extensions;
using IOGuide2.Core.Models;
using IOGuide2.Core.Services;
using IOGuide2.View.Controls;

namespace IOGuide2.View.Adorners
{
    public class IODragAdorner : ModuleDragAdorner<SolmetorIO>
    {
        /// <summary>
        /// Placeholder adorner attached by AddToListView; it is null when no placeholder is
        /// currently shown.
        /// </summary>
        private IOSourceAdorner _sourceAdorner;

        /// <summary>
        /// Collection the list view is bound to; the dragged item is added to it and removed from
        /// it.
        /// </summary>
        public ObservableCollection<SolmetorIO> ItemsSource { get; }

        public IODragAdorner(UIElement adornedElement, SolmetorIO io, ObservableCollection<SolmetorIO> itemsSource, Point offset)
            : base(adornedElement, io, offset)
        {
            ItemsSource = itemsSource ?? throw new ArgumentNullException("itemsSource");
        }

        protected override BitmapImage GetModuleImage(SolmetorIO module)
        {
            // The null-conditional call yields a null image when the locator returns no image
            // service.
            return ServiceLocator.Current.GetInstance<IImageService>()?.GetIOImage(module);
        }

        public void AddToListView(NAListView naListView)
        {
            try
            {
                // Returning early when the item is already present stops a repeated call from
                // inserting it twice.
                if (!ItemsSource.Contains(Module))
                {
                    ItemsSource.Add(Module);

                    // ContainerFromItem returns null when no row has been generated for the item
                    // yet, and in that case no placeholder is drawn.
                    if (naListView.ItemContainerGenerator.ContainerFromItem(Module) is ListViewItem listViewItem)
                    {
                        // Forcing layout gives the new row and its image a real RenderSize, which
                        // IOSourceAdorner reads in its constructor.
                        listViewItem.UpdateLayout();
                        // Hidden, unlike Collapsed, keeps the row's space in the layout.
                        listViewItem.Visibility = Visibility.Hidden;

                        Image image = listViewItem.FindChild<Image>("IOImage");

                        _sourceAdorner = new IOSourceAdorner(image);

                        AdornerLayer adornerLayer = AdornerLayer.GetAdornerLayer(image);

                        // GetAdornerLayer returns null when the image has no adorner layer above
                        // it; the adorner is then simply not shown.
                        if (adornerLayer != null)
                        {
                            adornerLayer.Add(_sourceAdorner);
                        }
                    }
                }
            }
            catch
            {
            }
        }

        public void RemoveFromListView()
        {
            if (_sourceAdorner != null)
            {
                AdornerLayer adornerLayer = AdornerLayer.GetAdornerLayer(_sourceAdorner.AdornedElement);

                if (adornerLayer != null)
                {
                    adornerLayer.Remove(_sourceAdorner);
                }

                // Clearing the reference makes a second call skip the detach step.
                _sourceAdorner = null;
            }

            if (ItemsSource.Contains(Module))
            {
                ItemsSource.Remove(Module);
            }
        }
    }
}
