/*
 * Handles stages of a client-side DTLS 1.2 handshake around shared connection state. ServerHello
 * parsing fills the pending security context with the version, server random, session id, and the
 * cipher suite and compression for both of its members. A CertificateRequest sets a flag on the
 * pending context and stores the requested signature algorithms. A received Finished value is
 * checked against one computed locally. When the server echoes an accepted session id, the pending
 * context is promoted straight away to resume. Reporting later publishes the negotiated
 * parameters, logs them and sends an OK command.
 */
using System;
using System.Threading.Tasks;
using nsoftware.IPWorks;

#nullable disable
namespace TlsHandshake {
internal partial class DtlsConnection2 : ExpectSession, IAsyncSender
{
    internal async Task ReportNegotiatedParametersAsync()
    {
        string msg = "Negotiated SSL parameters:";
        CipherSuite suite = securityContext._fqf._PsG;
        // Strength is the suite value times 8, so 16 is reported as 128.
        msg = msg + " Cipher: " + suite._HYi() + " Cipher strength: " + (suite._FUi()*8);
        // The hash name and strength are added only when _nBh returns false.
        if (!suite._nBh()) {
            msg = msg + " Hash: " + suite._EtB();
            msg = msg + " Hash Strength: " + StringUtil._vld(suite._uQi(), 4);
        }
        string kx = suite._CBc();
        msg = msg + " Key exchange: " + kx + " Key exchange strength: " + (securityContext._jNg());
        // The version key is always set to DTLS1.2, whatever version ServerHello carried.
        NetworkHelpers.SyncSet(extensions, "SSLNegotiatedVersion", "DTLS1.2");
        NetworkHelpers.SyncSet(extensions, "SSLNegotiatedCipher", suite._HYi());
        NetworkHelpers.SyncSet(extensions, "SSLNegotiatedCipherSuite", suite._Rge());
        NetworkHelpers.SyncSet(extensions, "SSLNegotiatedKeySize", (suite._FUi()*8).ToString()??"");
        NetworkHelpers.SyncSet(extensions, "SSLNegotiatedKeyExchange", kx);
        NetworkHelpers.SyncSet(extensions, "SSLNegotiatedKeyExchangeSize", (securityContext._jNg()).ToString()??"");
        await _bxH(msg, "SSL").ConfigureAwait(false);
        // Once reporting is done, the handshake buffer is dropped and the message sequence is set
        // to 2 before OK is sent.
        handshakeBuffer = null;
        messageSeq = 2;
        await SendCommand(0, "OK", _NRH()).ConfigureAwait(false);
    }

    internal async Task VerifyFinishedAsync(ByteBuffer2 message)
    {
        byte[] theirVerify = message._dLf(message._xlf());
        await _IjB("theirVerify", theirVerify).ConfigureAwait(false);
        byte[] label = securityContext._WWi(false);
        await _IjB("label", label).ConfigureAwait(false);
        byte[] ourVerify = await _SHe(securityContext, label, false).ConfigureAwait(false);
        await _IjB("ourVerify", ourVerify).ConfigureAwait(false);
        // A mismatch throws MailException 286, so the handshake ends here rather than logging
        // success.
        if (!StringUtil._RHJ(ourVerify, theirVerify)) {
            throw new MailException(286, "Could not verify the Finished message received");
        }
        await _Q2b("Finished message received and verified successfully", "SSL").ConfigureAwait(false);
    }

    internal async Task ProcessCertificateRequestAsync(ByteBuffer2 message)
    {
        await _Q2b("CertificateRequest message received", "SSL").ConfigureAwait(false);

        CertificateRequest2 request = new CertificateRequest2();
        request.Decode(message);
        pendingSecurityContext._EMA = true;
        pendingSecurityContext._11f = request.SignatureAlgorithms;
    }

    internal async Task ProcessServerHelloAsync(ByteBuffer2 message)
    {
        await _Q2b("ServerHello message received", "SSL").ConfigureAwait(false);

        HelloMessage hello = new HelloMessage(false);
        hello.Parse(message);
        pendingSecurityContext._4fG = (short)hello.Version;
        pendingSecurityContext._D5g = hello.Random;
        await _IjB("ServerRandom", pendingSecurityContext._D5g).ConfigureAwait(false);
        // A ServerHello with no suite yields -1, which is still passed to _dHi below.
        int suiteId = (hello.CipherSuites.Length > 0)? hello.CipherSuites[0]: -1;
        byte compression = hello.CompressionMethod;
        pendingSecurityContext._6yH = StringUtil._cQH(hello.SessionId);
        // Any exception from applying the suite is rethrown as a MailException, and the same suite
        // and compression go to both _fqf and _3Nj.
        try {
            pendingSecurityContext._fqf._dHi(suiteId);
        } catch (Exception e) {
            throw new MailException(e);
        }
        pendingSecurityContext._fqf._YJF(compression);
        try {
            pendingSecurityContext._3Nj._dHi(suiteId);
        } catch (Exception e) {
            throw new MailException(e);
        }
        pendingSecurityContext._3Nj._YJF(compression);
        pendingSecurityContext._kDd();
        sessionId = hello.GetExtension(ExtensionAlpn);
        await _bxH("Selected cipher suite: " + pendingSecurityContext._fqf._PsG, "SSL").ConfigureAwait(false);
        await SendAlertAsync(hello.GetExtension(ExtensionHeartbeat)).ConfigureAwait(false);
        await _fSA(hello.GetExtension(19), hello.GetExtension(20)).ConfigureAwait(false);
        // The flag stays false unless the resumption branch below sets it back to true.
        handshakeInProgress = false;
        // Resumption needs an existing handshake state, a non-empty echoed session id, and _2rG
        // accepting that id.
        if (handshakeState != null && hello.SessionId.Length > 0 && handshakeState._2rG(hello.SessionId)) {
            await SendFinishedAsync(pendingSecurityContext).ConfigureAwait(false);
            if (applicationProtocol.Length > 0) {
                _zxj("CLIENT_RANDOM", pendingSecurityContext._a5h, pendingSecurityContext._njE);
            }
            // On the first handshake the pending context is adopted as is; otherwise the current
            // one is updated from it through _dMi.
            if (securityContext == null) {
                securityContext = pendingSecurityContext;
            }
            else {
                securityContext._dMi(pendingSecurityContext);
            }
            handshakeInProgress = true;
            await _Q2b("Resuming previous SSL session.", "SSL").ConfigureAwait(false);
        }
    }
}
}
