/*
 * Holds process-wide settings for the application: folder paths under the user's roaming
 * application-data folder, web addresses for version lists, help pages and app downloads, ids for
 * private window messages and their parameters, dialog result codes and return codes. Static
 * initializers build the path fields once, in declaration order, each from fields declared above
 * it. The message ids are offsets from WM_USER, arranged in two ranges that do not overlap. One
 * helper converts the current time to Unix milliseconds.
 */
using System;
using System.IO;

namespace NorriTia.Common
{
    /// <summary>
    /// All members are static, and static field initializers run top to bottom. A new path field
    /// must therefore be declared after every field it concatenates. Otherwise it reads null, which
    /// string concatenation treats as empty.
    /// </summary>
    class Constants
    {
        // globals
        private static string SOFTWARE_NAME = "NorriTia";

        public static int PRODUCT_ID = 20;

        public static bool DeveloperMode = false; // exchange to false when released

        /// <summary>
        /// This is the current user's roaming application-data folder. It must stay above
        /// PARENT_PATH, which reads it during static initialization.
        /// </summary>
        private static string APP_DATA_FOLDER = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);

        /// <summary>
        /// This is the base directory of the current application domain. Unlike the other paths, it
        /// does not lie under the application-data folder.
        /// </summary>
        public static string APP_FOLDER = AppDomain.CurrentDomain.BaseDirectory;

        // \ValbeTec\<SOFTWARE_NAME>\
        public static string PARENT_PATH = APP_DATA_FOLDER + Path.DirectorySeparatorChar //x:\Users\<user name>\AppData\Roaming
           + "ValbeTec" + Path.DirectorySeparatorChar
           + SOFTWARE_NAME + Path.DirectorySeparatorChar;

        // \ValbeTec\<SOFTWARE_NAME>\resource\
        public static string TEMP_RESOURCE_PATH = PARENT_PATH + "resource" + Path.DirectorySeparatorChar;

        // \ValbeTec\<SOFTWARE_NAME>\download\
        public static string DOWNLOAD_PATH = PARENT_PATH + "download" + Path.DirectorySeparatorChar;

        // \ValbeTec\<SOFTWARE_NAME>\log\
        public static string LOG_NAME = "tcc.log";
        /// <summary>
        /// Like the other folder paths, it ends with a separator, so file names can be appended
        /// directly. With a roaming folder R, it is R, then a fixed vendor folder, then NorriTia,
        /// then log, each followed by the separator. DEVICEMANAGER_LOG_FILE appends
        /// DeviceManager.log to it; LOG_NAME is not joined to any path here.
        /// </summary>
        public static string LOG_PATH = PARENT_PATH + "log" + Path.DirectorySeparatorChar;
        public static string DEVICEMANAGER_LOG_FILE = LOG_PATH + "DeviceManager.log";

        // \ValbeTec\<SOFTWARE_NAME>\Config.ini
        private const string CONFIG_FILE_NAME = "Config.ini";
        /// <summary>
        /// CONFIG_FILE_NAME is const, so its value does not depend on declaration order. The config
        /// file sits directly in PARENT_PATH, beside the resource, download and log folders.
        /// </summary>
        public static string CONFIG_FILE = PARENT_PATH + CONFIG_FILE_NAME;

        // VERSION
        public static string GET_VERS_DOMESTIC = "https://support.valbetec.com.cn/tc/apklist/?type=1";
        /// <summary>
        /// Version-list queries differ in their type query value: 1 for the domestic list and 2 for
        /// the international one.
        /// </summary>
        public static string GET_VERS_INTERNATIONALITY = "https://support.valbetec.com/tc/apklist/?type=2";

        public static string GET_NEW_SOFT_VERS_DOMESTIC = "https://support.valbetec.com/tc/apklist/?type=1";
        public static string GET_NEW_SOFT_VERS_INTERNATIONALITY = "https://support.valbetec.com/tc/apklist/?type=2";

        // help
        public static string HELP_PAGE_CN = "https://www.valbetec.com.cn/tc/guide-client/?u=07&t=7";
        /// <summary>
        /// Each page has four variants. CN and EN pick the page language, and the INTER forms use
        /// the international host instead of the domestic one. The tutorial and comparison
        /// addresses below follow the same pattern.
        /// </summary>
        public static string HELP_PAGE_EN = "https://www.valbetec.com.cn/en/tc/guide-client/?u=07&t=7";
        public static string HELP_PAGE_INTER_CN = "https://www.valbetec.com/tc/guide-client/?u=07&t=7";
        public static string HELP_PAGE_INTER_EN = "https://www.valbetec.com/en/tc/guide-client/?u=07&t=7";

