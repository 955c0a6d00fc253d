/*
 * Adds a chain-element store callback to the ISignatureValidationEvents contract from Core.
 */
using Core;
namespace Collections {
	public interface IChainEvents: ISignatureValidationEvents  {
		void FireChainElementStore(int ElementKind, byte[] Body, string[] URI);
	}
}
