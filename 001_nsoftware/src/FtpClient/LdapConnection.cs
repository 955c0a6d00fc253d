/*
 * Implements an LDAP client on top of ImapSessionBase. Public methods store their operands in
 * fields such as baseDn, searchFilter, newRdn and the shared attributes list, then call
 * SendOperationAsync. ExecuteOperationAsync then allows one operation at a time through
 * currentOperation, binds first when no connection is open, and passes the work to
 * WriteMessageAsync. That method BER-encodes the request with AsnNode, sends it and, when
 * blockingTimeout is nonzero, reads incoming data until the matching PendingRequest is done.
 * Incoming bytes go through SendBytesAsync, which splits them into messages, updates result,
 * attribute, reference and paging state, and raises events on the LdapEventSink. Helpers for
 * listing groups, users and computers and for changing passwords build their own filters and DNs,
 * find directory paths through a separate probe connection when needed, and bind and unbind around
 * the work only when no connection was already open.
 */
namespace FtpClient {
    internal class LdapConnection : ImapSessionBase {
        /// <summary>
        /// Error codes carried by the OAuthException instances this class throws. ErrorBusy is
        /// raised when an operation is started while another is still running. ErrorProtocol covers
        /// malformed or unexpected responses, a connection lost while waiting, and a StartTLS
        /// exchange that does not succeed.
        /// </summary>
        public const int ErrorBase = 7000;
        public const int ErrorInvalidState = 331;
        public const int ErrorTimeout = 332;
        public const int ErrorCanceled = 333;
        public const int ErrorBusy = 334;
        public const int ErrorNotSupported = 335;
        public const int ErrorProtocol = 336;
        public const int ErrorSecureChannel = 7301;
        /// <summary>
        /// Raised by the list and password helpers when GetTimeout() returns 0, because those
        /// helpers can only collect their results by waiting for the server's replies.
        /// </summary>
        private const int ErrorNonBlocking = 702;
        /// <summary>
        /// BER tags written with SetTag or as the tag of the body for each request type. A request
        /// is identified on the wire only by this tag, so changing a value here changes which
        /// operation the server sees.
        /// </summary>
        private const int TagBindRequest = 96; // Request tags
        private const int TagUnbindRequest = 66;
        private const int TagSearchRequest = 99;
        private const int TagModifyRequest = 102;
        private const int TagAddRequest = 104;
        private const int TagDelRequest = 74;
        private const int TagModifyDnRequest = 108;
        private const int TagCompareRequest = 110;
        private const int TagAbandonRequest = 80;
        private const int TagExtendedRequest = 119;
        /// <summary>
        /// Matched against the tag of the second element of each received message in
        /// SendBytesAsync. A tag missing from that switch is handled as a protocol error.
        /// </summary>
        private const int TagBindResponse = 97; // Server response tags
        private const int TagSearchResultEntry = 100;
        private const int TagSearchResultDone = 101;
        private const int TagModifyResponse = 103;
        private const int TagAddResponse = 105;
        private const int TagDelResponse = 107;
        private const int TagModifyDnResponse = 109;
        private const int TagCompareResponse = 111;
        private const int TagSearchResultReference = 115;
        private const int TagExtendedResponse = 120;
        /// <summary>
        /// Tag of the enumerated modification operation that BuildAttributeList puts in front of
        /// each attribute of a modify request.
        /// </summary>
        private const int TagEnumerated = 10;
        /// <summary>
        /// Tag given to the controls node that WriteMessageAsync appends after the body when there
        /// is at least one control to send.
        /// </summary>
        private const int TagControls = 160;
        private const int ControlOidMinor = 7;
        private const int ControlOidMajor = 14;
        private const int ControlOidNone = 0;
        private const int ControlNone = 0;
        /// <summary>
        /// ContextTag0 and ContextTag1 mark optional tagged fields. ContextTag0 is used for the
        /// simple bind password, the newSuperior DN, the extended request OID and a sort key's
        /// ordering rule. ContextTag1 is used for the extended request value and a sort key's
        /// reverse flag.
        /// </summary>
        private const int ContextTag0 = 128;
        private const int ControlMask = 255;
        private const int ContextTag1 = 129;
        private const int ContextTag2 = 130;
        /// <summary>
        /// Tag of the constructed node that holds the SASL mechanism name and, when present, the
        /// token in a bind request.
        /// </summary>
        private const int SaslCredentialsTag = 163;
        /// <summary>
        /// Result code that keeps the bind loop in ExecuteOperationAsync going. In SendBytesAsync
        /// it also makes the code store the server's token in saslToken instead of treating the
        /// bind as finished.
        /// </summary>
        private const int ResultSaslBindInProgress = 14;
        /// <summary>
        /// Values written as the scope enumeration of a search request. The scope field starts at
        /// 2, which is ScopeSubtree.
        /// </summary>
        public const int ScopeBase = 0;
        public const int ScopeOneLevel = 1;
        public const int ScopeSubtree = 2;
        public const int ScopeChildren = 3;
        public const int ScopeLevelFour = 4;
        /// <summary>
        /// Mechanism values that SetAuthMechanism keeps as they are, even though they lie outside
        /// the 0 to 3 range it otherwise accepts.
        /// </summary>
        public const int AuthSpnegoMechanism = 6;
        public const int AuthExternalMechanism = 7;
        /// <summary>
        /// Operation codes kept in currentOperation. OpListGroups, OpListUsers and OpListComputers
        /// are sent as a search, and OpSetPassword is sent as a modify. The three list codes also
        /// decide which event SendBytesAsync raises for each search entry.
        /// </summary>
        private const int OpNone = 0; // Operations
        private const int OpBind = 1;
        private const int OpUnbind = 2;
        private const int OpSearch = 3;
        private const int OpModify = 4;
        private const int OpModifyRdn = 5;
        private const int OpAdd = 6;
        private const int OpDelete = 7;
        private const int OpCompare = 8;
        private const int OpAbandon = 9;
        private const int OpExtended = 10;
        private const int OpListGroups = 11;
        private const int OpListUsers = 12;
        private const int OpListComputers = 13;
        private const int OpSetPassword = 14;
        /// <summary>
        /// Values of the auth mechanism kept by the base class. SetAuthMechanism turns any value
        /// other than 0 to 3, 6 or 7 into AuthSimple.
        /// </summary>
        private const int AuthSimple = 0; // AuthMechanism constants
        private const int AuthDigest = 1;
        private const int AuthNtlm = 2;
        private const int AuthKerberos = 3;
        /// <summary>
        /// Values for the dereference field, which is written as the deref enumeration of every
        /// search request.
        /// </summary>
        private const int DerefNever = 0; // DerefAliases constants
        private const int DerefInSearching = 1;
        private const int DerefFindingBase = 2;
        private const int DerefAlways = 3;
        /// <summary>
        /// Per-attribute modification operations that BuildAttributeList writes into modify
        /// requests. SetUserPasswordAsync uses either delete followed by add, or a single replace.
        /// </summary>
        private const int ModOpAdd = 0;
        private const int ModOpDelete = 1;
        private const int ModOpReplace = 2;
        public const int SecurityNone = 0;
        public const int SecurityExplicit = 1;
        public const int SecurityImplicit = 2;
        /// <summary>
        /// Port applied by InitializeState. SetRemotePort and defaultPort both receive this value.
        /// </summary>
        private const int DefaultPort = 389;
        private const int DefaultSslPort = 636; //SSL port
        /// <summary>
        /// tlsState changes from TlsStateNone to TlsStateStarting in PrepareConnectionAsync. It
        /// becomes TlsStateActive once SendBytesAsync accepts the StartTLS response and the
        /// handshake has run. PrepareConnectionAsync keeps reading while the state is
        /// TlsStateStarting.
        /// </summary>
        private const int TlsStateNone = 0;
        private const int TlsStateStarting = 1;
        private const int TlsStateActive = 2;
        private int tlsState; // State of the StartTLS exchange.
        /// <summary>
        /// Holds the token for the next SASL bind request. After a saslBindInProgress reply it
        /// holds the server's token instead. When it is null, the bind request carries only the
        /// mechanism name.
        /// </summary>
        private byte[] saslToken; // SASL token.
        /// <summary>
        /// Created on the first DIGEST-MD5 step, when saslToken is still null, and reused for the
        /// later challenge and response steps of the same bind.
        /// </summary>
        private DigestMd5Sasl digestSession; // DIGEST-MD5 session
        /// <summary>
        /// OpNone when idle. ExecuteOperationAsync sets it for the length of one operation and
        /// resets it in a finally block, so an exception still leaves the instance usable.
        /// </summary>
        private int currentOperation; // Holds current operation of instance
        /// <summary>
        /// Message ID written into an abandon request. AbandonAsync sets it just before sending.
        /// </summary>
        private int abandonMessageId; // Holds message ID to abandon
        /// <summary>
        /// When true, each URL in a search result reference is also raised as a SearchResult event.
        /// </summary>
        private bool reportReferencesAsResults;
        /// <summary>
        /// True only while SendBytesAsync writes a follow-up page request. It makes
        /// WriteMessageAsync take the saved attribute names instead of the current attributes list.
        /// </summary>
        private bool pagedListing; // Set while requesting the next page of a search
        /// <summary>
        /// Chooses the KerberosClient2 path over CreateSspiToken for Kerberos and SPNEGO binds.
        /// </summary>
        private bool useDomainLookup;
        private KerberosClient2 kerberos;
        /// <summary>
        /// Taken from the last bind, modify, add, delete, modify DN, compare, search done or
        /// extended response. ExecuteOperationAsync resets it to 0 at the start of each operation.
        /// </summary>
        private int resultCode; // Result of most recent operation
        private int dereference;
        /// <summary>
        /// Written as is into the sizeLimit field of every search request. 0 is passed through
        /// unchanged.
        /// </summary>
        private int sizeLimit; // Holds Server size limit
        private int timeLimit; // Holds Server time limit
        /// <summary>
        /// Number of entries per page. 0 turns paging off, because BuildPagingControl then leaves
        /// pagingControl empty.
        /// </summary>
        private int pageSize; // Holds Client page size
        private bool ignoreUnidentifiedPackets; // Controls whether Unidentified PDUs are intercepted.
        private bool friendlyGuid;
        private bool friendlySid;
        /// <summary>
        /// Set by FetchUserGroupsAsync so that its own searches do not raise SearchResult events.
        /// </summary>
        private bool fetchingUserGroups; //flag for getting group members
        private LdapEventSink eventSink;
        private bool useDefaultDc; //Flag is set if UseDefaultDC is true.
        /// <summary>
        /// Controls the text encoding. Versions 3 and above use UTF-8 in EncodeString, DecodeString
        /// and GetEncodingName, and lower versions use the ANSI codec.
        /// </summary>
        private int protocolVersion = 3;   // The LDAP protocol version.
        /// <summary>
        /// Incremented once for each message written. SendRequestAsync creates the PendingRequest
        /// with this value before WriteMessageAsync uses it, so the request and the message carry
        /// the same ID. The ID just sent is therefore nextMessageId - 1.
        /// </summary>
        private int nextMessageId = 1;      // Holds the current message number
        /// <summary>
        /// Cap on the total number of entries ParseSearchEntry keeps, counting both named
        /// attributes and extra values. -1 means no cap.
        /// </summary>
        private int maxAttributes = -1;     // Max number of attributes
        /// <summary>
        /// Shared list. Callers fill it before add, modify and compare, and ParseSearchEntry
        /// replaces it with each received entry. An item with an empty name carries another value
        /// of the nearest named item before it.
        /// </summary>
        private FtpLogging.ObjectList attributes = new FtpLogging.ObjectList(); // LDAP att values
        /// <summary>
        /// Snapshot of the requested attribute names, taken when a paged search is first sent. By
        /// the time the next page is requested, ParseSearchEntry has already replaced attributes
        /// with entry data.
        /// </summary>
        private FtpLogging.ObjectList pagedAttributeNames = new FtpLogging.ObjectList(); // Attribute names kept for paged searches
        /// <summary>
        /// URLs from the last referral or search reference. Cleared whenever a final response has
        /// been handled.
        /// </summary>
        private FtpLogging.ObjectList references = new FtpLogging.ObjectList(); // Holds Reference states
        /// <summary>
        /// Target DN of every operation. It is also the bind DN, and the user name passed to the
        /// DIGEST-MD5, SSPI and Kerberos steps.
        /// </summary>
        private string baseDn = ""; // Holds DN
        private string newRdn = "";// new RDN (used for modrdn)
        private bool deleteOldRdn   = true; // For modrdn (remove old)
        private string newSuperior = ""; // For modrdn (new parent)
        private string bindPassword = ""; // Holds bindRequest password
        /// <summary>
        /// Diagnostic message from the last result. When the server sends an empty one, it is
        /// filled from GetResultCodeDescription.
        /// </summary>
        private string resultDescription = ""; // Holds Result message
        /// <summary>
        /// Matched DN from the last result, or the object name of the last search entry.
        /// </summary>
        private string matchedDn = "";
        private string searchFilter = ""; // Search filter string
        private bool returnValues = true; // Return attribute values, not only types
        private int scope = 2;  // Search scope
        /// <summary>
        /// Collects incoming bytes until whole BER messages can be read. Compact is called after
        /// each parsing pass.
        /// </summary>
        private AsnNode receiveBuffer = new AsnNode(Defaults.EmptyBytes); // Receive buffer
        private string controlSpec = ""; // Holds SearchControls string
        /// <summary>
        /// An AsnNode whose tag is 0 means no sort control. SetControlSpec rebuilds it.
        /// </summary>
        private AsnNode sortControl = new AsnNode(); // Holds control states
        /// <summary>
        /// Paged-results control sent with searches. An AsnNode whose tag is 0 means paging is off.
        /// </summary>
        private AsnNode pagingControl = new AsnNode(); // Holds paged result state
        /// <summary>
        /// Cookie the server returned for the next page. It is empty for the first page and when no
        /// further page exists.
        /// </summary>
        private byte[] pageCookie = Defaults.EmptyBytes; // Holds paged result cookie
        /// <summary>
        /// OID of the extended request being sent, or of the last extended response. The StartTLS
        /// path clears it back to empty when it finishes.
        /// </summary>
        private byte[] extendedOid = Defaults.EmptyBytes; // Holds extended req/resp OID
        private byte[] extendedValue = Defaults.EmptyBytes; // Holds extended req/resp Value
        /// <summary>
        /// OIDs of the controls on the last response. WriteMessageAsync clears this list and
        /// responseControlValues before each request is sent.
        /// </summary>
        private FtpLogging.ObjectList responseControls = new FtpLogging.ObjectList(); // Holds response controls
        private FtpLogging.ObjectList responseControlValues = new FtpLogging.ObjectList(); // Holds response control values
        /// <summary>
        /// OIDs of controls added to every outgoing message, with their values at the same index in
        /// requestControlValues. Filled by ParseControls through the RequestControls setting.
        /// </summary>
        private FtpLogging.ObjectList requestControls = new FtpLogging.ObjectList(); // Holds request controls
        private FtpLogging.ObjectList requestControlValues = new FtpLogging.ObjectList(); // Holds request control values
        /// <summary>
        /// Control and extended operation OIDs, stored in the byte form returned by
        /// StringUtil.ToBytes. The paged and sort OIDs become control types. The StartTLS OID is
        /// sent as extendedOid and compared with the OID in the response.
        /// </summary>
        private static byte[] PagedResultsOid = StringUtil.ToBytes("1.2.840.113556.1.4.319");
            // paged results control oid
        private static byte[] SortRequestOid = StringUtil.ToBytes("1.2.840.113556.1.4.473");
            // sort keys control oid
        private static byte[] StartTlsOid = StringUtil.ToBytes("1.3.6.1.4.1.1466.20037");
            // StartTLS ext op oid
        private string listGroupsFilter = "objectclass=group";
        private string listGroupMembersFilter = "objectclass=user";
        private string listComputersFilter = "objectclass=computer";
        /// <summary>
        /// Containers searched by the list and password helpers. They stay empty until configured
        /// or until ProbeRootDseAsync fills them.
        /// </summary>
        private string usersDn = "";
        private string computersDn = "";
        /// <summary>
        /// Lets only one SendBytesAsync call at a time append to and parse receiveBuffer. The
        /// initial and maximum count of 1 allows a single holder.
        /// </summary>
        private System.Threading.SemaphoreSlim receiveLock = new System.Threading.SemaphoreSlim(1, 1);

