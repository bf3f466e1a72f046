/// <summary>
/// The banner ad sizes the game can pick from, one per member.
/// </summary>
public enum AdBannerSize
{
    Banner,
    MediumRectangle,
    IABBanner,
    Leaderboard,
    SmartBanner
}
