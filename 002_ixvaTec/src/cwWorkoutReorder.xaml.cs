/*
 * Lets the user reorder a workout's exercises by dragging rows of a grouped Syncfusion data grid,
 * then hands the move to the page model bound as BindingContext. When a drag ends, the drag
 * handler works out whether a single exercise mapping or a whole group was moved. GetFromToIndex
 * then turns the grid's row indices into order positions, using IsLastItem to detect a drop at the
 * bottom of the last row. The handler passes those positions to OrderExercise while the grid
 * view's updates are held between BeginInit and EndInit. The remaining handlers restore the grid's
 * style, opacity and enabled state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Fitness.Shared.Components;
using Fitness.Shared.Database.Akavache;
using Fitness.Shared.Database.Model;
using Fitness.Shared.Database.Model.Shared;
using Fitness.Shared.Resx;
using Syncfusion.Data;
using Syncfusion.GridCommon.ScrollAxis;
using Syncfusion.SfDataGrid.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ixvaTec
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class cwWorkoutReorder : ContentView
    {
        /// <summary>
        /// Reassigned from BindingContext on every finished drag; a BindingContext of any other
        /// type makes that cast throw, and the handler reports it with an error toast.
        /// </summary>
        public BaseReorderWorkoutPageModel vm { get; set; }

        public cwWorkoutReorder()
        {
            try
            {
                InitializeComponent();
                if (Device.RuntimePlatform == "iOS")
                {
                    // Only on iOS, a 30-unit top inset is added above the content.
                    Padding = new Thickness(0, 30, 0, 0);
                }

                listWorkoutExercises.GridStyle = new Helpers.Controls.CustomGridStyle();
                // The grid fills {Key} and {ItemsCount} for each group, so each caption shows the
                // group's order key and how many exercises it holds.
                listWorkoutExercises.GroupCaptionTextFormat = AppRes.Order + ": {Key} - " + AppRes.Exercises + ": {ItemsCount}";
                EventComponent.TrackEvent("ReorderExercises");
            }
            catch (Exception ex)
            {
                // Errors are reported and swallowed, so the view is still created even if its
                // setup failed partway.
                ExceptionComponent.Report(ex, "ReorderExercises", "");
            }
        }

        /// <summary>
        /// Acts only when a drag ends; every exception, including the ArgumentNullExceptions thrown
        /// below, is caught at the end, so none escape this async void handler.
        /// </summary>
        private async void SfGrid_QueryRowDragging(object sender, QueryRowDraggingEventArgs e)
        {
            try
            {
                if (e.Reason == QueryRowDraggingReason.DragEnded)
                {
                    var from = e.From;
                    var to = e.To;
                    var positionY = e.Position.Y;
                    // Drags from or onto grid rows below index 1 are ignored.
                    if (to >= 1 && from >= 1)
                    {
                        vm = (BaseReorderWorkoutPageModel) BindingContext;
                        var isGroupOrdering = false;
                        switch (e.RowData)
                        {
                            // A single exercise row was dragged, so its own DisplayOrder and the
                            // row it was dropped over give the positions.
                            case WorkoutExerciseMapping dropItemData:
                            {
                                var collection = (sender as SfDataGrid)?.ItemsSource as IList<WorkoutExerciseMapping>;
                                if (collection == null)
                                {
                                    throw new ArgumentNullException(nameof(collection));
                                }

                                GetFromToIndex(collection, e.CurrentRowData, dropItemData, ref from, ref to, positionY);
                                break;
                            }
                            case WorkoutLogExerciseMapping dropItemData:
                            {
                                var collection = (sender as SfDataGrid)?.ItemsSource as IList<WorkoutLogExerciseMapping>;
                                if (collection == null)
                                {
                                    throw new ArgumentNullException(nameof(collection));
                                }

                                GetFromToIndex(collection, e.CurrentRowData, dropItemData, ref from, ref to, positionY);
                                break;
                            }
                            // Everything else counts as group ordering, but only a Group row feeds
                            // items to GetFromToIndex; otherwise from and to reach OrderExercise
                            // as raw row indices.
                            default:
                            {
                                {
                                    isGroupOrdering = true;
                                    if (e.RowData is Group groupItem)
                                    {
                                        // Each item is passed in turn and from and to carry over
                                        // between calls, so the last item's call sets the final
                                        // values, starting from whatever earlier calls left.
                                        foreach (var exerciseMapping in groupItem.Source)
                                        {
                                            switch (exerciseMapping)
                                            {
                                                case WorkoutExerciseMapping workoutExerciseMapping:
                                                {
                                                    var collection = (sender as SfDataGrid)?.ItemsSource as IList<WorkoutExerciseMapping>;
                                                    if (collection == null)
                                                    {
                                                        throw new ArgumentNullException(nameof(collection));
                                                    }

                                                    GetFromToIndex(collection, e.CurrentRowData, workoutExerciseMapping,
                                                        ref @from, ref to, positionY, true);
                                                    break;
                                                }
                                                case WorkoutLogExerciseMapping logExerciseMapping:
                                                {
                                                    var mapping = logExerciseMapping ??
                                                               throw new ArgumentNullException(
                                                                   nameof(logExerciseMapping));
                                                    var collection = (sender as SfDataGrid)?.ItemsSource as IList<WorkoutLogExerciseMapping>;
                                                    if (collection == null)
                                                    {
                                                        throw new ArgumentNullException(nameof(collection));
                                                    }

                                                    GetFromToIndex(collection, e.CurrentRowData, mapping, ref @from, ref to, positionY, true);
                                                    break;
                                                }
                                            }
                                        }
                                    }

                                    break;
                                }
                            }
                        }

                        await Task.Delay(100);
                        // Removes any column sort so rows appear in the order the model produces.
                        listWorkoutExercises.SortColumnDescriptions?.Clear();
                        // View updates are held until EndInit so the model's reordering refreshes
                        // the grid once; if OrderExercise throws, EndInit is skipped and control
                        // goes to the catch.
                        listWorkoutExercises.View.BeginInit();
                        await vm.OrderExercise(isGroupOrdering, from, to, e.RowData);
                        listWorkoutExercises.View.EndInit();
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionComponent.Report<object>(ex);
                NotificationComponent.ShowToast(AppRes.Error);
            }
        }

        /// <summary>
        /// Converts grid row indices into positions for OrderExercise and, when one item moves,
        /// also rewrites the dragged item's DisplayOrder. The row that was dropped over picks the
        /// branch: a Group is represented by its first item and a mapping by itself. For any other
        /// row, to is left unchanged and from is the row index minus DisplayOrder.
        /// </summary>
        private void GetFromToIndex<T>(IEnumerable<T> items, object draggedOverData, T draggedData, ref int from, ref int to, double positionY, bool isGroupOrdering = false) where T : class, IWorkoutExerciseBase
        {
            var initFrom = from;
            var initTo = to;
            // Example: a dragged item with DisplayOrder 2 at row 5 gives from 3; both
            // group-ordering branches overwrite this value.
            from = initFrom - draggedData.DisplayOrder;
            T currentWorkoutExerciseMapping;
            switch (draggedOverData)
            {
                case Group group:
                {
                    currentWorkoutExerciseMapping = group.Source[0] as T;
                    if (currentWorkoutExerciseMapping == null)
                    {
                        throw new ArgumentNullException(nameof(currentWorkoutExerciseMapping));
                    }

                    if (!isGroupOrdering)
                    {
                        // The item takes the slot just before the group's first item. Example: a
                        // first item with order 4 and a to of 9 give DisplayOrder 3 and to 6.
                        draggedData.DisplayOrder = currentWorkoutExerciseMapping.DisplayOrder - 1;
                        to = to - draggedData.DisplayOrder;
                    }
                    else
                    {
                        from = draggedData.DisplayOrder;
                        // When the drag moves upward (initFrom > initTo), the target is the
                        // group's first order; when it moves downward, the target is one before
                        // it.
                        to = initFrom > initTo ? currentWorkoutExerciseMapping.DisplayOrder : currentWorkoutExerciseMapping.DisplayOrder - 1;
                    }

                    break;
                }
                case WorkoutExerciseMapping _:
                case WorkoutLogExerciseMapping _:
                {
                    currentWorkoutExerciseMapping = draggedOverData as T;
                    if (currentWorkoutExerciseMapping == null)
                    {
                        throw new ArgumentNullException(nameof(currentWorkoutExerciseMapping));
                    }

                    if (isGroupOrdering)
                    {
                        from = draggedData.DisplayOrder;
                        to = currentWorkoutExerciseMapping.DisplayOrder;
                    }
                    else
                    {
                        // Example: dragging downward from row 5 to row 7 over an item with
                        // DisplayOrder 3, with no last-row drop, sets DisplayOrder to 3 and to to
                        // 7 - 3 - 1 = 3.
                        var islast = IsLastItem(items.Count(), positionY, to, currentWorkoutExerciseMapping.DisplayOrder);
                        draggedData.DisplayOrder = currentWorkoutExerciseMapping.DisplayOrder;
                        if (islast)
                        {
                            // For a last-row drop, this extra 1 is cancelled by the - 1 below, so
                            // to ends as to - DisplayOrder.
                            to = to + 1;
                        }

                        to = initFrom > initTo && !islast ? to - draggedData.DisplayOrder : to - draggedData.DisplayOrder - 1;
                    }

                    break;
                }
            }
        }

        /// <summary>
        /// True when the drop point lies within the bottom row height of row itemCount +
        /// displayIndex and to is that same row. Example: itemCount 4 and displayIndex 2 give row
        /// 6. If row 6 starts at Y 300 and rows are 50 high, its bottom is 350. A drop at 300.2
        /// rounds up to 351, so the result is true when to is 6.
        /// </summary>
        private bool IsLastItem(int itemCount, double positionY, int to, int displayIndex)
        {
            var coordinate = listWorkoutExercises.RowColumnIndexToPoint(new RowColumnIndex(itemCount + displayIndex, 0));
            var bottomPoint = coordinate.Y + listWorkoutExercises.RowHeight;
            return Math.Ceiling(positionY + listWorkoutExercises.RowHeight) >= bottomPoint && to == (itemCount + displayIndex);
        }

        private void dataGrid_GridTapped(object sender, GridTappedEventArgs e)
        {
            // A tap anywhere on the grid restores full opacity and re-enables it.
            listWorkoutExercises.Opacity = 1;
            listWorkoutExercises.IsEnabled = true;
        }

        private void dataGrid_GridViewCreated(object sender, GridViewCreatedEventArgs e)
        {
            // Reapplies the custom style each time the grid creates its view, in addition to the
            // constructor's assignment.
            listWorkoutExercises.GridStyle = new Helpers.Controls.CustomGridStyle();
        }
    }
}
