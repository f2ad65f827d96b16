using System.Drawing;

namespace NorriTia.Properties
{
    /// <summary>
    /// The logos drawn into SetUpAtsHelp's QR codes, embedded from this folder. The PNGs are
    /// blank placeholders.
    /// </summary>
    internal class Resources
    {
        internal static Bitmap tc => Load("tc.png");

        internal static Bitmap ats => Load("ats.png");

        private static Bitmap Load(string name)
        {
            return new Bitmap(typeof(Resources).Assembly.GetManifestResourceStream("NorriTia.Properties." + name));
        }
    }
}
