/*
 * Signs Authenticode binaries, adds timestamps to existing signatures, or rewrites their unsigned
 * attributes, using TTalveLixManager to open and save the file. Each public operation follows the
 * same path: check the input and output settings, open the input, let the owner cancel through
 * DoStart, change the signatures, then save to the chosen output. Input comes from a file, a
 * caller stream or inputBytes. Output goes to a file, a caller stream or a memory stream whose
 * bytes land in outputBytes. The shared worker holds the TLS and chain settings, and its
 * callbacks, wired in the constructor, reach the owner through eventSink. Timestamps use either a
 * plain HTTP POST or a BZ client, chosen by timestampType.
 */
using sbx220v;

namespace sbx220v {

  using System;
  using System.IO;
  using SBX509;
  using SBAuthenticode;

  /// <summary>
  /// The fields below are filled with defaults by the constructor and changed through the setters
  /// near the end or through the named settings in z.
  /// </summary>
  public class ddJ : dyM {

    protected ddp eventSink;

    protected DateTime signingTime;

    protected string digestAlgorithm;

    protected string inputFile;

    protected Stream inputStream;

    protected string outputFile;

    protected Stream outputStream;

    protected byte[] inputBytes;

    protected byte[] outputBytes;

    protected bool removeExistingSignatures;

    protected dyt signedAttributes;

    protected string comment;

    /// <summary>
    /// A negative value, -1 by default, makes Timestamp and Update act on every signature. A value
    /// of zero or more picks one signature.
    /// </summary>
    protected int signatureIndex;

    protected string programName;

    /// <summary>
    /// Limited to 1 or 2 by mp and passed to AddSignature through dtL.X.
    /// </summary>
    protected int statementType;

    protected string timestampServer;

    /// <summary>
    /// Limited to 1 or 2 by mn. A value of 1 sends the request through RequestLegacyTimestamp, and
    /// any other value sends it through RequestTrustedTimestamp.
    /// </summary>
    protected int timestampType;

    protected dyt unsignedAttributes;

    /// <summary>
    /// Read by ApplyUnsignedAttributes only when it is given a signature index of zero or more, as
    /// Update does.
    /// </summary>
    protected int attributeConflictResolution;

    protected int bufferSize;

    protected string auxiliaryText;

    protected string tempPath;

    /// <summary>
    /// Governs signatures that already carry a timestamp. 1 replaces the timestamp, 2 raises an
    /// error, and anything else leaves it alone.
    /// </summary>
    protected int timestampConflictResolution;

    /// <summary>
    /// Besides the TimestampResponse setting, this is the channel through which
    /// HandleTimestampNeeded receives a response from the owner's event handlers.
    /// </summary>
    protected string timestampResponse;

    protected string tspHashAlgorithm;

    protected string tspReqPolicy;

    protected int tspAttemptCount;

    protected dVu certificateInfo;

    protected dVk signingCertificate;

    protected dVF extraCertificates;

    /// <summary>
    /// Holds the list that mO last took in, or null after mO(null), so that mO can tell a repeated
    /// assignment from a new one. It starts out as the extraCertificates object itself.
    /// </summary>
    protected dVF assignedExtraCertificates;

    protected Bd worker;

    /// <summary>
    /// Non-null only while TimestampSignature is talking to an https server; set by
    /// SetupTlsValidator and cleared by ReleaseTlsValidator.
    /// </summary>
    protected SBCertValidator.TElX509CertificateValidator tlsValidator;

    /// <summary>
    /// The BZ client raises this to get a timestamp reply from the application instead of the
    /// network. The request is read whole into a buffer and turned into text. The owner then gets
    /// two chances to supply a response: first a TimestampRequest notification, whose handler may
    /// store a reply through the TimestampResponse setting, then FireTimestampRequest with holder
    /// arrays. An empty response, or a conversion that throws, leaves success false.
    /// </summary>
    protected void HandleTimestampNeeded(object sender, Stream request, Stream reply, ref bool success) {
      byte[] buffer = null;
      success = false;
      // The buffer is sized from request.Length cast to int, and the stream is rewound so that the
      // whole request is read from its start.
      SBUtils.__Global.SetLength(ref buffer, (int)request.Length);
      request.Position = 0L;
      request.Read(buffer, 0, (buffer == null) ? 0 : (buffer).Length);
      string requestText = ZS.c(buffer, 0, (buffer == null) ? 0 : (buffer).Length);
      // Clearing the field first keeps a reply left over from an earlier request from being sent
      // back for this one.
      timestampResponse = "";
      if (this.eventSink != null) {
        this.eventSink.FireNotification("TimestampRequest", requestText);
        // FireTimestampRequest runs only when the notification handler left the response empty.
        if (((timestampResponse == null) ? 0 : timestampResponse.Length) == 0) {
          string[] responseHolder = ZS.rs("");
          bool[] flagHolder = ZS.rq(true);
          this.eventSink.FireTimestampRequest(timestampServer, requestText, responseHolder, flagHolder);
          timestampResponse = ZS.rr(responseHolder);
        }
      }

      // An exception while converting or writing the reply is caught, so success stays false and
      // nothing is rethrown.
      if (((timestampResponse == null) ? 0 : timestampResponse.Length) > 0) {
        try {
          byte[] responseBytes = ZS.rM(timestampResponse);
          reply.Write(responseBytes, 0, (responseBytes == null) ? 0 : (responseBytes).Length);
          success = true;
        } catch (Exception) {
        }
      }
    }

    /// <summary>
    /// Reports the failure as a TimestampError notification, then passes tspAttemptCount to the
    /// client's L, as HandleBeforeTimestamp does before each request.
    /// </summary>
    protected void HandleTspError(object sender, int code, int status, int failureInfo, string message) {
      if (this.eventSink != null) this.eventSink.FireNotification("TimestampError", BZ.m(code, status, failureInfo, message));
      if (sender is BZ) (sender as BZ).L(tspAttemptCount);
    }

