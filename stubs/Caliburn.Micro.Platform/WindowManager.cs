/*
 * Stand-in for the window manager of Caliburn.Micro's WPF package, which is not served for
 * Caliburn.Micro.Core 5. It finds a model's view by name (Ns.ViewModels.XViewModel becomes
 * Ns.Views.XView in the model's assembly), puts a view that is no window into one, sets the data
 * context, binds the title to DisplayName unless the view sets one, copies the settings onto the
 * window's properties of the same names, attaches the window to an IViewAware model (so that
 * TryCloseAsync closes it) and shows it, as a modal dialog owned by the active window or as a
 * plain window.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Data;

namespace Caliburn.Micro
{
    public interface IWindowManager
    {
        Task<bool?> ShowDialogAsync(object rootModel, object context = null, IDictionary<string, object> settings = null);
        Task ShowWindowAsync(object rootModel, object context = null, IDictionary<string, object> settings = null);
    }

    public class WindowManager : IWindowManager
    {
        public Task<bool?> ShowDialogAsync(object rootModel, object context = null, IDictionary<string, object> settings = null)
        {
            var owner = Application.Current.Windows.OfType<Window>().FirstOrDefault(w => w.IsActive);
            var window = CreateWindow(rootModel, context, settings);
            if (owner != null)
            {
                window.Owner = owner;
                window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            }
            return Task.FromResult(window.ShowDialog());
        }

        public Task ShowWindowAsync(object rootModel, object context = null, IDictionary<string, object> settings = null)
        {
            CreateWindow(rootModel, context, settings).Show();
            return Task.CompletedTask;
        }

        private static Window CreateWindow(object rootModel, object context, IDictionary<string, object> settings)
        {
            var modelType = rootModel.GetType();
            var viewName = modelType.FullName.Replace(".ViewModels.", ".Views.");
            if (viewName.EndsWith("ViewModel"))
                viewName = viewName.Substring(0, viewName.Length - "Model".Length);
            var viewType = modelType.Assembly.GetType(viewName)
                ?? throw new InvalidOperationException("No view " + viewName + " for " + modelType.FullName);

            var view = Activator.CreateInstance(viewType);
            var window = view as Window ?? new Window { Content = view, SizeToContent = SizeToContent.WidthAndHeight };
            window.DataContext = rootModel;

            if (rootModel is IHaveDisplayName && window.ReadLocalValue(Window.TitleProperty) == DependencyProperty.UnsetValue)
                window.SetBinding(Window.TitleProperty, nameof(IHaveDisplayName.DisplayName));

            foreach (var setting in settings ?? new Dictionary<string, object>())
            {
                var property = typeof(Window).GetProperty(setting.Key);
                if (property != null)
                    property.SetValue(window, property.PropertyType.IsInstanceOfType(setting.Value)
                        ? setting.Value
                        : Convert.ChangeType(setting.Value, property.PropertyType));
            }

            (rootModel as IViewAware)?.AttachView(window, context);
            return window;
        }
    }
}
