/*
 * Searches a WPF element's visual tree depth-first for a descendant of exactly type T with a given
 * Name.
 */
using System;
using System.Windows;
using System.Windows.Media;

namespace IOGuide2.Core.Extensions
{
    public static class FrameworkElementExtensions
    {
        public static T FindChild<T>(this FrameworkElement obj, string name)
        {
            T result = default;
            DependencyObject o = obj;
            if (o != null)
            {
                int childrenCount = VisualTreeHelper.GetChildrenCount(o);
                for (int i = 0; i < childrenCount; i++)
                {
                    DependencyObject child = VisualTreeHelper.GetChild(o, i);
                    var childElement = child as FrameworkElement;
                    // The type must match exactly, so subclasses of T are skipped, and the
                    // starting element itself is never tested, only its descendants.
                    if (childElement?.GetType() == typeof(T) && childElement.Name == name)
                    {
                        result = (T)Convert.ChangeType(childElement, typeof(T));
                        break;
                    }

                    // A child that is not a FrameworkElement arrives here as null, which returns
                    // default, so its subtree is not searched.
                    result = childElement.FindChild<T>(name);
                    if (result != null)
                    {
                        break;
                    }
                }
            }

            return result;
        }
    }
}
