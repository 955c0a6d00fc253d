/*
 * Wraps a single SSH key held in KeyHolder and lets callers load it from bytes, files or streams,
 * generate it by algorithm name, read and write OpenSSH certificate fields by string parameter
 * names, and export it in a chosen format. Certificates and crypto keys passed in are copied into
 * two owned store objects, and the Certificate and KeyMaterial fields point either at those stores
 * or at null, so the caller's objects are not kept. Most loaders, generators and importers create
 * KeyHolder on demand. A non-merge load, a generation or a key-material import that throws
 * disposes KeyHolder, so callers should expect no key after such an error. IsGenerated is raised
 * only by ResetForNewKey and cleared by the other mutating calls, and GenerateKey passes its
 * negation to certificate generation. The nested MetaClass2 singleton serves as both factory and
 * value converter for config values.
 */
using System;
using SBSSHKeyStorage;
using SBUtils;
using SBPublicKeyCrypto;
using SBCustomCrypto;
using SBTypes;

namespace Core
{
	[TypeInfoAttribute("SSHKeyManager", 1538, "")]
	public class SshKeyManager : ProviderSettings
	{
		/// <summary>
		/// The key this manager works on. It may be null: most loaders, generators and importers
		/// create it on demand, while the exports and parameter accessors throw if it is missing.
		/// </summary>
		protected internal SshKey KeyHolder;

		/// <summary>
		/// Owned certificate instance created in the constructor. SetCertificate and
		/// UseCertificateFromKey copy into it instead of keeping the caller's object.
		/// </summary>
		protected internal CertificateEntry CertificateStore;

		/// <summary>
		/// Current certificate, either null or a reference to CertificateStore. Because of this, a
		/// reference comparison with a caller's value tells whether that value is already the store
		/// in use.
		/// </summary>
		protected internal CertificateEntry Certificate;

		/// <summary>
		/// Owned crypto key instance that SetKeyMaterial and UseKeyMaterialFromKey copy into.
		/// ResetForNewKey replaces it with a fresh empty instance.
		/// </summary>
		protected internal CryptoKey2 KeyMaterialStore;

		/// <summary>
		/// Current crypto key, either null or a reference to KeyMaterialStore.
		/// </summary>
		protected internal CryptoKey2 KeyMaterial;

		/// <summary>
		/// Key that signs generated certificates. GenerateKey refuses certificate algorithms while
		/// it is null, and the CertSigningKey parameters fill it from a private key.
		/// </summary>
		protected internal TElSSHKey FCertSigningKey;

		protected internal string TempPath;

		/// <summary>
		/// Set to true only by ResetForNewKey. SetKey, SetKeyMaterial, ClearState3, non-merge
		/// loads, both imports and GenerateKey clear it, and GenerateKey passes its negation to
		/// GenerateCert.
		/// </summary>
		protected internal bool IsGenerated;

		/// <summary>
		/// Compared case-insensitively with "Merge" by IsMergeMode. Neither the constructor nor
		/// ClearState3 sets it, so a new manager keeps the string default of null.
		/// </summary>
		protected internal string ImportMode;

		protected internal IPlainErrorEvents StateInfo;

		/// <summary>
		/// Returns the manager to its empty state while keeping the two store objects for reuse.
		/// The key and signing key are disposed, the current certificate and crypto key references
		/// are dropped, and the path and flag are reset.
		/// </summary>
		internal void ClearState3()
		{
			// DisposeAndNull takes an object by ref, so each field is copied into this local,
			// disposed through it, and the local is cast back into the field.
			object item;
			if (KeyHolder != null)
			{
				item = KeyHolder;
				ValueUtilities.DisposeAndNull(ref item);
				KeyHolder = (SshKey)item;
				KeyHolder = null;
			}
			if (FCertSigningKey != null)
			{
				item = FCertSigningKey;
				ValueUtilities.DisposeAndNull(ref item);
				FCertSigningKey = (TElSSHKey)item;
				FCertSigningKey = null;
			}
			// Passing null drops the current references. The stores themselves are not disposed
			// here and keep their contents.
			SetCertificate(null);
			SetKeyMaterial(null);
			TempPath = "";
			IsGenerated = false;
		}

		/// <summary>
		/// When this is true, the three LoadKeyFrom methods parse into a temporary manager and
		/// merge the result into KeyHolder instead of replacing its contents.
		/// </summary>
		protected internal bool IsMergeMode()
		{
			bool result = ValueUtilities.EqualsIgnoreCase(ImportMode, "Merge");
			return result;
		}

		public SshKey GetKey()
		{
			SshKey result = KeyHolder;
			return result;
		}

		/// <summary>
		/// Copies the given key into the manager's own SshKey, creating that object if needed,
		/// rather than storing the caller's reference. Passing null disposes the held key instead.
		/// </summary>
		public void SetKey(SshKey value)
		{
			if (value == null)
			{
				if (KeyHolder != null)
				{
					object item = KeyHolder;
					ValueUtilities.DisposeAndNull(ref item);
					KeyHolder = (SshKey)item;
				}
			}
			else
			{
				if (KeyHolder == null)
				{
					KeyHolder = new SshKey();
				}
				KeyHolder.CopyFrom(value);
			}
			IsGenerated = false;
		}

		public CertificateEntry GetCertificate()
		{
			CertificateEntry result = Certificate;
			return result;
		}

		/// <summary>
		/// The reference check skips the copy when value is already the current certificate, such
		/// as the store handed back by GetCertificate. A value that StreamUtils.IsNotNull rejects
		/// drops the reference. Unlike SetKeyMaterial, this method does not touch IsGenerated.
		/// </summary>
		public void SetCertificate(CertificateEntry value)
		{
			if (!ReferenceEquals(value, Certificate))
			{
				if (StreamUtils.IsNotNull(value))
				{
					CertificateStore.CopyFrom(value);
					Certificate = CertificateStore;
				}
				else
				{
					Certificate = null;
				}
			}
		}

		public CryptoKey2 GetKeyMaterial()
		{
			CryptoKey2 result = KeyMaterial;
			return result;
		}

		/// <summary>
		/// Uses the same copy-into-store pattern as SetCertificate. IsGenerated is cleared even
		/// when the reference check skips the copy.
		/// </summary>
		public void SetKeyMaterial(CryptoKey2 value)
		{
			if (!ReferenceEquals(value, KeyMaterial))
			{
				if (StreamUtils.IsNotNull(value))
				{
					KeyMaterialStore.CopyFrom(value);
					KeyMaterial = KeyMaterialStore;
				}
				else
				{
					KeyMaterial = null;
				}
			}
			IsGenerated = false;
		}

		/// <summary>
		/// Handles four names case-insensitively and passes any other name to the base class.
		/// HashAlgorithm is read from the native key, so it yields null while no key is held.
		/// </summary>
		protected internal override string GetConfig(string propID)
		{
			string result = null;

			if (ValueUtilities.EqualsIgnoreCase(propID, "TempPath")) {
				result = GetConverter().FormatString(TempPath);
			} else if (ValueUtilities.EqualsIgnoreCase(propID, "DuplicatePublicKeyInOpenSSHEdDSA")) {
				result = GetConverter().FormatBool(SBSSHKeyStorage.__Global.G_DuplicatePublicKeyInOpenSSHEdDSA);
			} else if (ValueUtilities.EqualsIgnoreCase(propID, "HashAlgorithm")) {
				if (KeyHolder != null) {
					result = GetConverter().FormatString(CryptoHelpers.GetHashAlgorithmName(KeyHolder.NativeKey.HashAlgorithm));
				}
			} else if (ValueUtilities.EqualsIgnoreCase(propID, "ImportMode")) {
				result = GetConverter().FormatString(ImportMode);
			} else
				result = base.GetConfig(propID);
			return result;
		}

