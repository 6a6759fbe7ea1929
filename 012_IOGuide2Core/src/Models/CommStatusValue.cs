using System;

namespace IOGuide2.Core.Models
{
    [Flags]
    public enum CommStatusValue : uint
    {
        /// <summary>
        /// 정상 동작 상태
        /// </summary>
        Operating = 0x0000,

        /// <summary>
        /// Distributor에서 각각의 시작지점까지 하나라도 빠져 있는 경우 - Node Address가 수신되지 않은 경우.
        /// </summary>
        Disconnected = 0x0002,

        /// <summary>
        /// Mac Layer에서 bit stuffing 등의 오류가 발생했을 경우
        /// </summary>
        BusError = 0x0004,

        /// <summary>
        /// FP24V fiber 단선, 단락, Power off의 경우
        /// </summary>
        FieldPowerOff = 0x0008,

        /// <summary>
        /// 각 IO module에서 Fiber Tx watchdog checking recognizes error.
        /// (IA3: IA7V / >8ms / Test Pass)
        /// (OA3: IA7V / >8ms / Test Pass)
        /// (OAH: IA14V / >8ms / Target System Spec)
        /// (NA4: IA13V / < 7ms / Target System Spec)
        /// 필드측의 Fiber Tx 가 Tx watchdog event 인 상황에서 Data가 10ms 이상 들어오지 않을시 해당 bit는 error로 동작한다.
        /// 단, Watchdog error를 하나라도 check한 상황이면 무시하고 다음 Service에서도 계속 동일한 error area로 보고한다.
        /// </summary>
        WatchdogError = 0x0010,

        /// <summary>
        /// Platform varied NA에서만 확인 가능한 사항이다.
        /// Platform varied NA에서 slot alerm이 발생했을 시 Flag값을 받아올수 있는 방법은 다음과 같다.
        /// (특정 Slot에 모듈이 장착되지 않고, 나머지 Slot에 장착된 모듈들이 Application을 동작하지 않는것으로 인식을 하는 경우
        /// Slot Alarm기능은 모든 Slot에 모듈이 장착되더라도 Application을 동작시키지 않도록 모듈을 보호하기 위해 설정해 둔 기능이기 때문)
        /// </summary>
        HotSwapError = 0x0020,

        /// <summary>
        /// 설정된 Parameter 의 정보를 강제로 보냈을 때 Error 발생 시 bit 가 1 로 들어오게 된다
        /// </summary>
        ParameterSyncError = 0x0040
    }
}
