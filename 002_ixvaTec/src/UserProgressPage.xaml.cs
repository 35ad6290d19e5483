/*
 * Drives a progress page that shows charts and a data grid for a date range chosen by period (day,
 * week, month or year). The view model comes from the BindingContext and is cached by the vm
 * property. The segmented control sets the period and its first range, and the next and previous
 * buttons shift that range by one period. Each change writes StartDate and EndDate on the view
 * model, updates lblDateRange, then asks the view model to reload the chart. The radio buttons
 * pick what is measured (ChartBy) and what it is grouped by (ReportBy), and OnSizeChanged switches
 * the layout between portrait and landscape.
 */
using System;
using System.Globalization;
using System.Linq;
using FFImageLoading;
using FFImageLoading.Cache;
using FFImageLoading.Work;
using Fitness.Shared;
using Fitness.Shared.Components;
using Fitness.Shared.Helpers;
using Fitness.Shared.Models;
using Fitness.Shared.Resx;
using ixvaTec.Pages.ContentViews.Shared;
using Syncfusion.SfDataGrid.XForms;
using Syncfusion.XForms.Buttons;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ixvaTec
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UserProgressPage
    {
        /// <summary>
        /// Backing field for vm. It stays null until a BindingContext of the page model type has
        /// been read.
        /// </summary>
        private UserProgressPageModel _vm;
        /// <summary>
        /// Casts BindingContext once and reuses the result. If BindingContext is still null, it
        /// returns null and tries again on the next access. A BindingContext of another type makes
        /// the cast throw InvalidCastException.
        /// </summary>
        public UserProgressPageModel vm
        {
            get
            {
                if (_vm == null)
                {
                    _vm = (UserProgressPageModel)BindingContext;
                }

                return _vm;
            }
        }
        public UserProgressPage()
        {
            InitializeComponent();

            // Picks the first stack direction from the page size. Before the first layout pass,
            // Height and Width are both -1, so this gives Horizontal until OnSizeChanged corrects
            // it.
            SlMain.Orientation = Height > Width ? StackOrientation.Vertical : StackOrientation.Horizontal;
            rbStatsby.Orientation = StackOrientation.Vertical;
            // The weight radio button's label joins two resource strings with a slash, so it
            // follows the current language.
            rbWeightLifted.Text = AppRes.WeightTotal + "/" + AppRes.Reps;
        }
        /// <summary>
        /// Three states: null means no layout has been applied yet, and true or false records the
        /// last one applied. OnSizeChanged only changes the layout when this value flips.
        /// </summary>
        public bool? IsVertical { get; set; } = null;
        /// <summary>
        /// Rebuilds the layout only when the page changes between portrait and landscape, not on
        /// every size event. If Height equals Width, neither branch runs and the current layout
        /// stays. Any exception is swallowed, so a failed resize leaves the page as it was.
        /// </summary>
        private void OnSizeChanged(object sender, EventArgs e)
        {
            try
            {
                if (Height > Width)
                {
                    if (IsVertical == null || !(bool)IsVertical)
                    {
                        IsVertical = true;
                        SlMain.Orientation = StackOrientation.Vertical;
                        // In portrait, box1 works as a 1-unit-high divider across the full width.
                        box1.WidthRequest = Width;
                        rbStatsby.Orientation = StackOrientation.Vertical;
                        box1.HeightRequest = 1;
                        // The charts and the grid get the page width minus a 20-unit margin, in
                        // both layouts.
                        chartGraph.WidthRequest = dataGrid.WidthRequest = chartPie.WidthRequest = Width - 20;
                    }
                }
                if (Height < Width)
                {
                    if (IsVertical == null || (bool)IsVertical)
                    {
                        IsVertical = false;
                        SlMain.Orientation = StackOrientation.Horizontal;
                        rbStatsby.Orientation = StackOrientation.Horizontal;
                        // In landscape, box1 becomes a 1-unit-wide vertical divider as tall as the
                        // page.
                        box1.WidthRequest = 1;
                        box1.HeightRequest = Height;
                        chartGraph.WidthRequest = dataGrid.WidthRequest = chartPie.WidthRequest = Width - 20;
                    }
                }
            }
            catch (Exception) { }
        }

        protected override async void OnDisappearing()
        {
            // Clears the image library's memory cache each time the page is hidden. A failure is
            // reported and not rethrown.
            try { await ImageService.Instance.InvalidateCacheAsync(CacheType.Memory); }
            catch (Exception ex)
            {
                ex.Report<object>();
            }
        }

        /// <summary>
        /// Sets the period filter and its first range, which always contains today, and then
        /// reloads the chart. The range is not reloaded if there is no view model yet.
        /// </summary>
        private async void segmentedControl_SelectionChanged(object sender, Syncfusion.XForms.Buttons.SelectionChangedEventArgs e)
        {
            try
            {
                if (vm != null)
                {
                    // The index is stored on the view model so it knows which period is active.
                    vm.DateFilterIndex = e.Index;
                    switch (e.Index)
                    {
                        // daily
                        case 0:
                            vm.StartDate = DateTime.Today;
                            vm.EndDate = DateTime.Now;
                            lblDateRange.Text = vm.StartDate.DateTime.ToShortDateString() ?? "";
                            break;

                        // weekly
                        case 1:
                            // Moves back to the Monday of the current week. Sunday (0) gives
                            // (0+6)%7 = 6 days back, and Wednesday (3) gives (3+6)%7 = 2 days
                            // back. EndDate adds 6 more days, which lands on Sunday.
                            vm.StartDate = DateTime.Today.AddDays(-(((int)DateTime.Today.DayOfWeek + 6) % 7));
                            vm.EndDate = DateTime.Today.AddDays(-(((int)DateTime.Today.DayOfWeek + 6) % 7) + 6);
                            lblDateRange.Text = vm.StartDate.DateTime.ToShortDateString() + " - " + vm.EndDate.DateTime.ToShortDateString();
                            break;

                        // monthly
                        case 2:
                            vm.StartDate = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1);
                            // The first day of next month minus one day gives the month's last
                            // day, whether the month has 28, 29, 30 or 31 days.
                            vm.EndDate = vm.StartDate.AddMonths(1).AddDays(-1);
                            lblDateRange.Text = CultureInfo.CurrentCulture.DateTimeFormat.GetMonthName(vm.StartDate.Month) + " " + string.Format("{0}", vm.StartDate.Year);
                            break;

                        //yearly
                        case 3:
                            vm.StartDate = new DateTime(DateTime.Now.Year, 1, 1);
                            vm.EndDate = new DateTime(DateTime.Now.Year, 12, 31);
                            lblDateRange.Text = string.Format("{0}", vm.StartDate.Year);
                            break;
                    }

                    await vm.GetExerciseChartAsync();
                }
                else
                {
                    // With no view model, only the label is filled in. It shows the month and year
                    // of the day found by going back DayOfWeek days from today and then forward
                    // one.
                    var dostart = DateTime.Today.AddDays(-(int)DateTime.Today.DayOfWeek + 1);
                    lblDateRange.Text = CultureInfo.CurrentCulture.DateTimeFormat.GetMonthName(dostart.Month) + " " + string.Format("{0}", dostart.Year);
                }
            }
            catch (Exception ex)
            {
                ex.Report("index", e.Index);
            }
        }


        /// <summary>
        /// Moves the range forward one period, but only while its start is before the current
        /// period, so the view never goes past today. The chart is reloaded even when the guard
        /// blocks the move.
        /// </summary>
        private async void btnNext_Tapped(object sender, EventArgs e)
        {
            try
            {
                switch (segmentedControl.SelectedIndex)
                {
                    case 0:  //selectedIndex=0 => Label show day
                        // Compares calendar dates only, so the daily view stops at today.
                        if (DateTime.Today > vm.StartDate.Date)
                        {
                            vm.StartDate = vm.StartDate.AddDays(+1);
                            vm.EndDate = vm.EndDate.AddDays(+1);
                            lblDateRange.Text = vm.StartDate.Date.ToShortDateString() ?? "";
                        }
                        break;
                    case 1:  //selectedIndex=1 => Label show day - day
                        // A week moves forward only if its new start would not be later than now.
                        if (vm.StartDate.AddDays(7) <= DateTimeOffset.Now)
                        {
                            vm.StartDate = vm.StartDate.AddDays(7);
                            vm.EndDate = vm.EndDate.AddDays(7);
                            lblDateRange.Text = vm.StartDate.DateTime.ToShortDateString() + " - " + vm.EndDate.DateTime.ToShortDateString();
                        }
                        break;
                    case 2:  //selectedIndex=2 => Label show month
                        // Year*12+Month turns each date into one month count. For example, month
                        // 11 of year Y gives 12Y+11 and month 2 of year Y+1 gives 12Y+14, so
                        // moving forward is allowed.
                        if (DateTime.Now.Year * 12 + DateTime.Now.Month > vm.StartDate.Year * 12 + vm.StartDate.Month)
                        {
                            vm.StartDate = vm.StartDate.AddMonths(+1);
                            // EndDate is recomputed from StartDate as the first of the next month
                            // minus one day, so the month end always matches the month's length.
                            vm.EndDate = vm.StartDate.AddMonths(1).AddDays(-1);
                            lblDateRange.Text = CultureInfo.CurrentCulture.DateTimeFormat.GetMonthName(vm.StartDate.Month) ?? "";
                        }
                        break;
                    case 3:  //selectedIndex=3 => Label show year
                        // Only a year earlier than the current one can move forward.
                        if (DateTimeOffset.Now.Year > vm.StartDate.Year)
                        {
                            vm.StartDate = vm.StartDate.AddYears(+1);
                            vm.EndDate = vm.EndDate.AddYears(+1);
                            lblDateRange.Text = string.Format("{0}", vm.StartDate.Year);
                        }
                        break;
                }
                await vm.GetExerciseChartAsync();
            }
            catch (Exception ex)
            {
                ex.Report("index", segmentedControl.SelectedIndex);
            }
        }

        /// <summary>
        /// Moves the range back one period, with no lower limit. It then reloads the chart in the
        /// same way as the next button.
        /// </summary>
        private async void BtnPrev_Tapped(object sender, EventArgs e)
        {
            try
            {
                switch (segmentedControl.SelectedIndex)
                {
                    case 0:  //selectedIndex=0 => Label show day
                        vm.StartDate = vm.StartDate.AddDays(-1);
                        vm.EndDate = vm.EndDate.AddDays(-1);
                        lblDateRange.Text = vm.StartDate.Date.ToShortDateString() ?? "";
                        break;
                    case 1:  //selectedIndex=1 => Label show day - day
                        vm.StartDate = vm.StartDate.AddDays(-7);
                        vm.EndDate = vm.EndDate.AddDays(-7);
                        lblDateRange.Text = vm.StartDate.DateTime.ToShortDateString() + " - " + vm.EndDate.DateTime.ToShortDateString();
                        break;
                    case 2:  //selectedIndex=2 => Label show month
                        vm.StartDate = vm.StartDate.AddMonths(-1);
                        // As in the next button, the month end is recomputed from the new start
                        // instead of being shifted. This keeps it on the last day of a month with
                        // a different length.
                        vm.EndDate = vm.StartDate.AddMonths(1).AddDays(-1);
                        lblDateRange.Text = CultureInfo.CurrentCulture.DateTimeFormat.GetMonthName(vm.StartDate.Month) ?? "";
                        break;
                    case 3:  //selectedIndex=3 => Label show year
                        vm.StartDate = vm.StartDate.AddYears(-1);
                        vm.EndDate = vm.EndDate.AddYears(-1);
                        lblDateRange.Text = string.Format("{0}", vm.StartDate.Year);
                        break;
                }
                await vm.GetExerciseChartAsync();
            }
            catch (Exception ex)
            {
                ex.Report("index", segmentedControl.SelectedIndex);
            }
        }


        /// <summary>
        /// StateChanged fires for buttons that become checked and for buttons that become
        /// unchecked. Only the checked one acts, so a single choice triggers one reload. ChartBy
        /// values 0 to 3 stand for weight lifted, one-rep max, heaviest set and total time.
        /// </summary>
        private void rbWeightLifted_StateChanged(object sender, StateChangedEventArgs e)
        {
            try
            {
                if (vm != null)
                {
                    if (e.IsChecked == true)
                    {
                        vm.ChartBy = 0;
                        vm.GetChartCommand.Execute(null);
                    }
                }
            }
            catch (Exception ex)
            {
                ex.Report("IsChecked", rbWorkout.IsChecked);
            }
        }

        private void rbOneRepMax_StateChanged(object sender, StateChangedEventArgs e)
        {
            try
            {
                if (e.IsChecked == true)
                {
                    vm.ChartBy = 1;
                    vm.GetChartCommand.Execute(null);
                }
            }
            catch (Exception ex)
            {
                ex.Report("IsChecked", e.IsChecked);
            }
        }

        private void rbHeaviestSet_StateChanged(object sender, StateChangedEventArgs e)
        {
            try
            {
                if (e.IsChecked == true)
                {
                    vm.ChartBy = 2;
                    vm.GetChartCommand.Execute(null);
                }
            }
            catch (Exception ex)
            {
                ex.Report("IsChecked", e.IsChecked);
            }
        }

        private void rbTotalTime_StateChanged(object sender, StateChangedEventArgs e)
        {
            try
            {
                if (e.IsChecked == true)
                {
                    vm.ChartBy = 3;
                    vm.GetChartCommand.Execute(null);
                }
            }
            catch (Exception ex)
            {
                ex.Report("IsChecked", e.IsChecked);
            }
        }

        private void rbExercises_StateChanged(object sender, StateChangedEventArgs e)
        {
            try
            {
                if (vm != null)
                {
                    if (e.IsChecked == true)
                    {
                        // The chart info label is shown only when grouping by exercise (ReportBy
                        // 0). The muscle (1) and workout (2) handlers hide it.
                        lblChartInfo.IsVisible = true;
                        vm.ReportBy = 0;
                        vm.GetChartCommand.Execute(null);
                    }
                }
            }
            catch (Exception ex)
            {
                ex.Report("IsChecked", e.IsChecked);
            }
        }

        private void rbMuscles_StateChanged(object sender, StateChangedEventArgs e)
        {
            try
            {
                if (e.IsChecked == true)
                {
                    lblChartInfo.IsVisible = false;
                    // Unlike the exercise handler, this one does not check vm for null, so a null
                    // view model here ends in the catch and gets reported.
                    vm.ReportBy = 1;
                    vm.GetChartCommand.Execute(null);
                }
            }
            catch (Exception ex)
            {
                ex.Report("IsChecked", e.IsChecked);
            }
        }

        private void rbWorkout_StateChanged(object sender, StateChangedEventArgs e)
        {
            try
            {
                if (e.IsChecked == true)
                {
                    lblChartInfo.IsVisible = false;
                    vm.ReportBy = 2;
                    vm.GetChartCommand.Execute(null);
                }
            }
            catch (Exception ex)
            {
                ex.Report("IsChecked", e.IsChecked);
            }
        }
    }
}
