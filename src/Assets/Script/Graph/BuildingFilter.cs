/*
 * Holds one filter name in a static field shared by every filter button. Setting Current raises
 * OnFilterChanged. Each button disables itself and shows its Mark when its FilterName is current.
 */
using UnityEngine;
using System;

public class BuildingFilter : MonoBehaviour
{
	static string current = "ALL";
	public static event Action<string> OnFilterChanged;

	public static string Current {
		get { return current; }
		set { 
			current = value;
			// Fires on every assignment, even with an unchanged value; the click handler avoids
			// that.
			if (OnFilterChanged != null) {
				OnFilterChanged (value);
			}
		}
	}

	public string FilterName;
	public UISprite Mark;

	UIButton button;

	void OnChanged (string str)
	{
		if (button) {
			button.isEnabled = str != FilterName;
		}
		if (Mark) {
			Mark.enabled = str == FilterName;
		}
	}

	void Start ()
	{
		button = GetComponent<UIButton> ();
		if (button) {
			OnFilterChanged += OnChanged;
			button.onClick.Add (new EventDelegate (() =>
			{
				if (FilterName != Current) {
					Current = FilterName;
				}
			}));
			// Initial draw, since the event fires only on later changes.
			OnChanged(current);
		}
	}

	void OnEnable ()
	{
		OnChanged (current);
	}
	void OnDestroy(){
		// The event is static, so destroyed buttons must unsubscribe.
		OnFilterChanged -= OnChanged;
	}

}
