/*
 * Builds in code the view tree for one set row of cwSetsManual. The row shows a summary label,
 * covered by a dimmed layer with a "done" icon while the bound item is completed, and below it a
 * tappable rest-time line between two thin gray separators. LoadDataTemplate creates the views,
 * binds them to the row item, and returns the outer StackLayout. Converters come from
 * FindResource, which searches parentValues in order and then application resources. FindByName
 * searches the name scopes of the same parents. parentValues must be set before loading, and root
 * is used when no parent's scope holds listSets.
 */
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;
using FFImageLoading.Forms;
using FFImageLoading.Svg.Forms;

namespace ixvaTec
{
  [XamlFilePath("Pages\\ContentViews\\cwSetsManual.xaml")]
  public partial class cwSetsManual : ContentView
  {
    private sealed partial class SetRowTemplate
    {
      /// <summary>
      /// Ancestors searched in array order for resources and named elements, so an earlier entry
      /// wins over a later one with the same key.
      /// </summary>
      internal object[] parentValues;
      /// <summary>
      /// Supplies listSets when no parent's name scope resolves that name.
      /// </summary>
      internal cwSetsManual root;

      internal object LoadDataTemplate()
      {
        var lblSetInfo = new Label();
        var infoGrid = new Grid();
        var imgDone = new SvgCachedImage();
        var completedGrid = new Grid();
        var infoLayout = new AbsoluteLayout();
        var separatorLeft = new BoxView();
        var tapRestTime = new TapGestureRecognizer();
        var imgRestTime = new SvgCachedImage();
        var lblRestTime = new Label();
        var restTimeLayout = new StackLayout();
        var separatorRight = new BoxView();
        var setRow = new StackLayout();

        // Each generated row gets its own name scope, so every row can register "lblRestTime"
        // without clashing with other rows or the page.
        var nameScope = new NameScope();
        NameScope.SetNameScope(setRow, nameScope);
        ((INameScope)nameScope).RegisterName("lblRestTime", lblRestTime);
        if (lblRestTime.StyleId == null)
          lblRestTime.StyleId = "lblRestTime";

        setRow.HorizontalOptions = LayoutOptions.FillAndExpand;
        setRow.Orientation = StackOrientation.Vertical;
        setRow.VerticalOptions = LayoutOptions.FillAndExpand;

        // Taps on the summary area pass through the whole overlay stack instead of being captured
        // by it.
        infoLayout.InputTransparent = true;

        infoGrid.Margin = new Thickness(2.0, 2.0);
        // With AbsoluteLayoutFlags.All the bounds are proportional: centred at (0.5, 0.5) and
        // sized 1.0 × 1.0, so the grid fills the layout. completedGrid uses the same bounds so it
        // covers infoGrid exactly.
        AbsoluteLayout.SetLayoutBounds(infoGrid, new Rectangle(0.5, 0.5, 1.0, 1.0));
        AbsoluteLayout.SetLayoutFlags(infoGrid, AbsoluteLayoutFlags.All);
        infoGrid.VerticalOptions = LayoutOptions.FillAndExpand;

        // Binds to the item's "Self" member; the converter receives "1" as its parameter and
        // produces the formatted text.
        lblSetInfo.SetBinding(Label.FormattedTextProperty, new Binding("Self", BindingMode.OneWay, (IValueConverter)FindResource("SetLogInfoConvertor"), "1"));
        lblSetInfo.HorizontalOptions = LayoutOptions.CenterAndExpand;
        lblSetInfo.LineBreakMode = LineBreakMode.NoWrap;
        infoGrid.Children.Add(lblSetInfo);
        infoLayout.Children.Add(infoGrid);

        AbsoluteLayout.SetLayoutBounds(completedGrid, new Rectangle(0.5, 0.5, 1.0, 1.0));
        AbsoluteLayout.SetLayoutFlags(completedGrid, AbsoluteLayoutFlags.All);
        // Black at about 50% alpha dims the summary beneath. The IsVisible binding shows this
        // layer only while IsCompleted is true.
        completedGrid.BackgroundColor = new Color(0D, 0D, 0D, 0.50196081399917603D);
        completedGrid.InputTransparent = true;
        completedGrid.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsCompleted"));

