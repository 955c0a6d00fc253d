/*
 * Declares an internal contract for executed operations. It covers indexed and plain value
 * callbacks, data chunks with an end-of-headers flag, and an operation runner.
 */
namespace nsoftware.core {
	internal interface IExecSink {

		void ReportIndexedValue(int prop, int idx,  nsoftware.core.j2cs.ipw50v val);
		/// <summary>
		/// execFlags is passed by reference, so changes to its elements are shared with the caller.
		/// </summary>
		void SetExecFlags(bool[] execFlags);
		void ProcessData(int op, byte[] data, bool endOfHeaders);
		/// <summary>
		/// UpdateIndexedValue takes (prop, idx, val), the same order as ReportIndexedValue here.
		/// </summary>
		void UpdateIndexedValue(int prop, int idx,  nsoftware.core.j2cs.ipw50v val);
		void ReportValue(int prop,  nsoftware.core.j2cs.ipw50v val);
		void RunOperation(int op);
	}
}
