// Stand-in for Unity's EventSystems namespace; the scripts only import it. The UI event dispatcher.
namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
    }
}
