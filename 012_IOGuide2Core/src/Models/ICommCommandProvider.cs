/*
 * Exposes a communication parameter with cancellable async read and write commands, plus matching
 * methods. Those methods take a throwException flag, and the interface also carries a settable
 * exception callback.
 */
using Common.SolmetorParam;
using Common.SolmetorParam.Ports;
using CommunityToolkit.Mvvm.Input;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace IOGuide2.Core.Models
{
    public interface ICommCommandProvider
    {
        ICommParam CommParam { get; }
        IAsyncRelayCommand<CancellationToken> ReadCommand { get; }
        IAsyncRelayCommand<CancellationToken> WriteCommand { get; }
        Action<Exception> ExceptionHandler { get; set; }
        Task ReadAsync(CancellationToken cancellationToken, bool throwException);
        Task WriteAsync(CancellationToken cancellationToken, bool throwException);
    }
}