		/// <summary>
		/// Mirrors GetConfig. Setting HashAlgorithm while no key is held does nothing, and the
		/// value is not stored anywhere else.
		/// </summary>
		protected internal override void SetConfig(string propID, string propValue)
		{
			if (ValueUtilities.EqualsIgnoreCase(propID, "TempPath"))
			{
				TempPath = GetConverter().FormatRaw(propValue);
			}
			else if (ValueUtilities.EqualsIgnoreCase(propID, "DuplicatePublicKeyInOpenSSHEdDSA"))
			{
				// Writes a static global of SBSSHKeyStorage, so the change applies to every
				// manager in the process and not just this instance.
				SBSSHKeyStorage.__Global.G_DuplicatePublicKeyInOpenSSHEdDSA = GetConverter().ParseBoolValue(propValue);
			}
			else if (ValueUtilities.EqualsIgnoreCase(propID, "HashAlgorithm"))
			{
				if (KeyHolder != null)
				{
					KeyHolder.NativeKey.HashAlgorithm = CryptoHelpers.GetHashAlgorithmId(GetConverter().FormatRaw(propValue));
				}
			}
			else if (ValueUtilities.EqualsIgnoreCase(propID, "ImportMode"))
			{
				ImportMode = GetConverter().FormatRaw(propValue);
			}
			else
			{
				base.SetConfig(propID, propValue);
			}
		}

		/// <summary>
		/// The base state is cleared first, then this class's key, signing key and references.
		/// </summary>
		protected internal override void ClearState()
		{
			base.ClearState();
			ClearState3();
		}

		/// <summary>
		/// Both stores are allocated once here and reused by every later set. The explicit nulls
		/// and the ClearState3 call leave no key, signing key, certificate or crypto key current.
		/// </summary>
		public SshKeyManager(object owner, object context) : base(owner, context)
		{
			CertificateStore = new CertificateEntry();
			Certificate = null;
			KeyMaterialStore = new CryptoKey2();
			KeyMaterial = null;
			KeyHolder = null;
			FCertSigningKey = null;
			ClearState3();
		}

		/// <summary>
		/// Disposes all four owned objects, including both stores, before the base class cleans up.
		/// </summary>
		public override void DisposeManaged()
		{
			object item = KeyHolder;
			ValueUtilities.DisposeAndNull(ref item);
			KeyHolder = (SshKey)item;
			item = KeyMaterialStore;
			ValueUtilities.DisposeAndNull(ref item);
			KeyMaterialStore = (CryptoKey2)item;
			item = CertificateStore;
			ValueUtilities.DisposeAndNull(ref item);
			CertificateStore = (CertificateEntry)item;
			item = FCertSigningKey;
			ValueUtilities.DisposeAndNull(ref item);
			FCertSigningKey = (TElSSHKey)item;
			base.DisposeManaged();
		}

		public static void RegisterClass()
		{
			RegisterWith(MetaClass2.Instance84);
		}

		public static void UnregisterClass()
		{
			UnregisterWith(MetaClass2.Instance84);
		}

		/// <summary>
		/// Prepares an empty key for building from scratch. KeyHolder and KeyMaterialStore are
		/// disposed, and a new SshKey is created if the field is null afterwards. KeyMaterial
		/// points at the new empty store, not null as after the constructor. The signing key is
		/// dropped and IsGenerated is set, so the next GenerateKey passes false as the third
		/// GenerateCert argument, and a second one passes true.
		/// </summary>
		public void ResetForNewKey()
		{
			object item = KeyHolder;
			ValueUtilities.DisposeAndNull(ref item);
			KeyHolder = (SshKey)item;
			item = KeyMaterialStore;
			ValueUtilities.DisposeAndNull(ref item);
			KeyMaterialStore = (CryptoKey2)item;
			// The certificate store is disposed here and created again empty, so no certificate
			// is current after this call.
			item = CertificateStore;
			ValueUtilities.DisposeAndNull(ref item);
			CertificateStore = (CertificateEntry)item;
			CertificateStore = new CertificateEntry();
			Certificate = null;
			KeyMaterialStore = new CryptoKey2();
			KeyMaterial = KeyMaterialStore;
			if (KeyHolder == null)
			{
				KeyHolder = new SshKey();
			}
			if (FCertSigningKey != null)
			{
				item = FCertSigningKey;
				ValueUtilities.DisposeAndNull(ref item);
				FCertSigningKey = (TElSSHKey)item;
				FCertSigningKey = null;
			}
			TempPath = "";
			IsGenerated = true;
		}

		/// <summary>
		/// Serializes the held key, private or public, into a byte array. A format of -1 keeps the
		/// key's current format; any other value is mapped through SetFlatKeyFormat for this call
		/// only, because the finally block restores the saved format even when a check throws.
		/// PreserveLoadedKeyParams is switched on and stays on afterwards.
		/// </summary>
		public byte[] ExportKeyBytes(int format, bool privateKey, string password)
		{
			if (KeyHolder == null)
			{
				ValueUtilities.ThrowWithCode(1048578, "No key provided");
			}
			TSBSSHKeyFormat oldFormat = KeyHolder.FKey.KeyFormat;
			if (format != -1)
			{
				KeyHolder.FKey.KeyFormat = KeyAlgorithmMapper.SetFlatKeyFormat(format);
			}
			KeyHolder.FKey.PreserveLoadedKeyParams = true;
			byte[] data = default;
			try
			{
				int size;
				if (privateKey)
				{
					if (!KeyHolder.IsPrivate)
					{
						ValueUtilities.ThrowWithCode(34603009, "No SSH private key");
					}
					// This is a two-pass save. The first call, with size 0, is used only for the
					// length it writes into size, and its return code is ignored. The buffer is
					// then grown to that length and the second call writes the key. The last
					// resize trims data to the length actually written.
					size = 0;
					KeyHolder.FKey.SavePrivateKey(ref data, ref size, password);
					data = ValueUtilities.ResizeBytes(data, size);
					int errorCode = KeyHolder.FKey.SavePrivateKey(ref data, ref size, password);
					if (errorCode != 0)
					{
						ValueUtilities.ThrowFormattedWithCode(34603009, "Failed to export ssh key: {0}", new object[1]
						{
							errorCode
						});
					}
					data = ValueUtilities.ResizeBytes(data, size);
				}
				else
				{
					if (!KeyHolder.IsPublic)
					{
						ValueUtilities.ThrowWithCode(34603009, "No SSH public key");
					}
					size = 0;
					// Public keys are written with CRLF line endings, using the same
					// size-then-write sequence as the private branch.
					KeyHolder.FKey.SavePublicKey(ref data, ref size, TSBEOLMarker.emCRLF);
					data = ValueUtilities.ResizeBytes(data, size);
					int errorCode = KeyHolder.FKey.SavePublicKey(ref data, ref size, TSBEOLMarker.emCRLF);
					if (errorCode != 0)
					{
						ValueUtilities.ThrowFormattedWithCode(34603009, "Failed to export ssh key: {0}", new object[1]
						{
							errorCode
						});
					}
					data = ValueUtilities.ResizeBytes(data, size);
				}
			}
			finally
			{
				KeyHolder.FKey.KeyFormat = oldFormat;
			}
			return data;
		}

