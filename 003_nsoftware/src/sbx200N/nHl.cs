/*
 * Runs a KMIP key-management server by wrapping a TElKMIPSimpleServer and passing its events on to
 * an owner object of type nHP. The constructor wires each server event to a Handle method. Each
 * handler turns the library's arguments into simpler values, fires the matching owner event, and
 * copies any values the owner changed back into the server's ref parameters or certificate.
 * Certificate events share per-connection state: a record stored under the connection id can be
 * read or replaced through GetClientCert and SetClientCert while the owner event runs, and is
 * removed when the event returns. Port, encoder type, storage file and protocol version are kept
 * in fields and reach the server only when Start is called.
 */
namespace sbx200N {
	[sj("KMIPServer", 4867, "")]
	public class nHl : sT {
		/// <summary>
		/// Set in the constructor only when its first argument is an nHP; every handler checks it
		/// for null and skips its owner call without one.
		/// </summary>
		protected nHP owner;
		/// <summary>
		/// Created and wired to the Handle methods in the constructor; the AuthBasic, AuthDigest,
		/// SSLMode, chunked transfer and compression switches are read and written straight through
		/// to it.
		/// </summary>
		protected SBKMIPSimpleServer.TElKMIPSimpleServer server;
		/// <summary>
		/// Rebuilt on every Start from encoderType, so changing the encoder type affects the next
		/// Start only.
		/// </summary>
		protected SBKMIPMessageEncoding.TElKMIPEncoder encoder;
		protected int port;
		protected int encoderType;
		protected string storageFileName;
		protected mn caCertificate;
		protected mn clientCertificate;
		protected mE clientCertRequest;
		/// <summary>
		/// Certificate records keyed by connection id; entries exist only while a before- or
		/// after-certificate event for that connection is running.
		/// </summary>
		protected nHQ pendingCertificates;
		protected nHm pendingRequests;
		/// <summary>
		/// userList is the list this object owns, and the one HandleAuthenticationValidate
		/// searches; users points at it, or is null after null is assigned.
		/// </summary>
		protected nOc userList;
		protected nOc users;
		/// <summary>
		/// certificateList is the owned list from which Start builds the server's certificate
		/// storage; certificates points at it or is null.
		/// </summary>
		protected mO certificateList;
		protected mO certificates;
		/// <summary>
		/// Made fresh by each Start and handed to the server; Stop and MP pass it through fc.Q.
		/// </summary>
		protected SBCustomCertStorage.TElMemoryCertStorage certStorage;
		protected int majorProtocolVersion;
		protected int minorProtocolVersion;
		protected Vu socketSettings;
		protected Vz tlsSettings;
		protected zX externalCrypto;
		protected bool dualStack;

		/// <summary>
		/// Passes the server's error text to the owner with code 0; without an owner the error goes
		/// nowhere.
		/// </summary>
		protected void HandleServerError(string message)
		{
			if (owner != null)
				owner.FireError(0, message);
		}

		/// <summary>
		/// Lets the owner approve or deny each KMIP operation. The user name comes from the first
		/// password credential; with a null list or no such credential it stays empty. The
		/// operation code passes through nHT.G before the owner sees it.
		/// </summary>
		protected void HandleRequest(object sender, long connectionId, int operation, SBKMIPCommon.TElKMIPCredentialList credentials, ref bool result)
		{
			string userName = "";
			if (credentials != null) {
				// The do-while visits index 0 to Count-1: last is raised to Count so the loop ends
				// when index reaches it, and an empty list (last = -1) skips the loop. For Count
				// 3, last goes 2 then 3 and index visits 0, 1, 2.
				int last = credentials.Count - 1;
				int index = 0;
				if (index <= last) {
					last++;
					do {
						if (credentials[index] is SBKMIPCommon.TElKMIPPasswordCredential) {
							userName = (credentials[index] as SBKMIPCommon.TElKMIPPasswordCredential).Username;
							// Only the first password credential is used; later ones are ignored.
							break;
						}
						index++;
					} while (index != last);
				}
			}

			if (owner != null) {
				// result goes to the owner in a bool array and is read back after the call, so the
				// owner's answer replaces the server's.
				bool[] resultBox = fc.OW(result);
				owner.FireRequest(connectionId, nHT.G(operation), userName, resultBox);
				result = fc.OL(resultBox);
			}
		}

		/// <summary>
		/// Asks the owner whether a destroy action on objectId may go ahead. Both codes pass
		/// through nHT.I first, and result is taken back from the array afterwards.
		/// </summary>
		protected void HandleDestroyAction(object sender, long connectionId, string objectId, int firstCode, int secondCode, ref bool result)
		{
			if (owner != null) {
				bool[] resultBox = fc.OW(result);
				owner.FireDestroyAction(connectionId, objectId, nHT.I(firstCode), nHT.I(secondCode), resultBox);
				result = fc.OL(resultBox);
			}
		}

