/*
 * Backs a page that lists a user's body-stat records and charts one measurement over time.
 * LoadBodyStats reads the records from the local database into AllBodyStats and then starts an
 * automatic Azure sync. Choosing a chart category rebuilds the chart's data points and axis
 * settings from AllBodyStats. Deleting a record removes it from the local cache and the list, then
 * sends the deletion to the sync service in the background. BackupCachesToAzure clears the remote
 * copies and pushes the whole local list.
 */
using Fitness.Shared.Components;
using Fitness.Shared.Database;
using Fitness.Shared.Database.Model;
using Fitness.Shared.Resx;
using ixvaTec.Database;
using ixvaTec.Database.Azure;
using ixvaTec.Models.Sync;
using PopupEssentials;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace ixvaTec
{
    /// <summary>
    /// View model whose shared state is AllBodyStats; loading, deleting and charting all read or
    /// change that one collection.
    /// </summary>
    public class BodyStatsListPageModel : BaseBodyStatsPageModel
    {
        /// <summary>
        /// Stays null until LoadBodyStats runs, and GetChart enumerates it, so a category must not
        /// be chosen before loading.
        /// </summary>
        public ObservableCollection<BodyStats> AllBodyStats { get; set; }

        /// <summary>
        /// Each label must equal one of the localized strings that GetChart compares against, or
        /// picking it gives an empty chart.
        /// </summary>
        public override ObservableCollection<string> ChartCategories { get; set; } = new ObservableCollection<string>
                {
                    AppRes.Weight,
                    AppRes.BodyFat,
                    AppRes.BMI,
                    AppRes.Shoulders,
                    AppRes.Chest,
                    AppRes.LeftArm,
                    AppRes.RightArm,
                    AppRes.LeftForearm,
                    AppRes.RightForearm,
                    AppRes.LeftCalf,
                    AppRes.RightCalf,
                    AppRes.LeftQuad,
                    AppRes.RightQuad,
                    AppRes.Hip
                };

        /// <summary>
        /// Backing field for the category; it keeps its old value when null is assigned.
        /// </summary>
        string selectedChartCategory;
        /// <summary>
        /// Assigning a non-null value rebuilds the chart at once, even if it is the same category;
        /// null is ignored so the current chart is kept.
        /// </summary>
        public override string SelectedChartCategory
        {
            get => selectedChartCategory;
            set
            {
                if (value != null)
                {
                    selectedChartCategory = value;
                    GetChart(selectedChartCategory);
                }
            }
        }

        /// <summary>
        /// Errors from the delete flow are reported together with the record, so a failed long-tap
        /// never throws to the caller.
        /// </summary>
        public async Task LongTapActions(BodyStats selectedItem)
        {
            try
            {
                await DeleteClick(selectedItem);
            }
            catch (Exception ex)
            {
                ex.Report("BodyStats", selectedItem, Severity.Error);
            }
        }

        #region Delete

        /// <summary>
        /// Succeeds only when the cache delete and the removal from AllBodyStats both succeed; a
        /// null or non-BodyStats item fails when its Key is read, is reported, and returns false.
        /// </summary>
        public override async Task<bool> DeleteData<T>(T deletedItem)
        {
            var success = false;
            try
            {
                var deleted = deletedItem as BodyStats;

                var akavacheDB = new AkavacheDB();
                // Deletes by the record's Key; the list is only changed after the cache delete
                // succeeds, so the screen never drops a record the cache still holds.
                success = await akavacheDB.Delete<BodyStats>((deleted as BaseDynamic).Key, true);

                if (success)
                    success = AllBodyStats.Remove(deleted);
                // The deletion is sent to the sync service on a background task that is not
                // awaited, so the method returns before the remote side is updated and sync errors
                // don't change the result.
                if (success)
                    _ = Task.Run(() => SyncService.SendDeletedData<BodyStats, SyncObj>(deleted, false)).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                ex.Report("Delete Bodystat failed", deletedItem, Severity.Error);
            }
            return success;
        }

        #endregion

        #region LoadData / BackUp

        /// <summary>
        /// Wraps the local read in a loading dialog that closes when the using block ends, before
        /// the Azure sync starts.
        /// </summary>
        public async Task LoadBodyStats()
        {
            List<BodyStats> allBodyStatsList = null;
            using (await Dialogs.Create(AppRes.Loading, _navigation))
            {
                try
                {
                    // Reads BodyStats from the local database; the list may come back null or
                    // empty.
                    var db = new ixvaTecDB(true);
                    allBodyStatsList = await db.GetBodyStats();

                    if (allBodyStatsList?.Count > 0)
                    {
                        AllBodyStats = new ObservableCollection<BodyStats>(allBodyStatsList);
                        // Setting the category to Weight triggers GetChart, so the chart is built
                        // only when there are records; with none, AllBodyStats is set to an empty
                        // collection and the chart is left as it was.
                        SelectedChartCategory = AppRes.Weight;
                    }
                    else
                        AllBodyStats = new ObservableCollection<BodyStats>();

                    RaisePropertyChanged("AllBodyStats");
                }
                catch (Exception ex)
                {
                    ex.Report("ViewIsAppearing on Bodystatslistpagemodel", "", Severity.Error);
                }
            }

            // Runs after the dialog is closed and gets the list just read; if the read failed or
            // returned null, null is passed.
            await ixvaTecDB.AutoSyncAzureData(cacheBodyStats: allBodyStatsList, type: 4);

        }

        /// <summary>
        /// Returns true only when the push succeeds and GetData completes; otherwise a failure
        /// toast is shown, and an exception skips the toast and returns false.
        /// </summary>
        public override async Task<bool> BackupCachesToAzure(bool canSync, bool syncAll = true)
        {
            var success = false;
            try
            {
                var cancellationTokenSource = new CancellationTokenSource();
                await Dialogs.ShowLoading(AppRes.Loading, _navigation);

                //Delete remote caches
                await SyncService.SendDeletedData<BodyStats, SyncObj>(null, true);

                // The push is one-way (isPushOnly), and an empty list is sent as null, so with no
                // records nothing is uploaded after the remote deletion.
                if (await SyncService.SyncCachesToAzure<BodyStats, SyncObj>(AllBodyStats?.Count > 0 ? AllBodyStats.ToList() : null, canSync: canSync, isPushOnly: true, ct: cancellationTokenSource.Token))
                {
                    // Reloads the data after a successful push, before the loading indicator is
                    // hidden.
                    await GetData();
                    success = true;
                    await Dialogs.HideLoading(_navigation);
                }

                NotificationComponent.ShowToast(success ? AppRes.SyncSuccess : AppRes.SyncFailed, false);
            }
            catch (Exception ex)
            {
                ex.Report<object>(null, null, Severity.Error);
            }

            return success;
        }

        #endregion
        #region chart 

        /// <summary>
        /// chart Main Method
        /// </summary>
        /// <param name="chartName"></param>
        void GetChart(string chartName)
        {
            GetChartName(chartName);
            NumericMonthStats = new ObservableCollection<Syncfusion.SfChart.XForms.ChartDataPoint>();
            // Sorting by creation time ascending keeps the line in time order, whatever order
            // AllBodyStats is in.
            foreach (var obj in AllBodyStats.OrderBy(o => o.DateCreatedLocal))
            {

                #region switch

                // Weight has its own if; for a Weight label none of the following else-if
                // conditions match, so each record still adds exactly one point.
                if (chartName == AppRes.Weight)
                {
                    NumericMonthStats.Add(new Syncfusion.SfChart.XForms.ChartDataPoint(obj.DateCreatedLocal.Date, (double)obj.Weight));
                }

                if (chartName == AppRes.BodyFat)
                {
                    NumericMonthStats.Add(new Syncfusion.SfChart.XForms.ChartDataPoint(obj.DateCreatedLocal.Date, (double)obj.Bodyfat));
                }
                else if (chartName == AppRes.BMI)
                {
                    NumericMonthStats.Add(new Syncfusion.SfChart.XForms.ChartDataPoint(obj.DateCreatedLocal.Date, (double)obj.Bmi));
                }
                else if (chartName == AppRes.Shoulders)
                {
                    NumericMonthStats.Add(new Syncfusion.SfChart.XForms.ChartDataPoint(obj.DateCreatedLocal.Date, (double)obj.shoulders));
                }
                else if (chartName == AppRes.Chest)
                {
                    NumericMonthStats.Add(new Syncfusion.SfChart.XForms.ChartDataPoint(obj.DateCreatedLocal.Date, (double)obj.chest));
                }
                else if (chartName == AppRes.LeftArm)
                {
                    NumericMonthStats.Add(new Syncfusion.SfChart.XForms.ChartDataPoint(obj.DateCreatedLocal.Date, (double)obj.LeftArm));
                }

                else if (chartName == AppRes.LeftQuad)
                {
                    NumericMonthStats.Add(new Syncfusion.SfChart.XForms.ChartDataPoint(obj.DateCreatedLocal.Date, (double)obj.LeftQuad));
                }
                else if (chartName == AppRes.RightArm)
                {
                    NumericMonthStats.Add(new Syncfusion.SfChart.XForms.ChartDataPoint(obj.DateCreatedLocal.Date, (double)obj.RightArm));
                }
                else if (chartName == AppRes.RightQuad)
                {
                    NumericMonthStats.Add(new Syncfusion.SfChart.XForms.ChartDataPoint(obj.DateCreatedLocal.Date, (double)obj.RightQuad));
                }
                else if (chartName == AppRes.Hip)
                {
                    NumericMonthStats.Add(new Syncfusion.SfChart.XForms.ChartDataPoint(obj.DateCreatedLocal.Date, (double)obj.hip));
                }

                else if (chartName == AppRes.LeftCalf)
                {
                    NumericMonthStats.Add(new Syncfusion.SfChart.XForms.ChartDataPoint(obj.DateCreatedLocal.Date, (double)obj.LeftCalf));
                }

                else if (chartName == AppRes.RightCalf)
                {
                    NumericMonthStats.Add(new Syncfusion.SfChart.XForms.ChartDataPoint(obj.DateCreatedLocal.Date, (double)obj.RightCalf));
                }
                else if (chartName == AppRes.LeftForearm)
                {
                    NumericMonthStats.Add(new Syncfusion.SfChart.XForms.ChartDataPoint(obj.DateCreatedLocal.Date, (double)obj.LeftForearm));
                }
                else if (chartName == AppRes.RightForearm)
                {
                    NumericMonthStats.Add(new Syncfusion.SfChart.XForms.ChartDataPoint(obj.DateCreatedLocal.Date, (double)obj.RightForearm));
                }
                #endregion
            }
            // Body fat is shown on a fixed 0–100 scale and BMI on 0–50; every other category uses
            // 200 for metric units and 500 otherwise, including when no preferences are loaded.
            if (chartName == AppRes.BodyFat)
            {
                NumericalAxisMax = 100;
            }
            else if (chartName == AppRes.BMI)
            {
                NumericalAxisMax = 50;
            }
            else
            {
                NumericalAxisMax = AkavacheDB.UserPreferences?.UnitSystemId == (int)Enums.UnitSystem.Metric ? 200 : 500;
            }
            // Splits the axis into five steps, for example 500 / 5 = 100, 200 / 5 = 40, 50 / 5 =
            // 10.
            NumericalAxisInterval = Math.Round((double)NumericalAxisMax / 5, 0);
            RaisePropertyChanged("NumericalAxisMax");
            RaisePropertyChanged("NumericalAxisInterval");
            // Collection notification comes last, after the axis max and interval have been
            // raised.
            RaisePropertyChanged("NumericMonthStats");
        }

        /// <summary>
        /// Set chart title and axis title
        /// </summary>
        protected void GetChartName(string chartName)
        {
            ChartTitle = chartName;
            NumericalAxisTitle = chartName;
            RaisePropertyChanged("NumericalAxisTitle");
        }
        #endregion
    }
}
