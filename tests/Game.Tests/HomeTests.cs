using System;
using UnityEngine;
using Xunit;

// The home screen's jobs against the game server stand-in: each test signs a new account in, has the server make
// its character, reaches the home screen and works its windows by typed input.
static class HomeGame
{
    static int s_nAccount;

    // A new character at the home screen; its state on the server.
    public static ServerCharacter Login()
    {
        return ServerGame.Home("Home" + (++s_nAccount) + "x" + (DateTime.Now.Ticks % 10000));
    }

    // What the server does for the test (it holds the server's lock), then the frames that bring its syncs in.
    public static void OnServer(ServerCharacter c, Action<ServerSession> action)
    {
        lock (ServerGame.Server.m_lock)
        {
            action(ServerGame.Server.FindSession(c));
        }
        Wait(200);
    }

    // Frames over some real time, for the server's answers to come in.
    public static void Wait(int nMs)
    {
        System.Diagnostics.Stopwatch sw = System.Diagnostics.Stopwatch.StartNew();
        while (sw.ElapsedMilliseconds < nMs)
        {
            ServerGame.Frames(1);
            System.Threading.Thread.Sleep(5);
        }
    }

    // Typed commands, one a line; then what `show` prints.
    public static string Run(params string[] arryLine)
    {
        foreach (string strLine in arryLine)
        {
            ServerGame.Input(strLine);
            ServerGame.Frames(1);
        }
        return HostInput.Show();
    }

    public static string Label(string strPath)
    {
        return HostInput.Find(strPath).GetComponent<UILabel>().text;
    }
}

[Collection("Engine")]
public class HomeTests
{
    // The player bar, the stamina board while pressed, the attributes window, stamina that the server gives back,
    // and the level-up window when the server syncs a new level.
    [Fact]
    public void PlayerBarAttributesStaminaAndLevelUp()
    {
        ServerCharacter c = HomeGame.Login();
        string strShow = HostInput.Show();
        Assert.Contains("UIHome/PlayerInfo/Level: Lv1", strShow);
        Assert.Contains("UIHome/PlayerInfo/Money: 9999", strShow);
        Assert.Contains("UIHome/PlayerInfo/Gold: 123", strShow);
        Assert.Contains("UIHome/PlayerInfo/Stamina: 100/120", strShow);

        GameObject stamina = HostInput.Find("UIHome/PlayerInfo/Stamina");
        UICamera.Notify(stamina, "OnPress", true);
        ServerGame.Frames(2);
        Assert.Contains("UIStaminaInfo/Cur: 本点体力恢复： 00:0", HostInput.Show());
        UICamera.Notify(stamina, "OnPress", false);

        strShow = HomeGame.Run("click UIHome/PlayerInfo/Button_PayterInfo");
        Assert.Contains("UIPlayerAttrInfo/Exp: 0/30", strShow);
        Assert.Contains("UIPlayerAttrInfo/Money/Value: 9999", strShow);
        HomeGame.Run("click UIPlayerAttrInfo/Close");

        // the stamina cooldown runs out: a point comes back and the next one starts
        HomeGame.OnServer(c, delegate(ServerSession s) { c.m_mCoolDown[HomeHandlers.STAMINA_CD].m_end = DateTime.Now; });
        ServerGame.Shows("UIHome/PlayerInfo/Stamina: 101/120");
        Assert.True(CCoolDownMgr.Inst.Get(HomeHandlers.STAMINA_CD).GetLeftTime() > 300);

        HomeGame.OnServer(c, delegate(ServerSession s) { c.AddExp(40); HomeHandlers.SendBaseInfo(s); });
        strShow = ServerGame.Shows("UIRoleLevUp/Lev: Level 1 -> 2");
        Assert.Contains("UIRoleLevUp/Stamina: Stamina 101 -> 113", strShow);
        Assert.Contains("UIHome/PlayerInfo/Level: Lv2", strShow);
        HomeGame.Run("click UIRoleLevUp/Close", "click UIHome/PlayerInfo/Button_PayterInfo");
        ServerGame.Shows("UIPlayerAttrInfo/Exp: 10/60");
    }