		/// <summary>
		/// File variant of ExportKeyBytes with the same format handling, checks and restore. The
		/// save calls take the file name directly, so no size pass is needed.
		/// </summary>
		public void ExportKeyToFile(string fileName, int format, bool privateKey, string password)
		{
			if (KeyHolder == null)
			{
				ValueUtilities.ThrowWithCode(1048578, "No key provided");
			}
			TSBSSHKeyFormat oldFormat = KeyHolder.FKey.KeyFormat;
			if (format != -1)
			{
				KeyHolder.FKey.KeyFormat = KeyAlgorithmMapper.SetFlatKeyFormat(format);
			}
			KeyHolder.FKey.PreserveLoadedKeyParams = true;
			try
			{
				if (privateKey)
				{
					if (KeyHolder.IsPrivate)
					{
						int errorCode = KeyHolder.FKey.SavePrivateKey(fileName, password);
						if (errorCode != 0)
						{
							ValueUtilities.ThrowFormattedWithCode(34603009, "Failed to export ssh key: {0}", new object[1]
							{
								errorCode
							});
						}
					}
					else
					{
						ValueUtilities.ThrowWithCode(34603009, "No SSH private key");
					}
				}
				else if (KeyHolder.IsPublic)
				{
					int errorCode = KeyHolder.FKey.SavePublicKey(fileName, TSBEOLMarker.emCRLF);
					if (errorCode != 0)
					{
						ValueUtilities.ThrowFormattedWithCode(34603009, "Failed to export ssh key: {0}", new object[1]
						{
							errorCode
						});
					}
				}
				else
				{
					ValueUtilities.ThrowWithCode(34603009, "No SSH public key");
				}
			}
			finally
			{
				KeyHolder.FKey.KeyFormat = oldFormat;
			}
		}

		/// <summary>
		/// Stream variant with the same checks and format restore. Unlike LoadKeyFromStream, this
		/// method does not rewind the stream before writing.
		/// </summary>
		public void ExportKeyToStream(System.IO.Stream stream, int format, bool privateKey, string password)
		{
			if (KeyHolder == null)
			{
				ValueUtilities.ThrowWithCode(1048578, "No key provided");
			}
			TSBSSHKeyFormat oldFormat = KeyHolder.FKey.KeyFormat;
			if (format != -1)
			{
				KeyHolder.FKey.KeyFormat = KeyAlgorithmMapper.SetFlatKeyFormat(format);
			}
			KeyHolder.FKey.PreserveLoadedKeyParams = true;
			try
			{
				if (privateKey)
				{
					if (!KeyHolder.IsPrivate)
					{
						ValueUtilities.ThrowWithCode(34603009, "No SSH private key");
					}
					System.IO.Stream target = stream;
					int errorCode = KeyHolder.FKey.SavePrivateKey(target, password);
					if (errorCode != 0)
					{
						ValueUtilities.ThrowFormattedWithCode(34603009, "Failed to export ssh key: {0}", new object[1]
						{
							errorCode
						});
					}
				}
				else
				{
					if (!KeyHolder.IsPublic)
					{
						ValueUtilities.ThrowWithCode(34603009, "No SSH public key");
					}
					System.IO.Stream target = stream;
					int errorCode = KeyHolder.FKey.SavePublicKey(target, TSBEOLMarker.emCRLF);
					if (errorCode != 0)
					{
						ValueUtilities.ThrowFormattedWithCode(34603009, "Failed to export ssh key: {0}", new object[1]
						{
							errorCode
						});
					}
				}
			}
			finally
			{
				KeyHolder.FKey.KeyFormat = oldFormat;
			}
		}

		/// <summary>
		/// Replaces the held key with one parsed from data, trying a private key first and falling
		/// back to a public key. Any exception or non-zero result from the private attempt is
		/// ignored; only a failed public attempt is reported, after KeyHolder is disposed. Example:
		/// for public-key data the private attempt fails, the public load succeeds, and IsGenerated
		/// ends false.
		/// </summary>
		public void LoadKeyFromBytes(byte[] data, string password)
		{
			if (KeyHolder == null)
			{
				KeyHolder = new SshKey();
			}
			if (IsMergeMode())
			{
				// Merge mode parses into a throwaway manager whose ImportMode is unset, then
				// merges its key into the held one. The early return leaves IsGenerated unchanged.
				// The finally block disposes the temporary manager even when parsing or merging
				// throws.
				var other = new SshKeyManager(null, null);
				try
				{
					other.LoadKeyFromBytes(data, password);
					KeyHolder.FKey.Merge(other.KeyHolder.FKey);
				}
				finally
				{
					object item = other;
					ValueUtilities.DisposeAndNull(ref item);
					other = (SshKeyManager)item;
				}
				return;
			}

			bool loaded = false;
			try
			{
				// A null array is passed with length 0 instead of being dereferenced.
				int privateResult = KeyHolder.FKey.LoadPrivateKey(data, data != null ? data.Length : 0, password);
				if (privateResult == 0)
				{
					loaded = true;
				}
			}
			catch (Exception)
			{
			}
			if (!loaded)
			{
				try
				{
					int publicResult = KeyHolder.FKey.LoadPublicKey(data, data != null ? data.Length : 0);
					if (publicResult != 0)
					{
						ValueUtilities.ThrowWithCode(publicResult, "Failed to load key");
					}
				}
				catch (Exception ex)
				{
					// The key is disposed before the exception is rethrown, so after a failed load
					// KeyHolder no longer holds the earlier key.
					object item = KeyHolder;
					ValueUtilities.DisposeAndNull(ref item);
					KeyHolder = (SshKey)item;
					StreamUtils.ThrowWithMessage(ex, "Failed to load key");
				}
			}
			IsGenerated = false;
		}

		/// <summary>
		/// Uses the same private-then-public order, merge handling and failure cleanup as
		/// LoadKeyFromBytes, with the file name passed straight to each load call.
		/// </summary>
		public void LoadKeyFromFile(string fileName, string password)
		{
			if (KeyHolder == null)
			{
				KeyHolder = new SshKey();
			}
			if (IsMergeMode())
			{
				SshKeyManager other = new SshKeyManager(null, null);
				try
				{
					other.LoadKeyFromFile(fileName, password);
					KeyHolder.FKey.Merge(other.KeyHolder.FKey);
				}
				finally
				{
					object item = other;
					ValueUtilities.DisposeAndNull(ref item);
					other = (SshKeyManager)item;
				}
				return;
			}
			bool loaded = false;
			try
			{
				int privateResult = KeyHolder.FKey.LoadPrivateKey(fileName, password);
				if (privateResult == 0)
				{
					loaded = true;
				}
			}
			catch (Exception)
			{
			}
			if (!loaded)
			{
				try
				{
					int publicResult = KeyHolder.FKey.LoadPublicKey(fileName);
					if (publicResult != 0)
					{
						ValueUtilities.ThrowWithCode(publicResult, "Failed to load key");
					}
				}
				catch (Exception ex)
				{
					object item = KeyHolder;
					ValueUtilities.DisposeAndNull(ref item);
					KeyHolder = (SshKey)item;
					StreamUtils.ThrowWithMessage(ex, "Failed to load key");
				}
			}
			IsGenerated = false;
		}

		/// <summary>
		/// Uses the same private-then-public order, merge handling and failure cleanup as
		/// LoadKeyFromBytes. In merge mode the temporary manager runs this method and does its own
		/// rewinding.
		/// </summary>
		public void LoadKeyFromStream(System.IO.Stream stream, string password)
		{
			if (KeyHolder == null)
			{
				KeyHolder = new SshKey();
			}
			if (IsMergeMode())
			{
				SshKeyManager other = new SshKeyManager(null, null);
				try
				{
					other.LoadKeyFromStream(stream, password);
					KeyHolder.FKey.Merge(other.KeyHolder.FKey);
				}
				finally
				{
					object item = other;
					ValueUtilities.DisposeAndNull(ref item);
					other = (SshKeyManager)item;
				}
				return;
			}
			System.IO.Stream source = stream;
			bool loaded = false;
			try
			{
				// Each attempt starts from position 0, so the public-key parse does not depend on
				// how far the failed private-key parse read.
				SBStreams.__Global.SetStreamPosition(source, 0L);
				int privateResult = KeyHolder.FKey.LoadPrivateKey(source, password);
				if (privateResult == 0)
				{
					loaded = true;
				}
			}
			catch (Exception)
			{
			}
			if (!loaded)
			{
				try
				{
					SBStreams.__Global.SetStreamPosition(source, 0L);
					int publicResult = KeyHolder.FKey.LoadPublicKey(source);
					if (publicResult != 0)
					{
						ValueUtilities.ThrowWithCode(publicResult, "Failed to load key");
					}
				}
				catch (Exception ex)
				{
					object item = KeyHolder;
					ValueUtilities.DisposeAndNull(ref item);
					KeyHolder = (SshKey)item;
					StreamUtils.ThrowWithMessage(ex, "Failed to load key");
				}
			}
			IsGenerated = false;
		}

