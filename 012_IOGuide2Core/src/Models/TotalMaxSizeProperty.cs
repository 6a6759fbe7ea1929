/*
 * Defines the total maximum size property: an IOMaxSizeProperty with a localized name that wraps
 * the size value it is given.
 */
using Common.SolmetorParam;
using Common.SolmetorParam.Enumerations;
using IOGuide2.AppResources;
using IOGuide2.Core.Managers;

namespace IOGuide2.Core.Models
{
    public class TotalMaxSizeProperty : IOMaxSizeProperty
    {
        #region Constructors

        public TotalMaxSizeProperty(ISizeValue sizeValue)
            : base(LanguageManager.This.UI["Model.NA.Property.TotalMaxSize.Name"], sizeValue)
        {
        }
        #endregion
    }
}
