/*
 * Several components share one pattern: each is created through a nested metaclass's y method,
 * reads and writes settings by name through Dk and I, and resets its state in aO. IIZ holds XML
 * output and key-info settings and turns XML security references into ICy items. IQQ is a
 * WebSocket client: it opens the connection through an HTTPS client and hands the link to an IQI
 * thread, which reads incoming data until the link drops. Events from both go to an
 * IWebSocketClientEvents sink. TelriRa routes an HTTPS server's WebSocket events to an
 * IWebSocketServerEvents sink, IQa sends JSON or XML bodies, and IQv, IQj, IQu and IQx are
 * copyable records and their typed lists.
 */
using System;
using System.Collections.Generic;

namespace talvilin
{
/// <summary>
/// Keeps XML output settings, key-info options and a set of known namespaces, and tracks which
/// reference list (few) is current; callers read and change the settings by name through Dk and I.
/// </summary>
public class IIZ : IIO
{
  /// <summary>
  /// XML DOM document that every Reset replaces with a new empty one.
  /// </summary>
  protected SBXMLCore.TElXMLDOMDocument fep;
  protected int feq;
  protected string fer;
  protected bool u;
  protected bool fes;
  protected bool fet;
  /// <summary>
  /// Known namespace prefix/URI pairs added by i; Reset clears them.
  /// </summary>
  protected ICs feu;
  /// <summary>
  /// Default reference list, created once in the constructor and only cleared afterwards.
  /// </summary>
  protected ICO fev;
  /// <summary>
  /// Currently selected list returned by h; it points either at fev or at an element's own list
  /// chosen in Dw.
  /// </summary>
  protected ICO few;
  protected bool fex;
  protected bool fey;
  /// <summary>
  /// KeyInfoDetails value, 8 after Reset, converted to and from text through Ibh.l and Ibh.x.
  /// </summary>
  protected short fez;
  protected string e;
  protected ICZ ffa;

  /// <summary>
  /// Restores the defaults: WriteBOM, NormalizeNewLine, IncludeKey and IncludeKeyValue true,
  /// StripWhitespace false, feq 0, fez 8, empty strings.
  /// </summary>
  private void Reset ()
  {
    object obj;
    obj = this.fep;
    // The old document goes through Ol.f by reference before a new one is assigned; ffa is handled
    // the same way just below.
    Ol.f (ref obj);
    this.fep = (SBXMLCore.TElXMLDOMDocument) obj;
    this.fep = new SBXMLCore.TElXMLDOMDocument ();
    obj = this.ffa;
    Ol.f (ref obj);
    this.ffa = (ICZ) obj;
    this.ffa = new ICZ ();
    // feu and fev are cleared in place rather than replaced, so few, which may point at fev, still
    // refers to the live list.
    this.feu.Clear ();
    this.fev.Clear ();
    this.e = "";
    this.fer = "";
    this.u = true;
    this.fes = true;
    this.fet = false;
    this.fex = true;
    this.fey = true;
    this.feq = 0;
    this.fez = 8;
  }

  /// <summary>
  /// Builds one ICy per reference and appends it to target.O through f; it returns at once when
  /// yW.Oi rejects the list.
  /// </summary>
  protected void B (IIm target, SBXMLSec.TElXMLReferenceList references)
  {
    SBXMLSec.TElXMLReference reference = null;
    ICy item = null;
    object obj;
    int last = 0;
    int index = 0;
    if (!yW.Oi (references)) return;
    // last becomes Count-1 and is then raised by one, so the do-while runs index 0..Count-1; for
    // Count 3 it visits 0, 1, 2, and for Count 0 the check index <= -1 skips the loop.
    last = (references.Count - 1);
    index = 0;
    if (index <= last)
      {
        last++;
        do
          {
            reference = references[index];
            item = new ICy ();
            // If K or the append fails, the new item goes through Ol.f and the exception is
            // rethrown; items added on earlier passes stay in target.O.
            try
              {
                item.K (reference);
                target.O.f (item);
              }
            catch (System.Exception)
              {
                obj = item;
                Ol.f (ref obj);
                item = (ICy) obj;
                throw;
              }
            ++index;
          }
        while (index != last);
      }
  }

  public string B ()
  {
    return this.fer;
  }

  public void K (string value)
  {
    this.fer = value;
  }

  public ICO h ()
  {
    return this.few;
  }

  /// <summary>
  /// Maps each setting name to its current value formatted by am().aX; KeyInfoDetails goes through
  /// Ibh.l and XMLFormatting through ffa.B; any other name falls through to the base class.
  /// </summary>
  protected override string Dk (string name)
  {
    if (Ol.E (name, "IncludeKey"))
        return this.am ().aX (this.fex);
    else if (Ol.E (name, "IncludeKeyValue"))
        return this.am ().aX (this.fey);
    else if (Ol.E (name, "KeyInfoDetails"))
        return this.am ().aX (Ibh.l (this.fez));
    else if (Ol.E (name, "KeyInfoCustomXML"))
        return this.am ().aX (this.e);
    else if (Ol.E (name, "XMLFormatting"))
        return this.am ().aX (this.ffa.B ());
    else if (Ol.E (name, "WriteBOM"))
        return this.am ().aX (this.u);
    else if (Ol.E (name, "NormalizeNewLine"))
        return this.am ().aX (this.fes);
    else if (Ol.E (name, "StripWhitespace"))
        return this.am ().aX (this.fet);
    else
        return base.Dk (name);
  }

