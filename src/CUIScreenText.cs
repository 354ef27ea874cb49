/*
 * Shows queued text lines as a four-line rolling feed. AddLog enqueues a line, and Update moves
 * one queued line into label 3 at most every 0.5 s, or every 0.27 s once more than 8 are waiting,
 * while the older texts shift toward label 0. After each shift, ResetPos snaps the labels back to
 * the positions taken in Start, and for 0.3 s they slide up by up to 45 units. Each label fades by
 * its own schedule keyed on m_ShowTime; label 0 fades over 2 s, scaled by the alpha its text had
 * in label 1.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CUIScreenText : MonoBehaviour 
{
    /// <summary>
    /// Index 3 receives each new line and index 0 holds the oldest; Start and Update index all
    /// four.
    /// </summary>
    public UILabel[]	m_UILabel = new UILabel[4];

    /// <summary>
    /// Arrival time of each label's text; it shifts along with the text.
    /// </summary>
    float[]		m_ShowTime;
    Vector3[]	m_ScreenPos;
    Queue<string>		m_Queue = new Queue<string>();

    const float TARGETPOS_Y = 10.0f;
    const int m_nMaxLabelCount = 4;

    /// <summary>
    /// m_LastMoveSpace is the slide already applied since the last reset. m_LastAlphaRatio is label
    /// 1's current alpha, and m_TureAlphaRatio snapshots it for label 0 on each shift.
    /// m_OverStepTime is when label 0's fade began, with 0 meaning it has not started.
    /// </summary>
    private float	m_LastAddTime;
    private float	m_LastMoveSpace;
    private float	m_LastAlphaRatio;
    private float	m_TureAlphaRatio;
	
    private float m_OverStepTime;

    void Start()
    {
        m_ScreenPos = new Vector3[m_nMaxLabelCount];
        m_ShowTime  = new float[m_nMaxLabelCount];
        m_LastAddTime = 0;

        if (m_UILabel == null)
        {
            Debug.LogError("Init the Screen Text label failed!");
            return;
        }

        for(int i=0; i<m_nMaxLabelCount; i++)
        {
            m_ShowTime[i] = 0;
            m_ScreenPos[i] = m_UILabel[i].transform.localPosition;
            m_UILabel[i].text = string.Empty;
        }
    }
	
    // Update is called once per frame
    void Update () 
    {
        if (m_UILabel == null)
        {
            Debug.Log("Screen text not init!");
            return;
        }

        float time = Time.time;

        if (m_Queue.Count > 0)
        {
            float addValue = 0.5f;
            // The shorter interval drains a long backlog faster.
            if (m_Queue.Count > 8)
                addValue = 0.27f;
            if (time - m_LastAddTime > addValue)
            {
                m_UILabel[0].text = m_UILabel[1].text;
                m_UILabel[1].text = m_UILabel[2].text;
                m_UILabel[2].text = m_UILabel[3].text;
                m_UILabel[3].text = m_Queue.Dequeue();

                m_ShowTime[0] = m_ShowTime[1];
                m_ShowTime[1] = m_ShowTime[2];
                m_ShowTime[2] = m_ShowTime[3];
                m_ShowTime[3] = time;
                // The text moving from label 1 to label 0 keeps the alpha it had reached.
                m_TureAlphaRatio = m_LastAlphaRatio;

                m_LastAddTime = time;
                m_LastAlphaRatio = 1.0f;

                m_OverStepTime = 0.0f;
                ResetPos();
                m_LastMoveSpace = 0.0f;
            }
            else
            {
                //从最后一个标签开始过渡
                if (time - m_LastAddTime < 0.3f)
                {
                    // Only the gap since the last frame is added. For example, 0.15 s after a
                    // shift the total is 22.5 units, and if 15 were already applied, 7.5 more are
                    // added.
                    float moveValue = time - m_LastAddTime;
                    float ratio = moveValue / 0.3f;
                    float space = ratio * 45;

                    if (m_LastMoveSpace == 0.0f)
                    {
                        m_LastMoveSpace = ratio * 45;
                        for (int i = 0; i < m_nMaxLabelCount; i++ )
                        {
                            Vector3 cur = m_UILabel[i].gameObject.transform.localPosition;
                            cur.y += space;
                            m_UILabel[i].gameObject.transform.localPosition = cur;
                        }
                    }
                    else
                    {
                        for (int i = 0; i < m_nMaxLabelCount; i++)
                        {
                            Vector3 cur = m_UILabel[i].gameObject.transform.localPosition;
                            cur.y += (space - m_LastMoveSpace);
                            m_UILabel[i].gameObject.transform.localPosition = cur;
                        }
                        m_LastMoveSpace = space;
                    }  

                    // The top label's text is cleared once it rises to y 10 or above.
                    if (m_UILabel[0].gameObject.transform.localPosition.y >= TARGETPOS_Y)
                        m_UILabel[0].text = string.Empty;
                }
            }
            
        }
        else
        {
            // Tracks the clock while idle, so a line added to an empty queue appears about 0.5 s
            // later.
            m_LastAddTime = time;
        }

       //标签0渐隐  1渐隐    2渐隐
        //标签1完全显示    2完全显示    3渐现
        if (!string.IsNullOrEmpty(m_UILabel[3].text))
        {
            // The alpha rises as elapsed/0.5 for the first second, then follows (3 − 2·elapsed)/3
            // floored at 0, for example 0.33 at 1 s and 0 from 1.5 s. The text is cleared after 3
            // s.
            if (time - m_ShowTime[3] < 1.0f)
            {
                float fElapsed = time - m_ShowTime[3];
                float show = fElapsed / 0.5f;
                m_UILabel[3].color = new Color(0xF9 / 255.0f, 0xCA / 255.0f, 0x27 / 255.0f, show);
            }
            else if (time - m_ShowTime[3] <= 3)
            {
                float fElapsed = time - m_ShowTime[3];
                float show = Mathf.Max((3 - fElapsed * 2.0f) / 3.0f, 0);
                m_UILabel[3].color = new Color(0xF9 / 255.0f, 0xCA / 255.0f, 0x27 / 255.0f, show);
            }
            else if (time - m_ShowTime[3] > 3)
            {
                m_UILabel[3].text = string.Empty;
            }
        }

        if (!string.IsNullOrEmpty(m_UILabel[2].text))
        {
            if (time - m_ShowTime[2] > 3.0f)
            {
                m_UILabel[2].text = string.Empty;
            }
            else
            {
                float fElapsed = time - m_ShowTime[2];
                float show = Mathf.Max((3 - fElapsed * 2.0f) / 3.0f, 0);
                m_UILabel[2].color = new Color(0xF9 / 255.0f, 0xCA / 255.0f, 0x27 / 255.0f, show);
            }
        }

        if (!string.IsNullOrEmpty(m_UILabel[1].text))
        {
            if (time - m_ShowTime[1] > 3.0f)
            {
                m_UILabel[1].text = string.Empty;
                // Reset to full alpha so the next snapshot is not dimmed by a cleared label.
                m_LastAlphaRatio = 1.0f;
            }
            else
            {
                float fElapsed = time - m_ShowTime[1];
                float show = Mathf.Max((3 - fElapsed * 2.0f) / 3.0f, 0);
                m_LastAlphaRatio = show;
   
                m_UILabel[1].color = new Color(0xF9 / 255.0f, 0xCA / 255.0f, 0x27 / 255.0f, show);
            }
        }

        //渐隐到结束
        if (!string.IsNullOrEmpty(m_UILabel[0].text))
        {
            if (m_OverStepTime == 0)
                m_OverStepTime = time;
            if (time - m_OverStepTime < 2.0f)
            {
                float fElapsed = time - m_OverStepTime;
                // Example: 1 s into the fade with a snapshot of 0.4 gives an alpha of 0.5 × 0.4 =
                // 0.2.
                float show = (2 - fElapsed) / 2.0f;
              
                m_UILabel[0].color = new Color(0xF9 / 255.0f, 0xCA / 255.0f, 0x27 / 255.0f, show * m_TureAlphaRatio);
            }
            else
            {
                m_UILabel[0].text = string.Empty;
                m_OverStepTime = 0.0f;
            }
        }
    }

    void ResetPos()
    {
        for (int i = 0; i < m_nMaxLabelCount; i++)
        {
            m_UILabel[i].gameObject.transform.localPosition = m_ScreenPos[i];
        }
    }

    /// <summary>
    /// The queue has no size limit.
    /// </summary>
    public void AddLog(string strText)
    {
        m_Queue.Enqueue(strText);
    }
    
}
