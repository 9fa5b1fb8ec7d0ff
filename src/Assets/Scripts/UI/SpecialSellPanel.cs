/*
 * Runs the special sale offer panel. Start records the sale start time if absent, parses it, calls
 * Platform.Init, and sets the Chinese and price text. Update counts down the same
 * SpecialSell.Hours window and hides the panel when it ends, and BuySpecial requests purchase
 * index 6.
 */
using System;
using Libs;
using Libs.Unity.Attributes;
using Libs.Unity;
using UnityEngine;
using Voxel;
using Object = UnityEngine.Object;

public class SpecialSellPanel : YcBehaviour
{
	[MonoBean]
	private Player _player;
	[MonoBean]
	Backpack backpack;

	public UILabel TimeLeft;
	public UIButton Buy;
	public DateTime StartTime;

	public int Gem = 2000;
	
	void Start(){
		if(!Pref.HasKey("SpecialSellTime")){
			Pref.SetString("SpecialSellTime",DateTime.Now.ToString());
		}
		string time = Pref.GetString("SpecialSellTime");
		StartTime = DateTime.Parse(time);
		
		Platform.Init();

		OnChinesizationSpecialSell ();
	}

	public void BuySpecial(){
		// ShopPanel's handler sends index 6 to the Android listener's Buy7. The panel hides right
		// after the request.
		Platform.Buy(6);
		gameObject.SetActiveRecursively(false);
	}

	void Update(){
		DateTime end = StartTime.AddHours(SpecialSell.Hours);
		TimeSpan span = end-DateTime.Now;
		
		if(end < DateTime.Now){
			gameObject.SetActiveRecursively(false);
		}

		TimeLeft.text = string.Format("{0}时 {1}分 {2}秒",span.Days*24+span.Hours,span.Minutes,span.Seconds);
		}

	private void OnChinesizationSpecialSell(){
		transform.Find("Main/Buy/Label").GetComponent<UILabel>().text = "4.99";
		// These labels are found by child index under Main, so reordering Main's children changes
		// which labels get this text.
		transform.Find("Main").GetChild(1).GetComponent<UILabel>().text = "不只是9.99元";
		transform.Find("Main").GetChild(2).GetComponent<UILabel>().text = "此有限的优惠是一次购买!";
		transform.Find("Main/Center/Animal/Label").GetComponent<UILabel>().text = "鸭子x1马x1熊x1";
		transform.Find("Main/Center/GEM/Label").GetComponent<UILabel>().text = "[钻石] [sub]x 400[/sub]";
	}
}
