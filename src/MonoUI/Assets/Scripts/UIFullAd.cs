using UnityEngine;

// Shows the full-screen ad of the platform.
public class UIFullAd : MonoBehaviour
{
    public void Play()
    {
        Platform.Init();
        Platform.ShowFullAd();
    }
}
