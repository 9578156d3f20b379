// Stand-in for DOTween (DG.Tweening): tweens run over their duration in the player's frame loop, with
// eases, delays, loops, sequences, DelayedCall, Kill and OnComplete.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    /// <summary>
    /// Stands in for DOTween: every tween is registered in one list, and a single frame hook calls
    /// Step with scaled or unscaled delta time. Goto handles the delay, counts loops and calls
    /// Apply with an eased 0–1 value. Apply hands that value to lambdas that lerp from the value
    /// read at start. A sequence passes its own time to each child's Goto.
    /// </summary>
    public enum Ease { Unset, Linear, InSine, OutSine, InOutSine, InQuad, OutQuad, InOutQuad, InCubic, OutCubic, InOutCubic, InQuart, OutQuart, InOutQuart, InQuint, OutQuint, InOutQuint, InExpo, OutExpo, InOutExpo, InCirc, OutCirc, InOutCirc, InElastic, OutElastic, InOutElastic, InBack, OutBack, InOutBack, InBounce, OutBounce, InOutBounce, Flash, InFlash, OutFlash, InOutFlash }
    public enum LoopType { Restart, Yoyo, Incremental }
    public enum UpdateType { Normal, Late, Fixed, Manual }
    public enum RotateMode { Fast, FastBeyond360, WorldAxisAdd, LocalAxisAdd }

    public delegate void TweenCallback();
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T value);

    public abstract class Tween
    {
        internal object m_Target;
        internal float m_Duration, m_Delay;
        internal int m_Loops = 1, m_CompletedLoops;
        internal LoopType m_LoopType;
        internal Ease m_Ease = Ease.OutQuad;
        internal bool m_Active = true, m_Playing = true, m_Started, m_IgnoreTimeScale, m_InSequence;
        internal TweenCallback m_OnComplete, m_OnKill, m_OnStart, m_OnUpdate, m_OnStepComplete;
        public object id { get; set; }
        public float timeScale { get; set; } = 1f;

        internal abstract void Begin();
        internal abstract void Apply(float t, bool forward);

        public bool IsActive() => m_Active;
        public bool IsPlaying() => m_Active && m_Playing;
        public bool IsComplete() => !m_Active && m_CompletedLoops >= m_Loops && m_Loops > 0;
        /// <summary>
        /// Ignores includeLoops and gives one loop's length; DOTween multiplies by the loop count
        /// when it is true.
        /// </summary>
        public float Duration(bool includeLoops = true) => m_Duration;
        public float Elapsed(bool includeLoops = true) => m_Position;

        public void Kill(bool complete = false)
        {
            if (!m_Active) return;
            if (complete)
            {
                if (!m_Started) { m_Started = true; Begin(); }
                Apply(1f, m_LoopType != LoopType.Yoyo || m_CompletedLoops % 2 == 0);
                m_Active = false;
                Invoke(m_OnComplete);
            }
            m_Active = false;
            Invoke(m_OnKill);
        }
        public void Pause() { m_Playing = false; }
        public void Play() { m_Playing = true; }
        public void PlayForward() { m_Playing = true; }
        public void Restart() { m_Position = 0; m_CompletedLoops = 0; m_Started = false; m_Playing = true; if (!m_Active) { m_Active = true; DOTween.Add(this); } }
        public void Complete() => Kill(true);
        public void Rewind() { if (m_Started) Apply(0f, true); m_Position = 0; m_Playing = false; }

        internal static void Invoke(TweenCallback cb)
        {
            if (cb == null) return;
            try { cb(); } catch (Exception e) { Player.LogException(e); }
        }

        internal float m_Position;

        /// <summary>Advances by dt seconds; false once the tween has ended.</summary>
        internal bool Step(float dt) => !m_Active ? false : !m_Playing ? true : Goto(m_Position + dt * timeScale);

        /// <summary>Moves to a time since the tween began, delay included; false once it has ended.</summary>
        internal bool Goto(float pos)
        {
            if (!m_Active) return false;
            m_Position = pos;
            if (pos < m_Delay) return true;
            if (!m_Started) { m_Started = true; Begin(); Invoke(m_OnStart); }
            float local = pos - m_Delay;
            int loop = m_Duration <= 0 ? int.MaxValue : (int)(local / m_Duration);
            while (m_CompletedLoops < loop && (m_Loops < 0 || m_CompletedLoops < m_Loops))
            {
                Apply(1f, m_LoopType != LoopType.Yoyo || m_CompletedLoops % 2 == 0);
                Invoke(m_OnUpdate);
                m_CompletedLoops++;
                Invoke(m_OnStepComplete);
                if (m_Loops >= 0 && m_CompletedLoops >= m_Loops) break;
                // Incremental loops restart here like Restart; DOTween carries the change forward
                // on each loop.
                if (m_LoopType != LoopType.Yoyo) Restarted();
                if (m_Duration <= 0) return true;
            }
            if (m_Loops >= 0 && m_CompletedLoops >= m_Loops)
            {
                m_Active = false;
                Invoke(m_OnComplete);
                Invoke(m_OnKill);
                return false;
            }
            Apply(Evaluate((local - loop * m_Duration) / m_Duration), m_LoopType != LoopType.Yoyo || loop % 2 == 0);
            Invoke(m_OnUpdate);
            return true;
        }

        internal virtual void Restarted() { }

        internal float Evaluate(float t)
        {
            switch (m_Ease)
            {
                case Ease.Linear: return t;
                case Ease.InSine: return 1 - (float)Math.Cos(t * Math.PI / 2);
                case Ease.OutSine: return (float)Math.Sin(t * Math.PI / 2);
                case Ease.InOutSine: return -(float)(Math.Cos(Math.PI * t) - 1) / 2;
                case Ease.InQuad: return t * t;
                case Ease.OutQuad: case Ease.Unset: return 1 - (1 - t) * (1 - t);
                case Ease.InOutQuad: return t < 0.5f ? 2 * t * t : 1 - (float)Math.Pow(-2 * t + 2, 2) / 2;
                case Ease.InCubic: return t * t * t;
                case Ease.OutCubic: return 1 - (float)Math.Pow(1 - t, 3);
                case Ease.InOutCubic: return t < 0.5f ? 4 * t * t * t : 1 - (float)Math.Pow(-2 * t + 2, 3) / 2;
                case Ease.InQuart: return t * t * t * t;
                case Ease.OutQuart: return 1 - (float)Math.Pow(1 - t, 4);
                case Ease.InOutQuart: return t < 0.5f ? 8 * t * t * t * t : 1 - (float)Math.Pow(-2 * t + 2, 4) / 2;
                case Ease.InExpo: return t == 0 ? 0 : (float)Math.Pow(2, 10 * t - 10);
                case Ease.OutExpo: return t == 1 ? 1 : 1 - (float)Math.Pow(2, -10 * t);
                case Ease.InBack: return 2.70158f * t * t * t - 1.70158f * t * t;
                case Ease.OutBack: return 1 + 2.70158f * (float)Math.Pow(t - 1, 3) + 1.70158f * (float)Math.Pow(t - 1, 2);
                case Ease.OutBounce: return Bounce(t);
                case Ease.InBounce: return 1 - Bounce(1 - t);
                case Ease.OutElastic: return t == 0 || t == 1 ? t : (float)(Math.Pow(2, -10 * t) * Math.Sin((t * 10 - 0.75) * (2 * Math.PI / 3)) + 1);
                // Eases with no case here, such as the circ, flash, InOutExpo, InElastic,
                // InOutBack and InOutBounce eases, fall back to InOutQuad; DOTween computes each
                // one.
                default: return t < 0.5f ? 2 * t * t : 1 - (float)Math.Pow(-2 * t + 2, 2) / 2;
            }
        }

        static float Bounce(float t)
        {
            const float n = 7.5625f, d = 2.75f;
            if (t < 1 / d) return n * t * t;
            if (t < 2 / d) return n * (t -= 1.5f / d) * t + 0.75f;
            if (t < 2.5 / d) return n * (t -= 2.25f / d) * t + 0.9375f;
            return n * (t -= 2.625f / d) * t + 0.984375f;
        }
    }

    public class Tweener : Tween
    {
        internal Action m_Begin;
        internal Action<float, bool> m_Apply;
        internal Action m_Restarted;
        internal override void Begin() => m_Begin?.Invoke();
        internal override void Apply(float t, bool forward) => m_Apply(forward ? t : 1 - t, forward);
        internal override void Restarted() => m_Restarted?.Invoke();
    }

    public sealed class TweenerCore<T1, T2, TPlugOptions> : Tweener { }

    public sealed class Sequence : Tween
    {
        readonly List<(float at, Tween tween, TweenCallback callback)> m_Items = new List<(float, Tween, TweenCallback)>();
        float m_LastStart;
        float m_Applied = -1;

        public Sequence Append(Tween t) { Detach(t); m_LastStart = m_Duration; m_Items.Add((m_Duration, t, null)); m_Duration += Total(t); return this; }
        public Sequence Join(Tween t) { Detach(t); m_Items.Add((m_LastStart, t, null)); m_Duration = Math.Max(m_Duration, m_LastStart + Total(t)); return this; }
        public Sequence Insert(float at, Tween t) { Detach(t); m_Items.Add((at, t, null)); m_Duration = Math.Max(m_Duration, at + Total(t)); return this; }
        public Sequence AppendInterval(float interval) { m_LastStart = m_Duration; m_Duration += interval; return this; }
        public Sequence PrependInterval(float interval) { for (int i = 0; i < m_Items.Count; i++) m_Items[i] = (m_Items[i].at + interval, m_Items[i].tween, m_Items[i].callback); m_Duration += interval; return this; }
        public Sequence AppendCallback(TweenCallback cb) { m_Items.Add((m_Duration, null, cb)); return this; }
        public Sequence InsertCallback(float at, TweenCallback cb) { m_Items.Add((at, null, cb)); m_Duration = Math.Max(m_Duration, at); return this; }

        static float Total(Tween t) => t.m_Delay + t.m_Duration * Math.Max(1, t.m_Loops);
        static void Detach(Tween t) { t.m_InSequence = true; DOTween.Remove(t); }

        public Sequence() { m_Ease = Ease.Linear; }

        internal override void Begin() { m_Applied = -1; }
        internal override void Restarted()
        {
            m_Applied = -1;
            foreach (var item in m_Items)
                if (item.tween != null) { item.tween.m_Position = 0; item.tween.m_CompletedLoops = 0; item.tween.m_Active = true; }
        }
        internal override void Apply(float t, bool forward)
        {
            float now = t * m_Duration;
            foreach (var item in m_Items)
            {
                if (item.callback != null) { if (item.at <= now && item.at > m_Applied) Invoke(item.callback); }
                else if (now >= item.at && item.tween.m_Active) item.tween.Goto(now - item.at);
            }
            m_Applied = now;
        }
    }

    public static class DOTween
    {
        static readonly List<Tween> s_Tweens = new List<Tween>();
        static bool s_Hooked;

        internal static void Add(Tween t)
        {
            if (!s_Hooked) { s_Hooked = true; Player.AddFrameHook(Update); }
            s_Tweens.Add(t);
        }
        internal static void Remove(Tween t) => s_Tweens.Remove(t);

        static void Update()
        {
            foreach (var t in s_Tweens.ToList())
            {
                if (t.m_Target is UnityEngine.Object o && !o) { t.m_Active = false; s_Tweens.Remove(t); continue; }
                if (!t.Step(t.m_IgnoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime)) s_Tweens.Remove(t);
            }
        }

        public static Sequence Sequence() { var s = new Sequence(); Add(s); return s; }
        public static Sequence Sequence(object target) { var s = Sequence(); s.m_Target = target; return s; }

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            float start = 0;
            return Make(null, duration, () => start = getter(), (t, f) => setter(start + (endValue - start) * t));
        }
        public static Tweener To(DOGetter<int> getter, DOSetter<int> setter, int endValue, float duration)
        {
            int start = 0;
            return Make(null, duration, () => start = getter(), (t, f) => setter((int)Math.Round(start + (endValue - start) * t)));
        }
        public static Tweener To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration)
        {
            Vector3 start = default;
            return Make(null, duration, () => start = getter(), (t, f) => setter(Vector3.LerpUnclamped(start, endValue, t)));
        }
        public static Tweener To(DOGetter<Vector2> getter, DOSetter<Vector2> setter, Vector2 endValue, float duration)
        {
            Vector2 start = default;
            return Make(null, duration, () => start = getter(), (t, f) => setter(Vector3.LerpUnclamped(start, endValue, t)));
        }
        public static Tweener ToAlpha(DOGetter<Color> getter, DOSetter<Color> setter, float endValue, float duration)
        {
            Color start = default;
            return Make(null, duration, () => start = getter(), (t, f) => { var c = getter(); c.a = start.a + (endValue - start.a) * t; setter(c); });
        }

        internal static Tweener Make(object target, float duration, Action begin, Action<float, bool> apply)
        {
            var t = new Tweener { m_Target = target, m_Duration = duration, m_Begin = begin, m_Apply = apply };
            Add(t);
            return t;
        }

        public static int Kill(object targetOrId, bool complete = false)
        {
            int n = 0;
            foreach (var t in s_Tweens.ToList())
                if (Equals(t.m_Target, targetOrId) || Equals(t.id, targetOrId)) { t.Kill(complete); s_Tweens.Remove(t); n++; }
            return n;
        }
        public static int KillAll(bool complete = false) { int n = s_Tweens.Count; foreach (var t in s_Tweens.ToList()) t.Kill(complete); s_Tweens.Clear(); return n; }
        public static bool IsTweening(object targetOrId) => s_Tweens.Any(t => t.m_Active && (Equals(t.m_Target, targetOrId) || Equals(t.id, targetOrId)));
        /// <summary>
        /// Returns null here; DOTween returns an IDOTweenInit object that further settings can be
        /// chained on.
        /// </summary>
        public static IDOTweenInit Init(bool? recycleAllByDefault = null, bool? useSafeMode = null, LogBehaviour? logBehaviour = null) => null;
        public static void SetTweensCapacity(int tweeners, int sequences) { }
    }

    public interface IDOTweenInit { }
    public enum LogBehaviour { Default, Verbose, ErrorsOnly }

    public static class DOVirtual
    {
        public static Tween DelayedCall(float delay, TweenCallback callback, bool ignoreTimeScale = true)
        {
            var t = DOTween.Make(null, 0, null, (x, f) => { });
            t.m_Delay = delay;
            t.m_IgnoreTimeScale = ignoreTimeScale;
            t.m_OnComplete = callback;
            return t;
        }
        public static Tweener Float(float from, float to, float duration, Action<float> onUpdate) =>
            DOTween.Make(null, duration, null, (t, f) => onUpdate(from + (to - from) * t));
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.m_Ease = ease; return t; }
        /// <summary>
        /// The curve is ignored and InOutQuad is used; DOTween eases along the given curve.
        /// </summary>
        public static T SetEase<T>(this T t, AnimationCurve curve) where T : Tween { t.m_Ease = Ease.InOutQuad; return t; }
        public static T SetLoops<T>(this T t, int loops) where T : Tween { t.m_Loops = loops == 0 ? 1 : loops; return t; }
        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween { t.m_Loops = loops == 0 ? 1 : loops; t.m_LoopType = loopType; return t; }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.m_Delay = delay; return t; }
        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween { t.m_IgnoreTimeScale = isIndependentUpdate; return t; }
        /// <summary>
        /// The update type is ignored, and every tween steps in the same frame hook; DOTween steps
        /// them in the chosen update loop.
        /// </summary>
        public static T SetUpdate<T>(this T t, UpdateType updateType, bool isIndependentUpdate = false) where T : Tween { t.m_IgnoreTimeScale = isIndependentUpdate; return t; }
        public static T SetId<T>(this T t, object id) where T : Tween { t.id = id; return t; }
        public static T SetTarget<T>(this T t, object target) where T : Tween { t.m_Target = target; return t; }
        /// <summary>
        /// Does nothing here, so finished tweens are still dropped; DOTween keeps them alive when
        /// autoKill is false.
        /// </summary>
        public static T SetAutoKill<T>(this T t, bool autoKill = true) where T : Tween => t;
        /// <summary>
        /// Does nothing here; DOTween treats the end value as an offset from the start value.
        /// </summary>
        public static T SetRelative<T>(this T t, bool isRelative = true) where T : Tween => t;
        public static T SetLink<T>(this T t, GameObject go) where T : Tween { if (t.m_Target == null) t.m_Target = go; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.m_OnComplete = action; return t; }
        public static T OnKill<T>(this T t, TweenCallback action) where T : Tween { t.m_OnKill = action; return t; }
        public static T OnStart<T>(this T t, TweenCallback action) where T : Tween { t.m_OnStart = action; return t; }
        /// <summary>
        /// Replaces any OnStart callback and runs once, at start; DOTween keeps OnPlay separate and
        /// calls it whenever the tween plays.
        /// </summary>
        public static T OnPlay<T>(this T t, TweenCallback action) where T : Tween { t.m_OnStart = action; return t; }
        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween { t.m_OnUpdate = action; return t; }
        public static T OnStepComplete<T>(this T t, TweenCallback action) where T : Tween { t.m_OnStepComplete = action; return t; }
        /// <summary>
        /// The target keeps its current value until the delay ends; DOTween sets it to the from
        /// value at once.
        /// </summary>
        public static T From<T>(this T t) where T : Tweener
        {
            var begin = t.m_Begin; var apply = t.m_Apply;
            t.m_Begin = begin; t.m_Apply = (x, f) => apply(1 - x, f);
            return t;
        }
        public static T Play<T>(this T t) where T : Tween { t.m_Playing = true; return t; }
        public static T Pause<T>(this T t) where T : Tween { t.m_Playing = false; return t; }
    }

    public static class ShortcutExtensions
    {
        static Tweener V3(object target, float d, Func<Vector3> get, Action<Vector3> set, Vector3 end)
        {
            Vector3 start = default;
            var t = DOTween.Make(target, d, () => start = get(), (x, f) => set(Vector3.LerpUnclamped(start, end, x)));
            t.m_Restarted = () => set(start);
            return t;
        }
        static Tweener Alpha(object target, float d, Func<float> get, Action<float> set, float end)
        {
            float start = 0;
            return DOTween.Make(target, d, () => start = get(), (x, f) => set(start + (end - start) * x));
        }
        static Tweener Col(object target, float d, Func<Color> get, Action<Color> set, Color end)
        {
            Color start = default;
            return DOTween.Make(target, d, () => start = get(), (x, f) => set(Color.Lerp(start, end, x)));
        }

        public static Tweener DOScale(this Transform t, Vector3 end, float d) => V3(t, d, () => t.localScale, v => t.localScale = v, end);
        public static Tweener DOScale(this Transform t, float end, float d) => t.DOScale(new Vector3(end, end, end), d);
        public static Tweener DOScaleX(this Transform t, float end, float d) => t.DOScale(new Vector3(end, t.localScale.y, t.localScale.z), d);
        public static Tweener DOScaleY(this Transform t, float end, float d) => t.DOScale(new Vector3(t.localScale.x, end, t.localScale.z), d);
        /// <summary>
        /// The snapping argument is ignored here and in the other shortcuts; DOTween rounds the
        /// values to integers.
        /// </summary>
        public static Tweener DOMove(this Transform t, Vector3 end, float d, bool snapping = false) => V3(t, d, () => t.position, v => t.position = v, end);
        public static Tweener DOMoveX(this Transform t, float end, float d, bool snapping = false) => t.DOMove(new Vector3(end, t.position.y, t.position.z), d);
        public static Tweener DOMoveY(this Transform t, float end, float d, bool snapping = false) => t.DOMove(new Vector3(t.position.x, end, t.position.z), d);
        public static Tweener DOLocalMove(this Transform t, Vector3 end, float d, bool snapping = false) => V3(t, d, () => t.localPosition, v => t.localPosition = v, end);
        public static Tweener DOLocalMoveX(this Transform t, float end, float d, bool snapping = false) => t.DOLocalMove(new Vector3(end, t.localPosition.y, t.localPosition.z), d);
        public static Tweener DOLocalMoveY(this Transform t, float end, float d, bool snapping = false) => t.DOLocalMove(new Vector3(t.localPosition.x, end, t.localPosition.z), d);
        public static Tweener DORotate(this Transform t, Vector3 end, float d, RotateMode mode = RotateMode.Fast)
        {
            Vector3 start = default;
            return DOTween.Make(t, d, () => start = t.eulerAngles, (x, f) => t.eulerAngles = mode == RotateMode.Fast ? LerpAngles(start, end, x) : Vector3.LerpUnclamped(start, mode == RotateMode.FastBeyond360 ? end : start + end, x));
        }
        public static Tweener DOLocalRotate(this Transform t, Vector3 end, float d, RotateMode mode = RotateMode.Fast)
        {
            Vector3 start = default;
            return DOTween.Make(t, d, () => start = t.localEulerAngles, (x, f) => t.localEulerAngles = mode == RotateMode.Fast ? LerpAngles(start, end, x) : Vector3.LerpUnclamped(start, mode == RotateMode.FastBeyond360 ? end : start + end, x));
        }
        static Vector3 LerpAngles(Vector3 a, Vector3 b, float x) => new Vector3(Mathf.LerpAngle(a.x, b.x, x), Mathf.LerpAngle(a.y, b.y, x), Mathf.LerpAngle(a.z, b.z, x));
        public static Tweener DOPunchScale(this Transform t, Vector3 punch, float d, int vibrato = 10, float elasticity = 1f)
        {
            Vector3 start = default;
            // Vibrato and elasticity are ignored, giving one half-sine swell; DOTween oscillates
            // vibrato times.
            return DOTween.Make(t, d, () => start = t.localScale, (x, f) => t.localScale = start + punch * (float)Math.Sin(x * Math.PI) * (1 - x));
        }
        public static Tweener DOShakePosition(this Transform t, float d, float strength = 1, int vibrato = 10, float randomness = 90, bool snapping = false, bool fadeOut = true)
        {
            Vector3 start = default;
            // Moves only along local x with a fixed sine, ignoring vibrato, randomness and
            // fadeOut; DOTween shakes in random directions.
            return DOTween.Make(t, d, () => start = t.localPosition, (x, f) => t.localPosition = x >= 1 ? start : start + new Vector3((float)Math.Sin(x * 40) * strength * (1 - x), 0, 0));
        }
        public static Tweener DOAnchorPos(this RectTransform t, Vector2 end, float d, bool snapping = false)
        {
            Vector2 start = default;
            // Vector2.Lerp clamps, so overshooting eases such as OutBack stop at the end value;
            // DOTween overshoots. DOSizeDelta and DOColor clamp the same way.
            return DOTween.Make(t, d, () => start = t.anchoredPosition, (x, f) => t.anchoredPosition = Vector2.Lerp(start, end, x));
        }
        public static Tweener DOAnchorPosX(this RectTransform t, float end, float d, bool snapping = false) => t.DOAnchorPos(new Vector2(end, t.anchoredPosition.y), d);
        public static Tweener DOAnchorPosY(this RectTransform t, float end, float d, bool snapping = false) => t.DOAnchorPos(new Vector2(t.anchoredPosition.x, end), d);
        public static Tweener DOSizeDelta(this RectTransform t, Vector2 end, float d, bool snapping = false)
        {
            Vector2 start = default;
            return DOTween.Make(t, d, () => start = t.sizeDelta, (x, f) => t.sizeDelta = Vector2.Lerp(start, end, x));
        }
        public static Tweener DOFade(this Graphic g, float end, float d) => Alpha(g, d, () => g.color.a, a => { var c = g.color; c.a = a; g.color = c; }, end);
        public static Tweener DOFade(this CanvasGroup g, float end, float d) => Alpha(g, d, () => g.alpha, a => g.alpha = a, end);
        public static Tweener DOFade(this SpriteRenderer g, float end, float d) => Alpha(g, d, () => g.color.a, a => { var c = g.color; c.a = a; g.color = c; }, end);
        public static Tweener DOColor(this Graphic g, Color end, float d) => Col(g, d, () => g.color, c => g.color = c, end);
        public static Tweener DOFillAmount(this Image i, float end, float d) => Alpha(i, d, () => i.fillAmount, a => i.fillAmount = a, end);
        public static Tweener DOValue(this Slider s, float end, float d, bool snapping = false) => Alpha(s, d, () => s.value, a => s.value = a, end);

        /// <summary>
        /// Also kills tweens on the component's transform; DOTween kills only the tweens whose
        /// target is the component.
        /// </summary>
        public static int DOKill(this Component c, bool complete = false) => DOTween.Kill(c, complete) + (c is Transform ? 0 : DOTween.Kill(c.transform, complete));
        public static int DOKill(this Material m, bool complete = false) => DOTween.Kill(m, complete);
        /// <summary>
        /// DOPlay and DOPause do nothing here; DOTween plays or pauses every tween with this
        /// target.
        /// </summary>
        public static void DOPlay(this Component c) { }
        public static void DOPause(this Component c) { }
    }
}
