/*
 * Image button that keeps its enabled flag in a local field and refreshes its image whenever the
 * flag is set.
 */
using UnityEngine;


public class UIImageButtonEX : UIImageButton
{
    bool bEnabled = true;
    public override bool isEnabled
    {
        get
        {
            return bEnabled;
        }
        set
        {
            bEnabled = value;
            UpdateImage();
        }
    }
}
