/*
 * Builds and sends the client-side handshake messages: three ClientHello variants, the client
 * certificate step, CertificateVerify, Diffie-Hellman and elliptic-curve key exchange, and
 * ChangeCipherSpec. It also dispatches a server flight and builds a Diffie-Hellman
 * ServerKeyExchange. All of them read and update the handshake state held in _DRD, and the hello
 * builders reset _s8f, _Ue and, where they start afresh, _zei and _DRD. SendWithLock compares _s8f
 * with _kJH, so resetting _s8f to 0 lets its guarded call run again.
 */
using System;

using System.Threading.Tasks;
using System.Collections.Concurrent;

namespace FtpClient {
using System;
using System.Diagnostics.CodeAnalysis;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Threading.Tasks;
using System.Collections.Concurrent;

internal partial class ClientHandshake : ISocketClient {
  private async Task SendCertificateVerify() {
    // Does nothing when _KrC is null; otherwise it signs the bytes returned by _SQc.
    if (_KrC != null) {
      ByteBuffer2 message = _NtA(15);
      byte[] handshakeMessages = _SQc();
      _Ecd("Calc certificate verify, hsMessages:", handshakeMessages);

      string hashAlgorithm = "SHA1";
      // The hash is SHA1 unless _Hsh._MNc() is 1. Then _oZi picks it: 0 gives MD5SHA1, 1 gives
      // SHA256 and 2 gives SHA384. Any other _oZi keeps SHA1.
      if (_DRD._Hsh._MNc() == 1) {
        if (_DRD._oZi == 0) {
          hashAlgorithm = "MD5SHA1";
        }
        if (_DRD._oZi == 1) {
          hashAlgorithm = "SHA256";
        }
        if (_DRD._oZi == 2) {
          hashAlgorithm = "SHA384";
        }
      }
      byte[] signature = _DRD._m7d(handshakeMessages, hashAlgorithm, false);
      _Ecd("Calc certificate verify, signature:", signature);

      // When _seb() is true, an identifier such as "sha256-rsa" is written before the signature
      // and _fvD is recomputed. A non-RSA key always yields "sha1-dsa".
      if (_DRD._seb()) {
        bool isRsa = _DRD._Hsh._MNc() == 1;
        string hashName = "sha1";
        if (isRsa && _DRD._oZi == 1) {
          hashName = "sha256";
        }
        if (isRsa && _DRD._oZi == 2) {
          hashName = "sha384";
        }
        message._Ri(_ouF(hashName + (isRsa ? "-rsa" : "-dsa")));
        _fvD = _1qC(_DRD._Hsh, hashName, false);
      }
      message._pxG(signature.Length);
      message._Ri(signature);
      await _PK(message);
    }
  }
  private async Task SendChangeCipherSpec() {
    ByteBuffer2 message = new ByteBuffer2();
    message._Std(1);
    // The single byte 1 is sent first, so this record leaves under the old write context, before
    // _6tH._8R is replaced below.
    await _Doc(_kJH, _DRD._6pi, message);
    if (_Byf) {
      _L0 = new ChangeCipherSpecMessage(_DRD._P4c, _DRD._fSi);
      _L0._o7i(_hEf);
    } else {
      _4Yf(new ChangeCipherSpecMessage(_DRD._P4c, _DRD._fSi));
    }
    // _6tH is reset to _DRD unless _Byf is true and _6tH already exists. After that, only its _8R
    // is taken from _DRD.
    if (!_Byf || _6tH == null) {
      _6tH = _DRD;
    }
    _6tH._8R = _DRD._8R;
    _6tH._8R._WNd();
    _rhi("ChangeCipherSpec message sent. Switching write context");
  }
  private async Task SendDhClientKeyExchange() {
    _DRD._ymH._Tog();
    byte[] publicKey = _DRD._ymH._f6();
    ByteBuffer2 message = _NtA(16);
    // An odd-length public key loses its leading byte. For example, 129 bytes writes a length of
    // 128 followed by bytes 1 to 128. An even-length key is sent whole.
    if ((publicKey.Length & 1) != 0) {
      message._pxG(publicKey.Length - 1);
      message._b9A(publicKey, 1, publicKey.Length - 1);
    } else {
      message._pxG(publicKey.Length);
      message._Ri(publicKey);
    }
    await _PK(message);
    _rhi("ClientKeyExchange message with Diffie-Hellman public key sent");
    byte[] sharedSecret = _DRD._ymH._tad();
    // Only the copy of the shared secret passed to _Gyc goes through VersionPolicy._nJb. _MUH
    // receives the raw secret.
    _Gyc(VersionPolicy._nJb(sharedSecret));
    _MUH(sharedSecret);
  }
  private async Task SendEcdhClientKeyExchange() {
    _DRD._ymH._Tog();
    byte[] publicKey = _DRD._ymH._SWG();
    int length = publicKey.Length;
    ByteBuffer2 message = _NtA(16);
    // The key length is written with _Std here, not _pxG. Unlike the Diffie-Hellman path, the
    // secret reaches _Gyc unchanged.
    message._Std(length);
    message._Ri(publicKey);
    await _PK(message);
    _rhi("ClientKeyExchange message with Elliptic Curve Diffie-Hellman public key sent");
    byte[] sharedSecret = _DRD._ymH._tad();
    _Gyc(sharedSecret);
    _MUH(sharedSecret);
  }
  private async Task SendClientCertificate() {
    // _kUc runs whenever _wrd() is true, whatever _HQD returns. _OSE needs _HQD true and _wrd
    // false. Everything else goes to _1TG.
    if (_HQD() && !_wrd()) {
      await _OSE();
    } else if (_wrd()) {
      await _kUc();
    } else {
      await _1TG();
    }
  }
  private async Task SendClientHelloSsl2() {
    _s8f = 0;
    _Ue = null;
    _zei = new ByteBuffer2();
    _DRD = _6ib();
    ByteBuffer2 message = new ByteBuffer2();
    // A placeholder of 0 reserves the header, which is overwritten at offset 0 once the total
    // length is known.
    message._pxG(0);
    message._WvG(1);
    _DRD._0TC = _BC();
    message._NtD(_DRD._0TC);
    _rhi(_pZc());
    int[] cipherSuites = CipherSuiteNames._Cm(_Csi, _DRD._0TC, _3gg, _UUi, Defaults._OaD);
    byte[] sessionId = _DRD._P4c;
    // With no stored session id, Defaults._fJg is sent instead.
    if (sessionId == null) {
      sessionId = Defaults._fJg;
    }
    message._pxG(cipherSuites.Length * 3);
    message._pxG(sessionId.Length);
    message._pxG(16);
    for (int i = 0; i < cipherSuites.Length; i++) {
      message._CME(cipherSuites[i]);
    }
    _rhi(_JfC(cipherSuites));
    message._Ri(sessionId);
    // The first 16 bytes of _pYC are zeroed, but the 16 bytes appended start at offset 16.
    for (int i = 0; i < 16; i++) {
      _DRD._pYC[i] = 0;
    }
    message._b9A(_DRD._pYC, 16, 16);
    int length = message._FiG() - 2;
    // The header holds the length without its own 2 bytes, with the top bit set. For example, 50
    // bytes after the header gives 0x8032.
    length = (length & 0x7fff) | 32768;
    message._MeH(0, length);
    // _zei keeps the message without the 2-byte header.
    _zei._b9A(message._yYg(), 2, message._FiG() - 2);
    await _5Je(message);
    _rhi("ClientHello (SSL2) message sent");
  }
  private async Task SendClientHello() {
    _s8f = 0;
    _Ue = null;
    // _zei and _DRD are reused unless _zei is null or _DRD exists with _7n false.
    if (_zei == null || _DRD != null && _DRD._7n == false) {
      _zei = new ByteBuffer2();
      _DRD = _6ib();
    }
    _DRD._0TC = _BC();
    if (_FBD == false && _DRD._7n == false) {
      _DRD._6pi = _DRD._0TC;
    }
    // This passes the constant 772 where the other two hello builders pass _DRD._0TC.
    _3AA = CipherSuiteNames._Cm(_Csi, 772, _3gg, _UUi, Defaults._OaD);
    _rhi(_pZc());
    _rhi(_JfC(_3AA));
    _m5h.Clear();
    _KVd.Clear();
    // _XXB runs only when _xFD() is true, _L0._JlB() is non-empty and _L0._thh() is true.
    if (_xFD() == true && _L0._JlB().Length != 0) {
      if (_L0._thh() == true) {
        _XXB();
      }
    }
    ByteBuffer2 message = _abh();
    if (_nnD) {
      _Ecd("ClientHello", message._uyA());
    }
    await _PK(message);
    _rhi("ClientHello message sent");
  }
  private async Task SendClientHelloBasic() {
    _s8f = 0;
    _Ue = null;
    _zei = new ByteBuffer2();
    _DRD = _6ib();
    _DRD._0TC = _BC();
    // Unlike SendClientHello, this always starts fresh state and always copies _0TC into _6pi.
    _DRD._6pi = _DRD._0TC;
    _3AA = CipherSuiteNames._Cm(_Csi, _DRD._0TC, _3gg, _UUi, Defaults._OaD);
    _rhi(_pZc());
    _rhi(_JfC(_3AA));
    ByteBuffer2 message = _GnG();
    if (_nnD) {
      _Ecd("ClientHello", message._uyA());
    }
    await _PK(message);
    _rhi("ClientHello message sent");
  }

