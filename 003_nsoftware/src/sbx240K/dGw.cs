/*
 * Runs a SAML service-provider HTTP server held in o and forwards its events to Y as Fire calls.
 * Ref values travel to Y inside arrays and are copied back, so Y can change them. Settings come in
 * through accessor pairs, the named-setting pair Yi and q, and the metadata loader vF. WS pushes
 * certificates and the endpoint lists gbo and gbp into o before start, and vl copies o's state
 * back into those lists after metadata loads. Resources are served from disk through l, or for
 * custom responses from Y's data buffered via U in dtO handles. The constructor creates every
 * store before ResetState builds o, and vo passes them all through Qe.G.
 */
namespace sbx240K
{
	/// <summary>
	/// Derives from dti and uses members it does not declare: etp, gbo, gbp, gbq, gbr, gbu, gbw,
	/// gbx, gcb, gcc, k(), W(int, int), s(result) and several J overloads. Every handler here first
	/// needs o to be wired by ResetState, and most do nothing without Y.
	/// </summary>
	public class dGw : dti
	{
		/// <summary>
		/// Target of every Fire call in this class. The constructor sets it only when its first
		/// argument is a dGi, and it is never set anywhere else here. Each event handler checks it
		/// for null first, so while it is null events are dropped and ref arguments keep the values
		/// the server gave them.
		/// </summary>
		protected dGi Y;
		/// <summary>
		/// Disk adapter for resources without a custom response: J opens files, x reads, L appends,
		/// W closes. Its BasePath is read by G, set by s, checked by WS and listed by WS when no
		/// protected resources were configured.
		/// </summary>
		protected SBDiskFSAdapter.TElDiskFileSystemAdapter l;
		/// <summary>
		/// Called by x, L and the accessors vo/vX/fK with a connection id and a resource name: d
		/// stores bytes, Yf returns bytes, and Yr runs after every custom read or write. ResetState
		/// calls F on it.
		/// </summary>
		protected zB U;
		/// <summary>
		/// When true, WS neither requires BasePath nor activates o, and vD, vS and ff skip their
		/// "not active" check. It is read by vF(), set by A(bool) and set back to false by
		/// ResetState.
		/// </summary>
		protected bool e;
		/// <summary>
		/// The SAML SP server. ResetState replaces it with a new instance and attaches every
		/// handler again, so settings written through the accessors before a reset are lost. Code
		/// must always use this field rather than keep its own reference to an earlier server.
		/// </summary>
		protected SBSAMLServiceProvider.TElSimpleSAMLSPServer o;
		/// <summary>
		/// Session manager created once in the constructor and attached to each new o, and attached
		/// again after metadata loads in vF. Yi and q cast it to TElMemorySessionManager; the cast
		/// holds because that is the type the constructor creates. WS locks it while resetting
		/// cached metadata.
		/// </summary>
		protected SBXMLSAMLCommon.TElCustomSessionManager fpr;
		/// <summary>
		/// Assertion one-time-use cache, created once and attached to every o that ResetState
		/// builds. It is cleared on each reset so that the new server starts without remembered
		/// assertions.
		/// </summary>
		protected SBSAMLServiceProvider.TElSAMLCustomOneTimeUseCache D;
		protected ddH V;
		protected ddH fps;
		/// <summary>
		/// Memory store filled from V in WS and assigned to o.CertStorage. WM and ResetState clear
		/// it.
		/// </summary>
		protected SBCustomCertStorage.TElMemoryCertStorage fpt;
		/// <summary>
		/// Owned signing-certificate list behind C. Setter F(ddH) loads into it, and WS copies it
		/// into fpv when it has entries.
		/// </summary>
		protected ddH fpu;
		/// <summary>
		/// Published side of fpu: either fpu or null, returned by vN and Wq. The X handler checks
		/// whether it has entries before attaching fpv.
		/// </summary>
		protected ddH C;
		/// <summary>
		/// Store filled from fpu in WS and assigned to o.SigningCertStorage. The signing branch of
		/// X attaches it to a signature handler when Wq() has entries. WM and ResetState clear it.
		/// </summary>
		protected SBCustomCertStorage.TElMemoryCertStorage fpv;
		/// <summary>
		/// Owned signing-certificate holder. N(ddf) loads into it or invalidates its certificate.
		/// The signing branch of X takes its certificate directly, whatever f currently holds.
		/// </summary>
		protected ddf K;
		/// <summary>
		/// Published signing certificate: K or null. F copies its certificate into
		/// o.SigningCertificate, and vG returns it.
		/// </summary>
		protected ddf f;
		/// <summary>
		/// Owned encryption-certificate holder behind fpx, managed by Z(ddf).
		/// </summary>
		protected ddf fpw;
		/// <summary>
		/// Published encryption certificate: fpw or null. F copies it into o.EncryptionCertificate.
		/// </summary>
		protected ddf fpx;
		/// <summary>
		/// Owned metadata-signing-certificate holder behind fpz, managed by BD.
		/// </summary>
		protected ddf fpy;
		/// <summary>
		/// Published metadata-signing certificate: fpy or null. F copies it into
		/// o.MetaSigningCertificate, and BD keeps o.SignMetadata equal to whether it is set.
		/// </summary>
		protected ddf fpz;
		/// <summary>
		/// Owned signing-key holder behind fqb, managed by BO. The constructor creates it.
		/// </summary>
		protected nH fqa;
		/// <summary>
		/// Published signing key: fqa or null. F copies its q into o.SigningKey only when q is a
		/// TElPublicKeyMaterial.
		/// </summary>
		protected nH fqb;
		/// <summary>
		/// TempPath setting. Yi and q read and write it, and ResetState empties it; nothing else
		/// here reads it.
		/// </summary>
		protected string fqc;
		/// <summary>
		/// Object whose dr() value sets o.UseIPv6 when WS starts the server. ResetState calls dH on
		/// it and vo passes it through Qe.G.
		/// </summary>
		protected @as fqd;
		/// <summary>
		/// Applied to o with J(o) in WS before the server starts. ResetState calls LW on it.
		/// </summary>
		protected au fqe;
		protected ddJ fqf;
		/// <summary>
		/// DualStack setting, copied into o.SocketSettings.DualStack by WS. ResetState sets it
		/// false.
		/// </summary>
		protected bool g;
		/// <summary>
		/// Organization name. The metadata handler M adds an Organization element only when this is
		/// non-empty. X may overwrite it from fqu.
		/// </summary>
		protected string fqg;
		/// <summary>
		/// Organization display name, added to the metadata only together with a non-empty
		/// organization name.
		/// </summary>
		protected string fqh;
		/// <summary>
		/// Organization URL, added to the metadata only together with a non-empty organization
		/// name.
		/// </summary>
		protected string v;
		/// <summary>
		/// Language applied to each organization element the metadata handler adds.
		/// </summary>
		protected string fqi;
		/// <summary>
		/// Contact-person specification: ';'-separated key=value items that the metadata handler M
		/// turns into one ContactPerson element.
		/// </summary>
		protected string fqj;
		/// <summary>
		/// Attribute-consuming-service specification: ';'-separated key=value items that M turns
		/// into one AttributeConsumingService element.
		/// </summary>
		protected string fqk;
		/// <summary>
		/// IDPSSO, IDPSLS, IDPARS and IDPAQS strings. Yi and q read and write them and ResetState
		/// empties them.
		/// </summary>
		protected string fql;
		protected string fqm;
		protected string fqn;
		protected string H;
		/// <summary>
		/// SAMLAction, SAMLResourceProtected and SAMLResourceSpecial values. Only Yi and q touch
		/// them, and ResetState resets them.
		/// </summary>
		protected string fqo;
		protected bool fqp;
		protected bool fqq;
		/// <summary>
		/// Bytes behind both SAMLBuffer and SAMLString in Yi and q: one setting writes them, the
		/// other reads the same bytes back in its own form.
		/// </summary>
		protected byte[] fqr;
		protected SBSharedResource.TElSharedResource n;
		/// <summary>
		/// Client-certificate mode read by WS: 0 turns client authentication off, 1 requests a
		/// certificate, any other value requires one.
		/// </summary>
		protected int fqs;
		/// <summary>
		/// Set by Bs from the details of one connection and returned by WX. ResetState and each new
		/// Bs call pass the previous value through Qe.G before replacing it.
		/// </summary>
		protected zK fqt;
		/// <summary>
		/// Client certificates of the connection last given to Bs, added one at a time with df. Bs
		/// and ResetState clear it, and Wt returns it.
		/// </summary>
		protected ddH S;
		/// <summary>
		/// Settings read by X: metadata URL and organization and contact fields. The constructor
		/// registers c with it, so whenever it calls back, gbu is set. vl(true, …) and ResetState
		/// call d on it.
		/// </summary>
		protected dtB fqu;
		
		/// <summary>
		/// Puts the component back in its starting state around a new o. Objects that outlive o
		/// (fpr, D, the certificate lists and stores, U) are cleared in place rather than replaced,
		/// so references handed out earlier stay valid. It must run only after the constructor has
		/// created every field it touches, which is why the constructor calls it last.
		/// </summary>
		private void ResetState()
		{
			// Buffered custom-response data and the owned certificate lists and stores are emptied
			// before the new server exists, so none of them carry over.
			U.F();
			V.Clear();
			fpt.Clear();
			fpu.Clear();
			fpv.Clear();
			// The session manager and the one-time-use cache are cleared before they are attached
			// to the new o, so the new server starts with no sessions and no remembered assertion
			// IDs.
			fpr.Clear();
			D.Clear();
			object temp;
			// A previous server is passed through Qe.G before replacement. On the call from the
			// constructor o is still null, so this branch is skipped.
			if (o != null)
			{
				temp = (object) o;
				Qe.G(ref temp);
				o = (SBSAMLServiceProvider.TElSimpleSAMLSPServer) temp;
			}
			o = new SBSAMLServiceProvider.TElSimpleSAMLSPServer();
			// The same session manager and cache objects are attached to every rebuilt server, so
			// the settings Yi/q write to fpr survive resets even though o's own properties do not.
			o.SessionManager = fpr;
			o.AssertionsOneTimeUseCache = D;
			// Several events share one handler name (A, h, O, J, x, L, W, b, F, M, R, a, u, q, X,
			// w, s, k, T, E, B, G, N). C# picks the overload by the delegate type, so changing any
			// handler's parameter list can quietly bind an event to a different overload or stop
			// the code compiling.
			o.OnAccept += new SBTCPServer.TSBTCPServerAcceptEvent(A);
			o.OnConnect += new SBTCPServer.TSBTCPServerConnectEvent(h);
			o.OnDisconnect += new SBTCPServer.TSBTCPServerDisconnectEvent(O);
			// Both are named J, but the delegate types pick different overloads: the one with
			// seven parameters reports the request to Y, and the one with four returns the handle
			// that x, L and W receive later.
			o.OnResourceRequested += new SBXMLSAMLCommon.TSBSAMLResourceRequestedEvent(J);
			o.OnResourceOpen += new SBXMLSAMLCommon.TSBSAMLResourceOpenEvent(J);
			o.OnResourceRead += new SBXMLSAMLCommon.TSBSAMLResourceReadEvent(x);
			o.OnResourceWrite += new SBXMLSAMLCommon.TSBSAMLResourceWriteEvent(L);
			o.OnResourceClose += new SBXMLSAMLCommon.TSBSAMLResourceCloseEvent(W);
			o.OnSSLError += new SBUtils.TSBErrorEvent(b);
			// Creation and destruction share F, which tells them apart by session stage.
			o.OnSessionCreate += new SBXMLSAMLCommon.TSBSAMLSessionEvent(F);
			o.OnSessionDestroy += new SBXMLSAMLCommon.TSBSAMLSessionEvent(F);
			// OnMetadataPrepared, OnLogout and OnResponsePrepared all bind to overloads of M; each
			// delegate type selects its own overload.
			o.OnMetadataPrepared += new SBXMLSAMLCommon.TSBSAMLMetadataPreparedEvent(M);
			o.OnChangeSessionStage += new SBSAMLServiceProvider.TSBSAMLChangeSPSessionStageEvent(R);
			o.OnResponderError += new SBXMLSAMLCommon.TSBSAMLResponderErrorEvent(a);
			o.OnLogout += new SBXMLSAMLCommon.TSBSAMLLogoutEvent(M);
			o.OnRequestPrepared += new SBXMLSAMLCommon.TSBSAMLRequestPreparedEvent(X);
			o.OnRequestReceived += new SBXMLSAMLCommon.TSBSAMLRequestReceivedEvent(Q);
			o.OnResponseReceived += new SBXMLSAMLCommon.TSBSAMLResponseReceivedEvent(I);
			o.OnResponsePrepared += new SBXMLSAMLCommon.TSBSAMLResponsePreparedEvent(M);
			o.OnBindingXMLPrepared += new SBXMLSAMLBind.TSBSAMLBindingXMLPreparedEvent(u);
			o.OnBindingXMLReceived += new SBXMLSAMLBind.TSBSAMLBindingXMLReceivedEvent(J);
			o.OnBeforeBindingUse += new SBXMLSAMLCommon.TSBSAMLBeforeBindingUseEvent(u);
			o.OnResponseStatusCode += new SBXMLSAMLCommon.TSBSAMLResponseStatusCodeEvent(O);
			o.OnListeningStarted += new SBTCPServer.TSBTCPServerListeningStartedEvent(B);
			o.OnListeningStopped += new SBTCPServer.TSBTCPServerListeningStoppedEvent(w);
			o.OnException += new SBTCPServer.TSBTCPServerInternalExceptionEvent(N);
			// Session-info, save and retrieve hand session state to Y, so sessions can be saved
			// and restored through Y as well as kept in fpr.
			o.OnSessionInfoNeeded += new SBXMLSAMLCommon.TSBSAMLSessionInfoNeededEvent(G);
			o.OnSaveSessionState += new SBXMLSAMLCommon.TSBSAMLSaveSessionStateEvent(b);
			o.OnRetrieveSessionState += new SBXMLSAMLCommon.TSBSAMLRetrieveSessionStateEvent(s);
			o.OnAuthnRequestPrepared += new SBSAMLServiceProvider.TSBSAMLSPAuthnRequestPreparedEvent(k);
			o.OnLogoutRequestPrepared += new SBSAMLServiceProvider.TSBSAMLSPLogoutRequestPreparedEvent(R);
			o.OnLogoutCompleted += new SBSAMLServiceProvider.TSBSAMLSPLogoutCompletedEvent(T);
			o.OnLogoutResponseReceived += new SBSAMLServiceProvider.TSBSAMLSPLogoutResponseReceivedEvent(E);
			// Assertion-received and message-received are both named q; the delegate signatures
			// choose between them.
			o.OnAssertionReceived += new SBSAMLServiceProvider.TSBSAMLSPAssertionReceivedEvent(q);
			o.OnSAMLMessageReceived += new SBXMLSAMLCommon.TSBSAMLMessageReceivedEvent(q);
			o.OnSAMLMessagePrepared += new SBXMLSAMLCommon.TSBSAMLMessagePreparedEvent(J);
			// The signature-handler hook X sets up every XML signature handler the server creates;
			// s, x and Z handle the events that X in turn attaches to those handlers.
			o.OnSignatureHandlerPrepared += new SBXMLSAMLCommon.TSBSAMLSignatureHandlerPreparedEvent(X);
			o.OnRedirectSignatureFound += new SBXMLSAMLCommon.TSBSAMLRedirectSignatureFoundEvent(w);
			o.OnRedirectSignatureValidated += new SBXMLSAMLCommon.TSBSAMLRedirectSignatureValidatedEvent(b);
			o.OnError += new SBXMLSAMLCommon.TSBSAMLErrorEvent(a);
			// Null goes to the signing, metadata-signing, encryption and key setters. Each setter
			// returns at once when the argument equals its current field, so on the call from the
			// constructor, where f, fpx, fpz and fqb are all still null, none of them runs its
			// body and BD does not touch o.SignMetadata.
			N((ddf) null);
			BD(null);
			Z((ddf) null);
			BO(null);
			// The connection data from the last Bs call (S and fqt) is dropped; fqt ends null
			// either way.
			S.Clear();
			if (fqt != null)
			{
				temp = (object) fqt;
				Qe.G(ref temp);
				fqt = (zK) temp;
				fqt = null;
			}
			// These four helpers are reset in place rather than replaced, so objects obtained
			// earlier from Wp, WU, WF and vX stay in use.
			fqd.dH();
			fqe.LW();
			fqf.J();
			fqu.d();
			// Plain settings return to their defaults: flags false and strings empty.
			e = false;
			fqc = "";
			g = false;
			fql = "";
			fqm = "";
			fqn = "";
			H = "";
			fqo = "";
			fqp = false;
			fqq = false;
			fqr = Qe.u();
			// etp is set to CRLF. Z joins protected resources with it, y splits on it, and vp
			// joins session indexes with it, so by default these values hold one item per line.
			etp = "\r\n";
		}
		
		/// <summary>
		/// Accept handler. The ref flag r goes to Y in a bool array built by Qe.vq and is read back
		/// from it with Qe.vj, so Y can accept or refuse the socket. Without Y, r keeps the value
		/// the server passed in.
		/// </summary>
		protected void A(object j, SBSocket.TElSocket p, ref bool r)
		{
			if (Y != null)
			{
				bool[] bb = Qe.vq(r);
				Y.FireAccept(p.RemoteIPAddress, p.Port, bb);
				r = Qe.vj(bb);
			}
		}
		
		/// <summary>
		/// Connect handler: reports the new connection id with the remote address and port of the
		/// socket.
		/// </summary>
		protected void h(object j, long p, SBSocket.TElSocket r)
		{
			if (Y != null)
				Y.FireConnect(p, r.RemoteIPAddress, r.Port);
		}
		
		/// <summary>
		/// Disconnect handler. The connection id comes from the sender when it is an SP session
		/// thread; otherwise -1 is reported, which the other handlers here also use for "no
		/// connection".
		/// </summary>
		protected void O(object j)
		{
			if (Y != null)
			{
				long p;
				if (j is SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread)
					p = ((SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread) j).ConnectionId;
				else
					p = -1L;
				Y.FireDisconnect(p);
			}
		}

        /// <summary>
        /// Resource-requested handler. Each of the three ref flags and the ref int goes to Y in its
        /// own array and is copied back afterwards, so Y can change how the server treats the
        /// request. The connection id and current SP session come from the sender when it is a
        /// session thread; otherwise -1 and an empty session are sent. The HTTP method is passed as
        /// its text form.
        /// </summary>
        protected void J(object j, string p, SBHTTPSCommon.TSBHTTPMethod r, ref bool bb, ref bool be, ref bool bg, ref int by)
        {
            if (Y != null)
            {
                long cf;
                string ch;
                if (j is SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread)
                {
                    cf = ((SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread) j).ConnectionId;
                    ch = J((SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread) j);
                }
                else
                {
                    cf = -1L;
                    ch = "";
                }
                bool[] cs = Qe.vq(bb);
                bool[] dto = Qe.vq(be);
                bool[] fb = Qe.vq(bg);
                int[] fg = Qe.vX(by);
                Y.FireResourceRequest(cf, ch, p, SBHTTPSCommon.__Global.GetHTTPMethodString(r), cs, dto, fb, fg);
                bb = Qe.vj(cs);
                be = Qe.vj(dto);
                bg = Qe.vj(fb);
                by = Qe.vt(fg);
            }
        }

