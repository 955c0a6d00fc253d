/*
 * Manages OCSP revocation data for one certificate and its CA: it holds a parsed OCSP response
 * together with a flat list of per-certificate check entries that mirrors it. Responses come in
 * from BER data, from an XML entry list, from the CA's OCSP responders named in the certificate,
 * or are generated locally by signing the entries added with AddEntry. RebuildEntries derives the
 * entry list from the response after each load or assignment, while GenerateResponse goes the
 * other way, turning entries into a signed response that is then loaded back through
 * LoadResponseFromBytes. TLS and HTTP client events are forwarded to the owner when it implements
 * ITlsPeerEvents.
 */
using System;
using SBUtils;
using SBCustomCertStorage;
using SBX509;
using SBConstants;
using SBX509Ext;
using SBHashFunction;
using SBAsn1;
using SBAsn1Tree;
using SBOCSPClient;
using SBOCSPCommon;
using SBUtilsCore;
using SBXMLCore;

using System.Collections;
using System.IO;

namespace App.Items
{
	[Component("OCSPManager", 267, "")]
	public class OCSPManager : ProviderBase
	{

		/// <summary>
		/// Set in the constructor only when the owner implements ITlsPeerEvents; every event
		/// forwarder below does nothing while it is null.
		/// </summary>
		protected internal ITlsPeerEvents Listener;
		
		/// <summary>
		/// Owned by this manager: every replacement path frees the previous instance before storing
		/// a new one, and Release frees it.
		/// </summary>
		protected internal OcspEntry Response;
		
		/// <summary>
		/// The manager's own entry list, created once in the constructor and reused; loads and
		/// rebuilds clear and refill it rather than replacing it.
		/// </summary>
		protected internal CrlEntryInfoList Entries;
		
		/// <summary>
		/// What GetEntries returns: normally the same object as Entries, but null after
		/// SetEntries(null).
		/// </summary>
		protected internal CrlEntryInfoList EntrySource;

		/// <summary>
		/// Copies data into a MemoryStream and rewinds it to position 0 so LoadFromStream parses
		/// from the first byte; the stream is freed even if parsing fails.
		/// </summary>
		protected internal void LoadFromBytes(byte[] data)
		{
			OCSPManager self = this;
			Stream stream;
			stream = new MemoryStream();
			try
			{
				SBStreams.__Global.StreamWrite(stream, (byte[])(data));
				SBStreams.__Global.SetStreamPosition(stream, 0L);
				self.LoadFromStream(stream);
			}
			finally
			{
				object obj3 = (object)(stream);
				ApiHelper.FreeAndNil(ref obj3);
				stream = (Stream)(obj3);
			}
		}

		/// <summary>
		/// Parses the XML form written by SaveEntriesToStream: a root named OCSPEntries whose Entry
		/// child elements each become a RevocationInfo. Entries is cleared first, so a failed load
		/// leaves only the entries that parsed before the failure.
		/// </summary>
		protected internal void LoadFromStream(Stream source)
		{
			Entries.Clear();
			var doc = new TElXMLDOMDocument();
			try
			{
				doc.LoadFromStream(source);
				TElXMLDOMElement root = doc.DocumentElement;

				// A document with any other root name is reported as an error.
				if (!(SBStrUtils.__Global.StringEquals(root.NodeName, "OCSPEntries")))
				{
					ApiHelper.RaiseError(28311575, "Wrong OCSP list structure");
				}

				int i;
				// Loop idiom used throughout: with 3 children, last becomes 2, then 3, and the
				// do-while runs i = 0, 1, 2; with no children last is -1 and the body is skipped.
				int last = root.ChildNodes.Length - 1;
				i = 0;
				if (i <= last)
				{
					last++;
					do
					{
						// NodeType 1 is the DOM element node type, so text, comment and whitespace
						// nodes between entries are skipped, as are elements with other names.
						if ((root.ChildNodes.get_ItemDefault(i).NodeType == 1) && (SBStrUtils.__Global.StringEquals(root.ChildNodes.get_ItemDefault(i).NodeName, "Entry")))
						{
							var node = root.ChildNodes.get_ItemDefault(i) as TElXMLDOMElement;
							var entry = new RevocationInfo();
							try
							{
								entry.LoadFromXML(node);
							}
							catch (Exception)
							{
								// A half-loaded entry is freed before the exception is rethrown,
								// so it is never added to Entries.
								object obj1 = (object)(entry);
								ApiHelper.FreeAndNil(ref obj1);
								entry = (RevocationInfo)(obj1);
								throw;
							}
							Entries.AddElement(entry);
						}
						i++;
					}
					while (!(i == last));
				}
			}
			finally
			{
				object obj2 = (object)(doc);
				ApiHelper.FreeAndNil(ref obj2);
				doc = (TElXMLDOMDocument)(obj2);
			}
		}

