/*
 * Drives EDI translation. Input text from a stream, a file or a string is fed one character at a
 * time to the XtV parser. The parser calls back into this class through hp/hv, hX/hz, Rm/RL, RE/Rg
 * and Rq as it meets interchange, group, transaction, loop and segment boundaries. Each callback
 * updates the openStructures bit mask, raises the matching event through the optional XtN sink,
 * and passes the segment to the XuE writer, whose bytes come back through FireOutput.
 * PrepareTranslate must choose the handlers before any input is fed, and CheckComplete afterwards
 * rejects leftover or unclosed structures.
 */
using System;
namespace calvoTro {
    /// <summary>
    /// Translates EDI documents between the supported EDI standards and output formats.
    /// </summary>
    internal sealed class EdiTranslator : XuV, Xud, XuL {
        private bool overwrite;
        private int inputFormat;
        private int outputFormat;
        private bool includeFooters;
        /// <summary>
        /// Set through CloseStreamAfterTranslate. M still closes the stream whenever M opened the
        /// output file itself.
        /// </summary>
        private bool closeStreamAfterTranslate;
        private int currentIndex;
        private int standard;
        /// <summary>
        /// Passed to the writer unchanged in PrepareTranslate; Reset sets it to 3.
        /// </summary>
        private int translatorMode;
        /// <summary>
        /// Bit mask of open structures: 1 is the interchange, 2 the functional group and 4 the
        /// transaction set. Each start callback sets its bit and the matching end callback clears
        /// it. CheckComplete throws if any bit is still set once the input ends.
        /// </summary>
        private int openStructures;
        /// <summary>
        /// Becomes true once any delimiter is set through configuration. While it is true, hW and
        /// PrepareTranslate push the delimiters object into the handlers. ApplyStandardDelimiters
        /// clears it whenever it reloads the defaults.
        /// </summary>
        private bool customDelimiters;
        private bool useSchemaId;
        /// <summary>
        /// Set for the length of M, so that a nested call from an event handler fails in
        /// CheckNotBusy.
        /// </summary>
        private bool busy;
        private XtV parser;
        private XuE writer;
        private XtN events;
        private fg inputData = new fg();
        private fg inputFile = new fg();
        private fg outputData = new fg();
        private fg outputFile = new fg();
        private XHO delimiters = new XHO();
        private fg renamingRulesData = new fg();
        private fg encoding = new fg();
        private fg outputEncoding = new fg();
        private fg ixMetaXml = new fg();
        private fg gsMetaXml = new fg();
        private fg txMetaXml = new fg();
        private fg xmlNamespace = new fg();
        /// <summary>
        /// Names of the loops opened by RE, in nesting order. BuildPath joins them with "/" in
        /// front of element names.
        /// </summary>
        private fO loopPath = new fO();
        /// <summary>
        /// Parallel to renameTo: the entry at index X here is replaced by the entry at the same
        /// index of renameTo in RenameElement.
        /// </summary>
        private fO renameFrom = new fO();
        private fO renameTo = new fO();
        private fg scratch = new fg();
        private aB elementMap = new aB();
        private fO schemaNames = new fO();
        private fg pendingData = new fg();
        private pX inputStream = null;
        private pX outputStream = null;

        /// <summary>
        /// Initializes a new instance of the translator.
        /// </summary>
        public EdiTranslator(object notification, object obj) : base(obj) {
            // Only an XtN sink is kept. Any other object leaves events null, and every event
            // method below then does nothing.
            if ((notification != null) && (notification is XtN)) {
                this.events = (XtN)notification;
            }
            // The parser gets this instance both in its constructor and through gK, so that its
            // callbacks and handler requests reach this translator.
            parser = new XtV(this);
            parser.gK(this);
            writer = new XuE(this, new object());
            closeStreamAfterTranslate = true;
            includeFooters = true;
            encoding.N("ASCII");
            xmlNamespace.N("http://www.nsoftware.com");
            // Fills the delimiters for standard 0, the default. Reset sets standard back to 0 but
            // does not reload any delimiter values.
            ApplyStandardDelimiters();
            Reset();
        }

