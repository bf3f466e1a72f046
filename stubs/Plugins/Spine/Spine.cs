// Stand-in for the Spine runtime's namespace: imported by the game, no type of it is used.
namespace Spine
{
    public class SkeletonData
    {
    }
}
