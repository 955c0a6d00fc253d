/*
 * Drives an EDI parser from a string, a file or a stream and passes its envelope, loop and segment
 * callbacks on to an optional owner as events. Unless the build mode is 3, it also assembles those
 * callbacks into a node tree. The parse entry points use the busy flag to block nested calls. Z
 * and De start with ResetParse, while T carries on from the current state. During parsing,
 * buildNode marks where new nodes go and envelopeState records open envelopes as bits 1, 2 and 4,
 * which Flush later checks. After a build, XPath selection moves currentNode and the GetX
 * accessors read from it, or from the last reported segment when no tree exists; cs gets or sets
 * named options and hands unknown names to the base class.
 */
namespace ibe160C {
using System;
using System.IO;
using System.Text;
internal sealed class EdiReaderEngine : Ivq, IvO
{
    /// <summary>
    /// Node kinds passed to nodeFactory and compared with QW(); GetNodeType turns them into the
    /// numbers GetXSegmentType reports.
    /// </summary>
    private const int NodeSegment = 1;
    private const int NodeLoop = 2;
    private const int NodeInterchange = 3;
    private const int NodeGroup = 4;
    private const int NodeTransaction = 5;
    private const int NodeRoot = 6;

    /// <summary>
    /// Name of the encoding Z and De use to decode input; ResetState sets it back to "ASCII".
    /// </summary>
    private string encoding;
    /// <summary>
    /// Tree build mode, kept within 0..3 by SetBuildDOM; 3 switches tree building off and makes the
    /// GetX accessors fall back to currentElement.
    /// </summary>
    private int domMode;
    /// <summary>
    /// Characters handed to the parser since the last ResetParse; T adds to it across calls, so T
    /// calls of 100 and then 50 characters make GetOffset return 150.
    /// </summary>
    private long charsParsed;
    /// <summary>
    /// Bit set of open envelopes: 1 interchange, 2 functional group, 4 transaction. Start events
    /// set a bit, end events clear it, and the delimiter setters and Flush test it.
    /// </summary>
    private int envelopeState;
    private bool resolveXPathOnSet;
    /// <summary>
    /// Static, so one instance serves every engine; GetXElements returns it when there is no
    /// segment to read.
    /// </summary>
    private static EngineArrayList emptyAttributes = new EngineArrayList();
    /// <summary>
    /// True while a parse call runs; CheckBusy rejects another parse or Flush with error 1100 until
    /// a finally block clears it.
    /// </summary>
    private bool busy;
    private string inputData;
    private string inputFile;
    /// <summary>
    /// Last path SelectXPath accepted, or the node's v() form when resolveXPathOnSet is on;
    /// ResetParse clears it.
    /// </summary>
    private string currentXPath;
    private Iud parser;
    /// <summary>
    /// Last segment handed over by a parser callback; the GetX accessors use it only when no tree
    /// is being built.
    /// </summary>
    private EdiSegment currentElement;
    /// <summary>
    /// Created on the first start-interchange event of a build; while it is null, SelectXPath and
    /// XPathExists throw 1013.
    /// </summary>
    private Ivz domRoot;
    /// <summary>
    /// Node chosen by SelectXPath; the GetX accessors prefer it, and FindNode starts relative paths
    /// from it.
    /// </summary>
    private Ivz currentNode;
    /// <summary>
    /// Insertion cursor while building: start events for envelopes and loops move it to the new
    /// node, and end events move it along the T() chain.
    /// </summary>
    private Ivz buildNode;
    private Ilu nodeFactory = new Ilu();
    private bool useSchemaId;
    private bool preserveWhitespace;
    private bool allowShortISA;
    private Ium owner;
    private EngineStream inputStream = null;
    /// <summary> internal: use this formHandle when creating this object to enable visual events </summary>
    public EdiReaderEngine(object formHandle, object runtimeKey) : base(runtimeKey)
    {
        // Any other formHandle, including null, leaves owner null, and then every Fire relay at
        // the end of the class does nothing.
        if (formHandle != null && formHandle is Ium) 
            owner = (Ium) formHandle;
        // The parser has to exist before ResetState runs, because ResetParse calls parser.C() and
        // parser.H() on it.
        parser = new Iud(this);
        parser.A(this);
        ResetState();
        // SetEDIStandard(0) runs after ResetState so the parser already exists and preserveWhitespace is
        // already false when the dialect is applied.
        SetEDIStandard(0);
    }

    /// <summary>
    /// Puts the configuration back to its defaults (build mode, schema id, whitespace, short ISA,
    /// every input source, encoding) and then clears parse state; the EDI standard picked through
    /// SetEDIStandard is left as it is.
    /// </summary>
    private void ResetState()
    {
        domMode = 0;
        useSchemaId = false;
        preserveWhitespace = false;
        allowShortISA = false;
        inputStream = null;
        inputData = "";
        inputFile = "";
        encoding = "ASCII";
        ResetParse();
    }

    /// <summary>
    /// Clears only per-parse state. It also clears resolveXPathOnSet, so after each Z or De parse
    /// that option must be set again; the stored allowShortISA is reapplied through parser.H after
    /// parser.C().
    /// </summary>
    private void ResetParse()
    {
        charsParsed = 0;
        resolveXPathOnSet = false;
        busy = false;
        envelopeState = 0;
        currentElement = null;
        currentNode = null;
        domRoot = null;
        buildNode = null;
        parser.C();
        currentXPath = "";
        parser.H(allowShortISA);
    }

