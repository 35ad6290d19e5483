/*
 * Wraps an inner numeric entry with plus and minus buttons, keeping a string Value, an optional
 * unit suffix and min/max limits in step with it. The buttons parse the entry's text with the
 * suffix stripped, add or subtract StepValue, clamp to the limits and write the result to Value.
 * Value's change callback then rewrites the entry text with the suffix appended. Focusing the
 * entry strips the suffix so only the number is edited, and losing focus copies the text back into
 * Value and puts the suffix back. Appearance properties are stored as bindable properties and
 * copied to the inner entry or buttons in their CLR setters, several of which ignore null.
 */
using Xamarin.Forms;
using System;
using XFNumericUpDownEntry.Shared;
using Xamarin.Forms.Xaml;
namespace XFNumericUpDownEntry
{
[XamlCompilation ( XamlCompilationOptions.Compile )]
    public partial class NumericUpDownEntry : ContentView
    {
        public NumericUpDownEntry ( )
        {
            InitializeComponent ( );
            // This must come after InitializeComponent, because numericEntry only exists once the
            // XAML is loaded. The values read here are what the properties hold at construction,
            // normally their defaults; values assigned later reach numericEntry through the
            // setters below.
            numericEntry.FormatString = SuffixString;
            numericEntry.MinValue = MinValue;
            numericEntry.MaxValue = MaxValue;
            numericEntry.IsDouble = IsDouble;
           
            // A null limit is not passed on, leaving numericEntry's own setting untouched.
            if ( MaxDecimalDigits != null )
            {
                numericEntry.MaxDecimalDigits = ( int ) MaxDecimalDigits;
            }
            // Value defaults to an empty string, so the entry normally starts blank.
            numericEntry.Text = Value;
           
        }

        /// <summary>
        /// Read in the constructor; a later non-null value is passed on to numericEntry by the
        /// setter.
        /// </summary>
        private int? maxDecimalDigits;

        public int? MaxDecimalDigits
        {
            get { return maxDecimalDigits; }
            set
            {
                maxDecimalDigits = value;
                // Assigning null stores null here but leaves whatever limit numericEntry last
                // received.
                if ( value != null )
                {
                    numericEntry.MaxDecimalDigits = ( int ) value;
                }
            }
        }

        /// <summary>
        /// Amount added or subtracted per button press. It is a plain property, not bindable, and
        /// is read on each click.
        /// </summary>
        public int StepValue { get; set; } = 1;

        /// <summary>
        /// Increments the number shown in the entry. Value is written only when the text parses, so
        /// a blank or non-numeric entry makes the click do nothing.
        /// </summary>
        void plus_Clicked ( object sender, EventArgs e )
        {
            double number;
            string valueStr = numericEntry.Text;

            if ( !String.IsNullOrEmpty ( SuffixString ) )
            {
                // The displayed text carries the suffix after focus is lost, and it must be
                // removed before parsing.
                valueStr = valueStr.Replace ( SuffixString , "" ).Trim ( );
            }

            // The allowed styles accept a sign, group separators and a decimal point in the
            // culture from Settings, but no exponent. With a comma as the group separator,
            // "1,234.5" parses to 1234.5.
            if ( double.TryParse ( valueStr , System.Globalization.NumberStyles.AllowLeadingSign | System.Globalization.NumberStyles.AllowThousands | System.Globalization.NumberStyles.AllowDecimalPoint , Settings.CurrentCultureInfo , out number ) )
            {
                // Example: text "5 kg", suffix "kg", StepValue 1 and MaxValue 5.5 give 5 + 1 = 6,
                // clamped to 5.5, so Value becomes "5.5". With no MaxValue the result is 6.
                Value = ( MaxValue != null ? Math.Min ( number + StepValue , ( double ) MaxValue ) : number + StepValue ).ToString ( );
            }
        }

        void minus_Clicked ( object sender, EventArgs e )
        {
            double number;
            string valueStr = numericEntry.Text;

            if ( !String.IsNullOrEmpty ( SuffixString ) )
            {
                valueStr = valueStr.Replace ( SuffixString , "" ).Trim ( );
            }

            if ( double.TryParse ( valueStr , System.Globalization.NumberStyles.AllowLeadingSign | System.Globalization.NumberStyles.AllowThousands | System.Globalization.NumberStyles.AllowDecimalPoint , Settings.CurrentCultureInfo , out number ) )
            {
                // MinValue defaults to 0.0, so by default 0.5 - 1 = -0.5 is clamped to 0. Set
                // MinValue to null to allow negatives.
                Value = ( MinValue != null ? Math.Max ( number - StepValue , ( double ) MinValue ) : number - StepValue ).ToString ( );
            }

        }

