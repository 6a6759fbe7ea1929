/*
 * Serves as an abstract base for boolean on/off log parameters shown as an editable combobox with
 * a default of true. All subclasses share one static toggle EnumSet whose Enable/Disable labels
 * are set by UpdateLanguage.
 */
using Common.SolmetorParam;
using Common.SolmetorParam.Enumerations;
using Common.SolmetorParam.EnumEntries;
using IOGuide2.AppResources;

namespace IOGuide2.Core.Models
{
    public abstract class EnableLogProperty : BoolSpecParam
    {
        #region â— Fields â—
        /// <summary>
        /// Shared by every instance. Its labels stay empty until UpdateLanguage assigns them.
        /// </summary>
        internal static readonly EnumSet<bool> s_toggleEnumSet = new EnumSet<bool>()
        {
            { true, string.Empty },
            { false, string.Empty },
        };
        #endregion

        #region Constructors

        public EnableLogProperty(string name, string description) : base(name, true)
        {
            IsEditable = true;
            Description = description;
            EnumSet = s_toggleEnumSet;
            Representation = Representation.ReadWrite_Combobox;
        }
        #endregion

        #region Methods
        internal static void UpdateLanguage(Language language)
        {
            s_toggleEnumSet[true].Value = language.UI["Common.EnumSet.Toggle.Enable"];
            s_toggleEnumSet[false].Value = language.UI["Common.EnumSet.Toggle.Disable"];
        }
        #endregion
    }
}
