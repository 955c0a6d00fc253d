using System;
using System.IO;
namespace velsaNo {
  public class JUN : za {
    /// <summary>
    /// Descriptor whose shared instance J is what JUN.xT returns; EQ and S use it for their value
    /// conversions (xA, K, L, q). xH reports JUN as the described type.
    /// </summary>
    public class ss : za.se {
      /// <summary>
      /// Created once in the static constructor and shared by every JUN instance.
      /// </summary>
      internal static readonly JUN.ss J;
      public ss()
      {
      }

      public override Type xH()
      {
        return typeof(JUN);
      }

      static ss()
      {
        J = new JUN.ss();
      }

      /// <summary>
      /// Creates a fresh JUN on each call, so the owner's IAuthenticodeSignerEvents check happens
      /// in the JUN constructor.
      /// </summary>
      public override object p(object owner, object parameter)
      {
        JUN result = new JUN(owner, parameter);
        return result;
      }

      public override void xd()
      {
        base.xd();
      }

      public override void xS()
      {
        base.xS();
      }
    }
    /// <summary>
    /// Set only when the constructor's owner implements IAuthenticodeSignerEvents. While it is
    /// null, each Handle* forwarder skips the owner call, ConfirmStart returns true, and
    /// HandleTimestampNeeded cannot supply a response.
    /// </summary>
    protected IAuthenticodeSignerEvents owner;
    protected DateTime signingTime;
    protected String hashAlgorithm;
    protected String inputFile;
    protected Stream inputStream;
    protected String outputFile;
    protected Stream outputStream;
    /// <summary>
    /// Third input source. OpenInput turns to it only when aT.a(inputFile) holds and inputStream is
    /// null.
    /// </summary>
    protected Byte[] inputBytes;
    /// <summary>
    /// Filled after a save only when aT.a(outputFile) holds and outputStream is null, so that the
    /// result is still returned.
    /// </summary>
    protected Byte[] outputBytes;
    protected Boolean removeExistingSignatures;
    protected br signedAttributes;
    protected String signatureDescription;
    /// <summary>
    /// -1 (the Reset default) makes b and lp process every signature. A non-negative value selects
    /// one signature and must be below manager.SignatureCount.
    /// </summary>
    protected Int32 signatureIndex;
    protected String signatureUrl;
    /// <summary>
    /// Jd limits this to 1 or 2. SignInternal passes it through JTa.U into AddSignature.
    /// </summary>
    protected Int32 statementType;
    protected String timestampServer;
    /// <summary>
    /// 1 sends the request through RequestLegacyTimestamp. Any other value, including the default
    /// 2, sends it through RequestTrustedTimestamp.
    /// </summary>
    protected Int32 timestampType;
    protected br unsignedAttributes;
    /// <summary>
    /// Selects the merge strategy (cases 0 to 3) in ApplyUnsignedAttributes when a signature index
    /// of 0 or more is given. Other values leave the attributes untouched.
    /// </summary>
    protected Int32 attributeConflictResolution;
    protected Int32 bufferSize;
    protected String customValue;
    protected String tempPath;
    /// <summary>
    /// Used by TimestampSignatureAt for signatures that already have a timestamp: 1 replaces the
    /// timestamp, 2 reports an error, and any other value skips the signature.
    /// </summary>
    protected Int32 timestampConflictResolution;
    /// <summary>
    /// Cleared at each TSP request. The owner can refill it, either through the "TimestampResponse"
    /// named setting during the TimestampRequest notification or through FireTimestampRequest.
    /// </summary>
    protected String timestampResponse;
    protected String tspHashAlgorithm;
    protected String tspReqPolicy;
    protected Int32 tspAttemptCount;
    protected Boolean usePss;
    protected Jfe externalCrypto;
    protected JJP signingCertificate;
    protected JJN signingChain;
    /// <summary>
    /// Records the chain object last accepted by Jw, so that passing that same object again is
    /// ignored. After a copy it points at signingChain itself.
    /// </summary>
    protected JJN signingChainSource;
    protected Yq settings;
    /// <summary>
    /// Non-null only between CreateValidator and ReleaseValidator while an https timestamp server
    /// is contacted.
    /// </summary>
    protected SBCertValidator.TElX509CertificateValidator certValidator;

    /// <summary>
    /// Replaces settings with a new Yq, wires all of its events to the Handle* methods, and
    /// restores the defaults. externalCrypto, signingChain and both attribute lists are
    /// dereferenced here, so the constructor has to create them before it calls Reset.
    /// </summary>
    private void Reset()
    {
      if (settings != null)
        {
          // ReleaseValidator goes through settings.U(), so it must run while the old settings
          // object is still in place.
          ReleaseValidator();
          object oldSettings = settings;
          aT.j(ref oldSettings);
          settings = (Yq)oldSettings;
        }
      settings = new Yq();
      settings.Y(new YP(HandleTlsCertValidate));
      settings.X(new YN(HandleTlsEvent));
      settings.t(new Yw(HandleTlsEvent));
      settings.n(new Yc(HandleTlsEvent));
      settings.e(new YT(HandleTlsEvent));
      settings.U().ku(new JJb(HandleChainElementNeeded));
      settings.U().kr(new JJY(HandleChainElementDownload));
      settings.U().kO(new JJl(HandleChainValidationProgress));
      settings.U().kA(new JJG(HandleError));
      settings.U().kV(new JJo(HandleTlsEvent));
      settings.U().kC(new JJX(HandleTlsEvent));
      settings.U().ky(new JJa(HandleTlsEvent));
      settings.U().kg(new JJz(HandleTlsEvent));
      // Defaults follow. bufferSize 1048576 is 1024 × 1024 bytes, and timestampType 2 selects the
      // TSP path.
      signingTime = aT.a();
      hashAlgorithm = "SHA256";
      inputFile = aT.e();
      inputStream = null;
      outputFile = aT.e();
      outputStream = null;
      removeExistingSignatures = false;
      signatureDescription = aT.e();
      signatureIndex = -1;
      signatureUrl = aT.e();
      statementType = 1;
      timestampServer = aT.e();
      timestampType = 2;
      tspHashAlgorithm = aT.e();
      tspReqPolicy = aT.e();
      tspAttemptCount = 1;
      bufferSize = 1048576;
      tempPath = aT.e();
      customValue = aT.e();
      attributeConflictResolution = 0;
      timestampConflictResolution = 0;
      // Ja returns early when the certificate is already null. Otherwise it releases the current
      // signing certificate and stores nothing new.
      Ja(null);
      externalCrypto.I();
      signingChain.Clear();
      signedAttributes.Clear();
      unsignedAttributes.Clear();
      usePss = false;
    }

