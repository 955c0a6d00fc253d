using System;


namespace braranex {
internal sealed class OUA : Lq {

  /// <summary>
  /// Token, signer, recipient and log events reach the owner only when it is an OOi; otherwise
  /// eventSink stays null and every Fire and Notify call skips the event. xml parses received or
  /// built envelopes, and writer emits the outgoing envelope text.
  /// </summary>
  public OUA(object owner, object context) : base(context) {
    if (owner is OOi) {
      this.eventSink = (OOi)owner;
    }
    xml = new Mb(owner, context);
    writer = new MH(owner, context);
    writer.n("");
    writer.Q("");
  }

  /// <summary>
  /// Passed unchanged as the last argument of OUM.e when the signer and recipient KeyInfo elements
  /// are built.
  /// </summary>
  public void v(bool value) {
    referenceOption = value;
  }

  /// <summary>
  /// When false, BuildEnvelope replaces each inclusive namespace prefix list it would emit with an
  /// empty string.
  /// </summary>
  public void k(bool value) {
    includePrefixList = value;
  }

  /// <summary>
  /// A value of 1 makes BuildEnvelope embed the signing certificate as a BinarySecurityToken and
  /// point KeyInfo at its id; the value is also handed to OUM.e to choose the KeyInfo form.
  /// </summary>
  public int R() {
    return signerReferenceType;
  }

  public void c(int value) {
    signerReferenceType = value;
  }

  public int d() {
    return recipientReferenceType;
  }

  /// <summary>
  /// Same rule as signerReferenceType, applied to the recipient certificate in the EncryptedKey
  /// KeyInfo.
  /// </summary>
  public void P(int value) {
    recipientReferenceType = value;
  }

  public pA n() {
    return decryptionCertificate;
  }

  /// <summary>
  /// Certificate that DecryptData uses to decrypt EncryptedKey values; GetSigningCertificate also
  /// falls back to it for signing unless a() is true.
  /// </summary>
  public void j(pA certificate) {
    decryptionCertificate = certificate;
  }

  public pA t() {
    return verificationCertificate;
  }

  /// <summary>
  /// Certificate checked against SignedInfo in VerifySignature; NotifySigner fills it from a
  /// referenced BinarySecurityToken while it is still null.
  /// </summary>
  public void g(pA certificate) {
    verificationCertificate = certificate;
  }

  /// <summary>
  /// BuildEnvelope encrypts the session key for the first certificate in this list only; a null or
  /// empty list turns encryption off.
  /// </summary>
  public void n(fL certificates) {
    recipientCertificates = certificates;
  }

  public void X(string algorithm) {
    bool skip = !algorithm.StartsWith("http://");
    if (!skip) {
      encryptionAlgorithm = algorithm;
      return;
    }
    string name = algorithm.ToUpper();
    name = Mq.Y(name);
    // Each test sets skip when the name matches none of the group's aliases, so the else chain
    // moves on to the next group.
    skip = !name.Equals("AESCBC128") && !name.Equals("AES") && !name.Equals("2.16.840.1.101.3.4.1.2");
    if (!skip) {
      name = "http://www.w3.org/2001/04/xmlenc#aes128-cbc";
    } else {
      skip = !name.Equals("AESCBC192") && !name.Equals("2.16.840.1.101.3.4.1.22");
      if (!skip) {
        name = "http://www.w3.org/2001/04/xmlenc#aes192-cbc";
      } else {
        skip = !name.Equals("AESCBC256") && !name.Equals("2.16.840.1.101.3.4.1.42");
        if (!skip) {
          name = "http://www.w3.org/2001/04/xmlenc#aes256-cbc";
        } else {
          skip = !name.Equals("3DES");
          if (!skip) {
            name = "http://www.w3.org/2001/04/xmlenc#tripledes-cbc";
          } else {
            skip = !name.Equals("DES");
            if (!skip) {
              name = "http://www.w3.org/2001/04/xmlenc#des-cbc";
            } else {
              skip = !name.Equals("AESGCM128") && !name.Equals("AES128GCM") && !name.Equals("2.16.840.1.101.3.4.1.6");
              if (!skip) {
                name = "http://www.w3.org/2009/xmlenc11#aes128-gcm";
              } else {
                skip = !name.Equals("AESGCM192") && !name.Equals("AES192GCM") && !name.Equals("2.16.840.1.101.3.4.1.26");
                if (!skip) {
                  name = "http://www.w3.org/2009/xmlenc11#aes192-gcm";
                } else {
                  skip = !name.Equals("AESGCM256") && !name.Equals("AES256GCM") && !name.Equals("2.16.840.1.101.3.4.1.46");
                  if (!skip) {
                    name = "http://www.w3.org/2009/xmlenc11#aes256-gcm";
                  } else {
                    // A name that matches no group falls back to the tripledes-cbc URI instead of
                    // raising an error.
                    name = "http://www.w3.org/2001/04/xmlenc#tripledes-cbc";
                  }
                }
              }
            }
          }
        }
      }
    }
    encryptionAlgorithm = name;
  }

  public void M(string algorithm) {
    // Short name that Okb.e maps to the OAEP digest value used when the session key is encrypted.
    oaepDigestAlgorithm = algorithm;
  }

  public void h(string value) {
    oaepParams = value;
  }

  public void F(string algorithm) {
    mgfAlgorithm = algorithm;
  }

  public bool a() {
    return noCertificateFallback;
  }

  /// <summary>
  /// When true, a missing signing certificate is not replaced by the decryption certificate in
  /// GetSigningCertificate.
  /// </summary>
  public void vs(bool value) {
    noCertificateFallback = value;
  }

  /// <summary>
  /// The nested negations reduce to: accept the value if Mq.Wa matches it against any one of the
  /// three RSA key transport URIs. Otherwise Fail throws, so keyEncryptionAlgorithm is assigned
  /// only for an accepted value.
  /// </summary>
  public void vv(string algorithm) {
    if (!(!(!Mq.Wa(algorithm, "http://www.w3.org/2001/04/xmlenc#rsa-1_5") && !Mq.Wa(algorithm, "http://www.w3.org/2001/04/xmlenc#rsa-oaep-mgf1p")) ? true : Mq.Wa(algorithm, "http://www.w3.org/2009/xmlenc11#rsa-oaep"))) {
      Fail(1235, "Invalid KeyEncryptionAlgorithm: " + algorithm);
    }
    keyEncryptionAlgorithm = algorithm;
  }

  public void vA(fs stream) {
    // Source stream that j reads.
    this.inputStream = stream;
  }

  public void vk(fs stream) {
    // Destination stream that Cn writes the multipart message to.
    this.outputStream = stream;
  }

  protected internal override string BA(My value) {
    return base.BA(value);
  }

  /// <summary>
  /// Attachment parts in stream or insertion order; the root part is held separately in rootPart.
  /// </summary>
  public fL Y() {
    return this.parts;
  }

  public string X() {
    return this.boundary.h();
  }

  /// <summary>
  /// Substring filter that vO tests case-insensitively; any filter containing all enables every
  /// trace category.
  /// </summary>
  public void vr(string filter) {
    logFilter = filter;
  }

  /// <summary>
  /// Returns the instance to its starting state so it can handle another message. Each attachment
  /// and the root part is disposed through w before being dropped, buffers and parsed state are
  /// emptied, and the token and key lists are cleared. Algorithms, certificates, prefixes and the
  /// other settings not named here keep their values, and encryptBody ends up false even though a
  /// new instance starts with true.
  /// </summary>
  public void I() {
    resetState = 0;
    for (int index = 0; index < this.parts.e(); index++) {
      ((OUp)this.parts.d(index)).w();
    }
    this.parts.Clear();
    if (rootPart != null) {
      rootPart.w();
      rootPart = null;
    }
    // An empty partHeaders makes the next j read the first line of the stream as headers instead
    // of using a Content-Type from vc.
    partHeaders = Lq.tm;
    soapContent.w();
    this.inputStream = null;
    partReader = null;
    this.outputStream = null;
    contentType.w();
    startId.w();
    this.boundary.w();
    headerContent.w();
    headerId.w();
    encryptHeader = false;
    bodyContent.w();
    encryptBody = false;
    securityPath.w();
    usernameTokenPath.w();
    encryptedKeyIds.Clear();
    encryptedKeyPaths.Clear();
    decryptedKeys.Clear();
    tokenIds.Clear();
    tokenValueTypes.Clear();
    tokenValues.Clear();
    xml.mH();
    logLevel = 1;
    logFilter = "all";
    decrypted = false;
    verified = false;
    userName = "";
    role = "";
    inclusivePrefixes = "";
    useUsernameToken = false;
    useNonce = true;
    wssePrefix = "wsse";
    wsuPrefix = "wsu";
    extraBuffer.w();
    signerReferenceType = 0;
    recipientReferenceType = 0;
    includePrefixList = true;
  }

  public string w() {
    return soapContent.h();
  }

  public fL F() {
    return this.parts;
  }

  /// <summary>
  /// With a null log, vO returns false, which disables every trace output and the .log file.
  /// </summary>
  public void vy(ORH log) {
    traceLog = log;
  }

  /// <summary>
  /// Parses a MIME Content-Type value. Its bytes also stay in partHeaders, so a later j uses them
  /// instead of reading a header line. The temporary OUp only splits the value into parameters and
  /// is disposed in the finally block, even when parsing throws.
  /// </summary>
  public void vc(string header) {
    contentType.d(header);
    partHeaders = contentType.Y();
    OUp part = null;
    try {
      try {
        part = new OUp();
        part.j(this.tempPath.h());
      } catch (System.IO.IOException ex) {
        this.Fail(1224, ex);
      }
      X(part, partHeaders, ue);
      dk headerText = new dk();
      part.oC(headerText);
      // Only the start and boundary parameters are kept; any other parameter is ignored.
      fL parameters = sA.a(headerText.h());
      for (int index = 0; index < parameters.e(); index++) {
        sA parameter = (sA)parameters.g(index);
        bool skip = !parameter.I("start");
        if (!skip) {
          // The start value is unquoted and, if it is wrapped in angle brackets, the first and
          // last characters are cut, so start="<root.1>" leaves root.1 in startId.
          startId.d(Aq.c(parameter.e()));
          skip = !startId.S("<") || !startId.j(">");
          if (!skip) {
            startId.L(1);
            startId.eQ(startId.Q() - 1);
          }
          continue;
        }
        skip = !parameter.I("boundary");
        if (!skip) {
          // The boundary is stored without the leading --; j, a, vW and Cn each build the
          // delimiter as -- plus this value.
          this.boundary.d(parameter.e());
        }
      }
    } finally {
      if (part != null) {
        part.w();
      }
    }
  }

