// Stand-in for the Facebook SDK's Facebook.Unity namespace: imported by the game, no type of it is used.
namespace Facebook.Unity
{
    public static class FB
    {
    }
}