    /// <summary>
    /// Because cs stores PreserveWhitespace without calling this method, a new whitespace setting
    /// reaches the handler only on the next SetEDIStandard call.
    /// </summary>
    public override void SetEDIStandard(int tm)
    {
        base.SetEDIStandard(tm);
        // The dialect from the base is read again after base.SetEDIStandard so the parser receives the one
        // just selected.
        EdiStandardHandler edi = base.F();
        // Only a handler whose pg() is 2 is cast to Iuv and given the whitespace flag; other
        // dialects go to the parser unchanged.
        if (edi.pg() == 2) { 
            Iuv x12 = (Iuv) edi;
            x12.b(preserveWhitespace);
        }
        parser.r(base.F());
    }

    public string GetEncoding()
    {
        return encoding;
    }

    public void SetEncoding(string value)
    {
        encoding = value;
    }

    public int GetBuildDOM()
    {
        return domMode;
    }

    /// <summary>
    /// Any value outside 0..3 becomes 3. Mode 3 means no tree is built, so GetBuildDOM() always returns a
    /// value the insert-mode switches below can handle.
    /// </summary>
    public void SetBuildDOM(int value)
    {
        domMode = value;
        if (!(domMode >= 0 && domMode <= 3))
        {
            domMode = 3;
        }
    }

    public long GetOffset()
    {
        return charsParsed;
    }

    public string GetInputData()
    {
        return inputData;
    }

    public void SetInputData(string value)
    {
        inputData = value;
    }

    public string GetInputFile()
    {
        return inputFile;
    }

    public void SetInputFile(string value)
    {
        inputFile = value;
    }

    private bool GetResolveXPathOnSet()
    {
        return resolveXPathOnSet;
    }

    public void SetResolveXPathOnSet(bool value)
    {
        resolveXPathOnSet = value;
    }

    public string GetExtraData()
    {
        return this.parser.r();
    }

    /// <summary>
    /// Follows T() links from the selected node up to the first transaction node and asks the
    /// handler's QB for that node's segment; returns "" when nothing is selected or no transaction
    /// node lies on the chain.
    /// </summary>
    public string GetXTransactionCode()
    {
        if (currentNode != null)
        {
            Ivz visit_node = currentNode;
            EdiStandardHandler pEdi = base.F();
            while (visit_node != null)
            {
                if (visit_node.QW() == NodeTransaction)
                {
                    return pEdi.QB(visit_node.Qa());
                }
                visit_node = visit_node.T();
            }
        }
        return "";
    }

    /// <summary>
    /// The same lookup order holds in GetXSegment, GetXSegmentNumber and GetXTag: the selected node
    /// first, then the last parsed segment only when no tree is built. A tree with nothing selected
    /// gives "" or 0 even after segments were parsed.
    /// </summary>
    public string GetXSegment()
    {
        if (currentNode != null)
        {
            return currentNode.QD();
        }
        else if (!IsBuildingDom() && currentElement != null)
        {
            return currentElement.x();
        }
        return "";
    }

    public int GetXSegmentNumber()
    {
        if (currentNode != null)
        {
            // A selected node whose Qa() is null gives 0 and does not fall back to currentElement.
            EdiSegment attributes = currentNode.Qa();
            if (attributes != null)
                return attributes.C();
        }
        else if (!IsBuildingDom() && currentElement != null) 
            return currentElement.C();
        return 0;
    }

    public string GetXTag()
    {
        if (currentNode != null)
        {
            return currentNode.QM();
        }
        else if (!IsBuildingDom() && currentElement != null)
        {
            return currentElement.T();
        }
        return "";
    }

    /// <summary>
    /// There is no fallback without a selected node, so in mode 3 this always returns 0 unless a
    /// node is still selected from an earlier build.
    /// </summary>
    public int GetXChildren()
    {
        if (currentNode != null)
        {
            return currentNode.Qf();
        }
        return 0;
    }

    /// <summary>
    /// A tree node is classified by its node kind in GetNodeType; a bare segment is classified by
    /// its tag in GetElementType.
    /// </summary>
    public int GetXSegmentType()
    {
        if (currentNode != null)
        {
            return GetNodeType(currentNode);
        }
        else if (!IsBuildingDom() && currentElement != null)
        {
            return GetElementType(currentElement);
        }
        return 0;
    }

    public string GetXPath()
    {
        return currentXPath;
    }

    public void SetXPath(string xpath)
    {
        // null, "" and "." do nothing and raise no error; any other path SelectXPath cannot find
        // raises 1012, and a missing tree raises 1013 inside SelectXPath first.
        if (!(xpath == null || xpath.Length == 0 || xpath.Equals(".")))
        {
            if (!SelectXPath(xpath))
            {
                throw new EdiEngineException(1012, "Invalid XPath.");
            }
        }
    }

    public EngineArrayList GetXElements()
    {
        EngineArrayList result = null;
        // Py() already covers both the selected node and the mode-3 fallback, so the else branch
        // only matters when Py() returns null.
        if (Py() != null)
        {
            result = Py().v();
        }
        else if (!IsBuildingDom() && currentElement != null)
        {
            result = currentElement.v();
        }
        // When there is no element, the shared empty EngineArrayList instance is returned, so a caller always
        // gets a non-null attribute list.
        if (result == null)
        {
            result = emptyAttributes;
        }
        // n(useSchemaId) is applied to each entry on every call, so changing UseSchemaId affects
        // the next read even of the same list; every entry must be an Ivm or the cast throws.
        for (int i=0;i<result.j();i++)
        {
            ((Ivm) result.q(i)).n(useSchemaId);
        }
        return result;
    }

