// RunButton
using UnityEngine;
using Libs.Unity.Attributes;
using Libs;

public class RunButton : YcBehaviour
{
    private UIButton button;
	[MonoBean]
	private Player player;

    public void Start()
    {
        this.button = GetComponent<UIButton>();
        this.button.onClick.Add(new EventDelegate(OnClickEvent));
    }

    /// <summary>
    /// Toggles between Run and Walk. The target state is chosen from the current state at click
    /// time, and only the assignment is passed to Invoke.
    /// </summary>
    public void OnClickEvent() {
		bool running = !(player.gameObject.GetComponent<PlayerController>().State == PlayerController.MoveState.Run);
		Invoke(delegate {
			player.gameObject.GetComponent<PlayerController>().State = running ? PlayerController.MoveState.Run : PlayerController.MoveState.Walk;
		});
    }
}
