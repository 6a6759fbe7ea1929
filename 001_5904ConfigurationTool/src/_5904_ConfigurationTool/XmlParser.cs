/*
 * Loads a module's XML configuration file and copies its contents into the main window's view
 * model. XML_PARSE runs the steps in order. FindFile picks the file under the application's
 * resource\XML\MODULE folder whose name matches the module name, and the shared Document loads it.
 * Then the view model's name and description are set, IODataParse rebuilds the IO data list and
 * EnumListParse replaces the enum dictionary. The two parse methods read only from Document, so
 * they need Load to have run first. Any exception ends up in XML_PARSE, which shows it and returns
 * false; steps already done are not undone, so the view model can be left partly updated.
 */
#region DLL_IMPORT
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Xml;
#endregion

#region USER_DEFINITION_DLL
using SelriLio;
#endregion

namespace _5904_ConfigurationTool
{
    /// <summary>
    /// Keeps one XmlDocument and the window reference for the parser's lifetime, so successive
    /// XML_PARSE calls reuse the same objects.
    /// </summary>
    public class XmlParser
    {
        //===========================================
        #region [Constructor]       
        public XmlParser(MainWindow mainWnd)
        {
            // Created once and reused; each Load on this instance replaces whatever the previous
            // module file put in it.
            Document = new XmlDocument();
            // Every parse step writes its results through Main.ViewModel, so this must reference a
            // window whose ViewModel is already set.
            Main = mainWnd;
        }
        #endregion
        //===========================================
        #region [User_Property]
        public XmlDocument Document { get; set; }
        public MainWindow Main { get; set; }
        #endregion
        //===========================================
        #region [User_Method]
        // XML File Parsing
        public bool XML_PARSE(string[] ModuleInfos)
        {
            // ModuleInfos needs at least two entries: index 0 is the module name matched against
            // file names and shown as Name, and index 1 is the description whose first character
            // chooses the file naming scheme in FindFile. A shorter array or an empty description
            // throws and ends in the catch below.
            try
            {
                // 모듈에 맞는 XML 파일을 찾는다.
                string _FileName = FindFile(ModuleInfos);

                // XML 파일 로드
                Document.Load(_FileName);

                // XML 파일에 맞게 모듈 이름과 설명 변경
                Main.ViewModel.Name = ModuleInfos[0];
                // These are assigned before any data is parsed, so they stay changed even if
                // IODataParse or EnumListParse later fails.
                Main.ViewModel.Description = ModuleInfos[1];

                // Data parsing
                IODataParse();

                // Enum parsing
                EnumListParse();

                return true;
            }
            catch (Exception ex)
            {
                // The exception is shown here and not rethrown, so a caller learns of a failure
                // only from the false result.
                MessageBox.Show(ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Reads Configuration/IOData and adds one IOData per non-comment child, in document order.
        /// If that node is absent, SettingLength and IODatas keep their previous contents.
        /// </summary>
        private void IODataParse() //IOData 파싱
        {
            try
            {
                XmlNode IONode = Document.SelectSingleNode("Configuration/IOData");
                if (IONode != null)
                {
                    XmlAttribute _setting = IONode.Attributes["SettingLength"];
                    if (_setting != null)
                    {
                        // SettingLength is parsed as a base-10 integer; without the attribute the
                        // previous value stays.
                        Main.ViewModel.SettingLength = Convert.ToInt32(_setting.Value, 10);
                    }
                    // The list is cleared only once the IOData node is found, and entries are
                    // added one by one, so an exception partway leaves only the entries parsed
                    // before it.
                    Main.ViewModel.IODatas.Clear();
                    foreach (XmlNode node in IONode.ChildNodes)
                    {
                        if (node.NodeType == XmlNodeType.Comment)
                        {
                            continue; // 주석은 건너뜁니다.
                        }
                        // IOData 객체 생성
                        IOData newdata_tmp = new IOData();

                        // IOData 속성 값 추출
                        if (node != null)
                        {
                            // A colon-separated name such as "A:B:C" becomes a three-entry
                            // NameList, with InputValueList and ValueList created at the same
                            // length and holding nulls. A plain name sets Name alone.
                            XmlAttribute name = node.Attributes["Name"];
                            if (name != null)
                            {
                                if(name.Value.Contains(":"))
                                {
                                    string[] arr = name.Value.Split(':');
                                    newdata_tmp.NameList = arr;
                                    newdata_tmp.InputValueList = new string[arr.Length];
                                    newdata_tmp.ValueList = new string[arr.Length];
                                }
                                else
                                {
                                    newdata_tmp.Name = name.Value;
                                }
                            }

                            XmlAttribute attrib = node.Attributes["Attribute"];
                            if (attrib != null)
                            {
                                // Without a base argument this is a plain decimal parse of the
                                // attribute text.
                                newdata_tmp.Attribute = Convert.ToInt32(attrib.Value);
                            }

                            XmlAttribute access = node.Attributes["AccessMode"];
                            if (access != null)
                            {
                                // Enum.Parse throws ArgumentException for text that names no
                                // AccessMode member, and the exception reaches XML_PARSE.
                                newdata_tmp.AccessMode = (SelriLio.AccessMode)Enum.Parse(typeof(SelriLio.AccessMode), access.Value);

                                // Maps the access mode to the read and write flags. A value other
                                // than these three leaves both flags as the IOData constructor set
                                // them.
                                switch (newdata_tmp.AccessMode)
                                {
                                    case SelriLio.AccessMode.ReadOnly:
                                        newdata_tmp.IsReadEnabled = true;
                                        newdata_tmp.IsWriteEnabled = false;
                                        break;
                                    case SelriLio.AccessMode.WriteOnly:
                                        newdata_tmp.IsReadEnabled = false;
                                        newdata_tmp.IsWriteEnabled = true;
                                        break;
                                    case SelriLio.AccessMode.ReadWrite:
                                        newdata_tmp.IsReadEnabled = true;
                                        newdata_tmp.IsWriteEnabled = true;
                                        break;
                                }
                            }

                            XmlAttribute setAll = node.Attributes["AvailableALL"];
                            if (setAll != null)
                            {
                                // Convert.ToBoolean accepts "True" or "False" in any letter case
                                // and throws FormatException for anything else.
                                newdata_tmp.AvailableALL = Convert.ToBoolean(setAll.Value);
                            }

                            XmlAttribute represent = node.Attributes["Representation"];
                            if (represent != null)
                            {
                                newdata_tmp.Representation = (Representation)Enum.Parse(typeof(Representation), represent.Value);
                            }

                            XmlAttribute valType = node.Attributes["ValueType"];
                            if (valType != null)
                            {
                                newdata_tmp.ValueType = (SelriLio.ValueType)Enum.Parse(typeof(SelriLio.ValueType), valType.Value);
                            }

                            // "0:2:4" becomes ByteOffsetList [0, 2, 4]; a value without a colon
                            // sets the single ByteOffset instead.
                            XmlAttribute byteOffset = node.Attributes["ByteOffset"];
                            if (byteOffset != null)
                            {
                                if (byteOffset.Value.Contains(':'))
                                {
                                    string[] _ByteOffset_Arr = byteOffset.Value.Split(':');
                                    int[] _Inner_ByteOffset_Arr = new int[_ByteOffset_Arr.Length];
                                    for (int i = 0; i < _Inner_ByteOffset_Arr.Length; i++)
                                    {
                                        _Inner_ByteOffset_Arr[i] = Convert.ToInt32(_ByteOffset_Arr[i], 10);
                                    }
                                    newdata_tmp.ByteOffsetList = _Inner_ByteOffset_Arr;
                                }
                                else
                                {
                                    newdata_tmp.ByteOffset = Convert.ToInt32(byteOffset.Value, 10);
                                }
                            }

                            // Same scheme as ByteOffset: "3:7" gives BitOffsetList [3, 7], and "5"
                            // gives BitOffset 5.
                            XmlAttribute bitOffset = node.Attributes["BitOffset"];
                            if (bitOffset != null)
                            {
                                if (bitOffset.Value.Contains(':'))
                                {
                                    string[] _BitOffset_Arr = bitOffset.Value.Split(':');
                                    int[] _Inner_BitOffset_Arr = new int[_BitOffset_Arr.Length];
                                    for (int i=0; i< _Inner_BitOffset_Arr.Length; i++)
                                    {
                                        _Inner_BitOffset_Arr[i] = Convert.ToInt32(_BitOffset_Arr[i], 10);
                                    }
                                    newdata_tmp.BitOffsetList = _Inner_BitOffset_Arr;
                                }
                                else
                                {
                                    newdata_tmp.BitOffset = Convert.ToInt32(bitOffset.Value, 10);
                                }
                            }

                            // IsVariableSize is read before Length on purpose, because the
                            // MaxLength calculation below depends on it; "true:false" gives
                            // IsVariableSizeList [true, false].
                            XmlAttribute variSize = node.Attributes["IsVariableSize"];
                            if (variSize != null)
                            {
                                if (variSize.Value.Contains(":"))
                                {
                                    string[] _VariSize_Arr = variSize.Value.Split(':');
                                    bool[] _Inner_VariSize_Arr = new bool[_VariSize_Arr.Length];
                                    for (int i = 0; i < _Inner_VariSize_Arr.Length; i++)
                                    {
                                        _Inner_VariSize_Arr[i] = Convert.ToBoolean(_VariSize_Arr[i]);
                                    }
                                    newdata_tmp.IsVariableSizeList = _Inner_VariSize_Arr;
                                }
                                else
                                {
                                    newdata_tmp.IsVariableSize = Convert.ToBoolean(variSize.Value);
                                }
                            }

                            XmlAttribute length = node.Attributes["Length"];
                            if (length != null)
                            {
                                if (length.Value.Contains(':'))
                                {
                                    string[] _Length_Arr = length.Value.Split(':');
                                    int[] _Inner_Length_Arr = new int[_Length_Arr.Length];
                                    int[] _Inner_MaxLength_Arr = new int[_Inner_Length_Arr.Length];
                                    for (int i = 0; i < _Inner_Length_Arr.Length; i++)
                                    {
                                        _Inner_Length_Arr[i] = Convert.ToInt32(_Length_Arr[i], 10);
                                        // For a list-form Length, each entry looks up
                                        // IsVariableSizeList[i], so a list-form IsVariableSize
                                        // with at least as many entries is needed. The one
                                        // exception is ReadOnly mode, where && stops before the
                                        // lookup.
                                        if (newdata_tmp.AccessMode != SelriLio.AccessMode.ReadOnly && newdata_tmp.IsVariableSizeList[i])
                                        {
                                            _Inner_MaxLength_Arr[i] = 0;
                                        }
                                        else
                                        {
                                            // For example, Length "4:8" on a ReadOnly entry gives
                                            // LengthList [4, 8] and MaxLengthList [8, 16]; a
                                            // writable entry marked variable-size gets 0 at that
                                            // position.
                                            _Inner_MaxLength_Arr[i] = _Inner_Length_Arr[i] * 2;
                                        }
                                    }
                                    newdata_tmp.LengthList = _Inner_Length_Arr;
                                    newdata_tmp.MaxLengthList = _Inner_MaxLength_Arr;
                                }
                                else
                                {
                                    newdata_tmp.Length = Convert.ToInt32(length.Value, 10);
                                    // For example, Length 10 with ReadOnly gives MaxLength 20,
                                    // while ReadWrite with IsVariableSize true gives MaxLength 0.
                                    if (newdata_tmp.AccessMode != SelriLio.AccessMode.ReadOnly && newdata_tmp.IsVariableSize)
                                    {
                                        newdata_tmp.MaxLength = 0;
                                    }
                                    else
                                    {
                                        newdata_tmp.MaxLength = newdata_tmp.Length * 2;
                                    }
                                }
                            }

                            XmlAttribute totalOffset = node.Attributes["TotalOffset"];
                            if (totalOffset != null)
                            {
                                // TotalOffset and TotalSize are single decimal integers; no colon
                                // form is handled for them.
                                newdata_tmp.TotalOffset = Convert.ToInt32(totalOffset.Value, 10);
                            }

                            XmlAttribute totalSize = node.Attributes["TotalSize"];
                            if (totalSize != null)
                            {
                                newdata_tmp.TotalSize = Convert.ToInt32(totalSize.Value, 10);
                            }

                            //Data Type Settings
                            if (node.Attributes["DataType"] != null)
                            {
                                // Only the presence of a DataType attribute is checked, not its
                                // value. The entry becomes ADD, and any Enum attribute on the same
                                // node is ignored.
                                newdata_tmp.DataType = SelriLio.DataType.ADD;
                            }
                            else
                            {
                                XmlAttribute enumStr = node.Attributes["Enum"];
                                if (enumStr != null)
                                {
                                    newdata_tmp.DataType = SelriLio.DataType.Enum;
                                    // EnumName keeps the attribute text exactly as written.
                                    newdata_tmp.EnumName = enumStr.Value;
                                }
                                else//Data Type (else where: No Settings, Default
                                {
                                    // With neither DataType nor Enum, the entry is plain Data with
                                    // an empty EnumName.
                                    newdata_tmp.DataType = SelriLio.DataType.Data;
                                    newdata_tmp.EnumName = string.Empty;
                                }
                            }

                            // IOData 객체 추가
                            Main.ViewModel.IODatas.Add(newdata_tmp);
                        } 
                    }
                }
            }
            catch (Exception)
            {
                // The rethrow keeps the original exception and stack, and XML_PARSE reports it.
                throw;
            }
        }
        /// <summary>
        /// Builds a three-level map: enum name, then an integer Value key, then an integer Content
        /// key mapping to text. For example, an entry with Name "Mode" holding a child with Value
        /// "1", which holds a child with Content "0" and Value "Off", yields ["Mode"][1][0] ==
        /// "Off".
        /// </summary>
        private void EnumListParse() //EnumList 파싱
        {
            try
            {
                XmlNode EnumNode = Document.SelectSingleNode("Configuration/EnumList");
                // Without an EnumList node, EnumDictionary keeps whatever it held before.
                if (EnumNode != null)
                {
                    // Built locally and assigned only at the end, so a failure while parsing
                    // leaves the previous EnumDictionary untouched.
                    Dictionary<string, Dictionary<int, Dictionary<int, string>>> _UserDefine_Enum = new Dictionary<string, Dictionary<int, Dictionary<int, string>>>();

                    foreach (XmlNode node in EnumNode.ChildNodes)
                    {     
                        if (node.NodeType == XmlNodeType.Comment) continue;
                        // Enum Name
                        string _Enum_Name = string.Empty;
                        // A missing Name gives an empty-string key. Two entries with the same
                        // name, including two unnamed ones, make the Add at the end of the loop
                        // throw.
                        XmlAttribute enumName = node.Attributes["Name"];
                        if (enumName != null) 
                        {                          
                            _Enum_Name = enumName.Value;
                        }
                        
                        // Enum Values (child Nodes)
                        int _Enum_Key = 0;
                        // _Enum_Key is declared outside the child loop, so a child without a Value
                        // attribute reuses the previous child's key (0 for the first child). That
                        // repeated key then makes the Add below throw.
                        Dictionary<int, Dictionary<int, string>> _Enum_Child_Dictionary = new Dictionary<int, Dictionary<int, string>>();
                        foreach (XmlNode child in node.ChildNodes)
                        {                            
                            if (child.NodeType == XmlNodeType.Comment) continue;
                            XmlAttribute child_Node_Value = child.Attributes["Value"];
                            if (child_Node_Value != null)
                            {
                                _Enum_Key = Convert.ToInt32(child_Node_Value.Value, 10);
                            }
                            Dictionary<int, string> _Inner_Child = new Dictionary<int, string>();
                            foreach (XmlNode sub_Child in child.ChildNodes)
                            {
                                if (sub_Child.NodeType == XmlNodeType.Comment) continue;
                                // The key resets to 0 for each sub-child, so a missing Content
                                // means key 0. Two such sub-children under one value collide on
                                // Add.
                                int _child_Key = 0;
                                string _child_Value = string.Empty;

                                XmlAttribute innerChild_Node_Content = sub_Child.Attributes["Content"];
                                if (innerChild_Node_Content != null)
                                {
                                    _child_Key = Convert.ToInt32(innerChild_Node_Content.Value, 10);
                                }

                                XmlAttribute innerChild_Node_Value = sub_Child.Attributes["Value"];
                                if (innerChild_Node_Value != null)
                                {
                                    _child_Value = innerChild_Node_Value.Value;
                                }

                                // Dictionary.Add throws ArgumentException on a duplicate Content
                                // key within the same value.
                                _Inner_Child.Add(_child_Key, _child_Value);
                            }
                            _Enum_Child_Dictionary.Add(_Enum_Key, _Inner_Child);
                        }
                        _UserDefine_Enum.Add(_Enum_Name, _Enum_Child_Dictionary);
                    }
                    // Enum 딕셔너리 설정
                    Main.ViewModel.EnumDictionary = _UserDefine_Enum;
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
        //XML파일의 경로 찾는 메소드
        private string FindFile(string[] ModuleInfos)
        {
            try
            {
                // If this folder does not exist, GetFiles throws DirectoryNotFoundException, which
                // propagates to XML_PARSE.
                string _XML_Search_Dir = AppDomain.CurrentDomain.BaseDirectory + "\\resource\\XML\\MODULE";
                string _FileName = string.Empty;
                DirectoryInfo _XML_Search_DIrectoryInfo = new DirectoryInfo(_XML_Search_Dir);

                // 모듈 XML 파일 탐색
                foreach (FileInfo _Config_FileInfo in _XML_Search_DIrectoryInfo.GetFiles())
                {
                    string _Module_Name = string.Empty;
                    // A description starting with "G" matches on the text after a dash. Any other
                    // description matches on the file name without its first character:
                    // "X-ABC.xml" gives "ABC" in the first case, and "XABC.xml" gives "ABC" in the
                    // second.
                    if (ModuleInfos[1].Substring(0, 1).Equals("G"))
                    {
                        // '-' 뒤의 이름 (확장자 제외), '-' 없는 파일은 건너뜀
                        string[] _Name_Parts = _Config_FileInfo.Name.Split('-');
                        if (_Name_Parts.Length < 2) continue;
                        // Only the text between the first and second dash is used, cut at its
                        // first dot, so "A-B-C.xml" yields "B".
                        _Module_Name = _Name_Parts[1].Split('.')[0];
                    }
                    else
                    {
                        // 첫 글자를 제외한 이름 (확장자 제외)
                        string _Base_Name = _Config_FileInfo.Name.Split('.')[0];
                        // Split('.')[0] stops at the first dot, so "M1234.v2.xml" yields "1234".
                        _Module_Name = _Base_Name.Substring(1, _Base_Name.Length - 1);
                    }

                    // Ordinal, case-sensitive comparison. The first matching file wins, and
                    // GetFiles does not guarantee any order among files.
                    if (_Module_Name.Equals(ModuleInfos[0]))
                    {
                        _FileName = _Config_FileInfo.FullName;
                        break;
                    }
                }
                if (_FileName == string.Empty)
                {
                    // No match, including an empty folder, ends here; XML_PARSE shows this
                    // message.
                    throw new Exception("Not exist matched module");
                }
                return _FileName;
            }
            catch (Exception)
            {
                throw;
            }
        }
        #endregion
    }
}
