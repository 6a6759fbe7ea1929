/*
 * Defines an editable combobox parameter for choosing how values are displayed: Converted, Decimal
 * or HexaDecimal, with Converted as the default. Every instance shares the one static EnumSet. Its
 * labels start out empty and are filled in or replaced by UpdateLanguage, so a language change
 * relabels all existing instances at once.
 */
using Common.SolmetorParam;
using Common.SolmetorParam.Enumerations;
using Common.SolmetorParam.EnumEntries;
using IOGuide2.AppResources;
using IOGuide2.Core.Managers;

namespace IOGuide2.Core.Models
{
    public class DisplayModeProperty : SpecParam<DisplayMode>
    {
        #region â— Properties â—

        /// <summary>
        /// Gives the byte size of DisplayMode's underlying integer type, measured through
        /// Marshal.SizeOf. If the enum's base type changes, this length follows it.
        /// </summary>
        public override int Length => System.Runtime.InteropServices.Marshal.SizeOf(System.Enum.GetUnderlyingType(typeof(DisplayMode)));
        /// <summary>
        /// Every entry's label is empty until UpdateLanguage runs, so a combobox built before that
        /// call shows blank text.
        /// </summary>
        public static readonly EnumSet<DisplayMode> DisplayModeEnumSet = new EnumSet<DisplayMode>
        {
            { DisplayMode.Converted, string.Empty },
            { DisplayMode.Decimal, string.Empty },
            { DisplayMode.HexaDecimal, string.Empty },
        };

        #endregion

        #region â— Constructors â—

        public DisplayModeProperty() : base(LanguageManager.This.UI["Model.Settings.ProcessImageSetting.DisplayMode.Name"], Models.DisplayMode.Converted)
        {
            IsEditable = true;
            EnumSet = DisplayModeEnumSet;
            Representation = Representation.ReadWrite_Combobox;
            Description = LanguageManager.This.UI["Model.Settings.ProcessImageSetting.DisplayMode.Description"];
        }
        #endregion

        #region Methods

        /// <summary>
        /// Writes new label values into the shared entries rather than building a new set.
        /// Properties that already point at DisplayModeEnumSet therefore pick up the new text.
        /// </summary>
        internal static void UpdateLanguage(Language language)
        {
            DisplayModeEnumSet[DisplayMode.Converted].Value = language.UI["Model.Settings.ProcessImageSetting.DisplayMode.EnumSet.Converted"];
            DisplayModeEnumSet[DisplayMode.Decimal].Value = language.UI["Model.Settings.ProcessImageSetting.DisplayMode.EnumSet.Decimal"];
            DisplayModeEnumSet[DisplayMode.HexaDecimal].Value = language.UI["Model.Settings.ProcessImageSetting.DisplayMode.EnumSet.HexaDecimal"];
        }

        #endregion
    }
}