        /// <summary>
        /// Restores the default state of the translator.
        /// </summary>
        private void Reset() {
            // Clears formats, input and output sources, stream references, rename and loop lists
            // and structure tracking, and resets the parser and writer. Delimiter values,
            // encodings, metadata XML, namespace, includeFooters and closeStreamAfterTranslate are
            // not touched here.
            overwrite = false;
            inputFormat = 0;
            outputFormat = 0;
            
            inputData.I();
            inputFile.I();
            outputData.I();
            outputFile.I();

            // The references are dropped, not closed.
            inputStream = null;
            outputStream = null;
            
            currentIndex = -1;
            standard = 0;
            translatorMode = 3;
            openStructures = 0;
            customDelimiters = false; 
            useSchemaId = false;
            busy = false;
            
            loopPath.V();
            renameFrom.V();
            renameTo.V();
            schemaNames.V();

            parser.r();
            writer.P();
            elementMap.Clear();
            pendingData.I();
        }

        /// <summary>
        /// Filename to read input from.
        /// </summary>
        public void Q(string value) {
            // A non-empty file name makes M read from this file, unless inputStream is non-null,
            // which takes precedence.
            inputFile.N(value);
        }

        /// <summary>
        /// Returns the translated output data.
        /// </summary>
        public string e() {
            // Filled only when no output stream was in use during M. Otherwise FireOutput sends
            // the bytes to the stream instead.
            return outputData.e();
        }

        /// <summary>
        /// The character encoding of the input stream or input file.
        /// </summary>
        public string I() {
            return encoding.e();
        }
        
        /// <summary>
        /// The character encoding of the input stream or input file.
        /// </summary>
        public void l(string value) {
            encoding.N(value);
        }

        /// <summary>
        /// The character encoding of the output.
        /// </summary>
        public string a() {
            return outputEncoding.e();
        }
        
        /// <summary>
        /// The character encoding of the output.
        /// </summary>
        public void e(string value) {
            outputEncoding.N(value);
        }

        /// <summary>
        ///	Returns the EDI standard in use.
        /// </summary>
        public int Y() {
            return standard;
        }

        /// <summary>
        ///	Sets the EDI standard in use.
        /// </summary>
        public void a(int value) {
            // Defaults are reloaded only on a real change, so setting the same standard again
            // keeps custom delimiters. A change discards them, because ApplyStandardDelimiters
            // clears customDelimiters.
            if (standard != value) {
                standard = value;
                ApplyStandardDelimiters();
            }
        }

        /// <summary>
        ///	Sets the input format.
        /// </summary>
        public void r(int value) {
            inputFormat = value;
        }

        /// <summary>
        /// Sets the document format and prepares the handler for it.
        /// </summary>
        public override void hW(int value) {
            // Maps the document format to a standard: 0 gives 1, 1 gives 0 and 3 gives 2. Any
            // other value, such as 2, keeps the current standard. For example, with standard 1,
            // hW(0) maps back to 1, so a() sees no change and custom delimiters survive.
            int standardValue = standard;
            switch (value) {
                case 0:
                    standardValue = 1;
                    break;
                case 1:
                    standardValue = 0;
                    break;
                case 3:
                    standardValue = 2;
                    break;
            }
            a(standardValue);
            base.hW(value);
            
            XHd errorHandler = base.M();
            XHB xhb;
            
            // A handler of kind 2 is cast to XHB and receives the IX, GS and TX metadata XML and
            // base.F(). Handlers of other kinds get none of these.
            if (errorHandler.Ry() == 2) {
                xhb = (XHB)errorHandler;
                xhb.c(ixMetaXml.e());
                xhb.O(gsMetaXml.e());
                xhb.F(txMetaXml.e());
                xhb.S(base.F());
            }

            // Configured delimiters are handed over only when customDelimiters is set; otherwise
            // the handler keeps its own values.
            if (customDelimiters) {
                errorHandler.Ro(delimiters);
            }

            // The parser reads through whichever handler base.M() now returns.
            parser.gD(errorHandler);
        }

