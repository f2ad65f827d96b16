/*
 * Holds one key and value pair for display, raising PropertyChanged with the property's name on
 * each set so a bound view refreshes. Writing the public fields directly changes the value without
 * any notification.
 */
using System.ComponentModel;

namespace NorriTia.Model
{
    public class ComboBoxData : INotifyPropertyChanged
    {
        public string key;
        public string value;
        public string Key
        {
            get => key;
            set
            {
                key = value;
                OnPropertyChanged(nameof(Key));
            }
        }

        public string Value
        {
            get => value;
            set
            {
                this.value = value;
                OnPropertyChanged(nameof(Value));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