    /// <summary>
    /// Answers a TSP client's request without a network call. It reads the whole request, turns it
    /// into text with aT.W, and then lets the owner provide a response. The owner gets two chances:
    /// first by setting TimestampResponse during the TimestampRequest notification, then through
    /// FireTimestampRequest if that left it empty. success is set true only after a non-empty
    /// response has been converted with aT.qs and written. Any exception leaves success false.
    /// </summary>
    protected void HandleTimestampNeeded(Object sender, Stream request, Stream response, ref bool success)
    {
      Byte[] requestBytes = null;
      success = false;
      // The stream length is cast to int, and the buffer is filled with a single Read call at
      // position 0.
      SBUtils.__Global.SetLength(ref requestBytes, (int)(request.Length));
      request.Position = 0L;
      request.Read(requestBytes, 0, (requestBytes != null) ? requestBytes.Length : 0);
      String requestText = aT.W(requestBytes, 0, (requestBytes != null) ? requestBytes.Length : 0);
      // Clearing here keeps the response from an earlier request from being replayed for this one.
      this.timestampResponse = "";
      if (this.owner != null)
        {
          this.owner.FireNotification("TimestampRequest", requestText);
          if (String.IsNullOrEmpty(this.timestampResponse))
            {
              String[] responseRef = aT.qF("");
              Boolean[] successRef = aT.qg(true);
              this.owner.FireTimestampRequest(this.timestampServer, requestText, responseRef, successRef);
              this.timestampResponse = aT.qR(responseRef);
            }
        }
      if (!String.IsNullOrEmpty(this.timestampResponse))
        {
          try
            {
              Byte[] responseBytes = aT.qs(this.timestampResponse);
              response.Write(responseBytes, 0, (responseBytes != null) ? responseBytes.Length : 0);
              success = true;
            }
          catch (Exception)
            {
            }
        }
    }

    /// <summary>
    /// Reports the failure to the owner as a TimestampError notification built by lT.v, then calls
    /// q on the client with tspAttemptCount, as HandleBeforeTimestamp also does.
    /// </summary>
    protected void HandleTspError(Object sender, Int32 errorCode, Int32 resultCode, Int32 failureInfo, String message)
    {
      if (this.owner != null)
        {
          this.owner.FireNotification("TimestampError", velsaNo.lT.v(errorCode, resultCode, failureInfo, message));
        }
      lT client = sender as lT;
      if (client != null)
        {
          client.q(this.tspAttemptCount);
        }
    }

    /// <summary>
    /// Runs on the TSP client just before it sends. It applies the attempt count, the server
    /// address (when one is set), the request policy and request format 1. When client.f() holds,
    /// it also pushes settings into the client's HTTPS client.
    /// </summary>
    protected void HandleBeforeTimestamp(Object sender)
    {
      lT client = sender as lT;
      if (client == null)
        {
          return;
        }
      if (owner != null)
        {
          owner.FireNotification("BeforeTimestamp", "");
        }
      client.q(tspAttemptCount);
      if (!(aT.a(timestampServer)))
        {
          client.L(timestampServer);
        }
      if (!(aT.a(tspReqPolicy)))
        {
          // A configured policy is sent as OID bytes parsed from dotted text. An unset one is sent
          // as an empty array, so no policy from a previous request carries over.
          client.ReqPolicy = SBStrUtils.__Global.StrToOID(tspReqPolicy);
        }
      else
        {
          client.ReqPolicy = SBUtils.__Global.EmptyArray();
        }
      client.RequestFormat = 1;
      U(0, "AuthenticodeSigner.BeforeTrustedTimestamp.TspClient", client);
      if (client.f())
        {
          settings.D().la();
          SBHTTPSClient.TElHTTPSClient httpClient = client.n();
          settings.s(httpClient);
          settings.c(httpClient);
          xu(httpClient);
          U(0, "AuthenticodeSigner.BeforeTrustedTimestamp.HttpClient", httpClient);
        }
    }

    /// <summary>
    /// Subscribed in remote signing and in lp. The manager passes in the digest, and the signature
    /// value comes back from SignHashExternally.
    /// </summary>
    protected void HandleRemoteSign(Object sender, Byte[] hash, ref Byte[] signature)
    {
      signature = SignHashExternally(hash);
    }

    /// <summary>
    /// Shared by X (remote false) and w (remote true). All Check* calls run before any stream is
    /// opened. The output is created only after signing and timestamping succeed, so an existing
    /// output file is not truncated when an earlier step fails. Both finally blocks still run when
    /// ConfirmStart cancels.
    /// </summary>
    protected void SignInternal(Boolean remote)
    {
      Stream input = null;
      Stream output = null;
      CheckInput();
      CheckOutput();
      CheckSignedAttributes();
      CheckUnsignedAttributes();
      Boolean opened = false;
      input = OpenInput();
      try
        {
          SBAuthenticode.TTalveLixManager manager = new SBAuthenticode.TTalveLixManager();
          try
            {
              if (remote)
                {
                  manager.OnRemoteSign += new SBAuthenticode.TSBAuthenticodeRemoteSignEvent(HandleRemoteSign);
                  manager.RemoteSigningMode = true;
                }
              manager.UsePSS = usePss;
              manager.BufferSize = bufferSize;
              try
                {
                  // The value from Open is what b and lp treat as "already signed". Here it gates
                  // RemoveSignatures and is reported to the owner through ConfirmStart.
                  opened = manager.Open(input);
                }
              catch (Exception ex)
                {
                  zq.kW(ex);
                }
              U(0, "AuthenticodeSigner.AfterOpen.Manager", manager);
              if (!(ConfirmStart((int)(manager.SpecifiedChecksum), (int)(manager.ActualChecksum), opened)))
                {
                  return;
                }
              if (opened && removeExistingSignatures)
                {
                  manager.RemoveSignatures();
                }
              // The digest comes from hashAlgorithm through JfV.kj, which is the same mapping that
              // setter e validated.
              SBAuthenticode.TTalveLixSignature signature = manager.AddSignature(SBAuthenticode.__Global.GetAuthenticodeDigestAlgorithm(JfV.kj(hashAlgorithm)), signingCertificate.sT(), JTa.U(statementType), signatureDescription, signatureUrl, signingTime);
              br.s(signedAttributes, signature.SignedAttributes, true, true);
              // Index -1 makes ApplyUnsignedAttributes copy the whole list without conflict
              // handling. An empty list clears the new signature's unsigned attributes.
              ApplyUnsignedAttributes(-1, signature.UnsignedAttributes);
              JfM.f(signingChain, signature.Certificates, false);
              U(0, "AuthenticodeSigner.AfterSign.Signature", signature);
              // The timestamp is requested only when a server is configured, that is, when
              // aT.a(timestampServer) is false.
              if (!(aT.a(timestampServer)))
                {
                  TimestampSignature(signature);
                  U(0, "AuthenticodeSigner.AfterTimestamp.Timestamp", signature.Timestamp);
                }
              output = CreateOutput();
              try
                {
                  U(0, "AuthenticodeSigner.BeforeSave.Manager", manager);
                  try
                    {
                      manager.Save(output);
                    }
                  catch (Exception ex)
                    {
                      zq.kW(ex);
                    }
                  // With no file and no stream, CreateOutput returned a MemoryStream, and its
                  // bytes are kept before CloseOutput releases it.
                  if (aT.a(outputFile) && outputStream == null)
                    {
                      outputBytes = zq.j(output);
                    }
                }
              finally
                {
                  CloseOutput(ref output);
                }
            }
          finally
            {
              Object managerRef = manager;
              aT.j(ref managerRef);
              manager = (SBAuthenticode.TTalveLixManager)managerRef;
            }
        }
      finally
        {
          CloseInput(ref input);
        }
    }

