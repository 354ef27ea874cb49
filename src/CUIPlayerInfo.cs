/*
 * Shows the player's level, VIP level, name, stamina, money and gold, with each property setter
 * writing its own label. UIManagerOpenRefresh copies the values from CPlayer and subscribes
 * RefreshPlayerInfo to base info changes, and OnDestroy removes that subscription. The level, VIP
 * and stamina prefixes are captured from the labels' authored text through a context menu.
 */
using UnityEngine;

public class CUIPlayerInfo : MonoBehaviour
{
    public UILabel txt_LV;
    public UILabel txt_VIP;
    public UILabel txt_Name;
    public UILabel txt_Stamina;      // 体力
    public UILabel txt_Money;        // 金钱
    public UILabel txt_Glod;         //元宝


    private int nLv;            // 等级
    private int nVIP;          // VIP等级
    private int nStamina;      // 体力

    private int nMoney;        // 金钱
    private int nGlod;         //元宝

    /// <summary>
    /// Hidden but serialized, so the prefix captured in the editor is saved with the object and
    /// used at runtime.
    /// </summary>
    [HideInInspector]
    [SerializeField]
    private string strPrefixLV = string.Empty;
    [HideInInspector]
    [SerializeField]
    private string strPrefixVIP = string.Empty;
    [SerializeField]
    [HideInInspector]
    private string strPrefixStamina = string.Empty;


    /// <summary>
    /// Editor context menu command. Run it while the labels still hold their authored prefix text,
    /// because the runtime setters overwrite that text.
    /// </summary>
    [ContextMenu("Init Base Data")]
    void Init_Editor()
    {
        strPrefixLV = txt_LV.text;
        strPrefixVIP = txt_VIP.text;
        strPrefixStamina = txt_Stamina.text;
    }

    public int LV
    {
        get { return nLv; }
        set
        {
            nLv = value;
            txt_LV.text = strPrefixLV + nLv;
        }
    }

    public int VIP
    {
        get { return nVIP; }
        set 
        {
            nVIP = value;
            txt_VIP.text = strPrefixVIP + nVIP; 
        }
    }

    public int Stamina
    {
        get { return nStamina; }
        set
        {
            nStamina = value;
            // Shows the current stamina over the maximum from the global parameter table, for
            // example 40/120. The captured stamina prefix is not used here.
            txt_Stamina.text = string.Concat(nStamina, "/", GlobalParam.Instance.GetInt((int)GlobalParam.emPararmDef_Discharge.emPararmDef_PlayerStaminaMax));
        }
    }

    public int Money
    {
        get { return nMoney; }
        set
        {
            nMoney = value;
            txt_Money.text = nMoney.ToString();
        }
    }

    public int Glod
    {
        get { return nGlod; }
        set
        {
            nGlod = value;
            txt_Glod.text = nGlod.ToString();
        }
    }

    public string Name
    {
        get { return txt_Name.text; }
        set { txt_Name.text = value; }
    }
   



    void OnDestroy()
    {
        // Unsubscribes so that player changes stop calling into the destroyed component.
        CPlayer.Instance.UnRegisterBaseInfoChgDel(RefreshPlayerInfo);
    }

    void UIManagerOpenRefresh()
    {
        RefreshPlayerInfo();

        // Removing the handler before adding it keeps repeated opens from subscribing it more than
        // once.
        CPlayer.Instance.UnRegisterBaseInfoChgDel(RefreshPlayerInfo);
        CPlayer.Instance.RegisterBaseInfoChgDel(RefreshPlayerInfo);
    }
	
    void RefreshPlayerInfo()
    {
        LV = CPlayer.Instance.m_info.nLev;
        VIP = CPlayer.Instance.m_info.nVipLevel;
        Name = CPlayer.Instance.m_info.szName;
        Stamina = CPlayer.Instance.m_info.nStamina;
        Money = CPlayer.Instance.m_info.dwMoney;
        Glod = CPlayer.Instance.m_info.nGold;
    }
	// Update is called once per frame
	void Update () 
    {

	}
}
