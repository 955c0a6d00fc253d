/*
 * Acts as an OData client on top of its base class. It builds request URLs from the service root,
 * resource path, custom query and the $filter, $orderby, $select, $skip, $top and $skiptoken
 * options, then sends them through SendRequest. Replies go to ParseJson when fH() equals
 * application/json and to ParseXml otherwise; ParseXml handles edmx metadata, Atom feeds, single
 * entries and error documents. Parsed entries, entity sets, entity types and complex types are
 * kept in lists, each with a cursor index, and selecting an entity set or property resets the
 * cursors that depend on it. Events are forwarded to the owner given to the constructor, when it
 * is a jXm.
 */
using System;
using System.Globalization;
using System.IO;

namespace priveRo
{
	/// <summary>
	/// The query strings, resource path and cursors below are only stored by their setters. They
	/// are read when the next URL is built or the next reply is parsed.
	/// </summary>
	internal sealed class YmT : YGd
	{
        // BOM
        private static byte[] Utf8Bom = new byte[] { 0xEF, 0xBB, 0xBF };

		/// <summary>
		/// The codes are ordered so that tests like "&lt; VersionV4" pick the pre-4.0 behaviour
		/// (Atom Accept header, Association parsing). VersionAuto sorts above VersionV4, so auto is
		/// never treated as older.
		/// </summary>
		private const int VersionV2 = 0;
		private const int VersionV3 = 1;
		private const int VersionV4 = 2;
		private const int VersionAuto = 3;

		/// <summary>
		/// Values of requestFormat, which is set through the RequestFormat setting in gP. UseJson
		/// is true only for FormatJson together with VersionV4.
		/// </summary>
		private const int FormatJson = 0;
		private const int FormatAtom = 1;

		/// <summary>
		/// Action codes handed to Uj through SendRequest; q maps verb names onto them.
		/// </summary>
		private const int ActionGet = 1;
		private const int ActionPost = 2;
		private const int ActionHead = 3;
		private const int ActionPut = 5;
		private const int ActionDelete = 6;

		/// <summary>
		/// Compared with the result of json.jY() in ParseJson and in t.
		/// </summary>
		private const int JsonArray = 1;
		private const int JsonString = 2;
        
		/// <summary>
		/// xmlDoc receives XML replies in ParseXml and json receives JSON replies in ParseJson;
		/// both are disposed in gZ.
		/// </summary>
		private jHp xmlDoc;
        private YAp json;
		/// <summary>
		/// Receives every Fire call. It stays null when the constructor's first argument is not a
		/// jXm, and events are then dropped.
		/// </summary>
		private jXm owner=null;
		private String serviceRootUri = "";
		private String resourcePath = "";
		private String customQuery = "";
		private String queryFilter = "";
		private String queryOrderBy = "";
		private String querySelect = "";
		private String querySkip = "";
		private String queryTop = "";
		/// <summary>
		/// Set from the $skiptoken= part of the last next link seen by a parser, or by N. TL
		/// appends it as $skiptoken, and resetHeaders does not clear it.
		/// </summary>
		private String nextPageToken = "";
		/// <summary>
		/// Cursors into entitySets, the current entity type's properties, the selected complex
		/// type's properties, the navigation properties and complexTypes. Getters treat an
		/// out-of-range cursor as nothing selected.
		/// </summary>
		private int entitySetIndex;
		private int propertyIndex;
		private int complexPropertyIndex;
		private int navPropertyIndex;
		private int complexTypeIndex;

		private Yfm feedInfo = new Yfm();
		private int entryIndex;
		private jRA entries = new jRA();
		/// <summary>
		/// Kept between 0 and 2 by SetNameAndEmailFormat and passed to the current entry's R on
		/// both read and write.
		/// </summary>
		private int nameAndEmailFormat;
		private jRA entitySets = new jRA();
		private jRA entityTypes = new jRA();
		private jRA complexTypes = new jRA();
		/// <summary>
		/// Returned by CurrentEntry when entryIndex is out of range. Entry getters and setters on
		/// an empty list therefore act on this placeholder instead of throwing.
		/// </summary>
		private YmX emptyEntry = new YmX();


		/// <summary>
		/// Filled from an Atom count element; text that fails to parse leaves it at 0.
		/// </summary>
		private int entryCount;
		private string requestHeaders = "";
		/// <summary>
		/// odataVersion is what the caller asked for. effectiveVersion starts equal to it, but
		/// UpdateVersion can change it from OData-Version or DataServiceVersion response headers.
		/// </summary>
		private int odataVersion = VersionAuto;
		private int effectiveVersion = VersionAuto;
        private int requestFormat = 0;
        private bool encodeResourcePath = true;

		/// <summary>
		/// resetHeaders must run after both parsers are created, because it calls xmlDoc.Ef and
		/// json.D.
		/// </summary>
		public YmT(Object _valueType,Object _valueParent) : base(_valueType, _valueParent)
		{
			if(_valueType is jXm)
			{
				owner = (jXm)_valueType;
			}
			xmlDoc = new jHp(null, _valueParent);
			this.json = new YAp(null, _valueParent);
			
			resetHeaders();
		}

		/// <summary>
		/// Both parsers are disposed before the base class handles the call.
		/// </summary>
		override public void gZ(bool chainedCall) 
		{
			if (xmlDoc != null)
				xmlDoc.Dispose();
			if (this.json != null)
				this.json.Dispose();
			base.gZ(chainedCall);
		}

		/// <summary>
		/// Kept apart from the base headers. SendRequest appends these to the base headers for a
		/// single send.
		/// </summary>
		override public void mn(string sRequestHeaders) 
		{
			requestHeaders = YAY.p(sRequestHeaders);
		}


		override public String SW()
		{
			return requestHeaders;
		}

		public bool E()
		{
			return encodeResourcePath;
		}

		public void A(bool enabled)
		{
			encodeResourcePath = enabled;
		}

		public void N(string nextPageToken_)
		{
			nextPageToken = nextPageToken_;
		}

		public string i()
		{
			return nextPageToken;
		}

		public Yfm b()
		{
			return feedInfo;
		}

		public void G(Yfm errorInfo_)
		{
			feedInfo = errorInfo_;
		}

		/// <summary>
		/// All the entry accessors below go through CurrentEntry, so with no entries they read and
		/// write emptyEntry.
		/// </summary>
		public string C()
		{
			return CurrentEntry().SQ();
		}

		public void s(string entityID_)
		{
			CurrentEntry().Kf(entityID_);
		}

		/// <summary>
		/// The value is formatted by the entry according to nameAndEmailFormat (0 to 2).
		/// </summary>
		public string k()
		{
			return CurrentEntry().R(nameAndEmailFormat);
		}

		public void p(string value_)
		{
			CurrentEntry().R(nameAndEmailFormat, value_);
		}

		public int H()
		{
			return entries.Count;
		}

		public string G()
		{
			return CurrentEntry().M();
		}

		public void u(string eTag_)
		{
			CurrentEntry().t(eTag_);
		}

		public int u()
		{
			return entryIndex;
		}

		/// <summary>
		/// Index -1 empties the entry list and replaces the placeholder. Any other index must be
		/// valid, and it also moves resourcePath to that entry. With 3 entries, f(3) throws 432 and
		/// f(2) selects the last entry.
		/// </summary>
		public void f(int _index)
		{
			if (_index == -1)
			{
				entryIndex = 0;
				entries.Clear();
				emptyEntry = new YmX();
			}
			else
			{				
				if (_index < 0 || _index >= H()) 
				{
					throw new jRH(432, "Invalid index (out of bounds).");
				}
				SelectEntry(_index);
			}
		}