        /// <summary>
        /// The suffix serves two roles. FormatPropertyChanged copies it to
        /// numericEntry.FormatString, and the handlers below strip it before parsing and append it
        /// after a space for display.
        /// </summary>
        public static readonly BindableProperty SuffixStringProperty =
               BindableProperty.Create (
                propertyName: "SuffixString",
                returnType: typeof ( string ),
                declaringType: typeof ( NumericUpDownEntry ),
                defaultValue: string.Empty ,
                defaultBindingMode: BindingMode.OneWay,
                propertyChanged: FormatPropertyChanged );

        public string SuffixString
        {
            get { return ( string ) GetValue ( SuffixStringProperty ); }
            set { SetValue ( SuffixStringProperty , value ); }
        }

        /// <summary>
        /// The binding is TwoWay, so button presses and committed typing flow back to a bound
        /// source. Every change goes through ValuePropertyChanged, which refreshes the entry text.
        /// </summary>
        public static readonly BindableProperty ValueProperty =
               BindableProperty.Create (
                propertyName: "Value",
                returnType: typeof ( string ),
                declaringType: typeof ( NumericUpDownEntry ),
                defaultValue: string.Empty ,
                defaultBindingMode: BindingMode.TwoWay,
                propertyChanged: ValuePropertyChanged );

        public string Value
        {
            get { return ( string ) GetValue ( ValueProperty ); }
            set { SetValue ( ValueProperty , value ); }
        }

        public static readonly BindableProperty IsDoubleProperty =
               BindableProperty.Create (
                propertyName: "IsDouble",
                returnType: typeof ( bool ),
                declaringType: typeof ( NumericUpDownEntry ),
                defaultValue: true ,                
                defaultBindingMode: BindingMode.OneWay
                 );

        public bool IsDouble
        {
            get { return ( bool ) GetValue ( IsDoubleProperty ); }
            set
            {
                SetValue (IsDoubleProperty, value);
                // Forwarded in the setter rather than in a change callback, so only assignments
                // through this property reach numericEntry.
                numericEntry.IsDouble = ( bool ) value;
            }
        }


        public static readonly BindableProperty MaxValueProperty =
                BindableProperty.Create (
                 propertyName: "MaxValue",
                 returnType: typeof ( double? ),
                 declaringType: typeof ( NumericUpDownEntry ),
                 defaultValue: default(double?) ,
                 defaultBindingMode: BindingMode.OneWay
                  );

        public double? MaxValue
        {
            get { return ( double? ) GetValue ( MaxValueProperty ); }
            set
            {
                SetValue(MaxValueProperty, value);
                numericEntry.MaxValue = ( double? ) value;
            }
        }

        /// <summary>
        /// The 0.0 default is why the minus button stops at zero unless this is changed.
        /// </summary>
        public static readonly BindableProperty MinValueProperty =
        BindableProperty.Create (
         propertyName: "MinValue",
         returnType: typeof ( double? ),
         declaringType: typeof ( NumericUpDownEntry ),
         defaultValue: ( double? ) 0.0,
         defaultBindingMode: BindingMode.OneWay
          );

        public double? MinValue
        {
            get { return ( double? ) GetValue ( MinValueProperty ); }
            set
            {
                SetValue(MinValueProperty, value);
                numericEntry.MinValue = ( double? ) value;
            }
        }

        public static readonly BindableProperty FontSizeProperty =
        BindableProperty.Create (
         propertyName: "FontSize",
         returnType: typeof ( double? ),
         declaringType: typeof ( NumericUpDownEntry ),
         defaultValue: default ( double? ) ,
         defaultBindingMode: BindingMode.OneWay
          );

        public double? FontSize
        {
            get { return ( double? ) GetValue ( FontSizeProperty ); }
            set
            {

               
                // A null leaves both the stored value and the inner entry's font size as they
                // were.
                if ( value == null )
                {
                    return;
                }

                SetValue ( FontSizeProperty , value );
                
                numericEntry.FontSize = ( double ) value;
            }
        }

