/*
 * Adds WebDAV, CardDAV and WebDAV ACL requests on top of the HTTPS client. Most public methods
 * clear the shared FRequestParameters.CustomHeaders list and then add headers such as Depth,
 * Destination, Overwrite, If or Lock-Token. Most also build an XML body in a MemoryStream and pass
 * it to CustomRequest with the WebDAV method name, returning that call's integer result unchanged.
 * A body comes either from a fixed XML string, parsed into a TElXMLDOMDocument when it must be
 * extended, or from a DOM tree built from scratch, with a TElWebDAVNamespacePrefixMap supplying
 * element prefixes. The header list is one shared field, so two calls running at once on the same
 * instance would overwrite each other's headers.
 */
using System;
using System.IO;

using SBCustomCertStorage;
using SBPEM;
using SBASN1Tree;
using SBX509;
using SBASN1;
using SBUtils;
using System.Linq;
using System.Runtime.CompilerServices;


using SBSocket;
using SBTypes;
using SBDumper;
using SBSSLCommon;
using SBHTTPSCommon;
using SBHTTPSClient;
using SBWebDAVCommon;
using SBStringList;
using SBXMLCore;
using SBXMLUtils;
using SBXMLCharsets;

namespace SBHTTPSWebDAVClient
{
	/// <include file='HTTPSWebDAVClient.xml' path='//member[@name="T:TElHTTPSWebDAVClient"]/*' />
	[PopulateAsyncMethods(true)]
	public class TElHTTPSWebDAVClient : TElHTTPSClient
	{
		protected internal bool IsURL(String S)
		{
			int i;
			bool Result;
			TElHTTPSWebDAVClient Client = this;
			// The dumper is fetched and its level checked on each call, so none of these debug
			// strings are built while logging is off.
			if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, Client.InternalObjectID, "DAVClient", "SBHTTPSWebDAVClient", "TElHTTPSWebDAVClient", "IsURL", "S: "+ S);
			// A null S gives i = 0, which makes the whole result false without indexing S.
			String Const1 = S;
			if (Const1 == null)
				i = 0;
			else
				i = Const1.Length;
			Result = (i>0) && ((SBStrUtils.__Global.StringIndexOf(S, "://")>0) || (S[0]=='/'));
			return Result;
		}

