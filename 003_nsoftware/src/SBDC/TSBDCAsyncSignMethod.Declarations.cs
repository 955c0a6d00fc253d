// Minimal declaration: the distributed-signing method the PDF document names as SBDC.TSBDCAsyncSignMethod
// (the same values as Messaging/Messaging.cs's copy, which the message signer uses).
namespace SBDC
{
	public enum TSBDCAsyncSignMethod
	{
		asmPKCS1 = 0,
		asmPKCS7 = 1
	}
}