  /// <summary>
  /// Mirror of Dk: flags are parsed with aw, strings with aJ, and KeyInfoDetails passes the current
  /// fez to Ibh.x together with the new text; unknown names go to the base class.
  /// </summary>
  protected override void I (string name, string value)
  {
    if (Ol.E (name, "IncludeKey"))
        this.fex = this.am ().aw (value);
    else if (Ol.E (name, "IncludeKeyValue"))
        this.fey = this.am ().aw (value);
    else if (Ol.E (name, "KeyInfoDetails"))
        this.fez = Ibh.x (this.am ().aJ (value), this.fez);
    else if (Ol.E (name, "KeyInfoCustomXML"))
        this.e = this.am ().aJ (value);
    else if (Ol.E (name, "XMLFormatting"))
        this.ffa.f (this.am ().aJ (value));
    else if (Ol.E (name, "WriteBOM"))
        this.u = this.am ().aw (value);
    else if (Ol.E (name, "NormalizeNewLine"))
        this.fes = this.am ().aw (value);
    else if (Ol.E (name, "StripWhitespace"))
        this.fet = this.am ().aw (value);
    else
        base.I (name, value);
  }

  /// <summary>
  /// The base reset runs first, then this class's own defaults.
  /// </summary>
  protected override void aO ()
  {
    IIZ self = null;

    base.aO ();
    self = this;
    self.Reset ();
  }

  /// <summary>
  /// After the base step, selection returns to the default list.
  /// </summary>
  protected override void LF ()
  {
    base.LF ();
    this.few = this.fev;
  }

  /// <summary>
  /// Acts only when flag bit 131072 is set. An empty path selects fev. Otherwise the id taken from
  /// the path is looked up in epb: a hit selects that element's list, an id equal to epe's epk
  /// selects fev, and anything else goes to gs.A.
  /// </summary>
  protected override void Dw (string path, int flags)
  {
    IIm element = null;
    string id = "";
    int index = 0;

    base.Dw (path, flags);
    if ((flags & 131072) > 0)
      {
        if (Ol.h (path)) this.few = this.fev;
        else
          {
            id = gs.j (path);
            index = epb.q (id);
            if (!(index < 0))
              {
                element = ((IIs) (object) this.epb).Y (index);
                this.few = element.O;
              }
            else if (SBStrUtils.__Global.StringEquals (id, ((IIm) (object) this.epe).epk)) this.few = this.fev;
            else gs.A ();
          }
      }
  }

  /// <summary>
  /// feu and fev must exist before Reset, which calls Clear on them; fep and ffa start null so
  /// Reset's Ol.f step receives null before fresh objects are created.
  /// </summary>
  public IIZ (object owner, object context) : base (owner, context)
  {
    IIZ self = null;

    this.fep = null;
    this.ffa = null;
    this.feu = new ICs ();
    this.fev = new ICO ();
    this.few = this.fev;
    self = this;
    self.Reset ();
  }

  /// <summary>
  /// few is cleared first so it doesn't keep fev alive. Then fev, feu, ffa and fep each go through
  /// Ol.f before the base teardown.
  /// </summary>
  public override void av ()
  {
    object obj;
    this.few = null;
    obj = this.fev;
    Ol.f (ref obj);
    this.fev = (ICO) obj;
    obj = this.feu;
    Ol.f (ref obj);
    this.feu = (ICs) obj;
    obj = this.ffa;
    Ol.f (ref obj);
    this.ffa = (ICZ) obj;
    obj = this.fep;
    Ol.f (ref obj);
    this.fep = (SBXMLCore.TElXMLDOMDocument) obj;
    base.av ();
  }

  /// <summary>
  /// Exposed as AddKnownNamespace; each call adds a new ICm to feu, where it stays until the next
  /// Reset.
  /// </summary>
  [Ov("AddKnownNamespace")]
  public void i (string prefix, string uri)
  {
    ICm knownNamespace = new ICm (prefix, uri);
    this.feu.f (knownNamespace);
  }

  public override Of.BM am () { return pu.m; }
  public new class pu : IIO.Bz
  {
    internal static readonly pu m;

    public pu () { }
    public override System.Type az () { return typeof(IIZ); }
    static pu () { m = new pu (); }
    public override object y (object owner, object context) { return new IIZ (owner, context); }
  }
}
}
namespace talvilin
{
/// <summary>
/// Background thread that owns the receive loop for one WebSocket connection and reports connect
/// and disconnect to the sink.
/// </summary>
public class IQI : SBThreading.TElThread
{
  private SBWebSocketClient.TElWebSocketClient client;
  private SBSocket.TElSocket socket;
  private IWebSocketClientEvents owner;

  /// <summary>
  /// Fires connect, then polls the socket until the thread is terminated or the socket leaves state
  /// 4. It then closes the WebSocket, drains what remains and closes the socket. The finally block
  /// makes sure FireDisconnect runs even when a step throws.
  /// </summary>
  protected override void Execute ()
  {
    IQI self = null;

    try
    {
        if (this.owner != null)
        {
          string key = "";
          // The Sec-WebSocket-Key is read from the custom headers only when the client's parent is
          // a TElHTTPSClient; otherwise an empty key is reported.
          if (this.client.ParentObject is SBHTTPSClient.TElHTTPSClient) key = (this.client.ParentObject as SBHTTPSClient.TElHTTPSClient).GetHeaderByName ((this.client.ParentObject as SBHTTPSClient.TElHTTPSClient).RequestParameters.CustomHeaders, "Sec-WebSocket-Key");
          this.owner.FireConnect (key, this.client.ProtocolStr, this.client.ExtensionsStr);
        }
        self = this;
        while (true)
          {
            // The loop continues only while Terminated is false and socket.State equals 4.
            if (!(!self.Terminated && this.socket.State == 4))
              {
                break;
              }
            try
              {
                // CanReceive(0) checks without blocking; with no data the thread sleeps 50 ms
                // instead of spinning. Any exception while receiving ends the loop.
                if (this.socket.CanReceive (0)) this.client.DataAvailable ();
                else System.Threading.Thread.Sleep (50);
              }
            catch (System.Exception)
              {
                break;
              }
          }
        try
          {
            // After Close(false), DataAvailable keeps being called while the client stays Active
            // and the socket stays in state 4. Errors during this shutdown are ignored.
            this.client.Close (false);
            while (true)
              {
                if (!(this.client.Active && this.socket.State == 4))
                  {
                    break;
                  }
                this.client.DataAvailable ();
              }
            this.socket.Close (false);
          }
        catch (System.Exception)
          {
          }
    }
    finally
    {
        object obj;
        obj = this.client;
        Ol.f (ref obj);
        this.client = (SBWebSocketClient.TElWebSocketClient) obj;
        if (this.owner != null) this.owner.FireDisconnect ();
    }
  }

