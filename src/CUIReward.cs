/*
 * Builds the reward list popup. It clones a template icon into a grid for each item, currency or
 * experience reward, and shows left and right arrows according to the scroll position. InitItem
 * fills the grid with item ids only, and InitAll also turns keys 1 to 3 into currency icons.
 * SetMoneyGold appends currency and experience icons after whatever the grid already holds, so it
 * is called after one of the two Init methods. Each fill sets the grid's maxPerLine to its running
 * index and then repositions, so one line holds every icon. Close and confirm both go through
 * OnClose.
 */
using System.Collections.Generic;
using UnityEngine;
public class CUIReward : MonoBehaviour
{
    /// <summary>
    /// Bundle of rewards. SetMoneyGold reads only the five amount fields, and each positive amount
    /// becomes one icon.
    /// </summary>
    public class ST_RewardPack
   {
      public enum EM_TYPE
      {
         EM_TYPE_Box,
         EM_TYPE_Piece, 
      }

      public Dictionary<int,int> dicItems = new Dictionary<int, int>();
      public int nMoney = 0;
      public int nGold = 0;
      public int nSoul = 0;
      public int nMedal = 0;
      
      public int nExp = 0;
      public List<int> listChars = new List<int>();

      public EM_TYPE nType = EM_TYPE.EM_TYPE_Box;
      public int nCount = 0;
      public int nCharCount = 0;
   }

   /// <summary>
   /// Keys that InitAll treats as currencies instead of item ids. A key of 0, like any key outside
   /// 1 to 3, takes the item path.
   /// </summary>
   public enum RewardType : int 
   {
      RewardType_Normal = 0,
      RewardType_Money = 1,
      RewardType_Gold = 2,
      RewardType_Soul = 3,
   }

   public GameObject item;
   public UIPanel panel;
   public UIGrid grid;
   public UIButton close;
   public UIImageButton confirm;

   public UIButton left;
   public UIButton right;

   public UIScrollView scroll;

   private float startX;

   /// <summary>
   /// Counts the icons added by the last InitItem or InitAll. It is only compared against 3 to
   /// decide whether the right arrow shows.
   /// </summary>
   private float itemCount;



    // Use this for initialization
    void Start()
    {
      startX = panel.transform.localPosition.x;
      // Close and confirm share one handler, so both stop audio and hide the panel.
      UIEventListener.Get(close.gameObject).onClick += OnClose;
      UIEventListener.Get(confirm.gameObject).onClick += OnClose;
      // The scroll view calls this back on scroll changes, so the arrows follow the view's
      // position.
      scroll.changeScrollBar = ChangeScrollBar;
    }

    /// <summary>
    /// Rebuilds the grid with one item icon per dictionary entry, using the key as item id and the
    /// value as count.
    /// </summary>
    public void InitItem(Dictionary<int,int> dicIds)
    {
      // Starts from an emptied grid, so each call replaces the previous list instead of adding to
      // it.
      grid.ClearUp();
      int nIndex = 0;
      itemCount = 0;
      foreach (int i in dicIds.Keys)
      {
         GameObject newIcon = Object.Instantiate(item) as GameObject;
         NGUITools.SetActiveSelf(newIcon, true);

         // nIndex counts up from 0 in the dictionary's key order and fixes each icon's slot in the
         // grid.
         grid.AddEle(nIndex,newIcon);

         // Setting the parent keeps world scale in Unity, so localScale is reset to one afterwards
         // to keep the clone at template size.
         newIcon.transform.parent = grid.transform;
         newIcon.transform.localScale = Vector3.one;

         newIcon.GetComponent<CUIRewardItem>().Init(i, dicIds[i]);

         nIndex++;
         itemCount++;
      }

      // The right arrow appears only above three icons: 4 icons show it, 3 hide it.
      NGUITools.SetActiveSelf(right.gameObject, itemCount > 3);
      // maxPerLine equals the icon count, so one line holds them all. SetMoneyGold later reads
      // this value as its next free index.
      grid.maxPerLine = nIndex;
      grid.Reposition();
    }

    public void InitAll(Dictionary<int, int> dicIds)
    {
      grid.ClearUp();
      int nIndex = 0;
      itemCount = 0;
      foreach (int i in dicIds.Keys)
      {
         GameObject newIcon = Object.Instantiate(item) as GameObject;
         NGUITools.SetActiveSelf(newIcon, true);

         grid.AddEle(nIndex, newIcon);

         newIcon.transform.parent = grid.transform;
         newIcon.transform.localScale = Vector3.one;

         // Key 1 becomes a money icon, 2 a gold icon and 3 a soul icon, each with the value as its
         // amount. For example, {2:500, 1001:3} gives a gold icon for 500 and an item icon for id
         // 1001 with count 3.
         switch ((RewardType)i)
         {
            case RewardType.RewardType_Money:
               {
                  newIcon.GetComponent<CUIRewardItem>().SetMoneyOrGold(
                     GlobalParam.Instance.GetInt((int)GlobalParam.emPararmDef_CommonIcon.emPararmDef_MoneyIcon), 
                     dicIds[i],
                     CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_CommonMoney));
               }
               break;

            case RewardType.RewardType_Gold:
               {
                  newIcon.GetComponent<CUIRewardItem>().SetMoneyOrGold(
                     GlobalParam.Instance.GetInt((int)GlobalParam.emPararmDef_CommonIcon.emPararmDef_RiceIcon),
                     dicIds[i],
                     CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_CommonGold));
               }
               break;

            case RewardType.RewardType_Soul:
               {
                  newIcon.GetComponent<CUIRewardItem>().SetMoneyOrGold(
                     GlobalParam.Instance.GetInt(GlobalParam.IconIndex.IconIndex_Soul),
                     dicIds[i],
                     CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_CommonSoul));
               }
               break;

