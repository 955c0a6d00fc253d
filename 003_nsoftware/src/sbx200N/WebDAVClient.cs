/*
 * Provides WebDAV file operations (connect, upload, download, delete, existence and size checks,
 * listing, copy, move, locks and property requests) through nbQ, which drives an
 * SBWebDAVClient.TElWebDAVClient running over a TElHTTPSWebDAVClient transport. A typical
 * operation checks its arguments, checks that the transport is active, and resets per-operation
 * state through PrepareOperation. It then calls the b hook with the client and makes the library
 * call, and any exception it catches is passed to sr.B. Transport errors, progress, certificate
 * checks, external signing, per-resource server errors and directory entries are forwarded as
 * events to the owner, but only when that owner is an nbu. Locks travel as text, one lock XML per
 * line, and property requests use a one-property-per-line format written by FormatProperties and
 * read back by ParseProperties. nbP, at the end, is a list whose items are nbm.
 */
namespace sbx200N
{
	[sj("WebDAVClient", 2049, "")]
	public class nbQ : zT
	{
		/// <summary>
		/// Set only when the constructor's owner is an nbu; every event forward checks it for null,
		/// so with any other owner the events are dropped silently.
		/// </summary>
		protected nbu ownerComponent;

		/// <summary>
		/// Performs the WebDAV requests; the constructor points its HTTPSWebDAVClient at
		/// httpsClient, so settings made through either reference reach the same transport.
		/// </summary>
		protected SBWebDAVClient.TElWebDAVClient client;

		/// <summary>
		/// Its Active flag is what CheckConnected, Connect, Disconnect and L() test.
		/// </summary>
		protected SBHTTPSWebDAVClient.TElHTTPSWebDAVClient httpsClient;

		/// <summary>
		/// Holds the entry most recently built by ListDirectory; after FireListEntry it goes
		/// through fc.Q by ref and keeps whatever fc.Q leaves, which is what y() returns.
		/// </summary>
		protected nbr listEntry;

		/// <summary>
		/// Written by HandleError before FireError, so an error handler can read the origin through
		/// J() while the event is running.
		/// </summary>
		protected int errorOrigin;

		protected int errorSeverity;

		protected bool reservedFlag;

		protected string reservedText;

		protected string reservedData;

		/// <summary>
		/// Reachable only through WW/nn and the H property behind the "TempPath" setting.
		/// </summary>
		protected string tempPath;

		/// <summary>
		/// lockScope and lockDepth are converted by ToLockScope and ToDepth only when Lock runs, so
		/// an invalid value is reported at that point rather than when it is stored.
		/// </summary>
		protected int lockScope;

		protected int lockDepth;

		/// <summary>
		/// Defaults to 1000000 in the constructor and is passed to client.Lock without conversion.
		/// </summary>
		protected int lockTimeout;

		/// <summary>
		/// Null until R(string) loads lock text; it is passed as-is to every modifying call and to
		/// ChangeProperties, and those calls accept null.
		/// </summary>
		protected SBWebDAVClient.TElWebDAVLockList locks;

		protected bool overwriteOnMove;

		protected bool overwriteOnCopy;

		protected bool moveToRename;

		/// <summary>
		/// accept is an array, so any value the handler stores in it is visible to the caller after
		/// FireCertificateValidate returns.
		/// </summary>
		protected override void v(string certificateData, bool[] accept)
		{
			if (ownerComponent != null)
				ownerComponent.FireCertificateValidate(certificateData, accept);
		}

		/// <summary>
		/// signedData is an array that the handler can fill; nothing is forwarded when there is no
		/// nbu owner.
		/// </summary>
		protected override void i(string operationId, string hashAlgorithm, string parameters, string data, string[] signedData)
		{
			if (ownerComponent != null)
				ownerComponent.FireExternalSign(operationId, hashAlgorithm, parameters, data, signedData);
		}

		protected void CheckConnected()
		{
			if (!httpsClient.Active)
				fc.y(1048579, "The client is not connected");
		}

		/// <summary>
		/// Subscribed to httpsClient.OnError in the constructor. fatal selects esFatal or esError,
		/// and remote selects eoForce or eoAutomatic; both fields are set before FireError, which
		/// receives an empty message.
		/// </summary>
		protected void HandleError(object sender, int errorCode, bool fatal, bool remote)
		{
			if (fatal)
				errorSeverity = (int)TElErrorSeverityType.esFatal;
			else
				errorSeverity = (int)TElErrorSeverityType.esError;
			if (remote)
				errorOrigin = (int)TElErrorOriginType.eoForce;
			else
				errorOrigin = (int)TElErrorOriginType.eoAutomatic;
			if (ownerComponent != null)
				ownerComponent.FireError(errorCode, "");
		}

		/// <summary>
		/// cancel goes through fc.OW into the bool[] given to FireProgress and comes back through
		/// fc.OL into the ref parameter, so a handler's cancel choice reaches the transport's
		/// progress event.
		/// </summary>
		protected void HandleProgress(object sender, long progress, long total, ref bool cancel)
		{
			if (ownerComponent != null)
			{
				bool[] cancelBox = fc.OW(cancel);
				ownerComponent.FireProgress(progress, total, cancelBox);
				cancel = fc.OL(cancelBox);
			}
		}

		/// <summary>
		/// Every connected operation calls this after its argument checks and before the b hook, so
		/// state left by the previous operation is reset first.
		/// </summary>
		protected void PrepareOperation()
		{
			dld = 0;
			dkz.Clear();
			I();
		}

