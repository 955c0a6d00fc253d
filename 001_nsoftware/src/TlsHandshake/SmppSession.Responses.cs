/*
 * Parses incoming message frames and builds outgoing ones for the session, keeping decoded values
 * in instance fields that other members of the class share. HandleDeliverAsync reads a binary PDU
 * field by field. It then decodes the short message text and any trailing tag-length values, and
 * passes the result to SendPduAsync. HandleResponseAsync dispatches a received CimdFrame by
 * command number, answers most commands through ProcessResponseAsync, and leaves unknown commands
 * to its caller by returning false. DequeueResponseAsync waits on the receivedParts queue.
 * SendPacketAsync and DecodeMessageAsync build outgoing frames, and either wait for a reply
 * through ValidatePartAsync or hand the frame on, depending on isAutoReconnect.
 */
using System;
using System.Threading.Tasks;

namespace TlsHandshake {
internal partial class SmppSession : ProxyTunnel {
    /// <summary>
    /// Every Read call advances the same reader, so these fields must be read in exactly this wire
    /// order; the values land in instance fields rather than locals.
    /// </summary>
    private async Task<int> HandleDeliverAsync(byte[] pdu) {
        PacketBuffer reader = new PacketBuffer(pdu);

        serviceTypeValue = reader.ReadCString();
        dataCodingScheme = reader.ReadByte();
        smDefaultMsgIdByte = reader.ReadByte();
        destinationAddress = reader.ReadCString();
        priorityByte = reader.ReadByte();
        replaceByte = reader.ReadByte();
        destinationAddressAlt = reader.ReadCString();
        sourceNpiByte = reader.ReadByte();
        destNpiByte = reader.ReadByte();
        registeredByte = reader.ReadByte();
        messageIdText = reader.ReadCString();
        sourceNameText = reader.ReadCString();
        smeAckByte = reader.ReadByte();
        isCompressed = reader.ReadFlag();
        udhiByte = reader.ReadByte();
        segmentByte = reader.ReadByte();

        // Flags come from udhiByte bits or the lastResponse text; for example udhiByte 36 sets
        // is8Bit (36 & 4 = 4) and isPacked (36 & 32 = 32, high bit clear). When both 8-bit and
        // UCS2 hold, the decode branches below pick 8-bit first.
        Boolean is8Bit = (((udhiByte & 4) == 4) || StringUtil.EqualsIgnoreCase(lastResponse, "8bit"));
		Boolean isUcs2 = (((udhiByte & 8) == 8) || StringUtil.EqualsIgnoreCase(lastResponse, "ucs2"));
		Boolean isPacked = (((udhiByte & 32) == 32) && (udhiByte >> 7) == 0);
		ParseTypeByte(sourceNpiByte);

		int refNumber = 0;
		int partNumber = 0;
		int totalParts = 0;

        byte[] shortMessage = reader.ReadLengthPrefixed();
        // With ReplyPathBits equal to 1 the short message starts with a header whose first byte
        // gives its length.
        if (ReplyPathBits == 1) {
            // A header of exactly length 5, element 0, element length 3 is the only shape from
            // which part information is taken, and text starts at offset 6.
            if (shortMessage != null && shortMessage.Length >= 6 && (shortMessage[0] == 5 && shortMessage[1] == 0 && shortMessage[2] == 3)) {
                totalParts = shortMessage[3]; //total parts
                partNumber = shortMessage[4]; //part no.
                refNumber = shortMessage[5]; //ref no
                if (is8Bit) {
                    destNameText = StringUtil.Decode8Bit(shortMessage, 6, shortMessage.Length - 6);
                }
                else
                if (isUcs2)
			        destNameText = StringUtil.DecodeCharset(shortMessage, 6, shortMessage.Length - 6, "UTF-16BE");
                else
                    destNameText = SmppSession.DecodeGsm7(shortMessage, 6, shortMessage.Length - 6, 0, isPacked);
            }
            else if (shortMessage != null && shortMessage.Length > 0 && shortMessage[0] < shortMessage.Length) {
                // Any other header is skipped whole, for example a first byte of 7 skips 8 bytes;
                // part numbers stay 0 here unless tags below set them. An empty message, or one
                // whose first byte is not below its length, gives empty text.
                int headerLength = shortMessage[0] + 1;
                if (is8Bit)
                    destNameText = StringUtil.Decode8Bit(shortMessage, headerLength, shortMessage.Length - headerLength);
                else if (isUcs2)
                    destNameText = StringUtil.DecodeCharset(shortMessage, headerLength, shortMessage.Length - headerLength, "UTF-16BE");
                else
                    destNameText = SmppSession.DecodeGsm7(shortMessage, headerLength, shortMessage.Length - headerLength, 0, isPacked);
            }
            else
                destNameText = "";
        }
        else {
            // Without a header the whole message is decoded, using the same order of encodings as
            // above.
            if (is8Bit) {
	            destNameText = StringUtil.Decode8Bit(shortMessage, 0, shortMessage.Length);
            }
            else
            if (isUcs2)
				destNameText = StringUtil.DecodeCharset(shortMessage, 0, shortMessage.Length, "UTF-16BE");
            else
                destNameText = SmppSession.DecodeGsm7(shortMessage, 0, shortMessage.Length, 0, isPacked);
        }
		// Cleared so a value from an earlier PDU does not survive when this PDU has no
		// TlvTagThirty tag.
		shortMessageText = "";
        // Each trailing item is a short tag then a short length. A length that reads as negative
        // stops parsing.
        while (reader.HasMoreData()) {
            Int16 tag = reader.ReadShort();
			Int16 length = reader.ReadShort();
			if (length < 0) break;

			// Tag 1060 supplies the text only when the short message produced none.
			if (destNameText.Length == 0 && (tag == 1060)) {
				destNameText = StringUtil.GetString(reader.ReadBytes(length));
            }
            else if (tag == TlvTagThirty) {
                shortMessageText = StringUtil.GetString(reader.ReadBytes(length));
            }
            else if (tag == 524) {
                // Tags 524, 527 and 526 read their value as a short or a single byte instead of
                // using the length.
                totalParts = reader.ReadShort();
            }
            else if (tag == 527) {
                refNumber = reader.ReadByte();
            }
            else if (tag == 526) {
                partNumber = reader.ReadByte();
            }
			else{
                // Unknown tags are skipped by their length so the next tag lines up.
                reader.SkipBytes(length);
			}
        }

        // A one-slot array lets SendPduAsync hand a status back, since an async method cannot take
        // ref or out parameters. The slot starts at 0, or at CommandStatusInvalidVersion when
        // messageInHandler is set. Whatever the slot holds after the call is returned.
        int[] result = new int[1];

        if (this.messageInHandler != null)
            result[0] = CommandStatusInvalidVersion;

        await SendPduAsync(destinationAddress,
                    messageIdText,
                    sourceNameText,
                    destNameText,
                    refNumber,
                    partNumber,
                    totalParts,
                    destinationAddressAlt,
                    result).ConfigureAwait(false);

        return result[0];
    }

