// Stand-in for the Unity engine (UI: Canvas, Graphic, Text, Image; UnityEngine.Events delegates), not the
// engine itself: written for this project. Nothing is laid out or drawn; these types only hold state.
namespace UnityEngine
{
    public class Canvas : Behaviour { }
}

namespace UnityEngine.UI
{
    public abstract class Graphic : MonoBehaviour
    {
        public Color color = Color.white;

        public RectTransform rectTransform => gameObject.EnsureRect();
    }

    public class Text : Graphic
    {
        public string text = "";
    }

    public class Image : Graphic { }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);
}