        // ACCESSIBILITY TUTORIAL
        public static string ACCESSIBILITY_TUTORIAL_CN = "https://support.valbetec.com.cn/help/connection/cn/qa-27.html";
        public static string ACCESSIBILITY_TUTORIAL_EN = "https://support.valbetec.com.cn/help/connection/en/qa-27.html";
        public static string ACCESSIBILITY_INTER_TUTORIAL_CN = "https://support.valbetec.com/help/connection/cn/qa-27.html";
        public static string ACCESSIBILITY_INTER_TUTORIAL_EN = "https://support.valbetec.com/help/connection/en/qa-27.html";



        // functional comparison
        public static string COMPARISON_CN_URL = "http://support.valbetec.com.cn/help/features/cn/features-ats.html";
        public static string COMPARISON_EN_URL = "http://support.valbetec.com.cn/help/features/en/features-ats.html";
        public static string COMPARISON_INTER_CN_URL = "http://support.valbetec.com/help/features/cn/features-ats.html";
        public static string COMPARISON_INTER_EN_URL = "http://support.valbetec.com/help/features/en/features-ats.html";

        // URL
        public static string ATA_APP_URL = "http://download.valbetec.com.cn/tc/?t=app&o=android&productId=7&v={0}";
        /// <summary>
        /// These are composite format strings. {0} must be filled in, for example with
        /// string.Format, before the address is used. The ATA and ATS forms differ only in the t
        /// query value.
        /// </summary>
        public static string ATA_APP_INTER_URL = "http://download.valbetec.com/tc/?t=app&o=android&productId=7&v={0}";
        public static string ATS_APP_URL = "http://download.valbetec.com.cn/tc/?t=app_ats&o=android&productId=7&v={0}";
        public static string ATS_APP_INTER_URL = "http://download.valbetec.com/tc/?t=app_ats&o=android&productId=7&v={0}";

        // message
        public const int WM_USER = 1024;

        /// <summary>
        /// The private range starts 256 above WM_USER (1024), so UM_MIN is 1280 and
        /// UM_ETH_DEVICE_CHANGE is 1281.
        /// </summary>
        public const int UM_MIN = (WM_USER + 256);
        public const int UM_ETH_DEVICE_CHANGE = (UM_MIN + 1);
        public const int UM_BTH_DEVICE_CHANGE = (UM_MIN + 2);
        public const int UM_ADB_INIT = (UM_MIN + 3);
        public const int UM_USB_DEVICE_ARRIVAL = (UM_MIN + 4);
        public const int UM_USB_DEVICE_REMOVE = (UM_MIN + 5);
        public const int UM_USB_SCAN = (UM_MIN + 6);
        public const int UM_USB_DEVICE_CHANGE = (UM_MIN + 7);
        public const int UM_USB_DRIVER_INST = (UM_MIN + 8);
        public const int UM_ADB_DRIVER_INST = (UM_MIN + 9);
        public const int UM_ADB_DEVICE_ARRIVAL = (UM_MIN + 10);
        public const int UM_ADB_DEVICE_REMOVE = (UM_MIN + 11);
        public const int UM_ADB_SCAN = (UM_MIN + 12);
        public const int UM_ADB_FORWARD = (UM_MIN + 13);
        public const int UM_ADB_DEVICE_CHANGE = (UM_MIN + 14);
        public const int UM_DEVICE_INIT = (UM_MIN + 15);
        public const int UM_PROPERTIES_INIT = (UM_MIN + 16);
        public const int UM_DAEMON_VERSION_CHECK = (UM_MIN + 17);
        public const int UM_DAEMON_INSTALL = (UM_MIN + 18);
        public const int UM_DAEMON_START = (UM_MIN + 19);
        public const int UM_DAEMON_STOP = (UM_MIN + 20);
        public const int UM_DAEMON_RESTART = (UM_MIN + 21);
        public const int UM_DAEMON2_START = (UM_MIN + 22);
        public const int UM_DAEMON2_STOP = (UM_MIN + 23);
        public const int UM_DAEMON2_RESTART = (UM_MIN + 24);
        public const int UM_SERVICE_VERSION_CHECK = (UM_MIN + 25);
        public const int UM_SERVICE_INSTALL = (UM_MIN + 26);
        public const int UM_SERVICE_START = (UM_MIN + 27);
        public const int UM_SERVICE_SETUP = (UM_MIN + 28);
        public const int UM_SERVICE_RESTART = (UM_MIN + 29);
        public const int UM_SERVICE_ACTIVE = (UM_MIN + 30);
        /// <summary>
        /// Offsets 31, 32 and 34 through 127 are unassigned, so a new UM message can take one of
        /// them without a clash.
        /// </summary>
        public const int UM_HTTPDOWNLOAD = (UM_MIN + 33);
        public const int UM_MESSAGE_BOX = (UM_MIN + 128);
        /// <summary>
        /// UM_QUIT and UM_MAX share the value 1535, so a range check against UM_MAX includes the
        /// quit message.
        /// </summary>
        public const int UM_QUIT = (UM_MIN + 255);
        public const int UM_MAX = (UM_MIN + 255);

