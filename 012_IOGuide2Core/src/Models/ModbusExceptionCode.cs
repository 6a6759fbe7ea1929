namespace IOGuide2.Core.Models
{
    public enum ModbusExceptionCode : byte
    {
        IllegalFunction = 0x01, // The function code reveiced in the query is not an allowable action for the server. 
        IllegalDataAddress = 0x02, //The data address received in the query is not an allowable address for the server. 
        IllegalDataValue = 0x03, //A value contained in the query data field is not an allowable value for server. 
        SlaveDeviceFailure = 0x04, //An unrecoverable error occurred while the server attempted to perform the requested action. 
        Acknowledge = 0x05, //The server has accepted the request and is processing it. 
        SlaveDeviceBusy = 0x06, //The server is processing a long-duration program command. 
        MemoryParityError = 0x08, //The server attempted to read record file, but detected a parity(bad) error in the memory. 
        GatewayPathUnavaliable = 0x0A, //Gateway board received an an inocrrect or incomplete configuration request from the host device driver. 
        GatewayTargetDeviceFailedToRespond = 0x0B, //The gateway is falsely configured or overloaded. 
    }
}
