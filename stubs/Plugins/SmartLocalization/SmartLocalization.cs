// Stand-in for Smart Localization's namespace: imported by the game, no type of it is used.
namespace SmartLocalization
{
    public class LanguageManager
    {
    }
}
