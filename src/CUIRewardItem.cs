/*
 * Shows one reward icon with a name and a count. The icon is either a table item, which opens its
 * info panel when clicked, or a currency icon whose picture loads asynchronously.
 */
using UnityEngine;
public class CUIRewardItem : MonoBehaviour 
{
   public UISprite        icon;
   public UILabel         m_uiLabelName;
   public UILabel         m_uiLabelNum;

   /// <summary>
   /// Item id set by Init. SetMoneyOrGold leaves it as it is, and OnClick acts only when it is
   /// positive.
   /// </summary>
   private int i;


	// Use this for initialization
	void Start ()
   {
      UIEventListener.Get(icon.gameObject).onClick += OnClick;
	}

   /// <summary>
   /// Looks up the item in the bag table. On a miss, only an error is logged and the labels stay
   /// unchanged, but the id is still kept.
   /// </summary>
   public void Init(int itemId, int num)
   {
      i = itemId;
      CTBLInfo.ST_BagObjInfo tmpInfo = CTBLInfo.Inst.GetBagObjInfo(itemId);
      if (tmpInfo != null)
      {
         gameObject.GetComponent<CUIBaseItemSlot>().SetBaseTBInfo(itemId,0);
         m_uiLabelNum.text = num.ToString();
         m_uiLabelName.text = tmpInfo.m_strName;
      }
      else
      {
         Debug.LogError("None Item Info: " + i);
      }
   }

   /// <summary>
   /// The count label reads like x50 for 50. The icon is filled in later by OnLoadIconComplete.
   /// </summary>
   public void SetMoneyOrGold(int nIconId, int nNum, string szName = "")
   {
      FactoryManager.Instance.LoadPictrue(CTBLInfo.Inst.GetPictureInfo(nIconId), FactoryManager.FactoryType.Type_FactoryLocalRes,
                                          OnLoadIconComplete, null);

      m_uiLabelName.text = szName;
      m_uiLabelNum.text = "x" + nNum;
   }

   void OnClick(GameObject go)
   {
      if (i > 0)
		{
			// open item info
         CUIManager.Instance.EnforceOpenUI(CClientPreload_UI.UIIdentity.UIIdentity_UIItemInfo, OnDelegateRewardItem, i, false);
		}
   }

   /// <summary>
   /// data is the item id that OnClick passed to EnforceOpenUI.
   /// </summary>
   void OnDelegateRewardItem(Object obj, object data)
	{
		GameObject tmpGo = (GameObject)obj;
		CUIItemInfo itemInfoDlg = tmpGo.GetComponent<CUIItemInfo>();
		itemInfoDlg.SetItemInfo((int)data);
	}

   void OnLoadIconComplete(Object obj, object data)
   {
      FactoryManager.PictrueBaseData info = (FactoryManager.PictrueBaseData)data;
      icon.atlas = ((GameObject)obj).GetComponent<UIAtlas>();
      icon.spriteName = info.name;
   }
}
