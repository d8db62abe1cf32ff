/*
 * Backs the wizard page where the connection to the controller is entered, either as a network
 * address or as a serial port with a bit rate. Update reloads the connection type from the base
 * page. It then sets a default address, subtitle and help page by Model, and picks the page that
 * follows from the scenario. The view binds to the address, port, rate and radio properties, and
 * ChooseConnectionCommand moves the stored type between Ftp and Rs232. AskForSave checks that the
 * fields needed for that type are filled, copies them into the shared _connectionDetails and
 * passes them on through SetParameters.
 */
using System;
using System.Globalization;
using System.IO.Ports;
using System.Windows;
using System.Windows.Input;
using DalnoVel.Commands;
using static DalnoVel.Commands.Globals;
using DalnoVel.Properties;
using DalnoVel.UIControls;
using DalnoVel.Utils;
using DalnoVel.ViewModels.Pages.Base;
using ConnectionType = DalnoVelWrapper.ConnectionType;

namespace DalnoVel.ViewModels.Pages
{
    internal class XmViewModelConnTypePage : XmViewModelPageBase
    {
        /// <summary>
        /// Holds the address shown for network links; Update overwrites its text every time the
        /// page is shown.
        /// </summary>
        private IpAddressViewModel _ipAddressViewModel;
        private string _comPort;
        private string _bps;
        private Visibility _showPort;
        /// <summary>
        /// Working connection type. It is reloaded from GetConnectionType on every Update, so a
        /// change made by OnChooseConnection lasts only until the page is shown again. AskForSave
        /// uses it to choose what to check and what to store.
        /// </summary>
        private ConnectionType _conType;
        /// <summary>
        /// Filled once in the constructor from the serial ports present at that moment, so ports
        /// added later do not appear.
        /// </summary>
        public string[] ComPortList { get; set; }
       public IpAddressViewModel IpAddressViewModelInstance { get
            {
                return _ipAddressViewModel;
            }
            set
            {
                // A value with blank AddressText is dropped and the old instance is kept, yet the
                // change is still announced, so the view reads the kept instance back.
                if (!string.IsNullOrEmpty(value.AddressText) && !string.IsNullOrWhiteSpace(value.AddressText))
                {
                    _ipAddressViewModel = value;
                }
                OnPropertyChanged("IpAddressViewModelInstance");
            }
        }

        public string ComPort
        {
            get
            {
                return _comPort;
            }
            set
            {
                // Blank input keeps the previous port, so AskForSave sees an empty port only if
                // none was ever set.
                if (!string.IsNullOrEmpty(value) && !string.IsNullOrWhiteSpace(value))
                {
                    _comPort = value;
                }
            }
        }

        public string BitPerSec
        {
            get
            {
                return _bps;
            }
            set
            {
                // Same rule as ComPort: blank input keeps the last rate. The rate starts as null
                // and becomes 9600 in Update for the two B3C/FB2 models.
                if (!string.IsNullOrEmpty(value) && !string.IsNullOrWhiteSpace(value))
                {
                    _bps = value;
                }
            }
        }

        public Visibility ShowPort
        {
            get
            {
                // The getter recomputes from Model on every read, so the port fields show only for
                // BS_B3C_FB2 and DEA_B3C_FB2.
                _showPort = Commands.Globals.ControllerModel.BS_B3C_FB2 == Model || Commands.Globals.ControllerModel.DEA_B3C_FB2 == Model
                    ? Visibility.Visible
                    : Visibility.Collapsed;
                return _showPort;
            }
            set
            {
                _showPort = value;
                OnPropertyChanged("ShowPort");
            }
        }

        public bool RButton1 { get; set; }

        public bool RButton2 { get; set; }

        public ICommand ChooseConnectionCommand
        {
            // A new command object is made on each read, and it calls OnChooseConnection with the
            // view's parameter.
            get { return new XmRelayCommand(OnChooseConnection); }
        }

        /// <summary>
        /// The parameter is unused. RButton1 turns Rs232 into Ftp, and the TCP/IP and Zeiss links
        /// stay as they are. RButton2 turns Ftp or TCP/IP into Rs232. With neither set, nothing changes.
        /// </summary>
        private void OnChooseConnection(object num)
        {
            if (RButton1)
            {
                if (_conType == ConnectionType.Rs232)
                {
                    _conType = ConnectionType.Ftp;
                }
            }
            else if (RButton2)
            {
                if (_conType == ConnectionType.Ftp || _conType == ConnectionType.EConnectionTypeTCPIP_DC)
                {
                    _conType = ConnectionType.Rs232;
                }
            }
        }

