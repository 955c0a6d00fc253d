/*
 * Wraps a TElWebDAVClient and its TElHTTPSWebDAVClient transport as a component. Its public
 * methods, marked with Ov attributes, check their arguments and the connection, run one WebDAV
 * request, and pass the library's errors, progress and TLS callbacks to an optional
 * IWebDAVClientEvents owner. Reset builds both clients and restores option defaults, and it runs
 * from the constructor and from aO. The lock list, the overwrite flags and the lock scope, depth
 * and timeout live in fields that each request reads. Properties travel as lines of ns/name/value
 * markup that are parsed into property lists and formatted back into text, and locks travel as XML
 * strings.
 */
using System;


using System.IO;


using System.Net.Sockets;

using System.Security.Cryptography.X509Certificates;

using System.Security.Cryptography;

namespace talvilin
{
	[Oh("WebDAVClient", 2049, "")]
	public class IhD : IIp
	{
		/// <summary>
		/// Set in the constructor only when the owner implements IWebDAVClientEvents. When it is
		/// null, every event forwarder below and the entry building in ListDirectory do nothing.
		/// </summary>
		protected IWebDAVClientEvents component;

		/// <summary>
		/// Reset points this client's HTTPSWebDAVClient at httpsClient, so the credential and auth
		/// accessors that go through client.HTTPSWebDAVClient change the same object as
		/// httpsClient.
		/// </summary>
		protected SBWebDAVClient.TElWebDAVClient client = null;

		protected SBHTTPSWebDAVClient.TElHTTPSWebDAVClient httpsClient = null;

		/// <summary>
		/// Holds an entry only while FireListEntry runs inside ListDirectory, so BP returns the
		/// entry being reported to a handler. Afterwards it holds whatever Ol.f writes back.
		/// </summary>
		protected IQy currentEntry = null;

		/// <summary>
		/// Set by HandleError to 1 when the error came from the remote side and to 0 when it was
		/// local. It is read and written through the ErrorOrigin setting.
		/// </summary>
		protected int errorOrigin = 0;

		/// <summary>
		/// Set by HandleError to 2 for fatal errors and to 1 for non-fatal ones. It is exposed as
		/// the ErrorSeverity setting.
		/// </summary>
		protected int errorSeverity = 0;

		protected bool stateFlag = false;

		protected string reservedText;

		protected string reservedInfo;

		protected string tempPath;

		/// <summary>
		/// These are numeric codes that Lock converts: ToLockScope maps 0 to exclusive and 1 to
		/// shared, and ToDepth maps 0, 1 and 2 to the library depths.
		/// </summary>
		protected int lockScope = 0;

		protected int lockDepth = 0;

		/// <summary>
		/// Passed unchanged to client.Lock. Reset sets it to 1000000.
		/// </summary>
		protected int lockTimeout;

		/// <summary>
		/// Lock list passed to uploads, deletes, copies, moves, MakeDir, Rename and PROPPATCH. Null
		/// means no list is passed. Z replaces it and f serializes it.
		/// </summary>
		protected SBWebDAVClient.TElWebDAVLockList locks = null;

		protected bool overwriteOnMove = false;

		protected bool overwriteOnCopy = false;

		/// <summary>
		/// Passed to client.Rename. Reset sets it to true.
		/// </summary>
		protected bool moveToRename;

		/// <summary>
		/// Replaces both library clients with fresh instances. Any existing instance is first
		/// passed through Ol.f. The new client is then linked to the new transport, HandleError and
		/// HandleProgress are attached to the transport, and every option field returns to its
		/// default.
		/// </summary>
		private void Reset()
		{
			object obj;

			if (this.httpsClient != null)
			{
				obj = this.httpsClient;
				Ol.f(ref obj);
				this.httpsClient = (SBHTTPSWebDAVClient.TElHTTPSWebDAVClient)obj;
			}
			// The transport is created before the client so that the client can be linked to it
			// once both exist.
			this.httpsClient = new SBHTTPSWebDAVClient.TElHTTPSWebDAVClient();
			if (this.client != null)
			{
				obj = this.client;
				Ol.f(ref obj);
				this.client = (SBWebDAVClient.TElWebDAVClient)obj;
			}
			this.client = new SBWebDAVClient.TElWebDAVClient();
			// The credential, auth, Active and EncodeURL accessors all read through this link.
			this.client.HTTPSWebDAVClient = this.httpsClient;
			this.La(this.httpsClient);
			this.httpsClient.OnError += new SBUtils.TSBErrorEvent(HandleError);
			this.httpsClient.OnProgress += new SBTypes.TSBProgressEvent(HandleProgress);
			this.stateFlag = false;
			this.locks = null;
			this.lockScope = 0;
			this.lockDepth = 0;
			this.lockTimeout = 1000000;
			this.moveToRename = true;
			this.overwriteOnCopy = false;
			this.overwriteOnMove = false;
			this.reservedText = "";
			this.reservedInfo = "";
			this.tempPath = "";
		}

		/// <summary>
		/// Calls Ol.C with code 1048579 when the transport is not active. Operations call it after
		/// their argument checks and before PrepareOperation.
		/// </summary>
		protected void CheckActive()
		{
			if (this.httpsClient.Active == false)
			{
				Ol.C(1048579, "The client is not connected");
			}
		}

		/// <summary>
		/// Resets per-operation state by setting fcl to 0, emptying fch and calling pw. Operations
		/// call it before their hook and their request.
		/// </summary>
		protected void PrepareOperation()
		{
			this.fcl = 0;
			this.fch.Clear();
			this.pw();
		}

		/// <summary>
		/// This and the TLS callbacks below each forward to the matching event on component and do
		/// nothing when no component is attached. Array parameters such as signedData, accept and
		/// abort are handed to the handler as they are, so anything the handler writes into them is
		/// visible to the library caller.
		/// </summary>
		protected override void c(string operationId, string hashAlgorithm, string parameters, string data, string[] signedData)
		{
			if (this.component != null)
			{
				this.component.FireExternalSign(operationId, hashAlgorithm, parameters, data, signedData);
			}
		}

		protected override void S(string serverHost, string serverIP, bool[] accept)
		{
			if (this.component != null)
			{
				this.component.FireTLSCertValidate(serverHost, serverIP, accept);
			}
		}

		protected override void O(string host, string caNames)
		{
			if (this.component != null)
			{
				this.component.FireTLSCertNeeded(host, caNames);
			}
		}

		protected override void m(string host, string hint)
		{
			if (this.component != null)
			{
				this.component.FireTLSPSK(host, hint);
			}
		}

		protected override void z(string host, bool[] abort)
		{
			if (this.component != null)
			{
				this.component.FireTLSHandshake(host, abort);
			}
		}

