/*
 * Encodes outgoing Kerberos requests and decodes KDC replies and errors as ASN.1 DER, using
 * Asn1Node both as a reader (Parse, GetChild, CloneState) and as a writer (WriteTag/EndTag pairs).
 * Outgoing paths build an authenticator, encrypt it with the session key into an AP-REQ, and may
 * wrap a request body in FAST armor or in a PKINIT signed auth pack. Incoming paths decrypt the
 * encrypted part with a key chosen by reply type and copy tagged fields into result objects.
 * Decoding also updates shared instance state: keyMaterial (the salt), encryptionType via
 * SelectEtype, sessionKey, armorKey and handshakeStage, and it reads replyKey. FAST armor must be
 * built before its checksum and encrypted request, since both use armorKey.
 */
using System;
using System.Collections.Generic;

namespace KerberosClient
{
    internal partial class CredentialCache3 : CredentialCacheBase
    {
        // ====================================================================
        // ====================================================================
        // KRB Message 
        // ====================================================================
        // ====================================================================
        public void HandleFastResponse(byte[] data)
        {
            // Decrypts a reply whose message type is 15 and hands its plaintext to ParseFastReply.
            // Along the way it strips an optional leading wrapper, checks the outer tag, protocol
            // version and message type, and decrypts the encrypted part at child [2] with key
            // usage 12. Any failed check throws MailException 202 before shared state is touched.
            ByteBuffer parameters;
            Asn1Node reply;
            ByteBuffer plain;

            // A first byte of 0x60 marks a wrapper around the reply; its header bytes are sliced
            // off so that data starts at the reply's own tag.
            if (data[0] == 0x60)
            {
                int offset = 0;
                int lengthByte = (int)data[1];
                // When the length byte exceeds AuthDataTypeCode it is read as a long-form length,
                // whose low seven bits count the extra length bytes. Example: 0x82 gives 2 + 2 +
                // 11 + 2 = 17 bytes skipped; otherwise a fixed 15 bytes are skipped.
                if (lengthByte > AuthDataTypeCode)
                {
                    offset = 2 + (lengthByte & 127) + 11 + 2;
                }
                else
                {
                    offset = 0xF; // size
                }

                data = StringHelper.Slice(data, offset, data.Length - offset);
            }

            parameters = new ByteBuffer();

            // Parse builds the child tree that GetChild walks; tag 111 is 0x6F, an
            // application-class constructed tag.
            reply = new Asn1Node(data);
            reply.Parse();
            if (reply.GetTag() != 111)
            {
                throw new MailException(202, "Error response");
            }

            // GetChild(0) is the inner SEQUENCE, the next GetChild(n) is the context field, and
            // that field's GetChild(0) is the value inside it. So this reads field [0] and
            // requires version 5.
            if (reply.GetChild(0).GetChild(0).GetChild(0).GetInteger() != 5)
            {
                throw new MailException(202, "Error response: invalid pvno");
            }

            if (reply.GetChild(0).GetChild(1).GetChild(0).GetInteger() != 15)
            {
                throw new MailException(202, "Error response: invalid msg-type");
            }

            plain = new ByteBuffer();
            // keyMaterial is passed as the salt but is only read when key usage is 3. With usage
            // 12 the session key decrypts and the salt buffer stays unchanged.
            BuildEncryptedPayload(reply.GetChild(0).GetChild(2).GetChild(0), keyMaterial, parameters, 12, plain);

            ParseFastReply(plain);
        }




        // ====================================================================
        // ====================================================================
        // New Crypto Method
        // ====================================================================
        // ====================================================================


        private void BuildEncryptedPayload(Asn1Node element, ByteBuffer salt, ByteBuffer parameters, int keyUsage, ByteBuffer output)
        {
            // Decrypts an encrypted-data element into output. The key starts as the session key,
            // and only key usage 3 replaces it with a long-term key. That key comes from the key
            // store when it holds a principal; otherwise DeriveKey builds it from the client
            // principal, salt and parameters.
            EncryptionKey encrypted = DecodeEncryptedData(element.Encoded);
            ByteBuffer key = new ByteBuffer();

            key.Assign(sessionKey.GetBytes(), sessionKey.GetLength());

            if (keyUsage == 3)
            {
                ByteBuffer clientPrincipal = new ByteBuffer();

                WriteClientName(clientPrincipal);

                if (keyStore.Principal.GetLength() > 0)
                {
                    // Use the base key from the Keytab instead.
                    key.SetString(keyStore.Realm.GetString(), keyStore.Realm.GetLength());
                }
                else
                {
                    // With no salt supplied, realm and then client name are appended as the
                    // default salt, so realm EXAMPLE.COM and name alice give EXAMPLE.COMalice.
                    // This writes into the caller's buffer, so the salt stays there after the
                    // call.
                    if (salt.GetLength() == 0)
                    {
                        salt.Append(realm.GetBytes(), realm.GetLength());
                        salt.Append(clientName.GetBytes(), clientName.GetLength());
                    }

                    DeriveKey(encryptionType, clientPrincipal, salt, parameters, key);
                }

                Log(3, "Kerberos key computed", "Info");
            }

            // The ciphertext hex dump goes to the verbose log before decryption, so it is logged
            // even when Decrypt fails.
            Log(2, "cipher: " + StringHelper.ToHex(encrypted.Data.GetBytes()), "Verbose");
            Decrypt(encryptionType, encrypted.Data, key, keyUsage, output);
        }


        private void ApplyEncryptionType(ByteBuffer data)
        {
            // Takes the inner element of data, decodes it as pre-auth data and adopts the key it
            // carries. Its bytes become the session key and its key type selects the encryption
            // type.
            Asn1Node node = new Asn1Node(data.GetBytes());
            node = node.GetInner();

            KeyHolder holder = DecodePreauthData(node.Encoded);

            sessionKey.SetBytes(holder.Key.Bytes);
            SelectEtype(holder.Key.KeyType);

            Log(2, "Encryption type: " + GetEncryptionTypeName(holder.Key.KeyType).ToUpper(System.Globalization.CultureInfo.InvariantCulture) + " (" + holder.Key.KeyType.ToString() + ")", "Verbose");
        }

        private void ParseFastReply(ByteBuffer data)
        {
            // Unwraps the outer element, parses its content and copies optional fields from the
            // first child. Field [2] (tag 162) supplies the encryption type and bytes stored in
            // apEType and replyBuffer; field [3] (tag 163) supplies replyFlags. An absent field
            // leaves the matching instance field as it was.
            Asn1Node outer = new Asn1Node(data.GetBytes());
            Asn1Node reply = new Asn1Node(outer.GetContent());

            reply.Parse();

            Asn1Node keyPart = reply.GetChild(0).FindChild(162);
            Asn1Node flagsPart = reply.GetChild(0).FindChild(163);

            if (keyPart != null)
            {
                apEType = keyPart.GetChild(0).GetChild(0).GetChild(0).GetInteger();
                replyBuffer.SetBytes(keyPart.GetChild(0).GetChild(1).GetChild(0).GetOctets());
            }

            if (flagsPart != null)
            {
                replyFlags = flagsPart.GetChild(0).GetInteger();
            }
        }

