/*
 * Wraps an HTTP request builder with an Atom feed model. Feed or entry XML arrives from a byte
 * array, an HTTP response or a file and is parsed into LocalDocument. It is then split into feed
 * properties (mvFeed), namespace declarations (heAtomNamespaces) and a list of entry cursors,
 * capped by the MaxEntries setting. Callers read values by path through ReadProperty and change
 * feed properties through SetProperty, and the modified flags on the feed and its entries tell
 * GetContentBytes whether to rebuild the XML. Save methods send either a named file or the current
 * entry, and the server's reply is parsed through RemoteDocument to replace the current entry and
 * the entry list.
 */
using Buffers;
using System;
using System.IO;
using System.Globalization;
using System.Threading.Tasks;

namespace TlsHandshake
{
	class AtomFeedClient : HttpRequestBuilder
	{
		/// <summary>
		/// Error code carried by the "Invalid property name" exceptions that ReadProperty and
		/// SetProperty throw.
		/// </summary>
		public const int InvalidPropertyError = 501;  // Bad argument.

		const string AtomEntryXMLElement = "entry";
		const string AtomXmlNamespace = "http://www.w3.org/2005/Atom";

		/// <summary>
		/// Entry cursors for the last parsed or saved document; rebuilt by ConnectAsync, ParseFeed
		/// and ReloadAsync, and cut down to a single entry by the save methods.
		/// </summary>
		private EntryList saeEntries;

		/// <summary>
		/// LocalDocument holds documents loaded by the client and answers ReadProperty;
		/// RemoteDocument only parses replies to the save methods, so parsing a reply doesn't move
		/// LocalDocument's position.
		/// </summary>
		protected internal XmlResponseReader LocalDocument;
		protected internal XmlResponseReader RemoteDocument;

		/// <summary>
		/// Set only when the constructor's source implements IEmailSendEvents; every event override
		/// checks it for null, so events are dropped when it is absent.
		/// </summary>
		private IEmailSendEvents daData_Source;

		/// <summary>
		/// Namespace declarations stored as HeaderEntry pairs with the URI as value and the prefix
		/// as name; replaced wholesale by the parser, extended by AddHeader and
		/// EnsureAtomNamespace, and written as xmlns attributes by BuildFeed.
		/// </summary>
		private ObjectList heAtomNamespaces = new ObjectList();
		private WorkspaceModel mvFeed = new WorkspaceModel();
		private EntryCursor mvCurrentEntry = new EntryCursor();
		/// <summary>
		/// Raw bytes of the last document: the parsed input, the latest response body, or
		/// BuildFeed's output.
		/// </summary>
		private Byte[] aBytes = ByteArrays.Empty;

		/// <summary>Atom-specific properties</summary>
		private string psFilename = "";
		private string psSlugName = "";
		private string psUrl = "";
		private string psContentType = "";
		/// <summary>
		/// -1 means every entry is kept when a feed is parsed; any other value caps the entry list
		/// and is set through the MaxEntries setting.
		/// </summary>
		private int piMaxEntries = -1;

		/// <summary>
		/// When these bytes lead the input, ParseContent skips them before decoding the rest as
		/// text.
		/// </summary>
		static private byte[] bomBuffer = { 0xef, 0xbb, 0xbf };
		/// <summary>
		/// Prefix name that BuildFeed and EnsureAtomNamespace treat as the default, unprefixed
		/// declaration.
		/// </summary>
		static private string XMLNS = "xmlns";

		#region Interface

		public AtomFeedClient(Object source, Object pvSyncObject ) : base(source, pvSyncObject )
		{
			if (source is IEmailSendEvents) {
				daData_Source = (IEmailSendEvents)source;
			}
	
			SetTimeout(0L);

			LocalDocument = new XmlResponseReader(this, pvSyncObject );
			RemoteDocument = new XmlResponseReader(this, pvSyncObject );
	
			// Text conversions through HeaderFormatter default to UTF-8, matching the declaration
			// that BuildFeed writes.
			HeaderFormatter.SetDefaultEncoding("UTF-8");
	
			// ConnectAsync here only resets the feed state and both readers; a HandshakeException
			// from it is swallowed so construction still completes.
			try {
				TaskRunner.RunSync(ConnectAsync());
			}
			catch (HandshakeException) {
			}
		}