        /// <summary>
        /// Resource-open handler. It sets bb to the handle that the read, write and close handlers
        /// receive. If Y is null or the sender is not an SP session thread, bb keeps whatever value
        /// it came in with. Custom-response threads get a dtO handle when Y agrees; the rest open a
        /// file through l.
        /// </summary>
        protected void J(object j, string p, SBHTTPSCommon.TSBHTTPMethod r, ref object bb)
        {
            object be = null;
            if (Y != null && j is SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread)
            {
                long bg = ((SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread) j).ConnectionId;
                string by = J((SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread) j);
                if (((SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread) j).CustomResponse)
                {
                    // The result array starts at 1 and the name array at "". Y may change both;
                    // only a result of exactly 1 produces a handle, and any other value makes bb
                    // null.
                    int[] cf = Qe.vX(1);
                    string[] ch = Qe.vN("");
                    Y.FireResourceOpen(bg, by, p, SBHTTPSCommon.__Global.GetHTTPMethodString(r), cf, ch);
                    if (Qe.vt(cf) == 1)
                    {
                        string cs = Qe.va(ch);
                        // The dtO keeps the path, session, method and the resource name Y returned
                        // in v. gcp starts false, meaning Y has not yet run out of data for this
                        // handle.
                        dtO dto = new dtO();
                        dto.C = p;
                        dto.Y = by;
                        dto.gco = r;
                        dto.gcp = false;
                        dto.v = cs;
                        bb = dto;
                    }
                    else
                        bb = null;
                }
                else
                {
                    int fb;
                    // The method is compared as an int. Values 1 and 6 open the file with mode
                    // flags 23 when the SP allows writing; every other case opens with flags 1.
                    // For example, method 6 without AllowWriting opens with 1.
                    if (((int) r == 1 || (int) r == 6) && ((SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread) j).ServiceProvider.AllowWriting)
                        fb = 23;
                    else
                        fb = 1;
                    // FileOpen reports its status in its return value and the handle in be; any
                    // non-zero status gives a null handle.
                    int fg = l.FileOpen(p, (uint) fb, SBCustomFSAdapter.TSBFileShareMode.ssmDenyWrite, ref be);
                    if (fg != 0)
                        bb = null;
                    else
                        bb = be;
                }
            }
        }

        /// <summary>
        /// Resource-read handler. It copies at most bb bytes into r and sets bb to the count
        /// copied; bb = 0 marks the end of the stream. A dtO handle is fed first from bytes left
        /// over in gcq, then from Y through U. A disk handle is read through l. If Y is null or the
        /// sender is not an SP session thread, bb keeps its incoming value.
        /// </summary>
        protected void x(object j, object p, ref byte[] r, ref int bb)
        {
            int be = 0;
            if (Y != null ? j is SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread : false)
            {
                long bg = ((SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread) j).ConnectionId;
                string by = J((SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread) j);
                if (((SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread) j).CustomResponse ? p is dtO : false)
                {
                    dtO cf = (dtO) p;
                    byte[] fq = cf.gcq;
                    int fy;
                    if (fq != null)
                        fy = ((System.Array) fq).Length;
                    else
                        fy = 0;
                    int ch;
                    // Bytes left over from an earlier read are served before Y is asked for more,
                    // so one chunk from Y can be spread across several reads.
                    if (fy > 0)
                    {
                        byte[] ga = cf.gcq;
                        int gb;
                        if (ga != null)
                            gb = ((System.Array) ga).Length;
                        else
                            gb = 0;
                        // Copies the smaller of the leftover length and the requested size. For
                        // example, 10 bytes left with bb = 4 copies 4 now and keeps the last 6 in
                        // gcq.
                        ch = (int) SBUtils.__Global.Min((long) gb, (long) bb);
                        bb = ch;
                        Qe.n(cf.gcq, 0, r, 0, ch);
                        dtO gc = cf;
                        byte[] gd = cf.gcq;
                        int ge = ch;
                        byte[] gf = cf.gcq;
                        int gi;
                        if (gf != null)
                            gi = ((System.Array) gf).Length;
                        else
                            gi = 0;
                        // gcq becomes the tail after the copied part. When everything was taken
                        // the tail has length 0, and the next call falls through to the end-flag
                        // check or to Y.
                        gc.gcq = Qe.X(gd, ge, gi - ch);
                    }
                    else if (cf.gcp)
                        bb = 0;
                    else
                    {
                        // The finally block calls U.Yr for this connection and resource even when
                        // Y or the copy throws, so every request to Y is matched by a Yr call.
                        try
                        {
                            int[] cs = Qe.vX(1);
                            Y.FireResourceRead(bg, by, cf.v, bb, cs);
                            // A result of exactly 1 means Y supplied data, which is then read from
                            // U. Any other value returns 0 bytes without setting gcp, so the next
                            // read asks Y again.
                            if (Qe.vt(cs) == 1)
                            {
                                byte[] dto = U.Yf(bg, cf.v);
                                byte[] gj = dto;
                                int gl;
                                if (dto != null)
                                    gl = ((System.Array) gj).Length;
                                else
                                    gl = 0;
                                // An empty buffer from U sets the end flag, so later reads return
                                // 0 without asking Y.
                                if (gl == 0)
                                {
                                    cf.gcp = true;
                                    bb = 0;
                                }
                                else
                                {
                                    byte[] gm = dto;
                                    int gn;
                                    if (dto != null)
                                        gn = ((System.Array) gm).Length;
                                    else
                                        gn = 0;
                                    // Same rule as for leftovers: if U returns 100 bytes and bb is
                                    // 30, 30 are copied now and 70 are kept in gcq for the next
                                    // calls.
                                    ch = (int) SBUtils.__Global.Min((long) gn, (long) bb);
                                    bb = ch;
                                    SBBufferUtils.__Global.SBMove(dto, 0, r, 0, ch);
                                    dtO go = cf;
                                    byte[] gp = dto;
                                    int gq = ch;
                                    byte[] gr = dto;
                                    int gs;
                                    if (dto != null)
                                        gs = ((System.Array) gr).Length;
                                    else
                                        gs = 0;
                                    go.gcq = Qe.X(gp, gq, gs - ch);
                                }
                            }
                            else
                                bb = 0;
                        }
                        finally
                        {
                            U.Yr(bg, cf.v);
                        }
                    }
                }
                else
                {
                    object fb = p;
                    // FileRead returns a count and reports its status through be; a non-zero
                    // status replaces the count with 0, which ends the read.
                    bb = l.FileRead(fb, r, 0, bb, ref be);
                    if (be != 0)
                        bb = 0;
                }
            }
        }

        /// <summary>
        /// Resource-write handler. For a dtO handle the bytes go to U under this connection and
        /// resource, then Y is told that data was written; the finally block makes sure U.Yr runs
        /// even if Y throws. For a disk handle the bytes are appended to the file. Without Y, or
        /// for a sender that is not an SP session thread, nothing is written.
        /// </summary>
        protected void L(object j, object p, byte[] r)
        {
            int bb = 0;
            if (Y != null ? j is SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread : false)
            {
                long be = ((SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread) j).ConnectionId;
                string bg = J((SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread) j);
                if (((SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread) j).CustomResponse ? p is dtO : false)
                {
                    dtO by = (dtO) p;
                    // Data is stored in U before Y is notified, so Y can fetch it through vX or vo
                    // during the event.
                    U.d(be, by.v, r);
                    try
                    {
                        int[] cf = Qe.vX(1);
                        Y.FireResourceWrite(be, bg, by.v, cf);
                    }
                    finally
                    {
                        U.Yr(be, by.v);
                    }
                }
                else
                {
                    object ch = p;
                    // Seeks to the end so each chunk is appended after the data already there,
                    // writes all of r (nothing when r is null), and seeks back to the beginning
                    // afterwards.
                    l.FileSeek(ch, 0L, SBCustomFSAdapter.TSBFileSeekOrigin.sfsoEnd);
                    SBDiskFSAdapter.TElDiskFileSystemAdapter fb = l;
                    object fg = ch;
                    byte[] fo = r;
                    int fq = 0;
                    byte[] fy = r;
                    int ga;
                    if (r != null)
                        ga = ((System.Array) fy).Length;
                    else
                        ga = 0;
                    fb.FileWrite(fg, fo, fq, ga, ref bb);
                    l.FileSeek(ch, 0L, SBCustomFSAdapter.TSBFileSeekOrigin.sfsoBegin);
                }
            }
        }

        /// <summary>
        /// Resource-close handler. A dtO handle is reported to Y by its resource name and then
        /// passed through Qe.G; any other handle is closed through l. Nothing happens without Y or
        /// for a sender that is not an SP session thread.
        /// </summary>
        protected void W(object j, object p)
        {
            if (Y != null ? j is SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread : false)
            {
                long r = ((SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread) j).ConnectionId;
                string bb = J((SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread) j);
                if (((SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread) j).CustomResponse ? p is dtO : false)
                {
                    dtO be = (dtO) p;
                    Y.FireResourceClose(r, bb, be.v);
                    object bg = be;
                    Qe.G(ref bg);
                    be = (dtO) bg;
                    be = null;
                }
                else
                    l.FileClose(p);
            }
        }

        /// <summary>
        /// SSL-error handler. It forwards the error code and both flags to Y with an empty message;
        /// the connection id and session fall back to -1 and "" when the sender is not a session
        /// thread.
        /// </summary>
        protected void b(object j, int p, bool r, bool bb)
        {
            if (Y != null)
            {
                long be;
                string bg;
                if (j is SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread)
                {
                    be = ((SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread) j).ConnectionId;
                    bg = J((SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread) j);
                }
                else
                {
                    be = -1L;
                    bg = "";
                }
                Y.FireError(be, bg, p, r, bb, "");
            }
        }

        /// <summary>
        /// One handler serves both session create and destroy; the session stage tells them apart.
        /// Stage 0 is reported as created and stage 10 as destroyed, and any other stage is
        /// ignored. The sender cast is assumed; nothing is reported without a host or an SP session.
        /// </summary>
        protected void F(object j, SBXMLSAMLCommon.TElSAMLSession p)
        {
            SBSAMLServiceProvider.TElSAMLSPSession r = p as SBSAMLServiceProvider.TElSAMLSPSession;
            SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread bb = (SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread) j;
            if (Y == null || r == null)
                return;
            if ((int) r.Stage == 0)
                Y.FireSessionCreated(bb.ConnectionId, r.Session);
            else if ((int) r.Stage == 10)
                Y.FireSessionDestroyed(bb.ConnectionId, r.Session);
        }

        /// <summary>
        /// Metadata-prepared handler. For an EntityDescriptor root it adds organization,
        /// attribute-consuming-service and contact-person elements built from the settings, copies
        /// signature options from k() into the signature handler, and then shows the serialized XML
        /// to Y, which may replace it. Any other root type returns at once: nothing is added and Y
        /// is not told. r is assigned only inside the Y branch.
        /// </summary>
        protected void M(object j, SBXMLSAMLMetadata.TElSAMLMetadata p, ref bool r)
        {
            if (!(p.RootElement is SBXMLSAMLMetadata.TElSAMLEntityDescriptorElement))
                return;
            SBXMLSAMLMetadata.TElSAMLEntityDescriptorElement bb = (SBXMLSAMLMetadata.TElSAMLEntityDescriptorElement) p.RootElement;
            string gs = fqg;
            int gt;
            if (gs != null)
                gt = gs.Length;
            else
                gt = 0;
            SBXMLSAMLMetadata.TElSAMLOrganizationNameElement be;
            SBXMLSAMLMetadata.TElSAMLOrganizationDisplayNameElement bg;
            SBXMLSAMLMetadata.TElSAMLOrganizationURLElement by;
            // An Organization element is added only when a name is set. The display name and URL
            // are added only together with it, and all three share the language fqi.
            if (gt > 0)
            {
                // Assigning a new Organization replaces any organization already on the
                // descriptor.
                bb.Organization = new SBXMLSAMLMetadata.TElSAMLOrganizationElement();
                be = new SBXMLSAMLMetadata.TElSAMLOrganizationNameElement();
                be.Value = fqg;
                be.Lang = fqi;
                bb.Organization.OrganizationNames.Add(be);
                string gu = fqh;
                int gv;
                if (gu != null)
                    gv = gu.Length;
                else
                    gv = 0;
                if (gv > 0)
                {
                    bg = new SBXMLSAMLMetadata.TElSAMLOrganizationDisplayNameElement();
                    bg.Value = fqh;
                    bg.Lang = fqi;
                    bb.Organization.OrganizationDisplayNames.Add(bg);
                }
                string gw = v;
                int gx;
                if (gw != null)
                    gx = gw.Length;
                else
                    gx = 0;
                if (gx > 0)
                {
                    by = new SBXMLSAMLMetadata.TElSAMLOrganizationURLElement();
                    by.Value = v;
                    by.Lang = fqi;
                    bb.Organization.OrganizationURLs.Add(by);
                }
            }
            string gy = fqk;
            int gz;
            if (gy != null)
                gz = gy.Length;
            else
                gz = 0;
            SBXMLSAMLMetadata.TElSAMLAttributeConsumingServiceElement cf;
            SBXMLSAMLMetadata.TElSAMLLocalizedNameType ch, cs;
            string[] dto;
            int fb, fg, fo;
            string fq, fy, ga;
            // The attribute-consuming service is built only when fqk is non-empty and the
            // descriptor already has at least one child descriptor. It is attached only when the
            // first child is an SPSSO descriptor; otherwise it is built and not used.
            if (gz > 0 ? bb.Descriptors.Count > 0 : false)
            {
                cf = new SBXMLSAMLMetadata.TElSAMLAttributeConsumingServiceElement();
                ch = new SBXMLSAMLMetadata.TElSAMLLocalizedNameType();
                ch.ElementName = "ServiceName";
                cs = new SBXMLSAMLMetadata.TElSAMLLocalizedNameType();
                cs.ElementName = "ServiceDescription";
                // fqk is split on ';' into key=value items, for example
                // "name=Portal;lang=en;attr=mail". Empty items are skipped further down.
                dto = Qe.f(fqk, ';', true);
                string[] hs = dto;
                int ib;
                if (dto != null)
                    ib = ((System.Array) hs).Length;
                else
                    ib = 0;
                // The counting loop runs fg from 0 to count−1, with the bound raised by one for
                // the do/while. An empty split gives fb = −1, so the loop is skipped; the same
                // pattern repeats across this class.
                fb = ib - 1;
                fg = 0;
                if (fg <= fb)
                {
                    fb += 1;
                    do
                    {
                        string ig = dto[fg];
                        int io;
                        if (ig != null)
                            io = ig.Length;
                        else
                            io = 0;
                        if (io > 0)
                        {
                            // fo locates '=' in the item. The text from fo+1 on is the value ga,
                            // and the part before it, passed through Qe.b and Qe.WD, is the key fy
                            // that is compared below.
                            fo = Qe.u(dto[fg], "=");
                            fq = Qe.b(Qe.r(dto[fg], Qe.d(), fo - Qe.s() - 1));
                            fy = Qe.WD(fq);
                            ga = Qe.JC(dto[fg], fo + 1);
                            // Unrecognised keys are ignored. A repeated name or desc key
                            // overwrites the earlier value, and lang sets the language of both the
                            // name and the description.
                            if (SBStrUtils.__Global.StringEquals(fy, "name"))
                                ch.Value = ga;
                            else if (SBStrUtils.__Global.StringEquals(fy, "desc"))
                                cs.Value = ga;
                            else if (SBStrUtils.__Global.StringEquals(fy, "lang"))
                            {
                                ch.Lang = ga;
                                cs.Lang = ga;
                            }
                            else if (SBStrUtils.__Global.StringEquals(fy, "attr"))
                            {
                                // Each attr item adds one requested attribute. Its value splits on
                                // '|' into name, name format and friendly name; for example
                                // "attr=mail|fmt|Mail" sets all three, while "attr=mail" sets only
                                // the name.
                                SBXMLSAMLMetadata.TElSAMLRequestedAttributeElement gb = new SBXMLSAMLMetadata.TElSAMLRequestedAttributeElement();
                                gb.UseIsRequired = false;
                                gb.Name = ga;
                                string[] gc = Qe.f(ga, '|', false);
                                string[] iq = gc;
                                int iy;
                                if (gc != null)
                                    iy = ((System.Array) iq).Length;
                                else
                                    iy = 0;
                                if (iy > 0)
                                    gb.Name = gc[0];
                                string[] ja = gc;
                                int jb;
                                if (gc != null)
                                    jb = ((System.Array) ja).Length;
                                else
                                    jb = 0;
                                if (jb > 1)
                                    gb.NameFormat = gc[1];
                                string[] jc = gc;
                                int jd;
                                if (gc != null)
                                    jd = ((System.Array) jc).Length;
                                else
                                    jd = 0;
                                if (jd > 2)
                                    gb.FriendlyName = gc[2];
                                cf.RequestedAttributes.Add(gb);
                            }
                        }
                        fg += 1;
                    }
                    while (fg != fb);
                }
                string je = ch.Value;
                int jf;
                if (je != null)
                    jf = je.Length;
                else
                    jf = 0;
                // ServiceName and ServiceDescription are added only when their value was given, so
                // an attr-only specification produces a service with just requested attributes.
                if (jf > 0)
                    cf.ServiceNames.Add(ch);
                string jh = cs.Value;
                int ji;
                if (jh != null)
                    ji = jh.Length;
                else
                    ji = 0;
                if (ji > 0)
                    cf.ServiceDescriptions.Add(cs);
                // Every call builds a single service with index 0.
                cf.Index = 0;
                if (bb.Descriptors[0] is SBXMLSAMLMetadata.TElSAMLSPSSODescriptorElement)
                    ((SBXMLSAMLMetadata.TElSAMLSPSSODescriptorElement) bb.Descriptors[0]).AttributeConsumingServices.Add(cf);
            }

            string jj = fqj;
            int jk;
            if (jj != null)
                jk = jj.Length;
            else
                jk = 0;
            // A contact person is built only when fqj is set, with type "other" until a type item
            // changes it. Items use the same key=value form; two email items add two addresses and
            // two telephone items add two numbers.
            if (jk > 0)
            {
                SBXMLSAMLMetadata.TElSAMLContactPersonElement gd = new SBXMLSAMLMetadata.TElSAMLContactPersonElement();
                gd.ContactType = SBXMLSAMLMetadata.TSBSAMLContactType.sctOther;
                dto = Qe.f(fqj, ';', true);
                string[] jl = dto;
                int jm;
                if (dto != null)
                    jm = ((System.Array) jl).Length;
                else
                    jm = 0;
                fb = jm - 1;
                fg = 0;
                if (fg <= fb)
                {
                    fb += 1;
                    do
                    {
                        string jn = dto[fg];
                        int jo;
                        if (jn != null)
                            jo = jn.Length;
                        else
                            jo = 0;
                        if (jo > 0)
                        {
                            fo = Qe.u(dto[fg], "=");
                            fq = Qe.b(Qe.r(dto[fg], Qe.d(), fo - Qe.s() - 1));
                            fy = Qe.WD(fq);
                            ga = Qe.JC(dto[fg], fo + 1);
                            if (SBStrUtils.__Global.StringEquals(fy, "type"))
                            {
                                // The type value passes through Qe.WD and Qe.b before it is
                                // compared; an unmatched type keeps the earlier contact type.
                                ga = Qe.b(Qe.WD(ga));
                                if (SBStrUtils.__Global.StringEquals(ga, "technical"))
                                    gd.ContactType = SBXMLSAMLMetadata.TSBSAMLContactType.sctTechnical;
                                else if (SBStrUtils.__Global.StringEquals(ga, "support"))
                                    gd.ContactType = SBXMLSAMLMetadata.TSBSAMLContactType.sctSupport;
                                else if (SBStrUtils.__Global.StringEquals(ga, "administrative"))
                                    gd.ContactType = SBXMLSAMLMetadata.TSBSAMLContactType.sctAdministrative;
                                else if (SBStrUtils.__Global.StringEquals(ga, "billing"))
                                    gd.ContactType = SBXMLSAMLMetadata.TSBSAMLContactType.sctBilling;
                                else if (SBStrUtils.__Global.StringEquals(ga, "other"))
                                    gd.ContactType = SBXMLSAMLMetadata.TSBSAMLContactType.sctOther;
                            }
                            else if (SBStrUtils.__Global.StringEquals(fy, "company"))
                                gd.Company = ga;
                            else if (SBStrUtils.__Global.StringEquals(fy, "email"))
                                gd.EmailAddresses.Add(ga);
                            else if (SBStrUtils.__Global.StringEquals(fy, "telephone"))
                                gd.TelephoneNumbers.Add(ga);
                            else if (SBStrUtils.__Global.StringEquals(fy, "givenname"))
                                gd.GivenName = ga;
                            else if (SBStrUtils.__Global.StringEquals(fy, "surname"))
                                gd.SurName = ga;
                            else
                            {
                                // Any other key becomes an extension element. A raw key starting
                                // with "extension." has those ten characters cut. The part before
                                // the last '.' becomes the namespace and the rest the tag name:
                                // "extension.ns.tag=v" gives namespace ns, tag "tag" and content
                                // v. A key without '.' gets an empty namespace.
                                if (SBStrUtils.__Global.StringStartsWith(fy, "extension."))
                                    fq = Qe.JC(fq, Qe.d() + 10);
                                fo = SBStrUtils.__Global.StringLastIndexOf(fq, '.');
                                string ge;
                                string gf;
                                if (!(fo < 0))
                                {
                                    ge = SBStrUtils.__Global.StringSubstring(fq, 0, fo);
                                    gf = SBStrUtils.__Global.StringSubstring(fq, fo + 1);
                                }
                                else
                                {
                                    ge = "";
                                    gf = fq;
                                }
                                SBXMLSAMLCore.TElSAMLElement gi = new SBXMLSAMLCore.TElSAMLSimpleValueElement();
                                ((SBXMLSAMLCore.TElSAMLSimpleValueElement) gi).TagName = gf;
                                ((SBXMLSAMLCore.TElSAMLSimpleValueElement) gi).TagContent = ga;
                                ((SBXMLSAMLCore.TElSAMLSimpleValueElement) gi).TagNamespace = ge;
                                gd.Extensions.Add(gi);
                            }
                        }
                        fg += 1;
                    }
                    while (fg != fb);
                }
                // Each call adds one ContactPerson element to the descriptor.
                bb.ContactPersons.Add(gd);
            }

            // When the metadata has a signature handler, its options come from k(): J() gives the
            // canonicalization URI, N() the signature method and y() the digest method, each
            // applied only when non-empty. Bit 1 of d() places the signature after Issuer and bit
            // 2 before the descriptor.
            if (p.Handler is SBXMLSAMLCore.TElSAMLSignatureHandler)
            {
                string jp = k().J();
                int jq;
                if (jp != null)
                    jq = jp.Length;
                else
                    jq = 0;
                if (jq > 0)
                    ((SBXMLSAMLCore.TElSAMLSignatureHandler) p.Handler).CanonicalizationMethod = SBXMLUtils.__Global.URIToCanonicalizationMethod(k().J());
                ((SBXMLSAMLCore.TElSAMLSignatureHandler) p.Handler).SignatureAfterIssuer = (k().d() & 1) > 0;
                ((SBXMLSAMLCore.TElSAMLSignatureHandler) p.Handler).SignatureBeforeDescriptor = (k().d() & 2) > 0;
                string jr = k().N();
                int js;
                if (jr != null)
                    js = jr.Length;
                else
                    js = 0;
                if (js > 0)
                    ((SBXMLSAMLCore.TElSAMLSignatureHandler) p.Handler).SignatureMethod = SBXMLSec.__Global.URIToSignatureMethod(k().N());
                string jt = k().y();
                int jv;
                if (jt != null)
                    jv = jt.Length;
                else
                    jv = 0;
                if (jv > 0)
                    ((SBXMLSAMLCore.TElSAMLSignatureHandler) p.Handler).DigestMethod = SBXMLSec.__Global.URIToDigestMethod(k().y());
            }

            // Y sees the whole metadata as UTF-8 text reported with element name EntityDescriptor,
            // together with a flag array that starts true. Y may rewrite the text or clear the
            // flag.
            if (Y != null)
            {
                System.IO.MemoryStream gj;
                byte[] gl;
                object gm;
                try 
                {
                    // If serialization throws, the exception is swallowed and Y receives empty
                    // text instead. The stream is passed through Qe.G in the finally block.
                    gj = new System.IO.MemoryStream();
                    try
                    {
                        p.SaveToStream(gj);
                        gl = SBStreams.__Global.StreamReadAll(gj);
                    }
                    finally
                    {
                        gm = gj;
                        Qe.G(ref gm);
                        gj = (System.IO.MemoryStream) gm;
                    }
                }
                catch (System.Exception )
                {
                    gl = SBUtils.__Global.EmptyArray();
                }
                long gn;
                if (j is SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread)
                    gn = ((SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread) j).ConnectionId;
                else
                    gn = -1L;
                // A copy of the original bytes is kept so that a rewrite by Y can be detected by
                // comparing contents.
                byte[] go = SBBufferUtils.__Global.CloneArray(gl);
                string[] gp = Qe.vN(SBStrUtils.__Global.UTF8ToStr(gl));
                bool[] gq = Qe.vq(true);
                string[] gr = Qe.vN("");
                Y.FireSAMLMessagePrepared(gn, "", "", "", "", "", "", "EntityDescriptor", gp, gr, gq);
                gl = SBStrUtils.__Global.StrToUTF8(Qe.va(gp));
                byte[] jx = gl;
                int jy;
                if (gl != null)
                    jy = ((System.Array) jx).Length;
                else
                    jy = 0;
                // Non-empty text with the flag still true: changed text is loaded back into p, and
                // r becomes false on success or true if parsing throws; unchanged text leaves r as
                // it was. Empty text or a cleared flag sets r true.
                if (jy > 0 ? Qe.vj(gq) : false)
                {
                    if (!SBBufferUtils.__Global.CompareContent(gl, go))
                    {
                        gj = new System.IO.MemoryStream();
                        try
                        {
                            SBStreams.__Global.StreamWrite(gj, gl);
                            SBStreams.__Global.SetStreamPosition(gj, 0L);
                            p.LoadFromStream(gj);
                            r = false;
                        }
                        catch (System.Exception )
                        {
                            r = true;
                        }
                        finally
                        {
                            gm = gj;
                            Qe.G(ref gm);
                            gj = (System.IO.MemoryStream) gm;
                        }
                    }
                }
                else
                    r = true;
            }
        }

