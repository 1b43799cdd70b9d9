// Stand-in for Unity's UI (UnityEngine.UI, UnityEngine.EventSystems, UnityEngine.Events and the
// Canvas types): plain state that nothing draws. A click invokes a Button's or Toggle's events,
// as a touch on them would; the EventSystem knows whether the pointer of this frame is on UI.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    /// <summary>
    /// ForceUpdateCanvases does nothing in this stub; Unity's forces every canvas to update its
    /// content.
    /// </summary>
    public enum RenderMode
    {
        ScreenSpaceOverlay = 0,
        ScreenSpaceCamera = 1,
        WorldSpace = 2
    }

    public class Canvas : Behaviour
    {
        public Camera worldCamera;
        public RenderMode renderMode;
        public int sortingOrder;

        public static void ForceUpdateCanvases() { }
    }

    public class CanvasGroup : Component
    {
        public float alpha = 1f;
        public bool interactable = true;
    }

    public static class RectTransformUtility
    {
        /// <summary>Screen point to the rectangle's local plane, through the camera (or none for an
        /// overlay canvas, where a UI unit is a pixel).</summary>
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            Vector3 world = cam == null ? (Vector3)screenPoint : cam.ScreenToWorldPoint(screenPoint);
            localPoint = rect.InverseTransformPoint(world);
            // This stub always returns true and maps the screen point directly, not along a ray
            // onto the rectangle's plane; Unity's returns false when that ray misses the plane.
            return true;
        }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public class UnityEvent
    {
        [NonSerialized] private List<UnityAction> _listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) { _listeners.Add(call); }
        public void RemoveListener(UnityAction call) { _listeners.Remove(call); }

        public void Invoke()
        {
            foreach (var listener in _listeners.ToArray()) listener();
        }
    }

    [Serializable]
    public class UnityEvent<T0>
    {
        [NonSerialized] private List<UnityAction<T0>> _listeners = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) { _listeners.Add(call); }
        public void RemoveListener(UnityAction<T0> call) { _listeners.Remove(call); }

        public void Invoke(T0 arg0)
        {
            foreach (var listener in _listeners.ToArray()) listener(arg0);
        }
    }
}

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler
    {
    }

    public interface IPointerDownHandler : IEventSystemHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }

    public interface IPointerUpHandler : IEventSystemHandler
    {
        void OnPointerUp(PointerEventData eventData);
    }

    public interface IBeginDragHandler : IEventSystemHandler
    {
        void OnBeginDrag(PointerEventData eventData);
    }

    public interface IDragHandler : IEventSystemHandler
    {
        void OnDrag(PointerEventData eventData);
    }

    public class PointerEventData
    {
        public Vector2 position;
        public GameObject pointerPress;
    }

    public class UIBehaviour : MonoBehaviour
    {
    }

    /// <summary>Knows which UI object the start's pointer is on during the current frame.</summary>
    public class EventSystem : UIBehaviour
    {
        private static GameObject _pointerOver;
        private static int _pointerFrame = -1;

        public static EventSystem current { get { return Object.FindObjectOfType<EventSystem>(); } }

        public GameObject currentSelectedGameObject { get; private set; }

        public void SetSelectedGameObject(GameObject selected) { currentSelectedGameObject = selected; }

        public bool IsPointerOverGameObject() { return IsPointerOverGameObject(-1); }

        public bool IsPointerOverGameObject(int pointerId)
        {
            // The stub ignores pointerId, whereas Unity asks the input module about that pointer.
            // Here the answer is true only in the frame of a Click, or in the next frame while its
            // target is still set.
            return _pointerFrame == Time.frameCount + 1 || (_pointerFrame == Time.frameCount && _pointerOver != null);
        }

        /// <summary>A press on a UI object: pointer-down handlers run, then the object's own click
        /// (Button, Toggle), then pointer-up handlers; the pointer counts as over UI for this and
        /// the next frame.</summary>
        public static void Click(GameObject target)
        {
            try
            {
                Press(target);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        private static void Press(GameObject target)
        {
            _pointerOver = target;
            _pointerFrame = Time.frameCount + 1;
            var data = new PointerEventData { position = Input.mousePosition, pointerPress = target };
            foreach (var handler in target.GetComponents<IPointerDownHandler>()) handler.OnPointerDown(data);
            var selectable = target.GetComponent<UI.Selectable>();
            if (selectable != null && selectable.IsInteractable()) selectable.Press();
            if (Object.IsAlive(target))
            {
                foreach (var handler in target.GetComponents<IPointerUpHandler>()) handler.OnPointerUp(data);
            }
        }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : UIBehaviour
    {
        public Color color = Color.white;
        public Material material;

        /// <summary>
        /// Image does not override this in the stub, so an Image keeps its size; Unity's Image
        /// sizes itself to its sprite.
        /// </summary>
        public virtual void SetNativeSize() { }
    }

    public class MaskableGraphic : Graphic
    {
    }

    public class Image : MaskableGraphic
    {
        public enum Type
        {
            Simple = 0,
            Sliced = 1,
            Tiled = 2,
            Filled = 3
        }

        public Sprite sprite;
        public float fillAmount = 1f;
        public bool preserveAspect;
        public Type type;
    }

    public class Text : MaskableGraphic
    {
        public string text = string.Empty;
        public int fontSize = 14;
        public bool supportRichText = true;
    }

    public class Shadow : UIBehaviour
    {
    }

    public class Selectable : UIBehaviour
    {
        public bool interactable = true;
        public Graphic targetGraphic;

        public Image image
        {
            get { return targetGraphic as Image; }
            set { targetGraphic = value; }
        }

        /// <summary>As the editor makes a button or toggle: an Image is its target graphic.</summary>
        protected virtual void Awake()
        {
            if (targetGraphic == null) targetGraphic = GetComponent<Graphic>() ?? gameObject.AddComponent<Image>();
        }

        public bool IsInteractable()
        {
            if (!interactable || !isActiveAndEnabled) return false;
            for (Transform t = transform; t != null; t = t.parent)
            {
                var group = t.GetComponent<CanvasGroup>();
                if (group != null && !group.interactable) return false;
            }
            return true;
        }

        public virtual void Select()
        {
            var system = EventSystem.current;
            if (system != null) system.SetSelectedGameObject(gameObject);
        }

        internal virtual void Press() { }
    }

    public class Button : Selectable
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent
        {
        }

        public ButtonClickedEvent onClick = new ButtonClickedEvent();

        internal override void Press() { onClick.Invoke(); }
    }

    public class Toggle : Selectable
    {
        [Serializable]
        public class ToggleEvent : UnityEvent<bool>
        {
        }

        [SerializeField] private bool m_IsOn;
        public ToggleGroup group;
        public ToggleEvent onValueChanged = new ToggleEvent();

        public bool isOn
        {
            get { return m_IsOn; }
            set { Set(value, true); }
        }

        private void Set(bool value, bool notify)
        {
            if (m_IsOn == value) return;
            m_IsOn = value;
            if (group != null && value && isActiveAndEnabled)
            {
                foreach (var other in group.Toggles().Where(t => t != this && t.isOn)) other.isOn = false;
            }
            if (notify) onValueChanged.Invoke(value);
        }

        internal override void Press()
        {
            if (m_IsOn && group != null && !group.allowSwitchOff && group.Toggles().Count(t => t.isOn) <= 1) return;
            isOn = !isOn;
        }
    }

    public class ToggleGroup : UIBehaviour
    {
        public bool allowSwitchOff;

        internal IEnumerable<Toggle> Toggles()
        {
            return Object.FindObjectsOfType<Toggle>().Where(t => t.group == this);
        }

        public void SetAllTogglesOff()
        {
            foreach (var toggle in Toggles()) toggle.isOn = false;
        }
    }

    public class Slider : Selectable
    {
        public float minValue;
        public float maxValue = 1f;
        public float value;
    }

    public class ScrollRect : UIBehaviour
    {
        public enum MovementType
        {
            Unrestricted = 0,
            Elastic = 1,
            Clamped = 2
        }

        [Serializable]
        public class ScrollRectEvent : UnityEvent<Vector2>
        {
        }

        public RectTransform content;
        public MovementType movementType = MovementType.Elastic;
        public ScrollRectEvent onValueChanged = new ScrollRectEvent();
        public float horizontalNormalizedPosition;
    }

    [Serializable]
    public class RectOffset
    {
        public int left;
        public int right;
        public int top;
        public int bottom;
    }

    public class LayoutGroup : UIBehaviour
    {
        public RectOffset padding = new RectOffset();

        public virtual void SetLayoutHorizontal() { }

        public virtual void SetLayoutVertical() { }
    }

    public class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        public float spacing;
    }

    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
    }

    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
    }
}
