/*
 * Holds one OCSP response together with a flat list of per-certificate entries, and keeps the two
 * in step. Loading, retrieving or assigning a response rebuilds Entries from it. AddEntry and
 * BuildSelfSignedResponse go the other way and turn entries into a signed response. Responses come
 * from a file, a stream, bytes, an HTTP(S) responder named in the Secondary certificate, or an
 * in-process OCSP server signing with the Primary certificate. Entries also round-trip through an
 * XML form rooted at OCSPEntries, which is the fallback when bytes don't parse as a response. TLS
 * callbacks from the base class are forwarded to the owner when it implements ITlsClientEvents.
 */
using SBBaseClasses;
using SBCustomCertStorage;
using SBHTTPOCSPClient;
using SBHTTPSClient;
using SBOCSPClient;
using SBOCSPCommon;
using SBOCSPServer;
using SBUtils;
using SBX509;
using SBX509Ext;
using SBXMLCore;
using System;
using System.IO;

namespace Core
{

/// <summary>
/// Owns CurrentResponse and Entries and disposes both in DisposeManaged. ActiveEntries is only ever
/// assigned the Entries list or null, never a separate list.
/// </summary>
[TypeInfoAttribute("OCSPManager", 267, "")]
public class OCSPManager2 : SlotHolderBase
{
	/// <summary>
	/// Set by the constructor only when the owner implements ITlsClientEvents. Every TLS forwarder
	/// and OnError below checks it for null and does nothing when it is unset.
	/// </summary>
	protected internal ITlsClientEvents Events;
	/// <summary>
	/// The response this manager owns; it is null until one is loaded, assigned, retrieved or
	/// reset. Each method that replaces it disposes the previous holder first.
	/// </summary>
	protected internal OcspResponseHolder CurrentResponse;
	/// <summary>
	/// Either mirrors the response's single responses or holds entries added by AddEntry or read
	/// from XML. Most loaders clear it before filling it.
	/// </summary>
	protected internal OcspEntryList Entries;
	/// <summary>
	/// The list exposed through EntryList and read by OnCertificateCheck; see SetActiveEntries for
	/// how it is assigned.
	/// </summary>
	protected internal OcspEntryList ActiveEntries;

	/// <summary>
	/// Copies the bytes into a memory stream and rewinds it to position 0 so LoadEntriesFromStream
	/// parses from the start. The stream is disposed even if parsing throws.
	/// </summary>
	protected internal void LoadEntriesFromBytes(byte[] data)
	{
		Stream stream = new MemoryStream();
		try
		{
			SBStreams.__Global.StreamWrite(stream, data);
			SBStreams.__Global.SetStreamPosition(stream, 0L);
			LoadEntriesFromStream(stream);
		}
		finally
		{
			object holder = (object)stream;
			ValueUtilities.DisposeAndNull(ref holder);
			stream = (Stream)holder;
		}
	}

	/// <summary>
	/// Parses the XML written by SaveEntriesToStream. Entries is cleared first, so a failure part
	/// way through leaves only the entries appended before the failing one.
	/// </summary>
	protected internal void LoadEntriesFromStream(Stream source)
	{
		Entries.Clear();
		TElXMLDOMDocument document = new TElXMLDOMDocument();
		try
		{
			document.LoadFromStream(source);
			TElXMLDOMElement root = document.DocumentElement;
			// Any root other than OCSPEntries is rejected before a single entry is read.
			if (!SBStrUtils.__Global.StringEquals(root.NodeName, "OCSPEntries"))
			{
				ValueUtilities.ThrowWithCode(28311575, "Wrong OCSP list structure");
			}
			int count = root.ChildNodes.Length;
			for (int i = 0; i < count; i++)
			{
				// NodeType 1 is the DOM element node type. Text, comments and elements with other
				// names are skipped rather than rejected.
				if (root.ChildNodes[i].NodeType == 1 && SBStrUtils.__Global.StringEquals(root.ChildNodes[i].NodeName, "Entry"))
				{
					TElXMLDOMElement element = root.ChildNodes[i] as TElXMLDOMElement;
					CrlEntryInfo entry = new CrlEntryInfo();
					// If LoadFromXML throws, the half-built entry is disposed and the error
					// rethrown, so it never reaches Entries.
					try
					{
						entry.LoadFromXML(element);
					}
					catch (Exception)
					{
						object entryHolder = (object)entry;
						ValueUtilities.DisposeAndNull(ref entryHolder);
						entry = (CrlEntryInfo)entryHolder;
						throw;
					}
					Entries.AppendReference(entry);
				}
			}
		}
		finally
		{
			object holder = (object)document;
			ValueUtilities.DisposeAndNull(ref holder);
			document = (TElXMLDOMDocument)holder;
		}
	}