        public XmViewModelConnTypePage()
        {
            Progress = 30;
            _ipAddressViewModel = new IpAddressViewModel();           
            ComPortList = SerialPort.GetPortNames();
            
        }

        public override void Update()
        {
            base.Update();
            // Reloaded first so that the model-specific steps below start from the stored type.
            _conType = GetConnectionType();

            // For example, Scenario.Undefined leads to ConnectPage, OpenLocal leads to
            // LocalMapPage, and every other scenario leads to TransferMapPage.
            NextPage = ActiveScenario == Scenario.Undefined ? Commands.Globals.PageIndexes.ConnectPage : ActiveScenario == Scenario.OpenLocal ? Commands.Globals.PageIndexes.LocalMapPage : Commands.Globals.PageIndexes.TransferMapPage;


            if (Model == Commands.Globals.ControllerModel.BS_B3C_FB2 || Model == Commands.Globals.ControllerModel.DEA_B3C_FB2)
            {
                IpAddressViewModelInstance.SetAddress("204.17.113.169");
                BitPerSec = "9600";
                Subtitle = (string)Application.Current.Resources["ConnTypeTitle"];
                // The argument is ignored and the radio flags decide, so with RButton1 set an
                // Rs232 type becomes Ftp here.
                OnChooseConnection(1);
                HelpPageIndex = (int)Commands.Globals.PageIndexes.ConnTypePage2;
            }
            else
            {
                // This check is separate from the one below, so DEA_DC_FDC_RC1 also falls into the
                // next else branch and gets the default address and subtitle.
                if (Model == Commands.Globals.ControllerModel.DEA_DC_FDC_RC1 )
                {
                    RButton1 = true;
                }
                if (Model == Commands.Globals.ControllerModel.Zeiss)
                {
                    RButton1 = true;
                    IpAddressViewModelInstance.SetAddress("192.4.1.200");
                  
                    Subtitle = (string)Application.Current.Resources["HostTitle2"];
                }
                else
                {
                    IpAddressViewModelInstance.SetAddress("100.0.0.1");
                    Subtitle = (string)Application.Current.Resources["HostTitle1"];
                }

                HelpPageIndex = (int)Commands.Globals.PageIndexes.ConnTypePage1;
            }

         

            NextButtonText = (string)Application.Current.Resources["Connect"];
            XmLogger.Logger.Debug("Current page: 4 ,Next page: " + (int)NextPage);
        }

        internal override bool IsPageValid()
        {
            return true;
        }

        public override bool AskForSave()
        {

            // The shortest network address, e.g. 1.2.3.4, has seven characters.
            if (((_conType == ConnectionType.EConnectionTypeTCPIP_DC || _conType == ConnectionType.Ftp || _conType== ConnectionType.Zeiss) && _ipAddressViewModel.AddressText.Length < 7) || _conType == ConnectionType.Rs232 && (string.IsNullOrEmpty(_comPort) || string.IsNullOrEmpty(_bps)))
            {
                Utils.Utils.ShowInfo((string)Application.Current.Resources["ConnectDetails"]);
                return false;
            }

            // Only the fields for the chosen type are written. Any other _conType value leaves
            // _connectionDetails as it was, and SetParameters is still called.
            switch (_conType)
            {
                case ConnectionType.EConnectionTypeTCPIP_DC:
                case ConnectionType.Ftp:
                case ConnectionType.Zeiss:
                    _connectionDetails.Ip = _ipAddressViewModel.AddressText;
                    _connectionDetails.UseRs2 = false;
                    break;
                case ConnectionType.Rs232:
                    _connectionDetails.Port = _comPort;
                    // Parsed with the current culture: "9600" gives 9600, while text with letters
                    // or a nonzero fraction throws instead of returning a value.
                    _connectionDetails.Bps = int.Parse(_bps, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.CurrentCulture);
                    _connectionDetails.UseRs2 = true;
                    break;
            }

            // _comPort is passed as it stands whatever the type; only the address and the rate
            // come from _connectionDetails.
            SetParameters(_conType, _connectionDetails.Ip , _comPort, _connectionDetails.Bps);

            return true;
        }

        public override string DisplayName
        {
            get
            {
                return "Configuration"; }
        }
    }
}
