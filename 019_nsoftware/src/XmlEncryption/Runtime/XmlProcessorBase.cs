using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Security.Cryptography.Xml;
using System.Text;
using System.Xml;

namespace XmlEncryption {
  /// <summary>The events the XML processors report to their engine (XmlEncryptionProcessor implements them).</summary>
  internal interface IProcessorEvents {
    void ReportStatus(string data, int loglevel);
    void ReportProgressRange(long bytesTransferred, int startProgress, int endProgress, int percent, int totalPercent, bool[] abort);
    int GetLogLevel();
    bool GetDebugOutput();
    void SetDebugOutput(bool value);
  }

  /// <summary>Where the helpers of an engine send their log lines and progress: the engine's events.</summary>
  internal interface IXmlSink2 {
    /// <summary>Whether detailed (debug) lines are passed on.</summary>
    bool LO();
    void hy(bool value);
    /// <summary>The engine's log level.</summary>
    int Lh();
    int GetLogLevel();
    void Log(int level, string text);
    void Progress(long bytes, int start, int end, int percent, int operation);
  }

  /// <summary>The sink over an engine's IProcessorEvents.</summary>
  internal sealed class ProcessorSink : IXmlSink2 {
    private readonly IProcessorEvents events;
    public ProcessorSink(IProcessorEvents events) { this.events = events; }
    public bool LO() { return events.GetDebugOutput(); }
    public void hy(bool value) { events.SetDebugOutput(value); }
    public int Lh() { return events.GetLogLevel(); }
    public int GetLogLevel() { return Lh(); }
    /// <summary>Level 1 lines always go to the engine; detailed lines only while debug output is on.</summary>
    public void Log(int level, string text) { if (level <= 1 || LO()) events.ReportStatus(text, level); }
    public void Progress(long bytes, int start, int end, int percent, int operation) { events.ReportProgressRange(bytes, start, end, percent, operation, new bool[1]); }
  }

  /// <summary>The stages of a transform pipe: a processor hands its output to the next one.</summary>
  internal interface IPipeline2 {
    void WriteToProcessor(int index, string data);
    void FlushProcessor(int index);
  }

  /// <summary>Input and output of an XML processor (file, text or stream), shared by an engine and its helpers.</summary>
  internal interface IFileSettings {
    string GetInputFile();
    string GetInputXML();
    string GetOutputFile();
    string GetOutputXML();
    bool GetOverwrite();
    /// <summary>The input XML text (what the log shows as "Input XML").</summary>
    string GetOutput();
    StreamAdapter GetInputStream();
    string GetXmlFilePath();
    /// <summary>Parses the whole input, raising the processor's events.</summary>
    void FlushPending();
    void HandleOutput(int kind, string text);
    void Finish();
  }

  /// <summary>One attribute of the element being parsed: prefix, local name and value (escaped as in the document).</summary>
  internal sealed class AttributeItem {
    private readonly string prefix, localName, value;
    public AttributeItem(string prefix, string localName, string value) { this.prefix = prefix; this.localName = localName; this.value = value; }
    public string m() { return prefix; }
    public string k() { return localName; }
    public string U() { return value; }
  }

  /// <summary>List of the namespace frames, filters and processors.</summary>
  internal sealed class HeaderList : ArrayList {}

  /// <summary>List of the signature references.</summary>
  internal sealed class AttributeList : ArrayList {}

  /// <summary>Error of the XML processors (an engine error).</summary>
  internal sealed class CryptoException : EngineException {
    public CryptoException(int code, string message) : base(code, message) {}
  }

  /// <summary>Text and byte conversions of the XML processors (those of ByteArrayHelper under the names they call).</summary>
  internal static class EncodingHelper {
    public static byte[] nw(string text) { return ByteArrayHelper.nw(text); }
    public static string nf(byte[] data) { return ByteArrayHelper.nf(data); }
    /// <summary>Base64 text of the data, as bytes.</summary>
    public static byte[] r(byte[] data) { return ByteArrayHelper.S(data, false); }
    public static string Al(string text, int start) { return text.Substring(start); }
  }