	/// <summary>
	/// Rebuilds Entries from the single responses inside CurrentResponse, one entry per single
	/// response in the same order. With no response it just leaves Entries empty.
	/// </summary>
	protected internal void ImportNativeEntries()
	{
		Entries.Clear();
		if (!StreamUtils.IsNotNull((object)CurrentResponse))
		{
			return;
		}
		int count = CurrentResponse.NativeResponse.ResponseCount;
		for (int i = 0; i < count; i++)
		{
			TElOCSPSingleResponse single = CurrentResponse.NativeResponse[i];
			CrlEntryInfo entry = new CrlEntryInfo();
			try
			{
				entry.SerialNumber = ByteArrayHelper.CopyArray(single.SerialNumber);
				entry.CertStatus = CryptoHelpers.MapShortToCode(single.CertStatus);
				// A date equal to the library's empty DateTime becomes an empty string instead of
				// a formatted value. OnCertificateCheck later parses these strings back.
				if (single.ThisUpdate != SBDateUtils.__Global.EmptyDateTime())
				{
					entry.ThisUpdate = ValueUtilities.FormatDateTime(single.ThisUpdate);
				}
				else
				{
					entry.ThisUpdate = "";
				}
				if (single.NextUpdate != SBDateUtils.__Global.EmptyDateTime())
				{
					entry.NextUpdate = ValueUtilities.FormatDateTime(single.NextUpdate);
				}
				else
				{
					entry.NextUpdate = "";
				}
				if (single.RevocationTime != SBDateUtils.__Global.EmptyDateTime())
				{
					entry.RevocationDate = ValueUtilities.FormatDateTime(single.RevocationTime);
				}
				else
				{
					entry.RevocationDate = "";
				}
				entry.RevocationReason = CryptoHelpers.CompactFlags(single.RevocationReasons);
			}
			catch (Exception)
			{
				// A failure on any field disposes this entry and rethrows; entries appended in
				// earlier iterations stay in the list.
				object holder = (object)entry;
				ValueUtilities.DisposeAndNull(ref holder);
				entry = (CrlEntryInfo)holder;
				throw;
			}
			Entries.AppendReference(entry);
		}
	}

	protected internal override void RequestSignature(string operation, string hashAlgorithm, string parameters, string data, string[] result)
	{
	}

	/// <summary>
	/// The accept array is passed straight through, so whatever the owner's handler writes into it
	/// is what the caller sees. With no Events the array is left as given.
	/// </summary>
	protected internal override void ReportCertificateValidation(string host, string address, bool[] accept)
	{
		if (Events != null)
		{
			Events.FireTLSCertValidate(host, address, accept);
		}
	}

	protected internal override void RequestClientCertificate(string host, string caNames)
	{
		if (Events != null)
		{
			Events.FireTLSCertNeeded(host, caNames);
		}
	}

	protected internal override void ReportPskIdentity(string host, string hint)
	{
		if (Events != null)
		{
			Events.FireTLSPSK(host, hint);
		}
	}

	protected internal override void ReportSessionInit(string host, bool[] abort)
	{
		if (Events != null)
		{
			Events.FireTLSHandshake(host, abort);
		}
	}

	protected internal override void ReportHandshakeEstablished(string host, string version, string cipherSuite, byte[] connectionId, bool[] abort)
	{
		if (Events != null)
		{
			Events.FireTLSEstablished(host, version, cipherSuite, connectionId, abort);
		}
	}

	protected internal override void ReportSessionClosed(string host)
	{
		if (Events != null)
		{
			Events.FireTLSShutdown(host);
		}
	}

	/// <summary>
	/// Packs both values into one notification string joined by a semicolon; for example, host "a"
	/// and status "b" give "a;b".
	/// </summary>
	protected internal override void ReportOcspStatus(string host, string status)
	{
		if (Events != null)
		{
			Events.FireNotification("TLSExtensions.CertificateStatus", host + ";" + status);
		}
	}

	/// <summary>
	/// Only the error code reaches the owner. The message is empty, and the sender, fatal and
	/// remote arguments are not used.
	/// </summary>
	protected internal void OnError(object sender, int errorCode, bool fatal, bool remote)
	{
		if (Events != null)
		{
			Events.FireError(errorCode, "");
		}
	}

	/// <summary>
	/// Status callback for the in-process OCSP server used by BuildSelfSignedResponse. For the
	/// requested serial number it returns the status, reason and dates of the first active entry
	/// whose kept certificate has that serial. The outputs are first set to fixed defaults and
	/// empty dates, which is what the server gets when nothing matches. The three hash arguments
	/// are not consulted, so matching is by serial alone.
	/// </summary>
	protected internal void OnCertificateCheck(object sender, byte[] hashAlgorithm, byte[] issuerNameHash, byte[] issuerKeyHash, byte[] serialNumber, ref short certStatus, ref int reason, ref DateTime revocationTime, ref DateTime thisUpdate, ref DateTime nextUpdate)
	{
		certStatus = 2;
		reason = 1;
		revocationTime = SBDateUtils.__Global.EmptyDateTime();
		thisUpdate = SBDateUtils.__Global.EmptyDateTime();
		nextUpdate = SBDateUtils.__Global.EmptyDateTime();
		// The bound comes from EntryList, which is the same ActiveEntries list read in the loop.
		// Entries without a kept certificate are skipped.
		int count = EntryList.Count;
		for (int i = 0; i < count; i++)
		{
			if (GetActiveEntries().GetEntry(i).GetKeptCertificate() != null && SBBufferUtils.__Global.CompareArrays(GetActiveEntries().GetEntry(i).GetKeptCertificate().SerialNumber, serialNumber) == 0)
			{
				// Entry values are converted back for the server: the status code to its short
				// form, the reason through ExpandFlagBit, and the stored date strings parsed into
				// DateTime.
				certStatus = CryptoHelpers.MapCodeToShort(GetActiveEntries().GetEntry(i).CertStatus);
				reason = CryptoHelpers.ExpandFlagBit(GetActiveEntries().GetEntry(i).RevocationReason);
				revocationTime = ValueUtilities.ParseDateTime(GetActiveEntries().GetEntry(i).GetRevocationDate());
				thisUpdate = ValueUtilities.ParseDateTime(GetActiveEntries().GetEntry(i).GetThisUpdate());
				nextUpdate = ValueUtilities.ParseDateTime(GetActiveEntries().GetEntry(i).GetNextUpdate());
				break;
			}
		}
	}