        /// <summary>
        /// Stage-change handler. It forwards each SP session stage change to Y with the session id,
        /// converting the stage with dtu.jq.
        /// </summary>
        protected void R(object j, SBSAMLServiceProvider.TElSAMLSPSession p, SBSAMLServiceProvider.TSBSAMLSPStage r)
        {
            SBSAMLServiceProvider.TElSAMLSPSession bb = p;
            if (Y != null)
            {
                long be;
                if (j is SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread)
                    be = ((SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread) j).ConnectionId;
                else
                    be = -1L;
                Y.FireSessionEvent(be, bb.Session, dtu.jq(r));
            }
        }

        /// <summary>
        /// Responder-error handler. It sends a SAMLResponderError notification with the status
        /// text, status code and redirect location joined as key=value pairs separated by ';'. The
        /// ref values go back unchanged.
        /// </summary>
        protected void a(object j, SBXMLSAMLProtocol.TElSAMLStatusElement p, ref int r, ref string bb)
        {
            if (Y != null)
                Y.FireNotification("SAMLResponderError", "Status=" + p.TextValue + ";StatusCode=" + Qe.Wv(r) + ";RedirectLocation=" + bb);
        }

        /// <summary>
        /// Logout handler. It first sends a SAMLSessionLogout notification with the session id,
        /// then reports logout completion with the connection id, session, NameID value (empty
        /// unless the NameID is a TElSAMLNameIDElement), session indexes as text and bb.
        /// </summary>
        protected void M(object j, SBXMLSAMLCommon.TElSAMLSession p, SBHTTPSServer.TElHTTPServerResponseParams r, string bb)
        {
            SBSAMLServiceProvider.TElSAMLSPSession be = p as SBSAMLServiceProvider.TElSAMLSPSession;
            if (Y != null)
            {
                Y.FireNotification("SAMLSessionLogout", "Session=" + be.Session);
                long bg;
                if (j is SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread)
                    bg = ((SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread) j).ConnectionId;
                else
                    bg = -1L;
                string by;
                if (be.NameID is SBXMLSAMLCore.TElSAMLNameIDElement)
                    by = ((SBXMLSAMLCore.TElSAMLNameIDElement) be.NameID).Value;
                else
                    by = "";
                Y.FireUserLogoutCompleted(bg, be.Session, by, be.SessionIndexes.Text, bb);
            }
        }
        
        protected void X(object j, SBXMLSAMLProtocol.TElSAMLRequestAbstractType p)
        {
        }

        protected void Q(object j, SBXMLSAMLProtocol.TElSAMLRequestAbstractType p, ref bool r)
        {
        }

        protected void I(object j, SBXMLSAMLProtocol.TElSAMLStatusResponseType p, ref bool r)
        {
        }

        protected void M(object j, SBXMLSAMLProtocol.TElSAMLStatusResponseType p)
        {
        }

        protected void u(object j, bool p, string r, ref string bb)
        {
        }

        protected void J(object j, bool p, ref string r)
        {
        }

        protected void u(object j, SBXMLSAMLBind.TElSAMLBinding p, SBXMLSAMLCommon.TSBSAMLBindingMode r)
        {
        }

        protected void O(object j, ref int p, ref string r, ref bool bb)
        {
        }

        /// <summary>
        /// Listening start and stop are reported as notifications whose text is "host:port".
        /// </summary>
        protected void B(object j, string p, int r)
        {
            if (Y != null)
                Y.FireNotification("ListeningStarted", p + ":" + Qe.Wv(r));
        }

        protected void w(object j, string p, int r)
        {
            if (Y != null)
                Y.FireNotification("ListeningStopped", p + ":" + Qe.Wv(r));
        }

        /// <summary>
        /// Internal-exception handler. Y receives the exception's own code when it is a TCP-server
        /// error or a library error, and the fixed fallback code otherwise, with the exception
        /// message. zs.l is then called with the fallback code and message whether or not Y is set.
        /// </summary>
        protected void N(object j, System.Exception p)
        {
            if (Y != null)
            {
                long r;
                string bb;
                if (j is SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread)
                {
                    r = ((SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread) j).ConnectionId;
                    bb = J((SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread) j);
                }
                else
                {
                    r = -1L;
                    bb = "";
                }
                int be;
                if (p is SBTCPServer.EElTCPServerError)
                    be = ((SBTCPServer.EElTCPServerError) p).ErrorCode;
                else if (p is SBBaseClasses.ESecureBlackboxError)
                    be = ((SBBaseClasses.ESecureBlackboxError) p).ErrorCode;
                else
                    be = 425721857;
                Y.FireError(r, bb, be, false, true, p.Message);
            }
            zs.l(p, 425721857, "Server listener error");
        }

        /// <summary>
        /// Session-info handler: Y may replace the text in p through a one-string array.
        /// </summary>
        protected void G(object j, ref string p)
        {
            if (Y != null)
            {
                long r;
                if (j is SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread)
                    r = ((SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread) j).ConnectionId;
                else
                    r = -1L;
                string[] bb = Qe.vN(p);
                Y.FireSessionInfoNeeded(r, bb);
                p = Qe.va(bb);
            }
        }
        
        /// <summary>
        /// Save-session-state handler: the session is serialized with Save and sent to Y with its
        /// session id.
        /// </summary>
        protected void b(object j, SBXMLSAMLCommon.TElSAMLSession p)
        {
            if (Y != null)
            {
                long r;
                if (j is SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread)
                    r = ((SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread) j).ConnectionId;
                else
                    r = -1L;
                string bb = p.Save();
                Y.FireSessionStateSave(r, p.Session, bb);
            }
        }
        
        /// <summary>
        /// Retrieve-session-state handler. Y is asked for saved text by session id p. Non-empty
        /// text is loaded into a new SP session returned in r; if Load throws, that session is
        /// passed through Qe.G and the result goes into r. Empty text sets r to null, and without Y
        /// r is left unchanged.
        /// </summary>
        protected void s(object j, string p, ref SBXMLSAMLCommon.TElSAMLSession r)
        {
            if (Y != null)
            {
                long bb;
                if (j is SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread)
                    bb = ((SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread) j).ConnectionId;
                else
                    bb = -1L;
                string[] be = Qe.vN("");
                Y.FireSessionStateRetrieve(bb, p, be);
                string bg = Qe.va(be);
                string cf = bg;
                int ch;
                if (cf != null)
                    ch = cf.Length;
                else
                    ch = 0;
                if (ch > 0)
                {
                    r = new SBSAMLServiceProvider.TElSAMLSPSession();
                    try
                    {
                        r.Load(bg);
                    }
                    catch (System.Exception )
                    {
                        object by = r;
                        Qe.G(ref by);
                        r = (SBXMLSAMLCommon.TElSAMLSession) by;
                    }
                }
                else
                    r = null;
            }
        }

        /// <summary>
        /// Assertion-received handler. It collects data from every statement in the assertion,
        /// serializes the assertion, and reports to Y twice: first the assertion details, then user
        /// authentication as completed. Authn statements add session index, authn instant,
        /// session-not-on-or-after and context class ref lists; attribute statements add one
        /// "Name=values" line per attribute.
        /// </summary>
        protected void q(object j, bool p, bool r, SBXMLSAMLCore.TElSAMLAssertionElement bb, string be, ref int bg)
        {
            if (Y != null)
            {
                long by;
                if (j is SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread)
                    by = ((SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread) j).ConnectionId;
                else
                    by = -1L;
                string cf = "";
                string ch = "";
                // The session id (and the AuthnRequestID) come from the current session of an SP
                // session thread; otherwise they stay empty.
                if (j is SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread && ((SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread) j).ServiceProvider != null && ((SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread) j).ServiceProvider.CurrentSession != null)
                {
                    cf = ((SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread) j).ServiceProvider.CurrentSession.AuthnRequestID;
                    ch = ((SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread) j).ServiceProvider.CurrentSession.Session;
                }
                string cs = "";
                string dto = "";
                string fb = "";
                string fg = "";
                string fo = "";
                string fq = "";

                if (bb.Issuer != null)
                    fo = bb.Issuer.Value;
                int fy = bb.StatementCount - 1;
                int ga = 0;
                int gb, gc;
                SBXMLSAMLCore.TElSAMLAttributeElement gd;
                string ge;
                int gf, gi;
                if (ga <= fy)
                {
                    fy += 1;
                    do
                    {
                        if (bb[ga] is SBXMLSAMLCore.TElSAMLAuthnStatementElement)
                        {
                            // A CRLF goes before every entry except the first, so two authn
                            // statements give "idx1\r\nidx2". Each list gets exactly one entry per
                            // authn statement.
                            string go = cs;
                            int gp;
                            if (go != null)
                                gp = go.Length;
                            else
                                gp = 0;
                            if (gp > 0)
                                cs = cs + "\r\n";
                            cs = cs + ((SBXMLSAMLCore.TElSAMLAuthnStatementElement) bb[ga]).SessionIndex;
                            string gq = dto;
                            int gr;
                            if (gq != null)
                                gr = gq.Length;
                            else
                                gr = 0;
                            if (gr > 0)
                                dto = dto + "\r\n";
                            dto = dto + Qe.M(((SBXMLSAMLCore.TElSAMLAuthnStatementElement) bb[ga]).AuthnInstant);
                            string gs = fb;
                            int gt;
                            if (gs != null)
                                gt = gs.Length;
                            else
                                gt = 0;
                            if (gt > 0)
                                fb = fb + "\r\n";
                            fb = fb + Qe.M(((SBXMLSAMLCore.TElSAMLAuthnStatementElement) bb[ga]).SessionNotOnOrAfter);
                            string gu = fg;
                            int gv;
                            if (gu != null)
                                gv = gu.Length;
                            else
                                gv = 0;
                            if (gv > 0)
                                fg = fg + "\r\n";
                            // A statement without AuthnContext adds a single space, so the context
                            // list keeps one entry per statement and stays aligned with the other
                            // lists.
                            if (((SBXMLSAMLCore.TElSAMLAuthnStatementElement) bb[ga]).AuthnContext != null)
                                fg = fg + ((SBXMLSAMLCore.TElSAMLAuthnStatementElement) bb[ga]).AuthnContext.AuthnContextClassRef;
                            else
                                fg = fg + " ";
                        }
                        else if (bb[ga] is SBXMLSAMLCore.TElSAMLAttributeStatementElement)
                        {
                            gb = ((SBXMLSAMLCore.TElSAMLAttributeStatementElement) bb[ga]).AttributeCount - 1;
                            gc = 0;
                            if (gc <= gb)
                            {
                                gb += 1;
                                do
                                {
                                    // Children that are not attribute elements are skipped.
                                    if (((SBXMLSAMLCore.TElSAMLAttributeStatementElement) bb[ga])[gc] is SBXMLSAMLCore.TElSAMLAttributeElement)
                                    {
                                        gd = (SBXMLSAMLCore.TElSAMLAttributeElement) ((SBXMLSAMLCore.TElSAMLAttributeStatementElement) bb[ga])[gc];
                                        ge = "";
                                        gf = gd.ValueCount - 1;
                                        gi = 0;
                                        if (gi <= gf)
                                        {
                                            gf += 1;
                                            do
                                            {
                                                // Values are joined with ';' and no trailing
                                                // separator: values a, b, c give "a;b;c", and an
                                                // attribute with no values gives "Name=". Every line
                                                // ends in CRLF, including the last.
                                                ge = ge + gd[gi].Value;
                                                if (gi < gd.ValueCount - 1)
                                                    ge = ge + ";";
                                                gi += 1;
                                            }
                                            while (gi != gf);
                                        }
                                        fq = fq + gd.Name + "=" + ge + "\r\n";
                                    }
                                    gc += 1;
                                }
                                while (gc != gb);
                            }
                        }
                        ga += 1;
                    }
                    while (ga != fy);
                }

                // A copy of the assertion is written to a memory stream, which is rewound before
                // it is read back as UTF-8. The stream is passed through Qe.G in the finally
                // block.
                System.IO.MemoryStream gj = new System.IO.MemoryStream();
                string gl;
                object gm;
                try 
                {
                    bb.SaveCopyToStream(gj);
                    gj.Position = 0L;
                    gl = SBXMLSAMLCore.__Global.StreamToStrUTF8(gj);
                }
                finally
                {
                    gm = gj;
                    Qe.G(ref gm);
                    gj = (System.IO.MemoryStream) gm;
                }

                int[] gn = Qe.vX(bg);
                // The subject may carry a NameID element; without one, its value and format are
                // empty. The host may change bg; result code 3 suppresses the auth-completed event.
                SBXMLSAMLCore.TElSAMLNameIDElement nameId = bb.Subject != null ? bb.Subject.ID as SBXMLSAMLCore.TElSAMLNameIDElement : null;
                string nameIdValue = nameId != null ? nameId.Value : "", nameIdFormat = nameId != null ? nameId.Format : "";
                // Arguments in order: connection, session, assertion ID, issuer, XML, the p and r
                // flags, context class refs, NameID value and format, session indexes, attributes,
                // authn instants, session-not-on-or-after values, be and the result array.
                Y.FireAssertionReceived(by, ch, bb.ID, fo, gl, p, r, fg, nameIdValue, nameIdFormat, cs, fq, dto, fb, be, gn);
                bg = Qe.vt(gn);
                if (bg != 3)
                    Y.FireUserAuthCompleted(by, ch, gl, fg, nameIdValue, nameIdFormat, cs, dto, fb, be);
            }
        }
        