        private void HandleErrorReply(ByteBuffer data)
        {
            // Walks a KRB-ERROR field by field without a parsed tree. The code relies on
            // CloneState(reader) handing back the field at the reader's position and moving reader
            // on, so reader.GetTag() then shows the next field's tag. Optional fields are taken
            // only when that tag matches. Error 25 records pre-auth hints and returns; every other
            // code throws.
            byte tag = 0;
            int skipped = 0;
            int errorCode = 0;

            Asn1Node reader = new Asn1Node(data.GetBytes());

            // APPLICATION tag
            reader = CloneState(reader);

            // SEQUENCE tag
            reader = reader.GetInner();

            // The first three fields are taken unconditionally and passed over without their
            // values being read.
            Asn1Node field = CloneState(reader);

            field = CloneState(reader);

            field = CloneState(reader);

            tag = (byte)reader.GetTag();
            // Fields with tags 162 and 163 are optional, so each is consumed only when present;
            // skipped only counts the absent ones.
            if ((tag & 255) == 162)
            {
                field = CloneState(reader);
                tag = (byte)reader.GetTag();
            }
            else
            {
                skipped++;
            }

            if ((tag & 255) == 163)
            {
                field = CloneState(reader);
                tag = (byte)reader.GetTag();
            }
            else
            {
                skipped++;
            }

            field = CloneState(reader);
            tag = (byte)reader.GetTag();

            field = CloneState(reader);
            tag = (byte)reader.GetTag();

            // The second of the two fields taken just above holds the error code.
            errorCode = field.GetInteger();

            Log(1, "Error: " + GetErrorName(errorCode) + " : " + GetErrorMessage(errorCode), "Info");

            string message;
            // Error code 25 is the one recoverable case. The pre-auth hints in the error data are
            // read and the handshake moves on instead of failing.
            if (errorCode == 25)
            {
                try
                {
                    // Operator precedence makes the compared tag ConstructedTagZero | (6 + index),
                    // so the loop tries the optional fields numbered 6 to 11 in order. It consumes
                    // each one that is present and stops as soon as the next tag is 172, the field
                    // that holds the pre-auth hints.
                    for (int index = 0; index < 6; index++)
                    {
                        if ((tag & 255) == (ConstructedTagZero | 6 + index))
                        {
                            field = CloneState(reader);
                            tag = (byte)reader.GetTag();
                        }
                        else
                        {
                            skipped++;
                        }

                        if ((tag & 255) == 172)
                        {
                            break;
                        }
                    }

                    // When that field is present, its inner sequence is parsed and each entry goes
                    // to ParsePreauthData unwrapped. That call may set keyMaterial, the encryption
                    // type or the challenge buffer.
                    if ((tag & 255) == 172)
                    {
                        ByteBuffer challenge = new ByteBuffer();

                        Asn1Node entries = field.GetInner();
                        entries.ParseAll();

                        for (int entry = 0; entry < entries.ChildCount(); entry++)
                        {
                            ParsePreauthData(entries.GetChild(entry), challenge, false);
                        }
                    }
                }
                catch (Exception ex)
                {
                    throw new MailException(ex);
                }

                // If no hint selected an encryption type, etype 23 is chosen so the next request
                // has one.
                if (encryptionType == -1)
                {
                    SelectEtype(23);
                }

                // Stage 5 records that the error was handled, and the method returns normally so
                // the handshake can continue.
                handshakeStage = 5;
                return;
            }

            // Every code other than 25 ends here with an exception carrying the described error.
            message = DescribeError(errorCode);
            throw new MailException(DefaultErrorCode, message);
        }

        // ====================================================================
        // ====================================================================

        private static byte[] EncodeKdcRequestPayload(ApRequest request)
        {
            // Encodes a KDC request: an application tag formed as 0x60 | Options, then a SEQUENCE
            // holding version 5, message type Options, the optional pre-auth list and the request
            // body. Example: Options 10 yields tag 0x6A and message type 10.
            Asn1Node writer = new Asn1Node();
            writer.WriteTag(96 | request.Options);

            writer.BeginSequence();
            writer.WriteTag(ConstructedTagZero | 1); // 0xA1
            writer.WriteInteger(5);
            writer.EndTag();

            writer.WriteTag(ConstructedTagZero | 2); // 0xA2
            writer.WriteInteger(request.Options);
            writer.EndTag();

            // Pre-auth field [3] is written only when Elements is non-null and non-empty;
            // otherwise it is left out entirely.
            if (request.Elements != null && request.Elements.Count() > 0)
            {
                writer.WriteTag(ConstructedTagZero | 3); // 0xA3
                writer.BeginSequence();

                for (int index = 0; index < request.Elements.Count(); index++)
                {
                    WritePaData(writer, request.Elements.GetAt(index));
                }

                writer.EndSequence();
                writer.EndTag();
            }

            writer.WriteTag(ConstructedTagZero | 4); // 0xA4
            // The body is written by the same routine that EncodeKdcRequestBody uses, so these
            // bytes match the ones a checksum over the standalone body was computed on.
            WriteKdcRequestBody(writer, request.Message);
            writer.EndTag();

            writer.EndSequence();
            writer.EndTag();

            return writer.ToArray();
        }

        private static void WriteKdcRequestBody(Asn1Node writer, TicketMessage message)
        {
            // Writes the request body SEQUENCE into the open writer, with each field inside its
            // own WriteTag/EndTag pair. Fields [4] and [6] are never written.
            writer.BeginSequence();

            writer.WriteTag(ConstructedTagZero);
            // MessageType is turned into flag bytes and written as a BIT STRING (universal tag 3).
            writer.WriteBits(StringHelper.FlagsToBytes(message.MessageType), 3);
            writer.EndTag();

            // Field [1] is optional and left out when Addresses is null; field [3] has no such
            // check.
            if (message.Addresses != null)
            {
                writer.WriteTag(ConstructedTagZero | 1);
                EncodePrincipal(writer, message.Addresses);
                writer.EndTag();
            }

            writer.WriteTag(ConstructedTagZero | 2);
            // ClientRealm is UTF-8 encoded and written under universal tag 27.
            writer.WriteValue(StringHelper.Utf8Bytes(message.ClientRealm), 27);
            writer.EndTag();

            writer.WriteTag(ConstructedTagZero | 3);
            EncodePrincipal(writer, message.ExtraValues);
            writer.EndTag();

            writer.WriteTag(ConstructedTagZero | 5);
            // ServiceRealm is UTF-8 encoded and written under universal tag 24.
            writer.WriteValue(StringHelper.Utf8Bytes(message.ServiceRealm), 24);
            writer.EndTag();

            writer.WriteTag(ConstructedTagZero | 7);
            writer.WriteInteger(message.Version);
            writer.EndTag();

            writer.WriteTag(ConstructedTagZero | 8);

            // Codes must be non-null. Each entry becomes one INTEGER in list order, and an empty
            // list still writes an empty SEQUENCE.
            writer.BeginSequence();
            for (int index = 0; index < message.Codes.Count; index++)
            {
                writer.WriteInteger(message.Codes[index]);
            }
            writer.EndSequence();

            writer.EndTag();

            writer.EndSequence();
        }

        // ====================================================================
        // ====================================================================
        // Crypto KRB
        // ====================================================================
        // ====================================================================


