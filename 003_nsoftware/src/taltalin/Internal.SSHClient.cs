/*
 * Drives a TElSimpleSSHClient to open an SSH session, check the server key against a trusted-key
 * file, run commands, send and receive data, and pass each client event on to the owner when the
 * owner is a DIo. Before each connect, o copies proxy, socket, DNS, algorithm and key settings
 * into the client. The flag fja selects one of two modes. In direct mode, each call talks to the
 * client on the caller's thread. In background mode, a DIc worker is created, and Q moves queued
 * bytes and ';'-separated special commands out under lock r, and moves received regular and
 * extended data into buffers under lock T for the Receive methods to take. fjb marks a connection
 * in progress and is cleared by D and m.
 */
using System;

namespace taltalin {
    [pJ("SSHClient", 1541, "")]
    public class DIT : lH
    {
        /// <summary>
        /// Set only when the owner passed to the constructor is a DIo. Every event handler below
        /// checks it for null, so without such an owner all events are dropped.
        /// </summary>
        protected internal DIo fil;
        /// <summary>
        /// Rebuilt by ResetClient, which also wires every event handler to it. A reference to it
        /// taken before a reset points at the old instance.
        /// </summary>
        protected internal SBSimpleSSH.TElSimpleSSHClient b;
        protected internal SBSSHTerm.TElTerminalInfo fim;
        protected internal DIE h;
        /// <summary>
        /// Key storage given to the client as KeyStorage. o clears it before each connect and then
        /// adds the private key from fiw, if any.
        /// </summary>
        protected internal SBSSHKeyStorage.TElSSHMemoryKeyStorage fin;
        protected internal Hr fio;
        protected internal Hp fip;
        protected internal DDQ fiq;
        /// <summary>
        /// Receives the negotiated algorithms, key lengths, server key fingerprint and private key
        /// details. The constructor hands it a zf wrapping u, so it can ask for the client's byte
        /// totals.
        /// </summary>
        protected internal zX fir;
        protected internal DDg k;
        protected internal DJH fis;
        /// <summary>
        /// Exit status, exit message and exit signal (y) of the last command or closed session.
        /// They are set by e and l, and cleared by o and ResetClient.
        /// </summary>
        protected internal int fit;
        protected internal string fiu;
        protected internal string y;
        /// <summary>
        /// Path of the trusted public key file. G reads it and, on action 2, appends to it. When
        /// empty, no keys are loaded and none are saved.
        /// </summary>
        protected internal string fiv;
        /// <summary>
        /// Private key used for public key authentication, set through w(Eg). When non-null, o adds
        /// it to fin and enables authentication bit 2.
        /// </summary>
        protected internal Eg fiw;
        /// <summary>
        /// Last server key seen by G. o discards it at the start of each connect.
        /// </summary>
        protected internal Eg fix;
        /// <summary>
        /// Error origin (1 remote, 0 local) and error severity (2 fatal, 1 not fatal), set by the
        /// error handler m. Both are exposed as ErrorOrigin and ErrorSeverity in rp and M.
        /// </summary>
        protected internal int fiy;
        protected internal int fiz;
        /// <summary>
        /// Background mode flag. It can only be changed while fjb is false.
        /// </summary>
        protected internal bool fja;
        protected internal bool fjb;
        /// <summary>
        /// Background worker. It is cleared by D and m, and Q's loop stops as soon as it is null or
        /// Terminated.
        /// </summary>
        protected internal DIc fjc;
        /// <summary>
        /// Outgoing queue (fjd with s pending bytes), regular incoming data (fje with X bytes) and
        /// extended incoming data (fjf with fjg bytes). Each counter marks how much of its buffer
        /// is in use from index 0.
        /// </summary>
        protected internal byte[] fjd;
        protected internal byte[] fje;
        protected internal byte[] fjf;
        protected internal int s;
        protected internal int X;
        protected internal int fjg;
        /// <summary>
        /// Queue of special commands separated by ';', guarded by r. Q takes one item per loop
        /// pass, ahead of any queued data.
        /// </summary>
        protected internal string fjh;
        /// <summary>
        /// T guards fje, X, fjf and fjg. r guards fjd, s and fjh. Both come from the shared pool in
        /// the constructor and go back to it in ys.
        /// </summary>
        protected internal SBSharedResource.TElSharedResource T;
        protected internal SBSharedResource.TElSharedResource r;
        /// <summary>
        /// Block size, 65200 after ResetClient, and writable through the BlockSize setting. It
        /// sizes the three buffers here and the per-pass buffers that Q allocates after opening.
        /// </summary>
        protected internal int fji;

        /// <summary>
        /// Rebuilds the client and everything built on it. The old terminal info, client, DIE and
        /// DDg are each handed to pW.e before a new one replaces them. fin must exist first,
        /// because the new client takes it as KeyStorage.
        /// </summary>
        private void ResetClient()
        {
            System.Object disposable;
            this.fin.Clear();
            if (this.fim != null)
            {
                disposable = this.fim;
                pW.e(ref disposable);
                this.fim = (SBSSHTerm.TElTerminalInfo)disposable;
            }
            this.fim = new SBSSHTerm.TElTerminalInfo((System.ComponentModel.Component)null);
            if (this.b != null)
            {
                disposable = this.b;
                pW.e(ref disposable);
                this.b = (SBSimpleSSH.TElSimpleSSHClient)disposable;
            }
            this.b = new SBSimpleSSH.TElSimpleSSHClient();
            this.b.KeyStorage = this.fin;
            this.b.TerminalInfo = this.fim;
            // Each client event is routed to a handler in this class. The overloads G, m, w and x
            // are chosen by delegate signature, so each pair serves two different events.
            this.b.OnError += new SBUtils.TSBErrorEvent(this.m);
            this.b.OnKeyValidate += new SBSSHCommon.TSSHKeyValidateEvent(this.G);
            this.b.ObribeMexationFailed += new SBSSHCommon.TSSHAuthenticationFailedEvent(this.x);
            this.b.ObribeMexationSuccess += new SBTypes.TNotifyEvent(this.G);
            this.b.ObribeMexationAttempt += new SBSSHCommon.TSSHAuthenticationAttemptEvent(this.R);
            this.b.OnBanner += new SBSSHCommon.TSSHBannerEvent(this.m);
            this.b.OnPasswordChangeRequest += new SBSSHCommon.TSSHPasswordChangeRequestEvent(this.V);
            this.b.OnPrivateKeyNeeded += new SBSSHCommon.TSSHPrivateKeyNeededEvent(this.w);
            this.b.ObribeMexationStart += new SBSSHCommon.TSSHAuthenticationStartEvent(this.f);
            this.b.OnKexInitReceived += new SBSSHCommon.TSSHKexInitReceivedEvent(this.w);
            this.b.OnCloseConnection += new SBUtils.TSBCloseConnectionEvent(this.e);
            this.b.OnSendCommandRequest += new SBSSHCommon.TSSHCommandExecutionEvent(this.x);
            this.b.OnCommandCompleted += new SBSSHCommon.TSSHCommandCompletedEvent(this.l);
            if (this.h != null)
            {
                disposable = this.h;
                pW.e(ref disposable);
                this.h = (DIE)disposable;
            }
            // h and k depend on the client, so they are rebuilt after it. The new DDg is given the
            // new DIE.
            this.h = new DIE(this.b);
            if (this.k != null)
            {
                disposable = this.k;
                pW.e(ref disposable);
                this.k = (DDg)disposable;
            }
            this.k = new DDg();
            this.k.V(this.h);
            this.fio.x();
            this.fip.f();
            this.fiq.CI();
            this.fir.Dr();
            this.fis.J();
            // Goes through the null branch of w(Eg), the same path as clearing the private key
            // through the public setter.
            this.w((Eg)null);
            if (this.fix != null)
            {
                disposable = this.fix;
                pW.e(ref disposable);
                this.fix = (Eg)disposable;
            }
            // Resets the mode and working flags and reallocates all three buffers at 65200 bytes
            // with zero counts. Anything queued or buffered before the reset is dropped.
            this.fja = false;
            this.fjb = false;
            this.fji = 65200;
            this.fjd = new byte[fji];
            this.fje = new byte[fji];
            this.fjf = new byte[fji];
            this.s = 0;
            this.X = 0;
            this.fjg = 0;
            this.fit = 0;
            this.fiu = "";
            this.y = "";
        }

