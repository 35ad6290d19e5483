using FreshMvvm;
using ixvaTec.Models;
using Syncfusion.Data;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ixvaTec
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class cwWorkoutLogs : ContentView
    {
    }
}
