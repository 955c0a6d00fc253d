/*
 * Extends IChainEvents; the Extract and DestFile arrays let the implementer steer each file.
 */
namespace Collections {
	public interface IContainerEvents: IChainEvents  {
		void FireContainerLoaded(bool[] Cancel);
		void FireFileExtractionStart(string Filename, long FileSize, string ModDate, bool[] Extract, string[] DestFile);
	}
}
