/*
 * Keeps each GameObject listed in DontDestroy alive across scene loads, starting from Start.
 */
using UnityEngine;

public class MarkDebug : MonoBehaviour
{

    public GameObject[] DontDestroy;

    // Use this for initialization
    void Start()
    {
        foreach (var item in DontDestroy)
        {
            DontDestroyOnLoad(item);
        }

    }
}
