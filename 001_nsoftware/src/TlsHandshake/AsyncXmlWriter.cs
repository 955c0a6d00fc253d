/*
 * Builds an XML document one piece at a time and sends the encoded bytes to one of three places:
 * an output file opened on first write, a stream supplied by the caller, or an in-memory buffer
 * read back with GetBufferBytes when neither is set. Most public writes go through StartWrite or
 * its async twin StartWrite_MTO. That step opens the output, checks the new kind of write against
 * the one held in mLastWrite, closes a pending start tag and adds line breaks and indentation.
 * Open elements live on mCurrent, each carrying the namespace declarations it owns, which are
 * written when its start tag is closed. Each synchronous method has an async counterpart doing the
 * same steps in the same order, and CloseAsync or CloseOpenElementsAsync releases the output and
 * resets the state.
 */
#pragma warning disable

namespace TlsHandshake {
  using System;
  using System.IO;
  using System.Threading;
  using System.Threading.Tasks;
  using Common;

  internal class AsyncXmlWriter : ExpectSession {
    /// <summary>
    /// Error codes for MailException: ErrorInvalidState is used for writes made out of order and
    /// ErrorInvalidName for names rejected by splitName.
    /// </summary>
    public const int ErrorBadArgument = 400;
    public const int ErrorInvalidState = 401;
    public const int ErrorInvalidName = 402;

    /// <summary>
    /// Receives forwarded events; it stays null unless the constructor or SetInnerWriter is given
    /// an EventWriter, and while it is null events are dropped.
    /// </summary>
    private EventWriter xmlIo;
    /// <summary>
    /// mStream is the stream given by the caller; mOutStream is the one actually written to, set by
    /// StartWrite from the output path or from mStream, and null while output goes to
    /// mOutputBuffer.
    /// </summary>
    private StreamAdapter mStream;
    private StreamAdapter mOutStream;

    /// <summary>
    /// Kinds of write, stored in mLastWrite so StartWrite can tell what the next write must do
    /// first; KindNone is the state before anything is written and after a close.
    /// </summary>
    private const int KindNone = 0;
    private const int KindStartElement = 1;
    private const int KindEndElement = 2;
    private const int KindAttribute = 3;
    private const int KindText = 4;
    private const int KindComment = 5;
    private const int KindCData = 6;
    private const int KindDeclaration = 7;
    private const int KindRaw = 8;
    private const int KindProcessingInstruction = 9;

    private int mLastWrite;
    /// <summary>
    /// mIndentLevel counts the indent strings NewLine writes, raised for each start tag and lowered
    /// for each end tag; mNeedIndent turns true once any bytes are written and false when output is
    /// opened or released, so the first item of an output gets no leading line break.
    /// </summary>
    private int mIndentLevel;
    private bool mNeedIndent;

    private string mOutputFile = "";
    private string mIndentString = "\t";
    private string mNewLineString = "\r\n";
    /// <summary>
    /// mCloseStream decides whether a caller-supplied stream is closed on release; mCloseOutStream
    /// is the choice made for the stream actually opened, always true for a file.
    /// </summary>
    private bool mCloseStream = true;
    private bool mCloseOutStream = true;
    /// <summary>
    /// Collects the output bytes whenever no file or stream is open; only CloseAsync empties it.
    /// </summary>
    private ByteBuffer mOutputBuffer = new ByteBuffer();
    /// <summary>
    /// Stack of ElementDescriptor for the open elements; each holds its prefix, local name and the
    /// XmlNamespace children declared in its scope.
    /// </summary>
    private ElementStack mCurrent = new ElementStack();
    private char mQuoteChar = '\"';
    /// <summary>
    /// When false, namespace declarations are neither tracked nor written, and attributes are
    /// written as given without state checks.
    /// </summary>
    private bool mAddNamespaceDecls = true;

    public AsyncXmlWriter(object e, object o) : base(o) {
      if (e is EventWriter) {
        xmlIo = (EventWriter) e;
      }
      // UTF-8 is the default encoding, set before anything is written.
      SetEncoding("utf-8");
    }

    // Properties --------------------------

    public void SetInnerWriter(object e) {
      // An object that is not an EventWriter leaves the current event writer unchanged.
      if (e is EventWriter) {
        xmlIo = (EventWriter) e;
      }
    }

    public string GetOutputPath() {
      return mOutputFile;
    }

    public void SetOutputPath(string value) {
      // A null path counts as empty. A non-empty path drops any stream set earlier and
      // SetOutputStream does the reverse, so at most one output is configured. Neither takes
      // effect on an output already opened by StartWrite until that output is released.
      mOutputFile = value != null ? value : "";
      if (mOutputFile.Length > 0) {
        mStream = null;
      }
    }

    public string GetIndentChars() {
      return mIndentString;
    }

    public void SetIndentChars(string value) {
      // Null is stored as empty, which turns indentation off in NewLine.
      mIndentString = value != null ? value : "";
    }

    public string GetNewLineChars() {
      return mNewLineString;
    }

