/*
 * Builds a four-column grid. Row 0 holds the upper-cased captions and row 1 the values, bound by
 * path to the inherited BindingContext. Only TotalTime goes through the TimeConvertor resource
 * from WorkoutInfoHeaderStyles.
 */
using Fitness.Shared.Resx;
using ixvaTec.ResDics;
using Xamarin.Forms;

namespace ixvaTec.Pages.ContentViews.Shared
{
    // The totals of a workout or workout log: exercises, sets, reps and time, each under its caption.
    public class _workoutDrawerInfo : ContentView
    {
        public _workoutDrawerInfo()
        {
            var styles = new WorkoutInfoHeaderStyles();
            var grid = new Grid { BackgroundColor = Color.White, ColumnSpacing = 5, RowSpacing = 5 };
            // The column is advanced only after the value label is placed, so each caption and its
            // value share a column.
            var column = 0;
            foreach (var (caption, path) in new[] { (AppRes.Exercises, "TotalExercises"), (AppRes.Sets, "TotalSets"), (AppRes.Reps, "TotalReps"), (AppRes.TotalTime, "TotalTime") })
            {
                grid.ColumnDefinitions.Add(new ColumnDefinition());
                grid.Children.Add(new Label { Text = caption.ToUpper(), Style = (Style)styles["InfoStyle"] }, column, 0);
                var value = new Label { Style = (Style)styles["LblValueStyle"] };
                // There is no source here, so the path resolves on whatever BindingContext this
                // view inherits.
                value.SetBinding(Label.TextProperty, new Binding(path, converter: path == "TotalTime" ? (IValueConverter)styles["TimeConvertor"] : null));
                grid.Children.Add(value, column++, 1);
            }
            Content = grid;
        }
    }
}
