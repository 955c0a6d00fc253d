/*
 * Adds WebDAV operations (LOCK, UNLOCK, MKCOL, COPY, MOVE, DELETE, PROPFIND, PROPPATCH, plus GET
 * and PUT) to the inherited HTTP connection, and forwards its callbacks to the host when the host
 * implements IDirectoryEvents. Each request method starts from CreateRequestBuffer, adds its own
 * headers, calls SaveConnectionState, sets per-request values on the base, and awaits a base send.
 * XML bodies are built from two lists: Headers holds the namespaces and supplies the prefixes, and
 * properties holds the property entries. While SendXmlAsync waits, parseMode is 1 and OnTransfer
 * feeds the received text to the MultiStatusParser. OnDirList collects listed resources, up to the
 * limit set by maxResources.
 */
using System;
using System.Text;
using System.Threading;
namespace FtpClient
{
	using Dat = System.Byte;

	internal sealed class DavSession : HttpClientConnection
	{
		/// <summary>
		/// BuildPropPatchBody indexes this with the value from DavProperty2.T(): 1 gives "set", 2
		/// gives "remove", and entries returning 0 are skipped, so the empty first slot is never
		/// written.
		/// </summary>
		static string[] propertyOperations = new string[]{"", "set", "remove"};
		private System.String baseHeaders = "";
		private System.String copyBody = "";
		private System.String lockToken = "";
		private System.String lockScope = "";
		/// <summary>
		/// ResetState sets every lock field to "", including this one, so after a reset the "write"
		/// default is gone until SetLockType is called again.
		/// </summary>
		private System.String lockType = (System.String)"write";
		private System.String owner = "";
		/// <summary>
		/// Holds the Timeout header value: "" for none, "Infinite", or "Second-N". LockAsync sends
		/// it, then overwrites it with the timeout text from the server's response.
		/// </summary>
		private System.String timeout = (System.String)"";
		public bool IsListing = false;
		private int depth = 0;
		/// <summary>
		/// This is 1 only while SendXmlAsync is awaiting its send; OnTransfer feeds the parser only
		/// in that mode.
		/// </summary>
		private int parseMode = 0;
		private MultiStatusParser parser = null;
		protected internal ObjectList Headers = new ObjectList();
		private ObjectList properties = new ObjectList();
		private ObjectList resources = new ObjectList();
		public PropertyNameList PropertyNames = new PropertyNameList();
		/// <summary>
		/// In OnDirList, -1 means no limit and a positive value caps how many resources are kept.
		/// ResetState does not change it.
		/// </summary>
		private int maxResources = -1;
		private System.Boolean overwrite = (System.Boolean)false;
		protected internal System.String CurrentTarget = "";
		private System.String authUser = "";
		private System.String authPassword = "";
		/// <summary>
		/// Stays null unless the host passed to the constructor implements IDirectoryEvents; every
		/// On* forwarder checks it first.
		/// </summary>
		private IDirectoryEvents events = null;

		public DavSession(Object host, Object context) : base(host, context)
		{
			if (host is IDirectoryEvents)
				events = (IDirectoryEvents)host;
			try {
				// An EngineException raised by the reset is swallowed, so construction continues
				// and the parser is still created.
				CommandSender.g(this.ResetAsync());
			}
			catch (EngineException) {
			}
			this.tB(0);
			parser = new MultiStatusParser(this, context);
			return ;
		}

		public override void Close(System.Boolean disposing)
		{
			// The parser is disposed before the base connection closes.
			if (parser != null)
				parser.Dispose();
			base.Close(disposing);
			return ;
		}

		public override void SetBaseHeaders(System.String value)
		{
			this.baseHeaders = ((System.String)ByteSlicer.K(value));
			return ;
		}

		public override System.String GetBaseHeaders()
		{
			return baseHeaders;
		}

		public void SetDepth(int value)
		{
			depth = value;
			return ;
		}

		public int GetDepth()
		{
			return depth;
		}

		/// <summary>
		/// Maps the stored depth code to a header: 1 gives "Depth: 0", 2 gives "Depth: 1", and 3
		/// gives "Depth: infinity". For 0 or any other value no Depth header is written, e.g.
		/// SetDepth(2) yields "Depth: 1".
		/// </summary>
		private void AppendDepthHeader(CipherSuiteWriter request)
		{
			int current = depth;
			switch (current) {
			case 1:
				request.sG("Depth: 0\r\n");
				break;
			case 2:
				request.sG("Depth: 1\r\n");
				break;
			case 3:
				request.sG("Depth: infinity\r\n");
				break;
			}
			return ;
		}

		public override String GetAuthUser()
		{
			return (String)(this.authUser);
		}

