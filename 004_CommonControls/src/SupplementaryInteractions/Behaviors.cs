/*
 * Non-generic List of Behavior, so the collection type can be named in XAML.
 */
using Microsoft.Xaml.Behaviors;
using System.Collections.Generic;

namespace Common.Controls.SupplementaryInteractions
{
    public class Behaviors : List<Behavior> { }
}
