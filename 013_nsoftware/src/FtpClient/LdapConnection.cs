/*
 * Implements an LDAP client on the connection that FileAttachable provides. Public methods store
 * request parameters in fields and call ExecuteOperationAsync with an operation code.
 * PerformOperationAsync binds first when ax() is false, and SendOperationAsync BER-encodes the
 * request, sends it through K and, when a ControlSet is pending, polls xI() until the reply
 * completes it. Replies pass through SendPacketAsync, which parses each message from
 * _ReceiveBuffer, updates the result, attribute, referral and paging-cookie fields, and raises
 * events on the ILdapSearchEvents sink. Directory listings and password changes reuse the search
 * and modify codes, and _State tells the receive side which listing event to raise per entry.
 */
namespace FtpClient
{
	using System;
	using System.Text;
	using System.Threading.Tasks;

	internal sealed class LdapConnection : FileAttachable
	{
		/// <summary>
		/// Start-TLS progress: 0 when unused, set to 1 by ConnectCoreAsync while the extended
		/// request is outstanding, and set to 2 by the extendedResp handler once xV() has
		/// completed.
		/// </summary>
		private int _SecureState = 0;
		/// <summary>
		/// Carries SASL bytes both ways. A saslBindInProgress reply (result 14) stores the server
		/// token here, and ComputeSaslToken then replaces it with the next client token, or with
		/// null when the scheme yields none.
		/// </summary>
		private byte[] _SASLData = null;
		/// <summary>
		/// DIGEST-MD5 state. It is created on the first bind round (when _SASLData is null) and
		/// reused for the rounds after it, so it must live between ComputeSaslToken calls.
		/// </summary>
		private DigestMd5Auth _CCache = null;

		private int _ProtocolVersion = 3;
		/// <summary>
		/// Code of the operation in progress, 0 when idle. PerformOperationAsync rejects a new
		/// operation while it is nonzero, and SendPacketAsync reads the values 11, 12 and 13 to
		/// pick the listing event for each entry.
		/// </summary>
		private int _State = 0;
		private int _AbandonMessageId = 0;
		/// <summary>
		/// ID for the next outgoing message. SendOperationAsync writes it and then increments it,
		/// so after Initialize the IDs run 1, 2, 3, one per request.
		/// </summary>
		private int _MessageId = 1;
		/// <summary>
		/// Cap on the entries ParseAttributes keeps per search entry, with every value counted. -1
		/// means no cap.
		/// </summary>
		private int _MaxAttributes = -1;

		/// <summary>
		/// Holds the attributes to send, or those of the last parsed entry. Each named entry is
		/// followed by entries named "" that hold further values of the same attribute.
		/// </summary>
		private ObjectList _Attributes = new ObjectList();
		/// <summary>
		/// Attribute names copied when a paged search starts. Follow-up page requests reuse them
		/// because ParseAttributes replaces _Attributes with entry data between pages.
		/// </summary>
		private ObjectList _PagedAttributes = new ObjectList();
		private ObjectList _Referrals = new ObjectList();

		/// <summary>
		/// When true, each URL in a searchResRef is also raised as a search result.
		/// </summary>
		private bool _ReferralsAsResults = false;
		/// <summary>
		/// True only while SendPacketAsync sends a follow-up page request. It makes
		/// SendOperationAsync take the attribute list from _PagedAttributes.
		/// </summary>
		private bool _Paging = false;

		/// <summary>
		/// Serves as the bind DN, the search base and the target of the modify, add, delete,
		/// compare and modifyRDN requests. Helpers that change it for one request restore it in a
		/// finally block.
		/// </summary>
		private string _CurrentDN = "";
		private string _NewRDN = "";
		private bool _DeleteOldRDN = true;
		private string _NewSuperior = "";
		private string _Password = "";

		private int _ResultCode = 0;
		private string _ResultDesc = "";
		private string _MatchedDN = "";

		private int _DerefPolicy = 0;
		private string _Filter = "";
		private bool _ReturnValues = true;
		/// <summary>
		/// LDAP search scope enumeration: 0 is the base object and 2 the whole subtree.
		/// </summary>
		private int _Scope = 2;
		private int _SizeLimit = 0;
		private int _TimeLimit = 0;

		/// <summary>
		/// Accumulates received bytes across SendPacketAsync calls, so a message split over several
		/// reads is parsed only once it is complete.
		/// </summary>
		private BerCodec _ReceiveBuffer = new BerCodec(ILicenseGate.D);

		// sorting
		private string _SortSpec = "";
		/// <summary>
		/// Sort control built by SetControls. It stays a fresh codec when no sort spec is set.
		/// </summary>
		private BerCodec _SortControl = new BerCodec();

		// paging
		private int _PageSize = 0;
		/// <summary>
		/// Cookie from the last paged-results response control, sent back in the next page request.
		/// It is reset at the start of each operation and at each searchResDone.
		/// </summary>
		private byte[] _PagingCookie = ILicenseGate.D;
		private BerCodec _PagingControl = new BerCodec();

		// extended operations
		private byte[] _ExtendedOid = ILicenseGate.D;
		private byte[] _ExtendedValue = ILicenseGate.D;

		/// <summary>
		/// When true, SendPacketAsync skips replies that do not belong to the pending ControlSet.
		/// </summary>
		private bool _IgnoreUnidentified = false;
		/// <summary>
		/// The response lists are cleared before every request and refilled from the replies. The
		/// request lists are paired by index, and their controls are added to every outgoing
		/// message.
		/// </summary>
		private ObjectList _ResponseControls = new ObjectList();
		private ObjectList _ResponseControlValues = new ObjectList();
		private ObjectList _RequestControls = new ObjectList();
		private ObjectList _RequestControlValues = new ObjectList();

		private bool _FriendlyGUID = false;
		private bool _FriendlySID = false;

		// directory listings
		private bool _SuppressSearchResults = false;
		/// <summary>
		/// Listing filters may be stored with or without outer parentheses; the listing helpers add
		/// them unless the text already starts with "(" and ends with ")".
		/// </summary>
		private string _FilterGroups = "objectclass=group";
		private string _FilterGroupMembers = "objectclass=user";
		private string _FilterComputers = "objectclass=computer";

		/// <summary>
		/// Container DNs for the user and computer listings. They stay empty until set through
		/// UsersDN or ComputersDN, or until InitializeContainersAsync finds them.
		/// </summary>
		private string _NowUsersDN = "";
		private string _NowComputersDN = "";

		/// <summary>
		/// Event target. It is null unless the constructor's inst or SetEventSink supplies an
		/// ILdapSearchEvents, and every Raise method does nothing while it is null.
		/// </summary>
		private ILdapSearchEvents NotifyInterface = null;

		private bool _UseDefaultDC = false;

		// special member for thread safety
		private System.Threading.SemaphoreSlim _clientSemaphore = new System.Threading.SemaphoreSlim(1, 1);

		/// <summary>
		/// Takes the event target from inst when it implements ILdapSearchEvents, then applies the
		/// defaults through Initialize.
		/// </summary>
		public LdapConnection(object inst, object mgr):base(inst, mgr)
		{
			if (inst is ILdapSearchEvents)
			{
				this.NotifyInterface = (ILdapSearchEvents) inst;
			}
			Initialize();
		}

		/// <summary>
		/// Puts every field back to its constructed default by rerunning Initialize.
		/// </summary>
		public override async Task ResetAsync()
		{
			Initialize();
		}

		/// <summary>
		/// Must assign the same values as the field initializers above, since ResetAsync relies on
		/// it to return to the constructed state.
		/// </summary>
		private void Initialize()
		{
			_SecureState = 0;
			_SASLData = null;
			_CCache = null;
			_ProtocolVersion = 3;
			_State = 0;
			_AbandonMessageId = 0;
			_MessageId = 1;
			_MaxAttributes = -1;
			_Attributes = new ObjectList();
			_PagedAttributes = new ObjectList();
			_Referrals = new ObjectList();
			_ReferralsAsResults = false;
			_Paging = false;
			_CurrentDN = "";
			_NewRDN = "";
			_DeleteOldRDN = true;
			_NewSuperior = "";
			_Password = "";
			_ResultCode = 0;
			_ResultDesc = "";
			_MatchedDN = "";
			_DerefPolicy = 0;
			_Filter = "";
			_ReturnValues = true;
			_Scope = 2;
			_SizeLimit = 0;
			_TimeLimit = 0;
			_ReceiveBuffer = new BerCodec(ILicenseGate.D);
			_SortSpec = "";
			_SortControl = new BerCodec();
			_PageSize = 0;
			_PagingCookie = ILicenseGate.D;
			_PagingControl = new BerCodec();
			_ExtendedOid = ILicenseGate.D;
			_ExtendedValue = ILicenseGate.D;
			_IgnoreUnidentified = false;
			_ResponseControls = new ObjectList();
			_ResponseControlValues = new ObjectList();
			_RequestControls = new ObjectList();
			_RequestControlValues = new ObjectList();
			_FriendlyGUID = false;
			_FriendlySID = false;
			_UseDefaultDC = false;

			// connection settings
			try
			{
				// 389 is the standard LDAP port. jR is the same call SetPort makes, and an
				// EngineException from it is swallowed so that initialization always reaches the
				// lines below.
				jR(389);
			}
			catch (EngineException)
			{
			}

			U(60);
			dsr = 389;
		}

		/// <summary>
		/// Replaces the event target only when the new sink implements ILdapSearchEvents. The base
		/// class receives every sink.
		/// </summary>
		public override void SetEventSink(object sink)
		{
			if (sink is ILdapSearchEvents)
			{
				NotifyInterface = (ILdapSearchEvents) sink;
			}
			base.SetEventSink(sink);
		}

		// properties
		public async Task<string> GetAttributeAsync(string attribute)
		{
			// Returns the first value of the first attribute whose name equals the argument
			// exactly (ordinal, case-sensitive). Further values, stored under "", are not
			// returned. For example, with ("memberOf", A) followed by ("", B), asking for
			// "memberOf" yields A only. No match yields "".
			for (int i = 0; i < _Attributes.Count; i++)
			{
				if (((LdapAttribute)_Attributes[i]).bW().Equals(attribute))
				{
					return DecodeString(GetAttributeValue((LdapAttribute)_Attributes[i], false));
				}
			}

			return "";
		}

