/*
 * Works like BuildingFilter, starting from "BASE". It also reloads the BagGrid for the matching
 * filter, both when the filter changes and whenever a button is enabled.
 */
using UnityEngine;
using System;

public class ItemFilter : MonoBehaviour
{
	static string current = "BASE";
	public static event Action<string> OnFilterChanged;

	public static string Current {
		get { return current; }
		set { 
			current = value;
			MyDebuger.Debuger.Log (current);
			if (OnFilterChanged != null) {
				OnFilterChanged (value);
			}

		}
	}

	public BagGrid Grid;

	public string FilterName;
	public UISprite Mark;

	UIButton button;

	void OnChanged (string str)
	{
		if (button) {
			button.isEnabled = str != FilterName;
			if (str == FilterName) {
				// Only the button matching the new filter reloads the grid, so one change causes
				// one reload per matching button.
				Grid.UpdateList (str);
			}
		}
		if (Mark) {
			// The selected mark is opaque, and the others use 200/255, about 0.78 alpha.
			Mark.alpha = str == FilterName ? 1f : 200f / 255;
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
			OnChanged(current);
		}
	}

	void OnEnable ()
	{
		OnChanged (current);
	}
	void OnDestroy(){
		OnFilterChanged -= OnChanged;
	}

}
