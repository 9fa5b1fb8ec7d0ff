// Stand-in for NGUI (third-party Unity UI asset): UILabel (keeps its text, effect and alignment) and NGUIText's alignment.
using UnityEngine;

public class UILabel : UIWidget
{
    public enum Effect
    {
        None,
        Shadow,
    }

    public Effect effectStyle;
    public NGUIText.Alignment alignment;

    [SerializeField]
    string mText = "";

    public string text
    {
        get { return mText; }
        set { mText = value ?? ""; }
    }
}

public static class NGUIText
{
    public enum Alignment
    {
        Left,
        Center,
    }
}