        /// <summary>
        /// AuthnRequest-prepared handler. vv(5, r) finds the index of endpoint r among the SSO
        /// entries in gbo. Y is told that authentication starts and then given the request's ID,
        /// destination, NameID policy format, ForceAuthn and IsPassive. Both calls share one string
        /// array seeded from bb, so a change Y makes in the first call is visible in the second,
        /// and the final text goes back into bb.
        /// </summary>
        protected void k(object j, SBXMLSAMLProtocol.TElSAMLAuthnRequestElement p, SBXMLSAMLMetadata.TElSAMLEndpoint r, ref string bb)
        {
            if (Y != null)
            {
                long be;
                if (j is SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread)
                    be = ((SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread) j).ConnectionId;
                else
                    be = -1L;
                string bg = "";
                string by = "";
                if (j is SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread && ((SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread) j).ServiceProvider != null && ((SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread) j).ServiceProvider.CurrentSession != null)
                    bg = ((SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread) j).ServiceProvider.CurrentSession.Session;
                if (p.NameIDPolicy != null)
                    by = p.NameIDPolicy.Format;
                // vv returns −1 when no gbo entry of kind 5 matches the endpoint's location and
                // binding.
                int cf = vv(5, r);
                string[] ch = Qe.vN(bb);
                Y.FireUserAuthStart(be, bg, cf, ch);
                Y.FireAuthnRequestPrepared(be, bg, p.ID, p.Destination, by, p.ForceAuthn, p.IsPassive, ch);
                bb = Qe.va(ch);
            }
        }
        
        /// <summary>
        /// Logout-request-prepared handler. It follows the AuthnRequest pattern with kind 2 and the
        /// request's NameID value and format. Session indexes come from the current session when
        /// the sender has one. The same string array passes through both Fire calls and back into
        /// bb.
        /// </summary>
        protected void R(object j, SBXMLSAMLProtocol.TElSAMLLogoutRequestElement p, SBXMLSAMLMetadata.TElSAMLEndpoint r, ref string bb)
        {
            if (Y != null)
            {
                long be;
                if (j is SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread)
                    be = ((SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread) j).ConnectionId;
                else
                    be = -1L;
                string bg = "";
                string by = "";
                string cf = "";
                string ch = "";
                if (j is SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread && ((SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread) j).ServiceProvider != null && ((SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread) j).ServiceProvider.CurrentSession != null)
                {
                    bg = ((SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread) j).ServiceProvider.CurrentSession.Session;
                    by = ((SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread) j).ServiceProvider.CurrentSession.SessionIndexes.Text;
                }
                if (p.NameID is SBXMLSAMLCore.TElSAMLNameIDElement)
                {
                    cf = ((SBXMLSAMLCore.TElSAMLNameIDElement) p.NameID).Value;
                    ch = ((SBXMLSAMLCore.TElSAMLNameIDElement) p.NameID).Format;
                }
                int cs = vv(2, r);
                string[] dto = Qe.vN(bb);
                Y.FireUserLogoutStart(be, bg, cs, cf, by, false, dto);
                Y.FireLogoutRequestPrepared(be, bg, p.ID, p.Destination, cf, ch, by, dto);
                bb = Qe.va(dto);
            }
        }

        /// <summary>
        /// Logout-response-received handler. It reports the response ID, issuer, the current
        /// session's NameID value and format, and r. be is null when passed, and bb travels through
        /// an int array so Y can change the result code.
        /// </summary>
        protected void E(object j, SBXMLSAMLProtocol.TElSAMLLogoutResponseElement p, string r, ref int bb)
        {
            string be = null;
            if (Y != null)
            {
                long bg;
                if (j is SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread)
                    bg = ((SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread) j).ConnectionId;
                else
                    bg = -1L;
                string by = "";
                string cf = "";
                string ch = "";
                if (j is SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread && ((SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread) j).ServiceProvider != null && ((SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread) j).ServiceProvider.CurrentSession != null)
                {
                    by = ((SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread) j).ServiceProvider.CurrentSession.Session;
                    if (((SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread) j).ServiceProvider.CurrentSession.NameID is SBXMLSAMLCore.TElSAMLNameIDElement)
                    {
                        cf = ((SBXMLSAMLCore.TElSAMLNameIDElement) ((SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread) j).ServiceProvider.CurrentSession.NameID).Value;
                        ch = ((SBXMLSAMLCore.TElSAMLNameIDElement) ((SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread) j).ServiceProvider.CurrentSession.NameID).Format;
                    }
                }

                string cs = "";
                if (p.Issuer != null)
                    cs = p.Issuer.Value;
                int[] dto = Qe.vX(bb);
                Y.FireLogoutResponseReceived(bg, by, p.ID, cs, false, false, cf, ch, be, r, dto);
                bb = Qe.vt(dto);
            }
        }
        
        /// <summary>
        /// Logout-completed handler. It reports completion with the current session's index text,
        /// which stays null when the sender has no current session.
        /// </summary>
        protected void T(object j, string p, string r)
        {
            string bb = null;
            if (Y != null)
            {
                long be;
                if (j is SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread)
                    be = ((SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread) j).ConnectionId;
                else
                    be = -1L;
                string bg = "";
                if (j is SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread && ((SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread) j).ServiceProvider != null && ((SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread) j).ServiceProvider.CurrentSession != null)
                {
                    bg = ((SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread) j).ServiceProvider.CurrentSession.Session;
                    bb = ((SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread) j).ServiceProvider.CurrentSession.SessionIndexes.Text;
                }
                Y.FireUserLogoutCompleted(be, bg, p, bb, r);
            }
        }

        /// <summary>
        /// Message-received hook. The request wins over the response when both are present. Issuer
        /// is reported as empty when it is missing.
        /// </summary>
        protected void q(object j, SBXMLSAMLProtocol.TElSAMLRequestAbstractType p, SBXMLSAMLProtocol.TElSAMLStatusResponseType r, string bb, ref int be)
        {
            if (Y != null)
            {
                long bg;
                string by;
                if (j is SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread)
                {
                    bg = ((SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread) j).ConnectionId;
                    by = J((SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread) j);
                }
                else
                {
                    bg = -1L;
                    by = "";
                }
                string cf = "";
                string ch = "";
                string cs = "";
                string dto = "";
                // Only a message's type, ID, issuer and issue instant are reported; the remaining
                // text arguments are empty and the boolean argument is false.
                if (p != null)
                {
                    cf = p.ElementName;
                    ch = p.ID;
                    if (p.Issuer != null)
                        cs = p.Issuer.Value;
                    dto = Qe.M(p.IssueInstant);
                }
                else if (r != null)
                {
                    cf = r.ElementName;
                    ch = r.ID;
                    if (r.Issuer != null)
                        cs = r.Issuer.Value;
                    dto = Qe.M(r.IssueInstant);
                }
                int[] fb = Qe.vX(be);
                Y.FireSAMLMessageReceived(bg, by, ch, cs, dto, "", "", cf, bb, false, "", fb);
                be = Qe.vt(fb);
            }
        }

        /// <summary>
        /// Message-prepared handler. When a request p exists it is serialized into a temporary DOM
        /// document and sent as canonical outer XML. The element r supplies InResponseTo (status
        /// responses only), element name, destination, ID and instant, and any other element type
        /// reports empty strings. Y may change bb and be through arrays.
        /// </summary>
        protected void J(object j, SBXMLSAMLProtocol.TElSAMLRequestAbstractType p, SBXMLSAMLCore.TElSAMLElement r, ref string bb, ref bool be)
        {
            if (Y != null)
            {
                long bg;
                string by;
                if (j is SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread)
                {
                    bg = ((SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread) j).ConnectionId;
                    by = J((SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread) j);
                }
                else
                {
                    bg = -1L;
                    by = "";
                }
                string cf;
                SBXMLCore.TElXMLDOMDocument ch;
                SBXMLCore.TElXMLDOMElement cs;
                string dto;
                object fb;
                if (p != null)
                {
                    cf = p.ID;
                    // The temporary document is passed through Qe.G in the finally block even when
                    // serialization throws.
                    ch = new SBXMLCore.TElXMLDOMDocument();
                    try
                    {
                        cs = p.SaveToXML(ch);
                        ch.AppendChild(cs);
                        dto = ch.DocumentElement.GetOuterXMLCanonical(1);
                    }
                    finally
                    {
                        fb = ch;
                        Qe.G(ref fb);
                        ch = (SBXMLCore.TElXMLDOMDocument) fb;
                    }
                }
                else
                {
                    cf = "";
                    dto = "";
                }
                string fg, fo, fq, fy, ga;
                if (r is SBXMLSAMLProtocol.TElSAMLStatusResponseType)
                {
                    fg = ((SBXMLSAMLProtocol.TElSAMLStatusResponseType) r).InResponseTo;
                    fo = ((SBXMLSAMLProtocol.TElSAMLStatusResponseType) r).ElementName;
                    fq = ((SBXMLSAMLProtocol.TElSAMLStatusResponseType) r).Destination;
                    fy = ((SBXMLSAMLProtocol.TElSAMLStatusResponseType) r).ID;
                    ga = Qe.M(((SBXMLSAMLProtocol.TElSAMLStatusResponseType) r).IssueInstant);
                }
                else if (r is SBXMLSAMLProtocol.TElSAMLRequestAbstractType)
                {
                    fg = "";
                    fo = ((SBXMLSAMLProtocol.TElSAMLRequestAbstractType) r).ElementName;
                    fq = ((SBXMLSAMLProtocol.TElSAMLRequestAbstractType) r).Destination;
                    fy = ((SBXMLSAMLProtocol.TElSAMLRequestAbstractType) r).ID;
                    ga = Qe.M(((SBXMLSAMLProtocol.TElSAMLRequestAbstractType) r).IssueInstant);
                }
                else
                {
                    fg = "";
                    fo = "";
                    fq = "";
                    fy = "";
                    ga = "";
                }
                string[] gb = Qe.vN(bb);
                bool[] gc = Qe.vq(be);
                string[] gd = Qe.vN("");
                Y.FireSAMLMessagePrepared(bg, by, fy, fq, ga, fg, dto, fo, gb, gd, gc);
                be = Qe.vj(gc);
                bb = Qe.va(gb);
            }
        }

        /// <summary>
        /// Signature-handler hook. It attaches a new dtJ holding the connection id, session and gbx
        /// as the handler's Tag, then sets the handler up either to verify (r true) or to sign. The
        /// Tag is what s and x later read to report the connection, and Z detaches it when the
        /// handler finishes.
        /// </summary>
        protected void X(object j, SBXMLSAMLCore.TElSAMLSignatureHandler p, bool r)
        {
            long bb;
            string be;
            if (j is SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread)
            {
                bb = ((SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread) j).ConnectionId;
                be = J((SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread) j);
            }
            else
            {
                bb = -1L;
                be = "";
            }

            dtJ bg = new dtJ();
            bg.w(bb, be, gbx);
            p.Tag = bg;

            if (r)
            {
                // For verification, references are checked but the certificate is not, the handler
                // works offline and records failures instead of throwing, and the dtJ's X store
                // serves as the known certificates. The found and validated hooks let Y take part
                // in each check.
                p.ValidateReferences = true;
                p.ValidateCertificate = false;
                p.ThrowExceptionOnFailure = false;
                p.OfflineMode = true;
                p.KnownCertStorage = bg.X;
                p.OnSignatureFound += new SBXMLSAMLCore.TSBSAMLXMLSignatureFoundEvent(s);
                p.OnSignatureValidated += new SBXMLSAMLCore.TSBSAMLXMLSignatureValidatedEvent(x);
                p.OnWorkCompleted += new SBXMLSAMLCore.TSBSAMLSecurityHandlerWorkCompletedEvent(Z);
            }
            else
            {
                p.OnSignerPrepared += new SBXMLSAMLCore.TSBSAMLXMLSignerPreparedEvent(R);
                p.OnWorkCompleted += new SBXMLSAMLCore.TSBSAMLSecurityHandlerWorkCompletedEvent(Z);
                // The signing certificate is taken from the owned holder K, not from the published
                // f.
                if (K != null)
                    p.Certificate = K.fL();
                else
                    p.Certificate = null;
                // fpv becomes the handler's certificate storage only when Wq(), which returns C,
                // has entries; otherwise the storage is set to null.
                if (Wq() != null ? Wq().get_Count() > 0 : false)
                    p.CertStorage = fpv;
                else
                    p.CertStorage = null;
                // gbr supplies the signing options, each applied only when non-empty: P()
                // canonicalization, M() signature method and b() digest method.
                string cf = gbr.P();
                int ch;
                if (cf != null)
                    ch = cf.Length;
                else
                    ch = 0;
                if (ch > 0)
                    p.CanonicalizationMethod = SBXMLUtils.__Global.URIToCanonicalizationMethod(gbr.P());
                string cs = gbr.M();
                int dto;
                if (cs != null)
                    dto = cs.Length;
                else
                    dto = 0;
                if (dto > 0)
                    p.SignatureMethod = SBXMLSec.__Global.URIToSignatureMethod(gbr.M());
                string fb = gbr.b();
                int fg;
                if (fb != null)
                    fg = fb.Length;
                else
                    fg = 0;
                if (fg > 0)
                {
                    // A digest value that does not start with "http" (checked without case) is
                    // passed through dtu.X and written back with gbr.A before it is converted, so
                    // later calls see the new form.
                    if (!SBStrUtils.__Global.StringStartsWith(gbr.b(), "http", true))
                        gbr.A(dtu.X(gbr.b(), true));
                    p.DigestMethod = SBXMLSec.__Global.URIToDigestMethod(gbr.b());
                }
                // Bit 1 of gbr.u() places the signature after Issuer and bit 2 before the
                // descriptor.
                p.SignatureAfterIssuer = (gbr.u() & 1) == 1;
                p.SignatureBeforeDescriptor = (gbr.u() & 2) == 2;
            }
        }

        /// <summary>
        /// Signer-prepared handler for X.509 key info. IncludeDataParams is rebuilt from 0 using
        /// bits of k().u(): 4 becomes 1, 8 becomes 2, 16 becomes 4, 32 becomes 8 and 64 becomes 16.
        /// For example, u() = 12 gives 3. Other key-data types are left unchanged.
        /// </summary>
        protected void R(object j, ref SBXMLSig.TElXMLSigner p)
        {
            if (p.KeyData is SBXMLSec.TElXMLKeyInfoX509Data)
            {
                ((SBXMLSec.TElXMLKeyInfoX509Data) p.KeyData).IncludeDataParams = 0;
                if ((k().u() & 4) == 4)
                    ((SBXMLSec.TElXMLKeyInfoX509Data) p.KeyData).IncludeDataParams = (short) (((SBXMLSec.TElXMLKeyInfoX509Data) p.KeyData).IncludeDataParams | 1);
                if ((k().u() & 8) == 8)
                    ((SBXMLSec.TElXMLKeyInfoX509Data) p.KeyData).IncludeDataParams = (short) (((SBXMLSec.TElXMLKeyInfoX509Data) p.KeyData).IncludeDataParams | 2);
                if ((k().u() & 16) == 16)
                    ((SBXMLSec.TElXMLKeyInfoX509Data) p.KeyData).IncludeDataParams = (short) (((SBXMLSec.TElXMLKeyInfoX509Data) p.KeyData).IncludeDataParams | 4);
                if ((k().u() & 32) == 32)
                    ((SBXMLSec.TElXMLKeyInfoX509Data) p.KeyData).IncludeDataParams = (short) (((SBXMLSec.TElXMLKeyInfoX509Data) p.KeyData).IncludeDataParams | 8);
                if ((k().u() & 64) == 64)
                    ((SBXMLSec.TElXMLKeyInfoX509Data) p.KeyData).IncludeDataParams = (short) (((SBXMLSec.TElXMLKeyInfoX509Data) p.KeyData).IncludeDataParams | 16);
            }
        }

        /// <summary>
        /// Signature-found handler. It reports the handler's signature and digest methods as URIs,
        /// with the connection id and session taken from a dtJ Tag (−1 and "" otherwise). Y may
        /// change bg through an array. by is always set false at the end, with or without Y.
        /// </summary>
        protected void s(object j, string p, byte[] r, byte[] bb, bool be, ref bool bg, ref bool by)
        {
            if (!(j is SBXMLSAMLCore.TElSAMLSignatureHandler))
                return;
            string cf = SBXMLSec.__Global.SignatureMethodToURI(((SBXMLSAMLCore.TElSAMLSignatureHandler) j).SignatureMethod);
            string ch = SBXMLSec.__Global.DigestMethodToURI(((SBXMLSAMLCore.TElSAMLSignatureHandler) j).DigestMethod);
            long cs;
            string dto;
            if (((SBXMLSAMLCore.TElSAMLSignatureHandler) j).Tag is dtJ)
            {
                cs = ((dtJ) ((SBXMLSAMLCore.TElSAMLSignatureHandler) j).Tag).t;
                dto = ((dtJ) ((SBXMLSAMLCore.TElSAMLSignatureHandler) j).Tag).gcr;
            }
            else
            {
                cs = -1L;
                dto = "";
            }
            if (Y != null)
            {
                int fb = -1;
                string fg = "";
                string fo = "";
                // Holds gcc's write lock while gcb is refilled from the handler's certificate via
                // dfY.q, Y is called, and the Tag store is extended; Done releases the lock even
                // if Y throws.
                gcc.WaitToWrite();
                try
                {
                    gcb.Clear();
                    if (((SBXMLSAMLCore.TElSAMLSignatureHandler) j).Certificate != null)
                        dfY.q(((SBXMLSAMLCore.TElSAMLSignatureHandler) j).Certificate, gcb, false, false, true);
                    bool[] fq = Qe.vq(bg);
                    Y.FireSignatureFound(cs, dto, fb, "", fo, fg, p, r, bb, cf, ch, be, fq);
                    bg = Qe.vj(fq);
                    // Only when be is false and the Tag is a dtJ: every certificate in gbw that is
                    // not yet in the Tag's X store is added, and the IndexOf check prevents
                    // duplicates.
                    if (!be ? ((SBXMLSAMLCore.TElSAMLSignatureHandler) j).Tag is dtJ : false)
                    {
                        int fy = gbw.get_Count() - 1;
                        int ga = 0;
                        if (ga <= fy)
                        {
                            fy += 1;
                            do
                            {
                                if (((dtJ) ((SBXMLSAMLCore.TElSAMLSignatureHandler) j).Tag).X.IndexOf(gbw.E(ga).fL()) < 0)
                                    ((dtJ) ((SBXMLSAMLCore.TElSAMLSignatureHandler) j).Tag).X.Add((SBX509.TElX509Certificate) gbw.E(ga).fL(), false);
                                ga += 1;
                            }
                            while (ga != fy);
                        }
                    }
                }
                finally
                {
                    gcc.Done();
                }
            }
            by = false;
        }

