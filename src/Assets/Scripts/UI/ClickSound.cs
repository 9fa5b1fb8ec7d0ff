/*
 * Looks up the named clip in the shared Sounds table in Start and assigns it as the clip of the
 * required UIPlaySound component.
 */
using System;
using Libs;
using Libs.Unity.Attributes;
using Libs.Unity;
using UnityEngine;
using Voxel;
using Object = UnityEngine.Object;
[RequireComponent( typeof(UIPlaySound) )]
public class ClickSound : YcBehaviour
{
	private AudioClip _clip;
	private UIPlaySound _source;
	[MonoBean]
	private Sounds _sounds;

	public string Sound = "system_button";

	void Start()
	{
		_clip = _sounds.clip[Sound];
		_source = GetComponent<UIPlaySound>();
		_source.audioClip = _clip;
	}
}
