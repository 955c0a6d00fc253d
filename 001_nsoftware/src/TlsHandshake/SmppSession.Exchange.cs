/*
 * Builds, sends and reads protocol frames for a session. SendPendingAsync and ProcessLoopAsync
 * send a request and then read replies, and ProcessLoopAsync keeps reading until a reply matches
 * the request. BuildFrameAsync writes a fixed field sequence into responseTlvs and returns the
 * first string of the reply. SendPartsAsync splits long payloads into numbered parts, marked
 * either by a 6-byte in-part header or by a tag block kept in responseBytes, and joins the decoded
 * part results.
 */
using System;
using System.Threading.Tasks;
using Common;

namespace TlsHandshake {
  #pragma warning disable 1591

  internal partial class SmppSession : ProxyTunnel {

    /// <summary>
    /// Pending responses are read before sending; when GetVerifyPeer is true and the command is 1,
    /// the bytes pass through MaskHeaderBytes first, otherwise they go out unchanged.
    /// </summary>
    internal virtual async Task SendPendingAsync(CimdFrame options) {
      options.Validate();

      byte[] buffer = options.ToBytes();
      await ReadResponsesAsync().ConfigureAwait(false);

      if (GetVerifyPeer() && options.GetCommand() == 1) {
        byte[] masked;
        masked = MaskHeaderBytes(buffer);
        await SendPartAsync(0, masked, masked.Length, options.GetCommand(), options.GetSource(), options.GetDestination(), options.GetPriority()).ConfigureAwait(false);
      }
      else {
        await SendPartAsync(0, buffer, buffer.Length, options.GetCommand(), options.GetSource(), options.GetDestination(), options.GetPriority()).ConfigureAwait(false);
      }

      await ReceiveBufferAsync(buffer, 2).ConfigureAwait(false);
    }

    internal virtual async Task<CimdFrame> ExchangeAsync(int code, bool isRetry) {
      // Each call takes a new reference from NextReference for the frame it validates.
      return await ValidatePartAsync(new CimdFrame(code, NextReference()), isRetry).ConfigureAwait(false);
    }


    internal virtual async Task<CimdFrame> ProcessLoopAsync(CimdFrame request, bool force) {
      CimdFrame result;
      // isDisposed acts as the loop flag here, so it is set before the request is sent; anything
      // that clears it ends the loop after the current read.
      isDisposed = true;
      result = null;

      ResetSession();
      await ProcessResponseAsync(request).ConfigureAwait(false);

      try {
        while (isDisposed) {
          // Null reads are skipped, a matching frame ends the loop, and any other frame goes to
          // CheckDeliveryAsync before reading again.
          result = await ReadStatusReportAsync(force).ConfigureAwait(false);
          if (result == null) {
            continue;
          }

          if (request.Matches(result)) {
            break;
          }

          await CheckDeliveryAsync(result).ConfigureAwait(false);
        }
      } finally {
        // Runs even when a read throws, so the flag is cleared and receiveSignal is reset on every
        // exit.
        isDisposed = false;
        NetworkHelpers.ResetHandle(receiveSignal);
      }

      return result;
    }


    internal virtual async Task<string> BuildFrameAsync(byte[] data) {
      // A body of 65535 bytes is accepted; 65536 throws MailException.
      if (data.Length > 65535) {
        throw new MailException(ErrorBindFailed, "Data body too long: cannot be longer than " + 65535.ToString() + ".");
      }

      // Fields are written in order: service type name, source TON/NPI, server host, destination
      // TON/NPI, first recipient address, type byte, data coding byte, the constant 2, optional
      // schedule time, then the data under tag 1060.
      responseTlvs = new PacketBuffer();
      responseTlvs.WriteString(ServiceTypeNames[serviceType]);
      responseTlvs.WriteInt8(sourceTon);
      responseTlvs.WriteInt8(sourceNpi);
      responseTlvs.WriteString(GetServerHost());
      responseTlvs.WriteInt8(destTon);
      responseTlvs.WriteInt8(destNpi);
      responseTlvs.WriteString(GetRecipient(0).GetAddress());
      responseTlvs.WriteInt8(BuildTypeByte());
      responseTlvs.WriteByte(BuildDataCodingByte());
      responseTlvs.WriteInt8(2);
      // An empty schedule time writes nothing at all, not even a terminator.
      if (scheduleTimeText.Length > 0) {
        responseTlvs.WriteBytes(StringUtil.NullTerminate(StringUtil.Encode(8, scheduleTimeText)));
      }
      responseTlvs.WriteTaggedBytes(1060, data);

      PacketBuffer response = await ReceivePduAsync(259, responseTlvs).ConfigureAwait(false);
      // The reply's first string is kept in sourceAddress as well as returned.
      sourceAddress = response.ReadString();
      return sourceAddress;
    }

    internal virtual async Task<string> ReadTextAsync(byte[] data, bool isEncoded, bool isReply) {
      string result;
      result = await DecodePduAsync(data, isEncoded, isReply, 0).ConfigureAwait(false);

      return result;
    }

