// Stand-in for the game engine, written from the calls that src/, example/ and tests/ make; it is not
// the engine's code. Events, UI components, text, event triggers and the keyboard.
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.InputSystem.Controls;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    /// <summary>Base of the events; a copied object gets its own, empty one.</summary>
    public abstract class UnityEventBase { }

    public class UnityEvent : UnityEventBase
    {
        private readonly List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) => listeners.Add(call);
        public void RemoveAllListeners() => listeners.Clear();
        public void Invoke() { foreach (UnityAction call in listeners.ToArray()) call(); }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        private readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) => listeners.Add(call);
        public void RemoveAllListeners() => listeners.Clear();
        public void Invoke(T0 arg0) { foreach (UnityAction<T0> call in listeners.ToArray()) call(arg0); }
    }
}

namespace UnityEngine.UI
{
    /// <summary>Something drawn; pointer events reach its object only while raycastTarget is on.</summary>
    public class Graphic : MonoBehaviour
    {
        public Color color { get; set; } = Color.white;
        public bool raycastTarget { get; set; } = true;
    }

    public class Image : Graphic
    {
        public Sprite sprite { get; set; }
    }

    public class Text : Graphic
    {
        public string text { get; set; } = "";
    }

    public class Selectable : MonoBehaviour
    {
        public bool interactable { get; set; } = true;
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
    }

    public class InputField : Selectable { }
}

namespace TMPro
{
    public class TMP_Text : UnityEngine.UI.Graphic
    {
        public string text { get; set; } = "";
    }

    public class TextMeshProUGUI : TMP_Text { }

    public class TMP_InputField : UnityEngine.UI.Selectable { }
}

namespace UnityEngine.EventSystems
{
    public enum EventTriggerType { PointerExit, PointerDown, PointerUp, PointerClick }

    public class BaseEventData { }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) { }
    }

    /// <summary>Hands pointer events of each type to its entries.</summary>
    public class EventTrigger : MonoBehaviour
    {
        public class TriggerEvent : UnityEvent<BaseEventData> { }

        public class Entry
        {
            public EventTriggerType eventID;
            public TriggerEvent callback = new TriggerEvent();
        }

        public List<Entry> triggers { get; set; } = new List<Entry>();
    }

    /// <summary>The scene's event system; nothing is selected, as no input field is typed in here.</summary>
    public class EventSystem : MonoBehaviour
    {
        public static EventSystem current { get; set; }
        public GameObject currentSelectedGameObject { get; internal set; }

        private void Awake()
        {
            current = this;
        }
    }
}

namespace UnityEngine.InputSystem.Controls
{
    public class KeyControl
    {
        internal bool pressedNextFrame;
        public bool wasPressedThisFrame { get; internal set; }
    }
}

namespace UnityEngine.InputSystem
{
    /// <summary>The keyboard; Host.Press presses a key for the next frame.</summary>
    public class Keyboard
    {
        public static Keyboard current { get; } = new Keyboard();
        public KeyControl enterKey { get; } = new KeyControl();
        public KeyControl numpadEnterKey { get; } = new KeyControl();
        public KeyControl spaceKey { get; } = new KeyControl();
        internal KeyControl[] keys => new[] { enterKey, numpadEnterKey, spaceKey };
    }
}