		/// <summary>
		/// Rebuilds Entries from the single responses inside Response, one RevocationInfo per item,
		/// in the response's order. With no Response, Entries is left empty.
		/// </summary>
		protected internal void RebuildEntries()
		{
			Entries.Clear();
			if ((Response == null))
			{
				return;
			}
			TElOCSPSingleResponse item;
			RevocationInfo entry;
			int i;
			int last = Response.NativeResponse.ResponseCount - 1;
			i = 0;
			if (i <= last)
			{
				last++;
				do
				{
					item = Response.NativeResponse[i];
					entry = new RevocationInfo();
					try
					{
						entry.SerialNumber = SerialNumberConverter.FromNative(item.SerialNumber);
						entry.Status = CrlReasonConverter.CertStatusFromNative(item.CertStatus);
						// Unset dates arrive as the library's empty date and are stored as empty
						// strings rather than converted.
						if (item.ThisUpdate != SBDateUtils.__Global.EmptyDateTime())
						{
							entry.ThisUpdate = ApiHelper.DateToString(item.ThisUpdate);
						}
						else
						{
							entry.ThisUpdate = "";
						}
						if (item.NextUpdate != SBDateUtils.__Global.EmptyDateTime())
						{
							entry.NextUpdate = ApiHelper.DateToString(item.NextUpdate);
						}
						else
						{
							entry.NextUpdate = "";
						}
						if (item.RevocationTime != SBDateUtils.__Global.EmptyDateTime())
						{
							entry.RevocationTime = ApiHelper.DateToString(item.RevocationTime);
						}
						else
						{
							entry.RevocationTime = "";
						}
						// Entries built here never get a kept certificate, so OnCertificateCheck
						// cannot match them.
						entry.RevocationReasons = CrlReasonConverter.ReasonsFromNative(item.RevocationReasons);
					}
					catch (Exception)
					{
						object obj1 = (object)(entry);
						ApiHelper.FreeAndNil(ref obj1);
						entry = (RevocationInfo)(obj1);
						throw;
					}
					Entries.AddElement(entry);
					i++;
				}
				while (!(i == last));
			}
		}
		
		/// <summary>
		/// Certificate-list requests are not forwarded to the listener.
		/// </summary>
		protected internal override void OnTlsCertificateList(string connection, string hosts, string issuers, string algorithms, string[] certificates)
		{
		}

		protected internal override void OnTlsCertValidate(string connection, string address, bool[] accept)
		{
			if (Listener != null)
			{
				Listener.FireTLSCertValidate(connection, address, accept);
			}
		}

		protected internal override void OnTlsCertNeeded(string connection, string address)
		{
			if (Listener != null)
			{
				Listener.FireTLSCertNeeded(connection, address);
			}
		}

		protected internal override void OnTlsPsk(string connection, string identity)
		{
			if (Listener != null)
			{
				Listener.FireTLSPSK(connection, identity);
			}
		}

		protected internal override void OnTlsHandshake(string connection, bool[] abort)
		{
			if (Listener != null)
			{
				Listener.FireTLSHandshake(connection, abort);
			}
		}

		protected internal override void OnTlsEstablished(string connection, string host, string cipherSuite, byte[] data, bool[] abort)
		{
			if (Listener != null)
			{
				Listener.FireTLSEstablished(connection, host, cipherSuite, data, abort);
			}
		}

		protected internal override void OnTlsShutdown(string connection)
		{
			if (Listener != null)
			{
				Listener.FireTLSShutdown(connection);
			}
		}
		
		/// <summary>
		/// The listener receives a single notification string with connection and value joined by a
		/// semicolon, e.g. "c1;good".
		/// </summary>
		protected internal override void OnCertStatusNotification(string connection, string value)
		{
			if (Listener != null)
			{
				Listener.FireNotification("TLSExtensions.CertificateStatus", connection + ";" + value);
			}
		}

		/// <summary>
		/// Only the error code is forwarded, with an empty message; the fatal and remote flags are
		/// not passed on.
		/// </summary>
		protected internal void OnError(object sender, int errorCode, bool fatal, bool remote)
		{
			if (Listener != null)
			{
				Listener.FireError(errorCode, "");
			}
		}

		/// <summary>
		/// Handler the OCSP server calls for each certificate while GenerateResponse runs. The out
		/// parameters are first set to defaults, which stand when no entry matches. Entries from
		/// GetEntries are scanned in order and the first one whose kept certificate has the
		/// requested serial number (byte-for-byte compare) supplies status, reasons and the three
		/// dates; entries without a kept certificate are skipped.
		/// </summary>
		protected internal void OnCertificateCheck(object sender, byte[] hashAlgorithm, byte[] issuerNameHash, byte[] issuerKeyHash, byte[] serialNumber, ref short certStatus, ref int reason, ref DateTime revocationTime, ref DateTime thisUpdate, ref DateTime nextUpdate)
		{
			OCSPManager self = this;
			certStatus = 2;
			reason = 1;
			revocationTime = SBDateUtils.__Global.EmptyDateTime();
			thisUpdate = SBDateUtils.__Global.EmptyDateTime();
			nextUpdate = SBDateUtils.__Global.EmptyDateTime();
			int i;
			int last = self.Entries2.Count - 1;
			i = 0;
			if (i <= last)
			{
				last++;
				do
				{
					if (((self.GetEntries().GetEntry(i).GetKeptCertificate() != null) && (SBBufferUtils.__Global.CompareArrays(self.GetEntries().GetEntry(i).GetKeptCertificate().SerialNumber, serialNumber) == 0)))
					{
						certStatus = CrlReasonConverter.CertStatusToNative(self.GetEntries().GetEntry(i).Status);
						reason = CrlReasonConverter.ReasonsToNative(self.GetEntries().GetEntry(i).RevocationReasons);
						revocationTime = ApiHelper.StringToDate(self.GetEntries().GetEntry(i).GetRevocationDate());
						thisUpdate = ApiHelper.StringToDate(self.GetEntries().GetEntry(i).GetThisUpdateDate());
						nextUpdate = ApiHelper.StringToDate(self.GetEntries().GetEntry(i).GetNextUpdateDate());
						break;
					}
					i++;
				}
				while (!(i == last));
			}
		}
		// Gets the OCSP response being processed.
		public OcspEntry GetResponse()
		{
			OcspEntry result;
			result = Response;
			return result;
		}
		
