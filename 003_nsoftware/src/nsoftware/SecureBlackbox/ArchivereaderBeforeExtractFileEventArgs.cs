/*
 * Carries details of an entry before extraction. Handlers can write back DataSource,
 * ExtractionPath and Skip, while Path and FileSize stay read-only.
 */
using System;
namespace nsoftware.SecureBlackbox {
	/// <summary>
	///   Provides data for the BeforeExtractFile event.
	/// </summary>
	public class ArchivereaderBeforeExtractFileEventArgs : EventArgs {
	
		internal string Charset = null;
		internal string _Path = null;
		public string Path { get { return _Path; } }
		internal long _FileSize = 0;
		public long FileSize { get { return _FileSize; } }
		internal int _DataSource = 0;
public int DataSource { get { return _DataSource; } set { _DataSource = value; } }
		internal string _ExtractionPath = null;
public string ExtractionPath { get { return _ExtractionPath; } set { _ExtractionPath = value; } }
		/// <summary>
		/// Starts false, so an entry counts as skipped only if a handler sets it.
		/// </summary>
		internal bool _Skip = false;
public bool Skip { get { return _Skip; } set { _Skip = value; } }
	
	}
	
}
