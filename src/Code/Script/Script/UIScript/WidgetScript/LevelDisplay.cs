/*
 * Shows the player's level as formatted label text, set in Awake and updated on every LevelChanged
 * event until OnDestroy unsubscribes.
 */
using UnityEngine;
using Libs.Unity.Attributes;
using Libs;

public class LevelDisplay : YcBehaviour
{
    [MonoBean]
    Player _player;

    protected override void Awake()
    {
        base.Awake();
        // The handler is called once right away so the label is correct before any change event
        // arrives.
        _player.LevelChanged += OnLevelChanged;
        OnLevelChanged(_player.Level);
    }

    void OnDestroy()
    {
        _player.LevelChanged -= OnLevelChanged;
    }

    private void OnLevelChanged(int level)
    {
        GetComponent<UILabel>().text = string.Format("等级.{0}", level);
    }
}