		/// <summary>
		/// Decides whether a client's credentials are valid. The name and password come from the
		/// first password credential. The first user in userList with a matching name then decides
		/// valid through its q.IsValidPassword. If no user matches, valid keeps the value the
		/// server passed in.
		/// </summary>
		protected void HandleAuthenticationValidate(object sender, long connectionId, SBKMIPCommon.TElKMIPCredentialList credentials, ref bool valid)
		{
			string userName = "";
			string password = "";
			int last = credentials.Count - 1;
			int index = 0;
			if (index <= last) {
				last++;
				do {
					if (credentials[index] is SBKMIPCommon.TElKMIPPasswordCredential) {
						userName = (credentials[index] as SBKMIPCommon.TElKMIPPasswordCredential).Username;
						password = (credentials[index] as SBKMIPCommon.TElKMIPPasswordCredential).Password;
						break;
					}
					index++;
				} while (index != last);
			}

			// The search stops at the first matching name, so a duplicate name later in the list
			// is never checked.
			last = userList.get_Count() - 1;
			index = 0;
			if (index <= last) {
				last++;
				do {
					// Names are compared through StringEquals with true as the third argument.
					if (SBStrUtils.__Global.StringEquals(userList.I(index).Qs(), userName, true)) {
						valid = userList.I(index).q.IsValidPassword(password);
						break;
					}
					index++;
				} while (index != last);
			}

			// The owner runs after the list lookup. It sees that verdict and can override it;
			// without an owner the list's verdict stands.
			if (owner != null) {
				bool[] validBox = fc.OW(valid);
				owner.FireAuthAttempt(connectionId, userName, password, validBox);
				valid = fc.OL(validBox);
			}
		}

		/// <summary>
		/// Lets the owner change algorithm, key length and key parameter before the server
		/// generates a key. Algorithm and parameter are sent as strings built by zO.ue and zO.uk
		/// and turned back into codes by zO.uX and zO.ut; the length is sent as an int. Without an
		/// owner the ref values stay as the server gave them.
		/// </summary>
		protected void HandleBeforeGenerateKey(object sender, long connectionId, ref int algorithm, ref int keyLength, ref int keyParameter)
		{
			if (owner != null) {
				string[] algorithmBox = fc.Oy(zO.ue(algorithm));
				int[] lengthBox = fc.Ot(keyLength);
				string[] parameterBox = fc.Oy(zO.uk(keyParameter));
				owner.FireBeforeGenerateKey(connectionId, algorithmBox, lengthBox, parameterBox);
				algorithm = zO.uX(fc.ON(algorithmBox));
				keyLength = fc.OO(lengthBox);
				keyParameter = zO.ut(fc.ON(parameterBox));
			}
		}