  /// <summary>
  /// Reads the incoming message into soapContent and parses it, choosing from partHeaders and
  /// boundary among three shapes: raw XML, a single non-MIME body or a multipart message.
  /// Afterwards it records the SOAP version, the UsernameToken and Security paths, and the header
  /// and body content for CC.
  /// </summary>
  public void j() {
    fs input = this.inputStream;
    bool skip = !this.vO("Incoming");
    if (!skip) {
      input = new iL(input, traceLog, ".in", contentType.h());
    }
    // partReader is kept in a field because vW and a continue reading attachments from the same
    // position after j returns.
    partReader = new AW(input, Lq.r);
    AW reader = partReader;
    // Without a prior vc call, the first line of the stream is read and Lq.i appended to serve as
    // the headers.
    skip = !(partHeaders.Length == 0);
    if (!skip) {
      bk headerBytes = new bk();
      headerBytes.c(reader.j());
      headerBytes.M(Lq.i);
      partHeaders = headerBytes.k();
    }
    // A first byte of 60, the character <, means the data is already XML rather than MIME headers,
    // so partHeaders itself becomes the SOAP content.
    skip = !(partHeaders[0] == 60);
    if (!skip) {
      soapContent.M(partHeaders);
    } else {
      // With no boundary the body is one part: the delimiter is cleared and the rest of the stream
      // is appended to soapContent in 1024-byte chunks until Bp returns zero or less.
      skip = !(this.boundary.Q() == 0);
      if (!skip) {
        reader.h(false);
        reader.L(Lq.tm);
        byte[] buffer = new byte[1024];
        while (true) {
          try {
            int count = reader.Bp(buffer);
            skip = count > 0;
            if (!skip) {
              break;
            }
            soapContent.D(buffer, count);
          } catch (System.IO.IOException ex) {
            this.Fail(1224, ex);
          }
        }
        this.LogInfo("Read Only one part:");
        this.LogInfo(soapContent.h());
      } else {
        // Multipart case: the reader stops at each --boundary delimiter, and the root part is the
        // one whose content id equals the start parameter. vW finds it and may read and store
        // attachment parts that come before it.
        reader.h(true);
        reader.L(Mq.EJ("--" + this.boundary.h()));
        reader.t(ue);
        rootPart = this.vW(startId.h());
        skip = !(rootPart == null);
        if (!skip) {
          Fail(1225, "Cannot find body part.");
        }
        // vW can return a part whose headers are read but whose content is not; n() false means
        // its body still has to be drained up to the next delimiter.
        skip = rootPart.n();
        if (!skip) {
          try {
            a(rootPart, partReader, this.boundary);
          } catch (System.IO.IOException ex) {
            this.Fail(1224, ex);
          }
        }
        try {
          rootPart.I(soapContent);
        } catch (System.IO.IOException ex) {
          this.Fail(1224, ex);
        }
      }
    }
    // The parser is reset before each parse so nodes from an earlier message do not remain; any
    // parse error becomes code 1226.
    xml.mH();
    xml.dU(true);
    try {
      xml.dw(soapContent.h());
    } catch (System.Exception ex) {
      this.Fail(1226, ex);
    }
    // dB tests whether the path exists, so a message without an Envelope Header is rejected with
    // 1226 before any Security lookup.
    skip = xml.dB("/Envelope/Header");
    if (!skip) {
      Fail(1226, "Invalid SOAP document.");
    }
    xml.dx("/Envelope");
    // The SOAP version comes from the namespace bound to the Envelope's prefix: the SOAP 1.1
    // envelope namespace gives 1 and any other gives 2. With no prefix, soapVersion keeps its
    // earlier value.
    string envelopeNamePrefix = xml.HO();
    skip = Mq.ED(envelopeNamePrefix);
    if (!skip) {
      for (int index = 0; index < xml.HH().e(); index++) {
        Mx declaration = (Mx)xml.HH().d(index);
        skip = !declaration.M().Equals(envelopeNamePrefix);
        if (!skip) {
          skip = !declaration.c().Equals("http://schemas.xmlsoap.org/soap/envelope/");
          if (!skip) {
            soapVersion = 1;
          } else {
            soapVersion = 2;
          }
          break;
        }
      }
    }
    xml.dx("/Envelope/Header");
    // SOAP 1.1 names the targeting attribute actor and other versions name it role; the path
    // filters below use that name.
    string roleAttribute = soapVersion == 1 ? "actor" : "role";
    securityPath.w();
    usernameTokenPath.w();
    // A Security element whose role or actor attribute equals the configured role is remembered as
    // the place to look for a UsernameToken.
    skip = role.Length <= 0;
    if (!skip) {
      string rolePath = "/Envelope/Header/Security[@" + roleAttribute + "=\"" + role + "\"]";
      skip = !xml.dB(rolePath);
      if (!skip) {
        usernameTokenPath.d(rolePath);
      }
    }
    // Otherwise the first Security/UsernameToken under the header is located, and the stored path
    // is the one derived from that node through d().c(); VerifyUsernameToken then looks there for
    // a UsernameToken child.
    skip = usernameTokenPath.Q() > 0;
    if (!skip) {
      string tokenPath = "/Envelope/Header/Security/UsernameToken";
      skip = !xml.dB(tokenPath);
      if (!skip) {
        usernameTokenPath.d(xml.dH(tokenPath).d().c());
      }
    }
    // A non-empty actor selects the Security element to process by attribute value; otherwise the
    // header children are scanned.
    skip = actor.Q() <= 0;
    if (!skip) {
      string actorPath = "/Envelope/Header/Security[@" + roleAttribute + "=\"" + actor.h() + "\"]";
      skip = !xml.dB(actorPath);
      if (!skip) {
        securityPath.d(actorPath);
      }
    }
    else {
      // The chosen Security element is the first one with no UsernameToken child and no role or
      // actor attribute. securityCount counts only Security siblings, so it gives the 1-based
      // index: children [Security holding a UsernameToken, Timestamp, Security] yield
      // /Envelope/Header/Security[2].
      string headerPath = "/Envelope/Header";
      xml.dx(headerPath);
      fL children = xml.HT();
      int securityCount = 0;
      bool found = false;
      for (int index = 0; index < children.e(); index++) {
        Mg child = (Mg)children.d(index);
        skip = !child.Y("Security");
        if (!skip) {
          securityCount++;
          skip = found;
          if (!skip) {
            bool hasUsernameToken = !(child.t("UsernameToken") == null);
            skip = hasUsernameToken;
            if (!skip) {
              string roleValue = null;
              for (int attributeIndex = 0; attributeIndex < child.R.e(); attributeIndex++) {
                Mt attribute = (Mt)child.R.d(attributeIndex);
                skip = !attribute.F(roleAttribute);
                if (!skip) {
                  roleValue = attribute.Q();
                  break;
                }
              }
              skip = !Mq.ED(roleValue);
              if (!skip) {
                found = true;
                headerPath = headerPath + "/Security[" + securityCount + "]";
                securityPath.d(headerPath);
              }
            }
          }
        }
        else {
          // Each non-Security child overwrites headerContent and headerId, so the values kept come
          // from the last such child seen before the loop stops.
          headerContent.d(xml.e(child.asn, child.m));
          headerId.d(OUM.j(child, "Id", "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd"));
        }
        // The scan stops once both a Security element and some header content have been found; if
        // either is missing, it runs through every child.
        skip = !found || !(headerContent.Q() > 0);
        if (!skip) {
          break;
        }
      }
    }
    xml.dx("/Envelope/Body");
    bodyContent.d(xml.Hx());
    skip = !this.vO("IncomingMessage");
    if (!skip) {
      // The full received envelope is traced under .ieb when the IncomingMessage category is
      // enabled.
      traceLog.t(".ieb", soapContent.h());
    }
  }

  /// <summary>
  /// Copies one MIME part body from reader into part, stopping at the next --boundary delimiter,
  /// then marks the part complete with on(true). A chunk ending in bytes 13 and 10 (CR LF) is
  /// written without them, and Lq.i is written before the next chunk only if one follows, so the
  /// line break just before the delimiter is dropped. For example, chunks "ab\r\n" then "cd" are
  /// written as ab, Lq.i, cd; read errors propagate, and callers turn IOException into 1224.
  /// </summary>
  public static bool a(OUp part, AW reader, dk boundaryText) {
    reader.h(false);
    reader.L(Lq.r);
    reader.h(true);
    reader.L(Mq.EJ("--" + boundaryText.h()));
    byte[] buffer = new byte[4096];
    byte[] pending = null;
    while (true) {
      int count = reader.Bp(buffer);
      bool skip = count > 0;
      if (!skip) {
        break;
      }
      skip = pending == null;
      if (!skip) {
        part.h(pending, 0, pending.Length);
        pending = null;
      }
      skip = !(count > 1 && buffer[count - 2] == 13) || !(buffer[count - 1] == 10);
      if (!skip) {
        pending = Lq.i;
        count -= 2;
      }
      part.h(buffer, 0, count);
    }
    part.on(true);
    return true;
  }

  private bool HasPreamble() {
    return false;
  }

  /// <summary>
  /// Returns the certificate set through vB; when that is null and a() is false, the decryption
  /// certificate from j is used instead, so one certificate can serve both roles. The result can
  /// still be null, which BuildEnvelope treats as sending no signature.
  /// </summary>
  private pA GetSigningCertificate() {
    pA certificate = this.Cd();
    if (!(certificate != null ? true : this.a())) {
      certificate = n();
    }
    return certificate;
  }

  /// <summary>
  /// Reads what follows a boundary delimiter to decide whether another part starts. A line
  /// beginning with -- is the closing delimiter and returns false. A line beginning with Lq.i has
  /// its bytes from offset 2 onward, plus Lq.i, stored in partHeaders; any other line leaves
  /// partHeaders empty, and the result is true only when partHeaders is non-empty.
  /// </summary>
  private bool ReadNextPartHeaders() {
    AW reader = partReader;
    reader.h(false);
    reader.L(Lq.r);
    byte[] line = reader.j();
    bool skip = line.Length != 0 || !HasPreamble();
    if (!skip) {
      line = reader.j();
      skip = line.Length <= 0 || bk.d(line, Mq.EJ("--"));
      if (!skip) {
        skip = bk.d(line, Lq.i);
        if (!skip) {
          bk joined = new bk(Lq.i);
          joined.M(line);
          line = joined.k();
        }
      }
    }
    skip = !bk.d(line, Mq.EJ("--"));
    if (!skip) {
      return false;
    }
    else {
      skip = !bk.d(line, Lq.i);
      if (!skip) {
        bk headers = new bk();
        headers.Q(line, 2, line.Length - 2);
        headers.M(Lq.i);
        partHeaders = headers.k();
      }
      else {
        partHeaders = Lq.tm;
      }
      return partHeaders.Length > 0;
    }
  }

  /// <summary>
  /// Decodes the header bytes with codec, splits them into fields through Aq.j, decodes each field
  /// value with codec.w and installs the resulting header set on part. It returns true unless a
  /// called method throws.
  /// </summary>
  public static bool X(OUp part, byte[] headers, MC codec) {
    string text = codec.n(headers);
    fL fields = new fL();
    Aq.j(fields, text);
    for (int index = 0; index < fields.e(); index++) {
      ss field = (ss)fields.g(index);
      field.w(codec.w(field.d()));
    }
    sk headerSet = new sk();
    headerSet.k(fields, true, false);
    part.oF(headerSet);
    return true;
  }

