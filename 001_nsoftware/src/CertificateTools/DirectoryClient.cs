/*
 * Implements an LDAP client on top of the connection handling it inherits from AuthConfig. Public
 * methods such as Search, ModifyEntry or Connect only store their inputs in fields and call
 * StartOperation, which leads to RunAction. RunAction allows one action at a time, binds first
 * when needed and calls SendRequest. WriteRequest then encodes the LDAPMessage with DerWriter,
 * adds paging, sort and user controls, may wrap it with a SASL signature, sends it and, when _zLE
 * is nonzero, waits on a ChannelSlot until the reply is flagged. Replies enter through
 * OnDataReceived, which parses each complete message, updates resultCode, matchedDn, attributes
 * and references, and raises events on the ILdapEventListener. The group, member, computer and
 * password helpers reuse this path, learning the Users and Computers containers from the root DSE
 * through a temporary second client.
 */
using Asn1Support;
using System;
using System.Text;
namespace CertificateTools
{
  internal class DirectoryClient : AuthConfig
  {
    /// <summary>
    /// Public error codes reported through NativeException. BusyErrorCode is thrown when RunAction
    /// finds another action running. ProtocolErrorCode marks StartTLS failures, unknown response
    /// tags and a connection lost while a request waits.
    /// </summary>
    public const int SdkErrorBaseCode = 7000;

    public const int ConnectingErrorCode = 331;

    public const int ReconnectErrorCode = 332;

    public const int TimeoutErrorCode = 333;

    public const int BusyErrorCode = 334;

    public const int UnsupportedErrorCode = 335;

    public const int ProtocolErrorCode = 336;

    public const int LocalSearchErrorCode = 7301;


    /// <summary>
    /// LDAP protocolOp tags stored as complete identifier octets (class, constructed bit and number
    /// in one byte), so WriteRequest hands them straight to DerWriter and OnDataReceived compares
    /// them with the tag read from element 1 of each message. Unbind (66) and delete (74) are
    /// primitive forms because their content is a NULL or a bare DN rather than a sequence.
    /// </summary>
    private const int TagBindRequest = 96;

    private const int TagUnbindRequest = 66;

    private const int TagSearchRequest = 99;

    private const int TagModifyRequest = 102;

    private const int TagAddRequest = 104;

    private const int TagDeleteRequest = 74;

    private const int TagModifyDnRequest = 108;

    private const int TagCompareRequest = 110;

    private const int TagAbandonRequest = 80;

    private const int TagExtendedRequest = 119;

    private const int TagBindResponse = 97;

    private const int TagSearchResultEntry = 100;

    private const int TagSearchResultDone = 101;

    private const int TagModifyResponse = 103;

    private const int TagAddResponse = 105;

    private const int TagDeleteResponse = 107;

    private const int TagModifyDnResponse = 109;

    private const int TagCompareResponse = 111;

    private const int TagSearchResultReference = 115;

    private const int TagExtendedResponse = 120;

    /// <summary>
    /// Auth mechanism value that WriteRequest encodes as the EXTERNAL SASL mechanism;
    /// SetAuthMechanism lets it past its range check.
    /// </summary>
    private const int SaslExternalMechanism = 7;

    private const int SaslContinueCode = 14;

    private const int ZeroIndex = 0;

    private const int ZeroCount = 0;

    /// <summary>
    /// Context-specific primitive [0] and [1] tags. [0] carries the simple-bind password, the
    /// newSuperior DN and the extended requestName. [1] carries the extended requestValue and the
    /// reverse-order flag of each sort key.
    /// </summary>
    private const int ContextTag0 = 128;

    private const int AnyTagMask = 255;

    private const int ContextTag1 = 129;

    private const int ContextTag2 = 130;

    /// <summary>
    /// Context-specific constructed [3] tag that wraps the SASL mechanism name and optional token
    /// in a bind request.
    /// </summary>
    private const int SaslCredentialsTag = 163;

    /// <summary>
    /// Search scopes written as the enumerated scope of a search request. searchScope defaults to
    /// ScopeSubtree (2), and DiscoverNamingContexts uses ScopeBase to read the root DSE.
    /// </summary>
    public const int ScopeBase = 0;

    public const int ScopeOneLevel = 1;

    public const int ScopeSubtree = 2;

    public const int DerefNever = 3;

    public const int DerefAlways = 4;

    public const int DerefFindingBase = 6;

    public const int DerefInSearching = 7;

    /// <summary>
    /// LDAP resultCode values read from responses. ResultSaslBindInProgress keeps RunAction's bind
    /// loop going and makes OnDataReceived keep the server's SASL token.
    /// </summary>
    private const int ResultSuccess = 0;

    private const int ResultOperationsError = 1;

    private const int ResultProtocolError = 2;

    private const int ResultTimeLimitExceeded = 3;

    private const int ResultSizeLimitExceeded = 4;

    private const int ResultCompareFalse = 5;

    private const int ResultCompareTrue = 6;

    private const int ResultAuthMethodNotSupported = 7;

    private const int ResultStrongerAuthRequired = 8;

    private const int ResultPartialResults = 9;

    private const int ResultReferral = 10;

    private const int ResultAdminLimitExceeded = 11;

    private const int ResultUnavailableCriticalExtension = 12;

    private const int ResultConfidentialityRequired = 13;

    private const int ResultSaslBindInProgress = 14;

    /// <summary>
    /// Modify operation codes stored on each AttributeValue and written by BuildAttributeList.
    /// ApplyPasswordChange uses delete followed by add, or a single replace.
    /// </summary>
    private const int ModOpAdd = 0;

    private const int ModOpDelete = 1;

    private const int ModOpReplace = 2;

    private const int AliasDerefNever = 0;

    private const int AliasDerefInSearching = 1;

    private const int AliasDerefFindingBase = 2;

    private const int AliasDerefAlways = 3;

    /// <summary>
    /// Public auth mechanism values. SetAuthMechanism also accepts 3, 6 and 7, which BuildSaslToken
    /// and WriteRequest treat as GSS-SPNEGO (3 and 6) and EXTERNAL (7).
    /// </summary>
    public const int AuthMechanismSimple = 0;

    public const int AuthMechanismDigest = 1;

    public const int AuthMechanismNtlm = 2;

    private const int DefaultPort = 389;

    private const int DefaultSslPort = 636;

    private const int SslModeAutomatic = 0;

    private const int SslModeImplicit = 1;

    private const int SslModeExplicit = 2;

    /// <summary>
    /// StartTLS progress. It is 0 when not negotiating and 1 after NegotiateStartTls sends the
    /// extended request. It becomes 2 once OnDataReceived accepts a successful reply;
    /// NegotiateStartTls spins while it is 1.
    /// </summary>
    private int startTlsState;

    /// <summary>
    /// SASL bind token. It is null before the first bind round. On saslBindInProgress,
    /// OnDataReceived stores the server challenge here, and BuildSaslToken then replaces it with
    /// the next client response.
    /// </summary>
    private byte[] saslToken;

    /// <summary>
    /// DIGEST-MD5 exchange object, created on the first bind round and fed each later server
    /// challenge.
    /// </summary>
    private DigestMd5SaslClient digestClient;

    /// <summary>
    /// Version written into bind requests. A value of 3 or above also selects the branch of
    /// EncodeString and DecodeString that GetEncodingName reports as UTF-8.
    /// </summary>
    private int protocolVersion = 3;

    /// <summary>
    /// Action code in progress, 0 when idle. RunAction sets it under the _lxD lock; OnDataReceived
    /// reads it to choose the event for each search entry, and BuildAttributeList reads it for
    /// empty deletes. Codes: 1 bind, 2 unbind, 3 search, 4 modify, 5 modify DN, 6 add, 7 delete, 8
    /// compare, 9 abandon, 10 extended, 11 groups, 12 group members, 13 computers, 14 password
    /// change.
    /// </summary>
    private int currentAction = 0;

    /// <summary>
    /// Next LDAP message id. WriteRequest uses the current value and increments it; SendRequest
    /// keys the wait slot to the value before that increment.
    /// </summary>
    private int messageId = 1;

    /// <summary>
    /// Used in both directions. It supplies the names and values sent by search, add, modify and
    /// compare, and ParseAttributes replaces it with the attributes of each search entry received.
    /// After a search it therefore holds the last entry rather than what was requested. Extra
    /// values of a multi-valued attribute follow their named entry as entries with empty names.
    /// </summary>
    private ObjectList attributes = new ObjectList();

    /// <summary>
    /// Snapshot of the attribute names requested on the first page of a paged search. Later page
    /// requests reuse it because returned entries have overwritten attributes by then.
    /// </summary>
    private ObjectList pagedAttributeNames = new ObjectList();

    /// <summary>
    /// Referral or continuation URIs from the latest response. Each ParseReferences call replaces
    /// them, and a final result resets them.
    /// </summary>
    private ObjectList references = new ObjectList();

    /// <summary>
    /// Message id written into an abandon request; Abandon sets it just before StartOperation.
    /// </summary>
    private int abandonMessageId = 0;

    /// <summary>
    /// When true, each search continuation reference also raises OnSearchResult, with the URI in
    /// place of a DN.
    /// </summary>
    private bool fireResultForReferences = false;

    /// <summary>
    /// True only while OnDataReceived sends the follow-up request for the next page. It makes
    /// WriteRequest use pagedAttributeNames instead of retaking the snapshot.
    /// </summary>
    private bool isPagedContinuation = false;

    private bool useKerberosSpn;

    /// <summary>
    /// Target DN of every operation. The bind request and BuildSaslToken also use it as the bind
    /// name, so it doubles as the login identity. SetBaseDn maps null to empty.
    /// </summary>
    private string baseDn = "";

    private string newRdn = "";

    /// <summary>
    /// Written as the deleteoldrdn flag of modify DN requests. MoveEntry forces it true and
    /// MoveEntryRetainRdn forces it false, and neither restores the previous value.
    /// </summary>
    private bool deleteOldRdn = true;

    /// <summary>
    /// Optional new parent DN. It is sent under [0] only when non-empty, and each move clears it
    /// afterwards.
    /// </summary>
    private string newSuperior = "";

    private string password = "";

    /// <summary>
    /// Outcome of the latest response. RunAction resets all three fields before each action.
    /// OnDataReceived fills them from the response's result fields, or from ProtocolErrorCode for
    /// unknown tags.
    /// </summary>
    private int resultCode = 0;

    private string resultDescription = "";

    private string matchedDn = "";

    private int derefAliases = 0;

    /// <summary>
    /// Cap on how many entries ParseAttributes keeps per search entry, continuation values
    /// included; -1 means no cap.
    /// </summary>
    private int maxAttributes = -1;

    /// <summary>
    /// Search filter text, parsed by FilterParser when the request is encoded. The public setters
    /// supply it with surrounding parentheses.
    /// </summary>
    private string searchFilter = "";

    /// <summary>
    /// Inverted into the typesOnly flag of a search request, so false asks for attribute names
    /// without values.
    /// </summary>
    private bool returnAttributes = true;

    private int searchScope = 2;

    /// <summary>
    /// Size and time limits, written unchanged into every search request, 0 included.
    /// </summary>
    private int sizeLimit = 0;

    private int timeLimit = 0;

    /// <summary>
    /// Collects incoming bytes until OnDataReceived can take whole LDAP messages from it.
    /// </summary>
    private DerWriter receiveBuffer = new DerWriter(ByteConstants._yQc);

    /// <summary>
    /// The last text given to SetControlsSpec, and the sort control built from it. An empty
    /// sortControl is not sent.
    /// </summary>
    private string controlsSpec = "";

    private DerWriter sortControl = new DerWriter();

    /// <summary>
    /// Paging settings. pageSize 0 disables paging, and pageCookie holds the server's cookie from
    /// the previous page. pagingControl is the encoded control that BuildPagingControl rebuilds
    /// from both.
    /// </summary>
    private int pageSize = 0;

    private byte[] pageCookie = ByteConstants._yQc;

    private DerWriter pagingControl = new DerWriter();

    /// <summary>
    /// Extended operation OID and value. SendExtended or NegotiateStartTls set them before sending,
    /// and an extended response overwrites them with its responseName and responseValue.
    /// </summary>
    private byte[] extendedName = ByteConstants._yQc;

    private byte[] extendedValue = ByteConstants._yQc;

    /// <summary>
    /// When set and a wait slot exists, messages whose id differs from the pending one, or that
    /// arrive after it has been answered, are skipped.
    /// </summary>
    private bool ignoreUnidentifiedPackets = false;

    /// <summary>
    /// Parallel lists of control OIDs and values, matched by index. The response lists are cleared
    /// at the start of each request and refilled by ParseResponseControls; the request lists come
    /// from the RequestControls setting.
    /// </summary>
    private ObjectList responseControlOids = new ObjectList();

    private ObjectList responseControlValues = new ObjectList();

    private ObjectList requestControlOids = new ObjectList();

    private ObjectList requestControlValues = new ObjectList();

    /// <summary>
    /// Kerberos settings and ticket source used by BuildSaslToken. InitializeState recreates it, so
    /// realm, lifetime and delegation settings reset with everything else.
    /// </summary>
    private ErrorNames kerberosContext;

    /// <summary>
    /// Filters for the listing helpers, accepted with or without outer parentheses. Each Search*
    /// helper adds them when the text does not both start with '(' and end with ')'.
    /// </summary>
    private string listGroupsFilter = "objectclass=group";

    private string listGroupMembersFilter = "objectclass=user";

    private string listComputersFilter = "objectclass=computer";

    /// <summary>
    /// Stored and returned by the FriendlyGUID and FriendlySID settings.
    /// </summary>
    private bool friendlyGuid = false;

    private bool friendlySid = false;

    /// <summary>
    /// Container DNs for the listing and password helpers. They come from the UsersDN and
    /// ComputersDN settings, or DiscoverNamingContexts fills them the first time a helper finds
    /// them empty.
    /// </summary>
    private string usersDn = "";

