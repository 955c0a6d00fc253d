/*
 * Runs a signing request through the SBDCServer components: gT decodes the text in fcc, opens it
 * with BeginProcess on fbf, lets i() open the storage named by fbq, pushes storage and criteria
 * into the X.509 and CMS handlers fbh and fbi, and stores the EndProcess reply in fcd. Handler
 * events return to d, U, c, R, W and o, which share bp, by and bX and reach the host through the
 * Fire* methods of events. With no matching signing certificate, gT retries with criteria from
 * r(), then Q() or a remote-signing pass. ResetState, run by the constructor and Fu, rebuilds the
 * components and must precede gT.
 */
namespace sbx240j {
    using System;

    /// <summary>
    /// Instances come from the Sh factory or the constructor, and both the constructor and Fu end
    /// in ResetState. FT tears the components down. gT handles one request at a time. The event
    /// handlers below read per-request fields that gT sets before it calls into the server, so they
    /// share state with gT.
    /// </summary>
    public class xpJ : rL {
        /// <summary>
        /// Set by mx only when the owner is an xpA. While it is null, every Fire* wrapper here does
        /// nothing, and G returns fby or an empty password without calling I. n sends no timestamp
        /// request, and t returns Lf.d() without calling y.
        /// </summary>
        private xpA events;

        /// <summary>
        /// Recreated by each ResetState with RequireSignature on. gT sets RequireSignature again
        /// for every request from bit 1 of fcv. ResetState attaches both request-signature handlers
        /// and both operation handlers to it.
        /// </summary>
        protected SBDCServer.TElDCStandardServer fbf;
        /// <summary>
        /// Request-signature handler whose OnCertificateValidate runs j. j accepts a signer
        /// certificate only when the validator returns cvOk.
        /// </summary>
        protected SBDCServer.TElDCServerPKCS1RequestSignatureHandler fbg;
        /// <summary>
        /// PSK request-signature handler behind the accessors h/b (KeyID) and C/S (KeySecret).
        /// ResetState replaces this object, so values set through those accessors before a reset
        /// are lost.
        /// </summary>
        protected SBDCServer.TElDCServerPSKRequestSignatureHandler l;
        /// <summary>
        /// X.509 and CMS operation handlers. Both share d, U, c and R for their before-sign,
        /// completion, remote-sign and certificates-found events. Both receive the same storage
        /// from yx and the same search criteria from n.
        /// </summary>
        protected SBDCPKI.TElDCX509SignOperationHandler fbh;
        /// <summary>
        /// Only the CMS handler also reports OnCMSPrepared (to W) and OnTSPClientNeeded (to o). d
        /// sets its fcv-driven properties each time a CMS request reaches it.
        /// </summary>
        protected SBDCCMS.TElDCCMSSignOperationHandler fbi;
        /// <summary>
        /// Consulted through cP() to choose behaviour. 2 turns on remote signing mode in gT, and 4
        /// selects JSON output for EndProcess. With 3 or 4, t wraps and unwraps the data through
        /// xxx. 1 makes t return Lf.d(). For 0 or 1, gT passes a missing certificate to Lf.G before
        /// Q is tried.
        /// </summary>
        protected xDL s;
        /// <summary>
        /// Request returned by BeginProcess in gT and passed to every EndProcess call for the same
        /// input; gT's outer finally puts it through Lf.W. The parameter handler M reads parameter
        /// names from its Parameters list.
        /// </summary>
        protected SBDCServer.TElDCServerRequest fbj;
        /// <summary>
        /// Certificate storage opened by i() for the current request. It is paired with fbo when V
        /// opened it, and M releases the two together after each request.
        /// </summary>
        protected SBCustomCertStorage.TElCustomCertStorage fbk;
        /// <summary>
        /// Alternative storage. When it is non-null, i() opens nothing, and yx and R use it in
        /// place of fbk. Only X releases it.
        /// </summary>
        protected SBCustomCertStorage.TElCustomCertStorage fbl;
        /// <summary>
        /// RequireDefinedSignCert setting, copied by n into both operation handlers and readable
        /// and writable by name through mJ and E.
        /// </summary>
        protected bool fbm;
        /// <summary>
        /// Format code returned by DetectCertFileFormat for the last file storage that d loaded
        /// successfully.
        /// </summary>
        protected int fbn;
        /// <summary>
        /// PKCS#11 crypto provider created by V for a token storage. M and V's failure paths
        /// release it together with fbk.
        /// </summary>
        protected SBCryptoProvPKCS11.TElPKCS11CryptoProvider fbo;
        /// <summary>
        /// Scheme of the storage i() last opened: "memory" for the fbv certificate, otherwise the
        /// scheme parsed from fbq as written there.
        /// </summary>
        protected string fbp;
        /// <summary>
        /// Storage location read and written through p and X. i() splits it at "://". With no
        /// separator, the whole string is a file path, and an empty string opens nothing.
        /// </summary>
        protected string fbq;
        /// <summary>
        /// fbr, fbs, fbt, fbu and H are filled by the parameter handler M from the request
        /// parameters DataURL, GoURL, SessionID, Token and PKCS11Libraries. mJ reads them back
        /// under the names DataURL, GoURL, SessionID, TokenName and TokensLibraries.
        /// </summary>
        protected string fbr;
        protected string fbs;
        protected string fbt;
        protected string fbu;
        protected string H;
        protected xDv fbv;
        protected xDG fbw;
        protected xDG fbx;
        /// <summary>
        /// Fixed password. When it is non-empty, G returns it for every prompt (PEM, PFX or PKCS#11
        /// login) without calling I.
        /// </summary>
        protected string fby;
        /// <summary>
        /// Storage permissions, all true after ResetState and overwritten by request parameters in
        /// M. In i(), fbz gates the "system" scheme, B gates "pkcs11" and fcb gates "file". fca
        /// holds AllowWindowsStorage.
        /// </summary>
        protected bool fbz;
        protected bool fca;
        protected bool B;
        protected bool fcb;
        /// <summary>
        /// fcc is the request text set through f(string), and fcd is the reply read through q().
        /// fce and fcf are the input and output encodings: the value 2 means base64 in gT for fce
        /// and in R(Stream) for fcf.
        /// </summary>
        protected string fcc;
        protected string fcd;
        protected int fce;
        protected int fcf;
        /// <summary>
        /// Signing time text. When it is non-empty, d converts it with Lf.C into the CMS handler's
        /// SigningTime. ResetState does not clear it, so it carries over between resets.
        /// </summary>
        protected string fcg;
        /// <summary>
        /// T, fch, fci and fcj hold the per-request search criteria: common name, key ID, key usage
        /// and fingerprint. gT clears them, copies in the presets fck, w, fcl and fcm when those
        /// are non-empty, and then the storage URL query parsed in Y or V can overwrite them.
        /// </summary>
        protected string T;
        protected string fch;
        /// <summary>
        /// Key ID reported by the PSK handler, set in b and in mP. When it is non-empty, d and U
        /// report it in place of fch. gT clears it at the start of each request.
        /// </summary>
        protected string v;
        protected string fci;
        protected string fcj;
        /// <summary>
        /// Preset criteria. At the start of each request, fck, w, fcl, fcm and fco are copied into
        /// T, fch, fci, fcj and fcn. HasCertificateCriteria tests whether any of them is set.
        /// </summary>
        protected string fck;
        protected string w;
        protected string fcl;
        protected string fcm;
        /// <summary>
        /// Store type for the current request. It is set from fco or from r() in gT, and
        /// overwritten by d, Y, V or q when they open a storage successfully.
        /// BuildCertificateCriteria reports it as StoreType.
        /// </summary>
        protected string fcn;
        protected string fco;
        protected string fcp;
        /// <summary>
        /// SchemeParams text. d passes it through xxx.yz and compares the result with "PSS" and
        /// "PKCS1" to choose the signature scheme. R passes it to xxx.d for a certificate when PSS
        /// parameters are not fixed.
        /// </summary>
        protected string fcq;
        /// <summary>
        /// Signature policy settings: fcr is PolicyID, z is PolicyHashAlgorithm, bl is PolicyHash
        /// and bb is PolicyURI. W applies them to the first CMS signature, and nothing is applied
        /// unless fcr is non-empty.
        /// </summary>
        protected string fcr;
        protected string z;
        protected string bl;
        protected string bb;
        /// <summary>
        /// Per-request signing parameters: bp is the hash algorithm name, by the
        /// "InputIsHash=...;Scheme=..." string, and bX the extra PSS settings. by and bX are
        /// concatenated every time they are reported to the host or sent to y.
        /// </summary>
        protected string bp;
        protected string by;
        protected string bX;
        /// <summary>
        /// fcs records that PSS was chosen, fct that the request fixed its PSS parameters, and fcu
        /// that remote signing mode is on. gT clears all three for each request, and R
        /// (certificates found) reads them.
        /// </summary>
        protected bool fcs;
        protected bool fct;
        protected bool fcu;
        /// <summary>
        /// bA is the CMS fingerprint algorithm used by W. bH is the timestamp hash algorithm used
        /// by d and t. bf is the requested timestamp policy OID that o sets on the client.
        /// </summary>
        protected string bA;
        protected string bH;
        protected string bf;
        /// <summary>
        /// TspAttemptCount, 1 after ResetState. o hands it to the timestamp client's U before a
        /// request, and K hands it again after an error.
        /// </summary>
        protected int L;
        /// <summary>
        /// Option bits read in gT, d and o. 1 lifts the request-signature requirement. 2 refuses
        /// X.509 operations and 4 refuses CMS operations. 8 forces bC as the timestamp URL. 16 and
        /// 32 make the CMS handler ignore the request's signing time and PKCS#7 settings. 64 turns
        /// on AlwaysTimestampSigs.
        /// </summary>
        protected int fcv;
        /// <summary>
        /// Default timestamp server URL, read and written through gi and cm. o uses it when the
        /// request gives no URL or bit 8 of fcv is set. n reports it with every timestamp request,
        /// and the o(sender) overload hands it to the client.
        /// </summary>
        protected string bC;
        /// <summary>
        /// Object that t returns as the TSP client. ResetState recreates it with its
        /// timestamp-needed event wired to n and its error event wired to K.
        /// </summary>
        protected Mq fcw;
        protected WA fcx;
        protected rD fcy;
        protected Wr fcz;
        /// <summary>
        /// Built in ResetState from fcy, fcx and fcz, so those three must exist before ResetState
        /// runs; the constructor creates them first.
        /// </summary>
        protected xDW fda;
        /// <summary>
        /// fdb backs fdc, which is set through cA. When a accepts a TLS server certificate, fdc's
        /// contents are copied into fde, which becomes the client's ClientCertStorage. fdd is
        /// passed to xxk.u together with that server certificate.
        /// </summary>
        protected xDG fdb;
        protected xDG fdc;
        protected xDG fdd;
        protected SBCustomCertStorage.TElMemoryCertStorage fde;
        /// <summary>
        /// Holds the state that mJ reports as TLSClientAuthRequested, TLSValidationLog,
        /// TLSChainValidationResult and TLSChainValidationDetails. a writes its H, and o calls its
        /// Uc before configuring an HTTPS client.
        /// </summary>
        protected zb fdf;

