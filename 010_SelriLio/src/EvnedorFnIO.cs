/*
 * Declares platform-invoke entry points into a native I/O library and wraps each one in an
 * instance method that returns the native short status unchanged. The native calls form a chain of
 * handles: LibInitSystem gives a system handle, DevOpenDevice combines it with connection info to
 * give a device handle, and IoGetIoModule combines a device handle with a slot index to give a
 * slot handle, which the Io* calls use. The GetParamToObject and GetIoParamToObject overloads hide
 * the unmanaged buffer that DevGetParam and IoGetParam write into. They copy the result back into
 * a managed byte array, character array or integer. The class keeps no handles itself, so callers
 * own every handle it hands out and must release each one.
 */
using System;
using System.IO.Ports;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text;

namespace SelriLio
{
    internal class EvnedorFnIO
    {
        /// <summary>
        /// Device-type codes passed as the DeviceType argument of DevOpenDevice; the wrapper layer
        /// opens devices with MODBUS_TCP and MODBUS_232.
        /// </summary>
        public const short MODBUS_TCP = 0;
        public const short MODBUS_232 = 1;
        public const short MODBUS_485 = 2;
        /// <summary>
        /// 502 is the well-known Modbus TCP port number.
        /// </summary>
        public const short MODBUS_PORT_NUMBER = 502;

        /// <summary>
        /// Update modes that DevIoUpdateStart accepts as its IoUpdateType argument.
        /// </summary>
        public const short IO_UPDATE_PERIODIC = 0;
        public const short IO_UPDATE_EVENT = 1;

        [DllImport(@"resource\DLL\EvnedorFnIO20.dll")]
        public static extern short LibInitSystem(ref IntPtr phSystem);

        [DllImport(@"resource\DLL\EvnedorFnIO20.dll")]
        public static extern short LibFreeSystem(IntPtr phSystem);

        [DllImport(@"resource\DLL\EvnedorFnIO20.dll")]
        public static extern short DevOpenDevice(IntPtr hSystem, IntPtr pDeviceInfo, short DeviceType, ref IntPtr phDevice);

        [DllImport(@"resource\DLL\EvnedorFnIO20.dll")]
        public static extern short DevCloseDevice(IntPtr hDevice);

        /// <summary>
        /// Every GetParamToObject overload below passes FNIO_DATA_INFO.DATA_VALUE as Info, and
        /// pDataSize is passed by reference, so the native call can both read the size and update
        /// it.
        /// </summary>
        [DllImport(@"resource\DLL\EvnedorFnIO20.dll")]
        public static extern short DevGetParam(IntPtr phDevice, FNIO_DEV_CMD Cmd, FNIO_DATA_INFO Info, IntPtr pData, ref short pDataSize);

        [DllImport(@"resource\DLL\EvnedorFnIO20.dll")]
        public static extern short DevSetParam(IntPtr phDevice, FNIO_DEV_CMD Cmd, IntPtr pData, ref short pDataSize);

        [DllImport(@"resource\DLL\EvnedorFnIO20.dll")]
        public static extern short IoGetIoModule(IntPtr phDevice, short SlotIndex, ref IntPtr phSlot);

        [DllImport(@"resource\DLL\EvnedorFnIO20.dll")]
        public static extern short IoGetParam(IntPtr hSlot, FNIO_IO_CMD Cmd, FNIO_DATA_INFO Info, IntPtr pData, ref short DataSize);

        [DllImport(@"resource\DLL\EvnedorFnIO20.dll")]
        public static extern short IoSetParam(IntPtr hSlot, FNIO_IO_CMD Cmd, IntPtr pData, ref short DataSize);

        [DllImport(@"resource\DLL\EvnedorFnIO20.dll")]
        public static extern short DevIoUpdateStart(IntPtr phDevice, short IoUpdateType);

        [DllImport(@"resource\DLL\EvnedorFnIO20.dll")]
        public static extern short DevIoUpdateStop(IntPtr phDevice);

        /// <summary>
        /// pBuffer is passed by reference to a single byte, so a caller hands over an array as ref
        /// arr[0]; the array must hold at least Len bytes from that element onward.
        /// </summary>
        [DllImport(@"resource\DLL\EvnedorFnIO20.dll")]
        public static extern short DevWriteOutputImage(IntPtr phDevice, short Addr, ref Byte pBuffer, short Len);

        [DllImport(@"resource\DLL\EvnedorFnIO20.dll")]
        public static extern short DevReadInputImage(IntPtr phDevice, short Addr, ref Byte pBuffer, short Len);

