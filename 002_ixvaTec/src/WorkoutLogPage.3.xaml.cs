using FFImageLoading.Svg.Forms;
using Fitness.Shared.DTOs;
using Fitness.Shared.Resx;
using Fitness.Shared.ViewModels.Workout;
using FreshMvvm;
using ixvaTec.Common.ViewModel;
using ixvaTec.Helpers.Common;
using ixvaTec.Models;
using ixvaTec.Pages.ContentViews.Shared;
using ixvaTec.Pages.General;
using ixvaTec.Pages.Shared;
using ixvaTec.Services;
using Syncfusion.SfListView.XForms;
using Xamarin.Forms;
using XFNumericUpDownEntry.Shared;

namespace ixvaTec
{
    public partial class WorkoutLogPage : ContentPage
    {
        public WorkoutLogPage()
        {
            var viewModel = FreshIOC.Container.Resolve<WorkoutPageViewModel>();
            // The view model is set before InitializeComponent so XAML bindings resolve against it
            // on first load.
            BindingContext = viewModel;
            InitializeComponent();

            // These assignments need InitializeComponent to have run first, since the list field
            // comes from the XAML.
            list.RightSwipeTemplate = CreateDeleteSwipeTemplate();
            list.GroupHeaderTemplate = CreateGroupHeaderTemplate();
        }

        #region Templates

        private DataTemplate CreateDeleteSwipeTemplate()
        {
            return new DataTemplate(() =>
            {
                var grid = new Grid
                {
                    BackgroundColor = Color.FromRgb(220, 89, 95),
                    Style = FindStyle("GrdSwapStyle")
                };
                // Rows split two to one: the icon takes two thirds of the height, the label one
                // third.
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(2, GridUnitType.Star) });
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

                var deleteImage = new SvgCachedImage
                {
                    Source = (ImageSource)new FFImageLoading.Forms.ImageSourceConverter().ConvertFromInvariantString("resource://ixvaTec.Images.Icons.delete.svg"),
                    Style = FindStyle("ImgSwapStyle")
                };
                Grid.SetRow(deleteImage, 0);

                var deleteTap = new TapGestureRecognizer();
                // The swipe view's own BindingContext is the swiped item, so the command is read
                // from the list's context (the page view model) instead.
                deleteTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.OnDeleteClick", source: list));
                // Passes the swiped entry itself as the parameter, so the view model knows which
                // entry to delete.
                deleteTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
                deleteImage.GestureRecognizers.Add(deleteTap);
                grid.Children.Add(deleteImage);

                var deleteLabel = new Label
                {
                    Style = FindStyle("LblSwapStyle"),
                    Text = (string)new TranslateExtension { Text = "Delete", IsUpper = true }.ProvideValue(null)
                };
                Grid.SetRow(deleteLabel, 1);
                grid.Children.Add(deleteLabel);

                return grid;
            });
        }

        private DataTemplate CreateGroupHeaderTemplate()
        {
            return new DataTemplate(() => new ViewCell { View = new _workoutGroupHeader() });
        }

        /// <summary>
        /// Looks in page resources first, then application resources; a missing key, or a value
        /// that is not a Style, gives null.
        /// </summary>
        private Style FindStyle(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value as Style;
            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
                return value as Style;
            return null;
        }

        #endregion
    }
}
