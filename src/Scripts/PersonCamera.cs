/*
 * Orbits the camera around target, using yaw x and pitch y driven by drag or mouse input. The
 * distance is 0 in first person and thridPersonDistance in third person. The view mode is stored
 * in Pref, and a change of mode also resizes the InputControllor's ray reach and shows or hides
 * SelfBody. In third person, a voxel ray cast back from the target each frame pulls the camera in
 * front of blocking blocks. The actual distance eases toward the wanted one by at most 0.3 per
 * frame.
 */
using Libs;
using Libs.Unity.Attributes;
using UnityEngine;
using Voxel.Math;
using Voxel.World;
using System.Collections.Generic;

public class PersonCamera : YcBehaviour
{
    [MonoBean]
    private InputControllor controller;

    [MonoBean]
    private Player player;

    private bool firstPerson = true;
    public bool FirstPerson
    {
        get
        {
            return firstPerson;
        }
        set
        {
            // Equal values return before UpdateCameraState, so Start relies on its later OnEnable
            // call to apply a loaded mode that matches the initial true.
            if (firstPerson == value) return;
            Pref.SetInt("FirstPerson", value ? 1 : 0);
            if (SingletonScript<FloatNotify>.Instance)
            {
                if (value)
                {
                    SingletonScript<FloatNotify>.Instance.ShowNotify("切换到第一人称视图"); 
                }
                else
                {
                    SingletonScript<FloatNotify>.Instance.ShowNotify("切换到第二人称视图");
                }
            }
            UpdateCameraState(value);
        }
    }

    private void UpdateCameraState(bool value)
    {
        distance = (!value) ? thridPersonDistance : 0;
        firstPerson = value;
        if (!firstPerson)
        {
            // The ray starts at the camera, so in third person its reach is lengthened by the
            // camera distance to keep the player's reach the same.
            controller.RaycastDist = distance + player.RaycastDist;
        }
        else
        {
            controller.RaycastDist = player.RaycastDist;
        }
        SelfBody.SetActiveRecursively(!firstPerson);
    }

    public float thridPersonDistance = 5;
    public float RoateSpeed;

    public Transform target;
    public GameObject SelfBody;

    private float distance;
    public float xAngle = 30.0f;
    public float x = 0;
    public float y = 0;
    public float xSpeed = 250.0f;
    public float ySpeed = 120.0f;
    public float yMinLimit = -20f;
    public float yMaxLimit = 80f;
    public float sensitivity;
    public float smoothSensitivity = 5;
    private Vector2 input = Vector2.zero;

    bool _start = false;

    private void OnEnable()
    {
        // Unity calls OnEnable before Start, so the first call does nothing; Start calls it again
        // once _start is set.
        if (_start)
        {
            Vector3 angles = transform.eulerAngles;
            x = angles.y;
            // eulerAngles.x lies in 0..360, so values above yMaxLimit are read as negative pitch,
            // and xAngle is subtracted because the rotation adds it back. Example: with xAngle 30,
            // a camera tilted 10 up reads 350, giving y = 350 - 360 - 30 = -40, and -40 + 30 = -10
            // again.
            if (angles.x > yMaxLimit)
            {
                y = angles.x - 360 - xAngle;
            }
            else
            {
                y = angles.x - xAngle;
            }
            if (rigidbody)
            {
                rigidbody.freezeRotation = true;
            }
            UpdateCameraState(FirstPerson);
        } 
    }

    public void LookAt(Vector3 Target)
    {
        transform.LookAt(Target);
        // Re-reads yaw and pitch after the turn so the next UpdateCamera keeps the new facing
        // instead of snapping back.
        if (_start)
        {
            Vector3 angles = transform.eulerAngles;
            x = angles.y;
            if (angles.x > yMaxLimit)
            {
                y = angles.x - 360 - xAngle;
            }
            else
            {
                y = angles.x - xAngle;
            }
            if (rigidbody)
            {
                rigidbody.freezeRotation = true;
            }
            UpdateCameraState(FirstPerson);
        }
    }

    // 视野
    [System.Serializable]
    public class CullSetting
    {
        /// <summary>
        /// One distance per Unity layer, 32 in all; Unity treats 0 as using the camera's far clip
        /// plane.
        /// </summary>
        public float[] CullDistances = new float[32];
    }
    public CullSetting Cull;

