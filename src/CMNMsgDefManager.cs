/********************************************************************
	purpose:	读取msgDef文件
*********************************************************************/
using UnityEngine;
using System;
using System.Collections.Generic;


/// <summary>
/// 参数信息
/// </summary>
public class CTMsgParamInfo
{
    /// <summary>
    /// Position in m_vMPInfo. AddParamInfo requires it to equal the list count at insertion.
    /// </summary>
    public int nIdx;        // 
    public string strName;  // 参数名称，用于外部访问
    /// <summary>
    /// Sum of the sizes of the preceding parameters: for an int followed by float[3], the float
    /// array starts at offset 4.
    /// </summary>
    public int nByteOff;    // 参数起始地址(字节) 
    public int nSize;       // 参数大小，long 4字节
    public int nArrySize;   // 数组个数
    public EM_MsgParamType emType;   // 参数类型，整数

    /// <summary>
    /// Its total size becomes this parameter's nSize.
    /// </summary>
    public CTMsgDef subDef;// type是子消息时该变量有意义,目前子消息至多是1个

    public static EM_MsgParamType GetParamType(string str)
    {
        switch (str)
        {
            case "int": return EM_MsgParamType.EM_int;
            case "float": return EM_MsgParamType.EM_float;
            case "string": return EM_MsgParamType.EM_string;
            case "buff": return EM_MsgParamType.EM_buff;
            case "msg": return EM_MsgParamType.EM_otherMsg;
        }
        // An unrecognised or missing type string lands here, and _AddDef logs and skips that
        // parameter.
        return EM_MsgParamType.EM_null;
    }
	
	private static Dictionary<string,int> ci;
	
    public static int GetParamSize(EM_MsgParamType emType)
    {
        switch (emType)
        {
            case EM_MsgParamType.EM_int: return 4;
            case EM_MsgParamType.EM_float: return 4;
        }
        // String, buff and msg return 0, which tells _AddDef to take the size from @size or from
        // the sub-message.
        return 0;
    }
};


/// <summary>
/// 消息定义
/// </summary>
public class CTMsgDef
{
    public string strName;  // 消息名称
    public int nSize;       // 消息所占的字节数
    public int id;  // 消息id,与名字一一对应
    // @strParamName外部根据这个名称访问参数
    public Dictionary<string, int> m_mMPInfoStrFinder = new Dictionary<string, int>(); // map参数名称的字符串，到m_vMPInfo的下标
	/// <summary>
	/// Kept in step with m_mMPInfoStrFinder by AddParamInfo.
	/// </summary>
	public List<CTMsgParamInfo> m_vMPInfo = new List<CTMsgParamInfo>();
    // 通过参数索引找到具体的参数信息

    public CTMsgParamInfo GetParamInfo(int nIdx)
    {
        if (nIdx >= 0 && nIdx < m_vMPInfo.Count)
        {
        }
        else
        {
            Debug.Log("我日! CTMsgDef : strName = " + strName + " , nIdx : " + nIdx);
        }

        CTCheck.CHECK(nIdx >= 0 && nIdx < m_vMPInfo.Count);
        // If CTCheck lets a bad index through, the List indexer still throws
        // ArgumentOutOfRangeException.
        return m_vMPInfo[nIdx];
    }

    // @通过参数名称，查询参数信息
    // 缺陷：如果上层用strParamName每帧访问就会比较慢
    public CTMsgParamInfo GetParamInfo(string strParamName)
    {
        int nIdx = 0;
        // An unknown name returns null rather than throwing.
        if (m_mMPInfoStrFinder.TryGetValue(strParamName, out nIdx) == false)
            return null;
        return this.GetParamInfo(nIdx);
    }

    // @添加一个参数，@info.nIdx必须是连续增加的，从0开始
    public bool AddParamInfo(CTMsgParamInfo info)
    {
        // A duplicate name returns false and leaves both collections unchanged.
        if (this.GetParamInfo(info.strName) != null)
        {
            return false;
        }
        
        CTCheck.CHECK(info.nIdx == m_vMPInfo.Count);    // 检查，主要看程序中的msgdef是否定义正确！
        
        m_vMPInfo.Add(info);
        m_mMPInfoStrFinder.Add(info.strName, info.nIdx);
        return true;
    }
};

// 消息管理系统
public class  CTMsgDefMgr
{
    private static CTMsgDefMgr m_Instance = null;
	
    public static string s_strMsgHeaderName = "MsgHeader";
    public static CTMsgDefMgr Instance
    {
        get
        {
            if (m_Instance == null)
            {
                // Created lazily on first access. The constructor then loads the ID/name table.
                m_Instance = new CTMsgDefMgr();
            }
            return m_Instance;
        }
    }

    public static void Destroy()
    {
        // The next Instance access builds a fresh manager, reloading the ID table and starting
        // with an empty definition cache.
        m_Instance = null;
    }

    // 缓存定义数据
	private Dictionary<string, CTMsgDef> m_data = new Dictionary<string, CTMsgDef>();
	
    private Dictionary<int, string> m_id2name = new Dictionary<int, string>();	// 消息id转为strName
    private Dictionary<string, int> m_name2id = new Dictionary<string, int>();	// strName转为消息id
    private CTMsgDefMgr()
    {
        Init("config/tbl/MsgDef");
    }

