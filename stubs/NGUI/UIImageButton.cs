// Stands in for NGUI's UIImageButton: a button that shows its normal or disabled sprite on its target.
using UnityEngine;

public class UIImageButton : UIButtonColor
{
    public UISprite target;
    public string normalSprite;
    public string disabledSprite;

    public override bool isEnabled
    {
        get
        {
            return base.isEnabled;
        }
        set
        {
            base.isEnabled = value;
            UpdateImage();
        }
    }

    protected void UpdateImage()
    {
        if (target != null)
        {
            target.spriteName = isEnabled ? normalSprite : disabledSprite;
        }
    }
}
