// Stand-in for NGUI (third-party Unity UI asset): UIPanel (a marker here: nothing is drawn), UIScrollView (moves its content) and UIStretch (keeps its relative size).
using UnityEngine;

public class UIPanel : MonoBehaviour
{
}

public class UIScrollView : MonoBehaviour
{
    public float scrollWheelFactor = 0.25f;

    Vector3 mStart;

    void Awake()
    {
        mStart = transform.localPosition;
    }

    // Back to where the content started (NGUI: the top-left corner).
    public void ResetPosition()
    {
        transform.localPosition = mStart;
    }

    public void Scroll(float delta)
    {
        transform.localPosition += new Vector3(0f, -delta * scrollWheelFactor, 0f);
    }
}

public class UIStretch : MonoBehaviour
{
    public Vector2 relativeSize = Vector2.one;
}
