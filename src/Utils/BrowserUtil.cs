using System.Diagnostics;

namespace NorriTia.Utils
{
    class BrowserUtil
    {
        public static void OpenDefaultBrowser(string url)
        {
            Process.Start(new ProcessStartInfo(url) { UseShellExecute = true });
        }
    }
}
