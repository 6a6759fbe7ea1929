/*
 * Builds a string property whose value names the available comm buses. The value is computed once
 * in the constructor from the collection passed in.
 */
using Common.SolmetorParam;
using IOGuide2.Core.Managers;
using System.Collections.Generic;

namespace IOGuide2.Core.Models;

public class CommBusTypeProperty : StringSpecParam
{
    public CommBusTypeProperty(CommBusCollection availableCommBus) : base(SingletonBase<LanguageManager>.This.UI["Common.Text.CommBusType"], GetAvailableCommBusType(availableCommBus))
    {
    }

    #region static
    public static string GetAvailableCommBusType(CommBusCollection availableCommBus)
    {
        // An empty collection yields the text for CommBusType.None rather than an empty string.
        if (availableCommBus.Count == 0)
        {
            return CommBusCollection.GetCommBusTypeText(CommBusType.None);
        }

        List<string> list = new List<string>();
        foreach (IModbusCommBus commBus in availableCommBus)
        {
            list.Add(CommBusCollection.GetCommBusText(commBus));
        }
        // Each bus becomes one entry in list order, so two buses with texts A and B give "A / B".
        return string.Join(" / ", list);
    }
    #endregion
}
