/*
 * Shows a live performance readout in the UILabel on this object. A coroutine runs while the
 * component is enabled and stopped when it is disabled. On each interval of frequency seconds it
 * measures the frame rate and rewrites the label. Every fifth frame, Update refreshes a count of
 * visible mesh renderers under the root transform and their summed vertices. The coroutine only
 * reads those two fields, so the label shows the latest sampled counts.
 */
using UnityEngine;
using System.Collections;
using Libs;
using Libs.Unity.Attributes;

public class FPSDisplay : YcBehaviour
{

    private UILabel label;
    [MonoBean]
    private RenderManager manager;

    //设置刷新频率
    public float frequency = 0.5f;

    public int FramesPerSec { get; protected set; }

    protected override void Awake()
    {
        base.Awake();
        label = GetComponent<UILabel>();
    }

    //在打开时启动
    void OnEnable()
    {
        // Started by name so that OnDisable can stop it with the matching string.
        StartCoroutine("Fps");
    }

    //在关闭时停止
    void OnDisable()
    {
        StopCoroutine("Fps");
    }

    private int _drawcall;
    private int _vertexCount;

    private int skip;

    private void Update()
    {
        skip++;
        // Rescans only when skip is a multiple of 5; between scans the two counters keep their
        // last values.
        if(skip % 5 == 0){
            _drawcall = 0;
            _vertexCount = 0;
            foreach (var renderer in transform.root.GetComponentsInChildren<MeshRenderer>())
            {
                if (renderer.isVisible)
                {
                    _drawcall++;
                    _vertexCount += renderer.GetComponent<MeshFilter>().mesh.vertexCount;
                }
            }
        }
        
    }

    IEnumerator Fps()
    {
        // Each pass samples the frame count and real time, waits, then divides: 30 frames over 0.5
        // s gives 60 FPS and 0.5*1000/30 ≈ 16.67 ms per frame. Elapsed time comes from the
        // real-time clock rather than the requested wait.
        for (; ; )
        {
            //缓存积累帧数
            int lastFrameCount = Time.frameCount;
            //记录当前时间点
            float lastTime = Time.realtimeSinceStartup;
            //等待设置的目标频率
            yield return new WaitForSeconds(frequency);
            //得到两个时间点的间隔秒数
            float elapTime = Time.realtimeSinceStartup - lastTime;
            //计算出过去的帧数
            int elapFrame = Time.frameCount - lastFrameCount;
            //根据这个时间和帧数计算每帧时间
            //转换成String类型，其中参数代表小数位数
            FramesPerSec = Mathf.RoundToInt(elapFrame/ elapTime);
            label.text =
                string.Format("Level: {0}, " +
                              "Frame: {1:##.00}ms, FPS: {2} | " +
                              "{3}:{4}\n", RenderManager.QualityLevel, elapTime * 1000.0f / elapFrame, FramesPerSec,
                    Screen.currentResolution.width, Screen.currentResolution.height)
                + string.Format("CPU:{0}, Core{1} GPU:{2} \n MEM:{4}MB\nDpi:{5}\nRenderer:{6} Vertex:{7}", SystemInfo.processorType,
                    SystemInfo.processorCount, SystemInfo.graphicsDeviceName, SystemInfo.graphicsPixelFillrate,
                    SystemInfo.systemMemorySize, Screen.dpi, _drawcall, _vertexCount)
                ;
        }
    }

}
