/*
 * Shows a Syncfusion list of workouts, builds label styles sized to the phone screen when
 * constructed, and exposes the list control through ListWorkouts. The swipe handlers set and clear
 * IsSwiping, and the long-press handler reads it so that a hold during a swipe does nothing. A
 * hold on a workout whose IsOthers is not true is passed to the binding context's DeleteClick, so
 * the BindingContext must be a BasePageModel.
 */
using FreshMvvm;
using Syncfusion.ListView.XForms;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Fitness.Shared.Database.Model;

namespace ixvaTec
{
    [XamlCompilation(XamlCompilationOptions.Compile)]

    public partial class cwWorkouts : ContentView
    {
        public SfListView ListWorkouts { get; set; }

        public cwWorkouts()
        {
            InitializeComponent();
            // Stores the styles in this view's Resources under "lblStyle" and, on small screens
            // only, "NameStyle".
            SizedLayout();
            ListWorkouts = list;
        }

        private void SizedLayout()
        {
            Style lblStyle = new Style(typeof(Label))
            {
                Setters = { new Setter() { Property = Label.TextColorProperty, Value = Color.Gray } },
            };

            // For example, a 4.7-inch screen gets gray 10-point labels plus a bold 14-point name
            // style, while a 6-inch screen gets gray 12-point labels and no NameStyle is set.
            if (App.PhoneSizeInInches >= 3 && App.PhoneSizeInInches < 5)
            {
                lblStyle.Setters.Add(new Setter() { Property = Label.FontSizeProperty, Value = 10 });
                Style NameStyle = new Style(typeof(Label))
                {
                    Setters = { new Setter() { Property = Label.FontSizeProperty, Value = 14 }, new Setter() { Property = Label.FontAttributesProperty, Value = FontAttributes.Bold } },
                };
                this.Resources["NameStyle"] = NameStyle;
            }
            else
            {
                lblStyle.Setters.Add(new Setter() { Property = Label.FontSizeProperty, Value = 12 });
            }

            this.Resources["lblStyle"] = lblStyle;
        }

        public bool IsSwiping { get; set; } = false;

        //In swiping event you can customize the way it need to be swiped based in particular conditions
        void ListView_Swiping(object sender, Syncfusion.ListView.XForms.SwipingEventArgs e)
        {
            IsSwiping = true;

            // Only the item at index 1 is affected: its swipe is marked handled once the offset
            // passes 250.
            if (e.ItemIndex == 1)
            {
                if(e.SwipeOffSet > 250)
                {
                    e.Handled = true;

                }


            }
        }

        void ListView_SwipeEnded(object sender, Syncfusion.ListView.XForms.SwipeEndedEventArgs e)
        {
            IsSwiping = false;
            // The threshold is 250 on phones, 300 on tablets and 350 on any other idiom.
            var offset = Device.Idiom == TargetIdiom.Phone ? 250 : Device.Idiom == TargetIdiom.Tablet ? 300 : 350;
            if (e.SwipeOffset > offset) // To close swiped view
            {
                list.ResetSwipe(false);

            }
        }

        private async void List_ItemHolding(object sender, ItemHoldingEventArgs e)
        {
            if (!IsSwiping)
            {
                var vm = (BasePageModel)this.BindingContext;

                var item = e.ItemData as Workout;

                // Null item data and workouts flagged IsOthers are left undeleted.
                if (item == null || item.IsOthers == true)
                    return;

                await vm.DeleteClick(item);
            }

        }
    }
}
