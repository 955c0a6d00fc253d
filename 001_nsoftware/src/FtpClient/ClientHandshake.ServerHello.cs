/*
 * Processes the server's side of a TLS client handshake: the ServerHello, the ServerKeyExchange
 * and the ServerHelloDone messages. The pre-1.3 hello is parsed field by field from the buffer,
 * while the 1.3 hello is parsed into a ServerHelloMessage and then checked for a downgrade, a
 * hello retry request, the cipher suite and the key share. The parsed random, version, session id,
 * cipher suite and compression are stored on _DRD, which later steps read. The _s8f field records
 * progress: the hello handlers run _gAf unless it is 0, the pre-1.3 hello sets it to 1, which
 * ServerKeyExchange expects, and resumption and ServerHelloDone set it to 8.
 */
using System;
using System.IO.Compression;
using System.Threading.Tasks;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace FtpClient {
    internal partial class ClientHandshake : ISocketClient {
        /// <summary>
        /// RemainingLength starts as the message body size and is reduced by each fixed field read.
        /// Any bytes left over are extensions. For example, with _3kh at 32, a 32-byte session id
        /// and a body of 70, the result is 70 - 2 - 32 - 33 - 3 = 0, so no extensions are read.
        /// </summary>
        private async Task HandleServerHello(ByteBuffer2 Input, int RemainingLength)
        {
            _rhi("ServerHello message received");
            // A hello is only accepted while _s8f is still 0; in any other state _gAf is awaited
            // with the message name.
            if (_s8f != 0)
                await _gAf("ServerHello");
            short version = Input._ccC();
            // Negotiate protocol version.
            if (!_IID(version))
                throw new OAuthException(_KAG, "Error during handshake: The client and server cannot communicate, because they do not possess a common algorithm.");
            // Random.
            RemainingLength -= 2;
            _DRD._o2h = Input._8Oc(_3kh);
            _Ecd("ServerRandom", _DRD._o2h);
            RemainingLength -= _3kh;
            _DRD._6pi = version;
            // SessionID.
            byte[] sessionId = Input._8Oc(Input._J4F());
            // The extra 1 accounts for the single length byte read before the session id.
            RemainingLength -= sessionId.Length + 1;
            // CipherSuite.
            int cipherSuite = Input._ccC() & 0xffff;
            // CompressionMethod.
            byte compression = Input._J4F();
            RemainingLength -= (2 + 1);
            _DRD._P4c = sessionId;
            // cipherSuite was masked with 0xffff because _ccC returns a signed short. A raw value
            // of -16337 becomes 49199 (0xC02F) instead of staying negative.
            _DRD._4JI._8EC(cipherSuite);
            _DRD._4JI._0SF(compression);
            _DRD._8R._8EC(cipherSuite);
            _DRD._8R._0SF(compression);
            _DRD._vS();
    
            // A positive remainder means a two-byte extensions length follows, and _98i consumes
            // that many bytes.
            if (RemainingLength > 0)
            {
                int extensionsLength = Input._ccC();
                _98i(Input, extensionsLength);
            }
    
            _rhi(_YfB(_DRD._6pi));
            _rhi("Selected " + (_DRD._4JI._oXh + " cipher suite"));
            // State 1 is the value HandleServerKeyExchange requires; _JPe is cleared here and set
            // again only if the session resumes.
            _s8f = 1;
            _JPe = false;
    
            if (_L0 != null)
            {
                // Resumption needs a non-empty session id that _L0._bsB accepts; the state then
                // jumps straight to 8.
                if (sessionId.Length > 0 && _L0._bsB(sessionId) == true)
                {
                    _s8f = 8;
                    _JVb(_DRD);
                    // _05E runs only when _tdf is non-empty and the negotiated version is not 772.
                    if (_tdf.Length > 0 && _DRD._6pi != 772) _05E("CLIENT_RANDOM", _DRD._pYC, _DRD._fSi);
    
                    // The first resumed session becomes _6tH; later ones are passed to its _PZb.
                    if (_6tH == null)
                        _6tH = _DRD;
                    else
                        _6tH._PZb(_DRD);
    
                    _JPe = true;
                    _rhi("Resuming previous SSL session.");
                }
            }
        }

        /// <summary>
        /// Handles the TLS 1.3 form of the hello. It falls back to _93A when _FBD is false,
        /// rebuilds the transcript and resends on a retry request, and otherwise installs the
        /// server key share and sets _s8f to _UWG.
        /// </summary>
        private async Task HandleServerHelloTls13(ByteBuffer2 Input, int Options)
        {
            ServerHelloMessage hello;
            _rhi("ServerHello message received");
            if (_s8f != 0)
                await _gAf("ServerHello");
            hello = new ServerHelloMessage();
            // The single-entry array passes the length from _Fqg to the parser alongside the
            // remaining buffer bytes.
            int[] lengths = { Input._Fqg() };
            hello._sjD(Input._uyA(), lengths);
            int version = hello._fiD();
            // Verify that the server is willing to negotiate with the protocol version we selected.
            if (!_IID((short)version)) {
               throw new OAuthException(_KAG, "Error during handshake: The client and server cannot communicate, because they do not possess a common algorithm.");
            }
   
            _DRD._o2h = hello._LQi;
            _Ecd("ServerRandom", _DRD._o2h);
            _DRD._6pi = (short)version;
            // _FBD decides between the 1.3 path below and the older path handled by _93A.
            _FBD = VersionPolicy._PKg(version);
            if (!_FBD) {
               byte[] sentinel = null;
               string alertMessage = "";
               // Check the last bytes of ServerHello.random for a downgrade sentinel.
               if (version == 771) {
                  sentinel = TlsConstants._DQ;
                  alertMessage = "tls 1.2 downgrade attack detected.";
               } else {
                  sentinel = TlsConstants._IAB;
                  alertMessage = "tls 1.1 downgrade attack detected.";
               }
               if (sentinel != null) {
                  // The sentinel is compared backwards against the tail of the random. With a
                  // 32-byte random and an 8-byte sentinel, bytes 24 to 31 are checked, and index
                  // ends below 0 only if all eight match.
                  int offset = _DRD._o2h.Length - sentinel.Length;
                  int index = sentinel.Length - 1;
                  for (; index >= 0; index--)
                     if (sentinel[index] != _DRD._o2h[offset + index])
                        break;
                  if (index < 0)
                     await _5Sg(47, alertMessage);
               }
               // Below 1.3, the rest of the message is handed to _93A and this method ends.
               await _93A(Input, Options);
               return;
            }
            // A retry request is recognised by its random matching TlsConstants._mfH rather than
            // by a distinct message type.
            bool isRetry = false;
            // Detect if we got back a "hello retry request".
            if (StringUtil._5fH(_DRD._o2h, TlsConstants._mfH))
            {
               // _7n persists on _DRD, so a second retry request in the same handshake goes to
               // _5Sg.
               if (_DRD._7n == true)
                  await _5Sg(_H3b, "HELLO_RETRY_REQUEST can only be sent once.");
               isRetry = true;
               _DRD._7n = true;
            }
            if (!_eKG(772)) {
               await _5Sg(70, "Invalid version.");
            }
            _rhi(_YfB(772));
            _DRD._P4c = hello._7CI;
            short cipherSuite = (short)hello._nub;
            // The selected suite must appear in _3AA; the search is a linear scan.
            bool found = false;
            for (int i = 0; i < _3AA.Length; i++) {
               if (cipherSuite == _3AA[i]) {
                  found = true;
                  break;
               }
            }
            if (!found)
               await _5Sg(47, "Cipher suite invalid.");
            _rhi("Selected cipher suite: " + CipherSuiteNames._AEA(cipherSuite));
            _DRD._4JI._8EC(cipherSuite);
            _DRD._8R._8EC(cipherSuite);
            byte compression = hello._G5g;
            _DRD._4JI._0SF(compression);
            _DRD._8R._0SF(compression);
            _JPe = false;
            byte[] groupKey = null;
            if (hello._lQH(44)) {
               _DRD._9qB = hello._tTg();
            }

            if (hello._lQH(41)) {
               // Only a _3XD() value of 0 is accepted, and it marks the session as resumed through
               // _JPe.
               if (hello._3XD() == 0) {
                  _JPe = true;
               } else {
                  await _5Sg(47, "Invalid EXT_PRE_SHARED_KEY.");
               }
            }
   
            if (hello._lQH(51)) {
               // On a retry, the server names a group, and it must be one of the comma-separated
               // names in _MXg after each name is converted by TlsConstants._23h.
               if (isRetry == true) {
                  bool matched = false;
                  int pendingOffset = hello._DTg();
                  string[] groupNames = StringUtil._ssF(_MXg, ",", true, false);
                  for (int j = 0; j < groupNames.Length; j++) {
                     if (pendingOffset == TlsConstants._23h(groupNames[j])) {
                        matched = true;
                        break;
                     }
                  }
                  if (!matched)
                     await _5Sg(50, "Cannot find a matching group id in HELLO_RETRY_REQUEST, the selected groupid is: " + pendingOffset);
                  _DRD._twc = pendingOffset;
               } else {
                  // _ymH already set means an earlier key share was processed, so a second one is
                  // rejected.
                  if (_DRD._ymH != null)
                     await _5Sg(47, "The server sent more than one server_share entry.");
                  // The server's group id is matched against each entry of _KVd, and the first
                  // match becomes _DRD._ymH.
                  KeyShare keyShare = hello._dde();
                  groupKey = keyShare._Kki;
                  _rhi("Selected Group: " + TlsConstants._fcF(keyShare._wlH));
                  _Ecd("group_key", keyShare._Kki);
                  // Look through the supported groups, find the one that the server wants to use (should be in our list somewhere).
                  for (int k = 0; k < _KVd.Count; k++)
                  {
                     SupportedGroup group = (SupportedGroup)_KVd[k];
                     if (group._2gh() == keyShare._wlH)
                     {
                        _DRD._ymH = group;
                        break;
                     }
                  }
                  if (_DRD._ymH == null)
                     await _5Sg(47, "No matching group found.");
               }
            }
   
            // For a normal hello, the server's key is handed to the chosen group before _oSD runs.
            if (!isRetry) {
               _Ecd("group_key", groupKey);
               _DRD._ymH._xiF(groupKey);
               _oSD();
            }
            // The client receives a hello retry request.
            // Reset back to the start and send a new client hello.
            if (isRetry) {
               // The session id is cleared and _vS is called again so the resent hello starts from
               // a reset state.
               _DRD._P4c = null;
               _DRD._vS();
               byte[] buffered = _zei._yYg();
               // The current message's bytes, its 4-byte header included, sit at the end of the
               // buffer; subtracting them leaves the length of the first client hello that is to
               // be hashed.
               int helloLength = buffered.Length - Input._FiG();
               byte[] helloHash = _DRD._zmE(_zei._dDH(0, helloLength));
               _zei._AjI(); // Clear everything.
               // The buffer is rebuilt as type 254, two zero bytes, a one-byte hash length and the
               // hash, followed by the retry message's own bytes copied from offset helloLength.
               // With a 300-byte buffer and an 88-byte message, the first 212 bytes are hashed and
               // the last 88 are kept.
               _zei._Std(254); // Type.
               _zei._Ri(new byte[2]);
               _zei._Std(helloHash.Length);
               _zei._Ri(helloHash);
               _zei._b9A(buffered, helloLength, buffered.Length - helloLength);
               // _kUc follows once the buffer holds the replacement transcript.
               await _kUc();
            } else
               _s8f = _UWG;
        }

        /// <summary>
        /// Requires _s8f to be 1, as set by the pre-1.3 hello, and then dispatches on the value
        /// from _DRD._4JI._oXh._ArC().
        /// </summary>
        private async Task HandleServerKeyExchange(ByteBuffer2 Input, int Length)
        {
            _rhi("ServerKeyExchange message received");
            if (_s8f != 1)
                await _gAf("ServerKeyExchange");

            switch (_DRD._4JI._oXh._ArC()) {
               case 2: {
                  await _yOD(Input);
               } break;
               case 11:
               case 12:
               case 15: {
                  await _iCB(Input, Length);
               } break;
               case 1:
               case 13:
               case 14:
               {
                  // These values take the same _gAf path as a message arriving in the wrong state.
                  await _gAf("ServerKeyExchange");
               } break;
               default: {
                  await _XBB(Input, Length);
               } break;
            }
        }

        /// <summary>
        /// Sets the state to 8 and then runs the client's reply steps in a fixed order. When
        /// _DRD._Dxh is true, _Lsh comes before _GcD and _Xg after it.
        /// </summary>
        private async Task HandleServerHelloDone()
        {
            _rhi("ServerHelloDone message received");
            _s8f = 8;
            _w7g();
            try {
               try {
                  if (_DRD._Dxh)
                     await _Lsh();
                  await _GcD();
                  if (_DRD._Dxh)
                     await _Xg();
                  await _qde();
                  await _e1c(_DRD);
               } catch (Exception error) {
                  // _QGh receives the failure before it propagates to the caller.
                  await _QGh(error);
                  throw error;
               }
            } finally {
               // _iri runs whether the steps succeed or fail.
               await _iri();
            }
        }
    }
}
