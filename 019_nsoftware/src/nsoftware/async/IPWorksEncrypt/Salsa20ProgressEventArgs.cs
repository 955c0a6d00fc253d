/*
 * Reports the progress of a Salsa20 operation as a running byte count and a percentage. The
 * raising code sets the internal fields, and handlers read them through read-only properties.
 */
namespace nsoftware.@async.IPWorksEncrypt {
	#pragma warning disable CS0067	// unusued events
	#pragma warning disable CS0109	// unnecessary declaration hiding
	#pragma warning disable CS0162	// unreachable code
	#pragma warning disable CS0219	// assigned but not used variables
	#pragma warning disable CS0618	// obsolete functions
	#pragma warning disable CS0649	// Field is never assigned to: culprit for a bug in the C# compiler

	public class Salsa20ProgressEventArgs : System.EventArgs {
		internal string Charset = null;
		
		/// <summary>
		/// A long can hold byte counts above int's limit of 2,147,483,647.
		/// </summary>
		internal long _BytesProcessed = 0;
		public long BytesProcessed {
			get { return _BytesProcessed; }
		}
		internal int _PercentProcessed = 0;
		public int PercentProcessed {
			get { return _PercentProcessed; }
		}
	}
	}
