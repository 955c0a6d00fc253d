/*
 * Partial LDAP client connection that keeps session options (base DN, credentials, limits, paging,
 * sorting, referrals, TLS and SASL settings) and turns some of them into encoded request controls.
 * SetSortKeys fills responseBuffer with a sort control and BuildPagingControl fills headerBuffer
 * with a paging control; ReadResponseControls stores the server's paging cookie back into
 * pageCookie and records the other controls it reads. Text is encoded as UTF-8 from protocol
 * version 3 and through other StringUtil routines below that. Under SASL sealing, outgoing data is
 * wrapped with sendSequence and length-prefixed, and incoming frames are buffered and unwrapped
 * with receiveSequence, so both counters must advance in step with the peer. StartTLS and SASL
 * bind rounds run as hand-written async state machines, and pendingBytes carries each bind token
 * into the next round.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using Common;

namespace TlsHandshake
{
	internal partial class LdapConnection : TransferSession
	{
		/* fields */
		private static byte[] PagedResultsOid = StringUtil.EncodeLabel("1.2.840.113556.1.4.319");
		private static byte[] SortRequestOid = StringUtil.EncodeLabel("1.2.840.113556.1.4.473");
		private static byte[] StartTlsOid = StringUtil.EncodeLabel("1.3.6.1.4.1.1466.20037");

		/* methods */

		internal void EnsureReferral(int index)
		{
			// Valid indexes run from 0 to Count - 1; any other value, negative included, throws
			// error 202 instead of touching the list.
			if(index < 0 || index >= controlList.Count)
			{
				throw new MailException(202,"Invalid LDAPReferenceIndex.");
			}
			// A null slot gets a new TextAttributeValue passed to _Vig with the same index, so the
			// slot is filled before a caller uses it.
			if(controlList[index] == null)
			{
				controlList._Vig(new TextAttributeValue(), index);
			}
		}

		/// <summary>
		/// Returns the live list rather than a copy, so changes made by the caller show up in
		/// GetReferralCount and EnsureReferral.
		/// </summary>
		public ObjectList GetReferrals()
		{
			return controlList;
		}
		
		public int GetReferralCount()
		{
			return controlList.Count;
		}

		public string GetBaseDn()
		{
			return baseDn;
		}
		
		/// <summary>
		/// Null is stored as an empty string, so GetBaseDn never returns null; the principal and
		/// password setters follow the same rule.
		/// </summary>
		public void SetBaseDn(string value)
		{
			baseDn = (value == null) ? "" : value;
		}
		
		public bool GetConnected()
		{
			return connected;
		}
		
		public void SetConnected(bool value)
		{
			connected = value;
		}

		public int GetConnectTimeout()
		{
			return connectTimeout;
		}
		
		public void SetConnectTimeout(int value)
		{
			connectTimeout = value;
		}
		
		public string GetPrincipal()
		{
			return filter;
		}
		
		public void SetPrincipal(string value)
		{
			filter = (value == null) ? "" : value;
		}
		
		public string GetPassword()
		{
			return password;
		}
		
		public void SetPassword(string value)
		{
			password = (value == null) ? "" : value;
		}
		
		public void SetSignSession(bool value)
		{
			signSession = value;
		}
		
		public bool GetSignSession()
		{
			return signSession;
		}
		
		/// <summary>
		/// The SASL settings are kept on bindState rather than on this class, and the Kerberos bind
		/// path reads its user name from there.
		/// </summary>
		public void SetSaslUserName(string value)
		{
			bindState._dpb(value);
		}
		
		public string GetSaslUserName()
		{
			return bindState._MfG();
		}
		
		public void SetSaslSealLevel(int value)
		{
			bindState._YFD(value);
		}
		
		public int GetSaslSealLevel()
		{
			return bindState._MOg();
		}
		
		public void SetSaslSigning(bool value)
		{
			bindState._urj(value);
		}
		
		public bool GetSaslSigning()
		{
			return bindState._FbE();
		}
		
		public override void SetTimeout7(int value)
		{
			// Values 6 and 7 pass unchanged, and any other value outside 0..3 becomes 0: 2 stays
			// 2, 5 becomes 0, -1 becomes 0.
			if(value != 6 && value != 7)
			{
				if(value < 0 || value >= 4)
				{
					value = 0;
				}
			}
			base.SetTimeout7(value);
		}

		public override string GetEncodingName2()
		{
			// Protocol version 3 and above always reports UTF-8, matching the branch chosen by
			// BytesToString and StringToBytes.
			if(protocolVersion >= 3)
			{
				return "UTF-8";
			}
			return EncodingHelper._Dqi();
		}

		public int GetReferralLevel()
		{
			return referralLevel;
		}

		public string GetHostName()
		{
			return hostName;
		}

		public string GetRealm()
		{
			return realm;
		}

		public int GetSizeLimit()
		{
			return sizeLimit2;
		}
		
		public void SetSizeLimit(int value)
		{
			sizeLimit2 = value;
		}
		
		public bool GetAutoBind()
		{
			return autoBind;
		}
		
		public void SetAutoBind(bool value)
		{
			autoBind = value;
		}
		
		public int GetMessageLimit()
		{
			return messageLimit;
		}
		
		public void SetMessageLimit(int value)
		{
			messageLimit = value;
		}
		
		public int GetTimeLimit()
		{
			return timeLimit;
		}
		
		public void SetTimeLimit(int value)
		{
			timeLimit = value;
		}
		
		public int GetDerefPolicy()
		{
			return derefPolicy;
		}
		
		public void SetDerefPolicy(int value)
		{
			derefPolicy = value;
		}
		
		public string GetTargetHost()
		{
			return GetRemoteHost();
		}
		
		public void SetTargetHost(string value)
		{
			SetRemoteHost(value);
		}
		
		public int GetServerPort()
		{
			return GetRemotePort();
		}
		
		public void SetServerPort(int value)
		{
			SetRemotePort(value);
		}

		/// <summary>
		/// Splits text into tokens read in pairs, name then value, and adds one entry to each list
		/// for every pair.
		/// </summary>
		public void ParseAttributeList(string text, ObjectList names, ObjectList values)
		{
			TokenReader reader = new TokenReader(text);
			Base64Armor codec = new Base64Armor(null, _pMe);

			codec._fSG(8);
			names._o3f(0);
			values._o3f(0);

			while(reader._bJj())
			{
				string name = reader._iu();
				byte[] value = LicenseChecker.Empty;
				// When the text ends on a name with no value token after it, that name is paired
				// with an empty byte array.
				if(reader._bJj())
				{
					// The value token goes through the Base64Armor codec set up with _fSG(8) and
					// run in mode 1, and the codec output is stored as bytes.
					codec._7Nf(StringUtil.EncodeLabel(reader._iu()));
					codec._C1D(1);
					value = codec._8BE();
				}
				names.Add(StringUtil.EncodeLabel(name));
				values.Add(value);
			}
		}

		/// <summary>
		/// Builds a single space-separated line of alternating name and codec-encoded value tokens;
		/// names and values must have equal lengths, because values is read at every index of
		/// names.
		/// </summary>
		public string FormatAttributes(ObjectList names, ObjectList values)
		{
			TextBuilder builder = new TextBuilder();
			Base64Armor codec = new Base64Armor(null, _pMe);
			codec._fSG(8);
			for (int i = 0; i < names.Count; i++)
			{
				codec._qSA((byte[]) values[i]);
				codec._C1D(2);
				if (i > 0)
				{
					builder.AppendChar(' ');
				}
				builder.AppendString(StringUtil._PQG((byte[]) names[i]));
				builder.AppendChar(' ');
				byte[] encoded = codec._aPC();
				// An empty encoding is written as "-" so every name still has a value token after
				// it; names [cn, sn] with values [x, empty] give "cn <encoded x> sn -".
				string text = (encoded.Length > 0) ? StringUtil._PQG(encoded) : "-";
				builder.AppendString(text);
			}
			return builder.ToText();
		}

		public string GetSortKeys()
		{
			return sortKeys;
		}
		
		/// <summary>
		/// Rebuilds the sort control from a space-separated key list such as "-cn/caseIgnoreMatch
		/// sn": here cn is sorted in reverse using rule caseIgnoreMatch, and sn is sorted forward
		/// with no rule.
		/// </summary>
		public void SetSortKeys(string value)
		{
			// responseBuffer is replaced before the empty check, so an empty or blank value clears
			// any sort control set earlier.
			responseBuffer = new Asn1Node();
			sortKeys = StringUtil._qkC(value);
			if (sortKeys.Length == 0)
			{
				return;
			}
			TokenReader tokens = new TokenReader(StringUtil._qkC(sortKeys));
			Asn1Node sortList = new Asn1Node();
			while (tokens._bJj())
			{
				string orderingRule = null;
				string attribute = tokens._iu();
				// A leading "-" marks the key as reversed, and it is stripped before the ordering
				// rule is looked for.
				bool reverse = attribute.StartsWith("-", StringComparison.Ordinal);
				if (reverse)
				{
					attribute = StringUtil._05G(attribute, 1);
				}
				// Text after the first "/" is the ordering rule and the text before it is the
				// attribute; "cn/rule" gives attribute cn and rule "rule".
				int slash = attribute.IndexOf("/", StringComparison.Ordinal);
				if (slash != -1)
				{
					orderingRule = StringUtil._05G(attribute, slash + 1);
					attribute = StringUtil._Cad(attribute, 0, slash);
				}
				Asn1Node sortKey = new Asn1Node();
				sortKey._7kD(EncodingHelper._ysG(attribute));
				if (orderingRule != null)
				{
					// The ordering rule is written only when present, under ControlValueTag, while
					// the reverse flag is always written under CriticalityTag, false included.
					sortKey._izh(EncodingHelper._ysG(orderingRule), ControlValueTag);
				}
				sortKey._S8f(reverse, CriticalityTag);
				sortKey._4zh();
				sortList._DYF(sortKey);
			}
			sortList._4zh();
			// The finished control is the sort OID, a false flag, and the encoded key list from
			// _yXg, all written into responseBuffer.
			responseBuffer._7kD(SortRequestOid);
			responseBuffer._xBI(false);
			responseBuffer._7kD(sortList._yXg());
			responseBuffer._4zh();
		}

		/// <summary>
		/// headerBuffer is replaced on every call, so a page size of 0 leaves it empty and no
		/// paging control is built.
		/// </summary>
		internal void BuildPagingControl()
		{
			headerBuffer = new Asn1Node();
			if (pageSize == 0)
			{
				return;
			}
			Asn1Node control = new Asn1Node();
			// The page size is followed by the current pageCookie, which is empty for the first
			// page and is later set from the server's reply in ReadResponseControls.
			control._KLF(pageSize);
			control._7kD(pageCookie);
			control._4zh();
			headerBuffer._7kD(PagedResultsOid);
			headerBuffer._xBI(false);
			headerBuffer._7kD(control._yXg());
			headerBuffer._4zh();
		}

		public int GetPageSize()
		{
			return pageSize;
		}
		
		public void SetPageSize(int value)
		{
			pageSize = value;
			// Changing the page size discards the saved cookie, so paging starts again from the
			// first page with the new size.
			pageCookie = LicenseChecker.Empty;
			BuildPagingControl();
		}

		/// <summary>
		/// Maps an LDAP result code to a bracketed label: 49 gives "[invalid credentials]" and 0
		/// gives "[ok]".
		/// </summary>
		internal static string DescribeResultCode(int code)
		{
			switch(code)
			{
				/* DAP Error Codes */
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
			// Codes without a case, such as 9 or 70, give an empty string rather than an error.
			return "";
		}

		/// <summary>
		/// Walks the response controls by index until reading the next one throws, saves the paging
		/// cookie, and adds every other control's OID and value to responseControlOids and
		/// responseControlValues.
		/// </summary>
		internal void ReadResponseControls(Asn1Node controls)
		{
			Asn1Node control;
			Asn1Node value = null;
			byte[] oid;
			byte[] controlValue;
			int index = 0;

			while (true)
			{
				try
				{
					// Running past the last control throws MailException, which is caught below
					// and ends the loop; this is the loop's only exit.
					control = controls._kmF(index);
					oid = control._iXi(0);
					int position = 1;
					try
					{
						value = control._kmF(position);
					}
					catch (MailException)
					{
					}
					// When the node at position 1 returns 1 from _5GD, the value is read from
					// position 2 instead; a failed lookup here is ignored and leaves value
					// unchanged.
					if (value != null && value._5GD() == 1)
					{
						try
						{
							value = control._kmF(++position);
						}
						catch (MailException)
						{
						}
					}
					// With no value node found, the control is recorded with an empty value
					// instead of null.
					controlValue = (value != null) ? control._iXi(position) : LicenseChecker.Empty;
				}
				catch (MailException)
				{
					break;
				}
				try
				{
					// For the paging control, element 1 of its value becomes the new pageCookie
					// for the next paged request.
					if (ByteBuffer.ArrayEquals(oid, PagedResultsOid))
					{
						value._Qo();
						pageCookie = value._iXi(1);
						// While headerBuffer has content per _5GD, the paging control is used only
						// for its cookie and is not added to the recorded controls.
						if (headerBuffer._5GD() != 0)
						{
							index++;
							continue;
						}
					}
					responseControlOids.Add(oid);
					responseControlValues.Add(controlValue);
				}
				catch (MailException)
				{
				}
				index++;
			}
		}

		/// <summary>
		/// Each of these wrappers fills a state machine struct, sets State to -1 (not started), and
		/// calls Builder.Start, which runs the machine until its first await that cannot finish at
		/// once; the returned task completes when the machine ends.
		/// </summary>
		private Task ExecuteOperationAsync(int searchScope, Asn1Node request, int messageId)
		{
			AttributeLoadStateMachine machine = default(AttributeLoadStateMachine);
			machine.Builder = AsyncTaskMethodBuilder.Create();
			machine.Connection = this;
			machine.SearchScope = searchScope;
			machine.Request = request;
			machine.MessageId = messageId;
			machine.State = -1;
			machine.Builder.Start(ref machine);
			return machine.Builder.Task;
		}

		/// <summary>
		/// When the modification holds an original string, its bytes are rebuilt with this
		/// connection's version-dependent encoding before either form is returned, and the
		/// connection is passed to SetSchema.
		/// </summary>
		public byte[] EncodeRequest(DirectoryAttributeModification modification, bool raw)
		{
			if(modification.GetOriginalString() != null)
			{
				byte[] bytes = StringToBytes(modification.GetOriginalString());
				modification.SetRawValues(bytes);
				modification.SetSchema(this);
			}
			// raw false returns GetValues and raw true returns GetRawValues.
			if(!raw)
			{
				return modification.GetValues();
			}
			return modification.GetRawValues();
		}
		
		public string BytesToString(byte[] value)
		{
			// Version 3 and above uses one StringUtil routine and older versions another;
			// StringToBytes makes the same split, so bytes made by one are read back by the
			// matching branch of the other.
			if(protocolVersion >= 3)
			{
				return StringUtil._JM(value);
			}
			return StringUtil._FXI(value);
		}
		
		public byte[] StringToBytes(string value)
		{
			if(protocolVersion >= 3)
			{
				return StringUtil._SE(value);
			}
			return StringUtil._1wG(value);
		}

		public bool GetReferralsEnabled()
		{
			return referralsEnabled;
		}
		
		public void SetReferralsEnabled(bool value)
		{
			referralsEnabled = value;
		}

		public bool GetTlsEnabled()
		{
			return tlsEnabled;
		}
		
		public void SetTlsEnabled(bool value)
		{
			tlsEnabled = value;
		}

		public override Task SendPayloadAsync(byte[] payload, bool flush)
		{
			BuilderHolder machine = default(BuilderHolder);
			machine.Builder = AsyncTaskMethodBuilder.Create();
			machine.Owner = this;
			machine.Payload = payload;
			machine.State = -1;
			machine.Builder.Start(ref machine);
			return machine.Builder.Task;
		}

		/// <summary>
		/// Starts both sealing sequence numbers at 0 and drops any partial incoming frame; the SASL
		/// bind calls this on its first round when sealing is on.
		/// </summary>
		private void ResetSealing()
		{
			sendSequence = 0;
			receiveSequence = 0;
			receiveBuffer = new ByteBuffer();
		}

		/// <summary>
		/// True only when saslSealing is set and either mode 2 is active, or mode 3 or 6 is active
		/// without a signed session; mode 3 with SetSignSession(true) gives false.
		/// </summary>
		private bool NeedsSaslSealing()
		{
			return (saslSealing && (GetTimeout6() == 2 || ((GetTimeout6() == 3 || GetTimeout6() == 6) && !GetSignSession())));
		}

		/// <summary>
		/// Wraps the data with the current send sequence number, then increments it so each sealed
		/// message uses the next number.
		/// </summary>
		private byte[] SealMessage(byte[] data)
		{
			byte[] wrapped = StringUtil._djj(WrapNtlmToken(data, sendSequence, true));
			sendSequence++;
			ByteBuffer2 output = new ByteBuffer2();
			// The wrapped length is written ahead of the wrapped bytes, matching the
			// length-prefixed frames that UnsealMessage reads.
			output._7rg(wrapped.Length);
			output._IhC(wrapped);
			return output._9RC();
		}

		/// <summary>
		/// Each frame is a 4-byte length header followed by that many sealed bytes. With 24 bytes
		/// buffered, holding frames of lengths 10 and 6, the first pass needs 14 bytes and removes
		/// them, the recursive pass finds 10 bytes, which is at least 4 + 6, and unwraps the second
		/// frame, and the two results are joined in order.
		/// </summary>
		private byte[] UnsealMessage(byte[] data)
		{
			// Incoming data may hold a partial frame or several frames. Bytes are added to this
			// buffer, and null is returned until one whole frame is present. Further whole frames
			// are unwrapped in the same call; a partial frame stays buffered for the next call.
			receiveBuffer.AppendBytes(data);
			// Fewer than 4 bytes means the length header itself is incomplete, so nothing is
			// consumed yet.
			if (receiveBuffer.GetLength() < 4) {
				return null; // too small
			}
			ByteBuffer2 header = new ByteBuffer2(receiveBuffer.GetRange(0, 4));
			int length = header._OJd();
			if (receiveBuffer.GetLength() < 4 + length) {
				return null; // too small
			}
			string sealedText = StringUtil._PQG(StringUtil._TdC(receiveBuffer.GetRange(4, 4 + length), false));
			// The whole frame is removed before it is unwrapped, so the recursive call below
			// starts at the next frame's header.
			receiveBuffer.RemoveRange(0, 4 + length);
			bool[] flags = new bool[1];
			string unsealed = UnwrapNtlmToken(sealedText, receiveSequence, flags);
			// The receive sequence advances once per frame and must match the peer's send order,
			// so frames cannot be skipped or reordered.
			receiveSequence++;
			byte[] result = StringUtil._djj(unsealed);
			// Any further whole frames already buffered are unwrapped and appended in order.
			byte[] next = UnsealMessage(LicenseChecker.Empty);
			if (next != null)
			{
				byte[] joined = new byte[result.Length + next.Length];
				Array.Copy(result, 0, joined, 0, result.Length);
				Array.Copy(next, 0, joined, result.Length, next.Length);
				result = joined;
			}
			return result;
		}

		public override Task SendReplyAsync(int computerId, string computerName)
		{
			ConnectedStateMachine machine = default(ConnectedStateMachine);
			machine.Builder = AsyncTaskMethodBuilder.Create();
			machine.Owner = this;
			machine.ComputerId = computerId;
			machine.ComputerName = computerName;
			machine.State = -1;
			machine.Builder.Start(ref machine);
			return machine.Builder.Task;
		}

		public override Task ConnectThroughProxyAsync(string connectionId, int statusCode, string message, string detail, CancellationToken cancellation)
		{
			ConnectionStatusStateMachine machine = default(ConnectionStatusStateMachine);
			machine.Builder = AsyncTaskMethodBuilder.Create();
			machine.Owner = this;
			machine.ConnectionId = connectionId;
			machine.StatusCode = statusCode;
			machine.Message = message;
			machine.Cancellation = cancellation;
			machine.State = -1;
			machine.Builder.Start(ref machine);
			return machine.Builder.Task;
		}

		public override Task SendAuthenticationAsync(int clientId, string reason)
		{
			CompareMachine machine = default(CompareMachine);
			machine.Builder = AsyncTaskMethodBuilder.Create();
			machine.Owner = this;
			machine.ClientId = clientId;
			machine.Reason = reason;
			machine.State = -1;
			machine.Builder.Start(ref machine);
			return machine.Builder.Task;
		}

		public override Task OpenTunnelAsync(int clientId, string message, CancellationToken cancellation)
		{
			DeleteMachine machine = default(DeleteMachine);
			machine.Builder = AsyncTaskMethodBuilder.Create();
			machine.Owner = this;
			machine.ClientId = clientId;
			machine.Message = message;
			machine.Cancellation = cancellation;
			machine.State = -1;
			machine.Builder.Start(ref machine);
			return machine.Builder.Task;
		}

		/// <summary>
		/// Errors are reported only when connectionInfo is set, and the call blocks until the
		/// FireError task finishes.
		/// </summary>
		public override void OnProxyError(int code, string description)
		{
			if (connectionInfo != null)
			{
				SyncExtensions.WaitSync(connectionInfo.FireError(code, description, _NRH()));
			}
		}

		public virtual Task ModifyDnAsync(int requestId, string status, int count, string body)
		{
			ModifyDnMachine machine = default(ModifyDnMachine);
			machine.Builder = AsyncTaskMethodBuilder.Create();
			machine.Owner = this;
			machine.RequestId = requestId;
			machine.Status = status;
			machine.Count = count;
			machine.Body = body;
			machine.State = -1;
			machine.Builder.Start(ref machine);
			return machine.Builder.Task;
		}

		public virtual Task SetPasswordAsync(int searchId, string hit)
		{
			SearchResultStateMachine machine = default(SearchResultStateMachine);
			machine.Builder = AsyncTaskMethodBuilder.Create();
			machine.Owner = this;
			machine.SearchId = searchId;
			machine.Hit = hit;
			machine.State = -1;
			machine.Builder.Start(ref machine);
			return machine.Builder.Task;
		}

		public virtual Task RenameAsync(int searchId, string referenceId)
		{
			RenameMachine machine = default(RenameMachine);
			machine.Builder = AsyncTaskMethodBuilder.Create();
			machine.Owner = this;
			machine.SearchId = searchId;
			machine.ReferenceId = referenceId;
			machine.State = -1;
			machine.Builder.Start(ref machine);
			return machine.Builder.Task;
		}

		public virtual Task AddEntryAsync(int searchId, string query, int total, string cursor)
		{
			AddEntryMachine machine = default(AddEntryMachine);
			machine.Builder = AsyncTaskMethodBuilder.Create();
			machine.Owner = this;
			machine.SearchId = searchId;
			machine.Query = query;
			machine.Total = total;
			machine.Cursor = cursor;
			machine.State = -1;
			machine.Builder.Start(ref machine);
			return machine.Builder.Task;
		}

		public virtual Task SearchPageAsync(int searchId, string query, int pageIndex, string cursor, bool[] flags)
		{
			SearchPageMachine machine = default(SearchPageMachine);
			machine.Builder = AsyncTaskMethodBuilder.Create();
			machine.Owner = this;
			machine.SearchId = searchId;
			machine.Query = query;
			machine.PageIndex = pageIndex;
			machine.Cursor = cursor;
			machine.Flags = flags;
			machine.State = -1;
			machine.Builder.Start(ref machine);
			return machine.Builder.Task;
		}

		public virtual Task ExtendedRequestAsync(int requestId, string name, int index, string label, string detail, byte[] payload)
		{
			ExtendedRequestMachine machine = default(ExtendedRequestMachine);
			machine.Builder = AsyncTaskMethodBuilder.Create();
			machine.Owner = this;
			machine.RequestId = requestId;
			machine.Name = name;
			machine.Index = index;
			machine.Label = label;
			machine.Detail = detail;
			machine.Payload = payload;
			machine.State = -1;
			machine.Builder.Start(ref machine);
			return machine.Builder.Task;
		}

		public virtual Task SaslBindAsync(int sessionId, string trail, string details)
		{
			PITrailStateMachine machine = default(PITrailStateMachine);
			machine.Builder = AsyncTaskMethodBuilder.Create();
			machine.Owner = this;
			machine.SessionId = sessionId;
			machine.Trail = trail;
			machine.Details = details;
			machine.State = -1;
			machine.Builder.Start(ref machine);
			return machine.Builder.Task;
		}

		public virtual Task NtlmBindAsync(string groupId, string filter, string cursor)
		{
			GroupListStateMachine machine = default(GroupListStateMachine);
			machine.Builder = AsyncTaskMethodBuilder.Create();
			machine.Owner = this;
			machine.GroupId = groupId;
			machine.Filter = filter;
			machine.Cursor = cursor;
			machine.State = -1;
			machine.Builder.Start(ref machine);
			return machine.Builder.Task;
		}

		public virtual Task ReferralBindAsync(string name, string email, string role, string region, string cursor)
		{
			ReferralBindMachine machine = default(ReferralBindMachine);
			machine.Builder = AsyncTaskMethodBuilder.Create();
			machine.Owner = this;
			machine.Name = name;
			machine.Email = email;
			machine.Role = role;
			machine.Region = region;
			machine.Cursor = cursor;
			machine.State = -1;
			machine.Builder.Start(ref machine);
			return machine.Builder.Task;
		}

		public virtual Task SessionStartAsync(string siteName, string groupName, string filter, int pageSize, string cursor)
		{
			ComputerListStateMachine machine = default(ComputerListStateMachine);
			machine.Builder = AsyncTaskMethodBuilder.Create();
			machine.Owner = this;
			machine.SiteName = siteName;
			machine.GroupName = groupName;
			machine.Filter = filter;
			machine.PageSize = pageSize;
			machine.Cursor = cursor;
			machine.State = -1;
			machine.Builder.Start(ref machine);
			return machine.Builder.Task;
		}

		/// <summary>
		/// These private methods forward straight to the base class and are awaited by the state
		/// machines below.
		/// </summary>
		private Task<string> ReadResponseAsync(ConfigEntry entry)
		{
			return base.ProcessOptionAsync(entry);
		}

		private Task SendStartTlsAsync(bool enable)
		{
			return base.ChangeSecurityAsync(enable);
		}

		private Task ConnectAsync2()
		{
			return base.CompleteUploadAsync();
		}

		/// <summary>
		/// Runs the connect step and, when SecurityMode is 2, the StartTLS exchange, wrapped in a
		/// manual state machine; MoveNext uses state 0 for resuming after an await and -2 for
		/// finished.
		/// </summary>
		[StructLayout(LayoutKind.Auto)]
		private struct StartTlsStateMachine : IAsyncStateMachine
		{
			public int state;
			public AsyncTaskMethodBuilder builder;
			public LdapConnection connection;
			private ConfiguredTaskAwaitable.ConfiguredTaskAwaiter awaiter;

			void IAsyncStateMachine.MoveNext()
			{
				try
				{
					ConfiguredTaskAwaitable.ConfiguredTaskAwaiter current;
					// On resume the stored awaiter is taken and the field cleared before
					// GetResult, so a later fault still reaches the builder once.
					if (state == 0)
					{
						current = awaiter;
						awaiter = default(ConfiguredTaskAwaitable.ConfiguredTaskAwaiter);
						state = -1;
					}
					else
					{
						// The first pass starts RunAsync; when that task has not finished, the
						// awaiter is saved on the struct and the builder calls MoveNext again once
						// it completes.
						current = RunAsync(connection).ConfigureAwait(false).GetAwaiter();
						if (!current.IsCompleted)
						{
							state = 0;
							awaiter = current;
							builder.AwaitUnsafeOnCompleted(ref current, ref this);
							return;
						}
					}
					current.GetResult();
				}
				catch (Exception exception)
				{
					// Any exception ends the machine in state -2 and faults the returned task
					// instead of escaping MoveNext.
					state = -2;
					builder.SetException(exception);
					return;
				}
				state = -2;
				builder.SetResult();
			}

			private static async Task RunAsync(LdapConnection connection)
			{
				// When _zWB is set and no target host was given, the host defaults to the domain
				// controller returned by NativeMethods.
				if (connection._zWB && string.IsNullOrEmpty(connection.GetTargetHost()))
				{
					connection.SetTargetHost(NativeMethods.GetDefaultDomainController(null));
				}
				await connection.ConnectAsync2().ConfigureAwait(false);
				// Any security mode other than 2 ends here, after the plain connect.
				if (connection.SecurityMode != 2)
				{
					return;
				}
				// Negotiate explicit TLS
				connection._lKI = StartTlsOid;
				// messageId is set to 1 for the StartTLS request; the wait loop below depends on
				// it.
				connection._JmC = LicenseChecker.Empty;
				connection.messageId = 1;
				await connection.ChangeSecurityAsync(true).ConfigureAwait(false);
				try
				{
					// A failure carrying error code _u4d is rethrown with the explicit SSL
					// message, and other failures pass through unchanged.
					await connection.ProcessIndexAsync(_Tbi).ConfigureAwait(false);
				}
				catch (MailException ex)
				{
					if (ex.GetErrorCode() == _u4d)
					{
						throw new MailException(_u4d,"Explicit SSL Failed. Protocol Error.");
					}
					throw ex;
				}
				// _3aC is awaited again for as long as messageId is still 1; if the connection
				// drops first, the wait ends with the explicit SSL protocol error.
				while (connection.messageId == 1)
				{
					if (!connection.IsConnected3())
					{
						throw new MailException(_u4d,"Explicit SSL Failed. Protocol Error.");
					}
					await connection._3aC().ConfigureAwait(false);
				}
			}

			void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
			{
				builder.SetStateMachine(stateMachine);
			}
		}

		/// <summary>
		/// Computes the next SASL bind token from the server data in pendingBytes and stores the
		/// result back into pendingBytes, using the same state 0 and -2 pattern as the StartTLS
		/// machine.
		/// </summary>
		[StructLayout(LayoutKind.Auto)]
		private struct SaslBindStateMachine : IAsyncStateMachine
		{
			public int state;
			public AsyncTaskMethodBuilder builder;
			public LdapConnection connection;
			private ConfiguredTaskAwaitable.ConfiguredTaskAwaiter bindAwaiter;

			void IAsyncStateMachine.MoveNext()
			{
				try
				{
					ConfiguredTaskAwaitable.ConfiguredTaskAwaiter current;
					if (state == 0)
					{
						current = bindAwaiter;
						bindAwaiter = default(ConfiguredTaskAwaitable.ConfiguredTaskAwaiter);
						state = -1;
					}
					else
					{
						current = RunAsync(connection).ConfigureAwait(false).GetAwaiter();
						if (!current.IsCompleted)
						{
							state = 0;
							bindAwaiter = current;
							builder.AwaitUnsafeOnCompleted(ref current, ref this);
							return;
						}
					}
					current.GetResult();
				}
				catch (Exception exception)
				{
					state = -2;
					builder.SetException(exception);
					return;
				}
				state = -2;
				builder.SetResult();
			}

			private static async Task RunAsync(LdapConnection connection)
			{
				// A null pendingBytes marks the first round and is read as an empty challenge.
				string challenge = StringUtil._NrF(connection.pendingBytes == null ? LicenseChecker.Empty : connection.pendingBytes);
				string identity = "u:" + connection.GetBaseDn();
				string token = null;
				switch (connection.GetTimeout6())
				{
					// Mode 1 creates a new DigestAuthenticator2 only on the first round and reuses
					// that transport for later challenges, so rounds must run in order on one
					// connection.
					case 1:
						if (connection.pendingBytes == null)
						{
							connection.transport = new DigestAuthenticator2();
							connection.transport.SetCipherType(1);
							connection.transport.ProcessChallenge(challenge);
							token = connection.transport.BuildCredentials(connection.GetBaseDn(), connection.GetPassword(), identity);
						}
						else
						{
							connection.transport.ProcessChallenge(challenge);
							token = connection.transport.GetServerAuth();
						}
						break;
					case 2:
					case 3:
					case 6:
						// On the first round with sealing enabled, delegation and SecurityFlags
						// are set and the sealing counters are reset before any token exists.
						if (connection.pendingBytes == null && connection.saslSealing)
						{
							connection.AllowDelegation = true;
							connection.SecurityFlags = 65536;
							connection.ResetSealing();
						}
						// Mode 2 selects NTLM, and modes 3 and 6 select Kerberos.
						string mechanism = (connection.GetTimeout6() == 2) ? "NTLM" : "Kerberos";
						string servicePrincipal = connection.GetErrorMessage();
						// With no explicit service principal, "LDAP/" plus the remote host is
						// used; host ldap1 gives "LDAP/ldap1".
						if (servicePrincipal == null || servicePrincipal.Length == 0)
						{
							servicePrincipal = "LDAP/" + connection.GetRemoteHost();
						}
						if (StringUtil._f4b(mechanism, "Kerberos") && connection.GetSignSession())
						{
							string domain = await connection._YZf("Domain").ConfigureAwait(false);
							string userName = StringUtil._Hch(domain) ? connection.GetBaseDn() : (connection.GetBaseDn() + "@" + domain);
							connection.bindState._Puh(true);
							connection.bindState._HuI(userName);
							connection.bindState._5hH(connection.GetPassword());
							connection.bindState._SZg(servicePrincipal);
							// When no SASL user name was set, the remote host is used in its
							// place.
							if (StringUtil._Hch(connection.bindState._MfG()))
							{
								connection.bindState._dpb(connection.GetRemoteHost());
							}
							await connection.bindState._QRg().ConfigureAwait(false);
							token = StringUtil._PQG(connection.bindState._GYI());
						}
						else
						{
							token = connection.GenerateNtlmToken(mechanism, connection.GetBaseDn(), connection.GetPassword(), servicePrincipal, challenge);
						}
						break;
					default:
						break;
				}
				// A token is stored for the next round, while no token (any other mode, for
				// example) sets pendingBytes to null, which the next call reads as a first round.
				if (token != null)
				{
					connection.pendingBytes = StringUtil._55d(StringUtil.EncodeLabel(token));
				}
				else
				{
					connection.pendingBytes = null;
				}
			}

			void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
			{
				builder.SetStateMachine(stateMachine);
			}
		}

		[StructLayout(LayoutKind.Auto)]
		private partial struct OperationStateMachine : IAsyncStateMachine
		{
			/// <summary>
			/// State machine fields for a password operation: the owning connection, a common name,
			/// the old and new passwords, a DN kept across awaits, and the awaiter stored while it
			/// is suspended.
			/// </summary>
			public int State;
			public AsyncTaskMethodBuilder Builder;
			public LdapConnection Owner;
			public string CommonName;
			public string OldPassword;
			public string NewPassword;
			private string SavedDn;
			private ConfiguredTaskAwaitable.ConfiguredTaskAwaiter Awaiter;
		}
	}
}