		/// <summary>
		/// Lets the owner edit a certificate before the server issues it. The certificate's fields
		/// are copied into an mn record stored in pendingCertificates under the connection id, and
		/// any request is stored in pendingRequests. The owner event then runs. The record,
		/// possibly replaced meanwhile, is written back onto certificate, and the finally block
		/// removes both entries whatever happens.
		/// </summary>
		protected void HandleBeforeGenerateCertificate(object sender, long connectionId, SBX509Ex.TElX509CertificateEx certificate, SBPKCS10.TElCertificateRequest request)
		{
			if (owner != null) {
				mn info;
				string crlPoints;
				string ocspLocations;
				string policies;
				// A record is built only when there is a certificate. With only a request, the
				// owner still gets the event, but nothing is written back.
				if (certificate != null) {
					info = new mn();
					try {
						info.Fe(certificate.SerialNumber);
						info.Fi(certificate.SubjectRDN.SaveToDNString());
						info.FU(certificate.Extensions.SubjectKeyIdentifier.KeyIdentifier);
						info.FT(zO.uH(certificate.PreferredHashAlgorithm));
						info.FS(zO.O(certificate.Extensions));
						// CRL distribution points are joined into one string: every non-empty DNS,
						// URI or IP name of every point is added with a trailing '|', and other
						// name types are skipped. URIs a and b give "a|b|", which is trimmed to
						// "a|b" below.
						crlPoints = "";
						// Bit 4096 of Included marks the CRL distribution points extension;
						// without it the string stays empty.
						if ((certificate.Extensions.Included & 4096) == 4096) {
							int last = certificate.Extensions.CRLDistributionPoints.Count - 1;
							int index = 0;
							if (index <= last) {
								last++;
								do {
									SBX509Ext.TElDistributionPoint distributionPoint = certificate.Extensions.CRLDistributionPoints[index];
									int lastName = distributionPoint.Name.Count - 1;
									int nameIndex = 0;
									if (nameIndex <= lastName) {
										lastName++;
										do {
											SBX509Ext.TElGeneralName generalName = distributionPoint.Name[nameIndex];
											string location;
											switch (generalName.NameType) {
												case SBX509Ext.TSBGeneralName.gnDNSName: {
													location = generalName.DNSName;
													break;
												}

												case SBX509Ext.TSBGeneralName.gnUniformResourceIdentifier: {
													location = generalName.UniformResourceIdentifier;
													break;
												}

												case SBX509Ext.TSBGeneralName.gnIPAddress: {
													location = generalName.IpAddress;
													break;
												}

												default: {
													location = "";
													break;
												}
											}

											string locationCopy = location;
											int locationLength;
											// A null location counts as length 0, so it adds
											// nothing.
											if (locationCopy != null)
												locationLength = locationCopy.Length;
											else {
												locationLength = 0;
											}
											if (locationLength > 0)
												crlPoints = crlPoints + location + "|";
											nameIndex++;
										} while (nameIndex != lastName);
									}
									index++;
								} while (index != last);
							}

							string listCopy = crlPoints;
							int listLength;
							if (listCopy != null)
								listLength = listCopy.Length;
							else {
								listLength = 0;
							}
							// Keeps all but the last character to drop the trailing '|': "a|b|" of
							// length 4 becomes the 3 characters "a|b".
							if (listLength > 0) {
								string source = crlPoints;
								int start = 0;
								string sourceCopy = crlPoints;
								int sourceLength;
								if (sourceCopy != null)
									sourceLength = sourceCopy.Length;
								else {
									sourceLength = 0;
								}
								crlPoints = SBStrUtils.__Global.StringSubstring(source, start, sourceLength - 1);
							}
						}
						info.FV(crlPoints);
						// OCSP locations are joined the same way, from authority information
						// access entries whose access method equals the OCSP OID. Other access
						// methods are skipped. Bit 8192 marks this extension.
						ocspLocations = "";
						if ((certificate.Extensions.Included & 8192) == 8192) {
							int last = certificate.Extensions.AuthorityInformationAccess.Count - 1;
							int index = 0;
							if (index <= last) {
								last++;
								do {
									if (SBUtils.__Global.CompareContent(certificate.Extensions.AuthorityInformationAccess[index].AccessMethod, SBConstants.__Global.SB_OID_ACCESS_METHOD_OCSP)) {
										SBX509Ext.TElAccessDescription access = certificate.Extensions.AuthorityInformationAccess[index];
										string location;
										if (access.AccessLocation.NameType == SBX509Ext.TSBGeneralName.gnDNSName)
											location = access.AccessLocation.DNSName;
										else {
											if (access.AccessLocation.NameType == SBX509Ext.TSBGeneralName.gnUniformResourceIdentifier)
												location = access.AccessLocation.UniformResourceIdentifier;
											else {
												if (access.AccessLocation.NameType == SBX509Ext.TSBGeneralName.gnIPAddress)
													location = access.AccessLocation.IpAddress;
												else
													location = "";
											}
										}

										string locationCopy = location;
										int locationLength;
										if (locationCopy != null)
											locationLength = locationCopy.Length;
										else {
											locationLength = 0;
										}
										if (locationLength > 0)
											ocspLocations = ocspLocations + location + "|";
									}
									index++;
								} while (index != last);
							}

							string listCopy = ocspLocations;
							int listLength;
							if (listCopy != null)
								listLength = listCopy.Length;
							else {
								listLength = 0;
							}
							if (listLength > 0) {
								string source = ocspLocations;
								int start = 0;
								string sourceCopy = ocspLocations;
								int sourceLength;
								if (sourceCopy != null)
									sourceLength = sourceCopy.Length;
								else {
									sourceLength = 0;
								}
								ocspLocations = SBStrUtils.__Global.StringSubstring(source, start, sourceLength - 1);
							}
						}
						info.FD(ocspLocations);
						// Policies give one OID string per policy joined by '|'; bit 16 marks the
						// extension. No entry is skipped here, so every policy adds a separator.
						policies = "";
						if ((certificate.Extensions.Included & 16) == 16) {
							int last = certificate.Extensions.CertificatePolicies.Count - 1;
							int index = 0;
							if (index <= last) {
								last++;
								do {
									policies = policies + SBStrUtils.__Global.OIDToStr(certificate.Extensions.CertificatePolicies[index].PolicyIdentifier) + "|";
									index++;
								} while (index != last);
							}

							string listCopy = policies;
							int listLength;
							if (listCopy != null)
								listLength = listCopy.Length;
							else {
								listLength = 0;
							}
							if (listLength > 0) {
								string source = policies;
								int start = 0;
								string sourceCopy = policies;
								int sourceLength;
								if (sourceCopy != null)
									sourceLength = sourceCopy.Length;
								else {
									sourceLength = 0;
								}
								policies = SBStrUtils.__Global.StringSubstring(source, start, sourceLength - 1);
							}
						}
						info.FK(policies);
						// Validity dates go out through fc.L and come back through fc.y when the
						// record is applied.
						info.FC(fc.L(certificate.ValidFrom));
						info.FB(fc.L(certificate.ValidTo));
						// The record is stored before the owner event so that GetClientCert can
						// find it by connection id.
						pendingCertificates.G(connectionId, info);
					}
					finally {
						object temp = info;
						fc.Q(ref temp);
						info = (mn)temp;
					}
				}

				if (request != null) {
					mE requestInfo = new mE();
					try {
						requestInfo.ar_.Assign(request);
						pendingRequests.B(connectionId, requestInfo);
					}
					finally {
						object temp = requestInfo;
						fc.Q(ref temp);
						requestInfo = (mE)temp;
					}
				}

				// The event and the write-back share one try, so the finally clears the pending
				// entries even if either throws.
				try {
					owner.FireBeforeGenerateCert(connectionId);
					if (certificate != null) {
						// The record is looked up again instead of reusing info, so one the owner
						// stored with SetClientCert during the event is the one applied. If none
						// is found, certificate is left unchanged.
						info = pendingCertificates.U(connectionId);
						if (info != null) {
							certificate.SerialNumber = info.eA();
							certificate.SubjectRDN.LoadFromDNString(info.eZ(), true);
							byte[] keyId = info.hn();
							int keyIdLength;
							if (keyId != null)
								keyIdLength = keyId.Length;
							else {
								keyIdLength = 0;
							}
							// An empty key identifier clears bit 2 of Included (-3 has every bit
							// set except 2), which drops the subject key identifier. Otherwise bit
							// 2 is set and the bytes are copied in through fl.K.
							if (keyIdLength == 0)
								certificate.Extensions.Included = certificate.Extensions.Included & -3;
							else {
								certificate.Extensions.Included = certificate.Extensions.Included | 2;
								certificate.Extensions.SubjectKeyIdentifier.KeyIdentifier = fl.K(info.hn());
							}
							certificate.PreferredHashAlgorithm = zO.uf(info.eX());
							zO.e(info.he(), certificate.Extensions);
							// CRL points are rebuilt from the joined string. An empty string
							// clears bit 4096 (-4097 masks it out). Otherwise each part becomes
							// one point with a single URI name, so a name read as DNS or IP comes
							// back as a URI. "a|b" gives Count 2, with point 0 named a and point 1
							// named b.
							crlPoints = info.eQ();
							string crlCopy = crlPoints;
							int crlLength;
							if (crlCopy != null)
								crlLength = crlCopy.Length;
							else {
								crlLength = 0;
							}
							if (crlLength == 0)
								certificate.Extensions.Included = certificate.Extensions.Included & -4097;
							else {
								string[] parts = SBStrUtils.__Global.StringSplit(crlPoints, '|', true);
								string[] partsCopy = parts;
								int partsCount;
								if (partsCopy != null)
									partsCount = partsCopy.Length;
								else {
									partsCount = 0;
								}
								// If the split gives no parts, the extension is cleared just as
								// for an empty string.
								if (partsCount > 0) {
									certificate.Extensions.Included = certificate.Extensions.Included | 4096;
									SBX509Ext.TElCRLDistributionPointsExtension crlExtension = certificate.Extensions.CRLDistributionPoints;
									string[] countSource = parts;
									int count;
									if (countSource != null)
										count = countSource.Length;
									else {
										count = 0;
									}
									// Setting Count first sizes the list, so the loop can index
									// each point directly.
									crlExtension.Count = count;
									string[] lastSource = parts;
									int total;
									if (lastSource != null)
										total = lastSource.Length;
									else {
										total = 0;
									}
									int last = total - 1;
									int index = 0;
									if (index <= last) {
										last++;
										do {
											SBX509Ext.TElDistributionPoint distributionPoint = certificate.Extensions.CRLDistributionPoints[index];
											distributionPoint.Included = 1;
											// The name list is cleared and one entry is added, so
											// each point ends up with exactly the URI from its
											// part.
											distributionPoint.Name.Clear();
											distributionPoint.Name.Add();
											distributionPoint.Name[0].NameType = SBX509Ext.TSBGeneralName.gnUniformResourceIdentifier;
											distributionPoint.Name[0].UniformResourceIdentifier = parts[index];
											index++;
										} while (index != last);
									}
								}
								else
									certificate.Extensions.Included = certificate.Extensions.Included & -4097;
							}
							// OCSP locations are rebuilt like the CRL points, under bit 8192. Each
							// part becomes one access description with the OCSP access method and
							// a URI location.
							ocspLocations = info.el();
							string ocspCopy = ocspLocations;
							int ocspLength;
							if (ocspCopy != null)
								ocspLength = ocspCopy.Length;
							else {
								ocspLength = 0;
							}
							if (ocspLength == 0)
								certificate.Extensions.Included = certificate.Extensions.Included & -8193;
							else {
								string[] parts = SBStrUtils.__Global.StringSplit(ocspLocations, '|', true);
								string[] partsCopy = parts;
								int partsCount;
								if (partsCopy != null)
									partsCount = partsCopy.Length;
								else {
									partsCount = 0;
								}
								if (partsCount > 0) {
									certificate.Extensions.Included = certificate.Extensions.Included | 8192;
									SBX509Ext.TElAuthorityInformationAccessExtension aiaExtension = certificate.Extensions.AuthorityInformationAccess;
									string[] countSource = parts;
									int count;
									if (countSource != null)
										count = countSource.Length;
									else {
										count = 0;
									}
									aiaExtension.Count = count;
									string[] lastSource = parts;
									int total;
									if (lastSource != null)
										total = lastSource.Length;
									else {
										total = 0;
									}
									int last = total - 1;
									int index = 0;
									if (index <= last) {
										last++;
										do {
											SBX509Ext.TElAccessDescription access = certificate.Extensions.AuthorityInformationAccess[index];
											access.AccessMethod = (System.Byte[])SBConstants.__Global.SB_OID_ACCESS_METHOD_OCSP;
											access.AccessLocation.NameType = SBX509Ext.TSBGeneralName.gnUniformResourceIdentifier;
											access.AccessLocation.UniformResourceIdentifier = parts[index];
											index++;
										} while (index != last);
									}
								}
								else
									certificate.Extensions.Included = certificate.Extensions.Included & -8193;
							}
							// Policies are rebuilt under bit 16, and each part is turned back into
							// a policy identifier by StrToOID.
							policies = info.ev();
							string policyCopy = policies;
							int policyLength;
							if (policyCopy != null)
								policyLength = policyCopy.Length;
							else {
								policyLength = 0;
							}
							if (policyLength == 0)
								certificate.Extensions.Included = certificate.Extensions.Included & -17;
							else {
								string[] parts = SBStrUtils.__Global.StringSplit(policies, '|', true);
								string[] partsCopy = parts;
								int partsCount;
								if (partsCopy != null)
									partsCount = partsCopy.Length;
								else {
									partsCount = 0;
								}
								if (partsCount > 0) {
									certificate.Extensions.Included = certificate.Extensions.Included | 16;
									SBX509Ext.TElCertificatePoliciesExtension policiesExtension = certificate.Extensions.CertificatePolicies;
									string[] countSource = parts;
									int count;
									if (countSource != null)
										count = countSource.Length;
									else {
										count = 0;
									}
									policiesExtension.Count = count;
									string[] lastSource = parts;
									int total;
									if (lastSource != null)
										total = lastSource.Length;
									else {
										total = 0;
									}
									int last = total - 1;
									int index = 0;
									if (index <= last) {
										last++;
										do {
											certificate.Extensions.CertificatePolicies[index].PolicyIdentifier = SBStrUtils.__Global.StrToOID(parts[index]);
											index++;
										} while (index != last);
									}
								}
								else
									certificate.Extensions.Included = certificate.Extensions.Included & -17;
							}
							certificate.ValidFrom = fc.y(info.ec());
							certificate.ValidTo = fc.y(info.ek());
						}
					}
				}
				finally {
					// Removing the entries here limits the per-connection data to this one event;
					// the request entry is removed only when one was added.
					pendingCertificates.x(connectionId);
					if (request != null)
						pendingRequests.p(connectionId);
				}
			}
		}

