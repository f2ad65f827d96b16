using System.Windows;

namespace NorriTia.Utils
{
    class MessageBoxEx
    {
        public static MessageBoxResult Show(string text)
        {
            return MessageBox.Show(text);
        }
    }
}