    /// <summary>
    /// Meant to run after a series of T calls. It checks leftovers first, then the transaction,
    /// group and interchange bits, so the innermost open envelope is reported; for example,
    /// envelopeState 3 (interchange and group open) gives "open functional group".
    /// </summary>
    public void Flush()
    {
        CheckBusy();
        // Leftover text made only of whitespace passes; anything else raises 1014 before the
        // envelope bits are checked.
        String remaining = this.parser.r().Trim();
        if (remaining.Length > 0)
        {
            throw new EdiEngineException(1014, "Document contains incomplete segments.");
        }
        if ((envelopeState & 4) != 0)
        {
            throw new EdiEngineException(1015, "Document contains an open transaction set.");
        }
        if ((envelopeState & 2) != 0)
        {
            throw new EdiEngineException(1015, "Document contains an open functional group.");
        }
        if ((envelopeState & 1) != 0)
        {
            throw new EdiEngineException(1015, "Document contains an open interchange.");
        }
    }

    public void SetInputStream(EngineStream stream)
    {
        inputStream = stream;
    }

    /// <summary>
    /// Uses one source, in this order: a stream, then a non-empty file path, then inputData. Only
    /// the stream and file routes reset parse state first; the inputData route goes through T and
    /// carries on from earlier state.
    /// </summary>
    public void Parse()
    {
        if (inputStream != null)
        {
            De(inputStream);
        }
        else if (inputFile != null && inputFile.Length > 0)
        {
            Z(inputFile);
        }
        else
        {
            T(inputData);
        }
    }

    public void Reset()
    {
        // Also drops the stream set by SetInputStream, so a later Parse falls back to the file or
        // the data.
        ResetState();
    }

    /// <summary>
    /// This returns false, without throwing, when no tree exists, unlike SetXPath(), which raises error
    /// 1013 through SelectXPath.
    /// </summary>
    public bool TryXPath(string xpath)
    {
        if (!(xpath == null || Iul.T(xpath, "") || Iul.T(xpath, ".")))
        {
            // With a tree present, the result comes from SelectXPath, and a path that is not found
            // leaves the current selection as it was.
            if (domRoot != null)
            {
                if (SelectXPath((String) xpath))
                {
                    return true;
                }
            }
            else
            {
                return false;
            }
        }
        return false;
    }

    public bool HasXPath(string xpath)
    {
        // Tests a path without moving the selection; unlike TryXPath, it throws 1013 when no tree
        // exists, and it returns false for null, "" and ".".
        return XPathExists(xpath);
    }

    /// <summary>
    /// Prints each child of the root at depth 0, taking the first from QJ() and the rest from G().
    /// The root itself is not printed, and with no tree the result is "". The capacity of 10000 is
    /// only a starting size.
    /// </summary>
    public String DisplayXMLInfo()
    {
        StringBuilder sb = new StringBuilder(10000);
        if (domRoot != null)
        {
            for (Ivz visit_node = domRoot.QJ(); visit_node != null; visit_node = visit_node.G())
            {
                sb.Append(PrintNode(visit_node, 0));
            }
        }
        return sb.ToString();
    }

    /// <summary>
    /// Each branch matches an option name with config.w. When config.r() is true, the branch
    /// returns the current value as text; otherwise it stores the value taken from config and
    /// returns "". A HasXPath read, a PrintXML or PrintXElements write, and any unlisted name all
    /// reach base.cs.
    /// </summary>
    protected internal override string cs(qz config)
    {
        if (config.w("Encoding"))
        {
            if (config.r())
            {
                return GetEncoding();
            }
            SetEncoding(config.U());
        }
        else if (config.w("CrossFieldValidationEnabled"))
        {
            if (config.r())
            {
                // Booleans are turned into text through string concatenation, which in C# gives
                // "True" or "False".
                return "" + GetCrossFieldValidation();
            }
            SetCrossFieldValidation(config.x());
        }
        else if (config.w("ResolveXPathOnSet")) 
        {
            if (config.r())
            {
                return "" + GetResolveXPathOnSet();
            }
            SetResolveXPathOnSet(config.x());
        }
        else if (config.w("ElementDelimiter"))
        {
            if (config.r())
            {
                return "" + GetElementDelimiter();
            }
            // All four delimiter options can be written only while bit 1 of envelopeState is set;
            // otherwise the setter throws 1100.
            SetElementDelimiter(v(config));
        }
        else if (config.w("SegmentDelimiter"))
        {
            if (config.r())
            {
                return "" + GetSegmentDelimiter();
            }
            SetSegmentDelimiter(v(config));
        }
        else if (config.w("ComponentDelimiter"))
        {
            if (config.r())
            {
                return "" + GetComponentDelimiter();
            }
            SetComponentDelimiter(v(config));
        }
        else if (config.w("ReleaseChar"))
        {
            if (config.r())
            {
                return "" + GetReleaseChar();
            }
            SetReleaseChar(v(config));
        }
        else if (config.w("ConvertToXML"))
        {
            if (config.r())
            {
                return "";
            }
            // ConvertToXML can only be written: a read returns "", and a write returns the
            // converted text instead of "".
            return ConvertToXml(config.j());
        }
        else if (config.w("HasXPath") && !config.r())
        {
            return "" + XPathExists(config.U());
        }
        else if ((config.w("PrintXElements") || config.w("PrintXML")) && config.r())
        {
            return DisplayXMLInfo();
        }
        else if (config.w("AllowShortISA"))
        {
            if (config.r())
            {
                return "" + GetAllowShortISA();
            }
            SetAllowShortISA(config.x());
        }
        else if (config.w("AllowTrailingSeparator"))
        {
            if (config.r())
            {
                return "" + GetAllowTrailingSeparator();
            }
            SetAllowTrailingSeparator(config.x());
        }
        else if (config.w("UseSchemaId"))
        {
            if (config.r())
            {
                return "" + useSchemaId;
            }
            // The flag is stored here and applied only when GetXElements is next called.
            useSchemaId = config.x();
        }
        else if (config.w("PreserveWhitespace"))
        {
            if (config.r())
            {
                return "" + preserveWhitespace;
            }
            // Only stored here; see SetEDIStandard for when it reaches the handler.
            preserveWhitespace = config.x();
        }
        else
        {
            return base.cs(config);
        }
        return "";
    }

