using System.Linq;
using System.Windows;
using System.Windows.Input;
using DalnoVel.Commands;
using DalnoVel.ViewModels.Pages.Base;
using DalnoVel.Utils;
using static DalnoVel.Commands.Globals;

namespace DalnoVel.ViewModels.Pages
{
    /// <summary>
    /// The view model for the License page.
    /// </summary>
    internal class XmViewModelLicensePage : XmViewModelPageBase
    {
        private string _licId;
        private string _licKey;
        private string _licText;
        private bool _hasIt;
        private bool _validInfo;
        private bool _valid;

        /// <summary>
        /// Gets or sets the lic id.
        /// </summary>
        public string LicId
        {
            get { return _licId; }
            set
            {
                _licId = value;
                ValidInfo = _licId != null && _licKey != null && _licId.Length > 6 && _licId.Contains("@") && _licId.Contains(".") && _licKey.Length > 5;
                OnPropertyChanged("LicId");
            }
        }

        /// <summary>
        /// Gets or sets the lic key.
        /// </summary>
        public string LicKey
        {
            get { return _licKey; }
            set
            {
                _licKey = value;
                ValidInfo = _licId != null && _licKey != null && _licId.Length > 6 && _licId.Contains("@") && _licId.Contains(".") && _licKey.Length > 5;
                OnPropertyChanged("LicKey");
            }
        }

        /// <summary>
        /// Gets or sets the lic text.
        /// </summary>
        public string LicText
        {
            get { return _licText; }
            set
            {
                _licText = value;
                OnPropertyChanged("LicText");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance has it.
        /// </summary>
        public bool HasIt
        {
            get { return _hasIt; }
            set
            {
                _hasIt = value;
                OnPropertyChanged("HasIt");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [valid info].
        /// </summary>
        public bool ValidInfo
        {
            get { return _validInfo; }
            set
            {
                _validInfo = value;
                OnPropertyChanged("ValidInfo");
            }
        }

        #region Commands
        /// <summary>
        /// Gets the get lic command.
        /// </summary>
        public ICommand GetLicCommand => new Commands.XmRelayCommand(GetLic);
        #endregion

        /// <summary>
        /// Gets the get lic data command.
        /// </summary>
        /// <param name="obj">The object.</param>
        private void GetLic(object obj)
        {
            // The previous text is cleared before each check.
            LicText = string.Empty;
            CheckLicense();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="XmViewModelLicensePage"/> class.
        /// </summary>
        public XmViewModelLicensePage()
        {
            NextPage = PageIndexes.LoginIndex;
            HelpPageIndex = 13;
        }

        /// <summary>
        /// Checks the license.
        /// </summary>
        private void CheckLicense()
        {
            string key = LicKey;
            // Only spaces are trimmed from the key; tabs stay, and the id is not trimmed. A null
            // key stays null.
            key = key?.Trim(' ');
            string id = LicId;
            // Both values are passed by ref, so after this call they may hold what GetLicense put
            // there.
            if (_mapInstance.GetLicense(ref key, ref id))
            {
                // _valid is set before MoveToNextPage is called, so IsPageValid already returns
                // true during that call.
                _valid = true;
                MainWindow mainWindow = Application.Current.Windows.OfType<MainWindow>().First();
                XmViewModelWizardMain wizardMainViewModel = (XmViewModelWizardMain)(mainWindow).DataContext;
                wizardMainViewModel.MoveToNextPage();
                XmLogger.Logger.Debug("License valid");
            }
            else
            {
                // A null key or id after the call shows an empty message instead of the wrapper's
                // error text.
                string errorMsg = (key == null || id == null) ? "" : _mapInstance.ErrorMessage;
                Utils.Utils.ShowError(errorMsg, true, MessageBoxImage.Hand);
                XmLogger.Logger.Error("License invalid: " + errorMsg);
            }
        }

        /// <summary>
        /// Determines whether is page valid.
        /// </summary>
        /// <returns>
        /// true in case the page is valid, else otherwise.
        /// </returns>
        internal override bool IsPageValid()
        {
            return _valid;
        }

        public override string DisplayName => "License";
    }
}
