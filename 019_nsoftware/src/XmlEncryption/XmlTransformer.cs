/*
 * Runs XML transforms requested through a string-keyed property interface and reports status and
 * progress through overridable hooks. Settings such as whitespace handling, line endings, log
 * level and progress state live in protected fields with paired getter and setter methods. Reset
 * and ResetAsync return these to the same defaults. ProcessRequestAsync is the entry point:
 * setting "TransformOptions" stores a comma-separated type, options and transform list, and a
 * later "Transform" set reads them back, runs a TransformPipe over the given XML or path, and
 * returns the output. FireStatus and FireProgress do nothing here, so a subclass must supply
 * actual event delivery.
 */
namespace XmlEncryption {
  using System;
  using System.Runtime.InteropServices;
  using System.Windows.Forms;
  using System.Threading.Tasks;

  #pragma warning disable 1591
  internal class XmlTransformer : NamespaceScopeWriter, ITransformHost {
    /// <summary>
    /// Passed together with NormalizeLineEndings into every TransformPipe reference. The defaults,
    /// false and true, match those set in Reset.
    /// </summary>
    protected internal bool PreserveWhitespace2 = false;
    protected internal bool NormalizeLineEndings = true;
    protected internal bool ReadFromProgressEvent = false;
    protected internal bool WriteToProgressEvent = false;
    protected internal bool EmitDebugOutput2 = false;
    protected internal bool StatusEnabled = false;
    /// <summary>
    /// Threshold for ReportStatus: a message whose tag is above it never reaches FireStatus.
    /// </summary>
    protected internal int LogLevel = 1;
    /// <summary>
    /// BytesProcessed, ProgressMinimum and ProgressMaximum2 keep the last values from
    /// ReportProgressPercent. ProgressPercent is shared by all three report methods, so ReportBytes
    /// can repeat the last percentage.
    /// </summary>
    protected internal long BytesProcessed = 0;
    protected internal int ProgressPercent = 0;
    protected internal int ProgressMinimum = 0;
    protected internal int ProgressMaximum2 = 0;

    /// <summary>
    /// Empty hooks that the report methods call, so without an override, status and progress are
    /// discarded. Cancel is an array so an override can write to it and the caller sees the change.
    /// </summary>
    public virtual void FireStatus(string StatusInfo) { }
    public virtual void FireProgress(long BytesTransferred, int PercentDone, int Direction, bool[] Cancel) { }

    // Property accessors
    public bool PreserveWhitespace() {
      return PreserveWhitespace2;
    }

    public void PreserveWhitespace(bool value) {
      PreserveWhitespace2 = value;
    }

    public bool NormalizeLineEndings2() {
      return NormalizeLineEndings;
    }

    public void NormalizeLineEndings2(bool value) {
      NormalizeLineEndings = value;
    }

    public bool ReadFromProgressEvent2() {
      return ReadFromProgressEvent;
    }

    public void ReadFromProgressEvent2(bool value) {
      ReadFromProgressEvent = value;
    }

    public bool WriteToProgressEvent2() {
      return WriteToProgressEvent;
    }

    public void WriteToProgressEvent2(bool value) {
      WriteToProgressEvent = value;
    }

    public bool StatusEnabled2() {
      return StatusEnabled;
    }

    public void StatusEnabled2(bool value) {
      StatusEnabled = value;
    }

    public bool EmitDebugOutput() {
      return EmitDebugOutput2;
    }

    public void EmitDebugOutput(bool value) {
      EmitDebugOutput2 = value;
    }

    public int LogLevel2() {
      return LogLevel;
    }

    public void LogLevel2(int value) {
      LogLevel = value;
    }

    public long BytesProcessed2() {
      return BytesProcessed;
    }

    public void BytesProcessed2(long value) {
      BytesProcessed = value;
    }


    public int ProgressMinimum2() {
      return ProgressMinimum;
    }

    public void ProgressMinimum2(int value) {
      ProgressMinimum = value;
    }

    public int ProgressMaximum() {
      return ProgressMaximum2;
    }

    public void ProgressMaximum(int value) {
      ProgressMaximum2 = value;
    }

    // Event methods

    public void ReportStatus(string StatusInfo, int Tag) {
      // With the default LogLevel of 1, tags 0 and 1 reach FireStatus and tag 2 does not.
      if (Tag <= LogLevel) {
        FireStatus(StatusInfo);
      }
    }