    private string computersDn = "";

    /// <summary>
    /// True only inside SearchUserGroups, to stop the entries of its internal searches from raising
    /// OnSearchResult.
    /// </summary>
    private bool collectingGroups = false;

    /// <summary>
    /// Receiver of all events. It may be null, in which case every On* method does nothing.
    /// </summary>
    private ILdapEventListener eventListener;

    /// <summary>
    /// SASL signing state. unwrapBuffer holds incoming frame bytes until a whole frame is present,
    /// and the two counters number sent and received messages for the signature code.
    /// ResetSigningState zeroes all three.
    /// </summary>
    private ByteBuffer2 unwrapBuffer = new ByteBuffer2();

    private int sendSequence = 0;

    private int receiveSequence = 0;

    private bool enableSaslSigning = false;

    /// <summary>
    /// Control and extended-operation OIDs as byte strings. They are written into control sequences
    /// and compared byte by byte with response OIDs.
    /// </summary>
    private static byte[] PagedResultsOid = StringUtil._eXH("1.2.840.113556.1.4.319");

    private static byte[] SortRequestOid = StringUtil._eXH("1.2.840.113556.1.4.473");

    private static byte[] StartTlsOid = StringUtil._eXH("1.3.6.1.4.1.1466.20037");

    /// <summary>
    /// When set, NegotiateStartTls fills an empty host from
    /// NetworkNative.GetDefaultDomainController before negotiating.
    /// </summary>
    private bool useDefaultDc = false;

    /// <summary>
    /// Takes the event listener from sender when it implements ILdapEventListener.
    /// DiscoverNamingContexts passes null, so its helper instance raises no events.
    /// </summary>
    public DirectoryClient(object sender, object param) : base(sender, param)
    {
      if (sender is ILdapEventListener)
      {
        eventListener = (ILdapEventListener)sender;
      }
      InitializeState();
    }

    public override void ResetState()
    {
      InitializeState();
    }

    /// <summary>
    /// Returns every per-operation field to its initial value and restarts the signing counters. It
    /// then sets port 389 through the same call SetPort uses, ignoring a NativeException from it.
    /// Finally it applies _A1D(60) and _P4i = 389, and builds a new kerberosContext from _1IC().
    /// </summary>
    private void InitializeState()
    {
      startTlsState = 0;
      saslToken = null;
      digestClient = null;
      protocolVersion = 3;
      currentAction = 0;
      abandonMessageId = 0;
      messageId = 1;
      maxAttributes = -1;
      attributes = new ObjectList();
      pagedAttributeNames = new ObjectList();
      references = new ObjectList();
      fireResultForReferences = false;
      isPagedContinuation = false;
      baseDn = "";
      newRdn = "";
      deleteOldRdn = true;
      newSuperior = "";
      password = "";
      resultCode = 0;
      resultDescription = "";
      matchedDn = "";
      derefAliases = 0;
      searchFilter = "";
      returnAttributes = true;
      searchScope = 2;
      sizeLimit = 0;
      timeLimit = 0;
      receiveBuffer = new DerWriter(ByteConstants._yQc);
      controlsSpec = "";
      sortControl = new DerWriter();
      pageSize = 0;
      pageCookie = ByteConstants._yQc;
      pagingControl = new DerWriter();
      extendedName = ByteConstants._yQc;
      extendedValue = ByteConstants._yQc;
      ignoreUnidentifiedPackets = false;
      responseControlOids = new ObjectList();
      responseControlValues = new ObjectList();
      requestControlOids = new ObjectList();
      requestControlValues = new ObjectList();
      friendlyGuid = false;
      friendlySid = false;
      ResetSigningState();
      useDefaultDc = false;
      try
      {
        _lFF(389);
      }
      catch (NativeException)
      {
      }
      _A1D(60);
      _P4i = 389;
      kerberosContext = new ErrorNames(null, _1IC());
    }

    /// <summary>
    /// Replaces the listener only when the new sender implements ILdapEventListener; otherwise the
    /// previous listener stays and only the base class sees the new sender.
    /// </summary>
    public override void AttachEventSink(object sender)
    {
      if (sender is ILdapEventListener)
      {
        eventListener = (ILdapEventListener)sender;
      }
      base.AttachEventSink(sender);
    }

    /// <summary>
    /// Returns the decoded first value of the first entry whose name equals _allow under an
    /// ordinal, case-sensitive comparison, or an empty string. Continuation values are not joined:
    /// for [memberOf=A, (unnamed)=B], asking for memberOf gives only A.
    /// </summary>
    public string GetAttributeValue(string _allow)
    {
      for (int i = 0; i < attributes.Count; i++)
      {
        if ((((AttributeValue)attributes[i]).GetName()).Equals(_allow))
        {
          return DecodeString(EncodeAttribute(((AttributeValue)attributes[i]), false));
        }
      }
      return "";
    }

    /// <summary>
    /// Records the target message id before StartOperation(9), so WriteRequest can put it into the
    /// abandon request.
    /// </summary>
    public void Abandon(int _value)
    {
      abandonMessageId = _value;
      StartOperation(9);
    }

    /// <summary>
    /// These entry points only start an action. Their inputs (baseDn, attributes, newRdn and the
    /// rest) must already be set on the instance, because WriteRequest reads them from fields.
    /// </summary>
    public void AddEntry()
    {
      StartOperation(6);
    }

    public void Connect()
    {
      StartOperation(1);
    }

    public void CompareDn()
    {
      StartOperation(8);
    }

    public void DeleteEntry()
    {
      StartOperation(7);
    }

    public void ModifyEntry()
    {
      StartOperation(4);
    }

    public void ModifyRdn(string _newRDN)
    {
      // A plain rename clears any new superior; the DeleteOldRDN setting is kept.
      newRdn = _newRDN;
      newSuperior = "";
      StartOperation(5);
    }

    /// <summary>
    /// Moves the entry at baseDn under _newParent, keeping its own RDN as taken by GetFirstRdn; for
    /// baseDn CN=Ann,OU=Staff,DC=ex the request carries newRdn CN=Ann. deleteOldRdn is forced true
    /// and stays true. newSuperior is cleared in finally, so a later ModifyRdn is a plain rename.
    /// </summary>
    public void MoveEntry(string _newParent)
    {
      newSuperior = _newParent;
      newRdn = GetFirstRdn(baseDn);
      deleteOldRdn = true;
      try
      {
        StartOperation(5);
      }
      finally
      {
        newSuperior = "";
      }
    }

    /// <summary>
    /// Wraps the filter in parentheses unless it both starts with '(' and ends with ')'. For
    /// example, cn=a becomes (cn=a), while (a=1)(b=2) is left as it is. Null becomes an empty
    /// filter.
    /// </summary>
    public void Search(string _filter)
    {
      if (_filter == null)
      {
        searchFilter = "";
      }
      else
      {
        if (!_filter.StartsWith("(", StringComparison.Ordinal) || !_filter.EndsWith(")", StringComparison.Ordinal))
        {
          searchFilter = "(" + _filter + ")";
        }
        else
        {
          searchFilter = _filter;
        }
      }
      StartOperation(3);
    }

    public void Unbind()
    {
      StartOperation(2);
    }

    /// <summary>
    /// Converts the OID text with StringUtil._TTe and keeps the value bytes; WriteRequest leaves
    /// the value out of the request when it is null or empty.
    /// </summary>
    public void SendExtended(string _oID, byte[] _tValue)
    {
      extendedName = StringUtil._TTe(_oID);
      extendedValue = _tValue;
      StartOperation(10);
    }
    /// <summary>
    /// Runs a search as action 11, so OnDataReceived raises OnGroupEntry with each entry's name,
    /// description and distinguishedName instead of OnSearchResult.
    /// </summary>
    private void SearchGroups()
    {
      if (!listGroupsFilter.StartsWith("(", StringComparison.Ordinal) || !listGroupsFilter.EndsWith(")", StringComparison.Ordinal))
      {
        searchFilter = "(" + listGroupsFilter + ")";
      }
      else
      {
        searchFilter = listGroupsFilter;
      }
      StartOperation(11);
    }

    /// <summary>
    /// Refuses to run when _ugA() is 0, the case its message calls non-blocking. Container
    /// discovery runs first, with its own temporary connection. When _0ab() is false it binds
    /// before searching and unbinds in finally, leaving the connection as it found it. baseDn is
    /// set to usersDn and is not restored.
    /// </summary>
    public void ListGroups()
    {
      if (_ugA() == 0)
      {

        throw new NativeException(_91B, "This operation cannot be performed in a non-blocking manner.");
      }
      bool _tmpPerformSetup = !_0ab();
      EnsureContainerDns(false, true);
      if (_tmpPerformSetup)
      {
        //perform initial binding/setup 
        Connect();
      }
      try
      {
        SetBaseDn(usersDn);
        SearchGroups();
      }
      finally
      {
        if (_tmpPerformSetup)
        {
          //clean up setup/binding
          Unbind();
        }
      }
    }

    /// <summary>
    /// Builds the member filter in one of two shapes, depending on whether listGroupMembersFilter
    /// already has outer parentheses. The group DN is formed as CN=&lt;group&gt;,&lt;baseDn&gt; and
    /// escaped. With filter objectclass=user, group Sales and baseDn CN=Users,DC=ex, the result is
    /// (&amp;(objectclass=user)(memberOf=CN=Sales,CN=Users,DC=ex)). A group named exactly Domain
    /// Users is matched by primaryGroupID=513 instead. Action 12 makes each entry raise
    /// OnUserEntry.
    /// </summary>
    private void SearchGroupMembers(string _group)
    {
      if (!listGroupMembersFilter.StartsWith("(", StringComparison.Ordinal) || !listGroupMembersFilter.EndsWith(")", StringComparison.Ordinal))
      {
        if (_group.Equals("Domain Users"))
        {
          searchFilter = "(&(" + listGroupMembersFilter + ")" + "(primaryGroupID=513))";
        }
        else
        {
          searchFilter = "(&(" + listGroupMembersFilter + ")" + "(memberOf=" + EscapeFilterValue("CN=" + _group + "," + baseDn) + "))";
        }

      }
      else
      {
        if (_group.Equals("Domain Users"))
        {
          searchFilter = "(&" + listGroupMembersFilter + "(primaryGroupID=513))";
        }
        else
        {
          searchFilter = "(&" + listGroupMembersFilter + "(memberOf=" + EscapeFilterValue("CN=" + _group + "," + baseDn) + "))";
        }
      }
      StartOperation(12);
    }

    /// <summary>
    /// Same discovery, connect and unbind pattern as ListGroups, with the member search placed
    /// under usersDn.
    /// </summary>
    public void ListGroupMembers(string _group)
    {
      if (_ugA() == 0)
      {

        throw new NativeException(_91B, "This operation cannot be performed in a non-blocking manner.");
      }
      bool _tmpPerformSetup = !_0ab();
      EnsureContainerDns(false, true);
      if (_tmpPerformSetup)
      {
        //perform initial binding/setup 
        Connect();
      }
      try
      {
        SetBaseDn(usersDn);
        SearchGroupMembers(_group);
      }
      finally
      {
        if (_tmpPerformSetup)
        {
          //clean up setup/binding
          Unbind();
        }
      }
    }

    /// <summary>
    /// Reports one user's groups through OnGroupEntry. A search for the user entry fills
    /// attributes, while collectingGroups keeps OnSearchResult quiet. The memberOf values are then
    /// collected, each group DN is searched under its own parent, and Domain Users is added when
    /// primaryGroupID is 513. baseDn and collectingGroups are restored in finally, even when a
    /// search throws.
    /// </summary>
    private void SearchUserGroups(string _user)
    {
      collectingGroups = true;
      string _tmpBaseDN = baseDn;
      try
      {
        Search("(&(objectClass=user)(distinguishedName=" + EscapeFilterValue("CN=" + _user + "," + baseDn) + "))");
        StartOperation(3);

        ObjectList _groups = new ObjectList();
        // Read before the loop below clears attributes, because the group searches replace that
        // list.
        string _primary_gid = GetAttributeValue("primaryGroupID");
        // Only the first memberOf entry is used. Its extra values follow as unnamed entries, which
        // the inner loop gathers up to the next named attribute; the break then ends the scan.
        for (int i = 0; i < attributes.Count; i++)
        {
          if ((((AttributeValue)attributes[i]).GetName()).Equals("memberOf"))
          {
            _groups.Add((DecodeString(EncodeAttribute(((AttributeValue)attributes[i]), false))));
            i++;
            for (; i < attributes.Count && (((AttributeValue)attributes[i]).GetName()).Equals(""); i++)
            {
              _groups.Add(DecodeString(EncodeAttribute(((AttributeValue)attributes[i]), false)));
            }
            break;
          }
        }
        for (int _x = 0; _x < _groups.Count; _x++)
        {
          // Cleared first, so a group search that returns no entry reports empty strings rather
          // than the previous group's values.
          attributes.Clear();
          // The search base becomes the part after the first comma: CN=Sales,OU=Groups,DC=ex gives
          // OU=Groups,DC=ex. With no comma, IndexOf yields -1, so the substring starts at 0 and
          // keeps the whole DN.
          baseDn = (string)StringUtil._Oob(((string)_groups[_x]), ((string)_groups[_x]).IndexOf(",", StringComparison.Ordinal) + 1);
          searchFilter = "(&(objectclass=group)(distinguishedName=" + EscapeFilterValue(_groups[_x]?.ToString() ?? "") + "))";
          StartOperation(3);
          OnGroupEntry(GetAttributeValue("name"), GetAttributeValue("description"), GetAttributeValue("distinguishedName"));
        }
        // Compared as text. GetAttributeValue returns an empty string when the user entry had no
        // primaryGroupID, which skips this block.
        if (_primary_gid.Equals("513"))
        {
          attributes.Clear();
          baseDn = _tmpBaseDN;
          searchFilter = "(&(objectclass=group)(distinguishedName=" + EscapeFilterValue("CN=Domain Users," + baseDn) + "))";
          StartOperation(3);
          string _grpName = GetAttributeValue("name");
          // The Domain Users event is raised only when its search found an entry with a name.
          if (!(StringUtil._jEb(_grpName)))
          {
            OnGroupEntry(_grpName, GetAttributeValue("description"), GetAttributeValue("distinguishedName"));
          }
        }
      }
      finally
      {
        collectingGroups = false;
        baseDn = _tmpBaseDN;
      }
    }

