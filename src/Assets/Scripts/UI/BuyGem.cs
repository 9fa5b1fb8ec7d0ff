/*
 * Grants gems through a rewarded video. A button click writes this GameObject's name and the
 * method name reward into static fields of an Android Java class, then asks a Java bridge to load
 * a video. The reward method adds gems through BuyGems.
 */
using System;
using Libs;
using Libs.Unity.Attributes;
using Libs.Unity;
using UnityEngine;
using Voxel;
using Object = UnityEngine.Object;

[RequireComponent(typeof(UIPlaySound))]
public class BuyGem : YcBehaviour
{
	

	[MonoBean]
	private Sounds _sounds;

	public string BuySound = "system_crystal";

	public float Money;
	public int Id;
	public UILabel Label;
	public UIButton Button;
	
	[MonoBean]
	private Backpack backpack;

	void Start()
	{
		var clip = _sounds.clip[BuySound];
		GetComponent<UIPlaySound>().audioClip = clip;
		Button.onClick.Add( new EventDelegate(() =>
		{


			Debug.Log("购买砖石");
			// These static fields name this GameObject and its reward method as the callback
			// target, so they are set before the video load call.
			new AndroidJavaClass("org.roid.oms.media.VideoLoader").SetStatic<string>("rewardObject",base.name);
			new AndroidJavaClass("org.roid.oms.media.VideoLoader").SetStatic<string>("rewardFunction","reward");
			new AndroidJavaClass("org.roid.oms.media.VideoLoader").SetStatic<string>("rewardId","0");
			new AndroidJavaClass("org.roid.sharp.ILBridge").CallStatic("mediaLoadVideo");
		}));

		
	}

	/// <summary>
	/// Each id from 0 to 5 adds a fixed gem amount; for example, id 2 adds 300. Any other id adds
	/// nothing but is still logged.
	/// </summary>
	public void BuyGems( int id)
	{
		
		if (id == 0)
		{
			backpack.Gem += 10;			

		}
		if (id == 1)
		{
			backpack.Gem += 130;						
			
		}
		if (id == 2)
		{
			backpack.Gem += 300;
					
			
		}
		if (id == 3)
		{
			backpack.Gem += 650;
									
			
		}
		if (id == 4)
		{
			backpack.Gem += 1700;						
			
		}
		if (id == 5)
		{
			backpack.Gem += 3500;			
			
		}

		Debug.Log ("dev--购买钻石的id是："+id+"钻石数量是："+backpack.Gem);
	}
	
	//播放激励视频成功通知
	public void reward(){		
		BuyGems (0);		
	}
}
