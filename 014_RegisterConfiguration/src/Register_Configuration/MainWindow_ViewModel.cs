/*
 * Holds the state the main window binds to: connection settings, control visibility and
 * enablement, column widths, the module name and description, and the module layout that
 * MainWindow uses to build and decode frames. Every setter raises a change notification, and
 * several drive other properties. IsModeChange chooses TCP or RS232 and swaps the port and IP
 * controls, IsConnected swaps the button caption and locks the connection controls, and PortIndex
 * copies the chosen port name into CurrentPort. InitializeViewModel has to run before the object
 * becomes the DataContext.
 */
using System;
using System.Collections.ObjectModel;
using System.IO.Ports;
using System.Windows;
using SelriLio;

namespace Register_Configuration
{
    public class MainWindow_ViewModel : ViewModel
    {
        #region 속성

        public MainWindow Main { get; set; }

        private string name;
        public string Name
        {
            get
            {
                return this.name;
            }
            set
            {
                this.name = value;

                this.NotifyPropertyChanged("Name");
            }
        }
        private string description;  // 모듈 설명
        public string Description
        {
            get { return this.description; }
            set { this.description = value;
                this.NotifyPropertyChanged("Description");
            }
        }

        /// <summary>
        /// Bound to the height of the info row; MainWindow sets 0 to hide it and 30 to show it.
        /// </summary>
        private double infoWidth;

        public double InfoWidth
        {
            get
            {
                return infoWidth;
            }
            set
            {
                infoWidth = value;

                this.NotifyPropertyChanged("InfoWidth");
            }
        }

        /// <summary>
        /// Read by FNIO_START to choose serial or TCP opening, and by Timer_Tick to poll only TCP
        /// links.
        /// </summary>
        private CommType commType;
        private ObservableCollection<string> portList;
        private int portIndex;
        private string currentPort;
        private string currentIP;
        private short currentSlotPos;
        private Visibility tcpVisible;
        private Visibility rs232Visible;
        private bool isModeChangeEnabled;
        private bool isModeChanged;
        private bool isConnected;
        private string buttonContent;
        private double nameWidth;
        private double itemWidth;
        private double valueWidth;
        private XmlParser xml;
        /// <summary>
        /// InputPos is the offset of this module's bytes in the input slot data, and Size the byte
        /// length of every frame built and decoded; OutputPos is where a frame is placed in the output
        /// slot data.
        /// </summary>
        private int inputPose;
        private int outputPos;
        private int size;
        /// <summary>
        /// Supplies Count, the number of attributes looped over, and the ByteOffset, BitOffset and
        /// Length of the attribute index field in the frame.
        /// </summary>
        private AttributeInformation atttributeInfo;
        /// <summary>
        /// Entries shown in the list; those with a negative Attribute are channel settings sent
        /// with every request, the rest belong to one attribute index.
        /// </summary>
        private ObservableCollection<IOData> ioDatas;

        public CommType CommType
        {
            get { return this.commType; }
            set
            {
                this.commType = value;
                this.NotifyPropertyChanged("CommType");
            }
        }

        public ObservableCollection<string> PortList
        {
            get { return this.portList; }
            set
            {
                this.portList = value;
                this.NotifyPropertyChanged("PortList");
            }
        }

        public int PortIndex
        {
            get { return this.portIndex; }
            set
            {
                this.portIndex = value;
                // An index outside PortList throws from the collection indexer before any
                // notification is raised.
                this.CurrentPort = this.PortList[value];
                this.NotifyPropertyChanged("PortIndex");
            }
        }

        public string CurrentPort
        {
            get { return this.currentPort; }
            set
            {
                this.currentPort = value;
                this.NotifyPropertyChanged("CurrentPort");
            }
        }

        public string CurrentIP
        {
            get { return this.currentIP; }
            set
            {
                this.currentIP = value;
                this.NotifyPropertyChanged("CurrentIP");
            }
        }

        public short CurrentSlotPos
        {
            get { return this.currentSlotPos; }
            set
            {
                this.currentSlotPos = value;
                this.NotifyPropertyChanged("CurrentSlotPos");
            }
        }

        public Visibility TCPVisible
        {
            get { return this.tcpVisible; }
            set
            {
                this.tcpVisible = value;
                this.NotifyPropertyChanged("TCPVisible");
            }
        }

        public Visibility RS232Visible
        {
            get { return this.rs232Visible; }
            set
            {
                this.rs232Visible = value;
                this.NotifyPropertyChanged("RS232Visible");
            }
        }

        public bool IsModeChangeEnabled
        {
            get { return isModeChangeEnabled; }
            set
            {
                this.isModeChangeEnabled = value;
                this.NotifyPropertyChanged("IsModeChangeEnabled");

            }
        }

