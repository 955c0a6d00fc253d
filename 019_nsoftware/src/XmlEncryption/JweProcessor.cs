/*
 * Encrypts a payload into a dot-separated serialized token and decrypts such tokens back into
 * plaintext, using header settings kept in a reusable context. Every public operation opens an
 * input source and an output target first, reads the whole input into memory, and closes only the
 * streams it owns at the end. On encryption, predicates on the context header pick one
 * key-management branch; that branch produces an encrypted or derived content key, and
 * ContentCipher encrypts the payload before the parts are joined with dots. On decryption, the
 * protected header JSON is walked member by member, filling the context and the headers list and
 * raising events. The matching branch then recovers the content key and writes the plaintext.
 * Settings and the context persist between calls until ResetState clears them.
 */
namespace XmlEncryption {
using System;
/// <summary>
/// Keeps configuration, key material and the JOSE context across calls. ResetState clears most of
/// it, but leaves the close flags, serialization method, PBES2 settings, StrictValidation and
/// KeyEncoding as they are.
/// </summary>
internal sealed class JweProcessor : Constants {
  /// <summary>
  /// Shared by every operation. Setters write header choices into context.I before encryption, and
  /// decryption parsing overwrites the same object.
  /// </summary>
  private JoseContext context = new JoseContext();
  private ByteBuffer3 inputData = new ByteBuffer3();
  private ByteBuffer3 outputData = new ByteBuffer3();
  private ByteBuffer3 inputPath = new ByteBuffer3();
  private ByteBuffer3 outputPath = new ByteBuffer3();
  /// <summary>
  /// Checked only when output goes to OutputPath and no output stream was supplied.
  /// </summary>
  private bool overwrite;
  private ByteBuffer2 key = new ByteBuffer2();
  private ByteBuffer3 keyPassword = new ByteBuffer3();
  private int encryptionAlgorithm;
  private int contentEncryptionAlgorithm;
  /// <summary>
  /// The two close flags apply only to caller-supplied streams. Streams that OpenStreams creates
  /// itself are always owned and closed.
  /// </summary>
  private bool closeInputStream;
  private bool closeOutputStream;
  private int keyEncoding;
  private int serializationMethod;
  /// <summary>
  /// The PBES2 salt length and count defaults are set in the constructor. Decryption overwrites
  /// pbes2Count with the value from the parsed header.
  /// </summary>
  private int pbes2SaltLength;
  private int pbes2Count;
  private bool strictValidation;
  /// <summary>
  /// When true, encryption requires only Key and takes the direct branch, whatever the algorithm
  /// predicates say.
  /// </summary>
  private bool directKey;
  private CertificateRef keySource = null;

  private EntryList headers = new EntryList();
  /// <summary>
  /// Set by OpenStreams and read by CloseStreams. A stream that is not owned stays referenced after
  /// the call and is reused by the next operation.
  /// </summary>
  private bool ownsInput = false;
  private bool ownsOutput = false;
  private ByteStream inputStream = null;
  private ByteStream outputStream = null;
  protected internal IJweEventSink eventSink = null;

  /// <summary>
  /// Events go to the owner only if it implements IJweEventSink. ResetState runs before the
  /// defaults below and does not touch them.
  /// </summary>
  public JweProcessor(object owner, object license) : base(license) {
    if (owner is IJweEventSink) {
      eventSink = (IJweEventSink) owner;
    }
    ResetState();
    closeInputStream = true;
    closeOutputStream = true;
    serializationMethod = 0;
    keyEncoding = 0;
    pbes2SaltLength = 16;
    pbes2Count = 1000;
    strictValidation = false;
    directKey = false;
  }

  public void SetInputData(byte[] value) {
    inputData.o(value);
  }

  public byte[] GetInputData() {
    return inputData.xg();
  }

  public string GetInputPath() {
    return inputPath.xw();
  }

  public void SetInputPath(string value) {
    inputPath.v(value);
  }

  public string GetOutputPath() {
    return outputPath.xw();
  }

  public void SetOutputPath(string value) {
    outputPath.v(value);
  }

  public byte[] GetOutputData() {
    return outputData.xg();
  }

  public string GetAlgorithmName() {
    // Uses the same header value that SetAlgorithmName writes through m, which
    // ParseProtectedHeader also fills from the "kid" member.
    return ((JoseHeader) context.I).GetKeyId();
  }

  public void SetAlgorithmName(string value) {
    context.I.m(value);
  }

  public int GetCompressionAlgorithm() {
    string name = context.I.o();

    // An empty name maps to 0 and "DEF" to 1; any other name throws 102.
    return CompressionFromName(name);
  }

  public void SetCompressionAlgorithm(int value) {
    string name = CompressionToName(value);

    context.I.e(name);
  }

  public int GetContentEncryptionAlgorithm() {
    return context.I.S();
  }

  public void SetContentEncryptionAlgorithm(int value) {
    // The value is also kept locally, because parsing overwrites the context and StrictValidation
    // needs the caller's original value to compare against.
    contentEncryptionAlgorithm = value;
    context.I.Q(value);
  }

  public int GetEncryptionAlgorithm() {
    return context.I.c();
  }

  public void SetEncryptionAlgorithm(int value) {
    // Kept locally for the same StrictValidation comparison in DecryptContentAsync.
    encryptionAlgorithm = value;
    context.I.p(value);
  }

  public string GetKeyPassword() {
    return keyPassword.xw();
  }

  public void SetKeyPassword(string value) {
    keyPassword.v(value);
  }

  public byte[] GetKey() {
    return key.m();
  }

  public void SetKey(byte[] value) {
    key.o(value);
  }

  public bool GetOverwrite() {
    return overwrite;
  }

  public void SetOverwrite(bool value) {
    overwrite = value;
  }

  public EntryList GetHeaders() {
    return headers;
  }

  public void SetKeySource(CertificateRef value) {
    keySource = value;
  }

  public CertificateRef GetKeySource() {
    return keySource;
  }

  public async System.Threading.Tasks.Task ResetAsync() {
    ResetState();
  }

