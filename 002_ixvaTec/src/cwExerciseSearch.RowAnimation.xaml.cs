/*
 * Animates a selected exercise row in the search list so that it shrinks and slides toward a
 * position derived from the superset list, and can later put it back. GetListViewItem finds the
 * row and applies the scale and move, and RemoveAnimation resets both transforms while the row is
 * hidden.
 */
using Fitness.Shared.Components;
using Fitness.Shared.Database.Model;
using Syncfusion.ListView.XForms;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Essentials;
using System.Linq.Expressions;
using Xamarin.Forms.Shapes;
using FFImageLoading;
using static Xamarin.Forms.Xaml.XamlResourceIdAttribute;
using Plugin.myToolTip;
using Xamarin.Forms.Xaml;
using Syncfusion.SfRating.XForms;
using Rg.Plugins.Popup.Services;
using System.Runtime.CompilerServices;
using XamFormsAnimations;

namespace ixvaTec
{
    public partial class cwExerciseSearch : ContentView
    {

        public async Task<ListViewItem> GetListViewItem(object sender, Exercise item)
        {
            ListViewItem listViewItem = null;
            try
            {
                var ListView = sender as SfListView;
                if (ListView == null) return null;
                // Walks three single-child levels of LogicalChildren to reach the rows, keeping
                // the one that is selected and bound to this item. SingleOrDefault throws if more
                // than one row matches, and the catch reports that case.
                var element = ListView?.LogicalChildren?.SingleOrDefault()?.LogicalChildren?.SingleOrDefault()?.LogicalChildren?.Where(c => c is ListViewItem && (c as ListViewItem).IsSelected && ((c as ListViewItem).BindingContext == item)).SingleOrDefault();
                if (element == null || !(element is ListViewItem)) return null;
                listViewItem = element as ListViewItem;
                var location = GetViewLocation(listViewItem);
                // A location of (0,0) returns the row without animating it.
                if (location.Equals(new System.Drawing.PointF(0, 0)))
                {
                    return listViewItem;
                }
                // The scale animation is not awaited, so it runs at the same time as the move.
                // Only the move is awaited.
                listViewItem?.Animate(new ScaleToAnimation()
                {
                    Delay = 0,
                    Duration = "1000",
                    Scale = 0,
                    Easing = EasingType.BounceOut
                });
                await listViewItem?.Animate(new TranslateToAnimation()
                {
                    Delay = 0,
                    Duration = "1000",
                    TranslateX = (0 - location.X) + (this.ListSuperSetExercises.ItemSize * (vm.SuperSetExercises.Count() - 1)),
                    TranslateY = 0 - location.Y,
                    Easing = EasingType.BounceIn
                });
            }
            catch (Exception ex)
            {
                ExceptionComponent.Report(ex, "listView", listViewItem);
            }
            // The row is returned even when the animation fails, and it is null when no row was
            // found.
            return listViewItem;
        }
        private async Task RemoveAnimation(ListViewItem listViewItem)
        {
            try
            {
                if (listViewItem == null) return;
                // The row stays hidden while it snaps back to its original offset and full scale,
                // so the reset is not seen.
                listViewItem.IsVisible = false;
                listViewItem?.Animate(new TranslateToAnimation()
                {
                    Delay = 0,
                    Duration = "100",
                    TranslateX = 0,
                    TranslateY = 0,
                });
                await listViewItem?.Animate(new ScaleToAnimation()
                {
                    Delay = 0,
                    Duration = "100",
                    Scale = 1,
                });
                listViewItem.IsVisible = true;

            }
            catch (Exception ex)
            {

                ExceptionComponent.Report(ex, "listView", listViewItem);
            }
        }
    }
}
