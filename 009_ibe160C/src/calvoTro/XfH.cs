/*
 * Collects schemas read from files or streams and finds the one that fits a document. Every load
 * path adds each schema to schemas and one key for it to keys, so a key and its schema share an
 * index. r walks keys and returns the schema at the matching index, and Lm rebuilds both lists
 * together from another instance. With the automatic format, P picks a reader by the file's first
 * two bytes and then by the end of its name, while stream loading needs an explicit format.
 * loopPrefix, xsdOption and jsonOption feed the readers; defaultVersion and defaultDocType feed
 * AddKey.
 */
namespace calvoTro {
    internal sealed class XfH : fC {
        private fO keys = new fO();
        private aB schemas = new aB();
        private fg loopPrefix = new fg();
        private fg xsdOption = new fg();
        private fg defaultVersion = new fg();
        private fg defaultDocType = new fg();
        private fg jsonOption = new fg();

        public XfH() {
            this.loopPrefix.N("Loop");
        }

        public void e(string value) {
            this.loopPrefix.N(value);
        }

        public void Y(string value) {
            this.xsdOption.N(value);
        }

        public void M(string value) {
            this.defaultVersion.N(value);
        }

        public void T(string value) {
            this.defaultDocType.N(value);
        }

        public void S(string value) {
            this.jsonOption.N(value);
        }

        public aB Q() {
            return this.schemas;
        }

        /// <summary>
        /// Format 0 tries the header test, then the endings .xsd, .py, .config and .json, and
        /// otherwise falls back to N. Formats 1 to 6 go straight to a, c, N, j, Q and w, and any
        /// other number raises VC 1044.
        /// </summary>
        public void P(string path, int format) {
            try {
                if (format == 0) {
                    // The header test opens the file before any name test runs, so a file whose
                    // first bytes are 7 and 2 is read by a whatever its name is.
                    if (this.IsBinary(path)) {
                        this.a(path);
                    } else if (this.IsXsd(path)) {
                        this.c(path);
                    } else if (this.IsPython(path)) {
                        this.j(path);
                    } else if (this.IsConfig(path)) {
                        this.Q(path);
                    } else if (this.IsJson(path)) {
                        this.w(path, this.jsonOption.e());
                    } else {
                        this.N(path);
                    }
                } else if (format == 1) {
                    this.a(path);
                } else if (format == 2) {
                    this.c(path);
                } else if (format == 3) {
                    this.N(path);
                } else if (format == 4) {
                    this.j(path);
                } else if (format == 5) {
                    this.Q(path);
                } else if (format == 6) {
                    this.w(path, this.jsonOption.e());
                } else {
                    throw new VC(1044, "Invalid schema format.");
                }
            } catch (System.IO.IOException ex) {
                throw new VC((System.Exception)(ex));
            }
        }