		/// <summary>
		/// Sends an abandonRequest (code 9) for messageId. The request consumes a message ID of its
		/// own like any other.
		/// </summary>
		public async Task AbandonAsync(int messageId)
		{
			_AbandonMessageId = messageId;
			await ExecuteOperationAsync(9);
		}

		/// <summary>
		/// Runs code 6, which SendOperationAsync encodes as an addRequest for _CurrentDN carrying
		/// _Attributes.
		/// </summary>
		public async Task StartAsync()
		{
			await ExecuteOperationAsync(6);
		}

		/// <summary>
		/// Runs code 1, the bind path of PerformOperationAsync. That path connects first when ax()
		/// is false and repeats bind rounds while SASL needs them.
		/// </summary>
		public async Task DisconnectAsync()
		{
			await ExecuteOperationAsync(1);
		}

		/// <summary>
		/// Runs code 8, a compare request built from the name and value of the first attribute.
		/// </summary>
		public async Task RefreshAsync()
		{
			await ExecuteOperationAsync(8);
		}

		/// <summary>
		/// Runs code 7, a delRequest that names _CurrentDN.
		/// </summary>
		public async Task ReadRootDseAsync()
		{
			await ExecuteOperationAsync(7);
		}

		/// <summary>
		/// Runs code 4, a modifyRequest for _CurrentDN with the changes held in _Attributes.
		/// </summary>
		public async Task UnbindAsync()
		{
			await ExecuteOperationAsync(4);
		}

		/// <summary>
		/// Sends modifyRDN (code 5), giving _CurrentDN the RDN newRdn under its present parent.
		/// Clearing _NewSuperior keeps the newSuperior field out of the request, and _DeleteOldRDN
		/// is sent as currently set.
		/// </summary>
		public async Task SearchByNameAsync(string newRdn)
		{
			_NewRDN = newRdn;
			_NewSuperior = "";
			await ExecuteOperationAsync(5);
		}

		/// <summary>
		/// Moves _CurrentDN under newSuperior and keeps its own first RDN. For example, "CN=a,OU=x"
		/// with "OU=y" sends newRDN "CN=a". _NewSuperior is cleared afterwards even on failure, so
		/// later renames do not carry it.
		/// </summary>
		public async Task SearchDnAsync(string newSuperior)
		{
			_NewSuperior = newSuperior;
			_NewRDN = GetFirstRdn(_CurrentDN);
			_DeleteOldRDN = true;
			try
			{
				await ExecuteOperationAsync(5);
			}
			finally
			{
				_NewSuperior = "";
			}
		}

		/// <summary>
		/// Normalizes the filter before searching (code 3). "cn=x" becomes "(cn=x)", "(cn=x)" is
		/// kept, and null gives an empty filter. Only the first and last characters are tested, so
		/// "(a)(b)" is also kept as it is.
		/// </summary>
		public async Task SearchFilterAsync(string filter)
		{
			if (filter == null)
			{
				_Filter = "";
			}
			else
			{
				if ((!(filter.StartsWith("(", System.StringComparison.Ordinal))) || (!(filter.EndsWith(")", System.StringComparison.Ordinal))))
				{
					_Filter = "(" + filter + ")";
				}
				else
				{
					_Filter = filter;
				}
			}

			await ExecuteOperationAsync(3);
		}

		public async Task SearchOneAsync()
		{
			await ExecuteOperationAsync(2);
		}

		/// <summary>
		/// Stores the OID and value for an extended request (code 10). A null or empty value makes
		/// SendOperationAsync leave out the requestValue field.
		/// </summary>
		public async Task ExtendedRequestAsync(string oid, byte[] value)
		{
			_ExtendedOid = ByteSlicer.P(oid);
			_ExtendedValue = value;
			await ExecuteOperationAsync(10);
		}

		/// <summary>
		/// Runs code 11: PerformOperationAsync sends a search but leaves _State at 11, so each
		/// searchResEntry raises RaiseGroupList instead of RaiseSearchResult.
		/// </summary>
		private async Task ListGroupsCoreAsync()
		{
			if (!_FilterGroups.StartsWith("(", System.StringComparison.Ordinal) || !_FilterGroups.EndsWith(")", System.StringComparison.Ordinal))
			{
				_Filter = "(" + _FilterGroups + ")";
			}
			else
			{
				_Filter = _FilterGroups;
			}

			await ExecuteOperationAsync(11);
		}

		/// <summary>
		/// Lists groups under the Users container. The same steps appear in the other four public
		/// listing wrappers: o() equal to 0 is rejected with 702, and the container DN is resolved
		/// before any bind, on a probe connection of its own. When ax() was false at entry, a bind
		/// (DisconnectAsync) runs here and an unbind (SearchOneAsync) runs in finally, so a
		/// connection opened here closes even if the listing throws.
		/// </summary>
		public async Task LoginAsync()
		{
			if (((ITimeoutProvider)this).o() == 0)
			{
				throw new EngineException(702, "This operation cannot be performed in a non-blocking manner.");
			}

			bool connect = !ax();
			await ValidateContainersAsync(false, true);
			if (connect)
			{
				await DisconnectAsync();
			}

			try
			{
				// The search base becomes the Users container before the group search.
				SetBaseDn(_NowUsersDN);
				await ListGroupsCoreAsync();
			}
			finally
			{
				if (connect)
				{
					await SearchOneAsync();
				}
			}
		}

		/// <summary>
		/// Builds an AND filter of the member filter and a group test, then runs code 12 so that
		/// each entry raises RaiseUserList. Example: "objectclass=user", group "Admins" and base
		/// "CN=Users,DC=ex" give "(&amp;(objectclass=user)(memberOf=CN=Admins,CN=Users,DC=ex))".
		/// </summary>
		private async Task ListGroupMembersCoreAsync(string groupName)
		{
			if (!_FilterGroupMembers.StartsWith("(", System.StringComparison.Ordinal) || !_FilterGroupMembers.EndsWith(")", System.StringComparison.Ordinal))
			{
				// The group name "Domain Users" is matched through primaryGroupID=513 rather than
				// through a memberOf value.
				if (groupName.Equals("Domain Users"))
				{
					_Filter = "(&(" + _FilterGroupMembers + ")(primaryGroupID=513))";
				}
				else
				{
					_Filter = "(&(" + _FilterGroupMembers + ")(memberOf=CN=" + EscapeFilterValue(groupName) + "," + EscapeFilterValue(_CurrentDN) + "))";
				}
			}
			else
			{
				// The stored filter already has its parentheses here, so it is placed after "(&"
				// without another pair.
				if (groupName.Equals("Domain Users"))
				{
					_Filter = "(&" + _FilterGroupMembers + "(primaryGroupID=513))";
				}
				else
				{
					_Filter = "(&" + _FilterGroupMembers + "(memberOf=CN=" + EscapeFilterValue(groupName) + "," + EscapeFilterValue(_CurrentDN) + "))";
				}
			}

			await ExecuteOperationAsync(12);
		}

		/// <summary>
		/// Lists the members of groupName under the Users container, using the connect, discover
		/// and unbind steps described at LoginAsync.
		/// </summary>
		public async Task SearchByDnAsync(string groupName)
		{
			if (((ITimeoutProvider)this).o() == 0)
			{
				throw new EngineException(702, "This operation cannot be performed in a non-blocking manner.");
			}

			bool connect = !ax();
			await ValidateContainersAsync(false, true);
			if (connect)
			{
				await DisconnectAsync();
			}

			try
			{
				SetBaseDn(_NowUsersDN);
				await ListGroupMembersCoreAsync(groupName);
			}
			finally
			{
				if (connect)
				{
					await SearchOneAsync();
				}
			}
		}

		/// <summary>
		/// Raises a group event for each group of one user: it finds the user entry, collects its
		/// memberOf values, searches each group by DN, and adds "Domain Users" when primaryGroupID
		/// is 513.
		/// </summary>
		private async Task GetUserGroupsCoreAsync(string user)
		{
			_SuppressSearchResults = true;
			string originalDN = _CurrentDN;

			try
			{
				// Finds the user entry by its DN under _CurrentDN, which leaves _Attributes
				// holding that entry's attributes for the scan below.
				await SearchFilterAsync("(&(objectClass=user)(distinguishedName=CN=" + EscapeFilterValue(user) + "," + EscapeFilterValue(_CurrentDN) + "))");
				await ExecuteOperationAsync(3);

				ObjectList groups = new ObjectList();
				// primaryGroupID is read now because the group loop clears _Attributes.
				string primaryGroupID = await GetAttributeAsync("primaryGroupID");

				// The named memberOf entry and the "" entries after it form the value list. For
				// example, ("memberOf", G1), ("", G2), ("cn", x) collects [G1, G2]. The scan stops
				// after the first memberOf run.
				for (int i = 0; i < _Attributes.Count; i++)
				{
					if (((LdapAttribute)_Attributes[i]).bW().Equals("memberOf"))
					{
						groups.Add(DecodeString(GetAttributeValue((LdapAttribute)_Attributes[i], false)));
						i++;
						while (i < _Attributes.Count && ((LdapAttribute)_Attributes[i]).bW().Equals(""))
						{
							groups.Add(DecodeString(GetAttributeValue((LdapAttribute)_Attributes[i], false)));
							i++;
						}
						break;
					}
				}

				for (int n = 0; n < groups.Count; n++)
				{
					_Attributes.Clear();
					// The search base becomes the text after the first comma of the group DN, and
					// the filter matches that exact DN. A DN without a comma gives index 0.
					_CurrentDN = ByteSlicer.cO((string)groups[n], ((string)groups[n]).IndexOf(",", System.StringComparison.Ordinal) + 1);
					_Filter = "(&(objectclass=group)(distinguishedName=" + EscapeFilterValue((string)groups[n]) + "))";

					await ExecuteOperationAsync(3);

					string cn = await GetAttributeAsync("name");
					string description = await GetAttributeAsync("description");
					string groupDnDes = await GetAttributeAsync("distinguishedName");
					RaiseGroupList(cn, description, groupDnDes);
				}

				// The "Domain Users" lookup uses the original base DN, since the loop above has
				// changed _CurrentDN.
				if (primaryGroupID.Equals("513"))
				{
					_Attributes.Clear();
					_CurrentDN = originalDN;
					_Filter = "(&(objectclass=group)(distinguishedName=CN=Domain Users," + EscapeFilterValue(_CurrentDN) + "))";

					await ExecuteOperationAsync(3);

					string cn = await GetAttributeAsync("name");
					string description = await GetAttributeAsync("description");
					string groupDnDes = await GetAttributeAsync("distinguishedName");
					RaiseGroupList(cn, description, groupDnDes);
				}
			}
			finally
			{
				// Restores the flag and the base DN even when a search fails.
				_SuppressSearchResults = false;
				_CurrentDN = originalDN;
			}
		}

