/*
 * Application exception carrying an enum message code, its format arguments and the local time it
 * was created. The code's name becomes the exception message.
 */
using System;
using IOGuide2.Core.Managers;

namespace IOGuide2.Core.Models
{
  public class SolmetorException : Exception
  {
    public DateTime DateTime { get; }

    public Enum MessageCode { get; }

    public object[] Parameters { get; }

    public SolmetorException(Exception innerException, Enum messageCode, params object[] parameters) : base(messageCode.ToString(), innerException)
    {
      DateTime = DateTime.Now;
      MessageCode = messageCode;
      Parameters = parameters;
    }

    /// <summary>
    /// Chains to the main constructor with no inner exception.
    /// </summary>
    public SolmetorException(Enum messageCode, params object[] parameters) : this(null, messageCode, parameters) { }
  }
}