		/// <summary>
		/// Copies the certificate embedded in the native key into the owned store and makes it
		/// current. Throws when there is no key or no embedded certificate.
		/// </summary>
		public void UseCertificateFromKey()
		{
			if (KeyHolder == null)
			{
				ValueUtilities.ThrowWithCode(1048578, "No key provided");
			}
			if (KeyHolder.NativeKey.Certificate == null)
			{
				ValueUtilities.ThrowWithCode(1048578, "No key certificate has been provided");
			}
			CertificateStore.AssignCert(KeyHolder.NativeKey.Certificate, false);
			Certificate = CertificateStore;
		}

		/// <summary>
		/// Takes the native key's own key material when present, otherwise the key material of its
		/// embedded certificate, and copies either one into the owned store. Throws only when
		/// neither exists.
		/// </summary>
		public void UseKeyMaterialFromKey()
		{
			if (KeyHolder == null)
			{
				ValueUtilities.ThrowWithCode(1048578, "No key provided");
			}
			if (KeyHolder.NativeKey.KeyMaterial != null)
			{
				KeyMaterialStore.AssignKey((TElKeyMaterial)KeyHolder.NativeKey.KeyMaterial);
				KeyMaterial = KeyMaterialStore;
				return;
			}
			if (KeyHolder.NativeKey.Certificate != null && KeyHolder.NativeKey.Certificate.KeyMaterial != null)
			{
				KeyMaterialStore.AssignKey((TElKeyMaterial)KeyHolder.NativeKey.Certificate.KeyMaterial);
				KeyMaterial = KeyMaterialStore;
				return;
			}
			ValueUtilities.ThrowWithCode(1048578, "No key crypto key has been provided");
		}

		/// <summary>
		/// Generates a new key pair, or an OpenSSH certificate signed by FCertSigningKey when the
		/// name ends in -cert or -certv01. The text after the last dash decides this: RSA-certv01
		/// gives base RSA with draft IDs, while ML-DSA-65 has suffix -65 and is looked up whole.
		/// The base name maps to an id, 65535 counts as unsupported, and the id picks the branch. A
		/// generation exception disposes KeyHolder before being rethrown.
		/// </summary>
		public void GenerateKey(string algorithm, string curve, string scheme, int bits)
		{
			bool isCert = false;
			bool useDraftIds = false;
			int algorithmId;
			string baseAlgorithm;

			int dashIndex = SBStrUtils.__Global.StringLastIndexOf(algorithm, '-');
			if (dashIndex >= 0)
			{
				string suffix = SBStrUtils.__Global.StringSubstring(algorithm, dashIndex);
				bool isCertSuffix = SBStrUtils.__Global.StringCompareIgnoreCase(suffix, "-cert") == 0;
				bool isCertV01Suffix = SBStrUtils.__Global.StringCompareIgnoreCase(suffix, "-certv01") == 0;
				if (isCertSuffix || isCertV01Suffix)
				{
					isCert = true;
					useDraftIds = isCertV01Suffix;
					baseAlgorithm = SBStrUtils.__Global.StringSubstring(algorithm, 0, dashIndex - 0);
				}
				else
				{
					baseAlgorithm = algorithm;
				}
			}
			else
			{
				baseAlgorithm = algorithm;
			}
			algorithmId = KeyAlgorithmMapper.GetKeyAlgorithmId(baseAlgorithm);
			if (algorithmId == 65535)
			{
				ValueUtilities.ThrowWithCode(1048577, "Unsupported key algorithm: " + algorithm);
			}
			// Checked before KeyHolder is touched, so a missing signing key leaves any existing
			// key intact.
			if (isCert && FCertSigningKey == null)
			{
				ValueUtilities.ThrowWithCode(34603014, "No signing key provided");
			}
			if (KeyHolder == null)
			{
				KeyHolder = new SshKey();
			}
			int curveId = KeyAlgorithmMapper.GetCurveId(curve);
			if (isCert)
			{
				// Only set for certificate names, so a plain key generation keeps whatever value
				// the key already had.
				KeyHolder.FKey.UseDraftCertAlgorithmIDs = useDraftIds;
			}
			switch (algorithmId)
			{
			// Ids 0 and 1 take a bit length. The third GenerateCert argument is the negation of
			// IsGenerated.
			case 0:
			case 1:
				try
				{
					if (isCert)
					{
						KeyHolder.FKey.GenerateCert(algorithmId, bits, !IsGenerated, FCertSigningKey);
					}
					else
					{
						KeyHolder.FKey.Generate(algorithmId, bits);
					}
				}
				catch (Exception ex)
				{
					object item = KeyHolder;
					ValueUtilities.DisposeAndNull(ref item);
					KeyHolder = (SshKey)item;
					StreamUtils.ThrowWithMessage(ex, "Failed to generate key");
				}
				break;
			// Id 2 rejects a non-empty curve name whose id is 32767. A curve id of 32767 with an
			// empty name falls back to generation by bit length, and any other id uses GenerateEC.
			// Certificate generation passes the curve id where the other branches pass bits.
			case 2:
				if (!SBStrUtils.__Global.StringIsEmpty(curve) && curveId == 32767)
				{
					ValueUtilities.ThrowWithCode(1048577, "Unsupported curve");
				}
				try
				{
					if (isCert)
					{
						KeyHolder.FKey.GenerateCert(algorithmId, curveId, !IsGenerated, FCertSigningKey);
					}
					else if (curveId == 32767)
					{
						KeyHolder.FKey.Generate(algorithmId, bits);
					}
					else
					{
						KeyHolder.FKey.GenerateEC(curveId);
					}
				}
				catch (Exception ex)
				{
					object item = KeyHolder;
					ValueUtilities.DisposeAndNull(ref item);
					KeyHolder = (SshKey)item;
					StreamUtils.ThrowWithMessage(ex, "Failed to generate key");
				}
				break;
			// Id 3 needs a curve name whose id is 12 or 13. Any other id is rejected before
			// anything is generated.
			case 3:
				if (SBStrUtils.__Global.StringIsEmpty(curve))
				{
					ValueUtilities.ThrowWithCode(1048577, "Curve is not set");
				}
				if (curveId != 12 && curveId != 13)
				{
					ValueUtilities.ThrowWithCode(1048577, "Unsupported curve");
				}
				try
				{
					if (isCert)
					{
						KeyHolder.FKey.GenerateCert(algorithmId, curveId, !IsGenerated, FCertSigningKey);
					}
					else
					{
						KeyHolder.FKey.GenerateEdDSA(curveId);
					}
				}
				catch (Exception ex)
				{
					object item = KeyHolder;
					ValueUtilities.DisposeAndNull(ref item);
					KeyHolder = (SshKey)item;
					StreamUtils.ThrowWithMessage(ex, "Failed to generate key");
				}
				break;
			// Id 4 takes its parameter set from the full algorithm name, not the stripped base:
			// ML-DSA-44, ML-DSA-65 and ML-DSA-87 map to 44, 65 and 87. Any other name uses bits
			// through GetParamSetByKeyBits, and falls back to 65 when bits is 0 or maps to 0. For
			// example, ML-DSA with bits 0 gives 65.
			case 4:
				if (ValueUtilities.EqualsIgnoreCase(algorithm, "ML-DSA-44"))
				{
					curveId = 44;
				}
				else if (ValueUtilities.EqualsIgnoreCase(algorithm, "ML-DSA-65"))
				{
					curveId = 65;
				}
				else if (ValueUtilities.EqualsIgnoreCase(algorithm, "ML-DSA-87"))
				{
					curveId = 87;
				}
				else
				{
					curveId = 0;
				}
				if (curveId == 0)
				{
					if (bits != 0)
					{
						curveId = TElMLDSAKeyMaterial.MetaClass.Instance.GetParamSetByKeyBits(bits);
					}
					if (curveId == 0)
					{
						curveId = 65;
					}
				}
				try
				{
					KeyHolder.FKey.GenerateMLDSA(curveId);
				}
				catch (Exception ex)
				{
					object item = KeyHolder;
					ValueUtilities.DisposeAndNull(ref item);
					KeyHolder = (SshKey)item;
					StreamUtils.ThrowWithMessage(ex, "Failed to generate key");
				}
				break;
			}
			// Cleared after every path that did not throw, so a second GenerateKey passes true to
			// GenerateCert.
			IsGenerated = false;
		}

