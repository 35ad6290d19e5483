/*
 * Button style type that adds nothing to the inherited BaseStyle overrides.
 */
using Xamarin.Forms;

namespace PopupEssentials.Models
{
    public class ButtonStyle : BaseStyle
    {
    }
}