  /// <summary>
  /// Path filter of an XML processor (written from its callers, in the way of the other generation's PathFilter):
  /// "" or "/" takes every element, "name" an element of that name anywhere, "@attr=value" an element with that
  /// attribute, "/a/b[2]" an absolute path. It is advanced as elements are entered, with the parent's frame.
  /// </summary>
  internal sealed class NodeFilter {
    private int mode;
    private readonly ByteBuffer path = new ByteBuffer();
    private readonly XPathSelector step = new XPathSelector();
    private readonly ArrayList steps = new ArrayList(), states = new ArrayList();

    /// <summary>Compiles the path; 0 when it can be used.</summary>
    public int S(string expression) {
      mode = 0; steps.Clear(); states.Clear();
      path.l(expression);
      string text = (expression ?? "").Trim();
      if (text.Length == 0 || text == "/") { mode = 3; return 0; }
      if (text.StartsWith("@", StringComparison.Ordinal)) return step.Parse(text);
      if (text.StartsWith("/", StringComparison.Ordinal)) {
        foreach (string segment in text.Split('/')) {
          if (segment.Trim().Length == 0) continue;
          XPathSelector selector = new XPathSelector();
          int result = selector.Parse(segment.Trim());
          if (result != 0) return result;
          steps.Add(selector);
        }
        mode = 2;
        return 0;
      }
      int res = step.Parse(text);
      if (step.HasAttribute() || step.HasIndex()) return 1;
      if (res == 0) mode = 1;
      return res;
    }

    public string k() { return path.c(); }

    /// <summary>Advances the absolute-path states as <paramref name="frame"/> is entered below <paramref name="parent"/>.</summary>
    public void H(NamespaceMapping parent, NamespaceMapping frame) {
      if (mode != 2) return;
      if (parent == null) {
        states.Clear();
        ReferenceMatcher state = new ReferenceMatcher();
        state.SetFilter(frame);
        XPathSelector first = (XPathSelector)steps[0];
        bool started = false;
        if (first.HasAttribute() || first.HasIndex()) { state.SetIndex(0); started = true; }
        else if (first.MatchElement(frame)) { state.SetIndex(1); started = true; }
        if (steps.Count > 1) state.SetContext(((XPathSelector)steps[1]).GetElementName());
        if (started) states.Add(state);
        return;
      }
      for (int i = 0; i < states.Count; i++) {
        ReferenceMatcher state = (ReferenceMatcher)states[i];
        if (ReferenceEquals(state.GetFilter(), parent)) {
          state.SetCurrent(frame);
          for (int j = states.Count - 1; j > i; j--) states.RemoveAt(j);
        }
      }
    }

    /// <summary>Whether the element just entered is selected.</summary>
    public bool c(NamespaceMapping frame) {
      if (mode == 3) return true;
      if (mode == 0) return step.MatchAttribute(frame);
      if (mode == 1) return step.MatchElement(frame);
      if (states.Count == 0) return false;
      ReferenceMatcher last = (ReferenceMatcher)states[states.Count - 1];
      if (last.GetCurrent() == null) return last.GetIndex() >= steps.Count;
      XPathSelector selector = (XPathSelector)steps[last.GetIndex()];
      if (!last.Matches(frame, selector)) return false;
      if (last.GetIndex() == steps.Count - 1) return true;
      ReferenceMatcher next = new ReferenceMatcher();
      next.SetFilter(frame);
      next.SetIndex(last.GetIndex() + 1);
      if (steps.Count > last.GetIndex() + 1) next.SetContext(((XPathSelector)steps[last.GetIndex() + 1]).GetElementName());
      states.Add(next);
      return false;
    }
  }

  /// <summary>
  /// Base of the XML signature objects (written from its callers): log lines and progress through the engine's sink,
  /// text formatting, the XML-DSig algorithm names and URIs (the framework's constants where it has them), and the
  /// reads of a parsed element tree.
  /// </summary>
  internal class AlgorithmNameMapper : CharsetProvider {
    private IXmlSink2 sink;
    private int rangeStart, rangeEnd = 100;
    protected internal long bytesProcessed;
    protected internal ByteBuffer outputBuffer = new ByteBuffer();