    protected void HandleTlsCertValidate(String address, String certificate, Boolean[] accept)
    {
      if (this.owner != null)
        {
          this.owner.FireTLSCertValidate(address, certificate, accept);
        }
    }

    protected void HandleChainElementNeeded(Int32 kind, String issuer, String serialNumber)
    {
      if (this.owner != null)
        {
          this.owner.FireChainElementNeeded(kind, issuer, serialNumber);
        }
    }

    protected void HandleChainElementDownload(Int32 kind, String subject, String issuer, String location, Int32[] action)
    {
      if (this.owner != null)
        {
          this.owner.FireChainElementDownload(kind, subject, issuer, location, action);
        }
    }

    protected void HandleChainValidationProgress(String eventKind, String subject, String issuer, Int32[] action)
    {
      if (this.owner != null)
        {
          this.owner.FireChainValidationProgress(eventKind, subject, issuer, action);
        }
    }

    protected void HandleError(Int32 errorCode, String description)
    {
      if (this.owner != null)
        {
          this.owner.FireError(errorCode, description);
        }
    }

    protected void HandleTlsEvent(String host, Boolean[] abort)
    {
      if (this.owner != null)
        {
          this.owner.FireTLSHandshake(host, abort);
        }
    }

    protected void HandleTlsEvent(String host, String version, String cipherSuite, Byte[] connectionId, Boolean[] abort)
    {
      if (this.owner != null)
        {
          this.owner.FireTLSEstablished(host, version, cipherSuite, connectionId, abort);
        }
    }

    protected void HandleTlsEvent(String host)
    {
      if (this.owner != null)
        {
          this.owner.FireTLSShutdown(host);
        }
    }

    /// <summary>
    /// After the owner's TLSCertNeeded handler returns, every entry of settings.f() is added to
    /// settings.U().P(). This includes entries the owner added during the event.
    /// </summary>
    protected void HandleTlsEvent(String host, String caNames)
    {
      if (this.owner != null)
        {
          this.owner.FireTLSCertNeeded(host, caNames);
        }
      Int32 last = this.settings.f().get_Count() - 1;
      for (Int32 index = 0; index <= last; index++)
        {
          this.settings.U().P().Add(this.settings.f().Y(index).sT(), true);
        }
    }

    /// <summary>
    /// Produces the raw signature for remote signing through the owner's ExternalSign event.
    /// Example: with usePss false the parameters are "InputIsHash=1;Scheme=PKCS1". With usePss true
    /// they are "InputIsHash=1;Scheme=PSS" followed by the JfV.kz text for the signing certificate.
    /// When externalCrypto.Pd() is 3 or 4, both the outgoing data and the returned text pass
    /// through JfV.K and JfV.D.
    /// </summary>
    protected Byte[] SignHashExternally(Byte[] hash)
    {
      try
      {
        String hashName = this.hashAlgorithm;
        String parameters = "InputIsHash=1";
        SBX509.TElX509Certificate certificate = null;
        if (this.usePss)
          {
            parameters = parameters + ";Scheme=PSS";
            certificate = this.signingCertificate.sT();
            parameters = parameters + JfV.kz(certificate);
          }
        else
          {
            parameters = parameters + ";Scheme=PKCS1";
          }
        String data = "";
        if (((this.externalCrypto.Pd() == 3)) || ((this.externalCrypto.Pd() == 4)))
          {
            data = JfV.K(this.externalCrypto, "", hashName, parameters, aT.W(hash, 0, (hash != null) ? hash.Length : 0));
          }
        else
          {
            data = aT.W(hash, 0, (hash != null) ? hash.Length : 0);
          }
        // Without an owner the array keeps its initial value from aT.qF(""), and that value is
        // what gets converted and returned.
        String[] signedDataRef = aT.qF("");
        if (this.owner != null)
          {
            this.owner.FireExternalSign("", this.hashAlgorithm, parameters, data, signedDataRef);
          }
        if (((this.externalCrypto.Pd() == 3)) || ((this.externalCrypto.Pd() == 4)))
          {
            return oe.o(JfV.D(this.externalCrypto, aT.qR(signedDataRef)));
          }
        else
          {
            return oe.o(aT.qR(signedDataRef));
          }
      }
      catch (Exception ex)
      {
        // When DefaultExceptionHandler returns false, the exception is dropped and the method
        // returns aT.P().
        bool result = SBBaseClasses.__Global.DefaultExceptionHandler(ex, "");
        if (result)
          throw;
      }
      return aT.P();
    }