    /// <summary>
    /// Escapes the five characters that are special in LDAP filter values as a backslash plus two
    /// hex digits, so a*b(c) becomes a\2ab\28c\29. Everything else, commas and non-ASCII text
    /// included, is kept. A null argument throws at _value.Length.
    /// </summary>
    private static string EscapeFilterValue(string _value)
    {
      StringBuilder _sb = new StringBuilder(_value.Length);
      foreach (char _c in _value)
      {
        switch (_c)
        {
          case '\\': _sb.Append("\\5c"); break;
          case '*': _sb.Append("\\2a"); break;
          case '(': _sb.Append("\\28"); break;
          case ')': _sb.Append("\\29"); break;
          case '\0': _sb.Append("\\00"); break;
          default: _sb.Append(_c); break;
        }
      }
      return _sb.ToString();
    }

    /// <summary>
    /// Same discovery, connect and unbind pattern as ListGroups, starting from usersDn.
    /// </summary>
    public void GetUserGroups(string _user)
    {
      if (_ugA() == 0)
      {

        throw new NativeException(_91B, "This operation cannot be performed in a non-blocking manner.");
      }
      bool _tmpPerformSetup = !_0ab();
      EnsureContainerDns(false, true);
      if (_tmpPerformSetup)
      {
        //perform initial binding/setup 
        Connect();
      }
      try
      {
        SetBaseDn(usersDn);
        SearchUserGroups(_user);
      }
      finally
      {
        if (_tmpPerformSetup)
        {
          //clean up setup/binding
          Unbind();
        }
      }
    }



    /// <summary>
    /// Action 13 makes each entry raise OnComputerEntry, with logonCount parsed to an integer.
    /// </summary>
    private void SearchComputers()
    {
      if (!listComputersFilter.StartsWith("(", StringComparison.Ordinal) || !listComputersFilter.EndsWith(")", StringComparison.Ordinal))
      {
        searchFilter = "(" + listComputersFilter + ")";
      }
      else
      {
        searchFilter = listComputersFilter;
      }
      StartOperation(13);
    }

    /// <summary>
    /// Uses computersDn: EnsureContainerDns(false, false) checks, and discovers if needed, the
    /// Computers container instead of Users.
    /// </summary>
    public void ListComputers()
    {
      if (_ugA() == 0)
      {

        throw new NativeException(_91B, "This operation cannot be performed in a non-blocking manner.");
      }
      bool _tmpPerformSetup = !_0ab();
      EnsureContainerDns(false, false);
      if (_tmpPerformSetup)
      {
        //perform initial binding/setup 
        Connect();
      }
      try
      {
        SetBaseDn(computersDn);
        SearchComputers();
      }
      finally
      {
        if (_tmpPerformSetup)
        {
          //clean up setup/binding
          Unbind();
        }
      }
    }

    /// <summary>
    /// Builds a modify of unicodePwd on CN=&lt;user&gt;,&lt;baseDn&gt;. Each password is wrapped in
    /// double quotes and encoded as UTF-16LE, so P@ss becomes the 6 characters "P@ss", or 12 bytes.
    /// With a current password the change is a delete of the old value followed by an add of the
    /// new one; without one it is a single replace. baseDn is restored in finally.
    /// </summary>
    private void ApplyPasswordChange(string _new_user_name, string _currPW, string _newPW)
    {
      string _tmpBaseDN;
      _tmpBaseDN = baseDn;
      try
      {
        baseDn = "CN=" + _new_user_name + "," + _tmpBaseDN;
        attributes.Clear();

        if (!StringUtil._jEb(_currPW))
        {
          //add the current unicode pw attribute
          AttributeValue _oldrno = new AttributeValue("unicodePwd");
          string _quoted_curr_passwd = "\"" + _currPW + "\"";
          _oldrno.SetValue(System.Text.Encoding.Unicode.GetBytes(_quoted_curr_passwd));
          _oldrno.SetModOp(ModOpDelete);
          attributes.Add(_oldrno);
        }
        //add the new (clear text) unicode pw 
        {
          AttributeValue _newrno = new AttributeValue("unicodePwd");
          string _quoted_passwd = "\"" + _newPW + "\"";
          _newrno.SetValue(System.Text.Encoding.Unicode.GetBytes(_quoted_passwd));
          _newrno.SetModOp(StringUtil._jEb(_currPW) ? ModOpReplace : ModOpAdd);
          attributes.Add(_newrno);
        }
        StartOperation(14);
      }
      finally
      {
        baseDn = _tmpBaseDN;
      }
    }

    /// <summary>
    /// Passes true to EnsureContainerDns, so when discovery is needed the temporary client gets the
    /// _lId(true) and _HiF(true) calls. After that it follows the usual connect, act and unbind
    /// pattern.
    /// </summary>
    public void ChangePassword(string _user, string _currPW, string _newPW)
    {
      if (_ugA() == 0)
      {

        throw new NativeException(_91B, "This operation cannot be performed in a non-blocking manner.");
      }
      bool _tmpPerformSetup = !_0ab();
      EnsureContainerDns(true, true);
      if (_tmpPerformSetup)
      {
        //perform initial binding/setup 
        Connect();
      }
      try
      {
        SetBaseDn(usersDn);
        ApplyPasswordChange(_user, _currPW, _newPW);
      }
      finally
      {
        if (_tmpPerformSetup)
        {
          //clean up setup/binding
          Unbind();
        }
      }
    }

    public int GetProtocolVersion()
    {
      return protocolVersion;
    }

    public void SetProtocolVersion(int _value)
    {
      protocolVersion = _value;
    }

    /// <summary>
    /// Handles named configuration settings. For each name, e._5We() true returns the current value
    /// as text, and false stores the value carried by e; writes return an empty string. Names not
    /// matched here go to the base class. DomainController (read only) and UseDefaultDC are
    /// recognised only when ByteConstants._bzf() is true; otherwise those names fall through to the
    /// later checks and then to the base.
    /// </summary>
    protected internal override string HandleSettingAccess(PropertyRequest e)
    {
      if (e._iZd("IgnoreUnidentifiedPackets"))
      {
        if (!e._5We())
        {
          ignoreUnidentifiedPackets = e._lqH();
        }
        else
        {
          return ignoreUnidentifiedPackets.ToString() ?? "";
        }
      }
      else if (e._iZd("RequestControls"))
      {
        if (!e._5We())
        {
          // Replaces both request control lists from the text; ParseControls describes the token
          // layout.
          ParseControls(e._wic(), requestControlOids, requestControlValues);
        }
        else
        {
          return FormatControls(requestControlOids, requestControlValues);
        }
      }
      else if (e._iZd("ResponseControls"))
      {
        if (!e._5We())
        {
          ParseControls(e._wic(), responseControlOids, responseControlValues);
        }
        else
        {
          return FormatControls(responseControlOids, responseControlValues);
        }
      }
      else if (e._iZd("MaxAttributes"))
      {
        if (!e._5We())
        {
          maxAttributes = e._oSg();
        }
        else
        {
          return maxAttributes.ToString() ?? "";
        }
      }
      else if (e._iZd("AuthMechanism") || e._iZd("AuthScheme"))
      {
        if (!e._5We())
        {
          // SetAuthMechanism maps out-of-range values to simple. Reads return _lVE() as text.
          SetAuthMechanism(e._oSg());
        }
        else
        {
          return _lVE().ToString() ?? "";
        }
      }
      else if (e._iZd("FriendlyGUID"))
      {
        if (e._5We())
        {
          return GetFriendlyGuid().ToString() ?? "";
        }
        else
        {
          SetFriendlyGuid(e._lqH());
        }
      }
      else if (e._iZd("FriendlySID"))
      {
        if (e._5We())
        {
          return GetFriendlySid().ToString() ?? "";
        }
        else
        {
          SetFriendlySid(e._lqH());
        }
      }
      else if (e._iZd("ListGroupsFilter"))
      {
        if (e._5We())
        {
          return listGroupsFilter;
        }
        else
        {
          listGroupsFilter = e._ZKc();
        }
      }
      else if (e._iZd("ListGroupMembersFilter"))
      {
        if (e._5We())
        {
          return listGroupMembersFilter;
        }
        else
        {
          listGroupMembersFilter = e._ZKc();
        }
      }
      else if (e._iZd("ListComputersFilter"))
      {
        if (e._5We())
        {
          return listComputersFilter;
        }
        else
        {
          listComputersFilter = e._ZKc();
        }
      }
      else if (e._iZd("UsersDN"))
      {
        if (e._5We())
        {
          return usersDn;
        }
        else
        {
          usersDn = e._wic();
        }
      }
      else if (e._iZd("ComputersDN"))
      {
        if (e._5We())
        {
          return computersDn;
        }
        else
        {
          computersDn = e._wic();
        }
      }
      else
      {
        // Looks up the default domain controller fresh on each read and stores nothing.
        if (ByteConstants._bzf() && e._iZd("DomainController") && e._5We())
        {
          return NetworkNative.GetDefaultDomainController(null);
        }
        if (ByteConstants._bzf() && e._iZd("UseDefaultDC"))
        {
          if (e._5We())
          {
            return useDefaultDc.ToString() ?? "";
          }
          else
          {
            useDefaultDc = e._lqH();
          }
        }
        else if (e._iZd("EnableSASLSigning"))
        {
          if (e._5We())
          {
            return enableSaslSigning.ToString() ?? "";
          }
          else
          {
            enableSaslSigning = e._lqH();
          }
        }
        else
        {
          return base.HandleSettingAccess(e);
        }
      }
      return "";
    }

    /// <summary>
    /// After the base update, when _KnE() is true, it pushes ByteConstants._yQc through
    /// OnDataReceived. Complete messages already held in receiveBuffer are then parsed, since
    /// OnDataReceived stops parsing while _KnE() is false.
    /// </summary>
    public override void SetIdleState(bool _value)
    {

      base.SetIdleState(_value);
      if (_KnE() == true)
      {
        OnDataReceived(ByteConstants._yQc, false);
      }

    }

    public bool IsActionIdle()
    {
      return currentAction == 0;
    }

    /// <summary>
    /// Optionally fills the host, then runs the base negotiation. When _WVi is 2, it performs
    /// StartTLS as an extended request: extendedName is the StartTLS OID, startTlsState goes to 1,
    /// and the method spins on _aEi() until OnDataReceived sets state 2 after calling _oHb(). A
    /// ProtocolErrorCode failure while sending, or _0ab() turning false while waiting, is reported
    /// as Explicit SSL Failed; other send errors are rethrown.
    /// </summary>
    internal override void NegotiateStartTls()
    {
      if (useDefaultDc)
      {
        if (string.IsNullOrEmpty(GetHost()))
          SetHost(NetworkNative.GetDefaultDomainController(null));
      }
      base.NegotiateStartTls();
      if (_WVi == 2)
      {
        extendedName = StartTlsOid;
        extendedValue = ByteConstants._yQc;
        startTlsState = 1;
        SetIdleState(true);

        try
        {
          SendRequest(10);
        }
        catch (NativeException ex)
        {
          if (ex._DpE() == ProtocolErrorCode)
          {
            throw new NativeException(ProtocolErrorCode, "Explicit SSL Failed. Protocol Error.");
          }

          throw ex;
        }

        while (startTlsState == 1)
        {
          if (!_0ab())
          {
            throw new NativeException(ProtocolErrorCode, "Explicit SSL Failed. Protocol Error.");
          }

          _aEi();
        }
      }
    }

    /// <summary>
    /// Base session cleanup plus _Pah = 0. RunAction calls this under the lock before each action.
    /// </summary>
    internal override void ClearSession()
    {
      base.ClearSession();
      _Pah = 0;
    }

    public int GetCurrentAction()
    {
      return currentAction;
    }

    /// <summary>
    /// Public entry to RunAction. The listing and password helpers also call it, with codes 11 to
    /// 14 that have no public method of their own.
    /// </summary>
    public void StartOperation(int a)
    {
      RunAction(a);
    }





    /// <summary>
    /// Learns the Users and Computers containers from the root DSE, using a separate client built
    /// with this instance's _lxD and given its _ugA() value. It copies host, port, baseDn (the bind
    /// name) and password, binds, and runs a base-scope search for objectClass=* at the empty DN.
    /// Both DNs come from defaultNamingContext: DC=ex,DC=com gives CN=Users,DC=ex,DC=com and
    /// CN=Computers,DC=ex,DC=com. The helper has no listener, so its search raises no events, and
    /// it unbinds in finally.
    /// </summary>
    private void DiscoverNamingContexts(bool _is_login)
    {
      DirectoryClient _tmpLDAP = new DirectoryClient((object)null, _lxD);

      _tmpLDAP._A1D(_ugA());

      _tmpLDAP.SetHost(GetHost());
      _tmpLDAP.SetPort(GetPort());
      _tmpLDAP.SetBaseDn(GetBaseDn());
      _tmpLDAP.SetPassword(GetPassword());
      // For add or modify work, the helper also gets _lId(true) and _HiF(true) before it binds.
      if (_is_login == true)
      {
        _tmpLDAP._lId(true);
        _tmpLDAP._HiF(true);
      }

      _tmpLDAP.Connect();
      try
      {
        _tmpLDAP.SetBaseDn("");   //rootDSE
        _tmpLDAP.SetSearchScope(0); // SCOPE_BASE
        _tmpLDAP.Search("objectClass=*");

        usersDn = "CN=Users," + _tmpLDAP.GetAttributeValue("defaultNamingContext");
        computersDn = "CN=Computers," + _tmpLDAP.GetAttributeValue("defaultNamingContext");
      }
      finally
      {
        _tmpLDAP.Unbind();
      }
    }

