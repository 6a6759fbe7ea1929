/*
 * Gives where a struct entry sits inside its parent parameter's bytes: a byte offset, a byte
 * length and an optional bit mask.
 */
using Common.SolmetorParam.BitMasks;
using Newtonsoft.Json;

namespace Common.SolmetorParam.StructEntryInfos
{
    // 부모 파라미터의 바이트 안에서 이 항목이 차지하는 위치
    public class StructEntryInfo
    {
        public int ByteOffset { get; }
        public int ByteLength { get; }
        public IBitMask BitMask { get; }

        [JsonIgnore]
        public int BitOffset => ByteOffset * 8 + (BitMask?.BitShift ?? 0);

        public StructEntryInfo(int byteOffset, int byteLength, IBitMask bitMask)
        {
            ByteOffset = byteOffset;
            ByteLength = byteLength;
            BitMask = bitMask;
        }
    }
}
