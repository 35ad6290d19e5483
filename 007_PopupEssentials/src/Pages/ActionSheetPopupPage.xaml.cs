/*
 * Shows a list of actions as a popup action sheet whose look comes from a settings object. The
 * constructor falls back to default settings when none are given. It puts named styles and a
 * converter into the page resources, then loads the markup and applies the layout and background
 * settings. Last, it binds a page model built from the actions and the page's navigation. When the
 * page disappears it clears its own parent link.
 */
using System.Collections.Generic;
using PopupEssentials.Converters;
using PopupEssentials.Models;
using PopupEssentials.Settings;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PopupEssentials.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ActionSheetPopupPage : Rg.Plugins.Popup.Pages.PopupPage
    {     
        /// <summary>
        /// The optional automationIDList becomes the main layout's AutomationId. It defaults to
        /// "AutOptions" when the caller passes nothing.
        /// </summary>
        public ActionSheetPopupPage(List<Actions> actions, ActionSheetSettings actionSheetSettings = null, string automationIDList = "AutOptions" )
        {
            // Every later step reads properties from the settings object, so a null argument is
            // replaced with a default instance first.
            if(actionSheetSettings == null)
            {
                actionSheetSettings = new ActionSheetSettings();
            }

            // Resources are built before InitializeComponent so that the markup it loads can find
            // these styles and the converter by key. Called after it, lookups by these keys during
            // loading would not see them.
            GetDynamicSizes(actionSheetSettings);

            InitializeComponent();
            // The named element mainLayout only exists once InitializeComponent has run, so these
            // assignments must follow it.
            mainLayout.AutomationId = automationIDList;

            mainLayout.Margin = actionSheetSettings.MainMargin;
            mainLayout.HorizontalOptions = actionSheetSettings.MainHorizontalOptions;
            mainLayout.VerticalOptions = actionSheetSettings.MainVerticalOptions;
            this.BackgroundColor = actionSheetSettings.MainBackgroundColor;

            // The page model receives this page's Navigation, so it can drive navigation through
            // the same navigation object as the page.
            this.BindingContext = new ActionSheetPopupPageModel(actions, this.Navigation);
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            // Clears the page's parent after the base handling has run, so the page no longer
            // points at the element it was shown in.
            this.Parent = null;
        }

        void GetDynamicSizes(ActionSheetSettings actionSheetSettings)
        {
            // Style for SVG icons. The icon's margin comes from ButtonMargin, so changing that
            // setting moves both the icons and the spacing the settings describe for buttons.
            var infoIconStyle = new Style(typeof(FFImageLoading.Svg.Forms.SvgCachedImage))
            {
                Setters =
                {
                    new Setter
                    {
                        Property = VisualElement.HeightRequestProperty,
                        Value = actionSheetSettings.IconHeight
                    },
                    new Setter
                    {
                        Property = VisualElement.WidthRequestProperty,
                        Value =  actionSheetSettings.IconWidth
                    },
                    new Setter
                    {
                        Property = View.HorizontalOptionsProperty,
                        Value =  actionSheetSettings.IconHorizontalOptions
                    },
                    new Setter
                    {
                        Property = View.VerticalOptionsProperty,
                        Value =  actionSheetSettings.IconVerticalOptions
                    },
                    new Setter
                    {
                        Property = View.MarginProperty,
                        Value = actionSheetSettings.ButtonMargin
                    }
                }
            };

            // Label style taking colour, alignment and font size from the settings. Labels that
            // use the lblStyle key pick these values up together.
            var lblStyle = new Style(typeof(Label))
            {
                Setters =
                {
                    new Setter
                    {
                        Property = Label.TextColorProperty,
                        Value = actionSheetSettings.TextColor
                    },
                    new Setter
                    {
                        Property = View.HorizontalOptionsProperty,
                        Value = actionSheetSettings.TextHorizontalOptions
                    },
                    new Setter
                    {
                        Property = View.VerticalOptionsProperty,
                        Value = actionSheetSettings.TextVerticalOptions
                    },
                    new Setter
                    {
                        Property = Label.FontSizeProperty,
                        Value = actionSheetSettings.FontSize
                    },
                }
            };

            // Frame style that draws each action as a button-like frame with shadow, border,
            // corners, padding, alignment and background taken from the settings.
            var frameStyle = new Style(typeof(Frame))
            {
                Setters = 
                {
                    new Setter 
                    {
                        Property = Frame.HasShadowProperty, 
                        Value = actionSheetSettings.HasShadow
                    },
                    new Setter 
                    {
                        Property = Frame.BorderColorProperty, 
                        Value = actionSheetSettings.BorderColor
                    },
                    new Setter 
                    {
                        Property = Frame.CornerRadiusProperty, 
                        Value = actionSheetSettings.CornerRadius
                    },
                    new Setter 
                    { 
                        Property = Frame.PaddingProperty, 
                        Value = actionSheetSettings.Padding
                    },
                    new Setter
                    {
                        Property = View.HorizontalOptionsProperty,
                        Value =  actionSheetSettings.ButtonHorizontalOptions
                    },
                    new Setter
                    {
                        Property = View.VerticalOptionsProperty,
                        Value =  actionSheetSettings.ButtonVerticalOptions
                    },
                    new Setter
                    {
                        Property = View.BackgroundColorProperty,
                        Value =  actionSheetSettings.ButtonBackgroundColor
                    }
                }
            };

            // Explicit sizes are added only when positive. For example, a ButtonHeightRequest of 0
            // adds no height setter, so the frame sizes from its content and layout options. A
            // value of 50 adds a HeightRequest of 50.
            if (actionSheetSettings.ButtonHeightRequest > 0)
            {
                frameStyle.Setters.Add(new Setter 
                { 
                    Property = VisualElement.HeightRequestProperty, 
                    Value = actionSheetSettings.ButtonHeightRequest 
                });
            }

            if (actionSheetSettings.ButtonWidthRequest > 0)
            {
                frameStyle.Setters.Add(new Setter 
                { 
                    Property = VisualElement.WidthRequestProperty, 
                    Value = actionSheetSettings.ButtonWidthRequest 
                });
            }

            // Resources

            var appColorToButtonConverter = new AppColorToButtonConverter();

            // These keys are the names the markup has to use; a key that does not match finds
            // nothing.
            ResourceDictionary resourceDictionary = new ResourceDictionary();
            resourceDictionary.Add("frameStyle", frameStyle);
            resourceDictionary.Add("lblStyle", lblStyle);
            resourceDictionary.Add("InfoIconStyle", infoIconStyle);
            resourceDictionary.Add("AppColorToButtonConverter", appColorToButtonConverter);

            // Assigning a new dictionary replaces the page's whole resource set rather than
            // merging into it.
            this.Resources = resourceDictionary;
        }
    }
}
