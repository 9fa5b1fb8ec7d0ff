/*
 * Empty component with no behaviour in Start or Update.
 */
using UnityEngine;

public class ItemSelector : MonoBehaviour
{
	void Start ()
	{

	}
	
	void Update ()
	{
	
	}
}