  /// <summary>
  /// Checks one ds:Signature: first the signature over the canonicalized SignedInfo with the
  /// verification certificate, then the digest of every Reference. A bad signature gives 1227, a
  /// digest mismatch 1229, an unknown URI scheme 1228 and a missing attachment 1225.
  /// </summary>
  private void VerifySignature(Mg signature, string signaturePath) {
    Mg canonicalization = OUM.F(signature, "CanonicalizationMethod", "http://www.w3.org/2000/09/xmldsig#");
    string transform = OUM.F(canonicalization, "Algorithm");
    string signatureMethod = OUM.S(signature, "SignatureMethod", "http://www.w3.org/2000/09/xmldsig#", "Algorithm");
    string signatureValue = OUM.b(signature, "SignatureValue", "http://www.w3.org/2000/09/xmldsig#");
    string prefixList = OUM.S(canonicalization, "InclusiveNamespaces", "http://www.w3.org/2001/10/xml-exc-c14n#", "PrefixList");
    Mg keyInfo = OUM.F(signature, "KeyInfo", "http://www.w3.org/2000/09/xmldsig#");
    // NotifySigner runs before the signature check so a certificate from a referenced
    // BinarySecurityToken is already in place when t() is read.
    this.NotifySigner(keyInfo);
    // An empty signature method makes TransformSignature return the canonical SignedInfo text
    // rather than signing it, which is the input the check needs.
    string signedInfo = this.TransformSignature(transform, prefixList, signaturePath, "", (pA)null);
    try {
      OUM.Q(signedInfo, this.t(), signatureMethod, signatureValue);
    } catch (System.Exception ex) {
      this.Fail(1227, ex);
    }
    Mg envelope = xml.dH("/Envelope");
    fL references = OUM.k(signature, "Reference", "http://www.w3.org/2000/09/xmldsig#");
    for (int index = 0; index < references.e(); index++) {
      Mg reference = (Mg)references.d(index);
      string uri = OUM.F(reference, "URI");
      this.LogDebug("Verify ref uri=" + uri);
      string digestMethod = OUM.S(reference, "DigestMethod", "http://www.w3.org/2000/09/xmldsig#", "Algorithm");
      string expectedDigest = OUM.b(reference, "DigestValue", "http://www.w3.org/2000/09/xmldsig#");
      string referenceTransform = OUM.S(reference, "Transform", "http://www.w3.org/2000/09/xmldsig#", "Algorithm");
      string referencePrefixes = OUM.S(reference, "InclusiveNamespaces", "http://www.w3.org/2001/10/xml-exc-c14n#", "PrefixList");
      OUp part = null;
      string actualDigest = "";
      dk rawDigest = new dk();
      // #id references are digested from the envelope text in soapContent; cid: references are
      // digested from the matching attachment.
      bool skip = !uri.StartsWith("#");
      if (!skip) {
        string id = Mq.WJ(uri, 1);
        actualDigest = ComputeReferenceDigest(id, referenceTransform, referencePrefixes, digestMethod, envelope.v(), envelope.a());
      }
      else {
        skip = !uri.StartsWith("cid:");
        if (!skip) {
          string contentId = Mq.WJ(uri, 4);
          part = this.vW(contentId);
          skip = !(part == null);
          if (!skip) {
            Fail(1225, "Cannot find part with id: " + contentId + " to verify.");
          }
          else {
            // The hash name is the text after the first # in the DigestMethod algorithm, so a
            // value ending in #sha256 gives sha256; without a #, IndexOf returns -1 and the whole
            // string is used.
            string hashName = Mq.WJ(digestMethod, digestMethod.IndexOf('#') + 1);
            part.oE(hashName);
            part.ok(referenceTransform);
            dk digest = new dk();
            try {
              // S fills digest and may also fill rawDigest with a second value, which serves as a
              // fallback comparison below.
              part.S(digest, false, rawDigest);
            } catch (System.IO.IOException ex) {
              this.Fail(1224, ex);
            }
            actualDigest = Mq.v(digest.Y());
          }
        }
        else {
          Fail(1228, "Unknown reference: " + uri);
        }
      }
      this.LogDebug("Verify ref DigestValue=" + expectedDigest);
      this.LogDebug("Verify ref ActualDigest=" + actualDigest);
      // If the canonicalized digest differs but a raw digest was produced, the expected value is
      // compared with that one too before the check fails.
      bool matched = expectedDigest.Equals(actualDigest);
      skip = matched;
      if (!skip) {
        skip = rawDigest.Q() <= 0;
        if (!skip) {
          this.LogError("ExcC14n digest match failed. Checking digest with no canonicalization.");
          matched = expectedDigest.Equals(Mq.v(rawDigest.Y()));
        }
      }
      skip = matched;
      if (!skip) {
        // For an attachment reference, its transform, transformed headers and transformed content
        // are logged at error level before 1229 is thrown.
        skip = part == null;
        if (!skip) {
          this.LogError("Attachment Uri:" + uri);
          this.LogError("Attachment transform:" + part.k());
          dk transformedHeaders = new dk();
          part.oo(transformedHeaders);
          this.LogError("Attachment transformed headers:" + transformedHeaders.h());
          this.LogError("Attachment transformed content:");
          try {
            dk transformedContent = new dk();
            LogErrorContent(part.h(false, transformedContent));
          } catch (System.IO.IOException ex) {
            this.LogError("Not able to read transformed content." + Mz.M(ex));
          }
        }
        Fail(1229, "Digest verification failed for: " + uri + ", Expected: " + expectedDigest + ", but was: " + actualDigest);
      }
    }
  }

  /// <summary>
  /// Decrypts one xenc:EncryptedData using the EncryptedKey entries that CC gathered. The key used
  /// is the one whose Id matches the KeyInfo reference; when there is no KeyInfo, every entry is
  /// decrypted and the first is used. Inline CipherValue content is returned as plain text, while a
  /// CipherReference to a cid: attachment is decrypted inside that part and an empty string is
  /// returned.
  /// </summary>
  private string DecryptData(Mg encryptedData) {
    string dataId = OUM.F(encryptedData, "Id");
    string mimeType = OUM.F(encryptedData, "MimeType");
    string dataType = OUM.F(encryptedData, "Type");
    string algorithm = OUM.S(encryptedData, "EncryptionMethod", "http://www.w3.org/2001/04/xmlenc#", "Algorithm");
    string keyId = "";
    Mg keyInfo = OUM.F(encryptedData, "KeyInfo", "http://www.w3.org/2000/09/xmldsig#");
    bool skip = keyInfo == null;
    if (!skip) {
      // The key reference is looked up under the WSS 1.0 namespace first and the 1.1 namespace
      // second; it must be a same-document #id, and the # is stripped off.
      keyId = OUM.S(keyInfo, "Reference", "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd", "URI");
      skip = !Mq.ED(keyId);
      if (!skip) {
        keyId = OUM.S(keyInfo, "Reference", "http://docs.oasis-open.org/wss/oasis-wss-wssecurity-secext-1.1.xsd", "URI");
      }
      skip = !Mq.ED(keyId);
      if (!skip) {
        Fail(1230, "Could not find key id for: " + dataId);
      }
      skip = keyId.StartsWith("#");
      if (!skip) {
        Fail(1230, "Invalid key reference id: " + keyId);
      }
      keyId = Mq.WJ(keyId, 1);
    }
    dO key = new dO();
    int keyIndex = -1;
    for (int index = 0; index < encryptedKeyIds.e(); index++) {
      // An entry is visited when keyId is empty or equals its id. decryptedKeys caches each key by
      // index, so an EncryptedKey shared by several EncryptedData elements is decrypted once.
      skip = !Mq.ED(keyId) && !encryptedKeyIds.d(index).Equals((object)keyId);
      if (!skip) {
        // keyIndex is set only on an id match, so with an empty keyId the loop never breaks and
        // every key is decrypted.
        skip = !encryptedKeyIds.d(index).Equals((object)keyId);
        if (!skip) {
          keyIndex = index;
        }
        key = (dO)decryptedKeys.d(index);
        skip = !(key == null);
        if (!skip) {
          this.LogDebug("Decrypting Key: " + keyId);
          Mg encryptedKey = xml.dH(encryptedKeyPaths.d(index).ToString());
          Mg method = OUM.F(encryptedKey, "EncryptionMethod", "http://www.w3.org/2001/04/xmlenc#");
          string keyAlgorithm = OUM.F(method, "Algorithm");
          this.LogDebug("Algorithm: " + keyAlgorithm);
          string oaepText = OUM.b(method, "OAEPparams", "http://www.w3.org/2001/04/xmlenc#");
          dk oaepBytes = new dk();
          skip = Mq.ED(oaepText);
          if (!skip) {
            this.LogDebug("OAEPparaams: " + oaepText);
            oaepBytes.d(oaepText);
            oaepBytes.o();
            oaepBytes.z();
          }
          string mgf = OUM.S(method, "MGF", "http://www.w3.org/2009/xmlenc11#", "Algorithm");
          // For either RSA-OAEP URI, a missing MGF defaults to the mgf1sha1 algorithm.
          skip = !keyAlgorithm.Equals("http://www.w3.org/2001/04/xmlenc#rsa-oaep-mgf1p") && !keyAlgorithm.Equals("http://www.w3.org/2009/xmlenc11#rsa-oaep");
          if (!skip) {
            skip = !Mq.ED(mgf);
            if (!skip) {
              mgf = "http://www.w3.org/2009/xmlenc11#mgf1sha1";
            }
            this.LogDebug("MGF:" + mgf);
          }
          string keyDigest = OUM.S(method, "DigestMethod", "http://www.w3.org/2000/09/xmldsig#", "Algorithm");
          this.LogDebug("DigestMethod: " + keyDigest);
          Mg cipherNode = OUM.F(encryptedKey, "CipherValue", "http://www.w3.org/2001/04/xmlenc#");
          string cipherValue = OUM.b(cipherNode, "CipherValue", "http://www.w3.org/2001/04/xmlenc#");
          this.LogDebug("CipherValue: " + cipherValue);
          // The certificate check comes after the recipient notification, so any certificate set
          // through j up to this point, including during that event, is the one used.
          this.NotifyRecipient(index, algorithm);
          skip = !(n() == null);
          if (!skip) {
            Fail(1238, "Cannot decrypt key. No certificate is specified.");
          }
          key = new dO();
          try {
            OUM.d(cipherValue, keyDigest, n(), mgf, oaepBytes.h(), key);
            decryptedKeys.v(key, index);
          } catch (Mz ex) {
            string issuer = OUM.b(encryptedKey, "X509IssuerName", "http://www.w3.org/2000/09/xmldsig#");
            string serial = OUM.b(encryptedKey, "X509SerialNumber", "http://www.w3.org/2000/09/xmldsig#");
            string message = "Cannot decrypt key. This may indicate the incorrect certificate is specified.";
            skip = Mq.ED(issuer);
            if (!skip) {
              pA certificate = n();
              skip = issuer.Equals(certificate.VK());
              if (!skip) {
                message += " The required certificate's issuer is: '" + issuer + "' but the specified certificate's issuer is '" + certificate.VK() + "'.";
              }
              skip = serial.Equals(certificate.WR());
              if (!skip) {
                string hexSerial = certificate.WR();
                string decimalSerial = OOq.WJ(hexSerial);
                message += " The required certificate's serial number is: '" + serial + "' but the specified certificate's serial number is '" + decimalSerial + "' (Hex:'" + hexSerial + "').";
              }
            }
            message = message + " Inner Exception: " + ex.Y();
            Fail(1238, message);
          }
        }
        skip = keyIndex < 0;
        if (!skip) {
          break;
        }
      }
    }
    // Without a match, an empty keyId with at least one EncryptedKey entry falls back to entry 0;
    // any other case fails with 1230.
    skip = keyIndex >= 0;
    if (!skip) {
      skip = !Mq.ED(keyId) || !(decryptedKeys.e() > 0);
      if (!skip) {
        keyIndex = 0;
        key = (dO)decryptedKeys.d(0);
      }
      else {
        Fail(1230, "Cannot find key for id: " + keyId);
      }
    }
    Mg cipherData = OUM.F(encryptedData, "CipherData", "http://www.w3.org/2001/04/xmlenc#");
    Mg cipherReference = OUM.F(cipherData, "CipherReference", "http://www.w3.org/2001/04/xmlenc#");
    string cipherText = OUM.b(cipherData, "CipherValue", "http://www.w3.org/2001/04/xmlenc#");
    // At least one form must exist: a CipherReference takes precedence when both are present, and
    // neither gives 1231.
    skip = cipherReference != null || !Mq.ED(cipherText);
    if (!skip) {
      Fail(1231, "No CipherReference or CipherValue node found in: " + dataId);
    }
    skip = cipherReference == null;
    if (!skip) {
      string referenceUri = OUM.F(cipherReference, "URI");
      // Only cid: URIs are accepted (1232), and the id after the four-character prefix must be
      // non-empty (1226).
      skip = referenceUri.StartsWith("cid:");
      if (!skip) {
        Fail(1232, "Only cid references are supported.");
      }
      string contentId = Mq.WJ(referenceUri, 4);
      skip = !Mq.ED(contentId);
      if (!skip) {
        Fail(1226, "Bad format, the cid is empty.");
      }
      string referenceTransform = OUM.S(cipherReference, "Transform", "http://www.w3.org/2000/09/xmldsig#", "Algorithm");
      OUp part = this.vW(contentId);
      skip = !(part == null);
      if (!skip) {
        Fail(1225, "Cannot find part with id: " + contentId);
      }
      try {
        // The part is flagged, given the EncryptedData Type and decrypted in place with the key
        // and algorithm; a MimeType attribute then replaces the part's content type.
        part.ov(true);
        part.oX(dataType);
        part.t(key, algorithm, this.boundary);
      } catch (System.IO.IOException ex) {
        this.Fail(1236, ex);
      }
      skip = Mq.ED(mimeType);
      if (!skip) {
        part.v(mimeType);
      }
    }
    else {
      return OUM.n(cipherText, algorithm, key);
    }
    return "";
  }