    /// <summary>
    /// Prepares the BZ client before it sends a request. When the client's rb holds, its HTTPS
    /// client from ra goes through worker.g, worker.I and sC, the same calls RequestLegacyTimestamp
    /// makes on its own client, with a hook named in W after each stage.
    /// </summary>
    protected void HandleBeforeTimestamp(object sender) {
      if (!(sender is BZ)) return;
      BZ client = sender as BZ;
      if (this.eventSink != null) this.eventSink.FireNotification("BeforeTimestamp", "");
      client.L(tspAttemptCount);
      if (!ZS.sf(timestampServer)) client.e(timestampServer);
      // A dotted policy text becomes DER OID bytes. With no policy, an empty array is set.
      if (!ZS.sf(tspReqPolicy)) {
        client.ReqPolicy = SBStrUtils.__Global.StrToOID(tspReqPolicy);
      } else {
        client.ReqPolicy = SBUtils.__Global.EmptyArray();
      }

      client.RequestFormat = 1;
      W(0, "AuthenticodeSigner.BeforeTrustedTimestamp.TspClient", (object)client);
      if (client.rb()) {
        this.worker.m().Wy();
        SBHTTPSClient.TElHTTPSClient httpClient = client.ra();
        this.worker.g(httpClient);
        this.worker.I(httpClient);
        sC(httpClient);
        W(0, "AuthenticodeSigner.BeforeTrustedTimestamp.HttpClient", (object)httpClient);
      }
    }

    /// <summary>
    /// This method and the other Do* methods below are the callbacks the constructor attaches to
    /// the worker and to worker.Q(). Each forwards to eventSink and does nothing when the owner was
    /// not a ddp.
    /// </summary>
    protected void DoTlsCertValidate(string serverHost, string serverIp, bool[] accept) {
      if (this.eventSink != null) this.eventSink.FireTLSCertValidate(serverHost, serverIp, accept);
    }

    protected void DoChainElementNeeded(int kind, string certRdn, string caCertRdn) {
      if (this.eventSink != null) this.eventSink.FireChainElementNeeded(kind, certRdn, caCertRdn);
    }

    protected void DoChainElementDownload(int kind, string certRdn, string caCertRdn, string location, int[] action) {
      if (this.eventSink != null) this.eventSink.FireChainElementDownload(kind, certRdn, caCertRdn, location, action);
    }

    protected void DoChainValidationProgress(string eventKind, string certRdn, string caCertRdn, int[] action) {
      if (this.eventSink != null) this.eventSink.FireChainValidationProgress(eventKind, certRdn, caCertRdn, action);
    }

    protected void DoError(int errorCode, string description) {
      if (this.eventSink != null) this.eventSink.FireError(errorCode, description);
    }

    protected void DoTlsHandshake(string serverHost, bool[] abort) {
      if (this.eventSink != null) this.eventSink.FireTLSHandshake(serverHost, abort);
    }

    protected void DoTlsEstablished(string host, string version, string ciphersuite, byte[] connectionId, bool[] abort) {
      if (this.eventSink != null) this.eventSink.FireTLSEstablished(host, version, ciphersuite, connectionId, abort);
    }

    protected void DoTlsShutdown(string host) {
      if (this.eventSink != null) this.eventSink.FireTLSShutdown(host);
    }

    /// <summary>
    /// After the owner has been told, each certificate in worker.H() is added to worker.Q().Jo().
    /// </summary>
    protected void DoTlsCertNeeded(string host, string caNames) {
      if (this.eventSink != null) this.eventSink.FireTLSCertNeeded(host, caNames);
      // The loops in this class bump last to the count so that the do-while runs i from 0 to
      // count-1, and the if skips the loop when the count is zero. For example, a count of 3 gives
      // last 2, then 3, and passes 0, 1 and 2.
      int last = this.worker.H().get_Count() - 1;
      int i = 0;
      if (i <= last) {
        last++;
        do {
          this.worker.Q().Jo().Add((TElX509Certificate)this.worker.H().m(i).J, true);
          i++;
        } while(i != last);
      }

    }

    /// <summary>
    /// Merges every configured signed attribute into the new signature. Entries that share an OID
    /// end up as one attribute with several values: two entries for one OID give one attribute
    /// holding both values, in configuration order.
    /// </summary>
    protected void ApplySignedAttributes(SBPKCS7Utils.TElPKCS7Attributes attributes) {
      if (signedAttributes.get_Count() == 0) return;
      int last = signedAttributes.get_Count() - 1;
      int i = 0;
      if (i <= last) {
        last++;
        do {
          byte[] oid = dtL.d(signedAttributes.V(i).F());
          byte[] value = dtL.e(signedAttributes.V(i).H());
          // A missing OID is appended by growing Count by one and writing the OID into the new
          // last slot. Its value list then receives the value.
          int attrIndex = attributes.FindAttribute(oid);
          if (attrIndex < 0) {
            attrIndex = attributes.Count;
            attributes.Count = attrIndex + 1;
            attributes[attrIndex] = oid;
          }

          attributes.get_Values(attrIndex).Add(value);
          i++;
        } while(i != last);
      }

    }

