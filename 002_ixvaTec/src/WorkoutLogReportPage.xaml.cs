/*
 * Shows a workout log report whose cached images are sized from the page height. Each appearance
 * rebuilds the ImgStyle resource, and each disappearance clears FFImageLoading's memory cache and
 * forces a collection.
 */
using FFImageLoading;
using FFImageLoading.Cache;
using Fitness.Shared.Components;
using Syncfusion.DataSource.Extensions;
using Syncfusion.ListView.XForms;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace ixvaTec
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WorkoutLogReportPage : ContentPage
    {
        public WorkoutLogReportPageModel vm { get; set; }
        public WorkoutLogReportPage()
        {
            InitializeComponent();
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
            SizedLayout();
        }
        protected override async void OnDisappearing()
        {
            try
            {
                // Errors are caught and reported because an async void override has no caller to
                // observe them.
                await ImageService.Instance.InvalidateCacheAsync(CacheType.Memory);
                GC.Collect();
            }
            catch (Exception ex)
            {
                ExceptionComponent.Report(ex);
            }
        }
        private void SizedLayout()
        {
            // Half the page height; an 800-unit page gives each image using the style a 400-unit
            // height.
            var thirdHeight = Height / 2;
            var imgStyle = new Style(typeof(FFImageLoading.Forms.CachedImage))
            {
                Setters =
                {
                    new Setter { Property = VisualElement.HeightRequestProperty, Value =  Convert.ToSingle(thirdHeight) },
                }
            };
            Resources["ImgStyle"] = imgStyle;
        }
        private void Close_Clicked(object sender, EventArgs e)
        {
            // BindingContext must be a WorkoutLogReportPageModel, or the cast throws.
            vm = (WorkoutLogReportPageModel)BindingContext;
            // A just-completed workout returns to the navigation root; otherwise only this page is
            // popped.
            if (vm.IsJustCompleted)
                Navigation.PopToRootAsync();
            else
                Navigation.PopAsync();
        }
    }
}