		/// <summary>
		/// Lists the groups of user under the Users container, using the connect, discover and
		/// unbind steps described at LoginAsync.
		/// </summary>
		public async Task SearchAsync(string user)
		{
			if (((ITimeoutProvider)this).o() == 0)
			{
				throw new EngineException(702, "This operation cannot be performed in a non-blocking manner.");
			}

			bool connect = !ax();
			await ValidateContainersAsync(false, true);
			if (connect)
			{
				await DisconnectAsync();
			}

			try
			{
				SetBaseDn(_NowUsersDN);
				await GetUserGroupsCoreAsync(user);
			}
			finally
			{
				if (connect)
				{
					await SearchOneAsync();
				}
			}
		}

		/// <summary>
		/// Runs code 13, a search whose entries each raise RaiseComputerList.
		/// </summary>
		private async Task ListComputersCoreAsync()
		{
			if (!_FilterComputers.StartsWith("(", System.StringComparison.Ordinal) || !_FilterComputers.EndsWith(")", System.StringComparison.Ordinal))
			{
				_Filter = "(" + _FilterComputers + ")";
			}
			else
			{
				_Filter = _FilterComputers;
			}

			await ExecuteOperationAsync(13);
		}

		/// <summary>
		/// Lists computers under the Computers container. forUsers is false, so only the Computers
		/// DN is checked or discovered.
		/// </summary>
		public async Task EnsureConnectedAsync()
		{
			if (((ITimeoutProvider)this).o() == 0)
			{
				throw new EngineException(702, "This operation cannot be performed in a non-blocking manner.");
			}

			bool connect = !ax();
			await ValidateContainersAsync(false, false);
			if (connect)
			{
				await DisconnectAsync();
			}

			try
			{
				SetBaseDn(_NowComputersDN);
				await ListComputersCoreAsync();
			}
			finally
			{
				if (connect)
				{
					await SearchOneAsync();
				}
			}
		}

		/// <summary>
		/// Changes the unicodePwd of the entry "CN=" + user + "," + base; for example "u1" under
		/// "CN=Users,DC=ex" gives "CN=u1,CN=Users,DC=ex". Each value is the password in double
		/// quotes, encoded as UTF-16LE, which is the form Active Directory expects for unicodePwd.
		/// Code 14 sends a modifyRequest while _State stays 14.
		/// </summary>
		private async Task ChangePasswordCoreAsync(string user, string oldPassword, string newPassword)
		{
			string originalDN = _CurrentDN;

			try
			{
				_CurrentDN = "CN=" + user + "," + originalDN;
				_Attributes.Clear();

				// With an old password, two unicodePwd changes are sent: the old value tagged j(1)
				// and the new value tagged j(0). Without one, only the new value is sent, tagged
				// j(2). Both entries are named, so BuildAttributeList encodes them as separate
				// changes.
				if (!ByteSlicer.qm(oldPassword))
				{
					LdapAttribute oldAttribute = new LdapAttribute("unicodePwd");
					string quotedOld = "\"" + oldPassword + "\"";
					oldAttribute.L(Encoding.Unicode.GetBytes(quotedOld));
					oldAttribute.j(1);
					_Attributes.Add(oldAttribute);
				}

				LdapAttribute newAttribute = new LdapAttribute("unicodePwd");
				string quotedNew = "\"" + newPassword + "\"";
				newAttribute.L(Encoding.Unicode.GetBytes(quotedNew));
				newAttribute.j(ByteSlicer.qm(oldPassword) ? 2 : 0);
				_Attributes.Add(newAttribute);

				await ExecuteOperationAsync(14);
			}
			finally
			{
				_CurrentDN = originalDN;
			}
		}

		/// <summary>
		/// Changes a password under the Users container. secure=true makes the discovery probe call
		/// sB(true) and jV(true) before it binds.
		/// </summary>
		public async Task ResetPasswordAsync(string user, string oldPassword, string newPassword)
		{
			if (((ITimeoutProvider)this).o() == 0)
			{
				throw new EngineException(702, "This operation cannot be performed in a non-blocking manner.");
			}

			bool connect = !ax();
			await ValidateContainersAsync(true, true);
			if (connect)
			{
				await DisconnectAsync();
			}

			try
			{
				SetBaseDn(_NowUsersDN);
				await ChangePasswordCoreAsync(user, oldPassword, newPassword);
			}
			finally
			{
				if (connect)
				{
					await SearchOneAsync();
				}
			}
		}

		/// <summary>
		/// The protocol version also selects the string encoding: version 3 or above uses cg and cr
		/// and reports "UTF-8".
		/// </summary>
		public int GetProtocolVersion()
		{
			return _ProtocolVersion;
		}

		public void SetProtocolVersion(int value)
		{
			_ProtocolVersion = value;
		}

		/// <summary>
		/// Handles the settings known to this class by name. When V() is true the current value
		/// comes back as text; otherwise the new value is read from subAction and stored, and "" is
		/// returned. Unknown names go to the base class.
		/// </summary>
		protected internal override async Task<string> GetOrSetPropertyAsync(CommandArgs subAction)
		{
			if (subAction.sG("IgnoreUnidentifiedPackets"))
			{
				if (!subAction.V())
				{
					_IgnoreUnidentified = subAction.K();
				}
				else
				{
					return _IgnoreUnidentified.ToString();
				}
			}
			else if (subAction.sG("RequestControls"))
			{
				if (!subAction.V())
				{
					// ParseControls empties both lists before filling them, so a set replaces
					// every earlier control.
					ParseControls(subAction.q(), _RequestControls, _RequestControlValues);
				}
				else
				{
					return FormatControls(_RequestControls, _RequestControlValues);
				}
			}
			else if (subAction.sG("ResponseControls"))
			{
				if (!subAction.V())
				{
					ParseControls(subAction.q(), _ResponseControls, _ResponseControlValues);
				}
				else
				{
					return FormatControls(_ResponseControls, _ResponseControlValues);
				}
			}
			else if (subAction.sG("MaxAttributes"))
			{
				if (!subAction.V())
				{
					_MaxAttributes = subAction.d();
				}
				else
				{
					return _MaxAttributes.ToString();
				}
			}
			else if (subAction.sG("AuthMechanism") || subAction.sG("AuthScheme"))
			{
				// AuthMechanism and AuthScheme are two names for one setting, and a set passes
				// through the clamp in SetAuthScheme.
				if (!subAction.V())
				{
					SetAuthScheme(subAction.d());
				}
				else
				{
					return i().ToString();
				}
			}
			else if (subAction.sG("FriendlyGUID"))
			{
				if (subAction.V())
				{
					return GetFriendlyGuid().ToString();
				}
				SetFriendlyGuid(subAction.K());
			}
			else if (subAction.sG("FriendlySID"))
			{
				if (subAction.V())
				{
					return GetFriendlySid().ToString();
				}
				SetFriendlySid(subAction.K());
			}
			else if (subAction.sG("ListGroupsFilter"))
			{
				if (subAction.V())
				{
					return _FilterGroups;
				}
				_FilterGroups = subAction.T();
			}
			else if (subAction.sG("ListGroupMembersFilter"))
			{
				if (subAction.V())
				{
					return _FilterGroupMembers;
				}
				_FilterGroupMembers = subAction.T();
			}
			else if (subAction.sG("ListComputersFilter"))
			{
				if (subAction.V())
				{
					return _FilterComputers;
				}
				_FilterComputers = subAction.T();
			}
			else if (subAction.sG("UsersDN"))
			{
				if (subAction.V())
				{
					return _NowUsersDN;
				}
				_NowUsersDN = subAction.q();
			}
			else if (subAction.sG("ComputersDN"))
			{
				if (subAction.V())
				{
					return _NowComputersDN;
				}
				_NowComputersDN = subAction.q();
			}
			else if (ILicenseGate.O() && subAction.sG("DomainController") && subAction.V())
			{
				return DomainLocator.g(null);
			}
			else if (ILicenseGate.O() && subAction.sG("UseDefaultDC"))
			{
				if (subAction.V())
				{
					return _UseDefaultDC.ToString();
				}
				_UseDefaultDC = subAction.K();
			}
			else
			{
				string configValue = await base.GetOrSetPropertyAsync(subAction);
				return configValue;
			}

			return "";
		}

		/// <summary>
		/// After the base call, when mo() is true the receive loop runs over _ReceiveBuffer with
		/// ILicenseGate.D appended.
		/// </summary>
		public override async Task OpenAsync(bool enable)
		{
			await base.OpenAsync(enable);

			if (mo())
			{
				await SendPacketAsync(ILicenseGate.D, false);
			}
		}

		/// <summary>
		/// True when no operation is running, that is when _State is 0.
		/// </summary>
		public bool IsIdle()
		{
			return _State == 0;
		}

		/// <summary>
		/// Fills in the host from DomainLocator when UseDefaultDC is set and no host is given,
		/// connects, and when azb is 2 runs Start-TLS before any other request.
		/// </summary>
		internal override async Task ConnectCoreAsync()
		{
			if (_UseDefaultDC && string.IsNullOrEmpty(GetHost()))
			{
				SetHost(DomainLocator.g(null));
			}

			await base.ConnectCoreAsync();

			if (azb == 2)
			{
				_ExtendedOid = StartTlsOid;
				_ExtendedValue = ILicenseGate.D;
				_SecureState = 1;

				await OpenAsync(true);

				try
				{
					// SendRequestAsync is called directly because this method is reached from the
					// bind case of PerformOperationAsync while _State is 1, where a nested
					// PerformOperationAsync would throw "Busy".
					await SendRequestAsync(10);
				}
				catch (EngineException ex)
				{
					// Error 336 is reported as a failed explicit SSL attempt, and every other
					// error is rethrown unchanged.
					if (ex.P() == 336)
					{
						throw new EngineException(336, "Explicit SSL Failed. Protocol Error.");
					}
					throw;
				}

				// Waits on xI() until the extendedResp handler moves _SecureState off 1. Losing
				// ax() while waiting ends the wait with error 336.
				while (_SecureState == 1)
				{
					if (!ax())
					{
						throw new EngineException(336, "Explicit SSL Failed. Protocol Error.");
					}
					await xI();
				}
			}
		}

