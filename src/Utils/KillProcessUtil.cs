using System.Diagnostics;

namespace NorriTia.Utils
{
    class KillProcessUtil
    {
        public static void KillTCCProcess()
        {
            Process.GetCurrentProcess().Kill();
        }
    }
}