		/// <summary>
		/// Reports the new key's id to the owner; the key material is not passed on.
		/// </summary>
		protected void HandleAfterGenerateKey(object sender, long connectionId, string keyId, SBPublicKeyCrypto.TElPublicKeyMaterial key)
		{
			if (owner != null)
				owner.FireAfterGenerateKey(connectionId, keyId);
		}

		/// <summary>
		/// Reports an issued certificate to the owner. A clone goes into the aq_ of a new mn
		/// record, which is stored under the connection id so GetClientCert can fetch it during the
		/// event, and removed afterwards. Nothing is read back, so changes the owner makes here do
		/// not reach the server.
		/// </summary>
		protected void HandleAfterGenerateCertificate(object sender, long connectionId, string certificateId, SBX509.TElX509Certificate certificate)
		{
			if (owner != null) {
				if (certificate != null) {
					mn info = new mn();
					try {
						certificate.Clone((SBX509.TElX509Certificate)info.aq_, true);
						pendingCertificates.G(connectionId, info);
					}
					finally {
						object temp = info;
						fc.Q(ref temp);
						info = (mn)temp;
					}
				}

				try {
					owner.FireAfterGenerateCert(connectionId, certificateId);
				}
				finally {
					pendingCertificates.x(connectionId);
				}
			}
		}

