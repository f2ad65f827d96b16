/*
 * Turns native device-manager notifications into localized status text and sends it to the home
 * page UI. DeviceManagerMessage is the entry point. Under a lock it splits wParam into a low-half
 * status and a high-half return code. It reads the serial, VID and PID from the device handle in
 * lParam through DLL.DeviceAPI, and picks a language key with pageHome.GetLangText. Text tied to a
 * serial goes to ShowDeviceInfo, which adds, updates or removes that device's entry, while text
 * with no serial goes to ShowAdbStateInfo, which switches between the loading and device-list
 * pages and sets the state line. When ADB start-up fails, the handler also switches pageHome to
 * the second ADB path and restarts the device manager.
 */
using System;
using NorriTia.View;
using System.Windows.Threading;
using NorriTia.Common;

namespace NorriTia.Adb
{
    /// <summary>
    /// Holds the page that receives all UI updates and a lock, so each incoming message is handled
    /// completely, including its UI calls, before the next one on this instance starts.
    /// </summary>
    public class MsgCallbackHandler
    {
        /// <summary>
        /// Target of every text lookup and state change. It is set by the constructor and used
        /// without a null check, so it must be non-null before the first message arrives.
        /// </summary>
        public PageHome pageHome;

        /// <summary>
        /// Guards the whole body of DeviceManagerMessage, so two notifications arriving at once on
        /// different threads are decoded and shown one after the other instead of interleaving
        /// their page updates.
        /// </summary>
        private Object _lock = new object();
        /// <summary>
        /// Only stores the page, so the handler can take messages as soon as it is built.
        /// </summary>
        public MsgCallbackHandler(PageHome ph)
        {
            pageHome = ph;
        }

