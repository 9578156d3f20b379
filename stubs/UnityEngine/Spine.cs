// Stand-in for the Spine runtime (Spine, Spine.Unity): SkeletonGraphic with an AnimationState whose
// animations have a fixed stand-in duration. TrackTime advances each frame and Complete fires at the end.
// Nothing is drawn; the current animation's name is kept so it can be shown.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Spine
{
    public class Animation
    {
        public Animation(string name, float duration) { Name = name; Duration = duration; }
        public string Name { get; }
        public float Duration { get; set; }
    }

    public delegate void TrackEntryDelegate(TrackEntry trackEntry);

    public class TrackEntry
    {
        internal bool m_Completed;
        public Animation Animation { get; internal set; }
        public int TrackIndex { get; internal set; }
        public bool Loop { get; set; }
        public float TrackTime { get; set; }
        public float TimeScale { get; set; } = 1f;
        public float MixDuration { get; set; }
        public float Delay { get; set; }
        public float AnimationEnd => Animation.Duration;
        public bool IsComplete => TrackTime >= Animation.Duration;
        public TrackEntry Next { get; internal set; }
        public event TrackEntryDelegate Start, End, Complete, Interrupt, Dispose;
        internal void RaiseComplete() { Complete?.Invoke(this); }
        internal void RaiseStart() { Start?.Invoke(this); }
        internal void RaiseEnd() { End?.Invoke(this); Dispose?.Invoke(this); }
        public override string ToString() => Animation?.Name ?? "<none>";
    }

    public class AnimationState
    {
        /// <summary>The stand-in length of every animation, in seconds.</summary>
        public static float StandInDuration = 4f;
        readonly List<TrackEntry> m_Tracks = new List<TrackEntry>();
        public float TimeScale { get; set; } = 1f;
        public event TrackEntryDelegate Start, End, Complete;

        public TrackEntry GetCurrent(int track) => track < m_Tracks.Count ? m_Tracks[track] : null;
        public IEnumerable<TrackEntry> Tracks => m_Tracks;

        TrackEntry Make(int track, string name, bool loop, float duration)
        {
            return new TrackEntry { Animation = new Animation(name, duration), TrackIndex = track, Loop = loop };
        }

        void SetCurrent(int track, TrackEntry e)
        {
            while (m_Tracks.Count <= track) m_Tracks.Add(null);
            var old = m_Tracks[track];
            m_Tracks[track] = e;
            old?.RaiseEnd();
            if (old != null) End?.Invoke(old);
            if (e != null) { e.RaiseStart(); Start?.Invoke(e); }
        }

        public TrackEntry SetAnimation(int track, string name, bool loop)
        {
            // Any name is accepted and gets StandInDuration (4 s unless changed); Spine's
            // SetAnimation throws when the skeleton data has no animation of that name.
            var e = Make(track, name, loop, StandInDuration);
            SetCurrent(track, e);
            return e;
        }
        public TrackEntry SetAnimation(int track, Animation animation, bool loop) => SetAnimation(track, animation.Name, loop);

        public TrackEntry AddAnimation(int track, string name, bool loop, float delay)
        {
            var e = Make(track, name, loop, StandInDuration);
            e.Delay = delay;
            var cur = GetCurrent(track);
            if (cur == null) { SetCurrent(track, e); return e; }
            while (cur.Next != null) cur = cur.Next;
            cur.Next = e;
            return e;
        }

        public TrackEntry SetEmptyAnimation(int track, float mixDuration)
        {
            var e = Make(track, "<empty>", false, 0f);
            e.MixDuration = mixDuration;
            SetCurrent(track, e);
            return e;
        }
        public TrackEntry AddEmptyAnimation(int track, float mixDuration, float delay) => AddAnimation(track, "<empty>", false, delay);
        public void SetEmptyAnimations(float mixDuration) { for (int i = 0; i < m_Tracks.Count; i++) SetEmptyAnimation(i, mixDuration); }
        public void ClearTracks() { for (int i = 0; i < m_Tracks.Count; i++) { var old = m_Tracks[i]; m_Tracks[i] = null; old?.RaiseEnd(); } }
        public void ClearTrack(int track) { if (track < m_Tracks.Count) { var old = m_Tracks[track]; m_Tracks[track] = null; old?.RaiseEnd(); } }
        /// <summary>
        /// Nothing is posed; Spine applies the tracks' animations to the skeleton's bones and
        /// slots.
        /// </summary>
        public bool Apply(Skeleton skeleton) => true;

        public void Update(float delta)
        {
            for (int i = 0; i < m_Tracks.Count; i++)
            {
                var e = m_Tracks[i];
                if (e == null) continue;
                float before = e.TrackTime;
                e.TrackTime += delta * e.TimeScale * TimeScale;
                float d = e.Animation.Duration;
                if (d <= 0 && !e.m_Completed && e.Animation.Name == "<empty>") { e.m_Completed = true; }
                else if (d > 0 && (e.Loop ? Math.Floor(e.TrackTime / d) > Math.Floor(before / d) : before < d && e.TrackTime >= d))
                {
                    e.m_Completed = true;
                    e.RaiseComplete();
                    Complete?.Invoke(e);
                }
                if (m_Tracks[i] != e) continue;
                var next = e.Next;
                if (next != null && e.TrackTime >= (next.Delay > 0 ? next.Delay : d)) SetCurrent(i, next);
            }
        }
    }

    public class Bone { public string Name { get; set; } public float Rotation { get; set; } }
    public class Slot { public string Name { get; set; } }

    public class Skeleton
    {
        public enum Physics { None, Reset, Update, Pose }
        public float ScaleX { get; set; } = 1f;
        public float ScaleY { get; set; } = 1f;
        public float X { get; set; }
        public float Y { get; set; }
        public float A { get; set; } = 1f;
        public void SetToSetupPose() { }
        public void SetBonesToSetupPose() { }
        public void SetSlotsToSetupPose() { }
        public void UpdateWorldTransform() { }
        public void UpdateWorldTransform(Physics physics) { }
        public void SetSkin(string name) { }
        /// <summary>
        /// Every name yields a new bone or slot, never null, unlike Spine, which returns null for
        /// an unknown name.
        /// </summary>
        public Bone FindBone(string name) => new Bone { Name = name };
        public Slot FindSlot(string name) => new Slot { Name = name };
    }

    public class SkeletonData
    {
        /// <summary>
        /// Never null here; Spine returns null when no animation has that name.
        /// </summary>
        public Animation FindAnimation(string name) => new Animation(name, AnimationState.StandInDuration);
    }
}

