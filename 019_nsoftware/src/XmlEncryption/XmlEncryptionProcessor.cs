/*
 * Base processor for XML encryption work that keeps shared settings, progress and status
 * reporting, and a transform helper. The Get and Set pairs back the settings that ResolveKeyInfo
 * reads and writes by name, and Reset restores their defaults and runs from the constructor.
 * Status messages pass through ReportStatus, which drops those above LogLevel. Progress passes
 * through the Report methods to FireProgress, which subclasses override along with FireStatus. A
 * Transform setting runs its value through TransformPipe2, using the options stored by the
 * TransformOptions setting.
 */
namespace XmlEncryption
{
    using System;

    #pragma warning disable 1591

    class XmlEncryptionProcessor : XmlProcessor, IProcessorEvents
    {
        protected internal bool PreserveWhitespace;
        protected internal bool NormalizeLineEndings;
        protected internal bool ReadFromProgressEvent;
        protected internal bool ValidateOnLoad;
        protected internal bool WriteToProgressEvent;
        protected internal bool DebugOutput;
        /// <summary>
        /// Messages at or below this level are reported; Reset sets it to 1.
        /// </summary>
        protected internal int LogLevel;
        protected internal long BytesProcessed;
        /// <summary>
        /// The last percent passed to FireProgress; ReportBytes reuses it.
        /// </summary>
        protected internal int ProgressPercent;
        protected internal int ProgressStart;
        protected internal int ProgressEnd;

        /// <summary>
        /// Empty here; subclasses override this and FireProgress to receive the reports.
        /// </summary>
        public virtual void FireStatus(string statusInfo)
        {
        }

        public virtual void FireProgress(long bytesTransferred, int percentDone, int totalPercentDone, bool[] abort)
        {
        }

        public bool GetPreserveWhitespace()
        {
            return this.PreserveWhitespace;
        }

        public void SetPreserveWhitespace(bool value)
        {
            this.PreserveWhitespace = value;
        }

        public bool GetNormalizeLineEndings()
        {
            return this.NormalizeLineEndings;
        }

        public void SetNormalizeLineEndings(bool value)
        {
            this.NormalizeLineEndings = value;
        }

        public bool GetReadFromProgressEvent()
        {
            return this.ReadFromProgressEvent;
        }

        public void SetReadFromProgressEvent(bool value)
        {
            this.ReadFromProgressEvent = value;
        }

        public bool GetWriteToProgressEvent()
        {
            return this.WriteToProgressEvent;
        }

        public void SetWriteToProgressEvent(bool value)
        {
            this.WriteToProgressEvent = value;
        }

        public bool GetValidateOnLoad()
        {
            return this.ValidateOnLoad;
        }

        public void SetValidateOnLoad(bool value)
        {
            this.ValidateOnLoad = value;
        }

        public bool GetDebugOutput()
        {
            return DebugOutput;
        }

        public void SetDebugOutput(bool value)
        {
            DebugOutput = value;
        }

        public int GetLogLevel()
        {
            return LogLevel;
        }

        public void SetLogLevel(int value)
        {
            LogLevel = value;
        }

        public long GetBytesProcessed()
        {
            return BytesProcessed;
        }

        public void SetBytesProcessed(long value)
        {
            BytesProcessed = value;
        }

        public int GetProgressStart()
        {
            return ProgressStart;
        }

        public void SetProgressStart(int value)
        {
            ProgressStart = value;
        }

        public int GetProgressEnd()
        {
            return ProgressEnd;
        }

        public void SetProgressEnd(int value)
        {
            ProgressEnd = value;
        }

        public void ReportStatus(string data, int loglevel)
        {
            // With LogLevel 1, a level-1 message fires and a level-2 message is dropped.
            if (loglevel <= LogLevel)
                this.FireStatus(data);
        }

        public void ReportProgressRange(long bytesTransferred, int startProgress, int endProgress, int percent, int totalPercent, bool[] abort)
        {
            BytesProcessed = bytesTransferred;
            ProgressStart = startProgress;
            ProgressEnd = endProgress;
            // Maps a step's percent onto its share of the overall range: start 20, end 60 and
            // percent 50 give 20 + 40 * 50 / 100 = 40. Integer division rounds down, so percent 33
            // of a 0 to 10 range gives 3.
            ProgressPercent = ProgressStart + (ProgressEnd - ProgressStart) * percent / 100;
            this.FireProgress(BytesProcessed, ProgressPercent, totalPercent, abort);
        }

        public void ReportPercent(int percent, int totalPercent, bool[] abort)
        {
            ProgressPercent = percent;
            this.FireProgress(BytesProcessed, ProgressPercent, totalPercent, abort);
        }

        public void ReportBytes(long bytesTransferred, int totalPercent, bool[] abort)
        {
            this.FireProgress(bytesTransferred, ProgressPercent, totalPercent, abort);
        }


        public void LoadInputFile(string data)
        {
            this.G(data);
        }

        public string GetOutputXml()
        {
            return ((IFileSettings)this).GetOutput();
        }

        public void LoadInputXml(string data)
        {
            r(data);
        }

        protected internal void GetFrameCount()
        {
            // Only logs the input source. A failure while probing lmp is ignored, and the file or
            // XML branch is tried next.
            try
            {
                if (lmp != null && lmp.Og() > 0)
                {
                    U("Input source is a stream. There are " + lmp.Og().ToString() + " available bytes.");
                    return;
                }
            }
            catch (Exception)
            {
            }

            if (((CharsetProvider)this).e(this.X()) > 0)
            {
                U(cw("Input file is: ", this.X()));
            }
            else if (((CharsetProvider)this).e(((IFileSettings)this).GetOutput()) > 0)
            {
                U("Input XML is:");
                U(((IFileSettings)this).GetOutput());
                U("End of Input XML.");
            }
        }

