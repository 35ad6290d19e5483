/*
 * Page model bound to the drawer menu page; it adds no members of its own to BasePageModel.
 */
using Fitness.Shared;

namespace ixvaTec
{
    public class MasterDrawerPageModel : BasePageModel
    {
        public MasterDrawerPageModel()
        { }
    }
}
