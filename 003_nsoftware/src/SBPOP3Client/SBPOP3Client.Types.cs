// Written from the callers: the unit's enums, the message-size record and the event delegates, absent from
// every file of the repo. Only the members TElPOP3Client and Core/Pop3Session.cs name.
namespace SBPOP3Client
{
	public enum TSBPOP3State
	{
		popAuthorization,
		popTransaction,
		popUpdate
	}

	public enum TSBPOP3AutoCAPAMode
	{
		capaNone,
		capaOnConnect,
		capaOnLogin,
		capaBoth
	}

	public enum TSBPOP3LogDirection
	{
		popSent,
		popReceived
	}

	// Index and size of a message as the LIST command reports them.
	public struct TSBPOP3MessageSize
	{
		public int Index;
		public long Size;
	}

	public delegate void TSBPOP3LogEvent(object Sender, TSBPOP3LogDirection Direction, string Info);

	public delegate void TSBPOP3TextLineEvent(object Sender, string Line);

	public delegate void TSBPOP3MessageIdEvent(object Sender, int Index, string ID);

	public delegate void TSBPOP3MessageSizeEvent(object Sender, int Index, long Size);
}
