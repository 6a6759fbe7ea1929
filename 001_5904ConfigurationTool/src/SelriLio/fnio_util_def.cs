/*
 * Declares the shared vocabulary for the device wrapper: enums used on the application side, the
 * library's status codes, numeric command codes for system, device and slot parameters, and the
 * two types that cross into unmanaged code. DevFnioLib passes FNIO_DEV_CMD and FNIO_IO_CMD values
 * straight to the library, casts IoUpdateType to short, marshals RS232SetOpenDevParam into
 * unmanaged memory and threads SYSTEMHANDLE by ref through every call. Command and status values
 * are numbers exchanged with the library, so changing one changes what is sent or how a returned
 * code is read.
 */
using System;
using System.Runtime.InteropServices;

namespace SelriLio
{
    #region Dev_이하 항목들로 재정의한 부분들입니다.
    /// <summary>
    /// 로그 항목 
    /// </summary>
    public enum LogState
    {
        /// <summary>
        /// Error is 0 and Done is 1 by implicit numbering, so inserting a member ahead of them
        /// renumbers both.
        /// </summary>
        Error,
        Done
    }

    /// <summary>
    /// 데이터 타입
    /// </summary>
    public enum DataType
    {
        /// <summary>
        /// Values are explicit, so reordering these members keeps their numbers.
        /// </summary>
        Enum = 0,
        Data = 1,
        ADD = 2
    }

    /// <summary>
    /// The numbers match the port type DevFnioLib passes when opening a device: 0 for TCP and 1 for
    /// RS232.
    /// </summary>
    public enum CommType
    {
        TCP = 0,
        RS232 = 1
    }


    public enum InspectType
    {
        PBA = 0,
        FINAL = 1,
        QA = 2,
        UNKNOWN = 3
    }

    /// <summary>
    /// Read/Write 타입 설정
    /// </summary>
    public enum AccessMode
    {
        /// <summary>
        /// WriteOnly and ReadWrite follow implicitly as 1 and 2.
        /// </summary>
        ReadOnly = 0,
        WriteOnly,
        ReadWrite

    }

    /// <summary>
    /// 디스플레이 형태 구분 (HEX,PURE)
    /// </summary>
    public enum Representation
    {
        HEX = 0,
        PURE

    }

    /// <summary>
    /// Inside namespace SelriLio this name hides System.ValueType, so code here that means the
    /// framework type has to write System.ValueType in full.
    /// </summary>
    public enum ValueType
    {
        Byte = 0,
        Bit
    }

