/*
 * Takes XML text from one of several sources (an input byte stream, the host returned by base.k(),
 * an input file, a fallback file or pending text), feeds it in chunks to the base class's
 * character handling, and routes each parse callback's output to a stream, a file, the host or an
 * in-memory buffer. Flush picks the source, chunk methods pass every piece through WriteChars with
 * last false, and one closing call with last true triggers CompleteOutput. BufferInput can mirror
 * incoming text to a file or to pendingText at the same time. Each output callback funnels through
 * DispatchElement, HandleElement, HandleText and WriteOutput, so subclasses can intercept at any
 * of these steps. Every sync method has an async twin with the same steps.
 */
using System;
using System.IO;
using System.Text;
using System.Threading.Tasks;

namespace XmlEncryption {

  internal class XmlStreamWriter : SignatureUtilities  {
    private ByteBuffer3 inputFile = new ByteBuffer3();
    private ByteBuffer3 fallbackInputFile = new ByteBuffer3();
    private ByteBuffer3 outputFile = new ByteBuffer3();
    private ByteBuffer3 pendingText = new ByteBuffer3();
    private ByteBuffer3 outputText = new ByteBuffer3();
    protected internal ByteStream inputStream = null;
    protected internal ByteStream outputStream = null;
    private ByteStream outputFileStream = null;
    /// <summary>
    /// Reset sets this to -1; it is passed to the listener with every notification.
    /// </summary>
    private int level;
    private bool outputEnabled;
    private bool bufferOutput;
    private bool xmlFileEnabled;
    private bool overwrite;
    /// <summary>
    /// Counts characters passed to the base since the last CloseOutputFile; while it is 0,
    /// WriteChars checks for a leading byte order mark.
    /// </summary>
    private long charsWritten;
    private IPipeline listener;
    /// <summary>
    /// Opened lazily by BufferInput on the first chunk and kept open across chunks until a call
    /// with last set to true.
    /// </summary>
    private ByteStream bufferFileStream = null;

    /// <summary>
    /// Reset initialises the fields; an ArchiveException thrown by it is swallowed so construction
    /// still succeeds.
    /// </summary>
    public XmlStreamWriter(object owner, object context) : base(owner, context) {
      try {
        Reset();
      } catch (ArchiveException) {

      }
    }

    public async Task SetInputAsync(ByteStream stream) {
      inputStream = stream;
      return;
    }

    public void SetInput(ByteStream stream) {
      inputStream = stream;
    }

    public async Task SetOutputAsync(ByteStream stream) {
      outputStream = stream;
      return;
    }

    /// <summary>
    /// Each 4096-char chunk is mirrored by BufferInput and then parsed with last false; the closing
    /// empty call with last true is what runs CompleteOutput, once per stream. An IOException is
    /// rethrown as ArchiveException code 305.
    /// </summary>
    private void ParseStream(ByteStream stream) {
      int count = 0;

      try {
        StreamReader reader = ClockUtil.p(stream, Encoding.GetEncoding(f()));
        char[] buffer = new char[4096];

        while ((count = reader.Read(buffer, 0, buffer.Length)) > 0) {
          BufferInput(new string(buffer, 0, count), false);
          WriteChars(buffer, count, false);
        }

        BufferInput("", true);
        WriteChars(buffer, 0, true);
      } catch (IOException ioe) {
        throw new ArchiveException(ioe, 305, ArchiveException.k(ioe));
      }
    }

    private async Task ParseStreamAsync(ByteStream stream) {
      int count = 0;

      try {
        StreamReader reader = ClockUtil.p(stream, Encoding.GetEncoding(f()));
        char[] buffer = new char[4096];

        while ((count = await reader.ReadAsync(buffer, 0, buffer.Length)) > 0) {
          BufferInput(new string(buffer, 0, count), false);
          await WriteCharsAsync(buffer, count, false);
        }

        BufferInput("", true);
        await WriteCharsAsync(buffer, 0, true);
      } catch (IOException ioe) {
        throw new ArchiveException(ioe, 305, ArchiveException.k(ioe));
      }
    }

    public string GetFallbackInputFile() {
      return fallbackInputFile.xw();
    }

