/*
 * Wraps WebSocket client and server components, and holds the settings and value objects used
 * alongside them. DDE keeps XML output and key-info settings. They are read and written by name
 * through rp and M, and it tracks which reference collection (fcg) is current. DDp connects
 * through the HTTPS client's StartWS. After a 101 reply it starts a DDl thread that polls the
 * socket and passes client events on to a DDH handler; sends and pings require that thread to
 * exist. Daa attaches server WebSocket, auth and request events to a DaD handler. DaI and DaX are
 * copyable items held in the lists Daf and Dag; each type's nested meta class creates instances
 * through W, yE or yW.
 */
using System.Runtime.CompilerServices;
using System;

namespace taltalin
{
    public class DDE : DDc
    {
        /// <summary>
        /// XML document owned by this object; ResetDefaults replaces it on every reset and ys hands
        /// it to pW.e on teardown.
        /// </summary>
        protected SBXMLCore.TElXMLDOMDocument fby;
        protected int fbz;
        /// <summary>
        /// Plain string exposed through f and G; ResetDefaults empties it.
        /// </summary>
        protected string fca;
        /// <summary>
        /// WriteBOM setting, true after a reset.
        /// </summary>
        protected bool fcb;
        /// <summary>
        /// NormalizeNewLine setting, true after a reset.
        /// </summary>
        protected bool fcc;
        /// <summary>
        /// StripWhitespace setting, false after a reset.
        /// </summary>
        protected bool fcd;
        /// <summary>
        /// Known-namespace list that V appends to; a reset clears it in place rather than replacing
        /// it.
        /// </summary>
        protected DXo fce;
        /// <summary>
        /// This object's own reference collection, and the default target for fcg.
        /// </summary>
        protected DXc fcf;
        /// <summary>
        /// Currently selected reference collection returned by A; it points either at fcf or at the
        /// fax collection of a DDY entry chosen in rv.
        /// </summary>
        protected DXc fcg;
        /// <summary>
        /// IncludeKey setting, true after a reset.
        /// </summary>
        protected bool r;
        /// <summary>
        /// IncludeKeyValue setting, true after a reset.
        /// </summary>
        protected bool fch;
        /// <summary>
        /// KeyInfoDetails stored as a number; rp and M convert it to and from text through DXz.P
        /// and DXz.u.
        /// </summary>
        protected short fci;
        /// <summary>
        /// KeyInfoCustomXML text, empty after a reset.
        /// </summary>
        protected string fcj;
        /// <summary>
        /// Formatting object; the XMLFormatting setting is read through its f and written through
        /// its u, so the instance is kept across sets.
        /// </summary>
        protected DXE fck;
        /// <summary>
        /// Puts every setting back to its default. fce and fcf are cleared, not recreated, so they
        /// must already exist; the constructor creates them before calling this. fcg is not touched
        /// here.
        /// </summary>
        private void ResetDefaults()
        {
            object obj;
            // When an old document exists it goes through pW.e by reference before a new one is
            // assigned. During construction fby is null, so this step is skipped.
            if (fby != null)
            {
                obj = fby;
                pW.e(ref obj);
                fby = (SBXMLCore.TElXMLDOMDocument)obj;
            }
            fby = (new SBXMLCore.TElXMLDOMDocument());
            if (fck != null)
            {
                obj = fck;
                pW.e(ref obj);
                fck = (DXE)obj;
            }
            fck = (new DXE());
            fce.Clear();
            fcf.Clear();
            fcj = ("");
            fca = ("");
            fcb = true;
            fcc = true;
            fcd = false;
            this.r = true;
            fch = true;
            fbz = 0;
            fci = 8;
        }

        /// <summary>
        /// Converts each reference in the list into a new DXT through G and appends it to
        /// target.fax. A null list does nothing.
        /// </summary>
        protected void b(DDY target, SBXMLSec.TElXMLReferenceList references)
        {
            if (references == null)
                return;

            int lastIndex = references.Count - 1;
            int index = 0;

            if (index <= lastIndex)
            {
                // lastIndex becomes an exclusive bound. For Count 3 it goes from 2 to 3, and the
                // loop visits 0, 1 and 2. For Count 0 it starts at -1 and the guard above skips
                // the loop.
                lastIndex = lastIndex + 1;

                do
                {
                    SBXMLSec.TElXMLReference reference = references[index];
                    DXT item = new DXT();
                    try
                    {
                        item.G(reference);
                        target.fax.N(item);
                    }
                    catch (Exception)
                    {
                        // If filling or adding the item fails, the unattached item goes through
                        // pW.e and the exception is rethrown. Items already appended stay in
                        // target.fax.
                        object obj = item;
                        pW.e(ref obj);
                        item = (DXT)obj;
                        throw;
                    }
                    index = index + 1;
                } while (index != lastIndex);
            }
        }

        public string f()
        {
            return fca;
        }

        public void G(string value)
        {
            fca = value;
        }

        public DXc A()
        {
            return fcg;
        }

        /// <summary>
        /// Reads a setting by name and turns it into text through the meta class's yB. Names that
        /// don't match fall through to the base class, so the base class's settings stay reachable.
        /// </summary>
        protected override string rp(string name)
        {
            if (pW.x(name, ("IncludeKey")))
                return yn().yB(this.r);
            else if (pW.x(name, ("IncludeKeyValue")))
                return yn().yB(fch);
            else if (pW.x(name, ("KeyInfoDetails")))
                return yn().yB(DXz.P(fci));
            else if (pW.x(name, ("KeyInfoCustomXML")))
                return yn().yB(fcj);
            else if (pW.x(name, ("XMLFormatting")))
                return yn().yB(fck.f());
            else if (pW.x(name, ("WriteBOM")))
                return yn().yB(fcb);
            else if (pW.x(name, ("NormalizeNewLine")))
                return yn().yB(fcc);
            else if (pW.x(name, ("StripWhitespace")))
                return yn().yB(fcd);
            else
                return base.rp(name);
        }

