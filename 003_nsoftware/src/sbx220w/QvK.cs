/*
 * Wraps a KMIP simple server, keeping its configuration in fields until Dy (Start) builds the
 * encoder and certificate storage, then calls InitServer and Start on the port. The constructor
 * subscribes one handler to each server event. Each handler forwards the event to eventSink, the
 * owner when it is a QvU, and writes the sink's answers back into the server's ref arguments or
 * certificate. For certificate generation, the certificate fields and the request are kept per
 * connection in certificateCache and requestCache while the sink event runs. PA, PP and PV read
 * and write those entries. The handlers release the entries in finally blocks once the event
 * returns.
 */
using System;

namespace sbx220w
{
	[zO("KMIPServer", 4867, "")]
	public class QvK : QyD
	{
		/// <summary>
		/// Set only when the owner passed to the constructor is a QvU. While it is null, the
		/// handlers do nothing, except HandleAuthenticationValidate, which still checks the users
		/// list.
		/// </summary>
		protected QvU eventSink;

		protected SBKMIPSimpleServer.TElKMIPSimpleServer server;

		protected SBKMIPMessageEncoding.TElKMIPEncoder encoder;

		protected int port;

		protected int encoderType;

		protected string storageFileName;

		protected Qnc caCertificate;

		protected Qnc clientCertificate;

		/// <summary>
		/// Filled only by PV. It points at the ba held inside requestCache's entry, not at a
		/// separate object.
		/// </summary>
		protected ba clientCertRequest;

		/// <summary>
		/// Keyed by connection id. Handlers store an entry before firing the generate-certificate
		/// events and call a on it in finally, so entries matter only while those events run.
		/// </summary>
		protected Qvr certificateCache;

		protected Qvf requestCache;

		/// <summary>
		/// The list HandleAuthenticationValidate searches. It is owned here and its contents are
		/// replaced through U.
		/// </summary>
		protected QJs users;

		/// <summary>
		/// Either the same object as users or null. U sets it to null when given null, while users
		/// itself stays in place but empty.
		/// </summary>
		protected QJs usersRef;

		protected QnT serverCertificates;

		/// <summary>
		/// Same scheme as usersRef: either serverCertificates or null, as chosen by K.
		/// </summary>
		protected QnT serverCertificatesRef;

		/// <summary>
		/// Built fresh by each Dy from serverCertificates and handed to the server. It is passed to
		/// zE.J by Dr and Lu.
		/// </summary>
		protected SBCustomCertStorage.TElMemoryCertStorage certStorage;

		/// <summary>
		/// Passed to InitServer in Dy, together with minorProtocolVersion. Values set through z
		/// only take effect at the next start.
		/// </summary>
		protected int majorProtocolVersion;

		protected int minorProtocolVersion;

		protected Db socketSettings;

		protected zQ tlsSettings;

		protected QOQ auxiliarySettings;

		protected bool dualStack;

		/// <summary>
		/// Every server error reaches the sink with code 0 and the server's message text.
		/// </summary>
		protected void HandleError(string message)
		{
			if (this.eventSink != null)
				this.eventSink.FireError(0, message);
		}

		/// <summary>
		/// Reports the user name from the first password credential in the list. It is the empty
		/// string when credentials is null or none of them is a password credential.
		/// </summary>
		protected void HandleRequest(Object sender, long connectionId, int operation, SBKMIPCommon.TElKMIPCredentialList credentials, ref bool result)
		{
			string userName = "";
			if (credentials != null)
			{
				// Iteration pattern used throughout these files: last starts at Count-1 so an
				// empty list skips the loop, then is raised to Count as the stop value. Example:
				// with Count 3, last becomes 3 and index runs 0, 1, 2.
				int last = credentials.Count - 1;
				int index = 0;
				if (index <= last)
				{
					last++;
					do
					{
						if ((Object)credentials[index] is SBKMIPCommon.TElKMIPPasswordCredential)
						{
							userName = ((Object)credentials[index] as SBKMIPCommon.TElKMIPPasswordCredential).Username;
							break;
						}
						index++;
					}
					while (index != last);
				}
			}
			if (this.eventSink != null)
			{
				// The result goes to the sink as an array and is read back from that array
				// afterwards, so the handler's decision replaces the server's.
				bool[] resultRef = zE.GP(result);
				this.eventSink.FireRequest(connectionId, Qvc.p(operation), userName, resultRef);
				result = zE.GQ(resultRef);
			}
		}

		/// <summary>
		/// kind and state are both converted with Qvc.b before reaching the sink. The sink may
		/// change result through the array round trip.
		/// </summary>
		protected void HandleDestroyAction(Object sender, long connectionId, string objectId, int kind, int state, ref bool result)
		{
			if (this.eventSink != null)
			{
				bool[] resultRef = zE.GP(result);
				this.eventSink.FireDestroyAction(connectionId, objectId, Qvc.b(kind), Qvc.b(state), resultRef);
				result = zE.GQ(resultRef);
			}
		}

