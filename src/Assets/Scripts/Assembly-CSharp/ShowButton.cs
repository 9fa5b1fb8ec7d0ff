/*
 * On click, activates a target: Object when ObjectName is empty, otherwise the object found by
 * that name. It then optionally moves the target under the object named ParentName.
 */
using UnityEngine;

[RequireComponent(typeof(UIButton))]
public class ShowButton : MonoBehaviour
{
	public GameObject Object;

	public string ParentName;

	public string ObjectName;

	private UIButton _button;

	private void Start()
	{
		_button = GetComponent<UIButton>();
		_button.onClick.Add(new EventDelegate(Show));
	}

	private void CheckVaild()
	{
		if (Object != null && ObjectName != null)
		{
			MyDebuger.Debuger.LogError("Error");
		}
	}

	public void Show()
	{
		GameObject target;
		if (string.IsNullOrEmpty(ObjectName))
		{
			target = Object;
		}
		else
		{
			// GameObject.Find sees only active objects, so the fallback searches the whole
			// hierarchy under the root, inactive objects included.
			target = GameObject.Find(ObjectName) ?? System.Array.Find(transform.root.GetComponentsInChildren<Transform>(true), t => t.name == ObjectName).gameObject;
			MyDebuger.Debuger.Log(ObjectName + target);
		}
		target.SetActiveRecursively(true);
		if (!string.IsNullOrEmpty(ParentName))
		{
			target.transform.parent = GameObject.Find(ParentName).transform;
		}
	}
}
