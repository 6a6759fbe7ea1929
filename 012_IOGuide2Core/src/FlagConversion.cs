using Common.SolmetorParam.Conversions;
using IOGuide2.Core.Models;

namespace IOGuide2.Core
{
    /// <summary>
    /// Bit에 Flag가 설정되어있는 경우 대입되는 Value(1) 인지 여부
    /// </summary>
    public class FlagConversion : Conversion
    {
        public const string NAME = "Flag";

        public FlagValue Value { get; }

        public FlagConversion(FlagValue value, int priority) : base(priority)
        {
            Value = value;
        }
    }
}