		/// <summary>
		/// Also sets the inherited counter c to 0.
		/// </summary>
		internal override void ClearCounters()
		{
			base.ClearCounters();
			((DataTransferBase)this).c = 0;
		}

		public async Task ExecuteOperationAsync(int operation)
		{
			await PerformOperationAsync(operation);
		}

		/// <summary>
		/// Reads defaultNamingContext from the server root on a separate connection with the same
		/// host, port, base DN, password and o() value. For example, "DC=ex,DC=com" gives Users
		/// "CN=Users,DC=ex,DC=com" and Computers "CN=Computers,DC=ex,DC=com".
		/// </summary>
		private async Task InitializeContainersAsync(bool secure)
		{
			LdapConnection probe = new LdapConnection(null, alr);
			probe.U(((ITimeoutProvider)this).o());
			probe.SetHost(GetHost());
			probe.SetPort(GetPort());
			probe.SetBaseDn(GetBaseDn());
			probe.SetPassword(GetPassword());
			if (secure)
			{
				probe.sB(true);
				probe.jV(true);
			}

			await probe.DisconnectAsync();

			try
			{
				// An empty base with scope 0 and the filter "objectClass=*" reads the root entry
				// of the server.
				probe.SetBaseDn("");
				probe.SetScope(0);
				await probe.SearchFilterAsync("objectClass=*");

				string usersContext = await probe.GetAttributeAsync("defaultNamingContext");
				_NowUsersDN = "CN=Users," + usersContext;

				string computersContext = await probe.GetAttributeAsync("defaultNamingContext");
				_NowComputersDN = "CN=Computers," + computersContext;
			}
			finally
			{
				// The probe is always unbound, even when the search or read fails.
				await probe.SearchOneAsync();
			}
		}

		/// <summary>
		/// Runs discovery only when the container DN needed is empty: Users when forUsers is true,
		/// Computers otherwise. It throws -1 when the DN is still empty afterwards.
		/// </summary>
		private async Task ValidateContainersAsync(bool secure, bool forUsers)
		{
			if (_NowUsersDN.Length == 0 & forUsers)
			{
				await InitializeContainersAsync(secure);
				if (_NowUsersDN.Length == 0)
				{
					throw new EngineException(-1, "Failed to find Users DN, please set the 'UsersDN' configuration setting.");
				}
			}

			if (_NowComputersDN.Length == 0 && !forUsers)
			{
				await InitializeContainersAsync(secure);
				if (_NowComputersDN.Length == 0)
				{
					throw new EngineException(-1, "Failed to find Computers DN, please set the 'ComputersDN' configuration setting.");
				}
			}
		}

		/// <summary>
		/// Runs one operation code with the busy check, an automatic bind and cleanup. Codes 11 to
		/// 13 send a search and 14 sends a modify, but _State keeps the original code for
		/// SendPacketAsync to read.
		/// </summary>
		private async Task PerformOperationAsync(int operation)
		{
			// Code 0 only calls W(). It bypasses the busy check and leaves _State unchanged.
			if (operation == 0)
			{
				await W();
				return;
			}

			if (_State != 0)
			{
				throw new EngineException(334, "Busy performing current action.");
			}

			ClearCounters();

			if (apa == 0L)
			{
				((ITimeoutProvider)this).K();
			}

			// The automatic bind runs before _State is set. Its own finally puts _State back to 0,
			// so the bind is not rejected as busy and the outer code is not lost.
			if (!ax() && operation != 1 && operation != 2)
			{
				await PerformOperationAsync(1);
			}

			// The result fields and the cookie are cleared so that callers read only this
			// operation's outcome.
			_State = operation;
			_MatchedDN = "";
			_ResultDesc = "";
			_ResultCode = 0;
			_PagingCookie = ILicenseGate.D;

			try
			{
				switch (operation)
				{
					case 1:
						// The mo() value from before the bind is restored in finally, after
						// OpenAsync(true) has been forced for the bind rounds.
						bool wasReceiving = mo();
						try
						{
							if (!ax())
							{
								await ConnectCoreAsync();
							}

							await OpenAsync(true);
							_SASLData = null;

							// Repeats bind rounds while the server answers saslBindInProgress
							// (14). The reply handler stores the server token in _SASLData, and
							// ComputeSaslToken turns it into the next client token. A simple bind
							// ends after one round.
							do
							{
								ComputeSaslToken();
								await SendRequestAsync(operation);
							}
							while (ax() && _ResultCode == 14);
						}
						finally
						{
							await OpenAsync(wasReceiving);
						}
						break;

					case 2:
						// An unbind is sent only when ax() is true, then xk(false) is called.
						if (ax())
						{
							await SendRequestAsync(operation);
							await xk(false);
						}
						break;

					case 3:
					case 4:
					case 5:
					case 6:
					case 7:
					case 8:
					case 9:
					case 10:
						await SendRequestAsync(operation);
						break;

					case 11:
					case 12:
					case 13:
						await SendRequestAsync(3);
						break;

					case 14:
						await SendRequestAsync(4);
						break;
				}
			}
			finally
			{
				try
				{
					if (alo != null)
					{
						if (alo.P() == 201)
						{
							try
							{
								await W(false, true);
							}
							catch (EngineException)
							{
							}
						}

						((ILicenseGate)this).V();
					}
				}
				finally
				{
					// _State returns to 0 even on failure, so the next operation is not rejected
					// as busy.
					_State = 0;

					if (apa != 0L)
					{
						((ITimeoutProvider)this).K();
					}
				}
			}
		}

		/// <summary>
		/// Makes the SASL token for the next bind round from the server challenge in _SASLData,
		/// which is null on the first round. The scheme values follow the mapping in
		/// SendOperationAsync: 1 is DIGEST-MD5, and 2, 3 and 6 go through m() as NTLM (2) or
		/// Kerberos. Scheme 7 and any other value yield no token here.
		/// </summary>
		private void ComputeSaslToken()
		{
			string challenge = ByteSlicer.j(_SASLData == null ? ILicenseGate.D : _SASLData);
			// The base DN doubles as the SASL user name and, prefixed with "u:", as the
			// authorization ID.
			string userid = "u:" + GetBaseDn();
			string response = null;

			switch (i())
			{
				case 1:
					if (_SASLData == null)
					{
						_CCache = new DigestMd5Auth();
						_CCache.P(1);
						_CCache.L(challenge);
						response = _CCache.xJ(GetBaseDn(), GetPassword(), userid);
					}
					else
					{
						_CCache.L(challenge);
						response = _CCache.HD();
					}
					break;
				case 2:
				case 3:
				case 6:
					string serviceName = DH();
					// With no name from DH(), the service name is "LDAP/" followed by the host
					// that GetHost reports.
					if (serviceName == null || serviceName.Length == 0)
					{
						serviceName = "LDAP/" + mj();
					}

					response = m(i() == 2 ? "NTLM" : "Kerberos", GetBaseDn(), GetPassword(), serviceName, challenge);
					break;
			}

			if (response != null)
			{
				_SASLData = ByteSlicer.h(ByteSlicer.ci(response));
			}
			else
			{
				_SASLData = null;
			}
		}

		/// <summary>
		/// When apa is nonzero, a ControlSet is created with the ID the message is about to use,
		/// and SendPacketAsync matches replies against it. When apa is 0, the send returns without
		/// waiting.
		/// </summary>
		private async Task SendRequestAsync(int operation)
		{
			aoy = apa != 0L ? new ControlSet(_MessageId) : null;
			await SendOperationAsync(operation, aoy);
		}

