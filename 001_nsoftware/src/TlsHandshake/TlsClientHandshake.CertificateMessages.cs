/*
 * Builds and parses TLS handshake messages on the client side: RSA server key exchange parameters,
 * HelloRetryRequest, client Certificate, CertificateRequest in both the older and the TLS 1.3
 * layouts, EncryptedExtensions, fragment dispatch and alert records. Messages are assembled in a
 * HandshakeReader obtained from BeginHandshakeMessage and then handed to SendHandshakeMessage.
 * Incoming data is read sequentially from a HandshakeReader, so the order of the Read calls must
 * match the wire layout. Results are stored on the shared Context or on properties such as
 * AlpnProtocols, TransportParameters, HandshakeState and GroupId.
 */
namespace TlsHandshake {
  internal partial class TlsClientHandshake : IAsyncStream {
    private partial struct RsaClientKeyExchangeState : System.Runtime.CompilerServices.IAsyncStateMachine {
      /// <summary>
      /// Runs the RSA server key exchange. State -1 parses the modulus, exponent and signature
      /// hash, then awaits ProcessServerKeyExchange. State 0 resumes after that await. Both paths
      /// end in State -2, with rsaParameters cleared whether the call succeeds or fails.
      /// </summary>
      void System.Runtime.CompilerServices.IAsyncStateMachine.MoveNext()
      {
        int state = State;
        TlsClientHandshake owner = Owner;
        try
        {
          System.Runtime.CompilerServices.TaskAwaiter keyExchangeAwaiter;
          if (state != 0)
          {
            // rsaParameters is a field rather than a local so that it survives a suspension at the
            // await and is still there when SetRsaParameters runs on resume.
            rsaParameters = default(System.Security.Cryptography.RSAParameters);
            // The positions taken before and after the two length-prefixed values bound the exact
            // bytes copied into signedParams, which are passed on for signature checking.
            int paramsStart = Reader.GetPosition();
            rsaParameters.Modulus = Reader.ReadBytes(Reader.ReadUInt16());
            rsaParameters.Exponent = Reader.ReadBytes(Reader.ReadUInt16());
            int paramsEnd = Reader.GetPosition();
            byte[] signedParams = Reader.CopyBytes(paramsStart, paramsEnd - paramsStart);
            bool usePss = false;
            // Default hash when no signature algorithm field is present: MD5SHA1 for RSA
            // signatures, otherwise SHA1.
            string hashAlgorithm = owner.Context.SecurityParameters.PrfParameters.IsRsaSignature() ? "MD5SHA1" : "SHA1";
            if (owner.Context.UsesSignatureAlgorithms())
            {
              // The two-byte signature scheme is read only when signature algorithms are in use,
              // so the reader position stays in step with the message layout.
              int signatureScheme = Reader.ReadUInt16();
              if (owner.Context.SecurityParameters.PrfParameters.IsRsaSignature())
              {
                hashAlgorithm = "SHA256";
                if (owner.Context.PrfHashAlgorithm == 2)
                {
                  hashAlgorithm = "SHA384";
                }
              }
              // A recognised scheme overrides the PRF-based default just chosen. For example, 2052
              // selects SHA256 with PSS, and 1281 selects SHA384 without PSS. An unknown value
              // only logs, and the earlier default stays in effect.
              if (signatureScheme == 513)
              {
                hashAlgorithm = "SHA1";
              }
              else if (signatureScheme == 1025)
              {
                hashAlgorithm = "SHA256";
              }
              else if (signatureScheme == 1281)
              {
                hashAlgorithm = "SHA384";
              }
              else if (signatureScheme == 1537)
              {
                hashAlgorithm = "SHA512";
              }
              else if (signatureScheme == 2052 || signatureScheme == 2057)
              {
                hashAlgorithm = "SHA256";
                usePss = true;
              }
              else if (signatureScheme == 2053 || signatureScheme == 2058)
              {
                hashAlgorithm = "SHA384";
                usePss = true;
              }
              else if (signatureScheme == 2054 || signatureScheme == 2059)
              {
                hashAlgorithm = "SHA512";
                usePss = true;
              }
              else
              {
                owner.Log("onServerRSAKeyExchange: Unknown hash algorithm value 0x" + ByteArrayUtil.ToHex(signatureScheme));
              }
            }
            // ProcessServerKeyExchange also receives the reader, positioned after the scheme
            // field.
            keyExchangeAwaiter = owner.ProcessServerKeyExchange(signedParams, Reader, hashAlgorithm, usePss).GetAwaiter();
            if (!keyExchangeAwaiter.IsCompleted)
            {
              // Suspends: the awaiter is saved in a field and State is set to 0, so the next
              // MoveNext takes the resume branch.
              State = 0;
              awaiter = keyExchangeAwaiter;
              Builder.AwaitUnsafeOnCompleted(ref keyExchangeAwaiter, ref this);
              return;
            }
          }
          else
          {
            keyExchangeAwaiter = awaiter;
            awaiter = default(System.Runtime.CompilerServices.TaskAwaiter);
            State = -1;
          }
          // GetResult rethrows any failure from the key exchange, so the parameters are stored on
          // Context only after it succeeds.
          keyExchangeAwaiter.GetResult();
          owner.Context.SetRsaParameters(rsaParameters);
        }
        catch (System.Exception ex)
        {
          // On failure the parameters are wiped and the exception goes to the returned Task
          // instead of propagating here.
          State = -2;
          rsaParameters = default(System.Security.Cryptography.RSAParameters);
          Builder.SetException(ex);
          return;
        }
        State = -2;
        rsaParameters = default(System.Security.Cryptography.RSAParameters);
        Builder.SetResult();
      }

