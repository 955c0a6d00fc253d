/*
 * Connects the parser to an optional listener and adds a streaming JSON writer. Parsing (iM) reads
 * from a supplied stream, a file or the in-memory input string, feeding the parser in chunks. The
 * writing methods each map a call to a token type and pass it to WriteToken. WriteToken checks the
 * token against the state stack, adds commas and optional indentation, and sends the text to an
 * output stream, a file or an in-memory buffer. Output opens on the first token written at root
 * state 0 and ends when the state reaches 4. Parser callbacks go to the listener when one is set,
 * and Ys reads and sets named configuration values.
 */
using System;
using System.Text;
using System.IO;
using ipworks;
using ipworks.system;

namespace ipw240T
{
	#pragma warning disable
	
	internal sealed class UHb : UYo, Ujj
	{
		// Constructors
		public UHb(object listener, object component)
			: base(component) // UXy
		{
			// If the listener does not implement Ujo, events stays null and every Fire forwarder
			// below does nothing.
			if (listener is Ujo) {
				events = (Ujo)listener;
			}
			// The parser has to exist before iB runs, because iB resets it.
			this.parser = new UHH(this, wgj);
		
			wgd.V("UTF-8");
			// The reset runs during construction, and an XUZ it raises is swallowed so
			// construction still completes.
			try {
				iB();
			} catch (XUZ) { }
		}

		// Methods
		public bool i() {
			return parser.N();
		}

		public void b(bool value) {
			parser.U(value);
		}

        public string h() {
            return inputData;
        }

        /// <summary>
        /// Input text used by iM only when neither an input stream nor an input file name is set.
        /// </summary>
        public void g(string value) {
            inputData = value;
        }

        public string U() {
            return outputData.ToString();
        }

        /// <summary>
        /// Replaces the whole output buffer with the given text.
        /// </summary>
        public void F(string value) {
            outputData = new StringBuilder();
            outputData.Append(value);
        }

        public string o() {
            return inputFile;
        }

        public void S(string value) {
            inputFile = value;
        }

        public string y() {
            return outputFile;
        }

        /// <summary>
        /// When this name is non-empty, BeginOutput opens this file in place of any stream set
        /// through bQ.
        /// </summary>
        public void h(string value) {
            outputFile = value;
        }

        public bool p() {
            return firstOption;
        }

        public void r(bool value) {
            firstOption = value;
        }

	    public bool J() {
	        return secondOption;
	    }

        public void x(bool value) {
	        secondOption = value;
        }

        public XXw F() {
            return parser.yL();
        }

	    public string d() {
		    return parser.yt();
	    }

	    /// <summary>
	    /// Nothing is stored: the value is rejected with 702 unless XUq.WW accepts it.
	    /// </summary>
	    public void C(string value) {
		    if (!XUq.WW(value)) {
			    throw new XUZ(702, "Not yet implemented.");
			}
	    }

	    public UHN V() {
            return parser.ufo;
	    }

	    public int l() {
		    return parser.ys();
	    }

        public string q() {
            return xPath;
        }

        public void i(string value) {
            xPath = value;
        }

        public string z() {
            return parser.yD();
        }

        public string iR() {
            return parser.yJ();
        }

        public void A(string value) {
            parser.eS(value);
        }

        public string ii() {
            return parser.yf();
        }

        public string iW() {
            return parser.yN();
        }

        public void K(string value) {
            if (!XUq.WW(value)) {
                throw new XUZ(702, "Not yet implemented.");
            }
        }

        public int @in() {
            return parser.x();
        }

        public void V(int value) {
            parser.m(value);
        }

		/// <summary>
		/// Resets the inputs, outputs and options, the parser and the writer stack; prettyPrint,
		/// the stream references and the close settings are left as they are.
		/// </summary>
		public void iB() {
			xPath = "";
			inputData = "";
			outputData = new StringBuilder();
			inputFile = "";
			outputFile = "";
			firstOption = false;
			secondOption = true;
			closeInput = false;
			closeOutput = false;
			parser.g();
			// Emptying the stack returns the writer to root state 0, so a new document can be
			// started.
			stateStack.Clear();
		}