    public string GetOutputFile() {
      return outputFile.xw();
    }

    public string GetPendingText() {
      return pendingText.xw();
    }

    public string GetOutputText() {
      return outputText.xw();
    }

    public string GetInputFile() {
      return inputFile.xw();
    }

    public bool IsOverwrite() {
      return overwrite;
    }

    public void SetFallbackInputFile(string value) {
      fallbackInputFile.v(value);
    }

    public void SetOutputFile(string value) {
      outputFile.v(value);
    }

    public void SetPendingText(string value) {
      pendingText.v(value);
    }

    public void SetOutputText(string value) {
      outputText.v(value);
    }

    public void SetInputFile(string value) {
      inputFile.v(value);
    }

    public void SetLevel(int value) {
      level = value;
    }

    public void SetBufferOutput(bool value) {
      bufferOutput = value;
    }

    public void SetXmlFileEnabled(bool value) {
      xmlFileEnabled = value;
    }

    public void SetOverwrite(bool value) {
      overwrite = value;
    }

    public void SetListener(IPipeline value) {
      listener = value;
    }

    /// <summary>
    /// Mirrors the text before parsing it, so a failure writing the mirror file stops the chunk
    /// from reaching the parser.
    /// </summary>
    public void WriteText(string text, bool last) {
      BufferInput(text, last);
      ParseText(text, r(text), last);

    }

    public async Task WriteTextAsync(string text, bool last) {
      BufferInput(text, last);
      await ParseTextAsync(text, r(text), last);
    }

    /// <summary>
    /// Only the first available source is parsed, in this order: the input stream when
    /// inputStream.Vq() returns a positive value, then the host, inputFile, fallbackInputFile and
    /// finally pendingText. If none is set, nothing is parsed and CompleteOutput does not run.
    /// </summary>
    public void Flush() {
      ITransformHost host;

      if (inputStream != null) {
        int available = -1;

        try {
          available = inputStream.Vq();
        } catch (IOException) {
        }

        if (available > 0) {
          ParseStream(inputStream);
          return;
        }
      }

      host = base.k();

      if (host != null && host.iM() && !host.iw()) {
        ParseFromHost();
      } else if (inputFile.xu() > 0) {
        ParseFile(inputFile.xw());
      } else if (fallbackInputFile.xu() > 0) {
        ParseFile(fallbackInputFile.xw());
      } else if (pendingText.xu() > 0) {
        // pendingText is sent as one block with last true, so it is parsed and completed in a
        // single call.
        ParseText(pendingText.xw(), pendingText.xu(), true);
      }
    }

    public async Task FlushAsync() {
      if (inputStream != null) {
        int available = -1;

        try {
          available = inputStream.Vq();
        } catch (IOException) {
        }

        if (available > 0) {
          await ParseStreamAsync(inputStream);
          return;
        }
      }

      ITransformHost host = base.k();

      if (host != null && host.iM() && !host.iw()) {
        await ParseFromHostAsync();
      } else if (inputFile.xu() > 0) {
        await ParseFileAsync(inputFile.xw());
      } else if (fallbackInputFile.xu() > 0) {
        await ParseFileAsync(fallbackInputFile.xw());
      } else if (pendingText.xu() > 0) {
        await ParseTextAsync(pendingText.xw(), pendingText.xu(), true);
      }
    }

    public async Task CopySettingsAsync(XmlStreamWriter other) {
      await SetInputAsync(other.inputStream);
      SetInputFile(other.GetInputFile());
      this.SetFallbackInputFile(other.GetFallbackInputFile());
      SetPendingText(other.GetPendingText());
    }

    /// <summary>
    /// Copies only the input side; the stream object is shared, not duplicated, so both writers
    /// read from the same position. Output settings, the listener and the flags are left unchanged.
    /// </summary>
    public void CopySettings(XmlStreamWriter other) {
      SetInput(other.inputStream);
      SetInputFile(other.GetInputFile());
      this.SetFallbackInputFile(other.GetFallbackInputFile());
      SetPendingText(other.GetPendingText());
    }

    public override async Task ResetAsync() {
      await base.ResetAsync();
      G(true);
      v(true);
      Y(true);
      level = -1;
      outputEnabled = true;
      bufferOutput = false;
      charsWritten = 0L;
      listener = null;
      eqw = null;
    }