    #endregion
    /// <summary>
    /// Status codes from the library calls, which DevFnioLib forwards as plain ints: 0 is success,
    /// negative values name library-side conditions and positive values name protocol and
    /// device-side conditions. Being internal, the type is visible only within this assembly.
    /// </summary>
    internal enum FNIO_ERROR_TYPE
    {
        FNIO_ERROR_SUCCESS = 0,   
        /// <summary>
        /// This -1 is the only code DEV_OpenDeviceTCP tests for; every other code ends its loop at
        /// once.
        /// </summary>
        FNIO_ERROR_DEVICE_CONNECT_FAIL = -1,
        FNIO_ERROR_MAX_CONNECTION_EXCEEDED = -2,
        FNIO_ERROR_ILLEGAL_DEVICE_TYPE = -3,
        FNIO_ERROR_SYSTEM_ALREADY_INIT = -4,
        FNIO_ERROR_SYSTEM_ALLOC_FAIL = -5,
        FNIO_ERROR_SYSTEM_NOT_EXIST = -6,
        FNIO_ERROR_SYSTEM_CHECK_FAIL = -7,
        FNIO_ERROR_WRITE_ONLY_COMMAND = -8,
        FNIO_ERROR_READ_ONLY_COMMAND = -9,
        FNIO_ERROR_NOT_DEFINE_COMMAND = -10,   
        FNIO_ERROR_NOT_SUPPORT_COMMAND = -11,   
        FNIO_ERROR_DUPLICATE_CONNECT= -12,   
        FNIO_ERROR_DEVICEINFO_ALLOC_FAIL= -13,  
        FNIO_ERROR_DEVICE_ALLOC_FAIL= -14,  
        FNIO_ERROR_UNKNOWN_MODEL= -15,  
        FNIO_ERROR_BUFFERSIZE_SMALL= -16,  
        FNIO_ERROR_DEVICE_INDEX_EXCESS= -17,  
        FNIO_ERROR_NOT_EXECUTE= -18,  
        FNIO_ERROR_DEVICE_CHECK_FAIL= -19,  
        FNIO_ERROR_PORT_ALLOC_FAIL= -20,  
        FNIO_ERROR_IO_MODULE_ALLOC_FAIL= -21,  
        FNIO_ERROR_BUFFER_ALLOC_FAIL= -22,  
        FNIO_ERROR_NULL_BUFFER= -23,  
        FNIO_ERROR_LIST_INDEX_EXCESS= -24,  
        FNIO_ERROR_SLOT_CHECK_FAIL= -25,  
        FNIO_ERROR_NOT_DEFINE_DATAINFO= -26,  
        FNIO_ERROR_NOT_SUPPORT_DATAINFO= -27,  
        FNIO_ERROR_NOT_DEFINE_EVENT= -28,  
        FNIO_ERROR_NOT_AVAILABLE_PORT= -29,  
        FNIO_ERROR_INVALID_IMAGE_ADDRESS= -30,  
        FNIO_ERROR_INVALID_IMAGE_Length= -31,  
        FNIO_ERROR_INVALID_BIT_INDEX= -32,  
        FNIO_ERROR_NOT_SUPPORT_FUNCTION= -33,  
        FNIO_ERROR_EVENT_TYPE_IO_UPDATE_TIMEOUT = -34,  
        FNIO_ERROR_NOT_SUPPORT_IO_UPDATE_TYPE = -35,  
        FNIO_ERROR_ALREADY_RUN_IO_UPDATE = -36,  
        FNIO_ERROR_NOT_DEFINED_IO_ACCESS_TYPE = -37,  
         
       
        /// <summary>
        /// -38 and -39 are not assigned; this block names serial-port conditions from -40 to -48.
        /// </summary>
        FNIO_ERROR_COMPORT_ALLOC_FAIL= -40,  
        FNIO_ERROR_COMPORT_OPEN_FAIL= -41,  
        FNIO_ERROR_SERPORT_ALREADY_IN_USE= -42,  
        FNIO_ERROR_NODEADDR_ALREADY_IN_USE= -43,  
        FNIO_ERROR_DIFFERENT_SERIAL_INFO= -44,  
        FNIO_ERROR_NOT_SEND_MESSAGE= -45,  
        FNIO_ERROR_DIFFERNT_PORT_TYPE= -46,  
        FNIO_ERROR_NOT_WORK_IO_UPDATE= -47,  
    
