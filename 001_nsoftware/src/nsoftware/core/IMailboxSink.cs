/*
 * Declares an internal contract for mailbox work. It has three matched sets of report, update and
 * query: single values, entries and pairs. A message receiver and an Execute that carries
 * credentials, a command, fetch offset and length, options and flags complete it.
 */
namespace nsoftware.core {
	internal interface IMailboxSink {

		void ReportValue(int prop,  nsoftware.core.j2cs.ipw50v val);
		/// <summary>
		/// Entry methods share one shape (prop, val, idx, p1, val2, p2) across report, update and
		/// query, so one routine can serve all three.
		/// </summary>
		void ReportEntry(int prop,  nsoftware.core.j2cs.ipw50v val, int idx, int p1,  nsoftware.core.j2cs.ipw50v val2, int p2);
		/// <summary>
		/// Pair methods put idx last, unlike IPairedValueSink, which puts idx between the two
		/// values. Mixing the two orders swaps fields.
		/// </summary>
		void ReportPair(int prop,  nsoftware.core.j2cs.ipw50v val,  nsoftware.core.j2cs.ipw50v val2, int idx);
		void UpdatePair(int prop,  nsoftware.core.j2cs.ipw50v val,  nsoftware.core.j2cs.ipw50v val2, int idx);
		void UpdateEntry(int prop,  nsoftware.core.j2cs.ipw50v val, int idx, int p1,  nsoftware.core.j2cs.ipw50v val2, int p2);
		void QueryEntry(int prop,  nsoftware.core.j2cs.ipw50v val, int idx, int p1,  nsoftware.core.j2cs.ipw50v val2, int p2);
		/// <summary>
		/// The message arrives as raw bytes with an ipw50v value for session data alongside.
		/// </summary>
		void ReceiveMessage(byte[] message,  nsoftware.core.j2cs.ipw50v sessionsdata);
		void Begin();
		void QueryPair(int prop,  nsoftware.core.j2cs.ipw50v val,  nsoftware.core.j2cs.ipw50v val2, int idx);
		/// <summary>
		/// fetchoff and fetchlen are separate ints, so a partial fetch is described by offset and
		/// length rather than by end position.
		/// </summary>
		void Execute( nsoftware.core.j2cs.ipw50v user,  nsoftware.core.j2cs.ipw50v password,  nsoftware.core.j2cs.ipw50v cmd, int fetchoff, int fetchlen, int options,  nsoftware.core.j2cs.ipw50v lparam, int intflags);
	}
}
