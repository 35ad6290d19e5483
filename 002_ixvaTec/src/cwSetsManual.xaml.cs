/*
 * A Xamarin.Forms view that hosts the Syncfusion list of workout sets. When the list's selection
 * changes, it scrolls to the view model's active set. On a long press it asks the user to confirm,
 * then passes the held set to the view model's remove command. The view model is read lazily from
 * BindingContext whenever `vm` is still null.
 */
using FreshMvvm;
using System;
using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Syncfusion.ListView.XForms;
using Fitness.Shared.Components;
using Fitness.Shared.Database.Akavache;
using Fitness.Shared.Resx;

namespace ixvaTec
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class cwSetsManual : ContentView
    {
        /// <summary>
        /// Each template handler below stores the ContentView whose binding context last changed;
        /// the `as` cast leaves it null for any other sender.
        /// </summary>
        ContentView leftTemplateView;
        ContentView rightTemplateView;

        /// <summary>
        /// If the XAML fails to load, the error is reported and the view requests a pop of the
        /// current page without awaiting it.
        /// </summary>
        public cwSetsManual()
        {
            try
            {
                InitializeComponent();
            }
            catch (Exception ex)
            {
                ExceptionComponent.Report(ex, "cwSetsManual", "InitializeComponent");
                this.Navigation.PopAsync();
            }
        }
        /// <summary>
        /// Handlers fill this from BindingContext on first use; that cast throws if the context is
        /// not a PausePageModel.
        /// </summary>
        public PausePageModel vm { get; set; }

        public bool IsUndoClicked{get;set;}
        /// <summary>
        /// Runs only for SelectedItem changes, and only with at least one displayed item and an
        /// active set mapping.
        /// </summary>
        private void listSets_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (listSets != null && e.PropertyName == "SelectedItem")
            {

                if (listSets.DataSource?.DisplayItems?.Count > 0)
                {
                    if (vm?.ActiveWorkoutLogSetMapping != null)
                    {
                        try
                        {
                            if(vm ==null)
                            {
                                vm = (PausePageModel)BindingContext;
                            }
                           

                            // The LinearLayout cast throws for any other layout manager; the catch
                            // reports it along with the data source.
                            int index = listSets.DataSource.DisplayItems.IndexOf(vm.ActiveWorkoutLogSetMapping);
                            ((LinearLayout)listSets.LayoutManager).ScrollToRowIndex(index, true);
                        }
                        catch (Exception ex)
                        {
                            ExceptionComponent.Report(ex, "DataSource", listSets.DataSource);
                        }
                    }
                }
            }
        }

        private void right_BindingContextChanged(object sender, EventArgs e)
        {
        }

        private void leftTemplate_BindingContextChanged(object sender, EventArgs e)
        {
           leftTemplateView = sender as ContentView;
        }
        private void rightTemplate_BindingContextChanged(object sender, EventArgs e)
        {

            rightTemplateView = sender as ContentView;
        }
        public void entRepsCompleted(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Deletion happens only when the user confirms the dialog; Cancel leaves the list
        /// unchanged.
        /// </summary>
        private async void listSets_ItemHolding(object sender, Syncfusion.ListView.XForms.ItemHoldingEventArgs e)
        {
            Xamarin.Essentials.HapticFeedback.Perform(Xamarin.Essentials.HapticFeedbackType.LongPress);
            if (vm == null)
            {
                vm = (PausePageModel)BindingContext;
            }

            if (await vm.CoreMethods.DisplayAlert("", AppRes.DeleteMessage, AppRes.Delete, AppRes.Cancel))
            {

                if (vm == null)
                {
                    vm = (PausePageModel)BindingContext;
                }
                // Non-mapping item data becomes null here and is still handed to the command.
                WorkoutLogSetMapping logSet = e.ItemData as WorkoutLogSetMapping;
             
                vm.RemoveSetCmd.Execute(logSet);
            }
        }
    }
}
