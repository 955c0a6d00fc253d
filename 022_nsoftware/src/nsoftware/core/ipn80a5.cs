/*
 * Loads SNMP MIB module text into an in-memory tree of ipn80aq nodes indexed by label, then lets
 * callers select a node by path and read its properties. Every load path (k, g, a(byte[])) ends in
 * b(parser). That method is a state machine: it reads module headers and imports, can load
 * imported modules recursively, and dispatches each macro to a Parse* method. When input ends, it
 * retries the parents of nodes left pending in ht/hu. The Parse* methods create nodes,
 * ParseNodeValue turns their OID values into intermediate nodes, and AttachNode/MergeChild link
 * them; the hs, hr and hq tables are shared by all loaded files. Results go out through ig: u and
 * l walk from the selected node, j lists traps and notifications, and ap exposes options.
 */
using System;
using System.Collections;
using nsoftware.core;
using nsoftware.core.j2cs;
namespace nsoftware.core
{
	internal class ipn80a5 : ipn80z
	{
		// Token codes returned by the MIB tokenizer
		private const int TokError = -2;
		private const int TokEof = -1;
		private const int TokInteger = 2;
		private const int TokBitString = 3;
		private const int TokOctetString = 4;
		private const int TokNull = 5;
		private const int TokObjectIdentifier = 6;
		private const int TokOf = 15;
		private const int TokSequence = 16;
		private const int TokChoice = 18;
		private const int TokNetworkAddress = 21;
		private const int TokDefinitions = 51;
		private const int TokAssign = 52;
		private const int TokBegin = 53;
		private const int TokImports = 54;
		private const int TokExports = 55;
		private const int TokEnd = 57;
		private const int TokLabel = 59;
		private const int TokTypePrefix = 60;
		private const int TokIpAddress = 64;
		private const int TokCounter = 65;
		private const int TokGauge = 66;
		private const int TokTimeTicks = 67;
		private const int TokOpaque = 68;
		private const int TokNsapAddress = 69;
		private const int TokCounter64 = 70;
		private const int TokSyntax = 71;
		private const int TokOpenBrace = 80;
		private const int TokCloseBrace = 81;
		private const int TokOpenParen = 82;
		private const int TokCloseParen = 83;
		private const int TokComma = 84;
		private const int TokSemicolon = 85;
		private const int TokAccess = 90;
		/// <summary>
		/// TokReadOnly through TokNotAccessible must stay consecutive (91-96), and so must
		/// TokMandatory through TokDeprecated (101-105), because ParseObjectType validates ACCESS
		/// and STATUS values by range.
		/// </summary>
		private const int TokReadOnly = 91;
		private const int TokReadWrite = 92;
		private const int TokReadCreate = 93;
		private const int TokWriteOnly = 94;
		private const int TokAccessibleForNotify = 95;
		private const int TokNotAccessible = 96;
		private const int TokStatus = 100;
		private const int TokMandatory = 101;
		private const int TokOptional = 102;
		private const int TokObsolete = 103;
		private const int TokCurrent = 104;
		private const int TokDeprecated = 105;
		private const int TokRecommended = 106;
		private const int TokObjectGroup = 110;
		private const int TokObjects = 111;
		private const int TokObjectIdentity = 112;
		private const int TokModuleCompliance = 120;
		private const int TokReference = 121;
		private const int TokNumber = 129;
		private const int TokModuleIdentity = 130;
		private const int TokDescription = 135;
		private const int TokQuotedString = 136;
		private const int TokIndex = 137;
		private const int TokDefval = 138;
		private const int TokImplied = 139;
		private const int TokSize = 140;
		private const int TokAugments = 146;
		private const int TokUnits = 149;
		private const int TokNumEntries = 151;
		private const int TokLastUpdated = 153;
		private const int TokOrganization = 154;
		private const int TokContactInfo = 155;
		private const int TokNotificationType = 156;
		private const int TokNotificationGroup = 157;
		private const int TokTrapType = 158;
		private const int TokFrom = 159;
		private const int TokTextualConvention = 160;
		private const int TokDisplayHint = 161;
		private const int TokEnterprise = 162;
		private const int TokAgentCapabilities = 169;
		private const int TokObjectType = 186;
		private const int TokNotifications = 188;
		private const int TokMacro = 200;
		private const int TokVariables = 201;

		// Node kinds
		private const int KindObjectType = 0;
		private const int KindObjectIdentity = 1;
		private const int KindModuleIdentity = 2;
		private const int KindNotificationType = 3;
		private const int KindTrapType = 4;
		private const int KindObjectGroup = 5;
		private const int KindNotificationGroup = 6;
		private const int KindModuleCompliance = 7;
		private const int KindCapabilities = 8;

		// Access values stored on OBJECT-TYPE nodes
		private const int AccessNotAccessible = 1;
		private const int AccessReadOnly = 2;
		private const int AccessReadCreate = 3;
		private const int AccessReadWrite = 4;
		private const int AccessWriteOnly = 5;
		private const int AccessForNotify = 6;