		/// <summary>
		/// Assigning a response frees the current one and stores a new OcspEntry filled via Assign
		/// from value, so the manager keeps its own instance and the caller keeps theirs; Entries
		/// is then rebuilt from it. Assigning null only frees the current response and leaves
		/// Entries as it was. Assigning the instance already held does nothing.
		/// </summary>
		public void SetResponse(OcspEntry value)
		{
			OCSPManager self = this;
			if ((value != Response))
			{
				if ((Response != null))
				{
					try
					{
						object obj1 = (object)(Response);
						ApiHelper.FreeAndNil(ref obj1);
						Response = (OcspEntry)(obj1);
					}
					finally
					{
						// The finally keeps Response null even if freeing throws, so a freed
						// object is never left in the field.
						Response = null;
					}
				}
				if ((value != null))
				{
					Response = new OcspEntry();
					Response.Assign((CryptoKeyBase)(value));
					self.RebuildEntries();
				}
			}
		}

		public CrlEntryInfoList GetEntries()
		{
			CrlEntryInfoList result;
			result = EntrySource;
			return result;
		}
		
		/// <summary>
		/// A non-null list is copied into the internal Entries through CopyFrom, and EntrySource is
		/// pointed at Entries, not at value, so later changes to the caller's list do not reach
		/// this manager. Null clears Entries and makes GetEntries return null. Passing the current
		/// list is ignored.
		/// </summary>
		public void SetEntries(CrlEntryInfoList value)
		{
			if (((value != EntrySource) && (value != Entries)))
			{
				if ((value != null))
				{
					Entries.CopyFrom((ElementList)(value));
					EntrySource = Entries;
				}
				else
				{
					Entries.Clear();
					EntrySource = null;
				}
			}
		}

		/// <summary>
		/// Starts with no response and an empty entry list that EntrySource points to.
		/// </summary>
		public OCSPManager(object owner, object context) : base(owner, context)
		{
			if (owner is ITlsPeerEvents)
			{
				Listener = (ITlsPeerEvents)(owner);
			}
			Response = null;
			Entries = new CrlEntryInfoList();
			EntrySource = Entries;
		}

		/// <summary>
		/// Frees the owned response and entry list before the base release.
		/// </summary>
		public override void Release()
		{
			object obj1 = (object)(Response);
			ApiHelper.FreeAndNil(ref obj1);
			Response = (OcspEntry)(obj1);
			obj1 = (object)(Entries);
			ApiHelper.FreeAndNil(ref obj1);
			Entries = (CrlEntryInfoList)(obj1);
			base.Release();
		}

		public static void RegisterDefault()
		{
			Register(OCSPManager.ManagerFactory.Instance);
		}

