/*
 * Parses MIB module text into a tree of MibObject nodes under an unnamed root with an "iso" child.
 * It also builds a name index, a type-declaration table and a list of SNMPv1 traps. LoadSource
 * feeds a MibLexer over a file, an inline "[id]content" string or bytes to ParseMibTokens, which
 * hands each definition to a Parse* method; tree definitions end in ParseAndAttach, which turns
 * the OID value into intermediate nodes and attaches through AttachNode and MergeChild. Nodes
 * without a known parent wait in PendingNodes and are retried when each parse completes.
 * SelectNode moves the CurrentNode cursor read by the GetCurrent* accessors, the reports and
 * GetOption, and events go to an optional IBrowserHost.
 */
using System;
using System.Collections;
using System.IO;

namespace MibParsing
{

    /// <summary>
    /// Holds all parse state for one MIB tree, and the same instance keeps adding definitions
    /// across loads until Reset. Nodes, types and parked orphans from earlier sources therefore
    /// stay visible to later ones.
    /// </summary>
    internal sealed class MibLoader : ITimeoutProvider
    {
        /// <summary>
        /// Maps keyword spellings to token codes; in this class it is read only by ParseMibTokens,
        /// to tell a stray keyword (ignored) from unknown text (rejected). Several spellings share
        /// a code and cannot be told apart afterwards: INTEGER and Integer32 give 2, Counter and
        /// Counter32 give 65, Gauge, Gauge32 and Unsigned32 give 66, ACCESS and MAX-ACCESS give 90.
        /// </summary>
        internal static Hashtable TokenKeywords;
        /// <summary>
        /// Unnamed top of the tree with number 0; at construction its only child is "iso", and
        /// SelectNode resolves a numeric first path component against it.
        /// </summary>
        internal MibObject RootNode;
        /// <summary>
        /// Cursor set by SelectNode and SelectTrap and read by every GetCurrent* accessor; it
        /// starts on "iso" after construction or Reset and can also be a detached node that
        /// SelectNode builds for a partly unknown path.
        /// </summary>
        internal MibObject CurrentNode;
        /// <summary>
        /// Set only while a NotifyMibNode callback runs from ReportTree or ReportNodes, so that
        /// NodeIsScalar and NodeIsColumnar queried from the handler describe the node being
        /// reported instead of CurrentNode.
        /// </summary>
        internal MibObject ReportedNode;
        /// <summary>
        /// Receives import, node, trap and error events; it stays null when the constructor's
        /// snmpRef is not an IBrowserHost, and then every Notify* method and OnError drop their
        /// event.
        /// </summary>
        internal IBrowserHost Listener;

        /// <summary>
        /// Runs once per process; Hashtable.Add throws on a duplicate key, so each spelling may be
        /// listed only once even where codes repeat.
        /// </summary>
        static MibLoader()
        {
            TokenKeywords = new Hashtable();
            TokenKeywords.Add("DEFINITIONS", 51);
            TokenKeywords.Add("BEGIN", 53);
            TokenKeywords.Add("END", 57);
            TokenKeywords.Add("IMPORTS", 54);
            TokenKeywords.Add("FROM", 159);
            TokenKeywords.Add("EXPORTS", 55);
            TokenKeywords.Add("::=", 52);
            TokenKeywords.Add("{", 80);
            TokenKeywords.Add("}", 81);
            TokenKeywords.Add("(", 82);
            TokenKeywords.Add(")", 83);
            TokenKeywords.Add(",", 84);
            TokenKeywords.Add(";", 85);
            TokenKeywords.Add("SYNTAX", 71);
            TokenKeywords.Add("INTEGER", 2);
            TokenKeywords.Add("OCTETSTRING", 4);
            TokenKeywords.Add("OCTET", 60);
            TokenKeywords.Add("BITS", 4);
            TokenKeywords.Add("OBJECTIDENTIFIER", 6);
            TokenKeywords.Add("OBJECT", 60);
            TokenKeywords.Add("BIT", 60);
            TokenKeywords.Add("BITSTRING", 3);
            TokenKeywords.Add("NULL", 5);
            TokenKeywords.Add("SEQUENCE", 16);
            TokenKeywords.Add("OF", 15);
            TokenKeywords.Add("Integer32", 2);
            TokenKeywords.Add("IpAddress", 64);
            TokenKeywords.Add("NetworkAddress", 21);
            TokenKeywords.Add("Counter", 65);
            TokenKeywords.Add("Counter32", 65);
            TokenKeywords.Add("Gauge", 66);
            TokenKeywords.Add("Gauge32", 66);
            TokenKeywords.Add("TimeTicks", 67);
            TokenKeywords.Add("Opaque", 68);
            TokenKeywords.Add("NsapAddress", 69);
            TokenKeywords.Add("Counter64", 70);
            TokenKeywords.Add("Unsigned32", 66);
            TokenKeywords.Add("CHOICE", 18);
            TokenKeywords.Add("ACCESS", 90);
            TokenKeywords.Add("read-only", 91);
            TokenKeywords.Add("read-write", 92);
            TokenKeywords.Add("read-create", 93);
            TokenKeywords.Add("write-only", 94);
            TokenKeywords.Add("accessible-for-notify", 95);
            TokenKeywords.Add("not-accessible", 96);
            TokenKeywords.Add("STATUS", 100);
            TokenKeywords.Add("mandatory", 101);
            TokenKeywords.Add("optional", 102);
            TokenKeywords.Add("obsolete", 103);
            TokenKeywords.Add("current", 104);
            TokenKeywords.Add("deprecated", 105);
            TokenKeywords.Add("recommended", 106);
            TokenKeywords.Add("DESCRIPTION", 135);
            TokenKeywords.Add("OBJECT-GROUP", 110);
            TokenKeywords.Add("OBJECTS", 111);
            TokenKeywords.Add("OBJECT-TYPE", 186);
            TokenKeywords.Add("OBJECT-IDENTITY", 112);
            TokenKeywords.Add("MODULE-COMPLIANCE", 120);
            TokenKeywords.Add("REFERENCE", 121);
            TokenKeywords.Add("MODULE-IDENTITY", 130);
            TokenKeywords.Add("LAST-UPDATED", 153);
            TokenKeywords.Add("ORGANIZATION", 154);
            TokenKeywords.Add("CONTACT-INFO", 155);
            TokenKeywords.Add("NOTIFICATION-TYPE", 156);
            TokenKeywords.Add("NOTIFICATION-GROUP", 157);
            TokenKeywords.Add("NOTIFICATIONS", 188);
            TokenKeywords.Add("TRAP-TYPE", 158);
            TokenKeywords.Add("AGENT-CAPABILITIES", 169);
            TokenKeywords.Add("TEXTUAL-CONVENTION", 160);
            TokenKeywords.Add("DISPLAY-HINT", 161);
            TokenKeywords.Add("ENTERPRISE", 162);
            TokenKeywords.Add("AUGMENTS", 146);
            TokenKeywords.Add("UNITS", 149);
            TokenKeywords.Add("NUM-ENTRIES", 151);
            TokenKeywords.Add("INDEX", 137);
            TokenKeywords.Add("IMPLIED", 139);
            TokenKeywords.Add("DEFVAL", 138);
            TokenKeywords.Add("SIZE", 140);
            TokenKeywords.Add("MAX-ACCESS", 90);
            TokenKeywords.Add("MACRO", 200);
            TokenKeywords.Add("VARIABLES", 201);
            TokenKeywords.Add("ALTNAME", 202);
        }

        /// <summary>
        /// SNMPv1 TRAP-TYPE definitions, kept outside the OID tree; AddTrap merges duplicates into
        /// them, and SelectTrap and ReportTraps read them.
        /// </summary>
        internal NodeList ParsedNodes = new NodeList();
        /// <summary>
        /// Type declarations by name. Same-named declarations from different modules form a chain
        /// through ObjectDeclaration.Parent, which DeclareType extends at the tail and FindType
        /// searches from the head.
        /// </summary>
        internal Hashtable ImportEntries = new Hashtable();
        /// <summary>
        /// Name index over tree nodes: each value is a single MibObject, or a NodeList once
        /// AddToTable sees a second node with the same name. The keys "" and "iso" are seeded for
        /// the root and iso.
        /// </summary>
        internal Hashtable NodeTable = new Hashtable();
        /// <summary>
        /// Nodes whose parent could not be found when they were attached. Entries survive between
        /// loads so a later source can supply the parent, and GetUndefinedSymbols lists what is
        /// still here.
        /// </summary>
        internal NodeList PendingNodes = new NodeList();
        /// <summary>
        /// Index-aligned with PendingNodes: it holds the module each parent was expected from, or
        /// "" if unknown, and every add and removal happens to both lists at the same index.
        /// </summary>
        internal NodeList PendingParents = new NodeList();
        /// <summary>
        /// Module names, file paths and inline-string ids already parsed. Null means caching is
        /// off, and then nothing is deduplicated; SetCacheMibs switches between null and a fresh
        /// list.
        /// </summary>
        internal NodeList LoadedSources = new NodeList();
        /// <summary>
        /// Directory tried first for imported modules; GetFolderPrefix normalises it and falls back
        /// to the current directory when it is empty.
        /// </summary>
        internal string MibFolder = "";
        /// <summary>
        /// When set, each IMPORTS ... FROM group loads the named module before the importing
        /// module's body is parsed.
        /// </summary>
        internal bool AutoLoad = true;
        /// <summary>
        /// When false, the parsers record only FileOffset for a DESCRIPTION and do not keep its
        /// text in Source.
        /// </summary>
        internal bool CacheDescriptions = false;
        /// <summary>
        /// Decides SelectNode's behaviour on an unknown component after at least one match: throw
        /// when set, otherwise build a detached node for the rest of the path.
        /// </summary>
        internal bool StrictSymbols = true;
        /// <summary>
        /// Turns the end-of-parse "no known root" warning in ParseMibTokens into a thrown
        /// SnmpException.
        /// </summary>
        internal bool CheckNoKnownRoots = false;
        /// <summary>
        /// Lets FindNode apply module filtering to single table entries other than "" and "iso";
        /// when false, a single entry is returned regardless of module.
        /// </summary>
        internal bool AllowRootLookup = true;
        /// <summary>
        /// -1 when idle. ReportTraps sets it to 3 for its tree walk, which makes ReportTree fire
        /// trap events for nodes of that kind and makes ReportCurrent and ReportTraps refuse to
        /// start meanwhile.
        /// </summary>
        internal int ActionState = -1;

        /// <summary>
        /// Seeds the same root and iso pair as Reset, so a new loader and a reset one start
        /// identical; owner goes to the base constructor.
        /// </summary>
        public MibLoader(object snmpRef, object owner) : base(owner)
        {
            if (snmpRef is IBrowserHost) {
               Listener = (IBrowserHost)snmpRef;
            }
            RootNode = new MibObject(new MibLexer(), "", (string)null, 0);
            CurrentNode = new MibObject(new MibLexer(), "iso", (string)null, 1);
            RootNode.AddChild(CurrentNode);
            // Both seeds must be in NodeTable so that OID values naming "iso", and FindNode with
            // an empty name, resolve to them.
            DictionaryHelper.O(NodeTable, "", RootNode);
            DictionaryHelper.O(NodeTable, "iso", CurrentNode);
        }

        /// <summary>
        /// Drops every parsed node, type, parked orphan and trap and rebuilds the seed tree.
        /// LoadedSources is emptied only when caching is on, so the caching setting survives;
        /// CurrentNode returns to "iso" and the other settings are untouched.
        /// </summary>
        public void Reset()
        {
            ParsedNodes.Clear();
            ImportEntries.Clear();
            NodeTable.Clear();
            PendingNodes.Clear();
            PendingParents.Clear();
            if (LoadedSources != null)
            {
                LoadedSources.Clear();
            }
            // New objects rather than cleared old ones, so MibObject references obtained before
            // Reset are no longer part of the tree.
            RootNode = new MibObject(new MibLexer(), "", (string)null, 0);
            CurrentNode = new MibObject(new MibLexer(), "iso", (string)null, 1);
            ReportedNode = null;

            RootNode.AddChild(CurrentNode);
            DictionaryHelper.O(NodeTable, "", RootNode);
            DictionaryHelper.O(NodeTable, "iso", CurrentNode);
        }

        /// <summary>
        /// Builds the message used for SnmpException and OnError as "&lt;source name&gt;
        /// &lt;character count&gt;: &lt;message&gt;". It also calls TakeTokenText and discards what
        /// that returns.
        /// </summary>
        private string FormatError(string moreInfo, MibLexer pd)
        {
            string err = pd.GetFullName() + " " + pd.CharCount + ": " + moreInfo;
            pd.TakeTokenText();
            return err;
        }

