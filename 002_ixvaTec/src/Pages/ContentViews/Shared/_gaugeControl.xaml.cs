/*
 * A content view for a timer gauge that, after InitializeComponent, exposes its XAML-named layout
 * and labels through public properties. A size-change handler tracks orientation in IsVertical and
 * resizes the icon only when the orientation flips. A PropertyChanging handler on the pause-timer
 * label reads the remaining time from a cached PausePageModel and pulses the label during the
 * final seconds, with Bouncing preventing overlapping pulses.
 */
using Fitness.Shared.Convertors;
using FreshMvvmSample.PageModels;
using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ixvaTec.Pages.ContentViews.Shared
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class _gaugeControl : ContentView
    {
        public StackLayout SfCircularGauge { get; set; }
        public Label LblRest { get; set; }
        public Label LblPauseTimer { get; set; }
        public Label LblTotalTimer { get; set; }
        public _gaugeControl()
        {
            // The named XAML elements are created here, so the property assignments below must
            // come after this call.
            this.InitializeComponent();

            lblTotalTimer.FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label));
            LblPauseTimer = lblPauseTimer;
            LblRest = lblRest;
            LblTotalTimer = lblTotalTimer;
            SfCircularGauge = timerGauge;
        }
        public Boolean? IsVertical { get; set; }

        private void OnSizeChanged(object sender, EventArgs e)
        {
            try
            {
                // A null IsVertical lets the first size event set it, and later events change the
                // icon only on a real flip; equal height and width match neither branch.
                if ((this.Height > this.Width) && (IsVertical == null || IsVertical == false))
                {
                    IsVertical = true;
                    imgIcon.HeightRequest = Device.Idiom == TargetIdiom.Phone ? 72 : 144;
                }
                else
                if ((this.Height < this.Width) && (IsVertical == null || IsVertical == true))
                {
                    IsVertical = false;
                    imgIcon.HeightRequest = 72;
                }

            }
            catch (Exception ex)
            {

            }
        }

        public Boolean Bouncing { get; set; }
        public PausePageModel vm { get; set; }
        /// <summary>
        /// PropertyChanging runs before the label's Text is replaced, so the pulse starts as each
        /// new timer value arrives.
        /// </summary>
        private async void lblPauseTimer_PropertyChanging(object sender, Xamarin.Forms.PropertyChangingEventArgs e)
        {
            if (e.PropertyName == "Text" && this.BindingContext is PausePageModel)
            {
                if (vm == null) vm = (PausePageModel)this.BindingContext;
                // The pulse runs only when TotalSeconds is strictly between 1 and 6; for example,
                // 3 pulses, but 1 and 6 do not.
                if (1 < vm.TimeSpan.TotalSeconds)
                    if (vm.TimeSpan.TotalSeconds < 6 && !Bouncing)
                    {
                        // Bouncing stays true through about 200 ms of awaits, so text changes in
                        // that window are skipped.
                        Bouncing = true;
                        lblPauseTimer.AnchorX = 0.48;
                        lblPauseTimer.AnchorY = 0.48;
                        await lblPauseTimer.ScaleTo(0.8, 50, Easing.Linear);
                        await System.Threading.Tasks.Task.Delay(100);
                        await lblPauseTimer.ScaleTo(1, 50, Easing.Linear);
                        Bouncing = false;
                    }
            }
        }

    }
}
