/*
 * Derives subnet addresses by combining an address with its mask byte by byte. The broadcast
 * address sets every host bit, and the network address clears every host bit. IsInSubnet compares
 * the network addresses of two addresses under one mask. If the address and mask differ in byte
 * length, as with IPv4 against IPv6, the helpers return null, and IsInSubnet turns that into
 * false.
 */
using System;
using System.Net;

namespace IOGuide2.Core.Extensions
{
    /// <summary>
    /// IPAddress 확장클래스
    /// </summary>
    public static class IPAddressExtensions
    {
        static public IPAddress GetBroadcastAddress(this IPAddress address, IPAddress subnetMask)
        {
            byte[] ipAdressBytes = address.GetAddressBytes();
            byte[] subnetMaskBytes = subnetMask.GetAddressBytes();

            if (ipAdressBytes.Length != subnetMaskBytes.Length)
                return null;

            byte[] broadcastAddress = new byte[ipAdressBytes.Length];
            for (int i = 0; i < broadcastAddress.Length; i++)
            {
                broadcastAddress[i] = (byte)(ipAdressBytes[i] | (subnetMaskBytes[i] ^ 255));
            }
            return new IPAddress(broadcastAddress);
        }

        static public IPAddress GetNetworkAddress(this IPAddress address, IPAddress subnetMask)
        {
            byte[] ipAdressBytes = address.GetAddressBytes();
            byte[] subnetMaskBytes = subnetMask.GetAddressBytes();

            if (ipAdressBytes.Length != subnetMaskBytes.Length)
                return null;

            byte[] networkAddress = new byte[ipAdressBytes.Length];
            for (int i = 0; i < networkAddress.Length; i++)
            {
                networkAddress[i] = (byte)(ipAdressBytes[i] & (subnetMaskBytes[i]));
            }
            return new IPAddress(networkAddress);
        }

        /// <summary>
        /// The extended address is address2, but argument order does not matter: both go through
        /// the same mask and then Equals.
        /// </summary>
        static public bool IsInSubnet(this IPAddress address2, IPAddress address, IPAddress subnetMask)
        {
            var network1 = address.GetNetworkAddress(subnetMask);
            var network2 = address2.GetNetworkAddress(subnetMask);

            if (network1 != null && network2 != null)
                return network1.Equals(network2);

            return false;
        }
    }
}