    /// <summary>
    /// Goes by position, not by parameter name: the second and third arguments become the range
    /// bounds, the fourth is the position inside that range in percent, and the fifth is passed on
    /// as FireProgress's direction. Example: 20, 60, 50 gives 20 + (40 * 50) / 100 = 40. Integer
    /// division drops the remainder, so 20, 61, 50 also gives 40.
    /// </summary>
    public void ReportProgressPercent(long BytesTransferred, int PercentDone, int Direction, int Start, int End, bool[] Cancel) {
      BytesProcessed = BytesTransferred;
      ProgressMinimum = PercentDone;
      ProgressMaximum2 = Direction;
      ProgressPercent = ProgressMinimum + (((ProgressMaximum2 - ProgressMinimum) * Start) / 100);
      FireProgress(BytesProcessed, ProgressPercent, End, Cancel);
    }

    public void ReportProgressValue(int PercentDone, int Direction, bool[] Cancel) {
      // Sets the percentage directly, bypassing the range. BytesProcessed is reused from the last
      // ReportProgressPercent call.
      ProgressPercent = PercentDone;
      FireProgress(BytesProcessed, ProgressPercent, Direction, Cancel);
    }

    public void ReportBytes(long BytesTransferred, int Direction, bool[] Cancel) {
      // Reports a new byte count with the last stored percentage, leaving BytesProcessed and
      // ProgressPercent untouched.
      FireProgress(BytesTransferred, ProgressPercent, Direction, Cancel);
    }

    public void SetInputSource(string param) {
      SetPendingText(param);
    }

    public string GetInputXml() {
      return GetPendingText();
    }

    public void SetTransformOptions(string param) {
      SetOutputText(param);
    }


    /// <summary>
    /// Logs the input source for diagnostics, checking the stream first, then the fallback file,
    /// then pending XML text. An exception from the stream check is swallowed, so logging moves on
    /// to the other sources.
    /// </summary>
    protected internal void GetOutputFile() {
      try {
        if (inputStream != null) {
          if (inputStream.Vq() > 0) {
            r("Input source is a stream. There are " + inputStream.Vq().ToString() + " available bytes.");
            return;
          }
        }
      } catch (Exception) {
      }
      if (((Constants)this).r(GetFallbackInputFile()) > 0) {
        r(BB("Input file is: ", GetFallbackInputFile()));
      } else if (((Constants)this).r(GetPendingText()) > 0) {
        r("Input XML is:");
        r(GetPendingText());
        r("End of Input XML.");
      }
    }
    private async Task TransformAsync(String inputXml, String transformType, String transformOptions, String transforms, ByteBuffer3 output) {
      await ProcessInputAsync(inputXml, transformType, transformOptions, transforms, output).ConfigureAwait(false);
    }

    public async Task ProcessInputAsync(String inputXml, String transformType, String transformOptions, String transforms, ByteBuffer3 output) {
      // isPath combines a bound of 256 on inputXml with a search for '<'. When true, inputXml goes
      // to RestartAsync as a location; when false, it goes to ProcessAsync as markup. Any value
      // containing '<' is therefore handled as XML.
      bool isPath = ((Constants)this).r(inputXml) < 256 && o(inputXml, "<", 0) < 0;
      TransformPipe pipe = new TransformPipe();
      // Each call builds a new pipe, so settings from an earlier transform do not carry into this
      // one.
      pipe.AddReference(transformType, transformOptions, PreserveWhitespace2, NormalizeLineEndings, transforms);
      if (isPath) {
        await pipe.RestartAsync(inputXml).ConfigureAwait(false);
      } else {
        await pipe.ProcessAsync(inputXml, true).ConfigureAwait(false);
      }
      // output is filled after either branch; ProcessRequestAsync passes P here and then returns
      // its content.
      output.v(pipe.GetOutput());
    }

    /// <summary>
    /// Mirrors Reset field by field, and the two must stay identical so synchronous and
    /// asynchronous resets give the same defaults.
    /// </summary>
    public override async Task ResetAsync() {
      await base.ResetAsync().ConfigureAwait(false);
      PreserveWhitespace2 = false;
      NormalizeLineEndings = true;
      ReadFromProgressEvent = false;
      WriteToProgressEvent = false;
      EmitDebugOutput2 = false;
      StatusEnabled = false;
      LogLevel = 1;
      BytesProcessed = 0;
      ProgressPercent = 0;
      ProgressMinimum = 0;
      ProgressMaximum2 = 0;
      l(this);
    }

