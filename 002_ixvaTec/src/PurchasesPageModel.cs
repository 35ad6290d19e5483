/*
 * Shows the license status. For a free user without a subscription, it also lists the programs and
 * workouts recorded as purchased in the local database. Each appearance and each restore runs
 * LoadPurchasesPageAsync. That method first calls VerifyLicense, then uses Settings.IsFreeVersion
 * and Settings.IsSubscribed to choose between loading the cached list and showing the pro status.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Fitness.Shared.Resx;
using ixvaTec.Components;
using Fitness.Shared.Database.Model;
using Xamarin.Forms;
using PopupEssentials;
using Fitness.Shared.Helpers;

namespace ixvaTec
{
    public class PurchasesPageModel : BasePageModel
    {

        public List<Purchase> Purchases { get; set; }
        public bool IsProVersion { get; set; }
        public bool IsListVisible { get;  set; }
        public string lblStatusText { get; set; }

        public Command RestorePurchasesCmd => new Command(async () =>
               {
                   // The loading dialog stays up until the using block ends, covering both the
                   // restore and the reload.
                   using (await Dialogs.Create(AppRes.Loading, _navigation))
                   {
                       RaisePropertyChanged(nameof(IsListVisible));
                       await UserAuthComponent.RestorePurchasesAsync(true, CoreMethods);
                       await LoadPurchasesPageAsync();
                   }
               });

        internal async Task LoadPurchasesPageAsync()
        {
            await VerifyLicense(verifyFullVersion: true);
            // A fresh list on every load keeps repeated appearances or restores from duplicating
            // rows.
            Purchases = new List<Purchase>();


            // Only a free version without a subscription reads the cache and shows the list. A
            // full version or an active subscription counts as pro and hides it.
            if (Settings.IsFreeVersion && !Settings.IsSubscribed)
            {
                using (var db = new ixvaTec.Database.ixvaTecDB())
                {
                    await GetCachedPurchases(db);
                }
                IsProVersion = false;
                IsListVisible = true;
            }
            else if (!Settings.IsFreeVersion || Settings.IsSubscribed)
            {
                IsProVersion = true;
                IsListVisible = false;
            }
            else
            {
               
                IsProVersion = false;
                IsListVisible = false;
            }

            lblStatusText = (!IsProVersion ? AppRes.StatusFree : AppRes.StatusPro);

            RaisePropertyChanged(nameof(Purchases));
            RaisePropertyChanged(nameof(lblStatusText));
            RaisePropertyChanged(nameof(IsListVisible));
            RaisePropertyChanged(nameof(IsProVersion));
        }



        protected override async void ViewIsAppearing(object sender, EventArgs e)
        {
            base.ViewIsAppearing(sender, e);
            RaisePropertyChanged(nameof(IsListVisible));
            // IsLoading stays true for the whole load, including the license check.
            IsLoading = true;
            await LoadPurchasesPageAsync();
            IsLoading = false;


        }

        async Task GetCachedPurchases(ixvaTec.Database.ixvaTecDB db)
        {
            var programPurchases = await db.GetProgramPurchases();
            var workoutPurchases = await db.GetWorkoutPurchases();

            // A null list makes the lifted comparison false, so null and empty results both skip
            // the loop.
            if (programPurchases?.Count > 0)
            {
                foreach (var prog in programPurchases)
                {
                    Program p = await db.GetProgramByIdAsync(prog);
                    // Ids with no matching record are skipped, and programs are always added
                    // before workouts.
                    if (p != null)
                    {
                        Purchases.Add(new Purchase()
                        {
                            Name = p.name,
                            Type = AppRes.Programs
                        });
                    }
                }
            }

            if (workoutPurchases?.Count > 0)
            {
                foreach (var work in workoutPurchases)
                {
                    Workout w = await db.GetWorkoutByIdAsync(work);

                    if (w != null)
                    {
                        Purchases.Add(new Purchase()
                        {
                            Name = w.name,
                            Type = AppRes.Workouts
                        });
                    }
                }
            }
        }


    }
}
