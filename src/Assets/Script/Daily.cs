/*
 * Runs a seven-day login reward panel. Start loads saved state, advances the day counter, draws
 * the slots, and hides the panel when today's reward is already claimed or the platform is
 * offline. A reward counts as claimed when the calendar dates of LastLog and LastReward are equal.
 * Pressing OK grants the reward through GetTodayReward and then closes the panel. OnDisable also
 * calls GetReward, so a reward is granted even when the panel closes some other way. Save writes
 * nothing while offline.
 */
using UnityEngine;
using System;
using System.Collections;
using Libs.Unity.Attributes;

[RequireComponent (typeof (YcGroup))]
public class Daily : Libs.YcBehaviour , ISavable
{
	public static bool Showed;
	[MonoBean]
	Achievement achievement;
	[Serializable]
	public class DailyInfo
	{
		public string Target;
		public int Count;
		public UISprite Node;
		public UILabel Day;
		public UISprite Sprite;
		public UILabel CountLabel;
		public GameObject Get;
		public bool Special;
	}
	[Serializable]
	public class RewardPanel
	{
		public GameObject Panel;
		public UISprite Item;
		public UILabel Count;
	}

	public DailyInfo[] Infos;
	public DateTime LastLog;
	public DateTime LastReward;
	int Today;
	int TotalDay;
	[MonoBean]
	Player _player;
	public UIButton OK;
	public RewardPanel Reward;
	bool _first;

	void Start ()
	{
		Load ();
		UpdateLoginDay ();
		UpdateView ();
		// UpdateLoginDay only resets Today on first run when online, so this also forces day one
		// when offline.
		if (_first) {
			Today = 0;
		}
		OK.onClick.Add (new EventDelegate (GetTodayReward));
		MyDebuger.Debuger.Log (LastLog.Date);
		MyDebuger.Debuger.Log (LastReward.Date);

		OnChinesization ();

		Reward.Panel.transform.Find ("All/Title/Label").GetComponent<UILabel> ().text = "领取";


		// Deactivating here triggers OnDisable, whose GetReward returns early in both of these
		// cases.
		if (LastLog.Date == LastReward.Date||!Platform.Online) {
			MyDebuger.Debuger.Log ("Close");
			gameObject.SetActiveRecursively (false);
		} 
	}

	/// <summary>
	/// The names "coin" and "gem" change backpack counters directly. Any other name is parsed as an
	/// Item, and count is added to its current amount.
	/// </summary>
	void AddItem (string itemName, int count)
	{
		switch (itemName) {
		case "coin":
			_player.Backpack.Gold += count;
			break;
		case "gem":
			_player.Backpack.Gem += count;
			break;
		default:
			var item = Item.FromString (itemName);
			item.SetCount (_player, item.Count (_player) + count);
			break;
		}

	}

	/// <summary>
	/// LastReward is stamped before granting, so later calls on the same day find equal dates and
	/// return. Cases 0 to 5 grant the slot's own reward. Day 7 alternates on the parity of Daily7:
	/// for example 2 gives 100 gems and 3 gives 8000 coins. This method never changes that counter.
	/// </summary>
	void GetReward ()
	{
		if (LastReward.Date == LastLog.Date) {
			return;
		}
		if (!Platform.Online) {
			return;
		}
		Debug.Log ("获取每日奖励");
		GGManager.showAD (3);

		LastReward = Platform.Now ();
		// A Today outside 0 to 6 grants nothing but is still saved below.
		switch (Today) {
		case 0:
			AddItem (Infos [Today].Target, Infos [Today].Count);
			break;
		case 1:
			AddItem (Infos [Today].Target, Infos [Today].Count);
			break;
		case 2:
			AddItem (Infos [Today].Target, Infos [Today].Count);
			break;
		case 3:
			AddItem (Infos [Today].Target, Infos [Today].Count);
			break;
		case 4:
			AddItem (Infos [Today].Target, Infos [Today].Count);
			break;
		case 5:
			AddItem (Infos [Today].Target, Infos [Today].Count);
			break;
		case 6:
			if (Pref.GetInt ("Daily7", 0) % 2 == 0) {
				AddItem ("gem", 100);
				Save ();
			} else {
				AddItem ("coin", 8000);
				Save ();
			}
			return;
		}
		Save ();
	}

	void GetTodayReward ()
	{
		// Started first so the panel closes even when a guard below returns.
		StartCoroutine (ClosePanel ());

		if (LastReward.Date == LastLog.Date) {
			return;
		}
		if (!Platform.Online) {
			return;
		}
		GetReward ();

		Infos [Today].Get.SetActiveRecursively (true);
		if (Today == 6) {
			// Read before the increment at the end, so the popup matches the parity GetReward just
			// used.
			var day7Count = Pref.GetInt ("Daily7", 0);
			if (day7Count % 2 == 0) {
				Reward.Count.text = "x 100";
				Reward.Item.spriteName = "day7b";
				Reward.Item.atlas = Infos [1].Sprite.atlas;
				Reward.Panel.SetActiveRecursively (true);
				Save ();
			} else {
				Reward.Count.text = "x 8000";
				Reward.Item.spriteName = "day7a";
				Reward.Item.atlas = Infos [1].Sprite.atlas;
				Reward.Panel.SetActiveRecursively (true);
				Save ();
			}
			Pref.SetInt ("Daily7", day7Count + 1);

		} else {

			Reward.Count.text = "x " + Infos [Today].Count;
			Reward.Item.spriteName = Infos [Today].Sprite.spriteName;
			Reward.Item.atlas = Infos [Today].Sprite.atlas;
			Reward.Panel.SetActiveRecursively (true);
		}
		Save ();
	}