	public OcspResponseHolder GetResponse()
	{
		OcspResponseHolder response = CurrentResponse;
		return response;
	}

	/// <summary>
	/// Assigning the object already held is a no-op. Otherwise the old holder is disposed, and the
	/// finally ensures the field ends null even if disposal throws. For a non-null argument a new
	/// holder is filled by CopyFrom, so the caller's object itself is not stored, and Entries is
	/// rebuilt from it. Passing null leaves CurrentResponse null and Entries as it was.
	/// </summary>
	public void SetResponse(OcspResponseHolder response)
	{
		if ((object)response == (object)CurrentResponse)
		{
			return;
		}
		if (CurrentResponse != null)
		{
			try
			{
				object holder = (object)CurrentResponse;
				ValueUtilities.DisposeAndNull(ref holder);
				CurrentResponse = (OcspResponseHolder)holder;
			}
			finally
			{
				CurrentResponse = (OcspResponseHolder)null;
			}
		}
		if (StreamUtils.IsNotNull((object)response))
		{
			CurrentResponse = new OcspResponseHolder();
			CurrentResponse.CopyFrom((CloneableItem)response);
			ImportNativeEntries();
		}
	}

	public OcspEntryList GetActiveEntries()
	{
		OcspEntryList entries = ActiveEntries;
		return entries;
	}

	/// <summary>
	/// Never adopts the given list: its items are copied into Entries via CopyFrom, and
	/// ActiveEntries then points at Entries. Passing Entries or the current ActiveEntries does
	/// nothing. Passing null clears Entries and sets ActiveEntries to null, after which a second
	/// null is ignored.
	/// </summary>
	public void SetActiveEntries(OcspEntryList entries)
	{
		if ((object)entries != (object)ActiveEntries && (object)entries != (object)Entries)
		{
			if (StreamUtils.IsNotNull((object)entries))
			{
				Entries.CopyFrom((ObjectCollection)entries);
				ActiveEntries = Entries;
				return;
			}
			Entries.Clear();
			ActiveEntries = (OcspEntryList)null;
		}
	}

	/// <summary>
	/// Starts with no response and an empty Entries list that is also the active list.
	/// </summary>
	public OCSPManager2(object owner, object context)
		: base(owner, context)
	{
		if (owner is ITlsClientEvents)
		{
			Events = (ITlsClientEvents)owner;
		}
		CurrentResponse = (OcspResponseHolder)null;
		Entries = new OcspEntryList();
		ActiveEntries = Entries;
	}

	/// <summary>
	/// Disposes the response and the entries before the base part. ActiveEntries is not disposed
	/// separately because it only ever refers to Entries or null.
	/// </summary>
	public override void DisposeManaged()
	{
		object holder = (object)CurrentResponse;
		ValueUtilities.DisposeAndNull(ref holder);
		CurrentResponse = (OcspResponseHolder)holder;
		holder = (object)Entries;
		ValueUtilities.DisposeAndNull(ref holder);
		Entries = (OcspEntryList)holder;
		base.DisposeManaged();
	}

	/// <summary>
	/// Both registering and unregistering go through the shared factory instance Instance57.
	/// </summary>
	public static new void RegisterOcspManager()
	{
		RegisterComponent(OcspManagerFactory.Instance57);
	}

	public static new void UnregisterOcspManager()
	{
		UnregisterComponent(OcspManagerFactory.Instance57);
	}

	/// <summary>
	/// Replaces any response with a fresh empty holder, which is the state AddEntry and
	/// BuildSelfSignedResponse need. Entries is left untouched.
	/// </summary>
	public void ResetResponse()
	{
		object holder = (object)CurrentResponse;
		ValueUtilities.DisposeAndNull(ref holder);
		CurrentResponse = (OcspResponseHolder)holder;
		CurrentResponse = new OcspResponseHolder();
	}

