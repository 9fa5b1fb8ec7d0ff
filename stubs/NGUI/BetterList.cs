// Stand-in for NGUI (third-party Unity UI asset): BetterList, NGUI's list type with a public size.
using System.Collections.Generic;

public class BetterList<T> : List<T>
{
    public int size
    {
        get { return Count; }
    }
}