		/// <summary>
		/// Server errors for individual resources arrive in this list rather than as exceptions;
		/// each entry raises one FireOperationError. A null list, or a missing owner, raises
		/// nothing.
		/// </summary>
		protected void ReportOperationErrors(SBWebDAVClient.TElWebDAVErrorList errors)
		{
			if (errors != null)
			{
				for (int i = 0; i < errors.Count; i++)
				{
					if (ownerComponent != null)
						ownerComponent.FireOperationError(errors[i].URL, errors[i].Status, errors[i].Error, errors[i].Description);
				}
			}
		}

		/// <summary>
		/// Used by R(string), Unlock and RefreshLock on one lock XML string, the format produced by
		/// Lock and S(); the temporary document goes through fc.Q in finally, even when parsing
		/// fails.
		/// </summary>
		protected SBWebDAVCommon.TElWebDAVLock ParseLock(string lockString)
		{
			SBXMLCore.TElXMLDOMDocument doc = new SBXMLCore.TElXMLDOMDocument();
			try
			{
				SBXMLCore.TElXMLDOMElement el = SBXMLUtils.__Global.ParseElementFromXMLString(lockString, doc);
				return SBWebDAVCommon.TElWebDAVLock.LoadFromXML(el);
			}
			finally
			{
				object tmpDoc = doc;
				fc.Q(ref tmpDoc);
				doc = (SBXMLCore.TElXMLDOMDocument)tmpDoc;
			}
		}

		/// <summary>
		/// Joins the FullURL of each kept item with CRLF. For example, items dir a, file b and file
		/// c with includeFiles only give "b\r\nc"; when every item is filtered out the result is
		/// "".
		/// </summary>
		protected string ListDirectory(string url, bool recursive, bool includeFiles, bool includeDirs)
		{
			string result = "";
			CheckConnected();
			PrepareOperation();
			SBWebDAVClient.TElWebDAVObjectList objects = new SBWebDAVClient.TElWebDAVObjectList();
			try
			{
				try
				{
					b(0, "WebDAVClient.BeforeListDirectory.WebDAVClient", client);
					SBWebDAVCommon.TSBWebDAVDepth depth;
					// wddOne lists the collection and its direct children, while wddInfinity walks
					// the whole subtree in a single List call.
					if (recursive)
						depth = SBWebDAVCommon.TSBWebDAVDepth.wddInfinity;
					else
						depth = SBWebDAVCommon.TSBWebDAVDepth.wddOne;
					client.List(url, objects, depth);
					for (int i = 0; i < objects.Count; i++)
					{
						SBWebDAVClient.TElWebDAVStorageObject item;
						item = objects[i];
						if (item.Collection && !includeDirs) continue;
						if (!item.Collection && !includeFiles) continue;
						if (result.Length > 0)
							result += "\r\n";
						result += item.FullURL;
						if (ownerComponent != null)
						{
							// The same UTC string is passed to nbr for all three of its date
							// arguments, because only LastModified is available from the item.
							string lastModified = SBUtils.__Global.DateTimeToUTCTime(item.LastModified, false);
							listEntry = new nbr(item.DisplayName, lastModified, lastModified, lastModified, item.ContentType, item.Collection, item.ETag, item.FullURL, item.ParentURL, item.ContentLength, item.SupportsExclusiveLock, item.SupportsSharedLock, item.URL);
							try
							{
								ownerComponent.FireListEntry(listEntry.L());
							}
							finally
							{
								object tmpEntry = listEntry; fc.Q(ref tmpEntry); listEntry = (nbr)tmpEntry;
							}
						}
					}
				}
				catch (System.Exception ex)
				{
					sr.B(ex, "Failed to enumerate directory");
				}
			}
			finally
			{
				object tmpObjects = objects;
				fc.Q(ref tmpObjects);
				objects = (SBWebDAVClient.TElWebDAVObjectList)tmpObjects;
			}
			return result;
		}

		/// <summary>
		/// Maps the component's TElWebDAVDepth values onto the library enum; for any other value rc
		/// is set to wddZero before fc.y, so the method still has a value to return if fc.y
		/// returns.
		/// </summary>
		protected SBWebDAVCommon.TSBWebDAVDepth ToDepth(int value)
		{
			SBWebDAVCommon.TSBWebDAVDepth rc;
			if (value == (int)TElWebDAVDepth.wddZero)
				rc = SBWebDAVCommon.TSBWebDAVDepth.wddZero;
			else
				if (value == (int)TElWebDAVDepth.wddOne)
				rc = SBWebDAVCommon.TSBWebDAVDepth.wddOne;
			else
				if (value == (int)TElWebDAVDepth.wddInfinity)
				rc = SBWebDAVCommon.TSBWebDAVDepth.wddInfinity;
			else
			{
				rc = SBWebDAVCommon.TSBWebDAVDepth.wddZero;
				fc.y(1048577, "Invalid SAML binding type: ");
			}
			return rc;
		}

		/// <summary>
		/// Same pattern as ToDepth for scope: exclusive and shared map across, and any other value
		/// sets wlsExclusive before fc.y.
		/// </summary>
		protected SBWebDAVCommon.TSBWebDAVLockScope ToLockScope(int value)
		{
			SBWebDAVCommon.TSBWebDAVLockScope rc;
			if (value == (int)TElWebDAVLockScope.wlsExclusive)
				rc = SBWebDAVCommon.TSBWebDAVLockScope.wlsExclusive;
			else
				if (value == (int)TElWebDAVLockScope.wlsShared)
				rc = SBWebDAVCommon.TSBWebDAVLockScope.wlsShared;
			else
			{
				rc = SBWebDAVCommon.TSBWebDAVLockScope.wlsExclusive;
				fc.y(1048577, "Invalid SAML binding type: ");
			}
			return rc;
		}

