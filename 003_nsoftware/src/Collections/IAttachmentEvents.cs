/*
 * Extends IHttpEvents, so implementers must also supply every HTTP callback.
 */
namespace Collections {
	public interface IAttachmentEvents: IHttpEvents  {
		void FireBeforeReceiveAttachment();
		void FireBeforeSendAttachment(bool[] LastAttachment);
	}
}