    /// <summary>
    /// Runs discovery only for the container the caller needs and only when that DN is empty. If it
    /// is still empty afterwards, it throws code -1 with a hint to set the setting. One discovery
    /// fills both DNs, so a later call for the other container does not connect again.
    /// </summary>
    private void EnsureContainerDns(bool _is_add_or_modify, bool _is_user)
    {
      if (usersDn.Length == 0 && _is_user == true)
      {
        DiscoverNamingContexts(_is_add_or_modify);
        if (usersDn.Length == 0)
        {
          throw new NativeException(((int)-1), "Failed to find Users DN, please set the 'UsersDN' configuration setting.");
        }
      }
      if (computersDn.Length == 0 && _is_user == false)
      {
        DiscoverNamingContexts(_is_add_or_modify);
        if (computersDn.Length == 0)
        {
          throw new NativeException(((int)-1), "Failed to find Computers DN, please set the 'ComputersDN' configuration setting.");
        }
      }
    }

    /// <summary>
    /// Same as MoveEntry, except the old RDN value is kept: deleteOldRdn is set false and stays
    /// false afterwards.
    /// </summary>
    private void MoveEntryRetainRdn(string _new_parent)
    {
      newSuperior = _new_parent;
      newRdn = GetFirstRdn(baseDn);
      deleteOldRdn = false;
      try
      {
        StartOperation(5);
      }
      finally
      {
        newSuperior = "";
      }
    }

    /// <summary>
    /// Single dispatcher for all actions. Under the _lxD lock it refuses a second action with
    /// BusyErrorCode, clears the session, and calls _85G() when _zLE is 0. When _0ab() is false,
    /// any action other than bind or unbind first runs bind recursively. This works because the
    /// lock is re-entrant and currentAction is still 0 at that point. Result fields and the page
    /// cookie are reset before dispatch, and the finally block returns currentAction to 0.
    /// </summary>
    private void RunAction(int _action)
    {
      // Action 0 calls _M3d() and returns without taking the lock or touching currentAction.
      if (_action == ((int)0))
      {
        _M3d();
        return;
      }
      lock (_lxD)
      {
        if (currentAction != (int)0)
        {
          throw new NativeException(BusyErrorCode, "Busy performing current action.");
        }
        ClearSession();
        if (_zLE == 0)
        {
          _85G();
        }
        if (_0ab() == false && _action != (int)1 && _action != (int)2)
        {
          RunAction(((int)1));
        }
        currentAction = _action;
      }
      matchedDn = "";
      resultDescription = "";
      resultCode = 0;
      pageCookie = ByteConstants._yQc;
      try
      {
        switch (_action)
        {
          default:
            {
              return;
            }
          case ((int)1):
            {
              // Bind. When _0ab() is false, negotiation (StartTLS included) runs first.
              // SetIdleState(true) holds for the exchange, and finally restores the value _KnE()
              // had before. Each round builds a token from the last server challenge and sends it.
              // Rounds repeat while the server answers saslBindInProgress (14), and stop early if
              // the connection is lost.
              bool _tmpSESetting = _KnE();
              try
              {
                if (_0ab() == false)
                {
                  NegotiateStartTls();
                }
                SetIdleState(true);
                saslToken = null;
                do
                {
                  BuildSaslToken();
                  SendRequest(_action);
                  if (!_0ab())
                  {
                    return;
                  }
                }
                while (resultCode == ResultSaslBindInProgress);
                return;
              }
              finally
              {
                SetIdleState(_tmpSESetting);
              }
            }
          // Unbind is sent only when _0ab() is true and is followed by _EsG(false); WriteRequest
          // does not wait for a reply to it.
          case ((int)2):
            {
              if (_0ab() == true)
              {
                SendRequest(_action);
                _EsG(false);
              }
              break;
            }
          case ((int)3):
          case ((int)4):
          case ((int)5):
          case ((int)6):
          case ((int)7):
          case ((int)8):
          case ((int)9):
          case ((int)10):
            {
              SendRequest(_action);
              return;
            }
          // The listing actions send a plain search request. currentAction keeps 11, 12 or 13, so
          // OnDataReceived raises the matching list event for each entry.
          case ((int)11):
          case ((int)12):
          case ((int)13):
            {
              SendRequest(((int)3));
              return;
            }
          // The password change is sent as a modify request (4), while currentAction stays 14.
          case ((int)14):
            {
              SendRequest(((int)4));
              break;
            }
        }
      }
      finally
      {
        // Cleanup under the lock. When _BvD is set and its _DpE() is 201, _GCh(false, true) runs
        // first with its errors ignored, and _LMC() follows. The inner finally frees the action
        // slot and calls _85G() when _zLE is nonzero.
        lock (_lxD)
        {
          try
          {
            if (_BvD != null)
            {
              if (_BvD._DpE() == 201)
              {
                try
                {
                  _GCh(false, true);
                }
                catch (NativeException)
                {
                }
              }
              _LMC();
            }
          }
          finally
          {
            currentAction = 0;
            if (_zLE != 0)
            {
              _85G();
            }
          }
        }
      }
    }


    /// <summary>
    /// Produces the next SASL token in saslToken from the previous challenge, which StringUtil._Fbe
    /// converts to text. DIGEST-MD5 starts a DigestMd5SaslClient on the first round with baseDn,
    /// password and u:&lt;baseDn&gt;, and continues it afterwards. NTLM, 3 and 6 go through the
    /// Kerberos context or _6Gc. Mechanisms without a case produce no token and leave saslToken
    /// null.
    /// </summary>
    private void BuildSaslToken()
    {
      string _tempString = StringUtil._Fbe((saslToken == null ? ByteConstants._yQc : saslToken));
      string _uid = "u:" + GetBaseDn();
      string _token = null;
      switch (_lVE())
      {

        case AuthMechanismDigest:
          {
            if (saslToken == null)
            {
              digestClient = new DigestMd5SaslClient();
              digestClient._AmD(1);
              digestClient._Hrg(_tempString);
              _token = digestClient._qRA(GetBaseDn(), GetPassword(), _uid);
            }
            else
            {
              digestClient._Hrg(_tempString);
              _token = digestClient._khd();
            }
            break;
          }
        case AuthMechanismNtlm:
        case 3:
        case 6:

          {
            // On the first round with signing enabled, _jpc and _iME are set and the sequence
            // counters restart, so this session's signatures begin at 0.
            if (saslToken == null && enableSaslSigning)
            {
              _jpc = true;
              _iME = 65536;
              ResetSigningState();
            }
            // Mechanism 2 is treated as NTLM, and 3 and 6 as Kerberos. The SPN defaults to
            // LDAP/<host> when _fCf() gives none.
            string _itmpMech = (_lVE() == AuthMechanismNtlm ? "NTLM" : "Kerberos");
            string _spn = _fCf();
            if (_spn == null || _spn.Length == 0)
            {
              _spn = "LDAP/" + _qAF();
            }
            if ((StringUtil._8pC(_itmpMech, "Kerberos")) && UsesKerberosSpn() == true)
            {
              string _domain = _sjA("Domain");
              string _user = (StringUtil._jEb(_domain) ? GetBaseDn() : GetBaseDn() + "@" + _domain);
              kerberosContext._o9i(true);
              kerberosContext._WZc(_user);
              kerberosContext._Kp(GetPassword());
              kerberosContext._3Ch(_spn);
              if (StringUtil._jEb(kerberosContext._GcC()))
              {
                kerberosContext._CLI(_qAF());
              }

              kerberosContext._SGe();
              _token = StringUtil._TDH(kerberosContext._yXj());
            }
            else
            {
              _token = _6Gc(_itmpMech, GetBaseDn(), GetPassword(), _spn, _tempString);
            }
            break;
          }
      }
      // The text token is converted back to bytes for the bind request. A null token keeps the
      // credentials field out.
      if (_token != null)
      {
        saslToken = StringUtil._tpd(StringUtil._eXH(_token));
      }
      else
      {
        saslToken = null;
      }
    }


    /// <summary>
    /// Only when _zLE is nonzero, creates a wait slot keyed by the current messageId, which
    /// WriteRequest is about to use. OnDataReceived flags _kNB when the reply arrives, and
    /// WriteRequest spins until then. With _zLE at 0 the request is sent without waiting.
    /// </summary>
    private void SendRequest(int _request)
    {
      _kNB = _zLE != 0 ? new ChannelSlot(messageId) : null;
      WriteRequest(_request, _kNB);
    }
    /// <summary>
    /// Encodes one LDAPMessage (messageId, the protocolOp for _request, then optional controls) and
    /// hands it to _usC. A trace of the operation and its arguments is built alongside and reported
    /// through OnPiTrail with a hex dump. When _ldapListener is present and the request is not
    /// unbind, it loops on _aEi() until the slot is flagged, failing with ProtocolErrorCode if
    /// _0ab() becomes false.
    /// </summary>
    private void WriteRequest(int _request, ChannelSlot _ldapListener)
    {

      TextBuffer _tmpTrace = new TextBuffer();
      // Response controls from an earlier request are dropped, so the lists describe the reply to
      // this one.
      responseControlOids._Egj(0);
      responseControlValues._Egj(0);
      DerWriter _robuf = new DerWriter();

      DerWriter _ldapmsg_vals = new DerWriter();
      DerWriter _searchavs = new DerWriter();
      DerWriter _tmp_robuf;
      // Post-increment: the message carries the old value, which is why the traces print messageId
      // - 1.
      _robuf._8yg(messageId++);
      switch (_request)
      {
        case 1:
          {
            TraceOperation("bindRequest", messageId - 1, _tmpTrace);
            TraceArgument(null, baseDn, _tmpTrace);
            // Bind layout: version and name (baseDn), then either the password under [0] for
            // simple binds, or the SASL mechanism name and optional token under tag 163.
            _ldapmsg_vals._8yg(protocolVersion);
            _ldapmsg_vals._eYF(EncodeString(baseDn));
            if (_lVE() == AuthMechanismSimple)
            {
              TraceArgument("simple", null, _tmpTrace);
              _ldapmsg_vals._fji(EncodeString(password), ContextTag0);
            }
            else
            {
              DerWriter _innerbuf = new DerWriter();
              string _smech = null;
              int _tmpMech = _lVE();
              switch (_tmpMech)
              {
                case AuthMechanismDigest:
                  {
                    _smech = "DIGEST-MD5";
                    TraceArgument("sasl DIGEST-MD5", null, _tmpTrace);
                    break;
                  }
                case AuthMechanismNtlm:
                case 3:
                case 6:
                  {
                    _smech = "GSS-SPNEGO";
                    TraceArgument("sasl GSS-SPNEGO", null, _tmpTrace);
                    break;
                  }
                case SaslExternalMechanism:
                  {
                    _smech = "EXTERNAL";
                    // EXTERNAL sets saslToken itself, so the token check below includes a token
                    // for it.
                    saslToken = ByteConstants._yQc;
                    TraceArgument("sasl EXTERNAL", null, _tmpTrace);
                    break;
                  }
              }
              _innerbuf._eYF(EncodeString(_smech));
              if (saslToken != null)
              {
                _innerbuf._eYF(saslToken);
                TraceArgument("saslToken", FormatBytes(saslToken), _tmpTrace);
              }
              _ldapmsg_vals._gwB(_innerbuf._Bag(), SaslCredentialsTag);
            }
            _ldapmsg_vals._4I(TagBindRequest);
            break;
          }
        case 2:
          {
            TraceOperation("unbindRequest", messageId - 1, _tmpTrace);
            _ldapmsg_vals._tec(TagUnbindRequest);
            break;
          }

        case 3:
          {
            TraceOperation("searchRequest", messageId - 1, _tmpTrace);
            TraceArgument(null, baseDn, _tmpTrace);
            // Search layout: base, scope, derefAliases, sizeLimit, timeLimit, typesOnly (the
            // inverse of returnAttributes), the filter, then the list of attribute names.
            _ldapmsg_vals._eYF(EncodeString(baseDn));
            _ldapmsg_vals._GPI(searchScope);
            _ldapmsg_vals._GPI(derefAliases);
            _ldapmsg_vals._8yg(sizeLimit);
            _ldapmsg_vals._8yg(timeLimit);
            _ldapmsg_vals._2kb(!returnAttributes);
            FilterParser _flt = new FilterParser((EncodeString(searchFilter)), (int)(0));
            _ldapmsg_vals._A6B(_flt.GetEncoded());
            TraceArgument("filter", searchFilter, _tmpTrace);
            // Follow-up pages reuse the snapshot. The first request with pageSize > 0 takes a
            // fresh snapshot of the names it sends.
            if (isPagedContinuation)
            {
              TraceArgument("size", pageSize.ToString() ?? "", _tmpTrace);
              TraceArgument("pageCookie", FormatBytes(pageCookie), _tmpTrace);
              for (int i = 0; i < pagedAttributeNames.Count; i++)
              {
                _searchavs._eYF(EncodeString((string)pagedAttributeNames[i]));
              }
            }
            else
            {
              for (int i = 0; i < GetAttributeCount(); i++)
              {
                _searchavs._eYF(EncodeString(GetAttribute(i).GetName()));
              }
              if (pageSize > 0)
              {
                TraceArgument("size", pageSize.ToString() ?? "", _tmpTrace);
                pagedAttributeNames.Clear();
                for (int i = 0; i < GetAttributeCount(); i++)
                {
                  pagedAttributeNames.Add((GetAttribute(i).GetName()));
                }
              }
            }
            _searchavs._hRi();
            _ldapmsg_vals._A6B(_searchavs);
            _ldapmsg_vals._4I(TagSearchRequest);
            break;
          }
        case 4:
          {
            TraceOperation("modifyRequest", messageId - 1, _tmpTrace);
            TraceArgument(null, baseDn, _tmpTrace);
            _ldapmsg_vals._eYF(EncodeString(baseDn));
            _ldapmsg_vals._A6B(BuildAttributeList(true));
            _ldapmsg_vals._4I(TagModifyRequest);
            break;
          }

        case 5:
          {
            TraceOperation("modifyRDNRequest", messageId - 1, _tmpTrace);
            TraceArgument(null, baseDn, _tmpTrace);
            TraceArgument("newRDN", newRdn, _tmpTrace);
            _ldapmsg_vals._eYF(EncodeString(baseDn));
            _ldapmsg_vals._eYF(EncodeString(newRdn));
            _ldapmsg_vals._2kb(deleteOldRdn);
            if (newSuperior.Length != 0)
            {
              _ldapmsg_vals._fji(EncodeString(newSuperior), ContextTag0);
            }
            _ldapmsg_vals._4I(TagModifyDnRequest);
            break;
          }

        case 6:
          {
            TraceOperation("addRequest", messageId - 1, _tmpTrace);
            TraceArgument(null, baseDn, _tmpTrace);
            _ldapmsg_vals._eYF(EncodeString(baseDn));
            _ldapmsg_vals._A6B(BuildAttributeList(false));
            _ldapmsg_vals._4I(TagAddRequest);
            break;
          }

        case 7:
          {
            TraceOperation("delRequest", messageId - 1, _tmpTrace);
            TraceArgument(null, baseDn, _tmpTrace);
            // Delete carries only the DN, encoded directly under the primitive delete tag.
            _ldapmsg_vals._fji(EncodeString(baseDn), TagDeleteRequest);
            break;
          }

        case 8:
          {
            TraceOperation("compareDNRequest", messageId - 1, _tmpTrace);
            TraceArgument(null, baseDn, _tmpTrace);
            // Compare uses attributes[0] as the assertion, sending its name and raw value.
            // GetAttribute throws code 202 when the list is empty.
            _searchavs._eYF(EncodeString(GetAttribute(0).GetName()));
            _searchavs._eYF(EncodeAttribute(GetAttribute(0), true));
            _searchavs._hRi();
            _ldapmsg_vals._eYF(EncodeString(baseDn));
            _ldapmsg_vals._A6B(_searchavs);
            _ldapmsg_vals._4I(TagCompareRequest);
            break;
          }

        case 9:
          {
            TraceOperation("abandonRequest", messageId - 1, _tmpTrace);
            TraceArgument("abandonMessageId", abandonMessageId.ToString() ?? "", _tmpTrace);
            // Abandon carries only the message id, encoded under its own tag.
            _ldapmsg_vals._wWA(abandonMessageId, TagAbandonRequest);
            break;
          }

        case 10:
          {
            TraceOperation("extendedReq", messageId - 1, _tmpTrace);
            _ldapmsg_vals._4I(TagExtendedRequest);
            _ldapmsg_vals._fji(extendedName, ContextTag0);
            if (extendedValue != null && extendedValue.Length != 0)
            {
              _ldapmsg_vals._fji(extendedValue, ContextTag1);
            }
            break;
          }
      }
      _robuf._A6B(_ldapmsg_vals);

      _tmp_robuf = null;
      // Paging and sort controls are added only to search requests, and only when they have been
      // built. User request controls follow on every request, each as its OID, criticality false,
      // and the value when non-empty. All of them go into one sequence tagged 160, the
      // context-specific constructed [0] of the LDAPMessage controls field.
      if (_request == 3)
      {
        if (pagingControl._mZi() != 0 || sortControl._mZi() != 0)
        {
          _tmp_robuf = new DerWriter();
          _tmp_robuf._A6B(pagingControl);
          _tmp_robuf._A6B(sortControl);
        }
      }

      if (requestControlOids.Count > 0)
      {
        if (_tmp_robuf == null)
        {
          _tmp_robuf = new DerWriter();
        }
        for (int i = 0; i < requestControlOids.Count; i++)
        {
          DerWriter _tmpControlSequence = new DerWriter();
          _tmpControlSequence._eYF((byte[])(requestControlOids[i]));
          _tmpControlSequence._2kb(false);
          byte[] _tmparg = (byte[])(requestControlValues[i]);
          if (_tmparg.Length != 0)
          {
            _tmpControlSequence._eYF(_tmparg);
          }
          _tmpControlSequence._hRi();
          _tmp_robuf._A6B(_tmpControlSequence);
        }
      }
      if (_tmp_robuf != null)
      {
        _tmp_robuf._4I(160);
        _robuf._A6B(_tmp_robuf);
      }
      _robuf._hRi();

      byte[] _buf = _robuf._Bag();
      // Bind requests are never signed. Other requests are wrapped once signing is active, which
      // also advances sendSequence.
      if (_request != 1)
      {
        if (IsSigningActive() == true)
        {
          _buf = WrapOutgoing(_buf);
        }
      }
      _usC(_buf);
      // Masking runs after the bytes are handed to _usC, and only for the trace, when _Gge() is
      // true and the bind is simple.
      if (_Gge() == true && _request == 1)
      {
        if (_lVE() == AuthMechanismSimple)
        {
          _buf = MaskPassword(_buf);
        }
      }
      OnPiTrail(0, _tmpTrace._qsj(), HexDump(_buf));
      // Unbind gets no response, and without a slot there is nothing to wait on.
      if (_request == 2 || _ldapListener == null)
      {
        return;
      }

      while (_ldapListener.IsFlagged() == false)
      {
        if (!_0ab())
        {
          throw new NativeException(ProtocolErrorCode, "Protocol error.");
        }

        _aEi();
      }

    }

