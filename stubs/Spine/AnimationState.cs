// Stand-in for spine-csharp 3.x AnimationState, Skeleton and TrackEntry: queues animations per track, each entry
// lasts a fixed second, raises Complete when a non-looping entry ends. No skeleton data, nothing is drawn.
using System.Collections.Generic;

namespace Spine
{
    public class TrackEntry
    {
        public string Animation;
        public bool Loop;
        public float Time;
    }

    public class Skeleton
    {
        public bool FlipX;
    }

    public class AnimationState
    {
        /// <summary>
        /// In this stub every entry ends after one second, whatever the animation is; Spine uses
        /// the animation's own duration.
        /// </summary>
        const float EntryDuration = 1f;
        public delegate void CompleteDelegate(AnimationState state, int trackIndex, int loopCount);
        public event CompleteDelegate Complete;
        readonly SortedDictionary<int, List<TrackEntry>> tracks = new SortedDictionary<int, List<TrackEntry>>();

        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            ClearTrack(trackIndex);
            return AddAnimation(trackIndex, animationName, loop, 0);
        }

        public TrackEntry AddAnimation(int trackIndex, string animationName, bool loop, float delay)
        {
            TrackEntry entry = new TrackEntry { Animation = animationName, Loop = loop, Time = -delay };
            if (!tracks.TryGetValue(trackIndex, out List<TrackEntry> queue))
                tracks[trackIndex] = queue = new List<TrackEntry>();
            queue.Add(entry);
            return entry;
        }

        public void ClearTrack(int trackIndex)
        {
            tracks.Remove(trackIndex);
        }

        public TrackEntry GetCurrent(int trackIndex)
        {
            return tracks.TryGetValue(trackIndex, out List<TrackEntry> queue) && queue.Count > 0 ? queue[0] : null;
        }

        public void Update(float delta)
        {
            foreach (int trackIndex in new List<int>(tracks.Keys))
            {
                TrackEntry entry = GetCurrent(trackIndex);
                if (entry == null)
                    continue;
                entry.Time += delta;
                // Here a looping entry never completes or leaves its queue, while Spine raises
                // Complete at the end of each loop.
                if (entry.Loop || entry.Time < EntryDuration)
                    continue;
                tracks[trackIndex].Remove(entry);
                if (Complete != null)
                    Complete(this, trackIndex, 1);
            }
        }
    }
}