      void System.Runtime.CompilerServices.IAsyncStateMachine.SetStateMachine(System.Runtime.CompilerServices.IAsyncStateMachine stateMachine)
      {
        Builder.SetStateMachine(stateMachine);
      }
    }

    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
    private partial struct HandshakeMessageState : System.Runtime.CompilerServices.IAsyncStateMachine {
      /// <summary>
      /// State -1 means not started, 0 means suspended at the single await, and -2 means finished.
      /// </summary>
      public int State;
      public System.Runtime.CompilerServices.AsyncTaskMethodBuilder Builder;
      public TlsClientHandshake Owner;
      private System.Runtime.CompilerServices.TaskAwaiter awaiter;
    }

    private async System.Threading.Tasks.Task ProcessHelloRetryRequest(HandshakeReader reader, int length)
    {
      // A second HelloRetryRequest triggers an unexpected-message alert.
      if (Context.HelloRetryRequestReceived)
      {
        await SendAlert(UnexpectedMessageAlert, "HELLO_RETRY_REQUEST can only be sent once.");
      }
      Context.HelloRetryRequestReceived = true;
      // Skips a two-byte field, which is counted in consumed so that the total can be checked
      // against length.
      reader.ReadUInt16();
      int consumed = 2;
      Buffers.ObjectList extensionTypes = new Buffers.ObjectList();
      Buffers.ObjectList extensionValues = new Buffers.ObjectList();
      // The bytes consumed by ReadHelloRetryGroup plus the two skipped bytes must equal the
      // declared message length exactly.
      if (consumed + ReadHelloRetryGroup(reader, 2, 2, 2, extensionTypes, extensionValues) != length)
      {
        await SendAlert(50, "Invalid length of HELLO_RETRY_REQUEST");
      }
      int groupId = 0;
      for (int i = 0; i < extensionTypes.Count; i++)
      {
        // Only the first extension of type 51 is examined. Its first two bytes form a big-endian
        // group id; for example 0x01, 0x02 gives 258. A value shorter than two bytes leaves
        // groupId at 0.
        if ((int)extensionTypes[i] == 51)
        {
          byte[] value = (byte[])extensionValues[i];
          if (value != null && value.Length >= 2)
          {
            groupId = value[0] & 255;
            groupId <<= 8;
            groupId |= value[1] & 255;
          }
          break;
        }
      }
      if (groupId == 0)
      {
        await SendAlert(50, "Cannot find group id in HELLO_RETRY_REQUEST");
      }
      bool found = false;
      // The selected group must be one of the comma-separated names in SupportedGroups, compared
      // through ChainStatusCodes.GetGroupId.
      foreach (string groupName in ByteArrayUtil.Split(SupportedGroups, ",", true, false))
      {
        if (ChainStatusCodes.GetGroupId(groupName) == groupId)
        {
          found = true;
          break;
        }
      }
      if (!found)
      {
        await SendAlert(50, string.Concat("Cannot find a matching group id in HELLO_RETRY_REQUEST, the selected groupid is: ", groupId.ToString()));
      }
      // The accepted group is stored before ClientHello is sent again, so the new hello can use
      // it.
      Context.GroupId = groupId;
      await SendClientHello();
    }

