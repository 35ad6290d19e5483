/*
 * Shows one body-measurement record as a list of girth rows with icons, along with its body fat,
 * and opens the BMI page and the BodyStatsListPageModel page. The record comes from init data. If
 * none is set by the time the view appears, it is loaded from the local database, and
 * GetInitialValues then builds the rows from it. The BMI page returns its record through
 * ReverseInit. SaveClick passes every row to SaveMeasure before calling SaveBodyStats.
 * CalculateClick fills Bodyfat from the gender id, the girths and the height.
 */
using PopupEssentials;
using ixvaTec.Database;
using Fitness.Shared.Resx;
using ixvaTec.Components;
using Fitness.Shared.Database.Model;
using Fitness.Shared.Components;
using Fitness.Shared.Helpers;
using Fitness.Shared.Models;
using FreshMvvm;
using SkiaSharp;
using Syncfusion.SfDataGrid.XForms;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Xamarin.Forms;


namespace ixvaTec
{
    public class BodyStatsMainPageModel : BodyStatsListPageModel
    {
        /// <summary>
        /// Embedded resource prefix; each row appends a file name such as "neck.svg".
        /// </summary>
        private const string IconPath = "resource://ixvaTec.Images.Categories.";

        public ObservableCollection<BodyStatList> BodyStatList { get; set; }

        public string SelectedMetricUnits { get; set; }

        /// <summary>
        /// Localized choices; GetInitialValues resets the selection to the metric entry every time
        /// it runs.
        /// </summary>
        public List<string> MetricUnits { get; set; } = new List<string> { AppRes.MetricUnits, AppRes.ImperialUnits };

        #region constructor+Init
        public BodyStatsMainPageModel(INavigation navigation)
        {
            _navigation = navigation;
        }

        public override void Init(object initData)
        {
            base.Init(initData);

            try
            {
                var bodyStats = initData as BodyStats;
                if (bodyStats != null)
                {
                    // Init data marks the record as existing and builds the rows at once, so
                    // ViewIsAppearing will not load from the database.
                    ExistingBodyStat = true;
                    BodyStat = bodyStats;
                    GetInitialValues();
                }
                RaisePropertyChanged(nameof(BodyStat));
                EnableDataPointSelection = false;
                GetChartName(AppRes.Weight);

                EventComponent.TrackEvent("BodystatsListPage");
            }
            catch (Exception ex)
            {
                ex.Report(nameof(initData), initData);
            }
        }

        public override void ReverseInit(object returnedData)
        {
            base.ReverseInit(returnedData);
            var bodyStats = returnedData as BodyStats;
            if (bodyStats != null)
            {
                // Replaces the record without rebuilding BodyStatList, so the rows keep the values
                // copied when the list was built.
                BodyStat = bodyStats;
            }
        }

        #endregion

        protected override async void ViewIsAppearing(object sender, System.EventArgs e)
        {
            base.ViewIsAppearing(sender, e);

            // Loads only while no record is set, so returning from the BMI or list page does not
            // reload over the in-memory record.
            if (BodyStat == null)
            {
                await GetData();
            }
        }

        public override async Task GetData()
        {
            ixvaTecDB db = new ixvaTecDB();
            BodyStat = await db.GetBodyStat();
            if (BodyStat == null)
            {
                // When nothing is stored, an empty BodyStats is used so that later property reads
                // do not hit null.
                BodyStat = new BodyStats();
            }
            GetInitialValues();
        }

