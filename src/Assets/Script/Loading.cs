/*
 * Starts loading the scene named by Level, ignoring progress reports.
 */
using UnityEngine;

public class Loading : MonoBehaviour
{
	public string Level;
	void Start ()
	{
		StartCoroutine (UnityUtils.LoadLevel (Level, (f) =>
		{
		}));
	}

}
