/*
 * Picks the row prefab for a ranking entry according to its rank.
 */
using UnityEngine;

public class CUIPVPRankRoot : MonoBehaviour {

    public GameObject m_objTarget_1;
    public GameObject m_objTarget_2;
    public GameObject m_objTarget_3;
    public GameObject m_objTarget_Other;

    /// <summary>
    /// Ranks 1, 2 and 3 each have their own prefab. Anything else, including 0 or negative values,
    /// gets m_objTarget_Other, so rank 4 uses it.
    /// </summary>
    public GameObject GetTarget(int nRank)
    {
        if (nRank == 1)
        {
            return m_objTarget_1;
        }
        else if (nRank == 2)
        {
            return m_objTarget_2;
        }
        else if (nRank == 3)
        {
            return m_objTarget_3;
        }
        else
        {
            return m_objTarget_Other;
        }
    }

}
