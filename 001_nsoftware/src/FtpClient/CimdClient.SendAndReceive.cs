/*
 * Sends and receives field-coded messages over the session and reacts to messages the server sends
 * on its own. BuildMessageAsync and SendBytesAsync assemble outgoing messages. DispatchAsync
 * checksums, traces and writes every outgoing message. SendAndReceiveAsync sends a request, then
 * drains incomingMessages through WaitForResponseAsync until a reply matches; any other message
 * goes to HandleIncomingAsync, which answers deliveries and status reports and records server
 * errors. The awaitingResponse flag and the pending error are shared between the waiting loop and
 * the handler, and replyErrorCode is consumed by the next answer that uses it.
 */
#nullable disable
#pragma warning disable 1573, 1591
using System;
using System.Threading.Tasks;
#pragma warning disable 1591
namespace FtpClient
{
  internal partial class CimdClient : SessionBase
  {
    /// <summary>
    /// Handles one incoming message by operation code and returns false only for codes it does not
    /// recognise; codes 98 and 99 end the current wait by clearing awaitingResponse and storing an
    /// error instead of replying.
    /// </summary>
    private async Task<bool> HandleIncomingAsync(CimdMessage pdu)
    {
      CimdMessage response = (CimdMessage) null;
      switch (pdu.GetOperationCode())
      {
        // Resets the coding scheme so a value from an earlier message cannot change how this
        // message's binary data is decoded.
        case 20:
          int partNumber = 0;
          int totalParts = 0;
          int reference = 0;
          this.dataCodingScheme = 0;
          byte[] binaryData = (byte[]) null;
          while (pdu.HasMoreFields())
          {
            int fieldCode = pdu.ReadFieldCode();
            if (fieldCode == 21)
              this.destinationAddress = pdu.ReadText();
            else if (fieldCode == 23)
              this.originatingAddress = pdu.ReadText();
            else if (fieldCode == FieldTimestamp)
              this.serviceCenterTimestamp = pdu.ReadText();
            else if (fieldCode == 32)
            {
              byte[] header = pdu.ReadBytesField();
              // The last four header bytes are read as length 3, reference, total, part; for the
              // header 5,0,3,7,2,1 this gives reference 7, total 2, part 1, while a shorter or
              // differently shaped header leaves all three at 0.
              if (header != null && header.Length >= 6 && header[header.Length - 4] == (byte) 3)
              {
                reference = (int) header[header.Length - 3];
                totalParts = (int) header[header.Length - 2];
                partNumber = (int) header[header.Length - 1];
              }
            }
            else if (fieldCode == 33)
              this.messageText = pdu.ReadText();
            else if (fieldCode == FieldBinaryData)
              binaryData = pdu.ReadBytesField();
            else if (fieldCode == 52)
              this.protocolId = (byte) pdu.ReadErrorCode();
            else if (fieldCode == FieldDataCoding)
              this.dataCodingScheme = (byte) pdu.ReadErrorCode();
            else
              pdu.SkipField();
          }
          // Decodes binary data after the field loop, so it replaces any text field no matter
          // which field came first.
          if (binaryData != null)
          {
            if (this.dataCodingScheme == 8)
              this.messageText = StringUtil.DecodeString(binaryData, "UTF-16");
            else
              this.messageText = StringUtil.GetString(binaryData);
          }
          // A one-element array lets the MessageIn handler hand back a code that is sent to the
          // server as the error field of the reply.
          int[] replyCode = new int[1];
          this.FireMessageIn(this.originatingAddress, "", "", this.messageText, partNumber, totalParts, reference, this.destinationAddress, replyCode);
          response = pdu.CreateResponse();
          // A nonzero replyErrorCode takes precedence over the handler's code and is reset so it
          // applies to one reply only.
          if (this.replyErrorCode != 0 || replyCode[0] != 0)
          {
            int errorCode = this.replyErrorCode;
            this.replyErrorCode = 0;
            if (errorCode == 0)
              errorCode = replyCode[0];
            response.WriteNumericField(FieldErrorCode, errorCode);
          }
          await this.DispatchAsync(response);
          return true;
        case 23:
          string dischargeTime = "";
          int statusCode = 0;
          int statusErrorCode = 0;
          string address = "";
          while (pdu.HasMoreFields())
          {
            // Each recipient adds a space and each timestamp adds a colon, so the fields 21 "A",
            // timestamp "T" give " A:T", which is trimmed to "A:T".
            int reportField = pdu.ReadFieldCode();
            if (reportField == 21)
              address = address + " " + pdu.ReadText();
            else if (reportField == FieldTimestamp)
              address = address + ":" + pdu.ReadText();
            else if (reportField == FieldStatusCode)
              statusCode = pdu.ReadErrorCode();
            else if (reportField == FieldStatusErrorCode)
              statusErrorCode = pdu.ReadErrorCode();
            else if (reportField == FieldDischargeTime)
              dischargeTime = pdu.ReadText();
            else
              pdu.SkipField();
          }
          this.FireStatusReport(address.Trim(), statusCode, statusErrorCode, dischargeTime);
          response = pdu.CreateResponse();
          if (this.replyErrorCode != 0)
          {
            response.WriteNumericField(FieldErrorCode, this.replyErrorCode);
            this.replyErrorCode = 0;
          }
          await this.DispatchAsync(response);
          return true;
        // Answered with an empty response and no event.
        case 40:
          response = pdu.CreateResponse();
          await this.DispatchAsync(response);
          return true;
        case 98:
          this.awaitingResponse = false;
          this.SetPendingError(new OAuthException(ErrorProtocol, pdu.GetErrorCode().ToString() + ": " + pdu.GetErrorText()));
          return true;
        case 99:
          this.awaitingResponse = false;
          this.SetPendingError(new OAuthException(ErrorProtocol, "Nack error: " + pdu.ReadText()));
          return true;
        default:
          return false;
      }
    }

