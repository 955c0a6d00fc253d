/*
 * Parses SNMP MIB module text into a tree of MibNode2 objects and a per-label table of type
 * definitions, then reports nodes to a listener. The LoadMib methods feed a MibLexer to
 * ParseMibStream. Its loop switches between a between-modules state and a module-body state and
 * hands each macro keyword to a matching Parse method; most of these end in ParseOidValue, which
 * creates intermediate nodes and attaches the defined node under its parent. Nodes whose parent is
 * not yet known wait in the parallel UnresolvedNodes and UnresolvedModules lists until the pass at
 * the end of a parse finds the parent. CurrentNode is shared state: SelectNode sets it, the
 * GetCurrent accessors and GetProperty read it, and the report methods swap it while raising
 * events. IMPORTS can load other modules recursively, and LoadedModules stops a module from being
 * parsed twice.
 */
using System;
using System.Collections;
using System.Globalization;
using System.IO;
namespace Records
{
    internal sealed class MibParser : MibBase
    {
        /// <summary>
        /// Keyword-to-token-code table built once by the static constructor. Several keywords share
        /// a code: Counter and Counter32 give 65, Gauge, Gauge32 and Unsigned32 give 66, ACCESS and
        /// MAX-ACCESS give 90, and OCTET, OBJECT and BIT give 60. ParseMibStream's fallback case
        /// looks up raw token text here, so a listed word that reaches that case is skipped instead
        /// of rejected as a bad MIB.
        /// </summary>
        internal static Hashtable TokenCodes;
        /// <summary>
        /// Hashtable.Add throws ArgumentException on a repeated key, so each keyword may be listed
        /// only once; a duplicate would make the type initializer fail and leave MibParser
        /// unusable.
        /// </summary>
        static MibParser()
        {
            TokenCodes = new Hashtable();
            TokenCodes.Add("DEFINITIONS", 51);
            TokenCodes.Add("BEGIN", 53);
            TokenCodes.Add("END", 57);
            TokenCodes.Add("IMPORTS", 54);
            TokenCodes.Add("FROM", 159);
            TokenCodes.Add("EXPORTS", 55);
            TokenCodes.Add("::=", 52);
            TokenCodes.Add("{", 80);
            TokenCodes.Add("}", 81);
            TokenCodes.Add("(", 82);
            TokenCodes.Add(")", 83);
            TokenCodes.Add(",", 84);
            TokenCodes.Add(";", 85);
            TokenCodes.Add("SYNTAX", 71);
            TokenCodes.Add("INTEGER", 2);
            TokenCodes.Add("OCTETSTRING", 4);
            TokenCodes.Add("OCTET", 60);
            TokenCodes.Add("BITS", 4);
            TokenCodes.Add("OBJECTIDENTIFIER", 6);
            TokenCodes.Add("OBJECT", 60);
            TokenCodes.Add("BIT", 60);
            TokenCodes.Add("BITSTRING", 3);
            TokenCodes.Add("NULL", 5);
            TokenCodes.Add("SEQUENCE", 16);
            TokenCodes.Add("OF", 15);
            TokenCodes.Add("Integer32", 2);
            TokenCodes.Add("IpAddress", 64);
            TokenCodes.Add("NetworkAddress", 21);
            TokenCodes.Add("Counter", 65);
            TokenCodes.Add("Counter32", 65);
            TokenCodes.Add("Gauge", 66);
            TokenCodes.Add("Gauge32", 66);
            TokenCodes.Add("TimeTicks", 67);
            TokenCodes.Add("Opaque", 68);
            TokenCodes.Add("NsapAddress", 69);
            TokenCodes.Add("Counter64", 70);
            TokenCodes.Add("Unsigned32", 66);
            TokenCodes.Add("CHOICE", 18);
            TokenCodes.Add("ACCESS", 90);
            TokenCodes.Add("read-only", 91);
            TokenCodes.Add("read-write", 92);
            TokenCodes.Add("read-create", 93);
            TokenCodes.Add("write-only", 94);
            TokenCodes.Add("accessible-for-notify", 95);
            TokenCodes.Add("not-accessible", 96);
            TokenCodes.Add("STATUS", 100);
            TokenCodes.Add("mandatory", 101);
            TokenCodes.Add("optional", 102);
            TokenCodes.Add("obsolete", 103);
            TokenCodes.Add("current", 104);
            TokenCodes.Add("deprecated", 105);
            TokenCodes.Add("recommended", 106);
            TokenCodes.Add("DESCRIPTION", 135);
            TokenCodes.Add("OBJECT-GROUP", 110);
            TokenCodes.Add("OBJECTS", 111);
            TokenCodes.Add("OBJECT-TYPE", 186);
            TokenCodes.Add("OBJECT-IDENTITY", 112);
            TokenCodes.Add("MODULE-COMPLIANCE", 120);
            TokenCodes.Add("REFERENCE", 121);
            TokenCodes.Add("MODULE-IDENTITY", 130);
            TokenCodes.Add("LAST-UPDATED", 153);
            TokenCodes.Add("ORGANIZATION", 154);
            TokenCodes.Add("CONTACT-INFO", 155);
            TokenCodes.Add("NOTIFICATION-TYPE", 156);
            TokenCodes.Add("NOTIFICATION-GROUP", 157);
            TokenCodes.Add("NOTIFICATIONS", 188);
            TokenCodes.Add("TRAP-TYPE", 158);
            TokenCodes.Add("AGENT-CAPABILITIES", 169);
            TokenCodes.Add("TEXTUAL-CONVENTION", 160);
            TokenCodes.Add("DISPLAY-HINT", 161);
            TokenCodes.Add("ENTERPRISE", 162);
            TokenCodes.Add("AUGMENTS", 146);
            TokenCodes.Add("UNITS", 149);
            TokenCodes.Add("NUM-ENTRIES", 151);
            TokenCodes.Add("INDEX", 137);
            TokenCodes.Add("IMPLIED", 139);
            TokenCodes.Add("DEFVAL", 138);
            TokenCodes.Add("SIZE", 140);
            TokenCodes.Add("MAX-ACCESS", 90);
            TokenCodes.Add("MACRO", 200);
            TokenCodes.Add("VARIABLES", 201);
            TokenCodes.Add("ALTNAME", 202);
        }
        /// <summary>
        /// Only a MibListener instance is kept; for any other object Listener stays null, and the
        /// Raise, OnImportSymbols and OnError methods drop their events. The tree starts as a
        /// nameless root with one child, iso, with sub-id 1. Both are entered in NodesByName so
        /// FindNode can resolve them as parents, and CurrentNode starts at iso.
        /// </summary>
        public MibParser(object listener, object owner) : base(owner)
        {
            if (listener is MibListener)
            {
                Listener = (MibListener)listener;
            }
            RootNode = new MibNode2(new MibLexer(), "", null, 0);
            CurrentNode = new MibNode2(new MibLexer(), "iso", null, 1);
            RootNode.AddChild(CurrentNode);
            ArrayUtils.B(NodesByName, "", RootNode);
            ArrayUtils.B(NodesByName, "iso", CurrentNode);
        }
        /// <summary>
        /// Trap nodes collected by AddTrapNode, one per name and enterprise pair. ReportAll and
        /// SelectTrap read them, and ReportAll casts each entry to TypedMibNode, which is what
        /// ParseTrapType creates.
        /// </summary>
        internal ObjectList2 LoadedNodes = new ObjectList2();
        /// <summary>
        /// Maps a type label to the first MibDefinition2 seen for it. AddDefinition chains later
        /// definitions of the same label behind it through Parent, and FindDefinition walks that
        /// chain to pick the one visible from the current module.
        /// </summary>
        internal Hashtable DefinitionsByName = new Hashtable();
        /// <summary>
        /// Maps a node name to either a single MibNode2 or, once two nodes share the name, an
        /// ObjectList2 of them. AddToIndex and RemoveFromIndex keep to these two shapes, and
        /// FindNode reads both.
        /// </summary>
        internal Hashtable NodesByName = new Hashtable();
        /// <summary>
        /// Nodes whose parent could not be found yet. UnresolvedModules runs parallel to it: entry
        /// i holds the module where the parent of node i is expected, or "". Every add and remove
        /// must therefore touch both lists at the same index.
        /// </summary>
        internal ObjectList2 UnresolvedNodes = new ObjectList2();
        internal ObjectList2 UnresolvedModules = new ObjectList2();
        /// <summary>
        /// Names of modules, file paths and inline string ids already loaded. A null list means
        /// caching is off; each guard then checks nothing, and the same module can be parsed again.
        /// </summary>
        internal ObjectList2 LoadedModules = new ObjectList2();
        internal string FolderPath = "";
        /// <summary>
        /// When true, each FROM clause in IMPORTS makes LoadImportedModule search for and parse the
        /// named module before the rest of the importing header is read.
        /// </summary>
        internal bool AutoLoad = true;
        /// <summary>
        /// When true, DESCRIPTION strings are copied into node.Text; node.Offset records the lexer
        /// position either way.
        /// </summary>
        internal bool CacheDescriptions = false;
        /// <summary>
        /// When false, SelectNode builds a detached node for a path whose tail cannot be matched
        /// instead of throwing; a first part that does not match throws in both modes.
        /// </summary>
        internal bool StrictLookup = true;
        /// <summary>
        /// Makes the no-known-root check at the end of ParseMibStream throw instead of only
        /// reporting through OnError.
        /// </summary>
        internal bool CheckNoKnownRoots = false;
        /// <summary>
        /// The exact value ".mib" selects the fixed six-path search in LoadImportedModule. Any
        /// other value is handed to SnmpConvert.A with a comma, and each resulting entry is trimmed
        /// and tried as a suffix.
        /// </summary>
        internal string MibExtension = ".mib";
        /// <summary>
        /// Read by FindNode: when true, a name indexed to one node other than iso or the root must
        /// still belong to, or be imported from, the requested module.
        /// </summary>
        internal bool ImplicitIsoRoot = true;
        /// <summary>
        /// -1 means idle. ReportAll sets it to 3 while it walks the tree, so ReportNode raises trap
        /// events for nodes whose Depth is 3 (NOTIFICATION-TYPE in GetKindName). ReportCurrent and
        /// ReportAll refuse to start unless it is -1.
        /// </summary>
        internal int ActionState = -1;
        internal MibNode2 RootNode;
        /// <summary>
        /// The selected node, read by every GetCurrent accessor and by GetProperty. SelectNode
        /// moves it, and the report methods swap it temporarily so that listener callbacks see the
        /// node being reported.
        /// </summary>
        internal MibNode2 CurrentNode;
        internal MibListener Listener;
        /// <summary>
        /// Empties every registry and rebuilds the same root and iso pair the constructor creates,
        /// which also moves CurrentNode back to iso. Setting fields such as AutoLoad, FolderPath
        /// and MibExtension keep their values. LoadedModules is only cleared, not recreated, so a
        /// disabled cache stays disabled.
        /// </summary>
        public void Reset()
        {
            LoadedNodes.Clear();
            DefinitionsByName.Clear();
            NodesByName.Clear();
            UnresolvedNodes.Clear();
            UnresolvedModules.Clear();
            if (LoadedModules != null)
            {
                LoadedModules.Clear();
            }
            RootNode = new MibNode2(new MibLexer(), "", null, 0);
            CurrentNode = new MibNode2(new MibLexer(), "iso", null, 1);
            RootNode.AddChild(CurrentNode);
            ArrayUtils.B(NodesByName, "", RootNode);
            ArrayUtils.B(NodesByName, "iso", CurrentNode);
        }
        /// <summary>
        /// Builds the error text from the lexer's GetAllComments() string, a space, the lexer
        /// position and the message. It also calls lexer.EndCapture() and discards the result;
        /// StoreSyntaxText uses the same call to read captured SYNTAX text.
        /// </summary>
        private string FormatError(string message, MibLexer lexer)
        {
            string text = lexer.GetAllComments() + " " + lexer.Position.ToString() + ": " + message;
            lexer.EndCapture();
            return text;
        }
        /// <summary>
        /// Reads the header from the module name through IMPORTS. The builder it gets is the
        /// caller's name builder, so every scan overwrites it; when the result is 59, it holds the
        /// first label of the body. Returns -3 if the module is already in LoadedModules, which
        /// makes ParseMibStream stop, and -1 on end of input inside EXPORTS or IMPORTS. Otherwise
        /// it returns the code of the first token after the header.
        /// </summary>
        private int ParseModuleHeader(MibLexer lexer, OidBuilder token)
        {
            lexer.ModuleName = token.GetText();
            // The module is recorded before its body is parsed. With caching on, an import chain
            // that leads back to this module therefore gets -3 from the nested parse instead of
            // recursing without end.
            if (LoadedModules != null && LoadedModules.Contains(lexer.ModuleName))
            {
                return -3;
            }
            if (LoadedModules != null)
            {
                LoadedModules.Add(lexer.ModuleName);
            }
            int code;
            // The header must continue with "::=" and then BEGIN; a missing one throws, unlike the
            // end-of-input cases below, which return -1.
            if ((code = lexer.ScanToken(token)) != 52)
            {
                throw new SnmpException(1000, FormatError("Missing \"::=\"", lexer));
            }
            if ((code = lexer.ScanToken(token)) != 53)
            {
                throw new SnmpException(1000, FormatError("Missing \"BEGIN\"", lexer));
            }
            code = lexer.ScanToken(token);
            // EXPORTS is read and dropped up to its terminating semicolon.
            if (code == 55)
            {
                while ((code = lexer.ScanToken(token)) != 85)
                {
                    if (code == -1)
                    {
                        return -1;
                    }
                }
                code = lexer.ScanToken(token);
            }
            // Symbols pile up until a FROM clause names their module. Besides labels (59), the
            // accepted codes include type and macro keywords such as Counter32 or OBJECT-TYPE, so
            // importing those names records them too; other codes, such as commas, are passed
            // over.
            if (code == 54)
            {
                ObjectList2 symbols = new ObjectList2();
                OidBuilder symbolText = new OidBuilder();
                while ((code = lexer.ScanToken(token)) != 85)
                {
                    if (code == -1)
                    {
                        return -1;
                    }
                    switch (code)
                    {
                        case 2:
                        case 21:
                        case 59:
                        case 64:
                        case 65:
                        case 66:
                        case 67:
                        case 68:
                        case 70:
                        case 110:
                        case 112:
                        case 120:
                        case 130:
                        case 156:
                        case 157:
                        case 158:
                        case 160:
                        case 186:
                            symbols.Add(token.GetText());
                            if (symbolText.GetLength() != 0)
                                symbolText.Append(", ");
                            symbolText.Append(token);
                            break;
                        // Each FROM closes one group: its symbols go into lexer.Items and the
                        // module name into lexer.Others at the same positions. FindNode,
                        // FindDefinition and AttachNode use these lists to learn where an imported
                        // name comes from. Example: "ifIndex, Counter32 FROM IF-MIB" adds ifIndex
                        // and Counter32 to Items and IF-MIB twice to Others.
                        case 159:
                            if ((code = lexer.ScanToken(token)) != 59)
                            {
                                throw new SnmpException(1005, FormatError("Missing Import Module Name", lexer));
                            }
                            string moduleName;
                            for (int i = 0; i < symbols.Count; i++)
                            {
                                lexer.Items.Add(symbols[i]);
                                lexer.Others.Add(token.GetText());
                            }
                            moduleName = token.GetText();
                            // The listener hears the comma-joined list, for example "ifIndex,
                            // Counter32", before any automatic load of that module starts.
                            OnImportSymbols(symbolText.GetText(), moduleName);
                            if (AutoLoad)
                            {
                                // The nested load creates its own lexer, so this lexer's position
                                // is untouched, and scanning resumes after the module name once
                                // the import is done. The string from GetLeadingComments() becomes
                                // one of the path prefixes tried.
                                LoadImportedModule(lexer.GetLeadingComments(), moduleName);
                            }
                            // Fresh collections, so the next FROM clause carries only its own
                            // symbols.
                            symbols = new ObjectList2();
                            symbolText = new OidBuilder();
                            break;
                    }
                    Q();
                }
                // Reads past the semicolon so the caller receives the first body token.
                code = lexer.ScanToken(token);
            }
            return code;
        }
        /// <summary>
        /// Tries candidate paths in order and parses the first one FileProbe reports as existing. A
        /// module that is not found, an IOException, or an SnmpException from the nested parse goes
        /// to OnError rather than being thrown, so the importing module keeps parsing without it. A
        /// path already loaded returns at once inside LoadMibFile.
        /// </summary>
        private void LoadImportedModule(string directory, string moduleName)
        {
            try
            {
                string[] candidates = null;
                // With the default extension the order is: folder prefix plus name, the same with
                // .mib, directory plus name, the same with .mib, the bare name, and the bare name
                // with .mib. Example with FolderPath "mibs", directory "d/", module IF-MIB and
                // separator "/": mibs/IF-MIB, mibs/IF-MIB.mib, d/IF-MIB, d/IF-MIB.mib, IF-MIB,
                // IF-MIB.mib.
                if (MibExtension.Equals(".mib"))
                {
                    candidates = new string[]{
                                            GetMibFolderPrefix() + moduleName, GetMibFolderPrefix() + moduleName + ".mib", directory + moduleName,
                                            directory + moduleName + ".mib", moduleName, moduleName + ".mib"
                                        };
                }
                else
                {
                    // The first three slots hold the bare folder, directory and plain paths, and
                    // each extension adds three more in the same order. With two entries, ".my"
                    // and ".txt", the array has 3 * 3 = 9 slots: slots 3 to 5 get .my and slots 6
                    // to 8 get .txt.
                    string[] extensions = SnmpConvert.A(MibExtension, ",");
                    candidates = new string[3 * (1 + extensions.Length)];
                    candidates[0] = GetMibFolderPrefix() + moduleName;
                    candidates[1] = directory + moduleName;
                    candidates[2] = moduleName;
                    for (int i = 0; i < extensions.Length; i++)
                    {
                        candidates[3 + 3 * i] = candidates[0] + extensions[i].Trim();
                        candidates[4 + 3 * i] = candidates[1] + extensions[i].Trim();
                        candidates[5 + 3 * i] = candidates[2] + extensions[i].Trim();
                    }
                }
                for (int i = 0; i < candidates.Length; i++)
                {
                    if (new FileProbe(candidates[i]).Exists())
                    {
                        LoadMibFile(candidates[i]);
                        return;
                    }
                }
                OnError(700, "Could not find module \"" + moduleName + "\".");
            }
            catch (IOException ioException)
            {
                OnError(700, "Could not load module \"" + moduleName + "\": " + SnmpException.M(ioException));
            }
            catch (SnmpException snmpException)
            {
                OnError(snmpException.M(), snmpException.s());
            }
        }
        /// <summary>
        /// Handles "Label ::= ..." after the "::=" has been scanned and returns a code that
        /// ParseMibStream acts on. A base type code makes it record a definition, 16 may update the
        /// last OBJECT-TYPE, and 57 ends the module. The builder passed in is the caller's name
        /// builder, so the label is copied out before the first scan overwrites it.
        /// </summary>
        private int ParseTypeAssignment(MibLexer lexer, OidBuilder token)
        {
            int depth = 0;
            int code = 0;
            int next = 0;
            string displayHint;
            OidBuilder enumText = new OidBuilder();
            MibDefinition2 definition;
            string label = token.GetText();
            code = lexer.ScanToken(token);
            // Base type keywords return their own code unchanged; the caller records the
            // definition, and a following "{...}" or "(...)" is read by ParseMibStream.
            switch (code)
            {
                case 2:
                case 3:
                case 4:
                case 6:
                case 64:
                case 65:
                case 66:
                case 67:
                case 68:
                case 69:
                case 70:
                    break;
                // SEQUENCE and CHOICE bodies are skipped up to the first "}", and the keyword's
                // code is returned.
                case 16:
                case 18:
                    int inner;
                    while ((inner = lexer.ScanToken(token)) != 81)
                    {
                        if (inner == -1)
                            throw new SnmpException(1000, FormatError("Missing \"}\"", lexer));
                    }
                    break;
                // TEXTUAL-CONVENTION clauses are skipped until SYNTAX or DISPLAY-HINT. STATUS must
                // be followed by current, obsolete or deprecated, and DESCRIPTION by a quoted
                // string (136). End of input here returns 0, so nothing is defined.
                case 160:
                    displayHint = "";
                    while ((code = lexer.ScanToken(token)) != 71 && code != 161)
                    {
                        if (code == -1)
                        {
                            return 0;
                        }
                        if (code == 100)
                        {
                            code = lexer.ScanToken(token);
                            if (code != 104 && code != 103 && code != 105)
                            {
                                throw new SnmpException(1000, FormatError("Missing appropriate token", lexer));
                            }
                        }
                        else if (code == 135)
                        {
                            if ((code = lexer.ScanToken(token)) != 136)
                            {
                                throw new SnmpException(1000, FormatError("Missing quotes", lexer));
                            }
                        }
                    }
                    // next is the token after SYNTAX, or, after DISPLAY-HINT, the hint string
                    // itself.
                    next = lexer.ScanToken(token);
                    // A SYNTAX naming another type (a label) makes this label an alias: the first
                    // visible definition is copied with its base code, hint and enumeration. If
                    // none is visible, 0 comes back and nothing is recorded.
                    if (code == 71 && next == 59)
                    {
                        definition = FindDefinition(lexer, token.GetText());
                        if (definition != null)
                        {
                            AddDefinition(lexer, label, definition.Value, definition.Description, definition.Index);
                            return definition.Value;
                        }
                        return 0;
                    }
                    // After a DISPLAY-HINT, the hint text is kept and scanning continues to
                    // SYNTAX. Here the syntax must be a keyword; a label throws.
                    if (code == 161)
                    {
                        displayHint = token.GetText();
                        while ((code = lexer.ScanToken(token)) != 71)
                        {
                            if (code == -1)
                                throw new SnmpException(1002, FormatError("Unexpected EOF", lexer));
                        }
                        if ((next = lexer.ScanToken(token)) == 59)
                            throw new SnmpException(1001, FormatError("Unexpected label " + token.GetText(), lexer));
                    }
                    // A size or range constraint in parentheses is skipped by counting nesting
                    // from 1 for the opening parenthesis, so "(SIZE (0..255))" ends at its outer
                    // ")".
                    int baseType = next;
                    if ((code = lexer.NextToken(token)) == 82)
                    {
                        lexer.ScanToken(token);
                        depth = 1;
                        while (depth != 0)
                        {
                            if ((code = lexer.ScanToken(token)) == -1)
                                throw new SnmpException(1001, FormatError("Unbalanced parentheses", lexer));
                            if (code == 82)
                                depth++;
                            if (code == 83)
                                depth--;
                        }
                        code = lexer.NextToken(token);
                    }
                    // An enumeration follows when the next token is "{". ReadEnumList returns the
                    // code that ended the list, normally "}" (81), and that becomes the return
                    // value; without an enumeration the result is 0. Example: a TEXTUAL-CONVENTION
                    // named Status with SYNTAX INTEGER { up(1), down(2) } is stored with base 2,
                    // hint "" and values up=1, down=2.
                    if (code == 80)
                    {
                        lexer.ScanToken(token);
                        code = ReadEnumList(lexer, enumText);
                    }
                    else
                    {
                        code = 0;
                    }
                    string hint = "";
                    if (displayHint != null && displayHint.Length > 0)
                    {
                        hint = displayHint;
                    }
                    AddDefinition(lexer, label, baseType, hint, ParseEnumValues(enumText.GetText()));
                    enumText.SetLength(0);
                    break;
                // Any other token is taken as the name of an existing type, so "MyIndex ::=
                // InterfaceIndex" copies the visible InterfaceIndex definition under MyIndex and
                // returns its base code. If none is visible, the token's own code is returned and
                // nothing is stored.
                default:
                    definition = FindDefinition(lexer, token.GetText());
                    if (definition != null)
                    {
                        AddDefinition(lexer, label, definition.Value, definition.Description, definition.Index);
                        code = definition.Value;
                    }
                    break;
            }
            return code;
        }
        /// <summary>
        /// Resolves a name to a node as seen from module, consulting the module's parallel import
        /// lists symbols and symbolModules when they are given. A node matches when module is
        /// empty, when its Modules contain module, or when name is imported from a module listed in
        /// its Modules. With several same-named nodes the first match in index order wins; no match
        /// gives null.
        /// </summary>
        private MibNode2 FindNode(string name, string module, ObjectList2 symbols, ObjectList2 symbolModules)
        {
            object entry = NodesByName[name];
            if (entry is MibNode2)
            {
                // A single node is returned without any module test when ImplicitIsoRoot is false
                // or the name is iso or empty. Otherwise it gets the same module test as a list
                // entry, and failing that test returns null.
                if (!(ImplicitIsoRoot && !"iso".Equals(name)) || "".Equals(name))
                {
                    return (MibNode2)entry;
                }
                MibNode2 node = (MibNode2)entry;
                ObjectList2 modules = node.Modules;
                if (module.Length == 0 || modules.Contains(module))
                {
                    return node;
                }
                // Example: looking up ifIndex from MY-MIB, whose imports hold ifIndex and IF-MIB
                // at the same position, returns the node whose Modules contain IF-MIB.
                if (symbols != null)
                {
                    for (int i = 0; i < symbols.Count; i++)
                    {
                        if (symbols[i].Equals(name) && modules.Contains(symbolModules[i]))
                        {
                            return node;
                        }
                    }
                }
            }
            if (entry is ObjectList2)
            {
                ObjectList2 candidates = (ObjectList2)entry;
                for (int i = 0; i < candidates.Count; i++)
                {
                    MibNode2 candidate = (MibNode2)candidates[i];
                    ObjectList2 modules = candidate.Modules;
                    if (module.Length == 0 || modules.Contains(module))
                    {
                        return candidate;
                    }
                    if (symbols != null)
                    {
                        for (int j = 0; j < symbols.Count; j++)
                        {
                            if (symbols[j].Equals(name) && modules.Contains(symbolModules[j]))
                            {
                                return candidate;
                            }
                        }
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// Inserts child under parent, merging it into an existing child with the same SubId. When
        /// sub-id and name both match, the two become one: child's Modules and Sources are appended
        /// pairwise to the existing node, child leaves the name index, and child's own children are
        /// merged under the existing node recursively. Example: a second module that defines
        /// interfaces at the same place adds its module to interfaces instead of creating a twin.
        /// </summary>
        private void MergeNode(MibNode2 parent, MibNode2 child, MibLexer lexer)
        {
            if (parent.Children == null)
            {
                parent.AddChild(child);
                return;
            }
            for (int i = 0; i < parent.Children.Count; i++)
            {
                MibNode2 existing = (MibNode2)parent.Children[i];
                if (existing.SubId == child.SubId)
                {
                    // Different names at one sub-id: an existing node flagged IsExported
                    // (AddIntermediateNode sets the flag for names generated by ParseOidValue,
                    // such as enterprises-42) takes the child's real name and is indexed under it.
                    // A flagged child with no children is parked as unresolved under parent's
                    // first module and hidden, while a flagged child with children merges like a
                    // same-name child. A non-flagged child is reported, and the loop goes on with
                    // the remaining siblings; if none matches, child is appended too.
                    if (!existing.Name.Equals(child.Name))
                    {
                        if (existing.IsExported)
                        {
                            existing.SetName(child.Name);
                            AddToIndex(existing);
                            existing.IsExported = false;
                        }
                        else
                        {
                            if (child.IsExported && child.Children == null)
                            {
                                UnresolvedNodes.Add(child);
                                UnresolvedModules.Add(parent.Modules[0]);
                                child.SetHidden(true);
                                return;
                            }
                            if (!child.IsExported)
                            {
                                OnError(1003, FormatError("Attempt to redefine the existing MibNode [" + existing.Name + "].", lexer));
                                continue;
                            }
                        }
                    }
                    // Modules and Sources are read with the same index, so child must have at
                    // least as many Sources as Modules.
                    for (int j = 0; j < child.Modules.Count; j++)
                    {
                        existing.Modules.Add(child.Modules[j]);
                        existing.Sources.Add(child.Sources[j]);
                    }
                    RemoveFromIndex(child);
                    if (child.Children != null)
                    {
                        for (int j = 0; j < child.Children.Count; j++)
                        {
                            MergeNode(existing, (MibNode2)child.Children[j], lexer);
                        }
                    }
                    return;
                }
            }
            parent.AddChild(child);
        }
        /// <summary>
        /// Drops node from NodesByName without touching other nodes of the same name. A matching
        /// single entry removes the key; a list loses that node, and the key goes when the list is
        /// empty. A list left with one node stays a list, which FindNode accepts, and a key holding
        /// a different single node is left alone.
        /// </summary>
        private void RemoveFromIndex(MibNode2 node)
        {
            object entry = ArrayUtils.M(NodesByName, node.Name);
            if (entry == node)
            {
                NodesByName.Remove(node.Name);
                return;
            }
            if (entry is ObjectList2)
            {
                ObjectList2 list = (ObjectList2)entry;
                int index = list.IndexOf(node);
                if (index >= 0)
                {
                    list.RemoveAt(index);
                }
                if (list.Count == 0)
                {
                    NodesByName.Remove(node.Name);
                }
            }
        }
        /// <summary>
        /// Adds node under its Name: the first node is stored directly, a second converts the entry
        /// into a two-item list, and later ones are appended. Nothing checks for the same node
        /// twice, which is why the pending-node pass in ParseMibStream removes before it adds.
        /// </summary>
        private void AddToIndex(MibNode2 node)
        {
            object entry = NodesByName[node.Name];
            if (entry == null)
            {
                NodesByName[node.Name] = node;
                return;
            }
            if (entry is MibNode2)
            {
                ObjectList2 list = new ObjectList2();
                list.Add(entry);
                list.Add(node);
                NodesByName[node.Name] = list;
                return;
            }
            if (entry is ObjectList2)
            {
                ((ObjectList2)entry).Add(node);
            }
        }
        /// <summary>
        /// Creates a parent node named in an OID value, such as org in { iso org(3) dod(6) 1 },
        /// unless a node of that name is already visible from the current module.
        /// </summary>
        private void AddIntermediateNode(MibLexer lexer, string name, string parentName, int subId, bool generated)
        {
            if (FindNode(name, lexer.ModuleName, lexer.Items, lexer.Others) != null)
                return;
            MibNode2 node = new MibNode2(lexer, name, parentName, subId);
            node.IsExported = generated;
            AttachNode(lexer, parentName, node);
        }

        /// <summary>
        /// Attaches the defined node, passing node.GetModuleName() as the parent name. A name
        /// already visible from the current module makes this a no-op, so a second definition of
        /// that name in the same module is dropped without an error.
        /// </summary>
        private void AddNode(MibLexer lexer, MibNode2 node)
        {
            if (FindNode(node.Name, lexer.ModuleName, lexer.Items, lexer.Others) != null)
                return;
            AttachNode(lexer, node.GetModuleName(), node);
        }
        /// <summary>
        /// Indexes node by name, then places it under parentName if that parent is visible.
        /// Otherwise it hides the node and parks it in UnresolvedNodes for the pass at the end of
        /// ParseMibStream. The module stored with it is the one node.GetModuleName() was imported
        /// from, or "" when that name is not imported. A null parentName returns before indexing.
        /// </summary>
        private void AttachNode(MibLexer lexer, string parentName, MibNode2 node)
        {
            if (parentName == null)
                return;
            MibNode2 parent = FindNode(parentName, lexer.ModuleName, lexer.Items, lexer.Others);
            AddToIndex(node);
            if (parent != null)
            {
                MergeNode(parent, node, lexer);
            }
            else
            {
                UnresolvedNodes.Add(node);
                node.SetHidden(true);
                int index = lexer.Items.IndexOf(node.GetModuleName());
                UnresolvedModules.Add(index == -1 ? "" : lexer.Others[index]);
            }
            // A parent whose QualifiedName is P gives this node P + "." + its name; a parked node
            // gets "".
            node.QualifiedName = parent == null ? "" : parent.QualifiedName + "." + node.Name;
        }
        /// <summary>
        /// Skips every clause of a MODULE-IDENTITY up to "::=" except DESCRIPTION, then attaches
        /// the node; end of input throws. The 2 passed here is the value GetKindName maps to
        /// MODULE-IDENTITY.
        /// </summary>
        private void ParseModuleIdentity(MibLexer lexer, string name)
        {
            MibNode2 node = new MibNode2(lexer, name, 2);
            OidBuilder token = new OidBuilder();
            int code;
            while ((code = lexer.ScanToken(token)) != 52)
            {
                if (code != -1)
                {
                    if (code != 135)
                    {
                        continue;
                    }
                    // Offset records the position at DESCRIPTION whether or not the text itself is
                    // cached.
                    node.Offset = lexer.Position;
                    if ((code = lexer.ScanToken(token)) != 136)
                    {
                        throw new SnmpException(1000, FormatError("Missing quotes", lexer));
                    }
                    if (CacheDescriptions)
                        node.Text = token.GetText();
                    continue;
                }
                throw new SnmpException(1002, FormatError("Unexpected EOF", lexer));
            }
            ParseOidValue(lexer, node);
        }

        /// <summary>
        /// Splits a braced OID value into SymbolInfo parts. A first label sets the parent name
        /// (SourceName). Each further label starts a new part whose Module is that label and whose
        /// SourceName is the previous part's Module. A number fills the current part's Slot, or
        /// starts a new part when that Slot is already set; a Slot of -1 marks a part with no
        /// number yet. Example: { ifEntry 1 } gives one part with SourceName ifEntry and Slot 1.
        /// </summary>
        private ObjectList2 ParseOidComponents(MibLexer lexer)
        {
            string sourceName = null;
            OidBuilder token = new OidBuilder();
            bool hasLabel = false;
            int code;
            SymbolInfo current = new SymbolInfo();
            SymbolInfo previous = null;
            current.SourceName = "";
            ObjectList2 parts = new ObjectList2();
            parts.Add(current);
            if ((code = lexer.ScanToken(token)) != 80)
                throw new SnmpException(1000, FormatError("Missing \"{\"", lexer));
            while ((code = lexer.ScanToken(token)) != 81)
            {
                switch (code)
                {
                    case -1:
                        throw new SnmpException(1002, FormatError("Unexpected EOF", lexer));
                    case 59:
                        if (hasLabel)
                        {
                            previous = current;
                            current = new SymbolInfo();
                            current.Module = token.GetText();
                            current.SourceName = previous.Module;
                            parts.Add(current);
                        }
                        else
                        {
                            current.SourceName = token.GetText();
                            hasLabel = true;
                        }
                        break;
                    // A number in parentheses after a named component, as in org(3), sets that
                    // component's Slot; it is only stored once a second part exists, that is, when
                    // previous is set.
                    case 82:
                        if ((code = lexer.ScanToken(token)) != 129)
                        {
                            throw new SnmpException(1000, FormatError("Missing <number>", lexer));
                        }
                        if (previous != null)
                            current.Slot = System.Int32.Parse(token.GetText());
                        if ((code = lexer.ScanToken(token)) != 83)
                        {
                            throw new SnmpException(1000, FormatError("Missing \")\"", lexer));
                        }
                        break;
                    // A bare number after a filled Slot starts an unnamed part, which
                    // ParseOidValue later names from its predecessor. Example: { enterprises 42 1
                    // } gives parts (enterprises, 42) and (no name, 1).
                    case 129:
                        if (current.Slot != -1)
                        {
                            previous = current;
                            current = new SymbolInfo();
                            current.SourceName = sourceName;
                            parts.Add(current);
                        }
                        current.Slot = System.Int32.Parse(token.GetText());
                        break;
                    default:
                        throw new SnmpException(1000, FormatError("Unrecognized token " + token.GetText(), lexer));
                }
            }
            return parts;
        }
        /// <summary>
        /// Handles "name OBJECT IDENTIFIER ::= {...}" once code 6 has been scanned. The node is
        /// created with 1, the value GetKindName maps to OBJECT-IDENTITY, so these values and
        /// OBJECT-IDENTITY macros are reported alike.
        /// </summary>
        private void ParseObjectIdentifier(MibLexer lexer, string name)
        {
            if (lexer.ScanToken(new OidBuilder()) != 52)
                throw new SnmpException(1000, FormatError("Missing token \"::=\"", lexer));
            MibNode2 node = new MibNode2(lexer, name, 1);
            ParseOidValue(lexer, node);
        }
        /// <summary>
        /// Reads "label(number)" items after the opening "{" has been consumed. It writes "D" and
        /// then " label number" per item into result, the form ParseEnumValues expects. It returns
        /// the code of the token that ended the list: "}" (81) for a well-formed list, otherwise
        /// the first token that broke the pattern, with the items read so far still written.
        /// Example: { up(1), down(2) } writes "D up 1 down 2" and returns 81.
        /// </summary>
        private int ReadEnumList(MibLexer lexer, OidBuilder result)
        {
            int code;
            OidBuilder text = new OidBuilder();
            text.Append("D");
            do
            {
                OidBuilder label = new OidBuilder();
                OidBuilder number = new OidBuilder();
                OidBuilder punctuation = new OidBuilder();
                code = lexer.ScanToken(label);
                code = lexer.ScanToken(punctuation);
                if (code != 82)
                {
                    break;
                }
                code = lexer.ScanToken(number);
                if (code != 129)
                {
                    break;
                }
                text.Append(" ").Append(label).Append(" ").Append(number);
                code = lexer.ScanToken(punctuation);
                if (code != 83)
                {
                    break;
                }
                code = lexer.ScanToken(punctuation);
            } while (code == 84);
            result.Append(text);
            return code;
        }
        /// <summary>
        /// Stores the SYNTAX text of an OBJECT-TYPE once, from text captured since the BeginCapture
        /// call that follows SYNTAX; this method runs after the ACCESS token has been scanned. It
        /// drops the last word and the whitespace before it: starting at the second-to-last
        /// character, it steps back over non-whitespace, then over whitespace, and keeps everything
        /// before that.
        /// </summary>
        private void StoreSyntaxText(MibNode2 node, MibLexer lexer)
        {
            if (node.LeafValue.Length > 0)
                return;
            string text = lexer.EndCapture();
            int end = text.Length - 2;
            while (!MibLexer.IsWhitespace(text[end]))
            {
                if (end == 0)
                {
                    node.LeafValue = SnmpConvert.Intern(SnmpConvert.SubstringBetween(text, 0, text.Length - 1));
                    return;
                }
                end--;
            }
            // For a capture of "Counter32  ACCESS " (18 characters), end starts at 16 and stops at
            // the space at 10, start steps back to 8, and the stored text is characters 0 to 8,
            // "Counter32". If no whitespace is found at all, the text minus its last character is
            // kept.
            int start = end;
            while (MibLexer.IsWhitespace(text[start]))
            {
                if (start == 0)
                {
                    node.LeafValue = SnmpConvert.Intern(SnmpConvert.SubstringBetween(text, end + 1, text.Length - end - 1));
                    return;
                }
                start--;
            }
            node.LeafValue = SnmpConvert.Intern(SnmpConvert.SubstringBetween(text, 0, start + 1));
        }
        /// <summary>
        /// Parses an OBJECT-TYPE body and returns the node, which ParseMibStream keeps as
        /// lastObject. Width takes the syntax code or the base code of a named type, Flags the
        /// access level, and Prefix the INDEX or AUGMENTS list; ParseOidValue attaches the node
        /// after "::=". A missing SYNTAX goes to OnError, and the node comes back unattached,
        /// leaving the rest of the macro to ParseMibStream.
        /// </summary>
        private MibNode2 ParseObjectType(MibLexer lexer, string name)
        {
            MibNode2 node = new MibNode2(lexer, name, 0);
            OidBuilder token = new OidBuilder();
            OidBuilder indexText = new OidBuilder();
            if (lexer.ScanToken(token) != 71)
            {
                OnError(1000, FormatError("Could not find expected SYNTAX token", lexer));
                return node;
            }
            lexer.BeginCapture();
            int code;
            // ACCESS directly after SYNTAX means the syntax is missing.
            if ((code = lexer.ScanToken(token)) == 90)
                throw new SnmpException(1000, FormatError("Unexpected ACCESS token", lexer));
            node.Width = code;
            // A named syntax is resolved through FindDefinition. When no definition is visible,
            // Width stays 59. ParseMibStream changes it to 16 if a SEQUENCE assignment is parsed
            // while this node is still the last OBJECT-TYPE, as with ifEntry's SYNTAX IfEntry
            // followed by IfEntry ::= SEQUENCE {...}.
            if (code == 59)
            {
                node.Definition = FindDefinition(lexer, token.GetText());
                if (node.Definition != null)
                {
                    node.Width = node.Definition.Value;
                }
                while ((code = lexer.ScanToken(token)) != 90)
                {
                    if (code == -1)
                    {
                        throw new SnmpException(1002, FormatError("Unexpected EOF while looking for ACCESS token", lexer));
                    }
                }
            }
            else if (code == 2)
            {
                OidBuilder enumText = new OidBuilder();
                code = lexer.ScanToken(token);
                if (code == 80)
                {
                    ReadEnumList(lexer, enumText);
                    while ((code = lexer.ScanToken(token)) != 90)
                    {
                        if (code == -1)
                        {
                            throw new SnmpException(1002, FormatError("Unexpected EOF", lexer));
                        }
                    }
                }
                else if (code == 82)
                {
                    int depth = 1;
                    while ((code = lexer.ScanToken(token)) != 83 && depth > 0)
                    {
                        if (code == -1)
                        {
                            throw new SnmpException(1002, FormatError("Unexpected EOF", lexer));
                        }
                        if (code == 83)
                        {
                            depth--;
                        }
                    }
                }
                while (code != 90)
                {
                    code = lexer.ScanToken(token);
                    if (code == -1)
                    {
                        throw new SnmpException(1002, FormatError("Unexpected EOF", lexer));
                    }
                }
                if (enumText.GetLength() > 0)
                {
                    node.Definition = AddDefinition(lexer, name, 2, "", ParseEnumValues(enumText.GetText()));
                }
            }
            else if (code == 16)
            {
                if ((code = lexer.ScanToken(token)) == 15)
                {
                    node.Width = code;
                }
                while (code != 90)
                {
                    code = lexer.ScanToken(token);
                    if (code == -1)
                    {
                        throw new SnmpException(1002, FormatError("Unexpected EOF", lexer));
                    }
                }
            }
            else
            {
                while ((code = lexer.ScanToken(token)) != 90)
                {
                    if (code == -1)
                    {
                        throw new SnmpException(1002, FormatError("Unexpected EOF", lexer));
                    }
                }
            }
            // The syntax text is taken once ACCESS has been consumed and before the access value
            // is read.
            StoreSyntaxText(node, lexer);
            code = lexer.ScanToken(token);
            if (code < 91 || code > 96)
            {
                throw new SnmpException(1001, FormatError("Unexpected token " + token.GetText(), lexer));
            }
            // Access codes become Flags: read-only 2, read-create 3, read-write 4, write-only 5,
            // accessible-for-notify 6, and not-accessible 1.
            switch (code)
            {
                case 91:
                    node.Flags = 2;
                    break;
                case 93:
                    node.Flags = 3;
                    break;
                case 92:
                    node.Flags = 4;
                    break;
                case 94:
                    node.Flags = 5;
                    break;
                case 95:
                    node.Flags = 6;
                    break;
                default:
                    node.Flags = 1;
                    break;
            }
            if ((code = lexer.ScanToken(token)) != 100)
            {
                throw new SnmpException(1000, FormatError("Missing token STATUS" + token.GetText(), lexer));
            }
            // STATUS must be mandatory, optional, obsolete, current or deprecated (101 to 105);
            // recommended (106) is rejected.
            code = lexer.ScanToken(token);
            if (code < 101 || code > 105)
            {
                throw new SnmpException(1001, FormatError("Unexpected token " + token.GetText(), lexer));
            }
            // Remaining clauses up to "::=": DESCRIPTION is recorded, DEFVAL's braces are skipped,
            // and anything else, such as UNITS or REFERENCE, passes through the default branch.
            while ((code = lexer.ScanToken(token)) != 52)
            {
                if (code != -1)
                    switch (code)
                    {
                        case 136:
                            continue;
                        case 135:
                            node.Offset = lexer.Position;
                            if ((code = lexer.ScanToken(token)) != 136)
                            {
                                throw new SnmpException(1000, FormatError("Missing quotes", lexer));
                            }
                            if (CacheDescriptions)
                                node.Text = token.GetText();
                            continue;
                        // INDEX and AUGMENTS lists are flattened to names joined by commas, with
                        // IMPLIED dropped, so INDEX { IMPLIED ifName, ifIndex } becomes
                        // ifName,ifIndex. A later clause of either kind replaces an earlier one.
                        case 137:
                        case 146:
                            indexText.SetLength(0);
                            if ((code = lexer.ScanToken(token)) != 80)
                            {
                                throw new SnmpException(1000, FormatError("Missing token (", lexer));
                            }
                            while ((code = lexer.ScanToken(token)) != 81)
                            {
                                switch (code)
                                {
                                    case 84:
                                        indexText.Append(',');
                                        break;
                                    case 139:
                                        break;
                                    default:
                                        indexText.Append(token);
                                        break;
                                }
                            }
                            node.Prefix = indexText.GetText();
                            continue;
                        case 138:
                            if ((code = lexer.ScanToken(token)) != 80)
                            {
                                throw new SnmpException(1000, FormatError("Missing token (", lexer));
                            }
                            while ((code = lexer.ScanToken(token)) != 81)
                            {
                                if (code == -1)
                                {
                                    throw new SnmpException(1002, FormatError("Unexpected EOF", lexer));
                                }
                            }
                            continue;
                        default:
                            continue;
                    }
                throw new SnmpException(1002, FormatError("Unexpected EOF", lexer));
            }
            ParseOidValue(lexer, node);
            return node;
        }
        /// <summary>
        /// Turns the "D label number ..." text from ReadEnumList into a linked OidComponent2 list
        /// and returns its head. Empty text, or text not starting with "D ", gives null, so a list
        /// with no items yields null. The index starts past "D ", and the for loop's own increment
        /// steps over the space between pairs.
        /// </summary>
        private OidComponent2 ParseEnumValues(string text)
        {
            OidComponent2 first = null;
            OidComponent2 last = null;
            if (text.Length == 0)
                return null;
            if (text.IndexOf("D ", StringComparison.Ordinal) != 0)
                return null;
            int length = text.Length;
            // Trace for "D up 1 down 2": up spans 2 to 4 and 1 spans 5 to 6, and the next pass
            // starts at 7 and reads down and 2. A trailing label with no number ends the loop. A
            // number that fails to parse keeps the item with whatever Number it was created with.
            for (int i = 2; i < length; i++)
            {
                int nameStart = i;
                while (i < length && MibLexer.IsWhitespace(text[i]))
                    i++;
                while (i < length && !MibLexer.IsWhitespace(text[i]))
                    i++;
                if (i == length)
                {
                    break;
                }
                int nameEnd = i;
                while (i < length && MibLexer.IsWhitespace(text[i]))
                    i++;
                int numberStart = i;
                while (i < length && !MibLexer.IsWhitespace(text[i]))
                    i++;
                OidComponent2 item = new OidComponent2();
                try
                {
                    item.Number = Int32.Parse(SnmpConvert.SubstringBetween(text, numberStart, i));
                }
                catch (Exception)
                {
                }
                item.Name = SnmpConvert.SubstringBetween(text, nameStart, nameEnd);
                if (first == null)
                {
                    first = last = item;
                }
                else
                {
                    last.Next = item;
                    last = item;
                }
            }
            return first;
        }
        /// <summary>
        /// Creates a definition tagged with the current module in Type and the lexer's
        /// GetAllComments() string in Syntax, and returns it. The first definition of a label goes
        /// into DefinitionsByName, and later ones are appended at the end of the Parent chain, so
        /// FindDefinition meets them in load order. Example: DisplayString defined by two modules
        /// leaves the first in the table and the second as its Parent.
        /// </summary>
        private MibDefinition2 AddDefinition(MibLexer lexer, string label, int baseType, string hint, OidComponent2 values)
        {
            MibDefinition2 definition = new MibDefinition2();
            definition.Label = label;
            definition.Syntax = lexer.GetAllComments();
            definition.Type = lexer.ModuleName;
            definition.Value = baseType;
            definition.Description = hint;
            definition.Index = values;
            MibDefinition2 last = (MibDefinition2)DefinitionsByName[label];
            if (last != null)
            {
                // Walks to the last definition, because the chain only grows at its tail.
                for (; last.Parent != null; last = last.Parent) { }
                last.Parent = definition;
            }
            else
            {
                DefinitionsByName[label] = definition;
            }
            return definition;
        }
        /// <summary>
        /// Walks the chain for label and returns the first definition made in the current module,
        /// or in the module the label is imported from according to lexer.Items and lexer.Others;
        /// returns null if there is none. Example: in a module importing DisplayString from
        /// SNMPv2-TC, a chain whose first entry comes from another module skips that entry and
        /// returns the SNMPv2-TC one.
        /// </summary>
        private MibDefinition2 FindDefinition(MibLexer lexer, string label)
        {
            MibDefinition2 definition = (MibDefinition2)DefinitionsByName[label];
            for (; definition != null; definition = definition.Parent)
            {
                if (definition.Type.Equals(lexer.ModuleName))
                {
                    break;
                }
                int index = lexer.Items.IndexOf(label);
                if (index != -1 && definition.Type.Equals(lexer.Others[index]))
                {
                    break;
                }
            }
            return definition;
        }
        /// <summary>
        /// Reads the OID value and turns each numbered part into a node: every part except the last
        /// becomes an intermediate node, and the last gives the defined node its parent name and
        /// sub-id before AddNode attaches it. A part without a name takes its predecessor's name
        /// plus "-" and its number and is flagged as generated. Trace for { enterprises 42 1 2 }:
        /// enterprises-42 under enterprises with sub-id 42, then enterprises-42-1 under it with
        /// sub-id 1, and the node gets parent enterprises-42-1 and sub-id 2.
        /// </summary>
        private void ParseOidValue(MibLexer lexer, MibNode2 node)
        {
            ObjectList2 parts = ParseOidComponents(lexer);
            string previous = null;
            int i = 0;
            while (i < parts.Count)
            {
                SymbolInfo part = (SymbolInfo)parts[i];
                // previous starts as the first part's parent label and then tracks the latest
                // part's Module, so a part with no parent label hangs under the part before it.
                if (previous == null)
                    previous = part.SourceName;
                bool generated = false;
                // Parts with no number, such as the bare first label in { iso org(3) }, create
                // nothing; they only seed previous.
                if (part.Slot != -1)
                {
                    if (part.SourceName == null || part.SourceName.Length == 0)
                    {
                        part.SourceName = previous;
                    }
                    if (part.Module == null || part.Module.Length == 0)
                    {
                        if (previous != null && previous.Length > 0)
                        {
                            part.Module = previous + "-" + part.Slot.ToString();
                        }
                        else
                        {
                            part.Module = part.Slot.ToString() ?? "";
                        }
                        generated = true;
                    }
                    previous = part.Module;
                    if (i == parts.Count - 1)
                    {
                        node.ModuleName = part.SourceName;
                        node.SubId = part.Slot;
                    }
                    else
                    {
                        AddIntermediateNode(lexer, part.Module, part.SourceName, part.Slot, generated);
                    }
                }
                i++;
            }
            AddNode(lexer, node);
        }
        /// <summary>
        /// Reads a NOTIFICATION-TYPE up to "::=": STATUS is checked, DESCRIPTION recorded, and the
        /// OBJECTS list stored in Alias as token texts joined without spaces, braces included, such
        /// as {ifIndex,ifAdminStatus}. Other clauses are passed over. The 3 is the value
        /// GetKindName maps to NOTIFICATION-TYPE.
        /// </summary>
        private void ParseNotificationType(MibLexer lexer, string name)
        {
            MibNode2 node = new MibNode2(lexer, name, 3);
            OidBuilder token = new OidBuilder();

            int code;
            while ((code = lexer.ScanToken(token)) != 52)
            {
                switch (code)
                {
                    case -1:
                        throw new SnmpException(1002, FormatError("Unexpected EOF", lexer));
                    case 100:
                        code = lexer.ScanToken(token);
                        switch (code)
                        {
                            case 104:
                            case 103:
                            case 105:
                                break;
                            default:
                                throw new SnmpException(1001, FormatError("Unexpected token " + token.GetText(), lexer));
                        }
                        break;
                    case 111:
                        string objects = "";
                        while ((code = lexer.ScanToken(token)) != 81)
                        {
                            if (code == -1)
                                throw new SnmpException(1002, FormatError("Unexpected EOF", lexer));
                            objects += token.GetText();
                        }
                        objects += token.GetText();
                        node.Alias = objects;
                        break;
                    case 135:
                        node.Offset = lexer.Position;
                        if ((code = lexer.ScanToken(token)) != 136)
                        {
                            throw new SnmpException(1000, FormatError("Token " + token.GetText() + " instead of \" was found", lexer));
                        }
                        if (CacheDescriptions)
                            node.Text = token.GetText();
                        break;
                }
            }

            ParseOidValue(lexer, node);
        }
        /// <summary>
        /// OBJECTS must come right after OBJECT-GROUP. Otherwise the error goes to OnError and the
        /// method returns having consumed only that one token, leaving the rest of the macro to the
        /// main loop. The object list is not stored; only STATUS is checked and DESCRIPTION
        /// recorded. The 5 is OBJECT-GROUP in GetKindName.
        /// </summary>
        private void ParseObjectGroup(MibLexer lexer, string name)
        {
            MibNode2 node = new MibNode2(lexer, name, 5);
            OidBuilder token = new OidBuilder();
            int code;
            if ((code = lexer.ScanToken(token)) != 111)
            {
                OnError(1000, FormatError("Token " + token + " instead of OBJECTS was found", lexer));
                return;
            }
            while ((code = lexer.ScanToken(token)) != 52)
            {
                if (code != -1)
                    switch (code)
                    {
                        case 100:
                            code = lexer.ScanToken(token);
                            switch (code)
                            {
                                case 104:
                                case 103:
                                case 105:
                                    break;
                                default:
                                    throw new SnmpException(1001, FormatError("Unexpected token " + token + " was found", lexer));
                            }
                            continue;
                        case 135:
                            node.Offset = lexer.Position;
                            if ((code = lexer.ScanToken(token)) != 136)
                            {
                                throw new SnmpException(1000, FormatError("Missing quotes", lexer));
                            }
                            if (CacheDescriptions)
                                node.Text = token.GetText();
                            continue;
                        default:
                            continue;
                    }
                throw new SnmpException(1002, FormatError("Unexpected EOF", lexer));
            }
            ParseOidValue(lexer, node);
        }
        /// <summary>
        /// Same clause handling as ParseObjectGroup, without the leading OBJECTS check; 1 is the
        /// kind ParseObjectIdentifier also uses.
        /// </summary>
        private void ParseObjectIdentity(MibLexer lexer, string name)
        {
            MibNode2 node = new MibNode2(lexer, name, 1);
            OidBuilder token = new OidBuilder();
            int code;
            while ((code = lexer.ScanToken(token)) != 52)
            {
                if (code != -1)
                    switch (code)
                    {
                        case 100:
                            code = lexer.ScanToken(token);
                            switch (code)
                            {
                                case 104:
                                case 103:
                                case 105:
                                    break;
                                default:
                                    throw new SnmpException(1001, FormatError("Unexpected token " + token + " was found", lexer));
                            }
                            continue;
                        case 135:
                            node.Offset = lexer.Position;
                            if ((code = lexer.ScanToken(token)) != 136)
                            {
                                throw new SnmpException(1000, FormatError("Missing quotes", lexer));
                            }
                            if (CacheDescriptions)
                                node.Text = token.GetText();
                            continue;
                        default:
                            continue;
                    }
                throw new SnmpException(1002, FormatError("Unexpected EOF", lexer));
            }
            ParseOidValue(lexer, node);
        }
        /// <summary>
        /// Like ParseObjectGroup, but the macro must begin with NOTIFICATIONS (188); 6 is
        /// NOTIFICATION-GROUP in GetKindName.
        /// </summary>
        private void ParseNotificationGroup(MibLexer lexer, string name)
        {
            MibNode2 node = new MibNode2(lexer, name, 6);
            OidBuilder token = new OidBuilder();
            int code;
            if ((code = lexer.ScanToken(token)) != 188)
            {
                OnError(1001, FormatError("Unexpected token " + token + " was found", lexer));
                return;
            }
            while ((code = lexer.ScanToken(token)) != 52)
            {
                if (code != -1)
                    switch (code)
                    {
                        case 100:
                            code = lexer.ScanToken(token);
                            switch (code)
                            {
                                case 104:
                                case 103:
                                case 105:
                                    break;
                                default:
                                    throw new SnmpException(1001, FormatError("Unexpected token " + token + " was found", lexer));
                            }
                            continue;
                        case 135:
                            node.Offset = lexer.Position;
                            if ((code = lexer.ScanToken(token)) != 136)
                            {
                                throw new SnmpException(1000, FormatError("Missing quotes", lexer));
                            }
                            if (CacheDescriptions)
                                node.Text = token.GetText();
                            continue;
                        default:
                            continue;
                    }
                throw new SnmpException(1002, FormatError("Unexpected EOF", lexer));
            }
            ParseOidValue(lexer, node);
        }
        /// <summary>
        /// Keeps only DESCRIPTION from an AGENT-CAPABILITIES body and skips every other clause up
        /// to "::="; kind 8 is reported as CAPABILITIES.
        /// </summary>
        private void ParseAgentCapabilities(MibLexer lexer, string name)
        {
            MibNode2 node = new MibNode2(lexer, name, 8);
            OidBuilder token = new OidBuilder();
            int code;
            while ((code = lexer.ScanToken(token)) != 52)
            {
                if (code != -1)
                {
                    if (code != 135)
                    {
                        continue;
                    }
                    node.Offset = lexer.Position;
                    if ((code = lexer.ScanToken(token)) != 136)
                    {
                        throw new SnmpException(1000, FormatError("Missing quotes", lexer));
                    }
                    if (CacheDescriptions)
                        node.Text = token.GetText();
                    continue;
                }
                throw new SnmpException(1002, FormatError("Unexpected EOF", lexer));
            }
            ParseOidValue(lexer, node);
        }
        /// <summary>
        /// Same as ParseAgentCapabilities with kind 7, except that end of input is reported through
        /// OnError and the node is dropped instead of an exception being thrown.
        /// </summary>
        private void ParseModuleCompliance(MibLexer lexer, string name)
        {
            MibNode2 node = new MibNode2(lexer, name, 7);
            OidBuilder token = new OidBuilder();
            int code;
            while ((code = lexer.ScanToken(token)) != 52)
            {
                if (code != -1)
                {
                    if (code != 135)
                    {
                        continue;
                    }
                    node.Offset = lexer.Position;
                    if ((code = lexer.ScanToken(token)) != 136)
                    {
                        throw new SnmpException(1000, FormatError("Missing quotes", lexer));
                    }
                    if (CacheDescriptions)
                        node.Text = token.GetText();
                    continue;
                }
                OnError(1002, FormatError("Unexpected EOF", lexer));
                return;
            }
            ParseOidValue(lexer, node);
        }
        /// <summary>
        /// Registers a TRAP-TYPE node, whose ModuleName holds the enterprise text. If that
        /// enterprise resolves, as "MODULE!name" or a plain name, the trap is also merged into the
        /// tree under it. LoadedNodes keeps one entry per name and GetModuleName() pair. A repeat
        /// adds the new source and module to the existing entry unless that source is already
        /// listed, and the new node is not added.
        /// </summary>
        private void AddTrapNode(MibLexer lexer, MibNode2 node)
        {
            string module = node.GetModuleName();
            MibNode2 parent = FindNodeByQualifiedName(node.ModuleName);
            if (parent != null)
            {
                MergeNode(parent, node, lexer);
            }
            for (int i = 0; i < LoadedNodes.Count; i++)
            {
                MibNode2 existing = (MibNode2)LoadedNodes[i];
                if (existing.Name.Equals(node.Name) && module.Equals(existing.GetModuleName()))
                {
                    string source = lexer.GetAllComments();
                    if (!existing.Sources.Contains(source))
                    {
                        existing.Sources.Add(source);
                        existing.Modules.Add(lexer.ModuleName);
                    }
                    return;
                }
            }
            LoadedNodes.Add(node);
        }
        /// <summary>
        /// Reads an SNMPv1 TRAP-TYPE. ENTERPRISE accepts a label or { label }, VARIABLES is kept in
        /// Alias as joined token texts, and the value after "::=" must be a plain number, which
        /// becomes SubId. Example: coldStart with ENTERPRISE snmp and ::= 0 gives ModuleName snmp
        /// and SubId 0. A trap without ENTERPRISE throws; end of input before "::=" is reported,
        /// and nothing is stored.
        /// </summary>
        private void ParseTrapType(MibLexer lexer, string name)
        {
            TypedMibNode node = new TypedMibNode(lexer, name);
            OidBuilder token = new OidBuilder();
            int code;
            while ((code = lexer.ScanToken(token)) != 52)
            {
                switch (code)
                {
                    case -1:
                        OnError(1002, FormatError("Unexpected EOF", lexer));
                        return;
                    case 135:
                        node.Offset = lexer.Position;
                        if ((code = lexer.ScanToken(token)) != 136)
                        {
                            throw new SnmpException(1000, FormatError("Missing quotes", lexer));
                        }
                        if (CacheDescriptions)
                            node.Text = token.GetText();
                        break;
                    case 201:
                        OidBuilder variables = new OidBuilder();
                        while ((code = lexer.ScanToken(token)) != 81)
                        {
                            if (code == -1)
                            {
                                OnError(1002, FormatError("Unexpected EOF", lexer));
                                return;
                            }
                            variables.Append(token);
                        }
                        variables.Append(token);
                        node.Alias = variables.GetText();
                        break;
                    case 162:
                        if ((code = lexer.ScanToken(token)) == 80)
                        {
                            if ((code = lexer.ScanToken(token)) != 59)
                            {
                                throw new SnmpException(1000, FormatError("Missing label", lexer));
                            }
                            node.ModuleName = token.GetText();
                            if ((code = lexer.ScanToken(token)) != 81)
                            {
                                throw new SnmpException(1000, FormatError("Missing }", lexer));
                            }
                        }
                        else
                        {
                            if (code != 59)
                            {
                                throw new SnmpException(1000, FormatError("Missing label", lexer));
                            }
                            node.ModuleName = token.GetText();
                        }
                        break;
                }
            }
            code = lexer.ScanToken(token);
            if (code != 129 || node.ModuleName == null)
            {
                throw new SnmpException(1001, FormatError("Unexpected token " + token + " was found", lexer));
            }
            node.SubId = System.Int32.Parse(token.GetText());
            AddTrapNode(lexer, node);
        }
        /// <summary>
        /// Maps the node's Depth to the macro name used in reports; 8 yields CAPABILITIES, and any
        /// value outside 0 to 8 yields "".
        /// </summary>
        private string GetKindName(MibNode2 node)
        {
            string kind;
            switch (node.Depth)
            {
                case 0:
                    kind = "OBJECT-TYPE";
                    break;
                case 1:
                    kind = "OBJECT-IDENTITY";
                    break;
                case 2:
                    kind = "MODULE-IDENTITY";
                    break;
                case 3:
                    kind = "NOTIFICATION-TYPE";
                    break;
                case 4:
                    kind = "TRAP-TYPE";
                    break;
                case 5:
                    kind = "OBJECT-GROUP";
                    break;
                case 6:
                    kind = "NOTIFICATION-GROUP";
                    break;
                case 7:
                    kind = "MODULE-COMPLIANCE";
                    break;
                case 8:
                    kind = "CAPABILITIES";
                    break;
                default:
                    kind = "";
                    break;
            }
            return kind;
        }
        /// <summary>
        /// A one-item list is reported as that item's text; any other count, including zero, uses
        /// the list's own ToString.
        /// </summary>
        private string ListToString(ObjectList2 list)
        {
            object value = list.Count == 1 ? list[0] : list;
            return value.ToString();
        }
        /// <summary>
        /// Walks node and its subtree depth first, children in list order, building each child's
        /// OID by appending "." and its SubId (no dot when the parent OID is empty). With
        /// ActionState equal to the node's Depth, it raises a trap event. Otherwise it raises a MIB
        /// node event when reportMibNodes is true and the node has a name. A nameless node is not
        /// reported, but its children still are.
        /// </summary>
        private void ReportNode(MibNode2 node, string oid, bool reportMibNodes)
        {
            MibNode2 saved = null;
            if (ActionState == node.Depth)
                RaiseTrapNode(node.Name, node.SubId, node.GetModuleName(), node.Alias, node.GetValue(), null, ListToString(node.Modules), ListToString(node.Sources));
            else if (reportMibNodes && node.Name.Length > 0)
            {
                // CurrentNode points at the reported node during the callback so the listener can
                // use the GetCurrent accessors; finally restores it even if the listener throws.
                saved = CurrentNode;
                CurrentNode = node;
                try
                {
                    RaiseMibNode(node.Name, oid, node.Depth, GetKindName(node), node.Width, node.LeafValue, node.Flags, node.Prefix, node.GetModuleName(),
                     node.GetValue(), ListToString(node.Modules), ListToString(node.Sources));
                }
                finally
                {
                    CurrentNode = saved;
                }
            }
            if (node.Children == null)
                return;
            for (int i = 0; i < node.Children.Count; i++)
            {
                MibNode2 child = (MibNode2)node.Children[i];
                string childOid = oid;
                if (childOid.Length > 0)
                {
                    childOid += ".";
                }
                childOid += child.SubId.ToString();
                ReportNode(child, childOid, reportMibNodes);
            }
        }
        /// <summary>
        /// Accepts "MODULE!name" or a plain name. "IF-MIB!ifIndex" looks up ifIndex owned by
        /// IF-MIB; without '!', the module is empty, which FindNode treats as matching any module.
        /// </summary>
        private MibNode2 FindNodeByQualifiedName(string name)
        {
            int separator = name.IndexOf('!');
            string module = "";
            if (separator != -1)
            {
                module = SnmpConvert.SubstringBetween(name, 0, separator);
                name = SnmpConvert.SubstringFrom(name, separator + 1);
            }
            return FindNode(name, module, null, null);
        }
        /// <summary>
        /// Enabling the cache keeps an existing cache. Disabling it drops the cache, and with no
        /// cache every module check treats the module as not loaded. Disabling it also turns
        /// auto-loading off.
        /// </summary>
        private void SetCacheMibs(bool enabled)
        {
            if (enabled && LoadedModules != null)
                return;
            if (!enabled)
                AutoLoad = false;
            LoadedModules = enabled ? new ObjectList2() : null;
        }
        private bool IsCachingMibs()
        {
            return LoadedModules != null;
        }
        /// <summary>
        /// Turning auto-load on also turns the cache on, so the LoadedModules checks in
        /// ParseModuleHeader and LoadMibFile are active while imports load. Turning auto-load off
        /// leaves the cache as it is.
        /// </summary>
        private void SetAutoLoad(bool enabled)
        {
            if (enabled)
                SetCacheMibs(true);
            AutoLoad = enabled;
        }
        private bool IsAutoLoadEnabled()
        {
            return AutoLoad;
        }
        /// <summary>
        /// Each setting is read when IsQuery() is true and written when it is false. The read-only
        /// settings return "" on a write.
        /// </summary>
        protected internal override string GetProperty(MibSetting setting)
        {
            if (setting.IsNamed("UndefinedSymbols"))
            {
                if (!setting.IsQuery())
                {
                    return "";
                }
                return GetUndefinedSymbols();
            }
            if (setting.IsNamed("CacheMibs"))
            {
                if (!setting.IsQuery())
                {
                    SetCacheMibs(setting.GetBoolValue());
                    return "";
                }
                return IsCachingMibs().ToString() ?? "";
            }
            if (setting.IsNamed("AutoLoadMibs"))
            {
                if (!setting.IsQuery())
                {
                    SetAutoLoad(setting.GetBoolValue());
                    return "";
                }
                return IsAutoLoadEnabled().ToString() ?? "";
            }
            if (setting.IsNamed("MibFolder"))
            {
                if (!setting.IsQuery())
                {
                    SetMibFolder(setting.GetValue());
                    return "";
                }
                return GetMibFolder() ?? "";
            }
            if (setting.IsNamed("CacheDescriptions"))
            {
                if (!setting.IsQuery())
                {
                    CacheDescriptions = setting.GetBoolValue();
                    return "";
                }
                return CacheDescriptions.ToString() ?? "";
            }
            if (setting.IsNamed("ReturnEnumValues"))
            {
                if (!setting.IsQuery())
                {
                    return "";
                }
                return GetCurrentEnumValues();
            }
            if (setting.IsNamed("CheckNoKnownRoots"))
            {
                if (!setting.IsQuery())
                {
                    CheckNoKnownRoots = setting.GetBoolValue();
                    return "";
                }
                return CheckNoKnownRoots.ToString() ?? "";
            }
            // DisplayHint, NodeIsScalar and NodeIsColumnar answer only queries; a write to them
            // falls through to base.GetProperty.
            if (setting.IsNamed("DisplayHint") && setting.IsQuery())
            {
                return GetCurrentDisplayHint();
            }
            if (setting.IsNamed("NodeIsScalar") && setting.IsQuery())
            {
                return (CurrentNode != null ? (CurrentNode.IsPlainValue().ToString() ?? "") : "false");
            }
            if (setting.IsNamed("NodeIsColumnar") && setting.IsQuery())
            {
                return (CurrentNode != null ? (CurrentNode.HasPrefixedParent().ToString() ?? "") : "false");
            }
            if (setting.IsNamed("MibExtensions"))
            {
                if (!setting.IsQuery())
                {
                    // Stored trimmed; LoadImportedModule compares it with ".mib" exactly.
                    MibExtension = setting.GetTrimmedValue();
                    return "";
                }
                return MibExtension;
            }
            // Any setting not named here is handled by MibBase.
            return base.GetProperty(setting);
        }
        /// <summary>
        /// The source is a file path, or an inline MIB string starting with "[id]"; LoadMibSource
        /// tells them apart.
        /// </summary>
        public void Load(string source)
        {
            LoadMibSource(source);
        }
        /// <summary>
        /// Raises a MIB node event for each direct child of CurrentNode, not deeper ones. Each OID
        /// is the current OID plus "." and the child's SubId, and CurrentNode is switched to each
        /// child for its callback and then restored. Unlike ReportCurrent, it does not check
        /// ActionState.
        /// </summary>
        public void ReportChildren()
        {
            if (CurrentNode.Children == null)
                return;
            string oid = GetCurrentOid();
            MibNode2 parent = CurrentNode;
            for (int i = 0; i < parent.Children.Count; i++)
            {
                MibNode2 child = (MibNode2)parent.Children[i];
                CurrentNode = child;
                try
                {
                    RaiseMibNode(child.Name, oid + "." + child.SubId.ToString(), child.Depth, GetKindName(child), child.Width, child.LeafValue, child.Flags, child.Prefix, child.GetModuleName(), child.GetValue(), ListToString(child.Modules), ListToString(child.Sources));
                }
                finally
                {
                    CurrentNode = parent;
                }
            }
        }
        /// <summary>
        /// Reports CurrentNode and its whole subtree as MIB node events. Because ReportAll holds
        /// ActionState at 3 during its walk, a listener callback that calls this method in the
        /// middle of that walk throws here.
        /// </summary>
        public void ReportCurrent()
        {
            if (ActionState != -1)
            {
                throw new SnmpException(700, "Busy performing current action.");
            }
            ReportNode(CurrentNode, GetCurrentOid(), true);
        }
        /// <summary>
        /// First raises a trap event for each entry of LoadedNodes, then walks the whole tree with
        /// ActionState 3, so only nodes of Depth 3 are reported, again as trap events. The starting
        /// OID "1" never reaches the listener, because RaiseTrapNode takes no OID. ActionState
        /// returns to -1 in finally even if a callback throws.
        /// </summary>
        public void ReportAll()
        {
            if (ActionState != -1)
                throw new SnmpException(700, "Busy performing current action.");
            for (int i = 0; i < LoadedNodes.Count; i++)
            {
                TypedMibNode trap = (TypedMibNode)LoadedNodes[i];
                RaiseTrapNode(trap.Name, trap.SubId, trap.GetModuleName(), trap.Alias, trap.GetValue(), null, ListToString(trap.Modules), ListToString(trap.Sources));
            }
            try
            {
                ActionState = 3;
                ReportNode(RootNode, "1", false);
            }
            finally
            {
                ActionState = -1;
            }
        }
        /// <summary>
        /// Moves CurrentNode to the node named by a path whose parts are separated by '.' or ':'.
        /// An empty name selects the root, and a name starting with V1TRAP:: in any case goes to
        /// SelectTrap. A first label is resolved by FindNodeByQualifiedName, with hidden nodes
        /// excluded, and a first number among the root's children, so "1.3.6" starts at iso. Later
        /// parts are looked up among the previous node's children by number or name.
        /// </summary>
        public void SelectNode(string name)
        {
            MibNode2 parent = null;
            MibNode2 found = null;
            OidBuilder part = new OidBuilder();
            bool hex = false;
            if (name.Length == 0)
            {
                CurrentNode = RootNode;
            }
            else if (name.ToLower(CultureInfo.InvariantCulture).StartsWith("V1TRAP::".ToLower(CultureInfo.InvariantCulture), StringComparison.Ordinal))
            {
                name = SnmpConvert.SubstringBetween(name, "V1TRAP::".Length, name.Length);
                SelectTrap(name);
            }
            else
            {
                // Characters accumulate into part. The last character of name is appended, and i
                // is pushed past the end so the final part is handled in the same pass; a
                // separator at position 0 is skipped.
                for (int i = 0; i < name.Length; i++)
                {
                    char c = name[i];
                    if (c != '.' && c != ':')
                    {
                        part.Append(c);
                        if (i < name.Length - 1)
                            continue;
                        i++;
                    }
                    if (i == 0)
                    {
                        continue;
                    }
                    string label = part.GetText();
                    if (label.StartsWith("0x", StringComparison.Ordinal) || label.StartsWith("0X", StringComparison.Ordinal))
                    {
                        hex = true;
                        label = SnmpConvert.SubstringFrom(label, 2);
                    }
                    // A part that does not parse as a number keeps -1 and is looked up as a label,
                    // so a part made only of digits is always treated as a number.
                    int number = -1;
                    try
                    {
                        number = hex ? (int)SnmpConvert.ParseHexLong(label) : SnmpConvert.ParseInt(label);
                    }
                    catch (Exception)
                    {
                    }
                    if (parent == null)
                    {
                        if (number == -1)
                        {
                            found = FindNodeByQualifiedName(label);
                            if (found != null && found.IsHidden)
                                found = null;
                        }
                        else
                        {
                            found = RootNode.FindChildById(number);
                        }
                    }
                    else
                    {
                        found = number != -1 ? parent.FindChildById(number) : parent.FindChildByName(label);
                    }
                    // With StrictLookup off and a matched prefix, the unmatched tail, taken from
                    // the separator before the failing part, is appended to the parent's name,
                    // full path and qualified name in a new node that is not attached to the tree.
                    // Example: ifEntry.99.5 with no child 99 selects a node named ifEntry.99.5
                    // that carries ifEntry's modules.
                    if (found == null)
                    {
                        if (StrictLookup || parent == null)
                        {
                            throw new SnmpException(1003, "Mibnode \"" + name + "\" could not be located.");
                        }
                        int start = i - part.GetLength() - 1;
                        string rest = SnmpConvert.SubstringFrom(name, start);
                        CurrentNode = new MibNode2(null, parent.Name + rest, parent.GetFullPath() + rest, 0);
                        CurrentNode.QualifiedName = parent.QualifiedName + rest;
                        CurrentNode.Modules.AddRange(parent.Modules);
                        return;
                    }
                    parent = found;
                    // The separator that ended this part decides whether the next part is read as
                    // hex: after ':' it is, so ifEntry:a selects child 10 of ifEntry.
                    hex = c == ':';
                    part = new OidBuilder();
                }
                CurrentNode = parent;
            }
        }
        /// <summary>
        /// Resolves "enterprise.trap" to an entry of LoadedNodes by splitting at the last '.'; a
        /// name with no '.', or one starting with '.', throws. The trap part is a number (decimal
        /// or 0x) compared with SubId, or else a name compared through SnmpConvert.Et. The
        /// enterprise is compared with each entry's GetModuleName(). Example: snmp.0 selects the
        /// trap with SubId 0 whose enterprise matches snmp.
        /// </summary>
        private void SelectTrap(string name)
        {
            string enterprise = null;
            string trap = null;
            int dot = name.LastIndexOf('.');
            if (dot <= 0)
            {
                throw new SnmpException(1003, "SNMP V1 Trap \"" + name + "\" could not be located.");
            }
            enterprise = SnmpConvert.SubstringBetween(name, 0, dot);
            trap = SnmpConvert.SubstringFrom(name, dot + 1);
            int number = -1;
            bool hex = false;
            if (trap.StartsWith("0x", StringComparison.Ordinal) || trap.StartsWith("0X", StringComparison.Ordinal))
            {
                hex = true;
                trap = SnmpConvert.SubstringFrom(trap, 2);
            }
            try
            {
                number = hex ? (int)SnmpConvert.ParseHexLong(trap) : SnmpConvert.ParseInt(trap);
            }
            catch (Exception)
            {
            }
            // SelectNode is used only to turn the enterprise path into a node name, so CurrentNode
            // is restored afterwards; a failed lookup leaves the raw enterprise text in use.
            MibNode2 saved = CurrentNode;
            string enterpriseName = enterprise;
            try
            {
                try
                {
                    SelectNode(enterprise);
                    enterpriseName = CurrentNode.Name;
                }
                catch (SnmpException)
                {
                }
            }
            finally
            {
                CurrentNode = saved;
            }
            for (int i = 0; i < LoadedNodes.Count; i++)
            {
                MibNode2 node = (MibNode2)LoadedNodes[i];
                string module = node.GetModuleName();
                string label = node.Name;
                if (number >= 0 && node.SubId != number)
                {
                    continue;
                }
                if (number < 0 && !SnmpConvert.Et(label, trap))
                {
                    continue;
                }
                if (SnmpConvert.Et(module, enterpriseName))
                {
                    CurrentNode = node;
                    return;
                }
            }
            throw new SnmpException(1003, "SNMP V1 Trap \"" + name + "\" could not be located.");
        }
        /// <summary>
        /// A source starting with "[" is an inline MIB with an id; anything else is a file path. If
        /// that throws IOException, the source text itself is parsed as MIB content from its
        /// Latin-1 bytes. An SnmpException from that attempt is rethrown with a message saying
        /// either the file was missing or the content was not a valid MIB. Other exceptions pass
        /// through unchanged.
        /// </summary>
        internal void LoadMibSource(string source)
        {
            try
            {
                if (source.StartsWith("[", StringComparison.Ordinal))
                    LoadMibString(source);
                else
                    LoadMibFile(source);
            }
            catch (IOException)
            {
                try
                {
                    LoadMibBytes(SnmpConvert.GetLatin1Bytes(source));
                }
                catch (SnmpException ex)
                {
                    string message =
                    "Could not load mib. Either the file could not be found or the content was not a valid mib. [" + ex.s() + "].";
                    throw new SnmpException(ex.M(), message);
                }
            }
        }
        /// <summary>
        /// Parses raw bytes without a LoadedModules check or a lexer.Load call, unlike
        /// LoadMibString and LoadMibFile. The stream is closed in finally, and an IOException from
        /// closing is ignored.
        /// </summary>
        internal void LoadMibBytes(byte[] data)
        {
            CharSource stream = null;
            try
            {
                stream = new ByteStream(data);
                MibLexer lexer = new MibLexer(stream);
                ParseMibStream(lexer);
            }
            finally
            {
                if (stream != null)
                {
                    try
                    {
                        stream.Close();
                    }
                    catch (IOException)
                    {
                    }
                }
            }
        }
        /// <summary>
        /// Expects "[id]text": the id runs from index 1 to the first ']' after it, and only the
        /// text after ']' is parsed. Example: "[MY-MIB]MY-MIB DEFINITIONS ::= BEGIN ... END" loads
        /// with id MY-MIB. The id goes into LoadedModules before parsing, so with caching on a
        /// second string with the same id is ignored.
        /// </summary>
        internal void LoadMibString(string text)
        {
            int end = text.IndexOf(']', 1);
            if (end < 0)
                throw new SnmpException(1003, "Failed to find mib string identifier at the beginning of mib string.");
            string id = SnmpConvert.SubstringBetween(text, 1, end);
            text = SnmpConvert.SubstringFrom(text, end + 1);
            if (LoadedModules != null && LoadedModules.Contains(id))
                return;
            CharSource stream = null;
            try
            {
                stream = new ByteStream(SnmpConvert.GetBytes(text));
                if (LoadedModules != null)
                    LoadedModules.Add(id);
                MibLexer lexer = new MibLexer(stream);
                lexer.Load(id);
                ParseMibStream(lexer);
            }
            finally
            {
                if (stream != null)
                {
                    try
                    {
                        stream.Close();
                    }
                    catch (IOException)
                    {
                    }
                }
            }
        }
        /// <summary>
        /// Parses the file at path unless that path is already in LoadedModules. The path is
        /// recorded before parsing starts, so with caching on a later load of the same path returns
        /// at once even if this parse threw.
        /// </summary>
        internal void LoadMibFile(string path)
        {
            if (LoadedModules != null && LoadedModules.Contains(path))
                return;
            tN(0);
            CharSource stream = null;
            try
            {
                stream = new FileSource(path);
                if (LoadedModules != null)
                    LoadedModules.Add(path);
                MibLexer lexer = new MibLexer(stream);
                lexer.Load(path);
                ParseMibStream(lexer);
            }
            finally
            {
                if (stream != null)
                {
                    try
                    {
                        stream.Close();
                    }
                    catch (IOException)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Main parse loop with two states. State 2 is between modules, where only a module name,
        /// DEFINITIONS or a skipped braced block is accepted. State 1 is inside a module body,
        /// where each token goes to a Parse method or a short inline rule. The loop ends at end of
        /// input (-1), then retries pending nodes and checks that something was attached under a
        /// root child; a -2 code from the lexer always throws.
        /// </summary>
        internal void ParseMibStream(MibLexer lexer)
        {
            int state = 2;
            ObjectList2 macros = new ObjectList2();
            OidBuilder buffer = new OidBuilder();
            OidBuilder name = new OidBuilder();
            OidBuilder typeName = new OidBuilder();
            OidBuilder token = new OidBuilder();
            MibNode2 lastObject = null;
            MibDefinition2 lastDefinition = null;
            int code = lexer.ScanToken(token);
            int rootCount;
            bool hasRoot;
            while (code != -1)
            {
                if (state == 2)
                {
                    switch (code)
                    {
                        case -2:
                            throw new SnmpException(1003, FormatError("Error in mib \"" + token.GetText() + "\"", lexer));
                        case 51:
                            state = 1;
                            // The header parse overwrites name. A result of -3 means this module
                            // was already loaded, and the whole stream, including the pending-node
                            // pass, is skipped.
                            code = ParseModuleHeader(lexer, name);
                            if (code == -1)
                            {
                                throw new SnmpException(1002, FormatError("Unexpected EOF", lexer));
                            }
                            if (code == -3)
                            {
                                return;
                            }
                            // A first body token that is not a label is handled again by the loop
                            // in state 1 without a new scan; a label is kept in both name and
                            // typeName.
                            if (code != 59)
                            {
                                continue;
                            }
                            typeName = new OidBuilder().Append(name.GetText());
                            break;
                        case 57:
                            throw new SnmpException(1001, FormatError("Unexpected token \"" + token.GetText() + "\"", lexer));
                        // A label before DEFINITIONS is remembered as the module name.
                        case 59:
                            name = new OidBuilder().Append(token.GetText());
                            break;
                        // A braced block between modules is skipped with its nesting counted.
                        case 80:
                            int braceDepth = 1;
                            while (braceDepth > 0)
                            {
                                OidBuilder skipped = new OidBuilder();
                                int inner = lexer.ScanToken(skipped);
                                if (inner == -1)
                                    throw new SnmpException(1002, FormatError("Unexpected EOF", lexer));
                                if (inner == 80)
                                    braceDepth++;
                                else if (inner == 81)
                                    braceDepth--;
                            }
                            break;
                        default:
                            throw new SnmpException(1003, FormatError("Invalid file format. Use of reserved word \"" + token.GetText() + "\"", lexer));
                    }
                }
                else
                {
                    int macroCode;
                    switch (code)
                    {
                        case 110:
                        case 112:
                        case 120:
                        case 130:
                        case 156:
                        case 157:
                        case 158:
                        case 160:
                        case 169:
                        case 186:
                            // A macro keyword followed by MACRO is a macro definition: its name is
                            // recorded, and everything from "::= BEGIN" to END is skipped before
                            // scanning resumes.
                            if (lexer.NextToken(token) == 200)
                            {
                                macros.Add(name.GetText());
                                lexer.ScanToken(token);
                                if (lexer.ScanToken(token) != 52)
                                {
                                    throw new SnmpException(1000, FormatError("Missing ::= keyword", lexer));
                                }
                                if (lexer.ScanToken(token) != 53)
                                {
                                    throw new SnmpException(1000, FormatError("Missing BEGIN keyword", lexer));
                                }
                                while ((macroCode = lexer.ScanToken(token)) != 57)
                                {
                                    if (macroCode == -1)
                                    {
                                        throw new SnmpException(1002, FormatError("Unexpected EOF", lexer));
                                    }
                                }
                                code = lexer.ScanToken(token);
                                continue;
                            }
                            break;
                    }
                    switch (code)
                    {
                        case -2:
                            throw new SnmpException(1003, FormatError("Error in mib \"" + token.GetText() + "\"", lexer));
                        case 6:
                            ParseObjectIdentifier(lexer, name.GetText());
                            break;
                        case 51:
                            throw new SnmpException(1004, FormatError("Nested mib \"" + token.GetText() + "\"", lexer));
                        // The assignment's result decides what happens next: END leaves the
                        // module, and a base type records a definition under typeName and
                        // remembers it for a following enumeration. SEQUENCE updates the last
                        // OBJECT-TYPE if its syntax label had no definition (Width 59).
                        case 52:
                            code = ParseTypeAssignment(lexer, name);
                            if (code == 57)
                            {
                                state = 2;
                            }
                            bool isBaseType;
                            switch (code)
                            {
                                case 2:
                                case 3:
                                case 4:
                                case 6:
                                case 64:
                                case 65:
                                case 66:
                                case 67:
                                case 68:
                                case 69:
                                case 70:
                                    isBaseType = true;
                                    break;
                                default:
                                    isBaseType = false;
                                    break;
                            }
                            if (isBaseType)
                            {
                                lastDefinition = AddDefinition(lexer, typeName.GetText(), code, "", null);
                            }
                            else if (code == 16 && lastObject != null && lastObject.Width == 59)
                            {
                                lastObject.Width = code;
                            }
                            break;
                        case 57:
                            state = 2;
                            break;
                        // A label names the next assignment or macro. It is copied into new
                        // builders because token is overwritten by every scan.
                        case 59:
                            name = new OidBuilder().Append(token.GetText());
                            typeName = new OidBuilder().Append(token.GetText());
                            break;
                        // An enumeration after a base-type assignment, as in Status ::= INTEGER {
                        // up(1), down(2) }, must end with "}" and is attached to the most recently
                        // recorded base-type definition. If there is none, the list is read and
                        // dropped.
                        case 80:
                            buffer.SetLength(0);
                            if (ReadEnumList(lexer, buffer) != 81)
                            {
                                throw new SnmpException(1003, FormatError("Bad mib", lexer));
                            }
                            if (lastDefinition != null)
                            {
                                lastDefinition.Index = ParseEnumValues(buffer.GetText());
                            }
                            break;
                        // A range or size after an assignment, as in Index ::= INTEGER (1..10), is
                        // skipped with its nesting counted.
                        case 82:
                            int parenDepth = 1;
                            while (parenDepth > 0)
                            {
                                int inner = lexer.ScanToken(buffer);
                                if (inner == -1)
                                    throw new SnmpException(1002, FormatError("Unexpected EOF", lexer));
                                if (inner == 82)
                                    parenDepth++;
                                else if (inner == 83)
                                    parenDepth--;
                            }
                            break;
                        case 120:
                            ParseModuleCompliance(lexer, name.GetText());
                            break;
                        case 130:
                            ParseModuleIdentity(lexer, name.GetText());
                            break;
                        case 156:
                            ParseNotificationType(lexer, name.GetText());
                            break;
                        case 157:
                            ParseNotificationGroup(lexer, name.GetText());
                            break;
                        case 169:
                            ParseAgentCapabilities(lexer, name.GetText());
                            break;
                        case 158:
                            ParseTrapType(lexer, name.GetText());
                            break;
                        case 110:
                            ParseObjectGroup(lexer, name.GetText());
                            break;
                        case 112:
                            ParseObjectIdentity(lexer, name.GetText());
                            break;
                        case 186:
                            lastObject = ParseObjectType(lexer, name.GetText());
                            break;
                        // A quoted string is accepted only as part of "string ALTNAME string",
                        // which is reported through OnError; any other string here throws.
                        case 136:
                            if (lexer.ScanToken(token) == 202 && lexer.ScanToken(token) == 136)
                            {
                                OnError(1001, FormatError("Unexpected token ALTNAME was found", lexer));
                            }
                            else
                            {
                                throw new SnmpException(1003, FormatError("Bad mib", lexer));
                            }
                            break;
                        // Other tokens are accepted only if their text is a keyword in TokenCodes,
                        // and they are then ignored.
                        default:
                            if (TokenCodes[token.GetText()] == null)
                            {
                                throw new SnmpException(1003, FormatError("Bad mib", lexer));
                            }
                            break;
                    }
                }
                code = lexer.ScanToken(token);
            }
            // Pending nodes are retried first against the module recorded for them, then against
            // the current module. A resolved node is shown again and re-indexed once; the remove
            // comes first because AddToIndex does not check for duplicates. It is then merged and
            // removed from both parallel lists, and i-- keeps the loop on the slot the next node
            // moved into.
            for (int i = 0; i < UnresolvedNodes.Count; i++)
            {
                MibNode2 node = (MibNode2)UnresolvedNodes[i];
                string module = (string)UnresolvedModules[i];
                MibNode2 parent = FindNode(node.GetModuleName(), module, null, null);
                if (parent == null)
                {
                    parent = FindNode(node.GetModuleName(), lexer.ModuleName, null, null);
                }
                if (parent != null)
                {
                    node.SetHidden(false);
                    RemoveFromIndex(node);
                    AddToIndex(node);
                    MergeNode(parent, node, lexer);
                    UnresolvedNodes.RemoveAt(i);
                    UnresolvedModules.RemoveAt(i);
                    i--;
                }
                else
                {
                    // A node that is still unresolved stays pending, but it is dropped from the
                    // index so lookups by name do not return a node that is hidden.
                    RemoveFromIndex(node);
                }
            }
            // hasRoot becomes true once any child of the root, such as iso, has children. The tree
            // persists across loads, so this check only fails while nothing is attached anywhere.
            // The root always holds iso, so Children is not null here.
            rootCount = RootNode.Children.Count;
            hasRoot = false;
            for (int i = 0; i < RootNode.Children.Count; i++)
            {
                MibNode2 root = (MibNode2)RootNode.Children[i];
                if (root.Children != null && root.Children.Count > 0)
                {
                    hasRoot = true;
                    break;
                }
            }
            // With no populated root, pending nodes give the no-known-root error, which is thrown
            // when CheckNoKnownRoots is set and otherwise only reported. With nothing pending, a
            // stream that left at most one root child and defined no macros throws as empty or not
            // ASCII; this also applies to a module that defines only types.
            if (!hasRoot)
            {
                if (UnresolvedNodes.Count > 0)
                {
                    string message = "MIB was parsed but nodes have no known root. Have you checked there are no missing imports?";
                    if (CheckNoKnownRoots)
                    {
                        throw new SnmpException(1005, FormatError(message, lexer));
                    }
                    OnError(1005, message);
                }
                else if (rootCount <= 1 && macros.Count == 0)
                {
                    throw new SnmpException(1002, FormatError("File is empty or is not encoded as ASCII", lexer));
                }
            }
        }
        public void SetMibFolder(string folder)
        {
            FolderPath = folder;
        }
        public string GetMibFolder()
        {
            return FolderPath;
        }
        /// <summary>
        /// Returns the folder with trailing separators stripped and exactly one added back, or "."
        /// plus the separator when no folder is set. Example with separator "/": mibs// becomes
        /// mibs/.
        /// </summary>
        internal string GetMibFolderPrefix()
        {
            if (FolderPath.Length == 0)
                return "." + PathConstants.Separator;
            string folder = FolderPath;
            while (folder.EndsWith(PathConstants.Separator, StringComparison.Ordinal))
            {
                folder = SnmpConvert.SubstringBetween(folder, 0, folder.Length - 1);
            }
            return folder + PathConstants.Separator;
        }
        public bool IsStrictLookup()
        {
            return StrictLookup;
        }
        public void SetStrictLookup(bool strict)
        {
            StrictLookup = strict;
        }
        /// <summary>
        /// These accessors read CurrentNode as SelectNode set it or, during callbacks, as the
        /// report methods set it.
        /// </summary>
        public string GetCurrentName()
        {
            return CurrentNode.Name;
        }
        public string GetCurrentQualifiedName()
        {
            return CurrentNode.QualifiedName;
        }
        public string GetCurrentOid()
        {
            return CurrentNode.GetFullPath();
        }
        public int GetCurrentNumber()
        {
            return CurrentNode.SubId;
        }
        /// <summary>
        /// Owners come from Modules and the module list from Sources; each is returned as one
        /// item's text or as the list's ToString, via ListToString.
        /// </summary>
        public string GetCurrentOwners()
        {
            return ListToString(CurrentNode.Modules);
        }
        public string GetCurrentModules()
        {
            return ListToString(CurrentNode.Sources);
        }
        /// <summary>
        /// Returns Width, the syntax code set in ParseObjectType, such as 2 for INTEGER or 15 for
        /// SEQUENCE OF; GetCurrentKind returns Depth, the macro kind that GetCurrentKindName names.
        /// </summary>
        public int GetCurrentNodeKind()
        {
            return CurrentNode.Width;
        }
        public string GetCurrentRelativeName()
        {
            return CurrentNode.LeafValue;
        }
        /// <summary>
        /// The enumeration comes from the node's definition: either the one found for a named
        /// syntax or the one ParseObjectType creates for an inline INTEGER enumeration. Returns ""
        /// when there is none.
        /// </summary>
        public string GetCurrentEnumValues()
        {
            return (CurrentNode.Definition != null && CurrentNode.Definition.Index != null) ? CurrentNode.Definition.Index.Describe() : "";
        }
        /// <summary>
        /// Flags as set from the ACCESS clause in ParseObjectType.
        /// </summary>
        public int GetCurrentAccess()
        {
            return CurrentNode.Flags;
        }
        public string GetCurrentIndex()
        {
            return CurrentNode.Prefix;
        }
        public int GetCurrentKind()
        {
            return CurrentNode.Depth;
        }
        public string GetCurrentKindName()
        {
            return GetKindName(CurrentNode);
        }
        public string GetCurrentUnits()
        {
            return CurrentNode.GetValue();
        }
        /// <summary>
        /// The hint is the Description of the node's definition, which ParseTypeAssignment fills
        /// from DISPLAY-HINT; "" when there is no definition.
        /// </summary>
        public string GetCurrentDisplayHint()
        {
            return (CurrentNode != null && CurrentNode.Definition != null) ? CurrentNode.Definition.Description : "";
        }
        /// <summary>
        /// Lists each pending node's ModuleName, a space and the module recorded with it at the
        /// same position, each pair ending in CR LF. The keys go through a Hashtable, so a repeated
        /// pair appears once and the order is the table's, not load order. With nothing pending,
        /// the result is "".
        /// </summary>
        private string GetUndefinedSymbols()
        {
            Hashtable symbols = new Hashtable();
            string text;
            for (int i = 0; i < UnresolvedNodes.X(); i++)
            {
                symbols[((MibNode2)UnresolvedNodes.U(i)).ModuleName + " " + UnresolvedModules.U(i)] = "";
            }
            text = "";
            foreach (object key in symbols.Keys)
            {
                text = text + key + "\r\n";
            }
            return text.ToString();
        }
        /// <summary>
        /// The forwarders below pass events to Listener when one was given and drop them otherwise.
        /// </summary>
        internal void OnImportSymbols(string symbols, string module)
        {
            if (Listener != null)
            {
                Listener.FireImportSymbols(symbols, module);
            }
        }
        internal void RaiseMibNode(string name, string oid, int kind, string kindName,
         int syntax, string syntaxText, int access, string index, string parentName, string value, string modules, string sources)
        {
            if (Listener != null)
            {
                Listener.FireMibNode(name, oid, kind, kindName, syntax, syntaxText, access, index, parentName, value, modules, sources);
            }
        }
        /// <summary>
        /// Every call in this class passes null for extra.
        /// </summary>
        internal void RaiseTrapNode(string name, int number, string enterprise, string objects, string value, string extra, string modules, string sources)
        {
            if (Listener != null)
            {
                Listener.FireTrapNode(name, number, enterprise, objects, value, extra, modules, sources);
            }
        }
        /// <summary>
        /// Without a listener, import failures and other errors reported here are discarded, and
        /// parsing continues.
        /// </summary>
        public override void OnError(int code, string message)
        {
            if (Listener != null)
            {
                Listener.FireError(code, message);
            }
        }
    }
}