    // A free money draw starts its cooldown; ten rice draws are refused for too little rice, then with the rice
    // the server gives they draw ten, take 900 and always bring Marshal Dorn (the ten draws' reward) to the barrack.
    [Fact]
    public void RecruitFreeAndTenDraws()
    {
        ServerCharacter c = HomeGame.Login();
        int nHeld = c.m_listGeneral.Count + c.m_nSoul;
        HomeGame.Run("click UIHome/Bookmarks/Bottom/Tavern", "click UIRecruitMain/MoneyOnce");
        ServerGame.Shows("UIRecruitMain/MoneyOnce/Time: 00:09:5");
        Assert.True(c.m_mCoolDown[11].m_bActive);
        Assert.Equal(1, c.m_mAttr[(int)EM_ATTR_DEFINE.recruitcount]);
        Assert.True(c.m_listGeneral.Count + c.m_nSoul > nHeld || c.CountItem(CTBLInfo.Inst.GetRecruit(1).nRewardID) + c.m_bagItem.FindEmpty() + c.m_bagMat.FindEmpty() + c.m_bagEquip.FindEmpty() > 0);

        HomeGame.Run("click UIRecruitMain/RiceTen");
        ServerGame.Shows("UIScreenText/Line3: Not enough gold.");
        HomeGame.OnServer(c, delegate(ServerSession s) { c.m_nGold = 1000; HomeHandlers.SendBaseInfo(s); });
        HomeGame.Run("click UIRecruitMain/RiceTen");
        // the free draw's hero window may still be open: wait for the server to take the gold and give the generals
        Assert.True(ServerGame.Until(delegate() { lock (ServerGame.Server.m_lock) { return c.m_nGold == 100 && c.FindGeneralByTBID(1) != null; } }));
        ServerGame.Shows("UIRecruitHero/Mask [button]");
        for (int i = 0; i < 10 && HostInput.Find("UIRecruitHero/Mask") != null; i++)
        {
            HomeGame.Run("click UIRecruitHero/Mask");
        }
        HomeGame.Run("click UIRecruitItem/Ok", "click UIRecruitMain/Return", "click UIHome/Bookmarks/Bottom/Barrack");
        string strShow = ServerGame.Shows("HeroItem0/Name: Marshal Dorn");
        Assert.Contains("UIHome/PlayerInfo/Gold: 100", strShow);
    }

