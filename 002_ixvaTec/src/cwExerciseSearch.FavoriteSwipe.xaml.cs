/*
 * Builds the swipe panel shown behind each exercise row: a red two-row grid with a favorite icon
 * above a translated caption. The icon's image follows the row item's IsFavorite value. Tapping
 * the icon runs the list's OnFavoriteClick command with that item. Styles and the converter come
 * from a lookup that checks this view's resources before the application's.
 */
using FFImageLoading.Forms;
using FFImageLoading.Svg.Forms;
using Fitness.Shared.Convertors;
using Fitness.Shared.Resx;
using ixvaTec.Convertors;
using ixvaTec.Pages.ContentViews.Shared;
using ixvaTec.Pages.TemplateControls;
using Syncfusion.ListView.XForms;
using Xamarin.Forms;

namespace ixvaTec
{
    public partial class cwExerciseSearch : ContentView
    {
        #region private types
        #endregion

        #region construction and destruction methods
        #endregion

        #region externals methods
        #endregion

        #region properties
        #endregion

        #region private methods

        private DataTemplate CreateFavoriteSwipeTemplate()
        {
            // The factory runs once for each row it builds, so each row gets its own grid, image
            // and tap recognizer.
            return new DataTemplate(() =>
            {
                var grid = new Grid
                {
                    BackgroundColor = Color.FromRgb(220, 89, 95)
                };
                grid.Style = (Style)GetStaticResource("GrdSwapStyle");
                // Star heights split the panel 2:1; a 90-unit panel gives the icon 60 and the
                // caption 30.
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(2, GridUnitType.Star) });
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });

                var imgFav = new SvgCachedImage { StyleId = "imgFav" };
                Grid.SetRow(imgFav, 0);
                imgFav.SetBinding(CachedImage.SourceProperty,
                    new Binding("IsFavorite",
                        converter: (IValueConverter)GetStaticResource("FavoriteConvertor"),
                        converterParameter: "svg"));
                imgFav.Style = (Style)GetStaticResource("ImgSwapStyle");

                var tapFavorite = new TapGestureRecognizer();
                // The source is listExercises so the binding reaches the list's BindingContext,
                // because the template's own context is the row item.
                tapFavorite.SetBinding(TapGestureRecognizer.CommandProperty,
                    new Binding("BindingContext.OnFavoriteClick", source: listExercises));
                // "." passes the whole row item as the command parameter.
                tapFavorite.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
                imgFav.GestureRecognizers.Add(tapFavorite);
                grid.Children.Add(imgFav);

                var lblFavorite = new Label();
                Grid.SetRow(lblFavorite, 1);
                lblFavorite.Style = (Style)GetStaticResource("LblSwapStyle");
                // The caption is set once when the row is built, not bound.
                lblFavorite.Text = (string)new TranslateExtension { Text = "Favorite" }.ProvideValue(null);
                grid.Children.Add(lblFavorite);

                return grid;
            });
        }

        /// <summary>
        /// A local entry wins over an application entry with the same key. A missing key returns
        /// null, so the casts above yield a null style or converter instead of throwing.
        /// </summary>
        private object GetStaticResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
                return value;
            return null;
        }

        #endregion
    }
}
