using UnityEngine;

/// <summary>
/// This is a very simple example on how to change labels on the fly using the Localization class.
/// </summary>

[AddComponentMenu("NGUI/Interaction/Language Selection")]
[RequireComponent(typeof(UIPopupList))]
public class LanguageSelection : MonoBehaviour
{
	UIPopupList mList;

	void Start ()
	{
		mList = GetComponent<UIPopupList>();

		// With no known languages, the popup keeps its existing items.
		if (Localization.knownLanguages != null)
		{
			mList.items.Clear();
			for (int i = 0, imax = Localization.knownLanguages.Length; i < imax; ++i) mList.items.Add(Localization.knownLanguages[i]);
			mList.value = Localization.language;
		}

		// Subscribe to the OnChange notification so we can respond to user's selection
		EventDelegate.Add(mList.onChange, OnChange);
	}

	void OnChange ()
	{
		// UIPopupList.current is the list raising this change.
		Localization.language = UIPopupList.current.value;
	}
}
