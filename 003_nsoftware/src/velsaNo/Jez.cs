/*
 * Wraps an SSH client from the SecureBlackbox-style SB units and exposes connect, execute, send,
 * receive and poll operations to an owner. Events raised by the client are forwarded to the
 * owner's ISSHClientEvents sink, if it has one. There are two modes, selected by fjr. In direct
 * mode, calls go straight to the client on the caller's thread. In background mode, Connect starts
 * a JsU worker. The loop in s() drains an outgoing byte queue and a ';'-separated list of special
 * commands, both guarded by fjw, and fills stdout and stderr buffers guarded by fjv, which the
 * Receive and Poll methods read. ResetState must run before the client is used, and a() must
 * configure each connection before it opens.
 */
namespace velsaNo
{
    #pragma warning disable 1591

    using System;
    using System.Security.Cryptography;
    using System.Windows.Forms;

    [aU("SSHClient", 1541, "")]
    public class Jez : za
    {
        /// <summary>
        /// Event sink taken from the owner in the constructor. Every Fire call is skipped while it
        /// is null.
        /// </summary>
        protected internal ISSHClientEvents u;
        /// <summary>
        /// The SSH client. ResetState rebuilds it, and every handler in this class is wired to it
        /// there.
        /// </summary>
        protected internal SBSimpleSSH.TElSimpleSSHClient fje;
        protected internal SBSSHTerm.TElTerminalInfo fjf;
        protected internal JsJ J;
        /// <summary>
        /// In-memory key storage given to the client. a() clears it and adds fjo's key when a
        /// private key has been set.
        /// </summary>
        protected internal SBSSHKeyStorage.TElSSHMemoryKeyStorage L;
        protected internal XM fjg;
        protected internal Xq K;
        protected internal Jfb I;
        protected internal JUd fjh;
        protected internal JUM fji;
        protected internal Jfe fjj;
        /// <summary>
        /// Exit status, message and signal. They are filled by the close handler P and by command
        /// completion U, and cleared in ResetState and a().
        /// </summary>
        protected internal int fjk;
        protected internal string fjl;
        protected internal string fjm;
        protected internal string fjn;
        /// <summary>
        /// Private key used for public-key authentication (fjo) and the last server host key seen
        /// during key validation (fjp).
        /// </summary>
        protected internal oX fjo;
        protected internal oX fjp;
        /// <summary>
        /// Error origin (1 remote, 0 local) and severity (2 fatal, 1 non-fatal), recorded by the
        /// error handler and readable through the ErrorOrigin and ErrorSeverity settings.
        /// </summary>
        protected internal int k;
        protected internal int fjq;
        /// <summary>
        /// fjr selects background mode. E is the working flag: it is set by Connect and cleared by
        /// f() and c().
        /// </summary>
        protected internal bool fjr;
        protected internal bool E;
        protected internal JsU fjs;
        /// <summary>
        /// Outgoing queue fjt with r bytes used; stdout buffer F with N bytes used; stderr buffer g
        /// with d bytes used. The buffers can be larger than the counts.
        /// </summary>
        protected internal byte[] fjt;
        protected internal byte[] F;
        protected internal byte[] g;
        protected internal int r;
        protected internal int N;
        protected internal int d;
        /// <summary>
        /// Pending special commands separated by ';'. s() takes one per loop iteration.
        /// </summary>
        protected internal string fju;
        /// <summary>
        /// fjv guards F, g, N and d. fjw guards fjt, r and fju. Both come from the shared resource
        /// pool and are returned in xC.
        /// </summary>
        protected internal SBSharedResource.TElSharedResource fjv;
        protected internal SBSharedResource.TElSharedResource fjw;
        /// <summary>
        /// Block size: the initial size of the three buffers and of s()'s per-chunk buffers.
        /// ResetState sets it to 65200.
        /// </summary>
        protected internal int fjx;

        /// <summary>
        /// Rebuilds the client, terminal info and wrapper objects, re-wires every event handler and
        /// returns all mode, flag and buffer state to its defaults. The constructor and xN both
        /// call it. The constructor must create L and the fjg, K, I, fjh and fjj objects first,
        /// because they are used here.
        /// </summary>
        private void ResetState()
        {
            Jez self = this;
            // Clears stored keys so a key from the previous client is not offered to the new one.
            L.Clear();
            object obj;
            if (fjf != null)
            {
                obj = fjf;
                aT.j(ref obj);
                fjf = (SBSSHTerm.TElTerminalInfo)obj;
            }
            // A fresh terminal info object is created after the old one, if any, is handed to
            // aT.j.
            fjf = new SBSSHTerm.TElTerminalInfo((System.ComponentModel.Component)(null));
            if (fje != null)
            {
                obj = fje;
                aT.j(ref obj);
                fje = (SBSimpleSSH.TElSimpleSSHClient)obj;
            }
            fje = new SBSimpleSSH.TElSimpleSSHClient();
            fje.KeyStorage = L;
            fje.TerminalInfo = fjf;
            // Handlers named f, s and e are overloads, so each event binds to the overload whose
            // signature matches its delegate type.
            fje.OnError += new SBUtils.TSBErrorEvent(s);
            fje.OnKeyValidate += new SBSSHCommon.TSSHKeyValidateEvent(b);
            fje.ObribeMexationFailed += new SBSSHCommon.TSSHAuthenticationFailedEvent(f);
            fje.ObribeMexationSuccess += new SBTypes.TNotifyEvent(this.kJ);
            fje.ObribeMexationAttempt += new SBSSHCommon.TSSHAuthenticationAttemptEvent(f);
            fje.OnBanner += new SBSSHCommon.TSSHBannerEvent(Q);
            fje.OnPasswordChangeRequest += new SBSSHCommon.TSSHPasswordChangeRequestEvent(this.e);
            fje.OnPrivateKeyNeeded += new SBSSHCommon.TSSHPrivateKeyNeededEvent(n);
            fje.ObribeMexationStart += new SBSSHCommon.TSSHAuthenticationStartEvent(s);
            fje.OnKexInitReceived += new SBSSHCommon.TSSHKexInitReceivedEvent(this.e);
            fje.OnCloseConnection += new SBUtils.TSBCloseConnectionEvent(P);
            fje.OnSendCommandRequest += new SBSSHCommon.TSSHCommandExecutionEvent(s);
            fje.OnCommandCompleted += new SBSSHCommon.TSSHCommandCompletedEvent(U);
            if (J != null)
            {
                obj = J;
                aT.j(ref obj);
                J = (JsJ)obj;
            }
            // J wraps the new client and fji is built around J. J is recreated after fje so that
            // it never refers to a discarded client.
            J = new JsJ(fje);
            if (fji != null)
            {
                obj = fji;
                aT.j(ref obj);
                fji = (JUM)obj;
            }
            fji = new JUM();
            fji.X((object)J);
            // Resets the proxy, connection, algorithm, statistics and the remaining settings
            // objects, then drops any private key via kk(null).
            fjg.kF();
            K.ki();
            I.rJ();
            fjh.OY();
            fjj.I();
            self.kk(null);
            if (fjp != null)
            {
                obj = fjp;
                aT.j(ref obj);
                fjp = (oX)obj;
            }
            // Leaves the component in direct mode, not working, with 65200-byte empty queue and
            // receive buffers and no exit information.
            fjr = false;
            E = false;
            fjx = 65200;
            fjt = new byte[fjx];
            F = new byte[fjx];
            g = new byte[fjx];
            this.r = 0;
            N = 0;
            d = 0;
            fjk = 0;
            fjl = "";
            fjm = "";
        }

