/*
 * Declares a synchronize hook and an element report carrying id, name, value and untyped event
 * data.
 */
namespace nsoftware.core {
	internal interface IElementSink {

		void Synchronize( nsoftware.core.j2cs.ipw50v sync);
		/// <summary>
		/// warp is an array passed by reference, so an implementer can set its flags for the caller
		/// to read afterwards.
		/// </summary>
		void ReportElement(object eventData,  nsoftware.core.j2cs.ipw50v id,  nsoftware.core.j2cs.ipw50v name,  nsoftware.core.j2cs.ipw50v value, bool[] warp);
	}
}
