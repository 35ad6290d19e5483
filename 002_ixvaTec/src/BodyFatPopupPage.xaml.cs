/*
 * Builds a body-fat information popup in code: translated headings and paragraphs in a scrolling
 * grid, a nested women/men table of percentage ranges, and a close image pinned top-right.
 * InitializeComponent creates all views through CreateLabel and Translate, and the constructor
 * then attaches BodyFatPopupPageModel as binding context. GetInstance shares one page, and
 * CloseClick pops the topmost popup with animation.
 */
using System;
using System.Linq;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Rg.Plugins.Popup.Pages;

using Fitness.Shared.Resx;

namespace ixvaTec
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class BodyFatPopupPage : PopupPage
	{
        #region SingleTon

        /// <summary>
        /// Created on the first GetInstance call and reused afterwards, so every call returns the
        /// same page object.
        /// </summary>
        private static BodyFatPopupPage instance = null;
        public static BodyFatPopupPage GetInstance()
        {
            if (instance == null)
            {
                instance = new BodyFatPopupPage();
            }

            return instance;
        }

        #endregion

        private ScrollView layoutMain;
        private Label lblEssentialFat1;
        private Label lblEssentialFat2;
        private Label lblAthletes1;
        private Label lblAthletes2;
        private Label lblFitness1;
        private Label lblFitness2;
        private Label lblAverage1;
        private Label lblAverage2;
        private Label lblObese1;
        private Label lblObese2;
        private Image CloseImage;
		
		public BodyFatPopupPage ()
		{
			InitializeComponent ();
            // Set after the views exist; the close tap's command binding resolves "CloseClick"
            // against this model, not against the page.
            BindingContext = new BodyFatPopupPageModel();
        }

        public async void CloseClick(object sender, EventArgs e)
        {
            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync(true);
        }

        private void InitializeComponent()
        {
            var rootLayout = new AbsoluteLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            layoutMain = new ScrollView
            {
                Margin = new Thickness(10, 20),
                BackgroundColor = Color.White,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            AbsoluteLayout.SetLayoutBounds(layoutMain, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(layoutMain, AbsoluteLayoutFlags.All);

            var gridMain = new Grid
            {
                Margin = new Thickness(5, 10),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            for (int i = 0; i < 13; i++)
            {
                gridMain.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            }

            gridMain.Children.Add(CreateLabel(0, 0, Translate("WhatIsBodyFatHeader", true), true));
            gridMain.Children.Add(CreateLabel(1, 0, Translate("WhatIsBodyFatBody"), false, false));
            gridMain.Children.Add(CreateLabel(2, 0, Translate("Header2", true), true));
            gridMain.Children.Add(CreateLabel(3, 0, Translate("Body2"), false));
            gridMain.Children.Add(CreateLabel(4, 0, Translate("Header3", true), true));
            gridMain.Children.Add(CreateLabel(5, 0, Translate("Body3"), false));

            var gridTable = new Grid { BackgroundColor = Color.Silver };
            Grid.SetRow(gridTable, 6);
            for (int i = 0; i < 6; i++)
            {
                gridTable.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            }
            gridTable.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) });
            gridTable.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            gridTable.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            gridTable.Children.Add(CreateLabel(0, 0, Translate("Description", true), true));
            gridTable.Children.Add(CreateLabel(0, 1, Translate("Woman", true), true));
            gridTable.Children.Add(CreateLabel(0, 2, Translate("Man", true), true));

            gridTable.Children.Add(CreateLabel(1, 0, Translate("Essentialfat"), false));
            lblEssentialFat1 = CreateLabel(1, 1, "10-13", false);
            gridTable.Children.Add(lblEssentialFat1);
            lblEssentialFat2 = CreateLabel(1, 2, "2-5", false);
            gridTable.Children.Add(lblEssentialFat2);

            gridTable.Children.Add(CreateLabel(2, 0, Translate("Athletes"), false));
            lblAthletes1 = CreateLabel(2, 1, "14-20", false);
            gridTable.Children.Add(lblAthletes1);
            lblAthletes2 = CreateLabel(2, 2, "6-13", false);
            gridTable.Children.Add(lblAthletes2);

            gridTable.Children.Add(CreateLabel(3, 0, Translate("Fitness"), false));
            lblFitness1 = CreateLabel(3, 1, "21-24", false);
            gridTable.Children.Add(lblFitness1);
            lblFitness2 = CreateLabel(3, 2, "14-17", false);
            gridTable.Children.Add(lblFitness2);

            gridTable.Children.Add(CreateLabel(4, 0, Translate("Average"), false));
            lblAverage1 = CreateLabel(4, 1, "25-31", false);
            gridTable.Children.Add(lblAverage1);
            lblAverage2 = CreateLabel(4, 2, "18-24", false);
            gridTable.Children.Add(lblAverage2);

            gridTable.Children.Add(CreateLabel(5, 0, Translate("Obese"), false));
            lblObese1 = CreateLabel(5, 1, "32", false);
            gridTable.Children.Add(lblObese1);
            lblObese2 = CreateLabel(5, 2, "25", false);
            gridTable.Children.Add(lblObese2);

            gridMain.Children.Add(gridTable);

            gridMain.Children.Add(CreateLabel(7, 0, Translate("Header4", true), true));
            gridMain.Children.Add(CreateLabel(8, 0, Translate("Body4"), false));
            gridMain.Children.Add(CreateLabel(9, 0, Translate("Body5"), false));
            gridMain.Children.Add(CreateLabel(10, 0, Translate("Body6"), false));
            gridMain.Children.Add(CreateLabel(11, 0, Translate("Body7"), false));
            gridMain.Children.Add(CreateLabel(12, 0, Translate("Body8"), false));

            layoutMain.Content = gridMain;
            rootLayout.Children.Add(layoutMain);

            var closeView = new ContentView();
            AbsoluteLayout.SetLayoutBounds(closeView, new Rectangle(1, 0, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
            AbsoluteLayout.SetLayoutFlags(closeView, AbsoluteLayoutFlags.PositionProportional);

            var closeTap = new TapGestureRecognizer();
            closeTap.SetBinding(TapGestureRecognizer.CommandProperty, "CloseClick");
            closeView.GestureRecognizers.Add(closeTap);

            CloseImage = new Image
            {
                HeightRequest = 30,
                Source = "close_circle_button.png",
                WidthRequest = 30
            };
            closeView.Content = CloseImage;
            rootLayout.Children.Add(closeView);

            Content = rootLayout;
        }

        /// <summary>
        /// Row comes before column; passing isBlack as false leaves the platform's default text
        /// color.
        /// </summary>
        private static Label CreateLabel(int row, int column, string text, bool isHeader, bool isBlack = true)
        {
            var label = new Label
            {
                FontSize = Device.GetNamedSize(isHeader ? NamedSize.Medium : NamedSize.Small, typeof(Label)),
                Text = text
            };

            if (isHeader)
            {
                label.FontAttributes = FontAttributes.Bold;
            }

            if (isBlack)
            {
                label.TextColor = Color.Black;
            }

            Grid.SetRow(label, row);
            Grid.SetColumn(label, column);

            return label;
        }

        private static string Translate(string key, bool isUpper = false)
        {
            var extension = new TranslateExtension { Text = key };
            if (isUpper)
            {
                extension.IsUpper = true;
            }

            // The extension is asked for its value with no service provider.
            return (string)((IMarkupExtension)extension).ProvideValue(null);
        }
	}
}
