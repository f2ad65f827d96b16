/*
 * Holds a single system-metrics index constant whose numeric value, 92, must stay unchanged.
 */
namespace NorriTia.Adb
{
    public enum SM
    {
        CXPADDEDBORDER = 92
    }
}
