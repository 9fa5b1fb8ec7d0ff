/*
 * Places at most one cloud object per grid cell of Size × Scale world units. Chunks passed to
 * CreateCloud or RemoveCloud act only when both x and z are multiples of that span. The clouds
 * dictionary keys each cloud by chunk position. Init must run first: it allocates the shared
 * CloudArray, copies Threshold to Cloud, and configures the noise generator.
 */
using UnityEngine;
using System.Collections;
using Voxel.World;
using Voxel.Math;
using System.Collections.Generic;
using System.Diagnostics;
using Debug = System.Diagnostics.Debug;
using Libs;
public class CloudManager : YcBehaviour
{
    public FastNoise Noise;
    public GameObject CloudPrefab;
    public int Size = 128;
    public int Scale = 2;
    public int Height = 90;
    public float Freq = 10f;
    public float Threshold = 0.98f;
    public float Threshold2;
    public float Threshold3;
    public float Threshold4;
    /// <summary>
    /// Vertical extent of CloudArray, which Init sizes to Size × H × Size bytes: 128 × 8 × 128 =
    /// 131072 with defaults.
    /// </summary>
    public static int H = 8;
    public static byte[] CloudArray;
    public bool IsRunning = false;

    private Dictionary<Vector2, GameObject> clouds = new Dictionary<Vector2, GameObject>();
    /// <summary>
    /// It has no yield return, so StartCoroutine runs it to completion inside CreateCloud. With
    /// defaults the span is 256: a chunk at (512, -256) gets a cloud and one at (16, 0) does not.
    /// The cloud sits at Height, is stretched by Scale on x and z, is shifted back by Size/2 on
    /// both, and gets Pos equal to the position divided by Scale.
    /// </summary>
    IEnumerator GenerateCloud(Voxel.World.Chunk chunk)
    {
        int x = chunk.Position.x;
        int z = chunk.Position.y;
        int span = Size * Scale;

        if (x % span != 0 || z % span != 0)
            yield break;

        Vector2i position = chunk.Position;

        if (!clouds.ContainsKey(position))
        {
            var go = Instantiate(CloudPrefab, new Vector3(position.x, Height, position.y), Quaternion.identity) as GameObject;
            go.GetComponent<Cloud>().Manager = this;
            go.GetComponent<Cloud>().Pos = position / Scale;
            go.transform.localScale = new Vector3(Scale, 1, Scale);
            go.transform.position -= new Vector3(Size / 2f, 0, Size / 2f);
            clouds[position] = go;
            
        }
        else
        {

        }
        
    }

    public void CreateCloud(Voxel.World.Chunk chunk) 
    {
        StartCoroutine(GenerateCloud(chunk));
    }
    /// <summary>
    /// Uses the same span test as GenerateCloud, and positions with no stored cloud are ignored.
    /// </summary>
    public void RemoveCloud(Voxel.World.Chunk chunk) 
    {
        int x = chunk.Position.x;
        int z = chunk.Position.y;
        int span = Size * Scale;

        if (x % span != 0 || z % span != 0)
            return;
        if (!clouds.ContainsKey(chunk.Position)) return;
        Destroy(clouds[chunk.Position]);
        clouds.Remove(chunk.Position);
        
        
    }

	public void Init () {
        CloudArray = new byte[Size * H * Size];
        Cloud.Threshold = Threshold;
        // A fixed seed, so the cloud noise is identical on every run.
        Noise = new FastNoise(1337);
        Noise.SetFrequency(Freq);
        Noise.SetInterp(FastNoise.Interp.Hermite);
        Noise.SetNoiseType(FastNoise.NoiseType.SimplexFractal);
        Noise.SetFractalType(FastNoise.FractalType.FBM);
        Noise.SetFractalOctaves(2);

	}

    void OnDestroy() 
    {
        
    }

}
