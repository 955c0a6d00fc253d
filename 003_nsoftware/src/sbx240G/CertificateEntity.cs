/*
 * Wraps either an X.509 certificate or a PKCS#10 certificate request behind one set of string,
 * byte and flag accessors, and the integer mode chooses which backing object each accessor reads
 * or writes. Mode 1 routes to the certificate and mode 2 to the request. For any other mode, most
 * accessors return empty values. When mode isn't 1, plain fields hold the serial number and
 * validity dates instead of the certificate. Extension accessors all go through GetExtensions and
 * test or flip bits in the extensions' Included mask before touching the matching extension
 * object, and multi-value extensions travel as one string joined and split on listDelimiter.
 */
namespace sbx240G {
	
	[Yq("Certificate", 257, "")]
	public class CertificateEntity : Yb
	{
		/// <summary>
		/// Selects the backing object: 1 means x509Certificate and 2 means request. The loading
		/// constructors and ResetAll set 0, and every mode check falls through to an empty result
		/// for it.
		/// </summary>
		protected internal int mode;
		protected internal SBX509Ex.TElX509CertificateEx x509Certificate;
		protected internal SBPKCS10.TElCertificateRequest request;
		/// <summary>
		/// Hash algorithm kept for request mode only; in certificate mode the preference lives on
		/// x509Certificate itself. Its initial value is 32767, which GetHashAlgorithm treats as
		/// unset and replaces with the hash of the request's signature algorithm.
		/// </summary>
		protected internal int preferredHashAlgorithm;
		/// <summary>
		/// These three are read and written instead of the certificate's own values whenever mode
		/// isn't 1, so a request-mode entity can still carry a serial number and validity period.
		/// </summary>
		protected internal byte[] serialNumber;
		protected internal System.DateTime validFrom;
		protected internal System.DateTime validTo;
		/// <summary>
		/// Lazily filled caches: the getters recompute them from the key material only while they
		/// are empty, and the setters overwrite them without touching the key.
		/// </summary>
		protected internal string publicKeyAlgorithm;
		protected internal string publicKeyParam;
		/// <summary>
		/// Used both to join list values in the getters and to split them in the setters. Changing
		/// it through set_ListDelimiter between a get and a set changes how a round-tripped string
		/// is split.
		/// </summary>
		protected internal string listDelimiter = "\r\n";
		/// <summary>
		/// Filled only by UpdateQualifiedStatus and copied by Rt and AssignFrom;
		/// GetQualifiedStatements also reads qualifiedByTrustedList.
		/// </summary>
		protected internal bool qualifiedByTrustedList;
		protected internal string qualifiedInfo;
		
		/// <summary>
		/// Replaces both backing objects with fresh, empty instances. Each non-null old object is
		/// first passed through YF.Y by reference, and what comes back is stored before the new
		/// instance is assigned. Every copy method calls this before filling, so nothing from the
		/// previous certificate or request stays in the new objects.
		/// </summary>
		protected internal void RecreateObjects()
		{
			if (this.x509Certificate != null)
			{
				object oldCertificate;
				oldCertificate = this.x509Certificate;
				YF.Y(ref oldCertificate);
				this.x509Certificate = (SBX509Ex.TElX509CertificateEx) oldCertificate;
			}
			
			// A new certificate is created even when there was none before, so x509Certificate is
			// non-null once this returns; the same holds for request below.
			this.x509Certificate = new SBX509Ex.TElX509CertificateEx((SBBaseClasses.TSBComponentBase) null);
			if (request != null)
			{
				object oldRequest;
				oldRequest = request;
				YF.Y(ref oldRequest);
				request = (SBPKCS10.TElCertificateRequest) oldRequest;
			}
			
			request = new SBPKCS10.TElCertificateRequest((SBBaseClasses.TSBComponentBase) null);
		}
		
		/// <summary>
		/// Returns the extension set of whichever object mode selects, or null for any other mode.
		/// Every extension getter and setter checks for that null and then does nothing or returns
		/// an empty value.
		/// </summary>
		protected internal SBX509Ext.TElCertificateExtensions GetExtensions()
		{
			if (mode == 1)
				return this.x509Certificate.Extensions;
			else if (mode == 2)
				return request.Extensions;
			else
				return null;
		}
		/// <summary>
		/// Factory override that returns a new instance from the parameterless constructor, so it
		/// starts in mode 1 with a one-year validity.
		/// </summary>
		public override Yb Fa()
		{
			return new CertificateEntity();
		}
		
		/// <summary>
		/// Copies source together with its private key, passing explicitProvider on to
		/// CopyCertificateEx, which sets mode 1 again itself.
		/// </summary>
		protected internal void AssignCertificateEx(SBX509Ex.TElX509CertificateEx source, bool explicitProvider)
		{
			CertificateEntity self = this;
			mode = 1;
			self.CopyCertificateEx(source, true, explicitProvider);
		}
		
		/// <summary>
		/// Switches to certificate mode and rebuilds the objects before copying. A source with
		/// encoded content (CertificateSize &gt; 0) is cloned whole, with a null crypto provider
		/// when explicitProvider is true. A source without encoded content is treated as a
		/// template: only its extensions, preferred hash, serial number, validity dates and issuer
		/// and subject names are copied, and copyPrivateKey has no effect.
		/// </summary>
		protected internal void CopyCertificateEx(SBX509Ex.TElX509CertificateEx source, bool copyPrivateKey, bool explicitProvider)
		{
			CertificateEntity self = this;
			mode = 1;
			self.RecreateObjects();
			if (source.CertificateSize > 0)
				if (explicitProvider)
					source.Clone(this.x509Certificate, copyPrivateKey, (SBCryptoProv.TElCustomCryptoProvider) null);
				else
					source.Clone(this.x509Certificate, copyPrivateKey);
			else
			{
				this.x509Certificate.Extensions.Assign(source.Extensions);
				this.x509Certificate.PreferredHashAlgorithm = source.PreferredHashAlgorithm;
				this.x509Certificate.SerialNumber = source.SerialNumber;
				this.x509Certificate.ValidFrom = source.ValidFrom;
				this.x509Certificate.ValidTo = source.ValidTo;
				this.x509Certificate.IssuerRDN.Assign(source.IssuerRDN);
				this.x509Certificate.SubjectRDN.Assign(source.SubjectRDN);
			}
		}
		
		/// <summary>
		/// Same as AssignCertificateEx but for the base certificate type, always copying the
		/// private key.
		/// </summary>
		protected internal void AssignCertificate(SBX509.TElX509Certificate source, bool explicitProvider)
		{
			CertificateEntity self = this;
			self.CopyCertificate(source, true, explicitProvider);
		}
		
		/// <summary>
		/// Mirrors CopyCertificateEx for the base certificate type; in the template branch the
		/// preferred hash algorithm is not among the copied fields.
		/// </summary>
		protected internal void CopyCertificate(SBX509.TElX509Certificate source, bool copyPrivateKey, bool explicitProvider)
		{
			CertificateEntity self = this;
			mode = 1;
			self.RecreateObjects();
			if (source.CertificateSize > 0)
				if (explicitProvider)
					source.Clone(this.x509Certificate, copyPrivateKey, (SBCryptoProv.TElCustomCryptoProvider) null);
				else
					source.Clone(this.x509Certificate, copyPrivateKey);
			else
			{
				this.x509Certificate.Extensions.Assign(source.Extensions);
				this.x509Certificate.SerialNumber = source.SerialNumber;
				this.x509Certificate.ValidFrom = source.ValidFrom;
				this.x509Certificate.ValidTo = source.ValidTo;
				this.x509Certificate.IssuerRDN.Assign(source.IssuerRDN);
				this.x509Certificate.SubjectRDN.Assign(source.SubjectRDN);
			}
		}
		