        private static byte[] EncodeKdcRequestBody(TicketMessage message)
        {
            // Produces the request body on its own, for hashing and checksumming. It shares
            // WriteKdcRequestBody with EncodeKdcRequestPayload and EncodeFastEncRequest, so it
            // stays byte-identical to the body they embed.
            Asn1Node writer = new Asn1Node();
            WriteKdcRequestBody(writer, message);
            return writer.ToArray();
        }




        private EncryptionParams CreateApRequest(byte[] data)
        {
            // Builds an AP-REQ over data. A checksum of data under the session key (key usage
            // argument -1) goes into a fresh authenticator for the client principal (name type 1)
            // with a random sequence number, and realmBuffer supplies the ticket bytes.
            ByteBuffer input = new ByteBuffer();
            ByteBuffer checksumOutput = new ByteBuffer();
            input.SetBytes(data);

            CountedBytes checksum = new CountedBytes();
            // ComputeChecksum writes the checksum bytes into checksumOutput and returns the value
            // stored as Count, which WriteChecksum encodes as field [0].
            checksum.Count = ComputeChecksum(encryptionType, -1, sessionKey, input, checksumOutput);
            checksum.Bytes = checksumOutput.GetBytes();

            AuthenticatorInfo authenticator = CreateAuthenticator(CreatePrincipal(clientName.GetString(), 1), realm.GetString(), checksum, null, CryptoEngine.RandomInt(int.MaxValue));

            return CreateApRequestMessage(0, realmBuffer.GetBytes(), authenticator, true);
        }


        private EncryptionParams CreateApRequestMessage(int options, byte[] ticket, AuthenticatorInfo authenticator, bool useTgsUsage)
        {
            // Encrypts the encoded authenticator with the session key and packs the result with
            // the ticket; useTgsUsage picks key usage 7, otherwise 11. EncodeApRequest later
            // writes Type as the options, Iv as the ticket and Key as the encrypted authenticator.
            ByteBuffer encrypted = new ByteBuffer();
            ByteBuffer plain = new ByteBuffer();
            plain.SetBytes(EncodeAuthenticator(authenticator));

            int keyUsage = useTgsUsage ? 7 : 11;

            Encrypt(encryptionType, plain, sessionKey, keyUsage, encrypted);

            return new EncryptionParams
            {
                DefaultWidth = 14,
                Type = options,
                Iv = ticket,
                Key = new EncryptionKey(encryptionType, encrypted.GetBytes())
            };
        }

        private static AuthenticatorInfo CreateAuthenticator(StringArray principal, string clientRealm, CountedBytes checksum, KeyBlock subkey, int sequence)
        {
            // Fills an AuthenticatorInfo whose fields EncodeAuthenticator writes by position. The
            // current time string goes in ServiceName (field [5]) and its microseconds in
            // Timestamp (field [4]). The subkey type and bytes go in Microseconds and CipherText
            // (field [6]), and sequence goes in SubkeyTime (field [7]).
            ByteBuffer time = new ByteBuffer();
            int microseconds = WriteCurrentTime(time);

            return new AuthenticatorInfo
            {
                ClientRealm = clientRealm,
                HostAddresses = principal,
                AuthData = (checksum == null) ? null : EncodeChecksum(checksum),
                Timestamp = microseconds,
                ServiceName = time.GetString(),
                Microseconds = (subkey == null) ? 0 : subkey.KeyType,
                CipherText = (subkey == null) ? null : subkey.Bytes,
                SubkeyTime = sequence,
                Checksum = null
            };
        }

        private static byte[] EncodeApRequest(EncryptionParams request)
        {
            // Writes an AP-REQ under application tag 0x60 | 14 (0x6E), with version 5 and message
            // type 14.
            Asn1Node writer = new Asn1Node();

            writer.WriteTag(0x60 | 14);
            writer.BeginSequence();

            writer.WriteTag(ConstructedTagZero); // 0xA0
            writer.WriteInteger(5);
            writer.EndTag();

            writer.WriteTag(ConstructedTagZero | 1); // 0xA1
            writer.WriteInteger(14);
            writer.EndTag();

            writer.WriteTag(ConstructedTagZero | 2); // 0xA2
            // IntToBytes turns Type into four bytes, which are written as a BIT STRING.
            writer.WriteBits(StringHelper.IntToBytes(request.Type, 4), 3);
            writer.EndTag();

            writer.WriteTag(ConstructedTagZero | 3); // 0xA3
            // Iv already holds encoded ticket bytes, so it is copied in as is rather than encoded
            // again.
            writer.WriteRaw(request.Iv);
            writer.EndTag();

            writer.WriteTag(ConstructedTagZero | 4); // 0xA4
            WriteEncryptedPart(writer, request.Key);
            writer.EndTag();

            writer.EndSequence();
            writer.EndTag();

            return writer.ToArray();
        }

        private static byte[] EncodeAuthenticator(AuthenticatorInfo authenticator)
        {
            // Encodes the authenticator under application tag 98 (0x62). Optional fields [3], [6]
            // and [7] are written only when their values are present or positive, so a sequence
            // number of 0 is omitted.
            Asn1Node writer = new Asn1Node();

            writer.WriteTag(98);
            writer.BeginSequence();

            writer.WriteTag(ConstructedTagZero);
            writer.WriteInteger(5);
            writer.EndTag();

            writer.WriteTag(ConstructedTagZero | 1); // Context 1
            // Unlike the request body, the realm here is ASCII-encoded before being written under
            // tag 27.
            writer.WriteValue(StringHelper.AsciiBytes(authenticator.ClientRealm), 27);
            writer.EndTag();

            writer.WriteTag(ConstructedTagZero | 2); // Context 2
            EncodePrincipal(writer, authenticator.HostAddresses);
            writer.EndTag();

            if (authenticator.AuthData != null && authenticator.AuthData.Length != 0)
            {
                writer.WriteTag(ConstructedTagZero | 3); // Context 3
                // AuthData is already a complete encoded checksum from EncodeChecksum, so it is
                // copied raw.
                writer.WriteRaw(authenticator.AuthData);
                writer.EndTag();
            }

            writer.WriteTag(ConstructedTagZero | 4); // Context 4
            // Timestamp is cast to int before encoding.
            writer.WriteInteger((int)authenticator.Timestamp);
            writer.EndTag();

            writer.WriteTag(ConstructedTagZero | 5);
            writer.WriteValue(StringHelper.Utf8Bytes(authenticator.ServiceName), 24);
            writer.EndTag();

            if (authenticator.Microseconds > 0)
            {
                // Microseconds carries the subkey's key type here, and CipherText carries its key
                // bytes.
                KeyBlock subkey = new KeyBlock(authenticator.Microseconds, authenticator.CipherText);
                writer.WriteTag(ConstructedTagZero | 6); // Context 6
                WriteEncryptedTimestamp(writer, subkey);
                writer.EndTag();
            }

            if (authenticator.SubkeyTime > 0L)
            {
                writer.WriteTag(ConstructedTagZero | 7);
                writer.WriteInteger((int)authenticator.SubkeyTime);
                writer.EndTag();
            }

            writer.EndSequence();
            writer.EndTag();

            return writer.ToArray();
        }

        private static byte[] EncodeChecksum(CountedBytes checksum)
        {
            // Encodes a checksum on its own; CreateAuthenticator stores the result as AuthData.
            Asn1Node writer = new Asn1Node();
            WriteChecksum(writer, checksum);
            return writer.ToArray();
        }

