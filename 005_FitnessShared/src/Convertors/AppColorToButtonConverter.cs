namespace Fitness.Shared.Convertors
{
    /// <summary>
    /// The popups' colour map converter, under the name the app's pages use.
    /// </summary>
    public class AppColorToButtonConverter : PopupEssentials.Converters.AppColorToButtonConverter
    {
    }
}
