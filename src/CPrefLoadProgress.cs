/*
 * Tracks resource-loading progress per scene or prefab ID, split into UI, character-model and
 * effect counts. A singleton holds a dictionary from ID to PackProgress and a static current ID.
 * SelAndClearPrefLoad must run first to create or reset an entry and make it current, since
 * AddTask and Done do nothing for IDs with no entry. AddTask raises a category's total, Done
 * raises its done count, and EndPrefLoadTask closes the current entry so later AddTask calls are
 * ignored while Done still counts. Progress turns the counts into a single 0–1 figure, or -1.
 */
using UnityEngine;
using System.Collections.Generic;
public class CPrefLoadProgress
{
	/// <summary>
	/// 加载类型：包括UI文件、3D模型、特效
	/// </summary>
	public enum LoadType
	{
		LoadType_UI,
		LoadType_Character,
		LoadType_Effect,
		UnKonw,
	};

	/// <summary>
	/// Pair of counters for one category; the done count is not checked against the total here, so
	/// it may exceed it.
	/// </summary>
	public class CProgress
	{
		public int m_nDoneCount;
		public int m_nAllCount;

		public CProgress()
		{
			m_nDoneCount = 0;
			m_nAllCount = 0;
		}
	};

	/// <summary>
	/// Progress record for one ID; the outer AddTask reads m_bPackEnd to stop adding totals once
	/// loading is declared finished.
	/// </summary>
	public class PackProgress
	{
		public bool m_bPackEnd = false;//是否加载完成

		private CProgress m_uiProgress;//UI加载进度
		private CProgress m_effectProgress;//特效加载进度
		private CProgress m_charProgress;//3D模型加载进度

		public PackProgress()
		{
			m_uiProgress = new CProgress();
			m_effectProgress = new CProgress();
			m_charProgress = new  CProgress();
			m_bPackEnd = false;
			// Clear resets the three counters to zero but leaves m_bPackEnd untouched, so a caller
			// that reuses an entry must reset that flag itself.
			Clear();
		}

		/// <summary>
		/// 加载进度清零
		/// </summary>
		public void Clear()
		{
			if (m_uiProgress != null)
			{
				m_uiProgress.m_nDoneCount = 0;
				m_uiProgress.m_nAllCount = 0;
			}

			if (m_effectProgress != null)
			{
				m_effectProgress.m_nDoneCount = 0;
				m_effectProgress.m_nAllCount = 0;
			}

			if(m_charProgress != null)
			{
				m_charProgress.m_nDoneCount = 0;
				m_charProgress.m_nAllCount = 0;
			}
		}
		
		/// <summary>
		/// 获取某种资源加载的进度
		/// </summary>
		/// <param name="type">资源类型</param>
		public float GetProgressByType(LoadType type)
		{
			// Ratio of done to total for one category. A total of zero, UnKonw or any other value
			// yields -1, which Progress reads as "no tasks in this category". Example: 3 done of 4
			// gives 0.75.
			switch (type)
			{
				case LoadType.LoadType_UI:
				{
					//UI不存在
					if (m_uiProgress.m_nAllCount == 0)
					{
						return -1.0f;
					}

					return ((float)m_uiProgress.m_nDoneCount / (float)m_uiProgress.m_nAllCount);
				}
				case LoadType.LoadType_Character:
				{
					//Character不存在
					if (m_charProgress.m_nAllCount == 0)
					{
						return -1.0f;
					}

					return ((float)m_charProgress.m_nDoneCount / (float)m_charProgress.m_nAllCount);
				}
				case LoadType.LoadType_Effect:
				{
					//Effect不存在
					if (m_effectProgress.m_nAllCount == 0)
					{
						return -1.0f;
					}

					return ((float)m_effectProgress.m_nDoneCount / (float)m_effectProgress.m_nAllCount);
				}
				case LoadType.UnKonw:
				default:
				{
					break;
				}
			}

			return -1.0f;
		}

		/// <summary>
		/// 增加进度计数(可加载资源总数增加）
		/// </summary>
		/// <param name="type">加载资源的类型</param>
		public void TaskByType(LoadType type)
		{
			// Only totals change here; UnKonw or an out-of-range type changes nothing.
			switch (type)
			{
				case LoadType.LoadType_UI:
				{
					m_uiProgress.m_nAllCount++;
					break;
				}
				case LoadType.LoadType_Character:
				{
					m_charProgress.m_nAllCount++;
					break;
				}
				case LoadType.LoadType_Effect:
				{
					m_effectProgress.m_nAllCount++;
					break;
				}
				case LoadType.UnKonw:
				{
					break;
				}
			}
		}

		/// <summary>
		/// 更新进度计数
		/// </summary>
		/// <param name="type">加载资源的类型</param>
		public void DoneByType(LoadType type)
		{
			switch (type)
			{
				case LoadType.LoadType_UI:
				{
					m_uiProgress.m_nDoneCount++;
					break;
				}
				case LoadType.LoadType_Character:
				{
					m_charProgress.m_nDoneCount++;
					break;
				}
				case LoadType.LoadType_Effect:
				{
					m_effectProgress.m_nDoneCount++;
					break;
				}
				case LoadType.UnKonw:
				{
					break;
				}
			}
		}
	};