        /// <summary>
        /// Callback given to fir in the constructor. It reads the client's totals and server close
        /// reason when called, so it always reports the client current at that time.
        /// </summary>
        protected internal void u(System.Object sender, ref System.Int64 bytesSent, ref System.Int64 bytesReceived, ref System.String closeReason)
        {
            bytesSent = this.b.TotalBytesSent;
            bytesReceived = this.b.TotalBytesReceived;
            closeReason = this.b.ServerCloseReason;
        }

        /// <summary>
        /// Error handler. It stores severity and origin before firing FireError, so a handler can
        /// read them through ErrorSeverity and ErrorOrigin. Fatal errors then go to pW.R with the
        /// same code.
        /// </summary>
        protected internal void m(System.Object sender, System.Int32 errorCode, System.Boolean fatal, System.Boolean remote)
        {
            if (fatal)
                this.fiz = 2;
            else
                this.fiz = 1;
            if (remote)
                this.fiy = 1;
            else
                this.fiy = 0;
            if (this.fil != null) this.fil.FireError(errorCode, "");
            if (fatal)
                pW.R(errorCode, "SSH protocol error");
        }

        /// <summary>
        /// Host key check. The key is rejected unless a later step accepts it. The key is stored in
        /// fix and its SHA-256 fingerprint and bit size go to fir. Trusted keys are loaded from fiv
        /// only when the path is non-empty and the file exists.
        /// </summary>
        protected internal void G(System.Object sender, SBSSHKeyStorage.TElSSHKey serverKey, ref System.Boolean validate)
        {
            validate = false;
            if (this.fix == null) this.fix = new Eg();
            fix.i(serverKey);
            fir.GK(serverKey.FingerprintSHA256String);
            fir.Gv(serverKey.Bits);
            SBSSHKeyStorage.TElSSHMemoryKeyStorage trustedKeys = 
                new SBSSHKeyStorage.TElSSHMemoryKeyStorage((System.ComponentModel.Component)null);
            try
            {
                System.Boolean found = false;
                if (!SBStrUtils.__Global.StringIsEmpty(fiv) && System.IO.File.Exists(fiv))
                {
                    try
                    {
                        trustedKeys.LoadPublic(fiv);
                    }
                    catch(System.Exception)
                    {
                        // A load failure goes to pW.R with code 34603009. It does not go on to the
                        // comparison as an empty store.
                        pW.R(34603009, "Failed to loaded the trusted keys");
                    }
                }
                // lastIndex becomes Count - 1, and is raised by one before the do-while loop, so
                // the loop visits indexes 0 to Count - 1. With 3 keys, lastIndex goes from 2 to 3
                // and index runs 0, 1, 2. With none, lastIndex is -1 and the loop is skipped.
                System.Int32 lastIndex = trustedKeys.Count - 1;
                System.Int32 index = 0;
                if (index <= lastIndex)
                {
                    lastIndex++;
                    do
                    {
                        // A match needs the same algorithm and the same SHA-1 fingerprint string.
                        // Only the SHA-256 fingerprint is reported to the owner.
                        if (trustedKeys[index].Algorithm == serverKey.Algorithm && SBStrUtils.__Global.StringEquals(trustedKeys[index].FingerprintSHA1String, serverKey.FingerprintSHA1String))
                        {
                            found = true;
                            break;
                        }

                        index++;
                    }
                    while (index != lastIndex);
                }

                if (found)
                {
                    // A known key is accepted after FireKnownKeyReceived. An unknown key is
                    // accepted only through the owner's answer, so with no owner it stays
                    // rejected.
                    if (this.fil != null) this.fil.FireKnownKeyReceived(Ek.i(serverKey.Algorithm), serverKey.Bits, 
                        serverKey.FingerprintSHA256String);
                    validate = true;
                }
                else if (this.fil != null)
                {
                    System.Int32 action;
                    // Default action offered to the handler: 1 when DD().Cp() returns true,
                    // otherwise 3.
                    if (this.DD().Cp())
                        action = 1;
                    else
                        action = 3;

                    // The action goes into a one-element array so the handler can change it, and
                    // is read back afterwards.
                    int[] actionRef = pW.o(action);
                    this.fil.FireUnknownKeyReceived(Ek.i(serverKey.Algorithm), serverKey.Bits, serverKey.FingerprintSHA256String, 
                        actionRef);
                    action = pW.WM(actionRef);

                    switch (action)
                    {
                        // Action 1 accepts this time only. Action 2 accepts and, when fiv is set,
                        // adds the key to the store and saves the whole store back to fiv. Any
                        // other value leaves the key rejected.
                        case 1:
                            validate = true;
                            break;
                        case 2:
                            if (!SBStrUtils.__Global.StringIsEmpty(fiv))
                            {
                                trustedKeys.Add(serverKey);
                                // The newly added key is the last entry, and its comment is
                                // cleared before saving.
                                trustedKeys[trustedKeys.Count - 1].Comment = "";
                                trustedKeys.SavePublic(fiv);
                            }

                            validate = true;
                            break;
                        default:
                            break;
                    }
                }
            }
            finally
            {
                // The temporary store is passed to pW.e whether or not a key matched and whether
                // or not a step failed.
                System.Object disposable = trustedKeys;
                pW.e(ref disposable);
                trustedKeys = (SBSSHKeyStorage.TElSSHMemoryKeyStorage)disposable;
            }
        }

        protected internal void x(System.Object sender, System.Int32 authType)
        {
            if (this.fil != null) this.fil.FireAuthFailed(authType);
        }

        protected internal void G(System.Object sender)
        {
            if (this.fil != null) this.fil.FireAuthSucceeded();
        }

        /// <summary>
        /// Authentication type 2 is the bit o sets when fiw holds a key. For that attempt, details
        /// of fiw are copied into fir before the owner is told.
        /// </summary>
        protected internal void R(System.Object sender, System.Int32 authType, System.Object data)
        {
            if (authType == 2 && this.fiw != null)
            {
                this.fir.Gi(this.fiw.DT());
                this.fir.GC(this.fiw.Do());
                this.fir.Ga(this.fiw.Dc());
            }

            if (this.fil != null) this.fil.FireAuthAttempt(authType);
        }

        protected internal void m(System.Object sender, System.Byte[] text, System.Byte[] language)
        {
            if (this.fil != null) this.fil.FireBanner(text, language);
        }