        /// <summary>
        /// Uses the owner as the event sink when it implements LdapEventSink. The owner is also
        /// passed on to the base class.
        /// </summary>
        public LdapConnection(object owner, object context) : base(owner, context) {
            if (owner is LdapEventSink) {
                eventSink = (LdapEventSink)owner;
            }
            InitializeState();
        }

        /// <summary>
        /// Puts this instance back to its starting settings by running the same InitializeState as
        /// the constructor.
        /// </summary>
        public override async System.Threading.Tasks.Task ResetAsync() {
            InitializeState();
        }

        /// <summary>
        /// Called from the constructor and ResetAsync. It sets every field back to its default:
        /// message ID 1, protocol version 3, subtree scope, no paging or sort control, empty lists,
        /// the default port and a timeout of 60. A new KerberosClient2 is also created, so
        /// credential name, lifetime and delegation go back to whatever that class starts with.
        /// </summary>
        private void InitializeState() {
            tlsState = 0;
            saslToken = null;
            digestSession = null;
            protocolVersion = 3;
            currentOperation = 0;
            abandonMessageId = 0;
            nextMessageId = 1;
            maxAttributes = -1;
            attributes = new FtpLogging.ObjectList();
            pagedAttributeNames = new FtpLogging.ObjectList();
            references = new FtpLogging.ObjectList();
            reportReferencesAsResults = false;
            pagedListing = false;
            baseDn = "";
            newRdn = "";
            deleteOldRdn = true;
            newSuperior = "";
            bindPassword = "";
            resultCode = 0;
            resultDescription = "";
            matchedDn = "";
            dereference = 0;
            searchFilter = "";
            returnValues = true;
            scope = 2;
            sizeLimit = 0;
            timeLimit = 0;
            receiveBuffer = new AsnNode(Defaults.EmptyBytes);
            controlSpec = "";
            sortControl = new AsnNode();
            pageSize = 0;
            pageCookie = Defaults.EmptyBytes;
            pagingControl = new AsnNode();
            extendedOid = Defaults.EmptyBytes;
            extendedValue = Defaults.EmptyBytes;
            ignoreUnidentifiedPackets = false;
            responseControls = new FtpLogging.ObjectList();
            responseControlValues = new FtpLogging.ObjectList();
            requestControls = new FtpLogging.ObjectList();
            requestControlValues = new FtpLogging.ObjectList();
            friendlyGuid = false;
            friendlySid = false;
            useDefaultDc = false;
            // If SetRemotePort throws an OAuthException, it is ignored, so the rest of the reset
            // still runs.
            try {
                SetRemotePort(DefaultPort);
            } catch (OAuthException) {}
            SetTimeout(60);
            defaultPort = DefaultPort; //port
            kerberos = new KerberosClient2(null, CreateChildContext());
        }

        /// <summary>
        /// Keeps a typed reference when the sink implements LdapEventSink. The base class always
        /// receives the sink, whatever its type.
        /// </summary>
        public override void SetEventSink(object sink) {
            if (sink is LdapEventSink) {
                eventSink = (LdapEventSink)sink;
            }
            base.SetEventSink(sink);
        }

        /// <summary>
        /// Returns the decoded value of the first attribute whose name is an exact, case-sensitive
        /// match, or "" when none matches. Only the first value is returned, because extra values
        /// are stored as unnamed items after it. For example, with [memberOf=A, ""=B], asking for
        /// "memberOf" gives A.
        /// </summary>
        public async System.Threading.Tasks.Task<string> GetAttributeAsync(string name) {
            for (int i = 0; i < attributes.Count; i ++) {
                if (((LdapAttribute)attributes[i]).GetName().Equals(name)) {
                    return DecodeString(GetAttributeBytes((LdapAttribute)attributes[i], false));
                }
            }
            return "";
        }

        /// <summary>
        /// Synchronous form of GetAttributeAsync, with the same first-match and first-value rules.
        /// </summary>
        public string GetAttribute(string name) {
            for (int i = 0; i < attributes.Count; i ++) {
                if (((LdapAttribute)attributes[i]).GetName().Equals(name)) {
                    return DecodeString(GetAttributeBytes((LdapAttribute)attributes[i], false));
                }
            }
            return "";
        }

        /// <summary>
        /// Sends an abandon request for messageId. Like every non-bind operation, it binds first
        /// when no connection is open.
        /// </summary>
        public async System.Threading.Tasks.Task AbandonAsync(int messageId) {
            abandonMessageId = messageId;
            await SendOperationAsync(OpAbandon);
        }

        public async System.Threading.Tasks.Task ClearPendingAsync() {
            await SendOperationAsync(OpAdd);
        }

        /// <summary>
        /// Runs a bind operation. ExecuteOperationAsync prepares and opens the connection first
        /// when it is not connected.
        /// </summary>
        public async System.Threading.Tasks.Task EnsureConnectedAsync() {
            await SendOperationAsync(OpBind);
        }

        public async System.Threading.Tasks.Task CompareDnAsync() {
            await SendOperationAsync(OpCompare);
        }

        public async System.Threading.Tasks.Task DeleteAsync() {
            await SendOperationAsync(OpDelete);
        }

        public async System.Threading.Tasks.Task ModifyAsync() {
            await SendOperationAsync(OpModify);
        }

        /// <summary>
        /// Renames baseDn in place. newSuperior is cleared so that no new parent is sent, and
        /// deleteOldRdn keeps whatever value the caller last set.
        /// </summary>
        public async System.Threading.Tasks.Task RenameAsync(string rdn) {
            newRdn = rdn;
            newSuperior = "";
            await SendOperationAsync(OpModifyRdn);
        }

        /// <summary>
        /// Moves baseDn under superior and keeps its first RDN. FormatRdn returns the text up to
        /// the first comma that is neither escaped nor quoted, so "CN=Smith\, J,OU=Staff,DC=x"
        /// gives "CN=Smith\, J". deleteOldRdn is forced to true. newSuperior is cleared even on
        /// failure, so a later RenameAsync does not carry a leftover parent.
        /// </summary>
        public async System.Threading.Tasks.Task MoveAsync(string superior) {
            newSuperior = superior;
            newRdn = FormatRdn(baseDn);
            deleteOldRdn = true;
            try {
                await SendOperationAsync(OpModifyRdn);
            } finally {
                newSuperior = "";
            }
        }

        /// <summary>
        /// A filter that does not both start with "(" and end with ")" is wrapped, so "cn=a"
        /// becomes "(cn=a)" while "(cn=a)" is kept as is. A null filter becomes "".
        /// </summary>
        public async System.Threading.Tasks.Task SearchAsync(string filter) {
            // Convert filter to RFC2254 standard format.
            if (filter == null) {
                searchFilter = "";
            } else if (! filter.StartsWith("(", System.StringComparison.Ordinal)
            || ! filter.EndsWith(")", System.StringComparison.Ordinal)) {
                searchFilter = "(" + filter + ")";
            } else {
                searchFilter = filter;
            }
            await SendOperationAsync(OpSearch);
        }

        public async System.Threading.Tasks.Task UnbindAsync() {
            await SendOperationAsync(OpUnbind);
        }

        /// <summary>
        /// Converts the dotted OID text with ToOidBytes and stores the value as given.
        /// WriteMessageAsync leaves the value field out when the value is null or empty.
        /// </summary>
        public async System.Threading.Tasks.Task ExtendedRequestAsync(string oid, byte[] value) {
            extendedOid = StringUtil.ToOidBytes(oid);
            extendedValue = value;
            await SendOperationAsync(OpExtended);
        }

        /// <summary>
        /// Wraps the configured group filter in parentheses when needed. It then runs a search
        /// tagged OpListGroups, so each entry raises a GroupList event.
        /// </summary>
        private async System.Threading.Tasks.Task ListGroupsAsync() {
            searchFilter = listGroupsFilter;
            if (! searchFilter.StartsWith("(", System.StringComparison.Ordinal)
            || ! searchFilter.EndsWith(")", System.StringComparison.Ordinal)) {
                searchFilter = "(" + searchFilter + ")";
            }
            await SendOperationAsync(OpListGroups);
        }

        /// <summary>
        /// Needs a nonzero timeout, because the results are collected by waiting. usersDn is looked
        /// up first when empty, and the method binds only if no connection was open. It then
        /// searches under usersDn and unbinds afterwards only in that case, so a session the caller
        /// opened stays open. baseDn stays set to usersDn after the call.
        /// </summary>
        public async System.Threading.Tasks.Task ListAllGroupsAsync() {
            if (GetTimeout() == 0) {
                throw new OAuthException(ErrorNonBlocking, "This operation cannot be performed in a non-blocking manner.");
            }
            bool mustConnect = ! IsConnected();
            await EnsureDirectoryPathsAsync(false, true);
            if (mustConnect) {
                await EnsureConnectedAsync();
            }
            try {
                SetBaseDn(usersDn);
                await ListGroupsAsync();
            } finally {
                if (mustConnect) {
                    await UnbindAsync();
                }
            }
        }

        /// <summary>
        /// Builds an AND of the member filter and a group test. For "Domain Users" the test is
        /// primaryGroupID=513. Otherwise it is memberOf equal to CN=&lt;group&gt;,&lt;baseDn&gt;,
        /// escaped first as a DN value and then as a filter value. For example, group "Sales, East"
        /// with baseDn "CN=Users,DC=x" gives (&amp;(objectclass=user)(memberOf=CN=Sales\5c,
        /// East,CN=Users,DC=x)).
        /// </summary>
        private async System.Threading.Tasks.Task ListGroupMembersAsync(string group) {
            // A member filter that already has outer parentheses is inserted as is. Otherwise the
            // else branch adds them, so both forms give a valid AND filter.
            if (listGroupMembersFilter.StartsWith("(", System.StringComparison.Ordinal) && listGroupMembersFilter.EndsWith(")", System.StringComparison.Ordinal)) {
                if (group.Equals("Domain Users")) {
                    searchFilter = "(&" + listGroupMembersFilter + "(primaryGroupID=513))";
                }
                else {
                    searchFilter = "(&" + listGroupMembersFilter + "(memberOf=" + EscapeFilterValue("CN=" + EscapeDnValue(group) + "," + baseDn) + "))";
                }
            }
            else {
                if (group.Equals("Domain Users")) {
                    searchFilter = "(&(" + listGroupMembersFilter + ")(primaryGroupID=513))";
                }
                else {
                    searchFilter = "(&(" + listGroupMembersFilter + ")(memberOf=" + EscapeFilterValue("CN=" + EscapeDnValue(group) + "," + baseDn) + "))";
                }
            }
            await SendOperationAsync(OpListUsers);
        }