		/// <summary>
		/// Encodes LDAPMessage SEQUENCE { messageID, protocolOp, [0] controls? } for the given
		/// code, sends it with K, traces it, and then waits on pending unless pending is null or
		/// the code is 2 (unbind).
		/// </summary>
		private async Task SendOperationAsync(int operation, ControlSet pending)
		{
			PayloadQueue trace = new PayloadQueue();
			// Response controls from an earlier reply are dropped so that only this request's
			// replies fill them.
			_ResponseControls.r(0);
			_ResponseControlValues.r(0);

			BerCodec message = new BerCodec();
			BerCodec request = new BerCodec();
			BerCodec list = new BerCodec();

			// Post-increment: with _MessageId at 5 the message carries 5, the field becomes 6, and
			// the trace lines use _MessageId - 1 to show 5.
			message.WriteInteger(_MessageId++);

			switch (operation)
			{
				case 1:
					TraceOperation("bindRequest", _MessageId - 1, trace);
					TraceField(null, _CurrentDN, trace);
					// The bindRequest holds the version, the name _CurrentDN, and then either
					// simple [0] (tag 128) with the password or sasl [3] (tag 163) with mechanism
					// and credentials.
					request.WriteInteger(_ProtocolVersion);
					request.WriteOctetString(EncodeString(_CurrentDN));
					if (i() == 0)
					{
						TraceField("simple", null, trace);
						request.EncodeBytes(EncodeString(_Password), 128);
					}
					else
					{
						BerCodec credentials = new BerCodec();
						string mechanism = null;

						switch (i())
						{
							case 1:
								mechanism = "DIGEST-MD5";
								TraceField("sasl DIGEST-MD5", null, trace);
								break;
							case 2:
							case 3:
							case 6:
								mechanism = "GSS-SPNEGO";
								TraceField("sasl GSS-SPNEGO", null, trace);
								break;
							case 7:
								mechanism = "EXTERNAL";
								// EXTERNAL sets _SASLData to ILicenseGate.D so that a credentials
								// field is always written.
								_SASLData = ILicenseGate.D;
								TraceField("sasl EXTERNAL", null, trace);
								break;
						}

						credentials.WriteOctetString(EncodeString(mechanism));
						if (_SASLData != null)
						{
							credentials.WriteOctetString(_SASLData);
							TraceField("saslToken", ToHexString(_SASLData), trace);
						}

						request.WriteTaggedBytes(credentials.GetEncodedBytes(), 163);
					}
					// 96 (0x60) is the bindRequest application tag.
					request.SetTag(96);
					break;

				case 2:
					TraceOperation("unbindRequest", _MessageId - 1, trace);
					request.EncodeNull(66);
					break;

				case 3:
					// searchRequest: base, scope, deref, size limit, time limit, typesOnly,
					// filter, attributes. typesOnly is the inverse of _ReturnValues.
					TraceOperation("searchRequest", _MessageId - 1, trace);
					TraceField(null, _CurrentDN, trace);
					request.WriteOctetString(EncodeString(_CurrentDN));
					request.WriteEnumerated(_Scope);
					request.WriteEnumerated(_DerefPolicy);
					request.WriteInteger(_SizeLimit);
					request.WriteInteger(_TimeLimit);
					request.WriteBooleanValue(!_ReturnValues);

					byte[] filterBytes = EncodeString(_Filter);
					// FilterParser turns the filter text into its BER filter element.
					FilterParser parser = new FilterParser(filterBytes, 0);
					request.AppendChild(parser.T());
					TraceField("filter", _Filter, trace);

					if (_Paging)
					{
						TraceField("size", _PageSize.ToString(), trace);
						TraceField("pageCookie", ToHexString(_PagingCookie), trace);
						for (int i = 0; i < _PagedAttributes.Count; i++)
						{
							list.WriteOctetString(EncodeString((string)_PagedAttributes[i]));
						}
					}
					else
					{
						for (int i = 0; i < GetAttributeCount(); i++)
						{
							list.WriteOctetString(EncodeString(GetAttribute(i).bW()));
						}

						// When a page size is set, the requested names are copied now so that
						// follow-up pages can send the same list after _Attributes has been
						// replaced.
						if (_PageSize > 0)
						{
							TraceField("size", _PageSize.ToString(), trace);
							_PagedAttributes.Clear();
							for (int i = 0; i < GetAttributeCount(); i++)
							{
								_PagedAttributes.Add(GetAttribute(i).bW());
							}
						}
					}

					list.BeginSequence();
					request.AppendChild(list);
					// 99 (0x63) is the searchRequest tag.
					request.SetTag(99);
					break;

				case 4:
					TraceOperation("modifyRequest", _MessageId - 1, trace);
					TraceField(null, _CurrentDN, trace);
					request.WriteOctetString(EncodeString(_CurrentDN));
					// BuildAttributeList(true) adds the operation enumerated value to each change;
					// 102 (0x66) is modifyRequest.
					request.AppendChild(BuildAttributeList(true));
					request.SetTag(102);
					break;

				case 5:
					// modifyDNRequest: entry, newRDN, deleteOldRDN, and newSuperior as [0] (tag
					// 128) only when it is non-empty; 108 is 0x6C.
					TraceOperation("modifyRDNRequest", _MessageId - 1, trace);
					TraceField(null, _CurrentDN, trace);
					TraceField("newRDN", _NewRDN, trace);
					request.WriteOctetString(EncodeString(_CurrentDN));
					request.WriteOctetString(EncodeString(_NewRDN));
					request.WriteBooleanValue(_DeleteOldRDN);
					if (_NewSuperior.Length != 0)
					{
						request.EncodeBytes(EncodeString(_NewSuperior), 128);
					}
					request.SetTag(108);
					break;

				case 6:
					TraceOperation("addRequest", _MessageId - 1, trace);
					TraceField(null, _CurrentDN, trace);
					request.WriteOctetString(EncodeString(_CurrentDN));
					request.AppendChild(BuildAttributeList(false));
					request.SetTag(104);
					break;

				case 7:
					TraceOperation("delRequest", _MessageId - 1, trace);
					TraceField(null, _CurrentDN, trace);
					// delRequest is primitive: tag 74 (0x4A) wraps the DN bytes directly.
					request.EncodeBytes(EncodeString(_CurrentDN), 74);
					break;

				case 8:
					TraceOperation("compareDNRequest", _MessageId - 1, trace);
					TraceField(null, _CurrentDN, trace);
					// The compare assertion comes from the first attribute, so an empty list
					// throws 202 from GetAttribute.
					list.WriteOctetString(EncodeString(GetAttribute(0).bW()));
					list.WriteOctetString(GetAttributeValue(GetAttribute(0), true));
					list.BeginSequence();
					request.WriteOctetString(EncodeString(_CurrentDN));
					request.AppendChild(list);
					request.SetTag(110);
					break;

				case 9:
					TraceOperation("abandonRequest", _MessageId - 1, trace);
					TraceField("abandonMessageId", _AbandonMessageId.ToString(), trace);
					// abandonRequest is a primitive integer with tag 80 (0x50).
					request.EncodeInteger(_AbandonMessageId, 80);
					break;

				case 10:
					TraceOperation("extendedReq", _MessageId - 1, trace);
					// extendedReq (tag 119, 0x77) holds requestName [0] and an optional
					// requestValue [1].
					request.SetTag(119);
					request.EncodeBytes(_ExtendedOid, 128);
					if (_ExtendedValue != null && _ExtendedValue.Length != 0)
					{
						request.EncodeBytes(_ExtendedValue, 129);
					}
					break;
			}

			message.AppendChild(request);

			BerCodec controls = null;
			// Paging and sort controls are attached only to plain searches (code 3) and only when
			// either has a tag; both are then appended.
			if (operation == 3 && (_PagingControl.GetTag() != 0 || _SortControl.GetTag() != 0))
			{
				controls = new BerCodec();
				controls.AppendChild(_PagingControl);
				controls.AppendChild(_SortControl);
			}

			if (_RequestControls.Count > 0)
			{
				if (controls == null)
				{
					controls = new BerCodec();
				}

				// Each request control is SEQUENCE { oid, criticality false, value? }, and the
				// value is left out when empty.
				for (int i = 0; i < _RequestControls.Count; i++)
				{
					BerCodec control = new BerCodec();
					control.WriteOctetString((byte[])_RequestControls[i]);
					control.WriteBooleanValue(false);
					byte[] value = (byte[])_RequestControlValues[i];
					if (value.Length != 0)
					{
						control.WriteOctetString(value);
					}
					control.BeginSequence();
					controls.AppendChild(control);
				}
			}

			if (controls != null)
			{
				// 160 (0xA0) marks the controls as [0] of the LDAPMessage.
				controls.SetTag(160);
				message.AppendChild(controls);
			}

			message.BeginSequence();
			byte[] packet = message.GetEncodedBytes();

			await K(packet);

			// The bind packet, which carries the password or SASL token, is traced with an empty
			// dump in place of its hex.
			RaisePiTrail(0, trace.q(), operation == 1 ? "" : FormatHexDump(packet));

			if (operation == 2 || pending == null)
			{
				return;
			}

			// SendPacketAsync calls aoy.j(true) on each final reply. This loop runs xI() until
			// pending.e() reports true, and throws 336 if ax() turns false.
			while (!pending.e())
			{
				if (!ax())
				{
					throw new EngineException(336, "Protocol error.");
				}
				await xI();
			}
		}

		/// <summary>
		/// Dumps bytes in rows of 16: an offset via r(i, 4, true), each byte via r, and a text
		/// column where bytes 32 to 126 appear as characters and all others as '.'. Example: 20
		/// bytes round up to total 32, giving two rows; the second row pads its 12 missing bytes
		/// with two spaces each and blank characters.
		/// </summary>
		private string FormatHexDump(byte[] bytes)
		{
			CipherSuiteWriter tr1 = new CipherSuiteWriter();
			CipherSuiteWriter tr2 = new CipherSuiteWriter();
			int bytesLength = bytes.Length;
			int total = bytesLength % 16 == 0 ? bytesLength : bytesLength + (16 - bytesLength % 16);
			int i = 0;

			while (i < total)
			{
				if (i > 0)
				{
					tr1.sG("\r\n");
				}

				tr1.sG(ByteSlicer.r((long)i, 4, true));
				tr1.sG("  ");
				tr2.q(0);

				for (int j = 0; j < 16; j++, i++)
				{
					char c;
					if (i < bytesLength)
					{
						tr1.sG(ByteSlicer.r((long)bytes[i], 1, true));
						c = (bytes[i] >= 32 && bytes[i] <= 126) ? (char)bytes[i] : '.';
					}
					else
					{
						tr1.sG("  ");
						c = ' ';
					}

					tr1.sG(' ');
					tr2.sG(c);
				}

				tr1.sG("  ").sG(tr2.q());
			}

			return tr1.q();
		}

		/// <summary>
		/// Names a result code for trace lines, e.g. 49 gives "invalidCredentials(49)"; codes not
		/// listed give "unknown(n)".
		/// </summary>
		private string GetResultCodeName(int code)
		{
			switch (code)
			{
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
			}

			return "unknown(" + code.ToString() + ")";
		}

		/// <summary>
		/// Renders a SASL token or paging cookie for trace lines through a BinaryTextCodec
		/// configured with r(8) and HF(2).
		/// </summary>
		private string ToHexString(byte[] data)
		{
			BinaryTextCodec codec = new BinaryTextCodec(null, new object());

			codec.F(data);
			codec.r(8);
			codec.HF(2);

			return ByteSlicer.cL(codec.K());
		}

		/// <summary>
		/// Writes e.g. "searchRequest(5)" through trace.S.
		/// </summary>
		private void TraceOperation(string name, int value, PayloadQueue trace)
		{
			trace.S(name + "(" + value.ToString() + ")");
		}

		/// <summary>
		/// Chooses the text passed to trace.S from which parts qm holds for: nothing when it holds
		/// for both; ` "o"` when only o is set; ` field` when only field is set; ` field="o"`
		/// otherwise, e.g. ` filter="(cn=x)"`.
		/// </summary>
		private void TraceField(string field, string o, PayloadQueue trace)
		{
			if (ByteSlicer.qm(field) && ByteSlicer.qm(o))
			{
				return;
			}

			if (ByteSlicer.qm(field) && (!ByteSlicer.qm(o)))
			{
				trace.S(" \"" + o + "\"");
			}
			else
			{
				if ((!ByteSlicer.qm(field)) && (ByteSlicer.qm(o)))
				{
					trace.S(" " + field);
				}
				else
				trace.S(" " + field + "=\"" + o + "\"");
			}
		}

