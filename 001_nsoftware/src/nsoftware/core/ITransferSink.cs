/*
 * Declares an internal contract for transfers. It has value report, update and query, submit,
 * request and transfer entry points, and Begin and End.
 */
namespace nsoftware.core {
	internal interface ITransferSink {

		void Begin();
		void ReportValue(int prop,  nsoftware.core.j2cs.ipw50v val);
		/// <summary>
		/// Submit takes credentials and a data value, all as ipw50v.
		/// </summary>
		void Submit( nsoftware.core.j2cs.ipw50v user,  nsoftware.core.j2cs.ipw50v password,  nsoftware.core.j2cs.ipw50v data);
		/// <summary>
		/// Request passes five ipw50v values, then recovery as an int last.
		/// </summary>
		void Request( nsoftware.core.j2cs.ipw50v user,  nsoftware.core.j2cs.ipw50v password,  nsoftware.core.j2cs.ipw50v db,  nsoftware.core.j2cs.ipw50v timestamp,  nsoftware.core.j2cs.ipw50v quality, int recovery);
		/// <summary>
		/// transferMode sits between user and pass rather than after the credentials, so positional
		/// callers must keep this exact order.
		/// </summary>
		void Transfer( nsoftware.core.j2cs.ipw50v user, int transferMode,  nsoftware.core.j2cs.ipw50v pass,  nsoftware.core.j2cs.ipw50v localfile,  nsoftware.core.j2cs.ipw50v remotefile,  nsoftware.core.j2cs.ipw50v serialNumber,  nsoftware.core.j2cs.ipw50v options);
		void UpdateValue(int prop,  nsoftware.core.j2cs.ipw50v val);
		void End();
		void QueryValue(int prop,  nsoftware.core.j2cs.ipw50v val);
	}
}
