/*
 * Records one device that asked for an address: the first six bytes of its hardware address, its
 * IP address, protocol, transaction ID, arrival time and a count of repeats. A repeat request is
 * matched with Compare and merged into the existing record with Update. Update refreshes the
 * packet details and raises Count, which tells the owning interface that its total has changed.
 */
using System;
using System.Linq;
using System.Net;

namespace BootpServer.Models
{
    public class BootpRequest :Caliburn.Micro.PropertyChangedBase
    {
        private DateTime _dateTime;
        private BootpType _protocol;
        private uint _transActionID;
        private IPAddress _ipAddress;
        private int _count = 1;

        public byte[] MacAddress { get; }

        public DhcpPacket RequestPacket { get; private set; }

        public BootpInterface BootpInterface { get; internal set; }

        /// <summary>
        /// The first three hardware-address bytes are checked against
        /// Common.Vendor.VendorInformation.MAC_OUI.
        /// </summary>
        public bool IsVendorDevice => MacAddress.Take(3).SequenceEqual(Common.Vendor.VendorInformation.MAC_OUI);

        public IPAddress IPAddress
        {
            get => _ipAddress;
            set => Set(ref _ipAddress, value);
        }

        public int Count
        {
            get => _count;
            private set
            {
                // Set returns true only when the value really changes, so the owner's total is
                // re-announced only then. BootpInterface is null while the record is in no list.
                if (Set(ref _count, value))
                    BootpInterface?.NotifyOfPropertyChange(nameof(BootpInterface.Count));
            }
        }

        public BootpType Protocol
        {
            get => _protocol;
            private set => Set(ref _protocol, value);
        }

        public DateTime DateTime
        {
            get => _dateTime;
            private set => Set(ref _dateTime, value);
        }

        public uint TransActionID
        {
            get => _transActionID;
            private set => Set(ref _transActionID, value);
        }

        public BootpRequest(DhcpPacket requestPacket, BootpType protocol, byte[] macAddress, IPAddress ipAddress, uint transActionID)
        {
            try
            {
                _dateTime = DateTime.Now;
                RequestPacket = requestPacket;
                Protocol = protocol;
                IPAddress = ipAddress;
                TransActionID = transActionID;


                // Addresses shorter than six bytes are rejected. Longer ones are cut to six bytes,
                // so Compare only ever looks at those six.
                if (macAddress == null || macAddress.Length < 6)
                    throw new Exception("Invalid MAC Address Format");

                MacAddress = macAddress.Take(6).ToArray();
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// MacAddress and IPAddress are left unchanged, because Compare matches records on them.
        /// </summary>
        public void Update(BootpRequest request)
        {
            DateTime = request.DateTime;
            Protocol = request.Protocol;
            RequestPacket = request.RequestPacket;
            TransActionID = request.TransActionID;

            Count += 1;
        }

        public bool Compare(BootpRequest request)
        {
            return
                request.MacAddress.SequenceEqual(MacAddress) &&
                request.IPAddress.Equals(IPAddress);
        }
    }
}
