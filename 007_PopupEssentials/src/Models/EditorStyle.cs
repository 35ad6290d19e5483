/*
 * Style type for the popup's text entry, with only BaseStyle's members.
 */
using Xamarin.Forms;

namespace PopupEssentials.Models
{
    public class EditorStyle:BaseStyle
    {
    }
}