  public async System.Threading.Tasks.Task EncryptAsync() {
    await EncryptProcessAsync();
  }

  public async System.Threading.Tasks.Task DecryptAsync() {
    await DecryptProcessAsync();
  }

  public async System.Threading.Tasks.Task ReadHeaderAsync() {
    await ParseHeaderAsync();
  }

  /// <summary>
  /// Entries added here are pushed into the context by WrapKeyAsync, so they end up in the header
  /// written on encryption.
  /// </summary>
  public async System.Threading.Tasks.Task NotifyHeaderParamAsync(string name, string value, int index) {
    JoseHeader.AddHeader(headers, name, value, index);
  }

  /// <summary>
  /// The stream is closed after processing only if CloseInputStreamAfterProcess is true.
  /// </summary>
  public async System.Threading.Tasks.Task SetInputStreamAsync(ByteStream stream) {
    inputStream = stream;
  }

  public async System.Threading.Tasks.Task SetOutputStreamAsync(ByteStream stream) {
    outputStream = stream;
  }

  /// <summary>
  /// Each known name branches on request.b(). When it is true, the current value is returned as
  /// text. Otherwise the request value is stored and an empty string is returned.
  /// </summary>
  protected internal override async System.Threading.Tasks.Task<string> ApplyPropertyAsync(PropertyRequest request) {
    if (request.p("SerializationMethod")) {
      if (request.b()) {
        return serializationMethod.ToString() ?? "";
      }
      serializationMethod = request.o();
      return "";
    }
    if (request.p("PBES2Count")) {
      if (request.b()) {
        return pbes2Count.ToString() ?? "";
      }
      pbes2Count = request.o();
      return "";
    }
    if (request.p("PBES2SaltLength")) {
      if (request.b()) {
        return pbes2SaltLength.ToString() ?? "";
      }
      pbes2SaltLength = request.o();
      return "";
    }
    if (request.p("CloseInputStreamAfterProcess")) {
      if (request.b()) {
        return closeInputStream.ToString() ?? "";
      }
      closeInputStream = request.c();
      return "";
    }
    if (request.p("CloseOutputStreamAfterProcess")) {
      if (request.b()) {
        return closeOutputStream.ToString() ?? "";
      }
      closeOutputStream = request.c();
      return "";
    }
    if (request.p("CompressionAlgorithm")) {
      if (request.b()) {
        return GetCompressionAlgorithm().ToString() ?? "";
      }
      // Goes through SetCompressionAlgorithm, so any value other than 0 or 1 throws 102.
      SetCompressionAlgorithm(request.o());
      return "";
    }
    if (request.p("PartyUInfo")) {
      if (request.b()) {
        return context.I.m();
      }
      context.I.o(request.W());
      return "";
    }
    if (request.p("PartyVInfo")) {
      if (request.b()) {
        return context.I.r();
      }
      context.I.G(request.W());
      return "";
    }
    if (request.p("StrictValidation")) {
      if (request.b()) {
        return strictValidation.ToString() ?? "";
      }
      strictValidation = request.c();
      return "";
    }
    if (request.p("KeyEncoding")) {
      if (request.b()) {
        return keyEncoding.ToString() ?? "";
      }
      keyEncoding = request.o();
      return "";
    }
    // RawHeader can only be read; a request that sets it falls through to the base class.
    if (request.p("RawHeader") && request.b()) {
      return context.I.ToString() ?? "";
    }
    // Names not matched above are handled by the base class.
    return await base.ApplyPropertyAsync(request);
  }

  /// <summary>
  /// Also zeroes both stored algorithm values, so after a reset StrictValidation expects 0 for
  /// both.
  /// </summary>
  private void ResetState() {
    context.m();
    inputData.xF();
    outputData.xF();
    inputPath.xF();
    outputPath.xF();
    key.U();
    keyPassword.xF();
    headers.Clear();
    overwrite = false;
    ownsInput = false;
    ownsOutput = false;
    keySource = null;
    contentEncryptionAlgorithm = 0;
    encryptionAlgorithm = 0;
  }

  private void OpenStreams() {
    // This check runs before anything is opened, so failing here leaves nothing to close.
    if ((outputStream == null) && (outputPath.xu() > 0) && !overwrite && BufferCipher.d(outputPath.xw())) {
      throw new ArchiveException(107, "OutputFile already exists and Overwrite is False.");
    }
    // Both flags are cleared first so a failure below cannot leave ownership from an earlier call
    // in place.
    ownsInput = ownsOutput = false;
    if (inputStream == null) {
      ownsInput = true;
      if (inputPath.xu() > 0) {
        try {
          inputStream = new FileInputStream(inputPath.xw());
        } catch (System.IO.FileNotFoundException ex) {
          throw new ArchiveException(305, "An I/O exception has occurred: " + ArchiveException.k(ex));
        }
      } else {
        // With no stream and no path, the input comes from InputData, which is empty if it was
        // never set.
        inputStream = new ByteSource(inputData.xg());
      }
    } else {
      ownsInput = closeInputStream;
    }
    if (outputStream == null) {
      ownsOutput = true;
      if (outputPath.xu() > 0) {
        try {
          outputStream = new ArchiveOutputStream(outputPath.xw());
        } catch (System.IO.FileNotFoundException ex) {
          // The input stream is already open at this point, so it is released before the error is
          // thrown.
          CloseStreams();
          throw new ArchiveException(306, "An I/O exception has occurred: " + ArchiveException.k(ex));
        }
      } else {
        // CloseStreams copies this buffer into OutputData before closing it.
        outputStream = new MemoryOutputStream();
      }
    } else {
      ownsOutput = closeOutputStream;
    }
  }