		/// <summary>
		/// Switches to request mode and rebuilds both objects, so the certificate side is reset
		/// too, then copies the source request into the fresh request.
		/// </summary>
		protected internal void AssignRequest(SBPKCS10.TElCertificateRequest source)
		{
			CertificateEntity self = this;
			mode = 2;
			self.RecreateObjects();
			request.Assign(source);
		}
		
		/// <summary>
		/// Clears the qualified state first, so if the lookup throws, qualifiedByTrustedList stays
		/// false and qualifiedInfo stays empty. The certificate object is passed whatever the mode,
		/// with no certificate lookup. The status list, provider, service, history instance and
		/// status-found values returned by reference are discarded.
		/// </summary>
		protected internal void UpdateQualifiedStatus(bool option, SBStringList.TElStringList trustedLists, SBHTTPSClient.TElHTTPSClient httpClient, SBCertValidator.TElX509CertificateValidator validator, System.DateTime validationTime)
		{
			CertificateEntity self = this;
			SBTrustedList.TElTrustServiceStatusList statusList = null;
			SBTrustedListCore.TElTSLTSPType provider = null;
			SBTrustedListCore.TElTSLTSPService service = null;
			SBTrustedListCore.TElTSLServiceHistoryInstance historyInstance = null;
			bool statusFound = false;
			qualifiedByTrustedList = false;
			qualifiedInfo = "";
			// The status string is kept in qualifiedInfo, and qualifiedByTrustedList is updated
			// through the ref argument.
			string status = SBTrustedList.__Global.TSLManager().GetQualifiedStatusEx(self.get_CertificateEx(), (SBCustomCertStorage.TElCertificateLookup) null, option, trustedLists, httpClient, validator, validationTime, ref statusList, ref provider, ref service, ref historyInstance, ref statusFound, ref qualifiedByTrustedList);
			qualifiedInfo = status;
		}

		public int GetMode()
		{
			return mode;
		}
		
		/// <summary>
		/// Changes only the selector and does not rebuild or copy data, so switching to a mode
		/// whose object was never filled exposes that object's empty state.
		/// </summary>
		public void SetMode(int value)
		{
			mode = value;
		}
		
		/// <summary>
		/// Mode 1 calls SaveToBuffer twice, starting from a null buffer and size 0, and after each
		/// call replaces the buffer with YF.S of the buffer and the returned size. Mode 2 returns
		/// the request's own encoding, and other modes return YF.X().
		/// </summary>
		public byte[] SaveToBytes()
		{
			int size;
			byte[] buffer = default(byte[]);
			if (mode == 1)
			{
				size = 0;
				this.x509Certificate.SaveToBuffer(ref buffer, ref size);
				buffer = YF.S(buffer, size);
				this.x509Certificate.SaveToBuffer(ref buffer, ref size);
				buffer = YF.S(buffer, size);
			}
			else
				if (mode == 2)
				buffer = request.SaveToBuffer();
			else
				buffer = YF.X();
			return buffer;
		}
		
		/// <summary>
		/// CA status needs both the 256 bit in Included and the BasicConstraints CA flag; either
		/// one alone gives false.
		/// </summary>
		public bool GetIsCA()
		{
			CertificateEntity self = this;
			SBX509Ext.TElCertificateExtensions extensions = self.GetExtensions();
			if (extensions != null)
				return ((int) (256 & extensions.Included)) == 256 && extensions.BasicConstraints.CA;
			else
				return false;
		}
		
		/// <summary>
		/// True turns the 256 bit on and marks basic constraints as CA and critical. False only
		/// clears the bit, because -257 is the bitwise complement of 256; the CA and Critical
		/// values stay on the object.
		/// </summary>
		public void SetIsCA(bool value)
		{
			CertificateEntity self = this;
			SBX509Ext.TElCertificateExtensions extensions = self.GetExtensions();
			if (extensions == null)
				return;
			if (value)
			{
				extensions.Included = ((int) (extensions.Included | 256));
				extensions.BasicConstraints.CA = true;
				extensions.BasicConstraints.Critical = true;
			}
			else
				extensions.Included = (extensions.Included & -257);
		}
		
		/// <summary>
		/// Returns the authority key identifier only while the 1 bit is set in Included, otherwise
		/// YF.X().
		/// </summary>
		public byte[] GetAuthorityKeyID()
		{
			CertificateEntity self = this;
			SBX509Ext.TElCertificateExtensions extensions = self.GetExtensions();
			if (extensions != null && ((int) (1 & extensions.Included)) == 1)
				return extensions.AuthorityKeyIdentifier.KeyIdentifier;
			else
				return YF.X();
		}
		
		/// <summary>
		/// Gathers names from the distribution points extension, gated by the 4096 bit. Only DNS,
		/// URI and IP address names are read, and empty ones are skipped, so a point with only
		/// other name types adds nothing. Each kept name is followed by listDelimiter: URIs a and b
		/// with "\r\n" build "a\r\nb\r\n" before the trim at the end.
		/// </summary>
		public string GetCRLDistributionPoints()
		{
			CertificateEntity self = this;
			SBX509Ext.TElCertificateExtensions extensions = self.GetExtensions();
			string result = "";
			if (extensions != null && ((int) (4096 & extensions.Included)) == 4096)
			{
				// The do-while equals a loop over 0..Count-1. With 3 points, pointsEnd is 2 and
				// then 3 after the increment, so indices 0, 1 and 2 are visited; with 0 points,
				// pointsEnd is -1 and the loop is skipped.
				int pointsEnd = extensions.CRLDistributionPoints.Count - 1;
				int pointIndex = 0;
				if (pointIndex <= pointsEnd)
				{
					pointsEnd += 1;
					do
					{
						SBX509Ext.TElDistributionPoint point = extensions.CRLDistributionPoints[pointIndex];
						int namesEnd = point.Name.Count - 1;
						int nameIndex = 0;
						if (nameIndex <= namesEnd)
						{
							namesEnd += 1;
							do
							{
								SBX509Ext.TElGeneralName name = point.Name[nameIndex];
								string location;
								switch (name.NameType)
								{
									case SBX509Ext.TSBGeneralName.gnDNSName:
										location = name.DNSName;
										break;
									case SBX509Ext.TSBGeneralName.gnUniformResourceIdentifier:
										location = name.UniformResourceIdentifier;
										break;
									case SBX509Ext.TSBGeneralName.gnIPAddress:
										location = name.IpAddress;
										break;
									default:
										location = "";
										break;
								}
								string locationCopy = location;
								int locationLength;
								if (location != null)
									locationLength = locationCopy.Length;
								else
									locationLength = 0;
								if (locationLength > 0)
									result += location + this.listDelimiter;
								nameIndex += 1;
							}
							while (nameIndex != namesEnd);
						}
						pointIndex++;
					}
					while (pointIndex != pointsEnd);
				}
				string resultCopy = result;
				int resultLength;
				if (result != null)
					resultLength = resultCopy.Length;
				else
					resultLength = 0;
				// The trim runs only on a non-empty result and calls StringSubstring from index 0
				// with the length minus one.
				if (resultLength > 0)
				{
					string source = result;
					int start = 0;
					string lengthSource = result;
					int length;
					if (result != null)
						length = lengthSource.Length;
					else
						length = 0;
					result = SBStrUtils.__Global.StringSubstring(source, start, length - 1);
				}
			}
			return result;
		}
		