    /// <summary>
    /// Copies the configured unsigned attributes into one signature. A negative index, as used by
    /// Sign, always merges. A signature index of zero or more, as used by Update, follows
    /// attributeConflictResolution, and a value outside 0 to 3 changes nothing.
    /// </summary>
    protected void ApplyUnsignedAttributes(int index, SBPKCS7Utils.TElPKCS7Attributes attributes) {
      byte[] oid = null;
      byte[] value = null;
      int last;
      int i;
      int attrIndex;
      int listIndex;
      SBLists.TElByteArrayList added;
      object obj;
      // With no configured unsigned attributes, the signature's unsigned attributes are cleared,
      // so Update with an empty list removes them from each targeted signature.
      if (unsignedAttributes.get_Count() == 0) {
        attributes.Clear();
        return;
      }

      if (index < 0) {
        last = unsignedAttributes.get_Count() - 1;
        i = 0;
        if (i <= last) {
          last++;
          do {
            oid = dtL.d(unsignedAttributes.V(i).F());
            value = dtL.e(unsignedAttributes.V(i).H());
            attrIndex = attributes.FindAttribute(oid);
            if (attrIndex < 0) {
              attrIndex = attributes.Count;
              attributes.Count = attrIndex + 1;
              attributes[attrIndex] = oid;
            }

            attributes.get_Values(attrIndex).Add(value);
            i++;
          } while(i != last);
        }

        return;
      }

      // Case 0 merges values into existing attributes, exactly like the negative-index path.
      switch (attributeConflictResolution) {
        case 0:
          last = unsignedAttributes.get_Count() - 1;
          i = 0;
          if (i <= last) {
            last++;
            do {
              oid = dtL.d(unsignedAttributes.V(i).F());
              value = dtL.e(unsignedAttributes.V(i).H());
              attrIndex = attributes.FindAttribute(oid);
              if (attrIndex < 0) {
                attrIndex = attributes.Count;
                attributes.Count = attrIndex + 1;
                attributes[attrIndex] = oid;
              }

              attributes.get_Values(attrIndex).Add(value);
              i++;
            } while(i != last);
          }

          break;
        // Case 1 adds only OIDs the signature lacked. The added list remembers those OIDs so that
        // later entries with the same OID append to the new attribute, while entries for OIDs
        // already present before this call are skipped.
        case 1:
          added = new SBLists.TElByteArrayList();
          try {
            last = unsignedAttributes.get_Count() - 1;
            i = 0;
            if (i <= last) {
              last++;
              do {
                oid = dtL.d(unsignedAttributes.V(i).F());
                attrIndex = attributes.FindAttribute(oid);
                listIndex = added.IndexOf(oid);
                if (attrIndex < 0) {
                  value = dtL.e(unsignedAttributes.V(i).H());
                  attrIndex = attributes.Count;
                  attributes.Count = attrIndex + 1;
                  attributes[attrIndex] = oid;
                  attributes.get_Values(attrIndex).Add(value);
                  added.Add(oid);
                } else {
                  if (listIndex >= 0) {
                    value = dtL.e(unsignedAttributes.V(i).H());
                    attributes.get_Values(attrIndex).Add(value);
                  }
                }

                i++;
              } while(i != last);
            }
          }

          finally {
            obj = added;
            ZS.sh(ref obj);
            added = (SBLists.TElByteArrayList)obj;
          }

          break;
        // Case 2 replaces. The first entry for an existing OID clears its old values and stores
        // the new one, and later entries for that OID append. For example, an existing attribute
        // with [a] and entries b and c end as [b, c].
        case 2:
          added = new SBLists.TElByteArrayList();
          try {
            last = unsignedAttributes.get_Count() - 1;
            i = 0;
            if (i <= last) {
              last++;
              do {
                oid = dtL.d(unsignedAttributes.V(i).F());
                value = dtL.e(unsignedAttributes.V(i).H());
                attrIndex = attributes.FindAttribute(oid);
                listIndex = added.IndexOf(oid);
                if (attrIndex < 0) {
                  attrIndex = attributes.Count;
                  attributes.Count = attrIndex + 1;
                  attributes[attrIndex] = oid;
                  attributes.get_Values(attrIndex).Add(value);
                  added.Add(oid);
                } else {
                  // An empty value removes the whole attribute and forgets it in added, so a later
                  // entry for that OID is appended again as a new attribute.
                  if (((value == null) ? 0 : (value).Length) == 0) {
                    attributes.Remove(attrIndex);
                    if (listIndex >= 0) added.Delete(listIndex);
                  } else if (listIndex < 0) {
                    attributes.get_Values(attrIndex).Clear();
                    attributes.get_Values(attrIndex).Add(value);
                    added.Add(oid);
                  } else {
                    attributes.get_Values(attrIndex).Add(value);
                  }
                }

                i++;
              } while(i != last);
            }
          }

          finally {
            obj = added;
            ZS.sh(ref obj);
            added = (SBLists.TElByteArrayList)obj;
          }

          break;
        // Mode 3 adds each configured value as a separate attribute entry, even when its OID is
        // already present.
        case 3:
          last = unsignedAttributes.get_Count() - 1;
          i = 0;
          if (i <= last) {
            last++;
            do {
              oid = dtL.d(unsignedAttributes.V(i).F());
              value = dtL.e(unsignedAttributes.V(i).H());
              attrIndex = attributes.Count;
              attributes.Count = attrIndex + 1;
              attributes[attrIndex] = oid;
              attributes.get_Values(attrIndex).Add(value);
              i++;
            } while(i != last);
          }

          break;
      }
    }

    /// <summary>
    /// Asks the owner whether to go on. The cancel holder from ZS.rq(false) is passed to FireStart
    /// and read back through ZS.rC. A false result makes the callers return before any output is
    /// opened, while their finally blocks still release the manager and the input.
    /// </summary>
    protected bool DoStart(int specifiedChecksum, int actualChecksum, bool signed) {
      if (this.eventSink == null) return true;
      bool[] cancel = ZS.rq(false);
      this.eventSink.FireStart(specifiedChecksum, actualChecksum, signed, cancel);
      return !ZS.rC(cancel);
    }

    /// <summary>
    /// Input must come from exactly one of a file name and a stream. inputBytes is used only when
    /// both are unset, and then counts as missing if it is null or has zero length.
    /// </summary>
    protected void CheckInput() {
      bool missing;
      if ((ZS.sf(inputFile)) && (inputStream == null)) {
        byte[] bytes = inputBytes;
        int length;
        if (bytes != null) {
          length = (bytes).Length;
        } else {
          length = 0;
        }

        missing = length == 0;
      } else {
        missing = false;
      }

      if (missing) ZS.j(1048578, "Neither input filename nor an input stream have been provided");
      if ((!ZS.sf(inputFile)) && (!(inputStream == null))) ZS.j(1048578, "Either input filename or input stream should be specified, but not both");
      // Only a file path is checked for existence, and it raises its own error code.
      if ((!ZS.sf(inputFile)) && (!System.IO.File.Exists(inputFile))) ZS.j(28311553, "The input file does not exist");
    }

