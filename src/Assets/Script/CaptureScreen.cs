/*
 * On Start, renders the assigned Camera into a new 512-pixel ARGB32 cubemap and writes each of its
 * six faces as a PNG to a fixed path on drive D. One Texture2D the size of a face is reused for
 * all six faces. The cubemap field is replaced in Start, so any value set in the inspector is
 * discarded.
 */
using UnityEngine;
using System.IO;

public class SkyboxCapture : MonoBehaviour {
	
	public Camera Camera;
	public Cubemap cubemap;
	
	// Use this for initialization
	void Start () {
	    cubemap = new Cubemap(512, TextureFormat.ARGB32, false);
	    Camera.RenderToCubemap(cubemap);
	    // SetPixels overwrites the whole texture each time, so this one buffer can be filled face
	    // after face before each is encoded.
	    Texture2D texNegativeX = new Texture2D(cubemap.width, cubemap.height);
	    texNegativeX.SetPixels(cubemap.GetPixels(CubemapFace.NegativeX));
	    File.WriteAllBytes("d:\\NegativeX.png", texNegativeX.EncodeToPNG());
	    texNegativeX.SetPixels(cubemap.GetPixels(CubemapFace.NegativeY));
	    File.WriteAllBytes("d:\\NegativeY.png", texNegativeX.EncodeToPNG());
	    texNegativeX.SetPixels(cubemap.GetPixels(CubemapFace.NegativeZ));
	    File.WriteAllBytes("d:\\NegativeZ.png", texNegativeX.EncodeToPNG());
	    texNegativeX.SetPixels(cubemap.GetPixels(CubemapFace.PositiveX));
	    File.WriteAllBytes("d:\\PositiveX.png", texNegativeX.EncodeToPNG());
	    texNegativeX.SetPixels(cubemap.GetPixels(CubemapFace.PositiveY));
	    File.WriteAllBytes("d:\\PositiveY.png", texNegativeX.EncodeToPNG());
	    texNegativeX.SetPixels(cubemap.GetPixels(CubemapFace.PositiveZ));
	    File.WriteAllBytes("d:\\PositiveZ.png", texNegativeX.EncodeToPNG());
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
