// Stand-in for Unity's UI (UnityEngine.UI) and its events (UnityEngine.Events): Graphic, Text, Image,
// Selectable, Button, Toggle, ToggleGroup, Dropdown, InputField, ScrollRect. Called members only.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public class UnityEvent
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) => listeners.Add(call);
        public void Invoke() { foreach (var call in listeners.ToArray()) call(); }
    }

    public class UnityEvent<T0>
    {
        readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) => listeners.Add(call);
        public void Invoke(T0 arg0) { foreach (var call in listeners.ToArray()) call(arg0); }
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;

    public class Graphic : UIBehaviour
    {
        public Color color = Color.white;
        public RectTransform rectTransform => (RectTransform)transform;
    }

    public class Text : Graphic
    {
        public string text = "";
        public int fontSize = 14;
        /// <summary>The height the text needs: one line of fontSize per line of text.</summary>
        public float preferredHeight => fontSize * (text.Split('\n').Length);
    }

    public class Image : Graphic
    {
        public Sprite overrideSprite;
        public float fillAmount = 1f;
    }

    public class Selectable : UIBehaviour
    {
        public bool interactable = true;
        public Image image => GetComponent<Image>();
        /// <summary>What a tap does; the engine taps only active, interactable, enabled ones.</summary>
        internal virtual void Press() { }
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();

        internal override void Press() => onClick.Invoke();

        internal override Component CopyFor(GameObject owner)
        {
            var copy = (Button)base.CopyFor(owner);
            copy.onClick = new ButtonClickedEvent();
            return copy;
        }
    }

    public class Toggle : Selectable
    {
        public class ToggleEvent : UnityEvent<bool> { }
        public ToggleEvent onValueChanged = new ToggleEvent();
        bool on;
        ToggleGroup toggleGroup;

        /// <summary>A change turns the group's others off, then fires onValueChanged.</summary>
        public bool isOn
        {
            get => on;
            set
            {
                if (on == value) return;
                on = value;
                if (on) toggleGroup?.TurnOthersOff(this);
                onValueChanged.Invoke(on);
            }
        }

        public ToggleGroup group
        {
            get => toggleGroup;
            set
            {
                toggleGroup?.toggles.Remove(this);
                toggleGroup = value;
                toggleGroup?.toggles.Add(this);
                if (on) toggleGroup?.TurnOthersOff(this);
            }
        }

        /// <summary>
        /// A tap here only ever turns the toggle on; Unity's click flips isOn, turning it off again
        /// unless its group forbids that.
        /// </summary>
        internal override void Press() => isOn = true;

        internal override Component CopyFor(GameObject owner)
        {
            var copy = (Toggle)base.CopyFor(owner);
            copy.onValueChanged = new ToggleEvent();
            copy.toggleGroup = null;
            return copy;
        }
    }

    public class ToggleGroup : UIBehaviour
    {
        internal readonly List<Toggle> toggles = new List<Toggle>();

        internal void TurnOthersOff(Toggle on)
        {
            foreach (var toggle in toggles.Where(t => t != on && Engine.Scene.Contains(t.gameObject)).ToArray())
                toggle.isOn = false;
        }
    }

    public class Dropdown : Selectable
    {
        public class OptionData
        {
            public string text;
            public OptionData(string text) { this.text = text; }
        }

        public class DropdownEvent : UnityEvent<int> { }

        public List<OptionData> options = new List<OptionData>();
        public DropdownEvent onValueChanged = new DropdownEvent();
        int selected;

        /// <summary>Setting a different value fires onValueChanged.</summary>
        public int value
        {
            get => selected;
            set
            {
                // Any int is kept here; Unity clamps value to the options' indexes and redraws the
                // caption.
                if (selected == value) return;
                selected = value;
                onValueChanged.Invoke(value);
            }
        }

        public void ClearOptions() => options.Clear();
        public void AddOptions(List<OptionData> newOptions) => options.AddRange(newOptions);
    }

    public class InputField : Selectable
    {
        public enum ContentType { Standard, Password }
        public string text = "";
        public ContentType contentType;
        /// <summary>
        /// Does nothing here; Unity refreshes the shown text from text.
        /// </summary>
        public void ForceLabelUpdate() { }
    }

    public class ScrollRect : UIBehaviour { }
}