        private static void WriteChecksum(Asn1Node writer, CountedBytes checksum)
        {
            // Writes SEQUENCE { [0] Count as INTEGER, [1] Bytes as OCTET STRING }, the layout
            // DecodeChecksum reads back.
            writer.BeginSequence();

            writer.WriteTag(ConstructedTagZero);
            writer.WriteInteger(checksum.Count);
            writer.EndTag();

            writer.WriteTag(ConstructedTagZero | 1);
            writer.WriteValue(checksum.Bytes, 4); // OCTET STRING
            writer.EndTag();

            writer.EndSequence();
        }

        private static CountedBytes DecodeChecksum(byte[] data)
        {
            // Reverses WriteChecksum. Any element count other than 2 is rejected, and the two
            // fields' tags are not checked.
            Asn1Node reader = new Asn1Node(data);
            reader.Parse();

            if (reader.ChildCount() != 2)
            {
                throw new MailException(202, "Invalid Checksum data");
            }

            return new CountedBytes
            {
                Count = reader.GetChild(0).GetChild(0).GetInteger(),
                Bytes = reader.GetChild(1).GetChild(0).GetOctets()
            };
        }

        private ClientSettings ParseKrbError(byte[] data)
        {
            // Decodes a KRB-ERROR (application tag 126, 0x7E) by looping over the fields of its
            // SEQUENCE and storing each by its context tag, from 160 for [0] up to 172 for [12].
            // Unknown tags are ignored, a repeated tag overwrites the earlier value, and absent
            // fields keep the defaults of ClientSettings.
            ClientSettings error = new ClientSettings();
            Asn1Node reader = new Asn1Node(data);

            reader.Parse();
            if (reader.GetTag() != 126)
            {
                throw new MailException(202, "Invalid KRB-ERROR");
            }

            reader = reader.GetChild(0);

            for (int index = 0; index < reader.ChildCount(); index++)
            {
                int tag = reader.GetChild(index).GetTag();
                Asn1Node value = reader.GetChild(index).GetChild(0);

                if (tag == 160)
                {
                    error.MaxAttempts = value.GetInteger();
                }
                else if (tag == 161)
                {
                    error.TimeoutSeconds = value.GetInteger();
                }
                else if (tag == 162)
                {
                    error.Realm = StringHelper.BytesToString(value.GetOctets());
                }
                else if (tag == 163)
                {
                    error.Mode = value.GetInteger();
                }
                else if (tag == 164)
                {
                    error.Hostname = StringHelper.BytesToString(value.GetOctets());
                }
                else if (tag == 165)
                {
                    error.Timeout = value.GetInteger();
                }
                else if (tag == 166)
                {
                    // The [6] integer is stored in Port, which the check below treats as the error
                    // code.
                    error.Port = value.GetInteger();
                }
                else if (tag == 167)
                {
                    error.ServiceName = StringHelper.BytesToString(value.GetOctets());
                }
                else if (tag == 168)
                {
                    error.Realms = DecodePrincipal(value.Encoded);
                }
                else if (tag == 169)
                {
                    error.UserName = StringHelper.BytesToString(value.GetOctets());
                }
                else if (tag == 170)
                {
                    error.Hosts = DecodePrincipal(value.Encoded);
                }
                else if (tag == 171)
                {
                    error.Password = StringHelper.BytesToString(value.GetOctets());
                }
                else if (tag == 172)
                {
                    // The octets of field [12] are kept raw in Secret and decoded below only for
                    // error 25.
                    error.Secret = value.GetOctets();
                }
            }

            if (error.Port == 25 && error.Secret != null) // 25 = KDC_ERR_PREAUTH_REQUIRED
            {
                // The pre-auth list is parsed from Secret. When the element of type 136 carries a
                // non-empty value, the pre-auth entries of its inner request are appended after
                // the outer ones, so callers see both in one list.
                error.Elements = ParsePaDataList(error.Secret);
                DataElement fastElement = error.Elements.Find(136); // PA_FX_FAST

                if (fastElement != null && fastElement.Value != null && fastElement.Value.Length != 0)
                {
                    ElementList inner = fastElement.Context.Payload.FastRequest.PaData;

                    for (int index = 0; index < inner.Count(); index++)
                    {
                        error.Elements.Add(inner.GetAt(index));
                    }
                }
            }

            return error;
        }
        private ServerSettings ParseKdcReply(byte[] data)
        {
            // Decodes a KDC reply (tags 0x6B or 0x6D) and copies its fields into ServerSettings.
            // It then decrypts and parses the encrypted part and, when the key-exchange element is
            // present, checks the resulting session key. Field [6] must be present, since
            // BuildPkAuthPayload reads reply.Key.
            ServerSettings reply = new ServerSettings();
            Asn1Node reader = new Asn1Node(data);

            reader.Parse();

            int messageTag = reader.GetTag();

            if (messageTag != 0x6B && messageTag != 0x6D) // 107, 109
            {
                throw new MailException(202, "Invalid KDC reponse");
            }

            reader = reader.GetChild(0);

            for (int index = 0; index < reader.ChildCount(); index++)
            {
                int tag = reader.GetChild(index).GetTag();
                Asn1Node value = reader.GetChild(index).GetChild(0);

                if (tag == 0xA0)
                {
                    reply.RetryLimit = value.GetInteger();
                }
                else if (tag == 0xA1)
                {
                    // Field [1] lands in Flags, which BuildPkAuthPayload compares with 11 to
                    // choose the decryption key.
                    reply.Flags = value.GetInteger();
                }
                else if (tag == 0xA2)
                {
                    reply.Elements = ParsePaDataList(value.Encoded);
                }
                else if (tag == 0xA3)
                {
                    reply.Hostname = StringHelper.BytesToString(value.GetOctets());
                }
                else if (tag == 0xA4)
                {
                    reply.Names = DecodePrincipal(value.Encoded);
                }
                else if (tag == 0xA5)
                {
                    // Nonce keeps the full encoding of field [5] rather than a decoded value.
                    reply.Nonce = value.Encoded;
                }
                else if (tag == 0xA6)
                {
                    reply.Key = DecodeEncryptedData(value.Encoded);
                }
            }

            byte[] decrypted = BuildPkAuthPayload(reply);
            reply.Message = ParseEncKdcReplyPart(decrypted);

            // The KDC's contribution key is decrypted with replyKey and combined with replyKey,
            // each side paired with its own fixed string. The result must equal the session key
            // from the decrypted part, and any difference throws.
            if (reply.HasElement(PaPkinitKxType)) // 147 = KRB_PA_PKINIT_KX
            {
                KeyBlock contribution = DecryptPkinitReply(reply.GetElement(PaPkinitKxType).SessionKey);
                LogKey("PKINIT.KDCContributionKey", contribution.Bytes);

                byte[] ticketSessionKey = CombineKeys(contribution.KeyType, contribution.Bytes, StringHelper.Utf8Bytes("PKINIT"), replyKey, StringHelper.Utf8Bytes("KEYEXCHANGE"));
                LogKey("PKINIT.TicketSessionKey", ticketSessionKey);

                if (!StringHelper.BytesEqual(reply.Message.Key.Bytes, ticketSessionKey))
                {
                    throw new MailException(202, "Invalid KRB_PA_PKINIT_KX: key mismatched");
                }
            }

            return reply;
        }


