/*
 * Translates a document between formats by passing its characters one at a time to parser, which
 * calls back into this class when an interchange, group, transaction, loop or segment starts or
 * ends. Each callback updates the openStructures bit flags, raises the matching event on eventSink
 * when one was given, and hands the segment to writer. P() runs one translation: it refuses to
 * start while busy, clears parser and writer state, picks reader and writer formats from
 * componentType and translationDirection, and opens an output file when no stream was supplied. It
 * then reads from inputStream, inputFile or inputData, taking the first of these that is set, and
 * throws if text or open structures remain. Output passes through FireOutput to outputStream, or
 * is collected in outputData when there is no stream. BA reads and sets named options.
 */
using System;
namespace braranex
{
    using System.IO;
    internal sealed class ORi : ORs, ORx, ORE
    {
        /// <summary>
        /// Read only by CreateOutputStream; when false, an existing output file makes it throw 304.
        /// ResetState sets it back to false.
        /// </summary>
        private bool overwrite;
        /// <summary>
        /// 0 and 1 select the two translation modes in ConfigureWriter, and 2 makes it throw 1105.
        /// Renaming and trailer output happen only when this is 0.
        /// </summary>
        private int translationDirection;
        /// <summary>
        /// ConfigureWriter throws 1105 when this is 2; ResetState returns it to 0.
        /// </summary>
        private int dataFormat;
        /// <summary>
        /// Input text for ParseString, used by P only when neither inputStream nor an input file
        /// name is set.
        /// </summary>
        private dk inputData = new dk();
        /// <summary>
        /// Input file name stored by S(string); P reads this file when no inputStream is set.
        /// </summary>
        private dk inputFile = new dk();
        /// <summary>
        /// Collects output bytes in FireOutput whenever outputStream is null; P clears it before
        /// each run so h() returns only the latest run's output.
        /// </summary>
        private dk outputData = new dk();
        /// <summary>
        /// Output file name for CreateOutputStream. P opens it only when no output stream was
        /// supplied.
        /// </summary>
        private dk outputFile = new dk();
        /// <summary>
        /// Delimiter set filled by LoadDefaultDelimiters for the current componentType and changed
        /// by the delimiter options in BA. When customDelimiters is true, it is pushed to the
        /// reader format in iH and to writer in ConfigureWriter.
        /// </summary>
        private OUg delimiters = new OUg();
        /// <summary>
        /// Only stored and returned through the RenamingRulesData option in BA.
        /// </summary>
        private dk renamingRulesData = new dk();
        /// <summary>
        /// When true and translationDirection is 0, the interchange, group and transaction end
        /// segments are written as trailers.
        /// </summary>
        private bool includeFooters;
        /// <summary>
        /// When true, P closes outputStream after translating. A stream that P created itself is
        /// closed whatever this holds.
        /// </summary>
        private bool closeStreamAfterTranslate;
        private int stateIndex;
        /// <summary>
        /// 0, 1 and 2 select the OUi, OdN and OdW delimiter defaults and the reader/writer format
        /// codes in ConfigureWriter. Values outside 0 to 2 leave both unchanged.
        /// </summary>
        private int componentType;
        /// <summary>
        /// Starts as ASCII. It names the text encoding for ParseStream and ParseFile, and
        /// ConfigureWriter uses it for writer when outputEncoding.Q() is not positive.
        /// </summary>
        private dk encoding = new dk();
        /// <summary>
        /// Passed to writer.b in ConfigureWriter; ResetState sets it to 3.
        /// </summary>
        private int outputMode;
        /// <summary>
        /// Bit flags for open structures: 1 interchange, 2 functional group, 4 transaction set.
        /// Start callbacks set a bit and end callbacks clear it, so after an interchange and a
        /// group open the value is 3, and after lA it is 1. If it is still 1 when parsing ends,
        /// ValidateComplete throws "open interchange".
        /// </summary>
        private int openStructures;
        /// <summary>
        /// Set true by any delimiter option set through BA. LoadDefaultDelimiters and ResetState
        /// clear it. While it is true, OnInterchangeStart does not copy delimiters from the reader
        /// format to writer.
        /// </summary>
        private bool customDelimiters;
        private dk outputEncoding = new dk();
        /// <summary>
        /// The three meta XML strings are handed to the reader format in iH when that format's lU()
        /// is 2. L() clears them, but ResetState does not.
        /// </summary>
        private dk ixMetaXml = new dk();
        private dk gsMetaXml = new dk();
        private dk txMetaXml = new dk();
        /// <summary>
        /// Namespace given to the XML writer format in ConfigureWriter. It is restored to its
        /// default by the constructor and by L().
        /// </summary>
        private dk xmlNamespace = new dk();
        /// <summary>
        /// Names of currently open loops. lq records a name and lJ removes one, and BuildPath joins
        /// them with "/" in front of each segment name.
        /// </summary>
        private dR loopPath = new dR();
        /// <summary>
        /// Paired with renameTo by index. RenameElement returns renameTo entry i for the first
        /// renameFrom entry i that matches.
        /// </summary>
        private dR renameFrom = new dR();
        private dR renameTo = new dR();
        /// <summary>
        /// Passed to writer.R in ConfigureWriter; it can be read and set through the UseSchemaId
        /// option.
        /// </summary>
        private bool useSchemaId;
        /// <summary>
        /// True only while P is running, so a second P call made during a translation throws 1100.
        /// The finally block in P clears it even when parsing throws.
        /// </summary>
        private bool busy;
        private ONs parser;
        private dk scratchBuffer = new dk();
        private fL segmentCache = new fL();
        private dR extraList = new dR();
        private dk pendingText = new dk();
        /// <summary>
        /// When non-null, P reads input from this stream instead of inputFile or inputData.
        /// </summary>
        private fs inputStream = null;
        /// <summary>
        /// FireOutput writes here when it is set. P clears it after a successful close, so the next
        /// run either creates a new stream or receives one.
        /// </summary>
        private fs outputStream = null;
        private ORv writer;
        /// <summary>
        /// Set only when the owner passed to the constructor is an ONd. Every notification method
        /// checks it for null and does nothing without a sink.
        /// </summary>
        private ONd eventSink;
        /// <summary>
        /// settings goes to the base class. The defaults set here (stream closing, footers, ASCII
        /// encoding, namespace) survive ResetState, which does not touch them.
        /// </summary>
        public ORi(object owner, object settings) : base(settings)
        {
            // The double negation is true only when owner is non-null and is an ONd.
            if (!(owner == null ? true : !(owner is ONd)))
            {
                eventSink = (ONd)owner;
            }
            parser = new ONs(this);
            parser.t(this);
            writer = new ORv(this, new object());
            closeStreamAfterTranslate = true;
            includeFooters = true;
            encoding.d("ASCII");
            xmlNamespace.d("http://www.vendor.example");
            // Runs while componentType still has its default of 0, so the OUi delimiter defaults
            // are loaded. ResetState then sets customDelimiters false again.
            this.LoadDefaultDelimiters();
            ResetState();
        }