        /// <summary>
        /// The new password and the cancel flag are wrapped in one-element arrays for the owner and
        /// read back afterwards. With no owner, both stay as the client passed them.
        /// </summary>
        protected internal void V(System.Object sender, System.String prompt, ref System.String newPassword, ref System.Boolean cancel)
        {
            if (this.fil != null)
            {
                System.String[] passwordRef = pW.Wi(newPassword);
                System.Boolean[] cancelRef = pW.Wq(cancel);
                this.fil.FirePasswordChangeRequest(prompt, passwordRef, cancelRef);
                newPassword = pW.Wu(passwordRef);
                cancel = pW.Wx(cancelRef);
            }
        }

        /// <summary>
        /// The key the client asks for is loaded into fiw, creating fiw if needed. After the
        /// owner's handler has run, fiw's key is copied back into key, so changes made through the
        /// owner reach the client. With no owner, key and skip stay unchanged.
        /// </summary>
        protected internal void w(System.Object sender, SBSSHKeyStorage.TElSSHKey key, ref System.Boolean skip)
        {
            if (this.fil != null)
            {
                Boolean[] skipRef = pW.Wq(skip);
                if (this.fiw == null) this.fiw = new Eg();
                fiw.i(key);
                this.fil.FirePrivateKeyNeeded(skipRef);
                fiw.s_.Copy(ref key);
                skip = pW.Wx(skipRef);
            }
        }

        /// <summary>
        /// Runs when authentication starts, after key exchange. It records each direction's cipher
        /// and key length, MAC, compression, the key exchange algorithm and the public key
        /// algorithm in fir. Key lengths are looked up in SSH2CipherKeyLengths by the cipher's enum
        /// value.
        /// </summary>
        protected internal void f(System.Object sender, System.Int32 supportedAuths)
        {
            fir.x(b.EncryptionAlgorithmClientToServer);
            fir.GL(SBSSHConstants.__Global.SSH2CipherKeyLengths[(int)b.EncryptionAlgorithmClientToServer]);
            fir.b(b.EncryptionAlgorithmServerToClient);
            fir.Gr(SBSSHConstants.__Global.SSH2CipherKeyLengths[(int)b.EncryptionAlgorithmServerToClient]);
            fir.z(b.MacAlgorithmClientToServer);
            fir.Gh(b.MacAlgorithmServerToClient);
            fir.GG(b.CompressionAlgorithmClientToServer);
            fir.Gy(b.CompressionAlgorithmServerToClient);
            fir.Gu(b.KexAlgorithm);
            fir.Gt(0);
            fir.Gn(b.PublicKeyAlgorithm);
        }

        /// <summary>
        /// Records the server's offered algorithm list as text, and the server software name, when
        /// the server's key exchange message arrives.
        /// </summary>
        protected internal void w(System.Object sender, SBStringList.TElStringList algorithms)
        {
            fir.GQ(algorithms.Text);
            fir.Gf(b.ServerSoftwareName);
        }

        /// <summary>
        /// Copies exit status, message and signal from the closing client before telling the owner.
        /// crError becomes disconnect code 0 and crClose becomes code 1. Any other close reason
        /// fires no event.
        /// </summary>
        protected internal void e(System.Object sender, SBUtils.TSBCloseReason closeReason)
        {
            this.fit = (sender as SBSimpleSSH.TElSimpleSSHClient).ExitStatus;
            this.fiu = (sender as SBSimpleSSH.TElSimpleSSHClient).ExitMessage;
            this.y = (sender as SBSimpleSSH.TElSimpleSSHClient).ExitSignal;
            if (this.fil != null)
            {
                switch (closeReason)
                {
                    case SBUtils.TSBCloseReason.crError:
                        this.fil.FireDisconnect(0);
                        break;
                    case SBUtils.TSBCloseReason.crClose:
                        this.fil.FireDisconnect(1);
                        break;
                    default:
                        break;
                }
            }
        }

        protected internal void x(System.Object sender, System.String command, System.Int32 channel)
        {
            if (this.fil != null) this.fil.FireCommandStart(command);
        }

        /// <summary>
        /// Stores the command's exit details, so Dm, Dn and Du report the last completed command.
        /// </summary>
        protected internal void l(System.Object sender, System.String command, System.Int32 exitStatus, System.String exitMessage, System.String exitSignal)
        {
            this.fit = exitStatus;
            this.fiu = exitMessage;
            this.y = exitSignal;
            if (this.fil != null) this.fil.FireCommandCompleted(command, exitStatus, exitMessage, exitSignal);
        }

        /// <summary>
        /// Stops the session. The client is closed if active, with any error ignored. The worker is
        /// told to terminate and fjc is cleared even if Terminate fails, and the working flag is
        /// dropped. DW and a failed direct connect both end here.
        /// </summary>
        protected internal void D()
        {
            try
            {
                if (this.b.Active)
                {
                    this.b.Close(false);
                }
            }
            catch(System.Exception)
            {
            }

            try
            {
                if (fjc != null)
                {
                    try
                    {
                        this.fjc.Terminate();
                    }
                    finally
                    {
                        this.fjc = null;
                    }
                }
            }
            catch(System.Exception)
            {
            }

            this.fjb = false;
        }

        /// <summary>
        /// Creates the background worker for this instance and resumes it. Connect calls this in
        /// background mode after setting fjb.
        /// </summary>
        protected internal void f()
        {
            fjc = new DIc(this);
            fjc.Resume();
        }

