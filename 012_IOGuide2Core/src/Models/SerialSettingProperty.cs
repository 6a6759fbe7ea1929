/*
 * Editable property holding a SerialSetting value that starts from SerialSetting.Default. When its
 * command runs, the static CommandAction, if assigned, receives the property.
 */
using Common.SolmetorParam;
using Common.SolmetorParam.Enumerations;
using IOGuide2.Core.Managers;
using System;
using System.Collections.Generic;

namespace IOGuide2.Core.Models;

public class SerialSettingProperty : SpecParam<SerialSetting>
{
    public static Action<SerialSettingProperty>? CommandAction { get; set; }

    /// <summary>
    /// Length is the marshalled size of the SerialSetting type.
    /// </summary>
    public override int Length => System.Runtime.InteropServices.Marshal.SizeOf(typeof(SerialSetting));

    public SerialSettingProperty() : base(SingletonBase<LanguageManager>.This.UI["Model.CommBus.RTU.Property.SerialSetting.Name"], SerialSetting.Default)
    {
        IsEditable = true;
        Representation = Representation.FolderBrowsable;

        CommandExecuted += OnCommandExecuted;
        // The handler is static and reaches the instance through its param argument. It ignores
        // dependency params and does nothing while CommandAction is null.
        static void OnCommandExecuted(IParam param, IEnumerable<IParam> dependencyParams)
        {
            if (param is SerialSettingProperty property)
            {
                CommandAction?.Invoke(property);
            }
        }
    }
}
