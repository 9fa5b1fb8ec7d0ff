/*
 * Gives this object's renderer, or its particle system's renderer when it has none, a private copy
 * of the shared material with the chosen render queue. OnDestroy destroys that copy.
 */
using UnityEngine;

public class SetRenderQueue : MonoBehaviour {
	public int renderQueue = 3000;
	Material mMat;

	void Start () {
		Renderer ren = this.renderer;
		if( ren == null ){
			ParticleSystem system = GetComponent<ParticleSystem>();
			if( system != null ){
				ren = system.renderer;
			}
		}
		
		if( ren != null ){
			mMat = new Material( ren.sharedMaterial );
			mMat.renderQueue = renderQueue;
			ren.material = mMat;
		}
	}

	void OnDestroy(){
		if( mMat != null ){
			Destroy( mMat );
		}
	}
}