		/// <summary>
		/// A null or empty value turns the extension off by clearing the 4096 bit (-4097 is its
		/// complement) without emptying the point list. Otherwise the items YF.A returns for value
		/// and listDelimiter become the new list: its count is resized to match, and each point is
		/// rebuilt with exactly one name stored as a URI. A DNS or IP name read by the getter
		/// therefore comes back as a URI after a round trip.
		/// </summary>
		public void SetCRLDistributionPoints(string value)
		{
			CertificateEntity self = this;
			SBX509Ext.TElCertificateExtensions extensions = self.GetExtensions();
			if (extensions != null)
			{
				string valueCopy = value;
				int valueLength;
				if (value != null)
					valueLength = valueCopy.Length;
				else
					valueLength = 0;
				if (valueLength == 0)
					extensions.Included = (extensions.Included & -4097);
				else
				{
					string[] items = YF.A(value, this.listDelimiter, true);
					string[] itemsCopy = items;
					int itemCount;
					if (items != null)
						itemCount = itemsCopy.Length;
					else
						itemCount = 0;
					if (itemCount > 0)
					{
						extensions.Included = ((int) (extensions.Included | 4096));
						SBX509Ext.TElCRLDistributionPointsExtension points = extensions.CRLDistributionPoints;
						string[] countSource = items;
						int newCount;
						if (items != null)
							newCount = countSource.Length;
						else
							newCount = 0;
						points.Count = newCount;
						string[] boundSource = items;
						int boundCount;
						if (items != null)
							boundCount = boundSource.Length;
						else
							boundCount = 0;
						int lastIndex = boundCount - 1;
						int index = 0;
						if (index <= lastIndex)
						{
							lastIndex += 1;
							do
							{
								SBX509Ext.TElDistributionPoint point = extensions.CRLDistributionPoints[index];
								point.Included = 1;
								point.Name.Clear();
								point.Name.Add();
								point.Name[0].NameType = SBX509Ext.TSBGeneralName.gnUniformResourceIdentifier;
								point.Name[0].UniformResourceIdentifier = items[index];
								index += 1;
							}
							while (index != lastIndex);
						}
					}
					else
						extensions.Included = (extensions.Included & -4097);
				}
			}
		}
		
		/// <summary>
		/// Returns the cached parameter if it is set, otherwise derives it from the current mode's
		/// key material. Only elliptic-curve keys give a value: the curve name from hhS.Ad first,
		/// or the curve OID as text from OIDToStr if that name is empty. For other key types the
		/// cache stays empty and is recomputed on the next call.
		/// </summary>
		public string GetPublicKeyParam()
		{
			string current = publicKeyParam;
			int currentLength;
			if (current != null)
				currentLength = current.Length;
			else
				currentLength = 0;
			if (currentLength == 0)
			{
				SBPublicKeyCrypto.TElPublicKeyMaterial keyMaterial;
				if (mode == 1)
					keyMaterial = this.x509Certificate.KeyMaterial;
				else
					if (mode == 2)
					keyMaterial = request.KeyMaterial;
				else
					keyMaterial = null;
				if (keyMaterial is SBPublicKeyCrypto.TElECKeyMaterial)
				{
					publicKeyParam = hhS.Ad((keyMaterial as SBPublicKeyCrypto.TElECKeyMaterial).Curve);
					string curveName = publicKeyParam;
					int curveNameLength;
					if (curveName != null)
						curveNameLength = curveName.Length;
					else
						curveNameLength = 0;
					if (curveNameLength == 0)
						publicKeyParam = SBStrUtils.__Global.OIDToStr((keyMaterial as SBPublicKeyCrypto.TElECKeyMaterial).CurveOID);
				}
			}
			return publicKeyParam;
		}
		
		public void SetPublicKeyParam(string value)
		{
			publicKeyParam = value;
		}
		
		/// <summary>
		/// SHA-1 hash of the certificate, converted to a byte array and then to text with
		/// BinaryToString. Any mode other than 1 gives an empty string.
		/// </summary>
		public string GetFingerprint()
		{
			if (mode == 1)
				return SBBufferUtils.__Global.BinaryToString(SBBufferUtils.__Global.DigestToByteArray160(this.x509Certificate.GetHashSHA1()));
			else
				return "";
		}

		/// <summary>
		/// Same as GetFingerprint but over the certificate's key hash.
		/// </summary>
		public string GetKeyFingerprint()
		{
			if (mode == 1)
				return SBBufferUtils.__Global.BinaryToString(SBBufferUtils.__Global.DigestToByteArray160(this.x509Certificate.GetKeyHashSHA1()));
			else
				return "";
		}

		public string GetAuxInfo()
		{
			return "";
		}

		/// <summary>
		/// Certificate mode prefers the hash derived from the signature algorithm and uses the
		/// preferred hash only when that algorithm is 65535 or 32767. Request mode reverses this: a
		/// stored preferredHashAlgorithm wins unless it is 65535 or 32767, such as the initial
		/// 32767, and then the request's signature algorithm decides. Other modes pass 32767 to
		/// hhS.AR.
		/// </summary>
		public string GetHashAlgorithm()
		{
			int hashAlgorithm;
			if (mode == 1)
				if (this.x509Certificate.SignatureAlgorithm != 65535 && this.x509Certificate.SignatureAlgorithm != 32767)
					hashAlgorithm = SBConstants.__Global.GetHashAlgorithmBySigAlgorithm(this.x509Certificate.SignatureAlgorithm);
				else
					hashAlgorithm = this.x509Certificate.PreferredHashAlgorithm;
			else if (mode == 2)
				if (preferredHashAlgorithm != 65535 && preferredHashAlgorithm != 32767)
					hashAlgorithm = preferredHashAlgorithm;
				else
					hashAlgorithm = SBConstants.__Global.GetHashAlgorithmBySigAlgorithm(request.SignatureAlgorithm);
			else
				hashAlgorithm = 32767;
			return hhS.AR(hashAlgorithm);
		}
		
		/// <summary>
		/// Stores the value from hhS.AI on the certificate in mode 1 and in preferredHashAlgorithm
		/// in mode 2; other modes ignore it.
		/// </summary>
		public void SetHashAlgorithm(string value)
		{
			if (mode == 1)
				this.x509Certificate.PreferredHashAlgorithm = hhS.AI(value);
			else
				if (mode == 2)
				preferredHashAlgorithm = hhS.AI(value);
		}
		
		/// <summary>
		/// In request mode the request subject is returned as the issuer, and GetIssuerDN does the
		/// same through GetSubjectDN.
		/// </summary>
		public string GetIssuer()
		{
			if (mode == 1)
				return hhS.A(this.x509Certificate.IssuerRDN);
			else
				if (mode == 2)
				return hhS.A(request.Subject);
			else
				return "";
		}
		
		public string GetIssuerDN()
		{
			CertificateEntity self = this;
			if (mode == 1)
				return this.x509Certificate.IssuerRDN.SaveToDNString();
			else
				if (mode == 2)
				return self.GetSubjectDN();
			else
				return "";
		}
		
		/// <summary>
		/// Only certificate mode has an issuer name to write, so in any other mode the value is
		/// ignored.
		/// </summary>
		public void SetIssuerDN(string value)
		{
			if (mode == 1)
				this.x509Certificate.IssuerRDN.LoadFromDNString(value, true);
		}
		
