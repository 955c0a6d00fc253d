/*
 * Runs a WebSocket server on the inherited HTTPS server u. Ih turns on WebSocket support when the
 * listener is created, and Is attaches u's open, close, pong, text, binary, authentication and
 * request events, each forwarded to the handler ejn that kG captures. Open and close are reported
 * as notifications whose data is a semicolon-separated list of key=value pairs. Plain HTTP
 * requests reach FireGetRequest only for GET; other methods get status 405. The send and ping
 * methods address a client by connection id and call the inherited Q first.
 */
using System;

namespace sbx220w
{
	internal sealed class QGp { public string R; public string B; public string y; public string A; }

	internal sealed class QGs { public int G; public int v; public string y; public string Q; }

	internal sealed class QGm { public int y; public string B; public string V; public string R; }

	internal sealed class QGE { public int y; public int Q; public string ekv; public string ekw; }
	
	/// <summary>
	///   The WebSocketServer component is a (secure) WebSocket server.
	/// </summary>
	public class QGL : xv
	{
		public class wn : xv.Gp {
			internal static readonly QGL.wn y;
			static wn() { y = new QGL.wn(); }
			public wn() {}
			public override System.Type Lr() { return typeof(QGL); }
			public override Object kF(Object z, Object zG) { return new QGL(z, zG); }
			public override void IF() { base.IF(); }
			public override void Lz() { base.Lz(); }
		}
	
	#region Internal Methods
	/// <summary>
	/// A pong from the client with this ConnectionId is reported as a keep-alive response.
	/// </summary>
	protected void kz(Object sender, Int64 ConnectionId)
	{
		if (ejn != null)
			((QGb) (Object) ejn).FireKeepAliveResponse(ConnectionId);
	}
	
	protected void S(Object sender, Int64 ConnectionId, String Data, Boolean isUTF8) 
	{		
		if (ejn != null)
			((QGb) (Object) ejn).FireTextData(ConnectionId, Data, isUTF8); 
	}
	
	protected void H(Object sender, Int64 ConnectionId, byte[] Data, Boolean isUTF8) 
	{
		if (ejn != null)
			((QGb) (Object) ejn).FireBinaryData(ConnectionId, Data, isUTF8); 
	}
	
	/// <summary>
	/// Example data for connection 7 with query "a=1":
	/// "ConnectionId=7;QueryString=a=1;Key=...;SubProtocol=...;Extensions=...", with the id
	/// formatted by zE.Gv; values are not escaped, so a ';' inside them is not distinguishable from
	/// a separator.
	/// </summary>
	protected void S(Object sender, Int64 ConnectionId, SBWebSocketServer.TElWebSocketServer Request) 
	{
		if (ejn != null)
			ejn.FireNotification("Open", "ConnectionId=" + zE.Gv(ConnectionId) + ";QueryString=" + Request.PeerQueryString + ";Key=" + Request.PeerKeyStr + ";SubProtocol=" + Request.PeerSubProtocolStr + ";Extensions=" + Request.PeerExtensionsStr); 
	}
 
	/// <summary>
	/// isCloseFrame and CloseCode are not passed on; the notification carries only the connection
	/// id.
	/// </summary>
	protected void K(Object sender, Int64 ConnectionId, Boolean isCloseFrame, Int32 CloseCode)
	{
		if (ejn != null)
			ejn.FireNotification("Close", "ConnectionId=" + zE.Gv(ConnectionId)); 
	}
 
	/// <summary>
	/// WebSocket support is enabled on u each time a listener is created, after the base has built
	/// it.
	/// </summary>
	protected override SBSSLServer.TElSimpleSSLServer Ih()
	{
		SBSSLServer.TElSimpleSSLServer listener = base.Ih();
		
		this.u.AllowWebSockets = true;
		
		return listener;
	}		
	