        /// <summary>
        /// Same connect, search and unbind pattern as ListAllGroupsAsync, but it raises a UserList
        /// event for each member of the group.
        /// </summary>
        public async System.Threading.Tasks.Task ListGroupUsersAsync(string group) {
            if (GetTimeout() == 0) {
                throw new OAuthException(ErrorNonBlocking, "This operation cannot be performed in a non-blocking manner.");
            }
            bool mustConnect = ! IsConnected();
            await EnsureDirectoryPathsAsync(false, true);
            if (mustConnect) {
                await EnsureConnectedAsync();
            }
            try {
                SetBaseDn(usersDn);
                await ListGroupMembersAsync(group);
            } finally {
                if (mustConnect) {
                    await UnbindAsync();
                }
            }
        }

        /// <summary>
        /// Raises a GroupList event for each group of a user. It finds the user entry and collects
        /// its memberOf values, then searches each group DN to read name, description and
        /// distinguishedName. When primaryGroupID is 513, it also looks up the Domain Users group
        /// under the original baseDn. SearchResult events are suppressed throughout, and baseDn is
        /// restored in finally.
        /// </summary>
        private async System.Threading.Tasks.Task FetchUserGroupsAsync(string user) {
            fetchingUserGroups = true;
            string savedDn = baseDn;
            try {
                await SearchAsync("(&(objectClass=user)(distinguishedName=" + EscapeFilterValue("CN=" + EscapeDnValue(user) + "," + baseDn) + "))");
                await SendOperationAsync(OpSearch);
                FtpLogging.ObjectList groups = new FtpLogging.ObjectList();
                string primaryGroupId = await GetAttributeAsync("primaryGroupID");
                // The memberOf values after the first one come as attributes with empty names. The
                // loop collects them until the next named attribute and then stops scanning.
                for (int i = 0; i < attributes.Count; i ++) {
                    if (((LdapAttribute)attributes[i]).GetName().Equals("memberOf")) {
                        groups.Add(DecodeString(GetAttributeBytes((LdapAttribute)attributes[i], false)));
                        i ++;
                        while (i < attributes.Count && ((LdapAttribute)attributes[i]).GetName().Equals("")) {
                            groups.Add(DecodeString(GetAttributeBytes((LdapAttribute)attributes[i], false)));
                            i ++;
                        }
                        break;
                    }
                }

                for (int i = 0; i < groups.Count; i ++) {
                    // Cleared so that a group search returning no entry leaves GetAttributeAsync
                    // returning "" rather than the previous group's values.
                    attributes.Clear();
                    // The search base is the group's parent, the text after its first comma:
                    // "CN=Sales,OU=Groups,DC=x" gives "OU=Groups,DC=x". A DN with no comma gets
                    // IndexOf -1 + 1 = 0, so the whole string is used.
                    baseDn = StringUtil.SubstringFrom((string)groups[i], ((string)groups[i]).IndexOf(",", System.StringComparison.Ordinal) + 1);
                    searchFilter = "(&(objectclass=group)(distinguishedName=" + EscapeFilterValue(groups[i]?.ToString()) + "))";
                    await SendOperationAsync(OpSearch);
                    string groupName = await GetAttributeAsync("name");
                    string groupDescription = await GetAttributeAsync("description");
                    string groupDn = await GetAttributeAsync("distinguishedName");
                    NotifyGroupList(groupName, groupDescription, groupDn);
                }
                // get primary group
                if (primaryGroupId.Equals("513")) {
                    attributes.Clear(); //get rid of last search
                    baseDn = savedDn;
                    searchFilter = "(&(objectclass=group)(distinguishedName=" + EscapeFilterValue("CN=Domain Users," + baseDn) + "))";
                    await SendOperationAsync(OpSearch);
                    string groupName = await GetAttributeAsync("name");
                    // The Domain Users event is raised only when the search actually returned a
                    // name.
                    if (! StringUtil.IsBlank(groupName)) {
                        string groupDescription = await GetAttributeAsync("description");
                        string groupDn = await GetAttributeAsync("distinguishedName");
                        NotifyGroupList(groupName, groupDescription, groupDn);
                    }
                }
            } finally {
                fetchingUserGroups = false;
                baseDn = savedDn;
            }
        }

        /// <summary>
        /// Same connect, work and unbind pattern as the other list helpers, with
        /// FetchUserGroupsAsync running the searches under usersDn.
        /// </summary>
        public async System.Threading.Tasks.Task ListUserGroupsAsync(string user) {
            if (GetTimeout() == 0) {
                throw new OAuthException(ErrorNonBlocking, "This operation cannot be performed in a non-blocking manner.");
            }
            bool mustConnect = ! IsConnected();
            await EnsureDirectoryPathsAsync(false, true);
            if (mustConnect) {
                await EnsureConnectedAsync();
            }
            try {
                SetBaseDn(usersDn);
                await FetchUserGroupsAsync(user);
            } finally {
                if (mustConnect) {
                    await UnbindAsync();
                }
            }
        }

        /// <summary>
        /// Wraps the computer filter in parentheses when needed and runs a search tagged
        /// OpListComputers, so each entry raises a ComputerList event.
        /// </summary>
        private async System.Threading.Tasks.Task ListComputersAsync() {
            if (! listComputersFilter.StartsWith("(", System.StringComparison.Ordinal)
            || ! listComputersFilter.EndsWith(")", System.StringComparison.Ordinal)) {
                searchFilter = "(" + listComputersFilter + ")";
            } else {
                searchFilter = listComputersFilter;
            }
            await SendOperationAsync(OpListComputers);
        }

        /// <summary>
        /// Passes needUsers false so that computersDn, not usersDn, is looked up when empty. The
        /// search then runs under computersDn, and baseDn stays set to it afterwards.
        /// </summary>
        public async System.Threading.Tasks.Task ListAllComputersAsync() {
            if (GetTimeout() == 0) {
                throw new OAuthException(ErrorNonBlocking, "This operation cannot be performed in a non-blocking manner.");
            }
            bool mustConnect = ! IsConnected();
            await EnsureDirectoryPathsAsync(false, false);
            if (mustConnect) {
                await EnsureConnectedAsync();
            }
            try {
                SetBaseDn(computersDn);
                await ListComputersAsync();
            } finally {
                if (mustConnect) {
                    await UnbindAsync();
                }
            }
        }

        /// <summary>
        /// Targets CN=&lt;user&gt;,&lt;baseDn&gt; and replaces attributes with unicodePwd changes.
        /// Each value is the password in double quotes, encoded as UTF-16LE by Encoding.Unicode, so
        /// "abc" becomes the 10 bytes of "\"abc\"". With an old password the request deletes the
        /// old value and adds the new one; without one it sends a single replace. baseDn is
        /// restored in finally.
        /// </summary>
        private async System.Threading.Tasks.Task SetUserPasswordAsync(string user, string oldPassword, string newPassword) {
            string savedDn = baseDn;
            try {
                baseDn = "CN=" + EscapeDnValue(user) + "," + savedDn;
                attributes.Clear();
                if (! StringUtil.IsBlank(oldPassword)) {
                    LdapAttribute oldValue = new LdapAttribute("unicodePwd");
                    string quotedOld = "\"" + oldPassword + "\"";
                    oldValue.SetValue(System.Text.Encoding.Unicode.GetBytes(quotedOld));
                    oldValue.SetModOp(ModOpDelete);
                    attributes.Add(oldValue);
                }
                LdapAttribute newValue = new LdapAttribute("unicodePwd");
                string quotedNew = "\"" + newPassword + "\"";
                newValue.SetValue(System.Text.Encoding.Unicode.GetBytes(quotedNew));
                newValue.SetModOp(StringUtil.IsBlank(oldPassword) ? ModOpReplace : ModOpAdd);
                attributes.Add(newValue);
                await SendOperationAsync(OpSetPassword);
            } finally {
                baseDn = savedDn;
            }
        }

        /// <summary>
        /// Same connect and unbind pattern as the list helpers. It passes useSsl true, so a usersDn
        /// lookup runs over an SSL probe connection, and then sends the password modify under
        /// usersDn.
        /// </summary>
        public async System.Threading.Tasks.Task ChangePasswordAsync(string user, string oldPassword, string newPassword) {
            if (GetTimeout() == 0) {
                throw new OAuthException(ErrorNonBlocking, "This operation cannot be performed in a non-blocking manner.");
            }
            bool mustConnect = ! IsConnected();
            await EnsureDirectoryPathsAsync(true, true);
            if (mustConnect) {
                await EnsureConnectedAsync();
            }
            try {
                SetBaseDn(usersDn);
                await SetUserPasswordAsync(user, oldPassword, newPassword);
            } finally {
                if (mustConnect) {
                    await UnbindAsync();
                }
            }
        }

        public int GetProtocolVersion() {
            return protocolVersion;
        }

        /// <summary>
        /// Also switches the text codec: 3 or higher uses UTF-8, anything lower uses the ANSI
        /// codec, for both outgoing and incoming strings.
        /// </summary>
        public void SetProtocolVersion(int version) {
            protocolVersion = version;
        }

        /// <summary>
        /// Handles one configuration line. A setting line stores the value and the method returns
        /// "". A query returns the current value as text. Unrecognised names go to the base class.
        /// DomainController is answered only as a query on Windows, by locating a domain
        /// controller, and UseDefaultDC is handled only on Windows; in other cases both reach the
        /// base class.
        /// </summary>
        protected internal override async System.Threading.Tasks.Task<string> GetOptionAsync(ConfigLine line) {
            if (line.Matches("IgnoreUnidentifiedPackets")) {
                if (! line.IsQuery()) {
                    ignoreUnidentifiedPackets = line.GetBoolValue();
                } else {
                    return ignoreUnidentifiedPackets.ToString() ?? "";
                }
            } else if (line.Matches("RequestControls")) {
                if (! line.IsQuery()) {
                    ParseControls(line.GetValue(), requestControls, requestControlValues);
                } else {
                    return FormatControls(requestControls, requestControlValues);
                }
            } else if (line.Matches("ResponseControls")) {
                if (! line.IsQuery()) {
                    ParseControls(line.GetValue(), responseControls, responseControlValues);
                } else {
                    return FormatControls(responseControls, responseControlValues);
                }
            } else if (line.Matches("MaxAttributes")) {
                if (! line.IsQuery()) {
                    maxAttributes = line.GetIntValue();
                } else {
                    return maxAttributes.ToString() ?? "";
                }
            } else if (line.Matches("AuthMechanism") || line.Matches("AuthScheme")) {
                if (! line.IsQuery()) {
                    SetAuthMechanism(line.GetIntValue());
                } else {
                    int mechanism = GetAuthMechanism();
                    return mechanism.ToString() ?? "";
                }
            } else if (line.Matches("FriendlyGUID")) {
                if (! line.IsQuery()) {
                    SetFriendlyGuid(line.GetBoolValue());
                } else {
                    bool enabled = GetFriendlyGuid();
                    return enabled.ToString() ?? "";
                }
            } else if (line.Matches("FriendlySID")) {
                if (! line.IsQuery()) {
                    SetFriendlySid(line.GetBoolValue());
                } else {
                    bool enabled = GetFriendlySid();
                    return enabled.ToString() ?? "";
                }
            } else if (line.Matches("ListGroupsFilter")) {
                if (! line.IsQuery()) {
                    listGroupsFilter = line.GetRawValue();
                } else {
                    return listGroupsFilter;
                }
            } else if (line.Matches("ListGroupMembersFilter")) {
                if (! line.IsQuery()) {
                    listGroupMembersFilter = line.GetRawValue();
                } else {
                    return listGroupMembersFilter;
                }
            } else if (line.Matches("ListComputersFilter")) {
                if (! line.IsQuery()) {
                    listComputersFilter = line.GetRawValue();
                } else {
                    return listComputersFilter;
                }
            } else if (line.Matches("UsersDN")) {
                if (! line.IsQuery()) {
                    usersDn = line.GetValue();
                } else {
                    return usersDn;
                }
            } else if (line.Matches("ComputersDN")) {
                if (! line.IsQuery()) {
                    computersDn = line.GetValue();
                } else {
                    return computersDn;
                }
            } else if (Defaults.IsWindows() && line.Matches("DomainController") && line.IsQuery()) {
                return DomainLocator.FindDomainController(null);
            } else if (Defaults.IsWindows() && line.Matches("UseDefaultDC")) {
                if (! line.IsQuery()) {
                    useDefaultDc = line.GetBoolValue();
                } else {
                    return useDefaultDc.ToString() ?? "";
                }
            } else {
                return await base.GetOptionAsync(line);
            }
            return "";
        }