		public override void Dispose(bool bDisposing)
		{
			if (LocalDocument != null) {
				LocalDocument.Dispose();
			}
			if (LocalDocument != null) {
				RemoteDocument.Dispose();
			}
			base.Dispose(bDisposing);
		}

		/// <summary>
		/// Overrides the base connect with a full reset: a fresh feed model, an entry list rooted
		/// at its node, an empty current entry and byte buffer, and no namespaces. Both readers are
		/// reset to build a DOM with the Atom namespace as default.
		/// </summary>
		public override async Task ConnectAsync()
		{
			mvFeed = new WorkspaceModel();
			saeEntries = new EntryList(mvFeed.GetRootNode());
			mvCurrentEntry = new EntryCursor();
			aBytes = ByteArrays.Empty;
			heAtomNamespaces.Clear();
			await LocalDocument.ResetAsync();
			LocalDocument.SetBuildDom(true);
			await RemoteDocument.ResetAsync();
			RemoteDocument.SetBuildDom(true);
			LocalDocument.SetDefaultNamespace(AtomXmlNamespace);
			RemoteDocument.SetDefaultNamespace(AtomXmlNamespace);
		}
		#endregion

		/// <summary>The data.</summary>
		public void LoadFromBytes(Byte[] pSource)
		{
			// ParseContent resets all state before parsing, so unsaved changes to the feed or
			// entries are lost.
			ParseContent(ByteArrayUtil.Copy(pSource));
		}

		/// <summary>The result.</summary>
		public Byte[] GetContentBytes()
		{
			// Bytes are rebuilt only when the feed or an entry is marked modified; otherwise the
			// last loaded or built bytes come back as they are. If BuildFeed throws a
			// HandshakeException, the returned bytes hold that exception's message text instead of
			// XML.
			if (IsModified()) {
				try {
					BuildFeed();
				}
				catch (HandshakeException e) {
					aBytes = HeaderFormatter.GetBytes(e.GetMessage());
				}
			}
			return aBytes;
		}

