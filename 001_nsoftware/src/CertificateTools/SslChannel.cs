/*
 * Runs a TLS session over a socket channel through the Windows SSPI/Schannel APIs. Network bytes
 * come in through WriteRange and are buffered in receiveBuffer. They are then driven through the
 * handshake or decrypted record by record, and the plaintext goes to the channel through
 * ReceiveData or is pulled with ReadBytes. Outgoing data goes through WriteBlock, which encrypts
 * it in chunks sized by QueryStreamSizes once encryptWrites is set. The setters must run before
 * SetCallback, which gets or reuses a credential handle and, for a client, starts the handshake;
 * CryptoApiException maps CryptoAPI error codes to messages.
 */
using System;
using System.Collections;
using System.Net.Sockets;
using nsoftware.Sys.Internal.Public;

#pragma warning disable
#pragma warning disable 0168, 1591
namespace CertificateTools
{
    internal partial class SslChannel : ExpectSession, IClientSession
    {
        private const int FirstMode = 1;
        private const int SecondMode = 2;
        /// <summary>
        /// True once the channel decrypts incoming records; it selects between the decrypted count
        /// and the raw count in IsOpen, ReadBytes and ProcessReceived.
        /// </summary>
        private bool secured;
        private bool encryptWrites;
        /// <summary>
        /// Set when the peer ends the session; once receiveBuffer drains, ReadBytes closes the
        /// session and both readers switch the channel back to blocking.
        /// </summary>
        private bool sessionEnded;
        private bool handshaking;

        /// <summary>
        /// Set by DecryptRecord when the peer asks to renegotiate; ProcessReceived turns it into
        /// handshaking = true and clears it.
        /// </summary>
        private bool renegotiateRequested;

        /// <summary>
        /// Decides whether SetCallback keeps a matching credential handle from an earlier session
        /// instead of acquiring a new one.
        /// </summary>
        private bool reuseSession;
        private bool credentialOption;
        private bool debugMode;
        /// <summary>
        /// Passed unchanged to CertLib.AcquireCredentials and to the credential match check.
        /// </summary>
        private int credentialFlags;
        /// <summary>
        /// Protocol bit mask used for credential acquisition and shown by DescribeProtocols;
        /// SetTimeoutValue is what assigns it.
        /// </summary>
        private int enabledProtocols;
        private int configValue;
        /// <summary>
        /// When secured, receiveBuffer[0, decryptedCount) holds plaintext ready to hand out and
        /// [decryptedCount, bufferCount) holds bytes not yet decrypted.
        /// </summary>
        private int decryptedCount;
        /// <summary>
        /// Total bytes held at the front of receiveBuffer, plaintext and ciphertext together.
        /// </summary>
        private int bufferCount;
        /// <summary>
        /// The header, maximum message and trailer sizes come from QueryStreamSizes and lay out
        /// sendBuffer as header, payload, trailer.
        /// </summary>
        private int headerSize;
        private int maxMessageSize;
        private int trailerSize;
        private int extraOption;
        private byte[] receiveBuffer;
        private byte[] sendBuffer;
        public static bool IsWindowsXp;
        public static bool IsWindows81OrLater;
        private CredentialHandle credentials;
        private SecHandle context;
        private Certificate2 certificate;
        private ISocketChannel channel;
        private ISslEventListener listener;

        /// <summary>
        /// Works out the OS flags once per process. The XP flag gates a workaround in
        /// DecryptRecord.
        /// </summary>
        static SslChannel()
        {
            Version version = System.Environment.OSVersion.Version;
            IsWindowsXp = version.Major == 5 && version.Minor == 1;
            try
            {
                // The high 16 bits hold the major version and the low 16 bits the minor. For
                // example, 0x00060003 gives 6.3, so IsWindows81OrLater is true. If the call
                // throws, the flag stays false.
                int ntVersion = RtlLib.GetWin32NTVersion();
                int minor = ntVersion & 0xffff;
                int major = ntVersion >> 16;
                IsWindows81OrLater = major > 6 || (major == 6 && minor >= 3);
            }
            catch (Exception)
            {
            }
        }

        private bool isClient = true;

        private bool verifyCertificate = true;

        /// <summary>
        /// Lets DecryptRecord accept a peer's renegotiation. When false, a decryption error also
        /// aborts the connection.
        /// </summary>
        private bool allowRenegotiation = true; // allow renegotiation
        private SslOptions options = new SslOptions();
        private string user = "";
        private string password = "";
        private string serverName = "";
        /// <summary>
        /// Comma-separated host names that BuildServerNameExtension turns into a server name
        /// extension. SetServerName writes it, not serverName.
        /// </summary>
        private string sniHostNames = ""; // sni hostname
        private string statusText = "";
        /// <summary>
        /// Holds the negotiated version, cipher, key size and key exchange details written by
        /// GetConnectionInfo. GetOptions exposes it and GetNegotiatedVersion reads it.
        /// </summary>
        private Hashtable properties = new Hashtable(6);
        private string host = "";
        /// <summary>
        /// writeLock serializes WriteBlock calls; readLock serializes WriteRange and, through it,
        /// every change ProcessReceived makes to receiveBuffer.
        /// </summary>
        private Object writeLock = new Object();
        private Object readLock = new Object();

