/*
 * Creates and owns one side's formations and answers target queries about them. Init picks the
 * army: the player's own for red, CTMsgProc.ArmyID otherwise. It then builds a hero and a
 * CFormation for each filled slot of 20, places the heroes on a grid mirrored for red, registers
 * each formation with CSMOwnerMgr, and sorts the nodes by formation index y, then x. StartBattle
 * and Run forward to every formation in that sorted order. The query methods first filter
 * formations by IsAtkable, or by IsInSameSide when getHomeSide is true. They then pick by random
 * choice, index, attacker count or centroid distance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// 阵营管理
/// </summary>
public class CArmyGroup
{
    /// <summary>
    /// Used as the divisor that splits a slot index: i / 5 gives nRow and i % 5 gives nLine, so 20
    /// slots make 4 nRow values by 5 nLine values.
    /// </summary>
    public static int MAX_FORMATION_ROW = 5;
    public static int MAX_FORMATION_LINE = 4;

    /// <summary>
    /// Spacing in position units: fRowDistance lowers y per nLine, fLineDistance moves x per nRow,
    /// and fRowOffset minus 2 (that is, 23) staggers x per nLine.
    /// </summary>
    float fRowDistance = 120f;
    float fLineDistance = 115f;
    float fRowOffset = 25f;

    private bool m_bRed;
    public bool IsRed { get { return m_bRed; } }
    private bool m_isRed;
    /// <summary>
    /// Base position of slot 0, before red mirroring and before the m_fStartXLerp shift of 25 to
    /// the left that both sides get.
    /// </summary>
    private Vector3 m_vStartPos = new Vector3(125.0f, 193.0f, 0.0f);
    private float m_fStartXLerp = 25f;
    public CArmyGroup(bool bRed)
    {
        m_bRed = bRed;
    }

    /// <summary>
    /// Pairs a formation with a centroid vector; Run simply forwards to the formation.
    /// </summary>
    public class ST_FormationNode
    {
        public CFormation formation;
        public Vector3 vCentroidPos = Vector3.zero;
        public ST_FormationNode(CFormation _fmt)
        {
            formation = _fmt;
        }

        public void Run()
        {
            formation.Run();
        }
    }
    List<ST_FormationNode> m_listFomationNode = new List<ST_FormationNode>();
    public List<int> m_listDeadHeros = new List<int>();

    public void Init()
    {
        int nArmyID = 0;
        if (m_bRed)
        {
            nArmyID = CPlayer.Instance.m_info.nArmyID;
        }
        else
        {
            nArmyID = CTMsgProc.ArmyID;
        }

        // AllHp is reset here and summed from each hero's HP at creation. Calling Init again
        // rebuilds that total but appends further nodes, since m_listFomationNode is not cleared.
        AllHp = 0;
        CArmy pArmy = CArmyMgr.Instance.GetArmy(nArmyID);
        // Slots whose GetCharID is 0 are empty and skipped. Red passes
        // BattleTest.BattleType2ArmyType() as the second argument; the other side passes 0.
        for (int i = 0; i < 20; ++i)
        {
            int nHeroID = pArmy.GetCharID(i, m_bRed ? BattleTest.BattleType2ArmyType() : 0);
            if (nHeroID == 0)
            {
                continue;
            }
            CCharactorBaseData charInfo =CCharactorMgr.Instance.GetChar(nHeroID);
            CTCheck.CHECK(charInfo != null);

            CRole hero = CRoleManager.Instance.CreateRole(charInfo, m_bRed ,true, 0.8f);
            AllHp += hero.HP;
            hero.RoleState = CRoleManager.EM_RoleState.EM_RoleState_Stay;
            hero.CurrentGroup = this;

            //根据heroID确定位置
            Vector3 vPos = new Vector3(m_vStartPos.x, m_vStartPos.y, m_vStartPos.z);

            int nRow = i / MAX_FORMATION_ROW;
            int nLine = i % MAX_FORMATION_ROW;
            // Worked example for i = 7 (nRow 1, nLine 2): red gets x = -125 - (115 - 46) - 25 =
            // -219, blue gets x = 125 + 115 + 46 - 25 = 261, and both get y = 193 - 240 = -47.
            if (m_bRed)
            {
                // Red mirrors to negative x and grows leftward with nRow, while the nLine stagger
                // moves it back to the right.
                vPos.x = -vPos.x;
                vPos.x -= (fLineDistance * nRow - (fRowOffset - 2.0f) * nLine);
                vPos.x = vPos.x - m_fStartXLerp;
                // Negating the x scale turns the red hero's art around, matching Forward = right.
                hero.ObjRole.transform.localScale = new Vector3(hero.ObjRole.transform.localScale.x * -1, hero.ObjRole.transform.localScale.y, hero.ObjRole.transform.localScale.z);
                hero.Forward = Vector3.right;
            }
            else
            {
                vPos.x += (fLineDistance * nRow + (fRowOffset - 2.0f) * nLine);
                vPos.x = vPos.x - m_fStartXLerp;
                hero.Forward = Vector3.left;
            }

            vPos.y -= fRowDistance * nLine;

            hero.CurrentPosition = new Vector3(vPos.x, vPos.y, vPos.z);

            //创建阵
            CFormation formation = new CFormation(charInfo, this, hero, charInfo.nSoldierNum);
            formation.SetFormationIndex(nLine, nRow);
            ST_FormationNode node = new ST_FormationNode(formation);
            node.formation = formation;
            m_listFomationNode.Add(node);
            // Each formation gets its own state-machine owner of the test-formation type right
            // after it is created.
            CSMOwnerMgr.Inst().Create(CSMOwnerMgr.SMO_TYPE.SMO_TYPE_Formation, EM_SMType.EM_SMType_TestFormation, formation);
        }

        // The sort fixes the order used by StartBattle, Run and every query scan. It therefore
        // decides which formation wins a tie, since the scans keep the earlier one.
        m_listFomationNode.Sort(CompareFormation);
    }

    /// <summary>
    /// Orders by m_vFormationIndex.y and, when y is equal, by x, both ascending; for example (3,0)
    /// sorts before (1,1).
    /// </summary>
    protected int CompareFormation(ST_FormationNode node1, ST_FormationNode node2)
    {
        if (node1.formation.m_vFormationIndex.y == node2.formation.m_vFormationIndex.y)
        {

            return Comparer<float>.Default.Compare(node1.formation.m_vFormationIndex.x, node2.formation.m_vFormationIndex.x);
        }
        return Comparer<float>.Default.Compare(node1.formation.m_vFormationIndex.y, node2.formation.m_vFormationIndex.y);
    }

    public void StartBattle()
    {
        for (int i = 0; i < m_listFomationNode.Count; ++i)
        {
            CFormation formation = m_listFomationNode[i].formation;
            formation.StartBattle();
        }
    }

    /// <summary>
    /// Returns the first formation whose hero's m_nID matches, or null when none does.
    /// </summary>
    public CFormation GetFormation(int heroID)
    {
        CFormation fmt = null;
        for (int i = 0; i < m_listFomationNode.Count; ++i)
        {
            if (m_listFomationNode[i].formation.GetHero().m_nID == heroID)
            {
                fmt = m_listFomationNode[i].formation;
                break;
            }
        }
        return fmt;
    }

    public CFormation GetFormation(CRole hero)
    {
        CFormation fmt = null;
        for (int i = 0; i < m_listFomationNode.Count; ++i)
        {
            if (m_listFomationNode[i].formation.GetHero() == hero)
            {
                fmt = m_listFomationNode[i].formation;
                break;
            }
        }
        return fmt;
    }

    /// <summary>
    /// Null when fmt is not held by this group.
    /// </summary>
    public ST_FormationNode GetFmtNode(CFormation fmt)
    {
        for (int i = 0; i < m_listFomationNode.Count; ++i)
        {
            if (m_listFomationNode[i].formation == fmt)
            {
                return m_listFomationNode[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Collects the indices of formations that pass the side filter, then picks one uniformly.
    /// Integer Random.Range excludes its upper bound, so nIndex stays inside the list. Returns null
    /// when nothing passes.
    /// </summary>
    public CFormation GetRandomtFormation(CFormation fmt, bool getHomeSide)
    {
        CFormation fmtTarget = null;
        Vector3 vLen = Vector3.zero;

        List<int> listFmtIndex = new List<int>();
        for (int i = 0; i < m_listFomationNode.Count; ++i)
        {
            fmtTarget = m_listFomationNode[i].formation;
            if (!getHomeSide && !fmt.IsAtkable(fmtTarget)) continue;
            if (getHomeSide && !fmt.IsInSameSide(fmtTarget)) continue;

            listFmtIndex.Add(i);
        }

        if (listFmtIndex.Count > 0)
        {
            int nIndex = UnityEngine.Random.Range(0, listFmtIndex.Count);
            return m_listFomationNode[listFmtIndex[nIndex]].formation;
        }

        return null;
    }

    /// <summary>
    /// Matches both index components exactly against nRow and nLine as given; null when no
    /// formation sits there.
    /// </summary>
    public CFormation GetFormationByIndx(int nRow, int nLine)
    {
        foreach (var t in m_listFomationNode)
        {
            if (t.formation.m_vFormationIndex.x == nRow && t.formation.m_vFormationIndex.y == nLine) 
            {
                return t.formation;
            }
        }

        return null;
    }

    /// <summary>
    /// Call a candidate same-x when its m_vFormationIndex.x equals fmt's. The first candidate is
    /// taken. A same-x candidate replaces an off-x pick only if it has fewer attackers. An off-x
    /// candidate never replaces a same-x pick. Within one group, a candidate wins by having fewer
    /// attackers or, failing that, a shorter centroid distance.
    /// </summary>
    public CFormation GetNearestAndAtkCountIndexFormation(CFormation fmt, bool getHomeSide = false)
    {
        CFormation fmtMinE = null;

        List<CFormation> allFormation = GetAllFormationByIndexType(fmt, getHomeSide);
        foreach (var t in allFormation)
        {
            if (!getHomeSide && !fmt.IsAtkable(t)) continue;
            if (getHomeSide && !fmt.IsInSameSide(t)) continue;
            if (fmtMinE == null)
            {
                fmtMinE = t;
            }
            else if ((t.m_vFormationIndex.x == fmt.m_vFormationIndex.x))
            {
                if (fmtMinE.m_vFormationIndex.x != fmt.m_vFormationIndex.x)
                {
                    if (t.GetAttackerCount() < fmtMinE.GetAttackerCount()) 
                    {
                        fmtMinE = t;
                    }
                }
                else if (t.GetAttackerCount() < fmtMinE.GetAttackerCount())
                {
                    fmtMinE = t;
                }
                else
                {
                    float fMinDis = (fmtMinE.CalcCentroidPos(true) - fmt.CalcCentroidPos(true)).magnitude;
                    float fNewDis = (t.CalcCentroidPos(true) - fmt.CalcCentroidPos(true)).magnitude;
                    if (fNewDis < fMinDis)
                    {
                        fmtMinE = t;
                    }
                }
            }
            else if (fmtMinE.m_vFormationIndex.x != fmt.m_vFormationIndex.x)
            {
                if (t.GetAttackerCount() < fmtMinE.GetAttackerCount())
                {
                    fmtMinE = t;
                }
                else
                {
                    float fMinDis = (fmtMinE.CalcCentroidPos(true) - fmt.CalcCentroidPos(true)).magnitude;
                    float fNewDis = (t.CalcCentroidPos(true) - fmt.CalcCentroidPos(true)).magnitude;
                    if (fNewDis < fMinDis)
                    {
                        fmtMinE = t;
                    }
                }
            }
        }



        return fmtMinE;
    }

    /// <summary>
    /// Works like the attacker-count version but ignores attacker counts. A same-x candidate always
    /// replaces an off-x pick, and an off-x one never replaces a same-x pick. Within one group the
    /// nearer centroid wins, and the earlier node is kept on equal distance.
    /// </summary>
    public CFormation GetNearestIndexFormation(CFormation fmt, bool getHomeSide = false)
    {
        CFormation fmtMinE = null;

        List<CFormation> allFormation = GetAllFormationByIndexType(fmt, getHomeSide);
        foreach (var t in allFormation)
        {
            if (!getHomeSide && !fmt.IsAtkable(t)) continue;
            if (getHomeSide && !fmt.IsInSameSide(t)) continue;

            if (fmtMinE == null)
            {
                fmtMinE = t;
            }
            else if ((t.m_vFormationIndex.x == fmt.m_vFormationIndex.x))
            {
                if (fmtMinE.m_vFormationIndex.x != fmt.m_vFormationIndex.x)
                {
                    fmtMinE = t;
                }
                else
                {
                    float fMinDis = (fmtMinE.CalcCentroidPos(true) - fmt.CalcCentroidPos(true)).magnitude;
                    float fNewDis = (t.CalcCentroidPos(true) - fmt.CalcCentroidPos(true)).magnitude;
                    if (fNewDis < fMinDis)
                    {
                        fmtMinE = t;
                    }
                }
            }
            else if (fmtMinE.m_vFormationIndex.x != fmt.m_vFormationIndex.x)
            {
                float fMinDis = (fmtMinE.CalcCentroidPos(true) - fmt.CalcCentroidPos(true)).magnitude;
                float fNewDis = (t.CalcCentroidPos(true) - fmt.CalcCentroidPos(true)).magnitude;
                if (fNewDis < fMinDis)
                {
                    fmtMinE = t;
                }
            }
        }



        return fmtMinE;
    }

    /// <summary>
    /// Returns the side-filtered formations with fmt's m_emIndexType. If there are none, it tries
    /// the other two types in a fixed order and stops at the first that yields any; for DOWN that
    /// is MIDDLE, then UP. The result is a new list each call and can be empty.
    /// </summary>
    public List<CFormation> GetAllFormationByIndexType(CFormation fmt, bool getHomeSide = false)
    {
        CFormation.EM_INDEXTYPE emType = fmt.m_emIndexType;

        List<CFormation> searchFmt = new List<CFormation>();
        foreach (var nodeFmt in m_listFomationNode)
        {
            if (!getHomeSide && !fmt.IsAtkable(nodeFmt.formation)) continue;
            if (getHomeSide && !fmt.IsInSameSide(nodeFmt.formation)) continue;


            if (nodeFmt.formation.m_emIndexType == emType)
            {
                searchFmt.Add(nodeFmt.formation);
            }
        }

        if (searchFmt.Count <= 0)
        {
            CFormation.EM_INDEXTYPE[] types = new CFormation.EM_INDEXTYPE[2];

            if (emType == CFormation.EM_INDEXTYPE.EM_INDEXTYPE_UP)
            {
                types[0] = CFormation.EM_INDEXTYPE.EM_INDEXTYPE_MIDDLE;
                types[1] = CFormation.EM_INDEXTYPE.EM_INDEXTYPE_DOWN;
            }
            else if (emType == CFormation.EM_INDEXTYPE.EM_INDEXTYPE_MIDDLE)
            {
                types[0] = CFormation.EM_INDEXTYPE.EM_INDEXTYPE_UP;
                types[1] = CFormation.EM_INDEXTYPE.EM_INDEXTYPE_DOWN;
            }
            else if (emType == CFormation.EM_INDEXTYPE.EM_INDEXTYPE_DOWN)
            {
                types[0] = CFormation.EM_INDEXTYPE.EM_INDEXTYPE_MIDDLE;
                types[1] = CFormation.EM_INDEXTYPE.EM_INDEXTYPE_UP;
            }

            foreach (var t in types)
            {
                if (searchFmt.Count <= 0)
                {
                    foreach (var nodeFmt in m_listFomationNode)
                    {
                        if (!getHomeSide && !fmt.IsAtkable(nodeFmt.formation)) continue;
                        if (getHomeSide && !fmt.IsInSameSide(nodeFmt.formation)) continue;


                        if (nodeFmt.formation.m_emIndexType == t)
                        {
                            searchFmt.Add(nodeFmt.formation);
                        }
                    }
                }
                else 
                {
                    break;
                }
            }


        }


        return searchFmt;
    }

    /// <summary>
    /// Keeps the formation, among those passing the side filter, whose centroid is closest to
    /// orgPos. A zero vLen stands for no pick yet, and null is returned when none pass.
    /// </summary>
    public CFormation GetNearestFormation(CFormation fmt, Vector3 orgPos, bool getHomeSide)
    {
        CFormation fmtMinE = null;
        Vector3 vLen = Vector3.zero;

        Vector3 tagPos = Vector3.zero;
        Vector3 tmpLen = Vector3.zero;
        for (int i = 0; i < m_listFomationNode.Count; ++i)
        {
            if ((!getHomeSide && !fmt.IsAtkable(m_listFomationNode[i].formation)) || (getHomeSide && !fmt.IsInSameSide(m_listFomationNode[i].formation)))
            {
                continue;
            }

            tagPos = m_listFomationNode[i].formation.CalcCentroidPos(true);
            tmpLen = tagPos - orgPos;
            if (vLen == Vector3.zero)
            {
                vLen = tmpLen;
                fmtMinE = m_listFomationNode[i].formation;
            }
            else if (tmpLen.magnitude < vLen.magnitude)
            {
                vLen = tmpLen;
                fmtMinE = m_listFomationNode[i].formation;
            }
        }

        return fmtMinE;
    }

    /// <summary>
    /// True as soon as any formation is not fallen; false when all have fallen or the list is
    /// empty.
    /// </summary>
    public bool IsExistsFightingFormation()
    {
        for (int i = 0; i < m_listFomationNode.Count; ++i)
        {
            if (!m_listFomationNode[i].formation.IsFallen())
            {
                return true;
            }
        }
        return false;
    }

    public void Run()
    {
        for (int i = 0; i < m_listFomationNode.Count; ++i)
        {
            var node = m_listFomationNode[i];
            node.Run();

        }
    }

    /// <summary>
    /// Summed by Init from each hero's HP at creation; this class only writes it there.
    /// </summary>
    public float AllHp { get; set; }

    /// <summary>
    /// Returns the internal list itself, so callers see later changes, and any change they make
    /// alters this group's order and contents.
    /// </summary>
    public List<ST_FormationNode> GetAllFormation() 
    {
        return m_listFomationNode;
    }
}
