/*
 * Declares one callback that receives a URL plus request and reply streams and reports through ref
 * Succeeded.
 */
using System.IO;
using SBOCSPClient;

namespace SBOCSPClient
{
    public delegate void TSBOCSPValidationNeededEvent(object Sender, string URL, Stream RequestStream, Stream ReplyStream, ref bool Succeeded);
}
