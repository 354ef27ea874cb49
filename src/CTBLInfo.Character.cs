/*
 * Loads generals and soldiers, both built on ST_CharInfo, from their tables into ID-keyed
 * dictionaries. LoadGeneral and LoadSoldier read one row per character. They resolve enum cells by
 * name with Enum.Parse and split '|'-separated cells into integer lists or arrays. GetGeneralInfo
 * and GetSoliderInfoByID look up by ID and return null on a miss. GetSoldierInfo reads a separate
 * three-level index by type, step level and step type. CanEquip checks an equipment type against a
 * general's per-slot lists.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public partial class CTBLInfo
{
    /// <summary>
    /// Parsed by name from the general's Camp cell, so the cell must read Wei, Shu, Wu or Warlords,
    /// or the matching number 0 to 3.
    /// </summary>
    public enum EM_Camp
    {
        Wei = 0,      // 魏国
        Shu = 1,      // 蜀国
        Wu = 2,      // 吴国
        Warlords = 3,    // 群雄
    }
    /// <summary>
    /// Fields common to generals and soldiers. The two loaders read several of them from
    /// differently named columns: IconID2 against IconSID for the small icon, and
    /// ObjFilePath/ObjName against Path/Res for the model.
    /// </summary>
    public class ST_CharInfo
    {
        public int nID;                 //武将ID
        public EM_CharType emType;     //类型
        public string strName;          //武将名字
        public int nBust;               //立绘表
        public int nIconMID;            //大头像
        public int nIconSID;            //小头像
        public int nAnimaID;            //动画表ID

        public float fBodySize;		  //half of height
        public int nHp;                 //生命
        public int nAttack;             //攻击
        public int nDef;                //防御
        public float fMoveSpeed;        //移动速度
        public float fAtkInterval;      //攻击间隔
        public float fAtkDistance;      //索敌距离
        public float fSight;

        public string strObjFilePath;   //模型资源目录
        public string strObjName;       //模型资源文件名
    }

    /// <summary>
    /// The list and array fields stay null when their cell is empty, because LoadGeneral creates
    /// them only inside its non-empty branches.
    /// </summary>
    public class ST_General : ST_CharInfo
    {
        public int nCardRole;       //卡牌-角色
        public int nCardName;       //卡牌名字

        public int nForce;          //武力
        public int nWit;            //智力
        public int nCommand;        //统率

        public List<int> listSoldierIDs;    //兵种
        public string strWalk;              //走动动画
        public string strRun;               //跑动动画
        public string strAtk;               //攻击动画
        public string strDie;               //死亡动画
        public string strAtkRange;          //攻击范围底板
        public int[] listSkillIDs;          //技能列表
        public int nStars;                  //星级
        public int nSouls;                  //魂魄
        public int nAudio;                  //音效
        public int[] listSpeaks;            //说话信息
        public EM_Camp emCamp;              //阵营

        /// <summary>
        /// Filled from the general's StepType column, one integer per '|'-separated part.
        /// </summary>
        public int[] arryType;		//hero type list
        public float fHpUp;
        public float fAtkUp;
        public float fDefUp;

        public List<int> listEquipWeapon;
        public List<int> listEquipHelmet;
        public List<int> listEquipArmor;

        /// <summary>
        /// Positions 0, 1 and 2 check the weapon, helmet and armor lists; any other position
        /// returns true without a check. Example: CanEquip(1, 4) is true only when 4 is in
        /// listEquipHelmet. The list for the checked position must not be null, so the matching
        /// Equip cell needs a value.
        /// </summary>
        public bool CanEquip(int nPos,int nType)
        {
            switch (nPos)
            { 
                //weapon
                case 0:
                    foreach(int Type in listEquipWeapon)
                    {
                        if (Type == nType)
                            return true;
                    }
                    break;
                //helmet
                case 1:
                    foreach(int Type in listEquipHelmet)
                    {
                        if (Type == nType)
                            return true;
                    }
                    break;
                //armor
                case 2:
                    foreach(int Type in listEquipArmor)
                    {
                        if (Type == nType)
                            return true;
                    }
                    break;
                default:
                    return true;
            }
            return false;
        }
    }
    /// <summary>
    /// Soldier rows add their own step, formation, dodge, summon and display data to the common
    /// ST_CharInfo fields.
    /// </summary>
    public class ST_Soldier : ST_CharInfo
    {
        public int nStepLev;            //进阶阶数
        public int nStepType;           //进阶类型
        public string strInfo;          //描述
        public int nNeedLev;            //解锁等级
        public int nNum;                //数量

        public int nBeAtkNum;
        public CFormation.EM_FORMATION_TYPE emFormationType;	//formation type

        public int nAnimLev;            //动画的阶数            当值为1 的时候
        public float fHpUp;             //生命加成
        public float fAtkUp;            //攻击加成
        public float fDefUp;            //防御加成

        public string strSkills;        //技能ID列表
        public string strCounter;       //特性
        public float fMeleeDodge;       //近战闪避
        public float fRemoteDodge;      //远程闪避

        public int nSummonID;           // 召唤科技(0中1像2骑3弓4冲争5辎重)
        public int nSummonNum;          // 召唤数量

        public int nSpecialSkillID;     //特殊技能
        public float fSpecialSkillDis;  //特殊技能距离      

        public float fShadowScale;      //阴影大小
        public float fHPBarPos;         //血条位置
        /// <summary>
        /// Set only when the Dash column holds exactly 1.
        /// </summary>
        public bool bDash;

        public EM_CharType emAdvancedType;  //晋升兵种
        public string strHpInfo;            //生命升级列表
        public string strAtkInfo;           //攻击力升级列表
        public string strDefInfo;           //防御力升级列表
    }

    protected Dictionary<int, ST_General> m_mGeneral = new Dictionary<int, ST_General>();
    protected Dictionary<int, ST_Soldier> m_mSoldier = new Dictionary<int, ST_Soldier>();
    /// <summary>
    /// Type, then step level, then step type; GetSoldierInfo walks these three levels in that
    /// order.
    /// </summary>
    protected Dictionary<EM_CharType, Dictionary<int, Dictionary<int, ST_Soldier>>> m_mSoldierInfo = new Dictionary<EM_CharType, Dictionary<int, Dictionary<int, ST_Soldier>>>();

    /// <summary>
    /// Each row must have valid Type and Camp cells, since Enum.Parse throws an ArgumentException
    /// on unknown names. Each list cell must hold only numbers, since Convert.ToInt32 throws a
    /// FormatException on empty or non-numeric parts.
    /// </summary>
    private void LoadGeneral(CTBLLoader loader, int nFileIndex = 0)
    {
        int nLineCount = loader.GetLineCount();
        for (int nLine = 0; nLine < nLineCount; nLine++)
        {
            loader.GoToLineByIndex(nLine);
            int nID = 0;
            loader.GetIntByName("ID", out nID);
            ST_General general = new ST_General();
            general.nID = nID;
            loader.GetStringByName("Name", out general.strName);
            loader.GetIntByName("Bust", out general.nBust);
            loader.GetIntByName("IconID", out general.nIconMID);
            loader.GetIntByName("IconID2", out general.nIconSID);
            loader.GetIntByName("AnimaID", out general.nAnimaID);
            loader.GetIntByName("CardRole", out general.nCardRole);
            loader.GetIntByName("CardName", out general.nCardName);

            string strType = string.Empty;
            loader.GetStringByName("Type", out strType);
            // Type must name an EM_CharType member, such as EM_CharType_Rider.
            general.emType = (EM_CharType)Enum.Parse(typeof(EM_CharType), strType);

            loader.GetFloatByName("BodySize", out general.fBodySize);
            loader.GetIntByName("Hp", out general.nHp);
            loader.GetIntByName("Attack", out general.nAttack);
            loader.GetIntByName("Def", out general.nDef);
            loader.GetFloatByName("MoveSpeed", out general.fMoveSpeed);
            loader.GetFloatByName("AtkInterval", out general.fAtkInterval);
            loader.GetFloatByName("AtkDistance", out general.fAtkDistance);
            loader.GetIntByName("Force", out general.nForce);
            loader.GetIntByName("Wit", out general.nWit);
            loader.GetIntByName("Command", out general.nCommand);
            loader.GetFloatByName("Sight", out general.fSight);
            loader.GetStringByName("ObjFilePath", out general.strObjFilePath);
            loader.GetStringByName("ObjName", out general.strObjName);
            loader.GetStringByName("Walk", out general.strWalk);
            loader.GetStringByName("Run", out general.strRun);
            loader.GetStringByName("Atk", out general.strAtk);
            loader.GetStringByName("Die", out general.strDie);
            loader.GetStringByName("AtkRange", out general.strAtkRange);

            string strSoldiers = string.Empty;
            loader.GetStringByName("nSoldierTBID", out strSoldiers);
            // Example: "5|8" gives listSoldierIDs [5, 8]. An empty cell leaves the list null
            // rather than empty.
            if (strSoldiers.Length > 0)
            {
                general.listSoldierIDs = new List<int>();
                string[] arrSoldiers = strSoldiers.Split('|');
                for (int i = 0; i < arrSoldiers.Length; i++)
                    general.listSoldierIDs.Add(Convert.ToInt32(arrSoldiers[i]));
            }

            string strSkills = string.Empty;
            loader.GetStringByName("Skills", out strSkills);
            // Skills, Speak and StepType become arrays sized by their number of parts, so
            // "11|12|13" gives a three-element array.
            if (strSkills.Length > 0)
            {
                string[] arrSkills = strSkills.Split('|');
                general.listSkillIDs = new int[arrSkills.Length];
                for (int i = 0; i < arrSkills.Length; i++)
                    general.listSkillIDs[i] = Convert.ToInt32(arrSkills[i]);
            }

            loader.GetIntByName("Stars", out general.nStars);
            loader.GetIntByName("Souls", out general.nSouls);
            loader.GetIntByName("Audio", out general.nAudio);

            string strSpeaks = string.Empty;
            loader.GetStringByName("Speak", out strSpeaks);
            if (strSpeaks.Length > 0)
            {
                string[] arrSpeaks = strSpeaks.Split('|');
                general.listSpeaks = new int[arrSpeaks.Length];
                for (int i = 0; i < arrSpeaks.Length; i++)
                    general.listSpeaks[i] = Convert.ToInt32(arrSpeaks[i]);
            }

            string strCamp = string.Empty;
            loader.GetStringByName("Camp", out strCamp);
            // Enum.Parse throws here if the Camp cell is empty or holds an unknown name.
            general.emCamp = (EM_Camp)Enum.Parse(typeof(EM_Camp), strCamp);

            string strStepType = string.Empty;
            loader.GetStringByName("StepType", out strStepType);
            if (strStepType.Length > 0)
            {
                string[] arrStepType = strStepType.Split('|');
                general.arryType = new int[arrStepType.Length];
                for (int i = 0; i < arrStepType.Length; i++)
                    general.arryType[i] = Convert.ToInt32(arrStepType[i]);
            }

            loader.GetFloatByName("HpUp", out general.fHpUp);
            loader.GetFloatByName("AtkUp", out general.fAtkUp);
            loader.GetFloatByName("DefUp", out general.fDefUp);

            string strWeapon = string.Empty;
            string strHelmet = string.Empty;
            string strArmor = string.Empty;
            loader.GetStringByName("EquipWeapon", out strWeapon);
            loader.GetStringByName("EquipHelmet", out strHelmet);
            loader.GetStringByName("EquipArmor", out strArmor);
            // Each equip list is built only for a non-empty cell; CanEquip iterates whichever list
            // matches the position it is given.
            if (strWeapon.Length > 0)
            {
                general.listEquipWeapon = new List<int>();
                string[] arrWeapon = strWeapon.Split('|');
                for (int i = 0; i < arrWeapon.Length; i++)
                    general.listEquipWeapon.Add(Convert.ToInt32(arrWeapon[i]));
            }
            if (strHelmet.Length > 0)
            {
                general.listEquipHelmet = new List<int>();
                string[] arrHelmet = strHelmet.Split('|');
                for (int i = 0; i < arrHelmet.Length; i++)
                    general.listEquipHelmet.Add(Convert.ToInt32(arrHelmet[i]));
            }
            if (strArmor.Length > 0)
            {
                general.listEquipArmor = new List<int>();
                string[] arrArmor = strArmor.Split('|');
                for (int i = 0; i < arrArmor.Length; i++)
                    general.listEquipArmor.Add(Convert.ToInt32(arrArmor[i]));
            }
            // The ID is the key and is also stored in general.nID.
            m_mGeneral.Add(nID, general);
        }
    }

    /// <summary>
    /// Returns the shared ST_General, so a change made by one caller is seen by every later lookup.
    /// </summary>
    public ST_General GetGeneralInfo(int nID)
    {
        ST_General general = null;
        if (m_mGeneral.TryGetValue(nID, out general))
            return general;
        return null;
    }

    /// <summary>
    /// Reads one soldier per row and stores it in m_mSoldier by ID. m_mSoldierInfo is not touched
    /// here.
    /// </summary>
    private void LoadSoldier(CTBLLoader loader, int nFileIndex = 0)
    {
        int nLineCount = loader.GetLineCount();
        for (int nLine = 0; nLine < nLineCount; nLine++)
        {
            loader.GoToLineByIndex(nLine);
            int nID = 0;
            loader.GetIntByName("ID", out nID);
            ST_Soldier soldier = new ST_Soldier();
            soldier.nID = nID;

            string strType = string.Empty;
            loader.GetStringByName("Type", out strType);
            soldier.emType = (EM_CharType)Enum.Parse(typeof(EM_CharType), strType);

            string strFormation = string.Empty;
            loader.GetStringByName("FormationType", out strFormation);
            // FormationType must name a CFormation.EM_FORMATION_TYPE member, or Enum.Parse throws.
            soldier.emFormationType = (CFormation.EM_FORMATION_TYPE)Enum.Parse(typeof(CFormation.EM_FORMATION_TYPE), strFormation);

            loader.GetIntByName("StepLev", out soldier.nStepLev);
            loader.GetIntByName("StepType", out soldier.nStepType);
            loader.GetStringByName("Name", out soldier.strName);
            // A soldier's large and small icons come from the IconID and IconSID columns.
            loader.GetIntByName("IconID", out soldier.nIconMID);
            loader.GetIntByName("IconSID", out soldier.nIconSID);
            loader.GetIntByName("AnimaID", out soldier.nAnimaID);
            loader.GetFloatByName("BodySize", out soldier.fBodySize);
            loader.GetIntByName("Hp", out soldier.nHp);
            loader.GetIntByName("Attack", out soldier.nAttack);
            loader.GetIntByName("Def", out soldier.nDef);
            loader.GetFloatByName("MoveSpeed", out soldier.fMoveSpeed);
            loader.GetFloatByName("AtkInterval", out soldier.fAtkInterval);
            loader.GetFloatByName("AtkDistance", out soldier.fAtkDistance);
            loader.GetFloatByName("Sight", out soldier.fSight);
            // The soldier's model location comes from the Path and Res columns. Generals fill the
            // same fields from ObjFilePath and ObjName.
            loader.GetStringByName("Path", out soldier.strObjFilePath);
            loader.GetStringByName("Res", out soldier.strObjName);
            loader.GetStringByName("Desc", out soldier.strInfo);
            loader.GetIntByName("NeedLev", out soldier.nNeedLev);
            loader.GetIntByName("Num", out soldier.nNum);
            loader.GetIntByName("BeAtkNum", out soldier.nBeAtkNum);
            loader.GetIntByName("AnimLev", out soldier.nAnimLev);
            loader.GetFloatByName("HpUp", out soldier.fHpUp);
            loader.GetFloatByName("AtkUp", out soldier.fAtkUp);
            loader.GetFloatByName("DefUp", out soldier.fDefUp);
            loader.GetStringByName("Skills", out soldier.strSkills);
            loader.GetStringByName("Counter", out soldier.strCounter);
            loader.GetFloatByName("MeleeDodge", out soldier.fMeleeDodge);
            loader.GetFloatByName("RemoteDodge", out soldier.fRemoteDodge);
            loader.GetIntByName("SummonID", out soldier.nSummonID);
            loader.GetIntByName("SummonNum", out soldier.nSummonNum);
            loader.GetIntByName("SpecialSkill", out soldier.nSpecialSkillID);
            loader.GetFloatByName("SpecialSkillDis", out soldier.fSpecialSkillDis);
            loader.GetFloatByName("ShadowScale", out soldier.fShadowScale);
            loader.GetFloatByName("HPBarPos", out soldier.fHPBarPos);

            int nDash = 0;
            loader.GetIntByName("Dash", out nDash);
            soldier.bDash = nDash == 1;

            // strType is reused for the AdvancedType cell, which must also name an EM_CharType
            // member.
            loader.GetStringByName("AdvancedType", out strType);
            soldier.emAdvancedType = (EM_CharType)Enum.Parse(typeof(EM_CharType), strType);
            loader.GetStringByName("HpInfo", out soldier.strHpInfo);
            loader.GetStringByName("AtkInfo", out soldier.strAtkInfo);
            loader.GetStringByName("DefInfo", out soldier.strDefInfo);
            // A repeated soldier ID makes Dictionary.Add throw.
            m_mSoldier.Add(nID, soldier);
        }
    }

    public ST_Soldier GetSoliderInfoByID(int nID)
    {
        ST_Soldier soldier = null;
        if (m_mSoldier.TryGetValue(nID, out soldier))
            return soldier;
        return null;
    }

    /// <summary>
    /// Returns null as soon as any of the three levels has no entry. Example: GetSoldierInfo(Saber,
    /// 2, 1) needs m_mSoldierInfo[Saber][2][1].
    /// </summary>
    public ST_Soldier GetSoldierInfo(EM_CharType emType, int nStepLev, int nStepType)
    {
        Dictionary<int, Dictionary<int, ST_Soldier>> dicStepLev = null;
        if (m_mSoldierInfo.TryGetValue(emType, out dicStepLev))
        {
            Dictionary<int, ST_Soldier> dicStepType = null;
            if (dicStepLev.TryGetValue(nStepLev, out dicStepType))
            {
                ST_Soldier soldier = null;
                if (dicStepType.TryGetValue(nStepType, out soldier))
                    return soldier;
            }
        }
        return null;
    }
}
