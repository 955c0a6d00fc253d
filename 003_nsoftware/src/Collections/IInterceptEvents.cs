/*
 * Declares a single callback passing an integer operation id, a string id and an object.
 */
namespace Collections {
public interface IInterceptEvents {
	void FireSupercoreIntercept(int OpId, string Id, object Obj);
}

}
