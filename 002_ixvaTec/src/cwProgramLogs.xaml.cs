/*
 * Shows a swipeable list of program logs, with label styles sized to the phone's screen. The swipe
 * handlers set an isSwiping flag and compare swipe offsets with a limit that depends on the device
 * type. A long press deletes the held log through the page model, but only while no swipe is in
 * progress.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Fitness.Shared.Database.Model;
using Fitness.Shared;
using Syncfusion.ListView.XForms;

namespace ixvaTec
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class cwProgramLogs : ContentView
    {

        public SfListView ListPrograms { get; internal set; }
        public BasePageModel vm { get; set; }

        public cwProgramLogs()
        {
            InitializeComponent();
            SizedLayout();
        }
        void SizedLayout()
        {
            Style lblStyle = new Style(typeof(Label))
            {
                Setters =
                    {
                       new Setter { Property = Xamarin.Forms.Label.TextColorProperty, Value = Color.Gray}
                    }
            };

            // Screens from 3 inches up to but not including 5 get 10pt gray labels and a 14pt bold
            // NameStyle. Any other size, such as 5.5, gets 12pt labels, and this method sets no
            // NameStyle.
            if (App.PhoneSizeInInches >= 3 && App.PhoneSizeInInches < 5)
            {
                lblStyle.Setters.Add(new Setter { Property = Xamarin.Forms.Label.FontSizeProperty, Value = 10 });
                Style NameStyle = new Style(typeof(Label))
                {
                    Setters =
                    {
                        new Setter { Property = Xamarin.Forms.Label.FontSizeProperty, Value = 14 },
                         new Setter { Property = Xamarin.Forms.Label.FontAttributesProperty, Value = FontAttributes.Bold}
                    }
                };
                Resources["NameStyle"] = NameStyle;
            }
            else
            {
                lblStyle.Setters.Add(new Setter { Property = Xamarin.Forms.Label.FontSizeProperty, Value = 12 });
            }
            
            Resources["lblStyle"] = lblStyle;
        }
        public bool isSwiping { get; set; } = false;
        private void ListView_Swiping(object sender, SwipingEventArgs e)
        {
            this.isSwiping = true;
            // The limit is 250 on phones, 300 on tablets and 350 on any other device type.
            var swipeOffSet = Device.Idiom == TargetIdiom.Phone ? 250 : Device.Idiom == TargetIdiom.Tablet ? 300 : 350;
            // Only the item at index 1 is limited: on a phone, a 260 offset there is past 250, so
            // the swipe is marked handled.
            if (e.ItemIndex == 1 && e.SwipeOffSet > swipeOffSet)
            {
                e.Handled = true;
            }
        }

        private void ListView_SwipeEnded(object sender, Syncfusion.ListView.XForms.SwipeEndedEventArgs e)
        {
            this.isSwiping = false;
            var swipeOffSet = Device.Idiom == TargetIdiom.Phone ? 250 : Device.Idiom == TargetIdiom.Tablet ? 300 : 350;
            if (e.SwipeOffset > swipeOffSet)
            {
                // A swipe that ended beyond the limit is reset.
                list.ResetSwipe(false);
            }
        }

        private async void list_ItemHolding(object sender, ItemHoldingEventArgs e)
        {
            // A long press is ignored while a swipe is under way.
            if (!isSwiping)
            {
                if (vm == null)
                    vm = (BasePageModel)BindingContext;
                var data = e.ItemData as ProgramLog;
                await vm.DeleteClick(data);
            }
        }
    }
}