		// List of all TRAP-TYPE definitions
		internal nsoftware.core.j2cs.ipn80b hq = new nsoftware.core.j2cs.ipn80b();
		// Type definitions keyed by type name
		internal Hashtable hr = new Hashtable();
		// Nodes keyed by label
		internal Hashtable hs = new Hashtable();
		// Nodes whose parent has not been found yet
		internal nsoftware.core.j2cs.ipn80b ht = new nsoftware.core.j2cs.ipn80b();
		// Modules of the nodes whose parent has not been found yet
		internal nsoftware.core.j2cs.ipn80b hu = new nsoftware.core.j2cs.ipn80b();
		// List of all module (mib) files loaded
		internal nsoftware.core.j2cs.ipn80b hv = new nsoftware.core.j2cs.ipn80b();
		// Where are the mibs located
		internal string hw = ipn80bf.d;
		// Whether imported modules are loaded automatically
		internal bool hx = true;
		// Whether to keep the descriptions from a loaded description
		internal bool hy = false;
		/// <summary>
		/// When true, j(string) throws on a path part it cannot resolve; when false, it selects a
		/// detached node built from the unresolved remainder. Read by r and set by c.
		/// </summary>
		internal bool hz = true;
		// Whether a mib with no known root raises an error
		internal bool ia = false;
		// Whether node lookups take the module into account
		internal bool id = true;
		// Kind of node being reported while walking, -1 when idle
		internal int ie = -1;
		// Prefix of SNMP v1 trap names
		internal static string ho;
		// List of all known tokens
		internal static System.Collections.Hashtable hp;
		/// <summary>
		/// Unnamed root with number 0; iso and any other top-level node hang from it, and b checks
		/// its children to decide whether a load produced a usable tree.
		/// </summary>
		internal ipn80aq ib;
		/// <summary>
		/// Starts as the iso node under ib, but j(string) re-points it at whatever node is
		/// selected, and the public getters, l and u all read from it.
		/// </summary>
		internal ipn80aq ic;
		/// <summary>
		/// Receiver of every report and error; set only when the constructor's first argument is an
		/// ipn80n.
		/// </summary>
		internal ipn80n ig;
		/// <summary>
		/// Builds the keyword table, which b uses to reject unknown reserved words. Several
		/// spellings share a code: Counter32 with Counter, Unsigned32 with Gauge, BITS with
		/// OCTETSTRING, MAX-ACCESS with ACCESS. The first words of two-word types (OCTET, OBJECT,
		/// BIT) map to TokTypePrefix, while the joined forms carry the real type code.
		/// </summary>
		static ipn80a5()
		{
			ho = "V1TRAP::";
			hp = new Hashtable();
			hp.Add("DEFINITIONS", TokDefinitions);
			hp.Add("BEGIN", TokBegin);
			hp.Add("END", TokEnd);
			hp.Add("IMPORTS", TokImports);
			hp.Add("FROM", TokFrom);
			hp.Add("EXPORTS", TokExports);
			hp.Add("::=", TokAssign);
			hp.Add("{", TokOpenBrace);
			hp.Add("}", TokCloseBrace);
			hp.Add("(", TokOpenParen);
			hp.Add(")", TokCloseParen);
			hp.Add(",", TokComma);
			hp.Add(";", TokSemicolon);
			hp.Add("SYNTAX", TokSyntax);
			hp.Add("INTEGER", TokInteger);
			hp.Add("OCTETSTRING", TokOctetString);
			hp.Add("OCTET", TokTypePrefix);
			hp.Add("BITS", TokOctetString);
			hp.Add("OBJECTIDENTIFIER", TokObjectIdentifier);
			hp.Add("OBJECT", TokTypePrefix);
			hp.Add("BIT", TokTypePrefix);
			hp.Add("BITSTRING", TokBitString);
			hp.Add("NULL", TokNull);
			hp.Add("SEQUENCE", TokSequence);
			hp.Add("OF", TokOf);
			hp.Add("Integer32", TokInteger);
			hp.Add("IpAddress", TokIpAddress);
			hp.Add("NetworkAddress", TokNetworkAddress);
			hp.Add("Counter", TokCounter);
			hp.Add("Counter32", TokCounter);
			hp.Add("Gauge", TokGauge);
			hp.Add("Gauge32", TokGauge);
			hp.Add("TimeTicks", TokTimeTicks);
			hp.Add("Opaque", TokOpaque);
			hp.Add("NsapAddress", TokNsapAddress);
			hp.Add("Counter64", TokCounter64);
			hp.Add("Unsigned32", TokGauge);
			hp.Add("CHOICE", TokChoice);
			hp.Add("ACCESS", TokAccess);
			hp.Add("read-only", TokReadOnly);
			hp.Add("read-write", TokReadWrite);
			hp.Add("read-create", TokReadCreate);
			hp.Add("write-only", TokWriteOnly);
			hp.Add("accessible-for-notify", TokAccessibleForNotify);
			hp.Add("not-accessible", TokNotAccessible);
			hp.Add("STATUS", TokStatus);
			hp.Add("mandatory", TokMandatory);
			hp.Add("optional", TokOptional);
			hp.Add("obsolete", TokObsolete);
			hp.Add("current", TokCurrent);
			hp.Add("deprecated", TokDeprecated);
			hp.Add("recommended", TokRecommended);
			hp.Add("DESCRIPTION", TokDescription);
			hp.Add("OBJECT-GROUP", TokObjectGroup);
			hp.Add("OBJECTS", TokObjects);
			hp.Add("OBJECT-TYPE", TokObjectType);
			hp.Add("OBJECT-IDENTITY", TokObjectIdentity);
			hp.Add("MODULE-COMPLIANCE", TokModuleCompliance);
			hp.Add("REFERENCE", TokReference);
			hp.Add("MODULE-IDENTITY", TokModuleIdentity);
			hp.Add("LAST-UPDATED", TokLastUpdated);
			hp.Add("ORGANIZATION", TokOrganization);
			hp.Add("CONTACT-INFO", TokContactInfo);
			hp.Add("NOTIFICATION-TYPE", TokNotificationType);
			hp.Add("NOTIFICATION-GROUP", TokNotificationGroup);
			hp.Add("NOTIFICATIONS", TokNotifications);
			hp.Add("TRAP-TYPE", TokTrapType);
			hp.Add("AGENT-CAPABILITIES", TokAgentCapabilities);
			hp.Add("TEXTUAL-CONVENTION", TokTextualConvention);
			hp.Add("DISPLAY-HINT", TokDisplayHint);
			hp.Add("ENTERPRISE", TokEnterprise);
			hp.Add("AUGMENTS", TokAugments);
			hp.Add("UNITS", TokUnits);
			hp.Add("NUM-ENTRIES", TokNumEntries);
			hp.Add("INDEX", TokIndex);
			hp.Add("IMPLIED", TokImplied);
			hp.Add("DEFVAL", TokDefval);
			hp.Add("SIZE", TokSize);
			hp.Add("MAX-ACCESS", TokAccess);
			hp.Add("MACRO", TokMacro);
			hp.Add("VARIABLES", TokVariables);
		}
		/// <summary>
		/// A_1 goes to the base class. A_0 becomes the callback receiver only if it is an ipn80n;
		/// otherwise every report method below does nothing. The starting tree is the unnamed root
		/// with iso (number 1) under it, both registered in hs so that OID values starting at iso
		/// resolve.
		/// </summary>
		public ipn80a5(System.Object A_0, System.Object A_1):base(A_1)
		{
			if (A_0 is ipn80n)
			{
				ig = (ipn80n) A_0;
			}
			ib = new ipn80aq(new ipn80ab(), "", null, 0);
			ic = new ipn80aq(new ipn80ab(), "iso", null, 1);
			ib.a(ic);
			ipn80bg.a(hs, "", ib);
			ipn80bg.a(hs, "iso", ic);
		}
		/// <summary>
		/// Returns the loader to its freshly constructed state: clears traps, types, labels and
		/// pending lists, and empties the file cache only when caching is on (hv is null
		/// otherwise). It then rebuilds the root and iso nodes, which also resets the selection
		/// held in ic.
		/// </summary>
		public void n()
		{
			hq.Clear();
			hr.Clear();
			hs.Clear();
			ht.Clear();
			hu.Clear();
			if (hv != null)
			{
				hv.Clear();
			}
			ib = new ipn80aq(new ipn80ab(), "", null, 0);
			ic = new ipn80aq(new ipn80ab(), "iso", null, 1);
			ib.a(ic);
			ipn80bg.a(hs, "", ib);
			ipn80bg.a(hs, "iso", ic);
		}
		/// <summary>
		/// Every parse error is formatted here, so messages share the form "parser.a() parser.i:
		/// message".
		/// </summary>
		private System.String FormatError(System.String message, ipn80ab parser)
		{
			System.String text;
			text = parser.a() + " " + parser.i + ": " + message;
			parser.d();
			return text;
		}
		/// <summary>
		/// Called when b meets DEFINITIONS, with the buffer holding the label read just before it;
		/// that text becomes parser.hh, the module name later lookups and type definitions compare
		/// against. It requires "::= BEGIN", skips an EXPORTS list up to ";", and in IMPORTS
		/// records every label with its module in the parallel lists parser.e and parser.f. It
		/// returns the first token after the header, or TokEof if input ends inside EXPORTS or
		/// IMPORTS. Because it reads into the caller's buffer, that buffer ends up holding the
		/// returned token's text.
		/// </summary>
		private int ParseModuleHeader(ipn80ab parser, nsoftware.core.j2cs.ipn80d token)
		{
			parser.hh = token.a();
			int tok;
			if ((tok = parser.b(token)) != TokAssign)
			{
				throw new ipn80f(1000, FormatError("Missing \"::=\"", parser));
			}
			if ((tok = parser.b(token)) != TokBegin)
			{
				throw new ipn80f(1000, FormatError("Missing \"BEGIN\"", parser));
			}
			tok = parser.b(token);
			if (tok == TokExports)
			{
				while ((tok = parser.b(token)) != TokSemicolon)
				{
					if (tok == TokEof)
						return TokEof;
				}
				tok = parser.b(token);
			}
			if (tok == TokImports)
			{
				nsoftware.core.j2cs.ipn80b labels = new nsoftware.core.j2cs.ipn80b();
				nsoftware.core.j2cs.ipn80d labelText = new nsoftware.core.j2cs.ipn80d();
				while ((tok = parser.b(token)) != TokSemicolon)
				{
					if (tok == TokEof)
						return TokEof;
					// Only type keywords and plain labels are collected; commas and other tokens
					// pass through untouched. Example: "IMPORTS a, b FROM M1 c FROM M2;" records
					// (a,M1), (b,M1) and (c,M2), and reports "a, b" and then "c" with their
					// module.
					switch (tok)
					{
						case TokInteger: 
						case TokNetworkAddress: 
						case TokLabel: 
						case TokIpAddress: 
						case TokCounter: 
						case TokGauge: 
						case TokTimeTicks: 
						case TokOpaque: 
						case TokCounter64: 
						case TokObjectGroup: 
						case TokObjectIdentity: 
						case TokModuleCompliance: 
						case TokModuleIdentity: 
						case TokNotificationType: 
						case TokNotificationGroup: 
						case TokTrapType: 
						case TokTextualConvention: 
						case TokObjectType: 
							labels.a(token.a());
							if (labelText.b() != 0)
								labelText.a(", ");
							labelText.a(token);
							break;
						
						case TokFrom: 
							if ((tok = parser.b(token)) != TokLabel)
							{
								throw new ipn80f(1005, FormatError("Missing Import Module Name", parser));
							}
							for (int i = 0; i < labels.a(); i++)
							{
								parser.e.a(labels.a(i));
								parser.f.a(token.a());
							}
							System.String moduleName = token.a();
							// The label text and module go to ig through b before the module is
							// loaded; the lists are then replaced so the next FROM group starts
							// empty.
							b(labelText.a(), moduleName);
							// With auto-load on, the imported module is parsed right away, through
							// g and b, into the same shared tables before this header finishes.
							if (hx)
								LoadImportedModule(parser.c(), moduleName);
							labels = new nsoftware.core.j2cs.ipn80b();
							labelText = new nsoftware.core.j2cs.ipn80d();
							break;
					}
					bw();
				}
				tok = parser.b(token);
			}
			return tok;
		}
		/// <summary>
		/// Tries six paths in order: the folder from x(), the folder from parser.c(), then the bare
		/// name, each first without and then with a ".mib" suffix. The first path for which
		/// ipn80h(path).c() is true is loaded with g. Nothing propagates: a missing module, an
		/// IOException or an ipn80f from the nested parse all go to a3, so the importing file keeps
		/// parsing.
		/// </summary>
		private void LoadImportedModule(System.String folder, System.String moduleName)
		{
			try
			{
				System.String[] fileNames = new System.String[]{x() + moduleName, x() + moduleName + ".mib", folder + moduleName, folder + moduleName + ".mib", moduleName, moduleName + ".mib"};
				for (int i = 0; i < fileNames.Length; i++)
				{
					if (new nsoftware.core.j2cs.ipn80h(fileNames[i]).c())
					{
						g(fileNames[i]);
						return ;
					}
				}
				a3(700, "Could not find module \"" + moduleName + "\".");
			}
			catch (System.IO.IOException ioe)
			{
				a3(700, "Could not load module \"" + moduleName + "\": " + ipn80f.c(ioe));
			}
			catch (ipn80f ee)
			{
				a3(ee.a(), ee.b());
			}
		}
		/// <summary>
		/// Handles "Name ::= ..." after b has read "::="; the buffer passed in holds Name on entry
		/// and is then reused for reading, which is why b keeps a separate typeLabel. Built-in type
		/// codes come back unchanged for b to record. SEQUENCE and CHOICE bodies are skipped to the
		/// first "}". An alias of a visible type is stored as a copy, and its base code is
		/// returned. A TEXTUAL-CONVENTION is stored here, and the token after its syntax is
		/// returned; EOF inside it returns 0.
		/// </summary>
		private int ParseTypeAssignment(ipn80ab parser, nsoftware.core.j2cs.ipn80d token)
		{
			int depth = 0;
			int tok = 0;
			int next;
			int baseType;
			System.String displayHint;
			nsoftware.core.j2cs.ipn80d enumText = new nsoftware.core.j2cs.ipn80d();
			ipn80a3 typeDef;
			System.String typeName = token.a();
			tok = parser.b(token);
			
			switch (tok)
			{
				case TokInteger: 
				case TokBitString: 
				case TokOctetString: 
				case TokObjectIdentifier: 
				case TokIpAddress: 
				case TokCounter: 
				case TokGauge: 
				case TokTimeTicks: 
				case TokOpaque: 
				case TokNsapAddress: 
				case TokCounter64: 
					break;
				
				case TokSequence: 
				case TokChoice: 
					while ((next = parser.b(token)) != TokCloseBrace)
					{
						if (next == TokEof)
						{
							throw new ipn80f(1000, FormatError("Missing \"}\"", parser));
						}
					}
					break;
				
				case TokTextualConvention: 
					displayHint = ipn80bf.d;
					// The clause loop stops at either SYNTAX or DISPLAY-HINT; in both cases the
					// read just after the loop takes the value that follows that keyword.
					while ((tok = parser.b(token)) != TokSyntax && tok != TokDisplayHint)
					{
						switch (tok)
						{
							case TokEof: 
								return 0;
							
							case TokStatus: 
								tok = parser.b(token);
								if (tok != TokCurrent && tok != TokObsolete && tok != TokDeprecated)
								{
									throw new ipn80f(1000, FormatError("Missing appropriate token", parser));
								}
								break;
							
							case TokDescription: 
								if ((tok = parser.b(token)) != TokQuotedString)
								{
									throw new ipn80f(1000, FormatError("Missing quotes", parser));
								}
								break;
						}
					}
					baseType = parser.b(token);
					// A SYNTAX that names another type copies that type's base code, format and
					// values under the new name; if the named type is not visible to this module,
					// nothing is stored and 0 is returned.
					if (tok == TokSyntax && baseType == TokLabel)
					{
						// The syntax refers to another type definition
						typeDef = FindTypeDefinition(parser, token.a());
						if (typeDef != null)
						{
							AddTypeDefinition(parser, typeName, typeDef.d, typeDef.e, typeDef.f);
							return typeDef.d;
						}
						return 0;
					}
					// Here the token just read into baseType is the hint string, so its text
					// becomes the display hint. The real base type is read after SYNTAX, and a
					// label in that position is rejected with 1001.
					if (tok == TokDisplayHint)
					{
						displayHint = token.a();
						while ((tok = parser.b(token)) != TokSyntax)
						{
							if (tok == TokEof)
							{
								throw new ipn80f(1002, FormatError("Unexpected EOF", parser));
							}
						}
						if ((baseType = parser.b(token)) == TokLabel)
						{
							throw new ipn80f(1001, FormatError("Unexpected label " + token.a(), parser));
						}
					}
					// A constraint such as "(SIZE(4))" is skipped by counting parentheses: depth
					// goes 1, then 2 at "SIZE(", back to 1, then 0, so nested groups end at the
					// matching close.
					if ((tok = parser.b(token)) == TokOpenParen)
					{
						depth = 1;
						while (depth != 0)
						{
							if ((tok = parser.b(token)) == TokEof)
							{
								throw new ipn80f(1001, FormatError("Unbalanced parentheses", parser));
							}
							if (tok == TokOpenParen)
							{
								depth++;
							}
							if (tok == TokCloseParen)
							{
								depth--;
							}
						}
						tok = parser.b(token);
					}
					// An enumeration such as "{ up(1), down(2) }" becomes text in ParseEnumeration
					// and then the value list stored on the new type definition.
					if (tok == TokOpenBrace)
					{
						// Enum
						tok = ParseEnumeration(parser, enumText);
					}
					System.String format = ipn80bf.d;
					if (displayHint != null && displayHint.Length > 0)
					{
						format = displayHint;
					}
					AddTypeDefinition(parser, typeName, baseType, format, ParseEnumValues(enumText.a()));
					enumText.a(0);
					break;
				
				default: 
					typeDef = FindTypeDefinition(parser, token.a());
					if (typeDef != null)
					{
						AddTypeDefinition(parser, typeName, typeDef.d, typeDef.e, typeDef.f);
						tok = typeDef.d;
					}
					break;
				
			}
			return tok;
		}
		/// <summary>
		/// hs maps a label either to one ipn80aq or, once RegisterNode has seen the label twice, to
		/// an ipn80b of them. A node matches when no module is given, when its list f contains the
		/// module, or when the import lists pair this label with a module in f. A single entry is
		/// returned unchecked when id is false or the label is "" or "iso", but list entries are
		/// always filtered. Returns the first match in list order, or null.
		/// </summary>
		private ipn80aq FindNode(System.String label, System.String module, nsoftware.core.j2cs.ipn80b importLabels, nsoftware.core.j2cs.ipn80b importModules)
		{
			System.Object entry = hs[label];
			if (entry is ipn80aq)
			{
				if (!id || "iso".Equals(label) || "".Equals(label))
				{
					return (ipn80aq) entry;
				}
				ipn80aq node = (ipn80aq) entry;
				nsoftware.core.j2cs.ipn80b modules = node.f;
				if (module.Length == 0 || modules.Contains(module))
				{
					return node;
				}
				if (importLabels != null)
				{
					for (int i = 0; i < importLabels.a(); i++)
					{
						if (importLabels.a(i).Equals((System.Object) label) && (modules.Contains(importModules.a(i))))
							return node;
					}
				}
				return null;
			}
			else if (entry is nsoftware.core.j2cs.ipn80b)
			{
				nsoftware.core.j2cs.ipn80b nodes = (nsoftware.core.j2cs.ipn80b) entry;
				for (int i = 0; i < nodes.a(); i++)
				{
					ipn80aq node = (ipn80aq) nodes.a(i);
					nsoftware.core.j2cs.ipn80b modules = node.f;
					if (module.Length == 0 || modules.Contains(module))
					{
						return node;
					}
					if (importLabels != null)
					{
						for (int j = 0; j < importLabels.a(); j++)
						{
							if (importLabels.a(j).Equals((System.Object) label) && (modules.Contains(importModules.a(j))))
								return node;
						}
					}
				}
			}
			return null;
		}
		/// <summary>
		/// Adds child under parent unless a child with the same number o is already there; in that
		/// case the two are merged. The existing node gains child's f and e entries (copied in
		/// pairs), child leaves hs, and child's own children are merged into the existing node
		/// recursively. A number clash with a different label is settled first. A generated
		/// existing node (s) takes child's label through b and is registered again. A generated,
		/// childless child is parked in the pending lists instead. A non-generated child is
		/// reported with 1003, and the scan goes on, so it is appended if no later sibling matches.
		/// </summary>
		private void MergeChild(ipn80aq parent, ipn80aq child, ipn80ab parser)
		{
			if (parent.q == null)
			{
				parent.a(child);
			}
			else
			{
				for (int i = 0; i < parent.q.a(); i++)
				{
					ipn80aq existing = (ipn80aq) parent.q.a(i);
					if (existing.o == child.o)
					{
						if (!existing.hm.Equals((System.Object) child.hm))
						{
							if (existing.s)
							{
								existing.b(child.hm);
								RegisterNode(existing);
								existing.s = false;
							}
							else
							{
								if (child.s && child.q == null)
								{
									// The parked child keeps only its first module in hu, at the
									// same index as its entry in ht.
									ht.a(child);
									hu.a(child.f.c(0));
									child.a(true);
									return ;
								}
								if (!child.s)
								{
									a3(1003, FormatError("Attempt to redefine the existing MibNode [" + existing.hm + "].", parser));
									continue;
								}
							}
						}
						for (int j = 0; j < child.f.a(); j++)
						{
							existing.f.a(child.f.a(j));
							existing.e.a(child.e.a(j));
						}
						UnregisterNode(child);
						if (child.q != null)
						{
							for (int j = 0; j < child.q.a(); j++)
								MergeChild(existing, (ipn80aq) child.q.a(j), parser);
						}
						return ;
					}
				}
				parent.a(child);
			}
		}
		/// <summary>
		/// Removes only this exact node. A single hs entry is dropped when it is this node; a list
		/// entry loses the node, and the key goes away once the list is empty. A node found in
		/// neither form leaves hs unchanged.
		/// </summary>
		private void UnregisterNode(ipn80aq node)
		{
			System.Object entry = ipn80bg.a(hs, node.hm);
			if (entry == (System.Object) node)
			{
				hs.Remove(node.hm);
			}
			else if (entry is nsoftware.core.j2cs.ipn80b)
			{
				nsoftware.core.j2cs.ipn80b nodes = (nsoftware.core.j2cs.ipn80b) entry;
				int index = nodes.IndexOf(node);
				if (index == - 1)
					return ;
				nodes.b(index);
				if (nodes.a() == 0)
				{
					hs.Remove(node.hm);
				}
			}
		}
		/// <summary>
		/// Lets nodes from different modules share a label. The first node is stored directly, a
		/// second turns the entry into an ipn80b holding both, and later ones are appended;
		/// FindNode and UnregisterNode read both forms.
		/// </summary>
		private void RegisterNode(ipn80aq node)
		{
			System.Object entry = hs[node.hm];
			if (entry == null)
			{
				hs[node.hm] = node;
			}
			else if (entry is ipn80aq)
			{
				nsoftware.core.j2cs.ipn80b nodes = new nsoftware.core.j2cs.ipn80b();
				nodes.a(entry);
				nodes.a(node);
				hs[node.hm] = nodes;
			}
			else if (entry is nsoftware.core.j2cs.ipn80b)
			{
				((nsoftware.core.j2cs.ipn80b) entry).a(node);
			}
		}
		/// <summary>
		/// Creates a node for an OID step that comes before the last one, unless FindNode already
		/// sees that label for this module or its imports; that way a prefix repeated across many
		/// definitions is created once. generated marks labels that ParseNodeValue made up from a
		/// number.
		/// </summary>
		private void AddIntermediateNode(ipn80ab parser, System.String label, System.String parentLabel, int number, bool generated)
		{
			if (FindNode(label, parser.hh, parser.e, parser.f) != null)
				return ;
			
			ipn80aq node = new ipn80aq(parser, label, parentLabel, number);
			node.s = generated;
			AttachNode(parser, parentLabel, node);
		}
		/// <summary>
		/// Places a parsed definition under the parent label that node.a() returns; a label already
		/// visible to this module stops it, so the first definition of a label wins.
		/// </summary>
		private void AddNode(ipn80ab parser, ipn80aq node)
		{
			if (FindNode(node.hm, parser.hh, parser.e, parser.f) != null)
				return ;
			
			AttachNode(parser, node.a(), node);
		}
		/// <summary>
		/// Registers the node in hs before linking, so it can be found even while its parent is
		/// unknown. With no parent yet, the node waits in ht, and hu gets, at the same index, the
		/// module to look the parent up in: the import module for node.a() if it was imported,
		/// otherwise ipn80bf.d. hn becomes the parent's hn plus "." and this label, e.g. "a.b"
		/// under a parent whose hn is "a". A null parent label drops the node without registering
		/// it.
		/// </summary>
		private void AttachNode(ipn80ab parser, System.String parentLabel, ipn80aq node)
		{
			if (parentLabel == null)
				return ;
			
			ipn80aq parent = FindNode(parentLabel, parser.hh, parser.e, parser.f);
			RegisterNode(node);
			if (parent != null)
			{
				MergeChild(parent, node, parser);
			}
			else
			{
				ht.a(node);
				node.a(true);
				int index = parser.e.IndexOf(node.a());
				hu.a(index == - 1?ipn80bf.d:parser.f.a(index));
			}
			node.hn = parent == null?ipn80bf.d:parent.hn + "." + node.hm;
		}
		/// <summary>
		/// Skips every clause up to "::=" except DESCRIPTION, whose position parser.i goes to g and
		/// whose text is kept in r only when hy is set; the OID value then places the node. EOF
		/// before "::=" throws 1002.
		/// </summary>
		private void ParseModuleIdentity(ipn80ab parser, System.String label)
		{
			ipn80aq node = new ipn80aq(parser, label, KindModuleIdentity);
			nsoftware.core.j2cs.ipn80d token = new nsoftware.core.j2cs.ipn80d();
			int tok;
			while ((tok = parser.b(token)) != TokAssign)
			{
				switch (tok)
				{
					
					case TokEof: 
						throw new ipn80f(1002, FormatError("Unexpected EOF", parser));
					
					case TokDescription: 
						node.g = parser.i;
						if ((tok = parser.b(token)) != TokQuotedString)
						{
							throw new ipn80f(1000, FormatError("Missing quotes", parser));
						}
						if (hy)
							node.r = token.a();
						break;
					
					default: 
						break;
					
				}
			}
			ParseNodeValue(parser, node);
		}
		/// <summary>
		/// Turns "{ ... }" into ipn80l steps with a = parent label, b = own label and c = number,
		/// where -1 means unset. "{ iso org(3) dod(6) 1 }" gives the steps (iso,-,-1), (-,org,3),
		/// (org,dod,6) and (-,-,1); "{ mib-2 1 }" gives the single step (mib-2,-,1), because a
		/// number fills the first step while it is unset. ParseNodeValue fills the "-" parts.
		/// Numbers beyond Int32 range make Int32.Parse throw.
		/// </summary>
		private nsoftware.core.j2cs.ipn80b ParseOidValue(ipn80ab parser)
		{
			nsoftware.core.j2cs.ipn80d token = new nsoftware.core.j2cs.ipn80d();
			bool haveLabel = false;
			int tok;
			ipn80l component = new ipn80l();
			ipn80l previous = null;
			component.a = "";
			nsoftware.core.j2cs.ipn80b components = new nsoftware.core.j2cs.ipn80b();
			components.a(component);

			if ((tok = parser.b(token)) != TokOpenBrace)
				throw new ipn80f(1000, FormatError("Missing \"{\"", parser));
			
			while ((tok = parser.b(token)) != TokCloseBrace)
			{
				switch (tok)
				{
					
					case TokEof: 
						throw new ipn80f(1002, FormatError("Unexpected EOF", parser));
					
					case TokLabel: 
						if (haveLabel)
						{
							previous = component;
							component = new ipn80l();
							component.b = token.a();
							component.a = previous.b;
							components.a(component);
						}
						else
						{
							component.a = token.a();
							haveLabel = true;
						}
						break;

					case TokOpenParen: 
						if ((tok = parser.b(token)) != TokNumber)
						{
							throw new ipn80f(1000, FormatError("Missing <number>", parser));
						}
						component.c = System.Int32.Parse(token.a());
						if ((tok = parser.b(token)) != TokCloseParen)
						{
							throw new ipn80f(1000, FormatError("Missing \")\"", parser));
						}
						break;

					case TokNumber: 
						if (component.c != - 1)
						{
							component = new ipn80l();
							component.a = null;
							components.a(component);
						}
						component.c = System.Int32.Parse(token.a());
						break;
				
					default: 
						throw new ipn80f(1000, FormatError("Unrecognized token " + token.a(), parser));
					
				}
			}
			return components;
		}
		/// <summary>
		/// Handles "name OBJECT IDENTIFIER ::= { ... }". The required "::=" is read into a
		/// throwaway buffer, and the value places a KindObjectIdentity node, the same kind
		/// OBJECT-IDENTITY produces.
		/// </summary>
		private void ParseObjectIdentifier(ipn80ab parser, System.String label)
		{
			if ((parser.b(new nsoftware.core.j2cs.ipn80d()) != TokAssign))
				throw new ipn80f(1000, FormatError("Missing token \"::=\"", parser));
			ipn80aq node = new ipn80aq(parser, label, KindObjectIdentity);
			ParseNodeValue(parser, node);
		}
		/// <summary>
		/// Reads "name(number)" pairs separated by commas after the caller has consumed "{"; "{
		/// up(1), down(2) }" yields "D up 1 down 2". The leading "D" is the marker ParseEnumValues
		/// requires. It stops at the first token that breaks the pattern and returns it, which is
		/// TokCloseBrace for a well-formed list. A pair enters the text as soon as its number is
		/// read, before its ")" is checked.
		/// </summary>
		private int ParseEnumeration(ipn80ab parser, nsoftware.core.j2cs.ipn80d result)
		{
			int tok;
			nsoftware.core.j2cs.ipn80d text = new nsoftware.core.j2cs.ipn80d();
			text.a("D");
			nsoftware.core.j2cs.ipn80d name;
			nsoftware.core.j2cs.ipn80d number;
			nsoftware.core.j2cs.ipn80d other;
			do
			{
				name = new nsoftware.core.j2cs.ipn80d();
				number = new nsoftware.core.j2cs.ipn80d();
				other = new nsoftware.core.j2cs.ipn80d();
				tok = parser.b(name);
				// identifier
				tok = parser.b(other);
				// (
				if (tok != TokOpenParen)
				{
					break;
				}
				tok = parser.b(number);
				// number
				if (tok != TokNumber)
				{
					break;
				}
				
				text.a(" ").a(name).a(" ").a(number);
				
				tok = parser.b(other);
				// )
				if (tok != TokCloseParen)
				{
					break;
				}
				
				tok = parser.b(other);
				 // , or }
			}
			while (tok == TokComma);
			
			result.a(text);
			return tok;
		}
		/// <summary>
		/// Sets the syntax text i from parser.d() once the SYNTAX scan has reached ACCESS, and
		/// never overwrites a non-empty i. Scanning back from the second-to-last character, it
		/// passes characters for which ipn80ab.a is false, then those for which it is true, and
		/// keeps the text in front of both runs. If either scan reaches index 0, a fallback slice
		/// is used instead.
		/// </summary>
		private void ExtractSyntaxText(ipn80aq node, ipn80ab parser)
		{
			if (node.i.Length > 0)
				return ;
			System.String text = parser.d();
			int end = text.Length - 2;
			while (!ipn80ab.a(text[end]))
			{
				if (end == 0)
				{
					node.i = ipn80m.e(ipn80m.a(text, 0, text.Length - 1));
					return ;
				}
				end--;
			}
			int start = end;
			while (ipn80ab.a(text[start]))
			{
				if (start == 0)
				{
					node.i = ipn80m.e(ipn80m.a(text, end + 1, text.Length - end - 1));
					return ;
				}
				start--;
			}
			node.i = ipn80m.e(ipn80m.a(text, 0, start + 1));
		}
		/// <summary>
		/// Parses OBJECT-TYPE in a fixed clause order: SYNTAX, then ACCESS or MAX-ACCESS, then
		/// STATUS, then optional clauses up to "::=". A missing SYNTAX is reported through a3, and
		/// the node is returned without being placed. An INDEX or AUGMENTS list containing anything
		/// other than labels, commas and IMPLIED returns null; other malformed input throws. h
		/// starts as the syntax token code and is replaced by a named type's base code, or TokOf
		/// for SEQUENCE OF.
		/// </summary>
		private ipn80aq ParseObjectType(ipn80ab parser, System.String label)
		{
			ipn80aq node = new ipn80aq(parser, label, KindObjectType);
			nsoftware.core.j2cs.ipn80d token = new nsoftware.core.j2cs.ipn80d();
			nsoftware.core.j2cs.ipn80d indexText = new nsoftware.core.j2cs.ipn80d();
			int tok;
			nsoftware.core.j2cs.ipn80d enumText;
			if ((parser.b(token)) != TokSyntax)
			{
				a3(1000, FormatError("Could not find expected SYNTAX token", parser));
				return node;
			}
			parser.b();
			if ((tok = parser.b(token)) == TokAccess)
			{
				throw new ipn80f(1000, FormatError("Unexpected ACCESS token", parser));
			}
			node.h = tok;
			// A named syntax that is not visible to this module leaves n null and h as TokLabel; b
			// may later turn that TokLabel into TokSequence.
			if (tok == TokLabel)
			{
				node.n = FindTypeDefinition(parser, token.a());
				if (node.n != null)
				{
					node.h = node.n.d;
				}
				while ((tok = parser.b(token)) != TokAccess)
				{
					if (tok == - 1)
					{
						throw new ipn80f(1002, FormatError("Unexpected EOF while looking for ACCESS token", parser));
					}
				}
			}
			else if (tok == TokInteger)
			{
				enumText = new nsoftware.core.j2cs.ipn80d();
				// After INTEGER, a "{...}" list is read as an enumeration, a "(...)" range is
				// skipped to its first ")", and then everything up to ACCESS is passed over.
				tok = parser.b(token);
				if (tok == TokOpenBrace)
				{
					ParseEnumeration(parser, enumText);
					while ((tok = parser.b(token)) != TokAccess)
					{
						if (tok == - 1)
						{
							throw new ipn80f(1002, FormatError("Unexpected EOF", parser));
						}
					}
				}
				else if (tok == TokOpenParen)
				{
					while ((tok = parser.b(token)) != TokCloseParen)
					{
						if (tok == - 1)
						{
							throw new ipn80f(1002, FormatError("Unexpected EOF", parser));
						}
					}
				}
				while (tok != TokAccess)
				{
					tok = parser.b(token);
					if (tok == - 1)
					{
						throw new ipn80f(1002, FormatError("Unexpected EOF", parser));
					}
				}
				// Only an INTEGER with an inline enumeration writes into enumText, so only that
				// case creates a type definition named after the object itself.
				if (enumText.b() > 0)
				{
					node.n = AddTypeDefinition(parser, label, TokInteger, ipn80bf.d, ParseEnumValues(enumText.a()));
				}
			}
			else if (tok == TokSequence)
			{
				if ((tok = parser.b(token)) == TokOf)
				{
					node.h = tok;
				}
				while (tok != TokAccess)
				{
					tok = parser.b(token);
					if (tok == - 1)
					{
						throw new ipn80f(1002, FormatError("Unexpected EOF", parser));
					}
				}
			}
			else
			{
				while ((tok = parser.b(token)) != TokAccess)
				{
					if (tok == - 1)
					{
						throw new ipn80f(1002, FormatError("Unexpected EOF", parser));
					}
				}
			}
			ExtractSyntaxText(node, parser);
			tok = parser.b(token);
			// The ACCESS value must be one of 91..96; the switch maps each to an Access constant,
			// with not-accessible falling to the default.
			if (tok < TokReadOnly || tok > TokNotAccessible)
			{
				throw new ipn80f(1001, FormatError("Unexpected token " + token.a(), parser));
			}

			switch (tok)
			{
				
				case TokReadOnly: 
					node.k = AccessReadOnly;
					break;
				
				case TokReadCreate: 
					node.k = AccessReadCreate;
					break;
				
				case TokReadWrite: 
					node.k = AccessReadWrite;
					break;
				
				case TokWriteOnly: 
					node.k = AccessWriteOnly;
					break;
				
				case TokAccessibleForNotify: 
					node.k = AccessForNotify;
					break;

				
				default: 
					node.k = AccessNotAccessible;
					break;
				
			}
			if ((tok = parser.b(token)) != TokStatus)
			{
				throw new ipn80f(1000, FormatError("Missing token STATUS" + token.a(), parser));
			}
			tok = parser.b(token);
			// STATUS accepts mandatory through deprecated (101..105); recommended (106) is outside
			// the range and throws.
			if (tok < TokMandatory || tok > TokDeprecated)
			{
				throw new ipn80f(1001, FormatError("Unexpected token " + token.a(), parser));
			}

			while ((tok = parser.b(token)) != TokAssign)
			{
				switch (tok)
				{
					
					case TokEof: 
						throw new ipn80f(1002, FormatError("Unexpected EOF", parser));
					
					case TokDescription: 
						node.g = parser.i;
						if ((tok = parser.b(token)) != TokQuotedString)
						{
							throw new ipn80f(1000, FormatError("Missing quotes", parser));
						}
						if (hy)
							node.r = token.a();
						break;
					
					// INDEX and AUGMENTS both fill m with the labels joined by commas and no
					// spaces: "INDEX { ifIndex, IMPLIED name }" gives "ifIndex,name".
					case TokIndex: 
					
					case TokAugments: 
						indexText.a(0);
						if ((tok = parser.b(token)) != TokOpenBrace)
						{
							throw new ipn80f(1000, FormatError("Missing token (", parser));
						}
						while ((tok = parser.b(token)) != TokCloseBrace)
						{
							switch (tok)
							{
								case TokComma:
									indexText.a(',');
									break;

								case TokImplied:
									break;

								case TokLabel: 
									indexText.a(token);
									break;

								default:
									return null;
							}
						}
						node.m = indexText.a();
						break;
					
					// DEFVAL contents are skipped up to the first "}" and not stored.
					case TokDefval: 
						if ((tok = parser.b(token)) != TokOpenBrace)
						{
							throw new ipn80f(1000, FormatError("Missing token (", parser));
						}
						while ((tok = parser.b(token)) != TokCloseBrace)
						{
							if (tok == - 1)
							{
								throw new ipn80f(1002, FormatError("Unexpected EOF", parser));
							}
						}
						break;
					
					default: 
						break;
					
				}
			}
			ParseNodeValue(parser, node);
			return node;
		}
		/// <summary>
		/// Rebuilds ParseEnumeration's text as a singly linked list of ipn80y items chained through
		/// c, each with name b and value hk. Returns the head, or null when the text is empty or
		/// does not start with "D ". From index 2 it alternately takes a name and a value by
		/// passing runs of characters that pass and fail ipn80ab.a, so "D up 1 down 2" yields up=1,
		/// then down=2. A value Int32.Parse rejects leaves hk unassigned here, and a trailing name
		/// without a value is dropped.
		/// </summary>
		private ipn80y ParseEnumValues(System.String text)
		{
			ipn80y first = null;
			ipn80y last = null;
			int length, pos, nameStart, nameEnd, valueStart;
			ipn80y item;
			if (text.Length == 0)
				return null;
			
			if (text.IndexOf("D ") != 0)
				return null;
			
			length = text.Length;
			
			pos = 2;
			while (pos < length)
			{
				nameStart = pos;
				while (pos < length && ipn80ab.a(text[pos]))
					pos++;
				while (pos < length && !ipn80ab.a(text[pos]))
					pos++;
				if (pos == length)
					break;
				nameEnd = pos;
				while (pos < length && ipn80ab.a(text[pos]))
					pos++;
				valueStart = pos;
				while (pos < length && !ipn80ab.a(text[pos]))
					pos++;
				item = new ipn80y();
				try
				{
					item.hk = System.Int32.Parse(ipn80m.a(text, valueStart, pos));
				}
				catch (System.Exception)
				{
                    //여기는 비어있음
				}
				item.b = ipn80m.a(text, nameStart, nameEnd);
				if (first == null)
				{
					first = last = item;
				}
				else
				{
					last.c = item;
					last = item;
				}
				pos++;
			}
			return first;
		}
		/// <summary>
		/// Records a type under name with parser.a(), the module parser.hh, the base code, the
		/// format and the enumeration values. Definitions sharing a name form a chain through g
		/// headed by the entry in hr, and new ones go at the tail, so FindTypeDefinition sees them
		/// in load order. The entry is returned so b can attach values from a later "{...}".
		/// </summary>
		private ipn80a3 AddTypeDefinition(ipn80ab parser, System.String name, int type, System.String format, ipn80y values)
		{
			ipn80a3 typeDef = new ipn80a3();
			typeDef.a = name;
			typeDef.b = parser.a();
			typeDef.c = parser.hh;
			typeDef.d = type;
			typeDef.e = format;
			typeDef.f = values;
			ipn80a3 existing = (ipn80a3) hr[name];
			if (existing != null)
			{
				while (existing.g != null)
				{
					existing = existing.g;
				}
				existing.g = typeDef;
			}
			else
			{
				hr[name] = typeDef;
			}
			return typeDef;
		}
		/// <summary>
		/// Walks the chain for name and returns the first entry whose module is the current one,
		/// parser.hh, or the module the current module imports name from. Returns null when none
		/// qualifies. With entries from M1 then M2, and name imported from M2, the M1 entry is
		/// passed over even though it comes first.
		/// </summary>
		private ipn80a3 FindTypeDefinition(ipn80ab parser, System.String name)
		{
			ipn80a3 typeDef = (ipn80a3) hr[name];
			while (typeDef != null)
			{
				if (typeDef.c.Equals(parser.hh))
					break;
				int index = parser.e.IndexOf(name);
				if (index != - 1 && typeDef.c.Equals(parser.f.a(index)))
					break;
				typeDef = typeDef.g;
			}
			return typeDef;
		}
		/// <summary>
		/// Completes each OID step. Every step but the last becomes an intermediate node; the last
		/// gives the definition its parent label d and number o before AddNode places it. Tracing
		/// "{ iso org(3) dod(6) 1 }": the iso step is skipped (number -1), org(3) goes under iso,
		/// dod(6) under org, and the node becomes child 1 of dod.
		/// </summary>
		private void ParseNodeValue(ipn80ab parser, ipn80aq node)
		{
			nsoftware.core.j2cs.ipn80b components = ParseOidValue(parser);
			System.String previousLabel = null;
			for (int i = 0; i < components.a(); i++)
			{
				ipn80l component = (ipn80l) components.a(i);
				if (previousLabel == null)
					previousLabel = component.a;
				
				bool generated = false;
				if (component.c == - 1)
				{
					continue;
				}
				if (component.a == null || component.a.Length == 0)
				{
					component.a = previousLabel;
				}
				// A step without a label gets "parent-number" and counts as generated: "{ a 1 2 }"
				// creates "a-1" as child 1 of a, and the node becomes child 2 of "a-1".
				if (component.b == null || component.b.Length == 0)
				{
					if (previousLabel != null && previousLabel.Length > 0)
					{
						component.b = previousLabel + "-" + component.c;
					}
					else
					{
						component.b = "" + component.c;
					}
					generated = true;
				}
				previousLabel = component.b;
				if (i == components.a() - 1)
				{
					node.d = component.a;
					node.o = component.c;
				}
				else
				{
					AddIntermediateNode(parser, component.b, component.a, component.c, generated);
				}
			}
			AddNode(parser, node);
		}
		/// <summary>
		/// Same clause loop as ParseModuleIdentity, plus a STATUS check (current, obsolete or
		/// deprecated, else 1001) and OBJECTS. The OBJECTS token texts up to and including "}" are
		/// joined without spaces into hl, so "OBJECTS { a, b }" gives "{a,b}".
		/// </summary>
		private void ParseNotificationType(ipn80ab parser, System.String label)
		{
			ipn80aq node = new ipn80aq(parser, label, KindNotificationType);
			nsoftware.core.j2cs.ipn80d token = new nsoftware.core.j2cs.ipn80d();
			int tok;
			while ((tok = parser.b(token)) != TokAssign)
			{
				switch (tok)
				{
					
					case TokEof: 
						throw new ipn80f(1002, FormatError("Unexpected EOF", parser));
					
					case TokStatus: 
						tok = parser.b(token);
						if (tok != TokCurrent && tok != TokObsolete && tok != TokDeprecated)
						{
							throw new ipn80f(1001, FormatError("Unexpected token " + token.a(), parser));
						}
						break;
					
					case TokObjects: 
						System.String text = ipn80bf.d;
						while ((tok = parser.b(token)) != TokCloseBrace)
						{
							if (tok == - 1)
							{
								throw new ipn80f(1002, FormatError("Unexpected EOF", parser));
							}
							text += token.a();
						}
						text += token.a();
						node.hl = text;
						break;
					
					case TokDescription: 
						node.g = parser.i;
						if ((tok = parser.b(token)) != TokQuotedString)
						{
							throw new ipn80f(1000, FormatError("Token " + token.a() + " instead of \" was found", parser));
						}
						if (hy)
							node.r = token.a();
						break;
					
					default: 
						break;
					
				}
			}
			ParseNodeValue(parser, node);
		}
		/// <summary>
		/// An OBJECT-GROUP must begin with OBJECTS; otherwise a3 reports it and no node is made.
		/// The object list itself is passed over by the default branch, and STATUS and DESCRIPTION
		/// are handled as in ParseObjectIdentity.
		/// </summary>
		private void ParseObjectGroup(ipn80ab parser, System.String label)
		{
			ipn80aq node = new ipn80aq(parser, label, KindObjectGroup);
			nsoftware.core.j2cs.ipn80d token = new nsoftware.core.j2cs.ipn80d();
			int tok;
			if ((tok = parser.b(token)) != TokObjects)
			{
				a3(1000, FormatError("Token " + token + " instead of OBJECTS was found", parser));
				return ;
			}
			while ((tok = parser.b(token)) != TokAssign)
			{
				switch (tok)
				{
					
					case TokEof: 
						throw new ipn80f(1002, FormatError("Unexpected EOF", parser));
					
					case TokStatus: 
						tok = parser.b(token);
						if (tok != TokCurrent && tok != TokObsolete && tok != TokDeprecated)
						{
							throw new ipn80f(1001, FormatError("Unexpected token " + token + " was found", parser));
						}
						break;

					case TokDescription: 
						node.g = parser.i;
						if ((tok = parser.b(token)) != TokQuotedString)
						{
							throw new ipn80f(1000, FormatError("Missing quotes", parser));
						}
						if (hy)
							node.r = token.a();
						break;
					
					default: 
						break;
                    
				}
			}
			ParseNodeValue(parser, node);
		}
		/// <summary>
		/// Handles OBJECT-IDENTITY with the shared clause loop: STATUS must be current, obsolete or
		/// deprecated, DESCRIPTION is captured as in ParseModuleIdentity, and everything else up to
		/// "::=" is skipped.
		/// </summary>
		private void ParseObjectIdentity(ipn80ab parser, System.String label)
		{
			ipn80aq node = new ipn80aq(parser, label, KindObjectIdentity);
			nsoftware.core.j2cs.ipn80d token = new nsoftware.core.j2cs.ipn80d();
			int tok;
			while ((tok = parser.b(token)) != TokAssign)
			{
				switch (tok)
				{
					
					case TokEof: 
						throw new ipn80f(1002, FormatError("Unexpected EOF", parser));
					
					case TokStatus: 
						tok = parser.b(token);
						if (tok != TokCurrent && tok != TokObsolete && tok != TokDeprecated)
						{
							throw new ipn80f(1001, FormatError("Unexpected token " + token + " was found", parser));
						}
						break;
					
					case TokDescription: 
						node.g = parser.i;
						if ((tok = parser.b(token)) != TokQuotedString)
						{
							throw new ipn80f(1000, FormatError("Missing quotes", parser));
						}
						if (hy)
							node.r = token.a();
						break;
					
					default: 
						break;
					
				}
			}
			ParseNodeValue(parser, node);
		}
		/// <summary>
		/// Like ParseObjectGroup, but the first clause must be NOTIFICATIONS; when it is not, 1001
		/// goes to a3 and no node is created.
		/// </summary>
		private void ParseNotificationGroup(ipn80ab parser, System.String label)
		{
			ipn80aq node = new ipn80aq(parser, label, KindNotificationGroup);
			nsoftware.core.j2cs.ipn80d token = new nsoftware.core.j2cs.ipn80d();
			int tok;
			if ((tok = parser.b(token)) != TokNotifications)
			{
				a3(1001, FormatError("Unexpected token " + token + " was found", parser));
				return ;
			}
			while ((tok = parser.b(token)) != TokAssign)
			{
				switch (tok)
				{
					
					case TokEof: 
						throw new ipn80f(1002, FormatError("Unexpected EOF", parser));
					
					case TokStatus: 
						tok = parser.b(token);
						if (tok != TokCurrent && tok != TokObsolete && tok != TokDeprecated)
						{
							throw new ipn80f(1001, FormatError("Unexpected token " + token + " was found", parser));
						}
						break;
					
					case TokDescription: 
						node.g = parser.i;
						if ((tok = parser.b(token)) != TokQuotedString)
						{
							throw new ipn80f(1000, FormatError("Missing quotes", parser));
						}
						if (hy)
							node.r = token.a();
						break;
					
					default: 
						break;
					
				}
			}
			ParseNodeValue(parser, node);
		}
		/// <summary>
		/// Keeps only DESCRIPTION from an AGENT-CAPABILITIES body and places a KindCapabilities
		/// node from its OID value.
		/// </summary>
		private void ParseAgentCapabilities(ipn80ab parser, System.String label)
		{
			ipn80aq node = new ipn80aq(parser, label, KindCapabilities);
			nsoftware.core.j2cs.ipn80d token = new nsoftware.core.j2cs.ipn80d();
			int tok;
			while ((tok = parser.b(token)) != TokAssign)
			{
				switch (tok)
				{
					
					case TokEof: 
						throw new ipn80f(1002, FormatError("Unexpected EOF", parser));
					
					case TokDescription: 
						node.g = parser.i;
						if ((tok = parser.b(token)) != TokQuotedString)
						{
							throw new ipn80f(1000, FormatError("Missing quotes", parser));
						}
						if (hy)
							node.r = token.a();
						break;
					
					default: 
						break;
					
				}
			}
			ParseNodeValue(parser, node);
		}
		/// <summary>
		/// Unlike most of the clause loops, EOF before "::=" is reported through a3 and this
		/// definition is abandoned without a node instead of throwing.
		/// </summary>
		private void ParseModuleCompliance(ipn80ab parser, System.String label)
		{
			ipn80aq node = new ipn80aq(parser, label, KindModuleCompliance);
			nsoftware.core.j2cs.ipn80d token = new nsoftware.core.j2cs.ipn80d();
			int tok;
			while ((tok = parser.b(token)) != TokAssign)
			{
				switch (tok)
				{
					
					case TokEof: 
						a3(1002, FormatError("Unexpected EOF", parser));
						return ;
					
					case TokDescription: 
						node.g = parser.i;
						if ((tok = parser.b(token)) != TokQuotedString)
						{
							throw new ipn80f(1000, FormatError("Missing quotes", parser));
						}
						if (hy)
							node.r = token.a();
						break;
					
					default: 
						break;
					
				}
			}
			ParseNodeValue(parser, node);
		}
		/// <summary>
		/// Keeps hq free of duplicates by label together with trap.a(). A repeat from a parser.a()
		/// value not yet in the existing trap's e list adds that value and parser.hh to it; any
		/// other repeat is discarded. New traps are appended.
		/// </summary>
		private void AddTrap(ipn80ab parser, ipn80aq trap)
		{
			System.String enterprise = trap.a();
			for (int i = 0; i < hq.a(); i++)
			{
				ipn80aq existing = (ipn80aq) hq.a(i);
				if (existing.hm.Equals((System.Object) trap.hm) && enterprise.Equals((System.Object) existing.a()))
				{
					System.String fileName = parser.a();
					if (!existing.e.Contains(fileName))
					{
						existing.e.a(fileName);
						existing.f.a(parser.hh);
					}
					return ;
				}
			}
			hq.a(trap);
		}
		/// <summary>
		/// TRAP-TYPE definitions go only into hq, never into the tree. ENTERPRISE (a label is
		/// required) fills d, and VARIABLES token texts joined up to and including "}" fill hl.
		/// After "::=" a number is required, and ENTERPRISE must have been seen; otherwise 1001 is
		/// thrown. EOF is reported through a3, and the trap is dropped.
		/// </summary>
		private void ParseTrapType(ipn80ab parser, System.String label)
		{
			ipn80af trap = new ipn80af(parser, label);
			nsoftware.core.j2cs.ipn80d token = new nsoftware.core.j2cs.ipn80d();
			int tok;
			while ((tok = parser.b(token)) != TokAssign)
			{
				switch (tok)
				{
					
					case TokEof: 
						a3(1002, FormatError("Unexpected EOF", parser));
						return ;
					
					case TokDescription: 
						trap.g = parser.i;
						if ((tok = parser.b(token)) != TokQuotedString)
						{
							throw new ipn80f(1000, FormatError("Missing quotes", parser));
						}
						if (hy)
							trap.r = token.a();
						break;
					
					case TokEnterprise: 
						if ((tok = parser.b(token)) != TokLabel)
						{
							throw new ipn80f(1000, FormatError("Missing label", parser));
						}
						trap.d = token.a();
						break;
					
					case TokVariables: 
						nsoftware.core.j2cs.ipn80d variables = new nsoftware.core.j2cs.ipn80d();
						while ((tok = parser.b(token)) != TokCloseBrace)
						{
							if (tok == - 1)
							{
								a3(1002, FormatError("Unexpected EOF", parser));
								return ;
							}
							variables.a(token);
						}
						variables.a(token);
						trap.hl = variables.a();
						break;
					
					default: 
						break;
                    
				}
			}
			tok = parser.b(token);
			if (tok != TokNumber || trap.d == null)
			{
				throw new ipn80f(1001, FormatError("Unexpected token " + token + " was found", parser));
			}
			trap.o = System.Int32.Parse(token.a());
			AddTrap(parser, trap);
		}
		/// <summary>
		/// Maps the kind l back to its macro keyword for reports. KindCapabilities is reported as
		/// "CAPABILITIES", and unknown kinds give ipn80bf.d.
		/// </summary>
		private System.String GetNodeTypeName(ipn80aq node)
		{
			System.String name;

			switch (node.l)
			{
				
				case KindObjectType: 
					name = "OBJECT-TYPE";
					break;
				
				case KindObjectIdentity: 
					name = "OBJECT-IDENTITY";
					break;
				
				case KindModuleIdentity: 
					name = "MODULE-IDENTITY";
					break;
				
				case KindNotificationType: 
					name = "NOTIFICATION-TYPE";
					break;
				
				case KindTrapType: 
					name = "TRAP-TYPE";
					break;
				
				case KindObjectGroup: 
					name = "OBJECT-GROUP";
					break;
				
				case KindNotificationGroup: 
					name = "NOTIFICATION-GROUP";
					break;

				case KindModuleCompliance: 
					name = "MODULE-COMPLIANCE";
					break;

				case KindCapabilities: 
					name = "CAPABILITIES";
					break;

				default: 
					name = ipn80bf.d;
					break;
				
			}
			return name;
		}
		/// <summary>
		/// A one-element list prints as that element, so a node with a single entry reports the
		/// bare value rather than the list's ToString form.
		/// </summary>
		private System.String ListToString(nsoftware.core.j2cs.ipn80b list)
		{
			System.Object value = list.a() == 1?list.a(0):list;
			
			return value.ToString();
		}
		/// <summary>
		/// Visits node, then its children depth-first in list order, extending oid with each
		/// child's number: from "1.3", a child numbered 6 gets "1.3.6", and from an empty oid it
		/// gets "6". A node whose kind equals ie is reported through the eight-argument callback.
		/// Otherwise, with reportAll set, any node with a non-empty label uses the twelve-argument
		/// one, so the unnamed root is skipped in that mode.
		/// </summary>
		private void WalkNodes(ipn80aq node, System.String oid, bool reportAll)
		{
			if (ie == node.l)
			{
				a(node.hm, node.o, node.a(), node.hl, node.b(), null, ListToString(node.f), ListToString(node.e));
			}
			else if (reportAll && node.hm.Length > 0)
			{
				a(node.hm, oid, node.l, GetNodeTypeName(node), node.h, node.i, node.k, node.m, node.a(), node.b(), ListToString(node.f), ListToString(node.e));
			}
			if (node.q == null)
				return ;
			
			for (int i = 0; i < node.q.a(); i++)
			{
				ipn80aq child = (ipn80aq) node.q.a(i);
				System.String childOid = oid;
				if (childOid.Length > 0)
				{
					childOid += ".";
				}
				childOid += ipn80bf.d + child.o;
				WalkNodes(child, childOid, reportAll);
			}
		}
		/// <summary>
		/// Accepts "module!label": the part before the first "!" restricts the lookup to that
		/// module. No import lists are passed, so only the module filter applies.
		/// </summary>
		private ipn80aq FindNodeByName(System.String name)
		{
			int separator = name.IndexOf('!');
			System.String module = ipn80bf.d;
			if (separator != - 1)
			{
				module = ipn80m.a(name, 0, separator);
				name = ipn80m.a(name, separator + 1);
			}
			return FindNode(name, module, null, null);
		}
		/// <summary>
		/// hv doubles as the switch: non-null means caching. Enabling while already on keeps the
		/// recorded files; disabling discards them, so g reads every file again.
		/// </summary>
		private void SetCacheMibs(bool enable)
		{
			if (enable && hv != null)
				return ;
			
			hv = enable?new nsoftware.core.j2cs.ipn80b():null;
		}
		private bool GetCacheMibs()
		{
			return hv != null;
		}
		/// <summary>
		/// Turning auto-load on also forces caching on, so a module imported by several files is
		/// parsed once by g; turning it off leaves caching as it was.
		/// </summary>
		private void SetAutoLoadMibs(bool enable)
		{
			if (enable)
				SetCacheMibs(true);
			hx = enable;
		}
		private bool GetAutoLoadMibs()
		{
			return hx;
		}

		
		/// <summary>
		/// Handles this class's configuration names and passes all others to base.ap. For each
		/// name, the branch where A_0.c() is true returns the current value as text. The other
		/// branch applies A_0.e() (A_0.g() for MibFolder) and returns ipn80bf.d. UndefinedSymbols
		/// and ReturnEnumValues only answer queries; setting them has no effect.
		/// </summary>
		protected internal override System.String ap(ipn80al A_0)
		{
			if (A_0.a("UndefinedSymbols"))
			{
				if (A_0.c())
				{
					return this.GetUndefinedSymbols();
				}
				else
				{
					return ipn80bf.d;
				}
			}
			else if (A_0.a("CacheMibs"))
			{
				if (A_0.c())
				{
					return ipn80bf.d + GetCacheMibs();
				}
				else
				{
					SetCacheMibs(A_0.e());
					return ipn80bf.d;
				}
			}
			else if (A_0.a("AutoLoadMibs"))
			{
				if (A_0.c())
				{
					return ipn80bf.d + GetAutoLoadMibs();
				}
				else
				{
					SetAutoLoadMibs(A_0.e());
					return ipn80bf.d;
				}
			}
			else if (A_0.a("MibFolder"))
			{
				if (A_0.c())
				{
					return ipn80bf.d + o();
				}
				else
				{
					i(A_0.g());
					return ipn80bf.d;
				}
			}
			else if (A_0.a("CacheDescriptions"))
			{
				if (A_0.c())
				{
					return ipn80bf.d + hy;
				}
				else
				{
					hy = A_0.e();
					return ipn80bf.d;
				}
			}
			else if (A_0.a("ReturnEnumValues"))
			{
				if (A_0.c())
				{
					return k();
				}
				else
				{
					return ipn80bf.d;
				}
			}
			else if (A_0.a("CheckNoKnownRoots"))
			{
				if (A_0.c())
				{
					return ipn80bf.d + ia;
				}
				else
				{
					ia = A_0.e();
					return ipn80bf.d;
				}
			}
			else
				return base.ap(A_0);
		}
		/// <summary>
		/// Loads from a path, or from the string's own text when opening it as a file fails with
		/// IOException; see k.
		/// </summary>
		public void f(System.String A_0)
		{
			k(A_0);
		}
		/// <summary>
		/// Reports each direct child of ic through the twelve-argument callback, with an OID built
		/// as w() plus "." plus the child's number; a node without children reports nothing.
		/// </summary>
		public void l()
		{
			if (ic.q == null)
				return ;
			
			System.String oid = w();
			
			for (int i = 0; i < ic.q.a(); i++)
			{
				ipn80aq child = (ipn80aq) ic.q.a(i);
				a(child.hm, oid + '.' + child.o, child.l, GetNodeTypeName(child), child.h, child.i, child.k, child.m, child.a(), child.b(), ListToString(child.f), ListToString(child.e));
			}
		}
		/// <summary>
		/// Reports every labelled node in the subtree of ic, starting from w(). The busy check
		/// blocks re-entry while j() has ie set, for example from inside one of its callbacks.
		/// </summary>
		public void u()
		{
			if (ie != - 1)
				throw new ipn80f(700, "Busy performing current action.");
			
			WalkNodes(ic, w(), true);
		}
		/// <summary>
		/// Reports every trap in hq first. It then walks the whole tree from ib with ie set to
		/// KindNotificationType, so NOTIFICATION-TYPE nodes are reported in the same eight-argument
		/// form as traps. The finally block puts ie back to -1 even when a callback throws, which
		/// frees u and j for later calls.
		/// </summary>
		public void j()
		{
			int i;
			if (ie != - 1)
				throw new ipn80f(700, "Busy performing current action.");
			
			for (i = 0; i < hq.a(); i++)
			{
				ipn80af trap = (ipn80af) hq.a(i);
				a(trap.hm, trap.o, trap.a(), trap.hl, trap.b(), null, ListToString(trap.f), ListToString(trap.e));
			}
			
			try
			{
				
				ie = KindNotificationType;
				WalkNodes(ib, "1", false);
			}
			finally
			{
				ie = - 1;
			}
		}
		/// <summary>
		/// Selects the node that later getters read, by making it ic. An empty path selects the
		/// unnamed root. A path starting with ho (case-insensitive) goes to SelectTrap. Any other
		/// path is split at "." and ":" into number or label parts. The first part is resolved
		/// through ib.a(number) or FindNodeByName, which rejects a result whose t is true; later
		/// parts are looked up through the current node's a or c. A part that starts with "0x" or
		/// follows ":" is read as hexadecimal.
		/// </summary>
		public void j(System.String A_0)
		{
			ipn80aq current = null;
			ipn80aq next = null;
			nsoftware.core.j2cs.ipn80d part = new nsoftware.core.j2cs.ipn80d();
			bool hex = false;
			int i;
			char ch;
			System.String text;
			int number, offset;
			if (A_0.Length == 0)
			{
				ic = ib;
				return ;
			}
			
			if (A_0.ToLower().StartsWith(ho.ToLower()))
			{
				
				A_0 = ipn80m.a(A_0, ho.Length, A_0.Length);
				
				SelectTrap(A_0);
			}
			else
			{
				for (i = 0; i < A_0.Length; i++)
				{
					ch = A_0[i];
					// On the last character, the index is pushed one past the end so that the
					// final part is handled by the same code as parts ended by a separator.
					if (ch != '.' && ch != ':')
					{
						part.a(ch);
						if (i < A_0.Length - 1)
							continue;
						i++;
					}
					
					// A leading separator gives an empty first part, which is skipped.
					if (i == 0)
						continue;
					
					text = part.a();
					if (text.StartsWith("0x") || text.StartsWith("0X"))
					{
						hex = true;
						text = ipn80m.a(text, 2);
					}
					
					// number stays -1 when the part does not parse, which selects lookup by label
					// below.
					number = - 1;
					try
					{
						number = hex?(int) ipn80m.a(text):ipn80m.f(text);
					}
					catch (System.Exception)
					{
                        //여기는 비어있음
					}
					
					if (current == null)
					{
						if (number == - 1)
						{
							next = FindNodeByName(text);
							if (next != null && next.t)
								next = null;
						}
						else
						{
							next = ib.a(number);
						}
					}
					else
					{
						next = number != - 1?current.a(number):current.c(text);
					}
					
					if (next == null)
					{
						if (hz || current == null)
						{
							throw new ipn80f(1003, "Mibnode \"" + A_0 + "\" could not be located.");
						}
						offset = i - part.b() - 1;
						ic = new ipn80aq(null, current.hm + ipn80m.a(A_0, offset), current.c() + ipn80m.a(A_0, offset), 0);
						return ;
					}
					
					current = next;
					// The separator just passed decides the next part's base: ":" means
					// hexadecimal, "." decimal.
					hex = (ch == ':');
					
					part = new nsoftware.core.j2cs.ipn80d();
				}
				ic = current;
			}
		}
		/// <summary>
		/// Splits the text after the prefix at its last ".": the trap number (hex with "0x") or
		/// label after it, the enterprise path before it. No "." or one at index 0 throws 1003. The
		/// enterprise path is resolved through j(string) only to read its label, and ic is restored
		/// in finally; if resolution throws, the text itself is used. The first trap in hq that
		/// matches the number (or, for a non-number, the label via ipn80m.c), and whose enterprise
		/// matches via ipn80m.c, becomes ic.
		/// </summary>
		private void SelectTrap(System.String A_0)
		{
			System.String parentName = null;
			System.String trapName = null;
			int dot = A_0.LastIndexOf('.');
			if (dot <= 0)
			{
				throw new ipn80f(1003, "SNMP V1 Trap \"" + A_0 + "\" could not be located.");
			}
			parentName = ipn80m.a(A_0, 0, dot);
			trapName = ipn80m.a(A_0, dot + 1);
			int number = - 1;
			bool hex = false;
			if (trapName.StartsWith("0x") || trapName.StartsWith("0X"))
			{
				hex = true;
				trapName = ipn80m.a(trapName, 2);
			}
			try
			{
				number = hex?(int) ipn80m.a(trapName):ipn80m.f(trapName);
			}
			catch (System.Exception)
			{
                //여기는 비어있음
			}
			ipn80aq saved = ic;
			System.String enterprise = parentName;
			try
			{
				j(parentName);
				enterprise = ic.hm;
			}
			catch (ipn80f)
			{
                //여기는 비어있음
			}
			finally
			{
				ic = saved;
			}
			for (int i = 0; i < hq.a(); i++)
			{
				ipn80aq trap = (ipn80aq) hq.c(i);
				System.String trapEnterprise = trap.a();
				System.String trapLabel = trap.hm;
				if (number >= 0 && trap.o != number)
				{
					continue;
				}
				if (number < 0 && !ipn80m.c(trapLabel, trapName))
				{
					continue;
				}
				if (ipn80m.c(trapEnterprise, enterprise))
				{
					ic = trap;
					return ;
				}
			}
			throw new ipn80f(1003, "SNMP V1 Trap \"" + A_0 + "\" could not be located.");
		}
		/// <summary>
		/// Treats A_0 as a file path first. Only an IOException from g makes it fall back to
		/// parsing A_0's own text through ipn80m.c and a(byte[]). An ipn80f from that fallback is
		/// rethrown with the same code and a message covering both possibilities; an ipn80f from
		/// the file attempt propagates unchanged.
		/// </summary>
		internal void k(System.String A_0)
		{
			try
			{
				g(A_0);
			}
			catch (System.IO.IOException)
			{
				try
				{
					a(ipn80m.c(A_0));
				}
				catch (ipn80f ie)
				{
					System.String message = "Could not load mib. Either the file could not be found or the content was not a valid mib. [" + ie.b() + "].";
					throw new ipn80f(ie.a(), message);
				}
			}
		}
		/// <summary>
		/// Parses a MIB held in memory. The stream is closed in finally whether or not parsing
		/// succeeds, and IOExceptions from closing are ignored.
		/// </summary>
		internal void a(byte[] A_0)
		{
			nsoftware.core.j2cs.ipn80l inputStream = null;
			try
			{
				inputStream = new nsoftware.core.j2cs.ipn80o(A_0);
				ipn80ab parser = new ipn80ab(inputStream);
				
				b(parser);
			}
			finally
			{
				if (inputStream != null)
				{
					try
					{
						inputStream.av();
					}
					catch (System.IO.IOException)
					{
                        //여기는 비어있음
					}
				}
			}
		}
		/// <summary>
		/// Parses the file at A_0 unless caching is on and that exact path is already recorded. The
		/// path is recorded before parsing starts, so an import chain that leads back to the same
		/// path stops at this check instead of parsing it again.
		/// </summary>
		internal void g(System.String A_0)
		{
			if (hv != null && hv.Contains(A_0))
				return ;
			
			bo();
			nsoftware.core.j2cs.ipn80l inputStream = null;
			try
			{
				inputStream = new nsoftware.core.j2cs.ipn80c(A_0);
				
				if (hv != null)
					hv.a(A_0);
				ipn80ab parser = new ipn80ab(inputStream);
				parser.b(A_0);
				
				b(parser);
			}
			finally
			{
				if (inputStream != null)
				{
					try
					{
						inputStream.av();
					}
					catch (System.IO.IOException)
					{
                        //여기는 비어있음
					}
				}
			}
		}
		/// <summary>
		/// Drives one MIB source. In state 2 (between modules) it keeps the latest label, skips
		/// "{...}" groups by depth and waits for DEFINITIONS. In state 1 each definition keyword
		/// calls its Parse* method with the label read before it, "::=" goes to
		/// ParseTypeAssignment, and END returns to state 2. After input ends, every node pending in
		/// ht, including ones left by earlier loads, is retried; then, if no top-level node has
		/// children, an error is raised or reported.
		/// </summary>
		internal void b(ipn80ab A_0)
		{
			// 2 = outside a module, 1 = inside a module
			int state = 2;
			nsoftware.core.j2cs.ipn80d scratch = new nsoftware.core.j2cs.ipn80d();
			nsoftware.core.j2cs.ipn80d label = new nsoftware.core.j2cs.ipn80d();
			nsoftware.core.j2cs.ipn80d typeLabel = new nsoftware.core.j2cs.ipn80d();
			nsoftware.core.j2cs.ipn80d token = new nsoftware.core.j2cs.ipn80d();
			ipn80aq lastObjectType = null;
			ipn80a3 lastTypeDef = null;
			int depth;
			int next;
			int tok = A_0.b(token);
			while (tok != - 1)
			{
				if (state == 2)
				{
					switch (tok)
					{
						case TokError: 
							throw new ipn80f(1003, FormatError("Error in mib \"" + token.a() + "\"", A_0));
						
						case TokDefinitions: 
							state = 1;
							// ParseModuleHeader reads into label, so a returned label's text is
							// already there and only the typeLabel copy is needed. Any other token
							// is re-dispatched in state 1 by continue instead of being lost.
							tok = ParseModuleHeader(A_0, label);
							if (tok == - 1)
							{
								throw new ipn80f(1002, FormatError("Unexpected EOF", A_0));
							}
							if (tok != TokLabel)
								continue;
							typeLabel = new nsoftware.core.j2cs.ipn80d().a(label.a());
							break;
						
						case TokEnd: 
							throw new ipn80f(1001, FormatError("Unexpected token \"" + token.a() + "\"", A_0));
						
						case TokLabel:
							label = new nsoftware.core.j2cs.ipn80d().a(token.a());
							break;

						case TokOpenBrace:
							depth = 1;
							while (depth > 0)
							{
								nsoftware.core.j2cs.ipn80d skipped = new nsoftware.core.j2cs.ipn80d();
								next = A_0.b(skipped);
								if (next == - 1)
								{
									throw new ipn80f(1002, FormatError("Unexpected EOF", A_0));
								}
								if (next == TokOpenBrace)
								{
									depth++;
								}
								else if (next == TokCloseBrace)
								{
									depth--;
								}
							}
							break;
						
						default: 
							throw new ipn80f(1003, FormatError("Invalid file format. Use of reserved word \"" + token.a() + "\"", A_0));
					}
				}
				else
				{
					bool definesMacro = false;
					switch (tok)
					{
						case TokObjectGroup: 
						case TokObjectIdentity: 
						case TokModuleCompliance: 
						case TokModuleIdentity: 
						case TokNotificationType: 
						case TokNotificationGroup: 
						case TokTrapType: 
						case TokTextualConvention: 
						case TokAgentCapabilities: 
						case TokObjectType: 
							// A_0.a(token) is followed by a read that takes the MACRO keyword;
							// then "::= BEGIN" must follow, and everything up to END is discarded,
							// so a macro definition never creates nodes.
							definesMacro = A_0.a(token) == TokMacro;
							break;
					}
					if (definesMacro)
					{
						// Skip the MACRO definition
						A_0.b(token);
						if (A_0.b(token) != TokAssign)
						{
							throw new ipn80f(1000, FormatError("Missing ::= keyword", A_0));
						}
						if (A_0.b(token) != TokBegin)
						{
							throw new ipn80f(1000, FormatError("Missing BEGIN keyword", A_0));
						}
						while ((next = A_0.b(token)) != TokEnd)
						{
							if (next == - 1)
							{
								throw new ipn80f(1002, FormatError("Unexpected EOF", A_0));
							}
						}
						tok = A_0.b(token);
						continue;
					}
					
					switch (tok)
					{
						
						case TokError: 
							throw new ipn80f(1003, FormatError("Error in mib \"" + token.a() + "\"", A_0));
						
						case TokDefinitions: 
							throw new ipn80f(1004, FormatError("Nested mib \"" + token.a() + "\"", A_0));
						
						case TokObjectIdentifier: 
							ParseObjectIdentifier(A_0, label.a());
							break;
						
						case TokAssign: 
							// typeLabel is used because ParseTypeAssignment reads into label. A
							// built-in type code is recorded under typeLabel and kept as
							// lastTypeDef, so a following "{...}" can attach enumeration values to
							// it. A returned SEQUENCE turns the last OBJECT-TYPE's h from TokLabel
							// into TokSequence.
							tok = ParseTypeAssignment(A_0, label);
							if (tok == TokEnd)
							{
								state = 2;
							}
                        
							switch (tok)
							{
								
								case TokInteger: 
								case TokBitString: 
								case TokOctetString: 
								case TokObjectIdentifier: 
								case TokIpAddress: 
								case TokCounter: 
								case TokGauge: 
								case TokTimeTicks: 
								case TokOpaque: 
								case TokNsapAddress: 
								case TokCounter64: 
									lastTypeDef = AddTypeDefinition(A_0, typeLabel.a(), tok, ipn80bf.d, null);
									break;
								
								default: 
									if (tok == TokSequence && lastObjectType != null && lastObjectType.h == TokLabel)
									{
										lastObjectType.h = tok;
									}
									break;
                                
							}
							break;
						
						case TokEnd: 
							state = 2;
							break;
						
						case TokLabel: 
							label = new nsoftware.core.j2cs.ipn80d().a(token.a());
							typeLabel = new nsoftware.core.j2cs.ipn80d().a(token.a());
							break;
						
						// An enumeration at this level must close with "}"; its values replace
						// those of lastTypeDef, if one has been recorded.
						case TokOpenBrace:
							scratch.a(0);
							if (ParseEnumeration(A_0, scratch) != TokCloseBrace)
							{
								throw new ipn80f(1003, FormatError("Bad mib", A_0));
							}
							if (lastTypeDef != null)
							{
								lastTypeDef.f = ParseEnumValues(scratch.a());
							}
							break;
						
						// Parenthesised constraints at this level are skipped by depth count and
						// discarded.
						case TokOpenParen:
							depth = 1;
							while (depth > 0)
							{
								next = A_0.b(scratch);
								if (next == - 1)
								{
									throw new ipn80f(1002, FormatError("Unexpected EOF", A_0));
								}
								if (next == TokOpenParen)
								{
									depth++;
								}
								else if (next == TokCloseParen)
								{
									depth--;
								}
							}
							break;
						
						case TokObjectGroup:
							ParseObjectGroup(A_0, label.a());
							break;
						
						case TokObjectIdentity:
							ParseObjectIdentity(A_0, label.a());
							break;
						
						case TokModuleCompliance:
							ParseModuleCompliance(A_0, label.a());
							break;
						
						case TokModuleIdentity: 
							ParseModuleIdentity(A_0, label.a());
							break;
						
						case TokNotificationType: 
							ParseNotificationType(A_0, label.a());
							break;
						
						case TokNotificationGroup: 
							ParseNotificationGroup(A_0, label.a());
							break;
						
						case TokAgentCapabilities: 
							ParseAgentCapabilities(A_0, label.a());
							break;
						
						case TokTrapType: 
							ParseTrapType(A_0, label.a());
							break;
						
						case TokObjectType: 
							lastObjectType = ParseObjectType(A_0, label.a());
							break;
						
						// Remaining token codes are accepted only when their text is a keyword in
						// hp; anything else throws "Bad mib".
						default: 
							if (hp[token.a()] == null)
							{
								throw new ipn80f(1003, FormatError("Bad mib", A_0));
							}
							break;
						
					}
				}
				tok = A_0.b(token);
			}
			
			// Validate that all labels are defined to some node.
			for (int i = 0; i < ht.a(); i++)
			{
				// Each pending node is tried first with the module recorded when it was parked,
				// then with the current module. A success merges it, removes it from both parallel
				// lists and steps i back so the next entry is not skipped. A node still without a
				// parent stays pending but is removed from hs, so lookups no longer find it.
				ipn80aq node = (ipn80aq) ht.a(i);
				
				System.String module = (System.String) hu.a(i);
				ipn80aq parent = FindNode(node.a(), module, null, null);
				
				// It may just be located in a different section
				if (parent == null)
				{
					parent = FindNode(node.a(), A_0.hh, null, null);
				}
				
				if (parent != null)
				{
					node.a(false);
					MergeChild(parent, node, A_0);
					ht.b(i);
					hu.b(i);
					i--;
				}
				else
				{
					UnregisterNode(node);
				}
			}
			
			// rootCount counts top-level nodes, iso included. If none of them has children,
			// leftover pending nodes mean missing imports: 1005 is thrown when ia is set and
			// otherwise reported through a3. With nothing pending and only iso at the top, the
			// file is reported as empty.
			int rootCount = ib.q.a();
			bool hasChildren = false;
			for (int i = 0; i < ib.q.a(); i++)
			{
				ipn80aq root = (ipn80aq) ib.q.c(i);
				if (root.q != null && root.q.a() > 0)
				{
					hasChildren = true;
					break;
				}
			}
			if (!hasChildren)
			{
				if (ht.a() > 0)
				{
					System.String message = "MIB was parsed but nodes have no known root. Have you checked there are no missing imports?";
					if (ia)
					{
						throw new ipn80f(1005, message);
					}
					a3(1005, message);
				}
				else
				{
					if (rootCount <= 1)
					{
						a3(1002, "File is empty");
					}
				}
			}
		}
		