		public static void UnregisterDefault()
		{
			Unregister(OCSPManager.ManagerFactory.Instance);
		}
		// Replaces the OCSP response being processed with a new, empty one.
		public void ResetResponse()
		{
			if ((Response != null))
			{
				object obj1 = (object)(Response);
				ApiHelper.FreeAndNil(ref obj1);
				Response = (OcspEntry)(obj1);
			}
			Response = new OcspEntry();
		}
		// Adds a check information to the OCSP response.
		//
		// <remarks>
		// If you are accumulating certificate statuses into an OCSP response,
		// use this method to add details of another check to it. <b>status</b>
		// specifies the value of the certificate status field to add, which
		// normally corresponds to the validation
		// result of the certificate in question.
		// </remarks>
		//
		// <param name="status">Certificate status to set for the certificate.</param>
		// <param name="revocationTime">For revoked certificates, the time when the check to add the entry had revocation effect.</param>
		// <param name="revocationReasons">Individual reason(s) for revocation.</param>
		//
		public int AddEntry(int status, string revocationTime, int revocationReasons)
		{
			int result;
			if ((Response == null))
			{
				ApiHelper.RaiseError(1048578, "No OCSP response has been provided");
			}
			if ((Certificate == null))
			{
				ApiHelper.RaiseError(1048578, "No certificate provided");
			}
			var check = new RevocationInfo();
			try
			{
				check.SerialNumber = Certificate.SerialNumber;
				check.Status = status;
				check.ThisUpdate = ApiHelper.DateToString(SBDateUtils.__Global.DateTimeUtcNow());
				check.NextUpdate = "";
				check.RevocationTime = revocationTime;
				check.RevocationReasons = revocationReasons;
				check.KeepCertificate(Certificate.NativeCertificate);
			}
			catch (Exception)
			{
				// On failure the entry is freed before rethrowing, so Entries gets nothing.
				object obj1 = (object)(check);
				ApiHelper.FreeAndNil(ref obj1);
				check = (RevocationInfo)(obj1);
				throw;
			}
			result = Entries.AddElement(check);
			return result;
		}
		// Clears the OCSP response from check entries.
		//
		// <remarks>
		// Use this method if you need to delete all check entries from the OCSP
		// response.
		// </remarks>
		public void ClearResponse()
		{
			if ((Response == null))
			{
				ApiHelper.RaiseError(1048578, "No OCSP response has been provided");
			}
			Response.NativeResponse.Clear();
			Entries.Clear();
		}
		// Composes a signed OCSP response for the certificates of the check entries.
		public void GenerateResponse()
		{
			OCSPManager self = this;
			if ((CACertificate == null))
			{
				ApiHelper.RaiseError(1048578, "No CA certificate provided");
			}
			string algorithmName;
			// 32767 marks "no algorithm chosen"; while it stays, the server's own signature
			// algorithm setting is left as is.
			int signatureAlgorithm = 32767;

			algorithmName = Response.GetSignatureAlgorithm();
			string nameRef = algorithmName;

			int nameLength;
			if (algorithmName != null)
			{
				nameLength = nameRef.Length;
			}
			else
			{
				nameLength = 0;
			}
			// The name is tried first as an OCSP signature algorithm and, if that yields the
			// marker, as a general signature algorithm OID or name.
			if (nameLength > 0)
			{
			
				// have an OCSP signature algorithm declared?

				signatureAlgorithm = CrlReasonConverter.OcspSignatureAlgorithmFromString(algorithmName);
				if ((signatureAlgorithm == 32767))
				{
					// have a standard signature OID or name?
					signatureAlgorithm = CrlReasonConverter.SignatureAlgorithmFromString(algorithmName);
				}
			}
			var certStorage = new SBCustomCertStorage.TElMemoryCertStorage(null);
			var issuerStorage = new SBCustomCertStorage.TElMemoryCertStorage(null);
			byte[] responseData = null;
			int i;
			try
			{
				// add the requested certificates

				int last = Entries.Count - 1;
				i = 0;
				if (i <= last)
				{
					last++;
					do
					{
						if ((Entries.GetEntry(i).GetKeptCertificate() != null))
						{
							certStorage.Add((SBX509.TElX509Certificate)(Entries.GetEntry(i).GetKeptCertificate()), false);
						}
						i++;
					}
					while (!(i == last));
				}
				// Entries without kept certificates contribute nothing, so a list loaded from XML
				// or rebuilt from a response can leave the storage empty and is reported here.
				if ((certStorage.Count == 0))
				{
					ApiHelper.RaiseError(1048578, "No certificates provided");
				}
				// The issuer storage serves both as the client's issuer source and, below, as the
				// server's signing storage.
				issuerStorage.Add((SBX509.TElX509Certificate)(CACertificate.NativeCertificate), true);

				SBOCSPClient.TElOCSPClient client = new SBOCSPClient.TElFileOCSPClient(null);
				try
				{
					client.CertStorage = certStorage;
					client.IssuerCertStorage = issuerStorage;

					// initialize the nonce field

					byte[] nonce = null;
					SBUtils.__Global.SetLength(ref nonce, 8);
					byte[] nonceBuffer = nonce;
					int nonceOffset = 0;
					byte[] nonceRef = nonce;
					int nonceLength;
					if (nonce != null)
					{
						nonceLength = nonceRef.Length;
					} else
					{
						nonceLength = 0;
					}
					SBRandom.__Global.SBRndGenerate(nonceBuffer, nonceOffset, nonceLength);
					client.Nonce = nonce;

					client.HashAlgorithm = SBOCSPClient.__Global.GetOCSPHashAlgorithm();

					// The issuer is taken from the issuer storage rather than looked up.
					client.ExplicitIssuerCert = true;
					byte[] request = null;
					i = client.CreateRequest(ref request);
					if (i != 0)
					{
						ApiHelper.RaiseError(28311572, "Failed to assemble the OCSP request, error " + ApiHelper.ErrorCodeToString(i));

					}
					var server = new SBOCSPServer.TElOCSPServer(null);
					try
					{
						// The responder is identified by the signer's name in the produced
						// response.
						server.ResponderIdType = ResponderIDType.Name;

						if (signatureAlgorithm != 32767) // we have a signature algorithm OID at hand
						{
							server.SignatureAlgorithm = signatureAlgorithm;
						}

						// ProducedAt comes from the current response's string value, converted to
						// a date.
						server.ProducedAt = ApiHelper.StringToDate(Response.GetProducedAt());
						server.IssuerHashAlgorithm = SBOCSPClient.__Global.GetOCSPHashAlgorithm();
						server.IncludeCertificates = true;
						server.SigningCertStorage = issuerStorage;
						server.OnCertificateCheck += new SBOCSPCommon.TSBCertificateOCSPCheckEvent(OnCertificateCheck);
						i = server.ProcessRequest(request, ref responseData);
						if (i != 0)
						{
							ApiHelper.RaiseError(28311557, "Failed to process the OCSP request, error " + ApiHelper.ErrorCodeToString(i));
						}
					}
					finally
					{
						object obj5 = (object)(server);
						ApiHelper.FreeAndNil(ref obj5);
						server = (SBOCSPServer.TElOCSPServer)(obj5);
					}

				}
				finally
				{
					object obj6 = (object)(client);
					ApiHelper.FreeAndNil(ref obj6);
					client = (SBOCSPClient.TElOCSPClient)(obj6);
				}

			}
			finally
			{
				object obj7 = (object)(certStorage);
				ApiHelper.FreeAndNil(ref obj7);
				certStorage = (SBCustomCertStorage.TElMemoryCertStorage)(obj7);
				object obj8 = (object)(issuerStorage);
				ApiHelper.FreeAndNil(ref obj8);
				issuerStorage = (SBCustomCertStorage.TElMemoryCertStorage)(obj8);
			}

			// OCSP request/response cycle complete -> store the result

			self.LoadResponseFromBytes(responseData);
		}