        /// <summary>
        /// Signature-validated handler. It reports the same context as signature-found. The verdict
        /// be goes to Y as an int via dtu.jY, and Y's answer is converted back with dtu.jL, so Y
        /// can override it. gcb is refilled from the handler's certificate under gcc's write lock.
        /// </summary>
        protected void x(object j, string p, byte[] r, byte[] bb, ref SBXMLSAMLCore.TSBSAMLXMLSignatureValidity be)
        {
            if (!(j is SBXMLSAMLCore.TElSAMLSignatureHandler))
                return;
            string bg = SBXMLSec.__Global.SignatureMethodToURI(((SBXMLSAMLCore.TElSAMLSignatureHandler) j).SignatureMethod);
            string by = SBXMLSec.__Global.DigestMethodToURI(((SBXMLSAMLCore.TElSAMLSignatureHandler) j).DigestMethod);
            long cf;
            string ch;
            if (((SBXMLSAMLCore.TElSAMLSignatureHandler) j).Tag is dtJ)
            {
                cf = ((dtJ) ((SBXMLSAMLCore.TElSAMLSignatureHandler) j).Tag).t;
                ch = ((dtJ) ((SBXMLSAMLCore.TElSAMLSignatureHandler) j).Tag).gcr;
            }
            else
            {
                cf = -1L;
                ch = "";
            }
            if (Y != null)
            {
                int cs = -1;
                string dto = "";
                string fb = "";

                gcc.WaitToWrite();
                try
                {
                    gcb.Clear();
                    if (((SBXMLSAMLCore.TElSAMLSignatureHandler) j).Certificate != null)
                        dfY.q(((SBXMLSAMLCore.TElSAMLSignatureHandler) j).Certificate, gcb, false, false, true);

                    int[] fg = Qe.vX(dtu.jY(be));
                    Y.FireSignatureValidated(cf, ch, cs, "", fb, dto, p, r, bb, bg, by, fg);
                    be = dtu.jL(Qe.vt(fg));
                }
                finally
                {
                    gcc.Done();
                }
            }
        }

        /// <summary>
        /// Work-completed handler. The dtJ is detached from the Tag first, then P is called on it
        /// and it is passed through Qe.G. Later events on the same handler therefore find no dtJ
        /// and report −1 and "".
        /// </summary>
        protected void Z(object j, bool p)
        {
            if (j is SBXMLSAMLCore.TElSAMLSecurityHandler ? ((SBXMLSAMLCore.TElSAMLSecurityHandler) j).Tag is dtJ : false)
            {
                dtJ r = (dtJ) ((SBXMLSAMLCore.TElSAMLSecurityHandler) j).Tag;
                ((SBXMLSAMLCore.TElSAMLSecurityHandler) j).Tag = null;
                r.P();
                object bb = r;
                Qe.G(ref bb);
                r = (dtJ) bb;
            }
        }

        /// <summary>
        /// Registered with fqu by the constructor; each callback sets gbu.
        /// </summary>
        protected void c(object j) => gbu = true;

        /// <summary>
        /// Redirect-binding signature-found handler. The digest URI comes from the signature
        /// algorithm, or is empty if parsing throws. bb starts true unless gbr.JC() is 3, and Y may
        /// change it. If validation goes ahead and the binding has no key material, a key is built
        /// by G from gbq.dB() when that text is non-empty, and used only if G returns one.
        /// </summary>
        protected void w(object j, string p, SBXMLSAMLBind.TElSAMLRedirectBinding r, ref bool bb)
        {
            string be = r.SignatureAlg;
            short bg;
            string by;
            try 
            {
                bg = SBXMLSec.__Global.URIToSignatureMethod(be);
                by = SBXMLSec.__Global.DigestMethodToURI(SBXMLSec.__Global.GetDigestMethodFromSignatureMethod(bg));
            }
            catch (System.Exception )
            {
                by = "";
            }
            long cf;
            string ch;
            if (j is SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread)
            {
                cf = ((SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread) j).ConnectionId;
                ch = J((SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread) j);
            }
            else
            {
                cf = -1L;
                ch = "";
            }
            bb = gbr.JC() != 3;
            if (Y != null)
            {
                bool[] cs = Qe.vq(bb);
                // Reported as signature type 3 with empty byte arrays; the boolean argument says
                // whether the binding already has key material.
                Y.FireSignatureFound(cf, ch, 3, "", "", "", p, Qe.u(), Qe.u(), be, by, r.KeyMaterial != null, cs);
                bb = Qe.vj(cs);
                if (bb ? r.KeyMaterial == null : false)
                {
                    string dto = gbq.dB();
                    int fb;
                    if (dto != null)
                        fb = dto.Length;
                    else
                        fb = 0;
                    if (fb > 0)
                    {
                        SBPublicKeyCrypto.TElPublicKeyMaterial fg = G(gbq.dB());
                        if (fg != null)
                            r.KeyMaterial = fg;
                    }
                }
            }
        }

        /// <summary>
        /// Redirect-binding signature-validated handler. It clears the sender's BindingKey, then
        /// lets Y override the result; the verdict is converted to an int with dda.Lk and back with
        /// dda.LV.
        /// </summary>
        protected void b(object j, string p, SBXMLSAMLBind.TElSAMLRedirectBinding r, SBPublicKeyCrypto.TElPublicKeyCrypto bb, ref SBPublicKeyCrypto.TSBPublicKeyVerificationResult be)
        {
            string bg = r.SignatureAlg;
            short by;
            string cf;
            try 
            {
                by = SBXMLSec.__Global.URIToSignatureMethod(bg);
                cf = SBXMLSec.__Global.DigestMethodToURI(SBXMLSec.__Global.GetDigestMethodFromSignatureMethod(by));
            }
            catch (System.Exception )
            {
                cf = "";
            }

            long ch;
            string cs;
            if (j is SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread)
            {
                ch = ((SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread) j).ConnectionId;
                cs = J((SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread) j);
                ((SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread) j).BindingKey = null;
            }
            else
            {
                ch = -1L;
                cs = "";
            }
            if (Y != null)
            {
                int[] dto = Qe.vX(dda.Lk(be));
                Y.FireSignatureValidated(ch, cs, 3, "", "", "", p, Qe.u(), Qe.u(), bg, cf, dto);
                be = dda.LV(Qe.vt(dto));
            }
        }

        /// <summary>
        /// Error handler: forwards the code, message and both flags, with −1 and "" when the sender
        /// is not a session thread.
        /// </summary>
        protected void a(object j, int p, string r, bool bb, bool be)
        {
            long bg;
            string by;
            if (j is SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread)
            {
                bg = ((SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread) j).ConnectionId;
                by = J((SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread) j);
            }
            else
            {
                bg = -1L;
                by = "";
            }
            if (Y != null)
                Y.FireError(bg, by, p, bb, be, r);
        }

        /// <summary>
        /// Copies the published certificates and signing key into o. A null published value leaves
        /// o's matching property as it was, so clearing a certificate here does not remove it from
        /// a server that already has one.
        /// </summary>
        protected void F()
        {
            if (f != null)
                o.SigningCertificate = f.fL();
            if (fpx != null)
                o.EncryptionCertificate = fpx.fL();
            if (fpz != null)
                o.MetaSigningCertificate = fpz.fL();
            if ((fqb != null ? fqb.q is SBPublicKeyCrypto.TElPublicKeyMaterial : false))
                o.SigningKey = fqb.q as SBPublicKeyCrypto.TElPublicKeyMaterial;
        }

        /// <summary>
        /// Rebuilds o's endpoint settings from gbo (IdP) and gbp (SP), then request-signing flags
        /// from k() and the metadata URL and organization and contact fields from fqu. WS calls it
        /// before start, and BJ calls it while the server is inactive. An exception for any entry
        /// is rethrown after the endpoint being built is passed through Qe.G.
        /// </summary>
        protected void X()
        {
            SBXMLSAMLMetadata.TElSAMLEndpoint ig = null;
            // All four IdP endpoint lists are emptied first, so repeated calls do not duplicate
            // entries.
            while (true)
            {
                if (o.IDPSingleSignOnServiceCount <= 0)
                    break;
                o.RemoveIDPSingleSignOnService(0);
            }

            while (true)
            {
                if (o.IDPSingleLogoutServiceCount <= 0)
                    break;
                o.RemoveIDPSingleLogoutService(0);
            }

            while (true)
            {
                if (o.IDPArtifactResolutionServiceCount <= 0)
                    break;
                o.RemoveIDPArtifactResolutionService(0);
            }

            while (true)
            {
                if (o.IDPAttributeQueryServiceCount <= 0)
                    break;
                o.RemoveIDPAttributeQueryService(0);
            }

            int p = gbo.get_Count() - 1;
            int r = 0;
            dtp bb;
            int be, bg;
            object by;
            if (r <= p)
            {
                p += 1;
                do
                {
                    bb = gbo.W(r);
                    ig = new SBXMLSAMLMetadata.TElSAMLEndpoint();
                    // Each gbo entry becomes a new endpoint. A priority of 0 or more makes it a
                    // default candidate, while −1 does not.
                    ig.Location = bb.N();
                    ig.Binding = dtu.R(bb.R());
                    ig._Index = bb.Z();
                    ig.Priority = bb.vW();
                    ig.IsDefault = ig.Priority >= 0;
                    try
                    {
                        be = bb.vX();

                        // Kind codes: 2 single logout, 3 artifact resolution, 4 attribute query, 5
                        // single sign-on. Any other kind raises an "unsupported type" error, which
                        // the catch below rethrows.
                        switch (be)
                        {
                            case 2: 
                                be = o.IDPSingleLogoutServiceCount - 1;
                                bg = 0;
                                if (bg <= be)
                                {
                                    be += 1;
                                    do
                                    {
                                        // Only one default per location. If an earlier default at
                                        // the same location has a lower priority it loses the
                                        // default flag; otherwise the new entry does. For example,
                                        // earlier 5 against new 10 leaves only the new one
                                        // default, while earlier 10 against new 5, or equal
                                        // priorities, leaves the earlier one.
                                        if (((SBStrUtils.__Global.StringEquals(o.get_IDPSingleLogoutServices(bg).Location, ig.Location)) ? (o.get_IDPSingleLogoutServices(bg).IsDefault) : false))
                                        {
                                            if (o.get_IDPSingleLogoutServices(bg).Priority < ig.Priority)
                                                o.get_IDPSingleLogoutServices(bg).IsDefault = false;
                                            else
                                                ig.IsDefault = false;
                                        }
                                        bg += 1;
                                    }
                                    while (bg != be);
                                }
                                o.AddIDPSingleLogoutService(ig);
                                break;
                            case 3: 
                                be = o.IDPArtifactResolutionServiceCount - 1;
                                bg = 0;
                                if (bg <= be)
                                {
                                    be += 1;
                                    do
                                    {
                                        if (((SBStrUtils.__Global.StringEquals(o.get_IDPArtifactResolutionServices(bg).Location, ig.Location)) ? (o.get_IDPArtifactResolutionServices(bg).IsDefault) : false))
                                        {
                                            if (o.get_IDPArtifactResolutionServices(bg).Priority < ig.Priority)
                                                o.get_IDPArtifactResolutionServices(bg).IsDefault = false;
                                            else
                                                ig.IsDefault = false;
                                        }
                                        bg += 1;
                                    }
                                    while (bg != be);
                                }
                                o.AddIDPArtifactResolutionService(ig);
                                break;
                            case 4: 
                                be = o.IDPAttributeQueryServiceCount - 1;
                                bg = 0;
                                if (bg <= be)
                                {
                                    be += 1;
                                    do
                                    {
                                        if (((SBStrUtils.__Global.StringEquals(o.get_IDPAttributeQueryServices(bg).Location, ig.Location)) ? (o.get_IDPAttributeQueryServices(bg).IsDefault) : false))
                                        {
                                            if (o.get_IDPAttributeQueryServices(bg).Priority < ig.Priority)
                                                o.get_IDPAttributeQueryServices(bg).IsDefault = false;
                                            else
                                                ig.IsDefault = false;
                                        }
                                        bg += 1;
                                    }
                                    while (bg != be);
                                }
                                o.AddIDPAttributeQueryService(ig);
                                break;
                            case 5: 
                                be = o.IDPSingleSignOnServiceCount - 1;
                                bg = 0;
                                if (bg <= be)
                                {
                                    be += 1;
                                    do
                                    {
                                        if (((SBStrUtils.__Global.StringEquals(o[bg].Location, ig.Location)) ? (o[bg].IsDefault) : false))
                                        {
                                            if (o[bg].Priority < ig.Priority)
                                                o[bg].IsDefault = false;
                                            else
                                                ig.IsDefault = false;
                                        }
                                        bg += 1;
                                    }
                                    while (bg != be);
                                }
                                o.AddIDPSingleSignOnService(ig);
                                break;
                            default: 
                                Qe.y(30408716, "IdP endpoint of unsupported type encountered (" + Qe.Wv(bb.vX()) + ")");
                                break;
                        }
                    }
                    catch (System.Exception )
                    {
                        by = ig;
                        Qe.G(ref by);
                        ig = (SBXMLSAMLMetadata.TElSAMLEndpoint) by;
                        throw;
                    }
                    r += 1;
                } 
                while (r != p);
            }

            ig = null;
            // Before SP endpoints are read, the preferred binding resets to 16 and the service
            // URLs and binding masks are emptied. cf tracks the highest ACS priority seen so far.
            o.PreferredIDPToSPBinding = 16;
            int cf = -1;
            o.AssertionConsumerService = "";
            o.SingleLogoutService = "";
            o.ArtifactResolutionService = "";
            o.AssertionConsumerServiceBindings = 0;
            o.SingleLogoutServiceBindings = 0;
            p = gbp.get_Count() - 1;
            r = 0;
            if (r <= p)
            {
                p += 1;
                do
                {
                    bb = gbp.W(r);
                    string ch;
                    if (!SBStrUtils.__Global.StringStartsWith(bb.vF(), "http://") && !SBStrUtils.__Global.StringStartsWith(bb.vF(), "https://"))
                    {
                        ch = R();
                        if (SBStrUtils.__Global.StringEndsWith(ch, "/"))
                        {
                            string fy = ch;
                            int ga = Qe.d();
                            string gb = ch;
                            int gc;
                            if (ch != null)
                                gc = gb.Length;
                            else
                                gc = 0;
                            ch = Qe.r(fy, ga, gc - 1);
                        }
                        if (!SBStrUtils.__Global.StringStartsWith(bb.vF(), "/"))
                            ch = ch + "/";
                        ch = ch + bb.vF();
                    }
                    else
                        ch = bb.vF();
                    try
                    {
                        be = bb.vX();
                        switch (be)
                        {
                            case 2: 
                                string gd = o.SingleLogoutService;
                                int ge;
                                if (gd != null)
                                    ge = gd.Length;
                                else
                                    ge = 0;
                                // A second endpoint of the same kind is accepted only with the
                                // same URL; otherwise an error is raised. Binding codes are added
                                // into the mask, so bindings 8 and 16 on one URL give 24.
                                if (ge > 0 ? !Qe.d(o.SingleLogoutService, ch) : false)
                                    Qe.y(30408717, "Multiple endpoints of the same kind are not supported");
                                o.SingleLogoutService = ch;
                                o.SingleLogoutServiceBindings = (short) (o.SingleLogoutServiceBindings + dtu.R(bb.R()));
                                break;
                            case 3: 
                                string gi = o.ArtifactResolutionService;
                                int gj;
                                if (gi != null)
                                    gj = gi.Length;
                                else
                                    gj = 0;
                                if (gj > 0 ? !Qe.d(o.ArtifactResolutionService, ch) : false)
                                    Qe.y(30408717, "Multiple endpoints of the same kind are not supported");
                                // Artifact resolution accepts only binding code 1 from R() and
                                // keeps no binding mask.
                                if (bb.R() != 1)
                                    Qe.y(30408706, "Only SOAP bindings are supported for ArtifactResolutionService endpoints");
                                o.ArtifactResolutionService = ch;
                                break;
                            case 1: 
                                string gm = o.AssertionConsumerService;
                                int gn;
                                if (gm != null)
                                    gn = gm.Length;
                                else
                                    gn = 0;
                                if (gn > 0 ? !Qe.d(o.AssertionConsumerService, ch) : false)
                                    Qe.y(30408717, "Multiple endpoints of the same kind are not supported");
                                o.AssertionConsumerService = ch;
                                o.AssertionConsumerServiceBindings = (short) (o.AssertionConsumerServiceBindings + dtu.R(bb.R()));
                                // Among ACS entries, the one with the highest priority other than
                                // −1 sets the preferred IdP-to-SP binding. Because cf starts at
                                // −1, the first entry with priority 0 or more always wins; a later
                                // equal priority does not replace it.
                                if ((bb.vW() != -1 ? bb.vW() > cf : false))
                                {
                                    cf = bb.vW();
                                    o.PreferredIDPToSPBinding = dtu.R(bb.R());
                                }
                                break;
                            default: 
                                Qe.y(30408716, "SP endpoint of unsupported type encountered (" + Qe.Wv(bb.vX()) + ")");
                                break;
                        }
                    }
                    catch (System.Exception )
                    {
                        by = ig;
                        Qe.G(ref by);
                        ig = (SBXMLSAMLMetadata.TElSAMLEndpoint) by;
                        throw;
                    }
                    r += 1;
                } 
                while (r != p);
            }

            // The request-signing flags come from bits 65536, 262144 and 131072 of k().u(); vl
            // writes the same bits back.
            o.SignAuthnRequests = (k().u() & 65536) == 65536;
            o.SignLogoutRequests = (k().u() & 262144) == 262144;
            o.SignArtifactResolveRequests = (k().u() & 131072) == 131072;
            string gr = fqu.du();
            int gs;
            if (gr != null)
                gs = gr.Length;
            else
                gs = 0;
            // The metadata URL comes from fqu when set; otherwise o keeps its current value,
            // because vZ() returns o.MetadataURL.
            if (gs > 0)
                o.MetadataURL = fqu.du();
            else
                o.MetadataURL = vZ();

            string gt = fqu.dt();
            int gu;
            if (gt != null)
                gu = gt.Length;
            else
                gu = 0;
            // Organization and contact fields are overwritten only by non-empty values from fqu,
            // so settings made through Yi, q or vW survive when fqu has nothing.
            if (gu > 0)
                fqg = fqu.dt();

            string gv = fqu.dX();
            int gw;
            if (gv != null)
                gw = gv.Length;
            else
                gw = 0;
            if (gw > 0)
                fqh = fqu.dX();

            string gx = fqu.di();
            int gy;
            if (gx != null)
                gy = gx.Length;
            else
                gy = 0;
            if (gy > 0)
                v = fqu.di();

            string gz = fqu.dw();
            int hc;
            if (gz != null)
                hc = gz.Length;
            else
                hc = 0;
            if (hc > 0)
                fqi = fqu.dw();

            string hs = fqu.dG();
            int ib;
            if (hs != null)
                ib = hs.Length;
            else
                ib = 0;
            if (ib > 0)
                fqj = fqu.dG();
        }