		/// <summary>
		/// Groups _Attributes into SEQUENCE OF SEQUENCE { name, SET OF values }, where a named
		/// entry opens a group and the "" entries after it add values. Example: (mail, a), ("", b),
		/// (cn, c) give mail {a, b} and cn {c}. With includeOperation, bv() of the opening entry is
		/// written as an enumerated value (universal tag 10) ahead of its group, as modify changes
		/// require.
		/// </summary>
		private BerCodec BuildAttributeList(bool includeOperation)
		{
			BerCodec controls = new BerCodec();
			BerCodec currentControl = null;
			BerCodec requestControls = null;

			int indexControl = -1;

			// The loop runs one step past the last index so that the final group is flushed.
			for (int i = 0; i <= GetAttributeCount(); i++)
			{
				if ((i == GetAttributeCount()) || (GetAttribute(i).bW().Length > 0))
				{
					if (requestControls != null)
					{
						requestControls.BeginSet();

						currentControl.AppendChild(requestControls);
						currentControl.BeginSequence();

						if (!(indexControl == (-1)))
						{
							BerCodec newHighLevelControl = new BerCodec();

							newHighLevelControl.EncodeInteger(indexControl, 10);
							newHighLevelControl.AppendChild(currentControl);
							newHighLevelControl.BeginSequence();

							controls.AppendChild(newHighLevelControl);
						}
						else
						{
							controls.AppendChild(currentControl);
						}
					}

					currentControl = new BerCodec();
					requestControls = new BerCodec();

					if (i < GetAttributeCount())
					{
						currentControl.WriteOctetString(EncodeString(GetAttribute(i).bW()));
						indexControl = includeOperation ? GetAttribute(i).bv() : (-1);
					}
				}

				if (i < GetAttributeCount())
				{
					byte[] value = GetAttributeValue(GetAttribute(i), true);
					// Empty values are left out only when _State is 4 and the group's enumerated
					// value is 1; every other value is written.
					if (!((_State == 4) && (indexControl == 1)) || ((value != null) && (value.Length != 0)))
					{
						requestControls.WriteOctetString(value);
					}
				}
			}
			controls.BeginSequence();

			return controls;
		}

		/// <summary>
		/// Returns the DN up to its first comma that is neither escaped nor inside quotes.
		/// Examples: "CN=a\,b,DC=x" gives "CN=a\,b" and `CN="a,b",DC=x` gives `CN="a,b"`. Text
		/// without '=' or a closing comma is returned whole, and "" gives "".
		/// </summary>
		private string GetFirstRdn(string smallString)
		{
			string tag = "";
			bool tagPassed = true;
			bool quotePreceded = false;

			for (int i = 0; i < smallString.Length; ++i)
			{
				char c = smallString[i];

				if (tagPassed)
				{
					if (c == '=')
					{
						tagPassed = false;
					}

					tag += c.ToString();
				}
				else
				{
					if (quotePreceded)
					{
						if (c == '"')
						{
							quotePreceded = false;
						}

						tag += c.ToString();
					}
					else
					{
						if (c == '\\' && i + 1 < smallString.Length)
						{
							tag += c.ToString();
							tag += smallString[++i].ToString();
						}
						else if (c == '"')
						{
							quotePreceded = true;
							tag += c.ToString();
						}
						else
						{
							if (c == ',')
							{
								tagPassed = true;
								break;
							}
							else
							{
								tag += c.ToString();
							}
						}
					}
				}
			}

			return tag;
		}

		/// <summary>
		/// Replaces _Attributes with the attributes of one searchResEntry. Each attribute adds a
		/// named entry for its first value and "" entries for the rest, subject to _MaxAttributes.
		/// The loop ends at the first index for which TryReadSubstreamAt returns null.
		/// </summary>
		private void ParseAttributes(BerCodec buf)
		{
			_Attributes = new ObjectList();

			for (int n = 0; ; n++)
			{
				BerCodec entry = buf.TryReadSubstreamAt(n, 447);

				if (entry == null)
				{
					return;
				}

				BerCodec values = entry.ReadSubstreamAt(1);

				byte[] attributeValue = ILicenseGate.D;
				try
				{
					// An attribute with no values keeps ILicenseGate.D as its first value.
					attributeValue = values.ReadBytesAt(0);
				}
				catch (EngineException)
				{
				}

				// The cap counts every entry, values included. With _MaxAttributes 2 and an
				// attribute of three values, only its name entry and one extra value are kept.
				if (_MaxAttributes == -1 || _Attributes.Count < _MaxAttributes)
				{
					_Attributes.Add(new LdapAttribute(this, DecodeString(entry.ReadBytesAt(0)), attributeValue, 0));
				}

				for (int k = 1; ; k++)
				{
					byte[] value = values.ReadBytesOrNull(k, 447);
					if (value == null)
					{
						break;
					}

					if (_MaxAttributes == -1 || _Attributes.Count < _MaxAttributes)
					{
						_Attributes.Add(new LdapAttribute(this, "", value, 0));
					}
				}
			}
		}

		/// <summary>
		/// Index checked against the current list; out of range throws 202.
		/// </summary>
		public LdapAttribute GetAttribute(int index)
		{
			CheckAttributeIndex(index);
			return (LdapAttribute)_Attributes[index];
		}

		internal void CheckAttributeIndex(int index)
		{
			if (index < 0 || !(index < _Attributes.Count))
			{
				throw new EngineException(202, "Invalid LDAPAttributeIndex.");
			}
		}

		public ObjectList GetAttributeList()
		{
			return _Attributes;
		}

		public int GetAttributeCount()
		{
			return _Attributes.Count;
		}

		public ObjectList GetReferrals()
		{
			return _Referrals;
		}

		public string GetBaseDn()
		{
			return _CurrentDN;
		}

		/// <summary>
		/// null is stored as "".
		/// </summary>
		public void SetBaseDn(string value)
		{
			_CurrentDN = value != null ? value : "";
		}

		public bool GetDeleteOldRdn()
		{
			return _DeleteOldRDN;
		}

		public void SetDeleteOldRdn(bool value)
		{
			_DeleteOldRDN = value;
		}

		public int GetMessageId()
		{
			return _MessageId;
		}

		public void SetMessageId(int value)
		{
			_MessageId = value;
		}

		public string GetPassword()
		{
			return _Password;
		}

		/// <summary>
		/// null is stored as "".
		/// </summary>
		public void SetPassword(string value)
		{
			_Password = value != null ? value : "";
		}

		/// <summary>
		/// Keeps 0 to 3, 6 and 7, and maps anything else to 0: 5 becomes 0, 7 stays 7.
		/// </summary>
		public override void SetAuthScheme(int value)
		{
			if ((value < 0 || value >= 4) && value != 6 && value != 7)
			{
				value = 0;
			}

			base.SetAuthScheme(value);
		}

		public override string GetEncoding()
		{
			if (_ProtocolVersion >= 3)
			{
				return "UTF-8";
			}
			else
			{
				return ByteDecoder.e();
			}
		}

		public int GetResultCode()
		{
			return _ResultCode;
		}

		public string GetResultDescription()
		{
			return _ResultDesc;
		}

		public string GetMatchedDn()
		{
			return _MatchedDN;
		}

		public int GetDerefPolicy()
		{
			return _DerefPolicy;
		}

		public void SetDerefPolicy(int value)
		{
			_DerefPolicy = value;
		}

		public bool GetReturnValues()
		{
			return _ReturnValues;
		}

		public void SetReturnValues(bool value)
		{
			_ReturnValues = value;
		}

		public int GetScope()
		{
			return _Scope;
		}

		public void SetScope(int value)
		{
			_Scope = value;
		}

		public int GetSizeLimit()
		{
			return _SizeLimit;
		}

		public void SetSizeLimit(int value)
		{
			_SizeLimit = value;
		}

		public int GetTimeLimit()
		{
			return _TimeLimit;
		}

		public void SetTimeLimit(int value)
		{
			_TimeLimit = value;
		}

		public string GetHost()
		{
			return mj();
		}

		public void SetHost(string value)
		{
			xE(value);
		}

		public int GetPort()
		{
			return ms();
		}

		public void SetPort(int value)
		{
			jR(value);
		}

		/// <summary>
		/// Reads the spec as alternating tokens, an OID followed by an optional value that the
		/// codec decodes. A missing value stores ILicenseGate.D. Both lists are emptied first.
		/// </summary>
		public void ParseControls(string spec, ObjectList oids, ObjectList values)
		{
			Tokenizer tokens = new Tokenizer(spec);
			BinaryTextCodec codec = new BinaryTextCodec(null, alr);
			codec.r(8);
			oids.r(0);
			values.r(0);

			while (tokens.F())
			{
				string oid = tokens.g();
				byte[] value = ILicenseGate.D;

				if (tokens.F())
				{
					codec.T(ByteSlicer.ci(tokens.g()));
					codec.HF(1);
					value = codec.q();
				}

				oids.Add(ByteSlicer.ci(oid));
				values.Add(value);
			}
		}

		/// <summary>
		/// Writes "oid value" pairs separated by spaces, with "-" where the encoded value is empty.
		/// </summary>
		public string FormatControls(ObjectList oids, ObjectList values)
		{
			CipherSuiteWriter builder = new CipherSuiteWriter();
			BinaryTextCodec codec = new BinaryTextCodec(null, alr);
			codec.r(8);

			for (int i = 0; i < oids.Count; i++)
			{
				codec.F((byte[])values[i]);
				codec.HF(2);
				if (i > 0)
				{
					builder.sG(' ');
				}
				builder.sG(ByteSlicer.cL((byte[])oids[i]));
				builder.sG(' ');
				byte[] encoded = codec.K();
				string text = encoded.Length != 0 ? ByteSlicer.cL(encoded) : "-";
				builder.sG(text);
			}

			return builder.q();
		}

		public string GetControlsSpec()
		{
			return _SortSpec;
		}

		/// <summary>
		/// Builds the sort control from a space-separated spec. A leading "-" marks reverse order
		/// and "/rule" adds an ordering rule. Example: "-sn/r" gives key sn with ordering rule r
		/// and reverse true. Each key is SEQUENCE { attr, [0] rule?, [1] reverse }; an empty spec
		/// leaves a fresh codec.
		/// </summary>
		public void SetControls(string value)
		{
			_SortControl = new BerCodec();
			_SortSpec = ByteSlicer.N(value);

			if (_SortSpec.Length != 0)
			{
				Tokenizer tokens = new Tokenizer(ByteSlicer.N(_SortSpec));
				BerCodec keys = new BerCodec();

				while (tokens.F())
				{
					string orderingRule = null;
					string attribute = tokens.g();
					bool reverse = attribute.StartsWith("-", System.StringComparison.Ordinal);
					if (reverse)
					{
						attribute = ByteSlicer.cO(attribute, 1);
					}

					int slash = attribute.IndexOf("/", System.StringComparison.Ordinal);
					if (!(slash == -1))
					{
						orderingRule = ByteSlicer.cO(attribute, slash + 1);
						attribute = ByteSlicer.g(attribute, 0, slash);
					}

					BerCodec key = new BerCodec();
					key.WriteOctetString(ByteDecoder.X(attribute));
					if (orderingRule != null)
					{
						key.EncodeBytes(ByteDecoder.X(orderingRule), 128);
					}
					key.WriteBoolean(reverse, 129);
					key.BeginSequence();
					keys.AppendChild(key);
				}

				keys.BeginSequence();
				_SortControl.WriteOctetString(SortControlOid);
				_SortControl.WriteBooleanValue(false);
				_SortControl.WriteOctetString(keys.GetEncodedBytes());
				_SortControl.BeginSequence();
			}
		}