	/// <summary>
	/// Appends an entry for the Secondary certificate, stamped with the current UTC time as
	/// ThisUpdate and an empty NextUpdate, and returns the position AppendReference reports. The
	/// entry keeps the native certificate, which BuildSelfSignedResponse uses to build its request
	/// and OnCertificateCheck uses to match serials. A response holder (for example from
	/// ResetResponse) and a Secondary certificate must both exist, or it throws before creating
	/// anything.
	/// </summary>
	public int AddEntry(int certStatus, string revocationDate, int revocationReason)
	{
		if (!StreamUtils.IsNotNull((object)CurrentResponse))
		{
			ValueUtilities.ThrowWithCode(1048578, "No OCSP response has been provided");
		}
		if (Secondary == null)
		{
			ValueUtilities.ThrowWithCode(1048578, "No certificate provided");
		}
		CrlEntryInfo entry = new CrlEntryInfo();
		try
		{
			entry.SerialNumber = Secondary.SerialNumber;
			entry.CertStatus = certStatus;
			entry.ThisUpdate = ValueUtilities.FormatDateTime(SBDateUtils.__Global.DateTimeUtcNow());
			entry.NextUpdate = "";
			entry.RevocationDate = revocationDate;
			entry.RevocationReason = revocationReason;
			entry.KeepCertificate(Secondary.NativeCertificate);
		}
		catch (Exception)
		{
			object holder = (object)entry;
			ValueUtilities.DisposeAndNull(ref holder);
			entry = (CrlEntryInfo)holder;
			throw;
		}
		int index = Entries.AppendReference(entry);
		return index;
	}

	/// <summary>
	/// Empties the native response and Entries but keeps the same holder object. ProducedAt and the
	/// signature override read later still come from that holder.
	/// </summary>
	public void ClearResponse()
	{
		if (!StreamUtils.IsNotNull((object)CurrentResponse))
		{
			ValueUtilities.ThrowWithCode(1048578, "No OCSP response has been provided");
		}
		CurrentResponse.NativeResponse.Clear();
		Entries.Clear();
	}

	/// <summary>
	/// Produces a signed response in memory. A file-based OCSP client builds a request for every
	/// entry that keeps a certificate, with Primary as issuer. An OCSP server then signs the answer
	/// with Primary's key, asking OnCertificateCheck for each status. The resulting bytes go
	/// through LoadResponseBytes, which replaces CurrentResponse and rebuilds Entries, so the old
	/// entries and their kept certificates are replaced. CurrentResponse must already exist,
	/// because its signature override and ProducedAt are read.
	/// </summary>
	public void BuildSelfSignedResponse()
	{
		byte[] request = null;
		byte[] response = null;
		byte[] nonce = null;
		if (Primary == null)
		{
			ValueUtilities.ThrowWithCode(1048578, "No CA certificate provided");
		}
		// 32767 marks "no algorithm chosen". An override name is tried first as a hash algorithm,
		// then as a public-key algorithm. If both lookups give 32767, the server keeps its own
		// default.
		int signatureAlgorithm = 32767;
		string algorithmName = CurrentResponse.GetSignatureAlgorithmOverride();
		if (algorithmName != null && algorithmName.Length > 0)
		{
			signatureAlgorithm = CryptoHelpers.GetHashAlgorithmId(algorithmName);
			if (signatureAlgorithm == 32767)
			{
				signatureAlgorithm = CryptoHelpers.FindPublicKeyAlgorithmId(algorithmName);
			}
		}
		TElMemoryCertStorage certStorage = new TElMemoryCertStorage((TSBComponentBase)null);
		TElMemoryCertStorage issuerStorage = new TElMemoryCertStorage((TSBComponentBase)null);
		object holder;
		try
		{
			int count = Entries.Count;
			for (int i = 0; i < count; i++)
			{
				if (Entries.GetEntry(i).GetKeptCertificate() != null)
				{
					certStorage.Add(Entries.GetEntry(i).GetKeptCertificate(), CopyPrivateKey: false);
				}
			}
			// Entries without a kept certificate are ignored, so a list containing none of them is
			// rejected here.
			if (certStorage.Count == 0)
			{
				ValueUtilities.ThrowWithCode(1048578, "No certificates provided");
			}
			// This is the only store that gets the private key copied, because the same store
			// signs the response through SigningCertStorage.
			issuerStorage.Add((TElX509Certificate)Primary.NativeCertificate, CopyPrivateKey: true);
			TElOCSPClient client = new TElFileOCSPClient((TSBComponentBase)null);
			try
			{
				client.CertStorage = certStorage;
				client.IssuerCertStorage = issuerStorage;
				// The request carries an 8-byte random nonce. The null check only decides the
				// length passed to the generator.
				SBUtils.__Global.SetLength(ref nonce, 8);
				int nonceLength;
				if (nonce == null)
				{
					nonceLength = 0;
				}
				else
				{
					nonceLength = nonce.Length;
				}
				SBRandom.__Global.SBRndGenerate(nonce, 0, nonceLength);
				client.Nonce = nonce;
				client.HashAlgorithm = SBOCSPClient.__Global.GetOCSPHashAlgorithm();
				client.ExplicitIssuerCert = true;
				int result = client.CreateRequest(ref request);
				if (result != 0)
				{
					ValueUtilities.ThrowWithCode(28311572, "Failed to assemble the OCSP request, error " + ValueUtilities.IntToString(result));
				}
				TElOCSPServer server = new TElOCSPServer((TSBComponentBase)null);
				try
				{
					server.ResponderIdType = 0;
					if (signatureAlgorithm != 32767)
					{
						server.SignatureAlgorithm = signatureAlgorithm;
					}
					server.ProducedAt = ValueUtilities.ParseDateTime(CurrentResponse.GetProducedAt());
					server.IssuerHashAlgorithm = SBOCSPClient.__Global.GetOCSPHashAlgorithm();
					server.IncludeCertificates = true;
					server.SigningCertStorage = issuerStorage;
					// The status callback is attached before ProcessRequest, so each certificate
					// in the request is answered from the active entries.
					server.OnCertificateCheck += new TSBCertificateOCSPCheckEvent(OnCertificateCheck);
					result = server.ProcessRequest(request, ref response);
					if (result != 0)
					{
						ValueUtilities.ThrowWithCode(28311557, "Failed to process the OCSP request, error " + ValueUtilities.IntToString(result));
					}
				}
				finally
				{
					holder = (object)server;
					ValueUtilities.DisposeAndNull(ref holder);
					server = (TElOCSPServer)holder;
				}
			}
			finally
			{
				holder = (object)client;
				ValueUtilities.DisposeAndNull(ref holder);
				client = (TElOCSPClient)holder;
			}
		}
		finally
		{
			holder = (object)certStorage;
			ValueUtilities.DisposeAndNull(ref holder);
			certStorage = (TElMemoryCertStorage)holder;
			holder = (object)issuerStorage;
			ValueUtilities.DisposeAndNull(ref holder);
			issuerStorage = (TElMemoryCertStorage)holder;
		}
		// Runs only after every native object is disposed. A failure in either step throws earlier
		// and leaves CurrentResponse and Entries unchanged.
		LoadResponseBytes(response);
	}