        /// <summary>
        /// Writes a setting by name, parsing the text through the meta class helpers.
        /// KeyInfoDetails is decoded by DXz.u together with the current fci value. XMLFormatting is
        /// handed to the existing fck, not stored as a string.
        /// </summary>
        protected override void M(string name, string value)
        {
            if (pW.x(name, ("IncludeKey")))
                this.r = yn().u(value);
            else if (pW.x(name, ("IncludeKeyValue")))
                fch = yn().u(value);
            else if (pW.x(name, ("KeyInfoDetails")))
                fci = DXz.u(yn().G(value), fci);
            else if (pW.x(name, ("KeyInfoCustomXML")))
                fcj = yn().G(value);
            else if (pW.x(name, ("XMLFormatting")))
                fck.u(yn().G(value));
            else if (pW.x(name, ("WriteBOM")))
                fcb = yn().u(value);
            else if (pW.x(name, ("NormalizeNewLine")))
                fcc = yn().u(value);
            else if (pW.x(name, ("StripWhitespace")))
                fcd = yn().u(value);
            else
                base.M(name, value);
        }

        /// <summary>
        /// Resets the base state first and this class's settings second, so the defaults here win.
        /// </summary>
        protected override void yk()
        {
            DDE self = this;
            base.yk();
            self.ResetDefaults();
        }

        /// <summary>
        /// After the base step, the current collection goes back to this object's own fcf.
        /// </summary>
        protected override void dI()
        {
            base.dI();
            fcg = fcf;
        }

        /// <summary>
        /// Reacts only when bit 131072 is set in flags. Then it re-targets fcg from the name. If
        /// pW.J holds for the name (the check K uses to reject a missing URL), fcg returns to fcf.
        /// Otherwise the id from cT.yv is looked up in ena: a hit selects that entry's fax, a match
        /// with ene's enk selects fcf, and anything else goes to cT.m.
        /// </summary>
        protected override void rv(string name, int flags)
        {
            base.rv(name, flags);

            if ((flags & 131072) > 0)
            {
                if (pW.J(name))
                {
                    fcg = fcf;
                }
                else
                {
                    string id = cT.yv(name);
                    int index = ena.A(id);

                    if (!(index < 0))
                    {
                        DDY entry = ((DDo)(object)(ena)).G(index);
                        fcg = entry.fax;
                    }
                    else
                        if (SBStrUtils.__Global.StringEquals(id, ((DDY)(object)(ene)).enk))
                            fcg = fcf;
                        else
                            cT.m();
                }
            }
        }

        /// <summary>
        /// fby and fck start null so that ResetDefaults skips the pW.e step for them and simply
        /// creates them. fce and fcf are created before ResetDefaults because it clears them, and
        /// fcg starts on fcf.
        /// </summary>
        public DDE(object owner, object context)
            : base(owner, context)
        {
            DDE self = this;
            fby = null;
            fck = null;
            fce = new DXo();
            fcf = new DXc();
            fcg = fcf;
            self.ResetDefaults();
        }

        /// <summary>
        /// fcg is nulled first because it may alias fcf or a collection owned elsewhere. Then each
        /// owned object goes through pW.e before the base teardown.
        /// </summary>
        public override void ys()
        {
            fcg = null;
            object obj = fcf;
            pW.e(ref obj);
            fcf = (DXc)obj;
            obj = fce;
            pW.e(ref obj);
            fce = (DXo)obj;
            obj = fck;
            pW.e(ref obj);
            fck = (DXE)obj;
            obj = fby;
            pW.e(ref obj);
            fby = (SBXMLCore.TElXMLDOMDocument)obj;
            base.ys();
        }

        [pf("AddKnownNamespace")]
        public void V(string prefix, string namespaceUri)
        {
            DXY knownNamespace = new DXY(prefix, namespaceUri);
            fce.N(knownNamespace);
        }

        /// <summary>
        /// Returns the shared xR instance, which also supplies the yB, u and G conversions used by
        /// rp and M.
        /// </summary>
        public override pu.wy yn()
        {
            return xR.l;
        }

        /// <summary>
        /// Meta class for DDE: yZ reports the type and W builds a new instance for an owner and
        /// context.
        /// </summary>
        public class xR : DDc.xG
        {
            internal static readonly DDE.xR l = new DDE.xR();

            public xR()
            {
            }

            public override Type yZ()
            {
                return typeof(DDE);
            }

            public override object W(object owner, object context)
            {
                return new DDE(owner, context);
            }
        }
    }
}
namespace taltalin
{
    /// <summary>
    /// Background thread that keeps one client WebSocket running. It announces the connection,
    /// pumps incoming data until the socket drops or the thread is terminated, closes the session
    /// and then announces the disconnect.
    /// </summary>
    public class DDl : SBThreading.TElThread
    {
        private SBWebSocketClient.TElWebSocketClient client;

        private SBSocket.TElSocket socket;

        /// <summary>
        /// Handler that receives connect and disconnect notifications; it may be null, in which
        /// case both are skipped.
        /// </summary>
        private DDH eventHandler;

