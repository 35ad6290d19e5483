/*
 * Builds the set editor in code: a bordered frame around a four-row grid holding the exercise
 * name, a reps or time entry, a weight entry and a Save button. Most bindings use listSets as
 * their source, so they follow the SelectedSetLog, WeightFormat and SaveSetClick members of that
 * view's BindingContext. Styles and converters come from FindResource, which searches this view,
 * then its ancestors, then the application resources.
 */
using System;
using ixvaTec;
using Syncfusion.ListView.XForms;
using Syncfusion.SfDataGrid.XForms;
using Xamarin;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Fitness.Shared;
using Fitness.Shared.Helpers;
using Fitness.Shared.Resx;
using FFImageLoading.Transformations;
using Newtonsoft.Json;
using XFNumericUpDownEntry;
using PancakeView = Xamarin.Forms.PancakeView.PancakeView;

namespace ixvaTec
{
    public partial class cwSetsManual : ContentView
    {

        #region set editor

        /// <summary>
        /// Each call returns a new frame whose controls are bound live, so edits to the selected
        /// set log go straight to the bound properties and Save runs the bound command.
        /// </summary>
        private View CreateSetEditorView()
        {
            var frame = new Xamarin.Forms.Frame
            {
                Margin = new Thickness(2, 10),
                Padding = new Thickness(2),
                BackgroundColor = Color.Transparent,
                BorderColor = Color.Silver,
                HasShadow = true,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            // The first row sizes to the label and the other three rows split the rest of the
            // 200-unit height equally among the reps entry, the weight entry and the button.
            var grid = new Xamarin.Forms.Grid { HeightRequest = 200 };
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

            var exerciseLabel = new Xamarin.Forms.Label
            {
                Margin = new Thickness(2, 5),
                FontFamily = "FontBold",
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Xamarin.Forms.Label)),
                HorizontalTextAlignment = TextAlignment.Center,
                LineBreakMode = LineBreakMode.NoWrap,
                TextColor = Color.Black
            };
            Xamarin.Forms.Grid.SetRow(exerciseLabel, 0);
            // Unlike the other bindings, this one resolves through this view's own BindingContext
            // rather than through listSets.
            exerciseLabel.SetBinding(Xamarin.Forms.Label.TextProperty, new Xamarin.Forms.Binding("BindingContext.SelectedSetLog.ExerciseName", source: this));
            grid.Children.Add(exerciseLabel);

            var repsNumericUpDown = new NumericUpDownEntry { StyleId = "repsNumericUpDown" };
            Xamarin.Forms.Grid.SetRow(repsNumericUpDown, 1);
            repsNumericUpDown.SetValue(NumericUpDownEntry.FontFamilyProperty, "FontMedium");
            // Zero decimal digits keeps the reps or seconds count a whole number.
            repsNumericUpDown.MaxDecimalDigits = 0;
            repsNumericUpDown.Style = (Style)FindResource("NumericStyle");
            // The suffix follows TimeOnly through the RepsOrTimeConvertorLog resource, so the same
            // entry can show either a rep count or a time.
            repsNumericUpDown.SetBinding(NumericUpDownEntry.SuffixStringProperty, new Xamarin.Forms.Binding("BindingContext.SelectedSetLog.TimeOnly", converter: (IValueConverter)FindResource("RepsOrTimeConvertorLog"), source: listSets));
            repsNumericUpDown.SetBinding(NumericUpDownEntry.ValueProperty, new Xamarin.Forms.Binding("BindingContext.SelectedSetLog.AmountExec", source: listSets));
            grid.Children.Add(repsNumericUpDown);

            var weightNumericUpDown = new NumericUpDownEntry { StyleId = "weightNumericUpDown" };
            Xamarin.Forms.Grid.SetRow(weightNumericUpDown, 2);
            weightNumericUpDown.SetValue(NumericUpDownEntry.FontFamilyProperty, "FontMedium");
            // Visibility is TimeOnly passed through the InverseBooleanConvertor resource, which
            // ties the weight entry's visibility to whether the set is time-only.
            weightNumericUpDown.SetBinding(VisualElement.IsVisibleProperty, new Xamarin.Forms.Binding("BindingContext.SelectedSetLog.TimeOnly", converter: (IValueConverter)FindResource("InverseBooleanConvertor"), source: listSets));
            weightNumericUpDown.MaxDecimalDigits = 2;
            // Each step changes the weight by 5, for example from 20 to 25. Two decimal digits
            // still allow typed values such as 22.5.
            weightNumericUpDown.StepValue = 5;
            weightNumericUpDown.Style = (Style)FindResource("NumericStyle");
            weightNumericUpDown.SetBinding(NumericUpDownEntry.SuffixStringProperty, new Xamarin.Forms.Binding("BindingContext.WeightFormat", source: listSets));
            // The weight value passes through the CultureTextConverter resource in both
            // directions.
            weightNumericUpDown.SetBinding(NumericUpDownEntry.ValueProperty, new Xamarin.Forms.Binding("BindingContext.SelectedSetLog.Weight", converter: (IValueConverter)FindResource("CultureTextConverter"), source: listSets));
            grid.Children.Add(weightNumericUpDown);

            var cbComplete = new Xamarin.Forms.Button { StyleId = "cbComplete" };
            Xamarin.Forms.Grid.SetRow(cbComplete, 3);
            cbComplete.SetBinding(Xamarin.Forms.Button.CommandProperty, new Xamarin.Forms.Binding("BindingContext.SaveSetClick", source: listSets));
            cbComplete.HorizontalOptions = LayoutOptions.FillAndExpand;
            // The caption is translated once, when the view is built, and is not bound.
            cbComplete.Text = (string)((IMarkupExtension)new TranslateExtension { Text = "Save" }).ProvideValue(null);
            grid.Children.Add(cbComplete);

            frame.Content = grid;

            // The frame gets its own name scope, which registers the three controls under the same
            // names as their StyleId values.
            var nameScope = new Xamarin.Forms.Internals.NameScope();
            Xamarin.Forms.Internals.NameScope.SetNameScope(frame, nameScope);
            ((Xamarin.Forms.Internals.INameScope)nameScope).RegisterName("repsNumericUpDown", repsNumericUpDown);
            ((Xamarin.Forms.Internals.INameScope)nameScope).RegisterName("weightNumericUpDown", weightNumericUpDown);
            ((Xamarin.Forms.Internals.INameScope)nameScope).RegisterName("cbComplete", cbComplete);

            return frame;
        }

        /// <summary>
        /// Returns the first match found while walking up from this element. A resource on a nearer
        /// element hides one with the same key further up. When nothing matches, the caller's cast
        /// receives null.
        /// </summary>
        private object FindResource(string key)
        {
            // This method runs while the editor is being built, so the search only reaches
            // ancestors that are already attached.
            for (Element element = this; element != null; element = element.Parent)
            {
                if (element is VisualElement visual && visual.Resources != null && visual.Resources.TryGetValue(key, out var value))
                    return value;
            }

            // The application dictionary is the last place searched and is skipped when there is
            // no current application.
            if (Xamarin.Forms.Application.Current != null && Xamarin.Forms.Application.Current.Resources.TryGetValue(key, out var appValue))
                return appValue;

            return null;
        }

        #endregion
    }
}