        /// <summary>
        /// Only stores the settings; no native resources are acquired until SetCallback runs.
        /// </summary>
        public SslChannel(bool client, bool option, int flags, string name, int config, bool reuse, int extra, bool debug)
            : base(new Object())
        {
            isClient = client;
            credentialOption = option;

            credentialFlags = flags;
            serverName = name;
            configValue = config;
            reuseSession = reuse;
            extraOption = extra;
            debugMode = debug;
        }

        /// <summary>
        /// The context is deleted first and any error from that is swallowed. The finally block
        /// makes sure base resources are released even if deletion throws.
        /// </summary>
        protected override void CloseCore()
        {
            try
            {
                DeleteContext();
            }
            catch
            {
            }
            finally
            {
                base.ReleaseResources();
            }
        }

        public void SetUser(string value)
        {
            user = value;
        }

        public void SetPassword(string value)
        {
            password = value;
        }

        public void SetSecure(bool value)
        {
            verifyCertificate = value;
        }

        public void SetSource(Certificate2 value)
        {
            certificate = value;
        }

        /// <summary>
        /// Returns the credential handle so another instance can take it with SetState and reuse it
        /// when reuseSession is on.
        /// </summary>
        public object GetState()
        {
            return credentials;
        }

        public void SetState(object value)
        {
            // The cast throws InvalidCastException for any non-null value that is not a
            // CredentialHandle.
            credentials = (CredentialHandle)value;
        }

        /// <summary>
        /// Despite its name, this stores the protocol bit mask in enabledProtocols.
        /// </summary>
        public void SetTimeoutValue(int value)
        {
            enabledProtocols = value;
        }

        /// <summary>
        /// The argument is ignored.
        /// </summary>
        public void SetHandler(SessionCache value)
        {
        }

        /// <summary>
        /// Only an ISslEventListener is kept. Any other value is ignored and leaves an earlier
        /// listener in place. SetCallback and the receive path call the listener without a null
        /// check, so one must be set first.
        /// </summary>
        public void SetTag(Object value)
        {
            if (value is ISslEventListener)
            {
                listener = (ISslEventListener)value;
            }
        }

        /// <summary>
        /// Stores the value as the session reuse switch read by SetCallback.
        /// </summary>
        public void SetCompression(bool value)
        {
            reuseSession = value;
        }

        public void SetDebugMode(bool value)
        {
            debugMode = value;
        }

        /// <summary>
        /// Stores the value as the renegotiation policy used by DecryptRecord.
        /// </summary>
        public void SetRequireTls(bool value)
        {
            allowRenegotiation = value;
        }

        public Object GetContext()
        {
            return context;
        }

        public void SetServerName(string value)
        {
            sniHostNames = value;
        }

        public string GetStatusText()
        {
            return statusText;
        }

        public void SetOptions(SslOptions value)
        {
            options = value;
        }

        public void SetHost(string value)
        {
            host = value;
        }

        public Hashtable GetOptions()
        {
            return properties;
        }

        /// <summary>
        /// Starts a session on the given channel. It resets all receive state, sets up credentials,
        /// and for a client sends the first handshake message. Every failure comes out as a
        /// NativeException.
        /// </summary>
        public void SetCallback(ISocketChannel value)
        {
            channel = value;
            // A fresh 64 KB receive buffer; WriteRange grows it if a delivery does not fit.
            receiveBuffer = new byte[65536];
            bufferCount = 0;
            sessionEnded = false;
            secured = encryptWrites = false;
            statusText = "";
            handshaking = true;
            try
            {
                IntPtr certHandle = certificate == null ? IntPtr.Zero : certificate.GetNativeHandle();
                // A reused handle is kept only if it was set up with the same protocols, role,
                // verification, flags, user, server name and certificate; otherwise it is released
                // here.
                if (reuseSession && credentials != null &&
                    !credentials.MatchesConfig(enabledProtocols, isClient, verifyCertificate, credentialOption, credentialFlags, user, serverName, certHandle))
                {
                    credentials.Dispose();
                    credentials = null;
                }

                if (!reuseSession || credentials == null)
                {
                    try
                    {
                        SecHandle handle = null;
                        if (credentials != null)
                        {
                            credentials.Dispose();
                            credentials = null;
                        }
                        // An NSSystemException from acquisition becomes a NativeException with
                        // code 273. The outer catch then wraps that in another NativeException.
                        handle = nsoftware.Sys.Internal.Public.CertLib.AcquireCredentials(
                            enabledProtocols, isClient, verifyCertificate, credentialOption, credentialFlags, user, serverName, certHandle, null);
                        // Configure records the settings on the handle, so the MatchesConfig check
                        // can compare against them on a later SetCallback.
                        credentials = new CredentialHandle(handle);
                        credentials.Configure(enabledProtocols, isClient, verifyCertificate, credentialOption, credentialFlags, user, serverName, certHandle);
                        listener.FireSSLStatus(DescribeProtocols(enabledProtocols));
                    }
                    catch (NSSystemException ex)
                    {
                        throw new NativeException(ex, 273, ex.Message);
                    }
                }
                else
                {
                    listener.FireSSLStatus("Resuming previous SSL session.");
                }

                // A server waits for the peer's first message instead of starting the handshake.
                if (isClient)
                {
                    listener.FireSSLStatus("Starting secure channel handshake.");
                    StartHandshake();
                }

                // Lines the decrypted count up with whatever bufferCount is after the handshake
                // start.
                decryptedCount = bufferCount;
            }
            catch (Exception ex)
            {
                throw new NativeException(ex);
            }
        }

