/*
 * Handles incoming DTLS records during the handshake. ReadRecordAsync takes queued records in
 * order, decrypts them when needed, checks epoch, sequence and message order, and reassembles
 * fragmented handshake messages. Any record that fails with ErrorInvalidDatagram is logged and
 * skipped rather than ending the handshake. ReceiveRecordAsync wraps it to require a content type
 * and, optionally, a handshake message type. ProcessServerKeyExchangeAsync decodes a
 * ServerKeyExchange body, builds the RSA parameters or key agreement for the negotiated exchange
 * type, passes the signed parameters and a hash name taken from the message to _jHC, and stores
 * the result in pendingSecurityContext.
 */
#region Using directives

using System;
using System.Security;
using System.Threading;
using System.Threading.Tasks;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

#endregion

namespace TlsHandshake
{
    partial class DtlsConnection2 : ExpectSession, IAsyncSender
    {
        internal async Task ProcessServerKeyExchangeAsync(ByteBuffer2 buffer)
    {
        await _Q2b("ServerKeyExchange message received", "SSL").ConfigureAwait(false);
        // The exchange type from _4iE decides how Decode parses the buffer, and the switch below
        // uses the same value, so both must agree.
        var keyExchange = new ServerKeyExchange(pendingSecurityContext._fqf._PsG._4iE());
        keyExchange.Decode(buffer);
        string hashAlgorithm = "";
        KeyAgreement keyAgreement = null;
        switch (pendingSecurityContext._fqf._PsG._4iE())
        {
            case 1:
            case 2:
            {
                var rsaParameters = new RSAParameters();
                rsaParameters.Modulus = keyExchange.RsaModulus;
                rsaParameters.Exponent = keyExchange.RsaExponent;
                // This default and the SHA256/SHA384 override below survive only when Lifetime
                // matches none of the listed values and _dVi returns. A known value always
                // replaces them; for example, 0x0401 gives SHA256.
                hashAlgorithm = pendingSecurityContext._fqf._PsG._BvE() ? "MD5SHA1" : "SHA1";
                if (pendingSecurityContext._fqf._PsG._BvE())
                {
                    hashAlgorithm = "SHA256";
                    if (pendingSecurityContext._hQB == 2)
                        hashAlgorithm = "SHA384";
                }
                if (keyExchange.Lifetime == 0x0201)
                    hashAlgorithm = "SHA1";
                else if (keyExchange.Lifetime == 0x0401)
                    hashAlgorithm = "SHA256";
                else if (keyExchange.Lifetime == 0x0601)
                    hashAlgorithm = "SHA512";
                else
                {
                    await _dVi(string.Concat("onServerRSAKeyExchange: Unknown hash algorithm value 0x", StringUtil._Rbh(keyExchange.Lifetime))).ConfigureAwait(false);
                }
                // The signature check runs before the RSA parameters are stored, so _75e is
                // reached only after _jHC has returned for these parameters.
                _jHC(keyExchange.SignedParams, keyExchange.Signature, hashAlgorithm, false);
                pendingSecurityContext._75e(rsaParameters);
                break;
            }
            case 11:
            case 12:
            case 15:
            {
                keyAgreement = KeyAgreement.CreateGroup();
                // Only curve type 3 is handled, carrying a named group id and an EC public key.
                // Any other curve type throws before any signature handling and leaves _tlA unset.
                if (keyExchange.CurveType == 3)
                {
                    await _bxH(string.Concat("Selected Group: ", TlsConstants._VZF(keyExchange.CurveId)), "SSL").ConfigureAwait(false);
                    // The cast relies on CreateGroup returning an EcdhKeyExchange; if it returned
                    // another type, this line would throw InvalidCastException.
                    EcdhKeyExchange ecdh = (EcdhKeyExchange)keyAgreement;
                    ecdh.SetNamedGroup(keyExchange.CurveId, false);
                    ecdh.SetPeerPublicKey(keyExchange.EcPublicKey);
                }
                else
                    throw new MailException(string.Concat("Unsupported curve type: ", keyExchange.CurveType.ToString()));
                // When _2be returns true, the signature step is skipped and the key agreement is
                // stored without it.
                if (!pendingSecurityContext._fqf._PsG._2be())
                {
                    bool usesSha2Signature = false;
                    hashAlgorithm = pendingSecurityContext._fqf._PsG._BvE() ? "MD5SHA1" : "SHA1";
                    // The high byte of Lifetime selects the hash. For example, 0x0401 gives
                    // (0x0401 & 0xFF00) >> 8 = 4, which maps to SHA256.
                    int hashId = (keyExchange.Lifetime & 0xFF00) >> 8;
                    switch (hashId)
                    {
                        case 0x01:
                            hashAlgorithm = "MD5";
                            break;
                        case 0x02:
                            hashAlgorithm = "SHA1";
                            break;
                        case 0x03:
                            hashAlgorithm = "SHA224";
                            break;
                        case 0x04:
                            hashAlgorithm = "SHA256";
                            break;
                        case 0x05:
                            hashAlgorithm = "SHA384";
                            break;
                        case 0x06:
                            hashAlgorithm = "SHA512";
                            break;
                        default:
                            {
                                // High bytes without a case fall here and match the full value.
                                // For example, 0x0804 has high byte 8, so it maps to SHA256 with
                                // usesSha2Signature true; 0x080A maps to SHA384 the same way.
                                if (keyExchange.Lifetime == 0x0804 || keyExchange.Lifetime == 0x0809)
                                {
                                    hashAlgorithm = "SHA256";
                                    usesSha2Signature = true;
                                }
                                else if (keyExchange.Lifetime == 0x0805 || keyExchange.Lifetime == 0x080A)
                                {
                                    hashAlgorithm = "SHA384";
                                    usesSha2Signature = true;
                                }
                                else if (keyExchange.Lifetime == 0x0806 || keyExchange.Lifetime == 0x080B)
                                {
                                    hashAlgorithm = "SHA512";
                                    usesSha2Signature = true;
                                }
                                else
                                    await _dVi(string.Concat(
                                                              "onServerECDHKeyExchange: Unknown hash algorithm value 0x",
                                                              StringUtil._Rbh(keyExchange.Lifetime))).ConfigureAwait(false);
                                break;
                            }
                    }
                    _jHC(keyExchange.SignedParams, keyExchange.Signature, hashAlgorithm, usesSha2Signature);
                }
                // The key agreement holds the peer's public key and is kept on the pending context
                // for later steps in the handshake.
                pendingSecurityContext._tlA = keyAgreement;
                break;
            }
            case 13:
            case 14:
                await _9rg("ServerKeyExchange").ConfigureAwait(false);
                break;
            default:
            {
                // The default branch covers every type not listed above, building a key agreement
                // from an explicit prime, generator and peer public key.
                keyAgreement = KeyAgreement.CreateDirect();
                keyAgreement.SetPrime(keyExchange.DhPrime);
                keyAgreement.SetGenerator(keyExchange.DhGenerator);
                keyAgreement.SetPeerPublicKey(keyExchange.DhPublicKey);
                // Prime size is measured in bits from its byte length. A 128-byte prime gives 1024
                // bits and passes, while a 96-byte prime gives 768 and is rejected. A resumed
                // session skips the size check.
                if (sessionResumed || keyAgreement.GetPrime().Length * 8 >= 1024)
                {
                    if (!pendingSecurityContext._fqf._PsG._2be())
                    {
                        hashAlgorithm = pendingSecurityContext._fqf._PsG._BvE() ? "MD5SHA1" : "SHA1";
                        if (pendingSecurityContext._fqf._PsG._BvE())
                        {
                            hashAlgorithm = "SHA256";
                            if (pendingSecurityContext._hQB == 2)
                                hashAlgorithm = "SHA384";
                        }
                        // Unlike the RSA branch, each hash here accepts two codes, such as 0x0401
                        // or 0x0402 for SHA256, and 0x0302 adds SHA224.
                        if (keyExchange.Lifetime == 0x0201 || keyExchange.Lifetime == 0x0202)
                            hashAlgorithm = "SHA1";
                        else if (keyExchange.Lifetime == 0x0302)
                            hashAlgorithm = "SHA224";
                        else if (keyExchange.Lifetime == 0x0401 || keyExchange.Lifetime == 0x0402)
                            hashAlgorithm = "SHA256";
                        else if (keyExchange.Lifetime == 0x0501 || keyExchange.Lifetime == 0x0502)
                            hashAlgorithm = "SHA384";
                        else if (keyExchange.Lifetime == 0x0601 || keyExchange.Lifetime == 0x0602)
                            hashAlgorithm = "SHA512";
                        else
                        {
                            await _dVi(string.Concat("onServerDHKeyExchange: Unknown hash algorithm value 0x", StringUtil._Rbh(keyExchange.Lifetime))).ConfigureAwait(false);
                        }
                        _jHC(keyExchange.SignedParams, keyExchange.Signature, hashAlgorithm, false);
                    }
                    pendingSecurityContext._tlA = keyAgreement;
                }
                else
                {
                    // WaitForRetransmitAsync is awaited with 2 and 47 before the exception is
                    // thrown, so it runs before the caller sees error 286.
                    await WaitForRetransmitAsync(2, 47).ConfigureAwait(false);
                    throw new MailException(286, "Received a weak ephemeral Diffie-Hellman key (less than 1024 bits) in Server Key Exchange handshake message.");
                }
                break;
            }
        }
    }

