/*
 * Stand-in for the WPF platform provider of Caliburn.Micro's WPF package. Set as
 * PlatformProvider.Current by a program's bootstrapper, it runs property-change notices and
 * Execute calls on the application's dispatcher, and its close action closes the window of a
 * screen's attached view, with the dialog result when one is given.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;

namespace Caliburn.Micro
{
    public class XamlPlatformProvider : IPlatformProvider
    {
        private readonly Dispatcher _dispatcher = Application.Current.Dispatcher;

        public bool InDesignMode => DesignerProperties.GetIsInDesignMode(new DependencyObject());

        public bool PropertyChangeNotificationsOnUIThread => true;

        public void BeginOnUIThread(Action action) => _dispatcher.BeginInvoke(action);

        public Task OnUIThreadAsync(Func<Task> action) => _dispatcher.InvokeAsync(action).Task.Unwrap();

        public void OnUIThread(Action action)
        {
            if (_dispatcher.CheckAccess())
                action();
            else
                _dispatcher.Invoke(action);
        }

        /// <summary>
        /// Returns the view as given; Caliburn.Micro's provider returns the content of a view that
        /// is marked as generated.
        /// </summary>
        public object GetFirstNonGeneratedView(object view) => view;

        public void ExecuteOnFirstLoad(object view, Action<object> handler)
        {
            if (view is FrameworkElement element && !element.IsLoaded)
            {
                RoutedEventHandler loaded = null;
                loaded = (s, e) =>
                {
                    element.Loaded -= loaded;
                    handler(view);
                };
                element.Loaded += loaded;
            }
            else
                handler(view);
        }

        public void ExecuteOnLayoutUpdated(object view, Action<object> handler)
        {
            if (view is FrameworkElement element)
            {
                EventHandler updated = null;
                updated = (s, e) =>
                {
                    element.LayoutUpdated -= updated;
                    handler(view);
                };
                element.LayoutUpdated += updated;
            }
        }

        public Func<CancellationToken, Task> GetViewCloseAction(object viewModel, ICollection<object> views, bool? dialogResult)
        {
            return cancellationToken =>
            {
                // Caliburn.Micro calls a Close method or clears IsOpen on the view itself; this
                // uses the window that holds any attached element, and does nothing if there is
                // none.
                var window = views.OfType<DependencyObject>().Select(v => v as Window ?? Window.GetWindow(v)).FirstOrDefault(w => w != null);
                if (window != null)
                {
                    if (dialogResult.HasValue)
                        window.DialogResult = dialogResult;
                    else
                        window.Close();
                }
                return Task.CompletedTask;
            };
        }
    }
}
