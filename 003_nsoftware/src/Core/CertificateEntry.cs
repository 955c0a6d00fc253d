/*
 * Presents either an X.509 certificate or a certificate request through one set of string,
 * byte-array, integer and boolean properties, with SourceKind choosing the backing object: 1 reads
 * and writes FCertificate, 2 reads and writes FRequest, and 0 means neither. For kind 0, the
 * extension and key accessors return empty or default values. Extension properties go through
 * GetExtensions and switch presence bits in Extensions.Included on and off. List-valued properties
 * are joined and split with ListSeparatorValue. Assigning a certificate or request, or calling
 * Reset, replaces both native objects through ResetObjects, and DisposeManaged releases them.
 * Qualified status is only filled in after UpdateQualifiedInfo has run a trusted-list lookup.
 */
using System;
using System.IO;

using SBX509;
using SBX509Ex;
using SBX509Ext;
using SBCertValidator;
using SBPKCS10;
using SBPublicKeyCrypto;
using SBTrustedList;
using SBTrustedListCore;
using SBHTTPSClient;
using SBStringList;

namespace Core
{

	#region Class CertificateEntry
	/// <summary>
	/// CertificateEntry overrides NewInstance and CopyFrom from CloneableItem, so the base type can
	/// create a blank entry and then fill it from another one.
	/// </summary>
	[ParamInfo("Certificate", 257, "")]
	public class CertificateEntry : CloneableItem
	{
		#region Properties

		/// <summary>
		/// Selects the source for every kind-dependent accessor: 1 means FCertificate, 2 means
		/// FRequest, and any other value (0 after loading constructors start or Reset) means
		/// neither, so GetExtensions returns null.
		/// </summary>
		protected internal int SourceKind;
		protected internal TElX509CertificateEx FCertificate;
		protected internal TElCertificateRequest FRequest;
		/// <summary>
		/// Hash algorithm id used only for requests. The constructors and Reset start it at 32767,
		/// and GetHashAlgorithmName then falls back to the request's signature algorithm.
		/// </summary>
		protected internal int RequestHashAlgorithmValue;
		/// <summary>
		/// SerialNumberBytes, ValidFromDate and ValidToDate hold the serial and validity period
		/// whenever SourceKind is not 1. For kind 1 the values live inside FCertificate instead.
		/// </summary>
		protected internal byte[] SerialNumberBytes;
		protected internal DateTime ValidFromDate;
		protected internal DateTime ValidToDate;
		/// <summary>
		/// Caches for GetPublicKeyAlgorithmName and GetCurveName. An empty value makes the getter
		/// derive the name again from the native key material.
		/// </summary>
		protected internal string PublicKeyAlgorithmValue;
		protected internal string CurveNameValue;
		/// <summary>
		/// Used by every list getter to join entries and by every list setter to split input. All
		/// constructors that set it use "\r\n", and Reset leaves it unchanged.
		/// </summary>
		protected internal string ListSeparatorValue;
		/// <summary>
		/// Written only by UpdateQualifiedInfo and by the copy and reset paths. It also raises a
		/// zero QcStatementKind to 2.
		/// </summary>
		protected internal bool TslQualified;
		protected internal string QualifiedInfoText;

		public int Kind { get { return this.GetKind(); } set { this.SetKind(value); } }

		/// <summary>
		/// Computed on every read, so each access serializes the current native object again
		/// through SaveToBytes.
		/// </summary>
		public byte[] Blob { get { return this.SaveToBytes(); } }

		public string CrlDistributionPoints { get { return this.GetCrlDistributionPoints(); } set { this.SetCrlDistributionPoints(value); } }

		public string CurveNameProperty { get { return this.GetCurveName(); } set { this.SetCurveName(value); } }

		public byte[] PrivateKeyBytes { get { return this.GetPrivateKeyBytes(); } }

		public byte[] PublicKeyBlob { get { return this.GetPublicKeyBlob(); } }

		public bool KeyValid { get { return this.IsKeyValid(); } }

		public string PublicKeyAlgorithm { get { return this.GetPublicKeyAlgorithmName(); } set { this.SetPublicKeyAlgorithmName(value); } }

		public string SignatureAlgorithm { get { return this.GetSignatureAlgorithmName(); } }

		public string HashAlgorithm { get { return this.GetHashAlgorithmName(); } set { this.SetHashAlgorithmName(value); } }

		public int PublicKeySize { get { return this.GetPublicKeySize(); } }

		public byte[] RsaModulus { get { return this.GetRsaModulus(); } }

		public byte[] RsaExponent { get { return this.GetRsaExponent(); } }

		public string ThumbprintSha1 { get { return this.GetThumbprintSha1(); } }

		public string KeyHashSha1 { get { return this.GetKeyHashSha1(); } }

		/// <summary>
		/// Always returns an empty string and reads no state.
		/// </summary>
		public string EmptyValue { get { return this.GetEmptyValue(); } }

		public byte[] SerialNumber { get { return this.GetSerialNumber(); } set { this.SetSerialNumber(value); } }

		public string ValidFrom { get { return this.GetValidFrom(); } set { this.SetValidFrom(value); } }

		public string ValidTo { get { return this.GetValidTo(); } set { this.SetValidTo(value); } }

		public bool HasSecretKey { get { return this.CheckSecretKey(); } }

		public bool PrivateKeyExportable { get { return this.CheckExportable(); } }

		public bool SelfSigned { get { return this.IsSelfSigned(); } }

		public string OcspUrls { get { return this.GetOcspUrls(); } set { this.SetOcspUrls(value); } }

		public string CertificatePolicies { get { return this.GetCertificatePolicies(); } set { this.SetCertificatePolicies(value); } }

		public string IssuerFriendlyName { get { return this.GetIssuerFriendlyName(); } }

		public string IssuerDn { get { return this.GetIssuerDn(); } set { this.SetIssuerDn(value); } }

		public string SubjectFriendlyName { get { return this.GetSubjectFriendlyName(); } }

		public string SubjectDn { get { return this.GetSubjectDn(); } set { this.SetSubjectDn(value); } }

		public byte[] SubjectKeyId { get { return this.GetSubjectKeyId(); } set { this.SetSubjectKeyId(value); } }

		public int KeyUsage { get { return this.GetKeyUsage(); } set { this.SetKeyUsage(value); } }

		public bool NameConstraints { get { return this.HasNameConstraints(); } set { this.SetNameConstraints(value); } }

		public string SubjectAltNames { get { return this.GetSubjectAltNames(); } set { this.SetSubjectAltNames(value); } }

		[Label("QualifiedStatementsType")]
		public int QcStatementKind { get { return this.GetQcStatementKind(); } set { this.SetQcStatementKind(value); } }

		public bool TslQualifiedFlag { get { return this.IsTslQualified(); } }

		public string QualifiedInfo { get { return this.GetQualifiedInfo(); } }

		/// <summary>
		/// GetStorageFlags returns a constant 0, so this property never reflects either native
		/// object.
		/// </summary>
		[PropertyInfo("", "", "Storage", "-linux", "always_writable")]
		public int StorageFlags { get { return this.GetStorageFlags(); } }

		public int SourceOrigin { get { return this.GetSourceOrigin(); } }

		public TElX509CertificateEx NativeCertificate { get { return FCertificate; } }

		public TElCertificateRequest NativeRequest { get { return FRequest; } }

		public string PublicKeyAlgorithmName { get { return PublicKeyAlgorithmValue; } }

		public string CurveName { get { return CurveNameValue; } }

		public int RequestHashAlgorithm { get { return RequestHashAlgorithmValue; } }

		/// <summary>
		/// Changing the separator affects how later list reads and writes are joined and split. It
		/// does not change data already stored in the extensions.
		/// </summary>
		public string ListSeparator { get { return ListSeparatorValue; } set { ListSeparatorValue = value; } }

		#endregion