        /// <summary>
        /// Statistics callback registered on fjh in the constructor. It reports the client's
        /// running byte totals and the server's close reason through the ref parameters.
        /// </summary>
        protected internal void f(object sender, ref long bytesSent, ref long bytesReceived, ref string closeReason)
        {
            bytesSent = fje.TotalBytesSent;
            bytesReceived = fje.TotalBytesReceived;
            closeReason = fje.ServerCloseReason;
        }

        /// <summary>
        /// Error handler. It records severity and origin for the ErrorSeverity and ErrorOrigin
        /// settings before the sink is told. A fatal error then goes to aT.Ed only after the Error
        /// event has fired.
        /// </summary>
        protected internal void s(object sender, int errorCode, bool fatal, bool remote)
        {
            if (fatal)
                fjq = 2;
            else
                fjq = 1;
            if (remote)
                k = 1;
            else
                k = 0;
            if (u != null)
                u.FireError(errorCode, "");
            if ( fatal )
                aT.Ed( errorCode, "SSH protocol error" );
        }

        /// <summary>
        /// Host key check. It starts from rejection (validate false). The key is accepted when it
        /// matches an entry in the trusted-keys file fjn by algorithm and SHA-1 fingerprint, or
        /// when the owner's UnknownKeyReceived handler chooses action 1 or 2. With no sink, an
        /// unknown key stays rejected.
        /// </summary>
        protected internal void b(object sender, SBSSHKeyStorage.TElSSHKey key, ref bool validate)
        {
            Jez self = this;
            validate = false;
            if (fjp == null)
                fjp = new oX();
            // Keeps the server's key in fjp, readable through G(), and records its SHA-256
            // fingerprint and bit size in fjh before any decision is made.
            fjp.U(key);
            fjh.OJ(key.FingerprintSHA256String);
            fjh.Of(key.Bits);
            SBSSHKeyStorage.TElSSHMemoryKeyStorage trustedKeys = new SBSSHKeyStorage.TElSSHMemoryKeyStorage((System.ComponentModel.Component)(null));
            try
            {
                bool found = false;
                // A trusted-keys file is read only when a path is set and the file exists.
                // Otherwise the list stays empty and every key is unknown.
                if (!SBStrUtils.__Global.StringIsEmpty(fjn) && System.IO.File.Exists(fjn))
                {
                    try
                    {
                        trustedKeys.LoadPublic(fjn);
                    }
                    catch (System.Exception)
                    {
                        aT.Ed(34603009, "Failed to loaded the trusted keys");
                    }
                }
                // Linear search. For example, Count 3 gives last 2, which is raised to 3, so
                // indexes 0, 1 and 2 are checked. Count 0 gives last -1, so the loop is skipped.
                int last = trustedKeys.Count - 1;
                int index = 0;
                if (index <= last)
                {
                    last++;
                    do
                    {
                        // Matching uses the SHA-1 fingerprint, while the events report the SHA-256
                        // fingerprint.
                        if (trustedKeys[index].Algorithm == key.Algorithm && SBStrUtils.__Global.StringEquals(trustedKeys[index].FingerprintSHA1String, key.FingerprintSHA1String))
                        {
                            found = true;
                            break;
                        }
                        index++;
                    }
                    while (index != last);
                }
                if (found)
                {
                    if (u != null)
                        u.FireKnownKeyReceived(XJ.U(key.Algorithm), key.Bits, key.FingerprintSHA256String);
                    validate = true;
                }
                else if (u != null)
                {
                    int action;
                    // The default action offered to the handler is 1 when I's uB() is true and 3
                    // otherwise. The handler's choice is read back from actionRef afterwards.
                    if (self.a().uB())
                        action = 1;
                    else
                        action = 3;
                    int[] actionRef = aT.z(action);
                    u.FireUnknownKeyReceived(XJ.U(key.Algorithm), key.Bits, key.FingerprintSHA256String, actionRef);
                    action = aT.qa(actionRef);
                    switch (action)
                    {
                        case 1:
                        {
                            validate = true;
                            break;
                        }
                        // Action 2 accepts the key and, when a file path is set, appends the key
                        // with an empty comment and rewrites the file. Without a path, the key is
                        // accepted only for this connection.
                        case 2:
                        {
                            if (!SBStrUtils.__Global.StringIsEmpty(fjn))
                            {
                                trustedKeys.Add(key);
                                trustedKeys[trustedKeys.Count - 1].Comment = "";
                                trustedKeys.SavePublic(fjn);
                            }
                            validate = true;
                            break;
                        }
                    }
                }
            }
            finally
            {
                // The temporary key list goes to aT.j in finally, so this also happens when
                // loading or saving throws.
                object obj = trustedKeys;
                aT.j(ref obj);
                trustedKeys = (SBSSHKeyStorage.TElSSHMemoryKeyStorage)obj;
            }
        }

        protected internal void f(object sender, int authType)
        {
            if (u != null)
                u.FireAuthFailed(authType);
        }

        protected internal void kJ(object sender)
        {
            if (u != null)
                u.FireAuthSucceeded();
        }

        /// <summary>
        /// On an attempt with auth type 2, the bit that a() sets when fjo holds a key, three values
        /// from fjo are copied into the statistics object before AuthAttempt fires.
        /// </summary>
        protected internal void f(object sender, int authType, object authParam)
        {
            if (authType == 2 && fjo != null)
            {
                fjh.OD(fjo.qS());
                fjh.On(fjo.qy());
                fjh.OY(fjo.qV());
            }
            if (u != null)
                u.FireAuthAttempt(authType);
        }

        protected internal void Q(object sender, byte[] text, byte[] language)
        {
            if (u != null)
                u.FireBanner(text, language);
        }

        /// <summary>
        /// The new password and cancel flag are passed to the sink in array form and read back
        /// afterwards, so a handler's changes reach the client. With no sink, both are left
        /// untouched.
        /// </summary>
        protected internal void e(object sender, string prompt, ref string newPassword, ref bool cancel)
        {
            if (u != null)
            {
                string[] passwordRef = aT.qF(newPassword);
                bool[] cancelRef = aT.qg(cancel);
                u.FirePasswordChangeRequest(prompt, passwordRef, cancelRef);
                newPassword = aT.qR(passwordRef);
                cancel = aT.qm(cancelRef);
            }
        }

        /// <summary>
        /// The offered key is loaded into fjo before the event fires. fjo.p_ is copied back into
        /// key afterwards, so a handler can supply key material through the object returned by Y().
        /// </summary>
        protected internal void n(object sender, SBSSHKeyStorage.TElSSHKey key, ref bool skip)
        {
            if (u != null)
            {
                bool[] skipRef = aT.qg(skip);
                if (fjo == null)
                    fjo = new oX();
                fjo.U(key);
                u.FirePrivateKeyNeeded(skipRef);
                fjo.p_.Copy(ref key);
                skip = aT.qm(skipRef);
            }
        }

