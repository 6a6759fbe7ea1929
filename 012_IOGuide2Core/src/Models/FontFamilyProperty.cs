/*
 * Defines an editable combobox parameter for choosing a font family, with "Segoe UI" as the
 * default. The choices come from the fonts installed when the property is built.
 */
using Common.SolmetorParam;
using Common.SolmetorParam.Enumerations;
using Common.SolmetorParam.EnumEntries;
using IOGuide2.AppResources;
using IOGuide2.Core.Managers;
using System.Drawing;
using System.Drawing.Text;

namespace IOGuide2.Core.Models
{
    internal class FontFamilyProperty : StringSpecParam
    {
        public FontFamilyProperty() : base(LanguageManager.This.UI["Model.Settings.DocumentationSetting.Font.Name"], "Segoe UI")
        {
            IsEditable = true;
            EnumSet = CreateFontFamilies();
            Representation = Representation.ReadWrite_Combobox;
            Description = LanguageManager.This.UI["Model.Settings.DocumentationSetting.Font.Description"];
        }

        #region Methods

        /// <summary>
        /// Uses each family name as both key and label. Any failure while listing installed fonts
        /// is swallowed, and whatever entries were added before the failure are returned; that can
        /// be an empty set.
        /// </summary>
        private static EnumSet<string> CreateFontFamilies()
        {
            var enumSet = new EnumSet<string>();
            try
            {
                foreach (FontFamily ff in new InstalledFontCollection().Families)
                {
                    enumSet.Add(ff.Name, ff.Name);
                }
            }
            catch
            {
            }

            return enumSet;
        }

        #endregion
    }
}
