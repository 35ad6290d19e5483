/*
 * Hosts a swipeable workout-log list and passes a long-pressed row to the page model's
 * DeleteClick. The swipe handlers set and clear a shared isSwiping flag so that a hold during a
 * swipe is ignored.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Syncfusion.ListView.XForms;
using FFImageLoading.Transformations;
using Fitness.Shared.Database.Akavache;
using System.Windows.Input;
using Syncfusion.SfDataGrid.XForms;
using FFImageLoading.Svg.Forms;

namespace ixvaTec
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class cwWorkoutLogs : ContentView
    {
        public SfListView ListWorkouts { get; internal set; }

        public cwWorkoutLogs()
        {
            InitializeComponent();

            ListWorkouts = this.list;

        }

        public bool isSwiping { get; set; }
        private void ListView_Swiping(Object sender, SwipingEventArgs e)
        {
            isSwiping = true;
            // The threshold depends on the device: 250 on phones, 300 on tablets, 350 on any other
            // idiom.
            int size = (Xamarin.Forms.Device.Idiom == TargetIdiom.Phone) ? 250 : (Xamarin.Forms.Device.Idiom == TargetIdiom.Tablet) ? 300 : 350;

            // Only the row at index 1 is capped; on a phone, an offset of 260 there is marked
            // handled.
            if (e.ItemIndex == 1)
            {
                if (e.SwipeOffSet > size)
                    e.Handled = true;
            }
        }

        private void ListView_SwipeEnded(Object sender, Syncfusion.ListView.XForms.SwipeEndedEventArgs e)
        {
            isSwiping = false;
            int size = (Xamarin.Forms.Device.Idiom == TargetIdiom.Phone) ? 250 : (Xamarin.Forms.Device.Idiom == TargetIdiom.Tablet) ? 300 : 350;


            if (e.SwipeOffset > size)
            {
                // Offsets past the same threshold snap back without animation.
                list.ResetSwipe(false);
            }
        }

        async void list_ItemHolding(object sender, Syncfusion.ListView.XForms.ItemHoldingEventArgs e)
        {
            if (!isSwiping)
            {

                // The cast throws unless BindingContext is a BasePageModel, and an item that is
                // not a WorkoutLog arrives as null.
                var vm = (BasePageModel)BindingContext;
                var item = e.ItemData as WorkoutLog;
                await vm.DeleteClick(item);
            }
        }
    }
}