	/// <summary>
	/// Waits one frame so a popup activated in the same click counts as active. It then holds 2
	/// more seconds if the popup is shown, plus 0.3 seconds in every case.
	/// </summary>
	IEnumerator ClosePanel ()
	{
		yield return new WaitForEndOfFrame ();

		if (Reward.Panel.active) {
			yield return new WaitForSeconds (2);
		}

		yield return new WaitForSeconds (0.3f);
		gameObject.SetActiveRecursively (false);
		Reward.Panel.SetActiveRecursively (false);
	}

	void OnDisable ()
	{
		// Pairs with the subscription in OnEnable.
		GetComponent<YcGroup> ().AfterEnable -= UpdateView;
		GetReward ();
	}

	void UpdateLoginDay ()
	{
		if (!Platform.Online) {
			return;
		}
		


		if (!_first) {
			// Compares dates only, and Math.Abs makes a clock set backwards also count. Several
			// missed days still advance just one slot, and slot 6 wraps to 0. LastLog is set to
			// now below, so further calls on the same date change nothing.
			if (Math.Abs ((Platform.Now ().Date - LastLog.Date).TotalDays) >= 1) {
				Today = (Today + 1) % 7;
				TotalDay++;
			}
		} else {
			Today = 0;
			TotalDay = 1;
		}

		if (achievement != null) {
			achievement.Data.LoginDay = TotalDay;
		}
		
		LastLog = Platform.Now ();
		Save ();
	}

	/// <summary>
	/// The today slot gets the dark text colour, and its check mark shows only once claimed.
	/// Earlier slots are always marked and later slots are cleared.
	/// </summary>
	void UpdateView ()
	{
		for (var i = 0; i < Infos.Length; ++i) {
			var info = Infos [i];
			info.CountLabel.color = Color.yellow;
			info.CountLabel.effectStyle = UILabel.Effect.Shadow;
			if (i == Today) {
				info.Day.text = "今天";
				info.Node.spriteName = "daily_diban_b";
				info.CountLabel.color = new Color (91 / 255.0f, 33 / 255.0f, 10 / 255.0f);
				info.CountLabel.effectStyle = UILabel.Effect.None;
				info.Get.SetActiveRecursively (LastLog.Date == LastReward.Date);
			} else if (i < Today) {
				info.Day.text = string.Format ("第{0}天", (i + 1).ToString ());
				info.Node.spriteName = "daily_diban_a";
				info.Get.SetActiveRecursively (true);
			} else {
				info.Day.text = string.Format ("第{0}天", (i + 1).ToString ());
				info.Node.spriteName = "daily_diban_a";
				info.Get.SetActiveRecursively (false);
			}
			info.CountLabel.text = string.Format ("X {0}", info.Count.ToString ());
		}
	}

	void OnEnable ()
	{
		GetComponent<YcGroup> ().AfterEnable += UpdateView;
		StartCoroutine (UpdateLater ());
	}

	IEnumerator UpdateLater ()
	{
		// Redraws one frame after enabling.
		yield return null;
		UpdateView ();
	}

	#region ISavable implementation

	public void Load ()
	{
		Today = Pref.GetInt ("LoginDay", 0);
		TotalDay = Pref.GetInt ("TotalDay", 1);
		if (Pref.HasKey ("LastLog")) {
			
			LastLog = Pref.GetObj<DateTime> ("LastLog");
		} else {
			// With no saved log, yesterday is used so the dates differ. _first is set so
			// UpdateLoginDay starts at day one.
			LastLog = Platform.Now ().AddDays (-1);
			_first = true;
		}
		if (Pref.HasKey ("LastReward")) {
			LastReward = Pref.GetObj<DateTime> ("LastReward");
		} else {
			// A fixed old date never equals a login date, so nothing counts as claimed yet.
			LastReward = new DateTime (1900, 1, 1);
		}
	}

	public void Save ()
	{
		if (!Platform.Online) {
			return;
		}
		Pref.SetInt ("LoginDay", Today);
		Pref.SetInt ("TotalDay", TotalDay);
		Pref.SetObj<DateTime> ("LastLog", LastLog);
		Pref.SetObj<DateTime> ("LastReward", LastReward);
		
		// MaxLoginDay only ever increases.
		if (Pref.GetInt ("MaxLoginDay", 0) < TotalDay) {
			Pref.SetInt ("MaxLoginDay", TotalDay);
		}

	}

	#endregion

	void OnChinesization ()
	{
		// Needs these child paths to exist under this object.
		transform.Find ("OK/Label").GetComponent<UILabel> ().text = "确定";
		transform.Find ("Title/Sprite/Label").GetComponent<UILabel> ().text = "每日奖励";
	}

}
