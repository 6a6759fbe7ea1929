/*
 * Defines a public choice of connection type and three internal sets of numeric codes. Each code
 * set uses its own base value, so a code from one set never equals a code from another.
 */
namespace SelriLio
{
    /// <summary>
    /// Public, so callers outside this assembly can pick a connection. With no explicit values, TCP
    /// is 0 and RS232 is 1.
    /// </summary>
    public enum CommType { TCP, RS232 };

    /// <summary>
    /// Values count up by one from 0x00013000 in declaration order.
    /// </summary>
    internal enum FNIO_ACCESS_MODE  // 데이터 접근 모드 정의
    {
        READ_ONLY       = 0x00013000, // 읽기 전용
        WRITE_ONLY      = 0x00013001, // 쓰기 전용
        READ_WRITE      = 0x00013002, // 읽기/쓰기 공용
        NOT_IMPLEMENT   = 0x00013003  // 미구현 모드
    };

    internal enum FNIO_DATATYPE  // 데이터 형식 정의
    {
        /// <summary>
        /// DATATYPE_UNKNOWN takes the base value 0x00021000, and the listed types follow from
        /// 0x00021001.
        /// </summary>
        DATATYPE_UNKNOWN        = 0x00021000,   // 알 수 없는 형식
        DATATYPE_STRING         = 0x00021001,   // 문자열
        DATATYPE_INT8           = 0x00021002,   // 8비트 정수
        DATATYPE_UINT8          = 0x00021003,   // 8비트 정수(음수 제한)
        DATATYPE_INT16          = 0x00021004,   // 16비트 정수
        DATATYPE_UINT16         = 0x00021005,   // 16비트 정수(음수 제한)
        DATATYPE_INT32          = 0x00021006,   // 32비트 정수
        DATATYPE_UINT32         = 0x00021007,   // 32비트 정수(음수 제한)
        DATATYPE_INT64          = 0x00021008,   // 64비트 정수
        DATATYPE_UINT64         = 0x00021009,   // 64비트 정수(음수 제한)
        DATATYPE_FLOAT32        = 0x0002100A,   // 32비트 실수
        DATATYPE_FLOAT64        = 0x0002100B,   // 64비트 실수
        DATATYPE_HANDLE         = 0x0002100C,   // 핸들(FNIO_EVENT_HANDLER 콜백 함수의 pvEventData 파라미터로만 사용 가능)
        DATATYPE_UINT8_ARRAY    = 0x0002100D    // UINT8 형식의 배열
    };

    /// <summary>
    /// Casting a member to int yields its code directly, for example DATA_VALUE gives 0x00012006.
    /// </summary>
    internal enum FNIO_DATA_INFO
    {
        DATA_ACCESS_MODE    = 0x00012000,	// FNIO_ACCESS_MODE 참조
        DATA_TYPE           = 0x00012001,	// FNIO_DATATYPE 참조
        DATA_MIN            = 0x00012003,	// 데이터의 최소값
        DATA_MAX            = 0x00012004,	// 데이터의 최대값
        DATA_INC            = 0x00012005,	// 데이터의 증분값
        DATA_VALUE          = 0x00012006	// 데이터 값
    }
}