		/// <summary>
		/// Overwrites resourcePath with the entry's G(), so TF, TT, TL, Ti and t then address that
		/// entry. It does no range check; an invalid index yields emptyEntry's value.
		/// </summary>
		private void SelectEntry(int _index)
		{
			entryIndex = _index;

			resourcePath = CurrentEntry().G();
		}

		/// <summary>
		/// The bounds check lets entryIndex point past the end without an exception.
		/// </summary>
		private YmX CurrentEntry()
		{
			if (entryIndex < 0 || entryIndex >= H())
				return emptyEntry;
			return (YmX) entries[entryIndex];
		}

		public jRA A()
		{
			return CurrentEntry().t();
		}

		public jRA p()
		{
			return CurrentEntry().s();
		}

		public String D()
		{
			return CurrentEntry().ca();
		}

		public void t(string etag_)
		{
			CurrentEntry().PB(etag_);
		}

		public string s()
		{
			return CurrentEntry().SS();
		}

		public void v(string specificType_)
		{
			CurrentEntry().Ph(specificType_);
		}

		public String o()
		{
			return CurrentEntry().Sg();
		}

		public void D(string changeType_)
		{
			CurrentEntry().M(changeType_);
		}

		public String q()
		{
			return CurrentEntry().cq();
		}

		public string rE()
		{
			return CurrentEntry().SB();
		}

		public void NA(string id_)
		{
			CurrentEntry().mB(id_);
		}

		public string ri()
		{
			return customQuery;
		}

		public void NN(string customQuery_)
		{
			customQuery = customQuery_;
		}

		public string rb()
		{
			return queryFilter;
		}

		public void NG(string queryFilter_)
		{
			queryFilter = queryFilter_;
		}

		public string rC()
		{
			return queryOrderBy;
		}

		public void Ns(string queryOrderBy_)
		{
			queryOrderBy = queryOrderBy_;
		}

		public string rk()
		{
			return querySelect;
		}

		public void Np(string querySelect_)
		{
			querySelect = querySelect_;
		}

		public string rH()
		{
			return querySkip;
		}

		public void Nu(string querySkip_)
		{
			querySkip = querySkip_;
		}

		public string rG()
		{
			return queryTop;
		}

		public void NL(string queryTop_)
		{
			queryTop = queryTop_;
		}

		public string ru()
		{
			return resourcePath;
		}

		public void NQ(string _value)
		{
			resourcePath = _value;
		}

		public int rv()
		{
			return odataVersion;
		}

		/// <summary>
		/// Setting the version also resets effectiveVersion, which discards any version learnt from
		/// response headers.
		/// </summary>
		public void Ne(int odataVersion_)
		{
			odataVersion = odataVersion_;
			effectiveVersion = odataVersion_;
		}

		/// <summary>
		/// Returns null when no entity set is selected, because rp is then 0.
		/// </summary>
		public Ymp rA()
		{
			if (navPropertyIndex < 0 || navPropertyIndex >= rp())
                return null;
			return (Ymp)CurrentEntityType().M()[navPropertyIndex];
		}

		public int rp()
		{
			Ymj entityType = CurrentEntityType();
			if (entityType == null)
				return 0;
			return entityType.M().Count;
		}

		public int rD()
		{
			return navPropertyIndex;
		}

		public void NK(int _index)
		{			
			if (_index < 0 || _index >= rp()) 
			{
				throw new jRH(432, "Invalid index (out of bounds).");
			}
			SetNavPropertyIndex(_index);
		}

		private void SetNavPropertyIndex(int _index)
		{
			navPropertyIndex = _index;
		}
				
		public Ymb rs()
		{
			if (entitySetIndex < 0 || entitySetIndex >= rq())
                return null;
			return (Ymb)entitySets[entitySetIndex];
		}

		/// <summary>
		/// Looks up the entity set's X() among the types by namespace-qualified name. When the type
		/// is missing it throws 903 rather than returning null; it returns null only when no set is
		/// selected.
		/// </summary>
		private Ymj CurrentEntityType()
		{
			Ymb entitySet = rs();
			if (entitySet == null)
                return null;
			int iEntityType = IndexOfName(entityTypes, entitySet.X(), true);
			if (iEntityType < 0)
				throw new jRH(903, "Cannot find entity type: " + entitySet.X() + ".");
			return (Ymj) entityTypes[iEntityType];
		}

		public int rq()
		{
			return entitySets.Count;
		}

		public int FE()
		{
			return entitySetIndex;
		}

		public void Nj(int _index)
		{			
			if (_index < 0 || _index >= rq()) 
			{
				throw new jRH(432, "Invalid index (out of bounds).");
			}
			SelectEntitySet(_index);
		}

		/// <summary>
		/// Resets the property cursor, then raises one property event per property of the new type
		/// (l, p and f as name, value and key flag), then resets the navigation cursor.
		/// </summary>
		private void SelectEntitySet(int _index)
		{
			entitySetIndex = _index;
			SelectProperty(0);

			Ymj entityType = CurrentEntityType();
			if (entityType != null)
			{
				for(int i = 0; i < entityType.v().Count; i++)
				{
					YmE entityProperty = (YmE)CurrentEntityType().v()[i];
					A(entityProperty.l(), entityProperty.p(), entityProperty.f());
				}
			}
			SetNavPropertyIndex(0);
		}

		public string[] Fi()
		{
			Ymj entityType = CurrentEntityType();
			if (entityType == null)
				return null;
			return entityType.C();
		}

		public YmE Fb()
		{
			if (propertyIndex < 0 || propertyIndex >= FC ())
                return null;
			return (YmE)CurrentEntityType().v()[propertyIndex];
		}

		public int FC()
		{
			Ymj entityType = CurrentEntityType();
			if (entityType == null)
                return 0;
			return entityType.v().Count;
		}

		public int Fk()
		{
			return propertyIndex;
		}

		public void Nh(int _index)
		{			
			if (_index < 0 || _index >= FC()) 
			{
				throw new jRH(432, "Invalid index (out of bounds).");
			}
			SelectProperty(_index);
		}

		/// <summary>
		/// An out-of-range index, including 0 for a type with no properties, only sets
		/// propertyIndex to 0 and leaves complexTypeIndex as it was. A valid index looks up the
		/// complex type named by the property's p(); a non-complex property gives -1, which FH
		/// treats as none.
		/// </summary>
		private void SelectProperty(int _index)
		{			
			if (_index < 0 || _index >= FC()) 
			{
            propertyIndex = 0;
			} else {
			propertyIndex = _index;
			complexTypeIndex = IndexOfName(complexTypes, Fb().p(), true);
			SetComplexPropertyIndex(0);
			}
		}

		public YmY FH()
		{
			if (complexTypeIndex < 0 || complexTypeIndex >= complexTypes.Count)
                return null;
			return (YmY)complexTypes[complexTypeIndex];
		}

		public YmE FG()
		{
			YmY complexType = FH();
			if (complexType == null)
                return null;
			if (complexPropertyIndex < 0 || complexPropertyIndex >= complexType.v().Count)
                return null;
			return (YmE)complexType.v()[complexPropertyIndex];
		}

		public int Fu()
		{
			YmY complexType = FH();
			if (complexType == null)
                return 0;
			return complexType.v().Count;
		}

		public int Fv()
		{
			return complexPropertyIndex;
		}

