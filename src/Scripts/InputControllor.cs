/*
 * Turns presses on a UICamera touch into clicks and feeds ray hits to listeners. While a touch is
 * held, a coroutine casts a ray from its screen position each frame. The ray goes first through
 * the voxel grid and then, after the next physics step, through colliders on Layers, sorted
 * nearest first; OnBlockRayHit and OnObjectRayHit are raised for each. On release, a short enough
 * drag counts as a click. The click runs against the hit lists from the last frame the touch was
 * held: object handlers in distance order, then an attempt to place a building block.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Libs;
using Libs.Unity.Attributes;
using MyDebuger;
using UnityEngine;
using Voxel.Math;
using Voxel.World.Block;
using Voxel.World;

public class InputControllor : YcBehaviour, ITouchControllor
{
    public Camera Camera;

    public float LongClickThreshold = 0.8f;

    /// <summary>
    /// Minimum press time in seconds, and maximum total drag in screen units, for a release to
    /// count as a click; PersonCamera also uses ClickDistThreshold to tell a drag from a click.
    /// </summary>
    public float MinClickTime = 0.01f;

    public float ClickDistThreshold = 5.0f;

    public float RaycastDist;

    public LayerMask Layers;

    [MonoBean]
    protected UnityWorld _world;

    [MonoBean] 
    protected BuildingManager BuildingManager;

    [MonoBean]
    protected Player Player;
    [MonoBean]
    protected Sounds _sounds;

    [MonoBean]
    protected CubeSelector _selector;

    public UICamera.MouseOrTouch CurrentTouch;

    public float PressedTime;

    /// <summary>
    /// Cleared on each press; when other code sets it true, the next Click returns at once.
    /// </summary>
    public bool Handled;

    /// <summary>
    /// Kept between frames; listeners receive this same list instance each time.
    /// </summary>
    private readonly List<Vector3i> _blockRaycastHits = new List<Vector3i>();

    private RaycastHit[] raycastHits = new RaycastHit[0];

    public GameObject cube;

    private class RayComparer : IComparer<RaycastHit>
    {
        public int Compare(RaycastHit x, RaycastHit y)
        {
            // Math.Sign turns the float difference into -1, 0 or 1, ordering hits nearest first.
            return Math.Sign(x.distance - y.distance);
        }
    }

    private readonly RayComparer _comparer = new RayComparer();

    public event Action<List<Vector3i>> OnBlockRayHit;

    public event Action<RaycastHit[]> OnObjectRayHit;

    public void OnPress(bool isDown)
    {
        if (isDown)
        {
            CurrentTouch = UICamera.currentTouch;

            PressedTime = Time.realtimeSinceStartup;

            Handled = false;
        }
        else
        {
            try
            {
                // Example: with the defaults, a release after more than 0.01 s with a total drag
                // under 5 clicks, and a longer drag does not. Exceptions from click handlers are
                // logged so the touch state below is still reset.
                if (Time.realtimeSinceStartup - PressedTime > MinClickTime && CurrentTouch.totalDelta.magnitude < ClickDistThreshold)
                {
                    Click();
                }
            }
            catch (Exception e)
            {
                Debuger.LogError(e);
            }
            

            CurrentTouch = null;

            PressedTime = 0;
        }
    }

    public bool ContinousBuild = false;

    IEnumerator Raycast()
    {
        while (true)
        {
            if (CurrentTouch != null)
            {
                var ray = Camera.ScreenPointToRay(CurrentTouch.pos);

                BlockRay.RaycastAll(_blockRaycastHits, ray, RaycastDist, false);

                if (OnBlockRayHit != null)
                {
                    OnBlockRayHit(_blockRaycastHits);
                }

                // Object hits are cast after the next fixed update, so the two lists are computed
                // at different moments from the same ray.
                yield return new WaitForFixedUpdate();

                raycastHits = Physics.RaycastAll(ray, RaycastDist, Layers);
                // Physics.RaycastAll returns hits in no set order, hence the sort.
                Array.Sort(raycastHits, _comparer);

                if (OnObjectRayHit != null)
                {
                    OnObjectRayHit(raycastHits);
                }
            }

            yield return new WaitForEndOfFrame();
        }
    }

    void Start()
    {
        OnBlockRayHit += InputControllor_OnBlockRayHit;
        StartCoroutine(Raycast());
    }

    void InputControllor_OnBlockRayHit(List<Vector3i> obj)
    {
        if (obj.Count > 0)
        {
            // The selector cube follows the first block hit unless CubeSelector.FixedPosition pins
            // it; no hit hides it.
            if (!cube.active)  cube.SetActiveRecursively(true);
            if (!CubeSelector.FixedPosition) cube.GetComponent<CubeSelector>().Position = obj[0];
        }
        else
        {
            cube.SetActiveRecursively(false);
        }
    }

    void BuildBuildingBlock(List<Vector3i> obj)
    {
        for (var i = 0; i < obj.Count; i++)
        {
            //射线选中点
            var v = obj[i];
            var state = _world.State[v];
            // Only the first buildable, touchable block along the ray is tried; the loop stops
            // there whether or not placement succeeds.
            if (state.HasFlag(BlockState.CanBuild) && !state.HasFlag(BlockState.Untouchable))
            {
                //建筑对应的id
                var block = BuildingManager.PlaceBuildingBlock(v, BuildingManager.Find(v), 0);
                // A zero id means nothing was placed, so no sound plays; a placed block without a
                // PutSound falls back to put_stone.
                if (block != 0)
                {
                    var soundName = BlockDef.List[block].PutSound;
                    if (!String.IsNullOrEmpty(soundName))
                    {
                        try
                        {
                            _selector.GetComponent<AudioSource>().PlayOneShot(_sounds.clip[soundName]);
                        }
                        catch (Exception e)
                        {
                            Debuger.Log(soundName);
                            Debuger.LogError(e);
                        }
                    }
                    else
                    {
                        _selector.GetComponent<AudioSource>().PlayOneShot(_sounds.clip["put_stone"]);
                    }
                }
                break;
            }
        }
    }

    void Update()
    {
        if (CurrentTouch == null)
            return;
    }

    public void Click()
    {
        if (Handled)
            return;
        for (var hitIndex = 0; hitIndex < raycastHits.Length; hitIndex++)
        {
            var hit = raycastHits[hitIndex];
            var obj = hit.transform.gameObject;
            var selector = obj.GetComponent<CubeSelector>();
            if (selector)
            {
                // Each hit's normal is given to a CubeSelector on that object, so the clicked face
                // is set before any handler runs.
                selector.Direct = (Vector3i) hit.normal;
            }

            var interactAble = obj.GetComponent<InteractAble>();
            if (interactAble != null)
            {
                // The handler gets the player and the hit's position in the sorted list. A true
                // result stops the walk, but the block placement below runs in either case.
                bool handled = interactAble.ClickAction(Player.gameObject,hitIndex);
                if (handled) break;
            }
        }

        BuildBuildingBlock(_blockRaycastHits);
    }

    public void OnDoubleClick()
    {

    }
}