	/// <summary>
	/// Looks the Secondary certificate up among the response's single responses and returns the
	/// mapped status code, or 0 when it is not in the response. Entries is not consulted.
	/// </summary>
	public int GetCertificateStatus()
	{
		if (!StreamUtils.IsNotNull((object)Secondary))
		{
			ValueUtilities.ThrowWithCode(1048578, "No certificate provided");
		}
		if (!StreamUtils.IsNotNull((object)CurrentResponse))
		{
			ValueUtilities.ThrowWithCode(1048578, "No CRL is provided");
		}
		int index = CurrentResponse.NativeResponse.FindResponse((TElX509Certificate)Secondary.NativeCertificate, (TElX509Certificate)null);
		int result;
		if (index >= 0)
		{
			result = CryptoHelpers.MapShortToCode(CurrentResponse.NativeResponse[index].CertStatus);
		}
		else
		{
			result = 0;
		}
		return result;
	}

	/// <summary>
	/// Fetches a fresh response from the OCSP responder listed in the Secondary certificate's
	/// Authority Information Access extension; only a null or empty location is accepted. The
	/// previous response and entries are discarded first, so any failure leaves no response.
	/// Returns whether an OCSP access description was present. A certificate without one returns
	/// false with empty Entries instead of throwing.
	/// </summary>
	public bool RetrieveResponses(string location)
	{
		int locationLength;
		if (location == null)
		{
			locationLength = 0;
		}
		else
		{
			locationLength = location.Length;
		}
		if (locationLength > 0)
		{
			ValueUtilities.ThrowWithCode(1048584, "Retrieval of OCSP responses from custom locations is not supported.");
		}
		bool found = false;
		if (Secondary == null)
		{
			ValueUtilities.ThrowWithCode(1048578, "No certificate provided");
		}
		if (Primary == null)
		{
			ValueUtilities.ThrowWithCode(1048578, "No CA certificate provided");
		}
		short serverResult = 0;
		byte[] reply = null;
		object holder;
		try
		{
			Entries.Clear();
			holder = (object)CurrentResponse;
			ValueUtilities.DisposeAndNull(ref holder);
			CurrentResponse = (OcspResponseHolder)holder;
			CurrentResponse = (OcspResponseHolder)null;
			TElX509Certificate certificate = Secondary.NativeCertificate;
			TElX509Certificate caCertificate = Primary.NativeCertificate;
			try
			{
				// Requires the extension object, the access list, bit 0x2000 set in Included, and
				// at least one access description before any description is examined.
				if (certificate.Extensions != null && certificate.Extensions.AuthorityInformationAccess != null && 8192 == (certificate.Extensions.Included & 0x2000) && certificate.Extensions.AuthorityInformationAccess.Count > 0)
				{
					int count = certificate.Extensions.AuthorityInformationAccess.Count;
					for (int i = 0; i < count; i++)
					{
						TElAccessDescription description = certificate.Extensions.AuthorityInformationAccess[i];
						// Only descriptions whose access method matches the OCSP OID count;
						// descriptions with other methods are passed over.
						if (SBBufferUtils.__Global.CompareContent(description.AccessMethod, SBConstants.__Global.SB_OID_ACCESS_METHOD_OCSP))
						{
							found = true;
							string url = description.AccessLocation.UniformResourceIdentifier;
							// Only http and https URLs are contacted, compared case-insensitively.
							// Any other scheme leaves CurrentResponse null, and the check below
							// then throws, so later descriptions are not tried.
							if (SBStrUtils.__Global.StringStartsWith(url, "http://", IgnoreCase: true) || SBStrUtils.__Global.StringStartsWith(url, "https://", IgnoreCase: true))
							{
								TElHTTPOCSPClient ocspClient = new TElHTTPOCSPClient();
								TElHTTPSClient httpClient = new TElHTTPSClient();
								try
								{
									// The manager's stores are copied into native form for this
									// request and cleared again in the finally, whether or not the
									// request succeeds.
									CopyStoresToNative();
									SetupHTTPClientEvents(httpClient);
									ApplyHTTPClientSettings(httpClient);
									httpClient.OnError += new TSBErrorEvent(OnError);
									ocspClient.HTTPClient = httpClient;
									ocspClient.URL = url;
									TElMemoryCertStorage certStorage = new TElMemoryCertStorage();
									try
									{
										TElMemoryCertStorage issuerStorage = new TElMemoryCertStorage();
										try
										{
											certStorage.Add(certificate, CopyPrivateKey: false);
											issuerStorage.Add(caCertificate, CopyPrivateKey: false);
											ocspClient.CertStorage = certStorage;
											ocspClient.IssuerCertStorage = issuerStorage;
											int result = 79878;
											RaiseIntercept(0, "OCSPManager.BeforeRequest.OCSPClient", ocspClient);
											try
											{
												result = ocspClient.PerformRequest(ref serverResult, ref reply);
											}
											catch (Exception requestError)
											{
												StreamUtils.ThrowWithMessage(requestError, "Failed to retrieve an OCSP response (" + url + ")");
											}
											RaiseIntercept(0, "OCSPManager.AfterRequest.OCSPClient", ocspClient);
											// Both the client result and the server's response
											// status must be 0. The first success is stored with
											// its URL and ends the loop. Anything else throws for
											// this URL without trying the next one.
											if (result == 0 && serverResult == 0)
											{
												CurrentResponse = new OcspResponseHolder();
												CurrentResponse.NativeResponse.Assign(ocspClient.Response);
												CurrentResponse.SetLocation(url);
												break;
											}
											ValueUtilities.ThrowWithCode(28311572, "Failed to retrieve an OCSP response (" + url + ")");
										}
										finally
										{
											holder = (object)issuerStorage;
											ValueUtilities.DisposeAndNull(ref holder);
											issuerStorage = (TElMemoryCertStorage)holder;
										}
									}
									finally
									{
										holder = (object)certStorage;
										ValueUtilities.DisposeAndNull(ref holder);
										certStorage = (TElMemoryCertStorage)holder;
									}
								}
								finally
								{
									holder = (object)ocspClient;
									ValueUtilities.DisposeAndNull(ref holder);
									ocspClient = (TElHTTPOCSPClient)holder;
									holder = (object)httpClient;
									ValueUtilities.DisposeAndNull(ref holder);
									httpClient = (TElHTTPSClient)holder;
									ClearNativeStores();
								}
							}
						}
						if (found && CurrentResponse == null)
						{
							ValueUtilities.ThrowWithCode(28311572, "No usable OCSP responders identified");
						}
					}
				}
			}
			finally
			{
				// The raw reply buffer is released whether or not retrieval succeeded.
				SBUtils.__Global.ReleaseArray(ref reply);
			}
			// Rebuilds Entries from whatever response was stored; with none, Entries stays empty.
			ImportNativeEntries();
		}
		catch (SecureBlackboxErrorBase)
		{
			// Library errors pass through unchanged. Any other exception is rethrown through
			// ThrowWithMessage with the text "Operation failed", the same pattern the public
			// methods below use.
			throw;
		}
		catch (Exception ex)
		{
			StreamUtils.ThrowWithMessage(ex, "Operation failed");
		}
		return found;
	}