        /// <summary>
        ///	Translates the input EDI to the specified format.
        /// </summary>
        public void M() {
            // The order matters. The busy check comes first. ResetState then clears the parser,
            // the writer and the structure mask, and PrepareTranslate picks the handlers before
            // any input is read.
            CheckNotBusy();
            ResetState();
            PrepareTranslate();

            // Cleared even when a stream will receive the output, so e() never returns data from
            // an earlier run.
            outputData.I();
            busy = true;

            bool closeStream = closeStreamAfterTranslate;

            try {
                // A file is opened only when no output stream is set and a file name exists.
                // Because this method created that stream, closeStream is forced to true so the
                // stream is closed at the end.
                if (outputStream == null && !XHJ.G(outputFile.e())) {
                    closeStream = true;
                    outputStream = OpenOutputFile(outputFile.e());
                }
            
                // Input precedence: an input stream first, then a non-empty input file name, then
                // the inputData string.
                if (this.inputStream != null) {
                    TranslateStream(this.inputStream);
                }
                else {
                    if (!XHJ.G(inputFile.e())) {
                        TranslateFile(inputFile.e());
                    }
                    else {
                        TranslateString(inputData.e());
                    }
                }

                // Reached only when reading did not throw, so a parse failure reports its own
                // error rather than an incompleteness error.
                CheckComplete();
            } finally {
                // Cleared in finally, so an exception does not leave the translator busy for good.
                busy = false;

                if (closeStream && outputStream != null)
                {
                    // An IOException while closing is ignored and leaves outputStream set. A
                    // successful close drops the reference, so the next run opens the file again.
                    try
                    {
                        outputStream.ED();
                        outputStream = null;
                    }
                    catch (System.IO.IOException)
                    { }
                }
            }
        }

        /// <summary>
        ///	Resets the translator.
        /// </summary>
        public void O() {
            // Unlike Reset alone, this also clears the three metadata XML values and restores the
            // default namespace.
            ixMetaXml.I();
            gsMetaXml.I();
            txMetaXml.I();
            xmlNamespace.N("http://www.nsoftware.com");
            Reset();
        }

        /// <summary>
        /// Configures the component with the specified setting.
        /// </summary>
        /// <param name="configurationString">Setting to configure.</param>
        public override void hA(string configurationString) {
            // Each setting reaches both this instance and the writer, so options apply on both the
            // reading and the writing side.
            base.hA(configurationString);
            writer.hA(configurationString);
        }

        public override void hB(XfH err) {
            // Errors are recorded on both this instance and the writer.
            base.hB(err);
            writer.hB(err);
        }

        public override void hy(pX errBytes) {
            base.hy(errBytes);
            // The writer receives the result of S(), not errBytes itself.
            writer.hB(S());
        }

        /// <summary>
        /// Sets or returns the value of the corresponding config setting.
        /// </summary>
        protected internal override string z(VY context) {
            // Each setting name is matched with context.O. When context.I() is true the call is a
            // read and returns the current value as text. Otherwise the new value is taken as a
            // string (T), a bool (G) or an int (r). Writes handled here end by returning the empty
            // string.
            if (context.O("Encoding")) {
                if (context.I()) return I();
                l(context.T());
            }
            if (context.O("OutputEncoding")) {
                if (context.I()) return a();
                e(context.T());
            }
            else if (context.O("CrossFieldValidationEnabled")) {
                // Cross-field validation is one setting shared by the parser and the writer; a
                // read reports the parser's value.
                if (context.I()) return "" + parser.e();
                parser.gt(context.G());
                writer.a(context.G());
            }
            else if (context.O("RenamingRulesData")) {
                if (context.I()) return renamingRulesData.e();
                renamingRulesData.N(context.T());
            }
            else if (context.O("CloseStreamAfterTranslate")) {
                if (context.I()) return "" + closeStreamAfterTranslate;
                closeStreamAfterTranslate = context.G();
            }
            else if (context.O("ComponentType")) {
                // The component type is the standard, so setting it reloads the default delimiters
                // when the value changes.
                if (context.I()) return "" + Y();
                a(context.r());
            }
            else if (context.O("IXMetaXML")) {
                if (context.I()) return ixMetaXml.e();
                ixMetaXml.N(context.T());
            }
            else if (context.O("GSMetaXML")) {
                if (context.I()) return gsMetaXml.e();
                gsMetaXml.N(context.T());
            }
            else if (context.O("TXMetaXML")) {
                if (context.I()) return txMetaXml.e();
                txMetaXml.N(context.T());
            }
            else if (context.O("XsdLoopIdentifier") || context.O("XsdRootElement") || context.O("SchemaDictionaryFile") || context.O("UseXMLComments") || context.O("JsonUseId")) {
                // These settings are applied to the writer first and then handled by the base
                // class, whose result is returned.
                writer.z(context);
                return base.z(context);
            }
            else if (context.O("IncludeFooters")) {
                if (context.I()) return "" + includeFooters;
                includeFooters = context.G();
            }
            else if (context.O("AllowShortISA")) {
                if (context.I()) return "" + parser.b();
                parser.gJ(context.G());
            }
            else if (context.O("AllowTrailingSeparator")) {
                if (context.I()) return "" + parser.T();
                parser.gn(context.G());
            }
            else if (context.O("EDIStandardVersion") && context.I()) {
                return base.c();
            }
            else if (context.O("ElementDelimiter")) {
                // Each delimiter setter marks the delimiters as custom. This stops
                // WriteInterchangeStart from passing a fresh XHO between the handlers and makes
                // PrepareTranslate give the delimiters to the writer. Element, component and
                // release values are read with N(context); segment and repetition values are read
                // with O(context, true).
                if (context.I()) return "" + delimiters.r();
                delimiters.r(this.N(context));
                customDelimiters = true;
            }
            else if (context.O("SegmentDelimiter")) {
                if (context.I()) return "" + delimiters.G();
                delimiters.G(this.O(context, true));
                customDelimiters = true;
            }
            else if (context.O("ComponentDelimiter")) {
                if (context.I()) return "" + delimiters.P();
                delimiters.P(this.N(context));
                customDelimiters = true;
            }
            else if (context.O("ReleaseChar")) {
                if (context.I()) return "" + delimiters.N();
                delimiters.N(this.N(context));
                customDelimiters = true;
            }
            else if (context.O("RepetitionChar")) {
                if (context.I()) return "" + delimiters.M();
                delimiters.M(this.O(context, true));
                customDelimiters = true;
            }
            else if (context.O("IncludeUNA") || context.O("IncludeEmptyElements")) {
                // These settings are handled only by the writer, and its result is returned
                // directly.
                return writer.z(context);
            }
            else if (context.O("Namespace")) {
                if (context.I()) return xmlNamespace.e();
                xmlNamespace.N(context.T());
            }
            else if (context.O("UseSchemaId")) {
                if (context.I()) return "" + useSchemaId;
                useSchemaId = context.G();
            }
            else return base.z(context);
            return "";
        }