	//////////////////////////////////////信息///////////////////////////////////////////////////
	private static int m_nPrefID = 0;//预制件ID（当前要加载的场景ID）

	//广播进度信息
	private Dictionary<int, PackProgress> m_mapPrefLoadProgress = new Dictionary<int, PackProgress>();
	
	//核心数据
	//添加进度信息(预制ID, PackProgress)
	public bool SelAndClearPrefLoad(int nSceneID)
	{
		// Returns true when a new entry was created, and false when an existing one was reset to
		// zero counts and reopened. Either way the ID becomes the current one used by
		// AddTask(type), Done(type) and EndPrefLoadTask.
		bool bRetInfo = true;
		if (m_mapPrefLoadProgress.ContainsKey(nSceneID))
		{
			m_mapPrefLoadProgress[nSceneID].m_bPackEnd = false;
			m_mapPrefLoadProgress[nSceneID].Clear();
			bRetInfo = false;
		}
		else 
		{
			m_mapPrefLoadProgress.Add(nSceneID, new PackProgress());
		}
		m_nPrefID = nSceneID;

		return bRetInfo;
	}
	
	/// <summary>
	/// 获取当前要加载场景的ID
	/// </summary>
	public int PrefID
	{
		get
		{
			return m_nPrefID;
		}
	}

	/// <summary>
	/// 获取当前预制体加载的进度
	/// </summary>
	public float Progress(int nPrefId)
	{
		// Both an unknown ID and an entry whose three categories all have no tasks give -1.
		if (!m_mapPrefLoadProgress.ContainsKey(nPrefId))
		{
			return -1;
		}

		float uiProgress		= m_mapPrefLoadProgress[nPrefId].GetProgressByType(LoadType.LoadType_UI);
		float characterProgress = m_mapPrefLoadProgress[nPrefId].GetProgressByType(LoadType.LoadType_Character);
		float effectProgress	= m_mapPrefLoadProgress[nPrefId].GetProgressByType(LoadType.LoadType_Effect);

		if (uiProgress < 0 && characterProgress < 0 && effectProgress < 0)
		{
			return -1;
		}
		
		// Clamping caps a ratio at 1 when done exceeds total; -1 stays -1.
		uiProgress          = Mathf.Clamp(uiProgress, -1, 1);
		characterProgress   = Mathf.Clamp(characterProgress, -1, 1);
		effectProgress      = Mathf.Clamp(effectProgress, -1, 1);

		// Abs turns a -1 category into 1, so a category with no tasks counts as fully loaded.
		// Example: UI 2/4 = 0.5, characters with no tasks = -1 → 1, and effects 3/3 = 1 give (0.5
		// + 1 + 1) / 3 ≈ 0.83.
		return (Mathf.Clamp(Mathf.Abs(uiProgress) +  Mathf.Abs(characterProgress) +  Mathf.Abs(effectProgress), 0, 3) / 3.0f);
	}

	/// <summary>
	/// 增加进度计数(可加载资源总数增加）
	/// </summary>
	/// <param name="type">加载资源的类型</param>
	public void AddTask(LoadType type)
	{
		AddTask(m_nPrefID, type);
	}

	/// <summary>
	/// 增加进度计数(可加载资源总数增加）
	/// </summary>
	/// <param name="type">加载资源的类型</param>
	public void AddTask(int nPrefID, LoadType type)
	{
		//当前的加载场景ID没有进度（防止意外错误）
		if (!m_mapPrefLoadProgress.ContainsKey(nPrefID))
		{
			return ;
		}

		//如果此场景加载完成，跳出
		if (m_mapPrefLoadProgress[nPrefID].m_bPackEnd)
		{
			return ;
		}
		
		m_mapPrefLoadProgress[nPrefID].TaskByType(type);
		
	}

	/// <summary>
	/// 更新进度计数
	/// </summary>
	/// <param name="type">加载资源的类型</param>
	public void Done(LoadType type)
	{
		DoneByPackID(m_nPrefID, type);
	}

	/// <summary>
	/// 更新进度计数
	/// </summary>
	/// <param name="type">加载资源的类型</param>
	public void DoneByPackID(int nId, LoadType type)
	{
		// Done has no m_bPackEnd check, so completions after the end still count; any ratio above
		// 1 is clamped later in Progress.
		if (m_mapPrefLoadProgress.ContainsKey(nId))
		{
			m_mapPrefLoadProgress[nId].DoneByType(type);
		}
	}

	/// <summary>
	/// 结束预制件加载任务
	/// </summary>
	public void EndPrefLoadTask()
	{
		// Acts only on the current ID set by the last SelAndClearPrefLoad.
		if (m_mapPrefLoadProgress.ContainsKey(m_nPrefID))
		{
			m_mapPrefLoadProgress[m_nPrefID].m_bPackEnd = true;
		}
	}

	//////////////////////////////////////////////////////////////////////////
	// 单例
	private static CPrefLoadProgress m_Instance = null;

	public CPrefLoadProgress()
	{
	}

	public static CPrefLoadProgress Instance
	{
		get
		{
			if (m_Instance == null)
			{
				m_Instance = new CPrefLoadProgress();
			}
			return m_Instance;
		}
	}
		
	public static void Destroy()
	{
		// Drops the instance, so the next Instance access builds an empty dictionary; m_nPrefID is
		// static and keeps its value.
		m_Instance = null;
	}
}
