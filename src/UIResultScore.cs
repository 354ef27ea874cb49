using UnityEngine;

// Shows a star count: the first Score stars are on.
public class UIResultScore : MonoBehaviour
{
    public GameObject[] m_arryStar;
    private int m_nScore;

    public int Score
    {
        get
        {
            return m_nScore;
        }
        set
        {
            m_nScore = value;
            for (int i = 0; i < m_arryStar.Length; ++i)
            {
                NGUITools.SetActive(m_arryStar[i], i < value);
            }
        }
    }
}
