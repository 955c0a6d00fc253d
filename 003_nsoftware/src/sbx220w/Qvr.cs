/*
 * Keeps a list of QvT entries that pair a connection id with a Qnc certificate snapshot, with
 * every operation guarded by one shared write lock. S(id, certificate) stores, S(id) finds by id,
 * a is called once the caller is done with an id, and x empties the list. Entries are kept for
 * reuse until the list grows past maxEntries.
 */
using System;

namespace sbx220w
{
	public class Qvr : zH
	{
		protected System.Collections.ArrayList entries;

		protected SBSharedResource.TElSharedResource entriesLock;

		/// <summary>
		/// a removes an entry only when the list holds more than this many entries (100).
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

		public Qvr()
		{
			entries = new System.Collections.ArrayList();
			entriesLock = new SBSharedResource.TElSharedResource();
			maxEntries = 100;
		}

		/// <summary>
		/// Calls x first, so entries are released while the lock still exists.
		/// </summary>
		public override void Lu()
		{
			Qvr self = this;
			self.x();
			Object temp = entries;
			zE.J(ref temp);
			entries = (System.Collections.ArrayList)temp;
			temp = entriesLock;
			zE.J(ref temp);
			entriesLock = (SBSharedResource.TElSharedResource)temp;
		}

		/// <summary>
		/// Reuses the first entry whose Q() returns true, or appends a new QvT. In both cases it
		/// calls M(false) and Q(id). On a reused entry, a null certificate releases the stored Qnc;
		/// a non-null one is loaded into the entry's own Qnc through ko.
		/// </summary>
		public void S(long id, Qnc certificate)
		{
			Qvr self = this;
			self.BeginWrite();
			try
			{
				QvT entry = null;
				int last = entries.Count - 1;
				int index = 0;
				if (index <= last)
				{
					last++;
					do
					{
						if ((entries[index] as QvT).Q())
						{
							entry = entries[index] as QvT;
							break;
						}
						index++;
					}
					while (index != last);
				}
				if (entry != null)
				{
					entry.M(false);
					entry.Q(id);
					if (certificate == null)
					{
						if (entry.C() != null)
						{
							Qnc stored = entry.C();
							Object temp = stored;
							zE.J(ref temp);
							stored = (Qnc)temp;
							entry.f((Qnc)null);
						}
					}
					else
					{
						if (entry.C() == null)
							entry.f(new Qnc());
						entry.C().ko((zs)certificate);
					}
				}
				else
				{
					entry = new QvT();
					entry.l(this);
					entry.M(false);
					entry.Q(id);
					entry.f(new Qnc());
					entry.C().ko((zs)certificate);
					entries.Add((Object)entry);
				}
			}
			finally
			{
				self.EndWrite();
			}
		}

		/// <summary>
		/// Returns the entry's own Qnc, not a copy, for the first entry with this id, or null if
		/// none matches. Callers such as PA keep that reference.
		/// </summary>
		public Qnc S(long id)
		{
			Qvr self = this;
			self.BeginWrite();
			try
			{
				QvT entry = null;
				int last = entries.Count - 1;
				int index = 0;
				if (index <= last)
				{
					last++;
					do
					{
						if ((entries[index] as QvT).H() == id)
						{
							entry = entries[index] as QvT;
							break;
						}
						index++;
					}
					while (index != last);
				}
				if (entry != null)
					return entry.C();
				else
					return null;
			}
			finally
			{
				self.EndWrite();
			}
		}

		/// <summary>
		/// Calls M(true) on the first entry with this id. Only when the list has more than
		/// maxEntries entries are that entry and its Qnc released and removed; otherwise the entry
		/// stays in the list.
		/// </summary>
		public void a(long id)
		{
			Qvr self = this;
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
						if ((entries[index] as QvT).H() == id)
						{
							(entries[index] as QvT).M(true);
							if (entries.Count > maxEntries)
							{
								Qnc stored;
								Object temp;
								if ((entries[index] as QvT).C() != null)
								{
									stored = (entries[index] as QvT).C();
									temp = stored;
									zE.J(ref temp);
									stored = (Qnc)temp;
								}
								QvT entry = entries[index] as QvT;
								temp = entry;
								zE.J(ref temp);
								entry = (QvT)temp;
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
		/// Releases each entry's Qnc, when present, and each entry, then empties the list while the
		/// lock is held.
		/// </summary>
		public void x()
		{
			Qvr self = this;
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
						Qnc stored;
						Object temp;
						if ((entries[index] as QvT).C() != null)
						{
							stored = (entries[index] as QvT).C();
							temp = stored;
							zE.J(ref temp);
							stored = (Qnc)temp;
						}
						QvT entry = entries[index] as QvT;
						temp = entry;
						zE.J(ref temp);
						entry = (QvT)temp;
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