    /// <summary>
    /// Merges the configured unsigned attributes into a signature's attribute set. An empty
    /// configured list clears the target entirely. A negative index copies the list with br.s and
    /// no conflict handling. Otherwise attributeConflictResolution chooses how OIDs already on the
    /// signature are treated.
    /// </summary>
    protected void ApplyUnsignedAttributes(Int32 index, SBPKCS7Utils.TElPKCS7Attributes attributes)
    {
      Byte[] oid = null;
      Byte[] value = null;
      if (this.unsignedAttributes.get_Count() == 0)
        {
          attributes.Clear();
          return;
        }
      if (index < 0)
        {
          br.s(this.unsignedAttributes, attributes, false, true);
          return;
        }
      Int32 last = 0;
      Int32 position = 0;
      Int32 added = 0;
      // Holds the OIDs that this call created or replaced, so that later entries with the same OID
      // append to them instead of being treated as conflicts.
      SBLists.TElByteArrayList addedOids = null;
      switch (this.attributeConflictResolution)
      {
          case 0:
          {
            br.s(this.unsignedAttributes, attributes, false, false);
            break;
          }
          // Case 1 keeps existing attributes. Example: the signature has A, and the list has A:x,
          // B:y, B:z. A is left unchanged, and a new B is created holding y and z.
          case 1:
          {
            addedOids = new SBLists.TElByteArrayList();
            try
              {
                last = this.unsignedAttributes.get_Count() - 1;
                for (Int32 item = 0; item <= last; item++)
                  {
                    // JTa.L turns the stored OID text into the byte form used by FindAttribute and
                    // addedOids.
                    oid = JTa.L(this.unsignedAttributes.xr(item).Y());
                    value = this.unsignedAttributes.xr(item).b();
                    position = attributes.FindAttribute(oid);
                    added = addedOids.IndexOf(oid);
                    if (position < 0)
                      {
                        position = attributes.Count;
                        attributes.Count = position + 1;
                        attributes[position] = oid;
                        attributes.get_Values(position).Add(value);
                        addedOids.Add(oid);
                      }
                    else if (added >= 0)
                      {
                        attributes.get_Values(position).Add(value);
                      }
                  }
              }
            finally
              {
                Object listRef = addedOids;
                aT.j(ref listRef);
                addedOids = (SBLists.TElByteArrayList)listRef;
              }
            break;
          }
          // Case 2 replaces existing attributes. Example: the signature has A:old, and the list
          // has A:n1, A:n2. The first entry clears A and adds n1, and the second appends n2. An
          // entry with an empty value removes the attribute.
          case 2:
          {
            addedOids = new SBLists.TElByteArrayList();
            try
              {
                last = this.unsignedAttributes.get_Count() - 1;
                for (Int32 item = 0; item <= last; item++)
                  {
                    oid = JTa.L(this.unsignedAttributes.xr(item).Y());
                    value = this.unsignedAttributes.xr(item).b();
                    position = attributes.FindAttribute(oid);
                    added = addedOids.IndexOf(oid);
                    if (position < 0)
                      {
                        position = attributes.Count;
                        attributes.Count = position + 1;
                        attributes[position] = oid;
                        attributes.get_Values(position).Add(value);
                        addedOids.Add(oid);
                      }
                    else
                      {
                        if ((value == null ? 0 : value.Length) == 0)
                          {
                            attributes.Remove(position);
                            if (added >= 0)
                              {
                                // Forgetting the OID means a later entry for it finds no attribute
                                // and creates a fresh one.
                                addedOids.Delete(added);
                              }
                          }
                        else if (added < 0)
                          {
                            attributes.get_Values(position).Clear();
                            attributes.get_Values(position).Add(value);
                            addedOids.Add(oid);
                          }
                        else
                          {
                            attributes.get_Values(position).Add(value);
                          }
                      }
                  }
              }
            finally
              {
                Object listRef = addedOids;
                aT.j(ref listRef);
                addedOids = (SBLists.TElByteArrayList)listRef;
              }
            break;
          }
          // Case 3 appends a new attribute for every entry without any lookup, so the same OID can
          // appear more than once.
          case 3:
          {
            last = this.unsignedAttributes.get_Count() - 1;
            for (Int32 item = 0; item <= last; item++)
              {
                oid = JTa.L(this.unsignedAttributes.xr(item).Y());
                value = this.unsignedAttributes.xr(item).b();
                position = attributes.Count;
                attributes.Count = position + 1;
                attributes[position] = oid;
                attributes.get_Values(position).Add(value);
              }
            break;
          }
      }
    }

    /// <summary>
    /// Lets the owner cancel after the file is opened but before anything is changed. A true value
    /// in the cancel array makes the caller return without saving.
    /// </summary>
    protected Boolean ConfirmStart(Int32 specifiedChecksum, Int32 actualChecksum, Boolean signed)
    {
      if (this.owner == null)
        {
          return true;
        }
      Boolean[] cancel = aT.qg(false);
      this.owner.FireStart(specifiedChecksum, actualChecksum, signed, cancel);
      return !(aT.qm(cancel));
    }

    /// <summary>
    /// Input rules: at least one of file, stream or non-empty bytes must be set, file and stream
    /// together are rejected, and a named file must exist. inputBytes may sit alongside a file or
    /// stream, in which case OpenInput prefers those.
    /// </summary>
    protected void CheckInput()
    {
      Boolean noInput = false;
      if ((aT.a(this.inputFile) && this.inputStream == null) && ((this.inputBytes == null ? 0 : this.inputBytes.Length) == 0))
        {
          noInput = true;
        }
      else
        {
          noInput = false;
        }
      if (noInput)
        {
          aT.Ed(1048578, "Neither input filename nor an input stream have been provided");
        }
      if (((!(aT.a(this.inputFile))) && (!(this.inputStream == null))))
        {
          aT.Ed(1048578, "Either input filename or input stream should be specified, but not both");
        }
      if ((!(aT.a(this.inputFile))) && !System.IO.File.Exists(this.inputFile))
        {
          aT.Ed(28311553, "The input file does not exist");
        }
    }

    /// <summary>
    /// Only the combination of file and stream is rejected. Setting neither is allowed, and the
    /// result then goes to outputBytes.
    /// </summary>
    protected void CheckOutput()
    {
      if (((!(aT.a(this.outputFile))) && (!(this.outputStream == null))))
        {
          aT.Ed(1048578, "Either output filename or output stream should be specified, but not both");
        }
    }

    /// <summary>
    /// Rejects signed-attribute OIDs that cannot be parsed. Entries for which aT.EZ(oid, ".") is
    /// negative go through aT.qs, others through StrToOID. Any exception is reported with the OID
    /// and its list index.
    /// </summary>
    protected void CheckSignedAttributes()
    {
      if (this.signedAttributes.get_Count() == 0)
        {
          return;
        }
      Int32 last = this.signedAttributes.get_Count() - 1;
      for (Int32 index = 0; index <= last; index++)
        {
          String oid = this.signedAttributes.xr(index).Y();
          try
            {
              if (aT.EZ(oid, ".") < 0)
                {
                  aT.qs(oid);
                }
              else
                {
                  SBStrUtils.__Global.StrToOID(oid);
                }
            }
          catch (Exception)
            {
              aT.T(1048580, "Invalid OID ({0}) specified in the signed attributes ({1})", new Object[] {oid, index});
            }
        }
    }