		/// <summary>
		/// Recomputes when the cache is empty or equals the text hhS.AB gives for 65535, reading
		/// the algorithm from the current mode's object. In mode 0 the cache is returned unchanged.
		/// </summary>
		public string GetPublicKeyAlgorithm()
		{
			string current = publicKeyAlgorithm;
			int currentLength;
			if (current != null)
				currentLength = current.Length;
			else
				currentLength = 0;
			if (currentLength == 0 || SBStrUtils.__Global.StringEquals(publicKeyAlgorithm, hhS.AB(65535)))
			{
				if (mode == 1)
					publicKeyAlgorithm = hhS.AB(this.x509Certificate.PublicKeyAlgorithm);
				else
					if (mode == 2)
					publicKeyAlgorithm = hhS.AB(request.PublicKeyAlgorithm);
				return publicKeyAlgorithm;
			}
			else
				return publicKeyAlgorithm;
		}
		
		public void SetPublicKeyAlgorithm(string value)
		{
			publicKeyAlgorithm = value;
		}
		
		public int GetPublicKeySize()
		{
			if (mode == 1)
				return this.x509Certificate.GetPublicKeySize();
			else
				if (mode == 2)
				return request.PublicKeySize;
			else
				return 0;
		}
		
		/// <summary>
		/// Key usage is read and written through hhS.Y on the extension set, and the setter also
		/// marks the extension critical on every call.
		/// </summary>
		public int GetKeyUsage()
		{
			CertificateEntity self = this;
			SBX509Ext.TElCertificateExtensions extensions = self.GetExtensions();
			if (extensions != null)
				return hhS.Y(extensions);
			else
				return 0;
		}
		
		public void SetKeyUsage(int value)
		{
			CertificateEntity self = this;
			SBX509Ext.TElCertificateExtensions extensions = self.GetExtensions();
			if (extensions != null)
			{
				hhS.Y(value, extensions);
				extensions.KeyUsage.Critical = true;
			}
		}
		
		/// <summary>
		/// Certificate mode checks only a self-signed certificate, using Validate; any other
		/// certificate returns true without a check. Request mode checks the signature only when
		/// key material exists, and every other case returns false.
		/// </summary>
		public bool GetSignatureValid()
		{
			if (mode == 1)
				if (this.x509Certificate.SelfSigned)
					return this.x509Certificate.Validate();
				else
					return true;
			else
				if (mode == 2 && request.KeyMaterial != null)
				return request.ValidateSignature();
			else
				return false;
		}
		
		/// <summary>
		/// Certificate mode asks the certificate. Request mode needs key material to report its
		/// Valid flag, and everything else is false.
		/// </summary>
		public bool GetKeyValid()
		{
			if (mode == 1)
				return this.x509Certificate.IsKeyValid();
			else
				if (mode == 2 && request.KeyMaterial != null)
				return request.KeyMaterial.Valid;
			else
				return false;
		}
		
		/// <summary>
		/// Works like GetCRLDistributionPoints but over authority information access, gated by the
		/// 8192 bit. Only entries whose access method matches the OCSP access-method OID are read,
		/// and their locations are joined and trimmed the same way.
		/// </summary>
		public string GetOcspLocations()
		{
			CertificateEntity self = this;
			SBX509Ext.TElCertificateExtensions extensions = self.GetExtensions();
			string result = "";
			if (extensions != null && ((int) (8192 & extensions.Included)) == 8192)
			{
				int accessEnd = extensions.AuthorityInformationAccess.Count - 1;
				int accessIndex = 0;
				if (accessIndex <= accessEnd)
				{
					accessEnd += 1;
					do
					{
						if (SBBufferUtils.__Global.CompareContent(extensions.AuthorityInformationAccess[accessIndex].AccessMethod, SBConstants.__Global.SB_OID_ACCESS_METHOD_OCSP))
						{
							SBX509Ext.TElAccessDescription description = extensions.AuthorityInformationAccess[accessIndex];
							string location;
							if (description.AccessLocation.NameType == SBX509Ext.TSBGeneralName.gnDNSName)
								location = description.AccessLocation.DNSName;
							else
								if (description.AccessLocation.NameType == SBX509Ext.TSBGeneralName.gnUniformResourceIdentifier)
								location = description.AccessLocation.UniformResourceIdentifier;
							else
								if (description.AccessLocation.NameType == SBX509Ext.TSBGeneralName.gnIPAddress)
								location = description.AccessLocation.IpAddress;
							else
								location = "";
							string locationCopy = location;
							int locationLength;
							if (location != null)
								locationLength = locationCopy.Length;
							else
								locationLength = 0;
							if (locationLength > 0)
								result += location + this.listDelimiter;
						}
						accessIndex++;
					}
					while (accessIndex != accessEnd);
				}
				string resultCopy = result;
				int resultLength;
				if (result != null)
					resultLength = resultCopy.Length;
				else
					resultLength = 0;
				if (resultLength > 0)
				{
					string source = result;
					int start = 0;
					string lengthSource = result;
					int length;
					if (result != null)
						length = lengthSource.Length;
					else
						length = 0;
					result = SBStrUtils.__Global.StringSubstring(source, start, length - 1);
				}
			}
			return result;
		}
		
		/// <summary>
		/// Clears the 8192 bit for an empty value. Otherwise the whole access list is resized to
		/// the item count, and every entry is overwritten with the OCSP method and a URI, so
		/// entries with other methods are lost. For example, one non-OCSP entry and one OCSP entry,
		/// set to "u", leave a single OCSP entry for u.
		/// </summary>
		public void SetOcspLocations(string value)
		{
			CertificateEntity self = this;
			SBX509Ext.TElCertificateExtensions extensions = self.GetExtensions();
			if (extensions != null)
			{
				string valueCopy = value;
				int valueLength;
				if (value != null)
					valueLength = valueCopy.Length;
				else
					valueLength = 0;
				if (valueLength == 0)
					extensions.Included = (extensions.Included & -8193);
				else
				{
					string[] items = YF.A(value, this.listDelimiter, true);
					string[] itemsCopy = items;
					int itemCount;
					if (items != null)
						itemCount = itemsCopy.Length;
					else
						itemCount = 0;
					if (itemCount > 0)
					{
						extensions.Included = ((int) (extensions.Included | 8192));
						SBX509Ext.TElAuthorityInformationAccessExtension access = extensions.AuthorityInformationAccess;
						string[] countSource = items;
						int newCount;
						if (items != null)
							newCount = countSource.Length;
						else
							newCount = 0;
						access.Count = newCount;
						string[] boundSource = items;
						int boundCount;
						if (items != null)
							boundCount = boundSource.Length;
						else
							boundCount = 0;
						int lastIndex = boundCount - 1;
						int index = 0;
						if (index <= lastIndex)
						{
							lastIndex += 1;
							do
							{
								SBX509Ext.TElAccessDescription description = extensions.AuthorityInformationAccess[index];
								description.AccessMethod = (byte[]) SBConstants.__Global.SB_OID_ACCESS_METHOD_OCSP;
								description.AccessLocation.NameType = SBX509Ext.TSBGeneralName.gnUniformResourceIdentifier;
								description.AccessLocation.UniformResourceIdentifier = items[index];
								index += 1;
							}
							while (index != lastIndex);
						}
					}
					else
						extensions.Included = (extensions.Included & -8193);
				}
			}
		}
		
		/// <summary>
		/// StorageType is 0 for this class.
		/// </summary>
		public int GetStorageType()
		{
			return 0;
		}
		