        /// <summary>
        /// After the base call, and only while online, feeds an empty chunk into SendBytesAsync so
        /// that complete messages still held in receiveBuffer are processed.
        /// </summary>
        public override async System.Threading.Tasks.Task DisconnectAsync(bool wait) {
            await base.DisconnectAsync(wait);
            if (IsOnline()) {
                await SendBytesAsync(Defaults.EmptyBytes, false);
            }
        }

        /// <summary>
        /// Same empty-chunk processing as DisconnectAsync, but run as a background task, because
        /// this override cannot await.
        /// </summary>
        public override void OnSslStateChanged(bool active) {
            base.OnSslStateChanged(active);
            if (IsOnline()) {
                FtpLogging.BackgroundTasks.Run(SendBytesAsync(Defaults.EmptyBytes, false));
            }
        }

        /// <summary>
        /// True when no operation is running, that is, when currentOperation is OpNone.
        /// </summary>
        public bool IsIdle() {
            return currentOperation == OpNone;
        }

        /// <summary>
        /// With UseDefaultDC set and no host given, it first sets the host to a located domain
        /// controller. When sslStartMode is 2, after the base preparation it sends a StartTLS
        /// extended request and reads until SendBytesAsync moves tlsState out of TlsStateStarting.
        /// A protocol error from sending, or a lost connection while reading, becomes "Explicit SSL
        /// Failed".
        /// </summary>
        internal override async System.Threading.Tasks.Task PrepareConnectionAsync() {
            if (useDefaultDc && string.IsNullOrEmpty(GetBindName())) {
                SetBindName(DomainLocator.FindDomainController(null));
            }
            await base.PrepareConnectionAsync();
            if (sslStartMode == 2) {
                extendedOid = StartTlsOid;
                extendedValue = Defaults.EmptyBytes;
                tlsState = TlsStateStarting;
                await DisconnectAsync(true);
                try {
                    await SendRequestAsync(OpExtended);
                }
                catch (OAuthException ex) {
                    if (ex.GetCode() == ErrorProtocol) { //protocol error from client
                        throw new OAuthException(ErrorProtocol, "Explicit SSL Failed. Protocol Error.");
                    }
                    throw ex;
                }
                while (tlsState == TlsStateStarting) { // wait until the TLS handshake has finished
                    // SendBytesAsync records a refused StartTLS as a pending error. tlsState is
                    // reset before the error is raised, so the instance is not left in
                    // TlsStateStarting.
                    if (pendingError != null) {
                        tlsState = TlsStateNone;
                        RaisePendingError();
                    }
                    if (! IsConnected()) {
                        throw new OAuthException(ErrorProtocol, "Explicit SSL Failed. Protocol Error.");
                    }
                    await ReadIncomingAsync();
                }
            }
        }

        internal override void ResetState() {
            base.ResetState();
            stateFlags = 0;
        }

        public int GetOperationState() {
            return currentOperation;
        }

        /// <summary>
        /// Public entry point for every operation code. OpNone only processes pending events.
        /// </summary>
        public async System.Threading.Tasks.Task SendOperationAsync(int operation) {
            await ExecuteOperationAsync(operation);
        }

        /// <summary>
        /// Opens a separate connection with this instance's host, port, timeout, password and
        /// baseDn, which serves as the bind DN. It reads the root DSE with a base-scope search of
        /// objectClass=* under an empty DN. usersDn and computersDn are built from
        /// defaultNamingContext, so "DC=corp,DC=local" gives "CN=Users,DC=corp,DC=local". The probe
        /// is unbound even when the search fails.
        /// </summary>
        private async System.Threading.Tasks.Task ProbeRootDseAsync(bool useSsl) {
            // we want to open a connection to get the defaultNamingContext
            LdapConnection probe = new LdapConnection(null, runtimeContext);
            probe.SetTimeout(GetTimeout());
            probe.SetBindName(this.GetBindName());
            probe.SetPort(GetPort());
            probe.SetBaseDn(GetBaseDn());
            probe.SetPassword(GetPassword());
            if (useSsl) {
                probe.SetSslEnabled(true);
                probe.SetSslNegotiation(true);
            }
            await probe.EnsureConnectedAsync();
            try {
                probe.SetBaseDn("");
                probe.SetScope(ScopeBase);
                await probe.SearchAsync("objectClass=*");
                usersDn = "CN=Users," + await probe.GetAttributeAsync("defaultNamingContext");
                computersDn = "CN=Computers," + await probe.GetAttributeAsync("defaultNamingContext");
            } finally {
                await probe.UnbindAsync();
            }
        }

        /// <summary>
        /// needUsers true checks usersDn and false checks computersDn. When the path being checked
        /// is empty, the root DSE is probed. If it is still empty afterwards, an exception asks for
        /// the matching configuration setting.
        /// </summary>
        private async System.Threading.Tasks.Task EnsureDirectoryPathsAsync(bool useSsl, bool needUsers) {
            if (usersDn.Length == 0 & needUsers) {
                await ProbeRootDseAsync(useSsl);
                if (usersDn.Length == 0) {
                    throw new OAuthException(-1, "Failed to find Users DN, please set the 'UsersDN' configuration setting.");
                }
            }
            if (computersDn.Length == 0 && ! needUsers) {
                await ProbeRootDseAsync(useSsl);
                if (computersDn.Length == 0) {
                    throw new OAuthException(-1, "Failed to find Computers DN, please set the 'ComputersDN' configuration setting.");
                }
            }
        }

        /// <summary>
        /// Works like MoveAsync but sets deleteOldRdn to false, so the entry's old RDN value is
        /// kept. newSuperior is cleared afterwards even on failure.
        /// </summary>
        private async System.Threading.Tasks.Task SetRdnAsync(string superior) {
            newSuperior = superior;
            newRdn = FormatRdn(baseDn);
            deleteOldRdn = false;
            try {
                await SendOperationAsync(OpModifyRdn);
            } finally {
                newSuperior = "";
            }
        }

        /// <summary>
        /// Runs one operation. OpNone only pumps events, and any other code throws ErrorBusy while
        /// one is in progress. It resets base state, and the timer is reset before the work when
        /// blockingTimeout is 0 and after it otherwise. matchedDn, resultDescription, resultCode
        /// and the page cookie are cleared, so they reflect only this operation and each search
        /// starts at its first page.
        /// </summary>
        private async System.Threading.Tasks.Task ExecuteOperationAsync(int operation) {
            if (operation == OpNone) {
                await DoEventsAsync();
                return;
            }
            if (currentOperation != OpNone) {
                throw new OAuthException(ErrorBusy, "Busy performing current action.");
            }
            ResetState();
            if (blockingTimeout == 0L) {
                ResetTimer();
            }
            // A non-bind operation on a closed connection first runs a full bind through a nested
            // call. That call sets and clears currentOperation itself before the outer operation
            // claims it.
            if (! IsConnected() && operation != OpBind && operation != OpUnbind) {
                await ExecuteOperationAsync(OpBind);
            }
            currentOperation = operation;
            matchedDn = "";
            resultDescription = "";
            resultCode = 0;
            pageCookie = Defaults.EmptyBytes;
            try {
                switch (operation) {
                // Prepares the connection if it is not connected. saslToken is cleared so that the
                // first SASL step starts a new context. The loop computes a token and sends a bind
                // for as long as the server answers saslBindInProgress and the connection stays
                // open. The finally call passes the online state seen at the start.
                case OpBind: {
                    bool wasOnline = IsOnline();
                    try {
                        if (! IsConnected()) {
                            await PrepareConnectionAsync();
                        }
                        await DisconnectAsync(true);
                        saslToken = null; // security context should be fresh.
                        do {
                            await SaslBindAsync();
                            await SendRequestAsync(operation);
                        } while (IsConnected() && resultCode == ResultSaslBindInProgress);
                    } finally {
                        await DisconnectAsync(wasOnline);
                    }
                    break;
                }
                // Sends an unbind and closes the connection, but only when connected.
                // WriteMessageAsync never waits for a reply to an unbind.
                case OpUnbind:
                    if (IsConnected()) {
                        await SendRequestAsync(operation);
                        await CloseConnectionAsync(false);
                    }
                    break;
                case OpSearch:
                case OpModify:
                case OpModifyRdn:
                case OpAdd:
                case OpDelete:
                case OpCompare:
                case OpAbandon:
                case OpExtended:
                    await SendRequestAsync(operation);
                    break;
                // The three list codes go on the wire as ordinary searches. currentOperation still
                // holds the list code, which is how SendBytesAsync chooses the event to raise for
                // each entry.
                case OpListGroups:
                case OpListUsers:
                case OpListComputers:
                    await SendRequestAsync(OpSearch);
                    break;
                // Sent as a modify. The unicodePwd changes were placed in attributes by
                // SetUserPasswordAsync.
                case OpSetPassword:
                    await SendRequestAsync(OpModify);
                    break;
                }
            }
            finally {
                // A pending error recorded while receiving is raised here. For code 201 the
                // connection is aborted first, and errors from the abort are ignored. The inner
                // finally puts currentOperation back to OpNone even when RaisePendingError throws.
                try {
                    if (pendingError != null) {
                        if (pendingError.GetCode() == 201) {
                            try {
                                await AbortAsync(false, true);
                            }
                            catch (OAuthException) {}
                        }
                        RaisePendingError();
                    }
                }
                finally {
                    currentOperation = OpNone;
                    if (blockingTimeout != 0L) {
                        ResetTimer();
                    }
                }
            }
        }

        /// <summary>
        /// Computes the next outgoing token into saslToken from the current one, which is passed on
        /// base64-encoded as the challenge. DIGEST-MD5 starts a new session on the first step,
        /// using baseDn as the user and "u:"+baseDn as the authorization ID, and continues that
        /// session on later steps. Responses are base64 text decoded into saslToken. A null
        /// response, as for simple bind or EXTERNAL, leaves saslToken null.
        /// </summary>
        private async System.Threading.Tasks.Task SaslBindAsync() {
            string challenge = StringUtil.EncodeBase64(saslToken == null ? Defaults.EmptyBytes : saslToken);
            string authorizationId = "u:" + GetBaseDn();
            string response = null;
            switch (GetAuthMechanism()) {
            case AuthDigest:
                if (saslToken == null) {
                    digestSession = new DigestMd5Sasl();
                    digestSession.SetMode(1);
                    digestSession.SetChallenge(challenge);
                    response = digestSession.CreateResponse(GetBaseDn(), GetPassword(), authorizationId);
                } else {
                    digestSession.SetChallenge(challenge);
                    response = digestSession.CreateNextResponse();
                }
                break;
            case AuthNtlm:
            case AuthKerberos:
            case AuthSpnegoMechanism:
                // Only AuthNtlm selects "NTLM". AuthKerberos and AuthSpnegoMechanism both pass
                // "Kerberos". The service principal defaults to "LDAP/" plus the remote host when
                // none is set.
                string mechanism = GetAuthMechanism() == AuthNtlm ? "NTLM" : "Kerberos";
                string spn = GetServicePrincipalName();
                if (spn == null || spn.Length == 0) {
                    spn = "LDAP/" + GetRemoteHost();
                }
                // With domain lookup enabled, Kerberos goes through KerberosClient2. The user
                // becomes baseDn@Domain when the Domain setting is not blank, and the credential
                // name falls back to the remote host.
                if (StringUtil.EqualsIgnoreCase(mechanism, "Kerberos") && IsDomainLookupEnabled()) {
                    string domain = await GetConfigValueAsync("Domain");
                    string user = StringUtil.IsBlank(domain) ? GetBaseDn() : GetBaseDn() + "@" + domain;
                    kerberos.SetEnabled(true);
                    kerberos.SetUser(user);
                    kerberos.SetPassword(GetPassword());
                    kerberos.SetServicePrincipal(spn);
                    if (StringUtil.IsBlank(kerberos.GetCredentialName())) {
                        kerberos.SetCredentialName(GetRemoteHost());
                    }
                    await kerberos.AuthenticateAsync();
                    response = StringUtil.GetString(kerberos.GetToken());
                } else {
                    response = CreateSspiToken(mechanism, GetBaseDn(), GetPassword(), spn, challenge);
                }
                break;
            }
            if (response != null) {
                saslToken = StringUtil.DecodeBase64(StringUtil.ToBytes(response));
            } else {
                saslToken = null;
            }
        }

        /// <summary>
        /// Creates a PendingRequest for the ID about to be written only when blockingTimeout is
        /// nonzero. With null, WriteMessageAsync returns right after sending, and replies are
        /// handled as they arrive.
        /// </summary>
        private async System.Threading.Tasks.Task SendRequestAsync(int operation) {
            pendingRequest = blockingTimeout != 0L ? new PendingRequest(nextMessageId) : null;
            await WriteMessageAsync(operation, pendingRequest);
        }