  /// <summary>
  /// FreeOnTerminate means the owner never frees this thread; IQQ.K calls Resume after building it,
  /// and IQQ.x only calls Terminate.
  /// </summary>
  public IQI (SBWebSocketClient.TElWebSocketClient webSocketClient, SBSocket.TElSocket clientSocket, IWebSocketClientEvents notifier) : base (true)
  {
    IQI self = null;

    this.client = webSocketClient;
    this.socket = clientSocket;
    this.owner = notifier;
    self = this;
    self.FreeOnTerminate = true;
  }
  public override SBThreading.TElThread.MetaClass GetMetaClass() { return pO.N; }
  public new class pO : SBThreading.TElThread.MetaClass
  {
    internal static readonly pO N;

    public pO () { }
    public override System.Type get_ActualType () { return typeof(IQI); }
    static pO () { N = new pO (); }
  }
}
}
namespace talvilin
{
/// <summary>
/// WebSocket client: K connects through the HTTPS client ekn and starts an IQI reader; f, A and C
/// send on the open link; Y and av stop the reader.
/// </summary>
public class IQQ : gk
{
  /// <summary>
  /// Event sink set by DG; every forwarding method checks it for null, so events are dropped when
  /// no sink is attached.
  /// </summary>
  private IWebSocketClientEvents owner;
  /// <summary>
  /// m and ffb are filled by StartWS in K; ffc is non-null only after a successful K, and f, A and
  /// C use that as their connected test.
  /// </summary>
  protected SBWebSocketClient.TElWebSocketClient m;
  protected SBSocket.TElSocket ffb;
  protected IQI ffc;
  /// <summary>
  /// ffd holds the subprotocol list given to K and G holds the Extensions setting; U reads both on
  /// the next connect.
  /// </summary>
  protected string ffd;
  protected string G;

  private void Reset ()
  {
    this.ffd = "";
    this.G = "";
  }

  /// <summary>
  /// accept is a one-element array the sink can change to report its decision back to the caller.
  /// </summary>
  protected override void S (string certificate, string chain, bool[] accept)
  {
    if (this.owner != null) this.owner.FireTLSCertValidate (certificate, chain, accept);
  }

  protected override void c (string operationId, string hashAlgorithm, string pars, string data, string[] signedData)
  {
    if (this.owner != null) this.owner.FireExternalSign (operationId, hashAlgorithm, pars, data, signedData);
  }

  protected void Y (object sender)
  {
    if (this.owner != null) this.owner.FireKeepAliveResponse ();
  }

  protected void K (object sender, string text, bool last)
  {
    if (this.owner != null) this.owner.FireTextData (text, last);
  }

  protected void q (object sender, byte[] data, bool last)
  {
    if (this.owner != null) this.owner.FireBinaryData (data, last);
  }

  /// <summary>
  /// Handler for ekn's OnBeforeWebSocketClientUsed: it applies subprotocols and extensions through
  /// U, then forwards pong, text and binary events to the sink.
  /// </summary>
  protected void x (object sender, SBWebSocketClient.TElWebSocketClient webSocketClient, SBHTTPSClient.TElHTTPSClient httpClient)
  {
    IQQ self = null;

    self = this;
    self.U (webSocketClient);
    webSocketClient.OnPong += new SBWebSocketCommon.TSBWSPongEvent (this.Y);
    webSocketClient.OnTextData += new SBWebSocketCommon.TSBWSTextDataEvent (this.K);
    webSocketClient.OnBinaryData += new SBWebSocketCommon.TSBWSBinaryDataEvent (this.q);
  }

  /// <summary>
  /// Every redirection is allowed; url is not inspected and newUrl is left unchanged.
  /// </summary>
  protected override void F (object sender, string url, ref string newUrl, ref bool allow)
  {
    allow = true;
  }

  /// <summary>
  /// Stops the reader thread and drops the reference; the thread then ends its loop and raises
  /// FireDisconnect itself.
  /// </summary>
  protected void x ()
  {
    if (this.ffc != null)
      {
        this.ffc.Terminate ();
        this.ffc = null;
      }
  }

  /// <summary>
  /// Parses comma-separated "name;params" lists. For ffd "chat;v=2, echo", the entry "chat;v=2"
  /// becomes a subprotocol named "chat" with ParamStr "v=2", and "echo" becomes one with empty
  /// parameters; every entry is added as Active.
  /// </summary>
  protected void U (SBWebSocketClient.TElWebSocketClient webSocketClient)
  {
    string entry = "";
    string[] entries = null;
    int last = 0;
    int index = 0;
    int separator = 0;
    string protocolName = "";
    string protocolParams = "";
    string extensionName = "";
    string extensionParams = "";

    if (!SBStrUtils.__Global.StringIsEmpty (this.ffd))
      {
        entries = SBStrUtils.__Global.StringSplit (this.ffd, ',', true);
        // A null split result gives last -1, so nothing is added.
        last = (entries == null ? 0 : entries.Length) - 1;
        index = 0;
        if (index <= last)
          {
            last++;
            do
              {
                entry = Ol.T (entries[index]);
                separator = Ol.s (entry, ";");
                // A ';' counts as a separator only when Ol.s places it after the start position
                // Ol.K(); otherwise the whole trimmed entry becomes the name.
                if (separator > Ol.K ())
                  {
                    protocolName = Ol.h (entry, Ol.K (), separator + Ol.B () - 1);
                    protocolParams = Ol.T (Ol.Z (entry, separator + 1));
                  }
                else
                  {
                    protocolName = entry;
                    protocolParams = "";
                  }
                SBWebSocketCommon.TElWebSocketSubProtocol subProtocol = new SBWebSocketCommon.TElWebSocketSubProtocol ();
                subProtocol.Name = protocolName;
                subProtocol.Active = true;
                subProtocol.ParamStr = protocolParams;
                webSocketClient.SubProtocols.Add (subProtocol);
                ++index;
              }
            while (index != last);
          }
      }
    // Same parsing as above, applied to the Extensions setting G and filling
    // webSocketClient.Extensions.
    if (!SBStrUtils.__Global.StringIsEmpty (this.G))
      {
        entries = SBStrUtils.__Global.StringSplit (this.G, ',', true);
        last = (entries == null ? 0 : entries.Length) - 1;
        index = 0;
        if (index <= last)
          {
            last++;
            do
              {
                entry = Ol.T (entries[index]);
                separator = Ol.s (entry, ";");
                if (separator > Ol.K ())
                  {
                    extensionName = Ol.h (entry, Ol.K (), separator + Ol.B () - 1);
                    extensionParams = Ol.T (Ol.Z (entry, separator + 1));
                  }
                else
                  {
                    extensionName = entry;
                    extensionParams = "";
                  }
                SBWebSocketCommon.TElWebSocketExtension extension = new SBWebSocketCommon.TElWebSocketExtension ();
                extension.Name = extensionName;
                extension.Active = true;
                extension.ParamStr = extensionParams;
                webSocketClient.Extensions.Add (extension);
                ++index;
              }
            while (index != last);
          }
      }
  }

