/*
 * Forwards taps and drag-ends of Kanban workout cards to a ProgramKanbanPageModel, resolving it
 * from BindingContext the first time either handler runs. Failures in these async void handlers
 * are reported along with the card data instead of being rethrown.
 */
using Fitness.Shared.Components;
using ixvaTec.Helpers.Models;
using Syncfusion.SfKanban.XForms;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ixvaTec
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class cwProgramKanban : ContentView
    {
        /// <summary>
        /// Stays null until an event fires or a caller assigns it; an InvalidCastException from a
        /// wrong BindingContext type is caught and reported.
        /// </summary>
        public ProgramKanbanPageModel vm { get; set; }
        public cwProgramKanban()
        {
            InitializeComponent();
        }
        private async void SfKanban_ItemTapped(object sender, KanbanTappedEventArgs e)
        {
            try
            {
                if (vm == null)
                    vm = (ProgramKanbanPageModel)BindingContext;

                await vm.LongTapActions((WorkoutKanbanModel)e.Data);

            }
            catch (Exception ex)
            {
                ExceptionComponent.Report(ex,
             "Data", e.Data,
             Severity.Error);
            }
        }

        private async void Kanban_DragEnd(object sender, KanbanDragEndEventArgs e)
        {
            try
            {
                WorkoutKanbanModel Data = (WorkoutKanbanModel)e.Data;
                if (Data != null)
                {
                    // A card dropped at its own index, such as SourceIndex 2 and TargetIndex 2,
                    // triggers no update.
                    if (e.SourceIndex != e.TargetIndex)
                    {
                        if (vm == null)
                            vm = (ProgramKanbanPageModel)BindingContext;

                        // The target index is passed before the source index.
                        await vm.UpdateDay(Data, e.TargetIndex, e.SourceIndex);
                    }

                }
            }
            catch (Exception ex)
            {
                ExceptionComponent.Report(ex,
             "Data", e.Data,
             Severity.Error);
            }
        }
    }
}