        protected override void Execute()
        {
            DDl self = this;

            try
            {
                if (eventHandler != null)
                {
                    // The key stays empty unless the client's parent is an HTTPS client, in which
                    // case it is read from that client's Sec-WebSocket-Key custom header.
                    string key = "";
                    if (client.ParentObject is SBHTTPSClient.TElHTTPSClient)
                        key = (client.ParentObject as SBHTTPSClient.TElHTTPSClient).GetHeaderByName((client.ParentObject as SBHTTPSClient.TElHTTPSClient).RequestParameters.CustomHeaders, "Sec-WebSocket-Key");
                    eventHandler.FireConnect(key, client.ProtocolStr, client.ExtensionsStr);
                }

                while (true)
                {
                    // Continues only while the thread is not terminated and the socket still
                    // reports issConnected. Either condition failing ends the pump.
                    if (!(self.Terminated ? false : this.socket.State == SBSocket.TElSocketState.issConnected))
                        break;

                    try
                    {
                        // CanReceive(0) checks for data without waiting. When nothing is pending
                        // the thread sleeps 50 ms, so an idle connection is polled about twenty
                        // times a second.
                        if (this.socket.CanReceive(0))
                            client.DataAvailable();
                        else
                            System.Threading.Thread.Sleep(50);
                    }
                    catch (Exception)
                    {
                        // Any error while receiving ends the loop, and the thread moves on to the
                        // close sequence instead of exiting at once.
                        break;
                    }
                }
                try
                {
                    // Starts a close and keeps calling DataAvailable while the client is active
                    // and the socket is connected, so the close exchange can finish before the
                    // socket itself is closed. Errors in this phase are ignored.
                    client.Close(false);
                    while (true)
                    {
                        if (!(!client.Active ? false :
                            this.socket.State == SBSocket.TElSocketState.issConnected))
                            break;
                        client.DataAvailable();
                    }
                    this.socket.Close(false);
                }
                catch (Exception)
                {
                }
            }
            finally
            {
                // Runs even after an exception: the client goes through pW.e, and then the handler
                // is told about the disconnect.
                object obj = client;
                pW.e(ref obj);
                client = (SBWebSocketClient.TElWebSocketClient)obj;
                if (eventHandler != null)
                    eventHandler.FireDisconnect();
            }

        }

        /// <summary>
        /// The thread takes the client, socket and handler it is given. With FreeOnTerminate set it
        /// disposes of itself when it ends, so the DDp owner only drops its reference. DDp calls
        /// Resume after construction.
        /// </summary>
        public DDl(SBWebSocketClient.TElWebSocketClient webSocketClient, SBSocket.TElSocket clientSocket, DDH handler)
            : base(true)
        {
            DDl self = this;
            client = webSocketClient;
            this.socket = clientSocket;
            eventHandler = handler;
            self.FreeOnTerminate = true;
        }

        public override SBThreading.TElThread.MetaClass GetMetaClass()
        {
            return xm.l;
        }

        /// <summary>
        /// Meta class for DDl that reports its type through get_ActualType.
        /// </summary>
        public class xm : SBThreading.TElThread.MetaClass
        {
            internal static readonly DDl.xm l = new DDl.xm();

            public xm()
            {
            }

            public override Type get_ActualType()
            {
                return typeof(DDl);
            }
        }
    }
}
namespace taltalin
{
    /// <summary>
    /// WebSocket client component. K opens the connection, the DDl thread in h runs it, and the
    /// send and ping methods check h before using the client in fcl.
    /// </summary>
    public class DDp : cQ
    {
        /// <summary>
        /// DDH handler set through rq; every forwarding method checks it for null first.
        /// </summary>
        private DDH eventHandler;

        /// <summary>
        /// WebSocket client and socket returned by StartWS and handed to the DDl thread.
        /// </summary>
        protected SBWebSocketClient.TElWebSocketClient fcl;

        protected SBSocket.TElSocket fcm;

        /// <summary>
        /// Running connection thread; non-null means connected as far as f(text), Q and o are
        /// concerned.
        /// </summary>
        protected DDl h;

        /// <summary>
        /// Comma-separated subprotocol list. K sets it just before StartWS so D can read it when
        /// the client is prepared.
        /// </summary>
        protected string fcn;

        /// <summary>
        /// Comma-separated extension list, exposed as the Extensions setting.
        /// </summary>
        protected string i;

        private void ResetSettings()
        {
            fcn = ("");
            i = ("");
        }

        protected override void l(string host, string address, bool[] accept)
        {
            if (this.eventHandler != null)
                this.eventHandler.FireTLSCertValidate(host, address, accept);
        }

        /// <summary>
        /// Passes external-signing requests to the handler; with no handler the signedData array is
        /// left unchanged.
        /// </summary>
        protected override void F(string operationId, string hashAlgorithm, string pars, string data, string[] signedData)
        {
            if (this.eventHandler != null)
                this.eventHandler.FireExternalSign(operationId, hashAlgorithm, pars, data, signedData);
        }

        protected void J(object sender)
        {
            if (this.eventHandler != null)
                this.eventHandler.FireKeepAliveResponse();
        }

        protected void G(object sender, string text, bool last)
        {
            if (this.eventHandler != null)
                this.eventHandler.FireTextData(text, last);
        }

        protected void u(object sender, byte[] data, bool last)
        {
            if (this.eventHandler != null)
                this.eventHandler.FireBinaryData(data, last);
        }

        /// <summary>
        /// Runs when the HTTPS client is about to use a WebSocket client. It adds the configured
        /// subprotocols and extensions first, then routes pong, text and binary events to J, G and
        /// u.
        /// </summary>
        protected void n(object sender, SBWebSocketClient.TElWebSocketClient webSocket, SBHTTPSClient.TElHTTPSClient httpClient)
        {
            DDp self = this;
            self.D(webSocket);
            webSocket.OnPong += new SBWebSocketCommon.TSBWSPongEvent(this.J);
            webSocket.OnTextData += new SBWebSocketCommon.TSBWSTextDataEvent(G);
            webSocket.OnBinaryData += new SBWebSocketCommon.TSBWSBinaryDataEvent(this.u);
        }

        /// <summary>
        /// Every redirection is allowed; the new URL is left as given.
        /// </summary>
        protected override void I(object sender, string url, ref string newUrl, ref bool allow)
        {
            allow = true;
        }

        /// <summary>
        /// Asks the thread to stop and drops the reference; the thread frees itself when it
        /// finishes. Calling this again with no thread does nothing.
        /// </summary>
        protected void f()
        {
            if (h != null)
            {
                h.Terminate();
                h = null;
            }
        }

