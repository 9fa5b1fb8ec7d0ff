/*
 * Each frame shows this object's UILabel while the native isSaving call reports a save in
 * progress, and hides it otherwise.
 */
using UnityEngine;
using System.Runtime.InteropServices;

public class SavingNotify : MonoBehaviour {

    [DllImport("mc")]
    public static extern bool isSaving();

    UILabel _label;
    void Awake()
    {
        _label = GetComponent<UILabel>();
    }


    void Update()
    {
        _label.enabled = isSaving();
    }
}