        /// <summary>
        /// Body of the background session. It opens the connection, fires FireConnect, then loops
        /// until fjc is cleared or terminated. Each pass sends either one queued special command or
        /// a block of queued data, drains everything the client can deliver into the receive
        /// buffers, and then sleeps. Any exception ends the loop silently, and m always clears the
        /// worker and working state.
        /// </summary>
        protected internal void Q()
        {
            System.Int32 stdoutTotal = -1;
            System.Int32 stderrTotal = -1;
            try
            {
                try
                {
                    this.b.Open();
                }
                catch (System.Exception)
                {
                    // A failed open returns quietly with no connect event and clears the working
                    // state. The finally block below still copies the web tunnel response, and the
                    // outer finally clears the worker.
                    this.fjb = false;
                    return;
                }
                finally
                {
                    // For proxy type 3 (web tunnel), the tunnel's response headers and body are
                    // stored in fio whether or not the open succeeded.
                    if (this.fio.t_ == 3)
                    {
                        this.fio.V(this.b.WebTunnelResponseHeaders.Text);
                        this.fio.w(this.b.WebTunnelResponseBody);
                    }
                }

                // Per-pass buffers sized by fji when the loop starts. A later BlockSize change
                // does not resize them.
                System.Byte[] dataBuffer = new System.Byte[fji];
                System.Byte[] extBuffer = new System.Byte[fji];
                this.fjh = "";
                if (this.fil != null) this.fil.FireConnect();
                System.UInt32 lastActivity = SBDateUtils.__Global.GetTickCount();
                while (true)
                {
                    if (!(this.fjc != null && !this.fjc.Terminated))
                    {
                        break;
                    }

                    System.Int32 sendCount = 0;
                    System.String special = "";
                    this.r.WaitToWrite();
                    try
                    {
                        // A pending special command takes priority over queued data, and only one
                        // item is taken per pass. For example, fjh "eof;disconnect" yields "eof"
                        // now and leaves "disconnect" for the next pass.
                        if ((this.fjh ?? "").Length > 0)
                        {
                            System.Int32 separator = SBStrUtils.__Global.StringIndexOf(this.fjh, 
                                ';');
                            if (separator >= 0)
                            {
                                special = SBStrUtils.__Global.StringSubstring(this.fjh, 0, separator);
                                this.fjh = SBStrUtils.__Global.StringSubstring(
                                    this.fjh, separator + 1);
                            }
                            else
                            {
                                special = this.fjh;
                                this.fjh = "";
                            }
                        }
                        else if (this.s > 0)
                        {
                            // At most one buffer's worth is sent per pass. With s = 100000 and a
                            // 65200-byte buffer, 65200 bytes go out and s drops to 34800, with the
                            // rest moved to the front of fjd.
                            sendCount = (System.Int32)SBUtils.__Global.Min((long)this.s, (long)(dataBuffer != null ? dataBuffer.Length : 0));
                            if (sendCount > 0)
                            {
                                pW.q(fjd, 0, dataBuffer, 0, sendCount);
                                pW.q(fjd, sendCount, fjd, 0, s - sendCount);
                                s -= sendCount;
                            }
                        }
                    }
                    finally
                    {
                        this.r.Done();
                    }

                    // The special command runs outside lock r. A queued "disconnect" reaches DW
                    // and then D, which clears fjc, so the loop ends on its next check.
                    if ((special ?? "").Length > 0)
                    {
                        this.D(special);
                    }
                    else if (sendCount > 0)
                    {
                        this.b.SendData(dataBuffer, 0, sendCount);
                        // The remaining queue length is read under r after sending, because other
                        // threads may have queued more during SendData. It is reported as the
                        // pending count.
                        this.r.WaitToRead();
                        System.Int32 pending;
                        try
                        {
                            pending = this.s;
                        }
                        finally
                        {
                            this.r.Done();
                        }

                        if (this.fil != null) this.fil.FireDataSent(sendCount, pending);
                        lastActivity = SBDateUtils.__Global.GetTickCount();
                    }

                    while (true)
                    {
                        // Keeps reading while the client reports data within 200. All available
                        // data is drained before the next send.
                        if (!this.b.CanReceive(200))
                        {
                            break;
                        }

                        // Capacities are passed in through received and extReceived, and
                        // ReceiveData replaces them with the byte counts actually delivered.
                        System.Int32 received = (dataBuffer != null ? dataBuffer.Length : 0);
                        System.Int32 extReceived = (extBuffer != null ? extBuffer.Length : 0);
                        this.b.ReceiveData(ref dataBuffer, ref received, ref extBuffer, ref extReceived);
                        this.T.WaitToWrite();
                        try
                        {
                            if (received > 0)
                            {
                                // When a receive buffer is too small, a new length is requested
                                // with 16384 bytes of headroom. With X = 60000 and 10000 received
                                // into a 65200-byte buffer, the length becomes 86384.
                                if ((fje != null ? fje.Length : 0) < X + received)
                                    fje = pW.L(fje, X + received + 16384);
                                pW.q(dataBuffer, 0, fje, X, received);
                                X += received;
                                stdoutTotal = X;
                            }

                            if (extReceived > 0)
                            {
                                if ((fjf != null ? fjf.Length : 0) < fjg + extReceived)
                                    fjf = pW.L(fjf, fjg + extReceived + 16384);
                                pW.q(extBuffer, 0, fjf, fjg, extReceived);
                                fjg += extReceived;
                                stderrTotal = fjg;
                            }
                        }
                        finally
                        {
                            T.Done();
                        }

                        if (this.fil != null)
                        {
                            // Reports stream 0 for regular data and stream 1 for extended data,
                            // with the bytes just received and the total now buffered for that
                            // stream.
                            if (received > 0) this.fil.FireDataReceived(0, received, stdoutTotal);
                            if (extReceived > 0) this.fil.FireDataReceived(1, extReceived, stderrTotal);
                        }

                        lastActivity = SBDateUtils.__Global.GetTickCount();
                    }

                    // With throttling on, the sleep grows with time since the last send or
                    // receive: over 10000 ticks gives 500, over 2000 gives 300, otherwise 0. For
                    // example, 3000 idle ticks gives a sleep of 300. With throttling off, the loop
                    // only yields.
                    if (this.b.ThrottleControl)
                    {
                        System.UInt32 now = SBDateUtils.__Global.GetTickCount();
                        System.UInt32 idle = SBDateUtils.__Global.TickDiff(lastActivity, now);
                        System.UInt32 delay;
                        if (idle > 10000)
                            delay = 500;
                        else if (idle > 2000)
                            delay = 300;
                        else
                            delay = 0;
                        SBThreading.__Global.Sleep((System.Int32)delay);
                    }
                    else
                        SBThreading.__Global.Sleep(0);
                }
            }
            catch(System.Exception)
            {
            }
            finally
            {
                this.m();
            }
        }

        /// <summary>
        /// Copies settings into the client before a connect. It also clears the previous server key
        /// and the key storage, and resets the exit details. Connect and ConnectAndExec both call
        /// it before opening.
        /// </summary>
        protected internal void o(System.String address, System.Int32 port)
        {
            if (fix != null)
            {
                System.Object disposable = fix;
                pW.e(ref disposable);
                fix = (Eg)disposable;
            }
            fin.Clear();
            fiq.Gf(b.InternalClient);
            b.Address = address;
            // A port of 0 means the standard SSH port 22.
            if (port == 0)
            {
                b.Port = 22;
            }
            else
            {
                b.Port = port;
            }
            // Bit 2 of AuthenticationTypes follows fiw: set when a key is present, otherwise
            // cleared by masking with 65533 (0xFFFD). Bit 128 follows fiq.CG() in the same way,
            // with mask 65407 (0xFF7F).
            if (fiw != null)
            {
                fin.Add(fiw.s_);
                b.AuthenticationTypes = b.AuthenticationTypes | 2;
            }
            else
                b.AuthenticationTypes = b.AuthenticationTypes & 65533;
            if (fiq.CG())
            {
                b.AuthenticationTypes = b.AuthenticationTypes | 128;
            }
            else
            {
                b.AuthenticationTypes = b.AuthenticationTypes & 65407;
            }

            // Proxy type from fio. 4 is refused through pW.R. 1 and 2 set up SOCKS, with
            // SocksVersion 1 for type 2 and 0 for type 1, and authentication only when a user name
            // is set. 3 sets up a web tunnel. Any other value blanks both SOCKS and web tunnel
            // settings.
            switch (fio.t_)
            {
                case 4:
                    pW.R(1048578, "Cannot use the HTTP proxy server");
                    break;
                case 1:
                case 2:
                    b.UseSocks = true;
                    b.SocksUserCode = fio.b();
                    b.SocksPassword = fio.z();
                    b.SocksServer = fio.Gh();
                    b.SocksPort = fio.GG();
                    if (!SBStrUtils.__Global.StringIsEmpty(fio.b()))
                        b.SocksAuthentication = 1;
                    else
                        b.SocksAuthentication = 0;
                    b.SocksUseIPv6 = fio.Gr();
                    if (fio.t_ == 2)
                        b.SocksVersion = 1;
                    else
                        b.SocksVersion = 0;
                    break;
                case 3:
                    b.WebTunnelUserId = fio.b();
                    b.WebTunnelPassword = fio.z();
                    b.WebTunnelAddress = fio.Gh();
                    b.WebTunnelPort = fio.GG();
                    b.WebTunnelRequestHeaders.Text = fio.Gy();
                    b.WebTunnelAuthentication = fio.Gu();
                    break;
                default:
                    b.UseSocks = false;
                    b.SocksUserCode = "";
                    b.SocksPassword = "";
                    b.SocksServer = "";
                    b.SocksPort = 0;
                    b.SocksAuthentication = 0;
                    b.SocksUseIPv6 = false;
                    b.WebTunnelUserId = "";
                    b.WebTunnelPassword = "";
                    b.WebTunnelAddress = "";
                    b.WebTunnelPort = 0;
                    b.WebTunnelRequestHeaders.Text = "";
                    b.WebTunnelResponseHeaders.Text = "";
                    b.WebTunnelAuthentication = 0;
                    break;
            }

            b.LocalAddress = fip.JQ();
            b.LocalPort = fip.JJ();
            b.SocketTimeout = fip.z();
            b.IncomingSpeedLimit = fip.JD();
            b.OutgoingSpeedLimit = fip.Jt();
            b.UseIPv6 = fip.Jy();
            b.DNS.Port = (System.UInt16)fip.JO();
            fip.jc(b.DNS.Servers);
            b.DNS.QueryTimeout = fip.JS();
            b.DNS.TotalTimeout = fip.Jm();
            // DNS mode from fip.h. 1 turns the client's resolver off. 2 turns it on without
            // security and AllowStatuses 11. 3 turns it on with security and AllowStatuses 8. Any
            // other value keeps the DNS settings already on the client.
            switch (fip.h)
            {
                case 1:
                    b.DNS.Enabled = false;
                    break;
                case 2:
                    b.DNS.Enabled = true;
                    b.DNS.AllowStatuses = 11;
                    b.DNS.UseSecurity = false;
                    break;
                case 3:
                    b.DNS.Enabled = true;
                    b.DNS.AllowStatuses = 8;
                    b.DNS.UseSecurity = true;
                    break;
                default:
                    break;
            }

            this.fit = 0;
            this.fiu = "";
            this.y = "";
        }

