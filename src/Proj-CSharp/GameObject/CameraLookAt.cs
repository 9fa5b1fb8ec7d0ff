/*
 * Keeps the camera at the offset from Target it had in Awake, optionally pinning its height to the
 * starting y.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class CameraLookAt : MonoBehaviour
{
    public Transform Target;
    public bool FixedHeight;
    private Vector3 _direct;
    private float height;
    void Awake()
    {
        _direct = transform.position - Target.position;
        height = transform.position.y;
    }
    void Update()
    {
        var pos = _direct + Target.position;
        if (FixedHeight)
        {
            // With FixedHeight the target's vertical motion is ignored.
            pos.y = height;
        }
        transform.position = pos;
    }
}
