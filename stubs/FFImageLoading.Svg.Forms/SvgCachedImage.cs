// Stand-in for FFImageLoading.Svg.Forms: the SVG image view (a CachedImage with the colour-replacement map the app binds) and its converter.
using System.Collections.Generic;
using FFImageLoading.Forms;
using Xamarin.Forms;

namespace FFImageLoading.Svg.Forms
{
    public class SvgCachedImage : CachedImage
    {
        public static readonly BindableProperty ReplaceStringMapProperty = BindableProperty.Create(nameof(ReplaceStringMap), typeof(Dictionary<string, string>), typeof(SvgCachedImage));

        public Dictionary<string, string> ReplaceStringMap { get => (Dictionary<string, string>)GetValue(ReplaceStringMapProperty); set => SetValue(ReplaceStringMapProperty, value); }
    }

    public class SvgImageSourceConverter : FFImageLoading.Forms.ImageSourceConverter
    {
        public int DefaultWidth { get; set; }
        public int DefaultHeight { get; set; }
    }
}