    private async System.Threading.Tasks.Task SendClientCertificate()
    {
      HandshakeReader message = BeginHandshakeMessage(11);
      // With SendCertificateChain set, the message starts with a one-byte request-context length
      // followed by the context bytes, written as length 0 when the context is null.
      if (SendCertificateChain)
      {
        message.WriteByte(Context.CertificateRequestContext == null ? 0 : Context.CertificateRequestContext.Length);
        if (Context.CertificateRequestContext != null)
        {
          message.WriteBytes(Context.CertificateRequestContext);
        }
      }
      if (ClientCertificate == null)
      {
        // Without a client certificate, an empty list with a 24-bit length of zero is still sent.
        message.WriteUInt24(0);
        if (Context.CertificateRequested && Context.CertificateExpected)
        {
          Log("Client certificate is not specified.");
        }
      }
      else
      {
        HandshakeReader certificateList = new HandshakeReader();
        Certificate[] chain = null;
        try
        {
          chain = ClientCertificate.GetChain(ChainOptions);
        }
        catch (HandshakeException)
        {
          LogCertificateError(CertificateChainError, "Could not get certificate chain for our certificate");
          chain = new Certificate[] { ClientCertificate };
        }
        for (int i = 0; chain != null && i < chain.Length; i++)
        {
          // When the chain holds more than one certificate, the last one is left out. For example,
          // a chain of 3 sends entries 0 and 1, while a single certificate is still sent.
          if (i == chain.Length - 1 && i > 0)
          {
            break;
          }
          byte[] encoded = chain[i].GetEncoded();
          // Entries whose encoding is null or empty are skipped entirely, including their length
          // prefix.
          if (encoded != null && encoded.Length != 0)
          {
            certificateList.WriteUInt24(encoded.Length);
            certificateList.WriteBytes(encoded);
            if (SendCertificateChain)
            {
              // In the SendCertificateChain layout, each certificate entry is followed by a
              // two-byte extensions length, written here as zero.
              int extensionsLength = 0;
              certificateList.WriteUInt16(extensionsLength);
            }
          }
        }
        // The list is built in a separate buffer first, because its 24-bit total length must be
        // written ahead of the entries.
        message.WriteUInt24(certificateList.GetLength());
        message.WriteBytes(certificateList.GetBuffer(), 0, certificateList.GetLength());
      }
      await SendHandshakeMessage(message);
      if (ClientCertificate != null)
      {
        Log("Certificate sent to peer");
      }
    }