        /// <summary>
        /// Rebuilds the server pipeline and returns the settings to their defaults. Each existing
        /// component is put through Lf.W by reference, and the result is written back before a new
        /// instance replaces it; the constructor's null fields skip that step. The new server gets
        /// the PKCS#1 handler, then the PSK handler, then the X.509 and CMS operation handlers,
        /// with every event bound to this object's methods.
        /// </summary>
        private void ResetState(
        ) {
            object disposed;
            if ( this.fbf != null ) {
                disposed = this.fbf;
                Lf.W(ref disposed);
                this.fbf = (SBDCServer.TElDCStandardServer)disposed;
            }
            this.fbf = new SBDCServer.TElDCStandardServer();
            // Default only: gT assigns RequireSignature again before each BeginProcess.
            this.fbf.SecurityParameters.RequireSignature = true;
            this.fbf.OnParametersReceived += new SBDCServer.TSBDCServerParametersReceivedEvent(this.M);
            if ( this.fbg != null ) {
                disposed = this.fbg;
                Lf.W(ref disposed);
                this.fbg = (SBDCServer.TElDCServerPKCS1RequestSignatureHandler)disposed;
            }
            this.fbg = new SBDCServer.TElDCServerPKCS1RequestSignatureHandler();
            this.fbg.OnCertificateValidate += new SBDCServer.TSBDCServerCertificateValidateEvent(this.j);
            // The PKCS#1 handler is added to the server before the PSK handler, and the operation
            // handlers are added after both.
            this.fbf.AddRequestSignatureHandler(this.fbg);
            if ( this.l != null ) {
                disposed = this.l;
                Lf.W(ref disposed);
                this.l = (SBDCServer.TElDCServerPSKRequestSignatureHandler)disposed;
            }
            this.l = new SBDCServer.TElDCServerPSKRequestSignatureHandler();
            this.l.OnKeySecretNeeded += new SBDCServer.TSBDCServerPSKRequestSignatureHandlerKeySecretNeededEvent(this.q);
            this.l.OnKeySecretFound += new SBDCServer.TSBDCServerPSKRequestSignatureHandlerKeySecretFoundEvent(this.b);
            this.fbf.AddRequestSignatureHandler(this.l);
            if ( this.fbh != null ) {
                disposed = this.fbh;
                Lf.W(ref disposed);
                this.fbh = (SBDCPKI.TElDCX509SignOperationHandler)disposed;
            }
            this.fbh = new SBDCPKI.TElDCX509SignOperationHandler();
            this.fbh.OnBeforeSignRequest += new SBDCServer.TSBDCBeforeSignRequestEvent(this.d);
            this.fbh.OnSignRequestComplete += new SBDCServer.TSBDCSignRequestCompleteEvent(this.U);
            this.fbh.OnRemoteSign += new SBDCServer.TSBDCRemoteSignEvent(this.c);
            this.fbh.OnCertificatesFound += new SBDCServer.TSBDCCertificatesFoundEvent(this.R);
            this.fbf.AddOperationHandler(this.fbh);
            if ( this.fbi != null ) {
                disposed = this.fbi;
                Lf.W(ref disposed);
                this.fbi = (SBDCCMS.TElDCCMSSignOperationHandler)disposed;
            }
            this.fbi = new SBDCCMS.TElDCCMSSignOperationHandler();
            this.fbi.OnBeforeSignRequest += new SBDCServer.TSBDCBeforeSignRequestEvent(this.d);
            this.fbi.OnSignRequestComplete += new SBDCServer.TSBDCSignRequestCompleteEvent(this.U);
            this.fbi.OnRemoteSign += new SBDCServer.TSBDCRemoteSignEvent(this.c);
            this.fbi.OnCertificatesFound += new SBDCServer.TSBDCCertificatesFoundEvent(this.R);
            this.fbi.OnCMSPrepared += new SBDCCMS.TSBDCCMSPreparedEvent(this.W);
            this.fbi.OnTSPClientNeeded += new SBDCCMS.TSBDCCMSTSPClientNeededEvent(this.o);
            this.fbf.AddOperationHandler(this.fbi);
            if ( this.fcw != null ) {
                disposed = this.fcw;
                Lf.W(ref disposed);
                this.fcw = (Mq)disposed;
            }
            this.fcw = new Mq();
            this.fcw.K(new Mn(this.o));
            this.fcw.OnTimestampNeeded += new SBTSPClient.TSBTimestampNeededEvent(this.n);
            this.fcw.OnTSPError += new SBTSPClient.TSBTSPErrorEvent(this.K);
            this.fcx.cw();
            this.fcy.j();
            this.fcz.UC();
            if ( this.fda != null ) {
                disposed = this.fda;
                Lf.W(ref disposed);
                this.fda = (xDW)disposed;
            }
            this.fda = new xDW(this.fcy, this.fcx, this.fcz, null);
            // Collections and TLS state are cleared, not reallocated, so objects handed out by gn
            // stay the same. fbx and fdc keep what they pointed to, which is null after Z(null) or
            // cA(null).
            this.fbw.Clear();
            this.s.S();
            this.fdb.Clear();
            this.fdd.Clear();
            this.fde.Clear();
            this.fdf.Uc();
            // U(null) puts the current fbv through Lf.W and installs nothing new in its place.
            this.U(null);
            this.fbj = null;
            // M releases fbk and fbo, then X releases fbl, so no storage from an earlier request
            // survives a reset.
            this.M(
            );
            this.X(
            );
            this.fcc = SBStrUtils.__Global.EmptyString;
            this.fcd = SBStrUtils.__Global.EmptyString;
            this.fce = 0;
            this.fcf = 0;
            // All four storage permissions start true. Request parameters handled in M can set any
            // of them to false.
            this.fbz = true;
            this.fca = true;
            this.B = true;
            this.fcb = true;
            this.fbp = SBStrUtils.__Global.EmptyString;
            this.fbq = SBStrUtils.__Global.EmptyString;
            this.fbr = SBStrUtils.__Global.EmptyString;
            this.fbs = SBStrUtils.__Global.EmptyString;
            this.fbt = SBStrUtils.__Global.EmptyString;
            this.fbu = SBStrUtils.__Global.EmptyString;
            this.H = SBStrUtils.__Global.EmptyString;
            this.fby = SBStrUtils.__Global.EmptyString;
            this.fcr = "";
            this.z = "";
            this.bl = "";
            this.bb = "";
            this.T = SBStrUtils.__Global.EmptyString;
            this.fch = SBStrUtils.__Global.EmptyString;
            this.fci = SBStrUtils.__Global.EmptyString;
            this.fcj = SBStrUtils.__Global.EmptyString;
            this.fcn = SBStrUtils.__Global.EmptyString;
            this.fck = SBStrUtils.__Global.EmptyString;
            this.w = SBStrUtils.__Global.EmptyString;
            this.fcl = SBStrUtils.__Global.EmptyString;
            this.fcm = SBStrUtils.__Global.EmptyString;
            this.fco = SBStrUtils.__Global.EmptyString;
            this.fcq = SBStrUtils.__Global.EmptyString;
            this.fbm = false;
            this.fcu = false;
            this.bp = "";
            this.by = "";
            this.bX = "";
            this.fcs = false;
            this.fct = false;
            this.bH = "";
            this.bf = "";
            // One timestamp attempt by default. fcv starts with no option bits, so signatures are
            // required and both operation types are allowed.
            this.L = 1;
            this.fcp = "";
            this.fcv = 0;
        }

        /// <summary>
        /// Loads a certificate file into a new memory storage, choosing the loader from
        /// DetectCertFileFormat. Format 1 is read as one certificate with an empty password.
        /// Formats 2 and 3 are read as PEM and PFX with a password from G. Format 4 is read as
        /// PKCS#7 without a password. Any other code goes to Lf.G. On success, fbn records the
        /// format and fcn becomes "file".
        /// </summary>
        protected void d(
            string fileName
        ) {
            // Created before the try, so both catch blocks can release it through Lf.W when
            // loading fails.
            this.fbk = new SBCustomCertStorage.TElMemoryCertStorage((SBBaseClasses.TSBComponentBase)null);
            try {
                int format = SBX509.TElX509Certificate.MetaClass.Instance.DetectCertFileFormat(fileName);
                int result = 0;

                switch ( format ) {
                    case 1:   {
                        SBX509.TElX509Certificate cert = new SBX509.TElX509Certificate((SBBaseClasses.TSBComponentBase)null);
                        try {
                            // Added with false as the second argument, and cert itself goes
                            // through Lf.W in the finally whether or not it was added.
                            result = cert.LoadFromFileAuto(fileName, "");
                            if ( result == 0 ) {
                                this.fbk.Add(cert, false);
                            }
                            else {
                                Lf.G(17825796, "Unsupported certificate storage format");
                            }
                        }
                        finally {
                            object disposed = cert;
                            Lf.W(ref disposed);
                            cert = (SBX509.TElX509Certificate)disposed;
                        }
                        break;
                    }
                    case 2:   {
                        // The prompt text and the file name go to G, which returns fby, the host's
                        // answer from I, or an empty string after a cancel.
                        string password = this.G("Read password for PEM file", fileName);
                        // The stream from Lf.jH goes through Lf.W in the finally even if the
                        // loader throws. The PFX and PKCS#7 branches below follow the same
                        // pattern.
                        System.IO.Stream stream = Lf.jH(fileName);
                        try {
                            result = this.fbk.LoadFromStreamPEM(stream, password, 0);
                        }
                        finally {
                            object disposed = stream;
                            Lf.W(ref disposed);
                            stream = (System.IO.Stream)disposed;
                        }
                        break;
                    }
                    case 3:   {
                        string password = this.G("Read password for PFX file", fileName);
                        System.IO.Stream stream = Lf.jH(fileName);
                        try {
                            result = this.fbk.LoadFromStreamPFX(stream, password, 0);
                        }
                        finally {
                            object disposed = stream;
                            Lf.W(ref disposed);
                            stream = (System.IO.Stream)disposed;
                        }
                        break;
                    }
                    case 4:   {
                        System.IO.Stream stream = Lf.jH(fileName);
                        try {
                            result = this.fbk.LoadFromStreamPKCS7(stream, 0);
                        }
                        finally {
                            object disposed = stream;
                            Lf.W(ref disposed);
                            stream = (System.IO.Stream)disposed;
                        }
                        break;
                    }
                    default:   {
                        Lf.G(17825796, "Unsupported certificate storage format");
                        break;
                    }
                }
                // Covers the PEM, PFX and PKCS#7 branches: their loaders return a code, and a
                // non-zero code goes to Lf.G with that code and a generic message.
                if ( result != 0 ) {
                    Lf.G(result, "Failed to load the certificate storage");
                }
                this.fbn = format;
                this.fcn = "file";
            }
            catch (LC) {
                object disposed = this.fbk;
                Lf.W(ref disposed);
                this.fbk = (SBCustomCertStorage.TElCustomCertStorage)disposed;
                throw;
            }
            catch (Exception ex) {
                object disposed = this.fbk;
                Lf.W(ref disposed);
                this.fbk = (SBCustomCertStorage.TElCustomCertStorage)disposed;
                rI.W(ex, "Failed to load the certificate storage");
            }
        }

        protected void Y(
            string location
        ) {
            string protocol = null;
            string userName = null;
            string password = null;
            string host = null;
            string path = null;
            string anchor = null;
            string query = null;
            ushort port = 0;
            string url = "system://"+location;
            SBStrUtils.__Global.ParseURL( url, true, ref protocol, ref userName, ref password, ref host, ref port, ref path, ref anchor, ref query );
            SBWinCertStorage.TSBStorageAccessType accessType = SBWinCertStorage.TSBStorageAccessType.atCurrentUser;
            // These are C# == comparisons, so they are case-sensitive: a user part of
            // "LocalMachine" reaches Lf.G.
            if ( ( userName == "" )|| ( userName == "currentuser" ) ) {
                accessType = SBWinCertStorage.TSBStorageAccessType.atCurrentUser;
            }
            else {
                if ( userName == "localmachine" ) {
                    accessType = SBWinCertStorage.TSBStorageAccessType.atLocalMachine;
                }
                else {
                    if ( userName == "currentservice" ) {
                        accessType = SBWinCertStorage.TSBStorageAccessType.atCurrentService;
                    }
                    else {
                        Lf.G(17825798, "Unsupported user: "+userName);
                    }
                }
            }
            string storeName = "";
            // A leading '?' is removed so the first pair's name does not start with it; an empty
            // query gives no pairs to handle.
            if ( SBStrUtils.__Global.StringStartsWith( query, "?" ) ) {
                query = SBStrUtils.__Global.StringSubstring( query, 1 );
            }
            string[] pairs = SBStrUtils.__Global.StringSplit( query, '&', true );
            // The last/index pattern is a counted loop. With no pairs, last is -1 and the body is
            // skipped. Otherwise last is raised to the pair count, and the do-while visits indices
            // 0 through count-1.
            int last = (pairs == null ? 0 : pairs.Length) - 1;
            int index = 0;
            if ( index <= last ) {
                last++;
                do {
                    string name;
                    string value;
                    // A pair without '=' counts as a bare name with an empty value. Unknown names
                    // are ignored, and a repeated name keeps its last value. cn, keyid, keyusage
                    // and fingerprint are URL-decoded into the shared criteria fields, overriding
                    // presets copied in gT; "store" is taken as written.
                    if ( !SBStrUtils.__Global.StringSplitPV( pairs[index], out name, out value, '=' ) ) {
                        name = pairs[index];
                        value = "";
                    }
                    if ( name == "store" ) {
                        storeName = value;
                    }
                    else {
                        if ( name == "cn" ) {
                            this.T = SBEncoding.__Global.URLDecode( value, false );
                        }
                        else {
                            if ( name == "keyid" ) {
                                this.fch = SBEncoding.__Global.URLDecode( value, false );
                            }
                            else {
                                if ( name == "keyusage" ) {
                                    this.fci = SBEncoding.__Global.URLDecode( value, false );
                                }
                                else {
                                    if ( name == "fingerprint" ) {
                                        this.fcj = SBEncoding.__Global.URLDecode( value, false );
                                    }
                                }
                            }
                        }
                    }
                    index++;
                } while (index != last);
            }
            if ( ( ( storeName == null ) ? 0 : storeName.Length ) == 0 ) {
                storeName = "MY";
            }
            // The storage is stored in fbk before it is configured, so the catch blocks can
            // release it. A store name left empty by the query falls back to "MY". On success, fcn
            // becomes "system".
            this.fbk = new SBWinCertStorage.TElWinCertStorage((SBBaseClasses.TSBComponentBase)null);
            try {
                ((SBWinCertStorage.TElWinCertStorage)this.fbk).AccessType = accessType;
                ((SBWinCertStorage.TElWinCertStorage)this.fbk).SystemStores.Add(storeName);
                this.fcn = "system";
            }
            catch (LC) {
                object disposed = this.fbk;
                Lf.W(ref disposed);
                this.fbk = (SBCustomCertStorage.TElCustomCertStorage)disposed;
                throw;
            }
            catch (Exception ex) {
                object disposed = this.fbk;
                Lf.W(ref disposed);
                this.fbk = (SBCustomCertStorage.TElCustomCertStorage)disposed;
                rI.W(ex, "Failed to load the certificate storage");
            }
        }