        public void iM() {
            // A non-zero parser.E() together with i() true is rejected with 202 before any input
            // is opened.
            if (parser.E() != 0 && i()) throw new XUZ(202, "When InputFormat is not SINGLE(0), BuildDOM should be set to false.");
            // A stream or a non-empty file name takes priority over inputData.
            if (inputStream != null || N(inputFile) > 0) {
                try {
                    try {
                        parser.g();
                        // A file name wins over a stream set by bg and replaces it; a stream
                        // opened here is always closed afterwards, while a caller's stream is
                        // closed only when CloseInputStreamAfterProcess is on.
                        if (N(inputFile) > 0) {
                            inputStream = new XRU(inputFile);
                            closeInput = true;
                        } else {
                            closeInput = closeInputStream;
                        }
                        // get a reader with the correct charset
                        TextReader etr = XXa.N(inputStream, wgd.U());

                        // The input is decoded through the wgd.U() charset and passed to the
                        // parser 131072 characters at a time, so a large file is never held whole.
                        char[] buf = new char[128 * 1024]; // 128K characters at a time
                        int count = 0;
                        while ((count = etr.Read(buf, 0, buf.Length)) > 0) {
                            parser.d(buf, 0, count);
                        }
                    }
                    catch (IOException e1) {
                        // Read failures are rethrown as XUZ 305, naming the file.
                        throw new XUZ(305, "Can't read file \"" + inputFile + "\": " + XUZ.w(e1));
                    }
                } finally {
                    // Errors while closing are ignored, and the reference is cleared so a closed
                    // stream is never read again; a stream that is kept open stays set for the
                    // next call.
                    if (closeInput && inputStream != null) {
                        try {
                            inputStream.YM();
                        } catch (IOException) { }
                        inputStream = null;
                    }
                }
            } else {
                // With no stream and no file, the whole inputData string is parsed in one call.
                parser.eF(inputData);
            }
            if (xPath.Length > 0) {
                if (parser.ep(xPath)) {
                    parser.eS(xPath);
                    throw new XUZ(0, parser.yN());
                }
            }
        }

		/// <summary>
		/// The flush is allowed only before any token (empty stack, root state 0) or after a
		/// complete value (state 4); a half-written document raises 10232.
		/// </summary>
		public void ik() {
		    parser.yq();
            if (!stateStack.IsEmpty() && !(stateStack.GetState() == 4)) throw new XUZ(10232, "Invalid Action: Flush operation is not permitted in the current state.");
            if (outputStream != null) {
                try {
                    outputStream.je();
                } catch (IOException e1) {
                    // IOException on flush is rethrown as XUZ 304.
                    throw new XUZ(304, XUZ.w(e1));
                }
            }
		}

		/// <summary>
		/// Writes the parser's whole content as one output, indented when PrettyPrint is set; the
		/// writer's state stack is not used.
		/// </summary>
		public void ih() {
            BeginOutput();
            WriteOutput(prettyPrint ? parser.yu() : parser.yx());
            EndOutput();
		}

		public void iU() {
            WriteToken("{", 0);
		}

		public void io() {
            WriteToken("}", 1);
		}

		public void ia() {
            WriteToken("[", 2);
		}

		public void iy() {
            WriteToken("]", 3);
		}

		public void U(string name) {
            WriteToken(name, 4);
		}

		public void w(string value, int valueType) {
			int v = 9;
			// Value types map to tokens: 2 quoted string (5), 3 number (6), 4 bool (7), 5 null
			// (8); 0, 1, 6 and any other value are raw text (9).
			switch (valueType) {
				case 0: 
					v = 9; 
					break;
				case 1: 
					v = 9; 
					break;
				case 2: 
					v = 5; 
					break;
				case 3: 
					v = 6; 
					break;
				case 4: 
					v = 7; 
					// Bools are normalised first, so " True " becomes "true" and passes the
					// true/false check in WriteToken.
					value = value.ToLower(System.Globalization.CultureInfo.InvariantCulture).Trim(); 
					break;
				case 5: 
					v = 8; 
					break;
				case 6: 
					v = 9; 
					break;
			}
			WriteToken(value, v);
		}

		public void w(string name, string value, int valueType) {
			U(name);	
			w(value, valueType);
		}

		/// <summary>
		/// Raw text: type 6 maps to token 9, so the value is written without quoting or escaping.
		/// </summary>
		public void bn(string value) {
            w(value, 6);
		}

		public void iG() {
            parser.yP();
		}

		public void bb(string value) {
            parser.em(value);
		}

		public void p(string value, int arg) {
            parser.T(value, arg);
		}

		public void p(string value, int arg1, int arg2) {
            parser.J(value, arg1, arg2);
		}

		public void w(string value1, string value2, int arg1, int arg2) {
            parser.o(value1, value2, arg1, arg2);
		}

		/// <summary>
		/// The stream is read by the next iM, unless an input file name is set.
		/// </summary>
		public void bg( XXt stream) {
            inputStream = stream;
		}

