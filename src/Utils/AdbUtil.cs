using System;
using System.Diagnostics;
using System.Text;
using NorriTia.Common;

namespace NorriTia.Utils
{
    class AdbUtil
    {
        /// <summary>
        /// Package of the phone app that the set-password broadcast is sent to.
        /// </summary>
        private const string TC_PACKAGE = "com.valbetec.totalcontrol";

        /// <summary>
        /// Runs the command line through cmd.exe with no window and returns what it printed; a
        /// command still running at the timeout is ended. With redirectError its error output is
        /// returned as well.
        /// </summary>
        public static string RunCmdCommand(string cmd, int timeoutMs, bool redirectError)
        {
            StringBuilder output = new StringBuilder();
            try
            {
                ProcessStartInfo info = new ProcessStartInfo("cmd.exe", "/S /C \"" + cmd + "\"")
                {
                    UseShellExecute = false,
                    CreateNoWindow = true,
                    RedirectStandardOutput = true,
                    RedirectStandardError = redirectError
                };
                using (Process process = new Process { StartInfo = info })
                {
                    DataReceivedEventHandler append = (s, e) =>
                    {
                        if (e.Data != null)
                        {
                            lock (output) { output.AppendLine(e.Data); }
                        }
                    };
                    process.OutputDataReceived += append;
                    process.ErrorDataReceived += append;
                    process.Start();
                    process.BeginOutputReadLine();
                    if (redirectError)
                    {
                        process.BeginErrorReadLine();
                    }
                    if (process.WaitForExit(timeoutMs))
                    {
                        process.WaitForExit();
                    }
                    else
                    {
                        Log.Warning("[AdbUtil] Command timed out after " + timeoutMs + " ms.");
                        process.Kill();
                    }
                }
            }
            catch (Exception e)
            {
                Log.Error("[AdbUtil] Run command failed.", e);
            }
            lock (output) { return output.ToString(); }
        }

        public static string StartTCApp(string adbPath, string serial)
        {
            return RunCmdCommand("\"" + adbPath + "\" -s " + serial + " shell monkey -p " + TC_PACKAGE + " -c android.intent.category.LAUNCHER 1", 5000, true);
        }

        /// <summary>
        /// The device's ro.build.version.sdk, or 0 when it cannot be read.
        /// </summary>
        public static int GetSdkVersion(string adbPath, string serial)
        {
            string result = RunCmdCommand("\"" + adbPath + "\" -s " + serial + " shell getprop ro.build.version.sdk", 5000, false);
            int.TryParse(result.Trim(), out int sdkVersion);
            return sdkVersion;
        }
    }
}
