/*
 * Drives a long-press indicator over blocks. The input controller's ray hits arrive in HoldDetect.
 * It times a press only while the touch stays near its starting point on the same block, fills the
 * sprite as the press goes on, and calls the selector's OnHold each time the long-click threshold
 * passes. Update clears the timer and hides the display whenever there is no touch or holding is
 * disabled.
 */
using UnityEngine;
using Libs.Unity.Attributes;
using MyDebuger;
using Voxel.Math;
using Voxel.World;
using Voxel.Module.Building;
using Libs;

public class HoldNotifiy : YcBehaviour
{
    public UISprite Sprite;
    public GameObject Display;
    /// <summary>
    /// Start time of the press being timed, in realtimeSinceStartup seconds; -1 means no press is
    /// being timed.
    /// </summary>
    public float lastHit = -1;
    /// <summary>
    /// How far, in screen units, the touch may drift from beginPos before the hold is dropped.
    /// </summary>
    public float DistThreshold = 12;
    [MonoBean]
    InputControllor _controller;
        [MonoBean]
        Player _player;
        [MonoBean]
        UnityWorld _world;

    Vector3i lastPosition = new Vector3i();
    Vector2 beginPos;
    
    void Start()
    {
        _controller.OnObjectRayHit += HoldDetect;
    }

    void OnDestroy()
    {
        _controller.OnObjectRayHit -= HoldDetect;
    }

    void HoldDetect(RaycastHit[] hits)
    {
            if (!CubeSelector.EnableHold)
            {
                return;
            }

            bool noHit = true;
            for (int i = 0; i < hits.Length; i++)
            {
                var hitInfo = hits[i];
                var trans = hitInfo.transform;
                var selector = trans.GetComponent<CubeSelector>();
                if (selector == null)
                {
                    continue;
                }

                var state = BlockState.NULL;
                // Positions outside the vertical chunk range are skipped before the state lookup,
                // and an exception from the lookup also skips the hit.
                if (selector.Position.y >= Voxel.Config.ChunkY || selector.Position.y < 0)
                {
                    continue;
                }
                try
                {
                    state = _world.State[selector.Position];
                }
                catch (System.Exception)
                {
                    continue;
                }

                // A block qualifies if it is flagged BLACK, or if it is flagged HIGHLIGHT and not
                // LOADING.
                bool valid = GameUtils.HasFlag(state, BlockState.BLACK);
                valid |= (GameUtils.HasFlag(state, BlockState.HIGHLIGHT) &&
                          !GameUtils.HasFlag(state, BlockState.LOADING));

                if (valid)
                {
                    noHit = false;
                    if (_controller.CurrentTouch != null)
                    {
                        // On the first frame of a press, the time, block and touch position are
                        // recorded as the reference.
                        if (lastHit < 0)
                        {
                            lastHit = Time.realtimeSinceStartup;
                            lastPosition = selector.Position;
                            beginPos = _controller.CurrentTouch.pos;
                        }

                        if (Vector2.Distance(_controller.CurrentTouch.pos, beginPos) < DistThreshold &&
                            selector.Position == lastPosition)
                        {
                            transform.position = _controller.CurrentTouch.pressedCam.ScreenToWorldPoint(_controller.CurrentTouch.pos);
                            var t = Time.realtimeSinceStartup - lastHit;
                            // With LongClickThreshold 1 and t 0.6, diff is 0.4 and fillAmount is
                            // 0.5; during the first 20% of the threshold, diff is negative and the
                            // sprite stays empty.
                            var diff = Mathf.Clamp01(t / _controller.LongClickThreshold) - 0.2f;
                            Sprite.fillAmount = Mathf.Clamp01(diff / 0.8f);

                            // Once past that dead zone, the controller's Handled flag is set and
                            // the indicator is shown.
                            if (diff > 0.01f)
                            {
                                _controller.Handled = true;
                                Display.SetActiveRecursively(true);
                            }
                            if (t > _controller.LongClickThreshold)
                            {
                                selector.OnHold(_player.gameObject, i);
                                // Restarting the timer makes OnHold repeat once per threshold for
                                // as long as the block stays held.
                                lastHit = Time.realtimeSinceStartup;
                            }
                        }
                        else
                        {
                            // lastPosition becomes -One, and no selector with y below 0 gets this
                            // far, so the hold stays dropped until the touch ends and lastHit
                            // returns to -1.
                            lastPosition = -Vector3i.One;
                            Display.SetActiveRecursively(false);
                        }
                    }
                    else
                    {
                        lastHit = -1;
                        Display.SetActiveRecursively(false);
                    }
                }
            }
            // If no hit qualified this frame, the indicator is hidden.
            if (noHit)
            {
                Display.SetActiveRecursively(false);
            }
    }

    void Update()
    {
        if (_controller.CurrentTouch == null || !CubeSelector.EnableHold)
        {
            lastHit = -1;
            Display.SetActiveRecursively(false);
        }
    }
}
