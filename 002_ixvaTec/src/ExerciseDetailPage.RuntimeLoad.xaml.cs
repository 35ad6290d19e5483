/*
 * Builds the page from its XAML markup at run time, then binds each named element in that markup
 * to its field, so code elsewhere in the page can use the tab page, layouts, segmented control,
 * image view, muscle map and step and tip grids.
 */
#pragma warning disable RECS0108 // Warns about static fields in generic types
namespace ixvaTec
{
    using Syncfusion.XForms.Buttons;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;
    using System.CodeDom.Compiler;

    using Fitness.Shared.Database.Model;
    using ixvaTec.Helpers.Controls;
    using ixvaTec.Pages.ContentViews.Shared;
    using ixvaTec.Helpers.Models;
    using Xamarin.Essentials;

    public partial class ExerciseDetailPage : TabbedPage
    {
        private void __InitComponentRuntime()
        {
            // Loading must come first, because the name lookups below search only the names this
            // load registers; run earlier, each lookup would find nothing.
            Xamarin.Forms.Xaml.Extensions.LoadFromXaml(this, typeof(ExerciseDetailPage));
            // Each lookup casts to the given type, and a name absent from the markup leaves its
            // field null.
            myExerciseDetail = this.FindByName<TabbedPage>("myExerciseDetail");
            slMain = this.FindByName<StackLayout>("slMain");
            grdMain = this.FindByName<FlexLayout>("grdMain");
            SlImgRating = this.FindByName<StackLayout>("SlImgRating");
            segmentControl = this.FindByName<SfSegmentedControl>("segmentControl");
            GifView = this.FindByName<_ImageView>("GifView");
            frmMuscles = this.FindByName<Frame>("frmMuscles");
            cwMuscles = this.FindByName<MuscleMapLayoutExercise>("cwMuscles");
            slSteps = this.FindByName<ScrollView>("slSteps");
            grdTips = this.FindByName<Grid>("grdTips");
            grdSteps = this.FindByName<Grid>("grdSteps");
        }
    }
}
#pragma warning restore RECS0108 // Warns about static fields in generic types