        /// <summary>
        /// Handles a module header once DEFINITIONS has been read, with rs holding the module name.
        /// It returns -3 for an already parsed module, -1 at end of input, or else the first token
        /// of the body, with its text left in rs. IMPORTS pairs each symbol with its source module
        /// on pd.ReferenceList and pd.DefinitionList; these must stay index-aligned, because
        /// FindNode, FindType and AttachNode find a symbol's position in one list and read the
        /// module at that position in the other.
        /// </summary>
        private int ParseModuleHeader(MibLexer pd, TextBuffer rs)
        {
            int tok;
            pd.ModuleName = rs.ToText();

            // Registering the name before the body is parsed means a recursive import of the same
            // module, through LoadImportedModule, reaches the -3 return instead of parsing it
            // again.
            if (LoadedSources != null)
            {
                if (LoadedSources.Contains(pd.ModuleName))
                {
                    // Module has already been parsed.
                    return -3;
                }
            }
            if (LoadedSources != null)
            {
                LoadedSources.Add(pd.ModuleName);
            }
            // Strict order: "::=" and then BEGIN, otherwise the load aborts with error 1000.
            if ((tok = pd.ScanToken(rs)) != 52)
            { // Expecting ::=
                throw new SnmpException(1000, FormatError("Missing \"::=\"", pd));
            }
            if ((tok = pd.ScanToken(rs)) != 53)
            { // Expecting BEGIN
                throw new SnmpException(1000, FormatError("Missing \"BEGIN\"", pd));
            }

            // EXPORTS content is not used; scanning stops at ";" and the following token is the
            // candidate for IMPORTS.
            if ((tok = pd.ScanToken(rs)) == 55)
            { // EXPORTS
                while ((tok = pd.ScanToken(rs)) != 85)
                {
                    if (tok == -1)
                        return -1;
                }
                tok = pd.ScanToken(rs);
            }

            if (tok == 54)
            { // IMPORTS
                // module_names and local_rs gather the symbols of one "... FROM module" group and
                // are replaced after each FROM, so groups do not mix.
                NodeList module_names = new NodeList();
                TextBuffer local_rs = new TextBuffer();
                while ((tok = pd.ScanToken(rs)) != 85)
                {
                    if (tok == -1)
                        return -1;
                    switch (tok)
                    {
                        // Only these token codes count as imported symbols. Commas and everything
                        // else fall to default and are skipped, so a symbol whose code is not
                        // listed, such as 69 which the keyword table gives NsapAddress, is not
                        // recorded.
                        case 2:
                        case 21:  //INTEGER, NetworkAddress
                        case 59:  //label
                        case 64:
                        case 65:
                        case 66:
                        case 67:
                        case 68:
                        case 70: //IpAddress, Counter, Gauge, TimeTicks, Opaque, Counter64
                        case 110: //OBJECT-GROUP
                        case 112: //OBJECT-IDENTITY
                        case 120: //MODULE-COMPLIANCE
                        case 130://MODULE-IDENTITY
                        case 156://NOTIFICATION-TYPE
                        case 157://NOTIFICATION-GROUP
                        case 158://TRAP-TYPE
                        case 160://TEXTUAL-CONVENTION
                        case 186://OBJECT-TYPE
                            {
                                module_names.v(rs.ToText());
                                if (local_rs.Length() != 0) { local_rs.Append(", "); }
                                local_rs.Append(rs);
                                break;
                            }
                        // FROM must be followed by a label naming the module. Example: "IMPORTS a,
                        // b FROM X c FROM Y;" records the pairs a/X, b/X and c/Y and fires import
                        // events with ("a, b", "X") and ("c", "Y").
                        case 159://FROM
                            {
                                if ((tok = pd.ScanToken(rs)) != 59)
                                {
                                    throw new SnmpException(1005, FormatError("Missing Import Module Name", pd));
                                }

                                for (int ii = 0; ii < module_names.P(); ii++)
                                {
                                    pd.ReferenceList.v(module_names.I(ii));
                                    pd.DefinitionList.v(rs.ToText());
                                }

                                string module_name = rs.ToText();
                                NotifyImportSymbols(local_rs.ToText(), module_name);

                                // Loading happens in the middle of this header, so the imported
                                // module's types and nodes exist before this module's body is
                                // parsed.
                                if (AutoLoad)
                                    LoadImportedModule(pd.GetPrefix(), module_name);

                                module_names = new NodeList();
                                local_rs = new TextBuffer();
                                break;
                            }
                        default:
                            //ignore unknown stuff.
                            break;
                    }
                    ThrowHandlerException();
                }
                // The token after ";" becomes the return value, the first token of the module
                // body.
                tok = pd.ScanToken(rs);
            }

            return tok;
        }

        /// <summary>
        /// Tries six candidates in a fixed order: the MibFolder-based prefix, the importing
        /// source's own GetPrefix, then the bare name, each first as is and then with ".mib". The
        /// first one that passes the FileProbe check is loaded with LoadMibFile; if none passes,
        /// error 700 is reported.
        /// </summary>
        private void LoadImportedModule(string pathName, string module_name)
        {
            try
            {
                string[] fileArray =
                         {GetFolderPrefix() + module_name,
                         GetFolderPrefix() + module_name + ".mib",
                         pathName + module_name,
                         pathName + module_name + ".mib",
                         module_name,
                         module_name + ".mib"};
                for (int ii = 0; ii < fileArray.Length; ii++)
                {
                    if (new FileProbe(fileArray[ii]).U())
                    {
                        LoadMibFile(fileArray[ii]);
                        return;
                    }
                }
                OnError(700, "Could not find module \"" + module_name + "\".");
            }
            catch (IOException ioExc)
            {
                // Failures are reported through OnError, not rethrown, so a missing or broken
                // import does not stop the importing module; nodes whose parents come from it can
                // then only wait in PendingNodes.
                OnError(700, "Could not load module \"" + module_name + "\": " + SnmpException.a(ioExc));
            }
            catch (SnmpException sExc)
            {
                OnError(sExc.GetErrorCode(), sExc.GetDescription());
            }
        }

        /// <summary>
        /// Handles "name ::= type" with rs holding the name; the returned token drives
        /// ParseMibTokens. Base type codes from the first case come back unchanged so the caller
        /// declares them, SEQUENCE and CHOICE bodies are skipped, and a TEXTUAL-CONVENTION or an
        /// alias of a known type is declared here. Example: "Idx ::= INTEGER" returns 2,
        /// ParseMibTokens calls DeclareType with status 2, and a following "{ a(1) }" is parsed
        /// there as its enumeration.
        /// </summary>
        private int ParseTypeAssignment(MibLexer pd, TextBuffer rs)
        {
            int tok;
            int nexttok = 0;
            TextBuffer enumBuf = new TextBuffer();
            ObjectDeclaration defObj;
            string mibNodeName = rs.ToText();

            tok = pd.ScanToken(rs);
            switch (tok)
            {
                case 2:  //INTEGER
                case 3:  //BITSTRING
                case 4:  //OCTETSTRING
                case 6:  //OBJECTIDENTIFIER
                case 64: //IpAddress
                case 65: //Counter
                case 66: //Gauge
                case 67: //TimeTicks
                case 68: //Opaque
                case 69: //NsapAddress
                case 70: //Counter64
                    break;
                // SEQUENCE and CHOICE bodies are skipped up to the first "}" and their members are
                // not recorded; end of input first is error 1000.
                case 16:  //SEQUENCE
                case 18:  //CHOICE
                    {
                        int innerTok;
                        while ((innerTok = pd.ScanToken(rs)) != 81)
                        { // Expecting "}"
                            if (innerTok == -1)
                                throw new SnmpException(1000, FormatError("Missing \"}\"", pd));
                        }
                    }
                    break;
                // For a TEXTUAL-CONVENTION the clauses before SYNTAX or DISPLAY-HINT are only
                // checked: STATUS must be current, obsolete or deprecated and DESCRIPTION must be
                // followed by a quoted string. End of input here returns 0 and declares nothing.
                case 160: //TEXTUAL-CONVENTION
                    {
                        string displayHintVal = "";
                        while ((tok = pd.ScanToken(rs)) != 71 && tok != 161)
                        { // Until SYNTAX or DISPLAY-HINT
                            switch (tok)
                            {
                                case -1:
                                    return 0;
                                case 100: //STATUS
                                    if ((tok = pd.ScanToken(rs)) != 104 && tok != 103 && tok != 105)
                                        // current || obsolete || deprecated
                                        throw new SnmpException(1000, FormatError("Missing appropriate token", pd));
                                    break;
                                case 135: //DESCRIPTION
                                    if ((tok = pd.ScanToken(rs)) != 136) // "
                                        throw new SnmpException(1000, FormatError("Missing quotes", pd));
                                    break;
                            }
                        }
                        // nexttok is the token after SYNTAX or DISPLAY-HINT: after SYNTAX it is
                        // the base type or a label, after DISPLAY-HINT it is the quoted hint,
                        // whose text stays in rs.
                        nexttok = pd.ScanToken(rs);
                        // SYNTAX naming another type makes this one an alias: status, display hint
                        // and enumeration are copied from the declaration FindType resolves, and
                        // that status is returned as if the base type had been written. An
                        // unresolved name returns 0 and declares nothing.
                        if (tok == 71 && nexttok == 59)
                        { // SYNTAX refers to another type
                            defObj = FindType(pd, rs.ToText());
                            if (defObj != null)
                            {
                                DeclareType(pd,
                                  mibNodeName,
                                  defObj.Status,
                                  defObj.Description,
                                  defObj.Oid);
                                return defObj.Status;
                            }
                            else return 0;
                        }

                        // After DISPLAY-HINT the hint text is saved, everything up to SYNTAX is
                        // skipped, and the token after SYNTAX becomes nexttok. A label there is
                        // rejected with 1001, so a convention with a hint must name a base type
                        // directly.
                        if (tok == 161)
                        { //DISPLAY-HINT
                            displayHintVal = rs.ToText();
                            while ((tok = pd.ScanToken(rs)) != 71)
                            { // Expecting SYNTAX
                                if (tok == -1)
                                    throw new SnmpException(1002, FormatError("Unexpected EOF", pd));
                            }
                            if ((nexttok = pd.ScanToken(rs)) == 59)
                                throw new SnmpException(1001, FormatError("Unexpected label " + rs.ToText(), pd));
                        }

                        // An optional constraint in parentheses is skipped by depth counting; for
                        // "(SIZE (0..255))" the depth goes 1, 2, 1, 0. End of input inside it is
                        // error 1001.
                        if ((tok = pd.ScanToken(rs)) == 82)
                        { // Skip the range in parentheses
                            int depth = 1;
                            while (depth != 0)
                            {
                                if ((tok = pd.ScanToken(rs)) == -1)
                                    throw new SnmpException(1001, FormatError("Unbalanced parentheses", pd));
                                if (tok == 82)
                                    depth++;
                                if (tok == 83)
                                    depth--;
                            }
                            tok = pd.ScanToken(rs);
                        }
                        // A "{" starts named numbers: ParseEnumeration writes them as "D name
                        // number ..." into enumBuf and returns the token that stopped it, which
                        // becomes this method's result.
                        if (tok == 80)
                        { // Enumeration
                            tok = ParseEnumeration(pd, enumBuf);
                        }
                        string hint = "";
                        if (displayHintVal != null && displayHintVal.Length > 0)
                            hint = displayHintVal;
                        // The declaration keeps nexttok, the base type code, as Status, the hint
                        // as Description and the parsed enumeration as Oid; GetCurrentRangeText
                        // and GetCurrentDisplayHint read these back for a node whose Declaration
                        // points here.
                        DeclareType(pd, mibNodeName, nexttok, hint, ParseEnumValues(enumBuf.ToText()));
                        enumBuf.Truncate(0);
                    }
                    break;
                // Any other right-hand side is treated as a type name. If FindType resolves it,
                // the new name gets a copy of that declaration and its base type code is returned;
                // otherwise the token is returned unchanged and nothing is declared.
                default:

                    defObj = FindType(pd, rs.ToText());
                    if (defObj != null)
                    {
                        DeclareType(pd,
                          mibNodeName,
                          defObj.Status,
                          defObj.Description,
                          defObj.Oid);
                        tok = defObj.Status;
                    }
                    break;
            }
            return tok;
        }