    private async System.Threading.Tasks.Task SendCertificateRequest()
    {
      HandshakeReader message = BeginHandshakeMessage(13);
      message.WriteByte(2);
      message.WriteByte(1);
      message.WriteByte(2);
      if (Context.UsesSignatureAlgorithms())
      {
        byte[] algorithms = EncodeSignatureAlgorithms("sha256-rsa,sha1-dsa");
        message.WriteUInt16(algorithms.Length);
        message.WriteBytes(algorithms);
      }
      Buffers.ObjectList authorities = new CertificateAuthorities().GetDistinguishedNames();
      // A zero placeholder is written here for the authorities length and patched by WriteUInt16At
      // once the real total is known.
      int lengthOffset = message.GetPosition();
      message.WriteUInt16(0);
      int authoritiesLength = 0;
      for (int i = 0; i < authorities.Count; i++)
      {
        byte[] name = (byte[])authorities[i];
        // The limit is checked against the whole message position, not just the authorities bytes.
        // Names that would cross MaxCertificateAuthoritiesLength, and all names after them, are
        // dropped.
        if (message.GetPosition() + name.Length + 2 > MaxCertificateAuthoritiesLength)
        {
          Log("CA certificates list exceeds 16K. The list will be truncated.");
          break;
        }
        message.WriteUInt16(name.Length);
        message.WriteBytes(name);
        // Each name adds its own length plus a two-byte prefix to the patched total.
        authoritiesLength += name.Length + 2;
      }
      message.WriteUInt16At(lengthOffset, authoritiesLength);
      await SendHandshakeMessage(message);
      // HandshakeState is set to 3 only after the message has been sent.
      HandshakeState = 3;
      Log("CertificateRequest message sent");
    }

    private async System.Threading.Tasks.Task SendTls13CertificateRequest()
    {
      HandshakeReader message = BeginHandshakeMessage(13);
      int contextLength = Context.CertificateRequestContext != null ? Context.CertificateRequestContext.Length : 0;
      message.WriteByte(contextLength);
      if (contextLength > 0)
      {
        message.WriteBytes(Context.CertificateRequestContext);
      }
      HandshakeReader extensions = new HandshakeReader();
      // Writes a single extension of type 13 that carries the signature schemes. With 3 configured
      // algorithms, the extension length is 8 and the inner list length is 6.
      extensions.WriteUInt16(13);
      string[] algorithms = ByteArrayUtil.Split(SignatureAlgorithms, ",", true, false);
      extensions.WriteUInt16(algorithms.Length * 2 + 2);
      extensions.WriteUInt16(algorithms.Length * 2);
      for (int i = 0; i < algorithms.Length; i++)
      {
        extensions.WriteUInt16(ChainStatusCodes.GetSignatureScheme(algorithms[i]));
      }
      // The extensions block is prefixed by its total two-byte length.
      message.WriteUInt16(extensions.GetLength());
      message.WriteBytes(extensions.ToArray());
      await SendHandshakeMessage(message);
      Log("CertificateRequest message sent");
    }

    private async System.Threading.Tasks.Task ProcessFragments(HandshakeReader reader)
    {
      int offset = 0;
      bool more = true;
      while (more)
      {
        // offset advances by each fragment's length, and the loop stops at the first null or empty
        // fragment.
        HandshakeReader fragment = GetNextFragment(reader, offset);
        if (fragment == null || fragment.GetLength() == 0)
        {
          more = false;
        }
        else
        {
          offset += fragment.GetLength();
          await ProcessFragment(fragment);
        }
      }
    }

    private async System.Threading.Tasks.Task SendAlertRecord(int level, int description)
    {
      HandshakeReader payload = new HandshakeReader(2);
      payload.WriteByte(level);
      payload.WriteByte(description);
      // When Context is null, the version comes from PendingContext instead.
      short version = Context != null ? Context.Version : PendingContext.Version;
      await SendAlertMessage(21, version, payload);
    }

