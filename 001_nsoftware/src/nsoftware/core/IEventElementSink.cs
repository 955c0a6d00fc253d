/*
 * Declares element reports tagged by property id, plus plain value reports.
 */
namespace nsoftware.core {
	internal interface IEventElementSink {

		/// <summary>
		/// Same as IElementSink.ReportElement with a leading prop id; the bool array again lets
		/// flags flow back to the caller.
		/// </summary>
		void ReportElement(int prop, object eventData,  nsoftware.core.j2cs.ipw50v id,  nsoftware.core.j2cs.ipw50v name,  nsoftware.core.j2cs.ipw50v value, bool[] warp);
		void ReportValue(int prop,  nsoftware.core.j2cs.ipw50v val);
	}
}