  /// <summary>
  /// Validates the UsernameToken found by j. The event sink receives the user name, a one-slot
  /// password array holding the token password, the password type and a one-slot accepted flag. For
  /// PasswordDigest the flag is overwritten by recomputing the digest from the nonce, Created and
  /// passwords[0] and comparing it with the token text, so a password the sink writes into
  /// passwords[0] is what gets digested. For other types the sink's flag decides; with no sink it
  /// stays false and 1242 is thrown.
  /// </summary>
  private void VerifyUsernameToken() {
    bool skip = usernameTokenPath.Q() > 0;
    if (!skip) {
      return;
    }
    string wsseNamespace = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd";
    // The 1.0 WSS namespace is tried before 1.1, and whichever one finds the token is used for its
    // child lookups.
    Mg token = OUM.F(xml.dH(usernameTokenPath.h()), "UsernameToken", wsseNamespace);
    skip = !(token == null);
    if (!skip) {
      wsseNamespace = "http://docs.oasis-open.org/wss/oasis-wss-wssecurity-secext-1.1.xsd";
      token = OUM.F(xml.dH(usernameTokenPath.h()), "UsernameToken", wsseNamespace);
    }
    skip = !(token == null);
    if (!skip) {
      Fail(1201, "UsetnameToken not found.");
    }
    string user = OUM.b(token, "Username", wsseNamespace);
    Mg passwordNode = OUM.F(token, "Password", wsseNamespace);
    skip = !(passwordNode == null);
    if (!skip) {
      Fail(1201, "Password node not found.");
    }
    Mg nonceNode = OUM.F(token, "Nonce", wsseNamespace);
    byte[] nonce = Lq.tm;
    // A Nonce with empty text leaves nonce empty; a non-empty one must declare Base64Binary
    // encoding or 1201 is thrown.
    skip = nonceNode == null;
    if (!skip) {
      string nonceText = OUM.b(token, "Nonce", wsseNamespace);
      skip = Mq.ED(nonceText);
      if (!skip) {
        string encoding = OUM.F(nonceNode, "EncodingType");
        skip = !Mq.Wa(encoding, "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-soap-message-security-1.0#Base64Binary");
        if (!skip) {
          nonce = Mq.a(nonceText);
        }
        else {
          Fail(1201, "Not supported nonce encoding type:" + encoding);
        }
      }
    }
    string tokenPasswordType = OUM.F(passwordNode, "Type");
    string tokenPassword = OUM.b(token, "Password", wsseNamespace);
    string[] passwords = new string[1];
    passwords[0] = tokenPassword;
    bool[] accepted = new bool[1];
    this.FireUsernameToken(user, passwords, tokenPasswordType, accepted);
    string failure = "UsernameToken not accepted.";
    skip = !Mq.Wa(tokenPasswordType, "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-username-token-profile-1.0#PasswordDigest");
    if (!skip) {
      string created = OUM.b(token, "Created", "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd");
      dk digest = new dk();
      try {
        ComputePasswordDigest(nonce, created, passwords[0], digest);
      } catch (System.Security.Cryptography.CryptographicException) {
        Fail(1237, "Cannot calculate password digest.");
      }
      accepted[0] = digest.R(tokenPassword);
      failure = "Password digest does not match, probably the password is incorrect.";
    }
    if (!accepted[0]) {
      Fail(1242, failure);
    }
  }

  /// <summary>
  /// Processes an incoming message, calling j first when soapContent is still empty. The steps run
  /// in a fixed order: check the username token, collect tokens and EncryptedKey entries, decrypt
  /// the body, decrypt Security-level EncryptedData, then verify signatures against the decrypted
  /// text. With no chosen Security element it returns right after the token check.
  /// </summary>
  public void CC() {
    bool skip = soapContent.Q() > 0;
    if (!skip) {
      j();
    }
    skip = soapContent.Q() > 0;
    if (!skip) {
      Fail(1225, "Cannot find root part.");
    }
    skip = usernameTokenPath.Q() <= 0;
    if (!skip) {
      this.VerifyUsernameToken();
    }
    skip = securityPath.Q() > 0;
    if (!skip) {
      return;
    }
    tokenIds.Clear();
    tokenValueTypes.Clear();
    tokenValues.Clear();
    // The three token lists stay index-aligned; GetReferencedCertificate searches them by id.
    fL tokens = OUM.k(xml.dH(securityPath.h()), "BinarySecurityToken", "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd");
    int index;
    for (index = 0; index < tokens.e(); index++) {
      Mg token = (Mg)tokens.d(index);
      tokenIds.Add((object)OUM.j(token, "Id", "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd"));
      tokenValueTypes.Add((object)OUM.F(token, "ValueType"));
      tokenValues.Add((object)token.n());
    }
    encryptedKeyIds.Clear();
    decryptedKeys.Clear();
    encryptedKeyPaths.Clear();
    fL keys = OUM.k(xml.dH(securityPath.h()), "EncryptedKey", "http://www.w3.org/2001/04/xmlenc#");
    for (index = 0; index < keys.e(); index++) {
      Mg encryptedKey = (Mg)keys.d(index);
      // Each path uses the key's 1-based position in the list from OUM.k, and decryptedKeys gets a
      // null slot per key so DecryptData can fill it later under the same index.
      string keyPath = securityPath.h() + "/EncryptedKey[" + (index + 1) + "]";
      encryptedKeyPaths.Add((object)keyPath);
      encryptedKeyIds.Add((object)OUM.F(encryptedKey, "Id"));
      decryptedKeys.Add((object)null);
    }
    // Each pass decrypts the first EncryptedData in Body, replaces its text in soapContent with
    // the result and reparses, so the next pass sees the next one left; the loop ends when none
    // remain. An attachment reference returns an empty string, which removes the element.
    while (true) {
      skip = xml.dB("/Envelope/Body/EncryptedData");
      if (!skip) {
        break;
      }
      Mg encryptedData = xml.dH("/Envelope/Body/EncryptedData");
      string plainText = DecryptData(encryptedData);
      soapContent.J(xml.e(encryptedData.asn, encryptedData.m), plainText);
      decrypted = true;
      xml.mH();
      xml.dU(true);
      xml.P(soapContent.h());
      xml.dx("/Envelope/Body");
      bodyContent.d(xml.Hx());
    }
    // For EncryptedData directly under Security the return value is discarded, and only the
    // in-place decryption of referenced parts takes effect.
    xml.dx(securityPath.h());
    for (index = 0; index < xml.Hu(); index++) {
      Mg child = (Mg)xml.HT().d(index);
      skip = !child.Y("EncryptedData");
      if (!skip) {
        DecryptData(child);
        decrypted = true;
      }
    }
    skip = logLevel < 2 || traceLog == null;
    if (!skip) {
      traceLog.t(".decrypted", soapContent.h());
    }
    // signatureCount counts only Signature children, giving each its 1-based path; verified
    // becomes true once one passes, since VerifySignature throws on any failure.
    int signatureCount = 0;
    for (index = 0; index < xml.Hu(); index++) {
      Mg child = (Mg)xml.HT().d(index);
      skip = !child.Y("Signature");
      if (!skip) {
        signatureCount++;
        string signaturePath = securityPath.h() + "/Signature[" + signatureCount + "]";
        this.VerifySignature(child, signaturePath);
        verified = true;
      }
    }
  }

