/*
 * Keeps a lazily created singleton pool of damage-number objects. AddDamageMumber reuses the first
 * pooled object that is inactive, or loads a new one from the local prefab when none is free, and
 * passes the text, role and mode to its CUIDamageMumber component. FindFreeObj also drops pooled
 * entries whose objects have been destroyed, so the index it returns is valid for the list as it
 * then stands.
 */
using UnityEngine;
using System.Collections.Generic;


public class CUIDamageMumberMgr
{
	private	class ST_DamageInfo
	{
		public	bool	bFree	= false;
		public	string	strDamage = string.Empty;
		public	Vector3 vPos	  = Vector3.zero;
	}
	
	private	List<ST_DamageInfo> m_listDamageInfo = new List<ST_DamageInfo>();
	/// <summary>
	/// Pooled objects. An inactive one counts as free for reuse.
	/// </summary>
	private	List<GameObject>	m_listDamageObj = new List<GameObject>();
	
	static CUIDamageMumberMgr m_Instance = null;
	
	public static CUIDamageMumberMgr Instance{
		get{
			if( m_Instance == null )
			{
				m_Instance = new CUIDamageMumberMgr();
			}
			return m_Instance;
		}
	}
	
	/// <summary>
	/// Drops the singleton so the next Instance access builds a fresh, empty pool. Objects that
	/// were already loaded are not touched here.
	/// </summary>
	public static void Destroy()
	{
		m_Instance = null;
	}
	
	public void AddDamageMumber( string strDamage, CRole objRole, CUIDamageMumber.DamageMode damageMode = CUIDamageMumber.DamageMode.Damage )
	{
		int iIdx = FindFreeObj();
		if( iIdx == -1 )
		{
			PartInfo pInfo = FactoryManager.Instance.Load("Prefab", "UIDamageMumber", FactoryManager.FactoryType.Type_FactoryLocalRes, null, null, typeof(GameObject) );
			GameObject pObj = (GameObject)pInfo.data;

			// The new object joins the pool at once, so it becomes reusable after it is later
			// deactivated.
			m_listDamageObj.Add( pObj );
			
			CUIDamageMumber objUIDamageMumber = pObj.GetComponent<CUIDamageMumber>();
			objUIDamageMumber.SetDamage( strDamage, objRole, damageMode );
		}
		else
		{
			GameObject pObj = m_listDamageObj[iIdx];
			CUIDamageMumber objUIDamageMumber = pObj.GetComponent<CUIDamageMumber>();
			objUIDamageMumber.SetDamage( strDamage, objRole, damageMode );
		}
	}
	
	int FindFreeObj()
	{
		if( m_listDamageObj.Count <= 0 )
			return -1;
		
		for( int i = 0; i < m_listDamageObj.Count; i++ )
		{
			if( m_listDamageObj[i] == null )
			{
				// Removing the entry and decrementing i keeps the loop on the element that slid
				// into this slot. Destroyed objects compare equal to null in Unity.
				m_listDamageObj.RemoveAt( i-- );
				continue;
			}
			if( !m_listDamageObj[i].activeSelf )
				return i;
		}
		return -1;
	}
	
}
