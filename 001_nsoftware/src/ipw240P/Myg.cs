/*
 * Implements an OData client over HTTP. It builds request URLs from a service root, resource path,
 * raw query and system query options, sends them through the inherited MNJ request members, and
 * parses each response into either a list of entries or a metadata schema of entity sets, entity
 * types and complex types. Each parse that builds entries replaces the entry list and selects
 * entry 0. From then on, the selection indexes for entry, entity set, property, complex type,
 * complex field and navigation property decide what the accessors return, and the update and
 * delete calls use that entry's path and etag. activeODataVersion starts at auto and can be
 * changed by response version headers; it chooses the Accept header, the version headers and
 * whether request bodies are JSON or Atom XML. Events are forwarded to the owner only when the
 * parent passed to the constructor is an Mcz.
 */
using System;
using System.Globalization;
using System.IO;

namespace ipw240P
{
	#pragma warning disable CS0660 // Type defines operator == or operator != but does not override Object.Equals(object o)
	#pragma warning disable CS0661 // Type defines operator == or operator != but does not override Object.GetHashCode()
	#pragma warning disable CS0693 // The type parameter name shadows another parameter; outer variable is accessible using the parent name
	#pragma warning disable CS0693 // The type parameter name shadows another parameter; outer variable is accessible using the parent name
	#pragma warning disable CS0642 // Possible mistaken empty statement
	#pragma warning disable CS3021 // CLS compliance checking will not be performed on X because it is compiled for Common Language Runtime (CLR)
	#pragma warning disable CS1591 // Missing XML comment for publicly visible type or member 'Type_or_Member'
	#pragma warning disable CS0067 // The field Name is never used
	/// <summary>
	/// The base header text is read through base.Wf and written through base.OM by the version and
	/// If-Match helpers. The OM and Wf overrides in this class only store and return otherHeaders,
	/// which SendRawRequest adds to the base headers for a single request.
	/// </summary>
	internal sealed class Myg : MNJ
	{
		/// <summary>
		/// Order matters. A check such as activeODataVersion &lt; VersionV4 is true only for V2 and
		/// V3, because VersionAuto has a higher value than VersionV4.
		/// </summary>
		private const int VersionV2 = 0;
		private const int VersionV3 = 1;
		private const int VersionV4 = 2;
		private const int VersionAuto = 3;

		/// <summary>
		/// requestFormat starts as FormatJson and is set through the "RequestFormat" property
		/// without any range check.
		/// </summary>
		private const int FormatJson = 0;
		private const int FormatAtom = 1;

		/// <summary>
		/// These codes go to SL through SendRawRequest. MERGE and unrecognised verbs reuse one of
		/// them while the verb text itself is passed to It.
		/// </summary>
		private const int MethodGet = 1;
		private const int MethodPost = 2;
		private const int MethodHead = 3;
		private const int MethodPut = 5;
		private const int MethodDelete = 6;

		/// <summary>
		/// These are node type values as returned by jsonParser.ON(). ParseJson uses the array
		/// value, and A uses the string value as the default type of a PATCH field.
		/// </summary>
		private const int JsonTypeArray = 1;
		private const int JsonTypeString = 2;

		/// <summary>
		/// Transfer events are forwarded only for this direction; calls with any other direction
		/// are dropped.
		/// </summary>
		private const int TransferDirection = 1;
		/// <summary>
		/// Every Reset passes this value to base.Wp.
		/// </summary>
		private const int DefaultTimeoutSeconds = 60;

		// Private fields
		private MIy		xmlParser;
		private Moc jsonParser;
		/// <summary>
		/// Stays null unless the parent is an Mcz, and each event method below does nothing while
		/// it is null.
		/// </summary>
		private Mcz			owner = null;

		/// <summary>
		/// An empty string means the value is unset. XH treats it as absent, so AppendPath and
		/// AppendQuery leave it out of the URL.
		/// </summary>
		private string		serviceRootUri = "", resourcePath = "", query = "", filter = "", orderBy = "", selectFields = "", skip = "", top = "", skipToken = "";
		/// <summary>
		/// The setters check these indexes, but the accessors still bound-check them on every read
		/// and return null or 0 when out of range, because the schema lists can be replaced
		/// underneath them.
		/// </summary>
		private int			entitySetIndex = 0, propertyIndex = 0, complexFieldIndex = 0, navPropertyIndex = 0, complexTypeIndex = 0;
		private MQJ		feedInfo = new MQJ();
		/// <summary>
		/// entryIndex may point past the end of entries, for example after a parse with no entries.
		/// CurrentEntry then returns emptyEntry.
		/// </summary>
		private int			entryIndex = 0;
		private eaa		entries = new eaa();
		/// <summary>
		/// Only SetNameAndEmailFormat enforces the range 0 to 2, and it is reached only through the
		/// "NameAndEmailFormat" property.
		/// </summary>
		private int			nameAndEmailFormat = 0;
		private eaa		entitySets = new eaa();
		private eaa		entityTypes = new eaa();
		private eaa		complexTypes = new eaa();
		/// <summary>
		/// CurrentEntry returns this object whenever entryIndex is out of range, so entry setters
		/// called on an empty list write here instead of failing. d(-1) and Reset replace it with a
		/// new object.
		/// </summary>
		private MPM		emptyEntry = new MPM();
		/// <summary>
		/// Filled from a feed's count element, and set to 0 when that text does not parse.
		/// </summary>
		private int			entryCount = 0;
		private string		otherHeaders = "";

		/// <summary>
		/// odataVersion holds what Si last set. activeODataVersion starts equal to it but can be
		/// changed by UpdateODataVersion from response headers, and that active value drives every
		/// request.
		/// </summary>
		private int			odataVersion = VersionAuto, activeODataVersion = VersionAuto, requestFormat = FormatJson;
		private bool		encodeResourcePath = true;

		// Constructor
		public Myg(object parent, object context) : base(parent, context)
		{
			// Any other parent type leaves owner null, and all events are then silently dropped.
			if (parent is Mcz) { this.owner = (Mcz)parent; }
			
			xmlParser = new MIy(null, context);
			jsonParser = new Moc(null, context);

			// Reset calls LD and SS on both parsers, so the parsers must be created before this
			// line.
			Reset();
		}

		/// <summary>
		/// Disposes the two parsers this class created before handing over to the base disposal.
		/// </summary>
		public override void WE(bool disposing)
		{
			if (xmlParser != null) xmlParser.Dispose();
			if (jsonParser != null) jsonParser.Dispose();
			
			base.WE(disposing);
		}


		//////////
		// Custom Headers
		//////////
		public override void OM(string headers)
		{
			// The value is stored as returned by Moo.d. It reaches the wire only when
			// SendRawRequest appends it to the base headers during one call.
			otherHeaders = Moo.d(headers);
		}

		public override string Wf()
		{
			return otherHeaders;
		}

		//////////
		// Public properties
		//////////
		public bool h()
		{
			return encodeResourcePath;
		}

		public void V(bool value)
		{
			encodeResourcePath = value;
		}

		public void X(string value)
		{
			this.skipToken = value;
		}

		public string t()
		{
			return this.skipToken;
		}

