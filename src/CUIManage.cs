/*
 * Tracks loaded NGUI screens and floating combat text. CUIBase holds one screen's load settings
 * and, once OnLoadComplete receives the instantiated GameObject, shows or hides it with an
 * optional UIFade animation while reporting opens and closes to CHelpMgr. CUIDamageTextMgr is a
 * lazy singleton that gives each role one damage-text object and one skill-shout object; it loads
 * each prefab through FactoryManager on first use and reuses the object afterwards. The
 * load-request classes carry the text and role into the factory callback, which configures the
 * loaded object.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

public class CUIBase
{
    /// <summary>
    /// bVisible is stored only as the first-visible flag; the current visibility starts as false
    /// until SetVisible runs.
    /// </summary>
    public CUIBase(CClientPreload_UI.UIIdentity emUIIdentity,   CUIManager.UILayer emUILayer, int nLayerFlag, string strPath, bool bVisible, XTLoadTask.OnComplate load, object data, bool chgLvDestory)
    {
        m_emUIIdentity = emUIIdentity;
        m_emUILayer = emUILayer;
        m_nLayerFlag = nLayerFlag;

        m_strPath = strPath;
        m_bFirstVisiable = bVisible ;
        m_OnCompleteDelegate = load;

        m_data = data;

        m_ChgLvDestroy = chgLvDestory;
        
    }

    public GameObject GetObj()
    {
        return m_obj;
    }

    /// <summary>
    /// Acts only on objects that have a UIRoot, and then gives the camera only to the first
    /// UIAnchor found, inactive ones included. m_obj must already have been set by OnLoadComplete.
    /// </summary>
    public void SetCamera(Camera uiCamera)
    {
        UIRoot root = m_obj.GetComponent<UIRoot>();

        if (root != null)
        {
            UIAnchor[] anchors = m_obj.GetComponentsInChildren<UIAnchor>(true);

            if (anchors != null  && anchors.Length > 0 && anchors[0] != null)
            {
                anchors[0].uiCamera = uiCamera;
            }
        }
    }
    public bool GetChgLvDestory()
    {
        return  m_ChgLvDestroy;
    }
    public bool GetVisiable()
    {
        return m_bVisible;
    }
    public bool GetFirstVisiable()
    {
        return m_bFirstVisiable;
    }

    public bool GetIsFirstChangeVisiable()
    {
        return m_bFirstChangeVisiable;
    }

    public CClientPreload_UI.UIIdentity GetUIIdentity()
    {
        return m_emUIIdentity;
    }

    public CUIManager.UILayer GetUILayer()
    {
        return m_emUILayer;
    }
    public int GetLayerFlag()
    {
        return m_nLayerFlag;
    }
    public string GetPath()
    {
        return m_strPath;
    }

    public object GetData()
    {
        return m_data;
    }

    public XTLoadTask.OnComplate GetLoadCompleteDelegate()
    {
        return m_OnCompleteDelegate;
    }

    public void SetVisible(bool bVisible, bool chgAni = true)
    {
        // Acts when the requested state differs from the stored flag or from the object's active
        // state, and always on the very first call, so an initial show or hide is applied even if
        // the flags already match. The object must already be loaded.
        if (m_bVisible != bVisible || GetObj().activeSelf != bVisible || m_bFirstChangeVisiable)
        {//change
            
            // The flag changes at once, even when a fade is about to run.
            m_bVisible = bVisible;
            m_bFirstChangeVisiable = false;
            if (false == bVisible)
            {
                
                UIFade UIFadeScript = m_obj.GetComponent<UIFade>();
                // With a UIFade and chgAni true, the fade handles the change; otherwise the close
                // message is sent before deactivation, and when showing, the refresh message is
                // sent after activation, so in both branches it reaches an active object.
                if (UIFadeScript != null && (chgAni))
                {
                    UIFadeScript.FadeOut();
                }

                else
                {
                    UICamera.Notify(m_obj, "UIMangerClose", null);
                    GetObj().SetActive(false);
                }
                CHelpMgr.Instance.OnTrigger(CHelpMgr.EM_HelpTrigger.CloseUI, m_emUIIdentity);
            }
            else
            {
                UIFade UIFadeScript = m_obj.GetComponent<UIFade>();
                if (UIFadeScript != null && (chgAni))
                {
                    UIFadeScript.FadeIn();
                }
                else
                {
                    GetObj().SetActive(true);
                    UICamera.Notify(m_obj, "UIManagerOpenRefresh", null);
                }
                
                CHelpMgr.Instance.OnTrigger(CHelpMgr.EM_HelpTrigger.OpenUI, m_emUIIdentity);
            }
        }
    }

    /// <summary>
    /// A null object is ignored and the load stays incomplete. The loaded object is kept across
    /// scene loads with DontDestroyOnLoad.
    /// </summary>
    public void OnLoadComplete(GameObject obj)
    {
        if (obj != null)
        {
            m_obj = obj;
            SetCamera(CUIManager.Instance.GetUICamera());
            
            UnityEngine.GameObject.DontDestroyOnLoad(m_obj);
            m_bLoadComplete = true;
        }

        
    }

    UnityEngine.GameObject m_obj;
    object  m_data;
    string  m_strPath = string.Empty;

    bool m_bLoadComplete;
    bool m_bVisible;
    bool m_bFirstVisiable = true;
    bool m_bFirstChangeVisiable = true;
    bool m_ChgLvDestroy = true;
    int m_nLayerFlag;

    
	/// <summary>
	/// Setting a new value rescales the first UIAnchor in the object by the ratio new/old, scaling
	/// its localScale and its x and y position but not z: going from 1 to 1.5 turns a position of
	/// (100, 50) into (150, 75). The stored value changes only when that anchor exists, so the next
	/// ratio is taken from the last scale actually applied.
	/// </summary>
	public  float  Scale  //用来控制缩放，
	{
		get {
			return  m_fScaling ;	
		}
		set{
			if(value != m_fScaling )
			{
				GameObject obj = GetObj();
				if( obj != null)
				{
					UIAnchor anchor = obj.GetComponentInChildren<UIAnchor>();
					if(anchor != null)
					{
						Transform trans = anchor.gameObject.GetComponent<Transform>();
						if( trans  != null)
						{
                            trans.localScale    *= value / m_fScaling;
                            Vector3 posChange = trans.localPosition;
                            posChange.x         *= value / m_fScaling;
                            posChange.y         *= value / m_fScaling;
                            trans.localPosition = posChange ;
							
							
							m_fScaling = value;
						}
					}
				}
			}
		}
	}

    float m_fScaling = 1f;

    XTLoadTask.OnComplate m_OnCompleteDelegate;

    CUIManager.UILayer m_emUILayer;
    CClientPreload_UI.UIIdentity m_emUIIdentity;
}

/// <summary>
/// Base for UI scripts; the default hooks do nothing and IsSomePartsLoad reports false.
/// </summary>
public abstract class CUIInterfaceMonoBehaviour : MonoBehaviour
{
    public virtual void OnLoadComplete(UnityEngine.Object obj,object data) { }
    public virtual void OnVisiableChange(bool bVisiable) { }
    public virtual bool IsSomePartsLoad()
    {
        return false;
    }
}

public class I3DGameObjectLoadReq
{
    public Vector3 vInitPos;
    public Vector3 vInitDir;

    /// <summary>
    /// Places a loaded object at vInitPos and reads vInitDir as Euler angles in degrees; obj must
    /// be a GameObject or the cast throws.
    /// </summary>
    public virtual void OnLoadComplete(UnityEngine.Object obj,object data)
    {
        GameObject objRole = (GameObject)obj;
        objRole.transform.position = vInitPos;
        objRole.transform.rotation = Quaternion.Euler(vInitDir);
    }
}

public class CUIDamageTextMgr
{
    public static CUIDamageTextMgr Instance
    {
        get
        {
            if (m_Instance == null)
            {
                m_Instance = new CUIDamageTextMgr();
            }
            return m_Instance;
        }
    }

    public static void Destroy()
    {
        m_Instance = null;
    }

    /// <summary>
    /// textDic records the roles that already have a damage-text object; only the presence of the
    /// key matters. The first call for a role loads the prefab, and later calls reuse the
    /// CUIDamageText under that role.
    /// </summary>
    public void AddLog(string strText, CRole objRole, CUIDamageText.DamageMode mode = CUIDamageText.DamageMode.Hit)
    {
        bool hasDic = false;
        if (!textDic.TryGetValue(objRole, out hasDic))
        {
            CLoadReq_UIDamageText req = new CLoadReq_UIDamageText();
            req.strText = strText;
            req.bVisiable = true;
            req.mode = mode;
            req.role = objRole;
            PartInfo part = FactoryManager.Instance.Load("Prefab", "DamageText",
                            FactoryManager.FactoryType.Type_FactoryLocalRes, new Factory.BaseCallBack(req.OnLoadComplete),
                            req,
                            typeof(GameObject));
            // The instance returned in part.data is parented to the role straight away, while the
            // first text itself reaches the component through req in the callback.
            GameObject objText = (GameObject)part.data;

            objText.transform.parent = objRole.ObjRole.transform;

            objText.transform.localPosition = new Vector3(0f, 0f, 0f);
            // Crits show larger than normal hits, and heroes larger than other roles (1, 0.8, 0.5,
            // 0.4); the sign of x copies the role's facing, so a role with localScale.x = -2 gets
            // x = -1 for a hero crit, and x = 0 also counts as negative.
            if (mode == CUIDamageText.DamageMode.Crit)
            {
                if(objRole.RoleType == CRoleManager.EM_RoleType.EM_RoleType_Hero)
                {
                    objText.transform.localScale = new Vector3((1f) * (objRole.ObjRole.transform.localScale.x > 0 ? 1 : -1), 1f, 1f);
                }
                else
                {
                    objText.transform.localScale = new Vector3((0.8f) * (objRole.ObjRole.transform.localScale.x > 0 ? 1 : -1), 0.8f, 1f);
                }                
            }
            else
            {
                if (objRole.RoleType == CRoleManager.EM_RoleType.EM_RoleType_Hero)
                {
                    objText.transform.localScale = new Vector3((0.5f) * (objRole.ObjRole.transform.localScale.x > 0 ? 1 : -1), 0.5f, 1f);
                }
                else
                {
                    objText.transform.localScale = new Vector3((0.4f) * (objRole.ObjRole.transform.localScale.x > 0 ? 1 : -1), 0.4f, 1f);
                }
            }
            textDic.Add(objRole, true);    
        }
        else
        {
            //send data
            CUIDamageText objNGUITest = objRole.ObjRole.GetComponentInChildren<CUIDamageText>();
            // If no CUIDamageText is found under the role, the text is dropped; the role stays in
            // textDic, so no new object is loaded.
            if (objNGUITest != null)
            {
                objNGUITest.AddLog(strText, objRole, mode);

                objNGUITest.transform.localPosition = new Vector3(0f, 0f, 0f);
                if (mode == CUIDamageText.DamageMode.Crit)
                {
                    if (objRole.RoleType == CRoleManager.EM_RoleType.EM_RoleType_Hero)
                    {
                        objNGUITest.transform.localScale = new Vector3(1f * (objRole.ObjRole.transform.localScale.x > 0 ? 1 : -1), 1f, 1f);
                    }
                    else
                    {
                        objNGUITest.transform.localScale = new Vector3(0.8f * (objRole.ObjRole.transform.localScale.x > 0 ? 1 : -1), 0.8f, 1f);
                    }
                }
                else
                {
                    if (objRole.RoleType == CRoleManager.EM_RoleType.EM_RoleType_Hero)
                    {
                        objNGUITest.transform.localScale = new Vector3(0.5f * (objRole.ObjRole.transform.localScale.x > 0 ? 1 : -1), 0.5f, 1f);
                    }
                    else
                    {
                        objNGUITest.transform.localScale = new Vector3(0.4f * (objRole.ObjRole.transform.localScale.x > 0 ? 1 : -1), 0.4f, 1f);
                    }
                    
                }
            }
        }
    }
    /// <summary>
    /// Roles already in m_dicRoleSkillShout get their existing dialog reactivated and updated;
    /// other roles trigger a prefab load, and only the load callback adds the role to the
    /// dictionary.
    /// </summary>
    public void AddSkillShout(string szText, CRole objRole)
    {
        GameObject objShout = null;
        if (!m_dicRoleSkillShout.TryGetValue(objRole, out objShout))
        {
            CLoadReq_UISkillText req = new CLoadReq_UISkillText();
            req.szText = szText;
            req.bVisiable = true;
            req.role = objRole;
            PartInfo part = FactoryManager.Instance.Load("Prefab", "UIHeroDialog",
                FactoryManager.FactoryType.Type_FactoryLocalRes, new Factory.BaseCallBack(req.OnLoadComplete),
                req,
                typeof(GameObject));
        }
        else
        {
            NGUITools.SetActive(objShout, true);

            CUIHeroDialog scriptUIHeroDialog = objShout.GetComponent<CUIHeroDialog>();
            if (scriptUIHeroDialog != null)
            {
                scriptUIHeroDialog.SetInfo(szText, objRole);
            }
        }
    }
    public CUIDamageTextMgr()
    {

    }
    /// <summary>
    /// Factory callback for damage text: writes the first entry and sets visibility from bVisiable,
    /// which AddLog sets to true.
    /// </summary>
    public class CLoadReq_UIDamageText : ILoadReq
    {
        public void OnLoadComplete(UnityEngine.Object obj, object data)
        {
            GameObject objText = (GameObject)obj;
            CLoadReq_UIDamageText req = (CLoadReq_UIDamageText)data;
            CUIDamageText objCUIDamageText = objText.GetComponent<CUIDamageText>();
            objCUIDamageText.AddLog(req.strText, req.role, req.mode);

            NGUITools.SetActiveSelf(objText, bVisiable);
        }
        public bool bVisiable;
        public string strText;
        public CUIDamageText.DamageMode mode;
        public CRole role;
    }
    public class CLoadReq_UISkillText : ILoadReq
    {
        public void OnLoadComplete(UnityEngine.Object obj, object data)
        {
            GameObject objShout = (GameObject)obj;
            CLoadReq_UISkillText req = (CLoadReq_UISkillText)data;
            NGUITools.SetActiveSelf(objShout, bVisiable);
            CUIHeroDialog scriptUIHeroDialog = objShout.GetComponent<CUIHeroDialog>();
            scriptUIHeroDialog.SetInfo(szText, req.role);
            // Registers the loaded dialog so later shouts for this role reuse it; Dictionary.Add
            // throws if the role is already present.
            CUIDamageTextMgr.Instance.m_dicRoleSkillShout.Add(req.role, objShout);
        }
        public bool bVisiable;
        public string szText;
        public CRole role;
    }

    protected bool m_bCreate;
    private Dictionary<CRole, bool> textDic = new Dictionary<CRole, bool>();
    public Dictionary<CRole, GameObject> m_dicRoleSkillShout = new Dictionary<CRole, GameObject>();
    private static CUIDamageTextMgr m_Instance;
}