		public int J()
		{
			return port;
		}

		public void a(int value)
		{
			port = value;
		}

		public int c()
		{
			return encoderType;
		}

		/// <summary>
		/// Accepts only 0, 1 or 2; Start maps 1 to XML, 2 to JSON and any other value to TTLV.
		/// Other values leave encoderType unchanged and call fc.y with code 1048580.
		/// </summary>
		public void L(int value)
		{
			if (value >= 0 && value <= 2)
				encoderType = value; else
				fc.y(1048580, "Unsupported encoder type");
		}

		public string e()
		{
			return storageFileName;
		}

		public void y(string value)
		{
			storageFileName = value;
		}

		public nOc K()
		{
			return users;
		}

		/// <summary>
		/// The given list is not kept by reference: it is passed to userList.Ho, and users then
		/// points at userList. Null clears userList and sets users to null. Passing the current
		/// users object does nothing.
		/// </summary>
		public void t(nOc value)
		{
			if (value != users) {
				if (value != null) {
					userList.Ho((fr)value);
					users = userList;
				}
				else {
					userList.Clear();
					users = null;
				}
			}
		}

		public mn L()
		{
			return caCertificate;
		}

		/// <summary>
		/// The old certificate goes through fc.Q and the field is set to null in finally. A
		/// non-null value is then taken into a new mn via Hk, so the field holds its own object,
		/// not the caller's. Passing the current object does nothing.
		/// </summary>
		public void f(mn value)
		{
			if (value != caCertificate) {
				if (caCertificate != null) {
					try {
						object temp = caCertificate;
						fc.Q(ref temp);
						caCertificate = (mn)temp;
					}
					finally {
						caCertificate = null;
					}
				}

				if (value != null) {
					caCertificate = new mn();
					caCertificate.Hk((fA)value);
				}
			}
		}

		public mO R()
		{
			return certificates;
		}

		/// <summary>
		/// Works like the users setter: the contents go into certificateList via Ho, from which
		/// Start builds the server's storage.
		/// </summary>
		public void R(mO value)
		{
			if (value != certificates) {
				if (value != null) {
					certificateList.Ho((fr)value);
					certificates = certificateList;
				}
				else {
					certificateList.Clear();
					certificates = null;
				}
			}
		}

		public mn S()
		{
			return clientCertificate;
		}