  /// <summary>
  /// Output is handled after input, and the memory contents are captured before the stream is
  /// closed. Any IOException becomes error 304.
  /// </summary>
  private void CloseStreams() {
    try {
      if (ownsInput && (inputStream != null)) {
        inputStream.VF();
        inputStream = null;
      }
      if (ownsOutput && (outputStream != null)) {
        // Only an in-memory target updates OutputData. Output to a file or to a caller's stream
        // leaves it unchanged.
        if (outputStream is MemoryOutputStream) {
          outputData.o(((MemoryOutputStream) outputStream).c());
        }
        outputStream.VF();
        outputStream = null;
      }
    } catch (System.IO.IOException) {
      throw new ArchiveException(304, "Error writing data.");
    }
  }

  /// <summary>
  /// All key requirements are checked before OpenStreams, so a configuration error never creates or
  /// truncates the output file. The predicates checked here are the same ones WrapKeyAsync uses to
  /// choose its branch.
  /// </summary>
  private async System.Threading.Tasks.Task EncryptProcessAsync() {
    if (directKey) {
      if (!(key.v() > 0)) {
        throw new ArchiveException(109, "Key must be set.");
      }
    } else {
      // The cL and cw branches need KeySource, the cc, co and cY branches need Key, and the cB
      // branch needs KeyPassword.
      if ((context.I.cL() || context.I.cw()) && !HasKeySource()) {
        throw new ArchiveException(110, "Certificate (or RecipientCert) must be set for the selected algorithm.");
      }
      if ((context.I.cc() || context.I.co() || context.I.cY()) && !(key.v() > 0)) {
        throw new ArchiveException(109, "Key must be set for the selected algorithm.");
      }
      if (context.I.cB() && !(keyPassword.xu() > 0)) {
        throw new ArchiveException(108, "KeyPassword must be set for the selected algorithm.");
      }
    }
    OpenStreams();
    try {
      await WrapKeyAsync(context);
      await WriteOutputAsync(context);
      // Cleared once the output is written, so this part is not carried into the next operation.
      context.k.xF();
    } finally {
      CloseStreams();
    }
  }

  /// <summary>
  /// No key checks happen up front; each branch of DecryptContentAsync reports a missing key or
  /// header when it runs.
  /// </summary>
  private async System.Threading.Tasks.Task DecryptProcessAsync() {
    OpenStreams();
    try {
      ByteBuffer3 serialized = new ByteBuffer3();
      // The whole input is buffered and treated as text before any parsing starts.
      await CompactSerializer.CopyStreamAsync(inputStream, serialized);
      await ParseSerializedAsync(serialized.xw(), context);
      await DecryptContentAsync(context);
      serialized = null;
    } finally {
      CloseStreams();
    }
  }

  /// <summary>
  /// Same as decryption but stops after parsing. This fills the context and the headers list and
  /// raises the HeaderParam and RecipientInfo events without decrypting. Both streams are still
  /// opened and closed.
  /// </summary>
  private async System.Threading.Tasks.Task ParseHeaderAsync() {
    OpenStreams();
    try {
      ByteBuffer3 serialized = new ByteBuffer3();
      await CompactSerializer.CopyStreamAsync(inputStream, serialized);
      await ParseSerializedAsync(serialized.xw(), context);
      serialized = null;
    } finally {
      CloseStreams();
    }
  }

  private async System.Threading.Tasks.Task WrapKeyAsync(JoseContext ctx) {
    ByteBuffer3 payload = new ByteBuffer3();
    await CompactSerializer.CopyStreamAsync(inputStream, payload);
    // The headers list goes into the context before any branch runs, so entries added through
    // NotifyHeaderParamAsync reach the written header.
    context.I.cY(headers);
    // directKey is tested first, so it overrides whatever algorithm the header names.
    if (directKey || ctx.I.cc()) {
      ByteBuffer2 keyBytes = new ByteBuffer2();
      BufferCipher.b(key, keyEncoding, keyBytes);
      EncryptDirect(keyBytes.m(), payload.xg(), ctx);
      keyBytes = null;
    } else if (ctx.I.cL()) {
      EncryptWithRsa(keySource, payload.xg(), ctx);
    } else if (ctx.I.cY() || ctx.I.co()) {
      ByteBuffer2 keyBytes = new ByteBuffer2();
      BufferCipher.b(key, keyEncoding, keyBytes);
      EncryptWithAesKeyWrap(keyBytes.m(), payload.xg(), ctx);
      keyBytes = null;
    } else if (ctx.I.cB()) {
      // The count is written into the header first, because EncryptWithPbes2 reads it back with
      // ctx.I.Q() and the header must carry it for decryption.
      ctx.I.I(pbes2Count);
      EncryptWithPbes2(keyPassword.xw(), pbes2SaltLength, payload.xg(), ctx);
    } else if (ctx.I.cw()) {
      EncryptWithEcdh(keySource, payload.xg(), ctx);
    } else {
      throw new ArchiveException(104, "Unsupported EncryptionAlgorithm.");
    }
  }

  /// <summary>
  /// With StrictValidation on, the parsed algorithms must equal the values given to the setters.
  /// Otherwise whatever the token names is used.
  /// </summary>
  private async System.Threading.Tasks.Task DecryptContentAsync(JoseContext ctx) {
    byte[] plaintext = null;
    if (strictValidation) {
      if (!(ctx.I.c() == encryptionAlgorithm)) {
        throw new ArchiveException(115, "Error decrypting: Invalid EncryptionAlgorithm.");
      }
      if (!(ctx.I.S() == contentEncryptionAlgorithm)) {
        throw new ArchiveException(115, "Error decrypting: Invalid ContentEncryptionAlgorithm.");
      }
    }
    // Unlike encryption, directKey is not consulted here; only the parsed header predicates choose
    // the branch.
    if (ctx.I.cL()) {
      plaintext = DecryptWithRsa(keySource, ctx);
    } else if (ctx.I.cc()) {
      ByteBuffer2 keyBytes = new ByteBuffer2();
      BufferCipher.b(key, keyEncoding, keyBytes);
      plaintext = DecryptDirect(keyBytes.m(), ctx);
      keyBytes = null;
    } else if (ctx.I.cY() || ctx.I.co()) {
      ByteBuffer2 keyBytes = new ByteBuffer2();
      BufferCipher.b(key, keyEncoding, keyBytes);
      plaintext = DecryptWithAesKeyWrap(keyBytes.m(), ctx);
      keyBytes = null;
    } else if (ctx.I.cB()) {
      plaintext = DecryptWithPbes2(keyPassword.xw(), ctx);
      // The iteration count from the token replaces the configured one, so reading PBES2Count
      // afterwards shows it.
      pbes2Count = ctx.I.Q();
    } else if (ctx.I.cw()) {
      plaintext = DecryptWithEcdh(keySource, ctx);
    } else {
      throw new ArchiveException(104, "Unsupported EncryptionAlgorithm.");
    }
    try {
      // If plaintext is null, nothing is written and the call still completes.
      if (plaintext != null) {
        await outputStream.BR(plaintext, 0, plaintext.Length);
      }
    } catch (System.IO.IOException ex) {
      throw new ArchiveException((System.Exception) ex, 112, "Error writing data.");
    }
    plaintext = null;
  }