        /// <summary>
        /// Line ending added by Send: the bytes from h.ah() when non-empty, otherwise a single byte
        /// 10 (line feed).
        /// </summary>
        protected internal System.Byte[] V()
        {
            System.Byte[] configured = this.h.ah();
            System.Byte[] lineEnd;
            if ((configured != null ? configured.Length : 0) > 0)
            {
                lineEnd = h.ah();
            }
            else
            {
                lineEnd = new System.Byte[1];
                lineEnd[0] = 10;
            }

            return lineEnd;
        }

        /// <summary>
        /// Connection check for reads. It also passes when the client is inactive but
        /// b.CanReceive(-2) returns true, so Poll and the Receive methods can still run then.
        /// </summary>
        protected internal void S()
        {
            if (!b.Active && !b.CanReceive(-2)) pW.R(1048579, "The client is not connected");
        }

        /// <summary>
        /// Strict connection check for writes and special commands: the client must be active.
        /// </summary>
        protected internal void u()
        {
            if (!b.Active) pW.R(1048579, "The client is not connected");
        }

        /// <summary>
        /// Final step of Q. It clears the worker reference and the working flag.
        /// </summary>
        protected internal void m()
        {
            try
            {
            }
            finally
            {
                this.fjc = null;
                this.fjb = false;
            }
        }

        public System.String Y() => b.Username;

        public void R(System.String value)
        {
            b.Username = value;
        }

        public System.String o() => b.Password;

        public void m(System.String value)
        {
            b.Password = value;
        }

        public Eg c() => fiw;

        /// <summary>
        /// Null discards the stored key through pW.e. Otherwise the stored Eg is reused or created,
        /// and loaded with the given key's s_, so the caller's object is not kept.
        /// </summary>
        public void w(Eg key)
        {
            if (key == null)
            {
                if (fiw != null)
                {
                    Object disposable = fiw;
                    pW.e(ref disposable);
                    fiw = (Eg)disposable;
                }
            }
            else
            {
                if (fiw == null) fiw = new Eg();
                fiw.i(key.s_);
            }
        }

        public Eg H() => fix;

        public Hr z() => fio;

        public Hp DJ() => fip;

        public DDQ DD() => this.fiq;

        public DDg Da() => this.k;

        public DJH DI() => fis;

        public zX Df() => fir;

        public System.Int32 DX() => b.AuthAttempts;

        public void x(System.Int32 value)
        {
            b.AuthAttempts = value;
        }

        public System.Boolean Dg() => b.Active;

        public System.String DB() => fiv;

        public void J(System.String value)
        {
            fiv = value;
        }

        public System.String DQ() => b.Subsystem;

        public void L(System.String value)
        {
            b.Subsystem = value;
        }

        public System.String DV() => b.Commands.Text;

        public void Q(System.String value)
        {
            b.Commands.Text = value;
        }

        public System.Boolean Dk() => fja;

        /// <summary>
        /// The mode can only change while no connection is in progress. During one, pW.R is called
        /// with code 34603010.
        /// </summary>
        public void i(System.Boolean value)
        {
            if (fjb)
                pW.R(34603010, "Cannot change mode when active");
            else
                fja = value;
        }

        /// <summary>
        /// LocalCharset and RemoteCharset always read as empty, and their setters ignore the value.
        /// </summary>
        public System.String DS() => "";

        public void u(System.String value)
        {
        }

        public System.String Dr() => "";

        public void P(System.String value)
        {
        }

        public System.String Du() => y;

        public System.String Dn() => fiu;

        public System.Int32 Dm() => fit;

        /// <summary>
        /// Runs one special command on the caller's thread. The client must be active, and the name
        /// is matched without regard to case: eof, keepalive or disconnect. pT exceptions pass
        /// through unchanged. Any other failure goes to lm.o with the write-error code 34603013.
        /// </summary>
        public void D(System.String special)
        {
            this.u();
            System.String lowered = SBStrUtils.__Global.StringToLower(special);
            try
            {
                if (lowered == "eof")
                    b.SendEOF();
                else if (lowered == "keepalive")
                    b.SendKeepAlive();
                else if (lowered == "disconnect")
                    this.DW();
                else
                    pW.R(1048577, "Unsupported special character");
            }
            catch(pT)
            {
                throw;
            }
            catch(System.Exception error)
            {
                lm.o(error, 34603013, "Failed to write data to the connection");
            }
        }

        /// <summary>
        /// Closes the client, ignoring any error, and then always runs D so the worker and working
        /// flag are cleared too.
        /// </summary>
        public void DW()
        {
            try
            {
                this.b.Close(true);
            }
            catch(System.Exception)
            {
            }
            finally
            {
                this.D();
            }
        }

