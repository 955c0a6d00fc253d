/*
 * Declares one callback that passes the sender and a System.IO Stream carrying the response.
 */
using System.IO;

namespace SBKMIPTransports
{
    public delegate void TSBKMIPGetResponseEvent(object Sender, Stream Response);
}
