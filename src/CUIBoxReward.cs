/*
 * Shows a box-opening sprite animation and, once it stops playing, opens the reward list with the
 * reward pack passed in earlier and hides itself. SetInfo must be called before the animation
 * ends, because the stored pack travels as the callback data to OnLoadRewardOver, which fills the
 * reward list.
 */
using UnityEngine;

public class CUIBoxReward : IMonoUIBase 
{
    public UISpriteAnimation m_pSpriteAnime;
    private CUIReward.ST_RewardPack m_pInfo;
    void Start()
    {
    
    }
    void Update()
    {
        // Polled every frame; the swap to the reward list happens on the first frame the animation
        // is no longer playing.
        if (m_pSpriteAnime.isPlaying == false)
        {
            CUIManager.Instance.EnforceOpenUI(CClientPreload_UI.UIIdentity.UIIdentity_UIRewardList, OnLoadRewardOver, m_pInfo);
            CUIManager.Instance.SetUIVisiable(CClientPreload_UI.UIIdentity.UIIdentity_UIBoxReward, false);
        }
    }

    public void SetInfo(CUIReward.ST_RewardPack info)
    {
        m_pInfo = info;
    }

    public void PlayAnime()
    {
        // Resetting restarts the sprite animation from its first frame.
        m_pSpriteAnime.Reset();
    }

    public override void OnVisibleChange(bool bVisible)
    {
        
    }
    private void OnLoadRewardOver(Object obj, object data)
    {
        UIWaitMgr.Cancel();
        // The data is the pack handed to EnforceOpenUI in Update, so it is cast back rather than
        // read from m_pInfo.
        CUIReward.ST_RewardPack pack = (CUIReward.ST_RewardPack)data;
        CUIBase ui = CUIManager.Instance.GetUI(CClientPreload_UI.UIIdentity.UIIdentity_UIRewardList);
        if (ui != null)
        {
            CUIReward reward = ui.GetObj().GetComponent<CUIReward>();
            reward.InitItem(pack.dicItems);
            reward.SetMoneyGold(pack);
        }
    }
}