    /// <summary>
    /// Characters are fed to the parser one at a time, without calling ResetParse or parser.H() and
    /// without parser.K() at the end. Successive calls therefore continue one document, and Flush() can
    /// check completeness afterwards.
    /// </summary>
    protected internal void T(string data)
    {
        // CheckBusy runs before busy is set, so a parse call made from an event handler during
        // this loop fails with 1100; the finally block clears busy even if the parser throws.
        CheckBusy();
        busy = true;
        try
        {
            int l = data.Length;
            for (int i = 0; i < l; i++)
            {
                parser.Qe(data[i]);
                charsParsed += 1;
            }
        }
        finally
        {
            busy = false;
        }
    }

    /// <summary>
    /// Resets parse state, decodes the file through wx.cs using the chosen encoding, and feeds the
    /// parser up to 10000 characters at a time, calling ch(0) after each chunk and parser.K() once
    /// after the last.
    /// </summary>
    protected internal void Z(string path)
    {
        EngineStream file = null;
        TextReader sr = null;
        CheckBusy();
        ResetParse();
        busy = true;
        try
        {
            file = new FileInputStream(path);
            sr = wx.cs(file, encoding);
            char[] buf = new char[10000];
            int count = 0;
            // This call without an argument comes after ResetParse has already called
            // parser.H(allowShortISA).
            parser.H();
            while ((count = sr.Read(buf, 0, 10000)) > 0)
            {
                for (int i = 0; i < count; i++)
                {
                    charsParsed += 1;
                    parser.Qe(buf[i]);
                }
                ch(0);
            }
            parser.K();
            // With a tree being built, selecting "/" makes the GetX accessors read from the tree
            // right after parsing. If no interchange was parsed, domRoot is still null and
            // SelectXPath raises 1013 here.
            if (IsBuildingDom())
            {
                SetXPath("/");
            }
        }
        catch (System.IO.IOException ex)
        {
            // Only IOException is wrapped, as error 303 with a prefixed message; other exceptions
            // pass through unchanged.
            throw new EdiEngineException(ex, 303, "Could not parse EDI file: " + EdiEngineException.G(ex));
        }
        finally
        {
            busy = false;
            // An IOException from Close is discarded, so it cannot replace an exception that is
            // already propagating.
            if (sr != null)
            {
                try
                {
                    sr.Close();
                }
                catch (System.IO.IOException)
                {
                  /* Ignore it. */
                }
            }
        }
    }

    /// <summary>
    /// Follows the same order as Z: reset, chunked feed with ch(0), parser.K(), then selection of
    /// "/". Here the StreamReader is never closed, so strm stays open for the caller.
    /// </summary>
    public void De(EngineStream strm)
    {
        CheckBusy();
        ResetParse();
        busy = true;

            // Encoding

            StreamReader sr = null;
            try
            {
                // Encoding.GetEncoding throws an ArgumentException for an unknown name; that
                // exception is not caught here, but the finally block still clears busy.
                sr = new StreamReader(strm, System.Text.Encoding.GetEncoding(encoding));
                char[] buf = new char[10000];
                int count = 0;

                parser.H();
                while ((count = sr.Read(buf, 0, buf.Length)) > 0)
                {
                    for (int i = 0; i < count; i++)
                    {
                        charsParsed += 1;
                        parser.Qe(buf[i]);
                    }
                    ch(0);
                }
                parser.K();
                if (IsBuildingDom())
                {
                    SetXPath("/");
                }
            }
            catch (System.IO.IOException ex)
            {
                throw new EdiEngineException(ex, 303, EdiEngineException.G(ex));
            }
            finally
            {
                busy = false;
            }
    }

    private char GetComponentDelimiter()
    {
        // The delimiter getters read base.l() directly and have no envelope check, unlike the
        // setters.
        return base.l().b();
    }

    private void SetComponentDelimiter(char delimiter)
    {
        // Only bit 1 is tested, so the setter also works inside a group or transaction, and during
        // the StartInterchange event, because Qs sets the bit before firing it.
        if ((envelopeState & 1) == 0) throw new EdiEngineException(1100,
                    "Cannot change delimiter before the 'StartInterchange' event is fired.");
        base.l().C(delimiter);
    }

    private char GetElementDelimiter()
    {
        return base.l().i();
    }

    private void SetElementDelimiter(char delimiter)
    {
        if ((envelopeState & 1) == 0) throw new EdiEngineException(1100,
                    "Cannot change delimiter before the 'StartInterchange' event is fired.");
        base.l().P(delimiter);
    }

    private char GetSegmentDelimiter()
    {
        return base.l().m();
    }

    private void SetSegmentDelimiter(char delimiter)
    {
        if ((envelopeState & 1) == 0) throw new EdiEngineException(1100,
                    "Cannot change delimiter before the 'StartInterchange' event is fired.");
        base.l().S(delimiter);
    }

