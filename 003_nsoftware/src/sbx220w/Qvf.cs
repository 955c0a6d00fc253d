/*
 * Keeps a list of QvJ entries that pair a connection id with a ba copy of a certificate request,
 * with every operation guarded by one shared write lock. V stores a request, l finds one by id, Q
 * is called once the caller is done with an id, and O empties the list. Entries are kept after use
 * and reused by V, and are only removed once the list grows past maxEntries.
 */
using System;

namespace sbx220w
{
	public class Qvf : zH
	{
		protected System.Collections.ArrayList entries;

		protected SBSharedResource.TElSharedResource entriesLock;

		/// <summary>
		/// Q removes an entry only when the list holds more than this many entries (100). With 100
		/// or fewer, the entry stays in the list.
		/// </summary>
		protected int maxEntries;

		protected void BeginWrite()
		{
			entriesLock.WaitToWrite();
		}

		protected void EndWrite()
		{
			entriesLock.Done();
		}

		public Qvf()
		{
			entries = new System.Collections.ArrayList();
			entriesLock = new SBSharedResource.TElSharedResource();
			this.maxEntries = 100;
		}

		/// <summary>
		/// O runs first, so entries are released while the lock still exists. The list and the lock
		/// are released after that.
		/// </summary>
		public override void Lu()
		{
			Qvf self = this;
			self.O();
			Object temp = entries;
			zE.J(ref temp);
			entries = (System.Collections.ArrayList)temp;
			temp = entriesLock;
			zE.J(ref temp);
			entriesLock = (SBSharedResource.TElSharedResource)temp;
		}

		/// <summary>
		/// Reuses the first entry whose Q() returns true, or appends a new QvJ. In both cases it
		/// calls p(false) and O(id). On a reused entry, a null request releases the stored ba; a
		/// non-null one is loaded into the entry's own ba through ko.
		/// </summary>
		public void V(long id, ba request)
		{
			Qvf self = this;
			self.BeginWrite();
			try
			{
				QvJ entry = null;
				int last = entries.Count - 1;
				int index = 0;
				if (index <= last)
				{
					last++;
					do
					{
						if ((entries[index] as QvJ).Q())
						{
							entry = entries[index] as QvJ;
							break;
						}
						index++;
					}
					while (index != last);
				}
				if (entry != null)
				{
					entry.p(false);
					entry.O(id);
					if (request == null)
					{
						if (entry.O() != null)
						{
							ba stored = entry.O();
							Object temp = stored;
							zE.J(ref temp);
							stored = (ba)temp;
							entry.Q((ba)null);
						}
					}
					else
					{
						if (entry.O() == null)
							entry.Q(new ba());
						entry.O().ko((zs)request);
					}
				}
				else
				{
					entry = new QvJ();
					entry.U(this);
					entry.p(false);
					entry.O(id);
					entry.Q(new ba());
					entry.O().ko((zs)request);
					entries.Add((Object)entry);
				}
			}
			finally
			{
				self.EndWrite();
			}
		}

		/// <summary>
		/// Takes the write lock even though it only reads. Returns the ba of the first entry with
		/// this id, which is the entry's own object, not a copy, or null if none matches.
		/// </summary>
		public ba l(long id)
		{
			Qvf self = this;
			self.BeginWrite();
			try
			{
				QvJ entry = null;
				int last = entries.Count - 1;
				int index = 0;
				if (index <= last)
				{
					last++;
					do
					{
						if ((entries[index] as QvJ).U() == id)
						{
							entry = entries[index] as QvJ;
							break;
						}
						index++;
					}
					while (index != last);
				}
				if (entry != null)
					return entry.O();
				else
					return null;
			}
			finally
			{
				self.EndWrite();
			}
		}

		/// <summary>
		/// Calls p(true) on the first entry with this id. Only if the list has more than maxEntries
		/// entries, for example 101, are the entry and its ba released and removed.
		/// </summary>
		public void Q(long id)
		{
			Qvf self = this;
			self.BeginWrite();
			try
			{
				int last = entries.Count - 1;
				int index = 0;
				if (index <= last)
				{
					last++;
					do
					{
						if ((entries[index] as QvJ).U() == id)
						{
							(entries[index] as QvJ).p(true);
							if (entries.Count > this.maxEntries)
							{
								ba stored;
								Object temp;
								if ((entries[index] as QvJ).O() != null)
								{
									stored = (entries[index] as QvJ).O();
									temp = stored;
									zE.J(ref temp);
									stored = (ba)temp;
								}
								QvJ entry = entries[index] as QvJ;
								temp = entry;
								zE.J(ref temp);
								entry = (QvJ)temp;
								entries.RemoveAt(index);
							}
							break;
						}
						index++;
					}
					while (index != last);
				}
			}
			finally
			{
				self.EndWrite();
			}
		}

		/// <summary>
		/// Releases each entry's ba, when present, and each entry, then empties the list.
		/// </summary>
		public void O()
		{
			Qvf self = this;
			self.BeginWrite();
			try
			{
				int last = entries.Count - 1;
				int index = 0;
				if (index <= last)
				{
					last++;
					do
					{
						ba stored;
						Object temp;
						if ((entries[index] as QvJ).O() != null)
						{
							stored = (entries[index] as QvJ).O();
							temp = stored;
							zE.J(ref temp);
							stored = (ba)temp;
						}
						QvJ entry = entries[index] as QvJ;
						temp = entry;
						zE.J(ref temp);
						entry = (QvJ)temp;
						index++;
					}
					while (index != last);
				}
				entries.Clear();
			}
			finally
			{
				self.EndWrite();
			}
		}
	}
}
