using System.ComponentModel;

namespace DalnoVel.UIControls
{
    /// <summary>
    /// The address typed into the connection page's IP address box; never null.
    /// </summary>
    public class IpAddressViewModel : INotifyPropertyChanged
    {
        private string _addressText = string.Empty;

        public string AddressText
        {
            get => _addressText;
            set
            {
                _addressText = value ?? string.Empty;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("AddressText"));
            }
        }

        public void SetAddress(string address)
        {
            AddressText = address;
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
