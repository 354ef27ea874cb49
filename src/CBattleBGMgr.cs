/*
 * Component that swaps a SpriteRenderer's background among fixed sprites, chosen by name.
 */
using UnityEngine;


public class CBattleBGMgr : MonoBehaviour {
    /// <summary>
    /// 背景Render
    /// </summary>
    public SpriteRenderer renderer;
    public Sprite[] backGroup;

    /// <summary>
    /// Null or empty selects the first sprite. Otherwise names are compared by hash code, the last
    /// match wins, and no match leaves the sprite unchanged.
    /// </summary>
    public void SetBackGroup(string name)
    {
        if (string.IsNullOrEmpty(name))
        {
            renderer.sprite = backGroup[0];
        }
        else
        {
            foreach (Sprite sprinte in backGroup)
            {
                if (sprinte.name.GetHashCode() == name.GetHashCode())
                {
                    renderer.sprite = sprinte;
                }
            }

        }
    }
}