		/// <summary>
		/// Same replace-and-copy steps as the CA certificate setter.
		/// </summary>
		public void D(mn value)
		{
			if (value != clientCertificate) {
				if (clientCertificate != null) {
					try {
						object temp = clientCertificate;
						fc.Q(ref temp);
						clientCertificate = (mn)temp;
					}
					finally {
						clientCertificate = null;
					}
				}

				if (value != null) {
					clientCertificate = new mn();
					clientCertificate.Hk((fA)value);
				}
			}
		}

		public mE U()
		{
			return clientCertRequest;
		}

		public bool p()
		{
			return this.server.Active;
		}

		public int a()
		{
			return majorProtocolVersion;
		}

		public void m(int value)
		{
			majorProtocolVersion = value;
		}

		public int B()
		{
			return minorProtocolVersion;
		}

		public void I(int value)
		{
			minorProtocolVersion = value;
		}

		public bool Jq()
		{
			return this.server.AuthBasic;
		}

		public void x(bool value)
		{
			this.server.AuthBasic = value;
		}

		public bool JJ()
		{
			return this.server.AuthDigest;
		}

		public void Q(bool value)
		{
			this.server.AuthDigest = value;
		}

		public bool JT()
		{
			return this.server.SSLMode;
		}

		public void p(bool value)
		{
			this.server.SSLMode = value;
		}

		public bool Jg()
		{
			return this.server.UseChunkedTransfer;
		}

		public void V(bool value)
		{
			this.server.UseChunkedTransfer = value;
		}

		public bool Jc()
		{
			return this.server.UseCompression;
		}

		public void z(bool value)
		{
			this.server.UseCompression = value;
		}

		public Vu JF()
		{
			return this.socketSettings;
		}

		public Vz JN()
		{
			return tlsSettings;
		}

		public zX Je()
		{
			return externalCrypto;
		}

		public bool JK()
		{
			return dualStack;
		}

		public void ah(bool value)
		{
			dualStack = value;
		}

