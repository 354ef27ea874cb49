/*
 * Frames a rectangular hole with eight boxes on a fixed-size layout whose origin is its centre, so
 * everything outside the hole is covered. Awake maps the eight assigned objects by position and
 * hooks their clicks. CaculateBox then sizes each box by its local scale to fill the margin
 * between the hole and a layout edge, and moves the edge boxes to line up with the hole. Clicks
 * only reach CHelpMgr after a call that passed bAll as true.
 */
using UnityEngine;
using System.Collections.Generic;

public class UICaculateBox : MonoBehaviour 
{
	public enum BoxType
	{
		TopLeft,
		Top,
		TopRight,
		Left,
		Center,
		Right,
		BottomLeft,
		Bottom,
		BottomRight,
	}

	/// <summary>
	/// Layout size in local units; half of each is the distance from centre to edge, using integer
	/// division, so 1281 would give 640.
	/// </summary>
	public int m_nMaxWidth = 1280;
	public int m_nMaxHeight = 720;
	/// <summary>
	/// Unscaled box size; each margin is divided by it to get a scale factor.
	/// </summary>
	public float m_fBoxSizeX = 10f;
	public float m_fBoxSizeY = 10f;

	public GameObject m_objTopLeft;  
	public GameObject m_objTop;      
	public GameObject m_objTopRight; 
	public GameObject m_objLef;      
	public GameObject m_objRight;    
	public GameObject m_objBottomLef;
	public GameObject m_objBottom;   
	public GameObject m_objBottomRight;


	/// <summary>
	/// Holds no Center entry, so looking up BoxType.Center would throw.
	/// </summary>
	Dictionary<BoxType, GameObject> m_mAllBox = new Dictionary<BoxType, GameObject>();

	public bool m_bDebug;
	public GameObject m_objDebugTarget;
	public float m_fTargetSizeX;
	public float m_fTargetSizeY;

	bool m_bInit;

	/// <summary>
	/// Set by each CaculateBox call; decides whether box clicks are forwarded.
	/// </summary>
	bool m_bAll;


	/// <summary>
	/// Must run before CaculateBox, which reads the dictionary; Add throws if a key is added twice.
	/// </summary>
	void Awake()
	{
		m_mAllBox.Add(BoxType.TopLeft, m_objTopLeft);
		m_mAllBox.Add(BoxType.Top, m_objTop);
		m_mAllBox.Add(BoxType.TopRight, m_objTopRight);
		m_mAllBox.Add(BoxType.Left, m_objLef);
		m_mAllBox.Add(BoxType.Right, m_objRight);
		m_mAllBox.Add(BoxType.BottomLeft, m_objBottomLef);
		m_mAllBox.Add(BoxType.Bottom, m_objBottom);
		m_mAllBox.Add(BoxType.BottomRight, m_objBottomRight);

		m_bInit = true;

		UIEventListener.Get (m_objTopLeft).onClick += OnClickBox;
		UIEventListener.Get (m_objTop).onClick += OnClickBox;
		UIEventListener.Get (m_objTopRight).onClick += OnClickBox;
		UIEventListener.Get (m_objLef).onClick += OnClickBox;
		UIEventListener.Get (m_objRight).onClick += OnClickBox;
		UIEventListener.Get (m_objBottomLef).onClick += OnClickBox;
		UIEventListener.Get (m_objBottom).onClick += OnClickBox;
		UIEventListener.Get (m_objBottomRight).onClick += OnClickBox;
	}

	void OnClickBox(GameObject go)
	{
		if(m_bAll)
		{
			CHelpMgr.Instance.DoBusiness();
		}
	}

