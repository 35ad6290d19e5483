// Stand-in for Syncfusion.Data.Portable: the group and view types the app's data grid code reads.
using System.Collections.Generic;

namespace Syncfusion.Data
{
    public class Group
    {
        public IList<object> Source { get; } = new List<object>();
    }

    public interface ICollectionViewAdv
    {
        void BeginInit();
        void EndInit();
    }
}