        /// <summary>
        /// Finds the node called name that is visible from module mibName. An empty mibName, or a
        /// node listing mibName in its ModuleNames, matches at once. Otherwise a node matches if
        /// name is one of the parser's imported symbols (parserParents) and the source module at
        /// the same index in parserParentModules is among the node's modules. With a NodeList entry
        /// the first matching node wins, and null means none is visible.
        /// </summary>
        private MibObject FindNode(string name, string mibName, NodeList parserParents, NodeList parserParentModules)
        {
            object nodeObj = NodeTable[name];
            if (nodeObj is MibObject)
            {
                // The "" and "iso" seeds, and every single entry when AllowRootLookup is off, are
                // returned with no module check.
                if (!(AllowRootLookup && !"iso".Equals(name) && !"".Equals(name)))
                {
                    return (MibObject)nodeObj;
                }

                MibObject node = (MibObject)nodeObj;
                NodeList parentModule = node.ModuleNames;
                if (mibName.Length == 0 || parentModule.Contains(mibName))
                {
                    //They didn't specify the mibname so return the first match.
                    return node;
                }

                // Example: module M imports ifIndex from IF-MIB, and ifIndex lists only IF-MIB;
                // the direct test fails for M, but the import pair (ifIndex, IF-MIB) matches and
                // the node is returned.
                if (parserParents != null)
                {
                    //Check to see if they can be found in the parsers parents.
                    for (int ii = 0; ii < parserParents.P(); ii++)
                    {
                        if (parserParents.I(ii).Equals(name) && parentModule.Contains(parserParentModules.I(ii)))
                        {
                            return node;
                        }
                    }
                }
                return null;
            }
            else if (nodeObj is NodeList)
            {
                NodeList nodes = (NodeList)nodeObj;
                for (int ii = 0; ii < nodes.P(); ii++)
                {
                    MibObject node = (MibObject)nodes.I(ii);
                    NodeList parentModule = node.ModuleNames;
                    if (mibName.Length == 0 || parentModule.Contains(mibName))
                    {
                        //They didn't specify the mibname so return the first match.
                        return node;
                    }

                    if (parserParents != null)
                    {
                        //Check to see if they can be found in the parsers parents.
                        for (int jj = 0; jj < parserParents.P(); jj++)
                        {
                            if (parserParents.I(jj).Equals(name) && parentModule.Contains(parserParentModules.I(jj)))
                            {
                                return node;
                            }
                        }
                    }
                }
            }
            return null;
        }


        /// <summary>
        /// Attaches chd under par, merging it into an existing child with the same arc number
        /// instead of adding a sibling. On a merge, chd's module names and sources are copied onto
        /// the surviving child, chd leaves NodeTable, and its children are merged recursively with
        /// the same rules. A child with no numeric match is simply added.
        /// </summary>
        private void MergeChild(MibObject par, MibObject chd, MibLexer pd)
        {
            if (par.Children == null)
            {
                par.AddChild(chd);
                return;
            }

            for (int ii = 0; ii < par.Children.P(); ii++)
            {
                MibObject newChd = (MibObject)par.Children.I(ii);
                if (newChd.Number == chd.Number)
                {
                    if (!newChd.Name.Equals(chd.Name))
                    {
                        // The existing child is a placeholder built from a synthesized name such
                        // as "iso-3" (IsResolved set in ParseAndAttach): it takes chd's real name,
                        // is indexed under it, stops being a placeholder, and the merge below goes
                        // on.
                        if (newChd.IsResolved)
                        {
                            newChd.SetName(chd.Name);
                            AddToTable(newChd);
                            newChd.IsResolved = false;
                        }
                        else
                        {
                            // The incoming node is a childless placeholder while the existing
                            // child is real: it is parked in PendingNodes with a module taken from
                            // par.ModuleNames, flagged with SetEnabled(true), and retried by the
                            // loop at the end of ParseMibTokens.
                            if (chd.IsResolved && chd.Children == null)
                            {
                                //Duplicate definition found; defer it.
                                PendingNodes.v(chd);
                                PendingParents.v(par.ModuleNames.c(0));
                                chd.SetEnabled(true);
                                return;
                            }
                            // Two real nodes with different names on one arc: error 1003 goes to
                            // OnError, which does not throw, and the scan continues over the
                            // remaining children.
                            if (!chd.IsResolved)
                            {
                                OnError(1003, FormatError("Attempt to redefine the existing MibNode [" + newChd.Name +
                                  "].", pd));
                                continue;
                            }
                        }
                    }

                    // ModuleNames and SearchPaths are read pairwise by the same index, so each
                    // defining module is copied together with its source.
                    for (int tt = 0; tt < chd.ModuleNames.P(); tt++)
                    {
                        newChd.ModuleNames.v(chd.ModuleNames.I(tt));
                        newChd.SearchPaths.v(chd.SearchPaths.I(tt));
                    }

                    // chd gives way to the existing child, so it must leave NodeTable; its
                    // children are then merged one by one under the survivor.
                    RemoveFromTable(chd);
                    if (chd.Children != null)
                    {
                        for (int kk = 0; kk < chd.Children.P(); kk++)
                        {
                            MergeChild(newChd, (MibObject)chd.Children.I(kk), pd);
                        }
                    }
                    return;
                }
            }
            par.AddChild(chd);
        }

        /// <summary>
        /// Undoes AddToTable for this exact node. A single entry is removed only if it is the same
        /// object, so a different node of that name stays indexed. Inside a NodeList only this
        /// node's position is touched, and the key is removed once the list is empty.
        /// </summary>
        private void RemoveFromTable(MibObject pd)
        {
            object tEntry = DictionaryHelper.f(NodeTable, pd.Name);
            if (tEntry == pd)
            {
                NodeTable.Remove(pd.Name);
            }
            else if (tEntry is NodeList)
            {
                NodeList list = (NodeList)tEntry;
                int idx = list.IndexOf(pd);
                if (idx >= 0)
                {
                    list.x(idx);
                }
                if (list.P() == 0)
                {
                    NodeTable.Remove(pd.Name);
                }
            }
        }

        /// <summary>
        /// Indexes cx under its name without replacing earlier nodes of that name. The first is
        /// stored directly, a second turns the entry into a NodeList built from both, and later
        /// ones go into that list; FindNode and RemoveFromTable handle both shapes.
        /// </summary>
        private void AddToTable(MibObject cx)
        {
            object obj = NodeTable[cx.Name];
            if (obj == null)
            {
                NodeTable[cx.Name] = cx;
            }
            else if (obj is MibObject)
            {
                NodeList list = new NodeList();
                list.v(obj);
                list.v(cx);
                NodeTable[cx.Name] = list;
            }
            else if (obj is NodeList)
            {
                ((NodeList)obj).v(cx);
            }

        }

        /// <summary>
        /// Creates the node for one intermediate arc of an OID value: name is its own name, id its
        /// parent's name and childInt its number. Nothing happens if a node of that name is already
        /// visible, so a chain like "{ iso org(3) dod(6) ... }" repeated in many definitions is
        /// built only once.
        /// </summary>
        private void AddIntermediateNode(MibLexer pd, string name, string id, int childInt, bool higherProbabilityRoot)
        {
            if (FindNode(name, pd.ModuleName, pd.ReferenceList, pd.DefinitionList) != null)
            {
                return; // skip duplicates
            }
            MibObject newNode = new MibObject(pd,
               name,
               id,
               childInt);
            // Marks names synthesized from parent and number, which MergeChild lets a later real
            // definition of that arc rename.
            newNode.IsResolved = higherProbabilityRoot;
            AttachNode(pd, id, newNode);
        }

        /// <summary>
        /// Attaches a parsed definition under the node named by its GetRootName, unless a node of
        /// the same name is already visible from this module; such a duplicate is dropped without a
        /// report.
        /// </summary>
        private void AddNode(MibLexer pd, MibObject cx)
        {
            if (FindNode(cx.Name, pd.ModuleName, pd.ReferenceList, pd.DefinitionList) != null)
            {
                return; // skip duplicates
            }

            AttachNode(pd, cx.GetRootName(), cx);
        }

        /// <summary>
        /// Indexes cx and then places it: under the parent when FindNode can see it, otherwise in
        /// PendingNodes. A null parent name does nothing, not even indexing.
        /// </summary>
        private void AttachNode(MibLexer pd, string daParent, MibObject cx)
        {
            if (daParent == null) return;

            MibObject existingCx = FindNode(daParent, pd.ModuleName, pd.ReferenceList, pd.DefinitionList);
            // Indexing happens before the parent is known, so an orphan can still be found by
            // name; the retry loop in ParseMibTokens removes it from the index if its parent has
            // not turned up by the end of that parse.
            AddToTable(cx);
            if (existingCx != null)
            {
                MergeChild(existingCx, cx, pd);
            }
            else
            {
                // Parked orphan: its expected parent module is the one the parent symbol was
                // imported from, found at the symbol's index in ReferenceList, or "" if the parent
                // was not imported.
                PendingNodes.v(cx);
                cx.SetEnabled(true);
                int i = pd.ReferenceList.IndexOf(cx.GetRootName());
                PendingParents.v(i == -1 ? "" : pd.DefinitionList.I(i));
            }

            // FullName extends the parent's FullName with "." and the node name, so "a.b" plus "c"
            // gives "a.b.c"; a parked node gets "".
            cx.FullName = existingCx == null ? "" : existingCx.FullName + "." + cx.Name;
        }

        /// <summary>
        /// Reads MODULE-IDENTITY clauses up to "::=" and attaches the node like any other
        /// definition; only DESCRIPTION is recorded, and the 2 matches GetTypeName's code for
        /// MODULE-IDENTITY.
        /// </summary>
        private void ParseModuleIdentity(MibLexer pd, string name)
        {
            MibObject rd = new MibObject(pd, name, 2);

            TextBuffer buf = new TextBuffer();
            int tok;
            while ((tok = pd.ScanToken(buf)) != 52)
            { // Expecting "::="
                switch (tok)
                {
                    case 135://description
                        // FileOffset is read from pd.CharCount before the quoted description is
                        // scanned.
                        rd.FileOffset = pd.CharCount;
                        if ((tok = pd.ScanToken(buf)) != 136)
                        { // Expecting quotation marks
                            throw new SnmpException(1000, FormatError("Missing quotes", pd));
                        }
                        if (CacheDescriptions)
                            rd.Source = buf.ToText();
                        break;
                    case -1:
                        throw new SnmpException(1002, FormatError("Unexpected EOF", pd));
                }
            }
            ParseAndAttach(pd, rd);
        }

        /// <summary>
        /// Parses an OID value "{ ... }" into ValueDefinition entries, one per arc: Name is the
        /// parent's name, Syntax the arc's own label and Number its number, where the checks treat
        /// -1 as unset. Example: "{ iso org(3) dod(6) 1 }" yields (Name iso), (Syntax org, 3),
        /// (Name org, Syntax dod, 6) and (1); ParseAndAttach fills in the missing names.
        /// </summary>
        private NodeList ParseOidValue(MibLexer pd)
        {
            string after = null;
            TextBuffer rs = new TextBuffer();
            bool hasName = false;
            int tok;
            ValueDefinition info;
            ValueDefinition prevInfo = null;
            info = new ValueDefinition();
            info.Name = "";
            NodeList list = new NodeList();
            list.v(info);

            if ((tok = pd.ScanToken(rs)) != 80)
            { // Expecting "{"
                throw new SnmpException(1000, FormatError("Missing \"{\"", pd));
            }

            while ((tok = pd.ScanToken(rs)) != 81)
            { // Expecting "}"
                switch (tok)
                {
                    case -1:
                        throw new SnmpException(1002, FormatError("Unexpected EOF", pd));
                    case 59: // label
                        // The first label only names the start of the chain; each later label
                        // opens a new entry whose parent is the previous entry's label.
                        if (hasName)
                        {
                            prevInfo = info;
                            info = new ValueDefinition();
                            info.Syntax = rs.ToText();
                            info.Name = prevInfo.Syntax;
                            list.v(info);
                        }
                        else
                        {
                            info.Name = rs.ToText();
                            hasName = true;
                        }
                        break;
                    // The number in "label(n)" is stored only when prevInfo is set, that is, on
                    // labels after the first.
                    case 82: // "("
                        if ((tok = pd.ScanToken(rs)) != 129)
                        { // Expecting <number>
                            throw new SnmpException(1000, FormatError("Missing <number>", pd));
                        }

                        if (prevInfo != null)
                            info.Number = int.Parse(rs.ToText());

                        if ((tok = pd.ScanToken(rs)) != 83)
                        { // Expecting ")"
                            throw new SnmpException(1000, FormatError("Missing \")\"", pd));
                        }
                        break;
                    // A bare number fills the current entry if its Number is still -1, otherwise
                    // it opens a new unnamed entry: in "{ mib-2 1 }" the 1 lands on the first
                    // entry, and in "{ x 1 2 }" the 2 opens a second one.
                    case 129:
                        if (info.Number != -1)
                        {
                            prevInfo = info;
                            info = new ValueDefinition();
                            info.Name = after;
                            list.v(info);
                        }
                        info.Number = int.Parse(rs.ToText());
                        break;
                    default:
                        throw new SnmpException(1000, FormatError("Unrecognized token " + rs.ToText(), pd));
                }
            }
            return list;
        }

        /// <summary>
        /// Handles "name OBJECT IDENTIFIER ::= { ... }": only "::=" may follow the keyword, then
        /// the value is parsed and the node attached with kind 1, the code GetTypeName gives
        /// OBJECT-IDENTITY.
        /// </summary>
        private void ParseObjectIdentifier(MibLexer pd, string name)
        {
            if (pd.ScanToken(new TextBuffer()) != 52)
            { // Expecting ::=
                throw new SnmpException(1000, FormatError("Missing token \"::=\"", pd));
            }

            MibObject td = new MibObject(pd, name, 1);
            ParseAndAttach(pd, td);
        }

