using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using NorriTia.Adb;
using NorriTia.Biz;
using NorriTia.Common;
using NorriTia.DLL;
using NorriTia.Model;
using NorriTia.Utils;

namespace NorriTia.View
{
    /// <summary>
    /// The device list. Its public members are called from native and socket threads too, so
    /// they do their UI work through the Dispatcher.
    /// </summary>
    public partial class PageHome : UserControl
    {
        public static string ADB_1_PATH = Path.Combine(Constants.APP_FOLDER, "adb", "adb.exe");
        public static string ADB_2_PATH = Path.Combine(Constants.APP_FOLDER, "adb2", "adb.exe");

        /// <summary>
        /// Waiting for each step of an install over the network ends after this long.
        /// </summary>
        private const int InstallStepTimeout = 120 * 1000;

        public string DefaultADBPath = ADB_1_PATH;
        public DeviceManagerAPI deviceManagerAPI;
        public Window ParentWnd { get; set; }

        public int SetPwdTotal, SetPwdSuccess, SetPwdFailed;

        public volatile bool FileTransferLock, ApkInstallLock;
        public Dictionary<string, bool> ApkInstallStatus = new Dictionary<string, bool>();

        /// <summary>
        /// Kept in a field so the garbage collector cannot free it while the native side holds it.
        /// </summary>
        private DeviceManagerAPI.DeviceManagerCallback deviceManagerCallback;
        private IntPtr hwnd;

        private readonly PageHomeData pageHomeData = new PageHomeData();
        private readonly ObservableCollection<Device> devices = new ObservableCollection<Device>();
        private readonly HashSet<string> needInstallDevices = new HashSet<string>();
        private ObservableCollection<VersionData> remoteVersions = new ObservableCollection<VersionData>();

        public PageHome()
        {
            InitializeComponent();
            DataContext = pageHomeData;
            DeviceGrid.ItemsSource = devices;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            new Thread(() =>
            {
                GetRemoteVersions.Request(out ObservableCollection<VersionData> versions);
                remoteVersions = versions;
            })
            { Name = "GetRemoteVersions", IsBackground = true }.Start();
        }

        public int StartDeviceManager()
        {
            if (deviceManagerAPI == null)
            {
                deviceManagerAPI = new DeviceManagerAPI();
                deviceManagerCallback = new MsgCallbackHandler(this).DeviceManagerMessage;
            }
            else
            {
                deviceManagerAPI.Create();
            }
            if (hwnd == IntPtr.Zero)
            {
                hwnd = Dispatcher.Invoke(() => new WindowInteropHelper(ParentWnd).Handle);
            }
            deviceManagerAPI.SetADBPath(DefaultADBPath);
            return deviceManagerAPI.Start(deviceManagerCallback, IntPtr.Zero, hwnd);
        }

        public void ClearResources()
        {
            deviceManagerAPI?.Stop();
        }

        public string GetLangText(string key, string serial)
        {
            return GetLangText(key, new object[0], serial);
        }

        /// <summary>
        /// The text of key formatted with args; placeholders beyond args stay empty.
        /// </summary>
        public string GetLangText(string key, object[] args, string serial)
        {
            string text = LanguageUtil.GetLanguageStr(key);
            if (string.IsNullOrEmpty(text))
            {
                Log.Warning("[Lang] No text for " + key + " (" + serial + ").");
                return text;
            }
            int placeholders = Regex.Matches(text, @"\{(\d+)").Cast<Match>()
                .Select(m => int.Parse(m.Groups[1].Value) + 1).DefaultIfEmpty(0).Max();
            if (args.Length < placeholders)
            {
                Array.Resize(ref args, placeholders);
            }
            return string.Format(text, args);
        }

        private Device FindDevice(string serial)
        {
            return devices.FirstOrDefault(d => d.Serial == serial);
        }

        public Device GetDeviceBySerial(string serial)
        {
            return Dispatcher.Invoke(() => FindDevice(serial));
        }

