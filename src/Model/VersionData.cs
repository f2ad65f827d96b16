/*
 * Carries a version label, a real version string and a URL for a bound view. Each value has two
 * ways in: the lowercase auto-properties, which set silently, and the capitalized properties,
 * which write through the same lowercase properties and then raise PropertyChanged with their own
 * capitalized name.
 */
using System.ComponentModel;

namespace NorriTia.Model
{
    public class VersionData : INotifyPropertyChanged
    {
        public string version { get; set; }

        public string realVersion { get; set; }

        public string url { get; set; }

        public string Version
        {
            get => version;
            set
            {
                version = value;
                OnPropertyChanged(nameof(Version));
            }
        }

        public string RealVersion
        {
            get => realVersion;
            set
            {
                realVersion = value;
                OnPropertyChanged(nameof(RealVersion));
            }
        }

        public string URL
        {
            get => url;
            set
            {
                url = value;
                OnPropertyChanged(nameof(URL));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