		/// <summary>
		/// Takes the user name and password from the first password credential. It then checks the
		/// password against the first users entry whose name matches. If no entry matches, valid
		/// keeps the value the server passed in. The sink, when present, sees the name and password
		/// and may override the outcome.
		/// </summary>
		protected void HandleAuthenticationValidate(Object sender, long connectionId, SBKMIPCommon.TElKMIPCredentialList credentials, ref bool valid)
		{
			string userName = "";
			string password = "";
			int last = credentials.Count - 1;
			int index = 0;
			if (index <= last)
			{
				last++;
				do
				{
					if ((Object)credentials[index] is SBKMIPCommon.TElKMIPPasswordCredential)
					{
						userName = ((Object)credentials[index] as SBKMIPCommon.TElKMIPPasswordCredential).Username;
						password = ((Object)credentials[index] as SBKMIPCommon.TElKMIPPasswordCredential).Password;
						break;
					}
					index++;
				}
				while (index != last);
			}
			// Reuses last and index for a second pass, this time over the users list.
			last = users.get_Count() - 1;
			index = 0;
			if (index <= last)
			{
				last++;
				do
				{
					if (SBStrUtils.__Global.StringEquals(users.f(index).YO(), userName, true))
					{
						// Only the first matching user decides, because the loop breaks right
						// after this check.
						valid = users.f(index).A.IsValidPassword(password);
						break;
					}
					index++;
				}
				while (index != last);
			}
			if (this.eventSink != null)
			{
				bool[] validRef = zE.GP(valid);
				this.eventSink.FireAuthAttempt(connectionId, userName, password, validRef);
				valid = zE.GQ(validRef);
			}
		}

		/// <summary>
		/// Algorithm and scheme travel to the sink as strings made by QOG and are parsed back by
		/// QOG after the event. keyLength goes as an int array. Without a sink, all three keep the
		/// server's values.
		/// </summary>
		protected void HandleBeforeGenerateKey(Object sender, long connectionId, ref int algorithm, ref int keyLength, ref int scheme)
		{
			if (this.eventSink != null)
			{
				string[] algorithmRef = zE.Gc(QOG.Yk(algorithm));
				int[] keyLengthRef = zE.GG(keyLength);
				string[] schemeRef = zE.Gc(QOG.Yp(scheme));
				this.eventSink.FireBeforeGenerateKey(connectionId, algorithmRef, keyLengthRef, schemeRef);
				algorithm = QOG.Yb(zE.GA(algorithmRef));
				keyLength = zE.Gl(keyLengthRef);
				scheme = QOG.Yn(zE.GA(schemeRef));
			}
		}