		public override void SetAuthUser(String value)
		{
			this.authUser = ((String)ByteSlicer.N(value));
			return ;
		}

		public override String GetAuthPassword()
		{
			return (String)(this.authPassword);
		}

		public override void SetAuthPassword(String value)
		{
			this.authPassword = ((String)ByteSlicer.N(value));
			return ;
		}

		public override String GetCurrentTarget()
		{
			return (String)(CurrentTarget);
		}

		public override void SetCurrentTarget(String value)
		{
			this.CurrentTarget = ((String)ByteSlicer.N(value));
			return ;
		}

		public override async System.Threading.Tasks.Task SendRequestAsync(StreamAdapter stream)
		{
			await base.SendRequestAsync(stream);
			// CurrentTarget is cleared only when a stream was given, and only after the base send
			// returns. If the send throws, the target is kept.
			if (stream != null) {
				CurrentTarget = "";
			}
			return ; 
		}

		public override async System.Threading.Tasks.Task SendAndResetAsync(StreamAdapter stream)
		{
			await base.SendAndResetAsync(stream);
			// The clearing depends on the inherited dsm field being non-null after the send, not
			// on the stream argument.
			if (this.dsm != null) {
				this.CurrentTarget = "";
			}
			return ; 
		}

		public void SetLockToken(String value)
		{
			lockToken = (String)(value != null ? value : "");
			return ;
		}

		public String GetLockToken()
		{
			return lockToken;
		}

		public void SetLockScope(String value)
		{
			this.lockScope = (String)(value != null ? value : "");
			return ;
		}

		public String GetLockScope()
		{
			return lockScope;
		}

		public void SetLockType(String value)
		{
			this.lockType = (String)(value != null ? value : "");
			return ;
		}

		public String GetLockType()
		{
			return lockType;
		}

		public void SetOwner(String value)
		{
			owner = (String)(value != null ? value : "");
			return ;
		}

		public String GetOwner()
		{
			return owner;
		}

		public void SetTimeout(int seconds)
		{
			// Worked values: 0 gives "", -1 gives "Infinite", and 600 gives "Second-600". Other
			// negative numbers also take the "Second-" form.
			timeout = (String)(seconds == 0 ? "" : (seconds == -1 ? "Infinite" : "Second-" + seconds));
			return ;
		}

		public int GetTimeoutSeconds()
		{
			// Inverse of SetTimeout, with case-insensitive matching. For a value starting with
			// "second-", the result comes from Int64.Parse of ByteSlicer.cO applied past the
			// prefix length, e.g. "Second-600" gives 600. "infinite" gives -1, and anything else,
			// including "", gives 0.
			if (timeout.ToLower(System.Globalization.CultureInfo.InvariantCulture).StartsWith("second-", StringComparison.Ordinal)) {
				return (int)Int64.Parse(ByteSlicer.cO(timeout, "second-".Length));
			}
			 else if (timeout.ToLower(System.Globalization.CultureInfo.InvariantCulture).Equals((String)"infinite")) {
				return -1;
			}
			return 0;
		}

		public ObjectList GetHeaders()
		{
			return Headers;
		}

		/// <summary>
		/// Adds a DAV: entry with prefix "xmlns" only when no entry already has DAV: as its first
		/// constructor argument. Repeated calls therefore add at most one such entry.
		/// </summary>
		protected internal void EnsureDavNamespace()
		{
			for (int i = 0; i < Headers.Count; i++) {
				XmlNamespace ns = (XmlNamespace)Headers[i];
				if ("DAV:".Equals(ns.g())) {
					return ;
				}
			}
			Headers.Add(new XmlNamespace("DAV:", "xmlns"));
			return ;
		}

		protected internal String BuildNamespaceAttributes()
		{
			CipherSuiteWriter builder = new CipherSuiteWriter();
			this.EnsureDavNamespace();
			// Each namespace's string form is appended after a space. An EngineException stops the
			// loop and returns whatever was built so far.
			try {
				for (int i = 0; i < Headers.Count; i++) {
					XmlNamespace ns = (XmlNamespace)Headers[i];
					builder.sG(" " + ns);
				}
			}
			catch (EngineException) {
			}
			return (String)(builder.q());
		}

		public DavProperty2 GetProperty(int index)
		{
			this.EnsurePropertyAt(index);
			return (DavProperty2)properties[index];
		}

		/// <summary>
		/// Only indexes 0 to Count-1 are accepted; anything else raises error 202. A null slot is
		/// replaced in place, so reads through GetProperty never return null.
		/// </summary>
		internal void EnsurePropertyAt(int index)
		{
			// A slot found to be null is filled with an empty DavProperty2.
			if (index < 0 || !(index < properties.Count)) {
				throw new EngineException(202, "Invalid DAVPropertyIndex.");
			}
			if (properties[index] == null) {
				properties.K(new DavProperty2(), (int)index);
			}
			return ;
		}