  /// <summary>
  /// Writes the header from ctx.I.co followed by ctx.S, ctx.k, ctx.x and ctx.w, separated by dots,
  /// each passed through BufferCipher.u. Empty S, k or w parts leave empty segments. For example,
  /// with ctx.S empty the result has the form header..k.x.w, with two adjacent dots.
  /// </summary>
  private async System.Threading.Tasks.Task WriteOutputAsync(JoseContext ctx) {
    ByteBuffer3 output = new ByteBuffer3();
    if (serializationMethod == 0) {
      ctx.I.co(output);
      output.I('.');
      if (ctx.S.xu() > 0) {
        BufferCipher.u(ctx.S.xg(), 0, ctx.S.xu(), output);
      }
      output.I('.');
      if (ctx.k.xu() > 0) {
        BufferCipher.u(ctx.k.xg(), 0, ctx.k.xu(), output);
      }
      output.I('.');
      BufferCipher.u(ctx.x.xg(), 0, ctx.x.xu(), output);
      output.I('.');
      if (ctx.w.xu() > 0) {
        BufferCipher.u(ctx.w.xg(), 0, ctx.w.xu(), output);
      }
    } else {
      // Any other serialization value fails here, after the key and content work in WrapKeyAsync
      // has already run.
      throw new ArchiveException(116, "JSON Serialization is not supported.");
    }
    try {
      await outputStream.BR(output.xg(), 0, output.xu());
    } catch (System.IO.IOException ex) {
      throw new ArchiveException((System.Exception) ex, 112, "Error writing data.");
    }
  }

  private async System.Threading.Tasks.Task ParseSerializedAsync(string serialized, JoseContext ctx) {
    // Input for which r returns zero or less is rejected before any splitting.
    if (r(serialized) <= 0) {
      throw new ArchiveException(116, "No data to parse.");
    }
    StringList segments = new StringList();
    CompactSerializer.ParseSegments(serialized, segments);
    // Exactly five segments take the compact path. Segments 1 to 4 are decoded into S, k, x and w,
    // the same order WriteOutputAsync writes them in, and each buffer is cleared first.
    if (segments.X() == 5) {
      serializationMethod = 0;
      ParseProtectedHeader(segments.p(0), ctx.I);
      ctx.S.xF();
      BufferCipher.g(segments.p(1), ctx.S);
      ctx.k.xF();
      BufferCipher.g(segments.p(2), ctx.k);
      ctx.x.xF();
      BufferCipher.g(segments.p(3), ctx.x);
      ctx.w.xF();
      BufferCipher.g(segments.p(4), ctx.w);
    } else {
      // Any other segment count is parsed as JSON only to pick the error. Malformed JSON gives
      // 101, and well-formed JSON gives 116 after serializationMethod is set to 1. That value
      // persists, so a later Encrypt also fails until the property is set back to 0.
      JsonWriter json = new JsonWriter(this, this);
      json.SetInputText(serialized);
      json.SetBuildDom(true);
      try {
        await json.ProcessInputAsync();
      } catch (ArchiveException) {
        throw new ArchiveException(101, "Invalid JSON serialized JWE value.");
      }
      serializationMethod = 1;
      throw new ArchiveException(116, "JSON deserialize is not supported.");
    }
    // Runs after every header member has been stored, so critical names can be checked against the
    // full set.
    if (!((JoseHeader) ctx.I).ValidateCriticalHeaders()) {
      throw new ArchiveException(111, "A header parameter defined as critical is not present.");
    }
  }

