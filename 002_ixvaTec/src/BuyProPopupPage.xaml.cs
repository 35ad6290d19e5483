/*
 * Builds the page's view tree in code: shared styles and converters, then a vertical stack with a
 * close icon above a single-selection product list that writes the chosen item to SelectedIap.
 */
using FFImageLoading.Svg.Forms;
using Fitness.Shared.Convertors;
using ixvaTec.Convertors;
using Syncfusion.ListView.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace ixvaTec
{
    public partial class BuyProPage : BaseModalPage
    {
        private SvgCachedImage btnClose;
        private SfListView listSubs;

        private void InitializeComponent()
        {
            var appColorToButtonConverter = new PopupEssentials.Converters.AppColorToButtonConverter();
            var freeTrialConverter = new FreeTrialConverter();
            var trialVisibilityConverter = new TrialVisibilityConverter();
            var resources = new ResourceDictionary();
            var priceTemplate = new ControlTemplate();
            var closeTap = new TapGestureRecognizer();
            var closeImage = new SvgCachedImage();
            var headerTemplate = new DataTemplate();
            var spanLayout = new Syncfusion.ListView.XForms.GridLayout();
            var itemTemplate = new DataTemplate();
            var footerTemplate = new DataTemplate();
            var subscriptionList = new SfListView();
            var rootLayout = new StackLayout();

            var nameScope = NameScope.GetNameScope(this) ?? new NameScope();
            NameScope.SetNameScope(this, nameScope);
            nameScope.RegisterName("btnClose", closeImage);
            if (closeImage.StyleId == null)
            {
                closeImage.StyleId = "btnClose";
            }
            nameScope.RegisterName("listSubs", subscriptionList);
            if (subscriptionList.StyleId == null)
            {
                subscriptionList.StyleId = "listSubs";
            }
            btnClose = closeImage;
            listSubs = subscriptionList;

            Resources = resources;
            resources.Add("AppColorToButtonConverter", appColorToButtonConverter);
            resources.Add("FreeTrialConverter", freeTrialConverter);
            resources.Add("TrialVisibilityConverter", trialVisibilityConverter);

            var doneIconStyle = new Style(typeof(SvgCachedImage));
            doneIconStyle.Setters.Add(new Setter { Property = VisualElement.WidthRequestProperty, Value = ByIdiom(16, 24, 32) });
            doneIconStyle.Setters.Add(new Setter { Property = VisualElement.HeightRequestProperty, Value = ByIdiom(16, 24, 32) });
            doneIconStyle.Setters.Add(new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.Start });
            resources.Add("DoneIconStyle", doneIconStyle);

            var txtStyle = new Style(typeof(Label));
            txtStyle.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = Device.GetNamedSize(NamedSize.Small, typeof(Label)) });
            txtStyle.Setters.Add(new Setter { Property = Label.FontFamilyProperty, Value = "FontRegular" });
            txtStyle.Setters.Add(new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.StartAndExpand });
            txtStyle.Setters.Add(new Setter { Property = View.VerticalOptionsProperty, Value = LayoutOptions.Center });
            txtStyle.Setters.Add(new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.Transparent });
            txtStyle.Setters.Add(new Setter { Property = View.MarginProperty, Value = new Thickness(10, 0, 0, 0) });
            resources.Add("txtStyle", txtStyle);

            var lblPriceStyle = new Style(typeof(Label));
            lblPriceStyle.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = Device.GetNamedSize(NamedSize.Small, typeof(Label)) });
            lblPriceStyle.Setters.Add(new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.CenterAndExpand });
            lblPriceStyle.Setters.Add(new Setter { Property = Label.FontFamilyProperty, Value = "FontLight" });
            lblPriceStyle.Setters.Add(new Setter { Property = View.VerticalOptionsProperty, Value = LayoutOptions.EndAndExpand });
            resources.Add("LblPriceStyle", lblPriceStyle);

            var lblDescriptionStyle = new Style(typeof(Label));
            lblDescriptionStyle.Setters.Add(new Setter { Property = Label.FontFamilyProperty, Value = "FontMedium" });
            lblDescriptionStyle.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = Device.GetNamedSize(NamedSize.Medium, typeof(Label)) });
            lblDescriptionStyle.Setters.Add(new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.CenterAndExpand });
            resources.Add("LblDescriptionStyle", lblDescriptionStyle);

            var lblNameStyle = new Style(typeof(Label));
            lblNameStyle.Setters.Add(new Setter { Property = View.MarginProperty, Value = new Thickness(5, 5) });
            lblNameStyle.Setters.Add(new Setter { Property = Label.FontAttributesProperty, Value = FontAttributes.Bold });
            lblNameStyle.Setters.Add(new Setter { Property = Label.FontFamilyProperty, Value = "FontBold" });
            lblNameStyle.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = Device.GetNamedSize(NamedSize.Small, typeof(Label)) });
            lblNameStyle.Setters.Add(new Setter { Property = View.VerticalOptionsProperty, Value = LayoutOptions.StartAndExpand });
            resources.Add("LblNameStyle", lblNameStyle);

            var lblTitleStyle = new Style(typeof(Label));
            lblTitleStyle.BasedOn = txtStyle;
            lblTitleStyle.Setters.Add(new Setter { Property = Label.FontFamilyProperty, Value = "FontBold" });
            lblTitleStyle.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = Device.GetNamedSize(NamedSize.Small, typeof(Label)) });
            lblTitleStyle.Setters.Add(new Setter { Property = Label.HorizontalTextAlignmentProperty, Value = TextAlignment.Center });
            resources.Add("LblTitleStyle", lblTitleStyle);

            var labelTrialStyle = new Style(typeof(Label));
            labelTrialStyle.Setters.Add(new Setter { Property = View.MarginProperty, Value = new Thickness(5) });
            labelTrialStyle.Setters.Add(new Setter { Property = Label.FontFamilyProperty, Value = "FontBlack" });
            labelTrialStyle.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = Device.GetNamedSize(NamedSize.Micro, typeof(Label)) });
            labelTrialStyle.Setters.Add(new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.CenterAndExpand });
            labelTrialStyle.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = Color.Red });
            labelTrialStyle.Setters.Add(new Setter { Property = View.VerticalOptionsProperty, Value = LayoutOptions.CenterAndExpand });
            resources.Add("LabelTrialStyle", labelTrialStyle);

            ((IDataTemplate)priceTemplate).LoadTemplate = CreateSubscriptionItemView;
            resources.Add("PriceTemplate", priceTemplate);

            SetBinding(TitleProperty, new Binding("name"));

            closeImage.SetValue(Grid.RowProperty, 0);
            closeImage.HeightRequest = ByIdiom(32, 48, 64);
            closeImage.HorizontalOptions = LayoutOptions.End;
            closeImage.SetBinding(SvgCachedImage.ReplaceStringMapProperty,
                new Binding("BuyProRQ", converter: appColorToButtonConverter, converterParameter: "#FFFFFF"));
            closeImage.SetValue(FFImageLoading.Forms.CachedImage.SourceProperty,
                new FFImageLoading.Forms.ImageSourceConverter().ConvertFromInvariantString("resource://Fitness.Shared.Images.Icons.close.svg?assembly=Fitness.Shared"));
            closeImage.Style = (Style)Application.Current.Resources["InfoIconStyle"];
            closeTap.Tapped += CloseClicked;
            closeImage.GestureRecognizers.Add(closeTap);
            rootLayout.Children.Add(closeImage);

            subscriptionList.SetValue(Grid.RowProperty, 5);
            subscriptionList.Margin = new Thickness(10, 0);
            subscriptionList.AllowGroupExpandCollapse = false;
            subscriptionList.AllowSwiping = false;
            subscriptionList.AutoFitMode = AutoFitMode.Height;
            subscriptionList.AutomationId = "AutListSubs";
            subscriptionList.BackgroundColor = Color.White;
            subscriptionList.HorizontalOptions = LayoutOptions.FillAndExpand;
            subscriptionList.IsStickyFooter = false;
            subscriptionList.IsStickyHeader = false;
            subscriptionList.ItemSpacing = new Thickness(1);
            subscriptionList.SetBinding(SfListView.ItemsSourceProperty, new Binding("IapProducts"));
            subscriptionList.Orientation = Syncfusion.ListView.XForms.Orientation.Vertical;
            subscriptionList.SetBinding(SfListView.SelectedItemProperty, new Binding("SelectedIap", BindingMode.OneWayToSource));
            subscriptionList.SelectionBackgroundColor = Color.Yellow;
            subscriptionList.SelectionMode = Syncfusion.ListView.XForms.SelectionMode.Single;
            subscriptionList.VerticalOptions = LayoutOptions.FillAndExpand;

            ((IDataTemplate)headerTemplate).LoadTemplate = new PurchaseOptionsTemplate
            {
                parentValues = new object[] { headerTemplate, subscriptionList, rootLayout, this },
                root = this
            }.LoadDataTemplate;
            subscriptionList.HeaderTemplate = headerTemplate;

            spanLayout.SpanCount = (int)ByIdiom(2, 1, 1);
            subscriptionList.LayoutManager = spanLayout;

            ((IDataTemplate)itemTemplate).LoadTemplate = LoadProductTemplate;
            subscriptionList.ItemTemplate = itemTemplate;

            ((IDataTemplate)footerTemplate).LoadTemplate = LoadDataTemplate;
            subscriptionList.FooterTemplate = footerTemplate;

            rootLayout.Children.Add(subscriptionList);
            Content = rootLayout;
        }

        /// <summary>
        /// Any idiom other than phone or tablet gets the third value; for example, ByIdiom(2, 1, 1)
        /// gives two list columns only on phones.
        /// </summary>
        private static double ByIdiom(double phone, double tablet, double other)
        {
            switch (Device.Idiom)
            {
                case TargetIdiom.Phone:
                    return phone;
                case TargetIdiom.Tablet:
                    return tablet;
                default:
                    return other;
            }
        }
    }
}