        /// <summary>
        /// Restores per-translation state, empties the rename and loop lists, and resets parser and
        /// writer. It leaves encoding, outputEncoding, includeFooters, closeStreamAfterTranslate,
        /// renamingRulesData, xmlNamespace and the delimiter values as they are.
        /// </summary>
        private void ResetState()
        {
            overwrite = false;
            translationDirection = 0;
            this.dataFormat = 0;
            inputData.w();
            inputFile.w();
            outputData.w();
            outputFile.w();
            inputStream = null;
            outputStream = null;
            stateIndex = -1;
            componentType = 0;
            outputMode = 3;
            openStructures = 0;
            customDelimiters = false;
            useSchemaId = false;
            busy = false;
            loopPath.e();
            renameFrom.e();
            renameTo.e();
            extraList.e();
            parser.Q();
            writer.n();
            segmentCache.Clear();
            pendingText.w();
        }

        /// <summary>
        /// Sets the input file name. P uses it only when inputStream is null and OUy.d on the name
        /// is false.
        /// </summary>
        public void S(string fileName)
        {
            inputFile.d(fileName);
        }

        /// <summary>
        /// Returns the output collected in outputData, which is filled only when output went
        /// through FireOutput with no outputStream set.
        /// </summary>
        public string h()
        {
            return outputData.h();
        }

        public string S()
        {
            return encoding.h();
        }

        /// <summary>
        /// The name set here is passed to Encoding.GetEncoding in ParseStream and to At.j in
        /// ParseFile. ConfigureWriter also uses it for output when no outputEncoding is set.
        /// </summary>
        public void j(string value)
        {
            encoding.d(value);
        }

        public string t()
        {
            return this.outputEncoding.h();
        }

        /// <summary>
        /// When set (outputEncoding.Q() &gt; 0), ConfigureWriter uses this for writer instead of
        /// encoding.
        /// </summary>
        public void o(string value)
        {
            this.outputEncoding.d(value);
        }

        public int u()
        {
            return componentType;
        }

        /// <summary>
        /// Delimiters are reloaded only when the type really changes. With componentType 1, calling
        /// n(1) keeps custom delimiters; calling n(2) loads the OdW defaults and clears
        /// customDelimiters.
        /// </summary>
        public void n(int value)
        {
            if (!(componentType == value))
            {
                componentType = value;
                this.LoadDefaultDelimiters();
            }
        }
        /// <summary>
        /// Read by ConfigureWriter, RenameElement, WriteSegment and the end handlers; it is not
        /// checked here.
        /// </summary>
        public void g(int value)
        {
            translationDirection = value;
        }

        /// <summary>
        /// Maps the reader format code to componentType (0 to 1, 1 to 0, 3 to 2; other codes such
        /// as 2 keep the current type) before the base class switches formats. The new reader from
        /// c() then gets the meta XML if it is an OUh-type format (lU() 2) and the custom
        /// delimiters if any, and is handed to parser. The calls from ConfigureWriter pass 1, 0 or
        /// 3 for componentType 0, 1 or 2, so they never change the type or reload delimiters.
        /// </summary>
        public override void iH(int format)
        {
            int type = componentType;
            switch (format)
            {
                case 0:
                    type = 1;
                    break;
                case 1:
                    type = 0;
                    break;
                case 3:
                    type = 2;
                    break;
            }
            n(type);
            base.iH(format);
            OUx reader = c();
            OUH xmlReader;
            // flag is false exactly when the reader's lU() is 2, and only then is the reader cast
            // to OUH.
            bool flag = !(reader.lU() == 2);
            if (!flag)
            {
                xmlReader = (OUH)reader;
                xmlReader.L(ixMetaXml.h());
                xmlReader.t(gsMetaXml.h());
                xmlReader.I(txMetaXml.h());
                xmlReader.c(e());
            }
            flag = !customDelimiters;
            if (!flag)
            {
                reader.lC(delimiters);
            }
            parser.d(reader);
        }

