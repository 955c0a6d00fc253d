/*
 * Acts as a client for an OData-style web service. Requests are built from the service root, the
 * current resource path and query options, then sent as GET, POST, PUT, DELETE or an overridden
 * verb. Responses are parsed as Atom XML (edmx metadata, feed, entry, error) or as JSON
 * (@odata.context documents, error). Parsed entries go into a list with a current-entry index.
 * Metadata fills entity-set, entity-type and complex-type lists, whose selection indexes cascade
 * from entity to property to complex type. The active protocol version, taken from settings or
 * response headers, picks the Accept, version headers and body format, and events are forwarded to
 * the owning Jke when there is one.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;

using ipw240p;

namespace ipw240p
{
	internal sealed class JiC : JMx
	{
		/// <summary>
		/// Method codes handed to ExecuteRequest; E maps verb names onto these.
		/// </summary>
		private const int RequestGet = 1;
		private const int RequestPost = 2;
		private const int RequestHead = 3;
		private const int RequestPut = 5;
		private const int RequestDelete = 6;

		private Jaw xmlParser;
		private JBq jsonParser;
		private Jke owner = null;
		private string serviceRootUri = "";
		private string currentResourcePath = "";
		private string queryParams = "";
		private string filter = "";
		private string orderBy = "";
		private string selectFields = "";
		private string skip = "";
		private string top = "";
		private string skipToken = "";
		private int schemaEntityIndex = 0;
		private int schemaPropertyIndex = 0;
		private int complexPropertyIndex = 0;
		private int navigationPropertyIndex = 0;
		private int complexTypeIndex = 0;
		/// <summary>
		/// Replaced by ResetState; ParseXmlResponse loads it from the feed element of an Atom feed.
		/// </summary>
		private Jex feedInfo = new Jex();
		private int entryIndex = 0;
		private dqi entries = new dqi();
		/// <summary>
		/// Range 0..2, enforced by SetNameAndEmailFormat; y and eJ pass it to the current entry.
		/// </summary>
		private int nameAndEmailFormat = 0;
		private dqi entitySources = new dqi();
		private dqi entityTypes = new dqi();
		private dqi complexTypes = new dqi();
		/// <summary>
		/// Target of every entry getter and setter while the entry list is empty or entryIndex is
		/// out of range, so values set before any response land here and are what TI posts.
		/// </summary>
		private JiV defaultEntry = new JiV();
		private int entryCount = 0;
		private string otherHeaders = "";
		/// <summary>
		/// Version as configured through eV; activeODataVersion is what requests actually use.
		/// </summary>
		private int odataVersion = 3;
		/// <summary>
		/// Codes: 0 for 1.0/2.0, 1 for 3.0, 2 for 4.0, 3 for auto. Response version headers can
		/// change it without touching odataVersion. While it is 3, TI and k fetch metadata first.
		/// </summary>
		private int activeODataVersion = 3;
		/// <summary>
		/// 0 allows JSON Accept headers and, with version code 2, JSON bodies; 1 forces the
		/// Atom/XML Accept header.
		/// </summary>
		private int requestFormat = 0;
		private bool encodeResourcePath = true;

		/// <summary>
		/// Events reach the owner only when component is a Jke; otherwise owner stays null and
		/// every Fire call is skipped.
		/// </summary>
		public JiC(object component, object context) : base(component, context)
		{
			if(component is Jke)
			{
				owner = (Jke) component;
			}
			xmlParser = new Jaw(null, context);
			jsonParser =  new JBq(null, context);
			// Must follow parser creation, because ResetState resets both parsers.
			this.ResetState();
		}

		/// <summary>
		/// The parsers are disposed before the base class.
		/// </summary>
		public override void KC(bool disposing)
		{
			if(xmlParser != null) xmlParser.Dispose();
			if(jsonParser != null) jsonParser.Dispose();
			base.KC(disposing);
		}

		/// <summary>
		/// Extra headers are held here, not in the base header string; ExecuteRequest appends them
		/// per request and HasHeader also scans them.
		/// </summary>
		public override void Pz(string value)
		{
			otherHeaders = JVw.t(value);
		}

		public override string Kd()
		{
			return otherHeaders;
		}

		
		public bool A()
		{
			return encodeResourcePath;	
		}
		
		public void bz(bool value)
		{
			encodeResourcePath = value;	
		}
		
		public void eu(string value)
		{
			skipToken = value;
		}
		
		public string g()
		{
			return skipToken;
		}
		
		public Jex l()
		{
			return feedInfo;	
		}
		
		public void eT(Jex value)
		{
			feedInfo = value;	
		}
		
		public string k()
		{
			return this.CurrentEntry().Si();
		}
		
		public void eX(string value)
		{
			((JeM)this.CurrentEntry()).H(value);
		}
		
		public string y()
		{
			return this.CurrentEntry().s(nameAndEmailFormat);
		}
		
		public void eJ(string value)
		{
			this.CurrentEntry().B(nameAndEmailFormat, value);
		}

		public int O()
		{
			return entries.Count;
		}
		
		public string D()
		{
			return this.CurrentEntry().O();
		}
		
		public void eC(string value)
		{
			this.CurrentEntry().Q(value);
		}
		
		public int Q()
		{
			return entryIndex;
		}
		
		/// <summary>
		/// -1 clears all entries and replaces the default entry; any other value must index an
		/// existing entry or a 432 error is thrown.
		/// </summary>
		public void eL(int index)
		{
			if(index == -1)
			{
				entryIndex = 0;
				entries.Clear();
				defaultEntry = new JiV();
			}
			else
			{
				if(index < 0 || !(index < O()))
				{
					throw new dqJ(432, "Invalid index (out of bounds).");
				}

				this.SelectEntry(index);
			}
		}
		
		private void SelectEntry(int index)
		{
			entryIndex = index;
			// Keeps the resource path in step with the selected entry, so TZ, Ts and k target that
			// entry's own path.
			currentResourcePath = this.CurrentEntry().r();
		}

		/// <summary>
		/// Falls back to defaultEntry for an empty list or a stale index instead of throwing.
		/// </summary>
		private JiV CurrentEntry()
		{
			if(entryIndex < 0 || !(entryIndex < O()))
			{
				return defaultEntry;
			}
			else
				return (JiV) entries[entryIndex];
		}
		
		public dqi s()
		{
			return this.CurrentEntry().x();
		}
		
		public dqi p()
		{
			return this.CurrentEntry().B();
		}

		public string n()
		{
			return ((JeM)this.CurrentEntry()).D();
		}
		
		public void eh(string value)
		{
			this.CurrentEntry().r(value);
		}
		
		public string Z()
		{
			return this.CurrentEntry().So();
		}
		
		public void eW(string value)
		{
			this.CurrentEntry().U(value);
		}
		
		public string RA()
		{
			return this.CurrentEntry().SG();
		}
		
		public void em(string value)
		{
			this.CurrentEntry().g(value);
		}
		
		public string RR()
		{
			return ((JeM)this.CurrentEntry()).O();
		}
		
		public string RT()
		{
			return this.CurrentEntry().Sa();
		}
		
		public void eS(string value)
		{
			this.CurrentEntry().Ku(value);
		}
		
		public string Rg()
		{
			return queryParams;
		}
		
		public void eY(string value)
		{
			queryParams = value;
		}
		
		public string Rf()
		{
			return filter;
		}
		
		public void eK(string value)
		{
			filter = value;
		}
		
		public string Rl()
		{
			return orderBy;
		}
		
		public void eP(string value)
		{
			orderBy = value;
		}
		
		public string RJ()
		{
			return selectFields;
		}
		
		public void eb(string value)
		{
			selectFields = value;
		}
		
		public string Rk()
		{
			return this.skip;
		}
		
		public void ee(string value)
		{
			this.skip = value;
		}
		
		public string Ry()
		{
			return top;
		}
		
		public void ed(string value)
		{
			top = value;
		}
		
		public string RV()
		{
			return currentResourcePath;	
		}
		
		public void eq(string value)
		{
			currentResourcePath = value;	
		}
		
		public int Re()
		{
			return odataVersion;
		}
		
		public void eV(int value)
		{
			odataVersion = value;
			activeODataVersion = value;
		}
		
		/// <summary>
		/// Returns null when the index is outside the current entity type's navigation properties,
		/// including when no entity type is selected.
		/// </summary>
		public Jir RX()
		{
			if(navigationPropertyIndex < 0 || !(navigationPropertyIndex < Rh()))
			{
				return null;
			}

			return (Jir) CurrentEntityType().A()[navigationPropertyIndex];
		}

		public int Rh()
		{
			JiG entityType = CurrentEntityType();
			if(entityType == null) return 0;

			return entityType.A().Count;
		}

		public int Rb()
		{
			return navigationPropertyIndex;
		}

		public void eG(int index)
		{
			if(index < 0 || !(index < Rh()))
			{
				throw new dqJ(432, "Invalid index (out of bounds).");
			}

			this.SelectNavigationProperty(index);
		}

		private void SelectNavigationProperty(int index)
		{
			navigationPropertyIndex = index;
		}
		
		public Jiy RO()
		{
			if(this.schemaEntityIndex < 0 || !(this.schemaEntityIndex < RQ()))
			{
				return null;
			}
			return (Jiy) entitySources[this.schemaEntityIndex];
		}

		/// <summary>
		/// Resolves the selected entity set to its entity type through a qualified,
		/// case-insensitive match. It returns null when no entity set is selected and throws 903
		/// when the named type was not among the parsed EntityTypes.
		/// </summary>
		private JiG CurrentEntityType()
		{
			Jiy source = RO();
			if(source == null) return null;

			int index = this.FindIndex(entityTypes, source.s(), true);
			if(index < 0) throw new dqJ(903, "Cannot find entity type: " + source.s() + ".");

			return (JiG) entityTypes[index];
		}
		
		public int RQ()
		{
			return entitySources.Count;
		}
		
		public int RI()
		{
			return this.schemaEntityIndex;
		}
		
		public void eo(int index)
		{
			if(index < 0 || !(index < RQ()))
			{
				throw new dqJ(432, "Invalid index (out of bounds).");
			}

			this.SelectSchemaEntity(index);
		}
		
		/// <summary>
		/// The property index is reset before the loop. A property event fires for each property of
		/// the new type, and the navigation index is reset at the end.
		/// </summary>
		private void SelectSchemaEntity(int index)
		{
			this.schemaEntityIndex = index;

			SelectSchemaProperty(0);

			JiG entityType = CurrentEntityType();
			if(entityType != null)
			{
				for(int i = 0; i < entityType.c().Count; i++)
				{
					Jia dbProperty = (Jia) CurrentEntityType().c()[i];
					r(((Jiw)dbProperty).k(), dbProperty.n(), dbProperty.k());
				}
			}

			this.SelectNavigationProperty(0);
		}
		
		public string[] Ru()
		{
			JiG entityType = CurrentEntityType();
			if(entityType == null) return null;

			return entityType.l();
		}

		public Jia Rm()
		{
			if(schemaPropertyIndex < 0 || !(schemaPropertyIndex < Rs()))
			{
				return null;
			}

			return (Jia) CurrentEntityType().c()[schemaPropertyIndex];
		}
		
		public int Rs()
		{
			JiG entityType = CurrentEntityType();
			if(entityType == null) return 0;

			return entityType.c().Count;
		}
		
		public int Rp()
		{
			return schemaPropertyIndex;
		}
		
		public void eR(int index)
		{
			if(index < 0 || !(index < Rs()))
			{
				throw new dqJ(432, "Invalid index (out of bounds).");
			}

			SelectSchemaProperty(index);
		}
		
		/// <summary>
		/// An out-of-range index silently becomes 0 and leaves complexTypeIndex untouched. A valid
		/// index looks up a complex type named by the property's type, which yields -1 when none
		/// matches, so RC then returns null.
		/// </summary>
		private void SelectSchemaProperty(int index)
		{
			if(index < 0 || !(index < Rs()))
			{
				schemaPropertyIndex = 0;
			}
			else
			{
				schemaPropertyIndex = index;
				complexTypeIndex = this.FindIndex(complexTypes, Rm().n(), true);
				this.SelectComplexProperty(0);
			}
		}

		/// <summary>
		/// complexTypeIndex may be -1 after SelectSchemaProperty, which makes this return null.
		/// </summary>
		public Jie RC()
		{
			if(complexTypeIndex < 0 || !(complexTypeIndex < complexTypes.Count))
			{
				return null;
			}
			return (Jie) complexTypes[complexTypeIndex];
		}
		
		/// <summary>
		/// Null when there is no complex type or the index is outside its properties.
		/// </summary>
		public Jia RW()
		{
			Jie complexType = RC();
			if(complexType == null) return null;

			if(this.complexPropertyIndex < 0 || !(this.complexPropertyIndex < complexType.c().Count)) return null;
			return (Jia) complexType.c()[this.complexPropertyIndex];
		}

		public int Rn()
		{
			Jie complexType = RC();
			if(complexType == null) return 0;
			return complexType.c().Count;
		}
		
		public int RZ()
		{
			return this.complexPropertyIndex;
		}
		
		public void ez(int index)
		{
			if(index < 0 || !(index < Rn()))
			{
				throw new dqJ(432, "Invalid index (out of bounds).");
			}

			this.SelectComplexProperty(index);
		}
		
		private void SelectComplexProperty(int index)
		{
			this.complexPropertyIndex = index;
		}

		
		public string TA()
		{
			return serviceRootUri;
		}
		
		public void dT(string value)
		{
			serviceRootUri = value;
		}

		private int GetNameAndEmailFormat()
		{
			return nameAndEmailFormat;
		}

		/// <summary>
		/// Values outside 0..2 throw 905 and leave the stored format unchanged.
		/// </summary>
		private void SetNameAndEmailFormat(int value)
		{
			if(value < 0 || value > 2)
				throw new dqJ(905, "NameAndEmailFormat must be between 0 and 2.");
			nameAndEmailFormat = value;
		}
		
		/// <summary>
		/// Restores the defaults: schema and entry lists empty, all indexes 0, no extra headers,
		/// resource-path encoding on, and version auto (code 3) for both fields through eV.
		/// </summary>
		private void ResetState()
		{
			entitySources.Clear();
			entityTypes.Clear();
			complexTypes.Clear();
			this.schemaEntityIndex = 0;
			schemaPropertyIndex = 0;
			this.complexPropertyIndex = 0;
			navigationPropertyIndex = 0;
			complexTypeIndex = 0;
			otherHeaders = "";
			feedInfo = new Jex();
			defaultEntry = new JiV();

			entryIndex = 0;
			entries.Clear();
			xmlParser.Ck();
			jsonParser.x();
			entryCount = 0;
			encodeResourcePath = true;
			this.eV(3);

			base.KS();
			base.KJ(60);
		}

		internal static bool IsEmpty(string value)
		{
			return value == null || !(value.Length > 0); 
		}
		
		/// <summary>
		/// Either argument being null or empty gives false, so two empty strings do not compare
		/// equal. The invariant-culture lower-casing keeps results independent of the current
		/// locale.
		/// </summary>
		internal static bool EqualsIgnoreCase(string first, string second)
		{
			if(IsEmpty(first) || IsEmpty(second))
				return false;
			return first.ToLower(System.Globalization.CultureInfo.InvariantCulture).Equals(second.ToLower(System.Globalization.CultureInfo.InvariantCulture));
		}
		
		private string CombinePath(string basePath, string relativePath, bool encode)
		{
			if(IsEmpty(relativePath)) return basePath;
			else if(IsEmpty(basePath)) return relativePath;

			if(encode)
			{
				// Only the relative part is passed through A(…, false); the service root is never
				// re-encoded.
				relativePath = A(relativePath, false);
			}
			return basePath + (basePath.EndsWith("/", System.StringComparison.Ordinal) ? "" : "/") + relativePath;
		}

		/// <summary>
		/// Uses "?" until the URL contains one, then "&amp;". For example "u" plus "a=1" gives
		/// "u?a=1", and adding "b=2" to that gives "u?a=1&amp;b=2".
		/// </summary>
		private string AppendQuery(string url, string query)
		{
			if(IsEmpty(query)) return url;
			return url + (url.IndexOf("?", System.StringComparison.Ordinal) < 0 ? "?" : "&") + query;
		}

		/// <summary>
		/// An empty body sends dof.l as the data; otherwise the string goes through abgn.t before
		/// sending.
		/// </summary>
		private void SendRequest(int method, string url, string body)
		{
			if(IsEmpty(body))
			{
				ExecuteRequest(method, url, dof.l);
			}
			else
			{
				ExecuteRequest(method, url, abgn.t(body));
			}
		}

		/// <summary>
		/// Leading bytes that are dropped from a response body before it is decoded as text.
		/// </summary>
		private static byte[] utf8Bom = new byte[] {0xEF, 0xBB, 0xBF};
		/// <summary>
		/// Runs one request and parses its body. Failures of Po are held until the body is read, so
		/// a server error document can be reported instead of the transport error.
		/// </summary>
		private void ExecuteRequest(int method, string url, byte[] data)
		{
			dqJ exc = null;

			this.of(1);
			KS(url);
			Ap(data);

			// Kd here is this class's override, so the extra headers are appended only when some
			// are set.
			if(Kd().Length > 0) base.Pz(base.Kd() + Kd());

			try
			{
				Po(method);
			}
			catch(dqJ inner)
			{
				exc = inner;
			}
			// The base header string is cleared after every request, so If-Match and version
			// headers added for one call never carry into the next.
			base.Pz("");

			byte[] result = bz();
			string msg = "";
			if(dqC.t(result, utf8Bom))
			{
				msg = abgn.H(result, utf8Bom.Length, result.Length - utf8Bom.Length);
			}
			else
			{
				msg = abgn.A(result);
			}

			if(exc != null)
			{
				// The original error is rethrown when there is no body, or when its code is 151
				// and AS(bq()) begins with "4". Any other failure with a body becomes a 902 error
				// whose message is the body text.
				if(IsEmpty(msg) || (exc.l() == 151 && AS(bq()).StartsWith("4", System.StringComparison.Ordinal)))
				{
					throw exc;
				}
				throw new dqJ(902, msg);
			}

			// An empty successful body leaves entries and schema untouched.
			if(IsEmpty(msg)) return;

			// The choice between JSON and XML parsing rests only on an exact match of bJ() with
			// "application/json"; the response Content-Type is read only to get the metadata
			// level.
			bool isJson = bJ().Equals("application/json");
			if(isJson)
			{
				JMd contentTypeHeader = JrC.B(ypr, "Content-Type");
				string contentType = contentTypeHeader.D();
				ParseJsonResponse(msg, contentType);
			}
			else
			{
				this.ParseXmlResponse(msg);
			}
		}

		private void ParseJsonResponse(string json, string contentType)
		{
			jsonParser.x();
			jsonParser.j(true);
			jsonParser.t(true);

			jsonParser.Rs(json);
			jsonParser.RH("/");
			// Derived from the response content type. ReadJSONFile passes "", so file input gets
			// whatever JiV.H returns for an empty type.
			int metadataLevel = JiV.H(contentType);

			// The value read here is passed to each new entry in the position of the etag
			// argument.
			if(jsonParser.Rd("/json/@odata.context"))
			{
				string etag = jsonParser.qe();
				if(jsonParser.Rd("/json/value"))
				{
					// Entries are rebuilt only when jsonParser.qx() is 1. Otherwise the existing
					// list is kept and only the selection is refreshed below.
					if(jsonParser.qx() == 1)
					{
						entries.Clear();
						// num is incremented inside the condition, so /json/[1], /json/[2] and
						// onward are probed until one is missing.
						for(int num = 1; jsonParser.Rd("/json/[" + num++ + "]"); )
						{
							string name = jsonParser.qD();
							if(EqualsIgnoreCase("value", name))
							{
								int j = 1;
								string xpath = "[1]";
								// Starts at the first array element, then moves to siblings
								// through "../[n]". Each entry records its absolute path; because
								// the list was just cleared, the third item gets
								// "/json/value/[3]/".
								while(jsonParser.Rd(xpath))
								{
									JiV e = new JiV(jsonParser.d, j, jsonParser.qi(), "/json/value/[" + (entries.Count + 1) + "]/", metadataLevel, etag, currentResourcePath);
									entries.Add(e);
									FireEntryEvent(e);

									xpath = "../[" + (++j) + "]";
								}
							}
							else if(EqualsIgnoreCase("@odata.nextLink", name))
							{
								// For a nextLink ending in "$skiptoken=ABC", skipToken becomes
								// "ABC", which Tn sends back as $skiptoken.
								string jsonNextlink = jsonParser.qe();
								int index = jsonNextlink.IndexOf("$skiptoken=", System.StringComparison.Ordinal);
								if(!(index < 0))
								{
									index += "$skiptoken=".Length;
									skipToken = dqp.s(jsonNextlink, index, jsonNextlink.Length);
								}
							}
						}
					}

					this.SelectEntry(0);
				}
				else
				{
					// A single-entity response replaces the list with one entry rooted at
					// "/json/", taking its ETag from @odata.etag when that is present and
					// non-empty.
					entries.Clear();

					jsonParser.RH("/json");
					JiV e = new JiV(jsonParser.yzt, 1, jsonParser.qi(), "/json/", metadataLevel, etag, currentResourcePath);
					if(jsonParser.Rd("/json/@odata.etag"))
					{
						string tempString = jsonParser.qe();
						if(!IsEmpty(tempString)) e.Q(tempString);
					}
					entries.Add(e);
					FireEntryEvent(e);
					this.SelectEntry(0);
				}
			}
			else if(jsonParser.Rd("/json/error"))
			{
				// The error text is built as "Code: x, Message: y", with the comma only when both
				// parts exist; a missing code or message is left out.
				string exceptionMsg = "";
				if(jsonParser.Rd("/json/error/code"))
				{
					exceptionMsg += "Code: " + jsonParser.qe();
				}
				if(jsonParser.Rd("/json/error/message"))
				{
					if(!IsEmpty(jsonParser.qe()))
					{
						if(!IsEmpty(exceptionMsg)) exceptionMsg += ", ";
						exceptionMsg += "Message: " + jsonParser.qe();
					}
				}
				throw new dqJ(902, exceptionMsg);
			}
		}

		/// <summary>
		/// The root element name chooses the handling. Roots other than edmx, feed, entry or error
		/// change nothing.
		/// </summary>
		private void ParseXmlResponse(string xml)
		{
			xmlParser.Ck();
			xmlParser.Z(false);
			xmlParser.Mc(true);

			xmlParser.db(xml);
			xmlParser.MS("/");
			string root = xmlParser.eD();

			if(EqualsIgnoreCase(root, "edmx"))
			{
				this.ParseMetadata();
			}
			else if(EqualsIgnoreCase(root, "feed"))
			{
				entries.Clear();
				xmlParser.MS("/feed");
				feedInfo.M(xmlParser.aaoc);
				// Walks every child of the feed. num counts all children, not only entries, while
				// each entry's path uses its position among entries, so the second entry gets
				// "/feed/entry[2]".
				Jay entry = xmlParser.aaoc.A();
				int num = 0;
                for (; entry != null; entry = entry.t())
				{
					if(EqualsIgnoreCase("entry", entry.l()))
					{
						JiV e = new JiV(entry, xmlParser.aaoc, num, "", "/feed/entry[" + (entries.Count + 1) + "]");
						entries.Add(e);
						FireEntryEvent(e);
					}
					else if(EqualsIgnoreCase("link", entry.l()) && entry.F("rel", "next"))
					{
						// Only the first href attribute of a rel="next" link is read; the skip
						// token is taken from the position just past "$skiptoken=".
						for(int i = 0; i < entry.aanh.Count; i++)
						{
							Jai attr = (Jai) entry.aanh[i];
							if(EqualsIgnoreCase(attr.l(), "href"))
							{
								string nextUri = attr.t();
								int index = nextUri.IndexOf("$skiptoken=", System.StringComparison.Ordinal);
								if(!(index < 0))
								{
									index += "$skiptoken=".Length;
									skipToken = dqp.s(nextUri, index, nextUri.Length);
								}
								break;
							}
						}
					}
					else if(EqualsIgnoreCase("count", entry.l()))
					{
						// A count value that fails to parse resets entryCount to 0 rather than
						// aborting the parse.
						try
						{
							entryCount = dqp.qD(xmlParser.eA());
						}
						catch(Exception)
						{
							entryCount = 0;
						}
					}
					num++;
				}

				this.SelectEntry(0);
			}
			else if(EqualsIgnoreCase(root, "entry"))
			{
				// A lone entry document becomes the only entry, and its ETag comes from the etag
				// attribute or else from the ETag response header.
				entries.Clear();
				xmlParser.MS("/entry");
				JiV e = new JiV(xmlParser.aaoc, xmlParser.aaoc, 0, "", "/entry");
				string tempString = xmlParser.ey("etag");
				if(IsEmpty(tempString)) tempString = this.FindETagHeader();
				if(!IsEmpty(tempString)) e.Q(tempString);
				entries.Add(e);
				FireEntryEvent(e);

				this.SelectEntry(0);
			}
			else if(EqualsIgnoreCase(root, "error"))
			{
				string exceptionMsg = "";
				if(xmlParser.MG("/error/code"))
				{
					if(!IsEmpty(xmlParser.eA())) exceptionMsg += "Code: " + xmlParser.eA();
				}
				if(xmlParser.MG("/error/message"))
				{
					if(!IsEmpty(xmlParser.eA()))
					{
						if(!IsEmpty(exceptionMsg)) exceptionMsg += ", ";
						exceptionMsg += "Message: " + xmlParser.eA();
					}
				}
				throw new dqJ(902, exceptionMsg);
			}
		}

		/// <summary>
		/// Returns the value of the first response header named ETag in any letter case, or "" when
		/// there is none.
		/// </summary>
		private string FindETagHeader()
		{
			for(int i = 0; i < ypr.Count; i++)
			{
				JMd hds = (JMd) ypr[i];
				if(EqualsIgnoreCase(hds.r(), "etag"))
				{
					return hds.D();
				}
			}
			return "";
		}
		
		/// <summary>
		/// Gives 2 only for the edmx namespace shown together with Version "4.0"; any other
		/// combination gives 1, which enables Association handling.
		/// </summary>
		private static int GetEdmxVersion(string ns, string version)
		{
			if(ns.Equals("http://docs.oasis-open.org/odata/ns/edmx") && version.Equals("4.0")) return 2;
			else return 1;
		}

		/// <summary>
		/// Rebuilds all schema lists from an edmx document. Each Schema element's children are
		/// scanned once: EntitySets inside an EntityContainer become entity sources and fire an
		/// entity event, while EntityType and ComplexType elements are collected with the schema
		/// namespace.
		/// </summary>
		private void ParseMetadata()
		{
			entitySources.Clear();
			entityTypes.Clear();
			complexTypes.Clear();

			dqi associations = new dqi();

			// Indexes are zeroed first so no selection points into the cleared lists.
			schemaEntityIndex = schemaPropertyIndex = complexTypeIndex = navigationPropertyIndex = complexPropertyIndex = 0;

			xmlParser.MS("/Edmx");
			int edmxVersion = GetEdmxVersion(xmlParser.ey(), xmlParser.ey("Version"));

			xmlParser.MS("/Edmx/DataServices");
			for(int i = 1; xmlParser.Mo("/Edmx/DataServices/Schema[" + i + "]"); i++)
			{
				string ns = xmlParser.ey("Namespace");
				int schemaCount = xmlParser.ex();
				for(int j = 1; j <= schemaCount; j++)
				{
					string xpath = "/Edmx/DataServices/Schema[" + i + "]/[" + j + "]";

					xmlParser.MS(xpath);
					if(EqualsIgnoreCase(xmlParser.eD(), "EntityContainer"))
					{
						int k = 1;
						while(xmlParser.Mo(xpath + "/EntitySet[" + k + "]"))
						{
							Jiy entitySource = new Jiy(ns, xmlParser, edmxVersion);
							dP(entitySource.k());
							entitySources.Add(entitySource);
							k++;
						}
					}
					else if(EqualsIgnoreCase(xmlParser.eD(), "EntityType"))
					{
						entityTypes.Add(new JiG(ns, xmlParser, edmxVersion));
					}
					else if(EqualsIgnoreCase(xmlParser.eD(), "ComplexType"))
					{
						complexTypes.Add(new Jie(ns, xmlParser, edmxVersion));
					}
					else if(edmxVersion < 2 && EqualsIgnoreCase(xmlParser.eD(), "Association"))
					{
						associations.Add(new Jix(ns, xmlParser));
					}
				}
			}

			//Set the entityType properties relationship
			if(edmxVersion < 2)
			{
				for(int i = 0; i < entityTypes.Count; i++)
				{
					JiG entityType = (JiG) entityTypes[i];
					for(int j = 0; j < entityType.A().Count; j++)
					{
						Jir np  = (Jir) entityType.A()[j];
						// Each navigation property must resolve to a collected association and to
						// both of its roles, or a 903 error stops the parse and leaves the lists
						// partly built.
						int index = this.FindIndex(associations, np.dh(), true);
						if(index < 0) throw new dqJ(903, "Cannot find relationship: " + np.dh() + ".");

						Jix ri = (Jix) associations[index];
						((Jiw)np).M(ri.n());
						np.p(ri.w());
						JiM role = ri.r(np.l());
						if(role == null) throw new dqJ(903, "Cannot find from role: " + np.l() + ".");
						np.l(((Jiw)role).n());
						np.A(role.k());
						np.Q(role.n());
						np.g(((Jiw)role).w());
						if(role.w() != 0) np.x(role.w());
						JiM toRole = ri.r(np.k());
						if(toRole == null) throw new dqJ(903, "Cannot find to role: " + np.k() + ".");
						np.v(((Jiw)toRole).n());
						np.c(toRole.k());
						np.k(toRole.n());
						np.M(((Jiw)toRole).w());
						if(toRole.w() != 0) np.x(toRole.w());
					}
				}
			}
			// Selects the first entity set, firing property events. A document without any
			// EntitySet makes eo throw its 432 out-of-bounds error here.
			this.eo(0);
		}
		/// <summary>
		/// Returns the first case-insensitive match, or -1 for an empty name or no match. With
		/// qualified set, each candidate is compared as c() + "." + k().
		/// </summary>
		private int FindIndex(dqi list, string name, bool qualified)
		{
			if(IsEmpty(name)) return -1;

			for(int i = 0; i < list.Count; i++)
			{
				Jiw dbo = (Jiw) list[i];
				if(EqualsIgnoreCase(name, (qualified ? dbo.c() + "." : "") + dbo.k()))
				{
					return i;
				}
			}
			return -1;
		}

		/// <summary>
		/// Maps a path to an entry. An indexed path picks entries by one-based position, an
		/// unindexed entry or json path gives the first entry (or defaultEntry when the list is
		/// empty), and a relative path gives the current entry.
		/// </summary>
		private JiV FindEntryByXPath(string xpath)
		{
			if (IsEmpty(xpath))
				return null;

			// Lower-casing makes "Entry[" match, but only this lookup sees the lowered text;
			// GetRelativeXPath gets the original.
			xpath = xpath.ToLower(System.Globalization.CultureInfo.InvariantCulture);

			bool isJSON = false;
			int startIndex = xpath.IndexOf("entry[", System.StringComparison.Ordinal);
			if(startIndex < 0)
			{
				startIndex = xpath.IndexOf("/json/value/[", System.StringComparison.Ordinal);
				isJSON = true;
			}
			else
			{
				isJSON = false;
			}
			if(!(startIndex < 0))
			{
				// The first "]/" anywhere in the path ends the index. For "/feed/entry[2]/title"
				// the digits "2" lie between offset startIndex+6 and that point, and for JSON the
				// offset is +13, the length of "/json/value/[".
				int endIndex = xpath.IndexOf("]/", System.StringComparison.Ordinal);
				if(!(endIndex == -1))
				{
					string index;
					if(isJSON)
						index = dqp.s(xpath, startIndex+13, endIndex);
					else
						index = dqp.s(xpath, startIndex+6, endIndex);

					// Non-numeric index text makes the lookup return null, which dW and c turn
					// into a 207 error.
					int n = 0;
					try
					{
						n = int.Parse(index);
					}
					catch(Exception)
					{
						return null;
					}

					// JSON positions are one-based like XML: "/json/value/[1]/" selects
					// entries[0], and XML "entry[1]" selects entries[0].
					if(isJSON && n > 0 && !(n > O()))
					{
						return (JiV) entries[n-1];
					}
					else if(!isJSON && n > 0 && !(n > O()))
					{
						return (JiV) entries[n-1];
					}
					return null;
				}
			}
			else
			{
				if(xpath.IndexOf("entry/", System.StringComparison.Ordinal) >= 0 ||
					!(xpath.IndexOf("json/", System.StringComparison.Ordinal) < 0))
				{
					if(O() > 0) return (JiV) entries[0];
					return defaultEntry;
				}
				else if(!(xpath[0] == '/'))
				{
					// Only a path not starting with "/" reaches this branch; an absolute path that
					// names no entry yields null.
					return this.CurrentEntry();
				}

			}

			return null;
		}

		/// <summary>
		/// Turns a document path into one relative to the entry. For example,
		/// "/feed/entry[2]/content/m:properties/d:Name" becomes "content/m:properties/d:Name", and
		/// "/json/value/[3]/Name" becomes "Name".
		/// </summary>
		private string GetRelativeXPath(string xpath, JiV entry)
		{
			if (IsEmpty(xpath))
				return "";

			if(entry != null && entry.s())
			{
				int entryPos = xpath.IndexOf("entry[", System.StringComparison.Ordinal);
				if(!(entryPos < 0))
				{
					// step over the next '/'
					return dqp.qL(xpath, xpath.IndexOf("]/", entryPos, System.StringComparison.Ordinal) + 2);
				}
				else if(!(xpath.IndexOf("entry/", System.StringComparison.Ordinal) < 0))
				{
					return dqp.qL(xpath, ("entry/").Length);
				}
				else if(!(xpath.IndexOf("json/value/[", System.StringComparison.Ordinal) < 0))
				{
					// The search for "]/" starts at the length of "json/value/[" so that the
					// bracket of the index is found. If none exists, "" is returned and callers
					// throw 207.
					entryPos = xpath.IndexOf("]/", ("json/value/[").Length, System.StringComparison.Ordinal);
					if(entryPos < 0) return "";

					// step over the next '/'
					return dqp.qL(xpath, entryPos + 2);
				}
				else if(!(xpath.IndexOf("json/", System.StringComparison.Ordinal) < 0))
				{
					return dqp.qL(xpath, ("json/").Length);
				}
				else
				{
					return xpath;
				}
			}
			else
			{
				// Without entry.s(), the path is cut to start at "properties/", preferring an
				// enclosing "content/properties/".
				int index = xpath.IndexOf("properties/", System.StringComparison.Ordinal);
				if(!(index < 0))
				{
					if(!(xpath.IndexOf("content/properties/", System.StringComparison.Ordinal) < 0))
					{
						index = xpath.IndexOf("content/properties/", System.StringComparison.Ordinal);
					}
					return dqp.qL(xpath, index);
				}
				else
				{
					string subXPath = null;
					// When the path holds no "properties/", the first link's path up to and
					// including "properties/" is prefixed and the result is processed again.
					// Without links the result is "".
					if(entry != null && entry.B().Count != 0)
					{
						Jis link = (Jis) entry.B()[0];
						subXPath = link.Pb();
					}
					if(subXPath != null)
					{
						int n = subXPath.IndexOf("properties/", System.StringComparison.Ordinal);
						xpath = dqp.s(subXPath, 0, n + ("properties/").Length) + xpath;
						return this.GetRelativeXPath(xpath, entry);
					}
					else
					{
						return "";
					}
				}
			}
		}

		/// <summary>
		/// Called for version response headers. A prefix "4.0" gives 2, "3.0" gives 1, "1.0" or
		/// "2.0" gives 0, and "auto" gives 3; so "4.01" maps to 2. An unknown value keeps the
		/// current code, and a change is logged.
		/// </summary>
		private void UpdateODataVersion(string version)
		{
			if(!dqp.KH(version))
			{
				int ver = activeODataVersion;
				if(version.StartsWith("4.0", System.StringComparison.Ordinal)) ver = 2;
				else if(version.StartsWith("3.0", System.StringComparison.Ordinal)) ver = 1;
				else if(version.StartsWith("2.0", System.StringComparison.Ordinal)) ver = 0;
				else if(version.StartsWith("1.0", System.StringComparison.Ordinal)) ver = 0;
				else if(dqp.qi(version, "auto")) ver = 3;

				if(!(ver == activeODataVersion))
				{
					LP(1, "Changing OData Version to " + version, "Info");
					activeODataVersion = ver;
				}
			}
		}

		/// <summary>
		/// With code 0 or 1, or with format 1, the Accept header asks for Atom/XML. With code 2 it
		/// asks for full-metadata JSON, and with auto (3) for verbose JSON. Any other format value
		/// leaves Accept as it was.
		/// </summary>
		private void SetAcceptHeader()
		{
			if(activeODataVersion < 2 || requestFormat == 1)
			{
				oI("application/atom+xml,application/atomsvc+xml,application/xml");
			}
			else if(activeODataVersion == 2 && requestFormat == 0)
			{
				oI("application/json;odata.metadata=full");
			}
			else if(requestFormat == 0)
			{
				oI("application/json;odata=verbose");
			}
		}

		/// <summary>
		/// Each header is added only if its name is not already present. Auto advertises both the
		/// 4.0 and the 3.0 maximum headers.
		/// </summary>
		private void SetVersionHeaders()
		{
			switch(activeODataVersion)
			{
			case 2: // OData version 4.0
				AddHeaderIfMissing("OData-MaxVersion", "4.0");
				break;
			case 1: // OData version 3.0
				AddHeaderIfMissing("MinDataServiceVersion", "3.0");
				AddHeaderIfMissing("MaxDataServiceVersion", "3.0");
				break;
			case 0: // OData version 2.0
				AddHeaderIfMissing("MinDataServiceVersion", "2.0");
				AddHeaderIfMissing("MaxDataServiceVersion", "2.0");
				break;
			default:
				AddHeaderIfMissing("OData-MaxVersion", "4.0");
				AddHeaderIfMissing("MaxDataServiceVersion", "3.0");
				break;
			}
		}

		private void AddHeaderIfMissing(string name, string value)
		{
			if(!this.HasHeader(name))
			{
				// Prepended to the base header string, which ExecuteRequest clears after the
				// request.
				string hdrs = name + ": " + value + "\r\n" + base.Kd();
				base.Pz(hdrs);
			}
		}

		/// <summary>
		/// JSON bodies are sent only with version 4.0 active and format 0, so auto still sends Atom
		/// bodies even though it asks for verbose JSON.
		/// </summary>
		private bool UseJsonFormat()
		{
			return activeODataVersion == 2 && requestFormat == 0;
		}

		/// <summary>
		/// Posts the current entry, or defaultEntry when none is selected. With auto active,
		/// metadata is fetched first; its parse resets the schema selection, and its version
		/// headers may change the active code before the body format is chosen.
		/// </summary>
		public void TI()
		{
			if(activeODataVersion == 3)
			{
				this.Tp();
			}
			JiV e = this.CurrentEntry();

			string resourcePath = serviceRootUri;
			resourcePath = CombinePath(resourcePath, currentResourcePath, this.A());
			resourcePath = AppendQuery(resourcePath, queryParams);

			SetAcceptHeader();
			SetVersionHeaders();

			if(UseJsonFormat())
			{
				AB("application/json");
				ExecuteRequest(RequestPost, resourcePath, e.y());
			}
			else
			{
				AB("application/atom+xml");
				ExecuteRequest(RequestPost, resourcePath,
					e.l(xmlParser.Ct(), false, activeODataVersion));
			}
		}

		public void E(string method, string url, string body)
		{
			if(IsEmpty(method)) method = "GET";
			// The name is upper-cased before matching, so "merge" is handled like "MERGE".
			method = method.ToUpper(System.Globalization.CultureInfo.InvariantCulture);
			int reqType = RequestGet;
			bool verbOverridden = false;
			if(EqualsIgnoreCase(method, "GET"))
			{
				reqType = RequestGet;
			}
			else if(EqualsIgnoreCase(method, "DELETE"))
			{
				reqType = RequestDelete;
			}
			else if(EqualsIgnoreCase(method, "HEAD"))
			{
				reqType = RequestHead;
			}
			else if(EqualsIgnoreCase(method, "POST"))
			{
				reqType = RequestPost;
			}
			else if(EqualsIgnoreCase(method, "PUT"))
			{
				reqType = RequestPut;
			}
			else if(EqualsIgnoreCase(method, "MERGE"))
			{
				// MERGE and unknown verbs are sent under an overridden verb name. MERGE travels as
				// a PUT-type request, and unknown verbs as GET-type.
				oU(method);
				verbOverridden = true;
				reqType = RequestPut;
			}
			else
			{
				oU(method);
				verbOverridden = true;
			}

			try
			{
				this.SendRequest(reqType, url, body);
			}
			finally
			{
				// The override is cleared even when the request throws, so later calls use their
				// own verb.
				if(verbOverridden) oU("");
			}
		}

		/// <summary>
		/// Deletes the current entry's resource. Its ETag is sent as If-Match unless a header
		/// containing that name is already set.
		/// </summary>
		public void Ts()
		{
			if(!IsEmpty(D()) && !this.HasHeader("If-Match"))
			{
				base.Pz("If-Match:" + D() + "\r\n" + base.Kd());
			}

			string resourcePath = serviceRootUri;
			resourcePath = CombinePath(resourcePath, currentResourcePath, this.A());
			resourcePath = AppendQuery(resourcePath, queryParams);

			this.SendRequest(RequestDelete, resourcePath, "");
			// After a successful delete the entry is also dropped locally; a failed request throws
			// before this point and keeps it.
			if(entryIndex < entries.Count)
			{
				entries.RemoveAt(entryIndex);
				if(!(entryIndex < entries.Count))
				{
					// Keeps the selection valid. Deleting the last of 3 entries selects index 1,
					// and deleting the only entry calls eL(-1), which clears the list and the
					// default entry.
					eL(entries.Count - 1);
				}
			}
		}
		
		/// <summary>
		/// Substring match over the base and extra headers, case-insensitive. It can therefore also
		/// match the name inside a header value.
		/// </summary>
		private bool HasHeader(string name)
		{
			string hdrs = base.Kd() + otherHeaders;
			if(IsEmpty(hdrs)) return false;

			hdrs = hdrs.ToLower(System.Globalization.CultureInfo.InvariantCulture);
			return hdrs.IndexOf(name.ToLower(System.Globalization.CultureInfo.InvariantCulture), System.StringComparison.Ordinal) >= 0;
		}

		/// <summary>
		/// Reads a value through the entry and path resolved from xpath; it throws 207 when either
		/// cannot be resolved.
		/// </summary>
		public string dW(string xpath)
		{
			JiV e = FindEntryByXPath(xpath);
			string xPath = this.GetRelativeXPath(xpath, e);
			if(e != null && !IsEmpty(xPath))
			{
				return e.Yz(xPath);
			}
			else
				throw new dqJ(207, "Invalid xPath, please check if xPath is correct.");
		}

		public void c(string xpath, string value)
		{
			JiV e = FindEntryByXPath(xpath);
			string xPath = this.GetRelativeXPath(xpath, e);

			if(e != null && !IsEmpty(xPath))
			{
				e.WT(xPath, value);
			}
			else
				throw new dqJ(207, "Invalid xPath, please check if xPath is correct.");
		}

		/// <summary>
		/// Throws 901 without a service root. "$metadata" is appended unless the URI already
		/// contains it, and no Accept or version headers are added.
		/// </summary>
		public void Tp()
		{
			if(IsEmpty(serviceRootUri)) throw new dqJ(901, "The ServiceRootURI must be set before get schema.");

			string resourcePath = serviceRootUri;
			if(resourcePath.IndexOf("$metadata", System.StringComparison.Ordinal) < 0)
			{
				resourcePath = CombinePath(resourcePath, "$metadata", false);
			}

			this.SendRequest(RequestGet, resourcePath, "");
		}

		/// <summary>
		/// Query options are added in a fixed order: $filter, $orderby, $select, $skip, $top, then
		/// $skiptoken, each passed through A(…, true). With filter "Age gt 30" and top "5", and no
		/// queryParams, the URL ends "?$filter=…&amp;$top=5".
		/// </summary>
		public void Tn()
		{
			if(IsEmpty(serviceRootUri)) throw new dqJ(901, "The ServiceRootURI must be set before do action.");

			string resourcePath = serviceRootUri;
			resourcePath = CombinePath(resourcePath, currentResourcePath, this.A());
			resourcePath = AppendQuery(resourcePath, queryParams);

			if(!IsEmpty(filter))
			{
				resourcePath = AppendQuery(resourcePath, "$filter=" + A(filter, true));
			}
			if(!IsEmpty(orderBy))
			{
				resourcePath = AppendQuery(resourcePath, "$orderby=" + A(orderBy, true));
			}
			if(!IsEmpty(selectFields))
			{
				resourcePath = AppendQuery(resourcePath, "$select=" + A(selectFields, true));
			}
			if(!IsEmpty(this.skip))
			{
				resourcePath = AppendQuery(resourcePath, "$skip=" + A(this.skip, true));
			}
			if(!IsEmpty(top))
			{
				resourcePath = AppendQuery(resourcePath, "$top=" + A(top, true));
			}
			if(!IsEmpty(skipToken))
			{
				resourcePath = AppendQuery(resourcePath, "$skiptoken=" + A(skipToken, true));
			}

			SetAcceptHeader();
			SetVersionHeaders();

			this.SendRequest(RequestGet, resourcePath, "");
		}

		public override void YL()
		{
			this.ResetState();
		}

		/// <summary>
		/// Uses unqualified matching, so a bare entity set name is enough; selecting it fires
		/// property events through eo.
		/// </summary>
		public void dm(string name)
		{
			int i = this.FindIndex(entitySources, name, false);
			if(i < 0)
				throw new dqJ(432, "Could not find schema entity: " + name + ".");

			this.eo(i);
		}
		
		public void dS(string name)
		{
			JiG entityType = CurrentEntityType();
			if(entityType == null)
				throw new dqJ(432, "Could not find schema property: " + name + ".");

			int i = this.FindIndex(entityType.c(), name, false);
			if(i < 0)
				throw new dqJ(432, "Could not find schema property: " + name + ".");

			eR(i);
		}

		/// <summary>
		/// complexTypeIndex is set before ez(0) checks bounds, so it keeps the new value if the
		/// type has no properties and ez throws.
		/// </summary>
		public void dY(string name)
		{
			int i = this.FindIndex(complexTypes, name, false);
			if(i < 0)
				throw new dqJ(432, "Could not find schema complex type: " + name + ".");

			complexTypeIndex = i;
			ez(0);
		}

		/// <summary>
		/// Sends the whole current entry as a PUT-type request, with the same If-Match handling as
		/// Ts.
		/// </summary>
		public void TZ()
		{
			JiV e = this.CurrentEntry();

			if(!IsEmpty(D()) && !this.HasHeader("If-Match"))
			{
				base.Pz("If-Match:" + D() + "\r\n" + base.Kd());
			}

			string resourcePath = serviceRootUri;
			resourcePath = CombinePath(resourcePath, currentResourcePath, this.A());
			resourcePath = AppendQuery(resourcePath, queryParams);
			SetAcceptHeader();
			SetVersionHeaders();

			if(UseJsonFormat())
			{
				AB("application/json");
				ExecuteRequest(RequestPut, resourcePath,
					e.y());
			}
			else
			{
				AB("application/atom+xml");
				ExecuteRequest(RequestPut, resourcePath,
					e.l(xmlParser.Ct(), false, activeODataVersion));
			}
		}

		/// <summary>
		/// Updates one property on the server and then in the local entry. With auto active,
		/// metadata is fetched first, as in TI.
		/// </summary>
		public void k(string xpath, string value)
		{
			byte[] data;

			if(activeODataVersion == 3)
			{
				this.Tp();
			}

			// Set to false when the JSON path does not exist in the parsed document; the local
			// copy is then not updated after the request.
			bool isGetColon = true;
			string type = "";
			if(UseJsonFormat())	//JSON
			{
				int pos;
				if(jsonParser.Rd(xpath))
				{
					pos = jsonParser.qx();
				}
				else
				{
					// Without a match, position 2 is used, the same position given to the
					// @odata.type item.
					pos = 2;
					isGetColon = false;
				}

				string entryType = RA();
				// A type such as "NS.Customer" becomes "#NS.Customer"; one already starting with
				// "#" is kept.
				if(!dqp.KH(entryType) && !(entryType[0] == '#')) entryType = "#" + entryType;

				dqi al = new dqi();
				if(!dqp.KH(entryType))
				{
					al.Add(new Jii("@odata.type", entryType, 2));
				}
				al.Add(new Jii(xpath, value, pos));

				JiB js = new JiB();
				data = js.l(al);

				// JSON updates go out as PATCH through the verb override; Atom updates keep the
				// plain PUT-type request.
				type = "PATCH";
				AB("application/json");
			}
			else	// Atom
			{
				// The Atom body repeats the addressed element with its name, every namespace
				// declaration of the parsed document and its own attributes, and carries the new
				// value as its text.
				xmlParser.MS(xpath);
				Jay xmlNode = xmlParser.q;
				JaZ sb = new JaZ(null, abgr);
				sb.p(" ");
				sb.l("1.0", true, true);
				sb.M(xmlNode.l(), xmlNode.D());
				for(int i = 0; i < xmlParser.Ct().Count; i++)
				{
					Jaa ns = (Jaa) xmlParser.Ct()[i];
					string nsprefix = "xmlns";
					if(!IsEmpty(ns.A()))
					{
						nsprefix += ":" + ns.A();
					}
					sb.p(nsprefix, "", ns.g());
				}

				for(int i = 0; i < xmlNode.aanh.Count; i++)
				{
					Jai attribute = (Jai) xmlNode.aanh[i];
					string attrName = attribute.s();
					if(!IsEmpty(attrName)) attrName += ":";
					attrName += attribute.l();
					sb.p(attrName, attribute.H(), attribute.t());
				}
				sb.c(value);
				sb.w();
				data = sb.v();

				AB("application/xml");
			}

			if(!IsEmpty(D()) && !this.HasHeader("If-Match"))
			{
				base.Pz("If-Match:" + D() + "\r\n" + base.Kd());
			}

			string resourcePath = serviceRootUri;
			resourcePath = CombinePath(resourcePath, currentResourcePath, this.A());
			resourcePath = AppendQuery(resourcePath, queryParams);

			if(!dqp.KH(type)) oU(type);

			try
			{
				ExecuteRequest(RequestPut, resourcePath, data);
			}
			finally
			{
				// The verb override is cleared even if the request throws.
				if(!dqp.KH(type)) oU("");
			}

			if(isGetColon) c(xpath, value);

			// The response ETag, when present, becomes the current entry's ETag, so a following
			// update sends a matching If-Match.
			string newEtag = this.FindETagHeader();
			if(!IsEmpty(newEtag)) this.eC(newEtag);
		}

		public bool dK(string xpath)
		{
			return xmlParser.MM(xpath);
		}

		/// <summary>
		/// Named settings. When config.l() holds, the current value is returned as text; otherwise
		/// the value is applied and "" is returned. Names not listed go to the base class.
		/// </summary>
		protected internal override string KX(doT config)
		{
			if(config.GN("TransferredHeaders"))
			{
				if(config.l()) return this.eu();
			}
			else if((config.GN("ReadFile") || config.GN("ReadJSONFile")) && !config.l())
			{
				// ReadFile and ReadJSONFile load a file into the same parsers as a response, so a
				// saved document can be browsed offline. They act only when config.l() does not
				// hold.
				dqC result = new dqC();
				dCh fs = null;
				try
				{
					fs = new dqw(new dCq(config.v()));
					// The file is read in 16 KB chunks until a read returns 0.
					byte[] buffer = new byte[16 * 1024];
					int readBytes = 0;
					while((readBytes = fs.LG(buffer, 0, buffer.Length))>0)
					{
						result.l(buffer, 0, readBytes);
					}
				}
				catch(System.IO.IOException)
				{
					// Read failures become error 305 naming the file. Errors while closing are
					// ignored so they do not hide that result.
					throw new dqJ(305, "Can't read file \"" + config.v() + "\".");
				}
				finally
				{
					if(fs != null) { try { fs.KG(); } catch(System.IO.IOException) { } }
				}
				if(config.GN("ReadJSONFile"))
					ParseJsonResponse(result.j(), "");
				else
					this.ParseXmlResponse(result.j());
			}
			else if(config.GN("NameAndEmailFormat"))
			{
				if(config.l()) return GetNameAndEmailFormat().ToString();
				SetNameAndEmailFormat(config.w());
			}
			else if(config.GN("GenerateEntryXML") && config.l())
			{
				// Builds the current entry's XML with the flag set to true, unlike the false used
				// for request bodies.
				return dqp.Cp( this.CurrentEntry().l(xmlParser.Ct(), true, activeODataVersion) );
			}
			else if(config.GN("EncodeResourcePath"))
			{
				if(config.l()) return this.A().ToString();
				bz(config.c());
			}
			else if(config.GN("RequestFormat"))
			{
				if(config.l()) return requestFormat.ToString();
				// Stored without a range check; values other than 0 and 1 only affect which Accept
				// branch applies.
				requestFormat = config.w();
			}
			else
			{
				return base.KX(config);
			}

			return "";
		}

		/// <summary>
		/// Each Fire method in this section does nothing when there is no owner.
		/// </summary>
		public void dP(string entityName)
		{
			if(owner != null) owner.FireEntity(entityName);
		}

		private void FireEntryEvent(JiV entry)
		{
			JW(entry.Si(), entry.So(), ((JeM)entry).D(), entry.O());
		}

		public void JW(string entryId, string entryTitle, string entrySummary, string entryETag)
		{
			if(owner != null) owner.FireEntry(entryId, entryTitle, entrySummary, entryETag);
		}

		public void r(string name, string type, bool nullable)
		{
			if(owner != null) owner.FireProperty(name, type, nullable);
		}

		public override void WJ(int statusCode, string description)
		{
			if(owner != null) owner.FireConnected(statusCode, description);
		}

		public override void Wf(int statusCode, string description)
		{
			base.Wf(statusCode, description);
			if(owner != null) { owner.FireDisconnected(statusCode, description); }
		}

		public override void WC(string field, string value)
		{
			// Both 4.0 and older version headers can change the active version before the header
			// event is raised.
			if(dqp.qi(field, "OData-Version") || dqp.qi(field, "DataServiceVersion"))
			{
				this.UpdateODataVersion(value);
			}
			if(owner != null)
				owner.FireHeader(field, value);
		}

		public override void TX(string name, string value, string expires, string domain, string path, bool secure)
		{
			if(owner != null)
				owner.FireSetCookie(name, value, expires, domain, path, secure);
		}

		/// <summary>
		/// Only direction 1 is forwarded for start, progress and end of a transfer; other
		/// directions are dropped.
		/// </summary>
		public override void KW(int direction)
		{
			if(direction == 1) if(owner != null) owner.FireStartTransfer(direction);
		}

		public override void JC(int direction, long bytesTransferred, int percentDone, byte[] text)
		{
			if(direction == 1) if(owner != null) owner.FireTransfer(direction, bytesTransferred, percentDone, text);
		}

		public override void Km(int direction)
		{
			if(direction == 1) if(owner != null) owner.FireEndTransfer(direction);
		}

		public override void WX(int errorCode, string description)
		{
			if(owner != null) owner.FireError(errorCode, description);
		}

		public override void LK(string httpVersion, int statusCode, string description)
		{
			if(owner != null) owner.FireStatus(httpVersion, statusCode, description);
		}

		public override void LP(int logLevel, string message, string logType)
		{
			if(owner != null)
				owner.FireLog(logLevel, message, logType);
		}
	}
}
