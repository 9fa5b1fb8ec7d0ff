/*
 * Indexes the inspector clip list by clip name and applies the saved sound preference to the
 * global listener volume.
 */
using UnityEngine;
using System.Collections.Generic;

public class Sounds : MonoBehaviour {
	
	public List<AudioClip> ClipList;
	
	[HideInInspector]
	public Dictionary<string,AudioClip> clip = new Dictionary<string, AudioClip>();
	
	void Awake() {
		
		// A later clip with the same name replaces the earlier one in the dictionary.
		foreach (AudioClip _clip in ClipList) {
			
			clip[_clip.name] = _clip;
		}
	}
	
	void OnEnable (){
		
		// The stored int becomes the volume, so 1 (the default) plays at full volume and 0 mutes.
		AudioListener.volume = Pref.GetInt("Sound",1);
	}
	
}
