/*
 * Keeps the attached label equal to the player's name. Start shows the current name and subscribes
 * to NameChanged, and OnDestroy unsubscribes so later changes do not reach a destroyed label.
 */
using System;
using Libs;
using Libs.Unity.Attributes;
using Libs.Unity;
using UnityEngine;
using Voxel;
using Object = UnityEngine.Object;

public class NameDisplay : YcBehaviour 
{
    [MonoBean]
    private Player player;
    UILabel text;

    public void Start() 
	{
        text = GetComponent<UILabel>();
        player.NameChanged += UpdateText;
        UpdateText(player.Name);
    }

    private void UpdateText(string str) {
        this.text.text = str;
    }

    public void OnDestroy() {
        player.NameChanged -= UpdateText;
    }
}
