/*
 * Shows workout templates in a Syncfusion list whose grid column count follows the view's shape
 * and the device type, and caps how far an item can be swiped. OnSizeChanged swaps the layout
 * manager only when orientation flips, tracking the last one in IsVertical. Both swipe handlers
 * share a limit of 250 on phones, 300 on tablets and 350 elsewhere.
 */
using Fitness.Shared;
using FreshMvvm;
using ixvaTec.Pages.ContentViews.Shared;
using ixvaTec.ResDics;
using Syncfusion.ListView.XForms;
using System;
using System.Linq;
using System.Reactive.Linq;
using Xamarin.Forms;

namespace ixvaTec
{
    public partial class cwWorkoutTemplates : ContentView
    {
        #region Fields

        public SfListView ListWorkouts { get; set; }

        /// <summary>
        /// Stays null until the first size change, so the first event with unequal sides always
        /// sets a layout.
        /// </summary>
        public bool? IsVertical { get; set; } = null;

        #endregion

        public cwWorkoutTemplates()
        {
            InitializeComponent();

            // Must follow InitializeComponent, which creates listWorkouts from the XAML.
            ListWorkouts = listWorkouts;
        }

        #region Event Handlers

        private void OnSizeChanged(object sender, EventArgs e)
        {
            try
            {
                // Equal height and width match neither branch, so the current layout is kept. For
                // example, a 400x800 phone gets 1 column, and rotating it to 800x400 gives 2.
                if (Height > Width &&
                    (IsVertical == null || IsVertical == false))
                {
                    IsVertical = true;

                    // Configure listview
                    listWorkouts.LayoutManager = new GridLayout
                    {
                        SpanCount = Device.Idiom == TargetIdiom.Phone ? 1 : 2
                    };
                }
                else if (Height < Width &&
                         (IsVertical == null || IsVertical == true))
                {
                    IsVertical = false;

                    // Configure listview
                    listWorkouts.LayoutManager = new GridLayout
                    {
                        SpanCount = Device.Idiom == TargetIdiom.Phone ? 2 : 3
                    };
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Resets the swipe once it has gone past the swipe offset
        /// </summary>
        private void listWorkouts_SwipeEnded(object sender, Syncfusion.ListView.XForms.SwipeEndedEventArgs e)
        {
            // Constants
            var swipeValue = Device.Idiom == TargetIdiom.Phone ? 250 : Device.Idiom == TargetIdiom.Tablet ? 300 : 350;

            if (e.SwipeOffset > swipeValue)
            {
#pragma warning disable CS4014
                ListWorkouts.ResetSwipe(false);
#pragma warning restore CS4014
            }
        }

        /// <summary>
        /// Stops the swipe from going past the swipe offset
        /// </summary>
        private void listWorkouts_Swiping(object sender, SwipingEventArgs e)
        {
            // Constants
            var swipeValue = Device.Idiom == TargetIdiom.Phone ? 250 : Device.Idiom == TargetIdiom.Tablet ? 300 : 350;
            if (e.SwipeOffSet > swipeValue)
            {
                // On a tablet, an offset of 310 is over the 300 limit, so the event is marked
                // handled.
                e.Handled = true;
            }
        }

        #endregion
    }
}