	/// <summary>
	/// Linear search of Entries by serial-number content that returns the first matching index or
	/// -1. For example, entries with serials A, B, B searched for B give 1.
	/// </summary>
	public int FindEntryIndex(byte[] serialNumber)
	{
		int index = -1;
		try
		{
			int count = Entries.Count;
			for (int i = 0; i < count; i++)
			{
				if (SBBufferUtils.__Global.CompareContent((Entries[i] as CrlEntryInfo).SerialNumber, serialNumber))
				{
					index = i;
					break;
				}
			}
		}
		catch (SecureBlackboxErrorBase)
		{
			throw;
		}
		catch (Exception ex)
		{
			StreamUtils.ThrowWithMessage(ex, "Operation failed");
		}
		return index;
	}

	/// <summary>
	/// Reads the file first as an OCSP response. If that fails for any reason, it reopens the file
	/// and reads it as the XML entry list. If both fail, Entries is cleared and the XML error is
	/// what propagates. On success, the AfterLoad intercept receives the native response.
	/// </summary>
	public void LoadResponseFile(string path)
	{
		try
		{
			object holder = (object)CurrentResponse;
			ValueUtilities.DisposeAndNull(ref holder);
			CurrentResponse = (OcspResponseHolder)holder;
			try
			{
				CurrentResponse = new OcspResponseHolder(path);
				ImportNativeEntries();
				RaiseIntercept(0, "OCSPManager.AfterLoad.OCSPResponse", CurrentResponse.NativeResponse);
				// Returning here skips the XML fallback in the catch.
				return;
			}
			catch (Exception)
			{
				// The partly created holder is disposed and the field set to null, so a failed
				// parse leaves no response behind.
				holder = (object)CurrentResponse;
				ValueUtilities.DisposeAndNull(ref holder);
				CurrentResponse = (OcspResponseHolder)holder;
				CurrentResponse = (OcspResponseHolder)null;
				Stream stream = ValueUtilities.OpenFileRead(path);
				try
				{
					LoadEntriesFromStream(stream);
				}
				catch (Exception)
				{
					Entries.Clear();
					throw;
				}
				finally
				{
					holder = (object)stream;
					ValueUtilities.DisposeAndNull(ref holder);
					stream = (Stream)holder;
				}
			}
		}
		catch (SecureBlackboxErrorBase)
		{
			throw;
		}
		catch (Exception ex)
		{
			StreamUtils.ThrowWithMessage(ex, "Operation failed");
		}
	}