    private char GetReleaseChar()
    {
        return base.l().y();
    }

    private void SetReleaseChar(char delimiter)
    {
        if ((envelopeState & 1) == 0) throw new EdiEngineException(1100,
                    "Cannot change delimiter before the 'StartInterchange' event is fired.");
        base.l().T(delimiter);
    }

    /// <summary>
    /// Returns the segment of the selected node, or the last parsed segment when no tree is built;
    /// it returns null when neither exists. GetXElements relies on it.
    /// </summary>
    protected internal EdiSegment Py()
    {
        if (currentNode != null)
        {
            return currentNode.Qa();
        }
        else if (!IsBuildingDom() && (currentElement != null))
        {
            return currentElement;
        }
        return null;
    }

    private bool GetCrossFieldValidation()
    {
        return this.parser.l();
    }

    protected internal void SetCrossFieldValidation(bool value)
    {
        this.parser.x(value);
    }

    private bool GetAllowTrailingSeparator()
    {
        return this.parser.A();
    }

    protected internal void SetAllowTrailingSeparator(bool value)
    {
        this.parser.i(value);
    }

    /// <summary>
    /// Reads the value back from the parser, not from the allowShortISA field.
    /// </summary>
    private bool GetAllowShortISA()
    {
        return this.parser.S();
    }

    protected internal void SetAllowShortISA(bool value)
    {
        // The field is kept so that ResetParse can give the same value to the parser again before
        // each new parse.
        allowShortISA = value;
        this.parser.H(value);
    }

    /// <summary>
    /// Path resolution shared by SetXPath and TryXPath. On success it moves currentNode, calls Z()
    /// on the node's segment if there is one, and records the path. On failure, currentNode and
    /// currentXPath stay as they were and the method returns false.
    /// </summary>
    private bool SelectXPath(String path)
    {
        if (!(path == null || path.Length == 0 || path.Equals(".")))
        {
            if (domRoot == null)
            {
                throw new EdiEngineException(1013, ("DOM tree unavailable (set BuildDOM and reparse)."));
            }
            Ivz visit_node = FindNode(path);
            if (visit_node != null)
            {
                currentNode = visit_node;
                EdiSegment elm_Parent = currentNode.Qa();
                if (elm_Parent != null)
                {
                    elm_Parent.Z();
                }
                currentXPath = path;
                // When the option is on, the text stored is visit_node.v() and not the string the
                // caller passed.
                if (resolveXPathOnSet)
                {
                    currentXPath = visit_node.v();
                }
            }
            return (visit_node != null);
        }
        return false;
    }

    /// <summary>
    /// Uses the same lookup as SelectXPath but never changes currentNode or currentXPath.
    /// </summary>
    private bool XPathExists(String path)
    {
        if (!(path == null || path.Length == 0 || path.Equals(".")))
        {
            if (domRoot == null)
            {
                throw new EdiEngineException(1013, ("DOM tree unavailable (set BuildDOM and reparse)."));
            }
            return (FindNode(path) != null);
        }
        return false;
    }

    /// <summary>
    /// How each build mode maps to insert modes (root, child): mode 0 gives (0,0), mode 1 gives
    /// (1,0), mode 2 gives (1,1). Mode 3 would give 0, but every EQ call sits behind IsBuildingDom,
    /// so it is never used.
    /// </summary>
    private int GetChildInsertMode()
    {
        switch (GetBuildDOM())
        {
        case 0:
        case 1:
            return 0;
        case 2:
            return 1;
        }
        return 0;
    }

    private int GetRootInsertMode()
    {
        switch (GetBuildDOM())
        {
        case 0:
            return 0;
        case 1:
        case 2:
            return 1;
        }
        return 0;
    }

    private bool IsBuildingDom()
    {
        return GetBuildDOM() != 3;
    }

    /// <summary>
    /// Moves buildNode along T() until it rests on a node of the given kind, or reaches null if
    /// there is none. End events then take one more T() step to leave that envelope, which also
    /// skips any loop nodes left open inside it.
    /// </summary>
    private void SeekInterchangeNode()
    {
        while (buildNode != null)
        {
            if (buildNode.QW() == NodeInterchange)
            {
                return;
            }
            buildNode = buildNode.T();
        }
    }

    private void SeekTransactionNode()
    {
        while (buildNode != null)
        {
            if (buildNode.QW() == NodeTransaction)
            {
                return;
            }
            buildNode = buildNode.T();
        }
    }

    private void SeekGroupNode()
    {
        while (buildNode != null)
        {
            if (buildNode.QW() == NodeGroup)
            {
                return;
            }
            buildNode = buildNode.T();
        }
    }

    /// <summary>
    /// Reads the count from a trailer segment. A segment with no entries gives 0; otherwise the
    /// first entry's i() text is converted by Iul.v.
    /// </summary>
    private int GetEnvelopeCount(EdiSegment envelope)
    {
        if (!(envelope.i() > 0)) return 0;
        Ivm first = envelope.Qu(0);
        return Iul.v(first.i());
    }

    /// <summary>
    /// A leading "/" makes the lookup absolute: "/a/b" becomes "root/a/b" and starts from domRoot.
    /// A relative "b" starts from currentNode if one is set, otherwise from domRoot. The path is
    /// split on "/" by Jb. When tokens.T() is false, the starting node is returned unchanged.
    /// </summary>
    private Ivz FindNode(String path)
    {
        bool doRoot = false;
        Ivz visit_node;
        if (path.StartsWith("/"))
        {
            doRoot = true;
            path = "root" + path;
        }
        visit_node = null;
        if (!doRoot && currentNode != null)
        {
            visit_node = currentNode;
        }
        else
        {
            visit_node = domRoot;
        }
        Jb tokens = new Jb(path, "/");
        if (tokens.T() && visit_node != null)
        {
            visit_node = visit_node.n(tokens, doRoot);
        }
        return visit_node;
    }

