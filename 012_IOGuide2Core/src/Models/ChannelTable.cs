/*
 * Holds an ordered list of channels and derives text and sizes across them: a per-channel size
 * summary, the summed current size, and running totals of Max or current size for the channels
 * placed before a given one. Init and GetChannelEditableProperties forward to each channel in list
 * order, so every channel must be able to resolve its parameter from the same data size.
 */
using Common.SolmetorParam;
using IOGuide2.Core.Managers;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace IOGuide2.Core.Models
{
    public class ChannelTable : List<Channel>
    {
        [JsonIgnore]
        public string Description
        {
            get
            {
                var descriptions = new List<string>();
                for (int i = 0; i < Count; i++)
                {
                    var channel = this[i];
                    // Labels come from list position. For example, two channels of 4 and 2 bytes
                    // give "Ch0: 4, Ch1: 2".
                    descriptions.Add($"Ch{i}: {channel.CurrentSize}");
                }
                return string.Join(", ", descriptions);
            }
        }
        [JsonIgnore]
        public byte CurrentSize
        {
            get
            {
                byte byteSize = 0;
                foreach (var channel in this)
                {
                    // The sum is kept in a byte, so totals above 255 wrap: 200 + 100 gives 44.
                    byteSize += channel.CurrentSize;
                }
                return byteSize;
            }
        }

        public void Init(IDataSize dataSize)
        {
            foreach (var channel in this)
            {
                channel.Init(dataSize);
            }
        }

        public ByteSpecParam[] GetChannelEditableProperties(IDataSize dataSize)
        {
            var list = new List<ByteSpecParam>();
            foreach (var channel in this)
            {
                list.Add(channel.GetEditableProperty(dataSize));
            }
            return list.ToArray();
        }

        public int GetPrevChannelTotalMaxSize(Channel channel)
        {
            int max = 0;
            foreach (var item in this)
            {
                // The comparison is by reference. If the channel is not in the table, the loop
                // runs to the end and returns the total of all channels. For channels with Max 4,
                // 8 and 2, asking for the third gives 12.
                if (item == channel)
                {
                    break;
                }
                max += item.Max;
            }
            return max;
        }

        public int GetPrevChannelTotalCurrentSize(Channel channel)
        {
            int size = 0;
            foreach (var item in this)
            {
                if (item == channel)
                {
                    break;
                }

                // This is the same walk as GetPrevChannelTotalMaxSize, but it sums current sizes
                // instead of Max.
                size += item.CurrentSize;
            }
            return size;
        }

        public override string ToString()
        {
            var descriptions = new List<string>();
            for (int i = 0; i < Count; i++)
            {
                var channel = this[i];
                // Shows the configured range rather than the current size. If LanguageManager.This
                // is null, the unit text is empty.
                descriptions.Add($"Ch{i}: {channel.Min} ~ {channel.Max} {LanguageManager.This?.UI["Common.Text.Bytes"]}");
            }
            return string.Join(", ", descriptions);
        }
    }
}