	/// <summary>
	/// Only a QGb sender is stored; the forwarders cast ejn back to QGb.
	/// </summary>
	protected override void kG(Object sender, Object EventsHandler)
	{
		if (sender is QGb)
			this.ejn = (QGb) sender;
	}
	
	
	/// <summary>
	/// Both S overloads are bound here; the delegate type picks the open-connection one or the
	/// text-data one by signature.
	/// </summary>
	protected override  void Is()
	{
		this.u.OnWebSocketOpenConnection += new SBHTTPSServer.TSBSimpleHTTPSWSOpenConnectionEvent(this.S);
		this.u.OnWebSocketCloseConnection += new SBHTTPSServer.TSBSimpleHTTPSWSCloseConnectionEvent(this.K);
		this.u.OnWebSocketPong += new SBHTTPSServer.TSBSimpleHTTPSWSPongEvent(this.kz);
		this.u.OnWebSocketTextData += new SBHTTPSServer.TSBSimpleHTTPSWSTextDataEvent(this.S);
		this.u.OnWebSocketBinaryData += new SBHTTPSServer.TSBSimpleHTTPSWSBinaryDataEvent(this.H);
		this.u.OnAuthAttempt += new SBHTTPSServer.TSBSimpleHTTPSServerAuthAttemptEvent(this.F);
		this.u.OnRequest += new SBHTTPSServer.TSBSimpleHTTPSServerRequestEvent(this.e);
	}
	/// <summary>
	/// Accept is boxed into an array so the handler can change it, then unboxed; with no handler
	/// the value comes back unchanged.
	/// </summary>
	protected override void F(Object sender, Int64 ConnectionId, String Username, String Password, String SASLMechanism, String HashAlgorithm, String Data, ref Boolean Accept)
	{
		Boolean[] argAccept = zE.GP(Accept);
		if (ejn != null)
			((QGb) (Object) ejn).FireAuthAttempt(ConnectionId, Username, Password, SASLMechanism, HashAlgorithm, Data, argAccept); 
		Accept = zE.GQ(argAccept);
	}

	/// <summary>
	/// With no handler, Handled is returned unchanged and non-GET requests get no 405.
	/// </summary>
	protected override   void e(Object sender, Int64 ConnectionId, SBHTTPSServer.TElHTTPServerRequestParams Request, SBHTTPSServer.TElHTTPServerResponseParams Response, ref Boolean Handled)
	{
		Boolean[] argHandled = zE.GP(Handled);
		if (ejn != null)
		{
			
			if (Request.Method == SBHTTPSServer.THTTPMethod.hmGET)
				((QGb) (Object) ejn).FireGetRequest(ConnectionId, Request.URL, argHandled); 
			else
			{
					// Any method other than GET is answered with 405 and marked handled, so the
					// handler never sees it.
					Response.StatusCode = 405;
					argHandled = zE.GP(true);
			}
		}
		Handled = zE.GQ(argHandled);
	}  
	/// <summary>
	/// The base getter is called, but this override returns null for every name.
	/// </summary>
	protected override String km(String aP)
	{
		base.km(aP);

		
		String S = default(String);
		
		return S;
	}

	
	protected override void z(String aP, String mo)
	{
		base.z(aP, mo);		
	}

	#endregion

	#region Public Methods
	/// <summary>
	/// Initializes the class.
	/// </summary>
	public QGL(object z, object zG) : base(z, zG)
	{
	}
	

	/// <summary>
	/// Releases all resources used by this object.
	/// </summary>
	public override void Lu()
	{
		base.Lu();
	}
	
	/// <summary>
	/// The hook tag is raised with ejl before the base starts the server.
	/// </summary>
	public override void Iw()
	{
		this.l(0,"CWebSocketServer.BeforeStartServer.HTTPSServer", this.ejl);		
		base.Iw();
	}

	/// <summary>
	/// The hook tag is raised before the base stops the server, while the server object still
	/// exists.
	/// </summary>
	public override void Ie()
	{
		this.l(0,"CWebSocketServer.BeforeStopServer.HTTPSServer", this.ejl);
		base.Ie();
	}
	
	/// <summary>
	/// Send errors for an unknown or closed connection are passed to Qys.H.
	/// </summary>
	public override void kc (Int64 ConnectionId, String Text)
	{
		this.Q();

		try
		{
			this.u.SendWSText(ConnectionId,Text);
		}
		catch(Exception E)
		{
			Qys.H(E,"Failed to send data");
		}
	}

	
	public override void kq (Int64 ConnectionId, byte[] Data)
	{
		this.Q();

		try
		{
			this.u.SendWSData(ConnectionId, Data);
		}
		catch(Exception E)
		{
			Qys.H(E,"Failed to send data");
		}
	}

	/// <summary>
	/// Returns true once the ping is handed to u; x is false only if Qys.H returns instead of
	/// throwing.
	/// </summary>
	public override Boolean Lj(Int64 ConnectionId)
	{
		this.Q();
		Boolean x;
		try
		{
			this.u.SendWSPing(ConnectionId);
			x = true;
		}
		catch(Exception E)
		{
			x = false;
			Qys.H(E,"Failed to send data");
		}
		return x;
	}
	
	public override zp.GL Ly()
	{
		return QGL.wn.y;
	}
	#endregion
	}
}