    /// <summary>
    /// Leaving both output targets unset is allowed. The result is then written to memory and
    /// copied into outputBytes.
    /// </summary>
    protected void CheckOutput() {
      if ((!ZS.sf(outputFile)) && (!(outputStream == null))) ZS.j(1048578, "Either output filename or output stream should be specified, but not both");
    }

    /// <summary>
    /// Tries to parse each configured unsigned attribute before any file is opened, so that a bad
    /// entry fails early with its index in the message. The parsed bytes are discarded.
    /// </summary>
    protected void ValidateUnsignedAttributes() {
      if (unsignedAttributes.get_Count() == 0) return;
      int last = unsignedAttributes.get_Count() - 1;
      int i = 0;
      if (i <= last) {
        last++;
        do {
          string text = unsignedAttributes.V(i).F();
          byte[] parsed;

          try {
            // OID text without a dot goes through ZS.rM, and dotted text through StrToOID.
            if (ZS.e(text, ".") < 0) {
              parsed = ZS.rM(text);
            } else {
              parsed = SBStrUtils.__Global.StrToOID(text);
            }
          } catch (Exception) {
            ZS.l(1048580, "Invalid OID ({0}) specified in the unsigned attributes ({1})", new object[]{text, (object)i});
          }

          text = unsignedAttributes.V(i).H();
          try {
            // The base64: prefix is matched case-insensitively, and only the text after it is
            // decoded. Any other value goes through ZS.rM.
            if (!SBStrUtils.__Global.StringStartsWith(text, "base64:", true)) {
              parsed = ZS.rM(text);
            } else {
              // 7 is the length of the "base64:" prefix.
              text = ZS.g(text, 7 + ZS.m());
              parsed = SBEncoding.__Global.Base64DecodeArray(text);
            }
          } catch (Exception) {
            ZS.l(1048580, "Invalid value specified in the unsigned attribute ({0})", new object[]{(object)i});
          }

          i++;
        } while(i != last);
      }

    }

    /// <summary>
    /// Runs one timestamp round trip for a signature: StartTimestamp builds the request, one of the
    /// two Request* methods gets the reply, and CompleteTimestamp stores it. Any exception cancels
    /// the pending timestamp on the signature and is rethrown.
    /// </summary>
    protected void TimestampSignature(TTalveLixSignature signature) {
      byte[] request = signature.StartTimestamp(dtL.U(timestampType));
      try {
        // The TLS validator is set up only for https servers (prefix matched case-insensitively),
        // so tlsValidator stays null for other schemes.
        if (SBStrUtils.__Global.StringStartsWith(timestampServer, "https://", true)) SetupTlsValidator();
        byte[] reply;
        try {
          this.worker.y();
          this.worker.m().Wy();
          if (timestampType == 1) {
            reply = RequestLegacyTimestamp(request);
          } else {
            reply = RequestTrustedTimestamp(request);
          }
        }

        finally {
          // Runs even when the request fails. The validator's log text is handed to worker.eQ
          // before the validator is released, because it cannot be read after release.
          if (tlsValidator != null) this.worker.eQ(tlsValidator.InternalLogger.Log.Text);
          ReleaseTlsValidator();
        }

        signature.CompleteTimestamp(reply);
      } catch (Exception) {
        signature.CancelTimestamp();
        throw;
      }

    }

    /// <summary>
    /// A signature without a timestamp is always timestamped. One that has a timestamp is handled
    /// by timestampConflictResolution: with the default 0 it is left unchanged and no error is
    /// raised.
    /// </summary>
    protected void TimestampSignatureAt(TTalveLixManager manager, int index) {
      TTalveLixSignature signature = manager[index];
      if (signature.Timestamp == null) {
        TimestampSignature(signature);
      } else {
        switch (timestampConflictResolution) {
          case 1:
            signature.RemoveTimestamp();
            TimestampSignature(signature);
            break;
          case 2:
            ZS.l(28311587, "Signature {0} already timestamped", new object[]{(object)index});
            break;
        }
      }

    }

    /// <summary>
    /// Sends the request bytes as an application/octet-stream POST to timestampServer and returns
    /// the response body. Any status other than 200 raises an error carrying the server's status
    /// code and reason phrase.
    /// </summary>
    protected byte[] RequestLegacyTimestamp(byte[] request) {
      SBHTTPSClient.TElHTTPSClient client = new SBHTTPSClient.TElHTTPSClient();
      try {
        sC(client);
        this.worker.I(client);
        this.worker.g(client);
        client.RequestParameters.ContentType = "application/octet-stream";
        W(0, "AuthenticodeSigner.BeforeLegacyTimestamp.HttpClient", (object)client);
        if (tlsValidator != null) W(0, "AuthenticodeSigner.BeforeLegacyTimestamp.Validator", (object)tlsValidator);
        MemoryStream reply = new MemoryStream();
        try {
          // The response body is collected in this memory stream. The return value is read from it
          // before the finally blocks detach it from the client and release it.
          client.OutputStream = reply;
          if (client.Post(timestampServer, request) != 200) ZS.l(28311555, "Timestamping failed. Status: {0}. Reason: {1}", new object[]{client.ServerStatusCode, client.ServerReasonPhrase});
          return SBStreams.__Global.StreamReadAll(reply);
        }

        finally {
          client.OutputStream = null;
          object obj = reply;
          ZS.sh(ref obj);
          reply = (MemoryStream)obj;
        }
      }

      finally {
        object obj = client;
        ZS.sh(ref obj);
        client = (SBHTTPSClient.TElHTTPSClient)obj;
      }

    }