		public void Nc(int _index)
		{			
			if (_index < 0 || _index >= Fu()) 
			{
				throw new jRH(432, "Invalid index (out of bounds).");
			}
			SetComplexPropertyIndex(_index);
		}

		private void SetComplexPropertyIndex(int _index)
		{
			complexPropertyIndex = _index;
		}

		public string FA()
		{
			return serviceRootUri;
		}

		public void Ny(string serviceRootURI_)
		{
			serviceRootUri = serviceRootURI_;
		}
		
		private int GetNameAndEmailFormat()
		{
			return nameAndEmailFormat;
		}

		/// <summary>
		/// Accepts 0, 1 or 2; for example, 3 throws 905.
		/// </summary>
		private void SetNameAndEmailFormat(int nameAndEmailFormat_)
		{
			if (nameAndEmailFormat_ < 0 || nameAndEmailFormat_ > 2)
				throw new jRH(905, "NameAndEmailFormat must be between 0 and 2.");

			nameAndEmailFormat = nameAndEmailFormat_;
		}

		/// <summary>
		/// Clears the schema lists, entries, headers and parser contents, and reverts path encoding
		/// and the version. It leaves serviceRootUri, resourcePath, the query options,
		/// nextPageToken, requestFormat and nameAndEmailFormat untouched.
		/// </summary>
		private void resetHeaders()
		{
			entitySets.Clear();
			entityTypes.Clear();
			complexTypes.Clear();
			entitySetIndex = 0;
			propertyIndex = 0;
			complexPropertyIndex = 0;
			navPropertyIndex = 0;
			complexTypeIndex = 0;
			requestHeaders = "";
			feedInfo = new Yfm();
			emptyEntry = new YmX();
			entryIndex = 0;
			entries.Clear();
			xmlDoc.Ef();
            json.D();
			entryCount = 0;
            encodeResourcePath = true;
			// Ne puts both the requested and the effective version back to auto.
			Ne(VersionAuto);
			base.BV();
		}

		/// <summary>
		/// True for null or empty; whitespace counts as non-empty.
		/// </summary>
		internal static bool Nw(string _str)
		{
			return ((_str == null) || (_str.Length <= 0));
		}

		/// <summary>
		/// Case-insensitive comparison using invariant casing. It returns false when either side is
		/// null or empty, so two empty strings do not match.
		/// </summary>
		internal static bool X(string _str, string _strCompare)
		{
			if (Nw(_str) || Nw(_strCompare))
			{
				return false;
			}

			return _str.ToLower(CultureInfo.InvariantCulture).Equals(_strCompare.ToLower(CultureInfo.InvariantCulture));
		}

		private string AppendPath(string _url, string _segment, bool _urlEncode)
		{
			if (Nw(_segment))
				return _url;

			if (Nw(_url))
				return _segment;

			if (_urlEncode)
			{
				_segment = DI(_segment, false);
			}

			return _url + (_url.EndsWith("/", StringComparison.Ordinal) ? "" : "/") + _segment;
		}

		/// <summary>
		/// Uses ? for the first parameter and &amp; once the URL contains any ?. For example,
		/// "svc/People" plus "a=1" and then "b=2" gives "svc/People?a=1&amp;b=2".
		/// </summary>
		private string AppendQuery(string _url, string _param)
		{
			if (Nw(_param))
				return _url;
			return _url + (_url.IndexOf("?", StringComparison.Ordinal) < 0 ? "?" : "&") + _param;
		}

		/// <summary>
		/// Empty text sends jpZ.T as the body; other text is converted with uor.R.
		/// </summary>
		private void SendText(int _action, string _url, string _text)
		{
			if (Nw(_text))
			{
				SendRequest(_action, _url, jpZ.T);
			}
			else
			{
				byte[] bytes = uor.R(_text);
				SendRequest(_action, _url, bytes);
			}
		}
		
		/// <summary>
		/// The base headers gain this object's own header string only for this call. They are set
		/// to empty right after Uj, so If-Match and version headers added before the call also last
		/// for one request.
		/// </summary>
		private void SendRequest(int _action, string _url, byte[] _bytes)
		{
			jRH eIpwOrig = null;

			cQ(1);
			mc(_url);

			TL(_bytes);

			if (SW().Length > 0)
				base.mn(base.SW() + SW());

			byte[] txt;
			string str;
			bool IsJSON = false;

			// A failure in Uj is held back so that the reply body can still be read and used as
			// the error text.
			try
			{
				Uj(_action);
			}
			catch (jRH eIPW)
			{
				eIpwOrig = eIPW;
			}

			base.mn("");

			txt = ts();
			str = "";

			// A UTF-8 byte order mark at the start of the body is skipped before decoding.
			if (jRc.p(txt, Utf8Bom))
			{
				str = uor.C(txt, Utf8Bom.Length, txt.Length - Utf8Bom.Length);
			}
			else
			{
				str = uor.p(txt);
			}

			// The original error is rethrown when the body is empty, or when its code is 151 and
			// Ty(fE()) starts with "4". Any other failure that has a body becomes error 902
			// carrying the body text.
			if (eIpwOrig != null)
			{
				if (Nw(str) || (eIpwOrig.t() == 151 && Ty(fE()).StartsWith("4", StringComparison.Ordinal)))
					throw eIpwOrig;
				else
					throw new jRH(902, str);
			}
			// An empty successful body leaves entries and schema as they were.
			if (Nw(str))
				return;

			// Only an exact, case-sensitive match selects the JSON parser; anything else is parsed
			// as XML.
			IsJSON = fH().Equals("application/json");

			if (IsJSON)
			{
				// The raw Content-Type header value is handed to ParseJson, which passes it to
				// YmX.s for every entry it builds.
				YGw type = jYX.R(stn, "Content-Type");

				string contentType = type.BV();

				ParseJson(str, contentType);
			}
			else
			{
				ParseXml(str);
			}
		}

