/*
 * Bindable body-stat row holding a named value, an icon and min/max bounds (0 and 500 by default).
 * It raises change notifications through SetProperty when the value changes.
 */
using System;
using Fitness.Shared.Database;

namespace Fitness.Shared.Models
{
    public class BodyStatList : NotifyPropertyChangedBase
    {
        public string Name { get; set; }

        double _value;
        public double Value
        {
            get => _value;
            set
            {
                // Only positive values are rounded, to one decimal, so 72.46 is stored as 72.5,
                // while 0 and negative values pass through unchanged.
                if (value > 0)
                    value = Math.Round(value, 1);
                SetProperty(ref _value, value);
            }
        }

        public double MinValue { get; set; }
        public double MaxValue { get; set; } = 500;
        public string Icon { get; set; }
    }
}
