// Stand-in for Spine's runtime (Spine, Spine.Unity): a SkeletonGraphic that keeps the animation set on each track, no skeleton or drawing.
using System;
using System.Collections.Generic;

namespace Spine
{
    public class Animation
    {
        public Animation(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }

    public class TrackEntry
    {
        internal TrackEntry(int trackIndex, Animation animation, bool loop)
        {
            TrackIndex = trackIndex;
            Animation = animation;
            Loop = loop;
        }

        public int TrackIndex { get; }
        public Animation Animation { get; }
        public bool Loop { get; set; }
        public override string ToString() { return Animation.Name; }
    }

    public class AnimationState
    {
        private readonly Dictionary<int, TrackEntry> _tracks = new Dictionary<int, TrackEntry>();

        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            var entry = new TrackEntry(trackIndex, new Animation(animationName), loop);
            _tracks[trackIndex] = entry;
            return entry;
        }

        // The entry playing on the track, or null.
        public TrackEntry GetCurrent(int trackIndex)
        {
            return _tracks.TryGetValue(trackIndex, out var entry) ? entry : null;
        }
    }
}

namespace Spine.Unity
{
    public class SkeletonGraphic : UnityEngine.UI.MaskableGraphic
    {
        public string startingAnimation;
        public bool startingLoop;
        public float timeScale = 1f;
        [NonSerialized] private AnimationState _state;

        // Initializes on first use (not in Awake, so that fields set after AddComponent count).
        public AnimationState AnimationState
        {
            get
            {
                Initialize(false);
                return _state;
            }
        }

        // Sets up the animation state (again when overwrite) with startingAnimation on track 0.
        public void Initialize(bool overwrite)
        {
            if (_state != null && !overwrite) return;
            _state = new AnimationState();
            if (!string.IsNullOrEmpty(startingAnimation)) _state.SetAnimation(0, startingAnimation, startingLoop);
        }
    }
}
