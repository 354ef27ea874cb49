/*
 * Fills one hero slot for a general id. When the CardBase UI exists, it hides the bust sprite and
 * shows a card object taken once from CUICardRoot instead. The card is placed over the sprite and
 * drawn one depth above the sprite's panel. Otherwise it loads the general's bust picture into the
 * sprite asynchronously.
 */
using System;
using UnityEngine;

public class CUIRecruitList_HeroItem : MonoBehaviour
{
    public UISprite m_UISpriteBust;

    /// <summary>
    /// Fetched on the first card display and reused afterwards, so repeated Init calls move and
    /// re-skin the same card.
    /// </summary>
    GameObject CardObj = null;

    public void Init(int nID)
    {
        CTBLInfo.ST_General itemGeneral = CTBLInfo.Inst.GetGeneralInfo(nID);

        {
            CUIBase cardBase = CUIManager.Instance.GetUI(CClientPreload_UI.UIIdentity.UIIdentity_CardBase);
            if (cardBase != null)
            {
                UIPanel curUI = NGUITools.FindInParents<UIPanel>(m_UISpriteBust.gameObject);
                m_UISpriteBust.enabled = false;

                if (CardObj == null)
                {
                    CardObj = cardBase.GetObj().GetComponent<CUICardRoot>().GetCardItem();
                }
           
                CardObj.SetActive(true);
                CUICardItem CardItem = CardObj.GetComponent<CUICardItem>();
                if (CardItem != null)
                {
                    CardItem.SetRole(nID);

                    CardItem.SetCardInfo(m_UISpriteBust.transform, curUI.depth + 1, 1.25f);
                }

                CardObj.transform.position = m_UISpriteBust.transform.position;
                
                // Returning here skips the bust-picture fallback below.
                return;
            }
        }

        m_UISpriteBust.enabled = true;
        FactoryManager.PictrueBaseData delData = new FactoryManager.PictrueBaseData();
        FactoryManager.Instance.LoadPictrue(CTBLInfo.Inst.GetPictureInfo(itemGeneral.nBust), FactoryManager.FactoryType.Type_FactoryLocalRes, new Factory.BaseCallBack(SetIcon), delData);
    }

    public void SetIcon(UnityEngine.Object obj, object data)
    {
        FactoryManager.PictrueBaseData delData = (FactoryManager.PictrueBaseData)data;
        m_UISpriteBust.atlas = ((GameObject)obj).GetComponent<UIAtlas>();
        m_UISpriteBust.spriteName = delData.name;
    }
};
