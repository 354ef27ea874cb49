/*
 * Fills a card view for a general taken from the table. SetRole loads the full-body and name
 * pictures, then SetRank loads the frame and background chosen by star count and toggles the rank
 * decorations. Every load returns through one callback, SetUnitIcon, which reads the SetImage tag
 * in the callback data to decide which widget gets the result. SetCardInfo places the card under a
 * parent and draws the frame panel one depth above the card panel.
 */
using UnityEngine;

public class CUICardItem : MonoBehaviour
{

    public UIPanel m_Frame;
    public UIPanel m_Card;

    public UITexture   m_BackGroup; //背景
    public UISprite    m_imgName;//名字
    public UISprite    m_imgRole;//图标
    public UISprite    m_imgRank;//等级
    public GameObject[]   go_RankC;
    public GameObject[]   go_RankB;
    public GameObject[]   go_RankA;
    public GameObject[]   go_RankS;
     public void SetRole(int GeneralTBID)
     {
         CTBLInfo.ST_General sg = CTBLInfo.Inst.GetGeneralInfo(GeneralTBID);
         // An unknown general ID leaves the card as it was.
         if (sg == null)
         {
             return;
         }
        //全身像
         FactoryManager.PictrueBaseData pictureN = new FactoryManager.PictrueBaseData();
         pictureN.nAddi = (int)SetImage.Role;
         CTBLInfo.PictureInfo pinfo = CTBLInfo.Inst.GetPictureInfo(sg.nCardRole );
         FactoryManager.Instance.LoadPictrue(pinfo, FactoryManager.FactoryType.Type_FactoryLocalRes, new Factory.BaseCallBack(SetUnitIcon), pictureN);

         //名字
         pictureN.nAddi = (int)SetImage.Name;
         pinfo = CTBLInfo.Inst.GetPictureInfo(sg.nCardName);
         FactoryManager.Instance.LoadPictrue(pinfo, FactoryManager.FactoryType.Type_FactoryLocalRes, new Factory.BaseCallBack(SetUnitIcon), pictureN);

         //等级
         SetRank(sg.nStars);
     }

    public void SetCardInfo(Transform parent,int depth,float scale = 1f)
    {
        gameObject.SetActive(true);
        transform.parent = parent;
        transform.localScale = Vector3.one * scale;
        m_Card.depth = depth;
        // The frame sits one depth above the card so it draws over it; for example, depth 10 gives
        // card 10 and frame 11.
        m_Frame.depth = depth + 1;
    }

    public void SetRank(int stars)
    {
        //显示边框
        FactoryManager.PictrueBaseData pictrue = new FactoryManager.PictrueBaseData();
        pictrue.nAddi = (int)SetImage.Rank;
        // The picture ID comes from the global parameter whose key is the quality-icon base plus
        // the star count; for example, 3 stars reads base + 3.
        int nPictureID = GlobalParam.Instance.GetInt((int)GlobalParam.emPararmDef_CommonIcon.emPararmDef_HeroQualIcon + stars);
        CTBLInfo.PictureInfo pictruePath = CTBLInfo.Inst.GetPictureInfo(nPictureID);
        FactoryManager.Instance.LoadPictrue(pictruePath, FactoryManager.FactoryType.Type_FactoryLocalRes, new Factory.BaseCallBack(SetUnitIcon), pictrue);
        //显示背景
        nPictureID = GlobalParam.Instance.GetInt((int)GlobalParam.emPararmDef_CommonIcon.emPararmDef_HeroQualIconBG + stars);
        pictruePath = CTBLInfo.Inst.GetPictureInfo(nPictureID);
        pictrue.nAddi = (int)SetImage.BackGroup;
        FactoryManager.Instance.LoadPictrue(pictruePath, FactoryManager.FactoryType.Type_FactoryLocalRes, new Factory.BaseCallBack(SetUnitIcon), pictrue);
        SetRankGameObject(stars);
    }
    /// <summary>
    /// Each tier's objects are on only when stars exceed its threshold: C above 1, B above 2, A
    /// above 3, S above 4. For example, 3 stars shows C and B and hides A and S. Null or empty
    /// arrays are skipped.
    /// </summary>
    public void SetRankGameObject(int stars)
    {
        //边框
        if (go_RankC != null && go_RankC.Length > 0)
        {
            foreach (var gotmp in go_RankC)
                gotmp.SetActive(stars > 1);
        }
        if (go_RankB != null && go_RankB.Length > 0)
        {
            foreach (var gotmp in go_RankB)
                gotmp.SetActive( stars > 2);
        }
        if (go_RankA != null && go_RankA.Length > 0)
        {
            foreach (var gotmp in go_RankA)
                gotmp.SetActive(stars > 3);
        }
        if (go_RankS != null && go_RankS.Length > 0)
        {
            foreach (var gotmp in go_RankS)
                gotmp.SetActive(stars > 4);
        }
    }
    /// <summary>
    /// Tags stored in the callback data's nAddi to route each loaded picture to its widget.
    /// </summary>
    enum SetImage
    {
        BackGroup,
        Name,
        Role,
        Rank,
    }
    /// <summary>
    /// This callback is shared by every picture load, and the SetImage value in nAddi picks the
    /// target. The background takes the loaded object as a texture, while the other three take the
    /// atlas from the loaded game object and the sprite name from the data.
    /// </summary>
    private void SetUnitIcon(UnityEngine.Object obj, object data)
    {
        FactoryManager.PictrueBaseData pictureData = (FactoryManager.PictrueBaseData)data;
        SetImage setType = (SetImage)pictureData.nAddi;
        switch (setType)
        {
            case SetImage.BackGroup:
                m_BackGroup.mainTexture = obj as Texture;
                break;
            case SetImage.Name:
                m_imgName.atlas = ((GameObject)obj).GetComponent<UIAtlas>();
                m_imgName.spriteName = pictureData.name;
                break;
            case SetImage.Rank:
                m_imgRank.atlas = ((GameObject)obj).GetComponent<UIAtlas>();
                m_imgRank.spriteName = pictureData.name;
                break;
            case SetImage.Role:
                m_imgRole.atlas = ((GameObject)obj).GetComponent<UIAtlas>();
                m_imgRole.spriteName = pictureData.name;
                break;
        }
    }
}
