/*
 * Builds one row of a sets list in code: a grid with three equal columns and four rows. The row
 * shows the exercise name, a labelled entry for the amount, a set-type picker, and a tappable
 * rest-time line with a thin separator row above and below it. Values for the row itself bind to
 * the row's binding context. Page-wide values (the read-only flag, the list of set types and the
 * rest-time command) bind through the page's list view instead. Styles and converters are looked
 * up first in the page's resources and then in the application's.
 */
using System.Collections.Generic;
using FFImageLoading.Svg.Forms;
using Fitness.Shared.Resx;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;
using XFNumericUpDownEntry.Shared;

namespace ixvaTec
{
    public partial class SetsPage : Xamarin.Forms.ContentPage
    {
        private sealed partial class ajh
        {
            /// <summary>
            /// Must be assigned before LoadDataTemplate or FindResource runs; both read members of
            /// root, and a null root throws NullReferenceException on the first access.
            /// </summary>
            internal SetsPage root;

            /// <summary>
            /// Each call builds a fresh grid and fresh controls, so no control is shared between
            /// rows.
            /// </summary>
            internal object LoadDataTemplate()
            {
                // The picker and the rest-time label are created first because they are registered
                // by name below, and the amount label later binds to the picker.
                var pcrSetType = new Picker();
                var lblRestTime = new Label();
                var grid = new Grid();

                var nameScope = new NameScope();
                // Each row's grid gets its own name scope, so every row can register "pcrSetType"
                // and "lblRestTime" without the names colliding.
                NameScope.SetNameScope(grid, nameScope);
                ((INameScope)nameScope).RegisterName("pcrSetType", pcrSetType);
                // The name is copied into StyleId only when no StyleId was already set.
                if (pcrSetType.StyleId == null)
                {
                    pcrSetType.StyleId = "pcrSetType";
                }
                ((INameScope)nameScope).RegisterName("lblRestTime", lblRestTime);
                if (lblRestTime.StyleId == null)
                {
                    lblRestTime.StyleId = "lblRestTime";
                }

                // Bindings below that use listSets as their source resolve "BindingContext.X"
                // against the list view's binding context, the page-level model, rather than
                // against the row's item.
                object listSets = root.listSets;