    // A general's experience pills, equipment on and off, skill levels, troop change, step-up and discharge, each
    // changing what the server holds and shown on the general's windows.
    [Fact]
    public void GeneralPillsEquipSkillsTroopsAndDischarge()
    {
        ServerCharacter c = HomeGame.Login();
        ServerGeneral g = c.FindGeneralByTBID(2);
        HomeGame.OnServer(c, delegate(ServerSession s)
        {
            c.m_nLev = 20;
            c.m_nSoul = 100;
            g.m_nLev = 10;
            c.AddItem(s.m_server, 1001, 2);
            c.AddItem(s.m_server, 3001, 1);
            c.AddItem(s.m_server, 2001, 1);
            c.AddItem(s.m_server, 2003, 2);
            HomeHandlers.SendBaseInfo(s);
            HomeHandlers.SendBag(s, c.m_bagItem, null);
            HomeHandlers.SendBag(s, c.m_bagEquip, null);
            HomeHandlers.SendBag(s, c.m_bagMat, null);
            GeneralHandlers.SendGeneral(s, g);
        });
        HomeGame.Run("click UIRoleLevUp/Close", "click UIHome/Bookmarks/Bottom/Barrack", "frames 2",
            "click UIBarrack/List/Page/PageSlot1/HeroItem0", "click UIGeneralInfo/AddExp", "click UIGeneralAddExp/Pill0",
            "click UIGeneralAddExp/Pill0", "click UIGeneralAddExp/Close");
        ServerGame.Shows("UIGeneralInfo/Exp: 200/1000");
        Assert.Equal(0, c.CountItem(1001));
        // the army's fighting force went up: its popup rolls to the new value
        ServerGame.Shows("UIFightingForce/Value: ");

        // the sword's attack (20) on the general's
        int nAtk = int.Parse(HomeGame.Label("UIGeneralInfo/Attr/Atk"));
        HomeGame.Run("click UIGeneralInfo/Equip/Weapon/Back", "click UIGeneralEquipList/List/Grid/GeneralEquipListSlot/Equip");
        ServerGame.Shows("UIGeneralInfo/Attr/Atk: " + (nAtk + 20));
        Assert.Equal(3001, g.m_bagEquip.m_arrySlot[0].m_nTBID);
        HomeGame.Run("click UIGeneralInfo/Equip/Weapon/Back", "click UIGeneralEquipInfo/UnEquip");
        ServerGame.Shows("UIGeneralInfo/Attr/Atk: " + nAtk);
        Assert.Null(g.m_bagEquip.m_arrySlot[0]);

        // where the skill's material comes from
        HomeGame.Run("click UIGeneralInfo/Skills", "click UISkillInfo/Skill0/Material");
        ServerGame.Shows("UIItemSrc/Rounds/Grid/Round/Title: Chapter 1 1-1");
        HomeGame.Run("click UIItemSrc/Close", "click UISkillInfo/Skill0/LevUp", "click UISkillInfo/Close");
        ServerGame.Shows("UIGeneralInfo/Skills/Lev0: Lv 2");
        Assert.Equal(9999 - 200, c.m_nMoney);

        HomeGame.Run("click UIGeneralInfo/Troop", "click UISoldierInfo/Change", "click UISoldierChg/Troop0");
        ServerGame.Shows("UISoldierInfo/Name: Spearmen");
        Assert.Equal(301, g.m_nSoldier);
        HomeGame.Run("click UISoldierInfo/LevUp");
        ServerGame.Shows("UISoldierStepLevUp/Next/Name: Pikemen");
        HomeGame.Run("click UISoldierStepLevUp/Ok");
        ServerGame.Shows("UISoldierStepLevUp/Troop/Name: Pikemen");
        Assert.Equal(302, g.m_nSoldier);
        Assert.Equal(0, c.m_nSoul);
        HomeGame.Run("click UISoldierStepLevUp/Close", "click UISoldierInfo/Close");

        // a general under level 20 isn't discharged; at 20 the message box takes the rice and the server gives back
        HomeGame.Run("click UIGeneralInfo/Discharge");
        ServerGame.Shows("UIScreenText/Line3: Generals can be dismissed from level 20.");
        HomeGame.OnServer(c, delegate(ServerSession s) { g.m_nLev = 20; GeneralHandlers.SendGeneral(s, g); });
        HomeGame.Run("click UIGeneralInfo/Discharge", "click UIDischarge/Ok", "click UIMessageBox/Cost");
        ServerGame.Shows("UIGeneralInfo/Lev: 1");
        Assert.Equal(123 - 50, c.m_nGold);
        Assert.Equal(301, g.m_nSoldier);
        Assert.True(c.CountItem(1003) > 0 && c.CountItem(2003) > 0 && c.m_nSoul > 0);
    }

