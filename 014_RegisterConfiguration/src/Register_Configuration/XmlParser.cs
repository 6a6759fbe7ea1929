/*
 * Loads the module description XML for the selected model and copies its contents into the main
 * window's view model. XML_PARSE first asks FindFile to locate the matching file in the resource
 * folder. It then reads the module name and description, the IOData positions and size, the shared
 * attribute defaults through AttributeInfoParse, and finally one IOData for each non-comment child
 * entry. Errors from any step travel up to XML_PARSE, which reports them in a message box and
 * returns false.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Windows;
using System.Xml;
using SelriLio;

namespace Register_Configuration
{
    public class XmlParser
    {
        public XmlParser(MainWindow mainWnd)
        {
            Main = mainWnd;
            DOC = new XmlDocument();
        }

        public MainWindow Main { get; set; }
        public XmlDocument DOC { get; set; }

        /// <summary>
        /// Returns true once the file is read. View-model fields are written as they are parsed, so
        /// a failure part-way through leaves the earlier ones already set. ModelInfos[0] is the
        /// model name to match, and ModelInfos[1] selects the file-name pattern used in FindFile.
        /// </summary>
        public bool XML_PARSE(string[] ModelInfos)
        {
            try
            {
                string fullpath = FindFile(ModelInfos);

                DOC.Load(fullpath);

                // Name and Description are required; a missing attribute throws and ends the parse
                // with false.
                Main.ViewModel.Name = DOC.SelectSingleNode("Module").Attributes["Name"].Value;
                Main.ViewModel.Description = DOC.SelectSingleNode("Module").Attributes["Description"].Value;

                XmlNode IODataNode = DOC.SelectSingleNode("Module/IOData");

                // Without an IOData element, only the name and description are set and the entry
                // list is left unchanged.
                if (IODataNode != null)
                {
                    var attrSel = IODataNode.Attributes["InputPos"];
                    if (attrSel != null)
                        Main.ViewModel.InputPos = Convert.ToInt32(attrSel.Value);

                    attrSel = IODataNode.Attributes["OutputPos"];
                    if (attrSel != null)
                        Main.ViewModel.OutputPos = Convert.ToInt32(attrSel.Value);

                    attrSel = IODataNode.Attributes["Size"];
                    if (attrSel != null)
                        Main.ViewModel.Size = Convert.ToInt32(attrSel.Value);

                    Main.ViewModel.AttributeInfo = AttributeInfoParse(IODataNode);

                    ObservableCollection<IOData> IODatas = new ObservableCollection<IOData>();

                    foreach(XmlNode tNode in IODataNode.ChildNodes)
                    {
                        // Comment nodes are skipped; every other child must carry all the
                        // attributes read below, or the whole parse fails.
                        if (tNode.NodeType != XmlNodeType.Comment)
                        {
                            IOData data = new IOData();
                            // Needed before filling the entry, because the constructor leaves
                            // EntryList null.
                            data.InitializeViewModel();
                            
                            data.Name = tNode.Attributes["Name"].Value;                            
                            data.Attribute = Convert.ToInt32(tNode.Attributes["Attribute"].Value);
                            data.InitValue = tNode.Attributes["InitValue"].Value;
                            data.ByteOffset = Convert.ToInt32(tNode.Attributes["ByteOffset"].Value);
                            data.BitOffset = Convert.ToInt32(tNode.Attributes["BitOffset"].Value);
                            data.Length = Convert.ToInt32(tNode.Attributes["Length"].Value);

                            // Representation is optional; when it is absent, the entry keeps PURE
                            // from InitializeViewModel.
                            if (tNode.Attributes["Representation"] != null)
                            {
                                SelriLio.Representation representation = SelriLio.Representation.HEX;
                                Enum.TryParse<SelriLio.Representation>(tNode.Attributes["Representation"].Value, out representation);
                                data.Representation = representation;
                               
                            }                          
                            
                            // The DataType and ValueType attributes are required here, unlike at
                            // the IOData level.
                            SelriLio.DataType dataType = SelriLio.DataType.Enum;
                            Enum.TryParse<SelriLio.DataType>(tNode.Attributes["DataType"].Value, out dataType);
                            data.DataType = dataType;
                            
                            SelriLio.ValueType valueType = SelriLio.ValueType.Byte;
                            Enum.TryParse<SelriLio.ValueType>(tNode.Attributes["ValueType"].Value, out valueType);
                            data.ValueType = valueType;
                            
                            
                            // An enumerated entry needs an EnumEntry child whose own children each
                            // give a numeric Value and a Text. A repeated Value makes
                            // Dictionary.Add throw, which aborts the parse.
                            if (data.DataType == DataType.Enum)
                            {
                                data.EntryList.Clear();                                
                                foreach (XmlNode eNode in tNode.SelectSingleNode("EnumEntry").ChildNodes)
                                {
                                    int enumKey = Convert.ToInt32(eNode.Attributes["Value"].Value);
                                    string enumVal = eNode.Attributes["Text"].Value;
                                    data.EntryList.Add(enumKey, enumVal);
                                }                                                                                               
                            }
                            IODatas.Add(data);
                        }
                    }
                    // The collection is built in full and assigned once, replacing any earlier
                    // list.
                    Main.ViewModel.IODatas = IODatas;
                }
                return true;
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Returns the full path of the first file in resource\XML\MODULE, under the application
        /// base folder, whose derived name equals ModuleInfos[0]. When ModuleInfos[1] starts with
        /// "G", the name is the text between the first '-' and the next '.', so "A-1234.xml" gives
        /// "1234". Otherwise it is the part before the first '.' without its first character, so
        /// "M1234.xml" also gives "1234". Throws when nothing matches.
        /// </summary>
        private string FindFile(string[] ModuleInfos)
        {
            try
            {
                string strModulePath = AppDomain.CurrentDomain.BaseDirectory + "\\resource\\XML\\MODULE";
                string fullpath = string.Empty;
                DirectoryInfo direct = new DirectoryInfo(strModulePath);
                foreach (FileInfo file in direct.GetFiles())
                {
                    string name = string.Empty; 
                    if(ModuleInfos[1].Substring(0,1).Equals("G"))
                    {
                        // A file whose name has no '-' is skipped.
                        string[] parts = file.Name.Split('-');
                        if (parts.Length < 2)
                            continue;
                        name = parts[1].Split('.')[0];
                    }
                    else
                    {
                        name = file.Name.Split('.')[0].Substring(1, file.Name.Split('.')[0].Length - 1);
                    }

                    if (name.Equals(ModuleInfos[0]))
                    {
                        fullpath = file.FullName;
                        break;
                    }
                }

                if (fullpath == string.Empty)
                {
                    throw new Exception("Not exist matched module");
                }

                return fullpath;
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Reads the optional default type, offsets, length and count from the IOData element
        /// itself. A missing attribute leaves that field of the new AttributeInformation untouched,
        /// while an unparsable number throws up to XML_PARSE.
        /// </summary>
        private AttributeInformation AttributeInfoParse(XmlNode IODataNode)
        {
            try
            {
                AttributeInformation info = new AttributeInformation();
                XmlAttribute attr = IODataNode.Attributes["ValueType"];
                if (attr != null)
                {
                    SelriLio.ValueType valueType = SelriLio.ValueType.Byte;
                    Enum.TryParse<SelriLio.ValueType>(attr.Value, out valueType);
                    info.ValueType = valueType;
                }
                    

                attr = IODataNode.Attributes["DataType"];
                if (attr != null)
                {
                    DataType dataType = DataType.Enum;
                    Enum.TryParse<DataType>(attr.Value, out dataType);
                    info.DataType = dataType;                    
                }
                    

                attr = IODataNode.Attributes["ByteOffset"];
                if (attr != null)
                    info.ByteOffset = Convert.ToInt32(attr.Value);

                attr = IODataNode.Attributes["BitOffset"];
                if (attr != null)
                    info.BitOffset = Convert.ToInt32(attr.Value);

                attr = IODataNode.Attributes["Length"];
                if(attr != null)
                    info.Length = Convert.ToInt32(attr.Value);

                attr = IODataNode.Attributes["Count"];
                if (attr != null)
                    info.Count = Convert.ToInt32(attr.Value);

                return info;
            }
            catch (System.Exception)
            {
                throw;
            }
        }
    }
}