		/// <summary>
		/// Sends a PROPFIND whose body asks for allprop. When Properties holds entries, the same
		/// body also lists them in a DAV include element. Here Properties may be null, unlike in
		/// the other PropFind overload. The return value is the result of CustomRequest, which is
		/// also logged.
		/// </summary>
		protected internal int PropFindAll(String URL, TElWebDAVPropertyInfoList Properties, TSBWebDAVDepth Depth)
		{
			byte[] PropData = null;
			int i;
			int i_1;
			int Result;
			TElHTTPSWebDAVClient Client = this;
			System.IO.MemoryStream PropStream;
			TElXMLDOMDocument PropDocument;
			TElXMLCodec XMLCodec;
			TElXMLDOMNode RootNode;
			TElXMLDOMNode Include;
			TElWebDAVNamespacePrefixMap NSMap;
			object Temp;
			if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
			{
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, Client.InternalObjectID, "DAVClient", "SBHTTPSWebDAVClient", "TElHTTPSWebDAVClient", "PropFindAll", "URL: "+ URL);
				if (Properties != null)
				{
					SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, Client.InternalObjectID, "DAVClient", "SBHTTPSWebDAVClient", "TElHTTPSWebDAVClient", "PropFindAll", "Properties: " + SBStrUtils.__Global.IntToStr(Properties.Count));
					i = Properties.Count - 1;
					for (i_1 = 0; i_1 <= i; i_1++)
					{
						SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, Client.InternalObjectID, "DAVClient", "SBHTTPSWebDAVClient", "TElHTTPSWebDAVClient", "PropFindAll", "Name : " + Properties[i_1].Name);
						SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, Client.InternalObjectID, "DAVClient", "SBHTTPSWebDAVClient", "TElHTTPSWebDAVClient", "PropFindAll", "Value : " + Properties[i_1].Value);
						SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, Client.InternalObjectID, "DAVClient", "SBHTTPSWebDAVClient", "TElHTTPSWebDAVClient", "PropFindAll", "Status : " + Properties[i_1].Status);
					}
				}
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, Client.InternalObjectID, "DAVClient", "SBHTTPSWebDAVClient", "TElHTTPSWebDAVClient", "PropFindAll", "Depth: " + SBStrUtils.__Global.IntToStr((int)(Depth)));
			}
			// Clearing first drops every header a previous call left in the shared list, so this
			// request carries only its own Depth header.
			FRequestParameters.CustomHeaders.Clear();
			FRequestParameters.CustomHeaders.Add("Depth: " + SBWebDAVCommon.__Global.DepthToStr(Depth));
			PropStream = new System.IO.MemoryStream();
			try
			{
				// The base body is a literal; it is written to the stream so it can be sent as is
				// or parsed back into a DOM below.
				PropData = SBUtils.__Global.BytesOfString("<?xml version=\"1.0\" encoding=\"utf-8\" ?><A:propfind xmlns:A=\"DAV:\"><A:allprop/></A:propfind>");
				PropStream.Write(PropData, 0, PropData.Length);
				// The position is rewound so that LoadFromStream, or CustomRequest when there are
				// no extra properties, reads from the first byte.
				PropStream.Position = 0L;
				// A null or empty list skips the DOM work entirely and sends the plain allprop
				// body.
				if (Properties != null && Properties.Count > 0)
				{
					NSMap = new TElWebDAVNamespacePrefixMap(true);
					PropDocument = new TElXMLDOMDocument();
					XMLCodec = new TElXMLUTF8Codec();
					XMLCodec.WriteBOM = false;
					try
					{
						// After this load the document element is the propfind element with its
						// allprop child; include becomes a second child of it.
						PropDocument.LoadFromStream(PropStream);
						RootNode = PropDocument.DocumentElement;
						Include = PropDocument.CreateElementNS("DAV:", "include");
						// RootNode now points at the appended include element, so the loop below
						// puts every property inside include and not directly under propfind.
						RootNode = RootNode.AppendChild(Include);
						// All namespaces are registered in a first pass, so each GetPrefix call in
						// the second pass looks up a namespace that is already in the map.
						i = Properties.Count - 1;
						for (i_1 = 0; i_1 <= i; i_1++)
							NSMap.AddNS(Properties[i_1].NS);
						i = Properties.Count - 1;
						for (i_1 = 0; i_1 <= i; i_1++)
						{
							// The qualified name joins the mapped prefix and the property name.
							// For example, prefix "B" with name "getetag" gives "B:getetag" in
							// that property's namespace.
							Include = PropDocument.CreateElementNS(Properties[i_1].NS, NSMap.GetPrefix(Properties[i_1].NS) + ":" + Properties[i_1].Name);
							RootNode.AppendChild(Include);
						}
						// The stream is truncated before saving, so the rebuilt document replaces
						// the literal body instead of being appended after it.
						PropStream.SetLength(0L);
						PropDocument.SaveToStream(PropStream, 0, "utf-8");
						PropStream.Position = 0L;
					}
					finally
					{
						// The document, codec and map are freed as soon as serialising ends,
						// before the request runs; only the stream and byte array live until the
						// finally below.
						Temp = PropDocument;
						SBUtils.__Global.FreeAndNil(ref Temp);
						Temp = XMLCodec;
						SBUtils.__Global.FreeAndNil(ref Temp);
						Temp = NSMap;
						SBUtils.__Global.FreeAndNil(ref Temp);
					}
				}
				// The body stream is freed by the finally below, after this call returns.
				Result = Client.CustomRequest(URL, "PROPFIND", PropStream, false);
			}
			finally
			{
				Temp = PropStream;
				SBUtils.__Global.FreeAndNil(ref Temp);
				SBUtils.__Global.ReleaseArray(ref PropData);
			}
			if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, Client.InternalObjectID, "DAVClient", "SBHTTPSWebDAVClient", "TElHTTPSWebDAVClient", "PropFindAll", "Result: " + SBStrUtils.__Global.IntToStr(Result));
			return Result;
		}

		/// <summary>
		/// The content type is set once here and is not reset per request, so every body-carrying
		/// method below relies on it.
		/// </summary>
		public TElHTTPSWebDAVClient()
		{
			FRequestParameters.ContentType = "application/xml";
		}

		/// <include file='HTTPSWebDAVClient.xml' path='//member[@name="M:TElHTTPSWebDAVClient.Destroy"]/*' />
		public override void Destroy()
		{
			base.Destroy();
		}

		/// <include file='HTTPSWebDAVClient.xml' path='//member[@name="M:TElHTTPSWebDAVClient.PropFind(System.String,System.Int32)"]/*' />
		public int PropFind(String URL, TSBWebDAVDepth Depth = TSBWebDAVDepth.wddInfinity)
		{
			byte[] PropData = null;
			object Temp;
			TElHTTPSWebDAVClient Client = this;
			// Clearing first discards headers from any earlier call, so only this request's Depth
			// header is sent.
			FRequestParameters.CustomHeaders.Clear();
			FRequestParameters.CustomHeaders.Add("Depth: " + SBWebDAVCommon.__Global.DepthToStr(Depth));
			System.IO.MemoryStream PropStream = new System.IO.MemoryStream();
			try
			{
				// A fixed propname body is sent, so the server is asked for property names only,
				// not their values.
				PropData = SBUtils.__Global.BytesOfString("<?xml version=\"1.0\" encoding=\"utf-8\" ?><propfind xmlns=\"DAV:\"><propname/></propfind>");
				PropStream.Write(PropData, 0, PropData.Length);
				PropStream.Position = 0L;
				// Returning from inside the try still runs the finally, which frees the stream and
				// releases the byte array after the request completes.
				return Client.CustomRequest(URL, "PROPFIND", PropStream, false);
			}
			finally
			{
				Temp = PropStream;
				SBUtils.__Global.FreeAndNil(ref Temp);
				SBUtils.__Global.ReleaseArray(ref PropData);
			}
		}

		/// <include file='HTTPSWebDAVClient.xml' path='//member[@name="M:TElHTTPSWebDAVClient.PropFind(System.String,SBWebDAVCommon.TElWebDAVPropertyInfoList,System.Boolean,System.Int32)"]/*' />
		public int PropFind(String URL, TElWebDAVPropertyInfoList Properties, bool All = false, TSBWebDAVDepth Depth = TSBWebDAVDepth.wddInfinity)
		{
			int i;
			int i_1;
			int Result;
			TElHTTPSWebDAVClient Client = this;
			System.IO.MemoryStream PropStream;
			TElXMLDOMDocument PropDocument;
			TElXMLCodec XMLCodec;
			TElXMLDOMNode RootNode, PropNode;
			TElWebDAVNamespacePrefixMap NSMap;
			object Temp;
			// With All set, the request is delegated wholly to PropFindAll, which sends allprop
			// and lists these Properties under include.
			if (All)
			{
				Result = Client.PropFindAll(URL, Properties, Depth);
				return Result;
			}
			FRequestParameters.CustomHeaders.Clear();
			FRequestParameters.CustomHeaders.Add("Depth: " + SBWebDAVCommon.__Global.DepthToStr(Depth));
			PropStream = new System.IO.MemoryStream();
			try
			{
				NSMap = new TElWebDAVNamespacePrefixMap(true);
				PropDocument = new TElXMLDOMDocument();
				XMLCodec = new TElXMLUTF8Codec();
				XMLCodec.WriteBOM = false;
				try
				{
					// Builds the body from scratch: a propfind root in DAV: with one prop child
					// holding an element for each requested property.
					RootNode = PropDocument.CreateElementNS("DAV:", NSMap.GetPrefix("DAV:") + ":propfind");
					PropDocument.AppendChild(RootNode);
					// The prop element takes the root's namespace URI but no prefix, unlike the
					// root element.
					PropNode = PropDocument.CreateElementNS(RootNode.NamespaceURI, "prop");
					RootNode = RootNode.AppendChild(PropNode);
					// Properties is read without a null check here, so it must be non-null when
					// All is false; an empty list yields an empty prop element.
					i = Properties.Count - 1;
					for (i_1 = 0; i_1 <= i; i_1++)
						NSMap.AddNS(Properties[i_1].NS);
					i = Properties.Count - 1;
					for (i_1 = 0; i_1 <= i; i_1++)
					{
						PropNode = PropDocument.CreateElementNS(Properties[i_1].NS, NSMap.GetPrefix(Properties[i_1].NS) + ":" + Properties[i_1].Name);
						RootNode.AppendChild(PropNode);
					}
					// The body is serialised through the UTF-8 codec, whose byte-order mark was
					// switched off above.
					PropDocument.SaveToStream(PropStream, 0, XMLCodec);
				}
				finally
				{
					Temp = PropDocument;
					SBUtils.__Global.FreeAndNil(ref Temp);
					Temp = XMLCodec;
					SBUtils.__Global.FreeAndNil(ref Temp);
					Temp = NSMap;
					SBUtils.__Global.FreeAndNil(ref Temp);
				}
				// Saving leaves the position at the end of the stream, so it is rewound before
				// CustomRequest reads the body.
				PropStream.Position = 0L;
				Result = Client.CustomRequest(URL, "PROPFIND", PropStream, false);
			}
			finally
			{
				Temp = PropStream;
				SBUtils.__Global.FreeAndNil(ref Temp);
			}
			return Result;
		}

		/// <include file='HTTPSWebDAVClient.xml' path='//member[@name="M:TElHTTPSWebDAVClient.AddressBookReport(System.String,SBWebDAVCommon.TElWebDAVPropertyInfoList,SBStringList.TElStringList,SBWebDAVCommon.TElCardDavFilter,System.Int32,SBStringList.TElStringList,System.Boolean,System.Int32)"]/*' />
		public int AddressBookReport(String URL, TElWebDAVPropertyInfoList Properties, TElStringList AddressDataProps, 
			TElCardDavFilter Filter, int Limit, TElStringList Hrefs, bool All = false, TSBWebDAVDepth Depth = TSBWebDAVDepth.wddInfinity)
		{
			int i;
			int i_1;
			int Result;
			TElHTTPSWebDAVClient Client = this;
			// Depth comes from the caller here, while the ACL reports below always send Depth 0.
			FRequestParameters.CustomHeaders.Clear();
			FRequestParameters.CustomHeaders.Add("Depth: " + SBWebDAVCommon.__Global.DepthToStr(Depth));
			System.IO.MemoryStream PropStream = new System.IO.MemoryStream();
			TElXMLDOMDocument PropDocument;
			TElXMLCodec XMLCodec;
			TElXMLDOMElement RootNode, PropNode1, PropNode2, AddrNode;
			TElWebDAVNamespacePrefixMap NSMap;
			object Temp;
			try
			{
				NSMap = new TElWebDAVNamespacePrefixMap(true);
				PropDocument = new TElXMLDOMDocument();
				XMLCodec = new TElXMLUTF8Codec();
				XMLCodec.WriteBOM = false;
				try
				{
					// The root element is chosen by Hrefs: a null or empty list gives an
					// addressbook-query, and any entries give an addressbook-multiget with one
					// href each, appended last.
					if (Hrefs == null || Hrefs.Count == 0)
						RootNode = PropDocument.CreateElementNS("urn:ietf:params:xml:ns:carddav", 
							NSMap.GetPrefix("urn:ietf:params:xml:ns:carddav") + ":addressbook-query");
					else
						RootNode = PropDocument.CreateElementNS("urn:ietf:params:xml:ns:carddav", 
							NSMap.GetPrefix("urn:ietf:params:xml:ns:carddav") + ":addressbook-multiget");
					PropDocument.AppendChild(RootNode);
					// When All is false, the body holds a DAV prop element with the listed
					// properties plus a CardDAV address-data element; when All is true, it holds a
					// single DAV allprop element instead.
					if (!All)
					{
						PropNode1 = PropDocument.CreateElementNS("DAV:", NSMap.GetPrefix("DAV:") + ":prop");
						RootNode.AppendChild(PropNode1);
						// Properties and AddressDataProps are both dereferenced in this branch, so
						// both must be non-null when All is false.
						i = Properties.Count - 1;
						for (i_1 = 0; i_1 <= i; i_1++)
							NSMap.AddNS(Properties[i_1].NS);
						i = Properties.Count - 1;
						for (i_1 = 0; i_1 <= i; i_1++)
						{
							PropNode2 = PropDocument.CreateElementNS(Properties[i_1].NS, NSMap.GetPrefix(Properties[i_1].NS) + 
								":" + Properties[i_1].Name);
							PropNode1.AppendChild(PropNode2);
						}
						// address-data is placed inside the same prop element, after the ordinary
						// properties.
						PropNode2 = PropDocument.CreateElementNS("urn:ietf:params:xml:ns:carddav", 
							NSMap.GetPrefix("urn:ietf:params:xml:ns:carddav") + ":address-data");
						PropNode1.AppendChild(PropNode2);
						// Each entry of AddressDataProps becomes a CardDAV prop element with a
						// name attribute. For example, "FN" and "EMAIL" give two such elements.
						if (AddressDataProps.Count > 0)
						{
							i = AddressDataProps.Count - 1;
							for (i_1 = 0; i_1 <= i; i_1++)
							{
								AddrNode = PropDocument.CreateElementNS("urn:ietf:params:xml:ns:carddav", 
									NSMap.GetPrefix("urn:ietf:params:xml:ns:carddav") + ":prop");
								AddrNode.SetAttribute("name", AddressDataProps[i_1]);
								PropNode2.AppendChild(AddrNode);
							}
						}
						else
						{
							// An empty AddressDataProps list asks for every address-data property
							// through allprop instead.
							AddrNode = PropDocument.CreateElementNS("urn:ietf:params:xml:ns:carddav", 
								NSMap.GetPrefix("urn:ietf:params:xml:ns:carddav") + ":allprop");
							PropNode2.AppendChild(AddrNode);
						}
					}
					else
					{
						PropNode1 = PropDocument.CreateElementNS("DAV:", NSMap.GetPrefix("DAV:") + ":allprop");
						RootNode.AppendChild(PropNode1);
					}
					// Elements appear under the root in this order: prop or allprop, then filter,
					// then limit, then hrefs.
					if (Filter != null)
					{
						PropNode1 = PropDocument.CreateElementNS("urn:ietf:params:xml:ns:carddav", 
							NSMap.GetPrefix("urn:ietf:params:xml:ns:carddav") + ":filter");
						RootNode.AppendChild(PropNode1);
						// The filter object writes its own content under the filter element.
						Filter.SaveToXML(PropNode1);
						// The limit element is written only inside the filter branch, so a
						// positive Limit has no effect when Filter is null.
						if (Limit > 0)
						{
							PropNode1 = PropDocument.CreateElementNS("urn:ietf:params:xml:ns:carddav", 
								NSMap.GetPrefix("urn:ietf:params:xml:ns:carddav") + ":limit");
							RootNode.AppendChild(PropNode1);
							PropNode2 = PropDocument.CreateElementNS("urn:ietf:params:xml:ns:carddav", 
								NSMap.GetPrefix("urn:ietf:params:xml:ns:carddav") + ":nresults");
							// The count is written as decimal text. For example, Limit 25 gives
							// nresults with the content "25".
							PropNode2.TextContent = SBStrUtils.__Global.IntToStr(Limit);
							PropNode1.AppendChild(PropNode2);
						}
					}
					// An empty but non-null Hrefs list passes this test but adds nothing, and it
					// has already produced an addressbook-query root.
					if (Hrefs != null)
					{
						i = Hrefs.Count - 1;
						for (i_1 = 0; i_1 <= i; i_1++)
						{
							PropNode1 = PropDocument.CreateElementNS("DAV:", NSMap.GetPrefix("DAV:") + ":href");
							PropNode1.TextContent = Hrefs[i_1];
							RootNode.AppendChild(PropNode1);
						}
					}
					PropDocument.SaveToStream(PropStream, 0, XMLCodec);
				}
				finally
				{
					Temp = PropDocument;
					SBUtils.__Global.FreeAndNil(ref Temp);
					Temp = XMLCodec;
					SBUtils.__Global.FreeAndNil(ref Temp);
					Temp = NSMap;
					SBUtils.__Global.FreeAndNil(ref Temp);
				}
				// The DOM objects are freed by now; only the serialised bytes remain in the stream
				// for the REPORT request.
				PropStream.Position = 0L;
				Result = Client.CustomRequest(URL, "REPORT", PropStream, false);
			}
			finally
			{
				Temp = PropStream;
				SBUtils.__Global.FreeAndNil(ref Temp);
			}
			return Result;
		}

		/// <include file='HTTPSWebDAVClient.xml' path='//member[@name="M:TElHTTPSWebDAVClient.AclPrincipalPropSetReport(System.String,SBWebDAVCommon.TElWebDAVPropertyInfoList)"]/*' />
		public int AclPrincipalPropSetReport(String URL, TElWebDAVPropertyInfoList Properties)
		{
			int i;
			int i_1;
			int Result;
			TElHTTPSWebDAVClient Client = this;
			FRequestParameters.CustomHeaders.Clear();
			// This report is always sent with Depth 0; the caller has no depth parameter.
			FRequestParameters.CustomHeaders.Add("Depth: 0");
			System.IO.MemoryStream PropStream = new System.IO.MemoryStream();
			TElXMLDOMDocument PropDocument;
			TElXMLCodec XMLCodec;
			TElXMLDOMElement RootNode, PropNode, PropNode1;
			TElWebDAVNamespacePrefixMap NSMap;
			object Temp;
			try
			{
				NSMap = new TElWebDAVNamespacePrefixMap(true);
				PropDocument = new TElXMLDOMDocument();
				XMLCodec = new TElXMLUTF8Codec();
				XMLCodec.WriteBOM = false;
				try
				{
					RootNode = PropDocument.CreateElementNS("DAV:", NSMap.GetPrefix("DAV:") + ":acl-principal-prop-set");
					PropDocument.AppendChild(RootNode);
					PropNode = PropDocument.CreateElementNS("DAV:", NSMap.GetPrefix("DAV:") + ":prop");
					RootNode.AppendChild(PropNode);
					// Properties is dereferenced without a null check, so it must be non-null; an
					// empty list sends an empty prop element.
					i = Properties.Count - 1;
					for (i_1 = 0; i_1 <= i; i_1++)
						NSMap.AddNS(Properties[i_1].NS);
					i = Properties.Count - 1;
					for (i_1 = 0; i_1 <= i; i_1++)
					{
						PropNode1 = PropDocument.CreateElementNS(Properties[i_1].NS, NSMap.GetPrefix(Properties[i_1].NS) + ":" + Properties[i_1].Name);
						PropNode.AppendChild(PropNode1);
					}
					PropDocument.SaveToStream(PropStream, 0, XMLCodec);
				}
				finally
				{
					Temp = PropDocument;
					SBUtils.__Global.FreeAndNil(ref Temp);
					Temp = XMLCodec;
					SBUtils.__Global.FreeAndNil(ref Temp);
					Temp = NSMap;
					SBUtils.__Global.FreeAndNil(ref Temp);
				}
				PropStream.Position = 0L;
				Result = Client.CustomRequest(URL, "REPORT", PropStream, false);
			}
			finally
			{
				Temp = PropStream;
				SBUtils.__Global.FreeAndNil(ref Temp);
			}
			return Result;
		}

		/// <include file='HTTPSWebDAVClient.xml' path='//member[@name="M:TElHTTPSWebDAVClient.AclPrincipalMatchReport(System.String,SBWebDAVCommon.TElWebDAVPropertyInfo,SBWebDAVCommon.TElWebDAVPropertyInfoList)"]/*' />
		public int AclPrincipalMatchReport(String URL, TElWebDAVPropertyInfo PrincipalProperty, TElWebDAVPropertyInfoList Properties)
		{
			int i;
			int i_1;
			int Result;
			TElHTTPSWebDAVClient Client = this;
			FRequestParameters.CustomHeaders.Clear();
			FRequestParameters.CustomHeaders.Add("Depth: 0");
			System.IO.MemoryStream PropStream = new System.IO.MemoryStream();
			TElXMLDOMDocument PropDocument;
			TElXMLCodec XMLCodec;
			TElXMLDOMElement RootNode, PropNode, PropNode1;
			TElWebDAVNamespacePrefixMap NSMap;
			object Temp;
			try
			{
				NSMap = new TElWebDAVNamespacePrefixMap(true);
				PropDocument = new TElXMLDOMDocument();
				XMLCodec = new TElXMLUTF8Codec();
				XMLCodec.WriteBOM = false;
				try
				{
					RootNode = PropDocument.CreateElementNS("DAV:", NSMap.GetPrefix("DAV:") + ":principal-match");
					PropDocument.AppendChild(RootNode);
					// A given PrincipalProperty is wrapped in principal-property and its namespace
					// is registered first; a null one sends the self element instead.
					if (PrincipalProperty != null)
					{
						NSMap.AddNS(PrincipalProperty.NS);
						PropNode = PropDocument.CreateElementNS("DAV:", NSMap.GetPrefix("DAV:") + ":principal-property");
						RootNode.AppendChild(PropNode);
						PropNode1 = PropDocument.CreateElementNS(PrincipalProperty.NS, NSMap.GetPrefix(PrincipalProperty.NS) + ":" + PrincipalProperty.Name);
						PropNode.AppendChild(PropNode1);
					}
					else
					{
						PropNode = PropDocument.CreateElementNS("DAV:", NSMap.GetPrefix("DAV:") + ":self");
						RootNode.AppendChild(PropNode);
					}
					// A null Properties list leaves the prop element out entirely, unlike the
					// other ACL reports, which require the list.
					if (Properties != null)
					{
						i = Properties.Count - 1;
						for (i_1 = 0; i_1 <= i; i_1++)
							NSMap.AddNS(Properties[i_1].NS);
						PropNode = PropDocument.CreateElementNS("DAV:", NSMap.GetPrefix("DAV:") + ":prop");
						RootNode.AppendChild(PropNode);
						i = Properties.Count - 1;
						for (i_1 = 0; i_1 <= i; i_1++)
						{
							PropNode1 = PropDocument.CreateElementNS(Properties[i_1].NS, NSMap.GetPrefix(Properties[i_1].NS) + ":" + Properties[i_1].Name);
							PropNode.AppendChild(PropNode1);
						}
					}
					PropDocument.SaveToStream(PropStream, 0, XMLCodec);
				}
				finally
				{
					Temp = PropDocument;
					SBUtils.__Global.FreeAndNil(ref Temp);
					Temp = XMLCodec;
					SBUtils.__Global.FreeAndNil(ref Temp);
					Temp = NSMap;
					SBUtils.__Global.FreeAndNil(ref Temp);
				}
				PropStream.Position = 0L;
				Result = Client.CustomRequest(URL, "REPORT", PropStream, false);
			}
			finally
			{
				Temp = PropStream;
				SBUtils.__Global.FreeAndNil(ref Temp);
			}
			return Result;
		}

		/// <include file='HTTPSWebDAVClient.xml' path='//member[@name="M:TElHTTPSWebDAVClient.PrincipalSearchPropertySetReport(System.String)"]/*' />
		public int PrincipalSearchPropertySetReport(String URL)
		{
			int Result;
			TElHTTPSWebDAVClient Client = this;
			FRequestParameters.CustomHeaders.Clear();
			FRequestParameters.CustomHeaders.Add("Depth: 0");
			System.IO.MemoryStream PropStream = new System.IO.MemoryStream();
			TElXMLDOMDocument PropDocument;
			TElXMLCodec XMLCodec;
			TElXMLDOMElement RootNode;
			TElWebDAVNamespacePrefixMap NSMap;
			object Temp;
			try
			{
				NSMap = new TElWebDAVNamespacePrefixMap(true);
				PropDocument = new TElXMLDOMDocument();
				XMLCodec = new TElXMLUTF8Codec();
				XMLCodec.WriteBOM = false;
				try
				{
					RootNode = PropDocument.CreateElementNS("DAV:", NSMap.GetPrefix("DAV:") + 
						":principal-search-property-set");
					PropDocument.AppendChild(RootNode);
					PropDocument.SaveToStream(PropStream, 0, XMLCodec);
				}
				finally
				{
					Temp = PropDocument;
					SBUtils.__Global.FreeAndNil(ref Temp);
					Temp = XMLCodec;
					SBUtils.__Global.FreeAndNil(ref Temp);
					Temp = NSMap;
					SBUtils.__Global.FreeAndNil(ref Temp);
				}
				PropStream.Position = 0L;
				Result = Client.CustomRequest(URL, "REPORT", PropStream, false);
			}
			finally
			{
				Temp = PropStream;
				SBUtils.__Global.FreeAndNil(ref Temp);
			}
			return Result;
		}

		/// <include file='HTTPSWebDAVClient.xml' path='//member[@name="M:TElHTTPSWebDAVClient.PrincipalPropertySearchReport(System.String,SBWebDAVCommon.TElWebDAVPropertyInfoList,SBStringList.TElStringList,SBWebDAVCommon.TElWebDAVPropertyInfoList,System.Boolean)"]/*' />
		public int PrincipalPropertySearchReport(String URL, TElWebDAVPropertyInfoList MatchProperties, 
			TElStringList Matches, TElWebDAVPropertyInfoList Properties, bool ApplyToPrincipalCollectionSet)
		{
			int i;
			int i_1;
			int Result;
			TElHTTPSWebDAVClient Client = this;
			// MatchProperties and Matches are paired by index, so unequal counts throw before any
			// header or stream is touched.
			if (MatchProperties.Count != Matches.Count)
				throw new EElWebDAVClientError("Invalid method parameters");
			FRequestParameters.CustomHeaders.Clear();
			FRequestParameters.CustomHeaders.Add("Depth: 0");
			System.IO.MemoryStream PropStream = new System.IO.MemoryStream();
			TElXMLDOMDocument PropDocument;
			TElXMLCodec XMLCodec;
			TElXMLDOMElement RootNode, PropNode, PropNode2;
			TElXMLDOMNode PropNode1;
			TElWebDAVNamespacePrefixMap NSMap;
			object Temp;
			try
			{
				NSMap = new TElWebDAVNamespacePrefixMap(true);
				PropDocument = new TElXMLDOMDocument();
				XMLCodec = new TElXMLUTF8Codec();
				XMLCodec.WriteBOM = false;
				try
				{
					// Namespaces from both lists are registered before the root element is
					// created, so every prefix lookup below finds its namespace.
					i = MatchProperties.Count - 1;
					for (i_1 = 0; i_1 <= i; i_1++)
						NSMap.AddNS(MatchProperties[i_1].NS);
					i = Properties.Count - 1;
					for (i_1 = 0; i_1 <= i; i_1++)
						NSMap.AddNS(Properties[i_1].NS);
					RootNode = PropDocument.CreateElementNS("DAV:", NSMap.GetPrefix("DAV:") + ":principal-property-search");
					PropDocument.AppendChild(RootNode);
					// Each pair becomes its own property-search element. For example, two match
					// properties with the strings "smith" and "j" give two property-search
					// elements, each holding one prop and one match.
					i = MatchProperties.Count - 1;
					for (i_1 = 0; i_1 <= i; i_1++)
					{
						PropNode = PropDocument.CreateElementNS("DAV:", NSMap.GetPrefix("DAV:") + ":property-search");
						RootNode.AppendChild(PropNode);
						PropNode1 = PropDocument.CreateElementNS("DAV:", NSMap.GetPrefix("DAV:") + ":prop");
						PropNode.AppendChild(PropNode1);
						PropNode2 = PropDocument.CreateElementNS(MatchProperties[i_1].NS, NSMap.GetPrefix(MatchProperties[i_1].NS) + ":" + MatchProperties[i_1].Name);
						PropNode1.AppendChild(PropNode2);
						PropNode2 = PropDocument.CreateElementNS("DAV:", NSMap.GetPrefix("DAV:") + ":match");
						// The match string is set as text content, not markup.
						PropNode2.TextContent = Matches[i_1];
						PropNode.AppendChild(PropNode2);
					}
					PropNode = PropDocument.CreateElementNS("DAV:", NSMap.GetPrefix("DAV:") + ":prop");
					RootNode.AppendChild(PropNode);
					i = Properties.Count - 1;
					for (i_1 = 0; i_1 <= i; i_1++)
					{
						PropNode1 = PropDocument.CreateElementNS(Properties[i_1].NS, NSMap.GetPrefix(Properties[i_1].NS) + ":" + Properties[i_1].Name);
						PropNode.AppendChild(PropNode1);
					}
					// The apply-to-principal-collection-set element is appended after prop, so it
					// is the root's last child when requested.
					if (ApplyToPrincipalCollectionSet)
					{
						PropNode = PropDocument.CreateElementNS("DAV:", NSMap.GetPrefix("DAV:") 
							+ ":apply-to-principal-collection-set");
						RootNode.AppendChild(PropNode);
					}
					PropDocument.SaveToStream(PropStream, 0, XMLCodec);
				}
				finally
				{
					Temp = PropDocument;
					SBUtils.__Global.FreeAndNil(ref Temp);
					Temp = XMLCodec;
					SBUtils.__Global.FreeAndNil(ref Temp);
					Temp = NSMap;
					SBUtils.__Global.FreeAndNil(ref Temp);
				}
				PropStream.Position = 0L;
				Result = Client.CustomRequest(URL, "REPORT", PropStream, false);
			}
			finally
			{
				Temp = PropStream;
				SBUtils.__Global.FreeAndNil(ref Temp);
			}
			return Result;
		}

		/// <include file='HTTPSWebDAVClient.xml' path='//member[@name="M:TElHTTPSWebDAVClient.Acl(System.String,SBWebDAVCommon.TElWebDAVACL)"]/*' />
		public int Acl(String URL, TElWebDAVACL NewAcl)
		{
			System.IO.MemoryStream PropStream = new System.IO.MemoryStream();
			TElXMLDOMDocument PropDocument;
			TElXMLCodec XMLCodec;
			TElXMLDOMElement RootNode;
			TElWebDAVNamespacePrefixMap NSMap;
			object Temp;
			int Result;
			TElHTTPSWebDAVClient Client = this;
			try
			{
				// The whole ACL body is produced by NewAcl.SaveToXML under a DAV acl root element,
				// and NewAcl must be non-null.
				NSMap = new TElWebDAVNamespacePrefixMap(true);
				PropDocument = new TElXMLDOMDocument();
				XMLCodec = new TElXMLUTF8Codec();
				XMLCodec.WriteBOM = false;
				try
				{
					RootNode = PropDocument.CreateElementNS("DAV:", NSMap.GetPrefix("DAV:") + ":acl");
					PropDocument.AppendChild(RootNode);
					NewAcl.SaveToXML(RootNode);
					PropDocument.SaveToStream(PropStream, 0, XMLCodec);
				}
				finally
				{
					Temp = PropDocument;
					SBUtils.__Global.FreeAndNil(ref Temp);
					Temp = XMLCodec;
					SBUtils.__Global.FreeAndNil(ref Temp);
					Temp = NSMap;
					SBUtils.__Global.FreeAndNil(ref Temp);
				}
				PropStream.Position = 0L;
				Result = Client.CustomRequest(URL, "ACL", PropStream, false);
			}
			finally
			{
				Temp = PropStream;
				SBUtils.__Global.FreeAndNil(ref Temp);
			}
			return Result;
		}

		/// <include file='HTTPSWebDAVClient.xml' path='//member[@name="M:TElHTTPSWebDAVClient.PropPatch(System.String,SBWebDAVCommon.TElWebDAVPropertyInfoList,SBWebDAVCommon.TElWebDAVPropertyInfoList,System.String)"]/*' />
		public int PropPatch(String URL, TElWebDAVPropertyInfoList SetProperties, TElWebDAVPropertyInfoList RemoveProperties, String IfHeader = "")
		{
			int i;
			int i_1;
			int Result;
			TElHTTPSWebDAVClient Client = this;
			FRequestParameters.CustomHeaders.Clear();
			// An If header is added only for a non-empty IfHeader; null and "" both send no If
			// header.
			if (IfHeader != null && IfHeader.Length > 0)
				FRequestParameters.CustomHeaders.Add("If: " + IfHeader);
			System.IO.MemoryStream PropStream = new System.IO.MemoryStream();
			TElXMLDOMDocument PropDocument;
			TElXMLCodec XMLCodec;
			TElXMLDOMNode RootNode, PropNode, PropNode1;
			TElXMLDOMElement PropNode2;
			TElWebDAVNamespacePrefixMap NSMap;
			object Temp;
			try
			{
				// This is the only map in the file created with false, and every namespace from
				// both lists is registered before the propertyupdate root is named.
				NSMap = new TElWebDAVNamespacePrefixMap(false);
				PropDocument = new TElXMLDOMDocument();
				XMLCodec = new TElXMLUTF8Codec();
				XMLCodec.WriteBOM = false;
				try
				{
					if (SetProperties != null)
					{
						i = SetProperties.Count - 1;
						for (i_1 = 0; i_1 <= i; i_1++)
							NSMap.AddNS(SetProperties[i_1].NS);
					}
					if (RemoveProperties != null)
					{
						i = RemoveProperties.Count - 1;
						for (i_1 = 0; i_1 <= i; i_1++)
							NSMap.AddNS(RemoveProperties[i_1].NS);
					}
					// The root element is propertyupdate; set and remove sections are appended
					// under it only when their lists are non-null and non-empty, so two empty
					// lists send a bare root.
					PropNode1 = PropDocument.CreateElementNS("DAV:", NSMap.GetPrefix("DAV:") + ":propertyupdate");
					PropDocument.AppendChild(PropNode1);
					// RootNode keeps the propertyupdate element so the remove section can be
					// attached to it after the set branch has run.
					RootNode = PropNode1;
					if ((SetProperties != null) && (SetProperties.Count > 0))
					{
						// The set and prop elements take the root's namespace URI but no prefix.
						PropNode2 = PropDocument.CreateElementNS(PropNode1.NamespaceURI, "set");
						PropNode = PropNode1.AppendChild(PropNode2);
						PropNode2 = PropDocument.CreateElementNS(PropNode.NamespaceURI, "prop");
						PropNode = PropNode.AppendChild(PropNode2);
						i = SetProperties.Count - 1;
						for (i_1 = 0; i_1 <= i; i_1++)
						{
							PropNode2 = PropDocument.CreateElementNS(SetProperties[i_1].NS, NSMap.GetPrefix(SetProperties[i_1].NS) + ":" + SetProperties[i_1].Name);
							// Values go in through InnerXML, not TextContent as elsewhere in this
							// file, so each value is taken as XML markup for the property
							// element's content.
							PropNode2.InnerXML = SetProperties[i_1].Value;
							PropNode.AppendChild(PropNode2);
						}
					}
					// PropNode1 is reset to the root, so remove is appended to propertyupdate as a
					// sibling of set.
					PropNode1 = RootNode;
					// Removed properties are sent as empty elements; their Value is not read.
					if ((RemoveProperties != null) && (RemoveProperties.Count > 0))
					{
						PropNode2 = PropDocument.CreateElementNS(PropNode1.NamespaceURI, "remove");
						PropNode = PropNode1.AppendChild(PropNode2);
						PropNode2 = PropDocument.CreateElementNS(PropNode.NamespaceURI, "prop");
						PropNode = PropNode.AppendChild(PropNode2);
						i = RemoveProperties.Count - 1;
						for (i_1 = 0; i_1 <= i; i_1++)
						{
							PropNode2 = PropDocument.CreateElementNS(RemoveProperties[i_1].NS, NSMap.GetPrefix(RemoveProperties[i_1].NS) + ":" + RemoveProperties[i_1].Name);
							PropNode.AppendChild(PropNode2);
						}
					}
					PropDocument.SaveToStream(PropStream, 0, XMLCodec);
				}
				finally
				{
					Temp = PropDocument;
					SBUtils.__Global.FreeAndNil(ref Temp);
					Temp = XMLCodec;
					SBUtils.__Global.FreeAndNil(ref Temp);
					Temp = NSMap;
					SBUtils.__Global.FreeAndNil(ref Temp);
				}
				PropStream.Position = 0L;
				Result = Client.CustomRequest(URL, "PROPPATCH", PropStream, false);
			}
			finally
			{
				Temp = PropStream;
				SBUtils.__Global.FreeAndNil(ref Temp);
			}
			return Result;
		}

		/// <include file='HTTPSWebDAVClient.xml' path='//member[@name="M:TElHTTPSWebDAVClient.MkCol(System.String,System.String)"]/*' />
		public int MkCol(String URL, String IfHeader = "")
		{
			int Result;
			TElHTTPSWebDAVClient Client = this;
			// MKCOL is sent with no body; the only header that can be sent is an optional If.
			FRequestParameters.CustomHeaders.Clear();
			if (IfHeader != null && IfHeader.Length > 0)
				FRequestParameters.CustomHeaders.Add("If: " + IfHeader);
			// The two-argument CustomRequest is used because there is no body stream.
			Result = Client.CustomRequest(URL, "MKCOL");
			return Result;
		}

		/// <include file='HTTPSWebDAVClient.xml' path='//member[@name="M:TElHTTPSWebDAVClient.MkColEx(System.String,System.String,System.String,System.String,System.String)"]/*' />
		public int MkColEx(String URL, String DisplayName, String Description, String Lang, String IfHeader = "")
		{
			int Result;
			TElHTTPSWebDAVClient Client = this;
			TElXMLDOMDocument CalData;
			TElXMLDOMElement Root, ResTypeNode, PropNode;
			System.IO.MemoryStream PropStream;
			object Temp;
			PropStream = new System.IO.MemoryStream();
			try
			{
				// Builds an extended MKCOL body with the fixed prefixes D and C instead of a
				// prefix map.
				CalData = new TElXMLDOMDocument();
				try
				{
					Root = CalData.CreateElementNS("DAV:", "D:mkcol");
					CalData.AppendChild(Root);
					ResTypeNode = CalData.CreateElementNS("DAV:", "D:set");
					Root.AppendChild(ResTypeNode);
					PropNode = CalData.CreateElementNS("DAV:", "D:prop");
					ResTypeNode.AppendChild(PropNode);
					ResTypeNode = CalData.CreateElementNS("DAV:", "D:resourcetype");
					ResTypeNode.AppendChild(CalData.CreateElementNS("DAV:", "D:collection"));
					// The resource type holds both collection and addressbook, so the server is
					// asked to create an address book collection, not a plain one.
					ResTypeNode.AppendChild(CalData.CreateElementNS("urn:ietf:params:xml:ns:carddav", "C:addressbook"));
					PropNode.AppendChild(ResTypeNode);
					ResTypeNode = CalData.CreateElementNS("DAV:", "D:displayname");
					ResTypeNode.TextContent = DisplayName;
					PropNode.AppendChild(ResTypeNode);
					ResTypeNode = CalData.CreateElementNS("urn:ietf:params:xml:ns:carddav", "C:addressbook-description");
					// The description carries an xml:lang attribute set from Lang.
					ResTypeNode.SetAttributeNS("http://www.w3.org/XML/1998/namespace", "lang", Lang);
					ResTypeNode.TextContent = Description;
					PropNode.AppendChild(ResTypeNode);
					// The document is saved using the "utf-8" encoding name, not a codec object as
					// in the report methods.
					CalData.SaveToStream(PropStream, 0, "utf-8");
					PropStream.Position = 0L;
				}
				finally
				{
					Temp = CalData;
					SBUtils.__Global.FreeAndNil(ref Temp);
				}
				// Headers are cleared only after the body is built, unlike in the other methods;
				// the If header is still the last one added before the request.
				FRequestParameters.CustomHeaders.Clear();
				if (IfHeader != null && IfHeader.Length > 0)
					FRequestParameters.CustomHeaders.Add("If: " + IfHeader);
				Result = Client.CustomRequest(URL, "MKCOL", PropStream, false);
			}
			finally
			{
				Temp = PropStream;
				SBUtils.__Global.FreeAndNil(ref Temp);
			}
			return Result;
		}

		/// <include file='HTTPSWebDAVClient.xml' path='//member[@name="M:TElHTTPSWebDAVClient.Copy(System.String,System.String,SBWebDAVCommon.TSBWebDAVDepth,System.Boolean,System.Boolean,System.String)"]/*' />
		public int Copy(String SrcURL, String DestURL, TSBWebDAVDepth Depth = TSBWebDAVDepth.wddInfinity, bool Overwrite = false, bool IncludeDepth = true, String IfHeader = "")
		{
			int Result;
			TElHTTPSWebDAVClient Client = this;
			FRequestParameters.CustomHeaders.Clear();
			// The Destination header is always sent, with DestURL copied as given.
			FRequestParameters.CustomHeaders.Add("Destination: " + DestURL);
			// With IncludeDepth false, no Depth header is sent at all, whatever the Depth argument
			// is.
			if (IncludeDepth)
				FRequestParameters.CustomHeaders.Add("Depth: " + SBWebDAVCommon.__Global.DepthToStr(Depth));
			// Overwrite: F is added only when overwriting is refused; no Overwrite header is sent
			// otherwise. Copy defaults to false and so sends F unless told otherwise.
			if (!Overwrite)
				FRequestParameters.CustomHeaders.Add("Overwrite: F");
			if (IfHeader != null && IfHeader.Length > 0)
				FRequestParameters.CustomHeaders.Add("If: " + IfHeader);
			Result = Client.CustomRequest(SrcURL, "COPY");
			return Result;
		}

		/// <include file='HTTPSWebDAVClient.xml' path='//member[@name="M:TElHTTPSWebDAVClient.Move(System.String,System.String,SBWebDAVCommon.TSBWebDAVDepth,System.Boolean,System.String)"]/*' />
		public int Move(String SrcURL, String DestURL, TSBWebDAVDepth Depth = TSBWebDAVDepth.wddInfinity, bool Overwrite = true, String IfHeader = "")
		{
			int Result;
			TElHTTPSWebDAVClient Client = this;
			FRequestParameters.CustomHeaders.Clear();
			FRequestParameters.CustomHeaders.Add("Destination: " + DestURL);
			// Move always sends Depth, and its Overwrite default is true, so by default no
			// Overwrite header is sent.
			FRequestParameters.CustomHeaders.Add("Depth: " + SBWebDAVCommon.__Global.DepthToStr(Depth));
			if (!Overwrite)
				FRequestParameters.CustomHeaders.Add("Overwrite: F");
			if (IfHeader != null && IfHeader.Length > 0)
				FRequestParameters.CustomHeaders.Add("If: " + IfHeader);
			Result = Client.CustomRequest(SrcURL, "MOVE");
			return Result;
		}

		/// <include file='HTTPSWebDAVClient.xml' path='//member[@name="M:TElHTTPSWebDAVClient.Lock(System.String,System.String,System.String,SBWebDAVCommon.TSBWebDAVLockScope,SBWebDAVCommon.TSBWebDAVDepth,System.Int32)"]/*' />
		public int Lock(String URL, String IfHeader = "", String Owner = "", TSBWebDAVLockScope Scope = TSBWebDAVLockScope.wlsExclusive, 
			TSBWebDAVDepth Depth = TSBWebDAVDepth.wddInfinity, int Timeout = 0)
		{
			byte[] PropData = null;
			int Result;
			TElHTTPSWebDAVClient Client = this;
			System.IO.MemoryStream PropStream;
			TElXMLDOMDocument PropDocument;
			TElXMLCodec XMLCodec;
			TElXMLDOMNode RootNode;
			TElXMLDOMElement PropNode;
			TElXMLDOMNodeList Children;
			int i;
			int i_1;
			object Temp;
			// The array starts empty, so ReleaseArray in the finally below has a valid value to
			// work on.
			SBUtils.__Global.SetLength(ref PropData, 0);
			// Only depth zero and infinity are accepted; any other depth throws before the headers
			// are touched.
			if (Depth != TSBWebDAVDepth.wddZero && Depth != TSBWebDAVDepth.wddInfinity)
				throw new EElWebDAVClientError("Invalid depth parameter");
			FRequestParameters.CustomHeaders.Clear();
			FRequestParameters.CustomHeaders.Add("Depth: " + SBWebDAVCommon.__Global.DepthToStr(Depth));
			// The timeout is formatted by TElWebDAVLock.TimeoutToString and is sent even when
			// Timeout keeps its default of 0.
			FRequestParameters.CustomHeaders.Add("Timeout: " + TElWebDAVLock.TimeoutToString(Timeout));
			// A non-empty IfHeader sends LOCK with no body, so Owner and Scope are ignored on that
			// path.
			if (IfHeader != null && IfHeader.Length > 0)
			{
				FRequestParameters.CustomHeaders.Add("If: " + IfHeader);
				Result = Client.CustomRequest(URL, "LOCK");
			}
			else
			{
				PropStream = new System.IO.MemoryStream();
				try
				{
					// The template holds empty lockscope and owner elements that the loop below
					// fills in, and a fixed write lock type.
					PropData = SBUtils.__Global.BytesOfString("<?xml version=\"1.0\" encoding=\"utf-8\" ?>" + 
						"<A:lockinfo xmlns:A='DAV:'><A:lockscope></A:lockscope><A:locktype><A:write/></A:locktype><A:owner></A:owner></A:lockinfo>");
					PropStream.Write(PropData, 0, PropData.Length);
					PropStream.Position = 0L;
					PropDocument = new TElXMLDOMDocument();
					XMLCodec = new TElXMLUTF8Codec();
					XMLCodec.WriteBOM = false;
					try
					{
						// The template is parsed and its lockinfo root's child elements are
						// walked.
						PropDocument.LoadFromStream(PropStream);
						RootNode = PropDocument.FirstChild;
						Children = RootNode.ChildNodes;
						if (Children != null)
						{
							i = Children.Length - 1;
							for (i_1 = 0; i_1 <= i; i_1++)
							{
								// RootNode is reused for the current child, so each check below
								// looks at that child, not the root.
								RootNode = Children[i_1];
								// The scope is appended by name: wlsExclusive adds exclusive,
								// wlsShared adds shared, and any other value leaves lockscope
								// empty.
								if (RootNode.LocalName == "lockscope")
								{
									switch (Scope)
									{
										case TSBWebDAVLockScope.wlsExclusive:
										{
											PropNode = PropDocument.CreateElementNS(RootNode.NamespaceURI, "exclusive");
											RootNode.AppendChild(PropNode);
											break;
										}
										case TSBWebDAVLockScope.wlsShared:
										{
											PropNode = PropDocument.CreateElementNS(RootNode.NamespaceURI, "shared");
											RootNode.AppendChild(PropNode);
											break;
										}
									}
								}
								// An owner that passes IsURL is wrapped in an href element; any
								// other owner string becomes the owner element's inner XML
								// directly. An empty Owner leaves the element empty.
								if (RootNode.LocalName == "owner")
								{
									if (Client.IsURL(Owner))
									{
										PropNode = PropDocument.CreateElementNS(RootNode.NamespaceURI, "href");
										PropNode.InnerXML = Owner;
										RootNode.AppendChild(PropNode);
									}
									else
										(RootNode as TElXMLDOMElement).InnerXML = Owner;
								}
							}
						}
						// The stream is emptied before the edited document is saved, so the
						// request carries only the filled-in lockinfo.
						PropStream.SetLength(0L);
						PropDocument.SaveToStream(PropStream, 0, XMLCodec);
					}
					finally
					{
						Temp = PropDocument;
						SBUtils.__Global.FreeAndNil(ref Temp);
						Temp = XMLCodec;
						SBUtils.__Global.FreeAndNil(ref Temp);
					}
					PropStream.Position = 0L;
					Result = Client.CustomRequest(URL, "LOCK", PropStream, false);
				}
				finally
				{
					Temp = PropStream;
					SBUtils.__Global.FreeAndNil(ref Temp);
					SBUtils.__Global.ReleaseArray(ref PropData);
				}
			}
			return Result;
		}

		/// <include file='HTTPSWebDAVClient.xml' path='//member[@name="M:TElHTTPSWebDAVClient.Unlock(System.String,System.String)"]/*' />
		public int Unlock(String URL, String Token)
		{
			int Result;
			TElHTTPSWebDAVClient Client = this;
			FRequestParameters.CustomHeaders.Clear();
			// The token is placed in the Lock-Token header exactly as given, so any delimiters the
			// server needs must already be in Token.
			FRequestParameters.CustomHeaders.Add("Lock-Token: " + Token);
			Result = Client.CustomRequest(URL, "UNLOCK");
			return Result;
		}

		/// <include file='HTTPSWebDAVClient.xml' path='//member[@name="M:TElHTTPSWebDAVClient.Delete(System.String,System.String)"]/*' />
		public int Delete(String URL, String IfHeader = "")
		{
			int Result;
			// The header list is cleared and an optional If header is added, then the work is
			// handed to the base-class Delete.
			FRequestParameters.CustomHeaders.Clear();
			if (IfHeader != null && IfHeader.Length > 0)
				FRequestParameters.CustomHeaders.Add("If: " + IfHeader);
			Result = base.Delete(URL);
			return Result;
		}

		/// <include file='HTTPSWebDAVClient.xml' path='//member[@name="M:TElHTTPSWebDAVClient.Put(System.String,System.String,System.String)"]/*' />
		public int Put(String URL, String Content, String IfHeader = "")
		{
			int Result;
			// Every Put overload clears headers, adds the optional If header and then defers to
			// the matching base-class Put.
			FRequestParameters.CustomHeaders.Clear();
			if (IfHeader != null && IfHeader.Length > 0)
				FRequestParameters.CustomHeaders.Add("If: " + IfHeader);
			Result = base.Put(URL, Content);
			return Result;
		}

		/// <include file='HTTPSWebDAVClient.xml' path='//member[@name="Put(System.String,System.Byte[],System.String)"]/*' />
		public int Put(String URL, byte[] Content, String IfHeader = "")
		{
			int Result;
			FRequestParameters.CustomHeaders.Clear();
			if (IfHeader != null && IfHeader.Length > 0)
				FRequestParameters.CustomHeaders.Add("If: " + IfHeader);
			Result = base.Put(URL, Content);
			return Result;
		}

		/// <include file='HTTPSWebDAVClient.xml' path='//member[@name="Put(System.String,System.Byte[],System.Int32,System.Int32,System.String)"]/*' />
		public int Put(String URL, byte[] Content, int StartIndex, int Count, String IfHeader = "")
		{
			int Result;
			FRequestParameters.CustomHeaders.Clear();
			if (IfHeader != null && IfHeader.Length > 0)
				FRequestParameters.CustomHeaders.Add("If: " + IfHeader);
			Result = base.Put(URL, Content, StartIndex, Count);
			return Result;
		}

		/// <include file='HTTPSWebDAVClient.xml' path='//member[@name="Put(System.String,System.IO.Stream,System.Boolean,System.String)"]/*' />
		public int Put(String URL, System.IO.Stream Content, bool CloseStream = false, String IfHeader = "")
		{
			int Result;
			FRequestParameters.CustomHeaders.Clear();
			if (IfHeader != null && IfHeader.Length > 0)
				FRequestParameters.CustomHeaders.Add("If: " + IfHeader);
			// CloseStream is passed through to the base-class Put; this method does not close or
			// free Content itself.
			Result = base.Put(URL, Content, CloseStream);
			return Result;
		}
	}
}
