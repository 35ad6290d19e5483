/*
 * A captioned number field: a label shows Title, and a NumericUpDownEntry below it edits Value and
 * shows Suffix after the number. All three inner bindings use this view as their source. An outer
 * binding on Value is two-way by default. So a number typed into the entry flows to Value and from
 * there back to the page model.
 */
using Xamarin.Forms;
using XFNumericUpDownEntry;

namespace ixvaTec.Pages.ContentViews.Shared
{
    // A titled number field with its unit, on the numeric up/down entry.
    public class _numericUpDownLight : ContentView
    {
        public static readonly BindableProperty TitleProperty = BindableProperty.Create(nameof(Title), typeof(string), typeof(_numericUpDownLight));
        public static readonly BindableProperty ValueProperty = BindableProperty.Create(nameof(Value), typeof(double), typeof(_numericUpDownLight), 0d, BindingMode.TwoWay);
        public static readonly BindableProperty SuffixProperty = BindableProperty.Create(nameof(Suffix), typeof(string), typeof(_numericUpDownLight));

        public string Title { get => (string)GetValue(TitleProperty); set => SetValue(TitleProperty, value); }
        public double Value { get => (double)GetValue(ValueProperty); set => SetValue(ValueProperty, value); }
        public string Suffix { get => (string)GetValue(SuffixProperty); set => SetValue(SuffixProperty, value); }

        public _numericUpDownLight()
        {
            var title = new Label();
            // The source is set to this view because children inherit the page model as
            // BindingContext. Without it, "Title" would be looked up on the page model.
            title.SetBinding(Label.TextProperty, new Binding(nameof(Title), source: this));
            var entry = new NumericUpDownEntry();
            // Two-way is set explicitly, so edits made in the entry write back to Value.
            entry.SetBinding(NumericUpDownEntry.ValueProperty, new Binding(nameof(Value), BindingMode.TwoWay, source: this));
            entry.SetBinding(NumericUpDownEntry.SuffixStringProperty, new Binding(nameof(Suffix), source: this));
            // The default vertical StackLayout puts the caption above the entry.
            Content = new StackLayout { Children = { title, entry } };
        }
    }
}