        /// <summary>
        /// Reports whether there is data to hand out. When secured, that means decrypted bytes are
        /// waiting; otherwise it means the handshake is over and raw bytes are buffered.
        /// </summary>
        public bool IsOpen()
        {
            if (secured)
            {
                return decryptedCount > 0;
            }

            return !handshaking && bufferCount > 0;
        }

        /// <summary>
        /// Copies from the front of receiveBuffer and moves the remaining bytes down. For example,
        /// with bufferCount 100, decryptedCount 40 and count 64 on a secured channel, it copies 40
        /// bytes and leaves bufferCount 60 and decryptedCount 0.
        /// </summary>
        public int ReadBytes(byte[] buffer, int offset, int count)
        {
            // Clamps to the space left in the caller's buffer, and then to the plaintext or raw
            // bytes available.
            count = Math.Min(buffer.Length - offset, count);
            if (secured)
            {
                count = Math.Min(decryptedCount, count);
            }
            else
            {
                count = Math.Min(bufferCount, count);
            }

            Array.Copy(receiveBuffer, 0, buffer, offset, count);
            Array.Copy(receiveBuffer, count, receiveBuffer, 0, bufferCount - count);
            bufferCount -= count;
            if (secured)
            {
                decryptedCount -= count;
            }

            // After the peer ended the session and the last byte has been read, the session is
            // closed and the channel goes back to blocking mode.
            if (sessionEnded && bufferCount == 0)
            {
                CloseSession();
                channel.SetBlocking(true);
            }

            return count;
        }

        /// <summary>
        /// Entry point for bytes read from the network. They are appended to receiveBuffer under
        /// readLock and processed straight away.
        /// </summary>
        public void WriteRange(byte[] data, int offset, int count)
        {
            lock (readLock)
            {
                // The new buffer is exactly large enough plus one byte. For example, with a
                // 65536-byte buffer holding 65000 bytes, a 1000-byte delivery grows it to 66001.
                if (count > receiveBuffer.Length - bufferCount)
                {
                    // not enough room, expand the buffer 
                    byte[] expanded = new byte[bufferCount + count + 1];
                    Array.Copy(receiveBuffer, 0, expanded, 0, receiveBuffer.Length);
                    receiveBuffer = expanded;
                }

                Array.Copy(data, offset, receiveBuffer, bufferCount, count);
                ProcessReceived(count);
            }
        }

        /// <summary>
        /// Advances the session with the newly appended bytes. It runs handshake steps or decrypts
        /// records until one reports there is nothing more to do, then delivers whatever is ready
        /// to the channel. A count of zero means the remote side closed.
        /// </summary>
        private void ProcessReceived(int count)
        {
            if (count == 0)
            {
                // Closing during the handshake ends it, so the delivery step below runs instead of
                // waiting.
                if (handshaking)
                {
                    String message = "Remote end disconnected during SSL handshake.";
                    listener.FireSSLStatus(message);
                    handshaking = false;
                }
            }
            else
            {
                bufferCount += count;
                if (handshaking)
                {
                    listener.FireSSLStatus("Receiving " + count + " bytes of handshake data.");
                }

                // A single delivery can hold several records. Each ContinueHandshake or
                // DecryptRecord call returns whether another pass is worth trying.
                bool more = secured || handshaking;
                while (more) // allow more than one record in the buffer
                {
                    // A renegotiation request from the previous record switches this loop back to
                    // handshake steps before more data is read.
                    if (renegotiateRequested)
                    {
                        handshaking = true;
                        renegotiateRequested = false;
                    }

                    if (handshaking)
                    {
                        more = ContinueHandshake();
                    }
                    else if (secured)
                    {
                        more = DecryptRecord();
                    }
                }
            }

            // Handles a request raised by the last record. Only a client sends a new handshake
            // start; a server just waits in handshake mode for the peer.
            if (renegotiateRequested) // renegotiation was requested
            {
                if (isClient)
                {
                    StartHandshake();
                }

                handshaking = true;
                renegotiateRequested = false;
            }

            // Offers the ready bytes to the channel: the plaintext prefix when secured, otherwise
            // everything raw. ReceiveData returns how many it took, and only those bytes are
            // removed from the front.
            if (!handshaking)
            {
                int available = secured ? decryptedCount : bufferCount;
                available = channel.ReceiveData(receiveBuffer, 0, available);
                if (secured)
                {
                    decryptedCount -= available;
                }

                bufferCount -= available;
                Array.Copy(receiveBuffer, available, receiveBuffer, 0, bufferCount);
            }

            if (sessionEnded && bufferCount == 0)
            {
                channel.SetBlocking(true);
            }
        }