		/// <summary>
		/// The stream is used by the next output unless an output file name is set; whether it is
		/// closed depends on CloseOutputStreamAfterProcess.
		/// </summary>
		public void bQ(XXt stream) {
		    outputStream = stream;
		}

		public bool bO(string path) {
            return parser.ep(path);
		}

		public bool bW(string path) {
            return parser.eU(path);
		}

        /// <summary>
        /// config.N tests the setting name; when config.J() is true the current value is returned
        /// as a string, otherwise it is set from config.b(), l() or y(), and "" is returned.
        /// Unknown names go to the base class.
        /// </summary>
        protected internal override string Ys(XUL config) {
            if (config.N("CacheContent")) {
                if (config.J()) return parser.yg().ToString() ?? "";
                parser.F(config.b());
            }
            else if (config.N("ReturnRawString")) {
                // Stored inverted: the parser flag is the negation of ReturnRawString, both when
                // read and when set.
                if (config.J()) return (!parser.q()).ToString() ?? "";
                parser.b(!config.b());
            }
            else if (config.N("IgnoreExtraChars")) {
                if (config.J()) return parser.i().ToString() ?? "";
                parser.r(config.b());
            }
            else if (config.N("FireEventsOnBrackets")) {
                if (config.J()) return parser.C().ToString() ?? "";
                parser.l(config.b());
            }
            else if (config.N("XPathZeroBased")) {
                if (config.J()) return parser.ya().ToString() ?? "";
                parser.A(config.b());
            }
            else if (config.N("TrackNameStackIndexes")) {
                if (config.J()) return parser.m().ToString() ?? "";
                parser.V(config.b());
            }
            else if (config.N("FireEndElementBeforeStackUpdate")) {
                if (config.J()) return parser.yy().ToString() ?? "";
                parser.J(config.b());
            }
            else if (config.N("StringProcessingOptions")) {
                // Goes through @in() and V, which pass through to the parser's x() and m().
                if (config.J()) return (@in()).ToString() ?? "";
                V(config.l());
            }
            else if (config.N("XpathNotation")) {
                if (config.J()) return parser.h().ToString() ?? "";
                parser.x(config.l());
            }
            else if (config.N("CloseInputStreamAfterProcess")) {
                if (config.J()) return (this.closeInputStream).ToString() ?? "";
                this.closeInputStream = config.b();
            }
            else if (config.N("CloseOutputStreamAfterProcess")) {
                if (config.J()) return closeOutputStream.ToString() ?? "";
                closeOutputStream = config.b();
            }
            else if (config.N("Escape8BitASCII")) {
                if (config.J()) return escape8Bit.ToString() ?? "";
                escape8Bit = config.b();
            }
            else if (config.N("ShowXTextForComplexElement")) {
                if (config.J()) return parser.yW().ToString() ?? "";
                parser.g(config.b());
            }
            else if (config.N("RecordStartDelimiter")) {
                if (config.J()) return parser.J();
                parser.p(config.y());
            }
            else if (config.N("RecordEndDelimiter")) {
                if (config.J()) return parser.V();
                parser.S(config.y());
            }
            else if (config.N("InputFormat")) {
                if (config.J()) return parser.E().ToString() ?? "";
                parser.w(config.l());
            }
            else if (config.N("PrettyPrint")) {
                if (config.J()) return prettyPrint.ToString() ?? "";
                prettyPrint = config.b();
            }
            else if (config.N("EscapeForwardSlashes")) {
                if (config.J()) return escapeSlashes.ToString() ?? "";
                escapeSlashes = config.b();
            }
            else if (config.N("ElementXPath") && config.J()) {
				return parser.yV();
			} else if (config.N("FireEventsForXML")) {
                if (config.J()) return parser.yB().ToString() ?? "";
                // Sets the same parser flag as FireEventsOnBrackets, as well as ew.
                parser.l(config.b());
                parser.ew(config.b());
            } else {
                return base.Ys(config);
            }

		    return "";
        }

	    public override void YB(bool disposing) {
		    // The parser is disposed before the base class disposes itself.
		    if (parser != null) parser.Dispose();
			base.YB(disposing);
		}

		public override void et(int code, string description) {
			if (events != null) {
				events.FireError(code, description);
			}
		}

		public void jv(string text) {
			if (events != null) {
				events.FireCharacters(text);
			}
		}

		public void Gf(string element) {
			if (events != null) {
				events.FireEndElement(element);
			}
		}

		public void jP(string text) {
			if (events != null) {
				events.FireIgnorableWhitespace(text);
			}
		}