    /// <summary>
    /// Overwrites the simple-bind password bytes with '*' in place and returns the same array. It
    /// walks the message with AsnParser past the envelope, message id, bind tag, version and name,
    /// then reads the password's tag and length. The raw data consumed so far gives the password's
    /// offset, so a 6-byte password becomes six asterisks. Any exception leaves the buffer as it
    /// was at that point.
    /// </summary>
    private byte[] MaskPassword(byte[] _inbuf)
    {
      try
      {
        AsnParser _tmpbuf = new AsnParser(_inbuf);
        _tmpbuf.BeginRawData();
        _tmpbuf.BeginSequence();
        _tmpbuf.ReadRawElement();
        _tmpbuf.BeginElement(TagBindRequest);
        _tmpbuf.ReadRawElement();
        _tmpbuf.ReadRawElement();
        _tmpbuf.ReadTag();
        long _tmpLength = _tmpbuf.ReadLength();
        byte[] _t_authsasl = _tmpbuf.EndRawData();
        for (int i = 0; i < _tmpLength; i++)
        {
          _inbuf[_t_authsasl.Length + i] = (byte)'*';
        }
      }
      catch (Exception)
      {
      }
      return _inbuf;
    }

    /// <summary>
    /// Formats bytes as rows of 16 slots: the offset, each byte through StringUtil._sFB, then the
    /// same bytes as characters, with values outside 32..126 shown as '.'. The length is rounded up
    /// to a multiple of 16 and the missing slots are padded with spaces. For example, 20 bytes give
    /// two rows, the second holding 4 bytes and 12 blanks. Rows are separated by _rxG.
    /// </summary>
    private string HexDump(byte[] _buf)
    {
      Asn1Support.TextBuffer _outbuf = new Asn1Support.TextBuffer();
      Asn1Support.TextBuffer _localbuf = new Asn1Support.TextBuffer();
      int _buflen = _buf.Length;
      int _i = (_buflen % 16 == 0 ? _buflen : _buflen + (16 - (_buflen % 16)));
      int _tmpCnt = 0;
      while (_tmpCnt < _i)
      {
        if (_tmpCnt > 0)
        {
          _outbuf.AppendString(_rxG);
        }
        _outbuf.AppendString(StringUtil._sFB(_tmpCnt, ((int)(4)), true));
        _outbuf.AppendString("  ");
        _localbuf.SetLength(0);
        int _j = 0;
        while (_j < 16)
        {
          char _tmpOut;
          if (_tmpCnt < _buflen)
          {
            _outbuf.AppendString(StringUtil._sFB(_buf[_tmpCnt], ((int)(1)), true));
            _tmpOut = ((char)(_buf[_tmpCnt] >= ((int)(32)) && _buf[_tmpCnt] <= ((int)(126)) ? _buf[_tmpCnt] : ((int)(46))));
          }
          else
          {
            _outbuf.AppendString("  ");
            _tmpOut = ' ';
          }
          _outbuf.AppendChar(' ');
          _localbuf.AppendChar(((char)(_tmpOut)));
          _j++;
          _tmpCnt++;
        }
        _outbuf.AppendString("  ").AppendString(_localbuf.ToText());
      }
      return _outbuf.ToText();
    }

    /// <summary>
    /// Trace names for result codes, in the form name(code). Codes without a case, such as 9, give
    /// unknown(9).
    /// </summary>
    private string ResultCodeName(int e)
    {
      switch (e)
      {
        case ((int)(0)):
          return "success(" + e + ")";
        case ((int)(ResultOperationsError)):
          return "operationsError(" + e + ")";
        case ((int)(ResultProtocolError)):
          return "protocolError(" + e + ")";
        case ((int)(ResultTimeLimitExceeded)):
          return "timeLimitExceeded(" + e + ")";
        case ((int)(ResultSizeLimitExceeded)):
          return "sizeLimitExceeded(" + e + ")";
        case ((int)(ResultCompareFalse)):
          return "compareFalse(" + e + ")";
        case ((int)(ResultCompareTrue)):
          return "compareTrue(" + e + ")";
        case ((int)(ResultAuthMethodNotSupported)):
          return "authMethodNotSupported(" + e + ")";
        case ((int)(ResultStrongerAuthRequired)):
          return "strongerAuthRequired(" + e + ")";
        case ((int)(10)):
          return "referral(" + e + ")";
        case ((int)(ResultAdminLimitExceeded)):
          return "adminLimitExceeded(" + e + ")";
        case ((int)(ResultUnavailableCriticalExtension)):
          return "unavailableCriticalExtension(" + e + ")";
        case ((int)(ResultConfidentialityRequired)):
          return "confidentialityRequired(" + e + ")";
        case ((int)(ResultSaslBindInProgress)):
          return "saslBindInProgress(" + e + ")";
        case ((int)(16)):
          return "noSuchAttribute(" + e + ")";
        case ((int)(17)):
          return "undefinedAttributeType(" + e + ")";
        case ((int)(18)):
          return "inappropriateMatching(" + e + ")";
        case ((int)(19)):
          return "constraintViolation(" + e + ")";
        case ((int)(20)):
          return "attributeOrValueExists(" + e + ")";
        case ((int)(21)):
          return "invalidAttributeSyntax(" + e + ")";
        case ((int)(32)):
          return "noSuchObject(" + e + ")";
        case ((int)(33)):
          return "aliasProblem(" + e + ")";
        case ((int)(34)):
          return "invalidDNSyntax(" + e + ")";
        case ((int)(36)):
          return "aliasDereferencingProblem(" + e + ")";
        case ((int)(48)):
          return "inappropriateAuthentication(" + e + ")";
        case ((int)(49)):
          return "invalidCredentials(" + e + ")";
        case ((int)(50)):
          return "insufficientAccessRights(" + e + ")";
        case ((int)(51)):
          return "busy(" + e + ")";
        case ((int)(52)):
          return "unavailable(" + e + ")";
        case ((int)(53)):
          return "unwillingToPerform(" + e + ")";
        case ((int)(54)):
          return "loopDetect(" + e + ")";
        case ((int)(64)):
          return "namingViolation(" + e + ")";
        case ((int)(65)):
          return "objectClassViolation(" + e + ")";
        case ((int)(66)):
          return "notAllowedOnNonLeaf(" + e + ")";
        case ((int)(67)):
          return "notAllowedOnRDN(" + e + ")";
        case ((int)(68)):
          return "entryAlreadyExists(" + e + ")";
        case ((int)(69)):
          return "objectClassModsProhibited(" + e + ")";
        case ((int)(71)):
          return "affectsMultipleDSAs(" + e + ")";
        case ((int)(80)):
          return "other(" + e + ")";
        default:
          return "unknown(" + e + ")";
      }
    }

    /// <summary>
    /// Renders bytes for traces through AuthBuffer with _toj(8) and _CoA(2), then converts the
    /// result with StringUtil._TDH.
    /// </summary>
    private string FormatBytes(byte[] e)
    {
      AuthBuffer _localbuf = new AuthBuffer(null, new object());
      _localbuf._Svi(e);
      _localbuf._toj(((int)(8)));
      _localbuf._CoA(2);
      return StringUtil._TDH(_localbuf._AXh());
    }

    private void TraceOperation(string _name, int _value, TextBuffer _tracebuf)
    {
      _tracebuf._zaI(_name + "(" + _value + ")");
    }

    /// <summary>
    /// Appends one trace argument: nothing when both parts are empty, a quoted value alone, a bare
    /// name alone, or name="value". For example, ("filter", "(cn=a)") appends filter="(cn=a)" after
    /// a space.
    /// </summary>
    private void TraceArgument(string _arg, string _val, TextBuffer _tracebuf)
    {
      if ((StringUtil._jEb(_arg) && StringUtil._jEb(_val)))
      {
        return;
      }
      if (StringUtil._jEb(_arg) && !StringUtil._jEb(_val))
      {
        _tracebuf._zaI(" \"" + _val + "\"");
        return;
      }
      if (!StringUtil._jEb(_arg) && StringUtil._jEb(_val))
      {
        _tracebuf._zaI(" " + _arg);
        return;
      }
      _tracebuf._zaI(" " + _arg + "=\"" + _val + "\"");
    }