		/// <summary>
		/// Snapshots the certificate into a Qnc and caches it under connectionId, and caches a copy
		/// of the request as well. It then fires BeforeGenerateCert and writes whatever the cache
		/// holds for this connection back into the certificate. The finally block calls a on the
		/// certificate cache, and Q on the request cache when a request was given, even if the sink
		/// throws.
		/// </summary>
		protected void HandleBeforeGenerateCertificate(Object sender, long connectionId, SBX509Ex.TElX509CertificateEx certificate, SBPKCS10.TElCertificateRequest request)
		{
			if (this.eventSink != null)
			{
				Qnc info;
				string crlList;
				int last, index;
				SBX509Ext.TElDistributionPoint distPoint;
				int lastName, nameIndex;
				SBX509Ext.TElGeneralName generalName;
				string location, ocspList;
				SBX509Ext.TElAccessDescription access;
				string policyList;
				Object temp;
				if (certificate != null)
				{
					info = new Qnc();
					try
					{
						info.QK(certificate.SerialNumber);
						info.Qa(certificate.SubjectRDN.SaveToDNString());
						info.QH(certificate.Extensions.SubjectKeyIdentifier.KeyIdentifier);
						info.QU(QOG.Yq(certificate.PreferredHashAlgorithm));
						info.Qp(QOG.R(certificate.Extensions));
						// Builds a '|'-joined list of CRL locations. Only DNS, URI and IP names
						// are kept, and empty names are skipped. Example: URIs "a" and "b" give
						// "a|b|", which the trim below turns into "a|b".
						crlList = "";
						// The same bit is set again when CRL points are written back after the
						// event, and cleared when the list comes back empty.
						if ((4096 & certificate.Extensions.Included) == 4096)
						{
							last = certificate.Extensions.CRLDistributionPoints.Count - 1;
							index = 0;
							if (index <= last)
							{
								last++;
								do
								{
									distPoint = certificate.Extensions.CRLDistributionPoints[index];
									lastName = distPoint.Name.Count - 1;
									nameIndex = 0;
									if (nameIndex <= lastName)
									{
										lastName++;
										do
										{
											generalName = distPoint.Name[nameIndex];
											switch (generalName.NameType)
											{
												case SBX509Ext.TSBGeneralName.gnDNSName:
													location = generalName.DNSName;
													break;
												case SBX509Ext.TSBGeneralName.gnUniformResourceIdentifier:
													location = generalName.UniformResourceIdentifier;
													break;
												case SBX509Ext.TSBGeneralName.gnIPAddress:
													location = generalName.IpAddress;
													break;
												default:
													location = "";
													break;
											}
											string nameText = location;
											int nameLength;
											if ((Object)location != null)
												nameLength = nameText.Length;
											else
											{
												nameLength = 0;
											}
											if (nameLength > 0)
												crlList = string.Concat(crlList, location, "|");
											nameIndex++;
										}
										while (nameIndex != lastName);
									}
									index++;
								}
								while (index != last);
							}
							string crlText = crlList;
							int crlLength;
							if ((Object)crlList != null)
								crlLength = crlText.Length;
							else
							{
								crlLength = 0;
							}
							if (crlLength > 0)
							{
								string crlSource = crlList;
								int crlStart = 0;
								string crlTrim = crlList;
								int crlTrimLength;
								if ((Object)crlList != null)
									crlTrimLength = crlTrim.Length;
								else
								{
									crlTrimLength = 0;
								}
								// Keeps all characters but the last, which drops the trailing '|'.
								crlList = SBStrUtils.__Global.StringSubstring(crlSource, crlStart, crlTrimLength - 1);
							}
						}
						info.Qw(crlList);
						ocspList = "";
						// Only Authority Information Access entries whose access method equals the
						// OCSP OID are collected. Other access methods are not put into the list.
						if ((8192 & certificate.Extensions.Included) == 8192)
						{
							last = certificate.Extensions.AuthorityInformationAccess.Count - 1;
							index = 0;
							if (index <= last)
							{
								last++;
								do
								{
									if (SBBufferUtils.__Global.CompareContent(certificate.Extensions.AuthorityInformationAccess[index].AccessMethod, SBConstants.__Global.SB_OID_ACCESS_METHOD_OCSP))
									{
										access = certificate.Extensions.AuthorityInformationAccess[index];
										if (access.AccessLocation.NameType == SBX509Ext.TSBGeneralName.gnDNSName)
											location = access.AccessLocation.DNSName;
										else if (access.AccessLocation.NameType == SBX509Ext.TSBGeneralName.gnUniformResourceIdentifier)
											location = access.AccessLocation.UniformResourceIdentifier;
										else if (access.AccessLocation.NameType == SBX509Ext.TSBGeneralName.gnIPAddress)
											location = access.AccessLocation.IpAddress;
										else
											location = "";
										string accessText = location;
										int accessLength;
										if ((Object)location != null)
											accessLength = accessText.Length;
										else
										{
											accessLength = 0;
										}
										if (accessLength > 0)
											ocspList = string.Concat(ocspList, location, "|");
									}
									index++;
								}
								while (index != last);
							}
							string ocspText = ocspList;
							int ocspLength;
							if ((Object)ocspList != null)
								ocspLength = ocspText.Length;
							else
							{
								ocspLength = 0;
							}
							if (ocspLength > 0)
							{
								string ocspSource = ocspList;
								int ocspStart = 0;
								string ocspTrim = ocspList;
								int ocspTrimLength;
								if ((Object)ocspList != null)
									ocspTrimLength = ocspTrim.Length;
								else
								{
									ocspTrimLength = 0;
								}
								ocspList = SBStrUtils.__Global.StringSubstring(ocspSource, ocspStart, ocspTrimLength - 1);
							}
						}
						info.QJ(ocspList);
						policyList = "";
						// Every policy OID is added in dotted text form, with no filtering.
						if ((16 & certificate.Extensions.Included) == 16)
						{
							last = certificate.Extensions.CertificatePolicies.Count - 1;
							index = 0;
							if (index <= last)
							{
								last++;
								do
								{
									policyList = string.Concat(policyList, SBStrUtils.__Global.OIDToStr(certificate.Extensions.CertificatePolicies[index].PolicyIdentifier), "|");
									index++;
								}
								while (index != last);
							}
							string policyText = policyList;
							int policyLength;
							if ((Object)policyList != null)
								policyLength = policyText.Length;
							else
							{
								policyLength = 0;
							}
							if (policyLength > 0)
							{
								string policySource = policyList;
								int policyStart = 0;
								string policyTrim = policyList;
								int policyTrimLength;
								if ((Object)policyList != null)
									policyTrimLength = policyTrim.Length;
								else
								{
									policyTrimLength = 0;
								}
								policyList = SBStrUtils.__Global.StringSubstring(policySource, policyStart, policyTrimLength - 1);
							}
						}
						info.Qv(policyList);
						info.Qc(zE.M(certificate.ValidFrom));
						info.QT(zE.M(certificate.ValidTo));
						// The cache keeps its own Qnc, loaded from info through ko. That is why
						// the local info can be passed to zE.J in the finally block right after
						// this call.
						certificateCache.S(connectionId, info);
					}
					finally
					{
						temp = info;
						zE.J(ref temp);
						info = (Qnc)temp;
					}
				}
				if (request != null)
				{
					// The request goes into a new ba through Assign and is cached for
					// GetClientCertRequest (PV) during the event.
					ba requestInfo = new ba();
					try
					{
						requestInfo.y.Assign(request);
						requestCache.V(connectionId, requestInfo);
					}
					finally
					{
						temp = requestInfo;
						zE.J(ref temp);
						requestInfo = (ba)temp;
					}
				}
				try
				{
					this.eventSink.FireBeforeGenerateCert(connectionId);
					if (certificate != null)
					{
						// Reads back the cache entry with this connection id. If none is found,
						// the certificate keeps the values the server set.
						info = certificateCache.S(connectionId);
						if (info != null)
						{
							certificate.SerialNumber = info.lG();
							certificate.SubjectRDN.LoadFromDNString(info.lc(), true);
							byte[] keyId = info.lA();
							int keyIdLength;
							if (keyId != null)
								keyIdLength = keyId.Length;
							else
							{
								keyIdLength = 0;
							}
							// An empty key identifier clears the bit with value 2 (-3 equals ~2).
							// Otherwise it sets that bit and stores the identifier.
							if (keyIdLength == 0)
								certificate.Extensions.Included = certificate.Extensions.Included & -3;
							else
							{
								certificate.Extensions.Included = certificate.Extensions.Included | 2;
								certificate.Extensions.SubjectKeyIdentifier.KeyIdentifier = zD.R(info.lA());
							}
							certificate.PreferredHashAlgorithm = QOG.Ys(info.GZ());
							QOG.kj(info.lk(), certificate.Extensions);
							crlList = info.Gr();
							string crlValue = crlList;
							int crlValueLength;
							if ((Object)crlList != null)
								crlValueLength = crlValue.Length;
							else
							{
								crlValueLength = 0;
							}
							string[] parts;
							// -4097 equals ~4096, so an empty list removes the CRL bit and leaves
							// the other bits set.
							if (crlValueLength == 0)
								certificate.Extensions.Included = certificate.Extensions.Included & -4097;
							else
							{
								// Each part becomes one distribution point with a single URI name.
								// A location captured as a DNS name or IP address therefore comes
								// back as a URI. Example: "a|b" gives two points, with URIs "a"
								// and "b".
								parts = SBStrUtils.__Global.StringSplit(crlList, '|', true);
								string[] crlParts = parts;
								int crlPartCount;
								if (parts != null)
									crlPartCount = crlParts.Length;
								else
								{
									crlPartCount = 0;
								}
								if (crlPartCount > 0)
								{
									certificate.Extensions.Included = certificate.Extensions.Included | 4096;
									SBX509Ext.TElCRLDistributionPointsExtension crlPoints = certificate.Extensions.CRLDistributionPoints;
									string[] crlCountParts = parts;
									int crlCount;
									if (parts != null)
										crlCount = crlCountParts.Length;
									else
									{
										crlCount = 0;
									}
									crlPoints.Count = crlCount;
									string[] crlLoopParts = parts;
									int crlLoopCount;
									if (parts != null)
										crlLoopCount = crlLoopParts.Length;
									else
									{
										crlLoopCount = 0;
									}
									last = crlLoopCount - 1;
									index = 0;
									if (index <= last)
									{
										last++;
										do
										{
											distPoint = certificate.Extensions.CRLDistributionPoints[index];
											distPoint.Included = 1;
											distPoint.Name.Clear();
											distPoint.Name.Add();
											distPoint.Name[0].NameType = SBX509Ext.TSBGeneralName.gnUniformResourceIdentifier;
											distPoint.Name[0].UniformResourceIdentifier = parts[index];
											index++;
										}
										while (index != last);
									}
								}
								else
									certificate.Extensions.Included = certificate.Extensions.Included & -4097;
							}
							// The AIA list is sized to the number of parts and every slot is
							// overwritten as an OCSP entry, so any other access methods it held
							// before do not survive.
							ocspList = info.lw();
							string ocspValue = ocspList;
							int ocspValueLength;
							if ((Object)ocspList != null)
								ocspValueLength = ocspValue.Length;
							else
							{
								ocspValueLength = 0;
							}
							if (ocspValueLength == 0)
								certificate.Extensions.Included = certificate.Extensions.Included & -8193;
							else
							{
								parts = SBStrUtils.__Global.StringSplit(ocspList, '|', true);
								string[] ocspParts = parts;
								int ocspPartCount;
								if (parts != null)
									ocspPartCount = ocspParts.Length;
								else
								{
									ocspPartCount = 0;
								}
								if (ocspPartCount > 0)
								{
									certificate.Extensions.Included = certificate.Extensions.Included | 8192;
									SBX509Ext.TElAuthorityInformationAccessExtension aiaExtension = certificate.Extensions.AuthorityInformationAccess;
									string[] ocspCountParts = parts;
									int ocspCount;
									if (parts != null)
										ocspCount = ocspCountParts.Length;
									else
									{
										ocspCount = 0;
									}
									aiaExtension.Count = ocspCount;
									string[] ocspLoopParts = parts;
									int ocspLoopCount;
									if (parts != null)
										ocspLoopCount = ocspLoopParts.Length;
									else
									{
										ocspLoopCount = 0;
									}
									last = ocspLoopCount - 1;
									index = 0;
									if (index <= last)
									{
										last++;
										do
										{
											access = certificate.Extensions.AuthorityInformationAccess[index];
											access.AccessMethod = (byte[])SBConstants.__Global.SB_OID_ACCESS_METHOD_OCSP;
											access.AccessLocation.NameType = SBX509Ext.TSBGeneralName.gnUniformResourceIdentifier;
											access.AccessLocation.UniformResourceIdentifier = parts[index];
											index++;
										}
										while (index != last);
									}
								}
								else
									certificate.Extensions.Included = certificate.Extensions.Included & -8193;
							}
							// Each part is turned back into an OID with StrToOID. Only
							// PolicyIdentifier is set on each policy.
							policyList = info.lP();
							string policyValue = policyList;
							int policyValueLength;
							if ((Object)policyList != null)
								policyValueLength = policyValue.Length;
							else
							{
								policyValueLength = 0;
							}
							if (policyValueLength == 0)
								certificate.Extensions.Included = certificate.Extensions.Included & -17;
							else
							{
								parts = SBStrUtils.__Global.StringSplit(policyList, '|', true);
								string[] policyParts = parts;
								int policyPartCount;
								if (parts != null)
									policyPartCount = policyParts.Length;
								else
								{
									policyPartCount = 0;
								}
								if (policyPartCount > 0)
								{
									certificate.Extensions.Included = certificate.Extensions.Included | 16;
									SBX509Ext.TElCertificatePoliciesExtension policiesExtension = certificate.Extensions.CertificatePolicies;
									string[] policyCountParts = parts;
									int policyCount;
									if (parts != null)
										policyCount = policyCountParts.Length;
									else
									{
										policyCount = 0;
									}
									policiesExtension.Count = policyCount;
									string[] policyLoopParts = parts;
									int policyLoopCount;
									if (parts != null)
										policyLoopCount = policyLoopParts.Length;
									else
									{
										policyLoopCount = 0;
									}
									last = policyLoopCount - 1;
									index = 0;
									if (index <= last)
									{
										last++;
										do
										{
											certificate.Extensions.CertificatePolicies[index].PolicyIdentifier = SBStrUtils.__Global.StrToOID(parts[index]);
											index++;
										}
										while (index != last);
									}
								}
								else
									certificate.Extensions.Included = certificate.Extensions.Included & -17;
							}
							certificate.ValidFrom = zE.i(info.ll());
							certificate.ValidTo = zE.i(info.lo());
						}
					}
				}
				finally
				{
					// Runs after the sink even when it throws, matching the stores made before the
					// event. The request cache is touched only when a request was stored.
					certificateCache.a(connectionId);
					if (request != null)
						requestCache.Q(connectionId);
				}
			}
		}

