using System;

namespace ipw240P
{
    internal sealed class MrI : Moo
    {
        /// <summary>
        /// Action codes held in action while a call runs; 0 means idle, which GetIdle and the busy
        /// check in DoConnEvents rely on. Codes 11 to 14 are never encoded as such: DoConnEvents
        /// sends them as search or modify requests, while action keeps the list code so QD can
        /// route each search entry to FireGroupList, FireUserList or FireComputerList instead of
        /// FireSearchResult.
        /// </summary>
        private const int ActionBind = 1;
        private const int ActionUnbind = 2;
        private const int ActionSearch = 3;
        private const int ActionModify = 4;
        private const int ActionModifyRDN = 5;
        private const int ActionAdd = 6;
        private const int ActionDelete = 7;
        private const int ActionCompare = 8;
        private const int ActionAbandon = 9;
        private const int ActionExtended = 10;
        private const int ActionListGroups = 11;
        private const int ActionListGroupMembers = 12;
        private const int ActionListComputers = 13;
        private const int ActionChangePassword = 14;

        /// <summary>
        /// Values passed to OT and read back through b(). OT turns any value outside 0-3, 6 and 7
        /// into MechanismSimple, so 4, 5 and negatives never reach ComputeSaslToken or the bind
        /// encoder. NTLM, Negotiate and Kerberos all go out under the single SASL name GSS-SPNEGO
        /// in doOutLoop.
        /// </summary>
        private const int MechanismSimple = 0;
        private const int MechanismDigestMD5 = 1;
        private const int MechanismNTLM = 2;
        private const int MechanismNegotiate = 3;
        private const int MechanismKerberos = 6;
        private const int MechanismExternal = 7;

        /// <summary>
        /// ResultSaslBindInProgress keeps the bind loop in DoConnEvents sending further rounds and
        /// makes QD keep the server token from the reply instead of reading referrals.
        /// </summary>
        private const int ResultSuccess = 0;
        private const int ResultSaslBindInProgress = 14;

        /// <summary>
        /// Tags of the operation element in each received message, compared in QD. A tag outside
        /// this list makes QD record result code 336 and pass a protocol error to Sp.
        /// </summary>
        private const int ResponseBind = 97;
        private const int ResponseSearchEntry = 100;
        private const int ResponseSearchDone = 101;
        private const int ResponseModify = 103;
        private const int ResponseAdd = 105;
        private const int ResponseDelete = 107;
        private const int ResponseModifyDN = 109;
        private const int ResponseCompare = 111;
        private const int ResponseSearchReference = 115;
        private const int ResponseExtended = 120;

        /// <summary>
        /// StartTLS progress: 0 when none is running, 1 from the moment Sp sends the request until
        /// QD judges the reply, 2 after QD accepts it and calls xW(). Sp keeps pumping TQ() while
        /// it is 1.
        /// </summary>
        private int explicitSslState = 0;
        /// <summary>
        /// Token carried between bind rounds: QD stores the server's token here on
        /// saslBindInProgress, and ComputeSaslToken reads it as the challenge and replaces it with
        /// the reply to send. Bind sets it to null first, which ComputeSaslToken treats as the
        /// first round.
        /// </summary>
        private byte[] saslToken = null;
        /// <summary>
        /// Created on the first DIGEST-MD5 round and reused for the later rounds of the same bind,
        /// which feed their challenges to that instance.
        /// </summary>
        private MTg digestAuth = null;
        private int ldapVersion = 3;
        private int action = 0;
        private int abandonMessageId = 0;
        /// <summary>
        /// Id of the next request. doOutLoop writes it and then increments it, which is why the
        /// trace lines print messageId - 1; the MQe is created with the value before the increment,
        /// so it carries the id of the request about to be sent. SetMessageId changes the next id.
        /// </summary>
        private int messageId = 1;
        /// <summary>
        /// -1 keeps every value of a search entry. Any other value caps the number of entries
        /// ParseEntryAttributes stores, counting each extra value of a multi-valued attribute as
        /// one entry.
        /// </summary>
        private int maxAttributes = -1;
        /// <summary>
        /// Shared by requests and replies: Add, Modify, Compare and Search read names and values
        /// from it, and every search entry replaces it in ParseEntryAttributes, so the names given
        /// for a search are gone after the first entry arrives.
        /// </summary>
        private eaa attributes = new eaa();
        /// <summary>
        /// Copy of the requested attribute names made when a search starts with pageSize &gt; 0;
        /// follow-up page requests read it because attributes has been replaced by entries by then.
        /// </summary>
        private eaa pagedAttributeNames = new eaa();
        private eaa searchReferences = new eaa();
        private bool referencesAsResults = false;
        /// <summary>
        /// True only while QD sends a follow-up page request, which makes doOutLoop take the
        /// attribute list from pagedAttributeNames.
        /// </summary>
        private bool searchPaging = false;
        /// <summary>
        /// Target of each request and also the bind name used by Bind, ComputeSaslToken and
        /// SetSuffix. The list and password calls set it to usersDN or computersDN and leave it
        /// there afterwards; DoListUserGroups and DoChangePassword change it further and restore it
        /// in finally.
        /// </summary>
        private string dn = "";
        private string newRdn = "";
        private bool deleteOldRdn = true;
        /// <summary>
        /// Sent only when non-empty. ModifyRDN clears it first so a rename never reuses a superior
        /// left by another call; MoveToDN clears it again in finally.
        /// </summary>
        private string newSuperior = "";
        private string password = "";
        private bool useKerberosTicket = false;
        private Mrx kerberosClient = null;
        /// <summary>
        /// Result of the last reply: DoConnEvents resets these before each action and QD fills
        /// them; during a paged search they hold the latest page's values.
        /// </summary>
        private int resultCode = 0;
        private string resultDescription = "";
        private string resultDN = "";
        private int derefAliases = 0;
        private string searchFilter = "";
        /// <summary>
        /// Sent inverted as the typesOnly flag of the search request, so false asks for attribute
        /// names without values.
        /// </summary>
        private bool returnValues = true;
        /// <summary>
        /// Defaults to 2; SetSuffix sets 0 with an empty DN to read only the server's root entry.
        /// </summary>
        private int searchScope = 2;
        private int searchSizeLimit = 0;
        private int searchTimeLimit = 0;
        /// <summary>
        /// Bytes handed to QD are added here and messages are taken out of it; ctlinit replaces it,
        /// dropping any pending bytes.
        /// </summary>
        private MFI inputBuffer = new MFI(euP.xtg);
        private string sortAttributes = "";
        /// <summary>
        /// Encoded sort control built by SetSortAttributes; doOutLoop treats an X() of 0 as no sort
        /// control.
        /// </summary>
        private MFI sortControl = new MFI();
        private int pageSize = 0;
        /// <summary>
        /// Cookie from the last paged-results response control; empty means the next search asks
        /// for the first page. SetPageSize, DoConnEvents and each search done reply reset it, and
        /// ParseResponseControls sets it.
        /// </summary>
        private byte[] pageCookie = euP.xtg;
        /// <summary>
        /// Paged-results control rebuilt by BuildPagingControl from pageSize and pageCookie; left
        /// empty when pageSize is 0.
        /// </summary>
        private MFI pagingControl = new MFI();
        /// <summary>
        /// Used both ways: ExtendedRequest and Sp fill them for the request, and QD overwrites them
        /// with the name and value of the extended reply.
        /// </summary>
        private byte[] extendedName = euP.xtg;
        private byte[] extendedValue = euP.xtg;
        /// <summary>
        /// When true, QD skips messages whose id differs from the awaited request's id or that
        /// arrive after that request is done, instead of processing them.
        /// </summary>
        private bool ignoreUnidentifiedPackets = false;
        /// <summary>
        /// Parallel lists of OID bytes and value bytes: entry i of one list pairs with entry i of
        /// the other. Request lists are set through RequestControls and sent with every request;
        /// response lists are emptied by doOutLoop and refilled by ParseResponseControls.
        /// </summary>
        private eaa responseControlOids = new eaa();
        private eaa responseControlValues = new eaa();
        private eaa requestControlOids = new eaa();
        private eaa requestControlValues = new eaa();
        private bool friendlyGuid = false;
        private bool friendlySid = false;
        /// <summary>
        /// Set by DoListUserGroups while it runs its own lookups, so their entries only fill
        /// attributes and don't fire FireSearchResult.
        /// </summary>
        private bool suppressSearchResults = false;
        /// <summary>
        /// Filters used by the list calls; each is wrapped in parentheses before use when it lacks
        /// the opening or the closing one.
        /// </summary>
        private string listGroupsFilter = "objectclass=group";
        private string listGroupMembersFilter = "objectclass=user";
        private string listComputersFilter = "objectclass=computer";
        /// <summary>
        /// Containers the list and password calls work under. While the one a call needs is empty,
        /// VerifyContainerDNs fills both through SetSuffix.
        /// </summary>
        private string usersDN = "";
        private string computersDN = "";
        private McT wrapper = null;
        /// <summary>
        /// When true and the remote host is empty, Sp takes the host from eeu.A(null) before the
        /// base connect.
        /// </summary>
        private bool useDefaultDC = false;

        /// <summary>
        /// A wrapper is kept only when obj is an McT; without one, every Fire* method here drops
        /// its event.
        /// </summary>
        public MrI(object obj, object ctlactive) : base(obj, ctlactive)
        {
            if (obj is McT)
            {
                /* set wrapper object if specified */
                this.wrapper = (McT) obj;
            }

            this.ctlinit();
        }

        /// <summary>
        /// Runs ctlinit again, so request, result and paging state return to their defaults.
        /// </summary>
        public override void TC()
        {
            this.ctlinit();
        }

        /// <summary>
        /// Resets state to defaults. It leaves the list filters, usersDN, computersDN,
        /// useKerberosTicket, suppressSearchResults and wrapper untouched, and replaces
        /// kerberosClient so no Kerberos state survives a reset.
        /// </summary>
        private void ctlinit()
        {
            explicitSslState = 0;
            saslToken = null;
            digestAuth = null;
            ldapVersion = 3;
            action = 0;
            abandonMessageId = 0;
            messageId = 1;
            maxAttributes = -1;
            attributes = new eaa();
            pagedAttributeNames = new eaa();
            searchReferences = new eaa();
            referencesAsResults = false;
            searchPaging = false;
            dn = "";
            newRdn = "";
            deleteOldRdn = true;
            newSuperior = "";
            password = "";
            resultCode = 0;
            resultDescription = "";
            resultDN = "";
            derefAliases = 0;
            searchFilter = "";
            returnValues = true;
            searchScope = 2;
            searchSizeLimit = 0;
            searchTimeLimit = 0;
            inputBuffer = new MFI(euP.xtg);
            sortAttributes = "";
            sortControl = new MFI();
            pageSize = 0;
            pageCookie = euP.xtg;
            pagingControl = new MFI();
            extendedName = euP.xtg;
            extendedValue = euP.xtg;
            ignoreUnidentifiedPackets = false;
            responseControlOids = new eaa();
            responseControlValues = new eaa();
            requestControlOids = new eaa();
            requestControlValues = new eaa();
            friendlyGuid = false;
            friendlySid = false;
            useDefaultDC = false;
            // Sets port 389 through HC, the same call SetRemotePort makes; an euS from it is
            // ignored, and W is assigned 389 directly below.
            try
            {
                HC(389);
            }
            catch (euS) { }
            Wp(60);
            W = 389;
            // Rebuilt on every reset; ComputeSaslToken sets its user, password and SPN again on
            // each ticket-based bind.
            kerberosClient = new Mrx(null, o());
        }

