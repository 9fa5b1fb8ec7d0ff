/*
 * Tracks open panels on a shared static stack. Each PanelCloseRegister pushes its object when
 * enabled and removes it when disabled, and the PanelBack button hides the top panel.
 */
using UnityEngine;
using Libs;
using MyDebuger;
using System.Collections.Generic;
using System.Linq;

public class PanelCloseRegister : MonoBehaviour {
	
	void OnEnable(){
		PanelBack.Panels.Push( gameObject );
	}
	
	void OnDisable(){
		PanelBack.Clean(gameObject);
	}
}
public class PanelBack : MonoBehaviour {
	
	public static Stack<GameObject> Panels = new Stack<GameObject>();
	
	public static void Clean( GameObject obj ){
		// Where walks the stack from top to bottom, and Reverse restores bottom-to-top push order.
		// With A, B and C stacked (C on top), removing B leaves C on top of A.
		Panels = new Stack<GameObject>( Panels.Where( p => p != obj ).Reverse() );
	}
	
	public static void PopPanels(){
		if( Panels.Count == 0 )return;
		GameObject obj = Panels.Pop();
		Debuger.Log( string.Format( "Back {0}, PanelCount:{1}",obj.gameObject.name,Panels.Count ) );
		// Deactivating the popped object runs its OnDisable, whose Clean finds nothing left to
		// remove.
		obj.SetActiveRecursively(false);
	}
	
	void Start(){
		Panels.Clear();
		GetComponent<UIButton>().onClick.Add( new EventDelegate(PopPanels) );
	}
	
}