		/// <summary>
		/// Only the key id is forwarded to the sink; the key material is not passed on.
		/// </summary>
		protected void HandleAfterGenerateKey(Object sender, long connectionId, string keyId, SBPublicKeyCrypto.TElPublicKeyMaterial key)
		{
			if (this.eventSink != null)
				this.eventSink.FireAfterGenerateKey(connectionId, keyId);
		}

		/// <summary>
		/// Clones the finished certificate into a cached Qnc, so the sink can fetch it with
		/// GetClientCert (PA) during AfterGenerateCert. The entry gets a in finally.
		/// </summary>
		protected void HandleAfterGenerateCertificate(Object sender, long connectionId, string certificateId, SBX509.TElX509Certificate certificate)
		{
			if (this.eventSink != null)
			{
				if (certificate != null)
				{
					Qnc info = new Qnc();
					try
					{
						certificate.Clone((SBX509.TElX509Certificate)info.A, true);
						certificateCache.S(connectionId, info);
					}
					finally
					{
						Object temp = info;
						zE.J(ref temp);
						info = (Qnc)temp;
					}
				}
				try
				{
					this.eventSink.FireAfterGenerateCert(connectionId, certificateId);
				}
				finally
				{
					certificateCache.a(connectionId);
				}
			}
		}

		protected void HandleListeningStarted(Object sender, string address, int portNumber)
		{
			if (this.eventSink != null)
				this.eventSink.FireNotification("ListeningStarted", address + ":" + zE.Gi(portNumber));
		}

