/*
 * Toggles the PersonCamera's FirstPerson flag on each click of the attached button.
 */
using Libs;
using Libs.Unity.Attributes;
using UnityEngine;

[RequireComponent(typeof(UIButton))]
public class CameraChange : YcBehaviour
{
	private UIButton button;
	[MonoBean]
	private PersonCamera _camera;

	public void Start()
	{
		button = GetComponent<UIButton>();
		button.onClick.Add(new EventDelegate(delegate
		{
			_camera.FirstPerson = !_camera.FirstPerson;
		}));
	}
}
