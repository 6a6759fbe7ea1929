/*
 * Logging contract: an entry by code with format arguments, by exception with an optional
 * write-out, or by code and exception together.
 */
using System;

namespace IOGuide2.Core.Services
{
    public interface ILogService
    {
        void AddLog(Enum code, params object[] args);

        void AddLog(Exception exception, bool writeOut = true);

        void AddLogWithException(Enum code, Exception exception, params object[] args);
    }
}