        /// <summary>
        /// At authentication start, the negotiated algorithms for both directions are recorded in
        /// fjh. Cipher key lengths are looked up in SSH2CipherKeyLengths, indexed by each
        /// encryption algorithm's ordinal.
        /// </summary>
        protected internal void s(object sender, int supportedAuths)
        {
            fjh.a(fje.EncryptionAlgorithmClientToServer);
            fjh.OE(SBSSHConstants.__Global.SSH2CipherKeyLengths[(int)fje.EncryptionAlgorithmClientToServer]);
            fjh.s(fje.EncryptionAlgorithmServerToClient);
            fjh.OT(SBSSHConstants.__Global.SSH2CipherKeyLengths[(int)fje.EncryptionAlgorithmServerToClient]);
            fjh.q(fje.MacAlgorithmClientToServer);
            fjh.v(fje.MacAlgorithmServerToClient);
            fjh.OL(fje.CompressionAlgorithmClientToServer);
            fjh.OO(fje.CompressionAlgorithmServerToClient);
            fjh.OP(fje.KexAlgorithm);
            fjh.Oc(0);
            fjh.Ox(fje.PublicKeyAlgorithm);
        }

        /// <summary>
        /// Records the server's algorithm list text and its software name when the key-exchange
        /// init arrives.
        /// </summary>
        protected internal void e(object sender, SBStringList.TElStringList algorithms)
        {
            fjh.OG(algorithms.Text);
            fjh.Ob(fje.ServerSoftwareName);
        }

        /// <summary>
        /// Captures the exit status, message and signal from the closing client. The sink hears 0
        /// for an error close and 1 for a normal close; other close reasons fire no Disconnect
        /// event.
        /// </summary>
        protected internal void P(object sender, SBUtils.TSBCloseReason reason)
        {
            fjk = (sender as SBSimpleSSH.TElSimpleSSHClient).ExitStatus;
            fjl = (sender as SBSimpleSSH.TElSimpleSSHClient).ExitMessage;
            fjm = (sender as SBSimpleSSH.TElSimpleSSHClient).ExitSignal;
            if (u != null)
            {
                switch (reason)
                {
                    case SBUtils.TSBCloseReason.crError:
                    {
                        u.FireDisconnect(0);
                        break;
                    }
                    case SBUtils.TSBCloseReason.crClose:
                    {
                        u.FireDisconnect(1);
                        break;
                    }
                }
            }
        }

        protected internal void s(object sender, string command, int index)
        {
            if (u != null)
                u.FireCommandStart(command);
        }

        /// <summary>
        /// Stores the finished command's exit data so that JP, Jk and JM return it, then notifies
        /// the sink.
        /// </summary>
        protected internal void U(object sender, string command, int exitStatus, string exitMessage, string exitSignal)
        {
            fjk = exitStatus;
            fjl = exitMessage;
            fjm = exitSignal;
            if (u != null)
                u.FireCommandCompleted(command, exitStatus, exitMessage, exitSignal);
        }

        /// <summary>
        /// Teardown used by JN and by a failed direct Connect. Close errors are ignored, and fjs is
        /// nulled even if Terminate throws. Nulling fjs also ends the loop in s() at its next
        /// check. Clearing E last allows a new Connect.
        /// </summary>
        protected internal void f()
        {
            try
            {
                if (fje.Active)
                    fje.Close(false);
            }
            catch (System.Exception)
            {
            }
            try
            {
                if (fjs != null)
                {
                    try
                    {
                        fjs.Terminate();
                    }
                    finally
                    {
                        fjs = null;
                    }
                }
            }
            catch (System.Exception)
            {
            }
            E = false;
        }

        /// <summary>
        /// Starts background mode by creating the JsU worker with this instance and resuming it.
        /// </summary>
        protected internal void e()
        {
            fjs = new JsU(this);
            fjs.Resume();
        }

        /// <summary>
        /// Background loop. It opens the client, fires Connect, then repeats while fjs is set and
        /// not terminated: send one special or one chunk of queued data, drain all receivable data
        /// into F and g, and pause according to throttling. Any exception ends the loop silently,
        /// and c() runs on every exit.
        /// </summary>
        protected internal void s()
        {
            Jez self = this;
            // These totals stay -1 until the first chunk of that stream arrives, and are then the
            // buffered byte count reported with DataReceived.
            int stdoutTotal = -1;
            int stderrTotal = -1;
            try
            {
                try
                {
                    try
                    {
                        fje.Open();
                    }
                    catch (System.Exception)
                    {
                        // If Open fails the loop is skipped and the working state is cleared. The
                        // outer finally still runs c(), which clears fjs.
                        E = false;
                        return;
                    }
                }
                finally
                {
                    // For a web tunnel (proxy type 3), the tunnel's response headers and body are
                    // saved whether Open succeeded or failed.
                    if (fjg.k == 3)
                    {
                        fjg.D(fje.WebTunnelResponseHeaders.Text);
                        fjg.z(fje.WebTunnelResponseBody);
                    }
                }
                // Chunk buffers are sized from fjx when the loop starts, so a later BlockSize
                // change does not affect a running connection.
                byte[] dataBuffer = new byte[fjx];
                byte[] extBuffer = new byte[fjx];
                fju = "";
                if (u != null)
                    u.FireConnect();
                uint lastActivity = SBDateUtils.__Global.GetTickCount();
                while (fjs != null && !fjs.Terminated)
                {
                    int sendCount = 0;
                    string special = "";
                    // Specials have priority. While fju is non-empty, one special is taken per
                    // iteration and no data is sent in that iteration, so a queued disconnect runs
                    // before data that is still queued.
                    fjw.WaitToWrite();
                    try
                    {
                        string pending = fju;
                        int pendingLength;
                        if ((object)pending != null)
                            pendingLength = pending.Length;
                        else
                        {
                            pendingLength = 0;
                        }
                        if (pendingLength > 0)
                        {
                            // Example: fju "keepalive;disconnect" yields special "keepalive" and
                            // leaves "disconnect" for the next iteration.
                            int separator = SBStrUtils.__Global.StringIndexOf(fju, ';');
                            if (separator >= 0)
                            {
                                special = SBStrUtils.__Global.StringSubstring(fju, 0, separator - 0);
                                fju = SBStrUtils.__Global.StringSubstring(fju, separator + 1);
                            }
                            else
                            {
                                special = fju;
                                fju = "";
                            }
                        }
                        else if (this.r > 0)
                        {
                            long queued = this.r;
                            byte[] buffer = dataBuffer;
                            int bufferLength;
                            if (buffer != null)
                                bufferLength = ((System.Array)buffer).Length;
                            else
                            {
                                bufferLength = 0;
                            }
                            // At most one chunk is sent per iteration. For example, r 100000 with
                            // a 65200-byte chunk sends 65200 bytes, moves the remaining 34800 to
                            // the front of fjt and sets r to 34800.
                            sendCount = (int)SBUtils.__Global.Min(queued, (long)bufferLength);
                            if (sendCount > 0)
                            {
                                aT.f(fjt, 0, dataBuffer, 0, sendCount);
                                aT.f(fjt, sendCount, fjt, 0, this.r - sendCount);
                                this.r -= sendCount;
                            }
                        }
                    }
                    finally
                    {
                        fjw.Done();
                    }
                    string specialText = special;
                    int specialLength;
                    if ((object)special != null)
                        specialLength = specialText.Length;
                    else
                    {
                        specialLength = 0;
                    }
                    // The special or the data is sent after fjw is released, so Send calls from
                    // other threads are not blocked during network I/O.
                    if (specialLength > 0)
                        self.kg(special);
                    else if (sendCount > 0)
                    {
                        fje.SendData(dataBuffer, 0, sendCount);
                        // The remaining queue length is read under the lock so that DataSent
                        // reports a consistent value.
                        fjw.WaitToRead();
                        int remaining;
                        try
                        {
                            remaining = this.r;
                        }
                        finally
                        {
                            fjw.Done();
                        }
                        if (u != null)
                            u.FireDataSent(sendCount, remaining);
                        lastActivity = SBDateUtils.__Global.GetTickCount();
                    }
                    // Drains everything the client has, waiting with a timeout of 200 before each
                    // read. Every successful read counts as activity for throttling.
                    while (fje.CanReceive(200))
                    {
                        byte[] dataArray = dataBuffer;
                        int dataCapacity;
                        if (dataArray != null)
                            dataCapacity = ((System.Array)dataArray).Length;
                        else
                        {
                            dataCapacity = 0;
                        }
                        // Both counts start at buffer capacity, and ReceiveData replaces them with
                        // the number of bytes actually received on each stream.
                        int dataCount = dataCapacity;
                        byte[] extArray = extBuffer;
                        int extCapacity;
                        if (extArray != null)
                            extCapacity = ((System.Array)extArray).Length;
                        else
                        {
                            extCapacity = 0;
                        }
                        int extCount = extCapacity;
                        fje.ReceiveData(ref dataBuffer, ref dataCount, ref extBuffer, ref extCount);
                        fjv.WaitToWrite();
                        try
                        {
                            if (dataCount > 0)
                            {
                                byte[] stdoutArray = F;
                                int stdoutCapacity;
                                if (stdoutArray != null)
                                    stdoutCapacity = ((System.Array)stdoutArray).Length;
                                else
                                {
                                    stdoutCapacity = 0;
                                }
                                // Growth example: F of 65200 with N 60000 and 10000 new bytes
                                // needs 70000, so F becomes 86384 (the need plus 16384 spare).
                                if (stdoutCapacity < N + dataCount)
                                    F = aT.El(F, N + dataCount + 16384);
                                aT.f(dataBuffer, 0, F, N, dataCount);
                                N += dataCount;
                                stdoutTotal = N;
                            }
                            if (extCount > 0)
                            {
                                byte[] stderrArray = g;
                                int stderrCapacity;
                                if (stderrArray != null)
                                    stderrCapacity = ((System.Array)stderrArray).Length;
                                else
                                {
                                    stderrCapacity = 0;
                                }
                                if (stderrCapacity < d + extCount)
                                    g = aT.El(g, d + extCount + 16384);
                                aT.f(extBuffer, 0, g, d, extCount);
                                d += extCount;
                                stderrTotal = d;
                            }
                        }
                        finally
                        {
                            fjv.Done();
                        }
                        if (u != null)
                        {
                            // Stream 0 is stdout and stream 1 is stderr. The third argument is
                            // that stream's buffered total after the append.
                            if (dataCount > 0)
                                u.FireDataReceived(0, dataCount, stdoutTotal);
                            if (extCount > 0)
                                u.FireDataReceived(1, extCount, stderrTotal);
                        }
                        lastActivity = SBDateUtils.__Global.GetTickCount();
                    }
                    // With throttling on, the pause grows with idle time: more than 10000 idle
                    // gives 500, more than 2000 gives 300, and otherwise there is no pause.
                    // Without throttling, Sleep(0) only yields.
                    if (fje.ThrottleControl)
                    {
                        uint now = SBDateUtils.__Global.GetTickCount();
                        uint idle = SBDateUtils.__Global.TickDiff(lastActivity, now);
                        uint delay;
                        if (idle > 10000)
                            delay = 500;
                        else if (idle > 2000)
                            delay = 300;
                        else
                            delay = 0;
                        SBThreading.__Global.Sleep((int)delay);
                    }
                    else
                        SBThreading.__Global.Sleep(0);
                }
            }
            catch (System.Exception)
            {
            }
            finally
            {
                self.c();
            }
        }

