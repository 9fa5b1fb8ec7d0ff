/*
 * Purchase dialog for refilling a block type when the backpack reports it has run out. It
 * subscribes to backpack.NoItem in Start and opens only for BlockItem. Fill charges the gold
 * amount shown in the Cost label. Update shows the time left until the backpack's next refill of
 * that block.
 */
using System;
using Libs;
using Libs.Unity.Attributes;
using MyDebuger;
using UnityEngine;

public class BlockBuyDialog : YcBehaviour
{
    [MonoBean]
    Backpack backpack;

    [MonoBean]
    ShopPanel _shop;

    public UIButton Button;

    public UILabel Cost;

    public UILabel Rest;

    Item _item;

    void Start()
    {
        backpack.NoItem += ShowDialog;
        Button.onClick.Add(new EventDelegate(Fill));
    }

    void Fill()
    {
        // Refuses the purchase while 150 or more of this block are already held.
        if (_item is BlockItem && backpack.BlockCounts[_item.Info.MetaInfo] >= 150)
            return;

        try
        {
            // The price comes from the label text, so a non-numeric label throws here; the
            // exception is caught and logged and nothing is charged.
            var cost = int.Parse(Cost.text);
            if (backpack.Gold < cost)
            {
                // When gold is short, the coin shop opens and the dialog stays open.
                _shop.ShowCoin();
            }
            else
            {
                backpack.Gold -= cost;
                backpack.Fill(_item.Info.MetaInfo);
                gameObject.SetActiveRecursively(false);
                Debug.Log("trace--FillBlock:" + _item.Info.MetaInfo.ToString());
            }
        }
        catch (Exception e)
        {
            Debuger.LogError(e);
        }
    }

    void ShowDialog(Item item)
    {
        if (item is BlockItem)
        {
            gameObject.SetActiveRecursively(true);
            _item = item;
        }
    }

    void Update()
    {
        if (_item is BlockItem)
        {
            // Once the fill time has passed, rest stays zero and the label reads 0, 0, 0.
            var rest = default(TimeSpan);
            var now = DateTime.Now;
            if (backpack.GetBlockFillTime(_item.Info.MetaInfo) > now)
            {
                rest = backpack.GetBlockFillTime(_item.Info.MetaInfo) - now;
            }
            // Hours is the hours part of the TimeSpan without whole days, so 1 hour 5 minutes 3
            // seconds shows as 1, 5, 3.
            Rest.text = string.Format("等待:  [00ff00]{0}时 {1}分 {2}秒[-]", rest.Hours, rest.Minutes, rest.Seconds);
        }
    }

    void OnDestroy()
    {
        // Unsubscribing stops the backpack from calling ShowDialog on a destroyed dialog.
        backpack.NoItem -= ShowDialog;
    }
}