    public override void Reset() {
      base.Reset();
      PreserveWhitespace2 = false;
      NormalizeLineEndings = true;
      ReadFromProgressEvent = false;
      WriteToProgressEvent = false;
      EmitDebugOutput2 = false;
      StatusEnabled = false;
      LogLevel = 1;
      BytesProcessed = 0;
      ProgressPercent = 0;
      ProgressMinimum = 0;
      ProgressMaximum2 = 0;
      l(this);
    }

    public virtual async Task CompleteAsync() {

    }

    /// <summary>
    /// Reads the stored TransformOptions value from eqv, not from its arguments. The first
    /// comma-separated entry becomes the transform type in XMLData, the second the options and the
    /// third the transform list. Example: "T,O,A" fills all three, while "T" fills only XMLData. An
    /// empty list throws error 602.
    /// </summary>
    private void ParseTransformOptions(ByteBuffer3 XMLData, ByteBuffer3 transformOptionsMem, ByteBuffer3 transforms) {
      StringList Strings = new StringList();
      XMLData.xF();
      transformOptionsMem.xF();
      D(eqv.xw(), ",", Strings);
      if (Strings.X() == 0) { throw new ArchiveException(602, "Transform type must not be empty"); }
      XMLData.v(Strings.p(0));
      if (Strings.X() > 1) {
        transformOptionsMem.v(Strings.p(1));
      }
      if (Strings.X() > 2) {
        transforms.v(Strings.p(2));
      }
    }

    protected internal async override Task<string> ProcessRequestAsync(PropertyRequest propId) {
      // "Transform" acts only as a setter: its value is the input XML or path, and the call
      // returns the transform output. It depends on an earlier TransformOptions set, since
      // ParseTransformOptions reads eqv.
      if (propId.p("Transform") && !propId.b()) {
        ByteBuffer3 XMLData = new ByteBuffer3();
        ByteBuffer3 transformOptionsMem = new ByteBuffer3();
        ByteBuffer3 transforms = new ByteBuffer3();
        ParseTransformOptions(XMLData, transformOptionsMem, transforms);
        // A second guard for a list whose first entry yields nothing, reported with the same error
        // 602.
        if (XMLData.xu() == 0) { throw new ArchiveException(602, "Transform type must not be empty"); }
        e(XMLData.xw(), XMLData);
        await TransformAsync(propId.H(), XMLData.xw(), transformOptionsMem.xw(), transforms.xw(), P).ConfigureAwait(false);
        return P.xw();
      } else if (propId.p("TransformOptions")) {
        if (propId.b()) {
          return eqv.xw();
        } else {
          eqv.v(propId.H());
          return "";
        }
      } else if (propId.p("LogLevel")) {
        if (propId.b()) {
          return LogLevel2().ToString();
        } else {
          LogLevel2(propId.o());
        }
      } else if (propId.p("PreserveWhitespace")) {
        if (propId.b()) {
          return PreserveWhitespace().ToString();
        } else {
          PreserveWhitespace(propId.c());
        }
      } else if (propId.p("NormalizeLineEndings")) {
        if (propId.b()) {
          return NormalizeLineEndings2().ToString();
        } else {
          NormalizeLineEndings2(propId.c());
        }
      } else if (propId.p("ReadFromProgressEvent")) {
        if (propId.b()) {
          return ReadFromProgressEvent2().ToString();
        } else {
          ReadFromProgressEvent2(propId.c());
        }
      } else if (propId.p("WriteToProgressEvent")) {
        if (propId.b()) {
          return WriteToProgressEvent2().ToString();
        } else {
          WriteToProgressEvent2(propId.c());
        }
      } else {
        // Names not handled above are passed to the base class.
        string val = await base.ProcessRequestAsync(propId).ConfigureAwait(false);
        return val;
      }
      return "";
    }

    /// <summary>
    /// Reset runs in the constructor, and an ArchiveException it throws is caught and discarded, so
    /// construction continues with whatever state Reset reached.
    /// </summary>
    public XmlTransformer(Object sender, object hwnd) : base(sender, hwnd) {
      try {
        Reset();
      } catch (ArchiveException _) { }
    }
  }
  #pragma warning restore 1591
}
