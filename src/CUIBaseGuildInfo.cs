/*
 * Shows the player's guild panel: ID, level, experience text and bar, name, member count against
 * the cap, notice and icon. Update re-reads the guild from CGuildMgr at most once per invTime
 * seconds. Start wires the edit button, then hides it and disables the notice input before forcing
 * a first refresh. OnEditHome sends a MsgAmendGuild message built from the cached guild and the
 * notice text.
 */
using UnityEngine;

public class CUIBaseGuildInfo : MonoBehaviour {

	private string [] IconList = 
	{
		"SGPIC-shapan07",
		"SGPIC-shapan08",
		"SGPIC-shapan09",
		"SGPIC-shapan10",
		"SGPIC-shapan11",
		"SGPIC-shapan12",
		"SGPIC-shapan13",
	};
	
	public UILabel txt_GuildLv;
	public UILabel txt_GuildName;
	
	public UILabel txt_Exp;
	public UIProgressBar bar_Exp;
	
	public UILabel txt_GuildID;
	public UILabel txt_GuildNum;
	
	public UIInput input_Notice;
    public UISprite img_GuildIcon;	
	
	public UIImageButton btn_GuildNoticeEdit;
	
	private int icon = 0;
	private CGuild guild;
	private float startTime;
	private float invTime = 1.0f;
	void Start() {
		
		UIEventListener.Get(btn_GuildNoticeEdit.gameObject).onClick = OnEditHome;
		NGUITools.SetActiveSelf(btn_GuildNoticeEdit.gameObject,false);
		input_Notice.enabled = false;
		// With -1, Time.time - startTime is at least 1, so the direct Update call fills the panel
		// at once.
		startTime = -1;
		Update();
	}

    void Update()
    {		
		if (Time.time - startTime < invTime)
		{
			return;
		}
		startTime = Time.time;
		guild = CGuildMgr.Instance.GetGuild(CPlayer.Instance.m_info.nGuildID);
		CTBLInfo.CGuildUpInfo info = CTBLInfo.Inst.getGuildUpInfo(guild.Lev);
		
		txt_GuildID.text = "ID:" + guild.ID;
		txt_GuildLv.text = "LV " + guild.Lev;
		txt_Exp.text = guild.Exp + "/" + info.nExp;
		// Example: Exp 50 against an info.nExp of 200 fills the bar to 0.25.
		bar_Exp.value = (float)(guild.Exp) / (float)(info.nExp);
		// The notice is overwritten from guild data on every refresh.
		input_Notice.value = guild.Notice;
		txt_GuildName.text = string.Format(CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_AllianceName),guild.Name);
		txt_GuildNum.text = string.Format(CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_AllianceNumber),guild.GetRealMemberCount(),info.nNum);
		
		// An icon index outside IconList falls back to entry 0.
		if (guild.nIcon< 0 || guild.nIcon >= IconList.Length)
		{
			icon = 0;
		}
		else
		{
			icon = guild.nIcon;
		}
		
		img_GuildIcon.spriteName = IconList[icon];
	}
	
	private void OnEditHome(GameObject go)
	{
		CTMsg msg =  new CTMsg("MsgAmendGuild");
		msg.SetInt("Verify",guild.Verify?1:0);
		string t = null;
		// A null recruit text or null notice is sent as an empty string.
		if (guild.RecruitInfo == null)
		{
			t = string.Empty;
		}
		else {
			t = guild.RecruitInfo;
		}
		msg.SetString("ApplyInfo",t);
		
		string noticet = null;
		if (input_Notice.value == null)
		{
			noticet = string.Empty;
		}
		else {
			noticet = input_Notice.value;
		}
		
		msg.SetString("Notice",noticet);
		
		msg.SetInt("Icon",guild.nIcon);
		CTMsgProc.Instance.SendTMsg(msg);
	}
}