        /// <summary>
        /// The methods from here to FNIO_DevReadInputImage are one-line pass-throughs that give
        /// instance access to the static imports.
        /// </summary>
        public short FNIO_LibInitSystem(ref IntPtr phSystem)
        {
            return LibInitSystem(ref phSystem);
        }
        public short FNIO_LibFreeSystem(IntPtr hSystem)
        {
            return LibFreeSystem(hSystem);
        }
        public short FNIO_DevOpenDevice(IntPtr hSystem, IntPtr pDeviceInfo, short DeviceType, ref IntPtr phDevice)
        {
            return DevOpenDevice(hSystem, pDeviceInfo, DeviceType, ref phDevice);
        }
        public short FNIO_DevCloseDevice(IntPtr hDevice)
        {
            return DevCloseDevice(hDevice);
        }
        public short FNIO_DevGetParam(IntPtr phDevice, FNIO_DEV_CMD Cmd, FNIO_DATA_INFO Info, IntPtr pData, ref short pDataSize)
        {
            return DevGetParam(phDevice, Cmd, Info, pData, ref pDataSize);
        }

        public short FNIO_DevSetParam(IntPtr phDevice, FNIO_DEV_CMD Cmd, IntPtr pData, ref short pDataSize)
        {
            return DevSetParam(phDevice, Cmd, pData, ref pDataSize);
        }
        public short FNIO_IoGetIoModule(IntPtr phDevice, short SlotIndex, ref IntPtr phSlot)
        {
            return IoGetIoModule(phDevice, SlotIndex, ref phSlot);
        }
        public short FNIO_IoGetParam(IntPtr hSlot, FNIO_IO_CMD Cmd, FNIO_DATA_INFO Info, IntPtr pData, ref short DataSize)
        {
            return IoGetParam(hSlot, Cmd, Info, pData, ref DataSize);
        }
        public short FNIO_DevIoUpdateStart(IntPtr phDevice, short IoUpdateType)
        {
            return DevIoUpdateStart(phDevice, IoUpdateType);
        }

        public short FNIO_DevIoUpdateStop(IntPtr phDevice)
        {
            return DevIoUpdateStop(phDevice);
        }

        public short FNIO_DevWriteOutputImage(IntPtr phDevice, short Addr, ref Byte pBuffer, short Len)
        {
            return DevWriteOutputImage(phDevice, Addr, ref pBuffer, Len);
        }

        public short FNIO_DevReadInputImage(IntPtr phDevice, short Addr, ref Byte pBuffer, short Len)
        {
            return DevReadInputImage(phDevice, Addr, ref pBuffer, Len);
        }



        /// <summary>
        /// Round-trips val through an unmanaged block. The array is copied out before the call, so
        /// any bytes the native side leaves alone come back unchanged, and exactly val.Length bytes
        /// are copied back after the call.
        /// </summary>
        public short FNIO_GetParamToObject(IntPtr phDevice, FNIO_DEV_CMD Cmd, ref byte[] val, ref short Datasize)
        {
            short _result = 0;
            IntPtr pData = Marshal.AllocHGlobal(val.Length);
            Marshal.Copy(val, 0, pData, val.Length);

            // Datasize is forwarded exactly as the caller gave it, and whatever the native call
            // writes into it reaches the caller through the ref parameter.
            _result = FNIO_DevGetParam(phDevice, Cmd, FNIO_DATA_INFO.DATA_VALUE, pData, ref Datasize);
            Marshal.Copy(pData, val, 0, val.Length);
            Marshal.FreeHGlobal(pData);

            return _result;
        }
        /// <summary>
        /// The block is sized at two bytes per character, as Marshal.Copy copies them, so a
        /// 32-character array gives a 64-byte block.
        /// </summary>
        public short FNIO_GetParamToObject(IntPtr phDevice, FNIO_DEV_CMD Cmd, ref Char[] str, ref short Datasize)
        {
            short _result = 0;
            IntPtr pData = Marshal.AllocHGlobal(sizeof(char) * str.Length);
            Marshal.Copy(str, 0, pData, str.Length);
            _result = FNIO_DevGetParam(phDevice, Cmd, FNIO_DATA_INFO.DATA_VALUE, pData, ref Datasize);
            Marshal.Copy(pData, str, 0, str.Length);
            Marshal.FreeHGlobal(pData);

            // After the call, the characters are turned into bytes and decoded again, and the
            // result is split on NUL; str is replaced by the text before the first NUL, so its
            // length usually shrinks.
            byte[] unicodeBytes = System.Text.Encoding.Unicode.GetBytes(str);
            string[] spl = System.Text.Encoding.Default.GetString(unicodeBytes, 0, unicodeBytes.Length - 1).Split(new string[] { "\0" }, StringSplitOptions.None);
            str = spl[0].ToCharArray();
            return _result;
        }
        /// <summary>
        /// The native call writes directly into a four-byte stack local through its address. A
        /// local in an unsafe block does not move, so no pinning or heap block is needed.
        /// </summary>
        public short FNIO_GetParamToObject(IntPtr phDevice, FNIO_DEV_CMD Cmd, ref uint val, ref short Datasize)
        {
            short _result = 0;
            unsafe
            {
                UInt32 value = new UInt32();
                void* pVal = &value;

                IntPtr pData = new IntPtr(pVal);

                _result = FNIO_DevGetParam(phDevice, Cmd, FNIO_DATA_INFO.DATA_VALUE, pData, ref Datasize);

                val = value;
            }
            return _result;
        }
        public short FNIO_GetParamToObject(IntPtr phDevice, FNIO_DEV_CMD Cmd, ref short val, ref short Datasize)
        {
            short result = 0;
            unsafe
            {
                UInt16 value = new UInt16();
                void* pVal = &value;

                IntPtr pData = new IntPtr(pVal);

                result = FNIO_DevGetParam(phDevice, Cmd, FNIO_DATA_INFO.DATA_VALUE, pData, ref Datasize);

                // The 16-bit result is reinterpreted as signed, so a raw 0xFFFF comes back as -1
                // and 0x8000 as -32768.
                val = (short)value;
            }
            return result;
        }


