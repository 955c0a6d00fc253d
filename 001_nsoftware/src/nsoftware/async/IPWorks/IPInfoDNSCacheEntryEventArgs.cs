/*
 * Carries one DNS cache record to event handlers as read-only properties. Each property is backed
 * by an internal field that code in the assembly fills in after construction, and the cancellation
 * token is handed to the base class.
 */
using System;
using System.Threading;

namespace nsoftware.@async.IPWorks {
	public class IPInfoDNSCacheEntryEventArgs : AsyncEventArgs {
		public IPInfoDNSCacheEntryEventArgs(CancellationToken cancellationToken): base(cancellationToken) { }
		/// <summary>
		/// Charset has no public accessor.
		/// </summary>
		internal String Charset;
		internal string _RecordName;
		public string RecordName { get { return _RecordName; } }
		internal int _RecordType;
		public int RecordType { get { return _RecordType; } }
		internal int _TimeToLive;
		public int TimeToLive { get { return _TimeToLive; } }
		internal int _DataLength;
		public int DataLength { get { return _DataLength; } }
		internal string _Section;
		public string Section { get { return _Section; } }
		internal string _RecordValue;
		public string RecordValue { get { return _RecordValue; } }
		internal string _RecordInfo;
		public string RecordInfo { get { return _RecordInfo; } }
	}
}
