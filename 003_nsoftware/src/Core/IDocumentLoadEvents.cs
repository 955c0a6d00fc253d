/*
 * Adds a document-loaded callback, with a writable Cancel array, to the chain-element callbacks.
 */
using System.Runtime.CompilerServices;
namespace Core {
	 public interface IDocumentLoadEvents : IChainElementEvents {
		void FireDocumentLoaded(bool[] Cancel);
	}
}