		/// <summary>
		/// Callers set SourceKind themselves, because this method leaves it as it is. Any earlier
		/// reference taken from NativeCertificate or NativeRequest no longer points to the object
		/// this entry holds once this runs.
		/// </summary>
		protected internal void ResetObjects()
		{
			// The field goes through an object-typed temporary because DisposeAndNull takes an
			// object by reference. The cast back writes the result into the typed field.
			object TempCertificate = FCertificate;
			ValueUtilities.DisposeAndNull(ref TempCertificate);
			FCertificate = (TElX509CertificateEx)TempCertificate;

			// A fresh empty object is created straight away, so FCertificate and FRequest are not
			// left null after a reset.
			FCertificate = new TElX509CertificateEx(null);
			object TempRequest = FRequest;
			ValueUtilities.DisposeAndNull(ref TempRequest);
			FRequest = (TElCertificateRequest)TempRequest;

			FRequest = new TElCertificateRequest(null);
		}

		/// <summary>
		/// Central point for all extension accessors. Kind 1 yields the certificate's extensions,
		/// kind 2 the request's, and anything else null, which each caller treats as "nothing to
		/// read or write".
		/// </summary>
		protected internal TElCertificateExtensions GetExtensions()
		{
			TElCertificateExtensions result;
			if (SourceKind == 1)
				result = FCertificate.Extensions;
			else if (SourceKind == 2)
				result = FRequest.Extensions;
			else
				result = null;
			return result;
		}

		/// <summary>
		/// Returns a blank entry built by the parameterless constructor: kind 1, valid for one year
		/// from creation. The base type is expected to fill it through CopyFrom.
		/// </summary>
		public override CloneableItem NewInstance()
		{
			CloneableItem result = new CertificateEntry();
			return result;
		}

		/// <summary>
		/// This shorthand always copies the private key along with the certificate.
		/// </summary>
		protected internal void AssignCert(TElX509CertificateEx Cert, bool UseDefaultProv)
		{
			SourceKind = 1;
			this.AssignCert(Cert, true, UseDefaultProv);
		}

		/// <summary>
		/// Both native objects are replaced first, so the clone goes into a new FCertificate. A
		/// certificate with a positive CertificateSize is cloned whole; otherwise only its
		/// extensions, preferred hash, serial, dates and names are copied field by field.
		/// </summary>
		protected internal void AssignCert(TElX509CertificateEx Cert, bool CopyPrivateKey, bool UseDefaultProv)
		{
			SourceKind = 1;
			this.ResetObjects();
			// When UseDefaultProv is true, the three-argument Clone overload receives a null final
			// argument; otherwise the two-argument overload is used.
			if (Cert.CertificateSize > 0)
			{
				if (UseDefaultProv)
					Cert.Clone(FCertificate, CopyPrivateKey, null);
				else
					Cert.Clone(FCertificate, CopyPrivateKey);
			}
			else
			{
				// This branch covers a certificate with no encoded data, such as one still being
				// built. Its key material is not carried over here.
				FCertificate.Extensions.Assign(Cert.Extensions);
				FCertificate.PreferredHashAlgorithm = Cert.PreferredHashAlgorithm;
				FCertificate.SerialNumber = Cert.SerialNumber;
				FCertificate.ValidFrom = Cert.ValidFrom;
				FCertificate.ValidTo = Cert.ValidTo;
				FCertificate.IssuerRDN.Assign(Cert.IssuerRDN);
				FCertificate.SubjectRDN.Assign(Cert.SubjectRDN);
			}
		}

		/// <summary>
		/// Does not set SourceKind itself; the three-parameter overload it calls sets it to 1.
		/// </summary>
		protected internal void AssignCert(TElX509Certificate Cert, bool UseDefaultProv)
		{

			this.AssignCert(Cert, true, UseDefaultProv);
		}

		/// <summary>
		/// Works the same as the TElX509CertificateEx overload, except that the field-by-field
		/// branch does not copy PreferredHashAlgorithm.
		/// </summary>
		protected internal void AssignCert(TElX509Certificate Cert, bool CopyPrivateKey, bool UseDefaultProv)
		{
			SourceKind = 1;
			this.ResetObjects();
			if (Cert.CertificateSize > 0)
			{
				if (UseDefaultProv)
					Cert.Clone(FCertificate, CopyPrivateKey, null);
				else
					Cert.Clone(FCertificate, CopyPrivateKey);
			}
			else
			{
				FCertificate.Extensions.Assign(Cert.Extensions);
				FCertificate.SerialNumber = Cert.SerialNumber;
				FCertificate.ValidFrom = Cert.ValidFrom;
				FCertificate.ValidTo = Cert.ValidTo;
				FCertificate.IssuerRDN.Assign(Cert.IssuerRDN);
				FCertificate.SubjectRDN.Assign(Cert.SubjectRDN);
			}
		}

		/// <summary>
		/// The kind is set to 2 before both native objects are replaced. The request is then copied
		/// into the new FRequest with Assign.
		/// </summary>
		protected internal void AssignReq(TElCertificateRequest Req)
		{
			SourceKind = 2;
			this.ResetObjects();
			FRequest.Assign(Req);
		}

		/// <summary>
		/// Clears the qualified flag and text first, so a failed or negative lookup leaves the
		/// entry marked non-qualified. The lookup writes TslQualified directly through its ref
		/// parameter; the status string is kept in QualifiedInfoText, the other out values are not
		/// kept.
		/// </summary>
		protected internal void UpdateQualifiedInfo(bool UseDefaultTSLs, TElStringList CustomTSLs,
			TElHTTPSClient AHTTPClient, TElX509CertificateValidator ACertValidator, DateTime ValidationMoment)
		{
			bool DefinitelyNonQualified = false;
			TslQualified = false;
			QualifiedInfoText = "";
			TElTrustServiceStatusList StatusList = null;
			TElTSLTSPType TSP = null;
			TElTSLTSPService Service = null;
			TElTSLServiceHistoryInstance associatedHistoryInfo = null;
			string status1 = SBTrustedList.__Global.TSLManager().GetQualifiedStatusEx(this.NativeCertificate, null, UseDefaultTSLs, CustomTSLs,
				AHTTPClient, ACertValidator, ValidationMoment, ref StatusList, ref TSP, ref Service, ref associatedHistoryInfo,
				ref DefinitelyNonQualified, ref TslQualified);
			QualifiedInfoText = status1;
		}

		public int GetKind()
		{
			int result = SourceKind;
			return result;
		}

		public void SetKind(int Value)
		{
			SourceKind = Value;
		}

		/// <summary>
		/// Kind 1 returns the encoded certificate, kind 2 the request's SaveToBuffer output, and
		/// any other kind an empty array.
		/// </summary>
		public byte[] SaveToBytes()
		{
			int i;
			byte[] result = null;
			if (SourceKind == 1)
			{
				// SaveToBuffer is called twice, and the buffer is resized to i after each call.
				// The code relies on i carrying the length between the calls, starting from a null
				// buffer and zero.
				i = 0;
				FCertificate.SaveToBuffer(ref result, ref i);
				result = ValueUtilities.ResizeBytes(result, i);
				FCertificate.SaveToBuffer(ref result, ref i);
				result = ValueUtilities.ResizeBytes(result, i);
			}
			else
			{
				if (SourceKind == 2)
					result = FRequest.SaveToBuffer();
				else
					result = new byte[-1 + 1];
			}
			return result;
		}

		/// <summary>
		/// True only when the basic-constraints bit (256) is set in Included and its CA flag is
		/// true. For kind 0 there are no extensions, so the result is false.
		/// </summary>
		public bool IsCertificateAuthority()
		{
			CertificateEntry _this = this;
			TElCertificateExtensions Extensions = _this.GetExtensions();
			bool result;
			if (Extensions != null)
				result = (256 & Extensions.Included) == 256 && Extensions.BasicConstraints.CA;
			else
				result = false;
			return result;
		}

		/// <summary>
		/// Turning CA on also sets the basic-constraints bit and marks the extension critical.
		/// Turning it off only clears the bit and leaves the stored CA flag as it was.
		/// </summary>
		public void SetCertificateAuthority(bool Value)
		{
			CertificateEntry _this = this;
			TElCertificateExtensions Extensions = _this.GetExtensions();
			if (Extensions == null)
				return;
			if (Value)
			{
				Extensions.Included = (int)((Extensions.Included | 256));
				Extensions.BasicConstraints.CA = true;
				Extensions.BasicConstraints.Critical = true;
			}
			else
				Extensions.Included = (int)((Extensions.Included & ~(uint)256));
		}