        public static readonly BindableProperty ButtonWidthProperty =
        BindableProperty.Create (
         propertyName: "ButtonWidth",
         returnType: typeof ( double? ),
         declaringType: typeof ( NumericUpDownEntry ),
         defaultValue: default ( double? ) ,
         defaultBindingMode: BindingMode.OneWay
          );

        public double? ButtonWidth
        {
            get { return ( double? ) GetValue ( ButtonWidthProperty ); }
            set
            {

               
                if ( value == null )
                {
                    return;
                }

                SetValue ( ButtonWidthProperty , value );
               
                // One width is applied to both buttons so they stay the same size.
                this.btnAdd.WidthRequest=this.btnMinus.WidthRequest = ( double ) value;
            }
        }


        public static readonly BindableProperty ButtonHeightProperty =
        BindableProperty.Create (
         propertyName: "ButtonHeight",
         returnType: typeof ( double? ),
         declaringType: typeof ( NumericUpDownEntry ),
         defaultValue: default ( double? ) ,
         defaultBindingMode: BindingMode.OneWay
          );

        public double? ButtonHeight
        {
            get { return ( double? ) GetValue ( ButtonHeightProperty ); }
            set
            {

                if ( value == null )
                {
                    return;
                }

                SetValue ( ButtonHeightProperty , value );
               
                // One height is applied to both buttons.
                this.btnAdd.HeightRequest=this.btnMinus.HeightRequest = ( double ) value;
            }
        }


        public static readonly BindableProperty FontFamilyProperty =
         BindableProperty.Create (
         propertyName: "FontFamily",
         returnType: typeof ( string ),
         declaringType: typeof ( NumericUpDownEntry ),
         defaultValue: default ( string ) ,
         defaultBindingMode: BindingMode.OneWay
          );

        public string FontFamily
        {
            get { return ( string ) GetValue ( FontFamilyProperty ); }
            set
            {

                if ( value == null )
                {
                    return;
                }
                SetValue ( FontFamilyProperty , value );
                numericEntry.FontFamily = value;
            }
        }

        public static readonly BindableProperty FontAttributesProperty =
        BindableProperty.Create (
         propertyName: "FontAttributes",
         returnType: typeof ( FontAttributes? ),
         declaringType: typeof ( NumericUpDownEntry ),
         defaultValue: default ( FontAttributes? ) ,
         defaultBindingMode: BindingMode.OneWay
          );

        public FontAttributes? FontAttributes
        {
            get { return ( FontAttributes? ) GetValue ( FontAttributesProperty ); }
            set
            {

                if ( value == null )
                {
                    return;
                }
                // The nullable value is unwrapped before storing, so the property never holds null
                // through this setter.
                SetValue ( FontAttributesProperty , (FontAttributes)value );
                numericEntry.FontAttributes = ( FontAttributes ) value;
            }
        }


        public static readonly BindableProperty TextColorProperty =
        BindableProperty.Create (
         propertyName: "TextColor",
         returnType: typeof ( Color ),
         declaringType: typeof ( NumericUpDownEntry ),
         defaultValue: null ,
         defaultBindingMode: BindingMode.OneWay
          );

        public Color TextColor
        {
            get { return ( Color ) GetValue ( TextColorProperty ); }
            set
            {
                SetValue ( TextColorProperty , ( Color ) value );
                numericEntry.TextColor = ( Color ) value;
            }
        }



        public static readonly BindableProperty CursorPositionProperty =
        BindableProperty.Create (
         propertyName: "CursorPosition",
         returnType: typeof ( int ),
         declaringType: typeof ( NumericUpDownEntry ),
         defaultValue: default ( int ) ,
         defaultBindingMode: BindingMode.OneWay
          );

        public int CursorPosition
        {
            get { return ( int ) GetValue ( CursorPositionProperty ); }
            set
            {
                SetValue ( CursorPositionProperty , ( int ) value );
                numericEntry.CursorPosition = ( int ) value;
            }
        }

        public static readonly BindableProperty CharacterSpacingProperty =
        BindableProperty.Create (
         propertyName: "CharacterSpacing",
         returnType: typeof ( double? ),
         declaringType: typeof ( NumericUpDownEntry ),
         defaultValue: default ( double? ) ,
         defaultBindingMode: BindingMode.OneWay );

