/*
 * Mirrors the list view's selection into the page model's SelectedEquipments list, then has the
 * save command re-check whether it can run.
 */
using Syncfusion.ListView.XForms;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ixvaTec
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EquipmentsPage : ContentPage
    {
        public EquipmentsPageModel vm { get; set; }

        public EquipmentsPage()
        {
            InitializeComponent();
            Title = Fitness.Shared.Resx.AppRes.Step + " 5/5";
        }

        private void EquipmentsSelectionChanged(object sender, ItemSelectionChangedEventArgs e)
        {
            // The binding context is cast on every event, so it must be an EquipmentsPageModel.
            vm = (EquipmentsPageModel)BindingContext;

            if (vm.SelectedEquipments == null)
            {
                vm.SelectedEquipments = new List<Fitness.Shared.Database.Model.Equipment>();
            }

            // Only the first added item is taken from each event.
            if (e.AddedItems?.Count > 0)
            {
                vm.SelectedEquipments.Add(e.AddedItems[0] as Fitness.Shared.Database.Model.Equipment);
            }

            if (e.RemovedItems?.Count > 0)
            {
                vm.SelectedEquipments.Remove(e.RemovedItems[0] as Fitness.Shared.Database.Model.Equipment);
            }

            // Runs after the list is updated so the save check sees the new selection.
            vm.SaveClick.ChangeCanExecute();
        }
    }
}
