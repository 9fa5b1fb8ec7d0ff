using UnityEngine;

/// <summary>
/// Attaching this script to a collider will allow you to change the active status of objects with a simple click.
/// </summary>

[AddComponentMenu("NGUI/Interaction/Button Activate")]
public class UIButtonActivate : MonoBehaviour
{
	public GameObject target;
    public bool state = true;

	void OnClick ()
	{
        // Sets the same state on every click, so it does not toggle by itself; a null target is
        // ignored.
        if (target != null) NGUITools.SetActive(target, state);
	}
}
