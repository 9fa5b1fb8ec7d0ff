/*
 * Passes each animation command on to every Animation component found under this object at Awake.
 */
using UnityEngine;

public class AnimationController : MonoBehaviour
{
	public Animation[] animations;

	void Awake()
	{
		animations = GetComponentsInChildren<Animation>();
	}

	public void SetWrapMode(WrapMode wrapMode)
	{
		foreach (var animation in animations)
		{
			animation.wrapMode = wrapMode;
		}
	}

	public void CrossFade(string name)
	{
		foreach (var animation in animations)
		{
			animation.CrossFade(name);
		}
	}
	public void Play(string name, PlayMode playMode)
	{
		foreach (var animation in animations)
		{
			animation.Play(name,playMode);
		}
	}

	public bool IsPlaying(string name)
	{
		for (int i = 0; i < animations.Length; i++)
		{
			if(animations[i].IsPlaying(name))
			return true;
		}
		return false;
	}
	/// <summary>
	/// True if any listed clip is playing on any of the gathered Animation components.
	/// </summary>
	public bool IsPlaying(AnimationClip[] clips)
	{
		foreach (var animClip in clips)
		{
			if (IsPlaying(animClip.name))
				return true;
		}
		return false;
	}
	public void Stop(string name)
	{
		foreach (var animation in animations)
		{
			animation.Stop(name);
		}
	}
}