  protected override void DG (object component, object context)
  {
    if (component is IWebSocketClientEvents) this.owner = (IWebSocketClientEvents) component;
  }

  /// <summary>
  /// Configures ekn through La and hooks redirection and the before-use handler. A
  /// NullReferenceException, ArrayTypeMismatchException or InvalidCastException here is swallowed,
  /// leaving the hooks unattached without any error.
  /// </summary>
  protected override void LR ()
  {
    IQQ self = null;

    try
      {
        self = this;
        self.La (this.ekn);
        this.ekn.OnRedirection += new SBHTTPSClient.TSBHTTPRedirectionEvent (this.F);
        this.ekn.OnBeforeWebSocketClientUsed += new SBHTTPSClient.TSBHTTPBeforeWebSocketClientUsedEvent (this.x);
      }
    catch (System.NullReferenceException) { }
    catch (System.ArrayTypeMismatchException) { }
    catch (System.InvalidCastException) { }
  }

  /// <summary>
  /// True only while a reader thread exists and the WebSocket client reports Active.
  /// </summary>
  public bool g ()
  {
    if (this.ffc != null)
      {
        if (this.m != null)
            return this.m.Active;
      }
    return false;
  }

  protected override string Dk (string name)
  {
    if (Ol.E (name, "Extensions")) return this.am ().aX (this.G);
    else return base.Dk (name);
  }

  protected override void I (string name, string value)
  {
    if (Ol.E (name, "Extensions")) this.G = this.am ().aJ (value);
    else base.I (name, value);
  }

  protected override void aO ()
  {
    IQQ self = null;

    base.aO ();
    self = this;
    self.Reset ();
  }

  public IQQ (object owner, object context) : base (owner, context)
  {
    IQQ self = null;

    self = this;
    self.Reset ();
  }

  /// <summary>
  /// The reader is stopped before the base teardown, so the thread isn't left reading from a
  /// torn-down client.
  /// </summary>
  public override void av ()
  {
    IQQ self = null;

    self = this;
    self.x ();
    base.av ();
  }

  /// <summary>
  /// An empty url reports code 1048577. ffd is stored before StartWS because the before-use handler
  /// x calls U, which reads it during the connect.
  /// </summary>
  public void K (string url, string protocols)
  {
    IQQ self = null;
    int status = 0;

    self = this;
    if (Ol.h (url)) Ol.C (1048577, "No address specified");
    ((gj) self).B ();
    try
    {
        this.ffd = protocols;
        self.M (0, "CWebSocketClient.BeforeConnect.HTTPSClient", this.ekn);
        status = this.ekn.StartWS (url, out this.m, out this.ffb);
        // Only status 101 (HTTP Switching Protocols) counts as success; any other status is
        // reported as the error code with "Connection failed".
        if (!(status == 101)) Ol.C (status, "Connection failed");
        this.ffc = new IQI (this.m, this.ffb, this.owner);
        // From this point on, incoming data is handled on the reader thread, not on the caller's
        // thread.
        this.ffc.Resume ();
    }
    catch (Os)
    {
        self.x ();
        throw;
    }
    catch (System.Exception ex)
    {
        self.x ();
        yW.i (ex, "Connection failed");
    }
  }

  /// <summary>
  /// Passes ekn to M under the before-disconnect key, then stops the reader; the disconnect event
  /// comes from the thread's finally block.
  /// </summary>
  public void Y ()
  {
    IQQ self = null;

    self = this;
    self.M (0, "CWebSocketClient.BeforeDisconnect.HTTPSClient", this.ekn);
    self.x ();
  }

  /// <summary>
  /// Without a reader thread it reports code 1048579; send failures are passed to yW.i with "Failed
  /// to send data".
  /// </summary>
  public void f (string text)
  {
    if (this.ffc == null) Ol.C (1048579, "The client is not connected");
    try
    {
        this.m.SendText (text);
    }
    catch (System.Exception ex)
    {
        yW.i (ex, "Failed to send data");
    }
  }

  public void A (byte[] data)
  {
    if (this.ffc == null) Ol.C (1048579, "The client is not connected");
    try
    {
        this.m.SendData (data);
    }
    catch (System.Exception ex)
    {
        yW.i (ex, "Failed to send data");
    }
  }

  /// <summary>
  /// Returns true once Ping returns; it returns false only if yW.i returns instead of raising.
  /// </summary>
  public bool C ()
  {
    bool result = false;
    if (this.ffc == null) Ol.C (1048579, "The client is not connected");
    try
    {
        this.m.Ping ();
        result = true;
    }
    catch (System.Exception ex)
    {
        result = false;
        yW.i (ex, "Failed to send data");
    }
    return result;
  }