    /// <summary>
    /// Groups the flat attribute list into LDAP attribute entries: a named entry starts a group,
    /// and the unnamed entries after it add values. The loop runs to Count inclusive so the last
    /// group is flushed. For modify (e true), each group is wrapped with its ModOp as an enumerated
    /// value; for add it is written bare. For example, [mail=a, (unnamed)=b, cn=c] gives mail {a,
    /// b} and cn {c}. The list is expected to begin with a named entry.
    /// </summary>
    private DerWriter BuildAttributeList(bool e)
    {
      DerWriter _tmpseq = new DerWriter();
      DerWriter _tmpbuf = null;
      DerWriter _tmpatype = null;
      int _tmpType = -1;
      for (int i = 0; i <= GetAttributeCount(); i++)
      {
        if (i == GetAttributeCount() || (GetAttribute(i).GetName()).Length > 0)
        {
          if (_tmpatype != null)
          {
            _tmpatype._4yB();
            _tmpbuf._A6B(_tmpatype);
            _tmpbuf._hRi();
            if (_tmpType != -1)
            {
              DerWriter _tmpaseq = new DerWriter();
              _tmpaseq._wWA(_tmpType, 10);
              _tmpaseq._A6B(_tmpbuf);
              _tmpaseq._hRi();
              _tmpseq._A6B(_tmpaseq);
            }
            else
            {
              _tmpseq._A6B(_tmpbuf);
            }
          }
          _tmpbuf = new DerWriter();
          _tmpatype = new DerWriter();
          if (i < GetAttributeCount())
          {
            _tmpbuf._eYF(EncodeString(GetAttribute(i).GetName()));
            // The operation comes from the group's named entry; later values in the group do not
            // change it.
            _tmpType = (e == true ? GetAttribute(i).GetModOp() : -1);
          }
        }
        if (i < GetAttributeCount())
        {
          byte[] _tmpb = EncodeAttribute(GetAttribute(i), true);
          // During a plain modify (action 4), a delete whose value is null or empty is sent with
          // an empty value set instead of an empty value.
          if (!(currentAction == 4 && _tmpType == ModOpDelete && ((_tmpb != null && _tmpb.Length > 0) == false)))
          {
            _tmpatype._eYF(_tmpb);
          }
        }
      }
      _tmpseq._hRi();
      return _tmpseq;
    }

    /// <summary>
    /// Returns the first RDN of a DN. The attribute part up to '=' is copied verbatim, then the
    /// value up to the first comma that is neither quoted nor escaped; escapes keep their
    /// backslash. For example, CN=Smith\, J,OU=x gives CN=Smith\, J. A DN without such a comma is
    /// returned whole.
    /// </summary>
    private string GetFirstRdn(string e)
    {
      string _t = "";
      bool _fflowAttr = true;
      bool _ffquoted = false;
      for (int i = 0; i < e.Length; i++)
      {
        char _fc;
        _fc = e[i];
        if (_fflowAttr == true)
        {
          if (_fc == '=')
          {
            _fflowAttr = false;
          }
          _t += _fc;
        }
        else if (_ffquoted == true)
        {
          if (_fc == '"')
          {
            _ffquoted = false;
          }
          _t += _fc;
        }
        else
        {
          if (_fc == '"')
          {
            _ffquoted = true;
            _t += _fc;
          }
          else if (_fc == ',')
          {
            _fflowAttr = true;
            break;
          }
          else if (_fc == '\\' && i + 1 < e.Length)
          {
            _t += "\\";
            i++;
            _t += e[i];
          }
          else
          {
            _t += _fc;
          }
        }
      }
      return _t;
    }

    /// <summary>
    /// Replaces attributes with one entry's attribute list. For each attribute, the first value is
    /// stored under the attribute name and every further value as an unnamed entry. maxAttributes
    /// limits the total number of entries, continuation values included: with a cap of 2 and cn {a,
    /// b, c}, the list holds cn=a and an unnamed b. An attribute with no values keeps
    /// ByteConstants._yQc as its first value. The loop ends when _iWD returns null.
    /// </summary>
    private void ParseAttributes(DerWriter _avsbuf)
    {
      attributes = new ObjectList();
      int _flag = 0;
      for (; ; )
      {
        DerWriter _vsbuf = _avsbuf._iWD(_flag, ((int)(447)));
        if (_vsbuf == null)
        {
          return;
        }
        DerWriter _vbuf = _vsbuf._buH(1);
        byte[] _tmpVals = ByteConstants._yQc;
        try
        {
          _tmpVals = _vbuf._Gqh(0);
        }
        catch (NativeException)
        {
        }

        // At the cap the named first value is dropped, and each later value of the same attribute
        // is checked against the cap in turn.
        if (maxAttributes == -1 || attributes.Count < maxAttributes)
        {
          attributes.Add(new AttributeValue(this, DecodeString(_vsbuf._Gqh(0)), _tmpVals, 0));
        }
        int _j = 1;
        for (; ; )
        {
          byte[] _val = _vbuf._cED(_j++, 447);
          if (_val == null)
          {
            break;
          }
          if (maxAttributes != -1)
          {
            if (attributes.Count >= maxAttributes)
            {
              continue;
            }
          }
          attributes.Add(new AttributeValue(this, "", _val, 0));
        }
        _flag++;
      }
    }

    public AttributeValue GetAttribute(int _index)
    {
      CheckAttributeIndex(_index);
      return (AttributeValue)attributes[_index];
    }

    /// <summary>
    /// Throws code 202 for an index outside 0..Count-1. RemoveAttribute does no such check.
    /// </summary>
    internal void CheckAttributeIndex(int _index)
    {
      if (_index < 0 || _index >= attributes.Count)
      {
        throw new NativeException(((int)(202)), "Invalid LDAPAttributeIndex.");
      }
    }

    public ObjectList GetAttributes()
    {
      return attributes;
    }

    public int GetAttributeCount()
    {
      return attributes.Count;
    }

    /// <summary>
    /// Negative counts throw code 202; other counts are passed to _Egj.
    /// </summary>
    private void SetAttributeCount(int _count)
    {
      if (_count < 0)
      {
        throw new NativeException(((int)(202)), "Invalid LDAPAttributeCount.");
      }
      attributes._Egj(_count);
    }

    public void AddAttribute(AttributeValue _r)
    {
      _r.SetCodec(this);
      attributes.Add(_r);
    }

    public void RemoveAttribute(int i)
    {
      attributes.RemoveAt(i);
    }

    public TextValue GetReference(int _index)
    {
      CheckReferenceIndex(_index);
      return (TextValue)references[_index];
    }

    /// <summary>
    /// Besides the range check, it fills a null slot with an empty TextValue, so GetReference
    /// returns a TextValue rather than null.
    /// </summary>
    internal void CheckReferenceIndex(int _index)
    {
      if (_index < 0 || _index >= references.Count)
      {
        throw new NativeException(((int)(202)), "Invalid LDAPReferenceIndex.");
      }
      if (references[_index] == null)
      {
        references._jNC(new TextValue(), _index);
      }
    }

    public ObjectList GetReferences()
    {
      return references;
    }

    public int GetReferenceCount()
    {
      return references.Count;
    }

    public string GetBaseDn()
    {
      return baseDn;
    }

    /// <summary>
    /// Null is stored as an empty string, as in the other string setters here.
    /// </summary>
    public void SetBaseDn(string _arg)
    {
      this.baseDn = _arg != null ? _arg : "";
    }

    public bool GetDeleteOldRdn()
    {
      return deleteOldRdn;
    }

    public void SetDeleteOldRdn(bool _arg)
    {
      deleteOldRdn = _arg;
    }

    public int GetMessageId()
    {
      return messageId;
    }

    public void SetMessageId(int _arg)
    {
      messageId = _arg;
    }

    public string GetNewRdn()
    {
      return newRdn;
    }

    public void SetNewRdn(string _arg)
    {
      newRdn = _arg != null ? _arg : "";
    }

    public string GetPassword()
    {
      return password;
    }

    public void SetPassword(string _arg)
    {
      password = _arg != null ? _arg : "";
    }

    /// <summary>
    /// Makes BuildSaslToken use the kerberosContext path for mechanisms 3 and 6, and turns SASL
    /// signing off for them in IsSigningActive.
    /// </summary>
    public void SetUseKerberosSpn(bool _arg)
    {
      useKerberosSpn = _arg;
    }

    public bool UsesKerberosSpn()
    {
      return useKerberosSpn;
    }

    /// <summary>
    /// Pass-throughs to kerberosContext. InitializeState replaces that object, so these values are
    /// lost on ResetState.
    /// </summary>
    public void SetKerberosRealm(string _name)
    {
      kerberosContext._CLI(_name);
    }

    public string GetKerberosRealm()
    {
      return kerberosContext._GcC();
    }

    public void SetKerberosTicketLifetime(int _argsType)
    {
      kerberosContext._guE(_argsType);
    }

    public int GetKerberosTicketLifetime()
    {
      return kerberosContext._yeg();
    }

    public void SetKerberosDelegation(bool _argsNoLength)
    {
      kerberosContext._6kI(_argsNoLength);
    }

    public bool IsKerberosDelegation()
    {
      return kerberosContext._swD();
    }

    /// <summary>
    /// Keeps 6, 7 and the range 0..3; every other value becomes simple (0). For example, 5 and -1
    /// both store 0.
    /// </summary>
    public override void SetAuthMechanism(int _value)
    {
      if (_value != 6 && _value != 7)
      {
        if (_value < 0 || _value >= 4)
        {
          _value = AuthMechanismSimple;
        }
      }
      base.SetAuthMechanism(_value);
    }

    /// <summary>
    /// The reported encoding follows protocolVersion: UTF-8 from version 3 up, otherwise
    /// TextEncoder._24D().
    /// </summary>
    public override string GetEncodingName()
    {
      if (protocolVersion >= ((int)(3)))
      {
        return "UTF-8";
      }
      else
      {
        return TextEncoder._24D();
      }
    }

    public int GetLastResultCode()
    {
      return resultCode;
    }

    public string GetResultDescription()
    {
      return resultDescription;
    }

    public string GetMatchedDn()
    {
      return matchedDn;
    }

    public int GetDerefAliases()
    {
      return derefAliases;
    }

    public void SetDerefAliases(int _value)
    {
      derefAliases = _value;
    }

    public bool GetReturnAttributes()
    {
      return returnAttributes;
    }

    public void SetReturnAttributes(bool _value)
    {
      returnAttributes = _value;
    }

    public int GetSearchScope()
    {
      return searchScope;
    }

    public void SetSearchScope(int _value)
    {
      searchScope = _value;
    }

    public int GetSizeLimit()
    {
      return sizeLimit;
    }

    public void SetSizeLimit(int _value)
    {
      sizeLimit = _value;
    }

    public int GetTimeLimit()
    {
      return timeLimit;
    }

    public void SetTimeLimit(int _value)
    {
      timeLimit = _value;
    }

    /// <summary>
    /// Host and port are held by the base class; these methods delegate to _qAF and _bkj, and to
    /// _0le and _lFF.
    /// </summary>
    public string GetHost()
    {
      return _qAF();
    }

    public void SetHost(string _value)
    {
      _bkj(_value);
    }

    public int GetPort()
    {
      return _0le();
    }

    public void SetPort(int _value)
    {
      _lFF(_value);
    }

    /// <summary>
    /// Parses a control list from text into two parallel lists, clearing both first. Tokens come in
    /// pairs: an OID, then its value, converted through AuthBuffer with _toj(8) and _CoA(1). A
    /// final OID without a value gets ByteConstants._yQc. OIDs are stored as bytes via
    /// StringUtil._eXH.
    /// </summary>
    public void ParseControls(string _arg, ObjectList _oids, ObjectList _vals)
    {
      Asn1Support.StringTokenizer _tmpBuf = new Asn1Support.StringTokenizer(_arg);
      AuthBuffer _myok = new AuthBuffer(null, _lxD);
      _myok._toj(((int)(8)));

      _oids._Egj(0);
      _vals._Egj(0);
      while (_tmpBuf._s2c())
      {
        string _toid = _tmpBuf._M3c();
        byte[] _falues = ByteConstants._yQc;
        if (_tmpBuf._s2c())
        {
          _myok._NYF(StringUtil._eXH(_tmpBuf._M3c()));
          _myok._CoA(1);
          _falues = _myok._0VC();
        }
        _oids.Add((StringUtil._eXH(_toid)));
        _vals.Add(_falues);
      }
    }

    /// <summary>
    /// Inverse layout of ParseControls: OID and value pairs joined by spaces, each value converted
    /// with _CoA(2), and an empty value written as '-'.
    /// </summary>
    public string FormatControls(ObjectList _oids, ObjectList _vals)
    {
      Asn1Support.TextBuffer _toid = new Asn1Support.TextBuffer();
      AuthBuffer _myok = new AuthBuffer(null, _lxD);
      _myok._toj(((int)(8)));

      for (int _j = 0; _j < _oids.Count; _j++)
      {
        _myok._Svi((byte[])(_vals[_j]));
        _myok._CoA(2);
        if (_j > 0)
        {
          _toid.AppendChar(' ');
        }
        _toid.AppendString(StringUtil._TDH(((byte[])(_oids[_j]))));
        _toid.AppendChar(' ');
        byte[] _a = _myok._AXh();
        string _falues = _a.Length > 0 ? StringUtil._TDH(_a) : "-";
        _toid.AppendString(_falues);
      }
      return _toid.ToText();
    }

    public string GetControlsSpec()
    {
      return controlsSpec;
    }