  /// <summary>
  /// Finds the part whose content id equals contentId, reading the forward-only multipart stream
  /// only as far as needed. Parts already read are checked first, and any still incomplete is
  /// drained so the reader sits after it. New parts are then read one by one; while rootPart is
  /// null, the start part is left out of parts because j stores it as rootPart. Returns null when
  /// the closing delimiter or a part without headers is reached.
  /// </summary>
  public OUp vW(string contentId) {
    bool skip = rootPart == null || !rootPart.oj(contentId);
    if (!skip) {
      return rootPart;
    }
    for (int index = 0; index < this.parts.e(); index++) {
      OUp part = (OUp)this.parts.d(index);
      skip = !part.oj(contentId);
      if (!skip) {
        return part;
      }
      skip = part.n();
      if (!skip) {
        try {
          a(part, partReader, this.boundary);
        } catch (System.IO.IOException ex) {
          this.Fail(1224, ex);
        }
      }
    }
    while (true) {
      OUp next = null;
      try {
        next = new OUp();
        next.j(this.tempPath.h());
      } catch (System.IO.IOException ex) {
        this.Fail(1224, ex);
      }
      // The loop stops when no further part header can be read or parsed.
      skip = ReadNextPartHeaders() && X(next, partHeaders, ue);
      if (!skip) {
        break;
      }
      try {
        a(next, partReader, this.boundary);
      } catch (System.IO.IOException ex) {
        this.Fail(1224, ex);
      }
      // For example, if the stream holds attachment A and then the start part S and j asks for S,
      // A is added to parts and S is returned without being added.
      skip = rootPart == null && next.oj(startId.h());
      if (!skip) {
        this.parts.Add((object)next);
      }
      skip = !next.oj(contentId);
      if (!skip) {
        return next;
      }
    }
    return null;
  }

  /// <summary>
  /// vi, vg and vX copy headerContent, bodyContent and securityPath into the caller's buffer; vj
  /// and vn replace the content that BuildEnvelope writes.
  /// </summary>
  public void vi(dk target) {
    target.ee(headerContent);
  }

  public void vj(string value) {
    headerContent.d(value);
  }

  public void vg(dk target) {
    target.ee(bodyContent);
  }

  public void vn(string value) {
    bodyContent.d(value);
  }

  public void vX(dk target) {
    target.ee(securityPath);
  }

  /// <summary>
  /// Directory or file location handed to every OUp and to the temporary envelope document built in
  /// BuildEnvelope.
  /// </summary>
  public void vl(string path) {
    this.tempPath.d(path);
  }

  public string CR() {
    return headerId.h();
  }

  /// <summary>
  /// When non-empty, this id is used as the header Reference id for signing instead of the
  /// generated Header wsu:Id.
  /// </summary>
  public void vM(string value) {
    headerId.d(value);
  }

  public void vU(string prefix) {
    envelopePrefix = prefix;
  }

  /// <summary>
  /// Version 2 makes BuildEnvelope use the SOAP 1.2 namespace and any other value the 1.1
  /// namespace; j overwrites this from the received envelope.
  /// </summary>
  public void vh(int version) {
    soapVersion = version;
  }

  /// <summary>
  /// A URI is kept as given; a short name is mapped through OkU.e, and whatever OkU writes becomes
  /// the digest URI. The text after its # also names the hash used for attachments, so the default,
  /// ending in #sha256, hashes them with sha256.
  /// </summary>
  public void vq(string algorithm) {
    if (algorithm.StartsWith("http://")) {
      digestAlgorithm = algorithm;
    }
    else {
      dk uri = new dk();
      OkU mapper = new OkU(null, new object());
      mapper.e(algorithm, uri);
      digestAlgorithm = uri.h();
    }
  }

  /// <summary>
  /// Same as vq, but signature names are mapped through OkU.b.
  /// </summary>
  public void vT(string algorithm) {
    if (algorithm.StartsWith("http://")) {
      signatureAlgorithm = algorithm;
    }
    else {
      dk uri = new dk();
      OkU mapper = new OkU(null, new object());
      mapper.b(algorithm, uri);
      signatureAlgorithm = uri.h();
    }
  }

  public pA Cd() {
    return signingCertificate;
  }

  public void vB(pA certificate) {
    signingCertificate = certificate;
  }

  public bool Cl() {
    return encryptHeader;
  }

  public bool Cs() {
    return encryptBody;
  }

  /// <summary>
  /// Canonicalizes from soapContent the element selected by Id=id, or by lowercase id when the
  /// first lookup yields nothing, with the given transform and prefixes. It then hashes the result
  /// with the algorithm named after the # in digestMethod; a CryptographicException becomes 1237.
  /// </summary>
  private string ComputeReferenceDigest(string id, string transform, string prefixes, string digestMethod, string envelopeNamePrefix, string envelopeNamespace) {
    this.LogDebug("RefDigest, rid=" + id);
    this.LogDebug("RefDigest, transform=" + transform);
    this.LogDebug("RefDigest, pref=" + prefixes);
    string transformed = OUM.I(soapContent.h(), "@Id=" + id, transform, prefixes);
    if (Mq.ED(transformed)) {
      transformed = OUM.I(soapContent.h(), "@id=" + id, transform, prefixes);
    }
    this.LogDebug("RefDigest, transformedref=" + transformed);
    string hash = null;
    try {
      hash = OUM.k(transformed, Mq.WJ(digestMethod, digestMethod.IndexOf('#') + 1));
    } catch (System.Security.Cryptography.CryptographicException ex) {
      this.Fail(1237, ex);
    }
    this.LogDebug("RefDigest, hash=" + hash);
    return hash;
  }

  /// <summary>
  /// Canonicalizes SignedInfo under signaturePath in soapContent. With an empty signatureMethod the
  /// canonical text is returned for verification; otherwise it is signed with certificate and the
  /// signature returned, any failure giving 1233.
  /// </summary>
  private string TransformSignature(string transform, string prefixes, string signaturePath, string signatureMethod, pA certificate) {
    this.LogDebug("TransformSignature, transform=" + transform);
    this.LogDebug("TransformSignature, pref=" + prefixes);
    string transformed = null;
    this.LogDebug("TransformSignature, path2Signature=" + signaturePath);
    this.LogDebug("TransformSignature, signMethod=" + signatureMethod);
    transformed = OUM.I(soapContent.h(), signaturePath + "/SignedInfo", transform, prefixes);
    this.LogDebug("TransformSignature, tranformedSig=" + transformed);
    if (Mq.ED(signatureMethod)) {
      return transformed;
    }
    try {
      return OUM.o(transformed, certificate, signatureMethod);
    } catch (System.Exception ex) {
      this.Fail(1233, ex);
      return "";
    }
  }

  /// <summary>
  /// The digest input is the raw nonce bytes followed by the bytes of Created and of the password
  /// from Mq.EI, hashed with SHA1. WriteUsernameToken and VerifyUsernameToken both use this helper,
  /// so both sides share the order, and an empty nonce adds nothing.
  /// </summary>
  private static void ComputePasswordDigest(byte[] nonce, string created, string password, dk result) {
    dk input = new dk();
    input.e(nonce);
    input.e(Mq.EI(created));
    input.e(Mq.EI(password));
    result.d(OUM.P(input.Y(), "SHA1"));
  }

  /// <summary>
  /// passwordType 0, the default, writes PasswordDigest with a Created time and, when useNonce is
  /// set, a 16-byte nonce from OH.w; any other value writes the password as PasswordText.
  /// </summary>
  private void WriteUsernameToken(dk output) {
    output.P(OUM.k("<{0}:UsernameToken {1}:Id=\"{2}\">", wssePrefix, wsuPrefix, OUM.a()));
    bool skip = Mq.ED(this.CE());
    if (!skip) {
      output.P(OUM.t("<{0}:Username>{1}</{0}:Username>", wssePrefix, this.CE()));
    }
    string passwordValue = CY();
    string type = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-username-token-profile-1.0#PasswordText";
    skip = !(passwordType == 0);
    if (!skip) {
      type = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-username-token-profile-1.0#PasswordDigest";
      byte[] nonce = Lq.tm;
      skip = !useNonce;
      if (!skip) {
        nonce = OH.w(16);
        string nonceText = Mq.v(nonce);
        string encoding = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-soap-message-security-1.0#Base64Binary";
        output.P(OUM.k("<{0}:Nonce EncodingType=\"{1}\">{2}</{0}:Nonce>", wssePrefix, encoding, nonceText));
      }
      string created = OUM.h();
      output.P(OUM.t("<{0}:Created>{1}</{0}:Created>", wsuPrefix, created));
      try {
        dk digest = new dk();
        ComputePasswordDigest(nonce, created, passwordValue, digest);
        passwordValue = digest.h();
      } catch (System.Security.Cryptography.CryptographicException ex) {
        this.Fail(1237, ex);
      }
    }
    output.P(OUM.k("<{0}:Password Type=\"{1}\">{2}</{0}:Password>", wssePrefix, type, passwordValue));
    output.P(OUM.g("</{0}:UsernameToken>", wssePrefix));
  }