		public void GQ(string element) {
			if (events != null) {
				events.FireStartElement(element);
			}
		}

		/// <summary>
		/// WriteOutput also calls this for each written fragment, so the listener receives the
		/// output piece by piece.
		/// </summary>
		public void bF(string text) {
			if (events != null) {
				events.FireJSON(text);
			}
		}


		public void js() {
			if (events != null) {
				events.FireStartDocument();
			}
		}

		public void jk() {
			if (events != null) {
				events.FireEndDocument();
			}
		}


		// Fields
        private UHH parser;
        private Ujo events;
        private string inputData = "";
        private StringBuilder outputData = new StringBuilder();
        private string inputFile = "";
        private string outputFile = "";
        private bool firstOption = false;
        /// <summary>
        /// Per-run decision on closing the current input stream, set at the start of iM.
        /// </summary>
        private bool closeInput = false;
		private XXt inputStream = null;
		private XXt outputStream = null;
		private bool closeOutput = false;
		/// <summary>
		/// Configured CloseInputStreamAfterProcess value, copied into closeInput when a caller's
		/// stream is read.
		/// </summary>
		private bool closeInputStream = true;
		private bool closeOutputStream = true;
        private bool prettyPrint = false;
        private string xPath = "";
        private bool secondOption = true;
        private bool escape8Bit = true;
        private bool escapeSlashes = true;
		/// <summary>
		/// Tracks nesting while writing; its state decides which tokens are allowed next and
		/// whether a comma is needed.
		/// </summary>
		private UHF stateStack = new UHF();


        // privates

        void WriteToken(string text, int tokenType) {
            // Tokens: 0 '{', 1 '}', 2 '[', 3 ']', 4 property name, 5 string, 6 number, 7 bool, 8
            // null, 9 raw; types 5 to 9 are values.
            bool nForArray = (tokenType >= 5 && tokenType <= 9);
            // States: 0 nothing written, 1 in an object awaiting a name or '}', 2 after a name
            // awaiting a value, 3 inside an array, 4 top-level value finished.
            int iState = stateStack.GetState();

            // An invalid token throws before anything is written.
            CheckState(iState, tokenType);
            // The bool check also runs before BeginOutput, so a bad bool never opens an output
            // file.
            if (tokenType == 7 && !text.Equals("true") && !text.Equals("false")) throw new XUZ(10232, "Bool values must be either 'true' or 'false'.");
            // The first token of a document opens the output file, or empties the buffer.
            if (iState == 0) BeginOutput();

            // Write a comma.
            bool bComma = ((iState == 1 && tokenType == 4 && stateStack.GetCount() > 0) ||
                    (iState == 3 && (nForArray || tokenType == 0 || tokenType == 2) && stateStack.GetCount() > 0));
            // A comma is needed when the current level already has items: before a name in an
            // object, or before a value, '{' or '[' in an array. For example, in an array holding
            // 2 items, the next number is preceded by ','.
            if (bComma) WriteOutput(",");
            switch (tokenType) {
                case 0:
                    // Increment the name count of the containing property, so we know we need
                    // a comma next time, if not for the containing property.
                    if (stateStack.HasCurrent()) stateStack.IncrementCount();
                    stateStack.Push(0);
                    stateStack.SetState(1);
                    break;
                case 1:
                    // Popping the last level sets the root state to 4.
                    stateStack.Pop();
                    break;
                case 2:
                    // Increment the name count of the containing property, so we know we need
                    // a comma next time, if not for the containing property.
                    if (stateStack.HasCurrent()) stateStack.IncrementCount();
                    // An array level starts in state 3, set by Scope.
                    stateStack.Push(1);
                    break;
                case 3:
                    stateStack.Pop();
                    break;
                case 4: // Name
                    // Names are escaped by UHH.y using the Escape8BitASCII and
                    // EscapeForwardSlashes settings, then quoted and followed by ':'.
                    text = "\"" + UHH.y(text, escape8Bit, escapeSlashes) + "\":";
                    break;
                case 5: // Value
                    // A null string is written as "".
                    if (text == null) text = ""; // Null reference exception workaround
                    text = "\"" + UHH.y(text, escape8Bit, escapeSlashes) + "\"";
                    break;
                case 6: // Number
                    text = UHH.wS(text);
                    break;
                case 7: // bool
                    if (!text.Equals("true") && !text.Equals("false")) throw new XUZ(10232, "Bool values must be either 'true' or 'false'.");
                    break;
                case 8: // null
                    // Whatever text was passed, a null token is always written as null.
                    text = "null";
                    break;
                default: // Raw
                          break;
            }

            // Each level adds two spaces of indentation. Writing {"a":1} gives "{", then "\r\n
            // \"a\":", then " 1", then "\r\n}": a value after a name stays on the same line after
            // one space, and every other token after the first starts a new line, after any comma.
            if (prettyPrint) {
                if (iState != 2) {
                    string sIndent = "";
                    int nDepth = stateStack.GetDepth();
                    // '{' and '[' have already been pushed, so they are indented at their parent's
                    // depth.
                    if (tokenType == 0 || tokenType == 2) nDepth--;

                    for (int i = 0; i < nDepth; i++) {
                        sIndent += "  ";
                    }

                    text = sIndent + text;
                } else {
                    text = " " + text;
                }

                if (iState != 0 && iState != 2) text = "\r\n" + text;
            }

            WriteOutput(text);

            // After a value or a closing bracket, an empty stack means the document is complete
            // (state 4), and an object that was waiting for this value returns to awaiting a name.
            if (nForArray || tokenType == 1 || tokenType == 3) {
                if (!stateStack.HasCurrent()) {
                    stateStack.SetState(4);
                } else if (stateStack.GetState() == 2) {
                    stateStack.SetState(1);
                }
            }

            if (tokenType == 4) stateStack.SetState(2);
            // Values add to the count of the level that holds them; for '{' and '[' this was done
            // before the push.
            if (stateStack.HasCurrent() && nForArray) stateStack.IncrementCount();

            // A finished document flushes the output and, when it is owned, closes it.
            if (stateStack.GetState() == 4) EndOutput();
        }