    private static readonly string[,] CanonicalizationUris = {
      { "C14N", SignedXml.XmlDsigC14NTransformUrl }, { "C14N_COMMENTS", SignedXml.XmlDsigC14NWithCommentsTransformUrl },
      { "C14N11", "http://www.w3.org/2006/12/xml-c14n11" }, { "C14N11_COMMENTS", "http://www.w3.org/2006/12/xml-c14n11#WithComments" },
      { "EXC_C14N", SignedXml.XmlDsigExcC14NTransformUrl }, { "EXC_C14N_COMMENTS", SignedXml.XmlDsigExcC14NWithCommentsTransformUrl } };
    private static readonly string[,] TransformUris = { { "ENVELOPED", SignedXml.XmlDsigEnvelopedSignatureTransformUrl } };
    private static readonly string[,] SignatureUris = {
      { "RSA-SHA1", SignedXml.XmlDsigRSASHA1Url }, { "RSA-SHA224", "http://www.w3.org/2001/04/xmldsig-more#rsa-sha224" },
      { "RSA-SHA256", "http://www.w3.org/2001/04/xmldsig-more#rsa-sha256" }, { "RSA-SHA384", "http://www.w3.org/2001/04/xmldsig-more#rsa-sha384" },
      { "RSA-SHA512", "http://www.w3.org/2001/04/xmldsig-more#rsa-sha512" }, { "RSA-MD5", "http://www.w3.org/2001/04/xmldsig-more#rsa-md5" },
      { "DSA-SHA1", SignedXml.XmlDsigDSAUrl }, { "HMAC-SHA1", SignedXml.XmlDsigHMACSHA1Url },
      { "ECDSA-SHA1", "http://www.w3.org/2001/04/xmldsig-more#ecdsa-sha1" }, { "ECDSA-SHA224", "http://www.w3.org/2001/04/xmldsig-more#ecdsa-sha224" },
      { "ECDSA-SHA256", "http://www.w3.org/2001/04/xmldsig-more#ecdsa-sha256" }, { "ECDSA-SHA384", "http://www.w3.org/2001/04/xmldsig-more#ecdsa-sha384" },
      { "ECDSA-SHA512", "http://www.w3.org/2001/04/xmldsig-more#ecdsa-sha512" } };
    private static readonly string[,] DigestUris = {
      { "SHA1", SignedXml.XmlDsigSHA1Url }, { "SHA256", "http://www.w3.org/2001/04/xmlenc#sha256" }, { "SHA512", "http://www.w3.org/2001/04/xmlenc#sha512" } };

    public AlgorithmNameMapper() : base(new object()) {}
    public AlgorithmNameMapper(object syncRoot) : base(syncRoot) {}

    public virtual void Reset() {}

    public IXmlSink2 GetSink() { return sink; }
    public void SetSink(IXmlSink2 value) { sink = value; }
    public IXmlSink2 k() { return sink; }
    public void k(IXmlSink2 value) { sink = value; }

    // ---- log lines: NotifyStart for the steps (level 1), the others are details (level 3) ----
    public void NotifyStart(string text) { Log(1, text); }
    public void NotifyEnd(string text) { Log(3, text); }
    public void NotifyText(string text) { Log(3, text); }
    public void U(string text) { Log(3, text); }
    protected void Log(int level, string text) { if (sink != null) sink.Log(level, text); }

    // ---- formatting ----
    public string FormatInt(string format, int value) { return string.Format(CultureInfo.InvariantCulture, format, value); }
    public string FormatOne(string format, string value) { return string.Format(CultureInfo.InvariantCulture, format, value); }
    public string FormatTwo(string format, string first, string second) { return string.Format(CultureInfo.InvariantCulture, format, first, second); }
    public string AppendFormat(string first, string second) { return first + second; }
    public string co(string format, int value) { return FormatInt(format, value); }
    public string cL(string format, string value) { return FormatOne(format, value); }
    public string cw(string first, string second) { return first + second; }
    public static bool IsMatch(string first, string second) { return string.Equals(first, second, StringComparison.OrdinalIgnoreCase); }

