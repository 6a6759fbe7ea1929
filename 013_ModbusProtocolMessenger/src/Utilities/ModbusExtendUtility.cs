/*
 * Holds shared Modbus helpers. One is a table that turns a device exception code into readable
 * text. Another is the one NModbus factory that both connection settings use to build masters. The
 * last is an extension that sends a function 8 diagnostics request through the master's
 * custom-message path and returns the reply data as bytes.
 */
using System.Collections.Generic;
using ModbusProtocolMessenger.Models;
using ModbusProtocolMessenger.Utilities;
using NModbus;
using NModbus.Data;
using NModbus.Extensions;

namespace ModbusProtocolMessenger.Utilities
{
    static internal class ModbusExtendUtility
    {
        /// <summary>
        /// Codes 9 and anything above 11 have no entry, so indexing with them throws
        /// KeyNotFoundException.
        /// </summary>
        public static readonly Dictionary<byte, string> ExceptionMessages = new()
        {
            { 1,                                                  "Illegal Function" },
            { 2,                                                  "Illegal Data Address" },
            { 3,                                                  "Illegal Data Value" },
            { 4,                                                  "Slave Device Failure" },
            { 5,                                                  "Acknowledge" },
            { 6,                                                  "Slave Device Busy" },
            { 7,                                                  "Negative Acknowledge" },
            { 8,                                                  "Memory Parity Error" },
            { 10,                                                 "Gateway Path Unavailable" },
            { 11,                                                 "Gateway Target Device Failed to Respond" },
        };

        public static ModbusFactory Factory { get; } = new ModbusFactory();

        /// <summary>
        /// subFunction fills the request's sub-function field and sendData becomes its data words;
        /// the reply's data comes back as network-order bytes.
        /// </summary>
        public static byte[] Diagnostics(this IModbusMaster modbusMaster, byte slaveAddress, ushort subFunction, ushort[] sendData)
        {
            var message = new DiagnosticsMessage(slaveAddress, subFunction, new RegisterCollection(sendData));
            // The same message type is used for the request and the parsed reply.
            var response = modbusMaster.ExecuteCustomMessage<DiagnosticsMessage>(message);
            return response.Data.NetworkBytes;
        }
    }
}