  /// <summary>
  /// Builds the outgoing envelope in two passes. Called with a null bodyElementId, it writes a
  /// plain envelope, generates the Header and Body wsu:Id values, digests the header, body and
  /// signable attachments, encrypts what is requested, assembles the Security header and calls
  /// itself with those pieces and the same ids. That second call writes the final envelope and, if
  /// a Signature is present, computes its value over SignedInfo and splices it in; it does not
  /// recurse again.
  /// </summary>
  private void BuildEnvelope(string securityHeader, string encryptedHeader, string encryptedBody, string headerElementId, string bodyElementId) {
    OUb document = new OUb(this.tempPath.h(), "");
    writer.P(document.R());
    writer.S("1.0", true, false);
    // With a role set, the Security element that carries the UsernameToken gets a role attribute;
    // the Security element built from plainSecurityStart has none.
    string securityStart = Mq.ED(role) ? OUM.E("<{3}:Security xmlns:{3}=\"{0}\" xmlns:{4}=\"{1}\" {2}:mustUnderstand=\"true\" >", "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd", "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd", envelopePrefix, wssePrefix, wsuPrefix) : OUM.E("<{3}:Security xmlns:{3}=\"{0}\" xmlns:{4}=\"{1}\" {2}:mustUnderstand=\"true\" {2}:role=\"" + role + "\">", "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd", "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd", envelopePrefix, wssePrefix, wsuPrefix);
    string plainSecurityStart = OUM.E("<{3}:Security xmlns:{3}=\"{0}\" xmlns:{4}=\"{1}\" {2}:mustUnderstand=\"true\">", "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd", "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd", envelopePrefix, wssePrefix, wsuPrefix);
    string securityEnd = "</" + wssePrefix + ":Security>";
    string envelopeNamespace = soapVersion == 2 ? "http://www.w3.org/2003/05/soap-envelope" : "http://schemas.xmlsoap.org/soap/envelope/";
    writer.P(envelopePrefix + ":Envelope", envelopeNamespace);
    writer.v("xmlns:xsd", "", "http://www.w3.org/1999/XMLSchema");
    writer.v("xmlns:xsi", "", "http://www.w3.org/1999/XMLSchema-instance");
    writer.v("xmlns:ds", "", "http://www.w3.org/2000/09/xmldsig#");
    writer.v("xmlns:xenc", "", "http://www.w3.org/2001/04/xmlenc#");
    writer.P(envelopePrefix + ":Header", envelopeNamespace);
    bool skip = !Mq.ED(headerElementId);
    if (!skip) {
      headerElementId = OUM.a();
    }
    writer.v(wsuPrefix + ":Id", "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd", headerElementId);
    skip = Mq.ED(securityHeader);
    if (!skip) {
      writer.M(securityHeader);
    }
    // An encrypted header replaces the plain headerContent, and the Security header text is
    // written before either.
    skip = Mq.ED(encryptedHeader);
    if (!skip) {
      writer.M(encryptedHeader);
    }
    else {
      skip = headerContent.Q() <= 0;
      if (!skip) {
        writer.M(headerContent.h());
      }
    }
    writer.o();
    writer.P(envelopePrefix + ":Body", envelopeNamespace);
    bool firstPass = false;
    // A generated body id marks the first pass; the recursive call always passes it back, so the
    // second pass takes the other branch below.
    skip = !Mq.ED(bodyElementId);
    if (!skip) {
      bodyElementId = OUM.a();
      firstPass = true;
    }
    writer.v(wsuPrefix + ":Id", "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd", bodyElementId);
    skip = Mq.ED(encryptedBody);
    if (!skip) {
      writer.M(encryptedBody);
    }
    else {
      skip = bodyContent.Q() <= 0;
      if (!skip) {
        writer.M(bodyContent.h());
      }
    }
    writer.o();
    writer.o();
    writer.j();
    soapContent.w();
    // The finished document replaces soapContent, which every digest, splice and later write
    // reads.
    document.d(soapContent);
    document.e();
    pA certificate = this.GetSigningCertificate();
    skip = firstPass;
    if (!skip) {
      xml.mH();
      xml.dU(true);
      xml.P(soapContent.h());
      this.LogDebug("WSSE Header:");
      this.LogDebug(securityHeader);
      string signaturePath = "/Envelope/Header/Security/Signature";
      skip = !xml.dB(signaturePath);
      if (!skip) {
        // The prefixes are the configured ones plus the envelope prefix, xsd and xsi, so vF("ns1")
        // with prefix soapenv gives ns1 soapenv xsd xsi; includePrefixList false empties the list.
        string prefixes = (Mq.ED(inclusivePrefixes) ? "" : inclusivePrefixes + " ") + envelopePrefix + " xsd xsi";
        skip = includePrefixList;
        if (!skip) {
          prefixes = "";
        }
        string signatureValue = this.TransformSignature("http://www.w3.org/2001/10/xml-exc-c14n#", prefixes, signaturePath, signatureAlgorithm, certificate);
        Mg valueNode = xml.dH(signaturePath + "/SignatureValue");
        dk signedContent = new dk();
        // SignatureValue was written empty by OUM.y; the text before the node's aso offset, the
        // new value and the text from its asp offset are joined and reparsed.
        signedContent.d(xml.e(0, valueNode.aso));
        signedContent.P(signatureValue);
        signedContent.P(xml.e(valueNode.asp, soapContent.Q()));
        soapContent = signedContent;
        xml.mH();
        xml.dU(true);
        xml.P(soapContent.h());
      }
      this.LogInfo("Root Soap:");
      this.LogInfo(soapContent.h());
      skip = !this.vO("OutgoingMessage");
      if (!skip) {
        traceLog.t(".oeb", soapContent.h());
      }
      return;
    }
    this.LogDebug("Raw soap content:");
    this.LogDebug(soapContent.h());
    // The token lists are reused for outgoing BinarySecurityTokens, so entries from an earlier
    // incoming message are cleared first.
    tokenIds.Clear();
    tokenValueTypes.Clear();
    tokenValues.Clear();
    string signatureXml = null;
    fL references = new fL();
    int signerTokenIndex = -1;
    int index;
    // Digests are taken now from the plain envelope just written, so they cover the header and
    // body before any of the encryption below.
    skip = certificate == null;
    if (!skip) {
      string c14n = "http://www.w3.org/2001/10/xml-exc-c14n#";
      skip = headerContent.Q() <= 0;
      if (!skip) {
        string headerPrefixes = "xsd xsi";
        skip = includePrefixList;
        if (!skip) {
          headerPrefixes = "";
        }
        string referenceId = this.CR();
        skip = !Mq.ED(referenceId);
        if (!skip) {
          referenceId = headerElementId;
        }
        string headerDigest = ComputeReferenceDigest(referenceId, c14n, headerPrefixes, digestAlgorithm, envelopePrefix, envelopeNamespace);
        string headerReference = OUM.t("#" + referenceId, c14n, headerPrefixes, digestAlgorithm, headerDigest);
        references.Add((object)headerReference);
      }
      string bodyPrefixes = (Mq.ED(inclusivePrefixes) ? "" : inclusivePrefixes + " ") + "xsd xsi";
      skip = includePrefixList;
      if (!skip) {
        bodyPrefixes = "";
      }
      string bodyDigest = ComputeReferenceDigest(bodyElementId, c14n, bodyPrefixes, digestAlgorithm, envelopePrefix, envelopeNamespace);
      string bodyReference = OUM.t("#" + bodyElementId, c14n, bodyPrefixes, digestAlgorithm, bodyDigest);
      references.Add((object)bodyReference);
      for (index = 0; index < this.parts.e(); index++) {
        OUp part = (OUp)this.parts.d(index);
        // Only attachments whose v() is true are signed; each is reopened on the temp path,
        // digested, referenced by cid: with its own transform and marked with oH(true).
        skip = !part.v();
        if (!skip) {
          dk partId = new dk();
          part.X(partId);
          part.oE(Mq.WJ(digestAlgorithm, digestAlgorithm.IndexOf("#") + 1));
          dk partDigest = new dk();
          try {
            part.j(this.tempPath.h());
            part.S(partDigest, true, null);
          } catch (System.IO.IOException ex) {
            this.Fail(1224, ex);
          }
          string partReference = OUM.t("cid:" + partId.h(), part.k(), "", digestAlgorithm, Mq.v(partDigest.Y()));
          references.Add((object)partReference);
          part.oH(true);
        }
      }
    }
    else {
      // Without a signing certificate every attachment is marked with oH(false).
      for (index = 0; index < this.parts.e(); index++) {
        ((OUp)this.parts.d(index)).oH(false);
      }
    }
    skip = references.e() <= 0;
    if (!skip) {
      string keyInfoId = OUM.a();
      string strId = "STR-" + OUM.a();
      string signerTokenId = "";
      skip = !(R() == 1);
      if (!skip) {
        signerTokenId = OUM.a();
        AddBinaryToken(signerTokenId, "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-x509-token-profile-1.0#X509v3", certificate);
        signerTokenIndex = tokenIds.e() - 1;
      }
      string keyInfo = OUM.e(R(), keyInfoId, strId, wssePrefix, wsuPrefix, certificate, "#" + signerTokenId, referenceOption);
      string signatureId = OUM.a();
      string signaturePrefixes = (Mq.ED(inclusivePrefixes) ? "" : inclusivePrefixes + " ") + envelopePrefix + " xsd xsi";
      skip = includePrefixList;
      if (!skip) {
        signaturePrefixes = "";
      }
      // The signature is generated with an empty value; the second pass fills it in.
      signatureXml = OUM.y(signatureId, "http://www.w3.org/2001/10/xml-exc-c14n#", signaturePrefixes, signatureAlgorithm, references, "", keyInfo);
    }
    fL encryptedParts = new fL();
    fL encryptedKeys = new fL();
    fL recipientTokenIndexes = new fL();
    string encryptedHeaderXml = null;
    string encryptedBodyXml = null;
    // Encryption needs at least one recipient certificate; a single session key from OUM.Y serves
    // the header, the body and every attachment whose F() is true, and an OUM.Y failure gives
    // 1235.
    skip = recipientCertificates == null || !(recipientCertificates.e() > 0);
    if (!skip) {
      bool encryptedAny = false;
      dO sessionKey = new dO();
      try {
        OUM.Y(encryptionAlgorithm, sessionKey);
      } catch (System.Exception ex) {
        this.Fail(1235, ex);
      }
      skip = !Cl() || !(headerContent.Q() > 0);
      if (!skip) {
        encryptedHeaderXml = OUM.S(headerContent.h(), encryptionAlgorithm, sessionKey);
        encryptedAny = true;
      }
      skip = !this.Cs() || !(bodyContent.Q() > 0);
      if (!skip) {
        encryptedBodyXml = OUM.S(bodyContent.h(), encryptionAlgorithm, sessionKey);
        encryptedAny = true;
      }
      for (index = 0; index < this.parts.e(); index++) {
        OUp part = (OUp)this.parts.d(index);
        skip = !part.F();
        if (!skip) {
          try {
            part.Y(sessionKey, encryptionAlgorithm);
          } catch (System.IO.IOException ex) {
            this.Fail(1224, ex);
          }
          encryptedAny = true;
        }
      }
      skip = !encryptedAny;
      if (!skip) {
        // All EncryptedData elements point at one EncryptedKey id, and its DataReference list
        // collects their ids in header, body, attachment order.
        string keyId = OUM.a();
        fL dataReferences = new fL();
        skip = Mq.ED(encryptedHeaderXml);
        if (!skip) {
          string headerDataId = OUM.a();
          encryptedHeaderXml = OUM.o(headerDataId, encryptionAlgorithm, "#" + keyId, encryptedHeaderXml, wssePrefix);
          dataReferences.Add((object)("#" + headerDataId));
        }
        skip = Mq.ED(encryptedBodyXml);
        if (!skip) {
          string bodyDataId = OUM.a();
          encryptedBodyXml = OUM.o(bodyDataId, encryptionAlgorithm, "#" + keyId, encryptedBodyXml, wssePrefix);
          dataReferences.Add((object)("#" + bodyDataId));
        }
        for (index = 0; index < this.parts.e(); index++) {
          OUp part = (OUp)this.parts.d(index);
          skip = !part.F();
          if (!skip) {
            dk partId = new dk();
            part.X(partId);
            string partDataId = OUM.a();
            dk mimeHeaders = new dk();
            part.Q(mimeHeaders);
            string partXml = OUM.M(partDataId, encryptionAlgorithm, "#" + keyId, mimeHeaders.h(), "cid:" + partId.h(), "http://docs.oasis-open.org/wss/oasis-wss-SwAProfile-1.1#Attachment-Ciphertext-Transform", wssePrefix);
            encryptedParts.Add((object)partXml);
            dataReferences.Add((object)("#" + partDataId));
          }
        }
        // The session key is encrypted for the first recipient certificate only.
        pA recipient = (pA)recipientCertificates.d(0);
        dk oaepDigest = new dk();
        new Okb().e(oaepDigestAlgorithm, oaepDigest);
        skip = !(oaepDigest.Q() == 0);
        if (!skip) {
          oaepDigest.d("");
        }
        string encryptedKeyValue = OUM.o(sessionKey, keyEncryptionAlgorithm, oaepDigest.h(), mgfAlgorithm, recipient, oaepParams);
        string recipientStrId = "STR-" + OUM.a();
        string recipientTokenId = "";
        skip = !(this.d() == 1);
        if (!skip) {
          recipientTokenId = OUM.a();
          AddBinaryToken(recipientTokenId, "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-x509-token-profile-1.0#X509v3", recipient);
          recipientTokenIndexes.Add((object)(tokenIds.e() - 1));
        }
        string recipientKeyInfoId = OUM.a();
        string recipientKeyInfo = OUM.e(this.d(), recipientKeyInfoId, recipientStrId, wssePrefix, wsuPrefix, recipient, "#" + recipientTokenId, referenceOption);
        string encryptedKeyXml = OUM.Y(keyId, keyEncryptionAlgorithm, oaepDigest.h(), mgfAlgorithm, encryptedKeyValue, dataReferences, oaepParams, recipientKeyInfo);
        encryptedKeys.Add((object)encryptedKeyXml);
      }
    }
    dk usernameBlock = new dk();
    // The username token goes into its own Security element; an empty password fails with 1241
    // whichever password type is used.
    skip = !CX();
    if (!skip) {
      skip = !Mq.ED(CY());
      if (!skip) {
        Fail(1241, "Password is empty.");
      }
      dk token = new dk();
      WriteUsernameToken(token);
      skip = token.Q() <= 0;
      if (!skip) {
        usernameBlock.P(securityStart);
        usernameBlock.P(token.h());
        usernameBlock.P(securityEnd);
      }
    }
    // Security content order is each encrypted key preceded by its recipient token, then the
    // attachment EncryptedData entries, then the signer token and the signature.
    dk security = new dk();
    bool hasContent = false;
    security.P(plainSecurityStart);
    skip = encryptedKeys.e() <= 0;
    if (!skip) {
      for (index = 0; index < encryptedKeys.e(); index++) {
        skip = recipientTokenIndexes.e() <= 0;
        if (!skip) {
          int tokenIndex = 0;
          skip = index >= recipientTokenIndexes.e();
          if (!skip) {
            tokenIndex = (int)recipientTokenIndexes.d(index);
          }
          // A token index outside tokenIds adds no token.
          skip = tokenIndex < 0 || !(tokenIndex < tokenIds.e());
          if (!skip) {
            security.P(OUM.m((string)tokenIds.d(tokenIndex), wssePrefix, wsuPrefix, "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-soap-message-security-1.0#Base64Binary", (string)tokenValueTypes.d(tokenIndex), (string)tokenValues.d(tokenIndex)));
          }
        }
        security.P(encryptedKeys.d(index).ToString());
        hasContent = true;
      }
    }
    skip = encryptedParts.e() <= 0;
    if (!skip) {
      for (index = 0; index < encryptedParts.e(); index++) {
        security.P(encryptedParts.d(index).ToString());
        hasContent = true;
      }
    }
    skip = Mq.ED(signatureXml);
    if (!skip) {
      skip = signerTokenIndex < 0 || !(signerTokenIndex < tokenIds.e());
      if (!skip) {
        security.P(OUM.m((string)tokenIds.d(signerTokenIndex), wssePrefix, wsuPrefix, "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-soap-message-security-1.0#Base64Binary", (string)tokenValueTypes.d(signerTokenIndex), (string)tokenValues.d(signerTokenIndex)));
      }
      security.P(signatureXml);
      hasContent = true;
    }
    security.P(securityEnd);
    // If nothing was added, the buffer is cleared so no empty Security element appears; the
    // username Security block, if any, is appended either way.
    skip = hasContent;
    if (!skip) {
      security.w();
    }
    security.P(usernameBlock.h());
    this.BuildEnvelope(security.ToString(), encryptedHeaderXml, encryptedBodyXml, headerElementId, bodyElementId);
  }

