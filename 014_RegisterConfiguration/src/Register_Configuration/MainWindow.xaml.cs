/*
 * Connects to an I/O module through DevFnioLib and exchanges parameter values with it one
 * attribute at a time. FNIO_START opens the system, device and slot and returns the module ID and
 * description, which ConnectStart hands to the view model's XmlParser. ReadClick and WriteClick
 * build one output frame per attribute, holding a read/write flag, the request bit from GetREQ,
 * the attribute index and the channel enum selections. ReadClick then decodes the input slot back
 * into IOData entries. All library calls share the handle field, and a one-second timer polls TCP
 * links.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using SelriLio;
using ValueType = SelriLio.ValueType;

namespace Register_Configuration
{
    /// <summary>
    /// MainWindow.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class MainWindow : Window
    {
        #region 속성

        /// <summary>
        /// DataContext of the window; its layout properties (InputPos, OutputPos, Size,
        /// AttributeInfo, IODatas) steer every frame built and decoded below.
        /// </summary>
        public MainWindow_ViewModel ViewModel { get; set; }

        public DevFnioLib FNIO { get; set; }

        /// <summary>
        /// Single handle passed by ref to every library call; FNIO_START replaces it with a new
        /// one, and FNIO_CLOSE tests its phsystem, hSlot and hDevice fields to decide which
        /// teardown steps to run.
        /// </summary>
        private SYSTEMHANDLE handle;

        public SYSTEMHANDLE HANDLE
        {
            get
            {
                return handle;
            }

            set
            {
                handle = value;
            }
        }

        /// <summary>
        /// Created in Window_Load but started only after a successful connect; each tick checks a
        /// TCP link.
        /// </summary>
        public DispatcherTimer Timer { get; set; }
        #endregion

        #region 생성자
        public MainWindow()
        {
            InitializeComponent();

            PublicVar.MainWindow = this;

            this.handle = new SYSTEMHANDLE();

            FNIO = new DevFnioLib();

            // InitializeViewModel writes backing fields without change notifications, so
            // DataContext is assigned only afterwards for the bindings to read the initialised
            // values.
            this.ViewModel = new MainWindow_ViewModel(this);
            this.ViewModel.InitializeViewModel();

            this.DataContext = this.ViewModel;
        }
        #endregion

        #region 함수
        /// <summary>
        /// Runs init, open, IO update start and slot select in that order, and turns each nonzero
        /// return into an exception; on any failure the catch calls FNIO_CLOSE to undo the steps
        /// already done and rethrows. Element 0 of the result is the module ID as unpadded
        /// uppercase hex, element 1 the trimmed description.
        /// </summary>
        private string[] FNIO_START()
        {
            try
            {
                var str = new string[2];
                // A new handle value, so fields left from an earlier session are not passed to
                // DEV_InitSystem.
                this.handle = new SYSTEMHANDLE();

                // Init Slave System
                if (FNIO.DEV_InitSystem(ref handle) != 0)
                {
                    throw new Exception("Failed to FnIO Library Init System");
                }

                // Open Device
                if (ViewModel.CommType == CommType.RS232)
                {
                    if (FNIO.DEV_OpenDevice232(ref handle, this.ViewModel.CurrentPort, 115200) != 0)
                    {
                        throw new Exception("Failed to FnIO Library Open Device(RTU)");
                    }
                }
                else
                {
                    // The IP text is split at dots and each part is converted to a byte, so a part
                    // that is not a number or exceeds 255 throws here and the catch closes what
                    // was already opened.
                    var ipStr = ViewModel.CurrentIP.Split('.');
                    var input = new byte[ipStr.Length];

                    for (var i = 0; i < ipStr.Length; i++)
                    {
                        input[i] = Convert.ToByte(ipStr[i]);
                    }

                    if (FNIO.DEV_OpenDeviceTCP(ref handle, input) != 0)
                    {
                        throw new Exception("Failed to FnIO Library Open Device(TCP)");
                    }
                }

                // Start IO Update
                if (FNIO.DEV_IoUpdateStart(ref handle, true) != 0)
                {
                    throw new Exception("Failed to FnIO Library IO Update Start");
                }

                // The slot box is 1-based and the library index 0-based: slot 1 selects index 0,
                // and a slot of 0 or less is refused before selection.
                if (Convert.ToInt16(ViewModel.CurrentSlotPos - 1) < 0)
                {
                    throw new Exception("You don't select slotindex less than zero");
                }

                // Select Slot
                if (FNIO.DEV_IoGetIoModule(ref handle, Convert.ToInt16(ViewModel.CurrentSlotPos - 1)) != 0)
                {
                    throw new Exception("Failed to FnIO Library selet slot");
                }

                // Get Module ID
                var moduleID = new byte[sizeof(UInt32)];
                // Four bytes are requested for the ID; BitConverter reads them in machine byte
                // order and "X" formats without padding, so 0x00001234 becomes "1234".
                var dataSize = Convert.ToInt16(moduleID.Length);
                if (FNIO.DEV_GetIoParamToObject(ref handle, FNIO_IO_CMD.IO_ST_NUMBER, ref moduleID, ref dataSize) != 0)
                {
                    throw new Exception("Failed to get \"MODULEID\"");
                }
                str[0] = BitConverter.ToInt32(moduleID, 0).ToString("X");

                // Get Module Description
                var description = new char[255];
                dataSize = 255;
                if (FNIO.DEV_GetIoParamToObject(ref handle, FNIO_IO_CMD.IO_MODULE_DESCRIPTION,
                        ref description, ref dataSize) != 0)
                {
                    throw new Exception("Failed to get \"MODULE DESCRIPTION\"");
                }
                // Trailing NUL padding left in the 255-char buffer is trimmed so the string ends
                // with the text.
                str[1] = new string(description).Trim('\0');
                // Set only after every step succeeded; it also flips the button caption and locks
                // the connection controls.
                ViewModel.IsConnected = true;
                return str;
            }
            catch (Exception)
            {
                FNIO_CLOSE();
                throw;
            }
            
        }
        /// <summary>
        /// Tears down in reverse order of FNIO_START, skipping each step whose handle field is
        /// still zero, so it can run after a partial start. IsConnected is cleared only when every
        /// step succeeds; a failing step throws and leaves it set.
        /// </summary>
        private void FNIO_CLOSE()
        {
            try
            {
                // Without a system handle nothing was initialised, so there is nothing to undo and
                // IsConnected stays unchanged.
                if (Equals(this.handle.phsystem, IntPtr.Zero))
                {
                    return;
                }

                //Stop IO Update
                if (!Equals(this.handle.hSlot, IntPtr.Zero) &&
                    FNIO.DEV_IoUpdateStop(ref handle) != 0)
                {
                    throw new Exception("Failed to FnIO Library IO Update Stop");
                }

                //Close Device
                if (!Equals(this.handle.hDevice, IntPtr.Zero) && FNIO.DEV_CloseDevice(ref handle) != 0)
                {
                    throw new Exception("Failed to FnIO Library Close Device");
                }

                //Exit
                if (!Equals(this.handle.phsystem, IntPtr.Zero) && FNIO.DEV_FreeSystem(ref handle) != 0)
                {
                    throw new Exception("Failed to FnIO Library Free System");
                }
                ViewModel.IsConnected = false;
            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// Reads the whole input slot, takes the byte at InputPos and returns the inverse of its
        /// top bit (BitArray index 7, the most significant bit). The callers write this to output
        /// bit 7, so each request flips the bit the module last reported: an input byte 0x80 yields
        /// false, 0x00 yields true.
        /// </summary>
        private bool GetREQ()
        {
            try
            {
                int InputPos = ViewModel.InputPos;
                var OutputPos = ViewModel.OutputPos;

                var datasize = new byte[sizeof(int)];
                var length = Convert.ToInt16(datasize.Length);
                if (FNIO.DEV_GetIoParamToObject(ref handle, FNIO_IO_CMD.IO_INPUT_BIT_SIZE, ref datasize, ref length) != 0)
                {
                    throw new Exception("Failed to get input size");
                }
                Thread.Sleep(30);

                // The library reports the size in bits; dividing by 8 gives the byte count, so 64
                // bits means an 8-byte buffer.
                var inputSize = Convert.ToInt16(BitConverter.ToInt32(datasize, 0) / 8);
                var inputSlotData = new byte[inputSize];
                var txBYTE = new byte[1];

                if (
                    FNIO.DEV_GetIoParamToObject(ref handle, FNIO_IO_CMD.IO_INPUT_SLOT_DATA, ref inputSlotData, ref inputSize) != 0)
                {
                    throw new Exception(ViewModel.Name + " Failed to read \"ACK\" value");
                }

                Array.Copy(inputSlotData, InputPos, txBYTE, 0, txBYTE.Length);
                Thread.Sleep(30);
                var txBIT = new BitArray(txBYTE);

                return !txBIT[txBIT.Length - 1];
            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// Writes the low AttributeInfo.Length bits of Index into the frame, least significant
        /// first, starting at bit ByteOffset*8 + BitOffset. With ByteOffset 1, BitOffset 0, Length
        /// 4 and Index 5, bits 8 to 11 become 1,0,1,0, giving byte 1 a low nibble of 5. A Length
        /// above 32 runs past the int's 32 bits and throws.
        /// </summary>
        private BitArray AllocAttribute(int Index, BitArray txBitArray)
        {
            try
            {
                var ByteOffset = ViewModel.AttributeInfo.ByteOffset;
                var BitOffset = ViewModel.AttributeInfo.BitOffset;
                var Length = ViewModel.AttributeInfo.Length;

                var attBit = new BitArray(BitConverter.GetBytes(Index));
                for (var i = 0; i < Length; i++)
                {
                    txBitArray.Set((ByteOffset * 8) + BitOffset + i, attBit[i]);
                }

                return txBitArray;
            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// Copies every Enum channel entry (Attribute below zero) into the frame, so channel
        /// selections travel with every attribute request; non-enum channel entries are left out.
        /// Bit entries place Length bits of EnumKeyValue at their bit position, byte entries copy
        /// the first Length key bytes, in machine byte order, to ByteOffset. The byte path builds a
        /// new BitArray, so callers must use the returned one.
        /// </summary>
        private BitArray AllocChannel(BitArray txBitArray)
        {
            try
            {
                foreach (var data in ViewModel.IODatas)
                {
                    if (data.Attribute < 0)
                    {
                        if (data.ValueType == ValueType.Bit)
                        {
                            if (data.DataType == DataType.Enum)
                            {
                                var ByteO = data.ByteOffset;
                                var BitO = data.BitOffset;

                                var enumBit = new BitArray(BitConverter.GetBytes(data.EnumKeyValue));
                                for (var i = 0; i < data.Length; i++)
                                {
                                    txBitArray.Set((ByteO * 8) + BitO + i, enumBit[i]);
                                }
                            }
                        }
                        else
                        {
                            if (data.DataType == DataType.Enum)
                            {
                                var ByteO = data.ByteOffset;
                                var Length = data.Length;
                                
                                var enumBit = BitConverter.GetBytes(data.EnumKeyValue);
                                var SlotSize = new byte[ViewModel.Size];
                                // The bits set so far are turned into a Size-byte image, patched,
                                // and turned back into bits, so earlier fields are kept.
                                txBitArray.CopyTo(SlotSize, 0);

                                Array.Copy(enumBit, 0, SlotSize, ByteO, Length);
                                txBitArray = new BitArray(SlotSize);
                            }
                        }
                    }
                }
                return txBitArray;
            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// Zero-extends Length bytes at ByteOffset into a 4-byte buffer and uses the resulting int
        /// as the EntryList key; bytes 0x03 0x00 give key 3. A Length above 4 makes the second copy
        /// throw.
        /// </summary>
        private void ReadEnumByteData(byte[] rxBuffer, IOData data)
        {
            try
            {
                var ByteOffset = data.ByteOffset;
                var BitOffset = data.BitOffset;
                var txBYTE = new byte[sizeof(int)];
                var ChannelSlotSize = new byte[data.Length];

                Array.Copy(rxBuffer, ByteOffset, ChannelSlotSize, 0, data.Length);
                Array.Copy(ChannelSlotSize, 0, txBYTE, 0, ChannelSlotSize.Length);

                int key = BitConverter.ToInt32(txBYTE, 0);

                data.Value = data.EntryList[key];
            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// Reads a bit field lying inside the single byte at ByteOffset: bits outside
        /// BitOffset..BitOffset+Length-1 are cleared and the rest shifted down. For byte 0x6C,
        /// BitOffset 2 and Length 3, bits 2 to 4 leave 0x0C, which shifted right by 2 gives key 3.
        /// BitOffset plus Length above 8 reads past the 8-bit array and throws.
        /// </summary>
        private void ReadEnumBitData( byte[] rxBuffer, IOData data)
        {
            try
            {
                var ByteOffset = data.ByteOffset;
                var BitOffset = data.BitOffset;
                var ChannelSlotSize = new byte[sizeof(byte)];
                Array.Copy(rxBuffer, ByteOffset, ChannelSlotSize, 0, sizeof(byte));

                var TxSlotSize = new BitArray(ChannelSlotSize);
                var NewSlotSize = new BitArray(TxSlotSize.Length);
                for (var i = BitOffset; i < data.Length + BitOffset; i++)
                {
                    NewSlotSize.Set(i, TxSlotSize.Get(i));
                } 
                NewSlotSize.CopyTo(ChannelSlotSize, 0);
                ChannelSlotSize[0] = (byte)(ChannelSlotSize[0] >> BitOffset);
                var key = Convert.ToInt32(ChannelSlotSize[0]);

                data.Value = data.EntryList[key];
            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// Turns Length bytes at ByteOffset into an int, zero-extending values shorter than 4 bytes
        /// and using only the first 4 bytes of longer ones, then formats it with two digits per
        /// byte. For Length 2 and bytes 0x34 0x12 the number is 0x1234, shown as "1234" in HEX or
        /// as "4660" with D4 padding.
        /// </summary>
        private void ReadByteData(byte[] rxBuffer, IOData data)
        {
            try
            {
                var ByteOffset = data.ByteOffset;
                var txBYTE = new byte[data.Length];

                Array.Copy(rxBuffer, ByteOffset, txBYTE, 0, data.Length);
                var result = BitConverter.ToString(txBYTE, 0).Replace("-", "");

                var number = 0;
                if (data.Length < sizeof(int))
                {
                    var Temp = new byte[sizeof(int)];

                    Array.Copy(txBYTE, 0, Temp, 0, txBYTE.Length);
                    number = BitConverter.ToInt32(Temp, 0);
                }
                else
                {
                    number = BitConverter.ToInt32(txBYTE, 0);
                }
                var strType = (data.Representation == Representation.HEX) ? $"X{data.Length * 2}" : $"D{data.Length * 2}";
                data.Value = number.ToString(strType);
            }
            catch (Exception)
            {
                throw;
            }
        }
        #endregion

        #region 이벤트
        private void Window_Load(object sender, RoutedEventArgs e)
        {
            try
            {
                IPBox.Focus();
                // The timer only gets its interval and handler here; ConnectStart starts and stops
                // it.
                Timer = new DispatcherTimer();
                Timer.Interval = TimeSpan.FromSeconds(1);
                Timer.Tick += Timer_Tick;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private void Window_Close(object sender, EventArgs e)
        {
            try
            {
                // Releases the library handles when the window closes while a connection is open.
                if (this.ViewModel.IsConnected)
                {
                    this.FNIO_CLOSE();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Toggles the connection. When connected it closes the device, detaches the list and hides
        /// the info row, whose height is bound to InfoWidth. Otherwise it opens the module and
        /// passes the ID and description to XML_PARSE. Only when parsing succeeds does it bind the
        /// list to IODatas, show the info row and start the link timer. Exceptions from FNIO_START
        /// arrive after the device was already closed and are shown as a message.
        /// </summary>
        private void ConnectStart(object sender, RoutedEventArgs e)
        {
            try
            {
                if (ViewModel.IsConnected)
                {
                    this.FNIO_CLOSE();
                    this.lstView.ClearValue(ItemsControl.ItemsSourceProperty);
                    ViewModel.InfoWidth = 0;
                    Timer.Stop();
                    return;
                }
                // Stopped first so that it stays off if the start below throws.
                Timer.Stop();
                var info = this.FNIO_START();
                if ((this.ViewModel.XML.XML_PARSE(info) == false))
                {
                    this.FNIO_CLOSE();
                    return;
                }
                this.lstView.ClearValue(ItemsControl.ItemsSourceProperty);
                this.lstView.SetValue(ItemsControl.ItemsSourceProperty, ViewModel.IODatas);
                ViewModel.InfoWidth = 30;
                Timer.Start();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private void LstView_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            try
            {
                // Splits the list width 20/40/40 among the Name, Value and Input columns through
                // the bound width properties; a 500-pixel list gives 100, 200 and 200.
                var width = ((ListView)sender).ActualWidth;
                ViewModel.NameWidth = width * 0.2;
                ViewModel.ItemWidth = width * 0.4;
                ViewModel.ValueWidth = width * 0.4;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// For each attribute index it sends a read request and decodes the reply. Output bit 6
        /// cleared marks a read, bit 7 carries the toggled request from GetREQ, then the attribute
        /// index and channel enums are placed. After the output slot is written, the input slot is
        /// read and the bytes from InputPos are decoded into IOData values.
        /// </summary>
        private void ReadClick(object sender, RoutedEventArgs e)
        {
            
                try
                {
                    if (Convert.ToInt16(ViewModel.CurrentSlotPos - 1) < 0)
                    {
                        throw new Exception("You don't select slotindex less than zero");
                    }
                    // SELECT SLOT
                    if (FNIO.DEV_IoGetIoModule(ref handle, Convert.ToInt16(ViewModel.CurrentSlotPos - 1)) != 0)
                    {
                        throw new Exception("Faile to select I/O module");
                    }

                    Thread.Sleep(30);

                    // Attributes are handled strictly one after another, since each request bit is
                    // derived from the input read just before it.
                    for (var attribute = 0; attribute < ViewModel.AttributeInfo.Count; attribute++)
                    {
                        var TxBYTE = new byte[ViewModel.Size];
                        var TxBIT = new BitArray(TxBYTE);

                        var InputPos = ViewModel.InputPos;
                        var OutputPos = ViewModel.OutputPos;
                    
                        var Request = this.GetREQ();

                        TxBIT.Set(6, false);
                        TxBIT.Set(7, Request);
                        TxBIT = this.AllocAttribute(attribute, TxBIT);
                        TxBIT = this.AllocChannel(TxBIT);
                        TxBIT.CopyTo(TxBYTE, 0);

                        var datasize = new byte[sizeof(int)];
                        var length = Convert.ToInt16(datasize.Length);
                        if (FNIO.DEV_GetIoParamToObject(ref handle, FNIO_IO_CMD.IO_OUTPUT_BIT_SIZE, ref datasize, ref length) != 0)
                        {
                            throw new Exception("Failed to get output size");
                        }
                        Thread.Sleep(30);
                        // Output size also arrives in bits; divided by 8 it gives the byte count
                        // handed to DEV_SetIoParam.
                        var outputSize = Convert.ToInt16(BitConverter.ToInt32(datasize, 0) / 8);
                        var TxSlot = new byte[outputSize];
                        Array.Copy(TxBYTE, 0, TxSlot, OutputPos, TxBYTE.Length);
                        var ptr = Marshal.AllocHGlobal(outputSize);
                        Marshal.Copy(TxSlot, 0, ptr, TxSlot.Length);

                        // The unmanaged buffer is freed on both the failure and the success path.
                        if (FNIO.DEV_SetIoParam(ref handle, FNIO_IO_CMD.IO_OUTPUT_SLOT_DATA, ptr, ref outputSize) != 0)
                        {
                            Marshal.FreeHGlobal(ptr);
                            throw new Exception(ViewModel.Name + " Faile to read command");
                        }
                        Marshal.FreeHGlobal(ptr);
                        Thread.Sleep(30);
                        var NumberOfinputsizebits = new byte[sizeof(int)];
                        var lengthNumberOfinputsizebits = Convert.ToInt16(NumberOfinputsizebits.Length);
                        if (FNIO.DEV_GetIoParamToObject(ref handle, FNIO_IO_CMD.IO_INPUT_BIT_SIZE,
                                ref NumberOfinputsizebits, ref lengthNumberOfinputsizebits) != 0)
                        {
                            throw new Exception(ViewModel.Name + " Faile to read Input Bit size");
                        }
                        Thread.Sleep(30);
                        var InputSlotData =
                            new byte[BitConverter.ToInt32(NumberOfinputsizebits, 0)/8];
                        var lengthInputSlotData = Convert.ToInt16(InputSlotData.Length);
                        if (FNIO.DEV_GetIoParamToObject(ref handle, FNIO_IO_CMD.IO_INPUT_SLOT_DATA, ref InputSlotData,
                                ref lengthInputSlotData) != 0)
                        {
                            throw new Exception(ViewModel.Name + " Faile to read data");
                        }
                        Thread.Sleep(30);
                        var SlotSize = new byte[ViewModel.Size];
                        // SlotSize holds the module's part of the input image starting at
                        // InputPos, laid out with the same offsets as IODatas.
                        Array.Copy(InputSlotData, InputPos, SlotSize, 0, SlotSize.Length);

                        foreach (var data in ViewModel.IODatas)
                        {
                            var ByteOffset = data.ByteOffset;
                            var BitOffset = data.BitOffset;
                            var Length = data.Length;

                            // Channel entries are decoded on every attribute pass, attribute
                            // entries only on the pass for their own index; Enum with ValueType
                            // Byte decodes a multi-byte key, other enums a bit field, and non-enum
                            // entries a number.
                            if (data.Attribute < 0)
                            {
                                if (data.DataType == DataType.Enum)
                                {
                                    if (data.ValueType == ValueType.Byte)
                                    {
                                        this.ReadEnumByteData(SlotSize, data);
                                    }
                                    else
                                    {
                                        this.ReadEnumBitData(SlotSize, data);
                                    }
                                }
                                else
                                {
                                    this.ReadByteData(SlotSize, data);
                                }
                            }
                            if (data.Attribute == attribute)
                            {
                                if (data.DataType == DataType.Enum)
                                {
                                    if (data.ValueType == ValueType.Byte)
                                    {
                                        this.ReadEnumByteData(SlotSize, data);
                                    }
                                    else
                                    {
                                        this.ReadEnumBitData(SlotSize, data);
                                    } 
                                }
                                else
                                {
                                    this.ReadByteData(SlotSize, data);
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                }
            
        }

        /// <summary>
        /// Sends one write request per attribute: output bit 6 set, the toggled request bit, the
        /// attribute index, the channel enums and the values of the IODatas entries for that
        /// attribute. It then calls ReadClick to show what the module now holds. representation and
        /// Data remember the last numeric byte entry parsed, so on a FormatException that entry's
        /// Value is cleared and the message names its expected base.
        /// </summary>
        private void WriteClick( object sender, RoutedEventArgs e)
        {
            Representation representation = Representation.HEX;
            IOData Data = new IOData();
            try
            {
                if (Convert.ToInt16(ViewModel.CurrentSlotPos - 1) < 0)
                {
                    throw new Exception("You don't select slotindex less than zero");
                }
                // SELECT SLOT
                if (FNIO.DEV_IoGetIoModule(ref handle, Convert.ToInt16(ViewModel.CurrentSlotPos - 1)) != 0)
                {
                    throw new Exception("Faile to select I/O module");
                }

                Thread.Sleep(30);

                for (var attribute = 0; attribute < ViewModel.AttributeInfo.Count; attribute++)
                {
                    var InputPos = ViewModel.InputPos;
                    var OutputPos = ViewModel.OutputPos;

                    var TxBYTE = new byte[ViewModel.Size];
                    var TxBIT = new BitArray(TxBYTE);
                    
                    var Request = this.GetREQ();

                    TxBIT.Set(6, true);
                    TxBIT.Set(7, Request);
                    TxBIT = this.AllocAttribute(attribute, TxBIT);
                    TxBIT = this.AllocChannel(TxBIT);
                    TxBIT.CopyTo(TxBYTE, 0);
                    
                    foreach (var data in ViewModel.IODatas)
                    {
                        int ByteOffset = data.ByteOffset;
                        int BitOffset = data.BitOffset;
                        int Length = data.Length;
                        // The bit view is rebuilt from TxBYTE for each entry, so the bit and byte
                        // edits made for earlier entries carry into it.
                        TxBIT = new BitArray(TxBYTE);

                        if (data.Attribute == attribute)
                        {
                            if (data.ValueType == ValueType.Bit)
                            {
                                if (data.DataType == DataType.Enum)
                                {
                                    var enumBit = new BitArray(BitConverter.GetBytes(data.EnumKeyValue));
                                    for (var i = 0; i < data.Length; i++)
                                    {
                                        TxBIT.Set((ByteOffset * 8) + BitOffset + i, enumBit[i]);
                                    }
                                }
                                else
                                {
                                    var dataBit = new BitArray(BitConverter.GetBytes(Convert.ToInt32(data.InputValue == string.Empty ? "0" : data.InputValue)));
                                    for (int i = 0; i < data.Length; i++)
                                    {
                                        TxBIT.Set((ByteOffset * 8) + BitOffset + i, dataBit[i]);
                                    }
                                }
                            }
                            else
                            {
                                if (data.DataType == DataType.Enum)
                                {
                                    var enumByte = BitConverter.GetBytes(data.EnumKeyValue);

                                    TxBIT.CopyTo(TxBYTE, 0);
                                    Array.Copy(enumByte, 0, TxBYTE, ByteOffset, Length);
                                    TxBIT = new BitArray(TxBYTE);
                                }
                                else
                                {
                                    // An empty input is written as zero.
                                    if (data.InputValue == string.Empty)
                                    {
                                        data.InputValue = 0.ToString(); ;
                                    }
                                    // HEX entries parse InputValue in base 16, others in base 10;
                                    // with Length 2, "1A2B" becomes 0x1A2B and lands as bytes 0x2B
                                    // 0x1A at ByteOffset in machine byte order. Text that does not
                                    // parse raises the FormatException handled below.
                                    var fromBase = data.Representation == Representation.HEX ? 16 : 10;
                                    representation = data.Representation;
                                    Data = data;
                                    var dataByte = BitConverter.GetBytes(Convert.ToInt32(data.InputValue,fromBase));
                                    TxBIT.CopyTo(TxBYTE, 0);
                                    
                                    Array.Copy(dataByte, 0, TxBYTE, ByteOffset, Length);
                                    TxBIT = new BitArray(TxBYTE);
                                }
                            }
                            TxBIT.CopyTo(TxBYTE, 0);
                        }
                    }

                    var datasize = new byte[sizeof(int)];
                    var length = Convert.ToInt16(datasize.Length);
                    if (FNIO.DEV_GetIoParamToObject(ref handle, FNIO_IO_CMD.IO_OUTPUT_BIT_SIZE, ref datasize, ref length) != 0)
                    {
                        throw new Exception("Failed to get output size");
                    }
                    Thread.Sleep(30);
                    var outputSize = Convert.ToInt16(BitConverter.ToInt32(datasize, 0) / 8);
                    var TxSlot = new byte[outputSize];
                    Array.Copy(TxBYTE, 0, TxSlot, OutputPos, TxBYTE.Length);
                    var ptr = Marshal.AllocHGlobal(outputSize);
                    Marshal.Copy(TxSlot, 0, ptr, TxSlot.Length);
                    if (FNIO.DEV_SetIoParam(ref handle, FNIO_IO_CMD.IO_OUTPUT_SLOT_DATA, ptr, ref outputSize) != 0)
                    {
                        Marshal.FreeHGlobal(ptr);
                        throw new Exception(ViewModel.Name + " Failed to write data");
                    }
                    Marshal.FreeHGlobal(ptr);
                    Thread.Sleep(30);
                }
                // Reading back after all attributes refreshes the Value column from the module.
                ReadClick(sender, e);
            }
            catch (Exception ex)
            {
                if (ex is FormatException)
                {
                    Data.Value = string.Empty;

                    var strType = (representation == Representation.HEX) ? "Hex" : "Decimal";
                    MessageBox.Show("Data must be " + strType);
                }
                else
                {
                    MessageBox.Show(ex.Message);
                }
            }
        }

        /// <summary>
        /// The ComboBox lists EntryList.Values and carries its IOData in Tag, so the key is found
        /// by walking Keys to the selected position; this relies on Keys and Values enumerating in
        /// the same order. With keys 0, 2 and 5 and the third item selected, EnumKeyValue becomes
        /// 5. No selection (index -1) matches nothing and stores 0.
        /// </summary>
        private void EnumData_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                var combo = (sender as ComboBox);
                var obj = (combo.Tag as IOData);

                int index = 0;
                int key = 0;

                foreach (var entryKey in obj.EntryList.Keys)
                {
                    if (index == combo.SelectedIndex)
                    {
                        key = entryKey;
                        break;
                    }
                    index++;
                }

                obj.EnumKeyValue = key;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }

        }
        #endregion

        #region 키 이벤트

        private void IPBox_KeyDown(object sender, KeyEventArgs e)
        {

            try
            {
                // Enter in the IP box acts like the connect button, including disconnecting when
                // already connected.
                if ( e.Key == Key.Enter)
                {
                    ConnectStart(sender, e);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }

        }

        #endregion

        #region 타이머 이벤트
        /// <summary>
        /// Once per second on TCP links it reads the device IP parameter only to test the link; a
        /// failed read stops the timer, closes the device and reports it. RS232 links are not
        /// polled.
        /// </summary>
        private void Timer_Tick(object sender, EventArgs e)
        {
            try
            {
                if (ViewModel.CommType == CommType.TCP && ViewModel.IsConnected)
                {
                    var array = new byte[sizeof(uint)];
                    var length = Convert.ToInt16(array.Length);
                    if (FNIO.DEV_GetParamToObject(ref handle, FNIO_DEV_CMD.DEV_IP_ADDRESS, ref array, ref length) != 0)
                    {
                        throw new Exception("Socket Closed");
                    }
                }
            }
            catch (Exception ex)
            {
                Timer.Stop();
                try
                {
                    this.FNIO_CLOSE();
                }
                catch (Exception closeException)
                {
                    MessageBox.Show(closeException.Message);
                }
                MessageBox.Show(ex.Message);
            }
            
        }
        #endregion
    }
}