        /// <summary>
        /// Copies o's state back into the lists after metadata loads. j refreshes the SP side (gbp,
        /// fqu, certificates, issuer, signing flags, metadata URL) and p the IdP side (gbo, gbq).
        /// vF calls it with exactly one of the two set.
        /// </summary>
        protected void vl(bool j, bool p)
        {
            if (p)
            {
                gbo.Clear();
                gbq.d();
            }

            if (j)
            {
                gbp.Clear();
                fqu.d();
                // The certificate setters get null first, so certificates from older metadata do
                // not remain when the new metadata has none.
                N((ddf) null);
                Z((ddf) null);
                BD(null);
            }

            string r = o.URL;
            if (p)
            {
                int bb = o.IDPSingleSignOnServiceCount - 1;
                int be = 0;
                int bg;
                if (be <= bb)
                {
                    bb += 1;
                    do
                    {
                        // Default endpoints are recorded with priority 10 and the rest with −1,
                        // which X reads back through its rule that priority 0 or more means
                        // default.
                        if (o[be].IsDefault)
                            bg = 10;
                        else
                            bg = -1;
                        // Locations are made absolute against o.URL. The kind codes match X: 5
                        // SSO, 2 SLO, 3 artifact resolution, 4 attribute query.
                        J(5, dtu.b(o[be].Binding), SBXMLSAMLCommon.__Global.ComposeEndpointURL(r, o[be].Location), bg, o[be]._Index);
                        be += 1;
                    }
                    while (be != bb);
                }

                bb = o.IDPSingleLogoutServiceCount - 1;
                be = 0;
                if (be <= bb)
                {
                    bb += 1;
                    do
                    {
                        if (o.get_IDPSingleLogoutServices(be).IsDefault)
                            bg = 10;
                        else
                            bg = -1;
                        J(2, dtu.b(o.get_IDPSingleLogoutServices(be).Binding), SBXMLSAMLCommon.__Global.ComposeEndpointURL(r, o.get_IDPSingleLogoutServices(be).Location), bg, o.get_IDPSingleLogoutServices(be)._Index);
                        be += 1;
                    }
                    while (be != bb);
                }

                bb = o.IDPArtifactResolutionServiceCount - 1;
                be = 0;
                if (be <= bb)
                {
                    bb += 1;
                    do
                    {
                        if (o.get_IDPArtifactResolutionServices(be).IsDefault)
                            bg = 10;
                        else
                            bg = -1;
                        J(3, dtu.b(o.get_IDPArtifactResolutionServices(be).Binding), SBXMLSAMLCommon.__Global.ComposeEndpointURL(r, o.get_IDPArtifactResolutionServices(be).Location), bg, o.get_IDPArtifactResolutionServices(be)._Index);
                        be += 1;
                    }
                    while (be != bb);
                }

                bb = o.IDPAttributeQueryServiceCount - 1;
                be = 0;
                if (be <= bb)
                {
                    bb += 1;
                    do
                    {
                        if (o.get_IDPAttributeQueryServices(be).IsDefault)
                            bg = 10;
                        else
                            bg = -1;
                        J(4, dtu.b(o.get_IDPAttributeQueryServices(be).Binding), SBXMLSAMLCommon.__Global.ComposeEndpointURL(r, o.get_IDPAttributeQueryServices(be).Location), bg, o.get_IDPAttributeQueryServices(be)._Index);
                        be += 1;
                    }
                    while (be != bb);
                }
            }

            if (j)
            {
                string dto = o.AssertionConsumerService;
                int fb;
                if (dto != null)
                    fb = dto.Length;
                else
                    fb = 0;
                string by;
                if (fb > 0)
                {
                    by = SBXMLSAMLCommon.__Global.ComposeEndpointURL(r, o.AssertionConsumerService);
                    // Each binding bit in the mask becomes its own SP entry with priority and
                    // index −1: 8 gives binding 3, 16 gives 4 and 32 gives 5. A mask of 24
                    // therefore adds two ACS entries.
                    if ((8 & o.AssertionConsumerServiceBindings) == 8)
                        M(1, 3, by, -1, -1);
                    if ((16 & o.AssertionConsumerServiceBindings) == 16)
                        M(1, 4, by, -1, -1);
                    if ((32 & o.AssertionConsumerServiceBindings) == 32)
                        M(1, 5, by, -1, -1);
                }

                string fg = o.SingleLogoutService;
                int fo;
                if (fg != null)
                    fo = fg.Length;
                else
                    fo = 0;
                if (fo > 0)
                {
                    by = SBXMLSAMLCommon.__Global.ComposeEndpointURL(r, o.SingleLogoutService);
                    if ((8 & o.SingleLogoutServiceBindings) == 8)
                        M(2, 3, by, -1, -1);
                    if ((16 & o.SingleLogoutServiceBindings) == 16)
                        M(2, 4, by, -1, -1);
                    if ((32 & o.SingleLogoutServiceBindings) == 32)
                        M(2, 5, by, -1, -1);
                }
                string fq = o.ArtifactResolutionService;
                int fy;
                if (fq != null)
                    fy = fq.Length;
                else
                    fy = 0;
                if (fy > 0)
                {
                    by = SBXMLSAMLCommon.__Global.ComposeEndpointURL(r, o.ArtifactResolutionService);
                    // For artifact resolution only bit 2 is checked, which gives binding 1.
                    if ((2 & o.ArtifactResolutionServiceBindings) == 2)
                        M(3, 1, by, -1, -1);
                }

                byte[] cf;
                ddf ch;
                object cs;
                if (o.EncryptionCertificate != null)
                {
                    // Each certificate of o is copied out as bytes into a temporary ddf, handed to
                    // its setter, which loads it into the owned holder with YB, and passed through
                    // Qe.G in finally.
                    cf = SBBufferUtils.__Global.CloneArrayPtr(o.EncryptionCertificate.CertificateBinary, 0, o.EncryptionCertificate.CertificateSize);
                    byte[] ga = cf;
                    int gb = 0;
                    byte[] gc = cf;
                    int gd;
                    if (cf != null)
                        gd = ((System.Array) gc).Length;
                    else
                        gd = 0;
                    ch = new ddf(ga, gb, gd);

                    try
                    {
                        Z(ch);
                    }
                    finally
                    {
                        cs = ch;
                        Qe.G(ref cs);
                        ch = (ddf) cs;
                    }
                }

                if (o.SigningCertificate != null)
                {
                    cf = SBBufferUtils.__Global.CloneArrayPtr(o.SigningCertificate.CertificateBinary, 0, o.SigningCertificate.CertificateSize);
                    byte[] ge = cf;
                    int gf = 0;
                    byte[] gi = cf;
                    int gj;
                    if (cf != null)
                        gj = ((System.Array) gi).Length;
                    else
                        gj = 0;
                    ch = new ddf(ge, gf, gj);
                    try
                    {
                        N(ch);
                    }
                    finally
                    {
                        cs = ch;
                        Qe.G(ref cs);
                        ch = (ddf) cs;
                    }
                }

                if (o.MetaSigningCertificate != null)
                {
                    cf = SBBufferUtils.__Global.CloneArrayPtr(o.MetaSigningCertificate.CertificateBinary, 0, o.MetaSigningCertificate.CertificateSize);
                    byte[] gl = cf;
                    int gm = 0;
                    byte[] gn = cf;
                    int go;
                    if (cf != null)
                        go = ((System.Array) gn).Length;
                    else
                        go = 0;
                    ch = new ddf(gl, gm, go);
                    try
                    {
                        BD(ch);
                    }
                    finally
                    {
                        cs = ch;
                        Qe.G(ref cs);
                        ch = (ddf) cs;
                    }
                }

                // The issuer is copied into the base setting, the signing flags are OR-ed into
                // k().u() (this code never clears them), and the metadata URL is made absolute
                // against o.URL.
                Bx(o.Issuer);
                if (o.SignAuthnRequests)
                    k().jj(k().u() | 65536);
                if (o.SignLogoutRequests)
                    k().jj(k().u() | 262144);
                if (o.SignArtifactResolveRequests)
                    k().jj(k().u() | 131072);
                BB(SBXMLSAMLCommon.__Global.ComposeEndpointURL(r, o.MetadataURL));
            }
        }

        /// <summary>
        /// Gives the current SP session id for an SP session thread, or "" when the thread is
        /// another type or has no provider or session.
        /// </summary>
        protected string J(SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread j)
        {
            string p = "";
            if (j is SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread && ((SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread) j).ServiceProvider != null && ((SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread) j).ServiceProvider.CurrentSession != null)
                p = ((SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread) j).ServiceProvider.CurrentSession.Session;
            return p;
        }

        /// <summary>
        /// Raises error 1048579 unless o is active. Bs and vt call it before working on a
        /// connection.
        /// </summary>
        protected void M()
        {
            if (!o.Active)
                Qe.y(1048579, "The server is not active");
        }

        /// <summary>
        /// Searches gbo for the first entry whose kind, location and binding all match, and returns
        /// its index or −1. The binding of p is converted with dtu.b, the same conversion vl uses
        /// when filling gbo.
        /// </summary>
        protected int vv(int j, SBXMLSAMLMetadata.TElSAMLEndpoint p)
        {
            int r = -1;
            int bb = gbo.get_Count() - 1;
            int be = 0;
            if (be <= bb)
            {
                bb += 1;
                do
                {
                    if ((((gbo.F(be).vX() == j) ? Qe.d(gbo.F(be).vF(), p.Location) : false) ? gbo.F(be).R() == dtu.b(p.Binding) : false))
                    {
                        r = be;
                        break;
                    }
                    be += 1;
                }
                while (be != bb);
            }
            return r;
        }

        /// <summary>
        /// These accessors read and write the current o; values set through them are lost when
        /// ResetState builds a new server.
        /// </summary>
        public bool N() => o.Active;

        public string G() => l.BasePath;

        public void s(string j) => l.BasePath = j;

        public string b() => o.Host;

        public void M(string j) => o.Host = j;

        public string R() => o.URL;

        public void h(string j) => o.URL = j;

        /// <summary>
        /// Joins the protected resources with etp and drops the trailing etp; an empty list stays
        /// empty.
        /// </summary>
        public string Z()
        {
            string j = "";
            int p = o.ProtectedResources.Count - 1;
            int r = 0;
            if (r <= p)
            {
                p += 1;
                do
                {
                    j = j + o.ProtectedResources[r] + etp;
                    r += 1;
                }
                while (r != p);
            }
        	string bb = j;
			string be = j;
			int bg;
			if (j != null)
				bg = be.Length;
			else
				bg = 0;
			if (bg == 0)
				return bb;
			// For example, "/a" and "/b" with CRLF build "/a\r\n/b\r\n", and the final CRLF is
			// removed.
			return SBStrUtils.__Global.StringRemove(bb, bg - etp.Length);
        }

        /// <summary>
        /// Replaces the protected resources with the pieces of j. When etp is ";", commas also
        /// count as separators, so "a,b;c" gives three entries; otherwise j is split on etp. The
        /// list is cleared first even when the split is empty.
        /// </summary>
        public void y(string j)
        {
            string p;
            string[] r;
            if (etp == ";")
            {
                p = SBStrUtils.__Global.StringReplace(j, ",", ";");
                r = SBStrUtils.__Global.StringSplit(p, ';', true);
            }
            else
                r = Qe.s(j, etp, true);
            o.ProtectedResources.Clear();
            string[] bg = r;
            int by;
            if (r != null)
                by = ((System.Array) bg).Length;
            else
                by = 0;
            int bb = by - 1;
            int be = 0;
            if (be <= bb)
            {
                bb += 1;
                do
                {
                    o.ProtectedResources.Add(r[be]);
                    be += 1;
                }
                while (be != bb);
            }
        }

        public int vW() => o.Port;

        public void k(int j) => o.Port = j;

        public bool vF() => e;

        public void A(bool j) => e = j;

        public dtB vX() => fqu;

        public ddH vM() => fps;

        /// <summary>
        /// Sets the published certificate list. A value other than fps and V is checked with zs.dB:
        /// when accepted it is loaded into V with Ya and fps points at V, and when rejected V is
        /// cleared and fps set to null. Passing fps or V itself does nothing.
        /// </summary>
        public void I(ddH j)
        {
            if (((j != fps) ? (j != V) : false))
                if (zs.dB(j))
                {
                    V.Ya(j);
                    fps = V;
                }
                else
                {
                    V.Clear();
                    fps = null;
                }
        }
        
        public ddH vN() => C;
        
        /// <summary>
        /// Same rule for the signing list: accepted values are loaded into fpu and published as C,
        /// rejected ones clear fpu and set C to null, and passing C or fpu does nothing.
        /// </summary>
        public void F(ddH j)
        {
            if (((j != C) ? (j != fpu) : false))
                if (zs.dB(j))
                {
                    fpu.Ya(j);
                    C = fpu;
                }
                else
                {
                    fpu.Clear();
                    C = null;
                }
        }
        
        public ddf vG() => f;
        
        /// <summary>
        /// Sets the published signing certificate. An accepted value is loaded into K with YB and f
        /// points at K. A rejected value invalidates K's certificate, when it has one, and sets f
        /// to null. Passing the current f does nothing.
        /// </summary>
        public void N(ddf j)
        {
            if (j != f)
            {
                if (zs.dB(j))
                {
                    K.YB(j);
                    f = K;
                }
                else
                {
                    if (K.fL() != null)
                        K.fL().Invalidate();
                    f = null;
                }
            }
        }
        
        public ddf vb() => fpx;
        
        /// <summary>
        /// Same rule for the encryption certificate, using fpw as the owned holder and fpx as the
        /// published value.
        /// </summary>
        public void Z(ddf j)
        {
            if (j != fpx)
            {
                if (zs.dB(j))
                {
                    fpw.YB(j);
                    fpx = fpw;
                }
                else
                {
                    if (fpw.fL() != null)
                        fpw.fL().Invalidate();
                    fpx = null;
                }
            }
        }
        
        public ddf vR() => fpz;
        
        /// <summary>
        /// Same rule for the metadata-signing certificate with fpy and fpz, and afterwards
        /// o.SignMetadata follows whether fpz is set. Passing the current value leaves SignMetadata
        /// untouched.
        /// </summary>
        public void BD(ddf j)
        {
            if ((j != fpz))
            {
                if (zs.dB(j))
                {
                    fpy.YB(j);
                    fpz = fpy;
                }
                else
                {
                    if (fpy.fL() != null)
                        fpy.fL().Invalidate();
                    fpz = null;
                }
                o.SignMetadata = !(fpz == null);
            }
        }
        
        public string vZ() => o.MetadataURL;
        
        public void BB(string j) => o.MetadataURL = j;
        
        public string Wl() => o.LogoutPage;
        
        public void Bl(string j) => o.LogoutPage = j;
        
        public string Wv() => o.Issuer;
        
        public void Bx(string j) => o.Issuer = j;
        
        public string WW() => o.RedirectOnLogoutPage;
        
        public void Bt(string j) => o.RedirectOnLogoutPage = j;
        
        public @as Wp() => fqd;
        
        public aw WU() => fqe;
        
        public ddJ WF() => fqf;
        
        public int Wo() => o.HandshakeTimeout;
        
        public void BU(int j) => o.HandshakeTimeout = j;
        
        public zK WX() => fqt;
        
        public ddH Wt() => S;
        
        public nH WD() => fqb;
        
        /// <summary>
        /// Same rule for the signing key: an accepted value is loaded into fqa and fqb points at
        /// it; a rejected one invalidates fqa.q, when set, and makes fqb null.
        /// </summary>
        public void BO(nH j)
        {
            if (j != fqb)
            {
                if (zs.dB(j))
                {
                    fqa.YB(j);
                    fqb = fqa;
                }
                else
                {
                    if (fqa.q != null)
                        fqa.q.Invalidate();
                    fqb = null;
                }
            }
        }
        
        /// <summary>
        /// Reports the result of an operation started by x, X, z or Jq: connection, possibly
        /// changed address, the caller's extra string, result code, response text and flag.
        /// </summary>
        public void J(long j, string p, string r, int bb, string be, bool bg)
        {
            if (Y != null)
                Y.FireProcessingCompleted(j, p, r, bb, be, bg);
        }
        
        /// <summary>
        /// Reads a named setting as text. Server properties come from the current o and the rest
        /// from fields, and vl().vo formats numbers, booleans and strings. Unlisted names go to
        /// base.Yi. The two session settings cast fpr to the memory manager type the constructor
        /// created.
        /// </summary>
        protected override string Yi(string j)
        {
            if (Qe.d(j, "SendBufferSize"))
                return vl().vo((long) o.SendBufferSize);
            else if (Qe.d(j, "ServerName"))
                return vl().vo(o.ServerName);
            else if (Qe.d(j, "MaxIssueInstantTimeDiff"))
                return vl().vo((long) o.MaxIssueInstantTimeDiff);
            else if (Qe.d(j, "PortRangeFrom"))
                return vl().vo((long) o.PortRangeFrom);
            else if (Qe.d(j, "PortRangeTo"))
                return vl().vo((long) o.PortRangeTo);
            else if (Qe.d(j, "BoundPort"))
                return vl().vo((long) o.BoundPort);
            else if (Qe.d(j, "SessionTTL"))
                return vl().vo((long) o.SessionTTL);
            else if (Qe.d(j, "SessionTimeout"))
                return vl().vo((long) o.SessionTimeout);
            else if (Qe.d(j, "HandshakeTimeout"))
                return vl().vo((long) o.HandshakeTimeout);
            else if (Qe.d(j, "TempPath"))
                return vl().vo(fqc);
            else if (Qe.d(j, "DualStack"))
                return vl().vo(g);
            else if (Qe.d(j, "OrganizationName"))
                return vl().vo(fqg);
            else if (Qe.d(j, "OrganizationDisplayName"))
                return vl().vo(fqh);
            else if (Qe.d(j, "OrganizationURL"))
                return vl().vo(v);
            else if (Qe.d(j, "OrganizationLang"))
                return vl().vo(fqi);
            else if (Qe.d(j, "UseZeroIndexForDefaultServices"))
                return vl().vo(o.UseZeroIndexForDefaultServices);
            else if (Qe.d(j, "ContactPerson"))
                return vl().vo(fqj);
            else if (Qe.d(j, "AttributeConsumingService"))
                return vl().vo(fqk);
            else if (Qe.d(j, "WantAssertionsSigned"))
                return vl().vo(o.WantAssertionsSigned);
            else if (Qe.d(j, "SignatureAlgorithm"))
                return vl().vo(o.SignatureAlgorithm);
            else if (Qe.d(j, "IDPSSO"))
                return vl().vo(fql);
            else if (Qe.d(j, "IDPSLS"))
                return vl().vo(fqm);
            else if (Qe.d(j, "IDPARS"))
                return vl().vo(fqn);
            else if (Qe.d(j, "IDPAQS"))
                return vl().vo(H);
            else if (Qe.d(j, "SAMLAction"))
                return vl().vo(fqo);
            else if (Qe.d(j, "SAMLResourceProtected"))
                return vl().vo(fqp);
            else if (Qe.d(j, "SAMLResourceSpecial"))
                return vl().vo(fqq);
            else if (Qe.d(j, "SAMLBuffer"))
            {
                // SAMLBuffer returns fqr through Qe.u(bytes, 0, length), while SAMLString returns
                // the same bytes decoded as UTF-8.
                QH.Xe p = vl();
                byte[] r = fqr;
                int bb = 0;
                byte[] be = fqr;
                int bg;
                if (be != null)
                    bg = ((System.Array) be).Length;
                else
                    bg = 0;
                return p.vo(Qe.u(r, bb, bg));
            }
            else if (Qe.d(j, "SAMLString"))
                return vl().vo(SBStrUtils.__Global.UTF8ToStr(fqr));
            else if (Qe.d(j, "SessionStickAroundTime"))
                return vl().vo((long) ((SBXMLSAMLCommon.TElMemorySessionManager) fpr).DisposedStickAroundTime);
            else if (Qe.d(j, "IgnoreSessionRefCountsWhenDisposing"))
                return vl().vo(((SBXMLSAMLCommon.TElMemorySessionManager) fpr).IgnoreRefCountsWhenDisposing);
            else
                return base.Yi(j);
        }
        