        /// <summary>
        /// The key is built in the same steps AddKey uses for its default key: RA() of the
        /// document, passed through n(0, 5) when a() is above 5, then '-', docType and V(). The
        /// first stored key for which F holds wins, so of two schemas with equal keys the one
        /// loaded first is returned.
        /// </summary>
        public Xaf r(XHd document, string docType) {
            fg key = new fg();
            key.N(document.RA());
            if (key.a() > 5) {
                key.n(0, 5);
            }
            key.T('-');
            key.b(docType);
            key.V();

            for (int i = 0; i < this.keys.w(); i++) {
                if (key.F(this.keys.x(i))) {
                    return (Xaf)(this.schemas.M(i));
                }
            }

            // This fallback runs only when Ry() is 1 or 2 and XHJ.S accepts docType against
            // "CONTRL". It returns the schema of the first stored key for which P("CONTRL") holds,
            // reusing key as scratch. When neither pass finds a schema the result is null.
            if ((document.Ry() == 1 || document.Ry() == 2) && XHJ.S(docType, "CONTRL")) {
                for (int i = 0; i < this.keys.w(); i++) {
                    key.N(this.keys.x(i));
                    if (key.P("CONTRL")) {
                        return (Xaf)(this.schemas.M(i));
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// File readers add the schema and then its key, one key per schema, which keeps the two
        /// lists aligned.
        /// </summary>
        public void a(string path) {
            XQz reader = new XQz();
            Xaf schema = reader.b(path);
            this.schemas.Add(schema);
            this.AddKey(schema);
        }

        /// <summary>
        /// loopPrefix and xsdOption reach the reader before it reads, so they take effect only if
        /// set before loading.
        /// </summary>
        public void c(string path) {
            XXp reader = new XXp();
            reader.l(this.loopPrefix.e());
            reader.e(this.xsdOption.e());
            Xaf schema = reader.I(path);
            this.schemas.Add(schema);
            this.AddKey(schema);
        }

        public void j(string path) {
            XXH reader = new XXH();
            Xaf schema = reader.w(path);
            this.schemas.Add(schema);
            this.AddKey(schema);
        }

        public void Q(string path) {
            XQB reader = new XQB();
            Xaf schema = reader.w(path);
            this.schemas.Add(schema);
            this.AddKey(schema);
        }

        /// <summary>
        /// N may yield several schemas from one path; each gets its own key, in array order.
        /// </summary>
        public void N(string path) {
            XfE reader = new XfE();
            Xaf[] array = reader.e(path);
            for (int i = 0; i < array.Length; i++) {
                this.schemas.Add(array[i]);
                this.AddKey(array[i]);
            }
        }

        public void w(string path, string option) {
            XtE reader = new XtE();
            Xaf schema = reader.Q(path, option);
            this.schemas.Add(schema);
            this.AddKey(schema);
        }

        /// <summary>
        /// Format 0 is refused because the automatic choice needs a path to open and a name to
        /// test. Only formats 1, 2 and 3 have stream readers here; 4 to 6 and any other number
        /// raise VC 1044.
        /// </summary>
        public void Q(pX stream, int format) {
            if (format == 0) {
                throw new VC(1044, "Schema format (automatic) cannot be used with input stream.");
            }

            if (format == 1) {
                this.x(stream);
            } else if (format == 2) {
                this.I(stream);
            } else if (format == 3) {
                this.Z(stream);
            } else if (format == 4) {
                throw new VC(1044, "Schema format (BOTS) cannot be used with input stream.");
            } else if (format == 6) {
                throw new VC(1044, "Schema format (JSON) cannot be used with input stream.");
            } else if (format == 5) {
                throw new VC(1044, "Schema format (Altova) cannot be used with input stream.");
            } else {
                throw new VC(1044, "Invalid schema format.");
            }
        }

        /// <summary>
        /// Stream readers add the key before the schema, the reverse of the file readers. Either
        /// way both lists grow by one per schema.
        /// </summary>
        public void x(pX stream) {
            XQz reader = new XQz();
            Xaf schema = reader.c(stream);
            this.AddKey(schema);
            this.schemas.Add(schema);
        }

        public void I(pX stream) {
            XXp reader = new XXp();
            reader.l(this.loopPrefix.e());
            reader.e(this.xsdOption.e());
            Xaf schema = reader.a(stream);
            this.AddKey(schema);
            this.schemas.Add(schema);
        }

        public void Z(pX stream) {
            XfE reader = new XfE();
            Xaf[] array = reader.l(stream);
            for (int i = 0; i < array.Length; i++) {
                this.AddKey(array[i]);
                this.schemas.Add(array[i]);
            }
        }

        /// <summary>
        /// Copies the option values with bb, then refills keys and schemas from other in the same
        /// order, so each key still sits at its schema's index.
        /// </summary>
        public void Lm(XfH other) {
            base.Lm(other);
            this.loopPrefix.bb(other.loopPrefix);
            this.xsdOption.bb(other.xsdOption);
            this.defaultVersion.bb(other.defaultVersion);
            this.defaultDocType.bb(other.defaultDocType);
            this.jsonOption.bb(other.jsonOption);
            this.keys.V();

            int i;
            for (i = 0; i < other.keys.w(); i++) {
                this.keys.b(other.keys.x(i));
            }

            this.schemas.Clear();
            for (i = 0; i < other.schemas.Q(); i++) {
                this.schemas.Add(other.schemas.M(i));
            }
        }

        /// <summary>
        /// gK fills key from the schema. When that key fails a() &gt; 0 or F matches "-", and both
        /// defaults pass a() &gt; 0, the key is rebuilt in the shape r builds, from defaultVersion
        /// (through n(0, 5) past 5) and defaultDocType. Either way exactly one key is appended.
        /// </summary>
        private void AddKey(Xaf schema) {
            fg key = new fg();
            schema.gK(key);
            if ((key.a() <= 0 || key.F("-")) && this.defaultVersion.a() > 0 && this.defaultDocType.a() > 0) {
                key.I();
                key.N(this.defaultVersion.e());
                if (key.a() > 5) {
                    key.n(0, 5);
                }
                key.T('-');
                key.b(this.defaultDocType.e());
            }
            key.V();
            this.keys.b(key.e());
        }

        /// <summary>
        /// Each name test copies the path, applies O and asks P about the ending; it reads only the
        /// path string, never the file.
        /// </summary>
        private bool IsXsd(string path) {
            fg name = new fg();
            name.N(path);
            name.O();
            return name.P(".xsd");
        }

        private bool IsPython(string path) {
            fg name = new fg();
            name.N(path);
            name.O();
            return name.P(".py");
        }

        private bool IsConfig(string path) {
            fg name = new fg();
            name.N(path);
            name.O();
            return name.P(".config");
        }

        private bool IsJson(string path) {
            fg name = new fg();
            name.N(path);
            name.O();
            return name.P(".json");
        }

        /// <summary>
        /// The first two bytes decide the result: 7 then 2 gives true, 7 then 1 raises VC 1044, and
        /// anything else gives false. Any byte that U leaves unfilled stays 0 and matches neither
        /// test. Once LN is built, the finally block calls ED on every exit, including the early
        /// return and the throw.
        /// </summary>
        private bool IsBinary(string path) {
            pX stream = null;

            bool result;
            try {
                stream = new LN(path);
                byte[] header = new byte[2];
                stream.U(header, 0, header.Length);
                if (header[0] == 7 && header[1] == 2) {
                    result = true;
                    return result;
                }

                if (header[0] == 7 && header[1] == 1) {
                    throw new VC(1044, "Invalid binary schema format. This binary schema is not compatible with this edition. Please recompile the schema.");
                }

                result = false;
            } finally {
                if (stream != null) {
                    stream.ED();
                }
            }

            return result;
        }
    }
}
