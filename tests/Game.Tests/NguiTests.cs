/*
 * Drives UI code frame by frame through EngineHost, covering a page view turned by a simulated
 * drag, a message layout read from its XML, a one-shot sprite animation and a server list filling
 * its grid. The UI tests build their GameObjects by hand and set the component fields the code
 * reads. They run frames until the behaviour settles, then destroy what they made and run one more
 * frame.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class NguiTests
{
    // UIPage (uipage.cs) turns a page when a drag on one of its items, passed through UIDragScrollView to the
    // scroll view, ends leftward: a SpringPanel carries the panel one page over and its onFinished rotates the holders.
    [Fact]
    public void LeftDragTurnsToNextPage()
    {
        // The panel clips a 200 by 100 region, and the scroll view moves the panel through it.
        GameObject goPanel = new GameObject("PagePanel");
        goPanel.AddComponent<UIPanel>().baseClipRegion = new Vector4(0f, 0f, 200f, 100f);
        goPanel.AddComponent<UIScrollView>();
        GameObject goPage = new GameObject("Page");
        goPage.transform.parent = goPanel.transform;
        UIPage page = goPage.AddComponent<UIPage>();
        page.MaxRow = 2;
        page.MaxLine = 1;
        page.SlotWidth = 100f;
        page.SlotHeight = 100f;
        // One frame lets the new components start before the page is set up.
        EngineHost.RunFrame();

        List<string> listRefresh = new List<string>();
        int nTurns = 0;
        // The count of five items drives the paging. Each refresh is logged as holder:page so the
        // turn can be compared as text.
        page.m_dlgGetPageItemCount = delegate(object data) { return 5; };
        page.m_dlgRefreshPageSlotContent = delegate(int nSlot, int nPageNum) { listRefresh.Add(nSlot + ":" + nPageNum); };
        page.m_dlgDragMove = delegate() { nTurns++; };
        page.InitPage(null);
        for (int i = 0; i < 5; i++)
        {
            GameObject goItem = new GameObject("Item" + i);
            UIDragScrollView.Get(goItem);
            page.AddSlot(i, goItem);
        }
        // The press lands on the first item of holder 1, and that item's UIDragScrollView forwards
        // it to the panel's scroll view.
        GameObject goTouched = page.GetPageSlotByIdx(1).m_listSlots[0].objSlot;

        // The scroll view reads the pointer from UICamera.currentTouch, so the position is set
        // before each notification. A press at x 300 followed by a move to 240 is a 60-pixel
        // leftward drag, and the panel follows it to -60.
        UICamera.currentTouch = new UICamera.MouseOrTouch();
        UICamera.currentTouch.pos = new Vector2(300f, 50f);
        UICamera.Notify(goTouched, "OnPress", true);
        UICamera.currentTouch.pos = new Vector2(240f, 50f);
        UICamera.Notify(goTouched, "OnDrag", new Vector2(-60f, 0f));
        Assert.Equal(-60f, goPanel.transform.localPosition.x);
        UICamera.Notify(goTouched, "OnPress", false);
        // The spring runs over several frames. The loop stops at the first turn and gives up after
        // 60 frames, so a missing turn fails the assert instead of hanging.
        for (int i = 0; i < 60 && nTurns == 0; i++)
        {
            EngineHost.RunFrame();
        }
        // Clearing the touch keeps it from reaching later tests.
        UICamera.currentTouch = null;

        Assert.Equal(1, nTurns);
        Assert.Equal(UIPage.EM_PagePos.Default, page.GetCurPageNumPos());
        Assert.Equal(new string[] { "2:3" }, listRefresh.ToArray());
        Assert.Equal(0f, goPanel.transform.localPosition.x);
        Object.Destroy(goPanel);
        // Object.Destroy takes effect at the end of a frame, so a frame is run after it.
        EngineHost.RunFrame();
    }

    // CTMsgDefMgr lays a message out from its layout XML (config/MsgDef/MsgLoginRet.xml) read through XMLParser:
    // parameters back to back in document order, "arry" multiplies a size, an absent "arry" counts once.
    [Fact]
    public void MessageLayoutComesFromItsXml()
    {
        CTMsgDef def = CTMsgDefMgr.Instance.GetDef("MsgLoginRet");

        Assert.Equal(11, def.m_vMPInfo.Count);
        Assert.Equal("nResult", def.GetParamInfo(0).strName);
        CTMsgParamInfo ips = def.GetParamInfo("nIPs");
        // nIPs starts at byte 208 and nPort at 224, so its 4 entries take 16 bytes, 4 bytes each.
        // nPort has no arry and counts once, and the 236-byte size leaves 12 bytes from nPort's
        // offset to the end.
        Assert.Equal(208, ips.nByteOff);
        Assert.Equal(4, ips.nArrySize);
        Assert.Equal(224, def.GetParamInfo("nPort").nByteOff);
        Assert.Equal(1, def.GetParamInfo("nPort").nArrySize);
        Assert.Equal(236, def.nSize);
    }

    // UIUnlockAni hands its data on and removes itself once its sprite animation, which does not loop, has shown
    // the atlas frames named by its prefix.
    [Fact]
    public void UnlockEffectEndsWithItsAnimation()
    {
        GameObject goAtlas = new GameObject("Atlas");
        UIAtlas atlas = goAtlas.AddComponent<UIAtlas>();
        // The atlas lists frames out of order and mixes in a name without the prefix, so the shown
        // order checks that only unlock_ names play, in order.
        atlas.m_listSpriteName.AddRange(new string[] { "unlock_2", "other_1", "unlock_1", "unlock_3" });
        GameObject goAni = new GameObject("UnlockAni");
        UISprite sprite = goAni.AddComponent<UISprite>();
        sprite.atlas = atlas;
        UISpriteAnimation ani = goAni.AddComponent<UISpriteAnimation>();
        ani.namePrefix = "unlock_";
        ani.loop = false;
        ani.framesPerSecond = 30;
        // The effect watches this animation; 7 is the data onComplate must receive, once.
        UIUnlockAni unlock = goAni.AddComponent<UIUnlockAni>();
        unlock.m_uiAnimation = ani;
        unlock.data = 7;
        List<object> listDone = new List<object>();
        unlock.onComplate = delegate(object data) { listDone.Add(data); };

        List<string> listShown = new List<string>();
        // Unity's == reports a destroyed object as null, so the loop stops once the effect has
        // removed its object. Each new sprite name is recorded once.
        for (int i = 0; i < 10 && goAni != null; i++)
        {
            EngineHost.RunFrame();
            if (goAni != null && listShown.IndexOf(sprite.spriteName) < 0)
            {
                listShown.Add(sprite.spriteName);
            }
        }

        Assert.Equal(new string[] { "unlock_1", "unlock_2", "unlock_3" }, listShown.ToArray());
        Assert.Equal(new object[] { 7 }, listDone.ToArray());
        Assert.True(goAni == null);
        Object.Destroy(goAtlas);
        EngineHost.RunFrame();
    }

    // CUIServerList fills its grid with one item per known server, keyed by the name's hash; the grid keeps them in
    // that order and lays them out one per row.
    [Fact]
    public void ServerListFillsItsGrid()
    {
        // Resets the server list singleton so the window sees only the two servers added here, and
        // the reset is repeated at the end for later tests.
        CServerList.Destroy();
        CServerList.Instance.AddServerAddr("East", "127.0.0.1", 7001);
        CServerList.Instance.AddServerAddr("West", "127.0.0.1", 7002);
        GameObject goWin = new GameObject("UIServerList");
        CUIServerList win = goWin.AddComponent<CUIServerList>();
        GameObject goItem = new GameObject("Item");
        goItem.transform.parent = goWin.transform;
        CUIServerListItem item = goItem.AddComponent<CUIServerListItem>();
        item.m_btnFunction = goItem.AddComponent<UIImageButton>();
        GameObject goName = new GameObject("Name");
        goName.transform.parent = goItem.transform;
        item.m_lbName = goName.AddComponent<UILabel>();
        // The item is a template under the window. The grid gets copies keyed by name, and the
        // template itself ends inactive.
        win.m_objItem = goItem;
        GameObject goGrid = new GameObject("Grid");
        goGrid.transform.parent = goWin.transform;
        win.m_grid = goGrid.AddComponent<UIGrid>();
        win.m_grid.cellHeight = 40f;
        win.m_grid.maxPerLine = 1;
        // The close button is not parented to the window, so it is destroyed on its own
        // afterwards.
        win.m_btnClose = new GameObject("Close").AddComponent<UIButton>();
        EngineHost.RunFrame();

        UIGrid grid = win.m_grid;
        Assert.Equal(2, grid.GetEleCount());
        // Grid ids are the names' hashes. West, added second, sits at index 1, one cellHeight
        // down: y = -1 × 40 = -40.
        Assert.Equal(1, grid.GetIdxByID("West".GetHashCode()));
        GameObject goWest = grid.GetEle("West".GetHashCode()).objEle;
        Assert.Equal("West", goWest.GetComponent<CUIServerListItem>().m_lbName.text);
        Assert.Equal(-40f, goWest.transform.localPosition.y);
        Assert.Equal("East", grid.GetEleByIdx(0).objEle.GetComponentInChildren<UILabel>().text);
        Assert.False(goItem.activeSelf);
        Object.Destroy(goWin);
        Object.Destroy(win.m_btnClose.gameObject);
        CServerList.Destroy();
        EngineHost.RunFrame();
    }
}