  /// <summary>
  /// Clears the headers list and the header, stores the encoded header text, then decodes it and
  /// walks its top-level JSON members in order. Each member is first recorded in the headers list
  /// and raised as an event. It is then dispatched by name to a dedicated header field, or stored
  /// through the generic p(name, value, type).
  /// </summary>
  private void ParseProtectedHeader(string encodedHeader, IJweHeaderBuilder header) {
    ByteBuffer3 decoded = new ByteBuffer3();
    headers.Clear();
    header.iL();
    header.cB(encodedHeader);
    BufferCipher.g(encodedHeader, decoded);
    // JSON paths are 1-based, so the first member is [1].
    int index = 1;
    ByteBuffer3 path = new ByteBuffer3();
    ByteBuffer3 bytes = new ByteBuffer3();
    bool found;
    JsonWriter json = new JsonWriter(null, new object());
    json.SetInputText(decoded.xw());
    json.SetBuildDom(true);
    json.SetStringProcessing(1);
    json.SetShowXText(true);
    json.ProcessInput();
    // The first member uses an absolute path; later ones use a sibling path. For example, after
    // the first member, index is 2 and the next path is "../[2]".
    path.v("/json/[1]");
    found = json.IsValidToken(path.xw());
    while (found) {
      ByteBuffer3 name = new ByteBuffer3();
      name.v(json.GetCurrentText());
      string value = json.GetRecordEnd();
      int valueType = json.GetDepth();
      JoseHeader.AddHeader(headers, name.xw(), value, valueType);
      RaiseHeaderParam(name.xw(), value, valueType);
      // The algorithm is stored before cv checks it, and an unsupported value throws 104 with the
      // value appended.
      if (name.Q("alg")) {
        header.a(value);
        if (header.cv()) {
          ByteBuffer3 message = new ByteBuffer3();
          message.k("Unsupported JWE key encryption algorithm ");
          message.k(value);
          throw new ArchiveException(104, message.xw());
        }
      } else if (name.Q("enc")) {
        header.W(value);
        if (header.cG()) {
          ByteBuffer3 message = new ByteBuffer3();
          message.k("Unsupported JWE ContentEncryptionAlgorithm.");
          message.k(value);
          throw new ArchiveException(103, message.xw());
        }
      } else if (name.Q("zip")) {
        header.e(value);
      } else if (name.Q("cty")) {
        header.c(value);
      } else if (name.Q("crit")) {
        header.Y(value);
      } else if (name.Q("jwk")) {
        ((JoseHeader) header).AddJwk(value);
      } else if (name.Q("jku")) {
        header.v(value);
      } else if (name.Q("kid")) {
        header.m(value);
      } else if (name.Q("typ")) {
        ((JoseHeader) header).SetType(value);
      } else if (name.Q("x5c")) {
        header.r(value);
      } else if (name.Q("x5t")) {
        ((JoseHeader) header).AddX5t(value);
      } else if (name.Q("x5t#S256")) {
        header.Q(value);
      } else if (name.Q("x5u")) {
        header.X(value);
      } else if (name.Q("p2s")) {
        // The shared bytes buffer is cleared before each decode so a previous member's bytes
        // cannot carry over.
        bytes.xF();
        BufferCipher.g(value, bytes);
        header.T(bytes.xg());
      } else if (name.Q("p2c")) {
        // int.Parse throws FormatException, not ArchiveException, when the p2c value is not a
        // number.
        header.I(int.Parse(value));
      } else if (name.Q("iv")) {
        bytes.xF();
        BufferCipher.g(value, bytes);
        header.e(bytes.xg());
      } else if (name.Q("tag")) {
        bytes.xF();
        BufferCipher.g(value, bytes);
        header.p(bytes.xg());
      } else if (name.Q("apu")) {
        bytes.xF();
        BufferCipher.g(value, bytes);
        header.k(bytes.xg());
      } else if (name.Q("apv")) {
        bytes.xF();
        BufferCipher.g(value, bytes);
        header.U(bytes.xg());
      } else if (name.Q("epk")) {
        // The parser itself is passed, so the nested epk object is read from the current member.
        header.l(json);
      } else {
        header.p(name.xw(), value, valueType);
      }
      index++;
      path.v("../[");
      path.U(index);
      path.I(']');
      found = json.IsValidToken(path.xw());
    }
    // Raised once, after all members are processed.
    RaiseRecipientInfo(((JoseHeader) header).GetKeyId(), header.Y());
  }

  /// <summary>
  /// The reverse of CompressionFromName: 0 gives an empty name, 1 gives "DEF", and anything else
  /// throws 102.
  /// </summary>
  private string CompressionToName(int value) {
    if (value == 0) {
      return "";
    } else if (value == 1) {
      return "DEF";
    } else {
      throw new ArchiveException(102, "Unsupported compression algorithm.");
    }
  }

  private int CompressionFromName(string value) {
    ByteBuffer3 name = new ByteBuffer3();
    name.v(value);
    if (name.xu() <= 0) {
      return 0;
    } else if (name.Q("DEF")) {
      return 1;
    } else {
      throw new ArchiveException(102, "Unsupported compression algorithm.");
    }
  }

  private bool HasKeySource() {
    return keySource != null;
  }

  /// <summary>
  /// Value 0 selects no OAEP. Value 1 selects OAEP with hash id 0 and SHA1 for MGF1. Value 2
  /// selects OAEP with hash id 2 and SHA256 for MGF1. Any other value throws 104.
  /// </summary>
  private static void ConfigureRsaPadding(CryptoProcessor rsa, int algorithm) {
    if (algorithm == 0) {
      rsa.SetUseOaep(false);
    } else if (algorithm == 1) {
      rsa.SetUseOaep(true);
      rsa.SetHashAlgorithmId(0);
      rsa.SetMgf1HashAlgorithm("SHA1");
    } else if (algorithm == 2) {
      rsa.SetUseOaep(true);
      rsa.SetHashAlgorithmId(2);
      rsa.SetMgf1HashAlgorithm("SHA256");
    } else {
      throw new ArchiveException(104, "Invalid EncryptionAlgorithm.");
    }
    rsa.SetUseEncoding(false);
  }

  /// <summary>
  /// A fresh content key sized by ctx.I.e() is encrypted to the recipient certificate, and the
  /// result goes into ctx.S. The same unencrypted key then encrypts the payload through
  /// ContentCipher.k.
  /// </summary>
  private static void EncryptWithRsa(CertificateRef cert, byte[] payload, JoseContext ctx) {
    ByteBuffer3 contentKey = new ByteBuffer3();
    BufferCipher.S(contentKey, ctx.I.e());
    CryptoProcessor rsa = new CryptoProcessor(null, new object());
    rsa.SetRecipientCertificate(cert);
    ConfigureRsaPadding(rsa, ctx.I.c());
    rsa.SetDataBuffer(contentKey.xg());
    rsa.EncryptForRecipient();
    ctx.S.o(rsa.GetOutputBuffer());
    ContentCipher cipher = new ContentCipher();
    cipher.k(contentKey.xg(), payload, ctx);
  }

