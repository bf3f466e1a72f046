// Stand-in for Google Play Games' BasicApi namespace: imported by the game, no type of it is used.
namespace GooglePlayGames.BasicApi
{
    public enum DataSource
    {
        ReadCacheOrNetwork,
        ReadNetworkOnly
    }
}
