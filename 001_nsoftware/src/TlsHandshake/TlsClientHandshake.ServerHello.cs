/*
 * Parses the server's reply to the client hello and the messages that follow it, moving the
 * client's handshake state forward. ProcessServerHello works out the negotiated version and then
 * splits: the branch guarded by SendCertificateChain reads extensions, handles a hello-retry
 * request or picks a key agreement for the server's key share, while the other branch checks for a
 * downgrade marker, reads legacy fields and may resume a cached session. HandshakeState links the
 * handlers: ServerHello must arrive in state 0, and its legacy branch sets state 1, which
 * ProcessServerKeyExchangeMessage requires. ProcessEcdhServerKeyExchange stores its key agreement
 * in Context._wu, the same slot the key-share path fills.
 */
using System;

using Annotations;
using TlsHandshake;

using System.Security.Cryptography;

namespace TlsHandshake {
    internal partial class TlsClientHandshake: IAsyncStream {
        private async System.Threading.Tasks.Task ProcessServerHello(HandshakeReader reader, int remainingLength) {
            bool helloRetryRequest = false;

            Log(("ServerHello message received"));

            // Any state other than 0 goes to _z1e with the message name. A hello-retry leaves the
            // state untouched, so the second ServerHello passes this check again.
            if (HandshakeState != 0) {
                await _z1e("ServerHello");
            }

            short version = reader._CYe();

            if (!_pDg(version)) {
                throw new HandshakeException(_JZD, "Error during handshake: The client and server cannot communicate, because they do not possess a common algorithm.");
            }

            int remaining = remainingLength-2;

            Context._lfg = reader._RdC(32);
            _0yE(("ServerRandom"), Context._lfg);

            // A server random equal to ChainStatusCodes._hEB marks the message as a hello-retry
            // request. A second such message is alerted on through the flag kept in Context.
            if ((ByteArrayUtil._P1h(Context._lfg, ChainStatusCodes._hEB))) {
                if ((Context.HelloRetryRequestReceived))  {
                    await SendAlert (_6kC, "HELLO_RETRY_REQUEST can only be sent once.");
                }

                Context.HelloRetryRequestReceived = true;
                helloRetryRequest = true;
            }

            remaining = remaining - 32;

            Context._qVf = version;

            // Only a legacy version of 771 lets _MJE replace it. The one-element array is the slot
            // _MJE writes the chosen version into, and the mask keeps its low 16 bits.
            if (version == 771) {
                int[] versions = { (int) version };
                if (_MJE(reader, versions)) {
                    version = (short) (versions[0] & 0xFFFF);
                    Context._qVf = version;
                }
            }

            SendCertificateChain = CipherSuitePolicy._fcE(version);

            // TLS 1.3
            if (SendCertificateChain) {
                bool versionFound = false;

                // The negotiated version must appear in _6Ve, and the cipher suite must appear in
                // _KsA below.
                for (int i = 0; i < _6Ve.Count; i++) {
                    if (version == ((int) _6Ve[i])) {
                        versionFound = true;
                        break;
                    }
                }

                if (!versionFound) {
                    await SendAlert (70, "Invalid version.");
                }

                Log((_0re(version)));

                Context._nTE = reader._RdC(reader._cSF());
                // The extra byte is the one-byte length prefix, so a 32-byte session id reduces
                // remaining by 33.
                remaining -= Context._nTE.Length+1;

                short cipherSuite = reader._CYe();
                remaining -= 2;

                bool cipherSuiteFound = false;

                for (int i = 0; i < _KsA.Length; i++) {
                    if (cipherSuite == _KsA[i]) {
                        cipherSuiteFound = true;
                        break;
                    }
                }

                if (!cipherSuiteFound) {
                    await SendAlert (47, "Cipher suite invalid.");
                }

                Log(("Selected cipher suite: " + CipherSuiteNames._8tc((int)cipherSuite)));

                // Both SecurityParameters and _zMG receive the same cipher suite and compression
                // method, here and in the legacy branch.
                Context.SecurityParameters._OuH((int) cipherSuite);
                Context._zMG._OuH((int) cipherSuite);

                byte compressionMethod = reader._cSF();
                remaining--;

                Context.SecurityParameters._mBc(compressionMethod);
                Context._zMG._mBc(compressionMethod);

                // Extensions are parsed only if bytes remain after the fixed fields.
                if (remaining > 0) {
                    int extensionsLength = reader._CYe();
                    short groupId = 0;
                    short groupKeyLength = 0;

                    byte[] groupKey = null;

                    while (extensionsLength > 0) {
                        int extensionType = reader._CYe();
                        int extensionLength = reader._CYe();

                        switch (extensionType) {
                            // PreSharedKey
                            case 0x29:
                                reader._CYe();
                                await SendAlert (47, "Unsupported EXT_PRE_SHARED_KEY.");
                                break;
                            
                            // Cookies
                            case 0x2C: 
                                Context._UEA = reader._RdC(reader._CYe());
                                break;
                            
                            // KeyShare
                            case 0x33:
                                // In a retry, the key share holds only the group id the server
                                // wants. It must match one of the comma-separated names in _Yjg
                                // after mapping through ChainStatusCodes._m9F. Context.GroupId is
                                // then set to that id.
                                if (helloRetryRequest) {
                                    bool groupMatched = false;
                                    int selectedGroup = reader._CYe();

                                    string[] groups = ByteArrayUtil._MAh(_Yjg,",",true,false);

                                    for (int i = 0; i < groups.Length; i++) {
                                        if (selectedGroup == ChainStatusCodes._m9F(groups[i])) {
                                            groupMatched = true;
                                            break;
                                        }
                                    }
                                    
                                    if (!groupMatched) {
                                        await SendAlert (50, "Cannot find a matching group id in HELLO_RETRY_REQUEST, the selected groupid is: " + selectedGroup);
                                    }

                                    Context.GroupId = selectedGroup;
                                } else {
                                    // Context._wu is already set if an earlier key share in this
                                    // loop chose an agreement, so a second entry triggers the
                                    // alert.
                                    if (Context._wu != null) {
                                        await SendAlert (47, "The server sent more than one server_share entry.");
                                    }

                                    groupId = reader._CYe();
                                    Log("Selected Group: " + ChainStatusCodes._b1(groupId));

                                    groupKeyLength = reader._CYe();
                                    groupKey = reader._RdC((int)groupKeyLength);

                                    _0yE("group_key", groupKey);

                                    // The first entry of _QUD whose GetRequestedKeySize equals the
                                    // server's group id becomes the key agreement.
                                    for (int i = 0; i < _QUD.Count; i++) {
                                        DiffieHellman keyAgreement = (DiffieHellman)(_QUD[i]);

                                        if (keyAgreement.GetRequestedKeySize() == groupId) {
                                            Context._wu = keyAgreement;
                                            break;
                                        }
                                    }

                                    if (Context._wu == null)
                                        await SendAlert (47, "No matching group found.");
                                }

                                break;
                            
                            default:
                                reader._RdC(extensionLength);
                                break;
                        }

                        extensionsLength -= 4+extensionLength; 
                    }

                    // The peer key is applied only after the whole extension list is read, using
                    // the key share's bytes captured during the loop.
                    if (!helloRetryRequest) {
                        _0yE("group_key", groupKey);
                        Context._wu.SetPeerPublicKeyBytes(groupKey);
                        _x4e();
                    }
                }

                if (helloRetryRequest) {
                    // Before the new client hello is sent, the session id is cleared, Context._ZtB
                    // is called and the transcript in _1F is rewritten as described below.
                    Context._nTE = null;

                    Context._ZtB();

                    byte[] transcript = _1F._FYD();
                    // The retry message, its 4-byte header included, was already appended, so
                    // this prefix ends before the current message; only that prefix is replaced
                    // by the synthetic message_hash entry, and the current message is copied back
                    // after it.
                    int prefixLength = transcript.Length-reader._qME();
                    byte[] messageHash = Context._5Ab(_1F._flc(0,prefixLength));

                    // The rebuilt transcript starts with one entry: type byte 254, two zero bytes,
                    // a one-byte length and the hash of the old prefix. The bytes of the current
                    // message follow it.
                    _1F._ZEc();
                    _1F._CIg(254);
                    _1F._tWc(new byte[2]);
                    _1F._CIg(messageHash.Length);
                    _1F._tWc(messageHash);
                    _1F._eQC(transcript,prefixLength,transcript.Length-prefixLength);

                    await SendClientHello();
                } else {
                    HandshakeState = _56b;
                }
            } else {
                // Check the end of the server random for a downgrade marker
                if (_I9B()) {
                    byte[] downgradeMarker = null;
                    string downgradeMessage = "";
                    
                    if (version == 771) {
                        downgradeMarker = ChainStatusCodes._Wvh;
                        downgradeMessage = "tls 1.2 downgrade attack detected.";
                    } else {
                        downgradeMarker = ChainStatusCodes._NwE;
                        downgradeMessage = "tls 1.1 downgrade attack detected.";
                    }
                    
                    if (downgradeMarker != null) {
                        // The comparison runs from the marker's last byte backwards and stops at
                        // the first mismatch, so index ends below 0 only if every byte matched. An
                        // 8-byte marker against the 32-byte random would cover bytes 24 to 31.
                        int offset = Context._lfg.Length - downgradeMarker.Length;
                        int index = downgradeMarker.Length-1;
                        
                        for (; index >= 0; index--) {
                            if (downgradeMarker[index] != Context._lfg[offset + index]) {
                                break;
                            }
                        }

                        if (index < 0) {
                            await SendAlert (47, downgradeMessage);
                        }
                    }
                }

                byte[] sessionId = reader._RdC(reader._cSF());
                remaining = remaining-(1+sessionId.Length);

                // The cipher suite arrives as a signed short, and the mask makes it unsigned. For
                // example 0xC02F reads as -16337 and becomes 49199.
                int cipherSuite = reader._CYe()&0xFFFF;
                byte compressionMethod = reader._cSF();

                // This covers the two cipher-suite bytes and the one compression byte.
                remaining -= 3;

                Context._nTE = sessionId;
                Context.SecurityParameters._OuH(cipherSuite);
                Context.SecurityParameters._mBc(compressionMethod);
                Context._zMG._OuH(cipherSuite);
                Context._zMG._mBc(compressionMethod);

                Context._ZtB();

                if (remaining > 0) {
                    int extensionsLength = reader._CYe();
                    _hUA(reader, extensionsLength);
                }

                Log((_0re((int)Context._qVf)));
                Log(("Selected " +Context.SecurityParameters.PrfParameters+" cipher suite"));

                // State 1 is the state ProcessServerKeyExchangeMessage requires. _eZB is cleared
                // so it stays true only when the resumption block below runs.
                HandshakeState = 1;
                _eZB = false;

                // A session is resumed only when _eIG exists, the server echoed a non-empty
                // session id and _eIG._KO accepts it. Resumption jumps straight to state 8, the
                // same state ServerHelloDone sets.
                if (_eIG != null && sessionId.Length > 0 && _eIG._KO(sessionId)) {
                    HandshakeState = 8;

                    _hFH(Context);

                    // The CLIENT_RANDOM entry is written only when _LpB is non-empty and the
                    // version is not 772.
                    if (_LpB.Length > 0 && Context._qVf != 772) {
                        _aQA("CLIENT_RANDOM", Context._2ig, Context._tKH);
                    }

                    // The first resumed context becomes _Y0G, and later ones are passed to
                    // _Y0G._9TB.
                    if (_Y0G == null)  {
                        _Y0G = Context;
                    } else  {
                        _Y0G._9TB(Context);
                    }

                    _eZB = true;

                    Log("Resuming previous SSL session.");
                }
            }
        }