        /// <summary>
        /// Uses the same copy-out, call, copy-back scheme as the device byte-array overload, but
        /// addresses a slot handle obtained from FNIO_IoGetIoModule.
        /// </summary>
        public short FNIO_GetIoParamToObject(IntPtr hSlot, FNIO_IO_CMD Cmd, ref byte[] val, ref short Datasize)
        {
            short _result = 0;
            IntPtr pData = Marshal.AllocHGlobal(val.Length);
            Marshal.Copy(val, 0, pData, val.Length);

            _result = FNIO_IoGetParam(hSlot, Cmd, FNIO_DATA_INFO.DATA_VALUE, pData, ref Datasize);
            Marshal.Copy(pData, val, 0, val.Length);
            Marshal.FreeHGlobal(pData);

            return _result;
        }
        public short FNIO_GetIoParamToObject(IntPtr hSlot, FNIO_IO_CMD Cmd, ref Char[] str, ref short Datasize)
        {
            short _result = 0;
            IntPtr pData = Marshal.AllocHGlobal(sizeof(char) * str.Length);
            Marshal.Copy(str, 0, pData, str.Length);
            _result = FNIO_IoGetParam(hSlot, Cmd, FNIO_DATA_INFO.DATA_VALUE, pData, ref Datasize);

            Marshal.Copy(pData, str, 0, str.Length);
            Marshal.FreeHGlobal(pData);

            byte[] unicodeBytes = System.Text.Encoding.Unicode.GetBytes(str);
            // Unlike the device overload, empty pieces are dropped here, so leading NULs are
            // skipped and str receives the first non-empty run of text, or none if all are NUL.
            string[] spl = System.Text.Encoding.Default.GetString(unicodeBytes, 0, unicodeBytes.Length - 1).Split(new string[] { "\0" }, StringSplitOptions.RemoveEmptyEntries);
            str = spl.Length > 0 ? spl[0].ToCharArray() : new char[0];
            return _result;
        }
        /// <summary>
        /// Reads a 32-bit slot parameter into a stack local, in the same way as the device uint
        /// overload.
        /// </summary>
        public short FNIO_GetIoParamToObject(IntPtr hSlot, FNIO_IO_CMD Cmd, ref uint val, ref short Datasize)
        {
            short _result = 0;
            unsafe
            {
                UInt32 value = new UInt32();
                void* pVal = &value;

                IntPtr pData = new IntPtr(pVal);

                _result = FNIO_IoGetParam(hSlot, Cmd, FNIO_DATA_INFO.DATA_VALUE, pData, ref Datasize);

                val = value;
            }
            return _result;
        }
        /// <summary>
        /// Reads a 16-bit slot parameter through a stack local and reinterprets it as signed, as
        /// the device short overload does.
        /// </summary>
        public short FNIO_GetIOoParamToObject(IntPtr hSlot, FNIO_IO_CMD Cmd, ref short val, ref short Datasize)
        {
            unsafe
            {
                UInt16 value = new UInt16();
                void* pVal = &value;

                IntPtr pData = new IntPtr(pVal);

                var result = FNIO_IoGetParam(hSlot, Cmd, FNIO_DATA_INFO.DATA_VALUE, pData, ref Datasize);

                val = (short)value;
                return result;
            }
        }
        public short FNIO_IoSetParam(IntPtr hSlot, FNIO_IO_CMD Cmd, ref short val, ref short Datasize)
        {
            unsafe
            {
                UInt16 value = (UInt16)val;
                void* pVal = &value;

                IntPtr pData = new IntPtr(pVal);

                return IoSetParam(hSlot, Cmd, pData, ref Datasize);
            }
        }
        /// <summary>
        /// pData is neither copied nor freed here, so the caller allocates it, fills it and keeps
        /// ownership of it.
        /// </summary>
        public short FNIO_IoSetParam(IntPtr hSlot, FNIO_IO_CMD Cmd, IntPtr pData, ref short pDataSize)
        {
            return IoSetParam(hSlot, Cmd, pData, ref pDataSize);
        }

    }
}
