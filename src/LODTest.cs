/*
 * While Test is on, steps RenderManager.QualityLevel once every 60 frames, wrapping modulo
 * MaxQualityLevel: with a maximum of 4, Level runs 0, 1, 2, 3, 0.
 */
using Libs;
using Libs.Unity.Attributes;
using UnityEngine;

public class LODTest : YcBehaviour
{
    [MonoBean]
    private RenderManager manager;

    public int Level;
    public bool Test = true;

    public void Update()
    {
        if (!Test)
        {
            return;
        }
        if (Time.frameCount % 60 == 0)
        {
            Level++;
            Level %= RenderManager.MaxQualityLevel;
            RenderManager.QualityLevel = Level;
        }
    }
}