    public void SetNewLineChars(string value) {
      // Null is stored as empty, which makes NewLine write only the indent strings.
      mNewLineString = value != null ? value : "";
    }

    public bool GetCloseOutput() {
      return mCloseStream;
    }

    public void SetCloseOutput(bool value) {
      mCloseStream = value;
    }

    public bool GetNamespaceHandling() {
      return mAddNamespaceDecls;
    }

    public void SetNamespaceHandling(bool value) {
      mAddNamespaceDecls = value;
    }

    public char GetQuoteChar() {
      return mQuoteChar;
    }

    public void SetQuoteChar(char value) {
      mQuoteChar = value;
    }

    public byte[] GetBufferBytes() {
      return mOutputBuffer.ToArray();
    }

    public int GetOpenElementCount() {
      return mCurrent.Count();
    }

    // Methods (Public) --------------------------

    /// <summary>Retrieves or sets a configuration setting.</summary>
    protected internal override async Task<string> ProcessOptionAsync(ConfigEntry pszKey) {
      // Two keys are handled here. When the key is only queried (IsFlag), the current value is
      // returned as text; otherwise the value is applied and an empty string is returned. Other
      // keys go to the base class.
      if(pszKey.KeyEquals("CloseStream")) {
        if(pszKey.IsFlag()) {
          return GetCloseOutput().ToString();
        } else {
          SetCloseOutput(pszKey.GetBool());
        }
        return "";
      } else if(pszKey.KeyEquals("QuoteChar")) {
        if(pszKey.IsFlag()) {
          return GetQuoteChar().ToString();
        } else {
          // Only the first character of the value is used as the quote.
          SetQuoteChar(pszKey.GetValue()[0]);
        }
        return "";
      } else {
        return await base.ProcessOptionAsync(pszKey).ConfigureAwait(false);
      }
    }

    /// <summary>Releases the streams and resets the writer state.</summary>
    public async Task CloseAsync() {
      try {
        // Closes the output when allowed, ignoring close errors. The buffer is emptied afterwards,
        // so GetBufferBytes must be read before this call.
        await FlushStreams_MTO().ConfigureAwait(false);
      } catch(MailException) {
      }

      mOutputBuffer.ResetBuffer();
      mCurrent.Clear();
      mLastWrite = 0;
      mIndentLevel = 0;
      mNeedIndent = false;
    }

    /// <summary>Closes every open element, then releases the streams.</summary>
    public async Task CloseOpenElementsAsync() {
      // End tags are written until the stack is empty. If one fails, the output is still released
      // and the state reset before the error is rethrown.
      MailException error = null;
      try {
        while (mCurrent.Count() > 0)
          await WriteEndElementAsync().ConfigureAwait(false);
      } catch (MailException e) {
        error = e;
      }

      // Unlike CloseAsync, this leaves mOutputBuffer untouched, so buffered output can still be
      // read afterwards.
      await FlushStreams_MTO().ConfigureAwait(false);
      mCurrent.Clear();
      mLastWrite = 0;
      mIndentLevel = 0;
      if (error != null)
        throw error;
    }

    /// <summary>Sets the output stream.</summary>
    public async Task SetOutputStreamAsync(StreamAdapter e) {
      // Same as SetOutputStream; nothing is awaited.
      mStream = e;
      if(mStream != null)
        mOutputFile = "";
    }

    /// <summary>Sets the output stream.</summary>
    public void SetOutputStream(StreamAdapter e) {
      mStream = e;
      if(mStream != null)
        mOutputFile = "";
    }

    /// <summary>Flushes the output stream.</summary>
    public async Task FlushAsync() {
      // Only the stream given to SetOutputStream is flushed; output to a file path or to the
      // buffer is not touched, and IOException is rethrown as MailException.
      if (mStream != null) {
        try {
          await mStream.FlushAsync().ConfigureAwait(false);
        } catch (IOException e) {
          throw new MailException(e);
        }
      }
    }

    /// <summary>Flushes the output stream.</summary>
    public void Flush() {
      if (mStream != null) {
        try {
          mStream.Flush();
        } catch (IOException e) {
          throw new MailException(e);
        }
      }
    }

    /// <summary>Writes an XML processing instruction.</summary>
    public async Task WriteProcessingInstructionAsync(string piData){
      // Null or empty data writes nothing and leaves mLastWrite unchanged; the data itself is
      // written without escaping.
      if(piData != null && piData.Length > 0){
        await StartWrite_MTO(KindProcessingInstruction).ConfigureAwait(false);
        await writeString_MTO("<?" + piData + "?>").ConfigureAwait(false);
      }
    }

    /// <summary>Writes an XML processing instruction.</summary>
    public void WriteProcessingInstruction(string piData){
      if(piData != null && piData.Length > 0){
        StartWrite(KindProcessingInstruction);
        writeString("<?" + piData + "?>");
      }
    }

