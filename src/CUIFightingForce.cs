/*
 * Pops up a combat-power readout when the value changes. Static Show loads a UIFightingForce
 * prefab, keeps its component in s_uiFF and starts a digit roll from the old integer value to the
 * new one, along with an optional scale tween. Update drives the roll each frame. Once both the
 * roll and the tween report finished, it waits one second, destroys the loaded object through
 * DestroyObj and clears s_uiFF. A new Show destroys any previous popup first, so at most one is
 * kept.
 */
using UnityEngine;

public class CUIFightingForce : MonoBehaviour {
	//当前战斗力
	public UILabel m_lbShowFF;
	
	/// <summary>
	/// The popup currently shown. OnTSFinish marks it and Show replaces it.
	/// </summary>
	private static CUIFightingForce s_uiFF = null;
    private bool m_tsFinish = true;
    public TweenScale m_tsInteraction;
	
 	void Start()
	{
	}
	
	CDecimalRollingDigits m_rolling;
	public PartInfo m_partInfo=null;
	private float m_updateTime = 0f;
    private bool m_rollingFinish = true;
	void Update()
	{
		m_rolling.Update();
		if (m_tsFinish && m_rollingFinish)
		{
			// Zero means no deadline is set yet. The first frame with both flags finished sets the
			// deadline one second ahead, and later frames compare the time against it.
			if (m_updateTime == 0f)
			{
				m_updateTime = Time.time+1.0f;
			}
			else if (Time.time>=m_updateTime)
			{
				DestroyObj();
				if (s_uiFF == this)
				{
					s_uiFF = null;
				}
				// Clearing both flags stops this block from running again after the object has
				// been destroyed.
				m_tsFinish = m_rollingFinish = false;
			}
		}
	}
	
	void DestroyObj()
	{
		if (m_partInfo != null)
		{
			Destroy(m_partInfo.data);
			m_partInfo = null;
			CUIBase uiBase = CUIManager.Instance.GetUI(CClientPreload_UI.UIIdentity.UIIdentity_UISoldierStepLevUp);
			if (uiBase != null && uiBase.GetVisiable())
			{
				CUIRoleModel_StepUp ui = uiBase.GetObj().GetComponent<CUIRoleModel_StepUp>();
				ui.HideAnimation(true);
			}
		}
	}

	/// <summary>
	/// The null check makes this run once per instance. The roll interval and duration come from
	/// GlobalParam keys 1001 and 1002.
	/// </summary>
	void BeginRolling(int fromValue, int toValue) 
	{
		if (m_rolling == null)
		{
			int interval = GlobalParam.Instance.GetInt(1001);
			int rollTime = GlobalParam.Instance.GetInt(1002);
			m_rolling = new CDecimalRollingDigits(interval, rollTime, OnFRoll);
			m_rolling.SetInt(fromValue, toValue);
			m_rolling.Start();
			m_rollingFinish = false;
			if (m_tsInteraction != null)
			{
				m_tsInteraction.ResetToBeginning();
				m_tsInteraction.PlayForward();
				EventDelegate ed = new EventDelegate(OnTSFinish);
				ed.oneShot = true;
				m_tsInteraction.onFinished.Add(ed);
				m_tsFinish = false;
			}
		}
	}
	
	/// <summary>
	/// Arguments arrive as (current, last) and are swapped, so the roll goes from the last value to
	/// the current one.
	/// </summary>
	public static void OnValueChg(float fCurValue, float fLastValue)
	{
		Show(fLastValue, fCurValue);
	}

	void OnFRoll(float digit, bool isCompleted)
	{
        m_rollingFinish = isCompleted;
        m_lbShowFF.text = ((int)digit).ToString("D");
	}

    void OnRoll(string digit, bool isCompleted)
    {
        m_rollingFinish = isCompleted;
        m_lbShowFF.text = digit;
    }

    /// <summary>
    /// Static, so it marks whichever instance s_uiFF holds when the tween ends, not necessarily the
    /// one that started the tween.
    /// </summary>
    static void OnTSFinish()
    {
        if (s_uiFF != null)
        {
            s_uiFF.m_tsFinish = true;
        }
    }
	public static void Show(float fromValue, float toValue)
	{
		if (CUIManager.Instance.IsUIVisible(CClientPreload_UI.UIIdentity.UIIdentity_UIReadyWarActiv))
		{
			return;
		}
		int ffFrom = (int)fromValue;
		int ffTo = (int)toValue;
		// Values are truncated before comparing. 1234.9 to 1300.2 rolls from 1234 to 1300, while
		// 100.2 to 100.8 both become 100 and nothing is shown.
		if (ffFrom == ffTo)
		{
			//战斗力没增加
			return;
		}
		if (s_uiFF != null)
		{
			s_uiFF.DestroyObj();
			s_uiFF = null;
		}
		PartInfo assetCSV;
		
		assetCSV = FactoryManager.Instance.Load(
			"Prefab",
			"UIFightingForce",
			FactoryManager.FactoryType.Type_FactoryLocalRes,
			null,
			null,
			null);
		
		s_uiFF = ((GameObject)assetCSV.data).GetComponent<CUIFightingForce>();
		s_uiFF.m_partInfo = assetCSV;
		s_uiFF.BeginRolling(ffFrom, ffTo);
		//战力增加 隐藏属性界面图片
		CUIBase uiBase = CUIManager.Instance.GetUI(CClientPreload_UI.UIIdentity.UIIdentity_UISoldierStepLevUp);
		if (uiBase != null && uiBase.GetVisiable())
		{
			CUIRoleModel_StepUp ui = uiBase.GetObj().GetComponent<CUIRoleModel_StepUp>();
			ui.HideAnimation(false);
		}
	}
}