        /// <summary>
        /// Reads "name(number), ..." after an opening "{" and appends "D name number name number
        /// ..." to rs. It stops at the first token that breaks the pattern and returns it, so a
        /// well-formed list returns "}" (81), which ParseMibTokens checks. Example: "{ up(1),
        /// down(2) }" appends "D up 1 down 2" and returns 81.
        /// </summary>
        private int ParseEnumeration(MibLexer pd, TextBuffer rs)
        {
            int tok;
            TextBuffer sum = new TextBuffer();
            sum.Append("D");

            while (true)
            {
                TextBuffer buf = new TextBuffer();
                TextBuffer numBuf = new TextBuffer();
                TextBuffer buf2 = new TextBuffer();
                // Two scans per item: the name into buf and the next token into buf2, which must
                // be "("; buf2 is reused for the ")" and "," checks, where only the token code
                // matters.
                tok = pd.ScanToken(buf);
                tok = pd.ScanToken(buf2);
                if (tok != 82)
                { // Expecting "(";
                    break;
                }
                tok = pd.ScanToken(numBuf);
                if (tok != 129)
                { //Expecting Number
                    break;
                }
                sum.Append(" ").Append(buf).Append(" ").Append(numBuf);
                tok = pd.ScanToken(buf2);
                if (tok != 83)
                { // Expecting ")"
                    break;
                }

                tok = pd.ScanToken(buf2);
                if (tok != 84)
                { //Expecting ,
                    break;
                }
            }

            rs.Append(sum);
            return tok;
        }

        /// <summary>
        /// Sets x.Access once from the text TakeTokenText returns; ParseObjectType calls
        /// StartTokenBuffer just after SYNTAX and this method just after ACCESS. From the
        /// second-to-last character, ii walks back to the whitespace before the final word and jj
        /// to the last character before that whitespace, and the text up to jj is kept. With no
        /// whitespace the whole text but its last character is used; if only leading whitespace
        /// precedes the word, the text after ii is used.
        /// </summary>
        private void AssignSourceModule(MibObject x, MibLexer pd)
        {
            if (x.Access.Length > 0)
                return;
            string ff = pd.TakeTokenText();
            int ii = ff.Length - 2;
            while (!MibLexer.IsWhitespace(ff[ii]))
            {
                if (ii == 0)
                {
                    x.Access = EngineIdBuilder.x(EngineIdBuilder.Q(ff, 0, ff.Length - 1));
                    return;
                }
                ii--;
            }
            int jj = ii;
            while (MibLexer.IsWhitespace(ff[jj]))
            {
                if (jj == 0)
                {
                    x.Access = EngineIdBuilder.x(EngineIdBuilder.Q(ff, ii + 1, ff.Length - ii - 1));
                    return;
                }
                jj--;
            }
            x.Access = EngineIdBuilder.x(EngineIdBuilder.Q(ff, 0, jj + 1));
        }

        /// <summary>
        /// Parses an OBJECT-TYPE from SYNTAX to "::=" into a kind-0 node, attaches it and returns
        /// it, and ParseMibTokens keeps it so a later SEQUENCE assignment can update its Kind. Kind
        /// gets the syntax token code, or the base code of a resolved named type; Access the syntax
        /// text; Order the access level; Index the INDEX or AUGMENTS list. A missing SYNTAX goes to
        /// OnError and the node is returned unattached.
        /// </summary>
        private MibObject ParseObjectType(MibLexer pd, string name)
        {
            int tok;

            MibObject td = new MibObject(pd, name, 0);
            TextBuffer buf = new TextBuffer();
            TextBuffer resBuf = new TextBuffer();

            if (pd.ScanToken(buf) != 71)
            { // Expecting "SYNTAX"
                OnError(1000, FormatError("Could not find expected SYNTAX token", pd));
                return td;
            }
            pd.StartTokenBuffer();

            if ((tok = pd.ScanToken(buf)) == 90)
            { // ACCESS without corresponding TYPE
                throw new SnmpException(1000, FormatError("Unexpected ACCESS token", pd));
            }
            td.Kind = tok;
            // A named syntax that FindType cannot resolve leaves Kind at 59 (label);
            // ParseMibTokens changes such a Kind to 16 when a SEQUENCE assignment follows.
            if (tok == 59)
            {
                td.Declaration = FindType(pd, buf.ToText());
                if (td.Declaration != null)
                {
                    td.Kind = td.Declaration.Status;
                }
                while ((tok = pd.ScanToken(buf)) != 90)
                { // Expecting "ACCESS"
                    if (tok == -1)
                    {
                        throw new SnmpException(1002, FormatError("Unexpected EOF while looking for ACCESS token",
                                 pd));
                    }
                }
            }

            else if (tok == 2)  //INTEGER 
            {
                // INTEGER with named numbers gets an inline type declared under the object's own
                // name with status 2, so GetCurrentDisplayHint can list the values; a range in
                // parentheses is skipped to ")".
                TextBuffer defBuf = new TextBuffer();
                tok = pd.ScanToken(buf);
                if (tok == 80) // bracket
                {
                    ParseEnumeration(pd, defBuf);

                    while ((tok = pd.ScanToken(buf)) != 90)
                    {  // Expecting "ACCESS"
                        if (tok == -1)
                        {
                            throw new SnmpException(1002, FormatError("Unexpected EOF", pd));
                        }
                    }
                }
                else if (tok == 82)  // parenthesis
                {
                    while ((tok = pd.ScanToken(buf)) != 83)
                    { // Expecting ")"
                        if (tok == -1) throw new SnmpException(1002, FormatError("Unexpected EOF", pd));
                    }
                }
                // Covers INTEGER followed directly by ACCESS, where tok is already 90 and nothing
                // more is scanned, as well as text left after a range.
                while (tok != 90)
                { // Expecting "ACCESS"
                    tok = pd.ScanToken(buf);
                    if (tok == -1) throw new SnmpException(1002, FormatError("Unexpected EOF", pd));
                }
                //Create Inline Type Definition
                if (defBuf.Length() > 0)
                {
                    td.Declaration = DeclareType(pd, name, 2, "", ParseEnumValues(defBuf.ToText()));
                }
            }
            else if (tok == 16)
            { //TYPE "SEQUENCE"
                // SEQUENCE OF sets Kind to 15, the code of OF; a plain SEQUENCE keeps 16.
                if ((tok = pd.ScanToken(buf)) == 15)
                { //TYPE "OF"
                    td.Kind = tok;
                }
                while (tok != 90)
                { // Expecting "ACCESS"
                    tok = pd.ScanToken(buf);
                    if (tok == -1)
                    {
                        throw new SnmpException(1002, FormatError("Unexpected EOF", pd));
                    }
                }

            }
            else
            {
                while ((tok = pd.ScanToken(buf)) != 90)
                { // Expecting "ACCESS"
                    if (tok == -1)
                    {
                        throw new SnmpException(1002, FormatError("Unexpected EOF", pd));
                    }
                }
            }
            AssignSourceModule(td, pd);

            tok = pd.ScanToken(buf);
            // The access value must be one of codes 91 to 96, which the switch maps to Order:
            // not-accessible 1, read-only 2, read-create 3, read-write 4, write-only 5,
            // accessible-for-notify 6. GetCurrentStatus returns this Order.
            if (!(tok >= 91 && tok <= 96))
                throw new SnmpException(1001, FormatError("Unexpected token " + buf.ToText(), pd));

            switch (tok)
            {
                case 91: // read-only
                    td.Order = 2;
                    break; //ReadOnly
                case 93: // "read-create"
                    td.Order = 3;
                    break; // Create Only
                case 92: // read-write
                    td.Order = 4;
                    break; // Read Write
                case 94: // "write-only"
                    td.Order = 5;
                    break; // Write Only
                case 95: // accessible-for-notify
                    td.Order = 6;
                    break; // Notify
                default: // not-accessible
                    td.Order = 1;
                    break;
            }

            // STATUS must follow the access value at once, with mandatory, optional, obsolete,
            // current or deprecated; the value is checked but not stored.
            if ((tok = pd.ScanToken(buf)) != 100)
                throw new SnmpException(1000, FormatError("Missing token STATUS" + buf.ToText(), pd));

            switch (tok = pd.ScanToken(buf))
            {
                case 101:
                case 102:
                case 103:
                case 104:
                case 105:
                    break;
                default:
                    throw new SnmpException(1001, FormatError("Unexpected token " + buf.ToText(), pd));
            }
            while ((tok = pd.ScanToken(buf)) != 52)
            { //Till you find '::='
                switch (tok)
                {
                    case 135: // description
                        td.FileOffset = pd.CharCount;
                        if ((tok = pd.ScanToken(buf)) != 136) // "
                        {
                            throw new SnmpException(1000, FormatError("Missing quotes", pd));
                        }
                        if (CacheDescriptions)
                            td.Source = buf.ToText();
                        break;
                    // AUGMENTS and INDEX both write Index, so the later clause wins. Tokens inside
                    // the braces are joined with "," for each comma and IMPLIED is dropped, so
                    // "INDEX { IMPLIED a, b }" gives "a,b".
                    case 146: // augments
                    case 137: // index
                        resBuf.Truncate(0);
                        if ((tok = pd.ScanToken(buf)) != 80)
                        { // Expecting "{"
                            throw new SnmpException(1000, FormatError("Missing token (", pd));
                        }
                        while ((tok = pd.ScanToken(buf)) != 81)
                        {
                            switch (tok)
                            {
                                case -1:
                                    throw new SnmpException(1002, FormatError("Unexpected EOF", pd));
                                case 84:
                                    resBuf.Append(',');
                                    break;
                                case 139://"IMPLIED" 
                                    break;
                                default:
                                    resBuf.Append(buf);
                                    break;
                            }
                        }
                        td.Index = resBuf.ToText();
                        break;
                    // DEFVAL content is skipped up to the first "}" and not stored.
                    case 138: // DEFVAL
                        if ((tok = pd.ScanToken(buf)) != 80)
                        { // Expecting "{"
                            throw new SnmpException(1000, FormatError("Missing token (", pd));
                        }
                        while ((tok = pd.ScanToken(buf)) != 81)
                        {
                            if (tok == -1) throw new SnmpException(1002, FormatError("Unexpected EOF", pd));
                        }
                        break;
                    case -1:
                        throw new SnmpException(1002, FormatError("Unexpected EOF", pd));
                }
            }

            // Other clauses such as UNITS or REFERENCE were skipped by the loop; only now is the
            // OID value read and the node attached.
            ParseAndAttach(pd, td);

            return td;
        }

        /// <summary>
        /// Turns ParseEnumeration's "D name number ..." text back into a linked list of
        /// OidComponent (Label, Number) in source order. Empty text or text not starting with "D "
        /// gives null. A trailing name with no number after it is dropped, and a number int.Parse
        /// rejects leaves that component's Number at its default.
        /// </summary>
        private OidComponent ParseEnumValues(string valBuf)
        {//Enumeration values into a linked list of names and numbers
            OidComponent root = null, prevGuy = null;
            if (valBuf.Length == 0) return null;
            if (valBuf.IndexOf("D ") != 0) return null;
            int length = valBuf.Length;
            // Example: for "D up 1 down 2" the first pass brackets "up" at 2 to 4 and "1" at 5 to
            // 6, i++ steps over the space, the second pass brackets "down" at 7 to 11 and "2" at
            // 12 to 13, giving up=1 then down=2.
            int i = 2; //start after "D "
            while (i < length)
            {
                int nameStart = i;
                while (i < length && MibLexer.IsWhitespace(valBuf[i])) i++;
                while (i < length && !MibLexer.IsWhitespace(valBuf[i])) i++;
                if (i == length)
                    break;
                int nameEnd = i;
                while (i < length && MibLexer.IsWhitespace(valBuf[i])) i++;
                int valueStart = i;
                while (i < length && !MibLexer.IsWhitespace(valBuf[i])) i++;
                OidComponent linkedObj = new OidComponent();
                try
                {
                    linkedObj.Number = int.Parse(EngineIdBuilder.Q(valBuf, valueStart, i));
                }
                catch (Exception) { }
                linkedObj.Label = EngineIdBuilder.Q(valBuf, nameStart, nameEnd);
                if (root == null)
                    root = prevGuy = linkedObj;
                else
                {
                    prevGuy.Next = linkedObj;
                    prevGuy = linkedObj;
                }
                i++;
            }
            return root;
        }