		/// <summary>
		/// Returns the authority key identifier only when bit 1 is set in Included; otherwise it
		/// returns an empty array.
		/// </summary>
		public byte[] GetAuthorityKeyId()
		{
			CertificateEntry _this = this;
			TElCertificateExtensions Extensions = _this.GetExtensions();
			byte[] result;
			if (Extensions != null && (1 & Extensions.Included) == 1)
				result = Extensions.AuthorityKeyIdentifier.KeyIdentifier;
			else
				result = new byte[-1 + 1];
			return result;
		}

		/// <summary>
		/// Reads only when bit 4096 is set. It walks every distribution point and every name within
		/// it, and keeps DNS, URI and IP names that are not empty, joined with ListSeparatorValue.
		/// Other name types are skipped.
		/// </summary>
		public string GetCrlDistributionPoints()
		{
			CertificateEntry _this = this;
			int i = 0;
			int j = 0;
			string S = "";
			TElCertificateExtensions Extensions = _this.GetExtensions();
			if (Extensions != null && (4096 & Extensions.Included) == 4096)
			{
				int stop1 = Extensions.CRLDistributionPoints.Count - 1;
				for (i = 0; i <= stop1; i++)
				{
					TElDistributionPoint Point = Extensions.CRLDistributionPoints[i];
					int stop2 = Point.Name.Count - 1;
					for (j = 0; j <= stop2; j++)
					{
						string s;
						if (Point.Name[j].NameType == TSBGeneralName.gnDNSName)
							s = Point.Name[j].DNSName;
						else if (Point.Name[j].NameType == TSBGeneralName.gnUniformResourceIdentifier)
							s = Point.Name[j].UniformResourceIdentifier;
						else if (Point.Name[j].NameType == TSBGeneralName.gnIPAddress)
							s = Point.Name[j].IpAddress;
						else
							s = "";
						int i1 = 0;
						if (s != null)
							i1 = s.Length;
						if (i1 > 0)
							S += s + ListSeparatorValue;
					}
				}
				int i2 = 0;
				if (S != null)
					i2 = S.Length;
				if (i2 > 0)
					S = SBStrUtils.__Global.StringSubstring(S, 0, S.Length - 1);
			}
			return S;
		}

		/// <summary>
		/// A null or empty value removes the extension by clearing bit 4096. Otherwise the list is
		/// resized to the number of split items, and each point gets exactly one name.
		/// </summary>
		public void SetCrlDistributionPoints(string Value)
		{
			CertificateEntry _this = this;
			string[] Temp = null;
			int i = 0;
			TElCertificateExtensions Extensions = _this.GetExtensions();
			if (Extensions != null)
			{
				string s = Value;
				int i1 = 0;
				if (Value != null)
					i1 = s.Length;
				if (i1 == 0)
					Extensions.Included = (int)((Extensions.Included & ~(uint)4096));
				else
				{
					// When splitting produces no items, the else branch clears bit 4096, as it
					// does for empty input.
					Temp = ValueUtilities.SplitByString(Value, ListSeparatorValue, true);
					string[] s1 = Temp;
					int i2 = 0;
					if (Temp != null)
						i2 = s1.Length;
					if (i2 > 0)
					{
						Extensions.Included = (int)((Extensions.Included | 4096));
						TElCRLDistributionPointsExtension param1 = Extensions.CRLDistributionPoints;
						string[] s2 = Temp;
						int i3 = 0;
						if (Temp != null)
							i3 = s2.Length;
						param1.Count = i3;
						if (Temp != null)
							for (i = 0; i <= Temp.Length - 1; i++)
							{
								// Every item is stored as a URI name, whatever type the same entry
								// had when it was read. Point.Included is set to 1 before the name
								// list is rebuilt.
								TElDistributionPoint Point = Extensions.CRLDistributionPoints[i];
								Point.Included = 1;
								Point.Name.Clear();
								Point.Name.Add();
								Point.Name[0].NameType = TSBGeneralName.gnUniformResourceIdentifier;
								Point.Name[0].UniformResourceIdentifier = Temp[i];
							}
					}
					else
						Extensions.Included = (int)((Extensions.Included & ~(uint)4096));
				}
			}
		}

		/// <summary>
		/// The name is computed lazily and cached in CurveNameValue. A value set through
		/// SetCurveName is returned unchanged. Setting an empty string lets the next read derive
		/// the name again from the key material.
		/// </summary>
		public string GetCurveName()
		{
			// Concatenating with "" makes a null cache count as empty.
			if (CurveNameValue + "" == "")
			{
				TElPublicKeyMaterial Material;
				if (SourceKind == 1)
					Material = FCertificate.KeyMaterial;
				else if (SourceKind == 2)
					Material = FRequest.KeyMaterial;
				else
					Material = null;
				// Only elliptic-curve key material produces a name. For other keys, or kind 0, the
				// cache stays empty and this check runs again on every read.
				if ((Material is TElECKeyMaterial))
				{
					CurveNameValue = CryptoHelpers.FindEcCurveName((Material as TElECKeyMaterial).Curve);
					// When the curve is not found by lookup, its OID is turned into a string
					// instead.
					if (CurveNameValue + "" == "")
						CurveNameValue = SBStrUtils.__Global.OIDToStr((Material as TElECKeyMaterial).CurveOID);
				}
			}
			string result = CurveNameValue;
			return result;
		}

		public void SetCurveName(string Value)
		{
			CurveNameValue = Value;
		}

		/// <summary>
		/// Kind 1 only: the SHA-1 hash of the certificate, turned into a 160-bit byte array and
		/// then a string. Any other kind gives an empty string.
		/// </summary>
		public string GetThumbprintSha1()
		{
			string result;
			if (SourceKind == 1)
				result = SBBufferUtils.__Global.BinaryToString(SBBufferUtils.__Global.DigestToByteArray160(FCertificate.GetHashSHA1()));
			else
				result = "";
			return result;
		}

		public string GetKeyHashSha1()
		{
			string result;
			if (SourceKind == 1)
				result = SBBufferUtils.__Global.BinaryToString(SBBufferUtils.__Global.DigestToByteArray160(FCertificate.GetKeyHashSHA1()));
			else
				result = "";
			return result;
		}

		public string GetEmptyValue()
		{
			string result = "";
			return result;
		}

		/// <summary>
		/// The certificate and request paths use opposite priorities. A certificate prefers the
		/// hash implied by its signature algorithm, while a request prefers the explicitly stored
		/// RequestHashAlgorithmValue. Kind 0 passes 32767 to the name lookup.
		/// </summary>
		public string GetHashAlgorithmName()
		{
			int alg;
			if (SourceKind == 1)
			{
				// If SignatureAlgorithm is 0xFFFF or 32767, no hash is derived from it, and
				// PreferredHashAlgorithm is used instead.
				if (FCertificate.SignatureAlgorithm != 0xFFFF && FCertificate.SignatureAlgorithm != 32767)
					alg = SBConstants.__Global.GetHashAlgorithmBySigAlgorithm(FCertificate.SignatureAlgorithm);
				else
					alg = FCertificate.PreferredHashAlgorithm;
			}
			else
			{
				if (SourceKind == 2)
				{
					// A request whose stored value is still 32767 (the constructor default) or
					// 0xFFFF falls back to the hash implied by its signature algorithm.
					if (RequestHashAlgorithmValue != 0xFFFF && RequestHashAlgorithmValue != 32767)
						alg = RequestHashAlgorithmValue;
					else
						alg = SBConstants.__Global.GetHashAlgorithmBySigAlgorithm(FRequest.SignatureAlgorithm);
				}
				else
					alg = 32767;
			}
			string result = CryptoHelpers.GetHashAlgorithmName(alg);
			return result;
		}

		/// <summary>
		/// For kind 1 this only sets PreferredHashAlgorithm. GetHashAlgorithmName reads that value
		/// only while the signature algorithm is 0xFFFF or 32767, so on a signed certificate the
		/// getter may not change. Kind 0 ignores the value.
		/// </summary>
		public void SetHashAlgorithmName(string Value)
		{
			if (SourceKind == 1)
				FCertificate.PreferredHashAlgorithm = CryptoHelpers.GetHashAlgorithmId(Value);
			else
			{
				if (SourceKind == 2)
					RequestHashAlgorithmValue = CryptoHelpers.GetHashAlgorithmId(Value);
			}
		}

