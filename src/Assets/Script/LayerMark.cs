/*
 * Sets its GameObject's layer from Layer on Awake, also in the editor.
 */
using UnityEngine;

[ExecuteInEditMode]
public class LayerMark : MonoBehaviour
{
	public bool Lock = false;
	public int Layer;

	void Awake ()
	{

		gameObject.layer = Layer;
	}
}