    /// <summary>
    /// Returns true when the command was handled here, and false for any other command number.
    /// </summary>
    private async Task<bool> HandleResponseAsync(CimdFrame packet) {
        CimdFrame response = null;
        switch (packet.GetCommand()) {
            // Reset so a frame that lacks parameter TlvTagThirty is not decoded with the previous
            // frame's udhiByte.
            case 20:
            {
                int refNumber = 0;
                int partNumber = 0;
                int totalParts = 0;
                udhiByte = 0;
                byte[] userData = null;
                while (packet.HasMoreParameters()) {
                    int code = packet.ReadParameterCode();
                    if (code == 21)
                        destinationAddressAlt = packet.ReadString();
                    else if (code == 23)
                        destinationAddress = packet.ReadString();
                    else if (code == ResetCommand)
                        userDataText = packet.ReadString();
                    else if (code == 32) {
                        byte[] header = packet.ReadBytes();
                        // The header counts when it is at least 6 bytes and the byte fourth from
                        // the end is 3. The last three bytes then give total, part and reference;
                        // for header {5,0,3,4,2,9}, total is 4, part is 2 and reference is 9.
                        if (header != null && header.Length >= 6 && header[header.Length - 4] == 3) {
                            totalParts = header[header.Length - 3];
                            partNumber = header[header.Length - 2];
                            refNumber = header[header.Length - 1];
                        }
                    }
                    else if (code == 33) {
                        destNameText = packet.ReadString();
                    }
                    else if (code == TlvTagThirtyFour) {
                        userData = packet.ReadBytes();
                    }
                    else if (code == 52) {
                        destNpiByte = (byte)packet.ReadInt();
                    }
                    else if (code == TlvTagThirty) {
                        udhiByte = (byte)packet.ReadInt();
                    }
                    else
                        packet.SkipParameter();
                }
                // Bytes under TlvTagThirtyFour replace any text read from code 33; a udhiByte of
                // exactly 8 selects UTF-16.
                if (userData != null) {
                    if (udhiByte == 8)
                        destNameText = StringUtil.DecodeCharset(userData, "UTF-16");
                    else
                        destNameText = StringUtil.GetString(userData);
                }
                
                int[] errorCodeHolder = new int[1];
                await SendPduAsync(destinationAddress,
                    "",
                    "",
                    destNameText,
                    refNumber,
                    partNumber,
                    totalParts,
                    destinationAddressAlt,
                    errorCodeHolder).ConfigureAwait(false);
                response = packet.CreateResponse();
                // A pending timeoutMs wins over the status from SendPduAsync; for example
                // timeoutMs 0 and a holder of 5 sends 5. timeoutMs is cleared so it is attached to
                // one response only.
                if (timeoutMs != 0 || errorCodeHolder[0] != 0) {
                    int errorCode = timeoutMs;
                    timeoutMs = 0;
                    if (errorCode == 0) errorCode = errorCodeHolder[0];
                    response.AddInt(TlvTagNineHundred, errorCode);
                }
                await ProcessResponseAsync(response).ConfigureAwait(false);
                break;
            }
            case 23:
            {
                string messageId = "";
                int status = 0;
                int errorCode = 0;
                // Code 21 values are joined with a space and ResetCommand values with a colon. For
                // example, 21 "A" then ResetCommand "B" gives " A:B", which is trimmed to "A:B".
                string timestamps = "";
                while (packet.HasMoreParameters()) {
                    int code = packet.ReadParameterCode();
                    if (code == 21)
                        timestamps += " " + packet.ReadString();
                    else if (code == ResetCommand)
                        timestamps += ":" + packet.ReadString();
                    else if (code == TlvTagSixtyOne)
                        status = packet.ReadInt();
                    else if (code == TlvTagSixtyTwo)
                        errorCode = packet.ReadInt();
                    else if (code == TlvTagSixtyThree)
                        messageId = packet.ReadString();
                    else
                        packet.SkipParameter();
                }
                await ReadMessageAsync(timestamps.Trim(), status, errorCode, messageId).ConfigureAwait(false);
                response = packet.CreateResponse();
                if (timeoutMs != 0) {
                    response.AddInt(TlvTagNineHundred, timeoutMs);
                    timeoutMs = 0;
                }
                await ProcessResponseAsync(response).ConfigureAwait(false);
                break;
            }
            // Command 40 is answered with an empty response.
            case 40:
            {
                response = packet.CreateResponse();
                await ProcessResponseAsync(response).ConfigureAwait(false);
                break;
            }
            case 98:
            {
                // Commands 98 and 99 clear isDisposed and report through OnError; no response
                // frame is sent.
                isDisposed = false;
                OnError(new MailException(ErrorNoResponse, packet.GetErrorCode().ToString() + ": " + packet.GetErrorText()));
                break;
            }
            case 99:
            {
                isDisposed = false;
                OnError(new MailException(ErrorNoResponse, "Nack error: " + packet.ReadString()));
                break;
            }
            default:
                return false;
        }
        return true;
    }