        /* OBJECT/METHOD ROUTINES */
        public override void WZ(object obj)
        {
            if (obj is McT)
            {
                /* set wrapper object if specified */
                this.wrapper = (McT) obj;
            }

            base.WZ(obj); /* call superclass method */
        }

        // METHODS
        public string GetAttributeValue(string name)
        {
            for (int i = 0; i < attributes.Count; i++)
            {
                if (((Mrg)attributes[i]).X().Equals(name))
                    return DecodeString(AttrValueToBytes((Mrg)attributes[i], false));
            }
            return "";
        }

        /// <summary>
        /// Stores the id of the request to abandon; doOutLoop encodes it as the whole operation.
        /// </summary>
        public void Abandon(int nMsgid)
        {
            abandonMessageId = nMsgid;
            doAction(ActionAbandon);
        }

        public void Add()
        {
            doAction(ActionAdd);
        }

        public void Bind()
        {
            doAction(ActionBind);
        }

        public void Compare()
        {
            doAction(ActionCompare);
        }

        public void Delete()
        {
            doAction(ActionDelete);
        }

        public void Modify()
        {
            doAction(ActionModify);
        }

        /// <summary>
        /// Renames dn to rdn in place: newSuperior is cleared so no move is sent, and the current
        /// deleteOldRdn setting applies.
        /// </summary>
        public void ModifyRDN(string rdn)
        {
            newRdn = rdn;
            newSuperior = "";
            doAction(ActionModifyRDN);
        }

        /// <summary>
        /// Moves the entry and keeps its RDN: with dn CN=Bob,OU=A,DC=ex and superiorDN OU=B,DC=ex
        /// it sends newRdn CN=Bob under OU=B,DC=ex. deleteOldRdn is set to true and stays true
        /// afterwards, while newSuperior is cleared in finally even when the request fails.
        /// </summary>
        public void MoveToDN(string superiorDN)
        {
            newSuperior = superiorDN;
            newRdn = GetRdn(dn);
            deleteOldRdn = true;
            try
            {
                doAction(ActionModifyRDN);
            }
            finally
            {
                newSuperior = "";
            }
        }

        /// <summary>
        /// Wraps the filter unless it both starts with ( and ends with ): cn=a becomes (cn=a),
        /// (cn=a) stays as is, and null gives an empty filter. A filter such as (a)(b) also passes
        /// unchanged.
        /// </summary>
        public void Search(string filter)
        {
            if (filter == null)
                searchFilter = "";
            else if (!filter.StartsWith("(", System.StringComparison.Ordinal) || !filter.EndsWith(")", System.StringComparison.Ordinal))
                searchFilter = "(" + filter + ")";
            else
                searchFilter = filter;

            doAction(ActionSearch);
        }

        public void Unbind()
        {
            doAction(ActionUnbind);
        }

        /// <summary>
        /// arrValue may be null or empty; doOutLoop then leaves the request value out. The reply
        /// overwrites both fields in QD.
        /// </summary>
        public void ExtendedRequest(string strOID, byte[] arrValue)
        {
            extendedName = euT.X(strOID);
            extendedValue = arrValue;
            doAction(ActionExtended);
        }

        /// <summary>
        /// Same wrapping rule as Search; running as ActionListGroups makes QD fire FireGroupList
        /// for each entry found under dn.
        /// </summary>
        private void DoListGroups()
        {
            if (!listGroupsFilter.StartsWith("(", System.StringComparison.Ordinal) || !listGroupsFilter.EndsWith(")", System.StringComparison.Ordinal))
            {
                searchFilter = "(" + listGroupsFilter + ")";
            }
            else
            {
                searchFilter = listGroupsFilter;
            }
            doAction(ActionListGroups);
        }

        /// <summary>
        /// Pattern shared by the four list and password calls: refuse with error 702 when
        /// ((MQM)this).b() is 0, look up missing containers on a separate connection, bind only
        /// when Wv() is false and unbind in finally only in that case. Bind runs before SetDN, so
        /// it uses the dn set beforehand; dn is left at usersDN afterwards.
        /// </summary>
        public void ListGroups()
        {
            if (((MQM)this).b() == 0)
                throw new euS(702, "This operation cannot be performed in a non-blocking manner.");

            bool startbind = !Wv();
            VerifyContainerDNs(false, true);

            if (startbind)
                Bind();
            try
            {
                SetDN(usersDN);
                DoListGroups();
            }
            finally
            {
                if (startbind)
                    Unbind();
            }
        }

        /// <summary>
        /// Combines the member filter with a group test. Example: filter objectclass=user, group
        /// Admins and dn CN=Users,DC=ex give
        /// (&amp;(objectclass=user)(memberOf=CN=Admins,CN=Users,DC=ex)). The group Domain Users is
        /// matched through primaryGroupID=513 instead, and a filter already in parentheses is
        /// inserted without adding more.
        /// </summary>
        private void DoListGroupMembers(string groupName)
        {
            if (!listGroupMembersFilter.StartsWith("(", System.StringComparison.Ordinal) || !listGroupMembersFilter.EndsWith(")", System.StringComparison.Ordinal))
            {
                if (groupName.Equals("Domain Users")) // handle Domain Users special case.
                {
                    searchFilter = "(&(" + listGroupMembersFilter + ")(primaryGroupID=513))";
                }
                else
                {
                    searchFilter = "(&(" + listGroupMembersFilter + ")(memberOf=CN=" + groupName + "," + dn + "))";
                }
            }
            else
            {
                if (groupName.Equals("Domain Users")) // handle Domain Users special case.
                {
                    searchFilter = "(&" + listGroupMembersFilter + "(primaryGroupID=513))";
                }
                else
                {
                    searchFilter = "(&" + listGroupMembersFilter + "(memberOf=CN=" + groupName + "," + dn + "))";
                }
            }

            doAction(ActionListGroupMembers);
        }

        /// <summary>
        /// Same bind and container steps as ListGroups; the group is addressed as CN=strName
        /// directly under usersDN.
        /// </summary>
        public void ListGroupMembers(string strName)
        {
            if (((MQM)this).b() == 0)
                throw new euS(702, "This operation cannot be performed in a non-blocking manner.");

            bool startbind = !Wv();
            VerifyContainerDNs(false, true);

            if (startbind)
                Bind();
            try
            {
                SetDN(usersDN);
                DoListGroupMembers(strName);
            }
            finally
            {
                if (startbind)
                    Unbind();
            }
        }

        /// <summary>
        /// Finds a user's groups by reading memberOf from the entry CN=userName under dn, then
        /// searching each group DN for name, description and distinguishedName to fire
        /// FireGroupList. A primaryGroupID of 513 adds Domain Users from under the original dn.
        /// Results leave only through events; dn and suppressSearchResults are restored in finally
        /// even when a search throws.
        /// </summary>
        private void DoListUserGroups(string userName)
        {
            suppressSearchResults = true;
            string strTmpParent = dn;
            try
            {
                // userName is escaped for the filter, while dn goes in as it stands.
                Search("(&(objectClass=user)(distinguishedName=CN=" + EscapeFilterValue(userName) + "," + dn + "))");
                doAction(ActionSearch);

                eaa groupDNs = new eaa();
                // Read now, before the group searches below replace attributes.
                string primaryGroupID = GetAttributeValue("primaryGroupID");
                // A multi-valued memberOf arrives as one named entry followed by entries with
                // empty names; the loop collects that run and stops at its end.
                for (int i = 0; i < attributes.Count; i++)
                {
                    if (((Mrg)attributes[i]).X().Equals("memberOf"))
                    {
                        groupDNs.Add(DecodeString(AttrValueToBytes((Mrg)attributes[i], false)));
                        i++;
                        while (i < attributes.Count && ((Mrg)attributes[i]).X().Equals(""))
                        {
                            groupDNs.Add(DecodeString(AttrValueToBytes((Mrg)attributes[i], false)));
                            i++;
                        }
                        break;
                    }
                }

                for (int i = 0; i < groupDNs.Count; i++)
                {
                    // Cleared so that a group that isn't found yields empty values instead of
                    // those of the previous group.
                    attributes.Clear();
                    //First chunk of DN is group's common name
                    dn = euT.JC((string)groupDNs[i], ((string)groupDNs[i]).IndexOf(",", System.StringComparison.Ordinal) + 1);
                    // Example: group DN CN=Admins,OU=Groups,DC=ex gives base OU=Groups,DC=ex and
                    // filter (&(objectclass=group)(distinguishedName=CN=Admins,OU=Groups,DC=ex)).
                    searchFilter = "(&(objectclass=group)(distinguishedName=" + groupDNs[i]?.ToString() + "))";
                    doAction(ActionSearch);

                    FireGroupList(GetAttributeValue("name"), GetAttributeValue("description"), GetAttributeValue("distinguishedName"));
                }

                //If the user is a member of Domain Users by primary group ID, then add that in too
                if (primaryGroupID.Equals("513"))
                {
                    attributes.Clear();
                    dn = strTmpParent;
                    // Looked up under the original dn, not a group's parent. Because attributes
                    // was cleared, name stays empty when nothing matched, and then no event fires.
                    searchFilter = "(&(objectclass=group)(distinguishedName=CN=Domain Users," + dn + "))";
                    doAction(ActionSearch);
                    string name = GetAttributeValue("name");
                    if (!euT.JD(name))
                        FireGroupList(name, GetAttributeValue("description"), GetAttributeValue("distinguishedName"));
                }
            }
            finally
            {
                suppressSearchResults = false;
                dn = strTmpParent;
            }
        }

