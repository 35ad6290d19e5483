/*
 * Builds the page's XAML content lazily on its first appearance, then stores two label styles in
 * the page resources, with font sizes chosen by App.PhoneSizeInInches. When the page's size
 * changes, the list switches between a two-column grid in portrait and a three-column grid in
 * landscape. The hardware back button is consumed, and navigation is handed to the bound
 * BaseProgramsPageModel.
 */
using System;
using Fitness.Shared.Components;
using Fitness.Shared.Helpers;
using Fitness.Shared.Resx;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ixvaTec
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProgramTemplateListPage : ContentPage
    {

        public ProgramTemplateListPage()
        {
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Content is null until the first appearance, so InitializeComponent and the style
            // setup run once; later appearances skip them.
            if (Content == null)
                GetContent();

            // Clears any selection left over when the page reappears.
            if (listPrograms != null)
                if (listPrograms.SelectedItems?.Count > 0)
                    listPrograms.SelectedItems?.Clear();

        }

        /// <summary>
        /// Null until the first orientation is detected. The != checks keep the layout manager from
        /// being replaced on every size event within the same orientation. If height equals width,
        /// neither branch runs.
        /// </summary>
        public bool? IsVertical { get; set; } = null;

        void OnSizeChanged(object sender, EventArgs e)
        {
            try
            {

                if (Height > Width && IsVertical != true)
                {
                    IsVertical = true;
                    listPrograms.LayoutManager = new Syncfusion.ListView.XForms.GridLayout { SpanCount = 2 };
                }

                else if (Height < Width && IsVertical != false)
                {
                    IsVertical = false;
                    listPrograms.LayoutManager = new Syncfusion.ListView.XForms.GridLayout { SpanCount = 3 };
                }
            }
            catch (Exception ex)
            {
                ex.Report();
            }
        }

        void GetContent()
        {
            InitializeComponent();

            SizedLayout();
        }

        void SizedLayout()
        {
            // Gray label style, whose font size is added below according to screen size.
            var nameLabelStyle = new Style(typeof(Label))
            {
                Setters =
                {
                            new Setter
                            {
                                Property = Label.TextColorProperty,
                                Value = Color.Gray
                            },

                }
            };

            // Example: a 4.7 inch screen gets 10-point labels and a bold 16-point NameStyle, while
            // 5.0 or more, or below 3.0, gets 12-point labels and no NameStyle from here.
            if (App.PhoneSizeInInches >= 3.0 && App.PhoneSizeInInches < 5.0)
            {
                nameLabelStyle.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = 10 });

                var nameStyle = new Style(typeof(Label))
                {
                    Setters =
                    {
                                new Setter
                                {
                                    Property = Label.FontSizeProperty,
                                    Value = 16
                                },
                                new Setter
                                {
                                    Property = Label.FontAttributesProperty,
                                    Value = FontAttributes.Bold
                                }

                    }
                };

                Resources["NameStyle"] = nameStyle;

            }

            else
                nameLabelStyle.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = 12 });

            Resources["lblStyle"] = nameLabelStyle;
        }

        public BaseProgramsPageModel vm { get; set; }
        protected override bool OnBackButtonPressed()
        {
            try
            {
                // A null BindingContext casts to null and skips navigation. Another type throws,
                // and the catch returns false so default back handling runs.
                vm = (BaseProgramsPageModel)BindingContext;

                if (vm != null)
                    Device.BeginInvokeOnMainThread(async () =>
                        {
                            await vm?.NavigateBackButton();
                        });

                // True consumes the back press even when vm is null.
                return true;
            }
            catch (Exception ex)
            {
                ex.Report();
                return false;
            }
        }
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
        }
    }
}