    private void CheckBusy()
    {
        if (busy)
        {
            throw new EdiEngineException(1100, "Component is busy.");
        }
    }

    /// <summary>
    /// Maps node kinds to reported types: segment 7, interchange 1, group 2, transaction 3, loop 8.
    /// The root and any other kind give 0.
    /// </summary>
    private int GetNodeType(Ivz node)
    {
        if (node.QW() == NodeSegment)
        {
            return 7;
        }
        if (node.QW() == NodeInterchange)
        {
            return 1;
        }
        if (node.QW() == NodeGroup)
        {
            return 2;
        }
        if (node.QW() == NodeTransaction)
        {
            return 3;
        }
        if (node.QW() == NodeLoop)
        {
            return 8;
        }
        return 0;
    }

    /// <summary>
    /// Used only in mode 3. The handler's tests on the tag are checked in order and the first true
    /// one decides the result; 7 is returned when there is no handler or no test matches.
    /// </summary>
    private int GetElementType(EdiSegment element)
    {
        String tag = element.T();
        EdiStandardHandler pEDI = base.F();
        if (pEDI == null) return 7;
        if (pEDI.S(tag))
        {
            return 4;
        }
        else if (pEDI.i(tag))
        {
            return 11;
        }
        else if (pEDI.i(tag))
        {
            return 5;
        }
        else if (pEDI.d(tag))
        {
            return 10;
        }
        else if (pEDI.l(tag))
        {
            return 6;
        }
        else if (pEDI.q(tag))
        {
            return 9;
        }
        return 7;
    }

    /// <summary>
    /// Converts the given text with a new Ivr built from base.T(). Standards 0, 1, 3, 4 and 5
    /// select G(1), G(0), G(2), G(3) and G(4), each with U(0); any other standard number calls
    /// neither G nor U before i() and P().
    /// </summary>
    private String ConvertToXml(String data)
    {
        Ivr macro = new Ivr(null, new object());
        macro.kM(base.T());
        macro.v(data);
        if (base.GetEDIStandard() == 0)
        {
            macro.G(1);
            macro.U(0);
        }
        else if (base.GetEDIStandard() == 1)
        {
            macro.G(0);
            macro.U(0);
        }
        else if (base.GetEDIStandard() == 3)
        {
            macro.G(2);
            macro.U(0);
        }
        else if (base.GetEDIStandard() == 4)
        {
            macro.G(3);
            macro.U(0);
        }
        else if (base.GetEDIStandard() == 5)
        {
            macro.G(4);
            macro.U(0);
        }
        macro.i();
        return macro.P();
    }

    /// <summary>
    /// Recursive XML-like dump. Each level indents by two spaces, so depth 2 gives four spaces, and
    /// every line ends with CRLF. A node with no children becomes a self-closing element; otherwise
    /// its children follow at depth + 1 and a closing tag ends it.
    /// </summary>
    private string PrintNode(Ivz node, int spaceIndex)
    {
        TextBuilder output = new TextBuilder();
        String spaces = "";
        for (int x = 0; x < spaceIndex; x++)
        {
            spaces += "  ";
        }
        output.hg(spaces);
        output.hg("<");
        output.hg(node.QD());
        // The tag attribute is written only when Iul.w(node.QM()) is false.
        if (!Iul.w(node.QM()))
        {
            output.hg(" tag=\"");
            output.hg(node.QM());
            output.hg("\"");
        }
        EdiSegment attributes;
        attributes = node.Qa();
        if (attributes != null)
        {
            for (int x = 0; x < attributes.i(); x++)
            {
                // Each segment entry is written as e()="A()" after the node name and optional tag.
                Ivm at = attributes.Qu(x);

                output.hg(" ");
                output.hg(at.e());
                output.hg("=\"");
                output.hg(at.A());
                output.hg("\"");
            }
        }
        Ivz child = node.QJ();
        if (child == null)
        {
            output.hg("/>\r\n");
        }
        else
        {
            output.hg(">\r\n");
            while (child != null)
            {
                output.hg(PrintNode(child, spaceIndex + 1));
                child = child.G();
            }
            output.hg(spaces);
            output.hg("</");
            output.hg(node.QD());
            output.hg(">\r\n");
        }
        return output.H();
    }
    /// <summary> Parsing event: start interchange </summary>
    /// <param name="element"> the interchange envelope </param>
    public void Qs(EdiSegment element)
    {
        currentElement = element;
        // The bit is set before the event fires, so delimiter setters called from the
        // StartInterchange handler pass their check.
        envelopeState |= 1;
        if (IsBuildingDom())
        {
            // Each interchange gets its own node. The root is created on the first interchange and
            // reused for later ones, and the root insert mode from the build mode decides how the
            // interchange is added.
            buildNode = nodeFactory.j(NodeInterchange, element);
            if (domRoot == null)
            {
                domRoot = nodeFactory.T(NodeRoot);
            }
            domRoot.EQ(buildNode, GetRootInsertMode());
        }

        string icn = "";
        EdiStandardHandler pEDI = base.F();
        try
        {
            icn = pEDI.Qf(element);
        }
        catch (System.Exception)
        {
            // Any exception from the control-number lookup is reported through s(10, ...) with
            // index i() + 1, and parsing goes on with an empty control number.
            s(10, "IX Control Number is missing.", element.C(), element.T(), "000", 
                "8", "1", element.i() + 1);

        }
        T(element.T(), icn, parser.r());
    }