		public MQJ Y()
		{
			return feedInfo;
		}

		public void k(MQJ value)
		{
			feedInfo = value;
		}

		/// <summary>
		/// Reads through CurrentEntry, so with no valid selection it reads from emptyEntry.
		/// </summary>
		public string g()
		{
			return CurrentEntry().CZ();
		}

		public void q(string value)
		{
			CurrentEntry().k(value);
		}

		/// <summary>
		/// Passes the current nameAndEmailFormat (0 to 2) to the entry, so the same entry can give
		/// different text after that property changes.
		/// </summary>
		public string i()
		{
			return CurrentEntry().V(nameAndEmailFormat);
		}

		public void P(string value)
		{
			CurrentEntry().g(nameAndEmailFormat, value);
		}

		public int m()
		{
			return entries.Count;
		}

		public string s()
		{
			return CurrentEntry().h();
		}

		public void n(string value)
		{
			CurrentEntry().e(value);
		}

		public int b()
		{
			return entryIndex;
		}

		/// <summary>
		/// -1 is a special value that empties the list and replaces emptyEntry. For example, with 3
		/// entries d(2) selects the last entry, while d(3) or d(-2) throws 432.
		/// </summary>
		public void d(int index)
		{
			if (index == -1)
			{
				entryIndex = 0; entries.Clear(); emptyEntry = new MPM();
			}
			else
			{
				if ((index < 0) || (index >= this.m()))
					 throw new euS(432, "Invalid index (out of bounds).");

				SelectEntry(index);
			}
		}

		private void SelectEntry(int index)
		{
			// The selected entry's path replaces resourcePath, so later YN, YV, Yx and A calls
			// target that entry.
			entryIndex = index; resourcePath = CurrentEntry().b();
		}

		private MPM CurrentEntry()
		{
			// Also returns emptyEntry when the list is empty, because index 0 is then not below
			// m().
			if ((entryIndex < 0) || (entryIndex >= this.m())) return emptyEntry; else return (MPM)entries[entryIndex];
		}

		public eaa V()
		{
			return CurrentEntry().c();
		}

		public eaa e()
		{
			return CurrentEntry().w();
		}

		public string th()
		{
			// This cast, and the one in tg, needs the entry object to be an MQd; otherwise the
			// runtime throws InvalidCastException.
			return ((MQd)CurrentEntry()).q();
		}

		public void i(string value)
		{
			CurrentEntry().Y(value);
		}

		public string tt()
		{
			return CurrentEntry().TU();
		}

		public void b(string value)
		{
			CurrentEntry().l(value);
		}

		public string tY()
		{
			return CurrentEntry().CL();
		}

		public void z(string value)
		{
			CurrentEntry().P(value);
		}

		public string tg()
		{
			return ((MQd)CurrentEntry()).X();
		}

		public string ti()
		{
			return CurrentEntry().Tj();
		}

		public void SV(string value)
		{
			CurrentEntry().WN(value);
		}

		public string tm()
		{
			return query;
		}

		public void SX(string value)
		{
			query = value;
		}

		public string ts() { return this.filter; }
		public void Sk(string value) { filter = value; }
		public string tK() { return this.orderBy; }
		public void Sq(string value) { orderBy = value; }
		public string tQ() { return selectFields; }
		public void SP(string value) { selectFields = value; }
		public string tb() { return skip; }
		public void Sn(string value) { skip = value; }
		public string tN() { return top; }
		public void Sd(string value) { top = value; }
		
		public string tx()
		{
			return resourcePath;
		}

		public void Sc(string value)
		{
			resourcePath = value;
		}

		public int tR()
		{
			return odataVersion;
		}

		public void Si(int value)
		{
			// Setting the version also resets the active version, so any version picked up from
			// earlier response headers is dropped.
			odataVersion = value; activeODataVersion = value;
		}

		public MPQ tf()
		{
			// Returns null when no entity set is selected, because tV() is then 0 and every index
			// is out of range.
			if ((navPropertyIndex < 0) || (navPropertyIndex >= tV())) return null; else return (MPQ)CurrentEntityType().SH()[navPropertyIndex];
		}

		public int tV()
		{
			Myz entityType = CurrentEntityType(); if (entityType == null) return 0; else return entityType.SH().Count;
		}

		public int ta()
		{
			return navPropertyIndex;
		}

		public void Sb(int index)
		{
			if ((index < 0) || (index >= tV()))
				 throw new euS(432, "Invalid index (out of bounds).");

			SetNavPropertyIndex(index);
		}

		private void SetNavPropertyIndex(int index)
		{
			navPropertyIndex = index;
		}

		public MPB tL()
		{
			if ((entitySetIndex < 0) || (entitySetIndex >= tD())) return null; else return (MPB)entitySets[entitySetIndex];
		}

		private Myz CurrentEntityType()
		{
			MPB entitySet = tL(); if (entitySet == null) return null;
			// The entity set's type is matched against Namespace.Name of each entity type. A
			// missing type throws 903, so every accessor that goes through CurrentEntityType can
			// throw when the schema is inconsistent.
			int typeIndex = FindByName(entityTypes, entitySet.Sv(), true); if (typeIndex < 0) throw new euS(903, "Cannot find entity type: " + entitySet.Sv() + ".");
			return (Myz)entityTypes[typeIndex];
		}

		public int tD()
		{
			return entitySets.Count;
		}

		public int te()
		{
			return entitySetIndex;
		}

		public void XV(int index)
		{
			if ((index < 0) || (index >= tD()))
				 throw new euS(432, "Invalid index (out of bounds).");

			SelectEntitySet(index);
		}

		private void SelectEntitySet(int index)
		{
			// entitySetIndex must be set before SelectProperty runs, because SelectProperty
			// bounds-checks against the new set's property count through tp().
			entitySetIndex = index;
			SelectProperty(0);
			Myz entityType = CurrentEntityType();
			if (entityType != null)
			{
				for (int position = 0; position < entityType.R().Count; position++)
				{
					MPN property = (MPN)CurrentEntityType().R()[position];
					// Fires one property event per property of the newly selected type, in schema
					// order.
					n(property.X(), property.V(), property.e());
				}
			}
			SetNavPropertyIndex(0);
		}

		public string[] tC()
		{
			Myz entityType = CurrentEntityType(); if (entityType == null) return null; else return entityType.Sv();
		}

		public MPN tO()
		{
			if ((propertyIndex < 0) || (propertyIndex >= tp())) return null; else return (MPN)CurrentEntityType().R()[propertyIndex];
		}

		public int tp()
		{
			Myz entityType = CurrentEntityType(); if (entityType == null) return 0; else return entityType.R().Count;
		}

		public int tj()
		{
			return propertyIndex;
		}

		public void XX(int index)
		{
			if ((index < 0) || (index >= tp()))
				 throw new euS(432, "Invalid index (out of bounds).");

			SelectProperty(index);
		}

		private void SelectProperty(int index)
		{
			// When the index is out of range, which includes any index on a type with no
			// properties, propertyIndex drops to 0 and complexTypeIndex keeps its old value.
			if ((index < 0) || (index >= tp())) { propertyIndex = 0; }
			else
			{
				// The property's type is looked up among the complex types by qualified name. When
				// the property is not complex, the result is -1, tU() returns null and Yh()
				// returns 0.
				propertyIndex = index; complexTypeIndex = FindByName(complexTypes, tO().V(), true); SetComplexFieldIndex(0);
			}
		}