        /// <summary>
        /// Builds one LDAP message from the message ID, the operation body and any controls, and
        /// sends it. It then raises an outgoing Trail event with a text summary and a hex dump, and
        /// waits when a request object is given.
        /// </summary>
        private async System.Threading.Tasks.Task WriteMessageAsync(int operation, PendingRequest request) {
            BodyBuilder trace = new BodyBuilder();
            // Cleared before sending so that responseControls afterwards hold only the controls on
            // replies to this request.
            responseControls.SetCount(0);
            responseControlValues.SetCount(0);
            AsnNode message = new AsnNode();
            AsnNode body = new AsnNode();
            AsnNode list = new AsnNode();
            // Post-increment: the message carries the current ID, and the trace calls below use
            // nextMessageId - 1 to print that same ID.
            message.AddInteger(nextMessageId++);
            switch (operation) {
            case OpBind:
                AppendOperation("bindRequest", nextMessageId - 1, trace);
                AppendTrace(null, baseDn, trace);
                body.AddInteger(protocolVersion);
                body.AddOctets(EncodeString(baseDn));
                // Simple bind sends the password as a tagged octet string. Every other mechanism
                // sends a SASL credentials node with the mechanism name and, when saslToken is not
                // null, the token.
                if (GetAuthMechanism() == AuthSimple) {
                    AppendTrace("simple", null, trace);
                    body.AddTaggedOctets(EncodeString(bindPassword), ContextTag0);
                } else {
                    AsnNode credentials = new AsnNode();
                    string mechanism = null;
                    switch (GetAuthMechanism()) {
                    case AuthDigest:
                        mechanism = "DIGEST-MD5";
                        AppendTrace("sasl DIGEST-MD5", null, trace);
                        break;
                    case AuthNtlm:
                    case AuthKerberos:
                    case AuthSpnegoMechanism:
                        mechanism = "GSS-SPNEGO";
                        AppendTrace("sasl GSS-SPNEGO", null, trace);
                        break;
                    // EXTERNAL always sends an empty token, so its credentials contain the
                    // mechanism name followed by an empty octet string.
                    case AuthExternalMechanism:
                        mechanism = "EXTERNAL";
                        saslToken = Defaults.EmptyBytes;
                        AppendTrace("sasl EXTERNAL", null, trace);
                        break;
                    }
                    credentials.AddOctets(EncodeString(mechanism));
                    if (saslToken != null) {
                        credentials.AddOctets(saslToken);
                        AppendTrace("saslToken", DecodeSaslText(saslToken), trace);
                    }
                    body.AddTaggedConstructed(credentials.ToArray(), SaslCredentialsTag);
                }
                body.SetTag(TagBindRequest);
                break;
            case OpUnbind:
                AppendOperation("unbindRequest", nextMessageId - 1, trace);
                body.SetNullTag(TagUnbindRequest);
                break;
            case OpSearch:
                AppendOperation("searchRequest", nextMessageId - 1, trace);
                AppendTrace(null, baseDn, trace);
                body.AddOctets(EncodeString(baseDn));
                body.AddEnumerated(scope);
                body.AddEnumerated(dereference);
                body.AddInteger(sizeLimit);
                body.AddInteger(timeLimit);
                // The typesOnly flag is the inverse of returnValues, so returnValues false asks
                // the server for attribute names only.
                body.AddBoolean(! returnValues);
                // The filter text is encoded with the current codec and handed to
                // SearchFilterEncoder, which produces the filter node. A malformed filter fails
                // here, before anything is sent.
                SearchFilterEncoder filter = new SearchFilterEncoder(EncodeString(searchFilter), 0);
                body.AddNode(filter.Encode());
                AppendTrace("filter", searchFilter, trace);
                // A follow-up page request uses the names saved when the first page was sent.
                // Without paging, the names of every current attribute are requested, including
                // any empty names, and a nonzero pageSize saves them for later pages.
                if (pagedListing) {
                    AppendTrace("size", pageSize.ToString() ?? "", trace);
                    AppendTrace("pageCookie", DecodeSaslText(pageCookie), trace);
                    for (int i = 0; i < pagedAttributeNames.Count; i++) {
                        list.AddOctets(EncodeString((string)pagedAttributeNames[i]));
                    }
                } else {
                    for (int i = 0; i < GetAttributeCount(); i++) {
                        list.AddOctets(EncodeString(GetAttributeAt(i).GetName()));
                    }
                    if (pageSize > 0) {
                        AppendTrace("size", pageSize.ToString() ?? "", trace);
                        pagedAttributeNames.Clear();
                        for (int i = 0; i < GetAttributeCount(); i++) {
                            pagedAttributeNames.Add(GetAttributeAt(i).GetName());
                        }
                    }
                }
                list.EndSequence();
                body.AddNode(list);
                body.SetTag(TagSearchRequest);
                break;
            case OpModify:
                AppendOperation("modifyRequest", nextMessageId - 1, trace);
                AppendTrace(null, baseDn, trace);
                body.AddOctets(EncodeString(baseDn));
                body.AddNode(BuildAttributeList(true));
                body.SetTag(TagModifyRequest);
                break;
            case OpModifyRdn:
                AppendOperation("modifyRDNRequest", nextMessageId - 1, trace);
                AppendTrace(null, baseDn, trace);
                AppendTrace("newRDN", newRdn, trace);
                body.AddOctets(EncodeString(baseDn));
                body.AddOctets(EncodeString(newRdn));
                body.AddBoolean(deleteOldRdn);
                // The new parent is written only when newSuperior is not empty. An empty
                // newSuperior keeps the entry under its current parent.
                if (newSuperior.Length != 0) {
                    body.AddTaggedOctets(EncodeString(newSuperior), ContextTag0);
                }
                body.SetTag(TagModifyDnRequest);
                break;
            case OpAdd:
                AppendOperation("addRequest", nextMessageId - 1, trace);
                AppendTrace(null, baseDn, trace);
                body.AddOctets(EncodeString(baseDn));
                body.AddNode(BuildAttributeList(false));
                body.SetTag(TagAddRequest);
                break;
            case OpDelete:
                AppendOperation("delRequest", nextMessageId - 1, trace);
                AppendTrace(null, baseDn, trace);
                // A delete body is the DN itself as a tagged octet string, with no inner sequence.
                body.AddTaggedOctets(EncodeString(baseDn), TagDelRequest);
                break;
            case OpCompare:
                AppendOperation("compareDNRequest", nextMessageId - 1, trace);
                AppendTrace(null, baseDn, trace);
                // Compares the first attribute's name with its raw value. An empty attributes list
                // makes GetAttributeAt throw error 202 before anything is sent.
                list.AddOctets(EncodeString(GetAttributeAt(0).GetName()));
                list.AddOctets(GetAttributeBytes(GetAttributeAt(0), true));
                list.EndSequence();
                body.AddOctets(EncodeString(baseDn));
                body.AddNode(list);
                body.SetTag(TagCompareRequest);
                break;
            case OpAbandon:
                AppendOperation("abandonRequest", nextMessageId - 1, trace);
                AppendTrace("abandonMessageId", abandonMessageId.ToString() ?? "", trace);
                body.AddTaggedInteger(abandonMessageId, TagAbandonRequest);
                break;
            case OpExtended:
                AppendOperation("extendedReq", nextMessageId - 1, trace);
                body.SetTag(TagExtendedRequest);
                body.AddTaggedOctets(extendedOid, ContextTag0);
                if (extendedValue != null && extendedValue.Length != 0) {
                    body.AddTaggedOctets(extendedValue, ContextTag1);
                }
                break;
            }
            message.AddNode(body);
            AsnNode controls = null;
            // The paging and sort controls are sent only with searches, and only when at least one
            // of them has been built.
            if (operation == OpSearch) {
                if (pagingControl.GetTag() != 0 || sortControl.GetTag() != 0) {
                    controls = new AsnNode();
                    controls.AddNode(pagingControl);
                    controls.AddNode(sortControl);
                }
            }
            // Request controls go on every outgoing message with criticality false. The value
            // field is left out when the stored value is empty.
            if (requestControls.Count > 0) {
                if (controls == null) {
                    controls = new AsnNode();
                }
                for (int i = 0; i < requestControls.Count; i++) {
                    AsnNode control = new AsnNode();
                    control.AddOctets((byte[])requestControls[i]);
                    control.AddBoolean(false);
                    byte[] value = (byte[])requestControlValues[i];
                    if (value.Length != 0) {
                        control.AddOctets(value);
                    }
                    control.EndSequence();
                    controls.AddNode(control);
                }
            }
            if (controls != null) {
                controls.SetTag(TagControls);
                message.AddNode(controls);
            }
            message.EndSequence();
            byte[] packet = message.ToArray();
            await SendDataAsync(packet);
            // Masking happens after sending, so the server gets the real password and only the
            // Trail event shows asterisks.
            if (MaskSensitiveData() && operation == OpBind && GetAuthMechanism() == AuthSimple) {
                packet = MaskPassword(packet);
            }
            NotifyTrail(0, trace.GetText(), FormatHex(packet));
            // Reads until SendBytesAsync marks the request done. An unbind never waits. A dropped
            // connection throws ErrorProtocol instead of looping forever.
            if (operation != OpUnbind && request != null) {
                while (! request.IsDone()) {
                    if (! IsConnected()) {
                        throw new OAuthException(ErrorProtocol, "Protocol error.");
                    }
                    await ReadIncomingAsync();
                }
            }
        }

        /// <summary>
        /// Walks the BER bind message. It reads the outer sequence header, skips the message ID,
        /// checks the bind tag, skips the version and the name, then reads the password header and
        /// overwrites its content bytes in place with 42 ('*'). Any parsing failure returns the
        /// packet unchanged. A two-byte password becomes "**".
        /// </summary>
        private byte[] MaskPassword(byte[] packet) { // Replaces the simple bind password with '*'.
            try {
                AsnReader reader = new AsnReader(packet);
                reader.ReadTag(); reader.ReadLength(); reader.SkipElement();
                reader.ExpectTag(TagBindRequest);
                reader.SkipElement(); reader.SkipElement();
                reader.ReadHeader();
                long length = reader.GetLength();
                byte[] consumed = reader.GetConsumed();
                for (int i = 0; i < length; i++) {
                    packet[consumed.Length + i] = 42;
                }
            }
            catch (System.Exception) {}
            return packet;
        }

        /// <summary>
        /// Produces a hex dump of 16 bytes per line. Each line holds the offset in hex, the byte
        /// values, and a text column where bytes 32 to 126 are shown as characters and all others
        /// as '.'.
        /// </summary>
        private string FormatHex(byte[] data) {
            FtpLogging.TextBuilder output = new FtpLogging.TextBuilder();
            FtpLogging.TextBuilder text = new FtpLogging.TextBuilder();
            int length = data.Length;
            // Rounds the length up to a multiple of 16: 20 bytes gives 32, so the second line
            // shows 4 bytes and 12 blank columns.
            int padded = length % 16 == 0 ? length : length + (16 - length % 16);
            int offset = 0;
            while (offset < padded) {
                if (offset > 0) {
                    output.Append(lineBreak);
                }
                output.Append(StringUtil.ToHex(offset, 4, true));
                output.Append("  ");
                text.SetLength(0);
                int column = 0;
                while (column < 16) {
                    char shown;
                    if (offset < length) {
                        output.Append(StringUtil.ToHex(data[offset], 1, true));
                        int code;
                        if (data[offset] >= 32 && data[offset] <= 126) {
                            code = data[offset];
                        } else {
                            code = 46;
                        }
                        shown = (char)code;
                    } else {
                        output.Append("  ");
                        shown = ' ';
                    }
                    output.AppendChar(' ');
                    text.AppendChar(shown);
                    column++;
                    offset++;
                }
                output.Append("  ").Append(text.ToText());
            }
            return output.ToText();
        }

        /// <summary>
        /// Turns a result code into a name for the trace, such as "invalidCredentials(49)". Codes
        /// not listed give "unknown(n)".
        /// </summary>
        private string DescribeResultCode(int code) { // To decode ErrorCode.
            switch (code) {
            case 0:
                return "success(" + code.ToString() + ")";
            case 1:
                return "operationsError(" + code.ToString() + ")";
            case 2:
                return "protocolError(" + code.ToString() + ")";
            case 3:
                return "timeLimitExceeded(" + code.ToString() + ")";
            case 4:
                return "sizeLimitExceeded(" + code.ToString() + ")";
            case 5:
                return "compareFalse(" + code.ToString() + ")";
            case 6:
                return "compareTrue(" + code.ToString() + ")";
            case 7:
                return "authMethodNotSupported(" + code.ToString() + ")";
            case 8:
                return "strongerAuthRequired(" + code.ToString() + ")";
            case 10:
                return "referral(" + code.ToString() + ")";
            case 11:
                return "adminLimitExceeded(" + code.ToString() + ")";
            case 12:
                return "unavailableCriticalExtension(" + code.ToString() + ")";
            case 13:
                return "confidentialityRequired(" + code.ToString() + ")";
            case 14:
                return "saslBindInProgress(" + code.ToString() + ")";
            case 16:
                return "noSuchAttribute(" + code.ToString() + ")";
            case 17:
                return "undefinedAttributeType(" + code.ToString() + ")";
            case 18:
                return "inappropriateMatching(" + code.ToString() + ")";
            case 19:
                return "constraintViolation(" + code.ToString() + ")";
            case 20:
                return "attributeOrValueExists(" + code.ToString() + ")";
            case 21:
                return "invalidAttributeSyntax(" + code.ToString() + ")";
            case 32:
                return "noSuchObject(" + code.ToString() + ")";
            case 33:
                return "aliasProblem(" + code.ToString() + ")";
            case 34:
                return "invalidDNSyntax(" + code.ToString() + ")";
            case 36:
                return "aliasDereferencingProblem(" + code.ToString() + ")";
            case 48:
                return "inappropriateAuthentication(" + code.ToString() + ")";
            case 49:
                return "invalidCredentials(" + code.ToString() + ")";
            case 50:
                return "insufficientAccessRights(" + code.ToString() + ")";
            case 51:
                return "busy(" + code.ToString() + ")";
            case 52:
                return "unavailable(" + code.ToString() + ")";
            case 53:
                return "unwillingToPerform(" + code.ToString() + ")";
            case 54:
                return "loopDetect(" + code.ToString() + ")";
            case 64:
                return "namingViolation(" + code.ToString() + ")";
            case 65:
                return "objectClassViolation(" + code.ToString() + ")";
            case 66:
                return "notAllowedOnNonLeaf(" + code.ToString() + ")";
            case 67:
                return "notAllowedOnRDN(" + code.ToString() + ")";
            case 68:
                return "entryAlreadyExists(" + code.ToString() + ")";
            case 69:
                return "objectClassModsProhibited(" + code.ToString() + ")";
            case 71:
                return "affectsMultipleDSAs(" + code.ToString() + ")";
            case 80:
                return "other(" + code.ToString() + ")";
            default:
                return "unknown(" + code.ToString() + ")";
            }
        }

