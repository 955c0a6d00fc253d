/*
 * Newsgroup client callbacks over ISslEvents: group listings with article range and posting flag,
 * article overviews, header search hits, headers, protocol trace, transfers with an end-of-line
 * flag, and errors. Article numbers, sizes and line counts are long, so values beyond the int
 * range fit.
 */
namespace TlsHandshake{
public interface INewsEvents:ISslEvents{void FireConnectionStatus(string connectionEvent ,int statusCode ,string description);void FireGroupList(string group
 ,long firstArticle ,long lastArticle ,bool canPost);void FireGroupOverview(long articleNumber ,string subject ,string from ,string articleDate
 ,string messageId ,string references ,long articleSize ,long articleLines ,string otherHeaders);void FireGroupSearch(long articleNumber ,string
 header);void FireHeader(string field ,string value);void FirePITrail(int direction ,string message);void FireStartTransfer(int direction);
void FireTransfer(int direction ,long bytesTransferred ,int percentDone ,byte[] text ,bool EOL);void FireEndTransfer(int direction);void FireError
(int errorCode ,string description);}}
