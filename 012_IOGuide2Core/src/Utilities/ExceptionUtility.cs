/*
 * Walks an exception's InnerException chain. One helper joins every message from outermost to
 * innermost, and returns null for a null exception. The other returns the first exception in the
 * chain, starting with the exception itself, that is a T.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace IOGuide2.Core.Utilities;

public static class ExceptionUtility
{
    public static string? GetExceptionMessages(Exception? exception)
    {
        List<string> exceptionMessages = [];
        while (exception != null)
        {
            exceptionMessages.Add(exception.Message);
            exception = exception.InnerException;
        }

        if (!exceptionMessages.Any()) return null;
        // E.g. outer "A" wrapping inner "B" gives "A", a line break, then " ------> B".
        return string.Join($"{Environment.NewLine} ------> ", exceptionMessages);
    }

    public static T? FindInnerException<T>(this Exception ex)
        where T : Exception
    {
        var current = ex;
        while(current != null)
        {
            if(current is T target)
            {
                return target;
            }
            current = current.InnerException;
        }
        return null;
    }
}
