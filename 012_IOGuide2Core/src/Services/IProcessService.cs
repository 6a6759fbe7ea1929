using System;

namespace IOGuide2.Core.Services
{
    public interface IProcessService : IDisposable
    {
    }
}
