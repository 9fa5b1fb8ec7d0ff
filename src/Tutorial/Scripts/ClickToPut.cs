/*
 * Tutorial step that builds a structure for the player to complete. Play locks the quick-build and
 * remove controls and starts PlaceBuilding on the Tutorial object. PlaceBuilding sets the building
 * on the ground and starts LookAtBuilding. LookAtBuilding keeps the camera on the building and
 * finishes the step once few blocks remain.
 */
using Libs.Unity.Attributes;
using UnityEngine;
using System.Collections;
using Voxel;
using Voxel.Math;
using Voxel.Module.Building;
using Voxel.World;

public class ClickToPut : TutorialStep
{
    [MonoBean]
    private Player _player;

    [MonoBean]
    private PersonCamera _camera;

    [MonoBean]
    private BuildingManager _manager;

    [MonoBean]
    private UnityWorld _world;

    [MonoBean]
    private BuildingStateDisplay _display;

    public string BuildingName;
    public Vector3 BuildingPosition;
    public Vector3 PlayerPosition;

    private Vector3 _center;

    [MonoBean]
    private FinishBuildingButton QuickBuild;

    [MonoBean]
    private RemoveButton RemoveButton;

    public int RestBlock = 3;

    public override void Play()
    {
        base.Play();
        QuickBuild.collider.enabled = false;
        RemoveButton.GetComponent<UIButton>().isEnabled = false;
        Tutorial.StartCoroutine(PlaceBuilding());
    }

    IEnumerator PlaceBuilding()
    {
        _player.transform.position = PlayerPosition;
        var info = _manager.Repertory[BuildingName];
        // The footprint comes from the building's block array dimensions, in x, y, z order.
        var size = new Vector3i(info.Data.Blocks.GetLength(0), info.Data.Blocks.GetLength(1), info.Data.Blocks.GetLength(2));
        var begin = (Vector3i)BuildingPosition;
        var end = begin + size;

        int sy = -1;

        // Waits until the chunk holding the column above the footprint center is ready, so the
        // downward scan reads loaded block states.
        var check = new Vector3i(begin.x + size.x / 2, Config.ChunkY - 2, begin.z + size.z / 2);
        while (!_world.World.Chunk[check].Ready)
            yield return new WaitForEndOfFrame();

        // Scans that column from the top down, and the first solid non-water block sets sy one
        // above it: ground at y 40 gives sy 41. If no block qualifies, sy stays -1.
        for (int y = Config.ChunkY - 1; y >= 0; y--)
        {
            var pos = new Vector3i(begin.x + size.x / 2, y, begin.z + size.z / 2);
            var state = _world.State[pos];
            if (state.HasFlag(BlockState.Solid) && !state.HasFlag(BlockState.Water))
            {
                sy = y + 1;
                break;
            }
        }
        begin.y = sy;
        end.y = sy + size.y;
        // Any building already at the target center is removed, so the new one does not overlap
        // it.
        var existing = _manager.Find((begin + end) / 2);
        if (existing != null)
            _manager.Remove(existing);
        var building = _manager.Add(begin, end, 0, info);
        building.Free = true;
        _display.Lock = building;

        // Example: begin (10,41,20) and size (4,3,6) give end (14,44,26), so _center is
        // (12,42.5,23).
        _center = begin + end;
        _center /= 2;

        Tutorial.StartCoroutine(LookAtBuilding());
    }

    IEnumerator LookAtBuilding()
    {
        while (true)
        {
            _camera.LookAt(_center);
            // RestBlock defaults to 3, so the step ends once the nearby building has three or
            // fewer blocks left.
            if (_manager.NearBuilding != null && _manager.NearBuilding.RestBlocks <= RestBlock)
            {
                Finish();
                yield break;
            }

            yield return new WaitForEndOfFrame();
        }
    }


    public override void Finish(bool delay = true)
    {
        QuickBuild.collider.enabled = true;
        base.Finish(delay);
    }

    /// <summary>
    /// Only hides the prompt, because the step finishes from LookAtBuilding and not from the click.
    /// </summary>
    protected override void OnClick()
    {
        gameObject.SetActiveRecursively(false);
        Chapter.AlwaysShow.SetActiveRecursively(false);
    }
}
