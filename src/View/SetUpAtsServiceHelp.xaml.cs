/*
 * Shows a help prompt for installing the accessibility service, which the user can switch off for
 * good. Every Show method returns without showing anything while
 * GlobalData.Config.AbsHelpNotDisplay is true, and the do-not-display checkbox sets or clears that
 * flag and saves the configuration. Otherwise the window behaves like the other tip windows: it
 * closes through CloseWnd from the buttons or Escape, and it opens a tutorial page chosen by the
 * international and language settings.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using NorriTia.Common;
using NorriTia.Utils;

namespace NorriTia.View
{
    /// <summary>
    /// AbsoluteService 安装帮助提示界面
    /// </summary>
    public partial class SetUpAtsServiceHelp : Window
    {
        public SetUpAtsServiceHelp(Window parentWnd)
        {
            InitializeComponent();
            this.Owner = parentWnd;
        }
        /// <summary>
        /// 屏幕中心显示窗口
        /// </summary>
        public void ShowCenterOfScreen()
        {
            // When the flag is set the call does nothing, so callers still construct the window
            // but it never appears; the same check guards the other two Show methods.
            if (GlobalData.Config.AbsHelpNotDisplay == false)
            {
                this.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                this.Show();
            }
        }
        /// <summary>
        /// 父窗口中心显示
        /// </summary>
        public void ShowCenterOfOwner()
        {
            if (GlobalData.Config.AbsHelpNotDisplay == false)
            {
                WindowStartupLocation = WindowStartupLocation.CenterOwner;
                this.Show();
            }
        }
        /// <summary>
        /// 屏幕右下角
        /// </summary>
        public void ShowScreenLowerRightCorner()
        {
            if (GlobalData.Config.AbsHelpNotDisplay == false)
            {
                // Show precedes the ActualWidth and ActualHeight reads, which are zero before
                // layout; the offsets are taken from the work area's width and height, leaving a 5
                // unit margin.
                Show();
                Rect workArea = SystemParameters.WorkArea;
                this.Left = workArea.Width - ActualWidth - 5;
                this.Top = workArea.Height - ActualHeight - 5;
            }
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
        /// 确认窗口按键操作
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PART_OkBtn_Click(object sender, RoutedEventArgs e)
        {
            CloseWnd();
        }

        /// <summary>
        /// 关闭窗口
        /// </summary>
        public void CloseWnd()
        {
            // Close here resolves to the hiding Close below, and the owner is refocused only if it
            // exists and is visible.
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
        /// <summary>
        /// 打开无障碍远程控制教程
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OpenTutorial(object sender, RoutedEventArgs e)
        {
            // The international and Chinese-language checks pick one of four tutorial addresses;
            // any exception is logged instead of propagating out of the click handler.
            try
            {
                if (GlobalData.LoConfig.international)
                {
                    if (LanguageUtil.Chinese())
                    {
                        BrowserUtil.OpenDefaultBrowser(Constants.ACCESSIBILITY_INTER_TUTORIAL_CN);
                    }
                    else
                    {
                        BrowserUtil.OpenDefaultBrowser(Constants.ACCESSIBILITY_INTER_TUTORIAL_EN);
                    }
                }
                else
                {
                    if (LanguageUtil.Chinese())
                    {
                        BrowserUtil.OpenDefaultBrowser(Constants.ACCESSIBILITY_TUTORIAL_CN);
                    }
                    else
                    {
                        BrowserUtil.OpenDefaultBrowser(Constants.ACCESSIBILITY_TUTORIAL_EN);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error("Failed to open accessibility help page. " + ex.ToString());
            }
        }

        private void DoNotDisplay_Checked(object sender, RoutedEventArgs e)
        {
            // Setting the flag makes later Show calls on new instances of this window do nothing,
            // and the change is saved as soon as the box is checked rather than when the window
            // closes.
            GlobalData.Config.AbsHelpNotDisplay = true;
            GlobalData.Save();
        }

        private void DoNotDisplay_Unchecked(object sender, RoutedEventArgs e)
        {
            // Unchecking clears the flag again so the prompt is shown next time, and saves that
            // change too.
            GlobalData.Config.AbsHelpNotDisplay = false;
            GlobalData.Save();
        }
    }
}
