// Stand-in for Unity's UI packages (UnityEngine.Events, UnityEngine.UI, UnityEngine.EventSystems, TMPro):
// components that keep their values and raise their events. Written from how the game's scripts use them.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public class UnityEvent
    {
        [SerializeField] UnityAction calls;
        public void AddListener(UnityAction a) => calls += a;
        public void Invoke()
        {
            if (calls == null) return;
            foreach (UnityAction a in calls.GetInvocationList())
                try { a(); } catch (Exception e) { Engine.Report(e); }
        }
    }

    [Serializable]
    public class UnityEvent<T0>
    {
        [SerializeField] UnityAction<T0> calls;
        public void AddListener(UnityAction<T0> a) => calls += a;
        public void Invoke(T0 v)
        {
            if (calls == null) return;
            foreach (UnityAction<T0> a in calls.GetInvocationList())
                try { a(v); } catch (Exception e) { Engine.Report(e); }
        }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color { get; set; } = Color.white;
    }

    public class Image : Graphic
    {
        public Sprite sprite { get; set; }
        public float fillAmount { get; set; } = 1;
    }

    public class Selectable : Behaviour
    {
        public bool interactable { get; set; } = true;
    }

    public class Button : Selectable
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
        /// <summary>Host-facing: a click, as a player's would be.</summary>
        public void Click() { if (interactable && isActiveAndEnabled) onClick.Invoke(); }
    }

    public class Slider : Selectable
    {
        [Serializable] public class SliderEvent : UnityEvent<float> { }
        float val, min, max = 1;
        public SliderEvent onValueChanged { get; set; } = new SliderEvent();
        public float minValue { get => min; set { min = value; this.value = val; } }
        public float maxValue { get => max; set { max = value; this.value = val; } }
        public float value
        {
            get => val;
            set
            {
                float v = Mathf.Clamp(value, min, max);
                if (v == val) return;
                val = v;
                onValueChanged.Invoke(v);
            }
        }
    }

}

namespace UnityEngine.EventSystems
{
    public class EventSystem : Behaviour { public static EventSystem current { get; set; } }

    public class PointerEventData
    {
        public enum InputButton { Left, Right, Middle }
        public InputButton button { get; set; }
        /// <summary>
        /// The EventSystem argument is ignored, while Unity's constructor keeps it on the event
        /// data.
        /// </summary>
        public PointerEventData(EventSystem system) { }
    }

    public interface IPointerDownHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerEnterHandler { void OnPointerEnter(PointerEventData eventData); }
}

namespace TMPro
{
    public class TMP_Text : UnityEngine.UI.Graphic
    {
        public string text { get; set; } = "";
        public float fontSize { get; set; } = 36;
        public void SetText(string t) { text = t; }
    }

    public class TextMeshProUGUI : TMP_Text { }
    public class TextMeshPro : TMP_Text { }

    public class TMP_Dropdown : UnityEngine.UI.Selectable
    {
        [Serializable]
        public class OptionData
        {
            public string text;
            public OptionData() { }
            public OptionData(string text) { this.text = text; }
        }
        [Serializable] public class DropdownEvent : UnityEvent<int> { }

        int val;
        public List<OptionData> options { get; set; } = new List<OptionData>();
        public DropdownEvent onValueChanged { get; set; } = new DropdownEvent();
        /// <summary>The caption the dropdown shows.</summary>
        public string captionText { get; private set; } = "";
        public int value
        {
            get => val;
            set
            {
                int v = UnityEngine.Mathf.Clamp(value, 0, Math.Max(0, options.Count - 1));
                if (v == val) return;
                val = v;
                RefreshShownValue();
                onValueChanged.Invoke(v);
            }
        }
        public void ClearOptions() { options.Clear(); val = 0; captionText = ""; }
        public void AddOptions(List<string> list) { foreach (string s in list) options.Add(new OptionData(s)); RefreshShownValue(); }
        /// <summary>
        /// captionText is a plain string here, whereas Unity's TMP_Dropdown.captionText is a
        /// TMP_Text component whose text this sets.
        /// </summary>
        public void RefreshShownValue() { captionText = val < options.Count ? options[val].text : ""; }
    }
}
