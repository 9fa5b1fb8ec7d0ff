/*
 * Shows the backpack's gem count as label text, set once in Start and refreshed on every
 * GemChanged event until OnDestroy unsubscribes.
 */
using UnityEngine;
using Libs;
using Libs.Unity.Attributes;
using MyDebuger;
using Voxel.World;

/// <summary>
/// 宝石
/// </summary>
public class GemDisplay : YcBehaviour
{
    [MonoBean]
    Player player;
    UILabel text;

    public void Start()
    {
        // The label is fetched before subscribing because UpdateText writes to it immediately.
        text = GetComponent<UILabel>();
        player.Backpack.GemChanged += UpdateText;
        UpdateText(player.Backpack.Gem);
    }

    void UpdateText(int num)
    {
        text.text = num + string.Empty;
    }

    public void OnDestroy()
    {
        player.Backpack.GemChanged -= UpdateText;
    }
}