		/// <summary>
		/// Writes one line per property, each ending in CRLF, including the last. For example, ns
		/// "DAV:", name "displayname", value "a\nb" and status 200 give
		/// &lt;ns&gt;DAV:&lt;/ns&gt;&lt;name&gt;displayname&lt;/name&gt;&lt;value&gt;a&amp;#10;b&lt;/value&gt;&lt;status&gt;200&lt;/status&gt;.
		/// </summary>
		protected string FormatProperties(SBWebDAVCommon.TElWebDAVPropertyInfoList properties)
		{
			string s = fc.x();
			for (int i = 0; i < properties.Count; i++)
			{
				s += fc.I("<ns>{0}</ns><name>{1}</name><value>{2}</value><status>{3}</status>", new object[]{properties[i].NS, properties[i].Name, EscapeLineBreaks(properties[i].Value), properties[i].Status}) + "\r\n";
			}
			return s;
		}

		// Values are the property's inner XML as read by the client, so markup and entities stay;
		// only line breaks are written as character references, to keep one property per line.
		private static string EscapeLineBreaks(string value)
		{
			// null passes through unchanged; "\r\n" becomes "&#13;&#10;".
			if (value == null)
				return value;
			return value.Replace("\r", "&#13;").Replace("\n", "&#10;");
		}

		/// <summary>
		/// With no removal list, ParseProperties adds lines marked with "-" to rc as well, so for
		/// reads the marker has no effect.
		/// </summary>
		protected SBWebDAVCommon.TElWebDAVPropertyInfoList ParsePropertyList(string text)
		{
			SBWebDAVCommon.TElWebDAVPropertyInfoList rc = new SBWebDAVCommon.TElWebDAVPropertyInfoList();
			ParseProperties(text, rc, null);
			return rc;
		}

		/// <summary>
		/// Reads the FormatProperties line format back into property objects; each line is wrapped
		/// in &lt;prop&gt; so that its ns, name and value fragments parse as one element, and any
		/// status element is ignored.
		/// </summary>
		protected void ParseProperties(string text, SBWebDAVCommon.TElWebDAVPropertyInfoList properties, SBWebDAVCommon.TElWebDAVPropertyInfoList removed)
		{
			SBStringList.TElStringList sl = new SBStringList.TElStringList();
			SBXMLCore.TElXMLDOMDocument doc = new SBXMLCore.TElXMLDOMDocument();
			try
			{
				sl.Text = text;
				for (int i = 0; i < sl.Count; i++)
				{
					string s = sl[i];
					// A line for which this "-" test holds goes to removed (when that list is
					// given) and is shortened by fc.V before parsing.
					bool remove = fc.f(s, "-") == fc.V();
					if (remove)
						s = fc.V(s, fc.V() + 1);
					// The XML parse decodes character references, so the &#13; and &#10; written
					// by EscapeLineBreaks come back as line breaks in TextContent.
					SBXMLCore.TElXMLDOMElement el = SBXMLUtils.__Global.ParseElementFromXMLString("<prop>" + s + "</prop>", doc);
					SBXMLCore.TElXMLDOMElement ns = SBXMLUtils.__Global.FindChildElementByLocalName(el, "ns");
					string nss;
					if (ns != null)
						nss = ns.TextContent;
					else
						nss = fc.x();
					ns = SBXMLUtils.__Global.FindChildElementByLocalName(el, "name");
					string name;
					if (ns != null)
						name = ns.TextContent;
					else
						name = fc.x();
					ns = SBXMLUtils.__Global.FindChildElementByLocalName(el, "value");
					string value;
					if (ns != null)
						value = ns.TextContent;
					else
						value = fc.x();
					// A missing or empty name or ns rejects the line, while a missing value
					// element leaves the value at fc.x().
					if (SBStrUtils.__Global.StringIsEmpty(name) || SBStrUtils.__Global.StringIsEmpty(nss))
						fc.y(1048577, "Wrong input data format");
					SBWebDAVCommon.TElWebDAVPropertyInfo pi = new SBWebDAVCommon.TElWebDAVPropertyInfo(nss, name, value);
					if (remove && removed != null)
						removed.Add(pi);
					else
						properties.Add(pi);
				}
			}
			finally
			{
				object tmpDoc = doc; fc.Q(ref tmpDoc); doc = (SBXMLCore.TElXMLDOMDocument)tmpDoc;
				object tmpList = sl; fc.Q(ref tmpList); sl = (SBStringList.TElStringList)tmpList;
			}
		}

		/// <summary>
		/// Backs PROPFIND in CustomRequest. Empty input asks the server for all properties;
		/// otherwise only the listed names are requested, and the client fills values and statuses
		/// into the same list before it is formatted.
		/// </summary>
		protected string ReadProperties(string url, string properties)
		{
			SBWebDAVCommon.TElWebDAVPropertyInfoList pl = default(SBWebDAVCommon.TElWebDAVPropertyInfoList);
			try
			{
				if (SBStrUtils.__Global.StringIsEmpty(properties))
				{
					pl = new SBWebDAVCommon.TElWebDAVPropertyInfoList();
					client.ReadAllProperties(url, pl);
				}
				else
				{
					pl = ParsePropertyList(properties);
					client.ReadProperties(url, pl);
				}
				return FormatProperties(pl);
			}
			finally
			{
				object tmpList = pl; fc.Q(ref tmpList); pl = (SBWebDAVCommon.TElWebDAVPropertyInfoList)tmpList;
			}
		}