    private async Task<CimdMessage> WaitForResponseAsync(bool returnNullOnDisconnect)
    {
      // Keeps reading until at least one message is queued; a disconnect either yields null,
      // ending the caller's wait, or throws.
      while (this.incomingMessages.Count == 0)
      {
        await this.ReadIncomingAsync();
        if (!this.IsConnected())
        {
          if (returnNullOnDisconnect)
          {
            this.awaitingResponse = false;
            return (CimdMessage) null;
          }
          throw new OAuthException(ErrorDisconnected, "Server disconnected before responding.");
        }
      }
      // The finally block removes the queued head only after it has been read as the return value,
      // so each message is returned once.
      try
      {
        return (CimdMessage) this.incomingMessages[0];
      }
      finally
      {
        this.incomingMessages.RemoveAt(0);
      }
    }

    /// <summary>
    /// Wraps a raw payload in a new sequenced message; the reply's bytes come back only when
    /// waitForReply is set, otherwise an empty array. Mode 2 lets a disconnect end the wait with no
    /// reply instead of an exception.
    /// </summary>
    private async Task<byte[]> SendBytesAsync(int mode, byte[] payload)
    {
      CimdMessage message = new CimdMessage(mode, this.NextSequenceNumber());
      if (payload != null)
        message.WriteRaw(payload);
      if (this.waitForReply)
      {
        CimdMessage reply = await this.SendAndReceiveAsync(message, mode == 2);
        if (reply != null)
          return reply.ToBytes();
      }
      else
        await this.DispatchAsync(message);
      return Defaults.EmptyBytes;
    }

