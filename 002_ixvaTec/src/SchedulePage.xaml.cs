/*
 * Code-behind for a Syncfusion schedule page that shows workout appointments and hands every data
 * action to the SchedulePageModel found in BindingContext. On Android the XAML content is built on
 * the first OnAppearing; on other platforms the constructor builds it. Each appearance hooks the
 * schedule's tap, double-tap and visible-date events, and OnDisappearing unhooks them. Tapping an
 * appointment opens an action sheet, and tapping an empty day or double-tapping a cell starts a
 * new schedule. A help popup opens automatically only once, using a flag stored through
 * AkavacheDB.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Fitness.Shared.Components;
using Fitness.Shared.Database;
using Fitness.Shared.Helpers;
using Fitness.Shared.Resx;
using ixvaTec.Helpers.Controls;
using ixvaTec.Helpers.Models;
using Newtonsoft.Json;
using Syncfusion.SfSchedule.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
#endregion

namespace ixvaTec
{

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SchedulePage
    {
        /// <summary>
        /// Reassigned from BindingContext in most handlers rather than set once.
        /// </summary>
        SchedulePageModel vm;
        int indexOfAppointment;


        /// <summary>
        /// Set when the help popup opens and cleared on the next visible-dates change; while it is
        /// true, OnAppearing does not call ShowHelp.
        /// </summary>
        bool PopupIsActive { get; set; }
		DateTime moveToDate = DateTime.Now;

        public SchedulePage()
        {
            // On Android, InitializeComponent is deferred until OnAppearing finds Content still
            // null.
            if (Device.RuntimePlatform != Device.Android)
                GetContent();
        }


        protected override async void OnAppearing()
        {
            try
            {
                // The null check makes GetContent run only once, whichever path builds the page
                // first.
                if (Content == null)
                {
                    GetContent();
                }

                // This is paired with UnHookEvents in OnDisappearing, so handlers are never
                // attached twice across repeated appearances.
                this.HookEvents();

                if (!PopupIsActive)
                    await ShowHelp();
            }
            catch (Exception ex)
            {
                // As an async void method, an uncaught exception here would be rethrown on the UI
                // context, so it is reported instead.
                ex.Report();
            }

        }


        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            this.UnHookEvents();
        }

        void GetContent()
        {
            // This creates Schedule and Month_Button, so it must run before the lines below touch
            // them.
            this.InitializeComponent();

            if (Device.RuntimePlatform == Device.UWP && Device.Idiom == TargetIdiom.Desktop)
            {
                Schedule.ShowAppointmentsInline = true;
            }
            Schedule.ScheduleView = ScheduleView.MonthView;
            // Day view marks 07:00 to 18:00 as working hours.
            Schedule.DayViewSettings = new DayViewSettings()
            {
                WorkStartHour = 7,
                WorkEndHour = 18,
            };

            //HeaderView
            Month_Button.Text = DateTime.Today.Date.ToString("MMMM, yyyy", Settings.CurrentCultureInfo);

            // Both branches set the height to zero, so the built-in header is hidden on every
            // platform and Month_Button shows the month instead.
            if (Device.RuntimePlatform != Device.UWP)
            {
                Schedule.HeaderHeight = 0;
            }
            else
            {
                if (Device.RuntimePlatform == Device.UWP)
                {
                    Schedule.HeaderHeight = 0;
                }
            }


        }

        /// <summary>
        /// Groups the visible dates by month and titles the button with the month that has the most
        /// days. For example, a 42-cell month grid with 2 trailing, 30 current and 10 leading days
        /// gives groups of 30, 10 and 2, so the current month wins. Its year comes from the first
        /// date in that group.
        /// </summary>
        void Schedule_VisibleDatesChangedEvent(object sender, VisibleDatesChangedEventArgs args)
        {
            //this code is for getting the month and year displayed in View
            List<(int month, List<int> year)> groups = args.visibleDates.GroupBy(d => d.Month, d => d.Year, (key, g) => (month: key, year: g.ToList())).OrderByDescending(g => g.year.Count()).ToList();
            Month_Button.Text = new DateTime(groups[0].year[0], groups[0].month, 1).ToString("MMMM, yyyy", Settings.CurrentCultureInfo);

            // More than 7 dates means a month grid, where index 8 lies in the second row, inside
            // the shown month. Day view (1 date) and week view (7 dates) take the first date.
            moveToDate = args.visibleDates.Count > 7 ? args.visibleDates[8] : args.visibleDates[0];

            SizedLayout();

            PopupIsActive = false;
        }

        private void SizedLayout()
        {
            // Only screens from 3 up to, but not including, 5 inches replace the btnStyle resource
            // with a 40 by 40 Label style.
            if (App.PhoneSizeInInches >= 3
                && App.PhoneSizeInInches < 5)
            {
                Style hiddenstyle = new Style(typeof(Label));
                hiddenstyle.Setters.Add(new Setter() { Property = WidthRequestProperty, Value = 40 });
                hiddenstyle.Setters.Add(new Setter() { Property = HeightRequestProperty, Value = 40 });

                Resources["btnStyle"] = hiddenstyle;
            }
        }


        void HookEvents()
        {
            Schedule.MonthInlineAppointmentTapped += this.Schedule_ScheduleInlineCellTapped;
            Schedule.VisibleDatesChangedEvent += this.Schedule_VisibleDatesChangedEvent;
            // This is a layout setting, not an event, so UnHookEvents leaves it unchanged.
            Schedule.MonthCellViewLayout = ViewLayoutOptions.SingleView;
            Schedule.CellDoubleTapped += this.CellDoubleTapped;
        }

        void UnHookEvents()
        {
            Schedule.MonthInlineAppointmentTapped -= this.Schedule_ScheduleInlineCellTapped;
            Schedule.VisibleDatesChangedEvent -= this.Schedule_VisibleDatesChangedEvent;
            Schedule.CellDoubleTapped -= this.CellDoubleTapped;
        }

        void CellDoubleTapped(object sender, CellTappedEventArgs args)
        {
            // Runs on the main thread because the model call may show UI.
            Device.BeginInvokeOnMainThread(async () =>
            {
                await this.GetNewSchedulePopup(args.Datetime);
            });
        }

        async Task GetNewSchedulePopup(DateTime selectedDate)
        {
            //the default time for the new schedule
            TimeSpan dayTime = new TimeSpan(9, 0, 0);
            // Compares dates only, so today is allowed and only earlier days trigger the alert.
            if (selectedDate.Date < DateTime.Now.Date)
                await DisplayAlert("", AppRes.DateInThePast, AppRes.OK);
            else
            {
                // A future day is moved to 09:00, so a cell tapped at midnight becomes that day at
                // 09:00. Today keeps the tapped time.
                if (selectedDate.Date != DateTime.Today.Date)
                    selectedDate = selectedDate.Date + dayTime;

                vm = BindingContext as SchedulePageModel;

                // The BindingContext is expected to be a SchedulePageModel.
                await vm?.GetNewSchedule(selectedDate);
            }
        }


        void Scheduleview_List_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            ListView scheduleview_List = sender as ListView;

            if (scheduleview_List == null)
                return;

            string selectedItem = scheduleview_List.SelectedItem as string;

            // Matches the localized strings in the list, and the list is hidden after any
            // selection, even one that matches none of them.
            if (selectedItem == AppRes.DayView)
            {
                Schedule.ScheduleView = ScheduleView.DayView;
            }
            else if (selectedItem == AppRes.WeekView)
            {
                Schedule.ScheduleView = ScheduleView.WeekView;
            }
            else if (selectedItem == AppRes.MonthView)
            {
                Schedule.ScheduleView = ScheduleView.MonthView;
            }

            scheduleview_List.IsVisible = false;
        }


        /// <summary>
        /// Inserts every workout in vm.ScheduledWorkouts at the given time and adds each result to
        /// the schedule's collection if DataSource is one. It returns true whether or not an insert
        /// failed.
        /// </summary>
        async Task<bool> NewWorkoutSchedule(DateTime datetime)
        {
            try
            {
                Schedule.IsVisible = true;

                vm = BindingContext as SchedulePageModel;


                foreach (var model in vm.ScheduledWorkouts)
                {
                    CustomAppointment customAppointmnet =
                        await vm.InsertNewWorkoutScheduleAsync(model.Workout, datetime);

                    (Schedule.DataSource as ScheduleAppointmentCollection)?.Add(customAppointmnet);
                }
            }
            catch (Exception ex)
            {
                ex.Report();
            }


            return true;
        }

        async Task SelectAppointment(CustomAppointment customAppointment, DateTime datetime)
        {
            try
            {
                // The cast throws if DataSource is another type; the catch below reports that.
                ScheduleAppointmentCollection appointment
                    = (ScheduleAppointmentCollection)Schedule.DataSource;
                if (customAppointment != null)
                {
                    SchedulePageModel vm = BindingContext as SchedulePageModel;
					List<string> trainingOptionsList = new List<string>()
					{
                        AppRes.Show, AppRes.Delete, AppRes.TrackNow
					};
					// The program-log option appears only for appointments linked to a program
					// log.
					if (customAppointment.ProgramLogKey != null)
					{
                        trainingOptionsList.Add(AppRes.ShowProgramLog);
					}
                    // Cancel or dismissing the sheet yields a value that matches no branch below,
                    // so nothing happens.
                    var action = await DisplayActionSheet(AppRes.SelectedSchedule, AppRes.Cancel, null, trainingOptionsList.ToArray());

                    if (action == AppRes.Show)
                    {
                        await vm.ShowWorkout(customAppointment);
                    }
					else if (action == AppRes.ShowProgramLog)
					{
                        await vm.ShowProgramLog(customAppointment);    
					}
                    else if (action == AppRes.Delete)
                    {
                        // Delete the customAppointment.
                        await vm.Delete(customAppointment);
                    }
                    else if (action == AppRes.Edit)
                    {
                        // Get the index of selected appointment in the collection of appointments in the schedule.
                        indexOfAppointment = appointment.IndexOf(customAppointment);
                    }
                    else if (action == AppRes.TrackNow)
                    {
                        await vm.TrackNow(customAppointment);
                    }
                }
                else
                {
                    // A null appointment means an empty day was tapped, so a new schedule is
                    // offered for that date.
                    await GetNewSchedulePopup(datetime);
                }
            }
            catch (Exception ex)
            {
                ex.Report();
            }

        }

        async void Schedule_ScheduleInlineCellTapped(object sender, MonthInlineAppointmentTappedEventArgs args)
        {
            try
            {
                // Casting null succeeds, so an empty cell reaches SelectAppointment as null.
                CustomAppointment customAppointment = (CustomAppointment)args.Appointment;

                await SelectAppointment(customAppointment, args.selectedDate);
            }
            catch (Exception ex)
            {
                ex.Report();
            }
        }


        protected override bool OnBackButtonPressed()
        {
            try
            {
                // A BindingContext of another type throws here and reaches the catch, which
                // returns false.
                vm = (SchedulePageModel)BindingContext;
                if (vm != null)
                {
                    // Returning true stops the default back navigation, and the model handles
                    // going back on the main thread.
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        await vm?.NavigateBackButton();
                    });
                }

                return true;
            }
            catch (Exception ex)
            {
                ex.Report();
            }

            return false;
        }


        void btnSwitchView(object sender, EventArgs e)
        {
            // Week view also switches to day view, since only day view maps to month.
            if (this.Schedule.ScheduleView == ScheduleView.DayView)
                this.Schedule.ScheduleView = ScheduleView.MonthView;
            else
                this.Schedule.ScheduleView = ScheduleView.DayView;
        }


        async void ClearAllClick(object sender, EventArgs e)
        {

            try
            {
                string title = "";
                string string_No = AppRes.Cancel;
                string string_Yes = AppRes.Delete;

                // The confirm button is labelled Delete, so result is true only when the user
                // confirms.
                var result = await this.DisplayAlert(title, AppRes.DeleteSchedulesMsg, string_Yes, string_No);

                if (result)
                {
                    vm = BindingContext as SchedulePageModel;
                    var resultTask = await vm.ClearAll();
                    NotificationComponent.ShowToast(resultTask ? AppRes.DeletedSchedulesMsg : AppRes.DeleteFailed, false, "#000000");

                    // The local collection is cleared only after the model reports success, and
                    // GetData then reloads it.
                    if (resultTask)
                    {
                        (Schedule.DataSource as ScheduleAppointmentCollection)?.Clear();
                        await vm.GetData();
                    }
                }
            }
            catch (Exception ex)
            {
                // The report attaches the schedule's DataSource for diagnosis.
                ex.Report(nameof(Schedule.DataSource), this.Schedule.DataSource);
            }

        }

        async Task ShowHelp(bool show = false)
        {
            AkavacheDB akavacheDB = new AkavacheDB();
            var iPopup = await akavacheDB.GetInfoPopupAsync();

            // The flag is saved before the popup is pushed, so the automatic display happens once;
            // show forces it again.
            if (!iPopup.Schedules || show)
            {
                PopupIsActive = true;

                iPopup.Schedules = true;
                await akavacheDB.Save(iPopup, "InfoPopup");

                string strPopupContent =
                    "* " + AppRes.InfoDeleteAllSchedules + Environment.NewLine;

                string strPopupTips = "* " + AppRes.InfoCalendarTap + Environment.NewLine;
                strPopupTips += "* " + AppRes.InfoDoubleTapNewSchedule + Environment.NewLine;
                await PopupEssentials.PromptDialogs.PushNewPopup(new InfoPopupPage(null, strPopupContent, null, null, strPopupTips), this.Navigation);

            }
        }
        /// <summary>
        /// The help button always opens the popup, whatever the stored flag says.
        /// </summary>
        private async void btnHelp_Clicked(object sender, EventArgs e) => await ShowHelp(show: true);
    }
}