		private void ParseJson(string _json, string _mimetype)
		{
			this.json.D();
			this.json.f(true);
			this.json.C(true);
			this.json.gf(_json);
			this.json.gC("/");

            int odataVersionNum = YmX.s(_mimetype);

			if (this.json.gw("/json/@odata.context"))
			{
				string metadata = this.json.EL();

				if (this.json.gw("/json/value"))
				{
					if (this.json.jY() == JsonArray)
					{
						entries.Clear();
						String str = "";
						int i = 1;
						// Walks the top-level members by 1-based position while json.gw accepts
						// the path, so value and @odata.nextLink are found in either order.
						while (this.json.gw("/json/[" + i++ + "]"))
						{
							str = this.json.jR();
							if (X("value", str))
							{
								int j = 1;
								// Moves from [1] to ../[2], ../[3] and so on until gw rejects the
								// path; j is the position given to each YmX.
								String path = "[1]";
								while (this.json.gw(path))
								{
									// The path given to each entry uses the 1-based position
									// entries.Count + 1. FindEntry later reads that number back as
									// a 1-based index for JSON paths.
									YmX entry = new YmX(this.json.F, j, this.json.EE(), "/json/value/[" + (entries.Count + 1) + "]/", odataVersionNum, metadata, resourcePath);
									entries.Add(entry);
									RaiseEntry(entry);

									path = "../[" + ++j + "]";
								}
							}
							else if (X("@odata.nextLink", str))
							{
                                string nextLinkTmp;
                                nextLinkTmp = this.json.EL();
                                // The position just after $skiptoken= and the link length go to
                                // jRj.FS to obtain the new nextPageToken. A link without
                                // $skiptoken= keeps the previous token.
                                int nextLinkPos = nextLinkTmp.IndexOf("$skiptoken=", StringComparison.Ordinal);
                                if (nextLinkPos >= 0)
                                {
                                    nextLinkPos += "$skiptoken=".Length;
                                    nextPageToken = jRj.FS(nextLinkTmp, nextLinkPos, nextLinkTmp.Length);
                                }
							}
						}
					}
					// This also runs when value is not an array; in that case the earlier entries
					// are kept and resourcePath is taken from entry 0.
					SelectEntry(0);
				}
				else // Single
				{
					// A single entity replaces the list with one entry rooted at /json/. A
					// non-empty @odata.etag member is stored on it.
					entries.Clear();
					this.json.gC("/json");
                    YmX entry = new YmX(this.json.tbm, 1, this.json.EE(), "/json/", odataVersionNum, metadata, resourcePath);
					if (this.json.gw("/json/@odata.etag"))
					{
						string eTag = this.json.EL();
						if (!Nw(eTag))
							entry.t(eTag);
					}
					entries.Add(entry);
					RaiseEntry(entry);
					SelectEntry(0);
				}
			}
			else if (this.json.gw("/json/error"))
			{
				// Builds "Code: X, Message: Y", with the comma only when both parts are present.
				// With neither part present it still throws 902, with an empty message.
				string errorStr = "";
				if (this.json.gw("/json/error/code"))
				{
					errorStr = errorStr + "Code: " + this.json.EL();
				}
				if (this.json.gw("/json/error/message"))
				{
					if (!Nw(this.json.EL()))
					{
						if (!Nw(errorStr))
							errorStr += ", ";
						errorStr = errorStr + "Message: " + this.json.EL();
					}
				}
				throw new jRH(902, errorStr);
			}
		}

		/// <summary>
		/// Dispatches on the tag name, compared case-insensitively: edmx, feed, entry or error. Any
		/// other tag is ignored.
		/// </summary>
		private void ParseXml(string _csdl)
		{
			xmlDoc.Ef();
			xmlDoc.z(false);
			xmlDoc.vA(true);
			xmlDoc.TL(_csdl);
			xmlDoc.CC("/");

			string tag = xmlDoc.Eq();

			if (X(tag, "edmx"))
			{
				ParseSchema();
			}
			else if (X(tag, "feed"))
			{
				entries.Clear();
				xmlDoc.CC("/feed");
				
				feedInfo.mS(xmlDoc.uia);

				// Children are walked in order. index counts every child, while the path uses
				// entries.Count + 1, so the second entry after two links gets index 3 but the path
				// /feed/entry[2].
				jHc child = xmlDoc.uia.u();
				int index = 0;
				while (child != null)
				{
					if (X("entry", child.v()))
					{
						YmX entry = new YmX(child, xmlDoc.uia, index, "", "/feed/entry[" + (entries.Count + 1) + "]");
						entries.Add(entry);
						RaiseEntry(entry);
					}
					else if (
						X("link", child.v())
						&&
						child.u("rel", "next")
						) 
					{
						// Only the href of a link child that passes the rel/next test is read, and
						// the loop stops at the first href.
						for (int i = 0; i < child.uhk.Count; i++)
						{
							jHH attribute = (jHH)child.uhk[i];
							if (X(attribute.X(), "href"))
							{
								string nextLinkTmp;
                                nextLinkTmp = attribute.A();
                                int nextLinkPos = nextLinkTmp.IndexOf("$skiptoken=", StringComparison.Ordinal);
                                if (nextLinkPos >= 0)
                                {
                                    nextLinkPos += "$skiptoken=".Length;
                                    nextPageToken = jRj.FS(nextLinkTmp, nextLinkPos, nextLinkTmp.Length);
                                }
								break;
							}
						}
					}
					else if (X("count", child.v())) 
					{
						// A count that fails to parse sets entryCount to 0 instead of failing the
						// whole feed.
						try
						{
							entryCount = jRj.cT(xmlDoc.sD());
						}
						catch (Exception)
						{
							entryCount = 0;
						}
					}

					child = child.A();
					index++;
				}
				// With no entry children, resourcePath is taken from the placeholder entry.
				SelectEntry(0);
			}
			else if (X(tag, "entry"))
			{					
				entries.Clear();
				xmlDoc.CC("/entry");
				YmX entry = new YmX(xmlDoc.uia, xmlDoc.uia, 0, "", "/entry");
				
				// The element's etag attribute is preferred; when it is empty, the ETag response
				// header is used instead.
				string eTag = xmlDoc.vK("etag");
				if (Nw(eTag))
					eTag = GetETagHeader();
				if (!Nw(eTag))
					entry.t(eTag);

				entries.Add(entry);
				RaiseEntry(entry);
				SelectEntry(0);
			}
            else if (X(tag, "error"))
			{
				// Same format as the JSON error, except that an empty code is skipped here.
				string errorStr = "";
				if (xmlDoc.CJ("/error/code"))
				{
					if (!Nw(xmlDoc.sD())) errorStr = errorStr + "Code: " + xmlDoc.sD();
				}
				if (xmlDoc.CJ("/error/message"))
				{
					if (!Nw(xmlDoc.sD()))
					{
						if (!Nw(errorStr))
							errorStr += ", ";
						errorStr = errorStr + "Message: " + xmlDoc.sD();
					}
				}
                                throw new jRH(902, errorStr);
			}
		}

		/// <summary>
		/// Returns the BV() of the first header in stn whose BP() equals etag in any case, or an
		/// empty string when there is none.
		/// </summary>
		private string GetETagHeader()
		{
			for (int i = 0; i < stn.Count; i++)
			{
				YGw header = (YGw)stn[i];
				if (X(header.BP(), "etag"))
				{
					return header.BV();
				}
			}
			return "";
		}

		/// <summary>
		/// Only the edmx namespace shown here together with Version exactly "4.0" counts as version
		/// 4; every other pair is treated as version 3.
		/// </summary>
		private static int DetectVersion(string _namespace, string _version)
		{
            if (_namespace.Equals("http://docs.oasis-open.org/odata/ns/edmx") && _version.Equals("4.0"))
			    return VersionV4;
            return VersionV3;
		}