    /// <summary>
    /// Forces coding 245 and a waited submission for this call only; the finally block restores
    /// both settings even when sending throws.
    /// </summary>
    private async Task<string> SubmitBinaryAsync(byte[] data)
    {
      int savedCode = this.outgoingDataCoding;
      bool savedPending = this.waitForReply;
      try
      {
        this.outgoingDataCoding = 245;
        this.waitForReply = true;
        return await this.BuildMessageAsync(data, true, true);
      }
      finally
      {
        this.outgoingDataCoding = savedCode;
        this.waitForReply = savedPending;
      }
    }

    /// <summary>
    /// Builds a submit message with operation code 3. Depending on sendEnabled and waitForReply it
    /// returns the encoded message unsent, the sequence number, or the recipient:timestamp pairs
    /// from the reply.
    /// </summary>
    private async Task<string> BuildMessageAsync(byte[] body, bool encrypt, bool useHashedKey)
    {
      this.CheckState(1);
      CimdMessage message = new CimdMessage(3, this.NextSequenceNumber());
      if (this.GetOriginatingAddress() != null && this.GetOriginatingAddress().Length > 0)
        message.WriteTextField(23, this.GetOriginatingAddress());
      // Only recipients whose address type is 0 get an address field.
      for (int index = 0; index < this.recipients.Count; ++index)
      {
        if (this.GetRecipient(index).GetAddressType() == 0)
          message.WriteTextField(21, this.GetRecipient(index).GetAddress());
      }
      message.WriteNumericField(52, this.GetProtocolId());
      this.AddValidityParameters(message);
      this.AddDeliveryParameters(message);
      this.AddOptionalParameters(message);
      message.WriteNumericField(FieldReportRequest, this.statusReportRequest);
      byte[] userData = (byte[]) null;
      bool hasHeader = false;
      // Walks the chain of header elements in the leading bytes: for 5,0,3,r,t,p the loop jumps
      // from 1 to 6, and after the decrement headerEnd is 5, which equals the first byte, so the
      // header is accepted.
      if (encrypt && body.Length > (int) body[0] && body[0] > (byte) 0)
      {
        int headerEnd = 1;
        for (; headerEnd < (int) body[0]; ++headerEnd, headerEnd += (int) body[headerEnd] + 1)
        {
        }
        --headerEnd;
        hasHeader = headerEnd >= 2 && headerEnd == (int) body[0];
      }
      if (hasHeader && body.Length > (int) body[0])
      {
        // The header is the length byte plus that many bytes, and the rest of the body becomes the
        // user data.
        byte[] header = new byte[(int) body[0] + 1];
        ArrayUtil.Copy(body, 0, header, 0, header.Length);
        userData = new byte[body.Length - header.Length];
        ArrayUtil.Copy(body, header.Length, userData, 0, userData.Length);
        message.WriteField(32, StringUtil.Encode(8, header));
        // Each step moves past the identifier byte, the length byte and the element's data to the
        // next element; only the first element with identifier 0 sets the more-messages field.
        for (int offset = 1; offset < header.Length; offset += (int) header[offset + 1] + 1, ++offset)
        {
          if (header[offset] == (byte) 0)
          {
            // Sends 0 when this part number equals the total, 1 otherwise.
            message.WriteNumericField(FieldMoreMessages, (int) header[offset + 3] == (int) header[offset + 4] ? 0 : 1);
            break;
          }
        }
      }
      else
        userData = body;
      // A nonzero coding adds the coding field and lets binaryAsHex alone decide between the
      // binary-data field and the plain text field.
      if (this.outgoingDataCoding != 0)
      {
        message.WriteNumericField(FieldDataCoding, this.outgoingDataCoding);
        useHashedKey = this.binaryAsHex;
      }
      if (useHashedKey)
        message.WriteField(FieldBinaryData, StringUtil.Encode(8, userData));
      else
        message.WriteField(33, userData);
      if (this.otherParameters.Length > 0)
        message.AppendRaw(StringUtil.Escape(StringUtil.GetBytes(8, this.otherParameters)));
      // With sending disabled, the encoded message is returned without a checksum, because only
      // DispatchAsync writes one.
      if (!this.sendEnabled)
        return StringUtil.GetString(StringUtil.Encode(8, message.ToBytes()));
      if (!this.waitForReply)
      {
        int sequenceNumber = message.GetSequenceNumber();
        await this.DispatchAsync(message);
        return sequenceNumber.ToString();
      }
      CimdMessage reply = await this.SendAndReceiveAsync(message, false);
      this.CheckResponse(reply, false);
      this.submitResult = "";
      // A recipient field is read together with the field after it: an error reports that
      // recipient through FireError and the loop goes on, while a timestamp is added to the
      // result.
      while (reply.HasMoreFields())
      {
        int fieldCode = reply.ReadFieldCode();
        if (fieldCode == 21)
        {
          string recipient = reply.ReadText();
          fieldCode = reply.ReadFieldCode();
          if (fieldCode == FieldErrorCode)
          {
            string text = "Message submission failed for \"" + recipient + "\": " + CimdMessage.ErrorDescription(reply.ReadErrorCode()) + ".";
            this.FireError(ErrorProtocol, text);
          }
          else if (fieldCode == FieldTimestamp)
            this.submitResult = this.submitResult + recipient + ":" + reply.ReadText() + " ";
          else
            reply.SkipField();
        }
        else
        {
          // An error field that does not follow a recipient ends the submission with an exception.
          if (fieldCode == FieldErrorCode)
            throw new OAuthException(ErrorProtocol, reply.GetErrorCode().ToString() + ": " + reply.GetErrorText());
          reply.SkipField();
        }
      }
      if (this.submitResult.Length > 0)
        this.submitResult = this.submitResult.Trim();
      return this.submitResult;
    }