    /// <summary>Writes an element open tag.</summary>
    public async Task WriteStartElementAsync(string elementName, string ns){
      // The one-element arrays act as out parameters for splitName, which throws ErrorInvalidName
      // before anything is written if the name is not valid.
      string[] localName = new String[1];
      string[] prefix = new String[1];

      splitName(elementName, prefix, localName);
      // StartWrite runs before the push so that it closes the parent's pending start tag and
      // judges indentation by the parent.
      await StartWrite_MTO(KindStartElement).ConfigureAwait(false);
      ElementDescriptor element = new ElementDescriptor(prefix[0], localName[0], ns);
      // The root gets an implicit entry with an empty prefix and empty URI. closeStartTag never
      // writes implicit entries, so the empty default namespace counts as in scope without a
      // declaration.
      if (mCurrent.IsEmpty())
        element.AddChild("", "").SetImplicit(true);
      mCurrent.Push(element);

      // If no open scope, the new element included, already binds the element's prefix to ns, a
      // declaration is added to the element and written when its start tag closes.
      if(mAddNamespaceDecls && findNamespace(prefix[0], ns, true) == null)
        element.AddChild(prefix[0], ns);

      // Only the name is written; the tag stays open for attributes until the next write closes it
      // with ">" or " />".
      await writeString_MTO("<" + elementName).ConfigureAwait(false);           // start tag
    }

    /// <summary>Writes an element open tag.</summary>
    public void WriteStartElement(string elementName, string ns){
      string[] localName = new String[1];
      string[] prefix = new String[1];

      splitName(elementName, prefix, localName);
      StartWrite(KindStartElement);
      ElementDescriptor element = new ElementDescriptor(prefix[0], localName[0], ns);
      if (mCurrent.IsEmpty())
        element.AddChild("", "").SetImplicit(true);
      mCurrent.Push(element);

      if(mAddNamespaceDecls && findNamespace(prefix[0], ns, true) == null)
        element.AddChild(prefix[0], ns);

      writeString("<" + elementName);           // start tag
    }

    /// <summary>Writes an element close (or self-closing) tag.</summary>
    public async Task WriteEndElementAsync(){
      // StartWrite needs the element still on the stack to name the end tag, so the pop comes
      // after it. Example with default settings and no namespace declarations: start a, start b,
      // end, end gives "<a>", a line break, a tab, "<b />", a line break and "</a>".
      await StartWrite_MTO(KindEndElement).ConfigureAwait(false);
      mCurrent.Pop();
    }

    /// <summary>Writes an element close (or self-closing) tag.</summary>
    public void WriteEndElement(){
      StartWrite(KindEndElement);
      mCurrent.Pop();
    }

    /// <summary>Writes a whole element with its text content.</summary>
    public async Task WriteElementStringAsync(string elementName, string ns, string value){
      // A null or empty value writes no text, so the end call finds the start tag still open and
      // writes a self-closing tag.
      await WriteStartElementAsync(elementName, ns).ConfigureAwait(false);
      await WriteStringAsync(value).ConfigureAwait(false);
      await WriteEndElementAsync().ConfigureAwait(false);
    }

    /// <summary>Writes a whole element with its text content.</summary>
    public void WriteElementString(string elementName, string ns, string value){
      WriteStartElement(elementName, ns);
      WriteString(value);
      WriteEndElement();
    }

    /// <summary>Writes an element attribute.</summary>
    public async Task WriteAttributeStringAsync(string name, string ns, string value){
      // With namespace handling off, the attribute is written at once without StartWrite, so the
      // write order is not checked and mLastWrite is not updated.
      if (!mAddNamespaceDecls) {
        await writeString_MTO(" " + name + "=").ConfigureAwait(false);
        await writeQuoted_MTO(value).ConfigureAwait(false);
        return;
      }

      string[] localName = new String[1];
      string[] prefix = new String[1];
      splitName(name, prefix, localName);
      // StartWrite throws ErrorInvalidState unless the last write was a start tag or another
      // attribute.
      await StartWrite_MTO(KindAttribute).ConfigureAwait(false);
      // Attributes with the xml prefix are written as given, with no namespace tracking.
      if (isXMLName(prefix[0], localName[0])) {
        await writeString_MTO(" " + name + "=").ConfigureAwait(false);
        await writeQuoted_MTO(value).ConfigureAwait(false);
        return;
      }
      // xmlns and xmlns:p attributes are not written here. isNamespaceDecl clears the local name
      // for a bare xmlns, and the binding is recorded on the current element, where closeStartTag
      // writes it, but only if no open scope already binds that prefix to the value.
      if (isNamespaceDecl(prefix, localName)) {
        if (findNamespace(localName[0], value, true) == null)
          ((ElementDescriptor) mCurrent.Peek()).AddChild(localName[0], value);
      }
      else {
        await writeString_MTO(" " + name + "=").ConfigureAwait(false);
        await writeQuoted_MTO(value).ConfigureAwait(false);
        // For a prefixed or namespaced attribute, an empty prefix is replaced by the element's own
        // prefix. findNamespace is then called with allScopes false, so it throws if the scope at
        // index 0 binds the prefix to another URI; otherwise a missing binding is added to the
        // element.
        if (!isEmpty(prefix[0]) || !isEmpty(ns)) {
          if (isEmpty(prefix[0]))
            prefix[0] = ((ElementDescriptor) mCurrent.Peek()).prefix;
          if (findNamespace(prefix[0], ns, false) == null)
            ((ElementDescriptor) mCurrent.Peek()).AddChild(prefix[0], ns);
        }
      }
    }