        FNIO_ERROR_INVALID_PORT_NAME= -48,  
        
        
        /// <summary>
        /// -49 is not assigned; this block runs without gaps from -50 to -63.
        /// </summary>
        FNIO_ERROR_CIF_DLL_LOAD_FAIL= -50,  
        FNIO_ERROR_CIF_DRIVER_OPEN_FAIL= -51,  
        FNIO_ERROR_CIF_DRIVER_CLOSE_FAIL= -52,  
        FNIO_ERROR_NOT_AVAILABLE_BOARD= -53,  
        FNIO_ERROR_BOARD_OPEN_FAIL= -54,  
        FNIO_ERROR_BOARD_CLOSE_FAIL= -55,  
        FNIO_ERROR_BOARD_RESET_FAIL= -56,  
        FNIO_ERROR_NOT_SEND_CIF_MESSAGE= -57,  
        FNIO_ERROR_NOT_RECEIVE_CIF_MESSAGE= -58,  
        FNIO_ERROR_IO_EXCHANGE_FAIL= -59,  
        FNIO_ERROR_INVALID_TOTAL_NODE_NUM= -60,  
        FNIO_ERROR_NOT_AVAILABLE_NODE= -61,  
        FNIO_ERROR_DIFFERNT_MODULE_ID= -62,  
        FNIO_ERROR_INVALID_DATA_LENGTH= -63,  
        
        
        /// <summary>
        /// Positive codes 1 to 11 use the same numbers and names as Modbus exception codes; 7 and 9
        /// are not listed.
        /// </summary>
        FNIO_ERROR_ILLEGAL_FUNCTION= 1,
        FNIO_ERROR_ILLEGAL_DATA_ADDRESS= 2,
        FNIO_ERROR_ILLEGAL_DATA_VALUE= 3,
        FNIO_ERROR_SLAVE_DEVICE_FAILURE= 4,   
        FNIO_ERROR_ACKNOWLEDGE= 5,	
        FNIO_ERROR_SLAVE_DEVICE_BUSY= 6,   
        FNIO_ERROR_MEMORY_PARITY_ERROR= 8,	
        FNIO_ERROR_GATEWAY_PATH_UNAVAILABLE= 10, 
        FNIO_ERROR_GATEWAY_TARGET_DEVICE_FAILED_TO_RESPOND= 11,	
       
        
        /// <summary>
        /// 12, 13, 17 and 18 are not assigned in this block of transaction and network codes.
        /// </summary>
        FNIO_ERROR_UNKNOW= 14, 
        FNIO_ERROR_ILLEGAL_TRANSACTION_ID= 15,  
        FNIO_ERROR_TRANSACTION_TIMEOUT= 16,  
        FNIO_ERROR_ILLEGAL_PROTOCOL_TYPE= 19,  
        FNIO_ERROR_NETWORK_IS_BUSY= 20,  
        FNIO_ERROR_NETWORK_ERROR= 21,  
        FNIO_ERROR_ILLEGAL_PROTOCAL_ID= 22,  
        FNIO_ERROR_ILLEGAL_UNIT_ID= 23,  
        FNIO_ERROR_NETWORK_BLOCK= 24,  
        FNIO_ERROR_BROKEN_NETWORK_LINK= 25,
        
        
        FNIO_ERROR_ILLEGAL_NODE_ADDRESS= 30,  
        FNIO_ERROR_CRC_CHECK_FAIL= 31,  
       
        
        
        /// <summary>
        /// Codes 40 to 50 follow with no gaps.
        /// </summary>
        FNIO_ERROR_RESOURCES_NOT_AVAILABLE= 40,   
        FNIO_ERROR_SERVICE_NOT_SUPPORT= 41,   
        FNIO_ERROR_ALREADY_IN_REQUEST_MODE= 42,   
        FNIO_ERROR_OBJECT_STATE_CONFLICT= 43,   
        FNIO_ERROR_PERMISSION_CHECK_FAILED= 44,  
        FNIO_ERROR_DEVICE_STATE_CONFLICT= 45,  
        FNIO_ERROR_NO_RESPONSE= 46,   
        FNIO_ERROR_FORMAT_ERROR= 47,   
        FNIO_ERROR_RESET_COMMAND_STILL_ACTIVE= 48,  
        FNIO_ERROR_INVALID_MAC_ID= 49,   
        FNIO_ERROR_NOT_CONFIGURED= 50,   
    }

    /// <summary>
    /// System-level codes sit at 0x000x, below the device range, which starts at 0x1000.
    /// </summary>
    internal enum FNIO_SYS_CMD
    {
        SYS_VERSION = 0x0001,
        SYS_VENDOR_NAME = 0x0002,
        SYS_CONNECTION_TIMEOUT = 0x0005,
        SYS_DEVICE_NUM = 0x0006
		
    }

