/*
 * Non-generic List of TriggerBase, so the collection type can be named in XAML.
 */
using System.Collections.Generic;
using Microsoft.Xaml.Behaviors;

namespace Common.Controls.SupplementaryInteractions
{
    public class Triggers : List<TriggerBase> { }
}
