// Stands in for NGUI's UILabel: holds its text and fonts.
using UnityEngine;

public class UILabel : UIWidget
{
    public string text = "";
    public UIFont bitmapFont;
    public Font trueTypeFont;

    public UIFont font
    {
        get
        {
            return bitmapFont;
        }
        set
        {
            bitmapFont = value;
        }
    }
}
