/*
 * Lists nine button style variants with implicit values 0 to 8, so reordering members changes
 * their numbers.
 */
namespace NorriTia.Model.Ext
{
    public enum ButtonType
    {
        Normal,
        Icon,
        Text,
        IconText,
        ImageRe,
        IconBackground,
        PathIcon,
        PathIconText,
        PathIconNoHand
    }
}
