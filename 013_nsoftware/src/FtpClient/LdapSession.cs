/*
 * Implements an LDAP client session on top of ConnectionBase. Public request methods store their
 * parameters in fields and call RunAction. DoAction then serializes the action under the mpn lock,
 * binds first when nm() is false, and hands the operation to SendMessage, which BER-encodes the
 * request, sends it and pumps sR() until the matching response is handled. ProcessIncoming decodes
 * buffered responses into shared fields (result code, diagnostic, matched DN, attributes,
 * controls, page cookie) and raises events through the HdH sink. Group, member, user-group,
 * computer and password helpers bind and unbind around their own searches, and discover default
 * Users and Computers DNs through a second session.
 */
using FilterEncoder = FtpClient.BerCodec;
using HdH = FtpClient.IComponentEventSink;
using System;

namespace FtpClient
{
	/// <summary>
	/// At most one action runs at a time (mActionState), and the send and receive paths share the
	/// request and result fields. After a blocking call, results are read from the getters.
	/// </summary>
	internal sealed class LdapSession : ConnectionBase
	{

        //************************************************************
		//
		// Public Methods
		//
		//************************************************************

		//class constructor
		public LdapSession(object obj, object connectionGroup) : base(obj, connectionGroup)
        {
            // The sink is optional and every On* method checks LDAP for null. A session built with
            // any other object, such as the null used by DiscoverDefaultDns, raises no events.
            if (obj is HdH)
                LDAP = (HdH)obj;

           // Runs after base construction, so every new session starts with the same field
           // defaults and port 389.
           Initialize();
        }

    //reinitialize the object after a reset
		public override void Reinitialize()
		{
			// Resets protocol state only. Initialize does not touch mUsersDN, mComputersDN, the
			// three list filters, mSuppressSearchResults or the LDAP sink, so configured values
			// survive a reset.
			Initialize();
		}

		//initialization stuff
		private void Initialize()
		{
			mTlsState = 0;
			mByteDataValue = null;
			mSaslLayer = null;
			mLDAPVersion = 3;
			mActionState = 0;
			mResultOperationId = 0;
			mMessageNumber = 1;
			mAttributeSize = -1;
			mAttributes = new DirEntryList2();
			mPrevAttrs = new DirEntryList2();
			mEntryNames = new DirEntryList2();
			mCollectReferrals = false;
			mPaging = false;
			mBaseDN = "";
			mNewRDN = "";
			mModifyRDNDeleteOld = true;
			mModifyRDNSuffix = "";
			mPassword = "";
			mResultCode = 0;
			mResultMessage = "";
			mResultMatchedDN = "";
			mSearchSizeLimit = 0;
			mSearchFilter = "";
			mReturnAllAttributes = true;
			mSearchScope = 2;
			mDerefPolicy = 0;
			mSearchTimeLimit = 0;
			// Accumulates the bytes passed to ProcessIncoming until complete messages can be taken
			// from it.
			mReceiveBuffer = new FilterEncoder(ISyncRootProvider.o);
			mRequestControlList = "";
			mSortControl = new FilterEncoder();
			mPageSize = 0;
			mPageCookie = ISyncRootProvider.o;
			mEncodedControl = new FilterEncoder();
			mExtendedRequestOID = ISyncRootProvider.o;
			mExtendedRequestValue = ISyncRootProvider.o;
			mIgnoreUnidentifiedPackets = false;
			mResponseControlNames = new DirEntryList2();
			mResponseControlValues = new DirEntryList2();
			mRequestControls = new DirEntryList2();
			mRequestControlValues = new DirEntryList2();
			mFriendlyGUID = false;
			mFriendlySID = false;
            mUseDefaultDC = false;

			// An EngineException2 from GP is swallowed, so a reset never fails while setting the
			// default port 389.
			try
			{
				GP(389);
			}
			catch (EngineException2)
			{
			}
			nU(60);
			lbk = 389;
		}

        public override void SetEventSink(object aa)
        {
            // A non-HdH object leaves the previous LDAP sink in place, but it is still passed to
            // the base class.
            if (aa is HdH)
                LDAP = (HdH)aa;
            base.SetEventSink(aa);
        }

		//Returns the value of the first attribute with the given name.
		public string GetAttributeValue(string aa)
		{
			// Linear scan in list order that compares names only. Extra values of a multi-valued
			// attribute are stored with empty names, so only the first value is ever returned. No
			// match yields an empty string, the same as a present but empty value.
			for (int ab = 0; ab < mAttributes.Count; ab++)
				if (((AttributeValue)mAttributes[ab]).GetName().Equals(aa))
					return DecodeString(GetAttributeBytes((AttributeValue)mAttributes[ab], false));

			return "";
		}

		//Abandons the request with the given message id.
		public void Abandon(int aa)
		{
			// The id to abandon reaches SendMessage's abandon case through mResultOperationId.
			mResultOperationId = aa;
			RunAction(9); // abandonRequest
		}

		//Adds an entry at BaseDN with the current attributes.
		public void AddRequest()
		{
			RunAction(6); // addRequest
		}

		//Binds to the server.
		public void BindRequest()
		{
			RunAction(1); // bindRequest
		}

		//Compares the first attribute against the entry at BaseDN.
		public void CompareRequest()
		{
			RunAction(8); // compareRequest
		}

		//Deletes the entry at BaseDN.
		public void DeleteRequest()
		{
			RunAction(7); // delRequest
		}

		//Modifies the entry at BaseDN with the current attributes.
		public void ModifyRequest()
		{
			RunAction(4); // modifyRequest
		}

		//Renames the entry at BaseDN to the given RDN.
		public void ModifyRdn(string aa)
		{
			mNewRDN = aa;
			// Clearing the suffix makes this a plain rename with no newSuperior field, even after
			// an earlier move.
			mModifyRDNSuffix = "";

			RunAction(5); // modifyRDNRequest
		}

		//Moves the entry at BaseDN below the given superior, keeping its RDN.
		public void ModifyRdnWithSuperior(string aa)
		{
			// Example: BaseDN "CN=Bob,OU=A,DC=x" with superior "OU=B,DC=x" sends newRDN "CN=Bob",
			// deleteOld true and the superior, moving the entry below OU=B.
			mModifyRDNSuffix = aa;
			mNewRDN = GetFirstRdn(mBaseDN);
			mModifyRDNDeleteOld = true;

			try
			{
				RunAction(5); // modifyRDNRequest
			}
			finally
			{
				// Cleared even when the request fails, so later modifyRDN requests do not carry
				// the superior.
				mModifyRDNSuffix = "";
			}
		}

		//Sets the search filter and searches below BaseDN.
		public void SetSearchFilter(string aa)
		{
			// Null becomes empty. A filter missing a parenthesis at either end is wrapped, so
			// "cn=a" becomes "(cn=a)" while "(cn=a)" is kept. The search runs at once with the
			// current BaseDN, scope and attribute list.
			if (aa == null)
                mSearchFilter = "";
            else if (!aa.StartsWith("(", System.StringComparison.Ordinal) || !aa.EndsWith(")", System.StringComparison.Ordinal))
                mSearchFilter = "(" + aa + ")";
            else
                mSearchFilter = aa;

			RunAction(3); // searchRequest
		}

		//Unbinds from the server.
		public void Unbind()
		{
			RunAction(2); // unbindRequest
		}

		//Sends an extended request identified by an OID.
		public void SetExtendedRequest(string aa, byte[] ab)
		{
            // The OID text is converted by ByteArrayHelper.q before SendMessage writes it with
            // context tag 128.
            mExtendedRequestOID = ByteArrayHelper.q(aa);
			mExtendedRequestValue = ab;

			RunAction(10); // extendedRequest
		}

		/// <summary>
		/// Applies the same wrapping rule as SetSearchFilter, but under action 11. DoAction sends
		/// an ordinary search while mActionState stays 11, so ProcessIncoming reports each entry
		/// through OnGroupList instead of OnSearchResult.
		/// </summary>
		private void SearchGroups()
		{
			if (!mListGroupsFilter.StartsWith("(", System.StringComparison.Ordinal) || !mListGroupsFilter.EndsWith(")", System.StringComparison.Ordinal))
			{
				mSearchFilter = "(" + mListGroupsFilter + ")";
			}
			else
			{
				mSearchFilter = mListGroupsFilter;
			}

			RunAction(11); // list groups
		}

		public void ListGroups()
		{
			// These helpers wait on several responses in sequence, so they refuse to run when V()
			// is 0.
			if (((ITimeoutControl)this).V() == 0)
                throw new EngineException2(702, "This operation cannot be performed in a non-blocking manner.");

            // Records whether the helper must bind itself, so that it unbinds only a connection it
            // opened.
            bool notConnected = !nm();

			// The second argument true asks for the Users DN. The first is passed on to
			// DiscoverDefaultDns.
			EnsureDefaultDns(false, true);

            if (notConnected)
                BindRequest();

			try
			{
				// The search base is replaced by UsersDN and keeps that value after the call
				// returns.
				SetBaseDn(mUsersDN);
                SearchGroups();
			}
			finally
			{
                if (notConnected)
                    Unbind();
			}
		}

		/// <summary>
		/// Builds an AND of the configured member filter and a group test. The escaped group name
		/// is used as a CN under the current BaseDN. Example with the default filter, group "Ops
		/// (x)" and base "CN=Users,DC=a": (&amp;(objectclass=user)(memberOf=CN=Ops
		/// \28x\29,CN=Users,DC=a)). "Domain Users" matches primaryGroupID=513 instead of memberOf.
		/// </summary>
		private void SearchGroupMembers(string aa)
		{
			if (!mListGroupMembersFilter.StartsWith("(", System.StringComparison.Ordinal) || !mListGroupMembersFilter.EndsWith(")", System.StringComparison.Ordinal))
			{
				if (aa.Equals("Domain Users"))
				{
					mSearchFilter = "(&(" + mListGroupMembersFilter + ")(primaryGroupID=513))"; // all domain users
				}
				else
				{
					mSearchFilter = "(&(" + mListGroupMembersFilter + ")(memberOf=CN=" + EscapeFilterValue(aa) + "," + mBaseDN + "))";
				}
			}
			else
			{
				// A filter already wrapped in parentheses is inserted without adding another pair.
				if (aa.Equals("Domain Users"))
				{
					mSearchFilter = "(&" + mListGroupMembersFilter + "(primaryGroupID=513))"; // all domain users
				}
				else
				{
					mSearchFilter = "(&" + mListGroupMembersFilter + "(memberOf=CN=" + EscapeFilterValue(aa) + "," + mBaseDN + "))";
				}
			}

			// Action 12 makes ProcessIncoming report each entry through OnUserList.
			RunAction(12); // list group members
		}

