/*
 * Opens a WebSocket connection through the inherited HTTPS client djl and hands the open
 * connection to a QGx thread that reads from it in the background. Iv hooks djl so that, before
 * djl uses a WebSocket client, Q(sender, WSCLient, HTTPSClient) attaches pong, text and binary
 * handlers; these and the TLS callbacks are forwarded to the handler captured in kv. The ekz field
 * serves as the connected flag: sends and pings require it, and Q() terminates and clears it on
 * disconnect, on a failed connect and in Lu.
 */
using System;

namespace sbx220w
{
	/// <summary>
	///   The WebSocketClient component is a (secure) WebSocket client.
	/// </summary>
	public class QGD : Em
	{
		public class wG : Em.Ob {
			internal static readonly QGD.wG y;
			static wG() { y = new QGD.wG(); }
			public wG() {}
			public override System.Type Lr() { return typeof(QGD); }
			public override Object kF(Object z, Object zG) { return new QGD(z, zG); }
		}
		private QGi handler;

		protected SBWebSocketClient.TElWebSocketClient A;
		protected SBSocket.TElSocket F;			
		protected QGx ekz;
		#region Internal Methods
		/// <summary>
		/// Passes the Accept array through to the handler, so the handler's choice reaches the
		/// caller; with no handler the array is left as given.
		/// </summary>
		protected override void P(String HostName, String Base64CertificateData, Boolean[] Accept)
		{
			
            if (this.handler != null)
                this.handler.FireTLSCertValidate(HostName, Base64CertificateData, Accept);
		}

		protected override void v(String Algorithm, String HashAlgorithm, String B64Hash, String rsaHashOID, String[] Signature)
		{
            if (this.handler != null)
                this.handler.FireExternalSign(Algorithm, HashAlgorithm, B64Hash, rsaHashOID, Signature); 
            
		}

        protected void S(Object sender)
        {
            if (this.handler != null)
                this.handler.FireKeepAliveResponse();
        }

        protected void l(Object sender, String Data, bool isUTF8)
        {
            if (this.handler != null)
                this.handler.FireTextData(Data, isUTF8);

        }
        protected void o(Object sender, byte[] Data, bool isUTF8)
        {
            if (this.handler != null)
                this.handler.FireBinaryData(Data, isUTF8);
        }

        /// <summary>
        /// Runs before djl uses the WebSocket client, so the frame events are wired before any data
        /// can arrive.
        /// </summary>
        protected void Q(Object sender, SBWebSocketClient.TElWebSocketClient WSCLient, SBHTTPSClient.TElHTTPSClient HTTPSClient)
        {
            WSCLient.OnPong += new SBWebSocketCommon.TSBWSPongEvent(this.S);
            WSCLient.OnTextData += new SBWebSocketCommon.TSBWSTextDataEvent(this.l);
            WSCLient.OnBinaryData += new SBWebSocketCommon.TSBWSBinaryDataEvent(this.o);
        }

        /// <summary>
        /// Marks every redirection as handled and leaves NewURL as it was passed in.
        /// </summary>
        protected override void e(Object sender, String OldURL, ref String NewURL, ref Boolean Handled)
        {
            Handled = true;
        }
        
        /// <summary>
        /// Clearing ekz after Terminate makes n and the send methods treat the client as
        /// disconnected; calling this again with ekz already null does nothing.
        /// </summary>
        protected void Q()
        {
            if (ekz != null)
            {
                this.ekz.Terminate();
                this.ekz = null;
            }
            
        }
		
		/// <summary>
		/// Only a QGi sender replaces the handler; any other sender leaves the current one in
		/// place.
		/// </summary>
		protected override void kv(Object sender, Object EventsHandler)
		{
			if (sender is QGi) {						
				this.handler = (QGi) sender;
			}
		}

		/// <summary>
		/// Handlers are added on each call, so calling this twice would fire e and Q twice per
		/// event.
		/// </summary>
		protected override void Iv()
		{
            this.U(djl);
			djl.OnRedirection += new SBHTTPSClient.TSBHTTPRedirectionEvent(this.e);
            djl.OnBeforeWebSocketClientUsed += new SBHTTPSClient.TSBHTTPBeforeWebSocketClientUsedEvent(this.Q);
		}

		protected override String km(String aP)
		{
			return base.km(aP);
		}

		protected override void z(String aP, String mo)
		{
			base.z(aP, mo);
		}
		#endregion
		
		#region Public Methods

		public QGD(object z, object zG) : base(z, zG)
		{
		}
		 /// <summary>
		/// Releases all resources used by this object.
		/// </summary>
		public override void Lu()
		{
			this.Q();
			
			base.Lu();
		}

		/// <summary>
		/// Connected only while the reader thread exists and the WebSocket client reports Active.
		/// </summary>
		public bool n ()
		{
			return ekz != null && A != null && A.Active;
		}

		/// <summary>
		/// Resolves WSS URL using HTTPSClient and redirects all the events to the outside.
		/// </summary>
		public void a (String addr)
		{
            // An empty address is reported through zE.R with code 1048577 before any network work.
            if (zE.l(addr))
                zE.R(1048577, "No address specified");
            
			((Ep) this).M();
			try 
			{				
				this.l(0, "CWebSocketClient.BeforeConnect.HTTPSClient", djl);

				// StartWS returns the HTTP status of the upgrade; only 101 Switching Protocols
				// counts as success, and any other code is reported as that code.
				int resultCode = djl.StartWS (addr, out A, out F);
				if (resultCode != 101)
                    zE.R (resultCode, "Connection failed");

				// The thread takes the handler as it is at connect time; a later kv does not reach
				// it.
				ekz = new QGx (A, F, handler);
				ekz.Resume ();
			}
			catch (zi)
			{
				this.Q ();
				throw;
			}
			catch (System.Exception E)
			{
				this.Q ();
				Qys.H(E,"Connection failed");
			}
		}
		/// <summary>
		/// The hook tag is raised before the reader thread is stopped, while djl is still intact.
		/// </summary>
		public void O()
		{
			this.l(0,"CWebSocketClient.BeforeDisconnect.HTTPSClient", djl);
			this.Q ();			
		}
		/// <summary>
		/// Requires a connected reader thread; a send failure is passed to Qys.H.
		/// </summary>
		public void f(String Text)
		{
			if (ekz == null)
				zE.R(1048579,"The client is not connected");

			try
			{						
				A.SendText (Text);
			}
			catch(Exception E)
			{
				Qys.H(E,"Failed to send data");
			}
		}
				
		public void d(byte[] Data)
		{
			if (ekz == null)
				zE.R(1048579, "The client is not connected");

			try				
			{						
				A.SendData (Data);
			}
			catch(Exception E)
			{
				Qys.H (E,"Failed to send data");
			}
		}
		
		/// <summary>
		/// x stays false only when Qys.H returns instead of throwing.
		/// </summary>
		public Boolean f()
		{
			if (ekz == null)
				zE.R(1048579, "The client is not connected");
			Boolean x;
			try
			{
				A.Ping();
                x = true;
            }
			catch (Exception E)
			{
				x = false;
                Qys.H(E,"Failed to send data");
			} 
			return x;			           
		}
		public override zp.GL Ly()
		{
			return QGD.wG.y;
		}
		#endregion
	}
}