  public override Of.BM am () { return pK.N; }
  public new class pK : gk.BV
  {
    internal static readonly pK N;

    public pK () { }
    public override System.Type az () { return typeof(IQQ); }
    static pK () { N = new pK (); }
    public override object y (object owner, object context) { return new IQQ (owner, context); }
  }
}
}
namespace talvilin
{
/// <summary>
/// Sends a body with a JSON or XML content type: j and E go through P, while B and f go through l.
/// </summary>
public class IQa : gk
{
  public IQa (object owner, object context) : base (owner, context)
  {
  }

  public override void av ()
  { base.av (); }

  public void j (string url, string content)
  {
    IQa self = null;

    self = this;
    // The content type is set on ekr before each call, so it applies to the request that follows.
    this.ekr.eL ("application/json");
    self.P (url, content);
  }
  public void B (string url, string content)
  {
    IQa self = null;

    self = this;
    this.ekr.eL ("application/json");
    self.l (url, content);
  }

  public void E (string url, string content)
  {
    IQa self = null;

    self = this;
    this.ekr.eL ("application/xml");
    self.P (url, content);
  }
  public void f (string url, string content)
  {
    IQa self = null;

    self = this;
    this.ekr.eL ("application/xml");
    self.l (url, content);
  }

  public override Of.BM am () { return an.H; }
  public new class an : gk.BV
  {
    internal static readonly an H;

    public an () { }
    public override System.Type az () { return typeof(IQa); }
    static an () { H = new an (); }
    public override object y (object owner, object context) { return new IQa (owner, context); }
    public override void LN () { base.LN (); }
    public override void LD () { base.LD (); }
  }
}
}
namespace talvilin
{
/// <summary>
/// WebSocket server built on the HTTPS server erg. It forwards connection, data, pong, auth and GET
/// events to the sink fcw, using connection ids to tell clients apart.
/// </summary>
public class TelriRa : mg
{
  private void Reset ()
  {
  }

  /// <summary>
  /// Each handler does nothing when fcw is null; otherwise fcw is cast to IWebSocketServerEvents
  /// for the typed call.
  /// </summary>
  protected void DO (object sender, long connectionId)
  {
    if (this.fcw != null) ((object) this.fcw as IWebSocketServerEvents).FireKeepAliveResponse (connectionId);
  }

  protected void P (object sender, long connectionId, string text, bool last)
  {
    if (this.fcw != null) ((object) this.fcw as IWebSocketServerEvents).FireTextData (connectionId, text, last);
  }
  protected void B (object sender, long connectionId, byte[] data, bool last)
  {
    if (this.fcw != null) ((object)this.fcw as IWebSocketServerEvents).FireBinaryData (connectionId, data, last);
  }

  /// <summary>
  /// Sends an "Open" notification first, with fields joined as
  /// "ConnectionId=7;QueryString=...;Key=...;SubProtocol=...;Extensions=...", then the typed
  /// connect event.
  /// </summary>
  protected void P (object sender, long connectionId, SBWebSocketServer.TElWebSocketServer webSocketServer)
  {
    if (this.fcw != null)
      {
        this.fcw.FireNotification ("Open", "ConnectionId=" + Ol.IR (connectionId) + ";QueryString=" + webSocketServer.PeerQueryString + ";Key=" + webSocketServer.PeerKeyStr + ";SubProtocol=" + webSocketServer.PeerSubProtocolStr + ";Extensions=" + webSocketServer.PeerExtensionsStr);
        ((object)this.fcw as IWebSocketServerEvents).FireWebSocketConnect (connectionId, webSocketServer.PeerQueryString, webSocketServer.PeerKeyStr, webSocketServer.PeerSubProtocolStr, webSocketServer.PeerExtensionsStr);
      }
  }

  /// <summary>
  /// closedByPeer and closeCode are not passed on; the sink receives only the connection id.
  /// </summary>
  protected void m (object sender, long connectionId, bool closedByPeer, int closeCode)
  {
    if (this.fcw != null)
      {
        this.fcw.FireNotification ("Close", "ConnectionId=" + Ol.IR (connectionId));
        ((object)this.fcw as IWebSocketServerEvents).FireWebSocketDisconnect (connectionId);
      }
  }

  /// <summary>
  /// WebSocket support is switched on in erg after the base creates the server; the server object
  /// is returned unchanged.
  /// </summary>
  protected override SBSSLServer.TElSimpleSSLServer Le ()
  {
    SBSSLServer.TElSimpleSSLServer server = base.Le ();
    this.erg.AllowWebSockets = true;
    return server;
  }

  protected override void DF (object component, object context)
  {
    if (component is IWebSocketServerEvents) this.fcw = (IWebSocketServerEvents) component;
  }

  /// <summary>
  /// Attaches seven handlers; the two P overloads are told apart by the delegate type each event
  /// expects.
  /// </summary>
  protected override void LQ ()
  {
    this.erg.OnWebSocketOpenConnection += new SBHTTPSServer.TSBSimpleHTTPSWSOpenConnectionEvent (this.P);
    this.erg.OnWebSocketCloseConnection += new SBHTTPSServer.TSBSimpleHTTPSWSCloseConnectionEvent (this.m);
    this.erg.OnWebSocketPong += new SBHTTPSServer.TSBSimpleHTTPSWSPongEvent (this.DO);
    this.erg.OnWebSocketTextData += new SBHTTPSServer.TSBSimpleHTTPSWSTextDataEvent (this.P);
    this.erg.OnWebSocketBinaryData += new SBHTTPSServer.TSBSimpleHTTPSWSBinaryDataEvent (this.B);
    this.erg.OnAuthAttempt += new SBHTTPSServer.TSBSimpleHTTPSServerAuthAttemptEvent (this.D);
    this.erg.OnRequest += new SBHTTPSServer.TSBSimpleHTTPSServerRequestEvent (this.w);
  }

