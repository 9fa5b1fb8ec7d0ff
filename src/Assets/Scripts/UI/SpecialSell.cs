/*
 * Shows a time-limited sale button. StartSpecialSell stores the first start time once. Each frame,
 * Update hides the button once a sold-out key exists or Hours have passed since that start, and
 * otherwise shows the remaining time.
 */
using System;
using Libs;
using Libs.Unity.Attributes;
using Libs.Unity;
using UnityEngine;
using Voxel;
using Object = UnityEngine.Object;

[RequireComponent(typeof(UIButton))]
public class SpecialSell : MonoBehaviour
{
	public UILabel TimeLeft;
	public GameObject Panel;
	public static int Hours = 72;
	public DateTime StartTime;

	public static void StartSpecialSell(){
		// The HasKey guard keeps the first start time, so later calls never extend the sale.
		if(!Pref.HasKey("SpecialSellTime")){
			// The time is stored with ToString and read back with DateTime.Parse, and both use the
			// device's current culture.
			Pref.SetString("SpecialSellTime",DateTime.Now.ToString());
		}
	}

	void Start(){
		Pref.SetInt("SpecialSellSoldOut",1);
		GetComponent<UIButton>().onClick.Add( new EventDelegate(OnClickSpecialSell) );
		StartSpecialSell();

		if(!Pref.HasKey("SpecialSellTime")){
			gameObject.SetActiveRecursively(false);
			return;
		}

		string time = Pref.GetString("SpecialSellTime");
		StartTime = DateTime.Parse(time);

		if(Pref.HasKey("SpecialSellSoldOut")){
			gameObject.SetActiveRecursively(false);
		}
	}

	void OnClickSpecialSell(){
		Panel.SetActiveRecursively(true);
	}

	void Update(){
		if(Pref.HasKey("SpecialSellSoldOut")){
			gameObject.SetActiveRecursively(false);
		}

		DateTime end = StartTime.AddHours(Hours);
		TimeSpan span = end-DateTime.Now;

		if(end < DateTime.Now){
			gameObject.SetActiveRecursively(false);
		}

		// Hours are summed across days, so 1 day 3 h 5 min 9 s shows as 27时 5分 9秒.
		TimeLeft.text = string.Format("{0}时 {1}分 {2}秒",span.Days*24+span.Hours,span.Minutes,span.Seconds);
		}
	}