    /// <summary>Splits a list at the separator into trimmed, non-empty tokens.</summary>
    public void Y(string list, string separator, StringList tokens) {
      tokens.m();
      foreach (string token in (list ?? "").Split(new[] { separator }, StringSplitOptions.None))
        if (token.Trim().Length > 0) tokens.U(token.Trim());
    }
    public void WriteTokens(string list, string separator, StringList tokens) { Y(list, separator, tokens); }
    /// <summary>Splits a list at the separator, keeping empty tokens (one per position; "" gives one empty token).</summary>
    public void WriteTokensRaw(string list, string separator, StringList tokens) {
      tokens.m();
      foreach (string token in (list ?? "").Split(new[] { separator }, StringSplitOptions.None)) tokens.U(token);
    }

    // ---- progress within the current range [GetLine(), GetColumn()] ----
    public int GetLine() { return rangeStart; }
    public int GetColumn() { return rangeEnd; }
    public void EnterDepth(int value) { rangeStart = value; }
    public void SetDepth(int value) { rangeEnd = value; }
    public void ReportPosition(int percent, int operation) { if (sink != null) sink.Progress(bytesProcessed, rangeStart, rangeEnd, percent, operation); }
    public void ReportRange(int start, int end, int percent, int operation) { rangeStart = start; rangeEnd = end; ReportPosition(percent, operation); }
    public void AdvanceOffset(int count, int operation) { bytesProcessed += count; }

    // ---- algorithm names and URIs ----
    private static string Map(string[,] table, string value, bool toName) {
      for (int i = 0; i < table.GetLength(0); i++)
        if (IsMatch(table[i, toName ? 1 : 0], value)) return table[i, toName ? 0 : 1];
      return value;
    }
    public void MapC14nUri(string uri, ByteBuffer name) { name.l(Map(CanonicalizationUris, uri, true)); }
    public void UnmapC14nName(string name, ByteBuffer uri) { uri.l(Map(CanonicalizationUris, name, false)); }
    public void MapCanonicalizationUri(string uri, ByteBuffer name) { name.l(Map(TransformUris, Map(CanonicalizationUris, uri, true), true)); }
    public void UnmapCanonicalizationName(string name, ByteBuffer uri) { uri.l(Map(TransformUris, Map(CanonicalizationUris, name, false), false)); }
    public void MapSignatureUri(string uri, ByteBuffer name) { name.l(Map(SignatureUris, uri, true)); }
    public void UnmapSignatureName(string name, ByteBuffer uri) { uri.l(Map(SignatureUris, name, false)); }
    public void MapDigestUri(string uri, ByteBuffer name) { name.l(Map(DigestUris, uri, true)); }
    public void UnmapDigestName(string name, ByteBuffer uri) { uri.l(Map(DigestUris, name, false)); }

    /// <summary>The name of an XMLSigCanonicalizationMethods value (the rows of CanonicalizationUris are in its order).</summary>
    public void FormatCanonicalizationName(int value, ByteBuffer name) {
      if (value < 0 || value >= CanonicalizationUris.GetLength(0)) throw new EngineException(602, "Invalid canonicalization method.");
      name.l(CanonicalizationUris[value, 0]);
    }
    public int GetCanonicalizationId(string name) {
      for (int i = 0; i < CanonicalizationUris.GetLength(0); i++) if (IsMatch(CanonicalizationUris[i, 0], name)) return i;
      return 0;
    }

    // ---- reads of a parsed element tree; an absent element leaves the value as it is ----
    public void ReadAttributeValue(wwp reader, string path, string attribute, ByteBuffer value) {
      if (!reader.kp(path)) return;
      reader.kC(path);
      value.l(reader.e(attribute));
    }
    public void ReadAttributeText(wwp reader, string path, ByteBuffer value) {
      if (!reader.kp(path)) return;
      reader.kC(path);
      value.l(reader.AB());
    }
  }

