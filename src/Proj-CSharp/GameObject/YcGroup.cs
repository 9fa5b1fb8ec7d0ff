/*
 * Base for grouped UI objects, declaring AfterEnable and AfterDisable events.
 */
using UnityEngine;

public class YcGroup : MonoBehaviour
{
    public event System.Action AfterEnable;
    public event System.Action AfterDisable;
}