		/// <summary>
		/// Backs PROPPATCH: lines without the "-" marker go to the set list, marked lines to the
		/// remove list, and both are sent in one call with the held locks. r is not changed after
		/// it is initialised, so the returned text does not depend on the server reply.
		/// </summary>
		protected string ChangeProperties(string url, string properties)
		{
			string r = fc.x();
			SBWebDAVCommon.TElWebDAVPropertyInfoList pnl = new SBWebDAVCommon.TElWebDAVPropertyInfoList();
			SBWebDAVCommon.TElWebDAVPropertyInfoList rml = new SBWebDAVCommon.TElWebDAVPropertyInfoList();
			try
			{
				ParseProperties(properties, pnl, rml);
				client.ChangeProperties(url, pnl, rml, locks);
			}
			finally
			{
				object tmpSet = pnl; fc.Q(ref tmpSet); pnl = (SBWebDAVCommon.TElWebDAVPropertyInfoList)tmpSet;
				object tmpRemove = rml; fc.Q(ref tmpRemove); rml = (SBWebDAVCommon.TElWebDAVPropertyInfoList)tmpRemove;
			}
			return r;
		}

		protected void UpdateConnectionInfo()
		{
			// The tunnel response headers and body are copied only in this case, but the
			// connection info is passed to dlb.Et every time.
			if (dkt.cy_ == 3)
			{
				dkt.I(httpsClient.WebTunnelResponseHeaders.Text);
				dkt.fk(httpsClient.WebTunnelResponseBody);
			}
			dlb.Et(httpsClient.ConnectionInfo);
		}

		/// <summary>
		/// Username and password are read and written through client.HTTPSWebDAVClient, which the
		/// constructor set to httpsClient.
		/// </summary>
		public string G()
		{
			return client.HTTPSWebDAVClient.RequestParameters.Username;
		}

		public void U(string value)
		{
			client.HTTPSWebDAVClient.RequestParameters.Username = value;
		}

		public string R()
		{
			return client.HTTPSWebDAVClient.RequestParameters.Password;
		}

		public void S(string value)
		{
			client.HTTPSWebDAVClient.RequestParameters.Password = value;
		}

		public string m()
		{
			return client.Owner;
		}

		/// <summary>
		/// The Owner set here is what Lock sends as the lock owner.
		/// </summary>
		public void t(string value)
		{
			client.Owner = value;
		}

		/// <summary>
		/// BaseURL is set by Connect (nF).
		/// </summary>
		public string t()
		{
			return client.BaseURL;
		}

		public int f()
		{
			return lockScope;
		}

		public int Q()
		{
			return lockDepth;
		}

		public int D()
		{
			return lockTimeout;
		}

		public void K(int value)
		{
			lockTimeout = value;
		}

		/// <summary>
		/// Writes the held locks as text, one lock XML per line, with CRLF only between entries;
		/// for example, two locks give "x\r\ny". This is the format R(string) reads back, and null
		/// locks give "".
		/// </summary>
		public string S()
		{
			string s = "";
			if (locks == null)
				return s;
			for (int i = 0; i < locks.Count; i++)
			{
				string lockXml = locks[i].ToXML(true, "", true, client.AllowHashSignInURL);
				s += lockXml;
				if (i < locks.Count - 1)
					s += "\r\n";
			}
			return s;
		}

		/// <summary>
		/// The current list goes through fc.Q before anything else, so it is released even when s
		/// is empty or has no lines. Each line is then parsed by ParseLock, and if a line fails to
		/// parse, the lines already read stay in the new list.
		/// </summary>
		public void R(string s)
		{
			object tmpLocks = locks; fc.Q(ref tmpLocks); locks = (SBWebDAVClient.TElWebDAVLockList)tmpLocks;
			if (fc.t(s))
				return;
			SBStringList.TElStringList sl = new SBStringList.TElStringList(s);
			try
			{
				if (sl.Count == 0)
					return;
				locks = new SBWebDAVClient.TElWebDAVLockList();
				for (int i = 0; i < sl.Count; i++)
				{
					SBWebDAVCommon.TElWebDAVLock l = ParseLock(sl[i]);
					locks.Add(l);
				}
			}
			finally
			{
				object tmpList = sl; fc.Q(ref tmpList); sl = (SBStringList.TElStringList)tmpList;
			}
		}

		public nbr y()
		{
			return listEntry;
		}

		/// <summary>
		/// client.HTTPSWebDAVClient is httpsClient, so this reports the same flag that
		/// CheckConnected tests.
		/// </summary>
		public new bool L()
		{
			return client.HTTPSWebDAVClient.Active;
		}

		public new int J()
		{
			return errorOrigin;
		}

		public void z([fO("ErrorOriginType")] int value)
		{
			errorOrigin = value;
		}

		public new int WB()
		{
			return errorSeverity;
		}

		public void no([fO("ErrorSeverityType")] int value)
		{
			errorSeverity = value;
		}

		public new string WW()
		{
			return tempPath;
		}

		public void nn(string s)
		{
			tempPath = s;
		}

		public bool WK()
		{
			return client.EncodeURL;
		}

		public void ne(bool value)
		{
			client.EncodeURL = value;
		}

		public bool WX()
		{
			return moveToRename;
		}

		public void nb(bool value)
		{
			moveToRename = value;
		}

		public bool Wv()
		{
			return overwriteOnCopy;
		}

		public void nP(bool value)
		{
			overwriteOnCopy = value;
		}