		/// <summary>
		/// Looks up the current Certificate among the single responses of Response and converts its
		/// native status; a certificate with no matching response yields 0.
		/// </summary>
		public int GetCertificateStatus()
		{
			int result;
			if ((Certificate == null))
			{
				ApiHelper.RaiseError(1048578, "No certificate provided");
			}
			if ((Response == null))
			{
				ApiHelper.RaiseError(1048578, "No CRL is provided");
			}
			int i = Response.NativeResponse.FindResponse(Certificate.NativeCertificate, null);
			if ((i >= 0))
			{
				result = CrlReasonConverter.CertStatusFromNative(Response.NativeResponse[i].CertStatus);
			}
			else
			{
				result = 0;
			}
			return result;
		}
		
		/// <summary>
		/// Asks the CA's OCSP responders for the current certificate's status. Responder URLs come
		/// from the certificate's Authority Information Access entries with the OCSP access method;
		/// only http and https URLs are contacted, in order, and the first successful response is
		/// kept. Returns true if any OCSP access entry was found, even if none was usable. Entries
		/// and any previous response are discarded first, and Entries is rebuilt from whatever
		/// response was obtained.
		/// </summary>
		public bool RetrieveResponses(string location)
		{
			bool result;
			OCSPManager self = this;
			SBX509.TElX509Certificate certificate, caCertificate;
			SBX509Ext.TElAccessDescription accessDescription;
			SBHTTPOCSPClient.TElHTTPOCSPClient ocspClient;
			SBHTTPSClient.TElHTTPSClient httpClient;
			int requestResult;
			string url;
			SBCustomCertStorage.TElMemoryCertStorage issuerStorage;
			short serverResult = 0;
			byte[] responseData = null;

			// A non-empty location is reported as unsupported; null or empty means using the
			// certificate's own responder list.
			string locationRef = location;
			if (location != null)
			{
				if (locationRef.Length > 0)
				{
					ApiHelper.RaiseError(1048584, "Retrieval of OCSP responses from custom locations is not supported.");
				}
			}
			
			result = false;

			if ((Certificate == null))
			{
				ApiHelper.RaiseError(1048578, "No certificate provided");
			}
			if ((CACertificate == null))
			{
				ApiHelper.RaiseError(1048578, "No CA certificate provided");
			}

			try
			{
				Entries.Clear();
				if ((Response != null))
				{
					object obj1 = (object)(Response);
					ApiHelper.FreeAndNil(ref obj1);
					Response = (OcspEntry)(obj1);
				}

				certificate = Certificate.NativeCertificate;
				caCertificate = CACertificate.NativeCertificate;
				try
				{
					// The AIA list is used only when the extensions object exists, holds the list,
					// has that bit set in Included and the list is non-empty; otherwise the method
					// returns false with no response.
					if (((certificate.Extensions != null && certificate.Extensions.AuthorityInformationAccess != null && (certificate.Extensions.Included & 8192) != 0)) && (certificate.Extensions.AuthorityInformationAccess.Count > 0))
					{
						int index;
						int last = certificate.Extensions.AuthorityInformationAccess.Count - 1;

						index = 0;
						if (index <= last)
						{
							last++;
							do
							{
								accessDescription = certificate.Extensions.AuthorityInformationAccess[index];

								if ((SBBufferUtils.__Global.CompareContent(accessDescription.AccessMethod, SBConstants.__Global.SB_OID_ACCESS_METHOD_OCSP)))
								{
									// Set as soon as an OCSP access method is seen, before knowing
									// whether its URL can be used.
									result = true;
									
									url = accessDescription.AccessLocation.UniformResourceIdentifier;
									if ((SBStrUtils.__Global.StringStartsWith(url, "http://", true) || SBStrUtils.__Global.StringStartsWith(url, "https://", true)))
									{
										ocspClient = new SBHTTPOCSPClient.TElHTTPOCSPClient();
										httpClient = new SBHTTPSClient.TElHTTPSClient();
										try
										{
											// BeginRequest here is paired with EndRequest in the
											// finally below, so every attempt is closed even when
											// it fails or breaks out.
											self.BeginRequest();

											self.SetupHTTPClientEvents(httpClient);
											self.ApplyHTTPClientSettings(httpClient);

											httpClient.OnError += new SBUtils.TSBErrorEvent(OnError);
											
											ocspClient.HTTPClient = httpClient;
											ocspClient.URL = url;

											var certStorage = new SBCustomCertStorage.TElMemoryCertStorage();
											try
											{
												issuerStorage = new SBCustomCertStorage.TElMemoryCertStorage();
												try
												{

													certStorage.Add(certificate, false);
													issuerStorage.Add(caCertificate, false);

													ocspClient.CertStorage = certStorage;
													ocspClient.IssuerCertStorage = issuerStorage;

													// The hook fires after the client is fully
													// configured but before sending, and AfterRequest
													// fires whether or not the request raised.
													self.FireHook(0, "OCSPManager.BeforeRequest.OCSPClient", ocspClient);

													// Preset to a nonzero value so that an exception
													// inside PerformRequest, passed to HandleException,
													// still counts as a failure below.
													requestResult = 79878; // unsuccessful
													try
													{
														requestResult = ocspClient.PerformRequest(ref serverResult, ref responseData);
													}
													catch (System.Exception ex)
													{
														ErrorHandler2.HandleException(ex, "Failed to retrieve an OCSP response (" + url + ")");
													}												 
													
													self.FireHook(0, "OCSPManager.AfterRequest.OCSPClient", ocspClient);

													// Success needs both a zero client result and a zero
													// server status; only then is a new Response created
													// and filled from the client's response.
													if ((requestResult == 0 && (serverResult == 0)))
													{
														Response = new OcspEntry();
														Response.NativeResponse.Assign(ocspClient.Response);
														Response.SetLocation(url);

														// load successful - forget further checks

														break;

													} else // failure or no response
													{
														// A failed responder is reported as an error naming
														// its URL.
														ApiHelper.RaiseError(28311572, "Failed to retrieve an OCSP response (" + url + ")");
													}
												}
												finally
												{
													object obj3 = (object)(issuerStorage);
													ApiHelper.FreeAndNil(ref obj3);
													issuerStorage = (SBCustomCertStorage.TElMemoryCertStorage)(obj3);
												}
											}
											finally
											{
												object obj4 = (object)(certStorage);
												ApiHelper.FreeAndNil(ref obj4);
												certStorage = (SBCustomCertStorage.TElMemoryCertStorage)(obj4);
											}
										}
										finally
										{
											object obj5 = (object)(ocspClient);
											ApiHelper.FreeAndNil(ref obj5);
											ocspClient = (SBHTTPOCSPClient.TElHTTPOCSPClient)(obj5);

											object obj6 = (object)(httpClient);
											ApiHelper.FreeAndNil(ref obj6);
											httpClient = (SBHTTPSClient.TElHTTPSClient)(obj6);

											self.EndRequest();
										}
									}
								}

								index++;
							}
							while (!(index == last));

							// An OCSP access entry existed but no response was stored, for example
							// because every URL used another scheme.
							if (result && Response == null)
							{
								ApiHelper.RaiseError(28311572, "No usable OCSP responders identified");
							}
						}
					}
				}
				finally
				{
					// The raw response bytes are released whatever the outcome; the stored
					// Response holds its own assigned copy.
					SBUtils.__Global.ReleaseArray(ref responseData);
				}

				self.RebuildEntries();
			}
			catch (AbortException)
			{
				throw;
			}
			catch (Exception ex)
			{
				ErrorHandler2.HandleException(ex, "Operation failed");
			}

			return result;
		}
		