        /// <summary>
        /// Sends application data. If the handshake has not finished it throws SocketException
        /// 10035 (WSAEWOULDBLOCK). With encryption active, each chunk is encrypted in sendBuffer
        /// and sent separately.
        /// </summary>
        public void WriteBlock(byte[] data, int offset, int count, int writeType)
        {
            lock (writeLock)
            {
                CheckHandshake();
                if (handshaking)
                {
                    throw new SocketException(10035);
                }

                if (encryptWrites)
                {
                    int written = 0;
                    while (count > 0)
                    {
                        // Chunks are capped at the stream's maximum message size. For example,
                        // 40000 bytes with maxMessageSize 16384 go out as 16384, 16384 and 7232.
                        int chunk = Math.Min(count, maxMessageSize);
                        // The plaintext is placed after headerSize bytes, so Encrypt can fill in
                        // the header and trailer around it in place.
                        Array.Copy(data, offset, sendBuffer, headerSize, chunk);
                        int encrypted = 0;
                        try
                        {
                            encrypted =
                                SSLSockFilter.Encrypt(sendBuffer, headerSize, trailerSize, chunk, context);
                        }
                        catch (NSSystemException ex)
                        {
                            throw new NativeException(ex, 283, ex.Message);
                        }

                        // The encrypted length is sent along with the plaintext chunk length.
                        // Write type 2 also passes the channel a copy of that plaintext, and type
                        // 3 passes null.
                        channel.SendData(sendBuffer, 0, encrypted, 1, chunk);
                        if (writeType == 2)
                        {
                            byte[] plain = new byte[chunk];
                            Array.Copy(data, offset, plain, 0, chunk);
                            channel.SendBuffer(plain);
                        }
                        else if (writeType == 3)
                        {
                            channel.SendBuffer(null);
                        }

                        count -= chunk;
                        offset += chunk;
                        written += chunk;
                    }

                    return;
                }

                // Before encryption is active, the data goes out unchanged with the caller's write
                // type.
                channel.SendData(data, offset, count, writeType, count);
            }
        }

        /// <summary>
        /// Turns a native certificate handle into PEM text by going through DER, then base64, then
        /// a CERTIFICATE block. An empty or missing encoding throws.
        /// </summary>
        private String GetCertificatePem(IntPtr handle)
        {
            byte[] encoded = nsoftware.Sys.Internal.Public.CertLib.GetDEREncoded(handle);
            if (encoded == null || encoded.Length == 0)
            {
                throw new Exception();
            }

            return StringUtil.ToPemString(StringUtil.WrapPem(StringUtil.EncodeBase64(encoded), "CERTIFICATE"));
        }

        /// <summary>
        /// Decrypts the record that starts at decryptedCount. LocateData then moves the counts so
        /// the new plaintext extends the decrypted prefix. Returns true while still secured and
        /// ciphertext remains for another pass.
        /// </summary>
        private bool DecryptRecord()
        {
            SecBuffer[] buffers = new SecBuffer[4];
            int status = SSLSockFilter.DecryptData(buffers, context, receiveBuffer, decryptedCount, bufferCount);
            // For this status the method returns before LocateData, so no counts change and the
            // partial record stays buffered until more bytes arrive.
            if (status == -2146893032)
            {
                return false;
            }

            // some servers don't send a 0-length buffer in the SEC_I_CONTEXT_EXPIRED case, but send a well-formed data record indicating end of session
            if (IsWindowsXp && status == 0)
            {
                // On XP only: a zero-length data buffer (type 1) together with an alert record
                // (content type 21 at decryptedCount) is treated the same as status 590615.
                for (int i = 1; i < buffers.Length; i++)
                {
                    if (buffers[i].BufferType == 1u && buffers[i].cbBuffer == 0)
                    {
                        if (receiveBuffer[decryptedCount] != 21)
                        {
                            break;
                        }

                        status = 590615;
                        break;
                    }
                }
            }

            // Status 590615 is handled as the end of the session. Once writes are encrypted, the
            // session is closed here too.
            if (status == 590615)
            {
                sessionEnded = true;
                secured = false;
                listener.FireSSLStatus("Remote end signaled end of session.");
                if (encryptWrites)
                {
                    CloseSession();
                }
            }
            else if (status == 590625)
            {
                // Renegotiation is accepted when the policy allows it, or when the negotiated
                // version recorded by GetConnectionInfo is TLS1.3. Otherwise a TLS
                // no_renegotiation alert (100) goes to the peer.
                if (allowRenegotiation || GetNegotiatedVersion().Equals("TLS1.3", StringComparison.Ordinal))
                {
                    renegotiateRequested = true;
                    listener.FireSSLStatus("Renegotiate.");
                }
                else
                {
                    listener.FireSSLStatus("Renegotiate is disabled. Send NO_RENEGOTIATION alert message.");
                    SendAlert(false, 100);
                }
            }
            else if (status != 0)
            {
                // Any other failure throws NativeException 284 with the system message. When
                // renegotiation is disallowed, the connection is aborted first.
                if (!allowRenegotiation)
                {
                    AbortConnection();
                }

                String message = "Error decrypting data: " + NSSystem.FormatMessage(status);
                throw new NativeException(284, message);
            }

            // This also runs after the end-of-session and renegotiation statuses, so the counts
            // cover the record just handled.
            SSLSockFilter.LocateData(receiveBuffer, buffers, ref decryptedCount, ref bufferCount);
            return secured && bufferCount > decryptedCount;
        }