        public void ListGroupMembers(string aa)
		{
			if (((ITimeoutControl)this).V() == 0)
                throw new EngineException2(702, "This operation cannot be performed in a non-blocking manner.");

            bool notConnected = !nm();

			EnsureDefaultDns(false, true);

            if (notConnected)
                BindRequest();

			try
			{
				SetBaseDn(mUsersDN);
				SearchGroupMembers(aa);
			}
			finally
			{
                if (notConnected)
                    Unbind();
			}
		}

		/// <summary>
		/// Looks up the user's entry, then searches each group DN listed in its memberOf values and
		/// reports each group with OnGroupList. A primary group id of 513 also reports Domain
		/// Users.
		/// </summary>
		private void SearchUserGroups(string aa)
		{
			// Stops ProcessIncoming raising OnSearchResult for these internal searches. Groups are
			// reported by the explicit OnGroupList calls below.
			mSuppressSearchResults = true;

			// Saved because the loop below moves mBaseDN to each group's parent. The finally block
			// restores it.
			string currentBaseDN = mBaseDN;

			try
			{
				// The user is found by distinguished name CN=<user>,<BaseDN>. The attributes read
				// afterwards are those of the last entry received.
				SetSearchFilter("(&(objectClass=user)(distinguishedName=CN=" + EscapeFilterValue(aa) + "," + mBaseDN + "))");

				RunAction(3); // searchRequest

				DirEntryList2 attrs = new DirEntryList2();

				string primaryGroupID = GetAttributeValue("primaryGroupID");

				// ParseAttributes stores a multi-valued attribute as its named first value
				// followed by entries with empty names. For example, [memberOf=G1, ""=G2, name=u]
				// yields G1 and G2.
				for (int i = 0; i < mAttributes.Count; i++)
				{
					if (((AttributeValue)mAttributes[i]).GetName().Equals("memberOf"))
					{
						attrs.Add(DecodeString(GetAttributeBytes((AttributeValue)mAttributes[i], false)));

						i++;
						while (i < mAttributes.Count && ((AttributeValue)mAttributes[i]).GetName().Equals(""))
						{
							attrs.Add(DecodeString(GetAttributeBytes((AttributeValue)mAttributes[i], false)));

							i++;
						}

						// Only the first memberOf attribute is collected.
						break;
					}
				}

				for (int i = 0; i < attrs.Count; i++)
				{
					// Cleared so that a group search returning no entry makes GetAttributeValue
					// give empty strings instead of the previous group's values.
					mAttributes.Clear();

					// The search base is computed by SJ from the group DN and the index just past
					// its first comma.
					mBaseDN = ByteArrayHelper.SJ((string)attrs[i], ((string)attrs[i]).IndexOf(",", System.StringComparison.Ordinal) + 1);

					mSearchFilter = "(&(objectclass=group)(distinguishedName=" + EscapeFilterValue((string)attrs[i]) + "))";

					RunAction(3); // searchRequest

					OnGroupList(GetAttributeValue("name"), GetAttributeValue("description"), GetAttributeValue("distinguishedName"));
				}

				// The primary group is looked up under the original base DN saved before the loop.
				if (primaryGroupID.Equals("513"))
				{
					mAttributes.Clear();

					mBaseDN = currentBaseDN;

					mSearchFilter = "(&(objectclass=group)(distinguishedName=CN=Domain Users," + mBaseDN + "))";

					RunAction(3); // searchRequest

					OnGroupList(GetAttributeValue("name"), GetAttributeValue("description"), GetAttributeValue("distinguishedName"));
				}
			}
			finally
			{
				mSuppressSearchResults = false;

				mBaseDN = currentBaseDN;
			}
		}

		public void GetUserGroups(string aa)
		{
		    if (((ITimeoutControl)this).V() == 0)
                throw new EngineException2(702, "This operation cannot be performed in a non-blocking manner.");

            bool notConnected = !nm();

			EnsureDefaultDns(false, true);

            if (notConnected)
                BindRequest();

			try
			{
				SetBaseDn(mUsersDN);
				SearchUserGroups(aa);
			}
			finally
			{
                if (notConnected)
                    Unbind();
			}
		}

		/// <summary>
		/// Action 13 routes each entry to OnComputerList, which reads name, operatingSystem,
		/// lastLogon, logonCount and distinguishedName.
		/// </summary>
		private void SearchComputers()
		{
			if (!mListComputersFilter.StartsWith("(", System.StringComparison.Ordinal) || !mListComputersFilter.EndsWith(")", System.StringComparison.Ordinal))
			{
				mSearchFilter = "(" + mListComputersFilter + ")";
			}
			else
			{
				mSearchFilter = mListComputersFilter;
			}

			RunAction(13); // list computers
		}

		public void ListComputers()
		{
			if (((ITimeoutControl)this).V() == 0)
                throw new EngineException2(702, "This operation cannot be performed in a non-blocking manner.");

            bool notConnected = !nm();

			// False as the second argument makes EnsureDefaultDns check the Computers DN only.
			EnsureDefaultDns(false, false);

            if (notConnected)
                BindRequest();

			try
			{
				SetBaseDn(mComputersDN);
				SearchComputers();
			}
			finally
			{
                if (notConnected)
                    Unbind();
			}
		}

		/// <summary>
		/// Sends a modify of unicodePwd on CN=&lt;name&gt; under the current base. Each value is
		/// the text in double quotes, encoded with Encoding.Unicode (UTF-16 little-endian). When
		/// cP(password) is false, it sends a delete (op 1) of the quoted old password and an add
		/// (op 0) of the quoted confirmation. Otherwise it sends a single replace (op 2).
		/// </summary>
		private void ApplyPassword(string name, string password, string confirmation)
		{
			string currentBaseDN = mBaseDN;

			try
			{
                mBaseDN = "CN=" + name + "," + currentBaseDN;

				// The list is cleared first so only the password values travel. Because both
				// entries carry the name unicodePwd, BuildAttributeList makes them two separate
				// changes.
				mAttributes.Clear();

				if (!ByteArrayHelper.cP(password))
				{
					AttributeValue newLDAPAttr = new AttributeValue("unicodePwd");
					string ConfirmPassword = "\"" + password + "\"";
					newLDAPAttr.SetEncodedValue(System.Text.Encoding.Unicode.GetBytes(ConfirmPassword));
					newLDAPAttr.SetModOp(1);

					mAttributes.Add(newLDAPAttr);
				}

				AttributeValue newLDAPAttr1 = new AttributeValue("unicodePwd");
				string ConfirmPassword1 = "\"" + confirmation + "\"";
				newLDAPAttr1.SetEncodedValue(System.Text.Encoding.Unicode.GetBytes(ConfirmPassword1));
				newLDAPAttr1.SetModOp(
						ByteArrayHelper.cP(password) ? 2 : 0 // replace, else add
					);

				mAttributes.Add(newLDAPAttr1);

				// Sent as a modify, but mActionState stays 14. That hides the request hex dump in
				// SendMessage and keeps empty values in BuildAttributeList.
				RunAction(14); // password change
			}
			finally
			{
				// Restored even on failure, so the caller's base DN is unchanged.
				mBaseDN = currentBaseDN;
			}
		}

		public void SetPassword(string aa, string ab, string ac)
		{
		    if (((ITimeoutControl)this).V() == 0)
                throw new EngineException2(702, "This operation cannot be performed in a non-blocking manner.");

            bool notConnected = !nm();

			// True as the first argument reaches DiscoverDefaultDns, which then calls XI(true) and
			// bX(true) on the discovery session.
			EnsureDefaultDns(true, true);

            if (notConnected)
                BindRequest();

			try
			{
				SetBaseDn(mUsersDN);
				ApplyPassword(aa, ab, ac);
			}
			finally
			{
                if (notConnected)
                    Unbind();
			}
		}

		//LDAP protocol version.
		public int GetProtocolVersion()
		{
            return mLDAPVersion;
		}

		public void SetProtocolVersion(int aa)
		{
            mLDAPVersion = aa;
		}

		// overridden to handle custom config props
		protected internal override string ReadOption(SettingAccessor aa)
		{
			// Each branch handles one option name. When T() is true the current value is returned
			// as text; otherwise the accessor's value is stored and an empty string is returned.
			// Unknown names go to the base class.
			if (aa.i("IgnoreUnidentifiedPackets"))
			{
				if (!aa.T())
				{
					mIgnoreUnidentifiedPackets = aa.j();
				}
				else
				{
					return "" + mIgnoreUnidentifiedPackets;
				}
			}
			else if (aa.i("RequestControls"))
			{
				if (!aa.T())
				{
					// Replaces both request control lists, kept index-aligned, with the pairs
					// parsed from the text. SendMessage adds them to every request.
					ParseControls(aa.r(), mRequestControls, mRequestControlValues);
				}
				else
				{
					return FormatControls(mRequestControls, mRequestControlValues);
				}
			}
			else if (aa.i("ResponseControls"))
			{
				if (!aa.T())
				{
					// Writing this option overwrites the lists that SendMessage resets and
					// ProcessResponseControls refills.
					ParseControls(aa.r(), mResponseControlNames, mResponseControlValues);
				}
				else
				{
					return FormatControls(mResponseControlNames, mResponseControlValues);
				}
			}
			else if (aa.i("MaxAttributes"))
			{
				if (!aa.T())
				{
					// -1 means the number of stored attribute values is not capped (see
					// ParseAttributes).
					mAttributeSize = aa.C();
				}
				else
				{
					return "" + mAttributeSize;
				}
			}
			else if (aa.i("AuthMechanism") || aa.i("AuthScheme"))
			{
				if (!aa.T())
				{
                    // Unsupported values are turned into 0 by SetAuthMechanism.
                    SetAuthMechanism(aa.C());
				}
				else
				{
					return "" + i();
				}
			}
			else if (aa.i("FriendlyGUID"))
			{
				if (aa.T())
				{
					return "" + GetFriendlyGuid();
				}
				else
				{
					SetFriendlyGuid(aa.j());
				}
			}
			else if (aa.i("FriendlySID"))
			{
				if (aa.T())
				{
					return "" + GetFriendlySid();
				}
				else
				{
					SetFriendlySid(aa.j());
				}
			}
			else if (aa.i("ListGroupsFilter"))
			{
				if (aa.T())
				{
					return mListGroupsFilter;
				}
				else
				{
					mListGroupsFilter = aa.A();
				}
			}
			else if (aa.i("ListGroupMembersFilter"))
			{
				if (aa.T())
				{
					return mListGroupMembersFilter;
				}
				else
				{
					mListGroupMembersFilter = aa.A();
				}
			}
			else if (aa.i("ListComputersFilter"))
			{
				if (aa.T())
				{
					return mListComputersFilter;
				}
				else
				{
					mListComputersFilter = aa.A();
				}
			}
			else if (aa.i("UsersDN"))
			{
				if (aa.T())
				{
					return mUsersDN;
				}
				else
				{
					mUsersDN = aa.r();
				}
			}
			else if (aa.i("ComputersDN"))
			{
				if (aa.T())
				{
					return mComputersDN;
				}
				else
				{
					mComputersDN = aa.r();
				}
			}
			else if (ISyncRootProvider.A() && aa.i("DomainController") && aa.T())
			{
				return HZZ.h((string[])null);
			}
			else if (ISyncRootProvider.A() && aa.i("UseDefaultDC"))
			{
				if (aa.T())
				{
					return mUseDefaultDC + "";
				}
				else
				{
					mUseDefaultDC = aa.j();
				}
			}
			else
			{
				return base.ReadOption(aa);
			}

			return "";
		}