        private KrbMessage ParseEncKdcReplyPart(byte[] data)
        {
            // Decodes the decrypted reply part (tags 0x79 or 0x7A) into KrbMessage, using the same
            // tag-dispatch loop as ParseKrbError. Only field [0], the key, is logged.
            KrbMessage part = new KrbMessage();
            Asn1Node reader = new Asn1Node(data);

            reader.Parse();
            if (reader.GetTag() != 0x79 && reader.GetTag() != 0x7A) // 121, 122
            {
                throw new MailException(202, "Invalid KDC response");
            }

            reader = reader.GetChild(0);

            for (int index = 0; index < reader.ChildCount(); index++)
            {
                int tag = reader.GetChild(index).GetTag();
                Asn1Node value = reader.GetChild(index).GetChild(0);

                if (tag == 160)
                {
                    part.Key = DecodeEncryptionData(value.Encoded);
                    LogKey("EncKDCRepPart.Key", part.Key.Bytes);
                }
                else if (tag == 161)
                {
                    // Fields [1] and [11] keep their raw encoding instead of a decoded value.
                    part.Ticket = value.Encoded;
                }
                else if (tag == 162)
                {
                    part.Length = value.GetInteger();
                }
                else if (tag == 163)
                {
                    part.ClientName = StringHelper.BytesToString(value.GetOctets());
                }
                else if (tag == 164)
                {
                    // Field [4] is read as a BIT STRING.
                    part.Authenticator = value.GetBits();
                }
                else if (tag == 165)
                {
                    part.ServiceName = StringHelper.BytesToString(value.GetOctets());
                }
                else if (tag == 166)
                {
                    part.Realm = StringHelper.BytesToString(value.GetOctets());
                }
                else if (tag == 167)
                {
                    part.Hostname = StringHelper.BytesToString(value.GetOctets());
                }
                else if (tag == 168)
                {
                    part.Domain = StringHelper.BytesToString(value.GetOctets());
                }
                else if (tag == 169)
                {
                    part.Comment = StringHelper.BytesToString(value.GetOctets());
                }
                else if (tag == 170)
                {
                    part.Values = DecodePrincipal(value.Encoded);
                }
                else if (tag == 171)
                {
                    part.Checksum = value.Encoded;
                }
            }

            return part;
        }

        private byte[] BuildPkAuthPayload(ServerSettings reply)
        {
            // Picks the key and key usage for the encrypted part of a KDC reply, then decrypts it.
            // Flags 11 selects key usage 3 with a long-term key: replyKey when set, else the key
            // store's value, else a key derived by DeriveKey. Any other value uses the session key
            // with key usage 8.
            ByteBuffer key = new ByteBuffer();
            ByteBuffer salt = new ByteBuffer();
            ByteBuffer parameters = new ByteBuffer();
            ByteBuffer output = new ByteBuffer();

            int keyUsage = 0;

            // Working on a copy of keyMaterial means the default salt appended below does not
            // change keyMaterial itself, unlike in BuildEncryptedPayload.
            salt.CopyFrom(keyMaterial);

            if (reply.Flags == 11)
            {
                if (replyKey != null && replyKey.Length != 0)
                {
                    key.SetBytes(replyKey);
                }
                else if (keyStore.Credentials.Count > 0)
                {
                    key.SetString(keyStore.Realm.GetString(), keyStore.Realm.GetLength());
                }
                else
                {
                    ByteBuffer clientPrincipal = new ByteBuffer();
                    WriteClientName(clientPrincipal);

                    if (salt.GetLength() == 0)
                    {
                        salt.Append(realm.GetBytes(), realm.GetLength());
                        salt.Append(clientName.GetBytes(), clientName.GetLength());
                    }

                    DeriveKey(encryptionType, clientPrincipal, salt, parameters, key);
                }

                keyUsage = 3;
            }
            else
            {
                key.CopyFrom(sessionKey);
                keyUsage = 8;
            }

            // The reply's own key type, not encryptionType, selects the decryption algorithm here.
            Decrypt(reply.Key.KeyType, reply.Key.Data, key, keyUsage, output);
            return output.GetBytes();
        }

        private AuthenticationData BuildPkinitSignedMessage(TicketMessage request)
        {
            // Wraps the PKINIT auth pack in a CmsSignedData with version 3, empty digest-algorithm
            // and signer-info lists, and the encoded auth pack as the encapsulated content.
            // Certificate identifiers from LoadCertificateEntries are attached as KeySets.
            AuthenticationData content = new AuthenticationData();

            CmsSignedData signedData = new CmsSignedData();
            EncapsulatedAuthData encapsulated = new EncapsulatedAuthData();

            content.KeyInfo.ContentType = "1.2.840.113549.1.7.2";
            content.KeyInfo.Content = signedData;

            signedData.Version = 3;
            signedData.DigestAlgorithms = new List<AlgorithmIdentifier>();
            signedData.EncapContentInfo = encapsulated;
            signedData.SignerInfos = new List<CmsSignerEntry>();

            encapsulated.ContentType = "1.3.6.1.5.2.3.1";
            encapsulated.Content = EncodePkinitRequest(BuildPkinitAuthRequest(request));

            content.KeySets = LoadCertificateEntries();
            return content;
        }

