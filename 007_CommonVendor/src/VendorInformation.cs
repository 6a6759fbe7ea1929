using System;

namespace Common.Vendor
{
    public static class VendorInformation
    {
        public const String AutoUpdateServerURL = "https://ioguide2-autoupdate.example/";
        public const String Vendor = "Evnedor";
        public const String Copyright = "© 2025 by EVNEDOR CO., LTD. ALL RIGHT RESERVED";
        public const String HomepageUrl = "https://evnedor.example/";
        private const byte MAC_OUI_BYTE_1 = 0x00;
        private const byte MAC_OUI_BYTE_2 = 0x14;
        private const byte MAC_OUI_BYTE_3 = 0xF7;
        /// <summary>
        /// Keeps the three prefix bytes in order, the first byte first.
        /// </summary>
        public static readonly byte[] MAC_OUI = { MAC_OUI_BYTE_1, MAC_OUI_BYTE_2, MAC_OUI_BYTE_3 };

    }
}
