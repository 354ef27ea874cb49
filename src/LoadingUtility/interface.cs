/*
 * Declares contracts for other classes to implement: straight-line movement, attribute access with
 * change callbacks, rolling number displays, state-machine users and trees, resource generation
 * and loading, and load completion callbacks. No state or logic lives here; each interface only
 * fixes the members an implementer must supply. System is not imported, so Object in these
 * signatures is UnityEngine.Object.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

//线性移动的东东的接口
public interface IMovableObj 
{
    bool IsInLine(IMovableObj other);
    float GetThresholdDistance(IMovableObj other);

    void CheckForward(Vector3 other);

    void Translate(Vector3 fwd);

    void OnObjMoveOver(bool isArrive);

    bool IsMoving();

    bool bMoveAble
    {
        get;
        set;
    }

    Vector3 CurrentPosition
    {
        get;
        set;
    }

    float BodySize
    {
        get;
    }

    float MoveSpeed
    {
        get;
    }

    float MoveAcceLerp
    {
        get;
    }
}
public interface IAttrProvider
{
    /// <summary>
    /// Attributes are read and written as double, keyed by EM_ATTR_DEFINE, and callbacks are
    /// attached and detached per attribute.
    /// </summary>
    double      GetAttr( EM_ATTR_DEFINE emAttr );

    void        SetAttr( EM_ATTR_DEFINE emAttr, double fValue );

    void        AttachDlg( EM_ATTR_DEFINE emAttr, CAttrChg.FDAttrChg dlg );

    void        DetachDlg( EM_ATTR_DEFINE emAttr, CAttrChg.FDAttrChg dlg );
}

interface IRollingDigits
{
	//类似animation
	bool SetString(string from, string to);
	bool SetInt(int from, int to);
	bool SetFloat(float from, float to);
}

//状态机用户接口
public interface ISMUser
{
	StateMachine SMEngine
	{
		get;
		set;
	}

	bool CheckFact(int nFact);  //监视条件
	void OnStateUpdate(int nState);
	void OnStateEnter(int nState);
	void OnStateExit(int nState);
	void ProcMsg(CSMMsg msg, int nState);
}

//状态机树状结构接口
public interface ISMTree : IEnumerable
{
	bool AddChild(SMOwner child);
	/// <summary>
	/// child defaults to null, so callers may write RemoveChild() with no argument; what null then
	/// means is left to the implementer.
	/// </summary>
	bool RemoveChild(SMOwner child = null);
	int GetChildNum();
}
public interface IElement
{
	//获得该元素时批量加载资源
	Object Generate(ref List<int> lResList);
	void ChgLevel();
}
public interface IXTResLoad
{
	//同时进行实例化
	Object InstancePrefab(string strPath, string strPerfabName, bool DonDestryOnChgLev);
	//只加载不实例化
	XTLoadTask LoadAsync(string strPath, string strPerfabName, XTLoadTask.OnComplate load, object data, bool bCreateInstance, bool DonDestryOnChgLev);
	//克隆一个物件
	GameObject CloneElemnt(string strName);
	//获得进度
	float GetProgress(string strPath, string strPerfabName);

	void Dump();
	void DeletePrefab(string strPath, string strPerfabName);

	void OnDestroy();
	bool Destroy(Object obj);
	bool DestroyUseObj(Object obj);

	void ChgLevel();

}

public interface ILoadReq 
{   
    void OnLoadComplete( Object obj , object data );
}

namespace LoadingUtility
{
	/// <summary>
	/// TLOADER must itself implement this interface, so each loader passes its own type as the
	/// first argument, and the delegate type comes from LoadingBase with the same two arguments.
	/// </summary>
	public interface ILoaderBase<TLOADER, TMEDIA>
		where TLOADER : ILoaderBase<TLOADER, TMEDIA>
	{
		//get or set
		LoadingBase<TLOADER, TMEDIA>.DlgLoaded DlgLoaded
		{
			get;
			set;
		}
	}
}
