/*
 * Shows a column of three labels fed from a queue of strings. AddLog only enqueues. Update moves
 * at most one item per interval into the bottom label and shifts older texts and their show times
 * up one slot. The interval is 0.5 s, or 0.27 s when more than eight items are waiting. Early in
 * each interval the labels glide upward, and each slot then fades on its own schedule. Texts are
 * parsed as integers, and the sign picks red or green. Start must run first, because it captures
 * the labels' home positions that ResetPos restores.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CUIDamageText : MonoBehaviour
{
	public	enum	DamageMode
	{
		Hit = 0,
		Crit,
		Heal
	}
	
	/// <summary>
	/// Label slots: index 0 holds the oldest text and the last index receives new text. The arrays
	/// below are sized by m_nMaxLabelCount, so this array needs at least that many entries.
	/// </summary>
	public	UILabel[] m_UILabel = new UILabel[3];
	
	/// <summary>
	/// Local y at which the oldest label is blanked during a glide.
	/// </summary>
	private	const float TARGETPOS_Y = 10.0f;
	private	const int	m_nMaxLabelCount = 3;

	#region space userd to add queue and do move

	private		Queue<string>	m_Queue = new Queue<string>();
	/// <summary>
	/// Time each slot's text arrived. It is shifted along with the texts.
	/// </summary>
	private		float[]			m_ShowTime;
	private		Vector3[]		m_ScreenPos;
	/// <summary>
	/// Time of the last dequeue. While the queue is empty it tracks the current time, so the first
	/// new item still waits a full interval, and the labels glide during its first 0.3 s.
	/// </summary>
	private		float			m_LastAddTime;

	/// <summary>
	/// Upward offset already applied in the current glide, so each frame adds only the difference.
	/// Zero marks a glide that has not started.
	/// </summary>
	private		float			m_LastMoveSpace;
	#endregion

	#region space used for alpha and audio

	float	m_LastAlphaRatio;	//上次结束的时候透名度
	float	m_TureAlphaRatio;	//真正的透明度

	#endregion

	CRole	role;

	void Start()
	{
        m_ScreenPos = new Vector3[m_nMaxLabelCount];
        m_ShowTime = new float[m_nMaxLabelCount];

		m_LastAddTime = 0f;

		if( m_UILabel == null )
		{
			Debug.LogError( "Init the Screen Text label failed!" );
			return;
		}

        for (int i = 0; i < m_nMaxLabelCount; ++i)
		{
			m_ShowTime[i] = 0f;
			m_ScreenPos[i] = m_UILabel[i].transform.localPosition;
			m_UILabel[i].text = string.Empty;
		}
	}

    /// <summary>
    /// Start time of slot 0's fade-out. Zero means not started, and it is reset to zero whenever a
    /// new item is shifted in.
    /// </summary>
    float m_OverStepTime;
	
	void Update()
	{
		if ( m_UILabel == null )
		{
			Debug.Log( "Screen text not init!" );
			return;
		}
		
		float curTime = Time.time;
		
		#region do move
		
		if( m_Queue.Count > 0 )
		{
            // Example: with 9 items queued, a new one is shifted in once more than 0.27 s have
            // passed since the last one.
            float _Tra = m_Queue.Count > 8 ? 0.27f : 0.5f;
			if( curTime - m_LastAddTime > _Tra )
			{
				//move need move the text 1-3
                for (int i = 1; i < m_nMaxLabelCount; ++i)
				{
					m_UILabel[i-1].text = m_UILabel[i].text;
				}
				
                m_UILabel[m_nMaxLabelCount - 1].text = m_Queue.Dequeue();
				
                for (int i = 1; i < m_nMaxLabelCount; ++i)
				{
					m_ShowTime[i-1] = m_ShowTime[i];
				}

                m_ShowTime[m_nMaxLabelCount - 1] = curTime;

				//alpha
				m_TureAlphaRatio = m_LastAlphaRatio;

				m_LastAddTime = curTime;
				m_LastAlphaRatio = 1;
                m_OverStepTime = 0;

				// The glide offsets are relative, so the labels are snapped back to their home
				// positions here to keep them from drifting upward.
				ResetPos();
				m_LastMoveSpace = 0.0f;
			}
			else if( (curTime - m_LastAddTime) < 0.3f )
			{
				//move
				float space = curTime - m_LastAddTime;
				
				float percent = space/0.3f;
				
				// Example: 0.15 s after the last addition, percent is 0.5, so the labels should
				// have risen 22.5 units in total.
				float realspace = percent * 45.0f;

                if (m_LastMoveSpace == 0)
                {
                    m_LastMoveSpace = percent * 45.0f;

                    for (int i = 0; i < m_nMaxLabelCount; ++i)
                    {
                        Vector3 pos = m_UILabel[i].gameObject.transform.localPosition;
                        pos.y += realspace;
                        m_UILabel[i].gameObject.transform.localPosition = pos;
                    }
                }
                else
                {
                    for (int i = 0; i < m_nMaxLabelCount; ++i)
                    {
                        Vector3 pos = m_UILabel[i].gameObject.transform.localPosition;
                        // Only the increment since the previous frame is added. For example, going
                        // from 22.5 to 30 moves each label 7.5 units.
                        pos.y += realspace - m_LastMoveSpace;
                        m_UILabel[i].gameObject.transform.localPosition = pos;
                    }

                    m_LastMoveSpace = realspace;
                }

				if( m_UILabel[0].gameObject.transform.localPosition.y >= TARGETPOS_Y )
				{
					m_UILabel[0].text = string.Empty;
				}
			}
		}
		else
		{
			m_LastAddTime = curTime;
		}
		
		#endregion
		
		#region process no0 text
		if( !string.IsNullOrEmpty( m_UILabel[m_nMaxLabelCount - 1].text)  )
		{
			//alpha change
			if( curTime - m_ShowTime[m_nMaxLabelCount - 1] < 1 )
			{
				//increase alpha
				float space = curTime - m_ShowTime[m_nMaxLabelCount - 1];
				
				// Alpha rises linearly, reaching 1 at 0.5 s and continuing to grow until the
				// one-second mark.
				float percent = space/0.5f;
				
				//set alpha value
				if( System.Convert.ToInt32( m_UILabel[m_nMaxLabelCount - 1].text ) >= 0 )
				{
                    m_UILabel[m_nMaxLabelCount - 1].color = new Color(1.0f, 0.0f, 0.0f, percent);
				}
				else
				{
                    m_UILabel[m_nMaxLabelCount - 1].color = new Color(0.0f, 1.0f, 0.0f, percent);
				}
			}
			else if( (curTime - m_ShowTime[m_nMaxLabelCount - 1]) <= 3.0f )
			{
				//decrease alpha
				float space = curTime - m_ShowTime[m_nMaxLabelCount - 1];
				// From 1 s to 3 s: alpha is 1/3 at 1 s, reaches 0 at 1.5 s and is clamped there.
				float alpha = Mathf.Max((3.0f - space*2)/3.0f, 0.0f);
				 
				//set alpha value
				if( System.Convert.ToInt32( m_UILabel[m_nMaxLabelCount - 1].text ) >= 0 )
				{
                    m_UILabel[m_nMaxLabelCount - 1].color = new Color(1.0f, 0.0f, 0.0f, alpha);
				}
				else
				{
                    m_UILabel[m_nMaxLabelCount - 1].color = new Color(0.0f, 1.0f, 0.0f, alpha);
				}
			}
            else if ((curTime - m_ShowTime[m_nMaxLabelCount - 1]) > 3.0f)
			{
				//need clear the last string
                m_UILabel[m_nMaxLabelCount - 1].text = string.Empty;
			}
		}
		#endregion
		
		#region process 1 text
		if( !string.IsNullOrEmpty( m_UILabel[1].text) )
		{
			//alpha change
			if( (curTime - m_ShowTime[1]) > 3.0f )
			{
				//need clear the last string
				m_UILabel[1].text = string.Empty;
				// A cleared slot 1 resets the carried ratio to full.
				m_LastAlphaRatio = 1.0f;
			}
			else
			{
				//decrease alpha
				float space = curTime - m_ShowTime[1];
				
				float alpha = Mathf.Max((3.0f - space*2)/3.0f, 0.0f);
				
				// This alpha is carried over, so when the text shifts into slot 0, that slot's
				// fade starts from this level via m_TureAlphaRatio.
				m_LastAlphaRatio = alpha;
				//set alpha value
				if( System.Convert.ToInt32( m_UILabel[1].text ) >= 0 )
				{
					m_UILabel[1].color = new Color( 1.0f, 0.0f, 0.0f, alpha );
				}
				else
				{
					m_UILabel[1].color = new Color( 0.0f, 1.0f, 0.0f, alpha );
				}
			}
		}
		#endregion
		
		#region process 0 text
		if( !string.IsNullOrEmpty( m_UILabel[0].text ) )
		{
			// The fade-out of slot 0 starts on the first frame it has text after a shift.
			if( m_OverStepTime == 0.0f )
			{
				m_OverStepTime = curTime;
			}
			
			if( (curTime - m_OverStepTime) < 2.0f )
			{
				float space = curTime - m_OverStepTime;
				
				// A linear two-second fade scaled by the carried ratio. For example, 1 s in with a
				// ratio of 0.6 gives 0.3.
				float alpha = (2.0f - space)/2.0f;
				
				// Here only strictly positive values are red, so zero shows green.
				if( System.Convert.ToInt32( m_UILabel[0].text ) > 0 )
				{
					m_UILabel[0].color = new Color( 1.0f, 0.0f, 0.0f, alpha * m_TureAlphaRatio );
				}
				else
				{
					m_UILabel[0].color = new Color( 0.0f, 1.0f, 0.0f, alpha * m_TureAlphaRatio );
				}
			}
			else
			{
				//need clear the last string
				m_UILabel[0].text = string.Empty;
				m_OverStepTime = 0.0f;
			}

		}
		#endregion
	}

	void ResetPos()
	{
        for (int i = 0; i < m_nMaxLabelCount; ++i)
		{
			m_UILabel[i].gameObject.transform.localPosition = m_ScreenPos[i];
		}
	}

	public void AddLog(string strText, CRole objRole, DamageMode mode)
	{
		// The text waits in the queue until Update shifts it into the bottom slot.
		m_Queue.Enqueue( strText );

		role = objRole;
	}
}