        public bool IsModeChange
        {
            get { return this.isModeChanged; }
            set
            {
                // The TCP check box drives CommType through this setter: true means TCP with the
                // IP box shown, false RS232 with the port list shown.
                if (value == true)
                {
                    this.TCPVisible = Visibility.Visible;
                    this.RS232Visible = Visibility.Collapsed;
                    this.CommType = CommType.TCP;
                }
                else
                {
                    this.TCPVisible = Visibility.Collapsed;
                    this.RS232Visible = Visibility.Visible;
                    this.CommType = CommType.RS232;
                }
                this.isModeChanged = value;
                this.NotifyPropertyChanged("IsModeChange");
            }
        }

        public bool IsConnected
        {
            get { return this.isConnected; }
            set
            {
                // While connected, IsModeChangeEnabled is false, which disables the TCP box, port
                // list, IP box and slot box bound to it.
                if (value == true)
                {
                    this.ButtonContent = "해제";
                    IsModeChangeEnabled = false;
                }
                else
                {
                    this.ButtonContent = "연결";
                    IsModeChangeEnabled = true;
                }
                this.isConnected = value;
                this.NotifyPropertyChanged("IsConnected");
            }
        }

        public string ButtonContent
        {
            get { return buttonContent; }
            set
            {
                this.buttonContent = value;
                this.NotifyPropertyChanged("ButtonContent");
            }
        }

        public double NameWidth
        {
            get { return nameWidth; }
            set
            {
                this.nameWidth = value;
                this.NotifyPropertyChanged("NameWidth");
            }
        }
        public double ItemWidth
        {
            get { return itemWidth; }
            set
            {
                this.itemWidth = value;
                this.NotifyPropertyChanged("ItemWidth");
            }
        }
        public double ValueWidth
        {
            get { return valueWidth; }
            set
            {
                this.valueWidth = value;
                this.NotifyPropertyChanged("ValueWidth");
            }
        }

        public XmlParser XML
        {
            get { return xml; }
            set { xml = value; }
        }

        public int InputPos
        {
            get { return inputPose; }
            set
            {
                this.inputPose = value;
                this.NotifyPropertyChanged("InputPos");
            }
        }

        public int OutputPos
        {
            get { return outputPos; }
            set
            {
                this.outputPos = value;
                this.NotifyPropertyChanged("OutputPos");
            }
        }

        
        public int Size
        {
            get { return this.size; }
            set
            {
                this.size = value;
                this.NotifyPropertyChanged("Size");
            }
        }
        
        public AttributeInformation AttributeInfo
        {
            get { return this.atttributeInfo; }
            set
            {
                this.atttributeInfo = value;
                this.NotifyPropertyChanged("AttributeInfo");
            }
        }

        public ObservableCollection<IOData> IODatas
        {
            get { return ioDatas; }
            set
            {
                this.ioDatas = value;
                this.NotifyPropertyChanged("IODatas");
            }
        }
        #endregion

        #region 생성자
        public MainWindow_ViewModel(MainWindow mainWnd) : base(mainWnd)
        {
            this.Main = mainWnd;
        }
        #endregion

        #region 함수
        /// <summary>
        /// Backing fields are assigned directly, so no notifications fire during setup; only
        /// InputPos and PortList, set through their properties, notify.
        /// </summary>
        public override void InitializeViewModel()
        {
            this.name = string.Empty;
            this.description = string.Empty;
            this.commType = CommType.RS232;
            this.portList = new ObservableCollection<string>();
            this.portIndex = 0;
            this.currentPort = string.Empty;
            this.currentIP = string.Empty;
            this.currentSlotPos = 0;
            this.tcpVisible = Visibility.Collapsed;
            this.rs232Visible = Visibility.Visible;
            this.isModeChangeEnabled = true;
            this.isModeChanged = false;
            this.isConnected = false;
            this.buttonContent = "연결";
            // The parser receives the window; MainWindow calls its XML_PARSE with the module ID
            // and description after connecting.
            this.xml = new XmlParser(Main);
            this.InputPos = 0;
            this.outputPos = 0;
            this.size = 0;
            this.atttributeInfo = new AttributeInformation();
            this.ioDatas = new ObservableCollection<IOData>();
            this.infoWidth = 0;

            AllocPortList();
        }
        /// <summary>
        /// Fills PortList with the serial port names present when the view model is initialised;
        /// nothing here refreshes the list later.
        /// </summary>
        private void AllocPortList()
        {
            try
            {
                var list = new ObservableCollection<string>();
                var ports = SerialPort.GetPortNames();
                foreach (var port in ports)
                {
                    list.Add(port);
                }
                PortList = list;
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message);
            }
        }
        #endregion
    }
}
