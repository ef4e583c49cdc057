// Stand-in for Unity UI (UnityEngine.UI) and its event system: only the members that src/ and the
// example call. Nothing is drawn; the components hold their state.
namespace UnityEngine.UI
{
    public class Image : MonoBehaviour
    {
        public Color color { get; set; } = Color.white;
    }

    public class Button : MonoBehaviour { }

    public class ScrollRect : MonoBehaviour
    {
        public RectTransform content { get; set; }
    }

    public class VerticalLayoutGroup : MonoBehaviour { }
}

namespace UnityEngine.EventSystems
{
    public class EventTrigger : MonoBehaviour { }
}
