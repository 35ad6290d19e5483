/*
 * Shows workout logs in a Syncfusion list whose swipes stop past an offset set by device idiom
 * (250 phone, 300 tablet, 350 otherwise). Holding an item sends it to the page model's delete
 * call.
 */
using Fitness.Shared;
using Fitness.Shared.Convertors;
using Fitness.Shared.Database.Akavache;
using Syncfusion.ListView.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ixvaTec
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class cwWorkoutLogsHighlights : ContentView
	{
		public SfListView ListWorkouts { get; set; }
		public MainPageModel Vm { get; set; }

		public cwWorkoutLogsHighlights()
		{
			InitializeComponent();
			ListWorkouts = listWorkouts;
		}

		private void listWorkouts_SwipeEnded(object sender, Syncfusion.ListView.XForms.SwipeEndedEventArgs e)
		{
			var delta = Device.Idiom == TargetIdiom.Phone ? 250 :
					Device.Idiom == TargetIdiom.Tablet ? 300 : 350;

			if (e.SwipeOffset > delta)
			{
				// A swipe that ends past the limit, such as 260 on a phone, is reset.
				ListWorkouts?.ResetSwipe(false);
			}
		}
		private void listWorkouts_Swiping(object sender, SwipingEventArgs e)
		{
			var delta = Device.Idiom == TargetIdiom.Phone ? 250 :
				Device.Idiom == TargetIdiom.Tablet ? 300 : 350;

			// Handled is set once the offset passes the limit, such as 310 on a tablet.
			if (e.SwipeOffSet > delta)
				e.Handled = true;
		}

		private async void listWorkouts_ItemHolding(object sender, ItemHoldingEventArgs e)
		{
			// The model is cached after the first hold; the cast throws if the binding context is
			// another type.
			if (Vm == null)
				Vm = (MainPageModel)BindingContext;

			// Non-WorkoutLog items become null and are still passed on.
			var log = e.ItemData as WorkoutLog;

			await Vm.DeleteClick(log);
		}
	}
}