        private async System.Threading.Tasks.Task ProcessServerHelloDone () {
            Log(("ServerHelloDone message received"));

            HandshakeState = 8;
            _K9b();

            object pendingException = null;

            // Any failure in these steps is held rather than thrown, so _1KF still runs after it.
            try {
                if (Context._cPA) {
                    await _AAB();
                }

                await _aHE();

                // _AAB and _hDb run only when Context._cPA is set, bracketing _aHE.
                if (Context._cPA) {
                    await _hDb();
                }

                await _hMF();
                await _0T(Context);
            } catch (Exception ex) {
                pendingException = ex;
            }

            await _1KF();

            if (pendingException != null) {
                // ExceptionDispatchInfo rethrows the held exception with its original stack trace
                // instead of starting a new one.
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture((Exception) pendingException).Throw();
            }
        }

        private async System.Threading.Tasks.Task ProcessServerKeyExchangeMessage (HandshakeReader reader, int messageLength) {
            Log(("ServerKeyExchange message received"));

            if (HandshakeState != 1) {
                await _z1e("ServerKeyExchange");
            }

            // Values 13 and 14 go to _z1e, the same path used for a message in the wrong state.
            // Values not listed go to _SHA.
            switch(Context.SecurityParameters.PrfParameters._V8E()) {
                case 1:
                case 2:
                    await _KvC(reader, messageLength);
                    break;
                case 11:
                case 12:
                case 15:
                    await _4xC(reader, messageLength);
                    break;
                case 13:
                case 14:
                    await _z1e("ServerKeyExchange");
                    break;
                default:
                    await _SHA(reader, messageLength);
                    break;
            }
        }

