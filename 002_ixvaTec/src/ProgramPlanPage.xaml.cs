/*
 * Builds a tabbed page from its XAML, reporting any load failure instead of throwing, and handles
 * list swipes by recording that one occurred and stopping swipes on the item at index 1 past an
 * offset.
 */
using System;


using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Fitness.Shared.Components;

using Syncfusion.ListView.XForms;

namespace ixvaTec
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ProgramPlanPage : TabbedPage
    {
        public bool isSwiping{get;set;}

        public ProgramPlanPage ()
		{
			try
			{ InitializeComponent();
			}
            catch (Exception ex)
            {
                ExceptionComponent.Report<object>(ex, "InitializeComponent");
            }
        }

        void ListView_Swiping(object sender, SwipingEventArgs e)
        {
            isSwiping = true;
            if (e.ItemIndex == 1 && e.SwipeOffSet > 250)
            {
                // Marking the event handled stops the swipe only when the item at index 1 passes
                // an offset of 250; other items and smaller offsets swipe normally.
                e.Handled = true;
            }
        }
    }

}
