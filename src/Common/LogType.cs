/*
 * Defines three severity levels, Info, Warning and Error, with implicit values 0 to 2.
 */
namespace NorriTia.Common
{
    public enum LogType
    {
        Info,
        Warning,
        Error
    }
}
