/*
 * Seven formats with explicit values, from year only (0) to full date and time (6).
 */
namespace SBXMLUtils {
public enum TSBXMLDateTimeFormat : int {
	xdfYear = 0,
	xdfYearMonth = 1,
	xdfFullDate = 2,
	xdfDateHoursMinutes = 3,
	xdfDateTimeWithSeconds = 4,
	xdfDateTimeWithSecondFraction = 5,
	xdfFullDateTime = 6,
}

}