        /// <summary>
        /// Prepares the client for one connection: drops the old server key, loads the private key,
        /// sets address and port, sets the authentication type bits, applies proxy, local socket
        /// and DNS settings, and clears exit data. Connect and ConnectAndExec call it before
        /// opening.
        /// </summary>
        protected internal void a(string address, int port)
        {
            if (fjp != null)
            {
                object obj = fjp;
                aT.j(ref obj);
                fjp = (oX)obj;
            }
            L.Clear();
            I.kO(fje.InternalClient);
            fje.Address = address;
            // A port of 0 means the SSH default, 22.
            if (port == 0)
                fje.Port = 22;
            else
                fje.Port = port;
            // Bit 2 of AuthenticationTypes is set only when a private key exists. 65533 is 0xFFFD
            // and clears just that bit. Likewise bit 128 follows I.ui(), and 65407 (0xFF7F) clears
            // it.
            if (fjo != null)
            {
                L.Add(fjo.p_);
                fje.AuthenticationTypes = fje.AuthenticationTypes | 2;
            }
            else
                fje.AuthenticationTypes = fje.AuthenticationTypes & 65533;
            if (I.ui())
                fje.AuthenticationTypes = fje.AuthenticationTypes | 128;
            else
                fje.AuthenticationTypes = fje.AuthenticationTypes & 65407;
            // Proxy type from fjg.k: 4 goes to aT.Ed, 1 and 2 select SOCKS (2 maps to SocksVersion
            // 1), 3 selects a web tunnel, and any other value resets every SOCKS and tunnel field.
            switch (fjg.k)
            {
                case 4:
                {
                    aT.Ed(1048578, "Cannot use the HTTP proxy server");
                    break;
                }
                case 1:
                case 2:
                {
                    fje.UseSocks = true;
                    fje.SocksUserCode = fjg.ki();
                    fje.SocksPassword = fjg.kB();
                    fje.SocksServer = fjg.kZ();
                    fje.SocksPort = fjg.uJ();
                    // SOCKS authentication is enabled only when a user code is set.
                    if (!SBStrUtils.__Global.StringIsEmpty(fjg.ki()))
                        fje.SocksAuthentication = 1;
                    else
                        fje.SocksAuthentication = 0;
                    fje.SocksUseIPv6 = fjg.ur();
                    if (fjg.k == 2)
                        fje.SocksVersion = 1;
                    else
                        fje.SocksVersion = 0;
                    break;
                }
                case 3:
                {
                    fje.WebTunnelUserId = fjg.ki();
                    fje.WebTunnelPassword = fjg.kB();
                    fje.WebTunnelAddress = fjg.kZ();
                    fje.WebTunnelPort = fjg.uJ();
                    fje.WebTunnelRequestHeaders.Text = fjg.uE();
                    fje.WebTunnelAuthentication = fjg.ux();
                    break;
                }
                default:
                {
                    fje.UseSocks = false;
                    fje.SocksUserCode = "";
                    fje.SocksPassword = "";
                    fje.SocksServer = "";
                    fje.SocksPort = 0;
                    fje.SocksAuthentication = 0;
                    fje.SocksUseIPv6 = false;
                    fje.WebTunnelUserId = "";
                    fje.WebTunnelPassword = "";
                    fje.WebTunnelAddress = "";
                    fje.WebTunnelPort = 0;
                    fje.WebTunnelRequestHeaders.Text = "";
                    fje.WebTunnelResponseHeaders.Text = "";
                    fje.WebTunnelAuthentication = 0;
                    break;
                }
            }
            fje.LocalAddress = K.kZ();
            fje.LocalPort = K.uJ();
            fje.SocketTimeout = K.kB();
            fje.IncomingSpeedLimit = K.uE();
            fje.OutgoingSpeedLimit = K.ux();
            fje.UseIPv6 = K.uk();
            fje.DNS.Port = (ushort)(K.uu());
            K.a(fje.DNS.Servers);
            fje.DNS.QueryTimeout = K.ur();
            fje.DNS.TotalTimeout = K.uO();
            // DNS mode from K.J: 1 disables the client's resolver, 2 and 3 enable it without and
            // with security. Any other value leaves DNS.Enabled unchanged.
            switch (K.J)
            {
                case 1:
                {
                    fje.DNS.Enabled = false;
                    break;
                }
                case 2:
                {
                    fje.DNS.Enabled = true;
                    fje.DNS.AllowStatuses = 11;
                    fje.DNS.UseSecurity = false;
                    break;
                }
                case 3:
                {
                    fje.DNS.Enabled = true;
                    fje.DNS.AllowStatuses = 8;
                    fje.DNS.UseSecurity = true;
                    break;
                }
            }
            fjk = 0;
            fjl = "";
            fjm = "";
        }