        /// <summary>
        /// Turns binary data, such as SASL tokens and page cookies, into printable text for the
        /// trace through BerWriter transcoding.
        /// </summary>
        private string DecodeSaslText(byte[] data) {
            BerWriter writer = new BerWriter(null, new object());
            writer.SetDecoded(data);
            writer.SetFormat(8);
            writer.Transcode(2);
            return StringUtil.GetString(writer.GetEncoded());
        }

        /// <summary>
        /// Starts a trace line with the operation name and the message ID in parentheses.
        /// </summary>
        private void AppendOperation(string name, int messageId, BodyBuilder trace) { // To build debugData
            trace.Append(name + "(" + messageId.ToString() + ")"); // does not need to be quoted;
        }

        /// <summary>
        /// Appends one trace item. Name and value give  name="value". Only a value gives  "value",
        /// only a name gives  name, and neither adds nothing. For example, ("filter", "(cn=a)")
        /// gives  filter="(cn=a)".
        /// </summary>
        private void AppendTrace(string name, string value, BodyBuilder trace) { // debugData adder
            if (StringUtil.IsBlank(name) && StringUtil.IsBlank(value)) {
                return; // skip it!
            } else if (StringUtil.IsBlank(name) && ! StringUtil.IsBlank(value)) {
                trace.Append(" \"" + value + "\"");
            } else if (! StringUtil.IsBlank(name) && StringUtil.IsBlank(value)) {
                trace.Append(" " + name);
            } else {
                trace.Append(" " + name + "=\"" + value + "\"");
            }
        }

        /// <summary>
        /// Groups the attributes list into LDAP attribute entries. A named item opens a new entry,
        /// and unnamed items add values to it. For example, [mail=a, ""=b, cn=c] gives mail {a, b}
        /// and cn {c}. For a modify, each entry is wrapped with its modOp, which is taken from the
        /// named item.
        /// </summary>
        private AsnNode BuildAttributeList(bool modifications) { // to make mods/attrs
            AsnNode result = new AsnNode();
            AsnNode entry = null;
            AsnNode change;
            AsnNode values = null;
            int modOp = -1;
            // Runs one step past the end, so the last open entry is closed and added when i equals
            // the count.
            for (int i = 0; i <= GetAttributeCount(); i++) {
                if (i == GetAttributeCount() || GetAttributeAt(i).GetName().Length > 0) { // starting new att/modtype section
                    if (values != null) { // finishing old att/mod section
                        values.MakeSet();
                        entry.AddNode(values);
                        entry.EndSequence();
                        if (modOp != -1) {
                            change = new AsnNode();
                            change.AddTaggedInteger(modOp, TagEnumerated);
                            change.AddNode(entry);
                            change.EndSequence();
                            result.AddNode(change);
                        } else {
                            result.AddNode(entry);
                        }
                    }
                    entry = new AsnNode();
                    values = new AsnNode();
                    if (i < GetAttributeCount()) { // prevents out-of-bounds exception
                        entry.AddOctets(EncodeString(GetAttributeAt(i).GetName()));
                        modOp = modifications ? GetAttributeAt(i).GetModOp() : -1; // only for mods
                    }
                }
                if (i < GetAttributeCount()) {
                    byte[] value = GetAttributeBytes(GetAttributeAt(i), true);
                    //add support empty mod-value values (OpenLDAP ppolicy.schema specifies that password values can be [])
                    if (currentOperation != OpModify || modOp != ModOpDelete || (value != null && value.Length != 0)) {
                        values.AddOctets(value);
                    }
                }
            }
            result.EndSequence();
            return result;
        }

        /// <summary>
        /// Puts a backslash before , + " \ &lt; &gt; ; =, before '#' at the start, and before a
        /// space at the start or end. NUL becomes \00. For example, "#a b " gives "\#a b\ ", and
        /// null gives "".
        /// </summary>
        private static string EscapeDnValue(string value) { // RFC 4514 attribute value escaping
            if (value == null) {
                return "";
            }
            System.Text.StringBuilder result = new System.Text.StringBuilder();
            for (int i = 0; i < value.Length; i++) {
                char c = value[i];
                if (c == ',' || c == '+' || c == '"' || c == '\\' || c == '<' || c == '>' || c == ';' || c == '='
                || (c == '#' && i == 0) || (c == ' ' && (i == 0 || i == value.Length - 1))) {
                    result.Append('\\').Append(c);
                } else if (c == '\0') {
                    result.Append("\\00");
                } else {
                    result.Append(c);
                }
            }
            return result.ToString();
        }

        /// <summary>
        /// Replaces * ( ) \ and NUL with their \xx hex forms, so "a*(b)" becomes "a\2a\28b\29".
        /// Null gives "".
        /// </summary>
        private static string EscapeFilterValue(string value) { // RFC 4515 assertion value escaping
            if (value == null) {
                return "";
            }
            System.Text.StringBuilder result = new System.Text.StringBuilder();
            foreach (char c in value) {
                switch (c) {
                case '*': result.Append("\\2a"); break;
                case '(': result.Append("\\28"); break;
                case ')': result.Append("\\29"); break;
                case '\\': result.Append("\\5c"); break;
                case '\0': result.Append("\\00"); break;
                default: result.Append(c); break;
                }
            }
            return result.ToString();
        }