  /// <summary>
  /// allow is wrapped in a one-element array so the sink can change it, then unwrapped. With no
  /// sink the value comes back unchanged.
  /// </summary>
  protected override void D (object sender, long connectionId, string httpMethod, string uri, string authMethod, string user, string password, ref bool allow)
  {
    bool[] allowRef = Ol.Ia (allow);
    if (this.fcw != null) ((object) this.fcw as IWebSocketServerEvents).FireAuthAttempt (connectionId, httpMethod, uri, authMethod, user, password, allowRef);
    allow = Ol.IC (allowRef);
  }

  /// <summary>
  /// With a sink, requests whose Method equals 0 go to FireGetRequest. Every other method gets
  /// status 405 and is marked handled. Without a sink, handled is returned unchanged.
  /// </summary>
  protected override void w (object sender, long connectionId, SBHTTPSServer.TElHTTPServerRequestParams requestParams, SBHTTPSServer.TElHTTPServerResponseParams responseParams, ref bool handled)
  {
    bool[] handledRef = Ol.Ia (handled);
    if (this.fcw != null)
      {
        if ((int) requestParams.Method == 0) ((object) this.fcw as IWebSocketServerEvents).FireGetRequest (connectionId, requestParams.URL, handledRef);
        else
          {
            responseParams.StatusCode = 405;
            handledRef = Ol.Ia (true);
          }
      }
    handled = Ol.IC (handledRef);
  }

  protected override string Dk (string name)
  {
    string result = null;
    result = base.Dk (name);
    return result;
  }

  protected override void I (string name, string value)
  {
    base.I (name, value);
  }

  protected override void aO ()
  {
    TelriRa self = null;

    base.aO ();
    self = this;
    self.Reset ();
  }

  public TelriRa (object owner, object context) : base (owner, context)
  {
    TelriRa self = null;

    self = this;
    self.Reset ();
  }

  public override void av ()
  {
    base.av ();
  }

  /// <summary>
  /// Passes fcu to M under the before-start key before the base starts the server; LI does the same
  /// before stopping.
  /// </summary>
  public override void Lv ()
  {
    TelriRa self = null;

    self = this;
    self.M (0, "CWebSocketServer.BeforeStartServer.HTTPSServer", this.fcu);
    base.Lv ();
  }

  public override void LI ()
  {
    TelriRa self = null;

    self = this;
    self.M (0, "CWebSocketServer.BeforeStopServer.HTTPSServer", this.fcu);
    base.LI ();
  }

  /// <summary>
  /// Runs B first, then sends text to one connection; send errors are passed to yW.i with "Failed
  /// to send data", as in the binary send and ping below.
  /// </summary>
  public override void Dy (long connectionId, string text)
  {
    TelriRa self = null;

    self = this;
    self.B ();
    try
    {
        this.erg.SendWSText (connectionId, text);
    }
    catch (System.Exception ex)
    {
        yW.i (ex, "Failed to send data");
    }
  }

  public override void Dk (long connectionId, byte[] data)
  {
    TelriRa self = null;

    self = this;
    self.B ();
    try
    {
        this.erg.SendWSData (connectionId, data);
    }
    catch (System.Exception ex)
    {
        yW.i (ex, "Failed to send data");
    }
  }

  /// <summary>
  /// Returns true once the ping is sent; it returns false only if yW.i returns instead of raising.
  /// </summary>
  public override bool LD (long connectionId)
  {
    TelriRa self = null;
    bool result = false;

    self = this;
    self.B ();
    try
    {
        this.erg.SendWSPing (connectionId);
        result = true;
    }
    catch (System.Exception ex)
    {
        result = false;
        yW.i (ex, "Failed to send data");
    }
    return result;
  }

  public override Of.BM am () { return pB.N; }
  public new class pB : mg.BF
  {
    internal static readonly pB N;

    public pB () { }
    public override System.Type az () { return typeof(TelriRa); }
    static pB () { N = new pB (); }
    public override object y (object owner, object context) { return new TelriRa (owner, context); }
    public override void LN () { base.LN (); }
    public override void LD () { base.LD (); }
  }
}
}
namespace talvilin
{
/// <summary>
/// Copyable record holding an address (O), a display name (e) and a third string (p).
/// </summary>
public class IQv : OT
{
  protected internal string O;
  protected internal string e;
  protected internal string p;

  protected internal void j ()
  {
    this.O = Ol.h ();
    this.e = Ol.h ();
    this.p = Ol.h ();
  }

  /// <summary>
  /// A null source resets all fields; a source of any other type goes to Ol.x before the three
  /// strings are copied.
  /// </summary>
  public override void Dv (OT source)
  {
    IQv self = null;

    self = this;
    if (source == null)
      {
        self.j ();
        return;
      }
    if (!(source is IQv)) Ol.x ();
    this.O = ((IQv)source).O;
    this.e = ((IQv)source).e;
    this.p = ((IQv)source).p;
  }

  public override OT aQ ()
  {
    return new IQv ();
  }

  public IQv ()
  {
    IQv self = null;

    self = this;
    self.j ();
  }

  /// <summary>
  /// The address is trimmed, passed through Ipg.Bc, then trimmed again; the two-argument
  /// constructor also cleans the display name the same way with Ipg.Bk.
  /// </summary>
  public IQv (string address)
  {
    IQv self = null;

    self = this;
    self.j ();
    this.O = SBStrUtils.__Global.StringTrim (Ipg.Bc (SBStrUtils.__Global.StringTrim (address)));
  }

  public IQv (string displayName, string address)
  {
    IQv self = null;

    self = this;
    self.j ();
    this.e = SBStrUtils.__Global.StringTrim (Ipg.Bk (SBStrUtils.__Global.StringTrim (displayName)));
    this.O = SBStrUtils.__Global.StringTrim (Ipg.Bc (SBStrUtils.__Global.StringTrim (address)));
  }

  public override void av ()
  {
    IQv self = null;

    self = this;
    self.j ();
    base.av ();
  }

  /// <summary>
  /// True only when both address and display name are empty by Ol.h; p is not checked.
  /// </summary>
  public bool B ()
  {
    return Ol.h (this.O) && Ol.h (this.e);
  }

