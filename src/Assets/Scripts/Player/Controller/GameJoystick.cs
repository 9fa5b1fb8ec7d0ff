/*
 * On-screen joystick driven by NGUI touch callbacks. A press places both knobs at the touch point,
 * and drags move Top within a radius of Bottom. FixedUpdate turns their local offset into Axis,
 * while _dragging gates Reset so the knobs snap back to Position only when idle.
 */
using System;
using UnityEngine;

public class GameJoystick : MonoBehaviour
{
    public float Radis = 50;

    public Transform Bottom;
    public Transform Top;

    [HideInInspector]
    public Vector2 Axis;
    public Action OnClickAction;
    public Transform Position;

    private int lastFingerId = -1;
    private bool _dragging;
    private int touchID;

    void OnPress(bool pressed)
    {
        if (pressed)
        {
            lastFingerId = UICamera.currentTouchID;
            var touch = UICamera.GetTouch(lastFingerId);
            var position = touch.pressedCam.ScreenToWorldPoint(touch.pos);
            Top.position = position;
            Bottom.position = position;
            _dragging = true;
        }
        else
        {
            lastFingerId = -1;
            _dragging = false;
        }
    }

    void FixedUpdate()
    {
        // Axis is the local offset divided by Radis: with Radis 50 and Top 25 units right of
        // Bottom, Axis is (0.5, 0).
        Axis = new Vector2(
            Top.localPosition.x - Bottom.localPosition.x,
            Top.localPosition.y - Bottom.localPosition.y
            ) / Radis;


        if (UICamera.GetTouch(lastFingerId) == null)
        {
            Reset();
        }
        if (!_dragging)
        {
            Reset();
        }
    }
    void Update()
    {
        if (!_dragging)
        {
            Reset();

        }
    }
    void OnDragStart()
    {
        _dragging = true;
    }
    void OnDrag(Vector2 delta)
    {
        var touch = UICamera.GetTouch(UICamera.currentTouchID);
        var position = touch.pressedCam.ScreenToWorldPoint(touch.pos);
        var result = position;
        // The limit is Radis scaled by Top's world scale, so it holds in world units; a farther
        // point is pulled back along the same direction onto that circle.
        if (Vector3.Distance(result, Bottom.position) > Radis * Top.lossyScale.x)
        {
            var direction = result - Bottom.position;
            result = direction.normalized * Radis * Top.lossyScale.x + Bottom.position;
        }


        Top.position = result;
    }

    void Reset()
    {
        // While dragging this returns at once, so the per-frame calls from Update and FixedUpdate
        // only recenter idle knobs.
        if (_dragging) return;
        Top.position = Position.position;
        Bottom.position = Position.position;
        Axis = Vector2.zero;
    }
    void OnEnable()
    {
        Reset();
    }
    void OnDisable()
    {
        // Recenters without the dragging check, so disabling always clears Axis.
        Top.position = Position.position;
        Bottom.position = Position.position;
        Axis = Vector2.zero;
    }
    void OnDragEnd()
    {
        _dragging = false;
        MyDebuger.Debuger.Log("DragEnd");
        Reset();
    }
}
