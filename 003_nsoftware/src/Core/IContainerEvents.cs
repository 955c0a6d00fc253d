/*
 * Adds container-loaded and file-extraction callbacks to the chain-element callbacks. Cancel,
 * Extract and DestFile are arrays the implementer can write into.
 */
using System.Runtime.CompilerServices;
namespace Core {
	 public interface IContainerEvents : IChainElementEvents {
		void FireContainerLoaded(bool[] Cancel);
		void FireFileExtractionStart(string Filename, long FileSize, string ModDate, bool[] Extract, string[] DestFile);
	}
}