		protected void HandleListeningStopped(Object sender, string address, int portNumber)
		{
			if (this.eventSink != null)
				this.eventSink.FireNotification("ListeningStopped", address + ":" + zE.Gi(portNumber));
		}

		public int Dv()
		{
			return port;
		}

		public void b(int value)
		{
			port = value;
		}

		public int DT()
		{
			return encoderType;
		}

		/// <summary>
		/// Accepts 0, 1 or 2, which Dy maps to the TTLV, XML and JSON encoders. Any other value
		/// goes to zE.R with that error code, and encoderType is left unchanged.
		/// </summary>
		public void l(int value)
		{
			if (value < 0 ? false : value <= 2)
			{
				encoderType = value;
			}
			else
				zE.R(1048580, "Unsupported encoder type");
		}

		public string Dh()
		{
			return storageFileName;
		}

		public void i(string value)
		{
			storageFileName = value;
		}

		public QJs Ds()
		{
			return usersRef;
		}

		/// <summary>
		/// Passing the object already returned by Ds does nothing. Otherwise the contents are
		/// loaded into the owned users list through ku, and usersRef then points at that list, not
		/// at the caller's. Null empties the list.
		/// </summary>
		public void U(QJs value)
		{
			if ((Object)value != (Object)usersRef)
				if (value != null)
				{
					users.ku((zm)value);
					usersRef = users;
				}
				else
				{
					users.Clear();
					usersRef = null;
				}
		}