		public override void SetAsyncMode(bool aa)
		{
			base.SetAsyncMode(aa);

			// After the mode switch, messages already sitting in mReceiveBuffer are dispatched,
			// provided Nc() holds. ProcessIncoming makes the same check before each message.
			if (Nc())
			{
				ProcessIncoming(ISyncRootProvider.o, false);
			}
		}

		public bool IsIdle()
		{
			// DoAction sets a nonzero action id and clears it in its finally, so this is true
			// between actions.
			return mActionState == 0;
		}

		//negotiate StartTLS when explicit SSL is requested
		internal override void EnsureTls()
		{
            // With UseDefaultDC and no authentication name set, the name is taken from HZZ.h
            // before connecting.
            if (mUseDefaultDC && string.IsNullOrEmpty(GetAuthenticationName()))
            {
                SetAuthenticationName(HZZ.h((string[])null));
            }

			base.EnsureTls();

			// For explicit SSL, the StartTLS extended request is sent and sR() is pumped until
			// ProcessIncoming calls qm() and moves mTlsState from 1 to 2. If nm() turns false
			// first, the loop throws error 336.
			if (ldx == 2 /*ctSSLExplicit*/)
			{
				// Ask server to start TLS

				mExtendedRequestOID = startTLS;
				mExtendedRequestValue = ISyncRootProvider.o;

				mTlsState = 1;

				SetAsyncMode(true);

				try
				{
					SendRequest(10 /*extendedRequest*/);
				}
				catch (EngineException2 ee)
				{
					// Error 336 from sending is replaced by a message naming explicit SSL. Other
					// errors are rethrown unchanged.
					if (ee.S() == 336)
						throw new EngineException2(336, "Explicit SSL Failed. Protocol Error.");
					else
						throw ee;
				}

				while (mTlsState == 1)
				{
					if (!nm())
					{
						throw new EngineException2(336, "Explicit SSL Failed. Protocol Error.");
					}

					sR();
				}
			}
		}

		internal override void ResetState()
		{
			base.ResetState();

			ldv = 0;
		}

		public void RunAction(int aa)
		{
			DoAction(aa);
		}

        //find the default Users and Computers DNs from the server's root entry
        private void DiscoverDefaultDns(bool aa)
        {
            // A separate session with no event sink, sharing the mpn lock object, performs the
            // discovery. This session's action state, base DN and attributes stay untouched.
            LdapSession LDAPClient = new LdapSession(null, mpn);

            LDAPClient.nU(((ITimeoutControl)this).V());
            LDAPClient.SetAuthenticationName(GetAuthenticationName());
            LDAPClient.SetPort(GetPort());
            LDAPClient.SetBaseDn(GetBaseDn());
            LDAPClient.SetBindDn(GetBindDn());
            if (aa)
            {
                LDAPClient.XI(true);
                LDAPClient.bX(true);
            }

            LDAPClient.BindRequest();
            try
            {
                // A base-scope search (scope 0) on an empty base DN reads the server's root entry;
                // SetSearchFilter runs it at once. Example: defaultNamingContext DC=a,DC=b gives
                // CN=Users,DC=a,DC=b and CN=Computers,DC=a,DC=b.
                LDAPClient.SetBaseDn("");
                LDAPClient.SetSearchScope(0);
                LDAPClient.SetSearchFilter("objectClass=*");
                mUsersDN = "CN=Users," + LDAPClient.GetAttributeValue("defaultNamingContext");
                mComputersDN = "CN=Computers," + LDAPClient.GetAttributeValue("defaultNamingContext");
            }
            finally
            {
                LDAPClient.Unbind();
            }
        }

        /// <summary>
        /// Discovery runs only for the DN the caller needs, and only while that DN is empty, so a
        /// configured UsersDN or ComputersDN skips it. x8xhfh1 true checks Users and false checks
        /// Computers. x7pgyz1 is passed through to DiscoverDefaultDns.
        /// </summary>
        private void EnsureDefaultDns(bool x7pgyz1, bool x8xhfh1)
        {
            if (mUsersDN.Length == 0 & x8xhfh1)
            {
                DiscoverDefaultDns(x7pgyz1);
                if (mUsersDN.Length == 0)
                {
                    throw new EngineException2(-1, "Failed to find Users DN, please set the 'UsersDN' configuration setting.");
                }
            }
            if (mComputersDN.Length == 0 && !x8xhfh1)
            {
                DiscoverDefaultDns(x7pgyz1);
                if (mComputersDN.Length == 0)
                {
                    throw new EngineException2(-1, "Failed to find Computers DN, please set the 'ComputersDN' configuration setting.");
                }
            }
        }

		private void DoAction(int aa)
		{
			// Action 0 is handled by sG() alone, without the busy check or the lock.
			if (aa == 0)
			{
				sG();
				return;
			}

			// Holding the lock makes the busy check and the setting of mActionState one step for
			// every thread using the same mpn.
			lock (mpn)
			{
				if (mActionState != 0)
				{
					throw new EngineException2(334, "Busy performing current action.");
				}

				ResetState();

				if (((ITimeoutControl)this).a == 0)
				{
					sk();
				}

				// Any action other than bind or unbind binds first when nm() is false. The nested
				// call re-enters the mpn lock, which C# allows on the same thread, and runs while
				// mActionState is still 0, so its busy check passes. Its finally resets the state
				// before this action's id is stored.
				if (!nm() && aa != 1 && aa != 2)
				{
					DoAction(1); // bind first
				}

				mActionState = aa;
			}

			// Result fields and the page cookie are cleared so that values from the previous
			// action are not read as this one's.
			mResultMessage = "";
			mResultMatchedDN = "";
			mResultCode = 0;
			mPageCookie = ISyncRootProvider.o;

			try
			{
				switch (aa)
				{
					case 1: // bind
					{
						// Async mode is forced on so ProcessIncoming handles responses while
						// SendMessage waits. The finally restores the caller's mode.
						bool wasAsync = Nc();

						try
						{
							if (!nm())
							{
								EnsureTls();
							}

							SetAsyncMode(true);

							// A null token makes PrepareSaslToken start a new SASL exchange.
							mByteDataValue = null;

							// Repeats while the server answers saslBindInProgress (14).
							// ProcessIncoming stores the server token in mByteDataValue, and
							// PrepareSaslToken replaces it with the next client token. A simple
							// bind ends after one round.
							do
							{
								PrepareSaslToken();

								SendRequest(aa);

								if (!nm())
								{
									break;
								}
							}
							while (mResultCode == 14 /*saslBindInProgress*/);
						}
						finally
						{
							SetAsyncMode(wasAsync);
						}

						break;
					}
					case 2: // unbind
					{
						if (nm())
						{
							// Unbind gets no response, so SendMessage returns without waiting and
							// pn(false) follows.
							SendRequest(aa);
							pn(false);
						}

						break;
					}
					case 3: // search
					case 4: // modify
					case 5: // modifyRDN
					case 6: // add
					case 7: // delete
					case 8: // compare
					case 9: // abandon
					case 10: // extended
					{
						SendRequest(aa);

						break;
					}
					// The list actions send an ordinary search. Only mActionState differs, and it
					// selects the event raised for each entry.
					case 11: // list groups
					case 12: // list group members
					case 13: // list computers
					{
						SendRequest(3);
						break;
					}
					case 14: // password change
					{
						// The password change goes out as a modify request, using the unicodePwd
						// attributes built by ApplyPassword.
						SendRequest(4);
						break;
					}
				}
			}
			finally
			{
				lock (mpn)
				{
					try
					{
						if (((ISyncRootProvider)this).v != null)
						{
							if (((ISyncRootProvider)this).v.S() == 201)
							{
								try
								{
									i(false, true);
								}
								catch (EngineException2) { }
							}

							((ISyncRootProvider)this).i();
						}
					}
					finally
					{
						// Cleared in an inner finally so the session is idle again even if
						// handling the stored error throws.
						mActionState = 0;
						if (((ITimeoutControl)this).a != 0)
						{
							sk();
						}
					}
				}
			}
		}

		//compute the next SASL token
		private void PrepareSaslToken()
		{
			// Turns the server token held in mByteDataValue (null on the first round) into the
			// next client token and stores it back for SendMessage. Mechanisms without a branch
			// leave mByteDataValue null, so no credentials field is sent.
			string serverToken = ByteArrayHelper.j(mByteDataValue == null ? ISyncRootProvider.o : mByteDataValue);
			// localID is "u:" followed by the base DN, which is also the name passed to
			// BuildCredential.
			string localID = "u:" + GetBaseDn();

			string pnData = null;

			switch (i())
			{
                case 1: // DIGEST-MD5

					// First round: a new DigestCredential is created with algorithm 1 and fed the
					// challenge. Later rounds reuse it and return its rspauth value.
					if (mByteDataValue == null)
					{
						mSaslLayer = new DigestCredential();
						mSaslLayer.SetAlgorithm(1);
						mSaslLayer.ProcessChallenge(serverToken);

						pnData = mSaslLayer.BuildCredential(GetBaseDn(), GetBindDn(), localID);
					}
					else
					{
						mSaslLayer.ProcessChallenge(serverToken);
						pnData = mSaslLayer.GetRspAuth();
					}

					break;

				case 2: // NTLM
				case 3: // GSS-SPNEGO
				case 6: // Kerberos
					{
                        // An explicit target from cL() wins; otherwise it is "LDAP/" followed by
                        // qi(). Mechanism 2 passes "NTLM" to e, while 3 and 6 pass "Kerberos".
                        string target = cL();

                        if (target == null || target.Length == 0)
                            target = "LDAP/" + qi();

                        pnData = e((i() == 2) ? "NTLM" : "Kerberos", GetBaseDn(), GetBindDn(), target, serverToken);
                    }
					break;
			}

			if (pnData != null)
			{
				// The text token is converted back to bytes through ByteArrayHelper.PN and V.
				mByteDataValue = ByteArrayHelper.V(ByteArrayHelper.PN(pnData));
			}
			else
			{
				mByteDataValue = null;
			}
		}