    private async System.Threading.Tasks.Task<int> ParseEncryptedExtensions(HandshakeReader reader)
    {
      // totalLength covers only the extension entries. The two bytes of this field are added back
      // in the return value.
      int totalLength = reader.ReadUInt16();
      int consumed = 0;
      while (consumed < totalLength)
      {
        int extensionType = reader.ReadUInt16() & 65535;
        int extensionLength = reader.ReadUInt16();
        // consumed grows by each extension's four-byte header plus its data length before the data
        // is read, so every case must consume exactly extensionLength bytes.
        consumed += 4 + extensionLength;
        switch (extensionType)
        {
          case 0:
            reader.Skip(extensionLength);
            break;
          case 1:
            reader.Skip(extensionLength);
            await SendAlert(47, "Unsupported extension: EXT_MAX_FRAGMENT_LENGTH");
            break;
          case 10:
            Buffers.ObjectList groups = new Buffers.ObjectList();
            if (ReadSupportedGroupsExtension(reader, 2, 2, groups) != extensionLength)
            {
              await SendAlert(50, "Invalid EXT_SUPPORTED_GROUPS size.");
            }
            break;
          case 14:
            reader.Skip(extensionLength);
            await SendAlert(47, "Unsupported extension: EXT_USE_SRTP");
            break;
          case 15:
            reader.Skip(extensionLength);
            await SendAlert(47, "Unsupported extension: EXT_HEARTBEAT");
            break;
          case 16:
            // Skips the two-byte list length, which position counts from the start. Each entry is
            // a one-byte length plus name. For example, the names h2 and http/1.1 give an
            // extension length of 14 and produce "h2,http/1.1".
            reader.ReadUInt16();
            int position = 2;
            AlpnProtocols = "";
            while (position < extensionLength)
            {
              int nameLength = reader.ReadByte() & 255;
              // Zero-length names add neither text nor a comma but still advance position by one.
              if (nameLength > 0 && AlpnProtocols.Length > 0)
              {
                AlpnProtocols = string.Concat(AlpnProtocols, ",");
              }
              if (nameLength > 0)
              {
                AlpnProtocols = string.Concat(AlpnProtocols, ByteArrayUtil.ToAsciiString(reader.ReadBytes(nameLength)));
              }
              position += nameLength + 1;
            }
            break;
          case 19:
            reader.Skip(extensionLength);
            await SendAlert(47, "Unsupported extension: EXT_CLIENT_CERTIFICATE_TYPE");
            break;
          case 42:
            reader.Skip(extensionLength);
            await SendAlert(47, "Unsupported extension: EXT_EARLY_DATA");
            break;
          case 57:
            // The raw extension data is kept unparsed in TransportParameters.
            TransportParameters = reader.ReadBytes(extensionLength);
            break;
          default:
            reader.Skip(extensionLength);
            await SendAlert(47, string.Concat("Unsupported extension: ", extensionType.ToString()));
            break;
        }
      }
      // The state changes once the loop ends, even if alerts were sent for individual extensions
      // along the way.
      HandshakeState = ExtensionsParsedState;
      return consumed + 2;
    }

    [System.Runtime.CompilerServices.AsyncStateMachine(typeof(TlsClientHandshake.RsaClientKeyExchangeState))]
    private System.Threading.Tasks.Task ProcessServerRsaKeyExchange(HandshakeReader reader)
    {
      // Creates the state machine with State -1 so that MoveNext starts with parsing. Start runs
      // it synchronously until the first await that has not completed, and the returned Task
      // finishes when the machine reaches State -2.
      TlsClientHandshake.RsaClientKeyExchangeState stateMachine = new TlsClientHandshake.RsaClientKeyExchangeState();
      stateMachine.Builder = System.Runtime.CompilerServices.AsyncTaskMethodBuilder.Create();
      stateMachine.Owner = this;
      stateMachine.Reader = reader;
      stateMachine.State = -1;
      stateMachine.Builder.Start<TlsClientHandshake.RsaClientKeyExchangeState>(ref stateMachine);
      return stateMachine.Builder.Task;
    }
  }
}
