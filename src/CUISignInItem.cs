/*
 * Holds the display state of one sign-in day cell. Each property setter stores its value and
 * updates the matching NGUI widgets at once, so the order in which the panel sets them matters.
 * Type must be set before ItemID, and Signed before Resigned, because those setters read the other
 * field.
 */
using UnityEngine;

public class CUISignInItem : SelectItem {
    public UISprite select;
    public UISprite signable;
    public UISprite icon;
    public UISprite shadow;
    public UILabel vip;
    public UILabel date;
    public UILabel num;
    public UISprite back;
    public UISprite resign;

    private int nVipLev;
    public int VipLev{
        get{
            return nVipLev;
        }
        set{
            nVipLev = value;
            if(nVipLev == 0){
                NGUITools.SetActiveSelf(vip.gameObject,false);
            }else{
                NGUITools.SetActiveSelf(vip.gameObject,true);
                vip.text = string.Format(CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_SignInVip), nVipLev);
            }
        }
    }
    private bool bSelected;
    public bool Selected{
        get{
            return bSelected;
        }
        set{
            bSelected = value;
            // The highlight needs both selection and past-due state, so selecting a future day
            // leaves it hidden.
            if(bSelected && bOverDue)
                NGUITools.SetActiveSelf(select.gameObject,true);
            else
                NGUITools.SetActiveSelf(select.gameObject,false);
        }
    }
    private bool bOverDue;
    public bool OverDue{
        get{
            return bOverDue;
        }
        set{
            bOverDue = value;
            // Past-due days show the sign mark, and future days show the shade instead.
            if(bOverDue){
                NGUITools.SetActiveSelf(signable.gameObject,true);
                NGUITools.SetActiveSelf(shadow.gameObject,false);
            }else{
                NGUITools.SetActiveSelf(signable.gameObject,false);
                NGUITools.SetActiveSelf(shadow.gameObject,true);
            }
        }
    }
    private int nDate;
    public int Date{
        get{
            return nDate;
        }
        set{
            nDate = value;
            date.text = nDate.ToString();
        }
    }

    private int nItemID;
    public int ItemID{
        get{
            return nItemID;
        }
        set{
            this.nItemID = value;
            // Only types 1 and 2 load their icon here, through a picture load that ends in
            // OnLoadIconComplete. Other types are drawn by the item slot.
            if(nType == 1 || nType == 2)
                FactoryManager.Instance.LoadPictrue(CTBLInfo.Inst.GetPictureInfo(nItemID), FactoryManager.FactoryType.Type_FactoryLocalRes, OnLoadIconComplete);
        }
    }

    private void OnLoadIconComplete(Object obj, System.Object data)
    {
        // The loaded object must be a GameObject with a UIAtlas, and data must be the picture
        // record whose name selects the sprite.
        FactoryManager.PictrueBaseData pictrueData = (FactoryManager.PictrueBaseData)data;
        this.icon.atlas = ((GameObject)obj).GetComponent<UIAtlas>();
        this.icon.spriteName = pictrueData.name;
    }
    private int nNum;
    public int Num{
        get{
            return nNum;
        }
        set{
            nNum = value;
            num.text = nNum.ToString();
        }
    }
    private bool bSigned;
    public bool Signed{
        get{
            return bSigned;
        }
        set{
            this.bSigned = value;
            // The mark is always activated here, then set to one of two sprites for the signed and
            // unsigned states.
            NGUITools.SetActive(this.signable.gameObject,true);
            if(bSigned)
                this.signable.spriteName = "SGPIC-icon136";
            else
                this.signable.spriteName = "SGPIC-icon135";
        }
    }
    private bool bIsToday;
    public bool IsToday{
        get{
            return bIsToday;
        }
        set{
            bIsToday = value;
            // Only a true value recolours the background green, and setting false does not restore
            // it.
            if(bIsToday)
                this.back.GetComponent<UIWidget>().color = new Color(85f/255,208f/255,0f);
        }
    }

    private int nType;
    public int Type {
        get {
            return nType;
        }
        set {
            nType = value;
        }
    }

    private bool bResigned;
    public bool Resigned{
        get{
            return bResigned;
        }
        set{
            bResigned = value;
            // The re-sign mark replaces the sign mark only for unsigned days. Clearing the flag
            // changes no widget.
            if(bResigned && !bSigned){
                NGUITools.SetActiveSelf(this.signable.gameObject,false);
                NGUITools.SetActiveSelf(this.resign.gameObject,true);
            }
        }
    }
}