        /// <summary>
        /// Writes a named setting and mirrors Yi, except that BoundPort is not handled here and
        /// goes to base.q. SAMLBuffer and SAMLString both replace fqr: one from the text passed
        /// through Qe.WS, the other from its UTF-8 bytes.
        /// </summary>
        protected override void q(string j, string p)
        {
            if (Qe.d(j, "SendBufferSize"))
                o.SendBufferSize = vl().W(p);
            else if (Qe.d(j, "ServerName"))
                o.ServerName = vl().E(p);
            else if (Qe.d(j, "MaxIssueInstantTimeDiff"))
                o.MaxIssueInstantTimeDiff = vl().W(p);
            else if (Qe.d(j, "PortRangeFrom"))
                o.PortRangeFrom = vl().W(p);
            else if (Qe.d(j, "PortRangeTo"))
                o.PortRangeTo = vl().W(p);
            else if (Qe.d(j, "SessionTTL"))
                o.SessionTTL = vl().W(p);
            else if (Qe.d(j, "SessionTimeout"))
                o.SessionTimeout = vl().W(p);
            else if (Qe.d(j, "HandshakeTimeout"))
                o.HandshakeTimeout = vl().W(p);
            else if (Qe.d(j, "TempPath"))
                fqc = vl().E(p);
            else if (Qe.d(j, "DualStack"))
                g = vl().V(p);
            else if (Qe.d(j, "OrganizationName"))
                fqg = vl().E(p);
            else if (Qe.d(j, "OrganizationDisplayName"))
                fqh = vl().E(p);
            else if (Qe.d(j, "OrganizationURL"))
                v = vl().E(p);
            else if (Qe.d(j, "OrganizationLang"))
                fqi = vl().E(p);
            else if (Qe.d(j, "UseZeroIndexForDefaultServices"))
                o.UseZeroIndexForDefaultServices = vl().V(p);
            else if (Qe.d(j, "ContactPerson"))
                fqj = vl().E(p);
            else if (Qe.d(j, "AttributeConsumingService"))
                fqk = vl().E(p);
            else if (Qe.d(j, "WantAssertionsSigned"))
                o.WantAssertionsSigned = vl().V(p);
            else if (Qe.d(j, "SignatureAlgorithm"))
                o.SignatureAlgorithm = vl().E(p);
            else if (Qe.d(j, "IDPSSO"))
                fql = vl().E(p);
            else if (Qe.d(j, "IDPSLS"))
                fqm = vl().E(p);
            else if (Qe.d(j, "IDPARS"))
                fqn = vl().E(p);
            else if (Qe.d(j, "IDPAQS"))
                H = vl().E(p);
            else if (Qe.d(j, "SAMLAction"))
                fqo = vl().E(p);
            else if (Qe.d(j, "SAMLResourceProtected"))
                fqp = vl().V(p);
            else if (Qe.d(j, "SAMLResourceSpecial"))
                fqq = vl().V(p);
            else if (Qe.d(j, "SAMLBuffer"))
                fqr = Qe.WS(vl().E(p));
            else if (Qe.d(j, "SAMLString"))
                fqr = SBStrUtils.__Global.StrToUTF8(vl().E(p));
            else if (Qe.d(j, "SessionStickAroundTime"))
                ((SBXMLSAMLCommon.TElMemorySessionManager) fpr).DisposedStickAroundTime = vl().W(p);
            else if (Qe.d(j, "IgnoreSessionRefCountsWhenDisposing"))
                ((SBXMLSAMLCommon.TElMemorySessionManager) fpr).IgnoreRefCountsWhenDisposing = vl().V(p);
            else
                base.q(j, p);
        }
        
        /// <summary>
        /// The base state is reset first, then this class rebuilds o and clears its own stores.
        /// </summary>
        protected override void ve()
        {
            base.ve();
            ResetState();
        }
        
        /// <summary>
        /// Sets Y only when j is a dGi, and initializes SAML core before any SAML object is
        /// created. Every store, holder and helper must exist before ResetState runs. The published
        /// certificate and key fields start null, while the published lists start pointing at their
        /// owned lists. fqu gets c as its callback.
        /// </summary>
        public dGw(object j, object p) : base(j, p) 
        {
            if (j is dGi)
                Y = (dGi) j;
            SBXMLSAMLCore.__Global.Initialize();
          
            fpr = new SBXMLSAMLCommon.TElMemorySessionManager();
            D = new SBSAMLServiceProvider.TElSAMLMemoryOneTimeUseCache();
            l = new SBDiskFSAdapter.TElDiskFileSystemAdapter();
            U = new zB();
            V = new ddH();
            fps = V;
            fpt = new SBCustomCertStorage.TElMemoryCertStorage();
            fpu = new ddH();
            C = fpu;
            fpv = new SBCustomCertStorage.TElMemoryCertStorage();
            // o starts null so that ResetState skips passing an earlier server through Qe.G.
            o = null;
            K = new ddf();
            f = null;
            fpy = new ddf();
            fpz = null;
            fpw = new ddf();
            fpx = null;
            S = new ddH();
            fqt = null;
            fqa = new nH();
            fqb = null;
            fqd = new @as();
            fqe = new au();
            fqf = new ddJ();
            fqu = new dtB();
            fqu.nr(new dtw(c));
            ResetState();
            ddO.gz().gt();
        }
        
        /// <summary>
        /// Passes each owned object through Qe.G and stores the result back, starting with fqu and
        /// o, and finally calls base.vo.
        /// </summary>
        public override void vo()
        {
            object j = fqu;
            Qe.G(ref j);
            fqu = (dtB) j;
            j = o;
            Qe.G(ref j);
            o = (SBSAMLServiceProvider.TElSimpleSAMLSPServer) j;
            j = fpr;
            Qe.G(ref j);
            fpr = (SBXMLSAMLCommon.TElCustomSessionManager) j;
            j = D;
            Qe.G(ref j);
            D = (SBSAMLServiceProvider.TElSAMLCustomOneTimeUseCache) j;
            j = fpt;
            Qe.G(ref j);
            fpt = (SBCustomCertStorage.TElMemoryCertStorage) j;
            j = V;
            Qe.G(ref j);
            V = (ddH) j;
            j = fpv;
            Qe.G(ref j);
            fpv = (SBCustomCertStorage.TElMemoryCertStorage) j;
            j = fpu;
            Qe.G(ref j);
            fpu = (ddH) j;
            j = K;
            Qe.G(ref j);
            K = (ddf) j;
            j = fpw;
            Qe.G(ref j);
            fpw = (ddf) j;
            j = fpy;
            Qe.G(ref j);
            fpy = (ddf) j;
            j = l;
            Qe.G(ref j);
            l = (SBDiskFSAdapter.TElDiskFileSystemAdapter) j;
            j = U;
            Qe.G(ref j);
            U = (zB) j;
            j = fqd;
            Qe.G(ref j);
            fqd = (@as) j;
            j = fqe;
            Qe.G(ref j);
            fqe = (au) j;
            j = fqf;
            Qe.G(ref j);
            fqf = (ddJ) j;
            j = n;
            Qe.G(ref j);
            n = (SBSharedResource.TElSharedResource) j;
            j = fqt;
            Qe.G(ref j);
            fqt = (zK) j;
            j = S;
            Qe.G(ref j);
            S = (ddH) j;
            j = fqa;
            Qe.G(ref j);
            fqa = (nH) j;
            base.vo();
        }
        
        /// <summary>
        /// Adds an SP endpoint to gbp, setting its values in the order vl uses (kind, binding,
        /// location, priority, index) plus an empty string, and sets gbu.
        /// </summary>
        public void M(int j, int p, string r, int bb, int be)
        {
            dtp bg = new dtp();
            bg.jx(j);
            bg.A(p);
            bg.jj(r);
            bg.jv(bb);
            bg.Z(be);
            bg.jq("");
            gbp.Add(bg);
            gbu = true;
        }
        
        /// <summary>
        /// Case-insensitive lookup of the five organization and contact settings; an unknown name
        /// gives "". The matching setter vW ignores unknown names.
        /// </summary>
        public string Bc(string j)
        {
            if (SBStrUtils.__Global.StringEquals(j, "ContactPerson", true))
                return fqj;
            else if (SBStrUtils.__Global.StringEquals(j, "OrganizationName", true))
                return fqg;
            else if (SBStrUtils.__Global.StringEquals(j, "OrganizationDisplayName", true))
                return fqh;
            else if (SBStrUtils.__Global.StringEquals(j, "OrganizationURL", true))
                return v;
            else if (SBStrUtils.__Global.StringEquals(j, "OrganizationLang", true))
                return fqi;
            else
                return "";
        }
        
        public void vW(string j, string p)
        {
            if (SBStrUtils.__Global.StringEquals(j, "ContactPerson", true))
                fqj = p;
            else if (SBStrUtils.__Global.StringEquals(j, "OrganizationName", true))
                fqg = p;
            else if (SBStrUtils.__Global.StringEquals(j, "OrganizationDisplayName", true))
                fqh = p;
            else if (SBStrUtils.__Global.StringEquals(j, "OrganizationURL", true))
                v = p;
            else if (SBStrUtils.__Global.StringEquals(j, "OrganizationLang", true))
                fqi = p;
        }
        
        /// <summary>
        /// Reads one property of the session with id j. A session that is missing or not an SP
        /// session raises "Session not found". The session is released in finally whenever
        /// FindSession returned one. Unknown property names give "". "Authenticated" is matched
        /// case-sensitively, unlike the other names, and is true when the stage value is 3.
        /// </summary>
        public string vp(string j, string p)
        {
            SBXMLSAMLCommon.TElSAMLSession r = o.FindSession(j);
            SBSAMLServiceProvider.TElSAMLSPSession bb;
            string be = default(string);
            try 
            {
                if (r is SBSAMLServiceProvider.TElSAMLSPSession)
                {
                    bb = r as SBSAMLServiceProvider.TElSAMLSPSession;
                    if (SBStrUtils.__Global.StringEquals(p, "Stage", true))
                        be = vl().vo(SBSAMLServiceProvider.__Global.SPSessionStageEnumToStr(bb.Stage));
                    else if (SBStrUtils.__Global.StringEquals(p, "Authenticated"))
                        be = vl().vo(((int) bb.Stage == 3));
                    else if (SBStrUtils.__Global.StringEquals(p, "SAMLSession", true))
                        be = vl().vo(bb.SAMLSession);
                    else if (SBStrUtils.__Global.StringEquals(p, "NameID", true))
                    {
                        if (bb.NameID != null)
                        {
                            if (bb.NameID is SBXMLSAMLCore.TElSAMLNameIDElement)
                                be = vl().vo(((SBXMLSAMLCore.TElSAMLNameIDElement) bb.NameID).Value);
                            else
                                be = "";
                        }
                        else
                            be = "";
                    }
                    else if (SBStrUtils.__Global.StringEquals(p, "NameIDFormat", true))
                    {
                        if (bb.NameID != null)
                        {
                            if (bb.NameID is SBXMLSAMLCore.TElSAMLNameIDElement)
                                be = vl().vo(((SBXMLSAMLCore.TElSAMLNameIDElement) bb.NameID).Format);
                            else
                                be = "";
                        }
                        else
                            be = "";
                    }
                    else if (SBStrUtils.__Global.StringEquals(p, "FormattedNameID", true))
                    {
                        if (bb.NameID != null)
                        {
                            if (bb.NameID is SBXMLSAMLCore.TElSAMLNameIDElement)
                                be = vl().vo(drH.J(((SBXMLSAMLCore.TElSAMLNameIDElement) bb.NameID).Value, "", ((SBXMLSAMLCore.TElSAMLNameIDElement) bb.NameID).Format, ((SBXMLSAMLCore.TElSAMLNameIDElement) bb.NameID).NameQualifier, ((SBXMLSAMLCore.TElSAMLNameIDElement) bb.NameID).SPNameQualifier, ((SBXMLSAMLCore.TElSAMLNameIDElement) bb.NameID).SPProvidedID));
                            else
                                be = "";
                        }
                        else
                            be = "";
                    }
                    else if (SBStrUtils.__Global.StringEquals(p, "SessionIndex", true))
                    {
                        string bg = "";
                        // SessionIndex joins the indexes with etp and no trailing separator: two
                        // indexes give "i1", etp, "i2".
                        int by = bb.SessionIndexes.Count - 1;
                        int cf = 0;
                        if (cf <= by)
                        {
                            by += 1;
                            do
                            {
                                bg = bg + bb.SessionIndexes[cf];
                                if (cf != bb.SessionIndexes.Count - 1)
                                    bg = bg + etp;
                                cf += 1;
                            }
                            while (cf != by);
                        }
                        be = vl().vo(bg);
                    }
                    else if (SBStrUtils.__Global.StringEquals(p, "Redirected", true))
                        be = vl().vo(bb.Redirected);
                    else if (SBStrUtils.__Global.StringEquals(p, "AuthnRequestID", true))
                        be = vl().vo(bb.AuthnRequestID);
                    else if (SBStrUtils.__Global.StringEquals(p, "LogoutRequestID", true))
                        be = vl().vo(bb.LogoutRequestID);
                    else if (SBStrUtils.__Global.StringEquals(p, "URL", true))
                        be = vl().vo(bb.URL);
                    else if (SBStrUtils.__Global.StringEquals(p, "Session", true))
                        be = vl().vo(bb.Session);
                    else if (SBStrUtils.__Global.StringEquals(p, "RelayState", true))
                        be = vl().vo(bb.RelayState);
                    else if (SBStrUtils.__Global.StringEquals(p, "Expires", true))
                        be = vl().vo(Qe.M(bb.Expires));
                    else if (SBStrUtils.__Global.StringEquals(p, "UserData", true))
                        be = vl().vo(bb.UserData);
                    else
                        be = "";
                } 
                else
                    Qe.y(30408719, "Session not found (" + j + ")");
            } 
            finally
            {
                if (r != null)
                    o.ReleaseSession(r);
            }
            return be;
        }
        
        /// <summary>
        /// Writes one property of the session with id j. A recognised name also sends the saved
        /// session to Y with connection id −1, so an outside copy stays current. NameID is changed
        /// only when the session already has one. The session is released in finally.
        /// </summary>
        public void z(string j, string p, string r)
        {
            SBXMLSAMLCommon.TElSAMLSession bb = o.FindSession(j);
            try 
            {
                if (bb is SBSAMLServiceProvider.TElSAMLSPSession)
                {
                    bool be = true;
                    SBSAMLServiceProvider.TElSAMLSPSession bg = bb as SBSAMLServiceProvider.TElSAMLSPSession;
                    if (SBStrUtils.__Global.StringEquals(p, "SAMLSession", true))
                        bg.SAMLSession = vl().E(r);
                    else if (SBStrUtils.__Global.StringEquals(p, "NameID", true))
                    {
                        if (bg.NameID != null)
                            bg.NameID.TextValue = vl().E(r);
                    }
                    else if (SBStrUtils.__Global.StringEquals(p, "SessionIndex", true))
                        bg.SessionIndexes.Text = vl().E(r);
                    else if (SBStrUtils.__Global.StringEquals(p, "Redirected", true))
                        bg.Redirected = vl().V(r);
                    else if (SBStrUtils.__Global.StringEquals(p, "AuthnRequestID", true))
                        bg.AuthnRequestID = vl().E(r);
                    else if (SBStrUtils.__Global.StringEquals(p, "LogoutRequestID", true))
                        bg.LogoutRequestID = vl().E(r);
                    else if (SBStrUtils.__Global.StringEquals(p, "URL", true))
                        bg.URL = vl().E(r);
                    else if (SBStrUtils.__Global.StringEquals(p, "Session", true))
                        bg.Session = vl().E(r);
                    else if (SBStrUtils.__Global.StringEquals(p, "Expires", true))
                        bg.Expires = Qe.N(vl().E(r));
                    else if (SBStrUtils.__Global.StringEquals(p, "RelayState", true))
                        bg.RelayState = vl().E(r);
                    else if (SBStrUtils.__Global.StringEquals(p, "UserData", true))
                        bg.UserData = vl().E(r);
                    else
                        be = false;
                    if (be && Y != null)
                    {
                        string by = bg.Save();
                        Y.FireSessionStateSave(-1L, j, by);
                    }
                } 
                else
                    Qe.y(30408719, "Session not found (" + j + ")");
            } 
            finally
            {
                if (bb != null)
                    o.ReleaseSession(bb);
            }
        }
        
        /// <summary>
        /// Passes raw request bytes for connection j to o and returns the bytes o produces.
        /// </summary>
        public byte[] vU(long j, byte[] p) => o.ProcessGenericRequest(j, p);
        
        /// <summary>
        /// Loads metadata from UTF-8 text into o: SP metadata when p is true, IdP metadata
        /// otherwise. It then attaches fpr as the session manager again and refreshes the matching
        /// side with vl(p, !p). The stream is passed through Qe.G in finally.
        /// </summary>
        public void vF(string j, bool p)
        {
            byte[] r = SBStrUtils.__Global.StrToUTF8(j);
            System.IO.MemoryStream bb = new System.IO.MemoryStream();
            try 
            {
                bb.Write(r, 0, r != null ? ((System.Array) r).Length : 0);
                bb.Position = 0L;
                if (p)
                    o.LoadSPMetadata(bb);
                else
                    o.LoadIDPMetadata(bb);
                o.SessionManager = fpr;
                vl(p, !p);
            }
            finally
            {
                object be = bb;
                Qe.G(ref be);
                bb = (System.IO.MemoryStream) be;
            }
        }
        
        /// <summary>
        /// Returns the metadata as text. While the server is inactive, the current settings are
        /// pushed into o first with F and X. With j true o.SaveMetadata fills the stream; otherwise
        /// Qe.O() is called in its place. The buffer is sized to the stream length and decoded as
        /// UTF-8.
        /// </summary>
        public string BJ(bool j)
        {
            byte[] p = null;
            if (!N())
            {
                F();
                X();
            }
            System.IO.MemoryStream r = new System.IO.MemoryStream();
            try 
            {
                if (j)
                    o.SaveMetadata(r);
                else
                    Qe.O();
                r.Position = 0L;
                p = Qe.P(p, (int) r.Length);
                r.Read(p, 0, p != null ? ((System.Array) p).Length : 0);
                return SBStrUtils.__Global.UTF8ToStr(p);
            }
            finally
            {
                object be = r;
                Qe.G(ref be);
                r = (System.IO.MemoryStream) be;
            }
        }
        