        async Task<TlsRecord> ReadRecordAsync()
    {
        HandshakeMessage reassembledMessage = null;
        int fragmentOffset = 0;

        // The deadline is set once per call, in clock units, with the timeout seconds multiplied
        // by 1000. Time spent skipping bad records counts against the same deadline.
        long deadline = Common.Clock._Ech() + handshakeTimeoutSeconds * 1000;

        while (true)
        {
            // While the queue is empty, the loop runs _Fce under the _pMe lock when _1TB is set
            // and awaits Disconnect. It throws error 201 only after the deadline has passed.
            while (handshakeMessages.Count == 0)
            {
                lock (_pMe)
                {
                    if (_1TB != null)
                        _Fce();
                }
                await Disconnect(_NRH()).ConfigureAwait(false);
                if (deadline < Common.Clock._Ech())
                    throw new MailException(201, "Timeout");
            }

            // Records are taken from the front of handshakeMessages, so they are handled in the
            // order they were queued.
            TlsRecord record = (TlsRecord)handshakeMessages[0];
            handshakeMessages.RemoveAt(0);

            try
            {
                byte[] decrypted = null;

                // The serialized bytes from before and after decryption both go to _8eD. Plain
                // records send LicenseChecker.Empty as the second argument.
                if (RequiresDecryption(record))
                {
                    //incoming message is encrypted
                    var recordBytes = record.Serialize();
                    try
                    {
                        record = await DecodeRecordAsync(record).ConfigureAwait(false);
                        decrypted = record.Serialize();
                    }
                    catch (Exception ex)
                    {
                        // Any decryption failure is rewrapped as ErrorInvalidDatagram, so the
                        // catch at the bottom logs it and the loop moves to the next record
                        // instead of failing.
                        throw new MailException(ErrorInvalidDatagram, string.Concat("Cannot decrypt received records: ", MailException.GetMessage(ex)));
                    }

                    await _8eD(decrypted, recordBytes, false).ConfigureAwait(false);
                }
                else
                {
                    var plainBytes = record.Serialize();
                    await _8eD(plainBytes, LicenseChecker.Empty, false).ConfigureAwait(false);
                }

                if (record.ContentType == ContentTypeHandshake || record.ContentType == 20)
                {
                    await ProcessRecordAsync(record).ConfigureAwait(false);

                    // These checks run after ProcessRecordAsync. handshakeRetries is the expected
                    // epoch and maxRecordSize is the lowest acceptable sequence number. A stale
                    // record gives ErrorInvalidDatagram and is dropped.
                    if (!_9TA())
                        throw new MailException(ErrorInvalidDatagram, "Handshake is done or not started, discard the handshake records");

                    //some sanity checks
                    if (record.Epoch != handshakeRetries)
                        throw new MailException(ErrorInvalidDatagram, string.Concat("Invalid Epoch value: ", record.Epoch.ToString(), ", expected: ", handshakeRetries.ToString()));
                    if (record.SequenceNumber < maxRecordSize)
                        throw new MailException(ErrorInvalidDatagram, string.Concat("Invalid Sequence Number value: ", record.SequenceNumber.ToString(), ", expected: ", maxRecordSize.ToString()));
                }

                switch (record.ContentType)
                {
                    case 22: // handshake
                        {
                            var message = CreateHandshakeMessage(record.Fragment);
                            // fragmentCount is the expected message sequence and advances only
                            // when a whole message is returned. As a result, every fragment of one
                            // message carries the same MessageSeq.
                            if (message.MessageSeq != fragmentCount)
                                throw new MailException(ErrorInvalidDatagram, string.Concat("Reordered/Duplicated DTLS handshake message, discard it. Message Sequence: ", message.MessageSeq.ToString(),
                                    ", expected: ",
                                    fragmentCount.ToString()));

                            record.Flags = message.MsgType;

                            // This counter advances for every accepted handshake record, including
                            // each fragment, so later records must have sequence numbers at or
                            // above it.
                            maxRecordSize++;

                            // Fragments must arrive in order. For example, with Length 300,
                            // fragments at offsets 0, 100 and 200, each 100 long, grow
                            // FragmentLength to 100, 200 and then 300. At 300 the joined message
                            // replaces the record's fragment.
                            if (message.Length > message.FragmentLength)
                            {
                                if (message.FragmentOffset != fragmentOffset)
                                    throw new MailException(ErrorInvalidDatagram, string.Concat("Incoming fragmented handshake message with invalid FragmentOffset: ", message.FragmentOffset.ToString(), ", but expected: ", fragmentOffset.ToString()));

                                // A fragment at offset 0 starts a new message. Later fragments
                                // append their body to it; since fragmentOffset begins at 0 on
                                // each call, a non-zero first offset is already rejected above.
                                if (message.FragmentOffset == 0)
                                    reassembledMessage = message;
                                else
                                {
                                    reassembledMessage.FragmentLength += message.FragmentLength;
                                    reassembledMessage.Body = StringUtil._ugJ(reassembledMessage.Body, message.Body);
                                }

                                fragmentOffset = reassembledMessage.FragmentLength;

                                if (reassembledMessage.FragmentLength == reassembledMessage.Length)
                                {
                                    record.Fragment = reassembledMessage.Serialize();
                                    message = reassembledMessage;
                                }
                            }
                            // An unfinished fragmented message reaches break instead. The loop
                            // then reads the next record while keeping reassembledMessage and
                            // fragmentOffset.
                            if (message.FragmentLength == message.Length)
                            {
                                // Messages whose type is 0, 20 or ExtensionHeartbeat are returned
                                // without going through RecordHandshakeMessage.
                                if (record.Flags != 0 && record.Flags != 20 && record.Flags != ExtensionHeartbeat)
                                    RecordHandshakeMessage(record);
                                fragmentCount++;
                                return record;
                            }
                            break;
                        }
                    // A record of content type 20 starts a new epoch. The expected epoch rises by
                    // one and the expected sequence number resets to 0 for the records after it.
                    case 20: // changecipherspec
                        handshakeRetries++;
                        maxRecordSize = 0;
                        return record;
                    case 21: // alert
                        return record;
                    default:
                        return record;
                }

            } catch (MailException e)
            {
                // Only ErrorInvalidDatagram errors are logged via _bxH and skipped; every other
                // MailException stops the read and reaches the caller.
                if (e.GetErrorCode() == ErrorInvalidDatagram)
                {
                    await _bxH(e.GetErrorMessage(), "Info").ConfigureAwait(false);
                }
                else
                    throw;
            }
        }
    }
        /// <summary>
        /// Reads the next accepted record and checks it against the caller's expectations. For
        /// handshake records, Flags holds the message type set by ReadRecordAsync.
        /// </summary>
        async Task<TlsRecord> ReceiveRecordAsync(int expectedContentType, params int[] allowedHandshakeTypes)
    {
        TlsRecord record = await ReadRecordAsync().ConfigureAwait(false);

        if (record.ContentType != expectedContentType)
        {
            // An alert received where another type was expected is decoded by _9id. It is rethrown
            // as ErrorCertificateInvalid, wrapped inside an outer MailException.
            if (record.ContentType == ContentTypeAlert)
            {
                // error
                Alert alert = _9id(record.Fragment);
                throw new MailException(new MailException(ErrorCertificateInvalid, string.Concat("Received alert: ", alert.GetDescriptionName())));
            }
            else
                throw new MailException(ErrorUnexpectedMessage, string.Concat("Invalid record: ", record.ContentType.ToString()));
        }
        // Because the parameter is params, a call that passes no types gets an empty array and
        // every record fails the check below. Only an explicit null skips the message-type check.
        if (allowedHandshakeTypes != null)
        {
            for (int i = 0; i < allowedHandshakeTypes.Length; ++i)
            {
                if (record.Flags == allowedHandshakeTypes[i])
                    return record;
            }
            throw new MailException(ErrorUnexpectedMessage, string.Concat("Invalid Handshake message: ", record.Flags.ToString()));
        }

        else
            return record;
    }
    }
}