        private void TransformData(string data, string format, string outType, string outFileLoc, ByteBuffer outVal)
        {
            WriteEncryptedItem(data, format, outType, outFileLoc, outVal);
        }

        public void WriteEncryptedItem(string inData, string format, string outType, string outFileLoc, ByteBuffer outVal)
        {
            // pathIsXml is true only when e(inData) is below 256 and k finds no '<' from offset 0.
            // Such input goes to SetPipeInput, and any other input goes to ProcessInput(inData,
            // true).
            bool pathIsXml = ((CharsetProvider)this).e(inData) < 256 && this.k(inData, "<", 0) < 0;
            TransformPipe2 writer = new TransformPipe2();
            writer.AddCanonicalProcessor(format, outType, this.PreserveWhitespace, this.NormalizeLineEndings, outFileLoc);
            if (pathIsXml)
            {
                writer.SetPipeInput(inData);
            }
            else
            {
                writer.ProcessInput(inData, true);
            }
            
            outVal.l(writer.GetResult());
        }

        /// <summary>
        /// Defaults: whitespace is not preserved, line endings are normalized, progress-event
        /// reading and writing are off, LogLevel is 1 and the progress counters are zero. The last
        /// step passes this object, as IProcessorEvents, to k.
        /// </summary>
        public override void Reset()
        {
            base.Reset();
            this.PreserveWhitespace = false;
            this.NormalizeLineEndings = true;
            this.ReadFromProgressEvent = false;
            this.WriteToProgressEvent = false;
            DebugOutput = false;
            this.ValidateOnLoad = false;
            LogLevel = 1;
            BytesProcessed = 0;
            ProgressPercent = 0;
            ProgressStart = 0;
            ProgressEnd = 0;
            this.k((IProcessorEvents) this);
        }

        public virtual void GetOutput()
        {
        }

        private void ParseTransformOptions(ByteBuffer out1, ByteBuffer out2, ByteBuffer out3)
        {
            // Options "a,b,c" fill out1 with "a", out2 with "b" and out3 with "c", while "a" alone
            // fills only out1. An empty list throws error 602.
            StringList tList = new StringList();
            out1.G();
            out2.G();
            Y(lmj.c(), ",", tList);
            if (tList.k() == 0) throw new EngineException(602, "Transform type must not be empty");
            out1.l(tList.k(0));
            if (tList.k() > 1)
            {
                out2.l(tList.k(1));
            }
            if (tList.k() > 2)
            {
                out3.l(tList.k(2));
            }
        }

        public XmlEncryptionProcessor(object initManager, object initEncryptManager) : base(initManager, initEncryptManager)
        {
            // An EngineException from Reset is swallowed, so construction still completes.
            try
            {
                Reset();
            }
            catch(EngineException)
            {

            }
        }

        /// <summary>
        /// Each named setting is read when e.b() is true and written otherwise, and writes return
        /// "". For example, reading "LogLevel" returns "1" after Reset, and writing it calls
        /// SetLogLevel with e.n(). Names not listed go to the base class.
        /// </summary>
        protected internal override String ResolveKeyInfo(ConfigReader e)
        {
            // Transform only acts on a write: the value e.f() is transformed with the stored
            // options, and the result is kept in lmi and also returned. A read of Transform
            // matches none of these branches and goes to the base class.
            if (e.S("Transform") && !e.b())
            {
                ByteBuffer tType = new ByteBuffer();
                ByteBuffer tAlgorithm = new ByteBuffer();
                ByteBuffer tOptions = new ByteBuffer();
                ParseTransformOptions(tType, tAlgorithm, tOptions);
                if (tType.l() == 0) throw new EngineException(602, "Transform type must not be empty");
                c(tType.c(), tType);
                TransformData(e.f(), tType.c(), tAlgorithm.c(), tOptions.c(), this.lmi);
                return this.lmi.c();
            }
            else if (e.S("TransformOptions"))
            {
                if (e.b()) return this.lmj.c();
                lmj.l(e.f());
                return "";
            }
            else if(e.S("LogLevel"))
            {
                if (e.b()) return this.GetLogLevel().ToString() ?? "";
                SetLogLevel(e.n());
            }
            else if (e.S("PreserveWhitespace"))
            {
                // A bool's ToString gives "True" or "False", which is what a read of these flags
                // returns.
                if (e.b()) return this.GetPreserveWhitespace().ToString() ?? "";
                 SetPreserveWhitespace(e.l());
            }
            else if (e.S("NormalizeLineEndings"))
            {
                if (e.b()) return this.GetNormalizeLineEndings().ToString() ?? "";
                 SetNormalizeLineEndings(e.l());
            }
            else if (e.S("ReadFromProgressEvent"))
            {
                if (e.b()) return this.GetReadFromProgressEvent().ToString() ?? "";
                 SetReadFromProgressEvent(e.l());
            }
            else if (e.S("WriteToProgressEvent"))
            {
                if (e.b()) return this.GetWriteToProgressEvent().ToString() ?? "";
                 SetWriteToProgressEvent(e.l());
            }
            else
            {
                return base.ResolveKeyInfo(e);
            }
            return "";
        }
    }

    #pragma warning restore 1591
}
