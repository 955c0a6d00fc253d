/*
 * Parses bytes received on an SMPP session and raises the session's events. ProcessIncomingAsync
 * either splits a delimited byte stream when Protocol is 1, or rebuilds length-prefixed binary
 * PDUs across calls. In the binary case, segmentIndex, registeredDelivery, encryptionKey and
 * messageIdBytes carry partial frames from one call to the next. Each finished frame is logged
 * through SendPartAsync and then answered, stored or reported. The Fire helpers forward to
 * ErrorHandler when one is set.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace TlsHandshake {
  internal partial class SmppSession : ProxyTunnel {

    /// <summary>
    /// Consumes one received chunk and may be called again with the rest of a frame. Attempts is
    /// the read position and Offset is the count of bytes still unread.
    /// </summary>
    private async System.Threading.Tasks.Task ProcessIncomingAsync(byte[] Buffer) {
      int Attempts = 0;
      int Offset = Buffer.Length;
      // Each byte is appended to smppDataRequest. Byte 3 ends a frame, which is parsed, logged and
      // queued in receivedParts unless CheckDeliveryAsync accepts it. Byte 2 triggers
      // ReadResponsesAsync.
      if ((this.Protocol == 1) && (Offset > 0)) {
        Attempts = 0;
        while (Attempts < Offset) {
          smppDataRequest.Append(Buffer[Attempts]);
          if (Buffer[Attempts] == 3) {
            CimdFrame Encryptor = new CimdFrame((smppDataRequest.ToArray()));
            await this.SendPartAsync(1, (smppDataRequest.ToArray()), (smppDataRequest.Size()), (Encryptor.OperationCode()), (Encryptor.OperationName()), (Encryptor.ErrorText()), (Encryptor.PacketNumber())).ConfigureAwait(false);
            // Cleared before CheckDeliveryAsync runs, so the next frame starts from an empty
            // buffer.
            this.smppDataRequest.Clear();
            if (!await this.CheckDeliveryAsync(Encryptor).ConfigureAwait(false)) this.receivedParts.Add((Encryptor));
            Encryptor = null;
          } else if (Buffer[Attempts] == 2) {
            await this.ReadResponsesAsync().ConfigureAwait(false);
          }
          Attempts++;
        }
        return;
      }
      // segmentIndex 0 fills the header array, 1 fills the body and 2 handles the finished PDU.
      // registeredDelivery counts the bytes held for the current PDU, so a PDU split across calls
      // resumes where it stopped.
      while (Offset > 0) {
        int id = 0;
        if (this.segmentIndex == 0) {
          if (Offset > 0) {
            // Copies only what the header still lacks. For example, with 5 bytes missing and 12
            // available, 5 are taken and 7 are left for the body.
            id = Math.Min(this.encryptionKey.Length - this.registeredDelivery, Offset);
            Array.Copy(Buffer, Attempts, this.encryptionKey, this.registeredDelivery, id);
            this.registeredDelivery += id;
            Attempts += id;
            Offset -= id;
            if (this.registeredDelivery == this.encryptionKey.Length) {
              int cl = StringUtil.ReadInt32(this.encryptionKey, 0, 4);
              // A declared length shorter than the header cannot hold it. The partial state is
              // dropped, an error is raised and the rest of the chunk is ignored.
              if (cl < this.encryptionKey.Length) {
                this.registeredDelivery = 0;
                this.OnError(((new MailException(ErrorNoResponse, "SMPP protocol error: invalid command length " + cl + "."))));
                return;
              }
              this.messageIdBytes = new byte[cl];
              // The header goes to the start of the full-size array, so body bytes continue at
              // offset registeredDelivery.
              Array.Copy(this.encryptionKey, 0, this.messageIdBytes, 0, this.registeredDelivery);
              this.segmentIndex = 1;
            }
          }
        }
        if (this.segmentIndex == 1) {
          if (Offset > 0) {
            id = Math.Min(this.messageIdBytes.Length - this.registeredDelivery, Offset);
            Array.Copy(Buffer, Attempts, this.messageIdBytes, this.registeredDelivery, id);
            this.registeredDelivery += id;
            Attempts += id;
            Offset -= id;
          }
        }
        // Also covers a PDU that is only a header, where the body step copies nothing.
        if (this.registeredDelivery == this.messageIdBytes.Length) this.segmentIndex = 2;
        if (this.segmentIndex == 2) {
          // The words at offsets 0, 4, 8 and 12 hold the length, the command id, the status and a
          // fourth value that replies echo back.
          int frameLength = StringUtil.ReadInt32(this.messageIdBytes, 0, 4);
          this.dataCoding = StringUtil.ReadInt32(this.messageIdBytes, 4, 4);
          this.smDefaultMsgId = StringUtil.ReadInt32(this.messageIdBytes, 8, 4);
          int Length = StringUtil.ReadInt32(this.messageIdBytes, 12, 4);
          String commandName = this.GetCommandName(this.dataCoding);
          String statusText = this.GetErrorDescription(this.smDefaultMsgId);
          await this.SendPartAsync(1, (this.messageIdBytes), frameLength, this.dataCoding, (commandName), (statusText), (Length)).ConfigureAwait(false);
          try {
            if (this.smDefaultMsgId != 0) {
              String message = "SMPP protocol error: " + this.GetErrorDescription(this.smDefaultMsgId) + ".";
              this.OnError(((new MailException(ErrorNoResponse, message))));
            } else if (this.isDisposed && this.dataCoding == this.segmentLength && Length == this.ReferenceCounter - 1) {
              this.MaxDataCoding = Length;
              this.messageBytes = (StringUtil.Copy(this.messageIdBytes));
              NetworkHelpers.ResetHandle(this.responseEvent);
            } else if (this.dataCoding == 5) { /* deliver_sm */
              // The value from BuildTypeByte is passed to ParseTypeByte in the finally block, so
              // that call runs even if the reply fails.
              int Index = this.BuildTypeByte();
              try {
                int frameCount = await this.ReadFrameCountAsync(this.messageIdBytes).ConfigureAwait(false);
                this.responseTlvs = new PacketBuffer(  );
                this.responseTlvs.Initialize(0);
                // The reply status is 0 unless timeoutMs or frameCount is nonzero. A nonzero
                // timeoutMs takes priority and is used once, being reset to 0.
                if ((this.timeoutMs == 0) && (frameCount == 0)) {
                  // -2147483643 equals int.MinValue plus 5, which is command id 5 with the top bit
                  // set.
                  await this.WriteHeaderAsync(-2147483643, Length, 0, this.responseTlvs).ConfigureAwait(false);
                } else {
                  int status = this.timeoutMs;
                  this.timeoutMs = 0;
                  if (status == 0) status = frameCount;
                  await this.WriteHeaderAsync(-2147483643, Length, (status), this.responseTlvs).ConfigureAwait(false);
                }
                this.OnError(null);
              }
              finally {
                this.ParseTypeByte(Index);
              }
            } else if (this.dataCoding == 21) { /* enquire_link */
              // -2147483627 is int.MinValue plus 21, so this replies to command 21 with the same
              // fourth word and no body.
              await this.WriteHeaderAsync(-2147483627, Length, 0, null).ConfigureAwait(false);
            } else {
              // Any other PDU becomes the latest stored reply.
              this.MaxDataCoding = Length;
              this.messageBytes = StringUtil.Copy(this.messageIdBytes);
            }
          }
          catch (MailException ex) {
            this.OnError(ex);
          }
          // Resets the state for the next PDU, which the loop reads from any bytes left in the
          // chunk.
          this.segmentIndex = 0;
          this.registeredDelivery = 0;
        }
      }
    }

    private async System.Threading.Tasks.Task FireDisconnectedAsync(int ConnectionId, String Reason) {
      // The session is marked disconnected before the handler runs, so the handler sees the new
      // state.
      this.isConnected = false;
      // The handler is read once into a local, so the null check and the call use the same
      // reference.
      var handler = this.ErrorHandler;
      if (handler != null) await handler.FireDisconnected((ConnectionId), (Reason), this.GetCancellationToken()).ConfigureAwait(false);
    }

    /// <summary>
    /// Unlike the other Fire helpers, this one uses a token supplied by the caller.
    /// </summary>
    private async System.Threading.Tasks.Task FireErrorAsync(int ErrorCode, String ErrorMessage, CancellationToken Token) {
      var handler = this.ErrorHandler;
      if (handler != null) await handler.FireError((ErrorCode), (ErrorMessage), Token).ConfigureAwait(false);
    }

    private async System.Threading.Tasks.Task FireMessageInAsync(String SourceAddress, String DestinationAddress, String ServiceType, String Content, int SourceTon, int SourceNpi, int DataCoding, String Extra, int[] Flags) {
      var handler = this.ErrorHandler;
      if (handler != null) await handler.FireMessageIn((SourceAddress), (DestinationAddress), (ServiceType), (Content), (SourceTon), (SourceNpi), (DataCoding), (Extra), (Flags), this.GetCancellationToken()).ConfigureAwait(false);
    }

    private async System.Threading.Tasks.Task FireMessageStatusAsync(String MessageId, int Status, int ErrorCode, String Detail) {
      var handler = this.ErrorHandler;
      if (handler != null) await handler.FireMessageStatus((MessageId), (Status), (ErrorCode), (Detail), this.GetCancellationToken()).ConfigureAwait(false);
    }

    private async System.Threading.Tasks.Task SendOtherDataAsync() {
      // Moves the bytes before the first byte 2 out of smppDataRequest and logs them as "Other
      // Data". For example, [7, 8, 2, 9] logs two bytes and leaves [2, 9]. With no byte 2, the
      // whole buffer is logged and removed.
      if (this.smppDataRequest.Size() > 1 && this.smppDataRequest.ByteAt(0) != 2) {
        int index = 0;
        while (index < this.smppDataRequest.Size()) {
          if (this.smppDataRequest.ByteAt(index) == 2) break;
          index++;
        }
        await this.SendPartAsync(1, this.smppDataRequest.Slice(0, index), index, -1, "Other Data", "", -1).ConfigureAwait(false);
        this.smppDataRequest.Remove(0, index);
      }
    }

    private async System.Threading.Tasks.Task FirePITrailAsync(byte[] Payload, int TrailId, int Stage, int Step, String Label, String Detail, int Level) {
      var handler = this.ErrorHandler;
      if (handler != null) {
        // A pduFormatValue of 1 logs the payload as hex text and 2 logs it as Base64, while 0
        // passes the raw bytes.
        if (this.pduFormatValue != 0) {
          TextBuffer text = new TextBuffer();
          if (this.pduFormatValue == 1) {
            text.AppendHex(Payload);
          } else if (this.pduFormatValue == 2) {
            text.AppendBase64(Payload);
          }
          Payload = text.ToBytes();
        }
        await handler.FirePITrail((TrailId), (Payload), (Stage), (Step), (Label), (Detail), (Level), this.GetCancellationToken()).ConfigureAwait(false);
      }
    }

    private async System.Threading.Tasks.Task FireReadyToSendAsync() {
      var handler = this.ErrorHandler;
      if (handler != null) await handler.FireReadyToSend(this.GetCancellationToken()).ConfigureAwait(false);
    }

  }
}