        /// <summary>
        /// Line ending appended by Send when appendEol is true: the bytes from J.kF() when
        /// non-empty, otherwise a single byte 10 (LF).
        /// </summary>
        protected internal byte[] M()
        {
            byte[] custom = J.kF();
            int customLength;
            if (custom != null)
                customLength = ((System.Array)custom).Length;
            else
            {
                customLength = 0;
            }
            byte[] result;
            if (customLength > 0)
                result = J.kF();
            else
            {
                result = new byte[1];
                result[0] = 10;
            }
            return result;
        }

        /// <summary>
        /// Precondition for the receive and poll methods. It passes while the client is active, and
        /// also after it closes if data can still be received, so buffered data stays readable
        /// after the server disconnects.
        /// </summary>
        protected internal void P()
        {
            if (!fje.Active && !fje.CanReceive(-2))
                aT.Ed(1048579, "The client is not connected");
        }

        /// <summary>
        /// Stricter precondition for sending and specials: the client must be active.
        /// </summary>
        protected internal void w()
        {
            if (!fje.Active)
                aT.Ed(1048579, "The client is not connected");
        }

        /// <summary>
        /// Clears the worker reference and the working flag when the worker exits.
        /// </summary>
        protected internal void c()
        {
            try
            {
            }
            finally
            {
                fjs = null;
                E = false;
            }
        }

        public string q()
        {
            return fje.Username;
        }

        public void kE(string value)
        {
            fje.Username = value;
        }

        public string b()
        {
            return fje.Password;
        }

        public void kx(string value)
        {
            fje.Password = value;
        }

        public oX Y()
        {
            return fjo;
        }

        /// <summary>
        /// Null drops the current key. Otherwise key.p_ is loaded into fjo, which is created on
        /// first use, so the caller's oX object itself is never stored.
        /// </summary>
        public void kk(oX key)
        {
            if (key == null)
            {
                if (fjo != null)
                {
                    object obj = fjo;
                    aT.j(ref obj);
                    fjo = (oX)obj;
                }
            }
            else
            {
                if (fjo == null)
                    fjo = new oX();
                fjo.U(key.p_);
            }
        }

        public oX G()
        {
            return fjp;
        }

        public XM o()
        {
            return fjg;
        }

        public Xq X()
        {
            return K;
        }

        public Jfb a()
        {
            return I;
        }

        public JUM z()
        {
            return fji;
        }

        public Jfe JU()
        {
            return fjj;
        }

        public JUd JJ()
        {
            return fjh;
        }

        public int Jf()
        {
            return fje.AuthAttempts;
        }

        public void ku(int value)
        {
            fje.AuthAttempts = value;
        }

        public bool Jd()
        {
            return fje.Active;
        }

        public string Je()
        {
            return fjn;
        }

        public void kr(string value)
        {
            fjn = value;
        }

        public string Js()
        {
            return fje.Subsystem;
        }

        public void kO(string value)
        {
            fje.Subsystem = value;
        }

        public string JH()
        {
            return fje.Commands.Text;
        }

        public void kA(string value)
        {
            fje.Commands.Text = value;
        }

        public bool JV()
        {
            return fjr;
        }

        /// <summary>
        /// The mode can be changed only while E is clear. Otherwise the change goes to aT.Ed.
        /// </summary>
        public void kV(bool value)
        {
            if (E)
                aT.Ed(34603010, "Cannot change mode when active");
            else
                fjr = value;
        }

        public string Ji()
        {
            return "";
        }

        public void kC(string value)
        {
        }

        public string Jr()
        {
            return "";
        }

        public void ky(string value)
        {
        }

        /// <summary>
        /// These return the exit data last stored by P or U, and are reset by a() at each new
        /// connection.
        /// </summary>
        public string JM()
        {
            return fjm;
        }

        public string Jk()
        {
            return fjl;
        }

        public int JP()
        {
            return fjk;
        }

        /// <summary>
        /// Runs a special immediately on the calling thread. Matching is case-insensitive: "eof",
        /// "keepalive" and "disconnect" are accepted and anything else goes to aT.Ed. aY exceptions
        /// pass through unchanged, and any other exception goes to zq.f with code 34603013.
        /// </summary>
        public void kg(string special)
        {
            Jez self = this;
            self.w();
            string lower = SBStrUtils.__Global.StringToLower(special);
            try
            {
                if (lower == "eof")
                    fje.SendEOF();
                else if (lower == "keepalive")
                    fje.SendKeepAlive();
                else if (lower == "disconnect")
                    self.JN();
                else
                    aT.Ed(1048577, "Unsupported special character");
            }
            catch (aY)
            {
                throw;
            }
            catch (System.Exception ex)
            {
                zq.f(ex, 34603013, "Failed to write data to the connection");
            }
        }

        /// <summary>
        /// Closes the client with Close(true), ignoring errors, then runs the teardown in f() in
        /// finally, so the worker and working flag are cleared even if Close throws.
        /// </summary>
        public void JN()
        {
            Jez self = this;
            try
            {
                fje.Close(true);
            }
            catch (System.Exception)
            {
            }
            finally
            {
                self.f();
            }
        }

        /// <summary>
        /// Reads named settings, comparing with aT.EW. The five algorithm names query I.w with
        /// categories 0, 1, 2, 4 and 6. AllAlgorithms builds a temporary list that is released in
        /// finally after its text has been taken. Unmatched names go to the base class.
        /// </summary>
        protected override string EQ(string name)
        {
            Jez self = this;
            if (aT.EW(name, "ErrorOrigin"))
                return xT().xA((long)(k));
            else if (aT.EW(name, "ErrorSeverity"))
                return xT().xA((long)(fjq));
            else if (aT.EW(name, "SendCommandEOF"))
                return xT().xA(fje.SendCommandEOF);
            else if (aT.EW(name, "ThrottleControl"))
                return xT().xA(fje.ThrottleControl);
            else if (aT.EW(name, "LocalCharset"))
                return self.Ji();
            else if (aT.EW(name, "RemoteCharset"))
                return self.Jr();
            else if (aT.EW(name, "BlockSize"))
                return xT().xA((long)(fjx));
            else if (aT.EW(name, "CommandTimeout"))
                return xT().xA((long)(fje.CommandTimeout));
            else if (aT.EW(name, "EarlyIdString"))
                return xT().xA(fje.EarlyIdString);
            else if (aT.EW(name, "KexAlgorithms"))
                return xT().xA(I.w(true, 0));
            else if (aT.EW(name, "PublicKeyAlgorithms"))
                return xT().xA(I.w(true, 1));
            else if (aT.EW(name, "EncryptionAlgorithms"))
                return xT().xA(I.w(true, 2));
            else if (aT.EW(name, "MacAlgorithms"))
                return xT().xA(I.w(true, 4));
            else if (aT.EW(name, "CompressionAlgorithms"))
                return xT().xA(I.w(true, 6));
            else if (aT.EW(name, "AllAlgorithms"))
            {
                SBStringList.TElStringList algorithms = new SBStringList.TElStringList();
                try
                {
                    I.P(true, algorithms);
                    return xT().xA(algorithms.Text);
                }
                finally
                {
                    object obj = algorithms;
                    aT.j(ref obj);
                    algorithms = (SBStringList.TElStringList)obj;
                }
            }
            else if (aT.EW(name, "UseStrictKeyExchange"))
                return xT().xA((long)(XJ.c(fje.StrictKexMode)));
            else
                return base.EQ(name);
        }

