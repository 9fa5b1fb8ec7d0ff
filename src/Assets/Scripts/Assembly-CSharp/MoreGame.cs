/*
 * Initializes Platform and then deactivates its own object. The red mark shows until the first
 * click, which calls Platform.MoreGame when it is set and stores "MoreGameClicked" as 1, so later
 * starts keep the mark hidden.
 */
using UnityEngine;

[RequireComponent(typeof(UIButton))]
public class MoreGame : MonoBehaviour
{
	public GameObject Red;

	private void Start()
	{
		Debug.Log("lumo--SpriteName：" + base.transform.GetComponent<UISprite>().spriteName);
		Platform.Init();
		base.gameObject.SetActive(false);
		if (Red != null)
		{
			Red.SetActiveRecursively(Pref.GetInt("MoreGameClicked", 0) == 0);
		}
		base.GetComponent<UIButton>().onClick.Add(new EventDelegate(delegate
		{
			if (Platform.MoreGame != null)
			{
				Platform.MoreGame();
			}
			Pref.SetInt("MoreGameClicked", 1);
			MyDebuger.Debuger.Log("Hide");
			if (Red != null)
			{
				Red.SetActiveRecursively(false);
			}
		}));
	}
}
