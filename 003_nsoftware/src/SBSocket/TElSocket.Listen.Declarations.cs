// Minimal declaration (issue 21): only the listening members the browser redirect receiver of SBSimpleOAuth2 names. The
// socket's listening side is absent from the first commit: the binding is held, binding raises "unsupported".
namespace SBSocket
{
	public partial class TElSocket
	{
		TElClientSocketBinding FListenBinding = new TElClientSocketBinding();
		public TElClientSocketBinding ListenBinding { get { return FListenBinding; } }

		public int Bind()
		{
			throw new EElSocketError("Listening sockets are not supported");
		}

		public int Listen()
		{
			throw new EElSocketError("Listening sockets are not supported");
		}

		public bool CanAccept(int Timeout)
		{
			return false;
		}

		public int Accept(int Timeout)
		{
			throw new EElSocketError("Listening sockets are not supported");
		}
	}
}
