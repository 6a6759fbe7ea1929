/*
 * Wraps a library object so that one SYSTEMHANDLE is threaded through a whole session. The caller
 * first initialises the system, which fills phsystem. It then opens a device over TCP or RS232,
 * which fills hDevice, and claims a slot module, which fills hSlot. After that it reads and writes
 * process images or parameters, then closes the device and frees the system. Device-level calls
 * read hDevice and slot-level calls read hSlot, so each handle must be obtained before the calls
 * that use it. Every DEV_ method returns the library's status code widened to int and rethrows any
 * exception unchanged.
 */
using System;
using System.Runtime.InteropServices;

namespace SelriLio
{
    public class DevFnioLib
    {
        /// <summary>
        /// The only library instance, created in the constructor; every DEV_ method forwards to it,
        /// so it has to stay non-null for the object's lifetime.
        /// </summary>
        EvnedorFnIO m_CFniolibrary;
        public DevFnioLib()
        {
            //라이브러리 초기화
            m_CFniolibrary = new EvnedorFnIO();
            
        }
        /// <summary>
        /// The finalizer only drops the library reference; it neither closes the device nor frees
        /// the system, so DEV_CloseDevice and DEV_FreeSystem still have to be called explicitly.
        /// </summary>
        ~DevFnioLib()
        {
            m_CFniolibrary = null;
        }
        /// <summary>
        /// First call of a session: the library writes the new system handle into
        /// stHandles.phsystem through the ref, and the open and free calls read it from there.
        /// </summary>
        public int DEV_InitSystem(ref SYSTEMHANDLE stHandles)
        {
            try
            {
                
                return m_CFniolibrary.FNIO_LibInitSystem(ref stHandles.phsystem);
                
            }
            catch (Exception ex)
            {
                // A bare throw rethrows the same exception with its original stack trace; every
                // method below uses the same pattern.
                throw;
            }
        }
        /// <summary>
        /// System을 해제 합니다.
        /// 프로그램 종료 시 수행 해야 합니다.
        /// </summary>
        /// <param name="stHandles"></param>
        /// <returns></returns>
        public int DEV_FreeSystem(ref SYSTEMHANDLE stHandles)
        {
            try
            {
                // Frees using the current system handle, then zeroes phsystem so the struct no
                // longer holds the released handle; the zeroing happens whatever status comes
                // back, and that status is still returned.
                short iRet = m_CFniolibrary.FNIO_LibFreeSystem(stHandles.phsystem);
                stHandles.phsystem = new IntPtr(0);
                return iRet;
            }
            catch (Exception ex)
            {
                throw;
            }

        }

