using System.Threading;

// Written from their callers: the SBIMAPClient unit's IDLE helpers (RFC 2177), absent from every file of the
// repo. TElIMAPClient.IdleStart sends IDLE and starts both; IdleStop sends DONE, stops the timer and waits for the reader.
namespace SBIMAPClient
{
	// Reads the server's lines while IDLE runs and reports each EXISTS/EXPUNGE/FETCH to OnIdle; it ends with the tagged
	// reply that answers DONE (or when the connection fails).
	public class TElIMAPIdleThread : SBBaseClasses.TSBDisposableBase
	{
		protected internal TElIMAPClient FClient;
		protected internal Thread FThread;

		public TElIMAPIdleThread(TElIMAPClient Client) : base()
		{
			FClient = Client;
		}

		protected internal void Execute()
		{
			try
			{
				while (true)
				{
					TElIMAPIdleUpdate Update = new TElIMAPIdleUpdate();
					try
					{
						TSBIMAPToken Token = FClient.ReceiveResponse(Update);
						if (Token == TSBIMAPToken.imapOkFinalToken)
							break;
						if (Token != TSBIMAPToken.imapContinueToken)
						{
							Update.Token = Token;
							Update.MailBoxState.CopyFrom(FClient.FMailBoxState);
							FClient.DoOnIdle(Update);
						}
					}
					finally
					{
						Update.Destroy();
					}
				}
			}
			catch (System.Exception)
			{
				// The connection failed or was closed: IDLE is over.
			}
		}

		public void Start()
		{
			FThread = new Thread(Execute);
			FThread.IsBackground = true;
			FThread.Start();
		}

		public void WaitStop()
		{
			if (FThread != null && FThread != Thread.CurrentThread)
				FThread.Join();
			FThread = null;
		}
	}

	// Restarts IDLE when IdleTimeout seconds have passed (servers drop an IDLE older than 30 minutes).
	public class TElIMAPTimeoutThread : SBBaseClasses.TSBDisposableBase
	{
		protected internal TElIMAPClient FClient;
		protected internal Timer FTimer;

		public TElIMAPTimeoutThread(TElIMAPClient Client) : base()
		{
			FClient = Client;
			FTimer = new Timer(Elapsed, null, Timeout.Infinite, Timeout.Infinite);
		}

		protected internal void Elapsed(object State)
		{
			try
			{
				if (FClient.FIdleActive)
					FClient.IdleStart(false, false);
			}
			catch (System.Exception)
			{
			}
		}

		public void Start()
		{
			FTimer.Change(FClient.FIdleTimeout * 1000L, Timeout.Infinite);
		}

		public void Stop()
		{
			FTimer.Change(Timeout.Infinite, Timeout.Infinite);
		}

		public override void Destroy()
		{
			FTimer.Dispose();
			base.Destroy();
		}
	}
}