        /// <summary>
        /// Creates a type declaration (Status = base type code, Description = display hint, Oid =
        /// enumeration, Access = declaring module, Module = source name) and links it into
        /// ImportEntries. A name that already exists gets the new one appended at the end of its
        /// Parent chain, so FindType's head-first search reaches earlier declarations first.
        /// </summary>
        private ObjectDeclaration DeclareType(MibLexer pd, string name, int tok, string label, OidComponent defval)
        {
            ObjectDeclaration common = new ObjectDeclaration();
            common.Name = name;
            common.Module = pd.GetFullName();
            common.Access = pd.ModuleName;
            common.Status = tok;
            common.Description = label;
            common.Oid = defval;

            ObjectDeclaration link = (ObjectDeclaration)ImportEntries[name];
            if (link != null)
            {
                while (link.Parent != null)
                {
                    link = link.Parent;
                }
                link.Parent = common;
            }
            else
            {
                ImportEntries[name] = common;
            }

            return common;
        }

        /// <summary>
        /// Resolves a type name as seen from the current module. It walks the chain from its head
        /// and returns the first declaration made in this module, or in the module this module
        /// imported name from, found at the same index in ReferenceList and DefinitionList.
        /// Example: M imports T from N, and the chain holds T from Z then T from N; the pair (T, N)
        /// picks the second. Null if none qualifies.
        /// </summary>
        private ObjectDeclaration FindType(MibLexer pd, string name)
        {
            ObjectDeclaration known = (ObjectDeclaration)ImportEntries[name];

            while (known != null)
            {
                if (known.Access.Equals(pd.ModuleName))
                    break;
                int idx = pd.ReferenceList.IndexOf(name);
                if (idx != -1 && known.Access.Equals(pd.DefinitionList.I(idx)))
                    break;

                known = known.Parent;
            }
            return known;
        }

        /// <summary>
        /// Turns the OID value of the definition just parsed into nodes. Each entry but the last
        /// becomes an intermediate node through AddIntermediateNode; the last only sets nd.Label to
        /// the parent name and nd.Number before AddNode attaches nd. Missing parent names come from
        /// the previous entry and missing own names are synthesized as parent-number, which marks
        /// them as placeholders. Example: "{ iso 3 6 1 }" creates "iso-3" under iso, "iso-3-6"
        /// under that, and attaches nd as number 1 under "iso-3-6".
        /// </summary>
        private void ParseAndAttach(MibLexer pd, MibObject nd)
        {
            NodeList list = ParseOidValue(pd);
            string lastName = null;
            for (int i = 0; i < list.P(); i++)
            {
                ValueDefinition info = (ValueDefinition)list.I(i);
                if (lastName == null)
                    lastName = info.Name;

                bool isSpecial = false;
                // Entries still at -1, such as the bare first label in "{ iso org(3) }", only pass
                // their name on and create no node.
                if (info.Number != -1)
                {
                    if (info.Name == null || info.Name.Length == 0)
                    {
                        info.Name = lastName;
                    }

                    if (info.Syntax == null || info.Syntax.Length == 0)
                    {
                        if (lastName != null && lastName.Length > 0)
                        {
                            info.Syntax = lastName + "-" + info.Number;
                        }
                        else
                        {
                            info.Syntax = "" + info.Number;
                        }
                        isSpecial = true;
                    }
                    lastName = info.Syntax;
                    if (i == list.P() - 1)
                    {
                        nd.Label = info.Name;
                        nd.Number = info.Number;
                    }
                    else
                    {
                        AddIntermediateNode(pd,
                            info.Syntax,
                            info.Name,
                            info.Number,
                            isSpecial);
                    }
                }
            }

            AddNode(pd, nd);
        }

        /// <summary>
        /// Parses NOTIFICATION-TYPE clauses up to "::=" into a kind-3 node. The OBJECTS list is
        /// kept as Comment, the token texts from "{" to "}" run together; DESCRIPTION gives
        /// FileOffset and optionally Source; STATUS is checked. Kind 3 is also the kind ReportTraps
        /// fires as traps.
        /// </summary>
        private void ParseNotificationType(MibLexer pd, string name)
        {
            string title;
            MibObject cx = new MibObject(pd, name, 3);
            TextBuffer buf = new TextBuffer();
            int tok;
            while ((tok = pd.ScanToken(buf)) != 52)
            { // Expecting "::="
                switch (tok)
                {
                    case 111://objects
                        title = "";
                        while ((tok = pd.ScanToken(buf)) != 81)
                        {
                            if (tok == -1) throw new SnmpException(1002, FormatError("Unexpected EOF", pd));
                            title = title + buf.ToText();
                        }
                        title = title + buf.ToText();
                        cx.Comment = title;
                        break;
                    case 135://Description
                        cx.FileOffset = pd.CharCount;
                        if ((tok = pd.ScanToken(buf)) != 136)// "
                        {
                            throw new SnmpException(1000, FormatError("Token " + buf.ToText() + " instead of \" was found", pd));
                        }
                        if (CacheDescriptions)
                            cx.Source = buf.ToText();
                        break;
                    case 100: //status
                        tok = pd.ScanToken(buf);
                        if (tok != 104 && tok != 103 && tok != 105) // current || obsolete || deprecated
                        {
                            throw new SnmpException(1001, FormatError("Unexpected token " + buf.ToText(), pd));
                        }
                        break;
                    case -1:
                        throw new SnmpException(1002, FormatError("Unexpected EOF", pd));
                    default:
                        break;
                }
            }
            ParseAndAttach(pd, cx);

        }

        /// <summary>
        /// OBJECT-GROUP must continue with OBJECTS at once; otherwise the error goes to OnError,
        /// nothing is attached and the rest of the definition is left to ParseMibTokens. The object
        /// list itself is skipped, not stored.
        /// </summary>
        private void ParseObjectGroup(MibLexer pd, string name)
        {
            MibObject od = new MibObject(pd, name, 5);
            TextBuffer buf = new TextBuffer();
            int tok;

            if ((tok = pd.ScanToken(buf)) != 111)
            { //"OBJECTS"
                OnError(1000, FormatError("Token " + buf + " instead of OBJECTS was found", pd));
            }
            else
            {
                while ((tok = pd.ScanToken(buf)) != 52)
                { // Expecting "::="
                    switch (tok)
                    {
                        case 100: //status
                            tok = pd.ScanToken(buf);
                            if (tok != 104 && tok != 103 && tok != 105)
                            {// current || obsolete || deprecated
                                throw new SnmpException(1001, FormatError("Unexpected token " + buf + " was found", pd));
                            }
                            break;
                        case 135: //description
                            od.FileOffset = pd.CharCount;
                            if ((tok = pd.ScanToken(buf)) != 136) // "
                            {
                                throw new SnmpException(1000, FormatError("Missing quotes", pd));
                            }
                            if (CacheDescriptions)
                                od.Source = buf.ToText();
                            break;
                        case -1:
                            throw new SnmpException(1002, FormatError("Unexpected EOF", pd));
                    }
                }
                ParseAndAttach(pd, od);
            }

        }

        /// <summary>
        /// OBJECT-IDENTITY, kind 1: STATUS is checked, DESCRIPTION located, everything else skipped
        /// until "::=", and the value attached.
        /// </summary>
        private void ParseObjectIdentity(MibLexer pd, string name)
        {
            MibObject td = new MibObject(pd, name, 1);
            TextBuffer buf = new TextBuffer();
            int tok;
            while ((tok = pd.ScanToken(buf)) != 52)
            { // Expecting "::="
                switch (tok)
                {
                    case 100:
                        tok = pd.ScanToken(buf);
                        if (tok != 104 && tok != 103 && tok != 105) // current || obsolete || deprecated
                        {
                            throw new SnmpException(1001, FormatError("Unexpected token " + buf + " was found", pd));
                        }
                        break;
                    case 135: // Description
                        td.FileOffset = pd.CharCount;
                        if ((tok = pd.ScanToken(buf)) != 136) // "
                        {
                            throw new SnmpException(1000, FormatError("Missing quotes", pd));
                        }
                        if (CacheDescriptions)
                            td.Source = buf.ToText();
                        break;
                    case -1:
                        throw new SnmpException(1002, FormatError("Unexpected EOF", pd));
                }
            }
            ParseAndAttach(pd, td);


        }

        /// <summary>
        /// NOTIFICATION-GROUP, kind 6, must start with NOTIFICATIONS, checked like OBJECTS in
        /// ParseObjectGroup; its members are not stored.
        /// </summary>
        private void ParseNotificationGroup(MibLexer pd, string name)
        {
            MibObject td = new MibObject(pd, name, 6);
            TextBuffer buf = new TextBuffer();
            int tok;

            if ((tok = pd.ScanToken(buf)) != 188)
            { //Expecting "NOTIFICATIONS"
                OnError(1001, FormatError("Unexpected token " + buf + " was found", pd));
            }
            else
            {
                while ((tok = pd.ScanToken(buf)) != 52)
                { // Expecting "::="
                    switch (tok)
                    {
                        case 100: //status
                            tok = pd.ScanToken(buf);
                            if (tok != 104 && tok != 103 && tok != 105) // current || obsolete || deprecated
                            {
                                throw new SnmpException(1001, FormatError("Unexpected token " + buf + " was found", pd));
                            }
                            break;
                        case 135: //description
                            td.FileOffset = pd.CharCount;
                            if ((tok = pd.ScanToken(buf)) != 136) // "
                            {
                                throw new SnmpException(1000, FormatError("Missing quotes", pd));
                            }
                            if (CacheDescriptions)
                                td.Source = buf.ToText();
                            break;
                        case -1:
                            throw new SnmpException(1002, FormatError("Unexpected EOF", pd));
                    }
                }
                ParseAndAttach(pd, td);
            }
        }



        /// <summary>
        /// AGENT-CAPABILITIES, kind 8, shown as CAPABILITIES by GetTypeName; only DESCRIPTION is
        /// recorded.
        /// </summary>
        private void ParseAgentCapabilities(MibLexer pd, string name)
        {
            MibObject td = new MibObject(pd, name, 8);
            TextBuffer buf = new TextBuffer();
            int tok;
            while ((tok = pd.ScanToken(buf)) != 52)
            { // Expecting "::="

                switch (tok)
                {
                    case 135: // description
                        td.FileOffset = pd.CharCount;
                        if ((tok = pd.ScanToken(buf)) != 136) // "
                        {
                            throw new SnmpException(1000, FormatError("Missing quotes", pd));
                        }
                        if (CacheDescriptions)
                            td.Source = buf.ToText();
                        break;
                    case -1:
                        throw new SnmpException(1002, FormatError("Unexpected EOF", pd));
                }
            }
            ParseAndAttach(pd, td);
        }

        /// <summary>
        /// MODULE-COMPLIANCE, kind 7; only DESCRIPTION is recorded.
        /// </summary>
        private void ParseModuleCompliance(MibLexer pd, string name)
        {
            MibObject td = new MibObject(pd, name, 7);
            TextBuffer buf = new TextBuffer();
            int tok;
            while ((tok = pd.ScanToken(buf)) != 52)
            { // Expecting "::="
                switch (tok)
                {
                    case 135: // Description
                        td.FileOffset = pd.CharCount;
                        if ((tok = pd.ScanToken(buf)) != 136) // "
                        {
                            throw new SnmpException(1000, FormatError("Missing quotes", pd));
                        }
                        if (CacheDescriptions)
                            td.Source = buf.ToText();
                        break;
                    case -1:
                        // End of input here is reported through OnError and the method returns
                        // without attaching, instead of throwing.
                        OnError(1002, FormatError("Unexpected EOF", pd));
                        return;
                }
            }
            ParseAndAttach(pd, td);
        }

        /// <summary>
        /// Adds a v1 trap to ParsedNodes unless one with the same name and the same GetRootName
        /// exists; then the current source and module are added to that entry's SearchPaths and
        /// ModuleNames, once per source.
        /// </summary>
        private void AddTrap(MibLexer pd, MibObject trap)
        {
            string rootName = trap.GetRootName();
            for (int ii = 0; ii < ParsedNodes.P(); ii++)
            {
                MibObject existing = (MibObject)ParsedNodes.I(ii);
                if (existing.Name.Equals(trap.Name) && rootName.Equals(existing.GetRootName()))
                {
                    string source = pd.GetFullName();
                    if (!existing.SearchPaths.Contains(source))
                    {
                        existing.SearchPaths.v(source);
                        existing.ModuleNames.v(pd.ModuleName);
                    }
                    return;
                }
            }
            ParsedNodes.v(trap);
        }

