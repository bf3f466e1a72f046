// Stand-in for Unity's UnityEngine.EventSystems: the UI base behaviour and the event system component.
namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
    }

    public class EventSystem : UIBehaviour
    {
    }
}
