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
			MyDebuger.Debuger.LogError((object)"Error");
		}
	}

	public void Show()
	{
		GameObject gameObject;
		if (string.IsNullOrEmpty(ObjectName))
		{
			gameObject = Object;
		}
		else
		{
			gameObject = GameObject.Find(ObjectName) ?? System.Array.Find(transform.root.GetComponentsInChildren<Transform>(true), t => t.name == ObjectName).gameObject;
			MyDebuger.Debuger.Log(ObjectName + gameObject);
		}
		gameObject.SetActiveRecursively(true);
		if (!string.IsNullOrEmpty(ParentName))
		{
			gameObject.transform.parent = GameObject.Find(ParentName).transform;
		}
	}
}
