// Stand-in for NGUI (third-party Unity UI asset): UISprite (keeps its sprite name, atlas and fill) and UIAtlas (the atlas it names).
using UnityEngine;

public class UISprite : UIWidget
{
    public UIAtlas atlas;
    public string spriteName;
    public float fillAmount = 1f;
}

public class UIAtlas : MonoBehaviour
{
}
