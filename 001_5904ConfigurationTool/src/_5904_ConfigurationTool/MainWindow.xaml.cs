/*
 * Drives the main window of the module setup tool. A Connect click opens the library handle over
 * RS232 or TCP, selects the slot, reads the module's ID and description, loads the matching
 * parameter rows and enum entries, and binds them to the list. Each row or all-row read/write
 * click clears the shared message queue, queues one action and signals an event; a worker thread
 * started at load waits on that event and runs the action against the engine, using CurrentIOData
 * for single-row actions. Every library call shares one handle, which FNIO_CLOSE releases in
 * reverse order. A one-second timer, running only while connected, probes TCP sessions and tears
 * the session down on failure, and every handler reports exceptions through LogEvent.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;
using SelriLio;
using POINTVALUE = SelriLio.ConversionMethod;

namespace _5904_ConfigurationTool
{
    public partial class MainWindow : Window
    {
        // ThreadCtrlBlock
        private Thread actionThread;                            // 쓰레드
        /// <summary>
        /// Holds the last WaitAny result of the worker loop. The value 1, the StopEvent that
        /// Window_Close sets, ends ActionProc; -1 means no wait has returned yet.
        /// </summary>
        private int actionThreadStopToken = -1;                  // 쓰레드 종료

        /// <summary>
        /// Library session handle passed by ref to every DEV_ call. FNIO_START replaces it with a
        /// fresh one, and FNIO_CLOSE checks its pointer fields to decide which parts to release.
        /// </summary>
        private SYSTEMHANDLE handle;                             // FnIOLibraryHandle
        public MainWindow_ViewModel ViewModel { get; set; }
        /// <summary>
        /// Row that the next READ or WRITE message acts on. ReadClick and WriteClick set it on the
        /// UI thread before signaling, and ActionLoop reads it on the worker thread.
        /// </summary>
        public IOData CurrentIOData { get; set; }              // CurrentIOData에 버튼 Tag의 IOData객체를 넣음
        /// <summary>
        /// Raised from the catch blocks of this window with Error state, the message, an HH:mm:ss
        /// time string and the stack trace.
        /// </summary>
        public event EventHandler<LogExecuteEventArgs> LogEvent;
        public DevFnioLib FNIO { get; set; }                

        public SYSTEMHANDLE HANDLE
        {
            get { return this.handle; }
            set { this.handle = value; }
        }
        /// <summary>
        /// Connection probe timer. Window_Load creates it without starting it; it runs only between
        /// a successful connect and a disconnect or failed probe.
        /// </summary>
        public DispatcherTimer Timer { get; set; }

        public MainWindow()
        {
            InitializeComponent();
            // Registered globally before the view model is built, because the view model receives
            // this window in its constructor.
            PublicVar.MainWindow = this;
            this.handle = new SYSTEMHANDLE();
            FNIO = new DevFnioLib();
            actionThread = null;
            actionThreadStopToken = -1;
            // Starts with an empty row so ActionLoop has an object to work on even before any R/W
            // button was clicked.
            CurrentIOData = new IOData();
            ViewModel = new MainWindow_ViewModel(this);
            ViewModel.InitializeViewModel();
            // DataContext is set last so the XAML bindings see a view model that
            // InitializeViewModel has already filled.
            this.DataContext = ViewModel;
        }

        /// <summary>
        /// Action Thread Procedure
        /// </summary>
        private void ActionProc()
        {
            // Runs on the worker thread started in Window_Load until the token becomes 1.
            // ActionLoop logs its own exceptions, so an exception caught here comes from the wait
            // or the reset, and it ends the thread after being logged.
            try
            {
                while (actionThreadStopToken != 1)
                {
                    // Dequeue Task Allocate
                    actionThreadStopToken = WaitHandle.WaitAny(ViewModel.EventMsg.EventArray, 500);
                    // WaitAny returns the index of the signaled handle in EventArray, or
                    // WaitHandle.WaitTimeout (258) after 500 ms. Index 0 runs one queued action,
                    // index 1 leaves the loop, and a timeout simply waits again.
                    // Reset before the action, so a click made while it runs signals again.
                    if (actionThreadStopToken == 0)
                    {
                        ViewModel.EventMsg.NewItemEvent.Reset();
                        this.ActionLoop();
                    }
                }
            }
            catch (Exception ex)
            {
                if (this.LogEvent != null)
                {
                    this.LogEvent(this, new LogExecuteEventArgs(LogState.Error, ex.Message, DateTime.Now.ToString("HH:mm:ss"), ex.StackTrace));
                }
            }
        }

        /// <summary>
        /// Action function
        /// </summary>
        private void ActionLoop()
        {
            // Handles one message per signal. Exceptions from the engine are logged here so the
            // worker thread keeps running for later clicks.
            try
            {
                // Enqueue MESSAGE_ACT*
                MESSAGE_ACT msg;
                lock (ViewModel.EventMsg.Q)
                    msg = ViewModel.EventMsg.Q.Count > 0 ? ViewModel.EventMsg.Q.Dequeue() : MESSAGE_ACT.END;
                switch (msg)
                {
                    // Acts on CurrentIOData as set by ReadClick. IsAll defaults to false, so only
                    // the shown Value and ValueList are cleared and the user's inputs stay.
                    case MESSAGE_ACT.READ:                  // MESSAGE_ACT : READ
                        // 뷰에 Value를 비우기 위해서 호출
                        this.InitializeUI(CurrentIOData);
                        if (CurrentIOData.Name != null && CurrentIOData.Name.Equals("IO-Link Data PDOut"))
                        {
                            ViewModel.ENGINE.Read(CurrentIOData, false);
                        }
                        else
                        {
                            ViewModel.ENGINE.Read(CurrentIOData, false);
                        }
                        break;
                    // Nothing is cleared before a write, so the typed InputValue and
                    // InputValueList reach ENGINE.Write unchanged.
                    case MESSAGE_ACT.WRITE:                 // MESSAGE_ACT : WRITE
                        if (CurrentIOData.Name != null && CurrentIOData.Name.Equals("IO-Link Data PDOut"))
                        {
                            ViewModel.ENGINE.Write(CurrentIOData, false);
                        }
                        else
                        {
                            ViewModel.ENGINE.Write(CurrentIOData, false);
                        }
                        break;
                    // IsAll is false here, so each row keeps its inputs and enum selection while
                    // its shown values are emptied before ALL_Read refills them.
                    case MESSAGE_ACT.ALL_READ:                 // MESSAGE_ACT : ALL_READ
                        foreach (IOData t in ViewModel.IODatas)
                        {
                            this.InitializeUI(t, false);     // 모든 Value를 비우기 위해서
                        }
                        ViewModel.ENGINE.ALL_Read();
                        break;
                    // Only the shown values are cleared, so the inputs that ALL_Write sends are
                    // still in place.
                    case MESSAGE_ACT.ALL_WRITE:               // MESSAGE_ACT : ALL_WRITE
                        foreach (IOData t in ViewModel.IODatas)
                        {
                            this.InitializeUI(t, false);     // 모든 Value를 비우기 위해서
                        }
                        ViewModel.ENGINE.ALL_Write();                        
                        break;
                    // END resets the token to -1, which keeps the worker loop waiting for the next
                    // action.
                    case MESSAGE_ACT.END:                   // Queue is Empty
                        actionThreadStopToken = -1;
                        break;
                }
            }
            catch (Exception ex)
            {
                if (this.LogEvent != null)
                {
                    this.LogEvent(this, new LogExecuteEventArgs(LogState.Error, ex.Message, DateTime.Now.ToString("HH:mm:ss"), ex.StackTrace));
                }
            }
        }

        /// <summary>
        /// 데이터 리스트의 Value값과 InputValue를 Reset하는 함수
        /// </summary>
        /// <param name="data"> 각 데이터</param>
        private void InitializeUI(IOData data, bool IsAll = false)
        {
            // With IsAll false only the read-back side (Value and ValueList) is cleared; with true
            // the InputValue, the enum key and InputValueList are cleared as well, as Reset_Click
            // does. Rows whose InputValueList is null or empty keep their ValueList as it is.
            // Example: a row with three list entries gets a new three-element array of empty
            // strings.
            try
            {
                if(IsAll)
                {
                    data.InputValue = string.Empty;
                    data.EnumKeyValue = 0;
                }
                // Reset value of interest
                data.Value = string.Empty;
                if (data.InputValueList != null && data.InputValueList.Length != 0)
                {
                    string[] s = new string[data.InputValueList.Length];
                    for (int i = 0; i < data.InputValueList.Length; i++)
                    {
                        s[i] = string.Empty;
                    }
                    // Reset InputValueList when READ / WRITE
                    // Reset InputValueList and ValueList When ALL - READ / WRITE
                    if(IsAll)
                    {
                        data.InputValueList = s;
                    }
                    data.ValueList = s;
                }
                Console.WriteLine();
            }
            catch(Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Using FNIO Library, This function connects and confgiures for FNIO
        /// </summary>
        private string[] FNIO_START()
        {
            // Steps run in a fixed order: init system, open the device, start IO updates, select
            // the slot, then read the ID and description; any nonzero library result aborts with
            // an exception. The catch releases whatever was opened through FNIO_CLOSE and
            // rethrows, so ConnectStart logs the failure. IsConnected is set only after every step
            // has succeeded.
            try
            {
                string[] ModuleInformation = new string[2];         // return 값 : Module Information [0] : ModuleId [1] : ModuleName

                // Create FNIO_Library's handle
                this.handle = new SYSTEMHANDLE();

                // Initialize FNIO_Library
                if (FNIO.DEV_InitSystem(ref this.handle) != 0) // Initialize System
                {
                    throw new Exception("Failed to FnIO Library Init System");
                }

                // Connect FNIO
                if (ViewModel.CommType == CommType.RS232)                 // RTU
                {
                    // The serial link is opened on ViewModel.CurrentPort at 115200 baud.
                    if (FNIO.DEV_OpenDevice232(ref this.handle, this.ViewModel.CurrentPort, 115200u) != 0)    // Open Device in eport 0
                    {
                        throw new Exception("Failed to FnIO Library Open Device(RTU)");
                    }
                }
                else                                                    // TCP
                {
                    // IP string을 byte[]로 변환
                    string[] IP = ViewModel.CurrentIP.Split('.');
                    // Each dot-separated part must parse as a number from 0 to 255, or
                    // Convert.ToByte throws and the connection attempt is rolled back. The array
                    // length follows the number of parts, and the library receives it as built.
                    byte[] Ip = new byte[IP.Length];
                    for (int i = 0; i < IP.Length; i++)
                    {
                        Ip[i] = Convert.ToByte(IP[i]);
                    }

                    // OPEN Device
                    if (FNIO.DEV_OpenDeviceTCP(ref this.handle, Ip) != 0) // Open Device in Ip 
                    {
                        throw new Exception("Failed to FnIO Library Open Device(TCP)");
                    }
                }

                // IO Update Start 
                if (FNIO.DEV_IoUpdateStart(ref this.handle, true) != 0)
                {
                    // IO updates are started before the slot is selected; FNIO_CLOSE stops them
                    // only when hSlot is set.
                    throw new Exception("Failed to FnIO Library IO Update Start");
                }

                // Check If SlotIndex is Zero or not
                if (Convert.ToInt16((this.ViewModel.CurrentSlotPos - 1)) < 0)
                {
                    // The UI slot position is 1-based and the library index 0-based: position 1
                    // selects index 0, while position 0 gives -1 and is rejected here.
                    throw new Exception("You don't select slotindex less than zero");
                }

                // Module Selet
                if (FNIO.DEV_IoGetIoModule(ref this.handle, Convert.ToInt16((this.ViewModel.CurrentSlotPos - 1))) != 0)
                {
                    throw new Exception("Failed to FnIO Library selet slot");
                }

                // Get Module's ID
                byte[] ModuleID = new byte[4];
                // ValueBufferSize tells the library how large the buffer is and is passed by ref,
                // so it is set again to 255 before the description read.
                short ValueBufferSize = 4;
                if (FNIO.DEV_GetIoParamToObject(ref this.handle, FNIO_IO_CMD.IO_ST_NUMBER, ref ModuleID, ref ValueBufferSize) != 0)
                {
                    throw new Exception("Failed to get \"MODULEID\"");
                }
                // BitConverter reads the bytes in machine order (little-endian on x86 Windows),
                // and the hex text has no leading zeros: bytes 34 12 00 00 become "1234". This
                // text and the description form the array that XML_PARSE receives.
                string ModuleIDStr = Convert.ToInt32(BitConverter.ToInt32(ModuleID, 0)).ToString("X"); // Module Id(String)
                ModuleInformation[0] = ModuleIDStr;

                // Get Module's Description
                char[] Modulebuffer = new char[255];
                ValueBufferSize = 255;
                if (FNIO.DEV_GetIoParamToObject(ref this.handle, FNIO_IO_CMD.IO_MODULE_DESCRIPTION, ref Modulebuffer, ref ValueBufferSize) != 0)
                {
                    throw new Exception("Failed to get \"MODULE DESCRIPTION\"");
                }
                // The 255-char buffer is padded with NUL characters, which Trim removes from both
                // ends before the name is stored.
                string ModuleDescription = new string(Modulebuffer).Trim(new char[] { '\0' }); // ModuleName
                ModuleInformation[1] = ModuleDescription;

                // ConnectStart reads this flag to decide whether its next call connects or
                // disconnects.
                ViewModel.IsConnected = true;
                return ModuleInformation;
            }
            catch (Exception ex)
            {
                FNIO_CLOSE();
                throw;
            }
        }

        /// <summary>
        /// Using FNIO Library, This function Closes connection for FNIO
        /// </summary>
        private void FNIO_CLOSE()
        {
            // Releases in the reverse order of FNIO_START: stop updates, close the device, free
            // the system. Each step runs only if its pointer in the handle is set, so this can
            // follow a start that failed part way. It returns at once when no system was created,
            // and a failing step throws with IsConnected still true and the later steps skipped.
            try
            {
                if (this.handle.phsystem == IntPtr.Zero) return;

                // IO Update Stop
                if (this.handle.hSlot != IntPtr.Zero)
                {
                    if (FNIO.DEV_IoUpdateStop(ref this.handle) != 0)
                    {
                        throw new Exception("Failed to FnIO Library IO Update Stop");
                    }
                }

                // Close Device
                if (this.handle.hDevice != IntPtr.Zero)
                {
                    if (FNIO.DEV_CloseDevice(ref this.handle) != 0)
                    {
                        throw new Exception("Failed to FnIO Library Close Device");
                    }
                }

                // Free System
                if (this.handle.phsystem != IntPtr.Zero)
                {
                    if (FNIO.DEV_FreeSystem(ref this.handle) != 0)
                    {
                        throw new Exception("Failed to FnIO Library Free System");
                    }
                }

                ViewModel.IsConnected = false;
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Fnio Library를 통해서 io_Data의 Status를 읽음
        /// </summary>
        /// <param name="IsRead">True : Read, False : Write</param>
        /// <returns>EMPTY : 처리완료 </returns>
        public bool GetREQ(bool IsRead)
        {
            // Makes two library reads: first the total request length in bits, then that many
            // bytes of the request buffer. It returns bit 7 of byte 1; BitArray numbers bits from
            // the least significant, so this is that byte's top bit: 0x80 gives true and 0x7F
            // gives false. The buffer must hold at least 2 bytes, or Array.Copy throws and the
            // exception goes to the caller.
            try
            {
                // IsRead selects the command pair: IO_READ_REQ with IO_READ_TOTAL_LENGTH, or the
                // two write commands.
                FNIO_IO_CMD REQCMD = IsRead == true ? FNIO_IO_CMD.IO_READ_REQ : FNIO_IO_CMD.IO_WRITE_REQ;                             // Read / Write 요청 상태
                FNIO_IO_CMD SIZECMD = IsRead == true ? FNIO_IO_CMD.IO_READ_TOTAL_LENGTH : FNIO_IO_CMD.IO_WRITE_TOTAL_LENGTH;           // 요청 데이터 사이즈

                byte[] DataLength = new byte[4];                            // 비트 단위의 buffer값   
                short ValueBufferSize = (short)4;
                if (FNIO.DEV_GetIoParamToObject(ref this.handle, SIZECMD, ref DataLength, ref ValueBufferSize) != 0) // FnIO Library에서 SIZECMD에 해당하는 버퍼 데이터 가져옴
                {
                    throw new Exception("Failed to get \"Buffer Size\"");
                }
                Thread.Sleep(60);

                // The length is reported in bits; for example, 32 bits gives a 4-byte buffer.
                // Integer division drops a partial byte, so 36 bits also gives 4.
                int DataLength32 = BitConverter.ToInt32(DataLength, 0) / 8;  // 비트값을 Byte단위로 바꿔줌

                byte[] DataBuffer = new byte[DataLength32];
                // Convert.ToInt16 throws when the byte count exceeds 32767.
                short sValueBufferSize = Convert.ToInt16(DataLength32);      // short형으로 변환

                if (FNIO.DEV_GetIoParamToObject(ref this.handle, REQCMD, ref DataBuffer, ref sValueBufferSize) != 0) // FnIO Library에서 REQCMD에 해당하는 버퍼 데이터 가져옴
                {
                    throw new Exception("Failed to get \"REQ\"");
                }
                Thread.Sleep(60);

                // Status만큼 Array 생성
                byte[] ReadRequestStatus = new byte[1];
                Array.Copy(DataBuffer, 1, ReadRequestStatus, 0, 1);

                // 값 읽기
                BitArray recvData = new BitArray(ReadRequestStatus);

                return recvData[7];
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Error ListView로 항목이 들어왔을때 실행되며, 마지막 항목으로 스크롤하여 표현
        /// </summary>
        /// <param name="sender">LogInformation Class</param>
        public void LogView_ScrollEvent(object sender, LogExecuteEventArgs e)
        {
            // Scrolls the error list so that the entry passed as sender, a LogInformation, becomes
            // visible.
            try
            {
                LogInformation clickedListViewData = sender as LogInformation;
                ErrorListView.ScrollIntoView(clickedListViewData);
            }
            catch (Exception ex)
            {
                if (this.LogEvent != null)
                {
                    this.LogEvent(this, new LogExecuteEventArgs(LogState.Error, ex.Message, DateTime.Now.ToString("HH:mm:ss"), ex.StackTrace));
                }
            }
        }

        /// <summary>
        /// ioDatas ListView로 항목이 들어왔을때 실행되며, 마지막 항목으로 스크롤하여 표현
        /// </summary>
        /// <param name="sender">IOData Class</param>
        public void IODataView_ScrollEvent(object sender, RoutedEventArgs e)
        {
            // Scrolls the parameter list so that the row passed as sender, an IOData, becomes
            // visible.
            try
            {
                IOData clickedListViewData = sender as IOData;
                lstView.ScrollIntoView(clickedListViewData);
            }
            catch (Exception ex)
            {
                if (this.LogEvent != null)
                {
                    this.LogEvent(this, new LogExecuteEventArgs(LogState.Error, ex.Message, DateTime.Now.ToString("HH:mm:ss"), ex.StackTrace));
                }
            }
        }

        /// <summary>
        /// 사용자가 Datagrid에서 입력하는 string 형태의 데이터를 1Byte(count) 형태의 byte[] 배열로 만들어줌
        /// string : "000F"  byte[] : 0x00  0x0F
        /// </summary>
        /// <param name="data"> 현재 선택된 IOData Row </param>
        /// <param name="value"> 사용자가 입력한 값의 하나(Encode to Byte[]) </param>
        /// <param name="DataLength"> 선택된 IOData Row의 1Byte(Count) 크기 </param>
        public byte[] ConvStr2ByteArr(IOData data, string value, int DataLength)
        {
            // Turns one typed value into the bytes for a row of DataLength bytes. Values of one or
            // two characters are padded to the row size, with the typed byte at the low end when
            // MethodValue is LOW and at the high end otherwise. Longer values are parsed as given
            // in hex pairs; spaces are dropped, or outside LOW they mark groups that are padded to
            // two digits.
            try
            {
                // 변환할 숫자 진수 정하기
                int FromBase = data.Representation == Representation.HEX ? 16 : 10;
                byte[] DataBuffer;
                int i = 0;

                    // 값이 1/2자리의 크기임
                     if (value.Length <= 2)
                    {
                        // 데이터 크기에 맞게 Array를 생성
                        if (DataLength > 1)
                        {
                            // Example with DataLength 2: "A" becomes "0A" and full is "00"; the
                            // loop runs once, giving "000A" (bytes 00 0A) with LOW and "0A00"
                            // (0A 00) outside it. "5A" likewise becomes "005A" or "5A00".
                            string full = string.Empty;
                            // 1자리의 크기
                            if (value.Length < 2)
                            {
                                // 0x5A -> 005A  
                                if (ViewModel.MethodValue == POINTVALUE.LOW)
                                {
                                    value = "0" + value;
                                    full = "00";
                                }
                                // 0x5A -> A500
                                else
                                {
                                    value = "0" + value;
                                    full = "00";
                                }
                            }
                            else
                            {
                                full = "00";
                            }

                            // 전체 계산
                            for (i = 0; i < DataLength - 1; i++)
                            {
                                // 메소드 값이 LOW일때 = 하위 바이트부터 : 00 25 00 0A
                                // 0017 -> 00170000  | 000A -> 000A0000
                                if (ViewModel.MethodValue == POINTVALUE.LOW)
                                {
                                    // Prefixing keeps the typed byte last, at the low end; the
                                    // loop runs DataLength - 1 times, once per extra byte.
                                    value = full + value;
                                }
                                // 메소드 값이 MIDDLE일때 = 상위 바이트부터 : 25 00 0A 00
                                // 0017 -> 00170000  | 000A -> 000A0000
                                else
                                {
                                    // Appending keeps the typed byte first, at the high end.
                                    value = value + full;
                                }
                            }

                            // Spaces are removed before parsing so they do not break the digit
                            // pairing.
                            if (value.Contains(" "))
                            {
                                value = value.Replace(" ", "");
                                DataBuffer = ConvStringToByteArray(value);
                            }
                            else
                            {
                                DataBuffer = ConvStringToByteArray(value);
                            }
                        }
                        else
                        {
                            // A single-byte row is parsed in FromBase; a result over 255 or a
                            // character that is not a digit makes Convert.ToByte throw, and the
                            // exception is rethrown to the caller.
                            DataBuffer = new byte[] { Convert.ToByte(value, FromBase) };
                        }
                    }
                    // 값이 3자리 이상임
                    else
                    {
                        if (value.Contains(" "))
                        {
                            // With LOW all spaces are dropped, so "1 23 4" becomes "1234" and
                            // bytes 12 34; an odd digit count gets one leading 0, so "12 3" gives
                            // 01 23.
                            if(ViewModel.MethodValue == POINTVALUE.LOW)
                            {
                                value = value.Replace(" ", "");       // space 제거
                                DataBuffer = ConvStringToByteArray(value);
                            }
                            else
                            {
                                // Outside LOW each single-digit group is padded to two digits
                                // first, so "1 23 4" becomes "012304" and bytes 01 23 04, keeping
                                // the group boundaries that LOW merges.
                                string sizeAlignvalue = string.Empty;
                                string[] sizeAlign = value.Split(' ');
                                for (int j = 0; j < sizeAlign.Length; j++) 
                                {
                                    if (sizeAlign[j].Length == 1)
                                    {
                                        sizeAlign[j] = "0" + sizeAlign[j];
                                    }
                                    sizeAlignvalue += sizeAlign[j];
                                }
                                DataBuffer = ConvStringToByteArray(sizeAlignvalue);
                            }
                        }
                        else
                        {
                            // Without spaces the text is read in hex pairs whatever DataLength is:
                            // "1234" gives 12 34 and "123" gives 01 23.
                            DataBuffer = ConvStringToByteArray(value);
                        }
                    }

                return DataBuffer;
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Parses a string of hex digits two at a time. An odd length gets one leading 0, a space
        /// is inserted after every pair, the trailing space and any NUL, CR or LF at the ends are
        /// trimmed, and each pair is read in base 16. Example: "ABC" becomes "0ABC", then "0A BC",
        /// and bytes 0A BC. A character that is not hex makes Convert.ToByte throw, and an empty
        /// Value makes Last() throw; both are rethrown.
        /// </summary>
        private byte[] ConvStringToByteArray(string Value)
        {
            try
            {
                // StringValue의 맨 앞 space는 위치 이동
                // DataLength == 1인 경우에는 이미 Value.Length <= 2여서 Value에 0이 추가되어서 들어옴
                // 반면 DataLength > 2인 경우에는 실제 string의 개수만큼 들어옴
                int align = 2;
                string StringValue = Value;
                int StringValueleng = StringValue.Length;
                if (StringValueleng % 2 != 0)
                {
                    StringValue = "0" + StringValue; // 맨 앞에 0을 추가해줌
                }
                // StringValue의 muliti 다음 부터는 3번마다 space를 넣어줌 -> Value = 0x34 0x43 0x76
                for (int i = 0; i < StringValueleng / 2; i++)
                {
                    // The positions 2, 5, 8 and so on step by 3 because each inserted space shifts
                    // the next pair by one: "1234" becomes "12 34" and then "12 34 ".
                    StringValue = StringValue.Insert(align + (i * 3), " ");
                }

                // 마지막 space는 넣어줄 필요가 없으므로 지움
                // 둘 이상의 string 값일때
                if (StringValue.Last() == ' ')
                {
                    StringValue = StringValue.Remove(StringValue.Length - 1, 1);
                }

                StringValue = StringValue.Trim(new Char[] { '\0', '\r', '\n', ' ' });

                // StringValue --> DataBuffer로 변경
                byte[] tmpArray = new byte[StringValue.Split(' ').Length];
                for (int i = 0; i < tmpArray.Length; i++)
                {
                    tmpArray[i] = Convert.ToByte(StringValue.Split(' ')[i], 16);
                }
                return tmpArray;
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// LITTLE Endian to BIG Endian
        /// 하위 바이트부터 작성 -> 상위 바이트부터 작성 위한 비트스왑방식
        /// </summary>
        public byte[] SwapPacket(int swapUnit, byte[] arr)
        {
            // 실제 arr의 배열의 데이터 개수
            byte SwapTemp;
            // Swaps adjacent blocks of swapUnit bytes in place and returns the same array. The
            // number of block pairs is length / swapUnit / 2, so leftover bytes at the end stay
            // put. With swapUnit 1, 01 02 03 04 becomes 02 01 04 03 and a fifth byte would stay
            // last; with swapUnit 2, it becomes 03 04 01 02. A swapUnit of 0 makes the division
            // throw before the try block.
            int eleLength = arr.Count() / swapUnit / 2;
            int stp = swapUnit;
            int swapNum = swapUnit;
            
            try
            {
                int start = 0;
                for (int i = 0; i < eleLength; i++)
                {
                    for (int j = 0; j < stp; j++)
                    {
                        SwapTemp = arr[start + j];
                        arr[start + j] = arr[start + j + swapUnit];
                        arr[start + j + swapUnit] = SwapTemp;
                    }
                    // start moves past both blocks that were just swapped.
                    start += swapNum * 2;
                }
                return arr;
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Display Union에서 표현하기 위해 bytearray를 string화
        /// byte[] 형태의 배열을 string 형태의 데이터로 만들어 줌
        /// </summary>
        /// <param name="DataBuffer">Hex 값으로 표현 된 byte[] 형태의 데이터</param>
        public string ConvByteArrayToString(byte[] DataBuffer)
        {
            // Renders each byte as two hex digits and inserts a space after every align bytes; LOW
            // groups bytes in pairs, and other modes show single bytes. Example: 00 10 20 gives
            // "0010 20" with LOW and "00 10 20" otherwise. An empty array gives an empty string.
            try
            {
                // BitConverter.ToString() --> 배열 내에 있는 각 바이트 값을 하나의 문자열로 결합하여 "-"으로 구분된 매우 긴 str 생성
                // ex) DataBuffer = [0]0x00 [1]0x10 [2]0x20,  ConvStr = "00-10-20"
                // splitStr -> 결합된 string을 "-"을 기준으로 Parsing
                string[] splitStr = BitConverter.ToString(DataBuffer).Replace("-", " ").Split(' ');

                // 2바이트 뒤에 space 추가
                int align = ViewModel.MethodValue == POINTVALUE.LOW ? 2 : 1;
                int j = 0;
                string dis = string.Empty;
                foreach (string str in splitStr)
                {
                    // if j == 2 -> "00-10[ ]20"
                    if (j == align)
                    {
                        j = 0;
                        // dis = "00 10 20"
                        dis += " ";
                    }
                    dis += str;
                    j++;
                }
                return dis;
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        #region TemplateSelector makers
        /// <summary>
        /// Make Template Integrated Hex of SpecialValue
        /// </summary>
        private void MakeSpecialInputValueTemplate()
        {
            // Builds in code the Input cell template for the ADD row: one star-height Grid row per
            // entry of that row's NameList, each followed by a 2-pixel spacer, so entry i sits in
            // row i*2 (three names give six rows, with entries in rows 0, 2 and 4). Each entry has
            // a "0x" label column whose width is bound to HexVisible and a TextBox updated on
            // every keystroke from InputValueList[i], with its MaxLength taken from
            // MaxLengthList[i].
            try
            {
                DataTemplate dtInputTemplate = new DataTemplate();
                FrameworkElementFactory grid_factory = new FrameworkElementFactory(typeof(Grid));
                // Only the first ADD row shapes the template; if no row has DataType ADD, the
                // loops read NameList from this new IOData.
                IOData OptionData = new IOData();
                // ADD 데이터 찾기
                foreach (IOData item in ViewModel.IODatas)
                {
                    if (item.DataType == DataType.ADD)
                    {
                        OptionData = item;
                        break;
                    }
                }
                // Grid Row 설정
                for (int j = 0; j < OptionData.NameList.Length; j++)
                {
                    FrameworkElementFactory rd_factory = new FrameworkElementFactory(typeof(RowDefinition));
                    rd_factory.SetValue(RowDefinition.HeightProperty, new GridLength(1, GridUnitType.Star));
                    grid_factory.AppendChild(rd_factory);
                    FrameworkElementFactory rd_factory2 = new FrameworkElementFactory(typeof(RowDefinition));
                    rd_factory2.SetValue(RowDefinition.HeightProperty, new GridLength(2, GridUnitType.Pixel));
                    grid_factory.AppendChild(rd_factory2);
                }
                // UI - textboxpanel
                for (int i = 0; i < OptionData.NameList.Length; i++)
                {
                    FrameworkElementFactory grid2_factory = new FrameworkElementFactory(typeof(Grid));
                    FrameworkElementFactory cd_factory = new FrameworkElementFactory(typeof(ColumnDefinition));
                    // The bindings have no source, so they resolve against the cell's data
                    // context, the row's IOData, which supplies HexVisible and the indexed lists.
                    cd_factory.SetBinding(ColumnDefinition.WidthProperty, new Binding("HexVisible"));
                    grid2_factory.AppendChild(cd_factory);
                    FrameworkElementFactory cd2_factory = new FrameworkElementFactory(typeof(ColumnDefinition));
                    cd2_factory.SetValue(ColumnDefinition.WidthProperty, new GridLength(1, GridUnitType.Star));
                    grid2_factory.AppendChild(cd2_factory);
                    FrameworkElementFactory tk_factory = new FrameworkElementFactory(typeof(TextBlock));
                    tk_factory.SetValue(TextBlock.HorizontalAlignmentProperty, HorizontalAlignment.Center);
                    tk_factory.SetValue(TextBlock.VerticalAlignmentProperty, VerticalAlignment.Center);
                    tk_factory.SetValue(TextBlock.TextProperty, "0x");
                    grid2_factory.AppendChild(tk_factory);
                    tk_factory.SetValue(Grid.ColumnProperty, 0);
                    FrameworkElementFactory txt_factory = new FrameworkElementFactory(typeof(TextBox));
                    Binding bind = new Binding("InputValueList[" + i + "]") { UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged };
                    txt_factory.SetBinding(TextBox.TextProperty, bind);
                    txt_factory.SetValue(TextBox.VerticalContentAlignmentProperty, VerticalAlignment.Center);
                    txt_factory.SetValue(TextBox.MarginProperty, new System.Windows.Thickness(0, 0, 5, 0));
                    txt_factory.SetBinding(TextBox.MaxLengthProperty, new Binding("MaxLengthList[" + i + "]") { UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged });
                    // Focus handling is shared with the plain input template declared in the XAML.
                    txt_factory.AddHandler(TextBox.GotFocusEvent, new RoutedEventHandler(DataBox_GotFocus));
                    grid2_factory.AppendChild(txt_factory);
                    txt_factory.SetValue(Grid.ColumnProperty, 1);
                    grid_factory.AppendChild(grid2_factory);
                    grid2_factory.SetValue(Grid.RowProperty, i * 2);

                }
                // Assigning the template to the selector resource replaces any template built on
                // an earlier connect, so it must run after IODatas holds the newly parsed rows.
                dtInputTemplate.VisualTree = grid_factory;
                ((TemplateSelector)this.FindResource("templateSelector")).IntegratedHexTemplate = dtInputTemplate;
            }
            catch (Exception EX)
            {
                throw;
            }
        }
        /// <summary>
        /// Make Template of SpecialName
        /// </summary>
        private void MakeSpecialNameTemplate()
        {
            // Uses the same layout as the input template: NameList.Length star rows, each followed
            // by a 2-pixel spacer. A centered TextBlock bound to NameList[i] goes in row i*2, so
            // each name lines up with its input box, and the result goes to SpecialNameTemplate on
            // the NametemplateSelector resource.
            try
            {
                DataTemplate dtNameTemplate = new DataTemplate();
                FrameworkElementFactory grid_factory = new FrameworkElementFactory(typeof(Grid));
                IOData OptionData = new IOData();
                // ADD 데이터 찾기
                foreach (IOData item in ViewModel.IODatas)
                {
                    if (item.DataType == DataType.ADD)
                    {
                        OptionData = item;
                        break;
                    }
                }
                // Grid Row 설정
                for (int j = 0; j < OptionData.NameList.Length; j++)
                {
                    FrameworkElementFactory rd_factory = new FrameworkElementFactory(typeof(RowDefinition));
                    rd_factory.SetValue(RowDefinition.HeightProperty, new GridLength(1, GridUnitType.Star));
                    grid_factory.AppendChild(rd_factory);
                    FrameworkElementFactory rd_factory2 = new FrameworkElementFactory(typeof(RowDefinition));
                    rd_factory2.SetValue(RowDefinition.HeightProperty, new GridLength(2, GridUnitType.Pixel));
                    grid_factory.AppendChild(rd_factory2);
                }
                for (int i = 0; i < OptionData.NameList.Length; i++)
                {
                    FrameworkElementFactory tk2_factory = new FrameworkElementFactory(typeof(TextBlock));
                    tk2_factory.SetValue(TextBlock.HorizontalAlignmentProperty, HorizontalAlignment.Center);
                    tk2_factory.SetValue(TextBlock.VerticalAlignmentProperty, VerticalAlignment.Center);
                    tk2_factory.SetBinding(TextBlock.TextProperty, new Binding("NameList[" + i + "]"));
                    grid_factory.AppendChild(tk2_factory);
                    tk2_factory.SetValue(Grid.RowProperty, i * 2);
                }
                dtNameTemplate.VisualTree = grid_factory;
                ((NameTemplateSelector)this.FindResource("NametemplateSelector")).SpecialNameTemplate = dtNameTemplate;
            }
            catch (Exception EX)
            {
                throw;
            }
        }

        /// <summary>
        /// Make Template of SpecialValue
        /// </summary>
        private void MakeSpecialValueTemplate()
        {
            // Lays out its rows from NameList, as the other two builders do, so each read-back
            // ValueList[i] sits in row i*2 beside the name and input box with the same index. The
            // number of TextBlocks follows ValueList.Length.
            try
            {
                DataTemplate dtValueTemplate = new DataTemplate();
                FrameworkElementFactory grid_factory = new FrameworkElementFactory(typeof(Grid));
                IOData OptionData = new IOData();
                // ADD 데이터 찾기
                foreach (IOData item in ViewModel.IODatas)
                {
                    if (item.DataType == DataType.ADD)
                    {
                        OptionData = item;
                        break;
                    }
                }
               // Grid Row 설정
                for (int j = 0; j < OptionData.NameList.Length; j++)
                {
                    FrameworkElementFactory rd_factory = new FrameworkElementFactory(typeof(RowDefinition));
                    rd_factory.SetValue(RowDefinition.HeightProperty, new GridLength(1, GridUnitType.Star));
                    grid_factory.AppendChild(rd_factory);
                    FrameworkElementFactory rd_factory2 = new FrameworkElementFactory(typeof(RowDefinition));
                    rd_factory2.SetValue(RowDefinition.HeightProperty, new GridLength(2, GridUnitType.Pixel));
                    grid_factory.AppendChild(rd_factory2);
                }
                for (int i = 0; i < OptionData.ValueList.Length; i++)
                {
                    FrameworkElementFactory tk2_factory = new FrameworkElementFactory(typeof(TextBlock));
                    tk2_factory.SetValue(TextBlock.HorizontalAlignmentProperty, HorizontalAlignment.Center);
                    tk2_factory.SetValue(TextBlock.VerticalAlignmentProperty, VerticalAlignment.Center);
                    tk2_factory.SetBinding(TextBlock.TextProperty, new Binding("ValueList[" + i + "]"));
                    grid_factory.AppendChild(tk2_factory);
                    tk2_factory.SetValue(Grid.RowProperty, i * 2);

                }
                dtValueTemplate.VisualTree = grid_factory;
                ((ValueTemplateSelector)this.FindResource("ValuetemplateSelector")).SpecialValueTemplate = dtValueTemplate;
            }
            catch (Exception EX)
            {
                throw;
            }
        }
        #endregion

        #region ClickEvents
        /// <summary>
        /// Window가 로드되면 Timer가 시작됨
        /// </summary>
        private void Window_Load(object sender, RoutedEventArgs e)
        {
            // Focuses the IP box for typing and sets up the one-second probe timer without
            // starting it. The worker is created as a foreground thread, so Window_Close has to
            // end it.
            try
            {
                this.IPBox.Focus();

                // ConnectCheck Timer
                Timer = new System.Windows.Threading.DispatcherTimer();
                Timer.Interval = TimeSpan.FromSeconds(1);   // 타이머간격 : 1초
                Timer.Tick += Timer_Tick;                   // 타이머 핸들러(메서드) 설정

                // Execute ValueChangeThread
                this.actionThread = new Thread(new ThreadStart(ActionProc));
                this.actionThread.Start();
            }
            catch (Exception ex)
            {
                if (this.LogEvent != null)
                {
                    this.LogEvent(this, new LogExecuteEventArgs(LogState.Error, ex.Message, DateTime.Now.ToString("HH:mm:ss"), ex.StackTrace));
                }
            }
        }

        private void Window_Rendered(object sender, EventArgs e)
        {
            return;
        }

        private void Window_Close(object sender, EventArgs e)
        {
            // Signals the worker to stop and waits up to 500 ms for it; if it has not ended by
            // then, it is aborted and the reference dropped.
            try
            {
                ViewModel.EventMsg.StopEvent.Set();
                if (this.actionThread != null && !this.actionThread.Join(500))
                {
                    this.actionThread.Abort();
                    this.actionThread = null;
                }
            }
            catch (Exception ex)
            {
                if (this.LogEvent != null)
                {
                    this.LogEvent(this, new LogExecuteEventArgs(LogState.Error, ex.Message, DateTime.Now.ToString("HH:mm:ss"), ex.StackTrace));
                }
            }
        }

        /// <summary>
        /// Enter버튼을 눌러도 connect와 같은 이벤트 실행
        /// </summary>
        private void IPBox_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter toggles the connection exactly as the Connect button does, including
            // disconnecting when a session is already open.
            try
            {
                if (e.Key == Key.Return)
                {
                    ConnectStart(sender, e);
                }
            }
            catch (Exception ex)
            {
                if (this.LogEvent != null)
                {
                    this.LogEvent(this, new LogExecuteEventArgs(LogState.Error, ex.Message, DateTime.Now.ToString("HH:mm:ss"), ex.StackTrace));
                }
            }
        }

        /// <summary>
        /// List에서 콤보박스 형태가 선택되면 데이터 listview에서 선택한 콤보박스 Tag를 가진 객체에 Set해줌
        /// </summary>
        /// <param name="sender"> Listview의 ComboBox_SelectionitemChanged __ IOData </param>
        private void EnumData_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Maps the ComboBox position, whose items are EntryList.Values, to the key at the same
            // position in EntryList.Keys: with keys 0, 2 and 5, choosing the third item stores 5.
            // When no item is selected (index -1), no position matches and the stored key becomes
            // 0.
            try
            {
                // 선택한 콤보박스 객체
                ComboBox SelectedCom = sender as ComboBox;
                // 선택한 행의 IOData 객체
                IOData SelectedIOData = SelectedCom.Tag as IOData;
                int SelectedIndex = 0;
                int CurrentSelected = 0;

                foreach (int Index in SelectedIOData.EntryList.Keys)
                {
                    if (SelectedIndex == SelectedCom.SelectedIndex)
                    {
                        CurrentSelected = Index;
                        break;
                    }
                    SelectedIndex++;
                }
                SelectedIOData.EnumKeyValue = CurrentSelected;
            }
            catch (Exception ex)
            {
                if (this.LogEvent != null)
                {
                    this.LogEvent(this, new LogExecuteEventArgs(LogState.Error, ex.Message, DateTime.Now.ToString("HH:mm:ss"), ex.StackTrace));
                }
            }
        }

        /// <summary>
        /// ListView의 길이가 달라질 때 마다 Column의 길이도 달라짐
        /// 길이 20인 스크롤 바가 있으므로 20을 애초에 빼줌
        /// </summary>
        /// <param name="sender">Main ListView</param>
        private void LstView_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Subtracts a fixed 160 px and splits the rest 25/40/35 among Name, Input and Value;
            // the R/W column width comes separately from InfoWidth. Example: a width of 900 leaves
            // 740, giving 185, 296 and 259.
            try
            {
                ListView lstView = sender as ListView;
                // 60 : InfoBox Size, 20 : ScrollBar
                double width = lstView.ActualWidth - 20 - 60 - 80;
                // Input은 OutInputSize 정책에 맞춰
                ViewModel.NameWidth = width * 0.25;
                ViewModel.ItemWidth = width * 0.4;
                ViewModel.ValueWidth = width * 0.35;
            }
            catch (Exception ex)
            {
                if (this.LogEvent != null)
                {
                    this.LogEvent(this, new LogExecuteEventArgs(LogState.Error, ex.Message, DateTime.Now.ToString("HH:mm:ss"), ex.StackTrace));
                }
            }
        }

        /// <summary>
        /// Connect/Disconnect 버튼을 누름에 따라서 FNIO시작/끝
        /// Connect -> 보드에 있는 IO정보들을 가져옴
        /// </summary>
        private void ConnectStart(object sender, RoutedEventArgs e)
        {
            // Toggles on IsConnected. Both paths first collapse the error list and give the
            // parameter list a row span of 2.
            try
            {
                // Error list는 Close
                ViewModel.ErrorViewVisible = Visibility.Collapsed;
                ViewModel.InspectViewRowspan = 2;
                if (ViewModel.IsConnected == true)
                {
                    // Close FNIO
                    this.FNIO_CLOSE();

                    // Display Enable false(Connect 버튼만 활성화)
                    ViewModel.IsButtonEnabled = false;
                    // Remove DataSource
                    lstView.ClearValue(ItemsControl.ItemsSourceProperty);
                    // Clear InfoBoxSize
                    ViewModel.InfoWidth = 0;
                    // Stopping the timer together with closing keeps probes from running until the
                    // next successful connect.
                    Timer.Stop();
                }

                // Disconnect -> 다른 보드로도 붙을 수 있음. 이때 엔계level Enum Entry 정보도 변경됨.
                else
                {
                    // The timer is stopped before connecting so no probe runs while the handle is
                    // being replaced; if FNIO_START fails, the timer stays stopped and this
                    // method's catch logs the error.
                    Timer.Stop();
                    string[] ModuleInformation = this.FNIO_START();      // 메인 바인딩을 위한 IODatas객체 리턴

                    // XML 파싱
                    // IoData와 이넘엔트리 Set
                    if (ViewModel.XML.XML_PARSE(ModuleInformation) == false)
                    {
                        // XML_PARSE receives the module ID and the description; when it reports
                        // failure, the session just opened is closed and the buttons stay
                        // disabled.
                        FNIO_CLOSE();
                        ViewModel.IsButtonEnabled = false;
                        return;
                    }

                    // Reconfigure Enum Names
                    SYSTEMHANDLE handle = this.HANDLE;
                    // Byte 2 of the 4-byte configuration parameter selects which entry set each
                    // enum uses; for example, a value of 1 gives each enum row
                    // EnumDictionary[name][1]. ADD rows and rows with an empty EnumName keep their
                    // entries. A missing key throws and is logged, which leaves IsConnected true
                    // with the list unbound.
                    byte[] ParamData = new byte[4];
                    short ValueBufferSize = (short)4;
                    if (FNIO.DEV_GetIoParamToObject(ref handle, SelriLio.FNIO_IO_CMD.IO_CONFIGURATION_PARAMETER, ref ParamData, ref ValueBufferSize) != 0)
                    {
                        throw new Exception(ModuleInformation[0] + " Failed to get \"Parameter Data\"");
                    }
                    Thread.Sleep(60);
                    int currentEnum = Convert.ToInt32(ParamData[2]);
                    // OPT : 옵션 선택을 하면 옵션의 커런트가 바뀜 ->  그에따라서 Enum name이 바뀜(범위도 바뀜)
                    foreach (IOData ts in ViewModel.IODatas)
                    {
                        if (ts.DataType != DataType.ADD)
                        {
                            string temp = ts.EnumName;
                            if (temp != string.Empty)
                            {
                                ts.EntryList = ViewModel.EnumDictionary[temp][currentEnum];
                            }
                        }
                    }

                    // ItemsControl을 가진 ListView
                    // IODatas -> Main
                    // IODatas변경시 Listview의 원소들도 바뀜
                    lstView.ClearValue(ItemsControl.ItemsSourceProperty);
                    // Clearing the source before setting it forces the ListView to rebind even
                    // when the same IODatas collection was bound before.
                    lstView.SetValue(ItemsControl.ItemsSourceProperty, ViewModel.IODatas);

                    // InfoBoxSize
                    ViewModel.InfoWidth = 50;

                    // Probing starts only now, once the session and the rows are in place.
                    this.Timer.Start();

                    // Read All·Write All·Reset Buttons Enable
                    ViewModel.IsButtonEnabled = true;

                    // Make Template For Each Data Formats (Value& Input
                    this.MakeSpecialNameTemplate();
                    // The three special templates read the ADD row from IODatas, so they are
                    // rebuilt after every parse, once the new rows are bound.
                    this.MakeSpecialValueTemplate();
                    this.MakeSpecialInputValueTemplate();
                }
            }
            catch (Exception ex)
            {
                if (this.LogEvent != null)
                {
                    this.LogEvent(this, new LogExecuteEventArgs(LogState.Error, ex.Message, DateTime.Now.ToString("HH:mm:ss"), ex.StackTrace));
                }
            }
        }

        private void Timer_Tick(object sender, EventArgs e)
        {
            // Every second while connected over TCP, reads the device IP address parameter only to
            // check that the library call still succeeds; RS232 sessions are never probed. On any
            // failure the timer stops, the session closes, the list is unbound and the R/W column
            // is hidden, as on a manual disconnect, and then the error is logged.
            try
            {
                if (ViewModel.CommType == CommType.TCP && ViewModel.IsConnected == true)
                {
                    // For connection test, regardless of protocol type.
                    byte[] buf = new byte[4];
                    short bufSize = Convert.ToInt16(buf.Length);
                    if (FNIO.DEV_GetParamToObject(ref this.handle, FNIO_DEV_CMD.DEV_IP_ADDRESS, ref buf, ref bufSize) != 0)
                    {
                        throw new Exception("Socket Closed");
                    }
                }
            }
            // 현재 connect인 상태에서 상호작용 하려는 경우 예외처리
            catch(Exception ex)
            {
                Timer.Stop();
                try
                {
                    this.FNIO_CLOSE();
                }
                catch (Exception closeException)
                {
                    this.LogEvent?.Invoke(this, new LogExecuteEventArgs(LogState.Error, closeException.Message, DateTime.Now.ToString("HH:mm:ss"), closeException.StackTrace));
                }

                // Display Enable false(Connect 버튼만 활성화)
                ViewModel.IsButtonEnabled = false;
                // Remove DataSource
                lstView.ClearValue(ItemsControl.ItemsSourceProperty);
                // Clear InfoBoxSize
                ViewModel.InfoWidth = 0;

                if (this.LogEvent != null)
                {
                    this.LogEvent(this, new LogExecuteEventArgs(LogState.Error, ex.Message, DateTime.Now.ToString("HH:mm:ss"), ex.StackTrace));
                }
            }
        }

        /// <summary>
        /// ErrorList Changed -> All to fit 정책
        /// </summary>
        private void LogView_SizeChanged(object sedner, SizeChangedEventArgs e)
        {
            // Splits the full width 75/25 between message and time; for example, 880 gives 660 and
            // 220.
            try
            {
                ListView logListView = sedner as ListView;
                double width = logListView.ActualWidth;
                // Input은 OutInputSize 정책에 맞춰
                ViewModel.MessageWidth = width * 0.75;
                ViewModel.TimeWidth = width * 0.25;
            }
            catch (Exception ex)
            {
                if (this.LogEvent != null)
                {
                    this.LogEvent(this, new LogExecuteEventArgs(LogState.Error, ex.Message, DateTime.Now.ToString("HH:mm:ss"), ex.StackTrace));
                }
            }
        }

        /// <summary>
        /// Save the items in the log viewer to the text file
        /// </summary>
        private void LogSave_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Overwrites LogInformation.txt in the application folder with every entry: the
                // message line, then the stack trace followed by two empty lines as a separator.
                // Entry times are not written.
                using (StreamWriter sw = new StreamWriter(AppDomain.CurrentDomain.BaseDirectory + "\\" + "LogInformation.txt"))
                {
                    foreach (LogInformation LogItem in ViewModel.LogItemList)
                    {
                        string Message = LogItem.Message;
                        string StackTrace = LogItem.StackTrace;
                        sw.WriteLine(Message);
                        sw.WriteLine(StackTrace + Environment.NewLine + Environment.NewLine);
                    }
                }
                System.Windows.MessageBox.Show("Save LogData");
            }
            catch (Exception ex)
            {
                if (this.LogEvent != null)
                {
                    this.LogEvent(this, new LogExecuteEventArgs(LogState.Error, ex.Message, DateTime.Now.ToString("HH:mm:ss"), ex.StackTrace));
                }
            }
        }

        /// <summary>
        /// Clear the items in the log viewer
        /// </summary>
        private void LogClear_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Only the shown list is emptied; a file written by LogSave_Click keeps its
                // contents.
                ViewModel.LogItemList.Clear();
            }
            catch (Exception ex)
            {
                if (this.LogEvent != null)
                {
                    this.LogEvent(this, new LogExecuteEventArgs(LogState.Error, ex.Message, DateTime.Now.ToString("HH:mm:ss"), ex.StackTrace));
                }
            }
        }

        /// <summary>
        /// 데이터 내 Read버튼을 누르면 실행됨
        /// </summary>
        private void ReadClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // Clearing first keeps only the latest action pending, so a quick second click
                // replaces the first if the worker has not dequeued it yet. CurrentIOData is set
                // before the event is signaled so the worker acts on this button's row.
                lock (ViewModel.EventMsg.Q)
                {
                    ViewModel.EventMsg.Q.Clear();

                    // Enqueue MESSAGE_ACT*
                    ViewModel.EventMsg.Q.Enqueue(MESSAGE_ACT.READ);
                    this.CurrentIOData = (IOData)(sender as Button).Tag;         // 버튼이 눌려진 데이터행을 Set
                }
                ViewModel.EventMsg.NewItemEvent.Set();
            }
            catch (Exception ex)
            {
                if (this.LogEvent != null)
                {
                    this.LogEvent(this, new LogExecuteEventArgs(LogState.Error, ex.Message, DateTime.Now.ToString("HH:mm:ss"), ex.StackTrace));
                }
            }
        }

        /// <summary>
        /// 데이터 내 Write버튼을 누르면 실행됨 
        /// </summary>
        private void WriteClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // Follows the same sequence as ReadClick with WRITE; the row's inputs are read
                // when the worker runs, not at click time.
                lock (ViewModel.EventMsg.Q)
                {
                    ViewModel.EventMsg.Q.Clear();

                    // Enqueue MESSAGE_ACT*
                    ViewModel.EventMsg.Q.Enqueue(MESSAGE_ACT.WRITE);
                    this.CurrentIOData = (IOData)(sender as System.Windows.Controls.Button).Tag;     // 버튼이 눌려진 데이터행을 Set
                }
                ViewModel.EventMsg.NewItemEvent.Set();
            }
            catch (Exception ex)
            {
                if (this.LogEvent != null)
                {
                    this.LogEvent(this, new LogExecuteEventArgs(LogState.Error, ex.Message, DateTime.Now.ToString("HH:mm:ss"), ex.StackTrace));
                }
            }
        }

        /// <summary>
        /// Hex 형태의 데이터와 PURE 형태의 데이터를 전환해줌(Byte[]로 변환)
        /// </summary>
        private void ChangeRepresentation_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Reads IsChecked as the new mode: checked sets every row to PURE and shows the
                // WriteMethod column, while unchecked sets HEX and collapses that column to 0 px.
                // The menu header shows the mode's name.
                MenuItem CheckedMenuItem = sender as MenuItem;
                foreach (IOData Data in ViewModel.IODatas)
                {
                    Data.Representation = CheckedMenuItem.IsChecked == true ? Representation.PURE : Representation.HEX;
                }
                if (CheckedMenuItem.IsChecked == true)
                {
                    ViewModel.RepresentationContent = Representation.PURE.ToString();
                    ViewModel.WriteMethodVisible = new GridLength(1, GridUnitType.Star);
                }
                else
                {
                    ViewModel.RepresentationContent = Representation.HEX.ToString();
                    ViewModel.WriteMethodVisible = new GridLength(0, GridUnitType.Pixel);
                }
            }
            catch (Exception ex)
            {
                if (this.LogEvent != null)
                {
                    this.LogEvent(this, new LogExecuteEventArgs(LogState.Error, ex.Message, DateTime.Now.ToString("HH:mm:ss"), ex.StackTrace));
                }
            }
        }

        /// <summary>
        /// ALL 형태의 Read 버튼을 클릭하면 실행됨
        /// </summary>
        private void ALL_ReadClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // No row is needed; the worker clears every shown value and then calls ALL_Read.
                lock (ViewModel.EventMsg.Q)
                {
                    ViewModel.EventMsg.Q.Clear();

                    // Enqueue MESSAGE_ACT*
                    ViewModel.EventMsg.Q.Enqueue(MESSAGE_ACT.ALL_READ);
                }
                ViewModel.EventMsg.NewItemEvent.Set();
            }
            catch (Exception ex)
            {
                if (this.LogEvent != null)
                {
                    this.LogEvent(this, new LogExecuteEventArgs(LogState.Error, ex.Message, DateTime.Now.ToString("HH:mm:ss"), ex.StackTrace));
                }
            }
        }

        /// <summary>
        /// ALL 형태의 Write 버튼을 클릭하면 실행됨
        /// </summary>
        private void ALL_WriteClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // No row is needed; the worker clears the shown values, keeps the inputs and then
                // calls ALL_Write.
                lock (ViewModel.EventMsg.Q)
                {
                    ViewModel.EventMsg.Q.Clear();

                    // Enqueue MESSAGE_ACT*
                    ViewModel.EventMsg.Q.Enqueue(MESSAGE_ACT.ALL_WRITE);
                }
                ViewModel.EventMsg.NewItemEvent.Set();
            }
            catch (Exception ex)
            {
                if (this.LogEvent != null)
                {
                    this.LogEvent(this, new LogExecuteEventArgs(LogState.Error, ex.Message, DateTime.Now.ToString("HH:mm:ss"), ex.StackTrace));
                }
            }
        }

        /// <summary>
        /// 모든 데이터의 value값과 inputValue 리셋
        /// </summary>
        private void Reset_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Unlike the read and write paths, this passes IsAll true, so the inputs, enum
                // keys and both lists are cleared along with the values.
                foreach (IOData data in ViewModel.IODatas)
                {
                    this.InitializeUI(data, true);
                }
            }
            catch (Exception ex)
            {
                if (this.LogEvent != null)
                {
                    this.LogEvent(this, new LogExecuteEventArgs(LogState.Error, ex.Message, DateTime.Now.ToString("HH:mm:ss"), ex.StackTrace));
                }
            }
        }

        /// <summary>
        /// InputBox 내 DataBox Focus시 메소드 실행되면 GotFocus 이벤트가 발생, 포커스가 설정됨
        /// 포커스가 설정된 Tag에 ViemModel의 SelectedIOData가 설정됨
        /// </summary>
        /// <param name="sender">TextBox</param>
        private void DataBox_GotFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                // Records the focused row as SelectedIOData through the TextBox Tag and selects
                // all of its text so typing replaces the old value. A box whose Tag is not an
                // IOData sets SelectedIOData to null.
                if (sender is TextBox)
                {
                    TextBox T = sender as TextBox;
                    ViewModel.SelectedIOData = T.Tag as IOData;
                    T.Focus();
                    T.SelectAll();
                }
            }
            catch (Exception ex)
            {
                if (this.LogEvent != null)
                {
                    this.LogEvent(this, new LogExecuteEventArgs(LogState.Error, ex.Message, DateTime.Now.ToString("HH:mm:ss"), ex.StackTrace));
                }
            }
        }
        #endregion
    }
}
