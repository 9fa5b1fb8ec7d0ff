/*
 * Exchanges gems for gold. When the backpack holds enough gems, a click deducts GemNum gems and
 * adds GoldNum gold. Otherwise it raises NoGem, which Start wires to open the shop's gem page.
 */
using System;
using Libs;
using Libs.Unity.Attributes;
using Libs.Unity;
using UnityEngine;
using Voxel;
using Object = UnityEngine.Object;

[RequireComponent( typeof(UIPlaySound) )]
public class BuyGold : YcBehaviour
{
	[MonoBean]
	private Sounds _sounds;

	public string Sound = "system_money";


	public int GemNum;
	public int GoldNum;
	public UILabel Label;
	public UIButton Button;
	
	[MonoBean]
	private ShopPanel _panel;

	[MonoBean]
	Backpack backpack;

	public event Action<int> NoGem;

	void Start()
	{
		Label.text = GemNum.ToString();
		var clip = _sounds.clip[Sound];
		GetComponent<UIPlaySound>().audioClip = clip;
		// The Custom trigger keeps the sound from playing on its own, so it plays only through
		// Play after a successful exchange.
		GetComponent<UIPlaySound>().trigger = UIPlaySound.Trigger.Custom;

		NoGem += ( i ) =>
		{
			_panel.ShowGem();
		};
		Button.onClick.Add( new EventDelegate(()=>
		{
			// An equal balance succeeds: with GemNum 10, a balance of 10 gems is left at 0, while
			// a balance of 9 opens the gem shop.
			if(backpack.Gem<GemNum)
			{
				if(NoGem != null)
				{
					NoGem(GemNum);
				}			
			}
			else
			{
				backpack.Gem -= GemNum;
				backpack.Gold += GoldNum;
				
				GetComponent<UIPlaySound>().Play();
			}
		}));
	}
}
