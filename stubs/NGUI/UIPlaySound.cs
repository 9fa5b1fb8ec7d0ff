// Stand-in for NGUI (third-party Unity UI asset): UIPlaySound, plays its clip on click (or when told) through an AudioSource.
using UnityEngine;

public class UIPlaySound : MonoBehaviour
{
    public enum Trigger
    {
        OnClick,
        Custom,
    }

    public AudioClip audioClip;
    public Trigger trigger = Trigger.OnClick;

    void OnClick()
    {
        UIButton button = GetComponent<UIButton>();
        if (trigger == Trigger.OnClick && enabled && (button == null || button.isEnabled))
            Play();
    }

    public void Play()
    {
        if (audioClip == null)
            return;
        AudioSource source = GetComponent<AudioSource>();
        if (source == null)
            source = gameObject.AddComponent<AudioSource>();
        source.PlayOneShot(audioClip);
    }
}
