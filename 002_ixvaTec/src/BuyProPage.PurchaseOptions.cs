using Fitness.Shared.Resx;
using FFImageLoading.Svg.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace ixvaTec
{
    public partial class BuyProPage : BaseModalPage
    {
        private sealed partial class PurchaseOptionsTemplate
        {
            internal object[] parentValues;
            internal BuyProPage root;

            private const string DoneIconSource = "resource://ixvaTec.Images.Icons.done.svg";

            /// <summary>
            /// Order matters. Entry i fills grid row i and the label registered as lblInfo(i+1), so
            /// BuyProText10 ends up in lblInfo6. Adding a key adds a row, an icon and a label.
            /// </summary>
            private static readonly string[] InfoTextKeys =
            {
                "BuyProText1",
                "BuyProText2",
                "BuyProText3",
                "BuyProText4",
                "BuyProText5",
                "BuyProText10",
                "BuyProText7",
                "BuyProText8",
                "BuyProText9",
            };

            /// <summary>
            /// Called once per template instance. Each call builds a new tree with its own
            /// NameScope, so registered names never clash between instances. The local root hides
            /// the field of the same name.
            /// </summary>
            internal object LoadDataTemplate()
            {
                var root = new StackLayout();
                var nameScope = new NameScope();
                NameScope.SetNameScope(root, nameScope);

                var lblPurchase = new Label();
                var lblPurchaseFull = new Label();
                var lblTitle = new Label();
                var infoLabels = new Label[InfoTextKeys.Length];
                for (int i = 0; i < infoLabels.Length; i++)
                {
                    infoLabels[i] = new Label();
                }

                Register(nameScope, lblPurchase, "lblPurchase");
                Register(nameScope, lblPurchaseFull, "lblPurchaseFull");
                for (int i = 0; i < infoLabels.Length; i++)
                {
                    Register(nameScope, infoLabels[i], "lblInfo" + (i + 1));
                }
                Register(nameScope, lblTitle, "lblTitle");

                // Purchase offered together with the trial message
                var trialPanel = new StackLayout();
                trialPanel.SetValue(Grid.RowProperty, 1);
                // The trial panel and its separator bind to the same flag, so they appear and
                // disappear together.
                trialPanel.SetBinding(VisualElement.IsVisibleProperty, "BuyProRQ.lblTrialMessageVisible");
                trialPanel.Orientation = StackOrientation.Vertical;
                lblPurchase.SetDynamicResource(VisualElement.StyleProperty, "LblTitleStyle");
                lblPurchase.SetBinding(Label.TextProperty, "BuyProRQ.BuyWorkoutText");
                trialPanel.Children.Add(lblPurchase);
                // Both paths are relative to the page's binding context: the command runs on tap,
                // and the product feeds the price template.
                trialPanel.Children.Add(CreatePriceFrame("BuyIapCommand", "IapPurchase"));
                root.Children.Add(trialPanel);

                var trialSeparator = CreateSeparator();
                trialSeparator.SetBinding(VisualElement.IsVisibleProperty, "BuyProRQ.lblTrialMessageVisible");
                root.Children.Add(trialSeparator);

                lblPurchaseFull.SetDynamicResource(VisualElement.StyleProperty, "LblTitleStyle");
                lblPurchaseFull.Text = Translate("BuyPro", true);
                root.Children.Add(lblPurchaseFull);

                // Benefits of the pro version
                var benefitsGrid = new Grid { Margin = new Thickness(5, 0) };
                // One auto-height row per benefit. Column 0 holds the done icon and column 1 holds
                // its text.
                for (int i = 0; i < InfoTextKeys.Length; i++)
                {
                    benefitsGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                }
                benefitsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                benefitsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

                var iconConverter = new FFImageLoading.Forms.ImageSourceConverter();
                for (int i = 0; i < InfoTextKeys.Length; i++)
                {
                    var doneIcon = new SvgCachedImage();
                    doneIcon.SetValue(Grid.RowProperty, i);
                    doneIcon.SetValue(Grid.ColumnProperty, 0);
                    doneIcon.Source = (ImageSource)iconConverter.ConvertFromInvariantString(DoneIconSource);
                    doneIcon.SetDynamicResource(VisualElement.StyleProperty, "DoneIconStyle");
                    benefitsGrid.Children.Add(doneIcon);
                }

                for (int i = 0; i < infoLabels.Length; i++)
                {
                    var infoLabel = infoLabels[i];
                    infoLabel.SetValue(Grid.RowProperty, i);
                    infoLabel.SetValue(Grid.ColumnProperty, 1);
                    infoLabel.SetDynamicResource(VisualElement.StyleProperty, "txtStyle");
                    infoLabel.Text = Translate(InfoTextKeys[i]);
                    benefitsGrid.Children.Add(infoLabel);
                }
                root.Children.Add(benefitsGrid);

                root.Children.Add(CreatePriceFrame("BuyIapFullCommand", "IapFullPurchase"));
                root.Children.Add(CreateSeparator());

                lblTitle.SetValue(Grid.RowProperty, 3);
                lblTitle.SetDynamicResource(VisualElement.StyleProperty, "LblTitleStyle");
                lblTitle.Text = Translate("SubscribeProTitle", true);
                root.Children.Add(lblTitle);

                return root;
            }

            /// <summary>
            /// Registers the element for lookup by name in this scope. The name becomes the StyleId
            /// only when none was set, so an explicit StyleId is kept.
            /// </summary>
            private static void Register(NameScope nameScope, Element element, string name)
            {
                ((INameScope)nameScope).RegisterName(name, element);
                if (element.StyleId == null)
                {
                    element.StyleId = name;
                }
            }

            /// <summary>
            /// ProvideValue is given no service provider. isUpper asks the extension for upper-case
            /// text.
            /// </summary>
            private static string Translate(string key, bool isUpper = false)
            {
                var translate = new TranslateExtension { Text = key };
                if (isUpper)
                {
                    translate.IsUpper = true;
                }
                return (string)translate.ProvideValue(null);
            }

            /// <summary>
            /// Tapping anywhere on the frame runs the command at commandPath. The TemplatedView's
            /// binding context moves to productPath, so PriceTemplate binds against that product.
            /// </summary>
            private static Frame CreatePriceFrame(string commandPath, string productPath)
            {
                var frame = new Frame
                {
                    Margin = new Thickness(1),
                    BackgroundColor = Color.AliceBlue,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                };
                frame.SetDynamicResource(VisualElement.StyleProperty, "frmStyle");
                frame.VerticalOptions = LayoutOptions.FillAndExpand;

                var tap = new TapGestureRecognizer();
                tap.SetBinding(TapGestureRecognizer.CommandProperty, commandPath);
                frame.GestureRecognizers.Add(tap);

                var price = new TemplatedView();
                price.SetBinding(BindableObject.BindingContextProperty, productPath);
                price.SetDynamicResource(TemplatedView.ControlTemplateProperty, "PriceTemplate");
                frame.Content = price;

                return frame;
            }

            /// <summary>
            /// Two silver lines that fill and expand share the width around the upper-case "Or"
            /// label between them.
            /// </summary>
            private static StackLayout CreateSeparator()
            {
                var separator = new StackLayout
                {
                    Margin = new Thickness(5),
                    Orientation = StackOrientation.Horizontal,
                };
                separator.SetValue(Grid.RowProperty, 2);

                separator.Children.Add(CreateSeparatorLine());

                var lblOr = new Label
                {
                    Text = Translate("Or", true),
                    TextColor = Color.Black,
                    VerticalOptions = LayoutOptions.Start,
                };
                separator.Children.Add(lblOr);

                separator.Children.Add(CreateSeparatorLine());

                return separator;
            }

            private static BoxView CreateSeparatorLine()
            {
                return new BoxView
                {
                    BackgroundColor = Color.Silver,
                    HeightRequest = 1,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.Center,
                };
            }
        }
    }
}