    // The bag's pages list what the server gave; a looked-at item loses its new mark, a money pouch used gives its
    // money, and two sales take the banner, then the scrolls, each only what was chosen, and pay their prices.
    [Fact]
    public void BagListsUsesAndSells()
    {
        ServerCharacter c = HomeGame.Login();
        HomeGame.OnServer(c, delegate(ServerSession s)
        {
            c.AddItem(s.m_server, 1005, 1);
            c.AddItem(s.m_server, 2001, 3);
            c.AddItem(s.m_server, 2003, 1);
            c.AddItem(s.m_server, 3001, 1);
            HomeHandlers.SendBag(s, c.m_bagItem, null);
            HomeHandlers.SendBag(s, c.m_bagEquip, null);
            HomeHandlers.SendBag(s, c.m_bagMat, null);
        });
        string strShow = HomeGame.Run("click UIHome/Bookmarks/Bottom/Bag", "click UIPlayerBag/PackList/Grid/PackSlot");
        Assert.Contains("UIPlayerBag/EquipInfo/Name: [ffffff]Iron Sword", strShow);
        ServerGame.Until(delegate() { return c.m_bagEquip.m_arrySlot[0].m_nNew == 0; }, 10);
        Assert.Equal(0, c.m_bagEquip.m_arrySlot[0].m_nNew);

        strShow = HomeGame.Run("click UIPlayerBag/Items", "click UIPlayerBag/PackList/Grid/PackSlot");
        Assert.Contains("Open it for 1000 money.", strShow);
        HomeGame.Run("click UIPlayerBag/ItemInfo/Use");
        strShow = ServerGame.Shows("UIPlayerBag/Money/Value: 10999");
        Assert.DoesNotContain("Money Pouch", strShow);
        Assert.Equal(0, c.CountItem(1005));

        // a chest opens only with its key, then gives what its Drop row holds
        HomeGame.OnServer(c, delegate(ServerSession s) { c.AddItem(s.m_server, 1006, 1); HomeHandlers.SendBag(s, c.m_bagItem, null); });
        Assert.True(ServerGame.Until(delegate() { return CPlayer.Instance.m_objItemBag.GetItemCountByTBID(1006) == 1; }, 10));
        HomeGame.Run("click UIPlayerBag/PackList/Grid/PackSlot", "click UIPlayerBag/ItemInfo/Use");
        ServerGame.Shows("UIScreenText/Line3: You do not have enough of the required item.");
        HomeGame.OnServer(c, delegate(ServerSession s) { c.AddItem(s.m_server, 1007, 1); HomeHandlers.SendBag(s, c.m_bagItem, null); });
        Assert.True(ServerGame.Until(delegate() { return CPlayer.Instance.m_objItemBag.GetItemCountByTBID(1007) == 1; }, 10));
        HomeGame.Run("click UIPlayerBag/PackList/Grid/PackSlot", "click UIPlayerBag/ItemInfo/Use");
        strShow = ServerGame.Shows("UIRewardList/Scroll/Grid/Item/Name: Money Pouch");
        Assert.DoesNotContain("Bronze Chest", strShow);
        Assert.Equal(1, c.CountItem(1005));
        HomeGame.Run("click UIRewardList/Close");

        // the banner goes alone, at 30, and the scrolls that stay are not chosen by its sync; then the chest's draw may
        // have added scrolls to the three: the slider sells about half of them, then all the others go, at 20 each
        HomeGame.Run("click UIPlayerBag/Materials", "click UIPlayerBag/Sell", "click UIPlayerBag/SellList/Grid/SellSlot");
        HomeGame.Run("click UIPlayerBag/SellInfo/DoSell");
        ServerGame.Shows("Sold for money: 30");
        Assert.Equal("0", HomeGame.Label("UIPlayerBag/SellInfo/Count"));
        int nHeld = c.CountItem(2001);
        HomeGame.Run("click UIPlayerBag/SellList/Grid/SellSlot", "slide UIPlayerBag/SellInfo/Slider 0.5");
        int nSold = int.Parse(HomeGame.Label("UIPlayerBag/SellInfo/Count"));
        Assert.True(nSold > 0 && nSold < nHeld);
        HomeGame.Run("click UIPlayerBag/SellInfo/DoSell");
        ServerGame.Shows("Sold for money: " + nSold * 20);
        Assert.True(ServerGame.Until(delegate() { lock (ServerGame.Server.m_lock) { return c.CountItem(2001) == nHeld - nSold; } }, 10));
        int nSale = (nHeld - nSold) * 20;
        HomeGame.Run("click UIPlayerBag/SellList/Grid/SellSlot", "click UIPlayerBag/SellInfo/DoSell");
        ServerGame.Shows("Sold for money: " + nSale);
        strShow = ServerGame.Shows("UIPlayerBag/Money/Value: " + (11029 + nHeld * 20));
        Assert.DoesNotContain("Skill Scroll", strShow);
        Assert.Equal(0, c.CountItem(2001));
        Assert.Equal(11029 + nHeld * 20, c.m_nMoney);
    }

