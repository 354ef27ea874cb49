/*
 * Base for components that form a tree and are refreshed from nested binary packets.
 * RecursiveLoadData checks that a packet's header matches this component's type id and id, hands
 * any payload to the subclass through LoadData, then walks the nested packets. Update entries find
 * or create a child through SASCCreator and recurse into it; remove entries drop the child and
 * notify the subclass. Children live in one dictionary under a 64-bit key that Make64 builds from
 * type id and id.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 所有同步组件的顶级基类
/// </summary>
public abstract class ISynAtomComp
{
    /// <summary>
    /// 同步数据的分块大小
    /// </summary>
    protected const int _nSynAtomBuffSize = 40960;

    /// <summary>
    /// Operation byte read after the id in each header: 0 means no own payload, 1 carries one, and
    /// 2 is accepted only for child entries, where it removes that child.
    /// </summary>
    private enum EM_Operate
    {
        EM_NULL = 0,
        EM_Update = 1,
        EM_Remove = 2,
    }

    /// <summary>
    /// 组件ID
    /// </summary>
    protected int m_id;

    /// <summary>
    /// 组件类型
    /// </summary>
    protected int m_nRTTI;

    /// <summary>
    /// 通过打包好的二进制数据装载出数据内容
    /// </summary>
    /// <returns>实际的二进制内容大小</returns>
    public abstract int LoadData(byte[] pData, int nSize);

    /// <summary>
    /// 创建并装载子组件
    /// </summary>
    /// <returns></returns>
    public abstract ISynAtomComp SASCCreator(int nRTTI, int id);

    /// <summary>
    /// 子组件删除后的通知
    /// </summary>
    /// <param name="nRTTI"></param>
    /// <param name="id"></param>
    public abstract void OnPostDelSubComp(int nRTTI, int id);


    /// <summary>
    /// 子组件库
    /// </summary>
    protected Dictionary<long, ISynAtomComp> m_mComp = new Dictionary<long, ISynAtomComp>();

    public ISynAtomComp(int id, int nRTTI)
    {
        m_id = id;
        m_nRTTI = nRTTI;
    }

    ~ISynAtomComp()
    {
    }

    public int GetID()
    {
        return m_id;
    }

    /// <summary>
    /// 获取组件类别ID
    /// </summary>
    public int GetRTTI()
    {
        return m_nRTTI;
    }

    /// <summary>
    /// Puts a in the high 32 bits and b in the low 32. The &amp; binds tighter than |, and masking
    /// with 0xFFFFFFFF keeps a negative b from sign-extending over a; for a = 2, b = -1 the key is
    /// 0x00000002FFFFFFFF.
    /// </summary>
    public long Make64(int a, int b)
    {
        return ((long)a << 32) | b & 0xFFFFFFFF;
    }

    public long GetID64()
    {
        return Make64(GetRTTI(), GetID());
    }

    /// <summary>
    /// 添加子组件
    /// </summary>
    /// <param name="pComp"></param>
    public void AddSubComp(ISynAtomComp pComp)
    {
        CTCheck.CHECK(pComp != null);
        CTCheck.CHECK(pComp != this);
        // Dictionary.Add throws if a child with the same type id and id is already stored.
        m_mComp.Add(pComp.GetID64(), pComp);
    }

    /// <summary>
    /// 删除子组件
    /// </summary>
    /// <param name="id64"></param>
    public void DelSubComp(long id64)
    {
        // The check fails when no child has that key.
        CTCheck.CHECK(m_mComp.Remove(id64));
    }

    /// <summary>
    /// 获取子组件
    /// </summary>
    /// <param name="id64"></param>
    /// <returns></returns>
    public ISynAtomComp GetSubComp(long id64)
    {
        // Returns null when the key is absent, which RecursiveLoadData uses to decide whether to
        // create the child.
        ISynAtomComp pComp = null;
        if (m_mComp.TryGetValue(id64, out pComp))
        {
        }

        return pComp;
    }

    /// <summary>
    /// 子组件改变的通知
    /// </summary>
    /// <param name="nRTTI"></param>
    /// <param name="id"></param>
    public virtual void OnSubCompChg(int nRTTI, int id)
    {

    }

    public int RecursiveBuildData(byte[] pData, int nSize, bool bAll = false)
    {
        CTCheck.CHECK(false);
        return 0;
    }

    /// <summary>
    /// 递归重载数据
    /// </summary>
    /// <returns>数据装载后对应的大小</returns>
    public int RecursiveLoadData(byte[] pData, int nStartPos, int nSize)
    {
        // The reader covers only nSize bytes from nStartPos, the slice a parent passes for one
        // child.
        CBinXmlR cr = new CBinXmlR(pData, nStartPos, nSize);

        CBinXmlElR el = new CBinXmlElR();

        CTCheck.CHECK(cr.GetRoot(el));
        //组件内容

        CBinXmlElR elChild = new CBinXmlElR();
        CTCheck.CHECK(el.PopChild(elChild));

        // The element id is the type id, so a packet meant for a different component type fails
        // here.
        CTCheck.CHECK(elChild.GetID() == GetRTTI());

        CBinAttrR attrR = new CBinAttrR();
        CTCheck.CHECK(elChild.PopAttr(attrR));

        int id = 0;
        // The id must read as exactly 4 bytes and the operation as 1 byte; a short read fails the
        // check.
        CTCheck.CHECK(attrR.PopInt(out id) == 4);
        CTCheck.CHECK(id == GetID());

        //操作符
        byte op = 0;
        CTCheck.CHECK(attrR.PopByte(out op) == 1);
        if (op == (byte)EM_Operate.EM_Update)
        {
            byte[] buf = new byte[_nSynAtomBuffSize];
            int nLen = attrR.PopBuffer(out buf);
            // Payloads must be smaller than _nSynAtomBuffSize, 40960 bytes.
            CTCheck.CHECK(nLen < _nSynAtomBuffSize);

            //创建组件本体
            if (nLen > 0)
            {
                // LoadData must report consuming exactly the popped length; an empty payload skips
                // LoadData entirely.
                CTCheck.CHECK(LoadData(buf, nLen) == nLen);
            }
        }
        else if (op == (byte)EM_Operate.EM_NULL)
        {

        }
        else
        {
            CTCheck.CHECK(false, "非法的操作符:" + op);
        }
        //递归的解析出子组件的数据

        CBinXmlR cr2 = new CBinXmlR();
        // Each nested reader holds one child's packet; the loop ends when elChild has no more.
        while (elChild.PopR(cr2))
        {
            CBinXmlElR el2 = new CBinXmlElR();
            CTCheck.CHECK(cr2.GetRoot(el2));

            CBinXmlElR elChildChild = new CBinXmlElR();
            CTCheck.CHECK(el2.PopChild(elChildChild));

            int nRTTI = elChildChild.GetID();

            CBinAttrR attrChild = new CBinAttrR();
            CTCheck.CHECK(elChildChild.PopAttr(attrChild));

            int nId = 0;
            CTCheck.CHECK(attrChild.PopInt(out nId) == 4);

            //操作符
            byte op3 = 0;
            CTCheck.CHECK(attrChild.PopByte(out op3) == 1);
            if (op3 == (byte)EM_Operate.EM_Update || op3 == (byte)EM_Operate.EM_NULL)
            {
                ISynAtomComp pComp = GetSubComp(Make64(nRTTI, nId));

                // An unknown child is created and registered before loading, so an update for a
                // new id builds it.
                if (pComp == null)
                {
                    //创建子组件
                    pComp = SASCCreator(nRTTI, nId);
                    CTCheck.CHECK(pComp != null, "nRTTISub=" + nRTTI + " idSub=" + nId);
                    AddSubComp(pComp);
                }

                CTCheck.CHECK(pComp != null);

                // The child checks its own type id and id again inside the recursive call, and
                // must consume its whole slice.
                CTCheck.CHECK(pComp.RecursiveLoadData(cr2.GetBuffer(), cr2.GetStartPos(), cr2.GetSize()) == cr2.GetSize());
                OnSubCompChg(nRTTI, nId);
            }
            else if (op3 == (byte)EM_Operate.EM_Remove)
            {
                // Removing a key that isn't stored fails the check in DelSubComp; the subclass is
                // told only after removal.
                DelSubComp(Make64(nRTTI, nId));
                OnPostDelSubComp(nRTTI, nId);
                OnSubCompChg(nRTTI, nId);
            }
            else
            {
                CTCheck.CHECK(false, "非法的操作符:" + op3);
            }
        }

        // Reports the size of the whole reader rather than a count of bytes read; the parent
        // compares this against the slice size.
        return cr.GetSize();
    }



}
