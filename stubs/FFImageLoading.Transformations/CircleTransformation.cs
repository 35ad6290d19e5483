// Stand-in for FFImageLoading.Transformations: the circle crop the app's XAML puts on images (nothing is drawn).
using FFImageLoading.Work;

namespace FFImageLoading.Transformations
{
    public class CircleTransformation : ITransformation { }
}
