/*
 * Shows five mood icons, levels 1 to 5, each icon taken from MoodIconConverter. MoodId is bound
 * two-way to the BindingContext's MoodId. A tap writes its level into MoodId, and every change
 * re-dims the icons so that only the chosen one is fully opaque.
 */
using FFImageLoading.Svg.Forms;
using Fitness.Shared.Convertors;
using Xamarin.Forms;

namespace ixvaTec.Pages.ContentViews.Shared
{
    // The mood of a workout log: one icon per level; tapping one sets the page model's MoodId.
    public class _moodLevel : ContentView
    {
        public static readonly BindableProperty MoodIdProperty = BindableProperty.Create(nameof(MoodId), typeof(int), typeof(_moodLevel), 0, BindingMode.TwoWay, propertyChanged: (b, o, n) => ((_moodLevel)b).ShowSelected());

        public int MoodId
        {
            get => (int)GetValue(MoodIdProperty);
            set => SetValue(MoodIdProperty, value);
        }

        readonly StackLayout icons = new StackLayout { Orientation = StackOrientation.Horizontal, HorizontalOptions = LayoutOptions.Center };

        public _moodLevel()
        {
            var converter = new MoodIconConverter();
            for (var level = 1; level <= 5; level++)
            {
                // The copy gives each tap command its own level; the loop variable alone would be
                // shared and read as 6 after the loop.
                var mood = level;
                var icon = new SvgCachedImage { Source = (string)converter.Convert(mood, null, null, null), WidthRequest = 40, HeightRequest = 40 };
                icon.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(() => MoodId = mood) });
                icons.Children.Add(icon);
            }
            Content = icons;
            // The path is "MoodId" on the BindingContext, and the property's default mode is
            // TwoWay, so taps update the page model.
            this.SetBinding(MoodIdProperty, nameof(MoodId));
            ShowSelected();
        }

        void ShowSelected()
        {
            // The icon at index i stands for level i + 1. With MoodId 0 (the default) or any value
            // outside 1 to 5, every icon stays at 0.4.
            for (var i = 0; i < icons.Children.Count; i++)
                icons.Children[i].Opacity = MoodId == i + 1 ? 1 : 0.4;
        }
    }
}