		public bool WC()
		{
			return overwriteOnMove;
		}

		public void nh(bool value)
		{
			overwriteOnMove = value;
		}

		/// <summary>
		/// Reads configuration settings by name, matched case-insensitively; names not listed here
		/// go to base.HE, and each value is turned into text by Ml().Mq.
		/// </summary>
		protected override string HE(string s)
		{
			if (SBStrUtils.__Global.StringEquals(s, "ErrorOrigin", true))
				return Ml().Mq(db_);
			else
				if (SBStrUtils.__Global.StringEquals(s, "ErrorSeverity", true))
				return Ml().Mq(dc_);
			else
				if (SBStrUtils.__Global.StringEquals(s, "TempPath", true))
				return Ml().Mq(H);
			else
				if (SBStrUtils.__Global.StringEquals(s, "MoveToRename", true))
				return Ml().Mq(moveToRename);
			else
				if (SBStrUtils.__Global.StringEquals(s, "OverwriteOnCopy", true))
				return Ml().Mq(overwriteOnCopy);
			else
				if (SBStrUtils.__Global.StringEquals(s, "OverwriteOnMove", true))
				return Ml().Mq(overwriteOnMove);
			else
				if (SBStrUtils.__Global.StringEquals(s, "UseOptionsForExistenceCheck", true))
				return Ml().Mq(client.UseOptionsForExistenceCheck);
			else
				return base.HE(s);
		}

		/// <summary>
		/// Counterpart of HE for writes. The second argument to Ml().J matches each field's
		/// constructor default: true for MoveToRename and false for the others.
		/// </summary>
		protected override void T(string s, string e)
		{
			if (SBStrUtils.__Global.StringEquals(s, "ErrorOrigin", true))
				db_ = Ml().HC(e, db_);
			else
				if (SBStrUtils.__Global.StringEquals(s, "ErrorSeverity", true))
				dc_ = Ml().HC(e, dc_);
			else
				if (SBStrUtils.__Global.StringEquals(s, "TempPath", true))
				H = Ml().D(e);
			else
				if (SBStrUtils.__Global.StringEquals(s, "MoveToRename", true))
				moveToRename = Ml().J(e, true);
			else
				if (SBStrUtils.__Global.StringEquals(s, "OverwriteOnCopy", true))
				overwriteOnCopy = Ml().J(e, false);
			else
				if (SBStrUtils.__Global.StringEquals(s, "OverwriteOnMove", true))
				overwriteOnMove = Ml().J(e, false);
			else
				if (SBStrUtils.__Global.StringEquals(s, "UseOptionsForExistenceCheck", true))
				client.UseOptionsForExistenceCheck = Ml().J(e, false);
			else
				base.T(s, e);
		}

		/// <summary>
		/// client.HTTPSWebDAVClient must be set to httpsClient before any request, because the
		/// credential accessors and L() reach the transport through it.
		/// </summary>
		public nbQ(object aOwner, object xbManager)
			: base(aOwner, xbManager)
		{
			if (aOwner is nbu)
				ownerComponent = (nbu)aOwner;
			httpsClient = new SBHTTPSWebDAVClient.TElHTTPSWebDAVClient();
			client = new SBWebDAVClient.TElWebDAVClient();
			client.HTTPSWebDAVClient = httpsClient;
			L(httpsClient);
			// These subscriptions are what route transport errors and progress to HandleError and
			// HandleProgress.
			httpsClient.OnError += new SBUtils.TSBErrorEvent(HandleError);
			httpsClient.OnProgress += new SBTypes.TSBProgressEvent(HandleProgress);
			reservedFlag = false;
			locks = null;
			lockScope = 0;
			lockDepth = 0;
			lockTimeout = 1000000;
			moveToRename = true;
			overwriteOnCopy = false;
			overwriteOnMove = false;
			reservedText = "";
			reservedData = "";
			tempPath = "";
		}

		/// <summary>
		/// Each owned object goes through fc.Q by ref and its field keeps what fc.Q leaves, before
		/// base.MP runs.
		/// </summary>
		public override void MP()
		{
			object tmpClient = client; fc.Q(ref tmpClient); client = (SBWebDAVClient.TElWebDAVClient)tmpClient;
			object tmpHttpsClient = httpsClient; fc.Q(ref tmpHttpsClient); httpsClient = (SBHTTPSWebDAVClient.TElHTTPSWebDAVClient)tmpHttpsClient;
			object tmpLocks = locks; fc.Q(ref tmpLocks); locks = (SBWebDAVClient.TElWebDAVLockList)tmpLocks;
			base.MP();
		}

		[fE("Connect")]
		public void nF(string url)
		{
			if (fc.t(url))
				fc.y(1048577, "The URL is empty");
			if (httpsClient.Active)
				fc.y(1048579, "The component is already connected");
			// The argument and state checks run before any setup, so a rejected call leaves the
			// transport untouched.
			w(httpsClient);
			I();
			try
			{
				b(0, "WebDAVClient.BeforeOpenConnection.WebDAVClient", client);
				client.BaseURL = url;
				UpdateConnectionInfo();
				dkz.Clear();
			}
			catch (System.Exception ex)
			{
				sr.B(ex, "Connection failed");
			}
			finally
			{
				// The finally block copies the tunnel response even when connecting fails.
				if (dkt.cy_ == 3)
				{
					dkt.I(httpsClient.WebTunnelResponseHeaders.Text);
					dkt.fk(httpsClient.WebTunnelResponseBody);
				}
			}
		}

