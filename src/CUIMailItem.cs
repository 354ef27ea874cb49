/*
 * Renders one mail row and sends its single per-row action. Fill copies a CMail into the labels
 * and starts one icon load per attachment; the slot index travels in the load data back to
 * OnLoadAttachmentIcon. Fill also picks the action from the mail's state. OnFunction sends that
 * action to CMailBox once, and clicking the row opens CUIMailTip with the mail's content.
 */
using System;
using UnityEngine;

public class CUIMailItem : MonoBehaviour
{
    public UILabel m_lbTitle;
    public UILabel m_lbSendingTime;
    public UILabel m_lbSender;
    public UILabel m_lbState;
    public UILabel m_lbFunc;
    public UIImageButton m_btnFunction;

    public UISprite[] m_spAttachments;
    public UILabel[] m_lbObjNum;

    /// <summary>
    /// Kept from Fill so the click handlers can address this mail in CMailBox.
    /// </summary>
    int m_mailId;
    CMailBox.CMailEvent.EM_MailEvent m_event;
    /// <summary>
    /// Records whether the slots currently show attachments, so Fill can clear them when the row is
    /// refilled with a mail that has none.
    /// </summary>
    bool m_hasAttahcments = false;
    /// <summary>
    /// Set by the first OnFunction request so later clicks on this row send nothing. Each row
    /// CUIMail makes is a new clone, so the flag starts false.
    /// </summary>
    bool m_hasReqAction = false;

    void Start()
    {
        UIEventListener ui = UIEventListener.Get(m_btnFunction.gameObject);
        ui.onClick += OnFunction;

        // The row object itself also listens for clicks, to show the mail's content.
        ui = UIEventListener.Get(this.gameObject);
        ui.onClick += OnShowContent;
    }

    void Update()
    {

    }

    void OnFunction(GameObject go)
    {
        if (m_hasReqAction)
        {
            return;
        }

        CMailBox.GetInstance().ReqUpdateMail(m_mailId, m_event);
        m_hasReqAction = true;
    }

    void OnShowContent(GameObject go)
    {
        // The mail is looked up again on each click; empty content opens no tip.
        string szText = CMailBox.GetInstance().GetMail(m_mailId).Content;
        if (string.IsNullOrEmpty(szText) == false)
        {
            CUIMailTip uiTip = CUIManager.Instance.EnforceOpenUI<CUIMailTip>(CClientPreload_UI.UIIdentity.UIIdentity_UIMailTip, null, null, false);
            uiTip.SetText(szText);
        }
    }