		/// <summary>
		/// Reads the certificate's Source through hhS.Ac whenever the certificate object exists,
		/// whatever the mode.
		/// </summary>
		public int GetSource()
		{
			if (this.x509Certificate != null)
				return hhS.Ac(this.x509Certificate.Source);
			else
				return 0;
		}
		
		/// <summary>
		/// Converts each policy identifier to text with OIDToStr and joins them with listDelimiter,
		/// gated by the 16 bit. The trailing delimiter is trimmed the same way as in the other list
		/// getters.
		/// </summary>
		public string GetPolicyIDs()
		{
			CertificateEntity self = this;
			SBX509Ext.TElCertificateExtensions extensions = self.GetExtensions();
			int policiesEnd, policyIndex;
			string result = default(string);
			if (extensions != null && ((int) (16 & extensions.Included)) == 16)
			{
				policiesEnd = extensions.CertificatePolicies.Count - 1;
				policyIndex = 0;
				if (policyIndex <= policiesEnd)
				{
					policiesEnd += 1;
					do
					{
						result += SBStrUtils.__Global.OIDToStr(extensions.CertificatePolicies[policyIndex].PolicyIdentifier) + this.listDelimiter;
						policyIndex++;
					}
					while (policyIndex != policiesEnd);
				}
				string resultCopy = result;
				int resultLength;
				if (result != null)
					resultLength = resultCopy.Length;
				else
					resultLength = 0;
				if (resultLength > 0)
				{
					string source = result;
					int start = 0;
					string lengthSource = result;
					int length;
					if (result != null)
						length = lengthSource.Length;
						else
						length = 0;
					result = SBStrUtils.__Global.StringSubstring(source, start, length - 1);
				}
			}
			else
				result = "";
			return result;
		}
		
		/// <summary>
		/// An empty value clears the 16 bit. Otherwise the policy list is resized to the item count
		/// and each item is converted back with StrToOID, setting only the identifier of each
		/// policy.
		/// </summary>
		public void SetPolicyIDs(string value)
		{
			CertificateEntity self = this;
			SBX509Ext.TElCertificateExtensions extensions = self.GetExtensions();
			if (extensions != null)
			{
				string valueCopy = value;
				int valueLength;
				if (value != null)
					valueLength = valueCopy.Length;
				else
					valueLength = 0;
				if (valueLength == 0)
					extensions.Included = (extensions.Included & -17);
				else
				{
					string[] items = YF.A(value, this.listDelimiter, true);
					string[] itemsCopy = items;
					int itemCount;
					if (items != null)
						itemCount = itemsCopy.Length;
					else
						itemCount = 0;
					if (itemCount > 0)
					{
						extensions.Included = ((int) (extensions.Included | 16));
						SBX509Ext.TElCertificatePoliciesExtension policies = extensions.CertificatePolicies;
						string[] countSource = items;
						int newCount;
						if (items != null)
							newCount = countSource.Length;
						else
							newCount = 0;
						policies.Count = newCount;
						string[] boundSource = items;
						int boundCount;
						if (items != null)
							boundCount = boundSource.Length;
						else
							boundCount = 0;
						int lastIndex = boundCount - 1;
						int index = 0;
						if (index <= lastIndex)
						{
							lastIndex += 1;
							do
							{
								extensions.CertificatePolicies[index].PolicyIdentifier = SBStrUtils.__Global.StrToOID(items[index]);
								index += 1;
							}
							while (index != lastIndex);
						}
					}
					else
						extensions.Included = (extensions.Included & -17);
				}
			}
		}
		
		/// <summary>
		/// Mode 1 saves the certificate key with an empty string and 1 as arguments, mode 2 uses
		/// the request's own key export, and other modes return YF.X().
		/// </summary>
		public byte[] GetPrivateKeyBytes()
		{
			if (mode == 1)
				return this.x509Certificate.SaveKeyToBuffer("", 1);
			else
				if (mode == 2)
				return request.SaveKeyToBuffer();
			else
				return YF.X();
		}
		
		public byte[] GetPublicKeyBytes()
		{
			if (mode == 1)
				return this.x509Certificate.GetPublicKeyBlob();
			else
				if (mode == 2)
				return request.PublicKeyBlob;
			else
				return YF.X();
		}
		
		/// <summary>
		/// In request mode the key material's SecretKey flag decides whether a private key is
		/// reported.
		/// </summary>
		public bool GetPrivateKeyExists()
		{
			if (mode == 1)
				return this.x509Certificate.PrivateKeyExists;
			else
				if (mode == 2 && request.KeyMaterial != null)
				return request.KeyMaterial.SecretKey;
			else
				return false;
		}
		
		/// <summary>
		/// Request mode reports Exportable only when the key material holds a secret key.
		/// </summary>
		public bool GetPrivateKeyExtractable()
		{
			if (mode == 1)
				return this.x509Certificate.PrivateKeyExtractable;
			else
				if (mode == 2 && request.KeyMaterial != null && request.KeyMaterial.SecretKey)
				return request.KeyMaterial.Exportable;
			else
				return false;
		}
		
		/// <summary>
		/// Any mode other than 1 counts as self-signed, including mode 0.
		/// </summary>
		public bool GetSelfSigned()
		{
			if (mode == 1)
				return this.x509Certificate.SelfSigned;
			else
				return true;
		}
		
		/// <summary>
		/// Request and empty modes keep their serial number in the field. Switching mode does not
		/// move the value between the field and the certificate.
		/// </summary>
		public byte[] GetSerialNumber()
		{
			if (mode == 1)
				return this.x509Certificate.SerialNumber;
			else
				return serialNumber;
		}
		
		/// <summary>
		/// The value passes through Yz.d before it is stored in either place.
		/// </summary>
		public void SetSerialNumber(byte[] value)
		{
			if (mode == 1)
				this.x509Certificate.SerialNumber = Yz.d(value);
			else
				serialNumber = Yz.d(value);
		}
		
		public string GetSignatureAlgorithm()
		{
			if (mode == 1)
				return hhS.AB(this.x509Certificate.SignatureAlgorithm);
			else
				if (mode == 2)
				return hhS.AB(request.SignatureAlgorithm);
			else
				return "";
		}
		
		public string GetSubject()
		{
			if (mode == 1)
				return hhS.A(this.x509Certificate.SubjectRDN);
			else
				if (mode == 2)
				return hhS.A(request.Subject);
			else
				return "";
		}
		
		public string GetSubjectDN()
		{
			if (mode == 1)
				return this.x509Certificate.SubjectRDN.SaveToDNString();
			else
				if (mode == 2)
				return request.Subject.SaveToDNString();
			else
				return "";
		}
		
		public void SetSubjectDN(string value)
		{
			if (mode == 1)
				this.x509Certificate.SubjectRDN.LoadFromDNString(value, true);
			else
				if (mode == 2)
				request.Subject.LoadFromDNString(value, true);
		}
		
		public byte[] GetSubjectKeyID()
		{
			CertificateEntity self = this;
			SBX509Ext.TElCertificateExtensions extensions = self.GetExtensions();
			if (extensions != null && ((int) (2 & extensions.Included)) == 2)
				return extensions.SubjectKeyIdentifier.KeyIdentifier;
			else
				return YF.X();
		}
		