        /// <summary>
        /// Reads extra named settings, with names compared through pW.x. Algorithm lists come from
        /// fiq.f with true and a per-category number. Names not matched here fall through to the
        /// base class.
        /// </summary>
        protected override System.String rp(System.String name)
        {
            if (pW.x(name, "ErrorOrigin"))
                return yn().yB((long)fiy);
            else if (pW.x(name, "ErrorSeverity"))
                return yn().yB((long)fiz);
            else if (pW.x(name, "SendCommandEOF"))
                return yn().yB(b.SendCommandEOF);
            else if (pW.x(name, "ThrottleControl"))
                return yn().yB(b.ThrottleControl);
            else if (pW.x(name, "LocalCharset"))
                return this.DS();
            else if (pW.x(name, "RemoteCharset"))
                return this.Dr();
            else if (pW.x(name, "BlockSize"))
                return yn().yB((long)fji);
            else if (pW.x(name, "CommandTimeout"))
                return yn().yB((long)b.CommandTimeout);
            else if (pW.x(name, "EarlyIdString"))
                return yn().yB(b.EarlyIdString);
            else if (pW.x(name, "KexAlgorithms"))
                return yn().yB(fiq.f(true, 0));
            else if (pW.x(name, "PublicKeyAlgorithms"))
                return yn().yB(fiq.f(true, 1));
            else if (pW.x(name, "EncryptionAlgorithms"))
                return yn().yB(fiq.f(true, 2));
            else if (pW.x(name, "MacAlgorithms"))
                return yn().yB(fiq.f(true, 4));
            else if (pW.x(name, "CompressionAlgorithms"))
                return yn().yB(fiq.f(true, 6));
            else if (pW.x(name, "AllAlgorithms"))
            {
                // The temporary list is passed to pW.e after its text has been read, including
                // when a step throws.
                SBStringList.TElStringList algorithms = 
                    new SBStringList.TElStringList();
                try
                {
                    fiq.t(true, algorithms);
                    return yn().yB(algorithms.Text);
                }
                finally
                {
                    Object disposable = algorithms;
                    pW.e(ref disposable);
                    algorithms = (SBStringList.TElStringList)disposable;
                }
            }
            else if (pW.x(name, "UseStrictKeyExchange"))
                return yn().yB((long)Ek.D(b.StrictKexMode));
            return base.rp(name);
        }

        /// <summary>
        /// Writes extra named settings. The algorithm list names have no branch here and go to the
        /// base class. A BlockSize change takes effect at the next ResetClient or the next worker
        /// start.
        /// </summary>
        protected override void M(System.String name, System.String value)
        {
            if (pW.x(name, "ErrorOrigin"))
                fiy = yn().t(value);
            else if (pW.x(name, "ErrorSeverity"))
                fiz = yn().t(value);
            else if (pW.x(name, "SendCommandEOF"))
                b.SendCommandEOF = yn().u(value);
            else if (pW.x(name, "ThrottleControl"))
                b.ThrottleControl = yn().u(value);
            else if (pW.x(name, "LocalCharset"))
                this.u(value);
            else if (pW.x(name, "RemoteCharset"))
                this.P(value);
            else if (pW.x(name, "BlockSize"))
                fji = yn().t(value);
            else if (pW.x(name, "CommandTimeout"))
                b.CommandTimeout = yn().t(value);
            else if (pW.x(name, "EarlyIdString"))
                b.EarlyIdString = yn().u(value);
            else if (pW.x(name, "UseStrictKeyExchange"))
                b.StrictKexMode = Ek.x(yn().t(value));
            else
                base.M(name, value);
        }

        /// <summary>
        /// Runs the base step first and then rebuilds the client, so every buffer, flag and exit
        /// detail returns to its initial value.
        /// </summary>
        protected override void yk()
        {
            base.yk();
            ResetClient();
        }

        /// <summary>
        /// Creates the helper objects and acquires locks T and r from the shared pool before
        /// ResetClient builds the client that uses them. fin must exist before ResetClient attaches
        /// it.
        /// </summary>
        public DIT(System.Object owner, System.Object context) : base(owner, context)
        {
            if (owner is DIo)
                this.fil = (DIo)owner;
            this.fin = new SBSSHKeyStorage.TElSSHMemoryKeyStorage((System.ComponentModel.Component)null);
            this.fim = null;
            this.b = null;
            this.h = null;
            this.k = null;
            this.fio = new Hr();
            this.fip = new Hp();
            this.fiq = new DDQ();
            this.fir = new zX();
            fir.Gj(new zf(this.u));
            this.fis = new DJH();
            this.T = SBSharedResource.__Global.SharedResourcePool().Acquire();
            this.r = SBSharedResource.__Global.SharedResourcePool().Acquire();
            this.fiw = null;
            this.fix = null;
            this.ResetClient();
        }

        /// <summary>
        /// Tears down in a fixed order. k.w() runs and h is dropped before k goes to pW.e. The
        /// client, key storage, terminal info and helper objects follow. fix and fiw are handled
        /// only when present. T and r go back to the pool before the base teardown.
        /// </summary>
        public override void ys()
        {
            this.k.w();
            this.h = null;
            System.Object disposable = this.k;
            pW.e(ref disposable);
            this.k = (DDg)disposable;
            disposable = this.b;
            pW.e(ref disposable);
            this.b = (SBSimpleSSH.TElSimpleSSHClient)disposable;
            disposable = this.fin;
            pW.e(ref disposable);
            this.fin = (SBSSHKeyStorage.TElSSHMemoryKeyStorage)disposable;
            disposable = this.fim;
            pW.e(ref disposable);
            this.fim = (SBSSHTerm.TElTerminalInfo)disposable;
            disposable = this.fio;
            pW.e(ref disposable);
            this.fio = (Hr)disposable;
            disposable = this.fip;
            pW.e(ref disposable);
            this.fip = (Hp)disposable;
            disposable = this.fiq;
            pW.e(ref disposable);
            this.fiq = (DDQ)disposable;
            disposable = this.fir;
            pW.e(ref disposable);
            this.fir = (zX)disposable;
            disposable = this.fis;
            pW.e(ref disposable);
            this.fis = (DJH)disposable;
            if (this.fix != null)
            {
                disposable = this.fix;
                pW.e(ref disposable);
                this.fix = (Eg)disposable;
            }

            if (this.fiw != null)
            {
                disposable = this.fiw;
                pW.e(ref disposable);
                this.fiw = (Eg)disposable;
            }

            SBSharedResource.__Global.SharedResourcePool().NeoReleaseAndNil(ref T);
            SBSharedResource.__Global.SharedResourcePool().NeoReleaseAndNil(ref r);
            base.ys();
        }

        /// <summary>
        /// Connect. It checks the address and refuses while already active or working, applies
        /// settings through o, and calls k with the before-open tag. fjb is set before opening, so
        /// a second Connect is refused while this one runs. In background mode, the worker does the
        /// open and this call returns at once.
        /// </summary>
        [pf("Connect")]
        public void m(System.String address, System.Int32 port)
        {
            if (pW.J(address)) pW.R(1048577, "No address specified");
            if (this.b.Active) pW.R(1048579, "The component is already connected");
            if (fjb) pW.R(34603010, "Component is in working state");
            this.o(address, port);
            this.k(0, "SSHClient.BeforeOpen.SSHClient", b);
            this.fjb = true;
            if (fja)
            {
                this.f();
            }
            else
            {
                try
                {
                    this.b.Open();
                }
                catch(System.Exception error)
                {
                    // A failed direct open stops the session through D before the error goes to
                    // lm.b. The web tunnel response is still captured by the finally block.
                    this.D();
                    lm.b(error, "Connection failed");
                }
                finally
                {
                    if (this.fio.t_ == 3)
                    {
                        this.fio.V(this.b.WebTunnelResponseHeaders.Text);
                        this.fio.w(this.b.WebTunnelResponseBody);
                    }
                }
            }
        }