        private PacketPart BuildPkinitAuthRequest(TicketMessage request)
        {
            // Builds the PKINIT auth pack. It holds an authenticator with the current time, a
            // nonce and a SHA-1 hash of the encoded request body, plus a freshly generated
            // DhKeyPair whose public value and domain parameters form the public-key info, plus
            // two algorithm identifiers.
            PacketPart authPack = new PacketPart();
            ChecksumInfo authenticator = new ChecksumInfo();
            SignerInfo publicKeyInfo = new SignerInfo();
            DhDomainParameters domain = new DhDomainParameters();
            List<AlgorithmIdentifier> algorithms = new List<AlgorithmIdentifier>();
            ByteBuffer time = new ByteBuffer();
            int microseconds = WriteCurrentTime(time);

            authenticator.Name = time.GetString();
            authenticator.ChecksumType = microseconds;
            authenticator.Length = CryptoEngine.CreateNonce();
            // The hash is taken over EncodeKdcRequestBody, so any change to WriteKdcRequestBody
            // changes it.
            authenticator.Bytes = CryptoEngine.Hash("SHA1", EncodeKdcRequestBody(request));

            // The new key pair replaces any earlier one in the dhKeyPair field, and a generation
            // failure is rethrown as MailException.
            dhKeyPair = DhKeyPair.Create();

            try
            {
                dhKeyPair.Generate(false, 2048, false);
            }
            catch (Exception ex)
            {
                throw new MailException(ex);
            }

            // The prime is stored without its leading zero byte. The subprime below is a fixed
            // value, not one taken from the key pair.
            domain.Prime = TlsContext.StripLeadingZero(dhKeyPair.GetPrime());
            domain.Generator = dhKeyPair.GetGenerator();
            domain.Subprime = StringHelper.FromHex("7fffffffffffffffe487ed5110b4611a62633145c06e0e68948127044533e63a0105df531d89cd9128a5043cc71a026ef7ca8cd9e69d218d98158536f92f8a1ba7f09ab6b6a8e122f242dabb312f3f637a262174d31bf6b585ffae5b7a035bf6f71c35fdad44cfd2d74f9208be258ff324943328f6722d9ee1003e5c50b1df82cc6d241b0e2ae9cd348b1fd47e9267afc1b2ae91ee51d6cb0e3179ab1042a95dcf6a9483b84b4b36b3861aa7255e4c0278ba3604650c10be19482f23171b671df1cf3b960c074301cd93c1d17603d147dae2aef837a62964ef15e5fb4aac0b8c1ccaa4be754ab5728ae9130c4c7d02880ab9472d455655347fffffffffffffff");
            byte[] publicKey = dhKeyPair.GetPublicKey();

            LogKey("PKINIT.DHLocalPublicKey", publicKey);

            // The raw public value is encoded again as a DER INTEGER before it goes into the
            // public-key info.
            Asn1Node encoder = new Asn1Node();
            encoder.WriteIntegerBytes(publicKey);
            publicKey = encoder.ToArray();

            publicKeyInfo.Algorithm.Oid = "1.2.840.10046.2.1";
            publicKeyInfo.Algorithm.Parameters = domain;
            publicKeyInfo.PublicKey = publicKey;

            // The two identifiers are added in this order, and EncodePkinitRequest encodes them in
            // the same order.
            algorithms.Add(new AlgorithmIdentifier());
            algorithms[0].Oid = "1.2.840.113549.1.1.13";

            algorithms.Add(new AlgorithmIdentifier());
            algorithms[1].Oid = "1.2.840.113549.1.1.11";

            authPack.Checksum = authenticator;
            authPack.Body = publicKeyInfo;
            authPack.Segments = algorithms;
            // A null Header makes EncodePkinitRequest skip its optional trailing field.
            authPack.Header = null;

            return authPack;
        }

        private List<KeySet> LoadCertificateEntries()
        {
            // Describes each certificate in certificateFilePath for the signed message; with no
            // path the list is empty. Each entry holds the subject name, a SEQUENCE of issuer and
            // serial number, and the subject key identifier wrapped under tag 4 when the
            // certificate has one.
            List<KeySet> entries = new List<KeySet>();

            if (StringHelper.IsNullOrEmpty(certificateFilePath))
            {
                return entries;
            }

            // The whole file is read, turned into a string and split into certificates, so one
            // file may hold several.
            List<Certificate> certificates = CertificateHelper.SplitCertificates(StringHelper.BytesToString(CertificateHelper.ReadAllBytesFromFile(certificateFilePath)));

            for (int index = 0; index < certificates.Count; index++)
            {
                KeySet entry = new KeySet();
                CertificateParser parser = new CertificateParser(certificates[index].GetRawCertBytes());

                entry.Key = parser.Tbs.Info.Names.Subject.GetEncoded();

                Asn1Node writer = new Asn1Node();
                writer.BeginSequence();
                writer.WriteRaw(parser.Tbs.Info.Names.Issuer.GetEncoded());
                writer.WriteRaw(parser.Tbs.Info.Names.SerialNumber.GetEncoded());
                writer.EndSequence();

                entry.Iv = writer.ToArray();

                byte[] keyId = certificates[index].GetSubjectKeyId();

                // Without a subject key identifier, Mac stays null and WriteCertificateEntry omits
                // tag 130.
                if (keyId == null || keyId.Length == 0)
                {
                    entry.Mac = null;
                }
                else
                {
                    writer = new Asn1Node();
                    writer.WriteTagged(keyId, 4);
                    entry.Mac = writer.ToArray();
                }

                entries.Add(entry);
            }

            return entries;
        }

        private static byte[] EncodeSignedMessage(AuthenticationData content)
        {
            // Encodes SEQUENCE { content info under tag 128, certificate identifiers under tag 161
            // }.
            Asn1Node writer = new Asn1Node();

            writer.BeginSequence();
            writer.WriteTagged(EncodeContentInfo(content), 128);
            writer.WriteTag(161);

            WriteCertificateList(writer, content.KeySets);

            writer.EndTag();
            writer.EndSequence();

            return writer.ToArray();
        }

        private static byte[] EncodeContentInfo(AuthenticationData content)
        {
            // The content info encodes itself through a ByteWriter rather than through Asn1Node.
            ByteWriter writer = new ByteWriter();
            content.KeyInfo.Encode(writer);
            return writer.ToArray();
        }

        private byte[] EncodePkinitRequest(PacketPart authPack)
        {
            // Encodes the auth pack as SEQUENCE { [0] authenticator, [1] public-key info, [2]
            // algorithm identifiers, optional Header }. Each algorithm identifier is encoded
            // separately and copied in raw.
            Asn1Node writer = new Asn1Node();

            writer.BeginSequence();
            writer.WriteTag(160);
            WritePkAuthenticator(writer, authPack.Checksum);
            writer.EndTag();

            writer.WriteTag(161);
            WriteSignerInfo(writer, authPack.Body);
            writer.EndTag();

            writer.WriteTag(162);
            writer.BeginSequence();

            for (int index = 0; index < authPack.Segments.Count; index++)
            {
                ByteWriter encoder = new ByteWriter();
                authPack.Segments[index].Encode(encoder);
                writer.WriteRaw(encoder.ToArray());
            }

            writer.EndSequence();
            writer.EndTag();

            // Header is written only when non-null and non-empty; BuildPkinitAuthRequest sets it
            // to null.
            if (authPack.Header != null && authPack.Header.Length != 0)
            {
                writer.WriteTag(162);
                writer.WriteValue(authPack.Header, 4);
                writer.EndTag();
            }

            writer.EndSequence();

            return writer.ToArray();
        }

        private void WritePkAuthenticator(Asn1Node writer, ChecksumInfo authenticator)
        {
            // Field order is [0] ChecksumType, [1] Name under universal tag 24, [2] Length as
            // INTEGER and [3] Bytes as OCTET STRING. BuildPkinitAuthRequest fills these with the
            // microseconds, the time string, the nonce and the hash.
            writer.BeginSequence();

            writer.WriteTag(160);
            writer.WriteInteger(authenticator.ChecksumType);
            writer.EndTag();

            writer.WriteTag(161);
            writer.WriteValue(StringHelper.Utf8Bytes(authenticator.Name), 24);
            writer.EndTag();

            writer.WriteTag(162);
            writer.WriteInteger(authenticator.Length);
            writer.EndTag();

            writer.WriteTag(163);
            writer.WriteValue(authenticator.Bytes, 4);
            writer.EndTag();

            writer.EndSequence();
        }

        private void WriteSignerInfo(Asn1Node writer, SignerInfo info)
        {
            // SignerInfo encodes itself through a ByteWriter, and those bytes are spliced in
            // unchanged.
            ByteWriter encoder = new ByteWriter();
            info.Encode(encoder);
            writer.WriteRaw(encoder.ToArray());
        }

        private static void WriteCertificateList(Asn1Node writer, List<KeySet> entries)
        {
            // Writes a SEQUENCE with one entry per KeySet; an empty list gives an empty SEQUENCE.
            writer.BeginSequence();

            for (int index = 0; index < entries.Count; index++)
            {
                KeySet entry = entries[index];
                WriteCertificateEntry(writer, entry);
            }

            writer.EndSequence();
        }

