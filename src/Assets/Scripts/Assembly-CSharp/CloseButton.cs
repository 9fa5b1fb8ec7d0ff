/*
 * Deactivates the Parent object and all its children when the attached button is clicked.
 */
using UnityEngine;

[RequireComponent(typeof(UIButton))]
public class CloseButton : MonoBehaviour
{
	public GameObject Parent;
	private UIButton _button;

	private void Start()
	{
		_button = GetComponent<UIButton>();
		_button.onClick.Add(new EventDelegate(Close));
	}

	public void Close()
	{
		Parent.SetActiveRecursively(false);
	}
}
