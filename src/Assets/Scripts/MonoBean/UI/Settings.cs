/*
 * Binds the settings dialog to stored preferences. Awake loads the slider values, attaches
 * handlers that write each change back to Pref, and sets Chinese label text. Update reapplies the
 * sound and notification settings every frame, so the on/off button pairs and the audio listener
 * volume follow Pref.
 */
using UnityEngine;
public class Settings : MonoBehaviour
{
	public UIButton SoundOn;
	public UIButton SoundOff;
	public UIButton NotiOn;
	public UIButton NotiOff;
	public UIProgressBar Sensitivity;
	public UILabel SensitivityLabel;
	public UIProgressBar ViewDist;
	public UILabel ViewDistLabel;

	/// <summary>
	/// Slider values are loaded before the handlers are attached, so loading them does not write
	/// back to Pref or run the label handlers.
	/// </summary>
	void Awake(){
		Sensitivity.value = Pref.GetFloat( "Sensitivity",0.5f );
		ViewDist.value = Pref.GetFloat( "ViewDist",0.75f );
		Sensitivity.onChange.Add( new EventDelegate(()=>{
			Pref.SetFloat( "Sensitivity",Sensitivity.value );
			// The label reads from 50% to 150%: a value of 0.5 reads as 100%, and 0.25 reads as
			// 75%.
			SensitivityLabel.text = string.Format("{0}%",(int)(Sensitivity.value*100+50));
		}));
		ViewDist.onChange.Add( new EventDelegate(()=>{
			Pref.SetFloat( "ViewDist",ViewDist.value );
			// The view distance label is the chunk count from CalcViewDist times
			// Voxel.Config.ChunkX, shown in metres.
			ViewDistLabel.text = string.Format("{0}m",CalcViewDist( ViewDist.value )*Voxel.Config.ChunkX );
		}));
		// The On button turns sound off by storing 0. Update then hides this button and shows the
		// Off button, which stores 1.
		SoundOn.onClick.Add( new EventDelegate(()=>{
			Pref.SetInt( "Sound",0 );
		}));
		SoundOff.onClick.Add( new EventDelegate(()=>{
			Pref.SetInt( "Sound",1 );
		}));
		NotiOn.onClick.Add( new EventDelegate(()=>{
			Pref.SetInt( "Notification",0 );
			if(Platform.SetNotification != null)
				Platform.SetNotification(false);
		}));
		NotiOff.onClick.Add( new EventDelegate(()=>{
			Pref.SetInt( "Notification",1 );
			if(Platform.SetNotification != null)
				Platform.SetNotification(true);
		}));
		OnChinesization();
	}

	void OnEnable(){
		Debug.Log ("设置页面");
		GGManager.showAD (2);
		// Calling Update directly syncs the buttons and volume as the page opens, instead of on
		// the next frame.
		Update();
	}

	void Update(){
		SoundOn.gameObject.SetActiveRecursively( Pref.GetInt("Sound",1)==1 );
		SoundOff.gameObject.SetActiveRecursively( Pref.GetInt("Sound",1)==0 );
		// The volume is the stored int itself, so 1 means full volume and 0 means silent.
		AudioListener.volume = Pref.GetInt("Sound",1);
		
		NotiOn.gameObject.SetActiveRecursively( Pref.GetInt("Notification",1)==1 );
		NotiOff.gameObject.SetActiveRecursively( Pref.GetInt("Notification",1)==0 );
	}

	/// <summary>
	/// Maps the slider's 0..1 range to a multiplier from 0.85 to 1.15, with 0.5 giving 1.
	/// </summary>
	public static float CalcSensitivity( float value ){
		return (value-0.5f)*0.3f+1;
	}
	
	public static int[] Range = new int[]{
		20,
		16,
		12,
		9,
		7,
	};
	
	/// <summary>
	/// Returns a chunk count. With ChunkX under 25 it lerps from 6 to 9, so 0.75 gives 8.25,
	/// truncated to 8. Otherwise it lerps from 4 to the Range entry for RenderManager.ComputeLevel,
	/// so level 1 at 0.5 gives 10. A level past the end of the table gives 5.
	/// </summary>
	public static int CalcViewDist( float value ){
		int min = 4;
		if (Voxel.Config.ChunkX < 25) {
			return (int)Mathf.Lerp(6f,9f,value);
		}
		
		if (Range.Length <= RenderManager.ComputeLevel)
			
			return 5;
		
		return (int)Mathf.Lerp( min, Range[RenderManager.ComputeLevel],value );
	}

	private void OnChinesization(){
		transform.Find("Dialog/Main/OK/Label").GetComponent<UILabel>().text = "确定";
		transform.Find("Dialog/Main/Table/Sounds/Label").GetComponent<UILabel>().text = "音乐";
		transform.Find("Dialog/Main/Table/Sounds/Sprite/OnLabel").GetComponent<UILabel>().text = "开";
		transform.Find("Dialog/Main/Table/Sounds/Sprite/OffLabel").GetComponent<UILabel>().text = "关";
		transform.Find("Dialog/Main/Table/Notification/Label").GetComponent<UILabel>().text = "通知";
		transform.Find("Dialog/Main/Table/Notification/Sprite/OnLabel").GetComponent<UILabel>().text = "开";
		transform.Find("Dialog/Main/Table/Notification/Sprite/OffLabel").GetComponent<UILabel>().text = "关";
		transform.Find("Dialog/Main/Table/Sensitivity0/Label").GetComponent<UILabel>().text = "灵敏度";
		transform.Find("Dialog/Main/Table/ViewDist0/Label").GetComponent<UILabel>().text = "视图的距离";
		transform.Find("Dialog/Title/Label").GetComponent<UILabel>().text = "设置";
	}
}
