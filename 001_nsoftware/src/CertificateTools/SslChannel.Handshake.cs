using System;
using System.Security.Cryptography.X509Certificates;
using nsoftware.Sys.Internal.Public;

namespace CertificateTools
{
    /// <summary>
    /// The Schannel handshake of the platform TLS channel: the client's first flight, the handshake
    /// steps over the received records, the peer certificate check and the close/alert records.
    /// Windows-only, as the channel.
    /// </summary>
    internal partial class SslChannel
    {
        /// <summary>TLS plaintext record limit (2^14); larger handshake records are reported.</summary>
        private const int MaxRecordSize = 16384;

        private const int SecIContinueNeeded = 0x00090312;
        private const int SecIIncompleteCredentials = 0x00090320;
        private const int SecEIncompleteMessage = unchecked((int)0x80090318);

        // ISC_REQ_/ASC_REQ_ replay and sequence detect, confidentiality, allocate memory, extended
        // error and stream; the client validates the server certificate itself.
        private const int ClientRequestFlags = 0x4 | 0x8 | 0x10 | 0x100 | 0x4000 | 0x8000 | 0x80000;
        private const int ServerRequestFlags = 0x4 | 0x8 | 0x10 | 0x100 | 0x8000 | 0x10000;
        private const int ServerMutualAuthFlag = 0x2;
        private const int ClientExtendedErrorAttr = 0x4000, ServerExtendedErrorAttr = 0x8000;

        private int RequestFlags()
        {
            if (isClient)
            {
                return ClientRequestFlags;
            }
            return ServerRequestFlags | (verifyCertificate ? ServerMutualAuthFlag : 0);
        }

        /// <summary>
        /// The client's first flight (ClientHello), with the ALPN list where the system takes it
        /// (Windows 8.1 and later).
        /// </summary>
        private void StartHandshake()
        {
            byte[] applicationProtocols = BuildServerNameExtension();
            if (applicationProtocols != null && !IsWindows81OrLater)
            {
                applicationProtocols = null;
                listener.FireSSLStatus("WARNING: The ALPN extension is not supported on this system. The ALPN extension is only supported on Windows 8.1/Windows Server 2012 or later.");
            }
            SecBuffer token;
            int extra, attributes;
            int status = SSLSockFilter.HandshakeStep(credentials.GetHandle(), password, false, RequestFlags(), null, 0, 0, applicationProtocols, ref context, out token, out extra, out attributes);
            try
            {
                if (status < 0)
                {
                    throw new NativeException(276, "Error during handshake: " + NSSystem.FormatMessage(status));
                }
                if (token.cbBuffer != 0 && token.pvBuffer != IntPtr.Zero)
                {
                    listener.FireSSLStatus(DescribeCipherSuites(SSLSockFilter.GetBuffer(token)));
                    listener.FireSSLStatus("Sending " + token.cbBuffer + " bytes of handshake data.");
                    SendToken(token);
                    handshaking = true;
                }
            }
            finally
            {
                SSLSockFilter.FreeContextBuffer(token);
            }
        }

        /// <summary>
        /// One handshake step over the records held in receiveBuffer[decryptedCount, bufferCount).
        /// Returns true when the step should run again (more records, or a client certificate was
        /// asked for); false when more data is needed or the handshake ended.
        /// </summary>
        private bool ContinueHandshake()
        {
            bool server = !isClient;
            string peerSide = server ? "client" : "server";
            SecBuffer token;
            int extra, attributes;
            int status = SSLSockFilter.HandshakeStep(credentials.GetHandle(), password, server, RequestFlags(), receiveBuffer, decryptedCount, bufferCount - decryptedCount, null, ref context, out token, out extra, out attributes);
            if (status == SecEIncompleteMessage)
            {
                return false;
            }
            if (status == SecIIncompleteCredentials)
            {
                SSLSockFilter.FreeContextBuffer(token);
                listener.FireSSLStatus("Client certificate requested from server.");
                if (certificate == null)
                {
                    listener.FireSSLStatus("Client certificate is not specified.");
                }
                return true;
            }
            // An error with the extended-error attribute still carries an alert to send.
            bool failed = status != 0 && status != SecIContinueNeeded && (status >= 0 || (attributes & (server ? ServerExtendedErrorAttr : ClientExtendedErrorAttr)) == 0);
            try
            {
                if (!failed)
                {
                    ReportHello(server, token);
                }
                if (token.cbBuffer != 0 && token.pvBuffer != IntPtr.Zero)
                {
                    listener.FireSSLStatus("Sending " + token.cbBuffer + " bytes of handshake data.");
                    SendToken(token);
                }
            }
            finally
            {
                SSLSockFilter.FreeContextBuffer(token);
            }

            // The consumed records are dropped; unconsumed bytes (the next record) move up to
            // decryptedCount.
            Array.Copy(receiveBuffer, bufferCount - extra, receiveBuffer, decryptedCount, extra);
            bufferCount = decryptedCount + extra;

            if (status < 0)
            {
                handshaking = false;
                CompleteHandshake(new NativeException(276, "Error during handshake: " + NSSystem.FormatMessage(status)));
                return false;
            }
            if (status == 0 && !FinishHandshake(server, peerSide))
            {
                return false;
            }
            return bufferCount > decryptedCount;
        }

