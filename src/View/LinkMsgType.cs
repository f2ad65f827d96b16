/*
 * Defines three link message kinds: plain string, appended string and URL.
 */
namespace NorriTia.View
{
    public enum LinkMsgType
    {
        Str,
        StrAppend,
        Url
    }
}
