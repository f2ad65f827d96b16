using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using QRCoder;

namespace NorriTia.Utils
{
    class QRCodeUtils
    {
        /// <summary>
        /// PNG bytes of the QR code of text, with logo in its middle when withLogo is set.
        /// </summary>
        public static byte[] GenerQrCode(string text, bool withLogo, Bitmap logo)
        {
            using (QRCodeGenerator generator = new QRCodeGenerator())
            using (QRCodeData data = generator.CreateQrCode(text, QRCodeGenerator.ECCLevel.H))
            using (QRCode code = new QRCode(data))
            using (Bitmap bitmap = code.GetGraphic(5, Color.Black, Color.White, withLogo ? logo : null))
            using (MemoryStream stream = new MemoryStream())
            {
                bitmap.Save(stream, ImageFormat.Png);
                return stream.ToArray();
            }
        }
    }
}
