/*
 * Code-behind for a tabbed kanban page that passes kanban taps and drag completions to its page
 * model and reports exceptions instead of letting them escape. The model is cast from
 * BindingContext on each appearance, or on first use if an event fires before then.
 */
using Fitness.Shared.Components;
using Fitness.Shared.Resx;
using ixvaTec.Helpers.Controls;
using Syncfusion.SfKanban.XForms;
using Microsoft.AppCenter.Analytics;

using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ixvaTec.Helpers.Models;

namespace ixvaTec
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProgramLogKanbanPage : TabbedPage
    {
        /// <summary>
        /// Cached page model; null until Appearing or an event handler casts BindingContext.
        /// </summary>
        public ProgramLogKanbanPageModel vm { get; set; }
        
        public ProgramLogKanbanPage()
        {
            try
            {
                InitializeComponent();
            }
            catch (Exception ex)
            {
                // Construction errors are reported and swallowed, so the page is still created.
                ex.Report<object>();
            }
        }

        private async void SfKanban_ItemTapped(object sender, KanbanTappedEventArgs e)
        {
            try
            {
                // A tap can arrive before Appearing has run, so the model is resolved here if
                // needed.
                if (vm == null)
                {
                    vm = (ProgramLogKanbanPageModel)BindingContext;
                }
                await vm.LongTapActions((WorkoutKanbanModel)e.Data);
            }
            catch (Exception ex)
            {
                ex.Report("Data", e.Data);
            }
        }

        private async void Kanban_DragEnd(object sender, KanbanDragEndEventArgs e)
        {
            try
            {
                var customer = (WorkoutKanbanModel)e.Data;

                // A drop only reaches UpdateDay when it lands above index 0 and away from its
                // source, so a drop at 0 or back in place does nothing.
                if (customer != null && e.TargetIndex > 0 && e.SourceIndex != e.TargetIndex)
                {
                    if (vm == null)
                    {
                        vm = (ProgramLogKanbanPageModel)BindingContext;
                    }
                    await vm.UpdateDay(customer, e.TargetIndex, e.SourceIndex);
                }
            }
            catch (Exception ex)
            {
                ex.Report("Data", e.Data);
            }
        }
        
        private void ContentPage_Appearing(object sender, EventArgs e)
        {
            // This runs on every appearance, so a replaced BindingContext is picked up before the
            // chart category is set.
            vm = (ProgramLogKanbanPageModel)BindingContext;

            vm.SelectedChartCategory = AppRes.Weight;
        }
    }
}
