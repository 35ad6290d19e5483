/*
 * WebView subclass that adds no members or behavior of its own.
 */
using Xamarin.Forms;

namespace ixvaTec.Helpers.Controls
{
    /// <summary>
    /// Custom Xamarin.Forms.WebView.
    /// </summary>
    public class XFWebView : WebView
    {
        public XFWebView()
        {
        }
    }
}
