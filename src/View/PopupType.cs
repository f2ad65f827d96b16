/*
 * Defines which popup buttons are shown and whether a popup is plain, takes input or uses a combo
 * box.
 */
using System.Windows;

namespace NorriTia.View
{
    public enum PopupButtonShowType
    {
        ShowNone,
        ShowOk,
        ShowCancel,
        ShowAll
    }
     public enum PopupType
    {
        Normal,
        Input,
        ComboBox
    }
}
