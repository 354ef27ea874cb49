using System;
using UnityEngine;

// One sprite of a SpriteAtlas: its name and its rect, pivot and pixels per unit in the texture.
[Serializable]
public class SpriteData
{
    public string mName;
    public Rect mRect;
    public Vector2 mPivot;
    public float mUnit;
}