        /// <summary>
        /// This range starts at 1024 + 513 = 1537, two above UM_MAX, so TM and UM ids cannot
        /// collide. TM_MAX, equal to TM_QUIT, is 1551.
        /// </summary>
        public const int TM_MIN = (WM_USER + 513);
        public const int TM_DEVICECHANGE = (TM_MIN + 0);
        public const int TM_DEVICESCAN = (TM_MIN + 1);
        public const int TM_SERVICE_ACTIVE = (TM_MIN + 2);
        public const int TM_SERVICE_RESTART = (TM_MIN + 3);
        public const int TM_QUIT = (TM_MIN + 14);
        public const int TM_MAX = (TM_MIN + 14);

        /// <summary>
        /// These are wParam status values. NA and START are both 0, so a handler cannot tell them
        /// apart by value alone.
        /// </summary>
        public const int MSG_WPARAM_NA = 0;
        public const int MSG_WPARAM_START = 0;
        public const int MSG_WPARAM_RUNNING = 1;
        public const int MSG_WPARAM_COMPLETED = 2;
        public const int MSG_WPARAM_TIMEOUT = 3;
        public const int MSG_WPARAM_FAILED = 4;
        public const int MSG_WPARAM_TERMINATED = 5;
        public const int MSG_WPARAM_ABORT = 6;
        public const int MSG_WPARAM_USER = 15;

        /// <summary>
        /// Host-side message box kinds run from 1 to 12.
        /// </summary>
        public const int MSG_BOX_HOST_USER_CONFIRM = 1;
        public const int MSG_BOX_HOST_REBOOT = 2;
        public const int MSG_BOX_HOST_APP_RESTART = 3;
        public const int MSG_BOX_HOST_DRIVER_INSTALL_CONFIRM = 4;
        public const int MSG_BOX_HOST_ADB_INIT_ERROR = 5;
        public const int MSG_BOX_HOST_ADB_SERVER_ERROR = 6;
        public const int MSG_BOX_HOST_ADB_COLLISION = 7;
        public const int MSG_BOX_HOST_MEMORY_NOT_ENOUGH = 8;
        public const int MSG_BOX_HOST_STORAGE_NOT_ENOUGH = 9;
        public const int MSG_BOX_HOST_USB_CONNECTION_CONFIRM = 10;
        public const int MSG_BOX_HOST_ADB_CONNECTION_CONFIRM = 11;
        public const int MSG_BOX_HOST_ETH_CONNECTION_CONFIRM = 12;

        /// <summary>
        /// Device-side kinds start at 257, above every host kind. Values 270 to 272 are not
        /// assigned.
        /// </summary>
        public const int MSG_BOX_DEVICE_USER_CONFIRM = 257;
        public const int MSG_BOX_DEVICE_REBOOT = 258;
        public const int MSG_BOX_DEVICE_APP_RESTART = 259;
        public const int MSG_BOX_DEVICE_USB_DEBUG_ENABLE = 260;
        public const int MSG_BOX_DEVICE_USB_DRIVER_INSTALL = 261;
        public const int MSG_BOX_DEVICE_ADB_DRIVER_INSTALL = 262;
        public const int MSG_BOX_DEVICE_ADB_SHELL_INPUT_ENABLE = 263;
        public const int MSG_BOX_DEVICE_ADB_DAEMON_ERROR = 264;
        public const int MSG_BOX_DEVICE_ADB_STATUS_OFFLINE = 265;
        public const int MSG_BOX_DEVICE_ADB_STATUS_EXCEPTION = 266;
        public const int MSG_BOX_DEVICE_ADB_STATUS_UNAUTHORIZED = 267;
        public const int MSG_BOX_DEVICE_MEMORY_NOT_ENOUGH = 268;
        public const int MSG_BOX_DEVICE_STORAGE_NOT_ENOUGH = 269;
        public const int MSG_BOX_DEVICE_INSTALL_FAILED_INSUFFICIENT_STORAGE = 273;
        public const int MSG_BOX_DEVICE_INSTALL_FAILED_USER_RESTRICTED = 274;
        public const int MSG_BOX_DEVICE_INSTALL_CANCELED_BY_USER = 275;
        public const int MSG_BOX_DEVICE_THREE_FINGER_SCREENSHOT_DISABLE = 276;

