// Stand-in for the Unity engine's UI (UnityEngine.UI) as plain state: texts, images, sliders, buttons, canvas
// groups (CanvasGroup is in UnityEngine). Nothing is drawn; hosts and tests read the values and press the buttons.
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color = Color.white;
    }

    public class Text : Graphic
    {
        public string text = "";
        public Font font;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
    }

    public class Selectable : Behaviour
    {
        public bool interactable = true;
    }

    public class Button : Selectable
    {
        // The scene wires it; the host invokes it when the button is pressed.
        public UnityEvent onClick = new UnityEvent();
    }

    public class Slider : Selectable
    {
        float max = 1f, current;

        public float maxValue { get { return max; } set { max = value; Set(current); } }

        // Kept within [0, maxValue].
        public float value { get { return current; } set { Set(value); } }

        void Set(float v)
        {
            current = Mathf.Clamp(v, 0, max);
        }
    }
}

namespace UnityEngine
{
    // In UnityEngine itself, as in the engine.
    public class CanvasGroup : Behaviour
    {
        float alphaValue = 1f;
        public bool blocksRaycasts = true;

        public float alpha { get { return alphaValue; } set { alphaValue = Mathf.Clamp01(value); } }
    }
}
