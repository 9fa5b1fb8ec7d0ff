/*
 * Exposes Set, which flips a given object's active state recursively.
 */
using UnityEngine;

public class SetEnable : MonoBehaviour
{
	public void Set( GameObject obj ){
		obj.SetActiveRecursively( !obj.active );
	}
}
