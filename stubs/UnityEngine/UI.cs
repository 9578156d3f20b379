// Stand-in for UnityEngine.Events (UnityEvent listeners, persistent and runtime),
// UnityEngine.EventSystems (pointer events and handler interfaces) and UnityEngine.UI (Button, Toggle,
// Image, ScrollRect, CanvasScaler, ...). Graphics are not drawn: colours, sprites and fills are stored.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);

    public abstract class UnityEventBase
    {
        // Persistent listeners are the ones a scene stores (and Instantiate copies); runtime ones are added by code.
        internal readonly List<(Delegate call, bool persistent)> m_Calls = new List<(Delegate, bool)>();

        protected void Add(Delegate d, bool persistent) { if (d != null) m_Calls.Add((d, persistent)); }
        protected void Remove(Delegate d) { int i = m_Calls.FindLastIndex(c => !c.persistent && Equals(c.call, d)); if (i >= 0) m_Calls.RemoveAt(i); }
        public void RemoveAllListeners() => m_Calls.RemoveAll(c => !c.persistent);
        public int GetPersistentEventCount() => m_Calls.Count(c => c.persistent);
        internal int ListenerCount => m_Calls.Count;

        protected void InvokeAll(params object[] args)
        {
            foreach (var (call, _) in m_Calls.ToList())
            {
                try { call.DynamicInvoke(call.Method.GetParameters().Length == 0 ? null : args); }
                catch (Exception e) { Player.LogException(e); }
            }
        }

        internal UnityEventBase ClonePersistent(Func<object, object> remap)
        {
            var copy = (UnityEventBase)Activator.CreateInstance(GetType(), true);
            foreach (var (call, persistent) in m_Calls)
            {
                if (!persistent) continue;
                var target = remap(call.Target);
                copy.m_Calls.Add((target == call.Target ? call : Delegate.CreateDelegate(call.GetType(), target, call.Method), true));
            }
            return copy;
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => Add(call, false);
        public void RemoveListener(UnityAction call) => Remove(call);
        /// <summary>A listener the scene stores, as set in the Inspector.</summary>
        public void AddPersistentListener(UnityAction call) => Add(call, true);
        public void Invoke() => InvokeAll();
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => Add(call, false);
        public void RemoveListener(UnityAction<T0> call) => Remove(call);
        public void AddPersistentListener(UnityAction call) => Add(call, true);
        public void AddPersistentListener(UnityAction<T0> call) => Add(call, true);
        public void Invoke(T0 arg0) => InvokeAll(arg0);
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) => Add(call, false);
        public void RemoveListener(UnityAction<T0, T1> call) => Remove(call);
        public void Invoke(T0 arg0, T1 arg1) => InvokeAll(arg0, arg1);
    }

    [Serializable]
    public class UnityEvent<T0, T1, T2> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1, T2> call) => Add(call, false);
        public void RemoveListener(UnityAction<T0, T1, T2> call) => Remove(call);
        public void Invoke(T0 arg0, T1 arg1, T2 arg2) => InvokeAll(arg0, arg1, arg2);
    }
}

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface ISelectHandler : IEventSystemHandler { void OnSelect(BaseEventData eventData); }
    public interface IDeselectHandler : IEventSystemHandler { void OnDeselect(BaseEventData eventData); }
    public interface ISubmitHandler : IEventSystemHandler { void OnSubmit(BaseEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
    public interface IScrollHandler : IEventSystemHandler { void OnScroll(PointerEventData eventData); }

    public class BaseEventData
    {
        /// <summary>
        /// The eventSystem argument is dropped in this stub; Unity's BaseEventData keeps it for its
        /// currentInputModule and selectedObject members.
        /// </summary>
        public BaseEventData(EventSystem eventSystem) { }
        public GameObject selectedObject { get; set; }
        public bool used { get; private set; }
        public void Use() { used = true; }
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton { Left, Right, Middle }
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
        public InputButton button { get; set; }
        public Vector2 position { get; set; }
        public Vector2 delta { get; set; }
        public Vector2 pressPosition { get; set; }
        public int clickCount { get; set; } = 1;
        public float clickTime { get; set; }
        public int pointerId { get; set; } = -1;
        public GameObject pointerEnter { get; set; }
        public GameObject pointerPress { get; set; }
        public GameObject pointerClick { get; set; }
        public GameObject rawPointerPress { get; set; }
        public GameObject pointerDrag { get; set; }
        public bool eligibleForClick { get; set; }
    }

    public class UIBehaviour : MonoBehaviour
    {
        public virtual bool IsActive() => isActiveAndEnabled;
    }

    public class EventSystem : UIBehaviour
    {
        static EventSystem s_Current;
        public static EventSystem current
        {
            get
            {
                // When no EventSystem exists, this stub finds one or creates a GameObject with
                // one; in Unity, current stays null until an EventSystem is enabled.
                if (Object.IsNull(s_Current)) s_Current = FindObjectOfType<EventSystem>() ?? new GameObject("EventSystem").AddComponent<EventSystem>();
                return s_Current;
            }
            set => s_Current = value;
        }
        public GameObject currentSelectedGameObject { get; private set; }
        public GameObject firstSelectedGameObject { get; set; }
        public bool sendNavigationEvents { get; set; } = true;
        /// <summary>The object under the console's pointer, while a click or hold is on it.</summary>
        public static GameObject pointerObject { get; set; }
        /// <summary>
        /// This stub checks only the static pointerObject set by the console and ignores pointerId;
        /// Unity raycasts through the current input module for the given pointer.
        /// </summary>
        public bool IsPointerOverGameObject() => !Object.IsNull(pointerObject);
        public bool IsPointerOverGameObject(int pointerId) => IsPointerOverGameObject();
        public void SetSelectedGameObject(GameObject selected) => SetSelectedGameObject(selected, null);
        public void SetSelectedGameObject(GameObject selected, BaseEventData data)
        {
            if (currentSelectedGameObject == selected) return;
            var old = currentSelectedGameObject;
            currentSelectedGameObject = selected;
            if (!Object.IsNull(old))
                foreach (var h in old.GetComponents<IDeselectHandler>()) h.OnDeselect(new BaseEventData(this));
            if (!Object.IsNull(selected))
                foreach (var h in selected.GetComponents<ISelectHandler>()) h.OnSelect(new BaseEventData(this));
        }
        /// <summary>
        /// No raycast is done: the list gets pointerObject alone, or nothing, and the pointer data
        /// is ignored; Unity asks every active raycaster and sorts the hits.
        /// </summary>
        public void RaycastAll(PointerEventData data, List<RaycastResult> results) { if (!Object.IsNull(pointerObject)) results.Add(new RaycastResult { gameObject = pointerObject }); }
    }

    public struct RaycastResult { public GameObject gameObject; }

    public class EventTrigger : MonoBehaviour
    {
        [Serializable] public class TriggerEvent : UnityEvent<BaseEventData> { }
        public class Entry { public EventTriggerType eventID; public TriggerEvent callback = new TriggerEvent(); }
        public List<Entry> triggers = new List<Entry>();
    }
    public enum EventTriggerType { PointerEnter, PointerExit, PointerDown, PointerUp, PointerClick }

    public static class ExecuteEvents
    {
        /// <summary>Sends the event to the handlers of the nearest object, from GO up its parents, that has any.</summary>
        public static GameObject ExecuteHierarchy<T>(GameObject go, BaseEventData data, Action<T, BaseEventData> handler) where T : IEventSystemHandler
        {
            for (var t = go?.transform; t != null; t = t.parent)
            {
                var hs = t.gameObject.GetComponents<T>().Where(h => !(h is Behaviour b) || b.isActiveAndEnabled).ToList();
                if (hs.Count == 0) continue;
                foreach (var h in hs)
                {
                    try { handler(h, data); } catch (Exception e) { Player.LogException(e); }
                }
                return t.gameObject;
            }
            return null;
        }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : UIBehaviour
    {
        public virtual Color color { get; set; } = Color.white;
        public bool raycastTarget { get; set; } = true;
        public virtual Material material { get; set; }
        public RectTransform rectTransform => (RectTransform)transform;
        public Canvas canvas => GetComponentInParent<Canvas>();
        public void SetAllDirty() { }
        public void SetVerticesDirty() { }
        /// <summary>
        /// This stub writes the alpha into color at once and ignores the duration; Unity fades the
        /// CanvasRenderer colour over the duration and leaves color unchanged.
        /// </summary>
        public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale) { var c = color; c.a = alpha; color = c; }
        /// <summary>
        /// Sets color at once and ignores duration and useAlpha; Unity tweens the CanvasRenderer
        /// colour instead.
        /// </summary>
        public void CrossFadeColor(Color target, float duration, bool ignoreTimeScale, bool useAlpha) { color = target; }
    }

    public class MaskableGraphic : Graphic
    {
        public bool maskable { get; set; } = true;
    }

    public class Image : MaskableGraphic
    {
        public enum Type { Simple, Sliced, Tiled, Filled }
        public enum FillMethod { Horizontal, Vertical, Radial90, Radial180, Radial360 }
        public enum OriginHorizontal { Left, Right }
        public enum Origin360 { Bottom, Right, Top, Left }
        public Sprite sprite { get; set; }
        /// <summary>
        /// In this stub overrideSprite is the same field as sprite; in Unity it is separate, wins
        /// over sprite while it is set, and setting it leaves sprite unchanged.
        /// </summary>
        public Sprite overrideSprite { get => sprite; set => sprite = value; }
        public Type type { get; set; }
        public FillMethod fillMethod { get; set; } = FillMethod.Radial360;
        public int fillOrigin { get; set; }
        public bool fillClockwise { get; set; } = true;
        public float fillAmount { get => m_Fill; set => m_Fill = Mathf.Clamp01(value); }
        float m_Fill = 1f;
        public bool preserveAspect { get; set; }
        public float pixelsPerUnitMultiplier { get; set; } = 1f;
        public void SetNativeSize() { }
    }

    public class RawImage : MaskableGraphic
    {
        public Texture texture { get; set; }
        public Rect uvRect { get; set; } = new Rect(0, 0, 1, 1);
    }

    public class Text : MaskableGraphic
    {
        public string text { get; set; } = "";
        public int fontSize { get; set; } = 14;
        public Font font { get; set; }
    }

    public class Outline : MonoBehaviour { public Color effectColor { get; set; } }
    public class Shadow : MonoBehaviour { public Color effectColor { get; set; } }
    public class Mask : MonoBehaviour { public bool showMaskGraphic { get; set; } }
    public class RectMask2D : MonoBehaviour { }
    public class LayoutElement : MonoBehaviour { public float preferredWidth { get; set; } public float preferredHeight { get; set; } public bool ignoreLayout { get; set; } }
    public class LayoutGroup : MonoBehaviour { public RectOffset padding { get; set; } = new RectOffset(); }
    public class HorizontalOrVerticalLayoutGroup : LayoutGroup { public float spacing { get; set; } }
    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup { }
    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup { }
    public class GridLayoutGroup : LayoutGroup { public Vector2 cellSize { get; set; } public Vector2 spacing { get; set; } }
    public class ContentSizeFitter : MonoBehaviour { }
    public class GraphicRaycaster : MonoBehaviour { }
    public class RectOffset { public int left, right, top, bottom; }

    public static class LayoutRebuilder
    {
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot) { }
        public static void MarkLayoutForRebuild(RectTransform rect) { }
    }

    public struct ColorBlock
    {
        public Color normalColor, highlightedColor, pressedColor, selectedColor, disabledColor;
        public float colorMultiplier, fadeDuration;
        public static ColorBlock defaultColorBlock => new ColorBlock { normalColor = Color.white, highlightedColor = Color.white, pressedColor = Color.white, selectedColor = Color.white, disabledColor = Color.gray, colorMultiplier = 1, fadeDuration = 0.1f };
    }
    public struct SpriteState { public Sprite highlightedSprite, pressedSprite, selectedSprite, disabledSprite; }
    public struct Navigation
    {
        public enum Mode { None = 0, Horizontal = 1, Vertical = 2, Automatic = 3, Explicit = 4 }
        public Mode mode;
        public static Navigation defaultNavigation => new Navigation { mode = Mode.Automatic };
    }

    public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler, ISelectHandler, IDeselectHandler
    {
        public enum Transition { None, ColorTint, SpriteSwap, Animation }
        bool m_Interactable = true;
        public bool interactable { get => m_Interactable; set => m_Interactable = value; }
        public Graphic targetGraphic { get; set; }
        public Image image { get => targetGraphic as Image ?? GetComponent<Image>(); set => targetGraphic = value; }
        public ColorBlock colors { get; set; } = ColorBlock.defaultColorBlock;
        public SpriteState spriteState { get; set; }
        public Transition transition { get; set; } = Transition.ColorTint;
        public Navigation navigation { get; set; } = Navigation.defaultNavigation;

        /// <summary>Interactable, and no parent CanvasGroup blocks interaction.</summary>
        public virtual bool IsInteractable()
        {
            if (!m_Interactable) return false;
            for (var t = transform; t != null; t = t.parent)
            {
                var g = t.GetComponent<CanvasGroup>();
                if (g != null && g.enabled)
                {
                    if (!g.interactable) return false;
                    if (g.ignoreParentGroups) break;
                }
            }
            return true;
        }
        public virtual void Select() { if (EventSystem.current != null) EventSystem.current.SetSelectedGameObject(gameObject); }
        public virtual void OnPointerDown(PointerEventData eventData) { if (IsInteractable()) Select(); }
        public virtual void OnPointerUp(PointerEventData eventData) { }
        public virtual void OnPointerEnter(PointerEventData eventData) { }
        public virtual void OnPointerExit(PointerEventData eventData) { }
        public virtual void OnSelect(BaseEventData eventData) { }
        public virtual void OnDeselect(BaseEventData eventData) { }
    }

    public class Button : Selectable, IPointerClickHandler, ISubmitHandler
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left || !IsActive() || !IsInteractable()) return;
            onClick.Invoke();
        }
        public virtual void OnSubmit(BaseEventData eventData) { if (IsActive() && IsInteractable()) onClick.Invoke(); }
    }

    public class Toggle : Selectable, IPointerClickHandler, ISubmitHandler
    {
        [Serializable] public class ToggleEvent : UnityEvent<bool> { }
        public enum ToggleTransition { None, Fade }
        bool m_IsOn;
        ToggleGroup m_Group;
        public ToggleEvent onValueChanged { get; set; } = new ToggleEvent();
        public Graphic graphic { get; set; }
        public ToggleTransition toggleTransition { get; set; } = ToggleTransition.Fade;

        public ToggleGroup group
        {
            get => m_Group;
            set { m_Group?.m_Toggles.Remove(this); m_Group = value; m_Group?.m_Toggles.Add(this); if (m_IsOn) m_Group?.NotifyToggleOn(this); }
        }

        public bool isOn { get => m_IsOn; set => Set(value, true); }
        public void SetIsOnWithoutNotify(bool value) => Set(value, false);

        void Set(bool value, bool notify)
        {
            if (m_IsOn == value) return;
            if (!value && m_Group != null && !m_Group.allowSwitchOff && m_Group.m_Toggles.Count(t => t.m_IsOn) <= 1 && isActiveAndEnabled) return;
            m_IsOn = value;
            if (graphic != null) graphic.enabled = value;
            if (value) m_Group?.NotifyToggleOn(this, notify);
            if (notify) onValueChanged.Invoke(m_IsOn);
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left || !IsActive() || !IsInteractable()) return;
            isOn = !isOn;
        }
        public virtual void OnSubmit(BaseEventData eventData) { if (IsActive() && IsInteractable()) isOn = !isOn; }
    }

    public class ToggleGroup : UIBehaviour
    {
        internal readonly List<Toggle> m_Toggles = new List<Toggle>();
        public bool allowSwitchOff { get; set; }
        internal void NotifyToggleOn(Toggle toggle, bool notify = true)
        {
            foreach (var t in m_Toggles.ToList())
                if (t != toggle) { if (notify) t.isOn = false; else t.SetIsOnWithoutNotify(false); }
        }
        public bool AnyTogglesOn() => m_Toggles.Any(t => t.isOn);
        public IEnumerable<Toggle> ActiveToggles() => m_Toggles.Where(t => t.isOn);
        public void SetAllTogglesOff() { foreach (var t in m_Toggles.ToList()) t.isOn = false; }
        public void RegisterToggle(Toggle t) { if (!m_Toggles.Contains(t)) m_Toggles.Add(t); }
    }

    public class Slider : Selectable
    {
        [Serializable] public class SliderEvent : UnityEvent<float> { }
        float m_Value;
        public float minValue { get; set; }
        public float maxValue { get; set; } = 1f;
        public bool wholeNumbers { get; set; }
        public SliderEvent onValueChanged { get; set; } = new SliderEvent();
        public float value
        {
            get => m_Value;
            set { var v = Mathf.Clamp(wholeNumbers ? Mathf.Round(value) : value, minValue, maxValue); if (v == m_Value) return; m_Value = v; onValueChanged.Invoke(v); }
        }
        public float normalizedValue { get => maxValue == minValue ? 0 : (value - minValue) / (maxValue - minValue); set => this.value = minValue + value * (maxValue - minValue); }
        /// <summary>
        /// Unlike Unity, this stub does not round to whole numbers here when wholeNumbers is set;
        /// it only clamps.
        /// </summary>
        public void SetValueWithoutNotify(float v) { m_Value = Mathf.Clamp(v, minValue, maxValue); }
    }

    public class Scrollbar : Selectable
    {
        public float value { get; set; }
        public float size { get; set; }
    }

    public class ScrollRect : UIBehaviour
    {
        public enum MovementType { Unrestricted, Elastic, Clamped }
        [Serializable] public class ScrollRectEvent : UnityEvent<Vector2> { }
        public RectTransform content { get; set; }
        public RectTransform viewport { get; set; }
        public bool horizontal { get; set; } = true;
        public bool vertical { get; set; } = true;
        public MovementType movementType { get; set; } = MovementType.Elastic;
        public bool inertia { get; set; } = true;
        public float scrollSensitivity { get; set; } = 1f;
        public Vector2 velocity { get; set; }
        /// <summary>
        /// These positions are stored values only; Unity works them out from the content and
        /// viewport bounds and moves the content when they are set.
        /// </summary>
        public float verticalNormalizedPosition { get; set; } = 1f;
        public float horizontalNormalizedPosition { get; set; }
        public Vector2 normalizedPosition { get => new Vector2(horizontalNormalizedPosition, verticalNormalizedPosition); set { horizontalNormalizedPosition = value.x; verticalNormalizedPosition = value.y; } }
        public Scrollbar verticalScrollbar { get; set; }
        public ScrollRectEvent onValueChanged { get; set; } = new ScrollRectEvent();
        public void StopMovement() { velocity = Vector2.zero; }
    }

    public class CanvasScaler : UIBehaviour
    {
        public enum ScaleMode { ConstantPixelSize, ScaleWithScreenSize, ConstantPhysicalSize }
        public enum ScreenMatchMode { MatchWidthOrHeight, Expand, Shrink }
        public ScaleMode uiScaleMode { get; set; }
        public Vector2 referenceResolution { get; set; } = new Vector2(800, 600);
        public ScreenMatchMode screenMatchMode { get; set; }
        public float matchWidthOrHeight { get; set; }
        public float scaleFactor { get; set; } = 1f;
    }

    public class InputField : Selectable
    {
        [Serializable] public class SubmitEvent : UnityEvent<string> { }
        [Serializable] public class OnChangeEvent : UnityEvent<string> { }
        string m_Text = "";
        /// <summary>
        /// This stub raises onValueChanged on every assignment, even with the same text; Unity
        /// returns early when the text is unchanged.
        /// </summary>
        public string text { get => m_Text; set { m_Text = value ?? ""; onValueChanged.Invoke(m_Text); } }
        public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();
        public SubmitEvent onEndEdit { get; set; } = new SubmitEvent();
    }
}