    protected void CheckUnsignedAttributes()
    {
      if (this.unsignedAttributes.get_Count() == 0)
        {
          return;
        }
      Int32 last = this.unsignedAttributes.get_Count() - 1;
      for (Int32 index = 0; index <= last; index++)
        {
          String oid = this.unsignedAttributes.xr(index).Y();
          try
            {
              if (aT.EZ(oid, ".") < 0)
                {
                  aT.qs(oid);
                }
              else
                {
                  SBStrUtils.__Global.StrToOID(oid);
                }
            }
          catch (Exception)
            {
              aT.T(1048580, "Invalid OID ({0}) specified in the unsigned attributes ({1})", new Object[] {oid, index});
            }
        }
    }

    /// <summary>
    /// Starts the timestamp on the signature, gets a response by the path that timestampType
    /// selects, and completes it. A validator is created only for https servers. Its log is copied
    /// into settings and it is released in the finally block, even when the request fails. Any
    /// exception cancels the pending timestamp before it is rethrown.
    /// </summary>
    protected void TimestampSignature(SBAuthenticode.TTalveLixSignature signature)
    {
      Byte[] request = signature.StartTimestamp(JTa.j(timestampType));
      try
      {
        if (SBStrUtils.__Global.StringStartsWith(timestampServer, "https://", true))
          CreateValidator();
        Byte[] response;
        try
          {
            settings.s();
            settings.D().la();
            if (timestampType == 1)
              response = RequestLegacyTimestamp(request);
            else
              response = RequestTrustedTimestamp(request);
          }
        finally
          {
            if (certValidator != null)
              settings.Ue(certValidator.InternalLogger.Log.Text);

            ReleaseValidator();
          }
        signature.CompleteTimestamp(response);
      }
      catch (Exception)
      {
        signature.CancelTimestamp();
        throw;
      }
    }

    /// <summary>
    /// Signatures without a timestamp are always stamped. For stamped ones,
    /// timestampConflictResolution decides between replacing, reporting an error with the index, or
    /// doing nothing.
    /// </summary>
    protected void TimestampSignatureAt(SBAuthenticode.TTalveLixManager manager, Int32 index)
    {
      SBAuthenticode.TTalveLixSignature signature = manager[index];
      if (signature.Timestamp == null)
        {
          TimestampSignature(signature);
        }
      else if (timestampConflictResolution == 1)
        {
          signature.RemoveTimestamp();
          TimestampSignature(signature);
        }
      else if (timestampConflictResolution == 2)
        {
          aT.T(28311581, "Signature {0} already timestamped", new Object[] {index});
        }
    }

    /// <summary>
    /// Sends the raw request bytes as an application/octet-stream POST with settings applied to a
    /// dedicated HTTPS client. Any status other than 200 is reported through aT.T with the server's
    /// code and reason. The response is read back from the MemoryStream set as OutputStream.
    /// </summary>
    protected Byte[] RequestLegacyTimestamp(Byte[] request)
    {
      SBHTTPSClient.TElHTTPSClient httpClient = new SBHTTPSClient.TElHTTPSClient();
      MemoryStream responseStream = null;
      Object objectRef = null;
      try
      {
        xu(httpClient);
        settings.c(httpClient);
        settings.s(httpClient);
        httpClient.RequestParameters.ContentType = "application/octet-stream";
        U(0, "AuthenticodeSigner.BeforeLegacyTimestamp.HttpClient", httpClient);
        if (certValidator != null)
          {
            U(0, "AuthenticodeSigner.BeforeLegacyTimestamp.Validator", certValidator);
          }
        responseStream = new MemoryStream();
        try
          {
            httpClient.OutputStream = responseStream;
            if (httpClient.Post(timestampServer, request) != 200)
              {
                aT.T(28311555, "Timestamping failed. Status: {0}. Reason: {1}", new Object[] {httpClient.ServerStatusCode, httpClient.ServerReasonPhrase});
              }
            return SBStreams.__Global.StreamReadAll(responseStream);
          }
        finally
          {
            httpClient.OutputStream = null;
            objectRef = responseStream;
            aT.j(ref objectRef);
            responseStream = (MemoryStream)objectRef;
          }
      }
      finally
      {
        objectRef = httpClient;
        aT.j(ref objectRef);
        httpClient = (SBHTTPSClient.TElHTTPSClient)objectRef;
      }
    }

    protected byte[] RequestTrustedTimestamp(byte[] request)
    {
      lT client = null;
      Int32 failureInfo = 0;
      Int32 serverResult = 0;
      if (SBStrUtils.__Global.StringStartsWith(timestampServer, "http://", true) || SBStrUtils.__Global.StringStartsWith(timestampServer, "https://", true) || SBStrUtils.__Global.StringStartsWith(timestampServer, "virtual://", true))
        client = new lT();
      else
        aT.Ed(1048584, "Unsupported timestamp type");
      byte[] response = null;
      try
        {
          client.l(timestampServer, tspHashAlgorithm, hashAlgorithm, 0);
          client.I(new lc(HandleBeforeTimestamp));
          client.OnTimestampNeeded += new SBTSPClient.TSBTimestampNeededEvent(HandleTimestampNeeded);
          client.OnTSPError += new SBTSPClient.TSBTSPErrorEvent(HandleTspError);
          if (certValidator != null)
            U(0, "AuthenticodeSigner.BeforeTrustedTimestamp.Validator", certValidator);
          int status = client.Timestamp(request, ref serverResult, ref failureInfo, ref response);
          if (status != 0)
            aT.T(28311555, "Timestamping failed: 0x{0}", new object[] {aT.xE(status, 5)});
        }
      finally
        {
          object clientRef = client;
          aT.j(ref clientRef);
          client = (lT)clientRef;
        }
      return response;
    }

    /// <summary>
    /// Priority is file first, then inputBytes when no stream is set, then inputStream.
    /// </summary>
    protected Stream OpenInput()
    {
      if (!(aT.a(this.inputFile)))
        {
          return new FileStream(this.inputFile, FileMode.Open, FileAccess.Read, FileShare.Read);
        }
      else if (this.inputStream == null)
        {
          return zq.a(this.inputBytes);
        }
      else
        {
          return this.inputStream;
        }
    }

