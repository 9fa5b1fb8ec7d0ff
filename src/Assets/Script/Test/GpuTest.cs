/*
 * Estimates a device quality level from 0 to 4, where a higher number means a weaker device. It
 * combines a timed decode, core count, memory size, screen DPI and the running average frame time.
 * Start times one Decoder.Decode call and, on devices that are not low-memory or single-core,
 * points the camera at an off-screen 1024×1024 texture. Update renders that camera 30 times a
 * frame to load the GPU, rebuilds the level, and publishes it to RenderManager.ComputeLevel and
 * the "QualityLevel" pref. Each check can only raise the level, through Mathf.Max.
 */
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class GpuTest : MonoBehaviour
{
    public WebpDecoder Decoder;
    Camera testCamera;
    RenderTexture texture;
    public UILabel Text;
    public Material GPUTest;
    /// <summary>
    /// Average frame time thresholds in seconds, in rising order; for example, avgTime 0.06 reaches
    /// Middle (0.05) but not Low (0.07), so the level becomes at least 2.
    /// </summary>
    public float VeryHigh = 0.018f;
    public float High = 0.03f;
    public float Middle = 0.05f;
    public float Low = 0.07f;
    public float VeryLow = 0.09f;
    /// <summary>
    /// Milliseconds taken by the single Decoder.Decode call in Start; Update buckets it at 1000,
    /// 2000 and 4000.
    /// </summary>
    int _cpuSingleTime;
    public float avgTime = 0;
    public int count = 0;
    public int level = 0;
    [DllImport("mc")]
    static extern int CPUBenchmark();
    void Start()
    {
        Stopwatch sw = Stopwatch.StartNew();
        Decoder.Decode();
        sw.Stop();
        _cpuSingleTime = (int)sw.ElapsedMilliseconds;
        // Low-memory or single-core devices skip creating the render target, so Update does no
        // extra renders for them.
        if (SystemInfo.systemMemorySize < 300 || SystemInfo.processorCount == 1)
        {
            level = Mathf.Max(level, 4);
        }
        else
        {
            texture = new RenderTexture(1024, 1024, 0);
            testCamera = GetComponent<Camera>();
            testCamera.targetTexture = texture;
            testCamera.enabled = false;
        }
    }
    void Update()
    {
        // The level is rebuilt from this base every frame, so a score from an earlier frame does
        // not carry over.
        level = SystemInfo.processorCount == 1 ? 4 : 0;
        if (texture != null)
        {
            // Rendering 30 times a frame adds GPU work, so Time.deltaTime, and therefore avgTime,
            // reflects GPU speed.
            for (int i = 0; i < 30; i++)
            {
                testCamera.Render();
            }
        }
        GPUTest.SetFloat("Time", Time.timeSinceLevelLoad);
        if (count == 0)
        {
            avgTime = Time.deltaTime;
        }
        else
        {
            // Running mean over all frames so far; for example, avgTime 0.04 with count 3 and a
            // new delta of 0.08 gives (0.12 + 0.08) / 4 = 0.05.
            avgTime = avgTime * count + Time.deltaTime;
            avgTime = avgTime / (count + 1);
        }
        if (SystemInfo.processorCount == 4)
        {
            level = Mathf.Max(level, 2);
        }
        if (_cpuSingleTime > 4000)
        {
            level = Mathf.Max(level, 3);
        }
        else if (_cpuSingleTime > 2000)
        {
            level = Mathf.Max(level, 2);
        }
        else if (_cpuSingleTime > 1000)
        {
            level = Mathf.Max(level, 1);
        }
        // A reported memory size of 0 skips the memory checks entirely.
        if (SystemInfo.systemMemorySize != 0)
        {
            if (SystemInfo.systemMemorySize < 300)
            {
                level = Mathf.Max(level, 4);
            }
            else if (SystemInfo.systemMemorySize < 700)
            {
                level = Mathf.Max(level, 3);
            }
            else if (SystemInfo.systemMemorySize < 1000)
            {
                level = Mathf.Max(level, 2);
            }
        }
        count++;
        if (avgTime >= VeryLow)
        {
            level = Mathf.Max(level, 4);
        }
        else if (avgTime >= Low)
        {
            level = Mathf.Max(level, 3);
        }
        else if (avgTime >= Middle)
        {
            level = Mathf.Max(level, 2);
        }
        else if (avgTime >= High)
        {
            level = Mathf.Max(level, 1);
        }
        else
        {
            level = Mathf.Max(level, 0);
        }
        // Unity reports Screen.dpi as 0 when it is unknown, and that also falls under 200, forcing
        // at least level 3.
        if (Screen.dpi < 200)
        {
            level = Mathf.Max(level, 3);
        }
        RenderManager.ComputeLevel = level;
        if (Text != null)
        {
            Text.text = string.Format("{0}:{1} CPU:{2}", level, avgTime, _cpuSingleTime);
        }
        // The level is written to the pref every frame, so the last frame before exit is the one
        // kept.
        Pref.SetInt("QualityLevel", RenderManager.ComputeLevel);
    }
    void OnDestroy()
    {
        // Releases the render texture created in Start; it is null when Start took the low-end
        // branch.
        if (texture != null)
        {
            texture.DiscardContents();
            Destroy(texture);
        }
    }
}