        /// <summary>
        /// Returns the first RDN of a DN: the text up to the first comma that is neither quoted nor
        /// backslash-escaped. "CN=\"a,b\",DC=x" gives "CN=\"a,b\"". A DN with no such comma is
        /// returned whole.
        /// </summary>
        private string FormatRdn(string distinguishedName) { // to format RDNs with escaped backslashes
            string result = "";
            bool inName = true;
            bool inQuotes = false;
            for (int i = 0; i < distinguishedName.Length; i++) {
                char c = distinguishedName[i];
                if (inName) {
                    if (c == '=') {
                        inName = false;
                    }
                    result += c.ToString();
                } else if (inQuotes) {
                    if (c == '"') {
                        inQuotes = false;
                    }
                    result += c.ToString();
                } else if (c == '"') {
                    inQuotes = true;
                    result += c.ToString();
                } else {
                    if (c == ',') {
                        inName = true;
                        break;
                    }
                    // A backslash copies the next character as well, so an escaped comma does not
                    // end the RDN. A trailing backslash is copied on its own.
                    if (c == '\\' && i + 1 < distinguishedName.Length) {
                        result += "\\";
                        i ++;
                        result += distinguishedName[i].ToString();
                    } else {
                        result += c.ToString();
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Replaces attributes with the contents of one entry. Each attribute adds a named item
        /// holding its first value, or an empty value when it has none, plus one unnamed item for
        /// each further value. With maxAttributes 2, cn {a} and mail {b, c} give [cn=a, mail=b] and
        /// drop c. Reading continues to the end of the entry either way.
        /// </summary>
        private void ParseSearchEntry(AsnNode entry) { // To decode a searchRes message.
            attributes = new FtpLogging.ObjectList();
            AsnNode attribute, values;
            int index = 0;
            for (; ; ) {
                attribute = entry.FindNode(index, 447);
                if (attribute == null) {
                    break;
                }
                values = attribute.GetNode(1);
                byte[] first = Defaults.EmptyBytes;
                try {
                    first = values.GetOctets(0);
                }
                catch (OAuthException) {}
                if (maxAttributes == -1 || attributes.Count < maxAttributes) {
                    attributes.Add(new LdapAttribute(this, DecodeString(attribute.GetOctets(0)), first, 0));
                }
                // Value 0 was already stored with the named item, so the extra values start at
                // index 1.
                int valueIndex = 1;
                for (; ; ) {
                    byte[] value = values.FindOctets(valueIndex++, 447);
                    if (value == null) {
                        break;
                    }
                    if (maxAttributes != -1) {
                        if (attributes.Count >= maxAttributes) {
                            continue;
                        }
                    }
                    attributes.Add(new LdapAttribute(this, "", value, 0));
                }
                index ++;
            }
        }

        /// <summary>
        /// Throws error 202 for an index outside the current list. This also covers an empty list.
        /// </summary>
        public LdapAttribute GetAttributeAt(int index) {
            ValidateAttributeIndex(index);
            return (LdapAttribute)attributes[index];
        }

        internal void ValidateAttributeIndex(int index) {
            if (index < 0 || index >= attributes.Count) {
                throw new OAuthException(202, "Invalid LDAPAttributeIndex.");
            }
        }

        public FtpLogging.ObjectList GetAttributeList() {
            return attributes;
        }

        public int GetAttributeCount() {
            return attributes.Count;
        }

        /// <summary>
        /// Throws error 202 for a negative count. Any other count is passed to ObjectList.SetCount.
        /// </summary>
        private void SetAttributeCount(int count) {
            if (count < 0) {
                throw new OAuthException(202, "Invalid LDAPAttributeCount.");
            }
            attributes.SetCount(count);
        }

        /// <summary>
        /// Makes this connection the attribute's owner before adding it to the list used by add,
        /// modify and compare.
        /// </summary>
        public void AddAttribute(LdapAttribute attribute) {
            attribute.SetOwner(this);
            attributes.Add(attribute);
        }

        public void RemoveAttributeAt(int index) {
            attributes.RemoveAt(index);
        }

        public LdapReference GetReferenceAt(int index) {
            ValidateReferenceIndex(index);
            return (LdapReference)references[index];
        }

        /// <summary>
        /// Throws error 202 for an index outside the list, and fills a null slot with an empty
        /// LdapReference, so GetReferenceAt never returns null.
        /// </summary>
        internal void ValidateReferenceIndex(int index) {
            if (index < 0 || index >= references.Count) {
                throw new OAuthException(202, "Invalid LDAPReferenceIndex.");
            }
            if (references[index] == null) {
                references.SetAt(new LdapReference(), index);
            }
        }

        public FtpLogging.ObjectList GetReferenceList() {
            return references;
        }

        public int GetReferenceCount() {
            return references.Count;
        }

        public string GetBaseDn() {
            return baseDn;
        }

        public void SetBaseDn(string value) {
            baseDn = value != null ? value : "";
        }

        public bool GetDeleteOldRdn() {
            return deleteOldRdn;
        }

        public void SetDeleteOldRdn(bool value) {
            deleteOldRdn = value;
        }

        /// <summary>
        /// Returns the ID the next message will carry, not the ID of the last message sent.
        /// </summary>
        public int GetMessageId() {
            return nextMessageId;
        }

        public void SetMessageId(int value) {
            nextMessageId = value;
        }

        public string GetNewRdn() {
            return newRdn;
        }

        public void SetNewRdn(string value) {
            newRdn = value != null ? value : "";
        }

        public string GetPassword() {
            return bindPassword;
        }

        public void SetPassword(string value) {
            bindPassword = value != null ? value : "";
        }

        public void SetDomainLookup(bool value) {
            useDomainLookup = value;
        }

        public bool IsDomainLookupEnabled() {
            return useDomainLookup;
        }

        public void SetCredentialName(string value) {
            kerberos.SetCredentialName(value);
        }

        public string GetCredentialName() {
            return kerberos.GetCredentialName();
        }

        public void SetCredentialLifetime(int value) {
            kerberos.SetCredentialLifetime(value);
        }

        public int GetCredentialLifetime() {
            return kerberos.GetCredentialLifetime();
        }

        public void SetCredentialDelegation(bool value) {
            kerberos.SetDelegation(value);
        }

        public bool IsCredentialDelegated() {
            return kerberos.IsDelegated();
        }

        /// <summary>
        /// Values other than 6 and 7 must lie between 0 and 3, otherwise they become AuthSimple.
        /// For example, 5 and -1 both become 0, while 6 is kept.
        /// </summary>
        public override void SetAuthMechanism(int mechanism) {
            if (mechanism != AuthSpnegoMechanism && mechanism != AuthExternalMechanism) {
                if (mechanism < 0 || mechanism >= 4) {
                    mechanism = AuthSimple;
                }
            }
            base.SetAuthMechanism(mechanism);
        }

        /// <summary>
        /// Reports UTF-8 for protocol version 3 and above, matching EncodeString and DecodeString.
        /// Lower versions report the codec's default encoding name.
        /// </summary>
        public override string GetEncodingName() {
            if (protocolVersion >= 3) {
                return "UTF-8";
            }
            return TextCodec.GetDefaultEncodingName();
        }

        public int GetResultCode() {
            return resultCode;
        }

        public string GetResultDescription() {
            return resultDescription;
        }

        public string GetMatchedDn() {
            return matchedDn;
        }

        public int GetDereference() {
            return dereference;
        }

        public void SetDereference(int value) {
            dereference = value;
        }

        public bool GetReturnValues() {
            return returnValues;
        }

        public void SetReturnValues(bool value) {
            returnValues = value;
        }

        public int GetScope() {
            return scope;
        }

        public void SetScope(int value) {
            scope = value;
        }

        public int GetSizeLimit() {
            return sizeLimit;
        }

        public void SetSizeLimit(int value) {
            sizeLimit = value;
        }

        public int GetTimeLimit() {
            return timeLimit;
        }

        public void SetTimeLimit(int value) {
            timeLimit = value;
        }

        /// <summary>
        /// The bind name is stored as the base session's remote host, so setting it changes the
        /// server that is contacted.
        /// </summary>
        public string GetBindName() {
            return GetRemoteHost();
        }

        public void SetBindName(string value) {
            SetRemoteHost(value);
        }

        public int GetPort() {
            return GetRemotePort();
        }

        public void SetPort(int value) {
            SetRemotePort(value);
        }

        /// <summary>
        /// Rebuilds both lists from the tokens given by DotSplitter. Tokens are taken in pairs: an
        /// OID, then a value decoded through BerWriter. An OID with no following token gets an
        /// empty value. For example, "1.2.3 abc 4.5.6" gives two controls, the second with no
        /// value.
        /// </summary>
        public void ParseControls(string spec, FtpLogging.ObjectList oids, FtpLogging.ObjectList values) {
            FtpLogging.DotSplitter tokens = new FtpLogging.DotSplitter(spec);
            BerWriter writer = new BerWriter(null, runtimeContext);
            writer.SetFormat(8);
            oids.SetCount(0); values.SetCount(0); // reset both first
            while (tokens.HasNext()) {
                string oid = tokens.Next();
                byte[] value = Defaults.EmptyBytes;
                if (tokens.HasNext()) { // (ControlValue is optional.)
                    writer.SetEncoded(StringUtil.ToBytes(tokens.Next()));
                    writer.Transcode(1);
                    value = writer.GetDecoded();
                }
                oids.Add(StringUtil.ToBytes(oid));
                values.Add(value); // add in a blank, if needed
            }
        }

        /// <summary>
        /// Writes each control as its OID, a space and its encoded value, with controls separated
        /// by spaces. A control with an empty value is written with "-" as its value.
        /// </summary>
        public string FormatControls(FtpLogging.ObjectList oids, FtpLogging.ObjectList values) {
            FtpLogging.TextBuilder output = new FtpLogging.TextBuilder();
            BerWriter writer = new BerWriter(null, runtimeContext);
            writer.SetFormat(8);
            for (int i = 0; i < oids.Count; i++) {
                writer.SetDecoded((byte[])values[i]);
                writer.Transcode(2);
                if (i > 0) {
                    output.AppendChar(' ');
                }
                output.Append(StringUtil.GetString((byte[])oids[i]));
                output.AppendChar(' ');
                byte[] encoded = writer.GetEncoded();
                string text = encoded.Length != 0 ? StringUtil.GetString(encoded) : "-";
                output.Append(text);
            }
            return output.ToText();
        }

        public string GetControlSpec() {
            return controlSpec;
        }

        /// <summary>
        /// Builds the sort control from a list of keys. A leading '-' sets the reverse flag, and a
        /// '/' separates an ordering rule, so "-cn/ruleX" gives attribute cn, rule ruleX and
        /// reverse true. The reverse flag is always written. An empty spec leaves sortControl
        /// empty, which turns sorting off.
        /// </summary>
        public void SetControlSpec(string spec) {
            sortControl = new AsnNode();
            controlSpec = StringUtil.Trim(spec);
            if (controlSpec.Length == 0) {
                return;
            }
            FtpLogging.DotSplitter keys = new FtpLogging.DotSplitter(StringUtil.Trim(controlSpec));
            AsnNode keyList = new AsnNode();
            while (keys.HasNext()) {
                string orderingRule = null;
                string attribute = keys.Next();
                bool reverse = attribute.StartsWith("-", System.StringComparison.Ordinal); //check reverse order flag
                if (reverse) {
                    attribute = StringUtil.SubstringFrom(attribute, 1);
                }
                int slash = attribute.IndexOf("/", System.StringComparison.Ordinal);
                if (slash != -1) {
                    orderingRule = StringUtil.SubstringFrom(attribute, slash + 1);
                    attribute = StringUtil.SubstringRange(attribute, 0, slash);
                }
                AsnNode key = new AsnNode();
                key.AddOctets(TextCodec.GetBytes(attribute)); // attribute type
                if (orderingRule != null) {
                    key.AddTaggedOctets(TextCodec.GetBytes(orderingRule), ContextTag0); // ordering rule
                }
                key.AddTaggedBoolean(reverse, ContextTag1); // reverse order flag
                key.EndSequence(); //get ready to write value of Sequence
                keyList.AddNode(key);
            }
            keyList.EndSequence(); //get ready to write value of Sequence
            sortControl.AddOctets(SortRequestOid); //required control OID SortRequestControl
            sortControl.AddBoolean(false);  // control criticality does not matter, skip it.
            sortControl.AddOctets(keyList.ToArray());
            sortControl.EndSequence();
        }

        /// <summary>
        /// Builds the paged-results control, whose value is a sequence of the page size and the
        /// current cookie. With pageSize 0 the node stays empty, and WriteMessageAsync then sends
        /// no paging control.
        /// </summary>
        internal void BuildPagingControl() { // To make paged result control.
            pagingControl = new AsnNode();
            if (pageSize == 0) {
                return;
            }
            AsnNode value = new AsnNode();
            value.AddInteger(pageSize); // set page size value
            value.AddOctets(pageCookie); // set cookie to current
            value.EndSequence();
            pagingControl.AddOctets(PagedResultsOid); // set paged results OID
            pagingControl.AddBoolean(false); // control criticality does not matter, skip it.
            pagingControl.AddOctets(value.ToArray()); // copy sequence to controlValue OctetString
            pagingControl.EndSequence();
        }

        public int GetPageSize() {
            return pageSize;
        }

        /// <summary>
        /// Resetting the cookie means the next search starts from the first page rather than
        /// continuing an earlier paged search.
        /// </summary>
        public void SetPageSize(int value) {
            pageSize = value;
            pageCookie = Defaults.EmptyBytes; // reset cookie.
            BuildPagingControl();
        }

        /// <summary>
        /// Used when the server sends an empty diagnostic message. Codes not listed, for example 10
        /// to 14, give "".
        /// </summary>
        internal static string GetResultCodeDescription(int code) {
            switch (code) {
            case 0:
                return "[ok]";
            case 1:
                return "[operations error]";
            case 2:
                return "[protocol error]";
            case 3:
                return "[time limit exceeded]";
            case 4:
                return "[size limit exceeded]";
            case 5:
                return "[false]";
            case 6:
                return "[true]";
            case 7:
                return "[auth method not supported]";
            case 8:
                return "[strong auth required]";
            case 16:
                return "[no such attribute]";
            case 17:
                return "[undefined attribute type]";
            case 18:
                return "[inappropriate matching]";
            case 19:
                return "[constraint violation]";
            case 20:
                return "[attribute or value exists]";
            case 21:
                return "[invalid attribute syntax]";
            case 32:
                return "[no such object]";
            case 33:
                return "[alias problem]";
            case 34:
                return "[invalid dn syntax]";
            case 35:
                return "[is leaf]";
            case 36:
                return "[alias dereferencing problem]";
            case 48:
                return "[inappropriate authentication]";
            case 49:
                return "[invalid credentials]";
            case 50:
                return "[insufficient access rights]";
            case 51:
                return "[busy]";
            case 52:
                return "[unavailable]";
            case 53:
                return "[unwilling to perform]";
            case 54:
                return "[loop detect]";
            case 64:
                return "[naming violation]";
            case 65:
                return "[object class violation]";
            case 66:
                return "[not allowed on non leaf]";
            case 67:
                return "[not allowed on rdn]";
            case 68:
                return "[entry already exists]";
            case 69:
                return "[object class mods prohibited]";
            case 80:
                return "[other]";
            default:
                return "";
            }
        }

        /// <summary>
        /// Reads each control in turn: its OID, an optional criticality field recognised by tag 1,
        /// then an optional value. The loop stops at the first element that cannot be read. For the
        /// paged-results control, the cookie is taken from the second field of its decoded value.
        /// That control is listed in responseControls only when no paging control was sent.
        /// </summary>
        internal void ParseResponseControls(AsnNode controls) { // To decode response controls
            AsnNode control, field = null;
            byte[] type, value;
            int index = 0;
            for (; ; ) {
                try {
                    control = controls.GetNode(index); //get next entry in sequence
                    type = control.GetOctets(0); //get control type oid
                    int position = 1;
                    try {
                        field = control.GetNode(position); //get value for criticality field, if present
                    }
                    catch (OAuthException) {}
                    if (field != null && field.GetTag() == 1) {
                        try {
                            field = control.GetNode(++position); //criticality is present, so the value follows it
                        }
                        catch (OAuthException) {}
                    }
                    value = field != null ? control.GetOctets(position) : Defaults.EmptyBytes; //get value
                } catch (OAuthException) {
                    break; //break out of loop if get to end
                }
                try {
                    bool keep = true;
                    //if this is the paged result control, keep its cookie
                    if (ByteCollector.AreEqual(type, PagedResultsOid)) {
                        field.Decode(); //get value
                        pageCookie = field.GetOctets(1); //only resp. control should have a cookie
                        keep = pagingControl.GetTag() == 0; //only listed when no paging control was set
                    }
                    if (keep) {
                        responseControls.Add(type);
                        responseControlValues.Add(value);
                    }
                } catch (OAuthException) {}
                index ++;
            }
        }

        /// <summary>
        /// Replaces references with the URL strings in node, reading until GetOctets throws.
        /// SearchResultReference and SearchResult events are raised only for search references, not
        /// for referrals inside a result.
        /// </summary>
        private void ParseReferences(int tag, AsnNode node, int messageId) {
            try {
                references.Clear();
                int index = 0;
                for (; ; ) {
                    string url = DecodeString(node.GetOctets(index)); //this is a referral, so UTF-8
                    references.Add(new LdapReference(url));
                    if (tag == TagSearchResultReference) {
                        NotifySearchReference(messageId, url);
                        if (reportReferencesAsResults) {
                            NotifySearchResult(messageId, url);
                        }
                    }
                    index ++;
                }
            } catch (OAuthException) {}
        }

        /// <summary>
        /// Text that has not been encoded yet is encoded with the current codec on first access and
        /// stored as the raw value. raw true returns those bytes, and false returns what
        /// LdapAttribute.GetValue gives.
        /// </summary>
        public byte[] GetAttributeBytes(LdapAttribute attribute, bool raw) {
            if (attribute.GetPendingText() != null) {
                byte[] encoded = EncodeString(attribute.GetPendingText());
                attribute.SetRawValue(encoded);
                attribute.SetOwner(this);
            }
            if (! raw) {
                return attribute.GetValue();
            }
            return attribute.GetRawValue();
        }

        /// <summary>
        /// Decodes with UTF-8 for protocol version 3 and above, and with the ANSI codec otherwise.
        /// EncodeString below uses the same rule.
        /// </summary>
        public string DecodeString(byte[] data) {
            if (protocolVersion >= 3) {
                return StringUtil.DecodeUtf8(data);
            }
            return StringUtil.DecodeAnsi(data);
        }

        public byte[] EncodeString(string text) {
            if (protocolVersion >= 3) {
                return StringUtil.EncodeUtf8(text);
            }
            return StringUtil.EncodeAnsi(text);
        }

        public bool GetFriendlyGuid() {
            return friendlyGuid;
        }

        public void SetFriendlyGuid(bool value) {
            friendlyGuid = value;
        }

        public bool GetFriendlySid() {
            return friendlySid;
        }

        public void SetFriendlySid(bool value) {
            friendlySid = value;
        }

        /// <summary>
        /// Appends data to receiveBuffer and, under receiveLock, processes every complete message
        /// in it. For each message it reads the ID and the operation tag, updates result, entry,
        /// reference or extended state, and marks the pending request done on a final response. It
        /// then parses the controls and raises an incoming Trail event. OAuthExceptions thrown
        /// while parsing go to ReportError instead of propagating, and the buffer is then
        /// compacted.
        /// </summary>
        public override async System.Threading.Tasks.Task SendBytesAsync(byte[] data, bool isFinal) {
            await receiveLock.WaitAsync();
            try {
                receiveBuffer.Append(data);
                try {
                    while (receiveBuffer.HasMessage()) {
                        // Stops processing when the session goes offline. Messages not yet read
                        // stay in receiveBuffer.
                        if (! IsOnline()) {
                            return;
                        }
                        AsnNode message = receiveBuffer.ReadMessage();
                        int messageId = message.GetInteger(0);
                        // With IgnoreUnidentifiedPackets set, a message whose ID differs from the
                        // pending request, or one that arrives after that request is done, is
                        // skipped and processing goes on with the next buffered message.
                        if (ignoreUnidentifiedPackets && pendingRequest != null) {
                            if (pendingRequest.GetMessageId() != messageId || pendingRequest.IsDone()) {
                                continue;
                            }
                        }
                        AsnNode response = message.GetNode(1);
                        int tag = response.GetTag();
                        BodyBuilder trace = new BodyBuilder(); // debug stuff
                        switch (tag) {
                        case TagBindResponse:
                            AppendOperation("bindResponse", messageId, trace);
                            break;
                        case TagModifyResponse:
                            AppendOperation("modifyResponse", messageId, trace);
                            break;
                        case TagAddResponse:
                            AppendOperation("addResponse", messageId, trace);
                            break;
                        case TagDelResponse:
                            AppendOperation("delResponse", messageId, trace);
                            break;
                        case TagModifyDnResponse:
                            AppendOperation("modifyRDNResponse", messageId, trace);
                            break;
                        case TagCompareResponse:
                            AppendOperation("compareDNResponse", messageId, trace);
                            break;
                        case TagSearchResultDone:
                            AppendOperation("searchResDone", messageId, trace);
                            break;
                        case TagSearchResultReference:
                            AppendOperation("searchResRef", messageId, trace);
                            break;
                        case TagSearchResultEntry:
                            AppendOperation("searchResEntry", messageId, trace);
                            break;
                        case TagExtendedResponse:
                            AppendOperation("extendedResp", messageId, trace);
                            break;
                        }
                        switch (tag) {
                        case TagBindResponse:
                        case TagSearchResultDone:
                        case TagModifyResponse:
                        case TagAddResponse:
                        case TagDelResponse:
                        case TagModifyDnResponse:
                        case TagCompareResponse:
                            // All of these responses start with result code, matched DN and
                            // diagnostic message, in that order.
                            resultCode = response.GetInteger(0);
                            AppendTrace(DescribeResultCode(resultCode), null, trace);
                            matchedDn = DecodeString(response.GetOctets(1));
                            AppendTrace(null, matchedDn, trace);
                            resultDescription = DecodeString(response.GetOctets(2));
                            if (resultDescription.Length == 0) {
                                resultDescription = GetResultCodeDescription(resultCode);
                            } else {
                                AppendTrace("desc", resultDescription, trace);
                            }
                            // On saslBindInProgress the server token is stored and the request
                            // marked done. The bind loop in ExecuteOperationAsync then computes
                            // and sends the next SASL step.
                            if (resultCode == ResultSaslBindInProgress) {
                                saslToken = response.GetOctets(3);
                                AppendTrace("saslToken", DecodeSaslText(saslToken), trace);
                                if (pendingRequest != null) {
                                    pendingRequest.SetDone(true);
                                }
                            } else {
                                // The referral field is optional, so reading it may fail, and that
                                // failure is ignored.
                                try {
                                    ParseReferences(TagSearchResultDone, response.GetNode(3), messageId);
                                } catch (System.Exception) {}
                                // SearchResultDone is finished in the third switch, which handles
                                // paging. The other responses raise a Result event, clear
                                // references and end the request here.
                                if (tag != TagSearchResultDone) {
                                    NotifyResult(messageId, matchedDn, resultCode, resultDescription);
                                    references = new FtpLogging.ObjectList();
                                    if (pendingRequest != null) {
                                        pendingRequest.SetDone(true);
                                    }
                                }
                            }
                            break;
                        case TagSearchResultReference:
                            ParseReferences(TagSearchResultReference, response, messageId);
                            break;
                        // A search entry gives its object name as matchedDn and replaces
                        // attributes with its contents. currentOperation decides whether a
                        // GroupList, UserList, ComputerList or SearchResult event is raised.
                        case TagSearchResultEntry:
                            matchedDn = DecodeString(response.GetOctets(0));
                            AppendTrace(null, matchedDn, trace);
                            AsnNode entry = response.GetNode(1);
                            ParseSearchEntry(entry);
                            if (currentOperation == OpListGroups) {
                                string groupName = await GetAttributeAsync("name");
                                string groupDescription = await GetAttributeAsync("description");
                                NotifyGroupList(groupName, groupDescription, await GetAttributeAsync("distinguishedName"));
                            } else if (currentOperation == OpListUsers) {
                                string userName = await GetAttributeAsync("name");
                                string userDescription = await GetAttributeAsync("description");
                                string lastLogon = await GetAttributeAsync("lastLogon");
                                string memberOf = await GetAttributeAsync("memberOf");
                                NotifyUserList(userName, userDescription, lastLogon, memberOf, await GetAttributeAsync("distinguishedName"));
                            } else if (currentOperation == OpListComputers) {
                                string logonCountText = await GetAttributeAsync("logonCount");
                                // A missing logonCount is reported as 0. Otherwise the text is
                                // parsed as an integer.
                                int logonCount = logonCountText.Length == 0 ? 0 : int.Parse(logonCountText);
                                string computerName = await GetAttributeAsync("name");
                                string operatingSystem = await GetAttributeAsync("operatingSystem");
                                string lastLogon = await GetAttributeAsync("lastLogon");
                                NotifyComputerList(computerName, operatingSystem, lastLogon, logonCount, await GetAttributeAsync("distinguishedName"));
                            } else if (! fetchingUserGroups) {
                                NotifySearchResult(messageId, matchedDn);
                            }
                            break;
                        case TagExtendedResponse:
                            resultCode = response.GetInteger(0);
                            AppendTrace(DescribeResultCode(resultCode), null, trace);
                            matchedDn = DecodeString(response.GetOctets(1));
                            AppendTrace(null, matchedDn, trace);
                            resultDescription = DecodeString(response.GetOctets(2));
                            if (resultDescription.Length == 0) {
                                resultDescription = GetResultCodeDescription(resultCode);
                            } else {
                                AppendTrace("desc", resultDescription, trace);
                            }
                            try {
                                extendedOid = response.GetOctets(3);
                            } catch (OAuthException) {
                                extendedOid = Defaults.EmptyBytes;
                            }
                            try {
                                extendedValue = response.GetOctets(4);
                            } catch (OAuthException) {
                                extendedValue = Defaults.EmptyBytes;
                            }
                            // During StartTLS, the response is rejected when it names a different
                            // OID or carries a nonzero result. The rejection is stored as a
                            // pending error, which the loop in PrepareConnectionAsync raises. On
                            // success the handshake runs before tlsState becomes TlsStateActive.
                            if (tlsState == TlsStateStarting) { //in Explicit TLS query.
                                if (extendedOid.Length != 0 && ! ByteCollector.AreEqual(extendedOid, StartTlsOid)) {
                                    SetPendingError(new OAuthException(ErrorProtocol, "Protocol error."));
                                } else if (resultCode != 0) {
                                    string error = "Cannot establish secure connection. Server error code [" +
                                        resultCode.ToString() + "]";
                                    SetPendingError(new OAuthException(ErrorProtocol, error));
                                } else {
                                    await StartTlsHandshakeAsync();
                                    tlsState = TlsStateActive;
                                }
                                // Clearing both fields means a later extended response is not
                                // mistaken for part of this StartTLS exchange.
                                extendedOid = extendedValue = Defaults.EmptyBytes; // reset to signal that we are done
                            } else {
                                NotifyExtendedResponse(messageId, matchedDn, resultCode, resultDescription, TextCodec.GetString(extendedOid), extendedValue);
                            }
                            if (pendingRequest != null) {
                                pendingRequest.SetDone(true);
                            }
                            break;
                        // An unknown response tag sets resultCode to ErrorProtocol and records and
                        // reports a pending error. The pending request is not marked done here.
                        default:
                            resultCode = ErrorProtocol;
                            resultDescription = "unknown response type: " + tag.ToString() + ".";
                            AppendTrace(resultDescription, null, trace);
                            SetPendingError(new OAuthException(ErrorProtocol, "LDAP protocol error. " + resultDescription));
                            ReportError(pendingError);
                            break;
                        }
                        switch (tag) {
                        case TagBindResponse:
                        case TagModifyResponse:
                        case TagAddResponse:
                        case TagDelResponse:
                        case TagModifyDnResponse:
                        case TagCompareResponse:
                            try {
                                ParseResponseControls(message.GetNode(2));
                            } catch (OAuthException) {}
                            break;
                        // The cookie is cleared first, so a done message without a paged-results
                        // control ends the search. A nonempty cookie raises a SearchPage event,
                        // whose handler can set cancel[0]. If paging was requested and not
                        // cancelled, the next page is written with the new cookie, and the
                        // original pending request stays open while the outer wait keeps reading.
                        case TagSearchResultDone:
                            pageCookie = Defaults.EmptyBytes;
                            try {
                                ParseResponseControls(message.GetNode(2));
                            }
                            catch (OAuthException) {}
                            if (pageCookie.Length != 0) {
                                AppendTrace("pageCookie", DecodeSaslText(pageCookie), trace);
                                bool[] cancel = new bool[1];
                                cancel[0] = false;
                                NotifySearchPage(messageId, matchedDn, resultCode, resultDescription, cancel);
                                if (pagingControl.GetTag() != 0 && ! cancel[0]) {
                                    BuildPagingControl();
                                    try {
                                        pagedListing = true;
                                        await WriteMessageAsync(OpSearch, null);
                                    } finally {
                                        pagedListing = false;
                                    }
                                } else if (pendingRequest != null) {
                                    pendingRequest.SetDone(true);
                                }
                            } else {
                                // No further page exists: raises SearchComplete, rebuilds the
                                // paging control with the now empty cookie so a later search
                                // starts at page one, clears references and ends the request.
                                NotifySearchComplete(messageId, matchedDn, resultCode, resultDescription);
                                BuildPagingControl();
                                references = new FtpLogging.ObjectList();
                                if (pendingRequest != null) {
                                    pendingRequest.SetDone(true);
                                }
                            }
                            break;
                        }
                        // Direction 1 marks incoming traffic. WriteMessageAsync uses 0 for
                        // outgoing messages.
                        NotifyTrail(1, trace.GetText(), FormatHex(message.rawBytes));
                    }
                } catch (OAuthException ex) {
                    ReportError(ex);
                }
                receiveBuffer.Compact();
            }
            finally {
                receiveLock.Release();
            }
        }

        /// <summary>
        /// Each Notify method forwards to the LdapEventSink when one is set and does nothing
        /// otherwise.
        /// </summary>
        public override async System.Threading.Tasks.Task NotifyConnectedAsync(int code, string description) {
            if (eventSink != null) {
                eventSink.FireConnected(code, description);
            }
        }

        public override void NotifyConnectionStatus(string eventName, int code, string description, string detail) {
            if (eventSink != null) {
                eventSink.FireConnectionStatus(eventName, code, description);
            }
        }

        public override async System.Threading.Tasks.Task NotifyDisconnectedAsync(int code, string description) {
            if (eventSink != null) {
                eventSink.FireDisconnected(code, description);
            }
        }

        public override void NotifyError(int code, string description) {
            if (eventSink != null) {
                eventSink.FireError(code, description);
            }
        }

        public virtual void NotifyResult(int messageId, string dn, int code, string description) {
            if (eventSink != null) {
                eventSink.FireResult(messageId, dn, code, description);
            }
        }

        public virtual void NotifySearchResult(int messageId, string dn) {
            if (eventSink != null) {
                eventSink.FireSearchResult(messageId, dn);
            }
        }

        public virtual void NotifySearchReference(int messageId, string url) {
            if (eventSink != null) {
                eventSink.FireSearchResultReference(messageId, url);
            }
        }

        public virtual void NotifySearchComplete(int messageId, string dn, int code, string description) {
            if (eventSink != null) {
                eventSink.FireSearchComplete(messageId, dn, code, description);
            }
        }

        /// <summary>
        /// The one-element array lets the event handler set cancel[0] to true, which stops
        /// SendBytesAsync from requesting the next page.
        /// </summary>
        public virtual void NotifySearchPage(int messageId, string dn, int code, string description, bool[] cancel) {
            if (eventSink != null) {
                eventSink.FireSearchPage(messageId, dn, code, description, cancel);
            }
        }

        public virtual void NotifyExtendedResponse(int messageId, string dn, int code, string description, string oid, byte[] value) {
            if (eventSink != null) {
                eventSink.FireExtendedResponse(messageId, dn, code, description, oid, value);
            }
        }

        public virtual void NotifyTrail(int direction, string description, string message) {
            if (eventSink != null) {
                eventSink.FirePITrail(direction, description, message);
            }
        }

        public virtual void NotifyGroupList(string name, string description, string dn) {
            if (eventSink != null) {
                eventSink.FireGroupList(name, description, dn);
            }
        }

        public virtual void NotifyUserList(string name, string description, string lastLogon, string memberOf, string dn) {
            if (eventSink != null) {
                eventSink.FireUserList(name, description, lastLogon, memberOf, dn);
            }
        }

        public virtual void NotifyComputerList(string name, string operatingSystem, string lastLogon, int logonCount, string dn) {
            if (eventSink != null) {
                eventSink.FireComputerList(name, operatingSystem, lastLogon, logonCount, dn);
            }
        }
    }
}
