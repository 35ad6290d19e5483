/*
 * Forwards a long press on a data grid row to the view model's LongTapActions when the row is a
 * BodyStats record, with a flag that ignores further presses until the current action finishes.
 */
using Fitness.Shared.Components;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ixvaTec
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class cwBodyStatsListPage : ContentView
    {
        public BodyStatsListPageModel vm { get; set; }
        /// <summary>
        /// Set while a long-press action is being awaited.
        /// </summary>
        bool lockWorkout = false;
        public cwBodyStatsListPage()
        {
            InitializeComponent();
        }

        async void dataGrid_GridLongPressed(object sender, Syncfusion.SfDataGrid.XForms.GridLongPressedEventArgs e)
        {
            try
            {
                if (lockWorkout) return;
                lockWorkout = true;
                // Taken from BindingContext on first use if nothing assigned vm earlier.
                if (vm == null)
                    vm = (BodyStatsListPageModel)this.BindingContext;

                var WorkoutExercise = e.RowData as Fitness.Shared.Database.Model.BodyStats;
                if (WorkoutExercise != null)
                {
                    await vm.LongTapActions(WorkoutExercise);
                }
                lockWorkout = false;
            }
            catch (Exception ex)
            {
                // Cleared here too, so a failed action does not block later presses.
                lockWorkout = false;
                ex.Report(nameof(e.RowData), e.RowData);
            }
        }
    }
}
