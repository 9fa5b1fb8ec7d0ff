/*
 * Makes this camera redraw the Target camera's layers with OutlineShader. It copies Target's
 * culling mask once, and copies Target's viewport rect and scaled orthographic size whenever the
 * rects differ.
 */
using UnityEngine;
public class Outline : MonoBehaviour {
	
	public float scale;
	
	public Shader OutlineShader;
	
	public Camera Target;
	
	Material _material;
	
	Camera _camera;
	
	void Start(){
		_camera = GetComponent<Camera>();
		_camera.cullingMask = Target.cullingMask;
	}

	void Update(){
		
		_camera.SetReplacementShader(OutlineShader,string.Empty);
		if(_camera.rect != Target.rect){
			_camera.rect = Target.rect;
			// The size is recomputed only on a rect change; for example, scale 1.05 and a Target
			// size of 10 give 10.5.
			_camera.orthographicSize = scale*Target.orthographicSize;
		}

	}
}