        /// <summary>
        ///	Loads the default delimiters of the selected EDI standard.
        /// </summary>
        private void ApplyStandardDelimiters() {
            // Cleared first because the values loaded here are a standard's defaults. A standard
            // other than 0, 1 or 2 leaves the delimiter values as they were.
            customDelimiters = false;

            if (standard == 0) {
                XHR X12Rules = new XHR();
                X12Rules.Rt(delimiters);
            }
            else if (standard == 1) {
                Xaa EdiFactRules = new Xaa();
                EdiFactRules.Rt(delimiters);
            }
            else if (standard == 2) {
                Xat TradacomsRules = new Xat();
                TradacomsRules.Rt(delimiters);
            }
        }
        
        /// <summary>
        ///	Returns the first element of the segment as a number.
        /// </summary>
        private int GetFirstElementValue(Xwa segment) {
            // Reads element 0 and converts its text with XHJ.l. The result is the number passed
            // with the group and transaction end events.
            Xug numval = segment.V(0);
            return XHJ.l(numval.I());
        }

        /// <summary>
        ///	Throws if a translation is already running.
        /// </summary>
        private void CheckNotBusy() {
            if (busy == true) {
                throw new VC(1100, "Component is busy.");
            }
        }

        /// <summary>
        ///	Translates the input text.
        /// </summary>
        private void TranslateString(string inData) {
            int i;
            
            for (i = 0; i < inData.Length; i++) {
                // Every character goes to gi, and then O is called once, as the stream and file
                // paths also do after their last chunk.
                parser.gi(inData[i]);
            }
            parser.O();
        }

        /// <summary>
        /// Processes an input stream.
        /// </summary>
        private void TranslateStream(pX stmIn) {
            System.IO.StreamReader reader = null;  
            try {
             
                // The configured input encoding decodes the stream, which is read in chunks of up
                // to 10000 characters.
                reader = new System.IO.StreamReader((System.IO.Stream)stmIn, System.Text.Encoding.GetEncoding(encoding.e()));

                char[] cbuf = new char[10000];
                int charsRead;
                int i = 0;
                
                while ((charsRead = reader.Read(cbuf, 0, cbuf.Length)) > 0)
                {
                    for (i = 0; i < charsRead; i++) parser.gi(cbuf[i]);
                    // Ut is called once per chunk, not once per character.
                    Ut();
                }

                parser.O();
            }
            catch (System.IO.IOException e) {
                throw new VC(e, 303, VC.Q(e));
            }
        }