        private static void WriteCertificateEntry(Asn1Node writer, KeySet entry)
        {
            // Tags 128 and 129 carry the subject and the issuer-and-serial SEQUENCE. Tag 130
            // carries the key identifier only when Mac is non-empty.
            writer.BeginSequence();

            writer.WriteTagged(entry.Key, 128);
            writer.WriteTagged(entry.Iv, 129);

            if (entry.Mac != null && entry.Mac.Length != 0)
            {
                writer.WriteTagged(entry.Mac, 130);
            }

            writer.EndSequence();
        }

        private KeyBlock DecryptPkinitReply(EncryptionKey encrypted)
        {
            // Decrypts the KDC contribution with replyKey under key usage 44, then decodes the
            // plaintext as a key block.
            ByteBuffer output = new ByteBuffer();
            ByteBuffer key = new ByteBuffer();

            key.SetBytes(replyKey);
            Decrypt(encrypted.KeyType, encrypted.Data, key, 44, output);

            return DecodeEncryptionData(output.GetBytes());
        }

        private SessionHolder BuildFastRequest(TicketMessage request, ElementList paData)
        {
            // Builds a FAST armored request. C# object initializers run in written order, so
            // CreateArmorRequest sets armorKey before CreateArmorChecksum and EncryptFastRequest
            // read it. Reordering these lines would make them read armorKey before it is set for
            // this request. The nested State initializer assigns into the State object that
            // SessionHolder already holds.
            byte[] body = EncodeKdcRequestBody(request);

            return new SessionHolder
            {
                State =
                {
                    Sequence = CreateArmorRequest(body),
                    Counter = CreateArmorChecksum(body),
                    SessionKey = EncryptFastRequest(request, paData)
                }
            };
        }

        private BufferSequence CreateArmorRequest(byte[] body)
        {
            // A random subkey sized for the current encryption type and a random nonce are stored
            // in armorSubkey and armorNonce for this request.
            armorSubkey.SetBytes(CryptoEngine.RandomBytes(GetKeySize(encryptionType)));
            armorNonce = CryptoEngine.RandomInt(int.MaxValue);

            StringArray principal = CreatePrincipal(clientName.GetString(), 1);
            string clientRealm = realm.GetString();

            // Anonymous mode replaces the client principal with the well-known anonymous name
            // (name type 11) and its realm.
            if (isAnonymous)
            {
                principal = CreatePrincipal("WELLKNOWN/ANONYMOUS", 11);
                clientRealm = "WELLKNOWN:ANONYMOUS";
            }

            AuthenticatorInfo authenticator = CreateAuthenticator(principal, clientRealm, null, new KeyBlock(encryptionType, armorSubkey.GetBytes()), armorNonce);
            Log(3, "[KrbFastArmoredReq.Armor] " + FormatAuthenticator(authenticator, ""), "Info");

            // The armor AP-REQ passes useTgsUsage false, so its authenticator is encrypted under
            // key usage 11, and it carries no checksum.
            EncryptionParams apRequest = CreateApRequestMessage(0, realmBuffer.GetBytes(), authenticator, false);

            BufferSequence armor = new BufferSequence();
            armor.Buffer = EncodeApRequest(apRequest);

            // The armor key combines the random subkey with the session key, each paired with its
            // own fixed string, so a new subkey yields a new armor key.
            armorKey = CombineKeys(encryptionType, armorSubkey.GetBytes(), StringHelper.Utf8Bytes("subkeyarmor"), sessionKey.GetBytes(), StringHelper.Utf8Bytes("ticketarmor"));
            LogKey("ArmorKey", armorKey);

            return armor;
        }

        private CountedBytes CreateArmorChecksum(byte[] body)
        {
            // Computes the request checksum over the encoded body with armorKey under key usage
            // 50.
            CountedBytes checksum = new CountedBytes();

            ByteBuffer input = new ByteBuffer();
            ByteBuffer key = new ByteBuffer();
            ByteBuffer output = new ByteBuffer();

            input.SetBytes(body);

            key.SetBytes(armorKey);

            checksum.Count = ComputeChecksum(encryptionType, 50, key, input, output);
            checksum.Bytes = output.GetBytes();

            return checksum;
        }

        private EncryptionKey EncryptFastRequest(TicketMessage request, ElementList paData)
        {
            // Builds the inner FAST request with zero option flags, the given pre-auth list and
            // the request. It then encodes it and encrypts it with armorKey under key usage 51.
            ClientContext fastRequest = new ClientContext();
            fastRequest.State = 0;
            fastRequest.Elements = paData;
            fastRequest.Message = request;

            Log(3, "[KrbFastArmoredReq.EncFastReq] " + FormatFastReq(fastRequest, ""), "Info");

            ByteBuffer plain = new ByteBuffer();
            ByteBuffer key = new ByteBuffer();
            ByteBuffer encrypted = new ByteBuffer();

            plain.SetBytes(EncodeFastEncRequest(fastRequest));
            key.SetBytes(armorKey);

            Encrypt(encryptionType, plain, key, 51, encrypted);

            return new EncryptionKey(encryptionType, encrypted.GetBytes());
        }

        private static byte[] EncodeFastRequest(SessionHolder holder)
        {
            // Wraps the armored request in a single ConstructedTagZero field.
            Asn1Node writer = new Asn1Node();
            writer.WriteTag(ConstructedTagZero);

            WriteFastRequestBody(writer, holder.State);

            writer.EndTag();
            return writer.ToArray();
        }

        private static void WriteFastRequestBody(Asn1Node writer, SessionState state)
        {
            // Armor field [0] is optional and skipped when Sequence is null. The checksum [1] and
            // encrypted request [2] are always written, so Counter and SessionKey must be set.
            writer.BeginSequence();

            if (state.Sequence != null)
            {
                writer.WriteTag(ConstructedTagZero);
                WriteFastArmor(writer, state.Sequence);
                writer.EndTag();
            }

            writer.WriteTag(161);
            WriteChecksum(writer, state.Counter);
            writer.EndTag();

            writer.WriteTag(162);
            WriteEncryptedPart(writer, state.SessionKey);
            writer.EndTag();

            writer.EndSequence();
        }

        private static void WriteFastArmor(Asn1Node writer, BufferSequence armor)
        {
            writer.BeginSequence();

            writer.WriteTag(ConstructedTagZero);
            // armor.Position is written as field [0], and the AP-REQ bytes follow as an OCTET
            // STRING in field [1].
            writer.WriteInteger(armor.Position);
            writer.EndTag();

            writer.WriteTag(161);
            writer.WriteValue(armor.Buffer, 4);
            writer.EndTag();

            writer.EndSequence();
        }

        private static byte[] EncodeFastEncRequest(ClientContext request)
        {
            // Encodes the inner FAST request as SEQUENCE { [0] option flags as BIT STRING, [1]
            // pre-auth list, [2] request body }.
            Asn1Node writer = new Asn1Node();
            writer.BeginSequence();

            writer.WriteTag(ConstructedTagZero);
            writer.WriteBits(StringHelper.FlagsToBytes(request.State), 3);
            writer.EndTag();

            writer.WriteTag(161);
            WritePaDataList(writer, request.Elements);
            writer.EndTag();

            writer.WriteTag(162);
            WriteKdcRequestBody(writer, request.Message);
            writer.EndTag();

            writer.EndSequence();
            return writer.ToArray();
        }

