using System;

// Written from the callers (the public HTTPRequestParameters' store): the conditional-request dates and the accepted
// ranges of TElHTTPRequestParams. Held: the first-commit TElHTTPSClient writes no If-Modified-Since/If-Unmodified-Since/
// Range header.
namespace SBHTTPSCommon
{
	public partial class TElHTTPRequestParams
	{
		public DateTime IfModifiedSince = new DateTime(0);
		public DateTime IfUnmodifiedSince = new DateTime(0);
		public TElHTTPRangeList AcceptRanges = new TElHTTPRangeList();
	}

	/// <summary>Ranges as start/end pairs; the indexer is a range's end. A range not held reads 0 (the public store reads
	/// range 0 whatever the count, e.g. before any range is set).</summary>
	public class TElHTTPRangeList
	{
		long[] FStarts = new long[0];
		long[] FEnds = new long[0];

		public int RangeCount
		{
			get { return FStarts.Length; }
			set { Array.Resize(ref FStarts, value); Array.Resize(ref FEnds, value); }
		}

		public long get_RangeStart(int Index) { return Index < FStarts.Length ? FStarts[Index] : 0; }

		public void set_RangeStart(int Index, long Value) { FStarts[Index] = Value; }

		public long this[int Index]
		{
			get { return Index < FEnds.Length ? FEnds[Index] : 0; }
			set { FEnds[Index] = value; }
		}
	}
}