		private void SendRequest(int aa /*op*/)
		{
			((ITimeoutControl)this).y = (((ITimeoutControl)this).a != 0) ? new HrF(mMessageNumber) : null;
			// y is built from mMessageNumber before SendMessage increments it, so it carries this
			// request's id. When a is 0, y is null and SendMessage does not wait.
			SendMessage(aa, ((ITimeoutControl)this).y);
		}

		//Perform send and receive of a LDAP command
		private void SendMessage(int aa /*op*/, HrF messageId)
		{
			// Builds one LDAP message (message id, protocol op, optional controls), sends it
			// through u and logs it. Except for unbind or a null messageId, it then pumps sR()
			// until messageId.o() is true, which ProcessIncoming sets on the final response.
			ProxyRequest log = new ProxyRequest();
            // Response controls from the previous exchange are reset before any new response can
            // arrive.
            mResponseControlNames.P(0);
            mResponseControlValues.P(0);

			FilterEncoder msg = new FilterEncoder();
			FilterEncoder msgObj = new FilterEncoder();
			FilterEncoder nextMsgSeq = new FilterEncoder();

			// The id is used and then incremented here, so the log calls below refer to
			// mMessageNumber - 1.
			msg.Ho(mMessageNumber++);

			FilterEncoder controls;

			switch (aa /*op*/)
			{
				case 1: // bind
				{
					LogRequest("bindRequest", mMessageNumber - 1, log);

					LogParam(null /*name*/, mBaseDN, log);

					// Bind fields in protocol order: version, name (BaseDN), then either the
					// simple credential with context tag 128 or SASL credentials with constructed
					// context tag 163.
					msgObj.Ho(mLDAPVersion);
					msgObj.HT(EncodeString(mBaseDN));

					if (i() == 0)
					{
						LogParam("simple", null /*value*/, log);
						msgObj.d(EncodeString(mPassword), 128);
					}
					else
					{
						FilterEncoder msgObj2 = new FilterEncoder();
						string msgObj2_mechanism = null;

						switch (i())
						{
                            case 1:
								msgObj2_mechanism = "DIGEST-MD5";
								LogParam("sasl DIGEST-MD5", null /*value*/, log);
								break;

							case 2:
							case 3:
							case 6:
								msgObj2_mechanism = "GSS-SPNEGO";
								LogParam("sasl GSS-SPNEGO", null /*value*/, log);
								break;

							case 7:
								msgObj2_mechanism = "EXTERNAL";
								// EXTERNAL sends the value set here as its credentials, overriding
								// any token PrepareSaslToken produced.
								mByteDataValue = ISyncRootProvider.o;
								LogParam("sasl EXTERNAL", null /*value*/, log);
								break;
						}

						msgObj2.HT(EncodeString(msgObj2_mechanism));

						// No credentials field is written when the token is null.
						if (mByteDataValue != null)
						{
							msgObj2.HT(mByteDataValue);
							LogParam("saslToken", FormatToken(mByteDataValue), log);
						}

						msgObj.r(msgObj2.PV(), 163);
					}

					msgObj.d(96); // bind request

					break;
				}
				case 2: // unbind
				{
					LogRequest("unbindRequest", mMessageNumber - 1, log);

					msgObj.HK(66); // unbind request

					break;
				}
				case 3: // search
				{
					LogRequest("searchRequest", mMessageNumber - 1, log);
					LogParam(null /*name*/, mBaseDN, log);

					// Search fields in protocol order: base, scope, deref policy, size limit, time
					// limit, the negated mReturnAllAttributes flag, the filter parsed by
					// FilterReader from its text, and the attribute list.
					msgObj.HT(EncodeString(mBaseDN));

					msgObj.Hr(mSearchScope);
					msgObj.Hr(mDerefPolicy);
					msgObj.Ho(mSearchSizeLimit);
					msgObj.Ho(mSearchTimeLimit);
					msgObj.HA(!mReturnAllAttributes);

					byte[] bambi = EncodeString(mSearchFilter);
					FilterReader x65 = new FilterReader(bambi, 0);
					msgObj.Hd(x65.GetFilter());

					LogParam("filter", mSearchFilter, log);

					// A follow-up page reuses mPrevAttrs because ParseAttributes has since
					// replaced mAttributes with returned entry values.
					if (mPaging)
					{
						LogParam("size", "" + mPageSize, log);
						LogParam("pageCookie", FormatToken(mPageCookie), log);

						for (int i = 0; i < mPrevAttrs.Count; i++)
							nextMsgSeq.HT(EncodeString((string)mPrevAttrs[i]));
					}
					else
					{
						for (int i = 0; i < GetAttributeCount(); i++)
						    nextMsgSeq.HT(EncodeString(GetAttribute(i).GetName()));

						// With a page size set, the requested names are saved for the follow-up
						// page requests.
						if (mPageSize > 0)
						{
							LogParam("size", "" + mPageSize, log);

							mPrevAttrs.Clear();

							for (int i = 0; i < GetAttributeCount(); i++)
								mPrevAttrs.Add(GetAttribute(i).GetName());
						}
					}

					nextMsgSeq.PM();
					msgObj.Hd(nextMsgSeq);

					msgObj.d(99); // search request

					break;
				}
				case 4: // modify
				{
					LogRequest("modifyRequest", mMessageNumber - 1, log);
					LogParam(null /*name*/, mBaseDN, log);

					msgObj.HT(EncodeString(mBaseDN));

					// True makes BuildAttributeList wrap each change with its modification
					// operation.
					msgObj.Hd(BuildAttributeList(true));

					msgObj.d(102); // modify request

					break;
				}
				case 5: // modifyRDN
				{
					LogRequest("modifyRDNRequest", mMessageNumber - 1, log);
					LogParam(null /*name*/, mBaseDN, log);
					LogParam("newRDN", mNewRDN, log);

					msgObj.HT(EncodeString(mBaseDN));
					msgObj.HT(EncodeString(mNewRDN));
					msgObj.HA(mModifyRDNDeleteOld);

					// Only a non-empty suffix adds the newSuperior field, written with context tag
					// 128.
					if (mModifyRDNSuffix.Length != 0)
						msgObj.d(EncodeString(mModifyRDNSuffix), 128);

					msgObj.d(108); // modify RDN request

					break;
				}
				case 6: // add
				{
					LogRequest("addRequest", mMessageNumber - 1, log);
					LogParam(null /*name*/, mBaseDN, log);

					msgObj.HT(EncodeString(mBaseDN));

					msgObj.Hd(BuildAttributeList(false));

					msgObj.d(104); // add request

					break;
				}
				case 7: // delete
				{
					LogRequest("delRequest", mMessageNumber - 1, log);
					LogParam(null /*name*/, mBaseDN, log);

					msgObj.d(EncodeString(mBaseDN), 74 /*del request*/);

					break;
				}
				case 8: // compare
				{
					LogRequest("compareDNRequest", mMessageNumber - 1, log);
					LogParam(null /*name*/, mBaseDN, log);

					// Only the first attribute is used: its name and raw value form the assertion.
					// With no attributes, GetAttribute(0) throws error 202.
					nextMsgSeq.HT(EncodeString(GetAttribute(0).GetName()));

					nextMsgSeq.HT(GetAttributeBytes(GetAttribute(0), true));

					nextMsgSeq.PM();

					msgObj.HT(EncodeString(mBaseDN));
					msgObj.Hd(nextMsgSeq);

					msgObj.d(110); // compare request

					break;
				}
				case 9: // abandon
				{
					LogRequest("abandonRequest", mMessageNumber - 1, log);
					LogParam("abandonMessageId", "" + mResultOperationId, log);

					msgObj.C(mResultOperationId, 80 /*abandon request*/);

					break;
				}
				case 10: // extended
				{
					LogRequest("extendedReq", mMessageNumber - 1, log);

					msgObj.d(119 /*extended request*/);
					// The OID is written with context tag 128. The value follows with tag 129 only
					// when it is non-empty.
					msgObj.d(mExtendedRequestOID, 128);

					if (mExtendedRequestValue != null && mExtendedRequestValue.Length != 0)
					{
						msgObj.d(mExtendedRequestValue, 129);
					}

					break;
				}
			}

			msg.Hd(msgObj);

			controls = null;

			// Paging and sort controls go only on searches, and both are added once either is
			// non-empty. Request controls go on every message, each marked non-critical, with the
			// value omitted when empty.
			if (aa == 3 && (mEncodedControl.X() != 0 || mSortControl.X() != 0))
			{
				controls = new FilterEncoder();
				controls.Hd(mEncodedControl);
				controls.Hd(mSortControl);
			}

			if (mRequestControls.Count > 0)
			{
				if (controls == null)
					controls = new FilterEncoder();

				for (int i = 0; i < mRequestControls.Count; i++)
				{
					FilterEncoder x7804 = new FilterEncoder();

					x7804.HT((byte[]) mRequestControls[i]);
					x7804.HA(false);

					byte[] val = (byte[]) mRequestControlValues[i];
					if (val.Length != 0)
					{
						x7804.HT(val);
					}

					x7804.PM();
					controls.Hd(x7804);
				}
			}

			if (controls != null)
			{
				// Tag 160 (0xA0) wraps the controls as the message's context [0] element.
				controls.d(160); // 0x80 | 3 << 5
				msg.Hd(controls);
			}

			msg.PM();

			byte[] msgGuts = msg.PV();

			u(msgGuts);

			// A simple bind carries the password and action 14 carries unicodePwd values, so both
			// are logged without a hex dump.
			bool hideDump = (aa == 1 && i() == 0) || mActionState == 14;
			OnPiTrail(0, log.j(), hideDump ? "" : FormatHexDump(msgGuts));

			// Unbind gets no response, and a null messageId means the caller does not wait.
			if (aa == 2 || messageId == null)
			{
				return;
			}

			while (!messageId.o())
			{
				if (!nm()) {
					throw new EngineException2(336, "Protocol error.");
				}

				sR();
			}
		}