        /// <summary>
        /// Turns fcn and i into subprotocol and extension entries on the client. Each
        /// comma-separated item is trimmed and split at its first semicolon into a name and
        /// parameter text. For example, "chat; v=1" becomes name "chat" with parameters "v=1". An
        /// item with no semicolon becomes the name with empty parameters. Every entry is added as
        /// active.
        /// </summary>
        protected void D(SBWebSocketClient.TElWebSocketClient webSocket)
        {
            string[] parts;
            int last;
            int index;
            string item;
            int pos;
            string name;
            string parameters;

            if (!SBStrUtils.__Global.StringIsEmpty(fcn))
            {
                parts = SBStrUtils.__Global.StringSplit(fcn, ',', true);

                string[] protocolParts = parts;
                int protocolCount;

                if (parts != null)
                    protocolCount = ((System.Array)protocolParts).Length;
                else
                {
                    protocolCount = 0;
                }
                last = protocolCount - 1;
                index = 0;

                if (index <= last)
                {
                    last++;

                    do
                    {
                        item = pW.D(parts[index]);
                        pos = pW.P(item, (";"));

                        // A semicolon at the very first position fails this test, so the whole
                        // item is used as the name.
                        if (pos > pW.dn())
                        {
                            name = pW.Q(item, pW.dn(), pos + pW.dZ() - 1);
                            parameters = pW.D(pW.D(item, pos + 1));
                        }
                        else
                        {
                            name = item;
                            parameters = ("");
                        }
                        SBWebSocketCommon.TElWebSocketSubProtocol subProtocol = new SBWebSocketCommon.TElWebSocketSubProtocol();
                        subProtocol.Name = name;
                        subProtocol.Active = true;
                        subProtocol.ParamStr = parameters;
                        webSocket.SubProtocols.Add(subProtocol);
                        index = index + 1;
                    } while (index != last);
                }
            }
            if (!SBStrUtils.__Global.StringIsEmpty(i))
            {
                parts = SBStrUtils.__Global.StringSplit(i, ',', true);

                string[] extensionParts = parts;
                int extensionCount;

                if (parts != null)
                    extensionCount = ((System.Array)extensionParts).Length;
                else
                {
                    extensionCount = 0;
                }
                last = extensionCount - 1;
                index = 0;

                if (index <= last)
                {
                    last++;

                    do
                    {
                        item = pW.D(parts[index]);
                        pos = pW.P(item, (";"));

                        if (pos > pW.dn())
                        {
                            name = pW.Q(item, pW.dn(), pos + pW.dZ() - 1);
                            parameters = pW.D(pW.D(item, pos + 1));
                        }
                        else
                        {
                            name = item;
                            parameters = ("");
                        }
                        SBWebSocketCommon.TElWebSocketExtension extension = new SBWebSocketCommon.TElWebSocketExtension();
                        extension.Name = name;
                        extension.Active = true;
                        extension.ParamStr = parameters;
                        webSocket.Extensions.Add(extension);
                        index = index + 1;
                    } while (index != last);
                }
            }
        }

        /// <summary>
        /// Keeps the handler only if it is a DDH; any other object leaves the previous handler in
        /// place.
        /// </summary>
        protected override void rq(object handler, object context)
        {
            if (handler is DDH)
                this.eventHandler = (DDH)handler;
        }

        /// <summary>
        /// Lets the base class attach its own HTTPS client events, then adds the redirection and
        /// WebSocket-preparation hooks this class needs.
        /// </summary>
        protected override void dO()
        {
            DDp self = this;
            ((cQ)self).i(eip);
            eip.OnRedirection += new SBHTTPSClient.TSBHTTPRedirectionEvent(I);
            eip.OnBeforeWebSocketClientUsed += new SBHTTPSClient.TSBHTTPBeforeWebSocketClientUsedEvent(this.n);
        }
        /// <summary>
        /// Reports a live connection only when the thread exists and the client is both present and
        /// active.
        /// </summary>
        public bool w()
        {
            return h != null && fcl != null &&
                fcl.Active;
        }
        protected override string rp(string name)
        {
            if (pW.x(name, ("Extensions")))
                return yn().yB(i);
            else
                return base.rp(name);
        }
        protected override void M(string name, string value)
        {
            if (pW.x(name, ("Extensions")))
                i = yn().G(value);
            else
                base.M(name, value);
        }
        protected override void yk()
        {
            DDp self = this;
            base.yk();
            self.ResetSettings();
        }
        public DDp(object owner, object context)
            : base(owner, context)
        {
            DDp self = this;
            self.ResetSettings();
        }
        public override void ys()
        {
            DDp self = this;
            self.f();
            base.ys();
        }
        /// <summary>
        /// Opens a connection to url using the given subprotocol list. A URL that fails pW.J is
        /// rejected with error 1048577. Any status other than 101 (Switching Protocols) raises an
        /// error carrying that status. On success a DDl thread is created with the current handler
        /// and resumed.
        /// </summary>
        public void K(string url, string protocols)
        {
            DDp self = this;
            if (pW.J(url))
                pW.R(1048577, ("No address specified"));
            self.u();
            try
            {
                // Set before StartWS because D, called from the preparation hook, reads fcn while
                // the client is being set up.
                fcn = protocols;
                self.k(0, ("CWebSocketClient.BeforeConnect.HTTPSClient"), eip);
                int status = eip.StartWS(url, out fcl, out fcm);
                if (status != 101)
                    pW.R(status, "Connection failed");
                h = new DDl(fcl, fcm, this.eventHandler);
                h.Resume();
            }
            catch (pT)
            {
                self.f();
                throw;
            }
            catch (Exception ex)
            {
                self.f();
                lm.b(ex, "Connection failed");
            }
        }
        /// <summary>
        /// Runs the disconnect hook and then stops the thread. The thread's exit path closes the
        /// client and socket, and fires the disconnect event.
        /// </summary>
        public void e()
        {
            DDp self = this;
            self.k(0, ("CWebSocketClient.BeforeDisconnect.HTTPSClient"), eip);
            self.f();
        }
        /// <summary>
        /// Sends a text message. It raises error 1048579 when no thread exists, and passes send
        /// failures to lm.b.
        /// </summary>
        public void f(string text)
        {
            if (h == null)
                pW.R(1048579, ("The client is not connected"));
            try
            {
                fcl.SendText(text);
            }
            catch (Exception ex)
            {
                lm.b(ex, "Failed to send data");
            }
        }