		/// <summary>
		/// A request has no separate issuer, so its subject name is reported, matching GetIssuerDn.
		/// </summary>
		public string GetIssuerFriendlyName()
		{
			string result;
			if (SourceKind == 1)
				result = CryptoHelpers.GetFriendlyNameFromRDN(FCertificate.IssuerRDN);
			else if (SourceKind == 2)
				result = CryptoHelpers.GetFriendlyNameFromRDN(FRequest.Subject);
			else
				result = "";
			return result;
		}

		/// <summary>
		/// For kind 2 this delegates to GetSubjectDn, so a request's issuer and subject DNs always
		/// read the same.
		/// </summary>
		public string GetIssuerDn()
		{
			CertificateEntry _this = this;
			string result;
			if (SourceKind == 1)
			{
				if (StreamUtils.IsNotNull(FCertificate) && StreamUtils.IsNotNull(FCertificate.IssuerRDN))
					result = FCertificate.IssuerRDN.SaveToDNString();
				else
					result = "";
			}
			else if (SourceKind == 2)
				result = _this.GetSubjectDn();
			else
				result = "";
			return result;
		}

		/// <summary>
		/// Only certificates accept an issuer DN. For requests and kind 0 the value is dropped
		/// silently.
		/// </summary>
		public void SetIssuerDn(string Value)
		{
			if (SourceKind == 1)
				FCertificate.IssuerRDN.LoadFromDNString(Value, true);
		}

		/// <summary>
		/// The name is cached in PublicKeyAlgorithmValue. It is derived again from the native
		/// object when the cache is null, empty, or equal to the name FindPublicKeyAlgorithmName
		/// gives for 65535. A value set through SetPublicKeyAlgorithmName otherwise stays.
		/// </summary>
		public string GetPublicKeyAlgorithmName()
		{
			string result;
			if (PublicKeyAlgorithmValue == null || PublicKeyAlgorithmValue == "" || SBStrUtils.__Global.StringEquals(PublicKeyAlgorithmValue, CryptoHelpers.FindPublicKeyAlgorithmName(65535)))
			{
				if (SourceKind == 1)
					PublicKeyAlgorithmValue = CryptoHelpers.FindPublicKeyAlgorithmName(FCertificate.PublicKeyAlgorithm);
				else if (SourceKind == 2)
					PublicKeyAlgorithmValue = CryptoHelpers.FindPublicKeyAlgorithmName(FRequest.PublicKeyAlgorithm);
				result = PublicKeyAlgorithmValue;
			}
			else
				result = PublicKeyAlgorithmValue;
			return result;
		}

		public void SetPublicKeyAlgorithmName(string Value)
		{
			PublicKeyAlgorithmValue = Value;
		}

		/// <summary>
		/// Kind 1 asks the certificate for the size, kind 2 reads the request's PublicKeySize, and
		/// any other kind returns 0.
		/// </summary>
		public int GetPublicKeySize()
		{
			int result;
			if (SourceKind == 1)
				result = FCertificate.GetPublicKeySize();
			else if (SourceKind == 2)
				result = FRequest.PublicKeySize;
			else
				result = 0;
			return result;
		}

		/// <summary>
		/// Converts between the extension's key-usage data and an integer through CryptoHelpers, in
		/// both directions. The integer's bit layout is defined there.
		/// </summary>
		public int GetKeyUsage()
		{
			CertificateEntry _this = this;
			TElCertificateExtensions Extensions = _this.GetExtensions();
			int result;
			if (Extensions != null)
				result = CryptoHelpers.ConvertKeyUsage(Extensions);
			else
				result = 0;
			return result;
		}

		public void SetKeyUsage(int Value)
		{
			CertificateEntry _this = this;
			TElCertificateExtensions Extensions = _this.GetExtensions();
			if (Extensions != null)
			{
				CryptoHelpers.ConvertKeyUsageBack(Value, Extensions);
				// Every write marks the key-usage extension critical, including a write of 0.
				Extensions.KeyUsage.Critical = true;
			}
		}

		/// <summary>
		/// For a certificate, only a self-signed one is actually checked, against its own key. Any
		/// other certificate is reported valid without a check. A request needs key material to be
		/// checked; kind 0 gives false.
		/// </summary>
		public bool IsSignatureValid()
		{
			bool result;
			if (SourceKind == 1)
			{
				if (FCertificate.SelfSigned)
					result = FCertificate.Validate();
				else
					result = true;
			}
			else
			{
				if (SourceKind == 2 && (FRequest.KeyMaterial != null))
					result = FRequest.ValidateSignature();
				else
					result = false;
			}
			return result;
		}

		/// <summary>
		/// Delegates to the certificate or to the request's key material. A request without key
		/// material, and kind 0, give false.
		/// </summary>
		public bool IsKeyValid()
		{
			bool result;
			if (SourceKind == 1)
				result = FCertificate.IsKeyValid();
			else
			{
				if (SourceKind == 2 && (FRequest.KeyMaterial != null))
					result = FRequest.KeyMaterial.Valid;
				else
					result = false;
			}
			return result;
		}

		/// <summary>
		/// Reads only when bit 8192 is set. It keeps access descriptions whose method equals the
		/// OCSP access-method OID, takes DNS, URI or IP locations that are not empty, and joins
		/// them with ListSeparatorValue.
		/// </summary>
		public string GetOcspUrls()
		{
			CertificateEntry _this = this;
			int i = 0;
			string s = "";
			TElAccessDescription Description = null;
			TElCertificateExtensions Extensions = _this.GetExtensions();
			string S = "";
			if (Extensions != null && (8192 & Extensions.Included) == 8192)
			{
				int stop = Extensions.AuthorityInformationAccess.Count - 1;
				for (i = 0; i <= stop; i++)
				{
					// CompareContent compares the OID bytes, so any other access method in the
					// same extension, such as a CA-issuers entry, is skipped.
					if (SBBufferUtils.__Global.CompareContent(Extensions.AuthorityInformationAccess[i].AccessMethod,
						SBConstants.__Global.SB_OID_ACCESS_METHOD_OCSP))
					{
						Description = Extensions.AuthorityInformationAccess[i];
						if (Description.AccessLocation.NameType == TSBGeneralName.gnDNSName)
							s = Description.AccessLocation.DNSName;
						else if (Description.AccessLocation.NameType == TSBGeneralName.gnUniformResourceIdentifier)
							s = Description.AccessLocation.UniformResourceIdentifier;
						else if (Description.AccessLocation.NameType == TSBGeneralName.gnIPAddress)
							s = Description.AccessLocation.IpAddress;
						else
							s = "";
						int i1 = 0;
						if (s != null)
							i1 = s.Length;
						if (i1 > 0)
							S += s + ListSeparatorValue;
					}
				}
				int i2 = 0;
				if (S != null)
					i2 = S.Length;
				if (i2 > 0)
					S = SBStrUtils.__Global.StringSubstring(S, 0, S.Length - 1);
			}
			return S;
		}

		/// <summary>
		/// Replaces the whole authority-information-access list with OCSP entries, one per split
		/// item. Any other access descriptions in that extension are overwritten by the resize and
		/// rewrite.
		/// </summary>
		public void SetOcspUrls(string Value)
		{
			CertificateEntry _this = this;
			string[] Temp = null;
			int i = 0;
			TElCertificateExtensions Extensions = _this.GetExtensions();
			if (Extensions != null)
			{
				string s = Value;
				int i1 = 0;
				if (Value != null)
					i1 = s.Length;
				if (i1 == 0)
					Extensions.Included = (int)((Extensions.Included & ~(uint)8192));
				else
				{
					Temp = ValueUtilities.SplitByString(Value, ListSeparatorValue, true);
					string[] s1 = Temp;
					int i2 = 0;
					if (Temp != null)
						i2 = s1.Length;
					if (i2 > 0)
					{
						Extensions.Included = (int)((Extensions.Included | 8192));
						TElAuthorityInformationAccessExtension param1 = Extensions.AuthorityInformationAccess;
						string[] s2 = Temp;
						int i3 = 0;
						if (Temp != null)
							i3 = s2.Length;
						param1.Count = i3;
						if (Temp != null)
							for (i = 0; i <= Temp.Length - 1; i++)
							{
								TElAccessDescription Description = Extensions.AuthorityInformationAccess[i];
								// Each entry is stored with the OCSP method and a URI location,
								// whatever form the input item had.
								Description.AccessMethod = SBConstants.__Global.SB_OID_ACCESS_METHOD_OCSP;
								Description.AccessLocation.NameType = TSBGeneralName.gnUniformResourceIdentifier;
								Description.AccessLocation.UniformResourceIdentifier = Temp[i];
							}
					}
					else
						Extensions.Included = (int)((Extensions.Included & ~(uint)8192));
				}
			}
		}

