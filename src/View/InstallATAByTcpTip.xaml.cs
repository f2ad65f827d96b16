/*
 * Shows a small owned tip window that the user can drag, dismiss with the close button or Escape,
 * or confirm with a continue button that closes it and then raises ContinueEventHandler. Closing
 * is routed through CloseWnd, which closes the window and hands focus back to the owner if the
 * owner is still visible. The three Show methods differ only in where the window is placed.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using NorriTia.Common;
using NorriTia.Model;
using NorriTia.Utils;

namespace NorriTia.View
{
    /// <summary>
    /// 通过网络安装 TC TipWindow
    /// </summary>
    public partial class InstallATAByTcpTip : Window
    {
        /// <summary>
        /// Signature of ContinueEventHandler; the argument is the control that raised the click.
        /// </summary>
        public delegate void CusEventHandler(object obj);
        public InstallATAByTcpTip(Window parentWnd)
        {
            InitializeComponent();
            // The owner is needed for CenterOwner placement and for CloseWnd to return focus to
            // it.
            this.Owner = parentWnd;
        }
        /// <summary>
        /// 屏幕中心显示窗口
        /// </summary>
        public void ShowCenterOfScreen()
        {
            this.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            this.Show();
        }
        /// <summary>
        /// 父窗口中心显示
        /// </summary>
        public void ShowCenterOfOwner()
        {
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            this.Show();
        }
        /// <summary>
        /// 屏幕右下角
        /// </summary>
        public void ShowScreenLowerRightCorner()
        {
            // Show comes first because ActualWidth and ActualHeight are zero until the window has
            // been laid out; with a work area whose right and bottom edges are 1920 and 1040 and a
            // 400 by 300 window, the window lands at Left 1515, Top 735.
            Show();
            Rect workArea = SystemParameters.WorkArea;
            this.Left = workArea.Right - ActualWidth - 5;
            this.Top = workArea.Bottom - ActualHeight - 5;
        }

        /// <summary>
        /// 支持直接拖动窗口
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }
        /// <summary>
        /// 关闭窗口
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PART_CloseBtn_Click(object sender, RoutedEventArgs e)
        {
            CloseWnd();
        }

        /// <summary>
        /// 继续操作.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PART_ContinueBtn_Click(object sender, RoutedEventArgs e)
        {
            // The window is closed and the owner refocused before subscribers run; with no
            // subscribers the click only closes the window.
            CloseWnd();
            if (this.ContinueEventHandler != null)
                this.ContinueEventHandler(sender);
        }

        /// <summary>
        /// 关闭窗口
        /// </summary>
        public void CloseWnd()
        {
            this.Close();
            if (null != Owner && Owner.IsVisible)
            {
                this.Owner.Focus();
            }
        }

        /// <summary>
        /// 关闭窗口
        /// </summary>
        public new void Close()
        {
            // This hides Window.Close rather than overriding it, so it runs only when called
            // through this type, as CloseWnd does; the title bar close button or Alt+F4 go
            // straight to the base Close.
            Dispose();
            base.Close();
        }

        /// <summary>
        /// 释放资源
        /// </summary>
        public void Dispose()
        {      
            GC.SuppressFinalize(this);  //通知垃圾处理器不要调用该对象的析构函数
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            KeyDown += Esc_Exit_KeyDown;
        }
        /// <summary>
        ///  界面添加键盘事件模拟按键操作
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void Esc_Exit_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                this.CloseWnd();
            }
        }
        public event InstallATAByTcpTip.CusEventHandler ContinueEventHandler;
    }
}