        /// <summary>
        /// Binary counterpart of f(text), with the same connection check and error handling.
        /// </summary>
        public void Q(byte[] data)
        {
            if (h == null)
                pW.R(1048579, ("The client is not connected"));
            try
            {
                fcl.SendData(data);
            }
            catch (Exception ex)
            {
                lm.b(ex, "Failed to send data");
            }
        }
        /// <summary>
        /// Sends a ping and returns true if Ping did not throw; on failure result is set to false
        /// before lm.b handles the exception.
        /// </summary>
        public bool o()
        {
            if (h == null)
                pW.R(1048579, ("The client is not connected"));
            bool result;
            try
            {
                fcl.Ping();
                result = true;
            }
            catch (Exception ex)
            {
                result = false;
                lm.b(ex, "Failed to send data");
            }
            return result;
        }
        public override pu.wy yn()
        {
            return xv.b;
        }

        /// <summary>
        /// Meta class for DDp: yZ reports the type and W builds a new instance.
        /// </summary>
        public class xv : cQ.wQ
        {
            internal static readonly DDp.xv b = new DDp.xv();

            public xv()
            {
            }

            public override Type yZ()
            {
                return typeof(DDp);
            }

            public override object W(object owner, object context)
            {
                return new DDp(owner, context);
            }
        }
    }
}
namespace taltalin
{
    /// <summary>
    /// HTTP client component that sets the request content type before passing the URL and body to
    /// the base class's J or N methods.
    /// </summary>
    public class DaJ : cQ
    {
        public DaJ(object owner, object context)
            : base(owner, context)
        {

        }

        public override void ys()
        {
            base.ys();
        }

        /// <summary>
        /// Sends the body as JSON through J.
        /// </summary>
        public void G(string url, string body)
        {
            DaJ self = this;
            eiu.lJ(("application/json"));
            self.J(url, body);
        }

        /// <summary>
        /// Sends the body as JSON through N.
        /// </summary>
        public void u(string url, string body)
        {
            DaJ self = this;
            eiu.lJ(("application/json"));
            self.N(url, body);
        }
        /// <summary>
        /// Sends the body as XML through J.
        /// </summary>
        public void L(string url, string body)
        {
            DaJ self = this;
            eiu.lJ(("application/xml"));
            self.J(url, body);
        }
        /// <summary>
        /// Sends the body as XML through N.
        /// </summary>
        public void K(string url, string body)
        {
            DaJ self = this;
            eiu.lJ(("application/xml"));
            self.N(url, body);
        }
        public override pu.wy yn()
        {
            return xw.H;
        }

        /// <summary>
        /// Meta class for DaJ; dT and dr only defer to the base class.
        /// </summary>
        public class xw : cQ.wQ
        {
            internal static readonly DaJ.xw H = new DaJ.xw();

            public xw()
            {

            }

            public override Type yZ()
            {
                return typeof(DaJ);
            }

            public override object W(object owner, object context)
            {
                return new DaJ(owner, context);
            }

            public override void dT()
            {
                base.dT();
            }

            public override void dr()
            {
                base.dr();
            }
        }
    }
}
namespace taltalin
{
    /// <summary>
    /// WebSocket server component. dE attaches the server's events, and each handler forwards to
    /// fad as a DaD when a handler is set.
    /// </summary>
    public class Daa : EY
    {
        private void Initialize()
        {
        }

        protected void Q(object sender, long connectionId)
        {
            if (fad != null)
                ((object)fad as DaD).FireKeepAliveResponse(connectionId);
        }

        protected void J(object sender, long connectionId, string text, bool last)
        {
            if (fad != null)
                ((object)fad as DaD).FireTextData(connectionId, text, last);
        }

        protected void D(object sender, long connectionId, byte[] data, bool last)
        {
            if (fad != null)
                ((object)fad as DaD).FireBinaryData(connectionId, data, last);
        }

        /// <summary>
        /// Announces a new connection twice: first as an "Open" notification whose text joins
        /// ConnectionId, QueryString, Key, SubProtocol and Extensions with semicolons, then as a
        /// typed connect event.
        /// </summary>
        protected void E(object sender, long connectionId, SBWebSocketServer.TElWebSocketServer webSocket)
        {
            if (fad != null)
            {
                fad.FireNotification(("Open"), ("ConnectionId=") + pW.Wb(connectionId) + (";QueryString=") + webSocket.PeerQueryString + (";Key=") + webSocket.PeerKeyStr + (";SubProtocol=") + webSocket.PeerSubProtocolStr + (";Extensions=") + webSocket.PeerExtensionsStr);
                ((object)fad as DaD).FireWebSocketConnect(connectionId, webSocket.PeerQueryString, webSocket.PeerKeyStr,
                    webSocket.PeerSubProtocolStr, webSocket.PeerExtensionsStr);
            }
        }

        /// <summary>
        /// Sends a "Close" notification with the connection id, then the typed disconnect event.
        /// </summary>
        protected void f(object sender, long connectionId, bool flag, int code)
        {
            if (fad != null)
            {
                fad.FireNotification(("Close"), ("ConnectionId=") + pW.Wb(connectionId));
                ((object)fad as DaD).FireWebSocketDisconnect(connectionId);
            }
        }

        /// <summary>
        /// WebSocket support is switched on after the base class has built the server, so every
        /// server created here accepts upgrades.
        /// </summary>
        protected override SBSSLServer.TElSimpleSSLServer dC()
        {
            SBSSLServer.TElSimpleSSLServer server = base.dC();
            T.AllowWebSockets = true;
            return server;
        }

        /// <summary>
        /// Stores the handler only when it is a DaD, which keeps the casts in the forwarding
        /// methods from producing null.
        /// </summary>
        protected override void rI(object handler, object context)
        {
            if (handler is DaD)
                fad = (DaD)handler;
        }