    /// <summary>
    /// Streams supplied by the caller are left open. Only streams created by OpenInput are passed
    /// to aT.j.
    /// </summary>
    protected void CloseInput(ref Stream stream)
    {
      if ((stream != null) && (stream != this.inputStream))
        {
          Object streamRef = stream;
          aT.j(ref streamRef);
          stream = (Stream)streamRef;
        }
    }

    /// <summary>
    /// FileMode.Create truncates an existing output file, which is why callers open the output only
    /// after all changes are made.
    /// </summary>
    protected Stream CreateOutput()
    {
      if (!(aT.a(this.outputFile)))
        {
          return new System.IO.FileStream(this.outputFile, System.IO.FileMode.Create, System.IO.FileAccess.Write, System.IO.FileShare.Read);
        }
      else if (this.outputStream == null)
        {
          return new System.IO.MemoryStream();
        }
      else
        {
          return this.outputStream;
        }
    }

    protected void CloseOutput(ref System.IO.Stream stream)
    {
      if ((stream != null) && !(ReferenceEquals(stream, this.outputStream)))
        {
          Object streamRef = stream;
          aT.j(ref streamRef);
          stream = (System.IO.Stream)streamRef;
        }
    }

    /// <summary>
    /// If any step fails, the partly built validator is released before the exception is rethrown.
    /// </summary>
    protected void CreateValidator()
    {
      try
        {
          settings.e();
          certValidator = new SBCertValidator.TElX509CertificateValidator();
          settings.v(certValidator);
          settings.U().kJ(certValidator);
        }
      catch (System.Exception)
        {
          ReleaseValidator();
          throw;
        }
    }

    /// <summary>
    /// Detaches the validator from settings.U() before releasing it, then calls settings.kr().
    /// Reset, TimestampSignature, CreateValidator and xC all rely on this order.
    /// </summary>
    protected void ReleaseValidator()
    {
      this.settings.U().kE(this.certValidator);
      System.Object validatorRef = this.certValidator;
      aT.j(ref validatorRef);
      this.certValidator = (SBCertValidator.TElX509CertificateValidator)validatorRef;
      this.settings.kr();
    }

    /// <summary>
    /// Looks up a named setting. settings is asked first, so a name it recognises shadows the local
    /// names below. Numeric values are widened to long before xA converts them.
    /// </summary>
    protected override String EQ(String name)
    {
      if (this.settings.xr(name))
        return this.settings.xO(name);
      else if (aT.EW(name, "BufferSize"))
        return xT().xA((long)this.bufferSize);
      else if (aT.EW(name, "TempPath"))
        return xT().xA(this.tempPath);
      else if (aT.EW(name, "TimestampResponse"))
        return aN.sd.R().xA(this.timestampResponse);
      else if (aT.EW(name, "TspHashAlgorithm"))
        return aN.sd.R().xA(this.tspHashAlgorithm);
      else if (aT.EW(name, "TspReqPolicy"))
        return aN.sd.R().xA(this.tspReqPolicy);
      else if (aT.EW(name, "TspAttemptCount"))
        return xT().xA((long)this.tspAttemptCount);
      else if (aT.EW(name, "AttributeConflictResolution"))
        return xT().xA((long)this.attributeConflictResolution);
      else if (aT.EW(name, "TimestampConflictResolution"))
        return xT().xA((long)this.timestampConflictResolution);
      else if (aT.EW(name, "UsePSS"))
        return xT().xA(this.usePss);
      else
        return base.EQ(name);
    }

    /// <summary>
    /// Mirror of EQ with the same lookup order. TimestampResponse being writable is what lets the
    /// owner answer a TimestampRequest notification.
    /// </summary>
    protected override void S(String name, String value)
    {
      if (settings.xr(name))
        settings.EA(name, value);
      else if (aT.EW(name, "BufferSize"))
        bufferSize = xT().K(value);
      else if (aT.EW(name, "TempPath"))
        tempPath = xT().L(value);
      else if (aT.EW(name, "TimestampResponse"))
        timestampResponse = xT().L(value);
      else if (aT.EW(name, "TspHashAlgorithm"))
        tspHashAlgorithm = xT().L(value);
      else if (aT.EW(name, "TspReqPolicy"))
        tspReqPolicy = xT().L(value);
      else if (aT.EW(name, "TspAttemptCount"))
        tspAttemptCount = xT().K(value);
      else if (aT.EW(name, "AttributeConflictResolution"))
        attributeConflictResolution = xT().K(value);
      else if (aT.EW(name, "TimestampConflictResolution"))
        timestampConflictResolution = xT().K(value);
      else if (aT.EW(name, "UsePSS"))
        usePss = xT().q(value);
      else
        base.S(name, value);
    }

    /// <summary>
    /// Runs Reset after the base, so every field returns to its default and settings is rebuilt
    /// with fresh handlers.
    /// </summary>
    protected override void xN()
    {
      base.xN();
      Reset();
    }

    /// <summary>
    /// settings is nulled so that Reset skips the release of an old settings object.
    /// signingChainSource starts as signingChain, so a Jw call with the component's own list is
    /// ignored.
    /// </summary>
    public JUN(Object owner, Object parameter) : base(owner, parameter)
    {
      if (owner is IAuthenticodeSignerEvents) this.owner = (owner as IAuthenticodeSignerEvents);
      settings = null;
      signingCertificate = null;
      signingChain = new JJN();
      signingChainSource = signingChain;
      externalCrypto = new Jfe();
      signedAttributes = new br();
      unsignedAttributes = new br();
      Reset();
      Jfd.e().X();
    }

    /// <summary>
    /// The validator is released before settings because ReleaseValidator goes through
    /// settings.U(). Each owned object is passed through aT.j and the result is stored back.
    /// </summary>
    public override void xC()
    {
      ReleaseValidator();
      Object objectRef = signedAttributes;
      aT.j(ref objectRef);
      signedAttributes = (br)objectRef;
      objectRef = unsignedAttributes;
      aT.j(ref objectRef);
      unsignedAttributes = (br)objectRef;
      objectRef = signingCertificate;
      aT.j(ref objectRef);
      signingCertificate = (JJP)objectRef;
      objectRef = signingChain;
      aT.j(ref objectRef);
      signingChain = (JJN)objectRef;
      objectRef = externalCrypto;
      aT.j(ref objectRef);
      externalCrypto = (Jfe)objectRef;
      objectRef = settings;
      aT.j(ref objectRef);
      settings = (Yq)objectRef;
      base.xC();
    }

    public override aN.sd xT()
    {
      return JUN.ss.J;
    }

