// Stand-in for the WebpDecoder plugin (third-party, not served by any registry): GpuTest times Decode() as the CPU
// benchmark. No WebP image is at hand, so Decode runs the per-pixel work of a lossless WebP decode on a fixed,
// generated 256x256 picture: predictor (average of left and top) and inverse subtract-green transforms into ARGB.
using UnityEngine;

public class WebpDecoder : MonoBehaviour
{
    const int Size = 256;
    readonly uint[] _pixels = new uint[Size * Size];

    public void Decode()
    {
        uint seed = 1;
        for (var y = 0; y < Size; y++)
        {
            for (var x = 0; x < Size; x++)
            {
                seed = seed * 1664525 + 1013904223;
                var i = y * Size + x;
                var pred = x > 0 && y > 0 ? Average(_pixels[i - 1], _pixels[i - Size])
                    : x > 0 ? _pixels[i - 1] : y > 0 ? _pixels[i - Size] : 0xff000000;
                _pixels[i] = AddPixels(pred, seed >> 8);
            }
        }
        for (var i = 0; i < _pixels.Length; i++)
        {
            var argb = _pixels[i];
            var green = (argb >> 8) & 0xff;
            _pixels[i] = (argb & 0xff00ff00) | ((((argb >> 16) + green) & 0xff) << 16) | ((argb + green) & 0xff);
        }
    }

    static uint Average(uint a, uint b)
    {
        return (((a ^ b) & 0xfefefefe) >> 1) + (a & b);
    }

    static uint AddPixels(uint a, uint b)
    {
        var ag = (a & 0xff00ff00) + (b & 0xff00ff00);
        var rb = (a & 0x00ff00ff) + (b & 0x00ff00ff);
        return (ag & 0xff00ff00) | (rb & 0x00ff00ff);
    }
}
