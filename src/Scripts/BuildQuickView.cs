/*
 * Keeps a sprite set to BuildingName and the object at unit scale, both checked every frame.
 */
using Libs;
using UnityEngine;

public class BuildQuickView : YcBehaviour
{
    public string BuildingName;

    public UISprite Sprite;

    void OnEnable()
    {
        Sprite.spriteName = BuildingName;
    }

    void Update()
    {
        // Assigns the sprite name only when it differs, so changes to BuildingName show up within
        // one frame.
        if (Sprite.spriteName != BuildingName)
        {
            Sprite.spriteName = BuildingName;
        }
        transform.localScale = new Vector3(1, 1, 1);
    }
}
