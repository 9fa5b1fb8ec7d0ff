/*
 * Hides its object once duration seconds have passed since Start or the last ShowLoading call,
 * which is 3 seconds with the default.
 */
using UnityEngine;

public class GameLoading : MonoBehaviour
{
    private float time;
    public float duration = 3f;
    // Use this for initialization
    void Start()
    {
        ShowLoading();
    }

    public void ShowLoading()
    {
        time = 0;
    }
    private void Update()
    {
        time += Time.deltaTime;
        if (time >= duration)
        {
            gameObject.SetActiveRecursively(false);
        }

    }
}