    /// <summary>
    /// Device parameter codes passed to DEV_GetParamToObject and DEV_SetParam; the leading hex
    /// digit groups them, for example 0x1xxx identity, 0x3xxx network, 0x4xxx slots and 0x9xxx
    /// connection behaviour.
    /// </summary>
    public enum FNIO_DEV_CMD
    {
        DEV_VENDOR_ID = 0x1000,
        DEV_DEVICE_TYPE = 0x1001,
        DEV_PRODUCT_CODE = 0x1002,
        DEV_FIRMWARE_VERSION = 0x1003,
        DEV_SERIAL_NUMBER = 0x1004,
        DEV_PROCDUCT_NAME = 0x1005,
        DEV_FIRMWARE_RELEASE_DATE = 0x1007,

        DEV_WATCHDOC_TIME = 0x2000,
        DEV_IO_UPDATE_TIME = 0x2004,
        DEV_MAIN_LOOP_TIME = 0x2005,

        DEV_CONNECTION_TIMEOUT_TIME = 0x3001,
        DEV_CONNECTED_NUMBER = 0x3002,
        DEV_PORT_NUMBER = 0x3003,
        DEV_INTERFACE_SPEED = 0x3004,
        DEV_BOOTP_ENABLE = 0x3005,
        DEV_ARP_ENABLE = 0x3006,
        DEV_IP_ADDRESS = 0x3007,
        DEV_SUBNET_MASK = 0x3008,
        DEV_GATEWAY = 0x3009,
        DEV_MAC_ID = 0x300A,

        DEV_EXPANSION_SLOT_NUMBER = 0x4009,
        DEV_ACTIVE_SLOT_NUMBER = 0x400A,
        DEV_INACTIVE_SLOT_NUMBER = 0x400B,
        DEV_INPUT_PROCESS_IMAGE_MODE = 0x400D,
        DEV_OUTPUT_PROCESS_IMAGE_MODE = 0x400E,
        DEV_INACTIVE_SLOT_LIST = 0x400F,
        DEV_ACTIVE_SLOT_LIST = 0x4010,
        DEV_ALARM_SLOT_LIST = 0x4011,
        DEV_DEVICE_BUS_STATUS = 0x4012,
        DEV_VENDOR_CODE = 0x4017,

        DEV_DEVICE_RESET = 0x5001,

        DEV_INPUT_IMAGE_SIZE = 0x7000,
        DEV_OUTPUT_IMAGE_SIZE = 0x7001,

        DEV_RECONNECT_TIMEOUT = 0x9000,
        DEV_RESPONSE_TIMEOUT = 0x9001,
        DEV_UPDATE_FREQUENCY = 0x9002,
        DEV_AUTO_CONNECTION = 0x9003,
        DEV_SAFETY_MODE = 0x9004,
        DEV_SAFETY_TIMEOUT = 0x9005,
        DEV_RETRY_NUMBER = 0x9006,
        
        // PIO Device
        DEV_RBUS_COUNT = 0x30096,
        /// <summary>
        /// The PIO codes run past 0xFFFF (0x30097 = 196759), so they fit only because the enum's
        /// underlying type is int; a narrower underlying type would not compile.
        /// </summary>
        DEV_DIPSWITCHADDR = 0x30097,
        DEV_MACID_SWITCH = 0x3A008,
        DEV_MACID_WRITE = 0xF000,

        /// <summary>
        /// The IP, subnet and gateway codes step by 2 (0x3B000, 0x3B002, 0x3B004); the serial,
        /// station and IP-method codes after them step by 1.
        /// </summary>
        DEV_PIO_IP_ADDRESS = 0x3B000,
        DEV_PIO_SUBNET_MASK = 0x3B002,
        DEV_PIO_GATEWAY = 0x3B004,
        DEV_PIO_RS232_BAUD_RATE = 0x3B006,
        DEV_PIO_RS232_SETTING = 0x3B007,
        DEV_PIO_RS485_BAUD_RATE = 0x3B008,
        DEV_PIO_RS485_SETTING = 0x3B009,
        DEV_PIO_MODBUS_STATION = 0x3B00A,
        DEV_PIO_IP_SETTING_METHOD = 0x3B00B,
        DEV_PIO_RTC = 0x3B020,

