/*
 * Implements one step in a chain of loads. A subclass starts its loader, synchronously or
 * asynchronously, and the loader reports back through DlgLoaded. The step then passes every loader
 * gathered so far, in chain order, to the OnLoaded overload that matches their count. Next, it
 * copies that list into Next and starts that step, or, at the end of the chain, fires
 * m_dlgLoadedAll. The list grows by one per step, so the overloads cover chains of up to five
 * steps.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace LoadingUtility
{
	public abstract class LoadingBase<TLOADER, TMEDIA> where TLOADER : ILoaderBase<TLOADER, TMEDIA>
	{
		public delegate void DlgLoaded(TLOADER loader);

		public delegate void DlgLoadedAll();

		private bool m_isAsync;

		protected TLOADER m_loader = default(TLOADER);

		protected TMEDIA m_media = default(TMEDIA);

		private List<TLOADER> m_loaders = new List<TLOADER>();

		public DlgLoadedAll m_dlgLoadedAll;

		public LoadingBase<TLOADER, TMEDIA> Next { get; set; }

		public TMEDIA Media
		{
			get
			{
				return m_media;
			}
		}

		public LoadingBase(TLOADER loader, TMEDIA media, bool isAsync)
		{
			m_isAsync = isAsync;
			m_loader = loader;
			// The callback is assigned once here and removed in _OnLoaded, so only the first
			// report from the loader is handled.
			m_loader.DlgLoaded = _OnLoaded;
			m_media = media;
		}

		public void Load()
		{
			if (m_isAsync)
			{
				AsyncLoading();
			}
			else
			{
				SyncLoading();
			}
		}

		private void _OnLoaded(TLOADER loader)
		{
			// A report from any other loader logs an error and is ignored, so the chain does not
			// advance.
			if (!object.ReferenceEquals(m_loader, loader))
			{
				Debug.LogError("Loading error!");
				return;
			}
			m_loader.DlgLoaded -= _OnLoaded;
			AddLoader(loader);
			// For example, the third step holds [l1, l2, l3] and calls the three-argument
			// overload.
			if (m_loaders.Count == 1)
			{
				OnLoaded(m_loaders[0]);
			}
			else if (m_loaders.Count == 2)
			{
				OnLoaded(m_loaders[0], m_loaders[1]);
			}
			else if (m_loaders.Count == 3)
			{
				OnLoaded(m_loaders[0], m_loaders[1], m_loaders[2]);
			}
			else if (m_loaders.Count == 4)
			{
				OnLoaded(m_loaders[0], m_loaders[1], m_loaders[2], m_loaders[3]);
			}
			else
			{
				// A sixth loader logs an error and returns, so neither Next nor m_dlgLoadedAll
				// runs and the chain stops.
				if (m_loaders.Count != 5)
				{
					Debug.LogError("exceed the max capacity of loaders![" + m_loaders.Count + "]");
					return;
				}
				OnLoaded(m_loaders[0], m_loaders[1], m_loaders[2], m_loaders[3], m_loaders[4]);
			}
			if (Next != null)
			{
				// AddRange copies the entries into Next's own list, so the two steps do not share
				// one list.
				Next.AddLoaders(m_loaders);
				Next.Load();
			}
			else if (m_dlgLoadedAll != null)
			{
				m_dlgLoadedAll();
			}
		}

		private void AddLoader(TLOADER loader)
		{
			// Contains uses the loader's equality, so a loader reused by a later step is not added
			// again and the count does not grow.
			if (!m_loaders.Contains(loader))
			{
				m_loaders.Add(loader);
			}
		}

		private void AddLoaders(List<TLOADER> loaders)
		{
			m_loaders.AddRange(loaders);
		}

		protected abstract void AsyncLoading();

		protected abstract void SyncLoading();

		protected virtual void OnLoaded(TLOADER loder)
		{
		}

		protected virtual void OnLoaded(TLOADER loder, TLOADER loder2)
		{
		}

		protected virtual void OnLoaded(TLOADER loder, TLOADER loder2, TLOADER loader3)
		{
		}

		protected virtual void OnLoaded(TLOADER loder, TLOADER loder2, TLOADER loader3, TLOADER loader4)
		{
		}

		protected virtual void OnLoaded(TLOADER loder, TLOADER loder2, TLOADER loader3, TLOADER loader4, TLOADER loader5)
		{
		}
	}
}