        protected override void dE()
        {
            T.OnWebSocketOpenConnection += new SBHTTPSServer.TSBSimpleHTTPSWSOpenConnectionEvent(this.E);
            T.OnWebSocketCloseConnection += new SBHTTPSServer.TSBSimpleHTTPSWSCloseConnectionEvent(f);
            T.OnWebSocketPong += new SBHTTPSServer.TSBSimpleHTTPSWSPongEvent(Q);
            T.OnWebSocketTextData += new SBHTTPSServer.TSBSimpleHTTPSWSTextDataEvent(this.J);
            T.OnWebSocketBinaryData += new SBHTTPSServer.TSBSimpleHTTPSWSBinaryDataEvent(this.D);
            T.OnAuthAttempt += new SBHTTPSServer.TSBSimpleHTTPSServerAuthAttemptEvent(this.r);
            T.OnRequest += new SBHTTPSServer.TSBSimpleHTTPSServerRequestEvent(v);
        }

        /// <summary>
        /// allow is wrapped into the array form by pW.Wq so the handler can change it, and is read
        /// back with pW.Wx afterwards.
        /// </summary>
        protected override void r(object sender, long connectionId, string method, string uri, string authMethod, string user, string password, ref bool allow)
        {
            bool[] allowed = pW.Wq(allow);

            if (fad != null)
                ((object)fad as DaD).FireAuthAttempt(connectionId, method, uri, authMethod, user, password, allowed);

            allow = pW.Wx(allowed);
        }

        /// <summary>
        /// With a handler set, GET requests go to FireGetRequest, while other methods are answered
        /// with status 405 and marked handled. Without a handler, handled keeps its incoming value.
        /// </summary>
        protected override void v(object sender, long connectionId, SBHTTPSServer.TElHTTPServerRequestParams request, SBHTTPSServer.TElHTTPServerResponseParams response, ref bool handled)
        {
            bool[] handledFlag = pW.Wq(handled);

            if (fad != null)
                if (request.Method == SBHTTPCommon.hmGET)
                    ((object)fad as DaD).FireGetRequest(connectionId, request.URL, handledFlag);
                else
                {
                    response.StatusCode = 405;
                    handledFlag = pW.Wq(true);
                }
            handled = pW.Wx(handledFlag);
        }
        
        protected override string rp(string name)
        {
            string result = base.rp(name);
            return result;
        }

        protected override void M(string name, string value)
        {
            base.M(name, value);
        }

        protected override void yk()
        {
            Daa self = this;
            base.yk();
            self.Initialize();
        }

        public Daa(object owner, object context)
            : base(owner, context)
        {
            Daa self = this;
            self.Initialize();
        }

        public override void ys()
        {
            base.ys();
        }

        /// <summary>
        /// Runs the before-start hook on fab before the base class starts the server; dM does the
        /// same before stopping.
        /// </summary>
        public override void ds()
        {
            Daa self = this;
            self.k(0, ("CWebSocketServer.BeforeStartServer.HTTPSServer"), fab);
            base.ds();
        }

        public override void dM()
        {
            Daa self = this;
            self.k(0, ("CWebSocketServer.BeforeStopServer.HTTPSServer"), fab);
            base.dM();
        }

        /// <summary>
        /// Each send method first runs the u check inherited through DDW, then sends to the given
        /// connection and passes failures to lm.b.
        /// </summary>
        public override void rW(long connectionId, string text)
        {
            Daa self = this;
            ((DDW)self).u();
            try
            {
                T.SendWSText(connectionId, text);
            }
            catch (Exception ex)
            {
                lm.b(ex, "Failed to send data");
            }
        }

        public override void rp(long connectionId, byte[] data)
        {
            Daa self = this;
            ((DDW)self).u();
            try
            {
                T.SendWSData(connectionId, data);
            }
            catch (Exception ex)
            {
                lm.b(ex, "Failed to send data");
            }
        }

        /// <summary>
        /// Pings one connection and returns true if SendWSPing did not throw.
        /// </summary>
        public override bool dr(long connectionId)
        {
            Daa self = this;
            ((DDW)self).u();
            bool result;
            try
            {
                T.SendWSPing(connectionId);
                result = true;
            }
            catch (Exception ex)
            {
                result = false;
                lm.b(ex, "Failed to send data");
            }
            return result;
        }

        public override pu.wy yn()
        {
            return xx.o;
        }

        /// <summary>
        /// Meta class for Daa: yZ reports the type and W builds a new instance.
        /// </summary>
        public class xx : EY.wn
        {
            internal static readonly Daa.xx o = new Daa.xx();

            public xx()
            {

            }

            public override Type yZ()
            {
                return typeof(Daa);
            }

            public override object W(object owner, object context)
            {
                return new Daa(owner, context);
            }

            public override void dT()
            {
                base.dT();
            }

            public override void dr()
            {
                base.dr();
            }
        }
    }
}
namespace taltalin
{
    /// <summary>
    /// Mail address item holding an address (b), a display name (U) and a third text value (fco).
    /// Setters trim their input, run it through Dmn and trim again.
    /// </summary>
    public class DaI : pn
    {
        protected internal string b;

        protected internal string U;

        protected internal string fco;

        /// <summary>
        /// Sets all three strings to the pW.aT default; used by the constructors, by rs for a null
        /// source, and by ys.
        /// </summary>
        protected internal void G()
        {
            b = (pW.aT());
            U = (pW.aT());
            fco = (pW.aT());
        }

        /// <summary>
        /// Copies all three fields from another DaI. A null source resets this item, and a source
        /// of another type goes to pW.ah.
        /// </summary>
        public override void rs(pn source)
        {
            DaI self = this;

            if (source == null)
            {
                self.G();
                return;
            }
            if (!((object)source is DaI))
                pW.ah();
            b = ((object)source as DaI).b;
            U = ((object)source as DaI).U;
            fco = ((object)source as DaI).fco;
        }

