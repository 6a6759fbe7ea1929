/*
 * Wraps a Modbus exception response in a .NET exception, using the response's text as the message.
 */
using System;

namespace IOGuide2.Core.Models
{
    public class ModbusException : Exception
    {
        #region â— Properties â—

        public ExceptionResponse Response { get; }
        /// <summary>
        /// Casts the response's raw code to the ModbusExceptionCode enum on each read.
        /// </summary>
        public ModbusExceptionCode ExceptionCode => (ModbusExceptionCode)Response.ExceptionCode;

        #endregion

        #region â— Constructors â—

        public ModbusException(ExceptionResponse exceptionResponse) : base(exceptionResponse.ToString())
        {
            this.Response = exceptionResponse ?? throw new ArgumentNullException(nameof(exceptionResponse));
        }

        #endregion
    }
}