		/// <summary>
		/// Reads OpenSSH certificate fields as raw bytes by parameter name. Every accepted name
		/// starts with Cert (case-insensitive), and the key must be in OpenSSH certificate format.
		/// A Cert name not matched below returns null instead of throwing.
		/// </summary>
		public byte[] GetKeyParameterBytes(string paramName)
		{
			int index = 0;
			int lastIndex = 0;
			byte[] buffer = null;
			if (KeyHolder == null)
			{
				ValueUtilities.ThrowWithCode(1048578, "No key provided");
			}
			string name;
			byte[] result = null;
			if (SBStrUtils.__Global.StringStartsWith(paramName, "Cert", true))
			{
				if (KeyHolder.FKey.KeyFormat != TSBSSHKeyFormat.kfOpenSSHCert)
				{
					ValueUtilities.ThrowWithCode(34603009, "The SSH key object is not an OpenSSH certificate");
				}
				if (SBStrUtils.__Global.StringEquals(paramName, "CertIdentifier", true))
				{
					result = KeyHolder.FKey.CertIdentifier;
				}
				else if (SBStrUtils.__Global.StringStartsWith(paramName, "CertCriticalOptions[", true))
				{
					// The bracket holds a zero-based index, and a value outside 0..Count-1 throws.
					// This returns the option's name bytes, not its value.
					index = ValueUtilities.ExtractBracketInt(paramName);
					if (index < 0 || index >= KeyHolder.FKey.CertCriticalOptions.Count)
					{
						ValueUtilities.ThrowWithCode(1048577, string.Concat("Index out of bounds: ", ValueUtilities.IntToString(index)));
					}
					result = KeyHolder.FKey.CertCriticalOptions.get_OIDs(index);
				}
				else if (SBStrUtils.__Global.StringStartsWith(paramName, "CertCriticalOptionValues[", true))
				{
					// The bracket may hold either an index or an option name. Text that does not
					// parse as a number becomes -1 and is treated as a name, as is a literal -1.
					// The name is matched by exact UTF-8 bytes against each option name in order,
					// and the first match is returned.
					name = ValueUtilities.ExtractBracketValue(paramName, true);
					index = (int)ValueUtilities.ParseLongOrDefault(name, -1L);
					if (index == -1)
					{
						buffer = SBStrUtils.__Global.StrToUTF8(name);
						lastIndex = KeyHolder.FKey.CertCriticalOptions.Count - 1;
						index = 0;
						// lastIndex becomes Count after the increment, so the loop checks indexes
						// 0 to Count-1. With three options it checks 0, 1 and 2 and stops at 3. An
						// empty list skips the loop and goes straight to the not-found error.
						if (index <= lastIndex)
						{
							lastIndex++;
							while (true)
							{
								if (SBBufferUtils.__Global.CompareContent(KeyHolder.FKey.CertCriticalOptions.get_OIDs(index), buffer))
								{
									result = KeyHolder.FKey.CertCriticalOptions[index];
									return result;
								}
								index++;
								if (index == lastIndex)
								{
									break;
								}
							}
						}
						ValueUtilities.ThrowWithCode(1048577, string.Concat("Extension \"", name, "\" was not found in the certificate"));
					}
					else
					{
						if (index < 0 || index >= KeyHolder.FKey.CertCriticalOptions.Count)
						{
							ValueUtilities.ThrowWithCode(1048577, string.Concat("Index out of bounds: ", ValueUtilities.IntToString(index)));
						}
						result = KeyHolder.FKey.CertCriticalOptions[index];
					}
				}
				else if (SBStrUtils.__Global.StringStartsWith(paramName, "CertExtensions[", true))
				{
					index = ValueUtilities.ExtractBracketInt(paramName);
					if (index < 0 || index >= KeyHolder.FKey.CertExtensions.Count)
					{
						ValueUtilities.ThrowWithCode(1048577, string.Concat("Index out of bounds: ", ValueUtilities.IntToString(index)));
					}
					result = KeyHolder.FKey.CertExtensions.get_OIDs(index);
				}
				else if (SBStrUtils.__Global.StringStartsWith(paramName, "CertExtensionValues[", true))
				{
					// Applies the same index-or-name lookup as the critical options to the
					// extension list.
					name = ValueUtilities.ExtractBracketValue(paramName, true);
					index = (int)ValueUtilities.ParseLongOrDefault(name, -1L);
					if (index == -1)
					{
						buffer = SBStrUtils.__Global.StrToUTF8(name);
						lastIndex = KeyHolder.FKey.CertExtensions.Count - 1;
						index = 0;
						if (index <= lastIndex)
						{
							lastIndex++;
							while (true)
							{
								if (SBBufferUtils.__Global.CompareContent(KeyHolder.FKey.CertExtensions.get_OIDs(index), buffer))
								{
									result = KeyHolder.FKey.CertExtensions[index];
									return result;
								}
								index++;
								if (index == lastIndex)
								{
									break;
								}
							}
						}
						ValueUtilities.ThrowWithCode(1048577, string.Concat("Extension \"", name, "\" was not found in the certificate"));
					}
					else
					{
						if (index < 0 || index >= KeyHolder.FKey.CertExtensions.Count)
						{
							ValueUtilities.ThrowWithCode(1048577, string.Concat("Index out of bounds: ", ValueUtilities.IntToString(index)));
						}
						result = KeyHolder.FKey.CertExtensions[index];
					}
				}
				else if (SBStrUtils.__Global.StringEquals(paramName, "CertSigningKey", true))
				{
					// Size-then-write: the first save, from a null buffer, is used only for the
					// length. An exact buffer is then allocated and the second save fills it, and
					// only the written size bytes are copied into the result.
					int size = 0;
					KeyHolder.FKey.CertSignatureKey.SavePublicKey(ref buffer, ref size, TSBEOLMarker.emCRLF);
					buffer = new byte[size];
					int errorCode = KeyHolder.FKey.CertSignatureKey.SavePublicKey(ref buffer, ref size, TSBEOLMarker.emCRLF);
					if (errorCode == 0)
					{
						result = SBBufferUtils.__Global.CloneArray(buffer, 0, size);
					}
					else
					{
						ValueUtilities.ThrowFormattedWithCode(34603009, "Failed to export ssh key: {0}", new object[1]
						{
							errorCode
						});
					}
				}
			}
			else
			{
				ValueUtilities.ThrowWithCode(1048580, "Unsupported key parameter");
			}
			return result;
		}

