/*
 * Shows the backpack's gold count as label text, set once in Start and refreshed on every
 * GoldChanged event until OnDestroy unsubscribes.
 */
using UnityEngine;
using Libs;
using Libs.Unity.Attributes;
using MyDebuger;
using Voxel.Math;
using Voxel.World;

/// <summary>
/// 金币
/// </summary>
public class GoldDisplay : YcBehaviour
{
    [MonoBean]
    Player player;
    UILabel text;

    public void Start()
    {
        // The label is fetched before subscribing because UpdateText writes to it immediately.
        text = GetComponent<UILabel>();
        player.Backpack.GoldChanged += UpdateText;
        UpdateText(player.Backpack.Gold);
    }

    void UpdateText(int gold)
    {
        text.text = gold + string.Empty;
    }

    public void OnDestroy()
    {
        player.Backpack.GoldChanged -= UpdateText;
    }
}
