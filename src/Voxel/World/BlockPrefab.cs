/// <summary>How the native plugin draws a block: uv origins of its sprites per face (-Z, -X, -Y, +Z, +X, +Y), State 1 when opaque, or models.</summary>
public class BlockPrefab
{
    public delegate void Draw();

    public Draw draw;
    /// <summary>
    /// Twelve floats, an x,y pair per face.
    /// </summary>
    public float[] uv;
    public int State;
    public int modelCount;
    public int[] models;
}
