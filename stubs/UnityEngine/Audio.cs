// Stand-in for the Unity engine (UnityEngine): audio (AudioSource, AudioClip, AudioListener); calls are accepted
// and values kept, there is no sound device.
namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
    }

    public sealed class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
    }

    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }

        public void Play()
        {
        }

        public void PlayOneShot(AudioClip clip)
        {
        }
    }
}
