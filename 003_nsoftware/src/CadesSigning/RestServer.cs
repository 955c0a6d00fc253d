/*
 * Extends RestServerBase so that HTTP requests with custom methods can reach a sink. CreateServer
 * turns on AllowCustomRequests, and the request callback sends hmCustom requests to the sink set
 * by SetRequestSink while passing all others to the base handler. Starting and stopping run named
 * hooks on FServer before the base class acts, and SendJson and SendXml fix the content type for
 * _hfc.
 */
namespace CadesSigning
{
  using nsoftware.SecureBlackbox;
  using System;

  public class RestServer : RestServerBase
  {
		public RestServer(object maker, object enclosingClass) : base(maker, enclosingClass)
		{
		}

		/// <summary>
		/// AllowCustomRequests is set on FHTTPSServer after base.CreateServer returns, and the
		/// base's server object is returned unchanged.
		/// </summary>
		protected internal override SBSSLServer.TElSimpleSSLServer CreateServer()
		{
			SBSSLServer.TElSimpleSSLServer localTElCustomSimpleSSLServer = base.CreateServer();
			FHTTPSServer.AllowCustomRequests = true;
			
			return localTElCustomSimpleSSLServer;
    }

    /// <summary>
    /// The sink is stored only when the first argument implements IConnectedExternalSignEvents;
    /// otherwise CustomSink keeps its earlier value.
    /// </summary>
    protected internal override void SetRequestSink(object a, object b)
    {
      if (a is IConnectedExternalSignEvents)
      {
        CustomSink = a as IServerEvents3;
      }
    }

    protected internal override void InitializeServer()
    {
      base.InitializeServer();
    }

    /// <summary>
    /// A custom-method request is handled here only when a sink is set. The Handled flag goes to
    /// FireCustomRequest as the array from _TxB and comes back through _g1A, and the Response
    /// object is not touched. Everything else, including custom methods with no sink, falls through
    /// to the base.
    /// </summary>
    protected internal override void tsbsimpleHttpsServerRequestEventCallback(object Sender, long ConnectionId, SBHTTPSServer.TElHTTPServerRequestParams Request, SBHTTPSServer.TElHTTPServerResponseParams Response, ref bool Handled)
    {
      if ((CustomSink != null) && (Request.Method == SBHTTPSCommon.TSBHTTPMethod.hmCustom)){
        bool[] arrayOfBool = ErrorUtils._TxB(Handled);
        ((IConnectedExternalSignEvents)CustomSink).FireCustomRequest(ConnectionId, Request.URL, Request.CustomMethod, arrayOfBool);
        Handled = ErrorUtils._g1A(arrayOfBool);
      }
      else
        base.tsbsimpleHttpsServerRequestEventCallback(Sender, ConnectionId, Request, Response, ref Handled);
    }

    public override void Dispose()
    {
      base.Dispose();
    }

    public static void Enable()
    {
      ActivateFactory(RestServerFactory.Instance);
    }

    public static void Disable()
    {
      DeactivateFactory(RestServerFactory.Instance);
    }

    public override void StartServer()
    {
      RestServer localTSecureBlackbox = this;
      localTSecureBlackbox._6H(0, "CRESTServer.BeforeStartServer.HTTPSServer", FServer);
      base.StartServer();
    }

    public override void StopServer()
    {
      RestServer localTSecureBlackbox = this;
      localTSecureBlackbox._6H(0, "CRESTServer.BeforeStopServer.HTTPSServer", FServer);
      base.StopServer();
    }
    
    /// <summary>
    /// The two send helpers differ only in the content type passed to _hfc: application/json or
    /// application/xml.
    /// </summary>
    public void SendJson(long a, string b, string c)
    {
      RestServer localTSecureBlackbox = this;
      localTSecureBlackbox._hfc(a, b, "application/json", c);
    }
    
    public void SendXml(long a, string b, string c)
    {
      RestServer localTSecureBlackbox = this;
      localTSecureBlackbox._hfc(a, b, "application/xml", c);
    }

		public override ComponentHost.ValueConverter GetFactory()
    {
      return RestServerFactory.Instance;
    }

    public static void ActivateFactory(ComponentHost.ValueConverter a)
    {
      RestServerFactoryBase._ZzB.Register();
    }

    public static void DeactivateFactory(ComponentHost.ValueConverter a)
    {
      RestServerFactoryBase._ZzB.Unregister();
    }

    /// <summary>
    /// Singleton factory for RestServer, built the same way as Pop3ClientFactory.
    /// </summary>
    public class RestServerFactory : RestServerBase.RestServerFactoryBase
    {
      public static readonly RestServerFactory Instance;
      
      protected internal RestServerFactory() { }
      static RestServerFactory()
      {
        Instance = new RestServerFactory();
      }
      public override System.Type GetClientType()
      {
        return typeof(RestServer);
      }

      public override object CreateInstance(object a, object b)
      {
        return new RestServer(a, b);
      }

      public override void Register()
      {
        RestServer.ActivateFactory(this);
      }

      public override void Unregister()
      {
        RestServer.DeactivateFactory(this);
      }
    }
  }
}
