/*
 * Builds and holds the template of one quest, parsed from an INI-style script by CreateFromFile,
 * which is the only way to create an instance because the constructor is private. Parsing requires
 * the title and demand sections and then reads the optional reward and depend sections. Demand
 * conditions are added attr entries first, then var entries, and CQuest.BuildFromConst later walks
 * them in that order through GetCdn and GetCdnSize. A missing required section, an unreadable
 * required field or an unknown attribute name logs an error and returns null. The ID is set only
 * after a final check that var indexes have no gaps.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

//任务常量定义
public class CQuestConst
{
    /// <summary>
    /// These limits set the keys looked for: attr0 to attr15, var0 to var479 and obj0 to obj15.
    /// m_nMaxItemNum sizes the condition bit arrays in CQuest, and 16 + 480 = 496 conditions fit
    /// inside its 512.
    /// </summary>
    public const int m_nMaxAttrNum = 16;
    public const int m_nMaxVarNum = 480;
    public const int m_nMaxObjNum = 16;
    public const int m_nMaxItemNum = 512;

    //脚本id
    int m_idQuest;
    //任务类型
    EM_QUESTTYPE m_emQuestType;
    //任务标题
    string m_strTittle;
    //任务描述
    string m_strDesc;    
    //任务二级类型，见QuestString配置表
    int m_nQuestType;
    //任务星级
    int m_nStars;

    /// <summary>
    /// Attr conditions come first, then var conditions, each group in index order.
    /// </summary>
    List<QuestCdnConst> m_vQuestCdn = new List<QuestCdnConst>();    //交任务条件数组
    List<ST_Reward> m_vReward = new List<ST_Reward>();            //任务报酬数组
    /// <summary>
    /// Quest IDs from the qid key of the depend section, in file order; duplicates are kept.
    /// </summary>
    List<int> m_vDepend = new List<int>();      //依赖任务数组

    /// <summary>
    /// emType decides how the other fields are filled: attr rewards put the attribute enum value in
    /// nSecType and the amount in fData, while item rewards put field 0 of the objN key in fData, a
    /// count in nNum and a flag in bCheck.
    /// </summary>
    public class ST_Reward
    {
        public EM_QuestRewardType emType;
        public int nSecType;
        public double fData;
        public int nNum;
        public bool bCheck;
        public string strDesc;
    }

    //构造函数
    private CQuestConst()
    {
        m_idQuest = 0;
    }

    //从脚本文件建立实例，失败返回null
    public static CQuestConst CreateFromFile(string szFile, int idQuest,EM_QUESTTYPE emType)
    {
        IniLoader pr = new IniLoader(true, true);
        if (false == pr.LoadFromFile(szFile))
        {
            UnityEngine.Debug.LogError(string.Format("读取quest文件[{0}]出错" , szFile));
            return null;
        }
        //构造任务
        BitArray vFlagVar = new BitArray(m_nMaxVarNum, false);
        CQuestConst pQuestConst = new CQuestConst();
        pQuestConst.SetQuestType(emType);

        //title数据段
        if (false == pr.OpenSession("title"))
        {
            UnityEngine.Debug.LogError(string.Format("任务脚本[{0}]缺少[{1}]段", idQuest, "title"));
            return null;
        }
        // name and desc are optional, but a key that is present and unreadable rejects the whole
        // script.
        if (pr.HasKey("name"))
        {
            string szTittle;
            if (false == pr.GetString(out szTittle, "name", 0, -1))
            {
                UnityEngine.Debug.LogError(string.Format("任务脚本[{0}]在title段内读取[{1}]失败", idQuest, "name"));
                return null;
            }
            pQuestConst.SetTitle(szTittle);
        }

        if (pr.HasKey("desc"))
        {
            string szDesc;
            if (false == pr.GetString(out szDesc, "desc", 0, -1))
            {
                UnityEngine.Debug.LogError(string.Format("任务脚本[{0}]在title段内读取[{1}]失败", idQuest, "desc"));
                return null;
            }
            pQuestConst.SetDesc(szDesc);
        }

        //load成功,开始解析section
        //open demand段
        if (false == pr.OpenSession("demand"))
        {
            UnityEngine.Debug.LogError(string.Format("任务脚本[{0}]缺少[{1}]段", idQuest, "demand"));
            return null;
        }

        //读取任务条件
        if (0 == pr.GetCurSessionExpSize())
        {
            UnityEngine.Debug.LogError(string.Format("任务脚本[{0}]在[{1}]段内没有填写属性", idQuest, "reward"));
            return null;
        }

        //二级属性
        for (int i=0;i< m_nMaxAttrNum;++i)
        {
            //attr0=phyatk hit 物理攻击
            //attr1=phydef dodge 物理防御
            //attr2=magatk hit 魔法攻击
            //attr3=magdef dodge 魔法防御
            string szAttr = string.Format("{0}{1}", "attr", i);
            // Attr keys must be consecutive from attr0, because the first missing index ends the
            // loop; with attr0, attr1 and attr3, only two attr conditions are read.
            if (false == pr.HasKey(szAttr))
            {
                break;
            }
            QuestCdnConst pCdn = new QuestCdnConst();

            //--获取二级属性
            string szValue;
            // The numeric arguments pick a single field of the key's value: for an attrN key,
            // field 0 is the attribute name, 1 the threshold, 2 an optional description and 3 an
            // optional "*" marker.
            if (false == pr.GetString(out szValue, szAttr, 0, 0))
            {
                UnityEngine.Debug.LogError(string.Format("任务脚本[{0}]在[{1}]段内读取二级属性失败", idQuest, "demand"));
                return null;
            }
            //转换成属性枚举
            int emAttr = StrToEnum<EM_ATTR_DEFINE>.Parse(szValue);
            // A Parse result of -1 is treated as an unknown attribute name and rejects the script.
            if (-1 == emAttr)
            {
                UnityEngine.Debug.LogError(string.Format("任务脚本[{0}]在[{1}]段内填写的二级属性不存在!", idQuest, "demand"));
                return null;
            }
            // For an attr condition, the second SetType argument is the attribute enum value.
            pCdn.SetType(EM_QuestCdnType.EM_QuestCdnType_Attr, emAttr);

            //--填写属性判断值
            double fData;
            if (false == pr.GetDouble(out fData, szAttr, 1, 1))
            {
                UnityEngine.Debug.LogError(string.Format("任务脚本[{0}]在[{1}]段内读取属性值失败", idQuest, "demand"));
                return null;
            }
            pCdn.SetRightValue(fData);
            
            //--符号内部描述
            string szMark;
            if (pr.GetString(out szMark, szAttr, 2, 2))
            {
                pCdn.SetDesc(szMark);
            }

            //vip为自带任务
            string szVip;
            // SetStar(true) is called only when a fourth field exists and equals "*"; otherwise
            // SetStar is not called.
            if( pr.GetString(out szVip, szAttr, 3, 3) && szVip == "*" )
            {
                pCdn.SetStar(true);
            }

            pQuestConst.AddCdn(pCdn);
        }

        //一级属性
        for (int i=0;i< m_nMaxVarNum;++i)
        {
            string szVar = string.Format("{0}{1}", "var", i);
            // Unlike attr keys, a missing varN is skipped rather than ending the loop, so all 480
            // indexes are checked; gaps are rejected afterwards by the vFlagVar scan.
            if (false == pr.HasKey(szVar))
            {
                continue;
            }
            // For a var condition, SetType receives the key's own index i, and the fields sit one
            // position earlier than in attr keys: 0 is the threshold, 1 the description and 2 the
            // "*" marker.
            QuestCdnConst pCdn = new QuestCdnConst();

            //--记下一级属性用了
            vFlagVar.Set(i, true);
            //--二级属性类型为一级属性
            pCdn.SetType(EM_QuestCdnType.EM_QuestCdnType_Var, i);
            
            //--填写属性判断值
            double fData;
            // An unreadable threshold stops var parsing, keeping the conditions added so far,
            // instead of returning null.
            if (false == pr.GetDouble(out fData, szVar, 0, 0))
            {
                UnityEngine.Debug.LogError(string.Format("任务脚本[{0}]在[{1}]段内读取属性值失败", idQuest, "demand"));
                break;
            }
            pCdn.SetRightValue(fData);

            //--符号内部描述
            string szMark;
            if (pr.GetString(out szMark, szVar, 1, 1))
            {
                pCdn.SetDesc(szMark);
            }

            //vip为自带任务
            string szVip;
            if (pr.GetString(out szVip, szVar, 2, 2) && szVip == "*")
            {
                pCdn.SetStar(true);
            }

            pQuestConst.AddCdn(pCdn);
        }

        //--解析任务报酬，可选
        if (pr.OpenSession("reward"))
        {
            //--属性1
            for (int i = 0; i < m_nMaxAttrNum; ++i)
            {
                // Reward attr keys follow the same consecutive rule and field layout as demand
                // attr keys, with field 1 stored as the reward amount in fData.
                string szAttr = string.Format("{0}{1}", "attr", i);
                if (false == pr.HasKey(szAttr))
                {
                    break;
                }
                ST_Reward st_reward = new ST_Reward();

                string szValue;
                if (false == pr.GetString(out szValue, szAttr, 0, 0))
                {
                    UnityEngine.Debug.LogError(string.Format("任务脚本[{0}]在[{1}]段内读取二级属性失败", idQuest, "reward"));
                    return null;
                }
                //转换成属性枚举
                int emAttr = StrToEnum<EM_ATTR_DEFINE>.Parse(szValue);
                if (-1 == emAttr)
                {
                    UnityEngine.Debug.LogError(string.Format("任务脚本[{0}]在[{1}]段内填写的二级属性不存在!", idQuest, "reward"));
                    return null;
                }
                st_reward.emType = EM_QuestRewardType.EM_QuestRewardType_Attr;
                st_reward.nSecType = emAttr;

                double fAttr;
                if (false == pr.GetDouble(out fAttr, szAttr, 1, 1))
                {
                    UnityEngine.Debug.LogError(string.Format("任务脚本[{0}]在[{1}]段内填写的属性值不存在!", idQuest, "reward"));
                    return null;
                }
                st_reward.fData = fAttr;

                string szMark;
                if (pr.GetString(out szMark, szAttr, 2, 2))
                {
                    st_reward.strDesc = szMark;
                }

                pQuestConst.AddReward(st_reward);
            }

            //--物品
            for (int i = 0; i < m_nMaxObjNum; ++i)
            {
                string szObj = string.Format("{0}{1}", "obj", i);
                // A missing objN key, or an unreadable field 0, ends the item loop. For example,
                // obj0 with the fields 1001, 5 and 1 gives fData 1001, nNum 5 and bCheck true.
                if (false == pr.HasKey(szObj))
                {
                    break;
                }
                ST_Reward st_reward = new ST_Reward();
                st_reward.emType = EM_QuestRewardType.EM_QuestRewardType_Item;

                double dNum;
                if (false == pr.GetDouble(out dNum, szObj, 0, 0))
                {
                    break;
                }
                st_reward.fData = dNum;

                int nObjNum = 0;
                // Field 1 is the count; when it is missing or unreadable, the count defaults to 1.
                if (false == pr.GetInt(out nObjNum, szObj, 1, 1))
                {
                    st_reward.nNum = 1;
                }
                else
                {
                    st_reward.nNum = nObjNum;
                }

                // nObjNum is reused for field 2; a missing or unreadable value counts as 0, so
                // bCheck is true only for a readable non-zero int.
                if (false == pr.GetInt(out nObjNum, szObj, 2, 2))
                {
                    nObjNum = 0;
                }
                st_reward.bCheck = (0 == nObjNum) ? false : true;

                string szMark;
                if (pr.GetString(out szMark, szObj, 3, 3))
                {
                    st_reward.strDesc = szMark;
                }

                pQuestConst.AddReward(st_reward);
            }
        }

        //解析依赖，可选
        if ( pr.OpenSession("depend"))
        {
            // Each readable int among the qid values becomes a dependency; unreadable entries are
            // skipped without failing the build.
            if (0 != pr.GetCurSessionExpSize())
            {
                if (pr.HasKey("qid"))
                {
                    int nQidSz = pr.GetExpValueSize("qid");
                    if (nQidSz != 0)
                    {
                        for (int i = 0; i < nQidSz; ++i)
                        {
                            int nQid;
                            if (pr.GetInt(out nQid, "qid", i, i))
                            {
                                pQuestConst.m_vDepend.Add(nQid);
                            }
                        }
                    }
                }
            }        
        }

        //最后检测变量脚本是否有间隙（必须给服务器传输属性变量使用）
        int nMaxVarIdx = 0;
        // Scanning down from index 479, nMaxVarIdx holds the lowest used index seen so far, and
        // any unused index below it is a gap. With var0, var1 and var3, index 3 sets it to 3, then
        // unused index 2 lies below it and the script is rejected. Var indexes must therefore run
        // from 0 without gaps.
        for (int i = CQuestConst.m_nMaxVarNum-1; i >=0; --i)
        {
            if (true==vFlagVar.Get(i))
            {
                //越大的索引
                nMaxVarIdx = i;
            }
            else
            {
                if (i < nMaxVarIdx)
                {
                    //如果索引小了，但该索引没有被使用，就出现间隙了
                    UnityEngine.Debug.LogError(string.Format("任务脚本[{0}]任务变量不合法,[{1}]之后有缝隙", idQuest, nMaxVarIdx));
                    return null;
                }
            }
        }

        // The ID is assigned last, once every check has passed.
        pQuestConst.SetID(idQuest);
        return pQuestConst;
    }

    //读取某个任务条件
    public QuestCdnConst GetCdn(int nIdx)
    {
        if (nIdx >= 0 && nIdx < m_vQuestCdn.Count)
        {
            return m_vQuestCdn[nIdx];
        }
        return null;
    }

    //读取任务条件总数
    public int GetCdnSize()
    {
        return m_vQuestCdn.Count;
    }

    //读取某个任务报酬
    public bool GetReward(int nIdx, out ST_Reward rwd)
    {
        // On failure, rwd is a new empty ST_Reward and false is returned. On success, rwd is the
        // stored instance itself, and because ST_Reward is a class, changes made to it reach the
        // template's list.
        rwd = new ST_Reward();
        if (nIdx >= 0 && nIdx < m_vReward.Count)
        {
            rwd = m_vReward[nIdx];
            return true;
        }
        return false;
    }

    //读取任务报酬总数
    public int GetRewardSize()
    {
        return m_vReward.Count;
    }

    //读取任务ID
    public int GetID()
    {
        return m_idQuest;
    }

    public EM_QUESTTYPE GetQuestType()
    {
        return m_emQuestType;
    }
    
    //任务标题
    public string GetTitle()
    {
        return m_strTittle;
    }
    //任务描述
    public string GetDesc()
    {
        return m_strDesc;
    }

    //依赖任务数量
    public int GetDependSize()
    {
        return m_vDepend.Count;
    }
    //依赖任务id
    public int GetDepend(int idx)
    {
        // An out-of-range index returns 0, which cannot be told apart from a stored ID of 0.
        if (idx >= 0 && idx < m_vDepend.Count)
        {
            return m_vDepend[idx];
        }
        return 0;
    }

    //判断是否依赖这个任务
    public bool HasDepend(int questId)
    {
        return m_vDepend.Contains(questId);
    }

    //设置任务类型
    public void SetQuestSecondType(int nQuestType)
    {
        // CreateFromFile sets neither the second type nor the star count, so both stay 0 until
        // these setters are called.
        m_nQuestType = nQuestType;
    }

    public int GetQuestSecondType()
    {
        return m_nQuestType;
    }

    public void SetQuestStars(int nStars)
    {
        m_nStars = nStars;
    }

    public int GetQuestStars()
    {
        return m_nStars;
    }

    //设置标题
    protected void SetTitle(string szTittle)
    {
        m_strTittle = szTittle;
    }
    //设置描述
    protected void SetDesc(string szDesc)
    {
        m_strDesc = szDesc;
    }
    //添加一个任务条件
    protected void AddCdn(QuestCdnConst refCdn)
    {
        m_vQuestCdn.Add(refCdn);
    }
    //添加一个任务报酬
    protected void AddReward(ST_Reward refReward)
    {
        m_vReward.Add(refReward);
    }

    //设置ID
    protected void SetID(int idQuest)
    {
        m_idQuest = idQuest;
    }
    //设置任务类型
    protected void SetQuestType(EM_QUESTTYPE emType)
    {
        m_emQuestType = emType;
    }
};