    private void Init(string strPath)
    {
        CTBLLoader tbl = new CTBLLoader();
        tbl.LoadFromFile(strPath);
        int nLineCnt = tbl.GetLineCount();
        // Row 0 is never read. Add throws on a repeated ID or name.
        for (int i = 1; i < nLineCnt; i++)
        {
            tbl.GoToLineByIndex(i);
            int id = 0;
            tbl.GetIntByName("ID", out id);
            string strName;
            tbl.GetStringByName("Name", out strName);
            m_id2name.Add(id, strName);
            m_name2id.Add(strName, id);
        }
    }
    
    // load def from file
    private CTMsgDef LoadFromFile(string strFilePath/*两个协议名称对应的唯一id或是路径*/)
    {
        TextAsset xmlTextAsset = Resources.Load(strFilePath, typeof(TextAsset)) as TextAsset;
        XMLParser parser = new XMLParser();
        XMLNode root = parser.Parse(xmlTextAsset.text);
        string strName = CComFunc.SplitFileName(strFilePath);	// 消息协议名称

        // A name missing from the ID table gets id 0.
        int id = Instance.GetIDByName(strName);
        return _AddDef(root, strName, id);
    }

    //@缓存过的定义，无则NULL
    private CTMsgDef _GetDef(string strName)
    {
        CTMsgDef cData;
        if (m_data.TryGetValue(strName, out cData))
            return cData;
        return null;
    }

    // 获取指定消息的定义
    public CTMsgDef GetDef(string strName)
    {
        // Cache first. On a miss the definition is loaded from config/MsgDef/<name> and cached by
        // _AddDef.
        CTMsgDef pDef = this._GetDef(strName);
        if (pDef == null)
        {
            string strPath = "config/MsgDef/" + strName;
            pDef = this.LoadFromFile(strPath);  // 服务器对于消息id 就用strName即名称来管理
        }
        return pDef;
    }
    
    // 获取指定消息的定义 通过ID
    public CTMsgDef GetDef(int id)
    {
        string strName = this.GetNameByID(id);
		// An ID missing from the table returns null.
		if(strName == null)
			return null;
        return this.GetDef(strName);
    }

    // 通过ID找名字
    public string GetNameByID(int id)
    {
        string strName = null;
        if (m_id2name.TryGetValue(id, out strName))
        {
            return strName;
        }
        return null;
    }

    // 通过名字找ID
    public int GetIDByName(string strName)
    {
        int id = 0;
        if (m_name2id.TryGetValue(strName, out id))
        {
            return id;
        }
        // 0 is also returned for unknown names, so a result of 0 cannot tell them apart from a
        // real id 0.
        return 0;
    }

    //////////////////////////////////////////////////////////////////////////
    // 获取消息头定义
    public CTMsgDef GetDefHeader()
    {
        return this.GetDef(s_strMsgHeaderName);
    }

    //////////////////////////////////////////////////////////////////////////
    // 添加并缓存定义
    //@id协议的唯一标示
    private CTMsgDef _AddDef(XMLNode root, string strName, int id)
    {
        // 如果已经在内存缓存中 直接返回
        if (this._GetDef(strName) != null)
        {
            return null;
        }

        CTMsgDef pDef = new CTMsgDef();
        pDef.strName = strName;
        pDef.id = id;

        // Running byte offset. It ends as the message's total size.
        int nOffset = 0;
        int nIdx = 0;   // 参数索引
        XMLNodeList param = root.GetNodeList("Msg>0>Param");   // 参数列表
        while (param != null && param.Count > 0)
        {
            // Nodes are consumed from the front, so parameters get indices and offsets in file
            // order.
            XMLNode node = param.PopFront();
            if (node == null)
            {
                continue;
            }
            CTMsgParamInfo info = new CTMsgParamInfo();
            info.nIdx = nIdx++;
            info.strName = node.GetValue("@name");
            info.emType = CTMsgParamInfo.GetParamType(node.GetValue("@type"));
            if (info.emType == EM_MsgParamType.EM_null)	// 参数类型 无参数类型非法! 或者参数类型没有在定义列表里面
            {
                Debug.LogError("错误的参数类型");
                continue;
            }
            info.nSize = CTMsgParamInfo.GetParamSize(info.emType);
            if (info.nSize == 0)
            {
                if (info.emType == EM_MsgParamType.EM_otherMsg)
                {
                    // 子消息
                    string subDefName = node.GetValue("@msg");
                    // Goes through GetDef, so the sub-message is loaded and cached first,
                    // recursively if it contains its own sub-messages.
                    CTMsgDef subDef = this.GetDef(subDefName);
                    if (subDef == null)
                    {
                        Debug.LogError("子类型无法加载:" + subDefName);
                        continue;
                    }
                    info.subDef = subDef;
                    info.nSize = info.subDef.nSize;
                }
                else
                {
                    // Required for string and buff. A missing @size makes int.Parse throw.
                    info.nSize = int.Parse(node.GetValue("@size"));	// 字节数
                }
            }
            int arrySize = 1;  //数组个数
            string strArry = node.GetValue("@arry");
            if (strArry != null)
            {
                // Clamped to at least 1: arry="5" on an int gives 4×5=20 bytes, while "0" or a
                // negative value counts as 1.
                arrySize = Mathf.Max(arrySize, int.Parse(strArry));
            }
            info.nArrySize = arrySize;

            info.nByteOff = nOffset;
            //累加一个参数的偏移和一共字节数
            nOffset += (info.nSize * info.nArrySize);
            pDef.AddParamInfo(info);
        }

        pDef.nSize = nOffset;

        // The early return above ensures the name is absent, so this Add does not throw.
        m_data.Add(strName, pDef);
        return pDef;
    }
};