        public double? CharacterSpacing
        {
            get { return ( double? ) GetValue ( CharacterSpacingProperty ); }
            set
            {

                if ( value == null )
                {
                    return;
                }
                // A null is ignored, as with the other nullable appearance properties.
                SetValue ( CharacterSpacingProperty , ( double? ) value );
                numericEntry.CharacterSpacing = ( double ) value;
            }
        }


        private static void ValuePropertyChanged ( BindableObject bindable, object oldValue, object newValue )
        {
            SetUI ( bindable , newValue );
        }

        /// <summary>
        /// Shared path from Value changes to the displayed text. A null Value returns early and
        /// leaves the entry text as it was.
        /// </summary>
        private static void SetUI ( BindableObject bindable, object newValue )
        {
            var control = ( bindable as NumericUpDownEntry );

            if ( control == null )
            {
                // Raised if the callback is invoked on an object that is not this control, since
                // there is no entry to update.
                throw new Exception ( "NumericUpDownEntry Error - Invalid bindable object passed to SetUI::ItemsChanged expected a setUI<T> received a " + bindable.GetType ( ).Name );
            }

            if ( newValue == null )
            {
                return;
            }

            control.SetValueText ( newValue.ToString () );
        }

        private static void FormatPropertyChanged ( BindableObject bindable, object oldValue, object newValue )
        {
            var control = ( bindable as NumericUpDownEntry );
            // The cast result is used without a null check, so this relies on the callback firing
            // only on this control.
            control.SetFormat ( newValue );
        }

        void SetFormat ( object newValue )
        {
            // A null suffix keeps the previous FormatString.
            if ( newValue != null )
            {
                numericEntry.FormatString = newValue.ToString ( );
            }
        }

        /// <summary>
        /// Displays newValue only if it parses as a number once any suffix is removed. Otherwise
        /// the entry text is left unchanged. The stripped text is written, not the parsed number,
        /// so grouping such as "1,000" is kept. Example: "12.5 kg" becomes "12.5", parses, and is
        /// shown as "12.5 kg".
        /// </summary>
        void SetValueText ( string newValue )
        {
            if ( !String.IsNullOrEmpty ( SuffixString ) )
            {
                newValue = newValue.Replace ( SuffixString , "" ).Trim ( );
            }

            double number;

            if ( double.TryParse ( newValue , System.Globalization.NumberStyles.AllowLeadingSign | System.Globalization.NumberStyles.AllowThousands | System.Globalization.NumberStyles.AllowDecimalPoint , Settings.CurrentCultureInfo , out number ) )
            {
                // A whitespace-only suffix is still removed above, since IsNullOrEmpty lets it
                // through, but it is not appended here.
                if ( !String.IsNullOrWhiteSpace ( SuffixString ) )
                {
                    numericEntry.Text = newValue + " " + SuffixString;
                }
                else
                {
                    numericEntry.Text = newValue;
                }
            }
        }

        void numericEntry_Unfocused ( object sender, FocusEventArgs e )
        {
            CompleteNumber ( );
        }

        /// <summary>
        /// Commits the typed text to Value, then ensures the suffix is shown again.
        /// </summary>
        void CompleteNumber ( )
        {
          
            // Setting Value runs SetValueText through the change callback, but only when the text
            // differs from the current Value.
            Value = numericEntry.Text;
            if ( !String.IsNullOrEmpty ( SuffixString ) )
            {
                if ( !String.IsNullOrWhiteSpace ( numericEntry.Text ) )
                {
                    // Needed for the case where the text equals Value: no change callback runs, so
                    // without this line the suffix stripped on focus would not come back.
                    numericEntry.Text = Value + " " + SuffixString;
                }
                else
                {
                    // A blank entry is displayed as "0" plus the suffix, while Value keeps the
                    // blank text assigned above.
                    numericEntry.Text = "0 " + SuffixString;
                }
            }
           
        }

        /// <summary>
        /// Removes the suffix on focus so the user edits only the number. CompleteNumber reattaches
        /// it on unfocus.
        /// </summary>
        void numericEntry_Focused ( object sender, FocusEventArgs e )
        {
            string valueText = numericEntry.Text;

            if ( !String.IsNullOrEmpty ( SuffixString ) )
            {
                valueText = valueText.Replace ( SuffixString , "" ).Trim ( );
            }
            numericEntry.Text = valueText;
        }
        /// <summary>
        /// Has no body, so among these handlers only losing focus commits typed text to Value.
        /// </summary>
        void numericEntry_Completed ( object sender, EventArgs e )
        {
        }
    }
}
