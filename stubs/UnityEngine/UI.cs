// Stand-in for Unity UI, UnityEngine.Events, UnityEngine.EventSystems and Input: UI data types, events, pointer state and touches set by the device stand-in.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 a);

    // A persistent call, as the editor wires it: a method on a target, with an optional fixed argument.
    [Serializable]
    public class PersistentCall
    {
        public Object target;
        public string method;
        /// <summary>
        /// A fixed argument may be an int, a string or an object here, while Unity's editor also
        /// offers float and bool arguments.
        /// </summary>
        public bool hasArg;
        public int intArg;
        public string stringArg;
        public Object objArg;
    }

    [Serializable]
    public class UnityEventBase
    {
        public List<PersistentCall> calls = new List<PersistentCall>();
        // Stand-in for the editor's wiring: calls target.method (with its int or object argument when given).
        public void AddPersistent(Object target, string method) => calls.Add(new PersistentCall { target = target, method = method });
        public void AddPersistent(Object target, string method, int arg) => calls.Add(new PersistentCall { target = target, method = method, hasArg = true, intArg = arg });
        public void AddPersistent(Object target, string method, string arg) => calls.Add(new PersistentCall { target = target, method = method, hasArg = true, stringArg = arg });
        public void AddPersistent(Object target, string method, Object arg) => calls.Add(new PersistentCall { target = target, method = method, hasArg = true, objArg = arg });
        protected void InvokePersistent(object dynamicArg)
        {
            foreach (var c in calls.ToArray())
            {
                if (!c.target) continue;
                var m = Engine.FindMethod(c.target.GetType(), c.method);
                if (m == null) { Debug.LogError($"Missing method {c.method} on {c.target.name}"); continue; }
                object arg = c.hasArg ? (c.objArg != null ? c.objArg : c.stringArg != null ? c.stringArg : (object)c.intArg) : dynamicArg;
                try { m.Invoke(c.target, m.GetParameters().Length == 0 ? null : new[] { arg }); }
                catch (TargetInvocationException e) { Engine.LogException(e.InnerException); }
            }
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        [NonSerialized] List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction a) => listeners.Add(a);
        public void RemoveAllListeners() => listeners.Clear();
        public void Invoke()
        {
            InvokePersistent(null);
            foreach (var l in listeners.ToArray()) l();
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        [NonSerialized] List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> a) => listeners.Add(a);
        public void RemoveAllListeners() => listeners.Clear();
        public void Invoke(T0 v)
        {
            InvokePersistent(v);
            foreach (var l in listeners.ToArray()) l(v);
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class BaseEventData { }
    public class PointerEventData : BaseEventData
    {
        public Vector2 position;
        public GameObject pointerPress;
    }
    public interface IEventSystemHandler { }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }

    public class EventSystem : Behaviour
    {
        static EventSystem cur;
        // Set by the device stand-in while its touch is on a UI object.
        public static bool pointerOverUi;
        public static EventSystem current
        {
            get
            {
                // A missing event system is created on first access, unlike Unity, where current
                // is null until one exists.
                if (!cur) cur = new GameObject("EventSystem").AddComponent<EventSystem>();
                return cur;
            }
        }
        public bool IsPointerOverGameObject() => pointerOverUi;
        public bool IsPointerOverGameObject(int pointerId) => pointerOverUi;
    }
}

namespace UnityEngine
{
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
    public struct Touch
    {
        public int fingerId;
        public Vector2 position, deltaPosition;
        public TouchPhase phase;
    }

    // Touches and the mouse, as the device stand-in sets them for the current frame.
    public static class Input
    {
        public static List<Touch> current = new List<Touch>();
        public static int touchCount => current.Count;
        public static Touch[] touches => current.ToArray();
        public static Vector3 mousePosition;
        /// <summary>
        /// Mouse buttons always read as up and every axis as zero, so only mousePosition and the
        /// touch list carry input, unlike Unity, which reads the device.
        /// </summary>
        public static bool GetMouseButton(int b) => false;
        public static bool GetMouseButtonDown(int b) => false;
        public static bool GetMouseButtonUp(int b) => false;
        public static float GetAxis(string n) => 0f;
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
        public bool interactable = true, blocksRaycasts = true;
    }
}

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color = Color.white;
        public bool raycastTarget = true;
        public RectTransform rectTransform => transform as RectTransform;
    }

    public class Text : Graphic
    {
        public string text = "";
        public int fontSize = 14;
    }

    public class Image : Graphic
    {
        public enum Type { Simple, Sliced, Tiled, Filled }
        public Sprite sprite;
        public float fillAmount = 1f;
        public Type type;
    }

    public class Selectable : Behaviour
    {
        public bool interactable = true;
    }

    public class Button : Selectable
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }

    public class Slider : Selectable
    {
        [Serializable] public class SliderEvent : UnityEvent<float> { }
        public float minValue = 0f, maxValue = 1f;
        [SerializeField] float val;
        public SliderEvent onValueChanged = new SliderEvent();
        public float value
        {
            get => val;
            set
            {
                var v = Mathf.Clamp(value, minValue, maxValue);
                if (v == val) return;
                val = v;
                onValueChanged.Invoke(v);
            }
        }
    }

    public class InputField : Selectable
    {
        public enum ContentType { Standard, Autocorrected, IntegerNumber, DecimalNumber, Alphanumeric, Name, EmailAddress, Password, Pin, Custom }
        public ContentType contentType;
        public int characterLimit;
        public string text = "";
        public Text textComponent;
    }
}
