/*
 * Adds WebSocket use to Li. V(address) resets state with b(), asks cth.StartWS to upgrade the
 * connection, which fills A and E, and requires status 101 before storing a new ZM built from them
 * in F and resuming it. The send and ping methods treat a non-null F as connected, and Q
 * terminates and clears F on failure, disconnect and SU. Pong, text and binary events from the
 * WebSocket client are forwarded to R, which CC sets from a Zg owner.
 */
namespace sbx200d
{
	using System;
	
	public partial class ZZ : Li
	{
		protected void h(object _)
		{
			if (R != null)
				R.FireKeepAliveResponse();
		}
		
		protected void X(object __, string data, bool lastPart)
		{
			if (R != null)
				R.FireTextData(data, lastPart);
		}
		
		protected void O(object __, byte[] data, bool lastPart)
		{
			if (R != null)
				R.FireBinaryData(data, lastPart);
		}
		
		/// <summary>
		/// Attached through OnBeforeWebSocketClientUsed, so these three handlers are hooked to each
		/// WebSocket client cth is about to use.
		/// </summary>
		protected void L(object _, SBWebSocketClient.TElWebSocketClient websocketClient, SBHTTPSClient.TElHTTPSClient httpsClient)
		{
			websocketClient.OnPong += new SBWebSocketCommon.TSBWSPongEvent(h);
			websocketClient.OnTextData += new SBWebSocketCommon.TSBWSTextDataEvent(X);
			websocketClient.OnBinaryData += new SBWebSocketCommon.TSBWSBinaryDataEvent(O);
		}
		
		/// <summary>
		/// Always allows redirection and raises no event.
		/// </summary>
		protected override void M(object __, string host, ref string address, ref bool allow)
		{
			allow = true;
		}
		
		protected void Q()
		{
			if (F != null)
			{
				F.Terminate();
				F = null;
			}
			
		}
		
		/// <summary>
		/// Stores a Zg owner in R and does not call the Li or LP versions.
		/// </summary>
		protected override void CC(object c, object ACreator)
		{
			if (c is Zg)
				R = (Zg)(c);
		}
		
		/// <summary>
		/// Does not call base.SJ, so besides w(cth) only the redirection and WebSocket hooks are
		/// attached.
		/// </summary>
		protected override void SJ()
		{
			ZZ _ = this;
			_.w(_.cth);
			_.cth.OnRedirection += new SBHTTPSClient.TSBHTTPRedirectionEvent(((ZZ)this).M);
			_.cth.OnBeforeWebSocketClientUsed += new SBHTTPSClient.TSBHTTPBeforeWebSocketClientUsedEvent(L);
		}
		
		public bool V()
		{
			return F != null && A != null && A.Active;
		}
		
		protected override string Cv(string PropName)
		{
			ZZ _ = this;
			string Result;
			Result = base.Cv(PropName);
			return Result;
		}
		
		protected override void G(string PropName, string Value)
		{
			base.G(PropName, Value);
		}
		
		public ZZ(object AOwner, object ACreator) : base(AOwner, ACreator)
		{
		}
		
		public override void SU()
		{
			ZZ _ = this;
			_.Q();
			base.SU();
		}
		
		public void V(string address)
		{
			ZZ _ = this;
			if (ga.f(address))
				ga.I(1048577, "No address specified");
			
			_.b();
			int response;
			try
			{
				_.P(0, "CWebSocketClient.BeforeConnect.HTTPSClient", cth);
				response = cth.StartWS(address, out A, out E);
				// 101 is the HTTP Switching Protocols status; any other status goes to ga.I with
				// that status as the code.
				if (response != 101)
					ga.I(response, "Connection failed");
				F = new ZM(A, E);
				F.Resume();
			}
			catch (gY)
			{
				// A gY is rethrown unchanged after cleanup, while any other exception is passed to
				// Cj.s with "Connection failed".
				_.Q();
				throw;
			}
			catch (Exception E1)
			{
				_.Q();
				Cj.s(E1, "Connection failed");
			}
			
		}
		
		public void u()
		{
			ZZ _ = this;
			_.P(0, "CWebSocketClient.BeforeDisconnect.HTTPSClient", cth);
			_.Q();
		}
		
		public void b(string data)
		{
			if (F == null)
				ga.I(1048579, "The client is not connected");
			
			try
			{
				A.SendText(data);
			}
			catch (Exception E)
			{
				Cj.s(E, "Failed to send data");
			}
			
		}
		
		public void X(byte[] data)
		{
			if (F == null)
				ga.I(1048579, "The client is not connected");
			
			try
			{
				A.SendData(data);
			}
			catch (Exception E)
			{
				Cj.s(E, "Failed to send data");
			}
			
		}
		
		/// <summary>
		/// Returns true once A.Ping() succeeds; after a failure, false is returned only if Cj.s
		/// returns.
		/// </summary>
		public bool f()
		{
			if (F == null)
				ga.I(1048579, "The client is not connected");
			
			bool Result;
			try
			{
				A.Ping();
				Result = true;
			}
			catch (Exception E)
			{
				Result = false;
				Cj.s(E, "Failed to send data");
			}
			
			return Result;
		}
		
		public override Zx.VO Sl()
		{
			return ZZ.Vq.V;
		}
		
		public partial class Vq : Li.VI
		{
			static Vq()
			{
				V = new ZZ.Vq();
			}
			
			public Vq() : base()
			{
			}
			
			public override Type SW()
			{
				return typeof(ZZ);
			}
			
			public override Object O(Object AOwner, Object ACreator)
			{
				return new ZZ(AOwner, ACreator);
			}
		}
	}
}