    /// <summary> Parsing event: end interchange</summary>
    /// <param name="element"> the interchange envelope</param>
    public void Qc(EdiSegment element)
    {
        currentElement = element;
        // The bit is cleared before the event fires, so a delimiter setter called from the
        // EndInterchange handler throws 1100.
        envelopeState &= ~1;
        if (IsBuildingDom())
        {
            SeekInterchangeNode();
            buildNode = buildNode.T();
        }
        string icn = "";
        EdiStandardHandler pEDI = base.F();
        try
        {
            icn = pEDI.pc(element);
        }
        catch (EdiEngineException)
        {
            s(10, "IX End Control Number is missing.", element.C(), element.T(), "000",
                "8", "1", element.i() + 1);

        }
        U(element.T(), icn, parser.r());
    }

    /// <summary> Parsing event: start functional group</summary>
    /// <param name="element"> the functional group envelope</param>
    public void QE(EdiSegment element)
    {
        currentElement = element;
        envelopeState |= 2;
        if (IsBuildingDom())
        {
            Ivz node = nodeFactory.j(NodeGroup, element);
            // Assumes a start-interchange event came first, so buildNode already points into the
            // tree; the group is added with the child insert mode.
            buildNode.EQ(node, GetChildInsertMode());
            buildNode = node;
        }

        string gcn = "";
        EdiStandardHandler pEDI = base.F();
        try
        {
            gcn = pEDI.QJ(element);
        }
        catch (EdiEngineException ex)
        {
            // Error 1011 becomes a report with "024" and parsing goes on; any other
            // EdiEngineException propagates to the parser.
            if (ex.U() == 1011)
            {
                s(10, EdiEngineException.G(ex), element.C(), element.T(), "024",
                    "8", "1", element.i() + 1);
            }
            else
            {
                throw ex;
            }
        }

        l(element.T(), gcn, parser.r());
    }
    /// <summary> Parsing event: end functional group</summary>
    /// <param name="element"> the functional group envelope</param>
    public void QO(EdiSegment element)
    {
        currentElement = element;
        envelopeState &= ~2;
        if (IsBuildingDom())
        {
            SeekGroupNode();
            buildNode = buildNode.T();
        }
        string gcn = "";
        EdiStandardHandler pEDI = base.F();
        try
        {
            gcn = pEDI.pc(element);
        }
        catch (EdiEngineException)
        {
            s(10, "GS End Control Number is missing.", element.C(), element.T(), "000",
                "8", "1", element.i() + 1);

        }
        // The count passed to the event comes from the trailer itself through GetEnvelopeCount,
        // not from counting segments.
        v(element.T(), gcn, GetEnvelopeCount(element), parser.r());
    }

    /// <summary> Parsing event: start transaction</summary>
    /// <param name="element"> the transaction envelope</param>
    public void Qg(EdiSegment element)
    {
        currentElement = element;
        envelopeState |= 4;

        if (IsBuildingDom())
        {
            Ivz node = nodeFactory.j(NodeTransaction, element);
            buildNode.EQ(node, GetChildInsertMode());
            buildNode = node;
        }

        EdiStandardHandler pEDI = base.F();
        // These lookups have no catch, so an exception from Qu or QB propagates to the parser
        // before the StartTransaction event fires.
        string scn = pEDI.Qu(element);
        string tsi = pEDI.QB(element);
        b(element.T(), scn, tsi, parser.r());
    }
    /// <summary> Parsing event: end transaction</summary>
    /// <param name="element"> the transaction envelope</param>
    public void Qh(EdiSegment element)
    {
        currentElement = element;
        envelopeState &= ~4;
        if (IsBuildingDom())
        {
            SeekTransactionNode();
            buildNode = buildNode.T();
        }
        string tcn = "";
        EdiStandardHandler pEDI = base.F();
        try
        {
            tcn = pEDI.pc(element);
        }
        catch (EdiEngineException)
        {
            s(10, "TX End Control Number is missing.", element.C(), element.T(), "000",
                "8", "1", element.i() + 1);

        }
        // As with the group trailer, the count is read from the trailer's first entry.
        A(element.T(), tcn, GetEnvelopeCount(element), parser.r());
    }

    /// <summary> Parsing event: start loop</summary>
    /// <param name="loopcode"> the loop code</param>
    public void Qk(String loopcode)
    {
        if (IsBuildingDom())
        {
            Ivz node = nodeFactory.w(NodeLoop, loopcode);
            // Loop nodes are added with QR and not EQ, so the build mode's insert choice applies
            // only to envelope nodes.
            buildNode.QR(node);
            buildNode = node;
        }
        Dx(loopcode);
    }

    /// <summary> Parsing event: end loop</summary>
    public void QB()
    {
        if (IsBuildingDom())
        {
            // Moves only one step along T() without any seek, so every start-loop must be paired
            // with an end-loop for buildNode to return to the right node.
            buildNode = buildNode.T();
        }
        PU();
    }

    /// <summary> Parsing event: segment parsed</summary>
    /// <param name="element"> the segment details</param>
    public void QQ(EdiSegment element)
    {
        currentElement = element;
        if (IsBuildingDom())
        {
            Ivz node = nodeFactory.j(NodeSegment, element);
            // Segment nodes are added under buildNode without moving it. currentElement is updated
            // even when a tree is built, though the accessors then ignore it.
            buildNode.QR(node);
        }
        l(element.T(), element.x(), element.b(), parser.r());
    }