		public int GetStorageFlags()
		{
			int result = 0;
			return result;
		}

		/// <summary>
		/// Reads FCertificate regardless of SourceKind, so kind 2 and kind 0 still report the
		/// certificate object's source, normalized by CryptoHelpers.NormalizeCode.
		/// </summary>
		public int GetSourceOrigin()
		{
			int result;
			if (StreamUtils.IsNotNull(FCertificate))
				result = CryptoHelpers.NormalizeCode(FCertificate.Source);
			else
				result = 0;
			return result;
		}

		/// <summary>
		/// Reads only when bit 16 is set. Each policy identifier OID is turned into a string and
		/// the results are joined with ListSeparatorValue; with the bit clear the result is "".
		/// </summary>
		public string GetCertificatePolicies()
		{
			CertificateEntry _this = this;
			int i = 0;
			string S = default(string);
			TElCertificateExtensions Extensions = _this.GetExtensions();
			if (Extensions != null && (16 & Extensions.Included) == 16)
			{
				int stop = Extensions.CertificatePolicies.Count - 1;
				for (i = 0; i <= stop; i++)
					S += SBStrUtils.__Global.OIDToStr(Extensions.CertificatePolicies[i].PolicyIdentifier) + ListSeparatorValue;
				int i1 = 0;
				if (S != null)
					i1 = S.Length;
				if (i1 > 0)
					S = SBStrUtils.__Global.StringSubstring(S, 0, S.Length - 1);
			}
			else
				S = "";
			return S;
		}

		/// <summary>
		/// Each split item is converted back to an OID with StrToOID. The list count is set to the
		/// number of items, so earlier policies beyond that count are dropped.
		/// </summary>
		public void SetCertificatePolicies(string Value)
		{
			CertificateEntry _this = this;
			int i = 0;
			string[] Temp = null;
			TElCertificateExtensions Extensions = _this.GetExtensions();
			if (Extensions != null)
			{
				string s = Value;
				int i1 = 0;
				if (Value != null)
					i1 = s.Length;
				if (i1 == 0)
					Extensions.Included = (int)((Extensions.Included & ~(uint)16));
				else
				{
					Temp = ValueUtilities.SplitByString(Value, ListSeparatorValue, true);
					string[] s1 = Temp;
					int i2 = 0;
					if (Temp != null)
						i2 = s1.Length;
					if (i2 > 0)
					{
						Extensions.Included = (int)((Extensions.Included | 16));
						TElCertificatePoliciesExtension param1 = Extensions.CertificatePolicies;
						string[] s2 = Temp;
						int i3 = 0;
						if (Temp != null)
							i3 = s2.Length;
						param1.Count = i3;
						if (Temp != null)
							for (i = 0; i <= Temp.Length - 1; i++)
								Extensions.CertificatePolicies[i].PolicyIdentifier = SBStrUtils.__Global.StrToOID(Temp[i]);
					}
					else
						Extensions.Included = (int)((Extensions.Included & ~(uint)16));
				}
			}
		}

		/// <summary>
		/// For a certificate, SaveKeyToBuffer is called with an empty string and 1. A request uses
		/// its own parameterless SaveKeyToBuffer, and kind 0 gives an empty array.
		/// </summary>
		public byte[] GetPrivateKeyBytes()
		{
			byte[] result;
			if (SourceKind == 1)
				result = FCertificate.SaveKeyToBuffer("", 1);
			else
			{
				if (SourceKind == 2)
					result = FRequest.SaveKeyToBuffer();
				else
					result = new byte[-1 + 1];
			}
			return result;
		}

		public byte[] GetPublicKeyBlob()
		{
			byte[] result;
			if (SourceKind == 1)
				result = FCertificate.GetPublicKeyBlob();
			else
			{
				if (SourceKind == 2)
					result = FRequest.PublicKeyBlob;
				else
					result = new byte[-1 + 1];
			}
			return result;
		}

		/// <summary>
		/// Reports whether a private key is present: PrivateKeyExists for a certificate, the key
		/// material's SecretKey flag for a request, and false otherwise.
		/// </summary>
		public bool CheckSecretKey()
		{
			bool result;
			if (SourceKind == 1)
				result = FCertificate.PrivateKeyExists;
			else
			{
				if (SourceKind == 2 && (FRequest.KeyMaterial != null))
					result = FRequest.KeyMaterial.SecretKey;
				else
					result = false;
			}
			return result;
		}

		public bool CheckExportable()
		{
			bool result;
			if (SourceKind == 1)
				result = FCertificate.PrivateKeyExtractable;
			else
			{
				// A request's key counts as exportable only when secret-key material exists and
				// its Exportable flag is set.
				if (SourceKind == 2 && FRequest.KeyMaterial != null && FRequest.KeyMaterial.SecretKey)
					result = FRequest.KeyMaterial.Exportable;
				else
					result = false;
			}
			return result;
		}

		/// <summary>
		/// GetRsaModulus and GetRsaExponent return the public parts only for RSA key material. Any
		/// other key type, or kind 0, gives an empty array.
		/// </summary>
		public byte[] GetRsaModulus()
		{
			TElPublicKeyMaterial Material;
			if (SourceKind == 1)
				Material = FCertificate.KeyMaterial;
			else
			{
				if (SourceKind == 2)
					Material = FRequest.KeyMaterial;
				else
					Material = null;
			}
			byte[] result;
			if ((Material is TElRSAKeyMaterial))
				result = (Material as TElRSAKeyMaterial).PublicModulus;
			else
				result = new byte[-1 + 1];
			return result;
		}

		public byte[] GetRsaExponent()
		{
			TElPublicKeyMaterial Material;
			if (SourceKind == 1)
				Material = FCertificate.KeyMaterial;
			else
			{
				if (SourceKind == 2)
					Material = FRequest.KeyMaterial;
				else
					Material = null;
			}
			byte[] result;
			if ((Material is TElRSAKeyMaterial))
				result = (Material as TElRSAKeyMaterial).PublicExponent;
			else
				result = new byte[-1 + 1];
			return result;
		}

		/// <summary>
		/// Only kind 1 is actually checked. Requests and kind 0 are always reported as self-signed.
		/// </summary>
		public bool IsSelfSigned()
		{
			bool result;
			if (SourceKind == 1)
				result = FCertificate.SelfSigned;
			else
				result = true;
			return result;
		}

		/// <summary>
		/// Kind 1 reads the certificate's serial; every other kind reads SerialNumberBytes, which
		/// starts as an empty array.
		/// </summary>
		public byte[] GetSerialNumber()
		{
			byte[] result;
			if (SourceKind == 1)
				result = FCertificate.SerialNumber;
			else
				result = SerialNumberBytes;
			return result;
		}

		/// <summary>
		/// The input is copied with CopyArray before it is stored, so later changes to the caller's
		/// array do not affect the entry.
		/// </summary>
		public void SetSerialNumber(byte[] Value)
		{
			if (SourceKind == 1)
				FCertificate.SerialNumber = ByteArrayHelper.CopyArray(Value);
			else
				SerialNumberBytes = ByteArrayHelper.CopyArray(Value);
		}

