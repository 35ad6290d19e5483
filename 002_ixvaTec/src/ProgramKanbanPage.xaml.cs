/*
 * Code-behind for a XAML-compiled Xamarin.Forms page whose constructor builds the layout and
 * reports, rather than throws, any failure in doing so.
 */
using Fitness.Shared.Components;
using ixvaTec.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ixvaTec
{
    [XamlCompilation( XamlCompilationOptions.Compile )]
    public partial class ProgramKanbanPage : ContentPage
    {
        public ProgramKanbanPageModel vm { get; set; }

        public ProgramKanbanPage ()
        {
            try {
                InitializeComponent ();
            } catch( System.Exception e ) {
                // The exception is swallowed after reporting, so the page object still exists even
                // without its layout.
                ExceptionComponent.Report<object>( e, nameof( InitializeComponent ), null, Fitness.Shared.Components.Severity.error, ".ctor", "D:\\a\\1\\s\\ixvaTec\\ixvaTec\\Pages\\Program\\ProgramKanbanPage.xaml.cs", 38 );
            }
        }
    }
}
