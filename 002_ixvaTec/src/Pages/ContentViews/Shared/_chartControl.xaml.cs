/*
 * Loads the workout log for a selected chart data point by passing the point's index to the chart
 * page model taken from the binding context; any failure is reported together with the index and
 * the chart's series.
 */
using Fitness.Shared.Components;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ixvaTec.Pages.ContentViews.Shared
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class _chartControl : ContentView
    {
        public BaseChartPageModel vm { get; set; }
        public _chartControl()
        {
            InitializeComponent();
        }

        private async void Chart_SelectionChanged(object sender, Syncfusion.SfChart.XForms.ChartSelectionEventArgs e)
        {
            try
            {
                // Taken from BindingContext on first selection; a context of another type throws
                // here and goes to the catch.
                if (this.vm == null)
                {
                    this.vm = (BaseChartPageModel)BindingContext;
                }

                // Negative indexes are skipped.
                if (this.vm != null && e.SelectedDataPointIndex > -1)
                {
                    await vm.GetSelectedWorkoutLog(e.SelectedDataPointIndex);
                }
            }
            catch (Exception ex)
            {
                var parameters = new Dictionary<string, object>()
                {
                    {"SelectedDataPointIndex", e.SelectedDataPointIndex },
                    {"Series", Chart.Series }
                };

                ex.Report(parameters);
            }
        }
    }
}