        /// <summary>The version and suite the peer's (client) or our own (server) ServerHello selects.</summary>
        private void ReportHello(bool server, SecBuffer token)
        {
            ServerHello hello = null;
            if (server)
            {
                int length = 0;
                if (GetHandshakeType(receiveBuffer) == 1 && token.cbBuffer != 0 && IsValidClientHello(receiveBuffer, ref length))
                {
                    listener.FireSSLStatus(DescribeCipherSuites(receiveBuffer));
                    hello = ParseServerHello(SSLSockFilter.GetBuffer(token));
                }
            }
            else if (GetHandshakeType(receiveBuffer) == 2)
            {
                hello = ParseServerHello(receiveBuffer);
            }
            if (hello != null)
            {
                string suite = CipherSuiteNames.GetName(hello.CipherSuite);
                listener.FireSSLStatus("Selected TLS Version: " + hello.GetVersionName());
                listener.FireSSLStatus("Selected Cipher Suite: " + suite);
                int cut = suite.IndexOf(" (", StringComparison.Ordinal);
                ThreadWaiter.Put(properties, "SSLNegotiatedCipherSuite", cut > 0 ? suite.Substring(0, cut) : suite);
            }
        }

        /// <summary>
        /// The handshake is complete: the peer certificate (the server's; the client's when a server
        /// asks for one) goes through SSLServerAuthentication, then the channel turns to records.
        /// </summary>
        private bool FinishHandshake(bool server, string peerSide)
        {
            if (!server || verifyCertificate)
            {
                IntPtr peer = SSLSockFilter.GetRemoteCertificate(context);
                try
                {
                    byte[] encoded = new byte[0];
                    string subject = "", issuer = "", status;
                    bool valid = false;
                    if (peer == IntPtr.Zero)
                    {
                        status = "Can't find " + peerSide + " certificate.";
                        listener.FireSSLStatus(status);
                        ReportError(new NativeException(280, status));
                    }
                    else
                    {
                        encoded = CertLib.GetDEREncoded(peer);
                        valid = VerifyPeerCertificate(peer, server ? "" : password, ref subject, ref issuer, out status);
                        if (!valid)
                        {
                            string message = "Error verifying " + peerSide + " certificate: " + status;
                            listener.FireSSLStatus(message);
                            ReportError(new NativeException(280, message));
                        }
                    }
                    // The handler may accept a certificate that failed the check, or refuse one.
                    bool[] accept = new bool[] { valid };
                    listener.FireSSLServerAuthentication(encoded, subject, issuer, status, accept);
                    if (!accept[0])
                    {
                        listener.FireSSLStatus(peerSide + " certificate verification failed. Aborting connection...");
                        handshaking = false;
                        CompleteHandshake(new SystemException(peerSide + " certificate verification failed. Connection aborted."));
                        return false;
                    }
                }
                finally
                {
                    SSLSockFilter.FreeCertificate(peer);
                }
            }
            handshaking = false;
            secured = encryptWrites = true;
            statusText = GetConnectionInfo();
            listener.FireSSLStatus(statusText);
            QueryStreamSizes();
            CompleteHandshake(null);
            return true;
        }

        /// <summary>
        /// Chain check through the system chain engine (no revocation check), and for a client the
        /// host name against the certificate's DNS name (wildcards for the first label).
        /// </summary>
        private static bool VerifyPeerCertificate(IntPtr certContext, string hostName, ref string subject, ref string issuer, out string status)
        {
            using (X509Certificate2 peer = new X509Certificate2(certContext))
            {
                subject = peer.Subject;
                issuer = peer.Issuer;
                X509Chain chain = new X509Chain();
                chain.ChainPolicy.RevocationMode = X509RevocationMode.NoCheck;
                if (!chain.Build(peer))
                {
                    status = chain.ChainStatus.Length > 0 ? chain.ChainStatus[0].StatusInformation.Trim() : "Certificate chain could not be built.";
                    return false;
                }
                if (!StringUtil.IsNullOrEmpty(hostName) && !HostMatches(peer.GetNameInfo(X509NameType.DnsName, false), hostName))
                {
                    status = "The certificate's name does not match the host name " + hostName + ".";
                    return false;
                }
                status = "OK";
                return true;
            }
        }

        private static bool HostMatches(string pattern, string host)
        {
            if (StringUtil.IsNullOrEmpty(pattern))
            {
                return false;
            }
            if (pattern.StartsWith("*.", StringComparison.Ordinal))
            {
                int dot = host.IndexOf('.');
                return dot > 0 && string.Equals(pattern.Substring(1), host.Substring(dot), StringComparison.OrdinalIgnoreCase);
            }
            return string.Equals(pattern, host, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Writes need a live session: after a failed handshake (no context left) the recorded error
        /// is raised.
        /// </summary>
        private void CheckHandshake()
        {
            if (!handshaking && !encryptWrites && context == null && GetLastError() != null)
            {
                throw GetLastError();
            }
        }

        /// <summary>Sends close_notify while records are encrypted, then stops encrypting.</summary>
        private void CloseSession()
        {
            bool wasEncrypting = encryptWrites;
            secured = encryptWrites = false;
            handshaking = false;
            if (wasEncrypting && context != null && credentials != null)
            {
                byte[] record = SSLSockFilter.ControlRecord(credentials.GetHandle(), context, !isClient, RequestFlags(), 0, 0);
                if (record.Length > 0 && channel != null)
                {
                    channel.SendData(record, 0, record.Length, 1, record.Length);
                }
            }
        }

        /// <summary>Sends a TLS alert (warning, or fatal) with the given description number.</summary>
        private void SendAlert(bool fatal, int description)
        {
            if (context == null || credentials == null)
            {
                return;
            }
            byte[] record = SSLSockFilter.ControlRecord(credentials.GetHandle(), context, !isClient, RequestFlags(), fatal ? 2 : 1, description);
            if (record.Length > 0 && channel != null)
            {
                channel.SendData(record, 0, record.Length, 1, record.Length);
            }
        }
    }
}