    /// <summary>
    /// Adds one attribute to the signed or unsigned list and returns the result of h. The OID text
    /// is checked only later, when an operation runs CheckSignedAttributes or
    /// CheckUnsignedAttributes.
    /// </summary>
    public Int32 s(String oid, Byte[] value, Boolean signed)
    {
      Int32 result = 0;
      bi attribute = new bi();
      try
        {
          attribute.e(oid);
          attribute.s(value);
          if (signed)
            {
              result = this.signedAttributes.h(attribute);
            }
          else
            {
              result = this.unsignedAttributes.h(attribute);
            }
        }
      catch (System.Exception)
        {
          Object attributeRef = attribute;
          aT.j(ref attributeRef);
          attribute = (bi)attributeRef;
          throw;
        }
      return result;
    }

    public String n(String value)
    {
      aT.j();
      String result = null;
      return result;
    }

    /// <summary>
    /// Signs with the local certificate through SignInternal.
    /// </summary>
    public void X()
    {
      SignInternal(false);
    }

    public String R()
    {
      aT.j();
      String result = null;
      return result;
    }

    public void R(String value)
    {
      aT.j();
    }

    /// <summary>
    /// Signs with RemoteSigningMode on. The manager's OnRemoteSign reaches the owner's ExternalSign
    /// through HandleRemoteSign and SignHashExternally.
    /// </summary>
    public void w()
    {
      SignInternal(true);
    }

    /// <summary>
    /// Adds timestamps to signatures already in the file without re-signing. It requires a
    /// timestamp server, an input that Open reports as signed, and a signatureIndex below
    /// SignatureCount. Attribute lists are not checked here.
    /// </summary>
    public void b()
    {
      Stream input = null;
      Stream output = null;
      Boolean signed = false;
      if (aT.a(timestampServer))
        {
          aT.Ed(1048578, "No timestamp server specified");
        }
      CheckInput();
      CheckOutput();
      input = OpenInput();
      try
        {
          SBAuthenticode.TTalveLixManager manager = new SBAuthenticode.TTalveLixManager();
          try
            {
              manager.BufferSize = bufferSize;
              try
                {
                  signed = manager.Open(input);
                }
              catch (Exception ex)
                {
                  zq.kW(ex);
                }
              U(0, "AuthenticodeSigner.AfterOpen.Manager", manager);
              if (!(signed))
                {
                  aT.Ed(28311580, "The file is not signed");
                }
              // A negative index passes this check and selects every signature.
              if (signatureIndex >= manager.SignatureCount)
                {
                  aT.Ed(1048578, "Signature index is out of bounds");
                }
              if (!(ConfirmStart((int)(manager.SpecifiedChecksum), (int)(manager.ActualChecksum), signed)))
                {
                  return;
                }
              try
                {
                  if (!(signatureIndex < 0))
                    {
                      TimestampSignatureAt(manager, signatureIndex);
                    }
                  else
                    {
                      Int32 last = manager.SignatureCount - 1;
                      for (Int32 index = 0; index <= last; index++)
                        {
                          TimestampSignatureAt(manager, index);
                        }
                    }
                }
              catch (Exception ex)
                {
                  zq.kW(ex);
                }
              output = CreateOutput();
              try
                {
                  U(0, "AuthenticodeSigner.BeforeSave.Manager", manager);
                  try
                    {
                      manager.Save(output);
                    }
                  catch (Exception ex)
                    {
                      zq.kW(ex);
                    }
                  if (aT.a(outputFile) && outputStream == null)
                    {
                      outputBytes = zq.j(output);
                    }
                }
              finally
                {
                  CloseOutput(ref output);
                }
            }
          finally
            {
              Object managerRef = manager;
              aT.j(ref managerRef);
              manager = (SBAuthenticode.TTalveLixManager)managerRef;
            }
        }
      finally
        {
          CloseInput(ref input);
        }
    }

    /// <summary>
    /// Adds the configured unsigned attributes to existing signatures and saves the file. It has
    /// the same preconditions as b, apart from the timestamp server.
    /// </summary>
    public void lp()
    {
      Stream input = null;
      Stream output = null;
      Boolean signed = false;
      CheckInput();
      CheckOutput();
      CheckUnsignedAttributes();
      input = OpenInput();
      try
        {
          SBAuthenticode.TTalveLixManager manager = new SBAuthenticode.TTalveLixManager();
          try
            {
              manager.OnRemoteSign += new SBAuthenticode.TSBAuthenticodeRemoteSignEvent(HandleRemoteSign);
              manager.BufferSize = bufferSize;
              try
                {
                  signed = manager.Open(input);
                }
              catch (Exception ex)
                {
                  zq.kW(ex);
                }
              U(0, "AuthenticodeSigner.AfterOpen.Manager", manager);
              if (!(signed))
                {
                  aT.Ed(28311580, "The file is not signed");
                }
              if (signatureIndex >= manager.SignatureCount)
                {
                  aT.Ed(1048578, "Signature index is out of bounds");
                }
              if (!(ConfirmStart((int)(manager.SpecifiedChecksum), (int)(manager.ActualChecksum), signed)))
                {
                  return;
                }
              SBAuthenticode.TTalveLixSignature signature = null;
              if (!(signatureIndex < 0))
                {
                  signature = manager[signatureIndex];
                  // The index passed here is 0 or more, so attributeConflictResolution applies. An
                  // empty configured list clears each processed signature's unsigned attributes.
                  ApplyUnsignedAttributes(signatureIndex, signature.UnsignedAttributes);
                }
              else
                {
                  Int32 last = manager.SignatureCount - 1;
                  for (Int32 index = 0; index <= last; index++)
                    {
                      signature = manager[index];
                      ApplyUnsignedAttributes(index, signature.UnsignedAttributes);
                    }
                }
              output = CreateOutput();
              try
                {
                  U(0, "AuthenticodeSigner.BeforeSave.Manager", manager);
                  try
                    {
                      manager.Save(output);
                    }
                  catch (Exception ex)
                    {
                      zq.kW(ex);
                    }
                  if (aT.a(outputFile) && outputStream == null)
                    {
                      outputBytes = zq.j(output);
                    }
                }
              finally
                {
                  CloseOutput(ref output);
                }
            }
          finally
            {
              Object managerRef = manager;
              aT.j(ref managerRef);
              manager = (SBAuthenticode.TTalveLixManager)managerRef;
            }
        }
      finally
        {
          CloseInput(ref input);
        }
    }

    /// <summary>
    /// This getter and the other settings pass-throughs return members of the current settings
    /// object. Reset and xN replace that object, so references taken before a reset belong to the
    /// old one.
    /// </summary>
    public JJN ll()
    {
      return this.settings.M();
    }