		public Qnc Dw()
		{
			return caCertificate;
		}

		/// <summary>
		/// Reassigning the current object does nothing. The old certificate is passed to zE.J, and
		/// the field is nulled in finally even if that call throws. A non-null value is loaded into
		/// a new Qnc through ko.
		/// </summary>
		public void J(Qnc value)
		{
			if ((Object)value != (Object)caCertificate)
			{
				if (caCertificate != null)
				{
					try
					{
						Object temp = caCertificate;
						zE.J(ref temp);
						caCertificate = (Qnc)temp;
					}
					finally
					{
						caCertificate = null;
					}
				}
				if (value != null)
				{
					caCertificate = new Qnc();
					caCertificate.ko((zs)value);
				}
			}
		}

		public QnT De()
		{
			return serverCertificatesRef;
		}

		/// <summary>
		/// Same pattern as U, applied to serverCertificates, which Dy copies into certStorage at
		/// start.
		/// </summary>
		public void K(QnT value)
		{
			if ((Object)value != (Object)serverCertificatesRef)
				if (value != null)
				{
					serverCertificates.ku((zm)value);
					serverCertificatesRef = serverCertificates;
				}
				else
				{
					serverCertificates.Clear();
					serverCertificatesRef = null;
				}
		}

		public Qnc DP()
		{
			return clientCertificate;
		}

		/// <summary>
		/// Same replacement pattern as J, for clientCertificate.
		/// </summary>
		public void d(Qnc value)
		{
			if ((Object)value != (Object)clientCertificate)
			{
				if (clientCertificate != null)
				{
					try
					{
						Object temp = clientCertificate;
						zE.J(ref temp);
						clientCertificate = (Qnc)temp;
					}
					finally
					{
						clientCertificate = null;
					}
				}
				if (value != null)
				{
					clientCertificate = new Qnc();
					clientCertificate.ko((zs)value);
				}
			}
		}

		public ba DG()
		{
			return clientCertRequest;
		}

		public bool DA()
		{
			return this.server.Active;
		}

		public Db Dm()
		{
			return socketSettings;
		}

		public zQ Do()
		{
			return tlsSettings;
		}

		public QOQ Du()
		{
			return auxiliarySettings;
		}

		/// <summary>
		/// Reads the named settings and formats them through Ly().LB. Names it does not handle go
		/// to the base class.
		/// </summary>
		protected override string km(string name)
		{
			if (zE.K(name, "MajorProtocolVersion"))
				return Ly().LB((long)majorProtocolVersion);
			else if (zE.K(name, "MinorProtocolVersion"))
				return Ly().LB((long)minorProtocolVersion);
			else if (zE.K(name, "AuthBasic"))
				return Ly().LB(this.server.AuthBasic);
			else if (zE.K(name, "AuthDigest"))
				return Ly().LB(this.server.AuthDigest);
			else if (zE.K(name, "SSLMode"))
				return Ly().LB(this.server.SSLMode);
			else if (zE.K(name, "UseChunkedTransfer"))
				return Ly().LB(this.server.UseChunkedTransfer);
			else if (zE.K(name, "UseCompression"))
				return Ly().LB(this.server.UseCompression);
			else if (zE.K(name, "DualStack"))
				return Ly().LB(dualStack);
			else
				return base.km(name);
		}