        public override pn yE()
        {
            return new DaI();
        }

        public DaI()
        {
            DaI self = this;
            self.G();
        }

        public DaI(string address)
        {
            DaI self = this;
            self.G();
            // The address is trimmed, converted by Dmn.Dk and trimmed again; the name in the
            // two-argument form goes through Dmn.DV the same way.
            b = (SBStrUtils.__Global.StringTrim(Dmn.Dk(SBStrUtils.__Global.StringTrim(address))));
        }

        public DaI(string name, string address)
        {
            DaI self = this;
            self.G();
            U = (SBStrUtils.__Global.StringTrim(Dmn.DV(SBStrUtils.__Global.StringTrim(name))));
            b = (SBStrUtils.__Global.StringTrim(Dmn.Dk(SBStrUtils.__Global.StringTrim(address))));
        }

        public override void ys()
        {
            DaI self = this;
            self.G();
            base.ys();
        }

        /// <summary>
        /// True only when pW.J holds for both the address and the name.
        /// </summary>
        public bool R()
        {
            return pW.J(b) && pW.J(U);
        }

        public string m()
        {
            return b;
        }

        public string w()
        {
            return U;
        }

        public string x()
        {
            return fco;
        }

        /// <summary>
        /// Normalizes the address like the constructor does, and raises error 1048577 instead of
        /// storing it when pW.J holds for the result. Unlike the constructor, this path checks its
        /// input.
        /// </summary>
        public void G(string address)
        {
            string normalized = SBStrUtils.__Global.StringTrim(Dmn.Dk(SBStrUtils.__Global.StringTrim(address)));

            if (pW.J(normalized))
                pW.R(1048577, ("A mail address is required"));
            b = normalized;
        }

        public void u(string name)
        {
            U = (SBStrUtils.__Global.StringTrim(Dmn.DV(SBStrUtils.__Global.StringTrim(name))));
        }

        public void L(string value)
        {
            fco = (SBStrUtils.__Global.StringTrim(Dmn.DV(SBStrUtils.__Global.StringTrim(value))));
        }

        [SpecialName]
        public string J()
        {
            DaI self = this;
            return self.m();
        }

        /// <summary>
        /// Paired accessors forward to m/G, w/u and x/L, so setting the address through K goes
        /// through the check in G.
        /// </summary>
        [SpecialName]
        public void K(string value)
        {
            DaI self = this;
            self.G(value);
        }

        [SpecialName]
        public string L()
        {
            DaI self = this;
            return self.w();
        }

        [SpecialName]
        public void i(string value)
        {
            DaI self = this;
            self.u(value);
        }

        [SpecialName]
        public string Q()
        {
            DaI self = this;
            return self.x();
        }

        [SpecialName]
        public void t(string value)
        {
            DaI self = this;
            self.L(value);
        }
    }
}
namespace taltalin
{
    /// <summary>
    /// List of DaI items; the base class uses yW to create items and yM to create an empty list of
    /// the same kind.
    /// </summary>
    public class Daf : pm, System.Collections.IList
    {
        /// <summary>
        /// Casts the element returned by the base P at index to DaI; R forwards here.
        /// </summary>
        protected internal DaI G(int index)
        {
            Daf self = this;
            return (DaI)self.P(index);
        }

        public override pm yM()
        {
            return new Daf();
        }

        public override pn yW()
        {
            return new DaI();
        }

        public Daf()
        {

        }

        public override void ys()
        {
            base.ys();
        }

        [SpecialName]
        public DaI R(int index)
        {
            Daf self = this;
            return self.G(index);
        }
    }
}
namespace taltalin
{
    /// <summary>
    /// Attachment-like item holding a media type split into W and fcp, dates, data bytes, several
    /// text fields, a flag h and a size in fcu.
    /// </summary>
    public class DaX : pn
    {
        protected internal string fcp;

        protected internal string W;

        protected internal DateTime fcq;

        protected internal byte[] fcr;

        protected internal string M;

        protected internal string q;

        protected internal string fcs;

        protected internal bool h;

        protected internal DateTime fct;

        protected internal DateTime a;

        protected internal System.Int64 fcu;

        /// <summary>
        /// Sets every field to its default. Dates come from pW.ay and data from pW.ar, and the size
        /// starts at -1.
        /// </summary>
        protected internal void G()
        {
            fcp = (pW.aT());
            W = (pW.aT());
            fcq = (pW.ay());
            fcr = (pW.ar());
            M = (pW.aT());
            q = (pW.aT());
            fcs = (pW.aT());
            h = false;
            fct = (pW.ay());
            a = (pW.ay());
            fcu = (((System.Int64)(-1)));
        }

        /// <summary>
        /// Stores the name through pW.Wg and keeps the data array as given. The size becomes the
        /// array length, or 0 when data is null, so a 10-byte array sets fcu to 10.
        /// </summary>
        protected internal void b(string name, byte[] data)
        {
            q = (pW.Wg(name));
            fcr = data;
            DaX self = this;
            byte[] buffer = fcr;
            int length;

            if (buffer != null)
                length = ((System.Array)buffer).Length;
            else
            {
                length = 0;
            }
            self.fcu = (((System.Int64)(length)));
        }

        /// <summary>
        /// Copies every field from another DaX. Dates go through DateTimeClone and data through
        /// pW.Wh. A null source resets this item, and any other type goes to pW.ah.
        /// </summary>
        public override void rs(pn source)
        {
            DaX self = this;

            if (source == null)
            {
                self.G();
                return;
            }
            if (!((object)source is DaX))
                pW.ah();
            fcp = ((object)source as DaX).fcp;
            W = ((object)source as DaX).W;
            fcq = SBDateUtils.__Global.DateTimeClone(((object)source as DaX).fcq);
            fcr = (pW.Wh(((object)source as DaX).fcr));
            M = ((object)source as DaX).M;
            q = ((object)source as DaX).q;
            fcs = ((object)source as DaX).fcs;
            h = ((object)source as DaX).h;
            fct = SBDateUtils.__Global.DateTimeClone(((object)source as DaX).fct);
            a = SBDateUtils.__Global.DateTimeClone(((object)source as DaX).a);
            fcu = ((object)source as DaX).fcu;
        }

