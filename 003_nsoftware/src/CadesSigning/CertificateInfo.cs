/*
 * Wraps one X.509 certificate object as a settings item and exposes its fields and extensions as
 * plain strings, byte arrays, flags and integers. Each extension's presence is a bit in
 * Extensions.Included. Setters turn that bit on when given content and off when given an empty
 * value, and getters return an empty result when the bit is off. Multi-valued extensions go in and
 * out as '|'-joined strings. Constructors either build a blank certificate valid for one year or
 * load one through CrlLoader. AssignCert and CopyFrom replace the wrapped object, Release frees
 * it, and two string caches hold the curve and public key algorithm names.
 */
using System;


namespace CadesSigning
{
	[ElementInfoAttribute("Certificate", 257, "")]
	public class CertificateInfo : SettingsItem
	{
		/// <summary>
		/// Bit masks tested against and combined into Extensions.Included, one per extension;
		/// setting or clearing a mask marks that extension present or absent without touching its
		/// stored content.
		/// </summary>
		private const int ExtAuthorityKeyIdentifier = 1;
		private const int ExtSubjectKeyIdentifier = 2;
		private const int ExtCertificatePolicies = 16;
		private const int ExtSubjectAlternativeName = 64;
		private const int ExtBasicConstraints = 256;
		private const int ExtCrlDistributionPoints = 4096;
		private const int ExtAuthorityInformationAccess = 8192;
		private const int ExtQualifiedFlag = 16777216;
		private const int ExtQualifiedStatements = 33554432;
		/// <summary>
		/// Written to a distribution point's Included so that only its name member is marked
		/// present.
		/// </summary>
		private const int DistributionPointNameMember = 1;
		/// <summary>
		/// Key format code passed to SaveKeyToBuffer when exporting the private key.
		/// </summary>
		private const int KeyFormatBlob = 1;

		/// <summary>
		/// The wrapped certificate this item owns: it is created by every constructor, freed and
		/// replaced by AssignCert, and freed by Release.
		/// </summary>
		protected internal SBX509Ex.TElX509CertificateEx FCertificate;
		/// <summary>
		/// Cached name of the public key algorithm; an empty string means not yet computed, so the
		/// getter fills it on first use.
		/// </summary>
		protected internal string PublicKeyAlgorithmCache;
		/// <summary>
		/// Cached curve name; an empty string means not yet computed, and it is only filled when
		/// the key material is elliptic-curve.
		/// </summary>
		protected internal string CurveNameCache;
		
		public override SettingsItem CreateEmpty()
		{
			var item = new CertificateInfo();
			return item;
		}
		
		/// <summary>
		/// Copies the private key too by passing true to the two-argument overload.
		/// </summary>
		protected internal void AssignCert(SBX509Ex.TElX509CertificateEx Cert)
		{
			var self = this;
			self.AssignCert(Cert, true);
		}
		
