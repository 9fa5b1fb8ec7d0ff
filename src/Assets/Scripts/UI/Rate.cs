/*
 * Drives the rate prompt. Start wires the rate button to initialize the platform, store Rate as 1,
 * run the platform's Rate action if one is set, and hide the panel. Close only stores Rate and
 * hides the panel, and Start then deactivates this object.
 */
using UnityEngine;
using System.Collections;

public class Rate : MonoBehaviour {
	
	public UIButton Button;
	public UIButton Close;
	public GameObject Panel;
	void Awake(){
		Pref.SetInt("Rate", 1);
		Debug.Log("dev--Rate--联系我们--Awake"+Pref.GetInt("Rate",0));
		if(Pref.GetInt("Rate",0)!=0){
			gameObject.SetActiveRecursively(false);
			return;
		}
	}
	
	IEnumerator Start () {
		Button.onClick.Add( new EventDelegate(()=>
		                                     {
			Debug.Log("dev--点击联系我们");
			Platform.Init();
			Pref.SetInt("Rate",1);
			if(Platform.Rate != null)
				Platform.Rate();
			Panel.SetActiveRecursively(false);
		}));
		Close.onClick.Add( new EventDelegate(()=>
		                                     {
			Debug.Log("dev--点击联系我们关闭按钮");
			Panel.SetActiveRecursively(false);
			Pref.SetInt("Rate",1);
		}));
		gameObject.SetActiveRecursively(false);
		yield return null;
	}
}