        /// <summary>
        /// nput 했던 Handle을 이용하여 TCP로 모듈을 연결 합니다.
        /// </summary>
        /// <param name="stHandles"></param>
        /// <param name="arrIpaddress"></param>
        /// <returns></returns>
        public int DEV_OpenDeviceTCP(ref SYSTEMHANDLE stHandles, byte[] arrIpaddress)
        {
            Int16 iRet = 0;
            try
            {
                // The library takes a pointer, so the address bytes are copied into unmanaged
                // memory sized to exactly arrIpaddress.Length; nothing is appended to the caller's
                // data.
                IntPtr p = Marshal.AllocHGlobal(arrIpaddress.Length);


                Marshal.Copy(arrIpaddress, 0, p, arrIpaddress.Length);

                // With i < 1 the body runs once, so there is a single attempt; the sleep is
                // reached only when the result is -1 and then delays the return by 100 ms.
                for (int i = 0; i < 1; i++)
                {
                    // Port type 0 selects TCP, matching CommType.TCP; hDevice is passed by ref for
                    // the library to fill.
                    iRet = m_CFniolibrary.FNIO_DevOpenDevice(stHandles.phsystem, p, 0,ref stHandles.hDevice);
                    System.Console.WriteLine( "Retry TCP OPEN!!");
                    // Because iRet != -1 already covers 0, this exits on every code except -1; for
                    // example -2 exits here, while -1 falls through to the sleep.
                    if (iRet == 0 || iRet != -1)
                        break; 
                    System.Threading.Thread.Sleep(100);
                }

                // Freed as soon as the open call returns, so the library must not use the address
                // pointer after FNIO_DevOpenDevice.
                Marshal.FreeHGlobal(p);
                return iRet;
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// system을 이용하여 232로 Device연결.
        /// 사용할 COM 순위를 지정하여게 됩니다.
        /// </summary>
        /// <param name="stHandles"></param>
        /// <param name="strComport"></param>
        /// <param name="baudrate"></param>
        /// <returns></returns>
        public int DEV_OpenDevice232(ref SYSTEMHANDLE stHandles, string strComport, uint baudrate)
        {
            try
            {
                // Only the port name and baud rate come from the caller; data bits, stop bit,
                // parity bit and node address are fixed.
                RS232SetOpenDevParam strOption;
                strOption = new RS232SetOpenDevParam();
                strOption.strComportName = strComport;
                strOption.BaudRate = baudrate;
                strOption.DataBit = 8;
                strOption.StopBit = 0;
                strOption.ParityBit = 0;
                strOption.NodeAddr = 1;
                // Marshal.SizeOf gives the unmanaged layout size, here 24 bytes: a 16-byte ANSI
                // name field, a 4-byte baud rate and four single bytes; StructureToPtr writes into
                // fresh memory, so fDeleteOld is false.
                IntPtr p = Marshal.AllocHGlobal(Marshal.SizeOf(strOption));
                Marshal.StructureToPtr(strOption, p, false);
                // Port type 1 selects RS232, matching CommType.RS232; the settings block takes the
                // place of the address pointer used for TCP.
                Int16 iRet = m_CFniolibrary.FNIO_DevOpenDevice(stHandles.phsystem, p, 1, ref stHandles.hDevice);

                Marshal.FreeHGlobal(p);
                return iRet;
            }
            catch (Exception ex)
            {
                throw;
            }
        }



        public int DEV_CloseDevice(ref SYSTEMHANDLE stHandles)
        {
            try
            {
                // Closes using hDevice but leaves that handle value in stHandles as it is; only
                // DEV_FreeSystem clears a handle (phsystem).
                return m_CFniolibrary.FNIO_DevCloseDevice(stHandles.hDevice);
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        /// <summary>
        /// Handle을 이용하여 Device에서 원하는 Slot에있는 IO모듈에 제어 권한을 요청 합니다.
        /// Input 값은 0에서 부터 바로 카운트 합니다.
        /// </summary>
        /// <param name="stHandles"></param>
        /// <param name="SlotIndex"></param>
        /// <returns></returns>
        public int DEV_IoGetIoModule(ref SYSTEMHANDLE stHandles,  short SlotIndex)
        {
            try
            {
                // The library writes the slot module handle into stHandles.hSlot, which every
                // DEV_GetIoParamToObject and DEV_SetIoParam call then uses.
                return m_CFniolibrary.FNIO_IoGetIoModule(stHandles.hDevice, SlotIndex, ref stHandles.hSlot);
            }
            catch (Exception ex)
            {
                throw;
            }

        }

        /// <summary>
        /// isEvent defaults to true, so a call without it starts event-driven updates (type 1);
        /// passing false gives periodic updates (type 0).
        /// </summary>
        public int DEV_IoUpdateStart(ref SYSTEMHANDLE stHandles, bool isEvent=true)
        {
            IoUpdateType iotype = IoUpdateType.IO_UPDATE_PERIODIC;
            try
            {
                if (isEvent)
                {
                    iotype = IoUpdateType.IO_UPDATE_EVENT;
                }
                else
                {
                    iotype = IoUpdateType.IO_UPDATE_PERIODIC;
                }
                // The enum is narrowed to short for the library call; both of its values, 0 and 1,
                // fit.
                return m_CFniolibrary.FNIO_DevIoUpdateStart(stHandles.hDevice, (short)iotype);
            }
            catch (Exception ex)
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
        /// pBuffer is a ref to one byte, so a caller passes the start of its buffer, for example
        /// ref buf[0]; Addr and Len go to the library unchanged, without being checked against the
        /// buffer here.
        /// </summary>
        public int DEV_WriteOutputImage(ref SYSTEMHANDLE stHandles, short Addr, 
                                      ref Byte pBuffer, short Len)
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

        public int DEV_ReadInputputImage(ref SYSTEMHANDLE stHandles, short Addr,
                                       ref Byte pBuffer, short Len)
        {
            try
            {
                Int16 ret = m_CFniolibrary.FNIO_DevReadInputImage(stHandles.hDevice, Addr, ref pBuffer, Len);
                // A non-zero status only writes an empty line to the console; the code itself is
                // still returned unchanged.
                if (ret != 0)
                {
                    Console.WriteLine();
                }
                return ret;
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Device 에 걸린 Byte 배열 형태의 파라미터 정보를 읽습니다.
        /// </summary>
        /// <param name="stHandles"></param>
        /// <param name="cmd"></param>
        /// <param name="val"></param>
        /// <param name="datasize"></param>
        /// <returns></returns>
        public int DEV_GetParamToObject(ref SYSTEMHANDLE stHandles, FNIO_DEV_CMD cmd, ref Byte[] val, ref Int16 datasize)
        {
            try
            {
                // These overloads differ only in the value type (byte array, char array, uint) and
                // the compiler picks one from the argument; each reads a device command through
                // hDevice, and val and datasize are both by ref so the library call can replace
                // them.
                return m_CFniolibrary.FNIO_GetParamToObject(stHandles.hDevice, cmd, ref val, ref datasize);
            }
            catch (Exception ex)
            {
                throw;
            }

        }

        /// <summary>
        /// Device 에 걸린 char 문자열 형태의 파라미터 정보를 읽습니다.
        /// </summary>
        /// <param name="stHandles"></param>
        /// <param name="cmd"></param>
        /// <param name="str"></param>
        /// <param name="datasize"></param>
        /// <returns></returns>
        public int DEV_GetParamToObject(ref SYSTEMHANDLE stHandles, FNIO_DEV_CMD cmd, ref Char[] str, ref Int16 datasize)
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

        /// <summary>
        /// Device 에 걸린 uint 형태의 파라미터를 읽습니다.
        /// </summary>
        /// <param name="stHandles"></param>
        /// <param name="cmd"></param>
        /// <param name="iValue"></param>
        /// <param name="datasize"></param>
        /// <returns></returns>
        public int DEV_GetParamToObject(ref SYSTEMHANDLE stHandles, FNIO_DEV_CMD cmd, ref UInt32 iValue, ref Int16 datasize)
        {
            try
            {
                // Scalar variant: iValue receives the parameter as a 32-bit unsigned value.
                return m_CFniolibrary.FNIO_GetParamToObject(stHandles.hDevice, cmd, ref iValue, ref datasize);
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Slot에 걸린 Byte 배열 형태의 파라미터 정보를 읽습니다.
        /// </summary>
        /// <param name="stHandles"></param>
        /// <param name="cmd"></param>
        /// <param name="val"></param>
        /// <param name="datasize"></param>
        /// <returns></returns>
        public int DEV_GetIoParamToObject(ref SYSTEMHANDLE stHandles, FNIO_IO_CMD cmd, ref Byte[] val, ref Int16 datasize)
        {
            try
            {
                // Slot-level counterparts of the device reads use hSlot and FNIO_IO_CMD, so
                // DEV_IoGetIoModule must have filled hSlot first.
                return m_CFniolibrary.FNIO_GetIoParamToObject(stHandles.hSlot, cmd, ref val, ref datasize);
            }
            catch (Exception ex)
            {
                throw;
            }

        }

        public int DEV_GetIoParamToObject(ref SYSTEMHANDLE stHandles, FNIO_IO_CMD cmd, ref Char[] str, ref Int16 datasize)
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

        public int DEV_GetIoParamToObject(ref SYSTEMHANDLE stHandles, FNIO_IO_CMD cmd, ref UInt32 iValue, ref Int16 datasize)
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
        /// Value is a raw pointer that the caller allocates and frees; this wrapper neither copies
        /// nor releases it.
        /// </summary>
        public int DEV_SetIoParam(ref SYSTEMHANDLE stHandles, FNIO_IO_CMD cmd, IntPtr Value, ref Int16 datasize)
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
        /// <summary>
        /// Device-level counterpart of DEV_SetIoParam using hDevice, with the same caller ownership
        /// of Value.
        /// </summary>
        public int DEV_SetParam(ref SYSTEMHANDLE stHandles, FNIO_DEV_CMD cmd, IntPtr Value, ref Int16 datasize)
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
