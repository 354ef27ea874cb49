using UnityEngine;

// The battle result window (UIWinLose): stars, money and experience of the server's
// MsgFightWinRes; its button goes back home.
public class CUIWinLose : MonoBehaviour
{
    public UIResultScore m_uiScore;
    public UILabel m_uiLabelCoin;
    public UILabel m_uiLabelExp;
    public UIButton m_uiButtonOk;

    void Awake()
    {
        UIEventListener.Get(m_uiButtonOk.gameObject).onClick = OnClickOk;
    }

    public void OnData(object data)
    {
        CTMsg msg = (CTMsg)data;
        m_uiScore.Score = msg.GetInt("star");
        m_uiLabelCoin.text = msg.GetInt("coin").ToString();
        m_uiLabelExp.text = msg.GetInt("exp").ToString();
    }

    void OnClickOk(GameObject go)
    {
        CSceneMgr.Instance.LoadScene("SG_Home");
        CUIManager.Instance.SetUIVisiable(CClientPreload_UI.UIIdentity.UIIdentity_UIWinLose, false, true);
    }
}
