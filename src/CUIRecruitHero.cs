/*
 * Shows recruited heroes one at a time. Init plays the hero's sound and shows it in one of two
 * ways: a bust loaded through FactoryManager into SetIcon, or a card taken from the CardBase UI.
 * It then replays the scale and fade tweens and spawns an effect. Init also records in the recruit
 * main screen's m_LastAllTBID whether this hero was already seen, and OnTweenOver uses that to
 * show a soul-conversion prompt. Each click on the mask shows the next queued hero, moves on to
 * the item result screen, or closes.
 */
using System;
using UnityEngine;

public class CUIRecruitHero : MonoBehaviour
{
    public UISprite m_UISprite;
    public UISpriteAnimation m_imgAnimation;
    public GameObject m_objEffect;
    public GameObject m_objBack;
    public UILabel m_UILabelPrompt;
    public GameObject m_objMask;
    /// <summary>
    /// Both tweens are fetched in Awake, and Init relies on them being present.
    /// </summary>
    private TweenScale m_tnScale;
    private TweenAlpha m_tnBack;
    GameObject CardObj;
    /// <summary>
    /// Set by Init and read by OnTweenOver once the scale tween finishes.
    /// </summary>
    bool m_bSame = false;
    private int m_nCurTBID = -1;
    void Awake()
    {
       // Clicking the mask advances to the next result.
       UIEventListener.Get(m_objMask).onClick += OnClickOk;
       m_tnScale = m_UISprite.gameObject.GetComponent<TweenScale>();
       m_tnBack = m_objBack.gameObject.GetComponent<TweenAlpha>();
    }
    /// <summary>
    /// Order: discard the current card, then show the next queued hero, otherwise open the item
    /// results if any exist, otherwise close.
    /// </summary>
    private void OnClickOk(GameObject go)
    {
        if (CardObj != null)
        {
            // The card is destroyed and nulled so that the next Init fetches a new one from
            // CUICardRoot.
            Destroy(CardObj);
            CardObj = null;
        }
        CUIBase _ui = CUIManager.Instance.GetUI(CClientPreload_UI.UIIdentity.UIIdentity_UIRecruitMain);
        if (_ui != null)
        {
            CUIRecruitMain _cUIRecruitMain = _ui.GetObj().GetComponent<CUIRecruitMain>();
            if (_cUIRecruitMain.hero.Count > 0)
            {
                // Dequeue removes the hero from RecruitMain's queue as it is shown.
                Init(_cUIRecruitMain.hero.Dequeue());
            }
            else if (_cUIRecruitMain.listItem.Count > 0)
            {
                CUIManager.Instance.SetUIVisiable(CClientPreload_UI.UIIdentity.UIIdentity_UIRecruitHero, false, true);              
                CUIManager.Instance.EnforceOpenUI(CClientPreload_UI.UIIdentity.UIIdentity_UIRecruitItem);
            }
            else
            {
                CUIManager.Instance.SetUIVisiable(CClientPreload_UI.UIIdentity.UIIdentity_UIRecruitHero, false, true);
            }
        }
    }
    public void Init(int nID)
    {
        CTBLInfo.ST_General info = CTBLInfo.Inst.GetGeneralInfo(nID);
        CSGMediaPlayer.Instance.PlaySoundMulti((CSGMediaPlayer.AudioID)info.nAudio);
        Debug.Log("Audio       " + info.nAudio);
        FactoryManager.PictrueBaseData _pictrue = new FactoryManager.PictrueBaseData();
        CUIBase _ui = CUIManager.Instance.GetUI(CClientPreload_UI.UIIdentity.UIIdentity_CardBase);
        // Without the CardBase UI, the bust loads asynchronously and arrives in SetIcon.
        if (_ui == null)
        {
            CTBLInfo.PictureInfo pictrue = CTBLInfo.Inst.GetPictureInfo(info.nBust);
            FactoryManager.Instance.LoadPictrue(pictrue, FactoryManager.FactoryType.Type_FactoryLocalRes, SetIcon, _pictrue);
        }
        else
        {
            UIPanel _panel = NGUITools.FindInParents<UIPanel>(m_UISprite.gameObject);
            // The plain sprite is hidden, and the card is attached at its transform one depth
            // above its panel.
            m_UISprite.enabled = false;
            if (CardObj == null)
            {
                CardObj = _ui.GetObj().GetComponent<CUICardRoot>().GetCardItem();
            }
            CardObj.SetActive(true);
            CUICardItem _cUICardItem = CardObj.GetComponent<CUICardItem>();
            if (_cUICardItem != null)
            {
                _cUICardItem.SetRole(nID);
                _cUICardItem.SetCardInfo(m_UISprite.transform, _panel.depth + 1,1);
            }
            CardObj.transform.localPosition = Vector3.zero;
        }
        NGUITools.SetActive(m_UILabelPrompt.gameObject, false);
        // Scale starts at zero so the forward tween grows the picture in.
        m_UISprite.transform.localScale = Vector3.zero;
        // OnTweenOver runs when this scale tween finishes.
        m_tnScale.onFinished.Add(new EventDelegate(OnTweenOver));
        m_tnScale.ResetToBeginning();
        m_tnScale.PlayForward();
        m_tnBack.ResetToBeginning();
        m_tnBack.PlayForward();
        //特效
        GameObject _effect = Instantiate(m_objEffect) as GameObject;
        NGUITools.SetActive(_effect, true);
        _effect.transform.parent = m_UISprite.transform;
        _effect.transform.localPosition = Vector3.zero;
        m_bSame = false;
        CUIBase _ui1 = CUIManager.Instance.GetUI(CClientPreload_UI.UIIdentity.UIIdentity_UIRecruitMain);
        if (_ui1 != null)
        {
            CUIRecruitMain _cUIRecruitMain = _ui1.GetObj().GetComponent<CUIRecruitMain>();
            if (_cUIRecruitMain != null)
            {
                // A linear scan marks a repeat. A first-seen id is added, so a later recruit of
                // the same hero counts as a duplicate.
                for (int i = 0; i < _cUIRecruitMain.m_LastAllTBID.Count; i++)
                {
                    if (_cUIRecruitMain.m_LastAllTBID[i] == nID)
                    {
                        m_bSame = true;
                        break;
                    }
                }
                if (m_bSame == false)
                {
                    _cUIRecruitMain.m_LastAllTBID.Add(nID);
                }
            }
        }
        m_nCurTBID = nID;
    }
    /// <summary>
    /// 加载图标回传接口
    /// </summary>
    public void SetIcon(UnityEngine.Object obj, object data)
    {
        // data is the PictrueBaseData given to LoadPictrue. Atlas shows a static sprite; AtlasAni
        // hides it and plays the animation using the name as prefix.
        FactoryManager.PictrueBaseData _pictrue = (FactoryManager.PictrueBaseData)data;
        UIAtlas _uiAtlas = ((GameObject)obj).GetComponent<UIAtlas>();
        if (_pictrue.Type == CTBLInfo.PictureType.Atlas)
        {
            m_imgAnimation.gameObject.SetActive(false);
            m_UISprite.enabled = true;
            m_UISprite.atlas = _uiAtlas;
            m_UISprite.spriteName = _pictrue.name;
        }
        else if (_pictrue.Type == CTBLInfo.PictureType.AtlasAni)
        {
            m_imgAnimation.gameObject.SetActive(true);
            m_UISprite.enabled = false;
            m_imgAnimation.GetComponent<UISprite>().atlas = _uiAtlas;
            m_imgAnimation.namePrefix = _pictrue.name;
            m_imgAnimation.Reset();
        }
    }
    /// <summary>
    /// Only duplicates get the prompt, which shows the souls the hero turns into.
    /// </summary>
    void OnTweenOver()
    {
        if (m_bSame == true)
        {
            CTBLInfo.ST_General info = CTBLInfo.Inst.GetGeneralInfo(m_nCurTBID);
            m_UILabelPrompt.text = string.Format(CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_HeroToSouls),info.nSouls);
            NGUITools.SetActive(m_UILabelPrompt.gameObject, true);
        }
    }
}