		/// <summary>
		/// The folder is stored exactly as given; x() normalises its trailing separator when import
		/// paths are built.
		/// </summary>
		public void i(System.String A_0)
		{
			
			hw = A_0;
		}
		public System.String o()
		{
			return hw;
		}
		/// <summary>
		/// Returns the folder with exactly one trailing ipn80bf.dx: two trailing separators become
		/// one, and none gains one. An empty folder stays empty, so the first two import candidates
		/// become the bare module name.
		/// </summary>
		internal System.String x()
		{
			System.String folder;
			if (hw.Length == 0)
				return hw;
			
			folder = hw;
			
			while (folder.EndsWith(ipn80bf.dx))
			{
				folder = ipn80m.a(folder, 0, folder.Length - 1);
			}
			
			return folder + ipn80bf.dx;
		}
		public bool r()
		{
			return hz;
		}
		public void c(bool A_0)
		{
			hz = A_0;
		}
		/// <summary>
		/// This getter and the ones after it up to g() all describe the node currently held in ic,
		/// so they change whenever j(string) selects another node.
		/// </summary>
		public System.String i()
		{
			return ic.hm;
		}
		public System.String v()
		{
			return ic.hn;
		}
		public System.String w()
		{
			return ic.c();
		}
		public int s()
		{
			return ic.o;
		}
		public System.String m()
		{
			return ListToString(ic.f);
		}
		public System.String e()
		{
			return ListToString(ic.e);
		}
		public int d()
		{
			return ic.h;
		}
		public System.String t()
		{
			return ic.i;
		}
		/// <summary>
		/// Returns the text form of the value list on the type definition n, or ipn80bf.d when
		/// there is no definition or no values; ap exposes this as ReturnEnumValues.
		/// </summary>
		public System.String k()
		{
			if (ic.n != null && ic.n.f != null)
			{
				return ic.n.f.a();
			}
			else
				return ipn80bf.d;
		}
		public int q()
		{
			return ic.k;
		}
		public System.String f()
		{
			return ic.m;
		}
		public int p()
		{
			return ic.l;
		}
		public System.String h()
		{
			return GetNodeTypeName(ic);
		}
		public System.String g()
		{
			return ic.b();
		}
		/// <summary>
		/// Lists each pending node's parent label d with the module it was expected from, one
		/// "label module" entry per line, each followed by CRLF. The Hashtable drops duplicate
		/// pairs, and its key order, not load order, decides the output order.
		/// </summary>
		private System.String GetUndefinedSymbols()
		{
			System.Collections.Hashtable symbols = new System.Collections.Hashtable();
			for (int i = 0; i < ht.a(); i++)
			{
				symbols[((ipn80aq) ht.a(i)).d + ' ' + hu.a(i)] = ipn80bf.d;
			}
			System.String result = ipn80bf.d;

			foreach (Object key in symbols.Keys)
			{
				result += key + "\r\n";
			}
			
			return result;
		}
		/// <summary>
		/// Forwards an import notice to ig; with no ig it does nothing.
		/// </summary>
		internal void b(System.String A_0, System.String A_1)
		{
			if( ig != null )
			{
				ig.a(A_0, A_1);
			}
			
		}
		/// <summary>
		/// Twelve-argument node report used by WalkNodes, l and u; ignored when ig is null.
		/// </summary>
		internal void a(System.String A_0, System.String A_1, int A_2, System.String A_3, int A_4, System.String A_5, int A_6, System.String A_7, System.String A_8, System.String A_9, System.String A_10, System.String A_11)
		{
			if( ig != null )
			{
				ig.a(A_0, A_1, A_2, A_3, A_4, A_5, A_6, A_7, A_8, A_9, A_10, A_11);
			}
			
		}
		/// <summary>
		/// Eight-argument report used for traps and notification nodes; ignored when ig is null.
		/// </summary>
		internal void a(System.String A_0, int A_1, System.String A_2, System.String A_3, System.String A_4, System.String A_5, System.String A_6, System.String A_7)
		{
			if( ig != null )
			{
				ig.a(A_0, A_1, A_2, A_3, A_4, A_5, A_6, A_7);
			}
			
		}
		/// <summary>
		/// Reports an error code and message instead of throwing, and callers carry on after it
		/// returns; without ig the report is lost.
		/// </summary>
		public override void a3(int A_0, System.String A_1)
		{

			if( ig != null )
			{
				ig.a(A_0, A_1);
			}
		}
	}
	
}
