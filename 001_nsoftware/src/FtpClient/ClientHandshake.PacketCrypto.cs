/*
 * Encrypts and decrypts records framed as a content type byte, a version and a length, followed by
 * a body. EncryptPacketAsync reads such a record from a ByteBuffer2 and protects the body in one
 * of two ways: with an AEAD cipher, whose nonce and additional data are built from the sequence
 * number, or by appending a MAC and padding and then encrypting. It sends the result through _5Je,
 * and DecryptPacketAsync reverses both paths and returns a plaintext record. When _FBD is set, the
 * real content type travels inside the ciphertext and the outer type is 23, and encryption and
 * decryption use separate state under _6tH._8R and _6tH._4JI. The other methods flush the queued
 * buffer, close, pass errors on, and fetch an issuer certificate.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
namespace FtpClient {
    internal partial class ClientHandshake : ISocketClient {
        private async Task EncryptPacketAsync(ByteBuffer2 packet) {
            byte contentType = packet._J4F();
            // Keeps the type read from the record, because with _FBD the outer type is replaced by
            // 23 and the original must be appended to the plaintext.
            byte innerContentType = contentType;
            short version = packet._ccC();
            if (_FBD == true) {
                contentType = 23;
            }
            // The version and the length are read in order after the type byte, so the buffer's
            // read position ends at the start of the body.
            int length = packet._ccC();

            ByteBuffer2 payload = new ByteBuffer2();
            int blockSize = _6tH._8R._oXh._2sC();
            byte[] data = packet._8Oc(length);
            if (this._FBD == true) {
                this._Ecd("AEAD plainText", data);
                int paddingLength = 0;
                // Padding is fixed at zero, so the inner plaintext is the data plus one trailing
                // content type byte; a 10-byte body becomes 11 bytes.
                byte[] padded = new byte[data.Length + 1 + paddingLength];
                Array.Copy(data, 0, padded, 0, data.Length);
                padded[data.Length] = innerContentType;
                for (int i = 0; i < paddingLength; i++) {
                    padded[data.Length + i + 1] = 0;
                }
                data = padded;
                this._Ecd("AEAD plainTextWithPadding", padded);
            }
            ByteBuffer2 outgoing = _BwA(contentType, version);


            if (_6tH._8R._oXh._JoD()) {
                // AEAD suite
                ByteBuffer2 nonce = new ByteBuffer2();
                ByteBuffer2 additionalData = new ByteBuffer2();
                long sequenceNumber = _6tH._8R._QD();
                byte[] encrypted;
                if (this._FBD) {
                    byte[] iv = _6tH._8R._l4E();
                    nonce._Ri(_V0H(iv, sequenceNumber));
                    additionalData._WvG(contentType);
                    additionalData._NtD(version);
                    // With _FBD the additional data carries the length of the finished record
                    // body, which is the plaintext plus the _xKf bytes appended by the cipher;
                    // decryption reads that same number of trailing bytes as the tag.
                    additionalData._pxG(data.Length + _6tH._8R._oXh._xKf());
                } else {
                    // Without _FBD, the nonce is the implicit IV followed by the 8-byte sequence
                    // number, and that number is also sent in clear ahead of the ciphertext.
                    nonce._Ri(_6tH._8R._l4E());
                    nonce._8eB(sequenceNumber);
                    additionalData._8eB(sequenceNumber);
                    additionalData._WvG(contentType);
                    additionalData._NtD(version);
                    // This length is the record's original body length, taken before any change,
                    // which matches the plaintext length the receiver rebuilds.
                    additionalData._pxG(length);
                }
                // The cipher must be set up with the nonce and the additional data before _0GF
                // runs; the tag argument is null only on the encrypt side.
                _6tH._8R._oXh._TNA(nonce._uyA(), additionalData._uyA(), null);

                if (this._nnD) {
                    this._Ecd("AEAD encrypt Nonce", nonce._uyA());
                    this._Ecd("AEAD encrypt additional_data", additionalData._uyA());
                }
                encrypted = _6tH._8R._oXh._0GF(data);
                this._Ecd("AEAD encrypted data+tag", encrypted);
                if (_FBD) {
                    outgoing._pxG(encrypted.Length);
                    outgoing._Ri(encrypted);
                } else {
                    // The record length counts the 8 explicit nonce bytes written next plus the
                    // ciphertext and tag.
                    outgoing._pxG(8 + encrypted.Length);
                    outgoing._8eB(sequenceNumber);
                    outgoing._Ri(encrypted);
                }
                await _5Je(outgoing);
            } else {
                // An explicit block-sized IV is put in front only for padded ciphers when
                // _6tH._9AG() holds; decryption skips the same number of bytes under the same
                // condition.
                if (_6tH._8R._oXh._hxF() == false && _6tH._9AG()) {
                    byte[] explicitIv = BlockPadding._dMd(blockSize);

                    payload._Ri(explicitIv);
                }
                payload._Ri(data);

                long sequenceNumber = _6tH._8R._QD();
                // _crC runs after the data and before padding, which matches the decrypt layout
                // where the MAC sits directly after the payload.
                _crC(data, payload, sequenceNumber, contentType);
                if (_6tH._8R._oXh._hxF() == false) {
                    int payloadLength = payload._FiG();
                    // Chooses the padding so that the payload, the padding and one length byte
                    // fill whole blocks. With a block size of 16 and a payload of 37, 38 % 16 = 6
                    // gives 10 padding bytes, and 37 + 10 + 1 = 48.
                    int paddingLength = blockSize - (payloadLength + 1) % blockSize;
                    // When the payload plus one is already block-aligned, the formula yields a
                    // full block, and this resets it to zero. A payload of 47 therefore gets only
                    // the single length byte.
                    if (paddingLength == blockSize) {
                        paddingLength = 0;
                    }
                    for (int i = 0; i < paddingLength; i++) {
                        payload._Std(paddingLength);
                    }
                    payload._Std(paddingLength);
                }


                byte[] plain = payload._uyA();
                this._Ecd("Plain", plain);
                byte[] encrypted = _6tH._8R._oXh._0GF(plain);
                this._Ecd("Encrypted", encrypted);
                outgoing._pxG(encrypted.Length);
                outgoing._Ri(encrypted);
                await _5Je(outgoing);
            }

            if (this._4wC) {
                // Only when _4wC is set does _4NE receive both the original and the protected
                // record.
                this._4NE(packet, outgoing, true);
            }
        }

        private async Task<ByteBuffer2> DecryptPacketAsync(ByteBuffer2 packet) {
            ByteBuffer2 result = new ByteBuffer2();
            byte contentType = packet._J4F();
            short version = packet._ccC();
            int length = packet._ccC();

            if (_6tH._4JI._oXh._JoD()) {
                // AEAD suite
                ByteBuffer2 nonce = new ByteBuffer2();
                ByteBuffer2 additionalData = new ByteBuffer2();
                byte[] cipherText = Defaults._fJg;
                byte[] tag = Defaults._fJg;
                if (this._FBD) {
                    // With _FBD the body must be longer than the tag, leaving at least one byte
                    // for the inner content type.
                    if (length <= _6tH._4JI._oXh._xKf()) {
                        await _8nC(2, 50);
                        throw new OAuthException(_e8, "AEAD encrypted packet is too short.");
                    }
                    byte[] iv = _6tH._4JI._l4E();
                    long sequenceNumber = _6tH._4JI._QD();
                    nonce._Ri(_V0H(iv, sequenceNumber));
                    // The ciphertext is everything left in the buffer except the trailing tag, not
                    // a count derived from length.
                    cipherText = packet._8Oc(packet._i9e() - _6tH._4JI._oXh._xKf());
                    tag = packet._8Oc(_6tH._4JI._oXh._xKf());
                    additionalData._WvG(contentType);
                    additionalData._NtD(version);
                    additionalData._pxG(length);
                } else {
                    if (length < 8 + _6tH._4JI._oXh._xKf()) {
                        await _8nC(2, 50);
                        throw new OAuthException(_e8, "AEAD encrypted packet is too short.");
                    }
                    long sequenceNumber = _6tH._4JI._QD();
                    byte[] explicitNonce = packet._8Oc(8);
                    // The body length minus the 8-byte explicit nonce and the tag gives the
                    // plaintext length that the sender put in its additional data.
                    int dataLength = length - 8 - _6tH._4JI._oXh._xKf();
                    // The implicit part of the nonce comes from _oXh._90D() here, not from _l4E()
                    // as on the encrypt side.
                    nonce._Ri(_6tH._4JI._oXh._90D());
                    nonce._Ri(explicitNonce);
                    additionalData._8eB(sequenceNumber);
                    additionalData._WvG(contentType);
                    additionalData._NtD(version);
                    additionalData._pxG(dataLength);
                    cipherText = packet._8Oc(dataLength);
                    tag = packet._8Oc(_6tH._4JI._oXh._xKf());
                }

                try {
                    _6tH._4JI._oXh._TNA(nonce._uyA(), additionalData._uyA(), tag);
                    if (this._nnD) {
                        this._Ecd("AEAD decrypt Nonce", nonce._uyA());
                        this._Ecd("AEAD decrypt additional_data", additionalData._uyA());
                        this._Ecd("AEAD decrypt tag", tag);
                        this._Ecd("AEAD encrypted data", cipherText);
                    }
                    byte[] plainText = _6tH._4JI._oXh._MN(cipherText);
                    this._Ecd("PlainText from Decrypted", plainText);
                    if (this._FBD) {
                        int paddingLength = 0;
                        // Counts trailing zero bytes. The last non-zero byte before them is the
                        // real content type, and everything before that is the data.
                        for (int i = plainText.Length - 1; i >= 0; i--) {
                            if (plainText[i] != 0) {
                                break;
                            }
                            paddingLength++;
                        }
                        // If the plaintext is all zeros, this index is -1, the access throws, and
                        // the catch below reports an AEAD decrypt failure.
                        byte realContentType = plainText[plainText.Length - paddingLength - 1];
                        if (this._nnD) {
                            this._T4b("Data realContentType:" + realContentType.ToString());
                        }
                        plainText = StringUtil._U8H(plainText, 0, plainText.Length - paddingLength - 1);
                        result._WvG(realContentType);
                    } else {
                        result._WvG(contentType);
                    }
                    result._NtD(version);
                    this._Ecd("AEAD decrypted plaintext", plainText);
                    result._pxG(plainText.Length);
                    result._Ri(plainText);
                } catch (Exception ex) {
                    if (this._nnD) {
                        this._T4b("AEAD decrypt failed. (" + OAuthException._1TE(ex) + ")");
                    }
                    // Any failure inside the try, whether a tag check or an index error, calls
                    // _8nC and is rethrown as one generic OAuthException.
                    await _8nC(2, _kJH);
                    throw new OAuthException(_e8, "AEAD decrypt failed.");
                }
            } else {
                result._WvG(contentType);
                result._NtD(version);
                byte[] encrypted = packet._8Oc(length);
                this._Ecd("Encrypted data", encrypted);
                byte[] decrypted = _6tH._4JI._oXh._MN(encrypted);
                this._Ecd("Decrypted data", decrypted);
                int decryptedLength = decrypted.Length;
                int paddingLength = 0;
                int offset = 0;
                if (_6tH._4JI._oXh._hxF() == false) {
                    // The last decrypted byte gives the padding length. It must be smaller than
                    // the whole buffer, or the payload end below would go negative.
                    paddingLength = decrypted[decryptedLength - 1] & 255;
                    if (paddingLength >= decryptedLength) {
                        await _8nC(2, _kJH);
                        throw new OAuthException(_e8, "Invalid padding found in encrypted packet");
                    }
                    if (_6tH._9AG()) {
                        offset += _6tH._4JI._oXh._2sC();
                    }
                }
                int macLength = _6tH._4JI._oXh._O2c();
                // Gives the end of the payload, which is also the start of the MAC. For example,
                // 64 decrypted bytes, a 20-byte MAC and padding 7 give 64 - 20 - 8 = 36. With a
                // 16-byte explicit IV, the payload is bytes 16 to 35.
                int payloadEnd = decryptedLength - macLength - (_6tH._4JI._oXh._hxF() ? 0 : paddingLength + 1);

                long sequenceNumber = _6tH._4JI._QD();
                // The MAC is recomputed over the payload only, skipping the explicit IV, and uses
                // the receive-side sequence number.
                byte[] mac = _QHC(_6tH._4JI, decrypted, offset, payloadEnd - offset, sequenceNumber, contentType);
                int mismatch = 0;
                if (_6tH._4JI._oXh._hxF() == false && _6tH._Z0A()) {
                    // verify padding bytes
                    for (int i = decryptedLength - 2; i >= decryptedLength - 1 - paddingLength; i--) {
                        // Differences are combined with OR, not returned at once, so the padding
                        // and the MAC are both examined before a single failure decision.
                        mismatch |= decrypted[i] ^ (byte)paddingLength;
                    }
                }

                // verify hash/mac
                for (int i = 0; i < macLength; i++) {
                    mismatch |= decrypted[payloadEnd + i] ^ mac[i];
                }
                if (mismatch != 0) {
                    await _8nC(2, _kJH);
                    throw new OAuthException(_e8, "Invalid MAC found in encrypted packet");
                }

                // Return payload
                result._pxG(payloadEnd - offset);
                // Writes only the payload slice into the result, dropping the explicit IV, the MAC
                // and the padding.
                result._b9A(decrypted, offset, payloadEnd - offset);
            }

            result._vfc();
            return result;
        }

        internal async Task FlushQueueAsync() {
            ByteBuffer2 pending = _GFE;
            // Clears the field before the send is awaited, so the queued buffer is taken out of
            // _GFE once.
            _GFE = null;
            await _5Je(pending);
        }

        internal async Task CloseAsync() {
            if (_tsg != null) {
                await _Oof._6pB();
            }
        }

        internal async Task NotifyFailureAsync(OAuthException error) {
            if (_tsg != null) {
                if (_tsg is SessionBase session) {
                    // The error is stored in _DgF only when _tsg is a SessionBase; _Oof's _6QF is
                    // awaited in any case if it exists.
                    _DgF = error;
                    session._NTH(error);
                }
            }
            if (_Oof != null) {
                await _Oof._6QF();
            }
        }

        internal async Task HandleErrorAsync(Exception exception) {
            OAuthException error;
            if (exception is OAuthException) {
                error = (OAuthException)exception;
            } else {
                // Exceptions of other types are wrapped, so _Oof and the listener always receive
                // an OAuthException.
                error = new OAuthException(exception);
            }

            if (_Oof != null) {
                _Oof._pWB(error);
            }

            if (_tsg != null) {
                if (_tsg is Defaults listener) {
                    // Passes the listener the wrapped error's _GhA() value but the message of the
                    // original exception.
                    listener._vLd(error._GhA(), exception.Message);
                }
            }

            // _AlH is skipped only when _s8f equals _H3b.
            if (_s8f != _H3b) {
                await _AlH(error);
            }
        }

        internal async Task<string> DownloadCertificateAsync(StoredCertificate certificate, string host) {
            string certificateText = "";

            try {
                // A one-element array serves as an output slot that _Hyi fills with the server's
                // reply.
                string[] hostNames = new string[] { "" };

                await _Hyi(StringUtil._o4G(certificate.GetEncodedCertificate()), host, hostNames);
                string response = hostNames[0].Trim(); // read from server
                if (StringUtil.IsBlank(response)) { // empty
                    return certificateText;
                }

                StoredCertificate issuer = null;
                // A reply that passes the _W7g check is decoded as a single certificate; anything
                // else is parsed as a list, and only the first certificate is used.
                if ((StringUtil._W7g(StringUtil._1Xg(response)))) { // likely base64 encoded
                    issuer = new StoredCertificate(StringUtil._Wg(response));
                } else {
                    List<StoredCertificate> certificates = CertificateHelper._hSg(response);
                    if (certificates.Count > 0) {
                        issuer = certificates[0];
                    }
                }

                if (issuer == null) {
                    // When no issuer could be read, the result is empty, not the certificate's own
                    // text, because certificateText is assigned only after this point.
                    return certificateText;
                }


                certificateText = StringUtil._9wE(certificate.GetEncodedCertificate());
                string issuerUrl = issuer.GetCaIssuersUrl();
                if (StringUtil.IsBlank(issuerUrl)) {
                    return certificateText;
                }
                string prefix = certificateText;
                string issuerText = await _ro(issuer, issuerUrl);
                // The certificate's text comes first, and the issuer's downloaded text follows
                // after a CRLF.
                return prefix + "\r\n" + issuerText;
            } catch (Exception ex) {
                // Any failure is passed to _V5e with code 699, and the method then returns an
                // empty string.
                this._V5e(699, "Failed to download certificate: " + OAuthException._1TE(ex));
            }

            return "";
        }
    }
}
