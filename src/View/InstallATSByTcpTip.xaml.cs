/*
 * Shows a small owned tip window with Close and Continue buttons and lets callers choose where it
 * appears. Close, Continue and the Escape key all close the window and focus the owner if it is
 * visible. Only Continue then raises ContinueEventHandler, so callers should subscribe before
 * showing the window.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using NorriTia.Model.Ext;

namespace NorriTia.View
{
    /// <summary>
    /// InstallATSByTcpTip.xaml 的交互逻辑
    /// </summary>
    public partial class InstallATSByTcpTip : Window
    {
        public delegate void CusEventHandler(object obj);

        /// <summary>
        /// Raised after the window has closed, with the click sender as the argument.
        /// </summary>
        public event CusEventHandler ContinueEventHandler;

        /// <summary>
        /// parentWnd becomes Owner, which CenterOwner placement and the refocus in CloseWnd rely
        /// on.
        /// </summary>
        public InstallATSByTcpTip(Window parentWnd)
        {
            InitializeComponent();
            Owner = parentWnd;
        }

        public void ShowCenterOfScreen()
        {
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            Show();
        }

        public void ShowCenterOfOwner()
        {
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            Show();
        }

        public void ShowScreenLowerRightCorner()
        {
            // Show runs first so that ActualWidth and ActualHeight hold measured sizes. With a
            // work-area right edge of 1920 and a width of 300, Left becomes 1615.
            Show();
            Rect rect = SystemParameters.WorkArea;

            Left = rect.Right - ActualWidth - 5;
            Top = rect.Bottom - ActualHeight - 5;
        }

        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }

        private void PART_CloseBtn_Click(object sender, RoutedEventArgs e)
        {
            CloseWnd();
        }

        private void PART_ContinueBtn_Click(object sender, RoutedEventArgs e)
        {
            CloseWnd();

            if (ContinueEventHandler != null)
            {
                ContinueEventHandler(sender);
            }
        }

        public void CloseWnd()
        {
            Close();

            if (Owner != null && Owner.IsVisible)
            {
                Owner.Focus();
            }
        }

        /// <summary>
        /// This hides Window.Close with new, so Dispose runs only when the call goes through this
        /// type. Closing through a Window reference skips it.
        /// </summary>
        public new void Close()
        {
            Dispose();
            base.Close();
        }

        public void Dispose()
        {
            GC.SuppressFinalize(this);
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            KeyDown += new KeyEventHandler(Esc_Exit_KeyDown);
        }

        // Esc键退出
        private void Esc_Exit_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                CloseWnd();
            }
        }
    }
}