		/// <summary>
		/// Rebuilds the schema lists from the metadata document and zeroes every cursor.
		/// Association elements are gathered only below version 4 and are then wired into the
		/// navigation properties.
		/// </summary>
		private void ParseSchema()
		{
			entitySets.Clear();
			entityTypes.Clear();
			complexTypes.Clear();

			jRA associations = new jRA();

			int odataVersionNum;
			int iSchema;
            complexPropertyIndex = complexTypeIndex = navPropertyIndex = propertyIndex = entitySetIndex = 0;

            xmlDoc.CC("/Edmx");
            odataVersionNum = YmT.DetectVersion(xmlDoc.EK(), xmlDoc.vK("Version"));

			xmlDoc.CC("/Edmx/DataServices");
			iSchema = 1;
			// Schemas are visited by 1-based position until CL rejects Schema[n]. Inside each
			// schema the child elements are visited by position and dispatched by their tag.
			while (xmlDoc.CL("/Edmx/DataServices/Schema[" + iSchema + "]"))
			{
				String sNamespace = xmlDoc.vK("Namespace");
				int elementCount = xmlDoc.EW();
				for (int i = 1; i <= elementCount; i++)
				{
					String iSchemaElementPath = "/Edmx/DataServices/Schema[" + iSchema + "]/[" + i + "]";

					xmlDoc.CC(iSchemaElementPath);
					if (X(xmlDoc.Eq(), "EntityContainer"))
					{
						int j = 1;
						// Each entity set is announced to the owner through Gs as soon as it is
						// read, before the rest of the schema is parsed.
						while (xmlDoc.CL(iSchemaElementPath + "/EntitySet[" + j + "]"))
						{
							Ymb entitySet = new Ymb(sNamespace, xmlDoc, odataVersionNum);
							Gs(entitySet.l());
							entitySets.Add(entitySet);
							j++;
						}
					}
					else if (X(xmlDoc.Eq(), "EntityType"))
					{
						entityTypes.Add(new Ymj(sNamespace, xmlDoc, odataVersionNum));
					}
					else if (X(xmlDoc.Eq(), "ComplexType"))
					{
						complexTypes.Add(new YmY(sNamespace, xmlDoc, odataVersionNum));
					}
					else if (odataVersionNum < VersionV4 && X(xmlDoc.Eq(), "Association"))
					{
						associations.Add(new Ymo(sNamespace, xmlDoc));
					}
				}
				iSchema++;
			}

			// Setup relationships
			if (odataVersionNum < VersionV4)
			{
				// Every navigation property must resolve to an association and to both of its
				// roles. A missing one throws 903 and abandons the remaining setup.
				for (int iEntityType = 0; iEntityType < entityTypes.Count; iEntityType++)
				{
					Ymj entityType = (Ymj)entityTypes[iEntityType];

					for (int iProperty = 0; iProperty < entityType.M().Count; iProperty++)
					{
						Ymp entityProperty = (Ymp)entityType.M()[iProperty];

						// The relationship name is matched against Namespace.Name of each
						// association.
						int iAssociation = IndexOfName(associations, entityProperty.dm(), true);
						if (iAssociation < 0)
							throw new jRH(903, "Cannot find relationship: " + entityProperty.dm() + ".");
						Ymo association = (Ymo)associations[iAssociation];

						entityProperty.v(association.o());
						entityProperty.s(association.f());
						YmH fromRole = association.q(entityProperty.t());
						if (fromRole == null)
							throw new jRH(903, "Cannot find from role: " + entityProperty.t() + ".");
						entityProperty.X(fromRole.o());
						entityProperty.N(fromRole.i());
						entityProperty.H(fromRole.k());
						entityProperty.D(fromRole.f());
						// A zero R() is not copied. Because both roles feed the same J setter, a
						// non-zero value from the to role overwrites the one from the from role.
						if (fromRole.R() != 0)
							entityProperty.J(fromRole.R());
						YmH toRole = association.q(entityProperty.l());
						if (toRole == null)
							throw new jRH(903, "Cannot find to role: " + entityProperty.l() + ".");
						entityProperty.u(toRole.o());
						entityProperty.k(toRole.i());
						entityProperty.R(toRole.k());
						entityProperty.M(toRole.f());
						if (toRole.R() != 0)
							entityProperty.J(toRole.R());
					}
				}
			}

			// Selects the first entity set, raising its property events. It throws 432 when the
			// metadata has no entity sets, after the lists have already been rebuilt.
			Nj(0);
		}

		/// <summary>
		/// With _namespace true, each item is compared as M() + "." + l(), so "NS.Person" matches M
		/// "NS" and l "Person". With false, only l() is compared. Returns -1 for an empty name or
		/// no match.
		/// </summary>
		private int IndexOfName(jRA _collection, string _name, bool _namespace)
		{
			if (Nw(_name))
                return -1;

			for (int i = 0; i < _collection.Count; i++)
			{
				YmI item = (YmI)_collection[i];
                if (X(_name, (_namespace ? item.M()+"." : "") + item.l()))
				{
					return i;
				}
			}

			return -1;
		}

        /// <summary>
        /// Maps an XPath to the entry it refers to. In Atom, "entry[n]" is 1-based. In JSON,
        /// "/json/value/[n]" is also 1-based. Returns null for an index out of range or one that
        /// cannot be parsed.
        /// </summary>
        private YmX FindEntry(string _xPath)
        {
            if (Nw(_xPath)) return null;

            // Lowercasing only this local copy makes the searches below case-insensitive; callers
            // still pass the original text to GetInnerXPath.
            _xPath = _xPath.ToLower(CultureInfo.InvariantCulture);

            bool isEntryV4 = false;
            int indexPos = _xPath.IndexOf("entry[", StringComparison.Ordinal);
            if (indexPos < 0)
            {
                indexPos = _xPath.IndexOf("/json/value/[", StringComparison.Ordinal);
                isEntryV4 = true;
            }
            else
            {
                isEntryV4 = false;
            }
            if (indexPos >= 0)
            {
                // The first "]/" ends the number, so "/feed/entry[2]/title" yields "2". A path
                // with no "]/" after the index returns null.
                int endPos = _xPath.IndexOf("]/", StringComparison.Ordinal);
                if (endPos != -1)
                {
                    string indexStr;
                    // 13 and 6 are the lengths of "/json/value/[" and "entry[".
                    if (isEntryV4)
                        indexStr = jRj.FS(_xPath, indexPos + 13, endPos);
                    else
                        indexStr = jRj.FS(_xPath, indexPos + 6, endPos);
                    int index = 0;
                    try
                    {
                        index = Int32.Parse(indexStr);
                    }
                    catch (Exception)
                    {
                        return null;
                    }
                    // Both forms turn the 1-based number into a list index. 0, a negative number
                    // or a number above the entry count gives null.
                    if (isEntryV4 && index > 0 && index <= H())
                    {
                        return (YmX)entries[index - 1];
                    }
                    else if (!isEntryV4 && index > 0 && index <= H())
                    {
                        return (YmX)entries[index - 1];
                    }
                    return null;
                }
            }
            else
            {
                // A path without an index but containing entry/ or json/ means the first entry, or
                // the placeholder when the list is empty. A relative path means the current entry.
                if (_xPath.IndexOf("entry/", StringComparison.Ordinal) >= 0 || _xPath.IndexOf("json/", StringComparison.Ordinal) >= 0)
                {
                    if (H() > 0)
                        return (YmX)entries[0];

                    return emptyEntry;
                }
                else if (_xPath[0] != '/')
                {
                    return CurrentEntry();
                }
                return null;
            }
            return null;
        }
		