    /// <summary>
    /// Used for timestamp type 2. The BZ client is configured with the server, the TSP hash
    /// algorithm and the signing digest algorithm, and the handlers above are attached. A non-zero
    /// result from Timestamp raises an error that contains the code.
    /// </summary>
    protected byte[] RequestTrustedTimestamp(byte[] request) {
      BZ client = null;
      int failureInfo = 0;
      int status = 0;
      if (SBStrUtils.__Global.StringStartsWith(timestampServer, "http://", true) || SBStrUtils.__Global.StringStartsWith(timestampServer, "https://", true) || SBStrUtils.__Global.StringStartsWith(timestampServer, "virtual://", true)) {
        client = new BZ();
      } else {
        ZS.j(1048584, "Unsupported timestamp type");
      }

      byte[] reply = default(byte[]);
      try {
        client.j(timestampServer, this.tspHashAlgorithm, this.digestAlgorithm, 0);
        client.Q(new BR(HandleBeforeTimestamp));
        client.OnTimestampNeeded += new SBTSPClient.TSBTimestampNeededEvent(this.HandleTimestampNeeded);
        client.OnTSPError += new SBTSPClient.TSBTSPErrorEvent(HandleTspError);
        if (tlsValidator != null) W(0, "AuthenticodeSigner.BeforeTrustedTimestamp.Validator", (object)tlsValidator);
        int result = client.Timestamp(request, ref status, ref failureInfo, ref reply);
        if (result != 0) ZS.l(28311555, "Timestamping failed: 0x{0}", new object[]{ZS.I(result, 5)});
      }

      finally {
        object obj = client;
        ZS.sh(ref obj);
        client = (BZ)obj;
      }

      return reply;
    }

    /// <summary>
    /// The order of precedence is file name, then caller stream, then a stream built from
    /// inputBytes. A file is opened read-only and can still be read by others.
    /// </summary>
    protected Stream OpenInput() {
      if (!ZS.sf(inputFile)) {
        return new System.IO.FileStream(inputFile, FileMode.Open, FileAccess.Read, FileShare.Read);
      } else if (inputStream == null) {
        return dyH.X(inputBytes);
      } else {
        return inputStream;
      }
    }

    /// <summary>
    /// CloseInput and CloseOutput pass a stream to ZS.sh only when it is not the caller's own
    /// inputStream or outputStream, so only streams this class opened are handled there.
    /// </summary>
    protected void CloseInput(ref Stream stream) {
      if ((stream == null) ? false : !(stream == inputStream)) {
        object obj = stream;
        ZS.sh(ref obj);
        stream = (Stream)obj;
      }
    }

    /// <summary>
    /// FileMode.Create makes a new file or truncates an existing one. When neither target is set,
    /// the memory stream returned here is what the callers copy into outputBytes.
    /// </summary>
    protected Stream OpenOutput() {
      if (!ZS.sf(outputFile)) {
        return new System.IO.FileStream(outputFile, FileMode.Create, FileAccess.Write, FileShare.Read);
      } else if (outputStream == null) {
        return new System.IO.MemoryStream();
      } else {
        return outputStream;
      }
    }

    protected void CloseOutput(ref Stream stream) {
      if ((stream == null) ? false : !(stream == outputStream)) {
        object obj = stream;
        ZS.sh(ref obj);
        stream = (Stream)obj;
      }
    }

    /// <summary>
    /// If creating or registering the validator throws, whatever was set up is released before the
    /// exception is rethrown.
    /// </summary>
    protected void SetupTlsValidator() {
      try {
        this.worker.d();
        tlsValidator = new SBCertValidator.TElX509CertificateValidator();
        this.worker.V(tlsValidator);
        this.worker.Q().sv(tlsValidator);
      } catch (Exception) {
        ReleaseTlsValidator();
        throw;
      }
    }

    /// <summary>
    /// Also called when no validator was set up, from TimestampSignature for non-https servers and
    /// from sG.
    /// </summary>
    protected void ReleaseTlsValidator() {
      this.worker.Q().sz(tlsValidator);
      object obj = tlsValidator;
      ZS.sh(ref obj);
      tlsValidator = (SBCertValidator.TElX509CertificateValidator)obj;
      this.worker.rt();
    }

    /// <summary>
    /// Reads a named setting. Names the worker recognizes through ss are answered by the worker
    /// first, then this class's own settings, and any other name goes to the base class. z mirrors
    /// this order for writes.
    /// </summary>
    protected override string Cw(string name) {
      if (this.worker.ss(name)) {
        return this.worker.sr(name);
      } else if (ZS.H(name, "BufferSize")) {
        return si().so(bufferSize);
      } else if (ZS.H(name, "TempPath")) {
        return si().so(tempPath);
      } else if (ZS.H(name, "TimestampResponse")) {
        return ZE.LR.g().so(timestampResponse);
      } else if (ZS.H(name, "TspHashAlgorithm")) {
        return ZE.LR.g().so(tspHashAlgorithm);
      } else if (ZS.H(name, "TspReqPolicy")) {
        return ZE.LR.g().so(tspReqPolicy);
      } else if (ZS.H(name, "TspAttemptCount")) {
        return si().so(tspAttemptCount);
      } else if (ZS.H(name, "AttributeConflictResolution")) {
        return si().so(attributeConflictResolution);
      } else if (ZS.H(name, "TimestampConflictResolution")) {
        return si().so(timestampConflictResolution);
      } else {
        return base.Cw(name);
      }

    }

    protected override void z(string name, string value) {
      if (this.worker.ss(name)) {
        this.worker.Cf(name, value);
      } else if (ZS.H(name, "BufferSize")) {
        bufferSize = si().K(value);
      } else if (ZS.H(name, "TempPath")) {
        tempPath = si().X(value);
      } else if (ZS.H(name, "TimestampResponse")) {
        timestampResponse = si().X(value);
      } else if (ZS.H(name, "TspHashAlgorithm")) {
        tspHashAlgorithm = si().X(value);
      } else if (ZS.H(name, "TspReqPolicy")) {
        tspReqPolicy = si().X(value);
      } else if (ZS.H(name, "TspAttemptCount")) {
        tspAttemptCount = si().K(value);
      } else if (ZS.H(name, "AttributeConflictResolution")) {
        attributeConflictResolution = si().K(value);
      } else if (ZS.H(name, "TimestampConflictResolution")) {
        timestampConflictResolution = si().K(value);
      } else {
        base.z(name, value);
      }

    }