    /// <summary>Writes an element attribute.</summary>
    public void WriteAttributeString(string name, string ns, string value){
      if (!mAddNamespaceDecls) {
        writeString(" " + name + "=");
        writeQuoted(value);
        return;
      }

      string[] localName = new String[1];
      string[] prefix = new String[1];
      splitName(name, prefix, localName);
      StartWrite(KindAttribute);
      if (isXMLName(prefix[0], localName[0])) {
        writeString(" " + name + "=");
        writeQuoted(value);
        return;
      }
      if (isNamespaceDecl(prefix, localName)) {
        if (findNamespace(localName[0], value, true) == null)
          ((ElementDescriptor) mCurrent.Peek()).AddChild(localName[0], value);
      }
      else {
        writeString(" " + name + "=");
        writeQuoted(value);
        if (!isEmpty(prefix[0]) || !isEmpty(ns)) {
          if (isEmpty(prefix[0]))
            prefix[0] = ((ElementDescriptor) mCurrent.Peek()).prefix;
          if (findNamespace(prefix[0], ns, false) == null)
            ((ElementDescriptor) mCurrent.Peek()).AddChild(prefix[0], ns);
        }
      }
    }

    /// <summary>Writes escaped text content to the XML stream.</summary>
    public async Task WriteStringAsync(string sContent){
      // Text is escaped by MakeSafe. StartWrite marks the element as holding content, so from then
      // on no line breaks or indentation are added inside it.
      if(sContent != null && sContent.Length > 0) {
        await StartWrite_MTO(KindText).ConfigureAwait(false);
        await writeString_MTO(sContent, true).ConfigureAwait(false);
      }
    }

    /// <summary>Writes escaped text content to the XML stream.</summary>
    public void WriteString(string sContent){
      if(sContent != null && sContent.Length > 0) {
        StartWrite(KindText);
        writeString(sContent, true);
      }
    }

    /// <summary>Writes unescaped content to the XML stream.</summary>
    public async Task WriteRawAsync(string sContent){
      // Raw content is written unescaped. It is also accepted outside any element, where it marks
      // nothing.
      if(sContent != null && sContent.Length > 0) {
        await StartWrite_MTO(KindRaw).ConfigureAwait(false);
        await writeString_MTO(sContent, false).ConfigureAwait(false);
      }
    }

    /// <summary>Writes unescaped content to the XML stream.</summary>
    public void WriteRaw(string sContent){
      if(sContent != null && sContent.Length > 0) {
        StartWrite(KindRaw);
        writeString(sContent, false);
      }
    }

    /// <summary>Writes a comment to the XML stream.</summary>
    public async Task WriteCommentAsync(string sComment){
      // The comment text goes through MakeSafe, so characters such as < and & appear as entity
      // references inside it.
      if(sComment != null && sComment.Length > 0) {
        await StartWrite_MTO(KindComment).ConfigureAwait(false);
        await writeString_MTO("<!-- ").ConfigureAwait(false);
        await writeString_MTO(sComment, true).ConfigureAwait(false);
        await writeString_MTO(" -->").ConfigureAwait(false);
      }
    }

    /// <summary>Writes a comment to the XML stream.</summary>
    public void WriteComment(string sComment){
      if(sComment != null && sComment.Length > 0) {
        StartWrite(KindComment);
        writeString("<!-- ");
        writeString(sComment, true);
        writeString(" -->");
      }
    }

    /// <summary>Writes a CData section to the XML stream.</summary>
    public async Task WriteCDataAsync(string sCData){
      // The section content is written unescaped between the CDATA markers.
      if(sCData != null && sCData.Length > 0) {
        await StartWrite_MTO(KindCData).ConfigureAwait(false);
        await writeString_MTO("<![CDATA[" + sCData + "]]>", false).ConfigureAwait(false);
      }
    }

    /// <summary>Writes a CData section to the XML stream.</summary>
    public void WriteCData(string sCData){
      if(sCData != null && sCData.Length > 0) {
        StartWrite(KindCData);
        writeString("<![CDATA[" + sCData + "]]>", false);
      }
    }

    /// <summary>Writes an XML declaration to the XML stream.</summary>
    public async Task WriteXmlDeclarationAsync(string version, bool addEncoding, bool standalone) {
      // StartWrite allows a declaration only before anything else is written or right after an end
      // element.
      await StartWrite_MTO(KindDeclaration).ConfigureAwait(false);
      await writeString_MTO("<?xml version=").ConfigureAwait(false);
      await writeQuoted_MTO(version).ConfigureAwait(false);
      if(addEncoding) {
        await writeString_MTO(" encoding=").ConfigureAwait(false);
        // The encoding name comes from EncodingHelper, the same helper that turns every string
        // into bytes.
        await writeQuoted_MTO(EncodingHelper.GetName()).ConfigureAwait(false);
      }
      if(standalone) {
        await writeString_MTO(" standalone=").ConfigureAwait(false);
        await writeQuoted_MTO("yes").ConfigureAwait(false);
      }
      await writeString_MTO("?>").ConfigureAwait(false);
    }

