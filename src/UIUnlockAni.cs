using System;
using UnityEngine;

// A level-unlock effect: when its sprite animation ends it calls onComplate with data and
// removes itself.
public class UIUnlockAni : MonoBehaviour
{
    public UISpriteAnimation m_uiAnimation;
    public object data;
    public Action<object> onComplate;

    void Start()
    {
        m_uiAnimation.complate = OnAnimationOver;
    }

    void OnAnimationOver()
    {
        if (onComplate != null)
        {
            onComplate(data);
        }
        Destroy(gameObject);
    }
}
