/*
 * Plays a named sprite animation on the attached SpriteAtlas, initializing the atlas and setting
 * it to loop.
 */
using UnityEngine;

[RequireComponent (typeof (SpriteAtlas))]
public class SGSprite : MonoBehaviour
{
    public SpriteAtlas atlas;
    
    public string SpriteName =  string.Empty;

    public void RenderSprite()
    {
        atlas.Initialize();
        atlas.Play = SpriteName;
        atlas.Loop = true;
    }
}