    public void Fill(CMailBox.CMail mail)
    {
        m_mailId = mail.Id;

        // An empty title leaves whatever text the label already shows.
        if (string.IsNullOrEmpty(mail.Title) == false)
        {
            m_lbTitle.text = mail.Title;
        }

        m_lbSendingTime.text = CTTime.Instance.GetDateCharByTiSec(mail.SendingTime);

        // Attachment i uses sprite slot i and count label i, so both arrays must be at least as
        // long as the attachment array.
        CMailBox.Attachment[] szAttachments = mail.GetAttachments();
        if (szAttachments != null)
        {
            for (int i = 0; i < szAttachments.Length; ++i)
            {
                FactoryManager.PictrueBaseData data = new FactoryManager.PictrueBaseData();
                // The slot index travels in the load data so the callback knows which sprite to
                // fill.
                data.nAddi = i;
                // Items take their icon from the bag-object table, while money, gold, soul, medal
                // and experience use fixed icon ids from GlobalParam. Any other reward type, or an
                // item with no table row, gets a count but no icon.
                if (szAttachments[i].rewardType == RewardProp.item)
                {
                    CTBLInfo.ST_BagObjInfo bagObj = CTBLInfo.Inst.GetBagObjInfo(szAttachments[i].rewardId);
                    if (bagObj != null)
                    {
                        FactoryManager.Instance.LoadPictrue(CTBLInfo.Inst.GetPictureInfo(bagObj.m_nIconID), FactoryManager.FactoryType.Type_FactoryLocalRes, OnLoadAttachmentIcon, data);
                    }
                }
                else if (szAttachments[i].rewardType == RewardProp.money)
                {
                    int nIconID = GlobalParam.Instance.GetInt(GlobalParam.IconIndex.IconIndex_Money);
                    FactoryManager.Instance.LoadPictrue(CTBLInfo.Inst.GetPictureInfo(nIconID), FactoryManager.FactoryType.Type_FactoryLocalRes, OnLoadAttachmentIcon, data);
                }
                else if (szAttachments[i].rewardType == RewardProp.gold)
                {
                    int nIconID = GlobalParam.Instance.GetInt(GlobalParam.IconIndex.IconIndex_Gold);
                    FactoryManager.Instance.LoadPictrue(CTBLInfo.Inst.GetPictureInfo(nIconID), FactoryManager.FactoryType.Type_FactoryLocalRes, OnLoadAttachmentIcon, data);
                }
                else if (szAttachments[i].rewardType == RewardProp.soul)
                {
                    int nIconID = GlobalParam.Instance.GetInt(GlobalParam.IconIndex.IconIndex_Soul);
                    FactoryManager.Instance.LoadPictrue(CTBLInfo.Inst.GetPictureInfo(nIconID), FactoryManager.FactoryType.Type_FactoryLocalRes, OnLoadAttachmentIcon, data);
                }
                else if (szAttachments[i].rewardType == RewardProp.medal)
                {
                    int nIconID = GlobalParam.Instance.GetInt(GlobalParam.IconIndex.IconIndex_Medal);
                    FactoryManager.Instance.LoadPictrue(CTBLInfo.Inst.GetPictureInfo(nIconID), FactoryManager.FactoryType.Type_FactoryLocalRes, OnLoadAttachmentIcon, data);
                }
                else if (szAttachments[i].rewardType == RewardProp.exp)
                {
                    int nIconID = GlobalParam.Instance.GetInt(GlobalParam.IconIndex.IconIndex_Experience);
                    FactoryManager.Instance.LoadPictrue(CTBLInfo.Inst.GetPictureInfo(nIconID), FactoryManager.FactoryType.Type_FactoryLocalRes, OnLoadAttachmentIcon, data);
                }

                m_lbObjNum[i].text = szAttachments[i].rewardNum.ToString();
            }
            m_hasAttahcments = true;
        }
        else if (m_hasAttahcments)
        {
            // Only a row that showed attachments before is cleared; a null array on a fresh row
            // leaves the slots as the template has them.
            m_hasAttahcments = false;

            foreach (UISprite spr in m_spAttachments)
            {
                spr.atlas = null;
                spr.spriteName = null;
            }

            foreach (UILabel lb in m_lbObjNum)
            {
                lb.text = string.Empty;
            }
        }

        if (mail.Type == CMailBox.CMail.EM_Type.EM_Type_Sys)
        {
            m_lbSender.text = CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_System);
        }
        else if (mail.Type == CMailBox.CMail.EM_Type.EM_Type_Person)
        {
            m_lbSender.text = CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_Person);
        }

        // A new mail with attachments offers receive, a new mail without them offers mark-read,
        // and a read mail offers delete; OnFunction sends the chosen event. Any other state keeps
        // the previous labels and event.
        if (mail.State == CMailBox.CMail.EM_State.EM_State_New)
        {
            if (szAttachments != null)
            {
                m_lbState.text = CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_Attachments);
                m_lbFunc.text = CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_ReceiveAttachments);
                m_event = CMailBox.CMailEvent.EM_MailEvent.EM_MailEvent_Receive;
            }
            else
            {
                m_lbState.text = CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_New);
                m_lbFunc.text = CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_MarkRead);
                m_event = CMailBox.CMailEvent.EM_MailEvent.EM_MailEvent_MarkRead;
            }
        }
        else if (mail.State == CMailBox.CMail.EM_State.EM_State_Read)
        {
            m_lbState.text = CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_Read);
            m_lbFunc.text = CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_Delete);
            m_event = CMailBox.CMailEvent.EM_MailEvent.EM_MailEvent_Delete;
        }
    }

    /// <summary>
    /// obj is cast to a GameObject holding the UIAtlas; the sprite name comes from the load data,
    /// not from obj.
    /// </summary>
    private void OnLoadAttachmentIcon(UnityEngine.Object obj, object data)
    {
        FactoryManager.PictrueBaseData icon = (FactoryManager.PictrueBaseData)data;
        m_spAttachments[icon.nAddi].atlas = ((GameObject)obj).GetComponent<UIAtlas>();
        m_spAttachments[icon.nAddi].spriteName = icon.name;
    }
}