		internal void ClearProperties()
		{
			properties.Clear();
			return ;
		}

		public ObjectList GetProperties()
		{
			return properties;
		}

		public int GetPropertyCount()
		{
			return properties.Count;
		}

		internal void ResizeProperties(int count)
		{
			// When count is not above the current count, properties.r(count) is called. Otherwise
			// empty DavProperty2 entries are appended, e.g. going from 2 to 5 appends three.
			if (!(count > properties.Count)) {
				properties.r((int)count);
			}
			 else {
				for (int i = properties.Count; i < count; i++) {
					properties.Add(new DavProperty2());
				}
			}
			return ;
		}

		private void EnsureResourceAt(int index)
		{
			// Same rule as EnsurePropertyAt, but for the resources list, with error 202 and its
			// own message.
			if (index < 0 || !(index < this.GetResourceCount())) {
				throw new EngineException(202, "Invalid DAVResourceIndex.");
			}
			if (resources[index] == null) {
				resources.K(new DavResource2(), (int)index);
			}
			return ;
		}

		public ObjectList GetResources()
		{
			return resources;
		}

		public int GetResourceCount()
		{
			return resources.Count;
		}

		protected internal override async System.Threading.Tasks.Task<System.String> ExecuteQueryAsync(CommandArgs args)
		{
			System.String result = "";
			int index = 0;
			// Handles the MaxResources, IsDir and QueryPropertyNames keys here and passes every
			// other key to the base. For MaxResources and QueryPropertyNames, args.V() chooses
			// between storing a value and returning the stored one.
			if (args.sG("MaxResources")) {
				if (!args.V()) {
					maxResources = args.d();
					result = "";
				}
				 else {
					result = maxResources.ToString();
				}
			}
			 else if (args.sG("IsDir") && args.V()) {
				index = args.j();
				// IsDir is handled only when args.V() is true; otherwise the key falls through to
				// the base query.
				this.EnsureResourceAt(index);
				result = ((DavResource2)resources[index]).h().ToString();
			}
			 else if (args.sG("QueryPropertyNames")) {
				if (!args.V()) {
					// The whole list is replaced: existing names are dropped, then each
					// comma-separated piece of the argument is added.
					PropertyNames.X();
					System.String[] names = ByteSlicer.j(args.q(), ",", true);
					for (int i = 0; i < names.Length; i++) {
						PropertyNames.e(names[i]);
					}
					result = "";
				}
				 else {
					// Joins the names with commas and no spaces, e.g. "a" and "b" give "a,b"; an
					// empty list gives "".
					System.Text.StringBuilder joined = new System.Text.StringBuilder();
					if (PropertyNames.P() > 0) {
						joined.Append(PropertyNames.S(0));
						for (int i = 1; i < PropertyNames.P(); i++) {
							joined.Append(",");
							joined.Append(PropertyNames.S(i));
						}
					}
					result = joined.ToString();
				}
			}
			 else {
				result = (System.String)await base.ExecuteQueryAsync(args);
			}
			return (System.String)(result);
		}

		public int FindPropertyIndex(String name)
		{
			// Returns the first index whose name matches by ByteSlicer.cP, or -1. Because it goes
			// through GetProperty, any null slots it passes are filled.
			for (int i = 0; i < properties.Count; i++) {
				if (ByteSlicer.cP(name, GetProperty(i).N())) {
					return i;
				}
			}
			return -1;
		}

		public int FindEmptyPropertyIndex()
		{
			for (int i = 0; i < properties.Count; i++) {
				if (ByteSlicer.cP("", GetProperty(i).N())) {
					return i;
				}
			}
			return -1;
		}

		public async System.Threading.Tasks.Task SetPropertyAsync(String name, String value)
		{
			// Order of preference: an entry with the same name, then the first entry whose name
			// and value both match "", and only then a new DAV: entry appended with operation 0.
			// The method contains no await, so it finishes synchronously.
			int index = this.FindPropertyIndex((String)name);
			if (index == -1) {
				for (int i = 0; i < properties.Count; i++) {
					if (!ByteSlicer.cP("", GetProperty(i).N()))
						continue;
					if (GetProperty(i).K() == (String)"") {
						index = i;
						break;
					}
				}
			}
			if (index == -1) {
				properties.Add(new DavProperty2((String)"DAV:", name, 0, "", value, ""));
			}
			 else {
				// A reused slot keeps its namespace and other settings; only its name and value
				// are replaced.
				GetProperty(index).F(name);
				GetProperty(index).r(value);
			}
			return ; 
		}

