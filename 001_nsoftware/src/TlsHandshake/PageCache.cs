/*
 * Caches certificate lists per file path, stamping each with the file's last-modified time so Get
 * treats a changed file as a miss, and RetainOnly drops entries for paths not listed. Every public
 * method locks the entry list.
 */
using System.Collections.Generic;
using Common;

namespace TlsHandshake
{
	internal class PageCache
	{
		private List<CacheEntry> entries = new List<CacheEntry>();

		public void Put(string e, List<Certificate2> o)
		{
		  lock (entries)
		  {
				// Version 0 marks a path with no file at Put time, so Get returns that list
				// without checking the file.
				long ce = new LocalFile(e).Exists() ? new LocalFile(e).LastModified() : 0;

				CacheEntry dn = Find(e);
				if (dn == null)
				{
					dn = new CacheEntry();
					entries.Add(dn);
				}

				dn.Key = e;
				dn.Version = ce;
				dn.Pages = o;
		  }
		}

		public List<Certificate2> Get(string e)
		{
		  lock (entries)
		  {
				CacheEntry by = Find(e);
				if (by != null)
				{
					if (by.Version == 0 || by.Version == new LocalFile(e).LastModified())
					{
						return by.Pages;
					}
				}
				return null;
		  }
		}

		public void RetainOnly(string[] e)
		{
		  lock (entries)
		  {
				// Walks backward so RemoveAt does not shift unvisited entries.
				for (int by = entries.Count - 1; by >= 0; by--)
				{
					bool ce = true;
					for (int dn = 0; dn < e.Length; dn++)
					{
						if (e[dn].Equals(entries[by].Key))
						{
							ce = false;
							break;
						}
					}
					if (ce)
					{
						entries.RemoveAt(by);
					}
				}
		  }
		}

		private CacheEntry Find(string e)
		{
		  for (int o = 0; o < entries.Count; o++)
		  {
				if (StringUtil.AreEqual(entries[o].Key, e))
				{
					return entries[o];
				}
		  }
		  return null;
		}
	}
}