		[fE("Disconnect")]
		public void WU()
		{
			// The early return still runs finally, so the base t() is called whether or not a
			// connection was active.
			try
			{
				if (!httpsClient.Active)
					return;
				try
				{
					// The request in progress is cancelled before the transport is closed.
					client.CancelRequest();
					httpsClient.Close(true);
				}
				catch (System.Exception ex)
				{
					sr.B(ex, "Disconnect failed");
				}
			}
			finally
			{
				((zT)this).t();
			}
		}

		/// <summary>
		/// Upload failures for individual resources arrive in el and are raised as events; the
		/// error list goes through fc.Q in finally whether or not the upload succeeds.
		/// </summary>
		[fE("UploadFile")]
		public void h(string localFile, string url)
		{
			if (fc.t(localFile))
				fc.y(1048577, "Local filename is empty");
			if (fc.t(url))
				fc.y(1048577, "The URL is empty");
			CheckConnected();
			PrepareOperation();
			try
			{
				b(0, "WebDAVClient.BeforeUploadFile.WebDAVClient", client);
				SBWebDAVClient.TElWebDAVErrorList el = new SBWebDAVClient.TElWebDAVErrorList();
				try
				{
					client.UploadFile(localFile, url, locks, el);
					ReportOperationErrors(el);
				}
				finally
				{
					object tmpErrors = el; fc.Q(ref tmpErrors); el = (SBWebDAVClient.TElWebDAVErrorList)tmpErrors;
				}
			}
			catch (System.Exception ex)
			{
				sr.B(ex, "Failed to upload the file");
			}
		}

		[fE("UploadStream")]
		public void e(System.IO.Stream stream, string url)
		{
			if (stream == null)
				fc.y(1048577, "No local stream has been provided");
			if (fc.t(url))
				fc.y(1048577, "The URL is empty");
			CheckConnected();
			PrepareOperation();
			try
			{
				b(0, "WebDAVClient.BeforeUploadStream.WebDAVClient", client);
				SBWebDAVClient.TElWebDAVErrorList el = new SBWebDAVClient.TElWebDAVErrorList();
				try
				{
					// ftmOverwrite and -1 are passed for every stream upload; the held locks go
					// with the request.
					client.UploadStream(stream, url, SBTypes.TSBFileTransferMode.ftmOverwrite, -1, locks, el);
					ReportOperationErrors(el);
				}
				finally
				{
					object tmpErrors = el; fc.Q(ref tmpErrors); el = (SBWebDAVClient.TElWebDAVErrorList)tmpErrors;
				}
			}
			catch (System.Exception ex)
			{
				sr.B(ex, "Failed to upload the file");
			}
		}

		[fE("DownloadFile")]
		public void G(string url, string localFile)
		{
			if (fc.t(localFile))
				fc.y(1048577, "Local filename is empty");
			if (fc.t(url))
				fc.y(1048577, "The URL is empty");
			CheckConnected();
			PrepareOperation();
			try
			{
				b(0, "WebDAVClient.BeforeDownloadFile.WebDAVClient", client);
				// Download calls take no error list, so failures reach the caller only through the
				// catch block.
				client.DownloadFile(url, localFile);
			}
			catch (System.Exception ex)
			{
				sr.B(ex, "Failed to download the file");
			}
		}

		[fE("DownloadStream")]
		public void t(string url, System.IO.Stream stream)
		{
			if (stream == null)
				fc.y(1048577, "No local stream has been provided");
			if (fc.t(url))
				fc.y(1048577, "The URL is empty");
			CheckConnected();
			PrepareOperation();
			try
			{
				b(0, "WebDAVClient.BeforeDownloadFile.WebDAVClient", client);
				client.DownloadStream(url, stream, SBTypes.TSBFileTransferMode.ftmOverwrite, -1);
			}
			catch (System.Exception ex)
			{
				sr.B(ex, "Failed to download the file");
			}
		}

		[fE("DeleteFile")]
		public void ni(string url)
		{
			if (fc.t(url))
				fc.y(1048577, "The URL is empty");
			CheckConnected();
			PrepareOperation();
			try
			{
				b(0, "WebDAVClient.BeforeDeleteFile.WebDAVClient", client);
				SBWebDAVClient.TElWebDAVErrorList el = new SBWebDAVClient.TElWebDAVErrorList();
				try
				{
					// DeleteFile and DeleteDir (nj, below) both call DeleteObject; they differ
					// only in the hook name passed to b.
					client.DeleteObject(url, locks, el);
					ReportOperationErrors(el);
				}
				finally
				{
					object tmpErrors = el; fc.Q(ref tmpErrors); el = (SBWebDAVClient.TElWebDAVErrorList)tmpErrors;
				}
			}
			catch (System.Exception ex)
			{
				sr.B(ex, "Operation failed");
			}
		}

		[fE("DeleteDir")]
		public void nj(string url)
		{
			if (fc.t(url))
				fc.y(1048577, "The URL is empty");
			CheckConnected();
			PrepareOperation();
			try
			{
				b(0, "WebDAVClient.BeforeDeleteDir.WebDAVClient", client);
				SBWebDAVClient.TElWebDAVErrorList el = new SBWebDAVClient.TElWebDAVErrorList();
				try
				{
					client.DeleteObject(url, locks, el);
					ReportOperationErrors(el);
				}
				finally
				{
					object tmpErrors = el; fc.Q(ref tmpErrors); el = (SBWebDAVClient.TElWebDAVErrorList)tmpErrors;
				}
			}
			catch (System.Exception ex)
			{
				sr.B(ex, "Operation failed");
			}
		}