		/// <summary>
		/// Linear search of Entries by byte-for-byte serial number compare; returns the first
		/// matching index, or -1 when none matches or the list is empty.
		/// </summary>
		public int FindEntryIndex(byte[] serialNumber)
		{
			int result;
			int i;
			result = -1;
			try
			{
				int last = Entries.Count - 1;
				i = 0;
				if (i <= last)
				{
					last++;
					do
					{
						if ((SBBufferUtils.__Global.CompareContent((Entries.get_Item(i) as RevocationInfo).SerialNumber, serialNumber)))
						{
							result = i;
							break;
						}
						i++;
					}
					while (!(i == last));
				}
			}
			catch (AbortException)
			{
				throw;
			}
			catch (Exception ex)
			{
				ErrorHandler2.HandleException(ex, "Operation failed");
			}
			return result;
		}

		/// <summary>
		/// Loads a response file that is either raw BER OCSP data or the XML entry list. BER is
		/// tried first; if constructing the OcspEntry fails, any partial response is freed and the
		/// file is reopened and parsed as XML, which leaves Response null and only Entries filled.
		/// </summary>
		public void LoadResponseFromFile(string path)
		{
			OCSPManager self = this;

			try
			{
				if ((Response != null))
				{
					object obj1 = (object)(Response);
					ApiHelper.FreeAndNil(ref obj1);
					Response = (OcspEntry)(obj1);
				}

				// try raw BER format first
				try
				{
					Response = new OcspEntry(path);
					self.RebuildEntries();
					// The hook sees the parsed native response only on the BER path.
					self.FireHook(0, "OCSPManager.AfterLoad.OCSPResponse", Response.NativeResponse);
				}
				catch (Exception)
				{
					// no dice -> try XML
					if ((Response != null))
					{
						object obj2 = (object)(Response);
						ApiHelper.FreeAndNil(ref obj2);
						Response = (OcspEntry)(obj2);
						Response = null;
					}

					Stream stream = ApiHelper.OpenFileStream(path);
					try
					{
						try
						{
							self.LoadFromStream(stream);
						}
						catch (Exception)
						{
							// Entries is cleared so a failed XML parse leaves no partial list.
							Entries.Clear();
							throw;
						}
					}
					finally
					{
						object obj4 = (object)(stream);
						ApiHelper.FreeAndNil(ref obj4);
						stream = (Stream)(obj4);
					}
				}
			}
			catch (AbortException)
			{
				throw;
			}
			catch (Exception ex)
			{
				ErrorHandler2.HandleException(ex, "Operation failed");
			}
		}
		