    /// <summary>
    /// Builds the sort control from the spec's tokens. A leading '-' sets the key's reverse flag
    /// under [1], and any text after '/' becomes the matching rule under [0]. For example, sn
    /// -givenName/ruleX gives two keys: sn without reverse, and givenName reversed with rule ruleX.
    /// An empty spec leaves sortControl empty, so no sort control is sent.
    /// </summary>
    public void SetControlsSpec(string e)
    {
      sortControl = new DerWriter();
      controlsSpec = StringUtil._RQC(e);
      if (controlsSpec.Length == 0)
      {
        return;
      }
      Asn1Support.StringTokenizer _tmpVals = new Asn1Support.StringTokenizer(StringUtil._RQC(controlsSpec));
      DerWriter _tmpSubSeq = new DerWriter();
      while (_tmpVals._s2c())
      {
        string _t = null;
        string _tmpVal = _tmpVals._M3c();
        bool _p = _tmpVal.StartsWith("-", StringComparison.Ordinal);
        if (_p)
        {
          _tmpVal = StringUtil._Oob(_tmpVal, 1);
        }
        int _fi = _tmpVal.IndexOf("/", StringComparison.Ordinal);
        if (_fi != -1)
        {
          _t = StringUtil._Oob(_tmpVal, _fi + 1);
          _tmpVal = StringUtil._kUA(_tmpVal, 0, _fi);
        }
        DerWriter _atmpseq = new DerWriter();
        _atmpseq._eYF(TextEncoder._LSE(_tmpVal));
        if (_t != null)
        {
          _atmpseq._fji(TextEncoder._LSE(_t), ContextTag0);
        }
        _atmpseq._onC(_p, ContextTag1);
        _atmpseq._hRi();
        _tmpSubSeq._A6B(_atmpseq);
      }
      _tmpSubSeq._hRi();
      // Control layout: the OID, criticality false, then the encoded key list as the value.
      sortControl._eYF(SortRequestOid);
      sortControl._2kb(false);
      sortControl._eYF(_tmpSubSeq._Bag());
      sortControl._hRi();
    }

    /// <summary>
    /// Rebuilds the paged-results control from pageSize and the current cookie, with the value as
    /// the sequence {pageSize, pageCookie}. pageSize 0 leaves it empty, so WriteRequest omits it.
    /// </summary>
    internal void BuildPagingControl()
    {
      pagingControl = new DerWriter();
      if (pageSize == 0)
      {
        return;
      }
      DerWriter _tmpVals = new DerWriter();
      _tmpVals._8yg(pageSize);
      _tmpVals._eYF(pageCookie);
      _tmpVals._hRi();
      pagingControl._eYF(PagedResultsOid);
      pagingControl._2kb(false);
      pagingControl._eYF(_tmpVals._Bag());
      pagingControl._hRi();
    }

    public int GetPageSize()
    {
      return pageSize;
    }

    /// <summary>
    /// A new page size also restarts paging from the first page by clearing the cookie.
    /// </summary>
    public void SetPageSize(int _arg)
    {
      pageSize = _arg;
      pageCookie = ByteConstants._yQc;
      BuildPagingControl();
    }

    /// <summary>
    /// Readable text used when a response carries no diagnostic message. Unlisted codes, such as 10
    /// or 14, give an empty string.
    /// </summary>
    internal static string ResultCodeDescription(int _rc)
    {
      switch (_rc)
      {
        case ((int)(0)):
          return "[ok]";
        case ((int)(ResultOperationsError)):
          return "[operations error]";
        case ((int)(ResultProtocolError)):
          return "[protocol error]";
        case ((int)(ResultTimeLimitExceeded)):
          return "[time limit exceeded]";
        case ((int)(ResultSizeLimitExceeded)):
          return "[size limit exceeded]";
        case ((int)(ResultCompareFalse)):
          return "[false]";
        case ((int)(ResultCompareTrue)):
          return "[true]";
        case ((int)(ResultAuthMethodNotSupported)):
          return "[auth method not supported]";
        case ((int)(ResultStrongerAuthRequired)):
          return "[strong auth required]";
        case ((int)(16)):
          return "[no such attribute]";
        case ((int)(17)):
          return "[undefined attribute type]";
        case ((int)(18)):
          return "[inappropriate matching]";
        case ((int)(19)):
          return "[constraint violation]";
        case ((int)(20)):
          return "[attribute or value exists]";
        case ((int)(21)):
          return "[invalid attribute syntax]";
        case ((int)(32)):
          return "[no such object]";
        case ((int)(33)):
          return "[alias problem]";
        case ((int)(34)):
          return "[invalid dn syntax]";
        case ((int)(35)):
          return "[is leaf]";
        case ((int)(36)):
          return "[alias dereferencing problem]";
        case ((int)(48)):
          return "[inappropriate authentication]";
        case ((int)(49)):
          return "[invalid credentials]";
        case ((int)(50)):
          return "[insufficient access rights]";
        case ((int)(51)):
          return "[busy]";
        case ((int)(52)):
          return "[unavailable]";
        case ((int)(53)):
          return "[unwilling to perform]";
        case ((int)(54)):
          return "[loop detect]";
        case ((int)(64)):
          return "[naming violation]";
        case ((int)(65)):
          return "[object class violation]";
        case ((int)(66)):
          return "[not allowed on non leaf]";
        case ((int)(67)):
          return "[not allowed on rdn]";
        case ((int)(68)):
          return "[entry already exists]";
        case ((int)(69)):
          return "[object class mods prohibited]";
        case ((int)(80)):
          return "[other]";
        default:
          return "";
      }
    }

    /// <summary>
    /// Reads each control in the response controls sequence until _buH(j) throws. Element 0 is the
    /// OID. Element 1 is skipped when its tag is 1 (a BOOLEAN criticality), and the element at the
    /// resulting index is stored as the value. A paged-results control sets pageCookie from its
    /// inner sequence and, while pagingControl is active, is left out of the response lists. A
    /// failure in one control is ignored and the next one is read.
    /// </summary>
    internal void ParseResponseControls(DerWriter _controlsbuf)
    {
      DerWriter _tmpbuf, _tmpval = null;
      byte[] _tmpOID, _tmpCritical;
      for (int j = 0; ; j++)
      {
        try
        {
          _tmpbuf = _controlsbuf._buH(((int)(j)));
          _tmpOID = _tmpbuf._Gqh(0);
          int i = 1;
          try
          {
            _tmpval = _tmpbuf._buH(i);
          }
          catch (NativeException)
          {
          }

          if (_tmpval != null && _tmpval._mZi() == 1)
          {
            try
            {
              _tmpval = _tmpbuf._buH(i = i + 1);
            }
            catch (NativeException)
            {
            }
          }
          _tmpCritical = _tmpval != null ? _tmpbuf._Gqh(((int)i)) : ByteConstants._yQc;
        }
        catch (NativeException)
        {
          break;
        }
        try
        {
          if (ByteBuffer2._j1F(_tmpOID, PagedResultsOid))
          {
            _tmpval._3xj();
            pageCookie = _tmpval._Gqh(1);
            if (pagingControl._mZi() != 0)
            {
              continue;
            }
          }
          responseControlOids.Add(_tmpOID);
          responseControlValues.Add(_tmpCritical);
        }
        catch (NativeException)
        {
        }
      }
    }

    /// <summary>
    /// Reads strings from index 0 until _Gqh throws, which is the loop's only exit. The new
    /// references replace the previous list. For a search continuation, each URI raises
    /// OnSearchReference, plus OnSearchResult when fireResultForReferences is set; for result
    /// messages the referral URIs are only stored.
    /// </summary>
    private void ParseReferences(int _tag, DerWriter _robuf, int _status)
    {
      try
      {
        references.Clear();
        int i = 0;
        for (; ; )
        {
          string _ref = DecodeString(_robuf._Gqh(i));
          references.Add(new TextValue(_ref));
          if (_tag == TagSearchResultReference)
          {
            OnSearchReference(_status, _ref);
            if (fireResultForReferences == true)
            {
              OnSearchResult(_status, _ref);
            }
          }
          i++;
        }
      }
      catch (NativeException)
      {
      }
    }

    /// <summary>
    /// When the attribute holds an original string, it is first re-encoded with the current
    /// protocol version and stored as raw bytes, so text values follow EncodeString. e false
    /// returns the decoded value, and e true the raw bytes sent on the wire.
    /// </summary>
    public byte[] EncodeAttribute(AttributeValue _m_V, bool e)
    {
      if (_m_V.GetOriginalString() != null)
      {
        byte[] _tmpval;
        _tmpval = EncodeString(_m_V.GetOriginalString());
        _m_V.SetRawValue(_tmpval);
        _m_V.SetCodec(this);
      }
      if (e == false)
      {
        return _m_V.GetDecodedValue();
      }
      else
      {
        return _m_V.GetRawValue();
      }
    }

    /// <summary>
    /// Text codec chosen by protocolVersion, matching GetEncodingName; used for DNs, names, filters
    /// and values.
    /// </summary>
    public string DecodeString(byte[] e)
    {
      if (protocolVersion >= ((int)(3)))
      {
        return StringUtil._JMG(e);
      }
      else
      {
        return StringUtil._JH(e);
      }
    }

    public byte[] EncodeString(string e)
    {
      if (protocolVersion >= ((int)(3)))
      {
        return StringUtil._sWE(e);
      }
      else
      {
        return StringUtil._txA(e);
      }
    }

    public bool GetFriendlyGuid()
    {
      return friendlyGuid;
    }

    public void SetFriendlyGuid(bool _arg)
    {
      friendlyGuid = _arg;
    }

    public bool GetFriendlySid()
    {
      return friendlySid;
    }

    public void SetFriendlySid(bool _arg)
    {
      friendlySid = _arg;
    }