		/// <summary>
		/// Page size 0 leaves a fresh codec, which switches paging off. Otherwise it builds
		/// SEQUENCE { oid, false, value } around SEQUENCE { size, cookie }, with the current
		/// cookie.
		/// </summary>
		internal void BuildPagingControl()
		{
			_PagingControl = new BerCodec();

			if (_PageSize == 0)
			{
				return;
			}

			BerCodec value = new BerCodec();
			value.WriteInteger(_PageSize);
			value.WriteOctetString(_PagingCookie);
			value.BeginSequence();

			_PagingControl.WriteOctetString(PagedResultsOid);
			_PagingControl.WriteBooleanValue(false);
			_PagingControl.WriteOctetString(value.GetEncodedBytes());
			_PagingControl.BeginSequence();
		}

		public int GetPageSize()
		{
			return _PageSize;
		}

		/// <summary>
		/// Resetting the cookie makes the next search start from the first page.
		/// </summary>
		public void SetPageSize(int value)
		{
			_PageSize = value;
			_PagingCookie = ILicenseGate.D;
			BuildPagingControl();
		}

		/// <summary>
		/// Text put in place of an empty server description. Codes without an entry, such as 10 or
		/// 14, give "".
		/// </summary>
		internal static string GetResultMessage(int code)
		{
			switch (code)
			{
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
			}

			return "";
		}

		/// <summary>
		/// Reads each control as SEQUENCE { oid, criticality?, value? } until a read fails. A
		/// paged-results control updates _PagingCookie, and while _PagingControl is active it is
		/// not added to _ResponseControls.
		/// </summary>
		internal void ParseResponseControls(BerCodec controls)
		{
			BerCodec control;
			BerCodec valueElement = null;
			byte[] oid, value;

			for (int i = 0; ; i++)
			{
				try
				{
					control = controls.ReadSubstreamAt(i);
					oid = control.ReadBytesAt(0);
					int valueIndex = 1;

					try
					{
						valueElement = control.ReadSubstreamAt(valueIndex);
					}
					catch (EngineException)
					{
					}

					// Tag 1 is BOOLEAN, the criticality flag, so the value moves to the next
					// index.
					if (valueElement != null && valueElement.GetTag() == 1)
					{
						try
						{
							valueElement = control.ReadSubstreamAt(valueIndex = valueIndex + 1);
						}
						catch (EngineException)
						{
						}
					}

					value = valueElement != null ? control.ReadBytesAt(valueIndex) : ILicenseGate.D;
				}
				catch (EngineException)
				{
					break;
				}

				try
				{
					if (ByteBuffer.A(oid, PagedResultsOid))
					{
						// The control value is itself SEQUENCE { size, cookie }; element 1 is the
						// cookie.
						valueElement.NarrowToContent();
						_PagingCookie = valueElement.ReadBytesAt(1);
						if (_PagingControl.GetTag() != 0)
						{
							continue;
						}
					}

					_ResponseControls.Add(oid);
					_ResponseControlValues.Add(value);
				}
				catch (EngineException)
				{
				}
			}
		}

		/// <summary>
		/// Collects referral URLs until a read fails. Only a searchResRef (tag 115) raises
		/// reference events and, with _ReferralsAsResults, result events.
		/// </summary>
		private void ParseReferrals(int tag, BerCodec data, int messageId)
		{
			try
			{
				_Referrals.Clear();

				for (int i = 0; ; i++)
				{
					string url = DecodeString(data.ReadBytesAt(i));
					_Referrals.Add(new SearchReference(url));

					if (tag == 115)
					{
						RaiseSearchReference(messageId, url);
						if (_ReferralsAsResults)
						{
							RaiseSearchResult(messageId, url);
						}
					}
				}
			}
			catch (EngineException)
			{
			}
		}

		/// <summary>
		/// When bR() returns text, the text is encoded for the protocol version and stored through
		/// V and T(this) before the bytes are returned: bG() when isValueWithTag is true, otherwise
		/// bc().
		/// </summary>
		public byte[] GetAttributeValue(LdapAttribute attribute, bool isValueWithTag)
		{
			if (attribute.bR() != null)
			{
				byte[] value = EncodeString(attribute.bR());
				attribute.V(value);
				attribute.T(this);
			}

			return isValueWithTag ? attribute.bG() : attribute.bc();
		}

		/// <summary>
		/// Version 3 or above decodes with cr, matching the UTF-8 that GetEncoding reports; earlier
		/// versions use cj.
		/// </summary>
		public string DecodeString(byte[] bytes)
		{
			if (_ProtocolVersion >= 3)
			{
				return ByteSlicer.cr(bytes);
			}
			else
			{
				return ByteSlicer.cj(bytes);
			}
		}

		public byte[] EncodeString(string str)
		{
			if (_ProtocolVersion >= 3)
			{
				return ByteSlicer.cg(str);
			}
			else
			{
				return ByteSlicer.cs(str);
			}
		}

		public bool GetFriendlyGuid()
		{
			return _FriendlyGUID;
		}

		public void SetFriendlyGuid(bool value)
		{
			_FriendlyGUID = value;
		}

		public bool GetFriendlySid()
		{
			return _FriendlySID;
		}

		public void SetFriendlySid(bool value)
		{
			_FriendlySID = value;
		}

		/// <summary>
		/// Escapes filter special characters as \hh. Backslash goes first so that the backslashes
		/// added later are not escaped again. Example: "a*(b)" gives "a\2a\28b\29"; null gives "".
		/// </summary>
		private static string EscapeFilterValue(string value)
		{
			if (value == null)
			{
				return "";
			}

			return value.Replace("\\", "\\5c").Replace("*", "\\2a").Replace("(", "\\28").Replace(")", "\\29").Replace("\0", "\\00");
		}