		/// <summary>
		/// Same two-format load as LoadResponseFromFile, but from the rest of a stream: Entries and
		/// Response are reset, the remaining bytes are read into one buffer, then parsed as BER
		/// and, failing that, as XML.
		/// </summary>
		public void LoadResponseFromStream(Stream source)
		{
			OCSPManager self = this;
			byte[] buffer = null;
			try
			{
				Entries.Clear();
				if ((Response != null))
				{
					object obj1 = (object)(Response);
					ApiHelper.FreeAndNil(ref obj1);
					Response = (OcspEntry)(obj1);
				}
				// The rest of the stream is read from its current position, repeating Read until
				// the remaining length is filled or the stream ends. This assumes a seekable stream.
				buffer = ApiHelper.ResizeArray(buffer, (int)(source.Length - source.Position));
				Stream input = source;
				byte[] readBuffer = buffer;
				int readOffset = 0;
				byte[] readRef = buffer;
				int readLength;
				if (buffer != null)
				{
					readLength = readRef.Length;
				}
				else
				{
					readLength = 0;
				}
				int readTotal = 0;
				while (readTotal < readLength)
				{
					int readCount = input.Read(readBuffer, readOffset + readTotal, readLength - readTotal);
					if (readCount <= 0)
					{
						break;
					}
					readTotal += readCount;
				}
				// The buffer is cut to what was actually read; e.g. Length 100 at Position 40
				// gives a 60-byte buffer, and a stream that ends after 50 bytes leaves a 50-byte
				// buffer.
				if (readTotal < readLength)
				{
					buffer = ApiHelper.ResizeArray(buffer, readTotal);
				}
				// try raw BER format first

				try
				{
					OCSPManager target = this;
					byte[] data = buffer;
					int offset = 0;
					byte[] dataRef = buffer;
					int length;
					if (buffer != null)
					{
						length = dataRef.Length;
					}
					else
					{
						length = 0;
					}
					// A buffer of null gives length 0, passed to OcspEntry as offset 0 and length
					// 0.
					target.Response = new OcspEntry(data, offset, length);
					self.RebuildEntries();
					self.FireHook(0, "OCSPManager.AfterLoad.OCSPResponse", Response.NativeResponse);
				}
				catch (Exception)
				{

					// no dice -> try XML

					if ((Response != null))
					{
						object obj2 = (object)(Response);
						ApiHelper.FreeAndNil(ref obj2);
						Response = (OcspEntry)(obj2);
						Response = null;
					}

					try
					{

						// The same bytes are reparsed as XML, so the stream itself is not read
						// again.
						self.LoadFromBytes(buffer);
					}
					catch (Exception)
					{
						Entries.Clear();
						throw;
					}
				}
			}
			catch (AbortException)
			{
				throw;
			}
			catch (Exception ex)
			{
				ErrorHandler2.HandleException(ex, "Operation failed");
			}
		}

		/// <summary>
		/// Wraps data in a read stream and defers to LoadResponseFromStream, so both BER and XML
		/// byte forms are accepted; GenerateResponse stores its output through here.
		/// </summary>
		public void LoadResponseFromBytes(byte[] data)
		{
			OCSPManager self = this;
			try
			{
				Stream stream = ErrorHandler2.CreateReadStream(data);
				try
				{
					self.LoadResponseFromStream(stream);
				}
				finally
				{
					object obj1 = (object)(stream);
					ApiHelper.FreeAndNil(ref obj1);
					stream = (Stream)(obj1);
				}
			}
			catch (AbortException)
			{
				throw;
			}
			catch (Exception ex)
			{
				ErrorHandler2.HandleException(ex, "Operation failed");
			}
		}

		/// <summary>
		/// Checks Response against the CA certificate, or against null when no CA certificate is
		/// set, and converts the native result. Result starts as 1, which is what is returned when
		/// an exception is passed to HandleException instead of propagating.
		/// </summary>
		public int ValidateResponse()
		{
			
			int result;
			OCSPManager self = this;
			if ((Response == null))
			{
				ApiHelper.RaiseError(1048578, "No OCSP response has been provided");
			}

			SBX509.TElX509Certificate caCertificate;
			result = 1;

			try
			{
				if ((CACertificate != null))
				{
					caCertificate = CACertificate.NativeCertificate;
				}
				else
				{
					caCertificate = null;
				}
				
				// Hooks see the response and CA certificate right before validation, in this
				// order.
				self.FireHook(0, "OCSPManager.BeforeValidate.OCSPResponse", Response.NativeResponse);
				self.FireHook(0, "OCSPManager.BeforeValidate.CACertificate", caCertificate);

				result = CrlReasonConverter.ConvertSignatureValidity(Response.NativeResponse.Validate(caCertificate));
			}
			catch (AbortException)
			{
				throw;
			}
			catch (Exception ex)
			{
				ErrorHandler2.HandleException(ex, "Operation failed");
			}
			return result;
		}
		
		/// <summary>
		/// This method writes the current entries to the file as XML through SaveEntriesToStream.
		/// </summary>
		public void SaveEntriesToFile(string path)
		{
			OCSPManager self = this;
			try
			{
				Stream stream = ApiHelper.CreateFileStream(path);
				try
				{
					self.SaveEntriesToStream(stream);
				}
				finally
				{
					object obj1 = (object)(stream);
					ApiHelper.FreeAndNil(ref obj1);
					stream = (Stream)(obj1);
				}
			}
			catch (AbortException)
			{
				throw;
			}
			catch (Exception ex)
			{
				ErrorHandler2.HandleException(ex, "Operation failed");
			}
		}

		/// <summary>
		/// Writes Entries in the XML form LoadFromStream reads: an OCSPEntries root with one Entry
		/// element per entry, in list order; an empty list gives just the root.
		/// </summary>
		public void SaveEntriesToStream(Stream target)
		{
			try
			{
				var document = new TElXMLDOMDocument();
				try
				{
					TElXMLDOMElement root = document.CreateElement("OCSPEntries");
					document.AppendChild(root);
					TElXMLDOMElement node;
					RevocationInfo entry;
					int i;
					int last = Entries.Count - 1;
					i = 0;
					if (i <= last)
					{
						last++;
						do
						{
							node = document.CreateElement("Entry");
							root.AppendChild(node);
							entry = Entries.get_Item(i) as RevocationInfo;
							entry.SaveToXML(document, node);
							i++;
						}
						while (!(i == last));
					}
					document.SaveToStream(target);
				}
				finally
				{
					object obj1 = (object)(document);
					ApiHelper.FreeAndNil(ref obj1);
					document = (TElXMLDOMDocument)(obj1);
				}
			}
			catch (AbortException)
			{
				throw;
			}
			catch (Exception ex)
			{
				ErrorHandler2.HandleException(ex, "Operation failed");
			}
		}
		
