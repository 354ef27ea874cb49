// Stands in for NGUI's UIWidget: colour, size and the texture/material it would draw with (nothing is drawn).
using UnityEngine;

public class UIWidget : UIRect
{
    public Color color = Color.white;
    public int width = 100;
    public int height = 100;
    public Material material;
    public Shader shader;
    public Texture mainTexture;

    public override float alpha
    {
        get
        {
            return color.a;
        }
        set
        {
            color.a = value;
        }
    }

    // Left, bottom, right and top edges around the widget's centre.
    public Vector4 drawingDimensions
    {
        get
        {
            return new Vector4(-width * 0.5f, -height * 0.5f, width * 0.5f, height * 0.5f);
        }
    }

    public virtual void MakePixelPerfect()
    {
    }
}