  private async Task ProcessServerFlight() {
    // Values 1 and 2 go to _lFd, 11 to 15 go to _21D, and anything else goes to _aJ. _JVb then
    // always runs after the chosen handler returns.
    switch (_DRD._8R._oXh._ArC())
    {
    case 1:
    case 2:
      await _lFd();
      break;
    case 11:
    case 12:
    case 13:
    case 14:
    case 15:
      await _21D();
      break;
    default:
      await _aJ();
      break;
    }
    _JVb(_DRD);
  }

  private async Task SendWithLock() {
    // The check is done first without the lock and repeated after acquiring _8wB. That way a
    // concurrent caller that already matched _s8f to _kJH is not repeated.
    if (_s8f == _kJH) {
      return;
    }
    try {
      await _8wB.WaitAsync();
      if (_s8f != _kJH) {
        await _8nC(1, 0);
        _s8f = _kJH;
      }
    } finally {
      _8wB.Release();
    }
  }
  private async Task EmptyStateMachine() {
    SupportedGroup keyExchange = SupportedGroup._WEF();
    keyExchange._tQH(_DRD._4JI._oXh._GcA(), _VIE, false);
    byte[] prime = VersionPolicy._nJb(keyExchange._YxH());
    byte[] generator = keyExchange._X7A();
    byte[] publicKey = VersionPolicy._nJb(keyExchange._SWG());
    byte[] parameters;

    // build a data buffer for signing
    ByteBuffer2 buffer = new ByteBuffer2(prime.Length + generator.Length + publicKey.Length + 6);
    buffer._pxG(prime.Length);
    buffer._Ri(prime);
    buffer._pxG(generator.Length);
    buffer._Ri(generator);
    buffer._pxG(publicKey.Length);
    buffer._Ri(publicKey);
    parameters = buffer._uyA();

    ByteBuffer2 message = _NtA(_CpC); // ServerKeyExchange
    message._Ri(parameters);

    // A signature is added only when _w9H() is false. RSA defaults to MD5SHA1 and anything else to
    // SHA1, until _seb() replaces the choice by _oZi.
    if (_DRD._4JI._oXh._w9H() == false)
    {
      bool isRsa = _DRD._4JI._oXh._QCE();
      string hashAlgorithm = (isRsa ? "MD5SHA1" : "SHA1");
      if (_DRD._seb())
      {
        string hashName = "sha1";
        hashAlgorithm = "SHA1";
        if (isRsa && _DRD._oZi == 1)
        {
          hashName = "sha256";
          hashAlgorithm = "SHA256";
        }
        if (isRsa && _DRD._oZi == 2)
        {
          hashName = "sha384";
          hashAlgorithm = "SHA384";
        }
        message._Ri(_ouF(hashName + (isRsa ? "-rsa" : "-dsa")));
      }
      byte[] signature = _Ojg(parameters, hashAlgorithm);
      message._pxG(signature.Length);
      message._Ri(signature);
      _fvD = _1qC(_DRD._Hsh, hashAlgorithm, false);
    }

    // The key exchange object is stored before sending, so later steps read it from _DRD._ymH.
    _DRD._ymH = keyExchange;
    await _PK(message);
    _rhi("ServerKeyExchange message with Diffie-Hellman keys sent");
  }
}
}
