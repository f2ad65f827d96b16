/*
 * Shows a help window for setting up the two mobile apps. It picks a download address for each
 * app, renders each address as a QR code when the window loads, and opens that address or an
 * accessibility tutorial in the default browser on request. Both addresses are fixed in the
 * constructor from the international flag and the version, so each QR code and its download button
 * point to the same place. Closing works as in the other tip windows, through CloseWnd from Escape
 * or the buttons, returning focus to a visible owner.
 */
using QRCoder;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using NorriTia.Common;
using NorriTia.Utils;

namespace NorriTia.View
{
    /// <summary>
    /// 手机端配置帮助.下载引导界面
    /// </summary>
    public partial class SetUpAtsHelp : Window
    {
        /// <summary>
        /// The domestic templates serve only as initial values; the constructor replaces both
        /// before the window can load.
        /// </summary>
        private string ATA_URL =  Constants.ATA_APP_URL;
        private string ATS_URL =  Constants.ATS_APP_URL;
        public SetUpAtsHelp(Window parentWnd, String version)
        {
            InitializeComponent();
            this.Owner = parentWnd;
            // The international flag selects the template set for both apps; both checks read the
            // same flag, so the two addresses always come from the same set.
            if (GlobalData.LoConfig.international)
            {
                ATA_URL = Constants.ATA_APP_INTER_URL;
            }
            else
            {
                ATA_URL = Constants.ATA_APP_URL;
            }
            if (GlobalData.LoConfig.international)
            {
                ATS_URL = Constants.ATS_APP_INTER_URL;
            }
            else
            {
                ATS_URL = Constants.ATS_APP_URL;
            }
            // string.Format puts version into any {0} placeholder of the chosen template; a
            // template with no placeholder is left as it is.
            ATA_URL = string.Format(ATA_URL, version);
            ATS_URL = string.Format(ATS_URL, version);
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
            // Show must run before ActualWidth and ActualHeight are read, since they are zero
            // before layout; the position is subtracted from the work area's width and height, so
            // a 1920 by 1040 work area and a 400 by 300 window give Left 1515, Top 735.
            Show();
            Rect workArea = SystemParameters.WorkArea;
            this.Left = workArea.Width - ActualWidth - 5;
            this.Top = workArea.Height - ActualHeight - 5;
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
            // Each QR code is built from the final formatted address together with a per-app
            // resource image, and the returned bytes are turned into a bitmap for the image
            // control.
            QRCodeTC.Source = ImageUtils.ByteArrayToBitmapImage(QRCodeUtils.GenerQrCode(ATA_URL, true, Properties.Resources.tc)); 
            QRCodeATS.Source = ImageUtils.ByteArrayToBitmapImage(QRCodeUtils.GenerQrCode(ATS_URL, true , Properties.Resources.ats)); 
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
        /// 打开TCNET下载地址
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Download_ATA_App(object sender, RoutedEventArgs e)
        {
            try
            {
                // Browser failures are caught and logged, so a failed launch leaves the window
                // open and usable.
                BrowserUtil.OpenDefaultBrowser(ATA_URL);
            }
            catch (Exception ex)
            {
                Log.Error("Open Download TC App Page failed. " + ex.ToString());
            }
        }
        private void Download_ATS_App(object sender, RoutedEventArgs e)
        {
            try
            {
                BrowserUtil.OpenDefaultBrowser(ATS_URL);
            }
            catch (Exception ex)
            {
                Log.Error("Open Download ATS App Page failed. " + ex.ToString());
            }
        }
        /// <summary>
        /// 打开无障碍远程控制教程
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OpenTutorial(object sender, RoutedEventArgs e)
        {
            // Four tutorial addresses are chosen by two flags: the international setting picks the
            // domestic or international pair, and the Chinese-language check picks CN or EN within
            // it; any exception from the language check or the browser launch is logged.
            try
            {
                //开启国际化及语言判断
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

    }
}
