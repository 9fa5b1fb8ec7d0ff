/*
 * Handles input on the map view. Drags either change the map camera's Position, with y clamped to
 * Clamp, or pan Target across the ground; a click raycasts the blocks and puts the Hint marker on
 * the block above the hit. Each frame, Update projects Hint and the player into UI space for their
 * icons, shows those icons by camera visibility, and turns two touches on this object into pinch
 * zoom of the camera distance. HideBubble keeps the Hint hidden until the next successful click.
 */
using UnityEngine;
using Libs;
using Libs.Unity.Attributes;
using MyDebuger;
using Voxel.Math;
using Voxel.World;

public class MapTouch : YcBehaviour
{
    [MonoBean]
    Player player;
    public MapCamera Camera;
    public GameObject Hint;
    public GameObject HintUI;
    public GameObject PlayerUI;
    public GameObject Target;
    public Vector2 Speed;
    /// <summary>
    /// Lower and upper limits for Camera.Position.y.
    /// </summary>
    public Vector2 Clamp = new Vector2(-0.9f, -0.5f);
    public float perspectiveZoomSpeed = 0.5f;
    public float orthoZoomSpeed = 0.5f;
    public float MaxDist;
    public float MinDist;

    public enum DragType
    {
        None, Rotate, Move
    }
    public DragType Drag;

    /// <summary>
    /// Holds up to two touches whose current object is this one, refilled every frame for rotation
    /// and pinch zoom.
    /// </summary>
    UICamera.MouseOrTouch[] touches = new UICamera.MouseOrTouch[2];

    private bool zoomable;
    private float lastDis;

    void OnDrag(Vector2 input)
    {
        switch (Drag)
        {
            case DragType.None:
                break;
            case DragType.Rotate:
                // Two-finger input is left for pinch zoom in Update.
                if (Input.touchCount != 2)
                {
                    Camera.Position.x += input.x * Speed.x;
                    Camera.Position.y += input.y * Speed.y;
                    Camera.Position.y = Mathf.Clamp(Camera.Position.y, Clamp.x, Clamp.y);
                }

                break;
            case DragType.Move:
                if (UICamera.touchCount == 1)
                {
                    Vector3 pos = Target.transform.position;
                    // Movement per event is capped at 15 on each axis before scaling, and x moves
                    // opposite to the drag.
                    float xx = Mathf.Clamp(input.x, -15, 15);
                    float yy = Mathf.Clamp(input.y, -15, 15);
                    pos.x -= xx * Speed.x;
                    pos.z += yy * Speed.y;
                    Target.transform.position = pos;
                } 

                break;
        }
    }

    private bool _bubble;

    public void HideBubble()
    {
        _bubble = false;
    }

    void OnClick()
    {
        Ray ray = Camera.Camera.ScreenPointToRay(UICamera.currentTouch.pos);
        Vector3i pos;
        if (BlockRay.Raycast(ray, out pos, 100000))
        {
            Debuger.Log(pos);
            Hint.transform.position = GameUtils.ToBlockCenter(pos + Vector3i.Up);
            _bubble = true;
        }
    }

    void Update()
    {

        // A world point goes through the map camera to the screen and back out through the UI
        // camera; z is zeroed to keep the icons on the UI plane.
        Vector3 pos = UICamera.currentCamera.ScreenToWorldPoint(Camera.Camera.WorldToScreenPoint(Hint.transform.position));
        pos.z = 0;
        HintUI.transform.position = pos;
        Vector3 playerPos = UICamera.currentCamera.ScreenToWorldPoint(Camera.Camera.WorldToScreenPoint(player.transform.position));
        playerPos.z = 0;
        PlayerUI.transform.position = playerPos;

        var hintVisible = Camera.CheckVisible(Hint.transform.position);
        if (!_bubble)
        {
            Hint.SetActiveRecursively(false);
            HintUI.SetActiveRecursively(false);
        }
        else
        {
            Hint.SetActiveRecursively(hintVisible);
            HintUI.SetActiveRecursively(hintVisible);
        }
        PlayerUI.SetActiveRecursively(Camera.CheckVisible(player.transform.position));

        int validCount = 0;
        // Touches beyond the second are counted but not stored, so with three touches validCount
        // is 3 and neither rotation nor zoom runs.
        for (int i = 0; i < UICamera.touchCount; i++)
        {
            UICamera.MouseOrTouch touch = UICamera.GetTouch(i);
            if (touch.current == gameObject)
            {
                if (validCount < 2)
                    touches[validCount] = touch;
                validCount++;
            }
        }

        if (validCount == 2)
        {
         
        }
        else if (validCount == 1 && Drag == DragType.Rotate)
        {
            Camera.Position.x += touches[0].delta.x * Speed.x;
            Camera.Position.y += touches[0].delta.y * Speed.y;
            Camera.Position.y = Mathf.Clamp(Camera.Position.y, Clamp.x, Clamp.y);
        }
        if (validCount != 2)
        {
            zoomable = false;
        }

        // Zoom compares against the distance stored on the previous frame, so the first frame with
        // two touches only records lastDis. After that, spreading the fingers by 20 with
        // orthoZoomSpeed 0.5 lowers Distance by 10, clamped to MinDist and MaxDist.
        if (zoomable)
        {
            float newDis = Vector2.Distance(touches[0].pos, touches[1].pos);
            float deltaMagnitudeDiff = newDis - lastDis;
            Camera.Distance = Mathf.Clamp(Camera.Distance - deltaMagnitudeDiff * orthoZoomSpeed, MinDist, MaxDist);
        }
        if (validCount == 2)
        {
            zoomable = true;
            lastDis = Vector2.Distance(touches[0].pos, touches[1].pos);
        }
    }
}
