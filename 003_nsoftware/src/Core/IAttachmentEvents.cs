// Written from its callers (absent from the first commit): the attachment events Core.SoapClient raises on a sink
// (the SOAPClient component), on top of the HTTP client events.
namespace Core
{
	public interface IAttachmentEvents : IHttpClientEvents
	{
		void FireBeforeReceiveAttachment();
		void FireBeforeSendAttachment(bool[] LastAttachment);
	}
}
