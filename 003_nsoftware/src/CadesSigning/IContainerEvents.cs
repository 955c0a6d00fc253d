/*
 * Extends IChainElementStoreEvents with a loaded notice and per-file extraction choices returned
 * through the Extract and DestFile arrays.
 */
namespace CadesSigning
{
    public interface IContainerEvents : IChainElementStoreEvents
    {

        void FireContainerLoaded(bool[] Cancel);

        void FireFileExtractionStart(string Filename, long FileSize, string ModDate, bool[] Extract, string[] DestFile);
    }

};