        /// <summary>
        /// Reads the stream sizes of the established context and allocates sendBuffer as header
        /// plus maximum message plus trailer. WriteBlock depends on this having run.
        /// </summary>
        private void QueryStreamSizes()
        {
            SecPkgContext_StreamSizes sizes;
            sizes = new SecPkgContext_StreamSizes();
            int status = SSLSockFilter.QueryContextAttributes(context, ref sizes);
            if (status != 0)
            {
                // Raise always throws, so a nonzero status ends the method here with the status in
                // hex.
                Raise(new SystemException("Could not retrieve needed SSL parameters from the system: 0x" + status.ToString("x")));
                return;
            }

            headerSize = sizes.cbHeader;
            maxMessageSize = sizes.cbMaximumMessage;
            trailerSize = sizes.cbTrailer;
            try
            {
                sendBuffer = new byte[headerSize + maxMessageSize + trailerSize];
            }
            catch (SystemException ex)
            {
                Raise(ex);
            }
        }

        /// <summary>
        /// Turns any error into a NativeException. It hands that to the channel, and to the
        /// listener as an error event if the listener is a ByteConstants, passing the original
        /// exception's message.
        /// </summary>
        private void ReportError(Exception error)
        {
            NativeException nativeError;
            if (error is NativeException)
            {
                nativeError = (NativeException)error;
            }
            else
            {
                nativeError = new NativeException(error);
            }

            if (channel != null)
            {
                channel.SetHandler(nativeError);
            }

            if (listener != null)
            {
                ByteConstants target = listener as ByteConstants;
                if (target != null)
                {
                    target.FireError(nativeError.GetCode(), error.Message);
                }
            }
        }

        /// <summary>
        /// Sends an SSPI output token's bytes on the channel with write type 1. Without a channel
        /// it does nothing.
        /// </summary>
        private void SendToken(SecBuffer token)
        {
            byte[] data = SSLSockFilter.GetBuffer(token);
            if (channel != null)
            {
                channel.SendData(data, 0, data.Length, 1, data.Length);
            }
        }

        /// <summary>
        /// Nulling the field after deletion means a second call does nothing.
        /// </summary>
        private void DeleteContext()
        {
            if (context != null)
            {
                SecurityBase.DeleteSecurityContext(context);
                context = null;
            }
        }

        /// <summary>
        /// Failures while closing go to OnError instead of propagating.
        /// </summary>
        public void ResetSession()
        {
            try
            {
                CloseSession();
            }
            catch (Exception ex)
            {
                OnError(ex);
            }
        }

        /// <summary>
        /// Resets the session and, if the listener is a TcpClientControl, drops its connection as
        /// well.
        /// </summary>
        private void AbortConnection()
        {
            ResetSession();
            if (listener != null)
            {
                TcpClientControl client = listener as TcpClientControl;
                if (client != null)
                {
                    client.Disconnect();
                }
            }
        }

        /// <summary>
        /// Builds a readable summary of the negotiated protocol, cipher, hash and key exchange. It
        /// also stores version, cipher and key details in properties for GetOptions and
        /// GetNegotiatedVersion.
        /// </summary>
        private String GetConnectionInfo()
        {
            SecPkgContext_ConnectionInfo info;
            info = new SecPkgContext_ConnectionInfo();
            if (SSLSockFilter.QueryContextAttributes(context, ref info) != 0)
            {
                return "Connection info not available.";
            }

            String result = "Negotiated SSL parameters:";
            uint hashBits = 0;
            result += " Protocol: ";
            String protocol = "";

            // Each protocol version appears as a pair of values, for example 1024 or 2048 for
            // TLS1.2. Unknown values are shown as 8 hex digits, so 16384 gives "00004000".
            switch (info.dwProtocol)
            {
                case 4096:
                case 8192:
                    protocol = "TLS1.3";
                    break;
                case 1024:
                case 2048:
                    protocol = "TLS1.2";
                    break;
                case 256:
                case 512:
                    protocol = "TLS1.1";
                    break;
                case 64:
                case 128:
                    protocol = "TLS1";
                    break;
                case 16:
                case 32:
                    protocol = "SSL3";
                    break;
                case 4:
                case 8:
                    protocol = "SSL2";
                    break;
                case 1:
                case 2:
                    protocol = "PCT1";
                    break;
                default:
                    protocol = info.dwProtocol.ToString("X8");
                    break;
            }

            result = result + protocol + " Cipher: ";
            String cipher = "";
            // Cipher algorithm IDs not listed here are shown as 4 hex digits.
            switch (info.aiCipher)
            {
                case 26625:
                    cipher = "RC4";
                    break;
                case 26115:
                    cipher = "Triple DES";
                    break;
                case 26114:
                    cipher = "RC2";
                    break;
                case 26113:
                case 26124:
                    cipher = "DES";
                    break;
                case 26122:
                    cipher = "Skipjack";
                    break;
                case 26126:
                case 26127:
                case 26128:
                case 26129:
                    cipher = "AES";
                    break;
                default:
                    cipher = info.aiCipher.ToString("X4");
                    break;
            }

            result = result + cipher + " Cipher strength: " + info.dwCipherStrength;
            result += " Hash: ";
            switch (info.aiHash)
            {
                case 32771:
                    result += "MD5";
                    hashBits = 128;
                    break;
                case 32772:
                    result += "SHA";
                    hashBits = 160;
                    break;
                case 32780:
                    result += "SHA256";
                    hashBits = 256;
                    break;
                case 32781:
                    result += "SHA384";
                    hashBits = 384;
                    break;
                case 32782:
                    result += "SHA512";
                    hashBits = 512;
                    break;
                default:
                    result += info.aiHash.ToString("X4");
                    break;
            }

            // When the system reports a hash strength of 0, the bit size of the recognized hash is
            // used instead. For example, SHA256 with strength 0 shows 256; an unknown hash with
            // strength 0 shows 0.
            result += " Hash strength: " + (info.dwHashStrength == 0 ? hashBits : info.dwHashStrength);
            result += " Key exchange: ";
            String exchange = "";
            switch (info.aiExch)
            {
                case 9216:
                case 41984:
                    exchange = "RSA";
                    break;
                case 43524:
                    exchange = "KEA";
                    break;
                case 43522:
                    exchange = "DH Ephemeral";
                    break;
                case 44550:
                    exchange = "ECDH Ephemeral RSA";
                    break;
                default:
                    exchange = info.aiExch.ToString("X4");
                    break;
            }

            result = result + exchange + " Key exchange strength: " + info.dwExchStrength;
            // The stored values use the same strings as the summary, so the version is one of
            // "TLS1.3", "TLS1.2" and so on, or the hex form.
            ThreadWaiter.Put(properties, "SSLNegotiatedVersion", protocol);
            ThreadWaiter.Put(properties, "SSLNegotiatedCipher", cipher);
            ThreadWaiter.Put(properties, "SSLNegotiatedKeySize", info.dwCipherStrength.ToString() ?? "");
            ThreadWaiter.Put(properties, "SSLNegotiatedKeyExchange", exchange);
            ThreadWaiter.Put(properties, "SSLNegotiatedKeyExchangeSize", info.dwExchStrength.ToString() ?? "");
            return result;
        }

