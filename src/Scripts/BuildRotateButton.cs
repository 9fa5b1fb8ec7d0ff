/*
 * Turns the building displayer by 90 degrees on each button click.
 */
using Libs;
using Libs.Unity.Attributes;
using UnityEngine;

[RequireComponent(typeof(UIButton))]
public class BuildRotateButton : YcBehaviour
{
    [MonoBean]
    MapBuildingDisplayer _displayer;

    void Start()
    {
        GetComponent<UIButton>().onClick.Add(new EventDelegate(Rotation));
    }

    void Rotation()
    {
        // Wraps around past a full turn: 270 becomes 0.
        _displayer.Rotation = (_displayer.Rotation + 90) % 360;
    }
}