  /// <summary>
  /// Base of the XML processors (written from its callers). Input text is parsed with the framework's XmlTextReader
  /// (namespace checks off, so fragments with undeclared prefixes pass) and each node raises OnEvent with its markup:
  /// 0 text (escaped as in a document), 1 start tag, 2 end tag (an empty element gives both), 3 comment,
  /// 4 whitespace, 5 processing instruction or XML declaration, 6 CDATA section. The attributes of a start tag are in
  /// <c>w</c>. Output goes to the next stage of a pipe, else to the output stream, OutputFile or OutputXML.
  /// </summary>
  internal class XmlProcessorBase : PipeBase, IFileSettings {
    protected internal ByteBuffer lmi = new ByteBuffer(), lmj = new ByteBuffer();
    protected internal ArrayList w = new ArrayList();
    protected internal StreamAdapter inputStream;
    private StreamAdapter outputStream;
    private IPipeline2 pipe;
    private int pipeIndex;
    private readonly StringBuilder pendingInput = new StringBuilder();
    private string inputFile = "", inputXml = "", outputFile = "", xmlFilePath = "";
    private readonly StringBuilder outputXml = new StringBuilder();
    private bool overwrite, keepInput, copyInput, outputOpen;
    private FileStream outputFileStream;

    public XmlProcessorBase(object owner, object context) : base(owner, context) {}

    /// <summary>The input stream (the name the processors use).</summary>
    protected internal StreamAdapter lmp { get { return inputStream; } }

    public override void Reset() {
      lmi.G(); lmj.G(); w.Clear();
      pendingInput.Length = 0;
      bytesProcessed = 0;
    }

    // ---- settings ----
    protected internal override string ApplySetting(ConfigReader setting) { return ResolveKeyInfo(setting); }
    protected internal virtual string ResolveKeyInfo(ConfigReader setting) { return GetOrSetSetting(setting); }

    public void SetInputFile(string value) { inputFile = value ?? ""; }
    public string GetInputFile() { return inputFile; }
    public void SetInputXML(string value) { inputXml = value ?? ""; }
    public string GetInputXML() { return inputXml; }
    public void SetOutputFile(string value) { outputFile = value ?? ""; }
    public string GetOutputFile() { return outputFile; }
    public void SetOutputXML(string value) { outputXml.Length = 0; outputXml.Append(value); }
    public string GetOutputXML() { return outputXml.ToString(); }
    public void SetOverwrite(bool value) { overwrite = value; }
    public bool GetOverwrite() { return overwrite; }
    public string GetOutput() { return inputXml; }
    public void SetInputStream(StreamAdapter stream) { inputStream = stream; }
    public void SetOutputStream(StreamAdapter stream) { outputStream = stream; }
    public StreamAdapter GetInputStream() { return inputStream; }
    public void ReportError(EngineException error) { SetHandlerError(error); }
    public void r(string value) { SetInputXML(value); }
    public string X() { return GetInputFile(); }

    /// <summary>The file that keeps a copy of streamed input, so that it can be read again.</summary>
    public void GetEncryptionName(string path) { xmlFilePath = path ?? ""; }
    public string GetXmlFilePath() { return xmlFilePath; }
    public void AssignTempFileName(ByteBuffer path) { path.l(Path.GetTempFileName()); }
    public void DeleteFileQuietly(string path) {
      try { if (!string.IsNullOrEmpty(path)) File.Delete(path); } catch (Exception) {}
    }
    /// <summary>Whether a certificate reference holds a certificate or key.</summary>
    public bool HasContent(CertificateHandle certificate) { return certificate != null && !string.IsNullOrEmpty(certificate.Store); }

    /// <summary>Takes the input of another processor (stream, file, text and the copy file).</summary>
    public void CopyFrom(IFileSettings other) {
      inputStream = other.GetInputStream();
      inputFile = other.GetInputFile();
      inputXml = other.GetInputXML();
      xmlFilePath = other.GetXmlFilePath();
    }

    // ---- pipe wiring ----
    public void e(IPipeline2 value) { pipe = value; }
    public void n(int index) { pipeIndex = index; }
    /// <summary>Whether input is also copied to the copy file.</summary>
    public void Q(bool value) { copyInput = value; }
    /// <summary>Whether the input text is kept after parsing (for a second pass or the pipe's report).</summary>
    public void S(bool value) { keepInput = value; }
    public void k(IProcessorEvents events) { k(events == null ? null : new ProcessorSink(events)); }

