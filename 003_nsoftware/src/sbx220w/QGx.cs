/*
 * Pumps one open WebSocket connection on a background thread. Execute fires connect, then polls
 * the socket without blocking and lets the client process data, sleeping 50 ms when nothing is
 * readable, until the thread is terminated, the socket leaves the connected state or a read fails.
 * It then sends a close, keeps processing until the close completes, closes the socket, frees the
 * client and fires disconnect. FreeOnTerminate means the thread object frees itself once Execute
 * ends.
 */
using System;

namespace sbx220w
{
	public class QGx : SBThreading.TElThread
	{
		/// <summary>
		/// Socket State value that both loops compare against to decide whether to keep reading.
		/// </summary>
		private const int ConnectedSocketState = 4;

		private SBWebSocketClient.TElWebSocketClient client;

        private SBSocket.TElSocket socket;
        private QGi handler;

		protected override void Execute()
		{
			try
			{
			if (this.handler != null)
				this.handler.FireConnect();
			while (!this.Terminated && this.socket.State == ConnectedSocketState)
			{
				try
				{
					// CanReceive(0) does not wait, so the 50 ms sleep is what keeps the loop from
					// spinning while idle.
					if (this.socket.CanReceive(0))
                        this.client.DataAvailable();
					else System.Threading.Thread.Sleep(50);
				}
				catch (System.Exception)
				{
                    // Any read error ends the loop and goes on to the close sequence instead of
                    // ending the thread.
                    break;
				}
				
			}
			try 
			{
				// Close(false) starts the closing handshake; the loop below keeps processing
				// incoming data until the client stops being Active or the socket drops.
				this.client.Close(false);
                while (this.client.Active && this.socket.State == ConnectedSocketState)
                    this.client.DataAvailable();
                this.socket.Close(false);	

			}
			catch (System.Exception)
			{

			}
			}
			finally
			{
				// The finally block runs even if the close sequence throws, so the client is
				// always released and FireDisconnect always fires.
				object tmp0 = this.client;
				zE.J(ref tmp0);
				this.client = (SBWebSocketClient.TElWebSocketClient)tmp0;
			
				if (this.handler != null)
					this.handler.FireDisconnect();
			}

		}
		
		/// <summary>
		/// QGD.a calls Resume right after construction, and the thread starts reading only then.
		/// </summary>
		public QGx(SBWebSocketClient.TElWebSocketClient WSClient, SBSocket.TElSocket Conn, QGi Handler) : base(true)
		{
			this.client = WSClient;
			this.socket = Conn;	
			this.handler = Handler;
			this.FreeOnTerminate = true;
			
		}

        public override SBThreading.TElThread.MetaClass GetMetaClass () {
            return wO.y;
        }

        public class wO : SBThreading.TElThread.MetaClass {
            internal static readonly wO y;

            static wO () {y= new wO();}

            public wO () {}

            public override System.Type get_ActualType() {
                return typeof(QGx);
            }
        }
	}
}