    /// <summary>Writes an XML declaration to the XML stream.</summary>
    public void WriteXmlDeclaration(string version, bool addEncoding, bool standalone) {
      StartWrite(KindDeclaration);
      writeString("<?xml version=");
      writeQuoted(version);
      if(addEncoding) {
        writeString(" encoding=");
        writeQuoted(EncodingHelper.GetName());
      }
      if(standalone) {
        writeString(" standalone=");
        writeQuoted("yes");
      }
      writeString("?>");
    }

    // Methods (Private) --------------------------

    private bool isEmpty(string value) {
      return value == null || value.Length == 0;
    }

    /// <summary>Splits an element or attribute name into its prefix and local name.</summary>
    private void splitName(string name, string[] prefix, string[] localName) {
      // Example: "p:item" gives prefix "p" and local name "item", and "item" gives an empty
      // prefix. ":item" has its colon at index 0, leaves valid false and is rejected, as is any
      // part that fails validID.
      prefix[0] = "";
      localName[0] = name;
      bool valid = false;
      int colon = name.IndexOf(':');
      if (colon > 0) {
        prefix[0]    = StringUtil.Substring(name, 0, colon);
        localName[0] = StringUtil.SubstringFrom(name, colon + 1);
        valid = validID(prefix[0]);
        valid = valid && validID(localName[0]);
      }
      else if (colon < 0) {
        valid = validID(localName[0]);
      }
      if (!valid)
        throw new MailException(ErrorInvalidName, "Invalid XML name: \"" + name + "\".");
    }

    /// <summary>Validates an element or attribute name.</summary>
    private bool validID(string id) {
      // An empty part is invalid; the first character must pass IsNameStartChar and each later one
      // IsNameChar.
      if (id.Length == 0)
        return false;
      if (DocumentLoader.IsNameStartChar(id[0]) == false)
        return false;
      for (int i = 1; i < id.Length; i++) {
        if (DocumentLoader.IsNameChar(id[i]) == false)
          return false;
      }
      return true;
    }

    /// <summary>Determines whether or not the specified name is a namespace declaration.</summary>
    private bool isNamespaceDecl(string[] prefix, string[] localName) {
      // A bare "xmlns" is reported as a declaration of the default namespace by clearing
      // localName[0], which the caller then uses as the prefix being bound.
      if (prefix[0].Equals("xmlns"))
        return (true);
      if (prefix[0].Length == 0 && localName[0].Equals("xmlns")) {
        localName[0] = "";
        return (true);
      }
      return (false);
    }

    /// <summary>Determines whether or not the specified name uses the xml prefix.</summary>
    private bool isXMLName(string prefix, string localName) {
      // Only the prefix is checked; the local name is not used.
      return (prefix.Equals("xml"));
    }