        DEV_HOTSWAP_SLOT = 0x3A064
    }
    /// <summary>
    /// Slot parameter codes sent with hSlot through DEV_GetIoParamToObject and DEV_SetIoParam;
    /// 0xAxxx covers module configuration and identity, while 0xBxxx and 0xCxxx hold the SP and
    /// calibration items.
    /// </summary>
    public enum FNIO_IO_CMD
    {
        //application configuration area
        IO_MODULE_ID = 0xA000,
        IO_INPUT_BIT_SIZE = 0xA008,
        IO_OUTPUT_BIT_SIZE = 0xA009,
        IO_INPUT_SLOT_DATA = 0xA00A,
        IO_OUTPUT_SLOT_DATA = 0xA00B,
        IO_ST_NUMBER = 0xA00E,
        IO_MODULE_DESCRIPTION = 0xA00F,
        IO_CONFIGURATION_PARAMETER_SIZE = 0xA010,
        IO_CONFIGURATION_PARAMETER = 0xA011,

        IO_PROCDUCT_CODE = 0xA015,
        IO_CATALOG_NUNBER = 0xA016,
        IO_FIRMWARE_VERSION = 0xA017,
        IO_FIRMWARE_RELEASE_DATE = 0xA019,

        IO_EXPANSION_CLASS = 0xA01A,
        IO_MAINTENANCE_DATA = 0xA01B,
        IO_INPUT_MODULE_VENDER_PARAMETER = 0xA01C,
        IO_OUTPUT_MODULE_VENDER_PARAMETER = 0xA01D,
        IO_READ_REQ = 0xA01E,
        IO_WRITE_REQ = 0xA01F,
        IO_READ_TOTAL_LENGTH = 0xA020,
        IO_WRITE_TOTAL_LENGTH = 0xA021,

        /// <summary>
        /// At 0xD00A this member is listed before the 0xB0xx and 0xCxxx items, so member order here
        /// does not follow numeric order.
        /// </summary>
        IO_VENDOR_CODE = 0xD00A,
        IO_SP_IO_PARAMETER = 0xB001,
        IO_SP_RTD_OFFSET_TEMP = 0xB012,
        IO_SP_TC_OFFSET_TEMP = 0xB022,
        IO_SP_TC_OFFSET_CJC = 0xB023,

        IO_SP_CALIBRATION = 0xC001,
        IO_SP_UPDATE_FLASH_MEM = 0xC002,
        IO_SP_MODULE_ID = 0xC003,
        IO_SP_DATA = 0xC004,
        IO_SP_OFFSET = 0xC008,
        IO_SP_GAIN = 0xC009,
        IO_SP_GAIN_EX = 0xC00A,

        IO_SP_RTD_CALIBRATION_DATA1 = 0xC018,
        IO_SP_RTD_CALIBRATION_DATA2 = 0xC019,
        IO_SP_RTD_CALIBRATION_DATA3 = 0xC01A,
        IO_SP_RTD_CALIBRATION_DATA4 = 0xC01B,

        IO_SP_TC_CALIBRATION_DATA1 = 0xC028,
        IO_SP_TC_CALIBRATION_DATA2 = 0xC029,
        IO_SP_TC_CALIBRATION_DATA3 = 0xC02C,
        IO_SP_TC_CALIBRATION_DATA4 = 0xC02D,
        IO_SP_TC_CALIBRATION_DATA5 = 0xC02E,
        IO_SP_TC_CALIBRATION_DATA6 = 0xC02F,

        //temperature control module
        IO_SP_TEMP_CONTROL_OUTPUT = 0xC041,
        IO_SP_TEMP_CONTROL_ALARM = 0xC042,
        IO_SP_TEMP_CONTROL_LED_TEST = 0xC043,
        IO_SP_TEMP_CONTROL_EXT_CJC = 0xC044,
        /// <summary>
        /// This member is 0xB01C even though it is listed after the 0xC04x temperature-control
        /// codes.
        /// </summary>
        IO_SP_DIAGNOSTIC_LED = 0xB01C
    }