    /// <summary>
    /// The class constructor.
    /// </summary>
    public ddJ(object owner, object parameters) : base(owner, parameters) {
      // Only an owner of type ddp receives events. With any other owner, eventSink stays null and
      // every Do* forwarder does nothing.
      if (owner is ddp) this.eventSink = (ddp)owner;
      // The TLS callbacks are attached twice: once on the worker itself and once on worker.Q(),
      // along with the chain-validation and error callbacks.
      this.worker = new Bd();
      this.worker.d(new ou(this.DoTlsCertValidate));
      this.worker.y(new oW(DoTlsHandshake));
      this.worker.T(new oR(this.DoTlsEstablished));
      this.worker.V(new oZ(DoTlsShutdown));
      this.worker.WE(new By(DoTlsCertNeeded));
      this.worker.Q().rs(new dVE(DoChainElementNeeded));
      this.worker.Q().rr(new dVH(DoChainElementDownload));
      this.worker.Q().rJ(new dVC(this.DoChainValidationProgress));
      this.worker.Q().ro(new dVS(DoError));
      this.worker.Q().ru(new dVX(DoTlsHandshake));
      this.worker.Q().rY(new dVa(this.DoTlsEstablished));
      this.worker.Q().rE(new dVt(DoTlsShutdown));
      this.worker.Q().rt(new dVQ(DoTlsCertNeeded));
      signingTime = ZS.H();
      digestAlgorithm = "SHA256";
      inputFile = ZS.Q();
      inputStream = null;
      outputFile = ZS.Q();
      outputStream = null;
      removeExistingSignatures = false;
      comment = ZS.Q();
      signatureIndex = -1;
      programName = ZS.Q();
      statementType = 1;
      timestampServer = ZS.Q();
      // The default timestamp type 2 selects RequestTrustedTimestamp.
      timestampType = 2;
      tspHashAlgorithm = ZS.Q();
      tspReqPolicy = ZS.Q();
      tspAttemptCount = 1;
      // 1048576 is 1024 × 1024 bytes, passed to the manager's BufferSize by each operation.
      bufferSize = 1048576;
      tempPath = ZS.Q();
      auxiliaryText = ZS.Q();
      attributeConflictResolution = 0;
      timestampConflictResolution = 0;
      signingCertificate = null;
      extraCertificates = new dVF();
      // Starting with both fields on the same object makes passing that object to mO, as returned
      // by iF, do nothing.
      assignedExtraCertificates = extraCertificates;
      certificateInfo = new dVu();
      signedAttributes = new dyt();
      unsignedAttributes = new dyt();
      dVB.Js().JC();
    }

    /// <summary>
    /// Releases the TLS validator first, then passes each object this instance created through
    /// ZS.sh and writes the result back into its field, before base.sG runs.
    /// </summary>
    public override void sG() {
      ReleaseTlsValidator();
      object obj = signedAttributes;
      ZS.sh(ref obj);
      signedAttributes = (dyt)obj;
      obj = unsignedAttributes;
      ZS.sh(ref obj);
      unsignedAttributes = (dyt)obj;
      obj = signingCertificate;
      ZS.sh(ref obj);
      signingCertificate = (dVk)obj;
      obj = extraCertificates;
      ZS.sh(ref obj);
      extraCertificates = (dVF)obj;
      obj = certificateInfo;
      ZS.sh(ref obj);
      certificateInfo = (dVu)obj;
      obj = worker;
      ZS.sh(ref obj);
      worker = (Bd)obj;
      base.sG();
    }

    /// <summary>
    /// Signs the input. A signing certificate must have been set through mt, because its J is read
    /// directly when the signature is added.
    /// </summary>
    [ZV("Sign")]
    public void O() {
      Stream input = null;
      Stream output = null;
      CheckInput();
      CheckOutput();
      ValidateUnsignedAttributes();
      bool opened = false;
      input = OpenInput();
      try {
        TTalveLixManager manager = new TTalveLixManager();
        try {
          manager.BufferSize = bufferSize;
          try {
            opened = manager.Open(input);
          } catch (Exception ex) {
            dyH.Mt(ex);
          }

          W(0, "AuthenticodeSigner.AfterOpen.Manager", (object)manager);
          // The opened flag from Open is passed as the signed argument. When it is false the input
          // is treated as unsigned, and RemoveSignatures is skipped.
          if (!DoStart((int)manager.SpecifiedChecksum, (int)manager.ActualChecksum, opened)) return;
          if ((opened) && (removeExistingSignatures)) manager.RemoveSignatures();
          TTalveLixSignature signature = manager.AddSignature(SBAuthenticode.__Global.GetAuthenticodeDigestAlgorithm(dVZ.Wc(digestAlgorithm)), signingCertificate.J, dtL.X(statementType), comment, programName, signingTime);
          ApplySignedAttributes(signature.SignedAttributes);
          // Index -1 makes the unsigned attributes merge into the new signature, whatever
          // attributeConflictResolution holds.
          ApplyUnsignedAttributes(-1, signature.UnsignedAttributes);
          dnV.e(extraCertificates, signature.Certificates, false);
          W(0, "AuthenticodeSigner.AfterSign.Signature", (object)signature);
          // A timestamp is added only when a server is configured. A timestamp failure propagates
          // out of Sign before any output is opened.
          if (ZS.sf(timestampServer) == false) {
            TimestampSignature(signature);
            W(0, "AuthenticodeSigner.AfterTimestamp.Timestamp", (object)signature.Timestamp);
          }

          // Output is opened only after the signature is complete, so a failure or cancellation
          // earlier does not create or truncate the output file.
          output = OpenOutput();
          try {
            W(0, "AuthenticodeSigner.BeforeSave.Manager", (object)manager);
            try {
              manager.Save(output);
            } catch (Exception ex) {
              dyH.Mt(ex);
            }

            // outputBytes is filled only when neither an output file nor an output stream was
            // given, that is, when output is the memory stream from OpenOutput.
            if ((ZS.sf(outputFile)) && (outputStream == null)) outputBytes = dyH.e(output);
          }

          finally {
            CloseOutput(ref output);
          }
        }

        finally {
          object obj = manager;
          ZS.sh(ref obj);
          manager = (TTalveLixManager)obj;
        }
      }

      finally {
        CloseInput(ref input);
      }
    }