		public MyL tU()
		{
			if ((complexTypeIndex < 0) || (complexTypeIndex >= complexTypes.Count)) return null; else return (MyL)complexTypes[complexTypeIndex];
		}

		public MPN tZ()
		{
			MyL complexType = tU(); if (complexType == null) return null;
			if ((complexFieldIndex < 0) || (complexFieldIndex >= complexType.R().Count)) return null; else return (MPN)complexType.R()[complexFieldIndex];
		}

		public int Yh()
		{
			MyL complexType = tU(); if (complexType == null) return 0; else return complexType.R().Count;
		}

		public int Yt()
		{
			return complexFieldIndex;
		}

		public void XL(int index)
		{
			if ((index < 0) || (index >= Yh()))
				 throw new euS(432, "Invalid index (out of bounds).");

			SetComplexFieldIndex(index);
		}

		private void SetComplexFieldIndex(int index)
		{
			complexFieldIndex = index;
		}

		public string YY()
		{
			return serviceRootUri;
		}

		public void Xj(string value)
		{
			serviceRootUri = value;
		}

		private int GetNameAndEmailFormat()
		{
			return nameAndEmailFormat;
		}

		private void SetNameAndEmailFormat(int value)
		{
			// Values outside 0 to 2 are rejected with 905 and the old value is kept.
			if (value < 0 || value > 2) throw new euS(905, "NameAndEmailFormat must be between 0 and 2.");
			nameAndEmailFormat = value;
		}

		/// <summary>
		/// Returns the object to its initial state. It clears the schema, selections, extra
		/// headers, feed info, entries and both parsers, then puts both version fields back to auto
		/// through Si before the base reset and the timeout.
		/// </summary>
		private void Reset()
		{
			entitySets.Clear();
			entityTypes.Clear();
			complexTypes.Clear();

			entitySetIndex = 0;
			propertyIndex = 0;
			complexFieldIndex = 0;
			navPropertyIndex = 0;
			complexTypeIndex = 0;
			
			otherHeaders = "";

			feedInfo = new MQJ(); 
			
			emptyEntry = new MPM();
			entryIndex = 0;
			entries.Clear();

			xmlParser.LD();

			jsonParser.SS();

			entryCount = 0;

			encodeResourcePath = true;

			Si(VersionAuto);
			
			base.Wx();
			base.Wp(DefaultTimeoutSeconds);
		}

		/// <summary>
		/// Null and empty are both treated as absent across this class.
		/// </summary>
		internal static bool XH(string value)
		{
			return (value == null || value.Length <= 0);
		}

		/// <summary>
		/// Compares case-insensitively with invariant rules. It returns false when either side is
		/// null or empty, so two empty strings do not match.
		/// </summary>
		internal static bool k(string first, string second)
		{
			if (XH(first) || XH(second)) { return false; }

			return (first.ToLower(CultureInfo.InvariantCulture).Equals(second.ToLower(CultureInfo.InvariantCulture)));
		}

		/// <summary>
		/// Example: url "root" and path "People" give "root/People", and url "root/" gives the same
		/// result without a doubled slash. An empty path returns url unchanged, and an empty url
		/// returns path without encoding it.
		/// </summary>
		private string AppendPath(string url, string path, bool encode)
		{
			if (XH(path)) return url; else if (XH(url)) return path;

			if (encode) { path = CC(path, false); }

			return url + (url.EndsWith("/", StringComparison.Ordinal) ? "" : "/") + path;
		}

		private string AppendQuery(string url, string parameter)
		{
			if (XH(parameter)) return url;

			// The first parameter gets "?" and later ones "&". Example: "root/People" plus
			// "$top=5" gives "root/People?$top=5", and then "$skip=10" gives
			// "root/People?$top=5&$skip=10". A resource path that already has "?" makes the first
			// parameter use "&".
			return url + (url.IndexOf("?", StringComparison.Ordinal) < 0 ? "?" : "&") + parameter;
		}

		private void SendRequest(int method, string url, string body)
		{
			// An empty or null body is sent as euP.xtg; anything else goes through xts.i.
			if (XH(body)) 
			{
				SendRawRequest(method, url, euP.xtg);
			}
			else
			{
				SendRawRequest(method, url, xts.i(body));
			}
		}

		private void SendRawRequest(int method, string url, byte[] body)
		{
			euS error = null;
			
			Im(1);

			WS(url);
			gp(body);
			

			// otherHeaders is added only for this call. base.OM is then called with an empty
			// string whether SL succeeded or threw, because its exception is caught first.
			if (Wf().Length > 0) base.OM(base.Wf() + Wf());
			// The error is held back so the response body can still be read and turned into a more
			// informative exception below.
			try { SL(method); }
			catch (euS ex) { error = ex; }
			base.OM("");

			byte[] response = JZ();
			string text = "";
			// A leading Utf8Bom prefix is skipped before decoding, so the parsers never see it.
			if (euL.b(response, Utf8Bom))
			{
				text = xts.X(response, Utf8Bom.Length, response.Length - Utf8Bom.Length);
			}
			else
			{
				text = xts.c(response);
			}

			if (error != null)
			{
				// The original exception is rethrown when the body is empty, or when the error
				// code is 151 and gB(Jt()) starts with "4". Example: code 151 with "404" rethrows;
				// code 151 with "500" and a body throws 902 carrying the body text.
				if (XH(text) || (error.b() == 151 && gB(Jt()).StartsWith("4", StringComparison.Ordinal)))
				 throw error; else throw new euS(902, text);
			}

			// An empty successful response leaves entries and schema untouched.
			if (XH(text))  return;

			// JSON is chosen only when Jw() is exactly "application/json" (ordinal,
			// case-sensitive). Every other value goes to the XML parser, including an unknown
			// root, which ParseXml then ignores.
			bool isJson = Jw().Equals("application/json");

			if (isJson)
			{
				// The raw Content-Type value is passed on so MPM.J can derive the metadata level
				// for each entry.
				MBS contentTypeHeader = MWg.m(viu, "Content-Type");
				string contentType = contentTypeHeader == null ? "" : contentTypeHeader.X();
				ParseJson(text, contentType);
			}
			else
			{
				ParseXml(text);
			}
		}