    /// <summary>Opens the output if needed and prepares the stream for the next kind of write.</summary>
    private void StartWrite(int iWriteType) {
      // Output is opened lazily on the first write after a release, and a non-empty path wins over
      // a caller's stream. With neither set, mOutStream stays null and writeBytes fills
      // mOutputBuffer instead. Opening resets mNeedIndent, so the new output starts without a line
      // break.
      if(mOutStream == null) {
        if(mOutputFile.Length > 0) {
          try {
            // A file that cannot be opened raises MailException with ErrorCannotOpenFile, naming
            // the path.
            mOutStream = StreamAdapter.Wrap(new ForwardingStream(StreamAdapter.GetStream(new FileWriteAdapter(mOutputFile))));
            mCloseOutStream = true;
            mNeedIndent = false;
          }
          catch(IOException) {
            string msg = "Cannot open file \"" + mOutputFile + "\".";
            throw new MailException(ErrorCannotOpenFile, msg);
          }
        } else if(mStream != null) {
          mOutStream = mStream;
          mCloseOutStream = mCloseStream;
          mNeedIndent = false;
        }
      }

      // Taken before the switch; it is null only when no element is open.
      ElementDescriptor toWrite = mCurrent.IsEmpty() ? null : (ElementDescriptor) mCurrent.Peek();

      switch (iWriteType) {
        case KindStartElement:
          // A start tag still open (last write a start tag or attribute) is closed with ">" first,
          // since the new element is its child.
          if (mLastWrite == KindStartElement || mLastWrite == KindAttribute)
            closeStartTag(false);
          NewLine();
          mIndentLevel++;
          break;
        case KindEndElement:
          if (mCurrent.IsEmpty()) throw new MailException(ErrorInvalidState, "No elements are currently open.");
          // An end tag right after the start tag or its attributes closes the element as " />".
          // Otherwise the level drops before NewLine, so the end tag lines up with its start tag.
          if (mLastWrite == KindStartElement || mLastWrite == KindAttribute) {
            closeStartTag(true);
            mIndentLevel--;
          }
          else {
            mIndentLevel--;
            NewLine();
            writeString("</" + toWrite.GetQualifiedName() + ">");
          }
          break;
        case KindText:
          // Text is rejected when no element is open. Setting isRequired stops NewLine from adding
          // whitespace inside this element from now on.
          if (mCurrent.IsEmpty()) throw new MailException(ErrorInvalidState, "Can't write content text here.");
          if (mLastWrite == KindStartElement || mLastWrite == KindAttribute)
            closeStartTag(false);
          toWrite.isRequired = true;
          break;
        case KindAttribute:
          // Only the order is checked here; the caller writes the attribute itself.
          if (mLastWrite != KindStartElement && mLastWrite != KindAttribute)
            throw new MailException(ErrorInvalidState, "Attributes cannot be written at this time.");
          break;
        case KindComment:
        case KindProcessingInstruction:
          if (mLastWrite == KindStartElement || mLastWrite == KindAttribute)
            closeStartTag(false);
          NewLine();
          break;
        case KindCData:
          if (mLastWrite == KindStartElement || mLastWrite == KindAttribute)
            closeStartTag(false);
          toWrite.isRequired = true;
          break;
        case KindDeclaration:
          // A declaration is accepted only at the start of output or right after an end element.
          if (mLastWrite != KindNone && mLastWrite != KindEndElement) throw new MailException(ErrorInvalidState, "Cannot write an XML declaration at this time.");
          break;
        case KindRaw:
          if (mLastWrite == KindStartElement || mLastWrite == KindAttribute)
            closeStartTag(false);
          if (toWrite != null)
            toWrite.isRequired = true;
          break;
      }

      // Reached only when no check threw, so a rejected write leaves mLastWrite as it was.
      mLastWrite = iWriteType;
    }

    /// <summary>Opens the output if needed and prepares the stream for the next kind of write.</summary>
    private async Task StartWrite_MTO(int iWriteType) {
      // Same steps as StartWrite, with the stream writes awaited.
      if(mOutStream == null) {
        if(mOutputFile.Length > 0) {
          try {
            mOutStream = StreamAdapter.Wrap(new ForwardingStream(StreamAdapter.GetStream(new FileWriteAdapter(mOutputFile))));
            mCloseOutStream = true;
            mNeedIndent = false;
          }
          catch(IOException) {
            string msg = "Cannot open file \"" + mOutputFile + "\".";
            throw new MailException(ErrorCannotOpenFile, msg);
          }
        } else if(mStream != null) {
          mOutStream = mStream;
          mCloseOutStream = mCloseStream;
          mNeedIndent = false;
        }
      }

      ElementDescriptor toWrite = mCurrent.IsEmpty() ? null : (ElementDescriptor) mCurrent.Peek();

      switch (iWriteType) {
        case KindStartElement:
          if (mLastWrite == KindStartElement || mLastWrite == KindAttribute)
            await closeStartTag_MTO(false).ConfigureAwait(false);
          await NewLine_MTO().ConfigureAwait(false);
          mIndentLevel++;
          break;
        case KindEndElement:
          if (mCurrent.IsEmpty()) throw new MailException(ErrorInvalidState, "No elements are currently open.");
          if (mLastWrite == KindStartElement || mLastWrite == KindAttribute) {
            await closeStartTag_MTO(true).ConfigureAwait(false);
            mIndentLevel--;
          }
          else {
            mIndentLevel--;
            await NewLine_MTO().ConfigureAwait(false);
            await writeString_MTO("</" + toWrite.GetQualifiedName() + ">").ConfigureAwait(false);
          }
          break;
        case KindText:
          if (mCurrent.IsEmpty()) throw new MailException(ErrorInvalidState, "Can't write content text here.");
          if (mLastWrite == KindStartElement || mLastWrite == KindAttribute)
            await closeStartTag_MTO(false).ConfigureAwait(false);
          toWrite.isRequired = true;
          break;
        case KindAttribute:
          if (mLastWrite != KindStartElement && mLastWrite != KindAttribute)
            throw new MailException(ErrorInvalidState, "Attributes cannot be written at this time.");
          break;
        case KindComment:
        case KindProcessingInstruction:
          if (mLastWrite == KindStartElement || mLastWrite == KindAttribute)
            await closeStartTag_MTO(false).ConfigureAwait(false);
          await NewLine_MTO().ConfigureAwait(false);
          break;
        case KindCData:
          if (mLastWrite == KindStartElement || mLastWrite == KindAttribute)
            await closeStartTag_MTO(false).ConfigureAwait(false);
          toWrite.isRequired = true;
          break;
        case KindDeclaration:
          if (mLastWrite != KindNone && mLastWrite != KindEndElement) throw new MailException(ErrorInvalidState, "Cannot write an XML declaration at this time.");
          break;
        case KindRaw:
          if (mLastWrite == KindStartElement || mLastWrite == KindAttribute)
            await closeStartTag_MTO(false).ConfigureAwait(false);
          if (toWrite != null)
            toWrite.isRequired = true;
          break;
      }

      mLastWrite = iWriteType;
    }