		/// <summary>
		/// The protocol versions and DualStack are only stored here and reach the server in Dy. The
		/// Auth, SSLMode, chunked and compression flags are set on the server at once.
		/// </summary>
		protected override void z(string name, string value)
		{
			if (zE.K(name, "MajorProtocolVersion"))
				majorProtocolVersion = Ly().M(value);
			else if (zE.K(name, "MinorProtocolVersion"))
				minorProtocolVersion = Ly().M(value);
			else if (zE.K(name, "AuthBasic"))
				this.server.AuthBasic = Ly().S(value);
			else if (zE.K(name, "AuthDigest"))
				this.server.AuthDigest = Ly().S(value);
			else if (zE.K(name, "SSLMode"))
				this.server.SSLMode = Ly().S(value);
			else if (zE.K(name, "UseChunkedTransfer"))
				this.server.UseChunkedTransfer = Ly().S(value);
			else if (zE.K(name, "UseCompression"))
				this.server.UseCompression = Ly().S(value);
			else if (zE.K(name, "DualStack"))
				dualStack = Ly().S(value);
			else
				base.z(name, value);
		}

		/// <summary>
		/// All event handlers are attached here, once per instance. The storage file name starts
		/// empty, so Dy fails until it is set. Encoder type 0 selects TTLV in Dy.
		/// </summary>
		public QvK(Object owner, Object parameters)
			: base(owner, parameters)
		{
			if (owner is QvU)
				this.eventSink = (QvU)owner;
			serverCertificates = new QnT();
			serverCertificatesRef = serverCertificates;
			clientCertificate = null;
			clientCertRequest = null;
			caCertificate = null;
			certificateCache = new Qvr();
			requestCache = new Qvf();
			users = new QJs();
			usersRef = users;
			this.server = new SBKMIPSimpleServer.TElKMIPSimpleServer((SBBaseClasses.TSBComponentBase)null);
			this.server.OnError += new SBKMIPServerTransports.TSBKMIPErrorEvent(HandleError);
			this.server.OnRequest += new SBKMIPBuiltInServer.TSBKMIPBuiltInRequestEvent(HandleRequest);
			this.server.OnDestroyAction += new SBKMIPBuiltInServer.TSBKMIPBuiltInDestroyActionEvent(HandleDestroyAction);
			this.server.ObribeMexationValidate += new SBKMIPBuiltInServer.TSBKMIPBuiltIbribeMexationValidateEvent(HandleAuthenticationValidate);
			this.server.OnBeforeGenerateKey += new SBKMIPBuiltInServer.TSBKMIPBuiltInBeforeGenerateKeyEvent(HandleBeforeGenerateKey);
			this.server.OnBeforeGenerateCertificate += new SBKMIPBuiltInServer.TSBKMIPBuiltInBeforeGenerateCertificateEvent(HandleBeforeGenerateCertificate);
			this.server.OnAfterGenerateKey += new SBKMIPBuiltInServer.TSBKMIPBuiltInAfterGenerateKeyEvent(this.HandleAfterGenerateKey);
			this.server.OnAfterGenerateCertificate += new SBKMIPBuiltInServer.TSBKMIPBuiltInAfterGenerateCertificateEvent(this.HandleAfterGenerateCertificate);
			this.server.OnListeningStarted += new SBTCPServer.TSBTCPServerListeningStartedEvent(HandleListeningStarted);
			this.server.OnListeningStopped += new SBTCPServer.TSBTCPServerListeningStoppedEvent(HandleListeningStopped);
			port = 5696;
			encoderType = 0;
			storageFileName = "";
			majorProtocolVersion = 1;
			minorProtocolVersion = 3;
			dualStack = false;
			socketSettings = new Db();
			tlsSettings = new zQ();
			auxiliarySettings = new QOQ();
			QOy.f().Q();
		}

		/// <summary>
		/// Calls the base first, then passes every owned helper to zE.J. The encoder is included
		/// only when Dy has created one.
		/// </summary>
		public override void Lu()
		{
			base.Lu();
			object temp = certificateCache;
			zE.J(ref temp);
			certificateCache = (Qvr)temp;
			temp = requestCache;
			zE.J(ref temp);
			requestCache = (Qvf)temp;
			temp = users;
			zE.J(ref temp);
			users = (QJs)temp;
			temp = serverCertificates;
			zE.J(ref temp);
			serverCertificates = (QnT)temp;
			temp = certStorage;
			zE.J(ref temp);
			certStorage = (SBCustomCertStorage.TElMemoryCertStorage)temp;
			temp = this.server;
			zE.J(ref temp);
			this.server = (SBKMIPSimpleServer.TElKMIPSimpleServer)temp;
			temp = socketSettings;
			zE.J(ref temp);
			socketSettings = (Db)temp;
			temp = tlsSettings;
			zE.J(ref temp);
			tlsSettings = (zQ)temp;
			temp = auxiliarySettings;
			zE.J(ref temp);
			auxiliarySettings = (QOQ)temp;
			if (encoder != null)
			{
				temp = encoder;
				zE.J(ref temp);
				encoder = (SBKMIPMessageEncoding.TElKMIPEncoder)temp;
			}
		}

