/*
 * Plain data holder pairing a colour code string with a display name.
 */
using Newtonsoft.Json;

namespace Fitness.Shared.Database.Model
{
    public class AppColor
    {
        public string Code { get; set; }
        public string Name { get; set; }

    }
}
