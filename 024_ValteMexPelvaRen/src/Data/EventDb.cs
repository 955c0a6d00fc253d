/*
 * Manages a folder of SQLite event files as one store, ordered newest first so that index 0 is the
 * only writable file. Setting Folder loads the matching files and sorts them by their lowest event
 * ID, then makes sure a writable file exists. DoMaintenance then re-reads limits from
 * System.sqlite and web.config, starts a new file when the writable one grows too large, and
 * removes or prunes the oldest file by total size, file count or age. Every operation that changes
 * the list is marshalled through Sync when the caller is on another thread. MaintenanceLock guards
 * the list during loading, maintenance, indexing and counting.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices.ComTypes;
using System.Security.Cryptography;
using System.Threading;
using System.Xml;
using ValteMex.PelvaRen.Common;
using ValteMex.PelvaRen.WebAccess.Shared;

namespace ValteMex.PelvaRen.Data
{
	/// <summary>
	/// Enumerates the entries newest first, the same order the indexer uses.
	/// </summary>
	internal class EventDb : DisposableBase, IEnumerable<EventDbEntry>, IEnumerable
	{
		/// <summary>
		/// Kept sorted newest first: index 0 takes new events and the last entry is the oldest,
		/// which is the one deletion and age pruning look at.
		/// </summary>
		private readonly List<EventDbEntry> _entries;
		private string _folder;
		/// <summary>
		/// Cached total byte size, refreshed by GetSize every time Size is read.
		/// </summary>
		private long _size;
		/// <summary>
		/// Internal so that callers outside the class can hold the same lock the indexer, Load,
		/// DoMaintenance and GetEventCount use around the entry list.
		/// </summary>
		internal readonly object MaintenanceLock;

		public EventDb()
		{
			_entries = new List<EventDbEntry>();
			MaintenanceLock = new object();
			Params = new EventDbParam();
		}

		/// <summary>
		/// Each file is disposed in its own try block, so one failure is logged and the rest are
		/// still disposed; the list is cleared even if logging throws.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (!disposing)
				return;
			if (Sync != null && Sync.InvokeRequired)
				Sync.Invoke(new Action<bool>(Dispose), new object[] { disposing });
			else
				try
				{
					foreach (EventDbEntry dbEventDbEntry in _entries)
					{
						try
						{
							dbEventDbEntry.DbFile.Dispose();
						}
						catch (Exception ex)
						{
							LogProxy.Logger.Write(this, ex, LogType.Error);
						}
					}
				}
				finally
				{
					_entries.Clear();
				}
		}

		public ISynchronizeInvoke Sync { get; set; }

		public string Folder
		{
			get => _folder;
			// Loading runs on the Sync thread when one is required, and the backing field is
			// assigned inside Load, not here.
			set
			{
				if (Sync != null && Sync.InvokeRequired)
					Sync.Invoke(new Action<string>(Load), new object[] { value });
				else
					Load(value);
			}
		}

		internal EventDbParam Params { get; set; }

		public int Count => _entries.Count;

		/// <summary>
		/// Every read sums all file sizes again, so the value reflects files added or deleted since
		/// the last read.
		/// </summary>
		public long Size
		{
			get
			{
				if (Sync != null && Sync.InvokeRequired)
					Sync.Invoke(new ThreadStart(GetSize), null);
				else
					GetSize();
				return _size;
			}
		}

		/// <summary>
		/// Requires at least one entry, because the indexer returns null on an empty list.
		/// </summary>
		public EventDbFile WritableFile => this[0].DbFile;

		public EventDbEntry this[int index]
		{
			// An empty list gives null for any index, while a non-empty list with an out-of-range
			// index throws from List.
			get
			{
				lock (MaintenanceLock)
				{
					if (_entries.Count == 0)
						return null;
					return _entries[index];
				}
			}
		}

		/// <summary>
		/// Rolls over first and then applies one removal policy: a size cap when one is set above a
		/// single file's size, otherwise the day-based retention, otherwise the file-count limit.
		/// </summary>
		public void DoMaintenance()
		{
			if (Sync != null && Sync.InvokeRequired)
			{
				Sync.Invoke(new ThreadStart(DoMaintenance), null);
			}
			else
			{
				if (Shared.TraceLogging.Enabled || Shared.TraceQueries.Enabled)
					LogProxy.Logger.Write(this, "Maintenance started. (" + Thread.CurrentThread.Name + ")",
						LogType.Verbose);
				try
				{
					// This return still passes through the finally block, so the completion trace
					// is written.
					if (Count == 0)
						return;
					lock (MaintenanceLock)
					{
						ReadSettings();
						if (WritableFile.Size > Params.MaxFileSize)
							AddNewFile();
						// Count > 2 means at least three files exist, so deleting the oldest
						// always leaves two.
						if (Params.MaxUserSetSize > Params.MaxFileSize && Size > Params.MaxUserSetSize && Count > 2)
						{
							DeleteOldestFile();
						}
						else
						{
							LogProxy.Logger.Write(this, Params.MaxUserSetDataRetention.ToString(), LogType.Verbose);
							// Retention is 0 whenever the restriction mode is Size, so that mode
							// never reaches the age branch.
							if (Params.MaxUserSetDataRetention > 0 && Count > 0)
							{

								if (_entries[_entries.Count - 1].DbFile.Age > Params.MaxUserSetDataRetention)
								{
									DeleteAgedFile();
								}
								else
								{
									// With a 30-day retention, rows dated before now minus 30 days
									// are deleted from the oldest file while the file itself is
									// kept.
									DateTime controlDate = DateTime.Now;
									controlDate =
										controlDate.Subtract(TimeSpan.FromDays(Params.MaxUserSetDataRetention));
									_entries[_entries.Count - 1].DbFile.DeleteAgedData(controlDate);
								}
							}
							else
							{
								if (Size > Params.MaxFiles * Params.MaxFileSize && Count > 2)
								{
									DeleteOldestFile();
								}
								// Event-count caches are flushed to the database only on this
								// file-count branch.
								foreach (EventDbEntry _entry in _entries)
								{
									_entry.DbFile.FlushEventCountCacheToDb();
								}
							}
						}
					}
				}
				catch (SQLiteException ex)
				{
					Shared.LogSqliteException(this, ex, Resources.Err_Maintenance);
				}
				catch (Exception ex)
				{
					LogProxy.Logger.Write(this,
						string.Format(Resources.Err_Unexpected, ex),
						LogType.Error);
				}
				finally
				{
					if (Shared.TraceLogging.Enabled || Shared.TraceQueries.Enabled)
						LogProxy.Logger.Write(this,
							"Maintenance completed. (" + Thread.CurrentThread.Name + ")", LogType.Verbose);
				}
			}
		}

		/// <summary>
		/// Defaults are used for any setting missing or null in WebSettings; the fourth slot only
		/// carries the timeout for the trace message. Errors are logged and swallowed, leaving
		/// Params as they were.
		/// </summary>
		public void ReadSettings()
		{
			string[] varNames = new string[] { "DBM_Restriction", "DBM_SizeLimit", "DBM_AgeLimit" };
			string[] varValues = new string[] { "Size", "4096", "0", "300" };
			try
			{
				using (var conn = new SQLiteConnection(
					"data source=" + Path.Combine(Folder, "System.sqlite")))
				{
					conn.Open();
					using (SQLiteCommand sqliteCmd = new SQLiteCommand()
					{
						Connection = conn
					})
					{
						for (int i = 0; i < varNames.Length; i++)
						{
							sqliteCmd.CommandText =
								"SELECT [Value] From [WebSettings] WHERE [Name]=@name";
							sqliteCmd.Parameters.Clear();
							sqliteCmd.Parameters.AddWithValue("@name", varNames[i]);
							object resp = sqliteCmd.ExecuteScalar();
							if (resp != null && resp != DBNull.Value)
							{
								varValues[i] = resp as string;
							}
						}
						if (varValues[0] == "Size")
						{
							// Stored in megabytes, so the default 4096 becomes 4096 * 1024 * 1024
							// = 4294967296 bytes.
							Params.MaxUserSetSize = long.Parse(varValues[1]) * 1024 * 1024;
							Params.MaxUserSetDataRetention = 0;
						}
						else
						{
							Params.MaxUserSetDataRetention = int.Parse(varValues[2]);
							// With age-based retention, the size cap falls back to the file-count
							// limit.
							Params.MaxUserSetSize = Params.MaxFiles * Params.MaxFileSize;
						}
					}
					// A null resolver stops the XML loader from resolving external entities or
					// DTDs.
					var xdoc = new XmlDocument { XmlResolver = null };
					xdoc.Load(Path.Combine(Folder, @"..\web.config"));
					{
						XmlNode xnode =
							xdoc.SelectSingleNode("/configuration/system.web/httpRuntime");
						// executionTimeout is in seconds; the default 300 becomes a 300000 ms
						// query timeout.
						Intervals.QueryTimeout =
							1000 * int.Parse(xnode.Attributes["executionTimeout"].Value);
						if (Shared.TraceLogging.Enabled || Shared.TraceQueries.Enabled)
						{
							varValues[3] = (Intervals.QueryTimeout / 1000).ToString();
							LogProxy.Logger.Write(this,
								string.Format(
									"ReadSettings(): {0}; {1} MB; {2} days; {3} s",
									varValues),
								LogType.Verbose);
						}
					}
				}
			}
			catch (SQLiteException sqlEx)
			{
				Shared.LogSqliteException(this, sqlEx, Resources.Err_ReadingSetting);
			}
			catch (Exception ex)
			{
				LogProxy.Logger.Write(this,
					String.Format(Resources.Err_ReadingSetting + " Detailes: {2}",
						Folder, ex.Message, ex),
					LogType.Error);
			}
		}

		private void ClearEventCountCache()
		{
			LogProxy.Logger.Write(this, "Clearing event count cache",
				LogType.Verbose);
			foreach (EventDbEntry dbEntry in _entries)
			{
				// Each file's cache is cleared under a lock on that cache object.
				lock (dbEntry.DbFile.Cache)
				{
					dbEntry.DbFile.Cache.Clear();
				}
			}
		}

		private void Load(string path)
		{
			// Comparing without regard to case means that setting the same folder again is ignored
			// and the files are not loaded twice.
			if (path.Equals(_folder, StringComparison.CurrentCultureIgnoreCase))
				return;
			_folder = path;
			try
			{
				lock (MaintenanceLock)
				{
					foreach (string filePath in Directory.GetFiles(path))
					{
						// Accepts names such as Event.sqlite or Event12.sqlite, with the check
						// ignoring case, but skips EventLog.sqlite because its suffix is not a
						// number.
						if (filePath.EndsWith("sqlite", StringComparison.CurrentCultureIgnoreCase))
						{
							string lower = Path.GetFileNameWithoutExtension(filePath).ToLower();
							if (lower.StartsWith("event"))
							{
								string suffix = lower.Substring(5);
								if (suffix.Length <= 0 || int.TryParse(suffix, out int _))
								{
									EventDbFile eventDbFile = new EventDbFile();
									eventDbFile.Path = filePath;
									_entries.Add(new EventDbEntry()
									{
										DbFile = eventDbFile,
										MinEID = eventDbFile.MinEID,
										MaxEID = eventDbFile.MaxEID
									});
								}
							}
						}
					}
					if (_entries.Count == 0)
						AddNewFile();
					// Entries with MinEID -1 go first, and the rest are ordered by descending
					// MinEID, so the file holding the newest IDs ends up at index 0.
					_entries.Sort((o1, o2) =>
					{
						if (o1.MinEID == o2.MinEID)
							return 0;
						if (o1.MinEID == -1L)
							return -1;
						if (o2.MinEID == -1L)
							return 1;
						return o1.MinEID <= o2.MinEID ? 1 : -1;
					});
					// A newest file already over the limit on load gets a fresh successor before
					// writes start.
					if (_entries[0].DbFile.Size > Params.MaxFileSize)
						AddNewFile();
					WritableFile.ReadOnly = false;
					if (Shared.CleanEventCountCache.Enabled)
						ClearEventCountCache();
				}
			}
			catch (Exception ex)
			{
				// Resetting the folder lets a later assignment of the same path try the load
				// again; the exception is rethrown to the caller.
				_folder = null;
				LogProxy.Logger.Write(this, Resources.Err_DbLoad + path + "\r\n" + ex, LogType.Error);
				throw;
			}
		}

		private void GetSize()
		{
			_size = 0L;
			foreach (EventDbEntry entry in _entries)
			{
				_size += entry.DbFile.Size;
			}
		}

		/// <summary>
		/// For each file, asks it to compute the count for the key and then reads the result back
		/// from that file's Cache under the same key, summing across files.
		/// </summary>
		internal long GetEventCount(string cacheKey)
		{
			double startTime = 0;
			if (Shared.TraceQueries.Enabled)
			{
				startTime = HighResTime.GetTime();
				LogProxy.Logger.Write(this,
					string.Format("{0,-3}{1,-8}{2,-15}{3}", "", "", "GetEventCount()", ""),
					LogType.Verbose);
			}
			long eventCount = 0;
			lock (MaintenanceLock)
			{
				foreach (EventDbEntry dbEntry in _entries)
				{
					dbEntry.DbFile.GetEventCount(new Dictionary<string, object>
					{
						{"Sql", cacheKey}
					});
					eventCount +=
						((EventDbFile.CacheEntry) dbEntry.DbFile.Cache[cacheKey]).Count;
				}
			}
			if (Shared.TraceQueries.Enabled)
			{
				LogProxy.Logger.Write(this,
					string.Format("{0,-3}{1,-8}{2,-15}{3} : Time spent: {4:0.000000}s",
						"", "", "TotalCount", eventCount,
						HighResTime.GetTime() - startTime),
						LogType.Verbose);
			}
			return eventCount;
		}

		/// <summary>
		/// Two paths: on an empty list it creates Event1.sqlite seeded at ID 1; otherwise it fixes
		/// the current newest entry's MaxEID and inserts a successor at index 0.
		/// </summary>
		private void AddNewFile()
		{
			if (Sync != null && Sync.InvokeRequired)
			{
				Sync.Invoke(new ThreadStart(AddNewFile), null);
			}
			else
			{
				if (_entries.Count == 0)
				{
					var eventDbFile = new EventDbFile()
					{
						Seed = 1L,
						Path = GetNameForNewFile(null)
					};
					_entries.Add(new EventDbEntry()
					{
						DbFile = eventDbFile,
						MinEID = 1L,
						MaxEID = 1L
					});
					_entries[0].DbFile.ReadOnly = false;
				}
				else
				{
					// If the current file's highest ID is 5000, its entry is capped at 5000 and
					// the new file starts at seed and MinEID 5001.
					long lastEID = _entries[0].DbFile.MaxEID;
					_entries[0].MaxEID = lastEID;
					var eventDbFile = new EventDbFile()
					{
						Seed = lastEID + 1L,
						Path = GetNameForNewFile(_entries[0].DbFile.Path)
					};
					_entries.Insert(0, new EventDbEntry()
					{
						DbFile = eventDbFile,
						MinEID = lastEID + 1L,
						MaxEID = lastEID + 1L
					});
					// Only the new front file is writable; its predecessor becomes read-only.
					_entries[0].DbFile.ReadOnly = false;
					_entries[1].DbFile.ReadOnly = true;
					LogProxy.Logger.Write(this,
						string.Format(Resources.Info_NewEventDbFileAdded,
							_entries[0].DbFile.FileName, _entries.Count), LogType.Info);
				}
			}
		}

		/// <summary>
		/// Numbers follow the previous file: Event7 gives Event8, while a null name or plain Event
		/// gives Event1.
		/// </summary>
		private string GetNameForNewFile(string prev)
		{
			if (prev == null)
				return Path.Combine(Folder, "Event1.sqlite");
			string fileNameWithoutExtension = Path.GetFileNameWithoutExtension(prev);
			if (fileNameWithoutExtension.Equals("Event", StringComparison.InvariantCultureIgnoreCase))
				return Path.Combine(Folder, "Event1.sqlite");
			if (!int.TryParse(fileNameWithoutExtension.Substring("Event".Length), out int prevNumber))
			{
				// An unparsable suffix is logged and treated as 0, which yields Event1.sqlite.
				prevNumber = 0;
				LogProxy.Logger.Write(this, Resources.Err_GetNewEventDbFileName + fileNameWithoutExtension,
					LogType.Error);
			}
			return Path.Combine(Folder, "Event" + (prevNumber + 1) + ".sqlite");
		}

		private void DeleteOldestFile()
		{
			if (Sync != null && Sync.InvokeRequired)
				Sync.Invoke(new ThreadStart(DeleteOldestFile), null);
			else if (_entries.Count <= 2)
			{
				return;
			}
			else
			{
				try
				{
					EventDbEntry eventDbEntry = _entries[_entries.Count - 1];
					// The unnumbered legacy file is deleted only if the remaining files alone
					// still reach the limit. For example, with a 500 MB cap, a 650 MB total and a
					// 200 MB Event.sqlite, the remainder is 450 MB, so the file is kept.
					if (eventDbEntry.DbFile.Path.EndsWith("Event.sqlite", StringComparison.OrdinalIgnoreCase))
					{
						long size = eventDbEntry.DbFile.Size;
						long sizeLimit = Params.MaxFiles * Params.MaxFileSize;
						if (Params.MaxUserSetSize > Params.MaxFileSize * 2L)
							sizeLimit = Params.MaxUserSetSize;
						if (Size - size < sizeLimit)
							return;
					}
					// The entry is removed from the list before its file is disposed and deleted,
					// so readers using the list no longer see it.
					_entries.Remove(eventDbEntry);
					LogProxy.Logger.Write(this,
						string.Format(Resources.Info_EventDbFileDeleted, eventDbEntry.DbFile.FileName, _entries.Count),
						LogType.Info);
					eventDbEntry.DbFile.Dispose();
					File.Delete(eventDbEntry.DbFile.Path);
				}
				catch (SQLiteException ex)
				{
					Shared.LogSqliteException(this, ex, Resources.Err_DeleteDbFile);
				}
				catch (Exception ex)
				{
					LogProxy.Logger.Write(this, ex, LogType.Error);
				}
			}
		}

		private void DeleteAgedFile()
		{
			if (Sync != null && Sync.InvokeRequired)
				Sync.Invoke(new ThreadStart(DeleteAgedFile), null);
			else if (_entries.Count < 1)
			{
				return;
			}
			else
			{
				try
				{
					EventDbEntry eventDbEntry = _entries[_entries.Count - 1];
					// Only the unnumbered legacy file or the last remaining file gets rows pruned
					// instead of being deleted; any other oldest file is deleted whole.
					if (eventDbEntry.DbFile.Path.EndsWith("Event.sqlite", StringComparison.OrdinalIgnoreCase) || _entries.Count == 1)
					{
						int age = eventDbEntry.DbFile.Age;
						// A lone file is never deleted. Only rows older than the retention
						// window are removed from it.
						if (_entries.Count == 1)
						{
							DateTime controlDate = DateTime.Now;
							controlDate =
								controlDate.Subtract(TimeSpan.FromDays(Params.MaxUserSetDataRetention));
							eventDbEntry.DbFile.DeleteAgedData(controlDate);
							return;
						}
						// A legacy file still younger than the retention is kept, with only its
						// expired rows removed.
						if (age < Params.MaxUserSetDataRetention)
						{
							DateTime controldate = DateTime.Now;
							controldate =
								controldate.Subtract(TimeSpan.FromDays(Params.MaxUserSetDataRetention));
							eventDbEntry.DbFile.DeleteAgedData(controldate);
							return;
						}
					}
					_entries.Remove(eventDbEntry);
					LogProxy.Logger.Write(this,
						string.Format(Resources.Info_EventDbFileDeleted, eventDbEntry.DbFile.FileName, _entries.Count),
						LogType.Info);
					eventDbEntry.DbFile.Dispose();
					File.Delete(eventDbEntry.DbFile.Path);
				}
				catch (SQLiteException ex)
				{
					Shared.LogSqliteException(this, ex, Resources.Err_DeleteDbFile);
				}
				catch (Exception ex)
				{
					LogProxy.Logger.Write(this, ex, LogType.Error);
				}
			}
		}

		/// <summary>
		/// Returns the list's own enumerator without taking MaintenanceLock, so a list change
		/// during enumeration makes it throw.
		/// </summary>
		IEnumerator<EventDbEntry> IEnumerable<EventDbEntry>.GetEnumerator()
		{
			return _entries.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return ((IEnumerable)_entries).GetEnumerator();
		}
	}
}
