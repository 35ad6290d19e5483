/*
 * Makes an SVG image tappable through one tap recognizer. The recognizer's Command is bound to
 * this view's Command, so a tap runs that command and also raises ItemTapped with this image as
 * the sender.
 */
using System;
using System.Windows.Input;
using FFImageLoading.Svg.Forms;
using Xamarin.Forms;

namespace XFNumericUpDownEntry.Shared
{
    /// <summary>
    /// An svg image that runs Command and raises ItemTapped when tapped.
    /// </summary>
    public class ImageButton : SvgCachedImage
    {
        public static readonly BindableProperty CommandProperty =
            BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(ImageButton));

        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        public event EventHandler ItemTapped;

        public ImageButton()
        {
            var tap = new TapGestureRecognizer();
            // Binding with this view as the source keeps the recognizer's command in step when
            // Command is changed later.
            tap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding(nameof(Command), source: this));
            tap.Tapped += (sender, e) => ItemTapped?.Invoke(this, e);
            GestureRecognizers.Add(tap);
        }
    }
}