    private async Task<CimdFrame> DequeueResponseAsync(bool wasConnected) {
        // After each wait the connection is rechecked. If it has dropped, the method returns null
        // when wasConnected is set and throws otherwise.
        while (receivedParts.Count == 0) {
            await WaitForDataAsync().ConfigureAwait(false);
            if (!IsConnected3()) {
                if (wasConnected) {
                    isDisposed = false;
                    return null;
                }
                else {
                    throw new MailException(ErrorNotConnected, "Server disconnected before responding.");
                }
            }
        }
        try {
            return (CimdFrame)receivedParts[0];
        }
        finally {
            // The finally removes the head even if the cast throws, so the same item is not read
            // again.
            receivedParts.RemoveAt(0);
        }
    }

    private async Task<byte[]> SendPacketAsync(int commandId, byte[] payload) {
        // Command 2 is the only one that passes true to ValidatePartAsync. Without isAutoReconnect
        // no reply is awaited, and LicenseChecker.Empty is returned.
        CimdFrame frame = new CimdFrame(commandId, NextReference());
        if (payload != null) frame.SetPayload(payload);
        if(isAutoReconnect)
        {
            CimdFrame reply = await ValidatePartAsync(frame, commandId == 2).ConfigureAwait(false);
            if (reply == null)
                return LicenseChecker.Empty;
            return reply.ToBytes();
        }
        await ProcessResponseAsync(frame).ConfigureAwait(false);
        return LicenseChecker.Empty;

    }

