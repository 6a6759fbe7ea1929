/*
 * A combo-box parameter that chooses a network adapter's communication bus type and lists the
 * chosen bus's own properties as its children. The constructor fills the choices from the
 * adapter's available buses and seeds the value from its current bus. Each value change goes
 * through OnValueChanged, which looks the key up in CommBusEnumSet and assigns CommBus. The
 * CommBus setter then rebuilds Children from that bus's Properties.
 */
using System;
using System.Runtime.InteropServices;
using Common.SolmetorParam;
using Common.SolmetorParam.Collections;
using Common.SolmetorParam.EventArgs;
using IOGuide2.Core.Extensions;
using IOGuide2.Core.Managers;

namespace IOGuide2.Core.Models
{
    public class CommBusProperty : SpecParam<CommBusType>
    {
        private IModbusCommBus _commBus;

        /// <summary>
        /// Byte size of the enum's underlying integer type, for example 4 if CommBusType is
        /// int-backed.
        /// </summary>
        public override int Length => Marshal.SizeOf(Enum.GetUnderlyingType(typeof(CommBusType)));

        public IModbusCommBus CommBus
        {
            get => _commBus;
            private set
            {
                _commBus = value;
                // Children are rebuilt on every assignment, so they always mirror the bus now
                // held, or are empty when it is null.
                CreateCommBusSettings();
            }
        }

        /// <summary>
        /// The as-cast yields null when EnumSet holds some other set type.
        /// </summary>
        public CommBusEnumSet CommBusEnumSet => EnumSet as CommBusEnumSet;

        public CommBusProperty(SolmetorNA na) : base(LanguageManager.This.UI["Common.Text.CommBus"], CommBusType.None)
        {
            if (na == null) throw new ArgumentNullException(nameof(na));

            IsEditable = true;
            _children = new ParamCollection(this);
            Representation = Common.SolmetorParam.Enumerations.Representation.ComboBox;
            EnumSet = na.AvailableCommBus?.GetCommBusEnumSet();
            // Subscribing before Value is assigned below lets that assignment, if it raises
            // ValueChanged, build the children for the adapter's current bus.
            ValueChanged += OnValueChanged;

            if (na.CommBus != null)
            {
                Value = na.CommBus.BusType;
            }
            else
            {
                Value = CommBusType.None;
                // An adapter with no bus shows None and cannot be edited.
                IsEditable = false;
            }
        }

        public void CleanUp()
        {
            Children.Clear();
        }

        private void CreateCommBusSettings()
        {
            // Old children are removed first so the properties of two buses never mix.
            CleanUp();
            if (CommBus != null)
            {
                foreach (var child in CommBus.Properties)
                    Children.Add(child);
            }
        }

        private void OnValueChanged(object sender, SpecParamChangedEventArgs args)
        {
            if (args.Param is CommBusProperty commBus)
            {
                // A key with no entry gives null, which leaves CommBus null and Children empty.
                CommBus = CommBusEnumSet[commBus.RawValue]?.CommBus;
            }
        }
    }
}