    private async Task DispatchAsync(CimdMessage message)
    {
      // The checksum is written before the bytes are taken, so the sent data includes it.
      message.WriteChecksum();
      byte[] data = message.ToBytes();
      this.UpdateLastActivity();
      // Messages with operation code 1 are traced with masked bytes when masking is on, while the
      // unmasked bytes are still written.
      if (this.ShouldMaskPassword() && message.GetOperationCode() == 1)
      {
        byte[] masked = this.MaskPassword(data);
        this.FirePITrail(0, masked, masked.Length, message.GetOperationCode(), message.GetOperationName(), message.GetErrorText(), message.GetSequenceNumber());
      }
      else
        this.FirePITrail(0, data, data.Length, message.GetOperationCode(), message.GetOperationName(), message.GetErrorText(), message.GetSequenceNumber());
      await this.WriteBytesAsync(data, 2);
    }

    private async Task<CimdMessage> SendAndWaitAsync(int mode, bool forceResend)
    {
      return await this.SendAndReceiveAsync(new CimdMessage(mode, this.NextSequenceNumber()), forceResend);
    }

    /// <summary>
    /// Sets awaitingResponse and clears the old error before sending, so a reply or error that
    /// arrives quickly is matched to this request. Messages that do not answer it are handled
    /// inline, and a 98 or 99 message stops the loop.
    /// </summary>
    private async Task<CimdMessage> SendAndReceiveAsync(CimdMessage message, bool forceRetry)
    {
      this.awaitingResponse = true;
      CimdMessage lastMessage = (CimdMessage) null;
      this.ClearPendingError();
      await this.DispatchAsync(message);
      try
      {
        while (this.awaitingResponse)
        {
          lastMessage = await this.WaitForResponseAsync(forceRetry);
          if (lastMessage != null)
          {
            if (message.IsResponseTo(lastMessage))
              break;
            await this.HandleIncomingAsync(lastMessage);
          }
        }
      }
      finally
      {
        // Clears the flag on every exit and passes any error stored during the wait to ThrowIfSet,
        // so a server error recorded by HandleIncomingAsync is raised to the caller.
        this.awaitingResponse = false;
        ArrayUtil.ThrowIfSet(this.pendingError);
      }
      return lastMessage;
    }
  }
}
