namespace nsoftware.IPWorks {
	using nsoftware.core.j2cs;
	/// <summary>Information about errors during data delivery.</summary>
	/// <remarks>This event is fired in case of exceptional conditions during the processing of valid SNMP packets. Exceptional conditions are anything that prevents the current packet from being delivered through the rest of the component (e.g., a SubagentNotFound condition), but which do not invalidate the packet completely.</remarks>
	public class SnmpmgrErrorEventArgs : SnmpmgrEventArgs {
		/// <summary>
		/// Set once before the handler runs and never read back; the event only reports the error.
		/// </summary>
		internal int _ErrorCode;
		internal string _Description;

		/// <summary>The error code generated from processing the incoming packet.</summary>
		/// <remarks><para>This is the error code corresponding to the description parameter.</para></remarks>
		public int ErrorCode {
			get { return _ErrorCode; }
		}

		/// <summary>A description of the error.</summary>
		/// <remarks><para>This contains a printable string description of the exception.</para></remarks>
		public string Description {
			get { return _Description; }
		}

	}
}
