/*
 * Adds two attachment callbacks to IHttpResponseEvents; only the send one returns a value, through
 * LastAttachment.
 */
namespace CadesSigning
{
public interface IMailAttachmentEvents : IHttpResponseEvents
{
    void FireBeforeReceiveAttachment();

    void FireBeforeSendAttachment(bool[] LastAttachment);
}
}