        /// <summary>
        /// Disconnect needs an active client. In background mode, "disconnect" is appended to fjh,
        /// after any items already queued there. For example, "eof" becomes "eof;disconnect". In
        /// direct mode, it closes at once through DW.
        /// </summary>
        [pf("Disconnect")]
        public void DY()
        {
            if (!b.Active)
            {
                pW.R(1048579, "The client is not connected");
            }

            if (fja)
            {
                this.r.WaitToWrite();
                try
                {
                    if ((this.fjh ?? "").Length > 0)
                        this.fjh = this.fjh + ";" + "disconnect";
                    else
                        this.fjh = "disconnect";
                }
                finally
                {
                    r.Done();
                }
            }
            else
            {
                this.DW();
            }
        }

        /// <summary>
        /// ConnectAndExec uses the same checks and setup as Connect, but does not set fjb and does
        /// not call Open. The command runs through ExecuteCommand.
        /// </summary>
        [pf("ConnectAndExec")]
        public System.Byte[] I(System.String address, System.Int32 port, System.String command, System.Boolean returnOutput, 
            System.Boolean includeErrorOutput)
        {
            if (pW.J(address)) pW.R(1048577, "No address specified");
            if (b.Active) pW.R(1048579, "The component is already connected");
            if (fjb) pW.R(34603010, "Component is in working state");
            this.o(address, port);
            this.k(0, "SSHClient.BeforeExecuteCommand.SSHClient", b);
            System.Byte[] result = default(System.Byte[]);
            try
            {
                // With returnOutput, the client's output is returned, including extended output
                // when includeErrorOutput is set. Otherwise, the output goes into a local array
                // and the result comes from pW.Wh of that array.
                if (returnOutput)
                    result = b.ExecuteCommand(command, includeErrorOutput);
                else
                {
                    System.Byte[] output = new System.Byte[0];
                    b.ExecuteCommand(command, ref output);
                    result = pW.Wh(output);
                }
            }
            catch (pT)
            {
                throw;
            }
            catch(System.Exception error)
            {
                lm.o(error, 34603011, "Command execution failed");
            }

            return result;
        }

        /// <summary>
        /// Ping needs an active client. Background mode queues "keepalive" behind earlier special
        /// commands. Direct mode sends it at once through D.
        /// </summary>
        [pf("Ping")]
        public void Do()
        {
            if (!b.Active) pW.R(1048579, "The client is not connected");
            if (fja)
            {
                this.r.WaitToWrite();
                try
                {
                    if ((this.fjh ?? "").Length > 0)
                        this.fjh = this.fjh + ";" + "keepalive";
                    else
                        this.fjh = "keepalive";
                }
                finally
                {
                    r.Done();
                }
            }
            else
            {
                this.D("keepalive");
            }
        }

        /// <summary>
        /// Poll is accepted only while fjb is set. In background mode, it checks both receive
        /// counters under T. If both are zero, it sleeps once for the full timeout and checks
        /// again, without waking early when data arrives.
        /// </summary>
        [pf("Poll")]
        public System.Boolean c(System.Int32 timeout)
        {
            System.Boolean available = false;
            this.S();
            if (!fjb) pW.R(34603010, "Component is in working state");
            if (fja)
            {
                T.WaitToRead();
                try
                {
                    available = (X > 0 ? true : fjg > 0);
                }
                finally
                {
                    T.Done();
                }

                if (!available)
                {
                    SBThreading.__Global.Sleep(timeout);
                    T.WaitToRead();
                    try
                    {
                        available = (X > 0 ? true : fjg > 0);
                    }
                    finally
                    {
                        T.Done();
                    }
                }
            }
            else
            {
                try
                {
                    available = b.CanReceive(timeout);
                }
                catch (pT)
                {
                    throw;
                }
                catch(System.Exception error)
                {
                    // In direct mode, a non-pT failure still reports data as available when
                    // b.CanReceive(-2) is true. Otherwise the failure goes to lm.o with code
                    // 34603012.
                    if (b.CanReceive(-2))
                        available = true;
                    else
                        lm.o(error, 34603012, "Failed to read data from the connection");
                }
            }

            return available;
        }

        [pf("Receive")]
        public System.String DT()
        {
            this.S();
            System.String text = default(System.String);
            // In background mode, the whole regular buffer is decoded at once, as UTF-8 when the
            // client uses UTF-8 and byte by byte otherwise, and X is reset to 0. With nothing
            // buffered, the result is an empty string. A write lock is needed because X changes.
            if (fja)
            {
                T.WaitToWrite();
                try
                {
                    if (X > 0)
                    {
                        if (this.b.UseUTF8)
                            text = SBStrUtils.__Global.UTF8ToStr(SBBufferUtils.__Global.CloneArrayPtr(fje, 0, X));
                        else
                            text = SBUtils.__Global.StringOfBytes(fje, 0, X);
                        X = 0;
                    }
                    else
                        text = "";
                }
                finally
                {
                    T.Done();
                }
            }
            else
            {
                try
                {
                    text = b.ReceiveText();
                }
                catch (pT)
                {
                    throw;
                }
                catch(System.Exception error)
                {
                    lm.o(error, 34603012, "Failed to read data from the connection");
                }
            }

            return text;
        }

        /// <summary>
        /// Returns up to maxLength regular bytes. With X = 10000 and maxLength = 4096, 4096 bytes
        /// are returned and the other 5904 move to the front, leaving X = 5904.
        /// </summary>
        [pf("ReceiveBytes")]
        public System.Byte[] z(System.Int32 maxLength)
        {
            this.S();
            System.Int32 count;
            System.Byte[] data;
            if (fja)
            {
                T.WaitToWrite();
                try
                {
                    if (X > 0)
                    {
                        count = (System.Int32)SBUtils.__Global.Min((long)maxLength, (long)X);
                        data = new System.Byte[count];
                        pW.q(fje, 0, data, 0, count);
                        pW.q(fje, count, fje, 0, X - count);
                        X -= count;
                    }
                    else
                        data = pW.ar();
                }
                finally
                {
                    T.Done();
                }
            }
            else
            {
                // In direct mode, a buffer of maxLength is offered for regular data with no
                // extended buffer. length then holds the count delivered, and pW.L is called with
                // that count before returning.
                System.Int32 extLength = 0;
                System.Int32 length = maxLength;
                data = new System.Byte[length];
                System.Byte[] extData = null;
                try
                {
                    b.ReceiveData(ref data, ref length, ref extData, ref extLength);
                    data = pW.L(data, length);
                }
                catch (pT)
                {
                    throw;
                }
                catch(System.Exception error)
                {
                    lm.o(error, 34603012, "Failed to read data from the connection");
                }
            }

            return data;
        }

        /// <summary>
        /// Stream 0 reads regular data, and any other value reads extended data. Each stream's
        /// whole buffer is taken and its counter reset, as in DT.
        /// </summary>
        [pf("ReceiveFrom")]
        public System.String RG(System.Int32 stream)
        {
            this.S();
            System.String text = default(System.String);
            if (fja)
            {
                T.WaitToWrite();
                try
                {
                    if (stream == 0)
                    {
                        if (X > 0)
                        {
                            if (this.b.UseUTF8)
                                text = SBStrUtils.__Global.UTF8ToStr(SBBufferUtils.__Global.CloneArrayPtr(fje, 0, X));
                            else
                                text = SBUtils.__Global.StringOfBytes(fje, 0, X);
                            X = 0;
                        }
                        else
                            text = "";
                    }
                    else if (fjg > 0)
                    {
                        if (this.b.UseUTF8)
                            text = SBStrUtils.__Global.UTF8ToStr(SBBufferUtils.__Global.CloneArrayPtr(this.fjf, 0, this.fjg));
                        else
                            text = SBUtils.__Global.StringOfBytes(fjf, 0, fjg);
                        fjg = 0;
                    }
                    else
                        text = "";
                }
                finally
                {
                    T.Done();
                }
            }
            else
            {
                try
                {
                    if (stream == 0)
                        text = b.ReceiveText();
                    else
                        text = b.ReceiveExtendedText();
                }
                catch (pT)
                {
                    throw;
                }
                catch(System.Exception error)
                {
                    lm.o(error, 34603012, "Failed to read data from the connection");
                }
            }

            return text;
        }

