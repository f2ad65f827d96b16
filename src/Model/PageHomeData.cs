/*
 * Backs the home page's status text, loading-indicator width and height, and selected tab for data
 * binding. Each property setter stores the value and raises PropertyChanged with that property's
 * name, so the view updates on every assignment, including one that repeats the current value.
 * Writing the public fields directly skips the notification, and nothing is raised until a
 * property setter runs.
 */
using System.ComponentModel;

namespace NorriTia.Model
{
    public class PageHomeData : INotifyPropertyChanged
    {
        public string stateText;
        public double loadingWidth;
        public double loadingHeight;
        public int tabIndex;
        public string StateText
        {
            get => stateText;
            set
            {
                stateText = value;
                OnPropertyChanged(nameof(StateText));
            }
        }
        public double LoadingWidth
        {
            get => loadingWidth;
            set
            {
                loadingWidth = value;
                OnPropertyChanged(nameof(LoadingWidth));
            }
        }
        public double LoadingHeight
        {
            get => loadingHeight;
            set
            {
                loadingHeight = value;
                OnPropertyChanged(nameof(LoadingHeight));
            }
        }

        public int TabIndex
        {
            get => tabIndex;
            set
            {
                tabIndex = value;
                OnPropertyChanged(nameof(TabIndex));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
