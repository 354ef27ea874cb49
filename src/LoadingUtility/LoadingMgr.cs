/*
 * Links LoadingBase steps into one chain in the order they are added, and Load starts the chain at
 * the first step. Every step's m_dlgLoadedAll is subscribed to OnLoadedAll, but only the step
 * without Next fires it. After that, m_isLoaded blocks any further Load.
 */
using System;
using System.Collections.Generic;

namespace LoadingUtility
{
	public class LoadingMgr<TLOADER, TMEDIA> where TLOADER : ILoaderBase<TLOADER, TMEDIA>
	{
		private List<LoadingBase<TLOADER, TMEDIA>> m_tasks = new List<LoadingBase<TLOADER, TMEDIA>>();

		private bool m_isLoaded;

		public bool AddTask(LoadingBase<TLOADER, TMEDIA> task)
		{
			if (task == null)
			{
				return false;
			}
			if (IsExistsTask(task))
			{
				return false;
			}
			m_tasks.Add(task);
			task.m_dlgLoadedAll += OnLoadedAll;
			if (m_tasks.Count <= 1)
			{
				return true;
			}
			// The previously last task now points to the new one, so adding a third task sets
			// m_tasks[1].Next.
			LoadingBase<TLOADER, TMEDIA> loadingBase = m_tasks[m_tasks.Count - 2];
			loadingBase.Next = task;
			return true;
		}

		public void Load()
		{
			if (!m_isLoaded && m_tasks.Count > 0)
			{
				m_tasks[0].Load();
			}
		}

		private bool IsExistsTask(LoadingBase<TLOADER, TMEDIA> _task)
		{
			foreach (LoadingBase<TLOADER, TMEDIA> task in m_tasks)
			{
				if (object.ReferenceEquals(_task, task))
				{
					return true;
				}
				TMEDIA mEDIA = task.Media;
				// A task is rejected as a duplicate when it is the same object or its Media is
				// equal to that of an existing task.
				if (!mEDIA.Equals(_task.Media))
				{
					continue;
				}
				return true;
			}
			return false;
		}

		private void OnLoadedAll()
		{
			m_isLoaded = true;
		}
	}
}
