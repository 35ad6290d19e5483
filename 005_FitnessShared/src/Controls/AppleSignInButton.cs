/*
 * The button's text is set once at construction. Its colours follow ButtonStyle: the constructor
 * applies them first, and every later style change applies them again.
 */
using Fitness.Shared.Resx;
using Xamarin.Forms;

namespace Fitness.Shared.Controls
{
    /// <summary>
    /// The "Sign in with Apple" button, drawn in Apple's black or white style.
    /// </summary>
    public enum AppleSignInButtonStyle { Black, White }

    public class AppleSignInButton : Button
    {
        /// <summary>
        /// Each change re-applies colours through ApplyStyle.
        /// </summary>
        public static readonly BindableProperty ButtonStyleProperty = BindableProperty.Create(nameof(ButtonStyle), typeof(AppleSignInButtonStyle), typeof(AppleSignInButton), AppleSignInButtonStyle.Black,
            propertyChanged: (bindable, oldValue, newValue) => ((AppleSignInButton)bindable).ApplyStyle());

        public AppleSignInButton()
        {
            Text = $"{AppRes.LoginWith} Apple";
            // Needed because the Black default never raises propertyChanged.
            ApplyStyle();
        }

        public AppleSignInButtonStyle ButtonStyle
        {
            get => (AppleSignInButtonStyle)GetValue(ButtonStyleProperty);
            set => SetValue(ButtonStyleProperty, value);
        }

        void ApplyStyle()
        {
            // Any value other than Black gives the white look.
            BackgroundColor = ButtonStyle == AppleSignInButtonStyle.Black ? Color.Black : Color.White;
            TextColor = ButtonStyle == AppleSignInButtonStyle.Black ? Color.White : Color.Black;
        }
    }
}
