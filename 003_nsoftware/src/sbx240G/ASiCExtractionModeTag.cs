/*
 * Empty class whose only content is a YK attribute carrying the name ASiCExtractionMode.
 */
namespace sbx240G {
	[YK("ASiCExtractionMode")]
	public class ASiCExtractionModeTag
	{
	}
}