        /// <summary>
        /// Parses an SNMPv1 TRAP-TYPE into a PrivateSubtree. VARIABLES text goes to Comment, the
        /// ENTERPRISE name, bare or in braces, to Label, DESCRIPTION to FileOffset and Source, and
        /// after "::=" the trap number is read. The trap is added to ParsedNodes, not to the OID
        /// tree. End of input before "::=" is only reported.
        /// </summary>
        private void ParseTrapType(MibLexer pd, string name)
        { // V1_Trap Object
            PrivateSubtree v1Trap = new PrivateSubtree(pd, name);
            TextBuffer trapBuf = new TextBuffer();
            int tok;

            while ((tok = pd.ScanToken(trapBuf)) != 52)
            {
                switch (tok)
                {
                    case 201: //VARIABLES
                        {
                            TextBuffer res = new TextBuffer();
                            while ((tok = pd.ScanToken(trapBuf)) != 81)
                            { //"}"
                                if (tok == -1)
                                {
                                    OnError(1002, FormatError("Unexpected EOF", pd));
                                    return;
                                }
                                res.Append(trapBuf);
                            }
                            res.Append(trapBuf);
                            v1Trap.Comment = res.ToText();
                            break;
                        }
                    case 162: //ENTERPRISE
                        {
                            if ((tok = pd.ScanToken(trapBuf)) == 80) //"{"
                            {
                                if ((tok = pd.ScanToken(trapBuf)) != 59) // label
                                {
                                    throw new SnmpException(1000, FormatError("Missing label", pd));
                                }
                                v1Trap.Label = trapBuf.ToText();
                                if ((tok = pd.ScanToken(trapBuf)) != 81) //"}"
                                {
                                    throw new SnmpException(1000, FormatError("Missing }", pd));
                                }
                            }
                            else
                            {
                                if (tok != 59) // label
                                {
                                    throw new SnmpException(1000, FormatError("Missing label", pd));
                                }
                                v1Trap.Label = trapBuf.ToText();
                            }
                            break;
                        }
                    case 135: //DESCRIPTION
                        v1Trap.FileOffset = pd.CharCount;
                        if ((tok = pd.ScanToken(trapBuf)) != 136) // "
                        {
                            throw new SnmpException(1000, FormatError("Missing quotes", pd));
                        }
                        if (CacheDescriptions)
                            v1Trap.Source = trapBuf.ToText();
                        break;
                    case -1:
                        OnError(1002, FormatError("Unexpected EOF", pd));
                        return;
                }
            }

            // A number must follow "::=" and ENTERPRISE must have been seen, otherwise error 1001;
            // "ENTERPRISE foo ... ::= 3" leaves Label "foo" and Number 3.
            tok = pd.ScanToken(trapBuf);
            if (tok != 129 || v1Trap.Label == null)
            { //"Number"
                throw new SnmpException(1001, FormatError("Unexpected token " + trapBuf + " was found", pd));
            }
            v1Trap.Number = int.Parse(trapBuf.ToText());
            AddTrap(pd, v1Trap);
        }

        /// <summary>
        /// Maps the node kind stored in Increment to its macro name; codes 0 to 8 are the kinds the
        /// parsers create, anything else gives "".
        /// </summary>
        private string GetTypeName(MibObject x)
        {
            string typeName;
            switch (x.Increment)
            {
                case 0:
                    typeName = "OBJECT-TYPE";
                    break;
                case 1:
                    typeName = "OBJECT-IDENTITY";
                    break;
                case 2:
                    typeName = "MODULE-IDENTITY";
                    break;
                case 3:
                    typeName = "NOTIFICATION-TYPE";
                    break;
                case 4:
                    typeName = "TRAP-TYPE";
                    break;
                case 5:
                    typeName = "OBJECT-GROUP";
                    break;
                case 6:
                    typeName = "NOTIFICATION-GROUP";
                    break;
                case 7:
                    typeName = "MODULE-COMPLIANCE";
                    break;
                case 8:
                    typeName = "CAPABILITIES";
                    break;
                default:
                    typeName = "";
                    break;
            }
            return typeName;
        }

        /// <summary>
        /// A one-element list yields that element's text instead of the list's ToString form.
        /// </summary>
        private string JoinList(NodeList x)
        {
            object value = x.P() == 1 ? x.I(0) : x;
            return value.ToString();
        }

        private void ReportTree(MibObject x, string path, bool report)
        {
            if (ActionState == x.Increment)
            {
                NotifyTrapNode(x.Name, x.Number, x.GetRootName(), x.Comment,
                  x.LoadContent(), null, JoinList(x.ModuleNames), JoinList(x.SearchPaths));
            }
            else if (report && x.Name.Length > 0)
            {
                // ReportedNode is set only around the callback so GetOption's NodeIsScalar and
                // NodeIsColumnar describe this node.
                ReportedNode = x;
                NotifyMibNode(x.Name, path, x.Increment, GetTypeName(x),
                  x.Kind, x.Access, x.Order, x.Index, x.GetRootName(),
                  x.LoadContent(), JoinList(x.ModuleNames), JoinList(x.SearchPaths));
                ReportedNode = null;
            }
            if (x.Children == null) return;
            for (int ii = 0; ii < x.Children.P(); ii++)
            {
                MibObject child = (MibObject)x.Children.I(ii);
                string childPath = path;
                if (childPath.Length > 0)
                {
                    childPath += ".";
                }
                childPath = childPath + "" + child.Number;
                ReportTree(child, childPath, report);
            }
        }

        /// <summary>
        /// Accepts "module!name" to restrict the lookup to nodes defined in that module; without
        /// "!" the module is empty and FindNode returns the first node of that name. No import
        /// lists are passed, so only direct module membership counts.
        /// </summary>
        private MibObject FindQualifiedNode(string name)
        {
            int idx = name.IndexOf('!');
            string module = "";
            if (idx != -1)
            {
                module = EngineIdBuilder.Q(name, 0, idx);
                name = EngineIdBuilder.T(name, idx + 1);
            }
            return FindNode(name, module, null, null);
        }

        /// <summary>
        /// LoadedSources doubles as the cache switch: enabling keeps any existing list, and
        /// disabling drops it, forgetting what was loaded.
        /// </summary>
        private void SetCacheMibs(bool enable)
        {
            if (enable && LoadedSources != null) return;
            LoadedSources = enable ? new NodeList() : null;
        }

        private bool IsCacheMibs()
        {
            return LoadedSources != null;
        }

        /// <summary>
        /// Enabling auto-load also enables caching; without LoadedSources nothing would stop two
        /// modules that import each other from loading one another again and again.
        /// </summary>
        private void SetAutoLoadMibs(bool enable)
        {
            if (enable) SetCacheMibs(true);
            AutoLoad = enable;
        }

        private bool IsAutoLoadMibs()
        {
            return AutoLoad;
        }

        /// <summary>
        /// Handles this class's named options: for each recognised name, pd.g() decides between
        /// returning the current value as text and setting it from pd, in which case "" is
        /// returned. UndefinedSymbols, ReturnEnumValues, DisplayHint, NodeIsScalar and
        /// NodeIsColumnar can only be read; unrecognised names go to the base class.
        /// </summary>
        protected internal override string GetOption(ISettings pd)
        {
            if (pd.E("UndefinedSymbols"))
            {
                if (pd.g())
                {
                    return GetUndefinedSymbols();
                }
                return "";
            }
            else if (pd.E("CacheMibs"))
            {
                if (!pd.g())
                {
                    SetCacheMibs(pd.T());
                    return "";
                }
                return "" + IsCacheMibs();
            }
            else if (pd.E("AutoLoadMibs"))
            {
                if (!pd.g())
                {
                    SetAutoLoadMibs(pd.T());
                    return "";
                }
                return "" + IsAutoLoadMibs();
            }
            else if (pd.E("MibFolder"))
            {
                if (!pd.g())
                {
                    SetMibFolder(pd.Q());
                    return "";
                }
                return "" + GetMibFolder();
            }
            else if (pd.E("CacheDescriptions"))
            {
                if (!pd.g())
                {
                    CacheDescriptions = pd.T();
                    return "";
                }
                return "" + CacheDescriptions;
            }
            else if (pd.E("ReturnEnumValues"))
            {
                // ReturnEnumValues gives the enumeration of the current node's declaration, and
                // DisplayHint below gives that declaration's Description, where the DISPLAY-HINT
                // text is kept.
                if (pd.g())
                {
                    return this.GetCurrentDisplayHint();
                }
                return "";
            }
            else if (pd.E("CheckNoKnownRoots"))
            {
                if (!pd.g())
                {
                    CheckNoKnownRoots = pd.T();
                    return "";
                }
                return "" + CheckNoKnownRoots;
            }
            else if (pd.E("DisplayHint") && pd.g())
            {
                return this.GetCurrentRangeText();
            }
            else if (pd.E("NodeIsScalar") && pd.g())
            {
                // During a report callback the reported node is described, otherwise CurrentNode.
                if (ReportedNode != null)
                    return "" + ReportedNode.IsScalar();
                return CurrentNode == null ? "false" : "" + CurrentNode.IsScalar();
            }
            else if (pd.E("NodeIsColumnar") && pd.g())
            {
                if (ReportedNode != null)
                    return "" + ReportedNode.IsTableEntry();
                return CurrentNode == null ? "false" : "" + CurrentNode.IsTableEntry();
            }
            return base.GetOption(pd);
        }

        /// <summary>
        /// Entry point for loading; LoadSource decides whether the argument is a file path, an
        /// inline string or content.
        /// </summary>
        public void LoadMib(string name)
        {
            LoadSource(name);
        }

        /// <summary>
        /// Fires a MIB node event for each direct child of CurrentNode, with path = current dotted
        /// path + "." + child number; unlike ReportCurrent it neither descends nor reports
        /// CurrentNode itself.
        /// </summary>
        public void ReportNodes()
        {
            if (CurrentNode.Children == null)
                return;

            string rootName = this.GetCurrentPath();
            for (int ii = 0; ii < CurrentNode.Children.P(); ii++)
            {
                MibObject node = (MibObject)CurrentNode.Children.I(ii);

                ReportedNode = node;
                NotifyMibNode(node.Name, rootName + '.' + node.Number, node.Increment, GetTypeName(node),
                  node.Kind, node.Access, node.Order, node.Index, node.GetRootName(),
                  node.LoadContent(), JoinList(node.ModuleNames), JoinList(node.SearchPaths));
                ReportedNode = null;
            }

        }

        /// <summary>
        /// Reports CurrentNode and its whole subtree through ReportTree; refused with error 700
        /// while ReportTraps runs, for example when called from one of its handlers.
        /// </summary>
        public void ReportCurrent()
        {
            if (ActionState != -1)
            {
                throw new SnmpException(700, "Busy performing current action.");
            }
            ReportTree(CurrentNode, this.GetCurrentPath(), true);
        }

        /// <summary>
        /// Fires trap events first for each v1 trap in ParsedNodes, then walks the whole tree with
        /// ActionState 3 so each kind-3 node (NOTIFICATION-TYPE) is fired as a trap too. report is
        /// false, so no MIB node events are raised, and finally returns ActionState to -1 even if a
        /// handler throws.
        /// </summary>
        public void ReportTraps()
        {
            if (ActionState != -1) throw new SnmpException(700, "Busy performing current action.");
            for (int ii = 0; ii < ParsedNodes.P(); ii++)
            {
                // The cast holds because AddTrap, the only method in this class that adds to
                // ParsedNodes, is given PrivateSubtree objects.
                PrivateSubtree defObj = (PrivateSubtree)ParsedNodes.I(ii);
                NotifyTrapNode(defObj.Name, defObj.Number, defObj.GetRootName(), defObj.Comment,
                  defObj.LoadContent(), null, JoinList(defObj.ModuleNames), JoinList(defObj.SearchPaths));
            }
            try
            {
                ActionState = 3;
                ReportTree(RootNode, "1", false);
            }
            finally
            {
                ActionState = -1;
            }
        }

        public void SelectNode(string node)
        {
            MibObject cx = null, match = null;
            TextBuffer buf = new TextBuffer();
            bool mustBeInt = false;
            int type;
            char char1;
            string zeroxChecker;

            if (node.Length == 0)
            {
                CurrentNode = RootNode;
                return;
            }

            if (node.ToLower().StartsWith("V1TRAP::".ToLower()))
            {
                node = EngineIdBuilder.Q(node, "V1TRAP::".Length, node.Length);
                SelectTrap(node);
                return;
            }

            // On the last character ii is pushed past the end, so the final component is handled
            // as if a separator followed it.
            for (int ii = 0; ii < node.Length; ii++)
            {
                if ((char1 = node[ii]) != '.' && char1 != ':')
                {
                    buf.Append(char1);
                    if (ii < node.Length - 1)
                        continue;
                    ii++;
                }
                // A leading separator is only skipped; the buffer is still empty then.
                if (ii == 0) continue; //Separator at the start

                zeroxChecker = buf.ToText();
                // A "0x" or "0X" prefix, or a ":" before this component (mustBeInt from the
                // previous round), converts it with EngineIdBuilder.l instead of
                // EngineIdBuilder.U. If the conversion throws, type stays -1 and the text is
                // looked up as a name.
                if (zeroxChecker.StartsWith("0x") || zeroxChecker.StartsWith("0X"))
                {
                    mustBeInt = true;
                    zeroxChecker = EngineIdBuilder.T(zeroxChecker, 2);
                }
                type = -1;
                try
                {
                    type = mustBeInt ?
                       (int)EngineIdBuilder.l(zeroxChecker) :
                       EngineIdBuilder.U(zeroxChecker);
                }
                catch (Exception) { }
                if (cx == null)
                {
                    if (type == -1)
                    {
                        match = FindQualifiedNode(zeroxChecker);
                        // A name match with IsEnabled set is rejected; AttachNode and MergeChild
                        // call SetEnabled(true) on the nodes they park in PendingNodes.
                        if (match != null && match.IsEnabled)
                            match = null;
                    }
                    else
                    {
                        match = RootNode.FindChildByNumber(type);
                    }
                }
                else
                {
                    match = type != -1 ? cx.FindChildByNumber(type) : cx.FindChildByName(zeroxChecker);
                }

                // Unknown component: with StrictSymbols, or when even the first component failed,
                // error 1003. Otherwise a detached node is built from the last match and the rest
                // of the path.
                if (match == null)
                {
                    // Mibnode could not be found
                    if (StrictSymbols || cx == null)
                    {
                        throw new SnmpException(1003, "Mibnode \"" + node + "\" could not be located.");
                    }

                    // Build a node from the known part and the remaining node name
                    int len = ii - buf.Length() - 1;
                    // len is the index of the separator in front of the failing component: for
                    // "a.b.c" with "c" unknown, ii has been pushed to 5 and buf holds "c", so len
                    // = 5 - 1 - 1 = 3.
                    string rs = EngineIdBuilder.T(node, len);

                    // The detached node is added neither to the tree nor to NodeTable; its name
                    // and dotted name are those of cx with the remaining text rs appended.
                    CurrentNode = new MibObject(null, cx.Name + rs, cx.GetDottedName() + rs, 0);
                    CurrentNode.FullName = cx.FullName + rs;
                    CurrentNode.ModuleNames.n(cx.ModuleNames);

                    return;
                }
                cx = match;
                // A ":" separator makes the next component go through the same conversion as a
                // "0x" prefix.
                mustBeInt = (char1 == ':');
                buf = new TextBuffer();
            }
            CurrentNode = cx;
        }

