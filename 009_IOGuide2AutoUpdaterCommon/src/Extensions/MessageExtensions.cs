/*
 * Flattens an exception and its chain of inner exceptions into one multi-line string.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace IOGuide2.AutoUpdater.Common.Extensions
{
    public static class MessageExtensions
    {
        public const string InnerMessagePrefix = " ------> ";

        /// <summary>
        /// Walks the InnerException links from the outermost exception inward, writing one prefixed
        /// line per exception built by messageAction. An outer exception with one inner gives two
        /// lines; a null exception gives null.
        /// </summary>
        public static string GetInnerMessage(this Exception exception, Func<Exception, string> messageAction)
        {
            var innerMessages = new List<string>();
            while (exception != null)
            {
                innerMessages.Add(InnerMessagePrefix + messageAction(exception));
                exception = exception.InnerException;
            }
            if (innerMessages.Any())
            {
                return string.Join(Environment.NewLine, innerMessages);
            }
            return null;
        }
    }
}