        /// <summary>
        /// Runs one translation. Configuration errors from ConfigureWriter, such as 1105, are
        /// thrown before busy is set and before any output stream is opened.
        /// </summary>
        public void P()
        {
            CheckBusy();
            // Runs after CheckBusy, so it only resets state left from a finished run. It also
            // clears openStructures so old flags cannot trip ValidateComplete.
            ClearParserState();
            this.ConfigureWriter();
            outputData.w();
            busy = true;
            // A stream that P opens itself must be closed here, so closeOutput is forced true at
            // that point even when closeStreamAfterTranslate is false.
            bool closeOutput = closeStreamAfterTranslate;
            bool flag;
            try
            {
                // The file is opened only when no stream was supplied and OUy.d on outputFile
                // fails. CreateOutputStream throws 1000 when that same check succeeds.
                flag = outputStream != null || OUy.d(outputFile.h());
                if (!flag)
                {
                    closeOutput = true;
                    outputStream = CreateOutputStream(outputFile.h());
                }
                // Input preference: inputStream first, then inputFile if OUy.d on its name is
                // false, otherwise the text in inputData.
                flag = inputStream == null;
                if (!flag)
                {
                    ParseStream(inputStream);
                }
                else
                {
                    flag = OUy.d(inputFile.h());
                    if (!flag)
                    {
                        ParseFile(inputFile.h());
                    }
                    else
                    {
                        ParseString(inputData.h());
                    }
                }
                // Runs only when parsing finished without throwing, so leftover text or open
                // structures are reported after a complete read.
                this.ValidateComplete();
            }
            finally
            {
                // Runs on success and failure alike. A caller-supplied stream stays open and set
                // when closeOutput is false.
                busy = false;
                flag = !closeOutput || outputStream == null;
                if (!flag)
                {
                    try
                    {
                        // If NG() throws an IOException the error is dropped and outputStream
                        // keeps its value.
                        outputStream.NG();
                        outputStream = null;
                    }
                    catch (System.IO.IOException)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Full reset: it also clears the meta XML and restores the namespace, which ResetState
        /// alone leaves alone.
        /// </summary>
        public void L()
        {
            ixMetaXml.w();
            gsMetaXml.w();
            txMetaXml.w();
            xmlNamespace.d("http://www.vendor.example");
            ResetState();
        }

        /// <summary>
        /// Keeps writer's setting in step with the base class, so both parsing and writing see the
        /// same value.
        /// </summary>
        public override void iU(string value)
        {
            base.iU(value);
            writer.iU(value);
        }

        public override void iD(OLR value)
        {
            base.iD(value);
            writer.iD(value);
        }

        /// <summary>
        /// After the base update, writer receives this component's d() value rather than the raw
        /// argument.
        /// </summary>
        public override void iW(fs value)
        {
            base.iW(value);
            writer.iD(this.d());
        }

        /// <summary>
        /// Dispatches on the option name via option.k. When option.o() is true the current value is
        /// returned; otherwise the new value from option.g() (string), e() (bool) or b() (int) is
        /// applied and the method returns an empty string at the end. Names matched nowhere go to
        /// base.BA.
        /// </summary>
        protected internal override string BA(My option)
        {
            bool skip = !option.k("Encoding");
            if (!skip)
            {
                skip = !option.o();
                if (!skip)
                {
                    return S();
                }
                j(option.g());
            }
            skip = !option.k("OutputEncoding");
            if (!skip)
            {
                skip = !option.o();
                if (!skip)
                {
                    return this.t();
                }
                o(option.g());
            }
            else
            {
                skip = !option.k("CrossFieldValidationEnabled");
                if (!skip)
                {
                    skip = !option.o();
                    if (!skip)
                    {
                        return System.Convert.ToString(parser.o());
                    }
                    // The same flag is applied to both parser and writer, but reads report only
                    // the parser's value.
                    parser.v(option.e());
                    writer.u(option.e());
                }
                else
                {
                    skip = !option.k("RenamingRulesData");
                    if (!skip)
                    {
                        skip = !option.o();
                        if (!skip)
                        {
                            return renamingRulesData.h();
                        }
                        renamingRulesData.d(option.g());
                    }
                    else
                    {
                        skip = !option.k("CloseStreamAfterTranslate");
                        if (!skip)
                        {
                            skip = !option.o();
                            if (!skip)
                            {
                                return System.Convert.ToString(closeStreamAfterTranslate);
                            }
                            closeStreamAfterTranslate = option.e();
                        }
                        else
                        {
                            skip = !option.k("ComponentType");
                            if (!skip)
                            {
                                skip = !option.o();
                                if (!skip)
                                {
                                    return System.Convert.ToString(u());
                                }
                                n(option.b());
                            }
                            else
                            {
                                skip = !option.k("IXMetaXML");
                                if (!skip)
                                {
                                    skip = !option.o();
                                    if (!skip)
                                    {
                                        return ixMetaXml.h();
                                    }
                                    ixMetaXml.d(option.g());
                                }
                                else
                                {
                                    skip = !option.k("GSMetaXML");
                                    if (!skip)
                                    {
                                        skip = !option.o();
                                        if (!skip)
                                        {
                                            return gsMetaXml.h();
                                        }
                                        gsMetaXml.d(option.g());
                                    }
                                    else
                                    {
                                        skip = !option.k("TXMetaXML");
                                        if (!skip)
                                        {
                                            skip = !option.o();
                                            if (!skip)
                                            {
                                                return txMetaXml.h();
                                            }
                                            txMetaXml.d(option.g());
                                        }
                                        else
                                        {
                                            // These names are both applied to writer and passed on
                                            // to base.BA, whose result is returned for reads and
                                            // sets alike.
                                            skip = !option.k("XsdLoopIdentifier") && !option.k("XsdRootElement") && !option.k("SchemaDictionaryFile") && !option.k("UseXMLComments") && !option.k("JsonUseId");
                                            if (!skip)
                                            {
                                                writer.BA(option);
                                                return base.BA(option);
                                            }
                                            skip = !option.k("IncludeFooters");
                                            if (!skip)
                                            {
                                                skip = !option.o();
                                                if (!skip)
                                                {
                                                    return System.Convert.ToString(includeFooters);
                                                }
                                                includeFooters = option.e();
                                            }
                                            else
                                            {
                                                skip = !option.k("AllowShortISA");
                                                if (!skip)
                                                {
                                                    skip = !option.o();
                                                    if (!skip)
                                                    {
                                                        return System.Convert.ToString(parser.n());
                                                    }
                                                    parser.o(option.e());
                                                }
                                                else
                                                {
                                                    skip = !option.k("AllowTrailingSeparator");
                                                    if (!skip)
                                                    {
                                                        skip = !option.o();
                                                        if (!skip)
                                                        {
                                                            return System.Convert.ToString(parser.k());
                                                        }
                                                        parser.Q(option.e());
                                                    }
                                                    else
                                                    {
                                                        // Only reads of EDIStandardVersion are answered
                                                        // here, from F(). A set continues down the chain and
                                                        // reaches base.BA.
                                                        skip = !option.o() || !option.k("EDIStandardVersion");
                                                        if (!skip)
                                                        {
                                                            return F();
                                                        }
                                                        skip = !option.k("ElementDelimiter");
                                                        if (!skip)
                                                        {
                                                            skip = !option.o();
                                                            if (!skip)
                                                            {
                                                                // Concatenating with "" returns the delimiter as a
                                                                // string.
                                                                return "" + delimiters.k();
                                                            }
                                                            // Any delimiter set marks the whole delimiter set as
                                                            // custom, so the remaining defaults are pushed along
                                                            // with it in iH and ConfigureWriter.
                                                            delimiters.Y(Cl(option));
                                                            customDelimiters = true;
                                                        }
                                                        else
                                                        {
                                                            skip = !option.k("SegmentDelimiter");
                                                            if (!skip)
                                                            {
                                                                skip = !option.o();
                                                                if (!skip)
                                                                {
                                                                    return "" + delimiters.I();
                                                                }
                                                                // Segment and repetition delimiters are converted
                                                                // with X(option, true), while the others use
                                                                // Cl(option).
                                                                delimiters.R(X(option, true));
                                                                customDelimiters = true;
                                                            }
                                                            else
                                                            {
                                                                skip = !option.k("ComponentDelimiter");
                                                                if (!skip)
                                                                {
                                                                    skip = !option.o();
                                                                    if (!skip)
                                                                    {
                                                                        return "" + delimiters.b();
                                                                    }
                                                                    delimiters.X(Cl(option));
                                                                    customDelimiters = true;
                                                                }
                                                                else
                                                                {
                                                                    skip = !option.k("ReleaseChar");
                                                                    if (!skip)
                                                                    {
                                                                        skip = !option.o();
                                                                        if (!skip)
                                                                        {
                                                                            return "" + delimiters.M();
                                                                        }
                                                                        delimiters.v(Cl(option));
                                                                        customDelimiters = true;
                                                                    }
                                                                    else
                                                                    {
                                                                        skip = !option.k("RepetitionChar");
                                                                        if (!skip)
                                                                        {
                                                                            skip = !option.o();
                                                                            if (!skip)
                                                                            {
                                                                                return "" + delimiters.Y();
                                                                            }
                                                                            delimiters.P(X(option, true));
                                                                            customDelimiters = true;
                                                                        }
                                                                        else
                                                                        {
                                                                            // Both reads and sets of these names are handled
                                                                            // entirely by writer.BA.
                                                                            skip = !option.k("IncludeUNA") && !option.k("IncludeEmptyElements");
                                                                            if (!skip)
                                                                            {
                                                                                return writer.BA(option);
                                                                            }
                                                                            skip = !option.k("Namespace");
                                                                            if (!skip)
                                                                            {
                                                                                skip = !option.o();
                                                                                if (!skip)
                                                                                {
                                                                                    return xmlNamespace.h();
                                                                                }
                                                                                xmlNamespace.d(option.g());
                                                                            }
                                                                            else
                                                                            {
                                                                                skip = !option.k("UseSchemaId");
                                                                                if (!skip)
                                                                                {
                                                                                    skip = !option.o();
                                                                                    if (!skip)
                                                                                    {
                                                                                        return System.Convert.ToString(useSchemaId);
                                                                                    }
                                                                                    useSchemaId = option.e();
                                                                                }
                                                                                else
                                                                                {
                                                                                    return base.BA(option);
                                                                                }
                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return "";
        }

        /// <summary>
        /// Refills delimiters with the defaults of the current componentType (0 OUi, 1 OdN, 2 OdW).
        /// For any other type the contents stay unchanged, but customDelimiters is still cleared.
        /// </summary>
        private void LoadDefaultDelimiters()
        {
            customDelimiters = false;
            OUi defaultFormat;
            OdN secondFormat;
            OdW thirdFormat;
            bool flag = !(componentType == 0);
            if (!flag)
            {
                defaultFormat = new OUi();
                defaultFormat.lV(delimiters);
            }
            else
            {
                flag = !(componentType == 1);
                if (!flag)
                {
                    secondFormat = new OdN();
                    secondFormat.lV(delimiters);
                }
                else
                {
                    flag = !(componentType == 2);
                    if (!flag)
                    {
                        thirdFormat = new OdW();
                        thirdFormat.lV(delimiters);
                    }
                }
            }
        }

        /// <summary>
        /// Turns the Q() text of the segment's first element into an int through OUy.k. The result
        /// is the count passed with the group and transaction end events.
        /// </summary>
        private int GetControlCount(OWN segment)
        {
            ORJ first = segment.u(0);
            return OUy.k(first.Q());
        }

        private void CheckBusy()
        {
            if (busy)
            {
                throw new Mz(1100, "Component is busy.");
            }
        }

        /// <summary>
        /// Each character is passed to parser on its own, then parser.v() ends the input. An empty
        /// string leads straight to parser.v().
        /// </summary>
        private void ParseString(string text)
        {
            for (int i = 0; i < text.Length; i++)
            {
                parser.M(text[i]);
            }
            parser.v();
        }

        /// <summary>
        /// Reads the stream in blocks of 10000 chars decoded with the encoding field, and calls
        /// Qs() after each block. The StreamReader is not closed here; closing it would also close
        /// input. IOExceptions become Mz 303.
        /// </summary>
        private void ParseStream(fs input)
        {
            System.IO.StreamReader reader = null;
            try
            {
                reader = new System.IO.StreamReader(input, System.Text.Encoding.GetEncoding(encoding.h()));
                char[] buffer = new char[10000];
                int count = 0;
                while ((count = reader.Read(buffer, 0, buffer.Length)) > 0)
                {
                    for (int i = 0; i < count; i++)
                    {
                        parser.M(buffer[i]);
                    }
                    Qs();
                }
                parser.v();
            }
            catch (System.IO.IOException ex)
            {
                throw new Mz(ex, 303, Mz.M(ex));
            }
        }

        /// <summary>
        /// Same character loop as ParseStream, but without the Qs() call per block. The reader is
        /// closed in finally, and errors on close are ignored so they cannot hide a parse error.
        /// </summary>
        private void ParseFile(string path)
        {
            System.IO.TextReader reader = null;
            char[] buffer;
            int count;
            try
            {
                try
                {
                    reader = At.j(new xf(path), encoding.h());
                    buffer = new char[10000];
                    count = 0;
                    while ((count = reader.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        for (int i = 0; i < count; i++)
                        {
                            parser.M(buffer[i]);
                        }
                    }
                    parser.v();
                }
                catch (System.IO.IOException ex)
                {
                    throw new Mz(ex, 303, "Could not parse EDI file: " + Mz.M(ex));
                }
            }
            finally
            {
                if (reader != null)
                {
                    try
                    {
                        reader.Close();
                        reader = null;
                    }
                    catch (System.IO.IOException)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Any non-blank text still held by parser.X() means an unfinished segment (1014). The
        /// open-structure bits are then checked from the innermost outward, so with openStructures
        /// 7 the error names the open transaction set.
        /// </summary>
        private void ValidateComplete()
        {
            dk remaining = new dk();
            remaining.d(parser.X().Trim());
            bool ok = remaining.Q() <= 0;
            if (!ok)
            {
                throw new Mz(1014, "Document contains incomplete segments.");
            }
            ok = (openStructures & 4) == 0;
            if (!ok)
            {
                throw new Mz(1015, "Document contains an open transaction set.");
            }
            ok = (openStructures & 2) == 0;
            if (!ok)
            {
                throw new Mz(1015, "Document contains an open functional group.");
            }
            ok = (openStructures & 1) == 0;
            if (!ok)
            {
                throw new Mz(1015, "Document contains an open interchange.");
            }
        }

        /// <summary>
        /// Chooses the formats from componentType and translationDirection. For type 1: direction 0
        /// gives reader code 0 and writer code 2, with the writer cast to OUH and given g(0) and
        /// the namespace; direction 1 gives reader 2 and writer 0. Other directions or types leave
        /// the formats as they were.
        /// </summary>
        private void ConfigureWriter()
        {
            // outputEncoding wins when set; otherwise writer uses the input encoding.
            writer.v(this.outputEncoding.Q() > 0 ? this.t() : S());
            writer.d(base.h());
            OUH xmlWriter;
            // flag is false, which throws, when either translationDirection or dataFormat is 2.
            bool flag = translationDirection != 2 && !(this.dataFormat == 2);
            if (!flag)
            {
                throw new Mz(1105, "JSON support is not yet implemented.");
            }
            flag = !(componentType == 0);
            if (!flag)
            {
                flag = !(translationDirection == 0);
                if (!flag)
                {
                    this.iH(1);
                    writer.iH(2);
                    xmlWriter = (OUH)writer.c();
                    xmlWriter.g(1);
                    xmlWriter.M(xmlNamespace.h());
                }
                else
                {
                    flag = !(translationDirection == 1);
                    if (!flag)
                    {
                        this.iH(2);
                        writer.iH(1);
                    }
                }
            }
            else
            {
                flag = !(componentType == 1);
                if (!flag)
                {
                    flag = !(translationDirection == 0);
                    if (!flag)
                    {
                        this.iH(0);
                        writer.iH(2);
                        xmlWriter = (OUH)writer.c();
                        xmlWriter.g(0);
                        xmlWriter.M(xmlNamespace.h());
                    }
                    else
                    {
                        flag = !(translationDirection == 1);
                        if (!flag)
                        {
                            this.iH(2);
                            writer.iH(0);
                        }
                    }
                }
                else
                {
                    flag = !(componentType == 2);
                    if (!flag)
                    {
                        flag = !(translationDirection == 0);
                        if (!flag)
                        {
                            this.iH(3);
                            writer.iH(2);
                            xmlWriter = (OUH)writer.c();
                            xmlWriter.g(3);
                            xmlWriter.M(xmlNamespace.h());
                        }
                        else
                        {
                            flag = !(translationDirection == 1);
                            if (!flag)
                            {
                                this.iH(2);
                                writer.iH(3);
                            }
                        }
                    }
                }
            }
            // Custom delimiters go to writer only after its format has been chosen above, so the
            // format switch cannot replace them.
            flag = !customDelimiters;
            if (!flag)
            {
                writer.S(delimiters);
            }
            // The remaining writer settings, and base.L() for both writer and parser, are applied
            // on every run, after the formats are set.
            writer.b(outputMode);
            writer.R(useSchemaId);
            writer.L(true);
            ((ORs)writer).h(base.L());
            parser.a(base.L());
        }

        /// <summary>
        /// Also clears busy, which P sets again right after ConfigureWriter.
        /// </summary>
        private void ClearParserState()
        {
            parser.Q();
            writer.n();
            busy = false;
            openStructures = 0;
        }

        /// <summary>
        /// Renames only when translationDirection is 0. The first index i for which b(name,
        /// renameFrom.c(i)) returns 0 selects renameTo.c(i); with no match the name comes back
        /// unchanged.
        /// </summary>
        private string RenameElement(string name)
        {
            bool flag = !(translationDirection == 0);
            if (!flag)
            {
                for (int i = 0; i < renameFrom.j(); i++)
                {
                    flag = !(b(name, renameFrom.c(i)) == 0);
                    if (!flag) return renameTo.c(i);
                }
            }
            return name;
        }

        /// <summary>
        /// With no open loops (loopPath.j() is 0) the path is just the name. With loops A then B
        /// recorded by lq, segment S gives "A/B/S".
        /// </summary>
        private void BuildPath(string name, dk path)
        {
            bool flag = !(loopPath.j() == 0);
            if (!flag)
            {
                path.d(name);
            }
            else
            {
                for (int i = 0; i < loopPath.j(); i++)
                {
                    path.P(loopPath.c(i));
                    path.P("/");
                }
                path.P(name);
            }
        }

        /// <summary>
        /// Throws 1000 when OUy.d reports the name empty, and 304 when OUy.M finds the file and
        /// overwrite is false. Any failure while building the xp stream is reported as 304 with the
        /// file name, and the original exception is not attached.
        /// </summary>
        private fs CreateOutputStream(string fileName)
        {
            fs stream;
            bool flag = !OUy.d(fileName);
            if (!flag)
            {
                throw new Mz(1000, "The file name can not be empty.");
            }
            flag = overwrite || !OUy.M(fileName);
            if (!flag)
            {
                throw new Mz(304, "File exists and overwrite is set to false.");
            }
            stream = null;
            try
            {
                stream = new xp(fileName);
            }
            catch (System.Exception)
            {
                throw new Mz(304, "Failed to create output stream for the file '" + fileName + "'.");
            }
            return stream;
        }

        /// <summary>
        /// When parser.j() and writer.h() are both true, writer.h(true) is set. Unless the
        /// delimiters are custom, the reader format's detected delimiters are copied into the
        /// writer format. The header's elements are written after writer.z("").
        /// </summary>
        private void OnInterchangeStart(OWN segment)
        {
            OUg detected;
            OUx format;
            bool flag = !parser.j() || !writer.h();
            if (!flag)
            {
                writer.h(true);
                flag = customDelimiters;
                if (!flag)
                {
                    detected = new OUg();
                    format = c();
                    format.P(detected);
                    format = writer.c();
                    format.lC(detected);
                }
            }
            writer.z("");
            this.WriteElements(segment);
        }

        /// <summary>
        /// The trailer segment is written only when includeFooters is true and translationDirection
        /// is 0. writer.xj() and I(false) run in every case.
        /// </summary>
        private void OnInterchangeEnd(OWN segment)
        {
            bool flag = !parser.j();
            if (!flag)
            {
                parser.w(false);
            }
            flag = !includeFooters || translationDirection != 0;
            if (!flag)
            {
                WriteSegment(segment, true);
            }
            writer.xj();
            writer.I(false);
        }

        private void OnGroupStart(OWN segment)
        {
            writer.z();
            this.WriteElements(segment);
        }

        private void OnGroupEnd(OWN segment)
        {
            // The double negation is true only when includeFooters is set and translationDirection
            // is 0.
            if (!(!includeFooters ? true : !(translationDirection == 0)))
            {
                WriteSegment(segment, true);
            }
            writer.xu();
        }

        /// <summary>
        /// The reader format fills header from the segment via NN, and its lD() value is passed to
        /// the writer format before writer.xp gets the header text.
        /// </summary>
        private void OnTransactionStart(OWN segment)
        {
            dk header = new dk();
            OUx readerFormat = c();
            OUx writerFormat = writer.c();
            readerFormat.NN(segment, header);
            writerFormat.ls(readerFormat.lD());
            writer.xp(header.h());
            this.WriteElements(segment);
        }

        private void OnTransactionEnd(OWN segment)
        {
            if (!(!includeFooters ? true : !(translationDirection == 0)))
            {
                WriteSegment(segment, true);
            }
            writer.xx();
        }

        private void OnLoopStart(string name)
        {
            writer.xu(name);
        }

        private void OnLoopEnd()
        {
            writer.xC();
        }

        private void OnSegment(OWN segment)
        {
            WriteSegment(segment, false);
        }

        /// <summary>
        /// isTrailer is true only for end segments written by the end handlers. The segment is
        /// skipped when its possibly renamed name is non-null and L(name) returns 0.
        /// </summary>
        private void WriteSegment(OWN segment, bool isTrailer)
        {
            string name = RenameElement(segment.R());
            dk path = new dk();
            bool flag = (System.Object)name == null || this.L(name) != 0;
            if (!flag) return;
            // In direction 0 the path is built from the original tag. If the name was renamed,
            // writer receives both the new and original names; otherwise it receives nulls.
            flag = !(translationDirection == 0);
            if (!flag)
            {
                BuildPath(segment.R(), path);
                flag = !(b(name, segment.R()) == 0);
                if (!flag)
                {
                    writer.R(path.h(), (string)null, (string)null, isTrailer);
                }
                else
                {
                    writer.R(path.h(), name, segment.R(), isTrailer);
                }
            }
            else
            {
                BuildPath(name, path);
                writer.R(path.h(), (string)null, (string)null, isTrailer);
            }
            this.WriteElements(segment);
            writer.xp();
        }

        /// <summary>
        /// Each element name goes through RenameElement. An element is written when the name is
        /// null or L(name) is non-zero, the same filter WriteSegment applies to whole segments.
        /// </summary>
        private void WriteElements(OWN segment)
        {
            try
            {
                for (int i = 0; i < segment.X(); i++)
                {
                    ORJ element = segment.u(i);
                    string name = RenameElement(element.a());
                    if ((System.Object)name == null || this.L(name) != 0)
                    {
                        writer.d(element, name);
                    }
                }
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// Interchange start: sets bit 1. When one side's format is the XML-type format (lU() 2)
        /// and the other is EDI-type (lU() 1), a setting is copied from the reader format to the
        /// writer format. eventSink is notified before anything is written.
        /// </summary>
        public void @if(OWN segment)
        {
            openStructures |= 1;
            OUx writerFormat = writer.c();
            OUx readerFormat = c();
            OUH xmlFormat;
            OUi ediFormat;
            dk info;
            bool flag = writerFormat.lU() != 2 || !(readerFormat.lU() == 1);
            if (!flag)
            {
                xmlFormat = (OUH)writerFormat;
                ediFormat = (OUi)readerFormat;
                xmlFormat.Q(ediFormat.lf());
            }
            else
            {
                flag = writerFormat.lU() != 1 || !(readerFormat.lU() == 2);
                if (!flag)
                {
                    ediFormat = (OUi)writerFormat;
                    xmlFormat = (OUH)readerFormat;
                    ediFormat.v(xmlFormat.n());
                }
            }
            info = new dk();
            readerFormat.Nq(segment, info);
            b(segment.w(), info.h(), parser.X());
            OnInterchangeStart(segment);
        }

        /// <summary>
        /// Interchange end: &amp;= -2 clears only bit 1, e.g. 7 becomes 6.
        /// </summary>
        public void ip(OWN segment)
        {
            openStructures &= -2;
            OUx readerFormat = c();
            this.L(segment.w(), readerFormat.lW(segment), parser.X());
            OnInterchangeEnd(segment);
        }

        /// <summary>
        /// Group start: sets bit 2, notifies eventSink through w, then writes the header.
        /// </summary>
        public void iZ(OWN segment)
        {
            openStructures |= 2;
            dk info = new dk();
            OUx readerFormat = c();
            readerFormat.Nm(segment, info);
            w(segment.w(), info.h(), parser.X());
            this.OnGroupStart(segment);
        }

        /// <summary>
        /// Group end: &amp;= -3 clears only bit 2. The control count from the first element is
        /// passed along with the event.
        /// </summary>
        public void lA(OWN segment)
        {
            openStructures &= -3;
            OUx readerFormat = c();
            this.k(segment.w(), readerFormat.lW(segment), this.GetControlCount(segment), parser.X());
            this.OnGroupEnd(segment);
        }

        /// <summary>
        /// Transaction start: sets bit 4. For UNH segments writer.g is cleared first, then given
        /// component t(3)'s P() from element 1. This happens only when there are at least 2
        /// elements and element 1's ma() is at least 4.
        /// </summary>
        public void lB(OWN segment)
        {
            openStructures |= 4;
            dk info = new dk();
            dk header = new dk();
            OUx readerFormat = c();
            ORJ element;
            ORA component;
            bool flag = !OUy.h(segment.w(), "UNH");
            if (!flag)
            {
                writer.g("");
                flag = segment.X() < 2;
                if (!flag)
                {
                    element = segment.u(1);
                    flag = element.ma() < 4;
                    if (!flag)
                    {
                        component = element.t(3);
                        writer.g(component.P());
                    }
                }
            }
            readerFormat.NT(segment, info);
            readerFormat.NN(segment, header);
            P(segment.w(), info.h(), header.h(), parser.X());
            this.OnTransactionStart(segment);
        }

        /// <summary>
        /// Transaction end: &amp;= -5 clears only bit 4.
        /// </summary>
        public void lN(OWN segment)
        {
            openStructures &= -5;
            OUx readerFormat = c();
            n(segment.w(), readerFormat.lW(segment), this.GetControlCount(segment), parser.X());
            OnTransactionEnd(segment);
        }

        /// <summary>
        /// The loop name is added to loopPath only after writer has opened the loop, so the loop's
        /// own name prefixes only the segments that follow.
        /// </summary>
        public void lq(string name)
        {
            yT(name);
            OnLoopStart(name);
            loopPath.d(name);
        }

        /// <summary>
        /// loopPath loses its entry after writer closes the loop, matching the order in lq.
        /// </summary>
        public void lJ()
        {
            Jh();
            OnLoopEnd();
            loopPath.c();
        }

        /// <summary>
        /// Plain segments: eventSink gets the tag, name, value and parser.X() text before the
        /// segment is written.
        /// </summary>
        public void lm(OWN segment)
        {
            X(segment.w(), segment.R(), segment.Q(), parser.X());
            OnSegment(segment);
        }

        public void lT(string value)
        {
        }

        public void li(OWN segment)
        {
        }

        /// <summary>
        /// When base.F has no schema for name, eventSink is asked through NA(name, F()) and the
        /// lookup is repeated. parser.S receives whatever the second lookup returns, which may
        /// still be null.
        /// </summary>
        public void NA(OUx format, string name)
        {
            OdU schema = base.F(name);
            if (schema == null)
            {
                this.NA(name, F());
                schema = base.F(name);
            }
            parser.S(schema);
        }

        /// <summary>
        /// With a stream set, each chunk is written with BZ and then Ns, and any failure becomes Mz
        /// 1000. Without a stream the bytes build up in outputData for h().
        /// </summary>
        public void FireOutput(byte[] data)
        {
            if (outputStream != null)
            {
                try
                {
                    outputStream.BZ(data);
                    outputStream.Ns();
                }
                catch (System.Exception)
                {
                    throw new Mz(1000, "Failed to write output data to output stream.");
                }
            }
            else outputData.e(data);
        }

        /// <summary>
        /// This and the methods below only forward to eventSink, and are silently dropped when no
        /// ONd owner was given.
        /// </summary>
        public override void FireError(int code, string description)
        {
            if (eventSink != null)
            {
                eventSink.V(code, description);
            }
        }

        public void NA(string name, string version)
        {
            if (eventSink != null)
            {
                eventSink.d(name, version);
            }
        }

        public override void B(int errorCode, string message, int segmentNumber, string segmentTag, string technicalErrorCode, string segmentErrorCode, string elementErrorCode, int elementPosition)
        {
            if (eventSink != null)
            {
                eventSink.A(errorCode, message, segmentNumber, segmentTag, technicalErrorCode, segmentErrorCode, elementErrorCode, elementPosition);
            }
        }

        /// <summary>
        /// Reported through the same eventSink.A as B, with "000" as the technical error code.
        /// </summary>
        public void FireWarning(int errorCode, string message, int segmentNumber, string segmentTag, string segmentErrorCode, string elementErrorCode, int elementPosition)
        {
            if (eventSink != null)
            {
                eventSink.A(errorCode, message, segmentNumber, segmentTag, "000", segmentErrorCode, elementErrorCode, elementPosition);
            }
        }

        public void b(string tag, string info, string raw)
        {
            if (eventSink != null)
            {
                eventSink.S(tag, info, raw);
            }
        }

        /// <summary>
        /// Raised by iZ for group start.
        /// </summary>
        public void w(string tag, string info, string raw)
        {
            if (eventSink != null)
            {
                eventSink.y(tag, info, raw);
            }
        }

        /// <summary>
        /// Raised by lB with the transaction info and header text.
        /// </summary>
        public void P(string tag, string info, string header, string raw)
        {
            if (eventSink != null)
            {
                eventSink.u(tag, info, header, raw);
            }
        }

        /// <summary>
        /// Raised by lq before the loop is opened on writer.
        /// </summary>
        public void yT(string name)
        {
            if (eventSink != null)
            {
                eventSink.M(name);
            }
        }

        /// <summary>
        /// Raised by lJ before the loop is closed on writer.
        /// </summary>
        public void Jh()
        {
            if (eventSink != null)
            {
                eventSink.c();
            }
        }

        /// <summary>
        /// Raised by lN with the transaction control count.
        /// </summary>
        public void n(string tag, string info, int count, string raw)
        {
            if (eventSink != null)
            {
                eventSink.k(tag, info, count, raw);
            }
        }

        /// <summary>
        /// Raised by lA with the group control count.
        /// </summary>
        public void k(string tag, string info, int count, string raw)
        {
            if (eventSink != null)
            {
                eventSink.J(tag, info, count, raw);
            }
        }

        /// <summary>
        /// Raised by ip for interchange end.
        /// </summary>
        public void L(string tag, string info, string raw)
        {
            if (eventSink != null)
            {
                eventSink.C(tag, info, raw);
            }
        }

        /// <summary>
        /// Raised by lm for each plain segment.
        /// </summary>
        public void X(string tag, string name, string value, string raw)
        {
            if (eventSink != null)
            {
                eventSink.d(tag, name, value, raw);
            }
        }
    }
}
