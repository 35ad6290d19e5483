/*
 * Wraps a Syncfusion list view and exposes two bindable properties whose change callbacks push
 * their values onto the inner list. Orientation is copied straight to the list, while
 * IsLinearLayout chooses between a linear layout and a grid layout. Both callbacks reach the list
 * through the field that InitializeComponent fills from the XAML.
 */
using System;
using Syncfusion.ListView.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ixvaTec
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class cwGoals : ContentView
    {
        public static readonly BindableProperty OrientationProperty = BindableProperty.Create("Orientation", typeof(Orientation), typeof(cwGoals), Orientation.Vertical, BindingMode.TwoWay, null, OrientationChanged);

        /// <summary>
        /// Called whenever Orientation is set, and copies the new value onto the inner list so the
        /// wrapper and list stay in step.
        /// </summary>
        private static void OrientationChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (newValue != oldValue)
            {
                var obj = bindable as cwGoals;
                var val = (Orientation)newValue;
                obj.listGoals.Orientation = val;
            }
        }

        public Orientation Orientation
        {
            get { return (Orientation)GetValue(OrientationProperty); }
            set { SetValue(OrientationProperty, value); }
        }

        public static readonly BindableProperty IsLinearLayoutProperty = BindableProperty.Create("IsLinearLayout", typeof(bool), typeof(cwGoals), null, BindingMode.TwoWay, null, LayoutManagerChanged);

        /// <summary>
        /// Builds a fresh layout manager on each change: true gives a linear list, false a grid.
        /// </summary>
        private static void LayoutManagerChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (newValue != oldValue)
            {
                var obj = bindable as cwGoals;
                // The grid's column count depends on the device, so a phone or TV gets 2 columns
                // and any other idiom gets 3.
                if ((Boolean)newValue == true)
                    obj.listGoals.LayoutManager = new LinearLayout();
                else
                    obj.listGoals.LayoutManager = new GridLayout
                    {
                        SpanCount =
                            (Device.Idiom == TargetIdiom.Phone || Device.Idiom == TargetIdiom.TV) ? 2 : 3
                    };
            }
        }

        public bool IsLinearLayout
        {
            get { return (Boolean)GetValue(IsLinearLayoutProperty); }
            set { SetValue(IsLinearLayoutProperty, value); }
        }
        public SfListView ListGoals { get; set; }

        public cwGoals()
        {
            InitializeComponent();

            // Exposes the list built from the XAML so outside code can reach it directly.
            ListGoals = listGoals;
        }
    }
}
