/*
 * Eases the object's rotation toward the Rotation target every frame, starting from the camera's
 * own rotation.
 */
using UnityEngine;

public class SmoothCamera : MonoBehaviour
{
    private Camera _camera;
    public float Damping = 6;
    public Quaternion Rotation;

    private void Start()
    {
        _camera = GetComponent<Camera>();
        Rotation = _camera.transform.rotation;
    }

    private void LateUpdate()
    {
        // Each frame covers a fraction deltaTime × Damping of the remaining angle, about 0.1 at 60
        // fps with Damping 6.
        transform.rotation = Quaternion.Slerp(transform.rotation, Rotation, Time.deltaTime * Damping);
    }
}