		public void SetSubjectKeyID(byte[] value)
		{
			CertificateEntity self = this;
			SBX509Ext.TElCertificateExtensions extensions = self.GetExtensions();
			if (extensions != null)
			{
				byte[] valueCopy = value;
				int valueLength;
				if (value != null)
					valueLength = valueCopy.Length;
				else
					valueLength = 0;
				if (valueLength == 0)
					extensions.Included = (extensions.Included & -3);
				else
				{
					extensions.Included = ((int) (extensions.Included | 2));
					extensions.SubjectKeyIdentifier.KeyIdentifier = Yz.d(value);
				}
			}
		}
		
		/// <summary>
		/// Validity dates follow the same split as the serial number: mode 1 uses x509Certificate
		/// and other modes use the validFrom and validTo fields. Values go through YF.X on read and
		/// YF.g on write.
		/// </summary>
		public string GetValidFrom()
		{
			if (mode == 1)
				return YF.X(this.x509Certificate.ValidFrom);
			else
				return YF.X(validFrom);
		}
		
		public void SetValidFrom(string value)
		{
			if (mode == 1)
				this.x509Certificate.ValidFrom = YF.g(value);
			else
				validFrom = YF.g(value);
		}
		
		public string GetValidTo()
		{
			if (mode == 1)
				return YF.X(this.x509Certificate.ValidTo);
			else
				return YF.X(validTo);
		}
		
		public void SetValidTo(string value)
		{
			if (mode == 1)
				this.x509Certificate.ValidTo = YF.g(value);
			else
				validTo = YF.g(value);
		}
		
		/// <summary>
		/// No-check is only the 16777216 bit (1 &lt;&lt; 24) in Included. Both getter and setter
		/// touch only that bit, and -16777217 is its complement.
		/// </summary>
		public bool GetOcspNoCheck()
		{
			CertificateEntity self = this;
			SBX509Ext.TElCertificateExtensions extensions = self.GetExtensions();
			if (extensions != null)
				return ((int) (16777216 & extensions.Included)) == 16777216;
			else
				return false;
		}
		
		public void SetOcspNoCheck(bool value)
		{
			CertificateEntity self = this;
			SBX509Ext.TElCertificateExtensions extensions = self.GetExtensions();
			if (extensions != null)
				if (value)
					extensions.Included = ((int) (extensions.Included | 16777216));
				else
					extensions.Included = (extensions.Included & -16777217);
		}
		
		/// <summary>
		/// Joins the text hhS.Ak gives for each alternative name, with listDelimiter only between
		/// items, so unlike the other list getters there is nothing to trim. With the 64 bit clear
		/// or no names the result is empty.
		/// </summary>
		public string GetSubjectAlternativeName()
		{
			CertificateEntity self = this;
			SBX509Ext.TElCertificateExtensions extensions = self.GetExtensions();
			string result;
			if (extensions != null && ((int) (64 & extensions.Included)) == 64)
				if (extensions.SubjectAlternativeName.Content.Count > 0)
				{
					result = hhS.Ak(extensions.SubjectAlternativeName.Content[0]);
					int namesEnd = extensions.SubjectAlternativeName.Content.Count - 1;
					int nameIndex = 1;
					if (nameIndex <= namesEnd)
					{
						namesEnd += 1;
						do
						{
							result = result + this.listDelimiter + hhS.Ak(extensions.SubjectAlternativeName.Content[nameIndex]);
							nameIndex++;
						}
						while (nameIndex != namesEnd);
					}
				}
				else
					result = "";
			else
				result = "";
			return result;
		}
		
		/// <summary>
		/// An empty value clears the 64 bit. Otherwise the name list is cleared, and for each item
		/// one entry is added and filled by hhS.e. If filling throws, the 64 bit is cleared and
		/// YF.A is called with code 1048577; names added before that stay in the list.
		/// </summary>
		public void SetSubjectAlternativeName(string value)
		{
			CertificateEntity self = this;
			SBX509Ext.TElCertificateExtensions extensions = self.GetExtensions();
			if (extensions != null)
			{
				string valueCopy = value;
				int valueLength;
				if (value != null)
					valueLength = valueCopy.Length;
				else
					valueLength = 0;
				if (valueLength == 0)
					extensions.Included = (extensions.Included & -65);
				else
				{
					string[] items = YF.A(value, this.listDelimiter, true);
					string[] itemsCopy = items;
					int itemCount;
					if (items != null)
						itemCount = itemsCopy.Length;
					else
						itemCount = 0;
					if (itemCount > 0)
					{
						extensions.Included = ((int) (extensions.Included | 64));
						extensions.SubjectAlternativeName.Content.Clear();
						string[] boundSource = items;
						int boundCount;
						if (items != null)
							boundCount = boundSource.Length;
						else
							boundCount = 0;
						int lastIndex = boundCount - 1;
						int index = 0;
						if (index <= lastIndex)
						{
							lastIndex += 1;
							do
							{
								int nameIndex = extensions.SubjectAlternativeName.Content.Add();
								try
								{
									hhS.e(extensions.SubjectAlternativeName.Content[nameIndex], items[index]);
								}
								catch (System.Exception)
								{
									extensions.Included = (extensions.Included & -65);
									YF.A(1048577, "Invalid extension value");
								}
								index += 1;
							}
							while (index != lastIndex);
						}
					}
					else
						extensions.Included = (extensions.Included & -65);
				}
			}
		}
		
		/// <summary>
		/// Maps the qualified statements extension to 1 for compliance with SSCD, 2 for compliance
		/// alone and 0 otherwise. A 0 is then raised to 2 when the trusted-list lookup marked the
		/// certificate qualified. SSCD set without compliance therefore reads 0.
		/// </summary>
		public int GetQualifiedStatements()
		{
			CertificateEntity self = this;
			SBX509Ext.TElCertificateExtensions extensions = self.GetExtensions();
			int result;
			if (extensions != null && ((int) (33554432 & extensions.Included)) == 33554432)
				if (extensions.QualifiedStatements.EuQcCompliance)
					if (extensions.QualifiedStatements.EuQcSSCD)
						result = 1;
					else
						result = 2;
				else
					result = 0;
			else
				result = 0;
			if (result == 0 && qualifiedByTrustedList)
				result = 2;
			return result;
		}
		
		/// <summary>
		/// Handles only 0, 1 and 2: 0 clears the 33554432 bit (1 &lt;&lt; 25), while 1 and 2 set it
		/// with compliance on and SSCD on or off. Any other value falls out of the switch to YF.A
		/// with code 1048580, with Included unchanged. The trusted-list flag isn't touched, so
		/// reading back can give 2 after writing 0.
		/// </summary>
		public void SetQualifiedStatements(int value)
		{
			CertificateEntity self = this;
			SBX509Ext.TElCertificateExtensions extensions = self.GetExtensions();
			if (extensions != null)
			{
				switch (value)
				{
					case 0:
						extensions.Included = (extensions.Included & -33554433);
						return;
					case 1:
						extensions.Included = ((int) (extensions.Included | 33554432));
						extensions.QualifiedStatements.EuQcCompliance = true;
						extensions.QualifiedStatements.EuQcSSCD = true;
						return;
					case 2:
						extensions.Included = ((int) (extensions.Included | 33554432));
						extensions.QualifiedStatements.EuQcCompliance = true;
						extensions.QualifiedStatements.EuQcSSCD = false;
						return;
				}
				YF.A(1048580, "Unsupported qualified statements");
			}
		}
		
		public bool GetQualified()
		{
			return qualifiedByTrustedList;
		}
		
		public string GetQualifiedInfo()
		{
			return qualifiedInfo;
		}
		