    /// <summary>Writes the namespaces for the current element and closes the start tag.</summary>
    private void closeStartTag(bool selfClose) {
      // Each non-implicit namespace entry is written as xmlns or xmlns:prefix and then marked
      // implicit, so it is never written twice. For example, prefix p bound to urn:x adds '
      // xmlns:p="urn:x"' before the closing ">".
      ElementDescriptor xelement = (ElementDescriptor) mCurrent.Peek();

      if (!mAddNamespaceDecls) {
        writeString(selfClose ? " />" : ">");
        return;
      }

      for (int i = 0; i < xelement.children.Count; i++) {
        XmlNamespace xns = (XmlNamespace) xelement.children[i];
        if (xns.IsImplicit() == false) {
          xns.SetImplicit(true);
          writeString(" xmlns");
          if (xns.GetPrefix().Length > 0)
            writeString(":" + xns.GetPrefix());
          writeString("=");
          writeQuoted(xns.GetUri());
        }
      }
      writeString(selfClose ? " />" : ">");
    }

    /// <summary>Writes the namespaces for the current element and closes the start tag.</summary>
    private async Task closeStartTag_MTO(bool selfClose) {
      // Same steps as closeStartTag, with the writes awaited.
      ElementDescriptor xelement = (ElementDescriptor) mCurrent.Peek();

      if (!mAddNamespaceDecls) {
        await writeString_MTO(selfClose ? " />" : ">").ConfigureAwait(false);
        return;
      }

      for (int i = 0; i < xelement.children.Count; i++) {
        XmlNamespace xns = (XmlNamespace) xelement.children[i];
        if (xns.IsImplicit() == false) {
          xns.SetImplicit(true);
          await writeString_MTO(" xmlns").ConfigureAwait(false);
          if (xns.GetPrefix().Length > 0)
            await writeString_MTO(":" + xns.GetPrefix()).ConfigureAwait(false);
          await writeString_MTO("=").ConfigureAwait(false);
          await writeQuoted_MTO(xns.GetUri()).ConfigureAwait(false);
        }
      }
      await writeString_MTO(selfClose ? " />" : ">").ConfigureAwait(false);
    }

    /// <summary>Finds an xml namespace in the open scopes that matches the specified prefix and namespace.
    /// If allScopes is false, a declaration of the same prefix for a different namespace in the first scope is an error.
    /// </summary>
    private XmlNamespace findNamespace(string prefix, string ns, bool allScopes) {
      // Scopes are searched in index order, and the search stops at the first one that declares
      // the prefix. A matching URI returns that entry; a different URI returns null, or throws for
      // the scope at index 0 when allScopes is false. Null also means no open scope declares the
      // prefix.
      for (int i = 0; i < mCurrent.Count(); i++) {
        XmlNamespace xlocal = ((ElementDescriptor) mCurrent.ElementAt(i)).FindChild(prefix);
        if (xlocal != null) {
          if (xlocal.MatchesUri(ns))
            return xlocal;
          if (i == 0 && !allScopes)
            throw new MailException(ErrorInvalidState, "The prefix \"" + prefix + "\" cannot be mapped to namespace \"" + ns + "\" " +
              "because it has already been mapped to \"" + xlocal.GetUri() + "\".");
          return null;
        }
      }
      return null;
    }

    /// <summary>
    /// No line break is written before the first bytes of an output, nor while the top element
    /// holds text, CDATA or raw content, where added whitespace would become part of that content.
    /// </summary>
    private void NewLine() {
      if (!mNeedIndent)
        return;
      if (!mCurrent.IsEmpty() && ((ElementDescriptor) mCurrent.Peek()).isRequired)
        return;
      // write the newLineString
      if (mNewLineString.Length > 0)
        writeString(mNewLineString);
      // write mIndentLevel copies of the indent string
      if (mIndentString.Length > 0)
        for (int count = 0; count < mIndentLevel; count++)
          writeString(mIndentString);
    }

    /// <summary>
    /// Same rules as NewLine, with the writes awaited.
    /// </summary>
    private async Task NewLine_MTO() {
      if (!mNeedIndent)
        return;
      if (!mCurrent.IsEmpty() && ((ElementDescriptor) mCurrent.Peek()).isRequired)
        return;
      if (mNewLineString.Length > 0)
        await writeString_MTO(mNewLineString).ConfigureAwait(false);
      if (mIndentString.Length > 0)
        for (int count = 0; count < mIndentLevel; count++)
          await writeString_MTO(mIndentString).ConfigureAwait(false);
    }

