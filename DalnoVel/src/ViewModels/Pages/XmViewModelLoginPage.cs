/*
 * Holds the user details entered on a wizard's login page and saves them once the page is
 * validated. Every property setter raises a change notification and sets a shared dirty flag.
 * IsPageValid accepts a name longer than two characters, and only when the name is valid and
 * something has changed does it clear the flag and store all four values. A command moves the main
 * window's wizard on to its next page.
 */
#region Using Directives

using System.Linq;
using System.Windows;
using System.Windows.Input;
using DalnoVel.Commands;
using static DalnoVel.Commands.Globals;
using DalnoVel.ViewModels.Pages.Base;

#endregion

namespace DalnoVel.ViewModels.Pages
{
    internal class XmViewModelLoginPage : XmViewModelPageBase
    {
        #region Properties

        private string _name;
        private string _company;
        private string _address;
        private string _phone;
        /// <summary>
        /// Set by every setter, even when the same value is assigned again; cleared only just
        /// before the values are stored.
        /// </summary>
        private bool _changed;
        
        public string Name
        {
            get { return _name;}
            set
            {
                _name = value;                
                OnPropertyChanged("Name");
                _changed = true;
            }
        }

        public string Company
        {
            get { return _company; }
            set
            {
                _company = value;
                OnPropertyChanged("Company");
                _changed = true;
            }
        }

        public string Address
        {
            get { return _address; }
            set
            {
                _address = value;
                OnPropertyChanged("Address");
                _changed = true;
            }
        }

        public string PhoneNumber
        {
            get { return _phone; }
            set
            {
                _phone = value;
                OnPropertyChanged("PhoneNumber");
                _changed = true;
            }
        }
        #endregion

        #region commands

        public ICommand ShowKeyCommand => new XmRelayCommand(KeyPressed);

        private void KeyPressed(object obj)
        {
            // First() throws if no MainWindow is open.
            MainWindow mainWindow = Application.Current.Windows.OfType<MainWindow>().First();
            var mainViewModel = (XmViewModelWizardMain)mainWindow.DataContext;            
            mainViewModel.MoveToNextPage();
        }
        #endregion

        public XmViewModelLoginPage()
        {
            // The welcome page is the next page after this one.
            NextPage = PageIndexes.WelcomePageIndex;
            HelpPageIndex = 13;
        }

        #region Overrides
        internal override bool IsPageValid()
        {            
            // A null Name yields null, which compares as false: "Bob" (3 characters) passes, while
            // "Al" fails.
            var valid = Name?.Length > 2;
            if (valid && _changed)
            {
                _changed = false;
                Utils.Utils.StoreSettings(Name, Company, Address, PhoneNumber);
            }
            return valid;
        }

        public override string DisplayName => "Login";
        #endregion       
    }
}