        imgDone.SetValue(CachedImage.AspectProperty, Aspect.AspectFill);
        imgDone.SetValue(CachedImage.DownsampleToViewSizeProperty, true);
        imgDone.HeightRequest = 36.0;
        imgDone.HorizontalOptions = LayoutOptions.Center;
        // The converter turns IsCompleted into the SVG colour replacement map, so the icon's
        // colours follow completion state.
        imgDone.SetBinding(SvgCachedImage.ReplaceStringMapProperty, new Binding("IsCompleted", converter: (IValueConverter)FindResource("AppColorToButtonConverter")));
        imgDone.SetValue(CachedImage.SourceProperty, new FFImageLoading.Forms.ImageSourceConverter().ConvertFromInvariantString("resource://ixvaTec.Images.Icons.done.svg"));
        imgDone.VerticalOptions = LayoutOptions.Center;
        imgDone.WidthRequest = 36.0;
        completedGrid.Children.Add(imgDone);
        infoLayout.Children.Add(completedGrid);
        setRow.Children.Add(infoLayout);

        separatorLeft.Margin = new Thickness(30.0, 0.0, 0.0, 0.0);
        separatorLeft.HeightRequest = 5.0;
        separatorLeft.HorizontalOptions = LayoutOptions.Center;
        separatorLeft.VerticalOptions = LayoutOptions.FillAndExpand;
        separatorLeft.WidthRequest = 1.0;
        separatorLeft.Color = Color.Gray;
        setRow.Children.Add(separatorLeft);

        restTimeLayout.HorizontalOptions = LayoutOptions.Center;
        restTimeLayout.Orientation = StackOrientation.Horizontal;
        restTimeLayout.Spacing = 0.0;

        // The command comes from listSets' binding context rather than the row item. FindByName is
        // tried first, then root.listSets. The "." parameter passes the row's own item to the
        // command.
        tapRestTime.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.RestTimeCommand", source: FindByName("listSets") ?? root.listSets));
        tapRestTime.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
        restTimeLayout.GestureRecognizers.Add(tapRestTime);

        // Phones get a 16-unit icon; every other idiom gets 24, and width follows the same rule.
        imgRestTime.HeightRequest = Device.Idiom == TargetIdiom.Phone ? 16.0 : 24.0;
        imgRestTime.HorizontalOptions = LayoutOptions.EndAndExpand;
        imgRestTime.SetValue(CachedImage.SourceProperty, new FFImageLoading.Forms.ImageSourceConverter().ConvertFromInvariantString("resource://Fitness.Shared.Images.Icons.stopclock.svg?Assembly=Fitness.Shared"));
        imgRestTime.WidthRequest = Device.Idiom == TargetIdiom.Phone ? 16.0 : 24.0;
        restTimeLayout.Children.Add(imgRestTime);

        lblRestTime.Margin = new Thickness(30.0, 0.0, 0.0, 0.0);
        lblRestTime.FontFamily = "FontLight";
        lblRestTime.FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label));
        lblRestTime.SetBinding(Label.TextProperty, new Binding("RestTimeInSecs", BindingMode.OneWay, (IValueConverter)FindResource("RestTimeConverter")));
        lblRestTime.TextColor = Color.Gray;
        restTimeLayout.Children.Add(lblRestTime);
        setRow.Children.Add(restTimeLayout);

        separatorRight.Margin = new Thickness(30.0, 0.0, 0.0, 0.0);
        separatorRight.HeightRequest = 5.0;
        separatorRight.HorizontalOptions = LayoutOptions.Center;
        separatorRight.VerticalOptions = LayoutOptions.FillAndExpand;
        separatorRight.WidthRequest = 1.0;
        separatorRight.Color = Color.Gray;
        setRow.Children.Add(separatorRight);
        return setRow;
      }

      /// <summary>
      /// Resolves a static resource. The first VisualElement parent whose Resources holds the key
      /// wins, and non-VisualElement parents are skipped. Application resources are checked last. A
      /// missing key throws KeyNotFoundException, so LoadDataTemplate fails rather than binding
      /// with no converter.
      /// </summary>
      private object FindResource(string key)
      {
        foreach (var parent in parentValues)
        {
          if (parent is VisualElement element && element.Resources != null && element.Resources.TryGetValue(key, out var value))
            return value;
        }
        if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out var appValue))
          return appValue;
        throw new KeyNotFoundException($"StaticResource not found for key {key}");
      }

      /// <summary>
      /// Returns the first non-null match from the parents' name scopes, skipping parents that are
      /// not bindable or have no scope. It returns null when nothing matches, which sends the
      /// caller to root.
      /// </summary>
      private object FindByName(string name)
      {
        foreach (var parent in parentValues)
        {
          if (parent is BindableObject bindable)
          {
            var scope = NameScope.GetNameScope(bindable);
            var found = scope?.FindByName(name);
            if (found != null)
              return found;
          }
        }
        return null;
      }
    }
  }
}