		/// <summary>
		/// Appends data to _ReceiveBuffer and parses every complete LDAPMessage in it. Each reply
		/// updates state in three passes: a trace name, a handler per reply type, then controls and
		/// paging. The semaphore lets only one caller run this loop at a time.
		/// </summary>
		public override async Task SendPacketAsync(byte[] data, bool flag)
		{
			await _clientSemaphore.WaitAsync();

			try
			{
				_ReceiveBuffer.Append(data);

				try
				{
					while (_ReceiveBuffer.HasMoreData())
					{
						// When mo() is false, processing stops and the remaining messages stay
						// buffered.
						if (!mo())
						{
							return;
						}

						BerCodec message = _ReceiveBuffer.TryReadSubstream();
						int messageId = message.ReadIntegerAt(0);

						// With IgnoreUnidentifiedPackets set, a message that does not match the
						// pending ID, or arrives after that request completed, is skipped and
						// processing goes on with the next message of the receive pass.
						if (_IgnoreUnidentified && aoy != null && (aoy.S() != messageId || aoy.e()))
						{
							continue;
						}

						// Element 1 of the message is the protocolOp, and its tag selects the
						// reply type.
						BerCodec response = message.ReadSubstreamAt(1);
						int tag = response.GetTag();
						PayloadQueue trace = new PayloadQueue();

						switch (tag)
						{
							case 97:
								TraceOperation("bindResponse", messageId, trace);
								break;
							case 103:
								TraceOperation("modifyResponse", messageId, trace);
								break;
							case 105:
								TraceOperation("addResponse", messageId, trace);
								break;
							case 107:
								TraceOperation("delResponse", messageId, trace);
								break;
							case 109:
								TraceOperation("modifyRDNResponse", messageId, trace);
								break;
							case 111:
								TraceOperation("compareDNResponse", messageId, trace);
								break;
							case 101:
								TraceOperation("searchResDone", messageId, trace);
								break;
							case 115:
								TraceOperation("searchResRef", messageId, trace);
								break;
							case 100:
								TraceOperation("searchResEntry", messageId, trace);
								break;
							case 120:
								TraceOperation("extendedResp", messageId, trace);
								break;
						}

						switch (tag)
						{
							case 97:
							case 101:
							case 103:
							case 105:
							case 107:
							case 109:
							case 111:
								// LDAPResult: result code, matched DN, diagnostic text. An empty
								// text is replaced by GetResultMessage.
								_ResultCode = response.ReadIntegerAt(0);
								TraceField(GetResultCodeName(_ResultCode), null, trace);
								_MatchedDN = DecodeString(response.ReadBytesAt(1));
								TraceField(null, _MatchedDN, trace);
								_ResultDesc = DecodeString(response.ReadBytesAt(2));
								if (_ResultDesc.Length == 0)
								{
									_ResultDesc = GetResultMessage(_ResultCode);
								}
								else
								{
									TraceField("desc", _ResultDesc, trace);
								}

								// saslBindInProgress: element 3 is the server SASL token.
								// Completing aoy here ends the wait in SendOperationAsync, and the
								// bind loop sends the next round.
								if (_ResultCode == 14)
								{
									_SASLData = response.ReadBytesAt(3);
									TraceField("saslToken", ToHexString(_SASLData), trace);
									if (aoy != null)
									{
										aoy.j(true);
									}
									break;
								}

								try
								{
									// Referrals in a result are read with tag 101 so that they
									// raise no reference events; a missing field is ignored.
									ParseReferrals(101, response.ReadSubstreamAt(3), messageId);
								}
								catch (Exception)
								{
								}

								// searchResDone is completed in the controls pass below, after the
								// paging cookie has been read.
								if (tag != 101)
								{
									RaiseResult(messageId, _MatchedDN, _ResultCode, _ResultDesc);
									_Referrals = new ObjectList();
									if (aoy != null)
									{
										aoy.j(true);
									}
								}
								break;

							case 115:
								ParseReferrals(115, response, messageId);
								break;

							case 100:
								_MatchedDN = DecodeString(response.ReadBytesAt(0));
								TraceField(null, _MatchedDN, trace);
								// _Attributes now holds this entry, and the listing state chooses
								// which event gets its values.
								ParseAttributes(response.ReadSubstreamAt(1));

								if (_State == 11)
								{
									string groupName = await GetAttributeAsync("name");
									string groupDescription = await GetAttributeAsync("description");
									string groupDN = await GetAttributeAsync("distinguishedName");
									RaiseGroupList(groupName, groupDescription, groupDN);
								}
								else if (_State == 12)
								{
									string userName = await GetAttributeAsync("name");
									string userDescription = await GetAttributeAsync("description");
									string lastLogon = await GetAttributeAsync("lastLogon");
									string memberOf = await GetAttributeAsync("memberOf");
									string userDN = await GetAttributeAsync("distinguishedName");
									RaiseUserList(userName, userDescription, lastLogon, memberOf, userDN);
								}
								else if (_State == 13)
								{
									string logonCountText = await GetAttributeAsync("logonCount");
									// An empty logonCount gives 0.
									int logonCount = logonCountText.Length == 0 ? 0 : int.Parse(logonCountText);
									string computerName = await GetAttributeAsync("name");
									string operatingSystem = await GetAttributeAsync("operatingSystem");
									string lastLogon = await GetAttributeAsync("lastLogon");
									string computerDN = await GetAttributeAsync("distinguishedName");
									RaiseComputerList(computerName, operatingSystem, lastLogon, logonCount, computerDN);
								}
								else if (!_SuppressSearchResults)
								{
									RaiseSearchResult(messageId, _MatchedDN);
								}
								break;

							case 120:
								// extendedResp: responseName (element 3) and responseValue
								// (element 4) may be absent, in which case they become
								// ILicenseGate.D.
								_ResultCode = response.ReadIntegerAt(0);
								TraceField(GetResultCodeName(_ResultCode), null, trace);
								_MatchedDN = DecodeString(response.ReadBytesAt(1));
								TraceField(null, _MatchedDN, trace);
								_ResultDesc = DecodeString(response.ReadBytesAt(2));
								if (_ResultDesc.Length == 0)
								{
									_ResultDesc = GetResultMessage(_ResultCode);
								}
								else
								{
									TraceField("desc", _ResultDesc, trace);
								}

								try
								{
									_ExtendedOid = response.ReadBytesAt(3);
								}
								catch (EngineException)
								{
									_ExtendedOid = ILicenseGate.D;
								}

								try
								{
									_ExtendedValue = response.ReadBytesAt(4);
								}
								catch (EngineException)
								{
									_ExtendedValue = ILicenseGate.D;
								}

								// During Start-TLS the reply is checked rather than raised. A
								// different OID or a nonzero code reports 336 through s(...);
								// success runs xV() and sets _SecureState to 2. Either way the OID
								// and value fields are then cleared.
								if (_SecureState == 1)
								{
									if (_ExtendedOid.Length != 0 && !ByteBuffer.A(_ExtendedOid, StartTlsOid))
									{
										s((Exception)new EngineException(336, "Protocol error."));
									}
									else if (_ResultCode != 0)
									{
										string error = "Cannot establish secure connection. Server error code [" + _ResultCode.ToString() + "]";
										s((Exception)new EngineException(336, error));
									}
									else
									{
										await xV();
										_SecureState = 2;
									}

									_ExtendedOid = _ExtendedValue = ILicenseGate.D;
								}
								else
								{
									RaiseExtendedResponse(messageId, _MatchedDN, _ResultCode, _ResultDesc, aln.h(_ExtendedOid), _ExtendedValue);
								}

								if (aoy != null)
								{
									aoy.j(true);
								}
								break;

							default:
								// An unknown reply type sets result 336, reports it through s(...)
								// and passes alo to v.
								_ResultCode = 336;
								_ResultDesc = "unknown response type: " + response.GetTag().ToString() + ".";
								TraceField(_ResultDesc, null, trace);
								s((Exception)new EngineException(336, "LDAP protocol error. " + _ResultDesc));
								v(alo);
								break;
						}

						switch (tag)
						{
							case 97:
							case 103:
							case 105:
							case 107:
							case 109:
							case 111:
								// Reply controls are element 2 of the message; a missing controls
								// element is ignored.
								try
								{
									ParseResponseControls(message.ReadSubstreamAt(2));
								}
								catch (EngineException)
								{
								}
								break;

							case 101:
								// The cookie is cleared first so that a reply without a
								// paged-results control counts as the last page.
								_PagingCookie = ILicenseGate.D;
								try
								{
									ParseResponseControls(message.ReadSubstreamAt(2));
								}
								catch (EngineException)
								{
								}

								if (_PagingCookie.Length != 0)
								{
									TraceField("pageCookie", ToHexString(_PagingCookie), trace);
									// The one-element array lets the event handler set cancel[0]
									// to stop further pages.
									bool[] cancel = new bool[1];
									RaiseSearchPage(messageId, _MatchedDN, _ResultCode, _ResultDesc, cancel);

									if (_PagingControl.GetTag() != 0 && !cancel[0])
									{
										// The next page request carries the new cookie. It is sent
										// with pending null, so it returns without waiting inside
										// this loop, and aoy stays pending until a later
										// searchResDone completes it.
										BuildPagingControl();
										try
										{
											_Paging = true;
											await SendOperationAsync(3, null);
										}
										finally
										{
											_Paging = false;
										}
									}
									else
									{
										if (aoy != null)
										{
											aoy.j(true);
										}
									}
								}
								else
								{
									// The last page or an unpaged search ends here.
									// BuildPagingControl runs with the cleared cookie so that the
									// next search starts from the first page.
									RaiseSearchComplete(messageId, _MatchedDN, _ResultCode, _ResultDesc);
									BuildPagingControl();
									_Referrals = new ObjectList();
									if (aoy != null)
									{
										aoy.j(true);
									}
								}
								break;
						}

						// Traces each incoming message with a hex dump, direction 1.
						RaisePiTrail(1, trace.q(), FormatHexDump(message.Data));
					}
				}
				catch (EngineException ex)
				{
					// A parse or protocol error ends this pass and is passed to v.
					v(ex);
				}

				// Consumed bytes are trimmed so that only the unparsed remainder stays in the
				// buffer.
				_ReceiveBuffer.TrimConsumed();
			}
			finally
			{
				_clientSemaphore.Release();
			}
		}

		/// <summary>
		/// The event forwarders below pass their arguments to the sink unchanged and do nothing
		/// when it is null.
		/// </summary>
		public override async Task OnConnectedAsync(int code, string description)
		{
			if (NotifyInterface != null)
			{
				NotifyInterface.FireConnected(code, description);
			}
		}

		/// <summary>
		/// The extra argument is not forwarded.
		/// </summary>
		public override void RaiseConnectionStatus(string connectionEvent, int statusCode, string description, string extra)
		{
			if (NotifyInterface != null)
			{
				NotifyInterface.FireConnectionStatus(connectionEvent, statusCode, description);
			}
		}

		public override async Task OnDisconnectedAsync(int code, string description)
		{
			if (NotifyInterface != null)
			{
				NotifyInterface.FireDisconnected(code, description);
			}
		}

		public override void RaiseError(int code, string description)
		{
			if (NotifyInterface != null)
			{
				NotifyInterface.FireError(code, description);
			}
		}

		public void RaiseResult(int messageId, string dn, int resultCode, string resultDescription)
		{
			if (NotifyInterface != null)
			{
				NotifyInterface.FireResult(messageId, dn, resultCode, resultDescription);
			}
		}

		public void RaiseSearchResult(int messageId, string dn)
		{
			if (NotifyInterface != null)
			{
				NotifyInterface.FireSearchResult(messageId, dn);
			}
		}

		public void RaiseSearchReference(int messageId, string url)
		{
			if (NotifyInterface != null)
			{
				NotifyInterface.FireSearchResultReference(messageId, url);
			}
		}

		public void RaiseSearchComplete(int messageId, string dn, int resultCode, string resultDescription)
		{
			if (NotifyInterface != null)
			{
				NotifyInterface.FireSearchComplete(messageId, dn, resultCode, resultDescription);
			}
		}

		/// <summary>
		/// The handler may set cancel[0] to true, and SendPacketAsync reads it after the call
		/// returns.
		/// </summary>
		public void RaiseSearchPage(int messageId, string dn, int resultCode, string resultDescription, bool[] cancel)
		{
			if (NotifyInterface != null)
			{
				NotifyInterface.FireSearchPage(messageId, dn, resultCode, resultDescription, cancel);
			}
		}

		public void RaiseExtendedResponse(int messageId, string dn, int resultCode, string resultDescription, string responseName, byte[] responseValue)
		{
			if (NotifyInterface != null)
			{
				NotifyInterface.FireExtendedResponse(messageId, dn, resultCode, resultDescription, responseName, responseValue);
			}
		}

		public void RaisePiTrail(int direction, string description, string message)
		{
			if (NotifyInterface != null)
			{
				NotifyInterface.FirePITrail(direction, description, message);
			}
		}

		public void RaiseGroupList(string name, string description, string dn)
		{
			if (NotifyInterface != null)
			{
				NotifyInterface.FireGroupList(name, description, dn);
			}
		}

		public void RaiseUserList(string name, string description, string lastLogon, string memberOf, string dn)
		{
			if (NotifyInterface != null)
			{
				NotifyInterface.FireUserList(name, description, lastLogon, memberOf, dn);
			}
		}

		public void RaiseComputerList(string name, string operatingSystem, string lastLogon, int logonCount, string dn)
		{
			if (NotifyInterface != null)
			{
				NotifyInterface.FireComputerList(name, operatingSystem, lastLogon, logonCount, dn);
			}
		}

		/// <summary>
		/// The well-known LDAP paged-results control OID, compared against response control OIDs in
		/// ParseResponseControls.
		/// </summary>
		private static byte[] PagedResultsOid = ByteSlicer.ci("1.2.840.113556.1.4.319");

		/// <summary>
		/// The well-known LDAP server-side sort request control OID, written by SetControls.
		/// </summary>
		private static byte[] SortControlOid = ByteSlicer.ci("1.2.840.113556.1.4.473");

		/// <summary>
		/// The well-known LDAP StartTLS extended operation OID, sent by ConnectCoreAsync and
		/// checked in the extendedResp handler.
		/// </summary>
		private static byte[] StartTlsOid = ByteSlicer.ci("1.3.6.1.4.1.1466.20037");
	}
}