    // One step raises the sword a level for its cost; the lord's level caps it with the code's message; ten steps
    // need VIP 2, then run until the cap and list each step.
    [Fact]
    public void EquipmentStrengthensOneAndTenSteps()
    {
        ServerCharacter c = HomeGame.Login();
        ServerGame.Server.m_dlgStrengthRoll = delegate() { return 99; };
        HomeGame.OnServer(c, delegate(ServerSession s) { c.AddItem(s.m_server, 3001, 1); HomeHandlers.SendBag(s, c.m_bagEquip, null); });
        HomeGame.Run("click UIHome/Bookmarks/Bottom/Bag", "click UIPlayerBag/PackList/Grid/PackSlot", "click UIPlayerBag/EquipInfo/Strength");
        Assert.Equal("100", HomeGame.Label("UIEquipStrength/Cost"));
        HomeGame.Run("click UIEquipStrength/One");
        ServerGame.Shows("UIEquipStrength/Name: [ffffff]Iron Sword +1");
        string strShow = ServerGame.Shows("UIHome/PlayerInfo/Money: 9899");
        Assert.Contains("UIEquipStrength/Pro0: 24", strShow);
        Assert.Equal(1, c.m_bagEquip.m_arrySlot[0].m_nEquipLev);
        HomeGame.Run("click UIEquipStrength/One");
        ServerGame.Shows("UIScreenText/Line3: This equipment is at its maximum level.");

        HomeGame.Run("click UIEquipStrength/Ten");
        ServerGame.Shows("UIMessageBox/Message: VIP2");
        HomeGame.OnServer(c, delegate(ServerSession s) { c.m_nVipLev = 2; c.m_nLev = 4; HomeHandlers.SendBaseInfo(s); });
        HomeGame.Run("click UIMessageBox/Close", "click UIRoleLevUp/Close", "click UIEquipStrength/Ten");
        strShow = ServerGame.Shows("Stopped after 3 upgrades: the maximum level is reached.");
        Assert.Contains("Money spent: 580", strShow);
        Assert.Equal(4, c.m_bagEquip.m_arrySlot[0].m_nEquipLev);
        Assert.Equal(9899 - 580, c.m_nMoney);
        ServerGame.Server.m_dlgStrengthRoll = null;
    }