        /// <summary>
        /// Callback for one device-manager notification. message picks the case; wParam packs a
        /// status in its low 16 bits and a return code in its high 16 bits. lParam is usually a
        /// device handle, but on scan completion it packs two counts and in the change cases it is
        /// a device-list handle. Every path returns 0.
        /// </summary>
        public int DeviceManagerMessage(IntPtr message_handle, uint message, uint wParam, uint lParam)
        {
            int ret = 0;
            // log and serial are filled by the case and decide the routing after the switch: both
            // set goes to the per-device view, log without serial goes to the global ADB state
            // view, and a null log shows nothing.
            string log = null;
            string serial = null;
            // Set only by the two remove cases, so ShowDeviceInfo deletes the serial's entry
            // instead of adding or updating it.
            bool offline = false;
            // Starts true so global messages keep the loading page up; only an empty scan result
            // or a processed device-change list sets it false.
            bool showLoading = true;
            // The lock is held across the GetLangText and page calls too, and in the ADB-init case
            // across stopping and restarting the device manager.
            lock (_lock)
            {
                switch (message)
                {
                    // Per-device setup progress. A completed status asks DeviceIsReady to pick the
                    // ready or failed text, and any status other than running, terminated or
                    // completed counts as a failure that carries the decoded return code.
                    case Constants.UM_DEVICE_INIT:
                        System.Console.Write("protocol >>> UM_DEVICE_INIT");
                        if (lParam != 0)
                        {
                            // The high half of wParam is the return code, used only in the failure
                            // text; for example, wParam 0x00050002 gives wr 5 and wp 2.
                            short wr = this.HIshort(wParam);
                            string ws_result = RetCodeToString(wr);
                            serial = GetUSBSerial(lParam);
                            short wp = this.LOshort(wParam);
                            if (wp == Constants.MSG_WPARAM_RUNNING)
                            {
                                log = pageHome.GetLangText("tcc.device.manager.message.init", serial);
                            }
                            else if (wp == Constants.MSG_WPARAM_TERMINATED)
                            {
                                log = pageHome.GetLangText("tcc.device.manager.message.terminated", serial);
                            }
                            else if (wp == Constants.MSG_WPARAM_COMPLETED)
                            {
                                // When setup reports completed, DeviceIsReady on the handle
                                // chooses between the ready text and the failed-init text.
                                log = DLL.DeviceAPI.DeviceIsReady(lParam) ? pageHome.GetLangText("tcc.device.manager.message.ready", serial) : pageHome.GetLangText("tcc.device.manager.message.failed.init", serial);
                                // DeviceIsReady is asked again and its result is passed to
                                // RemoveNeedInstallDevices for this serial; the failure branch
                                // below makes the same call with false.
                                pageHome.RemoveNeedInstallDevices(serial, DLL.DeviceAPI.DeviceIsReady(lParam));
                            }
                            else
                            {
                                // The failure text gets the return code decoded by RetCodeToString
                                // as its format argument.
                                log = pageHome.GetLangText("tcc.device.manager.message.failed.init", new object[] { ws_result }, serial);
                                pageHome.RemoveNeedInstallDevices(serial, false);
                            }
                        }
                        break;
                    // Device or host prompt notice. The low half of wParam selects the text key; a
                    // code not listed leaves log null, so nothing is logged or shown for it.
                    case Constants.UM_MESSAGE_BOX:
                        System.Console.Write("protocol >>> UM_MESSAGE_BOX");
                        if (lParam != 0)
                        {
                            serial = GetUSBSerial(lParam);
                            // Only the low half is read here, so no return code appears in prompt
                            // texts.
                            short ws = this.LOshort(wParam);
                            switch (ws)
                            {
                                case Constants.MSG_BOX_HOST_ADB_COLLISION: // DMS_MB_ADB_CONFLICT
                                    log = pageHome.GetLangText("tcc.device.manager.message.box.adb.conflict", serial);
                                    break;
                                case Constants.MSG_BOX_HOST_USB_CONNECTION_CONFIRM: // DMS_MB_USB_CONNECT_CONFIRM
                                    log = pageHome.GetLangText("tcc.device.manager.message.box.usb.connect.confirm", serial);
                                    break;
                                case Constants.MSG_BOX_HOST_ADB_CONNECTION_CONFIRM: // DMS_MB_ADB_CONNECT_CONFIRM
                                    log = pageHome.GetLangText("tcc.device.manager.message.box.adb.connect.confirm", serial);
                                    break;
                                case Constants.MSG_BOX_DEVICE_ADB_STATUS_UNAUTHORIZED: // DMS_MB_ADB_REQUEST_AUTH
                                    log = pageHome.GetLangText("tcc.device.manager.message.box.adb.request.auth", serial);
                                    break;
                                case Constants.MSG_BOX_DEVICE_ADB_SHELL_INPUT_ENABLE: // DMS_MB_SIMULATED_CONFIRM
                                    log = pageHome.GetLangText("tcc.device.manager.message.box.simulated.confirm", serial);
                                    break;
                                case Constants.MSG_BOX_DEVICE_INSTALL_FAILED_USER_RESTRICTED: // DMS_MB_INSTALL_PERMISSION
                                    log = pageHome.GetLangText("tcc.device.manager.message.box.install.permission", serial);
                                    break;
                                case Constants.MSG_BOX_DEVICE_USB_DEBUG_ENABLE: // DMS_MB_USB_DEBUG_REQUEST
                                    log = pageHome.GetLangText("tcc.device.manager.message.box.usb.debug.request", serial);
                                    break;
                                case Constants.MSG_BOX_HOST_DRIVER_INSTALL_CONFIRM: // DMS_MB_INSTALL_DRIVER
                                    log = pageHome.GetLangText("tcc.device.manager.message.box.install.driver", serial);
                                    break;
                                case Constants.MSG_BOX_DEVICE_ADB_STATUS_OFFLINE: // DMS_MB_DEVICE_OFFLINE
                                    log = pageHome.GetLangText("tcc.device.manager.message.box.device.offline", serial);
                                    break;
                                case Constants.MSG_BOX_HOST_ADB_INIT_ERROR: // DMS_MB_ADB_INIT_ERROR
                                    log = pageHome.GetLangText("tcc.device.manager.message.box.adb.init.error", serial);
                                    break;
                                case Constants.MSG_BOX_DEVICE_THREE_FINGER_SCREENSHOT_DISABLE: // DMS_MB_THREE_FINGER_DISABLE
                                    log = pageHome.GetLangText("tcc.device.manager.message.box.device.three.finger.disable", serial);
                                    break;
                            }
                        }
                        break;
                    // New USB device: VID and PID come back as four hex digits and are passed with
                    // the serial as format arguments.
                    case Constants.UM_USB_DEVICE_ARRIVAL:
                        System.Console.Write("protocol >>> UM_USB_DEVICE_ARRIVAL");
                        if (lParam != 0)
                        {
                            serial = GetUSBSerial(lParam);
                            log = pageHome.GetLangText("tcc.device.manager.message.usb.device.arrival", new object[] { GetVid(lParam), GetPid(lParam), serial }, serial);
                        }
                        break;
                    case Constants.UM_USB_DEVICE_REMOVE:
                        System.Console.Write("protocol >>> UM_USB_DEVICE_REMOVE");
                        if (lParam != 0)
                        {
                            // Marks the message offline so ShowDeviceInfo removes the device's
                            // state entry rather than adding one.
                            offline = true;
                            serial = GetUSBSerial(lParam);
                            log = pageHome.GetLangText("tcc.device.manager.message.usb.device.remove", new object[] { GetVid(lParam), GetPid(lParam), serial }, serial);
                            ShowDeviceInfo(offline, serial, log);
                        }
                        break;
                    // Scan progress is global: serial is never read in this case, so its text
                    // always ends up in ShowAdbStateInfo.
                    case Constants.UM_USB_SCAN:
                        System.Console.Write("protocol >>> UM_USB_SCAN");
                        if (lParam != 0)
                        {
                            short ws = this.LOshort(wParam);
                            if (ws == Constants.MSG_WPARAM_RUNNING)
                            {
                                log = pageHome.GetLangText("tcc.device.manager.message.usb.scan.running", serial);
                            }
                            else if (ws == Constants.MSG_WPARAM_COMPLETED)
                            {
                                // On completion lParam holds two 16-bit counts, low half first;
                                // for example, 0x00020003 is formatted as 3 and 2.
                                log = pageHome.GetLangText("tcc.device.manager.message.usb.scan.completed", new object[] { lParam & ushort.MaxValue, (lParam >> 16) & ushort.MaxValue }, serial);
                                // A zero high half replaces the completed text with the not-found
                                // text and shows the device list instead of the loading page; for
                                // example, lParam 0x00000004 reports not found although its low
                                // half is 4.
                                if (((lParam >> 16) & ushort.MaxValue) == 0)
                                {
                                    log = pageHome.GetLangText("tcc.device.manager.message.usb.scan.nofound", serial);
                                    showLoading = false;
                                }
                            }
                            else if (ws == Constants.MSG_WPARAM_FAILED)
                            {
                                log = pageHome.GetLangText("tcc.device.manager.message.usb.scan.failed", serial);
                            }
                        }
                        break;
                    // ADB start-up is handled without an lParam check and serial stays null, so
                    // every outcome goes to the global state view.
                    case Constants.UM_ADB_INIT:
                        System.Console.Write("protocol >>> UM_ADB_INIT");
                        {
                            int wr = this.HIshort(wParam);
                            string ws_result = RetCodeToString(wr);
                            short ws = this.LOshort(wParam);
                            if (ws == Constants.MSG_WPARAM_RUNNING)
                            {
                                log = pageHome.GetLangText("tcc.device.manager.message.adb.init.running", serial);
                            }
                            else if (ws == Constants.MSG_WPARAM_COMPLETED)
                            {
                                log = pageHome.GetLangText("tcc.device.manager.message.adb.init.completed", new object[] { pageHome.DefaultADBPath }, serial);
                            }
                            else
                            {
                                // On failure the failed text is set first, then one fallback is
                                // tried: from ADB_1_PATH the page switches to ADB_2_PATH and
                                // restarts the device manager, replacing the text with a switch
                                // success or failure message.
                                log = pageHome.GetLangText("tcc.device.manager.message.adb.init.failed", new object[] { ws_result }, serial);
                                String try_it_adb = pageHome.DefaultADBPath;
                                // Any other current path, including ADB_2_PATH after an earlier
                                // switch, gets a message box and the break leaves the switch with
                                // the failed text still set, so a second failure after switching
                                // does not switch back again.
                                if (try_it_adb == PageHome.ADB_1_PATH)
                                {
                                    try_it_adb = PageHome.ADB_2_PATH;
                                    pageHome.DefaultADBPath = try_it_adb;
                                }
                                else
                                {
                                    Utils.MessageBoxEx.Show("Start ADB failed.");
                                    break;
                                }
                                // The running manager is stopped before the new path is applied
                                // and the manager is started again; a nonzero return from
                                // StartDeviceManager is treated as failure.
                                pageHome.deviceManagerAPI.Stop();
                                pageHome.deviceManagerAPI.SetADBPath(try_it_adb);
                                int dms_ret = pageHome.StartDeviceManager();
                                if (dms_ret != 0)
                                {
                                    log = pageHome.GetLangText("tcc.device.manager.message.adb.init.switch.failed", serial);
                                    Utils.MessageBoxEx.Show("Start device manager failed.");
                                }
                                else
                                {
                                    log = pageHome.GetLangText("tcc.device.manager.message.adb.init.switch.success", serial);
                                }
                            }
                        }
                        break;
                    // Driver install progress: serial is not read, so the text is shown as global
                    // state even though lParam must be nonzero.
                    case Constants.UM_ADB_DRIVER_INST:
                        System.Console.Write("protocol >>> UM_ADB_DRIVER_INST");
                        if (lParam != 0)
                        {
                            int wr = this.HIshort(wParam);
                            string ws_result = RetCodeToString(wr);
                            short ws = this.LOshort(wParam);
                            if (ws == Constants.MSG_WPARAM_RUNNING)
                            {
                                log = pageHome.GetLangText("tcc.device.manager.message.adb.driver.inst.running", serial);
                            }
                            else if (ws == Constants.MSG_WPARAM_COMPLETED)
                            {
                                log = pageHome.GetLangText("tcc.device.manager.message.adb.driver.inst.completed", serial);
                            }
                            else
                            {
                                log = pageHome.GetLangText("tcc.device.manager.message.adb.driver.inst.failed", new object[] { ws_result }, serial);
                            }
                        }
                        break;
                    // Follows the USB scan case but has no lParam check, and every status other
                    // than running or completed reports failure.
                    case Constants.UM_ADB_SCAN:
                        System.Console.Write("protocol >>> UM_ADB_SCAN");
                        {
                            short ws = this.LOshort(wParam);
                            if (ws == Constants.MSG_WPARAM_RUNNING)
                            {
                                log = pageHome.GetLangText("tcc.device.manager.message.adb.scan.running", serial);
                                // Already the default; a running scan keeps the loading page.
                                showLoading = true;
                            }
                            else if (ws == Constants.MSG_WPARAM_COMPLETED)
                            {
                                // Same packing as the USB scan: both 16-bit halves of lParam are
                                // format arguments, and a zero high half switches to the not-found
                                // text.
                                log = pageHome.GetLangText("tcc.device.manager.message.adb.scan.completed", new object[] { lParam & ushort.MaxValue, (lParam >> 16) & ushort.MaxValue }, serial);
                                if (((lParam >> 16) & ushort.MaxValue) == 0)
                                {
                                    log = pageHome.GetLangText("tcc.device.manager.message.adb.scan.nofound", serial);
                                    showLoading = false;
                                }
                            }
                            else
                            {
                                log = pageHome.GetLangText("tcc.device.manager.message.adb.scan.failed", serial);
                            }
                        }
                        break;
                    // Forward progress: only the low 16 bits of lParam are shown, and with no
                    // serial the text goes to the global view; for example, lParam 0x00011F90
                    // shows 8080.
                    case Constants.UM_ADB_FORWARD:
                        System.Console.Write("protocol >>> UM_ADB_FORWARD");
                        if (lParam != 0)
                        {
                            short ws = this.LOshort(wParam);
                            if (ws == Constants.MSG_WPARAM_RUNNING)
                            {
                                log = pageHome.GetLangText("tcc.device.manager.message.adb.forward.running", new object[] { lParam & ushort.MaxValue }, serial);
                            }
                            else if (ws == Constants.MSG_WPARAM_COMPLETED)
                            {
                                log = pageHome.GetLangText("tcc.device.manager.message.adb.forward.completed", new object[] { lParam & ushort.MaxValue }, serial);
                            }
                            else
                            {
                                log = pageHome.GetLangText("tcc.device.manager.message.adb.forward.failed", new object[] { lParam & ushort.MaxValue }, serial);
                            }
                        }
                        break;
                    // Per-device property reading. Like the install, start, setup, active and
                    // restart cases below, it reads the serial from the handle so the text lands
                    // on that device's entry, and any status other than running or completed is a
                    // failure with the decoded return code.
                    case Constants.UM_PROPERTIES_INIT:
                        System.Console.Write("protocol >>> UM_PROPERTIES_INIT");
                        if (lParam != 0)
                        {
                            serial = GetUSBSerial(lParam);
                            short wr = this.HIshort(wParam);
                            string ws_result = RetCodeToString(wr);
                            short ws = this.LOshort(wParam);
                            if (ws == Constants.MSG_WPARAM_RUNNING)
                            {
                                log = pageHome.GetLangText("tcc.device.manager.message.properties.init.running", serial);
                            }
                            else if (ws == Constants.MSG_WPARAM_COMPLETED)
                            {
                                log = pageHome.GetLangText("tcc.device.manager.message.properties.init.completed", serial);
                            }
                            else
                            {
                                log = pageHome.GetLangText("tcc.device.manager.message.properties.init.failed", new object[] { ws_result }, serial);
                            }
                        }
                        break;
                    // Service install step for one device; the failure text includes the decoded
                    // return code.
                    case Constants.UM_SERVICE_INSTALL:
                        System.Console.Write("protocol >>> UM_SERVICE_INSTALL");
                        if (lParam != 0)
                        {
                            int wr = this.HIshort(wParam);
                            string ws_result = RetCodeToString(wr);
                            serial = GetUSBSerial(lParam);
                            short ws = this.LOshort(wParam);
                            if (ws == Constants.MSG_WPARAM_RUNNING)
                            {
                                log = pageHome.GetLangText("tcc.device.manager.message.service.install.running", serial);
                            }
                            else if (ws == Constants.MSG_WPARAM_COMPLETED)
                            {
                                log = pageHome.GetLangText("tcc.device.manager.message.service.install.completed", serial);
                                // Besides the UI text, writes an end-of-installation line to Log
                                // for this serial.
                                Log.Info("[InstallApk] [" + serial + "] End Installation.");
                            }
                            else
                            {
                                log = pageHome.GetLangText("tcc.device.manager.message.service.install.failed", new object[] { ws_result }, serial);
                            }
                        }
                        break;
                    // Daemon install uses the same three-way status split as the service cases.
                    case Constants.UM_DAEMON_INSTALL:
                        System.Console.Write("protocol >>> UM_DAEMON_INSTALL");
                        if (lParam != 0)
                        {
                            int wr = this.HIshort(wParam);
                            string ws_result = RetCodeToString(wr);
                            serial = GetUSBSerial(lParam);
                            short ws = this.LOshort(wParam);
                            if (ws == Constants.MSG_WPARAM_RUNNING)
                            {
                                log = pageHome.GetLangText("tcc.device.manager.message.daemon.install.running", serial);
                            }
                            else if (ws == Constants.MSG_WPARAM_COMPLETED)
                            {
                                log = pageHome.GetLangText("tcc.device.manager.message.daemon.install.completed", serial);
                            }
                            else
                            {
                                log = pageHome.GetLangText("tcc.device.manager.message.daemon.install.failed", new object[] { ws_result }, serial);
                            }
                        }
                        break;
                    case Constants.UM_SERVICE_START:
                        System.Console.Write("protocol >>> UM_SERVICE_START");
                        if (lParam != 0)
                        {
                            int wr = this.HIshort(wParam);
                            string ws_result = RetCodeToString(wr);
                            serial = GetUSBSerial(lParam);
                            short ws = this.LOshort(wParam);
                            if (ws == Constants.MSG_WPARAM_RUNNING)
                            {
                                log = pageHome.GetLangText("tcc.device.manager.message.service.start.running", serial);
                            }
                            else if (ws == Constants.MSG_WPARAM_COMPLETED)
                            {
                                log = pageHome.GetLangText("tcc.device.manager.message.service.start.completed", serial);
                            }
                            else
                            {
                                log = pageHome.GetLangText("tcc.device.manager.message.service.start.failed", new object[] { ws_result }, serial);
                            }
                        }
                        break;
                    case Constants.UM_SERVICE_SETUP:
                        System.Console.Write("protocol >>> UM_SERVICE_SETUP");
                        if (lParam != 0)
                        {
                            int wr = this.HIshort(wParam);
                            string ws_result = RetCodeToString(wr);
                            serial = GetUSBSerial(lParam);
                            short ws = this.LOshort(wParam);
                            if (ws == Constants.MSG_WPARAM_RUNNING)
                            {
                                log = pageHome.GetLangText("tcc.device.manager.message.service.setup.running", serial);
                            }
                            else if (ws == Constants.MSG_WPARAM_COMPLETED)
                            {
                                log = pageHome.GetLangText("tcc.device.manager.message.service.setup.completed", serial);
                            }
                            else
                            {
                                log = pageHome.GetLangText("tcc.device.manager.message.service.setup.failed", new object[] { ws_result }, serial);
                            }
                        }
                        break;
                    case Constants.UM_SERVICE_ACTIVE:
                        System.Console.Write("protocol >>> UM_SERVICE_ACTIVE");
                        if (lParam != 0)
                        {
                            int wr = this.HIshort(wParam);
                            string ws_result = RetCodeToString(wr);
                            serial = GetUSBSerial(lParam);
                            short ws = this.LOshort(wParam);
                            if (ws == Constants.MSG_WPARAM_RUNNING)
                            {
                                log = pageHome.GetLangText("tcc.device.manager.message.service.active.running", serial);
                            }
                            else if (ws == Constants.MSG_WPARAM_COMPLETED)
                            {
                                log = pageHome.GetLangText("tcc.device.manager.message.service.active.completed", serial);
                            }
                            else
                            {
                                log = pageHome.GetLangText("tcc.device.manager.message.service.active.failed", new object[] { ws_result }, serial);
                            }
                        }
                        break;
                    case Constants.UM_SERVICE_RESTART:
                        System.Console.Write("protocol >>> UM_SERVICE_RESTART");
                        if (lParam != 0)
                        {
                            int wr = this.HIshort(wParam);
                            string ws_result = RetCodeToString(wr);
                            serial = GetUSBSerial(lParam);
                            short ws = this.LOshort(wParam);
                            if (ws == Constants.MSG_WPARAM_RUNNING)
                            {
                                log = pageHome.GetLangText("tcc.device.manager.message.service.restart.running", serial);
                            }
                            else if (ws == Constants.MSG_WPARAM_COMPLETED)
                            {
                                log = pageHome.GetLangText("tcc.device.manager.message.service.restart.completed", serial);
                            }
                            else
                            {
                                log = pageHome.GetLangText("tcc.device.manager.message.service.restart.failed", new object[] { ws_result }, serial);
                            }
                        }
                        break;
                    // This case has no lParam check. GetUSBSerial returns null for 0, so a zero
                    // lParam still produces text, sent to the global view instead of a device
                    // entry.
                    case Constants.UM_DAEMON_VERSION_CHECK:
                        System.Console.Write("protocol >>> UM_DAEMON_VERSION_CHECK");
                        {
                            int wr = this.HIshort(wParam);
                            string ws_result = RetCodeToString(wr);
                            serial = GetUSBSerial(lParam);
                            short ws = this.LOshort(wParam);
                            if (ws == Constants.MSG_WPARAM_RUNNING)
                            {
                                log = pageHome.GetLangText("tcc.device.manager.message.daemon.version.check.running", serial);
                            }
                            else if (ws == Constants.MSG_WPARAM_COMPLETED)
                            {
                                log = pageHome.GetLangText("tcc.device.manager.message.daemon.version.check.completed", serial);
                            }
                            else
                            {
                                log = pageHome.GetLangText("tcc.device.manager.message.daemon.version.check.failed", new object[] { ws_result }, serial);
                            }
                        }
                        break;
                    case Constants.UM_DAEMON_START:
                        System.Console.Write("protocol >>> UM_DAEMON_START");
                        if (lParam != 0)
                        {
                            int wr = this.HIshort(wParam);
                            string ws_result = RetCodeToString(wr);
                            serial = GetUSBSerial(lParam);
                            short ws = this.LOshort(wParam);
                            if (ws == Constants.MSG_WPARAM_RUNNING)
                            {
                                log = pageHome.GetLangText("tcc.device.manager.message.daemon.start.running", serial);
                            }
                            else if (ws == Constants.MSG_WPARAM_COMPLETED)
                            {
                                log = pageHome.GetLangText("tcc.device.manager.message.daemon.start.completed", serial);
                            }
                            else
                            {
                                log = pageHome.GetLangText("tcc.device.manager.message.daemon.start.failed", new object[] { ws_result }, serial);
                            }
                        }
                        break;
                    // Service version check uses the same status split and per-device routing as
                    // the other service cases.
                    case Constants.UM_SERVICE_VERSION_CHECK:
                        System.Console.Write("protocol >>> UM_SERVICE_VERSION_CHECK");
                        if (lParam != 0)
                        {
                            int wr = this.HIshort(wParam);
                            string ws_result = RetCodeToString(wr);
                            serial = GetUSBSerial(lParam);
                            short ws = this.LOshort(wParam);
                            if (ws == Constants.MSG_WPARAM_RUNNING)
                            {
                                log = pageHome.GetLangText("tcc.device.manager.message.service.version.check.running", serial);
                            }
                            else if (ws == Constants.MSG_WPARAM_COMPLETED)
                            {
                                log = pageHome.GetLangText("tcc.device.manager.message.service.version.check.completed", serial);
                            }
                            else
                            {
                                log = pageHome.GetLangText("tcc.device.manager.message.service.version.check.failed", new object[] { ws_result }, serial);
                            }
                        }
                        break;
                    // Second daemon start uses the same status split and per-device routing.
                    case Constants.UM_DAEMON2_START:
                        System.Console.Write("protocol >>> UM_DAEMON2_START");
                        if (lParam != 0)
                        {
                            int wr = this.HIshort(wParam);
                            string ws_result = RetCodeToString(wr);
                            serial = GetUSBSerial(lParam);
                            short ws = this.LOshort(wParam);
                            if (ws == Constants.MSG_WPARAM_RUNNING)
                            {
                                log = pageHome.GetLangText("tcc.device.manager.message.daemon2.start.running", serial);
                            }
                            else if (ws == Constants.MSG_WPARAM_COMPLETED)
                            {
                                log = pageHome.GetLangText("tcc.device.manager.message.daemon2.start.completed", serial);
                            }
                            else
                            {
                                log = pageHome.GetLangText("tcc.device.manager.message.daemon2.start.failed", new object[] { ws_result }, serial);
                            }
                        }
                        break;
                    // ADB-level removal is handled like the USB removal: the serial is marked
                    // offline so its entry is removed.
                    case Constants.UM_ADB_DEVICE_REMOVE:
                        System.Console.Write("protocol >>> UM_ADB_DEVICE_REMOVE");
                        if (lParam != 0)
                        {
                            offline = true;
                            serial = GetUSBSerial(lParam);
                            log = pageHome.GetLangText("tcc.device.manager.message.adb.device.remove", new object[] { GetVid(lParam), GetPid(lParam), serial }, serial);
                            ShowDeviceInfo(offline, serial, log);
                        }
                        break;
                    // lParam is a device list here, not a device. Each entry's status is shown
                    // inside the loop, because after the switch the shared serial and log hold
                    // only the last device.
                    case Constants.UM_ADB_DEVICE_CHANGE:
                        System.Console.Write("protocol >>> UM_ADB_DEVICE_CHANGE");
                        if (lParam != 0)
                        {
                            // A negative length skips the loop and leaves showLoading unchanged. A
                            // zero length runs no iterations and leaves log null, so nothing is
                            // shown.
                            int num = DLL.DeviceListAPI.DeviceListLength(lParam);
                            if (num >= 0)
                            {
                                for (int i = 0; i < num; i++)
                                {
                                    uint hAdvDevice = DLL.DeviceListAPI.DeviceListGetByIndex(lParam, i);
                                    // Zero handles are skipped, so an empty entry neither shows
                                    // text nor overwrites the previous device's serial.
                                    if (hAdvDevice == 0) { continue; }
                                    serial = GetUSBSerial(hAdvDevice);
                                    // Checks run in order: interface disabled, then driver not
                                    // installed, then driver not started, otherwise started; the
                                    // first check that fails picks the text.
                                    log = !DLL.DeviceAPI.DeviceIsInterfaceEnabled(hAdvDevice) ? pageHome.GetLangText("tcc.device.manager.message.adb.device.change.adb.disabled", serial) : !DLL.DeviceAPI.DeviceIsDriverInstalled(hAdvDevice) ? pageHome.GetLangText("tcc.device.manager.message.adb.device.change.driver.not.inst", serial) : !DLL.DeviceAPI.DeviceIsDriverStarted(hAdvDevice) ? pageHome.GetLangText("tcc.device.manager.message.adb.device.change.driver.not.started", serial) : pageHome.GetLangText("tcc.device.manager.message.adb.device.change.driver.started", serial);
                                    ShowDeviceInfo(offline, serial, log);
                                }
                                // This matters only if the last processed entry had no serial,
                                // because that is the only way this case reaches ShowAdbStateInfo
                                // after the switch.
                                showLoading = false;
                            }
                        }
                        break;
                    // Same list handling and text keys as the ADB change case, applied to the USB
                    // device list.
                    case Constants.UM_USB_DEVICE_CHANGE:
                        System.Console.Write("protocol >>> UM_USB_DEVICE_CHANGE");
                        if (lParam != 0)
                        {
                            int num = DLL.DeviceListAPI.DeviceListLength(lParam);
                            if (num >= 0)
                            {
                                for (int i = 0; i < num; i++)
                                {
                                    uint hAdvDevice = DLL.DeviceListAPI.DeviceListGetByIndex(lParam, i);
                                    if (hAdvDevice == 0) { continue; }
                                    serial = GetUSBSerial(hAdvDevice);
                                    log = !DLL.DeviceAPI.DeviceIsInterfaceEnabled(hAdvDevice) ? pageHome.GetLangText("tcc.device.manager.message.adb.device.change.adb.disabled", serial) : !DLL.DeviceAPI.DeviceIsDriverInstalled(hAdvDevice) ? pageHome.GetLangText("tcc.device.manager.message.adb.device.change.driver.not.inst", serial) : !DLL.DeviceAPI.DeviceIsDriverStarted(hAdvDevice) ? pageHome.GetLangText("tcc.device.manager.message.adb.device.change.driver.not.started", serial) : pageHome.GetLangText("tcc.device.manager.message.adb.device.change.driver.started", serial);
                                    ShowDeviceInfo(offline, serial, log);
                                }
                                showLoading = false;
                            }
                        }
                        break;
                    // Unlisted messages leave log null, so nothing is logged or shown.
                    default:
                        break;
                }
                // A serial sends the text to that device's entry, or removes the entry when
                // offline was set.
                if (!string.IsNullOrEmpty(serial) && !string.IsNullOrEmpty(log))
                {
                    System.Console.WriteLine("  " + serial + "  >>>>>> " + log);
                    ShowDeviceInfo(offline, serial, log);
                }
                // No serial sends the text to the page-wide state line; the two conditions exclude
                // each other, so at most one of these blocks runs.
                if (string.IsNullOrEmpty(serial) && !string.IsNullOrEmpty(log))
                {
                    System.Console.WriteLine("  serial=no received >>>>>> " + log);
                    ShowAdbStateInfo(showLoading, log);
                }
            }
            // ret is never assigned after its declaration, so the callback reports 0 for every
            // message.
            return ret;

        }
        /// <summary>
        /// Per-device view: logs the text, then removes the serial's state when offline or adds or
        /// updates it with the text otherwise. The early return keeps a removed device from being
        /// added back.
        /// </summary>
        private void ShowDeviceInfo(bool deviceOffline, string serial, string _status)
        {
            Log.Info("[DMS_CALL] Msg: " + serial + " " + _status);
            if (deviceOffline)
            {
                pageHome.RemoveDeviceState(serial);
                return;
            }
            pageHome.AddOrUpdateDeviceStateByADB(serial, _status);
        }
        /// <summary>
        /// Page-wide view: picks the loading page or the device list from showLoading, then sets
        /// the state text.
        /// </summary>
        private void ShowAdbStateInfo(bool showLoading, string _status)
        {
            Log.Info("[DMS_CALL] Msg: " + _status);
            if (showLoading)
            {
                pageHome.ShowLoadingPage();
            }
            else
            {
                pageHome.ShowDeviceListPage();
            }
            pageHome.UpdateStateTextUI(_status);
        }
        /// <summary>
        /// Low 16 bits as a signed short; a low half of 0xFFFF comes back as -1, and the status
        /// constants are compared against this short.
        /// </summary>
        private short LOshort(uint value)
        {
            return (short)(value & ushort.MaxValue);
        }
        /// <summary>
        /// High 16 bits as a signed short. The cast to int makes the shift arithmetic, and the
        /// short cast keeps only the top half; for example, 0x00050002 gives 5 and 0xFFFE0000 gives
        /// -2.
        /// </summary>
        private short HIshort(uint value)
        {
            return (short)((int)value >> 16);
        }
        /// <summary>
        /// Maps a return code from the high half of wParam to short English text for the failure
        /// messages. Codes are tested in sequence, and any value that matches none of them becomes
        /// Unknown.
        /// </summary>
        private string RetCodeToString(int retcode)
        {
            if (retcode == Constants.RETCODE_COMPLETED)
            {
                return "completed";
            }
            if (retcode == Constants.RETCODE_RUNNING)
            {
                return "running";
            }
            if (retcode == Constants.RETCODE_TIMEOUT)
            {
                return "timeout";
            }
            if (retcode == Constants.RETCODE_TERMINATED)
            {
                return "teminated";
            }
            if (retcode == Constants.RETCODE_ERROR)
            {
                return "error";
            }
            if (retcode == Constants.RETCODE_INVALID_PARAM)
            {
                return "invalid parameter";
            }
            if (retcode == Constants.RETCODE_MEMORY_NOT_ENOUGH)
            {
                return "memory not enough";
            }
            if (retcode == Constants.RETCODE_MAX_LIMIT)
            {
                return "maximum limit";
            }
            if (retcode == Constants.RETCODE_NOT_FOUND)
            {
                return "not found";
            }
            if (retcode == Constants.RETCODE_NOT_EXIST)
            {
                return "not exist";
            }
            if (retcode == Constants.RETCODE_ALREADY_EXIST)
            {
                return "already exist";
            }
            if (retcode == Constants.RETCODE_UNEXPECTED_INPUT)
            {
                return "unexpected input";
            }
            if (retcode == Constants.RETCODE_UNEXPECTED_OUTPUT)
            {
                return "unexpected output";
            }
            if (retcode == Constants.RETCODE_PROCESS_EXCEPTION)
            {
                return "process exception";
            }
            if (retcode == Constants.RETCODE_ABORT)
            {
                return "abort";
            }
            return "Unknown";
        }
        /// <summary>
        /// Vendor ID of the device handle as four uppercase hex digits; for example, 0x1A2B becomes
        /// 1A2B and 0x5 becomes 0005. A zero handle gives null.
        /// </summary>
        private string GetVid(uint lParam)
        {
            if (lParam == 0U)
            {
                return null;
            }
            return DLL.DeviceAPI.DeviceGetVid(lParam).ToString("X4");
        }
        /// <summary>
        /// Product ID, formatted the same way as GetVid; a zero handle gives null.
        /// </summary>
        private string GetPid(uint lParam)
        {
            if (lParam == 0U)
            {
                return null;
            }
            return DLL.DeviceAPI.DeviceGetPid(lParam).ToString("X4");
        }
        /// <summary>
        /// The string getters here share one pattern: a zero handle gives null, otherwise the
        /// native pointer from DLL.DeviceAPI is turned into a string by
        /// Utils.StringUtil.GetStringFromIntPtr.
        /// </summary>
        private string GetProductName(uint lParam)
        {
            if (lParam == 0U)
            {
                return null;
            }
            return Utils.StringUtil.GetStringFromIntPtr(DLL.DeviceAPI.DeviceGetProductName(lParam));
        }
        private string GetProductManufacturer(uint lParam)
        {
            if (lParam == 0U)
            {
                return null;
            }
            return Utils.StringUtil.GetStringFromIntPtr(DLL.DeviceAPI.DeviceGetProductManufacturer(lParam));
        }
        private string GetProductModel(uint lParam)
        {
            if (lParam == 0U)
            {
                return null;
            }
            return Utils.StringUtil.GetStringFromIntPtr(DLL.DeviceAPI.DeviceGetProductModel(lParam));
        }
        private string GetADBSerial(uint lParam)
        {
            if (lParam == 0U)
            {
                return null;
            }
            return Utils.StringUtil.GetStringFromIntPtr(DLL.DeviceAPI.DeviceGetADBSerial(lParam));
        }
        /// <summary>
        /// Gives the serial that keys every per-device update. It returns null for 0 and also for
        /// 1, so such values send the message to the global state view instead of a device entry.
        /// </summary>
        private string GetUSBSerial(uint lParam)
        {
            if (lParam == 0U)
            {
                return null;
            }
            if (lParam == 1U)
            {
                return null;
            }
            return Utils.StringUtil.GetStringFromIntPtr(DLL.DeviceAPI.DeviceGetUSBSerial(lParam));
        }

    }
}
