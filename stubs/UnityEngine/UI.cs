// Stand-in for Unity's UI system as the game uses it: Canvas, CanvasGroup and RectTransform sizes (UnityEngine),
// Text and Button (UnityEngine.UI). Value holders; clicks reach views through the view loader's button messages.
namespace UnityEngine
{
    public class Canvas : Behaviour { }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
    }

    // Holds the size only (a component here, not the object's Transform).
    public class RectTransform : Component
    {
        public enum Axis { Horizontal, Vertical }
        public Vector2 sizeDelta;
        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            if (axis == Axis.Horizontal) sizeDelta.x = size; else sizeDelta.y = size;
        }
    }
}

namespace UnityEngine.UI
{
    public class Text : MonoBehaviour
    {
        public string text = "";
    }

    public class Button : MonoBehaviour
    {
        public bool interactable = true;
    }
}
