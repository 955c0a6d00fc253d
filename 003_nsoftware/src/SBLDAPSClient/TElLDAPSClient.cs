/*
 * Runs an LDAP client session over the connection inherited from TElSimpleSSLClient: it binds with
 * a simple DN and password or through a SASL exchange, then searches, deletes, adds, modifies and
 * unbinds. Each operation builds one request stamped with FCurrentMessageID and sends it with
 * SendRequest, which advances the ID. It then collects the replies with GetResponse and checks
 * their count, type and result code. GetResponse frames each reply from its encoded length prefix
 * and picks a message class from the type byte. Bind opens the connection, so it must come before
 * any other request, and Unbind closes it.
 */
using System;
using SBDumper;
using SBLDAPSCore;
using SBUtils;
using SBBaseClasses;
using SBSASL;
using SBSocket;
using SBStrUtils;
using SBStringList;
using SBCustomCertStorage;
using SBRandom;
using SBX509;
using SBConstants;
using SBSimpleSSL;

namespace SBLDAPSClient {
// The unit names of the other units' helpers, as this file calls them (SBUtils.SetLength, SBLDAPSCore.GetMessageLen, Dumper(), ...).
using SBUtils = SBUtils.__Global;
using SBStrUtils = SBStrUtils.__Global;
using SBLDAPSCore = SBLDAPSCore.__Global;
using SBRandom = SBRandom.__Global;
using SBBaseClasses = SBBaseClasses.__Global;
using static SBDumper.__Global;
using static SBUtils.__Global;
using static SBSASL.__Global;
using static SBLDAPSClient.__Global;

#region Next-gen types

/// <summary>
/// Uses the inherited Open, Close, Active, SendData, ReceiveData and CanReceive to carry the
/// encoded LDAP messages.
/// </summary>
[SBTypes.PopulateAsyncMethods(true)]
public class TElLDAPSClient : TElSimpleSSLClient
{
	/// <summary>
	/// ID written into the next request; SendRequest increments it only after the data has been
	/// sent, so a failed send leaves it unchanged.
	/// </summary>
	internal int FCurrentMessageID;
	
	/// <summary>
	/// How long GetResponse waits for the first reply; each later wait inside the read loop uses a
	/// fixed 100 instead.
	/// </summary>
	internal int FRecvTimeout;
	internal string FLDAPDN;
	internal string FPassword;
	
	internal TSBLDAPAuthenticationType FAuthType;
	internal string FSASLMechanism;
	internal string FBaseDN;
	internal TSBLDAPScope FScope;
	internal string FFilter;
	/// <summary>
	/// Raw comma-separated text behind the Attributes property; FAttrsList holds its split form and
	/// is rebuilt by SetAttributes on every assignment.
	/// </summary>
	internal string FAttrs;
	internal TElStringList FAttrsList;
	internal bool FAttrsOnly;
	/// <summary>
	/// Called by Search when the filter is the "---" marker, so the caller can fill in the
	/// request's filter itself.
	/// </summary>
	internal TSBLDAPCustomSearchFilterEvent FOnCustomSearchFilter;
	
	/// <summary>
	/// Encodes Req and writes it to the connection; callers keep ownership of Req and free it
	/// afterwards.
	/// </summary>
	internal void SendRequest(ref TElLDAPMessage Req)
	{
		byte[] Buf = null;
		
		if ((Dumper() != null) && ((Dumper().Level != TSBDumperDetailLevel.ddlNone)))
		{
			if (Req != null)
			{
				Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "LDAP", "SBLDAPSClient", "TElLDAPSClient", "SendRequest", "Req Code: " + SBStrUtils.IntToStr(Req.Code));
				Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "LDAP", "SBLDAPSClient", "TElLDAPSClient", "SendRequest", "Req ID: " + SBStrUtils.IntToStr(Req.ID));
			}
		}
		CheckLicenseKey();
		if ((SBUtils.SwSLicenseKeySet() && !(SBUtils.SwSPackageIncluded(23))))
			throw new EElLicenseError("Your SecureBlackbox license key doesn\'t enable the requested functionality. Please check if you have a license for the components that you are trying to use.");
		if ((SBUtils.GetTimeLen() != 1))
			TickCounter();
		
