/*
 * Adds container-load and per-file extraction callbacks on top of IDocumentEvents, answered
 * through arrays.
 */
namespace App.OfficeEncryption {
public interface IContainerEvents : IDocumentEvents {
	void FireContainerLoaded(bool[] Cancel);
	void FireFileExtractionStart(string Filename, long FileSize, string ModDate, bool[] Extract, string[] DestFile);
}

} // end of namespace App.OfficeEncryption
