/*
 * A connection the messenger can send through: Validate throws on settings that cannot work, and
 * OpenModbusMaster connects and returns a master that the caller disposes.
 */
using System.ComponentModel;
using NModbus;

namespace ModbusProtocolMessenger.Models
{
    public interface ICommSetting : INotifyPropertyChanged
    {
        string Name { get; }
        void Validate();
        IModbusMaster OpenModbusMaster();
    }
}
