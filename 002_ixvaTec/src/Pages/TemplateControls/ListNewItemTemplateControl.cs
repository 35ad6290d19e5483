/*
 * Chooses a data template for each bound ITable item by its id: a nonzero id selects DataTemplate,
 * and an id of 0 selects EmptyNewTemplate.
 */
using Fitness.Shared.Database.Model;

namespace ixvaTec.Pages.TemplateControls
{
    public class ListNewItemTemplateControl : Xamarin.Forms.DataTemplateSelector
    {
        public Xamarin.Forms.DataTemplate EmptyNewTemplate { get; set; }
        public Xamarin.Forms.DataTemplate DataTemplate { get; set; }

        protected override Xamarin.Forms.DataTemplate OnSelectTemplate(object item, Xamarin.Forms.BindableObject container)
        {
            var x = item as ITable;

            if (x != null)
            {
                // A negative id is also nonzero, so only an id of exactly 0 gets EmptyNewTemplate.
                if (x.id != 0)
                {
                    return DataTemplate;
                }
                else
                {
                    return EmptyNewTemplate;
                }
            }

            // Items that do not implement ITable get null here.
            return null;
        }
    }
}