	/// <summary>
	/// Reads source.Length bytes into one buffer with a single Read call. It tries those bytes as
	/// an OCSP response and falls back to the XML entry list through LoadEntriesFromBytes. The old
	/// response and entries are dropped before reading, so a failure leaves no response and an
	/// empty list.
	/// </summary>
	public void LoadResponseStream(Stream source)
	{
		byte[] buffer = null;
		try
		{
			Entries.Clear();
			object holder = (object)CurrentResponse;
			ValueUtilities.DisposeAndNull(ref holder);
			CurrentResponse = (OcspResponseHolder)holder;
			CurrentResponse = (OcspResponseHolder)null;
			buffer = ValueUtilities.ResizeBytes(buffer, (int)source.Length);
			int length;
			if (buffer == null)
			{
				length = 0;
			}
			else
			{
				length = buffer.Length;
			}
			source.Read(buffer, 0, length);
			try
			{
				CurrentResponse = new OcspResponseHolder(buffer, 0, length);
				ImportNativeEntries();
				RaiseIntercept(0, "OCSPManager.AfterLoad.OCSPResponse", CurrentResponse.NativeResponse);
			}
			catch (Exception)
			{
				holder = (object)CurrentResponse;
				ValueUtilities.DisposeAndNull(ref holder);
				CurrentResponse = (OcspResponseHolder)holder;
				CurrentResponse = (OcspResponseHolder)null;
				try
				{
					LoadEntriesFromBytes(buffer);
				}
				catch (Exception)
				{
					Entries.Clear();
					throw;
				}
			}
		}
		catch (SecureBlackboxErrorBase)
		{
			throw;
		}
		catch (Exception ex)
		{
			StreamUtils.ThrowWithMessage(ex, "Operation failed");
		}
	}

	/// <summary>
	/// Wraps the bytes as a stream and reuses LoadResponseStream, so the same response-then-XML
	/// fallback applies. BuildSelfSignedResponse loads its output this way.
	/// </summary>
	public void LoadResponseBytes(byte[] data)
	{
		try
		{
			Stream stream = StreamUtils.WrapBytesAsStream(data);
			try
			{
				LoadResponseStream(stream);
			}
			finally
			{
				object holder = (object)stream;
				ValueUtilities.DisposeAndNull(ref holder);
				stream = (Stream)holder;
			}
		}
		catch (SecureBlackboxErrorBase)
		{
			throw;
		}
		catch (Exception ex)
		{
			StreamUtils.ThrowWithMessage(ex, "Operation failed");
		}
	}

	/// <summary>
	/// Checks the response signature against Primary's certificate when it is set, or against null
	/// otherwise. The library's result is mapped by ConvertSignatureValidity. Intercepts receive
	/// the response and the CA certificate before validation runs.
	/// </summary>
	public int Validate()
	{
		if (!StreamUtils.IsNotNull((object)CurrentResponse))
		{
			ValueUtilities.ThrowWithCode(1048578, "No OCSP response has been provided");
		}
		TElX509Certificate caCertificate = default(TElX509Certificate);
		int validity = 1;
		try
		{
			if (Primary != null)
			{
				caCertificate = Primary.NativeCertificate;
			}
			else
			{
				caCertificate = null;
			}
			RaiseIntercept(0, "OCSPManager.BeforeValidate.OCSPResponse", CurrentResponse.NativeResponse);
			RaiseIntercept(0, "OCSPManager.BeforeValidate.CACertificate", caCertificate);
			validity = CryptoHelpers.ConvertSignatureValidity(CurrentResponse.NativeResponse.Validate(caCertificate));
		}
		catch (SecureBlackboxErrorBase)
		{
			throw;
		}
		catch (Exception ex)
		{
			StreamUtils.ThrowWithMessage(ex, "Operation failed");
		}
		return validity;
	}

