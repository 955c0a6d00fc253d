/*
 * Extends IHttpEvents with a callback passing the number of bytes needed.
 */
namespace Collections {
	public interface IDynamicDataEvents: IHttpEvents  {
		void FireDynamicDataNeeded(int BytesNeeded);
	}
}
