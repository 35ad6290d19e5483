/*
 * Loads this partial class's compiled XAML markup whenever an instance is constructed.
 */
using Xamarin.Forms.Xaml;

namespace ixvaTec.ResDics
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ModalStyles
    {
        public ModalStyles()
        {
            InitializeComponent();
        }
    }
}