    /// <summary>
    /// Call order matters: the base resets first, then this class restores its own defaults.
    /// bufferOutput returns to false and the listener is dropped, so both must be set again after a
    /// reset.
    /// </summary>
    public override void Reset() {
      base.Reset();
      G(true);
      v(true);
      Y(true);
      level = -1;
      outputEnabled = true;
      bufferOutput = false;
      charsWritten = 0L;
      listener = null;
      eqw = null;
    }

    private void ParseText(string text, int length, bool last) {
      WriteChars(text.ToCharArray(), length, last);
    }

    private async Task ParseTextAsync(string text, int length, bool last) {
      await WriteCharsAsync(text.ToCharArray(), length, last);
    }

    /// <summary>
    /// Unlike the stream and host paths, file input is not passed through BufferInput, so it is
    /// never mirrored back to inputFile. Chunks are 10000 chars; the final empty call with last
    /// true completes the output.
    /// </summary>
    private void ParseFile(string path) {
      int count = 0;
      System.IO.TextReader reader = null;

      try {
        reader = DictionaryHelper.N(new WrappedStream(new FileInputStream(path)), f());
        char[] buffer = new char[10000];

        while ((count = reader.Read(buffer, 0, buffer.Length)) > 0) {
          WriteChars(buffer, count, false);
          G();
        }

        WriteChars(buffer, 0, true);
      } catch (IOException ioe) {
        // The reader is closed in finally even on failure; an IOException from Close is ignored so
        // it cannot hide the original error.
        throw new ArchiveException(ioe, 303, "Could not parse XML file: " + ArchiveException.k(ioe));
      } finally {
        if (reader != null) {
          try {
            reader.Close();
          } catch (IOException) {
          }
        }
      }
    }

    private async Task ParseFileAsync(string path) {
      int count = 0;
      System.IO.TextReader reader = null;

      try {
        reader = DictionaryHelper.N(new WrappedStream(new FileInputStream(path)), f());
        char[] buffer = new char[10000];

        while ((count = await reader.ReadAsync(buffer, 0, buffer.Length)) > 0) {
          await WriteCharsAsync(buffer, count, false);
          G();
        }

        await WriteCharsAsync(buffer, 0, true);
      } catch (IOException ioe) {
        throw new ArchiveException(ioe, 303, "Could not parse XML file: " + ArchiveException.k(ioe));
      } finally {
        if (reader != null) {
          try {
            reader.Close();
          } catch (IOException) {
          }
        }
      }
    }

    private async Task ParseFromHostAsync() {
      ITransformHost host = base.k();

      if (host == null) {
        return;
      }

      bool[] flags = new bool[2];
      flags[0] = false;

      while (!flags[0]) {
        host.iu("");
        host.N(-1, 1, flags);
        string chunk = host.iP();
        BufferInput(chunk, false);
        await ParseTextAsync(chunk, r(chunk), false);
      }

      host.iM(false);
      BufferInput("", true);
      await ParseTextAsync("", 0, true);
    }

    /// <summary>
    /// Loops until host.N sets flags[0]; the local sets it to false and nothing else here writes
    /// it. Each chunk from host.iP() is mirrored and parsed with last false, then host.iM(false) is
    /// called before the empty closing call with last true.
    /// </summary>
    private void ParseFromHost() {
      ITransformHost host = base.k();

      if (host == null) {
        return;
      }

      bool[] flags = new bool[2];
      flags[0] = false;

      while (!flags[0]) {
        host.iu("");
        host.N(-1, 1, flags);
        string chunk = host.iP();
        BufferInput(chunk, false);
        ParseText(chunk, r(chunk), false);
      }

      host.iM(false);
      BufferInput("", true);
      ParseText("", 0, true);
    }