		protected override void t(string host, string version, string cipherSuite, byte[] connectionId, bool[] abort)
		{
			if (this.component != null)
			{
				this.component.FireTLSEstablished(host, version, cipherSuite, connectionId, abort);
			}
		}

		protected override void DO(string host)
		{
			if (this.component != null)
			{
				this.component.FireTLSShutdown(host);
			}
		}

		/// <summary>
		/// Reports certificate status as a Notification whose data is the host and status joined by
		/// a semicolon. For example, host h1 with status good gives h1;good.
		/// </summary>
		protected override void DN(string host, string status)
		{
			if (this.component != null)
			{
				this.component.FireNotification("TLSExtensions.CertificateStatus", host + ";" + status);
			}
		}

		/// <summary>
		/// Records severity and origin before firing Error, so a handler that reads the
		/// ErrorSeverity or ErrorOrigin setting sees the values for this error. FireError receives
		/// the code and an empty description.
		/// </summary>
		protected void HandleError(object sender, int errorCode, bool fatal, bool remote)
		{
			if (fatal)
			{
				this.errorSeverity = 2;
			}
			else
			{
				this.errorSeverity = 1;
			}
			if (remote)
			{
				this.errorOrigin = 1;
			}
			else
			{
				this.errorOrigin = 0;
			}
			if (this.component != null)
			{
				this.component.FireError(errorCode, "");
			}
		}

		/// <summary>
		/// With no component attached, cancel is left as passed. Otherwise cancel goes through
		/// Ol.Ia into the array given to FireProgress, and that array goes back through Ol.IC into
		/// cancel, so the handler's answer returns to the library through the ref parameter.
		/// </summary>
		protected void HandleProgress(object sender, long total, long current, ref bool cancel)
		{
			if (this.component != null)
			{
				bool[] cancelHolder = Ol.Ia(cancel);
				this.component.FireProgress(total, current, cancelHolder);
				cancel = Ol.IC(cancelHolder);
			}
		}

		/// <summary>
		/// Fires OperationError once for each entry, passing its URL, status, error and
		/// description. A null or empty list fires nothing.
		/// </summary>
		protected void ReportOperationErrors(SBWebDAVClient.TElWebDAVErrorList errors)
		{
			if (errors != null)
			{
				// The do-while that runs up to last+1 visits indices 0 through Count-1 and is
				// skipped when Count is 0. Every loop in this class follows this pattern.
				int last = errors.Count - 1;
				int index = 0;
				if (index <= last)
				{
					last++;
					do
					{
						if (this.component != null)
						{
							this.component.FireOperationError(errors[index].URL, errors[index].Status, errors[index].Error, errors[index].Description);
						}
						index++;
					}
					while (index != last);
				}
			}
		}

		/// <summary>
		/// Parses one lock XML string into a TElWebDAVLock through a temporary DOM document. The
		/// finally block passes that document through Ol.f whether or not parsing succeeded.
		/// Callers pass the returned lock through Ol.f themselves.
		/// </summary>
		protected SBWebDAVCommon.TElWebDAVLock ParseLock(string lockString)
		{
			SBXMLCore.TElXMLDOMDocument tElXMLDOMDocument = new SBXMLCore.TElXMLDOMDocument();

			SBWebDAVCommon.TElWebDAVLock result;
			try
			{
				SBXMLCore.TElXMLDOMElement element = SBXMLUtils.__Global.ParseElementFromXMLString(lockString, tElXMLDOMDocument);
				result = SBWebDAVCommon.TElWebDAVLock.LoadFromXML(element);
			}
			finally
			{
				object obj = tElXMLDOMDocument;
				Ol.f(ref obj);
				tElXMLDOMDocument = (SBXMLCore.TElXMLDOMDocument)obj;
			}
			return result;
		}

		/// <summary>
		/// Lists url at depth one, or at infinite depth when recursive is set, and returns the
		/// FullURL of each kept entry joined by CRLF. For example, includeFiles true with
		/// includeDirs false keeps only the non-collections. Each kept entry is also reported
		/// through FireListEntry when a component is attached.
		/// </summary>
		protected string ListDirectory(string url, bool recursive, bool includeFiles, bool includeDirs)
		{
			IhD @this = this;
			string text = "";
			@this.CheckActive();
			@this.PrepareOperation();
			SBWebDAVClient.TElWebDAVObjectList tElWebDAVObjectList = new SBWebDAVClient.TElWebDAVObjectList();

			string result;
			try
			{
				@this.M(0, "WebDAVClient.BeforeListDirectory.WebDAVClient", this.client);
				SBWebDAVCommon.TSBWebDAVDepth depth;
				if (recursive)
				{
					depth = SBWebDAVCommon.TSBWebDAVDepth.wddInfinity;
				}
				else
				{
					depth = SBWebDAVCommon.TSBWebDAVDepth.wddOne;
				}
				this.client.List(url, tElWebDAVObjectList, depth);
				int last = tElWebDAVObjectList.Count - 1;
				int index = 0;
				SBWebDAVClient.TElWebDAVStorageObject tElWebDAVStorageObject;
				string modified;
				object obj;
				if (index <= last)
				{
					last++;
					do
					{
						tElWebDAVStorageObject = tElWebDAVObjectList[index];
						bool skip = (tElWebDAVStorageObject.Collection && !includeDirs) || (!tElWebDAVStorageObject.Collection && !includeFiles);
						if (!skip)
						{
							if (text.Length > 0)
							{
								text += "\r\n";
							}
							text += tElWebDAVStorageObject.FullURL;
							if (this.component != null)
							{
								// The single LastModified value, formatted as UTC, fills all three
								// date arguments of IQy.
								modified = SBDateUtils.__Global.DateTimeToUTCTime(tElWebDAVStorageObject.LastModified, false);
								this.currentEntry = new IQy(tElWebDAVStorageObject.DisplayName, modified, modified, modified, tElWebDAVStorageObject.ContentType, tElWebDAVStorageObject.Collection, tElWebDAVStorageObject.ETag, tElWebDAVStorageObject.FullURL, tElWebDAVStorageObject.ParentURL, tElWebDAVStorageObject.ContentLength, tElWebDAVStorageObject.SupportsExclusiveLock, tElWebDAVStorageObject.SupportsSharedLock, tElWebDAVStorageObject.URL);
								try
								{
									this.component.FireListEntry(this.currentEntry.B());
								}
								finally
								{
									obj = this.currentEntry;
									Ol.f(ref obj);
									this.currentEntry = (IQy)obj;
								}
							}
						}
						index++;
					}
					while (index != last);
				}
			}
			catch (Exception error)
			{
				// If yW.i returns, the URLs gathered before the failure are still returned.
				yW.i(error, "Failed to enumerate directory");
			}
			finally
			{
				// The object list is passed through Ol.f on every path, after the URLs have been
				// copied into text.
				object obj = tElWebDAVObjectList;
				Ol.f(ref obj);
				tElWebDAVObjectList = (SBWebDAVClient.TElWebDAVObjectList)obj;
			}
			result = text;
			return result;
		}

