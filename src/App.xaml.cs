using System.Windows;
using NorriTia.Common;
using NorriTia.Utils;
using NorriTia.Utils.Tcp;

namespace NorriTia
{
    public partial class App : Application
    {
        public static TCPServerSocket serverSocket;

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            LanguageUtil.LoadCurrentLanguage();
            LanguageUtil.ControlLangResources(GlobalData.Config.Lang);
            serverSocket = new TCPServerSocket();
            serverSocket.Initialize(null);
        }
    }
}
