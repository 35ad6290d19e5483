/*
 * Shows a horizontal list of workout exercises for a sets log page model. It keeps the selected
 * exercise scrolled into view. A long press pauses the model while a long-tap action runs, then
 * resumes it. A double tap shows a toast with the heaviest logged set for that exercise. Each
 * handler takes the page model from BindingContext the first time it needs it and reuses it
 * afterward.
 */
using Fitness.Shared.Components;
using ixvaTec.Database;
using Rg.Plugins.Popup.Extensions;
using Syncfusion.ListView.XForms;
using System;
using System.ComponentModel;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using xf = Xamarin.Forms;

namespace ixvaTec
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class cwExercisesHorizontal : ContentView
    {
        #region Fields
        /// <summary>
        /// Filled on first use by casting BindingContext, so the binding context must be a
        /// BaseSetsLogPageModel by the time any handler runs.
        /// </summary>
        private BaseSetsLogPageModel vm = null;
        /// <summary>
        /// Set while a long-press action is awaited, so holds that arrive during it are ignored.
        /// </summary>
        bool flag;
        #endregion

        #region Ctor
        public cwExercisesHorizontal()
        {
            try
            {
                InitializeComponent();
            }
            catch (Exception ex)
            {
                ex.Report("cwExercisesHorizontal", "InitializeComponent");
            }
        }
        #endregion

        #region Events
        void listExercises_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            try
            {
                // Every property change arrives here, so anything other than a SelectedItem change
                // is dropped.
                if (listExercises == null || e.PropertyName != nameof(listExercises.SelectedItem))
                    return;
                if (listExercises.DataSource?.DisplayItems?.Count > 0)
                {
                    if (vm == null)
                        vm = (BaseSetsLogPageModel)BindingContext;
                    // The row index comes from the displayed items, which can differ in order from
                    // the source after sorting or filtering.
                    var index = listExercises.DataSource.DisplayItems.IndexOf(listExercises.SelectedItem);
                    (listExercises.LayoutManager as LinearLayout).ScrollToRowIndex(index, false);
                }
            }
            catch (Exception ex)
            {
                ex.Report("listExercises_SelectionChanging", "");
            }
        }

        async void listExercises_ItemHolding(object sender, ItemHoldingEventArgs e)
        {
            if (flag)
                return;
            // Raised before the await so a repeated hold returns at the guard above.
            flag = true;
            if (vm == null)
                vm = (BaseSetsLogPageModel)BindingContext;
            // Pauses only when not already paused.
            if (!vm.IsPaused)
                vm.PausePlay(true);
            if (e.ItemData is Fitness.Shared.Database.Akavache.WorkoutLogExerciseMapping exercise)
                await vm.LongTapActions(exercise);
            flag = false;
            // Resumes whenever the model is paused after the action, including a pause that was in
            // place before the hold.
            if(vm.IsPaused)
                vm.PausePlay(false);
        }

        async void listExercises_ItemDoubleTapped(object sender, ItemDoubleTappedEventArgs e)
        {
            try
            {
                if (vm == null)
                    vm = (BaseSetsLogPageModel)BindingContext;
                if (e.ItemData is Fitness.Shared.Database.Akavache.WorkoutLogExerciseMapping selectedItem)
                {
                    var myDb = new ixvaTecDB(false);
                    
                    // Gathers the sets of every logged mapping with the same Exerciseid across all
                    // workout logs and keeps the one with the highest Weight. With sets weighing
                    // 60, 80 and 80, one 80 set is kept. Take(1) leaves at most one item, so
                    // SingleOrDefault yields null when there are no sets.
                    var bestSet = (await myDb.GetAllWorkoutLogs())
                                             .SelectMany(w => w.workoutLogExerciseMappings.Where(x => x.Exerciseid == selectedItem.Exerciseid))
                                             .SelectMany(ex => ex.WorkoutLogSetMappings)
                                             .OrderByDescending(s => s.Weight)
                                             .Select(w => w)
                                             .Take(1)
                                             .SingleOrDefault();
                    // The toast reads as the label, then amount and set type, then weight and
                    // unit.
                    if (bestSet is not null)
                        Fitness.Shared.Components.NotificationComponent.ShowToast(Fitness.Shared.Resx.AppRes.BestSet + ": " + bestSet.AmountExec.ToString() + " " + bestSet.SetTypeExec.name + " / " + bestSet.Weight.ToString() + " " + bestSet.WeightUnitExec.name);
                }
            }
            catch (Exception ex)
            {
                ex.Report("listExercises_ItemDoubleTapped", e);
            }
        }
        #endregion
    }
}