    /// <summary>
    /// Both callbacks are accepted and ignored.
    /// </summary>
    public void Qp(String tagname)
    {
    }

    public void QV(EdiSegment element)
    {
    }

    /// <summary> Resolves the schema for an envelope.</summary>
    /// <param name="pEdi"> the parent object</param>
    /// <param name="envelope_path"> the envelope path</param>
    public void Ek(EdiStandardHandler pEdi, String envelope_path)
    {
        // On a miss, the owner gets a resolve-schema event with GetEDIStandardVersion() as the
        // path and the lookup runs once more. Whatever results, including null, goes to parser.C.
        EdifactMessageDescriptor pSchema = j(envelope_path);
        if (pSchema == null)
        {
            Ek(envelope_path, GetEDIStandardVersion());
            pSchema = j(envelope_path);
        }
        parser.C(pSchema);
    }

    public override void FireError(int ErrorCode, string ErrorMessage)
    {
        // Like every relay below, this drops the event when there is no owner.
        if (owner != null) owner.FireError(ErrorCode, ErrorMessage);
    }

    /// <summary> Event: a schema must be resolved.</summary>
    /// <param name="envelope_path"> the envelope path</param>
    /// <param name="path"> the schema path</param>
    public void Ek(String envelope_path, String path)
    {
        if (owner != null) owner.FireResolveSchema(envelope_path, path);
    }

    /// <summary> Event: validation warning.</summary>
    /// <param name="code"> the warning code</param>
    /// <param name="message"> warning message</param>
    /// <param name="lineNumber"> the line number</param>
    /// <param name="segmentId"> the segment id</param>
    /// <param name="elementRefDes"> the element refdes</param>
    /// <param name="implementationRefDes"> the implementation refdes</param>
    /// <param name="position"> the refdes position</param>
    /// <param name="index"> the element index</param>
    public override void c(int code, string message, int lineNumber, string segmentId, string elementRefDes,
        string implementationRefDes, string position, int index)
    {
        if (owner != null) owner.FireWarning(code, message, lineNumber, segmentId, elementRefDes, implementationRefDes, position, index);
    }

    /// <summary> Event: interchange started</summary>
    /// <param name="tag"> the segment tag</param>
    /// <param name="controlNumber"> the interchange control number</param>
    /// <param name="fullSegment"> the segment text</param>
    public void T(string tag, string controlNumber, string fullSegment)
    {
        if (owner != null) owner.FireStartInterchange(tag, controlNumber, fullSegment);
    }

    /// <summary> Event: functional group started</summary>
    /// <param name="tag"> the segment tag</param>
    /// <param name="controlNumber"> the functional group control number</param>
    /// <param name="fullSegment"> the segment text</param>
    public void l(string tag, string controlNumber, string fullSegment)
    {
        if (owner != null) owner.FireStartFunctionalGroup(tag, controlNumber, fullSegment);
    }

    /// <summary> Event: transaction started</summary>
    /// <param name="tag"> the segment tag</param>
    /// <param name="controlNumber"> the transaction control number</param>
    /// <param name="code"> the transaction set identifier</param>
    /// <param name="fullSegment"> the segment text</param>
    public void b(string tag, string controlNumber, string code, string fullSegment)
    {
        if (owner != null) owner.FireStartTransaction(tag, controlNumber, code, fullSegment);
    }

    /// <summary> Event: loop started</summary>
    /// <param name="loopId"> the loop ID</param>
    public void Dx(string loopId)
    {
        if (owner != null) owner.FireStartLoop(loopId);
    }

    /// <summary> Event: loop ended</summary>
    public void PU()
    {
        if (owner != null) owner.FireEndLoop();
    }

    /// <summary> Event: transaction ended</summary>
    /// <param name="tag"> the segment tag</param>
    /// <param name="controlNumber"> the transaction control number</param>
    /// <param name="count"> the count from the trailer</param>
    /// <param name="fullSegment"> the segment text</param>
    public void A(string tag, string controlNumber, int count, string fullSegment)
    {
        if (owner != null) owner.FireEndTransaction(tag, controlNumber, count, fullSegment);
    }

    /// <summary> Event: functional group ended</summary>
    /// <param name="tag"> the segment tag</param>
    /// <param name="controlNumber"> the functional group control number</param>
    /// <param name="count"> the count from the trailer</param>
    /// <param name="fullSegment"> the segment text</param>
    public void v(string tag, string controlNumber, int count, string fullSegment)
    {
        if (owner != null) owner.FireEndFunctionalGroup(tag, controlNumber, count, fullSegment);
    }

    /// <summary> Event: interchange ended</summary>
    /// <param name="tag"> the segment tag</param>
    /// <param name="controlNumber"> the interchange control number</param>
    /// <param name="fullSegment"> the segment text</param>
    public void U(string tag, string controlNumber, string fullSegment)
    {
        if (owner != null) owner.FireEndInterchange(tag, controlNumber, fullSegment);
    }

    /// <summary> Event: segment parsed</summary>
    /// <param name="tag"> the segment tag</param>
    /// <param name="name"> the segment name</param>
    /// <param name="info"> the segment details</param>
    /// <param name="fullSegment"> the segment text</param>
    public void l(string tag, string name, string info, string fullSegment)
    {
        if (owner != null) owner.FireSegment(tag, name, info, fullSegment);
    }
}
}
