/*
 * Collects small parameter classes: a generic base for IO data size edit properties, a caution
 * text, several boolean toggles, a firmware revision, a parameter size, a counter, two path
 * properties and an IO data size holder. Most read their name and description from the
 * LanguageManager UI table when constructed. The boolean settings share
 * EnableLogProperty.s_toggleEnumSet as their dropdown choices. DefaultProjectFolderProperty
 * forwards its command to a static callback that all instances share.
 */
using Common.SolmetorParam;
using IOGuide2.Core.Attributes;
using IOGuide2.Core.Managers;
using IOGuide2.Core.Utilities;
using System;
using System.Collections.Generic;

namespace IOGuide2.Core.Models;

#region configure ip
/// <summary>
/// RawValue is the variable data size. Subclasses implement SetValue to copy their children back
/// into a size object, and the explicit members let callers handle any T through
/// IIODataSizeEditProperty.
/// </summary>
public abstract class IODataSizeEditProperty<T> : SpecParam<T>, IIODataSizeEditProperty where T : IVariableDataSize
{
    public T VariableDataSize => RawValue;
    public override int Length => 0;
    public abstract void SetValue(T variableDataSize);

    #region explicit
    IVariableDataSize IIODataSizeEditProperty.VariableDataSize => VariableDataSize;
    /// <summary>
    /// Casts to T, so a non-null size of another type throws InvalidCastException.
    /// </summary>
    void IIODataSizeEditProperty.SetValue(IVariableDataSize variableDataSize)
    {
        SetValue((T)variableDataSize);
    }
    #endregion

    /// <summary>
    /// The property itself is not editable; editing goes through the children that subclasses add.
    /// </summary>
    public IODataSizeEditProperty(T value) : base(SingletonBase<LanguageManager>.This?.UI["Model.IO.Property.IODataSize.Name"], value)
    {
        IsEditable = false;
    }
}
#endregion

#region common
public class CautionProperty : StringSpecParam
{
    /// <summary>
    /// A null language manager or UI table leaves both the name and the description null.
    /// </summary>
    public CautionProperty(string value) : base(SingletonBase<LanguageManager>.This?.UI?["Model.Module.Property.Caution.Name"], value)
    {
        IsEditable = false;
        Description = SingletonBase<LanguageManager>.This?.UI?["Model.Module.Property.Caution.Description"];
    }
}
#endregion

#region setting
/// <summary>
/// Passes a localized name and description to the EnableLogProperty constructor.
/// </summary>
public class ShowCautionProperty : EnableLogProperty
{
    public ShowCautionProperty() : base(SingletonBase<LanguageManager>.This.UI["Model.Settings.ImageSettings.ShowCaution.Name"], SingletonBase<LanguageManager>.This.UI["Model.Settings.ImageSettings.ShowCaution.Description"])
    {
    }
}

[ManualHyperlink("ko-KR", "프로세스 이미지 로그 기록")]
[ManualHyperlink("en-US", "Process Image Logging")]
public class ProcessImageLoggingProperty : BoolSpecParam
{
    /// <summary>
    /// Used as the optional argument's default, so logging starts off unless a value is passed.
    /// </summary>
    public const bool DefaultValue = false;

    public ProcessImageLoggingProperty(bool value = DefaultValue) : base(SingletonBase<LanguageManager>.This.UI["Model.IO.Property.ProcessImageLogging.Name"], value)
    {
        IsEditable = true;
        Representation = Common.SolmetorParam.Enumerations.Representation.Dropdown;
        // Reuses the toggle choices declared on EnableLogProperty.
        EnumSet = EnableLogProperty.s_toggleEnumSet;
        Description = SingletonBase<LanguageManager>.This.UI["Model.IO.Property.ProcessImageLogging.Description"];
    }
}

[ManualHyperlink("ko-KR", "전원 모듈 구성")]
[ManualHyperlink("en-US", "Power Module Configuration")]
public class PowerModuleConfigurationValidationProperty : BoolSpecParam
{
    /// <summary>
    /// Defaults to true, unlike ProcessImageLoggingProperty.
    /// </summary>
    public const bool DefaultValue = true;

    public PowerModuleConfigurationValidationProperty(bool value = DefaultValue) : base(SingletonBase<LanguageManager>.This.UI["Model.Project.Property.PowerModuleConfigurationValidation.Name"], value)
    {
        IsEditable = true;
        Representation = Common.SolmetorParam.Enumerations.Representation.Dropdown;
        EnumSet = EnableLogProperty.s_toggleEnumSet;
        Description = SingletonBase<LanguageManager>.This.UI["Model.Project.Property.PowerModuleConfigurationValidation.Description"];
    }
}

