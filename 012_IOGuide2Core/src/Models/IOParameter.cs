/*
 * I/O data block for a module's parameters, built from a default byte array whose length also sets
 * a ParameterSizeProperty. Init writes defaults into editable children and then raises both
 * value-changed notifications.
 */
using System.Linq;
using Common.SolmetorParam;
using Common.SolmetorParam.Converters;
using IOGuide2.Core.Extensions;
using IOGuide2.Core.Managers;
using Newtonsoft.Json;

namespace IOGuide2.Core.Models
{
    public class IOParameter : IOData
    {
        /// <summary>
        /// Kept out of serialized JSON.
        /// </summary>
        [JsonIgnore] public ParameterSizeProperty ParameterSizeProperty { get; }

        /// <summary>
        /// Null-conditional lookups give a null name when LanguageManager or its UI table is
        /// missing, instead of throwing.
        /// </summary>
        public IOParameter(byte[] defaultValue) : base(LanguageManager.This?.UI?[
            nameof(UIMessageCode.Model) + "." + nameof(IOParameter) + "." + nameof(Name)], defaultValue, true)
        {
            ParameterSizeProperty = new ParameterSizeProperty(defaultValue.Length);
        }

        /// <summary>
        /// Defaults are written before the two notifications, so listeners read the defaulted
        /// values.
        /// </summary>
        internal void Init()
        {
            SetDefaultValue();
            RaiseOnlineValueChanged();
            RaiseProjectValueChanged();
        }

        public void SetDefaultValue()
        {
            // Cast throws if any child is not an ICommParam.
            foreach (var item in Children.Cast<ICommParam>())
            {
                // Only editable children are reset; read-only ones keep their values.
                if(item.IsEditable)
                {
                    item.SetProjectRawValue(item.DefaultValue);
                }
            }
        }
    }
}