        protected void V(
            string location
        ) {
            string protocol = null;
            string userName = null;
            string password = null;
            string host = null;
            string path = null;
            string anchor = null;
            string query = null;
            ushort port = 0;
            string url = "pkcs11://"+location;
            SBStrUtils.__Global.ParseURL( url, true, ref protocol, ref userName, ref password, ref host, ref port, ref path, ref anchor, ref query );
            int userType = 1;
            if ( ( userName == "" )|| ( userName == "user" ) ) {
                userType = 1;
            }
            else {
                if ( ( userName == "so" )|| ( userName == "admin" ) ) {
                    userType = 0;
                }
                else {
                    Lf.G(17825798, "Unsupported user: "+userName);
                }
            }
            // Defaults: slot -1 means the first slot with a token present, and the session opens
            // read-only unless the query gives readonly as 0.
            int slot = -1;
            bool readOnly = true;
            bool deepLookup = false;
            string parameters = query;
            if ( SBStrUtils.__Global.StringStartsWith( parameters, "?" ) ) {
                parameters = SBStrUtils.__Global.StringSubstring( parameters, 1 );
            }
            string[] pairs = SBStrUtils.__Global.StringSplit( parameters, '&', true );
            int last = (pairs == null ? 0 : pairs.Length) - 1;
            int index = 0;
            if ( index <= last ) {
                last++;
                do {
                    string name;
                    string value;
                    if ( !SBStrUtils.__Global.StringSplitPV( pairs[index], out name, out value, '=' ) ) {
                        name = pairs[index];
                        value = "";
                    }
                    if ( name == "slot" ) {
                        // A non-numeric slot value falls back to -1, that is, any slot with a
                        // token. readonly and deepkeylookup use StrToIntDef with default 1, so any
                        // value other than 0, even a non-numeric one like "readonly=no", counts as
                        // true.
                        slot = SBStrUtils.__Global.StrToIntDef( value, -1 );
                    }
                    else {
                        if ( name == "readonly" ) {
                            readOnly = !( SBStrUtils.__Global.StrToIntDef( value, 1 ) == 0  );
                        }
                        else {
                            if ( name == "cn" ) {
                                this.T = SBEncoding.__Global.URLDecode( value, false );
                            }
                            else {
                                if ( name == "keyid" ) {
                                    this.fch = SBEncoding.__Global.URLDecode( value, false );
                                }
                                else {
                                    if ( name == "keyusage" ) {
                                        this.fci = SBEncoding.__Global.URLDecode( value, false );
                                    }
                                    else {
                                        if ( name == "fingerprint" ) {
                                            this.fcj = SBEncoding.__Global.URLDecode( value, false );
                                        }
                                        else {
                                            if ( name == "deepkeylookup" ) {
                                                deepLookup = !( SBStrUtils.__Global.StrToIntDef( value, 1 ) == 0  );
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    index++;
                } while (index != last);
            }
            // If reading the OS version throws, isWindows stays false and the path is used as
            // parsed.
            bool isWindows = false;
            try {
                isWindows = ( ( ( ( (global::System.Environment.OSVersion.Platform == global::System.PlatformID.Win32NT)|| ( (global::System.Environment.OSVersion.Platform == global::System.PlatformID.Win32S)) )|| ( (global::System.Environment.OSVersion.Platform == global::System.PlatformID.Win32Windows)) )|| ( (global::System.Environment.OSVersion.Platform == global::System.PlatformID.WinCE)) ) );
            }
            catch (Exception) {
            }
            string dllName;
            // On Windows, slashes are normalized. When the character at index Lf.l() is '/' or
            // '\', the first character of the name is dropped.
            if ( isWindows ) {
                dllName = path;
                if ( ( ( ( dllName == null ) ? 0 : dllName.Length ) > 0 ) ) {
                    dllName = SBStrUtils.__Global.PathNormalizeSlashes( dllName );
                    if ( ( dllName[Lf.l()] == '/' )|| ( dllName[Lf.l()] == '\\' ) ) {
                        dllName = SBStrUtils.__Global.StringSubstring( dllName, 1 );
                    }
                }
            }
            else {
                dllName = path;
            }
            // On every platform, when the character at nameLength - Lf.j() is '/' or '\', the last
            // character of the name is cut off.
            int nameLength = ( dllName == null ) ? 0 : dllName.Length;
            if ( nameLength > 0 ) {
                if ( ( dllName[nameLength - Lf.j()] == '/' )|| ( dllName[nameLength - Lf.j()] == '\\' ) ) {
                    dllName = SBStrUtils.__Global.StringSubstring( dllName, 0, ( nameLength- 1) );
                }
            }
            // The library name is URL-decoded unless Lf.js returns true for it.
            if ( !( Lf.js( dllName ) )) {
                dllName = SBEncoding.__Global.URLDecode( dllName, false );
            }
            // The provider and the storage are both created before the try, and both catch blocks
            // release both of them.
            this.fbo = new SBCryptoProvPKCS11.TElPKCS11CryptoProvider();
            this.fbk = new SBPKCS11CertStorage.TElPKCS11CertStorage((SBBaseClasses.TSBComponentBase)null);
            try {
                ((SBPKCS11CertStorage.TElPKCS11CertStorage)this.fbk).CryptoProvider = this.fbo;
                ((SBPKCS11CertStorage.TElPKCS11CertStorage)this.fbk).DLLName = dllName;
                // deepkeylookup ORs option bit 2048 into the existing PKCS11Options before Open is
                // called.
                if ( deepLookup ) {
                    ((SBPKCS11CertStorage.TElPKCS11CertStorage)this.fbk).PKCS11Options = ((SBPKCS11CertStorage.TElPKCS11CertStorage)this.fbk).PKCS11Options| 2048;
                }
                ((SBPKCS11CertStorage.TElPKCS11CertStorage)this.fbk).Open();
                // The slot search stops at the first match. With slot -1, it takes the first slot
                // whose TokenPresent is true; otherwise it takes the index equal to the requested
                // number. For example, slot=7 on a module with 4 slots leaves slotIndex at -1.
                // slot=1 on a slot without a token is found, but the TokenPresent test below
                // catches it.
                int slotIndex = -1;
                last = ((SBPKCS11CertStorage.TElPKCS11CertStorage)this.fbk).Module.SlotCount - 1;
                index = 0;
                if ( index <= last ) {
                    last++;
                    do {
                        if ( (((slot == -1) && ((SBPKCS11CertStorage.TElPKCS11CertStorage)this.fbk).Module.get_Slot(index).TokenPresent))|| ( slot == index ) ) {
                            slotIndex = index;
                            break;
                        }
                        index++;
                    } while (index != last);
                }
                if ( ( slotIndex == -1 )|| ( !( ((SBPKCS11CertStorage.TElPKCS11CertStorage)this.fbk).Module.get_Slot(slotIndex).TokenPresent ) ) ) {
                    Lf.G(17825797, "The slot has not been found or is empty");
                }
                SBPKCS11Base.TElPKCS11SessionInfo session = ((SBPKCS11CertStorage.TElPKCS11CertStorage)this.fbk).OpenSession(slotIndex, readOnly);
                string pin = password;
                if ( ( ( ( pin == null ) ? 0 : pin.Length ) == 0 ) ) {
                    password = this.G("PKCS#11 session", url);
                }
                session.Login(userType, password);
                this.fcn = "pkcs11";
            }
            catch (LC) {
                object disposed = this.fbk;
                Lf.W(ref disposed);
                this.fbk = (SBCustomCertStorage.TElCustomCertStorage)disposed;
                disposed = this.fbo;
                Lf.W(ref disposed);
                this.fbo = (SBCryptoProvPKCS11.TElPKCS11CryptoProvider)disposed;
                throw;
            }
            catch (Exception ex) {
                object disposed = this.fbk;
                Lf.W(ref disposed);
                this.fbk = (SBCustomCertStorage.TElCustomCertStorage)disposed;
                disposed = this.fbo;
                Lf.W(ref disposed);
                this.fbo = (SBCryptoProvPKCS11.TElPKCS11CryptoProvider)disposed;
                rI.W(ex, "Failed to load the certificate storage");
            }
        }

        /// <summary>
        /// Builds a memory storage holding the given certificate, added with true, followed by
        /// every non-null certificate in the fbx collection. fcn becomes "memory" once the first
        /// Add succeeds. When fbx is null after Z(null), only the one certificate is stored.
        /// </summary>
        protected void q(
            SBX509.TElX509Certificate certificate
        ) {
            this.fbk = new SBCustomCertStorage.TElMemoryCertStorage((SBBaseClasses.TSBComponentBase)null);
            try {
                this.fbk.Add(certificate, true);
                this.fcn = "memory";
            }
            catch (LC) {
                object disposed = this.fbk;
                Lf.W(ref disposed);
                this.fbk = (SBCustomCertStorage.TElCustomCertStorage)disposed;
                throw;
            }
            catch (Exception ex) {
                object disposed = this.fbk;
                Lf.W(ref disposed);
                this.fbk = (SBCustomCertStorage.TElCustomCertStorage)disposed;
                rI.W(ex, "Failed to load the certificate storage");
            }
            // These additions sit outside the try, so an exception from them reaches the caller
            // without the storage being released here.
            if ( this.fbx != null ) {
                int last = this.fbx.get_Count() - 1;
                int index = 0;
                if ( index <= last ) {
                    last++;
                    do {
                        if ( ( this.fbx.e( index ).pD() ) != null ) {
                            this.fbk.Add( this.fbx.e( index ).pD(), true );
                        }
                        index++;
                    } while (index != last);
                }
            }
        }

        protected void i(
        ) {
            if ( this.fbl != null ) {
                return;
            }
            if ( ( this.fbv != null )&& ( ( this.fbv.pD() ) != null ) ) {
                this.fbp = "memory";
                this.q((SBX509.TElX509Certificate)( this.fbv.pD() ));
                return;
            }
            int separator = SBStrUtils.__Global.StringIndexOf( this.fbq, "://" );
            string scheme;
            string location;
            if ( separator >= 0 ) {
                scheme = SBStrUtils.__Global.StringSubstring( this.fbq, 0, ( separator- 0) );
                location = SBStrUtils.__Global.StringSubstring( this.fbq, ( separator+ 3) );
            }
            else {
                scheme = "file";
                location = this.fbq;
                if ( ( ( ( location == null ) ? 0 : location.Length ) == 0 ) ) {
                    // An empty fbq marks the scheme "unspecified". The method then returns without
                    // opening anything and without changing fbp, so fbk stays null.
                    scheme = "unspecified";
                }
            }
            if ( SBStrUtils.__Global.StringCompareIgnoreCase( scheme, "unspecified" ) == 0 ) {
                return;
            }
            if ( (((SBStrUtils.__Global.StringCompareIgnoreCase( scheme, "system" ) == 0 ))&& ( this.fbz )) ) {
                this.Y( location );
            }
            else {
                if ( (((SBStrUtils.__Global.StringCompareIgnoreCase( scheme, "file" ) == 0 ))&& ( this.fcb )) ) {
                    this.d( location );
                }
                else {
                    if ( (((SBStrUtils.__Global.StringCompareIgnoreCase( scheme, "pkcs11" ) == 0 ))&& ( this.B )) ) {
                        this.V( location );
                    }
                    else {
                        Lf.G(17825795, "Unsupported storage location");
                    }
                }
            }
            // Assigned after the open call returns, with the scheme text as it appeared in fbq.
            this.fbp = scheme;
        }

        /// <summary>
        /// Releases the storage fbk and the PKCS#11 provider fbo through Lf.W, and the finally
        /// nulls both even if a release throws. gT calls it after every request, so fbk is not kept
        /// from one request to the next.
        /// </summary>
        protected void M(
        ) {
            try {
                if ( this.fbk != null ) {
                    object disposed = this.fbk;
                    Lf.W(ref disposed);
                    this.fbk = (SBCustomCertStorage.TElCustomCertStorage)disposed;
                }
                if ( this.fbo != null ) {
                    object disposed = this.fbo;
                    Lf.W(ref disposed);
                    this.fbo = (SBCryptoProvPKCS11.TElPKCS11CryptoProvider)disposed;
                }
            }
            finally {
                this.fbk = null;
                this.fbo = null;
            }
        }

        /// <summary>
        /// Releases the alternative storage fbl through Lf.W and nulls it in the finally, even if
        /// the release throws.
        /// </summary>
        protected void X(
        ) {
            try {
                if ( this.fbl != null ) {
                    object disposed = (object)this.fbl;
                    Lf.W(ref disposed);
                    this.fbl = (SBCustomCertStorage.TElCustomCertStorage)disposed;
                }
            }
            finally {
                this.fbl = null;
            }
        }

        /// <summary>
        /// Gives both operation handlers the same storage: fbl when set, otherwise fbk, which is
        /// null when i() opened nothing. gT calls it after i() and again after r() supplies new
        /// criteria.
        /// </summary>
        protected virtual void yx(
        ) {
            if ( this.fbl != null ) {
                this.fbh.CertStorage = this.fbl;
                this.fbi.CertStorage = this.fbl;
            }
            else {
                this.fbh.CertStorage = this.fbk;
                this.fbi.CertStorage = this.fbk;
            }
        }

        /// <summary>
        /// Copies the shared criteria T, fch, fci and fcj and the fbm setting into the search
        /// criteria of both handlers. gT runs it after i(), because Y and V may change the criteria
        /// while opening a storage.
        /// </summary>
        protected virtual void n(
        ) {
            this.fbh.CertSearchCriteria.CommonName = this.T;
            this.fbh.CertSearchCriteria.KeyID = this.fch;
            this.fbh.CertSearchCriteria.KeyUsage = this.fci;
            this.fbh.CertSearchCriteria.Fingerprint = this.fcj;
            this.fbh.RequireDefinedSignCert = this.fbm;
            this.fbi.CertSearchCriteria.CommonName = this.T;
            this.fbi.CertSearchCriteria.KeyID = this.fch;
            this.fbi.CertSearchCriteria.KeyUsage = this.fci;
            this.fbi.CertSearchCriteria.Fingerprint = this.fcj;
            this.fbi.RequireDefinedSignCert = this.fbm;
        }

        /// <summary>
        /// Reports whether the active storage (fbl, else fbk) holds a certificate with a private
        /// key that matches the current criteria. For each such certificate the tests run in order
        /// until one succeeds: common name equal to T, a fingerprint digest equal to fcj, subject
        /// key identifier equal to fch, then CheckKeyUsage with fci. A null storage, an empty
        /// storage or no match gives false, and the loop stops at the first match.
        /// </summary>
        protected bool R(
        ) {
            bool found = false;
            SBCustomCertStorage.TElCustomCertStorage storage;
            if ( this.fbl != null ) {
                storage = this.fbl;
            }
            else {
                storage = this.fbk;
            }
            if ( storage == null ) {
                return found;
            }
            int last = storage.Count - 1;
            int index = 0;
            if ( index <= last ) {
                last++;
                do {
                    SBX509.TElX509Certificate cert = storage[index];
                    if ( !( cert.PrivateKeyExists ) ) {
                    }
                    else {
                        // The common-name test runs whenever the certificate has a common name,
                        // even when T is empty, in which case the name is compared with the empty
                        // T.
                        if ( ( found== false )&& ( !( SBStrUtils.__Global.StringIsEmpty( ( cert.SubjectName.CommonName ) ) ) ) ) {
                            found = SBStrUtils.__Global.StringEquals( ( cert.SubjectName.CommonName ), this.T );
                        }
                        // fcj is compared, with StringEquals' true flag, against the strings built
                        // by DigestToStr128, DigestToStr160 and DigestToStr256 from the MD5, SHA-1
                        // and SHA-256 hashes, so the caller may give any of the three.
                        if ( ( found== false )&& ( !( SBStrUtils.__Global.StringIsEmpty( this.fcj ) ) ) ) {
                            string md5 = SBBufferUtils.__Global.DigestToStr128( ( cert.GetHashMD5() ), true );
                            string sha1 = SBBufferUtils.__Global.DigestToStr160( ( cert.GetHashSHA1() ), true );
                            string sha256 = SBBufferUtils.__Global.DigestToStr256( ( cert.GetHashSHA256() ), true );
                            found = ( ( ( SBStrUtils.__Global.StringEquals( md5, this.fcj, true ) )|| ( SBStrUtils.__Global.StringEquals( sha1, this.fcj, true ) ) )|| ( SBStrUtils.__Global.StringEquals( sha256, this.fcj, true ) ) );
                        }
                        if ( ( found== false )&& ( !( SBStrUtils.__Global.StringIsEmpty( this.fch ) ) ) ) {
                            found = SBStrUtils.__Global.StringEquals( SBBufferUtils.__Global.BinaryToString( cert.Extensions.SubjectKeyIdentifier.Value ), this.fch, true );
                        }
                        if ( ( found== false )&& ( !( SBStrUtils.__Global.StringIsEmpty( this.fci ) ) ) ) {
                            found = SBDCServer.__Global.CheckKeyUsage( cert, this.fci );
                        }
                        if ( found ) {
                            break;
                        }
                    }
                    index++;
                } while (index != last);
            }
            return found;
        }

        protected string G(
            string prompt,
            string target
        ) {
            string password = "";
            bool cancel = false;

            string defaultPassword = this.fby;
            if ( ( ( ( defaultPassword == null ) ? 0 : defaultPassword.Length ) > 0 ) ) {
                password = this.fby;
            }
            else {
                if ( this.events != null ) {
                    string[] passwordRef = Lf.jE( password );
                    bool[] cancelRef = Lf.jx( cancel );
                    this.I( prompt, target, passwordRef, cancelRef );
                    password = Lf.jq( passwordRef );
                    cancel = Lf.jK( cancelRef );
                }
            }
            if ( cancel ) {
                password = "";
            }
            return password;
        }

        protected SBTSPClient.TElCustomTSPClient t(
            string url
        ) {
            if ( ( ( SBStrUtils.__Global.StringStartsWith( url, "http://", true ) )|| ( SBStrUtils.__Global.StringStartsWith( url, "https://", true ) ) )|| ( SBStrUtils.__Global.StringStartsWith( url, "virtual://", true ) ) ) {
                this.fcw.p( url, this.bH, "", 28932 );
                return this.fcw;
            }
            else {
                return null;
            }
        }

        /// <summary>
        /// Validates a request signer certificate against the storage supplied with the request, at
        /// the current UTC time. valid becomes true only for cvOk. The validator goes through Lf.W
        /// even if Validate throws.
        /// </summary>
        protected void j(
            object sender,
            SBX509.TElX509Certificate certificate,
            SBCustomCertStorage.TElMemoryCertStorage storage,
            ref bool valid
        ) {
            SBCertValidator.TElX509CertificateValidator validator = new SBCertValidator.TElX509CertificateValidator();
            SBX509.TSBCertificateValidity validity = SBX509.TSBCertificateValidity.cvInvalid;
            int reason = 0;
            try {
                validator.Validate( certificate, storage, true, System.DateTime.UtcNow, ref validity, ref reason );
            }
            finally {
                object disposed = validator;
                Lf.W( ref disposed );
            }
            valid = validity == SBX509.TSBCertificateValidity.cvOk;
        }

        /// <summary>
        /// PSK key-secret callback. It calls mP, which records keyId in v and fires
        /// KeySecretNeeded, then copies the holder's content back into keySecret. Without an events
        /// owner, keySecret is left unchanged and v is not set.
        /// </summary>
        protected void q(
            object sender,
            string keyId,
            ref string keySecret
        ) {
            if ( this.events != null ) {
                string[] secretRef = Lf.jE( keySecret );
                this.mP( keyId, secretRef );
                keySecret = Lf.jq( secretRef );
            }
        }

        /// <summary>
        /// Records the key ID whose secret was found. d and U report v in place of the criteria key
        /// ID fch.
        /// </summary>
        protected void b(
            object sender,
            string keyId
        ) {
            this.v = keyId;
        }

        /// <summary>
        /// Handles the parameters received with a request. Each entry's name is compared as UTF-8
        /// bytes. "neocps" goes only to mz. SessionID, DataURL, GoURL, Token and PKCS11Libraries
        /// are stored. The four Allow*Storage names set a permission to true only for the values
        /// "true" or "yes", so "1" turns a permission off. The flags persist until ResetState, and
        /// i() reads them.
        /// </summary>
        protected void M(
            object sender,
            SBRDN.TElRelativeDistinguishedName parameters
        ) {
            int last = parameters.Count - 1;
            int index = 0;
            if ( index <= last ) {
                last++;
                do {
                    string value = SBStrUtils.__Global.UTF8ToStr( parameters[index] );
                    if ( SBBufferUtils.__Global.CompareContent( parameters.get_OIDs(index), SBStrUtils.__Global.StrToUTF8( "neocps" ) ) ) {
                        if ( this.events != null ) {
                            this.mz( value );
                        }
                    }
                    else {
                        if ( SBBufferUtils.__Global.CompareContent( parameters.get_OIDs(index), SBStrUtils.__Global.StrToUTF8( "SessionID" ) ) ) {
                            this.fbt = value;
                        }
                        else {
                            if ( SBBufferUtils.__Global.CompareContent( parameters.get_OIDs(index), SBStrUtils.__Global.StrToUTF8( "DataURL" ) ) ) {
                                this.fbr = value;
                            }
                            else {
                                if ( SBBufferUtils.__Global.CompareContent( parameters.get_OIDs(index), SBStrUtils.__Global.StrToUTF8( "GoURL" ) ) ) {
                                    this.fbs = value;
                                }
                                else {
                                    if ( SBBufferUtils.__Global.CompareContent( parameters.get_OIDs(index), SBStrUtils.__Global.StrToUTF8( "Token" ) ) ) {
                                        this.fbu = value;
                                    }
                                    else {
                                        if ( SBBufferUtils.__Global.CompareContent( parameters.get_OIDs(index), SBStrUtils.__Global.StrToUTF8( "PKCS11Libraries" ) ) ) {
                                            this.H = value;
                                        }
                                        else {
                                            if ( SBBufferUtils.__Global.CompareContent( parameters.get_OIDs(index), SBStrUtils.__Global.StrToUTF8( "AllowFileStorage" ) ) ) {
                                                this.fcb = ( ( SBStrUtils.__Global.StringEquals( value, "true" ) )|| ( SBStrUtils.__Global.StringEquals( value, "yes" ) ) );
                                            }
                                            else {
                                                if ( SBBufferUtils.__Global.CompareContent( parameters.get_OIDs(index), SBStrUtils.__Global.StrToUTF8( "AllowTokenStorage" ) ) ) {
                                                    this.B = ( ( SBStrUtils.__Global.StringEquals( value, "true" ) )|| ( SBStrUtils.__Global.StringEquals( value, "yes" ) ) );
                                                }
                                                else {
                                                    if ( SBBufferUtils.__Global.CompareContent( parameters.get_OIDs(index), SBStrUtils.__Global.StrToUTF8( "AllowWindowsStorage" ) ) ) {
                                                        this.fca = ( ( SBStrUtils.__Global.StringEquals( value, "true" ) )|| ( SBStrUtils.__Global.StringEquals( value, "yes" ) ) );
                                                    }
                                                    else {
                                                        if ( SBBufferUtils.__Global.CompareContent( parameters.get_OIDs(index), SBStrUtils.__Global.StrToUTF8( "AllowOSStorage" ) ) ) {
                                                            this.fbz = ( ( SBStrUtils.__Global.StringEquals( value, "true" ) )|| ( SBStrUtils.__Global.StringEquals( value, "yes" ) ) );
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        // Every entry other than neocps, known or not, is reported here. Its name
                        // is read from fbj.Parameters at the same index, not from parameters.
                        if ( this.events != null ) {
                            this.mD( SBStrUtils.__Global.UTF8ToStr( this.fbj.Parameters.get_OIDs(index) ), value );
                        }
                    }
                    index++;
                } while (index != last);
            }
        }

        /// <summary>
        /// Prepares the parameter strings before either operation handler signs, and lets the host
        /// stop the operation. bp gets the name of the request's hash algorithm. CMS requests
        /// (operation 1) rebuild by, and X.509 requests (operation 0) rebuild by and, for PSS, bX.
        /// With an events owner, m then reports operation, bp, hash, the key ID (v if set, else
        /// fch) and by+bX, and whatever the host leaves in the holder becomes proceed.
        /// </summary>
        protected void d(
            object sender,
            byte[] hash,
            byte[] hashAlgorithm,
            SBDC.TSBDCRequestedCertificatesOption requestedCertificates,
            SBRDN.TElRelativeDistinguishedName requestParams,
            SBRDN.TElRelativeDistinguishedName signParams,
            SBRDN.TElRelativeDistinguishedName certParams,
            SBRDN.TElRelativeDistinguishedName extraParams,
            ref bool proceed
        ) {
            try {
                // A failure converting the hash algorithm goes to DefaultExceptionHandler and is
                // rethrown only when that returns true. Otherwise bp keeps the empty value gT gave
                // it.
                this.bp = xxx.yA( SBConstants.__Global.GetAlgorithmByOID( hashAlgorithm, false ) );
            }
            catch (Exception ex) {
                if ( SBBaseClasses.__Global.DefaultExceptionHandler( ex, "" ) ) {
                    throw;
                }
            }
            int operation = -1;
            SBDCDef.TElDCPKCS7SignParameters pkcs7Params;
            string scheme;
            object disposed;
            if ( sender is SBDCCMS.TElDCCMSSignOperationHandler ) {
                // Bit 4 of fcv refuses CMS operations before any state changes, and m is not
                // called.
                if ( ( this.fcv & 4) != 0 ) {
                    proceed = false;
                    return;
                }
                operation = 1;
                pkcs7Params = new SBDCDef.TElDCPKCS7SignParameters();

                try {
                    pkcs7Params.LoadFromRDN( signParams );
                    if ( ( (SBDCCMS.TElDCCMSSignOperationHandler)sender ).RemoteSigningParams.ExternalHashCalculation ) {
                        this.by = "InputIsHash=0";
                    }
                    else {
                        this.by = "InputIsHash=1";
                    }
                    if ( ( this.fcv & 32) != 0 ) {
                        ( (SBDCCMS.TElDCCMSSignOperationHandler)sender ).IgnoreRequestPKCS7Settings = true;
                    }
                    if ( ( this.fcv & 16) != 0 ) {
                        ( (SBDCCMS.TElDCCMSSignOperationHandler)sender ).IgnoreRequestSigningTime = true;
                    }
                    // Assigned on every CMS request, so clearing bit 64 turns AlwaysTimestampSigs
                    // off again. The two Ignore* properties are only set to true here, and they
                    // stay on the handler until ResetState creates a new one.
                    this.fbi.AlwaysTimestampSigs = ( ( this.fcv & 64)!= 0 );
                    string tspHashAlgorithm = this.bH;
                    if ( ( ( ( tspHashAlgorithm == null ) ? 0 : tspHashAlgorithm.Length ) > 0 ) ) {
                        this.fbi.TspHashAlgorithm = xxx.yO( this.bH );
                    }
                    string signingTime = this.fcg;
                    if ( ( ( ( signingTime == null ) ? 0 : signingTime.Length ) > 0 ) ) {
                        ( (SBDCCMS.TElDCCMSSignOperationHandler)sender ).SigningTime = Lf.C( this.fcg );
                    }
                    // An explicit PSS or PKCS1 from fcq wins; otherwise the request's UsePSS
                    // decides, and only PSS sets fcs, which W copies into the CMS signature. For
                    // example, ExternalHashCalculation on with fcq resolving to "PSS" gives by =
                    // "InputIsHash=0;Scheme=PSS" and fcs = true.
                    scheme = xxx.yz( this.fcq );
                    if ( SBStrUtils.__Global.StringEquals( scheme, "PSS", true ) ) {
                        this.fcs = true;
                        this.by += ";Scheme=PSS";
                    }
                    else {
                        if ( SBStrUtils.__Global.StringEquals( scheme, "PKCS1", true ) ) {
                            this.by += ";Scheme=PKCS1";
                        }
                        else {
                            if ( pkcs7Params.UsePSS ) {
                                this.by += ";Scheme=PSS";
                                this.fcs = true;
                            }
                            else {
                                this.by += ";Scheme=PKCS1";
                            }
                        }
                    }
                }
                finally {
                    disposed = pkcs7Params;
                    Lf.W(ref disposed);
                    pkcs7Params = (SBDCDef.TElDCPKCS7SignParameters)disposed;
                }
            }
            else {
                if ( sender is SBDCPKI.TElDCX509SignOperationHandler ) {
                    // Bit 2 of fcv refuses X.509 operations the same way, leaving by and bX
                    // untouched and skipping m.
                    if ( ( this.fcv & 2) != 0 ) {
                        proceed = false;
                        return;
                    }
                    operation = 0;
                    SBDCDef.TElDCX509SignParameters x509Params = new SBDCDef.TElDCX509SignParameters();

                    try {
                        x509Params.LoadFromRDN( signParams );
                        // X.509 requests use InputIsHash=1 whatever the handler settings, and
                        // their scheme follows the request's UsePSS only; fcq is not consulted
                        // here.
                        this.by = "InputIsHash=1";
                        if ( x509Params.UsePSS ) {
                            this.by += ";Scheme=PSS";
                            this.fcs = true;
                            // fct records FixedPSSParams. bX is rebuilt from the request's salt
                            // size, trailer field and MGF algorithm. Each is appended only when
                            // positive, and the MGF algorithm also only when it is not 32767, as
                            // ";SaltSize=" followed by Lf.jC of the value, and so on. R may later
                            // replace bX from the chosen certificate.
                            this.fct = x509Params.FixedPSSParams;
                            this.bX = "";
                            if ( x509Params.SaltSize > 0 ) {
                                this.bX = this.bX+ ";SaltSize="+Lf.jC( x509Params.SaltSize );
                            }
                            if ( x509Params.TrailerField > 0 ) {
                                this.bX = this.bX+ ";TrailerField="+Lf.jC( x509Params.TrailerField );
                            }
                            if ( ( ( x509Params.MGFAlgorithm > 0 )&& ( x509Params.MGFAlgorithm != 32767 ) ) ) {
                                this.bX = this.bX+ ";MGFAlgorithm="+Lf.jC( x509Params.MGFAlgorithm );
                            }
                        }
                        else {
                            this.by += ";Scheme=PKCS1";
                        }
                    }
                    finally {
                        disposed = x509Params;
                        Lf.W(ref disposed);
                        x509Params = (SBDCDef.TElDCX509SignParameters)disposed;
                    }
                }
            }
            // The host sees the same key ID choice as U uses afterwards: a non-empty v set by the
            // PSK callbacks, otherwise the criteria key ID fch.
            if ( this.events != null ) {
                bool[] proceedRef = Lf.jx( proceed );
                string foundKeyId = this.v;
                string keyId;
                if ( ( ( ( foundKeyId == null ) ? 0 : foundKeyId.Length ) > 0 ) ) {
                    keyId = this.v;
                }
                else {
                    keyId = this.fch;
                }
                this.m( operation, this.bp, hash, keyId, this.by+ this.bX, "", proceedRef );
                proceed = Lf.jK( proceedRef );
            }
        }

        /// <summary>
        /// Signing-complete callback shared by both handlers. It reports operation 1 for CMS and 0
        /// otherwise, with the same bp, key ID choice and by+bX as d plus the produced signature,
        /// through F.
        /// </summary>
        protected void U(
            object sender,
            byte[] hash,
            byte[] hashAlgorithm,
            SBDC.TSBDCRequestedCertificatesOption requestedCertificates,
            SBRDN.TElRelativeDistinguishedName requestParams,
            SBRDN.TElRelativeDistinguishedName signParams,
            SBRDN.TElRelativeDistinguishedName certParams,
            SBRDN.TElRelativeDistinguishedName extraParams,
            byte[] signature
        ) {
            int operation;
            if ( sender is SBDCCMS.TElDCCMSSignOperationHandler ) {
                operation = 1;
            }
            else {
                operation = 0;
            }
            string foundKeyId = this.v;
            string keyId;
            if ( ( ( ( foundKeyId == null ) ? 0 : foundKeyId.Length ) > 0 ) ) {
                keyId = this.v;
            }
            else {
                keyId = this.fch;
            }
            this.F( operation, this.bp, hash, keyId, this.by+ this.bX, "", signature );
        }

        /// <summary>
        /// Remote-sign callback: the data goes through t with id -1, and t's result becomes the
        /// signature. That result is Lf.d() on failure or without an events owner.
        /// </summary>
        protected virtual void c(
            object sender,
            byte[] data,
            ref byte[] signature
        ) {
            signature = this.t( -1L, data );
        }

        /// <summary>
        /// Runs when the handler has found its signing certificate, and adjusts PSS settings for
        /// it. Nothing happens for a null certificate or when PSS was not chosen. Unless the
        /// request fixed its PSS parameters, xxx.d receives the certificate with fcq and bp. In
        /// remote mode, bX is replaced by xxx.xg(certificate) when parameters are not fixed, or
        /// when they are fixed but bX came out empty. Outside remote mode, bX stays as d built it.
        /// </summary>
        protected void R(
            object sender,
            SBX509.TElX509Certificate certificate,
            SBCustomCertStorage.TElCustomCertStorage storage
        ) {
            if ( certificate == null ) {
                return;
            }
            if ( this.fcs ) {
                if ( !( this.fct ) ) {
                    xxx.d( certificate, this.fcq, this.bp );
                }
                bool updateParams;
                if ( this.fcu ) {
                    if ( !( this.fct ) ) {
                        updateParams = true;
                    }
                    else {
                        string pssParams = this.bX;
                        updateParams = ( ( ( pssParams == null ) ? 0 : pssParams.Length ) == 0 );
                    }
                }
                else {
                    updateParams = false;
                }
                if ( updateParams ) {
                    this.bX = xxx.xg( certificate );
                }
            }
        }

        /// <summary>
        /// Adjusts the first signature of the prepared CMS message; a message without signatures is
        /// left alone. The signature gets UsePSS from fcs and, when bA is set, its fingerprint
        /// algorithm. A policy is attached only when fcr holds an OID: the policy hash is set when
        /// bl is non-empty, its algorithm only when z is also set, and a URI qualifier when bb is
        /// set. Included is then turned on.
        /// </summary>
        protected void W(
            object sender,
            SBCMS.TElSignedCMSMessage message
        ) {
            if ( message.SignatureCount > 0 ) {
                SBCMS.TElCMSSignature signature = message[0];
                signature.UsePSS = this.fcs;
                string fingerprintAlgorithm = this.bA;
                if ( ( ( ( fingerprintAlgorithm == null ) ? 0 : fingerprintAlgorithm.Length ) > 0 ) ) {
                    signature.FingerprintAlgorithm = xxx.yO( this.bA );
                }
                string policyId = this.fcr;
                if ( ( ( ( policyId == null ) ? 0 : policyId.Length ) > 0 ) ) {
                    signature.SignaturePolicy.PolicyIdentifier = SBStrUtils.__Global.StrToOID( this.fcr );
                    string policyHash = this.bl;
                    if ( ( ( ( policyHash == null ) ? 0 : policyHash.Length ) > 0 ) ) {
                        signature.SignaturePolicy.PolicyHash.HashValue = Lf.PL( this.bl );
                        string policyHashAlgorithm = this.z;
                        if ( ( ( ( policyHashAlgorithm == null ) ? 0 : policyHashAlgorithm.Length ) > 0 ) ) {
                            signature.SignaturePolicy.PolicyHash.HashAlgorithm = xxx.yO( this.z );
                        }
                    }
                    string policyUri = this.bb;
                    if ( ( ( ( policyUri == null ) ? 0 : policyUri.Length ) > 0 ) ) {
                        signature.SignaturePolicy.AddQualifier();
                        signature.SignaturePolicy[0].QualifierType = SBCMS.TSBSigPolicyQualifierType.spqtURI;
                        signature.SignaturePolicy[0].URI = this.bb;
                    }
                    signature.SignaturePolicy.Included = true;
                }
            }
        }

        /// <summary>
        /// Supplies the CMS handler with a timestamp client. The URL is bC when bit 8 of fcv is set
        /// or the request's URL bytes are null or empty; otherwise those bytes are read as UTF-8. t
        /// turns the URL into fcw or null. handled is set true in both cases, even when client is
        /// null.
        /// </summary>
        protected void o(
            object sender,
            byte[] tspUrl,
            ref SBTSPClient.TElCustomTSPClient client,
            ref bool handled
        ) {
            bool useDefaultUrl;
            if ( ( ( this.fcv & 8)!= 0 ) ) {
                useDefaultUrl = true;
            }
            else {
                useDefaultUrl = ( ( ( tspUrl == null ) ? 0 : tspUrl.Length ) == 0 );
            }
            string url;
            if ( useDefaultUrl ) {
                url = this.bC;
            }
            else {
                url = SBStrUtils.__Global.UTF8ToStr( tspUrl );
            }
            client = this.t( url );
            handled = true;
        }

        /// <summary>
        /// Forwards a timestamp request to the host. The whole request stream is read from position
        /// 0 into an array sized to its Length, encoded by Lf.b, and passed with bC to
        /// FireTimestampRequest. success becomes true only when the host returns a non-empty
        /// response that Lf.PL converts and that is written to reply. The host's success holder is
        /// not read back, and a conversion or write error leaves success false.
        /// </summary>
        protected void n(
            object sender,
            System.IO.Stream request,
            System.IO.Stream reply,
            ref bool success
        ) {
            byte[] requestBytes = null;
            string response = null;
            success = false;
            SBUtils.__Global.SetLength( ref requestBytes, ( (int)( request.Length ) ) );
            request.Position = 0L;
            request.Read( requestBytes, 0, ( ( requestBytes == null ) ? 0 : requestBytes.Length ) );
            string encodedRequest = Lf.b( requestBytes, 0, ( ( requestBytes == null ) ? 0 : requestBytes.Length ) );
            if ( this.events != null ) {
                string[] responseRef = Lf.jE( "" );
                bool[] successRef = Lf.jx( true );
                this.events.FireTimestampRequest( this.bC, encodedRequest, responseRef, successRef );
                response = Lf.jq( responseRef );
            }
            if ( ( ( ( response == null ) ? 0 : response.Length ) > 0 ) ) {
                try {
                    byte[] responseBytes = Lf.PL( response );
                    reply.Write( responseBytes, 0, ( ( responseBytes == null ) ? 0 : responseBytes.Length ) );
                    success = true;
                }
                catch (Exception) {
                }
            }
        }

        /// <summary>
        /// Timestamp error callback. It reports a "TimestampError" notification with the text Mq.o
        /// builds from the four error values, then hands L to the sender's U when the sender is an
        /// Mq.
        /// </summary>
        protected void K(
            object sender,
            int errorCode,
            int status,
            int failureInfo,
            string text
        ) {
            if ( this.events != null ) {
                this.events.FireNotification( "TimestampError", Mq.o( errorCode, status, failureInfo, text ) );
            }
            if ( sender is Mq ) {
                ( (Mq)sender ).U( this.L );
            }
        }

        /// <summary>
        /// TLS certificate check for a TElCustomSimpleSSLClient; other senders are ignored. It
        /// records whether the server asked for client authentication. It then decides only for the
        /// end certificate, meaning the chain is absent or its first entry equals this certificate.
        /// That certificate goes to xxk.u with fdd, the host may change the accept decision, and
        /// acceptance sets cvOk and gives the client fde. Certificates further up the chain get
        /// cvOk here.
        /// </summary>
        protected void a(
            object sender,
            SBX509.TElX509Certificate certificate,
            ref SBX509.TSBCertificateValidity validity,
            ref int reason
        ) {
            if ( !( sender is SBSimpleSSL.TElCustomSimpleSSLClient ) ) {
                return;
            }
            SBSimpleSSL.TElCustomSimpleSSLClient client = sender as SBSimpleSSL.TElCustomSimpleSSLClient;
            this.fdf.H = client.ConnectionInfo.ClientAuthRequested;
            if ( ( ( ( certificate.Chain != null )&& ( certificate.Chain[0].Equals( certificate ) ) )|| ( !( certificate.Chain != null ) ) ) ) {
                xxk.u( certificate, this.fdd, true );
                // The starting decision is the validity passed in. FireTLSCertValidate can flip it
                // either way through the holder.
                bool accept = ( validity == SBX509.TSBCertificateValidity.cvOk );
                bool[] acceptRef = Lf.jx( accept );
                if ( this.events != null ) {
                    this.events.FireTLSCertValidate( client.RemoteHost, client.RemoteIP, acceptRef );
                }
                if ( Lf.jK( acceptRef ) ) {
                    validity = SBX509.TSBCertificateValidity.cvOk;
                    // fde is rebuilt for each accepted certificate: filled from fdc through xxk.e
                    // when fdc is set, otherwise emptied.
                    if ( this.fdc != null ) {
                        xxk.e( this.fdc, this.fde, true );
                    }
                    else {
                        this.fde.Clear();
                    }
                    client.ClientCertStorage = this.fde;
                }
                else {
                    validity = SBX509.TSBCertificateValidity.cvInvalid;
                }
            }
            else {
                validity = SBX509.TSBCertificateValidity.cvOk;
            }
        }

        /// <summary>
        /// Stores the server reply. The output stream is read in full from position 0 and decoded
        /// as UTF-8. The text is passed to xxo.e together with whether cP() is 4, and saved into
        /// fcd, base64-encoded when fcf is 2.
        /// </summary>
        protected void R(
            System.IO.Stream output
        ) {
            byte[] bytes = null;
            output.Position = 0L;
            bytes = Lf.i( bytes, ( (int)( output.Length ) ) );
            output.Read( bytes, 0, ( ( bytes == null ) ? 0 : bytes.Length ) );
            string response = SBStrUtils.__Global.UTF8ToStr( bytes );
            xxo.e( response, ( ( (int)this.s.cP() ) == 4 ) );
            if ( this.fcf == 2 ) {
                this.fcd = SBEncoding.__Global.Base64EncodeString( response, false );
            }
            else {
                this.fcd = response;
            }
        }

        /// <summary>
        /// Obtains a signature from the host. Without an events owner, or when cP() is 1, it
        /// returns Lf.d() at once. Otherwise the data is encoded by Lf.b, and for cP() 3 or 4
        /// wrapped by xxx.I with s, bp and by+bX. It is sent through y, and for 3 or 4 the answer
        /// is unwrapped by xxx.j before Lf.PL converts it. Any exception on the way yields Lf.d()
        /// instead of propagating.
        /// </summary>
        protected byte[] t(
            long id,
            byte[] data
        ) {
            byte[] signature;
            if ( ( ( this.events == null )|| ( ( (int)this.s.cP() ) == 1 ) ) ) {
                signature = Lf.d();
                return signature;
            }
            try {
                string encodedData;
                if ( ( ( ( (int)this.s.cP() ) == 3 )|| ( ( (int)this.s.cP() ) == 4 ) ) ) {
                    encodedData = xxx.I( this.s, "", this.bp, this.by+ this.bX, Lf.b( data, 0, ( ( data == null ) ? 0 : data.Length ) ) );
                }
                else {
                    encodedData = Lf.b( data, 0, ( ( data == null ) ? 0 : data.Length ) );
                }
                string[] signatureRef = Lf.jE( "" );
                this.y( id, "", this.bp, this.by+ this.bX, encodedData, signatureRef );
                if ( ( ( ( (int)this.s.cP() ) == 3 )|| ( ( (int)this.s.cP() ) == 4 ) ) ) {
                    signature = Lf.PL( xxx.j( this.s, Lf.jq( signatureRef ) ) );
                }
                else {
                    signature = Lf.PL( Lf.jq( signatureRef ) );
                }
            }
            catch (Exception) {
                signature = Lf.d();
            }
            return signature;
        }

        /// <summary>
        /// Hook for handling a whole request elsewhere; it does nothing here. gT calls it with "DC
        /// sign", the criteria text and the original fcc, and treats an empty response as not
        /// handled.
        /// </summary>
        protected virtual void Q(
            string operation,
            string keyId,
            string criteria,
            string request,
            string[] response
        ) {
        }

        /// <summary>
        /// Default sends the sign request to the host with an empty fourth argument. The host
        /// writes its answer into the holder that t reads.
        /// </summary>
        protected virtual void y(
            long id,
            string keyId,
            string hashAlgorithm,
            string pars,
            string data,
            string[] signature
        ) {
            if ( this.events != null ) {
                this.events.FireExternalSign( keyId, hashAlgorithm, pars, "", data, signature );
            }
        }

        /// <summary>
        /// Hook for supplying new certificate criteria when none matched; it does nothing here.
        /// After it returns, gT copies the five holders into T, fch, fci, fcj and fcn.
        /// </summary>
        protected virtual void r(
            string[] commonName,
            string[] keyId,
            string[] keyUsage,
            string[] fingerprint,
            string[] storeType
        ) {
        }

        /// <summary>
        /// Records the key ID before asking the host, so d and U can report it even if no secret is
        /// found afterwards.
        /// </summary>
        protected virtual void mP(
            string keyId,
            string[] keySecret
        ) {
            this.v = keyId;
            if ( this.events != null ) {
                this.events.FireKeySecretNeeded( keyId, keySecret );
            }
        }

        /// <summary>
        /// Receives the value of the "neocps" parameter. The default forwards it to the host as
        /// custom parameters.
        /// </summary>
        protected virtual void mz(
            string parameters
        ) {
            if ( this.events != null ) {
                this.events.FireCustomParametersReceived( parameters );
            }
        }

        /// <summary>
        /// Reports a received request parameter other than neocps, by name and value.
        /// </summary>
        protected virtual void mD(
            string name,
            string value
        ) {
            if ( this.events != null ) {
                this.events.FireParameterReceived( name, value );
            }
        }

        /// <summary>
        /// Called from d before signing. d copies the host's value in the proceed holder back into
        /// proceed.
        /// </summary>
        protected virtual void m(
            int operation,
            string hashAlgorithm,
            byte[] hash,
            string keyId,
            string pars,
            string data,
            bool[] proceed
        ) {
            if ( this.events != null ) {
                this.events.FireSignRequest( operation, hashAlgorithm, hash, keyId, pars, data, proceed );
            }
        }

        /// <summary>
        /// Called from U after signing, with the same values as m except that the signature
        /// replaces the proceed holder.
        /// </summary>
        protected virtual void F(
            int operation,
            string hashAlgorithm,
            byte[] hash,
            string keyId,
            string pars,
            string data,
            byte[] signature
        ) {
            if ( this.events != null ) {
                this.events.FireSignRequestCompleted( operation, hashAlgorithm, hash, keyId, pars, data, signature );
            }
        }

        /// <summary>
        /// Password prompt hook used by G. This default leaves both holders untouched, so G keeps
        /// the initial empty password and no cancel unless an override fills them.
        /// </summary>
        protected virtual void I(
            string prompt,
            string target,
            string[] password,
            bool[] cancel
        ) {
        }

        /// <summary>
        /// Forwards an error code and description to the host when an events owner exists.
        /// </summary>
        protected virtual void mv(
            int code,
            string description
        ) {
            if ( this.events != null ) {
                this.events.FireError( code, description );
            }
        }

        /// <summary>
        /// Forwards a named notification with details to the host when an events owner exists.
        /// </summary>
        protected virtual void mL(
            string name,
            string details
        ) {
            if ( this.events != null ) {
                this.events.FireNotification( name, details );
            }
        }

        /// <summary>
        /// Prepares an Mq timestamp client before a request. It notifies the host with
        /// "BeforeTimestamp", passes L to U, and passes bC to client.d unless Lf.j returns true for
        /// it. When client.U() returns true, fdf is reset through Uc. The client's HTTPS client
        /// then gets AutoValidateCertificates, is passed to tu.K with fcy, fcx and fcz, and goes to
        /// FL.
        /// </summary>
        protected void o(
            object sender
        ) {
            if ( !( sender is Mq ) ) {
                return;
            }
            Mq client = sender as Mq;
            if ( this.events != null ) {
                this.events.FireNotification( "BeforeTimestamp", "" );
            }
            client.U( this.L );
            if ( !( Lf.j( this.bC ) ) ) {
                client.d( this.bC );
            }
            // Assigned in both branches, so a policy from an earlier request on the same client is
            // replaced by an empty array when bf no longer applies.
            if ( !( Lf.j( this.bf ) ) ) {
                client.ReqPolicy = SBStrUtils.__Global.StrToOID( this.bf );
            }
            else {
                client.ReqPolicy = SBUtils.__Global.EmptyArray();
            }
            if ( client.U() ) {
                this.fdf.Uc();
                SBHTTPSClient.TElHTTPSClient httpsClient = client.K();
                httpsClient.AutoValidateCertificates = true;
                tu.K( httpsClient, this.fcy, this.fcx, this.fcz );
                this.FL( httpsClient );
            }
        }

        /// <summary>
        /// Called first in the constructor, before any field is set up. It keeps owner as the event
        /// sink only when it is an xpA; any other owner leaves events null.
        /// </summary>
        protected virtual void mx(
            object owner,
            object parameter
        ) {
            if ( owner is xpA ) {
                this.events = (xpA)owner;
            }
        }

        /// <summary>
        /// Returns a setting by name, formatted through the FQ overloads of the Fs() helper.
        /// Strings, the RequireDefinedSignCert bool and TspAttemptCount (as a long) each use their
        /// own overload. The four TLS names read from fdf. Names not listed here go to the base
        /// class.
        /// </summary>
        protected override string mJ(
            string name
        ) {
            if ( Lf.b( name, "DataURL" ) ) {
                return this.Fs().FQ( this.fbr );
            }
            if ( Lf.b( name, "GoURL" ) ) {
                return this.Fs().FQ( this.fbs );
            }
            if ( Lf.b( name, "SessionID" ) ) {
                return this.Fs().FQ( this.fbt );
            }
            if ( Lf.b( name, "TokenName" ) ) {
                return this.Fs().FQ( this.fbu );
            }
            if ( Lf.b( name, "TokensLibraries" ) ) {
                return this.Fs().FQ( this.H );
            }
            if ( Lf.b( name, "RequireDefinedSignCert" ) ) {
                return this.Fs().FQ( this.fbm );
            }
            if ( Lf.b( name, "SchemeParams" ) ) {
                return this.Fs().FQ( this.fcq );
            }
            if ( Lf.b( name, "FingerprintAlgorithm" ) ) {
                return this.Fs().FQ( this.bA );
            }
            if ( Lf.b( name, "TspHashAlgorithm" ) ) {
                return this.Fs().FQ( this.bH );
            }
            if ( Lf.b( name, "TspReqPolicy" ) ) {
                return this.Fs().FQ( this.bf );
            }
            if ( Lf.b( name, "TspAttemptCount" ) ) {
                return this.Fs().FQ( (long)( this.L ) );
            }
            if ( Lf.b( name, "PolicyID" ) ) {
                return this.Fs().FQ( this.fcr );
            }
            if ( Lf.b( name, "PolicyHash" ) ) {
                return this.Fs().FQ( this.bl );
            }
            if ( Lf.b( name, "PolicyHashAlgorithm" ) ) {
                return this.Fs().FQ( this.z );
            }
            if ( Lf.b( name, "PolicyURI" ) ) {
                return this.Fs().FQ( this.bb );
            }
            if ( Lf.b( name, "TLSClientAuthRequested" ) ) {
                return this.Fs().FQ( this.fdf.NU() );
            }
            if ( Lf.b( name, "TLSValidationLog" ) ) {
                return this.Fs().FQ( this.fdf.NN() );
            }
            if ( Lf.b( name, "TLSChainValidationResult" ) ) {
                return this.Fs().FQ( (long)( this.fdf.NT() ) );
            }
            if ( Lf.b( name, "TLSChainValidationDetails" ) ) {
                return this.Fs().FQ( (long)( this.fdf.Nd() ) );
            }
            return base.mJ( name );
        }

        /// <summary>
        /// Writes a setting by name. Only the names handled here are writable at this level:
        /// RequireDefinedSignCert through Fs().b with default false, TspAttemptCount through
        /// Fs().Y, and the rest through Fs().d. Names readable only through mJ, such as DataURL or
        /// the TLS values, and unknown names go to base.E.
        /// </summary>
        protected override void E(
            string name,
            string value
        ) {
            if ( Lf.b( name, "RequireDefinedSignCert" ) ) {
                this.fbm = this.Fs().b( value, false );
            }
            else {
                if ( Lf.b( name, "SchemeParams" ) ) {
                    this.fcq = this.Fs().d( value );
                }
                else {
                    if ( Lf.b( name, "FingerprintAlgorithm" ) ) {
                        this.bA = this.Fs().d( value );
                    }
                    else {
                        if ( Lf.b( name, "TspHashAlgorithm" ) ) {
                            this.bH = this.Fs().d( value );
                        }
                        else {
                            if ( Lf.b( name, "TspReqPolicy" ) ) {
                                this.bf = this.Fs().d( value );
                            }
                            else {
                                if ( Lf.b( name, "TspAttemptCount" ) ) {
                                    this.L = this.Fs().Y( value );
                                }
                                else {
                                    if ( Lf.b( name, "PolicyID" ) ) {
                                        this.fcr = this.Fs().d( value );
                                    }
                                    else {
                                        if ( Lf.b( name, "PolicyHash" ) ) {
                                            this.bl = this.Fs().d( value );
                                        }
                                        else {
                                            if ( Lf.b( name, "PolicyHashAlgorithm" ) ) {
                                                this.z = this.Fs().d( value );
                                            }
                                            else {
                                                if ( Lf.b( name, "PolicyURI" ) ) {
                                                    this.bb = this.Fs().d( value );
                                                }
                                                else {
                                                    base.E( name, value );
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The base reset runs first, then ResetState, so this class's components are rebuilt after
        /// whatever the base class resets.
        /// </summary>
        protected override void Fu(
        ) {
            base.Fu(  );
            this.ResetState(
             );
        }

        /// <summary>
        /// h/b and C/S read and write KeyID and KeySecret on the PSK handler l directly. ResetState
        /// replaces l, so these values must be set after any reset.
        /// </summary>
        public string h(
        ) {
            return this.l.KeyID;
        }

        public void b(
            string keyId
        ) {
            this.l.KeyID = keyId;
        }

        public string C(
        ) {
            return this.l.KeySecret;
        }

        public void S(
            string keySecret
        ) {
            this.l.KeySecret = keySecret;
        }

        /// <summary>
        /// Accessors for the storage location fbq that i() parses when gT processes a request.
        /// </summary>
        public string p(
        ) {
            return this.fbq;
        }

        public void X(
            string location
        ) {
            this.fbq = location;
        }

        /// <summary>
        /// Accessors for the request input fcc, the reply fcd (readable only), and the encodings
        /// fce and fcf, where gT and R(Stream) treat 2 as base64.
        /// </summary>
        public string b(
        ) {
            return this.fcc;
        }

        public void f(
            string request
        ) {
            this.fcc = request;
        }

        public string q(
        ) {
            return this.fcd;
        }

        public int f(
        ) {
            return this.fce;
        }

        public void e(
            int encoding
        ) {
            this.fce = encoding;
        }

        public int j(
        ) {
            return this.fcf;
        }

        public void n(
            int encoding
        ) {
            this.fcf = encoding;
        }

        public xDv K(
        ) {
            return this.fbv;
        }

        /// <summary>
        /// Replaces the signing certificate. The current fbv goes through Lf.W first. For a
        /// non-null argument, a new xDv receives a clone of the argument's certificate made with
        /// Clone(..., true), so later changes to the caller's object are not seen here. For null,
        /// nothing new is installed.
        /// </summary>
        public void U(
            xDv certificate
        ) {
            object disposed = (object)this.fbv;
            Lf.W(ref disposed);
            this.fbv = (xDv)disposed;
            if ( certificate != null ) {
                this.fbv = new xDv();
                certificate.pD().Clone( (SBX509.TElX509Certificate)( this.fbv.pD() ), true );
            }
        }

        public xDG Z(
        ) {
            return this.fbx;
        }

        /// <summary>
        /// Sets the extra certificates that q adds to a memory storage. A different non-null
        /// collection is copied into fbw through mE, and fbx points at fbw. Null empties fbw and
        /// sets fbx to null. Passing fbx or fbw itself changes nothing, so after Z(null), calling
        /// Z(Z()) keeps fbx null.
        /// </summary>
        public void Z(
            xDG certificates
        ) {
            if ( ( ( ( certificates != this.fbx ) )&& ( ( certificates != this.fbw ) ) ) ) {
                if ( certificates != null ) {
                    this.fbw.mE( certificates );
                    this.fbx = this.fbw;
                }
                else {
                    this.fbw.Clear();
                    this.fbx = null;
                }
            }
        }

        public xDL ge(
        ) {
            return this.s;
        }

        public string gg(
        ) {
            return this.fcp;
        }

        public void cP(
            string value
        ) {
            this.fcp = value;
        }

        public int gw(
        ) {
            return this.fcv;
        }

        /// <summary>
        /// Option bits as described at fcv. They are read when gT and the callbacks run, so a
        /// change applies from the next request.
        /// </summary>
        public void cc(
            int flags
        ) {
            this.fcv = flags;
        }

        public string gi(
        ) {
            return this.bC;
        }

        /// <summary>
        /// Default timestamp URL used by o, n and the timestamp client setup.
        /// </summary>
        public void cm(
            string url
        ) {
            this.bC = url;
        }

        public string gM(
        ) {
            return this.fcg;
        }

        /// <summary>
        /// Signing time text for CMS requests, converted by Lf.C in d when non-empty.
        /// </summary>
        public void cd(
            string signingTime
        ) {
            this.fcg = signingTime;
        }

        public WA gu(
        ) {
            return this.fcx;
        }

        public rD gD(
        ) {
            return this.fcy;
        }

        public Wr gA(
        ) {
            return this.fcz;
        }

        public xDG gX(
        ) {
            return this.fdc;
        }

        /// <summary>
        /// Same pattern as Z for the TLS client certificates: a new collection is copied into fdb
        /// and fdc points at fdb, while null clears fdb and nulls fdc. Unlike Z, the argument is
        /// compared only with fdc.
        /// </summary>
        public void cA(
            xDG certificates
        ) {
            if ( ( certificates != this.fdc ) ) {
                if ( certificates != null ) {
                    this.fdb.mE( certificates );
                    this.fdc = this.fdb;
                }
                else {
                    this.fdb.Clear();
                    this.fdc = null;
                }
            }
        }

        public xDG gn(
        ) {
            return this.fdd;
        }

        /// <summary>
        /// mx runs first so events is set. The component fields are nulled so ResetState skips
        /// their release branches. The collections and fcx, fcy and fcz are created before
        /// ResetState because it clears them and builds fda from them. ResetState then builds the
        /// server components.
        /// </summary>
        public xpJ(
            object owner,
            object parameter
        ) : base(owner, parameter) {
            this.mx( owner, parameter );
            this.fbf = null;
            this.fbg = null;
            this.l = null;
            this.fbh = null;
            this.fbi = null;
            this.fcw = null;
            // fbx and fdc start as aliases of their backing collections fbw and fdb, so the first
            // Z or cA call with a new collection copies into those same objects.
            this.fbw = new xDG();
            this.fbx = this.fbw;
            this.s = new xDL();
            this.fcx = new WA();
            this.fcy = new rD();
            this.fcz = new Wr();
            this.fda = null;
            this.fdb = new xDG();
            this.fdc = this.fdb;
            this.fdd = new xDG();
            this.fde = new SBCustomCertStorage.TElMemoryCertStorage((SBBaseClasses.TSBComponentBase)null);
            this.fdf = new zb();
            this.fbk = null;
            this.fbl = null;
            this.ResetState(
            );
        }

        /// <summary>
        /// Tears the object down. The four handlers go through Lf.W before the server fbf, followed
        /// by fbv, the collections, fcw, fda, the TLS state and fcx, fcy and fcz. M and X then
        /// release any storages, and the base FT runs last.
        /// </summary>
        public override void FT(
        ) {
            object disposed = this.fbg;
            Lf.W(ref disposed);
            this.fbg = (SBDCServer.TElDCServerPKCS1RequestSignatureHandler)disposed;
            disposed = this.l;
            Lf.W(ref disposed);
            this.l = (SBDCServer.TElDCServerPSKRequestSignatureHandler)disposed;
            disposed = this.fbh;
            Lf.W(ref disposed);
            this.fbh = (SBDCPKI.TElDCX509SignOperationHandler)disposed;
            disposed = this.fbi;
            Lf.W(ref disposed);
            this.fbi = (SBDCCMS.TElDCCMSSignOperationHandler)disposed;
            disposed = this.fbf;
            Lf.W(ref disposed);
            this.fbf = (SBDCServer.TElDCStandardServer)disposed;
            disposed = this.fbv;
            Lf.W(ref disposed);
            this.fbv = (xDv)disposed;
            disposed = this.fbw;
            Lf.W(ref disposed);
            this.fbw = (xDG)disposed;
            disposed = this.s;
            Lf.W(ref disposed);
            this.s = (xDL)disposed;
            disposed = this.fcw;
            Lf.W(ref disposed);
            this.fcw = (Mq)disposed;
            disposed = this.fda;
            Lf.W(ref disposed);
            this.fda = (xDW)disposed;
            disposed = this.fdb;
            Lf.W(ref disposed);
            this.fdb = (xDG)disposed;
            disposed = this.fdd;
            Lf.W(ref disposed);
            this.fdd = (xDG)disposed;
            disposed = this.fde;
            Lf.W(ref disposed);
            this.fde = (SBCustomCertStorage.TElMemoryCertStorage)disposed;
            disposed = this.fdf;
            Lf.W(ref disposed);
            this.fdf = (zb)disposed;
            disposed = this.fcx;
            Lf.W(ref disposed);
            this.fcx = (WA)disposed;
            disposed = this.fcy;
            Lf.W(ref disposed);
            this.fcy = (rD)disposed;
            disposed = this.fcz;
            Lf.W(ref disposed);
            this.fcz = (Wr)disposed;
            this.M(
             );
            this.X(
             );
            base.FT(  );
        }

        /// <summary>
        /// Processes the request in fcc and leaves the reply in fcd. It decodes and trims the
        /// input, detects JSON, applies xxo.d and resets per-request signing state. It sets
        /// remote-signing mode from s, runs BeginProcess, resets criteria from presets, opens the
        /// storage with i(), pushes storage and criteria, and runs EndProcess. When neither handler
        /// found a signing certificate, the fallback below runs. Any exception in the body is
        /// passed to rI.W.
        /// </summary>
        public void gT(
        ) {
            if ( SBStrUtils.__Global.StringIsEmpty( this.fcc ) ) {
                Lf.G(17825793, "No input data");
            }
            // Cleared so a key ID from the previous request is not reported by d or U.
            this.v = "";
            try {
                string request;
                if ( ( ( (int)this.fce ) == 2 ) ) {
                    request = SBStrUtils.__Global.StringTrim( SBEncoding.__Global.Base64DecodeString( this.fcc ) );
                }
                else {
                    request = SBStrUtils.__Global.StringTrim( this.fcc );
                }
                bool isJson = false;
                // JSON is recognized only by a leading '{' after trimming; anything else is opened
                // with the XML encoding.
                if ( SBStrUtils.__Global.StringStartsWith( request, "{" ) ) {
                    isJson = true;
                }
                request = xxo.d( request, isJson );
                byte[] requestBytes = SBStrUtils.__Global.StrToUTF8( request );
                // Per-request signing state is cleared before BeginProcess, so the handler
                // callbacks start from empty bp, by and bX, cleared PSS flags and remote mode off.
                this.bp = "";
                this.by = "";
                this.bX = "";
                this.fcs = false;
                this.fct = false;
                this.fcu = false;
                this.fbh.RemoteSigningMode = false;
                this.fbi.RemoteSigningMode = false;
                // When cP() is 2, both handlers sign remotely and fcu is set, which lets R
                // recompute PSS parameters. A cS() of 1 also selects rstCMS for the CMS handler.
                if ( ( ( (int)this.s.cP() ) == 2 ) ) {
                    this.fcu = true;
                    this.fbh.RemoteSigningMode = true;
                    this.fbi.RemoteSigningMode = true;
                    if ( ( ( (int)this.s.cS() ) == 1 ) ) {
                        this.fbi.RemoteSigningParams.SignatureType = SBPublicKeyCrypto.TSBRemoteSignatureType.rstCMS;
                    }
                }
                // Bit 1 of fcv lifts the request-signature requirement for this request only; the
                // next request evaluates it again.
                this.fbf.SecurityParameters.RequireSignature = !( ( this.fcv & 1)!= 0 );
                System.IO.Stream input = new System.IO.MemoryStream();
                System.IO.Stream output = new System.IO.MemoryStream();
                bool noSigningCert;
                object disposed;
                try {
                    input.Write( requestBytes, 0, ( ( requestBytes == null ) ? 0 : requestBytes.Length ) );
                    input.Position = 0L;
                    if ( isJson ) {
                        this.fbj = this.fbf.BeginProcess( input, SBDCJSONEnc.__Global.DCJSONEncoding() );
                    }
                    else {
                        this.fbj = this.fbf.BeginProcess( input, SBDCXMLEnc.__Global.DCXMLEncoding() );
                    }
                    // fcn is cleared here and may take the preset fco. A storage opened
                    // successfully by i() overwrites it with its own store type.
                    this.T = SBStrUtils.__Global.EmptyString;
                    this.fci = SBStrUtils.__Global.EmptyString;
                    this.fch = SBStrUtils.__Global.EmptyString;
                    this.fcj = SBStrUtils.__Global.EmptyString;
                    this.fcn = SBStrUtils.__Global.EmptyString;
                    if ( !( SBStrUtils.__Global.StringIsEmpty( this.fck ) ) ) {
                        this.T = this.fck;
                    }
                    if ( !( SBStrUtils.__Global.StringIsEmpty( this.fcl ) ) ) {
                        this.fci = this.fcl;
                    }
                    if ( !( SBStrUtils.__Global.StringIsEmpty( this.w ) ) ) {
                        this.fch = this.w;
                    }
                    if ( !( SBStrUtils.__Global.StringIsEmpty( this.fcm ) ) ) {
                        this.fcj = this.fcm;
                    }
                    if ( !( SBStrUtils.__Global.StringIsEmpty( this.fco ) ) ) {
                        this.fcn = this.fco;
                    }
                    this.i(
                     );
                    // The inner finally calls M, so the storage and any PKCS#11 provider opened by
                    // i() are released after every outcome, including the fallback passes.
                    try {
                        this.yx(
                         );
                        this.n(
                         );
                        // The output encoding is JSON only when cP() is 4, whether or not the
                        // input was JSON.
                        if ( ( ( (int)this.s.cP() ) == 4 ) ) {
                            this.fbf.EndProcess( this.fbj, output, SBDCJSONEnc.__Global.DCJSONEncoding() );
                        }
                        else {
                            this.fbf.EndProcess( this.fbj, output, SBDCXMLEnc.__Global.DCXMLEncoding() );
                        }
                        // NoSigningCertificate from either handler counts as no certificate found.
                        noSigningCert = ( ( this.fbh.NoSigningCertificate )|| ( this.fbi.NoSigningCertificate ) );
                        // With any preset criterion, a missing certificate is passed to Lf.G
                        // before the fallback is considered.
                        if ( ( this.HasCertificateCriteria(
                         ) )&& ( noSigningCert ) ) {
                            Lf.G(17825802, "Signing certificate not found");
                        }
                        // Fallback. The first output is put through Lf.W and replaced with an
                        // empty stream. The host supplies new criteria through r(), and they are
                        // pushed into the handlers. The storage opened by i() is not reopened, so
                        // the store type from r() only reaches the criteria text.
                        if ( ( ( noSigningCert )&& ( this.events != null ) ) ) {
                            disposed = output;
                            Lf.W(ref disposed);
                            output = (System.IO.Stream)disposed;
                            output = new System.IO.MemoryStream();
                            string[] commonName = Lf.jE( "" );
                            string[] keyId = Lf.jE( "" );
                            string[] keyUsage = Lf.jE( "" );
                            string[] fingerprint = Lf.jE( "" );
                            string[] storeType = Lf.jE( "" );
                            this.r( commonName, keyId, keyUsage, fingerprint, storeType );
                            this.T = Lf.jq( commonName );
                            this.fci = Lf.jq( keyUsage );
                            this.fch = Lf.jq( keyId );
                            this.fcj = Lf.jq( fingerprint );
                            this.fcn = Lf.jq( storeType );
                            this.yx(
                             );
                            this.n(
                             );
                            // When the open storage has a certificate with a private key matching
                            // the new criteria, EndProcess runs again on the same request and its
                            // output becomes fcd.
                            if ( this.R(
                             ) ) {
                                if ( ( ( (int)this.s.cP() ) == 4 ) ) {
                                    this.fbf.EndProcess( this.fbj, output, SBDCJSONEnc.__Global.DCJSONEncoding() );
                                }
                                else {
                                    this.fbf.EndProcess( this.fbj, output, SBDCXMLEnc.__Global.DCXMLEncoding() );
                                }
                                this.R( output );
                            }
                            else {
                                // For cP() 0 or 1, the missing certificate is passed to Lf.G
                                // before Q is tried.
                                if ( ( ( (int)this.s.cP() ) == 0 )|| ( ( (int)this.s.cP() ) == 1 ) ) {
                                    Lf.G(17825802, "Signing certificate not found");
                                }
                                string criteria = this.BuildCertificateCriteria(
                                 );
                                string[] response = Lf.jE( "" );
                                // A non-empty response from Q is used as fcd as it stands, and no
                                // further EndProcess runs.
                                this.Q( "DC sign", "", criteria, this.fcc, response );
                                this.fcd = Lf.jq( response );
                                // Otherwise a remote-signing pass runs. Signing state is cleared,
                                // both handlers switch to remote mode with fcu set, and
                                // ExternalHashCalculation comes from s.cy(). EndProcess then runs
                                // again so c and t can get the signature from the host.
                                if ( ( ( ( this.fcd == null ) ? 0 : this.fcd.Length ) == 0 ) ) {
                                    this.bp = "";
                                    this.by = "";
                                    this.bX = "";
                                    this.fcs = false;
                                    this.fct = false;
                                    this.fcu = true;
                                    this.fbh.RemoteSigningMode = true;
                                    this.fbi.RemoteSigningMode = true;
                                    this.fbi.RemoteSigningParams.ExternalHashCalculation = this.s.cy(
                                     );
                                    if ( ( ( (int)this.s.cP() ) == 4 ) ) {
                                        this.fbf.EndProcess( this.fbj, output, SBDCJSONEnc.__Global.DCJSONEncoding() );
                                    }
                                    else {
                                        this.fbf.EndProcess( this.fbj, output, SBDCXMLEnc.__Global.DCXMLEncoding() );
                                    }
                                    this.R( output );
                                }
                                // If neither Q nor the remote pass filled fcd, "External signing
                                // failed" goes to Lf.G.
                                if ( ( ( ( this.fcd == null ) ? 0 : this.fcd.Length ) == 0 ) ) {
                                    Lf.G(17825802, "External signing failed");
                                }
                            }
                        }
                        else {
                            // Normal path: the first EndProcess output becomes fcd through
                            // R(Stream).
                            this.R( output );
                        }
                    }
                    finally {
                        this.M(
                         );
                    }
                }
                finally {
                    // Input, output and the request go through Lf.W whether processing succeeded
                    // or not, and fbj is written back with what Lf.W left.
                    disposed = input;
                    Lf.W(ref disposed);
                    input = (System.IO.Stream)disposed;
                    disposed = output;
                    Lf.W(ref disposed);
                    output = (System.IO.Stream)disposed;
                    disposed = this.fbj;
                    Lf.W(ref disposed);
                    this.fbj = (SBDCServer.TElDCServerRequest)disposed;
                }
            }
            catch (Exception ex) {
                // Any exception from the body is passed to rI.W with a single message, so callers
                // see the same message for decoding, storage and signing failures.
                rI.W( ex, "Failed to process the request" );
            }
        }

        /// <summary>
        /// Returns the shared Sh instance P, which mJ and E use to format and parse setting values.
        /// </summary>
        public override LJ.kC Fs(
        ) {
            return xpJ.Sh.P;
        }

        /// <summary>
        /// Builds the criteria text passed to Q. It holds five "Name=value" entries in the order
        /// CN, KeyUsage, KeyID, Fingerprint, StoreType, joined by the list's Text, with empty
        /// values kept. For example, T "Signer" and fcn "system" give "CN=Signer", "KeyUsage=",
        /// "KeyID=", "Fingerprint=" and "StoreType=system". The list goes through Lf.W after Text
        /// is read.
        /// </summary>
        private string BuildCertificateCriteria(
        ) {
            SBStringList.TElStringList lines = new SBStringList.TElStringList();
            try {
                lines.Add( "CN="+ this.T );
                lines.Add( "KeyUsage="+ this.fci );
                lines.Add( "KeyID="+ this.fch );
                lines.Add( "Fingerprint="+ this.fcj );
                lines.Add( "StoreType="+ this.fcn );
                return lines.Text;
            }
            finally {
                object disposed = lines;
                Lf.W(ref disposed);
                lines = (SBStringList.TElStringList)disposed;
            }
        }

        /// <summary>
        /// True when any preset criterion (fck, fcl, w, fcm or fco) is non-empty. The per-request
        /// copies T, fci, fch, fcj and fcn are not consulted.
        /// </summary>
        private bool HasCertificateCriteria(
        ) {
            return
                ( !( SBStrUtils.__Global.StringIsEmpty( this.fck ) ) )|| ( !( SBStrUtils.__Global.StringIsEmpty( this.fcl ) ) )|| ( !( SBStrUtils.__Global.StringIsEmpty( this.w ) ) )|| ( !( SBStrUtils.__Global.StringIsEmpty( this.fcm ) ) )|| ( !( SBStrUtils.__Global.StringIsEmpty( this.fco ) ) );
        }


        /// <summary>
        /// Factory for xpJ: Fz reports the type, H constructs a new instance with the given owner
        /// and parameter, and yg and ym only call the base. The static P is the instance Fs
        /// returns.
        /// </summary>
        public class Sh : rL.ku {
            internal static readonly xpJ.Sh P = new xpJ.Sh();

            public Sh() : base() {}

            public override System.Type Fz(
            ) {
                return typeof( xpJ );
            }


            public override object H(
                object owner,
                object parameter
            ) {
                return (object)new xpJ( owner, parameter );
            }

            public override void yg(
            ) {
                base.yg(
                 );
            }

            public override void ym(
            ) {
                base.ym(
                 );
            }

        }
    }
}
