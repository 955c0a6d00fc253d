/*
 * Declares an internal callback contract for bind work. It carries property values by integer id,
 * a bind request, a compare of two values, multi-field entries, and raw data chunks flagged at the
 * end of headers. Begin and End are declared beside these, but the contract itself enforces no
 * calling order. Its ReportValue signature matches the one in most other sinks here, so a class
 * that implements several of them can satisfy all with one public method.
 */
namespace nsoftware.core {
	internal interface IBindSink {

		void Begin();
		void ReportValue(int prop,  nsoftware.core.j2cs.ipw50v val);
		/// <summary>
		/// The user is passed as ipw50v but the password only as an int length. Two further ints
		/// and a bool choose the bind kind.
		/// </summary>
		void Bind( nsoftware.core.j2cs.ipw50v user, int password_len, int bind_type, bool simple_bind);
		/// <summary>
		/// The parameters are positional: six ipw50v values plus p2 and p3. The interface fixes
		/// only their types and order, so callers and implementers must agree on that order.
		/// </summary>
		void ReportEntry(int prop,  nsoftware.core.j2cs.ipw50v val,  nsoftware.core.j2cs.ipw50v val2,  nsoftware.core.j2cs.ipw50v val3,  nsoftware.core.j2cs.ipw50v val4,  nsoftware.core.j2cs.ipw50v val5, int p2, int p3,  nsoftware.core.j2cs.ipw50v val6);
		void UpdateValue(int prop,  nsoftware.core.j2cs.ipw50v val);
		void Compare( nsoftware.core.j2cs.ipw50v val,  nsoftware.core.j2cs.ipw50v val2);
		void QueryValue(int prop,  nsoftware.core.j2cs.ipw50v val);
		void End();

		/// <summary>
		/// endofheaders lets one method take both header bytes and the body bytes that follow.
		/// </summary>
		void ProcessData(int op, byte[] data, bool endofheaders);
	}
}