        /// <summary>
        /// Resolves "enterprise.trap" among the v1 traps: the text before the last "." names the
        /// enterprise, the rest the trap by number or by name. The enterprise may be any path
        /// SelectNode accepts, and then the selected node's Name is compared; if SelectNode fails,
        /// the raw text is. CurrentNode is restored around that probe and set to the trap only on
        /// success, otherwise error 1003.
        /// </summary>
        private void SelectTrap(string node)
        {
            string mib = null;
            string typeStr = null;
            int ii = node.LastIndexOf('.');
            if (ii <= 0)
            {
                throw new SnmpException(1003, "SNMP V1 Trap \"" + node + "\" could not be located.");
            }
            mib = EngineIdBuilder.Q(node, 0, ii);
            typeStr = EngineIdBuilder.T(node, ii + 1);

            int typeInt = -1;
            //check to see if we have 0x
            bool mustBeInt = false;
            if (typeStr.StartsWith("0x") || typeStr.StartsWith("0X"))
            {
                mustBeInt = true;
                typeStr = EngineIdBuilder.T(typeStr, 2);
            }

            try
            {
                typeInt = mustBeInt ?
                   (int)EngineIdBuilder.l(typeStr) :
                   EngineIdBuilder.U(typeStr);
            }
            catch (Exception) { }

            MibObject savedNode = CurrentNode;
            string mibOIDRoot = mib;
            try
            {
                try
                {
                    SelectNode(mib);
                    mibOIDRoot = CurrentNode.Name;
                }
                catch (SnmpException) { }
            }
            finally
            {
                CurrentNode = savedNode;
            }

            for (ii = 0; ii < ParsedNodes.P(); ii++)
            {
                MibObject td = (MibObject)ParsedNodes.c(ii);

                string trapMIBName = td.GetRootName();
                string trapRootName = td.Name;
                // A numeric trap part must equal the trap number and a non-numeric one is compared
                // with the trap's Name; either way GetRootName must match the enterprise.
                if (typeInt >= 0 && td.Number != typeInt)
                {
                    continue;
                }
                if (typeInt < 0 && !EngineIdBuilder.g(trapRootName, typeStr))
                {
                    continue;
                }
                if (EngineIdBuilder.g(trapMIBName, mibOIDRoot))
                {
                    CurrentNode = td;
                    return;
                }
            }
            throw new SnmpException(1003, "SNMP V1 Trap \"" + node + "\" could not be located.");
        }



        /// <summary>
        /// Text starting with "[" is an inline "[id]content" MIB, anything else a file path. If
        /// that raises an IOException, psrc is converted with EngineIdBuilder.R and parsed as MIB
        /// bytes; an SnmpException from that attempt is rethrown with its code and a message saying
        /// the file was missing or not a valid MIB.
        /// </summary>
        internal void LoadSource(string psrc)
        {
            try
            {
                if (psrc.StartsWith("["))
                {
                    LoadMibString(psrc);
                }
                else
                {
                    LoadMibFile(psrc);
                }
            }
            catch (IOException)
            {
                try
                {
                    LoadMibBytes(EngineIdBuilder.R(psrc));
                }
                catch (SnmpException sExc)
                {
                    string errMsg =
                       "Could not load mib. Either the file could not be found or " +
                       "the content was not a valid mib. [" + sExc.GetDescription() + "].";
                    throw new SnmpException(sExc.GetErrorCode(), errMsg);
                }
            }
        }

        /// <summary>
        /// Parses MIB content from bytes. No source id exists here, so nothing is checked against
        /// or added to LoadedSources, though ParseModuleHeader still skips module names already
        /// parsed; pr.j() runs in finally and its IOExceptions are ignored.
        /// </summary>
        internal void LoadMibBytes(byte[] buf)
        {
            IMibSource pr = null;
            try
            {
                pr = new ByteArrayStream(buf);

                MibLexer pd = new MibLexer(pr);

                ParseMibTokens(pd);

            }
            finally
            {
                if (pr != null)
                {
                    try
                    {
                        pr.j();
                    }
                    catch (IOException) { }
                }
            }
        }

        /// <summary>
        /// Inline MIB as "[id]content": the text between "[" and the first "]" is the id used for
        /// caching and SplitName, and the rest is converted by EngineIdBuilder.D and parsed, so
        /// "[MY-MIB]..." uses id "MY-MIB". A missing "]" is error 1003, and an id already loaded
        /// returns at once.
        /// </summary>
        internal void LoadMibString(string psrc)
        {
            int idx = psrc.IndexOf(']', 1);
            if (idx < 0)
                throw new SnmpException(1003, "Failed to find mib string identifier at the beginning of mib string.");
            string mibString = EngineIdBuilder.Q(psrc, 1, idx);
            psrc = EngineIdBuilder.T(psrc, idx + 1);

            if (LoadedSources != null)
            {
                if (LoadedSources.Contains(mibString))
                {
                    return;
                }
            }
            IMibSource pr = null;
            try
            {
                pr = new ByteArrayStream(EngineIdBuilder.D(psrc));
                // Recorded before parsing, so imports that lead back to this id are skipped.
                if (LoadedSources != null)
                {
                    LoadedSources.v(mibString);
                }

                MibLexer pd = new MibLexer(pr);
                pd.SplitName(mibString);
                ParseMibTokens(pd);
            }
            finally
            {
                if (pr != null)
                {
                    try
                    {
                        pr.j();
                    }
                    catch (IOException) { }
                }
            }
        }

        /// <summary>
        /// Loads a MIB file by path; with caching on, a known path is skipped and a new one is
        /// recorded before parsing, so import cycles stop. An IOException from opening the file
        /// propagates, and LoadSource then tries its byte fallback.
        /// </summary>
        internal void LoadMibFile(string psrc)
        {
            if (LoadedSources != null)
            {
                if (LoadedSources.Contains(psrc))
                {
                    return;
                }
            }
            P();
            IMibSource pr = null;
            try
            {
                pr = new ReadOnlyFileStream(psrc);
                if (LoadedSources != null)
                {
                    LoadedSources.v(psrc);
                }
                MibLexer pd = new MibLexer(pr);
                pd.SplitName(psrc);
                ParseMibTokens(pd);
            }
            finally
            {
                if (pr != null)
                {
                    try
                    {
                        pr.j();
                    }
                    catch (IOException) { }
                }
            }
        }

        /// <summary>
        /// Main parse loop over one source. State 2 is outside a module, where only a "name
        /// DEFINITIONS" header, with an optional braced OID that is skipped, is accepted; state 1
        /// is inside, where each definition keyword is dispatched with the last label in localBuf
        /// as its name, and END goes back to state 2. After the input ends, parked orphans are
        /// retried and an empty-tree check runs, except when an already parsed module ends the call
        /// early.
        /// </summary>
        internal void ParseMibTokens(MibLexer pd)
        {
            int state = 2;

            // Gathers the names of MACRO definitions; it is read only so that a module defining
            // nothing but macros is not rejected as empty.
            NodeList mibNodeStack = new NodeList();
            TextBuffer enumBuf = new TextBuffer();
            TextBuffer localBuf = new TextBuffer();
            TextBuffer mibNameBuf = new TextBuffer();
            TextBuffer tokBuf = new TextBuffer();
            MibObject td = null;
            ObjectDeclaration def = null;
            int tok = pd.ScanToken(tokBuf);
            while (tok != -1)
            {
                if (state == 2)
                { // outside of a module
                    switch (tok)
                    {
                        case 51: // DEFINITIONS
                            state = 1;
                            tok = ParseModuleHeader(pd, localBuf);
                            if (tok == -1)
                            {
                                throw new SnmpException(1002, FormatError("Unexpected EOF", pd));
                            }
                            else if (tok == -3)
                            {
                                //This module has already been parsed.
                                return;
                            }
                            // A body whose first token is not a label has that token dispatched by
                            // the in-module branch without scanning again; a label is kept as the
                            // current name first.
                            if (tok != 59)
                                continue;
                            mibNameBuf = new TextBuffer().Append(localBuf.ToText());
                            break;
                        case -2:
                            throw new SnmpException(1003, FormatError("Error in mib \"" + tokBuf.ToText() + "\"", pd));
                        case 57: // END
                            throw new SnmpException(1001, FormatError("Unexpected token \"" + tokBuf.ToText() + "\"", pd));
                        // The label before DEFINITIONS is the module name ParseModuleHeader
                        // receives through localBuf.
                        case 59: // label
                            localBuf = new TextBuffer().Append(tokBuf.ToText());
                            break;
                        // A module OID "{ ... }" between the name and DEFINITIONS is skipped by
                        // brace depth.
                        case 80:// "{"
                            {
                                int nDepth = 1;
                                while (nDepth > 0)
                                {
                                    TextBuffer buf2 = new TextBuffer();
                                    int t = pd.ScanToken(buf2);
                                    if (t == -1)
                                        throw new SnmpException(1002, FormatError("Unexpected EOF", pd));
                                    if (t == 80)
                                        nDepth++;
                                    else if (t == 81)
                                        nDepth--;
                                }
                            }
                            break;
                        // Any other token outside a module aborts the load with 1003.
                        default:
                            throw new SnmpException(1003, FormatError("Invalid file format. Use of reserved word \"" +
                                     tokBuf.ToText() + "\"", pd));
                    }
                }
                else
                { // inside of a module
                    switch (tok)
                    {
                        case 110://OBJECT-GROUP
                        case 112://OBJECT-IDENTITY
                        case 120://MODULE-COMPLIANCE
                        case 130://MODULE-IDENTITY
                        case 156://NOTIFICATION-TYPE
                        case 157://NOTIFICATION-GROUP
                        case 158://TRAP-TYPE
                        case 160://TEXTUAL-CONVENTION
                        case 169://AGENT-CAPABILITIES
                        case 186://OBJECT-TYPE
                            // Definitions of the keywords themselves, "OBJECT-TYPE MACRO ::= BEGIN
                            // ... END", are caught when ReadToken reports MACRO after the keyword;
                            // the body is skipped to END and the loop goes on with the next token,
                            // so it never reaches the definition parsers.
                            if (pd.ReadToken(tokBuf) == 200)
                            {// MACRO
                                mibNodeStack.Add(localBuf.ToText());
                                pd.ScanToken(tokBuf);
                                if (pd.ScanToken(tokBuf) != 52)
                                {// "::="
                                    throw new SnmpException(1000, FormatError("Missing ::= keyword", pd));
                                }
                                if (pd.ScanToken(tokBuf) != 53)
                                {// "BEGIN"
                                    throw new SnmpException(1000, FormatError("Missing BEGIN keyword", pd));
                                }
                                int macroTok;
                                while ((macroTok = pd.ScanToken(tokBuf)) != 57)
                                { // Expecting "END"
                                    if (macroTok == -1)
                                    {
                                        throw new SnmpException(1002, FormatError("Unexpected EOF", pd));
                                    }
                                }
                                tok = pd.ScanToken(tokBuf);
                                continue;
                            }
                            break;
                    }

                    switch (tok)
                    {
                        case 51: // DEFINITIONS
                            throw new SnmpException(1004, FormatError("Nested mib \"" + tokBuf.ToText() + "\"", pd));
                        case 57: // END
                            state = 2;
                            break;
                        // Type assignment named by localBuf. Base type codes returned by
                        // ParseTypeAssignment are declared here under mibNameBuf and kept in def,
                        // so a following "{ ... }" can give it an enumeration.
                        case 52://"::="
                            tok = this.ParseTypeAssignment(pd, localBuf);
                            if (tok == 57)
                                state = 2;

                            switch (tok)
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
                                    def = DeclareType(pd, mibNameBuf.ToText(), tok, "", null);
                                    break;
                                default:
                                    // Example: "ifEntry OBJECT-TYPE SYNTAX IfEntry ..." with
                                    // IfEntry not yet declared leaves Kind 59; a later "IfEntry
                                    // ::= SEQUENCE { ... }" returns 16 and sets that Kind on the
                                    // most recently parsed OBJECT-TYPE.
                                    if (tok == 16 && td != null && td.Kind == 59)
                                        td.Kind = tok;
                                    break;
                            }
                            break;
                        case -2:
                            throw new SnmpException(1003, FormatError("Error in mib \"" + tokBuf.ToText() + "\"", pd));
                        case 59: // label
                            localBuf = new TextBuffer().Append(tokBuf.ToText());
                            mibNameBuf = new TextBuffer().Append(tokBuf.ToText());
                            break;
                        case 110://OBJECT-GROUP
                            ParseObjectGroup(pd, localBuf.ToText());
                            break;
                        case 112://OBJECT-IDENTITY
                            ParseObjectIdentity(pd, localBuf.ToText());
                            break;
                        case 6://OBJECT IDENTIFIER
                            ParseObjectIdentifier(pd, localBuf.ToText());
                            break;
                        // Parentheses at this level, such as a constraint after a base type
                        // assignment, are skipped by depth counting.
                        case 82:// "("
                            {
                                int nDepth = 1;
                                while (nDepth > 0)
                                {
                                    int t = pd.ScanToken(enumBuf);
                                    if (t == -1)
                                        throw new SnmpException(1002, FormatError("Unexpected EOF", pd));
                                    if (t == 82)
                                        nDepth++;
                                    else if (t == 83)
                                        nDepth--;
                                }
                            }
                            break;
                        // Named numbers after a type assignment such as "Status ::= INTEGER" must
                        // end on "}", otherwise error 1003; the list goes to the latest
                        // declaration in def, if there is one.
                        case 80:// "{"
                            enumBuf.Truncate(0);
                            if (ParseEnumeration(pd, enumBuf) != 81)
                            { // Expecting "}"
                                throw new SnmpException(1003, FormatError("Bad mib", pd));
                            }
                            if (def != null)
                            {
                                def.Oid = ParseEnumValues(enumBuf.ToText());
                            }
                            break;
                        case 120: // MODULE-COMPLIANCE
                            ParseModuleCompliance(pd, localBuf.ToText());
                            break;
                        case 130: // MODULE-IDENTITY
                            this.ParseModuleIdentity(pd, localBuf.ToText());
                            break;
                        case 156: // NOTIFICATION-TYPE
                            ParseNotificationType(pd, localBuf.ToText());
                            break;
                        case 157: // NOTIFICATION-GROUP
                            ParseNotificationGroup(pd, localBuf.ToText());
                            break;
                        case 169: // AGENT-CAPABILITIES
                            ParseAgentCapabilities(pd, localBuf.ToText());
                            break;
                        case 158: // TRAP-TYPE
                            ParseTrapType(pd, localBuf.ToText());
                            break;
                        case 186: // OBJECT-TYPE
                            td = ParseObjectType(pd, localBuf.ToText());
                            break;
                        // A string is accepted here only as string, ALTNAME, string; it is
                        // reported through OnError and otherwise ignored.
                        case 136: // "
                            if (pd.ScanToken(tokBuf) != 202 || pd.ScanToken(tokBuf) != 136)
                            {
                                throw new SnmpException(1003, FormatError("Bad mib", pd));
                            }
                            OnError(1001, FormatError("Unexpected token ALTNAME was found", pd));
                            break;
                        default:
                            // Text that is no keyword at all is rejected; stray keywords are
                            // ignored.
                            if (TokenKeywords[tokBuf.ToText()] == null)
                            {
                                throw new SnmpException(1003, FormatError("Bad mib", pd));
                            }
                            break;
                    }
                }

                tok = pd.ScanToken(tokBuf);
            }