  public string E ()
  {
    return this.O;
  }

  public string f ()
  {
    return this.e;
  }

  public string o ()
  {
    return this.p;
  }

  /// <summary>
  /// Unlike the constructors, this setter reports code 1048577 when the cleaned address is empty.
  /// </summary>
  public void i (string address)
  {
    string trimmed = "";

    trimmed = SBStrUtils.__Global.StringTrim (Ipg.Bc (SBStrUtils.__Global.StringTrim (address)));
    if (Ol.h (trimmed)) Ol.C (1048577, "A mail address is required");
    this.O = trimmed;
  }

  public void V (string displayName)
  {
    this.e = SBStrUtils.__Global.StringTrim (Ipg.Bk (SBStrUtils.__Global.StringTrim (displayName)));
  }

  /// <summary>
  /// Cleaned with Ipg.Bk, the same helper used for the display name.
  /// </summary>
  public void T (string value)
  {
    this.p = SBStrUtils.__Global.StringTrim (Ipg.Bk (SBStrUtils.__Global.StringTrim (value)));
  }

  [System.Runtime.CompilerServices.SpecialName]
  public string P ()
  {
    IQv self = null;

    self = this;
    return self.E ();
  }

  /// <summary>
  /// SpecialName setter that goes through i, so it applies the same empty-address check.
  /// </summary>
  [System.Runtime.CompilerServices.SpecialName]
  public void h (string value)
  {
    IQv self = null;

    self = this;
    self.i (value);
  }

  [System.Runtime.CompilerServices.SpecialName]
  public string d ()
  {
    IQv self = null;

    self = this;
    return self.f ();
  }

  [System.Runtime.CompilerServices.SpecialName]
  public void o (string value)
  {
    IQv self = null;

    self = this;
    self.V (value);
  }

  [System.Runtime.CompilerServices.SpecialName]
  public string W ()
  {
    IQv self = null;

    self = this;
    return self.o ();
  }

  [System.Runtime.CompilerServices.SpecialName]
  public void B (string value)
  {
    IQv self = null;

    self = this;
    self.T (value);
  }
}
}
namespace talvilin
{
/// <summary>
/// List whose items are IQv: ay creates new items and aI creates an empty list of the same kind.
/// </summary>
public class IQu : OW, System.Collections.IList
{
  protected internal IQv f (int index)
  {
    IQu self = null;

    self = this;
    return (IQv) self.j (index);
  }

  public override OW aI ()
  {
    return new IQu ();
  }

  public override OT ay ()
  {
    return new IQv ();
  }

  public IQu ()
  {
  }

  public override void av ()
  {
    base.av ();
  }

  [System.Runtime.CompilerServices.SpecialName]
  public IQv U (int index)
  {
    IQu self = null;

    self = this;
    return self.f (index);
  }
}
}
namespace talvilin
{
/// <summary>
/// Copyable record holding a two-part type (L and H), three DateTime values, byte content with its
/// size, two more strings and a flag.
/// </summary>
public class IQj : OT
{
  protected internal string H;
  protected internal string L;
  protected internal System.DateTime ffe;
  protected internal byte[] fff;
  protected internal string ffg;
  protected internal string ffh;
  protected internal string ffi;
  protected internal bool ffj;
  protected internal System.DateTime v;
  protected internal System.DateTime J;
  /// <summary>
  /// Size in bytes, -1 until K or E sets it.
  /// </summary>
  protected internal long ffk;

  /// <summary>
  /// Resets every field; dates take Ol.i, the bytes take Ol.V, and the size goes back to -1.
  /// </summary>
  protected internal void P ()
  {
    this.H = Ol.h ();
    this.L = Ol.h ();
    this.ffe = Ol.i ();
    this.fff = Ol.V ();
    this.ffg = Ol.h ();
    this.ffh = Ol.h ();
    this.ffi = Ol.h ();
    this.ffj = false;
    this.v = Ol.i ();
    this.J = Ol.i ();
    this.ffk = -1L;
  }

  /// <summary>
  /// Stores the array as given, without a copy, and sets the size from it; a 3-byte array gives 3,
  /// and null gives 0.
  /// </summary>
  protected internal void K (string value, byte[] data)
  {
    this.ffh = Ol.IE (value);
    this.fff = data;
    this.ffk = (this.fff == null ? 0 : this.fff.Length);
  }

  /// <summary>
  /// A null source resets; otherwise dates go through DateTimeClone and bytes through Ol.Iy, while
  /// strings, the flag and the size are assigned directly.
  /// </summary>
  public override void Dv (OT source)
  {
    IQj self = null;

    self = this;
    if (source == null)
      {
        self.P ();
        return;
      }
    if (!(source is IQj)) Ol.x ();
    this.H = ((IQj) source).H;
    this.L = ((IQj) source).L;
    this.ffe = SBDateUtils.__Global.DateTimeClone (((IQj) source).ffe);
    this.fff = Ol.Iy (((IQj) source).fff);
    this.ffg = ((IQj) source).ffg;
    this.ffh = ((IQj) source).ffh;
    this.ffi = ((IQj) source).ffi;
    this.ffj = ((IQj) source).ffj;
    this.v = SBDateUtils.__Global.DateTimeClone (((IQj) source).v);
    this.J = SBDateUtils.__Global.DateTimeClone (((IQj) source).J);
    this.ffk = ((IQj) source).ffk;
  }

  public override OT aQ ()
  {
    return new IQj ();
  }

  public IQj ()
  {
    IQj self = null;

    self = this;
    self.P ();
  }

  public IQj (bool flag)
  {
    IQj self = null;

    self = this;
    self.P ();
    this.ffj = flag;
  }

  public IQj (string path)
  {
    IQj self = null;

    self = this;
    self.P ();
    self.q (path);
  }

  public override void av ()
  {
    IQj self = null;

    self = this;
    self.P ();
    base.av ();
  }

  public bool B ()
  {
    return this.ffj;
  }