		/// <summary>
		/// Returns true as soon as the feed model or any one entry cursor reports Modified.
		/// </summary>
		private bool IsModified()
		{
			if (mvFeed.Modified) {
				return true;
			}
			for (int iPos = 0; iPos < saeEntries.GetCount(); iPos++) {
				if (((EntryCursor)saeEntries.GetItem(iPos)).Modified) {
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Sets the same flag on the feed and on every entry in the current list; parsing uses it
		/// so freshly loaded content doesn't count as a change.
		/// </summary>
		private void SetModified(bool pv)
		{
			mvFeed.Modified = pv;
			for (int iPos = 0; iPos < saeEntries.GetCount(); iPos++) {
					((EntryCursor)saeEntries.GetItem(iPos)).Modified = pv;
				}
		}

		/// <summary>The namespaces.</summary>
		public ObjectList GetHeaders()
		{
			return heAtomNamespaces;
		}

		/// <summary>The namespaces count.</summary>
		public int GetHeaderCount()
		{
			return heAtomNamespaces.Count;
		}

		/// <summary>The feed properties.</summary>
		public WorkspaceModel GetWorkspace()
		{
			return mvFeed;
		}
	
		/// <summary>The feed properties.</summary>
		public void SetWorkspace(WorkspaceModel Value)
		{
			// Replacing the feed marks it modified, so the next GetContentBytes rebuilds the XML
			// from it.
			mvFeed = Value;
			mvFeed.Modified = true;
		}

		/// <summary>
		/// The content type is kept locally and pushed to the base request only by the send
		/// methods; SetBaseContentType and GetBaseContentType reach the base value directly.
		/// </summary>
		public override void SetContentType(string value)
		{
			psContentType = value;
		}

		public override string GetContentType()
		{
			return psContentType;
		}
		
		protected internal void SetBaseContentType(string value)
		{
			base.SetContentType(value);
		}

		protected internal string GetBaseContentType()
		{
			return base.GetContentType();
		}
		
		/// <summary>The entries.</summary>
		public ObjectList GetEntries()
		{
			return saeEntries;
		}

		/// <summary>The entries.</summary>
		public int GetEntryCount()
		{
			return saeEntries.GetCount();
		}

		public override void SetUrl(string Value)
		{
			// Stored normalized; PrepareUrl turns it into the base URL for each request.
			psUrl = ByteArrayUtil.Normalize(Value);
		}

		public override string GetUrl()
		{
			return psUrl;
		}
		
		protected internal void SetBaseUrl(string value)
		{
			base.SetUrl(value);
		}

		protected internal string GetBaseUrl()
		{
			return base.GetUrl();
		}

		/// <summary>The slug.</summary>
		public string GetSlug()
		{
			return psSlugName;
		}

		/// <summary>The slug.</summary>
		public void SetSlug(string Value)
		{
			psSlugName = Value;
		}
		
		/// <summary>The current entry.</summary>
		public EntryCursor GetCurrentEntry()
		{
			return mvCurrentEntry;
		}

		/// <summary>The current entry.</summary>
		public void SetCurrentEntry(EntryCursor Value)
		{
			mvCurrentEntry = Value;
		}

		public string GetFileName()
		{
			return psFilename;
		}

		public void SetFileName(string value)
		{
			psFilename = value;
		}

		/// <summary>
		/// Handles MaxEntries itself. A query returns the current limit as text, for example "-1"
		/// when unlimited. Otherwise the item's value becomes the new limit and an empty string is
		/// returned. The limit only affects later parses, and every other setting goes to the base
		/// class.
		/// </summary>
		protected internal async override Task<string> GetSettingAsync(CredentialRequest mvItem)
		{
			if (mvItem.Matches("MaxEntries"))
			{
				if (mvItem.IsQuery())
				{
					return piMaxEntries.ToString();
				}
				else
				{
					piMaxEntries = mvItem.ToInt32();
					return "";
				}
			}

			return await base.GetSettingAsync(mvItem);
		}

		public async Task AddHeaderAsync(string pvName, string pvUri)
		{
			// The prefix becomes the name and the URI becomes the value, the layout that
			// EnsureAtomNamespace and BuildFeed read.
			heAtomNamespaces.Add(new HeaderEntry(pvUri, pvName));
		}

		public void AddHeader(string pvName, string pvUri)
		{
			heAtomNamespaces.Add(new HeaderEntry(pvUri, pvName));
		}

		public async Task PublishAsync(string pvUri)
		{
			// Builds the request URL, pushes the local content type and clears the post data
			// before issuing the request through DeleteAsync.
			PrepareUrl();
			base.SetContentType(psContentType);
			SetPostData(ByteArrays.Empty);
			await DeleteAsync(pvUri);
		}

		private void PrepareUrl()
		{
			// Starts from the stored URL; only when a slug is set is a Slug line, ended by CrLf,
			// appended before the result becomes the base URL.
			CommandBuilder mimeType = new CommandBuilder(psUrl);
			if (psSlugName.Length > 0)
		    {
				mimeType.Append("Slug: " + psSlugName + CrLf);
			}
		    base.SetUrl(mimeType.Build());
		}

		public async Task SubmitAsync(string pvUri)
		{
			PrepareUrl();
			base.SetContentType(psContentType);
			await GetAsync(pvUri);
			// The response body is kept in aBytes but parsed only when it is non-empty, so an
			// empty reply leaves the previously parsed feed in place.
			aBytes = GetTransferredData();
			if (aBytes != null && aBytes.Length > 0)
			{
				ParseContent(aBytes);
			}
		}

		public async Task<string> ReadPropertyAsync(string PropName)
		{
			return ReadProperty(PropName);
		}

		public string ReadProperty(string PropName)
		{
			// When the reader has no current node, it is first rooted at the feed model's root
			// node.
			if (LocalDocument.CurrentNode == null)
			{
				LocalDocument.SetRoot(mvFeed.GetRootNode());
			}

			// Absolute paths must start with /feed/ or /entry/; names without a leading slash are
			// passed on unchecked.
			if (PropName.StartsWith("/", StringComparison.Ordinal) && !PropName.StartsWith("/feed/", StringComparison.Ordinal) && !PropName.StartsWith("/entry/", StringComparison.Ordinal))  {
				throw new HandshakeException(InvalidPropertyError, "Invalid property name");
			}

			string attrName = "";
			// An @ after the first character splits off an attribute name. If the character just
			// before the first @ is '[', that @ belongs to a predicate and the next @ is used
			// instead. Example: "/feed/link[@rel='self']@href" gives path
			// "/feed/link[@rel='self']" and attribute "href", while "/feed/title@type" gives
			// "/feed/title" and "type". With no later @, the path stays whole.
			if (PropName.IndexOf("@", StringComparison.Ordinal) > 0)
			{
				int pos = PropName.IndexOf("@", StringComparison.Ordinal);
				if (ByteArrayUtil.Slice(PropName, pos - 1, pos) == "[")
				{
					if (PropName.IndexOf("@", pos + 1, StringComparison.Ordinal) > pos)
					{
						pos = PropName.IndexOf("@", pos + 1, StringComparison.Ordinal);
						attrName = ByteArrayUtil.Tail(PropName, pos + 1);
						PropName = ByteArrayUtil.Slice(PropName, 0, pos);
					}
				}
				else
				{
					attrName = ByteArrayUtil.Tail(PropName, pos + 1);
					PropName = ByteArrayUtil.Slice(PropName, 0, pos);
				}
			}

			// Any failure to select the path is reported as the same invalid-name error.
			try
			{
				LocalDocument.SetXPath(PropName);
			}
			catch (Exception)
			{
				throw new HandshakeException(InvalidPropertyError, "Invalid property name");
			}

			string result = "";
			if (attrName.Length > 0)
			{
				// The attribute must match by exact, case-sensitive name; a missing one throws
				// rather than returning empty.
				NodeItem attr = FindAttribute(LocalDocument.Attributes, attrName);
				if (attr == null)
				{
					throw new HandshakeException(InvalidPropertyError, "Invalid property name");
				}
				result = attr.GetValue();
			}
			else
			{
				result = LocalDocument.GetText();
			}

			// Returns the reader to the root so the next lookup starts from the top; this step is
			// not reached when an exception is thrown above.
			LocalDocument.SetXPath("/");
			return result;
		}

		private NodeItem FindAttribute(ObjectList pvList, string pvName)
		{
			// Linear search in which the first attribute with a matching name wins; returns null
			// when none matches.
			for (int i = 0; i < pvList.Count; i++)
			{
				if (((NodeItem)pvList[i]).GetName().Equals(pvName))
				{
					return (NodeItem)pvList[i];
				}
			}
			return null;
		}

		public async Task UploadAsync(string pvRemoteFilename)
		{
			PrepareUrl();
			base.SetContentType(psContentType);
		
			await GetAsync(pvRemoteFilename);
				
			aBytes = GetTransferredData();
			// The body is parsed as a feed only when a header named content-type, in any case, has
			// exactly the value application/atom+xml. A value such as "application/atom+xml;
			// charset=utf-8" fails the comparison, so the body is kept in aBytes but not parsed.
			for (int i = 0; i < ResponseHeaders.Count; i++)
			{
				Header cnv = (Header)ResponseHeaders[i];
				if (cnv != null && ByteArrayUtil.EqualsIgnoreCase(cnv.GetName(), "content-type"))
				{
					if (ByteArrayUtil.EqualsIgnoreCase(cnv.GetValue(), "application/atom+xml"))
					{
						ParseContent(GetTransferredData());
					}
				}
			}
		}

		/// <summary>
		/// With a file name set, the file must exist (error 303) and is POSTed as an attachment,
		/// which is cleared afterward. Otherwise the current entry is serialized with the namespace
		/// list, POSTed, and the reply is parsed in RemoteDocument.
		/// </summary>
		public async Task SaveEntryAsync(string pvUri)
		{
			PrepareUrl();
			UpdateContentType();
			
			if (psFilename.Length > 0)
			{
				//Upload a file
				if (!new FileEntry(psFilename).Exists())
				{
					throw new HandshakeException(303, "Cannot find file \"" + psFilename + "\".");
				}
				SetAttachedFile(psFilename);
				SetPostData(ByteArrays.Empty);
			
				await PostAsync(pvUri);
				SetAttachedFile("");
			}
			else
			{
				//upload the current entry
				EnsureAtomNamespace();
				// The entry receives a cloned list rather than heAtomNamespaces itself.
				mvCurrentEntry.SetNamespaces((ObjectList)heAtomNamespaces.Clone());
				ByteBuffer mimeStream = new ByteBuffer();
				mvCurrentEntry.WriteTo(mimeStream);
				SetPostData(mimeStream.ToArray());
				await PostAsync(pvUri);
				await RemoteDocument.ParseAsync(HeaderFormatter.GetString(GetTransferredData()));
					
				//parse the returned entry
				mvCurrentEntry = new EntryCursor(RemoteDocument.CurrentNode, RemoteDocument.CurrentNode.GetParent(), -1, RemoteDocument.GetCurrentPath());
				saeEntries.Clear();
				saeEntries.Add(new EntryCursor(RemoteDocument.CurrentNode, RemoteDocument.CurrentNode.GetParent(), -1, RemoteDocument.GetCurrentPath()));
			}
			// In both branches aBytes ends up holding the raw reply body.
			aBytes = GetTransferredData();
		}

		/// <summary>
		/// Follows the same steps as SaveEntryAsync, but both branches send the request through
		/// PutAsync instead of POST.
		/// </summary>
		public async Task SaveFeedAsync(string pvUri)
		{
			PrepareUrl();
			UpdateContentType();

			if (psFilename.Length > 0)
			{
				//Upload a file
				if (!new FileEntry(psFilename).Exists())
				{
					throw new HandshakeException(303, "Cannot find file \"" + psFilename + "\".");
				}
				SetAttachedFile(psFilename);
				SetPostData(ByteArrays.Empty);

				await PutAsync(pvUri);
				SetAttachedFile("");
			}
			else
			{
				//upload the current entry
				EnsureAtomNamespace();
				mvCurrentEntry.SetNamespaces((ObjectList)heAtomNamespaces.Clone());
				ByteBuffer mimeStream = new ByteBuffer();
				mvCurrentEntry.WriteTo(mimeStream);
				SetPostData(mimeStream.ToArray());
				await PutAsync(pvUri);
				await RemoteDocument.ParseAsync(HeaderFormatter.GetString(GetTransferredData()));
						
				//parse the returned entry
				mvCurrentEntry = new EntryCursor(RemoteDocument.CurrentNode, RemoteDocument.CurrentNode.GetParent(), -1, RemoteDocument.GetCurrentPath());
				saeEntries.Clear();
				saeEntries.Add(new EntryCursor(RemoteDocument.CurrentNode, RemoteDocument.CurrentNode.GetParent(), -1, RemoteDocument.GetCurrentPath()));
			}
			aBytes = GetTransferredData();
		}

		/// <summary>
		/// An explicit content type always takes precedence. Otherwise an existing file picks a
		/// type from its extension, compared in lower case, so "Photo.JPG" gives "jpg" and
		/// image/jpg. A name without a dot uses the whole name as its extension, and unlisted
		/// extensions leave the base type as it was. A named but missing file sends the empty local
		/// type, and with no file name the Atom type is used.
		/// </summary>
		private void UpdateContentType()
		{
			if (psContentType.Length > 0)
			{
				base.SetContentType(psContentType);
				return;
			}
			
			if (psFilename.Length > 0 && new FileEntry(psFilename).Exists())
			{
				string ext = ByteArrayUtil.Tail(psFilename, psFilename.LastIndexOf('.') + 1).ToLower(CultureInfo.InvariantCulture);
				if (ext.Equals("htm"))
				{
					base.SetContentType("text/html");
					return;
				}
				else if (ext.Equals("txt"))
				{
					base.SetContentType("text/plain");
					return;
				}
				else if (ext.Equals("jpg"))
				{
					base.SetContentType("image/jpg");
					return;
				}
				else if (ext.Equals("gif"))
				{
					base.SetContentType("image/gif");
					return;
				}
				else if (ext.Equals("bmp"))
				{
					base.SetContentType("image/bmp");
					return;
				}
				else if (ext.Equals("png"))
				{
					base.SetContentType("image/png");
					return;
				}
				else if (ext.Equals("exe"))
				{
					base.SetContentType("application/stream");
					return;
				}
			}
		   	else
			{
				if (psFilename.Length > 0)
				{
					base.SetContentType(psContentType);
					return;
				}

				base.SetContentType("application/atom+xml");//default for Atom
			}
		}

		public async Task SetPropertyAsync(string pvName, string pvValue)
		{
			SetProperty(pvName, pvValue);
		}

		/// <summary>
		/// Absolute names must begin with /feed/, which is stripped before the rest goes to the
		/// feed model, so "/feed/title" and "title" reach the same property.
		/// </summary>
		public void SetProperty(string pvName, string pvValue)
		{
			if (pvName.StartsWith("/", StringComparison.Ordinal)) {
				if (!pvName.StartsWith("/feed/", StringComparison.Ordinal)) {
					throw new HandshakeException(InvalidPropertyError, "Invalid property name");
				}
			pvName = ByteArrayUtil.Tail(pvName, "/feed/".Length);
			}
			mvFeed.SetProperty(pvName, pvValue);
		}

		public async Task SaveToFileAsync(string pvFilename)
		{
			// The feed is built first, which clears the modified flags, so GetContentBytes returns
			// those fresh bytes without rebuilding. Only an IOException is turned into error 304.
			BuildFeed();
			try
			{
				ContentStream fileStream = ContentStream.Wrap(new StreamWrapper(ContentStream.OpenWrite(new StreamSource(pvFilename))));
				byte[] data = GetContentBytes();
				await fileStream.WriteAsync(data, 0, data.Length);
				fileStream.Close();
			}
			catch (IOException)
			{
				throw new HandshakeException(304, "Can't write to file \"" + pvFilename + "\".");
			}
		}

		/// <summary>
		/// Resets state, parses the file, takes namespaces from the root, loads feed properties
		/// from /feed and collects entry children. It selects /feed directly, without the
		/// single-entry case that ParseFeed handles.
		/// </summary>
		public async Task ReloadAsync(string pvFilename)
		{
			await ConnectAsync();
			SetModified(false);
			await LocalDocument.ParseFileAsync(pvFilename);
			LocalDocument.SetXPath("/");
			heAtomNamespaces = LocalDocument.GetNamespaces();
			LocalDocument.SetXPath("/feed");
			mvFeed.Load(LocalDocument.CurrentNode);

			saeEntries = new EntryList(LocalDocument.CurrentNode);

			// iPos counts every child node, not just entries, so each cursor stores its position
			// among all siblings. With MaxEntries 2 and five entries, only the first two are kept,
			// though counting goes on.
			XmlNode xn = LocalDocument.CurrentNode.GetFirstChild();
			int iPos = 0;
			while (xn != null)
			{
				if (ByteArrayUtil.EqualsIgnoreCase(AtomEntryXMLElement, xn.GetLocalName()))
				{
					if (piMaxEntries == -1 || saeEntries.GetCount() < piMaxEntries)
					{
						saeEntries.Append(new EntryCursor(xn, LocalDocument.CurrentNode, iPos, ""));
					}
				}

				iPos++;
				xn = xn.GetNextSibling();
			}

			SetModified(false);
		}

		protected internal void ParseContent(Byte[] srcArray)
		{
			// Runs ConnectAsync synchronously, wiping all state before the new bytes are stored
			// and decoded.
			TaskRunner.RunSync(ConnectAsync());
			aBytes = srcArray;
			if (ByteBuffer.StartsWith(srcArray, bomBuffer))
			{
				ParseFeed(HeaderFormatter.GetString(srcArray, bomBuffer.Length, srcArray.Length - bomBuffer.Length));
			}
			else
			{
				ParseFeed(HeaderFormatter.GetString(srcArray));
			}
		}


		private void ParseFeed(string respData)
		{
		    // This call clears the flags on the old entry list; the call at the end covers the
		    // newly built list.
		    SetModified(false);
			
			LocalDocument.Parse(respData);	//parse all main elements

			LocalDocument.SetXPath("/");
			heAtomNamespaces = LocalDocument.GetNamespaces();
			// A root named entry is handled as a single-entry response: the list is rooted at that
			// entry and holds one cursor at position 0, while mvFeed keeps the blank model from
			// ConnectAsync.
			if (LocalDocument.GetElementName().Equals(AtomEntryXMLElement))	//single entry response
			{
				LocalDocument.SetXPath("/entry");
				saeEntries = new EntryList(LocalDocument.CurrentNode);
				saeEntries.Append(new EntryCursor(LocalDocument.CurrentNode, LocalDocument.CurrentNode, 0, ""));
			}
			else
			{
				// Any other root must contain /feed, or parsing fails with an invalid-feed error.
				try
				{
				  	LocalDocument.SetXPath("/feed");	
				}
				catch (Exception)
				{
					throw new HandshakeException("Invalid feed: feed element not found.");
				}

				mvFeed.Load(LocalDocument.CurrentNode);	//feed properties

				saeEntries = new EntryList(LocalDocument.CurrentNode);

				XmlNode xn = LocalDocument.CurrentNode.GetFirstChild();
				int iPos = 0;
				while ( xn!= null)
				{
					if (ByteArrayUtil.EqualsIgnoreCase(AtomEntryXMLElement, xn.GetLocalName()))
					{
						// Same capping and sibling counting as in ReloadAsync; matching on the
						// local name ignores case and any prefix.
						if (piMaxEntries == -1 || saeEntries.GetCount() < piMaxEntries)
						{
							saeEntries.Append(new EntryCursor(xn, LocalDocument.CurrentNode, iPos, ""));
						}
					}

				    iPos++;
					xn = xn.GetNextSibling();
				}
			}

			SetModified(false);			
		}

		/// <summary>
		/// Adds the Atom namespace as the default declaration unless the list already has that URI
		/// under any prefix, or already has a default declaration with any URI.
		/// </summary>
		private void EnsureAtomNamespace()
		{
			for (int i = 0; i < heAtomNamespaces.Count; i++)
			{
				HeaderEntry ns = (HeaderEntry)heAtomNamespaces[i];
				if (AtomXmlNamespace.Equals(ns.GetValue()) || XMLNS.Equals(ns.GetName()))
				{
					return;
				}
			}
			heAtomNamespaces.Add(new HeaderEntry(AtomXmlNamespace, XMLNS));
		}

		/// <summary>
		/// Writes the XML declaration and an opening feed tag with one attribute per namespace,
		/// then the feed model's own output and the closing tag. Default entries become xmlns="uri"
		/// and others xmlns:prefix="uri", so a list of the default Atom entry plus a "media" prefix
		/// yields two attributes in list order.
		/// </summary>
		private void BuildFeed()
		{
			ByteBuffer xout = new ByteBuffer();
			xout.Initialize("<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n<feed");
			
			EnsureAtomNamespace();
			for (int i = 0; i < heAtomNamespaces.Count; i++)
			{
				HeaderEntry ns = (HeaderEntry)heAtomNamespaces[i];
				xout.Append(" xmlns");
				if(!ns.GetName().Equals(XMLNS))
				{
					xout.Append(":");
					xout.Append(ns.GetName());
				}

				xout.Append("=\"");
				xout.Append(ns.GetValue());
				xout.Append("\"");
			}

			xout.Append(">");
			mvFeed.WriteTo(xout);
			xout.Append("\r\n</feed>");
			aBytes = xout.ToArray();
			// Clearing the flags lets repeated GetContentBytes calls reuse aBytes until something
			// changes again.
			SetModified(false);
		    
		}

		/// <summary>
		/// Each event override from here on forwards its arguments to the matching Fire method when
		/// a source is present.
		/// </summary>
		public override async Task OnConnectedAsync(int pvStatusCode, string pvDescription)
		{
			if (daData_Source != null)
			{
				daData_Source.FireConnected(pvStatusCode, pvDescription);
			}
		}

		/// <summary>
		/// pvDetail is not passed on to the source.
		/// </summary>
		public override void OnConnectionStatus(string pvConnectionEvent, int pvStatusCode, string pvDescription, string pvDetail)
		{
			if (daData_Source != null) {
				daData_Source.FireConnectionStatus(pvConnectionEvent, pvStatusCode, pvDescription);
			}
		}

		public async override Task OnDisconnectedAsync(int pvStatusCode, string pvDescription)
		{
			// The base handler runs before the source hears of the disconnect.
			await base.OnDisconnectedAsync(pvStatusCode, pvDescription);
			if (daData_Source != null) {
				daData_Source.FireDisconnected(pvStatusCode, pvDescription);
			}
		}

		public override void OnStartTransfer(int pvDirection)
		{
			if (daData_Source != null) {
				daData_Source.FireStartTransfer(pvDirection);
			}
		}

		public override void OnTransfer(int pvDirection, long pvBytesTransferred, byte[] chunk)
		{
			if (daData_Source != null)
		    {
				// Progress comes from the transfer tracker indexed by the transfer direction,
				// given the running byte count.
				daData_Source.FireTransfer(pvDirection, pvBytesTransferred, TransferTrackers[pvDirection].GetProgress(pvBytesTransferred), chunk);			
			}
		}

		public override void OnEndTransfer(int pvDirection)
		{
			if (daData_Source != null) {
				daData_Source.FireEndTransfer(pvDirection);
			}
		}

		public override void OnError(int pvErrorCode, string pvDescription)
		{
			if (daData_Source != null) {
				daData_Source.FireError(pvErrorCode, pvDescription);
			}
		}

		public override void OnHeader(string name, string value)
		{
			if (daData_Source != null) {
				daData_Source.FireHeader(name, value);
			}
		}

		public override void OnRedirect(string pvLocation, bool[] response)
		{
			if (daData_Source != null) {
				// The array is passed as is, so values the source writes into it are visible to
				// the caller of this override.
				daData_Source.FireRedirect(pvLocation, response);
			}
		}

		public override void OnSetCookie(string pvCookieName, string pvCookieValue, string pvDomain, string pvPath, string pvExpiration, bool pvSecure)
		{
			if (daData_Source != null) {
				daData_Source.FireSetCookie(pvCookieName, pvCookieValue, pvDomain, pvPath, pvExpiration, pvSecure);
			}
		}

		public override void OnStatus(string pvHttpVersion, int pvStatusCode, string pvDescription)
		{
			if (daData_Source != null) {
				daData_Source.FireStatus(pvHttpVersion, pvStatusCode, pvDescription);
			}
		}

		public override void OnLog(int pvLogLevel, string pvLogType, string pvMessage)
		{
			if (daData_Source != null) {
				daData_Source.FireLog(pvLogLevel, pvLogType, pvMessage);
			}
		}
	}
}
