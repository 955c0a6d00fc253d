/*
 * Carries the code and description of a Salsa20 error event. The raising code fills the internal
 * fields, and handlers read them through get-only properties.
 */
namespace nsoftware.@async.IPWorksEncrypt {
	#pragma warning disable CS0067	// unusued events
	#pragma warning disable CS0109	// unnecessary declaration hiding
	#pragma warning disable CS0162	// unreachable code
	#pragma warning disable CS0219	// assigned but not used variables
	#pragma warning disable CS0618	// obsolete functions
	#pragma warning disable CS0649	// Field is never assigned to: culprit for a bug in the C# compiler

	public class Salsa20ErrorEventArgs : System.EventArgs {
		internal string Charset = null;

		internal int _ErrorCode = 0;
		public int ErrorCode {
			get { return _ErrorCode; }
		}
		internal string _Description = null;
		public string Description {
			get { return _Description; }
		}

	}
	}
