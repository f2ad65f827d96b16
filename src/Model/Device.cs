/*
 * Models one device row for a bound view: name, address, password, serial, status text, selection
 * state, password-result mark and two mode numbers. Each property stores its value and raises
 * PropertyChanged with its own name, so the view follows every assignment made through a property.
 * A password change is staged in TempPassword and only becomes visible when UpdateToTempPassword
 * copies it into Password.
 */
using System.Windows;
using System.ComponentModel;

namespace NorriTia.Model
{
    public class Device : INotifyPropertyChanged
    {
        public int rowIndex;
        public string name;
        public string ip;
        public string password;
        public string tempPassword;
        public string serial;
        public string state;
        /// <summary>
        /// Starts hidden, so no mark shows for a device until a caller sets it to Visible.
        /// </summary>
        private Visibility setPwdState = Visibility.Hidden;
        public bool rowSelectionAvailable = true;
        private bool isChecked = false;
        /// <summary>
        /// mode starts at 0 and connectMode at 1. The TCP server builds its devices with
        /// ConnectMode 2 and a Mode parsed from the device's reply.
        /// </summary>
        public int mode = 0;
        public int connectMode = 1;

        public int RowIndex
        {
            get => rowIndex;
            set
            {
                rowIndex = value;
                OnPropertyChanged(nameof(RowIndex));
            }
        }

        public string Name
        {
            get => name;
            set
            {
                name = value;
                OnPropertyChanged(nameof(Name));
            }
        }

        public string IP
        {
            get => ip;
            set
            {
                ip = value;
                OnPropertyChanged(nameof(IP));
            }
        }

        public string Password
        {
            get => password;
            set
            {
                password = value;
                OnPropertyChanged(nameof(Password));
            }
        }

        //临时密码
        public string TempPassword
        {
            get => tempPassword;
            set
            {
                // This is the only setter that skips OnPropertyChanged, so staging a new password
                // never reaches the view on its own.
                tempPassword = value;
            }
        }
        public string Serial
        {
            get => serial;
            set
            {
                serial = value;
                OnPropertyChanged(nameof(Serial));
            }
        }

        public string State
        {
            get => state;
            set
            {
                state = value;
                OnPropertyChanged(nameof(State));
            }
        }
        public bool IsChecked
        {
            get => isChecked;
            set
            {
                isChecked = value;
                OnPropertyChanged(nameof(IsChecked));
            }
        }

        public Visibility SetPwdState
        {
            get => setPwdState;
            set
            {
                setPwdState = value;
                OnPropertyChanged(nameof(SetPwdState));
            }
        }
        public bool RowSelectionAvailable
        {
            get => rowSelectionAvailable;
            set
            {
                rowSelectionAvailable = value;
                OnPropertyChanged(nameof(RowSelectionAvailable));
            }
        }

        public int Mode
        {
            get => mode;
            set
            {
                mode = value;
                OnPropertyChanged(nameof(Mode));
            }
        }

        public int ConnectMode
        {
            get => connectMode;
            set
            {
                connectMode = value;
                OnPropertyChanged(nameof(ConnectMode));
            }
        }


        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The null-conditional invoke turns a set with no subscribers into a no-op.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// The TCP server calls this after a device reports a successful password change. Going
        /// through the Password setter raises the notification for Password. If TempPassword was
        /// never set, Password becomes null.
        /// </summary>
        public void UpdateToTempPassword()
        {
            this.Password = this.TempPassword;
        }
    }
}