    /// <summary>Writes a quoted string value to the stream.</summary>
    private void writeQuoted(string value) {
      // The value is escaped with MakeSafe, so the quote character itself appears as an entity
      // reference whichever of ' or " is chosen.
      writeString(mQuoteChar.ToString() + MakeSafe(value) + mQuoteChar.ToString());
    }

    /// <summary>Writes a quoted string value to the stream.</summary>
    private async Task writeQuoted_MTO(string value) {
      await writeString_MTO(mQuoteChar.ToString() + MakeSafe(value) + mQuoteChar.ToString()).ConfigureAwait(false);
    }

    /// <summary>Writes a string to the XML output stream (without escaping).</summary>
    private void writeString(string str) {
      writeString(str, false);
    }

    /// <summary>Writes a string to the XML output stream (without escaping).</summary>
    private async Task writeString_MTO(string str) {
      await writeString_MTO(str, false).ConfigureAwait(false);
    }

    /// <summary>Writes a string to the XML output stream. Optionally escapes any entities (&).</summary>
    private void writeString(string str, bool escaped) {
      // Null or empty strings write nothing and leave mNeedIndent unchanged.
      if(str != null && str.Length > 0) {
        string txt = escaped ? MakeSafe(str) : str;
        writeBytes(EncodingHelper.GetBytes(txt));
      }
    }

    /// <summary>Writes a string to the XML output stream. Optionally escapes any entities (&).</summary>
    private async Task writeString_MTO(string str, bool escaped) {
      if(str != null && str.Length > 0) {
        string txt = escaped ? MakeSafe(str) : str;
        await writeBytes_MTO(EncodingHelper.GetBytes(txt)).ConfigureAwait(false);
      }
    }

    /// <summary>Writes bytes to the output stream, or to the buffer when there is none.</summary>
    private void writeBytes(byte[] b){
        // Any write, even into the buffer, marks that later items need a line break first.
        mNeedIndent = true;
        if (mOutStream != null) {
          try {
            mOutStream.WriteBytes(b, 0, b.Length);
          }
          catch (IOException e) {
            throw new MailException(e);
          }
        }
        else{
          mOutputBuffer.AppendBytes(b);
        }
    }

    /// <summary>Writes bytes to the output stream, or to the buffer when there is none.</summary>
    private async Task writeBytes_MTO(byte[] b) {
      mNeedIndent = true;
      if(mOutStream != null) {
        try {
          await mOutStream.WriteAsync(b, 0, b.Length).ConfigureAwait(false);
        } catch(IOException e) {
          throw new MailException(e);
        }
      } else
        mOutputBuffer.AppendBytes(b);
    }

    /// <summary>
    /// The opened stream is closed only if mCloseOutStream allows it. If nothing was opened, a
    /// caller's stream is still closed when mCloseStream is set. Close errors are ignored. Both
    /// references are then cleared, so a stream must be set again for the next document, while a
    /// stored output path is reopened on the next write.
    /// </summary>
    private void FlushStreams() {
      if (mOutStream != null) {
        if (mCloseOutStream) {
          try {
              mOutStream.Close();
          }
          catch (IOException) {
          }
        }
      }
      else if (mCloseStream && mStream != null) {
        try {
          mStream.Close();
        }
        catch (IOException) {
        }
      }
      mStream = mOutStream = null;
      mNeedIndent = false;
    }

    /// <summary>
    /// Same steps as FlushStreams; nothing here is awaited.
    /// </summary>
    private async Task FlushStreams_MTO() {
      if(mOutStream != null) {
        if(mCloseOutStream) {
          try {
            mOutStream.Close();
          } catch(IOException) {
          }
        }
      } else if(mCloseStream && mStream != null) {
        try {
          mStream.Close();
        } catch(IOException) {
        }
      }
      mStream = mOutStream = null;
      mNeedIndent = false;
    }

    /// <summary>Escapes &, <, >, ', and " to their respective entity reference.</summary>
    private string MakeSafe(string str) {
      // "&" is replaced first so the entities added by the later replacements are not escaped
      // again. For example, "a<b&c" becomes "a&lt;b&amp;c".
      str = str.Replace("&", "&amp;");
      str = str.Replace("<",  "&lt;");
      str = str.Replace(">",  "&gt;");
      str = str.Replace("\"", "&quot;");
      str = str.Replace("'",  "&apos;");
      return str;
    }

    /// <summary>Passes an event on to the event writer.</summary>
    public override async Task ForwardEventAsync(int code, string text, CancellationToken cancellationToken) {
      // Events are passed to the event writer's OnErrorAsync with their code and text, or dropped
      // when no EventWriter was given.
      if(xmlIo != null)
        await xmlIo.OnErrorAsync(code, text, cancellationToken).ConfigureAwait(false);
    }

    /// <summary>Passes an event on to the event writer.</summary>
    public override void ForwardEvent(int code, string text) {
      // The synchronous form blocks on the async handler, using the cancellation token from
      // GetCancellationToken.
      if(xmlIo != null)
        SyncExtensions.WaitSync(xmlIo.OnErrorAsync(code, text, GetCancellationToken()));
    }
  }
}