        void CheckState(int iState, int tokenType) {
            // State 0 and state 2 accept any value, '{' or '['; state 1 accepts only a name or
            // '}'; state 3 accepts anything except '}' or a name; state 4 accepts nothing until
            // the stack is cleared by iB.
            switch (iState) {
                case 0:
                    if (tokenType == 1 || tokenType == 3 || tokenType == 4) {
                        throw new XUZ(10232, "Invalid Action: EndObject, EndArray and Property operations are not permitted in the current state.");
                    }
                    break;
                case 1:
                    if (tokenType != 4 && tokenType != 1) {
                        throw new XUZ(10232, "Invalid Action: Only properties may be written in the current state.");
                    }
                    break;
                case 2:
                    if (tokenType == 1 || tokenType == 3 || tokenType == 4) {
                        throw new XUZ(10232, "Invalid Action: EndObject, EndArray and Property operations are not allowed in the current state.");
                    }
                    break;
                case 3:
                    if (tokenType == 1 || tokenType == 4) {
                        throw new XUZ(10232, "Invalid Action: EndObject and Property operations are not allowed in the current state.");
                    }
                    break;
                case 4:
                    throw new XUZ(10232, "Invalid Action: Data cannot be written in the current state.");
            }
        }


        void BeginOutput() {
            // A file name takes priority: a new file is opened and always closed at the end. A
            // caller's stream is closed only if CloseOutputStreamAfterProcess is set. With
            // neither, the in-memory buffer is emptied.
            if (outputStream != null || N(outputFile) > 0) {
                try {
                    if (N(outputFile) > 0) {
                        outputStream = new XRX(outputFile);
                        closeOutput = true;
                    } else {
                        closeOutput = closeOutputStream;
                    }
                } catch (IOException e1) {
                    throw new XUZ(305, "Cannot write file \"" + outputFile + "\": " + XUZ.w(e1));
                }
            } else {
                outputData.Length = 0;
            }
        }

        /// <summary>
        /// Each fragment is first sent to the listener, then encoded with the wgd.g() charset and
        /// written to the stream, or appended to the buffer when there is no stream.
        /// </summary>
        void WriteOutput(String text) {
            bF(text);
            if (outputStream != null) {
                try {
                    byte[] buf = XUq.Af(text, wgd.g());
                    outputStream.BW(buf, 0, buf.Length);
                } catch (IOException e1) {
                    throw new XUZ(305, "Cannot write file \"" + outputFile + "\": " + XUZ.w(e1));
                }
            } else {
                outputData.Append(text);
            }
        }

        /// <summary>
        /// Flush and close errors are ignored. A closed stream is cleared, so later output goes to
        /// the buffer unless a file name opens a new one.
        /// </summary>
        void EndOutput() {
            if (outputStream != null) {
                try {
                    outputStream.je();
                } catch (IOException) { }
            }
            if (closeOutput && outputStream != null) {
                try {
                    outputStream.YM();
                } catch (IOException) { }
                outputStream = null;
            }
        }
	}
}
