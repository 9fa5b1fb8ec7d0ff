/*
 * Keeps a progress bar at the player's experience divided by ExpMax, set once in Start and then on
 * every ExpChanged event until OnDestroy unsubscribes.
 */
using UnityEngine;
using Libs.Unity.Attributes;
using MyDebuger;
using Voxel.Math;
using Voxel.World;
using Libs;

public class ExpNotify : YcBehaviour
{
    [MonoBean]
    Player _player;
    
    public UIProgressBar Bar;

    void Start()
    {
        _player.ExpChanged += OnPlayerExpChanged;
        OnPlayerExpChanged(_player.Exp);
    }

    void OnDestroy()
    {
        _player.ExpChanged -= OnPlayerExpChanged;
    }

    private void OnPlayerExpChanged(int i)
    {
        // An ExpMax of 0 shows a full bar instead of dividing by zero.
        if (_player.ExpMax == 0)
        {
            Bar.value = 1;
        }
        else
        {
            // For example, 30 experience with ExpMax 120 gives 0.25.
            Bar.value = i * 1.0f / _player.ExpMax;
        }
    }
}