		/// <summary>
		/// Text counterpart of GetKeyParameterBytes that also accepts Headers, which does not need
		/// the certificate format. Names and identifiers are decoded as UTF-8, giving an empty
		/// string when decoding throws; binary values go through BinaryToString. Unlike the bytes
		/// getter, the Values[...] names here accept only an index, not an option name.
		/// </summary>
		public string GetKeyParameterText(string paramName)
		{
			int index = 0;
			byte[] buffer = null;
			if (KeyHolder == null)
			{
				ValueUtilities.ThrowWithCode(1048578, "No key provided");
			}
			int size;
			string result = null;
			if (SBStrUtils.__Global.StringEquals(paramName, "Headers", true))
			{
				result = GetConverter().FormatString(KeyHolder.FKey.Headers.Text);
			}
			else if (SBStrUtils.__Global.StringStartsWith(paramName, "Cert", true))
			{
				if (KeyHolder.FKey.KeyFormat != TSBSSHKeyFormat.kfOpenSSHCert)
				{
					ValueUtilities.ThrowWithCode(34603009, "The SSH key object is not an OpenSSH certificate");
				}
				if (SBStrUtils.__Global.StringEquals(paramName, "CertSerialNumber", true))
				{
					result = ValueUtilities.LongToString((long)KeyHolder.FKey.CertSerialNumber);
				}
				else if (SBStrUtils.__Global.StringEquals(paramName, "CertRole", true))
				{
					result = ValueUtilities.IntToString(KeyHolder.FKey.CertRole);
				}
				else if (SBStrUtils.__Global.StringEquals(paramName, "CertIdentifier", true))
				{
					try
					{
						result = SBStrUtils.__Global.UTF8ToStr(KeyHolder.FKey.CertIdentifier);
					}
					catch (Exception)
					{
						result = "";
					}
				}
				else if (SBStrUtils.__Global.StringEquals(paramName, "CertPrincipals", true))
				{
					result = KeyHolder.FKey.CertPrincipals.Text;
				}
				else if (SBStrUtils.__Global.StringEquals(paramName, "CertValidFrom", true))
				{
					result = ValueUtilities.FormatDateTime(KeyHolder.FKey.CertValidFrom);
				}
				else if (SBStrUtils.__Global.StringEquals(paramName, "CertValidTo", true))
				{
					result = ValueUtilities.FormatDateTime(KeyHolder.FKey.CertValidTo);
				}
				else if (SBStrUtils.__Global.StringEquals(paramName, "CertCriticalOptionCount", true))
				{
					result = ValueUtilities.IntToString(KeyHolder.FKey.CertCriticalOptions.Count);
				}
				else if (SBStrUtils.__Global.StringStartsWith(paramName, "CertCriticalOptions[", true))
				{
					index = ValueUtilities.ExtractBracketInt(paramName);
					if (index < 0 || index >= KeyHolder.FKey.CertCriticalOptions.Count)
					{
						ValueUtilities.ThrowWithCode(1048577, string.Concat("Index out of bounds: ", ValueUtilities.IntToString(index)));
					}
					try
					{
						result = SBStrUtils.__Global.UTF8ToStr(KeyHolder.FKey.CertCriticalOptions.get_OIDs(index));
					}
					catch (Exception)
					{
						result = "";
					}
				}
				else if (SBStrUtils.__Global.StringStartsWith(paramName, "CertCriticalOptionValues[", true))
				{
					index = ValueUtilities.ExtractBracketInt(paramName);
					if (index < 0 || index >= KeyHolder.FKey.CertCriticalOptions.Count)
					{
						ValueUtilities.ThrowWithCode(1048577, string.Concat("Index out of bounds: ", ValueUtilities.IntToString(index)));
					}
					result = SBBufferUtils.__Global.BinaryToString(KeyHolder.FKey.CertCriticalOptions[index]);
				}
				else if (SBStrUtils.__Global.StringEquals(paramName, "CertExtensionCount", true))
				{
					result = ValueUtilities.IntToString(KeyHolder.FKey.CertExtensions.Count);
				}
				else if (SBStrUtils.__Global.StringStartsWith(paramName, "CertExtensions[", true))
				{
					index = ValueUtilities.ExtractBracketInt(paramName);
					if (index < 0 || index >= KeyHolder.FKey.CertExtensions.Count)
					{
						ValueUtilities.ThrowWithCode(1048577, string.Concat("Index out of bounds: ", ValueUtilities.IntToString(index)));
					}
					try
					{
						result = SBStrUtils.__Global.UTF8ToStr(KeyHolder.FKey.CertExtensions.get_OIDs(index));
					}
					catch (Exception)
					{
						result = "";
					}
				}
				else if (SBStrUtils.__Global.StringStartsWith(paramName, "CertExtensionValues[", true))
				{
					index = ValueUtilities.ExtractBracketInt(paramName);
					if (index < 0 || index >= KeyHolder.FKey.CertExtensions.Count)
					{
						ValueUtilities.ThrowWithCode(1048577, string.Concat("Index out of bounds: ", ValueUtilities.IntToString(index)));
					}
					result = SBBufferUtils.__Global.BinaryToString(KeyHolder.FKey.CertExtensions[index]);
				}
				else if (SBStrUtils.__Global.StringEquals(paramName, "CertSigningKey", true))
				{
					// Uses the same size-then-write export as the bytes getter, then turns the
					// written bytes into text with BinaryToString.
					size = 0;
					KeyHolder.FKey.CertSignatureKey.SavePublicKey(ref buffer, ref size, TSBEOLMarker.emCRLF);
					buffer = new byte[size];
					int errorCode = KeyHolder.FKey.CertSignatureKey.SavePublicKey(ref buffer, ref size, TSBEOLMarker.emCRLF);
					if (errorCode == 0)
					{
						result = SBBufferUtils.__Global.BinaryToString(buffer, 0, size);
					}
					else
					{
						ValueUtilities.ThrowFormattedWithCode(34603009, "Failed to export ssh key: {0}", new object[1]
						{
							errorCode
						});
					}
				}
				else if (SBStrUtils.__Global.StringEquals(paramName, "CertSignatureValid", true))
				{
					result = ValueUtilities.BoolToString(KeyHolder.FKey.CertSignatureValid);
				}
			}
			else
			{
				ValueUtilities.ThrowWithCode(1048580, "Unsupported key parameter");
			}
			return result;
		}

