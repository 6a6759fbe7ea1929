/*
 * Stand-in for Microsoft.Xaml.Behaviors (the Microsoft.Xaml.Behaviors.Wpf package is not served).
 * Common.Controls names only the two base types, as the element types of its Behaviors and
 * Triggers lists, so only the types are stood in.
 */
using System.Windows;

namespace Microsoft.Xaml.Behaviors
{
    public abstract class Behavior : DependencyObject
    {
    }

    public abstract class TriggerBase : DependencyObject
    {
    }
}