		/// <summary>
		/// Starts a blank certificate in mode 1 whose validity runs from the current UTC time to
		/// exactly one year later through DateTimeAddYears. The request and the mode-2 fields get
		/// their empty defaults.
		/// </summary>
		public CertificateEntity()
		{
			this.x509Certificate = new SBX509Ex.TElX509CertificateEx((SBBaseClasses.TSBComponentBase) null);
			this.x509Certificate.ValidFrom = SBDateUtils.__Global.DateTimeUtcNow();
			this.x509Certificate.ValidTo = SBDateUtils.__Global.DateTimeAddYears(this.x509Certificate.ValidFrom, 1);
			request = new SBPKCS10.TElCertificateRequest((SBBaseClasses.TSBComponentBase) null);
			preferredHashAlgorithm = 32767;
			serialNumber = YF.X();
			validFrom = YF.g();
			validTo = YF.g();
			publicKeyParam = "";
			publicKeyAlgorithm = "";
			this.listDelimiter = "\r\n";
			qualifiedByTrustedList = false;
			qualifiedInfo = "";
			mode = 1;
		}
		[Yw("", true)]
		public CertificateEntity(string fileName)
		{
			// Mode starts at 0 so the loader can set it to match what it finds. listDelimiter
			// starts as "\r\n" from its field initialiser until set_ListDelimiter is called.
			mode = 0;
			this.x509Certificate = new SBX509Ex.TElX509CertificateEx((SBBaseClasses.TSBComponentBase) null);
			request = new SBPKCS10.TElCertificateRequest((SBBaseClasses.TSBComponentBase) null);
			publicKeyParam = "";
			publicKeyAlgorithm = "";
			preferredHashAlgorithm = 32767;
			serialNumber = YF.X();
			validFrom = YF.g();
			validTo = YF.g();
			qualifiedByTrustedList = false;
			qualifiedInfo = "";
			hhq.A(this, fileName, "");
		}
		/// <summary>
		/// Same setup as the single-file constructor, passing the password on to hhq.A.
		/// </summary>
		[Yw("", true)]
		public CertificateEntity(string fileName, string password)
		{
			mode = 0;
			this.x509Certificate = new SBX509Ex.TElX509CertificateEx((SBBaseClasses.TSBComponentBase) null);
			request = new SBPKCS10.TElCertificateRequest((SBBaseClasses.TSBComponentBase) null);
			publicKeyParam = "";
			publicKeyAlgorithm = "";
			preferredHashAlgorithm = 32767;
			serialNumber = YF.X();
			validFrom = YF.g();
			validTo = YF.g();
			qualifiedByTrustedList = false;
			qualifiedInfo = "";
			hhq.A(this, fileName, password);
		}
		/// <summary>
		/// Stream versions of the loading constructors hand off to hhq.Q, with an empty password
		/// here and the given one in the next overload.
		/// </summary>
		[Yw("", true)]
		public CertificateEntity(System.IO.Stream stream)
		{
			mode = 0;
			this.x509Certificate = new SBX509Ex.TElX509CertificateEx((SBBaseClasses.TSBComponentBase) null);
			request = new SBPKCS10.TElCertificateRequest((SBBaseClasses.TSBComponentBase) null);
			publicKeyParam = "";
			publicKeyAlgorithm = "";
			preferredHashAlgorithm = 32767;
			serialNumber = YF.X();
			validFrom = YF.g();
			validTo = YF.g();
			qualifiedByTrustedList = false;
			qualifiedInfo = "";
			hhq.Q(this, stream, "");
		}
		[Yw("", true)]
		public CertificateEntity(System.IO.Stream stream, string password)
		{
			mode = 0;
			this.x509Certificate = new SBX509Ex.TElX509CertificateEx((SBBaseClasses.TSBComponentBase) null);
			request = new SBPKCS10.TElCertificateRequest((SBBaseClasses.TSBComponentBase) null);
			publicKeyParam = "";
			publicKeyAlgorithm = "";
			preferredHashAlgorithm = 32767;
			serialNumber = YF.X();
			validFrom = YF.g();
			validTo = YF.g();
			qualifiedByTrustedList = false;
			qualifiedInfo = "";
			hhq.Q(this, stream, password);
		}
		/// <summary>
		/// Byte-range versions hand the offset and count to hhq.C, with an empty password here and
		/// the given one in the next overload.
		/// </summary>
		[Yw("", true)]
		public CertificateEntity(byte[] data, int offset, int count)
		{
			mode = 0;
			this.x509Certificate = new SBX509Ex.TElX509CertificateEx((SBBaseClasses.TSBComponentBase) null);
			request = new SBPKCS10.TElCertificateRequest((SBBaseClasses.TSBComponentBase) null);
			publicKeyParam = "";
			publicKeyAlgorithm = "";
			preferredHashAlgorithm = 32767;
			serialNumber = YF.X();
			validFrom = YF.g();
			validTo = YF.g();
			qualifiedByTrustedList = false;
			qualifiedInfo = "";
			hhq.C(this, data, offset, count, "");
		}
		[Yw("", true)]
		public CertificateEntity(byte[] data, int offset, int count, string password)
		{
			mode = 0;
			this.x509Certificate = new SBX509Ex.TElX509CertificateEx((SBBaseClasses.TSBComponentBase) null);
			request = new SBPKCS10.TElCertificateRequest((SBBaseClasses.TSBComponentBase) null);
			publicKeyParam = "";
			publicKeyAlgorithm = "";
			preferredHashAlgorithm = 32767;
			serialNumber = YF.X();
			validFrom = YF.g();
			validTo = YF.g();
			qualifiedByTrustedList = false;
			qualifiedInfo = "";
			hhq.C(this, data, offset, count, password);
		}
		/// <summary>
		/// Loads the certificate and key from separate byte ranges straight into x509Certificate
		/// through hhq.f, and sets mode 1 only after that call returns. Before then, mode holds the
		/// field's default 0.
		/// </summary>
		[Yw("", true)]
		public CertificateEntity(byte[] certData, int certOffset, int certCount, byte[] keyData, int keyOffset, int keyCount, string password)
		{
			this.x509Certificate = new SBX509Ex.TElX509CertificateEx((SBBaseClasses.TSBComponentBase) null);
			request = new SBPKCS10.TElCertificateRequest((SBBaseClasses.TSBComponentBase) null);
			publicKeyParam = "";
			publicKeyAlgorithm = "";
			preferredHashAlgorithm = 32767;
			serialNumber = YF.X();
			validFrom = YF.g();
			validTo = YF.g();
			qualifiedByTrustedList = false;
			qualifiedInfo = "";
			hhq.f(this.x509Certificate, certData, certOffset, certCount, keyData, keyOffset, keyCount, password);
			mode = 1;
		}
		/// <summary>
		/// Same pattern for separate certificate and key files, setting mode 1 after hhq.f returns.
		/// </summary>
		[Yw("", true)]
		public CertificateEntity(string certFile, string keyFile, string password)
		{
			mode = 0;
			this.x509Certificate = new SBX509Ex.TElX509CertificateEx((SBBaseClasses.TSBComponentBase) null);
			request = new SBPKCS10.TElCertificateRequest((SBBaseClasses.TSBComponentBase) null);
			publicKeyParam = "";
			publicKeyAlgorithm = "";
			preferredHashAlgorithm = 32767;
			serialNumber = YF.X();
			validFrom = YF.g();
			validTo = YF.g();
			qualifiedByTrustedList = false;
			qualifiedInfo = "";
			hhq.f(this.x509Certificate, certFile, keyFile, password);
			mode = 1;
		}
		/// <summary>
		/// Same pattern for separate certificate and key streams, through hhq.A.
		/// </summary>
		[Yw("", true)]
		public CertificateEntity(System.IO.Stream certStream, System.IO.Stream keyStream, string password)
		{
			mode = 0;
			this.x509Certificate = new SBX509Ex.TElX509CertificateEx((SBBaseClasses.TSBComponentBase) null);
			request = new SBPKCS10.TElCertificateRequest((SBBaseClasses.TSBComponentBase) null);
			publicKeyParam = "";
			publicKeyAlgorithm = "";
			preferredHashAlgorithm = 32767;
			serialNumber = YF.X();
			validFrom = YF.g();
			validTo = YF.g();
			qualifiedByTrustedList = false;
			qualifiedInfo = "";
			hhq.A(this.x509Certificate, certStream, keyStream, password);
			mode = 1;
		}
		