		private void ParseJson(string json, string contentType)
		{
			// The parser is reset and its two options are set before loading, so no state from an
			// earlier document or ReadJSONFile call leaks into this parse.
			jsonParser.SS();
			jsonParser.xB(true);
			jsonParser.xN(true);

			jsonParser.xr(json);
			jsonParser.xH("/");
			int metadataLevel = MPM.J(contentType);
			// Only a document with @odata.context is read as data. Without it, only an error
			// object is handled, and any other JSON leaves entries unchanged.
			if (jsonParser.xG("/json/@odata.context"))
			{
				string context = jsonParser.OT();
				if (jsonParser.xG("/json/value"))
				{
					// entries is cleared only when value is an array. A non-array value leaves the
					// old entries in place, yet SelectEntry(0) below still runs.
					if (jsonParser.ON() == JsonTypeArray)
					{
						entries.Clear();
						// Top-level members are visited with one-based indexes until xG fails.
						// "value" supplies entries, "@odata.nextLink" supplies the skip token, and
						// every other member is ignored.
						for (int memberIndex = 1; jsonParser.xG("/json/[" + memberIndex + "]"); memberIndex++)
						{
							string memberName = jsonParser.OB();
							if (k("value", memberName))
							{
								int itemIndex = 1;
								string itemPath = "[1]";
								// The first item is found with "[1]" and later ones relative to it
								// with "../[n]". entries was cleared above, so for the first value
								// member entries.Count + 1 equals itemIndex; for example, the
								// third item is stored under "/json/value/[3]/".
								while (jsonParser.xG(itemPath))
								{
									// The stored path uses entries.Count + 1 and FindEntry reads
									// JSON indexes as one-based. The two agree only through the
									// offsets in FindEntry and GetRelativeXPath, so keep them in
									// step.
									MPM entry = new MPM(jsonParser.vrg, itemIndex, jsonParser.OC(), "/json/value/[" + (entries.Count + 1) + "]/", metadataLevel, context, resourcePath);
									entries.Add(entry);
									FireEntryFor(entry);
									itemIndex++;
									itemPath = "../[" + itemIndex + "]";
								}
							}
							else if (k("@odata.nextLink", memberName))
							{
								string nextLink = jsonParser.OT();
								
								// The offset moves past "$skiptoken=", 11 characters, and Sy is
								// called up to the end of the link. If the marker is absent, the
								// old skipToken is kept.
								int tokenStart = nextLink.IndexOf("$skiptoken=", StringComparison.Ordinal);
								if (tokenStart >= 0)
								{
									tokenStart += "$skiptoken=".Length;
									skipToken = euT.Sy(nextLink, tokenStart, nextLink.Length);
								}
							}
						}
					}
					// resourcePath is also replaced by the first entry's path. When no entries
					// were parsed, it takes emptyEntry's path.
					SelectEntry(0);
				}
				else
				{
					// A single entity becomes the only entry, rooted at "/json/". The etag is
					// taken from @odata.etag when that value is non-empty.
					entries.Clear(); jsonParser.xH("/json"); MPM entry = new MPM(jsonParser.Q, 1, jsonParser.OC(), "/json/", metadataLevel, context, resourcePath);
					if (jsonParser.xG("/json/@odata.etag"))
					{
						string etag = jsonParser.OT(); if (!XH(etag)) entry.e(etag);
					}
					entries.Add(entry); FireEntryFor(entry); SelectEntry(0);
				}
			}
			else if (jsonParser.xG("/json/error"))
			{
				string message = "";
				if (jsonParser.xG("/json/error/code"))
				{
					message += "Code: " + jsonParser.OT();
				}
				if (jsonParser.xG("/json/error/message"))
				{
					if (!XH(jsonParser.OT()))
					{
						if (!XH(message)) message += ", ";
						message += "Message: " + jsonParser.OT();
					}
				}
				throw new euS(902, message);
			}
		}

		private void ParseXml(string xml)
		{
			// The root element's name, compared case-insensitively, picks one of four branches.
			// Any other root leaves entries and schema unchanged.
			xmlParser.LD();
			xmlParser.HB(false);
			xmlParser.GB(true);

			xmlParser.vH(xml);
			xmlParser.GC("/");
			string rootName = xmlParser.Wm();
			
			if (k(rootName, "edmx"))
			{
				ParseSchema();
			}
			else if (k(rootName, "feed"))
			{
				entries.Clear();
				xmlParser.GC("/feed");
				feedInfo.o(xmlParser.xbx);
				MIB node = xmlParser.xbx.e();
				int position = 0;
				// position counts every child of the feed, not only entries. For example, with
				// children title, id, entry, entry, the entries get positions 2 and 3, while their
				// paths use entry[1] and entry[2].
				for (; node != null; node = node.l())
				{
					if (k("entry", node.A()))
					{
						MPM entry = new MPM(node, xmlParser.xbx, position, "", "/feed/entry[" + (entries.Count + 1) + "]");
						entries.Add(entry);
						FireEntryFor(entry);
					}
					else if (k("link", node.A()) && node.X("rel", "next"))
					{
						// Only the first href attribute of a next link is read. A link without
						// "$skiptoken=" leaves skipToken unchanged.
						for (int attrIndex = 0; attrIndex < node.xbe.Count; attrIndex++)
						{
							MIu attribute = (MIu)node.xbe[attrIndex];
							if (k(attribute.V(), "href"))
							{
								string href = attribute.q();
								int tokenStart = href.IndexOf("$skiptoken=", StringComparison.Ordinal);
								if (tokenStart >= 0)
								{
									tokenStart += "$skiptoken=".Length;
									skipToken = euT.Sy(href, tokenStart, href.Length);
								}
								break;
							}
						}
					}
					else if (k("count", node.A()))
					{
						// A count text that fails to parse sets entryCount to 0 instead of
						// stopping the feed parse.
						try
						{
							entryCount = euT.Cm(xmlParser.Wc());
						} catch (Exception) { entryCount = 0;}
					}
					position++;
				}
				SelectEntry(0);
			}
			else if (k(rootName, "entry"))
			{
				entries.Clear();
				xmlParser.GC("/entry");
				MPM entry = new MPM(xmlParser.xbx, xmlParser.xbx, 0, "", "/entry");
                // The element's etag attribute takes priority, and the ETag response header is
                // used only when that attribute is empty.
                string etag = xmlParser.HO("etag");
                if (XH(etag)) etag = GetETagHeader();
				if (!XH(etag)) entry.e(etag);
				entries.Add(entry);

				FireEntryFor(entry);
				SelectEntry(0);
			}
			else if (k(rootName, "error"))
			{
				string message = "";
				if (xmlParser.GQ("/error/code"))
				{
					if (!XH(xmlParser.Wc())) message += "Code: " + xmlParser.Wc();
				}
				if (xmlParser.GQ("/error/message"))
				{
					if (!XH(xmlParser.Wc()))
					{
						if (!XH(message)) message += ", ";
						message += "Message: " + xmlParser.Wc();
					}
				}
				
				throw new euS(902, message);
			}
		}

		/// <summary>
		/// Scans the response headers in viu case-insensitively and returns the first ETag value,
		/// or "" when there is none.
		/// </summary>
		private string GetETagHeader()
		{
			for (int headerIndex = 0; headerIndex < viu.Count; headerIndex++)
			{
				MBS header = (MBS)viu[headerIndex];
				if (k(header.V(), "etag"))
				{
					return header.X();
				}
			}
			return "";
		}

		private static int DetectSchemaVersion(string namespaceUri, string version)
		{
			// Version 4 is chosen only when the namespace equals the v4 EDMX namespace and Version
			// is exactly "4.0". Every other combination, including a version 2 service, is handled
			// as V3.
			if (namespaceUri.Equals("http://docs.oasis-open.org/odata/ns/edmx") && version.Equals("4.0")) return VersionV4; else return VersionV3;
		}

