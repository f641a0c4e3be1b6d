// Stand-in for the Unity engine (not the real engine): UI components (Graphic, Image, Button, VerticalLayoutGroup), RectTransform, UnityEvent and the pointer event interfaces.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine
{
    /// <summary>A UI rectangle centred on its object's position, which is in screen pixels for UI.</summary>
    public class RectTransform : Component
    {
        public Vector2 sizeDelta { get; set; } = new Vector2(100, 100);
        /// <summary>Local rectangle around the pivot (the centre).</summary>
        public Rect rect => new Rect(-sizeDelta.x / 2, -sizeDelta.y / 2, sizeDelta.x, sizeDelta.y);
    }

    public static class RectTransformUtility
    {
        /// <summary>The screen point relative to the rectangle's object (the camera is not needed for screen-pixel UI).</summary>
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            Vector3 p = rect.transform.position;
            localPoint = rect.transform.InverseTransformPoint(new Vector3(screenPoint.x, screenPoint.y, p.z));
            return true;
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
        public void RemoveAllListeners() => calls.Clear();
        /// <summary>Calls the listeners present when it starts, so a listener may change the list.</summary>
        public void Invoke() { foreach (var call in calls.ToArray()) call(); }
    }
}

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }

    public class PointerEventData
    {
        public PointerEventData(object eventSystem = null) { }
        public Vector2 position { get; set; }
    }
}

namespace UnityEngine.UI
{
    public abstract class Graphic : MonoBehaviour
    {
        public virtual Color color { get; set; } = Color.white;
    }

    public abstract class MaskableGraphic : Graphic
    {
        public bool maskable { get; set; } = true;
    }

    public class Image : MaskableGraphic { }

    public class Button : MonoBehaviour
    {
        public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
    }

    public class VerticalLayoutGroup : MonoBehaviour { }
}