		//print log methods

		private string FormatHexDump(byte[] aa)
		{
			// Formats 16 bytes per row: the offset, each byte in hex followed by a space, then a
			// text column. Bytes 0x20 to 0x7E show as characters and all others as '.'. The length
			// is rounded up to a multiple of 16 and padded with blanks. For example, 20 bytes give
			// end 32 and two CRLF-separated rows, the second with 4 bytes and 12 blank slots.
			HeaderBuilder buf = new HeaderBuilder();
			HeaderBuilder line = new HeaderBuilder();

			int len = aa.Length;
			int end = (len % 16 == 0) ? len : (len + (16 - len % 16));

			int szi = 0;

			while (szi < end)
			{
				if (szi > 0)
					buf.vI("\r\n");

				buf.vI(ByteArrayHelper.DR(szi, 4, true));
				buf.vI("  ");
				line.S(0);

				for (int i = 0; i < 16; ++i, ++szi)
				{
					char ch;

					if (szi < len)
					{
						buf.vI(ByteArrayHelper.DR(aa[szi], 1, true));
						ch = (char)((aa[szi] >= 0x20 && aa[szi] <= 0x7E) ? aa[szi] : 0x2E);
					}
					else
					{
						buf.vI("  ");
						ch = (char)0x20;
					}

					buf.vI((char)0x20);
					line.vI((char)ch);
				}

				buf.vI("  ").vI(line.o());
			}

			return buf.o();
		}

		//converts a result code into a string message
		private string FormatResultCode(int aa)
		{
			// Log form name(code): for example, 49 gives "invalidCredentials(49)" and 99 gives
			// "unknown(99)".
			switch (aa)
			{
				case 0:
					return "success(" + aa + ")";
				case 1:
					return "operationsError(" + aa + ")";
				case 2:
					return "protocolError(" + aa + ")";
				case 3:
					return "timeLimitExceeded(" + aa + ")";
				case 4:
					return "sizeLimitExceeded(" + aa + ")";
				case 5:
					return "compareFalse(" + aa + ")";
				case 6:
					return "compareTrue(" + aa + ")";
				case 7:
					return "authMethodNotSupported(" + aa + ")";
				case 8:
					return "strongerAuthRequired(" + aa + ")";
				case 10:
					return "referral(" + aa + ")";
				case 11:
					return "adminLimitExceeded(" + aa + ")";
				case 12:
					return "unavailableCriticalExtension(" + aa + ")";
				case 13:
					return "confidentialityRequired(" + aa + ")";
				case 14:
					return "saslBindInProgress(" + aa + ")";
				case 16:
					return "noSuchAttribute(" + aa + ")";
				case 17:
					return "undefinedAttributeType(" + aa + ")";
				case 18:
					return "inappropriateMatching(" + aa + ")";
				case 19:
					return "constraintViolation(" + aa + ")";
				case 20:
					return "attributeOrValueExists(" + aa + ")";
				case 21:
					return "invalidAttributeSyntax(" + aa + ")";
				case 32:
					return "noSuchObject(" + aa + ")";
				case 33:
					return "aliasProblem(" + aa + ")";
				case 34:
					return "invalidDNSyntax(" + aa + ")";
				case 36:
					return "aliasDereferencingProblem(" + aa + ")";
				case 48:
					return "inappropriateAuthentication(" + aa + ")";
				case 49:
					return "invalidCredentials(" + aa + ")";
				case 50:
					return "insufficientAccessRights(" + aa + ")";
				case 51:
					return "busy(" + aa + ")";
				case 52:
					return "unavailable(" + aa + ")";
				case 53:
					return "unwillingToPerform(" + aa + ")";
				case 54:
					return "loopDetect(" + aa + ")";
				case 64:
					return "namingViolation(" + aa + ")";
				case 65:
					return "objectClassViolation(" + aa + ")";
				case 66:
					return "notAllowedOnNonLeaf(" + aa + ")";
				case 67:
					return "notAllowedOnRDN(" + aa + ")";
				case 68:
					return "entryAlreadyExists(" + aa + ")";
				case 69:
					return "objectClassModsProhibited(" + aa + ")";
				case 71:
					return "affectsMultipleDSAs(" + aa + ")";
				case 80:
					return "other(" + aa + ")";
			}
			return "unknown(" + aa + ")";
		}

		//log data converters

		private string FormatToken(byte[] aa)
		{
            // Used only to render SASL tokens and page cookies in the log.
            AuthSession asn = new AuthSession(null, new object());

			asn.B(aa);

			asn.S(8);
			asn.BB(2);

			return ByteArrayHelper.Pb(asn.o());
		}

		//add a log line with the LDAP equivalent method call
		private void LogRequest(string name, int id, ProxyRequest log)
		{
			log.T(name + "(" + id + ")");
		}

		//add a log paramater to a log message
		private void LogParam(string name, string value, ProxyRequest log)
		{
            // If cP is true for both arguments, nothing is logged. If true only for name, the
            // value is written quoted; if true only for value, the bare name is written. Otherwise
            // the result is name="value", e.g. filter="(cn=a)".
            if (ByteArrayHelper.cP(name) && ByteArrayHelper.cP(value))
                return;

            if (ByteArrayHelper.cP(name) && !ByteArrayHelper.cP(value))
            {
                log.T(" \"" + value + "\"");
            }
            else if (!ByteArrayHelper.cP(name) && ByteArrayHelper.cP(value))
            {
                log.T(" " + name);
            }
            else
                log.T(" " + name + "=\"" + value + "\"");
        }

		//escape a value for use inside a search filter
		private static string EscapeFilterValue(string aa)
		{
			// Replaces the five characters that carry meaning in a filter value with a backslash
			// and two hex digits; e.g. a*(b) becomes a\2a\28b\29. Null gives an empty string.
			if (aa == null)
				return "";

			System.Text.StringBuilder escaped = new System.Text.StringBuilder();

			foreach (char ch in aa)
			{
				switch (ch)
				{
					case '\\': escaped.Append("\\5c"); break;
					case '*': escaped.Append("\\2a"); break;
					case '(': escaped.Append("\\28"); break;
					case ')': escaped.Append("\\29"); break;
					case '\0': escaped.Append("\\00"); break;
					default: escaped.Append(ch); break;
				}
			}

			return escaped.ToString();
		}

		/// <summary>
		/// Groups the flat attribute list into one element per attribute, holding its values. aa
		/// true, for modify, wraps each group with its ENUMERATED (tag 10) operation. Example:
		/// [(cn,a), ("",b), (sn,c)] gives cn{a,b} and sn{c}.
		/// </summary>
		private FilterEncoder BuildAttributeList(bool aa)
		{
			FilterEncoder msgSeq = new FilterEncoder();
			FilterEncoder thisChange = null;
			FilterEncoder partialAttribList = null;

			int operation = -1;

			// Runs one step past the end so the last group is flushed.
			for (int i = 0; i <= GetAttributeCount(); i++)
			{
				// A named attribute closes the current group and starts a new one. Unnamed
				// attributes add values to the open group.
				if (i == GetAttributeCount() || GetAttribute(i).GetName().Length > 0)
				{
					if (partialAttribList != null)
					{
						partialAttribList.PI();
						thisChange.Hd(partialAttribList);
						thisChange.PM();

						// operation is -1 for add requests, giving a bare attribute. For modify it
						// comes from the group's first attribute.
						if (operation != -1)
						{
							FilterEncoder x01 = new FilterEncoder();

							x01.C(operation, 10); // encoded operation type
							x01.Hd(thisChange);
							x01.PM();

							msgSeq.Hd(x01);
						}
						else
						{
							msgSeq.Hd(thisChange);
						}
					}

					thisChange = new FilterEncoder();
					partialAttribList = new FilterEncoder();

					if (i < GetAttributeCount())
					{
						thisChange.HT(EncodeString(GetAttribute(i).GetName()));
						operation = (aa) ? GetAttribute(i).GetModOp() : -1;
					}
				}

				if (i < GetAttributeCount())
				{
					byte[] value = GetAttributeBytes(GetAttribute(i), true);

					// omit empty delete values from a modify request
					if (mActionState != 4 || operation != 1 || value != null && value.Length != 0)
					{
						partialAttribList.HT(value);
					}
				}
			}

			msgSeq.PM();

			return msgSeq;
		}

		//returns the first RDN of a DN
		private string GetFirstRdn(string aa)
		{
			string retName = "";
			bool isPrefix = true;
			bool isQuoted = false;

			// Returns the type, '=' and value up to the first unquoted, unescaped comma. For
			// "CN=a\"b,c\",OU=x" it gives "CN=a\"b,c\"".
			for (int len = 0; len < aa.Length; len++)
			{
				// Text up to the first '=' is copied as is. A backslash copies the next character
				// unchecked, so "CN=a\,b,OU=x" gives "CN=a\,b". With no ending comma, the rest of
				// the DN is returned.
				char ch = aa[len];

				if (isPrefix)
				{
					if (ch == (char)'=')
					{
						isPrefix = false;
					}

					retName += ch;
				}
				else
				{
					if (isQuoted)
					{
						if (ch == (char)'"')
						{
							isQuoted = false;
						}

						retName += ch;
					}
					else
					{
						if (ch == (char)'\\' && len + 1 < aa.Length)
						{
							retName += ch;
							retName += aa[++len];
						}
						else if (ch == (char)'"')
						{
							isQuoted = true;
							retName += ch;
						}
						else
						{
							if (ch == (char)',')
							{
								isPrefix = true;
								break;
							}

							retName += ch;
						}
					}
				}
			}

			return retName;
		}