		/// <summary>
		/// Strips the part of the path that selects the entry, leaving a path relative to that
		/// entry. An empty result makes ND and C throw 207.
		/// </summary>
		private string GetInnerXPath(string _xPath, YmX _entry)
		{
			if(Nw(_xPath)) return "";
			// _entry.p() chooses between the prefix-stripping forms here and the properties/ forms
			// in the else branch.
			if (_entry != null && _entry.p())
			{
				int iEntryPos = _xPath.IndexOf("entry[", StringComparison.Ordinal);
				if (iEntryPos >= 0)
				{
					int iEntryEndBeginPos = _xPath.IndexOf("]/", iEntryPos, StringComparison.Ordinal);
					return jRj.Sy(_xPath, iEntryEndBeginPos + 2);
				}
				else if (_xPath.IndexOf("entry/", StringComparison.Ordinal) >= 0)
				{
					return jRj.Sy(_xPath, 6);
				}
				else if (_xPath.IndexOf("json/value/[", StringComparison.Ordinal) >= 0)
				{
					// The search starts at 12, past "json/value/[". For "/json/value/[2]/Name" the
					// "]/" is found at 14 and "Name" is returned.
					iEntryPos = _xPath.IndexOf("]/", 12, StringComparison.Ordinal);
					if (iEntryPos < 0) return "";
					return jRj.Sy(_xPath, iEntryPos + 2);
				}
				else if (_xPath.IndexOf("json/", StringComparison.Ordinal) >= 0)
				{
					// A fixed cut of 5 characters, so "json/Name" gives "Name".
					return jRj.Sy(_xPath, 5);
				}
				else
				{
					return _xPath;
				}
			}
			else
			{ 
				// Cuts the path back to start at properties/, or at content/properties/ when
				// present. For example, "/feed/entry[1]/content/properties/Name" becomes
				// "content/properties/Name".
				int contentPos = _xPath.IndexOf("properties/", StringComparison.Ordinal);
				if (contentPos >= 0)
				{
					if (_xPath.IndexOf("content/properties/", StringComparison.Ordinal) >= 0)
					{
						contentPos = _xPath.IndexOf("content/properties/", StringComparison.Ordinal);
					}
					return jRj.Sy(_xPath, contentPos);
				}
				else
				{
					// When the path has no properties/, the entry's first complex-type path up to
					// and including properties/ (11 characters) is put in front of it and the
					// method recurses. With no complex types the result is empty.
					String sComplexXPath = null;
					if (_entry != null && _entry.s().Count != 0)
					{
						Ymw rootComplexType = (Ymw)_entry.s()[0];
						sComplexXPath = rootComplexType.M();
					}
					if (sComplexXPath != null)
					{
						int iPos = sComplexXPath.IndexOf("properties/", StringComparison.Ordinal);
						_xPath = jRj.FS(sComplexXPath, 0, iPos + 11) + _xPath;
						return GetInnerXPath(_xPath, _entry);
					}
					else
					{
						return "";
					}
				}
			}
		}

		/// <summary>
		/// A plain case-insensitive substring search over the base headers followed by this
		/// object's own headers.
		/// </summary>
		private bool HasRequestHeader(string name_)
		{
			String str = base.SW() + requestHeaders;
			if (Nw(str)) 
                return false;
            str = str.ToLower(CultureInfo.InvariantCulture);
            return str.IndexOf(name_.ToLower(CultureInfo.InvariantCulture), StringComparison.Ordinal) >= 0;
		}

		/// <summary>
		/// Maps the header value by prefix: 4.0 to V4, 3.0 to V3, 2.0 and 1.0 to V2, auto to auto.
		/// Anything else, such as "5.0", keeps the current value. A change is logged at level 1.
		/// </summary>
		private void UpdateVersion(string sVersion)
		{
			if (!jRj.LU(sVersion))
			{
				int iVersion = this.effectiveVersion;
				if (sVersion.StartsWith("4.0", StringComparison.Ordinal))
					iVersion = VersionV4;
				else if (sVersion.StartsWith("3.0", StringComparison.Ordinal))
					iVersion = VersionV3;
				else if (sVersion.StartsWith("2.0", StringComparison.Ordinal))
					iVersion = VersionV2;
				else if (sVersion.StartsWith("1.0", StringComparison.Ordinal))
					iVersion = VersionV2;
                else if (jRj.SA(sVersion, "auto"))
                    iVersion = VersionAuto;

				if (iVersion != this.effectiveVersion)
				{
					Ir(1, "Changing OData Version to " + sVersion, "Info");
					this.effectiveVersion = iVersion;
				}
			}
		}

		/// <summary>
		/// Asks for Atom/XML below version 4 or whenever Atom is requested, full-metadata JSON for
		/// version 4 with JSON, and verbose JSON for auto with JSON. Other requestFormat values
		/// with version 4 or auto set no Accept value.
		/// </summary>
		private void SetAccept()
		{
			if (this.effectiveVersion < VersionV4 || this.requestFormat == FormatAtom)
			{
				cx("application/atom+xml,application/atomsvc+xml,application/xml");
			}
			else if (this.effectiveVersion == VersionV4 && this.requestFormat == FormatJson)
			{
				cx("application/json;odata.metadata=full");
			}
			else if (this.requestFormat == FormatJson)
			{
				cx("application/json;odata=verbose");
			}
		}

		/// <summary>
		/// Auto sends both the 4.0 and the 3.0 maximum headers. Each header is added only when its
		/// name is not already present.
		/// </summary>
		private void AddVersionHeaders()
		{
			switch (effectiveVersion)
			{
				case VersionV4:
					AddRequestHeader("OData-MaxVersion", "4.0");
					break;
				case VersionV3:
					AddRequestHeader("MinDataServiceVersion", "3.0");
					AddRequestHeader("MaxDataServiceVersion", "3.0");
					break;
				case VersionV2:
					AddRequestHeader("MinDataServiceVersion", "2.0");
					AddRequestHeader("MaxDataServiceVersion", "2.0");
					break;
                default:
			        AddRequestHeader("OData-MaxVersion", "4.0");
			        AddRequestHeader("MaxDataServiceVersion", "3.0");
			        break;
			}
		}

		/// <summary>
		/// The new header is put in front of the base header string.
		/// </summary>
		private void AddRequestHeader(string name_, string value_)
		{
			if (!HasRequestHeader(name_))
			{
				string tmp = name_ + ": " + value_ + "\r\n" + base.SW();
				base.mn(tmp);
			}
		}

		/// <summary>
		/// Auto never counts as version 4 here, so auto requests use the Atom body.
		/// </summary>
		private bool UseJson()
		{
			return (effectiveVersion == VersionV4 && requestFormat == FormatJson);
		}

        // Public methods

        public void TF()
		{
            // In auto mode the metadata is fetched first. Its response headers may change
            // effectiveVersion before the body format is chosen, and ParseSchema resets the entity
            // set selection.
            if (effectiveVersion == VersionAuto)
            {
                TE();
            }
            SetAccept();
			AddVersionHeaders();
			if (UseJson())
			{
				mF("application/json");
                YmX entry = CurrentEntry();
				string url = serviceRootUri;
				url = AppendPath(url, resourcePath, E());
				url = AppendQuery(url, customQuery);
				// The JSON body comes from entry.A(). The Atom body is serialised with the
				// document's namespace list and effectiveVersion.
				SendRequest(ActionPost, url, entry.A());
			}
			else
			{
				mF("application/atom+xml");
                YmX entry = CurrentEntry();
				string url = serviceRootUri;
				url = AppendPath(url, resourcePath, E());
				url = AppendQuery(url, customQuery);
				SendRequest(ActionPost, url, entry.v(xmlDoc.El(), false, effectiveVersion));
			}
		}

		/// <summary>
		/// Empty input means GET. MERGE passes the verb to cU and uses the PUT action code; an
		/// unknown verb is passed to cU and keeps the GET code.
		/// </summary>
		public void q(string _httpVerb, string _url, string _text)
		{
			if (Nw(_httpVerb))
				_httpVerb = "GET";
			_httpVerb = _httpVerb.ToUpper(CultureInfo.InvariantCulture);
			int action = ActionGet;
			if (X(_httpVerb, "GET"))
			{
				action = ActionGet;
			}
			else if (X(_httpVerb, "DELETE"))
			{
				action = ActionDelete;
			}
			else if (X(_httpVerb, "HEAD"))
			{
				action = ActionHead;
			}
			else if (X(_httpVerb, "POST"))
			{
				action = ActionPost;
			}
			else if (X(_httpVerb, "PUT"))
			{
				action = ActionPut;
			}
			else if (X(_httpVerb, "MERGE"))
			{
				cU(_httpVerb);
				action = ActionPut;
			}
			else
			{
				cU(_httpVerb);
			}
			SendText(action, _url, _text);
		}

