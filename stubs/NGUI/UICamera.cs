// Stand-in for NGUI (third-party Unity UI asset): UICamera, the touch state NGUI keeps while it sends OnPress/OnDragStart/OnDrag/OnDragEnd/OnClick.
// There is no screen to raycast: the host says which object is under the finger (ProcessTouch) or sends a message itself (Notify).
using System.Collections.Generic;
using UnityEngine;

public class UICamera : MonoBehaviour
{
    public class MouseOrTouch
    {
        public Vector2 pos;
        public Vector2 delta;
        public Vector2 totalDelta;
        public Camera pressedCam;
        public GameObject current;
        public GameObject pressed;
        public bool dragStarted;
    }

    public static Camera currentCamera;
    public static MouseOrTouch currentTouch;
    public static int currentTouchID = -1;
    public static float touchClickThreshold = 40f;

    static readonly Dictionary<int, MouseOrTouch> mTouches = new Dictionary<int, MouseOrTouch>();

    // Like NGUI, whose cameras set currentCamera while they process input each frame.
    void Awake()
    {
        if (!currentCamera)
            currentCamera = GetComponent<Camera>();
    }

    public static int touchCount
    {
        get
        {
            int count = 0;
            foreach (MouseOrTouch touch in mTouches.Values)
            {
                if (touch.pressed != null)
                    ++count;
            }
            return count;
        }
    }

    // Touch ids are the fingers' ids; NGUI gives the mouse buttons -1, -2, -3. A new id gets a new touch.
    public static MouseOrTouch GetTouch(int id)
    {
        MouseOrTouch touch;
        if (!mTouches.TryGetValue(id, out touch))
        {
            touch = new MouseOrTouch();
            mTouches.Add(id, touch);
        }
        return touch;
    }

    public static void RemoveTouch(int id)
    {
        mTouches.Remove(id);
    }

    public static void Notify(GameObject go, string funcName, object obj)
    {
        if (NGUITools.GetActive(go))
            go.SendMessage(funcName, obj, SendMessageOptions.DontRequireReceiver);
    }

    // One input event of touch id at screen point pos, go being the object under it (null: none), turned into
    // messages as NGUI does: press -> OnPress(true); move while pressed -> OnDragStart once, then OnDrag(delta);
    // release -> OnDragEnd if dragged, OnPress(false), and OnClick when released over the pressed object within
    // touchClickThreshold pixels of where it was pressed. An object whose collider is disabled catches no press.
    public static void ProcessTouch(int id, GameObject go, Vector2 pos, bool pressed, bool unpressed)
    {
        MouseOrTouch touch = GetTouch(id);
        currentTouchID = id;
        currentTouch = touch;
        touch.delta = pressed ? Vector2.zero : pos - touch.pos;
        touch.pos = pos;
        touch.current = go;
        if (pressed)
        {
            Collider col = go != null ? go.GetComponent<Collider>() : null;
            touch.pressed = col == null || col.enabled ? go : null;
            touch.pressedCam = currentCamera;
            touch.totalDelta = Vector2.zero;
            touch.dragStarted = false;
            Notify(touch.pressed, "OnPress", true);
        }
        else if (touch.pressed != null && touch.delta != Vector2.zero)
        {
            touch.totalDelta += touch.delta;
            if (!touch.dragStarted)
            {
                touch.dragStarted = true;
                Notify(touch.pressed, "OnDragStart", null);
            }
            Notify(touch.pressed, "OnDrag", touch.delta);
        }
        if (unpressed)
        {
            GameObject target = touch.pressed;
            if (touch.dragStarted)
                Notify(target, "OnDragEnd", null);
            Notify(target, "OnPress", false);
            if (target == go && touch.totalDelta.magnitude < touchClickThreshold)
                Notify(target, "OnClick", null);
            touch.pressed = null;
            RemoveTouch(id);
        }
        currentTouch = null;
    }
}