        public void AddOrUpdateDeviceStateByADB(string serial, string state)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                Device device = FindDevice(serial);
                if (device == null)
                {
                    devices.Add(new Device { Serial = serial, State = state, ConnectMode = 1 });
                    needInstallDevices.Add(serial);
                }
                else
                {
                    device.State = state;
                }
            }));
        }

        public void AddOrUpdateDeviceByTCP(Device device)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                Device row = FindDevice(device.Serial);
                if (row == null)
                {
                    devices.Add(device);
                    return;
                }
                row.Name = device.Name;
                row.IP = device.IP;
                row.Password = device.Password;
                row.Mode = device.Mode;
                row.State = device.State;
                row.ConnectMode = device.ConnectMode;
            }));
        }

        public void UpdateDeviceState(string serial, string state)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                Device device = FindDevice(serial);
                if (device != null)
                {
                    device.State = state;
                }
            }));
        }

        public void UpdateSetPwdStateBySerial(string serial, Visibility state)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                Device device = FindDevice(serial);
                if (device != null)
                {
                    device.SetPwdState = state;
                }
            }));
        }

        public void RemoveDeviceState(string serial)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                Device device = FindDevice(serial);
                if (device != null)
                {
                    devices.Remove(device);
                }
            }));
        }

        /// <summary>
        /// A device that is not ready gets the help for setting up the phone-side service.
        /// </summary>
        public void RemoveNeedInstallDevices(string serial, bool ready)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                needInstallDevices.Remove(serial);
                if (!ready)
                {
                    new SetUpAtsServiceHelp(ParentWnd).ShowCenterOfOwner();
                }
            }));
        }

        public void ShowLoadingPage()
        {
            Dispatcher.BeginInvoke(new Action(() => pageHomeData.TabIndex = 0));
        }

        public void ShowDeviceListPage()
        {
            Dispatcher.BeginInvoke(new Action(() => pageHomeData.TabIndex = 1));
        }

        public void UpdateStateTextUI(string text)
        {
            Dispatcher.BeginInvoke(new Action(() => pageHomeData.StateText = text));
        }

        /// <summary>
        /// Shows the set-password counts; once every device has answered they start again at 0.
        /// </summary>
        public void UpdateSetPwdProgress(Device device)
        {
            UpdateStateTextUI(GetLangText("tcc.set.pwd.progress", new object[] { SetPwdSuccess, SetPwdFailed, SetPwdTotal }, device?.Serial));
            if (SetPwdSuccess + SetPwdFailed >= SetPwdTotal)
            {
                SetPwdTotal = 0;
                SetPwdSuccess = 0;
                SetPwdFailed = 0;
            }
        }

        private List<Device> CheckedDevices()
        {
            return devices.Where(d => d.IsChecked).ToList();
        }

        private void SetPwdBtn_Click(object sender, RoutedEventArgs e)
        {
            MsgTips.ShowSetPwdWnd(this, CheckedDevices(), DefaultADBPath);
        }

        private void HelpBtn_Click(object sender, RoutedEventArgs e)
        {
            new SetUpAtsHelp(ParentWnd, remoteVersions.FirstOrDefault()?.Version).ShowCenterOfOwner();
        }

        private void InstallByTcpBtn_Click(object sender, RoutedEventArgs e)
        {
            List<Device> tcpDevices = CheckedDevices().Where(d => d.ConnectMode == 2).ToList();
            if (tcpDevices.Count == 0)
            {
                return;
            }
            if (tcpDevices[0].Mode == 1)
            {
                InstallATAByTcpTip tip = new InstallATAByTcpTip(ParentWnd);
                tip.ContinueEventHandler += (s) => InstallByTcp(tcpDevices);
                tip.ShowCenterOfOwner();
            }
            else
            {
                InstallATSByTcpTip tip = new InstallATSByTcpTip(ParentWnd);
                tip.ContinueEventHandler += (s) => InstallByTcp(tcpDevices);
                tip.ShowCenterOfOwner();
            }
        }

        /// <summary>
        /// One device at a time: the tablet is told the newest version's file, then the reply to
        /// the transfer and the reply to the install each clear their lock.
        /// </summary>
        private void InstallByTcp(List<Device> tcpDevices)
        {
            VersionData newest = remoteVersions.FirstOrDefault();
            if (newest == null || string.IsNullOrEmpty(newest.URL))
            {
                Log.Warning("[InstallApk] [TCP] No remote version to install.");
                return;
            }
            string fileName = Path.GetFileName(new Uri(newest.URL).AbsolutePath);
            new Thread(() =>
            {
                foreach (Device device in tcpDevices)
                {
                    string serial = device.Serial;
                    Log.Info("[InstallApk] [TCP] [" + serial + "] Install " + fileName);
                    UpdateDeviceState(serial, GetLangText("tcc.install.tcp.start", serial));
                    Dispatcher.Invoke(() => ApkInstallStatus[fileName] = false);
                    FileTransferLock = true;
                    ApkInstallLock = true;
                    App.serverSocket.InstallApkAndServiceMsg(serial, fileName);
                    bool success = WaitUnlocked(() => FileTransferLock) && WaitUnlocked(() => ApkInstallLock)
                        && Dispatcher.Invoke(() => ApkInstallStatus[fileName]);
                    UpdateDeviceState(serial, GetLangText(success ? "tcc.install.tcp.success" : "tcc.install.tcp.failed", serial));
                }
            })
            { Name = "InstallApkByTcp", IsBackground = true }.Start();
        }

        private static bool WaitUnlocked(Func<bool> locked)
        {
            for (int waited = 0; locked(); waited += 100)
            {
                if (waited >= InstallStepTimeout)
                {
                    return false;
                }
                Thread.Sleep(100);
            }
            return true;
        }
    }
}
