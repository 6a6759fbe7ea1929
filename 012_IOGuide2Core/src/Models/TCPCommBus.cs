/*
 * Modbus TCP bus description identified only by its IP address. The address lives in a spec
 * parameter that is also exposed for editing through Properties, so the public property and the
 * editor share one value. Equality, hashing and overlap checks all compare just the address;
 * copies are made by JSON round-trip.
 */
using System;
using System.Collections.Generic;
using System.Net;
using Common.SolmetorParam;
using Common.SolmetorParam.CommBus;
using Common.SolmetorParam.Converters;
using IOGuide2.Core.Managers;
using IOGuide2.Core.Utilities;
using IOGuide2.Core.Converters;
using Newtonsoft.Json;

namespace IOGuide2.Core.Models
{
  public class TCPCommBus : IModbusCommBus
  {
    /// <summary>
    /// Explicit interface member returning the typed copy, so callers get a TCP bus from either
    /// entry point.
    /// </summary>
    IModbusCommBus IModbusCommBus.DeepCopy()
    {
      return DeepCopy();
    }


    public CommBusType BusType { get => CommBusType.ModbusTCP; }

    /// <summary>
    /// In TCP, do not use
    /// </summary>
    [JsonIgnore]
    public byte NodeAddress { get => 1; }

    public string Description => IPAddress?.ToString();

    public IPAddress IPAddress
    {
      get => this.IPAddressProperty.RawValue;
      set => this.IPAddressProperty.RawValue = value;
    }

    [JsonIgnore]
    public IPAddressSpecParam IPAddressProperty { get; set; }

    public ISpecParam[] Properties { get; }

    public TCPCommBus(IPAddress ipAddress)
    {
      // The parameter must exist before IPAddress is set, because that setter writes into it;
      // IPAddress.Any is overwritten below.
      this.IPAddressProperty = new IPAddressSpecParam(SingletonBase<LanguageManager>.This.UI?["Model.CommBus.TCP.Property.IPAddress.Name"], IPAddress.Any)
      {
        IsEditable = true,
        Converter = new IPAddressToStringConverter()
      };
      this.Properties = new ISpecParam[]
      {
        IPAddressProperty
      };

      // A null address throws before the parameter's placeholder is replaced.
      this.IPAddress = ipAddress ?? throw new ArgumentNullException(nameof(ipAddress));
    }

    public bool Update(IModbusCommBus commBus)
    {
      // Only another TCP bus is accepted; its address is copied and true returned, anything else
      // returns false and leaves this bus unchanged.
      if (Validate(commBus))
      {
        if (commBus is TCPCommBus p)
        {
          this.IPAddress = p.IPAddress;

          return true;
        };
      }

      return false;
    }

    public bool Validate(IModbusCommBus commBus)
    {
      if (commBus is TCPCommBus) return true;
      else return false;
    }

    public bool ValidateSerialSetting(IModbusCommBus commBus) => true;

    public bool IsOverlapped(IModbusCommBus commBus)
    {
      if (commBus is TCPCommBus p)
      {
        // Two TCP buses overlap when their addresses are equal; other bus types never overlap.
        return this.IPAddress.Equals(p.IPAddress);
      }

      return false;
    }

    public override bool Equals(object obj)
    {
      return obj is TCPCommBus p && EqualityComparer<IPAddress>.Default.Equals(this.IPAddress, p.IPAddress);
    }

    public override int GetHashCode()
    {
      // Hash depends only on the address, consistent with Equals.
      return -2138420020 + EqualityComparer<IPAddress>.Default.GetHashCode(this.IPAddress);
    }

    public override string ToString()
    {
      // Uses the parameter's localized name as the label, followed by the address.
      return $"{this.IPAddressProperty.Name}: {this.IPAddress}";
    }

    public TCPCommBus DeepCopy()
    {
      return JsonUtility.DeepCopy(this);
    }
  }
}
