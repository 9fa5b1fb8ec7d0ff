using UnityEngine;

// A component that BuildingDisplayer keeps a reference to; nothing reads it.
public class CubeGrid : MonoBehaviour
{
}
