/*
 * Core of the CTBLInfo singleton that every table partial extends. Init loads each configuration
 * table in a fixed order through LoadInfo, which opens a CTBLLoader on the file and hands it to a
 * loader method. Three more tables go through LoadingMgr tasks. Init then marks every m_bInited
 * slot, so later calls return early. This part also defines shared enums and the record types for
 * paths, animations, models, avatars, skills, buffs, servers, UI prefabs, chapters and battle
 * maps, with their loaders and getters. Two word lists support CheckUndueWord and
 * ReplaceUndueWord.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

public partial class CTBLInfo {
    /// <summary>
    /// One slot per table in m_bInited and m_Base. emFileUseCount, 38, is the array length, so new
    /// tables go before it.
    /// </summary>
    public enum emFileUse {
        emUndueWordInfo = 0,
        emPathEvtInfo,
        emAnimInfo,
        emAvatarInfo,
        emModelInfo,
        emSkillInfo,
        emUIPrefabList,
        emServerInfo,
        emAnimWeaponInfo,
        emCollocateInfo,
        emAdvMapList,
        emAdvMapInfo,
        emBattleMapInfo,
        emSpiritSoul_Main,
        emSpiritSoul_Sub,
        emBagObjInfo,
        emPicInfo,
        emCharTmp,
        emRoleProBase,
        emEquipBaseProData,
        emStatus,
        emTitleData,
        emEquipStrengthInfo,
        emEquipAddPro,
        emShopInfo,
        emVipReward,
        emSkillCost,
        emRoleLevUp,
        emExchange,
        emCurrencyExchangeRate,
        emPayInfo,
        emItemSrc,
        emActivity,
        emGuildUp,
        emActivFight,
        emAllianceSup,
        emPayShow,
        emActivTiger,
        emFileUseCount,
    }

    /// <summary>
    /// Kinds of path events; CPathEvent pairs one of these with an untyped argument list.
    /// </summary>
    [Serializable]
    public enum emPathEvent {
        Nothing = 0,
        PathEventShake,
        PathEventGlow,
        PathEventMotionBlur,
        EventID,
        EventName,
    }

    /// <summary>
    /// Kinds of animation keyframe events; LoadAnimationInfoByLoader maps the type word in each
    /// event cell to one of these.
    /// </summary>
    public enum EM_AnimEventType {
        EM_Null = 0,
        EM_Hit,
        EM_Sound,
        EM_Effect,
        EM_WeaponPath,
        EM_CameraPath,
        EM_CameraTgtPath,
        EM_EndCameraPath,
        EM_WeaponThrow,
        EM_WeaponActive,
        EM_WeapongDeactive,
        EM_TimeScale,
    }

    /// <summary>
    /// EM_CharType_Max, 6, comes before EM_CharType_Hero, so Hero has the value 7 and lies past
    /// Max.
    /// </summary>
    public enum EM_CharType {
        EM_CharType_Null = 0,
        EM_CharType_Saber,
        EM_CharType_Rider,
        EM_CharType_Lancer,
        EM_CharType_Archar,
        EM_CharType_Catapult,
        EM_CharType_Max,
        EM_CharType_Hero,
    }

    /// <summary>
    /// One bit per flag, so several results combine in one value. Example: CriticalHit | Hit = 16 |
    /// 4096 = 4112.
    /// </summary>
    private enum EM_FightFlag {
        EM_FightFlag_NULL = 0,
        EM_FightFlag_ReLive = 1 << 0,
        EM_FightFlag_Miss = 1 << 1,
        EM_FightFlag_BeKill = 1 << 2,
        EM_FightFlag_BackStrike = 1 << 3,
        EM_FightFlag_CriticalHit = 1 << 4,
        EM_FightFlag_DeadHit = 1 << 5,
        EM_FightFlag_Cancel = 1 << 6,
        EM_FightFlag_Dodge = 1 << 7,
        EM_FightFlag_DECHurt = 1 << 8,
        EM_FightFlag_DECMagic = 1 << 9,
        EM_FightFlag_SuckDamage = 1 << 10,
        EM_FightFlag_Immunity = 1 << 11,
        EM_FightFlag_Hit = 1 << 12,
        EM_FightFlag_Error = 1 << 13,
    }

    public enum emCommonPic {
        emCommonPic_Null = 0,
        emCommonPic_Card = 1003,
    }

    /// <summary>
    /// The signature every table loader shares, so LoadInfo can hand over an opened CTBLLoader
    /// together with the slot index that multi-file tables such as BagObj use.
    /// </summary>
    public delegate void OnReadInfo(CTBLLoader loader, int nFileIndex);

    /// <summary>
    /// Created on demand by Inst and cleared by Destroy.
    /// </summary>
    private static CTBLInfo m_Inst;

    /// <summary>
    /// Handles from asynchronous loads, indexed by emFileUse; InitInfoAsyc writes the PathEvent
    /// slot.
    /// </summary>
    private XTGameObject[] m_Base = new XTGameObject[(int)emFileUse.emFileUseCount];
    /// <summary>
    /// Per-table loaded flags. Several loaders set their own slot, and Init sets every slot at the
    /// end.
    /// </summary>
    private bool[] m_bInited = new bool[(int)emFileUse.emFileUseCount];

    /// <summary>
    /// Path ID to path name, so GetPathInfo(int) can reach m_mPathInfo.
    /// </summary>
    private Dictionary<int, string> m_mPathInfoKey = new Dictionary<int, string>();
    private Dictionary<string, CPathInfo> m_mPathInfo = new Dictionary<string, CPathInfo>();
    private Dictionary<string, CAnimInfo> m_mAnimInfo = new Dictionary<string, CAnimInfo>();
    private Dictionary<int, CModelInfo> m_mapModelInfo = new Dictionary<int, CModelInfo>();
    private Dictionary<int, CCollocateInfo> m_mapCollocateInfo = new Dictionary<int, CCollocateInfo>();
    private Dictionary<int, CAvatarInfo> m_mapAvatarInfo = new Dictionary<int, CAvatarInfo>();
    private Dictionary<int, CBuffInfo> m_mBuffInfo = new Dictionary<int, CBuffInfo>();
    private Dictionary<int, CSkillInfo> m_mSkillInfo = new Dictionary<int, CSkillInfo>();
    private List<CServerInfo> m_mServerInfo = new List<CServerInfo>();
    /// <summary>
    /// Every UI prefab by ID. The two dictionaries below split the same prefabs by their Loading
    /// flag.
    /// </summary>
    private Dictionary<int, CUIPrefab> m_mUIPrefab = new Dictionary<int, CUIPrefab>();
    private Dictionary<int, CUIPrefab> m_mUIPrefab_Loading = new Dictionary<int, CUIPrefab>();
    private Dictionary<int, CUIPrefab> m_mUIPrefab_Waiting = new Dictionary<int, CUIPrefab>();
    private Dictionary<int, ChapterInfo> m_mapChapterList = new Dictionary<int, ChapterInfo>();
    private Dictionary<int, ChapterAward> m_mapChapterAwards = new Dictionary<int, ChapterAward>();
    private Dictionary<string, CAnimWeaponInfo> m_mAnimWeaponInfo = new Dictionary<string, CAnimWeaponInfo>();
    public Dictionary<int, BattleMapInfo> m_mBattleMapInfo = new Dictionary<int, BattleMapInfo>();
    /// <summary>
    /// Raw words from the UndueWord table plus four whitespace entries, used by CheckUndueWord.
    /// </summary>
    private List<string> m_listUndueWord = new List<string>();
    /// <summary>
    /// Trimmed words without spaces, used by ReplaceUndueWord.
    /// </summary>
    private List<string> m_listUndueWord2 = new List<string>();

    /// <summary>
    /// Private, so code outside the class gets the instance through Inst. The loop makes the
    /// all-false starting state explicit.
    /// </summary>
    private CTBLInfo() {
        for (int index = 0; index < (int)emFileUse.emFileUseCount; index++) {
            m_bInited[index] = false;
        }
    }

    /// <summary>
    /// Creates the instance on first access. After Destroy, the next access builds a fresh, empty
    /// instance that needs Init again.
    /// </summary>
    public static CTBLInfo Inst {
        get {
            if (m_Inst == null) {
                m_Inst = new CTBLInfo();
            }
            return m_Inst;
        }
    }

    public static void Destroy() {
        m_Inst = null;
    }

    /// <summary>
    /// Reads true only when every slot is set. Assigning it marks every slot as loaded.
    /// </summary>
    private bool IsInit {
        get {
            for (int index = 0; index < (int)emFileUse.emFileUseCount; index++) {
                if (!m_bInited[index]) {
                    return false;
                }
            }
            return true;
        }
        set {
            for (int index = 0; index < (int)emFileUse.emFileUseCount; index++) {
                m_bInited[index] = true;
            }
        }
    }

    /// <summary>
    /// Only emPathEvtInfo is handled; it starts an asset-bundle load whose callback parses the
    /// file. Other values do nothing.
    /// </summary>
    public void InitInfoAsyc(emFileUse emUse) {
        switch (emUse) {
            case emFileUse.emPathEvtInfo: {
                    string strPath = XTAppPath.AssetbundleURL + "/Txt/PathEvent.assetbundle";
                    m_Base[(int)emUse] = XTResouceLoad.Inst.LoadAsync(strPath, "PathEvent", typeof(FileVersionMgr), new XTGameObject.OnLoad(OnXTLoadPathEventInfo), null);
                }
                break;
        }
    }

    /// <summary>
    /// After one complete run this returns at once, because the last step sets every flag.
    /// </summary>
    public void Init() {
        if (IsInit) {
            return;
        }

        // Global parameters and string content are loaded first, before the tables whose loaders
        // call CStringContainer.Replace, such as HelpVar and VipReward.
        LoadInfo("config/tbl/GlobalPararm", GlobalParam.Instance.Load);
        LoadInfo("config/tbl/StringContent", CStringContainer.Instance.Load);
        // The server list goes through its own config loader rather than LoadInfo.
        LoadServerInfoByLoader("ServerListCfg.txt");
        // Reads the three bag-object detail files and then the master file. The table is built
        // during the last of those calls.
        LoadBagObjInfoFiles();
        LoadInfo("config/tbl/CoolDown", CCoolDownMgr.Inst.Load);
        LoadInfo("config/tbl/Monster", LoadMonster);
        LoadInfo("config/tbl/MonsterTeam", LoadMonsterTeam);
        LoadInfo("config/tbl/UndueWord", LoadUndueWord);
        LoadInfo("config/tbl/Audio", LoadAudioByLoader);
        LoadInfo("config/tbl/Animation", LoadAnimationByLoader);
        LoadInfo("config/tbl/UIPrefabList", LoadUIPrefabListByLoader);
        LoadInfo("config/tbl/ChapterList", LoadChapterList);
        LoadInfo("config/tbl/LevelList", LoadLevelList);
        LoadInfo("config/tbl/Skill", LoadSkillInfoByLoader);
        LoadInfo("config/tbl/Buff", LoadBuffInfoByLoader);
        LoadInfo("config/tbl/General", LoadGeneral);
        LoadInfo("config/tbl/Soldier", LoadSoldier);
        LoadInfo("config/tbl/PlayerLevel", LoadPlayerLevel);
        LoadInfo("config/tbl/Recruit", LoadRecruit);
        LoadInfo("config/tbl/Texture", LoadTextureInfo);
        LoadInfo("config/tbl/EquipmentsAttribute", LoadEquipAttribute);
        LoadInfo("config/tbl/Shop", LoadShopInfoByLoader);
        LoadInfo("config/tbl/PlayerVipRight", LoadVipInfo);
        LoadInfo("config/tbl/VipReward", LoadVipRewardByLoader);
        LoadInfo("config/tbl/VipConfig", LoadVipConfigByLoader);
        LoadInfo("config/tbl/SkillCost", LoadSkillCostInfoByLoader);
        LoadInfo("config/tbl/RoleLevUp", LoadRoleLevUpInfoByLoader);
        LoadInfo("config/tbl/MaterialDirect", LoadItemSrcInfoByLoader);
        LoadInfo("config/tbl/Activity", LoadActivityInfoByLoader);
        LoadInfo("config/tbl/GuildUp", LoadGuildUpInfoByLoader);
        LoadInfo("config/tbl/ActivFight", LoadActivFightInfoByLoader);
        LoadInfo("config/tbl/PayShow", LoadPayShowByLoader);
        LoadInfo("config/tbl/ActivTiger", LoadActivTigerInfoByLoader);
        LoadInfo("config/tbl/Tmp_LevExp", LoadTmp_ExpUp);
        LoadInfo("config/tbl/PlayerSkill", LoadPlayerSkill);
        LoadInfo("config/tbl/SoldierStepCost", LoadSoldierStepCostInfo);
        LoadInfo("config/tbl/PVPRankReward", LoadPVPRankRewardByLoader);
        LoadInfo("config/tbl/HelpVar", LoadHelpVar);
        LoadInfo("config/tbl/Trials", LoadTrialsByLoader);
        LoadInfo("config/tbl/PvPShop", LoadPvPShopItems);
        LoadInfo("config/tbl/Beasts", LoadBeasts);
        LoadInfo("config/tbl/PVPGuildRankReward", LoadPVPGuildRankRewardByLoader);
        LoadInfo("config/tbl/Raid", LoadRaidInfo);
        LoadInfo("config/tbl/StepType", LoadStepTypeInfo);
        LoadInfo("config/tbl/GuildSupport", LoadAllianceSupInfoByLoader);
        LoadInfo("config/tbl/GuildQuest", LoadGuildQuest);
        LoadInfo("config/tbl/ReadyLoadRes", LoadReadyLoadRes);
        LoadInfo("config/tbl/Drop", LoadDrop);

        // These three go through LoadingMgr tasks that write into this instance through the
        // reference passed in.
        LD_LoadExchange.LoadExchange(this);
        LD_CurrencyExchangeRate.LoadCurrencyExchangeRate(this);
        LD_PayInfo.LoadPayInfo(this);

        // Marks every table as loaded, including ones no loader flags, so IsInit turns true and
        // later Init calls return early.
        IsInit = true;
    }

    /// <summary>
    /// Callback for the asynchronous PathEvent load: wraps the returned TextAsset in a loader and
    /// hands it to the parser.
    /// </summary>
    private void OnXTLoadPathEventInfo(XTGameObject obj) {
        TextAsset textAsset = (TextAsset)obj.m_PerfabObj;
        CTBLLoader loader = new CTBLLoader();
        loader.LoadFromTextAsset(textAsset);
        LoadPathEventInfoByLoader(loader);
    }

    /// <summary>
    /// Takes the loader but reads no rows; it only marks the PathEvent slot as loaded.
    /// </summary>
    private void LoadPathEventInfoByLoader(CTBLLoader loader, int nFileIndex = 0) {
        m_bInited[(int)emFileUse.emPathEvtInfo] = true;
    }

    /// <summary>
    /// With an empty path, the loader is handed over without reading any file. nFileIndex passes
    /// through unchanged, which is how multi-file tables such as BagObj learn their slot.
    /// </summary>
    private void LoadInfo(string strPath, OnReadInfo onRead, int nFileIndex = 0) {
        CTBLLoader loader = new CTBLLoader();
        if (strPath.Length > 0) {
            loader.LoadFromFile(strPath);
        }
        onRead(loader, nFileIndex);
    }

    /// <summary>
    /// Two-step lookup: ID to name through m_mPathInfoKey, then name to CPathInfo. Returns null
    /// when either step misses.
    /// </summary>
    public CPathInfo GetPathInfo(int nID) {
        string strName = null;
        if (m_mPathInfoKey.TryGetValue(nID, out strName)) {
            return GetPathInfo(strName);
        }
        return null;
    }

    public CPathInfo GetPathInfo(string strName) {
        CPathInfo info;
        if (m_mPathInfo.TryGetValue(strName, out info)) {
            return info;
        }
        return null;
    }

    /// <summary>
    /// Reads animation rows keyed by name, each with up to ten keyframe events, and sets the
    /// emAnimInfo flag.
    /// </summary>
    private void LoadAnimationInfoByLoader(CTBLLoader loader, int nFileIndex = 0) {
        int nLineCount = loader.GetLineCount();
        for (int nLine = 0; nLine < nLineCount; nLine++) {
            loader.GoToLineByIndex(nLine);
            CAnimInfo info = new CAnimInfo();
            loader.GetStringByName("name", out info.strName);
            loader.GetStringByName("innerName", out info.strInnerName);

            // Reads columns event01 to event10; "{0:00}" pads the number to two digits.
            for (int nEvent = 1; nEvent <= 10; nEvent++) {
                string strEvent = null;
                string strKey = string.Format("event{0:00}", nEvent);
                loader.GetStringByName(strKey, out strEvent);
                // Empty cells are skipped, so any event column may be left blank.
                if (strEvent.Length == 0) {
                    continue;
                }

                CAnimEvent animEvent = new CAnimEvent();
                // Cell format is time:type:sub:sub2. Example: "0.35:hit" gives fV 0.35 and EM_Hit.
                // "1.2:effect:Fx/Spark:Bone01" gives EM_Effect and strSubInfo "Fx/Spark:Bone01".
                string[] parts = strEvent.Split(':');
                if (parts.Length >= 1) {
                    // Parsed with the invariant culture, so '.' is the decimal separator. On
                    // failure TryParse sets fV to 0.
                    float.TryParse(parts[0], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out animEvent.fV);
                }
                if (parts.Length >= 2) {
                    // Type words are matched case-sensitively; an unknown word leaves nType at
                    // EM_Null.
                    switch (parts[1]) {
                        case "hit":
                            animEvent.nType = EM_AnimEventType.EM_Hit;
                            break;
                        case "sound":
                            animEvent.nType = EM_AnimEventType.EM_Sound;
                            break;
                        case "effect":
                            animEvent.nType = EM_AnimEventType.EM_Effect;
                            break;
                        case "weaponpath":
                            animEvent.nType = EM_AnimEventType.EM_WeaponPath;
                            break;
                        case "camerapath":
                            animEvent.nType = EM_AnimEventType.EM_CameraPath;
                            break;
                        case "cameratgtpath":
                            animEvent.nType = EM_AnimEventType.EM_CameraTgtPath;
                            break;
                        case "endcamera":
                            animEvent.nType = EM_AnimEventType.EM_EndCameraPath;
                            break;
                        case "weaponthrow":
                            animEvent.nType = EM_AnimEventType.EM_WeaponThrow;
                            break;
                        case "weaponactive":
                            animEvent.nType = EM_AnimEventType.EM_WeaponActive;
                            break;
                        case "weapondeactive":
                            animEvent.nType = EM_AnimEventType.EM_WeapongDeactive;
                            break;
                        case "timescale":
                            animEvent.nType = EM_AnimEventType.EM_TimeScale;
                            break;
                        default:
                            break;
                    }
                }
                if (parts.Length >= 3) {
                    animEvent.strSubInfo = parts[2];
                }
                // The fourth part is rejoined with ':', so sub-info may hold one colon; any parts
                // after the fourth are dropped.
                if (parts.Length >= 4) {
                    animEvent.strSubInfo = animEvent.strSubInfo + ":" + parts[3];
                }
                info.vEvent.Add(animEvent);
            }
            // Keyed by name; a repeated name makes Add throw.
            m_mAnimInfo.Add(info.strName, info);
        }
        m_bInited[(int)emFileUse.emAnimInfo] = true;
    }

    public CAnimInfo GetAnimInfo(string strName) {
        CAnimInfo info;
        if (m_mAnimInfo.TryGetValue(strName, out info)) {
            return info;
        }
        return null;
    }

    /// <summary>
    /// Model rows keyed by ModelID; the ModePath column fills strModelPath.
    /// </summary>
    private void LoadModelInfoByLoader(CTBLLoader loader, int nFileIndex = 0) {
        int nLineCount = loader.GetLineCount();
        for (int nLine = 0; nLine < nLineCount; nLine++) {
            loader.GoToLineByIndex(nLine);
            CModelInfo info = new CModelInfo();
            loader.GetIntByName("ModelID", out info.nModelID);
            loader.GetStringByName("ModePath", out info.strModelPath);
            loader.GetStringByName("Annotate", out info.Annotate);
            m_mapModelInfo.Add(info.nModelID, info);
        }
        m_bInited[(int)emFileUse.emModelInfo] = true;
    }

    public CModelInfo GetModelInfo(int nModelID) {
        CModelInfo info;
        if (m_mapModelInfo.TryGetValue(nModelID, out info)) {
            return info;
        }
        return null;
    }

    private void LoadCollocateInfoByLoader(CTBLLoader loader, int nFileIndex = 0) {
        int nLineCount = loader.GetLineCount();
        for (int nLine = 0; nLine < nLineCount; nLine++) {
            loader.GoToLineByIndex(nLine);
            CCollocateInfo info = new CCollocateInfo();
            loader.GetIntByName("CollocateID", out info.nCollocate);
            loader.GetFloatByName("Scale", out info.fScale);
            // Columns go to fixed slots of AvatarIDs. Shoulder_L goes to 6 and Shoulder_R to 7,
            // and slots 0, 8, 12 and 13 are not set here.
            loader.GetIntByName("Nake", out info.AvatarIDs[1]);
            loader.GetIntByName("Hair", out info.AvatarIDs[2]);
            loader.GetIntByName("Face", out info.AvatarIDs[3]);
            loader.GetIntByName("Helmet", out info.AvatarIDs[4]);
            loader.GetIntByName("Coat", out info.AvatarIDs[5]);
            loader.GetIntByName("Shoulder_R", out info.AvatarIDs[7]);
            loader.GetIntByName("Shoulder_L", out info.AvatarIDs[6]);
            loader.GetIntByName("Weapon_R", out info.AvatarIDs[9]);
            loader.GetIntByName("Weapon_L", out info.AvatarIDs[10]);
            loader.GetIntByName("Weapon_Third", out info.AvatarIDs[11]);
            loader.GetIntByName("Sex", out info.nSex);
            m_mapCollocateInfo.Add(info.nCollocate, info);
        }
        m_bInited[(int)emFileUse.emCollocateInfo] = true;
    }

    public CCollocateInfo GetCollocateInfo(int nCollocateID) {
        CCollocateInfo info;
        if (m_mapCollocateInfo.TryGetValue(nCollocateID, out info)) {
            return info;
        }
        return null;
    }

    /// <summary>
    /// Avatar rows keyed by AvatarID. Each AvatarKind word picks a bind part, and weapons also read
    /// a Shape that decides bFloatage.
    /// </summary>
    private void LoadAvatarInfoByLoader(CTBLLoader loader, int nFileIndex = 0) {
        int nLineCount = loader.GetLineCount();
        for (int nLine = 0; nLine < nLineCount; nLine++) {
            loader.GoToLineByIndex(nLine);
            CAvatarInfo info = new CAvatarInfo();
            loader.GetIntByName("AvatarID", out info.nAvatarID);
            loader.GetStringByName("Name", out info.strAvatarName);
            loader.GetIntByName("ModelID", out info.nModelID);
            loader.GetFloatByName("Scale", out info.fScale);

            string strKind;
            loader.GetStringByName("AvatarKind", out strKind);
            // Kind words are matched case-sensitively; an unrecognised kind is logged and emKind
            // keeps its default.
            if (strKind.Equals("nake")) {
                info.emKind = CEquiAvatarMgr.AvatarBindPart.EM_RoleNake;
            } else if (strKind.Equals("hair")) {
                info.emKind = CEquiAvatarMgr.AvatarBindPart.EM_SkinAvatarBegin;
            } else if (strKind.Equals("face")) {
                info.emKind = CEquiAvatarMgr.AvatarBindPart.EM_Face;
            } else if (strKind.Equals("helmet")) {
                info.emKind = CEquiAvatarMgr.AvatarBindPart.EM_Helmet;
            } else if (strKind.Equals("coat")) {
                info.emKind = CEquiAvatarMgr.AvatarBindPart.EM_Coat;
            } else if (strKind.Equals("shoulder_l")) {
                info.emKind = CEquiAvatarMgr.AvatarBindPart.EM_SkinAvatarEnd;
            } else if (strKind.Equals("shoulder_r")) {
                info.emKind = CEquiAvatarMgr.AvatarBindPart.EM_ShoulderRight;
            } else if (strKind.Equals("wings")) {
                info.emKind = CEquiAvatarMgr.AvatarBindPart.EM_Wings;
            } else if (strKind.Equals("weapon")) {
                // Only weapons read the Shape column. FlyingSword and Trump set bFloatage, and
                // TwoHandWeapon and Daggers clear it.
                info.emKind = CEquiAvatarMgr.AvatarBindPart.EM_WeaponRight;
                string strShape = string.Empty;
                loader.GetStringByName("Shape", out strShape);
                if (strShape.Equals("TwoHandWeapon")) {
                    info.emShape = CEquiAvatarMgr.EM_WeaponShape.EM_TwoHandWeapon;
                    info.bFloatage = false;
                } else if (strShape.Equals("Daggers")) {
                    info.emShape = CEquiAvatarMgr.EM_WeaponShape.EM_Daggers;
                    info.bFloatage = false;
                } else if (strShape.Equals("FlyingSword")) {
                    info.emShape = CEquiAvatarMgr.EM_WeaponShape.EM_FlyingSword;
                    info.bFloatage = true;
                } else if (strShape.Equals("Trump")) {
                    info.emShape = CEquiAvatarMgr.EM_WeaponShape.EM_Trump;
                    info.bFloatage = true;
                } else if (strShape.Length > 3) {
                    Debug.Log("weapon sharp " + strShape + " can't be recognised!");
                }
            } else {
                Debug.Log("bind part " + strKind + " can't be found!");
            }
            m_mapAvatarInfo.Add(info.nAvatarID, info);
        }
        m_bInited[(int)emFileUse.emAvatarInfo] = true;
    }

    public CAvatarInfo GetAvatarInfo(int nAvatarID) {
        CAvatarInfo info;
        if (m_mapAvatarInfo.TryGetValue(nAvatarID, out info)) {
            return info;
        }
        return null;
    }

    /// <summary>
    /// Skill rows keyed by id. Most columns map one-to-one to CSkillInfo fields, and the loader
    /// sets the emSkillInfo flag.
    /// </summary>
    private void LoadSkillInfoByLoader(CTBLLoader loader, int nFileIndex = 0) {
        int nLineCount = loader.GetLineCount();
        for (int nLine = 0; nLine < nLineCount; nLine++) {
            loader.GoToLineByIndex(nLine);
            CSkillInfo info = new CSkillInfo();
            loader.GetIntByName("id", out info.idSkill);
            loader.GetStringByName("name", out info.strName);
            loader.GetStringByName("path", out info.strPath);
            loader.GetStringByName("res", out info.strRes);
            loader.GetStringByName("childRes", out info.strChildRes);
            loader.GetStringByName("rlsAnime", out info.strRlsAnime);
            loader.GetStringByName("casAnime", out info.strCasAnime);
            loader.GetStringByName("hitAnime", out info.strHitAnime);
            loader.GetIntByName("type", out info.nType);
            loader.GetIntByName("weight", out info.nWeight);
            loader.GetFloatByName("distance", out info.fDistance);
            loader.GetIntByName("isGather", out info.nIsGather);
            loader.GetIntByName("atkCount", out info.nAtkCount);
            loader.GetIntByName("damage", out info.nDamage);
            loader.GetIntByName("interval", out info.nInterval);
            loader.GetIntByName("chooseType", out info.nChooseType);
            loader.GetIntByName("chooseRange", out info.nChooseRange);
            loader.GetIntByName("recoverHp", out info.nRecoverHp);
            loader.GetIntByName("cdTime", out info.nCdTime);
            loader.GetFloatByName("atkRateAdt", out info.fAtkRateAdt);
            loader.GetFloatByName("defRateAdt", out info.fDefRateAdt);
            loader.GetFloatByName("atkAddition", out info.fAtkAddition);

            string strBuffs = string.Empty;
            loader.GetStringByName("buffs", out strBuffs);
            // '|'-separated buff IDs; an empty cell keeps the initial empty list.
            if (strBuffs.Length > 0) {
                info.listBuffs = new List<int>();
                string[] arrBuffs = strBuffs.Split('|');
                for (int i = 0; i < arrBuffs.Length; i++) {
                    info.listBuffs.Add(Convert.ToInt32(arrBuffs[i]));
                }
            }

            loader.GetIntByName("moveDirection", out info.nMoveDirection);
            loader.GetIntByName("moveLength", out info.nMoveLength);
            loader.GetIntByName("coin", out info.nCoin);
            loader.GetIntByName("materialID", out info.nMaterialID);
            loader.GetIntByName("materialNum", out info.nMaterialNum);
            loader.GetStringByName("icon", out info.strIcon);
            loader.GetStringByName("comment", out info.strComment);
            loader.GetStringByName("detail", out info.strDetail);
            loader.GetStringByName("lvUpDetail", out info.strLvUpDetail);
            loader.GetIntByName("Audio", out info.nAudio);
            loader.GetIntByName("damageUp", out info.nDamageUp);

            string strSoldierType = string.Empty;
            loader.GetStringByName("soldierType", out strSoldierType);
            // soldierType must name an EM_CharType member, or Enum.Parse throws.
            info.emType = (EM_CharType)Enum.Parse(typeof(EM_CharType), strSoldierType);

            loader.GetIntByName("soldierLev", out info.nSoldierLev);
            loader.GetIntByName("soldierStep", out info.nSoldierStep);
            loader.GetIntByName("quality", out info.nQuality);
            loader.GetIntByName("fightingForce", out info.nFightingForce);

            int nPartical = 0;
            loader.GetIntByName("Partical", out nPartical);
            // Only 1 keeps particles on; any other value replaces the default of true with false.
            info.bPartical = nPartical == 1;

            loader.GetFloatByName("critChance", out info.fCritChance);
            loader.GetFloatByName("critRate", out info.fCritRate);
            loader.GetIntByName("unlockStep", out info.nUnlockStep);
            loader.GetFloatByName("casXCorrect", out info.fCasXCorrect);
            loader.GetFloatByName("casYCorrect", out info.fCasYCorrect);
            loader.GetFloatByName("hitXCorrect", out info.fHitXCorrect);
            loader.GetFloatByName("hitYCorrect", out info.fHitYCorrect);
            loader.GetIntByName("teamAddition", out info.nAddition);
            loader.GetFloatByName("addAtk", out info.fAddAtk);
            loader.GetFloatByName("addDef", out info.fAddDef);
            loader.GetFloatByName("addHP", out info.fAddHp);
            loader.GetFloatByName("addAtkUp", out info.fAtkUp);
            loader.GetFloatByName("addDefUp", out info.fDefUp);
            loader.GetFloatByName("addHPUp", out info.fHpUp);
            m_mSkillInfo.Add(info.idSkill, info);
        }
        m_bInited[(int)emFileUse.emSkillInfo] = true;
    }

    /// <summary>
    /// Buff rows keyed by id, with each column mapped one-to-one to a CBuffInfo field.
    /// </summary>
    private void LoadBuffInfoByLoader(CTBLLoader loader, int nFileIndex = 0) {
        int nLineCount = loader.GetLineCount();
        for (int nLine = 0; nLine < nLineCount; nLine++) {
            loader.GoToLineByIndex(nLine);
            CBuffInfo info = new CBuffInfo();
            loader.GetIntByName("id", out info.idBuff);
            loader.GetIntByName("type", out info.nType);
            loader.GetStringByName("path", out info.strPath);
            loader.GetStringByName("res", out info.strRes);
            loader.GetIntByName("anime", out info.nAnime);
            loader.GetIntByName("hpCost", out info.nHpCost);
            loader.GetIntByName("duration", out info.nDuration);
            loader.GetFloatByName("atkRateAdt", out info.fAtkRateAdt);
            loader.GetFloatByName("defRateAdt", out info.fDefRateAdt);
            loader.GetFloatByName("damageRate", out info.fDamageRate);
            loader.GetFloatByName("retardRate", out info.fRetardRate);
            loader.GetFloatByName("hpCostUp", out info.fHpCostUp);
            loader.GetFloatByName("atkRateAdtUp", out info.fAtkRateAdtUp);
            loader.GetFloatByName("defRateAdtUp", out info.fDefRateAdtUp);
            loader.GetFloatByName("damageRateUp", out info.fDamageRateUp);
            loader.GetFloatByName("retardRateUp", out info.fRetardRateUp);
            m_mBuffInfo.Add(info.idBuff, info);
        }
        m_bInited[(int)emFileUse.emSkillInfo] = true;
    }

    /// <summary>
    /// Looks up by idSkill alone; nLev does not affect the result.
    /// </summary>
    public CSkillInfo GetSkillInfo(int idSkill, int nLev = 1) {
        CSkillInfo info;
        if (m_mSkillInfo.TryGetValue(idSkill, out info)) {
            return info;
        }
        return null;
    }

    public CBuffInfo GetBuffInfo(int idBuff) {
        CBuffInfo info;
        if (m_mBuffInfo.TryGetValue(idBuff, out info)) {
            return info;
        }
        return null;
    }

    /// <summary>
    /// Returns null when idx is at or past the end of the list.
    /// </summary>
    public CServerInfo GetServerInfo(int idx) {
        if (m_mServerInfo.Count > idx) {
            return m_mServerInfo[idx];
        }
        return null;
    }

    public int GetServerInfoCount() {
        return m_mServerInfo.Count;
    }

    /// <summary>
    /// Opens its own loader with LoadFromFileCfg, so it takes a path where the other table loaders
    /// take a loader.
    /// </summary>
    public void LoadServerInfoByLoader(string strPath, int nFileIndex = 0) {
        CTBLLoader loader = new CTBLLoader();
        loader.LoadFromFileCfg(strPath);
        int nLineCount = loader.GetLineCount();
        for (int nLine = 0; nLine < nLineCount; nLine++) {
            loader.GoToLineByIndex(nLine);
            CServerInfo info = new CServerInfo();
            loader.GetStringByName("Ip", out info.ip);
            loader.GetIntByName("Port", out info.port);
            m_mServerInfo.Add(info);
        }
        m_bInited[(int)emFileUse.emServerInfo] = true;
    }

    public void LoadUIPrefabListByLoader(CTBLLoader loader, int nFileIndex = 0) {
        int nLineCount = loader.GetLineCount();
        for (int nLine = 0; nLine < nLineCount; nLine++) {
            loader.GoToLineByIndex(nLine);
            CUIPrefab prefab = new CUIPrefab();
            int nID = 0;
            loader.GetIntByName("ID", out nID);
            loader.GetStringByName("Path", out prefab.strPath);
            loader.GetIntByName("Loading", out prefab.nLoading);
            loader.GetStringByName("Layer", out prefab.strLayer);
            loader.GetIntByName("Flag", out prefab.nLayerFlag);

            // Any nonzero Loading value puts the prefab in the Loading map, and zero puts it in
            // the Waiting map.
            if (Convert.ToBoolean(prefab.nLoading)) {
                CUIPrefab exist = null;
                if (m_mUIPrefab_Loading.TryGetValue(nID, out exist)) {
                    Debug.LogError("CTBLInfo LoadUIPrefabListByLoader m_mUIPrefab_Loading 重复ID = " + nID);
                    // A repeated ID is logged and the method returns, so the remaining rows are
                    // not read and the UIPrefabList flag is not set here.
                    return;
                }
                m_mUIPrefab_Loading.Add(nID, prefab);
            } else {
                CUIPrefab exist = null;
                if (m_mUIPrefab_Waiting.TryGetValue(nID, out exist)) {
                    Debug.LogError("CTBLInfo LoadUIPrefabListByLoader m_mUIPrefab_Waiting 重复ID = " + nID);
                    return;
                }
                m_mUIPrefab_Waiting.Add(nID, prefab);
            }
            // Each prefab is also stored in m_mUIPrefab, whichever group it joined.
            m_mUIPrefab.Add(nID, prefab);
        }
        m_bInited[(int)emFileUse.emUIPrefabList] = true;
    }

    /// <summary>
    /// These return the live dictionaries, not copies.
    /// </summary>
    public Dictionary<int, CUIPrefab> GetUI() {
        return m_mUIPrefab;
    }

    public Dictionary<int, CUIPrefab> GetUI_Loading() {
        return m_mUIPrefab_Loading;
    }

    public Dictionary<int, CUIPrefab> GetUI_Waiting() {
        return m_mUIPrefab_Waiting;
    }

    /// <summary>
    /// The key is the integer prefab ID, whatever the parameter name suggests.
    /// </summary>
    public CUIPrefab GetUI(int strName) {
        CUIPrefab prefab;
        if (m_mUIPrefab.TryGetValue(strName, out prefab)) {
            return prefab;
        }
        return null;
    }

    public CUIPrefab GetUI_Loading(int strName) {
        CUIPrefab prefab;
        if (m_mUIPrefab_Loading.TryGetValue(strName, out prefab)) {
            return prefab;
        }
        return null;
    }

    public CUIPrefab GetUI_Waiting(int strName) {
        CUIPrefab prefab;
        if (m_mUIPrefab_Waiting.TryGetValue(strName, out prefab)) {
            return prefab;
        }
        return null;
    }

    /// <summary>
    /// Reads chapters with three normal and three elite reward packs each, plus ten-entry normal
    /// and elite level lists.
    /// </summary>
    private void LoadChapterList(CTBLLoader loader, int nFileIndex = 0) {
        int nLineCount = loader.GetLineCount();
        for (int nLine = 0; nLine < nLineCount; nLine++) {
            loader.GoToLineByIndex(nLine);
            ChapterInfo chapter = new ChapterInfo();
            loader.GetIntByName("ID", out chapter.ID);
            loader.GetStringByName("Chapter", out chapter.Chapter);
            loader.GetStringByName("ChapterName", out chapter.ChapterName);
            loader.GetStringByName("ChapterDes", out chapter.ChapterDes);
            loader.GetStringByName("Icon", out chapter.Icon);

            string strValue;
            string[] arrValue = null;
            ChapterAward chapterAward = new ChapterAward();
            // RewardN_1 to RewardN_3 give the three normal packs. Cell format is
            // "line;bag-num|bag-num". Example: "2;1001-3|1002-1" gives m_Line 2 and the awards
            // (1001, 3) and (1002, 1).
            for (int nPack = 1; nPack <= 3; nPack++) {
                AwardPack pack = new AwardPack();
                loader.GetStringByName("RewardN_" + nPack, out strValue);
                arrValue = strValue.Split(';');
                // A cell without ';' leaves m_Line at 0 and adds no awards. The pack is still
                // added, so each mode holds exactly three packs.
                if (arrValue != null && arrValue.Length > 1) {
                    pack.m_Line = int.Parse(arrValue[0]);
                }
                arrValue = arrValue.Length > 1 ? arrValue[1].Split('|') : null;
                for (int i = 0; arrValue != null && i < arrValue.Length; i++) {
                    string[] arrAward = arrValue[i].Split('-');
                    // Pairs that do not split into exactly two parts are skipped.
                    if (arrAward.Length == 2) {
                        Award award = new Award();
                        award.BagID = int.Parse(arrAward[0]);
                        award.BagNum = int.Parse(arrAward[1]);
                        pack.m_Awards.Add(award);
                    }
                }
                chapterAward.mNormal.m_AwarPack.Add(pack);
            }
            // Same parsing for the elite packs, from RewardH_1 to RewardH_3.
            for (int nPack = 1; nPack <= 3; nPack++) {
                AwardPack pack = new AwardPack();
                loader.GetStringByName("RewardH_" + nPack, out strValue);
                arrValue = strValue.Split(';');
                if (arrValue != null && arrValue.Length > 1) {
                    pack.m_Line = int.Parse(arrValue[0]);
                }
                arrValue = arrValue.Length > 1 ? arrValue[1].Split('|') : null;
                for (int i = 0; arrValue != null && i < arrValue.Length; i++) {
                    string[] arrAward = arrValue[i].Split('-');
                    if (arrAward.Length == 2) {
                        Award award = new Award();
                        award.BagID = int.Parse(arrAward[0]);
                        award.BagNum = int.Parse(arrAward[1]);
                        pack.m_Awards.Add(award);
                    }
                }
                chapterAward.mElite.m_AwarPack.Add(pack);
            }
            m_mapChapterAwards.Add(chapter.ID, chapterAward);

            loader.GetStringByName("LevelList", out strValue);
            arrValue = strValue.Split(';');
            // Any count other than ten leaves LevelList null, and GetChapter then skips that
            // chapter.
            if (arrValue == null || arrValue.Length != 10) {
                Debug.LogWarning("[" + chapter.ID + "] " + chapter.ChapterDes + " List Error");
            } else {
                chapter.LevelList = new int[10];
                for (int i = 0; i < 10; i++) {
                    chapter.LevelList[i] = int.Parse(arrValue[i]);
                }
            }

            loader.GetStringByName("LevelElite", out strValue);
            arrValue = strValue.Split(';');
            // LevelElite also needs exactly ten entries; otherwise it stays null.
            if (arrValue == null || arrValue.Length != 10) {
                Debug.LogWarning("[" + chapter.ID + "] " + chapter.ChapterDes + " LevelElite Error");
            } else {
                chapter.LevelElite = new int[10];
                for (int i = 0; i < 10; i++) {
                    chapter.LevelElite[i] = int.Parse(arrValue[i]);
                }
            }

            if (!m_mapChapterList.ContainsKey(chapter.ID)) {
                m_mapChapterList.Add(chapter.ID, chapter);
            } else {
                Debug.LogError("ArgumentException: An element with the same key[" + chapter.ID + "] already exists in the dictionary.");
            }
        }
    }

    /// <summary>
    /// Returns null for an unknown chapter.
    /// </summary>
    public ChapterInfo GetChapterInfo(int id) {
        ChapterInfo chapter = null;
        m_mapChapterList.TryGetValue(id, out chapter);
        return chapter;
    }

    /// <summary>
    /// The last of the three packs for the chosen mode, or null for an unknown chapter.
    /// </summary>
    public AwardPack GetChapterLastAwards(int chapterID, bool normal) {
        ChapterAward award = null;
        if (m_mapChapterAwards.TryGetValue(chapterID, out award)) {
            return award.GetLastAwardPack(normal);
        }
        return null;
    }

    public AwardPack GetChapterAwards(int chapterID, int idx, bool normal) {
        ChapterAward award = null;
        if (m_mapChapterAwards.TryGetValue(chapterID, out award)) {
            return award.GetAwardPack(idx, normal);
        }
        return null;
    }

    /// <summary>
    /// Returns the shared pack group for the chosen mode, not a copy.
    /// </summary>
    public ChapterAwardPack GetChapterAwardPkg(int chapterID, bool normal) {
        ChapterAward award = null;
        if (m_mapChapterAwards.TryGetValue(chapterID, out award)) {
            return award.GetAwardPkg(normal);
        }
        return null;
    }

    /// <summary>
    /// Searches only the normal LevelList, not LevelElite. Returns the chapter ID, or 0 when no
    /// chapter lists the level.
    /// </summary>
    public int GetChapter(int levelID) {
        foreach (KeyValuePair<int, ChapterInfo> pair in m_mapChapterList) {
            if (pair.Value.LevelList == null) {
                continue;
            }
            foreach (int nLevel in pair.Value.LevelList) {
                if (levelID == nLevel) {
                    return pair.Key;
                }
            }
        }
        return 0;
    }

    /// <summary>
    /// Animation rows keyed by name, each with a loop flag, a layer and one clip name per weapon
    /// slot.
    /// </summary>
    private void LoadAnimWeaponInfoByLoader(CTBLLoader loader, int nFileIndex = 0) {
        int nLineCount = loader.GetLineCount();
        for (int nLine = 0; nLine < nLineCount; nLine++) {
            loader.GoToLineByIndex(nLine);
            CAnimWeaponInfo info = new CAnimWeaponInfo();
            loader.GetStringByName("name", out info.strName);
            int nLoop = 0;
            loader.GetIntByName("loop", out nLoop);
            info.bLoop = Convert.ToBoolean(nLoop);
            loader.GetIntByName("layer", out info.nLayer);

            // Columns weapon0 to weapon4 give one name per weapon slot, kept by index in
            // vNameByWeapon.
            for (int nWeapon = 0; nWeapon < 5; nWeapon++) {
                string strKey = "weapon" + nWeapon;
                string strName;
                loader.GetStringByName(strKey, out strName);
                CTCheck.CHECK(strName != null);
                info.vNameByWeapon.Add(strName);
            }
            // Each row must yield exactly five names.
            CTCheck.CHECK(info.vNameByWeapon.Count == 5);
            m_mAnimWeaponInfo.Add(info.strName, info);
        }
        m_bInited[(int)emFileUse.emAnimWeaponInfo] = true;
    }

    public CAnimWeaponInfo GetAnimWeaponInfo(string strName) {
        CAnimWeaponInfo info;
        if (m_mAnimWeaponInfo.TryGetValue(strName, out info)) {
            return info;
        }
        return null;
    }

    /// <summary>
    /// Reads battle maps keyed by Id, with a position and rotation for each side and element slot,
    /// plus camera path names and a wait time.
    /// </summary>
    private void LoadBattleMapInfoByLoader(CTBLLoader loader, int nFileIndex = 0) {
        int nLineCount = loader.GetLineCount();
        for (int nLine = 0; nLine < nLineCount; nLine++) {
            loader.GoToLineByIndex(nLine);
            BattleMapInfo info = new BattleMapInfo();
            loader.GetIntByName("Id", out info.nID);
            loader.GetStringByName("StageName", out info.strName);

            string strValue = string.Empty;
            for (int nSide = 0; nSide < (int)BattleMapInfo.EM_BSide.MAX; nSide++) {
                for (int nElement = 0; nElement < (int)BattleMapInfo.EM_Element.MAX; nElement++) {
                    // Keys run from "T00" to "T14": the first digit is the side (0 Local, 1
                    // Remote) and the second is the element, 0 to 4.
                    string strKey = "T" + nSide + nElement;
                    loader.GetStringByName(strKey, out strValue);
                    // Cell format is "x,y,z:rx,ry,rz", optionally wrapped in quotes. Example:
                    // "1,0,2:0,90,0" gives position (1, 0, 2) and a 90-degree turn about Y.
                    strValue = strValue.Trim('"');
                    string[] arrPosRot = strValue.Split(':');
                    CTCheck.CHECK(arrPosRot.Length == 2, strKey);
                    string[] arrPos = arrPosRot[0].Split(',');
                    CTCheck.CHECK(arrPos.Length == 3, strKey);
                    string[] arrRot = arrPosRot[1].Split(',');
                    CTCheck.CHECK(arrRot.Length == 3, strKey);
                    // Uses the invariant culture, so '.' is the decimal separator; float.Parse
                    // throws on malformed numbers.
                    info.vBUnitElPos[nSide, nElement] = new Vector3(float.Parse(arrPos[0], System.Globalization.CultureInfo.InvariantCulture), float.Parse(arrPos[1], System.Globalization.CultureInfo.InvariantCulture), float.Parse(arrPos[2], System.Globalization.CultureInfo.InvariantCulture));
                    info.vBUnitElQua[nSide, nElement] = Quaternion.Euler(float.Parse(arrRot[0], System.Globalization.CultureInfo.InvariantCulture), float.Parse(arrRot[1], System.Globalization.CultureInfo.InvariantCulture), float.Parse(arrRot[2], System.Globalization.CultureInfo.InvariantCulture));
                }
            }

            loader.GetStringByName("CameraPath", out info.strCameraPath);
            loader.GetStringByName("CameraPathLoop", out info.strCameraPathLoop);
            loader.GetStringByName("CameraPathShowL", out info.strCameraPathShowL);
            loader.GetStringByName("CameraPathShowR", out info.strCameraPathShowR);
            loader.GetIntByName("WaitTime", out info.nWaitTime);
            m_mBattleMapInfo.Add(info.nID, info);
        }
        m_bInited[(int)emFileUse.emBattleMapInfo] = true;
    }

    public BattleMapInfo GetBattleMapInfo(int nID) {
        BattleMapInfo info;
        if (m_mBattleMapInfo.TryGetValue(nID, out info)) {
            return info;
        }
        return null;
    }

    /// <summary>
    /// Fills both word lists from the UndueWord column, then adds the whitespace entries and sets
    /// the flag.
    /// </summary>
    private void LoadUndueWord(CTBLLoader loader, int nFileIndex = 0) {
        int nLineCount = loader.GetLineCount();
        for (int nLine = 0; nLine < nLineCount; nLine++) {
            loader.GoToLineByIndex(nLine);
            string strWord;
            loader.GetStringByName("UndueWord", out strWord);
            // The untrimmed word is kept here for CheckUndueWord.
            m_listUndueWord.Add(strWord);
            strWord = strWord.Trim();
            if (strWord != string.Empty) {
                // Words with an inner space stay out of the replace list, so only single tokens
                // are masked.
                if (strWord.IndexOfAny(new char[] { ' ' }) == -1) {
                    m_listUndueWord2.Add(strWord);
                }
            }
        }
        // These whitespace entries make CheckUndueWord report any string that contains a tab,
        // space, carriage return or newline.
        m_listUndueWord.Add("\t");
        m_listUndueWord.Add(" ");
        m_listUndueWord.Add("\r");
        m_listUndueWord.Add("\n");
        m_bInited[(int)emFileUse.emUndueWordInfo] = true;
    }

    public bool CheckUndueWord(string str) {
        // Walks the list from both ends at once, testing two entries per step until the indexes
        // meet. Returns true on the first substring hit.
        for (int nHead = 0, nTail = m_listUndueWord.Count - 1; nHead <= nTail; nHead++, nTail--) {
            if (str.IndexOf(m_listUndueWord[nHead]) >= 0 || str.IndexOf(m_listUndueWord[nTail]) >= 0) {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Null or empty input is returned as it is. Example with "fool" in the list: "you fool"
    /// becomes "you ****".
    /// </summary>
    public string ReplaceUndueWord(string str, char rp = '*') {
        if (string.IsNullOrEmpty(str)) {
            return str;
        }
        string result = str;
        foreach (string strWord in m_listUndueWord2) {
            int nLength = result.Length;
            int nFound = 0;
            for (int nStart = 0; nStart <= nLength && nFound > -1; nStart = nFound + 1) {
                nFound = result.IndexOf(strWord, nStart, nLength - nStart);
                if (nFound == -1) {
                    break;
                }
                // Replace masks every occurrence in one call with text of the same length, so
                // nLength stays valid. The next IndexOf from nFound + 1 finds nothing more for
                // this word.
                result = result.Replace(strWord, string.Empty.PadRight(strWord.Length, rp));
            }
        }
        return result;
    }

    /// <summary>
    /// One path event: its kind and its untyped arguments.
    /// </summary>
    public class CPathEvent {
        public emPathEvent                  nType;
        public List<object>                 arguments = new List<object>();
    }

    /// <summary>
    /// Path record looked up by name, or by ID through m_mPathInfoKey.
    /// </summary>
    public class CPathInfo {
        public int                 m_nID;
        public string              m_strName;
        public float               m_fDelay;
        public float               m_fActive;
        public float               m_fEnhance;
        public float               m_fDescend;

        public List<CPathEvent>    vEvent = new List<CPathEvent>();
    }

    /// <summary>
    /// One keyframe event parsed from an eventNN cell: its type, time value fV and optional
    /// sub-info.
    /// </summary>
    public class CAnimEvent {
        public EM_AnimEventType nType;
        public float fV;
        public string strSubInfo;
    };

    public class CAnimInfo {
        public string strName;          //animation name, no subfix
        public string strInnerName;
        public List<CAnimEvent> vEvent = new List<CAnimEvent>();
    };

    public class CModelInfo {
        public int nModelID;
        public string strModelPath;
        public string Annotate;
    };

    /// <summary>
    /// Avatar slot setup per collocate ID; the 14 slots of AvatarIDs are filled by fixed column
    /// positions.
    /// </summary>
    public class CCollocateInfo {
        public int nCollocate;
        public float fScale = 0.0f;
        public int nSex = 0;
        public int[] AvatarIDs = new int[14];

        /// <summary>
        /// Copies element by element into the target's existing array, so the target must already
        /// hold an array of at least 14 slots.
        /// </summary>
        public void CopyTo(CCollocateInfo target) {
            target.nCollocate = this.nCollocate;
            target.fScale = this.fScale;
            target.nSex = this.nSex;

            for (int index = 0; index < AvatarIDs.Length; index++) {
                target.AvatarIDs[index] = this.AvatarIDs[index];
            }
        }
    }

    public class CAvatarInfo {
        public int nAvatarID;
        public string strAvatarName;
        public int nModelID;
        public float fScale;
        public bool bFloatage;
        public CEquiAvatarMgr.EM_WeaponShape emShape;
        public CEquiAvatarMgr.AvatarBindPart emKind;
    };

    public class CSkillInfo {
        public int idSkill;                 //技能号

        public string strName="";           //技能名
        public string strPath="";           //资源文件的目录
        public string strRes="";            //资源文件(不包含目录) 没有扩展名 也没有 / \\ 字符
        public string strChildRes="";       //子弹文件(不包含目录) 没有扩展名 也没有 / \\ 字符
        public string strRlsAnime="";       //释放动画
        public string strCasAnime="";       //吟唱动画
        public string strHitAnime="";       //攻击动画
        public int nType;                   //就是 emSkillType
        public int nWeight;                 //权重
        public float fDistance;             //距离
        public int nIsGather;               //集群目标              是否有相互作用，(杀伤目标或施加buff目標爲该目下所有能力在合法范围内的角色) 
        public int nAtkCount;               //攻击次数
        public int nDamage;                 //伤害
        public int nInterval;               //间隔时间
        public int nChooseType;             //选择类型              ESFR_NEAREST
        public int nChooseRange;            //选择范围              ESIO_ENEMY
        public int nRecoverHp;              //治疗回血
        public int nCdTime;                 //冷却时间
        public float fAtkRateAdt;           //攻击系数加成
        public float fDefRateAdt;           //防御系数加成
        public List<int> listBuffs = new List<int>();// emBuffsActor                //BUFF加成
        public int nMoveDirection;          //移动方向              emMoveDirection        1:朝前
        public int nMoveLength;             //移动步数              emMoveLength           1:1步
        public int nCoin;                   //消耗银币              emCoinCost
        public int nLev;
        public int nMaterialID;             //物品ID
        public int nMaterialNum;            //物品数量              该技能需要×XXX
        public string strIcon;              // 技能图标
        public string strComment;           //技能描述1
        public string strDetail;            //技能描述2
        public string strLvUpDetail;        //技能描述3

        public int nAudio;                  //音效ID:攻击音效
        public int nDamageUp;               //加成

        public EM_CharType emType;          //兵种类
        public int nSoldierLev;             //兵种等级
        public int nSoldierStep;            //兵种进阶等级
        public int nQuality;                //品质:白  \绿    \蓝            \紫(史诗)     \橙(传奇)      \红(神话)    \黑(英雄) \luse
        public int nFightingForce;          //战斗力计算， 90

        public float fCritChance;           //暗击率
        public float fCritRate;             //暴击倍率
        public int nUnlockStep;             //解锁进阶阶数
        public float fAtkAddition;          //加成率

        public float fCasXCorrect;          //吟唱 X轴 矫正 =0           0  ：中间
        public float fCasYCorrect;          //吟唱 Y轴 矫正 =0           0  ：中间
        public float fHitXCorrect;          //技能命中 X轴 矫正=0        0  ：中间
        public float fHitYCorrect;          //技能命中 Y轴 矫正=0        0  ：中间

        public int nAddition;               //加成

        public float fAddAtk;               //初始攻击力加成
        public float fAddDef;               //初始防御力加成
        public float fAddHp;                //初始生命值加成
        public float fAtkUp;                //提高攻击力加成
        public float fDefUp;                //提高防御力加成
        public float fHpUp;                 //提高生命值加成

        public bool bPartical = true;       //攻击命中是否有粒子效果

        /// <summary>
        /// MemberwiseClone is shallow: the copy shares listBuffs with the original, so changing
        /// that list affects both.
        /// </summary>
        public CSkillInfo Clone()
        {
            return MemberwiseClone() as CSkillInfo;
        }
    };

    public class CBuffInfo {
        public int idBuff;                  //技能号
        public int nType;                     // (emBuffType)  类型 0:给目标减益(敌方)          1:给目标增益 （友方）              2:给目标改变(自己，之前的对的那个攻击类型...好囧)
        public string strPath;              //资源文件的目录
        public string strRes;               //资源文件(不包含目录) 没有扩展名 也没有 / \\ 字符
        public int nAnime;                  //身上携带动画1
        public int nHpCost;                 //每轮掉血              
        public int nDuration;               //持续时间
        public float fAtkRateAdt;           //攻击系数加成     （放大系数）          buff1 =1.1  之后 buff2 = 1.1 > 不叠加
        public float fDefRateAdt;           //防御系数加成     （放大系数）
        public float fDamageRate;           //伤害率
        public float fRetardRate;           //减速率

        public float fHpCostUp;             
        public float fAtkRateAdtUp;
        public float fDefRateAdtUp;
        public float fDamageRateUp;
        public float fRetardRateUp;

        /// <summary>
        /// Shallow copy. Every field is a value or a string, so changing the copy leaves the
        /// original as it was.
        /// </summary>
        public CBuffInfo Clone()
        {
            return MemberwiseClone() as CBuffInfo;
        }
    };

    public class CServerInfo {
        public string ip;
        public int port;
    }

    /// <summary>
    /// nLoading decides whether LoadUIPrefabListByLoader files the prefab under Loading or Waiting.
    /// </summary>
    public class CUIPrefab {
        public string strPath;
        public int nLoading;//0,1
        public string strLayer;
        public int nLayerFlag;

        public CUIPrefab(){

        }
    }

    /// <summary>
    /// LevelList and LevelElite stay null unless their cells hold exactly ten IDs.
    /// </summary>
    public class ChapterInfo {
        public int ID;
        public string Chapter;          //章节名
        public string ChapterName;      //章节描述
        public string ChapterDes;       //章节描述
        public string Icon;             //章节图标

        public int[] LevelList;         //关卡ID列表
        public int[] LevelElite;        //精英关卡ID列表
    };

    public class Award {
        public int BagID;
        public int BagNum;
    }

    /// <summary>
    /// m_Line is the number before ';' in a reward cell, and m_Awards holds the bag-num pairs after
    /// it.
    /// </summary>
    public class AwardPack { 
        public int m_Line;
        public List<Award> m_Awards = new List<Award>();
    }

    public class ChapterAwardPack {
        public List<AwardPack> m_AwarPack = new List<AwardPack>();
    }

    /// <summary>
    /// The normal and elite packs for one chapter, three each as LoadChapterList fills them.
    /// </summary>
    public class ChapterAward {
        public ChapterAwardPack mNormal = new ChapterAwardPack();//normal
        public ChapterAwardPack mElite = new ChapterAwardPack();//elite

        public AwardPack GetLastAwardPack(bool normal) {
            ChapterAwardPack pkg = GetAwardPkg(normal);
            // Returns null when the chosen mode has no packs.
            if (pkg.m_AwarPack == null || pkg.m_AwarPack.Count == 0) {
                return null;
            }
            return pkg.m_AwarPack[pkg.m_AwarPack.Count - 1];
        }
        /// <summary>
        /// Returns null for an index below 0 or past the last pack.
        /// </summary>
        public AwardPack GetAwardPack(int index, bool normal) {
            if (index < 0) {
                return null;
            }
            ChapterAwardPack pkg = GetAwardPkg(normal);
            if (index >= pkg.m_AwarPack.Count) {
                return null;
            }
            return pkg.m_AwarPack[index];
        }
        public ChapterAwardPack GetAwardPkg(bool normal) {
            return normal ? mNormal : mElite;
        }
    }

    public class CAnimWeaponInfo {
        public string strName;					//introduction
        public bool bLoop;
        public int nLayer = 0;
        public List<string> vNameByWeapon = new List<string>();
    }

    /// <summary>
    /// vBUnitElPos and vBUnitElQua are indexed [side, element] and sized 2 by 5 to match
    /// EM_BSide.MAX and EM_Element.MAX.
    /// </summary>
    public class BattleMapInfo {
        public enum EM_BSide {
            Local = 0,
            Remote = 1,
            MAX = 2,
        };

        public enum EM_Element {
            Water,	// 尖点
            Wood,	// 菱形	
            Fire,	// 星形
            Earth,	// 方形
            Metal,	// 三角

            MAX,
        };

        public int nID;
        public string strName;
        public Vector3[,] vBUnitElPos = new Vector3[2, 5];
        public Quaternion[,] vBUnitElQua = new Quaternion[2, 5];

        public string strCameraPath = string.Empty;			//initial camera path
        public string strCameraPathLoop = string.Empty;		//belong to asynchonous loading
        public string strCameraPathShowL = string.Empty;
        public string strCameraPathShowR = string.Empty;
        public int nWaitTime = 0;
    };
}