        public override pn yE()
        {
            return new DaX();
        }

        public DaX()
        {
            DaX self = this;
            self.G();
        }

        /// <summary>
        /// Builds an item with only the h flag set.
        /// </summary>
        public DaX(bool flag)
        {
            DaX self = this;
            self.G();
            h = flag;
        }

        /// <summary>
        /// Builds an item and parses contentType through R.
        /// </summary>
        public DaX(string contentType)
        {
            DaX self = this;
            self.G();
            self.R(contentType);
        }

        public override void ys()
        {
            DaX self = this;
            self.G();
            base.ys();
        }

        public bool u()
        {
            return h;
        }

        public string L()
        {
            return fcp;
        }

        public string K()
        {
            return W;
        }

        /// <summary>
        /// Date getters that return text format their DateTime through pW.u; the matching text
        /// setters parse through pW.c.
        /// </summary>
        public string i()
        {
            return pW.u(fcq);
        }

        public byte[] t()
        {
            return fcr;
        }

        public string f()
        {
            return M;
        }

        public string Q()
        {
            return q;
        }

        public string m()
        {
            return fcs;
        }

        public string w()
        {
            return pW.u(fct);
        }

        public string P()
        {
            return pW.u(a);
        }

        public System.Int64 x()
        {
            return fcu;
        }

        public void G(string value)
        {
            fcp = value;
        }

        /// <summary>
        /// Splits a media type at '/'. "text/plain" gives W "text" and fcp "plain". Any other
        /// number of parts, such as "text" or "a/b/c", stores the whole value in W and leaves fcp
        /// unchanged.
        /// </summary>
        public void R(string value)
        {
            string[] parts = SBStrUtils.__Global.StringSplit(value, ('/'));

            string[] partsCopy = parts;
            int count;

            if (parts != null)
                count = ((System.Array)partsCopy).Length;
            else
            {
                count = 0;
            }
            if (count == 2)
            {
                W = parts[0];
                fcp = parts[1];
            }
            else
                W = value;
        }

        public void m(string value)
        {
            fcq = pW.c(value);
        }

        /// <summary>
        /// Unlike b, which stores the array as given, this setter passes it through pW.Wh first.
        /// </summary>
        public void w(byte[] value)
        {
            fcr = pW.Wh(value);
        }

        public void x(string value)
        {
            M = value;
        }

        public void J(string value)
        {
            q = value;
        }

        public void L(string value)
        {
            fcs = value;
        }

        public void Q(string value)
        {
            fct = pW.c(value);
        }

        public void i(string value)
        {
            a = pW.c(value);
        }

        /// <summary>
        /// Sets the size directly; it isn't checked against the stored data.
        /// </summary>
        public void u(System.Int64 value)
        {
            fcu = (value);
        }

        [SpecialName]
        public string b()
        {
            DaX self = this;
            return self.L();
        }

        [SpecialName]
        public void P(string value)
        {
            DaX self = this;
            self.G(value);
        }

        [SpecialName]
        public string z()
        {
            DaX self = this;
            return self.K();
        }

        [SpecialName]
        public void D(string value)
        {
            DaX self = this;
            self.R(value);
        }

        [SpecialName]
        public void c(string value)
        {
            DaX self = this;
            self.m(value);
        }

        /// <summary>
        /// Gh/z, GL/Rx and Gr reach the DateTime fields directly, without the text conversion of
        /// the other date accessors.
        /// </summary>
        [SpecialName]
        public DateTime Gh()
        {
            return fcq;
        }

        [SpecialName]
        public void z(DateTime value)
        {
            fcq = value;
        }

        [SpecialName]
        public byte[] GG()
        {
            DaX self = this;
            return self.t();
        }

        [SpecialName]
        public void RG(byte[] value)
        {
            DaX self = this;
            self.w(value);
        }

        [SpecialName]
        public string Gy()
        {
            DaX self = this;
            return self.f();
        }

        [SpecialName]
        public void RR(string value)
        {
            DaX self = this;
            self.x(value);
        }

        [SpecialName]
        public string Gu()
        {
            DaX self = this;
            return self.Q();
        }

        [SpecialName]
        public void Rm(string value)
        {
            DaX self = this;
            self.J(value);
        }

        [SpecialName]
        public string Gn()
        {
            DaX self = this;
            return self.m();
        }

        [SpecialName]
        public void Rv(string value)
        {
            DaX self = this;
            self.L(value);
        }

        [SpecialName]
        public void Rw(string value)
        {
            DaX self = this;
            self.Q(value);
        }

        [SpecialName]
        public DateTime GL()
        {
            return fct;
        }

        [SpecialName]
        public void Rx(DateTime value)
        {
            fct = value;
        }

        [SpecialName]
        public void Ra(string value)
        {
            DaX self = this;
            self.i(value);
        }

        [SpecialName]
        public DateTime Gr()
        {
            return a;
        }

        [SpecialName]
        public System.Int64 GK()
        {
            DaX self = this;
            return self.x();
        }

        [SpecialName]
        public void RJ(System.Int64 value)
        {
            DaX self = this;
            self.u(value);
        }
    }
}
namespace taltalin
{
    /// <summary>
    /// List of DaX items; yW creates items and yM creates an empty list of the same kind.
    /// </summary>
    public class Dag : pm, System.Collections.IList
    {
        /// <summary>
        /// Casts the element returned by the base P at index to DaX.
        /// </summary>
        protected internal DaX b(int index)
        {
            Dag self = this;
            return (DaX)self.P(index);
        }

        public override pm yM()
        {
            return new Dag();
        }

        public override pn yW()
        {
            return new DaX();
        }

        public Dag()
        {

        }

        public override void ys()
        {
            base.ys();
        }
    }
}
