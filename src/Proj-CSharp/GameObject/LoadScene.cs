/*
 * Loads Scene once per component, either synchronously or asynchronously; the synchronous path
 * first calls Dll.Instance.Exit when Native is set.
 */
using UnityEngine;

public class LoadScene : MonoBehaviour {
    public string Scene;
    public bool Async;
    public bool Native;
    

    private bool _isLoading;
	private AsyncOperation _op;
    public void Load()
    {
        // _isLoading is never cleared here, so later calls on the same instance do nothing.
        if (_isLoading) return;
        _isLoading = true;
        if (!Async)
        {
            if (Native)
            {
                Dll.Instance.Exit();
            }
            Application.LoadLevel(Scene);
        }
        else
        {
            _op = Application.LoadLevelAsync(Scene);
        }
    }
}
