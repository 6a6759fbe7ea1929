/*
 * Wraps one network adapter and a server listening on port 67 at the adapter's address. It turns
 * each received packet into a request record and keeps at most MAX_REQUEST_COUNT records, newest
 * first. A repeat from the same hardware and IP address updates the existing record and moves it
 * to the top; any other packet inserts a new record. List changes are made on the UI dispatcher
 * thread. Count is the sum of the per-record counts and is re-announced whenever the list or a
 * record's count changes.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Windows;

namespace BootpServer.Models
{
    public class BootpInterface : Caliburn.Micro.PropertyChangedBase
    {
        public const int MAX_REQUEST_COUNT = 100;

        private bool _isRunning;
        private DateTime _dateTime;
        private readonly ObservableCollection<BootpRequest> _requests;
        private ReadOnlyObservableCollection<BootpRequest> _readonlyRequests;

        public string DisplayName { get; }

        public NetworkInterface NetworkInterface { get; }
        public SolmetorBootpServer Server { get; }

        public IPAddress IPAddress { get; }
        public IPAddress SubnetMask { get; }
        public IPAddress Gateway { get; }

        /// <summary>
        /// The read-only wrapper is created on first use over the same list, so views see every
        /// change but cannot edit the list.
        /// </summary>
        public ReadOnlyObservableCollection<BootpRequest> Requests => _readonlyRequests ?? (_readonlyRequests = new ReadOnlyObservableCollection<BootpRequest>(_requests));

        public int Count
        {
            get
            {
                int count = 0;

                foreach (var request in _requests)
                    count += request.Count;

                return count;
            }
        }

        public bool IsRunning
        {
            get => _isRunning;
            set => Set(ref _isRunning, value);
        }

        public DateTime DateTime
        {
            get => _dateTime;
            set => Set(ref _dateTime, value);
        }

        public BootpInterface(NetworkInterface networkInterface, IPAddress ipAddress, IPAddress subnetMask, IPAddress gateway)
        {
            NetworkInterface = networkInterface ?? throw new ArgumentNullException(nameof(networkInterface));
            IPAddress = ipAddress ?? throw new ArgumentNullException(nameof(ipAddress));
            SubnetMask = subnetMask ?? throw new ArgumentNullException(nameof(subnetMask));
            Gateway = gateway ?? IPAddress.Any;

            DisplayName = NetworkInterface.Description + " (" + NetworkInterface.Name + ")";
            _requests = new ObservableCollection<BootpRequest>();
            _requests.CollectionChanged += OnRequestCollectionChanged;

            // If the server cannot be created, Server stays null and both Run and Stop then do
            // nothing.
            try
            {
                Server = new SolmetorBootpServer(IPAddress, SolmetorBootpServer.BootpServerPort);
                Server.PacketReceived += OnPacketReceived;
            }
            catch
            {
            }
        }

        public void Run()
        {
            if(!IsRunning && Server != null)
            {
                Server.Start();
                IsRunning = true;
            }
        }

        public void Stop()
        {
            if (IsRunning && Server != null)
            {
                Server.Stop();
                IsRunning = false;
            }
        }

        public void AddRequest(BootpRequest request)
        {
            // A record that already belongs to an interface is ignored, so a record sits in at
            // most one list.
            if (request.BootpInterface == null)
            {
                // Removes the oldest records first so that, after the insert, the list holds at
                // most MAX_REQUEST_COUNT. With 100 records the loop runs once, leaving 99, and the
                // new record brings the total back to 100.
                for (int i = 0; i <= (_requests.Count - MAX_REQUEST_COUNT); i++)
                    RemoveRequest(_requests.Last());

                _requests.Insert(0, request);
                request.BootpInterface = this;
            }
        }

        public void RemoveRequest(BootpRequest request)
        {
            if (request.BootpInterface == this)
            {
                _requests.Remove(request);
                request.BootpInterface = null;
            }
        }

        public void ClearRequests()
        {
            _requests.Clear();
            // MinValue marks that no request has been seen since the list was cleared.
            DateTime = DateTime.MinValue;
        }

        private void OnRequestCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            NotifyOfPropertyChange(nameof(Count));
        }

        private void OnPacketReceived(SolmetorBootpServer server, IPEndPoint remoteEndPoint, DhcpPacket packet)
        {
            var protocol = BootpType.BOOTP;

            // A packet with any defined DHCP message type counts as DHCP; every other packet
            // counts as BOOTP.
            if (packet.MessageType != DhcpMessageType.Undefined)
                protocol = BootpType.DHCP;

            var request = new BootpRequest(packet, protocol, packet.CHAddr, packet.CIAddr, packet.Xid);

            // A vendor device with no address yet reports IPAddress.Any. In that case the sender's
            // socket address is used instead, and matching in Compare then relies on that address.
            if (request.IsVendorDevice && request.IPAddress.Equals(IPAddress.Any))
                request.IPAddress = remoteEndPoint.Address;

            // Invoke blocks this receive callback until the list work has finished on the UI
            // thread.
            Application.Current.Dispatcher.Invoke(() =>
            {
                // The loop scans a snapshot array, so the Move below cannot disturb it.
                foreach (var req in Requests.ToArray())
                {
                    if (req.Compare(request))
                    {
                        req.Update(request);

                        var idx = _requests.IndexOf(req);
                        // Index 0 is already the top of the list, so no move is needed there.
                        if (idx > 0)
                            _requests.Move(idx, 0);

                        return;
                    }
                }

                AddRequest(request);
            });

            // Runs on the receive thread after the dispatcher call returns, for both updated and
            // new records.
            DateTime = request.DateTime;
        }
    }
}