  public string h ()
  {
    return this.H;
  }

  public string Y ()
  {
    return this.L;
  }

  /// <summary>
  /// The three date getters return text made by Ol.x; Bm, Bl and Bq return the raw DateTime.
  /// </summary>
  public string l ()
  {
    return Ol.x (this.ffe);
  }

  public byte[] q ()
  {
    return this.fff;
  }

  public string s ()
  {
    return this.ffg;
  }

  public string A ()
  {
    return this.ffh;
  }

  public string j ()
  {
    return this.ffi;
  }

  public string E ()
  {
    return Ol.x (this.v);
  }

  public string V ()
  {
    return Ol.x (this.J);
  }

  public long f ()
  {
    return this.ffk;
  }

  public void K (string value)
  {
    this.H = value;
  }

  /// <summary>
  /// "text/plain" splits into L "text" and H "plain". A value with no '/' or with two or more
  /// slashes goes wholly into L, and H keeps its old value.
  /// </summary>
  public void q (string path)
  {
    string[] parts = null;

    parts = SBStrUtils.__Global.StringSplit (path, '/');
    if ((parts == null ? 0 : parts.Length) == 2)
      {
        this.L = parts[0];
        this.H = parts[1];
      }
    else this.L = path;
  }

  /// <summary>
  /// The string date setters here and in M and W parse through Ol.E.
  /// </summary>
  public void x (string value)
  {
    this.ffe = Ol.E (value);
  }

  /// <summary>
  /// Unlike K, this stores the result of Ol.Iy and leaves the size unchanged.
  /// </summary>
  public void i (byte[] value)
  {
    this.fff = Ol.Iy (value);
  }

  public void U (string value)
  {
    this.ffg = value;
  }

  public void o (string value)
  {
    this.ffh = value;
  }

  public void C (string value)
  {
    this.ffi = value;
  }

  public void M (string value)
  {
    this.v = Ol.E (value);
  }

  public void W (string value)
  {
    this.J = Ol.E (value);
  }

  /// <summary>
  /// Sets the size directly, whether or not it matches fff.
  /// </summary>
  public void E (long value)
  {
    this.ffk = value;
  }

  [System.Runtime.CompilerServices.SpecialName]
  public string BP ()
  {
    IQj self = null;

    self = this;
    return self.h ();
  }

  [System.Runtime.CompilerServices.SpecialName]
  public void T (string value)
  {
    IQj self = null;

    self = this;
    self.K (value);
  }

  [System.Runtime.CompilerServices.SpecialName]
  public string BB ()
  {
    IQj self = null;

    self = this;
    return self.Y ();
  }

  [System.Runtime.CompilerServices.SpecialName]
  public void Y (string value)
  {
    IQj self = null;

    self = this;
    self.q (value);
  }

  [System.Runtime.CompilerServices.SpecialName]
  public void j (string value)
  {
    IQj self = null;

    self = this;
    self.x (value);
  }

  [System.Runtime.CompilerServices.SpecialName]
  public System.DateTime Bm ()
  {
    return this.ffe;
  }

  [System.Runtime.CompilerServices.SpecialName]
  public void g (System.DateTime value)
  {
    this.ffe = value;
  }

  [System.Runtime.CompilerServices.SpecialName]
  public byte[] Bh ()
  {
    IQj self = null;

    self = this;
    return self.q ();
  }

  [System.Runtime.CompilerServices.SpecialName]
  public void B (byte[] value)
  {
    IQj self = null;

    self = this;
    self.i (value);
  }

  [System.Runtime.CompilerServices.SpecialName]
  public string BN ()
  {
    IQj self = null;

    self = this;
    return self.s ();
  }

  [System.Runtime.CompilerServices.SpecialName]
  public void s (string value)
  {
    IQj self = null;

    self = this;
    self.U (value);
  }

  [System.Runtime.CompilerServices.SpecialName]
  public string BD ()
  {
    IQj self = null;

    self = this;
    return self.A ();
  }

  [System.Runtime.CompilerServices.SpecialName]
  public void LH (string value)
  {
    IQj self = null;

    self = this;
    self.o (value);
  }

  [System.Runtime.CompilerServices.SpecialName]
  public string BY ()
  {
    IQj self = null;

    self = this;
    return self.j ();
  }

  [System.Runtime.CompilerServices.SpecialName]
  public void LL (string value)
  {
    IQj self = null;

    self = this;
    self.C (value);
  }

  [System.Runtime.CompilerServices.SpecialName]
  public void LK (string value)
  {
    IQj self = null;

    self = this;
    self.M (value);
  }

  [System.Runtime.CompilerServices.SpecialName]
  public System.DateTime Bl ()
  {
    return this.v;
  }

  [System.Runtime.CompilerServices.SpecialName]
  public void Lq (System.DateTime value)
  {
    this.v = value;
  }

  [System.Runtime.CompilerServices.SpecialName]
  public void Lx (string value)
  {
    IQj self = null;

    self = this;
    self.W (value);
  }

  [System.Runtime.CompilerServices.SpecialName]
  public System.DateTime Bq ()
  {
    return this.J;
  }

  [System.Runtime.CompilerServices.SpecialName]
  public long BR ()
  {
    IQj self = null;

    self = this;
    return self.f ();
  }

  [System.Runtime.CompilerServices.SpecialName]
  public void Li (long value)
  {
    IQj self = null;

    self = this;
    self.E (value);
  }
}
}
namespace talvilin
{
/// <summary>
/// List whose items are IQj: ay creates new items, aI creates an empty list of the same kind, and W
/// casts the item at an index.
/// </summary>
public class IQx : OW, System.Collections.IList
{
  protected internal IQj W (int index)
  {
    IQx self = null;

    self = this;
    return (IQj) self.j (index);
  }

  public override OW aI ()
  {
    return new IQx ();
  }

  public override OT ay ()
  {
    return new IQj ();
  }

  public IQx ()
  {
  }

  public override void av ()
  {
    base.av ();
  }
}
}
