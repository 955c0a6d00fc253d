namespace CertificateTools
{
	using System;
#if !WINCE
	using System.Collections.Concurrent;
	using System.Globalization;
#endif
	using System.Data;
	using System.IO;
	using System.Net.Sockets;
    using System.Text;


	//
	// OData Interface
	//

	class ODataServiceClient : HttpClient2
	{
		// constants

		public const int IndexOutOfRangeCode = 432;
		public const int ServiceRootNotSetCode = 901;
		public const int ServerErrorCode = 902;

		public const int SchemaLookupFailedCode = 903;
		
		public const int FormatRangeErrorCode = 905;

		public const int ResponseFormatErrorCode = 906;



		public const string AtomNamespace = "http://www.w3.org/2005/Atom";
		public const string DataServicesNamespace = "http://schemas.microsoft.com/ado/2007/08/dataservices";
		public const string DataServicesMetadataNamespace = "http://schemas.microsoft.com/ado/2007/08/dataservices/metadata";

		public const string DataServicesSchemeNamespace = "http://schemas.microsoft.com/ado/2007/08/dataservices/scheme";
	
		public const string ODataDataNamespace = "http://docs.oasis-open.org/odata/ns/data";
		public const string ODataMetadataNamespace = "http://docs.oasis-open.org/odata/ns/metadata";
		public const string ODataSchemeNamespace = "http://docs.oasis-open.org/odata/ns/scheme";

		
        public const int FormatPlain = 0;
        public const int FormatName = 1;
        public const int FormatNameAndEmail = 2;
        public const int VersionAuto = 3;


        public const int ModeFirst = 0;
        public const int ModeSecond = 1;

        public const int KindFirst = 0;
        public const int KindSecond = 1;
        public const int KindThird = 2;

		private IODataEventListener listener;

		private int entitySetIndex = 0, propertyIndex = 0, complexPropertyIndex = 0;
		private int navigationIndex = 0, complexTypeIndex = 0;

		private int entryIndex = 0;
		private int nameAndEmailFormat = ModeFirst;

		private XmlParser xmlParser = null;
		private HttpClient jsonParser = null;

		private int totalCount = 0;
		private int requestFormat = KindFirst;

		private string serviceRootUri = "";
		private string resourcePath = "";
		private string queryString = "";
		private string filterExpression = "";
		private string orderByExpression = "";
		private string selectExpression = "";
		private string skipExpression = "";
		private string topExpression = "";
		private string skipToken = "";

		private AtomFeed schemaContext = new AtomFeed();

		private Asn1Support.ObjectList entries = new Asn1Support.ObjectList();
		private Asn1Support.ObjectList entitySets = new Asn1Support.ObjectList();
		private Asn1Support.ObjectList entityTypes = new Asn1Support.ObjectList();
		private Asn1Support.ObjectList complexTypes = new Asn1Support.ObjectList();

		private ResourceEntry newEntry = new ResourceEntry();

		private string otherHeaders = "";

		private int configuredVersion = VersionAuto;
		private int odataVersion = VersionAuto;

		private bool encodeResourcePaths = true;


		public ODataServiceClient(object owner, object context) : base(owner, context)
		{
 			listener = (owner is IODataEventListener ? (IODataEventListener)owner : null);

			xmlParser = new XmlParser(null, context);
			jsonParser = new HttpClient(null, context);
			
			Initialize();
		}



		public override void Dispose(bool disposing)
        {
			
			if (xmlParser != null)
			{
				xmlParser.Dispose();
			}

			if (jsonParser != null)
			{
				jsonParser.Dispose();
			}

			base.Dispose(disposing);
		}


		
		public override void SetOtherHeaders(string headers)
		{
			otherHeaders = AuthConfig.NormalizeHeaders(headers);		
		}

		public override string GetOtherHeaders()
		{
			return otherHeaders;
		}

		


		public int GetTotalCount()
		{
			return totalCount;
		}


		public bool GetEncodeResourcePaths()
		{
			return encodeResourcePaths;
		}

		public void SetEncodeResourcePaths(bool value)
		{
			encodeResourcePaths = value;
		}
	



		public void SetSkipToken(string value)
		{
			skipToken = value;
		}

		public string GetSkipToken()
		{
			return skipToken;
		}




		public AtomFeed GetSchemaContext()
		{
			return schemaContext;
		}

		public void SetSchemaContext(AtomFeed value)
		{
			schemaContext = value;
		}


		public string GetCurrentEntryId()
		{
			return GetCurrentEntry().GetId();
		}

		public void SetCurrentEntryId(string value)
		{
			GetCurrentEntry().SetId(value);
		}
		


		public string GetCurrentEntryAuthor()
		{
			return GetCurrentEntry().GetAuthorPart(nameAndEmailFormat);
		}

		public void SetCurrentEntryAuthor(string value)
		{
			GetCurrentEntry().SetAuthorPart(nameAndEmailFormat, value);
		}
		
		

		public int GetEntryCount()
		{
			return entries.Count;
		}


		public string GetCurrentEntryEtag()
		{
			return GetCurrentEntry().GetETag();
		}
		
		public void SetCurrentEntryEtag(string value)
		{
			GetCurrentEntry().SetETag(value);
		}

		
		public int GetCurrentEntryIndex()
		{
			return entryIndex;
		}
	
		public void SetCurrentEntryIndex(int index)
		{	
			if (index == -1) {
				entryIndex = 0;
				entries.Clear();
				newEntry = new ResourceEntry();
				return;
			}

			if (index < 0 || index >= GetEntryCount())
			{
				throw new NativeException(IndexOutOfRangeCode, "Invalid index (out of bounds).");
			}

			SelectEntry(index);
		}

		private void SelectEntry(int index)
		{
			entryIndex = index;
			resourcePath = GetCurrentEntry().GetEditLink();
		}
		

		private ResourceEntry GetCurrentEntry()
		{
			if (entryIndex < 0 || entryIndex >= GetEntryCount())
			{
				return newEntry;
			}

            return (ResourceEntry)entries[entryIndex];
		}
		
		public Asn1Support.ObjectList GetCurrentEntryProperties()
		{
			return GetCurrentEntry().GetLinks();
		}
		
		public Asn1Support.ObjectList GetCurrentEntryLinks()
		{
			return GetCurrentEntry().GetEntryProperties();
		}
	
		
		public string GetCurrentEntryTypeName()
		{
			return GetCurrentEntry().GetSummary();
		}
		
		public void SetCurrentEntryTypeName(string value)
		{
			GetCurrentEntry().SetSummary(value);
		}


		public string GetCurrentEntryTitle()
		{
			return GetCurrentEntry().GetTitle();
		}

		public void SetCurrentEntryTitle(string value)
		{
			GetCurrentEntry().SetTitle(value);
		}
		

		public string GetCurrentEntryODataType()
		{
			return GetCurrentEntry().GetCategoryTerm();
		}

		public void SetCurrentEntryODataType(string value)
		{
			GetCurrentEntry().SetCategoryTerm(value);
		}


		public string GetCurrentEntryUri()
		{
			return GetCurrentEntry().GetUpdated();
		}
		
		public string GetCurrentEntryEditLink()
		{
			return GetCurrentEntry().ToXml();
		}
		
		public void SetCurrentEntryUri(string value)
		{
			GetCurrentEntry().LoadXml(value);
		}




		public string GetQueryString()
		{
			return queryString;
		}

		public void SetQueryString(string value)
		{
			queryString = value;
		}

		public string GetFilterExpression()
		{
			return filterExpression;
		}

		public void SetFilterExpression(string value)
		{
			filterExpression = value;
		}
		
		
		public string GetOrderByExpression()
		{
			return orderByExpression;
		}

		public void SetOrderByExpression(string value)
		{
			orderByExpression = value;
		}

		
		public string GetSelectExpression()
		{
			return selectExpression;
		}

		public void SetSelectExpression(string value)
		{
			selectExpression = value;
		}
		

		public string GetSkipExpression()
		{
			return skipExpression;
		}

		public void SetSkipExpression(string value)
		{
			skipExpression = value;
		}


		public string GetTopExpression()
		{
			return topExpression;
		}

		public void SetTopExpression(string value)
		{
			topExpression = value;
		}

		
		public string GetResourcePath()
		{
			return resourcePath;
		}

		public void SetResourcePath(string value)
		{
			resourcePath = value;
		}


		public int GetConfiguredVersion()
		{
			return configuredVersion;
		}

		public void SetConfiguredVersion(int version)
		{
			configuredVersion = version;
			odataVersion = version;
		}
		


		public Association GetCurrentNavigationProperty()
		{
			if (navigationIndex < 0 || navigationIndex >= GetNavigationPropertyCount())
			{
				return null;
			}

			return (Association)GetCurrentEntityType().GetNavigationProperties()[navigationIndex];
		}

		public int GetNavigationPropertyCount()
		{
			EntityType entityType = GetCurrentEntityType();

			return (entityType == null ? 0 : entityType.GetNavigationProperties().Count);
		}
		
		public int GetCurrentNavigationIndex()
		{
			return navigationIndex;
		}

		public void SetCurrentNavigationIndex(int index)
		{
			if (index < 0 || index >= GetNavigationPropertyCount())
			{
				throw new NativeException(IndexOutOfRangeCode, "Invalid index (out of bounds).");
			}

			SelectNavigationProperty(index);
		}

		private void SelectNavigationProperty(int index)
		{
			navigationIndex = index;
		}



		public EntityReference GetCurrentEntitySet()
		{
			if (entitySetIndex < 0 || entitySetIndex >= GetEntitySetCount())
			{
				return null;
			}

            return (EntityReference)entitySets[entitySetIndex];
		}
		
		private EntityType GetCurrentEntityType()
		{
			EntityReference entitySet = GetCurrentEntitySet();

			if (entitySet == null)
			{
				return null;
			}

			int index = FindElementIndex(entityTypes, entitySet.GetEntityType(), true);

			if (index < 0)
			{
				throw new NativeException(SchemaLookupFailedCode, "Cannot find entity type: " + entitySet.GetEntityType() + ".");
			}

            return (EntityType)entityTypes[index];
		}

		public int GetEntitySetCount()
		{
			return entitySets.Count;
		}

		public int GetCurrentEntitySetIndex()
		{
			return entitySetIndex;
		}
	
		public void SetCurrentEntitySetIndex(int index)
		{
			if (index < 0 || index >= GetEntitySetCount())
			{
				throw new NativeException(IndexOutOfRangeCode, "Invalid index (out of bounds).");
			}

			SelectEntitySet(index);
		}

		private void SelectEntitySet(int index)
		{	
			entitySetIndex = index;

			SelectProperty(0);

			EntityType entityType = GetCurrentEntityType();

			if (entityType != null)
			{
				for (int i = 0; i < entityType.GetProperties().Count; i++)
				{
                    TypeUsage property = (TypeUsage)GetCurrentEntityType().GetProperties()[i];

					RaisePropertyEvent(property.GetName(), property.GetTypeName(), property.IsNullable());
				}
			}

			SelectNavigationProperty(0);
		}
		
		public string[] GetEntityTypeKeys()
		{
			EntityType entityType = GetCurrentEntityType();
			
			return (entityType == null ? null : entityType.GetKeyNames());
		}
		
		public TypeUsage GetCurrentProperty()
		{
			if (propertyIndex < 0 || propertyIndex >= GetPropertyCount())
			{
				return null;
			}

            return (TypeUsage)GetCurrentEntityType().GetProperties()[propertyIndex];
		}

		public int GetPropertyCount()
		{
			EntityType entityType = GetCurrentEntityType();

			return (entityType == null ? 0 : entityType.GetProperties().Count);
		}



		public int GetCurrentPropertyIndex()
		{
			return propertyIndex;
		}

		public void SetCurrentPropertyIndex(int index)
		{
			if (index < 0 || index >= GetPropertyCount())
			{
				throw new NativeException(IndexOutOfRangeCode, "Invalid index (out of bounds).");
			}

			SelectProperty(index);
		}
		
		private void SelectProperty(int index)
		{
			if (index < 0 || index >= GetPropertyCount())
			{
				propertyIndex = 0;
			}
			else 
			{
				propertyIndex = index;

				complexTypeIndex = FindElementIndex(complexTypes, GetCurrentProperty().GetTypeName(), true);

				SelectComplexProperty(0);
			}
		}


		public ComplexType GetCurrentComplexType()
		{
			if (complexTypeIndex < 0 || complexTypeIndex >= complexTypes.Count)
			{
				return null;
			}

            return (ComplexType)complexTypes[complexTypeIndex];
		}



		public TypeUsage GetCurrentComplexProperty()
		{
			ComplexType complexType = GetCurrentComplexType();
			
			if (complexType == null)
			{
				return null;
			}

			if (complexPropertyIndex < 0 || complexPropertyIndex >= complexType.GetProperties().Count)
			{
				return null;
			}

            return (TypeUsage)complexType.GetProperties()[complexPropertyIndex];
		}

		public int GetComplexPropertyCount()
		{
			ComplexType complexType = GetCurrentComplexType();

			return (complexType == null ? 0 : complexType.GetProperties().Count);
		}
		
		public int GetCurrentComplexPropertyIndex()
		{
			return complexPropertyIndex;
		}
	
		public void SetCurrentComplexPropertyIndex(int index)
		{	
			if (index < 0 || index >= GetComplexPropertyCount())
			{
				throw new NativeException(IndexOutOfRangeCode, "Invalid index (out of bounds).");
			}

			SelectComplexProperty(index);
		}

		private void SelectComplexProperty(int index)
		{
			complexPropertyIndex = index;
		}



		public string GetServiceRootUri()
		{
			return serviceRootUri;
		}

		public void SetServiceRootUri(string value)
		{
			serviceRootUri = value;
		}
		


		private int GetNameAndEmailFormat()
		{
			return nameAndEmailFormat;
		}

		private void SetNameAndEmailFormat(int format)
		{	
			if (format < 0 || format > 2) {
				throw new NativeException(FormatRangeErrorCode, "NameAndEmailFormat must be between 0 and 2.");
			}

			nameAndEmailFormat = format;
		}
		


		private void Initialize()
		{
			entitySets.Clear();
			entityTypes.Clear();
			complexTypes.Clear();

			entitySetIndex = 0;
			propertyIndex = 0;
			complexPropertyIndex = 0;
			navigationIndex = 0;
			complexTypeIndex = 0;

			otherHeaders = "";

			schemaContext = new AtomFeed();

			newEntry = new ResourceEntry();
			entryIndex = 0;
			entries.Clear();

			xmlParser.Clear();
			jsonParser.Clear();
			
			totalCount = 0;

            encodeResourcePaths = true;
            SetConfiguredVersion(VersionAuto);

			base.SetTimeout(60);
		}
		
		


		internal static bool IsNullOrEmpty(string value)
		{
			return (value == null || value.Length <= 0);
		}

		internal static bool EqualsIgnoreCase(string first, string second)
		{
			if (IsNullOrEmpty(first) || IsNullOrEmpty(second))
			{
				return false;
			}

			return (first.ToLower(CultureInfo.InvariantCulture).Equals(second.ToLower(CultureInfo.InvariantCulture)));
		}
		
		
		private string AppendPath(string url, string path, bool encode)
		{
			if (IsNullOrEmpty(path))
			{
				return url;
			}

			if (IsNullOrEmpty(url))
			{
				return path;
			}

			if (encode)
			{
				path = ApplyCharset(path, false);
			}

			return url + (url.EndsWith("/", StringComparison.Ordinal) ? "" : "/") + path;
		}

		private string AppendQuery(string url, string query)
		{	
			if (IsNullOrEmpty(query))
			{
				return url;
			}

			return url + (url.IndexOf("?", StringComparison.Ordinal) < 0 ? "?" : "&") + query;
		}

		private static byte[] Utf8Bom = {239, 187, 191};



		private void SendTextRequest(int method, string url, string body)
		{	
			if (IsNullOrEmpty(body))
			{
				SendRequest(method, url, ByteConstants.EmptyBytes);
			}
			else
			{
				SendRequest(method, url, TextEncoder.GetBytes(body));
			}
		}
		
		private void SendRequest(int method, string url, byte[] body)
		{
			NativeException failure = null;
			
			// form request line
			SetFollowRedirects(1);
			SetUrl(url);

			// set data
			SetPostData(body);
			
			// set request headers
			if (GetOtherHeaders().Length > 0)
			{
				base.SetOtherHeaders(base.GetOtherHeaders() + GetOtherHeaders());
			}

			try
			{
				ExecuteMethod(method);
			}
			catch (NativeException ex)
			{
				failure = ex;
			}

			// clear request data
			base.SetOtherHeaders("");

			byte[] responseBody = GetResponseBody();
			string responseText = "";
			
			if (ByteBuffer2.StartsWith(responseBody, Utf8Bom))
			{
				responseText = TextEncoder.GetString(responseBody, Utf8Bom.Length, responseBody.Length - Utf8Bom.Length);
			}
			else 
			{
				responseText = TextEncoder.GetString(responseBody);
			}
			
			if (failure != null)
			{
				if (IsNullOrEmpty(responseText) || failure.GetCode() == 151 && ParseStatusCode(GetStatusLine()).StartsWith("4", StringComparison.Ordinal))
				{
					throw failure;
				}
				else
				{
					throw new NativeException(ServerErrorCode, responseText);
				}
			}

			if (IsNullOrEmpty(responseText))
			{
				return;
			}

			if (GetReturnedContentType().Equals("application/json"))
			{
				Header2 contentTypeHeader = HeaderParser.FindHeader(requestHeaders, "Content-Type");

				string contentType = (contentTypeHeader == null ? "" : contentTypeHeader.GetHeaderValue());

				ParseJsonResponse(responseText, contentType);
			}
			else
			{
				ParseXmlResponse(responseText);
			}
		}



		private void ParseJsonResponse(string text, string contentType)
		{
			jsonParser.Clear();
			
			jsonParser.SetBuildDom(true);
			jsonParser.SetValidate(true);

			jsonParser.Input(text);
			jsonParser.SetXPath("/");

			int metadataLevel = ResourceEntry.DetectMetadataLevel(contentType);


			if (jsonParser.TrySetXPath("/json/@odata.context"))
			{
				string context = jsonParser.GetNodeText();

				if (jsonParser.TrySetXPath("/json/value"))
				{
					if (jsonParser.GetNodeType() == 1)
					{
						entries.Clear();

						for (int child = 1; jsonParser.TrySetXPath("/json/[" + child + "]"); child++)
						{
							string childName = jsonParser.GetNodeName();
							
							if (EqualsIgnoreCase("value", childName))
							{
								string itemPath = "[1]";

								for (int item = 1; jsonParser.TrySetXPath(itemPath); item++)
								{
									ResourceEntry entry = new ResourceEntry(jsonParser.currentNode, item, jsonParser.GetXPath(), "/json/value/[" + (entries.Count + 1).ToString() + "]/", metadataLevel, context, resourcePath);

									entries.Add(entry);

									FireEntryEvent(entry);

									itemPath = "../[" + (item + 1) + "]";
								}
							}
							else if (EqualsIgnoreCase("@odata.nextLink", childName))
							{
								string nextLink = jsonParser.GetNodeText();

								int tokenStart = nextLink.IndexOf("$skiptoken=", StringComparison.Ordinal);

								if (tokenStart >= 0)
								{
									tokenStart += "$skiptoken=".Length;

									skipToken = StringUtil.Substring(nextLink, tokenStart, nextLink.Length);
								}
							}
						}
					}

					SelectEntry(0);
				}
				else
				{
					entries.Clear();

					jsonParser.SetXPath("/json");

					ResourceEntry entry = new ResourceEntry(jsonParser.selectedNode, 1, jsonParser.GetXPath(), "/json/", metadataLevel, context, resourcePath);

					if (jsonParser.TrySetXPath("/json/@odata.etag"))
					{
						string etag = jsonParser.GetNodeText();

						if (!IsNullOrEmpty(etag))
						{
							entry.SetETag(etag);
						}
					}

					entries.Add(entry);

					FireEntryEvent(entry);

					SelectEntry(0);
				}
			}
			else if (jsonParser.TrySetXPath("/json/error"))
			{
				string message = "";
				
				if (jsonParser.TrySetXPath("/json/error/code"))
				{
					message = message + "Code: " + jsonParser.GetNodeText();
				}

				if (jsonParser.TrySetXPath("/json/error/message"))
				{
					string errorMessage = jsonParser.GetNodeText();
					if (!IsNullOrEmpty(errorMessage))
					{
						if (!IsNullOrEmpty(message))
						{
							message += ", ";
						}
						message = message + "Message: " + jsonParser.GetNodeText();
					}
				}

				throw new NativeException(ServerErrorCode, message);
			}
		}
		


		private void ParseXmlResponse(string text)
		{
			xmlParser.Clear();

            xmlParser.SetResolveXPathOnSet(false);
			xmlParser.SetBuildDom(true);

			xmlParser.WriteText(text);
			xmlParser.ValidateXPath("/");

			string rootName = xmlParser.GetNodeInnerValue();

			if (EqualsIgnoreCase(rootName, "edmx"))
			{
				ParseMetadata();
			}
			else if (EqualsIgnoreCase(rootName, "feed"))
			{
				entries.Clear();

				xmlParser.ValidateXPath("/feed");

				schemaContext.SetFeedNode(xmlParser.rootNode);

                ElementNode node = xmlParser.rootNode.GetFirstChild();
				
				for (int position = 0; node != null; node = node.GetNextSibling())
				{
					if (EqualsIgnoreCase("entry", node.GetName()))
					{
						ResourceEntry entry = new ResourceEntry(node, xmlParser.rootNode, position, "", "/feed/entry[" + (entries.Count + 1).ToString() + "]");

						entries.Add(entry);

						FireEntryEvent(entry);
					}
					else if (EqualsIgnoreCase("link", node.GetName()) && node.HasAttributeValue("rel", "next"))
					{
						for (int i = 0; i < node.Attributes.Count; i++)
						{
                            NativeXmlAttribute attribute = (NativeXmlAttribute)node.Attributes[i];
							
							if (EqualsIgnoreCase(attribute.GetName(), "href"))
							{
								string href = attribute.GetValue();
								
								int tokenStart = href.IndexOf("$skiptoken=", StringComparison.Ordinal);
								
								if (tokenStart < 0)
								{
									break;
								}

								tokenStart += "$skiptoken=".Length;

								
								skipToken = StringUtil.Substring(href, tokenStart, href.Length);


								break;
							}
						}
					}
					else if (EqualsIgnoreCase("count", node.GetName()))
					{
						try
						{
							totalCount = StringUtil.ParseInt(xmlParser.GetNodeName());
						}
						catch (Exception)
						{
							totalCount = 0;
                        }
					}

					position++;
				}

				SelectEntry(0);
			}
			else if (EqualsIgnoreCase(rootName, "entry"))
			{
				entries.Clear();

				xmlParser.ValidateXPath("/entry");
				
				ResourceEntry entry = new ResourceEntry(xmlParser.rootNode, xmlParser.rootNode, 0, "", "/entry");

				string etag = xmlParser.GetAttributeValueByName("etag");

				if (IsNullOrEmpty(etag))
				{
					etag = GetETagHeader();
				}

				if (!IsNullOrEmpty(etag))
				{
					entry.SetETag(etag);
				}

				entries.Add(entry);

				FireEntryEvent(entry);

				SelectEntry(0);
			}
			else if (EqualsIgnoreCase(rootName, "error"))
			{
				string message = "";

				if (xmlParser.HasXPathMatch("/error/code"))
				{
					if (!IsNullOrEmpty(xmlParser.GetNodeName()))
					{
						message = message + "Code: " + xmlParser.GetNodeName();
					}
				}

				if (xmlParser.HasXPathMatch("/error/message"))
				{
					if (!IsNullOrEmpty(xmlParser.GetNodeName()))
					{
						if (!IsNullOrEmpty(message))
						{
							message += ", ";
						}
						message = message + "Message: " + xmlParser.GetNodeName();
					}
				}

				throw new NativeException(ServerErrorCode, message);
			}
		}

		private string GetETagHeader()
		{
			for (int i = 0; i < requestHeaders.Count; i++)
			{
                Header2 header = (Header2)requestHeaders[i];

				if (EqualsIgnoreCase(header.GetHeaderName(), "etag"))
				{
					return header.GetHeaderValue();
				}
			}

			return "";
		}
		
		private static int DetectVersion(string namespaceUri, string version)
		{
			if (namespaceUri.Equals("http://docs.oasis-open.org/odata/ns/edmx") && version.Equals("4.0"))
			{
				return 2;
			}
			else
			{
				return 1;
			}
		}

		private void ParseMetadata()
		{
			entitySets.Clear();
			entityTypes.Clear();
			complexTypes.Clear();
			
			Asn1Support.ObjectList associations = new Asn1Support.ObjectList();

			entitySetIndex = propertyIndex = complexTypeIndex = navigationIndex = complexPropertyIndex = 0;
			
			xmlParser.ValidateXPath("/Edmx");

			int version = DetectVersion(xmlParser.GetNodeOuterValue(), xmlParser.GetAttributeValueByName("Version"));
			
			xmlParser.ValidateXPath("/Edmx/DataServices");
			
			for (int schema = 1; xmlParser.SetXPath("/Edmx/DataServices/Schema[" + schema + "]"); schema++)
			{
				string schemaNamespace = xmlParser.GetAttributeValueByName("Namespace");

				// for Schemas must evaluate for '<xml-element /....'
				for (int depth = xmlParser.GetNodeDepth(), child = 1; child <= depth; child++)
				{
					string childPath = "/Edmx/DataServices/Schema[" + schema + "]/[" + child + "]";

					xmlParser.ValidateXPath(childPath);

					if (EqualsIgnoreCase(xmlParser.GetNodeInnerValue(), "EntityContainer"))
					{
						for (int set = 1; xmlParser.SetXPath(childPath + "/EntitySet[" + set + "]"); set++)
						{
                            EntityReference entitySet = new EntityReference(schemaNamespace, xmlParser, version);

							RaiseEntityEvent(entitySet.GetName());

							entitySets.Add(entitySet);
						}
					}
					else if (EqualsIgnoreCase(xmlParser.GetNodeInnerValue(), "EntityType"))
					{
						entityTypes.Add(new EntityType(schemaNamespace, xmlParser, version));
					}
					else if (EqualsIgnoreCase(xmlParser.GetNodeInnerValue(), "ComplexType"))
					{
						complexTypes.Add(new ComplexType(schemaNamespace, xmlParser, version));
					}
					else if (version < 2 && EqualsIgnoreCase(xmlParser.GetNodeInnerValue(), "Association"))
					{
						// for oData v4 we get the relationship information 
						// from v3 navigation properties
						associations.Add(new AssociationType(schemaNamespace, xmlParser));
					}
				}
			}

			// v3 specific processing, get the association data from the 
			// association nodes
			if (version < 2)
			{
				// create the navigation properties
				for (int typeIndex = 0; typeIndex < entityTypes.Count; typeIndex++)
				{
                    EntityType entityType = (EntityType)entityTypes[typeIndex];

					for (int navIndex = 0; navIndex < entityType.GetNavigationProperties().Count; navIndex++)
					{
                        Association navigation = (Association)entityType.GetNavigationProperties()[navIndex];
						
						int associationIndex = FindElementIndex(associations, navigation.GetRawRelationship(), true);

						if (associationIndex < 0)
						{
							throw new NativeException(SchemaLookupFailedCode, "Cannot find relationship: " + navigation.GetRawRelationship() + ".");
						}

                        AssociationType association = (AssociationType)associations[associationIndex];

						navigation.SetLongDescription(association.GetLongDescription());
						navigation.SetSummary(association.GetSummary());

						AssociationEnd fromEnd = association.FindEnd(navigation.GetFromRole());

						if (fromEnd == null)
						{
							throw new NativeException(SchemaLookupFailedCode, "Cannot find from role: " + navigation.GetFromRole() + ".");
						}

						navigation.SetSchemaName(fromEnd.GetLongDescription());
						navigation.SetTargetName(fromEnd.GetTypeName());
						navigation.SetEndOrder(fromEnd.GetMultiplicity());
						navigation.SetContainerName(fromEnd.GetSummary());

						if (fromEnd.GetDeleteAction() != 0)
						{
							navigation.SetDeleteAction(fromEnd.GetDeleteAction());
						}

						AssociationEnd toEnd = association.FindEnd(navigation.GetToRole());

						if (toEnd == null)
						{
							throw new NativeException(SchemaLookupFailedCode, "Cannot find to role: " + navigation.GetToRole() + ".");
						}

						navigation.SetReferencedName(toEnd.GetLongDescription());
						navigation.SetScopeName(toEnd.GetTypeName());
						navigation.SetToMultiplicity(toEnd.GetMultiplicity());
						navigation.SetBaseName(toEnd.GetSummary());

						if (toEnd.GetDeleteAction() != 0)
						{
							navigation.SetDeleteAction(toEnd.GetDeleteAction());
						}
					}
				}
			}

			SetCurrentEntitySetIndex(0);
		}
		
		
		private int FindElementIndex(Asn1Support.ObjectList elements, string name, bool qualified)
		{
			if (IsNullOrEmpty(name))
			{
				return -1;
			}

			for (int i = 0; i < elements.Count; i++)
			{
				SchemaElement element = (SchemaElement)elements[i];

				if (EqualsIgnoreCase(name, (qualified ? element.GetSchemaNamespace() + "." : "") + element.GetName()))
				{
					return i;
				}
			}

			return -1;
		}
		
		private ResourceEntry FindEntryForPath(string path)
		{
			if (IsNullOrEmpty(path))
			{
				return null;
			}

			path = path.ToLower(CultureInfo.InvariantCulture);

			bool isJson = false;

			int start = path.IndexOf("entry[", StringComparison.Ordinal);
			
			if (start < 0)
			{
				start = path.IndexOf("/json/value/[", StringComparison.Ordinal);

				isJson = true;
			}
			else 
			{
				isJson = false;
			}

			if (start >= 0)
			{
				int end = path.IndexOf("]/", StringComparison.Ordinal);

				if (end != -1)
				{
					string indexText;
					
					if (isJson)
					{
						indexText = StringUtil.Substring(path, start + 13, end);
					}
					else
					{
						indexText = StringUtil.Substring(path, start + 6, end);
					}

					int index = 0;

					try
					{
						index = Int32.Parse(indexText);
					}
					catch (Exception)
					{
						return null;
					}

					if (isJson && (index > 0 && index <= GetEntryCount()))
					{
                        return (ResourceEntry)entries[index - 1];
					}

					if (!isJson && (index > 0 && index <= GetEntryCount()))
					{
                        return (ResourceEntry)entries[index - 1];
					}
				}
			}
			else 
			{
				if (path.IndexOf("entry/", StringComparison.Ordinal) >= 0 || path.IndexOf("json/", StringComparison.Ordinal) >= 0)
				{
					return (GetEntryCount() > 0 ? (ResourceEntry)entries[0] : newEntry);
				}
				else if (path[0] != '/')
				{
					return GetCurrentEntry();
				}
			}

			return null;
		}



		private string GetRelativePath(string path, ResourceEntry entry)
		{
			if (IsNullOrEmpty(path))
			{
				return "";
			}

			if (entry != null && entry.IsDomBacked())
			{
				int start = path.IndexOf("entry[", StringComparison.Ordinal);

				if (start >= 0)
				{
					return (StringUtil.SubstringFrom(path, path.IndexOf("]/", start, StringComparison.Ordinal) + 2));
				}
				else if (path.IndexOf("entry/", StringComparison.Ordinal) >= 0)
				{
					return (StringUtil.SubstringFrom(path, 6));
				}
				else if (path.IndexOf("json/value/[", StringComparison.Ordinal) >= 0)
				{
					int end = path.IndexOf("]/", 12, StringComparison.Ordinal);

					if (end < 0)
					{
						return "";
					}

					return (StringUtil.SubstringFrom(path, end + 2));
				}
				else if (path.IndexOf("json/", StringComparison.Ordinal) >= 0)
				{
					return (StringUtil.SubstringFrom(path, 5));
				}
				else
				{
					return path;
				}
			}
			else
			{
				int propertiesStart = path.IndexOf("properties/", StringComparison.Ordinal);

				if (propertiesStart >= 0)
				{
					if (path.IndexOf("content/properties/", StringComparison.Ordinal) >= 0)
					{
						propertiesStart = path.IndexOf("content/properties/", StringComparison.Ordinal);
					}

					return StringUtil.SubstringFrom(path, propertiesStart);
				}

				string sourcePath = null;
				
				if (entry != null && entry.GetEntryProperties().Count != 0)
				{
                    sourcePath = ((EntryProperty)entry.GetEntryProperties()[0]).GetSourcePath();
				}

				if (sourcePath != null)
				{
					int sourceStart = sourcePath.IndexOf("properties/", StringComparison.Ordinal);

					path = StringUtil.Substring(sourcePath, 0, sourceStart + 11) + path;

					return GetRelativePath(path, entry);
				}
				
				return "";
			}
		}
		

		private void UpdateVersionFromHeader(string value)
		{
			if (!StringUtil.IsNullOrEmpty(value))
			{
				int version = odataVersion;

				if (value.StartsWith("4.0", StringComparison.Ordinal))
				{
					version = 2;
				}
				else if (value.StartsWith(Version3String, StringComparison.Ordinal))
				{
					version = 1;
				}
				else if (value.StartsWith(Version2String, StringComparison.Ordinal))
				{
					version = 0;
				}
				else if (value.StartsWith(Version1String, StringComparison.Ordinal))
				{
					version = 0;
				}
                else if (StringUtil.EqualsIgnoreCase(value, "auto"))
                {
                    version = VersionAuto;
                }

				if (version != odataVersion)
				{
					OnLog(1, "Changing OData Version to " + value, LogTypeInfo);

					odataVersion = version;
				}
			}
		}


		private void SetAcceptHeader()
		{
			if (odataVersion < 2 || requestFormat == FormatName)
			{
				SetAccept("application/atom+xml,application/atomsvc+xml,application/xml");
			}
			else if (odataVersion == 2 && requestFormat == KindFirst)
			{
				SetAccept("application/json;odata.metadata=full");
			}
			else
			{
				if (requestFormat == KindFirst)
				{
					SetAccept("application/json;odata=verbose");
				}
			}
		}
		
		private void SetVersionHeaders()
		{
			switch (odataVersion)
			{
				case 2:
					AddHeaderIfMissing("OData-MaxVersion", "4.0");
					break;
				case 1:
					AddHeaderIfMissing("MinDataServiceVersion", Version3String);
					AddHeaderIfMissing("MaxDataServiceVersion", Version3String);
					break;
				case 0:
					AddHeaderIfMissing("MinDataServiceVersion", Version2String);
					AddHeaderIfMissing("MaxDataServiceVersion", Version2String);
					break;
				default:
					AddHeaderIfMissing("OData-MaxVersion", "4.0");
					AddHeaderIfMissing("MaxDataServiceVersion", Version3String);
					break;
			}
		}

		private void AddHeaderIfMissing(string name, string value)
		{
			if (!HasHeader(name))
			{
				string headers = name + ": " + value + CrLf + base.GetOtherHeaders();

				base.SetOtherHeaders(headers);
			}
		}

		


		private bool UsesJson()
		{
			return (odataVersion == 2 && requestFormat == KindFirst);
		}

		


		public void CreateEntry()
		{
			if (odataVersion == VersionAuto)
			{
				LoadMetadata();
			}

			ResourceEntry entry = GetCurrentEntry();
			
			string url = serviceRootUri;
			
			url = AppendPath(url, resourcePath, GetEncodeResourcePaths());
			url = AppendQuery(url, queryString);

			SetAcceptHeader();
			SetVersionHeaders();

			if (UsesJson()) {
				SetContentType("application/json");

				SendRequest(2, url, entry.SerializeToJson());
			}
			else
			{
				SetContentType("application/atom+xml");

				SendRequest(2, url, entry.SerializeAtom(xmlParser.GetNamespaces(), false, odataVersion));
			}
		}
		

		public void SendCustomRequest(string method, string url, string body)
		{	
			if (IsNullOrEmpty(method))
			{
				method = "GET";
			}

			method = method.ToUpper(CultureInfo.InvariantCulture);

			int methodCode = 1;
			bool verbOverridden = false;

			if (EqualsIgnoreCase(method, "GET"))
			{
				methodCode = 1;
			}
			else if (EqualsIgnoreCase(method, "DELETE"))
			{
				methodCode = 6;
			}
			else if (EqualsIgnoreCase(method, "HEAD"))
			{
				methodCode = 3;
			}
			else if (EqualsIgnoreCase(method, "POST"))
			{
				methodCode = 2;
			}
			else if (EqualsIgnoreCase(method, "PUT"))
			{
				methodCode = 5;
			}
			else if (EqualsIgnoreCase(method, "MERGE"))
			{
				SetRequestMethod(method);
				verbOverridden = true;
				methodCode = 5;
			}
			else
			{
				SetRequestMethod(method);
				verbOverridden = true;
			}

			try
			{
				SendTextRequest(methodCode, url, body);
			}
			finally
			{
				if (verbOverridden)
				{
					SetRequestMethod("");
				}
			}
		}
		


		public void DeleteEntry()
		{
			if (!IsNullOrEmpty(GetCurrentEntryEtag()) && !HasHeader("If-Match"))
			{
				base.SetOtherHeaders("If-Match:" + GetCurrentEntryEtag() + CrLf + base.GetOtherHeaders());
			}
			
			string url = serviceRootUri;

			url = AppendPath(url, resourcePath, GetEncodeResourcePaths());
			url = AppendQuery(url, queryString);
			
			SendTextRequest(6, url, "");

			if (entryIndex < entries.Count)
			{
				entries.RemoveAt(entryIndex);

				if (entryIndex >= entries.Count)
				{
					SetCurrentEntryIndex(entries.Count - 1);
				}
			}
		}
		


		private bool HasHeader(string name)
		{
			string headers = base.GetOtherHeaders() + otherHeaders;

			if (IsNullOrEmpty(headers))
			{
				return false;
			}

			headers = headers.ToLower(CultureInfo.InvariantCulture);

			return (headers.IndexOf(name.ToLower(CultureInfo.InvariantCulture), StringComparison.Ordinal) >= 0);
		}

		
		
		public string GetValueByPath(string path)
		{
			ResourceEntry entry = FindEntryForPath(path);

			string relativePath = GetRelativePath(path, entry);

			if (entry != null && !IsNullOrEmpty(relativePath))
			{
				return entry.GetValue(relativePath);
			}

			throw new NativeException(207, "Invalid xPath, please check if xPath is correct.");
		}

		public void SetValueByPath(string path, string value)
		{
			ResourceEntry entry = FindEntryForPath(path);
			
			string relativePath = GetRelativePath(path, entry);

			if (entry != null && !IsNullOrEmpty(relativePath))
			{
				entry.SetValue(relativePath, value);
			}
			else
			{
				throw new NativeException(207, "Invalid xPath, please check if xPath is correct.");
			}
		}



		public void LoadMetadata()
		{
			if (IsNullOrEmpty(serviceRootUri))
			{
				throw new NativeException(ServiceRootNotSetCode, "The ServiceRootURI must be set before get schema.");
			}

			string url = serviceRootUri;

			if (url.IndexOf("$metadata", StringComparison.Ordinal) < 0)
			{
				url = AppendPath(url, "$metadata", false);
			}

			SendTextRequest(1, url, "");
		}

		public void QueryEntries()
		{
			if (IsNullOrEmpty(serviceRootUri))
			{
				throw new NativeException(ServiceRootNotSetCode, "The ServiceRootURI must be set before do action.");
			}
			
			string url = serviceRootUri;

			url = AppendPath(url, resourcePath, GetEncodeResourcePaths());
			url = AppendQuery(url, queryString);

			if (!IsNullOrEmpty(filterExpression)) {
				url = AppendQuery(url, "$filter=" + ApplyCharset(filterExpression, true));
			}

			if (!IsNullOrEmpty(orderByExpression))
			{
				url = AppendQuery(url, "$orderby=" + ApplyCharset(orderByExpression, true));
			}

			if (!IsNullOrEmpty(selectExpression))
			{
				url = AppendQuery(url, "$select=" + ApplyCharset(selectExpression, true));
			}

			if (!IsNullOrEmpty(skipExpression))
			{
				url = AppendQuery(url, "$skip=" + ApplyCharset(skipExpression, true));
			}

			if (!IsNullOrEmpty(topExpression))
			{
				url = AppendQuery(url, "$top=" + ApplyCharset(topExpression, true));
			}
			
			if (!IsNullOrEmpty(skipToken))
			{
				url = AppendQuery(url, "$skiptoken=" + ApplyCharset(skipToken, true));
			}

			SetAcceptHeader();
			SetVersionHeaders();

			SendTextRequest(1, url, "");
		}




		public override void Reset()
		{
			Initialize();

			base.Abort2();
		}
		



		// === Schema Access ===

		public void SelectEntitySetByName(string name)
		{
			int index = FindElementIndex(entitySets, name, false);

			if (index < 0)
			{
				throw new NativeException(IndexOutOfRangeCode, "Could not find schema entity: " + name + ".");
			}

			SetCurrentEntitySetIndex(index);
		}

	
		public void SelectPropertyByName(string name)
		{
			EntityType entityType = GetCurrentEntityType();
			
			if (entityType == null)
			{
				throw new NativeException(IndexOutOfRangeCode, "Could not find schema property: " + name + ".");
			}

			int index = FindElementIndex(entityType.GetProperties(), name, false);

			if (index < 0)
			{
                throw new NativeException(IndexOutOfRangeCode, "Could not find schema property: " + name + ".");
            }

			SetCurrentPropertyIndex(index);
		}


		public void SelectComplexTypeByName(string name)
		{
			int index = FindElementIndex(complexTypes, name, false);

			if (index < 0)
			{
				throw new NativeException(IndexOutOfRangeCode, "Could not find schema complex type: " + name + ".");
			}

			complexTypeIndex = index;

			SetCurrentComplexPropertyIndex(0);
		}


		// === Entry Access ===


		public void UpdateEntry()
		{
			ResourceEntry entry = GetCurrentEntry();

			if (!IsNullOrEmpty(GetCurrentEntryEtag()) && !HasHeader("If-Match"))
			{
				base.SetOtherHeaders("If-Match:" + GetCurrentEntryEtag() + CrLf + base.GetOtherHeaders());
			}
			
			string url = serviceRootUri;
			
			url = AppendPath(url, resourcePath, GetEncodeResourcePaths());
			url = AppendQuery(url, queryString);

			SetAcceptHeader();
			SetVersionHeaders();

			if (UsesJson())
			{
				SetContentType("application/json");

				SendRequest(5, url, entry.SerializeToJson());
			}
			else
			{
				SetContentType("application/atom+xml");

				SendRequest(5, url, entry.SerializeAtom(xmlParser.GetNamespaces(), false, odataVersion));
				
			}
		}



		// === Property Access ===

		public void UpdateProperty(string path, string value)
		{
			byte[] body;
			bool updateLocal = true;
			
			string method = "";

			if (odataVersion == VersionAuto)
			{
				LoadMetadata();
			}

			if (UsesJson())
			{
				int valueType;

				if (jsonParser.TrySetXPath(path))
				{
					valueType = jsonParser.GetNodeType();
				}
				else
				{
					valueType = 2;
					
					updateLocal = false;
				}

				string odataType = GetCurrentEntryODataType();

				if (!StringUtil.IsNullOrEmpty(odataType) && odataType[0] != '#')
				{
					odataType = "#" + odataType;
				}

				Asn1Support.ObjectList values = new Asn1Support.ObjectList();

				if (!StringUtil.IsNullOrEmpty(odataType))
				{
					values.Add(new JsonPropertyValue("@odata.type", odataType, 2));
				}

				values.Add(new JsonPropertyValue(path, value, valueType));

				JsonWriter writer = new JsonWriter();

				body = writer.SerializeProperties(values);

				method = "PATCH";

				SetContentType("application/json");
			}
			else
			{
				xmlParser.ValidateXPath(path);

				ElementNode node = xmlParser.currentNode;

				XmlWriter writer = new XmlWriter(null, runtimeContext);

				writer.SetIndent(" ");
				writer.WriteStartDocument(Version1String, true, true);
				writer.WriteStartElement(node.GetName(), node.GetValue());

				for (int i = 0; i < xmlParser.GetNamespaces().Count; i++)
				{
                    NamespaceDeclaration declaration = (NamespaceDeclaration)xmlParser.GetNamespaces()[i];

					string attributeName = "xmlns";

					if (!IsNullOrEmpty(declaration.GetPrefix()))
					{
						attributeName = attributeName + ":" + declaration.GetPrefix();
					}

					writer.WriteAttribute(attributeName, "", declaration.GetNamespaceUri());
				}

				for (int i = 0; i < node.Attributes.Count; i++)
				{
                    NativeXmlAttribute attribute = (NativeXmlAttribute)node.Attributes[i];

					string attributeName = attribute.GetPrefix();

					if (!IsNullOrEmpty(attributeName))
					{
						attributeName += ":";
					}

					attributeName += attribute.GetName();

					writer.WriteAttribute(attributeName, attribute.GetNamespaceUri(), attribute.GetValue());
				}

				writer.WriteText(value);
				writer.WriteEndElement();

				body = writer.ToBytes();

				SetContentType("application/xml");
			}

			if (!IsNullOrEmpty(GetCurrentEntryEtag()) && !HasHeader("If-Match"))
			{
				base.SetOtherHeaders("If-Match:" + GetCurrentEntryEtag() + CrLf + base.GetOtherHeaders());
			}

			string url = serviceRootUri;
			
			url = AppendPath(url, resourcePath, GetEncodeResourcePaths());
			url = AppendQuery(url, queryString);
			
			if (!StringUtil.IsNullOrEmpty(method))
			{
				SetRequestMethod(method);
			}

			try
			{
				SendRequest(5, url, body);
			}
			finally
			{
				if (!StringUtil.IsNullOrEmpty(method))
				{
					SetRequestMethod("");
				}
			}

			if (updateLocal)
			{
				SetValueByPath(path, value);
			}

			string etag = GetETagHeader();

			if (!IsNullOrEmpty(etag))
			{
				SetCurrentEntryEtag(etag);
			}
		}




		public bool HasPath(string path)
		{
			return xmlParser.HasNode(path);
		}


		// === Additional Functions ===

		protected internal override string HandleProperty(PropertyRequest request)
		{
			if (request.IsNamed("TransferredHeaders"))
			{
				if (request.IsGet())
				{
					return GetTransferredHeaders();
				}
			}
			else
			{
				if (request.IsNamed("ReadFile") || request.IsNamed("ReadJSONFile"))
				{
					if (!request.IsGet())
					{
						ByteBuffer2 buffer = new ByteBuffer2();

						Asn1Support.ByteStream stream = null;

						try
						{
							stream = Asn1Support.ByteStream.FromStream(new Asn1Support.RewindableStream(Asn1Support.ByteStream.ToStream(new Asn1Support.FileReadStream(request.GetValue()))));

							byte[] chunk = new byte[BufferSize];

							int read = 0;

							while ((read = stream.ReadRange(chunk, 0, chunk.Length)) > 0)
							{
								buffer.Append(chunk, 0, read);
							}
						}
						catch (IOException)
						{
							throw new NativeException(FileReadErrorCode, "Can't read file \"" + request.GetValue() + "\".");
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

						if (request.IsNamed("ReadJSONFile"))
						{
							ParseJsonResponse(buffer.GetString(), "");
						}
						else
						{
							ParseXmlResponse(buffer.GetString());
						}

						return "";
					}
				}

				if (request.IsNamed("NameAndEmailFormat"))
				{
					if (request.IsGet())
					{
						return GetNameAndEmailFormat() + "";
					}
					else
					{
						SetNameAndEmailFormat(request.GetIntValue());
					}
				}
				else if (request.IsNamed("GenerateEntryXML") && request.IsGet())
				{
					return StringUtil.BytesToString(GetCurrentEntry().SerializeAtom(xmlParser.GetNamespaces(), true, odataVersion));
				}
				else if (request.IsNamed("EncodeResourcePath"))
				{
					if (request.IsGet())
					{
						return GetEncodeResourcePaths() + "";
					}
					else
					{
						SetEncodeResourcePaths(request.GetBoolValue());
					}
				}
				else if (request.IsNamed("RequestFormat"))
				{
					if (request.IsGet())
					{
						return requestFormat + "";
					}
					else
					{
						requestFormat = request.GetIntValue();
					}
				}
				else
				{
					return base.HandleProperty(request);
				}
			}

			return "";
		}
		

		// Events

		public virtual void RaiseEntityEvent(string name)
		{
            if (listener != null)
			{
				listener.FireEntity(name);
			}
		}


		private void FireEntryEvent(ResourceEntry entry)
		{	
			RaiseEntryEvent(entry.GetId(), entry.GetTitle(), entry.GetSummary(), entry.GetETag());
		}

		public virtual void RaiseEntryEvent(string id, string title, string summary, string etag)
		{
			if (listener != null)
			{
				listener.FireEntry(id, title, summary, etag);
			}
		}

		public virtual void RaisePropertyEvent(string name, string typeName, bool nullable)
		{
			if (listener != null)
			{
				listener.FireProperty(name, typeName, nullable);
			}
		}


		// Eventhandlers

		public override void OnConnected(int statusCode, string description)
		{
			if (listener != null)
			{
				listener.FireConnected(statusCode, description);
			}
		}

		public override void OnDisconnected(int statusCode, string description)
		{
			base.OnDisconnected(statusCode, description);
			
			if (listener != null)
			{
				listener.FireDisconnected(statusCode, description);
			}
		}

		public override void FireHeader(string field, string value)
		{
			if (StringUtil.EqualsIgnoreCase(field, "OData-Version") || StringUtil.EqualsIgnoreCase(field, "DataServiceVersion"))
			{
				UpdateVersionFromHeader(value);
			}

			if (listener != null)
			{
				listener.FireHeader(field, value);
			}
		}

		public override void FireSetCookie(string name, string value, string expires, string domain, string path, bool secure)
		{
			if (listener != null)
			{
				listener.FireSetCookie(name, value, expires, domain, path, secure);
			}
		}

		public override void OnStartTransfer(int direction)
		{
			if (direction == 1 && listener != null)
			{
				listener.FireStartTransfer(direction);
			}
		}

		public override void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text)
		{
			if (direction == 1 && listener != null)
			{
				listener.FireTransfer(direction, bytesTransferred, percentDone, text);
			}
		}

		public override void OnEndTransfer(int direction)
		{
			if (direction == 1 && listener != null)
			{
				listener.FireEndTransfer(direction);
			}
		}

		public override void OnError6(int errorCode, string description)
		{
			if (listener != null)
			{
				listener.FireError(errorCode, description);
			}
		}
		
		public override void FireStatus(string httpVersion, int statusCode, string description)
		{
			if (listener != null)
			{
				listener.FireStatus(httpVersion, statusCode, description);
			}
		}

		public override void OnLog(int logLevel, string message, string logType)
		{
			if (listener != null)
			{
				listener.FireLog(logLevel, message, logType);
			}
		}
	}
}
