using UnityEngine;

public class SingletonScript<T> : MonoBehaviour where T : SingletonScript<T>
{
    // Set when the object wakes; stays set while it is inactive.
    public static T Instance { get; private set; }

    public virtual void Awake()
    {
        Instance = (T)this;
    }
}