		/// <summary>
		/// Writes OpenSSH certificate fields from raw bytes. Any name starting with Cert, even one
		/// not matched below, switches the key's format to OpenSSH certificate at the end; other
		/// names throw. An out-of-range index appends instead of failing: with two extensions,
		/// CertExtensions[5] adds a new entry with this name and an empty value rather than writing
		/// index 5.
		/// </summary>
		public void SetKeyParameterBytes(string paramName, byte[] value)
		{
			if (KeyHolder == null)
			{
				ValueUtilities.ThrowWithCode(1048578, "No key provided");
			}
			if (SBStrUtils.__Global.StringStartsWith(paramName, "Cert", true))
			{
				if (SBStrUtils.__Global.StringEquals(paramName, "CertIdentifier", true))
				{
					KeyHolder.FKey.CertIdentifier = ValueUtilities.CloneBytes(value);
				}
				else if (SBStrUtils.__Global.StringStartsWith(paramName, "CertCriticalOptions[", true))
				{
					int index = ValueUtilities.ExtractBracketInt(paramName);
					if (index < 0 || index >= KeyHolder.FKey.CertCriticalOptions.Count)
					{
						KeyHolder.FKey.CertCriticalOptions.Add(value, SBUtils.__Global.EmptyArray(), 0);
					}
					else
					{
						KeyHolder.FKey.CertCriticalOptions.set_OIDs(index, value);
					}
				}
				else if (SBStrUtils.__Global.StringStartsWith(paramName, "CertCriticalOptionValues[", true))
				{
					// A non-empty bracket text that does not parse as a number is taken as an
					// option name, and Add is called with it and the value; this branch does not
					// look for an existing option of that name. An out-of-range index, or an empty
					// bracket, appends an entry with an empty name.
					string name = ValueUtilities.ExtractBracketValue(paramName, true);
					int index = (int)ValueUtilities.ParseLongOrDefault(name, -1L);
					if (index == -1 && (name != null && name.Length > 0))
					{
						KeyHolder.FKey.CertCriticalOptions.Add(SBStrUtils.__Global.StrToUTF8(name), value, 0);
					}
					else if (index < 0 || index >= KeyHolder.FKey.CertCriticalOptions.Count)
					{
						KeyHolder.FKey.CertCriticalOptions.Add(SBUtils.__Global.EmptyArray(), value, 0);
					}
					else
					{
						KeyHolder.FKey.CertCriticalOptions[index] = value;
					}
				}
				else if (SBStrUtils.__Global.StringStartsWith(paramName, "CertExtensions[", true))
				{
					int index = ValueUtilities.ExtractBracketInt(paramName);
					if (index < 0 || index >= KeyHolder.FKey.CertExtensions.Count)
					{
						KeyHolder.FKey.CertExtensions.Add(value, SBUtils.__Global.EmptyArray(), 0);
					}
					else
					{
						KeyHolder.FKey.CertExtensions.set_OIDs(index, value);
					}
				}
				else if (SBStrUtils.__Global.StringStartsWith(paramName, "CertExtensionValues[", true))
				{
					string name = ValueUtilities.ExtractBracketValue(paramName, true);
					int index = (int)ValueUtilities.ParseLongOrDefault(name, -1L);
					if (index == -1 && (name != null && name.Length > 0))
					{
						KeyHolder.FKey.CertExtensions.Add(SBStrUtils.__Global.StrToUTF8(name), value, 0);
					}
					else if (index < 0 || index >= KeyHolder.FKey.CertExtensions.Count)
					{
						KeyHolder.FKey.CertExtensions.Add(SBUtils.__Global.EmptyArray(), value, 0);
					}
					else
					{
						KeyHolder.FKey.CertExtensions[index] = value;
					}
				}
				else if (SBStrUtils.__Global.StringEquals(paramName, "CertSigningKey", true))
				{
					// The value is parsed as a private key with an empty password into a temporary
					// key, which is then copied into FCertSigningKey. A parse error throws before
					// FCertSigningKey is touched, and the temporary key is disposed in every case.
					TElSSHKey signingKey = new TElSSHKey();
					try
					{
						int errorCode = signingKey.LoadPrivateKey(value, value != null ? value.Length : 0, "");
						if (errorCode != 0)
						{
							ValueUtilities.ThrowWithCode(34603009, string.Concat("No SSH private key (import error ", ValueUtilities.IntToString(errorCode), ")"));
						}
						if (FCertSigningKey == null)
						{
							FCertSigningKey = new TElSSHKey();
						}
						signingKey.Copy(ref FCertSigningKey);
					}
					finally
					{
						object item = signingKey;
						ValueUtilities.DisposeAndNull(ref item);
						signingKey = (TElSSHKey)item;
					}
				}
				// Runs for every Cert name that reached this block, including unrecognized ones,
				// so the parameter getters accept the key as a certificate afterwards.
				KeyHolder.FKey.KeyFormat = TSBSSHKeyFormat.kfOpenSSHCert;
			}
			else
			{
				ValueUtilities.ThrowWithCode(1048580, "Unsupported key parameter");
			}
		}

		/// <summary>
		/// Text counterpart of SetKeyParameterBytes, with the same append-on-bad-index and
		/// format-switch rules; strings are stored as UTF-8 bytes. It also sets Headers, the serial
		/// number, role, principals, validity dates and the two counts.
		/// </summary>
		public void SetKeyParameterText(string paramName, string value)
		{
			if (KeyHolder == null)
			{
				ValueUtilities.ThrowWithCode(1048578, "No key provided");
			}
			if (SBStrUtils.__Global.StringEquals(paramName, "Headers", true))
			{
				KeyHolder.FKey.Headers.Text = GetConverter().FormatRaw(value);
			}
			else if (SBStrUtils.__Global.StringStartsWith(paramName, "Cert", true))
			{
				if (SBStrUtils.__Global.StringEquals(paramName, "CertSerialNumber", true))
				{
					// Text that does not parse gives 0. The signed result is cast to ulong, so -1
					// becomes 18446744073709551615.
					KeyHolder.FKey.CertSerialNumber = (ulong)ValueUtilities.ParseLongOrDefault(value, 0L);
				}
				else if (SBStrUtils.__Global.StringEquals(paramName, "CertRole", true))
				{
					// "user" maps to 1 and "host" to 2, case-insensitively. Any other text is
					// parsed as a number, defaulting to 1.
					if (ValueUtilities.EqualsIgnoreCase(value, "user"))
					{
						KeyHolder.FKey.CertRole = 1;
					}
					else if (ValueUtilities.EqualsIgnoreCase(value, "host"))
					{
						KeyHolder.FKey.CertRole = 2;
					}
					else
					{
						KeyHolder.FKey.CertRole = (int)ValueUtilities.ParseLongOrDefault(value, 1L);
					}
				}
				else if (SBStrUtils.__Global.StringEquals(paramName, "CertIdentifier", true))
				{
					KeyHolder.FKey.CertIdentifier = SBStrUtils.__Global.StrToUTF8(value);
				}
				else if (SBStrUtils.__Global.StringEquals(paramName, "CertPrincipals", true))
				{
					KeyHolder.FKey.CertPrincipals.Text = value;
				}
				else if (SBStrUtils.__Global.StringEquals(paramName, "CertValidFrom", true))
				{
					KeyHolder.FKey.CertValidFrom = ValueUtilities.ParseDateTime(value);
				}
				else if (SBStrUtils.__Global.StringEquals(paramName, "CertValidTo", true))
				{
					KeyHolder.FKey.CertValidTo = ValueUtilities.ParseDateTime(value);
				}
				else if (SBStrUtils.__Global.StringEquals(paramName, "CertCriticalOptionCount", true))
				{
					// Sets Count directly from the parsed number, or 0 when the text does not
					// parse.
					KeyHolder.FKey.CertCriticalOptions.Count = (int)ValueUtilities.ParseLongOrDefault(value, 0L);
				}
				else if (SBStrUtils.__Global.StringStartsWith(paramName, "CertCriticalOptions[", true))
				{
					int index = ValueUtilities.ExtractBracketInt(paramName);
					if (index < 0 || index >= KeyHolder.FKey.CertCriticalOptions.Count)
					{
						KeyHolder.FKey.CertCriticalOptions.Add(SBStrUtils.__Global.StrToUTF8(value), SBUtils.__Global.EmptyArray(), 0);
					}
					else
					{
						KeyHolder.FKey.CertCriticalOptions.set_OIDs(index, SBStrUtils.__Global.StrToUTF8(value));
					}
				}
				else if (SBStrUtils.__Global.StringStartsWith(paramName, "CertCriticalOptionValues[", true))
				{
					string name = ValueUtilities.ExtractBracketValue(paramName, true);
					int index = (int)ValueUtilities.ParseLongOrDefault(name, -1L);
					if (index == -1 && (name != null && name.Length > 0))
					{
						KeyHolder.FKey.CertCriticalOptions.Add(SBStrUtils.__Global.StrToUTF8(name), SBStrUtils.__Global.StrToUTF8(value), 0);
					}
					else if (index < 0 || index >= KeyHolder.FKey.CertCriticalOptions.Count)
					{
						KeyHolder.FKey.CertCriticalOptions.Add(SBUtils.__Global.EmptyArray(), SBStrUtils.__Global.StrToUTF8(value), 0);
					}
					else
					{
						KeyHolder.FKey.CertCriticalOptions[index] = SBStrUtils.__Global.StrToUTF8(value);
					}
				}
				else if (SBStrUtils.__Global.StringEquals(paramName, "CertExtensionCount", true))
				{
					KeyHolder.FKey.CertExtensions.Count = (int)ValueUtilities.ParseLongOrDefault(value, 0L);
				}
				else if (SBStrUtils.__Global.StringStartsWith(paramName, "CertExtensions[", true))
				{
					int index = ValueUtilities.ExtractBracketInt(paramName);
					if (index < 0 || index >= KeyHolder.FKey.CertExtensions.Count)
					{
						KeyHolder.FKey.CertExtensions.Add(SBStrUtils.__Global.StrToUTF8(value), SBUtils.__Global.EmptyArray(), 0);
					}
					else
					{
						KeyHolder.FKey.CertExtensions.set_OIDs(index, SBStrUtils.__Global.StrToUTF8(value));
					}
				}
				else if (SBStrUtils.__Global.StringStartsWith(paramName, "CertExtensionValues[", true))
				{
					string name = ValueUtilities.ExtractBracketValue(paramName, true);
					int index = (int)ValueUtilities.ParseLongOrDefault(name, -1L);
					if (index == -1 && (name != null && name.Length > 0))
					{
						KeyHolder.FKey.CertExtensions.Add(SBStrUtils.__Global.StrToUTF8(name), SBStrUtils.__Global.StrToUTF8(value), 0);
					}
					else if (index < 0 || index >= KeyHolder.FKey.CertExtensions.Count)
					{
						KeyHolder.FKey.CertExtensions.Add(SBUtils.__Global.EmptyArray(), SBStrUtils.__Global.StrToUTF8(value), 0);
					}
					else
					{
						KeyHolder.FKey.CertExtensions[index] = SBStrUtils.__Global.StrToUTF8(value);
					}
				}
				else if (SBStrUtils.__Global.StringEquals(paramName, "CertSigningKey", true))
				{
					TElSSHKey signingKey = new TElSSHKey();
					try
					{
						// The text is turned into bytes with BytesOfString, then goes through the
						// same private-key parse and copy as the bytes setter.
						byte[] keyData = SBUtils.__Global.BytesOfString(value);
						int errorCode = signingKey.LoadPrivateKey(keyData, keyData != null ? keyData.Length : 0, "");
						if (errorCode != 0)
						{
							ValueUtilities.ThrowWithCode(34603009, string.Concat("No SSH private key (import error ", ValueUtilities.IntToString(errorCode), ")"));
						}
						if (FCertSigningKey == null)
						{
							FCertSigningKey = new TElSSHKey();
						}
						signingKey.Copy(ref FCertSigningKey);
					}
					finally
					{
						object item = signingKey;
						ValueUtilities.DisposeAndNull(ref item);
						signingKey = (TElSSHKey)item;
					}
				}
				KeyHolder.FKey.KeyFormat = TSBSSHKeyFormat.kfOpenSSHCert;
			}
			else
			{
				ValueUtilities.ThrowWithCode(1048580, "Unsupported key parameter");
			}
		}