            // Retries parked orphans, including those left by earlier loads: the parent is looked
            // up by root name, first within the module recorded when parking, then within this
            // source's module. On success the node's flag is cleared, it is merged and removed
            // from both lists at the same index, with ii-- keeping the scan aligned. On failure it
            // only leaves NodeTable and stays parked for later loads and GetUndefinedSymbols.
            for (int ii = 0; ii < PendingNodes.P(); ii++)
            {
                MibObject newChild = (MibObject)PendingNodes.I(ii);
                string oldNodeParent = (string)PendingParents.I(ii);
                MibObject parentNodeToMatch = FindNode(newChild.GetRootName(), oldNodeParent, null, null);
                if (parentNodeToMatch == null)
                {
                    parentNodeToMatch = FindNode(newChild.GetRootName(), pd.ModuleName, null, null);
                }
                if (parentNodeToMatch != null)
                {
                    newChild.SetEnabled(false);
                    MergeChild(parentNodeToMatch, newChild, pd);
                    PendingNodes.x(ii);
                    PendingParents.x(ii);
                    ii--;
                }
                else
                {
                    RemoveFromTable(newChild);
                }
            }


            //Dangling check

            int chkLen = RootNode.Children.P();
            // If no top-level node has children, nothing got attached. With parked orphans that
            // means their roots were never found, giving a warning or, with CheckNoKnownRoots,
            // error 1005; without them, a root with at most the seed "iso" and no macros means
            // nothing was parsed.
            bool chkHitRoot = false;
            for (int chkIt = 0; chkIt < RootNode.Children.P(); chkIt++)
            {
                MibObject chkNode = (MibObject)RootNode.Children.c(chkIt);
                if (chkNode.Children != null && chkNode.Children.P() > 0)
                {
                    chkHitRoot = true;
                    break;
                }
            }

            if (chkHitRoot == false)
            {
                if (PendingNodes.P() > 0)
                {
                    string warning = "MIB was parsed but nodes have no known root. Have you checked there are no missing imports?";
                    if (CheckNoKnownRoots)
                        throw new SnmpException(1005, FormatError(warning, pd));
                    OnError(1005, warning);
                }
                else if (chkLen <= 1 && mibNodeStack.P() == 0)
                {
                    throw new SnmpException(1002, FormatError("File is empty or is not encoded as ASCII", pd));
                }

            }

        }


        public void SetMibFolder(string data)
        {
            MibFolder = data;
        }

        public string GetMibFolder()
        {
            return MibFolder;
        }

        /// <summary>
        /// Returns MibFolder with its last character removed while it ends with FipsSettings.em,
        /// then FipsSettings.em appended once, or "." plus FipsSettings.em when MibFolder is empty;
        /// LoadImportedModule puts this in front of module names.
        /// </summary>
        internal string GetFolderPrefix()
        {
            if (MibFolder.Length == 0) return "." + FipsSettings.em;
            string path = MibFolder;
            while (path.EndsWith(FipsSettings.em))
            {
                path = EngineIdBuilder.Q(path, 0, path.Length - 1);
            }
            return path + FipsSettings.em;
        }

        public bool IsStrictSymbols()
        {
            return StrictSymbols;
        }

        public void SetStrictSymbols(bool data)
        {
            StrictSymbols = data;
        }

        public string GetCurrentName()
        {
            return CurrentNode.Name;
        }


        /// <summary>
        /// FullName is the name path built by AttachNode from parent names, "" for a node that was
        /// parked.
        /// </summary>
        public string GetCurrentModule()
        {
            return CurrentNode.FullName;
        }


        /// <summary>
        /// Dotted numeric OID of the current node; ReportNodes and ReportCurrent start their paths
        /// from it.
        /// </summary>
        public string GetCurrentPath()
        {
            return CurrentNode.GetDottedName();
        }


        public int GetCurrentNodeNumber()
        {
            return CurrentNode.Number;
        }


        /// <summary>
        /// Modules defining the current node; more than one are joined by NodeList's ToString.
        /// </summary>
        public string GetCurrentNames()
        {
            return JoinList(CurrentNode.ModuleNames);
        }


        /// <summary>
        /// Sources the current node was read from, paired with GetCurrentNames by index.
        /// </summary>
        public string GetCurrentAliases()
        {
            return JoinList(CurrentNode.SearchPaths);
        }


        /// <summary>
        /// Returns Kind, the syntax token code set in ParseObjectType, such as 2 for INTEGER or 15
        /// for SEQUENCE OF.
        /// </summary>
        public int GetCurrentAccess()
        {
            return CurrentNode.Kind;
        }


        /// <summary>
        /// Returns Access, which AssignSourceModule cuts from the token text captured between
        /// SYNTAX and ACCESS.
        /// </summary>
        public string GetCurrentModuleName()
        {
            return CurrentNode.Access;
        }

        /// <summary>
        /// The named numbers of the current node's declaration, from an inline INTEGER enumeration
        /// or a textual convention, formatted by FormatComponents; "" when there are none.
        /// GetOption exposes this as ReturnEnumValues.
        /// </summary>
        public string GetCurrentDisplayHint()
        {
            if (CurrentNode.Declaration != null && CurrentNode.Declaration.Oid != null)
            {
                return CurrentNode.Declaration.Oid.FormatComponents();
            }
            return "";
        }


        /// <summary>
        /// Returns Order, the access level from ParseObjectType, 1 for not-accessible up to 6 for
        /// accessible-for-notify; the STATUS value is never stored.
        /// </summary>
        public int GetCurrentStatus()
        {
            return CurrentNode.Order;
        }


        /// <summary>
        /// The INDEX or AUGMENTS text, e.g. "a,b"; only ParseObjectType sets it.
        /// </summary>
        public string GetCurrentIndex()
        {
            return CurrentNode.Index;
        }


        /// <summary>
        /// Node kind code as used by GetTypeName.
        /// </summary>
        public int GetCurrentNodeType()
        {
            return CurrentNode.Increment;
        }


        public string GetCurrentTypeName()
        {
            return GetTypeName(CurrentNode);
        }


        /// <summary>
        /// Delegates to LoadContent; the parsers keep description text in Source only when
        /// CacheDescriptions is on, and otherwise record only FileOffset.
        /// </summary>
        public string GetCurrentDescription()
        {
            return CurrentNode.LoadContent();
        }

        /// <summary>
        /// The display hint text kept as the declaration's Description; GetOption exposes it as
        /// DisplayHint.
        /// </summary>
        public string GetCurrentRangeText()
        {
            return CurrentNode.Declaration != null ? CurrentNode.Declaration.Description : "";
        }

        /// <summary>
        /// Lists each distinct "label module" pair from PendingNodes and PendingParents, each
        /// followed by CRLF, where module is the one the parent was expected from. Pairs are
        /// Hashtable keys, so duplicates collapse and the order follows Hashtable enumeration, not
        /// parse order.
        /// </summary>
        private string GetUndefinedSymbols()
        {
            Hashtable undefIds = new Hashtable();
            for (int ii = 0; ii < PendingNodes.P(); ii++)
            {
                // For nodes from ParseAndAttach, Label is the parent name taken from the OID
                // value, the symbol that could not be found.
                undefIds[((MibObject)PendingNodes.I(ii)).Label + ' ' + PendingParents.I(ii)] = "";
            }
            string undefinedIDNames = "";

            foreach (object ii in undefIds.Keys)
            {
                undefinedIDNames = undefinedIDNames + ii + "\r\n";
            }
            return undefinedIDNames.ToString();
        }

        /// <summary>
        /// Event forwarders: without a Listener the event is dropped.
        /// </summary>
        internal void NotifyImportSymbols(string iName, string iSource)
        {
            if (Listener != null)
            {
                Listener.FireImportSymbols(iName, iSource);
            }
        }

        internal void NotifyMibNode(string node, string parm0, int parm1, string parm2, int parm3, string parm4, int parm5, string parm6, string parm7, string parm8, string parm9, string parm10)
        {
            if (Listener != null)
            {
                Listener.FireMibNode(node, parm0, parm1, parm2, parm3, parm4, parm5, parm6, parm7, parm8, parm9, parm10);
            }
        }

        internal void NotifyTrapNode(string parm0, int parm1, string parm2, string parm3, string parm4, string parm5, string parm6, string parm7)
        {
            if (Listener != null)
            {
                Listener.FireTrapNode(parm0, parm1, parm2, parm3, parm4, parm5, parm6, parm7);
            }
        }

        /// <summary>
        /// Errors reported here do not throw, so the caller carries on parsing; with no Listener
        /// they are lost.
        /// </summary>
        public override void OnError(int errorCode, string message)
        {
            if (Listener != null)
            {
                Listener.FireError(errorCode, message);
            }
        }
    }
}