		/// <summary>
		/// Stores Size bytes of Value starting at Offset, sliced through ByteArrayHelper. It uses
		/// the same kind-based target as SetSerialNumber.
		/// </summary>
		public void SetSerialNumberSegment(byte[] Value, int Offset, int Size)
		{
			if (SourceKind == 1)
				FCertificate.SerialNumber = ByteArrayHelper.Slice(Value, Offset, Size);
			else
				SerialNumberBytes = ByteArrayHelper.Slice(Value, Offset, Size);
		}

		/// <summary>
		/// The signature algorithm id is passed to FindPublicKeyAlgorithmName, the same lookup the
		/// public-key name uses.
		/// </summary>
		public string GetSignatureAlgorithmName()
		{
			string result;
			if (SourceKind == 1)
				result = CryptoHelpers.FindPublicKeyAlgorithmName(FCertificate.SignatureAlgorithm);
			else
			{
				if (SourceKind == 2)
					result = CryptoHelpers.FindPublicKeyAlgorithmName(FRequest.SignatureAlgorithm);
				else
					result = "";
			}
			return result;
		}

		public string GetSubjectFriendlyName()
		{
			string result;
			if (SourceKind == 1)
				result = CryptoHelpers.GetFriendlyNameFromRDN(FCertificate.SubjectRDN);
			else
			{
				if (SourceKind == 2)
					result = CryptoHelpers.GetFriendlyNameFromRDN(FRequest.Subject);
				else
					result = "";
			}
			return result;
		}

		/// <summary>
		/// Kind 1 serializes the certificate's subject, and kind 2 the request's. A missing object
		/// or name, or any other kind, gives an empty string.
		/// </summary>
		public string GetSubjectDn()
		{
			string result;

			if (SourceKind == 1)
			{
				if (StreamUtils.IsNotNull(FCertificate) && StreamUtils.IsNotNull(FCertificate.SubjectRDN))
					result = FCertificate.SubjectRDN.SaveToDNString();
				else
					result = "";
			}
			else
			{
				if (SourceKind == 2)
				{
					if (StreamUtils.IsNotNull(FRequest) && StreamUtils.IsNotNull(FRequest.Subject))
						result = FRequest.Subject.SaveToDNString();
					else
						result = "";
				}
				else
					result = "";
			}
			return result;
		}

		/// <summary>
		/// Kind 1 and kind 2 both parse the DN into their own subject. Any other kind ignores the
		/// value.
		/// </summary>
		public void SetSubjectDn(string Value)
		{
			if (SourceKind == 1)
				FCertificate.SubjectRDN.LoadFromDNString(Value, true);
			else
			{
				if (SourceKind == 2)
					FRequest.Subject.LoadFromDNString(Value, true);
			}
		}

		/// <summary>
		/// Returns the subject key identifier only when bit 2 is set in Included; otherwise it
		/// returns an empty array.
		/// </summary>
		public byte[] GetSubjectKeyId()
		{
			CertificateEntry _this = this;
			TElCertificateExtensions Extensions = _this.GetExtensions();
			byte[] result;
			if (Extensions != null && (2 & Extensions.Included) == 2)
				result = Extensions.SubjectKeyIdentifier.KeyIdentifier;
			else
				result = new byte[-1 + 1];
			return result;
		}

		/// <summary>
		/// A null or empty array clears bit 2 and so removes the identifier. Anything else sets the
		/// bit and stores a copy of the array.
		/// </summary>
		public void SetSubjectKeyId(byte[] Value)
		{
			CertificateEntry _this = this;
			TElCertificateExtensions Extensions = _this.GetExtensions();
			if (Extensions != null)
			{
				byte[] s = Value;
				int i = 0;
				if (Value != null)
					i = s.Length;
				if (i == 0)
					Extensions.Included = (int)((Extensions.Included & ~(uint)2));
				else
				{
					Extensions.Included = (int)((Extensions.Included | 2));
					Extensions.SubjectKeyIdentifier.KeyIdentifier = ByteArrayHelper.CopyArray(Value);
				}
			}
		}

		/// <summary>
		/// Works like SetSubjectKeyId, but stores Size bytes from Offset. The empty check looks at
		/// the whole of Value, not at Size.
		/// </summary>
		public void SetSubjectKeyIdSegment(byte[] Value, int Offset, int Size)
		{
			CertificateEntry _this = this;
			TElCertificateExtensions Extensions = _this.GetExtensions();
			if (Extensions != null)
			{
				byte[] s = Value;
				int i = 0;
				if (Value != null)
					i = s.Length;
				if (i == 0)
					Extensions.Included = (int)((Extensions.Included & ~(uint)2));
				else
				{
					Extensions.Included = (int)((Extensions.Included | 2));
					Extensions.SubjectKeyIdentifier.KeyIdentifier = ByteArrayHelper.Slice(Value, Offset, Size);
				}
			}
		}

		/// <summary>
		/// Kind 1 formats the certificate's own date. Other kinds format ValidFromDate, which
		/// starts as ValueUtilities.ZeroDate.
		/// </summary>
		public string GetValidFrom()
		{
			string result;
			if (SourceKind == 1)
				result = ValueUtilities.FormatDateTime(FCertificate.ValidFrom);
			else
				result = ValueUtilities.FormatDateTime(ValidFromDate);
			return result;
		}

		/// <summary>
		/// The string is parsed with ValueUtilities.ParseDateTime, the counterpart of the
		/// formatting used by GetValidFrom. Which field receives it follows the same kind rule as
		/// the getter.
		/// </summary>
		public void SetValidFrom(string Value)
		{
			if (SourceKind == 1)
				FCertificate.ValidFrom = ValueUtilities.ParseDateTime(Value);
			else
				ValidFromDate = ValueUtilities.ParseDateTime(Value);
		}

		public string GetValidTo()
		{
			string result;
			if (SourceKind == 1)
				result = ValueUtilities.FormatDateTime(FCertificate.ValidTo);
			else
				result = ValueUtilities.FormatDateTime(ValidToDate);
			return result;
		}

		public void SetValidTo(string Value)
		{
			if (SourceKind == 1)
				FCertificate.ValidTo = ValueUtilities.ParseDateTime(Value);
			else
				ValidToDate = ValueUtilities.ParseDateTime(Value);
		}

		/// <summary>
		/// Only reports and switches presence bit 16777216. No constraint content is read or
		/// written here.
		/// </summary>
		public bool HasNameConstraints()
		{
			CertificateEntry _this = this;
			TElCertificateExtensions Extensions = _this.GetExtensions();
			bool result;
			if (Extensions != null)
				result = (16777216 & Extensions.Included) == 16777216;
			else
				result = false;
			return result;
		}

		public void SetNameConstraints(bool Value)
		{
			CertificateEntry _this = this;
			TElCertificateExtensions Extensions = _this.GetExtensions();
			if (Extensions != null)
			{
				if (Value)
					Extensions.Included = (int)((Extensions.Included | 16777216));
				else
					Extensions.Included = (int)((Extensions.Included & ~(uint)16777216));
			}
		}

		/// <summary>
		/// Reads only when bit 64 is set. The first general name is written without a separator,
		/// and each later one is prefixed with ListSeparatorValue, so no trailing separator
		/// appears.
		/// </summary>
		public string GetSubjectAltNames()
		{
			CertificateEntry _this = this;
			int i = 0;
			string result;
			TElCertificateExtensions Extensions = _this.GetExtensions();
			if (Extensions != null && (64 & Extensions.Included) == 64)
			{
				if (Extensions.SubjectAlternativeName.Content.Count > 0)
				{
					result = CryptoHelpers.GetGeneralName(Extensions.SubjectAlternativeName.Content[0]);
					int stop = Extensions.SubjectAlternativeName.Content.Count - 1;
					for (i = 1; i <= stop; i++)
						result += ListSeparatorValue + CryptoHelpers.GetGeneralName(Extensions.SubjectAlternativeName.Content[i]);
				}
				else
					result = "";
			}
			else
				result = "";
			return result;
		}

