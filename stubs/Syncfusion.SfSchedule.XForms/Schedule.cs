// Stand-in for Syncfusion.SfSchedule.XForms: a plain Xamarin.Forms view (no drawing) with the appointments, settings and events the app's XAML and code use.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using Xamarin.Forms;

namespace Syncfusion.SfSchedule.XForms
{
    public enum ScheduleView { DayView, WeekView, MonthView }
    public enum ViewLayoutOptions { SingleView }

    public class SfSchedule : View
    {
        public static readonly BindableProperty DataSourceProperty = BindableProperty.Create(nameof(DataSource), typeof(object), typeof(SfSchedule), null);
        public static readonly BindableProperty LocaleProperty = BindableProperty.Create(nameof(Locale), typeof(string), typeof(SfSchedule), null);
        public static readonly BindableProperty SelectedDateProperty = BindableProperty.Create(nameof(SelectedDate), typeof(DateTime?), typeof(SfSchedule), null, BindingMode.TwoWay);
        public object DataSource { get => GetValue(DataSourceProperty); set => SetValue(DataSourceProperty, value); }
        public string Locale { get => (string)GetValue(LocaleProperty); set => SetValue(LocaleProperty, value); }
        public DateTime? SelectedDate { get => (DateTime?)GetValue(SelectedDateProperty); set => SetValue(SelectedDateProperty, value); }
        public ScheduleView ScheduleView { get; set; }
        public int FirstDayOfWeek { get; set; }
        public bool AllowAppointmentDrag { get; set; }
        public bool ShowAppointmentsInline { get; set; }
        public double HeaderHeight { get; set; }
        public ViewLayoutOptions MonthCellViewLayout { get; set; }
        public MonthViewCellStyle MonthCellStyle { get; set; }
        public MonthViewSettings MonthViewSettings { get; set; }
        public DayViewSettings DayViewSettings { get; set; }

        /// <summary>
        /// Nothing raises this event in the stub. The real schedule raises it when the dates on
        /// view change.
        /// </summary>
        public event EventHandler<VisibleDatesChangedEventArgs> VisibleDatesChangedEvent;
        public event EventHandler<MonthInlineAppointmentTappedEventArgs> MonthInlineAppointmentTapped;
        public event EventHandler<CellTappedEventArgs> CellDoubleTapped;

        // Test hooks: the user double-taps a day's cell, or taps an appointment shown in a month cell.
        public void DoubleTapCell(DateTime date) => CellDoubleTapped?.Invoke(this, new CellTappedEventArgs { Datetime = date });
        public void TapAppointment(object appointment, DateTime date) => MonthInlineAppointmentTapped?.Invoke(this, new MonthInlineAppointmentTappedEventArgs { Appointment = appointment, selectedDate = date });
    }

    /// <summary>
    /// The setters here never raise PropertyChanged, unlike the Syncfusion appointment, which
    /// reports changes to its properties.
    /// </summary>
    public class ScheduleAppointment : INotifyPropertyChanged
    {
        public string Subject { get; set; }
        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }
        public Color Color { get; set; }
        public bool IsAllDay { get; set; }
        public string Location { get; set; }
        public string Notes { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string propertyName) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    public class ScheduleAppointmentCollection : ObservableCollection<ScheduleAppointment> { }

    public class DayViewSettings : BindableObject
    {
        public int WorkStartHour { get; set; }
        public int WorkEndHour { get; set; }
    }

    public class MonthViewSettings : BindableObject
    {
        public bool ShowAgendaView { get; set; }
    }

    public class MonthViewCellStyle : BindableObject
    {
        public Color BackgroundColor { get; set; }
        public Color TextColor { get; set; }
        public Color NextMonthBackgroundColor { get; set; }
        public Color NextMonthTextColor { get; set; }
        public Color PreviousMonthBackgroundColor { get; set; }
        public Color PreviousMonthTextColor { get; set; }
        public Color TodayBackgroundColor { get; set; }
        public Color TodayTextColor { get; set; }
    }

    public class VisibleDatesChangedEventArgs : EventArgs
    {
        public List<DateTime> visibleDates { get; set; }
    }

    public class MonthInlineAppointmentTappedEventArgs : EventArgs
    {
        public object Appointment { get; set; }
        public DateTime selectedDate { get; set; }
    }

    public class CellTappedEventArgs : EventArgs
    {
        public DateTime Datetime { get; set; }
    }
}
