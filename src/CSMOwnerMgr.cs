/*
 * Keeps one state-machine owner per user object in a singleton registry. It creates owners by
 * reflection from a type tag and answers lookups and parent/child questions through them. Create
 * reuses an existing owner for the same user. The tree helpers resolve a user to its owner and do
 * nothing, or return false, when none is registered.
 */
using System.Collections.Generic;
using System.Reflection;


public class CSMOwnerMgr
{
    // 持有类
    Dictionary<object,SMOwner> m_dicSMOwners = new Dictionary<object,SMOwner>();

    // 互斥报文
    object m_synObj = new object();
        
   	// 私有构造函数
    private CSMOwnerMgr()
    {        
	}
    
   	// 单实例对象
    static CSMOwnerMgr s_smMgr = null;

    // 获取单列对象
    public static CSMOwnerMgr Inst()
    {
    	if(s_smMgr == null)
    	{
    	    s_smMgr = new CSMOwnerMgr();
    	}
    	return s_smMgr;
    }
    
    // 清空
    public static void Release()
    {
        s_smMgr = null;
    }
    public void Cleanup()
    {
        m_dicSMOwners.Clear();
    }
    public enum SMO_TYPE
    {
        SMO_TYPE_Soldier,
        SMO_TYPE_Formation,
    };
    // 创建一个状态机
    public SMOwner Create(SMO_TYPE type, EM_SMType sm, object user)
    {
        SMOwner smo = null;

        // The lookup runs before the lock is taken; a user that is already registered gets its
        // existing owner back and nothing is created.
        smo = GetSMOwnerByUser(user);

        lock(m_synObj)
        {
            if(smo == null)
            {
                switch (type)
                {
                    case SMO_TYPE.SMO_TYPE_Soldier:
                        object[] Soldier_arr = new object[]{user, sm};
                        // Creates the class by its simple name in the executing assembly, ignoring
                        // case, with user and sm as constructor arguments. CreateInstance returns
                        // null if no such type is found, and then nothing is registered.
                        smo = (SMOwner)(Assembly.GetExecutingAssembly().CreateInstance(typeof(CSMSoldier).Name, true, BindingFlags.Default, null, Soldier_arr, null, null));
                        break;
                    case SMO_TYPE.SMO_TYPE_Formation:
                        object[] Formation_arr = new object[]{user, sm};
                        smo = (SMOwner)(Assembly.GetExecutingAssembly().CreateInstance(typeof(CSMFormation).Name, true, BindingFlags.Default, null, Formation_arr, null, null));
                        break;
                }

                if(smo != null)
                {
                    m_dicSMOwners.Add(user, smo);
                }
            }
        }
        
        return smo;
    }
   	// 通过用户查找持有者
    public SMOwner GetSMOwnerByUser(object user)
    {
        SMOwner smo = null;
        // TryGetValue leaves smo null for an unknown user; a null user makes the dictionary throw
        // ArgumentNullException.
        m_dicSMOwners.TryGetValue(user, out smo);
        return smo;
    }
    // 用于绑定父子关系
    public void AssignChild(SMOwner_Tree smo, object user)
    {
        SMOwner smoRcv = GetSMOwnerByUser(user);
        if(smoRcv != null)
        {
            smo.AddChild(smoRcv);
        }
    }
        // 用于绑定父子关系
    public void RemoveChild(SMOwner_Tree smo, object user)
    {
        SMOwner smoRcv = GetSMOwnerByUser(user);
        if(smoRcv != null)
        {
            smo.RemoveChild(smoRcv);
        }
    }
    // 判断传 过来的是不是其父亲的消息
    public bool IsFatherMsg(CSMMsg msg, object user)
    {
        SMOwner smoRcv = GetSMOwnerByUser(user);
        if(smoRcv == null)
        {
            return false;
        }
        return (msg.GetSender() == smoRcv.GetFather());
    }
    
    // 判断传 过来的是不是其子孙的消息
    public bool IsChildMsg(CSMMsg msg, object user)
    {
        SMOwner smoRcv = GetSMOwnerByUser(user);
        if(smoRcv == null)
        {
            return false;
        }
        // Only owners that are SMOwner_Tree have children. The sender is compared by reference
        // with each owner that the tree enumerates.
        SMOwner_Tree smoTree = smoRcv as SMOwner_Tree;
        if(smoTree == null)
        {
            return false;
        }
        
        foreach(SMOwner child in smoTree)
        {
            if(msg.GetSender() == child)
            {
                return true;
            }
        }
        return false;
    }
}