  /// <summary>
  /// Sets the certificate as the private key and runs rsa.Encrypt() over ctx.S. The content key
  /// recovered that way is handed to ContentCipher.I.
  /// </summary>
  private static byte[] DecryptWithRsa(CertificateRef cert, JoseContext ctx) {
    ByteBuffer3 contentKey = new ByteBuffer3();
    int algorithm = ctx.I.c();
    CryptoProcessor rsa = new CryptoProcessor(null, new object());
    rsa.SetPrivateKey(cert);
    ConfigureRsaPadding(rsa, algorithm);
    rsa.SetDataBuffer(ctx.S.xg());
    try {
      rsa.Encrypt();
      contentKey.o(rsa.GetOutputBuffer());
    } catch (ArchiveException) {
      if (algorithm != 0) {
        throw;
      }
    }
    // If algorithm 0 produced no key, a fresh key of length ctx.I.e() is substituted, and
    // decryption continues with it instead of failing at the RSA step.
    if ((algorithm == 0) && (contentKey.xu() == 0)) {
      BufferCipher.S(contentKey, ctx.I.e());
    }
    ContentCipher cipher = new ContentCipher();
    return cipher.I(contentKey.xg(), ctx);
  }

  /// <summary>
  /// Builds the KDF inputs for the agreement: each of the algorithm id, PartyUInfo and PartyVInfo
  /// is prefixed with its length as four big-endian bytes. For example, a 7-byte id gives 00 00 00
  /// 07 followed by the id.
  /// </summary>
  private static void DeriveEcdhKey(EcKey privateKey, EcKey publicKey, JoseContext ctx, ByteBuffer3 derivedKey) {
    int keyLength = 0;
    ByteBuffer3 algorithmId = new ByteBuffer3();
    int algorithm = ctx.I.c();
    // For algorithm 7, the length comes from ctx.I.e() and the id from ctx.I.X(). For 8, 9 and 10,
    // the lengths are 16, 24 and 32 bytes and the id comes from ctx.I.Y(). Any other value leaves
    // keyLength at 0.
    if (algorithm == 7) {
      keyLength = ctx.I.e();
      algorithmId.v(ctx.I.X());
    } else {
      if (algorithm == 8) {
        keyLength = 16;
      } else if (algorithm == 9) {
        keyLength = 24;
      } else if (algorithm == 10) {
        keyLength = 32;
      }
      algorithmId.v(ctx.I.Y());
    }
    ByteBuffer2 algorithmIdBytes = new ByteBuffer2();
    byte[] lengthBytes = new byte[4];
    WriteUInt32BigEndian((uint) algorithmId.xu(), lengthBytes, 0);
    algorithmIdBytes.a(lengthBytes);
    algorithmIdBytes.c(algorithmId.xg(), algorithmId.xu());
    byte[] partyUInfo = ctx.I.v();
    byte[] partyVInfo = ctx.I.G();
    ByteBuffer2 partyUBytes = new ByteBuffer2();
    lengthBytes = new byte[4];
    WriteUInt32BigEndian((uint) partyUInfo.Length, lengthBytes, 0);
    partyUBytes.a(lengthBytes);
    partyUBytes.a(partyUInfo);
    ByteBuffer2 partyVBytes = new ByteBuffer2();
    WriteUInt32BigEndian((uint) partyVInfo.Length, lengthBytes, 0);
    partyVBytes.a(lengthBytes);
    partyVBytes.a(partyVInfo);
    byte[] suppPubInfo = new byte[4];
    // The key length is given in bits; for example, 16 bytes becomes 128, written as 00 00 00 80.
    WriteUInt32BigEndian((uint) (keyLength * 8), suppPubInfo, 0);
    AsymmetricCryptoTransform ecc = new AsymmetricCryptoTransform(null, new object());
    ecc.SetConcatAlgorithmIdBytes(algorithmIdBytes.m());
    ecc.SetConcatPartyUInfoBytes(partyUBytes.m());
    ecc.SetConcatPartyVInfoBytes(partyVBytes.m());
    ecc.SetConcatSuppPubInfoBytes(suppPubInfo);
    ecc.SetConcatSuppPrivInfoBytes(null);
    ecc.SetAlgorithm(13);
    ecc.SetKey(privateKey);
    ecc.SetRecipientKey(publicKey);
    ecc.Encrypt();
    byte[] sharedSecret = ecc.GetOutputData();
    // The agreement output is cut to keyLength bytes by W.
    derivedKey.W(sharedSecret, keyLength);
  }

  /// <summary>
  /// Any failure to build a key becomes 110. When publicOnly is false, the key must also hold a
  /// private part.
  /// </summary>
  private static EcKey GetEcKey(CertificateRef cert, bool publicOnly) {
    EcKey ecKey = null;
    try {
      ecKey = CompactSerializer.CreateKeyResult(cert);
    } catch (ArchiveException) {
      throw new ArchiveException(110, "Missing or invalid certificate.");
    }
    if (!publicOnly && ecKey.HasNoPrivateKey()) {
      throw new ArchiveException(110, "Certificate must have private key.");
    }
    return ecKey;
  }

  /// <summary>
  /// Loading the recipient's key format produces a new key pair in ecc. A copy of it is kept and
  /// later stored in the header through Y, so the other side can repeat the agreement.
  /// </summary>
  private static void EncryptWithEcdh(CertificateRef cert, byte[] payload, JoseContext ctx) {
    EcKey recipientKey = GetEcKey(cert, true);
    AsymmetricCryptoTransform ecc = new AsymmetricCryptoTransform(null, new object());
    ecc.LoadKey(recipientKey.GetFormat());
    EcKey ephemeralKey = ecc.GetKey();
    EcKey ephemeralCopy = new EcKey();
    ephemeralCopy.CopyFrom(ephemeralKey);
    ByteBuffer3 agreedKey = new ByteBuffer3();
    DeriveEcdhKey(ephemeralKey, recipientKey, ctx, agreedKey);
    ByteBuffer3 contentKey = new ByteBuffer3();
    // For algorithm 7 the agreed key is itself the content key and ctx.S is left empty. Otherwise
    // a fresh content key is wrapped with the agreed key and stored in ctx.S.
    if (ctx.I.c() == 7) {
      contentKey.Ek(agreedKey);
      ctx.S.xF();
    } else {
      ByteBuffer3 wrapKey = new ByteBuffer3();
      BufferCipher.S(contentKey, ctx.I.e());
      wrapKey.Ek(agreedKey);
      AesKeyWrap wrapper = new AesKeyWrap();
      byte[] wrapped;
      try {
        wrapped = wrapper.H(wrapKey.xg(), contentKey.xg(), 0, contentKey.xu());
      } catch (System.Exception ex) {
        throw new ArchiveException(ex, 114, "Error encrypting: Failed to wrap AES key");
      }
      ctx.S.o(wrapped);
    }
    ctx.I.Y(ephemeralCopy);
    ContentCipher cipher = new ContentCipher();
    cipher.k(contentKey.xg(), payload, ctx);
  }