	/// <summary>
	/// For one call, EncodingCode is set to 245 and isAutoReconnect to true. The finally restores
	/// both shared fields even when the call throws.
	/// </summary>
	public async Task<string> QueryAsync(byte[] data) {
		int savedValue = EncodingCode;
		bool savedFlag = isAutoReconnect;
		try {
			EncodingCode = 245;
			isAutoReconnect = true;
			string result = await DecodeMessageAsync(data, true, true).ConfigureAwait(false);
			return result;
		}
		finally {
			EncodingCode = savedValue;
			isAutoReconnect = savedFlag;
		}
	}

	public async Task<string> DecodeMessageAsync(byte[] userData, Boolean hasUserDataHeader, Boolean usePayloadTag) {
        EnsureProtocol(1);
        CimdFrame frame = new CimdFrame(3, NextReference());
        byte[] body;
        // Builds a command 3 frame: the server host under code 23 when non-empty, and the address
        // of each recipient of kind 0 under code 21.
        if (GetServerHost() != null && GetServerHost().Length > 0) frame.AddString(23, GetServerHost());
        for (int i = 0; i < pendingParts.Count; i++) {
            if (GetRecipient(i).GetKind() == 0) frame.AddString(21, GetRecipient(i).GetAddress());
        }
		frame.AddInt(52, GetProtocolId());
		WriteStatusFlags(frame);
		WriteSenderField(frame);
		WriteSubjectField(frame);

		frame.AddInt(TlvTagFiftySix, windowSize);

        Boolean hasHeader = false;
        
		// The first byte is a header length, and the loop hops element by element, each time
		// skipping an id byte, a length byte and that many bytes. For {5,0,3,a,b,c,...} the
		// position goes 1 to 6 and back to 5, which equals the first byte, so a header is
		// accepted. Elements must end exactly at that length.
		if (hasUserDataHeader && (userData.Length > userData[0]) && (userData[0] > 0)) {
            int position = 1;
            for (; position < userData[0]; position++, position += userData[position] + 1) {
                // Search through lengths to find end of UDH - which might not be the 2nd octet
            }
            position--;
			hasHeader = (position >= 2 && position == userData[0]);
		}
		if (hasHeader &&  (userData.Length > userData[0])) {
			// The header keeps its length octet, and body gets the remaining bytes.
			byte[] header = new byte[userData[0] + 1]; //1 byte for length octet
			NetworkHelpers.CopyBytes(userData, 0, header, 0, header.Length);
			body = new byte[userData.Length - header.Length];
			NetworkHelpers.CopyBytes(userData, header.Length, body, 0, body.Length);
			frame.AddBytes(32, StringUtil.Encode(8, header));

			// The first element with id 0, length at least 3 and enough bytes left sets
			// TlvTagFortyFour to 0 when its bytes at offsets 3 and 4 match, and to 1 otherwise.
			for (int i = 1; i < header.Length; i += (header[i + 1] + 1), i++) {
				if (header[i] == 0 && header[i + 1] >= 3 && i + 4 < header.Length) {
					frame.AddInt(TlvTagFortyFour, ((header[i + 3] == header[i + 4]) ? 0 : 1));
					break;
				}
			}
		}
		else {
			body = userData;
		}

        if (EncodingCode != 0) {
            frame.AddInt(TlvTagThirty, EncodingCode);
            // A non-zero EncodingCode overrides the caller's usePayloadTag with IsReady.
            usePayloadTag = IsReady;
        }

		if (usePayloadTag)
			frame.AddBytes(TlvTagThirtyFour, StringUtil.Encode(8, body));
		else
			frame.AddBytes(33, body);

		if (scheduleTimeText.Length > 0)
			frame.SetScheduleTime(StringUtil.ToText(StringUtil.ToBytes(8, scheduleTimeText)));

		// When isSecure is false, the encoded frame text is returned and the frame is not passed
		// on.
		if (!isSecure) {
			return StringUtil.GetString(StringUtil.Encode(8, frame.ToBytes()));
		}

        if (!isAutoReconnect) {
            // The packet number is read before handing the frame on and is returned as the message
            // id.
            int messageId = frame.GetPacketNumber();
            await ProcessResponseAsync(frame).ConfigureAwait(false);
            return messageId.ToString() ?? "";
        }
        else {
		    CimdFrame response = await ValidatePartAsync(frame, false).ConfigureAwait(false);
            ValidateResponse(response, false);
            sourceAddress = "";

            // Each code 21 address is judged by the parameter after it. TlvTagNineHundred reports
            // a failure through OpenTunnelAsync and the loop goes on, while ResetCommand appends
            // "address:value ". A TlvTagNineHundred not following an address throws.
            while (response.HasMoreParameters()) {
                int code = response.ReadParameterCode();
                if (code == 21) {
                    string address = response.ReadString();

                    code = response.ReadParameterCode();
                    if (code == TlvTagNineHundred) {
                        string message = "Message submission failed for \"" + address + "\": " + CimdFrame.ErrorDescription(response.ReadInt()) + ".";
                        await OpenTunnelAsync(ErrorNoResponse, message, GetCancellationToken()).ConfigureAwait(false);
                    }
                    else if (code == ResetCommand) {
                        sourceAddress = sourceAddress + address + ":" + response.ReadString() + " ";
                    }
                    else
                        response.SkipParameter();
                }
                else if (code == TlvTagNineHundred) {
                    throw new MailException(ErrorNoResponse, response.GetErrorCode().ToString() + ": " + response.GetErrorText());
                }
                else
                    response.SkipParameter();
            }
            // The result is the space-joined list, for example "A:1 B:2", or empty when no address
            // matched.
            if (sourceAddress.Length > 0) sourceAddress = sourceAddress.Trim();
            return sourceAddress;

        }
	}

}
}