    [ZV("SignExternal")]
    public void d() {
      ZS.U();
    }

    [ZV("SignAsyncBegin")]
    public string F() {
      ZS.U();
      string result = default(string);
      return result;
    }

    [ZV("SignAsyncEnd")]
    public void O(string asyncReply) {
      ZS.U();
    }

    /// <summary>
    /// Adds timestamps to existing signatures, either the one at signatureIndex or all of them. A
    /// server must be set and the file must already be signed.
    /// </summary>
    [ZV("Timestamp")]
    public void W() {
      Stream input = null;
      Stream output = null;
      bool opened = false;
      if (ZS.sf(timestampServer)) ZS.j(1048578, "No timestamp server specified");
      CheckInput();
      CheckOutput();
      input = OpenInput();
      try {
        TTalveLixManager manager = new TTalveLixManager();
        try {
          manager.BufferSize = bufferSize;
          try {
            opened = manager.Open(input);
          } catch (Exception ex) {
            dyH.Mt(ex);
          }

          W(0, "AuthenticodeSigner.AfterOpen.Manager", (object)manager);
          if (opened == false) ZS.j(28311586, "The file is not signed");
          // Only the upper bound is checked, because a negative index means all signatures.
          if (signatureIndex >= manager.SignatureCount) ZS.j(1048578, "Signature index is out of bounds");
          if (DoStart((int)manager.SpecifiedChecksum, (int)manager.ActualChecksum, opened) == false) return;
          try {
            // Failures during timestamping go to dyH.Mt, the same as failures in Open and Save.
            if (signatureIndex >= 0) {
              TimestampSignatureAt(manager, signatureIndex);
            } else {
              int last = manager.SignatureCount - 1;
              int i = 0;
              if (i <= last) {
                last++;
                do {
                  TimestampSignatureAt(manager, i);
                  i++;
                } while(i != last);
              }
            }
          } catch (Exception ex) {
            dyH.Mt(ex);
          }

          output = OpenOutput();
          try {
            W(0, "AuthenticodeSigner.BeforeSave.Manager", (object)manager);
            try {
              manager.Save(output);
            } catch (Exception ex) {
              dyH.Mt(ex);
            }

            // As in signing, outputBytes is filled only when neither an output file nor an output
            // stream was given.
            if ((ZS.sf(outputFile)) && (outputStream == null)) outputBytes = dyH.e(output);
          }

          finally {
            CloseOutput(ref output);
          }
        }

        finally {
          object obj = manager;
          ZS.sh(ref obj);
          manager = (TTalveLixManager)obj;
        }
      }

      finally {
        CloseInput(ref input);
      }
    }

    /// <summary>
    /// Rewrites the unsigned attributes of the chosen signature, or of every signature, and leaves
    /// the signed content as it is. Because each call passes an index of zero or more,
    /// attributeConflictResolution applies here.
    /// </summary>
    [ZV("Update")]
    public void c() {
      Stream input = null;
      Stream output = null;
      bool opened = false;
      CheckInput();
      CheckOutput();
      ValidateUnsignedAttributes();
      input = OpenInput();
      try {
        TTalveLixManager manager = new TTalveLixManager();
        try {
          manager.BufferSize = bufferSize;
          try {
            opened = manager.Open(input);
          } catch (Exception ex) {
            dyH.Mt(ex);
          }

          W(0, "AuthenticodeSigner.AfterOpen.Manager", (object)manager);
          if (opened == false) ZS.j(28311586, "The file is not signed");
          if (signatureIndex >= manager.SignatureCount) ZS.j(1048578, "Signature index is out of bounds");
          if (DoStart((int)manager.SpecifiedChecksum, (int)manager.ActualChecksum, opened) == false) return;
          TTalveLixSignature signature;
          if (signatureIndex >= 0) {
            signature = manager[signatureIndex];
            ApplyUnsignedAttributes(signatureIndex, signature.UnsignedAttributes);
          } else {
            int last = manager.SignatureCount - 1;
            int i = 0;
            if (i <= last) {
              last++;
              do {
                signature = manager[i];
                ApplyUnsignedAttributes(i, signature.UnsignedAttributes);
                i++;
              } while(i != last);
            }
          }

          output = OpenOutput();
          try {
            W(0, "AuthenticodeSigner.BeforeSave.Manager", (object)manager);
            try {
              manager.Save(output);
            } catch (Exception ex) {
              dyH.Mt(ex);
            }

            if ((ZS.sf(outputFile)) && (outputStream == null)) outputBytes = dyH.e(output);
          }

          finally {
            CloseOutput(ref output);
          }
        }

        finally {
          object obj = manager;
          ZS.sh(ref obj);
          manager = (TTalveLixManager)obj;
        }
      }

      finally {
        CloseInput(ref input);
      }
    }

    [ZV("ExtractAsyncData")]
    public string d(string asyncReply) {
      ZS.U();
      string result = default(string);
      return result;
    }

    public dVF X() {
      return ((dVM)this.worker).W();
    }

    public string L() {
      return ZS.sD(signingTime);
    }

    public dyt U() {
      return signedAttributes;
    }

    public dyt ip() {
      return unsignedAttributes;
    }

    public string ii() {
      return digestAlgorithm;
    }

    public byte[] ia() {
      return inputBytes;
    }

    public string iq() {
      return inputFile;
    }

    public Stream ig() {
      return inputStream;
    }

    public dVF iM() {
      return this.worker.R();
    }

    public dVJ ik() {
      return this.worker.Z();
    }

    public dVG ij() {
      return this.worker.dy();
    }

    public byte[] iy() {
      return outputBytes;
    }

    public string iT() {
      return outputFile;
    }

    public Stream iH() {
      return outputStream;
    }

    public bool iB() {
      return removeExistingSignatures;
    }

    public string @in() {
      return comment;
    }

    public int iS() {
      return signatureIndex;
    }

    public string iO() {
      return programName;
    }

