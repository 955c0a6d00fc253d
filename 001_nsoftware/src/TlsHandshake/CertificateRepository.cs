/*
 * Wraps one Windows X.509 certificate store and lets callers find, inspect, export, import, create
 * and delete certificates in it. Open must run first: it opens the store read-only into _store,
 * and most lookups walk that open store. FindCertificate picks one certificate, copies its details
 * into a ConnectionSettings2, and records the match, subject and key bytes in fields. FindByName,
 * FindByNameOrKey and every method built on them (key export, chain building, removal, request
 * signing) reuse that recorded match. Methods that change the store open their own read-write
 * store from the saved name and location, so the read-only _store is never written.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Security.Cryptography;
using Common;

namespace TlsHandshake
{
	internal class CertificateRepository : LicenseChecker, ICertificateStore, IDisposable
	{
		/// <summary>
		/// Result of the most recent FindCertificate call; CreateCertificateRequest reads the
		/// issuer name and display name back from it.
		/// </summary>
		private ConnectionSettings2 _certificateInfo;
		/// <summary>
		/// Match recorded by FindCertificate. While it is set, FindByName and FindByNameOrKey
		/// return it and ignore their arguments.
		/// </summary>
		private System.Security.Cryptography.X509Certificates.X509Certificate2 _selectedCertificate;
		/// <summary>
		/// Read-only store opened by Open and released by CloseStore; it is null before Open and
		/// after CloseStore.
		/// </summary>
		private System.Security.Cryptography.X509Certificates.X509Store _store;
		/// <summary>
		/// Subject from the last FindCertificate call, or the found certificate's reversed subject
		/// if none was given. ExportCertificate matches against it, and "*" matches every
		/// certificate there.
		/// </summary>
		private string _subject = "";
		/// <summary>
		/// Password given to Open. CreateCertificate and CreateCertificateFromTemplate use it to
		/// build and reload the generated PFX.
		/// </summary>
		private string _password = "";
		/// <summary>
		/// Store name and location are kept so that write operations can open a second, read-write
		/// store at the same place.
		/// </summary>
		private string _storeName = "";
		private System.Security.Cryptography.X509Certificates.StoreLocation _storeLocation = System.Security.Cryptography.X509Certificates.StoreLocation.CurrentUser;
		private byte[] _keyData = LicenseChecker.Empty;

		protected internal CertificateRepository()
			: base(new object())
		{
		}

		/// <summary>
		/// Closes the open store only on an explicit dispose, then lets the base class finish its
		/// own cleanup.
		/// </summary>
		public override void Dispose(bool disposing)
		{
			if (disposing)
			{
				CloseStore();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Location 0 selects the current user's stores and any other value selects the local
		/// machine's. The store is opened read-only, so add and remove operations open their own
		/// handles later.
		/// </summary>
		public virtual void Open(int location, byte[] storeName, string password)
		{
			_password = password;
			_storeLocation = location == 0 ? System.Security.Cryptography.X509Certificates.StoreLocation.CurrentUser : System.Security.Cryptography.X509Certificates.StoreLocation.LocalMachine;
			_storeName = StringUtil.DecodeText(storeName);
			_store = new System.Security.Cryptography.X509Certificates.X509Store(_storeName, _storeLocation);
			_store.Open(System.Security.Cryptography.X509Certificates.OpenFlags.ReadOnly);
		}

		/// <summary>
		/// Can be called repeatedly: after the first call _store is null and later calls do
		/// nothing.
		/// </summary>
		public virtual void CloseStore()
		{
			if (_store != null)
			{
				_store.Close();
				_store = null;
			}
		}

		/// <summary>
		/// Each shortcut sends a single criterion to FindCertificate and leaves the others empty.
		/// That choice decides which matching branch the loop takes.
		/// </summary>
		public virtual ConnectionSettings2 FindByThumbprint(string thumbprint)
		{
			return FindCertificate("", "", "", null, thumbprint);
		}

		public virtual ConnectionSettings2 FindByKeyData(string subject, Byte[] encoded)
		{
			return FindCertificate("", "", subject, encoded, null);
		}

		public virtual ConnectionSettings2 FindByIssuerAndSerial(string issuer, string serialNumber)
		{
			return FindCertificate(issuer, serialNumber, "", null, null);
		}

		/// <summary>
		/// Scans every certificate in the open store and keeps the last one that matches. The
		/// criteria are tried in priority order: a thumbprint if one is given; otherwise issuer and
		/// serial number together; otherwise an exact subject; otherwise a subject that DnContains
		/// accepts, but only while nothing has matched yet; otherwise encoded certificate bytes. On
		/// no match it returns an empty ConnectionSettings2 and leaves _selectedCertificate null.
		/// </summary>
		public virtual ConnectionSettings2 FindCertificate(string issuer, string serialNumber, string subject, Byte[] encoded, string thumbprint)
		{
			System.Security.Cryptography.X509Certificates.X509Certificate2 found = null;
			// Clears the previous selection first, so a failed search does not leave an older
			// certificate selected for FindByName.
			_selectedCertificate = null;
			_subject = subject;
			_keyData = StringUtil.CloneBytes(encoded);
			string hashAlgorithm = null;
			// The hex length picks the hash. For example, a 40-character thumbprint selects SHA1
			// and a 64-character one selects SHA256. Any length other than 32, 40 or 64 throws 272
			// before the store is read.
			if (thumbprint != null && thumbprint.Length > 0)
			{
				// Lower-casing here pairs with the lower-cased candidate.Thumbprint below, so a
				// thumbprint written in upper-case hex still matches.
				thumbprint = thumbprint.ToLower();
				if (thumbprint.Length == 32)
				{
					hashAlgorithm = "MD5";
				}
				else if (thumbprint.Length == 40)
				{
					hashAlgorithm = "SHA1";
				}
				else if (thumbprint.Length == 64)
				{
					hashAlgorithm = "SHA256";
				}
				else
				{
					throw new MailException(272, "Unsupported thumbprint hash algorithm.");
				}
			}
			for (int index = 0; index < _store.Certificates.Count; index++)
			{
				System.Security.Cryptography.X509Certificates.X509Certificate2 candidate = _store.Certificates[index];
				if ((thumbprint != null && thumbprint.Length > 0))
				{
					// For SHA1 the store's own Thumbprint property is compared first. Every other
					// case, and a SHA1 mismatch, falls through to
					// CertificateHelper.DecryptWithAlgorithm over the raw certificate bytes.
					if (hashAlgorithm.Equals("SHA1") && candidate.Thumbprint.ToLower().Equals(thumbprint))
					{
						found = candidate;
					}
					else if (CertificateHelper.DecryptWithAlgorithm(hashAlgorithm, candidate.RawData).Equals(thumbprint))
					{
						found = candidate;
					}
				}
				else if (issuer.Length > 0 && serialNumber.Length > 0)
				{
					if (issuer.Equals(candidate.Issuer) && serialNumber.Equals(candidate.SerialNumber))
					{
						found = candidate;
					}
				}
				else if (subject.Length > 0 && subject.Equals(candidate.Subject))
				{
					found = candidate;
				}
				else if (found == null && subject.Length > 0 && CertificateHelper.DnContains(subject, candidate.Subject))
				{
					found = candidate;
				}
				else if (StringUtil.BytesEqual(CertificateHelper.StripPemEncoding(encoded), candidate.Export(System.Security.Cryptography.X509Certificates.X509ContentType.Cert)))
				{
					found = candidate;
				}
			}
			// A new settings object is built on every call, so fields set by an earlier search do
			// not carry over.
			_certificateInfo = new ConnectionSettings2();
			if ((found == null))
			{
				return _certificateInfo;
			}
			// Each setter receives one derived value. These include raw DER bytes, formatted
			// validity dates, extensions, reversed issuer and subject names, their raw name text,
			// display name, key algorithm and length, serial number, signature algorithm, three
			// digests, version and friendly name.
			_certificateInfo.SetSecretKey(StringUtil.CloneBytes(found.RawData));
			_certificateInfo.SetHost(FormatNotBefore(found));
			_certificateInfo.SetUserName(FormatNotAfter(found));
			_certificateInfo.SetOptions(BuildExtensions(found));
			_certificateInfo.SetPassword(ReverseDistinguishedName(found.Issuer));
			_certificateInfo.SetLabel(CertificateHelper.BytesToString(found.IssuerName.RawData, true));
			_certificateInfo.SetResource(GetDisplayName(found));
			_certificateInfo.SetDomain(GetKeyAlgorithmName(found));
			_certificateInfo.SetPort(GetKeyLength(found));
			_certificateInfo.SetMechanism(found.SerialNumber);
			_certificateInfo.SetRealm(GetSignatureAlgorithm(found));
			// The reversed subject stored with SetNonce is read back through GetNonce. It fills in
			// _subject below and gives the issuer name in CreateCertificateRequest.
			_certificateInfo.SetNonce(ReverseDistinguishedName(found.Subject));
			_certificateInfo.SetIdentifier(CertificateHelper.BytesToString(found.SubjectName.RawData, true));
			_certificateInfo.SetToken(CertificateHelper.DecryptWithAlgorithm("MD5", found.RawData));
			_certificateInfo.SetLanguage(CertificateHelper.DecryptWithAlgorithm("SHA1", found.RawData));
			_certificateInfo.SetSubject(CertificateHelper.DecryptWithAlgorithm("SHA256", found.RawData));
			_certificateInfo.SetLocation(GetVersionName(found));
			_certificateInfo.SetComment(found.FriendlyName);
			_selectedCertificate = found;
			// A search by thumbprint or by issuer and serial gives no subject. The matched
			// certificate's reversed subject then becomes _subject, so ExportCertificate and the
			// key lookups can still find the certificate.
			if (String.IsNullOrEmpty(_subject))
			{
				_subject = _certificateInfo.GetNonce();
			}
			return _certificateInfo;
		}

		/// <summary>
		/// Reverses the order of the ", "-separated parts of a distinguished name and trims commas
		/// from each part. Trace: "CN=a, O=b, C=US" builds "CN=a", then "O=b, CN=a", then "C=US,
		/// O=b, CN=a". Separators without a following space are not split.
		/// </summary>
		private string ReverseDistinguishedName(string name)
		{
			string[] parts = name.Split(new string[1] { ", " }, StringSplitOptions.RemoveEmptyEntries);
			name = "";
			for (int index = 0; index < parts.Length; index++)
			{
				name = (name.Length > 0 ? parts[index].Trim(',') + ", " : parts[index].Trim(',')) + name;
			}
			return name;
		}

		/// <summary>
		/// Resolves the certificate through FindByName, which may return the current selection, and
		/// then deletes by thumbprint. If nothing resolves, it deletes every certificate whose
		/// friendly name or subject equals name exactly. The work happens in a separate read-write
		/// store.
		/// </summary>
		public virtual void RemoveCertificate(string name)
		{
			System.Security.Cryptography.X509Certificates.X509Certificate2 certificate = FindByName(name);
			string thumbprint = certificate != null ? certificate.Thumbprint : "";
			System.Security.Cryptography.X509Certificates.X509Store store = new System.Security.Cryptography.X509Certificates.X509Store(_storeName, _storeLocation);
			store.Open(System.Security.Cryptography.X509Certificates.OpenFlags.ReadWrite);
			foreach (System.Security.Cryptography.X509Certificates.X509Certificate2 candidate in store.Certificates)
			{
				if (thumbprint.Length > 0)
				{
					if (candidate.Thumbprint == thumbprint)
					{
						store.Remove(candidate);
					}
				}
				else if (name.Equals(candidate.FriendlyName) ||
						name.Equals(candidate.Subject))
				{
					store.Remove(candidate);
				}
			}
			store.Close();
		}

		/// <summary>
		/// Both dates use the pattern day-abbreviated month-four-digit year followed by 24-hour
		/// time, through DateTimeValue.FormatDate.
		/// </summary>
		protected internal string FormatNotBefore(System.Security.Cryptography.X509Certificates.X509Certificate2 certificate)
		{
			return DateTimeValue.FormatDate(certificate.NotBefore, "dd-MMM-yyyy HH:mm:ss");
		}

		protected internal string FormatNotAfter(System.Security.Cryptography.X509Certificates.X509Certificate2 certificate)
		{
			return DateTimeValue.FormatDate(certificate.NotAfter, "dd-MMM-yyyy HH:mm:ss");
		}

		/// <summary>
		/// Copies every extension as an OID, raw value and criticality flag, in the certificate's
		/// own order.
		/// </summary>
		protected internal ObjectList BuildExtensions(System.Security.Cryptography.X509Certificates.X509Certificate2 certificate)
		{
			ObjectList extensions = new ObjectList();
			for (int index = 0; index < certificate.Extensions.Count; index++)
			{
				System.Security.Cryptography.X509Certificates.X509Extension extension = certificate.Extensions[index];
				extensions.Add(new NamedBlob(extension.Oid.Value, extension.RawData, extension.Critical));
			}
			return extensions;
		}

		/// <summary>
		/// Returns the friendly name when one is set, and falls back to the full subject string
		/// otherwise.
		/// </summary>
		protected internal string GetDisplayName(System.Security.Cryptography.X509Certificates.X509Certificate2 certificate)
		{
			if (certificate.FriendlyName.Length > 0)
			{
				return certificate.FriendlyName;
			}
			return certificate.Subject;
		}

		/// <summary>
		/// Tries RSA first and then DSA, and returns null for any other key type or when no private
		/// key is reachable. Each GetXPrivateKey call is made twice: once to test and once to
		/// return.
		/// </summary>
		private static AsymmetricAlgorithm GetPrivateKeyAlgorithm(System.Security.Cryptography.X509Certificates.X509Certificate2 certificate)
		{
			if (System.Security.Cryptography.X509Certificates.RSACertificateExtensions.GetRSAPrivateKey(certificate) != null)
			{
				return System.Security.Cryptography.X509Certificates.RSACertificateExtensions.GetRSAPrivateKey(certificate);
			}
			if (System.Security.Cryptography.X509Certificates.DSACertificateExtensions.GetDSAPrivateKey(certificate) != null)
			{
				return System.Security.Cryptography.X509Certificates.DSACertificateExtensions.GetDSAPrivateKey(certificate);
			}
			return null;
		}

		/// <summary>
		/// Returns a copy of the certificate carrying the given RSA or DSA key. Any other key type
		/// yields null.
		/// </summary>
		private static System.Security.Cryptography.X509Certificates.X509Certificate2 AttachPrivateKey(System.Security.Cryptography.X509Certificates.X509Certificate2 certificate, AsymmetricAlgorithm key)
		{
			if (key is System.Security.Cryptography.RSA)
			{
				return System.Security.Cryptography.X509Certificates.RSACertificateExtensions.CopyWithPrivateKey(certificate, (System.Security.Cryptography.RSA)key);
			}
			if (key is System.Security.Cryptography.DSA)
			{
				return System.Security.Cryptography.X509Certificates.DSACertificateExtensions.CopyWithPrivateKey(certificate, (System.Security.Cryptography.DSA)key);
			}
			return null;
		}

		/// <summary>
		/// Mirrors GetPrivateKeyAlgorithm for public keys, so the result is an RSA key, a DSA key,
		/// or null.
		/// </summary>
		private static AsymmetricAlgorithm GetPublicKeyAlgorithm(System.Security.Cryptography.X509Certificates.X509Certificate2 certificate)
		{
			if (System.Security.Cryptography.X509Certificates.RSACertificateExtensions.GetRSAPublicKey(certificate) != null)
			{
				return System.Security.Cryptography.X509Certificates.RSACertificateExtensions.GetRSAPublicKey(certificate);
			}
			if (System.Security.Cryptography.X509Certificates.DSACertificateExtensions.GetDSAPublicKey(certificate) != null)
			{
				return System.Security.Cryptography.X509Certificates.DSACertificateExtensions.GetDSAPublicKey(certificate);
			}
			return null;
		}

		/// <summary>
		/// Returns the recorded selection whenever there is one. Otherwise it returns the last
		/// store certificate whose friendly name or subject equals name exactly, and null for an
		/// empty name.
		/// </summary>
		private System.Security.Cryptography.X509Certificates.X509Certificate2 FindByName(string name)
		{
			if (_selectedCertificate != null)
			{
				return _selectedCertificate;
			}
			if (String.IsNullOrEmpty(name))
			{
				return null;
			}
			System.Security.Cryptography.X509Certificates.X509Certificate2 certificate = null;
			for (int index = 0; index < _store.Certificates.Count; index++)
			{
				System.Security.Cryptography.X509Certificates.X509Certificate2 candidate = _store.Certificates[index];
				if (name.Equals(candidate.FriendlyName) || name.Equals(candidate.Subject))
				{
					certificate = candidate;
				}
			}
			return certificate;
		}

		/// <summary>
		/// Same cache rule as FindByName. Without a selection, an exact subject match, a DnContains
		/// match (only while none is found yet) or equal public key bytes each count, and the last
		/// match in store order wins.
		/// </summary>
		private System.Security.Cryptography.X509Certificates.X509Certificate2 FindByNameOrKey(string name, Byte[] keyData)
		{
			if (_selectedCertificate != null)
			{
				return _selectedCertificate;
			}
			System.Security.Cryptography.X509Certificates.X509Certificate2 certificate = null;
			for (int index = 0; index < _store.Certificates.Count; index++)
			{
				System.Security.Cryptography.X509Certificates.X509Certificate2 candidate = _store.Certificates[index];
				if (name.Equals(candidate.Subject))
				{
					certificate = candidate;
				}
				else if (certificate == null && CertificateHelper.DnContains(name, candidate.Subject))
				{
					certificate = candidate;
				}
				else if (StringUtil.BytesEqual(keyData, candidate.PublicKey.EncodedKeyValue.RawData))
				{
					certificate = candidate;
				}
			}
			return certificate;
		}

		public Boolean HasPrivateKey(string name)
		{
			System.Security.Cryptography.X509Certificates.X509Certificate2 certificate = FindByName(name);
			return (certificate != null && certificate.HasPrivateKey);
		}

		/// <summary>
		/// Reports where the private key lives: a CryptoAPI key gives its container name and a CNG
		/// key gives its key name. Any other key, or no certificate, gives an empty string.
		/// </summary>
		public string GetKeyContainerName(string name)
		{
			System.Security.Cryptography.X509Certificates.X509Certificate2 certificate = FindByName(name);
			if (certificate != null)
			{
				AsymmetricAlgorithm key = GetPrivateKeyAlgorithm(certificate);
				if (key is ICspAsymmetricAlgorithm)
				{
					return ((ICspAsymmetricAlgorithm)key).CspKeyContainerInfo.KeyContainerName;
				}
				if (key is RSACng)
				{
					return ((RSACng)key).Key.KeyName;
				}
				if (key is DSACng)
				{
					return ((DSACng)key).Key.KeyName;
				}
			}
			return "";
		}

		/// <summary>
		/// Rebuilds a PEM "PUBLIC KEY" block for RSA or DSA certificates and returns "" for any
		/// other algorithm. GetPublicKey returns only the key contents, so the SubjectPublicKeyInfo
		/// around them is rebuilt here.
		/// </summary>
		public string GetPublicKeyPem(string name, Byte[] keyData)
		{
			System.Security.Cryptography.X509Certificates.X509Certificate2 certificate = FindByNameOrKey(name, keyData);
			if (certificate != null)
			{
				if (certificate.PublicKey.Oid.Value.Equals("1.2.840.113549.1.1.1"))
				{
					Byte[] publicKey = certificate.GetPublicKey();
					// DER bit strings begin with an unused-bits count. The extra leading byte,
					// left at zero, provides it, so a 270-byte key becomes a 271-byte bit string.
					Byte[] keyBits = new Byte[publicKey.Length + 1];
					Array.Copy(publicKey, 0, keyBits, 1, publicKey.Length);
					return StringUtil.ToText(StringUtil.PemEncode(new SubjectPublicKeyInfo
					{
						Algorithm = { ObjectId = { Value = "1.2.840.113549.1.1.1" } },
						KeyBits = { Data = keyBits }
					}.Encode(), "PUBLIC KEY"));
				}
				else if (certificate.PublicKey.Oid.Value.Equals("1.2.840.10040.4.1"))
				{
					// DSA keys also carry domain parameters. They are parsed as a SEQUENCE (tag
					// 0x30) from the certificate and placed in the algorithm identifier.
					AsnElement parameters = new AsnElement();
					parameters.SetTag(0x30);
					parameters.Decode(certificate.PublicKey.EncodedParameters.RawData);
					Byte[] publicKey = certificate.GetPublicKey();
					Byte[] keyBits = new Byte[publicKey.Length + 1];
					Array.Copy(publicKey, 0, keyBits, 1, publicKey.Length);
					SubjectPublicKeyInfo keyInfo = new SubjectPublicKeyInfo();
					keyInfo.Algorithm.ObjectId.Value = "1.2.840.10040.4.1";
					keyInfo.Algorithm.Parameters.IsPresent = true;
					keyInfo.Algorithm.Parameters.Tag = 0x30;
					keyInfo.Algorithm.Parameters = parameters;
					keyInfo.KeyBits.Data = keyBits;
					return StringUtil.ToText(StringUtil.PemEncode(keyInfo.Encode(), "PUBLIC KEY"));
				}
			}
			return "";
		}

		/// <summary>
		/// Maps the RSA and DSA algorithm OIDs to the names stored in ConnectionSettings2. Any
		/// other OID gives "".
		/// </summary>
		protected internal string GetKeyAlgorithmName(System.Security.Cryptography.X509Certificates.X509Certificate2 certificate)
		{
			string algorithm = certificate.GetKeyAlgorithm();
			if (algorithm.Equals("1.2.840.113549.1.1.1"))
			{
				return "RSA_RSA";
			}
			if (algorithm.Equals("1.2.840.10040.4.1"))
			{
				return "X957_DSA";
			}
			return "";
		}

		/// <summary>
		/// Parses the raw certificate with CertificateData to read the key size. Any exception
		/// while parsing or measuring results in 0.
		/// </summary>
		protected internal int GetKeyLength(System.Security.Cryptography.X509Certificates.X509Certificate2 certificate)
		{
			try
			{
				CertificateData data = new CertificateData(certificate.RawData);
				return data.KeyInfo.GetKeyLength();
			}
			catch (Exception)
			{
			}
			return 0;
		}

		protected internal string GetSignatureAlgorithm(System.Security.Cryptography.X509Certificates.X509Certificate2 certificate)
		{
			return CertificateHelper.MapSignatureOid(certificate.SignatureAlgorithm.Value);
		}

		/// <summary>
		/// Maps the certificate version number 1, 2 or 3 to "V1", "V2" or "V3", and any other
		/// number to "".
		/// </summary>
		protected internal string GetVersionName(System.Security.Cryptography.X509Certificates.X509Certificate2 certificate)
		{
			switch (certificate.Version)
			{
				case 1:
					return "V1";
				case 2:
					return "V2";
				case 3:
					return "V3";
				default:
					return "";
			}
		}

		/// <summary>
		/// Sends each certificate in the open store, in store order, to the manager as PEM with its
		/// parsed key name, issuer, serial number and private-key flag. It awaits each call before
		/// moving on.
		/// </summary>
		public virtual async System.Threading.Tasks.Task ImportCertificatesAsync(CertificateManager manager, System.Threading.CancellationToken cancellationToken)
		{
			for (int index = 0; index < _store.Certificates.Count; index++)
			{
				byte[] pem = StringUtil.PemEncode(_store.Certificates[index].RawData, "CERTIFICATE");
				Certificate2 parsed = new Certificate2(pem);
				await manager.LogCertListAsync(pem, parsed.GetKeyName(), parsed.GetIssuer(), parsed.GetSerialNumber(), _store.Certificates[index].HasPrivateKey, cancellationToken);
			}
		}

		/// <summary>
		/// Exports the private parameters of the certificate FindByName resolves into this
		/// library's RSA or DSA key object. ExportParameters(true) needs an exportable key. The
		/// method returns null when no certificate or no supported private key is found.
		/// </summary>
		public AsymmetricKey ExportPrivateKey(string name)
		{
			System.Security.Cryptography.X509Certificates.X509Certificate2 certificate = FindByName(name);
			if (certificate != null)
			{
				AsymmetricAlgorithm key = GetPrivateKeyAlgorithm(certificate);
				if (key is System.Security.Cryptography.RSA)
				{
					System.Security.Cryptography.RSAParameters rsaParameters = (key as System.Security.Cryptography.RSA).ExportParameters(true);
					KeyParameters keySpec = new RsaKeySpecification(new BigNumber(1, rsaParameters.Modulus), new BigNumber(1, rsaParameters.Exponent), new BigNumber(1, rsaParameters.D), new BigNumber(1, rsaParameters.P), new BigNumber(1, rsaParameters.Q), new BigNumber(1, rsaParameters.DP), new BigNumber(1, rsaParameters.DQ), new BigNumber(1, rsaParameters.InverseQ));
					return KeyEncoderFactory.GetInstance("RSA").GeneratePrivate(keySpec);
				}
				else if (key is System.Security.Cryptography.DSA)
				{
					System.Security.Cryptography.DSAParameters dsaParameters = (key as System.Security.Cryptography.DSA).ExportParameters(true);
					KeyParameters keySpec = new DsaKeySpecification(new BigNumber(1, dsaParameters.X), new BigNumber(1, dsaParameters.P), new BigNumber(1, dsaParameters.Q), new BigNumber(1, dsaParameters.G));
					return KeyEncoderFactory.GetInstance("DSA").GeneratePrivate(keySpec);
				}
			}
			return null;
		}

		/// <summary>
		/// Public-key counterpart of ExportPrivateKey, resolved through FindByNameOrKey. RSA uses
		/// modulus and exponent, and DSA uses Y, P, Q and G.
		/// </summary>
		public CertificateResult ExportPublicKey(string name, Byte[] keyData)
		{
			System.Security.Cryptography.X509Certificates.X509Certificate2 certificate = FindByNameOrKey(name, keyData);
			if (certificate != null)
			{
				AsymmetricAlgorithm key = GetPublicKeyAlgorithm(certificate);
				if (key is System.Security.Cryptography.RSA)
				{
					System.Security.Cryptography.RSAParameters rsaParameters = (key as System.Security.Cryptography.RSA).ExportParameters(false);
					BigNumber modulus = new BigNumber(1, rsaParameters.Modulus);
					BigNumber exponent = new BigNumber(1, rsaParameters.Exponent);
					KeyParameters keySpec = new RsaPublicKey(modulus, exponent);
					return KeyEncoderFactory.GetInstance("RSA").GeneratePublic(keySpec);
				}
				else if (key is System.Security.Cryptography.DSA)
				{
					System.Security.Cryptography.DSAParameters dsaParameters = (key as System.Security.Cryptography.DSA).ExportParameters(false);
					BigNumber y = new BigNumber(1, dsaParameters.Y);
					BigNumber p = new BigNumber(1, dsaParameters.P);
					BigNumber q = new BigNumber(1, dsaParameters.Q);
					BigNumber g = new BigNumber(1, dsaParameters.G);
					KeyParameters keySpec = new DsaPublicKey(y, p, q, g);
					return KeyEncoderFactory.GetInstance("DSA").GeneratePublic(keySpec);
				}
			}
			return null;
		}

		/// <summary>
		/// No native handle is kept: the handle is always zero, setting one always throws, and the
		/// key size is reported as -1.
		/// </summary>
		public IntPtr GetHandle()
		{
			return IntPtr.Zero;
		}

		public void SetHandle(IntPtr handle)
		{
			throw new MailException(StatusCode, "Functionality not available");
		}

		public int GetKeySize()
		{
			return -1;
		}

		/// <summary>
		/// The first entry is the certificate FindByName resolves, followed by whatever BuildChain
		/// appends. If nothing resolves, the array is built from an empty list.
		/// </summary>
		public Certificate2[] GetCertificateChain(string name)
		{
			ObjectList chain = new ObjectList();
			System.Security.Cryptography.X509Certificates.X509Certificate2 certificate = FindByName(name);
			if ((certificate != null))
			{
				byte[] pem = StringUtil.PemEncode(certificate.RawData, "CERTIFICATE");
				chain.Add(new Certificate2(pem));
				BuildChain(certificate, chain);
			}
			return CertificateHelper.ToStoreEntryArray(chain);
		}

		/// <summary>
		/// Walks up the chain recursively and stops at a certificate whose subject equals its
		/// issuer. For each level it searches current-user stores first, then local-machine stores.
		/// It takes the first certificate whose subject equals the issuer and that
		/// VerifyCertificateBytes accepts, adds it, recurses from it and returns. If no such
		/// certificate is found, the chain simply ends.
		/// </summary>
		private void BuildChain(System.Security.Cryptography.X509Certificates.X509Certificate2 certificate, ObjectList chain)
		{
			string subject = certificate.Subject;
			string issuer = certificate.Issuer;
			if ((subject.Equals(issuer)))
			{
				return;
			}
			CertificateManager manager = new CertificateManager(null, new Object());
			string[] userStores = null;
			if (CanEnumerateStores())
			{
				userStores = StringUtil.Split(SyncExtensions.WaitSyncResult<string>(manager.GetCurrentUserStoresAsync()), ListSeparator, true, false);
			}
			else
			{
				// Fixed list of current-user store names, used when the stores cannot be listed.
				userStores = new string[8] { "My", "AddressBook", "AuthRoot", "CertificateAuthority", "TrustedPeople", "TrustedPublisher", "Root", "Intermediate" };
			}
			for (int storeIndex = 0; storeIndex < userStores.Length; storeIndex++)
			{
				System.Security.Cryptography.X509Certificates.X509Store store = new System.Security.Cryptography.X509Certificates.X509Store(userStores[storeIndex], System.Security.Cryptography.X509Certificates.StoreLocation.CurrentUser);
				store.Open(System.Security.Cryptography.X509Certificates.OpenFlags.ReadOnly);
				foreach (System.Security.Cryptography.X509Certificates.X509Certificate2 candidate in store.Certificates)
				{
					if (issuer.Equals(candidate.Subject))
					{
						byte[] pem = StringUtil.PemEncode(candidate.RawData, "CERTIFICATE");
						store.Close();
						if (CertificateHelper.VerifyCertificateBytes(certificate.RawData, pem))
						{
							chain.Add(new Certificate2(pem));
							BuildChain(candidate, chain);
							return;
						}
					}
				}
				store.Close();
			}
			string[] machineStores = null;
			if (CanEnumerateStores())
			{
				machineStores = StringUtil.Split(SyncExtensions.WaitSyncResult<string>(manager.GetLocalMachineStoresAsync()), ListSeparator, true, false);
			}
			else
			{
				// Without store listing, only the machine Root store is searched.
				machineStores = new string[1] { "Root" };
			}
			for (int storeIndex = 0; storeIndex < machineStores.Length; storeIndex++)
			{
				System.Security.Cryptography.X509Certificates.X509Store store = new System.Security.Cryptography.X509Certificates.X509Store(machineStores[storeIndex], System.Security.Cryptography.X509Certificates.StoreLocation.LocalMachine);
				store.Open(System.Security.Cryptography.X509Certificates.OpenFlags.ReadOnly);
				foreach (System.Security.Cryptography.X509Certificates.X509Certificate2 candidate in store.Certificates)
				{
					if (issuer.Equals(candidate.Subject))
					{
						byte[] pem = StringUtil.PemEncode(candidate.RawData, "CERTIFICATE");
						store.Close();
						if (CertificateHelper.VerifyCertificateBytes(certificate.RawData, pem))
						{
							chain.Add(new Certificate2(pem));
							BuildChain(candidate, chain);
							return;
						}
					}
				}
				store.Close();
			}
		}

		/// <summary>
		/// CertificateHelper.ConvertKeyData generates the certificate and key as PFX bytes
		/// protected by _password. They are reloaded with the same password, or with null if it is
		/// empty, and added to the store. The key is loaded exportable, persisted, and kept in the
		/// machine or user key set to match the open store's location.
		/// </summary>
		public void CreateCertificate(string subject, int keyLength, int serialNumber, int validityDays, Certificate2 issuer, ConnectionSettings2 settings, ObjectList extensions, string keyName, int keyUsage, string extendedKeyUsage, string keyAlgorithm, string hashAlgorithm, string extraOptions)
		{
			Byte[] pfxData = CertificateHelper.ConvertKeyData(subject, keyLength, _password, serialNumber, validityDays, issuer, settings, extensions, keyUsage, extendedKeyUsage, keyAlgorithm, hashAlgorithm, extraOptions);
			System.Security.Cryptography.X509Certificates.X509Certificate2 certificate = null;
			if (_password.Length > 0)
			{
				certificate = new System.Security.Cryptography.X509Certificates.X509Certificate2(pfxData, _password, System.Security.Cryptography.X509Certificates.X509KeyStorageFlags.Exportable | System.Security.Cryptography.X509Certificates.X509KeyStorageFlags.PersistKeySet | (_store.Location == System.Security.Cryptography.X509Certificates.StoreLocation.LocalMachine ? System.Security.Cryptography.X509Certificates.X509KeyStorageFlags.MachineKeySet : System.Security.Cryptography.X509Certificates.X509KeyStorageFlags.UserKeySet));
			}
			else
			{
				certificate = new System.Security.Cryptography.X509Certificates.X509Certificate2(pfxData, (string)null, System.Security.Cryptography.X509Certificates.X509KeyStorageFlags.Exportable | System.Security.Cryptography.X509Certificates.X509KeyStorageFlags.PersistKeySet | (_store.Location == System.Security.Cryptography.X509Certificates.StoreLocation.LocalMachine ? System.Security.Cryptography.X509Certificates.X509KeyStorageFlags.MachineKeySet : System.Security.Cryptography.X509Certificates.X509KeyStorageFlags.UserKeySet));
			}
			AddToStore(certificate);
		}

		/// <summary>
		/// Exports the first certificate in the configured store whose subject matches _subject
		/// ("*" matches all). PFX export with the private key is tried first, and if it throws, a
		/// plain DER certificate is returned instead. An empty password is passed as null, and no
		/// match returns LicenseChecker.Empty.
		/// </summary>
		public Byte[] ExportCertificate(string password)
		{
			Byte[] exported = LicenseChecker.Empty;
			System.Security.Cryptography.X509Certificates.X509Store store = new System.Security.Cryptography.X509Certificates.X509Store(_storeName, _storeLocation);
			store.Open(System.Security.Cryptography.X509Certificates.OpenFlags.ReadOnly);
			for (int index = 0; index < store.Certificates.Count; index++)
			{
				System.Security.Cryptography.X509Certificates.X509Certificate2 candidate = store.Certificates[index];
				if (_subject.Equals("*") ||
					CertificateHelper.DnContains(_subject, candidate.Subject))
				{
					try
					{
						exported = candidate.Export(System.Security.Cryptography.X509Certificates.X509ContentType.Pfx, (password.Length == 0 ? null : password));
						break;
					}
					catch
					{
						exported = candidate.Export(System.Security.Cryptography.X509Certificates.X509ContentType.Cert, (password.Length == 0 ? null : password));
						break;
					}
				}
			}
			store.Close();
			return exported;
		}

		/// <summary>
		/// Input may be raw PFX bytes or Base64 text of them. If the text passes IsBase64Text it is
		/// decoded first. The storage flags follow the same rules as CreateCertificate.
		/// </summary>
		public void ImportPfx(Byte[] data, string password, string name)
		{
			string text = StringUtil.BytesToText(data);
			if (CertificateHelper.IsBase64Text(text))
			{
				data = StringUtil.FromBase64(text);
			}
			System.Security.Cryptography.X509Certificates.X509Certificate2 certificate = new System.Security.Cryptography.X509Certificates.X509Certificate2(data, (password.Length == 0 ? null : password), System.Security.Cryptography.X509Certificates.X509KeyStorageFlags.Exportable | System.Security.Cryptography.X509Certificates.X509KeyStorageFlags.PersistKeySet | (_store.Location == System.Security.Cryptography.X509Certificates.StoreLocation.LocalMachine ? System.Security.Cryptography.X509Certificates.X509KeyStorageFlags.MachineKeySet : System.Security.Cryptography.X509Certificates.X509KeyStorageFlags.UserKeySet));
			AddToStore(certificate);
		}

		/// <summary>
		/// Same as CreateCertificate, except that an empty key algorithm is passed to
		/// ConvertKeyData.
		/// </summary>
		public void CreateCertificateFromTemplate(string subject, int keyLength, int serialNumber, int validityDays, Certificate2 issuer, ConnectionSettings2 settings, ObjectList extensions, string keyName, int keyUsage, string extendedKeyUsage, string hashAlgorithm, string extraOptions)
		{
			Byte[] pfxData = CertificateHelper.ConvertKeyData(subject, keyLength, _password, serialNumber, validityDays, issuer, settings, extensions, keyUsage, extendedKeyUsage, "", hashAlgorithm, extraOptions);
			System.Security.Cryptography.X509Certificates.X509Certificate2 certificate = null;
			if (_password.Length > 0)
			{
				certificate = new System.Security.Cryptography.X509Certificates.X509Certificate2(pfxData, _password, System.Security.Cryptography.X509Certificates.X509KeyStorageFlags.Exportable | System.Security.Cryptography.X509Certificates.X509KeyStorageFlags.PersistKeySet | (_store.Location == System.Security.Cryptography.X509Certificates.StoreLocation.LocalMachine ? System.Security.Cryptography.X509Certificates.X509KeyStorageFlags.MachineKeySet : System.Security.Cryptography.X509Certificates.X509KeyStorageFlags.UserKeySet));
			}
			else
			{
				certificate = new System.Security.Cryptography.X509Certificates.X509Certificate2(pfxData, (string)null, System.Security.Cryptography.X509Certificates.X509KeyStorageFlags.Exportable | System.Security.Cryptography.X509Certificates.X509KeyStorageFlags.PersistKeySet | (_store.Location == System.Security.Cryptography.X509Certificates.StoreLocation.LocalMachine ? System.Security.Cryptography.X509Certificates.X509KeyStorageFlags.MachineKeySet : System.Security.Cryptography.X509Certificates.X509KeyStorageFlags.UserKeySet));
			}
			AddToStore(certificate);
		}

		/// <summary>
		/// Takes a PEM certificate request and returns a PEM certificate for its subject and public
		/// key, signed with the key of the certificate chosen by the last FindCertificate call. It
		/// returns null when neither a private nor a public key can be exported for that
		/// certificate.
		/// </summary>
		public string CreateCertificateRequest(Byte[] requestData, int serialNumber, int startOffsetDays, int validityDays, string hashAlgorithm)
		{
			byte[] decoded = StringUtil.PemDecode(requestData, "NEW CERTIFICATE REQUEST");
			CertificationRequest request = new CertificationRequest();
			request.Decode(decoded);
			CertificateVersion version = new CertificateVersion();
			// X.509 version fields count from zero, so 2 marks a version 3 certificate.
			version.Value = 2;
			SignerInfoEntry certificate = new SignerInfoEntry();
			certificate.Signer.VersionField.Element = version;
			certificate.Signer.SerialNumber.Data = new BigNumber(1, StringUtil.IntToBytes(serialNumber)).ToByteArray();
			certificate.Signer.SignatureAlgorithm.ObjectId.Value = CertificateHelper.SignatureOidFromHashName(hashAlgorithm);
			// The issuer comes from the reversed subject that FindCertificate stored in
			// _certificateInfo.
			certificate.Signer.Issuer.Name = CertificateHelper.DecodeSshKey(_certificateInfo.GetNonce());
			// One-element array that EncodeUtcTime fills with the time tag it chose. The tag is
			// copied onto each validity field.
			int[] tag = new int[1];
			ValidityPeriod notBefore = certificate.Signer.Validity.NotBefore;
			// Both dates count from now. With startOffsetDays -1 and validityDays 365, the
			// certificate starts one day ago and ends 364 days from now.
			notBefore.Encoded = CertificateHelper.EncodeUtcTime(DateTime.UtcNow.AddDays(startOffsetDays), tag);
			certificate.Signer.Validity.NotBefore.Tag = tag[0];
			ValidityPeriod notAfter = certificate.Signer.Validity.NotAfter;
			notAfter.Encoded = CertificateHelper.EncodeUtcTime(DateTime.UtcNow.AddDays(startOffsetDays).AddDays(validityDays), tag);
			certificate.Signer.Validity.NotAfter.Tag = tag[0];
			certificate.Signer.Subject = request.Info.Subject;
			// The key algorithm is always set to RSA, and the key bits are copied from the request
			// unchanged.
			certificate.Signer.SubjectPublicKeyInfo.Algorithm.ObjectId.Value = "1.2.840.113549.1.1.1";
			certificate.Signer.SubjectPublicKeyInfo.KeyBits = request.Info.PublicKeyInfo.KeyBits;
			certificate.DigestAlgorithm.ObjectId.Value = certificate.Signer.SignatureAlgorithm.ObjectId.Value;
			SignatureData attributes = request.Info.Attributes;
			// Extensions are added only when the request carries attributes. ParseExtensionRequest
			// turns those attributes into the certificate's extension list.
			if ((attributes != null && attributes.Count() > 0))
			{
				certificate.Signer.Extensions.IsPresent = true;
				ExtensionList extensions = CertificateHelper.ParseExtensionRequest(attributes);
				certificate.Signer.Extensions.Data = extensions.Encode();
			}
			PrivateKey privateKey = (PrivateKey)ExportPrivateKey(_certificateInfo.GetResource());
			IExtendedKeyProvider publicKey = (IExtendedKeyProvider)ExportPublicKey(_subject, _keyData);
			if ((privateKey == null) && (publicKey == null))
			{
				return null;
			}
			// The signing parameters start from the public key when a PEM public key can be built.
			// When the selected certificate has a private key, its modulus, private exponent and,
			// for full RSA private keys, the CRT values replace them.
			System.Security.Cryptography.RSAParameters rsaParameters = new System.Security.Cryptography.RSAParameters();
			if (GetPublicKeyPem(_subject, _keyData).Length > 0)
			{
				rsaParameters.Modulus = ToBytes(publicKey.GetPublicKey());
				rsaParameters.Exponent = ToBytes(publicKey.GetKey());
			}
			if (HasPrivateKey(_certificateInfo.GetResource()))
			{
				rsaParameters.Modulus = ToBytes(privateKey.GetPublicKey());
				rsaParameters.D = ToBytes(privateKey.GetPrivateExponent());
				if (privateKey is RsaPrivateKeyStruct)
				{
					RsaPrivateKeyStruct rsaKey = privateKey as RsaPrivateKeyStruct;
					rsaParameters.Exponent = ToBytes(rsaKey.GetPublicExponent());
					rsaParameters.P = ToBytes(rsaKey.GetPrime1());
					rsaParameters.Q = ToBytes(rsaKey.GetPrime2());
					rsaParameters.DP = ToBytes(rsaKey.GetExponent1());
					rsaParameters.DQ = ToBytes(rsaKey.GetExponent2());
					rsaParameters.InverseQ = ToBytes(rsaKey.GetCoefficient());
				}
			}
			CryptoProvider provider = new CryptoProvider();
			provider.SetRsaParameters(rsaParameters);
			// The encoded to-be-signed part is hashed with hashAlgorithm and then signed with the
			// same algorithm name.
			byte[] signature = provider.RsaSignHash(CryptoProvider.ComputeHash(hashAlgorithm, certificate.Signer.Encode()), hashAlgorithm);
			if (signature != null && signature.Length != 0)
			{
				// As with public keys, a zero unused-bits byte is put in front of a non-empty
				// signature to form the DER bit string. A null or empty signature is stored as is.
				Byte[] bitString = new Byte[signature.Length + 1];
				Array.Copy(signature, 0, bitString, 1, signature.Length);
				certificate.Signature.Data = bitString;
			}
			else
			{
				certificate.Signature.Data = signature;
			}
			return StringUtil.ToText(StringUtil.PemEncode(certificate.Encode(), "CERTIFICATE"));
		}

		/// <summary>
		/// Binds an existing CryptoAPI RSA key container to a PEM certificate and adds the result
		/// to the store. A provider name ending in ":n" supplies the provider type n. An
		/// inaccessible container throws 221.
		/// </summary>
		public void ImportPrivateKey(Byte[] certificateData, string containerName, string providerName, int keyNumber)
		{
			uint providerType = ParseProviderType(ref providerName);
			System.Security.Cryptography.CspKeyContainerInfo containerInfo = new System.Security.Cryptography.CspKeyContainerInfo(new System.Security.Cryptography.CspParameters((int)providerType, providerName, containerName));
			if (!containerInfo.Accessible)
			{
				string message = "Could not find key: a key with that name does not exist.";
				throw new MailException(221, message);
			}
			System.Security.Cryptography.RSACryptoServiceProvider provider = new System.Security.Cryptography.RSACryptoServiceProvider(new System.Security.Cryptography.CspParameters((int)providerType, providerName, containerName) { KeyNumber = keyNumber });
			System.Security.Cryptography.X509Certificates.X509Certificate2 certificate = new System.Security.Cryptography.X509Certificates.X509Certificate2(StringUtil.PemDecode(certificateData, "CERTIFICATE"));
			// When a container name is given, the certificate's public key and the container's
			// must match, otherwise 282 is thrown.
			if ((!StringUtil.IsEmpty(containerName) &&
				 (!StringUtil.BytesEqual((GetPublicKeyAlgorithm(certificate) as System.Security.Cryptography.RSA).ExportParameters(false).Modulus, provider.ExportParameters(false).Modulus) ||
				  !StringUtil.BytesEqual((GetPublicKeyAlgorithm(certificate) as System.Security.Cryptography.RSA).ExportParameters(false).Exponent, provider.ExportParameters(false).Exponent))))
			{
				throw new MailException(282, "The public key doesn't match!");
			}
			// The certificate is replaced by a copy that carries the container's key, and that
			// copy is what gets stored.
			certificate = AttachPrivateKey(certificate, provider);
			AddToStore(certificate);
		}

		/// <summary>
		/// Opens a second, read-write handle on the configured store so that the read-only _store
		/// stays untouched, adds the certificate, and closes the handle.
		/// </summary>
		private void AddToStore(System.Security.Cryptography.X509Certificates.X509Certificate2 certificate)
		{
			System.Security.Cryptography.X509Certificates.X509Store store = new System.Security.Cryptography.X509Certificates.X509Store(_storeName, _storeLocation);
			store.Open(System.Security.Cryptography.X509Certificates.OpenFlags.ReadWrite);
			store.Add(certificate);
			store.Close();
		}

		/// <summary>
		/// Passes null through, so missing key parts leave the matching RSA parameter fields null.
		/// </summary>
		private static Byte[] ToBytes(BigNumber number)
		{
			if (number == null)
			{
				return null;
			}
			return number.ToByteArray();
		}

		public System.Collections.Hashtable CreateHashtable()
		{
			return new System.Collections.Hashtable();
		}

		/// <summary>
		/// Returns the provider type for a CryptoAPI provider name and may rewrite the name through
		/// ref. "Name:24" returns 24 and leaves "Name". A suffix that does not parse keeps the full
		/// string and falls through to the name checks. Known names are compared
		/// case-insensitively, and null, empty or unknown names give 1.
		/// </summary>
		public static uint ParseProviderType(ref string providerName)
		{
			if ((string.IsNullOrEmpty(providerName)))
			{
				return 1;
			}
			int separatorIndex = providerName.IndexOf(':');
			if ((separatorIndex > 0))
			{
				try
				{
					uint providerType = uint.Parse(providerName.Substring(separatorIndex + 1));
					providerName = providerName.Substring(0, separatorIndex);
					return providerType;
				}
				catch(Exception)
				{
				}
			}
			if ((String.Compare(providerName, "Microsoft Base DSS and Diffie-Hellman Cryptographic Provider", true, CultureInfo.InvariantCulture) == 0))
			{
				return 13;
			}
			if ((String.Compare(providerName, "Microsoft Base DSS Cryptographic Provider", true, CultureInfo.InvariantCulture) == 0))
			{
				return 3;
			}
			if ((String.Compare(providerName, "Microsoft DH SChannel Cryptographic Provider", true, CultureInfo.InvariantCulture) == 0))
			{
				return 18;
			}
			if ((String.Compare(providerName, "Microsoft Enhanced DSS and Diffie-Hellman Cryptographic Provider", true, CultureInfo.InvariantCulture) == 0))
			{
				return 13;
			}
			if ((String.Compare(providerName, "Microsoft Enhanced RSA and AES Cryptographic Provider", true, CultureInfo.InvariantCulture) == 0))
			{
				return 24;
			}
			if ((String.Compare(providerName, "Microsoft RSA SChannel Cryptographic Provider", true, CultureInfo.InvariantCulture) == 0))
			{
				return 12;
			}
			return 1;
		}
	}
}