namespace Spine.Unity
{
    public class SkeletonDataAsset : UnityEngine.Object
    {
        public Spine.SkeletonData GetSkeletonData(bool quiet) => new Spine.SkeletonData();
    }

    public class SkeletonGraphic : MaskableGraphic
    {
        public SkeletonDataAsset skeletonDataAsset { get; set; }
        public string startingAnimation { get; set; } = "";
        public bool startingLoop { get; set; }
        public float timeScale { get; set; } = 1f;
        public bool freeze { get; set; }
        public bool unscaledTime { get; set; }
        public Spine.AnimationState AnimationState { get; private set; } = new Spine.AnimationState();
        public Spine.Skeleton Skeleton { get; private set; } = new Spine.Skeleton();
        public Spine.SkeletonData SkeletonData => new Spine.SkeletonData();
        public bool IsValid => true;

        public void Initialize(bool overwrite)
        {
            if (overwrite) { AnimationState = new Spine.AnimationState(); Skeleton = new Spine.Skeleton(); }
            if (!string.IsNullOrEmpty(startingAnimation)) AnimationState.SetAnimation(0, startingAnimation, startingLoop);
        }

        public void Update(float deltaTime)
        {
            if (freeze) return;
            AnimationState.Update(deltaTime * timeScale);
        }

        void Update() => Update(unscaledTime ? Time.unscaledDeltaTime : Time.deltaTime);
        public void LateUpdate() { }
        public void MatchRectTransformWithBounds() { }
    }

    public class SkeletonAnimation : MonoBehaviour
    {
        public Spine.AnimationState AnimationState { get; } = new Spine.AnimationState();
        public Spine.Skeleton Skeleton { get; } = new Spine.Skeleton();
        public float timeScale { get; set; } = 1f;
        public void Update(float deltaTime) => AnimationState.Update(deltaTime * timeScale);
        void Update() => Update(Time.deltaTime);
    }
}