    /// <summary>
    /// Mirroring is active when xmlFileEnabled is set or inputFile.xu() is positive; inputFile
    /// takes precedence over fallbackInputFile as the target path. When r(path) is not positive,
    /// the text is added to pendingText instead.
    /// </summary>
    private void BufferInput(string text, bool last) {
      if (xmlFileEnabled || inputFile.xu() > 0) {
        string path = inputFile.xu() > 0 ? inputFile.xw() : fallbackInputFile.xw();

        if (r(path) > 0) {
          try {
            if (this.bufferFileStream == null) {
              this.bufferFileStream = new ArchiveOutputStream(path);
            }

            this.bufferFileStream.Vq(StringUtils.nc(text));
            this.bufferFileStream.VD();

            // On the last chunk the stream is closed and nulled, so the next document opens a
            // fresh stream.
            if (last && this.bufferFileStream != null) {
              try {
                this.bufferFileStream.VF();
              } catch (Exception) {
              }

              this.bufferFileStream = null;
            }
          } catch (Exception e) {
            // On any write failure the stream is closed and dropped before code 607 is thrown, so
            // a later call reopens the file. bufferFileStream may already be null here; the inner
            // catch absorbs that.
            try {
              this.bufferFileStream.VF();
            } catch (Exception) {
            }

            this.bufferFileStream = null;
            throw new ArchiveException(607, U("Failed to write XML to file \"{0}\": {1}.", path, ArchiveException.k(e)));
          }
        } else {
          pendingText.k(text);
        }
      }
    }

    /// <summary>
    /// The first argument of DispatchElement marks the callback kind: 0 comment, 1 start element, 2
    /// element, 3 raw, 4 CData, 5 string, 6 attribute, 7 name. Doctype, processing instructions,
    /// entity references and errors are ignored.
    /// </summary>
    public override void WriteComment(string text) {
      DispatchElement(0, ((XmlNodeContext)this).k(), text, null, null);
    }

    public override void WriteDocType(string name, string text) {
      // do nothing
    }

    public override void WriteProcessingInstruction(string text) {
      // do nothing
    }

    public override void WriteCData(string text) {
      DispatchElement(4, ((XmlNodeContext)this).k(), text, null, null);
    }

    public override void WriteEntityRef(string name, TextBuilder builder) {
      // do nothing
    }

    public override void WriteStartElement(string name, string second, string third, bool flag) {
      DispatchElement(1, ((XmlNodeContext)this).k(), name, second, third);
    }

    public override void WriteElement(string name, string second, string third, bool flag) {
      DispatchElement(2, ((XmlNodeContext)this).k(), name, second, third);
    }

    public override async Task WriteElementAsync(string name, string second, string third, bool flag) {
      DispatchElement(2, ((XmlNodeContext)this).k(), name, second, third);
    }

    public override void WriteString(string text) {
      DispatchElement(5, ((XmlNodeContext)this).k(), text, null, null);
    }

    public override void WriteRaw(string text) {
      DispatchElement(3, ((XmlNodeContext)this).k(), text, null, null);
    }

    public override void WriteAttributeString(string name, string value) {
      DispatchElement(6, ((XmlNodeContext)this).k(), name, value, null);
    }

    public override void WriteName(string text) {
      DispatchElement(7, ((XmlNodeContext)this).k(), text, null, null);
    }

    public override void FireError(int code, string description) {
      // do nothing
    }

    protected internal virtual void DispatchElement(int type, string context, string text, string second, string third) {
      HandleElement(type, context, text, second, third);
    }

    /// <summary>
    /// Only type and context are passed on; text, second and third stop here, so a subclass that
    /// needs them must override this method or DispatchElement.
    /// </summary>
    protected internal virtual void HandleElement(int type, string context, string text, string second, string third) {
      HandleText(type, context);
    }

    /// <summary>
    /// A leading U+FEFF is dropped only on the first non-empty chunk since the counter was cleared.
    /// Example: a first chunk of 10 chars beginning with U+FEFF gives offset 1, length 9 and
    /// charsWritten 9; later chunks are passed whole.
    /// </summary>
    protected internal virtual void WriteChars(char[] buffer, int length, bool last) {
      int offset = 0;

      if (charsWritten == 0L && length > 0) {
        if (buffer[0] == 65279) {
          offset++;
          length--;
        }
      }

      charsWritten += length;
      H(buffer, offset, length);
      // CloseOutputFile, reached via CompleteOutput, sets charsWritten back to 0, so the next
      // document gets its own byte order mark check.
      if (last) CompleteOutput();
      return;
    }