		/// <summary>
		/// Rebuilds all schema lists from the metadata document and resets every selection index
		/// before the walk.
		/// </summary>
		private void ParseSchema()
		{
			entitySets.Clear();
			entityTypes.Clear();
			complexTypes.Clear();

			eaa associations = new eaa();

			complexFieldIndex = navPropertyIndex = complexTypeIndex = propertyIndex = entitySetIndex = 0;

			xmlParser.GC("/Edmx");

			int version = DetectSchemaVersion(xmlParser.WV(), xmlParser.HO("Version"));

			xmlParser.GC("/Edmx/DataServices");
			// Schemas and their children are addressed with one-based indexes. The child count is
			// read once per schema, before the children are visited.
			for (int schemaIndex = 1; xmlParser.GT("/Edmx/DataServices/Schema[" + schemaIndex + "]"); schemaIndex++)
			{
				string schemaNamespace = xmlParser.HO("Namespace");
				for (int childCount = xmlParser.Wi(), childIndex = 1; childIndex <= childCount; childIndex++)
				{
					string childPath = "/Edmx/DataServices/Schema[" + schemaIndex + "]/[" + childIndex + "]";
					xmlParser.GC(childPath);
					if (k(xmlParser.Wm(), "EntityContainer"))
					{
						// Every EntitySet in the container is added in order, and an entity event
						// is fired with each set's name as it is read.
						for (int setIndex = 1; xmlParser.GT(childPath + "/EntitySet[" + setIndex + "]"); setIndex++)
						{
							MPB entitySet = new MPB(schemaNamespace, xmlParser, version);
							Xc(entitySet.X());
							entitySets.Add(entitySet);
						}
					}
					else if (k(xmlParser.Wm(), "EntityType"))
					{
						entityTypes.Add(new Myz(schemaNamespace, xmlParser, version));
					}
					else if (k(xmlParser.Wm(), "ComplexType"))
					{
						complexTypes.Add(new MyL(schemaNamespace, xmlParser, version));
					}
					else if (version < VersionV4 && k(xmlParser.Wm(), "Association"))
					{
						associations.Add(new MPJ(schemaNamespace, xmlParser));
					}
				}
			}

			// Each navigation property is resolved through its association's from role and to
			// role, and a missing association or role throws 903. A nonzero m() on either role is
			// passed to navProperty.X. The to-role call comes last, so its value is kept when both
			// are nonzero.
			if (version < VersionV4)
			{
				for (int typeIndex = 0; typeIndex < entityTypes.Count; typeIndex++)
				{
					Myz entityType = (Myz)entityTypes[typeIndex];
					for (int navIndex = 0; navIndex < entityType.SH().Count; navIndex++)
					{
						MPQ navProperty = (MPQ)entityType.SH()[navIndex];
						int associationIndex = FindByName(associations, navProperty.kw(), true);
						if (associationIndex < 0) throw new euS(903, "Cannot find relationship: " + navProperty.kw() + ".");

						MPJ association = (MPJ)associations[associationIndex];
						((MPo)navProperty).k(association.h());
						navProperty.e(association.m());
						MPd fromRole = association.V(navProperty.k());
						if (fromRole == null) throw new euS(903, "Cannot find from role: " + navProperty.k() + ".");
						navProperty.b(fromRole.h());
						navProperty.J(fromRole.X());
						navProperty.w(fromRole.Y());
						navProperty.V(((MPo)fromRole).m());
						if (fromRole.m() != 0) navProperty.X(fromRole.m());

						MPd toRole = association.V(navProperty.A());
						if (toRole == null) throw new euS(903, "Cannot find to role: " + navProperty.A() + ".");
						navProperty.m(toRole.h());
						navProperty.k(toRole.X());
						navProperty.P(toRole.Y());
						navProperty.t(((MPo)toRole).m());
						if (toRole.m() != 0) navProperty.X(toRole.m());
					}
				}
			}

			// Selects the first entity set. With no entity sets tD() is 0, so XV throws 432 after
			// the lists have already been rebuilt.
			XV(0);
		}

		/// <summary>
		/// With qualified set, each item is compared as "b().X()", for example "NS.Person";
		/// otherwise only X() is compared. The first match wins, and an empty name returns -1.
		/// </summary>
		private int FindByName(eaa items, string name, bool qualified)
		{
			if (XH(name)) return -1;

			for (int itemIndex = 0; itemIndex < items.Count; itemIndex++)
			{
				MPo item = (MPo)items[itemIndex];
				if (k(name, (qualified ? item.b() + "." : "") + item.X()))
				{
					return itemIndex;
				}
			}
			return -1;
		}

		private MPM FindEntry(string xpath)
		{
			if (XH(xpath)) return null; else
			{
				// The lowercase copy is used only to find the entry. GetRelativeXPath still
				// receives the caller's original casing.
				xpath = xpath.ToLower(CultureInfo.InvariantCulture);
				bool isJson = false;
				
				int start = xpath.IndexOf("entry[", StringComparison.Ordinal);
				if (start < 0) { start = xpath.IndexOf("/json/value/[", StringComparison.Ordinal); isJson = true; } else { isJson = false; }
				
				if (start >= 0)
				{
					int end = xpath.IndexOf("]/", StringComparison.Ordinal); if (end == -1) return null;
					string indexText;
					// 13 and 6 are the lengths of "/json/value/[" and "entry[". Example:
					// "/feed/entry[3]/title" has "entry[" at 6 and "]/" at 13, so the text "3"
					// selects entries[2]. Likewise, "/json/value/[2]/name" selects entries[1].
					if (isJson) indexText = euT.Sy(xpath, start + 13, end); else indexText = euT.Sy(xpath, start + 6, end);
					int position = 0;
					// A non-numeric index returns null, as does an index outside 1 to m().
					try { position = int.Parse(indexText); } catch (Exception) { return null; }
					if (isJson && position > 0 && position <= m())
					{
						return (MPM)entries[position - 1];
					}
					else if (!isJson && position > 0 && position <= m())
					{
						return (MPM)entries[position - 1];
					}
 
					return null;
				}
				else if ((xpath.IndexOf("entry/", StringComparison.Ordinal) >= 0) || (xpath.IndexOf("json/", StringComparison.Ordinal) >= 0))
				{
					// A path without an index, such as "/entry/title", resolves to the first
					// entry, or to emptyEntry when the list is empty.
					if (m() > 0) return (MPM)entries[0]; else return emptyEntry;
				}
				else if ((xpath[0] == '/'))
				{
					return null;
				}
				else
				{
					// Any other absolute path returns null, while a relative path resolves against
					// the selected entry.
					return this.CurrentEntry();
				}
			}
		}

