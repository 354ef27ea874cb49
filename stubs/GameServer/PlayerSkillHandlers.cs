// The lord's skills in the game server stand-in (see GameServer.cs): a skill of the PlayerSkill table is the lord's
// at level 1 once the lord's level reaches its unlock level; one skill a quality is in use (toggled), and a level
// up costs the current level's material and coins and needs the next level's unlock level. Each change is sent as
// the whole list (MsgPlayerSkillListRes, what CPlayerSkillManager reads), since the toggle's reply carries nothing.
using System;
using System.Collections.Generic;

public static class PlayerSkillHandlers
{
    static ServerPlayerSkill Find(ServerCharacter c, int nSkillID)
    {
        foreach (ServerPlayerSkill skill in c.m_listPlayerSkill)
        {
            if (skill.m_nSkillID == nSkillID)
            {
                return skill;
            }
        }
        return null;
    }

    // the lord's skill, given at level 1 once unlocked; null while locked
    static ServerPlayerSkill Own(ServerCharacter c, int nSkillID)
    {
        ServerPlayerSkill skill = Find(c, nSkillID);
        CTBLInfo.ST_PlayerSkill info = CTBLInfo.Inst.GetPlayerSkill(nSkillID, 1);
        if (skill == null && info != null && c.m_nLev >= info.nUnlockLevel)
        {
            skill = new ServerPlayerSkill();
            skill.m_nSkillID = nSkillID;
            skill.m_nLev = 1;
            c.m_listPlayerSkill.Add(skill);
        }
        return skill;
    }

    public static void SendList(ServerSession s)
    {
        CTMsg msg = new CTMsg("MsgPlayerSkillListRes");
        msg.SetInt("size", s.Char.m_listPlayerSkill.Count);
        for (int i = 0; i < s.Char.m_listPlayerSkill.Count; i++)
        {
            ServerPlayerSkill skill = s.Char.m_listPlayerSkill[i];
            msg.SetInt("skillIDs[" + i + "]", skill.m_nSkillID);
            msg.SetInt("levels[" + i + "]", skill.m_nLev);
            msg.SetInt("isActive[" + i + "]", skill.m_bActive ? 1 : 0);
        }
        s.Send(msg);
    }

    // The skill into use for its quality (the one of that quality in use before goes out of use).
    [MsgHandler("MsgPlayerSkillToggleReq")]
    static void OnToggle(ServerSession s, CTMsg msg)
    {
        ServerCharacter c = s.Char;
        ServerPlayerSkill skill = Own(c, msg.GetInt("nNowSkillID"));
        if (skill != null)
        {
            int nQuality = CTBLInfo.Inst.GetPlayerSkill(skill.m_nSkillID, 1).nQuality;
            foreach (ServerPlayerSkill other in c.m_listPlayerSkill)
            {
                if (CTBLInfo.Inst.GetPlayerSkill(other.m_nSkillID, 1).nQuality == nQuality)
                {
                    other.m_bActive = other == skill;
                }
            }
            SendList(s);
        }
        s.Send(new CTMsg("MsgPlayerSkillToggleRes"));
    }

    [MsgHandler("MsgPlayerSkillLvUpReq")]
    static void OnLevelUp(ServerSession s, CTMsg msg)
    {
        ServerCharacter c = s.Char;
        ServerPlayerSkill skill = Own(c, msg.GetInt("nSkillID"));
        CTBLInfo.ST_PlayerSkill cur = skill == null ? null : CTBLInfo.Inst.GetPlayerSkill(skill.m_nSkillID, skill.m_nLev);
        CTBLInfo.ST_PlayerSkill next = skill == null ? null : CTBLInfo.Inst.GetPlayerSkill(skill.m_nSkillID, skill.m_nLev + 1);
        CTMsg ack = new CTMsg("MsgPlayerSkillLvUpRes");
        if (next == null || c.m_nLev < next.nUnlockLevel || c.CountItem(cur.nMaterialID) < cur.nMaterialNum || c.m_nMoney < cur.nCoinCost)
        {
            ack.SetInt("nResult", (int)EResult.ER_Failed);
            s.Send(ack);
            return;
        }
        c.m_nMoney -= cur.nCoinCost;
        List<int> listGone = c.TakeItem(cur.nMaterialID, cur.nMaterialNum);
        skill.m_nLev++;
        HomeHandlers.SendBaseInfo(s);
        SendList(s);
        ack.SetInt("nResult", (int)EResult.ER_Success);
        s.Send(ack);
        // after the answer: the skill window takes the cost off the bag's count until the bag changes
        HomeHandlers.SendBag(s, c.BagOf(cur.nMaterialID), listGone);
    }
}