		/// <summary>
		/// Maps 0, 1 and 2 to depth zero, one and infinity. Any other value yields zero and calls
		/// Ol.C with code 1048577.
		/// </summary>
		protected SBWebDAVCommon.TSBWebDAVDepth ToDepth(int value)
		{
			SBWebDAVCommon.TSBWebDAVDepth result;
			if (value == 0)
			{
				result = SBWebDAVCommon.TSBWebDAVDepth.wddZero;
			}
			else
			{
				if (value == 1)
				{
					result = SBWebDAVCommon.TSBWebDAVDepth.wddOne;
				}
				else
				{
					if (value == 2)
					{
						result = SBWebDAVCommon.TSBWebDAVDepth.wddInfinity;
					}
					else
					{
						result = SBWebDAVCommon.TSBWebDAVDepth.wddZero;
						Ol.C(1048577, "Invalid value");
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Maps 0 to exclusive and 1 to shared. Any other value yields exclusive and calls Ol.C
		/// with code 1048577.
		/// </summary>
		protected SBWebDAVCommon.TSBWebDAVLockScope ToLockScope(int value)
		{
			SBWebDAVCommon.TSBWebDAVLockScope result;
			if (value == 0)
			{
				result = SBWebDAVCommon.TSBWebDAVLockScope.wlsExclusive;
			}
			else
			{
				if (value == 1)
				{
					result = SBWebDAVCommon.TSBWebDAVLockScope.wlsShared;
				}
				else
				{
					result = SBWebDAVCommon.TSBWebDAVLockScope.wlsExclusive;
					Ol.C(1048577, "Invalid value");
				}
			}
			return result;
		}

		/// <summary>
		/// Starts from Ol.h() and appends one CRLF-terminated line per property, built by Ol.g from
		/// the template with NS, Name, Value and Status. These are the same ns, name and value
		/// elements that ParseProperties reads, with status added.
		/// </summary>
		protected string FormatProperties(SBWebDAVCommon.TElWebDAVPropertyInfoList properties)
		{
			string text = Ol.h();
			int last = properties.Count - 1;
			int index = 0;
			if (index <= last)
			{
				last++;
				do
				{
					text = text + Ol.g("<ns>{0}</ns><name>{1}</name><value>{2}</value><status>{3}</status>", new object[] { properties[index].NS, properties[index].Name, properties[index].Value, properties[index].Status }) + "\r\n";
					index++;
				}
				while (index != last);
			}
			return text;
		}

		/// <summary>
		/// Fills a new list with no remove list, so lines that ParseProperties flags for removal
		/// still land in this list. The caller owns the returned list and must release it, as
		/// ReadProperties does.
		/// </summary>
		protected SBWebDAVCommon.TElWebDAVPropertyInfoList ParsePropertyList(string data)
		{
			IhD @this = this;
			SBWebDAVCommon.TElWebDAVPropertyInfoList tElWebDAVPropertyInfoList = new SBWebDAVCommon.TElWebDAVPropertyInfoList();
			@this.ParseProperties(data, tElWebDAVPropertyInfoList, null);
			return tElWebDAVPropertyInfoList;
		}

		/// <summary>
		/// Splits data into lines through TElStringList.Text and turns each line into a
		/// TElWebDAVPropertyInfo. Each line is wrapped in a prop element so that its ns, name and
		/// value children parse as one element. For example, a line holding ns DAV: and name
		/// getetag with no value element yields that pair, with the value taken from Ol.h().
		/// </summary>
		protected void ParseProperties(string data, SBWebDAVCommon.TElWebDAVPropertyInfoList setList, SBWebDAVCommon.TElWebDAVPropertyInfoList removeList)
		{
			SBStringList.TElStringList tElStringList = new SBStringList.TElStringList();
			SBXMLCore.TElXMLDOMDocument tElXMLDOMDocument = new SBXMLCore.TElXMLDOMDocument();
			try
			{
				tElStringList.Text = data;
				int last = tElStringList.Count - 1;
				int index = 0;
				if (index <= last)
				{
					last++;
					do
					{
						string line = tElStringList[index];
						// A line counts as a removal when Ol.s(line, "-") equals Ol.K(). It is
						// then cut with Ol.Z before it is parsed.
						bool remove = Ol.s(line, "-") == Ol.K();
						if (remove)
						{
							line = Ol.Z(line, Ol.K() + 1);
						}
						SBXMLCore.TElXMLDOMElement element = SBXMLUtils.__Global.ParseElementFromXMLString("<prop>" + line + "</prop>", tElXMLDOMDocument);
						SBXMLCore.TElXMLDOMElement tElXMLDOMElement = SBXMLUtils.__Global.FindChildElementByLocalName(element, "ns");
						string ns
						 = tElXMLDOMElement == null? Ol.h() : tElXMLDOMElement.TextContent;
						tElXMLDOMElement = SBXMLUtils.__Global.FindChildElementByLocalName(element, "name");
						string name
						 = tElXMLDOMElement == null? Ol.h() : tElXMLDOMElement.TextContent;
						tElXMLDOMElement = SBXMLUtils.__Global.FindChildElementByLocalName(element, "value");
						string value
						 = tElXMLDOMElement == null? Ol.h() : tElXMLDOMElement.TextContent;
						// A line without ns or name makes Ol.C be called with code 1048577 before
						// the property is built.
						if (SBStrUtils.__Global.StringIsEmpty(name) || SBStrUtils.__Global.StringIsEmpty(ns))
						{
							Ol.C(1048577, "Wrong input data format");
						}
						SBWebDAVCommon.TElWebDAVPropertyInfo property = new SBWebDAVCommon.TElWebDAVPropertyInfo(ns, name, value);
						// When removeList is null, removal lines are added to setList instead.
						if (remove && removeList != null)
						{
							removeList.Add(property);
						}
						else
						{
							setList.Add(property);
						}
						index++;
					}
					while (index != last);
				}
			}
			finally
			{
				// Both temporary objects go through Ol.f even when a line fails to parse.
				object obj = tElXMLDOMDocument;
				Ol.f(ref obj);
				tElXMLDOMDocument = (SBXMLCore.TElXMLDOMDocument)obj;
				obj = tElStringList;
				Ol.f(ref obj);
				tElStringList = (SBStringList.TElStringList)obj;
			}
		}

		/// <summary>
		/// Handles the PROPFIND branch of CustomRequest. Empty data asks for all properties;
		/// otherwise only the properties named in data are requested. The filled list is turned
		/// into text before the finally block passes it through Ol.f.
		/// </summary>
		protected string ReadProperties(string url, string data)
		{
			IhD @this = this;
			SBWebDAVCommon.TElWebDAVPropertyInfoList tElWebDAVPropertyInfoList = null;

			string result;
			try
			{
				if (SBStrUtils.__Global.StringIsEmpty(data))
				{
					tElWebDAVPropertyInfoList = new SBWebDAVCommon.TElWebDAVPropertyInfoList();
					this.client.ReadAllProperties(url, tElWebDAVPropertyInfoList);
				}
				else
				{
					tElWebDAVPropertyInfoList = @this.ParsePropertyList(data);
					this.client.ReadProperties(url, tElWebDAVPropertyInfoList);
				}
				result = @this.FormatProperties(tElWebDAVPropertyInfoList);
			}
			finally
			{
				object obj = tElWebDAVPropertyInfoList;
				Ol.f(ref obj);
				tElWebDAVPropertyInfoList = (SBWebDAVCommon.TElWebDAVPropertyInfoList)obj;
			}
			return result;
		}

		/// <summary>
		/// Handles the PROPPATCH branch by splitting the data lines into set and remove lists and
		/// sending them with the current locks. It returns the result of Ol.h() rather than any
		/// server output.
		/// </summary>
		protected string ChangeProperties(string url, string data)
		{
			IhD @this = this;
			string empty = Ol.h();
			SBWebDAVCommon.TElWebDAVPropertyInfoList tElWebDAVPropertyInfoList = new SBWebDAVCommon.TElWebDAVPropertyInfoList();
			SBWebDAVCommon.TElWebDAVPropertyInfoList tElWebDAVPropertyInfoList2 = new SBWebDAVCommon.TElWebDAVPropertyInfoList();
			try
			{
				@this.ParseProperties(data, tElWebDAVPropertyInfoList, tElWebDAVPropertyInfoList2);
				this.client.ChangeProperties(url, tElWebDAVPropertyInfoList, tElWebDAVPropertyInfoList2, this.locks);
			}
			finally
			{
				object obj = tElWebDAVPropertyInfoList;
				Ol.f(ref obj);
				tElWebDAVPropertyInfoList = (SBWebDAVCommon.TElWebDAVPropertyInfoList)obj;
				obj = tElWebDAVPropertyInfoList2;
				Ol.f(ref obj);
				tElWebDAVPropertyInfoList2 = (SBWebDAVCommon.TElWebDAVPropertyInfoList)obj;
			}
			return empty;
		}

		/// <summary>
		/// When fcb.B is 3, copies the transport's web tunnel response headers and body into fcb.
		/// In every case it then passes the transport's ConnectionInfo to fcj.OB. Connect calls it
		/// after assigning BaseURL.
		/// </summary>
		protected void UpdateConnectionInfo()
		{
			if (this.fcb.B == 3)
			{
				this.fcb.g(this.httpsClient.WebTunnelResponseHeaders.Text);
				this.fcb.s(this.httpsClient.WebTunnelResponseBody);
			}
			this.fcj.OB(this.httpsClient.ConnectionInfo);
		}

		/// <summary>
		/// The username and password accessors go through client.HTTPSWebDAVClient, which Reset
		/// linked to httpsClient.
		/// </summary>
		public string l()
		{
			return this.client.HTTPSWebDAVClient.RequestParameters.Username;
		}

		public void K(string value)
		{
			this.client.HTTPSWebDAVClient.RequestParameters.Username = value;
		}

		public string q()
		{
			return this.client.HTTPSWebDAVClient.RequestParameters.Password;
		}

		public void f(string value)
		{
			this.client.HTTPSWebDAVClient.RequestParameters.Password = value;
		}

		/// <summary>
		/// This Owner value is also the owner that Lock sends.
		/// </summary>
		public string s()
		{
			return this.client.Owner;
		}

		public void V(string value)
		{
			this.client.Owner = value;
		}

		/// <summary>
		/// Reads back the URL that Connect assigned.
		/// </summary>
		public string A()
		{
			return this.client.BaseURL;
		}

		public int j()
		{
			return this.lockScope;
		}

		public int E()
		{
			return this.lockDepth;
		}

		public int V()
		{
			return this.lockTimeout;
		}

		public void x(int value)
		{
			this.lockTimeout = value;
		}

		/// <summary>
		/// Serializes locks as their XML forms, with CRLF only between entries. For example, three
		/// locks give lock0 CRLF lock1 CRLF lock2. Returns an empty string when locks is null.
		/// </summary>
		public string f()
		{
			string text = "";
			if (this.locks == null)
			{
				return text;
			}
			int last = this.locks.Count - 1;
			int index = 0;
			if (index <= last)
			{
				last++;
				do
				{
					string lockXml = this.locks[index].ToXML(true, "", true, this.client.AllowHashSignInURL);
					text += lockXml;
					if (index < this.locks.Count - 1)
					{
						text += "\r\n";
					}
					index++;
				}
				while (index != last);
			}
			return text;
		}

		/// <summary>
		/// Rebuilds the lock list from text holding one lock XML per line, with each line parsed by
		/// ParseLock. The old list always goes through Ol.f first. When Ol.h(value) holds, or the
		/// text has no lines, no new list is created and locks keeps what Ol.f wrote back.
		/// </summary>
		public void Z(string value)
		{
			IhD @this = this;
			object obj = this.locks;
			Ol.f(ref obj);
			this.locks = (SBWebDAVClient.TElWebDAVLockList)obj;
			if (Ol.h(value))
			{
				return;
			}
			SBStringList.TElStringList tElStringList = new SBStringList.TElStringList(value);
			try
			{
				if (tElStringList.Count == 0)
				{
					return;
				}
				this.locks = new SBWebDAVClient.TElWebDAVLockList();
				int last = tElStringList.Count - 1;
				int index = 0;
				if (index <= last)
				{
					last++;
					do
					{
						SBWebDAVCommon.TElWebDAVLock parsedLock = @this.ParseLock(tElStringList[index]);
						this.locks.Add(parsedLock);
						index++;
					}
					while (index != last);
				}
			}
			finally
			{
				obj = tElStringList;
				Ol.f(ref obj);
				tElStringList = (SBStringList.TElStringList)obj;
			}
		}

		public IQy BP()
		{
			return this.currentEntry;
		}

		/// <summary>
		/// Reports whether the transport is active, which is the same state that CheckActive and
		/// Connect test.
		/// </summary>
		public bool BB()
		{
			return this.client.HTTPSWebDAVClient.Active;
		}

		public bool Bm()
		{
			return this.client.EncodeURL;
		}

		public void GM(bool value)
		{
			this.client.EncodeURL = value;
		}

		public bool Bh()
		{
			return this.moveToRename;
		}

		public void GG(bool value)
		{
			this.moveToRename = value;
		}

		public bool BN()
		{
			return this.overwriteOnCopy;
		}

		public void GN(bool value)
		{
			this.overwriteOnCopy = value;
		}

		public bool BD()
		{
			return this.overwriteOnMove;
		}

		public void Gb(bool value)
		{
			this.overwriteOnMove = value;
		}

		/// <summary>
		/// Builds an auth bit mask. Bit 1 is always set, and bits 2, 4, 8 and 16 are added when
		/// Digest, NTLM, Kerberos or OAuth2 is enabled. For example, with Digest and NTLM on the
		/// result is 1|2|4 = 7.
		/// </summary>
		public int BY()
		{
			int authTypes = 1;
			if (this.client.HTTPSWebDAVClient.UseDigestAuth)
			{
				authTypes |= 2;
			}
			if (this.client.HTTPSWebDAVClient.UseNTLMAuth)
			{
				authTypes |= 4;
			}
			if (this.client.HTTPSWebDAVClient.UseKerberosAuth)
			{
				authTypes |= 8;
			}
			if (this.client.HTTPSWebDAVClient.UseOAuth2)
			{
				authTypes |= 16;
			}
			return authTypes;
		}

		/// <summary>
		/// Sets each of the four flags from its bit and turns off any flag whose bit is absent. Bit
		/// 1 is not read. For example, Gc(7) turns Digest and NTLM on and Kerberos and OAuth2 off.
		/// </summary>
		public void Gc(int value)
		{
			this.client.HTTPSWebDAVClient.UseDigestAuth = ((value & 2) == 2);
			this.client.HTTPSWebDAVClient.UseNTLMAuth = ((value & 4) == 4);
			this.client.HTTPSWebDAVClient.UseKerberosAuth = ((value & 8) == 8);
			this.client.HTTPSWebDAVClient.UseOAuth2 = ((value & 16) == 16);
		}

		/// <summary>
		/// Returns a named setting as text. ErrorOrigin, ErrorSeverity, TempPath, MoveToRename,
		/// OverwriteOnCopy, OverwriteOnMove and UseOptionsForExistenceCheck are matched here
		/// through Ol.E and formatted through am().aX. Any other name goes to base.Dk.
		/// </summary>
		protected override string Dk(string name)
		{
			string result;
			if (Ol.E(name, "ErrorOrigin"))
			{
				result = this.am().aX((long)this.errorOrigin);
			}
			else
			{
				if (Ol.E(name, "ErrorSeverity"))
				{
					result = this.am().aX((long)this.errorSeverity);
				}
				else
				{
					if (Ol.E(name, "TempPath"))
					{
						result = this.am().aX(this.tempPath);
					}
					else
					{
						if (Ol.E(name, "MoveToRename"))
						{
							result = this.am().aX(this.moveToRename);
						}
						else
						{
							if (Ol.E(name, "OverwriteOnCopy"))
							{
								result = this.am().aX(this.overwriteOnCopy);
							}
							else
							{
								if (Ol.E(name, "OverwriteOnMove"))
								{
									result = this.am().aX(this.overwriteOnMove);
								}
								else
								{
									if (Ol.E(name, "UseOptionsForExistenceCheck"))
									{
										result = this.am().aX(this.client.UseOptionsForExistenceCheck);
									}
									else
									{
										result = base.Dk(name);
									}
								}
							}
						}
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Write counterpart of Dk, using the same names. The overwrite flags and
		/// UseOptionsForExistenceCheck are parsed with P using false as the second argument,
		/// MoveToRename with aw, and TempPath with aJ. Any other name goes to base.I.
		/// </summary>
		protected override void I(string name, string value)
		{
			if (Ol.E(name, "ErrorOrigin"))
			{
				this.errorOrigin = this.am().aF(value);
			}
			else
			{
				if (Ol.E(name, "ErrorSeverity"))
				{
					this.errorSeverity = this.am().aF(value);
				}
				else
				{
					if (Ol.E(name, "TempPath"))
					{
						this.tempPath = this.am().aJ(value);
					}
					else
					{
						if (Ol.E(name, "MoveToRename"))
						{
							this.moveToRename = this.am().aw(value);
						}
						else
						{
							if (Ol.E(name, "OverwriteOnCopy"))
							{
								this.overwriteOnCopy = this.am().P(value, false);
							}
							else
							{
								if (Ol.E(name, "OverwriteOnMove"))
								{
									this.overwriteOnMove = this.am().P(value, false);
								}
								else
								{
									if (Ol.E(name, "UseOptionsForExistenceCheck"))
									{
										this.client.UseOptionsForExistenceCheck = this.am().P(value, false);
									}
									else
									{
										base.I(name, value);
									}
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Runs base.aO first and then Reset, so both library clients are recreated and all options
		/// return to their defaults.
		/// </summary>
		protected override void aO()
		{
			IhD @this = this;
			base.aO();
			@this.Reset();
		}

		/// <summary>
		/// Both client fields are set to null before Reset so that its first run skips Ol.f and
		/// only builds fresh instances.
		/// </summary>
		public IhD(object owner, object context) : base(owner, context)
		{
			IhD @this = this;
			if (owner is IWebDAVClientEvents)
			{
				this.component = (IWebDAVClientEvents)owner;
			}
			this.httpsClient = null;
			this.client = null;
			@this.Reset();
		}

		/// <summary>
		/// Passes client, httpsClient and locks through Ol.f before base.av runs.
		/// </summary>
		public override void av()
		{
			object obj = this.client;
			Ol.f(ref obj);
			this.client = (SBWebDAVClient.TElWebDAVClient)obj;
			obj = this.httpsClient;
			Ol.f(ref obj);
			this.httpsClient = (SBHTTPSWebDAVClient.TElHTTPSWebDAVClient)obj;
			obj = this.locks;
			Ol.f(ref obj);
			this.locks = (SBWebDAVClient.TElWebDAVLockList)obj;
			base.av();
		}

		/// <summary>
		/// Rejects an empty URL and an already active transport, calls az on the transport and then
		/// pw, and assigns BaseURL after the BeforeOpenConnection hook. On success, connection info
		/// is refreshed and fch is cleared. The finally block repeats the tunnel-response capture
		/// so that it also happens when the assignment fails.
		/// </summary>
		[Ov("Connect")]
		public void GR(string url)
		{
			IhD @this = this;
			if (Ol.h(url))
			{
				Ol.C(1048577, "The URL is empty");
			}
			if (this.httpsClient.Active)
			{
				Ol.C(1048579, "The component is already connected");
			}
			@this.az(this.httpsClient);
			@this.pw();
			try
			{
				@this.M(0, "WebDAVClient.BeforeOpenConnection.WebDAVClient", this.client);
				this.client.BaseURL = url;
				@this.UpdateConnectionInfo();
				this.fch.Clear();
			}
			catch (Exception error)
			{
				yW.i(error, "Connection failed");
			}
			finally
			{
				if (this.fcb.B == 3)
				{
					this.fcb.g(this.httpsClient.WebTunnelResponseHeaders.Text);
					this.fcb.s(this.httpsClient.WebTunnelResponseBody);
				}
			}
		}

		/// <summary>
		/// Cancels any pending request and then closes the transport. When the transport is not
		/// active it returns at once, but the outer finally still calls pJ on every call.
		/// </summary>
		[Ov("Disconnect")]
		public void Bl()
		{
			IhD @this = this;
			try
			{
				if (!this.httpsClient.Active)
				{
					return;
				}
				try
				{
					this.client.CancelRequest();
					this.httpsClient.Close(true);
				}
				catch (Exception error)
				{
					yW.i(error, "Disconnect failed");
				}
			}
			finally
			{
				@this.pJ();
			}
		}

		/// <summary>
		/// Common operation sequence: argument checks, CheckActive, PrepareOperation, an M hook
		/// with the client, and the library call with the current locks. Per-resource errors are
		/// then fired through ReportOperationErrors. The error list goes through Ol.f in a finally
		/// block, and any exception goes to yW.i with the operation's message.
		/// </summary>
		[Ov("UploadFile")]
		public void h(string localFile, string url)
		{
			IhD @this = this;
			if (Ol.h(localFile))
			{
				Ol.C(1048577, "Local filename is empty");
			}
			if (Ol.h(url))
			{
				Ol.C(1048577, "The URL is empty");
			}
			@this.CheckActive();
			@this.PrepareOperation();
			try
			{
				@this.M(0, "WebDAVClient.BeforeUploadFile.WebDAVClient", this.client);
				SBWebDAVClient.TElWebDAVErrorList tElWebDAVErrorList = new SBWebDAVClient.TElWebDAVErrorList();

				try
				{
					this.client.UploadFile(localFile, url, this.locks, tElWebDAVErrorList);
					@this.ReportOperationErrors(tElWebDAVErrorList);
				}
				finally
				{
					object obj = tElWebDAVErrorList;
					Ol.f(ref obj);
					tElWebDAVErrorList = (SBWebDAVClient.TElWebDAVErrorList)obj;
				}
			}
			catch (Exception error)
			{
				yW.i(error, "Failed to upload the file");
			}
		}

		/// <summary>
		/// Sends the caller's stream in overwrite mode, with -1 as the length argument.
		/// </summary>
		[Ov("UploadStream")]
		public void Y(Stream stream, string url)
		{
			IhD @this = this;
			if (stream == null)
			{
				Ol.C(1048577, "No local stream has been provided");
			}
			if (Ol.h(url))
			{
				Ol.C(1048577, "The URL is empty");
			}
			@this.CheckActive();
			@this.PrepareOperation();
			try
			{
				@this.M(0, "WebDAVClient.BeforeUploadStream.WebDAVClient", this.client);
				SBWebDAVClient.TElWebDAVErrorList tElWebDAVErrorList = new SBWebDAVClient.TElWebDAVErrorList();

				try
				{
					this.client.UploadStream(stream, url, SBTypes.TSBFileTransferMode.ftmOverwrite, -1L, this.locks, tElWebDAVErrorList);
					@this.ReportOperationErrors(tElWebDAVErrorList);
				}
				finally
				{
					object obj = tElWebDAVErrorList;
					Ol.f(ref obj);
					tElWebDAVErrorList = (SBWebDAVClient.TElWebDAVErrorList)obj;
				}
			}
			catch (Exception error)
			{
				yW.i(error, "Failed to upload the file");
			}
		}

		/// <summary>
		/// No error list is involved here, so failures arrive only as exceptions passed to yW.i.
		/// </summary>
		[Ov("DownloadFile")]
		public void l(string url, string localFile)
		{
			IhD @this = this;
			if (Ol.h(localFile))
			{
				Ol.C(1048577, "Local filename is empty");
			}
			if (Ol.h(url))
			{
				Ol.C(1048577, "The URL is empty");
			}
			@this.CheckActive();
			@this.PrepareOperation();
			try
			{
				@this.M(0, "WebDAVClient.BeforeDownloadFile.WebDAVClient", this.client);
				this.client.DownloadFile(url, localFile);
			}
			catch (Exception error)
			{
				yW.i(error, "Failed to download the file");
			}
		}

		/// <summary>
		/// Writes into the caller's stream in overwrite mode, with -1 as the length argument.
		/// </summary>
		[Ov("DownloadStream")]
		public void q(string url, Stream stream)
		{
			IhD @this = this;
			if (stream == null)
			{
				Ol.C(1048577, "No local stream has been provided");
			}
			if (Ol.h(url))
			{
				Ol.C(1048577, "The URL is empty");
			}
			@this.CheckActive();
			@this.PrepareOperation();
			try
			{
				@this.M(0, "WebDAVClient.BeforeDownloadFile.WebDAVClient", this.client);
				this.client.DownloadStream(url, stream, SBTypes.TSBFileTransferMode.ftmOverwrite, -1L);
			}
			catch (Exception error)
			{
				yW.i(error, "Failed to download the file");
			}
		}

		/// <summary>
		/// Removes url with DeleteObject under the current locks and reports any per-resource
		/// errors.
		/// </summary>
		[Ov("DeleteFile")]
		public void GD(string url)
		{
			IhD @this = this;
			if (Ol.h(url))
			{
				Ol.C(1048577, "The URL is empty");
			}
			@this.CheckActive();
			@this.PrepareOperation();
			try
			{
				@this.M(0, "WebDAVClient.BeforeDeleteFile.WebDAVClient", this.client);
				SBWebDAVClient.TElWebDAVErrorList tElWebDAVErrorList = new SBWebDAVClient.TElWebDAVErrorList();

				try
				{
					this.client.DeleteObject(url, this.locks, tElWebDAVErrorList);
					@this.ReportOperationErrors(tElWebDAVErrorList);
				}
				finally
				{
					object obj = tElWebDAVErrorList;
					Ol.f(ref obj);
					tElWebDAVErrorList = (SBWebDAVClient.TElWebDAVErrorList)obj;
				}
			}
			catch (Exception error)
			{
				yW.i(error, "Operation failed");
			}
		}

		/// <summary>
		/// Makes the same DeleteObject call as DeleteFile; only the hook name differs.
		/// </summary>
		[Ov("DeleteDir")]
		public void Gq(string url)
		{
			IhD @this = this;
			if (Ol.h(url))
			{
				Ol.C(1048577, "The URL is empty");
			}
			@this.CheckActive();
			@this.PrepareOperation();
			try
			{
				@this.M(0, "WebDAVClient.BeforeDeleteDir.WebDAVClient", this.client);
				SBWebDAVClient.TElWebDAVErrorList tElWebDAVErrorList = new SBWebDAVClient.TElWebDAVErrorList();

				try
				{
					this.client.DeleteObject(url, this.locks, tElWebDAVErrorList);
					@this.ReportOperationErrors(tElWebDAVErrorList);
				}
				finally
				{
					object obj = tElWebDAVErrorList;
					Ol.f(ref obj);
					tElWebDAVErrorList = (SBWebDAVClient.TElWebDAVErrorList)obj;
				}
			}
			catch (Exception error)
			{
				yW.i(error, "Operation failed");
			}
		}

		/// <summary>
		/// Returns false when the catch block runs and yW.i returns.
		/// </summary>
		[Ov("DirExists")]
		public bool Gs(string url)
		{
			IhD @this = this;
			if (Ol.h(url))
			{
				Ol.C(1048577, "The URL is empty");
			}
			@this.CheckActive();
			@this.PrepareOperation();
			bool result;

			try
			{
				@this.M(0, "WebDAVClient.BeforeDirExists.WebDAVClient", this.client);
				result = this.client.DirectoryExists(url);
			}
			catch (Exception error)
			{
				result = false;
				yW.i(error, "Operation failed");
			}
			return result;
		}

		/// <summary>
		/// Returns false when the catch block runs and yW.i returns.
		/// </summary>
		[Ov("FileExists")]
		public bool Gu(string url)
		{
			IhD @this = this;
			if (Ol.h(url))
			{
				Ol.C(1048577, "The URL is empty");
			}
			@this.CheckActive();
			@this.PrepareOperation();
			bool result;

			try
			{
				@this.M(0, "WebDAVClient.BeforeFileExists.WebDAVClient", this.client);
				result = this.client.FileExists(url);
			}
			catch (Exception error)
			{
				result = false;
				yW.i(error, "Operation failed");
			}
			return result;
		}

		/// <summary>
		/// Returns -1 when the catch block runs and yW.i returns.
		/// </summary>
		[Ov("GetFileSize")]
		public long GH(string url)
		{
			IhD @this = this;
			if (Ol.h(url))
			{
				Ol.C(1048577, "The URL is empty");
			}
			@this.CheckActive();
			@this.PrepareOperation();
			long result;

			try
			{
				@this.M(0, "WebDAVClient.BeforeGetFileSize.WebDAVClient", this.client);
				result = this.client.GetFileSize(url);
			}
			catch (Exception error)
			{
				result = -1L;
				yW.i(error, "Operation failed");
			}
			return result;
		}

		/// <summary>
		/// Depth-one listing through ListDirectory.
		/// </summary>
		[Ov("ListDir")]
		public string q(string url, bool includeFiles, bool includeDirs)
		{
			IhD @this = this;
			return @this.ListDirectory(url, false, includeFiles, includeDirs);
		}

		/// <summary>
		/// Infinite-depth listing through ListDirectory.
		/// </summary>
		[Ov("ListDirRecursive")]
		public string x(string url, bool includeFiles, bool includeDirs)
		{
			IhD @this = this;
			return @this.ListDirectory(url, true, includeFiles, includeDirs);
		}

		/// <summary>
		/// Creates a collection at url under the current locks. No error list is collected.
		/// </summary>
		[Ov("MakeDir")]
		public void GL(string url)
		{
			IhD @this = this;
			if (Ol.h(url))
			{
				Ol.C(1048577, "The URL is empty");
			}
			@this.CheckActive();
			@this.PrepareOperation();
			try
			{
				@this.M(0, "WebDAVClient.BeforeMakeDir.WebDAVClient", this.client);
				this.client.CreateCollection(url, this.locks);
			}
			catch (Exception error)
			{
				yW.i(error, "Operation failed");
			}
		}

		/// <summary>
		/// Passes moveToRename and the current locks to client.Rename.
		/// </summary>
		[Ov("Rename")]
		public void s(string sourceUrl, string destinationUrl)
		{
			IhD @this = this;
			if (Ol.h(sourceUrl))
			{
				Ol.C(1048577, "The source URL is empty");
			}
			if (Ol.h(destinationUrl))
			{
				Ol.C(1048577, "The destination URL is not set");
			}
			@this.PrepareOperation();
			try
			{
				@this.M(0, "WebDAVClient.BeforeRenameFile.WebDAVClient", this.client);
				this.client.Rename(sourceUrl, destinationUrl, this.moveToRename, this.locks);
			}
			catch (Exception error)
			{
				yW.i(error, "Operation failed");
			}
		}

		/// <summary>
		/// Copies with overwriteOnCopy passed as the overwrite argument and reports per-resource
		/// errors.
		/// </summary>
		[Ov("Copy")]
		public void A(string sourceUrl, string destinationUrl)
		{
			IhD @this = this;
			if (Ol.h(sourceUrl))
			{
				Ol.C(1048577, "The source URL is empty");
			}
			if (Ol.h(destinationUrl))
			{
				Ol.C(1048577, "The destination URL is not set");
			}
			@this.PrepareOperation();
			try
			{
				@this.M(0, "WebDAVClient.BeforeRenameFile.WebDAVClient", this.client);
				SBWebDAVClient.TElWebDAVErrorList tElWebDAVErrorList = new SBWebDAVClient.TElWebDAVErrorList();

				try
				{
					this.client.CopyObject(sourceUrl, destinationUrl, this.overwriteOnCopy, this.locks, tElWebDAVErrorList);
					@this.ReportOperationErrors(tElWebDAVErrorList);
				}
				finally
				{
					object obj = tElWebDAVErrorList;
					Ol.f(ref obj);
					tElWebDAVErrorList = (SBWebDAVClient.TElWebDAVErrorList)obj;
				}
			}
			catch (Exception error)
			{
				yW.i(error, "Operation failed");
			}
		}

		/// <summary>
		/// Moves with overwriteOnMove passed as the overwrite argument and reports per-resource
		/// errors.
		/// </summary>
		[Ov("Move")]
		public void j(string sourceUrl, string destinationUrl)
		{
			IhD @this = this;
			if (Ol.h(sourceUrl))
			{
				Ol.C(1048577, "The source URL is empty");
			}
			if (Ol.h(destinationUrl))
			{
				Ol.C(1048577, "The destination URL is not set");
			}
			@this.CheckActive();
			@this.PrepareOperation();
			try
			{
				@this.M(0, "WebDAVClient.BeforeRenameFile.WebDAVClient", this.client);
				SBWebDAVClient.TElWebDAVErrorList tElWebDAVErrorList = new SBWebDAVClient.TElWebDAVErrorList();

				try
				{
					this.client.MoveObject(sourceUrl, destinationUrl, this.overwriteOnMove, this.locks, tElWebDAVErrorList);
					@this.ReportOperationErrors(tElWebDAVErrorList);
				}
				finally
				{
					object obj = tElWebDAVErrorList;
					Ol.f(ref obj);
					tElWebDAVErrorList = (SBWebDAVClient.TElWebDAVErrorList)obj;
				}
			}
			catch (Exception error)
			{
				yW.i(error, "Operation failed");
			}
		}

		/// <summary>
		/// Requests a lock using client.Owner, the lockScope and lockDepth codes converted by
		/// ToLockScope and ToDepth, and lockTimeout, then returns the lock's XML. The lock object
		/// itself goes through Ol.f, so the string is what callers keep and later pass to Unlock,
		/// RefreshLock or the Z setter. Returns an empty string when the catch block runs and yW.i
		/// returns.
		/// </summary>
		[Ov("Lock")]
		public string Gi(string url)
		{
			IhD @this = this;
			string result = "";
			if (Ol.h(url))
			{
				Ol.C(1048577, "The URL is empty");
			}
			@this.CheckActive();
			@this.PrepareOperation();
			try
			{
				@this.M(0, "WebDAVClient.BeforeDownloadFile.Lock", this.client);
				// An out-of-range lockScope or lockDepth makes its converter call Ol.C inside the
				// try block, so the failure reaches yW.i.
				SBWebDAVCommon.TElWebDAVLock tElWebDAVLock = this.client.Lock(url, this.client.Owner, @this.ToLockScope(this.lockScope), @this.ToDepth(this.lockDepth), this.lockTimeout);
				try
				{
					result = tElWebDAVLock.ToXML(true, "", true, this.client.AllowHashSignInURL);
				}
				finally
				{
					object obj = tElWebDAVLock;
					Ol.f(ref obj);
					tElWebDAVLock = (SBWebDAVCommon.TElWebDAVLock)obj;
				}
			}
			catch (Exception error)
			{
				yW.i(error, "Operation failed");
			}
			return result;
		}

		/// <summary>
		/// Parses lockString back into a lock with ParseLock, calls client.Unlock and reports
		/// per-resource errors. Nested finally blocks pass both the error list and the lock through
		/// Ol.f.
		/// </summary>
		[Ov("Unlock")]
		public void E(string url, string lockString)
		{
			IhD @this = this;
			if (Ol.h(url))
			{
				Ol.C(1048577, "The URL is empty");
			}
			if (Ol.h(lockString))
			{
				Ol.C(1048577, "No lock string specified");
			}
			@this.CheckActive();
			@this.PrepareOperation();
			try
			{
				@this.M(0, "WebDAVClient.BeforeDownloadFile.Unlock", this.client);
				SBWebDAVCommon.TElWebDAVLock tElWebDAVLock = @this.ParseLock(lockString);
				try
				{
					SBWebDAVClient.TElWebDAVErrorList tElWebDAVErrorList = new SBWebDAVClient.TElWebDAVErrorList();

					try
					{
						this.client.Unlock(url, tElWebDAVLock, tElWebDAVErrorList);
						@this.ReportOperationErrors(tElWebDAVErrorList);
					}
					finally
					{
						object obj2 = tElWebDAVErrorList;
						Ol.f(ref obj2);
						tElWebDAVErrorList = (SBWebDAVClient.TElWebDAVErrorList)obj2;
					}
				}
				finally
				{
					object obj3 = tElWebDAVLock;
					Ol.f(ref obj3);
					tElWebDAVLock = (SBWebDAVCommon.TElWebDAVLock)obj3;
				}
			}
			catch (Exception error)
			{
				yW.i(error, "Operation failed");
			}
		}

		/// <summary>
		/// Parses lockString with ParseLock and passes the result to client.RefreshLock. The parsed
		/// lock goes through Ol.f afterwards.
		/// </summary>
		[Ov("RefreshLock")]
		public void V(string url, string lockString)
		{
			IhD @this = this;
			if (Ol.h(url))
			{
				Ol.C(1048577, "The URL is empty");
			}
			if (Ol.h(lockString))
			{
				Ol.C(1048577, "No lock string specified");
			}
			@this.CheckActive();
			@this.PrepareOperation();
			try
			{
				@this.M(0, "WebDAVClient.BeforeDownloadFile.RefreshLock", this.client);
				SBWebDAVCommon.TElWebDAVLock tElWebDAVLock = @this.ParseLock(lockString);
				try
				{
					this.client.RefreshLock(url, tElWebDAVLock);
				}
				finally
				{
					object obj = tElWebDAVLock;
					Ol.f(ref obj);
					tElWebDAVLock = (SBWebDAVCommon.TElWebDAVLock)obj;
				}
			}
			catch (Exception error)
			{
				yW.i(error, "Operation failed");
			}
		}

		/// <summary>
		/// Handles only PROPFIND and PROPPATCH, each matched by StringEquals with true as the third
		/// argument. For either, data uses the line format read by ParseProperties. Any other
		/// method leaves the result null and calls Ol.C with code 1048577.
		/// </summary>
		[Ov("CustomRequest")]
		public string i(string url, string method, string data)
		{
			IhD @this = this;
			string result;
			if (SBStrUtils.__Global.StringEquals("PROPFIND", method, true))
			{
				result = @this.ReadProperties(url, data);
			}
			else
			{
				if (SBStrUtils.__Global.StringEquals("PROPPATCH", method, true))
				{
					result = @this.ChangeProperties(url, data);
				}
				else
				{
					result = null;
					Ol.C(1048577, "No input data");
				}
			}
			return result;
		}

		/// <summary>
		/// Every IhD returns the same static pV, which pV's static constructor creates once.
		/// </summary>
		public override Of.BM am()
		{
			return IhD.pV.instance;
		}

		/// <summary>
		/// Factory for IhD: az reports typeof(IhD), and y builds a new IhD from the given owner and
		/// context.
		/// </summary>
		public class pV : IIp.BC
		{
			internal static readonly IhD.pV instance;

			public pV()
			{
			}

			public override Type az()
			{
				return typeof(IhD);
			}

			static pV()
			{
				IhD.pV.instance = new IhD.pV();
			}

			public override object y(object owner, object context)
			{
				return new IhD(owner, context);
			}

			public override void LN()
			{
				base.LN();
			}

			public override void LD()
			{
				base.LD();
			}
		}
	}
}