		private string GetRelativeXPath(string xpath, MPM entry)
		{
			if (XH(xpath)) return "";

			// The first branch applies only when the entry reports true from X(). Each branch
			// strips the leading entry or json part so the rest can be resolved inside the entry.
			if (entry != null && entry.X())
			{
				int position = xpath.IndexOf("entry[", StringComparison.Ordinal);
				if (position >= 0)
				{
					// The result starts just after the first "]/" that follows "entry[".
					return euT.JC(xpath, xpath.IndexOf("]/", position, StringComparison.Ordinal) + 2);
				}
				else if (xpath.IndexOf("entry/", StringComparison.Ordinal) >= 0)
				{
					// A fixed 6 characters, the length of "entry/", are removed. Likewise, 5
					// characters, the length of "json/", are removed in the json/ branch below.
					return euT.JC(xpath, 6);
				}
				else if (xpath.IndexOf("json/value/[", StringComparison.Ordinal) >= 0)
				{
					// The search for "]/" starts at offset 12, past the "json/value/[" prefix.
					position = xpath.IndexOf("]/", 12, StringComparison.Ordinal);
					if (position < 0) return ""; else return euT.JC(xpath, position + 2);
				}
				else if (xpath.IndexOf("json/", StringComparison.Ordinal) >= 0)
				{
					return euT.JC(xpath, 5);
				}
				else
				{
					return xpath;
				}
			}
			else
			{
				// For Atom entries, the path is cut to start at "content/properties/" when
				// present, otherwise at "properties/".
				int propertiesStart = xpath.IndexOf("properties/", StringComparison.Ordinal);
				if (propertiesStart >= 0)
				{
					if (xpath.IndexOf("content/properties/", StringComparison.Ordinal) >= 0)
					{
						propertiesStart = xpath.IndexOf("content/properties/", StringComparison.Ordinal);
					}
					return euT.JC(xpath, propertiesStart);
				}
				else
				{
					// A bare property name is prefixed with the properties path of the entry's
					// first property, and the result is resolved again. Example: "Name" with first
					// property path "a/content/properties/ID" becomes "a/content/properties/Name",
					// which returns "content/properties/Name".
					String propertyPath = null;
					if (entry != null && entry.w().Count != 0)
					{
						MPF firstProperty = (MPF)entry.w()[0];
						propertyPath = firstProperty.t();
					}
					if (propertyPath != null)
					{
						int prefixEnd = propertyPath.IndexOf("properties/", StringComparison.Ordinal);
						xpath = euT.Sy(propertyPath, 0, prefixEnd + 11) + xpath;
						return GetRelativeXPath(xpath, entry);
					}
					else
					{
						return "";
					}
				}
			}
		}

		/// <summary>
		/// Matches on prefix, so "4.0;NetFx" counts as 4.0. 1.0 and 2.0 both map to V2, and
		/// unrecognised text leaves the active version unchanged. Only activeODataVersion changes
		/// here; odataVersion keeps the configured value.
		/// </summary>
		private void UpdateODataVersion(string version)
		{
			if (!euT.JD(version))
			{
				int newVersion = activeODataVersion;
				if (version.StartsWith("4.0", StringComparison.Ordinal)) newVersion = VersionV4;
				else if (version.StartsWith("3.0", StringComparison.Ordinal)) newVersion = VersionV3;
				else if (version.StartsWith("2.0", StringComparison.Ordinal)) newVersion = VersionV2;
				else if (version.StartsWith("1.0", StringComparison.Ordinal)) newVersion = VersionV2;
				else if (euT.JJ(version, "auto")) newVersion = VersionAuto;

				if (newVersion != activeODataVersion)
				{
					this.BS(1, "Changing OData Version to " + version, "Info");
					activeODataVersion = newVersion;
				}
			}
		}

		/// <summary>
		/// V2 and V3 always ask for Atom. V4 with JSON asks for full metadata. Auto with JSON
		/// matches neither of the first two tests and falls through to the verbose JSON type.
		/// </summary>
		private void SetAcceptHeader()
		{
			if (activeODataVersion < VersionV4 || requestFormat == FormatAtom)
			{
				IL("application/atom+xml,application/atomsvc+xml,application/xml");
			}
			else if (activeODataVersion == VersionV4 && requestFormat == FormatJson)
			{
				IL("application/json;odata.metadata=full");
			}
			else if (requestFormat == FormatJson)
			{
				IL("application/json;odata=verbose");
			}
		}

		/// <summary>
		/// Auto falls into the default case and advertises both header families, so a server of
		/// either generation can answer.
		/// </summary>
		private void AddVersionHeaders()
		{
			switch (activeODataVersion)
			{
				case VersionV4:
					AddHeaderIfMissing("OData-MaxVersion", "4.0");
					break;

				case VersionV3:
					AddHeaderIfMissing("MinDataServiceVersion", "3.0");
					AddHeaderIfMissing("MaxDataServiceVersion", "3.0");
					break;
				
				case VersionV2:
					AddHeaderIfMissing("MinDataServiceVersion", "2.0");
					AddHeaderIfMissing("MaxDataServiceVersion", "2.0");
					break;
				
				default:
					AddHeaderIfMissing("OData-MaxVersion", "4.0");
					AddHeaderIfMissing("MaxDataServiceVersion", "3.0");
					break;
			}
		}

		/// <summary>
		/// Each header is added in front of the existing base headers and skipped when HasHeader
		/// already finds its name, so a caller's own value is kept.
		/// </summary>
		private void AddHeaderIfMissing(string name, string value)
		{
			if (!HasHeader(name))
			{
				string headers = name + ": "+value + "\r\n" + base.Wf();
				base.OM(headers);
			}
		}

		/// <summary>
		/// JSON request bodies are sent only for V4 with JSON format. Every other combination sends
		/// Atom XML.
		/// </summary>
		private bool UseJsonRequests()
		{
			return (activeODataVersion == VersionV4 && requestFormat == FormatJson); 
		}

		/// <summary>
		/// While the version is still auto, the metadata document is fetched first, and its
		/// response headers may set activeODataVersion before the body format is chosen. The POST
		/// goes to root, resourcePath and query, without the filter, order or paging options.
		/// </summary>
		public void YN()
		{
			if (activeODataVersion == VersionAuto)
			{
				YR();
			}

			MPM entry = CurrentEntry();
			string url = serviceRootUri;

			url = AppendPath(url, resourcePath, h());
			url = AppendQuery(url, query);

			SetAcceptHeader();
			AddVersionHeaders();

			if (UseJsonRequests())
			{
				go("application/json");
				SendRawRequest(MethodPost, url, entry.q());
			}
			else
			{
				go("application/atom+xml");
				SendRawRequest(MethodPost, url, entry.t(xmlParser.Ln(), false, activeODataVersion));
			}
		}

		/// <summary>
		/// The URL is sent exactly as given, without the service root. The verb is upper-cased, and
		/// an empty verb becomes GET. Example: "patch" keeps the MethodGet code and passes "PATCH"
		/// to It, while MERGE uses the MethodPut code.
		/// </summary>
		public void i(string method, string url, string body)
		{
			if (XH(method)) method = "GET";
			method = method.ToUpper(CultureInfo.InvariantCulture);

			int methodCode = MethodGet;
			bool customSet = false;
			if (k(method, "GET")) { methodCode = MethodGet; }
			else if (k(method, "DELETE")) { methodCode = MethodDelete; }
			else if (k(method, "HEAD")) { methodCode = MethodHead; }
			else if (k(method, "POST")) { methodCode = MethodPost; }
			else if (k(method, "PUT")) { methodCode = MethodPut; }
			else if (k(method, "MERGE")) { It(method); customSet = true; methodCode = MethodPut; }
			else { It(method); customSet = true; }

			try { SendRequest(methodCode, url, body); }
			finally
			{
				// The custom verb is cleared even when the request throws, so it cannot leak into
				// the next call.
				if (customSet) It("");
			}
		}

