/*
 * Style type for the popup's title label, with only BaseStyle's members.
 */
using Xamarin.Forms;
using System.CodeDom.Compiler;

namespace PopupEssentials.Models
{
    public class LabelStyle:BaseStyle
    {
    }
}