    internal virtual async Task<string> ReceiveDataAsync(byte[] data, int count, bool compressed, bool validate) {
      EnsureProtocol(-1);
      // Binds only when not yet connected and isSecure is set, and the finally block closes that
      // binding again even if parsing throws.
      bool isPending = !isConnected;

      try {
        if (isPending && isSecure) {
          await BindAsync(userId, password).ConfigureAwait(false);
        }

        if (Protocol == 0) {
          return await ParsePartAsync(data, count).ConfigureAwait(false);
        }
        else if (Protocol == 1) {
          return await EncodeMessageAsync(data, compressed, validate).ConfigureAwait(false);
        }
      } finally {
        if (isPending && isSecure) {
          await CloseAsync4().ConfigureAwait(false);
        }
      }

      // Reached only for a Protocol other than 0 or 1.
      return "";
    }

    internal virtual async Task<string> SendPartsAsync(byte[] payload, bool isBinary, string text, bool isOptional) {
      byte[] buffer;
      int partSize;

      int partFlags;
      byte sequenceId;
      bool usesHeader;
      int headerSize;
      int partCount;
      ObjectList parts;

      int offset;

      int partIndex;
      string prefix;

      EnsureProtocol(-1);

      // A non-null payload is used as given; otherwise bytes are built from the text.
      buffer = payload == null ? GetPayloadBytes(isBinary, text) : payload;
      string result = "";

      responseBytes = LicenseChecker.Empty;

      int maxLength;
      if (Protocol == 1) {
        if (isBinary) {
          maxLength = MaxPartLengthText / 2;
        }
        else {
          maxLength = MaxPartLengthText;
        }
      }
      else {
        maxLength = MaxPartLengthPdu;
      }
      partSize = maxLength;
      // Splitting happens only when isAsync and isSecure are set and the buffer exceeds one part;
      // otherwise the whole buffer is handled by DecodeMessageAsync.
      if (isAsync && isSecure && buffer.Length > partSize) {
        partFlags = 0;
        if (Protocol == 0 && ConcatMode == 0) {
          partFlags = 1;
        }

        sequenceId = (byte)NextSequenceNumber();

        // With usesHeader, each part carries 6 header bytes; without it, part numbering travels in
        // the responseBytes tag block instead.
        usesHeader = Protocol == 1 || ConcatMode == 0;

        headerSize = usesHeader ? 6 : 0;

        // Ceiling division: with partSize 140 and a 6-byte header, each part holds 134 bytes, so
        // 300 bytes give 300/134 = 2, and since 268 < 300, 3 parts.
        partCount = buffer.Length / (partSize - headerSize);
        if (partCount * (partSize - headerSize) < buffer.Length) {
          partCount++;

        }

        parts = new ObjectList();
        if (UseSegmentedEncoding) {
          AppendConcatenatedParts(text, partSize, sequenceId, usesHeader, UseGsm7Packing, parts);
          // In segmented mode the parts come from the text, so the computed count is replaced by
          // the real one.
          partCount = parts.Count;

        }

        // The count is stored in a single byte, so more than 255 parts cannot be numbered.
        if (partCount > 255) {
          throw new MailException(ErrorBindFailed, "Message part count cannot be longer than 0x0FF.");
        }

        if (!usesHeader) {
          ByteBuffer header;
          header = new ByteBuffer();
          // Three tags follow: 524 holds the 2-byte reference, 526 the 1-byte total and 527 the
          // 1-byte part number, whose final byte is overwritten for each part below.
          header.AppendBytes(StringUtil.ToBigEndian(524, 2));
          header.AppendBytes(StringUtil.ToBigEndian(2, 2));
          header.AppendBytes(StringUtil.ToBigEndian(sequenceId, 2));
          header.AppendBytes(StringUtil.ToBigEndian(526, 2));
          header.AppendBytes(StringUtil.ToBigEndian(1, 2));
          header.AppendBytes(StringUtil.ToBigEndian(partCount, 1));
          header.AppendBytes(StringUtil.ToBigEndian(527, 2));
          header.AppendBytes(StringUtil.ToBigEndian(1, 2));
          header.AppendBytes(StringUtil.ToBigEndian(0, 1));
          responseBytes = header.ToArray();

        }

        offset = 0;
        for (partIndex = 0; partIndex < partCount; partIndex++) {
          byte[] part = null;

          if (UseSegmentedEncoding) {
            part = (byte[])parts[partIndex];

          }
          else {
            int length;
            length = System.Math.Min(buffer.Length - offset, partSize - headerSize);
            part = new byte[length + headerSize];

            if (usesHeader) {
              // Header bytes are 5, 0, 3, the reference, the total and the 1-based part number.
              part[0] = 5;
              part[1] = 0;
              part[2] = 3;
              part[3] = sequenceId;
              part[4] = (byte)partCount;           //Total number of parts
              part[5] = (byte)(partIndex + 1);     //This part
            }
            else {
              responseBytes[responseBytes.Length - 1] = (byte)(partIndex + 1);
            }

            // The source position partIndex * (partSize - headerSize) equals offset, and the final
            // part copies only the remaining length.
            NetworkHelpers.CopyBytes(buffer, partIndex * (partSize - headerSize), part, headerSize, part.Length - headerSize);
            offset = offset + length;
          }

          prefix = result;
          string partText = await DecodePduAsync(part, isBinary, true, partFlags).ConfigureAwait(false);
          result = prefix + partText;

          prefix = null;
          // Part results are joined with one space between them, with none after the last.
          if (partIndex != partCount - 1) {
            result = result + " ";

          }
        }

        sourceAddress = result;
        parts = null;
      }
      else {
        result = await DecodeMessageAsync(buffer, isBinary, isOptional).ConfigureAwait(false);
      }

      return result;
    }

  }

  #pragma warning restore 1591
}