		/// <summary>
		/// Serializes through SaveEntriesToStream into a MemoryStream and returns its bytes, which
		/// LoadResponseFromBytes can load back through its XML path; null when an exception is
		/// handled.
		/// </summary>
		public byte[] SaveEntriesToBytes()
		{
			byte[] result = default(byte[]);
			OCSPManager self = this;
			try
			{
				Stream stream = new MemoryStream();

				try
				{
					self.SaveEntriesToStream(stream);
					result = ErrorHandler2.ReadAllBytes(stream);
				}
				finally
				{
					object obj2 = (object)(stream);
					ApiHelper.FreeAndNil(ref obj2);
					stream = (Stream)(obj2);
				}
			}
			catch (AbortException)
			{
				throw;
			}
			catch (Exception ex)
			{
				ErrorHandler2.HandleException(ex, "Operation failed");
			}
			return result;
		}
		
		// Gets or sets the OCSP response being processed.
		//
		// <remarks>
		// Use this property to load a complete OCSP response to process.
		// </remarks>
		
		public OcspEntry Response2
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
		// Gets or sets the list of check entries of the OCSP response.
		
		public CrlEntryInfoList Entries2
		{
			get
			{
				return GetEntries();
			}
			set
			{
				SetEntries(value);
			}
		}
		
		/// <summary>
		/// Every manager reports the single shared factory instance as its descriptor.
		/// </summary>
		public override Components.ComponentDescriptor GetTypeDescriptor()
		{
			return OCSPManager.ManagerFactory.Instance;
		}

		/// <summary>
		/// Enables the descriptor held in ProviderBase.ComponentTypeBase.Current.
		/// </summary>
		public static void Register(Components.ComponentDescriptor descriptor)
		{
			((ComponentBase.DescriptorBase)(ProviderBase.ComponentTypeBase.Current)).Enable();
		}

		/// <summary>
		/// Disables the descriptor held in ProviderBase.ComponentTypeBase.Current.
		/// </summary>
		public static void Unregister(Components.ComponentDescriptor descriptor)
		{
			((ComponentBase.DescriptorBase)ProviderBase.ComponentTypeBase.Current).Disable();
		}
		
		/// <summary>
		/// Descriptor and factory for OCSPManager; one instance exists, built by the static
		/// constructor, and the protected constructor keeps outside code from creating others.
		/// </summary>
		public class ManagerFactory : ProviderBase.ComponentTypeBase
		{
			
			public static readonly OCSPManager.ManagerFactory Instance;

			protected internal ManagerFactory()
			{
			}

			static ManagerFactory()
			{
				Instance = new OCSPManager.ManagerFactory();
			}

			/// <summary>
			/// CreateManager passes owner and context straight to the OCSPManager constructor, so
			/// the owner decides whether TLS events get a listener.
			/// </summary>
			public override Type GetManagerType()
			{
				return typeof(OCSPManager);
			}

			public override object CreateManager(object owner, object context)
			{
				return new OCSPManager(owner, context);
			}

			public override void Enable()
			{
				OCSPManager.Register(this);
			}

			public override void Disable()
			{
				OCSPManager.Unregister(this);
			}
		}
	} // class

	/// <summary>
	/// Typed element list whose items are RevocationInfo; the OCSP manager keeps its check entries
	/// in it.
	/// </summary>
	[ListDescriptor("CRLEntryInfoList", "CRLEntryInfo")]
	public class CrlEntryInfoList : ElementList, IList
	{

		/// <summary>
		/// Factory overrides that make the base list produce a CrlEntryInfoList and RevocationInfo
		/// items.
		/// </summary>
		public override ElementList CreateList()
		{
			ElementList list;
			list = new CrlEntryInfoList();
			return list;
		}
		
		public override CryptoKeyBase CreateEntry()
		{
			CryptoKeyBase entry;
			entry = new RevocationInfo();
			return entry;
		} 
		
		/// <summary>
		/// The cast throws InvalidCastException if the stored element is not a RevocationInfo.
		/// </summary>
		public RevocationInfo GetEntry(int index)
		{
			CrlEntryInfoList self = this;
			RevocationInfo entry = (RevocationInfo)self.GetElement(index);
			return entry;
		}

		public CrlEntryInfoList()
		{
		}

		public override void Release()
		{
			base.Release();
		}
		
		/// <summary>
		/// Copying from any other list type is reported as an invalid type before the base copy
		/// runs.
		/// </summary>
		public override void CopyFrom(ElementList source)
		{
			if ((!(source is CrlEntryInfoList)))
			{
				ApiHelper.RaiseInvalidType();
			}
			base.CopyFrom(source);
		}

		/// <summary>
		/// The attribute makes other .NET languages see this indexer as EntryItem instead of the
		/// default Item.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("EntryItem")]
		public RevocationInfo this[int index]
		{
			get
			{
				return GetEntry(index);
			}
		}

	}
} // namespace