		/// <summary>
		/// Needs a non-empty storage file name and an inactive server; otherwise zE.R is called
		/// with the given messages. Any earlier encoder is released and a new one chosen by
		/// encoderType.
		/// </summary>
		[zf("Start")]
		public void Dy()
		{
			QvK self = this;
			if (zE.l(storageFileName))
				zE.R(1048578, "The storage filename is empty");
			if (this.server.Active)
				zE.R(1048579, "The server is already in active state");
			if (encoder != null)
			{
				object temp = encoder;
				zE.J(ref temp);
				encoder = (SBKMIPMessageEncoding.TElKMIPEncoder)temp;
			}
			switch (encoderType)
			{
				case 1:
					encoder = new SBKMIPMessageXMLEncoding.TElKMIPXMLEncoder();
					break;
				case 2:
					encoder = new SBKMIPMessageJSONEncoding.TElKMIPJSONEncoder();
					break;
				default:
					encoder = new SBKMIPMessageEncoding.TElKMIPTTLVEncoder();
					break;
			}
			this.server.Encoder = encoder;
			if (caCertificate != null)
				this.server.CACertificate = caCertificate.A;
			else
				this.server.CACertificate = null;
			// A new storage is filled from serverCertificates on every start, so changes made with
			// K take effect at the next Dy.
			certStorage = new SBCustomCertStorage.TElMemoryCertStorage((SBBaseClasses.TSBComponentBase)null);
			QOf.R(serverCertificates, (SBCustomCertStorage.TElCustomCertStorage)certStorage, true);
			this.server.CertStorage = certStorage;
			Qvc.O(this.server, self.Dc(), self.Dq());
			this.server.DualStack = dualStack;
			// InitServer must come before Start, which opens the listener on port.
			this.server.InitServer(storageFileName, majorProtocolVersion, minorProtocolVersion, null);
			this.server.Start(port);
		}

		/// <summary>
		/// Does nothing when the server is not active. Stop failures are passed to Qys.H with the
		/// message. certStorage is released only when Stop returns normally, because both sit in
		/// the same try.
		/// </summary>
		[zf("Stop")]
		public void Dr()
		{
			if (this.server.Active)
			{
				try
				{
					this.server.Stop();
					object temp = certStorage;
					zE.J(ref temp);
					certStorage = (SBCustomCertStorage.TElMemoryCertStorage)temp;
				}
				catch (Exception ex)
				{
					Qys.H(ex, "Failed to stop the server");
				}
			}
		}

		/// <summary>
		/// clientCertificate becomes the cache's own Qnc for this id, or null if no entry has it.
		/// The value is only meaningful during the generate-certificate events, because the
		/// handlers call a on the entry right after.
		/// </summary>
		[zf("GetClientCert")]
		public void PA(long connectionId)
		{
			clientCertificate = certificateCache.S(connectionId);
		}

		/// <summary>
		/// Passes clientCertificate to the cache's S under this id, so it is meant for use while
		/// BeforeGenerateCert is running.
		/// </summary>
		[zf("SetClientCert")]
		public void PP(long connectionId)
		{
			certificateCache.S(connectionId, clientCertificate);
		}

		/// <summary>
		/// clientCertRequest becomes the ba held by requestCache for this id, or null if no entry
		/// has it.
		/// </summary>
		[zf("GetClientCertRequest")]
		public void PV(long connectionId)
		{
			clientCertRequest = requestCache.l(connectionId);
		}

		/// <summary>
		/// Goes through DT and l, so the 0 to 2 range check applies to this property too.
		/// </summary>
		[zJ("KMIPEncoderType")]
		public int T
		{
			get
			{
				QvK self = this;
				return self.DT();
			}
			set
			{
				QvK self = this;
				self.l(value);
			}
		}

		[System.Runtime.CompilerServices.SpecialName]
		public Db Dc()
		{
			QvK self = this;
			return self.Dm();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public zQ Dq()
		{
			QvK self = this;
			return self.Do();
		}

		/// <summary>
		/// The shared fQ instance, which km and z use to convert setting values.
		/// </summary>
		public override zp.GL Ly()
		{
			return QvK.fQ.Instance;
		}

		/// <summary>
		/// Type descriptor for QvK. Lr reports the type and kF builds a new QvK from an owner and
		/// parameters. Instance is created once, in the static constructor.
		/// </summary>
		public class fQ : QyD.Gi
		{
			internal static readonly QvK.fQ Instance;

			public fQ()
			{
			}

			public override Type Lr()
			{
				return typeof(QvK);
			}

			static fQ()
			{
				Instance = new QvK.fQ();
			}

			public override object kF(object owner, object parameters)
			{
				return new QvK(owner, parameters);
			}

			public override void Lz()
			{
				base.Lz();
			}

			public override void IF()
			{
				base.IF();
			}
		}
	}
}