		protected internal void AssignCert(SBX509Ex.TElX509CertificateEx Cert, bool CopyPrivateKey)
		{
			// The old certificate is freed before a new empty one is made, so nothing else may
			// still hold the previous NativeCertificate reference.
			if (FCertificate != null)
			{
				var instance = (object)FCertificate;
				ErrorUtils.FreeObject(ref instance);
				FCertificate = (SBX509Ex.TElX509CertificateEx)instance;
			}
			FCertificate = new SBX509Ex.TElX509CertificateEx(null);
			// A positive CertificateSize means the source has encoded data, so the whole
			// certificate is cloned; otherwise only the editable fields are copied into the fresh
			// object.
			if (Cert.CertificateSize > 0)
			{
				Cert.Clone(FCertificate, CopyPrivateKey);
			}
			else
			{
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
		/// Same as the extended overload but for the plain certificate type; its field-by-field
		/// branch does not copy PreferredHashAlgorithm.
		/// </summary>
		protected internal void AssignCert(SBX509.TElX509Certificate Cert)
		{
			var self = this;
			self.AssignCert(Cert, true);
		}
		
		protected internal void AssignCert(SBX509.TElX509Certificate Cert, bool CopyPrivateKey)
		{
			if (FCertificate != null)
			{
				var instance = (object)FCertificate;
				ErrorUtils.FreeObject(ref instance);
				FCertificate = (SBX509Ex.TElX509CertificateEx)instance;
			}
			FCertificate = new SBX509Ex.TElX509CertificateEx(null);
			if (Cert.CertificateSize > 0)
			{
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
		/// Two calls: the first starts with a null buffer and zero size, the buffer is then resized
		/// to the reported size, the second call fills it, and the result is trimmed to the written
		/// length.
		/// </summary>
		public byte[] SaveToBytes()
		{
			var size = 0;
			byte[] buffer = null;
			FCertificate.SaveToBuffer(ref buffer, ref size);
			buffer = ErrorUtils.TruncateBuffer(buffer, size);
			FCertificate.SaveToBuffer(ref buffer, ref size);
			buffer = ErrorUtils.TruncateBuffer(buffer, size);
			return buffer;
		}
		
		/// <summary>
		/// True only when the basic constraints bit is set in Included and the stored CA field is
		/// true; for example Included 0x1100 with CA true gives true.
		/// </summary>
		public bool IsCa()
		{
			var result = (ExtBasicConstraints & FCertificate.Extensions.Included) == ExtBasicConstraints && FCertificate.Extensions.BasicConstraints.CA;
			return result;
		}
		
		public void SetIsCa(bool value)
		{
			if (value)
			{
				FCertificate.Extensions.Included = FCertificate.Extensions.Included | ExtBasicConstraints;
				FCertificate.Extensions.BasicConstraints.CA = true;
			}
			else
			{
				// Clearing only drops the presence bit and leaves the CA field as it was, which is
				// enough for IsCa to report false.
				FCertificate.Extensions.Included = FCertificate.Extensions.Included & ~ExtBasicConstraints;
			}
		}
		
		public byte[] GetAuthorityKeyId()
		{
			byte[] result;
			if ((ExtAuthorityKeyIdentifier & FCertificate.Extensions.Included) == ExtAuthorityKeyIdentifier)
			{
				result = FCertificate.Extensions.AuthorityKeyIdentifier.KeyIdentifier;
			}
			else
			{
				result = ErrorUtils.EmptyArray();
			}
			return result;
		}
		
		/// <summary>
		/// Joins every distribution point's DNS, URI or IP names into one '|' string; other name
		/// types count as empty and are skipped.
		/// </summary>
		public string GetCrlDistributionPoints()
		{
			int pointIndex = 0, nameIndex = 0;
			string location = null;
			SBX509Ext.TElDistributionPoint point = null;
			SBX509Ext.TElGeneralName name = null;
			var result = "";
			if ((ExtCrlDistributionPoints & FCertificate.Extensions.Included) == ExtCrlDistributionPoints)
			{
				for (pointIndex = 0; pointIndex <= FCertificate.Extensions.CRLDistributionPoints.Count - 1; pointIndex++)
				{
					point = FCertificate.Extensions.CRLDistributionPoints[pointIndex];
					for (nameIndex = 0; nameIndex <= point.Name.Count - 1; nameIndex++)
					{
						name = point.Name[nameIndex];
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
						if ((location?.Length ?? 0) > 0)
						{
							result = result + location + "|";
						}
					}
				}
				// Removes the trailing '|' left by the loop, so "a|b|" becomes "a|b".
				if ((result?.Length ?? 0) > 0)
				{
					result = SBStrUtils.__Global.StringSubstring(result, 0, (result?.Length ?? 0) - 1);
				}
			}
			return result;
		}
		
		public void SetCrlDistributionPoints(string value)
		{
			if ((value?.Length ?? 0) == 0)
			{
				FCertificate.Extensions.Included = FCertificate.Extensions.Included & ~ExtCrlDistributionPoints;
			}
			else
			{
				var parts = SBStrUtils.__Global.StringSplit(value, '|', true);
				if ((parts?.Length ?? 0) > 0)
				{
					FCertificate.Extensions.Included = FCertificate.Extensions.Included | ExtCrlDistributionPoints;
					// Resizing the list to the part count before filling it drops any extra old
					// points and makes each index valid for the loop.
					FCertificate.Extensions.CRLDistributionPoints.Count = parts.Length;
					for (int index = 0; index < parts.Length; index++)
					{
						var point = FCertificate.Extensions.CRLDistributionPoints[index];
						point.Included = DistributionPointNameMember;
						// Each point's names are cleared and a single name is added, so index 0 is
						// the only one written.
						point.Name.Clear();
						point.Name.Add();
						point.Name[0].NameType = SBX509Ext.TSBGeneralName.gnUniformResourceIdentifier;
						point.Name[0].UniformResourceIdentifier = parts[index];
					}
				}
				else
				{
					FCertificate.Extensions.Included = FCertificate.Extensions.Included & ~ExtCrlDistributionPoints;
				}
			}
		}
		
		/// <summary>
		/// Computes the curve name once when the cache is empty and the key is elliptic-curve,
		/// falling back to the curve's OID as a dotted string when the mapper has no name.
		/// </summary>
		public string GetCurveName()
		{
			if ((CurveNameCache?.Length ?? 0) == 0 && FCertificate.KeyMaterial is SBPublicKeyCrypto.TElECKeyMaterial)
			{
				CurveNameCache = AlgorithmMapper.CurveToName((FCertificate.KeyMaterial as SBPublicKeyCrypto.TElECKeyMaterial).Curve);
				if ((CurveNameCache?.Length ?? 0) == 0)
				{
					CurveNameCache = SBStrUtils.__Global.OIDToStr((FCertificate.KeyMaterial as SBPublicKeyCrypto.TElECKeyMaterial).CurveOID);
				}
			}
			return CurveNameCache;
		}
		
		/// <summary>
		/// Only the cache changes; the certificate's key is not touched, and GetCurveName returns
		/// this value while it is non-empty.
		/// </summary>
		public void SetCurveName(string value)
		{
			CurveNameCache = value;
		}
		
		/// <summary>
		/// Converts the library's 160-bit digest of the whole certificate to a byte array;
		/// GetKeySha1Hash does the same for the key hash.
		/// </summary>
		public byte[] GetSha1Hash()
		{
			var result = SBBufferUtils.__Global.DigestToByteArray160(FCertificate.GetHashSHA1());
			return result;
		}
		
		public byte[] GetKeySha1Hash()
		{
			var result = SBBufferUtils.__Global.DigestToByteArray160(FCertificate.GetKeyHashSHA1());
			return result;
		}
		
		/// <summary>
		/// Always returns an empty string.
		/// </summary>
		public string GetPlaceholderText()
		{
			var result = "";
			return result;
		}
		
		public string GetSignatureHashName()
		{
			var result = AlgorithmMapper.HashAlgorithmToName(FCertificate.PreferredHashAlgorithm);
			return result;
		}
		
		/// <summary>
		/// The name is turned into an algorithm code by AlgorithmMapper and stored as the
		/// certificate's preferred hash algorithm.
		/// </summary>
		public void SetSignatureHashName(string value)
		{
			FCertificate.PreferredHashAlgorithm = AlgorithmMapper.NameToHashAlgorithm(value);
		}
		
		public string GetIssuerFriendlyName()
		{
			var result = AlgorithmMapper.GetFriendlyNameFromRDN(FCertificate.IssuerRDN);
			return result;
		}
		
		public string GetIssuerDn()
		{
			var result = FCertificate.IssuerRDN.SaveToDNString();
			return result;
		}
		
		/// <summary>
		/// Parses a DN string into the issuer RDN through the library's LoadFromDNString.
		/// </summary>
		public void SetIssuerDn(string value)
		{
			FCertificate.IssuerRDN.LoadFromDNString(value, true);
		}
		
		/// <summary>
		/// Fills the cache from the certificate's algorithm on first call; if the mapper returns an
		/// empty name the cache stays empty and the lookup repeats next time.
		/// </summary>
		public string GetPublicKeyAlgorithmName()
		{
			string result;
			if ((PublicKeyAlgorithmCache?.Length ?? 0) == 0)
			{
				PublicKeyAlgorithmCache = AlgorithmMapper.AlgorithmToName(FCertificate.PublicKeyAlgorithm);
				result = PublicKeyAlgorithmCache;
			}
			else
			{
				result = PublicKeyAlgorithmCache;
			}
			return result;
		}
		
		/// <summary>
		/// Like SetCurveName, this only overrides the cached name returned by the getter.
		/// </summary>
		public void SetPublicKeyAlgorithmName(string value)
		{
			PublicKeyAlgorithmCache = value;
		}
		
		public int GetPublicKeySize()
		{
			var result = FCertificate.GetPublicKeySize();
			return result;
		}
		
		/// <summary>
		/// Key usage is mapped between the extension set and a single integer by AlgorithmMapper in
		/// both directions.
		/// </summary>
		public int GetKeyUsage()
		{
			var result = AlgorithmMapper.ConvertKeyUsage(FCertificate.Extensions);
			return result;
		}
		
		public void SetKeyUsage(int value)
		{
			AlgorithmMapper.ConvertKeyUsageBack(value, FCertificate.Extensions);
		}
		
		public bool IsKeyValid()
		{
			var result = FCertificate.IsKeyValid();
			return result;
		}
		
		/// <summary>
		/// Collects only access descriptions whose method equals the OCSP OID, taking DNS, URI or
		/// IP locations, and joins them with '|' with the trailing separator removed.
		/// </summary>
		public string GetOcspUrls()
		{
			int index = 0;
			string location = null;
			SBX509Ext.TElAccessDescription description = null;
			var result = "";
			if ((ExtAuthorityInformationAccess & FCertificate.Extensions.Included) == ExtAuthorityInformationAccess)
			{
				for (index = 0; index <= FCertificate.Extensions.AuthorityInformationAccess.Count - 1; index++)
				{
					if (SBBufferUtils.__Global.CompareContent(FCertificate.Extensions.AuthorityInformationAccess[index].AccessMethod, SBConstants.__Global.SB_OID_ACCESS_METHOD_OCSP))
					{
						description = FCertificate.Extensions.AuthorityInformationAccess[index];
						if (description.AccessLocation.NameType == SBX509Ext.TSBGeneralName.gnDNSName)
							location = description.AccessLocation.DNSName;
						else if (description.AccessLocation.NameType == SBX509Ext.TSBGeneralName.gnUniformResourceIdentifier)
							location = description.AccessLocation.UniformResourceIdentifier;
						else if (description.AccessLocation.NameType == SBX509Ext.TSBGeneralName.gnIPAddress)
							location = description.AccessLocation.IpAddress;
						else
							location = "";
						if ((location?.Length ?? 0) > 0)
						{
							result = result + location + "|";
						}
					}
				}
				if ((result?.Length ?? 0) > 0)
				{
					result = SBStrUtils.__Global.StringSubstring(result, 0, (result?.Length ?? 0) - 1);
				}
			}
			return result;
		}
		
		public void SetOcspUrls(string value)
		{
			// Empty input removes the authority information access extension as a whole.
			if ((value?.Length ?? 0) == 0)
			{
				FCertificate.Extensions.Included = FCertificate.Extensions.Included & ~ExtAuthorityInformationAccess;
			}
			else
			{
				var parts = SBStrUtils.__Global.StringSplit(value, '|', true);
				if ((parts?.Length ?? 0) > 0)
				{
					FCertificate.Extensions.Included = FCertificate.Extensions.Included | ExtAuthorityInformationAccess;
					// The list is resized to the part count and every kept entry is rewritten as
					// an OCSP URI, so existing entries with other access methods are overwritten
					// or cut off.
					FCertificate.Extensions.AuthorityInformationAccess.Count = parts.Length;
					for (int index = 0; index < parts.Length; index++)
					{
						var description = FCertificate.Extensions.AuthorityInformationAccess[index];
						description.AccessMethod = SBConstants.__Global.SB_OID_ACCESS_METHOD_OCSP;
						description.AccessLocation.NameType = SBX509Ext.TSBGeneralName.gnUniformResourceIdentifier;
						description.AccessLocation.UniformResourceIdentifier = parts[index];
					}
				}
				else
				{
					FCertificate.Extensions.Included = FCertificate.Extensions.Included & ~ExtAuthorityInformationAccess;
				}
			}
		}
		
		/// <summary>
		/// Always returns zero.
		/// </summary>
		public int GetStorageFlags()
		{
			int result = 0;
			return result;
		}
		
		/// <summary>
		/// Returns the policy OIDs as dotted strings joined by '|'. When the bit is set but the
		/// list is empty, result stays null and null is returned instead of "".
		/// </summary>
		public string GetPolicyOids()
		{
			int index = 0;
			string result = null;
			if ((ExtCertificatePolicies & FCertificate.Extensions.Included) == ExtCertificatePolicies)
			{
				for (index = 0; index <= FCertificate.Extensions.CertificatePolicies.Count - 1; index++)
				{
					result = result + SBStrUtils.__Global.OIDToStr(FCertificate.Extensions.CertificatePolicies[index].PolicyIdentifier) + "|";
				}
				if ((result?.Length ?? 0) > 0)
				{
					result = SBStrUtils.__Global.StringSubstring(result, 0, (result?.Length ?? 0) - 1);
				}
			}
			else
			{
				result = "";
			}
			return result;
		}
		
		public void SetPolicyOids(string value)
		{
			if ((value?.Length ?? 0) == 0)
			{
				FCertificate.Extensions.Included = FCertificate.Extensions.Included & ~ExtCertificatePolicies;
			}
			else
			{
				int index = 0;
				var parts = SBStrUtils.__Global.StringSplit(value, '|', true);
				if ((parts?.Length ?? 0) > 0)
				{
					FCertificate.Extensions.Included = FCertificate.Extensions.Included | ExtCertificatePolicies;
					// Resizing first gives exactly one policy per part, and each part is converted
					// back from its dotted string to an OID.
					FCertificate.Extensions.CertificatePolicies.Count = parts.Length;
					for (index = 0; index < parts.Length; index++)
					{
						FCertificate.Extensions.CertificatePolicies[index].PolicyIdentifier = SBStrUtils.__Global.StrToOID(parts[index]);
					}
				}
				else
				{
					FCertificate.Extensions.Included = FCertificate.Extensions.Included & ~ExtCertificatePolicies;
				}
			}
		}
		
		/// <summary>
		/// Exports the private key in the blob format with an empty password argument.
		/// </summary>
		public byte[] GetPrivateKeyBytes()
		{
			var result = FCertificate.SaveKeyToBuffer("", KeyFormatBlob);
			return result;
		}
		
		public byte[] GetPublicKeyBlob()
		{
			var result = FCertificate.GetPublicKeyBlob();
			return result;
		}
		
		public bool HasPrivateKey()
		{
			var result = FCertificate.PrivateKeyExists;
			return result;
		}
		
		public bool IsPrivateKeyExtractable()
		{
			var result = FCertificate.PrivateKeyExtractable;
			return result;
		}
		
		/// <summary>
		/// Returns the public modulus for RSA keys and an empty array for any other key type;
		/// GetRsaExponent follows the same rule.
		/// </summary>
		public byte[] GetRsaModulus()
		{
			byte[] result;
			if (FCertificate.KeyMaterial is SBPublicKeyCrypto.TElRSAKeyMaterial)
			{
				result = (FCertificate.KeyMaterial as SBPublicKeyCrypto.TElRSAKeyMaterial).PublicModulus;
			}
			else
			{
				result = ErrorUtils.EmptyArray();
			}
			return result;
		}
		
		public byte[] GetRsaExponent()
		{
			byte[] result;
			if (FCertificate.KeyMaterial is SBPublicKeyCrypto.TElRSAKeyMaterial)
			{
				result = (FCertificate.KeyMaterial as SBPublicKeyCrypto.TElRSAKeyMaterial).PublicExponent;
			}
			else
			{
				result = ErrorUtils.EmptyArray();
			}
			return result;
		}
		
		public bool IsSelfSigned()
		{
			var result = FCertificate.SelfSigned;
			return result;
		}
		
		public byte[] GetSerialNumber()
		{
			var result = FCertificate.SerialNumber;
			return result;
		}
		
		public void SetSerialNumber(byte[] value)
		{
			FCertificate.SerialNumber = ByteArrayHelper.CopyOf(value);
		}
		
		/// <summary>
		/// Takes count bytes from offset in buffer as the new serial number.
		/// </summary>
		public void SetSerialNumberRange(byte[] buffer, int offset, int count)
		{
			FCertificate.SerialNumber = ByteArrayHelper.CopyRange(buffer, offset, count);
		}
		
		public string GetSignatureAlgorithmName()
		{
			var result = AlgorithmMapper.AlgorithmToName(FCertificate.SignatureAlgorithm);
			return result;
		}
		
		public string GetSubjectFriendlyName()
		{
			var result = AlgorithmMapper.GetFriendlyNameFromRDN(FCertificate.SubjectRDN);
			return result;
		}
		
		public string GetSubjectDn()
		{
			var result = FCertificate.SubjectRDN.SaveToDNString();
			return result;
		}
		
		public void SetSubjectDn(string value)
		{
			FCertificate.SubjectRDN.LoadFromDNString(value, true);
		}
		
		public byte[] GetSubjectKeyId()
		{
			byte[] result;
			if ((ExtSubjectKeyIdentifier & FCertificate.Extensions.Included) == ExtSubjectKeyIdentifier)
			{
				result = FCertificate.Extensions.SubjectKeyIdentifier.KeyIdentifier;
			}
			else
			{
				result = ErrorUtils.EmptyArray();
			}
			return result;
		}
		
		/// <summary>
		/// A null or empty value removes the subject key identifier; any other value turns it on
		/// and stores it.
		/// </summary>
		public void SetSubjectKeyId(byte[] value)
		{
			if ((value?.Length ?? 0) == 0)
			{
				FCertificate.Extensions.Included = FCertificate.Extensions.Included & ~ExtSubjectKeyIdentifier;
			}
			else
			{
				FCertificate.Extensions.Included = FCertificate.Extensions.Included | ExtSubjectKeyIdentifier;
				FCertificate.Extensions.SubjectKeyIdentifier.KeyIdentifier = ByteArrayHelper.CopyOf(value);
			}
		}
		
		public void SetSubjectKeyIdRange(byte[] buffer, int offset, int count)
		{
			// Only the buffer's length is checked, so a non-empty buffer with count 0 still turns
			// the extension on with whatever CopyRange returns.
			if ((buffer?.Length ?? 0) == 0)
			{
				FCertificate.Extensions.Included = FCertificate.Extensions.Included & ~ExtSubjectKeyIdentifier;
			}
			else
			{
				FCertificate.Extensions.Included = FCertificate.Extensions.Included | ExtSubjectKeyIdentifier;
				FCertificate.Extensions.SubjectKeyIdentifier.KeyIdentifier = ByteArrayHelper.CopyRange(buffer, offset, count);
			}
		}
		
		public string GetValidFromText()
		{
			var result = ErrorUtils.FormatDate(FCertificate.ValidFrom);
			return result;
		}
		
		/// <summary>
		/// Text is parsed with ErrorUtils.ParseDate and read back with FormatDate, so the accepted
		/// format is whatever those two use.
		/// </summary>
		public void SetValidFromText(string value)
		{
			FCertificate.ValidFrom = ErrorUtils.ParseDate(value);
		}
		
		public string GetValidToText()
		{
			var result = ErrorUtils.FormatDate(FCertificate.ValidTo);
			return result;
		}
		
		public void SetValidToText(string value)
		{
			FCertificate.ValidTo = ErrorUtils.ParseDate(value);
		}
		
		/// <summary>
		/// The qualified flag is purely the presence bit; it has no content of its own.
		/// </summary>
		public bool GetQualifiedFlag()
		{
			var result = (ExtQualifiedFlag & FCertificate.Extensions.Included) == ExtQualifiedFlag;
			return result;
		}
		
		public void SetQualifiedFlag(bool value)
		{
			if (value)
			{
				FCertificate.Extensions.Included = FCertificate.Extensions.Included | ExtQualifiedFlag;
			}
			else
			{
				FCertificate.Extensions.Included = FCertificate.Extensions.Included & ~ExtQualifiedFlag;
			}
		}
		
		/// <summary>
		/// Joins every alternative name through AlgorithmMapper.GetGeneralName, adding '|' before
		/// each name after the first, so no trimming is needed.
		/// </summary>
		public string GetSubjectAltNames()
		{
			int index = 0;
			string result = null;
			if ((ExtSubjectAlternativeName & FCertificate.Extensions.Included) == ExtSubjectAlternativeName)
			{
				if (FCertificate.Extensions.SubjectAlternativeName.Content.Count > 0)
				{
					result = AlgorithmMapper.GetGeneralName(FCertificate.Extensions.SubjectAlternativeName.Content[0]);
					for (index = 1; index <= FCertificate.Extensions.SubjectAlternativeName.Content.Count - 1; index++)
					{
						result = result + "|" + AlgorithmMapper.GetGeneralName(FCertificate.Extensions.SubjectAlternativeName.Content[index]);
					}
				}
				else
				{
					result = "";
				}
			}
			else
			{
				result = "";
			}
			return result;
		}
		
		public void SetSubjectAltNames(string value)
		{
			if ((value?.Length ?? 0) == 0)
			{
				FCertificate.Extensions.Included = FCertificate.Extensions.Included & ~ExtSubjectAlternativeName;
			}
			else
			{
				int index = 0;
				var parts = SBStrUtils.__Global.StringSplit(value, '|', true);
				if ((parts?.Length ?? 0) > 0)
				{
					FCertificate.Extensions.Included = FCertificate.Extensions.Included | ExtSubjectAlternativeName;
					// Old names are cleared so the list holds only the new parts, in order.
					FCertificate.Extensions.SubjectAlternativeName.Content.Clear();
					for (index = 0; index < parts.Length; index++)
					{
						int nameIndex = FCertificate.Extensions.SubjectAlternativeName.Content.Add();
						try
						{
							AlgorithmMapper.SetGeneralName(FCertificate.Extensions.SubjectAlternativeName.Content[nameIndex], parts[index]);
						}
						catch (System.Exception)
						{
							FCertificate.Extensions.Included = FCertificate.Extensions.Included & ~ExtSubjectAlternativeName;
							ErrorUtils.ThrowError(0x00100001, "Invalid extension value");
						}
					}
				}
				else
				{
					FCertificate.Extensions.Included = FCertificate.Extensions.Included & ~ExtSubjectAlternativeName;
				}
			}
		}
		
		/// <summary>
		/// Maps the statements to a code: 0 for absent or not compliant, 1 for compliant with SSCD,
		/// 2 for compliant without SSCD.
		/// </summary>
		public int GetQualifiedStatementsType()
		{
			int result;
			if ((ExtQualifiedStatements & FCertificate.Extensions.Included) == ExtQualifiedStatements)
			{
				if (FCertificate.Extensions.QualifiedStatements.EuQcCompliance)
				{
					if (FCertificate.Extensions.QualifiedStatements.EuQcSSCD)
						result = 0x00000001;
					else
						result = 0x00000002;
				}
				else
					result = 0x00000000;
			}
			else
				result = 0x00000000;
			return result;
		}
		
		/// <summary>
		/// Reverses the mapping in GetQualifiedStatementsType; code 2 sets compliance true and SSCD
		/// false, and any code other than 0, 1 or 2 raises error 0x00100004.
		/// </summary>
		public void SetQualifiedStatementsType(int value)
		{
			switch (value)
			{
				case 0x00000000:
					FCertificate.Extensions.Included = FCertificate.Extensions.Included & ~ExtQualifiedStatements;
					break;
				
				case 0x00000001:
					FCertificate.Extensions.Included = FCertificate.Extensions.Included | ExtQualifiedStatements;
					FCertificate.Extensions.QualifiedStatements.EuQcCompliance = true;
					FCertificate.Extensions.QualifiedStatements.EuQcSSCD = true;
					break;
				
				case (0x00000002):
					FCertificate.Extensions.Included = FCertificate.Extensions.Included | ExtQualifiedStatements;
					FCertificate.Extensions.QualifiedStatements.EuQcCompliance = true;
					FCertificate.Extensions.QualifiedStatements.EuQcSSCD = false;
					break;
				
				default:
					ErrorUtils.ThrowError(0x00100004, "Unsupported qualified statements");
					break;
			}
		}
		
		/// <summary>
		/// Builds an empty certificate valid from the current UTC time for one year; both caches
		/// start empty so their getters compute on first use.
		/// </summary>
		public CertificateInfo()
		{
			FCertificate = new SBX509Ex.TElX509CertificateEx(null);
			FCertificate.ValidFrom = SBDateUtils.__Global.DateTimeUtcNow();
			FCertificate.ValidTo = SBDateUtils.__Global.DateTimeAddYears(FCertificate.ValidFrom, 0x00000001);
			CurveNameCache = "";
			PublicKeyAlgorithmCache = "";
		}
		
		/// <summary>
		/// Every loading constructor creates an empty certificate, clears the caches, then has
		/// CrlLoader fill it; overloads without a password pass an empty one.
		/// </summary>
		[ActionAttribute("", true)]
		public CertificateInfo(string path)
		{
			FCertificate = new SBX509Ex.TElX509CertificateEx(null);
			CurveNameCache = "";
			PublicKeyAlgorithmCache = "";
			CrlLoader.LoadCertificate(FCertificate, path, "");
		}
		
		[ActionAttribute("", true)]
		public CertificateInfo(string path, string password)
		{
			FCertificate = new SBX509Ex.TElX509CertificateEx(null);
			CurveNameCache = "";
			PublicKeyAlgorithmCache = "";
			CrlLoader.LoadCertificate(FCertificate, path, password);
		}
		
		[ActionAttribute("", true)]
		public CertificateInfo(System.IO.Stream stream)
		{
			FCertificate = new SBX509Ex.TElX509CertificateEx(null);
			CurveNameCache = "";
			PublicKeyAlgorithmCache = "";
			CrlLoader.LoadCertificate(FCertificate, stream, "");
		}
		
		[ActionAttribute("", true)]
		public CertificateInfo(System.IO.Stream stream, string password)
		{
			FCertificate = new SBX509Ex.TElX509CertificateEx(null);
			CurveNameCache = "";
			PublicKeyAlgorithmCache = "";
			CrlLoader.LoadCertificate(FCertificate, stream, password);
		}
		
		[ActionAttribute("", true)]
		public CertificateInfo(byte[] buffer, int offset, int count)
		{
			FCertificate = new SBX509Ex.TElX509CertificateEx(null);
			CurveNameCache = "";
			PublicKeyAlgorithmCache = "";
			CrlLoader.LoadCertificate(FCertificate, buffer, offset, count, "");
		}
		
		[ActionAttribute("", true)]
		public CertificateInfo(byte[] buffer, int offset, int count, string password)
		{
			FCertificate = new SBX509Ex.TElX509CertificateEx(null);
			CurveNameCache = "";
			PublicKeyAlgorithmCache = "";
			CrlLoader.LoadCertificate(FCertificate, buffer, offset, count, password);
		}
		
		/// <summary>
		/// Loads the certificate and its private key from two separate buffer ranges, decoded with
		/// one password.
		/// </summary>
		[ActionAttribute("", true)]
		public CertificateInfo(byte[] certBuffer, int certOffset, int certCount, byte[] keyBuffer, int keyOffset, int keyCount, string password)
		{
			FCertificate = new SBX509Ex.TElX509CertificateEx(null);
			CurveNameCache = "";
			PublicKeyAlgorithmCache = "";
			CrlLoader.LoadCertificate(FCertificate, certBuffer, certOffset, certCount, keyBuffer, keyOffset, keyCount, password);
		}
		
		[ActionAttribute("", true)]
		public CertificateInfo(string certPath, string keyPath, string password)
		{
			FCertificate = new SBX509Ex.TElX509CertificateEx(null);
			CurveNameCache = "";
			PublicKeyAlgorithmCache = "";
			CrlLoader.LoadCertificate(FCertificate, certPath, keyPath, password);
		}
		
		[ActionAttribute("", true)]
		public CertificateInfo(System.IO.Stream certStream, System.IO.Stream keyStream, string password)
		{
			FCertificate = new SBX509Ex.TElX509CertificateEx(null);
			CurveNameCache = "";
			PublicKeyAlgorithmCache = "";
			CrlLoader.LoadCertificate(FCertificate, certStream, keyStream, password);
		}
		
		/// <summary>
		/// Frees the wrapped certificate before the base release; the item should not be used
		/// afterwards.
		/// </summary>
		public override void Release()
		{
			var instance = (object)FCertificate;
			ErrorUtils.FreeObject(ref instance);
			FCertificate = (SBX509Ex.TElX509CertificateEx)instance;
			base.Release();
		}
		
		/// <summary>
		/// A source that is not a CertificateInfo is rejected through ThrowInvalidAssignment before
		/// any cast.
		/// </summary>
		public override void CopyFrom(SettingsItem source)
		{
			var self = this;
			if (!(source is CertificateInfo))
			{
				ErrorUtils.ThrowInvalidAssignment();
			}
			// AssignCert copies the private key as well, and the caches are copied afterwards
			// because AssignCert leaves them unchanged.
			self.AssignCert((source as CertificateInfo).NativeCertificate);
			CurveNameCache = (source as CertificateInfo).CurveNameCache;
			PublicKeyAlgorithmCache = (source as CertificateInfo).PublicKeyAlgorithmCache;
		}
		
		/// <summary>
		/// Serializes the certificate again on each read through SaveToBytes.
		/// </summary>
		public byte[] CertificateBytes
		{
			get
			{
				var self = this;
				return self.SaveToBytes();
			}
		}
		
		public string CrlDistributionPoints
		{
			get
			{
				var self = this;
				return self.GetCrlDistributionPoints();
			}
			
			set
			{
				var self = this;
				self.SetCrlDistributionPoints(value);
			}
		}
		
		/// <summary>
		/// Reads the cached or computed curve name; writing only replaces the cache.
		/// </summary>
		public string CurveName
		{
			get
			{
				var self = this;
				return self.GetCurveName();
			}
			
			set
			{
				var self = this;
				self.SetCurveName(value);
			}
		}
		
		public byte[] PrivateKeyBytes
		{
			get
			{
				var self = this;
				return self.GetPrivateKeyBytes();
			}
		}
		
		public byte[] PublicKeyBlob
		{
			get
			{
				var self = this;
				return self.GetPublicKeyBlob();
			}
		}
		
		public bool KeyValid
		{
			get
			{
				var self = this;
				return self.IsKeyValid();
			}
		}
		
		public string PublicKeyAlgorithm
		{
			get
			{
				var self = this;
				return self.GetPublicKeyAlgorithmName();
			}
			
			set
			{
				var self = this;
				self.SetPublicKeyAlgorithmName(value);
			}
		}
		
		public string SignatureAlgorithmName
		{
			get
			{
				var self = this;
				return self.GetSignatureAlgorithmName();
			}
		}
		
		public string SignatureHashName
		{
			get
			{
				var self = this;
				return self.GetSignatureHashName();
			}
			
			set
			{
				var self = this;
				self.SetSignatureHashName(value);
			}
		}
		
		public int PublicKeySize
		{
			get
			{
				var self = this;
				return self.GetPublicKeySize();
			}
		}
		
		public byte[] RsaModulus
		{
			get
			{
				var self = this;
				return self.GetRsaModulus();
			}
		}
		
		public byte[] RsaExponent
		{
			get
			{
				var self = this;
				return self.GetRsaExponent();
			}
		}
		
		public byte[] Sha1Hash
		{
			get
			{
				var self = this;
				return self.GetSha1Hash();
			}
		}
		
		public byte[] KeySha1Hash
		{
			get
			{
				var self = this;
				return self.GetKeySha1Hash();
			}
		}
		
		public string PlaceholderText
		{
			get
			{
				var self = this;
				return self.GetPlaceholderText();
			}
		}
		
		public byte[] SerialNumber
		{
			get
			{
				var self = this;
				return self.GetSerialNumber();
			}
			
			set
			{
				var self = this;
				self.SetSerialNumber(value);
			}
		}
		
		public string ValidFrom
		{
			get
			{
				var self = this;
				return self.GetValidFromText();
			}
			
			set
			{
				var self = this;
				self.SetValidFromText(value);
			}
		}
		
		public string ValidTo
		{
			get
			{
				var self = this;
				return self.GetValidToText();
			}
			
			set
			{
				var self = this;
				self.SetValidToText(value);
			}
		}
		
		/// <summary>
		/// Reports whether the certificate holds a private key, through HasPrivateKey.
		/// </summary>
		public bool HasPrivateKey2
		{
			get
			{
				var self = this;
				return self.HasPrivateKey();
			}
		}
		
		public bool PrivateKeyExtractable
		{
			get
			{
				var self = this;
				return self.IsPrivateKeyExtractable();
			}
		}
		
		public bool SelfSigned
		{
			get
			{
				var self = this;
				return self.IsSelfSigned();
			}
		}
		
		public string OcspUrls
		{
			get
			{
				var self = this;
				return self.GetOcspUrls();
			}
			
			set
			{
				var self = this;
				self.SetOcspUrls(value);
			}
		}
		
		public string PolicyOids
		{
			get
			{
				var self = this;
				return self.GetPolicyOids();
			}
			
			set
			{
				var self = this;
				self.SetPolicyOids(value);
			}
		}
		
		public string IssuerFriendlyName
		{
			get
			{
				var self = this;
				return self.GetIssuerFriendlyName();
			}
		}
		
		public string IssuerDn
		{
			get
			{
				var self = this;
				return self.GetIssuerDn();
			}
			
			set
			{
				var self = this;
				self.SetIssuerDn(value);
			}
		}
		
		public string SubjectFriendlyName
		{
			get
			{
				var self = this;
				return self.GetSubjectFriendlyName();
			}
		}
		
		public string SubjectDn
		{
			get
			{
				var self = this;
				return self.GetSubjectDn();
			}
			
			set
			{
				var self = this;
				self.SetSubjectDn(value);
			}
		}
		
		public byte[] SubjectKeyId
		{
			get
			{
				var self = this;
				return self.GetSubjectKeyId();
			}
			
			set
			{
				var self = this;
				self.SetSubjectKeyId(value);
			}
		}
		
		public int KeyUsage
		{
			get
			{
				var self = this;
				return self.GetKeyUsage();
			}
			
			set
			{
				var self = this;
				self.SetKeyUsage(value);
			}
		}
		
		public bool QualifiedFlag
		{
			get
			{
				var self = this;
				return self.GetQualifiedFlag();
			}
			
			set
			{
				var self = this;
				self.SetQualifiedFlag(value);
			}
		}
		
		public string SubjectAltNames
		{
			get
			{
				var self = this;
				return self.GetSubjectAltNames();
			}
			
			set
			{
				var self = this;
				self.SetSubjectAltNames(value);
			}
		}

		[ElementNameAttribute("QualifiedStatementsType")]
		public int QualifiedStatementsType
		{
			get
			{
				var self = this;
				return self.GetQualifiedStatementsType();
			}
			
			set
			{
				var self = this;
				self.SetQualifiedStatementsType(value);
			}
		}
		
		[HiddenMemberAttribute("", "", "Storage", "-linux", "always_writable")]
		public int StorageFlags
		{
			get
			{
				var self = this;
				return self.GetStorageFlags();
			}
		}
		
		/// <summary>
		/// Exposes the owned object itself: changes through it change this item, and it becomes
		/// invalid after AssignCert or Release.
		/// </summary>
		[HiddenMemberAttribute(false)]
		public SBX509Ex.TElX509CertificateEx NativeCertificate
		{
			get
			{
				return FCertificate;
			}
		}
		
		/// <summary>
		/// Returns the cache as is, without computing it, so it may be empty before the getter has
		/// run.
		/// </summary>
		public string CachedPublicKeyAlgorithm
		{
			get
			{
				return PublicKeyAlgorithmCache;
			}
		}
		
		public string CachedCurveName
		{
			get
			{
				return CurveNameCache;
			}
		}
	}
}
