/*
 * Code-behind for a compiled-XAML page derived from BaseModalPage, adding no logic of its own.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using Syncfusion.XForms.Buttons;


namespace ixvaTec
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BuyProPage : BaseModalPage
    {
        /// <summary>
        /// InitializeComponent builds the XAML-declared controls once the base constructor has run.
        /// </summary>
        public BuyProPage() : base() { InitializeComponent(); }
    }
}