		//build a list of the raw LDAP Attribute types returned.
		private void ParseAttributes(FilterEncoder aa)
		{
			// Replaces mAttributes with the entry's attributes. Each first value is stored under
			// its name and every further value as an entry with an empty name, the shape that
			// GetAttributeValue, SearchUserGroups and BuildAttributeList rely on.
			mAttributes = new DirEntryList2();
			int recs = 0;
			FilterEncoder nextObjSeq;

			while ((nextObjSeq = aa.i(recs, 447)) != null)
			{
				FilterEncoder attrSeq = nextObjSeq.T(1);
				byte[] firstAttrValue = ISyncRootProvider.o;

				// An attribute without values keeps the default first value instead of failing the
				// whole entry.
				try
				{
					firstAttrValue = attrSeq.A(0);
				}
				catch (EngineException2) {}

				// mAttributeSize caps stored values, not attributes. With a cap of 2, cn{a,b}
				// sn{c} keeps only cn=a and ""=b.
				if (mAttributeSize == -1 || mAttributes.Count < mAttributeSize)
					mAttributes.Add(new AttributeValue(this, DecodeString(nextObjSeq.A(0)), firstAttrValue, 0));

				int numArgs = 1;

				for (;;)
				{
					byte[] attrValue = attrSeq.F(numArgs++, 447);

					// A null from F ends this attribute's values.
					if (attrValue == null)
						break;

					if (mAttributeSize == -1 || mAttributes.Count < mAttributeSize)
						mAttributes.Add(new AttributeValue(this, "", attrValue, 0));
				}

				recs++;
			}
		}

		//Retrieves a specific LDAP attribute record.
		public AttributeValue GetAttribute(int aa)
		{
			// An index outside 0 to count-1 throws error 202.
			CheckAttributeIndex(aa);
			return (AttributeValue) mAttributes[aa];
		}

		//Ensures the specified entry index is valid and
		//throws an exception if it is not.
		internal void CheckAttributeIndex(int aa)
		{
			if (aa < 0 || aa >= mAttributes.Count)
			{
				throw new EngineException2(202, "Invalid LDAPAttributeIndex."); // index out of range.
			}
		}

		public DirEntryList2 GetAttributes()
		{
			return mAttributes;
		}

		public int GetAttributeCount()
		{
			return mAttributes.Count;
		}

		public DirEntryList2 GetSearchEntries()
		{
			return mEntryNames;
		}

		//Base DN of the requests; also the bind name.
		public string GetBaseDn()
		{
			return mBaseDN;
		}

		public void SetBaseDn(string aa)
		{
			// Null is stored as an empty string, so mBaseDN is never null.
			mBaseDN = (aa != null) ? aa : "";
		}

		//Whether a rename removes the old RDN value.
		public bool GetDeleteOldRdn()
		{
			return mModifyRDNDeleteOld;
		}

		public void SetDeleteOldRdn(bool aa)
		{
			mModifyRDNDeleteOld = aa;
		}

		//The message id of the next request.
		public int GetNextMessageId()
		{
			return mMessageNumber;
		}

		public void SetNextMessageId(int aa)
		{
			mMessageNumber = aa;
		}

		//The credential sent when binding.
		public string GetBindDn()
		{
			return mPassword;
		}

		public void SetBindDn(string aa)
		{
            mPassword = (aa != null) ? aa : "";
		}

		//Out-of-range mechanisms fall back to simple bind.
		public override void SetAuthMechanism(int aa)
		{
			// Accepted values are 0 to 3, 6 and 7. For example, 4, 5 or -1 become 0, a simple
			// bind.
			if (aa != 6 && aa != 7 && (aa < 0 || aa >= 4))
			{
                aa = 0;
			}

            base.SetAuthMechanism(aa);
		}

		// returns the encoding to use for LDAP strings
		public override string GetEncoding()
		{
			// The test on mLDAPVersion matches the branch in EncodeString and DecodeString.
			if (mLDAPVersion >= 3)
				return "UTF-8";
			else
				return TextEncoding.u();
		}

		public int GetResultCode()
		{
			return mResultCode;
		}

		public string GetResultDiagnostic()
		{
			return mResultMessage;
		}

		public string GetResultMatchedDn()
		{
			return mResultMatchedDN;
		}

		public int GetSizeLimit()
		{
            return mSearchSizeLimit;
		}

		public void SetSizeLimit(int aa)
		{
            mSearchSizeLimit = aa;
		}

		public bool GetReturnAllAttributes()
		{
			return mReturnAllAttributes;
		}

		public void SetReturnAllAttributes(bool aa)
		{
			mReturnAllAttributes = aa;
		}

		public int GetSearchScope()
		{
            return mSearchScope;
		}

		public void SetSearchScope(int aa)
		{
			mSearchScope = aa;
		}

		public int GetDerefPolicy()
		{
			return mDerefPolicy;
		}

		public void SetDerefPolicy(int aa)
		{
            mDerefPolicy = aa;
		}

		public int GetTimeLimit()
		{
            return mSearchTimeLimit;
		}

		public void SetTimeLimit(int aa)
		{
			mSearchTimeLimit = aa;
		}

		public string GetAuthenticationName()
		{
			return qi();
		}

		public void SetAuthenticationName(string aa)
		{
			pb(aa);
		}

		public int GetPort()
		{
            return qA();
		}

		public void SetPort(int aa)
		{
			GP(aa);
		}

		//Parses a control list of OID and optional base64 value pairs.
		public void ParseControls(string aa, DirEntryList2 ab, DirEntryList2 ac)
		{
			// Reads tokens in pairs: an OID, then an optional value decoded through the
			// AuthSession set up with S(8) and BB(1). An OID with no following token gets the
			// default value. The two lists stay index-aligned.
			ElementReader tok = new ElementReader(aa);
			AuthSession asn = new AuthSession(null, mpn);

			asn.S(8);
			ab.P(0);
			ac.P(0);

			while (tok.X())
			{
				string attrType = tok.A();
				byte[] attrValue = ISyncRootProvider.o;

				if (tok.X())
				{
                    asn.i(ByteArrayHelper.PN(tok.A()));
					asn.BB(1);
                    attrValue = asn.T();
				}

				ab.Add(ByteArrayHelper.PN(attrType));
				ac.Add(attrValue);
			}
		}

		//Formats a control list as OID and base64 value pairs.
		public string FormatControls(DirEntryList2 aa, DirEntryList2 ab)
		{
			// Writes each OID and its value through the AuthSession encoder, separated by spaces.
			// An empty encoded value prints as "-".
			HeaderBuilder sb = new HeaderBuilder();

			AuthSession tlv = new AuthSession(null, mpn);
			tlv.S(8);

			for (int i = 0; i < aa.Count; i++)
			{
				tlv.B((byte[]) ab[i]);
				tlv.BB(2);

				if (i > 0)
					sb.vI(' ');
				sb.vI(ByteArrayHelper.Pb((byte[]) aa[i])).vI(' ');
				byte[] encoded = tlv.o();
				sb.vI(encoded.Length != 0 ? ByteArrayHelper.Pb(encoded) : "-");
			}

			return sb.o();
		}

		public string GetRawControlSpec()
		{
			return mRequestControlList;
		}

		//Builds the sort control from a white space separated list of keys.
		public void SetRawControlSpec(string aa)
		{
			// Each token is one sort key: a leading '-' sets the boolean written with tag 129, and
			// text after '/' is written with tag 128 after the name. Example: "cn -sn/r" gives
			// (cn,false) and (sn,[128]r,true). The keys are packed as the value of a non-critical
			// control with the sortControl OID.
			mSortControl = new FilterEncoder();

			mRequestControlList = ByteArrayHelper.X(aa);

			// An empty spec leaves mSortControl empty, so SendMessage adds no sort control.
			if (mRequestControlList.Length == 0)
				return;

			ElementReader tok = new ElementReader(ByteArrayHelper.X(mRequestControlList)); // split by white space

			FilterEncoder controls = new FilterEncoder();

			while (tok.X())
			{
				string parms = null;
				string control = tok.A();

				bool critical = (control.StartsWith("-", System.StringComparison.Ordinal));

		        if (critical)
				{
					control = ByteArrayHelper.SJ(control, 1);
		        }

				int x6345 = control.IndexOf("/", System.StringComparison.Ordinal);
		        if (x6345 != -1)
				{
			        parms = ByteArrayHelper.SJ(control, x6345 + 1);
			        control = ByteArrayHelper.Dx(control, 0, x6345);
		        }

                FilterEncoder control_seq = new FilterEncoder();

				control_seq.HT(TextEncoding.e(control));

                if (parms != null)
                    control_seq.d(TextEncoding.e(parms), 128);

                control_seq.o(critical, 129);
				control_seq.PM();

				controls.Hd(control_seq);
			}

            controls.PM();

			mSortControl.HT(sortControl);
	        mSortControl.HA(false); // never critical
			mSortControl.HT(controls.PV()); // pack control seq as OCTET string
			mSortControl.PM();
		}

		//to create the paging control value, and save the result to the EncodedControl.
		internal void BuildPagingControl()
		{
			// Rebuilds the control from mPageSize and the current mPageCookie. A page size of 0
			// leaves mEncodedControl empty, which SendMessage and ProcessIncoming take as paging
			// off.
			mEncodedControl = new FilterEncoder();

			if (mPageSize == 0)
				return; // off

			FilterEncoder controls = new FilterEncoder();
			controls.Ho(mPageSize);
			controls.HT(mPageCookie);
			controls.PM();

			mEncodedControl.HT(simplePagingResultControl);
			mEncodedControl.HA(false); // never critical
			mEncodedControl.HT(controls.PV()); //OCTET
			mEncodedControl.PM();
		}

		//The number of results to include in each page of a search.
		public int GetPageSize()
		{
			return mPageSize;
		}
		public void SetPageSize(int aa)
		{
			mPageSize = aa;
			// A new size drops the cookie, so paging starts again from the first page.
			mPageCookie = ISyncRootProvider.o;
			BuildPagingControl();
		}

		//Result Code to description mapping
		internal static string GetResultMessage(int aa)
		{
			// Fallback diagnostic used when the server sends none. Codes not listed, e.g. 10, give
			// an empty string.
			switch (aa)
			{
				case 0: return "[ok]";
				case 1: return "[operations error]";
				case 2: return "[protocol error]";
				case 3: return "[time limit exceeded]";
				case 4: return "[size limit exceeded]";
				case 5: return "[false]";
				case 6: return "[true]";
				case 7: return "[auth method not supported]";
				case 8: return "[strong auth required]";
				case 16: return "[no such attribute]";
				case 17: return "[undefined attribute type]";
				case 18: return "[inappropriate matching]";
				case 19: return "[constraint violation]";
				case 20: return "[attribute or value exists]";
				case 21: return "[invalid attribute syntax]";
				case 32: return "[no such object]";
				case 33: return "[alias problem]";
				case 34: return "[invalid dn syntax]";
				case 35: return "[is leaf]";
				case 36: return "[alias dereferencing problem]";
				case 48: return "[inappropriate authentication]";
				case 49: return "[invalid credentials]";
				case 50: return "[insufficient access rights]";
				case 51: return "[busy]";
				case 52: return "[unavailable]";
				case 53: return "[unwilling to perform]";
				case 54: return "[loop detect]";
				case 64: return "[naming violation]";
				case 65: return "[object class violation]";
				case 66: return "[not allowed on non leaf]";
				case 67: return "[not allowed on rdn]";
				case 68: return "[entry already exists]";
				case 69: return "[object class mods prohibited]";
				case 80: return "[other]";
			}
			return "";
		}