		[fE("DirExists")]
		public bool nC(string url)
		{
			bool result;
			if (fc.t(url))
				fc.y(1048577, "The URL is empty");
			CheckConnected();
			PrepareOperation();
			try
			{
				b(0, "WebDAVClient.BeforeDirExists.WebDAVClient", client);
				result = client.DirectoryExists(url);
			}
			catch (System.Exception ex)
			{
				// result is set before sr.B so that, under C# definite assignment, it has a value
				// on the path where sr.B returns; false is then the answer.
				result = false;
				sr.B(ex, "Operation failed");
			}
			return result;
		}

		[fE("FileExists")]
		public bool nm(string url)
		{
			bool result;
			if (fc.t(url))
				fc.y(1048577, "The URL is empty");
			CheckConnected();
			PrepareOperation();
			try
			{
				b(0, "WebDAVClient.BeforeFileExists.WebDAVClient", client);
				result = client.FileExists(url);
			}
			catch (System.Exception ex)
			{
				result = false;
				sr.B(ex, "Operation failed");
			}
			return result;
		}

		[fE("GetFileSize")]
		public long nx(string url)
		{
			long result;
			if (fc.t(url))
				fc.y(1048577, "The URL is empty");
			CheckConnected();
			PrepareOperation();
			try
			{
				b(0, "WebDAVClient.BeforeGetFileSize.WebDAVClient", client);
				result = client.GetFileSize(url);
			}
			catch (System.Exception ex)
			{
				// -1 is the size returned when sr.B returns after a failure.
				result = -1;
				sr.B(ex, "Operation failed");
			}
			return result;
		}

		[fE("ListDir")]
		public string y(string url, bool includeFiles, bool includeDirs)
		{
			// Non-recursive listing (wddOne); ListDirRecursive (e) uses wddInfinity.
			return ListDirectory(url, false, includeFiles, includeDirs);
		}

		[fE("ListDirRecursive")]
		public string e(string url, bool includeFiles, bool includeDirs)
		{
			return ListDirectory(url, true, includeFiles, includeDirs);
		}

		[fE("MakeDir")]
		public void nd(string url)
		{
			if (fc.t(url))
				fc.y(1048577, "The URL is empty");
			CheckConnected();
			PrepareOperation();
			try
			{
				b(0, "WebDAVClient.BeforeMakeDir.WebDAVClient", client);
				// Creating the collection sends the held locks along with the request.
				client.CreateCollection(url, locks);
			}
			catch (System.Exception ex)
			{
				sr.B(ex, "Operation failed");
			}
		}

		[fE("Rename")]
		public void a(string source, string destination)
		{
			if (fc.t(source))
				fc.y(1048577, "The source URL is empty");
			if (fc.t(destination))
				fc.y(1048577, "The destination URL is not set");
			PrepareOperation();
			try
			{
				b(0, "WebDAVClient.BeforeRenameFile.WebDAVClient", client);
				// moveToRename, true by default, is passed to client.Rename.
				client.Rename(source, destination, moveToRename, locks);
			}
			catch (System.Exception ex)
			{
				sr.B(ex, "Operation failed");
			}
		}

		[fE("Copy")]
		public void c(string source, string destination)
		{
			if (fc.t(source))
				fc.y(1048577, "The source URL is empty");
			if (fc.t(destination))
				fc.y(1048577, "The destination URL is not set");
			PrepareOperation();
			try
			{
				b(0, "WebDAVClient.BeforeRenameFile.WebDAVClient", client);
				SBWebDAVClient.TElWebDAVErrorList el = new SBWebDAVClient.TElWebDAVErrorList();
				try
				{
					// overwriteOnCopy, false by default, decides whether an existing destination
					// may be replaced.
					client.CopyObject(source, destination, overwriteOnCopy, locks, el);
					ReportOperationErrors(el);
				}
				finally
				{
					object tmpErrors = el; fc.Q(ref tmpErrors); el = (SBWebDAVClient.TElWebDAVErrorList)tmpErrors;
				}
			}
			catch (System.Exception ex)
			{
				sr.B(ex, "Operation failed");
			}
		}

		[fE("Move")]
		public void R(string source, string destination)
		{
			if (fc.t(source))
				fc.y(1048577, "The source URL is empty");
			if (fc.t(destination))
				fc.y(1048577, "The destination URL is not set");
			CheckConnected();
			PrepareOperation();
			try
			{
				b(0, "WebDAVClient.BeforeRenameFile.WebDAVClient", client);
				SBWebDAVClient.TElWebDAVErrorList el = new SBWebDAVClient.TElWebDAVErrorList();
				try
				{
					// overwriteOnMove, false by default, plays the same role for moves.
					client.MoveObject(source, destination, overwriteOnMove, locks, el);
					ReportOperationErrors(el);
				}
				finally
				{
					object tmpErrors = el; fc.Q(ref tmpErrors); el = (SBWebDAVClient.TElWebDAVErrorList)tmpErrors;
				}
			}
			catch (System.Exception ex)
			{
				sr.B(ex, "Operation failed");
			}
		}

