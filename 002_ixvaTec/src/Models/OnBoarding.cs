/*
 * One onboarding entry: display order, text and image reference.
 */
namespace ixvaTec.Models
{
    public class OnBoarding
    {
        public int Order { get; set; }
        public string Text { get; set; }
        public string Image { get; set; }
    }
}