        /// <summary>
        /// Sends a delete for resourcePath, first adding If-Match from the entry's G() value when
        /// non-empty and not already set. Afterwards, if entryIndex is past the end after mQ (index
        /// 2 with the count now 2), f(1) selects the new last entry. A count of 0 leads to f(-1),
        /// which clears the list.
        /// </summary>
        public void TT()
		{
			if (!Nw(G()) && !HasRequestHeader("If-Match"))
			{
				base.mn("If-Match:" + G() + "\r\n" + base.SW());
			}

			String url = serviceRootUri;
			url = AppendPath(url, resourcePath, E());
			url = AppendQuery(url, customQuery);
			SendText(ActionDelete, url, "");
			entries.mQ(entryIndex);

			if (entryIndex >= entries.Count)
			{
				f(entries.Count - 1);
			}
		}

        /// <summary>
        /// Resolves the entry and the path inside it, then reads through the entry; an unknown
        /// entry or an empty inner path throws 207.
        /// </summary>
        public string ND(string xPath_)
        {
            YmX entry = FindEntry(xPath_);
            string innerXPath = GetInnerXPath(xPath_, entry);
            if (entry != null && !Nw(innerXPath))
            {
                return entry.mS(innerXPath);
            }
            throw new jRH(207, "Invalid xPath, please check if xPath is correct.");
        }

        /// <summary>
        /// Same resolution as ND, but writes value_ into the entry.
        /// </summary>
        public void C(string xPath_, string value_)
        {
            YmX entry = FindEntry(xPath_);
            string innerXPath = GetInnerXPath(xPath_, entry);
            if (entry != null && !Nw(innerXPath))
            {
                entry.KT(innerXPath, value_);
                return;
            }
            throw new jRH(207, "Invalid xPath, please check if xPath is correct.");            
        }

        /// <summary>
        /// A root that already contains $metadata is used as is; otherwise "$metadata" is appended
        /// without DI. An edmx reply is parsed by ParseSchema.
        /// </summary>
        public void TE()
		{
			if (Nw(serviceRootUri))
				throw new jRH(901, "The ServiceRootURI must be set before get schema.");
			String url = serviceRootUri;
            if (url.IndexOf("$metadata", StringComparison.Ordinal) < 0)
            {
                url = AppendPath(url, "$metadata", false);
            }
			SendText(ActionGet, url, "");
		}

        public void TL()
		{
			if (Nw(serviceRootUri))
				throw new jRH(901, "The ServiceRootURI must be set before do action.");
			String url = serviceRootUri;
			url = AppendPath(url, resourcePath, E());
			url = AppendQuery(url, customQuery);
			if (!Nw(queryFilter))
			{
				url = AppendQuery(url, "$filter=" + DI(queryFilter, true));
			}
			if (!Nw(queryOrderBy))
			{
                url = AppendQuery(url, "$orderby=" + DI(queryOrderBy, true));
			}
			if (!Nw(querySelect))
			{
                url = AppendQuery(url, "$select=" + DI(querySelect, true));
			}
			if (!Nw(querySkip))
			{
                url = AppendQuery(url, "$skip=" + DI(querySkip, true));
			}
			if (!Nw(queryTop))
			{
                url = AppendQuery(url, "$top=" + DI(queryTop, true));
			}
			if (!Nw(nextPageToken))
			{
                url = AppendQuery(url, "$skiptoken=" + DI(nextPageToken, true));
			}

            SetAccept();
			AddVersionHeaders();
			SendText(ActionGet, url, "");

		}

		/// <summary>
		/// Resetting goes through resetHeaders, which keeps the connection settings and query
		/// options.
		/// </summary>
		override public void Sn() 		
		{ 
			resetHeaders();
		}

		/// <summary>
		/// Entity set names are matched without a namespace prefix.
		/// </summary>
		public void NZ(string entityName_)
		{			
			int i = IndexOfName(entitySets, entityName_, false);
			if (i < 0)
				throw new jRH(432, "Could not find schema entity: " + entityName_ + ".");
			Nj(i);
		}

		/// <summary>
		/// Only properties of the current entity set's type are searched, and names are matched
		/// without a prefix.
		/// </summary>
		public void GA(string propertyName_)
		{
			Ymj entityType = CurrentEntityType();
			if (entityType == null)
				throw new jRH(432, "Could not find schema property: " + propertyName_ + ".");
			int i = IndexOfName(entityType.v(), propertyName_, false);
			if (i < 0)
				throw new jRH(432, "Could not find schema property: " + propertyName_ + ".");
			Nh(i);
		}

		/// <summary>
		/// Sets complexTypeIndex directly, without changing the property cursor. Nc(0) then throws
		/// 432 if the chosen type has no properties.
		/// </summary>
		public void GN(string typeName_)
		{			
			int i = IndexOfName(complexTypes, typeName_, false);
			if (i < 0)
				throw new jRH(432, "Could not find schema complex type: " + typeName_ + ".");
			complexTypeIndex = i;
			Nc(0);
		}

        /// <summary>
        /// Sends the whole current entry with the PUT action and adds If-Match from G() as TT does.
        /// No metadata is fetched, so in auto mode the Atom body is sent.
        /// </summary>
        public void Ti()
		{
			YmX entry = CurrentEntry();
			if (!Nw(G()) && !HasRequestHeader("If-Match"))
			{
				base.mn("If-Match:" + G() + "\r\n" + base.SW());
			}
			SetAccept();
			AddVersionHeaders();
			if (UseJson())
			{
				mF("application/json");
				String url = serviceRootUri;
				url = AppendPath(url, resourcePath, E());
				url = AppendQuery(url, customQuery);
				SendRequest(ActionPut, url, entry.A());
			}
			else
			{
				mF("application/atom+xml");
				String url = serviceRootUri;
				url = AppendPath(url, resourcePath, E());
				url = AppendQuery(url, customQuery);
				SendRequest(ActionPut, url, entry.v(xmlDoc.El(), false, effectiveVersion));
			}
		}

