/*
 * Shows one guild raid at a time from the list kept by CGuildRaid and pages through it with two
 * arrow buttons or a horizontal swipe. The cached ID array, the current index and the shown raid
 * ID are shared by the refresh, change-callback and paging methods. They are rebuilt from
 * GetAllRaid when the raid count differs from lastRaidCount, keeping the same raid selected if it
 * is still present. Start subscribes UpdateRaid to raid changes and OnDestroy removes it, while
 * TempLock shows a lock overlay that Update hides after one second.
 */
using UnityEngine;

public class CUIGuildHunder :MonoBehaviour {

	public GameObject go_Close;

	public CUIGuildRaid raid;

	public GameObject go_Touch;
	public GameObject go_TouchLeft;
	public GameObject go_TouchRight;

	public GameObject go_Lock;

	private int lastRaidCount;
	private int lastRaidID = -1;
	/// <summary>
	/// -1 means no raid list has been built yet.
	/// </summary>
	private int lastIdex=-1;
	private int[] aryRaidID;

	private bool bPress = false;
	/// <summary>
	/// Screen x where the current press began, compared on release to detect a swipe.
	/// </summary>
	private float fThouchX = 0.0f;

	float startTime = 0.0f;

	private void Start()
	{
		UIEventListener.Get(go_Close).onClick = OnUIClose;
		
		UIEventListener.Get(go_Touch).onPress = RaidThouch;
		UIEventListener.Get(go_TouchLeft).onClick = OnTouchLeft;
		UIEventListener.Get(go_TouchRight).onClick = OnTouchRight;

		CGuildRaid.Instance.RegChangeDlg(UpdateRaid);
	}

	/// <summary>
	/// Unregisters the raid change callback; OnDestroy calls it.
	/// </summary>
	private void Destory()
	{
		CGuildRaid.Instance.UnRegChangeDlg(UpdateRaid);
	}

	private void OnDestroy()
	{
		Destory();
	}
	
	private void OnUIClose(GameObject go)
	{
		CSGMediaPlayer.Close ();
		CUIManager.Instance.SetUIVisiable(CClientPreload_UI.UIIdentity.UIIdentity_UIGuildHG, false);
	}

	private void UIManagerOpenRefresh()
	{
		if (CGuildRaid.Instance.GetRaidCount () == 0)
		{
			raid.gameObject.SetActive(false);
			
		}else{
			// First open: copy the list as it is and select its first entry.
			if(lastIdex<0)
			{
				aryRaidID = null;
				CRaid[] raids = CGuildRaid.Instance.GetAllRaid();
				aryRaidID = new int[raids.Length];
				for(int i=0;i<raids.Length;i++)
				{
					aryRaidID[i] = raids[i].ID;
				}
				lastRaidCount = aryRaidID.Length;
				if(raids!=null)
				{
					lastIdex = 0;
					lastRaidID = raids[lastIdex].ID;
				}
			}else if(lastRaidCount!=CGuildRaid.Instance.GetRaidCount())
			{
				aryRaidID = null;
				CRaid[] raids = CGuildRaid.Instance.GetAllRaid();
				aryRaidID = new int[raids.Length];
				lastIdex = 0;
				for(int i=0;i<raids.Length;i++)
				{
					aryRaidID[i] = raids[i].ID;
					if(aryRaidID[i] == lastRaidID)
					{
						lastIdex = i;
					}
				}
				lastRaidCount = raids.Length;
			}
		
			raid.SetRaid(aryRaidID[lastIdex]);
			raid.gameObject.SetActive(true);

		}

		// Arrows need two or more raids; UpdateArrow then hides the one at the end already
		// reached.
		go_TouchLeft.SetActive(CGuildRaid.Instance.GetRaidCount()>1);
		go_TouchRight.SetActive(CGuildRaid.Instance.GetRaidCount()>1);

		if (aryRaidID != null)
			UpdateArrow ();
	}