		public async System.Threading.Tasks.Task AddHeaderAsync(String prefix, String uri)
		{
			// Entries added here stay only until the next SendXmlAsync clears Headers. They must
			// therefore be added before each XML request that needs them.
			Headers.Add(new XmlNamespace((String)uri, prefix));
			return ; 
		}

		public async System.Threading.Tasks.Task<System.String> GetPropertyValueAsync(String name)
		{
			// Uses exact ordinal Equals rather than ByteSlicer.cP. The first match wins, and a
			// missing name raises error 472.
			for (int i = 0; i < properties.Count; i++) {
				if (GetProperty(i).N().Equals((String)name)) {
					return GetProperty(i).K();
				}
			}
			throw new EngineException(472, "No such property: " + name + ".");
		}

		public override async System.Threading.Tasks.Task ResetAsync()
		{
			this.ResetState();
			return ; 
		}

		protected internal void ResetState()
		{
			base.bD();
			// Not reset here: maxResources, resources, authUser, authPassword, IsListing and
			// parseMode.
			this.baseHeaders = this.copyBody = this.lockToken = this.lockScope = this.lockType = this.owner = this.timeout = "";
			CurrentTarget = "";
			depth = 0;
			overwrite = false;
			properties.Clear();
			Headers.Clear();
			PropertyNames.X();
			return ;
		}

		public async System.Threading.Tasks.Task LockAsync(String url)
		{
			CipherSuiteWriter request = CreateRequestBuffer();
			AppendDepthHeader(request);
			// With no lock token, a lockinfo body is sent to request a new lock. With a token, an
			// If header carries it and no body is set.
			if (timeout.Length > 0) {
				request.sG("Timeout: ").sG(timeout).sG("\r\n");
			}
			if (lockToken.Length > 0) {
				request.sG("If: (<").sG(lockToken).sG(">)\r\n");
			}
			this.SaveConnectionState();
			base.KO((String)url);
			this.ta("LOCK");
			base.SetBaseHeaders((String)request.q());
			if (lockToken.Length == 0) {
				this.Kf(ByteSlicer.ci((String)this.BuildLockBody()));
			}
			try {
				await base.bk(2);
			}
			finally { 
				// The finally block passes "" to ta and ILicenseGate.D to Kf whether the send
				// succeeds or throws.
				ta((String)"");
				Kf(ILicenseGate.D);
			}
			// Only status 200 or 201 is accepted; any other status raises error 9999 with the
			// status text.
			if (this.KY(this.iH()).Equals("200") || this.KY(this.iH()).Equals("201")) {
				NativeEngine reader = new NativeEngine(null, this.alr);
				await reader.q((String)aln.h(this.io()), true);
				// Each lock field is replaced from the response and set to "" when its element is
				// absent. A response without a lock token raises error 476, after the other fields
				// have already been overwritten.
				if (reader.Wx((String)"/prop/lockdiscovery/activelock/locktype/[1]")) {
					reader.Wv((String)"/prop/lockdiscovery/activelock/locktype/[1]");
					lockType = reader.tH();
				}
				 else {
					lockType = (String)"";
				}
				if (reader.Wx((String)"/prop/lockdiscovery/activelock/lockscope/[1]")) {
					reader.Wv((String)"/prop/lockdiscovery/activelock/lockscope/[1]");
					lockScope = reader.tH();
				}
				 else {
					lockScope = (String)"";
				}
				if (reader.Wx((String)"/prop/lockdiscovery/activelock/owner/href")) {
					reader.Wv((String)"/prop/lockdiscovery/activelock/owner/href");
					owner = reader.tp();
				}
				 else {
					owner = (String)"";
				}
				if (reader.Wx((String)"/prop/lockdiscovery/activelock/timeout")) {
					reader.Wv((String)"/prop/lockdiscovery/activelock/timeout");
					timeout = reader.tp();
				}
				 else {
					timeout = (String)"";
				}
				if (reader.Wx((String)"/prop/lockdiscovery/activelock/locktoken/href")) {
					reader.Wv((String)"/prop/lockdiscovery/activelock/locktoken/href");
					lockToken = reader.tp();
				}
				 else {
					throw new EngineException(476, "Server did not return a locktokens value.");
				}
			}
			 else {
				throw new EngineException(9999, "Unknown server response: " + this.iH() + ".");
			}
			return ; 
		}