        /// <summary>
        /// These are private copies of the standard Windows dialog result ids. Here they only
        /// define the MSG_LRESULT values below.
        /// </summary>
        private const int IDOK = 1;
        private const int IDCANCEL = 2;
        private const int IDABORT = 3;
        private const int IDRETRY = 4;
        private const int IDIGNORE = 5;
        private const int IDYES = 6;
        private const int IDNO = 7;

        /// <summary>
        /// Values 1 through 7 equal the matching ID constants, so a Windows dialog result converts
        /// to a MSG_RESULT value unchanged. CLOSE through CONTINUE and TIMEOUT (32000) extend the
        /// set beyond the private ID constants.
        /// </summary>
        public const int MSG_RESULT_DEFAULT = 0;
        public const int MSG_RESULT_OK = 1;
        public const int MSG_RESULT_CANCEL = 2;
        public const int MSG_RESULT_ABORT = 3;
        public const int MSG_RESULT_RETRY = 4;
        public const int MSG_RESULT_IGNORE = 5;
        public const int MSG_RESULT_YES = 6;
        public const int MSG_RESULT_NO = 7;
        public const int MSG_RESULT_CLOSE = 8;
        public const int MSG_RESULT_HELP = 9;
        public const int MSG_RESULT_TRYAGAIN = 10;
        public const int MSG_RESULT_CONTINUE = 11;
        public const int MSG_RESULT_TIMEOUT = 32000;

        /// <summary>
        /// Each value equals the MSG_RESULT value of the same name, taken through the private ID
        /// constants. DEFAULT is 0 in both sets.
        /// </summary>
        public const int MSG_LRESULT_DEFAULT = 0;
        public const int MSG_LRESULT_NO = IDNO;
        public const int MSG_LRESULT_ABORT = IDABORT;
        public const int MSG_LRESULT_CANCEL = IDCANCEL;
        public const int MSG_LRESULT_RETRY = IDRETRY;
        public const int MSG_LRESULT_YES = IDYES;
        public const int MSG_LRESULT_OK = IDOK;
        public const int MSG_LRESULT_IGNORE = IDIGNORE;

        // retrun code
        public const int RETCODE_COMPLETED = 0;
        /// <summary>
        /// Codes 0 to 3 are outcome states and codes -1 down to -12 are error kinds. COMPLETED is
        /// 0, so a success test must compare with 0.
        /// </summary>
        public const int RETCODE_RUNNING = 1;
        public const int RETCODE_TIMEOUT = 2;
        public const int RETCODE_TERMINATED = 3;
        public const int RETCODE_ERROR = -1;
        public const int RETCODE_INVALID_PARAM = -2;
        public const int RETCODE_MEMORY_NOT_ENOUGH = -3;
        public const int RETCODE_MAX_LIMIT = -4;
        public const int RETCODE_NOT_FOUND = -5;
        public const int RETCODE_NOT_EXIST = -6;
        public const int RETCODE_ALREADY_EXIST = -7;
        public const int RETCODE_UNEXPECTED_INPUT = -8;
        public const int RETCODE_UNEXPECTED_OUTPUT = -9;
        public const int RETCODE_PROCESS_EXCEPTION = -10;
        public const int RETCODE_ABORT = -11;
        public const int RETCODE_NOT_IMPLEMENTED = -12;

        /// <summary>
        /// Returns the number of milliseconds since the Unix epoch, measured in UTC.
        /// </summary>
        public static long getCurrentTimeMillis()
        {
            DateTime dateTime = DateTime.Now;
            // Converting to UTC before subtracting keeps the result independent of the local time
            // zone.
            dateTime = dateTime.ToUniversalTime();
            // 621355968000000000 is the tick count of the Unix epoch. A tick is 100 ns, so
            // dividing by 10000 gives milliseconds; for example, 15000000 ticks past the epoch
            // yields 1500.
            return (dateTime.Ticks - 621355968000000000) / 10000;
        }
    }
}