	private void UpdateRaid(int raidID)
	{

		if (aryRaidID == null || aryRaidID.Length == 0)
		{
			if(CGuildRaid.Instance.GetRaidCount() == 0)
			{
				return;
			}
			else
			{
				aryRaidID = null;
				CRaid[] raids = CGuildRaid.Instance.GetAllRaid();
				aryRaidID = new int[raids.Length];
				for(int i=0;i<raids.Length;i++)
				{
					aryRaidID[i] = raids[i].ID;
				}
				lastIdex = 0;
				lastRaidID = raids[lastIdex].ID;
			}
		}
		raid.gameObject.SetActive(true);
		// Only a change to the raid on screen redraws it.
		if(lastRaidID == raidID)
		{
			raid.SetRaid(aryRaidID[lastIdex]);
		}
		else if(lastRaidCount!=CGuildRaid.Instance.GetRaidCount())
		{
			aryRaidID = null;
			CRaid[] raids = CGuildRaid.Instance.GetAllRaid();
			aryRaidID = new int[raids.Length];
			lastIdex = 0;
			for(int i=0;i<raids.Length;i++)
			{
				aryRaidID[i] = raids[i].ID;
				if(aryRaidID[i] == lastRaidID)
				{
					lastIdex = i;
				}
			}
			lastRaidCount = aryRaidID.Length;
		}

		UpdateArrow ();
	}

	/// <summary>
	/// A release more than 10 pixels right of the press point acts as the right arrow, and more
	/// than 10 left acts as the left arrow; e.g. pressing at 300 and releasing at 315 calls
	/// OnTouchRight.
	/// </summary>
	private void RaidThouch(GameObject go,bool press)
	{

		if (aryRaidID == null || aryRaidID.Length == 0)
		{
			return;
		}

		if (press&&!bPress)
		{
			if(UICamera.currentTouch!=null)
			{
				fThouchX = UICamera.currentTouch.pos.x;
			}
			bPress = true;
		}

		if (!press&&bPress)
		{
			if(UICamera.currentTouch.pos.x - fThouchX > 10.0f)
			{
				OnTouchRight(null);
			}else if(fThouchX - UICamera.currentTouch.pos.x > 10.0f)
			{
				OnTouchLeft(null);
			}
			bPress = false;
		}
	}

	/// <summary>
	/// Steps forward (lastIdex + 1), clamped to the last entry; a null go means a swipe, which
	/// plays no click sound.
	/// </summary>
	private void OnTouchLeft(GameObject go)
	{
		if (go != null)
		{
			CSGMediaPlayer.Click();
		}
		
		
		lastIdex ++;
		if(lastIdex >= aryRaidID.Length)
		{
			lastIdex = aryRaidID.Length - 1;
			UpdateArrow();
			return;
		}

			
		if(lastRaidID != aryRaidID[lastIdex])
		{
			lastRaidID = aryRaidID[lastIdex];
			raid.SetRaid(aryRaidID[lastIdex]);
			UpdateArrow();
		}


		
	}
	
	/// <summary>
	/// Steps back toward index 0 and is clamped there.
	/// </summary>
	private void OnTouchRight(GameObject go)
	{
		if (go != null)
		{
			CSGMediaPlayer.Click();
		}
		
		lastIdex -= 1;
		if(lastIdex < 0)
		{
			lastIdex = 0;
			UpdateArrow();
			return;
		}

		if(lastRaidID != aryRaidID[lastIdex])
		{
			lastRaidID = aryRaidID[lastIdex];
			raid.SetRaid(aryRaidID[lastIdex]);
			UpdateArrow();
		}

	}
	
	
	/// <summary>
	/// The right arrow shows only if an earlier entry exists and the left only if a later one does;
	/// e.g. three raids at index 0 show only the left arrow.
	/// </summary>
	private void UpdateArrow()
	{
		if (lastIdex <= 0) {
			go_TouchRight.SetActive (false);
		} else if (aryRaidID.Length > 1) {
			go_TouchRight.SetActive (true);		
		}
		
		if (lastIdex >= aryRaidID.Length - 1) {
			go_TouchLeft.SetActive (false);
		} else if (aryRaidID.Length > 1) {
			go_TouchLeft.SetActive (true);		
		}
		
		
	}
	
	private void UIMangerClose()
	{
		TempUnlock ();
	}
	
	public void TempLock()
	{
		this.enabled = true;
		go_Lock.SetActive (true);
		startTime = Time.time;
	}
	
	public void TempUnlock()
	{
		this.enabled = false;
		go_Lock.SetActive(false);
		startTime = 0.0f;
	}



	/// <summary>
	/// Runs only while the component is enabled, which TempLock sets and TempUnlock clears.
	/// </summary>
	private void Update()
	{

		if (Time.time - startTime > 1.0f)
		{
			TempUnlock();
		}

	}



}
