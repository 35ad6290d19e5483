/*
 * Lays out a tabbed exercise detail page, switching between a stacked portrait arrangement and a
 * side-by-side landscape one as the page resizes. Size changes call GetLayout, which compares the
 * current height and width with the last orientation stored in IsVertical. Only when the
 * orientation changes does it resize the image style and GIF view through SizedLayout and
 * rearrange the flex layout. The view model, read from BindingContext, is shared by these
 * handlers.
 */
using Syncfusion.DataSource.Extensions;
using Syncfusion.SfChart.XForms;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Color = System.Drawing.Color;
using TabbedPage = Xamarin.Forms.TabbedPage;
using Fitness.Shared.Components;

namespace ixvaTec
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ExerciseDetailPage : TabbedPage
    {
        ExerciseDetailPageModel vm;

        public ExerciseDetailPage()
        {
            // Added before InitializeComponent so the resource already exists while the XAML is
            // loaded.
            Resources.Add("ExerciseItemTemplate", CreateExerciseItemTemplate());
            InitializeComponent();
        }

        void SizedLayout()
        {
            // Half the screen height, unless the last layout was landscape on UWP, which gets four
            // fifths; a screen height of 1000 gives 500 or 800.
            var height = !IsVertical.HasValue || IsVertical.Value == true || (Device.RuntimePlatform != "UWP") ? (App.ScreenHeight / 2) : (App.ScreenHeight * 4 / 5);
            
            var imgStyle = new Style(typeof(FFImageLoading.Svg.Forms.SvgCachedImage))
            {
                Setters = {
                    new Setter {Property = HeightRequestProperty, Value = Convert.ToSingle(height)},
                },
            };
            
            // Replaced on every call so the image height follows the current orientation.
            Resources["ImgStyle"] = imgStyle;

            GifView.ImageWidth = App.ScreenWidth;
            GifView.ImageHeight = height;
        }

        void ContentPage_Appearing(object sender, EventArgs e)
        {
            vm = (ExerciseDetailPageModel)BindingContext;
            vm.SelectedChartCategory = Fitness.Shared.Resx.AppRes.Weight + "/" + Fitness.Shared.Resx.AppRes.Reps;
        }

        void OnSizeChanged(object sender, EventArgs e)
        {
            GetLayout();
        }
        /// <summary>
        /// Null until the first layout, so the first size change with unequal height and width
        /// always applies one.
        /// </summary>
        public bool? IsVertical { get; set; }

        void GetLayout()
        {
            try
            {
                vm = (ExerciseDetailPageModel)BindingContext;
                // Acts only when the orientation differs from the recorded one; equal height and
                // width change nothing.
                if (this.Height > this.Width && (!IsVertical.HasValue || IsVertical != true))
                {
                    IsVertical = true;
                    // The timer flag is cleared while the layout is rebuilt and set again
                    // afterwards.
                    vm._isTimerTaskRunning = false;

                    SizedLayout();

                    grdMain.Direction = FlexDirection.Column;
                    FlexLayout.SetBasis(SlImgRating, FlexBasis.Auto);
                    FlexLayout.SetBasis(slSteps, FlexBasis.Auto);
                    FlexLayout.SetBasis(frmMuscles, FlexBasis.Auto);

                    vm._isTimerTaskRunning = true;
                }
                else if (this.Height < this.Width && (!IsVertical.HasValue || IsVertical != false))
                {
                    IsVertical = false;
                    vm._isTimerTaskRunning = false;

                    SizedLayout();

                    grdMain.Direction = FlexDirection.Row;
                    // Landscape splits the row 40, 40 and 20 percent among the image, steps and
                    // muscles sections.
                    FlexLayout.SetBasis(SlImgRating, new FlexBasis(0.4f, true));
                    FlexLayout.SetBasis(slSteps, new FlexBasis(0.4f, true));
                    FlexLayout.SetBasis(frmMuscles, new FlexBasis(0.2f, true));
                    
                    vm._isTimerTaskRunning = true;
                }
            }
            catch (Exception ex)
            {
                ExceptionComponent.Report(ex, $"Height/Width/IsVertical:",$"{this.Height}/{this.Width}/{IsVertical}", Severity.Error, nameof(GetLayout));
            }
        }
    }
}
