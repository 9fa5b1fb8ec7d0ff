/*
 * Toggles the player between flying and normal movement.
 */
using UnityEngine;
using Libs.Unity.Attributes;

public class FlyButton : Libs.YcBehaviour
{
	UIButton button;
	[MonoBean]
	Player player;

	public void Start ()
	{
		button = GetComponent<UIButton> ();
		button.onClick.Add (new EventDelegate (OnClickEvent));
	}

	public void OnClickEvent ()
	{
		// True means the player is not flying now, so this click starts flight.
		var fly = player.gameObject.GetComponent<PlayerController> ().State != PlayerController.MoveState.Fly;

		// The state change is deferred through Invoke, while Fly below runs immediately.
		Invoke (() =>
		{
			player.gameObject.GetComponent<PlayerController> ().State = fly ? PlayerController.MoveState.Fly : PlayerController.MoveState.Normal;
		});
		if (fly) {
			player.gameObject.GetComponent<PlayerController> ().Fly ();
		}
	}
}
