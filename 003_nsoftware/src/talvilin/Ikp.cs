/*
 * Adds container-loaded and file-extraction-start calls, with writable skip flag and output path.
 */
namespace talvilin
{

public interface Ikp : IIy
{
	void  FireContainerLoaded(bool[] dnr);
	void  FireFileExtractionStart(string filename, long size, string namePtr, bool[] skipExtraction, string[] outputPath);
}
}
