/*
 * Base list item that passes its Index to the OnSelect delegate when clicked.
 */
using UnityEngine;

public class SelectItem : MonoBehaviour
{
    public delegate void LevelSelect(int index);
    public LevelSelect OnSelect;
    public int Index = -1;

    public virtual void OnClick()
    {
        if (OnSelect != null) OnSelect(Index);
    }
}
