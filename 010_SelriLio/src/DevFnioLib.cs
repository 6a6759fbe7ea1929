/*
 * Exposes the native library through a SYSTEMHANDLE passed by reference: each DEV_ method reads
 * the handle it needs from it and stores any new handle back into it. The required order is
 * DEV_InitSystem, which fills phsystem, then DEV_OpenDeviceTCP or DEV_OpenDevice232, which fill
 * hDevice, then DEV_IoGetIoModule, which fills hSlot. Device-level calls then use hDevice and
 * slot-level calls use hSlot. Each method returns the library's short status widened to int. Every
 * catch block rethrows, so exceptions such as a DllNotFoundException reach the caller unchanged.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;

namespace SelriLio
{
    public class DevFnioLib
    {
        /// <summary>
        /// The single wrapper instance that every call goes through; it holds no handles of its
        /// own.
        /// </summary>
        private EvnedorFnIO m_CFniolibrary;
        public DevFnioLib()
        {
            m_CFniolibrary = new EvnedorFnIO();
        }
        /// <summary>
        /// The finalizer only drops the reference and never closes the device or frees the system
        /// handle, so DEV_CloseDevice and DEV_FreeSystem have to be called explicitly.
        /// </summary>
        ~DevFnioLib()
        {
            m_CFniolibrary = null;
        }
        /// <summary>
        /// ref stHandles.phsystem passes the field itself, so the native call writes the new system
        /// handle straight into the caller's SYSTEMHANDLE.
        /// </summary>
        public int DEV_InitSystem(ref SYSTEMHANDLE stHandles)
        {
            try
            {
                return m_CFniolibrary.FNIO_LibInitSystem(ref stHandles.phsystem);
            }
            catch(Exception ex)
            {
                // throw; rather than throw ex; keeps the original stack trace of the native or
                // marshalling failure.
                throw;
            }
            
        }
        public int DEV_FreeSystem(ref SYSTEMHANDLE stHandles)
        {
            try
            {
                short rtn = m_CFniolibrary.FNIO_LibFreeSystem(stHandles.phsystem);
                // The handle is zeroed whatever the return code is, so a later call passes
                // IntPtr.Zero rather than a stale handle.
                stHandles.phsystem = new IntPtr(0);
                return rtn;
            }
            catch(Exception ex)
            {
                throw;
            }
        }
        /// <summary>
        /// The address bytes are copied into an unmanaged block of exactly arrIpaddress.Length
        /// bytes, and that pointer serves as the device info for a Modbus TCP open.
        /// </summary>
        public int DEV_OpenDeviceTCP(ref SYSTEMHANDLE stHandles, byte[] arrIpaddress)
        {
            short rtn = 0;
            IntPtr pInforData = IntPtr.Zero;
            try
            {
                pInforData = Marshal.AllocHGlobal(arrIpaddress.Length);
                Marshal.Copy(arrIpaddress, 0, pInforData, arrIpaddress.Length);

                for (int i = 0; i < 1; i++)
                {
                    rtn = m_CFniolibrary.FNIO_DevOpenDevice(stHandles.phsystem, pInforData, EvnedorFnIO.MODBUS_TCP, ref stHandles.hDevice);
                    Console.WriteLine("Retry TCP OPEN!!");
                    if (!(rtn == -1 && rtn != 0)) break;
                    Thread.Sleep(100);
                }
                return rtn;
            }
            catch(Exception ex)
            {
                throw;
            }
            finally
            {
                Marshal.FreeHGlobal(pInforData);
            }
        }
        /// <summary>
        /// Builds the serial settings with 8 data bits, node address 1, and zero for the stop-bit
        /// and parity codes, then opens the device as MODBUS_232 with the given port name and baud
        /// rate.
        /// </summary>
        public int DEV_OpenDevice232(ref SYSTEMHANDLE stHandles, string strComport, uint baudrate)
        {
            IntPtr pInforData = IntPtr.Zero;
            try
            {
                RS232SetOpenDevParam param = new RS232SetOpenDevParam();
                param.strComportName = strComport;
                param.BaudRate = baudrate; param.DataBit = 8; param.StopBit = 0; param.ParityBit = 0; param.NodeAddr = 1;

                pInforData = Marshal.AllocHGlobal(Marshal.SizeOf(param));
                // false because the block is freshly allocated and holds no earlier structure
                // whose fields would need releasing.
                Marshal.StructureToPtr(param, pInforData, false);

                return m_CFniolibrary.FNIO_DevOpenDevice(stHandles.phsystem, pInforData, EvnedorFnIO.MODBUS_232, ref stHandles.hDevice);
            }
            catch (Exception ex)
            {
                throw;
            }
            finally
            {
                Marshal.FreeHGlobal(pInforData);
            }
        }
        public int DEV_CloseDevice(ref SYSTEMHANDLE stHandles)
        {
            try
            {
                return m_CFniolibrary.FNIO_DevCloseDevice(stHandles.hDevice);
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        /// <summary>
        /// Stores the slot handle for SlotIndex in stHandles.hSlot, replacing any earlier one, so
        /// the slot parameter calls that follow act on that slot.
        /// </summary>
        public int DEV_IoGetIoModule(ref SYSTEMHANDLE stHandles, Int16 SlotIndex)
        {
            try
            {
                return m_CFniolibrary.FNIO_IoGetIoModule(stHandles.hDevice, SlotIndex, ref stHandles.hSlot);
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        /// <summary>
        /// isEvent defaults to true, which selects event-driven updates; passing false selects
        /// periodic updates.
        /// </summary>
        public int DEV_IoUpdateStart(ref SYSTEMHANDLE stHandles, bool isEvent = true)
        {
            IoUpdateType type = IoUpdateType.IO_UPDATE_PERIODIC;
            try
            {
                if (isEvent)
                {
                    type = IoUpdateType.IO_UPDATE_EVENT;
                }
                else
                {
                    type = IoUpdateType.IO_UPDATE_PERIODIC;
                }
                return m_CFniolibrary.FNIO_DevIoUpdateStart(stHandles.hDevice, (Int16)type);
            }
            catch(Exception ex)
            {
                throw;
            }
        }
        public int DEV_IoUpdateStop(ref SYSTEMHANDLE stHandles)
        {
            try
            {
                return m_CFniolibrary.FNIO_DevIoUpdateStop(stHandles.hDevice);
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        /// <summary>
        /// pBuffer is the first byte of the caller's buffer. For example, ref buf[0] with Len 4
        /// hands the native call buf[0] through buf[3] for output address Addr.
        /// </summary>
        public int DEV_WriteOutputImage(ref SYSTEMHANDLE stHandles, Int16 Addr, ref Byte pBuffer, Int16 Len)
        {
            try
            {
                return m_CFniolibrary.FNIO_DevWriteOutputImage(stHandles.hDevice, Addr, ref pBuffer, Len);
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        /// <summary>
        /// The native call fills Len bytes starting at pBuffer, and a nonzero status is returned to
        /// the caller as is.
        /// </summary>
        public int DEV_ReadInputputImage(ref SYSTEMHANDLE stHandles, Int16 Addr, ref Byte pBuffer, Int16 Len)
        {
            try
            {
                short nResult = m_CFniolibrary.FNIO_DevReadInputImage(stHandles.hDevice, Addr, ref pBuffer, Len);
                if (nResult != 0)
                {
                    Console.WriteLine();
                }
                return nResult;
            }
            catch (Exception ex)
            {
                throw;
                
            }
        }
        /// <summary>
        /// The GetParamToObject overloads act on hDevice and choose the wrapper overload from the
        /// type of the ref argument.
        /// </summary>
        public int DEV_GetParamToObject(ref SYSTEMHANDLE stHandles, FNIO_DEV_CMD cmd, ref byte[] val, ref Int16 datasize)
        {
            try
            {

                return m_CFniolibrary.FNIO_GetParamToObject(stHandles.hDevice, cmd, ref val, ref datasize);
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        public int DEV_GetParamToObject(ref SYSTEMHANDLE stHandles, FNIO_DEV_CMD cmd, ref char[] str, ref Int16 datasize)
        {
            try
            {
                return m_CFniolibrary.FNIO_GetParamToObject(stHandles.hDevice, cmd, ref str, ref datasize);
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        public int DEV_GetParamToObject(ref SYSTEMHANDLE stHandles, FNIO_DEV_CMD cmd, ref uint iValue, ref short datasize)
        {
            try
            {
                return m_CFniolibrary.FNIO_GetParamToObject(stHandles.hDevice, cmd, ref iValue, ref datasize);
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// The GetIoParamToObject overloads act on hSlot, so DEV_IoGetIoModule must already have
        /// run for the slot wanted.
        /// </summary>
        public int DEV_GetIoParamToObject(ref SYSTEMHANDLE stHandles, FNIO_IO_CMD cmd, ref byte[] val, ref short datasize)
        {
            try
            {
                return m_CFniolibrary.FNIO_GetIoParamToObject(stHandles.hSlot, cmd, ref val, ref datasize);
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        public int DEV_GetIoParamToObject(ref SYSTEMHANDLE stHandles, FNIO_IO_CMD cmd, ref char[] str, ref short datasize)
        {
            try
            {
                return m_CFniolibrary.FNIO_GetIoParamToObject(stHandles.hSlot, cmd, ref str, ref datasize);
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public int DEV_GetIoParamToObject(ref SYSTEMHANDLE stHandles, FNIO_IO_CMD cmd, ref uint iValue, ref short datasize)
        {
            try
            {
                return m_CFniolibrary.FNIO_GetIoParamToObject(stHandles.hSlot, cmd, ref iValue, ref datasize);
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        /// <summary>
        /// Value is unmanaged memory that the caller allocates, fills and frees; it is passed
        /// through untouched.
        /// </summary>
        public int DEV_SetIoParam(ref SYSTEMHANDLE stHandles, FNIO_IO_CMD cmd, IntPtr Value, ref short datasize)
        {
            try
            {
                return m_CFniolibrary.FNIO_IoSetParam(stHandles.hSlot, cmd, Value, ref datasize);
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        public int DEV_SetParam(ref SYSTEMHANDLE stHandles, FNIO_DEV_CMD cmd, IntPtr Value, ref short datasize)
        {
            try
            {
                return m_CFniolibrary.FNIO_DevSetParam(stHandles.hDevice, cmd, Value, ref datasize);
            }
            catch (Exception ex)
            {
                throw;
            }
        }
    }
}
