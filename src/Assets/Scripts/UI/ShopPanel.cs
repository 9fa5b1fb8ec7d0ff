/*
 * Runs the shop panel, which has a gem page and a coin page. Start sets Chinese text, hides the
 * paid gem offers, and installs the shared Platform.Buy handler that routes purchase indices to
 * the Android listener. ShowGem and ShowCoin each open the panel on one page.
 */
using Libs;
using Libs.Unity.Attributes;
using UnityEngine;


public class ShopPanel : YcPanel
{
	[MonoBean]
	private Backpack backpack;
	[MonoBean]
	AndroidListener androidListener;

	public YcPage Gem;
	public YcPage Coin;

	public UILabel[] Labels;
	public int[] GemCounts;

	void Start()
	{
		OnChinesizationShopPanel ();
		//购买砖石		
		if(Platform.Buy == null)
		{
			// The null check means the first ShopPanel to start installs the handler, and later
			// ones keep it. Index 0 maps to Buy1 through index 6 to Buy7, and any other index does
			// nothing.
			Platform.Buy = new System.Action<int>((int i) =>
			{
				switch(i)
				{				
				case 0:
					androidListener.Buy1(null);
					break;
				case 1:
					androidListener.Buy2(null);
					break;
				case 2:
					androidListener.Buy3(null);
					break;
				case 3:
					androidListener.Buy4(null);
					break;
				case 4:
					androidListener.Buy5(null);
					break;	
				case 5:
					androidListener.Buy6(null);
					break;
				// SpecialSellPanel.BuySpecial calls Platform.Buy(6), which reaches Buy7 here.
				case 6:
					androidListener.Buy7(null);
					break;	
				default:
					break;
				}	
				
			});
		}	
		
	}

	/// <summary>
	/// Activates the panel with only the gem page active and makes that page the container's
	/// current one. The log is skipped while ActiveAllPreload.IsPreload is set.
	/// </summary>
	public void ShowGem()
	{
		GGManager.showAD (9);
		gameObject.SetActiveRecursively( true );
		Gem.gameObject.SetActiveRecursively( true );
		Coin.gameObject.SetActiveRecursively( false );
		GetComponent<YcPageContainer>().Current = Gem;
		if (!ActiveAllPreload.IsPreload)
			Debug.Log ("dev--Shop_Gem_Open");
	}
	
	public void ShowCoin()
	{
		GGManager.showAD (9);
		gameObject.SetActiveRecursively( true );
		Gem.gameObject.SetActiveRecursively( false );
		Coin.gameObject.SetActiveRecursively( true );
		GetComponent<YcPageContainer>().Current = Coin;
		if (!ActiveAllPreload.IsPreload)
			Debug.Log ("dev--Shop_Gold_Open");
	}

	private void OnChinesizationShopPanel(){
		Gem.transform.Find("BuyBox1/Buy/Label").GetComponent<UILabel>().text = "免费领取";
		
		// The true argument includes inactive labels, so index 1 is the second UILabel under
		// BuyBox1 in hierarchy order, whichever child object holds it.
		Gem.transform.Find("BuyBox1").GetComponentsInChildren<UILabel>(true)[1].text = "10";
		// Zero scale hides boxes 2 to 6 without deactivating them.
		Gem.transform.Find("BuyBox2").transform.localScale = Vector3.zero;
		Gem.transform.Find("BuyBox3").transform.localScale = Vector3.zero;
		Gem.transform.Find("BuyBox4").transform.localScale = Vector3.zero;
		Gem.transform.Find("BuyBox5").transform.localScale = Vector3.zero;
		Gem.transform.Find("BuyBox6").transform.localScale = Vector3.zero;

		// Removes every dollar sign from each of these price labels.
		Gem.transform.Find("BuyBox2/Buy/Label").GetComponent<UILabel>().text = Gem.transform.Find("BuyBox2/Buy/Label").GetComponent<UILabel>().text.Replace( "$","");
		Gem.transform.Find("BuyBox3/Buy/Label").GetComponent<UILabel>().text = Gem.transform.Find("BuyBox3/Buy/Label").GetComponent<UILabel>().text.Replace( "$","");
		Gem.transform.Find("BuyBox4/Buy/Label").GetComponent<UILabel>().text = Gem.transform.Find("BuyBox4/Buy/Label").GetComponent<UILabel>().text.Replace( "$","");
		Gem.transform.Find("BuyBox5/Buy/Label").GetComponent<UILabel>().text = Gem.transform.Find("BuyBox5/Buy/Label").GetComponent<UILabel>().text.Replace( "$","");
		Gem.transform.Find("BuyBox6/Buy/Label").GetComponent<UILabel>().text = Gem.transform.Find("BuyBox6/Buy/Label").GetComponent<UILabel>().text.Replace( "$","");
	}

}