    protected internal virtual async Task WriteCharsAsync(char[] buffer, int length, bool last) {
      int offset = 0;

      if (charsWritten == 0L && length > 0) {
        if (buffer[0] == 65279) {
          offset++;
          length--;
        }
      }

      charsWritten += length;
      await e(buffer, offset, length);
      if (last) await CompleteOutputAsync();
      return;
    }

    protected internal virtual void HandleText(int type, string text) {
      WriteOutput(text);
    }

    /// <summary>
    /// Base completion runs first, then the output file is closed. If the host meets its
    /// conditions, it receives an empty text with flags[0] true followed by iN(false). The
    /// listener's iA gets the current level last.
    /// </summary>
    protected internal virtual void CompleteOutput() {
      base.iC();
      CloseOutputFile();
      ITransformHost host = base.k();

      if (host != null && host.iN() && host.ig()) {
        bool[] flags = new bool[2];
        flags[0] = true;
        host.iD("");
        host.N(-1, 2, flags);
        host.iN(false);
      }

      if (listener != null) listener.iA(level);
    }

    protected internal virtual async Task CompleteOutputAsync() {
      await base.ix();
      CloseOutputFile();
      ITransformHost host = base.k();

      if (host != null && host.iN() && host.ig()) {
        bool[] flags = new bool[2];
        flags[0] = true;
        host.iD("");
        host.N(-1, 2, flags);
        host.iN(false);
      }

      if (listener != null) listener.iA(level);
    }

    /// <summary>
    /// Close errors are swallowed; the reference is always nulled and the character count cleared,
    /// so the next write opens the file again and the next document's first chunk is checked for a
    /// byte order mark.
    /// </summary>
    protected internal void CloseOutputFile() {
      if (outputFileStream != null) {
        try {
          outputFileStream.VF();
        } catch (Exception) {
          // do nothing
        }

        outputFileStream = null;
      }

      charsWritten = 0L;
    }

    /// <summary>
    /// outputStream takes precedence: when it is set, the text goes there, is buffered only if
    /// bufferOutput is set, the listener is told, and the method returns, so the host and
    /// outputFile are skipped. When outputEnabled is false, nothing is written, but the listener is
    /// still notified.
    /// </summary>
    protected internal void WriteOutput(string text) {
      if (outputEnabled) {
        ITransformHost host;

        if (outputStream != null) {
          try {
            outputStream.Vq(StringUtils.nc(text));
            outputStream.VD();
          } catch (Exception ex) {
            throw new ArchiveException(607, Be("Failed to write XML to output stream \"{0}\".", ArchiveException.k(ex)));
          }

          if (bufferOutput)
            outputText.k(text);
          if (listener != null) listener.M(level, text);
          return;
        }

        host = base.k();

        if (host != null && host.iN() && host.ig()) {
          bool[] flags = new bool[2];
          flags[0] = false;
          host.iD(text);
          host.N(-1, 2, flags);
        }

        if (outputFile.xu() > 0) {
          // The overwrite check runs only before the first write, while outputFileStream is null;
          // after that the open stream keeps being appended to until CloseOutputFile.
          if (outputFileStream == null && !this.IsOverwrite() && new ArchiveFile(outputFile.xw()).o()) {
            throw new ArchiveException(111, "OutputFile already exists and Overwrite is False.");
          }

          try {
            if (outputFileStream == null) {
              outputFileStream = new ArchiveOutputStream(outputFile.xw());
            }

            outputFileStream.Vq(StringUtils.nc(text));
            outputFileStream.VD();
          } catch (Exception ex) {
            // The file stream is closed and charsWritten cleared before the error is raised, so a
            // retry starts a new file.
            CloseOutputFile();
            throw new ArchiveException(607, U("Failed to write XML to file \"{0}\": {1}.", outputFile.xw(), ArchiveException.k(ex)));
          }

          if (bufferOutput) {
            outputText.k(text);
          }
        } else {
          // Without an output file, text always accumulates in outputText, whatever bufferOutput
          // is set to.
          outputText.k(text);
        }
      }

      if (listener != null) {
        listener.M(level, text);
      }

      return;
    }
  }
}