    public void UpdateCullSetting(CullSetting setting)
    {
        Cull = setting;
        GetComponent<Camera>().layerCullDistances = Cull.CullDistances;
    }
    
    private float currentDist;

    private void Start()
    {
        sensitivity = Pref.GetFloat("Sensitivity", 0.5f);

        UpdateCullSetting(Cull);

        _start = true;
        FirstPerson = Pref.GetInt("FirstPerson", 1) != 0;
        OnEnable();
    }

    public float sen_value = 0.0f;

    protected override void LateUpdate()
    {
        base.LateUpdate();

        if (target)
        {
            UpdateCamera();
        }
    }

    void UpdateCamera(bool smooth = true)
    {
        Vector2 m_input = GetInput();
        sen_value = Settings.CalcSensitivity(sensitivity);
        // Yaw is left unbounded; pitch is clamped to yMinLimit..yMaxLimit only on the smooth path,
        // which is the default.
        x += m_input.x * xSpeed * 0.02f * sen_value;
        y -= m_input.y * ySpeed * 0.02f * sen_value;

        if (smooth)
        {
            y = ClampAngle(y, yMinLimit, yMaxLimit);
        }
        Quaternion rotation = Quaternion.Euler(y + xAngle, x, 0);

        float reNewDist = distance;
        if (!FirstPerson)
        {
            // Cast backwards from the target toward where the camera should sit.
            var ray = new Ray(target.position, -rotation.GetForwardVector());
            List<Vector3i> raycast = BlockRay.RaycastAll(ray, distance, false);
            foreach (Vector3i v in raycast)
            {
                Bounds b = v.ToBounds();
                float f;
                b.IntersectRay(ray, out f);
                // Keeps the nearest block face along the ray; the camera then backs off 0.2 and
                // never comes closer than 0.9.
                reNewDist = Mathf.Min(f, reNewDist);
            }

            reNewDist -= 0.2f;
            reNewDist = Mathf.Max(reNewDist, 0.9f);
        }
        // Steps currentDist toward reNewDist by at most 0.3: from 5 toward 2 it moves to 4.7.
        // Switching to first person glides it down to 0 the same way.
        currentDist = Mathf.Sign(reNewDist - currentDist) * Mathf.Min(Mathf.Abs(currentDist - reNewDist), 0.3f) + currentDist;
        transform.rotation = rotation;
        transform.position = rotation * new Vector3(0.0f, 0.0f, -currentDist) + target.position;
    }

    Vector2 GetInput()
    {
        if (controller != null)
        {
            // Only a drag past ClickDistThreshold turns the camera, so clicks do not rotate it;
            // otherwise input decays toward zero. Example: smoothSensitivity 5 at deltaTime 0.02
            // moves input 10% of the way each frame.
            if (controller.CurrentTouch != null && controller.CurrentTouch.totalDelta.magnitude > controller.ClickDistThreshold)
            {
                input.x = Mathf.Lerp(input.x, controller.CurrentTouch.delta.x, Time.deltaTime * smoothSensitivity);
                input.y = Mathf.Lerp(input.y, controller.CurrentTouch.delta.y, Time.deltaTime * smoothSensitivity);
            }
            else
            {
                input.x = Mathf.Lerp(input.x, 0, Time.deltaTime * smoothSensitivity);
                input.y = Mathf.Lerp(input.y, 0, Time.deltaTime * smoothSensitivity);
            }
            return input;
        }
        else
        {
            input.x = Mathf.Lerp(input.x, Input.GetAxis("Mouse X"), Time.deltaTime * smoothSensitivity);
            input.y = Mathf.Lerp(input.y, Input.GetAxis("Mouse Y"), Time.deltaTime * smoothSensitivity);
            return input;
        }
    }

    static float ClampAngle(float angle, float min, float max)
    {
        // Folds at most one full turn back toward -360..360 before clamping to the limits.
        if (angle < -360)
        {
            angle += 360;
        }
        if (angle > 360)
        {
            angle -= 360;
        }
        return Mathf.Clamp(angle, min, max);
    }
}