		/// <summary>
		/// Builds the SSH key from the current certificate's native object; both the Certificate
		/// reference and its native certificate must be set. Unlike ImportFromKeyMaterial, a
		/// failure here leaves KeyHolder as it is.
		/// </summary>
		public void ImportFromCertificate()
		{
			if (Certificate == null || Certificate.NativeCertificate == null)
			{
				ValueUtilities.ThrowWithCode(1048578, "No certificate provided");
			}
			if (KeyHolder == null)
			{
				KeyHolder = new SshKey();
			}
			KeyHolder.FKey.Import(Certificate.NativeCertificate);
			IsGenerated = false;
		}

		/// <summary>
		/// Converts the current crypto key into an SSH key by exporting it through a temporary
		/// CryptoKeyManager2 and loading the resulting bytes. The key type passed to the export is
		/// 2 when a secret key is present and 1 when only a public key is, and the same presence
		/// test chooses between LoadPrivateKey and LoadPublicKey. Material with neither part throws
		/// before anything is created.
		/// </summary>
		public void ImportFromKeyMaterial()
		{
			if(KeyMaterial != null && KeyMaterial.NativeKey != null)
			{
				int keyType = 0;
				if (KeyMaterial.IsSecretKeyPresent())
				{
					keyType = 2;
				}
				else if (KeyMaterial.IsPublicKeyPresent())
				{
					keyType = 1;
				}
				else
				{
					ValueUtilities.ThrowWithCode(1048578, "Invalid key type");
				}
				if (KeyHolder == null)
				{
					KeyHolder = new SshKey();
				}
				var	keyManager = new CryptoKeyManager2(null, null);
				try
				{
					byte[] keyData;
					keyManager.KeyMaterial = KeyMaterial;
					keyData = keyManager.ExportKeyBytes(3, keyType, "");
					int loadResult;
					try
					{
						if (KeyMaterial.IsSecretKeyPresent())
						{
							loadResult = KeyHolder.FKey.LoadPrivateKey(keyData, keyData != null ? keyData.Length : 0, "");
						}
						else
						{
							loadResult = KeyHolder.FKey.LoadPublicKey(keyData, keyData != null ? keyData.Length : 0);
						}
					}
					catch (Exception ex)
					{
						// Assigning loadResult keeps it definitely assigned after the catch,
						// because the compiler treats ThrowWithMessage as an ordinary call that
						// may return.
						loadResult = -1;
						object item = KeyHolder;
						ValueUtilities.DisposeAndNull(ref item);
						KeyHolder = (SshKey)item;
						StreamUtils.ThrowWithMessage(ex, "Failed to import key");
					}
					// A non-zero result from either load is reported as an invalid key. KeyHolder
					// is disposed only when the load threw.
					if (loadResult != 0)
					{
						ValueUtilities.ThrowWithCode(1048578, "Invalid key");
					}
				}
				finally
				{
					// The temporary manager is disposed even when the export or the load throws.
					object item = keyManager;
					ValueUtilities.DisposeAndNull(ref item);
					keyManager = (CryptoKeyManager2)item;
				}
			}
			else
			{
				ValueUtilities.ThrowWithCode(1048578, "No key provided");
			}
			IsGenerated = false;
		}

		/// <summary>
		/// Setting Key copies into the held key as SetKey does, so the getter returns the manager's
		/// own instance rather than the object that was assigned.
		/// </summary>
		public SshKey Key
		{
			get
			{
				return GetKey();
			}
			set
			{
				SetKey(value);
			}
		}

		/// <summary>
		/// Setting this copies into CertificateStore, so reading it back returns the store, not the
		/// assigned object.
		/// </summary>
		public CertificateEntry CurrentCertificate
		{
			get
			{
				return GetCertificate();
			}
			set
			{
				SetCertificate(value);
			}
		}

		/// <summary>
		/// Setting this copies into KeyMaterialStore, so reading it back returns the store, not the
		/// assigned object.
		/// </summary>
		public CryptoKey2 CurrentKeyMaterial
		{
			get
			{
				return GetKeyMaterial();
			}
			set
			{
				SetKeyMaterial(value);
			}
		}

		/// <summary>
		/// Config values are formatted and parsed by the MetaClass2 singleton.
		/// </summary>
		public override ComponentBase.ValueConverter GetConverter()
		{
			return MetaClass2.Instance84;
		}

		/// <summary>
		/// The converter argument is not used; the call goes to the shared
		/// ProviderFactory.Instance.
		/// </summary>
		public static void RegisterWith(ComponentBase.ValueConverter converter)
		{
			ProviderSettings.ProviderFactory.Instance.Open2();
		}

		public static void UnregisterWith(ComponentBase.ValueConverter converter)
		{
			ProviderSettings.ProviderFactory.Instance.Close2();
		}

		/// <summary>
		/// Factory for this component. Its static constructor creates one instance, Instance84,
		/// which both creates managers and serves as their value converter.
		/// </summary>
		public class MetaClass2 : ProviderSettings.ProviderFactory
		{
			public static readonly SshKeyManager.MetaClass2 Instance84;

			protected internal MetaClass2()
			{
			}

			static MetaClass2()
			{
				Instance84 = new SshKeyManager.MetaClass2();
			}

			public override Type GetComponentType()
			{
				return typeof(SshKeyManager);
			}

			public override object CreateComponent(object owner, object context)
			{
				return new SshKeyManager(owner, context);
			}

			public override void Open2()
			{
				SshKeyManager.RegisterWith(this);
			}

			public override void Close2()
			{
				SshKeyManager.UnregisterWith(this);
			}
		}
	}
}