    // ---- input ----
    /// <summary>Adds input text; the last part parses all of it.</summary>
    public void S(string input, bool isFinal) {
      pendingInput.Append(input);
      if (isFinal) a();
    }
    public void v(string input) { pendingInput.Length = 0; pendingInput.Append(input); }
    public new string p() { return pendingInput.ToString(); }
    public void G(string input) { v(input); }
    public void U() { bytesProcessed = 0; }

    /// <summary>Parses the input text held, then ends the pass (ToggleSuspendState).</summary>
    public void a() {
      string text = pendingInput.ToString();
      if (copyInput && xmlFilePath.Length > 0) File.WriteAllText(xmlFilePath, text);
      Parse(text);
      ToggleSuspendState();
      if (!keepInput && pipe == null) pendingInput.Length = 0;
    }

    /// <summary>
    /// Parses the whole input: the copy file once it holds the streamed input, else the stream (copied to the copy
    /// file when one is set, so that the next pass reads it again), else InputFile, else InputXML.
    /// </summary>
    public void FlushPending() {
      string text;
      try {
        if (xmlFilePath.Length > 0 && File.Exists(xmlFilePath) && new FileInfo(xmlFilePath).Length > 0) text = File.ReadAllText(xmlFilePath);
        else if (inputStream != null) {
          using (StreamReader reader = new StreamReader(new NonClosingStream(inputStream), Encoding.UTF8, true)) text = reader.ReadToEnd();
          if (xmlFilePath.Length > 0) File.WriteAllText(xmlFilePath, text);
        }
        else if (inputFile.Length > 0) text = File.ReadAllText(inputFile);
        else text = inputXml;
      }
      catch (IOException ex) { throw new EngineException(ex, 303, "Could not parse XML file: " + ex.Message); }
      v(text);
      a();
    }

    private void Parse(string text) {
      if (text.Trim().Length == 0) return;
      XmlTextReader reader = text.TrimStart().StartsWith("<?xml", StringComparison.Ordinal)
        ? new XmlTextReader(new StringReader(text))
        : new XmlTextReader(text, XmlNodeType.Element, new XmlParserContext(null, null, null, XmlSpace.None));
      reader.Namespaces = false;
      reader.DtdProcessing = DtdProcessing.Ignore;
      reader.XmlResolver = null;
      reader.WhitespaceHandling = WhitespaceHandling.All;
      try {
        while (reader.Read()) {
          switch (reader.NodeType) {
            case XmlNodeType.Element:
              string name = reader.Name;
              bool empty = reader.IsEmptyElement;
              StringBuilder tag = new StringBuilder("<").Append(name);
              w.Clear();
              while (reader.MoveToNextAttribute()) {
                string value = Escape(reader.Value, true);
                int colon = reader.Name.IndexOf(':');
                w.Add(new AttributeItem(colon < 0 ? "" : reader.Name.Substring(0, colon), reader.Name.Substring(colon + 1), value));
                tag.Append(' ').Append(reader.Name).Append("=\"").Append(value).Append('"');
              }
              OnEvent(1, tag.Append('>').ToString(), "", name, name);
              w.Clear();
              if (empty) OnEvent(2, "</" + name + ">", "", name, name);
              break;
            case XmlNodeType.EndElement: OnEvent(2, "</" + reader.Name + ">", "", reader.Name, reader.Name); break;
            case XmlNodeType.Text: OnEvent(0, Escape(reader.Value, false), "", "", ""); break;
            case XmlNodeType.Whitespace:
            case XmlNodeType.SignificantWhitespace: OnEvent(4, reader.Value, "", "", ""); break;
            case XmlNodeType.CDATA: OnEvent(6, "<![CDATA[" + reader.Value + "]]>", "CDATA", reader.Value, ""); break;
            case XmlNodeType.Comment: OnEvent(3, "<!--" + reader.Value + "-->", "", "", ""); break;
            case XmlNodeType.ProcessingInstruction:
            case XmlNodeType.XmlDeclaration: OnEvent(5, "<?" + reader.Name + " " + reader.Value + "?>", "", reader.Name, ""); break;
          }
        }
      }
      catch (XmlException ex) { throw new EngineException(ex, 303, "Invalid XML: " + ex.Message); }
    }