        /// <summary>
        ///	Reads and processes the input file.
        /// </summary>
        private void TranslateFile(string filename) {
            System.IO.TextReader inData = null;
            try {
                // The file is opened through St.v with the input encoding and read in
                // 10000-character chunks like the stream path. It is closed in finally even when
                // parsing throws, and an error on close is ignored.
                inData = St.v(new LN(filename), encoding.e());
                char[] sourceBuff = new char[10000];
                int charsRead;
                int i = 0;
                
                while ((charsRead = inData.Read(sourceBuff, 0, sourceBuff.Length)) > 0)
                {
                    for (i = 0; i < charsRead; i++) parser.gi(sourceBuff[i]);
                }
                parser.O();
            }
            catch (System.IO.IOException e) {
                // IO failures become error 303, carrying the underlying message.
                throw new VC(e, 303, "Could not parse EDI file: " + VC.Q(e));
            }
            finally {
                if (inData != null) try {inData.Close();inData = null;} catch (System.IO.IOException) {}
            }
        }

        /// <summary>
        ///	Checks that the document was complete.
        /// </summary>
        private void CheckComplete() {
            fg sQueueTest = new fg();
            // Whatever the parser still holds after O is trimmed. Any non-whitespace left over
            // means a segment was started but not finished.
            sQueueTest.N(parser.l().Trim());
            if (sQueueTest.a() > 0) {
                throw new VC(1014, "Document contains incomplete segments.");
            }
            // The innermost open structure is reported first. For example, with bits 1 and 2 set
            // (value 3), bit 4 is clear, so the open functional group error is thrown.
            if ((openStructures & 4) != 0) {
                throw new VC(1015, "Document contains an open transaction set.");
            }
            if ((openStructures & 2) != 0) {
                throw new VC(1015, "Document contains an open functional group.");
            }
            if ((openStructures & 1) != 0) {
                throw new VC(1015, "Document contains an open interchange.");
            }
        }

        /// <summary>
        ///	Prepares the writer prior to translation.
        /// </summary>
        private void PrepareTranslate() {
            // The writer uses outputEncoding when it is non-empty, otherwise the input encoding.
            writer.b((outputEncoding.a() > 0)?(a()):(I()));
            writer.k(T());
            if ((inputFormat == 2) || (outputFormat == 2)) {
                throw new VC(1105, "JSON support is not yet implemented.");
            }
            // For each standard, inputFormat 0 reads with that standard's handler and writes with
            // handler 2, an XHB given the standard's code and the namespace. inputFormat 1
            // reverses this: it reads with handler 2 and writes the standard. The values passed to
            // hW map back to the current standard (standard 0 uses 1, standard 1 uses 0, standard
            // 2 uses 3, and 2 keeps it), so a() sees no change and custom delimiters survive.
            // Other inputFormat values leave the handlers unchanged.
            if (standard == 0) {
                if (inputFormat == 0) {
                    hW(1);
                    writer.hW(2);
                    XHB nameSpace = (XHB)((XuV)writer).M();
                    nameSpace.Y(1);
                    nameSpace.S(xmlNamespace.e());
                }
                else if (inputFormat == 1) {
                    hW(2);
                    writer.hW(1);
                }
            }
            else if (standard == 1) {
                if (inputFormat == 0) {
                    hW(0);
                    writer.hW(2);
                    XHB nameSpace = (XHB)((XuV)writer).M();
                    nameSpace.Y(0);
                    nameSpace.S(xmlNamespace.e());
                }
                else if (inputFormat == 1) {
                    hW(2);
                    writer.hW(0);
                }
            }
            else if (standard == 2) {
                if (inputFormat == 0) {
                    hW(3);
                    writer.hW(2);
                    XHB nameSpace = (XHB)((XuV)writer).M();
                    nameSpace.Y(3);
                    nameSpace.S(xmlNamespace.e());
                }
                else if (inputFormat == 1) {
                    hW(2);
                    writer.hW(3);
                }
            }
            // Custom delimiters reach the writer only here; otherwise the writer handler keeps its
            // own values.
            if (customDelimiters == true) {
                writer.x(delimiters);
            }

            writer.x(translatorMode);
            writer.EG(useSchemaId);
            writer.l(base.O());
        }

        /// <summary>
        ///	Resets the parser and writer state.
        /// </summary>
        private void ResetState() {
            // Clears the parser, the writer and the structure mask before a run, so flags from an
            // earlier run cannot trigger CheckComplete.
            parser.r();
            writer.P();
            busy = false;
            openStructures = 0;
        }

