/*
 * Exception that carries a ParameterCode as ErrorCode and the values describing the failure as
 * Parameters.
 */
using System;

namespace Common.SolmetorParam.Exceptions
{
    public class SolmetorParamException : Exception
    {
        public Enum ErrorCode { get; }
        public object[] Parameters { get; }

        public SolmetorParamException(ParameterCode errorCode, params object[] parameters)
            : this(null, errorCode, parameters)
        {
        }

        public SolmetorParamException(Exception innerException, ParameterCode errorCode, params object[] parameters)
            : base($"{errorCode}: {string.Join(", ", parameters ?? new object[0])}", innerException)
        {
            ErrorCode = errorCode;
            Parameters = parameters;
        }
    }
}