		/// <summary>
		/// Sends If-Match from the current entry's etag unless some If-Match is already present in
		/// the headers.
		/// </summary>
		public void Yx()
		{
			if (!XH(s()) && !HasHeader("If-Match"))
			{
				base.OM("If-Match:" + s() + "\r\n" + base.Wf());
			}

			string url = serviceRootUri;
			url = AppendPath(url, resourcePath, h());
			url = AppendQuery(url, query);
			
			SendRequest(MethodDelete, url, "");
			// The entry is removed locally only after the request succeeds. Example: with 3
			// entries and index 2, removal leaves 2 entries and d(1) selects the new last one.
			// Removing the only entry calls d(-1), which clears the list.
			if (entryIndex < entries.Count) entries.RemoveAt(entryIndex);
			if (entryIndex >= entries.Count) d(entries.Count - 1);
		}

		/// <summary>
		/// Searches case-insensitively for the name anywhere in the combined base and extra header
		/// text, so it can also match inside another header's name or value.
		/// </summary>
		private bool HasHeader(string name)
		{
			string headers = base.Wf() + otherHeaders;
			if (XH(headers)) return false;
			headers = headers.ToLower(CultureInfo.InvariantCulture);
			return (headers.IndexOf(name.ToLower(CultureInfo.InvariantCulture), StringComparison.Ordinal) >= 0);
		}

		/// <summary>
		/// The entry is resolved first and the path relative to it second. Either step failing
		/// gives error 207.
		/// </summary>
		public string XM(string xpath)
		{
			MPM entry = FindEntry(xpath);
			string relativePath = GetRelativeXPath(xpath, entry);

			if (entry != null && !XH(relativePath))
			{
				return entry.WM(relativePath);
			}
			else throw new euS(207, "Invalid xPath, please check if xPath is correct.");
		}

		public void X(string xpath, string value)
		{
			MPM entry = FindEntry(xpath);
			string relativePath = GetRelativeXPath(xpath, entry);

			if (entry != null && !XH(relativePath))
			{
				entry.QN(relativePath, value);
			}
			else throw new euS(207, "Invalid xPath, please check if xPath is correct.");
		}

		/// <summary>
		/// "$metadata" is added unless the URL already contains it. SendRawRequest parses the
		/// response, and an edmx root rebuilds the schema through ParseSchema.
		/// </summary>
		public void YR()
		{
			if (XH(serviceRootUri)) throw new euS(901, "The ServiceRootURI must be set before get schema.");

			String url = serviceRootUri;
			if (url.IndexOf("$metadata", StringComparison.Ordinal) < 0)
			{
				url = AppendPath(url, "$metadata", false);
			}

			SendRequest(MethodGet, url, "");
		}

		/// <summary>
		/// After the raw query, the options are added in a fixed order: filter, orderby, select,
		/// skip, top, then skiptoken. Each value is passed through CC and any empty one is skipped.
		/// </summary>
		public void Yf()
		{
			if (XH(serviceRootUri)) throw new euS(901, "The ServiceRootURI must be set before do action.");

			String url = serviceRootUri;
			url = AppendPath(url, resourcePath, h());
			url = AppendQuery(url, query);

			if (!XH(filter))
			{
				url = AppendQuery(url, "$filter=" + CC(filter, true));
			}
			if (!XH(orderBy))
			{
				url = AppendQuery(url, "$orderby=" + CC(orderBy, true));
			}
			if (!XH(selectFields))
			{
				url = AppendQuery(url, "$select=" + CC(selectFields, true));
			}
			if (!XH(skip))
			{
				url = AppendQuery(url, "$skip=" + CC(skip, true));
			}
			if (!XH(top))
			{
				url = AppendQuery(url, "$top=" + CC(top, true));
			}
			if (!XH(skipToken))
			{
				url = AppendQuery(url, "$skiptoken=" + CC(skipToken, true));
			}			

			SetAcceptHeader();
			AddVersionHeaders();

			SendRequest(MethodGet, url, "");
		}

		public override void TC()
		{
			Reset();
		}

		public void XW(string name)
		{
			// Entity sets are matched by their unqualified name only.
			int setIndex = FindByName(entitySets, name, false);
			if (setIndex < 0) throw new euS(432, "Could not find schema entity: " + name + ".");
			XV(setIndex);
		}

		public void Xn(string name)
		{
			Myz entityType = CurrentEntityType();
			if (entityType == null) throw new euS(432, "Could not find schema property: " + name + ".");

			int foundIndex = FindByName(entityType.R(), name, false);
			if (foundIndex < 0) throw new euS(432, "Could not find schema property: " + name + ".");

			XX(foundIndex);
		}

		public void XG(string name)
		{
			int typeIndex = FindByName(complexTypes, name, false);
			if (typeIndex < 0) throw new euS(432, "Could not find schema complex type: " + name + ".");

			// complexTypeIndex is set directly, without going through a property. XL(0) then
			// throws 432 if the chosen type has no fields.
			complexTypeIndex = typeIndex;
			XL(0);
		}

		/// <summary>
		/// Replaces the whole entry with PUT. Unlike YN and A, it does not fetch metadata first
		/// while the version is auto.
		/// </summary>
		public void YV()
		{
			MPM entry = CurrentEntry();

			if (!XH(s()) && !HasHeader("If-Match"))
			{
				base.OM("If-Match:" + s() + "\r\n" + base.Wf());
			}

			string url = serviceRootUri;
			url = AppendPath(url, resourcePath, h());
			url = AppendQuery(url, query);

			SetAcceptHeader();
			AddVersionHeaders();

			if (UseJsonRequests())
			{
				go("application/json");
				SendRawRequest(MethodPut, url, entry.q());
			}
			else
			{
				go("application/atom+xml");
				SendRawRequest(MethodPut, url, entry.t(xmlParser.Ln(), false, activeODataVersion));
			}
		}