        private void GetInitialValues()
        {

            // Reporting gender like this as fastest solution
            UserComponent.SendTag("Gender", BodyStat.GenderId == 0 ? "Female" : "Male");

            SelectedMetricUnits = AppRes.MetricUnits;
            // Thirteen rows, each copying the current value of one measurement. Edits to a row's
            // Value reach storage only through SaveClick.
            List<BodyStatList> list = new List<BodyStatList>
            {
                new BodyStatList{ Icon=IconPath+"neck.svg", Name=AppRes.Neck, Value=BodyStat.neck},
                new BodyStatList{ Icon=IconPath+"shoulders.svg", Name=AppRes.Shoulders, Value=BodyStat.shoulders},
                new BodyStatList{ Icon=IconPath+"chest.svg", Name=AppRes.Chest, Value=BodyStat.chest },
                new BodyStatList{ Icon=IconPath+"biceps.svg", Name=AppRes.LeftArm, Value=BodyStat.LeftArm},
                new BodyStatList{ Icon=IconPath+"biceps.svg", Name=AppRes.RightArm, Value=BodyStat.RightArm},
                new BodyStatList{ Icon=IconPath+"forearms.svg", Name=AppRes.RightForearm, Value=BodyStat.RightForearm },
                new BodyStatList{ Icon=IconPath+"forearms.svg", Name=AppRes.LeftForearm, Value=BodyStat.LeftForearm},
                new BodyStatList{ Icon=IconPath+"abdominals.svg", Name=AppRes.Waist, Value=BodyStat.waist },
                new BodyStatList{ Icon=IconPath+"glutes.svg", Name=AppRes.Hip, Value=BodyStat.hip},
                new BodyStatList{ Icon=IconPath+"quads.svg", Name=AppRes.LeftQuad, Value=BodyStat.LeftQuad},
                new BodyStatList{ Icon=IconPath+"quads.svg", Name=AppRes.RightQuad, Value=BodyStat.RightQuad},
                new BodyStatList{ Icon=IconPath+"calves.svg", Name=AppRes.LeftCalf, Value=BodyStat.LeftCalf},
                new BodyStatList{ Icon=IconPath+"calves.svg", Name=AppRes.RightCalf, Value=BodyStat.RightCalf},

            };

            BodyStatList = new ObservableCollection<BodyStatList>(list);
            RaisePropertyChanged(nameof(BodyStatList));
            RaisePropertyChanged(nameof(SelectedMetricUnits));
        }

        public Command CalculateClick
        {
            get
            {
                return new Command(
                    () =>
                    {
                        CalculateBodyFat();
                    });
            }
        }


        public Command SaveClick
        {
            get
            {
                return new Command(async () =>
                {
                    foreach (var measure in BodyStatList)
                    {
                        // Every row's value and localized name are passed to SaveMeasure before
                        // SaveBodyStats runs. Its true or false result then picks the toast text.
                        SaveMeasure(measure.Value, measure.Name);
                    }

                    var message = await SaveBodyStats() ? AppRes.Saved : AppRes.SaveFailed;
                    NotificationComponent.ShowToast(message);
                });
            }
        }

        private double CalculateBodyFat()
        {
            double bodyFat = 0;
            try
            {
                // Only a GenderId of 1 (man, as the BMI page sets it) uses the waist-minus-neck
                // formula. Any other id uses the formula that includes hip.
                if (BodyStat.GenderId == 1)
                {
                    // Log-based girth formula using waist, neck and height. If waist is not larger
                    // than neck, Math.Log10 returns NaN or -Infinity instead of throwing, so Bodyfat
                    // can be stored as NaN.
                    bodyFat = 495 / (1.0324 - 0.19077 * Math.Log10(BodyStat.waist - BodyStat.neck) + 0.15456 * Math.Log10(Convert.ToDouble(BodyStat.height))) - 450;
                }
                else
                {
                    // Any gender id other than 1 adds hip to waist before subtracting neck. Waist
                    // 75, hip 95, neck 33 and height 165 give 495 / (1.29579 - 0.35004 × log10 137
                    // + 0.221 × log10 165) - 450 ≈ 26.92.
                    bodyFat = 495 / (1.29579 - 0.35004 * Math.Log10(BodyStat.waist + BodyStat.hip - BodyStat.neck) + 0.221 * Math.Log10(Convert.ToDouble(BodyStat.height))) - 450;
                }
                // Two decimals are kept; the first formula with waist 85, neck 38 and height 180
                // gives about 16.11.
                BodyStat.Bodyfat = Math.Round(bodyFat, 2);
            }
            catch (Exception ex)
            {
                ex.Report(nameof(CalculateBodyFat), BodyStat);
            }
            // Raised whether or not the calculation succeeded. The unrounded return value is
            // ignored by CalculateClick.
            RaisePropertyChanged(nameof(BodyStat));
            return bodyFat;
        }

        public Command ShowAllStatsClick
        {
            get
            {
                return new Command(async () =>
                    await CoreMethods.PushPageModel<BodyStatsListPageModel>(animate: true)
                );
            }
        }

        public Command BmiEditCommand
        {
            get
            {
                return new Command(async () =>
                {
                    // Passes the same record to BmiPageModel. Its Init keeps the record, and its
                    // close and calculate commands pop it back into ReverseInit here.
                    await CoreMethods.PushPageModel<BmiPageModel>(BodyStat, true);
                });
            }
        }

    }
}