        private void ReadPreauthChallenge(Asn1Node node, ByteBuffer output)
        {
            // Entry point for a pre-auth element wrapped in one extra layer, which
            // ParsePreauthData strips when wrapped is true.
            ParsePreauthData(node, output, true);
        }

        private void ParsePreauthData(Asn1Node node, ByteBuffer output, bool wrapped)
        {
            // Reads one pre-auth element and updates shared state from it. Type 3 sets keyMaterial
            // from its value, and types 12, 2 and 11 hold an encryption type with an optional salt
            // or challenge. Type 19 holds a list of encryption-type entries from which one is
            // chosen, and other types are ignored.
            Asn1Node field;

            byte tag = 0;
            int paType = 0;
            int etype = 0;

            if (wrapped)
            {
                node = node.GetInner();
            }

            // 30 | SEQUENCE Header
            node = node.GetInner();

            // A0 | padata-type
            field = CloneState(node);
            paType = field.GetInteger();
            field.Reset();

            if (paType == 3)
            {
                field = CloneState(node);
                // Type 3 carries the salt directly, so its raw value replaces keyMaterial and
                // nothing else is read.
                keyMaterial.SetBytes(field.GetOctets());
                return;
            }

            if (paType == 12 || paType == 2 || paType == 11)
            {
                ByteBuffer value = new ByteBuffer();

                // A1 | padata-value
                field = CloneState(node);
                value.SetBytes(field.GetOctets());

                // An empty value leaves all state unchanged.
                if (value.GetLength() == 0)
                {
                    return;
                }

                field = new Asn1Node(value.GetBytes());

                // Two GetInner calls step through the value's outer wrapping to its first field,
                // which is read as the encryption type.
                field = field.GetInner();
                field = field.GetInner();
                node.Reset();

                node = CloneState(field);
                etype = node.GetInteger();

                try
                {
                    node = CloneState(field);

                    // Tag 161 supplies a salt for keyMaterial, and tag 162 a challenge copied into
                    // output. Any failure while reading these optional fields is swallowed, so a
                    // value holding only the encryption type is accepted.
                    tag = (byte)field.GetTag();
                    if ((tag & 255) == 161)
                    {
                        keyMaterial.SetBytes(node.GetOctets());

                        node = CloneState(field);
                        tag = (byte)field.GetTag();
                    }
                    else if ((tag & 255) == 162)
                    {
                        output.SetBytes(node.GetOctets());
                    }
                }
                catch (Exception) { }

                // The encryption type is adopted only when it is non-zero and the key store has a
                // credential for it in this realm.
                if (etype != 0 && keyStore.FindCredential(etype, realm.GetString(), -1))
                {
                    SelectEtype(etype);
                }
            }
            else if (paType == 19)
            {
                AddressSet entries = new AddressSet();
                ByteBuffer value = new ByteBuffer();

                // Each entry of the type-19 list is a SEQUENCE of context fields: [0] type, [1]
                // data and [2] signature. Fields are matched by tag, so their order and absence do
                // not matter.
                field = CloneState(node);
                value.SetBytes(field.GetOctets());

                field = new Asn1Node(value.GetBytes());
                field.Parse();

                for (int entry = 0; entry < field.ChildCount(); entry++)
                {
                    KeyMaterial info = new KeyMaterial();

                    for (int item = 0; item < field.GetChild(entry).ChildCount(); item++)
                    {
                        tag = (byte)field.GetChild(entry).GetChild(item).TagByte;

                        if ((tag & 255) == 160)
                        {
                            info.Type = field.GetChild(entry).GetChild(item).GetChild(0).GetInteger(); // [A0]
                        }
                        else if ((tag & 255) == 161)
                        {
                            info.Data = field.GetChild(entry).GetChild(item).GetChild(0).GetOctets(); // [A1]
                        }
                        else if ((tag & 255) == 162)
                        {
                            info.Signature = field.GetChild(entry).GetChild(item).GetChild(0).GetOctets(); // [A2]
                        }
                    }

                    entries.Addresses.Add(info);
                }

                // With a key-store principal, the first entry whose type has a credential wins,
                // and its data, when non-empty, becomes the salt. Example: entries 18 then 17,
                // with only 17 in the key store, select 17.
                if (keyStore.Principal.GetLength() > 0)
                {
                    for (int index = 0; index < entries.Addresses.Count; index++)
                    {
                        KeyMaterial candidate = (KeyMaterial)entries.Addresses[index];

                        etype = candidate.Type;

                        if (keyStore.FindCredential(etype, realm.GetString(), -1)) // If there's a match
                        {
                            SelectEtype(etype);
                            Log(2, "Encryption type match. Current encryption type is " + GetEncryptionTypeName(etype).ToUpper(System.Globalization.CultureInfo.InvariantCulture) + " (" + etype.ToString() + ").", "Verbose");

                            if (candidate.Data == null || candidate.Data.Length == 0)
                            {
                                break;
                            }

                            keyMaterial.SetBytes(candidate.Data);
                            Log(2, "Current salt is \"" + keyMaterial?.ToString() + "\".", "Verbose");
                            break;
                        }
                    }

                    // The throw fires only when encryptionType is still -1. A type chosen by an
                    // earlier call avoids it even if no entry matched here.
                    if (encryptionType == -1)
                    {
                        Log(1, "Encryption type could not be matched", "Info");
                        throw new MailException(0, "Cannot find encryption type match with server.");
                    }
                }
                else
                {
                    // Without a key-store principal the first entry is taken as is, and an empty
                    // list leaves the encryption type and salt unchanged.
                    if (entries.Addresses.Count > 0)
                    {
                        KeyMaterial first = (KeyMaterial)entries.Addresses[0];
                        SelectEtype(first.Type);

                        Log(2, "Current encryption type is " + GetEncryptionTypeName(first.Type).ToUpper(System.Globalization.CultureInfo.InvariantCulture) + " (" + first.Type.ToString() + ").", "Verbose");

                        if (first.Data != null && first.Data.Length != 0)
                        {
                            keyMaterial.SetBytes(first.Data);
                            Log(2, "Current salt is \"" + keyMaterial?.ToString() + "\".", "Verbose");
                        }
                    }
                }
            }
        }

        private ElementList ParsePaDataList(byte[] data)
        {
            // Decodes each child of the parsed SEQUENCE as one pre-auth element, keeping their
            // order.
            ElementList list = new ElementList();
            Asn1Node reader = new Asn1Node(data);

            reader.Parse();

            for (int index = 0; index < reader.ChildCount(); index++)
            {
                DataElement element = DecodePaData(reader.GetChild(index).Encoded);
                list.Add(element);
            }

            return list;
        }

        private static void WritePaDataList(Asn1Node writer, ElementList list)
        {
            // list must not be null. An empty list writes an empty SEQUENCE, whereas
            // EncodeKdcRequestPayload leaves the field out.
            writer.BeginSequence();

            for (int index = 0; index < list.Count(); index++)
            {
                WritePaData(writer, list.GetAt(index));
            }

            writer.EndSequence();
        }
    }
}
