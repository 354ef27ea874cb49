// Stands in for NGUI's UISpriteAnimation: steps its sprite through the atlas sprites named namePrefix..., then calls complate when it does not loop.
using System.Collections.Generic;
using UnityEngine;

public class UISpriteAnimation : MonoBehaviour
{
    public delegate void OnComplate();

    public int framesPerSecond = 30;
    public string namePrefix = "";
    public bool loop = true;
    public bool realMakePixelPerfect = true;
    public OnComplate complate;
    List<string> m_listFrame = new List<string>();
    string m_strListPrefix;
    int m_nIndex;
    float m_fDelta;
    bool m_bActive = true;

    public bool isPlaying
    {
        get
        {
            return enabled && m_bActive;
        }
    }

    // Plays again from the first frame.
    public void Reset()
    {
        m_bActive = true;
        m_fDelta = 0f;
        m_strListPrefix = null;
    }

    // The frames are the atlas sprites whose names start with namePrefix, in name order; a new prefix starts over at the first.
    protected void Update()
    {
        if (!m_bActive || framesPerSecond <= 0)
        {
            return;
        }
        if (m_strListPrefix != namePrefix)
        {
            BuildList();
            ShowFrame();
            return;
        }
        m_fDelta += Time.deltaTime;
        float fRate = 1f / framesPerSecond;
        if (m_fDelta < fRate)
        {
            return;
        }
        m_fDelta -= fRate;
        if (++m_nIndex < m_listFrame.Count)
        {
            ShowFrame();
        }
        else if (loop && m_listFrame.Count > 0)
        {
            m_nIndex = 0;
            ShowFrame();
        }
        else
        {
            m_bActive = false;
            if (complate != null)
            {
                complate();
            }
        }
    }

    void BuildList()
    {
        m_strListPrefix = namePrefix;
        m_nIndex = 0;
        m_listFrame.Clear();
        UISprite sprite = GetComponent<UISprite>();
        if (sprite != null && sprite.atlas != null)
        {
            foreach (string strName in sprite.atlas.m_listSpriteName)
            {
                if (strName.StartsWith(namePrefix))
                {
                    m_listFrame.Add(strName);
                }
            }
            m_listFrame.Sort(string.CompareOrdinal);
        }
    }

    void ShowFrame()
    {
        UISprite sprite = GetComponent<UISprite>();
        if (sprite == null || m_nIndex >= m_listFrame.Count)
        {
            return;
        }
        sprite.spriteName = m_listFrame[m_nIndex];
        if (realMakePixelPerfect)
        {
            sprite.MakePixelPerfect();
        }
    }
}