                // Through the inverse converter, the whole row is enabled only while the page
                // model's IsReadOnly is false.
                grid.SetBinding(VisualElement.IsEnabledProperty,
                    new Binding("BindingContext.IsReadOnly",
                        converter: (IValueConverter)FindResource("InverseBooleanConvertor"),
                        source: listSets));
                // The three star columns split the width equally; for example, a 300-wide row
                // gives each column 100.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                // The fixed 15-high rows hold the separators; the Auto rows size to the content
                // row and the rest-time row.
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(15) });
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(15) });

                var lblExerciseName = new Label
                {
                    FontFamily = "FontMedium",
                    FontSize = 15,
                    HeightRequest = 60,
                    HorizontalTextAlignment = TextAlignment.Start,
                    TextColor = Color.Black,
                    VerticalOptions = LayoutOptions.Center
                };
                lblExerciseName.SetBinding(Label.TextProperty, "ExerciseName");
                Grid.SetRow(lblExerciseName, 0);
                Grid.SetColumn(lblExerciseName, 0);
                grid.Children.Add(lblExerciseName);

                var amountLayout = new StackLayout
                {
                    Orientation = StackOrientation.Vertical,
                    VerticalOptions = LayoutOptions.Center
                };
                Grid.SetRow(amountLayout, 0);
                Grid.SetColumn(amountLayout, 1);

                // This label's binding context is the picker, so "SelectedItem" reads the picker's
                // current selection, and the caption changes whenever the set type changes.
                var lblRepsOrTime = new Label
                {
                    BindingContext = pcrSetType,
                    FontFamily = "FontThin",
                    FontSize = 15,
                    HorizontalOptions = LayoutOptions.Center,
                    LineBreakMode = LineBreakMode.NoWrap,
                    TextColor = Color.Black,
                    VerticalOptions = LayoutOptions.Start
                };
                lblRepsOrTime.SetBinding(Label.TextProperty,
                    new Binding("SelectedItem", converter: (IValueConverter)FindResource("RepsOrTimeConvertor")));
                amountLayout.Children.Add(lblRepsOrTime);

                var entReps = new CustomEntry();
                // Every row's entry is wired to the same page handler, so the handler must use its
                // sender to tell which row finished editing.
                entReps.Completed += root.entRepsCompleted;
                entReps.FontFamily = "FontBold";
                entReps.HeightRequest = 70;
                entReps.HorizontalTextAlignment = TextAlignment.Center;
                entReps.Placeholder = "0";
                entReps.Style = (Style)FindResource("entryStyle");
                // In Xamarin.Forms, Entry.Text binds two-way by default, so a typed amount is
                // written back to the row's AmountExec.
                entReps.SetBinding(Entry.TextProperty, "AmountExec");
                entReps.VerticalOptions = LayoutOptions.Center;
                entReps.WidthRequest = 70;
                amountLayout.Children.Add(entReps);
                grid.Children.Add(amountLayout);

                var setTypeLayout = new StackLayout
                {
                    Orientation = StackOrientation.Vertical,
                    VerticalOptions = LayoutOptions.Center
                };
                Grid.SetRow(setTypeLayout, 0);
                Grid.SetColumn(setTypeLayout, 2);

                var lblUnit = new Label
                {
                    FontFamily = "FontThin",
                    HeightRequest = 20,
                    HorizontalOptions = LayoutOptions.Center,
                    LineBreakMode = LineBreakMode.NoWrap,
                    StyleClass = new List<string> { "Body" }
                };
                // The translated text is resolved once, when the row is built, with no service
                // provider, and is assigned as a plain value rather than as a binding.
                lblUnit.Text = (string)((IMarkupExtension)new TranslateExtension { Text = "Unit" }).ProvideValue(null);
                setTypeLayout.Children.Add(lblUnit);

                pcrSetType.FontFamily = "FontMedium";
                // Each set type is shown in the picker by its "name" property.
                pcrSetType.ItemDisplayBinding = new Binding("name");
                pcrSetType.SetBinding(Picker.ItemsSourceProperty,
                    new Binding("BindingContext.SetTypes", source: listSets));
                // Two-way, so a choice in the picker is stored in the row's SetTypeExec, and that
                // choice in turn updates the amount label above.
                pcrSetType.SetBinding(Picker.SelectedItemProperty,
                    new Binding("SetTypeExec", BindingMode.TwoWay));
                setTypeLayout.Children.Add(pcrSetType);
                grid.Children.Add(setTypeLayout);

                // A box 1 wide, centred and filling a 15-high row, draws a short 1-by-15 vertical
                // tick in the middle of the three spanned columns.
                var topSeparator = new BoxView
                {
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    WidthRequest = 1,
                    Color = Color.Gray
                };
                Grid.SetRow(topSeparator, 1);
                Grid.SetColumn(topSeparator, 0);
                Grid.SetColumnSpan(topSeparator, 3);
                grid.Children.Add(topSeparator);

                var restTimeLayout = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.Center,
                    Orientation = StackOrientation.Horizontal,
                    Spacing = 0
                };
                Grid.SetRow(restTimeLayout, 2);
                Grid.SetColumn(restTimeLayout, 0);
                Grid.SetColumnSpan(restTimeLayout, 3);

                var restTimeTap = new TapGestureRecognizer();
                restTimeTap.SetBinding(TapGestureRecognizer.CommandProperty,
                    new Binding("BindingContext.RestTimeCommand", source: listSets));
                // The path "." passes the row's own item as the command parameter, so
                // RestTimeCommand knows which set was tapped.
                restTimeTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");
                restTimeLayout.GestureRecognizers.Add(restTimeTap);

                // The stop-clock icon is 16 square on phones and 24 square on every other idiom.
                double iconSize = Device.Idiom == TargetIdiom.Phone ? 16d : 24d;
                var imgStopClock = new SvgCachedImage
                {
                    HeightRequest = iconSize,
                    HorizontalOptions = LayoutOptions.EndAndExpand,
                    WidthRequest = iconSize
                };
                // The SVG is loaded from an embedded resource in the Fitness.Shared assembly.
                imgStopClock.Source = (ImageSource)new FFImageLoading.Forms.ImageSourceConverter()
                    .ConvertFromInvariantString("resource://Fitness.Shared.Images.Icons.stopclock.svg?Assembly=Fitness.Shared");
                restTimeLayout.Children.Add(imgStopClock);

                lblRestTime.Margin = new Thickness(10, 0, 0, 0);
                lblRestTime.FontFamily = "FontLight";
                // The font size is the platform's named Small size for a label.
                lblRestTime.FontSize = Device.GetNamedSize(NamedSize.Small, lblRestTime);
                lblRestTime.HorizontalOptions = LayoutOptions.StartAndExpand;
                // The binding is one-way, so the label only displays RestTimeInSecs through the
                // converter; changes come through RestTimeCommand, not through the label.
                lblRestTime.SetBinding(Label.TextProperty,
                    new Binding("RestTimeInSecs", BindingMode.OneWay,
                        (IValueConverter)FindResource("RestTimeConverter")));
                restTimeLayout.Children.Add(lblRestTime);
                grid.Children.Add(restTimeLayout);

                var bottomSeparator = new BoxView
                {
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    WidthRequest = 1,
                    Color = Color.Gray
                };
                Grid.SetRow(bottomSeparator, 3);
                Grid.SetColumn(bottomSeparator, 0);
                Grid.SetColumnSpan(bottomSeparator, 3);
                grid.Children.Add(bottomSeparator);

                return grid;
            }

            /// <summary>
            /// Looks in the page's resources first, so a page entry overrides an application entry
            /// with the same key. If neither has the key, it returns null, and the casts in the
            /// callers then yield a null converter or style rather than throwing.
            /// </summary>
            private object FindResource(string key)
            {
                object value;
                if (root.Resources != null && root.Resources.TryGetValue(key, out value))
                {
                    return value;
                }
                if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
                {
                    return value;
                }
                return null;
            }
        }
    }
}