            default:
               newIcon.GetComponent<CUIRewardItem>().Init(i, dicIds[i]);
               break;
         }

         nIndex++;
         itemCount++;
      }

      NGUITools.SetActiveSelf(right.gameObject, itemCount > 3);
      grid.maxPerLine = nIndex;
      grid.Reposition();
    }

    /// <summary>
    /// Appends icons after the existing ones. nIndex continues from the maxPerLine left by InitItem
    /// or InitAll, and nCount starts from the grid's current element count.
    /// </summary>
    public void SetMoneyGold(ST_RewardPack info)
    {
       int nIndex = grid.maxPerLine;
       int nCount = grid.GetEleCount();

       // An amount adds an icon only when it is positive; zero or negative amounts are skipped.
       // Icons are added in the order money, gold, soul, medal, then experience.
       if (info.nMoney > 0)
       {
          GameObject newIcon = Object.Instantiate(item) as GameObject;
          NGUITools.SetActiveSelf(newIcon, true);

          grid.AddEle(nIndex, newIcon);

          newIcon.transform.parent = grid.transform;
          newIcon.transform.localScale = Vector3.one;

          newIcon.GetComponent<CUIRewardItem>().SetMoneyOrGold(
                     GlobalParam.Instance.GetInt(GlobalParam.IconIndex.IconIndex_Money), 
                     info.nMoney,
                     CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_CommonMoney));
          nIndex++;
          nCount++;
       }
       if (info.nGold > 0)
       {
           GameObject newIcon = Object.Instantiate(item) as GameObject;
          NGUITools.SetActiveSelf(newIcon, true);

          grid.AddEle(nIndex, newIcon);

          newIcon.transform.parent = grid.transform;
          newIcon.transform.localScale = Vector3.one;

          newIcon.GetComponent<CUIRewardItem>().SetMoneyOrGold(
                     GlobalParam.Instance.GetInt(GlobalParam.IconIndex.IconIndex_Gold),
                     info.nGold,
                     CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_CommonGold));
          nIndex++;
          nCount++;
       }
       if (info.nSoul > 0)
       {
           GameObject newIcon = Object.Instantiate(item) as GameObject;
           NGUITools.SetActiveSelf(newIcon, true);

           grid.AddEle(nIndex, newIcon);

           newIcon.transform.parent = grid.transform;
           newIcon.transform.localScale = Vector3.one;

           newIcon.GetComponent<CUIRewardItem>().SetMoneyOrGold(
                      GlobalParam.Instance.GetInt(GlobalParam.IconIndex.IconIndex_Soul),
                      info.nSoul,
                      CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_CommonSoul));
           nIndex++;
           nCount++;
       }
       if (info.nMedal > 0)
       {
           GameObject newIcon = Object.Instantiate(item) as GameObject;
           NGUITools.SetActiveSelf(newIcon, true);

           grid.AddEle(nIndex, newIcon);

           newIcon.transform.parent = grid.transform;
           newIcon.transform.localScale = Vector3.one;

           newIcon.GetComponent<CUIRewardItem>().SetMoneyOrGold(
                      GlobalParam.Instance.GetInt(GlobalParam.IconIndex.IconIndex_Medal),
                      info.nMedal,
                      CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_CommonMedal));
           nIndex++;
           nCount++;
       }

       if (info.nExp > 0)
       {
           GameObject newIcon = Object.Instantiate(item) as GameObject;
           NGUITools.SetActiveSelf(newIcon, true);

           grid.AddEle(nIndex, newIcon);

           newIcon.transform.parent = grid.transform;
           newIcon.transform.localScale = Vector3.one;

           newIcon.GetComponent<CUIRewardItem>().SetMoneyOrGold(
                      GlobalParam.Instance.GetInt(GlobalParam.IconIndex.IconIndex_Experience),
                      info.nExp,
                      CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_CommonExp));
           nIndex++;
           nCount++;
       }

       // Uses the combined count: 2 items plus money and gold gives 4, so the right arrow shows.
       NGUITools.SetActiveSelf(right.gameObject, nCount > 3);
       grid.maxPerLine = nIndex;
       grid.Reposition();
    }

    /// <summary>
    /// Stops media playback, then hides the reward list UI.
    /// </summary>
    void OnClose(GameObject go)
    {
      // audio close
      CSGMediaPlayer.Close();
      CUIManager.Instance.SetUIVisiable(CClientPreload_UI.UIIdentity.UIIdentity_UIRewardList,false, true);
    }

    void ChangeScrollBar(float horizontalVal,float verticalVal)
    {
      // Three or fewer icons need no scrolling, so both arrows hide and the scroll bar is switched
      // off.
      if (grid.GetEleCount() <= 3)
      {
         NGUITools.SetActiveSelf(left.gameObject, false);
         NGUITools.SetActiveSelf(right.gameObject, false);

         scroll.ScrollBarVal = false;

         return;
      }
      // The left arrow shows once the view has moved past 0.007, and the right arrow shows until
      // the view reaches 0.992. At 0.5 both arrows show.
      NGUITools.SetActiveSelf(left.gameObject, horizontalVal > 0.007f);
      NGUITools.SetActiveSelf(right.gameObject, horizontalVal < 0.992f);
    }
}