		/// <summary>
		/// Reads a configuration setting by name. Eight names map to the Config properties, and
		/// their values are turned into strings by Ml().Mq. Any other name goes to the base class.
		/// Names are compared through StringEquals with true as the third argument.
		/// </summary>
		protected override string HE(string s)
		{
			nHl self = this;
			if (SBStrUtils.__Global.StringEquals(s, "MajorProtocolVersion", true))
				return Ml().Mq((long)self.ConfigMajorProtocolVersion);
			else {
				if (SBStrUtils.__Global.StringEquals(s, "MinorProtocolVersion", true))
					return Ml().Mq((long)self.ConfigMinorProtocolVersion);
				else {
					if (SBStrUtils.__Global.StringEquals(s, "AuthBasic", true))
						return Ml().Mq(self.ConfigAuthBasic);
					else {
						if (SBStrUtils.__Global.StringEquals(s, "AuthDigest", true))
							return Ml().Mq(self.ConfigAuthDigest);
						else {
							if (SBStrUtils.__Global.StringEquals(s, "SSLMode", true))
								return Ml().Mq(self.ConfigSSLMode);
							else {
								if (SBStrUtils.__Global.StringEquals(s, "UseChunkedTransfer", true))
									return Ml().Mq(self.ConfigUseChunkedTransfer);
								else {
									if (SBStrUtils.__Global.StringEquals(s, "UseCompression", true))
										return Ml().Mq(self.ConfigUseCompression);
									else {
										if (SBStrUtils.__Global.StringEquals(s, "DualStack", true))
											return Ml().Mq(self.ConfigDualStack); else
											return base.HE(s);
									}
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Writes a configuration setting by name. Integer values go through Ml().HC and flags
		/// through Ml().J, each given the current value as the second argument. Any other name goes
		/// to the base class.
		/// </summary>
		protected override void T(string s, string u)
		{
			nHl self = this;
			if (SBStrUtils.__Global.StringEquals(s, "MajorProtocolVersion", true))
				self.ConfigMajorProtocolVersion = Ml().HC(u, self.ConfigMajorProtocolVersion); else {
				if (SBStrUtils.__Global.StringEquals(s, "MinorProtocolVersion", true))
					self.ConfigMinorProtocolVersion = Ml().HC(u, self.ConfigMinorProtocolVersion); else {
					if (SBStrUtils.__Global.StringEquals(s, "AuthBasic", true))
						self.ConfigAuthBasic = Ml().J(u, self.ConfigAuthBasic); else {
						if (SBStrUtils.__Global.StringEquals(s, "AuthDigest", true))
							self.ConfigAuthDigest = Ml().J(u, self.ConfigAuthDigest); else {
							if (SBStrUtils.__Global.StringEquals(s, "SSLMode", true))
								self.ConfigSSLMode = Ml().J(u, self.ConfigSSLMode); else {
								if (SBStrUtils.__Global.StringEquals(s, "UseChunkedTransfer", true))
									self.ConfigUseChunkedTransfer = Ml().J(u, self.ConfigUseChunkedTransfer); else {
									if (SBStrUtils.__Global.StringEquals(s, "UseCompression", true))
										self.ConfigUseCompression = Ml().J(u, self.ConfigUseCompression); else {
										if (SBStrUtils.__Global.StringEquals(s, "DualStack", true))
											self.ConfigDualStack = Ml().J(u, self.ConfigDualStack); else
											base.T(s, u);
									}
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Sets the defaults and wires the server's events to the Handle methods. Defaults are port
		/// 5696, encoder 0 (TTLV at Start), an empty storage file name, protocol version 1.3 and no
		/// dual stack. users and certificates start out pointing at the owned lists.
		/// </summary>
		public nHl(object s, object u) : base(s, u)
		{
			if (s is nHP)
				owner = (nHP)s;
			certificateList = new mO();
			certificates = certificateList;
			clientCertificate = null;
			clientCertRequest = null;
			caCertificate = null;
			pendingCertificates = new nHQ();
			pendingRequests = new nHm();
			userList = new nOc();
			users = userList;
			// The server is built with a null owner component; its events are its only link back
			// to this object.
			this.server = new SBKMIPSimpleServer.TElKMIPSimpleServer((SBBaseClasses.TSBComponentBase)null);
			this.server.OnError += new SBKMIPServerTransports.TSBKMIPErrorEvent(HandleServerError);
			this.server.OnRequest += new SBKMIPBuiltInServer.TSBKMIPBuiltInRequestEvent(HandleRequest);
			this.server.OnDestroyAction += new SBKMIPBuiltInServer.TSBKMIPBuiltInDestroyActionEvent(HandleDestroyAction);
			this.server.ObribeMexationValidate += new SBKMIPBuiltInServer.TSBKMIPBuiltIbribeMexationValidateEvent(HandleAuthenticationValidate);
			this.server.OnBeforeGenerateKey += new SBKMIPBuiltInServer.TSBKMIPBuiltInBeforeGenerateKeyEvent(HandleBeforeGenerateKey);
			this.server.OnBeforeGenerateCertificate += new SBKMIPBuiltInServer.TSBKMIPBuiltInBeforeGenerateCertificateEvent(HandleBeforeGenerateCertificate);
			this.server.OnAfterGenerateKey += new SBKMIPBuiltInServer.TSBKMIPBuiltInAfterGenerateKeyEvent(this.HandleAfterGenerateKey);
			this.server.OnAfterGenerateCertificate += new SBKMIPBuiltInServer.TSBKMIPBuiltInAfterGenerateCertificateEvent(HandleAfterGenerateCertificate);
			port = 5696;
			encoderType = 0;
			storageFileName = "";
			majorProtocolVersion = 1;
			minorProtocolVersion = 3;
			dualStack = false;
			this.socketSettings = new Vu();
			tlsSettings = new Vz();
			externalCrypto = new zX();
			zE.p().f();
		}

		/// <summary>
		/// The base MP runs first. Then each owned object is passed through fc.Q and the field
		/// keeps what that call leaves. The encoder is included only if Start created one.
		/// </summary>
		public override void MP()
		{
			base.MP();
			object temp = pendingCertificates;
			fc.Q(ref temp);
			pendingCertificates = (nHQ)temp;
			temp = pendingRequests;
			fc.Q(ref temp);
			pendingRequests = (nHm)temp;
			temp = userList;
			fc.Q(ref temp);
			userList = (nOc)temp;
			temp = certificateList;
			fc.Q(ref temp);
			certificateList = (mO)temp;
			temp = certStorage;
			fc.Q(ref temp);
			certStorage = (SBCustomCertStorage.TElMemoryCertStorage)temp;
			temp = this.server;
			fc.Q(ref temp);
			this.server = (SBKMIPSimpleServer.TElKMIPSimpleServer)temp;
			temp = this.socketSettings;
			fc.Q(ref temp);
			this.socketSettings = (Vu)temp;
			temp = tlsSettings;
			fc.Q(ref temp);
			tlsSettings = (Vz)temp;
			temp = externalCrypto;
			fc.Q(ref temp);
			externalCrypto = (zX)temp;
			if (encoder != null) {
				temp = encoder;
				fc.Q(ref temp);
				encoder = (SBKMIPMessageEncoding.TElKMIPEncoder)temp;
			}
		}

		/// <summary>
		/// Starts the server. fc.y is called with code 1048578 if the storage file name is empty,
		/// and with 1048579 if the server is already active. Any previous encoder goes through
		/// fc.Q, and a new one is picked by encoderType. The CA certificate, a new storage, the
		/// socket and TLS settings and dual stack are all given to the server before InitServer
		/// opens the storage file with the protocol version and Start listens on port.
		/// </summary>
		[fE("Start")]
		public void Jv()
		{
			nHl self = this;
			if (fc.t(storageFileName))
				fc.y(1048578, "The storage filename is empty");
			if (this.server.Active)
				fc.y(1048579, "The server is already in active state");
			if (encoder != null) {
				object temp = encoder;
				fc.Q(ref temp);
				encoder = (SBKMIPMessageEncoding.TElKMIPEncoder)temp;
			}

			if (encoderType == 1)
				encoder = new SBKMIPMessageXMLEncoding.TElKMIPXMLEncoder(); else {
				if (encoderType == 2)
					encoder = new SBKMIPMessageJSONEncoding.TElKMIPJSONEncoder(); else
					encoder = new SBKMIPMessageEncoding.TElKMIPTTLVEncoder();
			}

			this.server.Encoder = encoder;
			if (caCertificate != null)
				this.server.CACertificate = caCertificate.aq_; else
				this.server.CACertificate = null;
			certStorage = new SBCustomCertStorage.TElMemoryCertStorage((System.ComponentModel.Component)null);
			// A new storage is made on every Start and passed to ml.g together with
			// certificateList, so the server gets the list as it is at this call.
			ml.g(certificateList, certStorage, true);
			this.server.CertStorage = certStorage;
			nHT.e(this.server, self.Ja(), self.JH());
			this.server.DualStack = dualStack;
			this.server.InitServer(storageFileName, majorProtocolVersion, minorProtocolVersion, null);
			this.server.Start(port);
		}

		/// <summary>
		/// Does nothing when the server is not active. After the server stops, the storage made by
		/// Start goes through fc.Q. An exception from either step is handed to sr.B with a message.
		/// </summary>
		[fE("Stop")]
		public void JY()
		{
			if (this.server.Active) {
				try {
					this.server.Stop();
					object temp = certStorage;
					fc.Q(ref temp);
					certStorage = (SBCustomCertStorage.TElMemoryCertStorage)temp;
				}
				catch (System.Exception error) {
					sr.B(error, "Failed to stop the server");
				}
			}
		}

		/// <summary>
		/// Puts the record stored for the connection into clientCertificate. It finds one only
		/// while a certificate event for that connection is running, because the handlers remove
		/// entries when the event returns.
		/// </summary>
		[fE("GetClientCert")]
		public void aa(long connectionId)
		{
			clientCertificate = pendingCertificates.U(connectionId);
		}

		/// <summary>
		/// Stores clientCertificate for the connection. During the before-generate event, this
		/// record is what gets written onto the new certificate.
		/// </summary>
		[fE("SetClientCert")]
		public void aL(long connectionId)
		{
			pendingCertificates.G(connectionId, clientCertificate);
		}

		/// <summary>
		/// Like GetClientCert, but for the request stored by the before-generate handler; it finds
		/// one only during that event.
		/// </summary>
		[fE("GetClientCertRequest")]
		public void ak(long connectionId)
		{
			clientCertRequest = pendingRequests.B(connectionId);
		}

		/// <summary>
		/// The Config properties wrap the getter and setter pairs so that HE and T can reach them
		/// by name.
		/// </summary>
		[fK]
		protected int ConfigMajorProtocolVersion
		{
			get
			{
				nHl self = this;
				return self.a();
			}
			set
			{
				nHl self = this;
				self.m(value);
			}
		}

		[fK]
		protected int ConfigMinorProtocolVersion
		{
			get
			{
				nHl self = this;
				return self.B();
			}
			set
			{
				nHl self = this;
				self.I(value);
			}
		}

		[fK]
		protected bool ConfigAuthBasic
		{
			get
			{
				nHl self = this;
				return self.Jq();
			}
			set
			{
				nHl self = this;
				self.x(value);
			}
		}

		[fK]
		protected bool ConfigAuthDigest
		{
			get
			{
				nHl self = this;
				return self.JJ();
			}
			set
			{
				nHl self = this;
				self.Q(value);
			}
		}

		[fK]
		protected bool ConfigSSLMode
		{
			get
			{
				nHl self = this;
				return self.JT();
			}
			set
			{
				nHl self = this;
				self.p(value);
			}
		}

		[fK]
		protected bool ConfigUseChunkedTransfer
		{
			get
			{
				nHl self = this;
				return self.Jg();
			}
			set
			{
				nHl self = this;
				self.V(value);
			}
		}

		[fK]
		protected bool ConfigUseCompression
		{
			get
			{
				nHl self = this;
				return self.Jc();
			}
			set
			{
				nHl self = this;
				self.z(value);
			}
		}

		[fK]
		protected bool ConfigDualStack
		{
			get
			{
				nHl self = this;
				return self.JK();
			}
			set
			{
				nHl self = this;
				self.ah(value);
			}
		}

		/// <summary>
		/// Exposes the encoder type as KMIPEncoderType; its setter keeps the 0 to 2 check.
		/// </summary>
		[fO("KMIPEncoderType")]
		public int hc_
		{
			get
			{
				nHl self = this;
				return self.c();
			}
			set
			{
				nHl self = this;
				self.L(value);
			}
		}

		/// <summary>
		/// Start passes this and JH's value to nHT.e to apply socket and TLS settings to the
		/// server.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public Vu Ja()
		{
			nHl self = this;
			return self.JF();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public Vz JH()
		{
			nHl self = this;
			return self.JN();
		}
		/// <summary>
		/// Returns the shared Th instance, whose Mq, HC and J calls HE and T use for the setting
		/// values.
		/// </summary>
		public override fY.bp Ml()
		{
			return Th.Instance;
		}

		/// <summary>
		/// Factory for nHl: Ms reports the type, and b builds a new nHl from the same two arguments
		/// the constructor takes. The static constructor creates the single shared Instance.
		/// </summary>
		public class Th : sT.bD
		{
			internal static readonly nHl.Th Instance;
			
			public Th()
			{
				
			}
			
			
			public override System.Type Ms()
			{
				return typeof(nHl);
			}
			
			static Th()
			{
				Instance = new nHl.Th();
			}
			
			public override object b(object s, object u)
			{
				return new nHl(s, u);
			}
			
			public override void Mu()
			{
				base.Mu();
			}
			
			public override void MF()
			{
				base.MF();
			}
		}
		
	}
}