		/// <summary>
		/// Each split item becomes a new general name, parsed by CryptoHelpers.SetGeneralName. The
		/// extension is switched on before parsing starts.
		/// </summary>
		public void SetSubjectAltNames(string Value)
		{
			CertificateEntry _this = this;
			int i = 0;
			int j = 0;
			string[] Temp = null;
			TElCertificateExtensions Extensions = _this.GetExtensions();
			if (Extensions != null)
			{
				string s = Value;
				int i1 = 0;
				if (Value != null)
					i1 = s.Length;
				if (i1 == 0)
					Extensions.Included = (int)((Extensions.Included & ~(uint)64));
				else
				{
					Temp = ValueUtilities.SplitByString(Value, ListSeparatorValue, true);
					string[] s1 = Temp;
					int i2 = 0;
					if (Temp != null)
						i2 = s1.Length;
					if (i2 > 0)
					{
						Extensions.Included = (int)((Extensions.Included | 64));
						// The existing alternative names are cleared first, so the input fully
						// replaces them.
						Extensions.SubjectAlternativeName.Content.Clear();
						if (Temp != null)
							for (i = 0; i <= Temp.Length - 1; i++)
							{
								j = Extensions.SubjectAlternativeName.Content.Add();
								try
								{
									CryptoHelpers.SetGeneralName(Extensions.SubjectAlternativeName.Content[j], Temp[i]);
								}
								catch (Exception)
								{
									// When an item cannot be parsed, the extension is switched off
									// again and an error with code 1048577 is raised. Names
									// already added stay in Content but are hidden by the cleared
									// bit.
									Extensions.Included = (int)((Extensions.Included & ~(uint)64));
									ValueUtilities.ThrowWithCode(1048577, "Invalid extension value");
								}
							}
					}
					else
						Extensions.Included = (int)((Extensions.Included & ~(uint)64));
				}
			}
		}

		/// <summary>
		/// Returns 1 when both compliance and SSCD are set, 2 for compliance without SSCD, and 0
		/// otherwise or when bit 33554432 is clear.
		/// </summary>
		public int GetQcStatementKind()
		{
			CertificateEntry _this = this;
			TElCertificateExtensions Extensions = _this.GetExtensions();
			int result;
			if (Extensions != null && (33554432 & Extensions.Included) == 33554432)
			{
				if (Extensions.QualifiedStatements.EuQcCompliance)
				{
					if (Extensions.QualifiedStatements.EuQcSSCD)
						result = 1;
					else
						result = 2;
				}
				else
					result = 0;
			}
			else
				result = 0;
			// An entry found qualified by the trusted-list lookup reports 2 even without the
			// extension. For example, no statements plus TslQualified true gives 2.
			if (result == 0 && TslQualified)
				result = 2;
			return result;
		}

		/// <summary>
		/// 0 removes the extension. 1 and 2 switch it on with compliance set and SSCD on or off
		/// respectively. Any other value raises an error with code 1048580. For kind 0 nothing
		/// happens, not even the error.
		/// </summary>
		public void SetQcStatementKind(int Value)
		{
			CertificateEntry _this = this;
			TElCertificateExtensions Extensions = _this.GetExtensions();
			if (Extensions != null)
			{
				int v = Value;
				switch (v)
				{
					case 0:
						Extensions.Included = (int)((Extensions.Included & ~(uint)33554432));
						break;
					case 1:
						Extensions.Included = (int)((Extensions.Included | 33554432));
						Extensions.QualifiedStatements.EuQcCompliance = true;
						Extensions.QualifiedStatements.EuQcSSCD = true;
						break;
					case 2:
						Extensions.Included = (int)((Extensions.Included | 33554432));
						Extensions.QualifiedStatements.EuQcCompliance = true;
						Extensions.QualifiedStatements.EuQcSSCD = false;
						break;
					default:
						ValueUtilities.ThrowWithCode(1048580, "Unsupported qualified statements");
						break;
				}
			}
		}

		public bool IsTslQualified()
		{
			bool result = TslQualified;
			return result;
		}

		public string GetQualifiedInfo()
		{
			string result = QualifiedInfoText;
			return result;
		}

		/// <summary>
		/// Creates an entry of kind 1 around an empty certificate, valid for one year starting at
		/// the current UTC time.
		/// </summary>
		public CertificateEntry() : base()
		{
			FCertificate = new TElX509CertificateEx(null);
			// The end of validity is computed from the start value just set, so ValidFrom must be
			// assigned first.
			FCertificate.ValidFrom = SBDateUtils.__Global.DateTimeUtcNow();
			FCertificate.ValidTo = SBDateUtils.__Global.DateTimeAddYears(FCertificate.ValidFrom, 1);
			FRequest = new TElCertificateRequest(null);
			RequestHashAlgorithmValue = 32767;
			SerialNumberBytes = new byte[-1 + 1];
			ValidFromDate = ValueUtilities.ZeroDate();
			ValidToDate = ValueUtilities.ZeroDate();
			CurveNameValue = "";
			PublicKeyAlgorithmValue = "";
			ListSeparatorValue = "\r\n";
			TslQualified = false;
			QualifiedInfoText = "";
			SourceKind = 1;
		}

		/// <summary>
		/// SourceKind starts at 0 and the loader decides whether a certificate or a request was
		/// read. ListSeparatorValue starts as "\r\n" in this constructor and the other loading
		/// constructors.
		/// </summary>
		[MethodInfo("", true)]
		public CertificateEntry(string StoragePath) : base()
		{
			ListSeparatorValue = "\r\n";
			SourceKind = 0;
			FCertificate = new TElX509CertificateEx(null);
			FRequest = new TElCertificateRequest(null);
			CurveNameValue = "";
			PublicKeyAlgorithmValue = "";
			RequestHashAlgorithmValue = 32767;
			SerialNumberBytes = new byte[-1 + 1];
			ValidFromDate = ValueUtilities.ZeroDate();
			ValidToDate = ValueUtilities.ZeroDate();
			TslQualified = false;
			QualifiedInfoText = "";
			// The loader receives this half-built entry with kind 0 and an empty password, and
			// sets the kind and native objects itself.
			CertificateLoader.LoadCertificateOrRequestFromFile(this, StoragePath, "");
		}

		/// <summary>
		/// Like the file constructor above, but with a password passed to the loader, and the
		/// loader decides the kind.
		/// </summary>
		[MethodInfo("", true)]
		public CertificateEntry(string StoragePath, string Password) : base()
		{
			ListSeparatorValue = "\r\n";
			SourceKind = 0;
			FCertificate = new TElX509CertificateEx(null);
			FRequest = new TElCertificateRequest(null);
			CurveNameValue = "";
			PublicKeyAlgorithmValue = "";
			RequestHashAlgorithmValue = 32767;
			SerialNumberBytes = new byte[-1 + 1];
			ValidFromDate = ValueUtilities.ZeroDate();
			ValidToDate = ValueUtilities.ZeroDate();
			TslQualified = false;
			QualifiedInfoText = "";
			CertificateLoader.LoadCertificateOrRequestFromFile(this, StoragePath, Password);
		}

		[MethodInfo("", true)]
		public CertificateEntry(Stream Stream) : base()
		{
			ListSeparatorValue = "\r\n";
			SourceKind = 0;
			FCertificate = new TElX509CertificateEx(null);
			FRequest = new TElCertificateRequest(null);
			CurveNameValue = "";
			PublicKeyAlgorithmValue = "";
			RequestHashAlgorithmValue = 32767;
			SerialNumberBytes = new byte[-1 + 1];
			ValidFromDate = ValueUtilities.ZeroDate();
			ValidToDate = ValueUtilities.ZeroDate();
			TslQualified = false;
			QualifiedInfoText = "";
			CertificateLoader.LoadCertificateOrRequestFromStream(this, Stream, "");
		}

		[MethodInfo("", true)]
		public CertificateEntry(Stream Stream, string Password) : base()
		{
			ListSeparatorValue = "\r\n";
			SourceKind = 0;
			FCertificate = new TElX509CertificateEx(null);
			FRequest = new TElCertificateRequest(null);
			CurveNameValue = "";
			PublicKeyAlgorithmValue = "";
			RequestHashAlgorithmValue = 32767;
			SerialNumberBytes = new byte[-1 + 1];
			ValidFromDate = ValueUtilities.ZeroDate();
			ValidToDate = ValueUtilities.ZeroDate();
			TslQualified = false;
			QualifiedInfoText = "";
			CertificateLoader.LoadCertificateOrRequestFromStream(this, Stream, Password);
		}

