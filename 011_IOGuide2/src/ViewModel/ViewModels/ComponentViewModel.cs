/*
 * Base for dialog view models that wrap one required component, which subclasses prepare and
 * release through their own asynchronous hooks.
 */
using IOGuide2.Core.Models;
using IOGuide2.Core.Services;
using IOGuide2.ViewModel.Components;
using System;
using System.Threading.Tasks;
using System.Windows;

namespace IOGuide2.ViewModel.ViewModels
{
    public abstract class ComponentViewModel<T> : DialogViewModel, IComponentViewModel
        where T : class, IComponent
    {
        /// <summary>
        /// The explicit implementation hands interface-only callers the same instance as the typed
        /// property, seen as IComponent.
        /// </summary>
        IComponent IComponentViewModel.Component => Component;
        public T Component { get; }

        public ComponentViewModel(T component, string iconName = null)
            : base(iconName)
        {
            if (component == null)
                throw new ArgumentNullException(nameof(component));

            Component = component;
        }

        public abstract Task InitializeAsync();
        public abstract Task CleanUpAsync();
    }
}
