/*
 * Extends the Core ISignatureValidationEvents contract with a cancellable loaded callback.
 */
using Core;
namespace Collections {
	public interface ILoadEvents: ISignatureValidationEvents  {
		void FireLoaded(bool[] Cancel);
	}
}