	/// <summary>
	/// Creates the file and writes the XML entry list into it; the stream is disposed even when
	/// writing fails.
	/// </summary>
	public void SaveEntriesToFile(string path)
	{
		try
		{
			Stream stream = ValueUtilities.CreateFileWrite(path);
			try
			{
				SaveEntriesToStream(stream);
			}
			finally
			{
				object holder = (object)stream;
				ValueUtilities.DisposeAndNull(ref holder);
				stream = (Stream)holder;
			}
		}
		catch (SecureBlackboxErrorBase)
		{
			throw;
		}
		catch (Exception ex)
		{
			StreamUtils.ThrowWithMessage(ex, "Operation failed");
		}
	}

	/// <summary>
	/// Writes Entries, not the response, as an OCSPEntries root holding one Entry element per item,
	/// which is the shape LoadEntriesFromStream accepts. The document is disposed afterwards.
	/// </summary>
	public void SaveEntriesToStream(Stream target)
	{
		try
		{
			TElXMLDOMDocument document = new TElXMLDOMDocument();
			try
			{
				TElXMLDOMElement root = document.CreateElement("OCSPEntries");
				document.AppendChild((TElXMLDOMNode)root);
				int count = Entries.Count;
				for (int i = 0; i < count; i++)
				{
					TElXMLDOMElement element = document.CreateElement("Entry");
					root.AppendChild((TElXMLDOMNode)element);
					// Each element is attached to the root before the entry fills in its content.
					CrlEntryInfo entry = Entries[i] as CrlEntryInfo;
					entry.SaveToXML(document, element);
				}
				document.SaveToStream(target, 0, "");
			}
			finally
			{
				object holder = (object)document;
				ValueUtilities.DisposeAndNull(ref holder);
				document = (TElXMLDOMDocument)holder;
			}
		}
		catch (SecureBlackboxErrorBase)
		{
			throw;
		}
		catch (Exception ex)
		{
			StreamUtils.ThrowWithMessage(ex, "Operation failed");
		}
	}

	/// <summary>
	/// Serialises Entries into a memory stream and returns the bytes that ReadStreamToBytes
	/// extracts from it.
	/// </summary>
	public byte[] SaveEntriesToBytes()
	{
		byte[] result = default(byte[]);
		try
		{
			Stream stream = new MemoryStream();
			try
			{
				SaveEntriesToStream(stream);
				result = StreamUtils.ReadStreamToBytes(stream);
			}
			finally
			{
				object holder = (object)stream;
				ValueUtilities.DisposeAndNull(ref holder);
				stream = (Stream)holder;
			}
		}
		catch (SecureBlackboxErrorBase)
		{
			throw;
		}
		catch (Exception ex)
		{
			StreamUtils.ThrowWithMessage(ex, "Operation failed");
		}
		return result;
	}

	/// <summary>
	/// Setting goes through SetResponse, so the assigned object fills a new manager-owned holder
	/// via CopyFrom instead of being kept.
	/// </summary>
	public OcspResponseHolder Response
	{
		get
		{
			return GetResponse();
		}
		set
		{
			SetResponse(value);
		}
	}

	/// <summary>
	/// Setting goes through SetActiveEntries, which copies the items into Entries instead of
	/// keeping the given list.
	/// </summary>
	public OcspEntryList EntryList
	{
		get
		{
			return GetActiveEntries();
		}
		set
		{
			SetActiveEntries(value);
		}
	}

	/// <summary>
	/// Returns the shared factory, which also serves as this type's converter.
	/// </summary>
	public override ComponentBase.ValueConverter GetConverter()
	{
		return OcspManagerFactory.Instance57;
	}

	/// <summary>
	/// The converter argument is not used; the call opens the shared descriptor Instance56.
	/// </summary>
	public static new void RegisterComponent(ComponentBase.ValueConverter converter)
	{
		((TlsClientSettingsBase.ClientHelper)SlotHolderBase.SlotHolderDescriptor.Instance56).Open2();
	}

	public static new void UnregisterComponent(ComponentBase.ValueConverter converter)
	{
		((TlsClientSettingsBase.ClientHelper)SlotHolderBase.SlotHolderDescriptor.Instance56).Close2();
	}

	/// <summary>
	/// Singleton descriptor that reports OCSPManager2 as its component type and constructs
	/// instances with the given owner and context. Open2 and Close2 route back to OCSPManager2's
	/// register and unregister methods.
	/// </summary>
	public class OcspManagerFactory : SlotHolderBase.SlotHolderDescriptor
	{
		public static readonly OcspManagerFactory Instance57 = new OcspManagerFactory();

		protected internal OcspManagerFactory()
		{
		}

		public override Type GetComponentType()
		{
			return typeof(OCSPManager2);
		}

		public override object CreateComponent(object owner, object context)
		{
			return new OCSPManager2(owner, context);
		}

		public override void Open2()
		{
			OCSPManager2.RegisterComponent(this);
		}

		public override void Close2()
		{
			OCSPManager2.UnregisterComponent(this);
		}
	}
}
}