		//Collects the response controls; the paging control updates the page cookie.
		internal void ProcessResponseControls(FilterEncoder aa)
		{
			FilterEncoder controlSeq;

			FilterEncoder controlData = null;

			byte[] controlVal, cval;

			// Loops until reading the next control throws. Each control is read as its OID, an
			// optional boolean, then an optional value.
			for (int recs = 0; ; ++recs)
			{
				try
				{
					controlSeq = aa.T(recs);
					controlVal = controlSeq.A(0);

					int cp = 1;
					try
					{
						controlData = controlSeq.T(cp);
					}
					catch (EngineException2) {}

					// skip the criticality flag
					if (controlData != null && controlData.X() == 1)
					{
						try
						{
							controlData = controlSeq.T(++cp);
						}
						catch (EngineException2) {}
					}

					// cval is the element after the OID and boolean, or the default when there is
					// none.
					cval = (controlData != null) ? controlSeq.A(cp) : ISyncRootProvider.o;
				}
				catch (EngineException2)
				{
					break; // no more controls
				}

				try
				{
                    // The paging control's cookie is its second inner element. While paging is
                    // active, the control is consumed here and not exposed in ResponseControls.
                    if (BodyEncoder.B(controlVal, simplePagingResultControl))
                    {
                        controlData.S();
                        mPageCookie = controlData.A(1);
                        if (mEncodedControl.X() != 0)
                        { // paging
                            continue;
                        }
                    }

                    mResponseControlNames.Add(controlVal);
                    mResponseControlValues.Add(cval);
                }
                catch (EngineException2) { }
            }
		}

		/// <summary>
		/// Reads strings from ab until reading throws, replacing mEntryNames. With aa 115, each
		/// string raises OnSearchReference, plus OnSearchResult when mCollectReferrals is set. With
		/// 101, the referral field of a result is only collected.
		/// </summary>
		private void ProcessReferrals(int aa, FilterEncoder ab, int ad)
		{
			try
			{
				mEntryNames.Clear();

				int recs = 0;

				while (true)
				{
					string objectName = DecodeString(ab.A(recs));
					mEntryNames.Add(new TextValue(objectName));

					if (aa == 115 /*search result reference*/)
					{
						OnSearchReference(ad, objectName);

						if (mCollectReferrals)
						{
							OnSearchResult(ad, objectName);
						}
					}

					recs++;
				}
			}
			catch (EngineException2) {}
		}

		//Returns the encoded attribute value
		public byte[] GetAttributeBytes(AttributeValue aa, bool ab)
		{
			// A value given as a string is first encoded with this session's encoding and stored
			// as the raw value. ab true returns the raw bytes for sending; false returns the
			// decoded form.
			if (aa.GetStringValue() != null)
			{
				byte[] x661 = EncodeString(aa.GetStringValue());
				aa.SetRawValue(x661);
				aa.SetSchema(this);
			}

			return (ab) ? aa.GetRawValue() : aa.GetDecodedValue();
		}
		public string DecodeString(byte[] aa)
		{
			return (mLDAPVersion >= 3) ? ByteArrayHelper.PW(aa) : ByteArrayHelper.Pj(aa);
		}
		public byte[] EncodeString(string aa)
		{
			return (mLDAPVersion >= 3) ? ByteArrayHelper.Pu(aa) : ByteArrayHelper.PO(aa);
		}

		public bool GetFriendlyGuid()
		{
			return mFriendlyGUID;
		}
		public void SetFriendlyGuid(bool aa)
		{
			mFriendlyGUID = aa;
		}

		public bool GetFriendlySid()
		{
			return mFriendlySID;
		}
		public void SetFriendlySid(bool aa)
		{
			mFriendlySID = aa;
		}

		//Parses and dispatches the received LDAP messages
		public override void ProcessIncoming(byte[] aa, bool ab)
		{
			// Appends the bytes and handles each complete message in three passes: logging, result
			// or entry handling, then response controls and paging. The final response of the
			// pending request calls y.o(true), which ends SendMessage's wait. An EngineException2
			// is passed to vt.
			mReceiveBuffer.i(aa);

			try
			{
				while (mReceiveBuffer.M())
				{
					// While Nc() is false, messages stay buffered until SetAsyncMode calls this
					// method again.
					if (!Nc())
					{
						return;
					}

					FilterEncoder message = mReceiveBuffer.j();
					int messageId = message.o(0);

					// With IgnoreUnidentifiedPackets set, a message for another id, or one
					// arriving after the pending request is done, is skipped individually and
					// processing continues with the next message in the buffer.
					if (mIgnoreUnidentifiedPackets && ((ITimeoutControl)this).y != null && (((ITimeoutControl)this).y.j() != messageId || ((ITimeoutControl)this).y.o()))
					{
						continue;
					}

					// Element 1 of the message is the protocol op, and its tag selects the
					// handling below.
					FilterEncoder protocolOp = message.T(1);
					int opType = protocolOp.X();
					ProxyRequest log = new ProxyRequest();

					switch (opType)
					{
						case 97: LogRequest("bindResponse", messageId, log); break;
						case 103: LogRequest("modifyResponse", messageId, log); break;
						case 105: LogRequest("addResponse", messageId, log); break;
						case 107: LogRequest("delResponse", messageId, log); break;
						case 109: LogRequest("modifyRDNResponse", messageId, log); break;
						case 111: LogRequest("compareDNResponse", messageId, log); break;
						case 101: LogRequest("searchResDone", messageId, log); break;
						case 115: LogRequest("searchResRef", messageId, log); break;
						case 100: LogRequest("searchResEntry", messageId, log); break;
						case 120: LogRequest("extendedResp", messageId, log); break;
					}

					switch (opType)
					{
						// LDAPResult responses: code, matched DN, diagnostic, then either a SASL
						// token (code 14) or referrals. All of them except searchResDone mark y
						// done here. searchResDone is finished in the paging pass below.
						case 97:
						case 101:
						case 103:
						case 105:
						case 107:
						case 109:
						case 111:
						{
							mResultCode = protocolOp.o(0);
							LogParam(FormatResultCode(mResultCode), null, log);
							mResultMatchedDN = DecodeString(protocolOp.A(1));
							LogParam(null, mResultMatchedDN, log);
							mResultMessage = DecodeString(protocolOp.A(2));

							if (mResultMessage.Length == 0)
							{
								mResultMessage = GetResultMessage(mResultCode);
							}
							else
							{
								LogParam("desc", mResultMessage, log);
							}

							// Marking the request done lets the bind loop in DoAction send the
							// next token.
							if (mResultCode == 14 /*saslBindInProgress*/)
							{
								mByteDataValue = protocolOp.A(3);
								LogParam("saslToken", FormatToken(mByteDataValue), log);

								if (((ITimeoutControl)this).y != null)
								{
									((ITimeoutControl)this).y.o(true);
								}
							}
							else
							{
								try
								{
									ProcessReferrals(101, protocolOp.T(3), messageId);
								}
								catch (Exception) {}

								if (opType != 101)
								{
									OnResult(messageId, mResultMatchedDN, mResultCode, mResultMessage);
									mEntryNames = new DirEntryList2();

									if (((ITimeoutControl)this).y != null)
									{
										((ITimeoutControl)this).y.o(true);
									}
								}
							}

							break;
						}
						case 115:
						{
							ProcessReferrals(115, protocolOp, messageId);
							break;
						}
						case 100:
						{
							mResultMatchedDN = DecodeString(protocolOp.A(0));
							LogParam(null, mResultMatchedDN, log);
							ParseAttributes(protocolOp.T(1));

							// mActionState, set by the list helpers, picks the event raised for
							// each entry. Plain searches raise OnSearchResult unless
							// SearchUserGroups suppresses them.
							if (mActionState == 11)
							{
								OnGroupList(GetAttributeValue("name"), GetAttributeValue("description"), GetAttributeValue("distinguishedName"));
							}
							else if (mActionState == 12)
							{
								OnUserList(GetAttributeValue("name"), GetAttributeValue("description"), GetAttributeValue("lastLogon"), GetAttributeValue("memberOf"), GetAttributeValue("distinguishedName"));
							}
							else if (mActionState == 13)
							{
								string logonCount = GetAttributeValue("logonCount");
								// A missing logonCount counts as 0; "17" gives 17.
								int count = logonCount.Length == 0 ? 0 : int.Parse(logonCount);
								OnComputerList(GetAttributeValue("name"), GetAttributeValue("operatingSystem"), GetAttributeValue("lastLogon"), count, GetAttributeValue("distinguishedName"));
							}
							else if (!mSuppressSearchResults)
							{
								OnSearchResult(messageId, mResultMatchedDN);
							}

							break;
						}
						case 120:
						{
							mResultCode = protocolOp.o(0);
							LogParam(FormatResultCode(mResultCode), null, log);
							mResultMatchedDN = DecodeString(protocolOp.A(1));
							LogParam(null, mResultMatchedDN, log);
							mResultMessage = DecodeString(protocolOp.A(2));

							if (mResultMessage.Length == 0)
							{
								mResultMessage = GetResultMessage(mResultCode);
							}
							else
							{
								LogParam("desc", mResultMessage, log);
							}

							try
							{
								// responseName and responseValue are optional, and absent fields
								// leave the default.
								mExtendedRequestOID = protocolOp.A(3);
							}
							catch (EngineException2)
							{
								mExtendedRequestOID = ISyncRootProvider.o;
							}

							try
							{
								mExtendedRequestValue = protocolOp.A(4);
							}
							catch (EngineException2)
							{
								mExtendedRequestValue = ISyncRootProvider.o;
							}

							// During StartTLS the response is consumed here. A different non-empty
							// OID or a nonzero code stores error 336. Otherwise qm() runs and
							// mTlsState becomes 2, ending the wait in EnsureTls.
							if (mTlsState == 1)
							{
								if (mExtendedRequestOID.Length != 0 && !BodyEncoder.B(mExtendedRequestOID, startTLS))
								{
									StoreEventError(new EngineException2(336, "Protocol error."));
								}
								else if (mResultCode != 0)
								{
									StoreEventError(new EngineException2(336, "Cannot establish secure connection. Server error code [" + mResultCode + "]"));
								}
								else
								{
									qm();
									mTlsState = 2;
								}

								mExtendedRequestValue = ISyncRootProvider.o;
								mExtendedRequestOID = ISyncRootProvider.o;
							}
							else
							{
								OnExtendedResponse(messageId, mResultMatchedDN, mResultCode, mResultMessage, TextEncoding.X(mExtendedRequestOID), mExtendedRequestValue);
							}

							if (((ITimeoutControl)this).y != null)
							{
								((ITimeoutControl)this).y.o(true);
							}

							break;
						}
						default:
						{
							// An unknown op tag sets result 336, stores an error and passes it to
							// vt.
							mResultCode = 336;
							mResultMessage = "unknown response type: " + protocolOp.X() + ".";
							LogParam(mResultMessage, null, log);
							StoreEventError(new EngineException2(336, "LDAP protocol error. " + mResultMessage));
							vt(((ISyncRootProvider)this).v);
							break;
						}
					}

					switch (opType)
					{
						case 97:
						case 103:
						case 105:
						case 107:
						case 109:
						case 111:
						{
							try
							{
								ProcessResponseControls(message.T(2));
							}
							catch (EngineException2) {}

							break;
						}
						case 101:
						{
							// Cleared before reading controls, so a cookie survives only if this
							// response carries the paging control.
							mPageCookie = ISyncRootProvider.o;

							try
							{
								ProcessResponseControls(message.T(2));
							}
							catch (EngineException2) {}

							// A cookie means more pages, and OnSearchPage may cancel through
							// cancel[0]. Otherwise the next page goes out with the new cookie
							// while y stays unfinished, so the original SendMessage keeps waiting.
							// mPaging makes that request reuse mPrevAttrs.
							if (mPageCookie.Length != 0)
							{
								LogParam("pageCookie", FormatToken(mPageCookie), log);

								bool[] cancel = new bool[1];
								OnSearchPage(messageId, mResultMatchedDN, mResultCode, mResultMessage, cancel);

								if (mEncodedControl.X() != 0 && !cancel[0])
								{
									BuildPagingControl();

									try
									{
										mPaging = true;
										SendMessage(3, null);
									}
									finally
									{
										mPaging = false;
									}
								}
								else
								{
									if (((ITimeoutControl)this).y != null)
									{
										((ITimeoutControl)this).y.o(true);
									}
								}
							}
							else
							{
								// With no cookie the search is complete. The control is rebuilt
								// with the cleared cookie so the next search starts at page one.
								OnSearchComplete(messageId, mResultMatchedDN, mResultCode, mResultMessage);
								BuildPagingControl();
								mEntryNames = new DirEntryList2();

								if (((ITimeoutControl)this).y != null)
								{
									((ITimeoutControl)this).y.o(true);
								}
							}

							break;
						}
					}

					// Every handled message is logged with its hex dump.
					OnPiTrail(1, log.j(), FormatHexDump(message.koq));
				}
			}
			catch (EngineException2 ex)
			{
				vt(ex);
			}

			mReceiveBuffer.V();
		}