        private async System.Threading.Tasks.Task ProcessEcdhServerKeyExchange (HandshakeReader reader) {
            DiffieHellman keyAgreement = DiffieHellman.CreateManaged();
            // The start position is recorded so the raw parameter bytes can be sliced out once
            // they are parsed.
            int paramsStart = reader._UR();
            byte curveType = reader._cSF();

            // Only curve type 3 is accepted: a 2-byte group id followed by a public key with a
            // one-byte length. Any other type throws.
            if (curveType == 3) {
                int groupId = reader._CYe()&0xFFFF;
                Log("Selected Group: " + ChainStatusCodes._b1(groupId));

                byte[] publicKey = reader._RdC(reader._cSF()&0xFF);

                // The cast goes through object because DiffieHellman and EcdhKeyAgreement are not
                // statically convertible.
                EcdhKeyAgreement ecdh = (EcdhKeyAgreement)(object)keyAgreement;
                ecdh._Ezd(groupId, false);
                ecdh.SetPeerPublicKeyBytes(publicKey);
            } else {
                throw new HandshakeException("Unsupported curve type: " + curveType.ToString());
            }

            int paramsLength = reader._UR() - paramsStart;
            byte[] serverParams = reader._flc(paramsStart, paramsLength);

            // With the default flow, the hash is MD5SHA1 when _ECE is true and SHA1 otherwise.
            // When _5pD is true, two bytes override it.
            if (!Context.SecurityParameters.PrfParameters._QHb()) {
                bool isPss = false;
                string hashAlgorithm = Context.SecurityParameters.PrfParameters._ECE() ? "MD5SHA1" : "SHA1";

                if (Context._5pD()) {
                    int hash = reader._cSF();
                    // The first byte alone picks hashes 1 to 6. Any other first byte is read
                    // together with the second as a scheme. Bytes 0x08 0x04 give hash 8 and scheme
                    // 2052, which selects SHA256 with isPss set. An unrecognised scheme is logged
                    // and keeps the default hash.
                    int scheme = hash << 8 | reader._cSF();

                    switch (hash) {
                        case 1:
                            hashAlgorithm = "MD5";
                            break;
                        case 2:
                            hashAlgorithm = "SHA1";
                            break;
                        case 3:
                            hashAlgorithm = "SHA224";
                            break;
                        case 4:
                            hashAlgorithm = "SHA256";
                            break;
                        case 5:
                            hashAlgorithm = "SHA384";
                            break;
                        case 6:
                            hashAlgorithm = "SHA512";
                            break;
                        default:
                            if (scheme == 2052 || scheme == 2057) {
                                hashAlgorithm = "SHA256";
                                isPss = true;
                            } else if (scheme == 2053 || scheme == 2058) {
                                hashAlgorithm = "SHA384";
                                isPss = true;
                            } else if (scheme == 2054 || scheme == 2059) {
                                hashAlgorithm = "SHA512";
                                isPss = true;
                            } else {
                                Log("onServerECDHKeyExchange: Unknown hash algorithm value 0x" + ByteArrayUtil._kHe(scheme));
                            }
                            break;
                    }
                }

                // The sliced parameter bytes and the chosen hash and PSS flag go to
                // ProcessServerKeyExchange.
                await ProcessServerKeyExchange(serverParams, reader, hashAlgorithm, isPss);
            }

            // Context._wu is assigned only after every step above succeeds. If any of them throws,
            // the slot keeps its previous value.
            Context._wu = keyAgreement;
        }
    }
}
