/*
 * Holds one choice keyed by a T value, with display text that raises PropertyChanged on every set.
 * Localize swaps in translated text from its LocalizeTable and passes the converter on to
 * Conversions. Equality and hashing use only the key.
 */
using Common.SolmetorParam.Localizes;
using Common.SolmetorParam.OptionCollections;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Common.SolmetorParam.EnumEntries
{
    public class EnumEntry<T> : IEnumEntry, ILocalizable, IEquatable<EnumEntry<T>>, INotifyPropertyChanged
    {
        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;
        

        public void RaisePropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        #endregion

        object IEnumEntry.Key => Key;

        public LocalizeTable LocalizeTable { get; }
        public T Key { get; }
        private string _value;
        public string Value
        {
            get => _value;
            set
            {
                _value = value;
                // Raised even when the new text equals the old one.
                RaisePropertyChanged(nameof(Value));
            }
        }


        public byte? VariableSize { get; }

        public ConversionCollection Conversions { get; }


        public EnumEntry(T key, string value, ConversionCollection conversions = null, byte? variableSize = null)
        {
            Key = key;
            Value = value;
            Conversions = conversions;
            VariableSize = variableSize;

            LocalizeTable = new LocalizeTable();
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as EnumEntry<T>);
        }

        public bool Equals(EnumEntry<T> other)
        {
            // Texts, sizes and conversions are ignored, so two entries with equal keys but
            // different texts are equal; a null or differently typed argument gives false.
            return other != null &&
                   EqualityComparer<T>.Default.Equals(Key, other.Key);
        }

        public override int GetHashCode()
        {
            // Hashes the key alone so it stays consistent with Equals.
            return 990326508 + EqualityComparer<T>.Default.GetHashCode(Key);
        }
        public void Localize(ILocalizeConverter converter)
        {
            // A null converter or a non-string result leaves Value unchanged.
            if (converter?.Localize(LocalizeTable, nameof(Value)) is string value)
            {
                Value = value;
            }

            Conversions?.Localize(converter);
        }
    }
}