/// <summary>
/// Defaults to true and, like LogFileRetentionDaysProperty, implements IPendingProperty.
/// </summary>
public class CheckForUpdatesProperty : BoolSpecParam, IPendingProperty
{
    public CheckForUpdatesProperty() : base(SingletonBase<LanguageManager>.This.UI["Model.Settings.AppSetting.CheckForUpdates.Name"], true)
    {
        IsEditable = true;
        Representation = Common.SolmetorParam.Enumerations.Representation.Dropdown;
        EnumSet = EnableLogProperty.s_toggleEnumSet;
        Description = SingletonBase<LanguageManager>.This.UI["Model.Settings.AppSetting.CheckForUpdates.Description"];
    }
}

#endregion

public class DescFileFWVersionProperty : SpecParam<Revision>
{
    /// <summary>
    /// One converter instance is shared by all instances for display.
    /// </summary>
    private static readonly RevisionConverter s_revisionConverter = new RevisionConverter();

    /// <summary>
    /// Length is the size of a ushort, 2 bytes, although the value is a Revision.
    /// </summary>
    public override int Length => System.Runtime.InteropServices.Marshal.SizeOf(typeof(ushort));
    /// <summary>
    /// The name is a fixed text and is not taken from the UI table.
    /// </summary>
    public DescFileFWVersionProperty(ISolmetorModule module) : base("Desc File F/W Version", module.FirmwareVersion)
    {
        IsEditable = false;
        Converter = s_revisionConverter;
    }
}

public class ParameterSizeProperty : IntSpecParam
{
    private static ParameterSizeProperty? s_default;
    /// <summary>
    /// Created on first access and reused after that; its value is 0.
    /// </summary>
    public static ParameterSizeProperty Default => s_default ?? (s_default = new ParameterSizeProperty(0));

    public ParameterSizeProperty(int value) : base(SingletonBase<LanguageManager>.This.UI["Model.IO.Property.ParameterSize.Name"], value)
    {
        // Displays the value followed by a localized unit word for bytes.
        Converter = new ValueToUnitStringConverter(SingletonBase<LanguageManager>.This.UI["Common.Text.Bytes"], true);
    }
}

public class NumberOfNetworkAdaptersProperty : IntSpecParam
{
    /// <summary>
    /// Starts at 0 and cannot be edited.
    /// </summary>
    public NumberOfNetworkAdaptersProperty() : base(SingletonBase<LanguageManager>.This.UI["Model.Project.Property.NumberOfNetworkAdapters.Name"], 0)
    {
        IsEditable = false;
    }
}

public class FilePathProperty : StringSpecParam
{
    /// <summary>
    /// Starts as an empty string and cannot be edited.
    /// </summary>
    public FilePathProperty() : base(SingletonBase<LanguageManager>.This.UI["Model.Project.Property.FilePath.Name"], string.Empty)
    {
        IsEditable = false;
    }
}

public class IODataSizeProperty : SpecParam<IDataSize>
{
    public override int Length => 0;

    public IODataSizeProperty(IDataSize dataSize) : base(SingletonBase<LanguageManager>.This?.UI["Model.IO.Property.IODataSize.Name"], dataSize)
    {
        // The base constructor has already received the value when this check runs, so a null
        // reaches the base before the exception is thrown.
        if (dataSize is null)
            throw new ArgumentNullException(nameof(dataSize));
    }
}

public class DefaultProjectFolderProperty : StringSpecParam
{
    /// <summary>
    /// Static, so one callback serves every instance.
    /// </summary>
    public static Action<DefaultProjectFolderProperty>? CommandAction { get; set; }

    /// <summary>
    /// The default is PathUtility.ProjectDirectory, read each time an instance is created.
    /// </summary>
    public DefaultProjectFolderProperty() : base(SingletonBase<LanguageManager>.This.UI["Model.Settings.AppSetting.DefaultProjectFolder.Name"], PathUtility.ProjectDirectory)
    {
        IsEditable = true;
        Representation = Common.SolmetorParam.Enumerations.Representation.FolderBrowsable;
        Description = SingletonBase<LanguageManager>.This.UI["Model.Settings.AppSetting.DefaultProjectFolder.Description"];

        // The handler forwards only DefaultProjectFolderProperty senders and does nothing while
        // CommandAction is null.
        CommandExecuted += OnCommandExecuted;
        static void OnCommandExecuted(IParam param, IEnumerable<IParam> dependencyParams)
        {
            if (param is DefaultProjectFolderProperty property)
            {
                CommandAction?.Invoke(property);
            }
        }
    }
}
