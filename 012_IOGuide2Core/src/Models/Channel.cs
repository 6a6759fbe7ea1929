/*
 * Wraps one IO size parameter and exposes its raw project value, its enum text, and a size passed
 * through Clamp with the channel's Min and Max. The parameter is found by index among the owning
 * IO's parameter children. Init must run before CurrentSize or RawSize are read, because both
 * dereference the cached parameter. GetEditableProperty works either way, falling back to a fresh
 * lookup that is reset to its default.
 */
using Common.SolmetorParam;
using IOGuide2.Core.Converters;
using IOGuide2.Core.Extensions;
using Newtonsoft.Json;

namespace IOGuide2.Core.Models
{
    public class Channel
    {
        [JsonIgnore]
        private IOSizeParam _sizeParam;

        public int SizeParamIndex { get; }
        public byte Min { get; }
        public byte Max { get; }
        [JsonIgnore]
        public byte CurrentSize => _sizeParam.GetVariableSize().Clamp(Min, Max);
        [JsonIgnore]
        public byte RawSize
        {
            get => _sizeParam.ProjectRawValue;
            set => _sizeParam.ProjectRawValue = value;
        }
        [JsonIgnore]
        public string SizeEnumValue => _sizeParam?.ProjectEnumEntry?.Value;

        public Channel(byte min, byte max, int sizeParamIndex)
        {
            Min = min;
            Max = max;
            SizeParamIndex = sizeParamIndex;
        }

        public void Init(IDataSize dataSize)
        {
            _sizeParam = GetIOSizeParam(dataSize);
            RawSize = _sizeParam.DefaultValue;
        }

        private IOSizeParam GetIOSizeParam(IDataSize dataSize)
        {
            // The cast throws InvalidCastException if the child at SizeParamIndex is not an
            // IOSizeParam.
            return (IOSizeParam)dataSize.IO.Parameters.Children[SizeParamIndex];
        }

        public ByteSpecParam GetEditableProperty(IDataSize dataSize)
        {
            if (_sizeParam != null)
            {
                return _sizeParam.GetEditableProperty();
            }
            else
            {
                var sizeParam = GetIOSizeParam(dataSize);
                // Seeds the not-yet-cached parameter with its default so the editable property
                // starts from a known value. This writes to the shared parameter object, not to a
                // copy held by the channel.
                sizeParam.ProjectRawValue = sizeParam.DefaultValue;
                return sizeParam.GetEditableProperty();
            }
        }
    }
}
