using Common.SolmetorParam.OptionCollections;

namespace IOGuide2.Core.Models
{
    /// <summary>
    /// [재사용 클래스] SF/SDS용 해상도 변환
    ///
    /// SF/SDS 제품에 대해 Hz, kHz, MHz, GHz 각각의 단위에 대해 내부 Resolution을 다르게 설정하여, 같은 해상도를 사용하도록 처리
    /// 예시) 해상도 0.5Hz : 1Hz ->안됨, 1kHz -> 됨, 1MHz -> 됨
    /// 목표) 0.5Hz까지 1Hz, 0.5kHz(500Hz) 까지 1kHz, 0.5MHz(500kHz) 까지 1MHz, 0.5GHz(500MHz) 까지 1GHz에 대해서 0.1 이하의 해상도를 갖도록 하는 처리
    ///
    /// 1. ~ 0.5Hz까지 - BitResolution 32 * 3
    /// 2. 0.5 < kHz < 500Hz - BitResolution 5
    /// 2. 0.5 < MHz < 500kHz - BitResolution 10
    /// 4. 0.5 < GHz < 500MHz - BitResolution 15
    /// 5. GHz 단위 이상 - BitResolution 20
    /// </summary>
    public class BitResolutionConversion : Conversion
    {
        #region <<< Constants / etc >>>

        /// <summary>
        /// 이름
        /// </summary>
        public const string NAME = "BitResolution";

        /// <summary>
        /// 원본 변환 비트 해상도
        /// </summary>
        public int BitResolution { get; }

        #endregion

        #region <<< Constructors >>>

        /// <inheritdoc />
        public BitResolutionConversion(int bitResolution, int priority) : base(priority)
        {
            BitResolution = bitResolution;
        }

        #endregion
    }
}