  /// <summary>
  /// Needs the ephemeral key from the header, and the recipient's private key must have the same
  /// format as that ephemeral key. It then mirrors EncryptWithEcdh: for algorithm 7 it uses the
  /// agreed key directly, otherwise it unwraps ctx.S.
  /// </summary>
  private static byte[] DecryptWithEcdh(CertificateRef cert, JoseContext ctx) {
    EcKey ephemeralKey = ctx.I.a();
    if (ephemeralKey.IsEmpty()) {
      throw new ArchiveException(115, "Error decrypting: The \"epk\" header parameter is not present.");
    }
    EcKey privateKey;
    ByteBuffer3 agreedKey = new ByteBuffer3();
    privateKey = GetEcKey(cert, false);
    if (!(privateKey.GetFormat() == ephemeralKey.GetFormat())) {
      throw new ArchiveException(110, "Invalid certificate.");
    }
    DeriveEcdhKey(privateKey, ephemeralKey, ctx, agreedKey);
    ByteBuffer3 contentKey = new ByteBuffer3();
    if (ctx.I.c() == 7) {
      contentKey.Ek(agreedKey);
    } else {
      AesKeyWrap wrapper = new AesKeyWrap();
      try {
        contentKey.o(wrapper.P(agreedKey.xg(), ctx.S.xg(), 0, ctx.S.xu()));
      } catch (System.Exception ex) {
        throw new ArchiveException(ex, 115, "Error decrypting: Failed to unwrap AES key.");
      }
    }
    ContentCipher cipher = new ContentCipher();
    return cipher.I(contentKey.xg(), ctx);
  }

  private static void EncryptDirect(byte[] contentKey, byte[] payload, JoseContext ctx) {
    ContentCipher cipher = new ContentCipher();
    cipher.k(contentKey, payload, ctx);
  }

  private static byte[] DecryptDirect(byte[] contentKey, JoseContext ctx) {
    ContentCipher cipher = new ContentCipher();
    return cipher.I(contentKey, ctx);
  }

  /// <summary>
  /// The wrapping key's size is checked against the algorithm first. The co branch encrypts the
  /// content key with AesTransform, using a 12-byte IV and a 128 value set through PY. That branch
  /// stores the IV and the output of GO in the header through e and p, and the encrypted key in
  /// ctx.S. The other branch uses AesKeyWrap.
  /// </summary>
  private static void EncryptWithAesKeyWrap(byte[] wrapKey, byte[] payload, JoseContext ctx) {
    ByteBuffer3 contentKey = new ByteBuffer3();
    CheckKeySize(wrapKey, ctx);
    BufferCipher.S(contentKey, ctx.I.e());
    ContentCipher cipher;
    if (ctx.I.co()) {
      ByteBuffer3 iv = new ByteBuffer3();
      BufferCipher.S(iv, 12);
      AesTransform aes = new AesTransform(null, new object());
      aes.b(6);
      aes.Y(wrapKey);
      aes.H(iv.xg());
      aes.Pl(null);
      aes.PY(128);
      aes.l(contentKey.xg());
      aes.GJ();
      ctx.I.e(iv.xg());
      ctx.I.p(aes.GO());
      ctx.S.o(aes.S());
    } else {
      AesKeyWrap wrapper = new AesKeyWrap();
      try {
        ctx.S.o(wrapper.H(wrapKey, contentKey.xg(), 0, contentKey.xu()));
      } catch (System.Exception ex) {
        throw new ArchiveException(ex, 114, "Error encrypting: Failed to wrap AES key");
      }
    }
    cipher = new ContentCipher();
    cipher.k(contentKey.xg(), payload, ctx);
  }

  /// <summary>
  /// The co branch needs both the IV and the tag from the header and returns 105 without them.
  /// Errors from the AES step are rethrown as 115 with the original message appended.
  /// </summary>
  private static byte[] DecryptWithAesKeyWrap(byte[] wrapKey, JoseContext ctx) {
    CheckKeySize(wrapKey, ctx);
    ByteBuffer3 contentKey = new ByteBuffer3();
    ContentCipher cipher;
    if (ctx.I.co()) {
      byte[] iv = ctx.I.k();
      if ((iv == null) || (iv.Length == 0)) {
        throw new ArchiveException(105, "Error decrypting: The IV header is not present.");
      }
      byte[] tag = ctx.I.d();
      if ((tag == null) || (tag.Length == 0)) {
        throw new ArchiveException(105, "Error decrypting: The tag header is not present.");
      }
      AesTransform aes = new AesTransform(null, new object());
      aes.b(6);
      aes.Y(wrapKey);
      aes.H(iv);
      aes.Pf(tag);
      aes.Pl(null);
      aes.PY(128);
      aes.l(ctx.S.xg());
      try {
        aes.Gn();
        contentKey.o(aes.S());
      } catch (ArchiveException ex) {
        ByteBuffer3 message = new ByteBuffer3();
        message.k("Error decrypting: ");
        message.k(ArchiveException.k(ex));
        throw new ArchiveException(115, message.xw());
      }
    } else {
      AesKeyWrap wrapper = new AesKeyWrap();
      try {
        contentKey.o(wrapper.P(wrapKey, ctx.S.xg(), 0, ctx.S.xu()));
      } catch (System.Exception ex) {
        throw new ArchiveException(ex, 115, "Error decrypting: Failed to unwrap AES key.");
      }
    }
    cipher = new ContentCipher();
    return cipher.I(contentKey.xg(), ctx);
  }

