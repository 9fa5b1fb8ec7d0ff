/*
 * Sets the guide's QuickFinish.hideTip flag when clicked.
 */
using UnityEngine;

public class ClickBlack : MonoBehaviour
{
	public Guide guide;

	void OnClick()
	{
		guide.QuickFinish.hideTip = true;
	}
}
