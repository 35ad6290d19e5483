/*
 * Constructs a content view whose layout comes from its compiled XAML markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ixvaTec.Pages.ContentViews.Shared
{
  [XamlCompilation(XamlCompilationOptions.Compile)]
  public partial class _workouts : ContentView
  {
    public _workouts()
    {
      // Without this call the XAML-declared child elements are never created.
      InitializeComponent();
    }
  }
}