  /// <summary>
  /// Appends one entry to each of the three token lists, keeping them aligned; the value is the
  /// certificate's encoded form from Vd, passed through Mq.u and Mq.Eb. Callers read tokenIds.e() -
  /// 1 right afterwards to get its index.
  /// </summary>
  private void AddBinaryToken(string id, string valueType, pA certificate) {
    tokenIds.Add((object)id);
    tokenValueTypes.Add((object)valueType);
    tokenValues.Add((object)Mq.Eb(Mq.u(certificate.Vd(), false)));
  }

  /// <summary>
  /// Prepares a new outgoing multipart message: a fresh start id on every call, a generated
  /// boundary only if none is set, and the Content-Type written to header and copied into
  /// contentType. With boundary NSMIMEBoundary_x and start y it writes multipart/related;
  /// boundary="NSMIMEBoundary_x"; type="application/soap+xml"; start="&lt;y&gt;".
  /// </summary>
  public void vD(dk header) {
    startId.d(OUM.a());
    if (this.boundary.Q() == 0) {
      this.boundary.d("NSMIMEBoundary_" + OUM.a());
    }
    header.P("Content-Type: multipart/related; boundary=\"");
    header.P(this.boundary.h());
    header.P("\"; type=\"application/soap+xml\"; start=\"<");
    header.P(startId.h());
    header.P(">\"");
    contentType.ee(header);
  }

  /// <summary>
  /// Builds the secured envelope into the root part and writes the whole multipart body to
  /// outputStream. Each part is preceded by --boundary and Lq.i and followed by Lq.i, and the
  /// stream ends with --boundary--. It relies on the boundary and start id from vD; with an empty
  /// boundary each delimiter is just --.
  /// </summary>
  public void Cn() {
    bool skip = !(rootPart == null);
    if (!skip) {
      rootPart = new OUp();
      rootPart.j(this.tempPath.h());
    }
    rootPart.F("<" + startId.h() + ">");
    rootPart.v("application/soap+xml; charset=UTF-8");
    rootPart.oG(4);
    this.BuildEnvelope(null, null, null, null, null);
    rootPart.R(soapContent.Y());
    string delimiter = "--" + this.boundary.h();
    fs output = this.outputStream;
    skip = !this.vO("Outgoing");
    if (!skip) {
      output = new OUJ(output, traceLog, ".out", contentType.h());
    }
    output.BZ(Mq.EJ(delimiter));
    output.BZ(Lq.i);
    // Each part is opened on the temp path again before oQ writes it to the output.
    rootPart.j(this.tempPath.h());
    rootPart.oQ(output);
    output.BZ(Lq.i);
    for (int index = 0; index < this.parts.e(); index++) {
      OUp part = (OUp)this.parts.d(index);
      output.BZ(Mq.EJ(delimiter));
      output.BZ(Lq.i);
      part.j(this.tempPath.h());
      part.oQ(output);
      output.BZ(Lq.i);
    }
    output.BZ(Mq.EJ(delimiter));
    output.BZ(Mq.EJ("--"));
    output.BZ(Lq.i);
  }

  /// <summary>
  /// Does the same preparation as Cn but returns an OUt stream over this instance instead of
  /// writing, wrapped in the trace stream when the Outgoing category is enabled.
  /// </summary>
  public fs Ct() {
    bool skip = !(rootPart == null);
    if (!skip) {
      rootPart = new OUp();
      rootPart.j(this.tempPath.h());
    }
    rootPart.F("<" + startId.h() + ">");
    rootPart.v("application/soap+xml; charset=UTF-8");
    rootPart.oG(4);
    this.BuildEnvelope(null, null, null, null, null);
    rootPart.R(soapContent.Y());
    skip = !this.vO("Outgoing");
    if (!skip) {
      return new iL(new OUt(this), traceLog, ".out", contentType.h());
    }
    else {
      return new OUt(this);
    }
  }

  /// <summary>
  /// Matching is a case-insensitive substring test of the filter against the category, so a filter
  /// of IncomingMessage enables both IncomingMessage and Incoming, while a filter of Incoming does
  /// not enable IncomingMessage.
  /// </summary>
  public bool vO(string category) {
    if (traceLog == null) {
      return false;
    }
    return logFilter.ToLower().IndexOf("all".ToLower()) != -1 || !(logFilter.ToLower().IndexOf(category.ToLower()) == -1);
  }

  public void vF(string prefixes) {
    inclusivePrefixes = prefixes;
  }

  public void vZ(int level) {
    logLevel = level;
  }

  public bool CH() {
    return verified;
  }

  public bool Cp() {
    return decrypted;
  }

  public OUp Ca() {
    return rootPart;
  }

  public void As(OUp part) {
    rootPart = part;
  }

  public string CE() {
    return userName;
  }

  public void Av(string value) {
    userName = value;
  }

  public string CY() {
    return password;
  }

  public void AA(string value) {
    password = value;
  }

  public void Ak(string value) {
    role = value;
  }

  public bool CX() {
    return useUsernameToken;
  }

  public void Ar(bool value) {
    useUsernameToken = value;
  }

  public void Ay(int value) {
    passwordType = value;
  }

  public void Ac(bool value) {
    useNonce = value;
  }

  /// <summary>
  /// Log levels act as thresholds: debug needs 2 or more, info 1 or more and error 0 or more, so a
  /// negative level silences even errors. A message goes to the .log trace only when vO("log")
  /// holds, but it is raised as an event regardless.
  /// </summary>
  private void LogDebug(string message) {
    bool skip = logLevel >= 2;
    if (!skip) {
      return;
    }
    skip = !this.vO("log");
    if (!skip) {
      traceLog.t(".log", "[DEBUG]" + message + "\r\n");
    }
    this.FireLog("DEBUG", message);
  }

  private void LogInfo(string message) {
    bool skip = logLevel >= 1;
    if (!skip) {
      return;
    }
    skip = !this.vO("log");
    if (!skip) {
      traceLog.t(".log", "[INFO]" + message + "\r\n");
    }
    this.FireLog("INFO", message);
  }

  private void LogError(string message) {
    bool skip = logLevel >= 0;
    if (!skip) {
      return;
    }
    skip = !this.vO("log");
    if (!skip) {
      traceLog.t(".log", "[ERROR]" + message + "\r\n");
    }
    this.FireLog("ERROR", message);
  }

  /// <summary>
  /// Reads the stream in 3072-byte chunks while Bp returns data and Nl reports more, appending Mq.v
  /// of each buffer; a null stream logs an empty string.
  /// </summary>
  private void LogErrorContent(fs stream) {
    bool skip = logLevel >= 0;
    if (!skip) {
      return;
    }
    string content = "";
    skip = stream == null;
    if (!skip) {
      byte[] buffer = new byte[3072];
      int count = 0;
      bool more;
      do {
        count = stream.Bp(buffer);
        more = count > 0;
        if (!more) {
          break;
        }
        content += Mq.v(buffer);
        more = stream.Nl() > 0;
      }
      while (more);
    }
    skip = !this.vO("log");
    if (!skip) {
      traceLog.t(".log", "[ERROR]\r\n" + content + "\r\n");
    }
    this.FireLog("ERROR", content);
  }

  /// <summary>
  /// Logs the message at error level and throws Mz with the code, so every check that calls Fail
  /// stops the current operation there.
  /// </summary>
  private void Fail(int code, string message) {
    this.LogError(message);
    throw new Mz(code, message);
  }

  private void Fail(int code, System.Exception error) {
    this.Fail(code, error.Message);
  }

  /// <summary>
  /// Reports an error without throwing: it logs Error[code]: message at info level and raises
  /// FireError.
  /// </summary>
  public void X(int code, string message) {
    dk text = new dk();
    text.d("Error[");
    text.a(code);
    text.P("]: ");
    text.P(message);
    this.LogInfo(text.h());
    this.FireError(code, message);
  }