        /// <summary>
        /// Writes named settings. The algorithm-list names have no case here and fall through to
        /// base.S. BlockSize changes fjx, which ResetState later resets to 65200 and which s()
        /// reads only when it starts.
        /// </summary>
        protected override void S(string name, string value)
        {
            Jez self = this;
            if (aT.EW(name, "ErrorOrigin"))
                k = xT().K(value);
            else if (aT.EW(name, "ErrorSeverity"))
                fjq = xT().K(value);
            else if (aT.EW(name, "SendCommandEOF"))
                fje.SendCommandEOF = xT().q(value);
            else if (aT.EW(name, "ThrottleControl"))
                fje.ThrottleControl = xT().q(value);
            else if (aT.EW(name, "LocalCharset"))
                self.kC(value);
            else if (aT.EW(name, "RemoteCharset"))
                self.ky(value);
            else if (aT.EW(name, "BlockSize"))
                fjx = xT().K(value);
            else if (aT.EW(name, "CommandTimeout"))
                fje.CommandTimeout = xT().K(value);
            else if (aT.EW(name, "EarlyIdString"))
                fje.EarlyIdString = xT().q(value);
            else if (aT.EW(name, "UseStrictKeyExchange"))
                fje.StrictKexMode = XJ.w(xT().K(value));
            else
                base.S(name, value);
        }

        /// <summary>
        /// Base reset runs first, then ResetState rebuilds the client and clears all buffers and
        /// flags.
        /// </summary>
        protected override void xN()
        {
            Jez self = this;
            base.xN();
            self.ResetState();
        }

        public Jez(object owner, object context) : base(owner, context)
        {
            Jez self = this;
            // Events are fired only when the owner is an ISSHClientEvents. Otherwise u stays null and every Fire
            // call is skipped.
            if (owner is ISSHClientEvents)
                u = (ISSHClientEvents)owner;
            // L and the settings objects must exist before ResetState runs, because it clears L
            // and resets each of them. The client fields start null so that ResetState has nothing
            // to release.
            L = new SBSSHKeyStorage.TElSSHMemoryKeyStorage((System.ComponentModel.Component)(null));
            fjf = null;
            fje = null;
            J = null;
            fji = null;
            fjg = new XM();
            K = new Xq();
            I = new Jfb();
            fjh = new JUd();
            // Routes fjh's statistics requests to f, which reads byte totals and the close reason
            // from the current client.
            fjh.OR(new StatsHandler(f));
            fjj = new Jfe();
            fjv = SBSharedResource.__Global.SharedResourcePool().Acquire();
            fjw = SBSharedResource.__Global.SharedResourcePool().Acquire();
            fjo = null;
            fjp = null;
            self.ResetState();
        }

        /// <summary>
        /// Release order: fji.n() is called and J is dropped before fji is released, then the
        /// client and every owned object follow. Both shared resources are returned to the pool
        /// before base.xC runs.
        /// </summary>
        public override void xC()
        {
            fji.n();
            J = null;
            object obj = fji;
            aT.j(ref obj);
            fji = (JUM)obj;
            obj = fje;
            aT.j(ref obj);
            fje = (SBSimpleSSH.TElSimpleSSHClient)obj;
            obj = L;
            aT.j(ref obj);
            L = (SBSSHKeyStorage.TElSSHMemoryKeyStorage)obj;
            obj = fjf;
            aT.j(ref obj);
            fjf = (SBSSHTerm.TElTerminalInfo)obj;
            obj = fjg;
            aT.j(ref obj);
            fjg = (XM)obj;
            obj = K;
            aT.j(ref obj);
            K = (Xq)obj;
            obj = I;
            aT.j(ref obj);
            I = (Jfb)obj;
            obj = fjh;
            aT.j(ref obj);
            fjh = (JUd)obj;
            obj = fjj;
            aT.j(ref obj);
            fjj = (Jfe)obj;
            if (fjp != null)
            {
                obj = fjp;
                aT.j(ref obj);
                fjp = (oX)obj;
            }
            if (fjo != null)
            {
                obj = fjo;
                aT.j(ref obj);
                fjo = (oX)obj;
            }
            SBSharedResource.__Global.SharedResourcePool().NeoReleaseAndNil(ref fjv);
            SBSharedResource.__Global.SharedResourcePool().NeoReleaseAndNil(ref fjw);
            base.xC();
        }

        /// <summary>
        /// Connect guards first: an empty address, an already active client or a set working flag
        /// each go to aT.Ed. a() then configures the client, and the BeforeOpen hook runs with the
        /// client. E is set before opening. In background mode, the worker opens the connection and
        /// this returns immediately. In direct mode, a failed Open runs f() and then zq.Ep.
        /// </summary>
        [ae("Connect")]
        public void U(string address, int port)
        {
            Jez self = this;
            if (aT.a(address))
                aT.Ed(1048577, "No address specified");
            if (fje.Active)
                aT.Ed(1048579, "The component is already connected");
            if (E)
                aT.Ed(34603010, "Component is in working state");
            self.a(address, port);
            self.U(0, "SSHClient.BeforeOpen.SSHClient", (object)(fje));
            E = true;
            if (fjr)
                self.e();
            else
            {
                try
                {
                    try
                    {
                        fje.Open();
                    }
                    catch (System.Exception ex)
                    {
                        self.f();
                        zq.Ep(ex, "Connection failed");
                    }
                }
                finally
                {
                    // The web tunnel response is saved in finally, so it is available after a
                    // failed direct connect as well.
                    if (fjg.k == 3)
                    {
                        fjg.D(fje.WebTunnelResponseHeaders.Text);
                        fjg.z(fje.WebTunnelResponseBody);
                    }
                }
            }
        }

        /// <summary>
        /// In background mode, "disconnect" is appended to the specials so the worker closes the
        /// connection in order after earlier specials. In direct mode, JN closes immediately.
        /// </summary>
        [ae("Disconnect")]
        public void Jw()
        {
            Jez self = this;
            if (!fje.Active)
                aT.Ed(1048579, "The client is not connected");
            if (fjr)
            {
                fjw.WaitToWrite();
                try
                {
                    string pending = fju;
                    int pendingLength;
                    if ((object)pending != null)
                        pendingLength = pending.Length;
                    else
                    {
                        pendingLength = 0;
                    }
                    if (pendingLength > 0)
                        fju = fju + ";" + "disconnect";
                    else
                        fju = "disconnect";
                }
                finally
                {
                    fjw.Done();
                }
            }
            else
                self.JN();
        }