    /// <summary>
    /// Data type tags, consecutive from 0x21000 (UNKNOWN) to 0x2100D (UINT8_ARRAY).
    /// </summary>
    internal enum FNIO_DATATYPE
    {
        DATATYPE_UNKNOWN = 0x21000,
        DATATYPE_STRING = 0x21001,
        DATATYPE_INT8 = 0x21002,
        DATATYPE_UINT8 = 0x21003,
        DATATYPE_INT16 = 0x21004,
        DATATYPE_UINT16 = 0x21005,
        DATATYPE_INT32 = 0x21006,
        DATATYPE_UINT32 = 0x21007,
        DATATYPE_INT64 = 0x21008,
        DATATYPE_UINT64 = 0x21009,
        DATATYPE_FLOAT32 = 0x2100A,
        DATATYPE_FLOAT64 = 0x2100B,
        DATATYPE_HANDLE = 0x2100C,
        DATATYPE_UINT8_ARRAY = 0x2100D
    }

    /// <summary>
    /// These access modes number from their own base, 0x13000, unlike AccessMode above, which
    /// numbers from 0.
    /// </summary>
    internal enum FNIO_ACCESS_MODE
    {
        READ_ONLY = 0x13000,
        WRITE_ONLY = 0x13001,
        READ_WRITE = 0x13002,
        NOT_IMPLEMENT = 0x13003
    }

    internal enum FNIO_DATA_INFO
    {
        DATA_ACCESS_MODE = 0x12000,
        DATA_TYPE = 0x12001,
        /// <summary>
        /// Info selectors start at 0x12000; 0x12002 is not listed, so DATA_MIN is 0x12003.
        /// </summary>
        DATA_MIN = 0x12003,
        DATA_MAX = 0x12004,
        DATA_INC = 0x12005,
        DATA_VALUE = 0x12006
    }

    /// <summary>
    /// DEV_IoUpdateStart maps its isEvent flag onto these two values and sends the result as a
    /// short.
    /// </summary>
    public enum IoUpdateType
    {
        IO_UPDATE_PERIODIC = 0,
        IO_UPDATE_EVENT = 1
    }


    public enum MESSAGE_ACT
    {
        READ,
        WRITE,
        ALL_READ,
        ALL_WRITE,
        END
    }

    /// <summary>
    /// The explicit values 0 and 1 pick word or byte hex output.
    /// </summary>
    public enum WRITE_METHOD
    {
        WORD_HEX = 0x00,
        BYTE_HEX = 0x01
    }

    /// <summary>
    /// Sequential layout keeps the fields in declared order, so StructureToPtr in DEV_OpenDevice232
    /// produces a 24-byte block under the default ANSI character set.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct RS232SetOpenDevParam
    {
        /// <summary>
        /// ByValTStr puts the port name inline as a fixed 16-character field rather than as a
        /// pointer to a string.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
        public string strComportName;

        /// <summary>
        /// BaudRate starts at offset 16, right after the name, and the four one-byte settings
        /// follow at offsets 20 to 23.
        /// </summary>
        public UInt32 BaudRate;
        public byte DataBit;
        public byte StopBit;
        public byte ParityBit;
        public byte NodeAddr;
    }

    /// <summary>
    /// DEVICE HANDLE은 ACCESS권한을 요청 받았음 / 해당 핸들에는 Port 번호도 포함
    /// SLOT이라는 개념은 DEVICE 번호 이후 핸들에 포함
    /// Device ->Network에서 같은 모듈을 여러개 가지고 있을 수 있기 때문에 하나의 핸들이 아니라 2개의 핸들로 표시
    /// </summary>
    public struct SYSTEMHANDLE
    {
        /// <summary>
        /// DevFnioLib fills these three handles in order: phsystem in DEV_InitSystem, hDevice in
        /// the open calls and hSlot in DEV_IoGetIoModule. Because this is a struct, each wrapper
        /// method takes it by ref so the updates reach the caller's copy.
        /// </summary>
        public IntPtr phsystem;
        public IntPtr hDevice;
        public IntPtr hSlot;
    }
}