  /// <summary>
  /// Returns an empty string when keyInfo is null or holds no KeyIdentifier, searching the WSS 1.1
  /// namespace and then 1.0. An identifier must declare Base64Binary encoding or 1244 is thrown;
  /// its decoded bytes are rendered as text by Okt.d.
  /// </summary>
  private string GetKeyIdentifier(Mg keyInfo) {
    string result = "";
    bool skip = !(keyInfo == null);
    if (!skip) {
      return result;
    }
    Mg keyIdentifier = OUM.F(keyInfo, "KeyIdentifier", "http://docs.oasis-open.org/wss/oasis-wss-wssecurity-secext-1.1.xsd");
    skip = !(keyIdentifier == null);
    if (!skip) {
      keyIdentifier = OUM.F(keyInfo, "KeyIdentifier", "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd");
    }
    skip = keyIdentifier != null;
    if (!skip) {
      return result;
    }
    string value = keyIdentifier.n();
    string encoding = OUM.F(keyIdentifier, "EncodingType");
    skip = encoding.Equals("http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-soap-message-security-1.0#Base64Binary");
    if (!skip) {
      Fail(1244, "KeyIdentifier encoding type not supported:" + encoding);
    }
    dk text = new dk();
    byte[] bytes = Mq.a(value);
    Okt.d(bytes, bytes.Length, text);
    return text.h();
  }

  /// <summary>
  /// Resolves a wsse:Reference, searched in the WSS 1.0 namespace only, to a certificate built from
  /// a BinarySecurityToken that CC collected; with no Reference it returns null. The URI must be
  /// #id, and the reference and token value types must each be empty or X509v3, must agree when
  /// both are set and may not both be empty, else 1238. For example, URI #tok1 with no ValueType
  /// matches token tok1 typed X509v3.
  /// </summary>
  private pA GetReferencedCertificate(Mg keyInfo) {
    Mg reference = OUM.F(keyInfo, "Reference", "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd");
    bool skip = !(reference == null);
    if (!skip) {
      return null;
    }
    string uri = OUM.F(reference, "URI");
    string valueType = OUM.F(reference, "ValueType");
    skip = uri.StartsWith("#");
    if (!skip) {
      Fail(1238, "The key reference URI is not supported: " + uri);
    }
    skip = Mq.ED(valueType) || "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-x509-token-profile-1.0#X509v3".Equals(valueType);
    if (!skip) {
      Fail(1238, "The key reference type is not supported: " + valueType);
    }
    string tokenValue = null;
    string tokenValueType = "";
    string tokenId = Mq.WJ(uri, 1);
    for (int index = 0; index < tokenIds.e(); index++) {
      skip = !tokenIds.d(index).Equals((object)tokenId);
      if (!skip) {
        tokenValue = (string)tokenValues.d(index);
        tokenValueType = (string)tokenValueTypes.d(index);
        break;
      }
    }
    skip = !Mq.ED(tokenValue);
    if (!skip) {
      Fail(1238, "Cannot find the binary token for id: " + tokenId);
    }
    skip = Mq.ED(tokenValueType) || "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-x509-token-profile-1.0#X509v3".Equals(tokenValueType);
    if (!skip) {
      Fail(1238, "The key reference type is not supported: " + tokenValueType);
    }
    skip = Mq.ED(valueType) || valueType.Equals(tokenValueType);
    if (!skip) {
      Fail(1238, "The binary token value type is not correct, expected:" + valueType + ", but was: " + tokenValueType);
    }
    skip = !Mq.ED(valueType) || !Mq.ED(tokenValueType);
    if (!skip) {
      Fail(1238, "The key reference type is not specified.");
    }
    pA certificate = new pA(Mq.a(tokenValue));
    return certificate;
  }

  /// <summary>
  /// Reports the recipient key of the EncryptedKey at keyIndex to the event sink, with the data
  /// algorithm and key identifier. Issuer and serial come from the referenced token certificate
  /// when one resolves, otherwise from X509IssuerName and X509SerialNumber in KeyInfo.
  /// </summary>
  private void NotifyRecipient(int keyIndex, string algorithm) {
    Mg encryptedKey = xml.dH(encryptedKeyPaths.d(keyIndex).ToString());
    Mg keyInfo = OUM.F(encryptedKey, "KeyInfo", "http://www.w3.org/2000/09/xmldsig#");
    this.LogDebug("Recipient Key info:");
    this.LogDebug(xml.e(keyInfo.asn, keyInfo.m));
    pA certificate = GetReferencedCertificate(keyInfo);
    bool skip = this.eventSink == null;
    if (!skip) {
      string issuer = OUM.b(keyInfo, "X509IssuerName", "http://www.w3.org/2000/09/xmldsig#");
      string serial = OUM.b(keyInfo, "X509SerialNumber", "http://www.w3.org/2000/09/xmldsig#");
      skip = certificate == null;
      if (!skip) {
        issuer = certificate.VK();
        serial = certificate.WR();
      }
      this.eventSink.BA(issuer, serial, algorithm, this.GetKeyIdentifier(keyInfo));
    }
  }

  /// <summary>
  /// Same report for the signer; in addition, a still-null verification certificate is set to the
  /// referenced token certificate, and that assignment happens only when an event sink exists.
  /// </summary>
  private void NotifySigner(Mg keyInfo) {
    this.LogDebug("Signer Key info:");
    this.LogDebug(xml.e(keyInfo.asn, keyInfo.m));
    pA certificate = GetReferencedCertificate(keyInfo);
    bool skip = this.eventSink == null;
    if (!skip) {
      string issuer = OUM.b(keyInfo, "X509IssuerName", "http://www.w3.org/2000/09/xmldsig#");
      string serial = OUM.b(keyInfo, "X509SerialNumber", "http://www.w3.org/2000/09/xmldsig#");
      skip = certificate == null;
      if (!skip) {
        issuer = certificate.VK();
        serial = certificate.WR();
      }
      this.eventSink.BC(issuer, serial, this.GetKeyIdentifier(keyInfo));
      skip = !(this.t() == null);
      if (!skip) {
        this.g(certificate);
      }
    }
  }

  /// <summary>
  /// passwords and accepted are one-slot arrays the sink can write into, and VerifyUsernameToken
  /// reads both after the call.
  /// </summary>
  private void FireUsernameToken(string user, string[] passwords, string type, bool[] accepted) {
    if (this.eventSink != null) {
      this.eventSink.BB(user, passwords, type, accepted);
    }
  }

  private void FireLog(string level, string message) {
    if (this.eventSink != null) {
      this.eventSink.BZ(level, message);
    }
  }

  private pA decryptionCertificate;

  private pA verificationCertificate;

  private pA signingCertificate;

  private int resetState;

  /// <summary>
  /// Starts at 1, so info and error messages are logged but debug messages are not.
  /// </summary>
  private int logLevel = 1;

  /// <summary>
  /// Raw header bytes: the Content-Type from vc, the first line read by j, or the headers of the
  /// part that ReadNextPartHeaders read most recently.
  /// </summary>
  private byte[] partHeaders = Lq.tm;

  /// <summary>
  /// Envelope text, either received and edited during decryption or built by BuildEnvelope; all
  /// canonicalization and digests read from it.
  /// </summary>
  private dk soapContent = new dk();

  /// <summary>
  /// The start part, which is kept apart from parts.
  /// </summary>
  private OUp rootPart = null;

  private fL parts = new fL();

  private fs inputStream = null;

  /// <summary>
  /// Shared reader positioned between parts; j, vW, a and ReadNextPartHeaders all move it forward.
  /// </summary>
  private AW partReader = null;

  private fs outputStream = null;

  private dk contentType = new dk();

  /// <summary>
  /// Content id of the root part without angle brackets.
  /// </summary>
  private dk startId = new dk();

  private dk boundary = new dk();

  private dk headerContent = new dk();

  private dk headerId = new dk();

  private bool encryptHeader = false;

  private dk bodyContent = new dk();

  private bool encryptBody = true;

  /// <summary>
  /// Path of the Security element that CC processes; left empty, CC skips decryption and signature
  /// checks.
  /// </summary>
  private dk securityPath = new dk();

  /// <summary>
  /// Path searched for a UsernameToken; left empty, no token check runs.
  /// </summary>
  private dk usernameTokenPath = new dk();

  private fL encryptedKeyIds = new fL();

  private fL encryptedKeyPaths = new fL();

  /// <summary>
  /// Index-aligned with encryptedKeyIds and encryptedKeyPaths; a slot stays null until DecryptData
  /// decrypts that key.
  /// </summary>
  private fL decryptedKeys = new fL();

  /// <summary>
  /// tokenIds, tokenValueTypes and tokenValues share indexes, one entry per BinarySecurityToken.
  /// </summary>
  private fL tokenIds = new fL();

  private fL tokenValueTypes = new fL();

  private fL tokenValues = new fL();

  private Mb xml = null;

  private MH writer = null;

  /// <summary>
  /// When non-empty, j picks the Security element by this role or actor value instead of scanning.
  /// </summary>
  private dk actor = new dk();

  /// <summary>
  /// 1 means the SOAP 1.1 namespace and the actor attribute; 2, the default, means the 1.2
  /// namespace and role.
  /// </summary>
  private int soapVersion = 2;

  private string envelopePrefix = "soapenv";

  private string wssePrefix = "wsse";

  private string wsuPrefix = "wsu";

  /// <summary>
  /// Data encryption URI; X maps short names onto this form.
  /// </summary>
  private string encryptionAlgorithm = "http://www.w3.org/2001/04/xmlenc#tripledes-cbc";

  private string keyEncryptionAlgorithm = "http://www.w3.org/2001/04/xmlenc#rsa-oaep-mgf1p";

  private string oaepDigestAlgorithm = "SHA256";

  private string mgfAlgorithm = "SHA1";

  private string oaepParams = "";

  private string digestAlgorithm = "http://www.w3.org/2001/04/xmlenc#sha256";

  private string signatureAlgorithm = "http://www.w3.org/2001/04/xmldsig-more#rsa-sha256";

  private dk tempPath = new dk();

  private bool decrypted = false;

  private bool verified = false;

  private string userName = "";

  private string password = "";

  private string role = "";

  private bool useUsernameToken = false;

  /// <summary>
  /// 0, the default, sends PasswordDigest; any other value sends PasswordText.
  /// </summary>
  private int passwordType = 0;

  private bool useNonce = true;

  private dk extraBuffer = new dk();

  private string inclusivePrefixes = "";

  private int signerReferenceType = 0;

  private int recipientReferenceType = 0;

  private bool includePrefixList = true;

  private bool referenceOption = false;

  private bool noCertificateFallback = false;

  /// <summary>
  /// Recipient certificates; BuildEnvelope uses only the first one.
  /// </summary>
  private fL recipientCertificates = new fL();

  private ORH traceLog = null;

  private string logFilter = "all";

  /// <summary>
  /// Receives events only when the constructor's owner was an OOi.
  /// </summary>
  private OOi eventSink = null;
}
}