        /// <summary>
        /// Runs one command on a freshly configured client without setting E and without starting
        /// the worker. aY exceptions pass through unchanged. Other failures go to zq.f with code
        /// 34603011, and if that returns, the result is null.
        /// </summary>
        [ae("ConnectAndExec")]
        public byte[] f(string address, int port, string command, bool readOutput, bool readErrors)
        {
            Jez self = this;
            if (aT.a(address))
                aT.Ed(1048577, "No address specified");
            if (fje.Active)
                aT.Ed(1048579, "The component is already connected");
            if (E)
                aT.Ed(34603010, "Component is in working state");
            self.a(address, port);
            self.U(0, "SSHClient.BeforeExecuteCommand.SSHClient", (object)(fje));
            byte[] result = default;
            try
            {
                // With readOutput, the client's returned output is used, and readErrors is passed
                // on. Otherwise the overload that fills output is used, and that buffer passes
                // through aT.qd.
                if (readOutput)
                    result = fje.ExecuteCommand(command, readErrors);
                else
                {
                    byte[] output = new byte[0];
                    fje.ExecuteCommand(command, ref output);
                    result = aT.qd(output);
                }
            }
            catch (aY)
            {
                throw;
            }
            catch (System.Exception ex)
            {
                zq.f(ex, 34603011, "Command execution failed");
            }
            return result;
        }

        /// <summary>
        /// Keep-alive: queued as a special in background mode, sent at once through kg in direct
        /// mode.
        /// </summary>
        [ae("Ping")]
        public void Jc()
        {
            Jez self = this;
            if (!fje.Active)
                aT.Ed(1048579, "The client is not connected");
            if (fjr)
            {
                fjw.WaitToWrite();
                try
                {
                    string pending = fju;
                    int pendingLength;
                    if ((object)pending != null)
                        pendingLength = pending.Length;
                    else
                    {
                        pendingLength = 0;
                    }
                    if (pendingLength > 0)
                        fju = fju + ";" + "keepalive";
                    else
                        fju = "keepalive";
                }
                finally
                {
                    fjw.Done();
                }
            }
            else
                self.kg("keepalive");
        }

        /// <summary>
        /// In background mode, data is ready when either buffer holds bytes. If neither does, it
        /// sleeps the full timeout and checks once more, with no earlier wake-up. In direct mode it
        /// asks the client, and a failed check still returns true when data can be received.
        /// </summary>
        [ae("Poll")]
        public bool km(int timeout)
        {
            Jez self = this;
            bool ready = false;
            self.P();
            if (!E)
                aT.Ed(34603010, "Component is in working state");
            if (fjr)
            {
                fjv.WaitToRead();
                try
                {
                    ready = N > 0 || d > 0;
                }
                finally
                {
                    fjv.Done();
                }
                if (!ready)
                {
                    SBThreading.__Global.Sleep(timeout);
                    fjv.WaitToRead();
                    try
                    {
                        ready = N > 0 || d > 0;
                    }
                    finally
                    {
                        fjv.Done();
                    }
                }
            }
            else
            {
                try
                {
                    ready = fje.CanReceive(timeout);
                }
                catch (aY)
                {
                    throw;
                }
                catch (System.Exception ex)
                {
                    if (fje.CanReceive(-2))
                        ready = true;
                    else
                        zq.f(ex, 34603012, "Failed to read data from the connection");
                }
            }
            return ready;
        }

        /// <summary>
        /// In background mode, returns all buffered stdout as text (UTF-8 or byte-per-char, per
        /// UseUTF8) and empties it, leaving stderr untouched. It uses the write lock because it
        /// resets N. In direct mode, it reads text from the client.
        /// </summary>
        [ae("Receive")]
        public string JT()
        {
            Jez self = this;
            self.P();
            string text = default;
            if (fjr)
            {
                fjv.WaitToWrite();
                try
                {
                    if (N > 0)
                    {
                        if (fje.UseUTF8)
                            text = SBStrUtils.__Global.UTF8ToStr(SBBufferUtils.__Global.CloneArrayPtr(F, 0, N));
                        else
                            text = SBUtils.__Global.StringOfBytes(F, 0, N);
                        N = 0;
                    }
                    else
                        text = "";
                }
                finally
                {
                    fjv.Done();
                }
            }
            else
            {
                try
                {
                    text = fje.ReceiveText();
                }
                catch (aY)
                {
                    throw;
                }
                catch (System.Exception ex)
                {
                    zq.f(ex, 34603012, "Failed to read data from the connection");
                }
            }
            return text;
        }

        /// <summary>
        /// In background mode, returns up to count stdout bytes. For example, N 10 and count 4
        /// return 4 bytes, move the other 6 to the front of F and leave N at 6. With N 0, the
        /// result comes from aT.P(). In direct mode, the length reported by ReceiveData is passed
        /// to aT.El with the buffer.
        /// </summary>
        [ae("ReceiveBytes")]
        public byte[] kN(int count)
        {
            Jez self = this;
            self.P();
            int size;
            byte[] result;
            if (fjr)
            {
                fjv.WaitToWrite();
                try
                {
                    if (N > 0)
                    {
                        size = (int)SBUtils.__Global.Min((long)count, (long)N);
                        result = new byte[size];
                        aT.f(F, 0, result, 0, size);
                        aT.f(F, size, F, 0, N - size);
                        N -= size;
                    }
                    else
                        result = aT.P();
                }
                finally
                {
                    fjv.Done();
                }
            }
            else
            {
                int extLength = 0;
                int length = count;
                result = new byte[length];
                byte[] extBuffer = null;
                try
                {
                    fje.ReceiveData(ref result, ref length, ref extBuffer, ref extLength);
                    result = aT.El(result, length);
                }
                catch (aY)
                {
                    throw;
                }
                catch (System.Exception ex)
                {
                    zq.f(ex, 34603012, "Failed to read data from the connection");
                }
            }
            return result;
        }

        /// <summary>
        /// Like Receive, but stream 0 selects stdout and any other value selects stderr, both from
        /// the buffers in background mode and from the client in direct mode.
        /// </summary>
        [ae("ReceiveFrom")]
        public string kT(int stream)
        {
            Jez self = this;
            self.P();
            string text = default;
            if (fjr)
            {
                fjv.WaitToWrite();
                try
                {
                    if (stream == 0)
                        if (N > 0)
                        {
                            if (fje.UseUTF8)
                                text = SBStrUtils.__Global.UTF8ToStr(SBBufferUtils.__Global.CloneArrayPtr(F, 0, N));
                            else
                                text = SBUtils.__Global.StringOfBytes(F, 0, N);
                            N = 0;
                        }
                        else
                            text = "";
                    else
                        if (d > 0)
                        {
                            if (fje.UseUTF8)
                                text = SBStrUtils.__Global.UTF8ToStr(SBBufferUtils.__Global.CloneArrayPtr(g, 0, d));
                            else
                                text = SBUtils.__Global.StringOfBytes(g, 0, d);
                            d = 0;
                        }
                        else
                            text = "";
                }
                finally
                {
                    fjv.Done();
                }
            }
            else
            {
                try
                {
                    if (stream == 0)
                        text = fje.ReceiveText();
                    else
                        text = fje.ReceiveExtendedText();
                }
                catch (aY)
                {
                    throw;
                }
                catch (System.Exception ex)
                {
                    zq.f(ex, 34603012, "Failed to read data from the connection");
                }
            }
            return text;
        }

