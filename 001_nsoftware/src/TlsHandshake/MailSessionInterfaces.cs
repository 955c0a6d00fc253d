/*
 * Declares five public callback interfaces whose members, going by their parameters, cover message
 * and folder operations, error and DNS reporting, stream writes and outline entries. Each method
 * returns a Task and takes a CancellationToken last, so implementations can be awaited and
 * cancelled. None of the interfaces extends another, so a class may implement any subset.
 */
using System.Threading.Tasks;
using System.Threading;
using nsoftware.Sys.Internal.Public;
using Common;
namespace TlsHandshake
{
    //EventTypes
    
    public interface IMailSession
    {
        Task FetchPartAsync(int messageIndex, string messageId, CancellationToken cancellationToken);
        Task StoreFlagsAsync(int messageIndex, string messageId, string command, CancellationToken cancellationToken);
        Task CopyMessagesAsync(string[] sourceIds, string[] targetIds, CancellationToken cancellationToken);
        Task SelectFolderAsync(string innerParts, CancellationToken cancellationToken);
        /// <summary>
        /// moveHere is a bool[] because async methods cannot declare ref or out parameters. The
        /// handler can set an element that the caller reads after awaiting.
        /// </summary>
        Task AppendMessageAsync(byte[] mime, string from, string sendTo, string cc, bool[] moveHere, CancellationToken cancellationToken);
    }
    public interface EventWriter
    {
        Task OnErrorAsync(int logLevel, string message, CancellationToken cancellationToken);
    }
    public interface IDnsResponseListener
    {
        /// <summary>
        /// This has the same signature as the FireError callbacks in most event interfaces of this
        /// namespace, so one method can serve all of them.
        /// </summary>
        Task FireError(int errorCode, string description, CancellationToken cancellationToken);
        Task FireResponse(int requestId, string domain, string mailServer, int precedence, int timeToLive, int statusCode, string description, bool authoritative, CancellationToken cancellationToken);
    }
    public interface IFlushableStream
    {
        Task WriteBytesAsync(byte[] data, CancellationToken cancellationToken);
        Task WriteThroughAsync(byte[] data, CancellationToken cancellationToken);
        Task ProcessNoOpAsync(int code, string text, CancellationToken cancellationToken);
    }
    public interface IFeedCore
    {
        Task OnOpmlHeaderAsync(string name, string value, CancellationToken cancellationToken);
        Task OnOpmlOutlineAsync(int level, string text, string type, string title, string xmlUrl, string htmlUrl, string description, string language, string version, string otherAttrs, CancellationToken cancellationToken);
    }
}