    // The skill window puts the first unlocked skill of each quality in use; a level up past the lord's level is
    // refused with the code's message, then the row's button raises the skill for its material and coins; moving the
    // row uses the next skill.
    [Fact]
    public void LordSkillsToggleAndLevelUp()
    {
        ServerCharacter c = HomeGame.Login();
        HomeGame.Run("click UIHome/Bookmarks/Bottom/Skill");
        ServerGame.Until(delegate() { return CPlayerSkillManager.Instance.m_listSelfSkills.Count == 1; }, 10);
        Assert.Single(c.m_listPlayerSkill);
        Assert.True(c.m_listPlayerSkill[0].m_nSkillID == 1 && c.m_listPlayerSkill[0].m_bActive);

        HomeGame.Run("click UIPlayerSkill/Row1/Skill1", "click UIPlayerSkillTip/LevUp");
        ServerGame.Shows("UIScreenText/Line3: The next level needs player level 5.");
        HomeGame.OnServer(c, delegate(ServerSession s)
        {
            c.m_nLev = 5;
            c.AddItem(s.m_server, 2005, 1);
            HomeHandlers.SendBaseInfo(s);
            HomeHandlers.SendBag(s, c.m_bagMat, null);
        });
        HomeGame.Run("click UIRoleLevUp/Close", "click UIPlayerSkill/Row1/Skill1/LevUp");
        string strShow = ServerGame.Shows("UIPlayerSkillTip/Comment: Fire Arrows, level 2.");
        Assert.Contains("UIPlayerSkillTip/Money: 1000", strShow);
        Assert.Contains("UIPlayerSkill/Row1/Skill1/Des: Fire Arrows, level 2.", strShow);
        // the row takes the spent book off the bag's count, which the server syncs after its answer
        Assert.Contains("UIPlayerSkill/Row1/Skill1/Material: 0/2", strShow);
        Assert.Equal(2, c.m_listPlayerSkill[0].m_nLev);
        Assert.Equal(9999 - 500, c.m_nMoney);

        HomeGame.Run("click UIPlayerSkillTip/Close", "click UIPlayerSkill/Right1");
        ServerGame.Shows("UIPlayerSkill/Row1/Skill1/Name: Rally");
        ServerGame.Until(delegate() { return CPlayerSkillManager.Instance.IsSameWith1(2); }, 10);
        Assert.True(c.m_listPlayerSkill[1].m_bActive && !c.m_listPlayerSkill[0].m_bActive);
    }

    // Dragging a place onto another swaps their generals and closing saves the formation (the window closes when the
    // server says so) that the window shows when opened again; a general at rest can't join a full formation.
    [Fact]
    public void FormationDragSaveAndReopen()
    {
        ServerCharacter c = HomeGame.Login();
        int nFirst = c.m_arryFormation[0, 0];
        HomeGame.OnServer(c, delegate(ServerSession s) { GeneralHandlers.SendGeneral(s, c.AddGeneral(s.m_server, 7, 0)); });
        HomeGame.Run("click UIHome/Bookmarks/Bottom/Layout");
        Assert.Contains("UIMenuLayout/Rest/Grid/LayoutHero/Name: Mira Vale", ServerGame.Shows("UIMenuLayout/BattleNum: 6/6"));
        HomeGame.Run("drag UIMenuLayout/Rest/Grid/LayoutHero UIMenuLayout/Corps/Corp8");
        ServerGame.Shows("UIScreenText/Line3: No more generals can join this battle.");
        string strCombat = ServerGame.Label("UIMenuLayout/Combat");
        HomeGame.Run("drag UIMenuLayout/Corps/Corp0 UIMenuLayout/Rest/Grid/LayoutHero");
        Assert.NotEqual(strCombat, ServerGame.Label("UIMenuLayout/Combat"));
        HomeGame.Run("click UIMenuLayout/Reset");
        Assert.Equal(strCombat, ServerGame.Label("UIMenuLayout/Combat"));

        HomeGame.Run("drag UIMenuLayout/Corps/Corp0 UIMenuLayout/Corps/Corp7", "click UIMenuLayout/Close");
        ServerGame.Until(delegate() { return HostInput.Find("UIMenuLayout") == null; }, 10);
        Assert.Equal(nFirst, c.m_arryFormation[0, 7]);
        Assert.Equal(0, c.m_arryFormation[0, 0]);
        HomeGame.Run("click UIHome/Bookmarks/Bottom/Layout", "click UIMenuLayout/Corps/Corp7");
        ServerGame.Shows("UICorpsTip/Name: " + CTBLInfo.Inst.GetGeneralInfo(c.GetGeneral(nFirst).m_nTBID).strName);
    }
}