  /// <summary>
  /// Algorithms 3 and 11 need 128 bits, 4 and 12 need 192, and every other value needs 256. The key
  /// must be exactly bits/8 bytes; for example, algorithm 4 requires 24 bytes.
  /// </summary>
  private static void CheckKeySize(byte[] wrapKey, JoseContext ctx) {
    int algorithm = ctx.I.c();
    int keyBits;
    if (algorithm == 3 || algorithm == 11) {
      keyBits = 128;
    } else if (algorithm == 4 || algorithm == 12) {
      keyBits = 192;
    } else {
      keyBits = 256;
    }
    if (wrapKey == null || !(wrapKey.Length == keyBits / 8)) {
      throw new ArchiveException(106, "Invalid key size.");
    }
  }

  /// <summary>
  /// Derives the wrapping key from the password, a salt of saltLength bytes and the count already
  /// placed in the header. Only the raw salt is stored through T; the prefixed salt is not. A fresh
  /// content key is then wrapped into ctx.S and used for the payload.
  /// </summary>
  private static void EncryptWithPbes2(string password, int saltLength, byte[] payload, JoseContext ctx) {
    ByteBuffer3 salt = new ByteBuffer3();
    ByteBuffer3 derivedKey = new ByteBuffer3();
    ByteBuffer3 contentKey = new ByteBuffer3();
    BufferCipher.S(salt, saltLength);
    DerivePbes2Key(password, salt.xg(), ctx.I.Q(), ctx, derivedKey);
    ctx.I.T(salt.xg());
    BufferCipher.S(contentKey, ctx.I.e());
    AesKeyWrap wrapper = new AesKeyWrap();
    ContentCipher cipher;
    try {
      ctx.S.o(wrapper.H(derivedKey.xg(), contentKey.xg(), 0, contentKey.xu()));
    } catch (System.Exception ex) {
      throw new ArchiveException(ex, 114, "Error encrypting: Failed to wrap key with AESKeyWrap.");
    }
    cipher = new ContentCipher();
    cipher.k(contentKey.xg(), payload, ctx);
  }

  /// <summary>
  /// Both the count and the salt must come from the parsed header; a missing count (0 or less) or
  /// an empty salt gives 105.
  /// </summary>
  private static byte[] DecryptWithPbes2(string password, JoseContext ctx) {
    int iterations = ctx.I.Q();
    if (!(iterations > 0)) {
      throw new ArchiveException(105, "Error decrypting: The p2c header is not present.");
    }
    byte[] salt = ctx.I.n();
    if ((salt == null) || (salt.Length == 0)) {
      throw new ArchiveException(105, "Error decrypting: The p2s header is not present.");
    }
    ByteBuffer3 derivedKey = new ByteBuffer3();
    DerivePbes2Key(password, salt, iterations, ctx, derivedKey);
    byte[] contentKey;
    AesKeyWrap wrapper = new AesKeyWrap();
    ContentCipher cipher;
    try {
      contentKey = wrapper.P(derivedKey.xg(), ctx.S.xg(), 0, ctx.S.xu());
    } catch (System.Exception ex) {
      throw new ArchiveException(ex, 115, "Error decrypting: Failed to unwrap key with AESKeyWrap");
    }
    cipher = new ContentCipher();
    return cipher.I(contentKey, ctx);
  }

  /// <summary>
  /// The full salt is the bytes of ctx.I.Y(), then a zero byte, then the salt. For example, a
  /// 10-byte name and a 16-byte salt give 27 bytes.
  /// </summary>
  private static void DerivePbes2Key(string password, byte[] salt, int iterations, JoseContext ctx, ByteBuffer3 derivedKey) {
    ByteBuffer3 fullSalt = new ByteBuffer3();
    string algorithmName = ctx.I.Y();
    fullSalt.m(StringUtils.nc(algorithmName));
    fullSalt.b(0);
    fullSalt.Y(salt, salt.Length);
    int keyBits;
    int algorithm = ctx.I.c();
    string hmacName;
    // Algorithm 14 uses hmacsha256 for 16 bytes, 15 uses hmacsha384 for 24 bytes, and every other
    // value uses hmacsha512 for 32 bytes.
    if (algorithm == 14) {
      hmacName = "hmacsha256";
      keyBits = 128;
    } else if (algorithm == 15) {
      hmacName = "hmacsha384";
      keyBits = 192;
    } else {
      hmacName = "hmacsha512";
      keyBits = 256;
    }
    try {
      derivedKey.o(Argon2Engine.P(hmacName, StringUtils.nc(password), fullSalt.xg(), iterations, keyBits / 8));
    } catch (System.Security.Cryptography.CryptographicException ex) {
      throw new ArchiveException((System.Exception) ex, 114, "Error encrypting: Failed to generate password with PBKDF2");
    }
  }

  /// <summary>
  /// Writes the most significant byte first; for example, 300 is written as 00 00 01 2C.
  /// </summary>
  private static void WriteUInt32BigEndian(uint value, byte[] buffer, int offset) {
    buffer[offset] = (byte) ((value >> 24) & 255u);
    buffer[offset + 1] = (byte) ((value >> 16) & 255u);
    buffer[offset + 2] = (byte) ((value >> 8) & 255u);
    buffer[offset + 3] = (byte) (value & 255u);
  }

  /// <summary>
  /// Errors are forwarded only when an event sink was supplied; otherwise they are dropped.
  /// </summary>
  public override void FireError(int code, string description) {
    if (eventSink != null) {
      eventSink.FireError(code, description);
    }
  }

  public void RaiseRecipientInfo(string keyId, string algorithm) {
    if (eventSink != null) {
      eventSink.FireRecipientInfo(keyId, algorithm);
    }
  }

  /// <summary>
  /// Called for every header member during parsing, before that member is dispatched to its header
  /// field.
  /// </summary>
  public void RaiseHeaderParam(string name, string value, int dataType) {
    if (eventSink != null) {
      eventSink.FireHeaderParam(name, value, dataType);
    }
  }
}
}