		[fE("Lock")]
		public string nY(string url)
		{
			string r = "";
			if (fc.t(url))
				fc.y(1048577, "The URL is empty");
			CheckConnected();
			PrepareOperation();
			try
			{
				b(0, "WebDAVClient.BeforeDownloadFile.Lock", client);
				// ToLockScope and ToDepth run inside try, so an invalid stored scope or depth ends
				// in the catch block and sr.B. The result is in the one-lock XML format that
				// Unlock, RefreshLock and R(string) accept, and r stays "" on failure.
				SBWebDAVCommon.TElWebDAVLock l = client.Lock(url, client.Owner, ToLockScope(lockScope), ToDepth(lockDepth), lockTimeout);
				try
				{
					r = l.ToXML(true, "", true, client.AllowHashSignInURL);
				}
				finally
				{
					object tmpLock = l; fc.Q(ref tmpLock); l = (SBWebDAVCommon.TElWebDAVLock)tmpLock;
				}
			}
			catch (System.Exception ex)
			{
				sr.B(ex, "Operation failed");
			}
			return r;
		}

		[fE("Unlock")]
		public void U(string URL, string lockstr)
		{
			if (fc.t(URL))
				fc.y(1048577, "The URL is empty");
			if (fc.t(lockstr))
				fc.y(1048577, "No lock string specified");
			CheckConnected();
			PrepareOperation();
			try
			{
				b(0, "WebDAVClient.BeforeDownloadFile.Unlock", client);
				// The lock text is rebuilt into a lock object for this call only, and it goes
				// through fc.Q afterwards.
				SBWebDAVCommon.TElWebDAVLock l = ParseLock(lockstr);
				try
				{
					SBWebDAVClient.TElWebDAVErrorList er = new SBWebDAVClient.TElWebDAVErrorList();
					try
					{
						client.Unlock(URL, l, er);
						ReportOperationErrors(er);
					}
					finally
					{
						object tmpErrors = er; fc.Q(ref tmpErrors); er = (SBWebDAVClient.TElWebDAVErrorList)tmpErrors;
					}
				}
				finally
				{
					object tmpLock = l; fc.Q(ref tmpLock); l = (SBWebDAVCommon.TElWebDAVLock)tmpLock;
				}
			}
			catch (System.Exception ex)
			{
				sr.B(ex, "Operation failed");
			}
		}

		[fE("RefreshLock")]
		public void p(string URL, string lockstr)
		{
			if (fc.t(URL))
				fc.y(1048577, "The URL is empty");
			if (fc.t(lockstr))
				fc.y(1048577, "No lock string specified");
			CheckConnected();
			PrepareOperation();
			try
			{
				b(0, "WebDAVClient.BeforeDownloadFile.RefreshLock", client);
				// RefreshLock takes no error list, unlike Unlock.
				SBWebDAVCommon.TElWebDAVLock l = ParseLock(lockstr);
				try
				{
					client.RefreshLock(URL, l);
				}
				finally
				{
					object tmpLock = l; fc.Q(ref tmpLock); l = (SBWebDAVCommon.TElWebDAVLock)tmpLock;
				}
			}
			catch (System.Exception ex)
			{
				sr.B(ex, "Operation failed");
			}
		}

		/// <summary>
		/// Only PROPFIND and PROPPATCH are accepted, matched case-insensitively; data is in the
		/// property line format, and any other method sets s to null and calls fc.y.
		/// </summary>
		[fE("CustomRequest")]
		public string B(string url, string method, string data)
		{
			string s;
			if (SBStrUtils.__Global.StringEquals("PROPFIND", method, true))
				s = ReadProperties(url, data);
			else
				if (SBStrUtils.__Global.StringEquals("PROPPATCH", method, true))
				s = ChangeProperties(url, data);
			else
			{
				s = null;
				fc.y(1048577, "No input data");
			}
			return s;
		}

		/// <summary>
		/// db_, dc_ and H route through the accessor methods, so HE, T and direct calls all read
		/// and write the same fields.
		/// </summary>
		[fO("ErrorOriginType")]
		[fK]
		protected new int db_
		{
			get
			{
				return J();
			}
			set
			{
				z(value);
			}
		}

		[fO("ErrorSeverityType")]
		[fK]
		protected new int dc_
		{
			get
			{
				return WB();
			}
			set
			{
				no(value);
			}
		}

		[fK]
		protected new string H
		{
			get
			{
				return WW();
			}
			set
			{
				nn(value);
			}
		}

		/// <summary>
		/// Every nbQ returns the same static bc instance.
		/// </summary>
		public override fY.bp Ml()
		{
			return nbQ.bc.Instance;
		}

		/// <summary>
		/// Class descriptor for nbQ: Ms reports the type, and b creates an instance for an owner
		/// and manager.
		/// </summary>
		public new class bc : zT.bj
		{
			internal static readonly nbQ.bc Instance;

			public bc()
			{
			}

			public override System.Type Ms()
			{
				return typeof(nbQ);
			}

			/// <summary>
			/// The static constructor creates Instance once, before its first use.
			/// </summary>
			static bc()
			{
				Instance = new nbQ.bc();
			}

			public override object b(object owner, object manager)
			{
				return new nbQ(owner, manager);
			}

			public override void Mu()
			{
				base.Mu();
			}

			public override void MF()
			{
				base.MF();
			}
		}
	}

	/// <summary>
	/// Collection whose items are nbm: MX creates a new nbm, Mo a new empty nbP, and B and O cast
	/// the entry at an index.
	/// </summary>
	public class nbP : fr, System.Collections.IList
	{
		/// <summary>
		/// The cast assumes every stored item is an nbm, which holds when items come from MX.
		/// </summary>
		protected internal nbm B(int index)
		{
			return (nbm)p(index);
		}

		public override fr Mo()
		{
			return new nbP();
		}

		public override fA MX()
		{
			return new nbm();
		}

		public nbP()
		{
		}

		public override void MP()
		{
			base.MP();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public nbm O(int index)
		{
			return B(index);
		}
	}
}