		/// <summary>
		/// Updates a single field on the server, then applies the same value locally and stores the
		/// etag from the ETag response header.
		/// </summary>
		public void A(string xpath, string value)
		{
			byte[] body;
			bool updateLocal = true;
			string customMethod = "";
			if (activeODataVersion == VersionAuto)
			{
				YR();
			}
			if (UseJsonRequests())
			{
				int valueType;
				
				// When the path is not found in the last parsed JSON, the value is sent as a
				// string and the local copy is left unchanged.
				if (jsonParser.xG(xpath))
				{
					valueType = jsonParser.ON();
				}
				else
				{
					valueType = JsonTypeString;
					updateLocal = false;
				}

				string typeName = tY();
				// A type name is given a leading "#" when it lacks one, for example "NS.Person"
				// becomes "#NS.Person", and it is sent as @odata.type before the field.
				if (!euT.JD(typeName)) if (typeName[0] != '#') typeName = "#" + typeName;
				eaa fields = new eaa();
				if (!euT.JD(typeName))
				{
					fields.Add(new MPu("@odata.type", typeName, JsonTypeString));
				}
				fields.Add(new MPu(xpath, value, valueType));
				MPe jsonWriter = new MPe();
				body = jsonWriter.V(fields);
				customMethod = "PATCH";
				go("application/json");
			}
			else
			{
				// The XML body wraps the new value in a copy of the current element, carrying
				// every namespace declaration the parser knows and the element's own attributes.
				xmlParser.GC(xpath);

				MIB element = xmlParser.L;
				MIT xmlWriter = new MIT(null, xtx);
				xmlWriter.e(" "); xmlWriter.q("1.0", true, true);

				xmlWriter.g(element.A(), element.g());
				for (int nsIndex = 0; nsIndex < xmlParser.Ln().Count; nsIndex++)
				{
					MIr xmlNamespace = (MIr)xmlParser.Ln()[nsIndex];
					string attributeName = "xmlns";
					if (!XH(xmlNamespace.X())) { attributeName += ":" + xmlNamespace.X(); }
					xmlWriter.u(attributeName, "", xmlNamespace.V());
				}
				for (int attrIndex = 0; attrIndex < element.xbe.Count; attrIndex++)
				{
					MIu attribute = (MIu)element.xbe[attrIndex];
					string attributeName = attribute.k();
					if (!XH(attributeName)) attributeName += ":";
					attributeName += attribute.V();
					xmlWriter.u(attributeName, attribute.X(), attribute.q());
				}

				xmlWriter.g(value);
				xmlWriter.n(); body = xmlWriter.s();
				go("application/xml");
			}

			if (!XH(s()) && !HasHeader("If-Match"))
			{
				base.OM("If-Match:" + s() + "\r\n" + base.Wf());
			}

			String url = serviceRootUri;
			url = AppendPath(url, resourcePath, h());
			url = AppendQuery(url, query);

			// JSON updates pass PATCH to It around a MethodPut request, and the finally block
			// clears it even when the send throws.
			if (!euT.JD(customMethod)) It(customMethod);
			try { SendRawRequest(MethodPut, url, body); }
			finally
			{
				if (!euT.JD(customMethod)) It("");
			}

			if (updateLocal) X(xpath, value);
			
			string etag = GetETagHeader();
			if (!XH(etag)) n(etag);
		}

		public bool Xd(string xpath)
		{
			return xmlParser.Hf(xpath);
		}

		protected internal override string WB(euk property)
		{
			// property.h() true means a read and false means a write. "TransferredHeaders" returns
			// wb() only on read.
			if (property.P("TransferredHeaders"))
			{
				if (property.h()) return wb();
			}
			else if ((property.P("ReadFile") || property.P("ReadJSONFile")) && !property.h())
			{
				euL buffer = new euL();

				eax stream = null;
				try
				{
					// The file is read in 16384-byte chunks until Br returns 0. Only an
					// IOException becomes error 305; the stream is closed in every case.
					stream = (eax)(Stream)new ear(new eag(property.R()));
					byte[] chunk = new byte[16384];
					int count = 0;
					while ((count = stream.Br(chunk, 0, chunk.Length)) > 0)
					{
						buffer.V(chunk, 0, count);
					}
				}
				catch (IOException)
				{
					throw new euS(305, "Can't read file \"" + property.R() + "\".");
				}
				finally
				{
					if (stream != null)
					{
						try { stream.WL(); }
						catch (IOException) { }
					}
				}

				// A file read this way has no Content-Type, so ParseJson gets an empty string for
				// the metadata level.
				if (property.P("ReadJSONFile")) ParseJson(buffer.s(), ""); else ParseXml(buffer.s());
			}
			else if (property.P("NameAndEmailFormat"))
			{
				if (property.h()) return GetNameAndEmailFormat().ToString() ?? "";
				SetNameAndEmailFormat(property.P());
            }
            else if (property.P("GenerateEntryXML") && property.h())
            {
                // Read-only: the current entry's XML is generated with the known namespaces and
                // the active version.
                return euT.Jk(CurrentEntry().t(xmlParser.Ln(), true, activeODataVersion));
            }
			else if (property.P("EncodeResourcePath"))
			{
				if (property.h()) return h().ToString() ?? "";
				this.V(property.J());
			}
			else if (property.P("RequestFormat"))
			{
				if (property.h()) return requestFormat.ToString() ?? "";
				requestFormat = property.P();
			} 
			else
			{
				// Unknown property names go to the base class. Every handled write, and every
				// handled read without its own return, returns "".
				return base.WB(property); //Property not found so call base method.
			}

			return ""; 
		}

		// Events
		public void Xc(string name)
		{
			if (owner != null) owner.FireEntity(name);
		}
		private void FireEntryFor(MPM entry)
		{
			// Fires the entry event with the entry's identity, title, data and etag values, the
			// same values the accessors above expose.
			this.ND(entry.CZ(), entry.TU(), ((MQd)entry).q(), entry.h());
		}
		public void ND(string id, string title, string data, string etag)
		{
			if (owner != null) owner.FireEntry(id, title, data, etag);
		}
		public void n(string name, string type, bool nullable)
		{
			if (owner != null) owner.FireProperty(name, type, nullable);
		}

		public override void QB(int statusCode, string description)
		{
			if (owner != null) owner.FireConnected(statusCode, description);
		}

		public override void QQ(int statusCode, string description)
		{
			// The base handler runs before the owner is told of the disconnect.
			base.QQ(statusCode, description);
			if (owner != null) owner.FireDisconnected(statusCode, description);
		}

		public override void Qp(string field, string value)
		{
			// The version headers are compared case-insensitively and update activeODataVersion
			// before the header is forwarded to the owner.
			if (euT.JJ(field, "OData-Version") || euT.JJ(field, "DataServiceVersion"))
			{
				UpdateODataVersion(value);
			}

			if (owner != null) owner.FireHeader(field, value);
		}
		public override void jM(string name, string value, string expires, string domain, string path, bool secure)
		{
			if (owner != null) owner.FireSetCookie(name, value, expires, domain, path, secure);
		}
		public override void WT(int direction)
		{
			if (direction == TransferDirection) if (owner != null) owner.FireStartTransfer(direction);
		}
		public override void NB(int direction, long bytesTransferred, int percentDone, byte[] text)
		{
			if (direction == TransferDirection) if (owner != null) owner.FireTransfer(direction, bytesTransferred, percentDone, text);
		}
		public override void WW(int direction)
		{
			if (direction == TransferDirection) if (owner != null) owner.FireEndTransfer(direction);
		}
		public override void FireError(int errorCode, string description)
		{
			if (owner != null) owner.FireError(errorCode, description);
		}
		public override void BW(string httpVersion, int statusCode, string description)
		{
			if (owner != null) owner.FireStatus(httpVersion, statusCode, description);
		}
		public override void BS(int logLevel, string message, string logType)
		{
			if (owner != null) owner.FireLog(logLevel, message, logType);
		}

		/// <summary>
		/// Static and shared by all instances. SendRawRequest compares it against the start of each
		/// response body.
		/// </summary>
		private static byte[] Utf8Bom = new byte[] { 0xEF, 0xBB, 0xBF };

	}
}
