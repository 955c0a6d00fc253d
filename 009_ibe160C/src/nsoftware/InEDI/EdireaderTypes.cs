namespace nsoftware.InEDI {
    /// <summary>How much of the document the reader keeps as a tree (engine value 0: the whole document).</summary>
    public enum EdireaderBuildDOMs {
        bdEntireDocument = 0
    }

    /// <summary>Standard of the document read (engine value 0: X12).</summary>
    public enum EdireaderEDIStandards {
        esX12 = 0
    }

    /// <summary>Format of the schema files (engine value 0: chosen from the file).</summary>
    public enum EdireaderSchemaFormats {
        schemaAutomatic = 0
    }

    /// <summary>Kind of the current segment (engine value 0: none).</summary>
    public enum EdireaderXSegmentTypes {
        stNone = 0
    }

    /// <summary>Standard of the document written (engine value 0: X12).</summary>
    public enum EdiwriterEDIStandards {
        esX12 = 0
    }

    /// <summary>How the output file is opened (engine value 0: created anew).</summary>
    public enum EdiwriterFileWriteModes {
        fwmCreate = 0
    }

    /// <summary>Format of the writer's schema files (engine value 0: chosen from the file).</summary>
    public enum EdiwriterSchemaFormats {
        schemaAutomatic = 0
    }

    /// <summary>What follows each segment terminator (engine value 0: nothing).</summary>
    public enum EdiwriterSuffixes {
        suffixNone = 0
    }

    /// <summary>Error raised by Edireader.</summary>
    public class InEDIEdireaderException : InEDIException {
        internal InEDIEdireaderException(ibe160C.EdiEngineException e) : base(e) {
        }
    }

    /// <summary>An EDI element of the current segment; wraps the engine's element object Ivm.</summary>
    public sealed class EDIElement {
        private ibe160C.Ivm obj;

        internal EDIElement(ibe160C.Ivm obj) {
            this.obj = obj;
        }

        internal ibe160C.Ivm Unwrap() {
            return obj;
        }
    }

    /// <summary>The elements of the current segment (a view over the engine's list).</summary>
    public sealed class EDIElementList : System.Collections.ObjectModel.Collection<EDIElement> {
        internal EDIElementList(ibe160C.EngineArrayList list, bool readOnly)
            : base(new EngineList<EDIElement>(list, readOnly, item => new EDIElement((ibe160C.Ivm)item), element => element.Unwrap())) {
        }
    }

    /// <summary>Arguments of the EndFunctionalGroup event.</summary>
    public class EdireaderEndFunctionalGroupEventArgs : System.EventArgs {
        internal string Charset = null;
        internal string _Tag = null;
        public string Tag { get { return _Tag; } }
        internal string _ControlNumber = null;
        public string ControlNumber { get { return _ControlNumber; } }
        internal int _Count = 0;
        public int Count { get { return _Count; } }
        internal string _FullSegment = null;
        public string FullSegment { get { return _FullSegment; } }
    }

    /// <summary>Arguments of the EndInterchange event.</summary>
    public class EdireaderEndInterchangeEventArgs : System.EventArgs {
        internal string Charset = null;
        internal string _Tag = null;
        public string Tag { get { return _Tag; } }
        internal string _ControlNumber = null;
        public string ControlNumber { get { return _ControlNumber; } }
        internal string _FullSegment = null;
        public string FullSegment { get { return _FullSegment; } }
    }

    /// <summary>Arguments of the EndLoop event.</summary>
    public class EdireaderEndLoopEventArgs : System.EventArgs {
        internal string Charset = null;
    }
}