		public async System.Threading.Tasks.Task UnlockAsync(String url)
		{
			CipherSuiteWriter request = CreateRequestBuffer();
			// The Lock-Token header is written only when a token is stored. The token is cleared
			// only after the send returns, so a failed unlock keeps it.
			if (lockToken.Length > 0) {
				request.sG("Lock-Token: <").sG(lockToken).sG(">\r\n");
			}
			this.SaveConnectionState();
			base.SetBaseHeaders((String)request.q());
			base.KO((String)url);
			this.ta("UNLOCK");
			try {
				await base.bk(2);
			}
			finally { 
				ta((String)"");
			}
			lockToken = "";
			return ; 
		}

		public async System.Threading.Tasks.Task MakeCollectionAsync(String url)
		{
			this.SaveConnectionState();
			CipherSuiteWriter request = CreateRequestBuffer();
			base.SetBaseHeaders((String)request.q());
			base.KO((String)url);
			this.ta("MKCOL");
			try {
				await base.bk(2);
			}
			finally { 
				ta((String)"");
			}
			// Only a 207 status is turned into error 471 here; any other status passes this check.
			if (this.KY(this.iH()).Equals("207")) {
				throw new EngineException(471, "Server error: " + this.iH());
			}
			return ; 
		}

		public async System.Threading.Tasks.Task GetAsync(String url)
		{
			try {
				// CurrentTarget is handed to the base for this one request and reset to "" in
				// finally, even if the send fails.
				this.SaveConnectionState();
				base.SetCurrentTarget((String)CurrentTarget);
				base.SetBaseHeaders((String)CreateRequestBuffer().q());
				base.KO((String)url);
				await base.bk(1);
			}
			finally { 
				base.SetCurrentTarget((String)"");
			}
			return ; 
		}

		public async System.Threading.Tasks.Task PutAsync(String url, Dat[] content)
		{
			this.SaveConnectionState();
			// The content is given to Kf before the request headers are built, and Kf gets
			// ILicenseGate.D afterwards whether or not the send succeeds.
			Kf((Dat[])content);
			CipherSuiteWriter request = CreateRequestBuffer();
			base.SetBaseHeaders((String)request.q());
			try {
				await base.bn((String)url);
			}
			finally { 
				Kf(ILicenseGate.D);
			}
			return ; 
		}

		public async System.Threading.Tasks.Task GetResourceAsync(String url)
		{
			try {
				this.SaveConnectionState();
				// Same pattern as GetAsync, but through N and base.bp.
				N(CurrentTarget);
				base.SetBaseHeaders((String)CreateRequestBuffer().q());
				await base.bp((String)url);
			}
			finally { 
				N("");
			}
			return ; 
		}

		public async System.Threading.Tasks.Task CopyAsync(String source, String destination)
		{
			await this.CopyOrMoveAsync("COPY", source, destination);
			return ; 
		}

		public async System.Threading.Tasks.Task MoveAsync(String source, String destination)
		{
			await this.CopyOrMoveAsync("MOVE", source, destination);
			return ; 
		}

		public async System.Threading.Tasks.Task DeleteAsync(String url)
		{
			this.SaveConnectionState();
			base.SetBaseHeaders((String)(CreateRequestBuffer()).q());
			base.KO((String)url);
			this.ta("DELETE");
			try {
				await base.bk(2);
			}
			finally { 
				ta((String)"");
			}
			if (this.KY(this.iH()).Equals("207")) {
				throw new EngineException(471, "Server error: " + this.iH());
			}
			return ; 
		}

		public async System.Threading.Tasks.Task PropNameAsync(String url)
		{
			// Prefix comes from GetDavPrefix before BuildNamespaceAttributes may add the default
			// DAV: entry; that entry uses "xmlns", which GetDavPrefix ignores, so the order gives
			// the same prefix.
			String prefix = this.GetDavPrefix();
			String body = ("<?xml version=\"1.0\" encoding=\"utf-8\"?><" + prefix + "propfind" + this.BuildNamespaceAttributes() + "><" + prefix + "propname/></" + prefix + "propfind>");
			await this.SendXmlAsync((String)url, (String)"PROPFIND", (String)body);
			return ; 
		}

		public async System.Threading.Tasks.Task PropFindAsync(String url)
		{
			await this.SendXmlAsync((String)url, (String)"PROPFIND", (String)this.BuildPropFindBody());
			return ; 
		}

		public async System.Threading.Tasks.Task PropPatchAsync(String url)
		{
			await this.SendXmlAsync((String)url, (String)"PROPPATCH", (String)this.BuildPropPatchBody());
			return ; 
		}

