// Stand-in for Unity's UI namespace; the scripts only import it. Unity's UI text component.
namespace UnityEngine.UI
{
    public class Text : MonoBehaviour
    {
        public string text;
    }
}
