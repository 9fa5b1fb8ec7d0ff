/*
 * Shows or hides target objects as the player's movement state changes. Each List entry subscribes
 * its own handler to the controller's state event.
 */
using UnityEngine;
using Libs;
using MyDebuger;

public class MoveStateShowHide : YcBehaviour {
	
	[System.Serializable]
	public class ShowParam{
		public PlayerController.MoveState Listener;
		public bool Show;
		public GameObject Target;
	}
	
	[Libs.Unity.Attributes.MonoBean]
	PlayerController _controller;
	public ShowParam[] List;

	void Start(){
		_controller.OnStateChanged += (state)=>{
			Debuger.Log(state);
		};
		
		// param is declared inside the loop, so each handler keeps its own entry. A matching state
		// sets Target active to Show, and any other state sets it to the opposite.
		for(int i=0;i<List.Length;i++){
			var param = List[i];
			_controller.OnStateChanged += (state)=>{
				if(state==param.Listener){
					param.Target.SetActiveRecursively(param.Show);
					Debuger.Log(param.Target);
				}else{
					param.Target.SetActiveRecursively(!param.Show);
				}
			};
		}
		// Disabling stops only this component's own updates; the handlers are held by the
		// controller's event and keep firing.
		enabled=false;
	}
}
