/*
 * Carries details of an entry after extraction to event handlers. Every public property here is
 * read-only, so the values come only from the internal fields set inside the assembly.
 */
using System;
namespace nsoftware.SecureBlackbox {
	/// <summary>
	///   Provides data for the AfterExtractFile event.
	/// </summary>
	public class ArchivereaderAfterExtractFileEventArgs : EventArgs {
	
		internal string Charset = null;
		internal string _Path = null;
		public string Path { get { return _Path; } }
		internal long _FileSize = 0;
		public long FileSize { get { return _FileSize; } }
		internal int _DataSource = 0;
		public int DataSource { get { return _DataSource; } }
	
	}
	
}