		/// <summary>
		/// Teardown override: passes both backing objects through YF.Y by reference, stores what
		/// comes back, and calls the base Ft last.
		/// </summary>
		public override void Ft()
		{
			object oldCertificate;
			oldCertificate = this.x509Certificate;
			YF.Y(ref oldCertificate);
			this.x509Certificate = (SBX509Ex.TElX509CertificateEx) oldCertificate;
			object oldRequest;
			oldRequest = request;
			YF.Y(ref oldRequest);
			request = (SBPKCS10.TElCertificateRequest) oldRequest;
			base.Ft();
		}
		
		/// <summary>
		/// Copies another entity. A source that isn't a CertificateEntity reaches YF.i before the
		/// casts. For mode 1 or 2 the backing object is copied, the certificate without an explicit
		/// provider; for a mode 0 source the backing objects are not rebuilt and keep what this
		/// instance held. Afterwards serialNumber refers to the same array as the source's.
		/// </summary>
		public override void Rt(Yb source)
		{
			CertificateEntity self = this;
			if (!(source is CertificateEntity))
				YF.i();
			if ((source as CertificateEntity).mode == 1)
				self.AssignCertificateEx((source as CertificateEntity).get_CertificateEx(), false);
			else
				if ((source as CertificateEntity).mode == 2)
				self.AssignRequest((source as CertificateEntity).get_Request());
			// Mode is copied after the assign call, which had already set it to 1 or 2.
			mode = (source as CertificateEntity).mode;
			publicKeyParam = (source as CertificateEntity).publicKeyParam;
			publicKeyAlgorithm = (source as CertificateEntity).publicKeyAlgorithm;
			preferredHashAlgorithm = (source as CertificateEntity).preferredHashAlgorithm;
			serialNumber = (source as CertificateEntity).serialNumber;
			validFrom = (source as CertificateEntity).validFrom;
			validTo = (source as CertificateEntity).validTo;
			qualifiedByTrustedList = (source as CertificateEntity).qualifiedByTrustedList;
			qualifiedInfo = (source as CertificateEntity).qualifiedInfo;
		}
		
		/// <summary>
		/// Accepts only certificate-mode sources; any other mode reaches YF.i. It copies the
		/// certificate with explicitProvider true and then the same fields as Rt.
		/// </summary>
		public void AssignFrom(CertificateEntity source)
		{
			CertificateEntity self = this;
			if (source.mode != 1)
				YF.i();
			self.AssignCertificateEx(source.get_CertificateEx(), true);
			mode = source.mode;
			publicKeyParam = source.publicKeyParam;
			publicKeyAlgorithm = source.publicKeyAlgorithm;
			preferredHashAlgorithm = source.preferredHashAlgorithm;
			serialNumber = source.serialNumber;
			validFrom = source.validFrom;
			validTo = source.validTo;
			qualifiedByTrustedList = source.qualifiedByTrustedList;
			qualifiedInfo = source.qualifiedInfo;
		}
		
		/// <summary>
		/// Rebuilds empty backing objects and restores the fields to the loading constructors'
		/// initial values. It ends in mode 0, unlike the parameterless constructor's mode 1 with a
		/// one-year validity, and it leaves listDelimiter unchanged.
		/// </summary>
		public void ResetAll()
		{
			CertificateEntity self = this;
			self.RecreateObjects();
			mode = 0;
			publicKeyAlgorithm = "";
			publicKeyParam = "";
			preferredHashAlgorithm = 32767;
			serialNumber = YF.X();
			validFrom = YF.g();
			validTo = YF.g();
			qualifiedByTrustedList = false;
			qualifiedInfo = "";
		}

		/// <summary>
		/// The property-style accessors below forward to the Get and Set methods, so the caching
		/// and mode rules apply through them as well.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public string get_PublicKeyParam()
		{
			CertificateEntity self = this;
			return self.GetPublicKeyParam();
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public void set_PublicKeyParam(string value)
		{
			CertificateEntity self = this;
			self.SetPublicKeyParam(value);
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public void set_PublicKeyAlgorithm(string value)
		{
			CertificateEntity self = this;
			self.SetPublicKeyAlgorithm(value);
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public string get_HashAlgorithm()
		{
			CertificateEntity self = this;
			return self.GetHashAlgorithm();
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public string get_Fingerprint()
		{
			CertificateEntity self = this;
			return self.GetFingerprint();
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public byte[] get_SerialNumber()
		{
			CertificateEntity self = this;
			return self.GetSerialNumber();
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public string get_ValidFrom()
		{
			CertificateEntity self = this;
			return self.GetValidFrom();
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public string get_ValidTo()
		{
			CertificateEntity self = this;
			return self.GetValidTo();
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public string get_IssuerDN()
		{
			CertificateEntity self = this;
			return self.GetIssuerDN();
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public string get_SubjectDN()
		{
			CertificateEntity self = this;
			return self.GetSubjectDN();
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public byte[] get_SubjectKeyID()
		{
			CertificateEntity self = this;
			return self.GetSubjectKeyID();
		}
		
		/// <summary>
		/// Writing and reading forward to SetQualifiedStatements and GetQualifiedStatements, so the
		/// trusted-list flag can turn a written 0 into a read 2.
		/// </summary>
		[YT("QualifiedStatementsType")]
		public int QualifiedStatementsType
		{
			set
			{
				CertificateEntity self = this;
				self.SetQualifiedStatements(value);
			}
			get
			{
				CertificateEntity self = this;
				return self.GetQualifiedStatements();
			}
		}
		
		[Yr("", "", "Storage", "-linux", "always_writable")]
		public int StorageType
		{
			get
			{
				CertificateEntity self = this;
				return self.GetStorageType();
			}
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public int get_Source()
		{
			CertificateEntity self = this;
			return self.GetSource();
		}
		
		/// <summary>
		/// Returns the live certificate object. After RecreateObjects, ResetAll or any copy method
		/// the entity holds a new object, and a reference taken earlier no longer points to it.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public SBX509Ex.TElX509CertificateEx get_CertificateEx()
		{
			return this.x509Certificate;
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public SBPKCS10.TElCertificateRequest get_Request()
		{
			return request;
		}
		
		/// <summary>
		/// This and the next accessor return the raw cached fields without the recomputation that
		/// GetPublicKeyAlgorithm and GetPublicKeyParam perform, so they can be empty while those
		/// getters are not.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public string get_PublicKeyAlgorithmValue()
		{
			return publicKeyAlgorithm;
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public string get_PublicKeyParamValue()
		{
			return publicKeyParam;
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public int get_PreferredHashAlgorithm()
		{
			return preferredHashAlgorithm;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void set_ListDelimiter(string value)
		{
			this.listDelimiter = value;
		}
	}
}
