/*
 * Manages the application's pop-up windows. Each window kind lives in its own static property, and
 * every Show method closes and clears the previous instance before creating a new one, so at most
 * one of each kind is open. The set-password dialog hands its input to a background thread. That
 * thread sends the password to each device over ADB or the TCP server socket and reports progress
 * and counts to PageHome. Dialog updates go back through the dispatcher. The About window also
 * hides a developer-mode switch behind repeated clicks on its version link.
 */
namespace NorriTia.Biz
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Threading;
    using System.Windows;
    using System.Windows.Controls;
    using NorriTia.Common;
    using NorriTia.Model;
    using NorriTia.Utils;
    using NorriTia.View;

    /// <summary>
    /// Tip window pop-up management, language switching pop-up doubles as boot configuration pop-up
    /// </summary>
    public class MsgTips
    {
        /// <summary>
        /// The worker thread's empty-password branch reads this property when it runs, so it acts
        /// on whichever set-password dialog is current at that moment.
        /// </summary>
        private static PopupWindowBase SetPwdWnd { get; set; }

        /// <summary>
        /// To ensure the uniqueness of the modal dialog, 
        /// the popup window must be closed before popping up again
        /// </summary>
        /// <param name="pageHome"></param>
        /// <param name="devices"></param>
        /// <param name="adbPath"></param>
        /// <returns></returns>
        public static PopupWindowBase ShowSetPwdWnd(PageHome pageHome, List<Device> devices, string adbPath)
        {
            if (SetPwdWnd != null)
            {
                SetPwdWnd.Close();
                SetPwdWnd = null;
            }
            SetPwdWnd = new PopupWindowBase(400, pageHome.ParentWnd, "tcc.btn.setPwd",
                                          new List<LinkMsg>()
                                          {
                                              new LinkMsg{ Type = LinkMsgType.Str, Message = "tcc.set.pwd.notice" }
                                          },
                                          PopupType.Input, PopupButtonShowType.ShowAll);
            // The handler gets the typed input as s and runs all device work on a background
            // thread named "SetPwd", so that ADB commands, each given a 5000 timeout, do not block
            // the UI thread.
            SetPwdWnd.OkEventHandler += (s) =>
            {
                new Thread(() =>
                {
                    try
                    {
                        String pwd = s.ToString();
                        if (String.IsNullOrEmpty(pwd))
                        {
                            Log.Warning("[SetPwd] Password is empty.");
                            // This runs off the UI thread, so dialog changes are posted through
                            // the dispatcher. Empty input shows a tip and refocuses the field, and
                            // the dialog stays open for another try.
                            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                ShowWndTip(SetPwdWnd, true, "tcc.set.pwd.input.empty.tip");
                                SetPwdWnd.FocusInput();
                            }));
                            return;
                        } else {
                            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                // The dialog is hidden, not closed, so it stays in SetPwdWnd until
                                // the next ShowSetPwdWnd closes it.
                                SetPwdWnd.Hide();
                            }));
                        }

                        // The total grows by the full device count before any device is tried.
                        // Devices skipped for an empty serial or an unmatched ConnectMode, and
                        // every TCP device, record no success or failure here. With three devices,
                        // one of them without a serial, the total rises by 3 but at most 2
                        // outcomes are counted.
                        pageHome.SetPwdTotal += devices.Count;
                        pageHome.UpdateSetPwdProgress(null);

                        // Devices are handled one after another on this thread, and the per-device
                        // catch lets the remaining devices continue after one throws.
                        foreach (var device in devices)
                        {
                            try
                            {
                                if (String.IsNullOrEmpty(device.Serial))
                                {
                                    Log.Warning("[SetPwd] The device serial number is empty.");
                                    continue;
                                }

                                // ConnectMode 1 goes through ADB, 2 through the server socket, and
                                // any other value is skipped without a log entry.
                                switch (device.ConnectMode)
                                {
                                    case 1:
                                        SetPwdByAdb(pageHome, device, adbPath, pwd);
                                        break;
                                    case 2:
                                        SetPwdByTcp(pageHome, device, pwd);
                                        break;
                                    default: break;
                                }
                            } catch (Exception ex) {
                                Log.Error("[SetPwd] Set password failed. " + ex.ToString());
                            }
                        }
                    } catch (Exception ex) {
                        Log.Error("[SetPwd] Set pwd failed. " + ex.ToString());
                    }
                })
                { Name = "SetPwd", IsBackground = true }.Start();
            };

            SetPwdWnd.ShowCenterOfOwner();
            return SetPwdWnd;
        }

        /// <summary>
        /// Only sends the password message through App.serverSocket and keeps it in TempPassword;
        /// success and failure counts and progress are not touched here.
        /// </summary>
        private static void SetPwdByTcp(PageHome pageHome, Device device, string pwd)
        {
            String serial = device.Serial;
            pageHome.UpdateDeviceState(serial, pageHome.GetLangText("tcc.set.pwd.step.start", serial));
            Log.Info("[SetPwd] [" + serial + "] Start setting password.");

            App.serverSocket.SetPasswordMsg(serial, pwd);
            device.TempPassword = pwd;
        }

        /// <summary>
        /// Starts the app over ADB, reads the SDK version, sends the password as an am broadcast,
        /// and judges the result from the command output.
        /// </summary>
        private static void SetPwdByAdb(PageHome pageHome, Device device, string adbPath, string pwd)
        {
            String serial = device.Serial;
            pageHome.UpdateDeviceState(serial, pageHome.GetLangText("tcc.set.pwd.step.start", serial));
            Log.Info("[SetPwd] [" + serial + "] Start setting password.");         

            string result = AdbUtil.StartTCApp(adbPath, serial);
            Log.Info("[SetPwd] [" + serial + "] Results of start tc app: " + result);
            pageHome.UpdateDeviceState(serial, pageHome.GetLangText("tcc.set.pwd.step.tc.app.start", serial));
            int sdkVersion = AdbUtil.GetSdkVersion(adbPath, serial);
            Log.Info("[SetPwd] [" + serial + "] Get device SDK version: " + sdkVersion);

            // A double quote is refused because the single-quoted password is wrapped again in
            // double quotes on the host command line. This check runs only after the app start and
            // the SDK read, counts as a failure, and leaves device.Password unchanged.
            if (pwd.Contains("\""))
            {
                Log.Warning("[SetPwd] [" + serial + "] Password contains an unsupported character.");
                pageHome.UpdateDeviceState(serial, pageHome.GetLangText("tcc.set.pwd.step.send.failed", new object[] { "\"" }, serial));
                device.SetPwdState = Visibility.Hidden;
                pageHome.SetPwdFailed++;
                pageHome.UpdateSetPwdProgress(device);
                return;
            }
            // Single-quotes the password for the device shell, turning each ' into '\'' (close,
            // escaped quote, reopen), so ab'c becomes 'ab'\''c'.
            String quotedPwd = String.Concat("'", pwd.Replace("'", "'\\''"), "'");

            //After SDK is above 26 versions, need to wake up the static broadcast before issuing broadcast
            String cmd = String.Concat("\"", adbPath, "\" -s ", serial, " shell am broadcast -a broadcast.action.modify.password -e password ", "\"", quotedPwd, "\"");
            // Version 26 itself also takes this branch.
            if (sdkVersion >= 26)
            {
                cmd = String.Concat(cmd, " -n com.valbetec.totalcontrol/.activity.bc.BroadcastStatic");
            }
            // The log hides the password by replacing the quoted text with '***'.
            Log.Info("[SetPwd] [" + serial + "] Command: " + cmd.Replace(quotedPwd, "'***'"));

            pageHome.UpdateDeviceState(serial, pageHome.GetLangText("tcc.set.pwd.step.get.sdk.version", new object[] { sdkVersion }, serial));

            result = AdbUtil.RunCmdCommand(cmd, 5000, true);
            Log.Info("[SetPwd] [" + serial + "] Results of set-pwd: " + result);

            pageHome.UpdateDeviceState(serial, pageHome.GetLangText("tcc.set.pwd.step.send.cmd", serial));

            // Success needs the output to contain "Broadcast completed: result=0". Anything else,
            // including empty output, is a failure, and the raw output is shown in the device
            // state.
            if (!String.IsNullOrEmpty(result) && result.Contains("Broadcast completed: result=0")) {
                pageHome.UpdateDeviceState(serial, pageHome.GetLangText("tcc.set.pwd.step.send.success", serial));
                Log.Info("[SetPwd] [" + serial + "] Execution succeeded.");
                device.SetPwdState = Visibility.Visible;
                pageHome.SetPwdSuccess++;
            } else {
                pageHome.UpdateDeviceState(serial, pageHome.GetLangText("tcc.set.pwd.step.send.failed", new object[] { result }, serial));
                Log.Warning("[SetPwd] [" + serial + "] Execution failed.");
                device.SetPwdState = Visibility.Hidden;
                pageHome.SetPwdFailed++;
            }

            // The password is stored on the device whether the broadcast succeeded or not.
            device.Password = pwd;
            pageHome.UpdateSetPwdProgress(device);
        }

        private static PopupWindowBase AboutWnd { get; set; }

        /// <summary>
        /// Display the current software version number
        /// </summary>
        public static void ShowAboutWnd(Window parentWnd)
        {
            if (AboutWnd != null)
            {
                AboutWnd.Close();
                AboutWnd = null;
            }
            AboutWnd = new PopupWindowBase(450, parentWnd, "tcc.about.title",
                                           new List<LinkMsg>()
                                           {
                                               new LinkMsg{ Type = LinkMsgType.Str, Message = "tcc.about.version" },
                                               new LinkMsg{ Type = LinkMsgType.StrAppend, Message = GlobalData.LoConfig.version + " / ", Info = "devMode" },
                                               new LinkMsg{ Type = LinkMsgType.Str, Message = GlobalData.LoConfig.international ? "International" : "Domestic", WrapCount = 2 },
                                               new LinkMsg{ Type = LinkMsgType.Str, Message = "tcc.about.copyright.1"},
                                               new LinkMsg{ Type = LinkMsgType.Str, Message = GlobalData.LoConfig.international ? "tcc.about.copyright.international" : "tcc.about.copyright.domestic"},
                                               new LinkMsg{ Type = LinkMsgType.Str, Message = "tcc.about.copyright.2" },
                                               new LinkMsg{ Type = LinkMsgType.Url, Message = "tcc.about.email", Info = "email" },
                                               new LinkMsg{ Type = LinkMsgType.Str, Message = "tcc.about.end" }
                                           }, PopupType.Normal, PopupButtonShowType.ShowNone);
            // The lambda captures clickCountNum, so each About window counts from 0. The sixth
            // "devMode" click turns developer mode on once; after DeveloperMode is true the count
            // keeps rising with no effect.
            int clickCountNum = 0;
            AboutWnd.LinkEventHandler += (s) =>
            {
                switch (s.ToString())
                {
                    case "email":
                        try
                        {
                            // Opens a mailto link through the shell, then copies the address. Any
                            // exception is swallowed, so a failed Process.Start also skips the
                            // clipboard copy.
                            string email = LanguageUtil.GetLanguageStr("tcc.about.email");
                            Process.Start("mailto:" + email);
                            Clipboard.SetText(email);
                        }
                        catch(Exception){ }
                        break;
                    case "devMode":
                        if (++clickCountNum == 6 && !Constants.DeveloperMode)
                        {
                            Log.Info("Currently in developer mode.");
                            clickCountNum = 0;
                            Constants.DeveloperMode = true;
                            EnvironmentHelper.SetEnvironmentVariable("LOG_LEVEL", "7");
                            // The notice has no owner and is topmost and centred on the screen, so
                            // it appears even without the About window.
                            PopupWindowBase developerWindow = new PopupWindowBase(300, null, "Tip", 
                                new List<LinkMsg>(){ new LinkMsg{ Type = LinkMsgType.StrAppend, Message = "Currently in developer mode!!!" } }, 
                                PopupType.Normal, PopupButtonShowType.ShowOk);
                            developerWindow.Topmost = true;
                            developerWindow.ShowCenterOfScreen();
                        }
                        break;
                }
            };
            AboutWnd.ShowCenterOfOwner();
        }

        private static PopupWindowBase SetLangWnd { get; set; }

        /// <summary>
        /// Language switching pop-up window
        /// </summary>
        public static void ShowSetLangWnd(MainWindow parentWnd)
        {
            if (SetLangWnd != null) {
                SetLangWnd.Close();
                SetLangWnd = null;
            }
            SetLangWnd = new PopupWindowBase(300, parentWnd, "tcc.language.title",
                                           null, PopupType.ComboBox, PopupButtonShowType.ShowAll);
            // A non-empty selection switches the language and refreshes every multi-language text
            // in parentWnd. The dialog closes whether or not a language was chosen.
            SetLangWnd.OkEventHandler += (s) =>
            {
                String useLang = s.ToString();
                Log.Info("[SwitchLang] Lang = " + useLang);
                if (!String.IsNullOrEmpty(useLang))
                {
                    Log.Info("[SwitchLang] Now used lang = " + LanguageUtil.USE_LANGUAGE);
                    LanguageUtil.UpdateLanguage(useLang);
                    parentWnd.UpdateALlMultiLangUI();
                }
                SetLangWnd.Close();
            };
            
            SetLangWnd.ShowCenterOfOwner();
        }

        private static PopupWindowBase ExitWnd { get; set; }

        public static void ShowExitWndTip(MainWindow parentWnd)
        {
            if (ExitWnd != null)
            {
                ExitWnd.Close();
                ExitWnd = null;
            }
            ExitWnd = new PopupWindowBase(300, parentWnd, "Tip", 
                new List<LinkMsg>(){ new LinkMsg{ Type = LinkMsgType.Str, Message = "software.exit.content" } }, 
                PopupType.Normal, PopupButtonShowType.ShowAll);
            ExitWnd.Height = 200;
            // Pressing OK clears PageHome resources when parentWnd is set, then ends the processes
            // through KillProcessUtil; this dialog is not closed first.
            ExitWnd.OkEventHandler += (s) =>
            {
                Log.Info("Start closing software.");
                if (parentWnd != null)
                {
                    parentWnd.PHome.ClearResources();
                }
                KillProcessUtil.KillTCCProcess();
            };
            ExitWnd.ShowCenterOfOwner();
        }

        private static PopupWindowBase TipWnd { get; set; }

        /// <summary>
        /// success only picks the title, "Tip" or "Error". All tips share TipWnd, so a new tip
        /// replaces one that is still open. The set-password thread calls this through the
        /// dispatcher, with SetPwdWnd as owner.
        /// </summary>
        public static void ShowWndTip(Window parentWnd, bool success, string msg)
        {
            if (TipWnd != null)
            {
                TipWnd.Close();
                TipWnd = null;
            }
            TipWnd = new PopupWindowBase(300, parentWnd, success ? "Tip" : "Error",
                new List<LinkMsg>() { new LinkMsg { Type = LinkMsgType.Str, Message = msg } },
                PopupType.Normal, PopupButtonShowType.ShowOk);
            TipWnd.ShowCenterOfOwner();
        }

        private static PopupWindowBase SoftUpdatedWnd { get; set; }

        /// <summary>
        /// Software update tip pop-up
        /// </summary>
        /// <param name="url"></param>
        public static void ShowSoftUpdatedWnd(String url)
        {
            if (SoftUpdatedWnd != null)
            {
                SoftUpdatedWnd.Close();
                SoftUpdatedWnd = null;
            }
            // The update notice has no owner, is made topmost, and appears in the screen's
            // lower-right corner. OK closes it and then opens url in the default browser.
            SoftUpdatedWnd = new PopupWindowBase(300, null, "tcc.soft.upgrade.title",
                                           new List<LinkMsg>(){
                                               new LinkMsg{ Type = LinkMsgType.Str, Message = "tcc.soft.upgrade.desc" }
                                           }, PopupType.Normal, PopupButtonShowType.ShowOk);
            SoftUpdatedWnd.OkEventHandler += (s) =>
            {
                Log.Info("Start adjusting to the page to download the software: " + url);
                SoftUpdatedWnd.Close();
                BrowserUtil.OpenDefaultBrowser(url);
            };
            SoftUpdatedWnd.Topmost = true;
            SoftUpdatedWnd.ShowScreenLowerRightCorner();
        }
    }
}