        /// <summary>
        /// Same rules as z, with stream 0 for regular data and any other value for extended data.
        /// </summary>
        [pf("ReceiveBytesFrom")]
        public System.Byte[] Y(System.Int32 stream, System.Int32 maxLength)
        {
            this.S();
            System.Int32 count;
            System.Byte[] data;
            if (fja)
            {
                T.WaitToWrite();
                try
                {
                    if (stream == 0)
                    {
                        if (X > 0)
                        {
                            count = (System.Int32)SBUtils.__Global.Min((long)maxLength, (long)X);
                            data = new System.Byte[count];
                            pW.q(fje, 0, data, 0, count);
                            pW.q(fje, count, fje, 0, X - count);
                            X -= count;
                        }
                        else
                            data = pW.ar();
                    }
                    else if (fjg > 0)
                    {
                        count = (System.Int32)SBUtils.__Global.Min((long)maxLength, (long)fjg);
                        data = new System.Byte[count];
                        pW.q(fjf, 0, data, 0, count);
                        pW.q(fjf, count, fjf, 0, fjg - count);
                        fjg -= count;
                    }
                    else
                        data = pW.ar();
                }
                finally
                {
                    T.Done();
                }
            }
            else
            {
                System.Int32 length = maxLength;
                System.Int32 otherLength = 0;
                data = new System.Byte[length];
                System.Byte[] otherData = null;
                try
                {
                    if (stream == 0)
                    {
                        b.ReceiveData(ref data, ref length, ref otherData, ref otherLength);
                        data = pW.L(data, length);
                    }
                    else
                    {
                        // For extended data, the argument pairs are swapped, so the caller's
                        // buffer and length receive the extended stream while the regular stream
                        // goes to otherData.
                        b.ReceiveData(ref otherData, ref otherLength, ref data, ref length);
                        data = pW.L(data, length);
                    }
                }
                catch (pT)
                {
                    throw;
                }
                catch(System.Exception error)
                {
                    lm.o(error, 34603012, "Failed to read data from the connection");
                }
            }

            return data;
        }

        /// <summary>
        /// Send needs an active client. In background mode, the text is encoded (UTF-8 when the
        /// client uses it) and queued with the optional line ending, and Q sends it later. For
        /// example, "ls" with the default ending adds 3 bytes to s. In direct mode, SendText runs
        /// and then the line ending goes as a separate SendData.
        /// </summary>
        [pf("Send")]
        public void L(System.String text, System.Boolean appendLineEnd)
        {
            this.u();
            System.Byte[] textBytes, lineEnd;
            if (fja)
            {
                if (this.b.UseUTF8)
                    textBytes = SBStrUtils.__Global.StrToUTF8(text);
                else
                    textBytes = SBUtils.__Global.BytesOfString(text);
                if (appendLineEnd)
                    lineEnd = this.V();
                else
                    lineEnd = pW.ar();
                System.Int32 textLength = (textBytes != null ? textBytes.Length : 0);
                System.Int32 lineEndLength = (lineEnd != null ? lineEnd.Length : 0);
                if (textLength + lineEndLength > 0)
                {
                    this.r.WaitToWrite();
                    try
                    {
                        // When the queue would overflow, a new length of s plus this write plus
                        // 16384 is requested before the bytes are placed at offset s.
                        if (s + textLength + lineEndLength > (fjd != null ? fjd.Length : 0))
                            fjd = pW.L(fjd, s + textLength + lineEndLength + 16384);
                        if (textLength > 0) pW.q(textBytes, 0, fjd, s, textLength);
                        if (lineEndLength > 0) pW.q(lineEnd, 0, fjd, s + textLength, lineEndLength);
                        s += textLength;
                        s += lineEndLength;
                    }
                    finally
                    {
                        r.Done();
                    }
                }
            }
            else
            {
                try
                {
                    b.SendText(text);
                    if (appendLineEnd)
                    {
                        lineEnd = this.V();
                        if ((lineEnd != null ? lineEnd.Length : 0) > 0)
                        {
                            b.SendData(lineEnd, 0, lineEnd != null ? lineEnd.Length : 0);
                        }
                    }
                }
                catch (pT)
                {
                    throw;
                }
                catch(System.Exception error)
                {
                    lm.o(error, 34603013, "Failed to write data to the connection");
                }
            }
        }

        /// <summary>
        /// SendBytes needs an active client. A null or empty array queues nothing in background
        /// mode. In direct mode, the bytes go to the client at once.
        /// </summary>
        [pf("SendBytes")]
        public void RR(System.Byte[] data)
        {
            this.u();
            if (fja)
            {
                System.Int32 length = (data != null ? data.Length : 0);
                if (length > 0)
                {
                    this.r.WaitToWrite();
                    try
                    {
                        if (s + length > (fjd != null ? fjd.Length : 0))
                        {
                            fjd = pW.L(fjd, s + length + 16384);
                        }

                        pW.q(data, 0, fjd, s, length);
                        s += length;
                    }
                    finally
                    {
                        r.Done();
                    }
                }
            }
            else
            {
                try
                {
                    b.SendData(data, 0, data != null ? data.Length : 0);
                }
                catch (pT)
                {
                    throw;
                }
                catch(System.Exception error)
                {
                    lm.o(error, 34603013, "Failed to write data to the connection");
                }
            }
        }

        /// <summary>
        /// The name is checked before queuing, so Q only ever receives eof, disconnect or
        /// keepalive. It is queued in lower case in background mode, or run at once through D in
        /// direct mode.
        /// </summary>
        [pf("SendSpecial")]
        public void Rm(System.String special)
        {
            this.u();
            System.String lowered = SBStrUtils.__Global.StringToLower(special);
            if (!(lowered == "eof" || lowered == "disconnect" || lowered == "keepalive"))
            {
                pW.R(1048577, "Unsupported special character");
            }

            if (fja)
            {
                this.r.WaitToWrite();
                try
                {
                    if ((this.fjh ?? "").Length > 0)
                        this.fjh = this.fjh + ";" + lowered;
                    else
                        this.fjh = lowered;
                }
                finally
                {
                    r.Done();
                }
            }
            else
            {
                this.D(special);
            }
        }

        /// <summary>
        /// Returns the single shared descriptor created by xn's static constructor.
        /// </summary>
        public override pu.wy yn() => DIT.xn.T;

        /// <summary>
        /// Descriptor for this class. It reports DIT as its type, and W creates a new DIT for an
        /// owner and context. The other overrides only call the base.
        /// </summary>
        public class xn : lH.wE
        {
            internal static readonly DIT.xn T;

            public xn()
            {
            }

            public override System.Type yZ() => typeof(DIT);

            static xn() => T = new DIT.xn();

            public override System.Object W(
                     System.Object owner, System.Object context) => 
                new DIT(owner, context);

            public override void dT() => base.dT();

            public override void dr() => base.dr();
        }
    }
}