        private string RenameElement(string elemName) {
            int X;
            if (inputFormat == 0) {
                // Applies only when inputFormat is 0, and the first match with k equal to 0 wins.
                // For example, with renameFrom [A, B] and renameTo [X, Y], "B" becomes "Y" and "C"
                // stays "C".
                for (X = 0; X < renameFrom.w(); X++) {
                    if (k(elemName, renameFrom.x(X)) == 0) return renameTo.x(X);
                }
            }
            return elemName;
        }

        private void BuildPath(string name, fg out_Renamed) {
            int idx;
            // With loopPath [L1, L2] and name "N", the result is "L1/L2/N". The holder is appended
            // to, so callers pass a new fg each time.
            if (loopPath.w() == 0) {
                out_Renamed.N(name);
            }
            else {
                for (idx = 0; idx < loopPath.w(); idx++) {
                    out_Renamed.b(loopPath.x(idx));
                    out_Renamed.b("/");
                }
                out_Renamed.b(name);
            }
        }

        private pX OpenOutputFile(string dest) {
            pX output;
            // XHJ.G serves as the empty-name test here. An existing file is refused unless
            // overwrite is true, and Reset sets overwrite to false.
            if (XHJ.G(dest)) {
                throw new VC(1000, "The file name can not be empty.");
            }
            else if (overwrite == false && XHJ.Gh(dest)) {
                throw new VC(304, "File exists and overwrite is set to false.");
            }

            output = null;
            try {
                output = new Li(dest);
            } catch (Exception) {
                // Any exception while creating Li becomes error 304 naming the file.
                throw new VC(304, "Failed to create output stream for the file '" + dest + "'.");
            }
            return output;
        }

        private void WriteInterchangeStart(Xwa segment) {
            XHO nameSpace;
            XHd nameSpaceObject;
            // The writer gets Z(true) only when both parser.x() and writer.w() hold. If no
            // delimiters are custom, a fresh XHO is passed to the reader handler's O and then to
            // the writer handler's Ro, so both handlers are given the same object.
            if ((parser.x()) && (writer.w())) {
                writer.Z(true);
                if (!customDelimiters) {
                    nameSpace = new XHO();
                    nameSpaceObject = base.M();
                    nameSpaceObject.O(nameSpace);
                    nameSpaceObject = ((XuV)writer).M();
                    nameSpaceObject.Ro(nameSpace);
                }
            }

            writer.EH("");
            WriteElements(segment);
        }

        private void WriteInterchangeEnd(Xwa transact) {

            // Calls gg(false) on the parser only while parser.x() is true.
            if (parser.x()) {
                parser.gg(false);
            }

            // The trailer is written as a full control element, with forceControl true, only when
            // footers are wanted and the input is EDI (inputFormat 0). Group and transaction ends
            // follow the same rule.
            if ((includeFooters == true) && (inputFormat == 0)) {
                WriteElement(transact, true);
            }
            writer.qc();
            writer.Ea(false);
        }

        private void WriteGroupStart(Xwa functionalGroup) {
            writer.Z();
            WriteElements(functionalGroup);
        }

        private void WriteGroupEnd(Xwa functionalGroup) {
            if ((includeFooters == true) && (inputFormat == 0)) {
                WriteElement(functionalGroup, true);
            }
            writer.qj();
        }

        private void WriteTransactionStart(Xwa interchange) {
            fg generatorStatus = new fg();
            XHd transInfo = base.M();
            XHd groupInfo = ((XuV)writer).M();
            
            // EE fills generatorStatus from the segment. The writer's handler receives the reader
            // handler's RA value before writer.EO gets the status text.
            transInfo.EE(interchange, generatorStatus);
            groupInfo.RD(transInfo.RA());
            writer.EO(generatorStatus.e());
            WriteElements(interchange);
        }

        private void WriteTransactionEnd(Xwa interchange) {
            if ((includeFooters == true) && (inputFormat == 0)) {
                WriteElement(interchange, true);
            }
            writer.qd();
        }

        private void WriteLoopStart(string inSep) {
            writer.Ec(inSep);
        }

        private void WriteLoopEnd() {
            writer.qu();
        }

        private void WriteSegment(Xwa element) {
            WriteElement(element, false);
        }

