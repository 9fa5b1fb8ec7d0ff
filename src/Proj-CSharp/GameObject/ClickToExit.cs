/*
 * Registers Application.Quit as the click handler of the attached UIButton at Start.
 */
using UnityEngine;

[RequireComponent(typeof(UIButton))]
public class ClickToExit : MonoBehaviour 
{
	// Use this for initialization
	void Start () 
    {
        GetComponent<UIButton>().onClick.Add(new EventDelegate(Application.Quit));
	}
}
