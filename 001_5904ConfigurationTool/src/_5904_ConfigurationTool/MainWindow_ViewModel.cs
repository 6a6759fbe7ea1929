/*
 * Holds the state the main window binds to and the parts its jobs run through: the XML parser, the
 * control engine, the action queue of the worker thread, the parsed rows and enum sets, and the
 * error list. The window has no controls for the link type, slot, channel or conversion method, so
 * InitializeViewModel sets them: TCP, slot 1, channel 0, LOW. It also subscribes the window's
 * LogEvent, so every error the window reports lands in the error list, which is then shown.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using SelriLio;

namespace _5904_ConfigurationTool
{
    /// <summary>
    /// The backing fields below are read and written only through their notifying properties,
    /// except in InitializeViewModel, which sets four of them directly.
    /// </summary>
    public class MainWindow_ViewModel : ViewModel
    {
        private string currentIP;
        private string representationContent;
        private bool isButtonEnabled;
        private int inspectViewRowspan;
        private Visibility errorViewVisible;
        private double infoWidth;
        private double nameWidth;
        private double itemWidth;
        private double valueWidth;
        private double messageWidth;
        private double timeWidth;

        /// <summary>
        /// Main is kept here because InitializeViewModel needs it for the parser, the engine and
        /// the LogEvent subscription.
        /// </summary>
        public MainWindow_ViewModel(MainWindow mainWnd) : base(mainWnd)
        {
            this.Main = mainWnd;
        }

        /// <summary>
        /// Main is set by the constructor; XML, ENGINE and EventMsg stay null until
        /// InitializeViewModel creates them.
        /// </summary>
        public MainWindow Main { get; set; }
        public XmlParser XML { get; set; }
        public ControlEngine ENGINE { get; set; }
        public EventMessage EventMsg { get; set; }

        /// <summary>
        /// ChannelValue and MethodValue are never assigned here: they hold their defaults, 0 and
        /// LOW, and LOW only because it is the enum's 0.
        /// </summary>
        public CommType CommType { get; set; }
        public string CurrentPort { get; set; }
        public short CurrentSlotPos { get; set; }
        public int ChannelValue { get; set; }
        public ConversionMethod MethodValue { get; set; }
        public bool IsConnected { get; set; }

        /// <summary>
        /// These plain properties raise no change notification when set.
        /// </summary>
        public string Name { get; set; }
        public string Description { get; set; }
        public int SettingLength { get; set; }
        public ObservableCollection<IOData> IODatas { get; set; }
        /// <summary>
        /// EnumDictionary is not created here and stays null until assigned; its innermost
        /// Dictionary&lt;int, string&gt; has the same type as IOData.EntryList.
        /// </summary>
        public Dictionary<string, Dictionary<int, Dictionary<int, string>>> EnumDictionary { get; set; }
        public string EnumGroup { get; set; }
        public IOData SelectedIOData { get; set; }
        /// <summary>
        /// WriteMethodVisible starts as a zero GridLength.
        /// </summary>
        public GridLength WriteMethodVisible { get; set; }
        public ObservableCollection<LogInformation> LogItemList { get; set; }

        public string CurrentIP
        {
            get { return currentIP; }
            set { currentIP = value; NotifyPropertyChanged("CurrentIP"); }
        }

        public string RepresentationContent
        {
            get { return representationContent; }
            set { representationContent = value; NotifyPropertyChanged("RepresentationContent"); }
        }

        public bool IsButtonEnabled
        {
            get { return isButtonEnabled; }
            set { isButtonEnabled = value; NotifyPropertyChanged("IsButtonEnabled"); }
        }

        /// <summary>
        /// InspectViewRowspan is 2 while the error list is collapsed and becomes 1 once
        /// Main_LogEvent shows the list.
        /// </summary>
        public int InspectViewRowspan
        {
            get { return inspectViewRowspan; }
            set { inspectViewRowspan = value; NotifyPropertyChanged("InspectViewRowspan"); }
        }

        public Visibility ErrorViewVisible
        {
            get { return errorViewVisible; }
            set { errorViewVisible = value; NotifyPropertyChanged("ErrorViewVisible"); }
        }

        /// <summary>
        /// None of the six widths is set in this class, so each starts at 0.0.
        /// </summary>
        public double InfoWidth
        {
            get { return infoWidth; }
            set { infoWidth = value; NotifyPropertyChanged("InfoWidth"); }
        }

        public double NameWidth
        {
            get { return nameWidth; }
            set { nameWidth = value; NotifyPropertyChanged("NameWidth"); }
        }

        public double ItemWidth
        {
            get { return itemWidth; }
            set { itemWidth = value; NotifyPropertyChanged("ItemWidth"); }
        }

        public double ValueWidth
        {
            get { return valueWidth; }
            set { valueWidth = value; NotifyPropertyChanged("ValueWidth"); }
        }

        public double MessageWidth
        {
            get { return messageWidth; }
            set { messageWidth = value; NotifyPropertyChanged("MessageWidth"); }
        }

        public double TimeWidth
        {
            get { return timeWidth; }
            set { timeWidth = value; NotifyPropertyChanged("TimeWidth"); }
        }

        public override void InitializeViewModel()
        {
            XML = new XmlParser(Main);
            ENGINE = new ControlEngine(Main);
            EventMsg = new EventMessage();
            IODatas = new ObservableCollection<IOData>();
            LogItemList = new ObservableCollection<LogInformation>();
            CommType = CommType.TCP;
            CurrentPort = string.Empty;
            CurrentSlotPos = 1;
            // The backing fields are set directly, so no PropertyChanged is raised for these start
            // values.
            currentIP = string.Empty;
            // Representation.HEX.ToString() gives the member name, so the text starts as "HEX".
            representationContent = Representation.HEX.ToString();
            inspectViewRowspan = 2;
            errorViewVisible = Visibility.Collapsed;
            WriteMethodVisible = new GridLength(0);

            // Each LogEvent raised after this adds exactly one entry; errors raised before
            // InitializeViewModel runs are not listed.
            Main.LogEvent += Main_LogEvent;
        }

        /// <summary>
        /// LogEvent is raised from the worker thread too, so the list is changed on the window's
        /// thread.
        /// </summary>
        private void Main_LogEvent(object sender, LogExecuteEventArgs e)
        {
            // BeginInvoke queues the work and returns at once, so the raising thread does not
            // wait; entries appear in the order their calls were queued.
            Main.Dispatcher.BeginInvoke(new Action(() =>
            {
                var log = new LogInformation { Message = e.Message, StackTrace = e.Trace, Time = e.Time };
                LogItemList.Add(log);
                // Set through the properties, unlike in InitializeViewModel, so the notifications
                // fire that show the list and cut the inspect view to one row; later errors set
                // the same values again.
                ErrorViewVisible = Visibility.Visible;
                InspectViewRowspan = 1;
                // The window is called only after the entry is already in LogItemList.
                Main.LogView_ScrollEvent(log, e);
            }));
        }
    }
}
