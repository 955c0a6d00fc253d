/*
 * Adds two attachment callbacks to gu; the send one takes a writable bool[].
 */
namespace talvilin
{

public interface IaE : gu
{
 	void FireBeforeReceiveAttachment();
	void FireBeforeSendAttachment(bool[] Send);
}
}
