/*
 * Shows workout program templates in a Syncfusion list and adapts it to the device. The
 * constructor builds label styles based on screen size and exposes the XAML list through
 * ListWorkouts. Each size change picks a grid column count from orientation and device idiom.
 * Search text is passed to the BasePageModel binding context, which then runs its search. The
 * swipe handlers cap swipe distance using one threshold per idiom.
 */
using Syncfusion.ListView.XForms;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ixvaTec
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class cwGoalWorkoutProgramTemplates : ContentView
    {
        public SfListView ListWorkouts
        {
            get;
            set;
        }


        public BasePageModel vm { get; set; }
        public cwGoalWorkoutProgramTemplates()
        {
            InitializeComponent();
            SizedLayout();

            ListWorkouts = listWorkouts;

        }

        /// <summary>
        /// Stays null until the first size change, then records the last orientation applied. The
        /// layout manager is replaced only when the orientation flips.
        /// </summary>
        public bool? IsVertical { get; set; }
        void OnSizeChanged(object sender, EventArgs e)
        {
            try
            {
                // A square size matches neither branch and leaves the layout unchanged. For
                // example, a phone at 400x800 gets 1 column, and at 800x400 it gets 2.
                if (Height > Width)
                {
                    if (IsVertical == null || IsVertical != true)
                    {

                        IsVertical = true;
                        listWorkouts.LayoutManager = new GridLayout() { SpanCount = Device.Idiom == TargetIdiom.Phone ? 1 : 2 };


                    }
                }

                if (Height < Width)
                {
                    if (IsVertical == null || IsVertical != false)
                    {
                        IsVertical = false;
                        listWorkouts.LayoutManager = new GridLayout() { SpanCount = Device.Idiom == TargetIdiom.Phone ? 2 : 3 };

                    }
                }
            }
            catch (Exception)
            {
            }
        }

        void SizedLayout()
        {
            var lblStyle = new Style(typeof(Label))

            {
                Setters = {
                                                      new Setter{Property=Label.TextColorProperty , Value=Color.Gray},


                         }
            };

            // Screens from 3 inches up to, but not including, 5 inches get 10-point labels and
            // also a NameStyle resource. All other sizes get 12-point labels and no NameStyle from
            // this method.
            if (App.PhoneSizeInInches >= 3 && App.PhoneSizeInInches < 5)
            {
                lblStyle.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = 10 });

                Style NameTitleStyle = new Style(typeof(Label))
                {
                    Setters = {

                                                      new Setter{Property=Label.FontSizeProperty , Value=14},
                                                      new Setter{Property=Label.FontAttributesProperty , Value=FontAttributes.Bold},


                         }
                };

                Resources["NameStyle"] = NameTitleStyle;

            }
            else
            {
                lblStyle.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = 12 });
            }

            Resources["lblStyle"] = lblStyle;

        }



        void MyAutoComplete_TextChanged(System.Object sender, Xamarin.Forms.TextChangedEventArgs e)
        {
            // Assumes the binding context is a BasePageModel, because the cast fails otherwise.
            vm = (BasePageModel)BindingContext;
            vm.SearchText = e.NewTextValue;
            vm.FindAsync();
        }



        private void listWorkouts_SwipeEnded(object sender, Syncfusion.ListView.XForms.SwipeEndedEventArgs e)
        {
            // The threshold is 250 on phones, 300 on tablets and 350 on any other idiom. A swipe
            // that ends beyond it is reset.
            int SwipeLimit = Device.Idiom == TargetIdiom.Phone ? 250 :
                                         Device.Idiom == TargetIdiom.Tablet ? 300 : 350;


            if (e.SwipeOffset > SwipeLimit)
            {
                ListWorkouts.ResetSwipe(false);
            }

        }
        void listWorkouts_Swiping(System.Object sender, Syncfusion.ListView.XForms.SwipingEventArgs e)
        {

            int SwipeLimit = Device.Idiom == TargetIdiom.Phone ? 250 :
                                       Device.Idiom == TargetIdiom.Tablet ? 300 : 350;

            // Uses the same thresholds as SwipeEnded and marks the swipe handled once it passes
            // the limit.
            if (e.SwipeOffSet > SwipeLimit)
            {
                e.Handled = true;
            }
        }

    }
}