		[MethodInfo("", true)]
		public CertificateEntry(byte[] Data, int Offset, int Size) : base()
		{
			ListSeparatorValue = "\r\n";
			SourceKind = 0;
			FCertificate = new TElX509CertificateEx(null);
			FRequest = new TElCertificateRequest(null);
			CurveNameValue = "";
			PublicKeyAlgorithmValue = "";
			RequestHashAlgorithmValue = 32767;
			SerialNumberBytes = new byte[-1 + 1];
			ValidFromDate = ValueUtilities.ZeroDate();
			ValidToDate = ValueUtilities.ZeroDate();
			TslQualified = false;
			QualifiedInfoText = "";
			CertificateLoader.LoadCertificateOrRequestFromBuffer(this, Data, Offset, Size, "");
		}

		[MethodInfo("", true)]
		public CertificateEntry(byte[] Data, int Offset, int Size, string Password) : base()
		{
			ListSeparatorValue = "\r\n";
			SourceKind = 0;
			FCertificate = new TElX509CertificateEx(null);
			FRequest = new TElCertificateRequest(null);
			CurveNameValue = "";
			PublicKeyAlgorithmValue = "";
			RequestHashAlgorithmValue = 32767;
			SerialNumberBytes = new byte[-1 + 1];
			ValidFromDate = ValueUtilities.ZeroDate();
			ValidToDate = ValueUtilities.ZeroDate();
			TslQualified = false;
			QualifiedInfoText = "";
			CertificateLoader.LoadCertificateOrRequestFromBuffer(this, Data, Offset, Size, Password);
		}

		/// <summary>
		/// Loads one certificate from two buffer ranges into FCertificate. The kind becomes 1 only
		/// after loading finishes, so an exception from the loader leaves no constructed entry.
		/// </summary>
		[MethodInfo("", true)]
		public CertificateEntry(byte[] Data, int Offset, int Size, byte[] Data2, int Offset2, int Size2, string Password) : base()
		{
			ListSeparatorValue = "\r\n";
			FCertificate = new TElX509CertificateEx(null);
			FRequest = new TElCertificateRequest(null);
			CurveNameValue = "";
			PublicKeyAlgorithmValue = "";
			RequestHashAlgorithmValue = 32767;
			SerialNumberBytes = new byte[-1 + 1];
			ValidFromDate = ValueUtilities.ZeroDate();
			ValidToDate = ValueUtilities.ZeroDate();
			TslQualified = false;
			QualifiedInfoText = "";
			CertificateLoader.LoadCertificate(FCertificate, Data, Offset, Size, Data2, Offset2, Size2, Password);
			SourceKind = 1;
		}

		/// <summary>
		/// Loads a certificate from two files, and the kind becomes 1 only after loading succeeds.
		/// </summary>
		[MethodInfo("", true)]
		public CertificateEntry(string StoragePath1, string StoragePath2, string Password) : base()
		{
			ListSeparatorValue = "\r\n";
			SourceKind = 0;
			FCertificate = new TElX509CertificateEx(null);
			FRequest = new TElCertificateRequest(null);
			CurveNameValue = "";
			PublicKeyAlgorithmValue = "";
			RequestHashAlgorithmValue = 32767;
			SerialNumberBytes = new byte[-1 + 1];
			ValidFromDate = ValueUtilities.ZeroDate();
			ValidToDate = ValueUtilities.ZeroDate();
			TslQualified = false;
			QualifiedInfoText = "";
			CertificateLoader.LoadCertificate(FCertificate, StoragePath1, StoragePath2, Password);
			SourceKind = 1;
		}

		/// <summary>
		/// The stream counterpart of the two-file constructor, setting kind 1 after the load.
		/// </summary>
		[MethodInfo("", true)]
		public CertificateEntry(Stream Stream1, Stream Stream2, string Password) : base()
		{
			ListSeparatorValue = "\r\n";
			SourceKind = 0;
			FCertificate = new TElX509CertificateEx(null);
			FRequest = new TElCertificateRequest(null);
			CurveNameValue = "";
			PublicKeyAlgorithmValue = "";
			RequestHashAlgorithmValue = 32767;
			SerialNumberBytes = new byte[-1 + 1];
			ValidFromDate = ValueUtilities.ZeroDate();
			ValidToDate = ValueUtilities.ZeroDate();
			TslQualified = false;
			QualifiedInfoText = "";
			CertificateLoader.LoadCertificate(FCertificate, Stream1, Stream2, Password);
			SourceKind = 1;
		}

		/// <summary>
		/// Releases both native objects before the base class disposes its own resources.
		/// </summary>
		public override void DisposeManaged()
		{
			object TempFCertificate = FCertificate;
			ValueUtilities.DisposeAndNull(ref TempFCertificate);
			FCertificate = (TElX509CertificateEx)TempFCertificate;
			object TempFRequest = FRequest;
			ValueUtilities.DisposeAndNull(ref TempFRequest);
			FRequest = (TElCertificateRequest)TempFRequest;
			base.DisposeManaged();
		}

		/// <summary>
		/// Any type other than CertificateEntry is rejected. The source's native object is copied
		/// first, private key included, and then the cached values and plain fields.
		/// </summary>
		public override void CopyFrom(CloneableItem Source)
		{
			CertificateEntry _this = this;
			if (!(Source is CertificateEntry))
				ValueUtilities.ThrowInvalidObjectType();
			// A source of kind 0 copies no native object. This entry's own FCertificate and
			// FRequest then stay as they were, while the kind becomes 0.
			if ((Source as CertificateEntry).SourceKind == 1)
				_this.AssignCert((Source as CertificateEntry).NativeCertificate, false);
			else if ((Source as CertificateEntry).SourceKind == 2)
				_this.AssignReq((Source as CertificateEntry).NativeRequest);
			SourceKind = (Source as CertificateEntry).SourceKind;
			PublicKeyAlgorithmValue = (Source as CertificateEntry).PublicKeyAlgorithmValue;
			CurveNameValue = (Source as CertificateEntry).CurveNameValue;
			RequestHashAlgorithmValue = (Source as CertificateEntry).RequestHashAlgorithmValue;
			// SerialNumberBytes is assigned by reference, so both entries share the same array
			// afterwards.
			SerialNumberBytes = (Source as CertificateEntry).SerialNumberBytes;
			ValidFromDate = (Source as CertificateEntry).ValidFromDate;
			ValidToDate = (Source as CertificateEntry).ValidToDate;
			TslQualified = (Source as CertificateEntry).TslQualified;
			QualifiedInfoText = (Source as CertificateEntry).QualifiedInfoText;
		}

		/// <summary>
		/// Accepts only a certificate-kind source. The certificate is cloned with its private key
		/// through the three-argument Clone overload.
		/// </summary>
		public void CopyFrom(CertificateEntry Source)
		{
			CertificateEntry _this = this;
			if (Source.SourceKind != 1)
				ValueUtilities.ThrowInvalidObjectType();
			_this.AssignCert(Source.NativeCertificate, true);
			SourceKind = Source.SourceKind;
			PublicKeyAlgorithmValue = Source.PublicKeyAlgorithmValue;
			CurveNameValue = Source.CurveNameValue;
			RequestHashAlgorithmValue = Source.RequestHashAlgorithmValue;
			SerialNumberBytes = Source.SerialNumberBytes;
			ValidFromDate = Source.ValidFromDate;
			ValidToDate = Source.ValidToDate;
			TslQualified = Source.TslQualified;
			QualifiedInfoText = Source.QualifiedInfoText;
		}

		/// <summary>
		/// Returns the entry to kind 0 with fresh empty native objects and default values.
		/// ListSeparatorValue keeps its current value.
		/// </summary>
		public void Reset()
		{
			CertificateEntry _this = this;
			_this.ResetObjects();
			SourceKind = 0;
			PublicKeyAlgorithmValue = "";
			CurveNameValue = "";
			RequestHashAlgorithmValue = 32767;
			SerialNumberBytes = new byte[-1 + 1];
			ValidFromDate = ValueUtilities.ZeroDate();
			ValidToDate = ValueUtilities.ZeroDate();
			TslQualified = false;
			QualifiedInfoText = "";
		}
	}

	#endregion
}