    /// <summary>
    /// The signing time is formatted with aT.U. Setter f parses text back with aT.e.
    /// </summary>
    public String le()
    {
      return aT.U(this.signingTime);
    }

    public String lk()
    {
      return this.hashAlgorithm;
    }

    public Byte[] lo()
    {
      return this.inputBytes;
    }

    public String lI()
    {
      return this.inputFile;
    }

    public System.IO.Stream lj()
    {
      return this.inputStream;
    }

    public JJN lS()
    {
      return this.settings.c();
    }

    public JJc lq()
    {
      return ((JfJ)this.settings).L();
    }

    public JJq ld()
    {
      return this.settings.X();
    }

    public Byte[] ly()
    {
      return this.outputBytes;
    }

    public String lC()
    {
      return this.outputFile;
    }

    public System.IO.Stream lN()
    {
      return this.outputStream;
    }

    public Boolean lh()
    {
      return this.removeExistingSignatures;
    }

    public String lV()
    {
      return this.signatureDescription;
    }

    public Int32 lM()
    {
      return this.signatureIndex;
    }

    public String lu()
    {
      return this.signatureUrl;
    }

    public br lG()
    {
      return this.signedAttributes;
    }

    public JJP la()
    {
      return this.signingCertificate;
    }

    public JJN lX()
    {
      return this.signingChain;
    }

    public Int32 lR()
    {
      return this.statementType;
    }

    public String lT()
    {
      return this.timestampServer;
    }

    public Int32 lw()
    {
      return this.timestampType;
    }

    public JJN lb()
    {
      return this.settings.j();
    }

    public br lF()
    {
      return this.unsignedAttributes;
    }

    public XM lZ()
    {
      return this.settings.ks();
    }

    public Xq ep()
    {
      return this.settings.ke();
    }

    public Xa el()
    {
      return this.settings.ki();
    }

    public JJN ee()
    {
      return this.settings.f();
    }

    public JJN ek()
    {
      return this.settings.n();
    }

    public Boolean eo()
    {
      return this.settings.kf();
    }

    public Boolean eI()
    {
      return this.settings.v();
    }

    public Int32 ej()
    {
      return this.settings.h();
    }

    public String eS()
    {
      return this.settings.kU();
    }

    public Jfe eq()
    {
      return this.externalCrypto;
    }

    public String ed()
    {
      return this.customValue;
    }

    public void v(JJN value)
    {
      this.settings.s(value);
    }

    public void f(String value)
    {
      this.signingTime = aT.e(value);
    }

    /// <summary>
    /// Restores "SHA256" when aT.a(value) holds. A name is rejected when JfV.kj returns 32767 or
    /// when it has no Authenticode digest mapping. The text is stored as given.
    /// </summary>
    public void e(String value)
    {
      if (aT.a(value))
        {
          hashAlgorithm = "SHA256";
          return;
        }

      Int32 algorithm = JfV.kj(value);
      if (algorithm == 32767)
        aT.Ed(1048580, "Unsupported hash algorithm");
      if ((int)SBAuthenticode.__Global.GetAuthenticodeDigestAlgorithm(algorithm) == 0)
        aT.Ed(1048580, "Unsupported hash algorithm");
      hashAlgorithm = value;
    }

    public void c(byte[] value)
    {
      inputBytes = aT.qd(value);
    }

    public void z(String value)
    {
      inputFile = value;
    }

    public void JL(System.IO.Stream value)
    {
      inputStream = value;
    }

    public void JJ(JJN value)
    {
      ((JfJ)this.settings).R(value);
    }

    public void JS(JJc value)
    {
      this.settings.Y(value);
    }

    public void Jq(JJq value)
    {
      this.settings.o(value);
    }

    public void JI(String value)
    {
      outputFile = value;
    }

    public void JY(System.IO.Stream value)
    {
      outputStream = value;
    }

    public void JT(Boolean value)
    {
      removeExistingSignatures = value;
    }

    public void Jb(String value)
    {
      this.signatureDescription = value;
    }

    public void JO(Int32 value)
    {
      signatureIndex = value;
    }

    public void JK(String value)
    {
      signatureUrl = value;
    }

    /// <summary>
    /// Passing the current object does nothing. Otherwise the old certificate is released and, when
    /// zq.ka(value) holds, the component keeps its own JJP cloned from the caller's certificate.
    /// </summary>
    public void Ja(JJP value)
    {
      if (ReferenceEquals(this.signingCertificate, value))
        return;
      Object certificateRef = this.signingCertificate;
      aT.j(ref certificateRef);
      this.signingCertificate = (JJP)certificateRef;
      if (zq.ka(value))
        {
          this.signingCertificate = new JJP();
          value.sT().Clone(this.signingCertificate.sT(), true);
        }
    }

    /// <summary>
    /// The chain is copied into signingChain with Ep rather than stored by reference. An external
    /// list is copied again each time it is passed. Once cleared, signingChainSource is null, so a
    /// second null call is ignored.
    /// </summary>
    public void Jw(JJN value)
    {
      if (!(ReferenceEquals(value, this.signingChainSource)))
        {
          if (zq.ka(value))
            {
              this.signingChain.Ep(value);
              this.signingChainSource = this.signingChain;
            }
          else
            {
              this.signingChain.Clear();
              this.signingChainSource = null;
            }
        }
    }

    /// <summary>
    /// Only 1 and 2 pass the check before the value is stored.
    /// </summary>
    public void Jd(Int32 value)
    {
      if ((value != 1) && (value != 2))
        {
          aT.Ed(1048580, "Cannot sign the binary with this statement type");
        }
      statementType = value;
    }

    public void Ju(String value)
    {
      timestampServer = value;
    }

    /// <summary>
    /// Only 1 (legacy HTTP POST) and 2 (TSP client) pass the check before the value is stored.
    /// </summary>
    public void JG(Int32 value)
    {
      if ((value != 1) && (value != 2))
        {
          aT.Ed(1048580, "Cannot timestamp the binary with this timestamp type");
        }
      timestampType = value;
    }

    public void Jn(JJN value)
    {
      this.settings.P(value);
    }

    public void JH(Boolean value)
    {
      this.settings.UU(value);
    }

    public void Jp(Boolean value)
    {
      this.settings.UJ(value);
    }

    public void Jm(Int32 value)
    {
      this.settings.z(value);
    }

    public void JR(JJN value)
    {
      this.settings.I(value);
    }

    public void Jv(String value)
    {
      customValue = value;
    }
  }
}
