using System.IO;
using System.Windows.Media.Imaging;

namespace NorriTia.Utils
{
    class ImageUtils
    {
        public static BitmapImage ByteArrayToBitmapImage(byte[] bytes)
        {
            BitmapImage image = new BitmapImage();
            using (MemoryStream stream = new MemoryStream(bytes))
            {
                image.BeginInit();
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.StreamSource = stream;
                image.EndInit();
            }
            image.Freeze();
            return image;
        }
    }
}
