/*
 * Edits the gender and computes the body mass index of a BodyStats record passed in by the calling
 * page, then hands the same record back on close. Init keeps the record and GenderSelectionCmd
 * writes its gender id. CalculateClick runs CalculateBMI and then pops with the record as return
 * data.
 */
using System;
using FreshMvvm;
using Xamarin.Forms;
using Fitness.Shared.Resx;
using Fitness.Shared.Components;
using Fitness.Shared.Helpers;
using Fitness.Shared.Database.Model;

namespace ixvaTec
{
    public class BmiPageModel : BaseModalPageModel
    {
        public BodyStats BodyStat { get; set; }


        public Command CalculateClick
        {
            get
            {
                return new Command(async () =>
                {
                    CalculateBMI();
                    await CoreMethods.PopPageModel(BodyStat, true);
                });
            }
        }

        public Command<string> GenderSelectionCmd
        {
            get
            {

                return new Command<string>((genderId) =>
                {
                    // The command parameter must be a numeric string; int.Parse throws
                    // FormatException otherwise, and nothing here catches it.
                    BodyStat.GenderId = int.Parse(genderId);
                });
            }
        }

        public override Command CloseCommand
        {
            get
            {
                return new Command(async () =>
                {
                    await CoreMethods.PopPageModel(BodyStat, true);
                });
            }
        }

        public string BmiBackgroundColor { get; set; }

        public override void Init(object initData)
        {
            base.Init(initData);
            var bodyStat = initData as BodyStats;
            if (bodyStat != null)
            {
                BodyStat = bodyStat;
            }

        }

        protected override void ViewIsAppearing(object sender, EventArgs e)
        {
            base.ViewIsAppearing(sender, e);
        }

        public void CalculateBMI()
        {

            try
            {
                // Skips the calculation unless both weight and height are positive, which also
                // keeps the division away from zero. Weight is divided by the square of height
                // over 100: weight 80 and height 180 give 80 / 3.24 = 24.69.
                if (BodyStat.Weight > 0 && BodyStat.height > 0)
                {
                    // Formula https://en.wikipedia.org/wiki/Body_mass_index
                    var bmi = Math.Round((Convert.ToDouble(BodyStat.Weight) / Math.Pow((Convert.ToDouble(BodyStat.height) / 100), 2)), 2);
                    // Three bands pick the color string: below 25, from 25 up to but not including
                    // 30, and 30 or more. A value of 24.69 lands in the first band.
                    if (bmi < 25)
                    {
                        BmiBackgroundColor = "#3CB371";
                    }
                    else if (bmi < 30)
                    {
                        BmiBackgroundColor = "#FFFF00";
                    }
                    else
                    {
                        BmiBackgroundColor = "#ff0000";
                    }

                    // The rounded value is formatted with Settings.CurrentCultureInfo and parsed
                    // back. Any exception in the block is reported and leaves Bmi unchanged.
                    BodyStat.Bmi = Convert.ToDouble(Math.Round(bmi, 2).ToString(Settings.CurrentCultureInfo));
                }
            }
            catch (Exception ex)
            {
                ex.Report<string>();
            }

        }
    }
}