		//event delegation

		public override void OnConnected(int aa, string ab)
		{
			// Each On* method forwards to the LDAP sink when one is set and does nothing
			// otherwise.
			if (LDAP != null)
			{
				LDAP.FireConnected(aa, ab);
			}
		}

		public override void OnConnectionStatus(string aa, int ab, string ac, string af)
		{
			if (LDAP != null)
			{
				LDAP.FireConnectionStatus(aa, ab, ac);
			}
		}

		public override void OnDisconnected(int aa, string ab)
		{
			if (LDAP != null)
			{
				LDAP.FireDisconnected(aa, ab);
			}
		}

		public override void OnError(int aa, string ab)
		{
			if (LDAP != null)
				LDAP.FireError(aa, ab);
		}

		public void OnResult(int aa, string ab, int ac, string af)
		{
			if (LDAP != null)
			{
				LDAP.FireResult(aa, ab, ac, af);
			}
		}

		public void OnSearchResult(int aa, string ab)
		{
			if (LDAP != null)
			{
				LDAP.FireSearchResult(aa, ab);
			}
		}

		public void OnSearchReference(int aa, string ab)
		{
			if (LDAP != null)
			{
				LDAP.FireSearchResultReference(aa, ab);
			}
		}

		public void OnSearchComplete(int aa, string ab, int ac, string af)
		{
			if (LDAP != null)
			{
				LDAP.FireSearchComplete(aa, ab, ac, af);
			}
		}

		public void OnSearchPage(int aa, string ab, int ac, string af, bool[] ag)
		{
			if (LDAP != null)
			{
				LDAP.FireSearchPage(aa, ab, ac, af, ag);
			}
		}

		public void OnExtendedResponse(int aa, string ab, int ac, string af, string ag, byte[] ah)
		{
			if (LDAP != null)
			{
				LDAP.FireExtendedResponse(aa, ab, ac, af, ag, ah);
			}
		}

		public void OnPiTrail(int aa, string ab, string ac)
		{
			if (LDAP != null)
			{
				LDAP.FirePITrail(aa, ab, ac);
			}
		}

		public void OnGroupList(string aa, string ab, string ac)
		{
			if (LDAP != null)
			{
				LDAP.FireGroupList(aa, ab, ac);
			}
		}

		public void OnUserList(string aa, string ab, string ac, string af, string ag)
		{
			if (LDAP != null)
			{
				LDAP.FireUserList(aa, ab, ac, af, ag);
			}
		}

		public void OnComputerList(string aa, string ab, string ac, int af, string ag)
		{
			if (LDAP != null)
			{
				LDAP.FireComputerList(aa, ab, ac, af, ag);
			}
		}

        /// <summary>
        /// 0 means no StartTLS, 1 means a StartTLS request is pending, and 2 means TLS was started
        /// by ProcessIncoming.
        /// </summary>
        private int mTlsState = 0;
        /// <summary>
        /// After a saslBindInProgress response this holds the server token, which PrepareSaslToken
        /// replaces with the next client token.
        /// </summary>
        private byte[] mByteDataValue = null;
        /// <summary>
        /// DIGEST-MD5 state kept between bind rounds.
        /// </summary>
        private DigestCredential mSaslLayer = null;
        private int mLDAPVersion = 3;
        /// <summary>
        /// 0 when idle, otherwise the action id (1 to 14) given to DoAction. ProcessIncoming and
        /// BuildAttributeList read it.
        /// </summary>
        private int mActionState = 0;
        private int mResultOperationId = 0;
        /// <summary>
        /// Id of the next request; SendMessage uses it and then increments it.
        /// </summary>
        private int mMessageNumber = 1;
        /// <summary>
        /// -1 means no cap; otherwise the maximum number of stored attribute values.
        /// </summary>
        private int mAttributeSize = -1;
        private DirEntryList2 mAttributes = new DirEntryList2();
        /// <summary>
        /// Attribute names requested by the first page of a paged search.
        /// </summary>
        private DirEntryList2 mPrevAttrs = new DirEntryList2();
        private DirEntryList2 mEntryNames = new DirEntryList2();
        private bool mCollectReferrals = false;
        /// <summary>
        /// True only while ProcessIncoming sends a follow-up page.
        /// </summary>
        private bool mPaging = false;
        private string mBaseDN = "";
        private string mNewRDN = "";
        private bool mModifyRDNDeleteOld = true;
        private string mModifyRDNSuffix = "";
        /// <summary>
        /// Credential for simple bind, exposed through GetBindDn and SetBindDn.
        /// </summary>
        private string mPassword = "";
        private int mResultCode = 0;
        private string mResultMessage = "";
        private string mResultMatchedDN = "";
        private int mSearchSizeLimit = 0;
        private string mSearchFilter = "";
        private bool mReturnAllAttributes = true;
        private int mSearchScope = 2;
        private int mDerefPolicy = 0;
        private int mSearchTimeLimit = 0;
        private FilterEncoder mReceiveBuffer = new FilterEncoder(ISyncRootProvider.o);
        private string mRequestControlList = "";
        /// <summary>
        /// Encoded sort control; empty when none is set.
        /// </summary>
        private FilterEncoder mSortControl = new FilterEncoder();
        private int mPageSize = 0;
        /// <summary>
        /// Cookie from the last paging response control.
        /// </summary>
        private byte[] mPageCookie = ISyncRootProvider.o;
        /// <summary>
        /// Encoded paging control; empty when the page size is 0.
        /// </summary>
        private FilterEncoder mEncodedControl = new FilterEncoder();
        private byte[] mExtendedRequestOID = ISyncRootProvider.o;
        private byte[] mExtendedRequestValue = ISyncRootProvider.o;
        /// <summary>
        /// When true, messages with another id, or arriving after the pending request finished, are
        /// skipped.
        /// </summary>
        private bool mIgnoreUnidentifiedPackets = false;
        private DirEntryList2 mResponseControlNames = new DirEntryList2();
        private DirEntryList2 mResponseControlValues = new DirEntryList2();
        private DirEntryList2 mRequestControls = new DirEntryList2();
        private DirEntryList2 mRequestControlValues = new DirEntryList2();
        private bool mFriendlyGUID = false;
        private bool mFriendlySID = false;
        private bool mSuppressSearchResults = false;
        /// <summary>
        /// Filters for the list helpers; parentheses are added when missing.
        /// </summary>
        private string mListGroupsFilter = "objectclass=group";
        private string mListGroupMembersFilter = "objectclass=user";
        private string mListComputersFilter = "objectclass=computer";
        /// <summary>
        /// Search bases for the helpers. When empty, they are found through DiscoverDefaultDns.
        /// </summary>
        private string mUsersDN = "";
        private string mComputersDN = "";
        private HdH LDAP = null;
        private bool mUseDefaultDC = false;

        /// <summary>
        /// OID of the paging control, used in requests and matched in responses.
        /// </summary>
        private static byte[] simplePagingResultControl = ByteArrayHelper.PN("1.2.840.113556.1.4.319");
        private static byte[] sortControl = ByteArrayHelper.PN("1.2.840.113556.1.4.473");
        /// <summary>
        /// OID of the StartTLS extended request sent by EnsureTls and checked in its response.
        /// </summary>
        private static byte[] startTLS = ByteArrayHelper.PN("1.3.6.1.4.1.1466.20037");
    }
}
