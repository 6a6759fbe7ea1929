/*
 * Drives parameter access through MainWindow's FNIO device interface, using the slot, channel,
 * conversion method and request flag from its view model. Each access selects the module, reads
 * its bit size, and builds a request. The request's first byte holds the IOData attribute with a
 * read or write flag, and its second byte holds the channel, an all flag and a request bit. The
 * request is written to the output image and the vendor parameter is read back. Write uses
 * ReadData to merge new bits or bytes into the current ones, then uses Read to refresh the value.
 * ALL_Read and ALL_Write walk every IOData and post ScrollEvent after each item.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Windows;
using _5904_ConfigurationTool;

namespace SelriLio { 
    public class ControlEngine
    {
        #region event method   
        /// <summary>
        /// Raised with the IOData as sender after each item in ALL_Read and ALL_Write. The
        /// constructor subscribes MainWindow's handler, so the invocation there has a target.
        /// </summary>
        public event EventHandler<RoutedEventArgs> ScrollEvent; //scrolling for visible data
        #endregion
        /// <summary>
        /// Keeps the window whose HANDLE, FNIO, ViewModel and helper methods every call uses, and
        /// wires its scroll handler to ScrollEvent.
        /// </summary>
        public ControlEngine(MainWindow mainWnd) {
            Main = mainWnd; 
            this.ScrollEvent += new EventHandler<RoutedEventArgs>(Main.IODataView_ScrollEvent);
        }
        /// <summary>
        /// Every method reads its state through this property at call time, so replacing it
        /// redirects all later calls.
        /// </summary>
        public MainWindow Main { get; set; }
        //READ command
        public byte[] ReadData(IOData data, bool IsOutput = false)
        {
            // Sends the read request only and returns the raw vendor parameter bytes, sized to the
            // module's byte count, without decoding them. Write uses it to fetch the current bytes
            // that a bit field or fixed value is merged into.
            try
            {
                SYSTEMHANDLE m_handle = this.Main.HANDLE;
                // Slot positions are 1-based in the view model, while the device takes a 0-based
                // index. Position 3 selects index 2; position 0 gives -1 and is rejected before
                // any device call.
                if (Convert.ToInt16(this.Main.ViewModel.CurrentSlotPos - 1) < 0)
                    throw new Exception("You don't select slotindex less than zero");

                //STEP1 - Select I/O module
                if (this.Main.FNIO.DEV_IoGetIoModule(ref m_handle, Convert.ToInt16(this.Main.ViewModel.CurrentSlotPos - 1)) != 0)
                    throw new Exception("Faile to select I/O module");

                // Fixed pauses separate the device calls: 30 ms after selecting, 60 ms after the
                // size query and 30 ms after the request.
                System.Threading.Thread.Sleep(30);

                //STEP2 - Input Size(BIT): 4Byte
                byte[] m_ioSize = new byte[4];
                //STEP3: Get Input Size
                short m_paramSize = 4;
                // The size query follows the direction: output bit size when IsOutput is set,
                // otherwise input bit size. m_paramSize tells the call that the buffer holds four
                // bytes.
                FNIO_IO_CMD m_IO_Param = IsOutput ? FNIO_IO_CMD.IO_OUTPUT_BIT_SIZE : FNIO_IO_CMD.IO_INPUT_BIT_SIZE;
                if (this.Main.FNIO.DEV_GetIoParamToObject(ref m_handle, m_IO_Param, ref m_ioSize, ref m_paramSize) != 0)
                    throw new Exception("Faile to get \"Input Size\"");

                System.Threading.Thread.Sleep(60);

                //STEP4: Convert m_ioSize
                int m_ReadSize = BitConverter.ToInt32(m_ioSize, 0) / 8;
                // Integer division turns the bit count into bytes, so 64 bits give 8 bytes and 60
                // bits give 7. Convert.ToInt16 throws above 32767. A module reporting fewer than 8
                // bits yields an empty buffer, and the header copies below then throw.
                short m_IO_Size = Convert.ToInt16(m_ReadSize);

                //STEP5 - Input Value
                byte[] m_rBuffer = new byte[m_ReadSize];

                // Byte 0 is the IOData attribute with bit 4 cleared; BitArray numbers bits from
                // the least significant. An attribute of 0x15 therefore goes out as 0x05.
                byte[] m_SlotNumbers = new byte[] { (System.Byte)data.Attribute };
                BitArray m_IO = new BitArray(m_SlotNumbers);
                m_IO[4] = false; //Force Read  
                m_IO.CopyTo(m_SlotNumbers, 0);
                Array.Copy(m_SlotNumbers, 0, m_rBuffer, 0, 1);
                
                // Byte 1 is the channel number, with bit 4 taken from AvailableALL and bit 7 set
                // when GetREQ(false) is false. For example, channel 2 with AvailableALL true and
                // GetREQ false gives 0x92.
                byte[] m_ChannelNumber = new byte[] { (System.Byte)this.Main.ViewModel.ChannelValue };
                BitArray m_MC = new BitArray(m_ChannelNumber);
                m_MC[4] = data.AvailableALL; //1Byte Unit, Valid ALL
                m_MC[7] = this.Main.GetREQ(false) ? false : true;
                m_MC.CopyTo(m_ChannelNumber, 0);
                Array.Copy(m_ChannelNumber, 0, m_rBuffer, 1, 1);
            
                // For ADD data, AllocIntegratedData packs the input values into the buffer at
                // ByteOffsetList[0]; other types pass through unchanged. Only the first six bytes
                // of the buffer are sent by the write that follows.
                m_rBuffer = AllocIntegratedData(data, m_rBuffer);

                //STEP6 - Write Input Size
                if (this.Main.FNIO.DEV_WriteOutputImage(ref m_handle, Convert.ToInt16(this.Main.ViewModel.CurrentSlotPos - 1), ref m_rBuffer[0], 6) != 0)
                    throw new Exception("Failed to set \"Input Data\"");

                System.Threading.Thread.Sleep(30);

                // STEP7 - Read Input Data
                byte[] m_wBuffer = new byte[m_rBuffer.Length];
                // The reply comes from the direction's vendor-parameter command into a buffer of
                // the same length as the request, with m_IO_Size as its byte count.
                FNIO_IO_CMD m_ReadSizeCMD = IsOutput ? FNIO_IO_CMD.IO_OUTPUT_MODULE_VENDER_PARAMETER : FNIO_IO_CMD.IO_INPUT_MODULE_VENDER_PARAMETER;
                if (this.Main.FNIO.DEV_GetIoParamToObject(ref m_handle, m_ReadSizeCMD, ref m_wBuffer, ref m_IO_Size) != 0) // reads value in output module
                    throw new Exception("Failed to get \"Input Data\"");

                return m_wBuffer;
            }
            catch (Exception)
            {
                throw; //if there is error, call by "DoWork" event of "BackgroundWorker Control"
            }
        }

        public void Read(IOData data, bool IsOutput = false)
        {
            // Repeats ReadData's request, but waits 200 ms instead of 30 after it, then decodes
            // the reply into data. Enum fields become an EntryList entry in Value, ADD records fill
            // ValueList, and any other type becomes Value through ConvByteArrayToString.
            try
            {
                SYSTEMHANDLE m_handle = this.Main.HANDLE;
                if (Convert.ToInt16(this.Main.ViewModel.CurrentSlotPos - 1) < 0)
                    throw new Exception("You don't select slotindex less than zero");

                //STEP1 - Select I/O module
                if (this.Main.FNIO.DEV_IoGetIoModule(ref m_handle, Convert.ToInt16(this.Main.ViewModel.CurrentSlotPos - 1)) != 0)
                    throw new Exception("Faile to select I/O module");

                System.Threading.Thread.Sleep(30);

                //STEP2 - Input Size(BIT): 4Byte
                byte[] m_ioSize = new byte[4];
                //STEP3: Get Input Size
                short m_paramSize = 4;
                FNIO_IO_CMD m_IO_Param = IsOutput ? FNIO_IO_CMD.IO_OUTPUT_BIT_SIZE : FNIO_IO_CMD.IO_INPUT_BIT_SIZE;
                if (this.Main.FNIO.DEV_GetIoParamToObject(ref m_handle, m_IO_Param, ref m_ioSize, ref m_paramSize) != 0)
                    throw new Exception("Faile to get \"Input Size\"");

                System.Threading.Thread.Sleep(60);

                //STEP4: Convert m_ioSize
                int m_ReadSize = BitConverter.ToInt32(m_ioSize, 0) / 8;
                short m_IO_Size = Convert.ToInt16(m_ReadSize);

                //STEP5 - Input Value
                byte[] m_rBuffer = new byte[m_ReadSize];

                byte[] m_SlotNumbers = new byte[] { (System.Byte)data.Attribute };
                BitArray m_IO = new BitArray(m_SlotNumbers);
                m_IO[4] = false; //Force Read  
                m_IO.CopyTo(m_SlotNumbers, 0);
                Array.Copy(m_SlotNumbers, 0, m_rBuffer, 0, 1);

                byte[] m_ChannelNumber = new byte[] { (System.Byte)this.Main.ViewModel.ChannelValue };
                BitArray m_MC = new BitArray(m_ChannelNumber);
                m_MC[4] = data.AvailableALL; //1Byte Unit, Valid ALL
                m_MC[7] = this.Main.GetREQ(false) ? false : true;
                m_MC.CopyTo(m_ChannelNumber, 0);
                Array.Copy(m_ChannelNumber, 0, m_rBuffer, 1, 1);

                m_rBuffer = AllocIntegratedData(data, m_rBuffer);

                //STEP6 - Write Input Size
                if (this.Main.FNIO.DEV_WriteOutputImage(ref m_handle, Convert.ToInt16(this.Main.ViewModel.CurrentSlotPos - 1), ref m_rBuffer[0], 6) != 0)
                    throw new Exception("Failed to set \"Input Data\"");

                System.Threading.Thread.Sleep(200);

                // STEP7 - Read Input Data
                byte[] m_wBuffer = new byte[m_rBuffer.Length];
                FNIO_IO_CMD m_ReadSizeCMD = IsOutput ? FNIO_IO_CMD.IO_OUTPUT_MODULE_VENDER_PARAMETER : FNIO_IO_CMD.IO_INPUT_MODULE_VENDER_PARAMETER;
                if (this.Main.FNIO.DEV_GetIoParamToObject(ref m_handle, m_ReadSizeCMD, ref m_wBuffer, ref m_IO_Size) != 0) // reads value in output module
                    throw new Exception("Failed to get \"Input Data\"");
            
                #region Set Read Value

                //STEP8 - Set Reading Data
                int m_rSize = data.IsVariableSize ? m_ReadSize - this.Main.ViewModel.SettingLength : data.Length; // sets length to analyze data

                // For variable-size values the slice length is the reply size minus the view
                // model's SettingLength; otherwise it is data.Length. Bit-valued items take one
                // byte only. The copy starts at ByteOffset and throws if the slice runs past the
                // reply.
                byte[] m_RReadBuffer = data.ValueType == ValueType.Bit ? new byte[1] : new byte[m_rSize];
                Array.Copy(m_wBuffer, data.ByteOffset, m_RReadBuffer, 0, m_RReadBuffer.Length);

                if (data.DataType == DataType.Enum)
                {
                    BitArray m_ba = new BitArray(m_RReadBuffer);
                
                    Int32 bit_value = 0;
                    // The bits from BitOffset to BitOffset+Length-1 are summed at their own
                    // weights and then shifted down. For example, BitOffset 2, Length 3 and byte
                    // 0x14 set bits 2 and 4, giving 4+16=20, and 20>>2=5, so Value becomes
                    // EntryList[5]. An index with no entry throws.
                    for (int i = data.BitOffset; i < data.Length + data.BitOffset; i++) // reconstruction to analyze reading data
                        if (m_ba[i]) bit_value += (int)Math.Pow(2.0, (double)i);
                    //shifting bit
                    bit_value >>= data.BitOffset;
                    data.Value = data.EntryList[bit_value];
                }
                else if (data.DataType == DataType.ADD)
                {
                    // Each record field is cut from the reply at its ByteOffsetList position. A
                    // negative LengthList entry marks a variable-length field, which takes the
                    // reply size minus six bytes.
                    List<byte[]> RW_ByteData_List = new List<byte[]>();
                    for (int i = 0; i < data.NameList.Length; i++) // reconstruction to analyze reading data
                    {
                        // 스트링은 가변이므로 버퍼의 길이를 지정한다.
                        byte[] m_A_ChangeBuffer = null;
                        if (data.LengthList[i] < 0)
                        {
                            // variable length data type
                            m_A_ChangeBuffer = new byte[m_ReadSize - 6];
                        }
                        else
                        {
                            m_A_ChangeBuffer = new byte[data.LengthList[i]];
                        }
              
                        Array.Copy(m_wBuffer, data.ByteOffsetList[i], m_A_ChangeBuffer, 0, m_A_ChangeBuffer.Length);
                        RW_ByteData_List.Add(m_A_ChangeBuffer);
                    }
                
                    string[] m_rValue = new string[RW_ByteData_List.Count];
                    for (int i = 0; i < RW_ByteData_List.Count; i++)
                    {
                        // Under the SWAP method each field passes through SwapPacket(1, …) before
                        // formatting, as the write paths do when encoding.
                        if (this.Main.ViewModel.MethodValue == ConversionMethod.SWAP)
                            RW_ByteData_List[i] = this.Main.SwapPacket(1, RW_ByteData_List[i]);
                        m_rValue[i] = this.Main.ConvByteArrayToString(RW_ByteData_List[i]);
                    }
                    data.ValueList = m_rValue;
                }
                else
                {

                    // Any other data type is the slice itself, swapped under SWAP and formatted
                    // into Value.
                    if (this.Main.ViewModel.MethodValue == ConversionMethod.SWAP)
                        m_RReadBuffer = this.Main.SwapPacket(1, m_RReadBuffer);

                    data.Value = this.Main.ConvByteArrayToString(m_RReadBuffer);
                }
            #endregion
            }
            catch (Exception)
            {
                throw; //if there is error, call by "DoWork" event of "BackgroundWorker Control"
            }
        }
        //when command is "ReadALL", gathers the reading value as below
        private byte[] AllocIntegratedData(IOData data, byte[] rxBuffer)
        {
            // Builds the payload of an ADD record from its input strings so that a read request
            // carries it; other types return rxBuffer unchanged. Fields are concatenated in
            // NameList order and copied as one run starting at ByteOffsetList[0], so they land
            // back to back from that offset.
            try
            {
                if (data.DataType == DataType.ADD)
                {
                    List<int> m_ZeroIndex = new List<int>(); //not input value
                    List<byte[]> m_ResultList = new List<byte[]>(); //result list
                    int m_TotalSize = 0; //result total bytes size

                    for (int i = 0; i < data.NameList.Length; i++)
                    {
                        // Empty inputs are set to "0" for PURE representation or "00"
                        // otherwise, so the conversion has text. Their indexes are recorded so
                        // that the loop after conversion can restore them to empty, leaving the
                        // user's entries as they were.
                        if (data.InputValueList[i] == null || data.InputValueList[i] == string.Empty)
                        {
                            m_ZeroIndex.Add(i);
                            data.InputValueList[i] = data.Representation == Representation.PURE ? "0" : "00";
                        }

                        // A fixed-length field gets a zero-filled buffer of LengthList[i] bytes
                        // with the converted value copied to its start. For example, value bytes
                        // {0x01} in a 4-byte field give 01 00 00 00 before any swap. A converted
                        // value longer than the field throws; a negative length keeps the
                        // converted size.
                        byte[] m_W = this.Main.ConvStr2ByteArr(data, data.InputValueList[i], data.LengthList[i]);

                        byte[] m_temp = null;
                        if (data.LengthList[i] < 0) //variable length
                        {
                            m_temp = new byte[m_W.Length]; // string
                        }
                        else
                        {
                            m_temp = new byte[data.LengthList[i]]; // DWord, ulong ...
                        }

                        Array.Copy(m_W, 0, m_temp, 0, m_W.Length);

                        if (this.Main.ViewModel.MethodValue == ConversionMethod.SWAP)
                            m_temp = this.Main.SwapPacket(1, m_temp);

                        m_ResultList.Add(m_temp);

                        m_TotalSize += m_temp.Length;
                    }

                    for (int i = 0; i < m_ZeroIndex.Count; i++)
                        data.InputValueList[m_ZeroIndex[i]] = string.Empty;

                    // The run length is the sum of the field lengths, so it must fit in rxBuffer
                    // from ByteOffsetList[0] onward or the final copy throws.
                    int offset = 0;
                    byte[] m_RStream = new byte[m_TotalSize];
                    for (int i = 0; i < m_ResultList.Count; i++)
                    {
                        Array.Copy(m_ResultList[i], 0, m_RStream, offset, m_ResultList[i].Length);
                        offset += m_ResultList[i].Length;
                    }

                    Array.Copy(m_RStream, 0, rxBuffer, data.ByteOffsetList[0], m_RStream.Length);
                }

                return rxBuffer;
            }
            catch (Exception)
            {
                throw;
            }
        }
        //WRITE Method
        public void Write(IOData data, bool IsOutput = false)
        {
            #region Write           
            // Writes one IOData to the module at the current slot, then reads it back unless it is
            // WriteOnly. The output bit size is used here whatever IsOutput is, while IsOutput
            // still steers the ReadData and Read calls. When m_NULL is set there was nothing to
            // write: the image write is skipped, but the read-back still happens.
            try
            {
                bool m_NULL = false;
                SYSTEMHANDLE m_handle = this.Main.HANDLE;
                if (Convert.ToInt16(this.Main.ViewModel.CurrentSlotPos - 1) < 0)
                    throw new Exception("You don't select slotindex less than zero");

                //STEP1 - Select I/O module
                if (this.Main.FNIO.DEV_IoGetIoModule(ref m_handle, Convert.ToInt16(this.Main.ViewModel.CurrentSlotPos - 1)) != 0)
                    throw new Exception("Faile to select I/O module");

                System.Threading.Thread.Sleep(30);

                //STEP2 - Input Size(BIT): 4Byte
                byte[] m_ioSize = new byte[4];

                //STEP3: Get Input Size
                short m_paramSize = 4;
                if (this.Main.FNIO.DEV_GetIoParamToObject(ref m_handle, FNIO_IO_CMD.IO_OUTPUT_BIT_SIZE, ref m_ioSize, ref m_paramSize) != 0)
                    throw new Exception("Faile to get \"Output Size\"");

                System.Threading.Thread.Sleep(30);

                //STEP4: Convert m_ioSize
                int m_WriteSize = BitConverter.ToInt32(m_ioSize, 0) / 8;
                short m_IO_Size = Convert.ToInt16(m_WriteSize);

                //STEP5 - Input Value
                byte[] m_wBuffer = new byte[m_WriteSize];

                // Builds the same header as ReadData, except that bit 4 of byte 0 is set and byte
                // 1 takes IsCheckALL and GetREQ(true). For example, attribute 0x05 becomes 0x15.
                byte[] m_SlotNumbers = new byte[] { (System.Byte)data.Attribute };
                BitArray m_IO = new BitArray(m_SlotNumbers);
                m_IO[4] = true; //Force Write 
                m_IO.CopyTo(m_SlotNumbers, 0);
                Array.Copy(m_SlotNumbers, 0, m_wBuffer, 0, 1);

                byte[] m_ChannelNumber = new byte[] { (System.Byte)this.Main.ViewModel.ChannelValue };
                BitArray m_MC = new BitArray(m_ChannelNumber);
                m_MC[4] = data.IsCheckALL; //1Byte Unit, Valid ALL
                m_MC[7] = this.Main.GetREQ(true) ? false : true;
                m_MC.CopyTo(m_ChannelNumber, 0);
                Array.Copy(m_ChannelNumber, 0, m_wBuffer, 1, 1);

                #region Fixed Length Data
                if (data.DataType == DataType.Enum)
                {
                    if (data.ValueType == ValueType.Bit)
                    {
                        // The new field value is EnumKeyValue shifted to BitOffset and then cast
                        // to one byte, so any bits shifted above bit 7 are lost.
                        Int32 m_ChangeValue = data.EnumKeyValue;
                        m_ChangeValue = m_ChangeValue << data.BitOffset;

                        byte[] m_IBuf = new byte[] { (byte)m_ChangeValue };
                        BitArray m_bIBuf = new BitArray(m_IBuf);
                        m_bIBuf.CopyTo(m_IBuf, 0);

                        // The current bytes come from ReadData, and only the field's bits are
                        // replaced, so neighbouring bits are kept. For example, current 0xA3 with
                        // BitOffset 2, Length 2 and key 1 gives a shifted value of 0x04 and a
                        // merged byte of 0xA7.
                        byte[] m_SliceBYte = ReadData(data, IsOutput);
                        // subdivided into byte data.
                        byte[] m_OBuf = new byte[1];
                        Array.Copy(m_SliceBYte, data.ByteOffset, m_OBuf, 0, m_OBuf.Length);

                        // rebuild data
                        BitArray m_bOBuf = new BitArray(m_OBuf);
                        for (int i = data.BitOffset; i < data.Length + data.BitOffset; i++)
                            m_bOBuf[i] = m_bIBuf[i];

                        // result
                        m_bOBuf.CopyTo(m_OBuf, 0);
                        Array.Copy(m_OBuf, 0, m_wBuffer, data.ByteOffset, m_IBuf.Length);

                        // invert
                        BitArray m_bXBuf = new BitArray(m_wBuffer);
                        // Bit 15 of the buffer is bit 7 of byte 1, so this inverts the request bit
                        // just taken from GetREQ(true). The fixed-size value path does the same,
                        // while ADD records and variable-size values keep the bit as set.
                        m_bXBuf[15] = !m_bXBuf[15];
                        m_bXBuf.CopyTo(m_wBuffer, 0);

                    }
                }
                #endregion
                #region Variable length Data
                else if (data.DataType == DataType.ADD)
                {

                    // If every input of the record is empty, nothing is written. Otherwise empty
                    // fields get "0" or "00", and unlike in AllocIntegratedData they keep that
                    // text in InputValueList afterwards.
                    int NullExist = 0;
                    for (int i = 0; i < data.InputValueList.Length; i++)
                        if (data.InputValueList[i] == null || data.InputValueList[i] == string.Empty)
                            NullExist++;

                    if (NullExist != data.InputValueList.Length)
                    {
                        m_NULL = false;
                        List<byte[]> m_ResultList = new List<byte[]>();
                        int m_TotalSize = 0;

                        for (int i = 0; i < data.NameList.Length; i++)
                        {
                            if (data.InputValueList[i] == null || data.InputValueList[i] == string.Empty)
                                data.InputValueList[i] = data.Representation == Representation.PURE ? "0" : "00";

                            byte[] m_W = this.Main.ConvStr2ByteArr(data, data.InputValueList[i], data.LengthList[i]);

                            byte[] m_temp = null;
                            if (data.LengthList[i] < 0)
                            {
                                // variable length data type
                                m_temp = new byte[m_W.Length];
                            }
                            else
                            {
                                m_temp = new byte[data.LengthList[i]];
                            }
                            Array.Copy(m_W, 0, m_temp, 0, m_W.Length);

                            if (this.Main.ViewModel.MethodValue == ConversionMethod.SWAP)
                                m_temp = this.Main.SwapPacket(1, m_temp);

                            m_ResultList.Add(m_temp);

                            m_TotalSize += m_temp.Length;
                        }
                        // setting Length Value
                        m_ResultList[2] = new byte[] { (byte)m_ResultList[3].Length };
                        string[] m_result = data.InputValueList;
                        m_result[2] = BitConverter.ToString(m_ResultList[2]).Replace("-", "");
                        data.InputValueList = m_result;


                        // gather memory 
                        int offset = 0;
                        // The fields are packed back to back and placed in the request from
                        // ByteOffsetList[0], as in AllocIntegratedData.
                        byte[] m_RWStream = new byte[m_TotalSize];
                        for (int i = 0; i < m_ResultList.Count; i++)
                        {
                            Array.Copy(m_ResultList[i], 0, m_RWStream, offset, m_ResultList[i].Length);
                            offset += m_ResultList[i].Length;
                        }

                        // combining the byte array for sending
                        Array.Copy(m_RWStream, 0, m_wBuffer, data.ByteOffsetList[0], m_RWStream.Length);
                    }
                    else
                    {
                        m_NULL = true;
                    }
                }
                #endregion
                else
                {
                    // Other types write only when InputValue has text. The text is converted to
                    // data.Length bytes and swapped under SWAP.
                    if (data.InputValue != null & data.InputValue != string.Empty)
                    {
                        //converting representation
                       byte[] ChangeBuffer = this.Main.ConvStr2ByteArr(data, data.InputValue, data.Length);
                        if (this.Main.ViewModel.MethodValue == ConversionMethod.SWAP)
                            ChangeBuffer = this.Main.SwapPacket(1, ChangeBuffer);

                        if (!data.IsVariableSize)
                        {
                            // Fixed-size values are merged into the current bytes. The first
                            // TotalSize bytes of ReadData's reply are copied, the new value
                            // overlays them at ByteOffset, and the span from TotalOffset to
                            // TotalSize goes to the same position in the request. For example,
                            // TotalSize 10, TotalOffset 2, ByteOffset 4 and Length 2 send bytes
                            // 2–9 with the new value at 4–5.
                            byte[] RWBuf = ReadData(data, IsOutput);

                            byte[] BitBuffer = new byte[data.TotalSize];
                            Array.Copy(RWBuf, 0, BitBuffer, 0, BitBuffer.Length);
                            Array.Copy(ChangeBuffer, 0, BitBuffer, data.ByteOffset, data.Length);

                            int copylen= data.TotalSize - data.TotalOffset;
                            // The cap is the request size minus six, so a 16-byte request gives a
                            // cap of 10. It replaces the span length only when the converted value
                            // itself exceeds the cap.
                            int maxcopy = (m_WriteSize - 6);

                            if (ChangeBuffer.Length > maxcopy)
                            {
                                copylen = maxcopy;
                            }

                            Array.Copy(BitBuffer, data.TotalOffset, m_wBuffer, data.TotalOffset, copylen);

                            BitArray m_XH = new BitArray(m_wBuffer);
                            m_XH[15] = !m_XH[15];
                            m_XH.CopyTo(m_wBuffer, 0);
                        }
                        else
                        {

                            // Variable-size values skip the read and merge: the converted bytes go
                            // straight to ByteOffset, cut to the request size minus six, and bit
                            // 15 is left as set.
                            int copylen = ChangeBuffer.Length;
                            int maxcopy = (m_WriteSize - 6);

                            if (ChangeBuffer.Length > maxcopy)
                            {
                                copylen = maxcopy;
                            }
                          
                          

                            Array.Copy(ChangeBuffer, 0, m_wBuffer, data.ByteOffset, copylen);
                        }
                    }
                    else
                    {
                        m_NULL = true;
                    }
                }

                // EnumGroup takes the item's EnumName on every call, including calls where nothing
                // is written.
                this.Main.ViewModel.EnumGroup = data.EnumName;
                //STEP6 - Write Input Size
                if (!m_NULL)
                {
                    // The whole request buffer is written here, unlike the six-byte request in the
                    // read paths, and a 30 ms pause follows.
                    if (this.Main.FNIO.DEV_WriteOutputImage(ref m_handle, Convert.ToInt16(this.Main.ViewModel.CurrentSlotPos - 1), ref m_wBuffer[0], (short)m_wBuffer.Length) != 0)
                        throw new Exception("Failed to set \"Input Data\"");
                    System.Threading.Thread.Sleep(30);
                }

                if (data.AccessMode != AccessMode.WriteOnly)
                {
                    // ADD records are read back straight from the input image rather than through
                    // Read. The image size comes from the input bit size query, using only the
                    // first two of its four bytes; for example, 96 bits give 12 bytes. Fields are
                    // then decoded as in Read, with the reply size minus six for variable-length
                    // fields. Other types reread through Read with the same direction.
                    if (data.DataType == DataType.ADD)
                    {
                        // STEP2 - Input Size(BIT): 4Byte
                        byte[] m_inSize = new byte[4];
                        //STEP3: Get Input Size
                        short m_inParamSize = 4;
                        if (this.Main.FNIO.DEV_GetIoParamToObject(ref m_handle, FNIO_IO_CMD.IO_INPUT_BIT_SIZE, ref m_inSize, ref m_inParamSize) != 0)
                            throw new Exception("Failed to get \"Input Size\"");

                        System.Threading.Thread.Sleep(60);

                        //STEP4: Convert m_inSize
                        int m_ReadSize = BitConverter.ToInt16(m_inSize, 0) / 8;
                        byte[] m_rBuffer = new byte[m_ReadSize];
                        // STEP7 - Read Input Data
                        if (this.Main.FNIO.DEV_ReadInputputImage(ref m_handle, Convert.ToInt16(this.Main.ViewModel.CurrentSlotPos - 1), ref m_rBuffer[0], (short)m_rBuffer.Length) != 0)
                            throw new Exception("Failed to get \"Input Data\"");

                        System.Threading.Thread.Sleep(200);

                        List<byte[]> RW_ByteData_List = new List<byte[]>();
                        for (int i = 0; i < data.NameList.Length; i++) // reconstruction to analyze reading data
                        {
                            byte[] m_A_ChangeBuffer = null;

                            // 스트링은 가변이므로 버퍼의 길이를 지정한다.
                            if (data.LengthList[i] < 0)
                                m_A_ChangeBuffer = new byte[m_ReadSize - 6];
                            else
                                m_A_ChangeBuffer = new byte[data.LengthList[i]];

                            Array.Copy(m_rBuffer, data.ByteOffsetList[i], m_A_ChangeBuffer, 0, m_A_ChangeBuffer.Length);
                            RW_ByteData_List.Add(m_A_ChangeBuffer);
                        }

                        string[] m_rValue = new string[RW_ByteData_List.Count];
                        for (int i = 0; i < RW_ByteData_List.Count; i++)
                        {
                            if (this.Main.ViewModel.MethodValue == ConversionMethod.SWAP)
                                RW_ByteData_List[i] = this.Main.SwapPacket(1, RW_ByteData_List[i]);

                            m_rValue[i] = this.Main.ConvByteArrayToString(RW_ByteData_List[i]);
                        }
                        data.ValueList = m_rValue;
                    }
                    else
                    {
                        Read(data, IsOutput); //send "Read" command
                    }
                }
            }
            catch (Exception) // if there is error, call by "DoWork" event of "BackgroundWorker Control"
            {
                throw;
            }
            #endregion
        }
        //process of read all
        public void ALL_Read() 
        { 
            // Reads every IOData in view-model order as input parameters, stopping at the first
            // exception, which reaches the caller. Each scroll is queued with BeginInvoke, so it
            // runs later on the UI thread while the loop continues. Each queued lambda holds its
            // own loop item.
            try
            {
                foreach (IOData data in this.Main.ViewModel.IODatas)
                {
                    Read(data, false);
                    Main.Dispatcher.BeginInvoke(new Action(() => ScrollEvent(data, new RoutedEventArgs())));
                }

            }
            catch (Exception)
            {
                throw;
            }
        }
        //process of Write all
        public void ALL_Write()
        {
            try
            {
                foreach (IOData data in this.Main.ViewModel.IODatas)
                {
                    // ReadOnly items are skipped for writing but still scrolled to, so the view
                    // passes over every item.
                    if (data.AccessMode != AccessMode.ReadOnly)
                       Write(data, false);
                    this.Main.Dispatcher.BeginInvoke(new Action(() => ScrollEvent(data, new RoutedEventArgs())));
                      
                }
            }
            catch (Exception)
            {
                throw;
            }
        }       
    }
}
