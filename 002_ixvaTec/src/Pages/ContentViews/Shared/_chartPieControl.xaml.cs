/*
 * Hosts a Syncfusion pie chart and, when a data point is selected, passes its index to the page
 * model's GetSelectedWorkoutLog.
 */
using Fitness.Shared.Components;
using ixvaTec.Components;
using System;
using Syncfusion.SfChart.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ixvaTec.Pages.ContentViews.Shared {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class _chartPieControl : ContentView {
        public BaseChartPageModel vm { get; set; }
        public _chartPieControl() {
            InitializeComponent();
        }

        private async void Chart_SelectionChanged(object sender, ChartSelectionEventArgs e) {
            try {
                // The model is taken from BindingContext on the first selection and cached
                // afterwards; a BindingContext of another type makes the cast throw.
                if (vm is null)
                    vm = (BaseChartPageModel)BindingContext;
                // A null BindingContext leaves vm null, so the selection is ignored.
                if (vm is not null)
                    await vm.GetSelectedWorkoutLog(e.SelectedDataPointIndex);
            } catch (System.Exception ex) {
                // Errors from the cast or the awaited call are passed to Report with the selected
                // series.
                ex.Report(nameof(e.SelectedSeries), e.SelectedSeries);
            }
        }
    }
}
