// Stand-in for the Unity engine's UI (UnityEngine.UI) as plain state: texts, images, sliders, buttons, canvas
// groups (CanvasGroup is in UnityEngine). Nothing is drawn; hosts and tests read the values.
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
        public int fontSize = 14;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        float fill = 1f;

        public float fillAmount { get { return fill; } set { fill = Mathf.Clamp01(value); } }
    }

    public class Selectable : Behaviour
    {
        public bool interactable = true;
    }

    public class Button : Selectable
    {
        [System.Serializable]
        public class ButtonClickedEvent : UnityEvent { }

        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }

    public class Slider : Selectable
    {
        [System.Serializable]
        public class SliderEvent : UnityEvent<float> { }

        public SliderEvent onValueChanged = new SliderEvent();
        float min, max = 1f, current;

        public float minValue { get { return min; } set { min = value; Set(current); } }
        public float maxValue { get { return max; } set { max = value; Set(current); } }

        // Kept within [minValue, maxValue]; a change is sent to onValueChanged.
        public float value { get { return current; } set { Set(value); } }

        void Set(float v)
        {
            v = Mathf.Clamp(v, min, max);
            if (v == current)
                return;
            current = v;
            onValueChanged.Invoke(v);
        }
    }
}

namespace UnityEngine
{
    // In UnityEngine itself, as in the engine.
    public class CanvasGroup : Behaviour
    {
        float alphaValue = 1f;
        public bool blocksRaycasts = true, interactable = true;

        public float alpha { get { return alphaValue; } set { alphaValue = Mathf.Clamp01(value); } }
    }
}
