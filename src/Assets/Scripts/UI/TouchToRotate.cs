/*
 * Lets the user drag to steer an angle and an elevation, which Update turns into Target's rotation
 * about axis and a position dist away from Center.
 */
using UnityEngine;

public class TouchToRotate : MonoBehaviour
{
	public Transform Target;
	public Transform Center;
	public Vector3 axis = Vector3.up;
	public float dist = 10;
	public float speed = 1;
	bool pressed = false;
	float angle = -40;
	float elevation = -0.5f;
	public bool AutoRotation = true;

	void OnPress(bool isPressed){
		pressed = isPressed;
	}

	void OnDrag(Vector2 input){
		pressed = true;
		angle -= input.x;
		// Elevation is in radians, clamped just inside ±π/2, while horizontal drag changes angle
		// in degrees.
		elevation = Mathf.Clamp( elevation+input.y*0.01f, -1.5699236f,1.5699236f );
	}

	void Update(){
		// Auto rotation runs only while not pressed, turning speed degrees per second.
		if(!pressed && AutoRotation){
			angle -= Time.deltaTime*speed;
		}
		Target.rotation = Quaternion.AngleAxis( angle, axis );
		Target.position = new Vector3( Mathf.Cos(elevation),Mathf.Sin(elevation),0 )*dist+Center.position;
	}

}