    /// <summary>
    /// Entry point for received bytes. With signing active and at least one signed request sent,
    /// bytes are unwrapped first; an incomplete frame returns early and stays in unwrapBuffer. The
    /// bytes then join receiveBuffer, and each complete message is parsed while _KnE() is true.
    /// Parsing updates result fields, entries, references or StartTLS state, handles response
    /// controls and paging, flags the wait slot, and traces the message through OnPiTrail. A
    /// NativeException ends the pass and goes to _iQC.
    /// </summary>
    public override void OnDataReceived(byte[] _buf, bool _urgent)
    {
      // The sendSequence > 0 check lets the bind reply, which comes before any wrapped request, be
      // read unwrapped.
      if ((IsSigningActive() == true && sendSequence > 0))
      {
        _buf = UnwrapIncoming(_buf);
        if (_buf == null)
        {
          return;
        }
      }
      receiveBuffer._5bG(_buf);
      try
      {
        while (receiveBuffer._Wr() == true)
        {
          if (!_KnE())
          {
            return;
          }

          DerWriter _robuf = receiveBuffer._2NF();
          int _id = _robuf._1Mf(0);
          // With IgnoreUnidentifiedPackets set, a message whose id differs from the pending
          // request, or that arrives after the request was answered, is skipped and the pass goes
          // on with the next buffered message.
          if (ignoreUnidentifiedPackets == true && _kNB != null)
          {
            if (_kNB.GetIndex() != _id || _kNB.IsFlagged() == true)
            {
              continue;
            }
          }
          DerWriter _vbuf;
          _vbuf = _robuf._buH(1);
          int _tag;
          _tag = _vbuf._mZi();
          TextBuffer _tmpTrace = new TextBuffer();
          switch (_tag)
          {
            case ((int)(TagBindResponse)):
              {
                TraceOperation("bindResponse", _id, _tmpTrace);
                break;
              }
            case ((int)(TagModifyResponse)):
              {
                TraceOperation("modifyResponse", _id, _tmpTrace);
                break;
              }
            case ((int)(TagAddResponse)):
              {
                TraceOperation("addResponse", _id, _tmpTrace);
                break;
              }
            case ((int)(TagDeleteResponse)):
              {
                TraceOperation("delResponse", _id, _tmpTrace);
                break;
              }
            case ((int)(TagModifyDnResponse)):
              {
                TraceOperation("modifyRDNResponse", _id, _tmpTrace);
                break;
              }
            case ((int)(TagCompareResponse)):
              {
                TraceOperation("compareDNResponse", _id, _tmpTrace);
                break;
              }
            case ((int)(TagSearchResultDone)):
              {
                TraceOperation("searchResDone", _id, _tmpTrace);
                break;
              }
            case ((int)(TagSearchResultReference)):
              {
                TraceOperation("searchResRef", _id, _tmpTrace);
                break;
              }
            case ((int)(TagSearchResultEntry)):
              {
                TraceOperation("searchResEntry", _id, _tmpTrace);
                break;
              }
            case ((int)(TagExtendedResponse)):
              {
                TraceOperation("extendedResp", _id, _tmpTrace);
                break;
              }
          }
          // Result-bearing responses: the code, the matched DN and the diagnostic, which falls
          // back to ResultCodeDescription when empty.
          switch (_tag)
          {
            case ((int)(TagBindResponse)):
            case ((int)(TagSearchResultDone)):
            case ((int)(TagModifyResponse)):
            case ((int)(TagAddResponse)):
            case ((int)(TagDeleteResponse)):
            case ((int)(TagModifyDnResponse)):
            case ((int)(TagCompareResponse)):
              {
                resultCode = _vbuf._1Mf(0);
                TraceArgument(ResultCodeName(resultCode), null, _tmpTrace);
                matchedDn = DecodeString(_vbuf._Gqh(1));
                TraceArgument(null, matchedDn, _tmpTrace);
                resultDescription = DecodeString(_vbuf._Gqh(2));
                if (resultDescription.Length == 0)
                {
                  resultDescription = ResultCodeDescription(resultCode);
                }
                else
                {
                  TraceArgument("desc", resultDescription, _tmpTrace);
                }
                // On saslBindInProgress, element 3 holds the server's SASL credentials, kept for
                // the next BuildSaslToken round. The slot is flagged so RunAction's bind loop can
                // send the next token.
                if (resultCode == ((int)(ResultSaslBindInProgress)))
                {
                  saslToken = _vbuf._Gqh(3);
                  TraceArgument("saslToken", FormatBytes(saslToken), _tmpTrace);
                  if (_kNB != null)
                  {
                    _kNB.SetFlagged(true);
                  }
                }
                else
                {
                  // Element 3 is the optional referral; when it is absent the throw is ignored.
                  try
                  {
                    ParseReferences(TagSearchResultDone, _vbuf._buH(3), _id);
                  }
                  catch (Exception)
                  {
                  }
                  // Search done is finished in the paging switch below. Other results raise
                  // OnResult, drop references and release the waiting request.
                  if (_tag != (int)(TagSearchResultDone))
                  {
                    OnResult(_id, matchedDn, resultCode, resultDescription);
                    references = new ObjectList();
                    if (_kNB != null)
                    {
                      _kNB.SetFlagged(true);
                    }
                  }
                }
                break;
              }
            case ((int)(TagSearchResultReference)):
              {
                ParseReferences((int)(TagSearchResultReference), _vbuf, _id);
                break;
              }
            // The entry's DN is kept in matchedDn, and ParseAttributes replaces attributes before
            // the event for the current action is raised.
            case ((int)(TagSearchResultEntry)):
              {
                matchedDn = DecodeString(_vbuf._Gqh(0));
                TraceArgument(null, matchedDn, _tmpTrace);

                {
                  DerWriter _tmpAvs = _vbuf._buH(1);
                  ParseAttributes(_tmpAvs);
                  if (currentAction == 11)
                  {
                    OnGroupEntry(GetAttributeValue("name"), GetAttributeValue("description"), GetAttributeValue("distinguishedName"));
                  }
                  else if (currentAction == 12)
                  {
                    OnUserEntry(GetAttributeValue("name"), GetAttributeValue("description"), GetAttributeValue("lastLogon"), GetAttributeValue("memberOf"), GetAttributeValue("distinguishedName"));
                  }
                  else if (currentAction == 13)
                  {
                    string _t_logon_count = GetAttributeValue("logonCount");
                    // An empty logonCount is reported as 0; a value of 12 gives 12.
                    int _tmp_counter = (_t_logon_count == "" ? 0 : int.Parse(_t_logon_count));
                    OnComputerEntry(GetAttributeValue("name"), GetAttributeValue("operatingSystem"), GetAttributeValue("lastLogon"), _tmp_counter, GetAttributeValue("distinguishedName"));
                  }
                  else
                  {
                    if (!collectingGroups)
                    {
                      OnSearchResult(_id, matchedDn);
                    }
                  }
                }
                break;
              }

            case ((int)(TagExtendedResponse)):
              {
                resultCode = _vbuf._1Mf(0);
                TraceArgument(ResultCodeName(resultCode), null, _tmpTrace);
                matchedDn = DecodeString(_vbuf._Gqh(1));
                TraceArgument(null, matchedDn, _tmpTrace);
                resultDescription = DecodeString(_vbuf._Gqh(2));
                if (resultDescription.Length == 0)
                {
                  resultDescription = ResultCodeDescription(resultCode);
                }
                else
                {
                  TraceArgument("desc", resultDescription, _tmpTrace);
                }
                try
                {
                  extendedName = _vbuf._Gqh(3);
                }
                catch (NativeException)
                {
                  extendedName = ByteConstants._yQc;
                }
                try
                {
                  extendedValue = _vbuf._Gqh(4);
                }
                catch (NativeException)
                {
                  extendedValue = ByteConstants._yQc;
                }
                // While StartTLS is pending, a reply naming another OID or carrying a nonzero code
                // is passed to _N0G as a ProtocolErrorCode error, and the state stays 1. Success
                // calls _oHb() and sets state 2, ending NegotiateStartTls's wait. extendedName and
                // extendedValue are cleared either way, and no OnExtendedResponse is raised for
                // this reply.
                if (startTlsState == 1)
                {
                  //start tls extended response
                  if (extendedName.Length != 0 && !ByteBuffer2._j1F(extendedName, StartTlsOid))
                  {
                    _N0G(new NativeException(ProtocolErrorCode, "Protocol error."));
                  }
                  else if (resultCode != 0)
                  {
                    string _serror = "Cannot establish secure connection. Server error code [" + resultCode + "]";
                    _N0G(new NativeException(ProtocolErrorCode, _serror));
                  }
                  else
                  {
                    _oHb();
                    startTlsState = 2;
                  }
                  extendedName = extendedValue = ByteConstants._yQc;
                }
                else
                {
                  OnExtendedResponse(_id, matchedDn, resultCode, resultDescription, TextEncoder._EgB(extendedName), extendedValue);
                }
                if (_kNB != null)
                {
                  _kNB.SetFlagged(true);
                }
                break;
              }
            // Unknown tags set resultCode to ProtocolErrorCode with the tag in the description,
            // report the error through _N0G, and pass _BvD to _iQC.
            default:
              {
                resultCode = ProtocolErrorCode;
                resultDescription = "unknown response type: " + _vbuf._mZi() + ".";
                TraceArgument(resultDescription, null, _tmpTrace);
                _N0G(new NativeException(ProtocolErrorCode, "LDAP protocol error. " + resultDescription));
                _iQC(_BvD);
                break;
              }
          }
          // For result responses, controls are read from element 2 of the message; when they are
          // missing the throw is ignored.
          switch (_tag)
          {
            case ((int)(TagBindResponse)):
            case ((int)(TagModifyResponse)):
            case ((int)(TagAddResponse)):
            case ((int)(TagDeleteResponse)):
            case ((int)(TagModifyDnResponse)):
            case ((int)(TagCompareResponse)):
              {
                try
                {
                  ParseResponseControls(_robuf._buH(2));
                }
                catch (NativeException)
                {
                }
                break;
              }
            case ((int)(TagSearchResultDone)):
              {
                // The cookie is cleared before the controls are read, so a final page with no
                // cookie or an empty one ends paging.
                pageCookie = ByteConstants._yQc;
                try
                {
                  ParseResponseControls(_robuf._buH(2));
                }
                catch (NativeException)
                {
                }
                // A non-empty cookie means more pages. OnSearchPage receives a one-element array
                // that the handler can set true to stop. If paging is active and not stopped, the
                // control is rebuilt with the new cookie and the next page is sent at once without
                // a new wait slot, so the original request stays pending. Otherwise the slot is
                // flagged.
                if (pageCookie.Length > 0)
                {
                  TraceArgument("pageCookie", FormatBytes(pageCookie), _tmpTrace);
                  bool[] _doSearch = new bool[1];
                  OnSearchPage(_id, matchedDn, resultCode, resultDescription, _doSearch);
                  if (pagingControl._mZi() != 0 && !_doSearch[0])
                  {
                    BuildPagingControl();
                    try
                    {
                      isPagedContinuation = true;
                      WriteRequest(3, null);
                    }
                    finally
                    {
                      isPagedContinuation = false;
                    }
                  }
                  else
                  {
                    if (_kNB != null)
                    {
                      _kNB.SetFlagged(true);
                    }
                  }
                }
                else
                {
                  // Last page or an unpaged search: OnSearchComplete fires, the paging control is
                  // rebuilt from the cleared cookie for the next search, and references are
                  // dropped.
                  OnSearchComplete(_id, matchedDn, resultCode, resultDescription);
                  BuildPagingControl();
                  references = new ObjectList();
                  if (_kNB != null)
                  {
                    _kNB.SetFlagged(true);
                  }
                }
                break;
              }
          }
          // Direction 1 marks received data; WriteRequest uses 0 for sent data.
          OnPiTrail(1, _tmpTrace._qsj(), HexDump(_robuf._fKd));
        }
      }
      catch (NativeException _e)
      {
        _iQC(_e);
      }
      receiveBuffer._AQC();
    }


    private void ResetSigningState()
    {
      sendSequence = 0;
      receiveSequence = 0;
      unwrapBuffer = new ByteBuffer2();
    }

    /// <summary>
    /// Signing applies only when it is enabled and the mechanism is NTLM (2), or 3 or 6 without the
    /// Kerberos SPN path.
    /// </summary>
    private bool IsSigningActive()
    {
      return (enableSaslSigning == true && (_lVE() == AuthMechanismNtlm || ((_lVE() == 3 || _lVE() == 6) && !UsesKerberosSpn())));
    }

    /// <summary>
    /// Signs the message with _9Sb using the current sendSequence, then frames the result with its
    /// length in front; UnwrapIncoming reads that length back from the first four bytes. Each call
    /// advances sendSequence by one.
    /// </summary>
    private byte[] WrapOutgoing(byte[] _outbuf)
    {
      byte[] _tmpSig = StringUtil._96E(_9Sb(_outbuf, sendSequence, true));
      sendSequence = sendSequence + 1;
      FrameBuffer _tmpbuf = new FrameBuffer();
      _tmpbuf._SdB((int)(_tmpSig.Length));
      _tmpbuf._7ph(_tmpSig);
      return _tmpbuf._u7I();
    }

    /// <summary>
    /// Collects frame bytes in unwrapBuffer and returns null until at least one whole frame (a
    /// 4-byte length plus that many bytes) is present; leftover bytes stay buffered. Each frame is
    /// removed and decoded by _XGe with receiveSequence, which then advances. With a 4+30-byte
    /// frame and 10 more bytes buffered, the first frame is returned and the 10 bytes wait for the
    /// rest of the next frame.
    /// </summary>
    private byte[] UnwrapIncoming(byte[] _inbuf)
    {
      unwrapBuffer._j6j(_inbuf);
      if (unwrapBuffer._a7F() < 4)
      {
        return null;
      }
      FrameBuffer _robuf = new FrameBuffer(unwrapBuffer._fRH(0, 4));
      int _encLen = _robuf._HnH();
      if (unwrapBuffer._a7F() < 4 + _encLen)
      {
        return null;
      }
      string _tmpEnc = StringUtil._TDH(StringUtil._Joh(unwrapBuffer._fRH(4, 4 + _encLen), false));
      unwrapBuffer._Vnh(0, 4 + _encLen);
      bool[] _noRemoveZeroByte = new bool[1];
      string _tmpus = _XGe(_tmpEnc, receiveSequence, _noRemoveZeroByte);
      receiveSequence = receiveSequence + 1;
      byte[] _tmpOut = StringUtil._96E(_tmpus);
      // Any further whole frames already buffered are unwrapped and appended in order.
      byte[] _next = UnwrapIncoming(ByteConstants._yQc);
      if (_next != null)
      {
        byte[] _joined = new byte[_tmpOut.Length + _next.Length];
        Array.Copy(_tmpOut, 0, _joined, 0, _tmpOut.Length);
        Array.Copy(_next, 0, _joined, _tmpOut.Length, _next.Length);
        _tmpOut = _joined;
      }
      return _tmpOut;
    }

    /// <summary>
    /// The event methods forward to eventListener when one is attached, and are virtual so
    /// subclasses can intercept them.
    /// </summary>
    public override void OnConnected(int _connStatus, string _description)
    {
      if (eventListener != null)
      {
        eventListener.FireConnected(_connStatus, _description);
      }
    }

    /// <summary>
    /// The certificate issuer is not passed on; the listener gets only host, port and protocol.
    /// </summary>
    public override void OnConnectionStatus(string _host, int _port, string _secureProtocol, string _certIssuer)
    {
      if (eventListener != null)
      {
        eventListener.FireConnectionStatus(_host, _port, _secureProtocol);
      }
    }

    public override void OnDisconnected(int _statusCode, string _description)
    {
      if (eventListener != null)
      {
        eventListener.FireDisconnected(_statusCode, _description);
      }
    }

    public override void OnError(int _errorCode, string _description)
    {
      if (eventListener != null)
      {
        eventListener.FireError(_errorCode, _description);
      }
    }

    public virtual void OnResult(int _connectionId, string _matchedDN, int _resultCode, string _diagnosticMessage)
    {
      if (eventListener != null)
      {
        eventListener.FireResult(_connectionId, _matchedDN, _resultCode, _diagnosticMessage);
      }
    }

    public virtual void OnSearchResult(int _connectionId, string _dN)
    {
      if (eventListener != null)
      {
        eventListener.FireSearchResult(_connectionId, _dN);
      }
    }

    public virtual void OnSearchReference(int _connectionId, string _context)
    {
      if (eventListener != null)
      {
        eventListener.FireSearchResultReference(_connectionId, _context);
      }
    }

    public virtual void OnSearchComplete(int _connectionId, string _matchedDN, int _resultCode, string _diagnosticMessage)
    {
      if (eventListener != null)
      {
        eventListener.FireSearchComplete(_connectionId, _matchedDN, _resultCode, _diagnosticMessage);
      }
    }

    /// <summary>
    /// _doSearch is a one-element out flag: setting it true stops automatic paging in
    /// OnDataReceived.
    /// </summary>
    public virtual void OnSearchPage(int _connectionId, string _matchedDN, int _resultCode, string _diagnosticMessage, bool[] _doSearch)
    {
      if (eventListener != null)
      {
        eventListener.FireSearchPage(_connectionId, _matchedDN, _resultCode, _diagnosticMessage, _doSearch);
      }
    }

    public virtual void OnExtendedResponse(int _connectionId, string _matchedDN, int _resultCode, string _diagnosticMessage, string _oID, byte[] _tValue)
    {
      if (eventListener != null)
      {
        eventListener.FireExtendedResponse(_connectionId, _matchedDN, _resultCode, _diagnosticMessage, _oID, _tValue);
      }
    }

    /// <summary>
    /// Receives every request and response trace with its hex dump; direction 0 is sent data, 1
    /// received.
    /// </summary>
    public virtual void OnPiTrail(int _direction, string _osb, string _robuf)
    {
      if (eventListener != null)
      {
        eventListener.FirePITrail(_direction, _osb, _robuf);
      }
    }

    public virtual void OnGroupEntry(string _name, string _description, string _dN)
    {
      if (eventListener != null)
      {
        eventListener.FireGroupList(_name, _description, _dN);
      }
    }

    public virtual void OnUserEntry(string _name, string _description, string _lastLogon, string _memberOf, string _dN)
    {
      if (eventListener != null)
      {
        eventListener.FireUserList(_name, _description, _lastLogon, _memberOf, _dN);
      }
    }

    /// <summary>
    /// OnDataReceived passes operatingSystem in the _description position.
    /// </summary>
    public virtual void OnComputerEntry(string _name, string _description, string _lastLogon, int _logonCount, string _dN)
    {
      if (eventListener != null)
      {
        eventListener.FireComputerList(_name, _description, _lastLogon, _logonCount, _dN);
      }
    }
  }

}
