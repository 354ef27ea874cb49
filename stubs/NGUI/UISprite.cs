// Stands in for NGUI's UISprite: holds the sprite's name and atlas.
public class UISprite : UIBasicSprite
{
    public UIAtlas atlas;
    public string spriteName;
}