		try
		{
			int BufLen = 0;
			// The first call is made with an empty buffer to obtain BufLen; the buffer is then
			// grown to that size and the message is encoded into it.
			Req.SaveToBuffer(ref Buf, 0, ref BufLen);
			SBUtils.SetLength(ref Buf, BufLen);
			Req.SaveToBuffer(ref Buf, 0, ref BufLen);

			
			if ((Dumper() != null) && ((Dumper().Level != TSBDumperDetailLevel.ddlNone)))
			{
				Dumper().WriteString(TSBDumperDetailLevel.ddlTrace, InternalObjectID, "LDAP", "SBLDAPSClient", "TElLDAPSClient", "SendRequest", "Buf:");
				Dumper().WriteBinary(TSBDumperDetailLevel.ddlTrace, InternalObjectID, "LDAP", "SBLDAPSClient", "TElLDAPSClient", "SendRequest", Buf, 0, BufLen);
			}
			
			SendData(Buf, BufLen);
			
			// The next request gets a new ID only if SendData did not throw.
			FCurrentMessageID++;
		}
		finally
		{
			SBUtils.ReleaseArray(ref Buf);
		}
	}
	
	/// <summary>
	/// Appends to Resp every message that arrives, so one search can return many entries. If the
	/// connection is inactive or nothing arrives within FRecvTimeout, it returns with Resp
	/// unchanged, and callers report that as a wrong response.
	/// </summary>
	internal void GetResponse(ref TElLDAPResponse Resp)
	{
		TElLDAPMessage Message;
		byte[] Buf = null;
		
		if ((!Active) || (!(CanReceive(FRecvTimeout))))
			return;
		
		try
		{
			// Keeps reading whole messages for as long as more data shows up within 100, which is
			// how the entries of a search and its final result end up in one response.
			while ((Active && (CanReceive(100))))
			{
				int FOffset;
				int CurLen;
				// Six bytes hold the two lead bytes and up to four more length bytes; a longer
				// length field fails the range check below.
				SBUtils.SetLength(ref Buf, 6);
				FOffset = 0;
				if (Active && (CanReceive(100)))
				{
					CurLen = 2;
					ReceiveData(Buf, FOffset, CurLen, true);
					FOffset = FOffset + CurLen;
				}
				// GetMessageLenSize returns the size of the length field, whose first byte is
				// already read, so one is subtracted. Example: a result of 3 gives CurLen 2, reads
				// bytes 2 and 3, and leaves FOffset at 4.
				CurLen = SBLDAPSCore.GetMessageLenSize(ref Buf, FOffset);
				CurLen--;
				if ((CurLen < 0) || (CurLen > Buf.Length - FOffset))
					throw new EElLDAPSClientError(83, 5, "Wrong server response message");
				if ((CurLen > 0) && Active && (CanReceive(100)))
				{
					ReceiveData(Buf, FOffset, CurLen, true);
					FOffset = FOffset + CurLen;
				}
				// Total message length, header included; it must exceed the header already read,
				// or the reply is rejected.
				int MessageLen = SBLDAPSCore.GetMessageLen(ref Buf, FOffset);
				if (MessageLen <= FOffset)
					throw new EElLDAPSClientError(83, 5, "Wrong server response message");
				SBUtils.SetLength(ref Buf, MessageLen);
				if (Active && (CanReceive(100)))
				{
					CurLen = (MessageLen - FOffset);
					ReceiveData(Buf, FOffset, CurLen, true);
					FOffset = FOffset + CurLen;
				}
				
				if ((Dumper() != null) && ((Dumper().Level != TSBDumperDetailLevel.ddlNone)))
				{
					Dumper().WriteString(TSBDumperDetailLevel.ddlTrace, InternalObjectID, "LDAP", "SBLDAPSClient", "TElLDAPSClient", "GetResponse", "Buf:");
					Dumper().WriteBinary(TSBDumperDetailLevel.ddlTrace, InternalObjectID, "LDAP", "SBLDAPSClient", "TElLDAPSClient", "GetResponse", Buf, 0, Buf.Length);
					Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "LDAP", "SBLDAPSClient", "TElLDAPSClient", "GetResponse", "Offset: " + SBStrUtils.IntToStr(FOffset));
				}
				// FOffset now equals MessageLen, so each message class is handed the whole buffer
				// from 0 to its end. The type byte maps 97 to a bind response, 100 to a search
				// entry, 115 to a search reference, and 101, 103, 105 and 107 to a plain result
				// message. Any other value aborts the whole response.
				switch (SBLDAPSCore.GetMessageType(ref Buf, FOffset))
				{
					case 97:
						Message = new TElLDAPBindResponseMessage(ref Buf, 0, FOffset);
						break;
					
					case 100:
						Message = new TElLDAPSearchEntryMessage(ref Buf, 0, FOffset);
						break;
					
					case 101:
						Message = new TElLDAPResultMessage(ref Buf, 0, FOffset);
						break;
					
					case 115:
						Message = new TElLDAPSearchReferenceMessage(ref Buf, 0, FOffset);
						break;
					
					case 103:
						Message = new TElLDAPResultMessage(ref Buf, 0, FOffset);
						break;
					
					case 105:
						Message = new TElLDAPResultMessage(ref Buf, 0, FOffset);
						break;
					
					case 107:
						Message = new TElLDAPResultMessage(ref Buf, 0, FOffset);
						break;
					
					default:
						throw new EElLDAPSClientError(83, 5, "Wrong server response message");
				}
				Resp.Add(ref Message);
			}
		}
		finally
		{
			SBUtils.ReleaseArray(ref Buf);
		}
		if ((Dumper() != null) && ((Dumper().Level != TSBDumperDetailLevel.ddlNone)))
		{
			if (Resp != null)
				Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "LDAP", "SBLDAPSClient", "TElLDAPSClient", "GetResponse", "Resp Count: " + SBStrUtils.IntToStr(Resp.Count));
		}
	}
	
	/// <summary>
	/// Sends a simple bind with FLDAPDN and FPassword, and requires exactly one successful bind
	/// response in reply.
	/// </summary>
	internal void BindSimple()
	{
		TElLDAPMessage Req;
		TElLDAPResponse Resp;
		
		if ((Dumper() != null) && ((Dumper().Level != TSBDumperDetailLevel.ddlNone)))
		{
			Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "LDAP", "SBLDAPSClient", "TElLDAPSClient", "BindSimple", "FCurrentMessageID: " + SBStrUtils.IntToStr(FCurrentMessageID));
			Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "LDAP", "SBLDAPSClient", "TElLDAPSClient", "BindSimple", "FLDAPDN: " + FLDAPDN);
			// The password is logged only as a run of '*' characters, one per password character.
			Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "LDAP", "SBLDAPSClient", "TElLDAPSClient", "BindSimple", "FPassword: " + new String((char)42, FPassword == null ? 0 : FPassword.Length));
		}
		Req = new TElLDAPSimpleBindMessage(FCurrentMessageID, FLDAPDN, FPassword);
		Resp = new TElLDAPResponse();
		try
		{
			SendRequest(ref Req);
			GetResponse(ref Resp);
			if (Resp.Count != 1)
				throw new EElLDAPSClientError(83, 1, "Wrong server response message");
			if (!(Resp[0] is TElLDAPBindResponseMessage))
				throw new EElLDAPSClientError(83, 1, "Wrong server response message");
			TElLDAPBindResponseMessage RespMessage = (TElLDAPBindResponseMessage)Resp[0];
			if (!(RespMessage.Success))
				throw new EElLDAPSClientError(1, RespMessage.ResultCode, "Server returned error %d", RespMessage.ResultCode);
		}
		finally
		{
			SBUtils.FreeAndNil(ref Req);
			SBUtils.FreeAndNil(ref Resp);
		}
	}
	
	/// <summary>
	/// Runs a SASL bind. The SASL client's first output goes out in the initial bind. Each server
	/// reply is then fed back into the client until the client is complete or the server answers
	/// with something other than success or bind-in-progress.
	/// </summary>
	internal void BindSASL()
	{
		int Result;
		TElSASLClient SASLClient = default(TElSASLClient);
		TElLDAPMessage Req;
		TElLDAPResponse Resp;
		byte[] ClientSaslCreds = null;
		byte[] ServerSaslCreds = null;
		
		if ((Dumper() != null) && ((Dumper().Level != TSBDumperDetailLevel.ddlNone)))
		{
			Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "LDAP", "SBLDAPSClient", "TElLDAPSClient", "BindSASL", "FSASLMechanism: " + FSASLMechanism);
			Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "LDAP", "SBLDAPSClient", "TElLDAPSClient", "BindSASL", "FCurrentMessageID: " + SBStrUtils.IntToStr(FCurrentMessageID));
			Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "LDAP", "SBLDAPSClient", "TElLDAPSClient", "BindSASL", "FLDAPDN: " + FLDAPDN);
			Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "LDAP", "SBLDAPSClient", "TElLDAPSClient", "BindSASL", "FPassword: " + new String((char)42, FPassword == null ? 0 : FPassword.Length));
		}
		
		Result = 2;
		try
		{
			// A null client for the configured mechanism name ends the bind with a SASL error
			// before anything is sent.
			SASLClient = CreateSASLClient(FSASLMechanism);
			if (SASLClient == null)
				throw new EElLDAPSClientError((int)(TSBLDAPSErrorCode.LDAPS_SASL), (int)(TSBLDAPSSASLErrorCode.LDAPS_SASL_CREATE), "SASL error");
			SASLClient["UserName"] = FLDAPDN;
			SASLClient["Password"] = FPassword;
			SBUtils.SetLength(ref ClientSaslCreds, 0);
			SBUtils.SetLength(ref ServerSaslCreds, 0);
			// Starts the exchange with empty input. Despite its name, ServerSaslCreds receives the
			// client's output here, and that output is what the bind request carries.
			SASLClient.ProcessChallenge(ClientSaslCreds, out ServerSaslCreds);
			if ((Dumper() != null) && ((Dumper().Level != TSBDumperDetailLevel.ddlNone)))
			{
				Dumper().WriteString(TSBDumperDetailLevel.ddlTrace, InternalObjectID, "LDAP", "SBLDAPSClient", "TElLDAPSClient", "BindSASL", "Response:");
				Dumper().WriteBinary(TSBDumperDetailLevel.ddlTrace, InternalObjectID, "LDAP", "SBLDAPSClient", "TElLDAPSClient", "BindSASL", ServerSaslCreds, 0, (ServerSaslCreds == null) ? 0 : ServerSaslCreds.Length);
			}
			Req = new TElLDAPSASLBindMessage(FCurrentMessageID, FLDAPDN, FPassword, FSASLMechanism, ServerSaslCreds, (ServerSaslCreds == null) ? 0 : ServerSaslCreds.Length);
			Resp = new TElLDAPResponse();
			try
			{
				SendRequest(ref Req);
				GetResponse(ref Resp);
				if (Resp.Count != 1)
					throw new EElLDAPSClientError(83, 1, "Wrong server response message");
				if (!(Resp[0] is TElLDAPBindResponseMessage))
					throw new EElLDAPSClientError(83, 1, "Wrong server response message");
				Result = ((TElLDAPBindResponseMessage)Resp[0]).ResultCode;
				// Server credentials from the bind reply become the input for the next
				// ProcessChallenge step.
				ClientSaslCreds = SBUtils.BytesOfString(((TElLDAPBindResponseMessage)Resp[0]).ServerSaslCreds);
			}
			finally
			{
				SBUtils.FreeAndNil(ref Req);
				SBUtils.FreeAndNil(ref Resp);
			}
			// Exits once the SASL client reports complete or the server answers with any code
			// other than success or bind-in-progress. The check after the loop turns that code
			// into an error.
			while ((!SASLClient.Complete && ((Result == (int)(TSBLDAPSResultCode.LDAP_RESULT_SUCCESS)) || (Result == (int)(TSBLDAPSResultCode.sLDAP_RESULT_SASL_BIND_IN_PROGRESS)))))
			{
				try
				{
					SASLClient.ProcessChallenge(ClientSaslCreds, out ServerSaslCreds);
				}
				catch (Exception E)
				{
					// If the handler does not demand a rethrow, the exchange is ended by sending
					// an empty PLAIN bind without reading its reply, and the loop stops with
					// Result as last received.
					if (SBBaseClasses.DefaultExceptionHandler(E, InternalObjectID))
						throw;
					Req = new TElLDAPSASLBindMessage(FCurrentMessageID, "", "", "PLAIN", null, 0);
					try
					{
						SendRequest(ref Req);
					}
					finally
					{
						SBUtils.FreeAndNil(ref Req);
					}
					break;
				}
				if (Result == (int)(TSBLDAPSResultCode.sLDAP_RESULT_SASL_BIND_IN_PROGRESS))
				{
					Req = new TElLDAPSASLBindMessage(FCurrentMessageID, FLDAPDN, FPassword, FSASLMechanism, ServerSaslCreds, (ServerSaslCreds == null) ? 0 : ServerSaslCreds.Length);
					Resp = new TElLDAPResponse();
					try
					{
						if ((Dumper() != null) && ((Dumper().Level != TSBDumperDetailLevel.ddlNone)))
						{
							Dumper().WriteString(TSBDumperDetailLevel.ddlTrace, InternalObjectID, "LDAP", "SBLDAPSClient", "TElLDAPSClient", "BindSASL", "Response:");
							Dumper().WriteBinary(TSBDumperDetailLevel.ddlTrace, InternalObjectID, "LDAP", "SBLDAPSClient", "TElLDAPSClient", "BindSASL", ServerSaslCreds, 0, (ServerSaslCreds == null) ? 0 : ServerSaslCreds.Length);
						}
						SendRequest(ref Req);
						GetResponse(ref Resp);
						if (Resp.Count != 1)
							throw new EElLDAPSClientError(83, 1, "Wrong server response message");
						if (!(Resp[0] is TElLDAPBindResponseMessage))
							throw new EElLDAPSClientError(83, 1, "Wrong server response message");
						Result = ((TElLDAPBindResponseMessage)Resp[0]).ResultCode;
						ClientSaslCreds = SBUtils.BytesOfString(((TElLDAPBindResponseMessage)Resp[0]).ServerSaslCreds);
					}
					finally
					{
						SBUtils.FreeAndNil(ref Req);
						SBUtils.FreeAndNil(ref Resp);
					}
				}
				else
					if ((ServerSaslCreds == null ? 0 : ServerSaslCreds.Length) > 0)
						throw new EElLDAPSClientError((int)(TSBLDAPSErrorCode.LDAPS_SASL), (int)(TSBLDAPSSASLErrorCode.LDAPS_SASL_CREATE), "SASL error");
			}
			if (Result != (int)(TSBLDAPSResultCode.LDAP_RESULT_SUCCESS))
				throw new EElLDAPSClientError((int)(TSBLDAPSErrorCode.LDAPS_RESULT_STATUS), Result, "Server returned error %d", Result);
		}
		finally
		{
			SBUtils.FreeAndNil(ref SASLClient);
			SBUtils.ReleaseArray(ref ClientSaslCreds);
			SBUtils.ReleaseArray(ref ServerSaslCreds);
		}
	}
	
	/// <summary>
	/// Stores the raw text and rebuilds FAttrsList from it by splitting at commas; an empty string
	/// leaves the list empty.
	/// </summary>
	internal void SetAttributes(string s)
	{
		FAttrs = s;
		FAttrsList.Clear();
		if (!(SBStrUtils.StringIsEmpty(FAttrs)))
			__Global.Split(FAttrs, ',', new char[]{' '}, ref FAttrsList);
	}
	
	
	public TElLDAPSClient(TSBComponentBase AOwner) : base()
	{
		Enabled = false;
		
		// Draws random IDs until one is above zero, so the first message never carries ID 0.
		do
			FCurrentMessageID = (int)(SBRandom.SBRndGenerate(System.Int32.MaxValue));
		while (!(FCurrentMessageID > 0));
		
		// Default port and simple bind with empty DN and password. The CRAM-MD5 mechanism is only
		// used when AuthType is switched to SASL.
		Port = 389;
		
		FLDAPDN = "";
		FPassword = "";
		FRecvTimeout = (int)(TSBLDAPSTimeoutValue.iLDAP_DEFAULT_RECEIVE_TIMEOUT);
		FAuthType = TSBLDAPAuthenticationType.autSimple;
		FSASLMechanism = "CRAM-MD5";
		FBaseDN = "";
		FScope = TSBLDAPScope.scBase;
		FFilter = "";
		FAttrsList = new TElStringList();
		FAttrsOnly = false;
	}
	
	public TElLDAPSClient() : this(null)
	{
	}
	
	/// <summary>
	/// Frees the attribute list and blanks the credential and search strings before base cleanup.
	/// </summary>
	public override void Destroy()
	{
		SBUtils.FreeAndNil(ref FAttrsList);
		FLDAPDN = "";
		FPassword = "";
		FBaseDN = "";
		FFilter = "";
		base.Destroy();
	}
	
	/// <summary>
	/// Opens the connection before binding. An AuthType other than simple or SASL leaves the
	/// connection open without a bind.
	/// </summary>
	public void Bind()
	{
		Open();
		switch (AuthType)
		{
			case TSBLDAPAuthenticationType.autSimple:
				BindSimple();
				break;
			
			case TSBLDAPAuthenticationType.autSASL:
				BindSASL();
				break;
		}
	}
	
	/// <summary>
	/// Sends the unbind request without waiting for a reply, and only when connected. Close runs in
	/// either case.
	/// </summary>
	public void Unbind()
	{
		TElLDAPMessage Req;
		
		if (Active)
		{
			Req = new TElLDAPUnbindMessage(FCurrentMessageID);
			try
			{
				SendRequest(ref Req);
			}
			finally
			{
				SBUtils.FreeAndNil(ref Req);
			}
		}
		Close(false);
	}
	
	/// <summary>
	/// Returns only the entries and references: a trailing search result is checked for success and
	/// removed from the list. The caller owns the returned response; on any exception it is freed
	/// here before the rethrow.
	/// </summary>
	public virtual TElLDAPResponse Search(string BaseDN, TSBLDAPScope Scope, string Filter, string[] Attrs, bool AttrsOnly)
	{
		TElLDAPMessage Req = null;
		TElLDAPResponse Resp;
		TElLDAPMessage Message;
		TElLDAPResultMessage EndMessage;
		Req = new TElLDAPSearchMessage(FCurrentMessageID, BaseDN, Scope, Filter, Attrs, AttrsOnly);
		Resp = new TElLDAPResponse();
		try
		{
			// The "---" marker lets the OnCustomSearchFilter handler set the filter directly on
			// the request through its FilterTag before sending.
			if ((SBStrUtils.StringEquals(Filter, "---")) && (FOnCustomSearchFilter != null))
				FOnCustomSearchFilter(this, Req as TElLDAPSearchMessage, ((TElLDAPSearchMessage)Req).FilterTag);
			SendRequest(ref Req);
			GetResponse(ref Resp);
			if (Resp.Count == 0)
				throw new EElLDAPSClientError(83, 2, "Wrong server response message");
			// Only the last message is checked; if it is not a search result, the whole list is
			// returned as received.
			Message = Resp[Resp.Count - 1];
			if (Message.Code == (int)(TSBLDAPSProtocolOp.pLDAP_MESSAGE_SEARCH_RESULT))
			{
				EndMessage = (TElLDAPResultMessage)Message;
				if (!(EndMessage.Success))
					throw new EElLDAPSClientError((int)(TSBLDAPSErrorCode.LDAPS_RESULT_STATUS), EndMessage.ResultCode, "Server returned error %d", EndMessage.ResultCode);
				Resp.Remove(ref Message);
			}
		}
		catch (Exception)
		{
			SBUtils.FreeAndNil(ref Resp);
			throw;
		}
		finally
		{
			SBUtils.FreeAndNil(ref Req);
		}
		return Resp;
	}
	
	/// <summary>
	/// Passes the "---" marker so the filter comes from the OnCustomSearchFilter handler.
	/// </summary>
	public virtual TElLDAPResponse Search(string BaseDN, TSBLDAPScope Scope, string[] Attrs, bool AttrsOnly)
	{
		return Search(BaseDN, Scope, "---", Attrs, AttrsOnly);
	}
	
	public virtual TElLDAPResponse Search(string BaseDN, TSBLDAPScope Scope, TElLDAPSSearchFilter Filter, string[] Attrs, bool AttrsOnly)
	{
		return Search(BaseDN, Scope, Filter.ToString(), Attrs, AttrsOnly);
	}
	
	/// <summary>
	/// Searches with the BaseDN, Scope, Filter, Attributes and AttributesOnly properties, copying
	/// FAttrsList into a fresh array for the call.
	/// </summary>
	public virtual TElLDAPResponse Search()
	{
		string[] AttrsArray = null;
		TElLDAPResponse ret;
		
		try
		{
			SBUtils.SetLength(ref AttrsArray, FAttrsList.Count);
			for (int i = 0, stop = FAttrsList.Count - 1; i <= stop; i++)
				AttrsArray[i] = FAttrsList[i];
			ret = Search(FBaseDN, FScope, FFilter, AttrsArray, FAttrsOnly);
		}
		finally
		{
			SBUtils.ReleaseArray(ref AttrsArray);
		}
		return ret;
	}
	
	
	/// <summary>
	/// Creates a temporary client for the host and port in the URL and binds it with its default
	/// settings. It searches only if the bind left it active, so it returns null otherwise. The
	/// response outlives the client and belongs to the caller.
	/// </summary>
	public static TElLDAPResponse SearchURL(string URL)
	{
		TElLDAPSClient Client;
		TElLDAPURL Parsed;
		string[] AttrsArray = null;
		TElLDAPResponse Response = null;
		
		Parsed = new TElLDAPURL(URL);
		Client = new TElLDAPSClient();
		try
		{
			Client.Address = Parsed.Host;
			Client.Port = (int)(Parsed.Port);
			SBUtils.SetLength(ref AttrsArray, Parsed.Attributes.Count);
			for (int i = 0, stop = Parsed.Attributes.Count - 1; i <= stop; i++)
				AttrsArray[i] = Parsed.Attributes[i];
			Client.Bind();
			try
			{
				if (Client.Active)
					Response = Client.Search(Parsed.DN, Parsed.Scope, Parsed.Filter, AttrsArray, false);
			}
			finally
			{
				// Unbind runs even when the search throws, but only after Bind succeeded.
				Client.Unbind();
			}
		}
		finally
		{
			SBUtils.FreeAndNil(ref Client);
			SBUtils.FreeAndNil(ref Parsed);
			SBUtils.ReleaseArray(ref AttrsArray);
		}
		return Response;
	}
	
	/// <summary>
	/// Deletes the entry at DN and requires exactly one successful result message. The second error
	/// argument differs per call: 8 here, 9 in Add and 10 in Modify.
	/// </summary>
	public virtual void Remove(string DN)
	{
		TElLDAPMessage Req;
		TElLDAPResponse Resp;
		
		Req = new TElLDAPDeleteMessage(FCurrentMessageID, DN);
		Resp = new TElLDAPResponse();
		try
		{
			SendRequest(ref Req);
			GetResponse(ref Resp);
			if (Resp.Count != 1)
				throw new EElLDAPSClientError(83, 8, "Wrong server response message");
			if (!(Resp[0] is TElLDAPResultMessage))
				throw new EElLDAPSClientError(83, 8, "Wrong server response message");
			TElLDAPResultMessage RespMessage = (TElLDAPResultMessage)Resp[0];
			if (!(RespMessage.Success))
				throw new EElLDAPSClientError((int)(TSBLDAPSErrorCode.LDAPS_RESULT_STATUS), RespMessage.ResultCode, "Server returned error %d", RespMessage.ResultCode);
		}
		finally
		{
			SBUtils.FreeAndNil(ref Req);
			SBUtils.FreeAndNil(ref Resp);
		}
	}
	
	public void Add(string DN, TElLDAPPartialAttribute[] Attrs)
	{
		TElLDAPMessage Req;
		TElLDAPResponse Resp;
		
		Req = new TElLDAPModifyMessage(FCurrentMessageID, DN, Attrs);
		Resp = new TElLDAPResponse();
		try
		{
			SendRequest(ref Req);
			GetResponse(ref Resp);
			if (Resp.Count != 1)
				throw new EElLDAPSClientError(83, 9, "Wrong server response message");
			if (!(Resp[0] is TElLDAPResultMessage))
				throw new EElLDAPSClientError(83, 9, "Wrong server response message");
			TElLDAPResultMessage RespMessage = (TElLDAPResultMessage)Resp[0];
			if (!(RespMessage.Success))
				throw new EElLDAPSClientError((int)(TSBLDAPSErrorCode.LDAPS_RESULT_STATUS), RespMessage.ResultCode, "Server returned error %d", RespMessage.ResultCode);
		}
		finally
		{
			SBUtils.FreeAndNil(ref Req);
			SBUtils.FreeAndNil(ref Resp);
		}
	}
	
	/// <summary>
	/// Sends the attribute changes for DN and requires a single successful result message.
	/// </summary>
	public virtual void Modify(string DN, TElLDAPPartialAttribute[] Attrs)
	{
		TElLDAPMessage Req;
		TElLDAPResponse Resp;
		
		Req = new TElLDAPModifyMessage(FCurrentMessageID, DN, Attrs);
		Resp = new TElLDAPResponse();
		try
		{
			SendRequest(ref Req);
			GetResponse(ref Resp);
			if (Resp.Count != 1)
				throw new EElLDAPSClientError(83, 10, "Wrong server response message");
			if (!(Resp[0] is TElLDAPResultMessage))
				throw new EElLDAPSClientError(83, 10, "Wrong server response message");
			TElLDAPResultMessage RespMessage = (TElLDAPResultMessage)Resp[0];
			if (!(RespMessage.Success))
				throw new EElLDAPSClientError((int)(TSBLDAPSErrorCode.LDAPS_RESULT_STATUS), RespMessage.ResultCode, "Server returned error %d", RespMessage.ResultCode);
		}
		finally
		{
			SBUtils.FreeAndNil(ref Req);
			SBUtils.FreeAndNil(ref Resp);
		}
	}
	
	public int ReceiveTimeout { get { return FRecvTimeout; } set { FRecvTimeout = value; } }
	public string LDAPDN { get { return FLDAPDN; } set { FLDAPDN = value; } }
	public string Password { get { return FPassword; } set { FPassword = value; } }
	public TSBLDAPAuthenticationType AuthType { get { return FAuthType; } set { FAuthType = value; } }
	public string SASLMechanism { get { return FSASLMechanism; } set { FSASLMechanism = value; } }
	public string BaseDN { get { return FBaseDN; } set { FBaseDN = value; } }
	public TSBLDAPScope Scope { get { return FScope; } set { FScope = value; } }
	public string Filter { get { return FFilter; } set { FFilter = value; } }
	/// <summary>
	/// Assigning through SetAttributes keeps FAttrsList in step with the text used by the
	/// parameterless Search.
	/// </summary>
	public string Attributes { get { return FAttrs; } set { SetAttributes(value); } }
	public bool AttributesOnly { get { return FAttrsOnly; } set { FAttrsOnly = value; } }
	/// <summary>
	/// Add and remove combine and detach delegates on FOnCustomSearchFilter, so several handlers
	/// can be attached and each one is invoked.
	/// </summary>
	public event TSBLDAPCustomSearchFilterEvent OnCustomSearchFilter { add { FOnCustomSearchFilter = (TSBLDAPCustomSearchFilterEvent)(Delegate.Combine(FOnCustomSearchFilter, value)); } remove { FOnCustomSearchFilter = (TSBLDAPCustomSearchFilterEvent)(Delegate.Remove(FOnCustomSearchFilter, value)); } }
}
#endregion Next-gen types
} // namespace
