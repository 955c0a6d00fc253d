/*
 * Adds a request for BytesNeeded more data to the HTTP response events.
 */
namespace CadesSigning
{
    public interface IStreamingHttpEvents : IHttpResponseEvents
    {

        void FireDynamicDataNeeded(int BytesNeeded);
    }

};