        /// <summary>
        /// A single throw point. Its callers cannot fall through after calling it.
        /// </summary>
        private void Raise(Exception error)
        {
            throw error;
        }

        /// <summary>
        /// Ends the handshake phase. An error is normalized to a NativeException and reported
        /// through OnError, a TcpClientControl listener is notified with that error or null, and
        /// then the channel is told to connect.
        /// </summary>
        private void CompleteHandshake(Exception error)
        {
            NativeException nativeError = null;
            if (error != null)
            {
                if (error is NativeException)
                {
                    nativeError = (NativeException)error;
                }
                else
                {
                    nativeError = new NativeException(error);
                }

                OnError(nativeError);
            }

            if (listener != null)
            {
                TcpClientControl client = listener as TcpClientControl;
                if (client != null)
                {
                    client.OnSslHandshakeComplete(nativeError);
                }
            }

            if (channel != null)
            {
                channel.Connect();
            }
        }

        /// <summary>
        /// Builds a server name extension from the comma-separated sniHostNames. Each name becomes
        /// a one-byte length followed by its bytes, and names over 255 characters are skipped. It
        /// returns null when no names are configured.
        /// </summary>
        private byte[] BuildServerNameExtension()
        {
            if (!StringUtil.IsNullOrEmpty(sniHostNames))
            {
                ByteWriter extension = new ByteWriter();
                string[] names = StringUtil.Split(sniHostNames, ",");
                if (names.Length == 0)
                {
                    return null;
                }

                ByteWriter list = new ByteWriter();

                byte[] listBytes;
                for (int i = 0; i < names.Length; i++)
                {
                    if (names[i].Length <= 255)
                    {
                        list.WriteByte((byte)(names[i].Length & 0xff));
                        list.WriteBytes(StringUtil.ToBytes(names[i]));
                    }
                }

                listBytes = list.ToArray();
                // The header is written ahead of the list: the list length plus 6, then 2, then
                // the list length as 16 bits. For example, "a.com" gives a 6-byte list and header
                // values 12, 2 and 6.
                extension.WriteInt32(listBytes.Length + 4 + 2);
                extension.WriteInt32(2);
                extension.WriteUInt16(listBytes.Length);
                extension.WriteBytes(listBytes);
                return extension.ToArray();
            }

            return null;
        }

