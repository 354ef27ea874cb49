/*
 * Positions a tutorial hint: an arrow at a target object plus configured offsets, a text block at
 * one of five layout points, and a highlight box that UICaculateBox computes around the target.
 * The layout points are built once in Awake from the resolution and panel-size fields. When a step
 * is a drag hint, the arrow's TweenPosition is aimed at the object named by the next help entry.
 */
using System.Collections.Generic; 
using UnityEngine; 



public class CUIHelpDialog : MonoBehaviour 
{
	
	public UILabel m_UILabel_Info;
	public GameObject m_GameObject_ClewBlock;
	public UISprite m_UISprite_ClewBlock;
	public GameObject m_GameObject_Arrow;
	
	public UICaculateBox m_UICaculateBox;

	public int m_nWidth = 1280;
	public int m_nHeight = 720;
	
	/// <summary>
	/// The bottom points are inset by half the panel size; e.g. BottomLeft is (-640+283, -360+161)
	/// = (-357, -199) with the defaults.
	/// </summary>
	public int m_nBackWidth = 566;
	public int m_nBackHeight = 323;

	public enum EM_ClewPos
	{
		Null = 0,
		Center,
		TopLeft,
		TopRight,
		BottomLeft,
		BottomRight,
	}

	public enum EM_ArrowDirection
	{
		Null = 0,
		Down,
		Up,
		Right,
		Left,
	}

	

	private GameObject m_objClip;
	
	/// <summary>
	/// Null has no entry, so emClewPos must be 1 to 5 for the lookup to succeed.
	/// </summary>
	protected Dictionary<EM_ClewPos, Vector2> m_dicClewPos = new Dictionary<EM_ClewPos, Vector2>();
	

	void Awake ()
	{
		m_dicClewPos.Add(EM_ClewPos.Center, new Vector2(0, 0));
		m_dicClewPos.Add(EM_ClewPos.TopLeft, new Vector2(-m_nWidth/2, m_nHeight/2));
		m_dicClewPos.Add(EM_ClewPos.TopRight, new Vector2(m_nWidth/2, m_nHeight/2));
		m_dicClewPos.Add(EM_ClewPos.BottomLeft, new Vector2(-m_nWidth/2+m_nBackWidth/2, -m_nHeight/2+m_nBackHeight/2));
		m_dicClewPos.Add(EM_ClewPos.BottomRight, new Vector2(m_nWidth/2-m_nBackWidth/2, -m_nHeight/2+m_nBackHeight/2));
	}


	public void ShowAround(bool bShow)
	{
		NGUITools.SetActiveByEnable(m_UILabel_Info.gameObject, bShow);
		NGUITools.SetActiveByEnable(m_GameObject_ClewBlock.gameObject, bShow);
		NGUITools.SetActiveByEnable(m_GameObject_Arrow.gameObject, bShow);
	}
	
	public void SetCoordinateData(CTBLInfo.ST_HelpVar objHelpVar, Vector2 vSize_Target, Vector2 vOffset_Target, UnityEngine.GameObject objTarget)
	{
		Debug.LogWarning("Screen.width = " + Screen.width);
		Debug.LogWarning("Screen.height = " + Screen.height);


		// The world position is set first, then the offsets are added in local space.
		m_GameObject_Arrow.transform.position = objTarget.transform.position;

		m_GameObject_Arrow.transform.localPosition = new Vector3(m_GameObject_Arrow.transform.localPosition.x + objHelpVar.nOffsetX, m_GameObject_Arrow.transform.localPosition.y + objHelpVar.nOffsetY, m_GameObject_Arrow.transform.localPosition.z);
		

		
		m_UILabel_Info.text = objHelpVar.strDesc;
		m_GameObject_ClewBlock.transform.localPosition = new Vector3(m_dicClewPos[(EM_ClewPos)objHelpVar.emClewPos].x, m_dicClewPos[(EM_ClewPos)objHelpVar.emClewPos].y, m_GameObject_ClewBlock.transform.localPosition.z);



		ShowAround(true);

		// A value of -2 hides the arrow and boxes the target with zero size and the extra flag
		// set; any other value passes the configured target size.
		if (objHelpVar.nTrggerValue01 == -2)
		{
			NGUITools.SetActive(m_GameObject_Arrow, false);
			m_UICaculateBox.CaculateBox(objTarget, 0, 0, true);
		}
		else
		{
			m_UICaculateBox.CaculateBox(objTarget, objHelpVar.nTargetSize_x, objHelpVar.nTargetSize_y);
		}


		TweenPosition obj = m_GameObject_Arrow.GetComponent<TweenPosition>();
		// A value of -1 with OpenUI or DragOver makes the arrow slide from its spot toward the
		// next entry's target, which must be a Drag step.
		if (objHelpVar.nTrggerValue01 == -1
		    && (objHelpVar.emTriggerType == CHelpMgr.EM_HelpTrigger.OpenUI
		    || objHelpVar.emTriggerType == CHelpMgr.EM_HelpTrigger.DragOver))
		{
			obj.enabled = true;
			
			obj.from = m_GameObject_Arrow.transform.localPosition;
			
			
			GameObject objTo = null;
			CTBLInfo.ST_HelpVar tblVar = CTBLInfo.Inst.GetHelpVar_ID(objHelpVar.listNextID[0]);
			
			CTCheck.CHECK(tblVar.emTriggerType == CHelpMgr.EM_HelpTrigger.Drag);
			
			
			CUIBase objUIBase = CUIManager.Instance.GetUI(tblVar.emTargetUI);
			if (objUIBase != null)
			{		
				// Includes inactive children, and the first matching name wins.
				foreach(Transform v in objUIBase.GetObj().GetComponentsInChildren<Transform>(true))
				{
					if (v.name == tblVar.strTargetName)
					{
						objTo = v.gameObject;
						break;
					}
				}
			}
			
			
			if (objTo != null)
			{
				// Converted into the arrow parent's space to match the local from value.
				obj.to = m_GameObject_Arrow.transform.parent.InverseTransformPoint(objTo.transform.position);
			}
			else
			{
				Debug.LogError("CUIHelpDialog.SetCoordinateData objTo=null UI=" + tblVar.emTargetUI);
			}
		}
		else
		{
			obj.enabled = false;
		}	
	}
	
}
