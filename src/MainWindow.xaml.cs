using System;
using System.ComponentModel;
using System.Threading;
using System.Windows;
using NorriTia.Adb;
using NorriTia.Biz;
using NorriTia.View;

namespace NorriTia
{
    public partial class MainWindow : Window
    {
        public PageHome PHome { get; private set; }

        public MainWindow()
        {
            InitializeComponent();
            PHome = HomePage;
            PHome.ParentWnd = this;
        }

        /// <summary>
        /// The device manager and the message hook both need the window's handle.
        /// </summary>
        private void Window_SourceInitialized(object sender, EventArgs e)
        {
            new WndProcHandler(PHome).RegisterWndProc(this);
            PHome.StartDeviceManager();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            new Thread(() => GetNewSoftVersion.Request(out _)) { Name = "GetNewSoftVersion", IsBackground = true }.Start();
        }

        /// <summary>
        /// Closing asks first; the exit tip ends the process itself.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            e.Cancel = true;
            MsgTips.ShowExitWndTip(this);
        }

        private void LangBtn_Click(object sender, RoutedEventArgs e)
        {
            MsgTips.ShowSetLangWnd(this);
        }

        private void AboutBtn_Click(object sender, RoutedEventArgs e)
        {
            MsgTips.ShowAboutWnd(this);
        }

        /// <summary>
        /// Re-applies the texts that code set, which a language switch does not reach by itself.
        /// </summary>
        public void UpdateALlMultiLangUI()
        {
            if (PHome.SetPwdTotal > 0)
            {
                PHome.UpdateSetPwdProgress(null);
            }
        }
    }
}
