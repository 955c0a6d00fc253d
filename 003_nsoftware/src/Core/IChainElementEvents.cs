/*
 * Adds a callback for storing a chain element's body to the inherited signature-validation
 * callbacks.
 */
using System.Runtime.CompilerServices;
namespace Core {
	 public interface IChainElementEvents : ISignatureValidationEvents2 {
		void FireChainElementStore(int ElementKind, byte[] Body, string[] URI);
	}
}