        /// <summary>
        /// Like ReceiveBytes with stream selection. In direct mode, a non-zero stream swaps the
        /// ReceiveData arguments so that result receives the extended (stderr) data.
        /// </summary>
        [ae("ReceiveBytesFrom")]
        public byte[] j(int stream, int count)
        {
            Jez self = this;
            self.P();
            int size;
            byte[] result;
            if (fjr)
            {
                fjv.WaitToWrite();
                try
                {
                    if (stream == 0)
                        if (N > 0)
                        {
                            size = (int)SBUtils.__Global.Min((long)count, (long)N);
                            result = new byte[size];
                            aT.f(F, 0, result, 0, size);
                            aT.f(F, size, F, 0, N - size);
                            N -= size;
                        }
                        else
                            result = aT.P();
                    else
                        if (d > 0)
                        {
                            size = (int)SBUtils.__Global.Min((long)count, (long)d);
                            result = new byte[size];
                            aT.f(g, 0, result, 0, size);
                            aT.f(g, size, g, 0, d - size);
                            d -= size;
                        }
                        else
                            result = aT.P();
                }
                finally
                {
                    fjv.Done();
                }
            }
            else
            {
                int length = count;
                int otherLength = 0;
                result = new byte[length];
                byte[] otherBuffer = null;
                try
                {
                    if (stream == 0)
                    {
                        fje.ReceiveData(ref result, ref length, ref otherBuffer, ref otherLength);
                        result = aT.El(result, length);
                    }
                    else
                    {
                        fje.ReceiveData(ref otherBuffer, ref otherLength, ref result, ref length);
                        result = aT.El(result, length);
                    }
                }
                catch (aY)
                {
                    throw;
                }
                catch (System.Exception ex)
                {
                    zq.f(ex, 34603012, "Failed to read data from the connection");
                }
            }
            return result;
        }

        /// <summary>
        /// In background mode, the text is encoded (UTF-8 or byte-per-char, per UseUTF8) and queued
        /// together with the optional line ending for the worker, and the method returns without
        /// waiting for the send. In direct mode, the text and then the line ending are sent as two
        /// separate writes.
        /// </summary>
        [ae("Send")]
        public void M(string text, bool appendEol)
        {
            Jez self = this;
            self.w();
            byte[] data, eol;
            if (fjr)
            {
                if (fje.UseUTF8)
                    data = SBStrUtils.__Global.StrToUTF8(text);
                else
                    data = SBUtils.__Global.BytesOfString(text);
                if (appendEol)
                    eol = self.M();
                else
                    eol = aT.P();
                byte[] dataArray = data;
                int dataArrayLength;
                if (data != null)
                    dataArrayLength = ((System.Array)dataArray).Length;
                else
                {
                    dataArrayLength = 0;
                }
                int dataLength = dataArrayLength;
                byte[] eolArray = eol;
                int eolArrayLength;
                if (eol != null)
                    eolArrayLength = ((System.Array)eolArray).Length;
                else
                {
                    eolArrayLength = 0;
                }
                int eolLength = eolArrayLength;
                if (dataLength + eolLength > 0)
                {
                    fjw.WaitToWrite();
                    try
                    {
                        int required = this.r + dataLength + eolLength;
                        byte[] queue = fjt;
                        int queueCapacity;
                        if (queue != null)
                            queueCapacity = ((System.Array)queue).Length;
                        else
                        {
                            queueCapacity = 0;
                        }
                        // Queue growth example: r 65000 plus 300 data bytes and a 1-byte EOL needs
                        // 65301 against 65200 capacity, so fjt becomes 81685 (the need plus 16384
                        // spare).
                        if (required > queueCapacity)
                            fjt = aT.El(fjt, this.r + dataLength + eolLength + 16384);
                        if (dataLength > 0)
                            aT.f(data, 0, fjt, this.r, dataLength);
                        if (eolLength > 0)
                            aT.f(eol, 0, fjt, this.r + dataLength, eolLength);
                        this.r += dataLength;
                        this.r += eolLength;
                    }
                    finally
                    {
                        fjw.Done();
                    }
                }
            }
            else
            {
                try
                {
                    fje.SendText(text);
                    if (appendEol)
                    {
                        eol = self.M();
                        byte[] eolArray = eol;
                        int eolLength;
                        if (eol != null)
                            eolLength = ((System.Array)eolArray).Length;
                        else
                        {
                            eolLength = 0;
                        }
                        if (eolLength > 0)
                            fje.SendData(eol, 0, eol != null ? ((System.Array)eol).Length : 0);
                    }
                }
                catch (aY)
                {
                    throw;
                }
                catch (System.Exception ex)
                {
                    zq.f(ex, 34603013, "Failed to write data to the connection");
                }
            }
        }

        /// <summary>
        /// In background mode, null or empty data queues nothing. In direct mode, null is sent with
        /// length 0. Failures other than aY go to zq.f with code 34603013.
        /// </summary>
        [ae("SendBytes")]
        public void kH(byte[] data)
        {
            Jez self = this;
            self.w();
            if (fjr)
            {
                byte[] dataArray = data;
                int dataArrayLength;
                if (data != null)
                    dataArrayLength = ((System.Array)dataArray).Length;
                else
                {
                    dataArrayLength = 0;
                }
                int length = dataArrayLength;
                if (length > 0)
                {
                    fjw.WaitToWrite();
                    try
                    {
                        int required = this.r + length;
                        byte[] queue = fjt;
                        int queueCapacity;
                        if (queue != null)
                            queueCapacity = ((System.Array)queue).Length;
                        else
                        {
                            queueCapacity = 0;
                        }
                        if (required > queueCapacity)
                            fjt = aT.El(fjt, this.r + length + 16384);
                        aT.f(data, 0, fjt, this.r, length);
                        this.r += length;
                    }
                    finally
                    {
                        fjw.Done();
                    }
                }
            }
            else
            {
                try
                {
                    fje.SendData(data, 0, data != null ? ((System.Array)data).Length : 0);
                }
                catch (aY)
                {
                    throw;
                }
                catch (System.Exception ex)
                {
                    zq.f(ex, 34603013, "Failed to write data to the connection");
                }
            }
        }

        /// <summary>
        /// The special is validated before queueing, so the worker's call to kg never meets an
        /// unsupported name. It is queued in lower case in background mode, or run at once through
        /// kg in direct mode.
        /// </summary>
        [ae("SendSpecial")]
        public void kd(string special)
        {
            Jez self = this;
            self.w();
            string lower = SBStrUtils.__Global.StringToLower(special);
            if (!(lower == "eof" || lower == "disconnect" || lower == "keepalive"))
                aT.Ed(1048577, "Unsupported special character");
            if (fjr)
            {
                fjw.WaitToWrite();
                try
                {
                    string pending = fju;
                    int pendingLength;
                    if ((object)pending != null)
                        pendingLength = pending.Length;
                    else
                    {
                        pendingLength = 0;
                    }
                    if (pendingLength > 0)
                        fju = fju + ";" + lower;
                    else
                        fju = lower;
                }
                finally
                {
                    fjw.Done();
                }
            }
            else
                self.kg(special);
        }

        /// <summary>
        /// Returns the single shared sX instance as this component's type descriptor.
        /// </summary>
        public override aN.sd xT()
        {
            return Jez.sX.U;
        }

        /// <summary>
        /// Factory for this component type: xH reports Jez, and p builds a new Jez for the given
        /// owner and context. The other overrides only defer to the base class.
        /// </summary>
        public class sX : za.se
        {
            internal static readonly Jez.sX U = new Jez.sX();

            public sX()
            {
            }

            public override System.Type xH()
            {
                return typeof(Jez);
            }

            public override object p(object owner, object context)
            {
                return new Jez(owner, context);
            }

            public override void xd()
            {
                base.xd();
            }

            public override void xS()
            {
                base.xS();
            }

        }

    }

}
