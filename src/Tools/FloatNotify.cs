/*
 * Shows a text notice that hides itself duration seconds after the last ShowNotify call.
 */
using UnityEngine;

public class FloatNotify : SingletonScript<FloatNotify>
{
    public float duration;
    public UILabel fotifyContext;
    /// <summary>
    /// Starting at 100 means any duration under 100 s hides the object on its first Update.
    /// </summary>
    private float time = 100f;
    public void ShowNotify(string context)
    {
        fotifyContext.text = context;
        gameObject.SetActiveRecursively(true);
        time = 0f;
    }
    void Update()
    {
        time += Time.deltaTime;
        if (time > duration && gameObject.active)
        {
            gameObject.SetActiveRecursively(false);
        }
    }
}
