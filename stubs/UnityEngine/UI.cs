// Stand-in for Unity's UI (RectTransform, UnityEngine.UI, UnityEngine.Events, UnityEngine.EventSystems)
// and TextMeshPro's text types: screen rectangles and the values the scripts set; nothing is drawn.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine
{
    /// <summary>A rectangle on the screen in pixels: its centre is the parent rectangle's centre (else the
    /// screen's lower left corner) plus anchoredPosition, and sizeDelta is its size.</summary>
    public class RectTransform : Transform
    {
        public Vector2 anchoredPosition, sizeDelta;
        public Vector2 screenCenter => (parent is RectTransform p ? p.screenCenter : Vector2.zero) + anchoredPosition;
        public bool Contains(Vector2 point)
        {
            Vector2 d = point - screenCenter;
            return Mathf.Abs(d.x) <= sizeDelta.x / 2 && Mathf.Abs(d.y) <= sizeDelta.y / 2;
        }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        readonly List<UnityAction> calls = new List<UnityAction>();
        public void AddListener(UnityAction call) => calls.Add(call);
        public void Invoke()
        {
            foreach (UnityAction call in calls) call();
        }
    }
}

namespace UnityEngine.UI
{
    public struct ColorBlock
    {
        public Color normalColor;
    }

    public class Button : Behaviour
    {
        public UnityEvent onClick = new UnityEvent();
        public ColorBlock colors = new ColorBlock { normalColor = Color.white };
    }

    public class Slider : Behaviour
    {
        public float value, maxValue = 1;
    }

    public class Image : Behaviour
    {
        public Sprite sprite;
    }
}

namespace UnityEngine.EventSystems
{
    public interface IPointerDownHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IDragHandler { void OnDrag(PointerEventData eventData); }

    public class PointerEventData
    {
        public Vector2 position;
        public PointerEventData(EventSystem eventSystem) { }
    }

    public struct RaycastResult
    {
        public GameObject gameObject;
    }

    public class EventSystem
    {
        public static EventSystem current { get; } = new EventSystem();

        /// <summary>Every active UI object whose rectangle holds the point.</summary>
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            foreach (GameObject o in Engine.Objects)
                if (o.transform is RectTransform r && r.Contains(eventData.position))
                    raycastResults.Add(new RaycastResult { gameObject = o });
        }
    }
}

namespace TMPro
{
    public class TMP_Text : UnityEngine.Behaviour
    {
        public string text = "";
    }

    public class TextMeshProUGUI : TMP_Text { }

    public class TMP_InputField : UnityEngine.Behaviour
    {
        public string text = "";
    }
}