        /// <summary>
        /// In auto mode the metadata is fetched first, so UseJson sees the version learnt from its
        /// response headers.
        /// </summary>
        public void t(string name_, string value_)
		{
            byte[] bytes;
            bool containsProperty = true;
            String methodType = "";

            if (effectiveVersion == VersionAuto)
            {
                TE();
            }

            if (UseJson())
            {
                // The node type found in the last JSON reply is kept. A property missing from it
                // is sent as a string and is not written back locally.
                int type = JsonString;

                if (json.gw(name_))
                {
                    type = json.jY();
                }
                else
                {
                    containsProperty = false;
                }

                string odataType = o();
                // An odata.type of "NS.Person" is sent as "#NS.Person".
                if (!jRj.LU(odataType) && odataType[0] != '#') odataType = "#" + odataType;
                
                jRA props = new jRA();
                if (!jRj.LU(odataType))
                {
                    props.Add(new YmU("@odata.type", odataType, JsonString));
                }
                props.Add(new YmU(name_, value_, type));
                YmQ yJson = new YmQ();
                bytes = yJson.o(props);
                methodType = "PATCH";

                mF("application/json");
            }
            else
            {
                // name_ is used as a path into the last XML reply. The new element copies every
                // namespace in xmlDoc.El() and every attribute of the target, with value_ as its
                // content.
                xmlDoc.CC(name_);
                jHc target = xmlDoc.uib;
                jHI xWriter = new jHI(null, uov);
                xWriter.Td(" ");
                xWriter.H("1.0", true, true);
                xWriter.u(target.v(), target.M());
                for (int i = 0; i < xmlDoc.El().Count; i++)
                {
                    jHw ns = (jHw)xmlDoc.El()[i];
                    string nsKey = "xmlns";
                    if (!Nw(ns.u()))
                    {
                        nsKey = nsKey + ":" + ns.u();
                    }
                    xWriter.o(nsKey, "", ns.X());
                }
                for (int i = 0; i < target.uhk.Count; i++)
                {
                    jHH attribute = (jHH)target.uhk[i];
                    string attrName = attribute.v();
                    if (!Nw(attrName)) attrName += ":";
                    attrName += attribute.X();
                    xWriter.o(attrName, attribute.u(), attribute.A());
                }
                xWriter.cy(value_);
                xWriter.o();
                bytes = xWriter.w();

                mF("application/xml");
            }

            if (!Nw(G()) && !HasRequestHeader("If-Match"))
			{
				base.mn("If-Match:" + G() + "\r\n" + base.SW());
			}
			String url = serviceRootUri;
			url = AppendPath(url, resourcePath, E());
			url = AppendQuery(url, customQuery);
            // cU is given PATCH only in the JSON case, and an empty string in finally even when
            // the send throws.
            if (!jRj.LU(methodType)) cU(methodType);
            try { SendRequest(ActionPut, url, bytes); } finally { if (!jRj.LU(methodType)) cU(""); }
            // After a successful send the value is written into the local entry through C, and a
            // returned ETag header replaces the entry's ETag.
            if (containsProperty) C(name_, value_);
            
            String etag = GetETagHeader();
            if (!Nw(etag))
                u(etag);
		}

		public bool GG(string _propertyPath)
		{
			return xmlDoc.vP(_propertyPath);
		}

		/// <summary>
		/// Handles the named settings. When tbu.H() is true the read form returns a value;
		/// otherwise the setting is applied and an empty string is returned. Names not listed here
		/// go to the base class.
		/// </summary>
		override protected internal string gP(jRT tbu) 
		{
			if (tbu.M("TransferredHeaders"))
			{
				if (tbu.H())
					return tf();
			}
			else if ((tbu.M("ReadFile") || tbu.M("ReadJSONFile")) && !tbu.H())
			{

				// The file is read in 16384-byte chunks and parsed as if it were a reply body. An
				// IOException while reading becomes error 305, and one while closing is ignored.
				jRc data = new jRc();
				jbp fs = null;
				try
				{
					fs = new jbo(new jbE(tbu.b()));
					byte[] bytes = new byte[16384];
					int numRead = 0;
					while ((numRead = fs.IU(bytes, 0, bytes.Length)) > 0)
					{
						data.s(bytes, 0, numRead);
					}
				}
				catch (IOException)
				{

					throw new jRH(305, "Can't read file \"" + tbu.b() + "\".");
				}
				finally
				{
					if (fs != null)
					{
						try
						{
							fs.mc();
						}
						catch (IOException)
						{
							;
						}
					}
				}

				if (tbu.M("ReadJSONFile"))
					ParseJson(data.G(), "");
				else
					ParseXml(data.G());
			}
            else if (tbu.M("NameAndEmailFormat"))
            {
                // The read form returns the number as text; setting a value outside 0 to 2 throws
                // 905.
                if (tbu.H())
                    return GetNameAndEmailFormat().ToString() ?? "";
                SetNameAndEmailFormat(tbu.X());
            }
            else if (tbu.M("GenerateEntryXML") && tbu.H())
			{
				YmX entry = CurrentEntry();

				return jRj.Lr(entry.v(xmlDoc.El(), true, effectiveVersion));
			}
			else if (tbu.M("EncodeResourcePath"))
			{
				if (tbu.H())
					return E().ToString() ?? "";
				A(tbu.k());
			}
            else if (tbu.M("RequestFormat"))
            {
                if (tbu.H())
                    return requestFormat.ToString() ?? "";
                // Stored without a range check; see SetAccept for how values other than 0 and 1
                // behave.
                requestFormat = tbu.X();
            }
            else
			{
				return base.gP(tbu);
			}
			return "";
		}

		public void Gs(String _entityName)
		{
			if (owner != null)
				owner.FireEntity(_entityName);
		}
		
		/// <summary>
		/// Passes the entry's SQ, SS, ca and M values as id, specific type, type and etag.
		/// </summary>
		private void RaiseEntry(YmX _entry)
		{
			v(_entry.SQ(), _entry.SS(), _entry.ca(), _entry.M());
		}

		public void v(string id_, string specificType_, string type_, string etag_)
		{
			if (owner != null)
				owner.FireEntry(id_, specificType_, type_, etag_);
		}

		public void A(string name_, string value_, bool isKey_)
		{
			if (owner != null)
				owner.FireProperty(name_, value_, isKey_);
		}

		/// <summary>
		/// Connection events go only to the owner; unlike KB, the base handler is not called.
		/// </summary>
		public override void KS(int _errorCode, string _errorDescription)
		{
			if (owner != null)
				owner.FireConnected(_errorCode, _errorDescription);
		}

		public override void KB(int _errorCode, string _errorDescription)
		{
            base.KB(_errorCode, _errorDescription);
			if (owner != null)
			{
				owner.FireDisconnected(_errorCode, _errorDescription);
			}
		}

		/// <summary>
		/// Version headers update effectiveVersion before the header event is raised, so the next
		/// request uses the version learnt here.
		/// </summary>
		public override void Km(string name_, string value_)
		{
			if (jRj.SA(name_, "OData-Version") || jRj.SA(name_, "DataServiceVersion"))
			{
				UpdateVersion(value_);
			}
			if (owner != null)
				owner.FireHeader(name_, value_);
		}
		public override void V(string _name, string _value, string _expires, string _domain, string _path, bool _secure)
		{
			if (owner != null)
				owner.FireSetCookie(_name, _value, _expires, _domain, _path, _secure);
		}

		/// <summary>
		/// Start, progress and end of transfer are forwarded only for direction 1.
		/// </summary>
		public override void mK(int _direction)
		{
			if (_direction == 1)
				if (owner != null)
					owner.FireStartTransfer(_direction);
		}

		public override void xS(int _direction, long _progress, int _bytesTransferred, byte[] _text)
		{
			if (_direction == 1)
				if (owner != null)
					owner.FireTransfer(_direction, _progress, _bytesTransferred, _text);
		}

		public override void mW(int _direction)
		{
			if (_direction == 1)
				if (owner != null)
					owner.FireEndTransfer(_direction);
		}
		
		public override void nd(int _errorCode, string _errorDescription)
		{
			if (owner != null)
				owner.FireError(_errorCode, _errorDescription);
		}
		
		public override void Iy(string _httpVersion, int _statusCode, string _description)
		{
			if (owner != null)
				owner.FireStatus(_httpVersion, _statusCode, _description);
		}

        /// <summary>
        /// Log lines, including the version-change message from UpdateVersion, go only to the
        /// owner.
        /// </summary>
        override public void Ir(int _logLevel, string _message, String _logType) 
        {
	        if (owner != null)
		        owner.FireLog(_logLevel, _message, _logType);
        }
	}
}