		public async System.Threading.Tasks.Task AllPropAsync(String url)
		{
			// Earlier results are cleared before listing, so the resources list holds only this
			// response. IsListing is reset even if the send throws.
			this.IsListing = true;
			// Earlier results are cleared before listing, so the resources list holds only this
			// response. IsListing is reset even if the send throws.
			this.resources.Clear();
			System.String body = "";
			// With no requested names the body is empty. Otherwise allprop is followed by one
			// empty element per name as written, e.g. "Z:size" becomes "<Z:size/>".
			if (PropertyNames.P() > 0) {
				CipherSuiteWriter builder = new CipherSuiteWriter();
				builder.sG("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
				System.String prefix = this.GetDavPrefix();
				builder.sG("<" + prefix + "propfind" + this.BuildNamespaceAttributes() + ">").sG("<" + prefix + "allprop/>");
				for (int i = 0; i < PropertyNames.P(); i++) {
					builder.sG("<").sG(PropertyNames.S(i)).sG("/>");
				}
				builder.sG("</" + prefix + "propfind>");
				body = builder.q();
			}
			try {
				await this.SendXmlAsync((String)url, (String)"PROPFIND", (String)body);
			}
			finally {
				this.IsListing = false;
			}
			return ; 
		}

		protected internal CipherSuiteWriter CreateRequestBuffer()
		{
			CipherSuiteWriter request = new CipherSuiteWriter(baseHeaders);
			// The buffer starts from the stored base headers. The no-cache header is added when
			// this.HA().q() returns non-empty text.
			if (this.HA().q().Length > 0) {
				request.sG("Cache-Control: no-cache\r\n");
			}
			return request;
		}

		private async System.Threading.Tasks.Task CopyOrMoveAsync(String method, String source, String destination)
		{
			CipherSuiteWriter request = CreateRequestBuffer();
			// The destination is passed through ByteSlicer.A only when Hm() is true. The Depth,
			// Overwrite and If headers follow, and Overwrite is written only when the flag is
			// true.
			request.sG("Destination: ").sG(this.Hm() ? ByteSlicer.A(destination) : destination).sG("\r\n");
			AppendDepthHeader(request);
			if (overwrite) {
				request.sG("Overwrite: ").sG("T").sG("\r\n");
			}
			if (lockToken.Length > 0) {
				request.sG("If: (<").sG(lockToken).sG(">)\r\n");
			}
			// A body is set only when copyBody is non-empty; ResetState sets it to "".
			if (copyBody.Length > 0) {
				this.Kf(ByteSlicer.ci((String)copyBody));
			}
			this.SaveConnectionState();
			this.ta(method);
			base.KO((String)source);
			base.SetBaseHeaders((String)request.q());
			try {
				await base.bk(2);
			}
			finally { 
				ta((String)"");
			}
			if (this.KY(this.iH()).Equals("207")) {
				throw new EngineException(471, "Server error: " + this.iH());
			}
			return ; 
		}

		private System.String BuildLockBody()
		{
			CipherSuiteWriter builder = new CipherSuiteWriter();
			System.String prefix = this.GetDavPrefix();
			builder.sG("<?xml version=\"1.0\" encoding=\"utf-8\"?>").sG(("<" + prefix + "lockinfo" + this.BuildNamespaceAttributes() + ">"));
			// The known values "exclusive", "shared" and "write" get the DAV: prefix; any other
			// value is written as-is. With prefix "D:", scope "exclusive" gives
			// <D:lockscope><D:exclusive/></D:lockscope>.
			if (lockScope.Length > 0) {
				System.String scope = lockScope;
				if (scope.Equals((String)"exclusive") || scope.Equals((String)"shared")) {
					scope = prefix + scope;
				}
				builder.sG(("<" + prefix + "lockscope>")).sG("<").sG(scope).sG("/>").sG(("</" + prefix + "lockscope>"));
			}
			if (lockType.Length > 0) {
				System.String type = lockType;
				if (type.Equals((String)"write")) {
					type = prefix + type;
				}
				builder.sG(("<" + prefix + "locktype>")).sG("<").sG(type).sG("/>").sG(("</" + prefix + "locktype>"));
			}
			// The owner element is always written, even when owner is "".
			builder.sG(("<" + prefix + "owner>")).sG(("<" + prefix + "href>")).sG(owner).sG(("</" + prefix + "href>")).sG(("</" + prefix + "owner>"));
			builder.sG(("</" + prefix + "lockinfo>"));
			return (System.String)(builder.q());
		}

		protected internal System.String GetDavPrefix()
		{
			System.String prefix = "";
			// The last DAV: entry whose prefix is non-empty and not "xmlns" wins, e.g. an entry
			// added by AddHeaderAsync("D", "DAV:") gives "D:". With none, "" is returned and
			// elements rely on the default namespace.
			for (int i = 0; i < Headers.Count; i++) {
				XmlNamespace ns = (XmlNamespace)Headers[i];
				if (ns.g().Equals((String)"DAV:") && ns.S().Length > 0 && !ns.S().Equals((String)"xmlns")) {
					prefix = ((XmlNamespace)Headers[i]).S() + ":";
				}
			}
			return prefix;
		}

		private System.String BuildPropFindBody()
		{
			CipherSuiteWriter builder = new CipherSuiteWriter();
			builder.sG("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
			System.String prefix = this.GetDavPrefix();
			builder.sG(("<" + prefix + "propfind" + this.BuildNamespaceAttributes() + ">"));
			// No stored properties means allprop. Otherwise each property gets an empty element,
			// prefixed through its own namespace when V() is non-empty and with the DAV: prefix
			// otherwise.
			if (properties.Count == 0) {
				builder.sG(("<" + prefix + "allprop/>"));
			}
			 else {
				builder.sG(("<" + prefix + "prop>"));
				for (int i = 0; i < properties.Count; i++) {
					DavProperty2 property = GetProperty(i);
					builder.sG("<").sG(property.V().Length > 0 ? GetNamespacePrefix(property.V()) : prefix).sG(property.N() + "/>");
				}
				builder.sG(("</" + prefix + "prop>"));
			}
			builder.sG(("</" + prefix + "propfind>"));
			return (System.String)(builder.q());
		}

		private System.String GetNamespacePrefix(System.String uri)
		{
			// Returns the first entry whose first argument matches the given namespace and whose
			// prefix is not "xmlns", with ":" added. With none, "" is returned, so the element is
			// written unprefixed.
			for (int i = 0; i < Headers.Count; i++) {
				XmlNamespace ns = (XmlNamespace)Headers[i];
				if (ns.g().Equals((String)uri) && !ns.S().Equals((String)"xmlns"))
					return ns.S() + ":";
			}
			return "";
		}

		private System.String BuildPropPatchBody()
		{
			CipherSuiteWriter builder = new CipherSuiteWriter();
			System.String prefix = this.GetDavPrefix();
			builder.sG("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
			builder.sG(("<" + prefix + "propertyupdate" + this.BuildNamespaceAttributes() + ">"));
			System.Boolean hasOperations = (System.Boolean)false;
			// Each property with a nonzero operation gets its own set or remove block. With prefix
			// "D:", setting "x" to "1" gives <D:set><D:prop><D:x>1</D:x></D:prop></D:set>. An
			// empty value becomes a self-closing element, and the value text is inserted as-is.
			for (int i = 0; i < properties.Count; i++) {
				int operation = GetProperty(i).T();
				if (operation == 0)
					continue;
				hasOperations = (System.Boolean)true;
				DavProperty2 property = GetProperty(i);
				builder.sG("<" + prefix + propertyOperations[operation] + ">").sG(("<" + prefix + "prop>")).sG("<").sG(property.V().Length > 0 ? GetNamespacePrefix(property.V()) : prefix).sG(property.N());
				if (property.K().Length > 0) {
					builder.sG(">" + property.K() + "</").sG(property.V().Length > 0 ? GetNamespacePrefix(property.V()) : prefix).sG(property.N() + ">");
				}
				 else {
					builder.sG("/>");
				}
				builder.sG(("</" + prefix + "prop>")).sG(("</" + prefix + propertyOperations[operation] + ">"));
			}
			// Error 477 is raised after the loop when every entry had operation 0 or the list was
			// empty, so nothing is sent.
			if (!hasOperations)
				throw new EngineException(477, "PatchProperties cannot be performed when no property operations are specified.");
			builder.sG(("</" + prefix + "propertyupdate>"));
			return (System.String)(builder.q());
		}

		protected internal async System.Threading.Tasks.Task SendXmlAsync(String url, String method, String body)
		{
			this.SaveConnectionState();
			CipherSuiteWriter request = CreateRequestBuffer();
			AppendDepthHeader(request);
			base.SetBaseHeaders((String)request.q());
			KE("text/xml; charset=\"utf-8\"");
			ta((String)method);
			base.KO((String)url);
			Kf(ByteSlicer.ci((String)body));
			// The body has already been encoded, so Headers can be cleared now. Clearing it here
			// means the namespaces apply to this request only; properties.r(0) and parser.Hb()
			// also run before the send.
			parseMode = 1;
			properties.r(0);
			Headers.Clear();
			parser.Hb();
			try {
				await base.bk(2);
			}
			finally { 
				// Kf, ta and parseMode are restored even when the send throws, so later transfers
				// are not parsed as multistatus.
				Kf(ILicenseGate.D);
				ta("");
				parseMode = 0;
			}
			return ; 
		}

		protected internal void SaveConnectionState()
		{
			ProxySettings proxy = null;
			System.String savedSetting = base.T();
			int savedNumber;
			System.String savedText, savedExtra;
			ObjectList savedItems;
			try {
				// If cloning the proxy settings fails, the exception is ignored and the proxy is
				// not written back.
				proxy = (ProxySettings)this.HA().Clone();
			}
			catch (Exception) {
			}
			savedNumber = this.HT();
			savedText = this.Hy();
			savedExtra = this.HF();
			savedItems = new ObjectList();
			savedItems.AddRange(this.iy());
			// Values read before base.bD are written back after it, together with this class's
			// stored credentials. Every request method calls this before setting its own
			// per-request values.
			base.bD();
			base.K((String)savedSetting);
			base.SetAuthUser(authUser);
			base.SetAuthPassword(authPassword);
			this.KU(savedNumber);
			this.KB(savedText);
			this.Kg(savedExtra);
			this.tg(savedItems);
			if (proxy != null)
				this.Kq(proxy);
			return ;
		}

		public override void OnTransfer(int direction, long bytesTransferred, Dat[] data)
		{
			// Parsing happens only inside this check, so without an IDirectoryEvents host no
			// response text reaches the parser.
			if (events != null) {
				events.FireTransfer(direction, bytesTransferred, dsq[direction].P(bytesTransferred), data);
				try {
					// The text is parsed only for direction 1, only while SendXmlAsync is running,
					// and only for a status starting with "2". Parser errors are passed to v, and
					// any other EngineException here is swallowed.
					if (direction == 1 && parseMode == 1 && KY(this.iH()).StartsWith("2", StringComparison.Ordinal)) {
						try {
							System.String text = ByteSlicer.cr(data);
							parser.HO(text);
						}
						catch (EngineException ex) {
							v(ex);
						}
					}
				}
				catch (EngineException) {
				}
			}
			return ;
		}

		public override void OnConnectionStatus(System.String connectionEvent, int statusCode, System.String description, System.String extra)
		{
			if (events != null) {
				events.FireConnectionStatus(connectionEvent, statusCode, description);
			}
			return ;
		}

		public override async System.Threading.Tasks.Task OnConnectedAsync(int statusCode, String description)
		{
			if (events != null) {
				events.FireConnected(statusCode, description);
			}
			return ; 
		}

		public override async System.Threading.Tasks.Task OnDisconnectedAsync(int statusCode, String description)
		{
			await base.OnDisconnectedAsync(statusCode, description);
			if (events != null) {
				this.events.FireDisconnected(statusCode, description);
			}
			return ; 
		}

		public override void OnHeader(String field, String value)
		{
			// Header events are suppressed while the inherited alo field is non-null; OnSetCookie
			// follows the same rule.
			if (events != null && alo == null) {
				events.FireHeader(field, value);
			}
			return ;
		}

		public override void OnRedirect(String location, System.Boolean[] accept)
		{
			if (events != null) {
				events.FireRedirect(location, accept);
			}
			return ;
		}

		public override void OnStatus(String httpVersion, int statusCode, String description)
		{
			if (events != null) {
				events.FireStatus(httpVersion, statusCode, description);
			}
			return ;
		}

		public override void OnLog(int logLevel, String message, String logType)
		{
			if (events != null) {
				events.FireLog(logLevel, message, logType);
			}
			return ;
		}

		public override void OnStartTransfer(int direction)
		{
			if (events != null) {
				events.FireStartTransfer(direction);
			}
			return ;
		}

		public override void OnEndTransfer(int direction)
		{
			if (events != null) {
				events.FireEndTransfer(direction);
			}
			return ;
		}

		public override void OnError(int errorCode, String description)
		{
			if (events != null) {
				events.FireError(errorCode, description);
			}
			return ;
		}

		public override void OnSetCookie(String name, String value, String expires, String domain, String path, System.Boolean secure)
		{
			if (events != null && alo == null) {
				events.FireSetCookie(name, value, expires, domain, path, secure);
			}
			return ;
		}

		public void OnResourceProperties(String resourceUri, String resourceProperties)
		{
			if (events != null) {
				events.FireResourceProperties(resourceUri, resourceProperties);
			}
			return ;
		}

		public void OnDirList(String resourceUri, String displayName, String contentLength, String contentType, String lastModified, String creationDate, System.Boolean isDir)
		{
			// With maxResources 2, only the first two entries are kept, but the event still fires
			// for every entry. A value of 0 or a negative value other than -1 keeps none.
			if (maxResources == -1 || maxResources > 0 && resources.Count < maxResources) {
				DavResource2 resource = new DavResource2(resourceUri, displayName, contentLength, contentType, lastModified, creationDate, isDir);
				resources.Add(resource);
			}
			if (events != null) {
				events.FireDirList(resourceUri, displayName, contentLength, contentType, lastModified, creationDate);
			}
			return ;
		}
	}
}