    public dVk id() {
      return signingCertificate;
    }

    public dVF iF() {
      return extraCertificates;
    }

    public int iW() {
      return statementType;
    }

    public string ic() {
      return timestampServer;
    }

    public int iv() {
      return timestampType;
    }

    public dVF iX() {
      return this.worker.B();
    }

    public RJ iL() {
      return this.worker.dL();
    }

    public RX iE() {
      return this.worker.dk();
    }

    public Ru ir() {
      return this.worker.dF();
    }

    public dVF iU() {
      return this.worker.H();
    }

    public dVF iz() {
      return this.worker.N();
    }

    public bool ap() {
      return this.worker.dn();
    }

    public bool ai() {
      return this.worker.dV();
    }

    public int aa() {
      return this.worker.dd();
    }

    public string aq() {
      return this.worker.di();
    }

    public dVu ag() {
      return certificateInfo;
    }

    public string aM() {
      return auxiliaryText;
    }

    public void e(dVF value) {
      this.worker.T(value);
    }

    public void g(string value) {
      signingTime = ZS.sk(value);
    }

    /// <summary>
    /// An empty value resets the algorithm to SHA256. Any other name must be known to dVZ.Wc and
    /// must map to an Authenticode digest algorithm, and the text is then stored as given.
    /// </summary>
    public void I(string value) {
      if (ZS.sf(value)) {
        digestAlgorithm = "SHA256";
        return;
      }

      int algorithm = dVZ.Wc(value);
      // Wc returns 32767 for a name it does not recognize.
      if (algorithm == 32767) ZS.j(1048580, "Unsupported hash algorithm");
      if (SBAuthenticode.__Global.GetAuthenticodeDigestAlgorithm(algorithm) == TSBFullSignDigestAlgorithm.daUnknown) ZS.j(1048580, "Unsupported hash algorithm");
      digestAlgorithm = value;
    }

    public void ms(byte[] value) {
      inputBytes = ZS.rG(value);
    }

    public void mm(string value) {
      inputFile = value;
    }

    public void mj(Stream value) {
      inputStream = value;
    }

    public void mv(dVF value) {
      ((dVM)this.worker).m(value);
    }

    public void mQ(dVJ value) {
      this.worker.O(value);
    }

    public void mA(dVG value) {
      this.worker.F(value);
    }

    public void mH(string value) {
      outputFile = value;
    }

    public void mw(Stream value) {
      outputStream = value;
    }

    public void mX(bool value) {
      removeExistingSignatures = value;
    }

    public void mC(string value) {
      comment = value;
    }

    public void mU(int value) {
      signatureIndex = value;
    }

    public void mF(string value) {
      programName = value;
    }

    /// <summary>
    /// Passing the instance already held does nothing. Otherwise the old holder goes through ZS.sh,
    /// and for a non-null value a fresh dVk receives a clone of value's certificate, so value
    /// itself is never kept.
    /// </summary>
    public void mt(dVk value) {
      if (signingCertificate == value) return;
      object obj = signingCertificate;
      ZS.sh(ref obj);
      signingCertificate = (dVk)obj;
      if (value != null) {
        signingCertificate = new dVk();
        value.J.Clone((TElX509Certificate)signingCertificate.J, true);
      }
    }

    /// <summary>
    /// The extraCertificates object stays the same across assignments. A new non-null list is
    /// passed to its CG, while null clears it and sets the marker to null, so a later assignment of
    /// any list is processed again.
    /// </summary>
    public void mO(dVF value) {
      if (value != assignedExtraCertificates) {
        if (value != null) {
          extraCertificates.CG(value);
          assignedExtraCertificates = extraCertificates;
        } else {
          extraCertificates.Clear();
          assignedExtraCertificates = null;
        }
      }
    }

    /// <summary>
    /// Only statement types 1 and 2 are accepted, and anything else raises an error before the
    /// field changes. mn applies the same rule to the timestamp type.
    /// </summary>
    public void mp(int value) {
      if ((value != 1) && (value != 2)) ZS.j(1048580, "Cannot sign the binary with this statement type");
      statementType = value;
    }

    public void md(string value) {
      timestampServer = value;
    }

    public void mn(int value) {
      if ((value != 1) && (value != 2)) ZS.j(1048580, "Cannot timestamp the binary with this timestamp type");
      timestampType = value;
    }

    public void mk(dVF value) {
      this.worker.B(value);
    }

    public void mb(bool value) {
      this.worker.eu(value);
    }

    public void me(bool value) {
      this.worker.Z(value);
    }

    public void mg(int value) {
      this.worker.H(value);
    }

    public void mI(dVF value) {
      this.worker.c(value);
    }

    public void ml(string value) {
      auxiliaryText = value;
    }

    /// <summary>
    /// Returns the TypeInfo object used by the current class.
    /// </summary>
    public override ZE.LR si() {
      // Every ddJ returns the one shared ky instance.
      return ky.V;
    }

    /// <summary>
    /// Provides access to the class's metaclass information.
    /// </summary>
    public class ky : dyM.LZ {

      /// <summary>
      /// The class's static class information holder.
      /// </summary>
      internal static readonly ky V;

      /// <summary>
      /// The type information class contructor.
      /// </summary>
      public ky() {
      }

      /// <summary>
      /// Retrieves the element type represented by the current instance.
      /// </summary>
      /// <returns>The element type.</returns>
      public override System.Type sn() {
        return typeof(ddJ);
      }

      /// <summary>
      /// The static constructor runs once, before ky is first used, so V is never null when si
      /// reads it.
      /// </summary>
      static ky() {
        V = new ky();
      }

      /// <summary>
      /// Creates a new instance of the class.
      /// </summary>
      /// <param name="owner">The owner parameter passed to the constructor.</param>
      /// <param name="parameters">The params parameter passed to the constructor.</param>
      /// <returns>The constructed object.</returns>
      public override object Cq(object owner, object parameters) {
        return new ddJ(owner, parameters);
      }

      public override void sz() {
        base.sz();
      }

      public override void rq() {
        base.rq();
      }
    }
  }
}
