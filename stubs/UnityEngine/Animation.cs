// Stand-in for the Unity engine (UnityEngine): legacy Animation; it remembers which clip plays and since when
// (nothing is animated): a clip that does not loop is over after its length (0 for a clip it was not given).
using System.Collections.Generic;

namespace UnityEngine
{
    public enum WrapMode
    {
        Once = 1,
        Loop = 2
    }

    public enum PlayMode
    {
        StopSameLayer = 0,
        StopAll = 4
    }

    public sealed class AnimationClip : Object
    {
        // Seconds (read-only in Unity, where the clip's keys decide it; here the host sets it).
        public float length { get; set; }
    }

    public sealed class Animation : Behaviour
    {
        private readonly Dictionary<string, AnimationClip> m_Clips = new Dictionary<string, AnimationClip>();
        private string m_Playing;
        private float m_End;

        public WrapMode wrapMode { get; set; }

        public void AddClip(AnimationClip clip, string newName)
        {
            m_Clips[newName] = clip;
        }

        public bool Play(string animation, PlayMode mode = PlayMode.StopSameLayer)
        {
            AnimationClip clip;
            m_Playing = animation;
            m_End = wrapMode == WrapMode.Loop ? float.PositiveInfinity : Time.time + (m_Clips.TryGetValue(animation, out clip) ? clip.length : 0f);
            return true;
        }

        public void CrossFade(string animation)
        {
            if (!IsPlaying(animation))
            {
                Play(animation);
            }
        }

        public void Stop(string name)
        {
            if (m_Playing == name)
            {
                m_Playing = null;
            }
        }

        public bool IsPlaying(string name)
        {
            return name != null && m_Playing == name && Time.time < m_End;
        }
    }
}
