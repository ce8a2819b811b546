// Stand-ins for the engine's UI components and event types. The host delivers clicks by
// invoking Button.onClick and typing by setting InputField.text.
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) => listeners.Add(call);
        public void RemoveAllListeners() => listeners.Clear();

        public void Invoke()
        {
            foreach (UnityAction call in listeners.ToArray()) call();
        }
    }
}

namespace UnityEngine.EventSystems
{
    /// <summary>The scripts import this namespace; the host delivers input without it.</summary>
    public class EventSystem
    {
    }
}

namespace UnityEngine
{
    /// <summary>UI shows only under a canvas: an object taken out of it is no longer drawn.</summary>
    public class Canvas : Component
    {
    }
}

namespace UnityEngine.UI
{
    public class Button : Component
    {
        public Events.UnityEvent onClick = new Events.UnityEvent();
    }

    public class Text : Component
    {
        public string text = string.Empty;
        public int fontSize;
    }

    public class Image : Component
    {
        public Sprite sprite;
        public float fillAmount = 1;
    }

    public class InputField : Component
    {
        public string text = string.Empty;
    }

    public class ScrollRect : Component
    {
        public float verticalNormalizedPosition;
    }
}