        private void WriteElement(Xwa element, bool forceControl) {
            // The name is renamed first. When base.l gives 0 for the new name, the whole element,
            // including all its items, is skipped.
            string newName = RenameElement(element.F());
            fg holder = new fg();

            if ((newName != null) && (base.l(newName) == 0)) {
                return;
            }
            
            // When reading EDI, the path uses the original name, and if a rename applied, both
            // names go to the writer. Otherwise the path uses the renamed name only.
            if (inputFormat == 0) {
                BuildPath(element.F(), holder);
                if (k(newName, element.F()) == 0) {
                    writer.d(holder.e(), null, null, forceControl);
                }
                else {
                    writer.d(holder.e(), newName, element.F(), forceControl);
                }
            }
            else {
                BuildPath(newName, holder);
                writer.d(holder.e(), null, null, forceControl);
            }
            // The items are written before qF, so they fall inside the element opened by writer.d.
            WriteElements(element);
            writer.qF();
        }

        private void WriteElements(Xwa element) {
            Xug item;
            string newName;

            try {
                int X = 0;
                // Each item is renamed and written unless base.l gives 0 for the new name. An
                // exception from any item ends the loop without being passed on, so later items
                // are not written.
                while (X < element.N()) {
                    item = element.V(X);
                    newName = RenameElement(item.e());
                    if ((newName == null) || (base.l(newName) != 0)) {
                        writer.l(item, newName);
                    }
                    X++;
                }
            } catch (Exception) { }
        }

        public void hp(Xwa segment) {
            // The interchange bit is set before any events are raised, so CheckComplete sees it
            // even if a handler throws.
            openStructures |= 1;
            XHd writerHandler = ((XuV)writer).M();
            XHd readerHandler = base.M();
            XHB header;
            XHR x12Handler;
            // With a writer handler of kind 2 and a reader of kind 1, the XHB receives the XHR's S
            // value. In the reverse case the XHR receives the XHB's H value. Other combinations
            // pass nothing.
            if (writerHandler.Ry() == 2 && readerHandler.Ry() == 1) {
                header = (XHB)writerHandler;
                x12Handler = (XHR)readerHandler;
                header.a(x12Handler.S());
            }
            else if (writerHandler.Ry() == 1 && readerHandler.Ry() == 2) {
                x12Handler = (XHR)writerHandler;
                header = (XHB)readerHandler;
                x12Handler.Rf(header.H());
            }
            fg info = new fg();
            readerHandler.Eq(segment, info);
            // Raises the interchange start event with the segment's c() value, the text filled by
            // Eq and the parser's l() value, then writes the segment.
            l(segment.c(), info.e(), parser.l());
            WriteInterchangeStart(segment);
        }

        public void hv(Xwa segment) {
            // Clearing bit 1 leaves the group and transaction bits as they are.
            openStructures &= ~1;
            XHd handler = base.M();
            I(segment.c(), handler.Ry(segment), parser.l());
            WriteInterchangeEnd(segment);
        }

        public void hX(Xwa segment) {
            openStructures |= 2;
            fg info = new fg();
            XHd handler = base.M();
            handler.EU(segment, info);
            e(segment.c(), info.e(), parser.l());
            WriteGroupStart(segment);
        }

        public void hz(Xwa segment) {
            openStructures &= ~2;
            XHd handler = base.M();
            // Raises the group end event, with the number from GetFirstElementValue, before the
            // footer is written.
            T(segment.c(), handler.Ry(segment), GetFirstElementValue(segment), parser.l());
            WriteGroupEnd(segment);
        }

        public void Rm(Xwa segment) {
            openStructures |= 4;
            fg typeInfo = new fg();
            fg controlInfo = new fg();
            XHd handler = base.M();
            Xug element;
            XuY component;
            // For a segment whose c() value is "UNH", writer.O is first cleared. When the segment
            // has at least two elements and element 1 has at least four components, it is set to
            // component 3. For example, an element 1 with three components leaves it empty.
            if (XHJ.S(segment.c(), "UNH")) {
                writer.O("");
                if (segment.N() >= 2) {
                    element = segment.V(1);
                    if (element.Kg() >= 4) {
                        component = element.O(3);
                        writer.O(component.l());
                    }
                }
            }
            // EC fills the type text and EE the control text, both of which go into the
            // transaction start event.
            handler.EC(segment, typeInfo);
            handler.EE(segment, controlInfo);
            e(segment.c(), typeInfo.e(), controlInfo.e(), parser.l());
            WriteTransactionStart(segment);
        }

