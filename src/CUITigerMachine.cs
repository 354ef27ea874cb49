using UnityEngine;
using System.Collections.Generic;

public class CUITigerMachine : MonoBehaviour 
{
    public UIButton m_uiCloseBtn;
    public UIImageButton m_uiMoneyStart;//代表免费
    public UIImageButton m_uiGoldStart;//开始按钮
    public UILabel m_uiCountLabel;//当前玩家剩余次数
    public UILabel m_uiTimeLabel;//时间标签

    public UIPanel m_uiRow1;//行1节点
    public UIPanel m_uiRow2;//行2节点
    public UIPanel m_uiRow3;//行3节点

    public List<ST_ObjItem> m_listGroup1;
    public List<ST_ObjItem> m_listGroup2;
    public List<ST_ObjItem> m_listGroup3;

    public UISprite[] m_arrRewards;
    /// <summary>
    /// 轮盘移动速度
    /// </summary>
    public float m_fMoveSpeed;
    private float m_fNowSpeed;
    private float m_fOffset = 162; //偏移量
    private float m_fOutPos = -220; //出场位置

	// Use this for initialization
	void Start () 
    {
        
	}
	
	// Update is called once per frame
	void Update () 
    {
        // The wheel speed ramps up by 0.5 per second until it reaches m_fMoveSpeed.
        m_fNowSpeed += 0.5f * Time.deltaTime;
        m_fNowSpeed = Mathf.Min(m_fNowSpeed, m_fMoveSpeed);
	}

    private void UpdateRow(List<ST_ObjItem> list)
    {

    }

    public class ST_ObjItem
    {
        public int nObjID;
        public UISprite pIcon;
    }

}