	public void CaculateBox(GameObject obj, float fSizeX, float fSizeY, bool bAll = false)
	{
		m_bAll = bAll;

		// Placing Top at the target's world position and reading its localPosition converts the
		// hole centre into Top's parent space, which the other boxes are then treated as sharing.
		Vector3 vTargetPos = obj.transform.position;

		m_mAllBox[BoxType.Top].transform.position = vTargetPos;

		float fPosX = m_mAllBox[BoxType.Top].transform.localPosition.x;
		float fPosY = m_mAllBox[BoxType.Top].transform.localPosition.y;

		// With the hole at (100, 50) and size 200 by 100, the margins are left 640, right 440, top
		// 260 and bottom 360, so 640+200+440 = 1280 and 260+100+360 = 720.
		float fLeft = m_nMaxWidth / 2 + fPosX - fSizeX / 2f;
		float fRight = m_nMaxWidth / 2 - fPosX - fSizeX / 2f;
		float fTop = m_nMaxHeight / 2 - fPosY - fSizeY / 2f;
		float fBottom = m_nMaxHeight / 2 + fPosY - fSizeY / 2f;

		float fLeftScaleX = fLeft / m_fBoxSizeX;
		float fRightScaleX = fRight / m_fBoxSizeX;
		float fTopScaleY = fTop / m_fBoxSizeY;
		float fBottomScaleY = fBottom / m_fBoxSizeY;
		float fScaleX = fSizeX / m_fBoxSizeX;
		float fScaleY = fSizeY / m_fBoxSizeY;

		m_mAllBox [BoxType.TopLeft].transform.localScale = new Vector3 (fLeftScaleX, fTopScaleY, m_mAllBox [BoxType.TopLeft].transform.localScale.z);
		m_mAllBox [BoxType.Top].transform.localScale = new Vector3 (fScaleX, fTopScaleY, m_mAllBox [BoxType.Top].transform.localScale.z);
		m_mAllBox [BoxType.TopRight].transform.localScale = new Vector3 (fRightScaleX, fTopScaleY, m_mAllBox [BoxType.TopRight].transform.localScale.z);

		m_mAllBox [BoxType.Left].transform.localScale = new Vector3 (fLeftScaleX, fScaleY, m_mAllBox [BoxType.Left].transform.localScale.z);
		m_mAllBox [BoxType.Right].transform.localScale = new Vector3 (fRightScaleX, fScaleY, m_mAllBox [BoxType.Right].transform.localScale.z);

		m_mAllBox [BoxType.BottomLeft].transform.localScale = new Vector3 (fLeftScaleX, fBottomScaleY, m_mAllBox [BoxType.BottomLeft].transform.localScale.z);
		m_mAllBox [BoxType.Bottom].transform.localScale = new Vector3 (fScaleX, fBottomScaleY, m_mAllBox [BoxType.Bottom].transform.localScale.z);
		m_mAllBox [BoxType.BottomRight].transform.localScale = new Vector3 (fRightScaleX, fBottomScaleY, m_mAllBox [BoxType.BottomRight].transform.localScale.z);

		// Top is pinned to the layout's upper edge and Bottom follows the hole's x; corner boxes
		// keep their positions.
		m_mAllBox [BoxType.Top].transform.localPosition = new Vector3 (fPosX, m_nMaxHeight / 2, m_mAllBox [BoxType.Top].transform.localPosition.z);
		m_mAllBox [BoxType.Left].transform.localPosition = new Vector3 (m_mAllBox [BoxType.Left].transform.localPosition.x, fPosY, m_mAllBox [BoxType.Left].transform.localPosition.z);
		m_mAllBox [BoxType.Right].transform.localPosition = new Vector3 (m_mAllBox [BoxType.Right].transform.localPosition.x, fPosY, m_mAllBox [BoxType.Right].transform.localPosition.z);
		m_mAllBox [BoxType.Bottom].transform.localPosition = new Vector3 (fPosX, m_mAllBox [BoxType.Bottom].transform.localPosition.y, m_mAllBox [BoxType.Bottom].transform.localPosition.z);
	}

	/// <summary>
	/// Debug trigger: runs one layout pass on the debug target, with bAll left false, then clears
	/// the flag so it does not repeat.
	/// </summary>
	void Update()
	{
		if (m_bDebug) 
		{
			CaculateBox (m_objDebugTarget, m_fTargetSizeX, m_fTargetSizeY);

			m_bDebug = false;
		}
	}
}
