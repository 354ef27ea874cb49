/*
 * Holds the prefab that CUIPVPRankReward clones for each reward row.
 */
using UnityEngine;

public class CUIPVPRankRewardRoot : MonoBehaviour {
    public GameObject objTarget;
}