        public void RL(Xwa segment) {
            openStructures &= ~4;
            XHd handler = base.M();
            // Raises the transaction end event, with the number from GetFirstElementValue, before
            // the footer is written.
            l(segment.c(), handler.Ry(segment), GetFirstElementValue(segment), parser.l());
            WriteTransactionEnd(segment);
        }

        public void RE(string name) {
            // Event first, then the writer, and only then is the name added to loopPath, so
            // segments inside the loop get it in their path but the loop start itself does not.
            la(name);
            WriteLoopStart(name);
            loopPath.b(name);
        }

        public void Rg() {
            // The end event and the writer come before loopPath.l() is called.
            lg();
            WriteLoopEnd();
            loopPath.l();
        }

        public void Rq(Xwa segment) {
            // Each plain segment raises its event with the parser's l() value and is then written
            // as a non-control element.
            a(segment.c(), segment.F(), segment.Q(), parser.l());
            WriteSegment(segment);
        }

        public void RU(string value) {
        }

        public void RC(Xwa segment) {
        }

        /// <summary>
        ///	Loads the schema for the named document, requesting it through an event when it is not loaded yet.
        /// </summary>
        public void Em(XHd data, string name) {
            // When no rules are loaded for the name, the Em event asks the sink for them with
            // base.c() as the version, and the lookup is tried once more. parser.go receives the
            // result even if it is still null.
            Xaf rules = base.T(name);
            if (rules == null) {
                this.Em(name, base.c());
                rules = base.T(name);
            }
            parser.go(rules);
        }
        
        /// <summary>
        ///	Writes translated output to the output stream, or collects it when no stream is set.
        /// </summary>
        public void FireOutput(byte[] text) {
            // With an output stream set, each chunk is written with LX followed by Eo, and any
            // failure becomes error 1000. Without one, the bytes are added to outputData.
            if (outputStream != null)
            try {
                outputStream.LX(text);
                outputStream.Eo();
            } catch (Exception) {
                throw new VC(1000, "Failed to write output data to output stream.");
            } else outputData.Y(text);
        }

        public override void FireError(int ErrorCode, string message) {
            
            // With no sink, errors are dropped here without being reported.
            if (events != null) {
                events.Q(ErrorCode, message);
            }
        }

        public void Em(string name, string version) {
            if (events != null) {
                events.l(name, version);
            }
        }

        public override void L(int ErrorCode, string description, int SegmentCount, string SegmentName, string ElementName, string Line, string Element, int Attempt) {

            if (events != null) {
                events.x(ErrorCode, description, SegmentCount, SegmentName, ElementName, Line, Element, Attempt);
            }
        }

        public void FireWarning(int ErrorCode, string description, int SegmentCount, string SegmentName, string ElementName, string Line, int Attempt) {
            if (events != null) {
                // Passes the fixed text "000" in the fifth position, followed by ElementName and
                // Line, to the same x overload that L uses.
                events.x(ErrorCode, description, SegmentCount, SegmentName, "000", ElementName, Line, Attempt);
            }
        }

        public void l(string name, string sender, string receiver) {
            // This and the following forwarders hand their arguments to the XtN sink unchanged and
            // do nothing when no sink was given.
            if (events != null) {
                events.x(name, sender, receiver);
            }
        }

        public void e(string afterPrefix, string beforePrefix, string infoPrefix) {
            if (events != null) {
                events.m(afterPrefix, beforePrefix, infoPrefix);
            }
        }

        public void e(string afterPrefix, string beforePrefix, string headerPrefix, string footer) {
            if (events != null) {
                events.o(afterPrefix, beforePrefix, headerPrefix, footer);
            }
        }

        public void la(string a) {
            if (events != null) {
                events.L(a);
            }
        }
        
        public void lg() {
            if (events != null) {
                events.y();
            }
        }

        public void l(string grp, string beforePrefix, int indent, string configPrefix) {
            if (events != null) {
                events.U(grp, beforePrefix, indent, configPrefix);
            }
        }

        public void T(string type, string beforeInfix, int indent, string afterInfix) {
            if (events != null) {
                events.p(type, beforeInfix, indent, afterInfix);
            }
        }

        public void I(string v0, string v1, string v2) {
            if (events != null) {
                events.c(v0, v1, v2);
            }
        }

        public void a(string inData, string elemName, string outData, string outProp) {
            if (events != null) {
                events.q(inData, elemName, outData, outProp);
            }
        }
    }
}