    private static string Escape(string value, bool attribute) {
      StringBuilder sb = new StringBuilder(value.Length);
      foreach (char ch in value) {
        if (ch == '&') sb.Append("&amp;");
        else if (ch == '<') sb.Append("&lt;");
        else if (ch == '>' && !attribute) sb.Append("&gt;");
        else if (ch == '"' && attribute) sb.Append("&quot;");
        else sb.Append(ch);
      }
      return sb.ToString();
    }

    // ---- the events and the output: each step hands on to the next by default ----
    protected internal virtual void OnEvent(int eventType, string text, string kind, string name, string endName) { HandleEvent(eventType, text, kind, name, endName); }
    protected internal virtual void HandleEvent(int eventType, string text, string kind, string name, string endName) { EmitDefault(eventType, text, kind, name, endName); }
    protected internal virtual void EmitDefault(int eventType, string text, string kind, string name, string endName) { WriteOutput(eventType, text); }
    protected internal virtual void WriteOutput(int eventType, string text) { HandleOutput(eventType, text); }
    /// <summary>Ends a pass over the input.</summary>
    protected internal virtual void ToggleSuspendState() { Finish(); }
    public void cc(string text) { HandleOutput(0, text); }

    protected internal virtual void HandleOutput(int kind, string text) {
      if (pipe != null) { pipe.WriteToProcessor(pipeIndex, text); return; }
      if (!outputOpen) {
        outputOpen = true;
        outputXml.Length = 0;
        if (outputStream == null && outputFile.Length > 0) {
          if (!overwrite && File.Exists(outputFile)) throw new EngineException(111, "OutputFile already exists and Overwrite is False.");
          outputFileStream = new FileStream(outputFile, FileMode.Create, FileAccess.Write);
        }
      }
      byte[] data = Encoding.UTF8.GetBytes(text);
      if (outputStream != null) outputStream.Write(data, 0, data.Length);
      else if (outputFileStream != null) outputFileStream.Write(data, 0, data.Length);
      else outputXml.Append(text);
    }

    protected internal virtual void Finish() {
      if (pipe != null) { pipe.FlushProcessor(pipeIndex); return; }
      outputOpen = false;
      if (outputFileStream != null) { outputFileStream.Dispose(); outputFileStream = null; }
      if (outputStream != null) outputStream.Flush();
    }

    void IFileSettings.HandleOutput(int kind, string text) { HandleOutput(kind, text); }
    void IFileSettings.Finish() { Finish(); }

    // ---- string helpers of the processors ----
    public bool cB(string first, string second) { return string.Equals(first, second, StringComparison.Ordinal); }
    public bool cc(string text, string prefix) { return text.StartsWith(prefix, StringComparison.Ordinal); }
    public string cY(string text, int start) { return text.Substring(start); }
    public string f(string text, int start, int end) { return text.Substring(start, end - start); }
    public int k(string text, string value, int start) { return text.IndexOf(value, start, StringComparison.Ordinal); }
    public bool kR(char ch) { return ch == ' ' || ch == '\t' || ch == '\r' || ch == '\n'; }
    public int W(string first, string second) { return string.CompareOrdinal(first, second); }
    /// <summary>Splits a qualified name into prefix and local name.</summary>
    public void H(string qualifiedName, ByteBuffer prefix, ByteBuffer localName) {
      int colon = qualifiedName.IndexOf(':');
      prefix.l(colon < 0 ? "" : qualifiedName.Substring(0, colon));
      localName.l(qualifiedName.Substring(colon + 1));
    }
    /// <summary>The transform name of a transform URI or name (as MapCanonicalizationUri).</summary>
    public void c(string transform, ByteBuffer name) { MapCanonicalizationUri(transform, name); }
  }

  /// <summary>A view of a stream that leaves it open when the reader over it is closed.</summary>
  internal sealed class NonClosingStream : StreamAdapter {
    public NonClosingStream(Stream stream) : base(stream) {}
    protected override void Dispose(bool disposing) {}
  }
}