        /// <summary>
        /// vo ignores p and reads U with an empty resource name; fK and vX store and read by
        /// connection id and resource name.
        /// </summary>
        public byte[] vo(long j, string p) => U.Yf(j, "");
        public void fK(long j, string p, byte[] r) => U.d(j, p, r);
        public byte[] vX(long j, string p) => U.Yf(j, p);

        /// <summary>
        /// Starts the server. BasePath is required unless e is set, and an active server raises an
        /// error. Cached metadata is reset under fpr's lock, then fqe, IPv6 and dual-stack
        /// settings, certificate stores, certificates and endpoints are applied. Callbacks see l
        /// and then o through J before start. With e set, o is configured but not activated.
        /// </summary>
        public void WS()
        {
            string cf = l.BasePath;
            int ch;
            if (cf != null)
                ch = cf.Length;
            else
                ch = 0;
            if ((ch == 0) ? !e : false)
                Qe.y(30408707, "Base directory not set");
            if (o.Active)
                Qe.y(1048579, "The server is already in active state");

            fpr.Lock();
            try
            {
                fpr.ResetCachedMetadata();
            }
            finally
            {
                fpr.Unlock();
            }

            fqe.J(o);
            o.UseIPv6 = fqd.dr();
            o.SocketSettings.DualStack = g;
            // The stores are filled only from non-empty lists; otherwise o keeps the storage it
            // already had.
            if (V != null ? V.P() > 0 : false)
            {
                dfY.q(V, fpt, true);
                o.CertStorage = fpt;
            }
            if (fpu != null ? fpu.P() > 0 : false)
            {
                dfY.q(fpu, fpv, true);
                o.SigningCertStorage = fpv;
            }

            F();
            X();

            J(0, "SAMLSPServer.BeforeDiskAdapterUse.DiskAdapter", (object) l);
            bool fq;
            // With no protected resources configured and BasePath set, every entry of FileType 1
            // under the base directory becomes protected.
            if (o.ProtectedResources.Count == 0)
            {
                string fg = l.BasePath;
                int fo;
                if (fg != null)
                    fo = fg.Length;
                else
                    fo = 0;
                fq = fo > 0;
            }
            else
                fq = false;
            if (fq)
            {
                SBCustomFSAdapter.TElVFSEntryInformationList j;
                // Lists "/" recursively with "*.*". A non-zero status raises an error with that
                // code. Backslashes become '/' and a leading '/' is ensured, so "docs\a.html"
                // becomes "/docs/a.html".
                int p = l.EnumDirectoryEntries("/", "*.*", true, out j);
                if (p != 0)
                    Qe.y(p, "Failed to list the base directory");
                int r = j.Count - 1;
                int bb = 0;
                if (bb <= r)
                {
                    r += 1;
                    do
                    {
                        SBCustomFSAdapter.TElVFSEntryInformation be = j[bb];
                        if ((int) be.FileType == 1)
                        {
                            string bg = SBStrUtils.__Global.StringReplace(be.FullName, "\\", "/");
                            if (!SBStrUtils.__Global.StringStartsWith(bg, "/"))
                                bg = "/" + bg;
                            o.ProtectedResources.Add(bg);
                        }
                        bb += 1;
                    }
                    while (bb != r);
                }
            }

            // fqs 0 turns client authentication off, 1 requests a certificate, and any other value
            // requires one.
            if (fqs == 0)
                o.ClientAuthentication = false;
            else
            {
                o.ClientAuthentication = true;
                if (fqs == 1)
                    o.AuthenticationLevel = SBSSLServer.TSBAuthenticationLevel.alRequestCert;
                else
                    o.AuthenticationLevel = SBSSLServer.TSBAuthenticationLevel.alRequireCert;
            }
            J(0, "SAMLSPServer.BeforeStartServer.SAMLSPServer", (object) o);
            if (!e)
            {
                try
                {
                    // A start failure is passed to zs.u with a message.
                    o.Active = true;
                }
                catch (System.Exception by)
                {
                    zs.u(by, "Failed to start the server");
                }
            }
        }
        
        /// <summary>
        /// Stops o if it is active and passes any failure to zs.u. The certificate stores filled at
        /// start are cleared in finally, even when stopping throws.
        /// </summary>
        public void WM()
        {
            try
            {
                if (o.Active)
                {
                    try
                    {
                        o.Active = false;
                    }
                    catch (System.Exception j)
                    {
                        zs.u(j, "Failed to stop the server");
                    }
                }
            }
            finally
            {
                fpt.Clear();
                fpv.Clear();
            }
        }
        
        /// <summary>
        /// Starts login for connection j. W(5, r) picks the IdP SSO entry, and a negative index
        /// raises an error. o.InitiateAuth fills the response bytes, may change the address, and
        /// sets a flag; the result is converted with s and reported through J along with the new
        /// address, bg, the response text and the flag.
        /// </summary>
        public int x(long j, string p, int r, string bb, string be, string bg)
        {
            byte[] by = null;
            int cf = ((dti) this).W(5, r);
            if (cf < 0)
                Qe.y(30408716, "Could not find appropriate IdP SSO service in the list");
            string ch = p;
            bool cs = false;
            SBXMLSAMLCommon.TSBSAMLRequestProcessingResult dto = o.InitiateAuth(j, ref ch, cf, bb, be, ref by, ref cs);
            int fb = s(dto);
            J(j, ch, bg, fb, SBStrUtils.__Global.UTF8ToStr(by), cs);
            return fb;
        }
        
        /// <summary>
        /// Starts logout for connection j in the same way with W(2, r). The NameID value is taken
        /// from bb with drH.F(bb, "Value") and passed to o.InitiateLogout.
        /// </summary>
        public int X(long j, string p, int r, string bb, string be, string bg, string by)
        {
            byte[] cf = null;
            int ch = ((dti) this).W(2, r);
            if (ch < 0)
                Qe.y(30408716, "Could not find appropriate IdP SLO service in the list");
            string cs = drH.F(bb, "Value");
            string dto = p;
            bool fb = false;
            SBXMLSAMLCommon.TSBSAMLRequestProcessingResult fg = o.InitiateLogout(j, ref dto, ch, bg, cs, be, ref cf, ref fb);
            int fo = s(fg);
            J(j, dto, by, fo, SBStrUtils.__Global.UTF8ToStr(cf), fb);
            return fo;
        }
        
        public int u(long j, string p, int r, string bb, string be) => 6;
        public int q(long j, string p, int r, string bb, string be, string bg, string by, string cf, string ch) => 6;
        public int t(long j, string p, string r, string bb) => 6;
        public int i(long j, string p, string r, string bb) => 6;
        
        /// <summary>
        /// Processes an assertion given as text r for connection j, encoded as UTF-8. The result,
        /// response text and flag are reported through J with bb.
        /// </summary>
        public int z(long j, string p, string r, string bb)
        {
            byte[] be = null;
            string bg = p;
            bool by = false;
            SBXMLSAMLCommon.TSBSAMLRequestProcessingResult cf = o.ProcessAssertion(j, ref bg, SBStrUtils.__Global.StrToUTF8(r), ref be, ref by);
            int ch = s(cf);
            J(j, bg, bb, ch, SBStrUtils.__Global.UTF8ToStr(be), by);
            return ch;
        }
        
        /// <summary>
        /// Processes a logout request the same way and reports through J.
        /// </summary>
        public int Jq(long j, string p, string r, string bb)
        {
            byte[] be = null;
            string bg = p;
            bool by = false;
            SBXMLSAMLCommon.TSBSAMLRequestProcessingResult cf = o.ProcessLogoutRequest(j, ref bg, SBStrUtils.__Global.StrToUTF8(r), ref be, ref by);
            int ch = s(cf);
            J(j, bg, bb, ch, SBStrUtils.__Global.UTF8ToStr(be), by);
            return ch;
        }
        
        /// <summary>
        /// Captures one connection; the server must be active. fqt is replaced only after
        /// GetConnectionInfo returns, with a new zK from the address and port. S is then refilled
        /// with each client certificate saved by SaveToBuffer("", 1). The temporary store and info
        /// object are passed through Qe.G in finally.
        /// </summary>
        public void Bs(long j)
        {
            M();
            SBSSLServer.TElSimpleSSLServerConnectionInfo p = new SBSSLServer.TElSimpleSSLServerConnectionInfo();
            SBCustomCertStorage.TElMemoryCertStorage r = new SBCustomCertStorage.TElMemoryCertStorage();
            object bb;
            try 
            {
                o.GetConnectionInfo((int) j, p, r);
                if (fqt != null)
                {
                    bb = fqt;
                    Qe.G(ref bb);
                    fqt = (zK) bb;
                }
                fqt = new zK(j, p.Address, p.Port);
                fqt.JN(p.ConnectionInfo);
                S.Clear();
                int be = r.Count - 1;
                int bg = 0;
                if (bg <= be)
                {
                    be += 1;
                    do
                    {
                        SBX509.TElX509Certificate by = r[bg];
                        byte[] cf = by.SaveToBuffer("", 1);
                        byte[] cs = cf;
                        int dto = 0;
                        byte[] fb = cf;
                        int fg;
                        if (cf != null)
                            fg = ((System.Array) fb).Length;
                        else
                            fg = 0;
                        ddf ch = new ddf(cs, dto, fg);
                        S.df(ch);
                        bg += 1;
                    }
                    while (bg != be);
                }
            }
            finally
            {
                bb = r;
                Qe.G(ref bb);
                r = (SBCustomCertStorage.TElMemoryCertStorage) bb;
                bb = p;
                Qe.G(ref bb);
                p = (SBSSLServer.TElSimpleSSLServerConnectionInfo) bb;
            }
        }
        
        /// <summary>
        /// Lists client entries, each followed by CRLF (not etp), so any result ends with a line
        /// break.
        /// </summary>
        public string Wi()
        {
            string j = "";
            SBStringList.TElStringList p = new SBStringList.TElStringList();
            try
            {
                o.ListClients(p);
                int r = p.Count - 1;
                int bb = 0;
                if (bb <= r)
                {
                    r += 1;
                    do
                    {
                        j = j + p[bb] + "\r\n";
                        bb += 1;
                    }
                    while (bb != r);
                }
            }
            finally
            {
                object be = p;
                Qe.G(ref be);
                p = (SBStringList.TElStringList) be;
            }
            return j;
        }
        
        /// <summary>
        /// Closes client j through CloseClient with flag p; the server must be active. On an
        /// exception the result becomes false and the exception is passed to zs.u.
        /// </summary>
        public bool vt(long j, bool p)
        {
            M();
            bool r;
            try 
            {
                r = o.CloseClient((int) j, p);
            }
            catch (System.Exception bb)
            {
                r = false;
                zs.u(bb, "Disconnect failed");
            }
            return r;
        }
    
        /// <summary>
        /// Reads a request header for connection j. Custom headers are searched first for a line
        /// starting "Name: ". Without a match, an empty name returns the raw headers, known names
        /// (after Qe.WD) map to typed request fields, and anything else goes to GetHeaderByName.
        /// Dates are returned as UTC time text. A missing thread or request gives "".
        /// </summary>
        public string vD(long j, string p)
        {
            if ((!(o.Active)) ? !e : false)
                Qe.y(1048579, "The server is not active");
            string r = "";
            try
            {
                SBTCPServer.TElTCPServerClientThread bb = o.GetClientThreadByID((int) j);
                if ((bb is SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread ? ((SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread) bb).ServiceProvider.CurrentRequest != null : false))
                {
                    SBHTTPSServer.TElHTTPServerRequestParams be = ((SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread) bb).ServiceProvider.CurrentRequest;
                    SBStringList.TElStringList bg = be.CustomHeaders;
                    bool by = false;
                    int cf = bg.Count - 1;
                    int ch = 0;
                    if (ch <= cf)
                    {
                        cf += 1;
                        do
                        {
                            // A line counts as a match when Qe.u(line, name + ": ") equals Qe.d().
                            // The value is the text after that prefix, and the search stops at the
                            // first match.
                            if (Qe.u(bg[ch], p + ": ") == Qe.d())
                            {
                                string fg = bg[ch];
                                string fo = p + ": ";
                                int fq;
                                if (fo != null)
                                    fq = fo.Length;
                                else
                                    fq = 0;
                                r = Qe.JC(fg, fq + Qe.d());
                                by = true;
                                break;
                            }
                            ch += 1;
                        } 
                        while (ch != cf);
                    }
                    if (!by)
                    {
                        string cs = Qe.WD(p);
                        if (SBStrUtils.__Global.StringIsEmpty(p))
                            r = be.RawHeaders;
                        else if (SBStrUtils.__Global.StringEquals(cs, "content-length"))
                            r = Qe.WW(be.ContentLength);
                        else if (SBStrUtils.__Global.StringEquals(cs, "content-range-start"))
                            r = Qe.WW(be.ContentRangeStart);
                        else if (SBStrUtils.__Global.StringEquals(cs, "content-range-end"))
                            r = Qe.WW(be.ContentRangeEnd);
                        else if (SBStrUtils.__Global.StringEquals(cs, "content-range-fullsize"))
                            r = Qe.WW(be.ContentRangeFullSize);
                        else if (SBStrUtils.__Global.StringEquals(cs, "content-type"))
                            r = be.ContentType;
                        else if (SBStrUtils.__Global.StringEquals(cs, "custom"))
                            r = be.CustomHeaders.Text;
                        else if ((SBStrUtils.__Global.StringEquals(cs, "cookies")) ? true : SBStrUtils.__Global.StringEquals(cs, "cookie"))
                            r = be.Cookies.Text;
                        else if (SBStrUtils.__Global.StringEquals(cs, "date"))
                            r = SBDateUtils.__Global.DateTimeToUTCTime(be.Date, true);
                        else if (SBStrUtils.__Global.StringEquals(cs, "accept"))
                            r = be.Accept;
                        else if (SBStrUtils.__Global.StringEquals(cs, "accept-charset"))
                            r = be.AcceptCharset;
                        else if (SBStrUtils.__Global.StringEquals(cs, "accept-language"))
                            r = be.AcceptLanguage;
                        else if (SBStrUtils.__Global.StringEquals(cs, "authorization"))
                            r = be.Authorization;
                        else if (SBStrUtils.__Global.StringEquals(cs, "connection"))
                            r = be.Connection;
                        else if (SBStrUtils.__Global.StringEquals(cs, "if-match"))
                            r = be.IfMatch;
                        else if (SBStrUtils.__Global.StringEquals(cs, "if-modified-since"))
                            r = SBDateUtils.__Global.DateTimeToUTCTime(be.IfModifiedSince, true);
                        else if (SBStrUtils.__Global.StringEquals(cs, "if-none-match"))
                            r = be.IfNoneMatch;
                        else if (SBStrUtils.__Global.StringEquals(cs, "if-unmodified-since"))
                            r = SBDateUtils.__Global.DateTimeToUTCTime(be.IfUnmodifiedSince, true);
                        else if (SBStrUtils.__Global.StringEquals(cs, "from"))
                            r = be.From;
                        else if (SBStrUtils.__Global.StringEquals(cs, "referer"))
                            r = be.Referer;
                        else if (SBStrUtils.__Global.StringEquals(cs, "user-agent"))
                            r = be.UserAgent;
                        else if (SBStrUtils.__Global.StringEquals(cs, "host"))
                            r = be.Host;
                        else
                            r = SBHTTPSCommon.TElHTTPUtils.GetHeaderByName(be.CustomHeaders, p);
                    }
                } 
            }
            catch (System.Exception dto)
            {
                zs.u(dto, "Failed to read the response data");
            }
            return r;
        }
        
        /// <summary>
        /// Reads a custom response header by its "Name: " prefix. It returns "" when there is no
        /// match, no SP thread or no current response; exceptions go to zs.u.
        /// </summary>
        public string vS(long j, string p)
        {
            if ((!(o.Active)) ? !e : false)
                Qe.y(1048579, "The server is not active");
            string r = "";
            try
            {
                SBTCPServer.TElTCPServerClientThread bb = o.GetClientThreadByID((int) j);
                if ((bb is SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread ? ((SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread) bb).ServiceProvider.CurrentResponse != null : false))
                {
                    SBStringList.TElStringList be = ((SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread) bb).ServiceProvider.CurrentResponse.CustomHeaders;
                    int bg = be.Count - 1;
                    int by = 0;
                    if (by <= bg)
                    {
                        bg += 1;
                        do
                        {
                            if (Qe.u(be[by], p + ": ") == Qe.d())
                            {
                                string cs = be[by];
                                string dto = p + ": ";
                                int fb;
                                if (dto != null)
                                    fb = dto.Length;
                                else
                                    fb = 0;
                                r = Qe.JC(cs, fb + Qe.d());
                                break;
                            }
                            by += 1;
                        } 
                        while (by != bg);
                    }
                } 
            }
            catch (System.Exception cf)
            {
                zs.u(cf, "Failed to read the response data");
            }
            return r;
        }
        
        /// <summary>
        /// Sets a response header. The first line with the same "Name: " prefix is replaced;
        /// otherwise a new line is appended. Exceptions go to zs.u.
        /// </summary>
        public void ff(long j, string p, string r)
        {
            if ((!(o.Active)) ? !e : false)
                Qe.y(1048579, "The server is not active");
            try
            {
                SBTCPServer.TElTCPServerClientThread bb = o.GetClientThreadByID((int) j);
                if ((bb is SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread ? ((SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread) bb).ServiceProvider.CurrentResponse != null : false))
                {
                    SBStringList.TElStringList be = ((SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread) bb).ServiceProvider.CurrentResponse.CustomHeaders;
                    bool bg = false;
                    int by = be.Count - 1;
                    int cf = 0;
                    if (cf <= by)
                    {
                        by += 1;
                        do
                        {
                            if (Qe.u(be[cf], p + ": ") == Qe.d())
                            {
                                be[cf] = p + ": " + r;
                                bg = true;
                                break;
                            }
                            cf += 1;
                        } 
                        while (cf != by);
                    }
                    if (!bg)
                        be.Add(p + ": " + r);
                } 
            }
            catch (System.Exception ch)
            {
                zs.u(ch, "Failed to write the response data");
            }
        }
        
        /// <summary>
        /// Returns the published signing list C, which X checks before attaching fpv.
        /// </summary>
        public ddH Wq() => vN();
        
        /// <summary>
        /// Every conversion of setting values in this class goes through the single static NJ
        /// instance.
        /// </summary>
        public override QH.Xe vl() => dGw.NJ.Y;

        /// <summary>
        /// Factory for this class: vf reports the type and w builds a dGw from the two arguments;
        /// vr and vq defer to the base.
        /// </summary>
        public class NJ : dti.Ns
        {
            internal static readonly dGw.NJ Y = new dGw.NJ();
            
            public NJ()
            {
            }
            
            public override System.Type vf() => typeof(dGw);
            
            public override object w(object j, object p) => new dGw(j, p);
            
            public override void vr() => base.vr();
            
            public override void vq() => base.vq();
        }
    }
}