        /// <summary>
        /// Reads one record holding a handshake message and parses its body as a ServerHello. It
        /// returns null if the record or message is shorter than its stated length or if any read
        /// throws.
        /// </summary>
        private ServerHello ParseServerHello(byte[] record)
        {
            try
            {
                FrameBuffer reader = new FrameBuffer();
                reader.Load(record);

                reader.ReadByte();
                reader.ReadUInt16(); // protocol version - note that this can be incorrect in server_hello
                int length = reader.ReadUInt16();
                if (length + 5 > record.Length)
                {
                    return null;
                }

                // A record at or above MaxRecordSize only triggers a status message; parsing
                // continues.
                if (length >= MaxRecordSize)
                {
                    listener.FireSSLStatus("Error in response record: The server returned a record larger than the maximum supported size (16K).");
                }

                // Skips the handshake message type, then reads the 24-bit body length checked
                // against the bytes left.
                reader.ReadByte();

                length = reader.ReadUInt24();
                if (length > reader.Remaining())
                {
                    return null;
                }

                ServerHello hello = new ServerHello();
                hello.Parse(reader.ReadBytes(length), new int[1]);
                return hello;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Checks that a ClientHello's extension block exactly fills the handshake message. On the
        /// way it sets length to the handshake body length. Returns false on any mismatch or read
        /// error.
        /// </summary>
        private bool IsValidClientHello(byte[] record, ref int length)
        {
            try
            {
                FrameBuffer reader = new FrameBuffer();
                reader.Load(record);

                reader.ReadByte();
                reader.ReadUInt16();

                length = reader.ReadUInt16();
                if (length + 5 > record.Length)
                {
                    return false;
                }

                if (length >= MaxRecordSize)
                {
                    listener.FireSSLStatus("Error in response record: The client returned a record larger than the maximum supported size (16K).");
                }

                reader.ReadByte();

                length = reader.ReadUInt24();
                reader.ReadUInt16();
                reader.ReadBytes(32); // random bytes
                reader.ReadBytes(reader.ReadByte()); // session id
                reader.ReadBytes(reader.ReadUInt16()); // cipher_suites
                reader.ReadBytes(reader.ReadByte()); // compression methods

                int remaining = reader.ReadUInt16();
                // The bytes read so far plus the extensions must equal the body length plus 9: 5
                // bytes of record header and 4 of handshake header.
                if (reader.Position() + remaining != length + 5 + 4)
                {
                    return false;
                }

                // Each extension takes 4 header bytes plus its data. An extension that overshoots
                // drives remaining below zero, and the method returns false.
                while (remaining > 0)
                {
                    reader.ReadUInt16(); // extension type
                    int extensionLength = reader.ReadUInt16();
                    reader.ReadBytes(extensionLength);
                    remaining -= 4 + extensionLength;
                }

                return remaining == 0; // this way if we get 0 extensions or we decrement by exactly the number of bytes, we're OK
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Skips the 5-byte record header and returns the handshake message type byte that follows,
        /// or -1 if the record is too short.
        /// </summary>
        private int GetHandshakeType(byte[] record)
        {
            try
            {
                FrameBuffer reader = new FrameBuffer();
                reader.Load(record);

                reader.ReadByte();
                reader.ReadUInt16(); // protocol version

                reader.ReadUInt16();
                return reader.ReadByte();
            }
            catch
            {
                return -1;
            }
        }

        /// <summary>
        /// Lists the cipher suite names offered in a ClientHello record, one per line, separated by
        /// ";". Any read error clears the text, so the result is an empty string.
        /// </summary>
        private string DescribeCipherSuites(byte[] record)
        {
            Asn1Support.TextBuffer text = new Asn1Support.TextBuffer();
            try
            {
                FrameBuffer reader = new FrameBuffer();
                reader.Load(record);

                reader.ReadByte();
                reader.ReadUInt16();
                reader.ReadUInt16();
                reader.ReadByte();

                reader.ReadUInt24();
                reader.ReadUInt16();
                reader.ReadBytes(32); //random

                reader.ReadBytes(reader.ReadByte()); //session ID

                // The list length is in bytes, and each suite takes 2. For example, a length of 6
                // gives three suites.
                int count = reader.ReadUInt16() / 2; //number of 2-byte cipher suites
                text.AppendString("Cipher Suites:\r\n    ");
                for (int i = 0; i < count; i++)
                {
                    int suite = reader.ReadUInt16() & 0xffff;
                    if (i > 0)
                    {
                        text.AppendString(";\r\n    ");
                    }

                    text.AppendString(CipherSuiteNames.GetName(suite));
                }
            }
            catch
            {
                text.SetLength(0);
            }

            return text.ToText();
        }

        /// <summary>
        /// Names every version with a bit set in the protocol mask. Each version has a two-bit
        /// group, for example 0xC00 for TLS1.2. A mask of 0x800 gives "Enabling TLS versions:
        /// TLS1.2 ".
        /// </summary>
        private String DescribeProtocols(int protocols)
        {
            string result = "Enabling TLS versions: ";
            if ((protocols & 0x3000) != 0)
            {
                result += "TLS1.3 ";
            }

            if ((protocols & 0xC00) != 0)
            {
                result += "TLS1.2 ";
            }

            if ((protocols & 0x300) != 0)
            {
                result += "TLS1.1 ";
            }

            if ((protocols & 0xC0) != 0)
            {
                result += "TLS1.0 ";
            }

            if ((protocols & 0x30) != 0)
            {
                result += "SSL3.0 ";
            }

            if ((protocols & 0xC) != 0)
            {
                result += "SSL2.0 ";
            }

            if ((protocols & unchecked((int)0xC0000000)) != 0)
            {
                result += "UNI ";
            }

            if ((protocols & 0x3) != 0)
            {
                result += "PCT1";
            }

            return result;
        }

        /// <summary>
        /// Reads the version GetConnectionInfo stored in properties.
        /// </summary>
        private string GetNegotiatedVersion()
        {
            return (string)ThreadWaiter.Get(properties, "SSLNegotiatedVersion");
        }
    }

    /// <summary>
    /// A NativeException for CryptoAPI failures whose constants cover the codes 0x80090001 through
    /// 0x80090021.
    /// </summary>
    internal class CryptoApiException : NativeException
    {
        public const int BadUid = (unchecked((int)0x80090001));
        public const int BadHash = (unchecked((int)0x80090002));
        public const int BadKey = (unchecked((int)0x80090003));
        public const int BadLength = (unchecked((int)0x80090004));
        public const int BadData = (unchecked((int)0x80090005));
        public const int InvalidSignature = (unchecked((int)0x80090006));
        public const int BadProviderVersion = (unchecked((int)0x80090007));
        public const int InvalidAlgorithm = (unchecked((int)0x80090008));
        public const int InvalidFlags = (unchecked((int)0x80090009));
        public const int InvalidType = (unchecked((int)0x8009000A));
        public const int KeyNotValidForState = (unchecked((int)0x8009000B));
        public const int HashNotValidForState = (unchecked((int)0x8009000C));
        public const int KeyDoesNotExist = (unchecked((int)0x8009000D));
        public const int InsufficientMemory = (unchecked((int)0x8009000E));
        public const int ObjectAlreadyExists = (unchecked((int)0x8009000F));
        public const int AccessDenied = (unchecked((int)0x80090010));
        public const int ObjectNotFound = (unchecked((int)0x80090011));
        public const int DataAlreadyEncrypted = (unchecked((int)0x80090012));
        public const int InvalidProvider = (unchecked((int)0x80090013));
        public const int InvalidProviderType = (unchecked((int)0x80090014));
        public const int ProviderPublicKeyInvalid = (unchecked((int)0x80090015));
        public const int KeysetDoesNotExist = (unchecked((int)0x80090016));
        public const int ProviderTypeNotDefined = (unchecked((int)0x80090017));
        public const int ProviderTypeInvalid = (unchecked((int)0x80090018));
        public const int KeysetNotDefined = (unchecked((int)0x80090019));
        public const int KeysetInvalid = (unchecked((int)0x8009001A));
        public const int ProviderTypeMismatch = (unchecked((int)0x8009001B));
        public const int SignatureFileCorrupt = (unchecked((int)0x8009001C));
        public const int ProviderDllInitFailed = (unchecked((int)0x8009001D));
        public const int ProviderDllNotFound = (unchecked((int)0x8009001E));
        public const int KeysetParameterInvalid = (unchecked((int)0x8009001F));
        public const int InternalError = (unchecked((int)0x80090020));
        public const int BaseError = (unchecked((int)0x80090021));

        public CryptoApiException(int code, string message) : base(code, message)
        {
        }

        /// <summary>
        /// Takes the message from GetErrorMessage, so callers only need the code.
        /// </summary>
        public CryptoApiException(int code) : base(code, GetErrorMessage(code))
        {
        }

        /// <summary>
        /// Maps each listed code to a fixed message. Any other code gives "Unknown CryptoAPI
        /// error.".
        /// </summary>
        public static String GetErrorMessage(int code)
        {
            switch (code)
            {
                case BadUid:
                    return "Bad UID.";
                case BadHash:
                    return "Bad hash.";
                case BadKey:
                    return "Bad key.";
                case BadLength:
                    return "Bad length.";
                case BadData:
                    return "Bad data.";
                case InvalidSignature:
                    return "Invalid signature.";
                case BadProviderVersion:
                    return "Bad version of provider.";
                case InvalidAlgorithm:
                    return "Invalid algorithm specified.";
                case InvalidFlags:
                    return "Invalid flags specified.";
                case InvalidType:
                    return "Invalid type specified.";
                case KeyNotValidForState:
                    return "Key not valid for use in specified state.";
                case HashNotValidForState:
                    return "Hash not valid for use in specified state.";
                case KeyDoesNotExist:
                    return "Key does not exist.";
                case InsufficientMemory:
                    return "Insufficient memory available for the operation.";
                case ObjectAlreadyExists:
                    return "Object already exists.";
                case AccessDenied:
                    return "Access denied.";
                case ObjectNotFound:
                    return "Object was not found.";
                case DataAlreadyEncrypted:
                    return "Data already encrypted.";
                case InvalidProvider:
                    return "Invalid provider specified.";
                case InvalidProviderType:
                    return "Invalid provider type specified.";
                case ProviderPublicKeyInvalid:
                    return "Provider's public key is invalid.";
                case KeysetDoesNotExist:
                    return "Keyset does not exist";
                case ProviderTypeNotDefined:
                    return "Provider type not defined.";
                case ProviderTypeInvalid:
                    return "Provider type as registered is invalid.";
                case KeysetNotDefined:
                    return "The keyset is not defined.";
                case KeysetInvalid:
                    return "Keyset as registered is invalid.";
                case ProviderTypeMismatch:
                    return "Provider type does not match registered value.";
                case SignatureFileCorrupt:
                    return "The digital signature file is corrupt.";
                case ProviderDllInitFailed:
                    return "Provider DLL failed to initialize correctly.";
                case ProviderDllNotFound:
                    return "Provider DLL could not be found.";
                case KeysetParameterInvalid:
                    return "The keyset parameter is invalid.";
                case InternalError:
                    return "An internal error occurred.";
                case BaseError:
                    return "A base error occurred.";
                default:
                    return "Unknown CryptoAPI error.";
            }
        }
    }
}