        /// <summary>
        /// Escapes backslash, *, (, ) and NUL as a backslash plus two hex digits, so a*(b) becomes
        /// a\2a\28b\29. null gives "".
        /// </summary>
        private static string EscapeFilterValue(string value)
        {
            if (value == null) return "";
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            foreach (char ch in value)
            {
                switch (ch)
                {
                    case '\\': sb.Append("\\5c"); break;
                    case '*': sb.Append("\\2a"); break;
                    case '(': sb.Append("\\28"); break;
                    case ')': sb.Append("\\29"); break;
                    case '\0': sb.Append("\\00"); break;
                    default: sb.Append(ch); break;
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Same steps as ListGroups, with the user looked up as CN=userName under usersDN.
        /// </summary>
        public void ListUserGroups(string userName)
        {
            if (((MQM)this).b() == 0)
                throw new euS(702, "This operation cannot be performed in a non-blocking manner.");

            bool startbind = !Wv();
            VerifyContainerDNs(false, true);

            if (startbind)
                Bind();
            try
            {
                SetDN(usersDN);
                DoListUserGroups(userName);
            }
            finally
            {
                if (startbind)
                    Unbind();
            }
        }

        /// <summary>
        /// Same wrapping as DoListGroups; ActionListComputers makes QD fire FireComputerList for
        /// each entry.
        /// </summary>
        private void DoListComputers()
        {
            if (!listComputersFilter.StartsWith("(", System.StringComparison.Ordinal) || !listComputersFilter.EndsWith(")", System.StringComparison.Ordinal))
            {
                searchFilter = "(" + listComputersFilter + ")";
            }
            else
            {
                searchFilter = listComputersFilter;
            }
            doAction(ActionListComputers);
        }

        /// <summary>
        /// Passes doFindUsers false, so only computersDN is checked and used as the search base.
        /// </summary>
        public void ListComputers()
        {
            if (((MQM)this).b() == 0)
                throw new euS(702, "This operation cannot be performed in a non-blocking manner.");

            bool startbind = !Wv();
            VerifyContainerDNs(false, false);

            if (startbind)
                Bind();
            try
            {
                SetDN(computersDN);
                DoListComputers();
            }
            finally
            {
                if (startbind)
                    Unbind();
            }
        }

        /// <summary>
        /// Targets CN=strName under dn, which ChangePassword has set to usersDN, and builds
        /// unicodePwd entries for a modify. Each password is wrapped in double quotes and encoded
        /// as UTF-16 little-endian: pw becomes "pw", 8 bytes. When euT.JD(strOldPassword) is false
        /// the list holds the old value with b(1) and the new with b(0); when true, only the new
        /// value with b(2). dn is restored in finally.
        /// </summary>
        private void DoChangePassword(string strName, string strOldPassword, string strNewPassword)
        {
            string strTmpParentDN = dn;
            try
            {
                dn = "CN=" + strName + "," + strTmpParentDN;

                // Clearing here discards whatever the caller or an earlier search left in
                // attributes, so the modify carries only the password entries.
                attributes.Clear();

                Mrg attr;
                string strTmp;
                if (!euT.JD(strOldPassword))
                {
                    Mrg oldAttr = new Mrg("unicodePwd");
                    string strCurrentPassword = "\"" + strOldPassword + "\"";
                    oldAttr.V(System.Text.Encoding.Unicode.GetBytes(strCurrentPassword));
                    oldAttr.b(1);
                    attributes.Add(oldAttr);
                }
                attr = new Mrg("unicodePwd");
                strTmp = "\"" + strNewPassword + "\"";
                attr.V(System.Text.Encoding.Unicode.GetBytes(strTmp));
                attr.b(euT.JD(strOldPassword) ? 2 : 0);
                attributes.Add(attr);

                doAction(ActionChangePassword);
            }
            finally
            {
                dn = strTmpParentDN;
            }
        }

        /// <summary>
        /// Same steps as ListGroups; passing true makes any container lookup bind with vT(true) and
        /// vK(true).
        /// </summary>
        public void ChangePassword(string strName, string strOldPassword, string strNewPassword)
        {
            if (((MQM)this).b() == 0)
                throw new euS(702, "This operation cannot be performed in a non-blocking manner.");

            bool startbind = !Wv();
            VerifyContainerDNs(true, true);

            if (startbind)
                Bind();
            try
            {
                SetDN(usersDN);
                DoChangePassword(strName, strOldPassword, strNewPassword);
            }
            finally
            {
                if (startbind)
                    Unbind();
            }
        }

        public int GetLDAPVersion()
        {
            return ldapVersion;
        }

        /// <summary>
        /// Also picks the string codec: 3 or higher makes EncodeString, DecodeString and SW use the
        /// UTF-8 path, lower values the other euT calls and xts.Y().
        /// </summary>
        public void SetLDAPVersion(int value)
        {
            ldapVersion = value;
        }

        // PROTOCOL ROUTINES
        protected internal override string WB(euk writeProp)
        {
            if (writeProp.P("IgnoreUnidentifiedPackets"))
            {
                if (!writeProp.h())
                {
                    ignoreUnidentifiedPackets = writeProp.J();
                }
                else
                {
                    return ignoreUnidentifiedPackets.ToString();
                }
            }
            else if (writeProp.P("RequestControls"))
            {
                if (!writeProp.h())
                {
                    ParseControls(writeProp.g(), requestControlOids, requestControlValues);
                }
                else
                {
                    return FormatControls(requestControlOids, requestControlValues);
                }
            }
            else if (writeProp.P("ResponseControls"))
            {
                if (!writeProp.h())
                {
                    ParseControls(writeProp.g(), responseControlOids, responseControlValues);
                }
                else
                {
                    return FormatControls(responseControlOids, responseControlValues);
                }
            }
            else if (writeProp.P("MaxAttributes"))
            {
                if (!writeProp.h())
                {
                    maxAttributes = writeProp.P();
                }
                else
                {
                    return maxAttributes.ToString();
                }
            }
            else if (writeProp.P("AuthMechanism") || writeProp.P("AuthScheme"))
            {
                if (!writeProp.h())
                {
                    OT(writeProp.P());
                }
                else
                {
                    return b().ToString();
                }
            }
            else if (writeProp.P("FriendlyGUID"))
            {
                if (writeProp.h())
                {
                    return this.GetFriendlyGUID().ToString();
                }
                else
                {
                    this.SetFriendlyGUID(writeProp.J());
                }
            }
            else if (writeProp.P("FriendlySID"))
            {
                if (writeProp.h())
                {
                    return this.GetFriendlySID().ToString();
                }
                else
                {
                    this.SetFriendlySID(writeProp.J());
                }
            }
            else if (writeProp.P("ListGroupsFilter"))
            {
                if (writeProp.h())
                {
                    return listGroupsFilter;
                }
                else
                {
                    listGroupsFilter = writeProp.R();
                }
            }
            else if (writeProp.P("ListGroupMembersFilter"))
            {
                if (writeProp.h())
                {
                    return listGroupMembersFilter;
                }
                else
                {
                    listGroupMembersFilter = writeProp.R();
                }
            }
            else if (writeProp.P("ListComputersFilter"))
            {
                if (writeProp.h())
                {
                    return listComputersFilter;
                }
                else
                {
                    listComputersFilter = writeProp.R();
                }
            }
            else if (writeProp.P("UsersDN"))
            {
                if (writeProp.h())
                {
                    return usersDN;
                }
                else
                {
                    usersDN = writeProp.g();
                }
            }
            else if (writeProp.P("ComputersDN"))
            {
                if (writeProp.h())
                {
                    return computersDN;
                }
                else
                {
                    computersDN = writeProp.g();
                }
            }
            else
            {
                // DomainController is read-only, and both it and UseDefaultDC exist only while
                // euP.X() is true; otherwise, or on a DomainController write, the name goes to
                // base.WB.
                if (euP.X() && writeProp.P("DomainController") && writeProp.h())
                {
                    return eeu.A(null);
                }
                if (euP.X() && writeProp.P("UseDefaultDC"))
                {
                    if (writeProp.h())
                    {
                        return useDefaultDC.ToString();
                    }
                    else
                    {
                        useDefaultDC = writeProp.J();
                    }
                }
                else
                {
                    return base.WB(writeProp);
                }
            }
            return "";
        }

        /// <summary>
        /// After the base call, when vO() is true, QD runs with an empty array so messages already
        /// held in inputBuffer are handled.
        /// </summary>
        public override void Of(bool value)
        {
            base.Of(value);
            if (vO())
            {
                QD(euP.xtg, false);
            }
        }

        /// <summary>
        /// True between actions; DoConnEvents sets action back to 0 in its finally, even when the
        /// request throws.
        /// </summary>
        public bool GetIdle()
        {
            return action == 0;
        }

        internal override void Sp()
        {
            if (useDefaultDC && String.IsNullOrEmpty(GetRemoteHost()))
            {
                SetRemoteHost(eeu.A(null));
            }
            base.Sp();
            // vpr 2 starts StartTLS right after the base Sp: the extended request goes out with
            // the StartTLS OID and no value, and TQ() is pumped until QD moves explicitSslState
            // off 1. An error 336 from sending is rethrown with a StartTLS message, and Wv()
            // turning false during the wait also throws 336.
            if (vpr == 2)
            {
                extendedName = StartTlsOid;
                extendedValue = euP.xtg;
                explicitSslState = 1;
                Of(true);
                try
                {
                    doOutLoop(ActionExtended);
                }
                catch (euS e)
                {
                    if (e.b() == 336)
                        throw new euS(336, "Explicit SSL Failed. Protocol Error.");
                    throw;
                }

                while (explicitSslState == 1)
                {
                    if (!Wv())
                    {
                        throw new euS(336, "Explicit SSL Failed. Protocol Error.");
                    }
                    this.TQ();
                }
            }
        }

        /// <summary>
        /// Runs the base reset and then sets vpp to 0; DoConnEvents calls it before every action.
        /// </summary>
        internal override void Ty()
        {
            base.Ty();
            vpp = 0;
        }

        /// <summary>
        /// Entry point of every public request; all the work happens in DoConnEvents on the calling
        /// thread.
        /// </summary>
        public void doAction(int acttype)
        {
            DoConnEvents(acttype);
        }

        /*
         * Retrieves the default naming context from the server's root entry and derives
         * the Users and Computers containers from it.
         */
        private void SetSuffix(bool forPasswordChange)
        {
            // A separate instance with no wrapper that shares xtx, so its bind and search fire no
            // events and leave this object's dn, attributes and results alone.
            MrI ctl = new MrI(null, xtx);
            ctl.Wp(((MQM)this).b());
            ctl.SetRemoteHost(GetRemoteHost());
            ctl.SetRemotePort(GetRemotePort());
            ctl.SetDN(this.GetDN());
            ctl.SetPassword(GetPassword());
            // For a password change the lookup connection also gets vT(true) and vK(true) before
            // it binds.
            if (forPasswordChange)
            {
                ctl.vT(true);
                ctl.vK(true);
            }

            ctl.Bind();
            try
            {
                ctl.SetDN("");
                ctl.SetSearchScope(0);
                ctl.Search("objectClass=*");
                // With defaultNamingContext DC=ex,DC=com this yields CN=Users,DC=ex,DC=com and
                // CN=Computers,DC=ex,DC=com; one lookup sets both containers.
                usersDN = "CN=Users," + ctl.GetAttributeValue("defaultNamingContext");
                computersDN = "CN=Computers," + ctl.GetAttributeValue("defaultNamingContext");
            }
            finally
            {
                ctl.Unbind();
            }
        }

        /// <summary>
        /// doFindUsers picks the container that must exist: true checks usersDN, false computersDN.
        /// When it is empty SetSuffix fills both, and error -1 asks for the setting if it is still
        /// empty. A container that is already set is never looked up again.
        /// </summary>
        private void VerifyContainerDNs(bool forPasswordChange, bool doFindUsers)
        {
            if (usersDN.Length == 0 & doFindUsers)
            {
                SetSuffix(forPasswordChange);
                if (usersDN.Length == 0)
                {
                    throw new euS(-1, "Failed to find Users DN, please set the 'UsersDN' configuration setting.");
                }
            }

            if (computersDN.Length == 0 && !doFindUsers)
            {
                SetSuffix(forPasswordChange);
                if (computersDN.Length == 0)
                {
                    throw new euS(-1, "Failed to find Computers DN, please set the 'ComputersDN' configuration setting.");
                }
            }
        }

        private void DoConnEvents(int acttype)
        {
            // acttype 0 sends no request and only calls Tp().
            if (acttype == 0)
            {
                Tp();
                return;
            }

            // Under the xtx lock a second action is refused with error 334, Ty() resets per-action
            // state, and TN() is called when c is 0.
            lock (xtx)
            {
                /* Don't do socket reads while other actions are going */
                if (action != 0)
                {
                    throw new euS(334, "Busy performing current action.");
                }

                this.Ty();

                if (((MQM)this).c == 0L)
                {
                    this.TN();
                }

                // The nested bind runs before action is set, so its own busy check passes; C# lock
                // is re-entrant on the same thread, and the nested call's finally resets action to
                // 0 before this call sets it.
                if (!Wv() && acttype != ActionBind && acttype != ActionUnbind)
                {
                    DoConnEvents(ActionBind);
                }

                action = acttype;
            }

            // Cleared before sending so results of an earlier call don't carry over; the empty
            // cookie makes a search start at its first page.
            resultDN = "";
            resultDescription = "";
            resultCode = 0;
            pageCookie = euP.xtg;

            try
            {
                switch (acttype)
                {
                    case ActionBind:
                        {
                            // Bind connects first through Sp() when Wv() is false and forces
                            // Of(true) for the exchange, restoring the earlier vO() state in
                            // finally. Each round computes a token and sends it; rounds repeat
                            // while the reply is saslBindInProgress and Wv() stays true.
                            bool wasActive = vO();
                            try
                            {
                                if (!Wv())
                                {
                                    Sp();
                                }
                                Of(true);
                                saslToken = null;
                                do
                                {
                                    ComputeSaslToken();
                                    doOutLoop(acttype);
                                    if (!Wv())
                                    {
                                        break;
                                    }
                                } while (resultCode == ResultSaslBindInProgress);
                            }
                            finally
                            {
                                Of(wasActive);
                            }
                            break;
                        }
                    case ActionUnbind:
                        {
                            // Unbind is sent only when Wv() is true, followed by Sy(false);
                            // doOutLoop does not wait for a reply to it.
                            if (Wv())
                            {
                                doOutLoop(acttype);
                                this.Sy(false);
                            }
                            break;
                        }
                    case ActionSearch:
                    case ActionModify:
                    case ActionModifyRDN:
                    case ActionAdd:
                    case ActionDelete:
                    case ActionCompare:
                    case ActionAbandon:
                    case ActionExtended:
                        {
                            doOutLoop(acttype);
                            break;
                        }
                    // List actions go out as plain searches and a password change as a modify;
                    // action keeps the list code for QD.
                    case ActionListGroups:
                    case ActionListGroupMembers:
                    case ActionListComputers:
                        {
                            doOutLoop(ActionSearch);
                            break;
                        }
                    case ActionChangePassword:
                        {
                            doOutLoop(ActionModify);
                            break;
                        }
                }
            }
            finally
            {
                lock (xtx)
                {
                    try
                    {
                        // When xtt is set: a code of 201 first calls q(false, true), ignoring its
                        // euS, and gf() runs in either case.
                        if (xtt != null)
                        {
                            if (xtt.b() == 201)
                            {
                                try
                                {
                                    q(false, true);
                                }
                                catch (euS) { }
                            }
                            gf();
                        }
                    }
                    finally
                    {
                        action = 0;
                        if (((MQM)this).c != 0L)
                        {
                            this.TN();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Makes the next token to send from the last one received, which is empty on the first
        /// round. Simple and EXTERNAL produce no response, so saslToken becomes null for them. Any
        /// response text is turned into bytes through euT.JP and euT.k.
        /// </summary>
        private void ComputeSaslToken()
        {
            string challenge = euT.u(saslToken == null ? euP.xtg : saslToken);
            string authzId = "u:" + this.GetDN();
            string response = null;
            switch (b())
            {
                case MechanismDigestMD5:
                    {
                        // The first DIGEST-MD5 round creates digestAuth and answers with the DN,
                        // the password and authzId u:<DN>; later rounds feed the new challenge to
                        // the same object and send OQ().
                        if (saslToken == null)
                        {
                            digestAuth = new MTg();
                            digestAuth.b(1);
                            digestAuth.q(challenge);
                            response = digestAuth.pp(this.GetDN(), GetPassword(), authzId);
                        }
                        else
                        {
                            digestAuth.q(challenge);
                            response = digestAuth.OQ();
                        }
                        break;
                    }
                case MechanismNTLM:
                case MechanismNegotiate:
                case MechanismKerberos:
                    {
                        // Negotiate uses the Kerberos scheme name too; only MechanismNTLM selects
                        // NTLM.
                        string scheme = b() == MechanismNTLM ? "NTLM" : "Kerberos";
                        string spn = xj();
                        // Without a value from xj(), the SPN is LDAP/ plus the remote host:
                        // dc1.ex.com gives LDAP/dc1.ex.com.
                        if (spn == null || spn.Length == 0) spn = "LDAP/" + vy();
                        if (euT.JJ(scheme, "Kerberos") && GetUseKerberosTicket())
                        {
                            string domain = this.WB("Domain");
                            // When euT.JD(domain) is false the domain is appended, so user jo with
                            // domain EX becomes jo@EX; otherwise the DN is used alone.
                            string user = euT.JD(domain) ? this.GetDN() : this.GetDN() + "@" + domain;
                            kerberosClient.F(true);
                            kerberosClient.R(user);
                            kerberosClient.s(GetPassword());
                            kerberosClient.b(spn);
                            if (euT.JD(kerberosClient.V()))
                            {
                                kerberosClient.c(vy());
                            }
                            kerberosClient.kB();
                            response = euT.JG(kerberosClient.w());
                        }
                        else
                        {
                            response = base.R(scheme, this.GetDN(), GetPassword(), spn, challenge);
                        }
                        break;
                    }
            }
            if (response != null)
            {
                saslToken = euT.k(euT.JP(response));
            }
            else
            {
                saslToken = null;
            }
        }

        /// <summary>
        /// An MQe is made only when ((MQM)this).c is non-zero; with none, doOutLoop returns right
        /// after sending. It is kept in uxw, which QD compares with incoming ids and sets through
        /// P(true).
        /// </summary>
        private void doOutLoop(int acttype)
        {
            uxw = ((MQM)this).c != 0L ? new MQe(messageId) : null;
            doOutLoop(acttype, uxw);
        }

        /// <summary>
        /// Builds one message from the id, the operation and optional controls, passes its bytes to
        /// n, traces them and, given an encoder, waits for the reply. QD calls this with a null
        /// encoder to request a follow-up page from inside its own loop.
        /// </summary>
        private void doOutLoop(int acttype, MQe encoder)
        {
            euH debugString = new euH();
            responseControlOids.aj(0);
            responseControlValues.aj(0);

            MFI message = new MFI();
            MFI op = new MFI();
            MFI list = new MFI();

            // The id goes first; the post-increment gives the next request a new id even when this
            // one throws later.
            message.Wx(messageId++);

            switch (acttype)
            {
                case ActionBind:
                    {
                        LPrintAttribute("bindRequest", messageId - 1, debugString);
                        LPrintMechanism(null, dn, debugString);

                        // Bind carries the version, then dn as the bind name, then the
                        // credentials.
                        op.Wx(ldapVersion);
                        op.WO(EncodeString(dn));

                        // Simple binds carry the password under tag 128; other mechanisms carry a
                        // nested credentials element with the SASL name and, when saslToken isn't
                        // null, the token.
                        if (b() == MechanismSimple)
                        {
                            LPrintMechanism("simple", null, debugString);
                            op.b(EncodeString(password), 128);
                        }
                        else
                        {
                            MFI credentials = new MFI();
                            string smech = null;
                            switch (b())
                            {
                                case MechanismDigestMD5:
                                    smech = "DIGEST-MD5";
                                    LPrintMechanism("sasl DIGEST-MD5", null, debugString);
                                    break;
                                case MechanismNTLM:
                                case MechanismNegotiate:
                                case MechanismKerberos:
                                    smech = "GSS-SPNEGO";
                                    LPrintMechanism("sasl GSS-SPNEGO", null, debugString);
                                    break;
                                // EXTERNAL always sends an empty token element, since
                                // ComputeSaslToken leaves saslToken null for this mechanism.
                                case MechanismExternal:
                                    smech = "EXTERNAL";
                                    saslToken = euP.xtg;
                                    LPrintMechanism("sasl EXTERNAL", null, debugString);
                                    break;
                            }

                            credentials.WO(EncodeString(smech));
                            if (saslToken != null)
                            {
                                credentials.WO(saslToken);
                                LPrintMechanism("saslToken", EncodeHex(saslToken), debugString);
                            }
                            op.n(credentials.Sn(), 163);
                        }
                        op.WT(96);
                        break;
                    }
                case ActionUnbind:
                    {
                        LPrintAttribute("unbindRequest", messageId - 1, debugString);
                        op.Wa(66);
                        break;
                    }
                case ActionSearch:
                    {
                        LPrintAttribute("searchRequest", messageId - 1, debugString);
                        LPrintMechanism(null, dn, debugString);
                        op.WO(EncodeString(dn));
                        op.WH(searchScope);
                        op.WH(derefAliases);
                        op.Wx(searchSizeLimit);
                        op.Wx(searchTimeLimit);
                        op.Wv(!returnValues);
                        byte[] filterBytes = EncodeString(searchFilter);
                        Mrc filterEncoder = new Mrc(filterBytes, 0);
                        op.Wf(filterEncoder.X());

                        LPrintMechanism("filter", searchFilter, debugString);
                        // Follow-up pages reuse the names saved by the first page; otherwise names
                        // come from X() of each entry in attributes, and when pageSize > 0 they
                        // are saved for the pages to come.
                        if (searchPaging)
                        {
                            LPrintMechanism("size", pageSize.ToString(), debugString);
                            LPrintMechanism("pageCookie", EncodeHex(pageCookie), debugString);
                            for (int i = 0; i < pagedAttributeNames.Count; i++)
                            {
                                list.WO(EncodeString((string)pagedAttributeNames[i]));
                            }
                        }
                        else
                        {
                            for (int i = 0; i < GetAttributeCount(); i++)
                            {
                                list.WO(EncodeString(GetAttribute(i).X()));
                            }
                            if (pageSize > 0)
                            {
                                LPrintMechanism("size", pageSize.ToString(), debugString);

                                // Remember the requested attribute names for the following pages.
                                pagedAttributeNames.Clear();
                                for (int i = 0; i < GetAttributeCount(); i++)
                                {
                                    pagedAttributeNames.Add(GetAttribute(i).X());
                                }
                            }
                        }

                        list.SM();
                        op.Wf(list);
                        op.WT(99);
                        break;
                    }
                case ActionModify:
                    {
                        LPrintAttribute("modifyRequest", messageId - 1, debugString);
                        LPrintMechanism(null, dn, debugString);
                        op.WO(EncodeString(dn));
                        // Modify passes true so each attribute group carries its operation value;
                        // add passes false and sends plain groups.
                        op.Wf(BuildAttributeList(true));
                        op.WT(102);
                        break;
                    }
                case ActionModifyRDN:
                    {
                        LPrintAttribute("modifyRDNRequest", messageId - 1, debugString);
                        LPrintMechanism(null, dn, debugString);
                        LPrintMechanism("newRDN", newRdn, debugString);
                        op.WO(EncodeString(dn));
                        op.WO(EncodeString(newRdn));
                        op.Wv(deleteOldRdn);
                        if (newSuperior.Length != 0)
                            op.b(EncodeString(newSuperior), 128);
                        op.WT(108);
                        break;
                    }
                case ActionAdd:
                    {
                        LPrintAttribute("addRequest", messageId - 1, debugString);
                        LPrintMechanism(null, dn, debugString);
                        op.WO(EncodeString(dn));
                        op.Wf(BuildAttributeList(false));
                        op.WT(104);
                        break;
                    }
                case ActionDelete:
                    {
                        LPrintAttribute("delRequest", messageId - 1, debugString);
                        LPrintMechanism(null, dn, debugString);
                        // A delete request is the DN itself under its own tag, with no nested
                        // elements.
                        op.b(EncodeString(dn), 74);
                        break;
                    }
                case ActionCompare:
                    {
                        LPrintAttribute("compareDNRequest", messageId - 1, debugString);
                        LPrintMechanism(null, dn, debugString);
                        // Compare uses only the first attribute, its name and value forming the
                        // assertion; with no attributes GetAttribute throws error 202 before
                        // anything is sent.
                        list.WO(EncodeString(GetAttribute(0).X()));
                        list.WO(AttrValueToBytes(GetAttribute(0), true));
                        list.SM();
                        op.WO(EncodeString(dn));
                        op.Wf(list);
                        op.WT(110);
                        break;
                    }
                case ActionAbandon:
                    {
                        LPrintAttribute("abandonRequest", messageId - 1, debugString);
                        LPrintMechanism("abandonMessageId", abandonMessageId.ToString(), debugString);
                        op.c(abandonMessageId, 80);
                        break;
                    }
                case ActionExtended:
                    {
                        LPrintAttribute("extendedReq", messageId - 1, debugString);
                        op.WT(119);
                        // requestName is [0] (128) and requestValue is [1] (129); the value is
                        // left out when null or empty.
                        op.b(extendedName, 128);
                        if (extendedValue != null && extendedValue.Length != 0)
                        {
                            op.b(extendedValue, 129);
                        }
                        break;
                    }
            } //switch

            message.Wf(op);

            // Controls
            MFI controls = null;
            // Paging and sort controls go only on search requests and only when at least one of
            // them was built, in which case both builders are appended.
            if (acttype == ActionSearch && (pagingControl.X() != 0 || sortControl.X() != 0))
            {
                controls = new MFI();
                controls.Wf(pagingControl);
                controls.Wf(sortControl);
            }

            if (requestControlOids.Count > 0)
            {
                if (controls == null) controls = new MFI();

                // Each request control is sent with criticality false; a zero-length value is left
                // out rather than sent empty.
                for (int i = 0; i < requestControlOids.Count; i++)
                {
                    MFI control = new MFI();
                    control.WO((byte[])requestControlOids[i]);
                    control.Wv(false);
                    byte[] thisValue = (byte[])requestControlValues[i];
                    if (thisValue.Length != 0)
                    {
                        control.WO(thisValue);
                    }
                    control.SM();
                    controls.Wf(control);
                }
            }

            if (controls != null)
            {
                // All controls are wrapped under tag 160 and placed after the operation.
                controls.WT(160);
                message.Wf(controls);
            }

            message.SM();

            byte[] data = message.Sn();
            n(data);
            // Masking runs after n(data) and affects only the trace: MaskPassword writes into the
            // same array, so running it before n would change the bytes passed there.
            if (Or() && acttype == ActionBind && b() == MechanismSimple)
            {
                data = MaskPassword(data);
            }
            this.FirePITrail(0, debugString.vT(), this.formatPIData(data));
            // Unbind and requests made without an MQe return right after sending. Otherwise TQ()
            // is pumped until encoder.V() is true, and error 336 is thrown if Wv() turns false
            // meanwhile.
            if (acttype == ActionUnbind || encoder == null)
            {
                return;
            }

            /* Wait for results */
            while (!encoder.V())
            {
                if (!Wv())
                {
                    throw new euS(336, "Protocol error.");
                }

                this.TQ();
            }
        }

        // Replaces the simple bind password with asterisks before the packet is traced.
        private byte[] MaskPassword(byte[] data)
        {
            // Steps through the traced bind message with MFg to find where the password starts
            // (head's length) and how long it is (len), then overwrites those len bytes with 42,
            // the * character. Any exception stops masking and returns data as it stands.
            try
            {
                MFg st = new MFg(data);
                st.TE();
                st.TO();
                st.Tr();
                st.n(96);
                st.Tr();
                st.Tr();
                st.TC();
                long len = st.TT();
                byte[] head = st.TQ();

                for (int i = 0; i < len; i++)
                    data[head.Length + i] = 42;
            }
            catch (Exception) { }
            return data;
        }

        private String formatPIData(byte[] in_data)
        {
            eaT ua = new eaT();
            eaT ascii = new eaT();
            int inlen = in_data.Length;
            // Rounds the length up to whole rows of 16: 20 bytes give 32, so the second row shows
            // 4 bytes and 12 blank slots. Empty input returns an empty string.
            int len = inlen % 16 == 0 ? inlen : inlen + (16 - (inlen % 16));
            int pos = 0;
            while (pos < len)
            {
                if (pos > 0) ua.aj("\r\n");
                ua.aj(euT.SS(pos, 4, true));
                ua.aj("  ");
                ascii.Y(0);
                for (int i = 0; i < 16; i++, pos++)
                {
                    char curchar;
                    if (pos < inlen)
                    {
                        ua.aj(euT.SS(in_data[pos], 1, true));
                        int ccc = 46;
                        // Bytes 32 to 126 show as themselves in the text column, any other byte as
                        // 46, the . character.
                        if (in_data[pos] >= 32 && in_data[pos] <= 126)
                        {
                            ccc = in_data[pos];
                        }
                        curchar = (char)ccc;
                    }
                    else
                    {
                        ua.aj("  ");
                        curchar = ' ';
                    }
                    ua.aj(' ');
                    ascii.aj(curchar);
                }
                ua.aj("  ").aj(ascii.Y());
            }
            return ua.Y();
        }

        /*
         * Converts an LDAP result code to a printable string.
         */
        private String ResultCodeToString(int code)
        {
            // Trace label for a result code in the form name(code): 49 gives
            // invalidCredentials(49), and a code not listed gives unknown(code).
            switch (code)
            {
                case 0:
                    return "success(" + code + ")";
                case 1:
                    return "operationsError(" + code + ")";
                case 2:
                    return "protocolError(" + code + ")";
                case 3:
                    return "timeLimitExceeded(" + code + ")";
                case 4:
                    return "sizeLimitExceeded(" + code + ")";
                case 5:
                    return "compareFalse(" + code + ")";
                case 6:
                    return "compareTrue(" + code + ")";
                case 7:
                    return "authMethodNotSupported(" + code + ")";
                case 8:
                    return "strongerAuthRequired(" + code + ")";
                case 10:
                    return "referral(" + code + ")";
                case 11:
                    return "adminLimitExceeded(" + code + ")";
                case 12:
                    return "unavailableCriticalExtension(" + code + ")";
                case 13:
                    return "confidentialityRequired(" + code + ")";
                case 14:
                    return "saslBindInProgress(" + code + ")";
                case 16:
                    return "noSuchAttribute(" + code + ")";
                case 17:
                    return "undefinedAttributeType(" + code + ")";
                case 18:
                    return "inappropriateMatching(" + code + ")";
                case 19:
                    return "constraintViolation(" + code + ")";
                case 20:
                    return "attributeOrValueExists(" + code + ")";
                case 21:
                    return "invalidAttributeSyntax(" + code + ")";
                case 32:
                    return "noSuchObject(" + code + ")";
                case 33:
                    return "aliasProblem(" + code + ")";
                case 34:
                    return "invalidDNSyntax(" + code + ")";
                case 36:
                    return "aliasDereferencingProblem(" + code + ")";
                case 48:
                    return "inappropriateAuthentication(" + code + ")";
                case 49:
                    return "invalidCredentials(" + code + ")";
                case 50:
                    return "insufficientAccessRights(" + code + ")";
                case 51:
                    return "busy(" + code + ")";
                case 52:
                    return "unavailable(" + code + ")";
                case 53:
                    return "unwillingToPerform(" + code + ")";
                case 54:
                    return "loopDetect(" + code + ")";
                case 64:
                    return "namingViolation(" + code + ")";
                case 65:
                    return "objectClassViolation(" + code + ")";
                case 66:
                    return "notAllowedOnNonLeaf(" + code + ")";
                case 67:
                    return "notAllowedOnRDN(" + code + ")";
                case 68:
                    return "entryAlreadyExists(" + code + ")";
                case 69:
                    return "objectClassModsProhibited(" + code + ")";
                case 71:
                    return "affectsMultipleDSAs(" + code + ")";
                case 80:
                    return "other(" + code + ")";
            }
            return "unknown(" + code + ")";
        }

        private String EncodeHex(byte[] arr)
        {
            // Hex text of arr, used only in trace lines; nothing sent depends on it.
            MyN byn = new MyN(null, new object());
            byn.R(arr);
            byn.i(8);
            byn.nm(2);
            return euT.JG(byn.J());
        }

        // PROTOCOL HELPERS
        private void LPrintAttribute(String attr, int value, euH debugString)
        {
            // Appends name(id), e.g. searchRequest(5), which starts each trace description.
            debugString.aj(attr + "(" + value + ")");
        }

        private void LPrintMechanism(String mechanism, String value, euH debugString)
        {
            // Adds one trace fragment shaped by euT.JD of each argument: nothing when it is true
            // for both, a quoted value when true only for mechanism, the mechanism alone when true
            // only for value, and mechanism="value" when false for both.
            if (euT.JD(mechanism) && euT.JD(value))
                return;
            else if (euT.JD(mechanism) && !euT.JD(value))
            {
                debugString.aj(" \"" + value + "\"");
            }
            else if (!euT.JD(mechanism) && euT.JD(value))
            {
                debugString.aj(" " + mechanism);
            }
            else
                debugString.aj(" " + mechanism + "=\"" + value + "\"");
        }

        private MFI BuildAttributeList(bool bAllowOperationType)
        {
            // Groups attributes into the list sent by add and modify: an entry with a non-empty
            // name starts a new attribute and empty-named entries add values to it. Example:
            // mail=a, ""=b, cn=c becomes mail {a, b} and cn {c}. With bAllowOperationType each
            // group is wrapped together with its first entry's V() as the operation.
            MFI bymask = new MFI();
            MFI bylist = null;
            MFI bytype;
            MFI byvalues = null;

            int type = -1;
            int numAttrs = GetAttributeCount();
            // Runs one step past the last entry so the final group is closed and appended;
            // stopping at numAttrs - 1 would lose the last attribute.
            for (int i = 0; i <= numAttrs; i++)
            {
                if (i == numAttrs || GetAttribute(i).X().Length > 0)
                {
                    if (byvalues != null)
                    {
                        byvalues.SW();
                        bylist.Wf(byvalues);
                        bylist.SM();

                        if (type != -1)
                        {
                            bytype = new MFI();
                            bytype.c(type, 10);
                            bytype.Wf(bylist);
                            bytype.SM();
                            bymask.Wf(bytype);
                        }
                        else
                        {
                            bymask.Wf(bylist);
                        }
                    }
                    bylist = new MFI();
                    byvalues = new MFI();

                    if (i < numAttrs)
                    {
                        bylist.WO(EncodeString(GetAttribute(i).X()));
                        // The operation comes from the group's first entry; V() of the empty-named
                        // entries that follow is not read.
                        type = bAllowOperationType ? GetAttribute(i).V() : -1;
                    }
                }

                if (i < numAttrs)
                {
                    byte[] data = AttrValueToBytes(GetAttribute(i), true);

                    // Tests the action field, not the request kind: an empty value is dropped only
                    // when action is ActionModify and the group's operation is 1, and then the
                    // attribute goes out with no values. ChangePassword runs with action 14 and
                    // keeps empty values.
                    if (!(action == ActionModify && type == 1) || (data != null && data.Length != 0))
                        byvalues.WO(data);
                }
            }
            bymask.SM();
            return bymask;
        }

        /*
         * Returns the first relative component of a DN, keeping quoted and escaped characters.
         */
        private String GetRdn(String filter)
        {
            String outbuf = "";

            bool inToken = true;
            bool inQuote = false;

            // Copies through the first = unchanged, then stops at the first comma outside quotes
            // and keeps backslash pairs. Example: CN=Smith\, J,OU=X gives CN=Smith\, J;
            // CN="a,b",OU=X gives CN="a,b"; text without a comma is returned whole.
            for (int i = 0; i < filter.Length; i++)
            {
                char ch = filter[i];
                if (inToken)
                {
                    if (ch == '=')
                    {
                        inToken = false;
                    }
                    outbuf = outbuf + ch;
                }
                else
                {
                    if (inQuote)
                    {
                        if (ch == '\"')
                        {
                            inQuote = false;
                        }
                        outbuf = outbuf + ch;
                    }
                    else
                    {
                        if (ch == '\"')
                        {
                            inQuote = true;
                            outbuf = outbuf + ch;
                        }
                        else if (ch == ',')
                        {
                            inToken = true;
                            break;
                        }
                        else if (ch == '\\' && i + 1 < filter.Length)
                        {
                            outbuf = outbuf + "\\";
                            i++;
                            outbuf = outbuf + filter[i];
                        }
                        else
                        {
                            outbuf = outbuf + ch;
                        }
                    }
                }
            }
            return outbuf;
        }

        private void ParseEntryAttributes(MFI attribs)
        {
            // Replaces attributes with one entry: each attribute becomes a named entry holding its
            // first value (empty when it has none), followed by one empty-named entry per extra
            // value, the layout GetAttributeValue, DoListUserGroups and BuildAttributeList read.
            attributes = new eaa();
            MFI attr, values;
            int count = 0;
            while (true)
            {
                attr = attribs.V(count, 447);
                if (attr == null) return;
                values = attr.Wy(1);
                byte[] firstValue = euP.xtg;
                int k;
                try
                {
                    firstValue = values.Wp(0);
                }
                catch (euS) { }
                // With maxAttributes 2, cn {a} and mail {b, c} keep cn=a and mail=b; c and any
                // later attribute are dropped.
                if (maxAttributes == -1 || attributes.Count < maxAttributes)
                    attributes.Add(new Mrg(this, DecodeString(attr.Wp(0)), firstValue, 0));

                /* multi valued attributes follow with empty names */
                k = 1;
                while (true)
                {
                    byte[] value = values.X(k++, 447);
                    if (value == null)
                    {
                        break;
                    }
                    if (maxAttributes == -1 || attributes.Count < maxAttributes)
                    {
                        attributes.Add(new Mrg(this, "", value, 0));
                    }
                }
                count++;
            }
        }

        public Mrg GetAttribute(int index)
        {
            // Throws error 202 for an index outside 0 to Count - 1.
            CheckAttributeIndex(index);
            return (Mrg)attributes[index];
        }

        internal void CheckAttributeIndex(int index)
        {
            if (index < 0 || index >= attributes.Count)
            {
                throw new euS(202, "Invalid LDAPAttributeIndex.");
            }
        }

        public eaa GetAttributes()
        {
            // Returns the field itself, so changes made by the caller affect later requests.
            return attributes;
        }

        public int GetAttributeCount()
        {
            return attributes.Count;
        }

        public eaa GetSearchReferences()
        {
            return searchReferences;
        }

        public string GetDN()
        {
            return dn;
        }

        public void SetDN(string value)
        {
            // null becomes "", so string work on dn never meets null.
            dn = value != null ? value : "";
        }

        public bool GetDeleteOldRDN()
        {
            return deleteOldRdn;
        }

        public void SetDeleteOldRDN(bool value)
        {
            deleteOldRdn = value;
        }

        public int GetMessageId()
        {
            return messageId;
        }

        public void SetMessageId(int value)
        {
            messageId = value;
        }

        public string GetPassword()
        {
            return password;
        }

        public void SetPassword(string value)
        {
            password = value != null ? value : "";
        }

        public bool GetUseKerberosTicket()
        {
            return useKerberosTicket;
        }

        public override void OT(int mechanism)
        {
            // Example: OT(5) or OT(-1) stores MechanismSimple, while OT(6) keeps
            // MechanismKerberos.
            bool invalid = mechanism != MechanismKerberos && mechanism != MechanismExternal && (mechanism < 0 || mechanism >= 4);
            if (invalid)
            {
                mechanism = MechanismSimple;
            }
            base.OT(mechanism);
        }

        public override string SW()
        {
            // Version 3 or higher reports UTF-8, matching EncodeString and DecodeString; lower
            // versions report xts.Y().
            if (ldapVersion >= 3)
            {
                return "UTF-8";
            }
            else return xts.Y();
        }

        public int GetResultCode()
        {
            return resultCode;
        }

        public string GetResultDescription()
        {
            return resultDescription;
        }

        public string GetResultDN()
        {
            return resultDN;
        }

        public int GetSearchDerefAliases()
        {
            return derefAliases;
        }

        public void SetSearchDerefAliases(int value)
        {
            derefAliases = value;
        }

        public bool GetSearchReturnValues()
        {
            return returnValues;
        }

        public void SetSearchReturnValues(bool value)
        {
            returnValues = value;
        }

        public int GetSearchScope()
        {
            return searchScope;
        }

        public void SetSearchScope(int value)
        {
            searchScope = value;
        }

        public int GetSearchSizeLimit()
        {
            return searchSizeLimit;
        }

        public void SetSearchSizeLimit(int value)
        {
            searchSizeLimit = value;
        }

        public int GetSearchTimeLimit()
        {
            return searchTimeLimit;
        }

        public void SetSearchTimeLimit(int value)
        {
            searchTimeLimit = value;
        }

        public string GetRemoteHost()
        {
            return vy();
        }

        public void SetRemoteHost(string value)
        {
            SU(value);
        }

        public int GetRemotePort()
        {
            return vp();
        }

        public void SetRemotePort(int value)
        {
            HC(value);
        }

        public void ParseControls(string value, eaa oids, eaa values)
        {
            // Rebuilds oids and values from tokens read as OID then value: each OID is stored via
            // euT.JP, and the token after it goes through MyN with nm(1) to become the value
            // bytes. A final OID with no token after it gets an empty value.
            eaH tokens = new eaH(value);
            MyN encoder = new MyN(null, xtx);
            encoder.i(8);
            oids.aj(0);
            values.aj(0);
            while (tokens.h())
            {
                string oid = tokens.i();
                byte[] controlValue = euP.xtg;
                if (tokens.h())
                {
                    encoder.m(euT.JP(tokens.i()));
                    encoder.nm(1);
                    controlValue = encoder.u();
                }
                oids.Add(euT.JP(oid));
                values.Add(controlValue);
            }
        }

        public string FormatControls(eaa oids, eaa values)
        {
            // Writes the pairs back as OID, a space and the encoded value, with a space between
            // pairs; for example a single control with an empty value yields its OID text, a space
            // and -.
            eaT result = new eaT();
            MyN encoder = new MyN(null, xtx);
            encoder.i(8);
            for (int i = 0; i < oids.Count; i++)
            {
                encoder.R((byte[])values[i]);
                encoder.nm(2);
                if (i > 0)
                {
                    result.aj(' ');
                }
                result.aj(euT.JG((byte[])oids[i]));
                result.aj(' ');
                byte[] encoded = encoder.J();
                // An empty value is written as "-" so the output keeps the OID/value pairing. Pairs
                // are separated by a space.
                string text = encoded.Length != 0 ? euT.JG(encoded) : "-";
                result.aj(text);
            }
            return result.Y();
        }

        public string GetSortAttributes()
        {
            return sortAttributes;
        }

        public void SetSortAttributes(string value)
        {
            // Rebuilds the sort control from tokens: a leading - sets the reverse flag, and /rule
            // after the name adds an ordering rule. Example: -cn/rule1 sn gives key cn with rule
            // rule1 reversed, then key sn. An empty value leaves sortControl empty, so no sort
            // control is sent.
            sortControl = new MFI();
            sortAttributes = euT.J(value);
            if (sortAttributes.Length != 0)
            {
                eaH tokens = new eaH(euT.J(sortAttributes));
                MFI keys = new MFI();
                while (tokens.h())
                {
                    string orderingRule = null;
                    string attr = tokens.i();
                    bool reverse = attr.StartsWith("-", System.StringComparison.Ordinal);
                    if (reverse)
                    {
                        attr = euT.JC(attr, 1);
                    }
                    int slash = attr.IndexOf("/", System.StringComparison.Ordinal);
                    if (slash != -1)
                    {
                        orderingRule = euT.JC(attr, slash + 1);
                        attr = euT.Sy(attr, 0, slash);
                    }
                    MFI key = new MFI();
                    key.WO(xts.i(attr));
                    if (orderingRule != null)
                    {
                        key.b(xts.i(orderingRule), 128);
                    }
                    key.q(reverse, 129);
                    key.SM();
                    keys.Wf(key);
                }
                keys.SM();
                sortControl.WO(SortOid);
                sortControl.Wv(false);
                sortControl.WO(keys.Sn());
                sortControl.SM();
            }
        }

        internal void BuildPagingControl()
        {
            // Encodes the paged-results control from pageSize and the current cookie with
            // criticality false; pageSize 0 leaves it empty so no paging is asked for. QD calls
            // this after each page so the next request carries the new cookie.
            pagingControl = new MFI();
            if (pageSize == 0) return;
            MFI byEOptions = new MFI();

            byEOptions.Wx(pageSize);
            byEOptions.WO(pageCookie);
            byEOptions.SM();

            pagingControl.WO(PagedResultsOid);
            pagingControl.Wv(false);
            pagingControl.WO(byEOptions.Sn());
            pagingControl.SM();
        }

        public int GetPageSize()
        {
            return pageSize;
        }

        public void SetPageSize(int value)
        {
            // Clears the cookie first, so a new size always starts at the first page.
            pageSize = value;
            pageCookie = euP.xtg;
            this.BuildPagingControl();
        }

        internal static String ResultCodeMessage(int rc)
        {
            // Fallback description used by QD when the server sends none; codes without a case, 10
            // to 14 among them, give "" and leave resultDescription empty.
            switch (rc)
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

        internal void ParseResponseControls(MFI mixedBy)
        {
            // Walks the controls until reading an index throws euS. Each control has its OID at 0
            // and its value at 1, or at 2 when element 1's X() is 1. A paged-results control sets
            // pageCookie from its value and, while pagingControl is built, stays out of the
            // response lists; other controls are added to them.
            MFI bya;
            MFI bytemp = null;
            byte[] bykey, byvalue;

            for (int i = 0; ; i++)
            {
                try
                {
                    bya = mixedBy.Wy(i);
                    bykey = bya.Wp(0);
                    int j = 1;
                    try
                    {
                        bytemp = bya.Wy(j);
                    }
                    catch (euS) { }
                    if (bytemp != null && bytemp.X() == 1)
                    {
                        try
                        {
                            bytemp = bya.Wy(++j);
                        }
                        catch (euS) { }
                    }
                    byvalue = bytemp != null ? bya.Wp(j) : euP.xtg;
                }
                catch (euS)
                {
                    break;
                }

                try
                {
                    if (euL.X(bykey, PagedResultsOid))
                    {
                        bytemp.c();
                        this.pageCookie = bytemp.Wp(1);
                        if (pagingControl.X() != 0)
                        {
                            continue;
                        }
                    }
                    responseControlOids.Add(bykey);
                    responseControlValues.Add(byvalue);
                }
                catch (euS) { }
            }
        }

        private void ParseReferences(int responseType, MFI refs, int msgId)
        {
            // Clears searchReferences and collects URLs until reading an index throws euS. Only
            // for a search reference message does each URL also fire FireSearchResultReference,
            // plus FireSearchResult when referencesAsResults is set; referrals in result messages
            // are only stored.
            try
            {
                searchReferences.Clear();
                int i = 0;
                while (true)
                {
                    string url = DecodeString(refs.Wp(i));
                    searchReferences.Add(new MrL(url));
                    if (responseType == ResponseSearchReference)
                    {
                        FireSearchResultReference(msgId, url);
                        if (referencesAsResults)
                        {
                            FireSearchResult(msgId, url);
                        }
                    }
                    i++;
                }
            }
            catch (euS) { }
        }

        public byte[] AttrValueToBytes(Mrg attr, bool forRequest)
        {
            // When i() returns a string it is first encoded with the current version's codec and
            // stored back through w and X(this); then b() is returned for requests and q() for
            // reading.
            if (attr.i() != null)
            {
                byte[] bytes = EncodeString(attr.i());
                attr.w(bytes);
                attr.X(this);
            }
            return forRequest ? attr.b() : attr.q();
        }

        public string DecodeString(byte[] arr)
        {
            // Both conversions pick the codec by ldapVersion, so changing it between a request and
            // reading its results changes how stored bytes are read.
            if (ldapVersion >= 3) return euT.JH(arr); else return euT.Jk(arr);
        }

        public byte[] EncodeString(string value)
        {
            if (ldapVersion >= 3) return euT.JN(value); else return euT.JL(value);
        }

        public bool GetFriendlyGUID()
        {
            return friendlyGuid;
        }

        public void SetFriendlyGUID(bool value)
        {
            friendlyGuid = value;
        }

        public bool GetFriendlySID()
        {
            return friendlySid;
        }

        public void SetFriendlySID(bool value)
        {
            friendlySid = value;
        }

        public override void QD(byte[] data, bool value)
        {
            // Adds data to inputBuffer and handles each message inputBuffer.b() yields while
            // inputBuffer.n() is true. Element 0 is the message id and element 1 the operation,
            // whose tag drives three switches: trace label, results and events, then response
            // controls and paging. An euS from any step goes to ra and ends the pass.
            inputBuffer.WM(data);
            try
            {
                while (inputBuffer.n())
                {
                    // Returns at once when vO() is false, leaving unread messages in inputBuffer
                    // and skipping inputBuffer.d() below.
                    if (!vO())
                    {
                        return;
                    }
                    MFI by = inputBuffer.b();
                    MFI bytemp;
                    int nTmpAction = by.WB(0);
                    // With ignoreUnidentifiedPackets set, a message whose id is not the one
                    // awaited, or that arrives after the wait is done, is skipped and processing
                    // goes on with the next message in the buffer.
                    if (ignoreUnidentifiedPackets && uxw != null && (uxw.c() != nTmpAction || uxw.V()))
                    {
                        continue;
                    }

                    // Element 1 is the operation; its X() is the response tag compared in the
                    // switches below.
                    bytemp = by.Wy(1);
                    int kSub = bytemp.X();
                    euH debugString = new euH();

                    switch (kSub)
                    {
                        case ResponseBind:
                            LPrintAttribute("bindResponse", nTmpAction, debugString);
                            break;
                        case ResponseModify:
                            LPrintAttribute("modifyResponse", nTmpAction, debugString);
                            break;
                        case ResponseAdd:
                            LPrintAttribute("addResponse", nTmpAction, debugString);
                            break;
                        case ResponseDelete:
                            LPrintAttribute("delResponse", nTmpAction, debugString);
                            break;
                        case ResponseModifyDN:
                            LPrintAttribute("modifyRDNResponse", nTmpAction, debugString);
                            break;
                        case ResponseCompare:
                            LPrintAttribute("compareDNResponse", nTmpAction, debugString);
                            break;
                        case ResponseSearchDone:
                            LPrintAttribute("searchResDone", nTmpAction, debugString);
                            break;
                        case ResponseSearchReference:
                            LPrintAttribute("searchResRef", nTmpAction, debugString);
                            break;
                        case ResponseSearchEntry:
                            LPrintAttribute("searchResEntry", nTmpAction, debugString);
                            break;
                        case ResponseExtended:
                            LPrintAttribute("extendedResp", nTmpAction, debugString);
                            break;
                    } //switch

                    switch (kSub)
                    {
                        case ResponseBind:
                        case ResponseSearchDone:
                        case ResponseModify:
                        case ResponseAdd:
                        case ResponseDelete:
                        case ResponseModifyDN:
                        case ResponseCompare:
                            {
                                // Result replies share one layout: code at 0, matched DN at 1,
                                // diagnostic at 2; an empty diagnostic is replaced by
                                // ResultCodeMessage.
                                resultCode = bytemp.WB(0);
                                LPrintMechanism(ResultCodeToString(resultCode), null, debugString);

                                /* get matched dn */
                                resultDN = DecodeString(bytemp.Wp(1));
                                LPrintMechanism(null, resultDN, debugString);

                                /* get diagnostic message */
                                resultDescription = DecodeString(bytemp.Wp(2));

                                if (resultDescription.Length == 0)
                                    resultDescription = ResultCodeMessage(resultCode);
                                else
                                    LPrintMechanism("desc", resultDescription, debugString);

                                // saslBindInProgress: element 3 holds the server token for the
                                // next round, and uxw.P(true) lets the bind loop in DoConnEvents
                                // compute and send it.
                                if (resultCode == ResultSaslBindInProgress)
                                {
                                    saslToken = bytemp.Wp(3);
                                    LPrintMechanism("saslToken", EncodeHex(saslToken), debugString);
                                    if (uxw != null)
                                    {
                                        uxw.P(true);
                                    }
                                }
                                else
                                {
                                    // Referrals are optional in a result, so a missing element is
                                    // ignored.
                                    try
                                    {
                                        ParseReferences(ResponseSearchDone, bytemp.Wy(3), nTmpAction);
                                    }
                                    catch (Exception) { }

                                    // Search done is finished in the third switch, which first
                                    // checks for another page; every other result fires FireResult
                                    // and calls uxw.P(true) here.
                                    if (kSub != ResponseSearchDone)
                                    {
                                        FireResult(nTmpAction, resultDN, resultCode, resultDescription);
                                        searchReferences = new eaa();
                                        if (uxw != null)
                                        {
                                            uxw.P(true);
                                        }
                                    }
                                }
                                break;
                            }
                        case ResponseSearchReference:
                            ParseReferences(ResponseSearchReference, bytemp, nTmpAction);
                            break;
                        case ResponseSearchEntry:
                            {
                                resultDN = DecodeString(bytemp.Wp(0));
                                LPrintMechanism(null, resultDN, debugString);

                                ParseEntryAttributes(bytemp.Wy(1));

                                // Entries are routed by the action that started the search: the
                                // list calls fire their own events built from named attributes,
                                // and plain searches fire FireSearchResult unless DoListUserGroups
                                // has set suppressSearchResults.
                                if (action == ActionListGroups)
                                {
                                    FireGroupList(GetAttributeValue("name"), GetAttributeValue("description"), GetAttributeValue("distinguishedName"));
                                }
                                else if (action == ActionListGroupMembers)
                                {
                                    FireUserList(GetAttributeValue("name"), GetAttributeValue("description"), GetAttributeValue("lastLogon"),
                                            GetAttributeValue("memberOf"), GetAttributeValue("distinguishedName"));
                                }
                                else if (action == ActionListComputers)
                                {
                                    string strLogonCount = GetAttributeValue("logonCount");
                                    // An empty logonCount gives 0; any other text goes through
                                    // int.Parse.
                                    int lLogonCount = strLogonCount.Length == 0 ? 0 : int.Parse(strLogonCount);
                                    FireComputerList(GetAttributeValue("name"), GetAttributeValue("operatingSystem"), GetAttributeValue("lastLogon"),
                                        lLogonCount, GetAttributeValue("distinguishedName"));
                                }
                                else
                                {
                                    if (!suppressSearchResults)
                                    {
                                        FireSearchResult(nTmpAction, resultDN);
                                    }
                                }
                                break;
                            }
                        case ResponseExtended:
                            {
                                resultCode = bytemp.WB(0);
                                LPrintMechanism(ResultCodeToString(resultCode), null, debugString);

                                resultDN = DecodeString(bytemp.Wp(1));
                                LPrintMechanism(null, resultDN, debugString);

                                resultDescription = DecodeString(bytemp.Wp(2));

                                if (resultDescription.Length == 0)
                                    resultDescription = ResultCodeMessage(resultCode);
                                else
                                    LPrintMechanism("desc", resultDescription, debugString);

                                // Name and value are optional in the reply; a missing one becomes
                                // empty.
                                try
                                {
                                    extendedName = bytemp.Wp(3);
                                }
                                catch (euS)
                                {
                                    extendedName = euP.xtg;
                                }

                                try
                                {
                                    extendedValue = bytemp.Wp(4);
                                }
                                catch (euS)
                                {
                                    extendedValue = euP.xtg;
                                }

                                // During StartTLS the reply is handled here instead of fired: a
                                // name other than the StartTLS OID or a non-zero result passes an
                                // error 336 to Sp; otherwise xW() runs and state 2 lets the wait
                                // in Sp end.
                                if (explicitSslState == 1)
                                {
                                    if (extendedName.Length != 0 && !euL.X(extendedName, StartTlsOid))
                                    {
                                        Sp(new euS(336, "Protocol error."));
                                    }
                                    else if (resultCode != ResultSuccess)
                                    {
                                        string strException = "Cannot establish secure connection. Server error code [" + resultCode + "]";
                                        Sp(new euS(336, strException));
                                    }
                                    else
                                    {
                                        this.xW();
                                        explicitSslState = 2;
                                    }
                                    // Both are cleared so StartTLS values never appear as the
                                    // result of a later extended request.
                                    extendedValue = euP.xtg;
                                    extendedName = extendedValue;
                                }
                                else
                                    FireExtendedResponse(nTmpAction, resultDN, resultCode, resultDescription, xts.c(extendedName), extendedValue);

                                if (uxw != null)
                                {
                                    uxw.P(true);
                                }
                                break;
                            }
                        default:
                            {
                                // Any other tag records 336 with a description naming the tag,
                                // passes the error to Sp and calls ra(xtt).
                                resultCode = 336;
                                resultDescription = "unknown response type: " + bytemp.X() + ".";
                                LPrintMechanism(resultDescription, null, debugString);

                                Sp(new euS(336, "LDAP protocol error. " + resultDescription));
                                this.ra(xtt);
                                break;
                            }
                    }

                    // Controls sit at element 2 of the message and are optional; extended replies,
                    // search entries and references have theirs left unread.
                    switch (kSub)
                    {
                        case ResponseBind:
                        case ResponseModify:
                        case ResponseAdd:
                        case ResponseDelete:
                        case ResponseModifyDN:
                        case ResponseCompare:
                            try
                            {
                                ParseResponseControls(by.Wy(2));
                            }
                            catch (euS) { }
                            break;
                        case ResponseSearchDone:
                            {
                                // Cleared first so a reply without a paged-results control counts
                                // as the last page.
                                pageCookie = euP.xtg;

                                try
                                {
                                    ParseResponseControls(by.Wy(2));
                                }
                                catch (euS) { }

                                // A non-empty cookie means more pages. FireSearchPage runs first
                                // and may set cancel[0]; the next page is requested only when
                                // pagingControl is built and not cancelled, sent with no MQe so
                                // uxw stays unset and the caller keeps waiting until a later
                                // search done. Otherwise uxw.P(true) is called here.
                                if (pageCookie.Length != 0)
                                {
                                    LPrintMechanism("pageCookie", EncodeHex(pageCookie), debugString);
                                    bool[] cancel = new bool[1];
                                    FireSearchPage(nTmpAction, resultDN, resultCode, resultDescription, cancel);

                                    //Do paging searches until finished
                                    if (pagingControl.X() != 0 && !cancel[0])
                                    {
                                        BuildPagingControl();
                                        try
                                        {
                                            searchPaging = true;
                                            doOutLoop(ActionSearch, null);
                                        }
                                        finally
                                        {
                                            searchPaging = false;
                                        }
                                    }
                                    else
                                    {
                                        if (uxw != null)
                                        {
                                            uxw.P(true);
                                        }
                                    }
                                }
                                else
                                {
                                    // Last page or unpaged search: fires FireSearchComplete,
                                    // rebuilds pagingControl with the now empty cookie so the next
                                    // search starts at page one, drops references and calls
                                    // uxw.P(true).
                                    FireSearchComplete(nTmpAction, resultDN, resultCode, resultDescription);
                                    BuildPagingControl();
                                    searchReferences = new eaa();
                                    if (uxw != null)
                                    {
                                        uxw.P(true);
                                    }
                                }
                                break;
                            }
                    }

                    // Direction 1 marks received traffic; doOutLoop traces sent traffic with 0.
                    this.FirePITrail(1, debugString.vT(), this.formatPIData(by.t));
                }
            }
            catch (euS e)
            {
                this.ra(e);
            }
            // Runs after a normal end or a caught euS, but not after the early return when vO() is
            // false.
            inputBuffer.d();
        }

        // EVENTS
        public override void QB(int code, string description)
        {
            // The connection events and every Fire* method below forward to wrapper only when one
            // was set, so with none the events are dropped; NN does not pass extra on.
            if (wrapper != null)
            {
                wrapper.FireConnected(code, description);
            }
        }

        public override void NN(string connectionEvent, int statusCode, string description, string extra)
        {
            if (wrapper != null)
            {
                wrapper.FireConnectionStatus(connectionEvent, statusCode, description);
            }
        }

        public override void QQ(int code, string description)
        {
            if (wrapper != null)
            {
                wrapper.FireDisconnected(code, description);
            }
        }

        public override void FireError(int code, string description)
        {
            if (wrapper != null) wrapper.FireError(code, description);
        }

        public void FireResult(int msgId, string resultDn, int code, string description)
        {
            if (wrapper != null)
            {
                wrapper.FireResult(msgId, resultDn, code, description);
            }
        }

        public void FireSearchResult(int msgId, string resultDn)
        {
            if (wrapper != null)
            {
                wrapper.FireSearchResult(msgId, resultDn);
            }
        }

        public void FireSearchResultReference(int msgId, string url)
        {
            if (wrapper != null)
            {
                wrapper.FireSearchResultReference(msgId, url);
            }
        }

        public void FireSearchComplete(int msgId, string resultDn, int code, string description)
        {
            if (wrapper != null)
            {
                wrapper.FireSearchComplete(msgId, resultDn, code, description);
            }
        }

        public void FireSearchPage(int msgId, string resultDn, int code, string description, bool[] cancel)
        {
            // cancel is an array so the handler can set cancel[0]; with no wrapper it stays false
            // and paging continues.
            if (wrapper != null)
            {
                wrapper.FireSearchPage(msgId, resultDn, code, description, cancel);
            }
        }

        public void FireExtendedResponse(int msgId, string resultDn, int code, string description, string name, byte[] value)
        {
            if (wrapper != null)
            {
                wrapper.FireExtendedResponse(msgId, resultDn, code, description, name, value);
            }
        }

        public void FirePITrail(int direction, string description, string message)
        {
            if (wrapper != null)
            {
                wrapper.FirePITrail(direction, description, message);
            }
        }

        public void FireGroupList(string name, string description, string distinguishedName)
        {
            if (wrapper != null)
            {
                wrapper.FireGroupList(name, description, distinguishedName);
            }
        }

        public void FireUserList(string name, string description, string lastLogon, string memberOf, string distinguishedName)
        {
            if (wrapper != null)
            {
                wrapper.FireUserList(name, description, lastLogon, memberOf, distinguishedName);
            }
        }

        public void FireComputerList(string name, string operatingSystem, string lastLogon, int logonCount, string distinguishedName)
        {
            if (wrapper != null)
            {
                wrapper.FireComputerList(name, operatingSystem, lastLogon, logonCount, distinguishedName);
            }
        }

        /// <summary>
        /// OIDs kept as bytes from euT.JP so they can be written into controls and compared with
        /// received bytes through euL.X.
        /// </summary>
        private static byte[] PagedResultsOid = euT.JP("1.2.840.113556.1.4.319");
        private static byte[] SortOid = euT.JP("1.2.840.113556.1.4.473");
        private static byte[] StartTlsOid = euT.JP("1.3.6.1.4.1.1466.20037");
    }
}
