/*
 * Represents a key held by the Windows CryptoAPI or CNG, reached through a bound certificate
 * context, a key container this object creates, or a provider handle given as a property. Public
 * components, blobs and symmetric values are kept in managed fields. Imports decode the input,
 * pick a registered provider that supports the algorithm, create a container and import a provider
 * blob, leaving FProvHandle and FKeyHandle set. Exports copy the stored blobs, loading the private
 * one from the certificate's provider when it is first needed. Provider handles carry an ownership
 * flag and an optional cache that holds its own reference, and Reset releases handles in an order
 * that still lets IsCngProvHandle choose the right release call. FDomainParams must exist before
 * Reset runs, a DSA key handle is rebuilt only once P, Q, G and Y are all set, and Dispose tears
 * everything down once through FinalizeKey.
 */
using System;
using SBCustomCertStorage;
using SBCryptoProv;
using SBUtils;
using SBPKCS7;
using SBCryptoProvUtils;
using SBCryptoProvWin32;
using SBECommon;
using SBConstants;
using SBStrUtils;
using SBASN1Tree;
using SBASN1;
using SBX509;
using SBMessages;
using SBCryptoTools;
using SBRSACommon;
using SBRDN;
using SBRSA;
using SBECCommon;
using SBECC;
using SBDSA;
using SBCertUtils;
using SBWinCrypt;
using System.Runtime.InteropServices;
using SBUnicode;
using sbx222x;
using SBWin32FileStorage;
using SBMSKeyBlob;
using SBRandom;
using SBDumper;
using sbx223x;
using SBBinaryReader;
using SBGOST28147;

namespace sbx200x
{
	/// <summary>
	///  Win32 Crypto key
	/// </summary>
	internal sealed partial class Win32CryptoKey : SBCryptoProv.TElCustomCryptoKey
	{
		#region Error codes

		/// <summary>
		/// Codes passed as the first argument of every EElWin32CryptoProviderError this class
		/// throws; each throw pairs one of them with its own message text.
		/// </summary>
		private const int ErrorFeatureNotAvailable = 88066;
		private const int ErrorUnsupportedValue = 88069;
		private const int ErrorInvalidKeyMaterial = 88070;
		private const int ErrorInvalidPropertyValue = 88077;
		private const int ErrorBufferTooSmall = 88080;
		private const int ErrorUnsupportedAlgorithm = 88081;
		private const int ErrorInvalidKeyFormat = 88085;
		private const int ErrorCantCloneHandle = 88093;
		private const int ErrorCantExportSecretKey = 88107;
		private const int ErrorCantImportKey = 88265;
		private const int ErrorCantAcquireContext = 88266;

		#endregion

		#region Internal fields

		/// <summary>
		/// Certificate context the key is bound to, set through SB_KEYPROP_WIN32_CERTCONTEXT. While
		/// it is non-zero, questions about the private key, secrecy and exportability are answered
		/// by opening the key provider named in the certificate's properties. Reset frees it with
		/// CertFreeCertificateContext.
		/// </summary>
		internal IntPtr FCertContext;
		/// <summary>
		/// Key material parsed out of an exported provider blob, or the bytes given to
		/// ImportSecret. A non-empty value makes GetIsExportable true without asking the provider,
		/// and ExportSecret copies it out.
		/// </summary>
		internal byte[] FPrivateKeyBlob;
		/// <summary>
		/// Bytes given to ImportPublic or parsed from a public export. ParsePublicKey decodes the
		/// RSA or DSA components from it, and ExportPublic returns it as it is for non-symmetric
		/// algorithms.
		/// </summary>
		internal byte[] FPublicKeyBlob;
		internal bool FRawRsaKey;
		internal byte[] FRsaM;
		internal byte[] FRsaE;
		internal byte[] FDsaP;
		internal byte[] FDsaQ;
		internal byte[] FDsaG;
		internal byte[] FDsaY;
		internal int FAlgorithm;
		/// <summary>
		/// Key handle and the provider context it lives in. FProvHandle is released by this object
		/// only while FOwnsProvHandle is true; ImportSymmetricKey clears that flag because it uses
		/// the caller's provider.
		/// </summary>
		internal IntPtr FKeyHandle;
		internal IntPtr FProvHandle;
		/// <summary>
		/// When this and FProvHandle are both non-zero, IsCngProvHandle treats FProvHandle as a CNG
		/// storage provider, which changes how Reset releases it and how Clone shares it.
		/// </summary>
		internal IntPtr FCngKeyHandle;
		/// <summary>
		/// Cache filled by AcquireContext when key-context caching is on. The cache holds its own
		/// reference on the provider, so a caller can release the handle it was given while the
		/// cached one stays valid. FCachedCngKeyHandle gets no added reference and is freed only by
		/// Reset.
		/// </summary>
		internal IntPtr FCachedProvHandle;
		/// <summary>
		/// Extra provider context that Reset and DestroyPrivateKeyContainer release and that
		/// receives PIN changes from SetKeyProp; Clone adds a reference for the copy.
		/// </summary>
		internal IntPtr FPubProvHandle;
		internal uint FCachedKeySpec;
		internal IntPtr FCachedCngKeyHandle;
		internal byte[] FValue;
		internal byte[] FIV;
		internal byte[] FStrLabel;
		internal int FSaltSize;
		/// <summary>
		/// Starts true in the constructor; cleared when a provider handle is borrowed, so Reset and
		/// the import paths only forget such a handle instead of releasing it.
		/// </summary>
		internal bool FOwnsProvHandle;
		internal int FContainerProvType;
		internal string FContainerProvName;
		/// <summary>
		/// FContainerName is the container CreatePrivateKeyContainer acquired. FKeyContainerName
		/// and FProviderName are caller overrides from SetKeyProp that take priority over the names
		/// stored in a certificate's properties.
		/// </summary>
		internal string FContainerName;
		internal string FProviderName;
		internal string FKeyContainerName;
		/// <summary>
		/// PINs sent to each provider as it is acquired (ApplyPins) and to every open provider when
		/// changed through SetKeyProp.
		/// </summary>
		internal byte[] FKeyExchangePin;
		internal byte[] FSignaturePin;
		/// <summary>
		/// These two flags decide GetIsSecret for keys that have a key handle and a container name
		/// but no certificate.
		/// </summary>
		internal bool FSecretImported;
		internal bool FSecretGenerated;
		/// <summary>
		/// FContainerCreated marks a container this object made and must remove; FPersistent, set
		/// by Persistentiate, stops the removal but not the forgetting of its name.
		/// </summary>
		internal bool FContainerCreated;
		internal bool FPersistent;
		internal uint FKeySpec;
		internal uint FPubKeySpec;
		/// <summary>
		/// Lets FinalizeKey run its teardown at most once.
		/// </summary>
		internal bool FFinalized;
		internal SBECCommon.TElECDomainParameters FDomainParams;
		internal bool FEcPublicSet;
		internal bool FEcPrivateSet;
		/// <summary>
		/// FEcPublicSet is true only when both FEcQX and FEcQY are non-empty, and FEcPrivateSet
		/// follows whether FEcD is non-empty; FEcQ keeps the whole encoded point as given.
		/// </summary>
		internal byte[] FEcQX;
		internal byte[] FEcQY;
		internal byte[] FEcQ;
		internal byte[] FEcD;
		internal bool FEcCompressPoints;
		internal bool FEcHybridPoints;
		internal bool FEcReserved;
		internal int FHashAlgorithm;
		internal byte[] FGostParamSet;
		internal byte[] FGostDigestParamSet;
		internal byte[] FGostEncryptionParamSet;

		#endregion

		/// <summary>
		/// Loads the bound certificate's private key into FPrivateKeyBlob, or with checkOnly only
		/// asks whether it could be exported. Returns false at once when no certificate context is
		/// set.
		/// </summary>
		internal bool LoadPrivateKey(bool checkOnly = false)
		{
			IntPtr certStore = IntPtr.Zero;
			IntPtr certContext = GetCertContext(ref certStore);
			if (certContext == IntPtr.Zero)
				return false;
			return LoadPrivateKeyFromContext(certContext, checkOnly);
		}

		/// <summary>
		/// Returns FCertContext unchanged and, when it is non-zero, marshals the CERT_CONTEXT it
		/// points to so its store handle can be passed back through certStore; with no context,
		/// certStore keeps its incoming value.
		/// </summary>
		internal IntPtr GetCertContext(ref IntPtr certStore)
		{
			IntPtr certContext = FCertContext;
			if (certContext != IntPtr.Zero)
			{
				SBWinCrypt.CERT_CONTEXT context = new SBWinCrypt.CERT_CONTEXT();
				Marshal.PtrToStructure(certContext, context);
				certStore = context.hCertStore;
			}
			return certContext;
		}

		/// <summary>
		/// Gets a provider for the certificate's key (through the cache when enabled), fetches the
		/// user key for the recorded key spec, falls back to the other spec, and exports it with
		/// ExportPrivateKey. Every handle obtained here is released in finally blocks, so only the
		/// cache's own references outlive the call. Returns false when the provider cannot be
		/// acquired or neither spec yields a key.
		/// </summary>
		internal bool LoadPrivateKeyFromContext(IntPtr certContext, bool checkOnly = false)
		{
			IntPtr userKey = IntPtr.Zero;
			bool result = false;
			uint keySpec = 0;
			IntPtr prov = IntPtr.Zero;
			IntPtr cngKey = IntPtr.Zero;
			if (AcquireContext(ref prov, ref keySpec, ref cngKey, false, CacheKeyContexts()))
			{
				// Specs 1 and 2 are tried in turn: 2 falls back to 1, and any other value,
				// including 0, falls back to 2. For example keySpec 1 gives otherKeySpec 2.
				uint otherKeySpec = keySpec == 2 ? 1u : 2u;
				try
				{
					// CryptGetUserKey returns non-zero on success; the key it gives is destroyed
					// right after the export, so only the exported bytes remain.
					if (SBWinCrypt.__Global.CryptGetUserKey(prov, keySpec, ref userKey) != 0)
					{
						try
						{
							result = ExportPrivateKey(prov, userKey, checkOnly);
						}
						finally
						{
							SBWinCrypt.__Global.CryptDestroyKey(userKey);
						}
					}
					else if (SBWinCrypt.__Global.CryptGetUserKey(prov, otherKeySpec, ref userKey) != 0)
					{
						try
						{
							result = ExportPrivateKey(prov, userKey, checkOnly);
						}
						finally
						{
							SBWinCrypt.__Global.CryptDestroyKey(userKey);
						}
					}
				}
				finally
				{
					if (SBDumper.__Global.Dumper != null)
						if (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlDisable)
							SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, "Base", "SBCryptoProvWin32", "TEdHrp22ZjcjdnDcn", "LoadPrivateKeyFromContext", "Releasing context (9)");
					// The release call must match how the provider was opened: a CNG provider goes
					// back through FreeCNGStorageProvider, a CryptoAPI one through
					// CryptReleaseContext. Either drops only the reference AcquireContext handed
					// out, so a cached provider stays open.
					if (prov != IntPtr.Zero)
					{
						if (cngKey != IntPtr.Zero)
						{
							// The cached CNG key handle is shared with the cache without an added
							// reference, so freeing it here would leave FCachedCngKeyHandle
							// pointing at a freed key; only a key opened for this call alone is
							// freed.
							if (cngKey != FCachedCngKeyHandle)
								SBWinCrypt.__Global.NCryptFreeObject(cngKey);
							SBCryptoProvWin32.__Global.F().FreeCNGStorageProvider(prov);
						}
						else
							SBWinCrypt.__Global.CryptReleaseContext(prov, 0);
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Exports key with CryptExportKey blob type 7 in two passes: first with no buffer to learn
		/// the size, then into unmanaged memory copied to a managed array. ParseMSKeyBlob extracts
		/// the key material into FPrivateKeyBlob. Returns false when an export call or the parse
		/// fails; with checkOnly it stops after the size query.
		/// </summary>
		internal bool ExportPrivateKey(IntPtr prov, IntPtr key, bool checkOnly = false)
		{
			byte[] keyParam = null;
			byte[] blob = null;
			IntPtr hash = IntPtr.Zero;
			byte[] password = null;
			SBUtils.__Global.SetLength(ref password, 0);
			bool result = true;
			uint blobSize = 0;
			IntPtr exportKey = IntPtr.Zero;
			GCHandle handle;
			// Only algorithm 29700 runs this preparation: it creates a hash on prov, hashes the
			// bytes of a fixed string, and writes a four-byte parameter with id 7 to exportKey.
			if (FAlgorithm == 29700)
			{
				SBWinCrypt.__Global.CryptCreateHash(prov, 32798, IntPtr.Zero, 0, ref hash);
				password = SBUtils.__Global.BytesOfString("password");
				handle = GCHandle.Alloc(password, GCHandleType.Pinned);
				try
				{
					int passwordLength = password == null ? 0 : password.Length;
					SBWinCrypt.__Global.CryptHashData(hash, Marshal.UnsafeAddrOfPinnedArrayElement(password, 0), (uint)passwordLength, 0);
				}
				finally
				{
					handle.Free();
				}
				uint algId = 26143;
				// algId is laid out lowest byte first: 26143 is 0x661F, so keyParam becomes 1F 66
				// 00 00.
				SBUtils.__Global.SetLength(ref keyParam, 4);
				keyParam[0] = (byte)(algId & 0xFF);
				keyParam[1] = (byte)((algId >> 8) & 0xFF);
				keyParam[2] = (byte)((algId >> 16) & 0xFF);
				keyParam[3] = (byte)((algId >> 24) & 0xFF);
				handle = GCHandle.Alloc(keyParam, GCHandleType.Pinned);
				try
				{
					SBWinCrypt.__Global.CryptSetKeyParam(exportKey, 7, Marshal.UnsafeAddrOfPinnedArrayElement(keyParam, 0), 0);
				}
				finally
				{
					handle.Free();
				}
			}
			// This first call only reports the required size; a zero return means the key cannot
			// be exported this way, and the method reports false before allocating anything.
			if (SBWinCrypt.__Global.CryptExportKey(key, exportKey, 7, 0, IntPtr.Zero, ref blobSize) == 0)
			{
				result = false;
				return result;
			}
			if (checkOnly)
			{
				// checkOnly counts any non-zero reported size as exportable and leaves
				// FPrivateKeyBlob untouched.
				result = blobSize != 0;
				return result;
			}
			SBUtils.__Global.SetLength(ref blob, (int)blobSize);
			IntPtr buffer = Marshal.AllocCoTaskMem((int)blobSize);
			try
			{
				// blobSize goes in by reference again because this call reports the length
				// actually written; the array is resized to that length before the copy.
				if (SBWinCrypt.__Global.CryptExportKey(key, exportKey, 7, 0, buffer, ref blobSize) != 0)
				{
					int keySize = 0;
					SBUtils.__Global.SetLength(ref blob, (int)blobSize);
					Marshal.Copy(buffer, blob, 0, (int)blobSize);
					byte[] keyData = null;
					int blobType;
					// ParseMSKeyBlob runs twice: with keyData null it reports keySize; after
					// keyData is sized, the second call fills it and returns 0 on success.
					SBMSKeyBlob.__Global.ParseMSKeyBlob(blob, ref keyData, ref keySize, out blobType);
					SBUtils.__Global.SetLength(ref keyData, keySize);
					if (SBMSKeyBlob.__Global.ParseMSKeyBlob(blob, ref keyData, ref keySize, out blobType) == 0)
						FPrivateKeyBlob = SBUtils.__Global.CloneArray(keyData);
					else
						result = false;
				}
				else
					result = false;
			}
			finally
			{
				// The managed copy is emptied and the unmanaged buffer freed on every path,
				// failures included.
				SBUtils.__Global.SetLength(ref blob, 0);
				Marshal.FreeCoTaskMem(buffer);
			}
			return result;
		}

		/// <summary>
		/// Same two-pass export as ExportPrivateKey, but with blob type 6, no export key and no
		/// check-only mode; the parsed material replaces FPublicKeyBlob. Returns false when the
		/// size query, the export or the parse fails.
		/// </summary>
		internal bool ExportPublicKey(IntPtr prov, IntPtr key)
		{
			byte[] blob = null;
			bool result = true;
			uint blobSize = 0;
			if (SBWinCrypt.__Global.CryptExportKey(key, IntPtr.Zero, 6, 0, IntPtr.Zero, ref blobSize) == 0)
			{
				result = false;
				return result;
			}
			SBUtils.__Global.SetLength(ref blob, (int)blobSize);
			IntPtr buffer = Marshal.AllocCoTaskMem((int)blobSize);
			try
			{
				if (SBWinCrypt.__Global.CryptExportKey(key, IntPtr.Zero, 6, 0, buffer, ref blobSize) != 0)
				{
					int keySize = 0;
					SBUtils.__Global.SetLength(ref blob, (int)blobSize);
					Marshal.Copy(buffer, blob, 0, (int)blobSize);
					byte[] keyData = null;
					int blobType;
					SBMSKeyBlob.__Global.ParseMSKeyBlob(blob, ref keyData, ref keySize, out blobType);
					SBUtils.__Global.SetLength(ref keyData, keySize);
					if (SBMSKeyBlob.__Global.ParseMSKeyBlob(blob, ref keyData, ref keySize, out blobType) == 0)
						FPublicKeyBlob = SBUtils.__Global.CloneArray(keyData);
					else
						result = false;
				}
				else
					result = false;
			}
			finally
			{
				SBUtils.__Global.SetLength(ref blob, 0);
				Marshal.FreeCoTaskMem(buffer);
			}
			return result;
		}

		/// <summary>
		/// Reads the certificate's key provider information (context property 2) and opens that
		/// key. A non-zero provider type is opened with CryptAcquireContext and the stored flags;
		/// type 0 is opened as a CNG storage provider plus NCryptOpenKey, returning the key in
		/// cngKey. With checkPresenceOnly nothing is opened and the result only says the property
		/// could be read. Returns false when no certificate is bound.
		/// </summary>
		internal bool AcquireCertificateContext(ref IntPtr prov, ref IntPtr cngKey, bool checkPresenceOnly = false)
		{
			if (SBDumper.__Global.Dumper != null)
				if (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlDisable)
					if (checkPresenceOnly)
						SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, "Base", "SBCryptoProvWin32", "TEdHrp22ZjcjdnDcn", "AcquireCertificateContext", "CheckPresenseOnly = true)");
					else
						SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, "Base", "SBCryptoProvWin32", "TEdHrp22ZjcjdnDcn", "AcquireCertificateContext", "CheckPresenseOnly = false");
			bool result = false;
			if (FCertContext == IntPtr.Zero)
				return result;
			uint size = 0;
			// The property is read twice, first with no buffer to learn its size and then into a
			// buffer of that size, which the finally block frees.
			SBWinCrypt.__Global.CertGetCertificateContextProperty(FCertContext, 2, IntPtr.Zero, ref size);
			IntPtr buffer = Marshal.AllocCoTaskMem((int)size);
			try
			{
				if (SBWinCrypt.__Global.CertGetCertificateContextProperty(FCertContext, 2, buffer, ref size) != 0)
				{
					SBWinCrypt._CRYPT_KEY_PROV_INFO info = new SBWinCrypt._CRYPT_KEY_PROV_INFO();
					Marshal.PtrToStructure(buffer, info);
					if (info.dwProvType != 0)
					{
						string containerName;
						// Non-empty FKeyContainerName and FProviderName replace the container and
						// provider names stored with the certificate; the CNG branch below uses
						// the stored names directly and takes neither override.
						if (string.IsNullOrEmpty(FKeyContainerName))
							containerName = Marshal.PtrToStringUni(info.pwszContainerName);
						else
							containerName = FKeyContainerName;
						string providerName;
						if (string.IsNullOrEmpty(FProviderName))
							providerName = Marshal.PtrToStringUni(info.pwszProvName);
						else
							providerName = FProviderName;
						if (!checkPresenceOnly)
						{
							// PINs are applied only after a successful acquisition, so the
							// provider has them before any key is used.
							result = SBWinCrypt.__Global.CryptAcquireContext(ref prov, containerName, providerName, info.dwProvType, info.dwFlags) != 0;
							if (result)
								ApplyPins(prov);
						}
						else
							result = true;
						// FKeySpec records the certificate's key spec even in presence-check mode;
						// AcquireContext copies it into the caller's keySpec.
						FKeySpec = info.dwKeySpec;
					}
					else if (!checkPresenceOnly)
					{
						uint status = SBCryptoProvWin32.__Global.F().OpenCNGStorageProvider(ref prov, info.pwszProvName, 0);
						if ((int)status == 0)
						{
							uint keyStatus = SBWinCrypt.__Global.NCryptOpenKey(prov, ref cngKey, info.pwszContainerName, 0, info.dwFlags);
							if ((int)keyStatus == 0)
							{
								result = true;
								ApplyPins(prov);
							}
							else
							{
								// When the provider opens but the key does not, the provider is
								// freed and prov set back to zero so the caller has nothing to
								// release; result stays false.
								SBCryptoProvWin32.__Global.F().FreeCNGStorageProvider(prov);
								prov = IntPtr.Zero;
							}
						}
					}
					else
						result = true;
				}
			}
			finally
			{
				Marshal.FreeCoTaskMem(buffer);
			}
			if (SBDumper.__Global.Dumper != null)
				if (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlDisable)
					if (result)
						SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, "Base", "SBCryptoProvWin32", "TEdHrp22ZjcjdnDcn", "AcquireCertificateContext", "Result=true");
					else
						SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, "Base", "SBCryptoProvWin32", "TEdHrp22ZjcjdnDcn", "AcquireCertificateContext", "Result=false");
			return result;
		}

		/// <summary>
		/// Opens the certificate's key container with provider type 24 and no provider name,
		/// whatever type the certificate records; the certificate's flags are kept and
		/// FKeyContainerName still replaces the stored container name. Sets FKeySpec from the
		/// certificate and applies PINs on success.
		/// </summary>
		internal bool AcquireCertificateContextAES(ref IntPtr prov)
		{
			if (SBDumper.__Global.Dumper != null)
				if (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlDisable)
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, "Base", "SBCryptoProvWin32", "TEdHrp22ZjcjdnDcn", "AcquireCertificateContextAES", "Start");
			bool result = false;
			if (FCertContext == IntPtr.Zero)
				return result;
			uint size = 0;
			SBWinCrypt.__Global.CertGetCertificateContextProperty(FCertContext, 2, IntPtr.Zero, ref size);
			IntPtr buffer = Marshal.AllocCoTaskMem((int)size);
			try
			{
				if (SBWinCrypt.__Global.CertGetCertificateContextProperty(FCertContext, 2, buffer, ref size) != 0)
				{
					SBWinCrypt._CRYPT_KEY_PROV_INFO info = new SBWinCrypt._CRYPT_KEY_PROV_INFO();
					Marshal.PtrToStructure(buffer, info);
					string containerName;
					if (string.IsNullOrEmpty(FKeyContainerName))
						containerName = Marshal.PtrToStringUni(info.pwszContainerName);
					else
						containerName = FKeyContainerName;
					result = SBWinCrypt.__Global.CryptAcquireContext(ref prov, containerName, null, 24, info.dwFlags) != 0;
					FKeySpec = info.dwKeySpec;
					if (result)
						ApplyPins(prov);
				}
			}
			finally
			{
				Marshal.FreeCoTaskMem(buffer);
			}
			if (SBDumper.__Global.Dumper != null)
				if (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlDisable)
					if (result)
						SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, "Base", "SBCryptoProvWin32", "TEdHrp22ZjcjdnDcn", "AcquireCertificateContextAES", "Result=true");
					else
						SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, "Base", "SBCryptoProvWin32", "TEdHrp22ZjcjdnDcn", "AcquireCertificateContextAES", "Result=false");
			return result;
		}

		/// <summary>
		/// Opens FContainerName with provider type 24 and flags 0 and always sets FKeySpec to 2,
		/// even when the acquisition fails.
		/// </summary>
		internal bool AcquireKeyContextAES(ref IntPtr prov)
		{
			if (SBDumper.__Global.Dumper != null)
				if (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlDisable)
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, "Base", "SBCryptoProvWin32", "TEdHrp22ZjcjdnDcn", "AcquireKeyContextAES", "Start");
			bool result = SBWinCrypt.__Global.CryptAcquireContext(ref prov, FContainerName, null, 24, 0) != 0;
			FKeySpec = 2;
			if (result)
				ApplyPins(prov);
			if (SBDumper.__Global.Dumper != null)
				if (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlDisable)
					if (result)
						SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, "Base", "SBCryptoProvWin32", "TEdHrp22ZjcjdnDcn", "AcquireKeyContextAES", "Result=true");
					else
						SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, "Base", "SBCryptoProvWin32", "TEdHrp22ZjcjdnDcn", "AcquireKeyContextAES", "Result=false");
			return result;
		}

		/// <summary>
		/// Same lookup as the CryptoAPI path of AcquireCertificateContext, but it acquires with
		/// flags 0 rather than the certificate's flags and stores the key spec in FPubKeySpec
		/// instead of FKeySpec.
		/// </summary>
		internal bool AcquireCertificateContextPub(ref IntPtr prov)
		{
			if (SBDumper.__Global.Dumper != null)
				if (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlDisable)
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, "Base", "SBCryptoProvWin32", "TEdHrp22ZjcjdnDcn", "AcquireCertificateContextPub", "Start");
			bool result = false;
			if (FCertContext == IntPtr.Zero)
				return result;
			uint size = 0;
			SBWinCrypt.__Global.CertGetCertificateContextProperty(FCertContext, 2, IntPtr.Zero, ref size);
			IntPtr buffer = Marshal.AllocCoTaskMem((int)size);
			try
			{
				if (SBWinCrypt.__Global.CertGetCertificateContextProperty(FCertContext, 2, buffer, ref size) != 0)
				{
					SBWinCrypt._CRYPT_KEY_PROV_INFO info = new SBWinCrypt._CRYPT_KEY_PROV_INFO();
					Marshal.PtrToStructure(buffer, info);
					string containerName;
					if (string.IsNullOrEmpty(FKeyContainerName))
						containerName = Marshal.PtrToStringUni(info.pwszContainerName);
					else
						containerName = FKeyContainerName;
					string providerName;
					if (string.IsNullOrEmpty(FProviderName))
						providerName = Marshal.PtrToStringUni(info.pwszProvName);
					else
						providerName = FProviderName;
					result = SBWinCrypt.__Global.CryptAcquireContext(ref prov, containerName, providerName, info.dwProvType, 0) != 0;
					FPubKeySpec = info.dwKeySpec;
					if (result)
						ApplyPins(prov);
				}
			}
			finally
			{
				Marshal.FreeCoTaskMem(buffer);
			}
			if (SBDumper.__Global.Dumper != null)
				if (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlDisable)
					if (result)
						SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, "Base", "SBCryptoProvWin32", "TEdHrp22ZjcjdnDcn", "AcquireCertificateContextPub", "Result=true");
					else
						SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, "Base", "SBCryptoProvWin32", "TEdHrp22ZjcjdnDcn", "AcquireCertificateContextPub", "Result=false");
			return result;
		}

		/// <summary>
		/// Hands out a provider for the certificate's key, through the cache when useCache is set.
		/// Presence checks and uncached calls go straight to AcquireCertificateContext. A cache hit
		/// returns the cached handles with one added provider reference; a miss acquires, stores
		/// the handles and adds a reference, so cache and caller each hold one and the caller must
		/// release its own.
		/// </summary>
		internal bool AcquireContext(ref IntPtr prov, ref uint keySpec, ref IntPtr cngKey, bool checkPresenceOnly, bool useCache)
		{
			// cngKey is cleared first so a CryptoAPI result never leaves an earlier CNG key for
			// the caller to free.
			cngKey = IntPtr.Zero;
			bool result;
			if (checkPresenceOnly || !useCache)
			{
				result = AcquireCertificateContext(ref prov, ref cngKey, checkPresenceOnly);
				if (result)
					keySpec = FKeySpec;
			}
			else if (FCachedProvHandle != IntPtr.Zero)
			{
				// Cache hit: the provider reference is added with CryptContextAddRef or
				// CNGStorageProviderAddRef, chosen by whether a cached CNG key exists, while the
				// CNG key handle itself is returned without a reference.
				prov = FCachedProvHandle;
				keySpec = FCachedKeySpec;
				if (!IsCngCachedHandle())
					SBWinCrypt.__Global.CryptContextAddRef(prov, IntPtr.Zero, 0);
				else
				{
					cngKey = FCachedCngKeyHandle;
					SBCryptoProvWin32.__Global.F().CNGStorageProviderAddRef(prov);
				}
				result = true;
			}
			else
			{
				result = AcquireCertificateContext(ref prov, ref cngKey, checkPresenceOnly);
				// Only a real handle is cached; a successful call that returns prov zero leaves
				// the cache empty.
				if (result && prov != IntPtr.Zero)
				{
					keySpec = FKeySpec;
					FCachedProvHandle = prov;
					FCachedCngKeyHandle = cngKey;
					if (!IsCngCachedHandle())
						SBWinCrypt.__Global.CryptContextAddRef(prov, IntPtr.Zero, 0);
					else
						SBCryptoProvWin32.__Global.F().CNGStorageProviderAddRef(prov);
					FCachedKeySpec = FKeySpec;
				}
			}
			return result;
		}

		/// <summary>
		/// Fills component fields from FPublicKeyBlob. For 29697 it decodes modulus and exponent
		/// into FRsaM and FRsaE, honouring FRawRsaKey; for 29698 it expects an ASN.1 structure with
		/// exactly one field of type 2 and takes that field's content as FDsaY. An empty blob or
		/// any other algorithm changes nothing, and a failed decode leaves the affected components
		/// empty.
		/// </summary>
		internal void ParsePublicKey()
		{
			byte[] rest = null;
			byte[] probe = null;
			if ((FPublicKeyBlob == null ? 0 : FPublicKeyBlob.Length) > 0)
			{
				if (Algorithm == 29697)
				{
					int modulusSize = 0;
					int exponentSize = 0;
					// This first pass only measures: probe receives both outputs and is discarded,
					// and modulusSize and exponentSize come back as the lengths to allocate.
					SBRSA.__Global.DecodePublicKey(FPublicKeyBlob, ref probe, ref modulusSize, ref probe, ref exponentSize, ref rest, FRawRsaKey);
					// A size of zero or less in either part means the blob did not decode, so both
					// components are emptied rather than left over from an earlier key.
					if (modulusSize <= 0 || exponentSize <= 0)
					{
						SBUtils.__Global.SetLength(ref FRsaM, 0);
						SBUtils.__Global.SetLength(ref FRsaE, 0);
						return;
					}
					SBUtils.__Global.SetLength(ref FRsaM, modulusSize);
					SBUtils.__Global.SetLength(ref FRsaE, exponentSize);
					if (SBRSA.__Global.DecodePublicKey(FPublicKeyBlob, ref FRsaM, ref modulusSize, ref FRsaE, ref exponentSize, ref rest, FRawRsaKey))
					{
						SBUtils.__Global.SetLength(ref FRsaM, modulusSize);
						SBUtils.__Global.SetLength(ref FRsaE, exponentSize);
						// TrimKeyMaterial runs only after a successful decode and touches every
						// RSA and DSA component field.
						TrimKeyMaterial();
					}
					else
					{
						SBUtils.__Global.SetLength(ref FRsaM, 0);
						SBUtils.__Global.SetLength(ref FRsaE, 0);
					}
				}
				else if (Algorithm == 29698)
				{
					SBASN1Tree.TElASN1ConstrainedTag tag = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
					try
					{
						bool loaded = false;
						if (tag.LoadFromBuffer(FPublicKeyBlob, 0, FPublicKeyBlob == null ? 0 : FPublicKeyBlob.Length))
						{
							// Any other shape, such as two fields or a first field of another
							// type, leaves loaded false and FDsaY empty.
							if (tag.Count == 1 && tag.GetField(0).CheckType(2, false))
							{
								FDsaY = ((SBASN1Tree.TElASN1CustomTag)(tag.GetField(0))).Content;
								loaded = true;
							}
						}
						if (!loaded)
							SBUtils.__Global.SetLength(ref FDsaY, 0);
					}
					finally
					{
						// FreeAndNil takes an object by reference, so the tag goes through a local
						// of type object and is assigned back.
						object tagObject = tag;
						SBUtils.__Global.FreeAndNil(ref tagObject);
						tag = (SBASN1Tree.TElASN1ConstrainedTag)tagObject;
					}
				}
			}
		}

		/// <summary>
		/// Replaces each RSA and DSA component field with the result of passing it through D;
		/// ParsePublicKey calls it after decoding a new RSA public key.
		/// </summary>
		internal void TrimKeyMaterial()
		{
			FRsaM = SBCryptoProvWin32.__Global.D(FRsaM);
			FRsaE = SBCryptoProvWin32.__Global.D(FRsaE);
			FDsaP = SBCryptoProvWin32.__Global.D(FDsaP);
			FDsaQ = SBCryptoProvWin32.__Global.D(FDsaQ);
			FDsaG = SBCryptoProvWin32.__Global.D(FDsaG);
			FDsaY = SBCryptoProvWin32.__Global.D(FDsaY);
		}

		/// <summary>
		/// Builds a key blob from FValue and imports it into prov, replacing any existing key
		/// handle, then sets the IV and cipher mode. Runs only when IsSymmetricKeyAlgorithm accepts
		/// algorithm.K; otherwise nothing changes. A failed import throws with the Win32 error code
		/// and leaves FKeyHandle zero.
		/// </summary>
		internal void ImportSymmetricKey(rwe algorithm, int mode, IntPtr prov)
		{
			byte[] blob = null;
			byte[] modeParam = null;
			if (SBConstants.__Global.IsSymmetricKeyAlgorithm(algorithm.K))
			{
				if (FKeyHandle != IntPtr.Zero)
					SBWinCrypt.__Global.CryptDestroyKey(FKeyHandle);
				FKeyHandle = IntPtr.Zero;
				int valueLength = FValue == null ? 0 : FValue.Length;
				// Layout: header bytes 8, 2, 0, 0; algorithm.Q as four little-endian bytes; the
				// key length as four little-endian bytes; then the key. A 16-byte key gives a
				// 28-byte blob whose bytes 8 to 11 are 10 00 00 00.
				SBUtils.__Global.SetLength(ref blob, 12 + valueLength);
				blob[0] = 8;
				blob[1] = 2;
				blob[2] = 0;
				blob[3] = 0;
				blob[4] = (byte)(algorithm.Q & 255);
				blob[5] = (byte)((algorithm.Q >> 8) & 255);
				blob[6] = (byte)((algorithm.Q >> 16) & 255);
				blob[7] = (byte)((algorithm.Q >> 24) & 255);
				blob[8] = (byte)(valueLength & 255);
				blob[9] = (byte)((valueLength >> 8) & 255);
				blob[10] = (byte)((valueLength >> 16) & 255);
				blob[11] = (byte)((valueLength >> 24) & 255);
				SBUtils.__Global.SBMove(FValue, 0, blob, 12, valueLength);
				IntPtr key = IntPtr.Zero;
				GCHandle handle = GCHandle.Alloc(blob, GCHandleType.Pinned);
				try
				{
					int blobLength = blob == null ? 0 : blob.Length;
					if (SBWinCrypt.__Global.CryptImportKey(prov, Marshal.UnsafeAddrOfPinnedArrayElement(blob, 0), (uint)blobLength, IntPtr.Zero, 0, ref key) == 0)
					{
						int error = Marshal.GetLastWin32Error();
						throw new SBCryptoProvWin32.EElWin32CryptoProviderError(ErrorCantImportKey, error, "Win32 error: {0}", error);
					}
				}
				finally
				{
					handle.Free();
				}
				// Modes 5 and 1 take no IV, and an empty FIV also skips it; in both cases the mode
				// parameter is written as 2 instead of a mapped value.
				bool modeWithoutIV = mode == 5 || mode == 1;
				bool setIV = !modeWithoutIV && (FIV == null ? 0 : FIV.Length) > 0;
				uint cipherMode;
				if (setIV)
				{
					handle = GCHandle.Alloc(FIV, GCHandleType.Pinned);
					try
					{
						SBWinCrypt.__Global.CryptSetKeyParam(key, SBCryptoProvWin32.__Global.eqx, Marshal.UnsafeAddrOfPinnedArrayElement(FIV, 0), 0);
					}
					finally
					{
						handle.Free();
					}
					// GetWin32CipherMode maps the library mode to the provider value; mode 3, for
					// example, becomes 4 and is written as 04 00 00 00.
					cipherMode = GetWin32CipherMode(mode);
					SBUtils.__Global.SetLength(ref modeParam, 4);
					modeParam[0] = (byte)(cipherMode & 0xFF);
					modeParam[1] = (byte)((cipherMode >> 8) & 0xFF);
					modeParam[2] = (byte)((cipherMode >> 16) & 0xFF);
					modeParam[3] = (byte)((cipherMode >> 24) & 0xFF);
					handle = GCHandle.Alloc(modeParam, GCHandleType.Pinned);
					try
					{
						SBWinCrypt.__Global.CryptSetKeyParam(key, SBCryptoProvWin32.__Global.eqy, Marshal.UnsafeAddrOfPinnedArrayElement(modeParam, 0), 0);
					}
					finally
					{
						handle.Free();
					}
				}
				else
				{
					cipherMode = 2;
					SBUtils.__Global.SetLength(ref modeParam, 4);
					modeParam[0] = (byte)(cipherMode & 0xFF);
					modeParam[1] = (byte)((cipherMode >> 8) & 0xFF);
					modeParam[2] = (byte)((cipherMode >> 16) & 0xFF);
					modeParam[3] = (byte)((cipherMode >> 24) & 0xFF);
					handle = GCHandle.Alloc(modeParam, GCHandleType.Pinned);
					try
					{
						SBWinCrypt.__Global.CryptSetKeyParam(key, SBCryptoProvWin32.__Global.eqy, Marshal.UnsafeAddrOfPinnedArrayElement(modeParam, 0), 0);
					}
					finally
					{
						handle.Free();
					}
				}
				// The provider belongs to the caller, so FOwnsProvHandle is cleared and Reset will
				// forget FProvHandle without releasing it; the key handle itself is destroyed by
				// Reset.
				FKeyHandle = key;
				FProvHandle = prov;
				FOwnsProvHandle = false;
			}
		}

		/// <summary>
		/// Acquires a provider context for a new key container and stores it in FProvHandle, after
		/// releasing a provider this object owned. Without a given name the container is "SBB" plus
		/// 16 random bytes in text form. Throws when the acquisition fails; on success PINs are
		/// applied and the container is marked created and not persistent, so Reset or
		/// DestroyPrivateKeyContainer will remove it.
		/// </summary>
		internal void CreatePrivateKeyContainer(int provType, string provName, string containerName = "", bool inMemory = false)
		{
			byte[] randomBytes = null;
			// A borrowed provider is not released; its handle is simply overwritten by the
			// acquisition below.
			if (FProvHandle != IntPtr.Zero && FOwnsProvHandle)
			{
				if (SBDumper.__Global.Dumper != null)
					if (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlDisable)
						SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, "Base", "SBCryptoProvWin32", "TEdHrp22ZjcjdnDcn", "CreatePrivateKeyContainer", "Releasing context (10)");
				SBWinCrypt.__Global.CryptReleaseContext(FProvHandle, 0);
			}
			if (string.IsNullOrEmpty(containerName))
			{
				SBUtils.__Global.SetLength(ref randomBytes, 16);
				SBRandom.__Global.SBRndGenerate(randomBytes, 0, randomBytes == null ? 0 : randomBytes.Length);
				FContainerName = "SBB" + SBUtils.__Global.BinaryToString(randomBytes);
			}
			else
				FContainerName = containerName;
			// Flags start at 8; inMemory adds the 0xF0000000 bits and empties the container name,
			// and FUseLocalMachineAccount adds 0x20. An in-memory container under the local
			// machine account gets 0xF0000028.
			uint flags = 8;
			if (inMemory)
			{
				flags = (uint)(flags | 0xF0000000);
				FContainerName = "";
			}
			if (((TElWin32CryptoProviderOptions)(FCryptoProvider.Options)).FUseLocalMachineAccount)
				flags = (uint)(flags | 0x20);
			if (SBDumper.__Global.Dumper != null)
				if (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlDisable)
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, "Base", "SBCryptoProvWin32", "TEdHrp22ZjcjdnDcn", "CreatePrivateKeyContainer", "Acquiring context (4), provider=" + provName + ", container=" + FContainerName);
			string providerName;
			// An empty provider name is passed as null rather than as an empty string.
			if (string.IsNullOrEmpty(provName))
				providerName = null;
			else
				providerName = provName;
			if (SBWinCrypt.__Global.CryptAcquireContext(ref FProvHandle, FContainerName, providerName, (uint)provType, flags) == 0)
				throw new SBCryptoProvWin32.EElWin32CryptoProviderError(ErrorCantAcquireContext, "Failed to acquire provider context. Provider type: {0}, name: {1}.", provType, provName);
			ApplyPins(FProvHandle);
			FContainerProvType = provType;
			FContainerProvName = provName;
			// FContainerCreated is set for in-memory containers too, but their empty name makes
			// the later removal step do nothing.
			FContainerCreated = true;
			FPersistent = false;
		}

		/// <summary>
		/// Releases the owned provider, the cached provider and FPubProvHandle, then, unless the
		/// key is persistent, calls CryptAcquireContext with flag 16 plus the machine flag on the
		/// created container's name. The container name, provider name and created flag are cleared
		/// whenever a name was set, persistent or not.
		/// </summary>
		internal void DestroyPrivateKeyContainer()
		{
			IntPtr deletedProv = IntPtr.Zero;
			if (FProvHandle != IntPtr.Zero && FOwnsProvHandle)
			{
				if (SBDumper.__Global.Dumper != null)
					if (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlDisable)
						SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, "Base", "SBCryptoProvWin32", "TEdHrp22ZjcjdnDcn", "DestroyPrivateKeyContainer", "Releasing context (11)");
				SBWinCrypt.__Global.CryptReleaseContext(FProvHandle, 0);
				FProvHandle = IntPtr.Zero;
			}
			// The cached provider is released with CryptReleaseContext and the cache emptied, so
			// the next AcquireContext acquires afresh; FCachedCngKeyHandle is left alone here.
			if (FCachedProvHandle != IntPtr.Zero)
			{
				if (SBDumper.__Global.Dumper != null)
					if (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlDisable)
						SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, "Base", "SBCryptoProvWin32", "TEdHrp22ZjcjdnDcn", "DestroyPrivateKeyContainer", "Releasing context (12)");
				SBWinCrypt.__Global.CryptReleaseContext(FCachedProvHandle, 0);
				FCachedProvHandle = IntPtr.Zero;
			}
			if (FPubProvHandle != IntPtr.Zero)
			{
				if (SBDumper.__Global.Dumper != null)
					if (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlDisable)
						SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, "Base", "SBCryptoProvWin32", "TEdHrp22ZjcjdnDcn", "DestroyPrivateKeyContainer", "Releasing context (13)");
				SBWinCrypt.__Global.CryptReleaseContext(FPubProvHandle, 0);
				FPubProvHandle = IntPtr.Zero;
			}
			FCachedKeySpec = 0;
			uint machineFlag;
			// Mirrors the 0x20 flag that CreatePrivateKeyContainer adds when the local machine
			// account option is on.
			if (((TElWin32CryptoProviderOptions)(FCryptoProvider.Options)).UseLocalMachineAccount)
				machineFlag = 0x20;
			else
				machineFlag = 0;
			if (!string.IsNullOrEmpty(FContainerName))
			{
				// FPersistent, set by Persistentiate, skips this call, so a persisted container
				// outlives the object while its name is still forgotten below.
				if (!FPersistent)
					SBWinCrypt.__Global.CryptAcquireContext(ref deletedProv, FContainerName, FContainerProvName, (uint)FContainerProvType, 16 | machineFlag);
				FContainerName = "";
				FContainerProvName = "";
				FContainerCreated = false;
			}
		}

		/// <summary>
		/// Rebuilds the DSA key handle once P, Q, G and Y are all non-empty; with any of them empty
		/// it does nothing. The old key, an owned provider and a created container are torn down, a
		/// provider entry supporting 29698 is chosen, a public key blob is written from the four
		/// values and imported into a new container. SetKeyProp calls it after each DSA component,
		/// so the key is built when the last one arrives and rebuilt on every later change.
		/// </summary>
		internal void UpdateDSAPublicKey()
		{
			byte[] blob = null;
			IntPtr key = IntPtr.Zero;
			try
			{
				bool complete = (FDsaP == null ? 0 : FDsaP.Length) > 0
					&& (FDsaQ == null ? 0 : FDsaQ.Length) > 0
					&& (FDsaG == null ? 0 : FDsaG.Length) > 0
					&& (FDsaY == null ? 0 : FDsaY.Length) > 0;
				if (complete)
				{
					if (FKeyHandle != IntPtr.Zero)
					{
						SBWinCrypt.__Global.CryptDestroyKey(FKeyHandle);
						FKeyHandle = IntPtr.Zero;
					}
					if (FProvHandle != IntPtr.Zero && FOwnsProvHandle)
					{
						SBWinCrypt.__Global.CryptReleaseContext(FProvHandle, 0);
						if (SBDumper.__Global.Dumper != null)
							if (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlDisable)
								SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, "Base", "SBCryptoProvWin32", "TEdHrp22ZjcjdnDcn", "UpdateDSAPublicKey", "Releasing context (8)");
					}
					FProvHandle = IntPtr.Zero;
					if (FContainerCreated && !string.IsNullOrEmpty(FContainerName))
						DestroyPrivateKeyContainer();
					bool found = false;
					rww info = null;
					TElWin32CryptoProvider provider = (TElWin32CryptoProvider)(FCryptoProvider);
					TElWin32CryptoProviderOptions options = (TElWin32CryptoProviderOptions)(FCryptoProvider.Options);
					int count = provider.FProviderInfos.Count;
					for (int index = 0; index < count; index++)
					{
						info = provider.FProviderInfos[index] as rww;
						// In FIPS mode only entries whose erc flag is set are considered; the
						// first entry whose s check passes for 29698 is used.
						if (options.FFIPSMode && !info.erc)
							continue;
						if (info.s(29698, 0, 0, options.FFIPSMode))
						{
							found = true;
							break;
						}
					}
					if (!found)
						throw new SBCryptoProvWin32.EElWin32CryptoProviderError(ErrorUnsupportedAlgorithm, "Unsupported algorithm ({0})", 29697);
					// WriteMSDSSPublicKeyBlob runs twice: with an empty blob it reports blobSize,
					// and after sizing it writes the blob, returning false for values it cannot
					// encode.
					int blobSize = 0;
					SBUtils.__Global.SetLength(ref blob, 0);
					SBMSKeyBlob.__Global.WriteMSDSSPublicKeyBlob(FDsaP, FDsaQ, FDsaG, FDsaY, ref blob, 0, ref blobSize);
					SBUtils.__Global.SetLength(ref blob, blobSize);
					if (!SBMSKeyBlob.__Global.WriteMSDSSPublicKeyBlob(FDsaP, FDsaQ, FDsaG, FDsaY, ref blob, 0, ref blobSize))
						throw new SBCryptoProvWin32.EElWin32CryptoProviderError(ErrorInvalidKeyFormat, "Invalid key format");
					SBUtils.__Global.SetLength(ref blob, blobSize);
					string providerName;
					// A non-empty FProviderName replaces the entry's name; the provider type still
					// comes from the entry's era.
					if (!string.IsNullOrEmpty(FProviderName))
						providerName = FProviderName;
					else
						providerName = info.erb;
					// With FStorePublicKeysInMemoryContainers the container is in memory, and
					// FKeyContainerName has no effect because CreatePrivateKeyContainer empties
					// the name.
					CreatePrivateKeyContainer(info.era, providerName, FKeyContainerName, options.FStorePublicKeysInMemoryContainers);
					GCHandle handle = GCHandle.Alloc(blob, GCHandleType.Pinned);
					uint imported;
					try
					{
						int blobLength = blob == null ? 0 : blob.Length;
						imported = SBWinCrypt.__Global.CryptImportKey(FProvHandle, Marshal.UnsafeAddrOfPinnedArrayElement(blob, 0), (uint)blobLength, IntPtr.Zero, 0, ref key);
					}
					finally
					{
						handle.Free();
					}
					if (imported == 0)
					{
						int error = Marshal.GetLastWin32Error();
						throw new SBCryptoProvWin32.EElWin32CryptoProviderError(ErrorCantImportKey, error, "Win32 error: {0}", error);
					}
					FKeyHandle = key;
					// The new container's provider is owned, and the key carries only public
					// parts, so both secret flags are cleared.
					FOwnsProvHandle = true;
					FSecretImported = false;
					FSecretGenerated = false;
				}
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref blob);
			}
		}

		/// <summary>
		/// True only when the owning provider is a TElWin32CryptoProvider with FCacheKeyContexts
		/// set; any other provider type turns caching off.
		/// </summary>
		internal bool CacheKeyContexts()
		{
			if (FCryptoProvider is TElWin32CryptoProvider)
				return ((TElWin32CryptoProviderOptions)((TElWin32CryptoProvider)(FCryptoProvider)).Options).FCacheKeyContexts;
			else
				return false;
		}

		/// <summary>
		/// May swap the chosen provider entry for an enhanced one when the key is longer than 1024
		/// bits. Needs FUseEnhancedCSP plus one of the two enhancement options, and only replaces
		/// an entry of type 1 with the base provider name. Returns info unchanged when no rule
		/// applies or no type-1 entry with the enhanced name is registered.
		/// </summary>
		internal rww SelectEnhancedProvider(rww info, int keyBits)
		{
			rww result = info;
			TElWin32CryptoProviderOptions options = (TElWin32CryptoProviderOptions)(FCryptoProvider.Options);
			if (keyBits > 1024 && (options.FForceEnhancedCSPForLongKeys || options.FAutoSelectEnhancedCSP) && options.FUseEnhancedCSP)
				if (info.era == 1 && info.erb == "Microsoft Base Cryptographic Provider v1.0")
				{
					bool useEnhanced = false;
					// With auto-select the OS version decides: major 6 or later, or 5.1 with
					// "Service Pack 3" in the service pack string; forcing applies only when
					// auto-select is off. A 2048-bit key on major version 10 switches, while a
					// 1024-bit key never does because the size test is strictly greater.
					if (options.FAutoSelectEnhancedCSP)
					{
						uint major = (uint)(Environment.OSVersion.Version.Major);
						uint minor = (uint)(Environment.OSVersion.Version.Minor);
						bool servicePack3 = Environment.OSVersion.ServicePack.Contains("Service Pack 3");
						if (major >= 6)
							useEnhanced = true;
						if (major == 5 && minor == 1 && servicePack3)
							useEnhanced = true;
					}
					else if (options.FForceEnhancedCSPForLongKeys)
						useEnhanced = true;
					if (useEnhanced)
					{
						TElWin32CryptoProvider provider = (TElWin32CryptoProvider)(FCryptoProvider);
						int count = provider.FProviderInfos.Count;
						for (int index = 0; index < count; index++)
						{
							rww candidate = provider.FProviderInfos[index] as rww;
							if (candidate.era == 1 && candidate.erb == "Microsoft Enhanced Cryptographic Provider v1.0")
							{
								result = candidate;
								break;
							}
						}
					}
				}
			return result;
		}

		/// <summary>
		/// Runs Reset and frees the EC domain parameters once. FFinalized is set in a finally
		/// block, so even a throwing Reset marks the key finalized and later calls do nothing.
		/// </summary>
		internal void FinalizeKey()
		{
			if (!FFinalized)
			{
				try
				{
					Reset();
					object domainParams = FDomainParams;
					SBUtils.__Global.FreeAndNil(ref domainParams);
					FDomainParams = (SBECCommon.TElECDomainParameters)domainParams;
				}
				finally
				{
					FFinalized = true;
				}
			}
		}

		/// <summary>
		/// Sends each non-empty PIN to prov, the key-exchange PIN with parameter 32 and the
		/// signature PIN with 33; empty PINs are skipped.
		/// </summary>
		internal void ApplyPins(IntPtr prov)
		{
			if ((FKeyExchangePin == null ? 0 : FKeyExchangePin.Length) > 0)
				SetProviderPin(prov, 32, FKeyExchangePin);
			if ((FSignaturePin == null ? 0 : FSignaturePin.Length) > 0)
				SetProviderPin(prov, 33, FSignaturePin);
		}

		/// <summary>
		/// Both tests need a provider handle paired with a CNG key handle; Reset and Clone use them
		/// to pick CNG or CryptoAPI calls, so the CNG key field must still be set when they are
		/// asked.
		/// </summary>
		internal bool IsCngProvHandle()
		{
			return FProvHandle != IntPtr.Zero && FCngKeyHandle != IntPtr.Zero;
		}

		internal bool IsCngCachedHandle()
		{
			return FCachedProvHandle != IntPtr.Zero && FCachedCngKeyHandle != IntPtr.Zero;
		}

		/// <summary>
		/// For algorithms where s(FAlgorithm) holds, the key counts as public only with an EC
		/// public point or a CNG key handle; every other algorithm reports true.
		/// </summary>
		protected internal override bool GetIsPublic()
		{
			if (SBCryptoProvWin32.__Global.s(FAlgorithm))
				return FEcPublicSet || FCngKeyHandle != IntPtr.Zero;
			else
				return true;
		}

		/// <summary>
		/// Decides secrecy from the first source present: a certificate, a CryptoAPI key in a named
		/// container, or a CNG key handle; with none of them the key is not secret.
		/// </summary>
		protected internal override bool GetIsSecret()
		{
			IntPtr userKey = IntPtr.Zero;
			uint resultSize = 0;
			byte[] usageData = null;
			bool result;
			if (FCertContext != IntPtr.Zero)
			{
				IntPtr prov = IntPtr.Zero;
				IntPtr cngKey = IntPtr.Zero;
				// The presence check reads only the certificate's key provider property and opens
				// no provider, so prov comes back zero and a readable property by itself makes the
				// key secret.
				if (AcquireCertificateContext(ref prov, ref cngKey, true))
				{
					if (prov != IntPtr.Zero)
					{
						if (cngKey == IntPtr.Zero)
						{
							try
							{
								result = SBWinCrypt.__Global.CryptGetUserKey(prov, 2, ref userKey) != 0 || SBWinCrypt.__Global.CryptGetUserKey(prov, 1, ref userKey) != 0;
								if (result)
									SBWinCrypt.__Global.CryptDestroyKey(userKey);
							}
							finally
							{
								if (SBDumper.__Global.Dumper != null)
									if (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlDisable)
										SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, "Base", "SBCryptoProvWin32", "TEdHrp22ZjcjdnDcn", "GetIsSecret", "Releasing context (1)");
								SBWinCrypt.__Global.CryptReleaseContext(prov, 0);
							}
						}
						else
						{
							result = true;
							SBWinCrypt.__Global.NCryptFreeObject(cngKey);
							SBCryptoProvWin32.__Global.F().FreeCNGStorageProvider(prov);
						}
					}
					else
						result = true;
				}
				else
					result = false;
			}
			else if (FKeyHandle != IntPtr.Zero && !string.IsNullOrEmpty(FContainerName))
				result = FSecretImported || FSecretGenerated;
			else if (FCngKeyHandle != IntPtr.Zero)
			{
				// For a CNG key the four-byte "Key Usage" property is read little-endian, and mask
				// 1 or mask 2 makes the key secret: a usage of 3 gives true, 4 gives false, and a
				// failed read gives false.
				result = false;
				SBUtils.__Global.SetLength(ref usageData, 4);
				GCHandle handle = GCHandle.Alloc(usageData, GCHandleType.Pinned);
				int status;
				try
				{
					IntPtr usagePtr = Marshal.UnsafeAddrOfPinnedArrayElement(usageData, 0);
					status = (int)SBWinCrypt.__Global.NCryptGetProperty(FCngKeyHandle, "Key Usage", usagePtr, 4, ref resultSize, 0);
				}
				finally
				{
					handle.Free();
				}
				uint usage = SBUtils.__Global.GetDWordLEFromByteArray(usageData, 0);
				if (status == 0)
				{
					if ((usage & 2) == 2 || (usage & 1) == 1)
						result = true;
				}
			}
			else
				result = false;
			return result;
		}

		protected internal override bool GetIsExportable()
		{
			// A stored private blob means the key was already exported; otherwise LoadPrivateKey
			// in check-only mode asks the certificate's provider for the export size without
			// exporting, and with no certificate the answer is false.
			if ((FPrivateKeyBlob == null ? 0 : FPrivateKeyBlob.Length) > 0)
				return true;
			else
				return LoadPrivateKey(true);
		}

		protected internal override bool GetIsPersistent()
		{
			return true;
		}

		protected internal override bool GetIsValid()
		{
			return true;
		}

		protected internal override int GetAlgorithm()
		{
			return FAlgorithm;
		}

		/// <summary>
		/// No container object is exposed; container state stays in the name and handle fields.
		/// </summary>
		protected internal override SBCryptoProv.TElCustomCryptoKeyContainer GetKeyContainer()
		{
			return null;
		}

		/// <summary>
		/// Mode is not stored on the key; the cipher mode reaches the provider only through
		/// ImportSymmetricKey's mode argument.
		/// </summary>
		protected internal override int GetMode()
		{
			throw new SBCryptoProvWin32.EElWin32CryptoProviderError(ErrorFeatureNotAvailable, "Feature not available");
		}

		protected internal override void SetMode(int value)
		{
			throw new SBCryptoProvWin32.EElWin32CryptoProviderError(ErrorFeatureNotAvailable, "Feature not available");
		}

		protected internal override byte[] GetIV()
		{
			return FIV;
		}

		/// <summary>
		/// Always stores CloneArray of value in FIV, but pushes it into an existing key handle only
		/// when it has at least 8 bytes; a 4-byte IV is kept without reaching the provider.
		/// </summary>
		protected internal override void SetIV(byte[] value)
		{
			if (FKeyHandle != IntPtr.Zero)
			{
				int length = value == null ? 0 : value.Length;
				if (length >= 8)
				{
					GCHandle handle = GCHandle.Alloc(value, GCHandleType.Pinned);
					try
					{
						SBWinCrypt.__Global.CryptSetKeyParam(FKeyHandle, SBCryptoProvWin32.__Global.eqx, Marshal.UnsafeAddrOfPinnedArrayElement(value, 0), 0);
					}
					finally
					{
						handle.Free();
					}
				}
			}
			FIV = SBUtils.__Global.CloneArray(value);
		}

		protected internal override byte[] GetValue()
		{
			return FValue;
		}

		/// <summary>
		/// Stores CloneArray of value in FValue without touching FKeyHandle; a provider key is
		/// built from FValue only by ImportSymmetricKey.
		/// </summary>
		protected internal override void SetValue(byte[] value)
		{
			FValue = SBUtils.__Global.CloneArray(value);
		}

		/// <summary>
		/// Copies the PIN into a buffer one byte longer and sets that last byte to zero before
		/// CryptSetProvParam: a 4-byte PIN becomes 5 bytes ending in 0, and an empty PIN becomes a
		/// single zero byte.
		/// </summary>
		internal void SetProviderPin(IntPtr prov, uint param, byte[] pin)
		{
			byte[] data = null;
			int pinLength = pin == null ? 0 : pin.Length;
			SBUtils.__Global.SetLength(ref data, pinLength + 1);
			SBUtils.__Global.SBMove(pin, 0, data, 0, pinLength);
			data[(data == null ? 0 : data.Length) - 1] = 0;
			GCHandle handle = GCHandle.Alloc(data, GCHandleType.Pinned);
			try
			{
				SBWinCrypt.__Global.CryptSetProvParam(prov, param, Marshal.UnsafeAddrOfPinnedArrayElement(data, 0), 0);
			}
			finally
			{
				handle.Free();
			}
		}

		/// <summary>
		/// Only explicit disposal tears down the native handles, and only once, through
		/// FinalizeKey; base.Dispose runs even if that teardown throws.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				try
				{
					if (!FDisposed && !FFinalized)
						FinalizeKey();
				}
				finally
				{
					base.Dispose(disposing);
				}
			}
		}

		protected internal override string GetKeyHandle()
		{
			return null;
		}

		/// <summary>
		/// The handle fields are zeroed and FDomainParams created before Reset, because Reset calls
		/// FDomainParams.Reset() and releases whatever handles it finds set.
		/// </summary>
		public Win32CryptoKey(SBCryptoProv.TElCustomCryptoProvider provider) : base(provider)
		{
			FCertContext = IntPtr.Zero;
			FKeyHandle = IntPtr.Zero;
			FProvHandle = IntPtr.Zero;
			FOwnsProvHandle = true;
			FContainerCreated = false;
			FCachedProvHandle = IntPtr.Zero;
			FPubProvHandle = IntPtr.Zero;
			FCachedKeySpec = 0;
			FCachedCngKeyHandle = IntPtr.Zero;
			FCngKeyHandle = IntPtr.Zero;
			FFinalized = false;
			FDomainParams = new SBECCommon.TElECDomainParameters();
			Reset();
		}

		/// <summary>
		/// Releases every native resource in dependency order (certificate context, key handle,
		/// owned provider, CNG key, cached provider and key, FPubProvHandle), removes a created
		/// container, and returns fields to defaults such as FAlgorithm 32767 and FSaltSize 20.
		/// FValue, FIV and the RSA and DSA component fields are not cleared here.
		/// </summary>
		public override void Reset()
		{
			if (FCertContext != IntPtr.Zero)
			{
				SBWinCrypt.__Global.CertFreeCertificateContext(FCertContext);
				FCertContext = IntPtr.Zero;
			}
			if (FKeyHandle != IntPtr.Zero)
			{
				SBWinCrypt.__Global.CryptDestroyKey(FKeyHandle);
				FKeyHandle = IntPtr.Zero;
			}
			// A borrowed provider is only forgotten, not released.
			if (FProvHandle != IntPtr.Zero)
			{
				if (FOwnsProvHandle)
				{
					if (SBDumper.__Global.Dumper != null)
						if (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlDisable)
							SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, "Base", "SBCryptoProvWin32", "TEdHrp22ZjcjdnDcn", "Reset", "Releasing context (3)");
					// IsCngProvHandle reads FCngKeyHandle, so the provider must be released before
					// that handle is freed and zeroed below; swapping the blocks would send a CNG
					// provider to CryptReleaseContext.
					if (IsCngProvHandle())
						SBCryptoProvWin32.__Global.F().FreeCNGStorageProvider(FProvHandle);
					else
						SBWinCrypt.__Global.CryptReleaseContext(FProvHandle, 0);
				}
				FProvHandle = IntPtr.Zero;
			}
			if (FCngKeyHandle != IntPtr.Zero)
			{
				SBWinCrypt.__Global.NCryptFreeObject(FCngKeyHandle);
				FCngKeyHandle = IntPtr.Zero;
			}
			if (FCachedProvHandle != IntPtr.Zero)
			{
				if (SBDumper.__Global.Dumper != null)
					if (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlDisable)
						SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, "Base", "SBCryptoProvWin32", "TEdHrp22ZjcjdnDcn", "Reset", "Releasing context (4)");
				// Same ordering for the cache: IsCngCachedHandle needs FCachedCngKeyHandle still
				// set.
				if (IsCngCachedHandle())
					SBCryptoProvWin32.__Global.F().FreeCNGStorageProvider(FCachedProvHandle);
				else
					SBWinCrypt.__Global.CryptReleaseContext(FCachedProvHandle, 0);
				FCachedProvHandle = IntPtr.Zero;
			}
			if (FCachedCngKeyHandle != IntPtr.Zero)
			{
				SBWinCrypt.__Global.NCryptFreeObject(FCachedCngKeyHandle);
				FCachedCngKeyHandle = IntPtr.Zero;
			}
			if (FPubProvHandle != IntPtr.Zero)
			{
				if (SBDumper.__Global.Dumper != null)
					if (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlDisable)
						SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, "Base", "SBCryptoProvWin32", "TEdHrp22ZjcjdnDcn", "Reset", "Releasing context (5)");
				SBWinCrypt.__Global.CryptReleaseContext(FPubProvHandle, 0);
				FPubProvHandle = IntPtr.Zero;
			}
			FCachedKeySpec = 0;
			// All provider fields are zero by now, so DestroyPrivateKeyContainer only does its
			// container step; an in-memory container with an empty name is skipped.
			if (FContainerCreated && !string.IsNullOrEmpty(FContainerName))
				DestroyPrivateKeyContainer();
			FContainerName = "";
			FKeyContainerName = "";
			FProviderName = "";
			SBUtils.__Global.SetLength(ref FPrivateKeyBlob, 0);
			SBUtils.__Global.SetLength(ref FPublicKeyBlob, 0);
			FRawRsaKey = false;
			// FAlgorithm is reset too, so a caller that keeps the algorithm, as Generate does,
			// must save it before calling Reset.
			FAlgorithm = 32767;
			FCertContext = IntPtr.Zero;
			FKeyHandle = IntPtr.Zero;
			FProvHandle = IntPtr.Zero;
			FSecretImported = false;
			FSecretGenerated = false;
			FPersistent = false;
			SBUtils.__Global.SetLength(ref FKeyExchangePin, 0);
			SBUtils.__Global.SetLength(ref FSignaturePin, 0);
			FDomainParams.Reset();
			FEcPublicSet = false;
			FEcPrivateSet = false;
			SBUtils.__Global.SetLength(ref FEcQX, 0);
			SBUtils.__Global.SetLength(ref FEcQY, 0);
			SBUtils.__Global.SetLength(ref FEcD, 0);
			SBUtils.__Global.SetLength(ref FGostParamSet, 0);
			SBUtils.__Global.SetLength(ref FGostDigestParamSet, 0);
			SBUtils.__Global.SetLength(ref FGostEncryptionParamSet, 0);
			SBUtils.__Global.SetLength(ref FStrLabel, 0);
			FSaltSize = 20;
		}

		/// <summary>
		/// For a symmetric algorithm, clears the key while keeping FAlgorithm and fills FValue with
		/// bits shifted right by 3 random bytes: 256 bits give 32 bytes, and 100 bits give 12
		/// because the shift drops the remainder. Algorithm 29697 is handed to i with bits and
		/// parameters; any other algorithm throws.
		/// </summary>
		public override void Generate(int bits, SBCryptoProv.TElCPParameters parameters = null, SBTypes.TSBProgressFunc progressFunc = null, object data = null)
		{
			if (SBConstants.__Global.IsSymmetricKeyAlgorithm(FAlgorithm))
			{
				int algorithm = FAlgorithm;
				Reset();
				FAlgorithm = algorithm;
				SBUtils.__Global.SetLength(ref FValue, bits >> 3);
				SBRandom.__Global.SBRndGenerate(FValue, 0, FValue == null ? 0 : FValue.Length);
			}
			else if (FAlgorithm == 29697)
				i(bits, parameters);
			else
				throw new SBCryptoProvWin32.EElWin32CryptoProviderError(ErrorFeatureNotAvailable, "Feature not available");
		}

		public override void ChangeAlgorithm(int algorithm)
		{
			throw new SBCryptoProvWin32.EElWin32CryptoProviderError(ErrorFeatureNotAvailable, "Feature not available");
		}

		/// <summary>
		/// Replaces the public key with count bytes from buffer at start. The current key, an owned
		/// provider and a created container are released and the secret flags cleared; then 29697
		/// is imported by ImportRSAPublicKey, algorithms where s holds set SB_KEYPROP_EC_Q from the
		/// blob, and ParsePublicKey refreshes the component fields. For 29698 only the blob and
		/// FDsaY change and no key handle is built.
		/// </summary>
		public override void ImportPublic(byte[] buffer, int start, int count, SBCryptoProv.TElCPParameters parameters = null)
		{
			SBUtils.__Global.SetLength(ref FPublicKeyBlob, count);
			SBUtils.__Global.SBMove(buffer, start, FPublicKeyBlob, 0, FPublicKeyBlob == null ? 0 : FPublicKeyBlob.Length);
			if (FKeyHandle != IntPtr.Zero)
			{
				SBWinCrypt.__Global.CryptDestroyKey(FKeyHandle);
				FKeyHandle = IntPtr.Zero;
			}
			if (FProvHandle != IntPtr.Zero && FOwnsProvHandle)
			{
				if (SBDumper.__Global.Dumper != null)
					if (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlDisable)
						SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, "Base", "SBCryptoProvWin32", "TEdHrp22ZjcjdnDcn", "ImportPublic", "Releasing context (6)");
				SBWinCrypt.__Global.CryptReleaseContext(FProvHandle, 0);
			}
			FProvHandle = IntPtr.Zero;
			if (FContainerCreated && !string.IsNullOrEmpty(FContainerName))
				DestroyPrivateKeyContainer();
			FSecretImported = false;
			FSecretGenerated = false;
			if (FAlgorithm == 29697)
				ImportRSAPublicKey(buffer, start, count);
			else if (SBCryptoProvWin32.__Global.s(FAlgorithm))
				SetKeyProp((byte[])(SBCryptoProv.__Global.SB_KEYPROP_EC_Q), FPublicKeyBlob);
			ParsePublicKey();
		}

		/// <summary>
		/// For symmetric algorithms InternalImportPublic parses the buffer into an algorithm, key
		/// value and IV, which replace FAlgorithm, FValue and FIV; no provider key is built here.
		/// Otherwise the buffer becomes FPrivateKeyBlob, current handles and container are torn
		/// down, 29697 or 29698 is imported into a new container, and FSecretImported is set for
		/// any non-symmetric algorithm. The temporary key value and IV arrays are released on every
		/// path.
		/// </summary>
		public override void ImportSecret(byte[] buffer, int start, int count, SBCryptoProv.TElCPParameters parameters = null)
		{
			int algorithm = 0;
			byte[] keyValue = null;
			byte[] iv = null;
			try
			{
				if (SBConstants.__Global.IsSymmetricKeyAlgorithm(FAlgorithm))
				{
					InternalImportPublic(buffer, start, count, ref algorithm, ref keyValue, ref iv);
					FAlgorithm = algorithm;
					SetValue(keyValue);
					SetIV(iv);
				}
				else
				{
					SBUtils.__Global.SetLength(ref FPrivateKeyBlob, count);
					SBUtils.__Global.SBMove(buffer, start, FPrivateKeyBlob, 0, FPrivateKeyBlob == null ? 0 : FPrivateKeyBlob.Length);
					if (FKeyHandle != IntPtr.Zero)
					{
						SBWinCrypt.__Global.CryptDestroyKey(FKeyHandle);
						FKeyHandle = IntPtr.Zero;
					}
					if (FProvHandle != IntPtr.Zero && FOwnsProvHandle)
					{
						if (SBDumper.__Global.Dumper != null)
							if (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlDisable)
								SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, "Base", "SBCryptoProvWin32", "TEdHrp22ZjcjdnDcn", "ImportSecret", "Releasing context (7)");
						SBWinCrypt.__Global.CryptReleaseContext(FProvHandle, 0);
					}
					FProvHandle = IntPtr.Zero;
					if (FContainerCreated && !string.IsNullOrEmpty(FContainerName))
						DestroyPrivateKeyContainer();
					if (FAlgorithm == 29697)
						ImportRSAPrivateKey(buffer, start, count, false, false, false);
					else if (FAlgorithm == 29698)
						ImportDSAPrivateKey(buffer, start, count);
					FSecretImported = true;
				}
			}
			finally
			{
				SBUtils.__Global.ReleaseArrays(ref keyValue, ref iv);
			}
		}

		/// <summary>
		/// Symmetric keys go through InternalExportPublic with the value and IV. Otherwise the
		/// public blob is copied out: size 0 or a null buffer only reports the needed size, a large
		/// enough buffer receives the blob with size set to its length, and a smaller size throws.
		/// With a 140-byte blob, size 256 becomes 140, while size 100 throws.
		/// </summary>
		public override void ExportPublic(ref byte[] buffer, int start, ref int size, SBCryptoProv.TElCPParameters parameters = null)
		{
			if (SBConstants.__Global.IsSymmetricKeyAlgorithm(FAlgorithm))
				InternalExportPublic(FAlgorithm, FValue, FIV, ref buffer, start, ref size);
			else if (size == 0 || buffer == null)
				size = FPublicKeyBlob == null ? 0 : FPublicKeyBlob.Length;
			else
			{
				int blobLength = FPublicKeyBlob == null ? 0 : FPublicKeyBlob.Length;
				if (size >= blobLength)
				{
					size = blobLength;
					SBUtils.__Global.SBMove(FPublicKeyBlob, 0, buffer, start, size);
				}
				else
					throw new SBCryptoProvWin32.EElWin32CryptoProviderError(ErrorBufferTooSmall, "Buffer too small");
			}
		}

		/// <summary>
		/// A key that is not exportable reports size 0 and copies nothing. Otherwise the private
		/// blob is loaded from the certificate's provider on first use and returned under the same
		/// size-query and buffer-too-small rules as ExportPublic.
		/// </summary>
		public override void ExportSecret(ref byte[] buffer, int start, ref int size, SBCryptoProv.TElCPParameters parameters = null)
		{
			if (IsExportable)
			{
				if ((FPrivateKeyBlob == null ? 0 : FPrivateKeyBlob.Length) == 0)
					LoadPrivateKey(false);
				if (size == 0 || buffer == null)
					size = FPrivateKeyBlob == null ? 0 : FPrivateKeyBlob.Length;
				else
				{
					int blobLength = FPrivateKeyBlob == null ? 0 : FPrivateKeyBlob.Length;
					if (size >= blobLength)
					{
						size = blobLength;
						SBUtils.__Global.SBMove(FPrivateKeyBlob, 0, buffer, start, size);
					}
					else
						throw new SBCryptoProvWin32.EElWin32CryptoProviderError(ErrorBufferTooSmall, "Buffer too small");
				}
			}
			else
				size = 0;
		}

		/// <summary>
		/// Decodes an RSA private key, imports it into a provider and keeps only the modulus and
		/// public exponent in FRsaM and FRsaE. Unless useCurrentContext is set, a new container is
		/// made on the first provider entry supporting 29697, possibly upgraded by
		/// SelectEnhancedProvider, and the provider becomes owned; with it, FProvHandle is used as
		/// it is and its ownership flag is kept. Decoded private parts are released in the finally
		/// block.
		/// </summary>
		public void ImportRSAPrivateKey(byte[] buffer, int start, int count, bool useCurrentContext = false, bool userProtected = false, bool exportable = false)
		{
			byte[] modulus = null;
			byte[] publicExponent = null;
			byte[] privateExponent = null;
			byte[] prime1 = null;
			byte[] prime2 = null;
			byte[] exponent1 = null;
			byte[] exponent2 = null;
			byte[] coefficient = null;
			int publicExponentSize = 0;
			int privateExponentSize = 0;
			int prime1Size = 0;
			int prime2Size = 0;
			int exponent1Size = 0;
			int exponent2Size = 0;
			int coefficientSize = 0;
			byte[] blob = null;
			IntPtr key = IntPtr.Zero;
			try
			{
				int modulusSize = 0;
				// DecodePrivateKey runs twice: with empty arrays it reports each part's size, and
				// after sizing it fills them, throwing an invalid format error when the input does
				// not decode.
				SBRSA.__Global.DecodePrivateKey(SBUtils.__Global.CloneArray(buffer, start, count), ref modulus, ref modulusSize, ref publicExponent, ref publicExponentSize, ref privateExponent, ref privateExponentSize, ref prime1, ref prime1Size, ref prime2, ref prime2Size, ref exponent1, ref exponent1Size, ref exponent2, ref exponent2Size, ref coefficient, ref coefficientSize);
				SBUtils.__Global.SetLength(ref modulus, modulusSize);
				SBUtils.__Global.SetLength(ref publicExponent, publicExponentSize);
				SBUtils.__Global.SetLength(ref privateExponent, privateExponentSize);
				SBUtils.__Global.SetLength(ref prime1, prime1Size);
				SBUtils.__Global.SetLength(ref prime2, prime2Size);
				SBUtils.__Global.SetLength(ref exponent1, exponent1Size);
				SBUtils.__Global.SetLength(ref exponent2, exponent2Size);
				SBUtils.__Global.SetLength(ref coefficient, coefficientSize);
				if (!SBRSA.__Global.DecodePrivateKey(SBUtils.__Global.CloneArray(buffer, start, count), ref modulus, ref modulusSize, ref publicExponent, ref publicExponentSize, ref privateExponent, ref privateExponentSize, ref prime1, ref prime1Size, ref prime2, ref prime2Size, ref exponent1, ref exponent1Size, ref exponent2, ref exponent2Size, ref coefficient, ref coefficientSize))
					throw new SBCryptoProvWin32.EElWin32CryptoProviderError(ErrorInvalidKeyFormat, "Invalid key format");
				SBUtils.__Global.SetLength(ref modulus, modulusSize);
				SBUtils.__Global.SetLength(ref publicExponent, publicExponentSize);
				// This bit count of the modulus is what SelectEnhancedProvider compares with 1024.
				int keyBits = SBUtils.__Global.BufferBitCount(modulus, 0, modulus == null ? 0 : modulus.Length);
				if (!useCurrentContext)
				{
					bool found = false;
					rww info = null;
					TElWin32CryptoProvider provider = (TElWin32CryptoProvider)(FCryptoProvider);
					TElWin32CryptoProviderOptions options = (TElWin32CryptoProviderOptions)(FCryptoProvider.Options);
					int providerCount = provider.FProviderInfos.Count;
					for (int index = 0; index < providerCount; index++)
					{
						info = provider.FProviderInfos[index] as rww;
						if (options.FFIPSMode && !info.erc)
							continue;
						if (info.s(29697, 0, 0, options.FFIPSMode))
						{
							found = true;
							break;
						}
					}
					if (!found)
						throw new SBCryptoProvWin32.EElWin32CryptoProviderError(ErrorUnsupportedAlgorithm, "Unsupported algorithm ({0})", 29697);
					info = SelectEnhancedProvider(info, keyBits);
					CreatePrivateKeyContainer(info.era, info.erb, "", false);
				}
				int blobSize = 0;
				SBUtils.__Global.SetLength(ref blob, 0);
				// WriteMSKeyBlob turns the whole input into the provider's blob format, sized by
				// the first call and filled by the second; the RSA path passes 1 where the DSA
				// import passes 2.
				SBMSKeyBlob.__Global.WriteMSKeyBlob(SBUtils.__Global.CloneArray(buffer, start, count), ref blob, ref blobSize, 1);
				SBUtils.__Global.SetLength(ref blob, blobSize);
				if (!SBMSKeyBlob.__Global.WriteMSKeyBlob(SBUtils.__Global.CloneArray(buffer, start, count), ref blob, ref blobSize, 1))
					throw new SBCryptoProvWin32.EElWin32CryptoProviderError(ErrorInvalidKeyFormat, "Invalid key format");
				SBUtils.__Global.SetLength(ref blob, blobSize);
				// exportable sets mask 1 and userProtected mask 2 in the import flags; with both
				// false the key is imported with flags 0.
				uint flags = 0;
				if (exportable)
					flags = flags | 1;
				if (userProtected)
					flags = flags | 2;
				GCHandle handle = GCHandle.Alloc(blob, GCHandleType.Pinned);
				uint imported;
				try
				{
					int blobLength = blob == null ? 0 : blob.Length;
					imported = SBWinCrypt.__Global.CryptImportKey(FProvHandle, Marshal.UnsafeAddrOfPinnedArrayElement(blob, 0), (uint)blobLength, IntPtr.Zero, flags, ref key);
				}
				finally
				{
					handle.Free();
				}
				if (imported == 0)
				{
					int error = Marshal.GetLastWin32Error();
					throw new SBCryptoProvWin32.EElWin32CryptoProviderError(ErrorCantImportKey, error, "Win32 error: {0}", error);
				}
				// The key handle is stored only after a successful import; with useCurrentContext
				// the ownership flag keeps its earlier value.
				FKeyHandle = key;
				if (!useCurrentContext)
					FOwnsProvHandle = true;
				FRsaM = SBUtils.__Global.CloneArray(modulus);
				FRsaE = SBUtils.__Global.CloneArray(publicExponent);
			}
			finally
			{
				SBUtils.__Global.ReleaseArrays(ref blob, ref modulus, ref publicExponent, ref privateExponent, ref prime1, ref prime2, ref exponent1, ref exponent2, ref coefficient);
			}
		}

		/// <summary>
		/// Same flow as ImportRSAPrivateKey for DSA: decode in two passes, take the first provider
		/// entry supporting 29698, make a new container, import the blob written with type value 2,
		/// then keep P, Q, G and Y. There is no enhanced-provider selection and no FProviderName
		/// override here, and the private value x is released with the other temporaries.
		/// </summary>
		public void ImportDSAPrivateKey(byte[] buffer, int start, int count)
		{
			byte[] p = null;
			byte[] q = null;
			byte[] g = null;
			byte[] y = null;
			byte[] x = null;
			int qSize = 0;
			int gSize = 0;
			int ySize = 0;
			int xSize = 0;
			byte[] blob = null;
			IntPtr key = IntPtr.Zero;
			try
			{
				int pSize = 0;
				SBDSA.__Global.DecodePrivateKey(SBUtils.__Global.CloneArray(buffer, start, count), p, ref pSize, ref q, ref qSize, ref g, ref gSize, ref y, ref ySize, ref x, ref xSize);
				SBUtils.__Global.SetLength(ref p, pSize);
				SBUtils.__Global.SetLength(ref q, qSize);
				SBUtils.__Global.SetLength(ref g, gSize);
				SBUtils.__Global.SetLength(ref y, ySize);
				SBUtils.__Global.SetLength(ref x, xSize);
				if (!SBDSA.__Global.DecodePrivateKey(SBUtils.__Global.CloneArray(buffer, start, count), p, ref pSize, ref q, ref qSize, ref g, ref gSize, ref y, ref ySize, ref x, ref xSize))
					throw new SBCryptoProvWin32.EElWin32CryptoProviderError(ErrorInvalidKeyFormat, "Invalid key format");
				SBUtils.__Global.SetLength(ref p, pSize);
				SBUtils.__Global.SetLength(ref q, qSize);
				SBUtils.__Global.SetLength(ref g, gSize);
				SBUtils.__Global.SetLength(ref y, ySize);
				SBUtils.__Global.SetLength(ref x, xSize);
				bool found = false;
				rww info = null;
				TElWin32CryptoProvider provider = (TElWin32CryptoProvider)(FCryptoProvider);
				TElWin32CryptoProviderOptions options = (TElWin32CryptoProviderOptions)(FCryptoProvider.Options);
				int providerCount = provider.FProviderInfos.Count;
				for (int index = 0; index < providerCount; index++)
				{
					info = provider.FProviderInfos[index] as rww;
					if (options.FFIPSMode && !info.erc)
						continue;
					if (info.s(29698, 0, 0, options.FFIPSMode))
					{
						found = true;
						break;
					}
				}
				if (!found)
					throw new SBCryptoProvWin32.EElWin32CryptoProviderError(ErrorUnsupportedAlgorithm, "Unsupported algorithm ({0})", 29698);
				CreatePrivateKeyContainer(info.era, info.erb, "", false);
				int blobSize = 0;
				SBUtils.__Global.SetLength(ref blob, 0);
				SBMSKeyBlob.__Global.WriteMSKeyBlob(SBUtils.__Global.CloneArray(buffer, start, count), ref blob, ref blobSize, 2);
				SBUtils.__Global.SetLength(ref blob, blobSize);
				if (!SBMSKeyBlob.__Global.WriteMSKeyBlob(SBUtils.__Global.CloneArray(buffer, start, count), ref blob, ref blobSize, 2))
					throw new SBCryptoProvWin32.EElWin32CryptoProviderError(ErrorInvalidKeyFormat, "Invalid key format");
				SBUtils.__Global.SetLength(ref blob, blobSize);
				GCHandle handle = GCHandle.Alloc(blob, GCHandleType.Pinned);
				uint imported;
				try
				{
					int blobLength = blob == null ? 0 : blob.Length;
					imported = SBWinCrypt.__Global.CryptImportKey(FProvHandle, Marshal.UnsafeAddrOfPinnedArrayElement(blob, 0), (uint)blobLength, IntPtr.Zero, 0, ref key);
				}
				finally
				{
					handle.Free();
				}
				if (imported == 0)
				{
					int error = Marshal.GetLastWin32Error();
					throw new SBCryptoProvWin32.EElWin32CryptoProviderError(ErrorCantImportKey, error, "Win32 error: {0}", error);
				}
				FKeyHandle = key;
				FOwnsProvHandle = true;
				FDsaP = SBUtils.__Global.CloneArray(p);
				FDsaQ = SBUtils.__Global.CloneArray(q);
				FDsaG = SBUtils.__Global.CloneArray(g);
				FDsaY = SBUtils.__Global.CloneArray(y);
			}
			finally
			{
				SBUtils.__Global.ReleaseArrays(ref blob, ref p, ref q, ref g, ref y, ref x);
			}
		}

		/// <summary>
		/// Imports an RSA public key into a new container and keeps its modulus and exponent. The
		/// input is decoded with the raw flag set; if that fails it is decoded with the flag
		/// cleared and re-encoded with the flag set, so encoded always holds a form that decodes
		/// with the flag set. Throws when neither decode works, when no provider entry supports
		/// 29697, or when the import fails.
		/// </summary>
		public void ImportRSAPublicKey(byte[] buffer, int start, int count)
		{
			byte[] modulus = null;
			byte[] exponent = null;
			byte[] blob = null;
			IntPtr key = IntPtr.Zero;
			byte[] rest = null;
			byte[] encoded = null;
			try
			{
				int modulusSize = 0;
				int exponentSize = 0;
				int blobSize;
				SBRSA.__Global.DecodePublicKey(SBUtils.__Global.CloneArray(buffer, start, count), ref modulus, ref modulusSize, ref exponent, ref exponentSize, ref rest, true);
				SBUtils.__Global.SetLength(ref modulus, modulusSize);
				SBUtils.__Global.SetLength(ref exponent, exponentSize);
				if (!SBRSA.__Global.DecodePublicKey(SBUtils.__Global.CloneArray(buffer, start, count), ref modulus, ref modulusSize, ref exponent, ref exponentSize, ref rest, true))
				{
					modulusSize = 0;
					exponentSize = 0;
					SBRSA.__Global.DecodePublicKey(SBUtils.__Global.CloneArray(buffer, start, count), ref modulus, ref modulusSize, ref exponent, ref exponentSize, ref rest, false);
					SBUtils.__Global.SetLength(ref modulus, modulusSize);
					SBUtils.__Global.SetLength(ref exponent, exponentSize);
					if (!SBRSA.__Global.DecodePublicKey(SBUtils.__Global.CloneArray(buffer, start, count), ref modulus, ref modulusSize, ref exponent, ref exponentSize, ref rest, false))
						throw new SBCryptoProvWin32.EElWin32CryptoProviderError(ErrorInvalidKeyFormat, "Invalid key format");
					SBUtils.__Global.SetLength(ref modulus, modulusSize);
					SBUtils.__Global.SetLength(ref exponent, exponentSize);
					blobSize = 0;
					SBRSA.__Global.EncodePublicKey(modulus, exponent, SBUtils.__Global.EmptyArray(), ref encoded, ref blobSize, true);
					SBUtils.__Global.SetLength(ref encoded, blobSize);
					SBRSA.__Global.EncodePublicKey(modulus, exponent, SBUtils.__Global.EmptyArray(), ref encoded, ref blobSize, true);
					SBUtils.__Global.SetLength(ref encoded, blobSize);
				}
				else
					encoded = SBUtils.__Global.CloneArray(buffer, start, count);
				SBUtils.__Global.SetLength(ref modulus, modulusSize);
				SBUtils.__Global.SetLength(ref exponent, exponentSize);
				int keyBits = SBUtils.__Global.BufferBitCount(modulus, 0, modulus == null ? 0 : modulus.Length);
				bool found = false;
				rww info = null;
				TElWin32CryptoProvider provider = (TElWin32CryptoProvider)(FCryptoProvider);
				TElWin32CryptoProviderOptions options = (TElWin32CryptoProviderOptions)(FCryptoProvider.Options);
				int providerCount = provider.FProviderInfos.Count;
				for (int index = 0; index < providerCount; index++)
				{
					info = provider.FProviderInfos[index] as rww;
					if (options.FFIPSMode && !info.erc)
						continue;
					if (info.s(29697, 0, 0, options.FFIPSMode))
					{
						found = true;
						break;
					}
				}
				if (!found)
					throw new SBCryptoProvWin32.EElWin32CryptoProviderError(ErrorUnsupportedAlgorithm, "Unsupported algorithm ({0})", 29697);
				// SelectEnhancedProvider may swap the entry for keys over 1024 bits; a non-empty
				// FProviderName still replaces whichever name results, and
				// FStorePublicKeysInMemoryContainers picks an in-memory container as in
				// UpdateDSAPublicKey.
				info = SelectEnhancedProvider(info, keyBits);
				blobSize = 0;
				SBUtils.__Global.SetLength(ref blob, 0);
				int encodedLength = encoded == null ? 0 : encoded.Length;
				SBMSKeyBlob.__Global.WriteMSPublicKeyBlob(encoded, 0, encodedLength, ref blob, 0, ref blobSize, 1);
				SBUtils.__Global.SetLength(ref blob, blobSize);
				if (!SBMSKeyBlob.__Global.WriteMSPublicKeyBlob(encoded, 0, encodedLength, ref blob, 0, ref blobSize, 1))
					throw new SBCryptoProvWin32.EElWin32CryptoProviderError(ErrorInvalidKeyFormat, "Invalid key format");
				SBUtils.__Global.SetLength(ref blob, blobSize);
				string providerName;
				if (!string.IsNullOrEmpty(FProviderName))
					providerName = FProviderName;
				else
					providerName = info.erb;
				CreatePrivateKeyContainer(info.era, providerName, FKeyContainerName, options.FStorePublicKeysInMemoryContainers);
				GCHandle handle = GCHandle.Alloc(blob, GCHandleType.Pinned);
				uint imported;
				try
				{
					int blobLength = blob == null ? 0 : blob.Length;
					imported = SBWinCrypt.__Global.CryptImportKey(FProvHandle, Marshal.UnsafeAddrOfPinnedArrayElement(blob, 0), (uint)blobLength, IntPtr.Zero, 0, ref key);
				}
				finally
				{
					handle.Free();
				}
				if (imported == 0)
				{
					int error = Marshal.GetLastWin32Error();
					throw new SBCryptoProvWin32.EElWin32CryptoProviderError(ErrorCantImportKey, error, "Win32 error: {0}", error);
				}
				FKeyHandle = key;
				FOwnsProvHandle = true;
				FRsaM = SBUtils.__Global.CloneArray(modulus);
				FRsaE = SBUtils.__Global.CloneArray(exponent);
			}
			finally
			{
				SBUtils.__Global.ReleaseArrays(ref blob, ref modulus, ref exponent);
			}
		}

		/// <summary>
		/// Creates a key of the same algorithm through the provider and copies state into it. Byte
		/// arrays are copied with CloneArray; native handles are either duplicated or shared with
		/// an added reference, so each key can release what it holds.
		/// </summary>
		public override SBCryptoProv.TElCustomCryptoKey Clone(SBCryptoProv.TElCPParameters parameters = null)
		{
			IntPtr duplicateKey = IntPtr.Zero;
			SBCryptoProv.TElCustomCryptoKey result = CryptoProvider.CreateKey(FAlgorithm, 0, parameters);
			Win32CryptoKey clone = result as Win32CryptoKey;
			clone.FPrivateKeyBlob = SBUtils.__Global.CloneArray(FPrivateKeyBlob);
			clone.FPublicKeyBlob = SBUtils.__Global.CloneArray(FPublicKeyBlob);
			clone.FRawRsaKey = FRawRsaKey;
			clone.FRsaM = SBUtils.__Global.CloneArray(FRsaM);
			clone.FRsaE = SBUtils.__Global.CloneArray(FRsaE);
			clone.FDsaP = SBUtils.__Global.CloneArray(FDsaP);
			clone.FDsaQ = SBUtils.__Global.CloneArray(FDsaQ);
			clone.FDsaG = SBUtils.__Global.CloneArray(FDsaG);
			clone.FDsaY = SBUtils.__Global.CloneArray(FDsaY);
			clone.FGostParamSet = SBUtils.__Global.CloneArray(FGostParamSet);
			clone.FGostDigestParamSet = SBUtils.__Global.CloneArray(FGostDigestParamSet);
			clone.FGostEncryptionParamSet = SBUtils.__Global.CloneArray(FGostEncryptionParamSet);
			// For algorithms where s(FAlgorithm) holds, the curve OID is copied when present, and
			// the field, A, B, N, X, Y, H and Seed values only when the curve value is 25088 and
			// no OID is set.
			if (SBCryptoProvWin32.__Global.s(FAlgorithm))
			{
				if ((FDomainParams.CurveOID == null ? 0 : FDomainParams.CurveOID.Length) > 0)
					clone.FDomainParams.CurveOID = SBUtils.__Global.CloneArray(FDomainParams.CurveOID);
				bool customCurve = FDomainParams.Curve == 25088 && (FDomainParams.CurveOID == null ? 0 : FDomainParams.CurveOID.Length) == 0;
				if (customCurve)
				{
					clone.FDomainParams.Field = FDomainParams.Field;
					clone.FDomainParams.FieldType = FDomainParams.FieldType;
					// Field type 24577 carries P; any other field type carries M and K1 to K3
					// instead.
					if (FDomainParams.FieldType == 24577)
						clone.FDomainParams.P = SBUtils.__Global.CloneArray(FDomainParams.P);
					else
					{
						clone.FDomainParams.M = FDomainParams.M;
						clone.FDomainParams.K1 = FDomainParams.K1;
						clone.FDomainParams.K2 = FDomainParams.K2;
						clone.FDomainParams.K3 = FDomainParams.K3;
					}
					clone.FDomainParams.A = SBUtils.__Global.CloneArray(FDomainParams.A);
					clone.FDomainParams.B = SBUtils.__Global.CloneArray(FDomainParams.B);
					clone.FDomainParams.N = SBUtils.__Global.CloneArray(FDomainParams.N);
					clone.FDomainParams.X = SBUtils.__Global.CloneArray(FDomainParams.X);
					clone.FDomainParams.Y = SBUtils.__Global.CloneArray(FDomainParams.Y);
					clone.FDomainParams.H = FDomainParams.H;
					clone.FDomainParams.Seed = SBUtils.__Global.CloneArray(FDomainParams.Seed);
				}
				clone.FEcPublicSet = FEcPublicSet;
				clone.FEcPrivateSet = FEcPrivateSet;
				clone.FEcQX = SBUtils.__Global.CloneArray(FEcQX);
				clone.FEcQY = SBUtils.__Global.CloneArray(FEcQY);
				clone.FEcQ = SBUtils.__Global.CloneArray(FEcQ);
				clone.FEcD = SBUtils.__Global.CloneArray(FEcD);
				clone.FEcCompressPoints = FEcCompressPoints;
				clone.FEcHybridPoints = FEcHybridPoints;
				clone.FEcReserved = FEcReserved;
			}
			// The certificate context is duplicated and handed to the clone through
			// SB_KEYPROP_WIN32_CERTCONTEXT, so each key frees its own context in Reset.
			if (FCertContext != IntPtr.Zero)
			{
				IntPtr certContext = SBWinCrypt.__Global.CertDuplicateCertificateContext(FCertContext);
				result.SetKeyProp((byte[])(SBCryptoProv.__Global.SB_KEYPROP_WIN32_CERTCONTEXT), SBCryptoProvUtils.__Global.GetBufferFromPointer(certContext));
			}
			// CryptDuplicateKey gives the clone a key handle of its own, which its Reset destroys
			// separately.
			if (FKeyHandle != IntPtr.Zero)
			{
				SBWinCrypt.__Global.CryptDuplicateKey(FKeyHandle, IntPtr.Zero, 0, ref duplicateKey);
				clone.FKeyHandle = duplicateKey;
			}
			// The clone shares the provider handle. An owned provider gets an added reference so
			// both keys may release it; a borrowed one is shared without a reference and the clone
			// inherits FOwnsProvHandle false, so neither releases it. For an owned CNG provider
			// the clone's key handle comes from e, and a zero result throws.
			if (FProvHandle != IntPtr.Zero)
			{
				clone.FProvHandle = FProvHandle;
				clone.FOwnsProvHandle = FOwnsProvHandle;
				clone.FCngKeyHandle = FCngKeyHandle;
				if (FOwnsProvHandle)
					if (IsCngProvHandle())
					{
						SBCryptoProvWin32.__Global.F().CNGStorageProviderAddRef(FProvHandle);
						clone.FCngKeyHandle = SBCryptoProvWin32.__Global.e(FCngKeyHandle);
						if (clone.FCngKeyHandle == IntPtr.Zero)
							throw new SBCryptoProvWin32.EElWin32CryptoProviderError(ErrorCantCloneHandle, "Failed to clone CNG key handle");
					}
					else
						SBWinCrypt.__Global.CryptContextAddRef(FProvHandle, IntPtr.Zero, 0);
			}
			// Cached providers are shared with an added reference of the matching kind and the
			// cached key spec is copied; the cached CNG key handle is obtained separately below
			// through e.
			if (FCachedProvHandle != IntPtr.Zero)
			{
				if (IsCngCachedHandle())
				{
					clone.FCachedProvHandle = FCachedProvHandle;
					SBCryptoProvWin32.__Global.F().CNGStorageProviderAddRef(FCachedProvHandle);
				}
				else
				{
					clone.FCachedProvHandle = FCachedProvHandle;
					SBWinCrypt.__Global.CryptContextAddRef(FCachedProvHandle, IntPtr.Zero, 0);
				}
				clone.FCachedKeySpec = FCachedKeySpec;
			}
			if (FPubProvHandle != IntPtr.Zero)
			{
				clone.FPubProvHandle = FPubProvHandle;
				SBWinCrypt.__Global.CryptContextAddRef(FPubProvHandle, IntPtr.Zero, 0);
			}
			if (FCachedCngKeyHandle != IntPtr.Zero)
			{
				clone.FCachedCngKeyHandle = SBCryptoProvWin32.__Global.e(FCachedCngKeyHandle);
				if (clone.FCachedCngKeyHandle == IntPtr.Zero)
					throw new SBCryptoProvWin32.EElWin32CryptoProviderError(ErrorCantCloneHandle, "Failed to clone CNG key handle");
			}
			clone.FValue = SBUtils.__Global.CloneArray(FValue);
			clone.FIV = SBUtils.__Global.CloneArray(FIV);
			clone.FContainerProvType = FContainerProvType;
			clone.FContainerProvName = FContainerProvName;
			clone.FContainerName = FContainerName;
			clone.FKeyContainerName = FKeyContainerName;
			clone.FProviderName = FProviderName;
			// FContainerName is copied but FContainerCreated is false, so the clone's Reset never
			// removes the container the source created.
			clone.FContainerCreated = false;
			clone.FSecretImported = FSecretImported;
			clone.FSecretGenerated = FSecretGenerated;
			clone.FPersistent = FPersistent;
			clone.FKeyExchangePin = SBUtils.__Global.CloneArray(FKeyExchangePin);
			clone.FSignaturePin = SBUtils.__Global.CloneArray(FSignaturePin);
			clone.FStrLabel = SBUtils.__Global.CloneArray(FStrLabel);
			clone.FSaltSize = FSaltSize;
			return result;
		}

		public override SBCryptoProv.TElCustomCryptoKey ClonePublic(SBCryptoProv.TElCPParameters parameters = null)
		{
			// The public copy keeps no private part: ClearSecret drops its key handle and private
			// blob, and the private scalar, secret flags and PINs go with them.
			Win32CryptoKey clone = (Win32CryptoKey)Clone(parameters);
			clone.ClearSecret();
			SBUtils.__Global.SetLength(ref clone.FEcD, 0);
			clone.FEcPrivateSet = false;
			clone.FSecretImported = false;
			clone.FSecretGenerated = false;
			SBUtils.__Global.SetLength(ref clone.FKeyExchangePin, 0);
			SBUtils.__Global.SetLength(ref clone.FSignaturePin, 0);
			return clone;
		}

		/// <summary>
		/// Clearing the public part clears everything, through Reset.
		/// </summary>
		public override void ClearPublic()
		{
			Reset();
		}

		/// <summary>
		/// Drops only the key handle and the stored private blob; provider, container, public blob
		/// and component fields stay as they are.
		/// </summary>
		public override void ClearSecret()
		{
			if (FKeyHandle != IntPtr.Zero)
			{
				SBWinCrypt.__Global.CryptDestroyKey(FKeyHandle);
				FKeyHandle = IntPtr.Zero;
			}
			SBUtils.__Global.SetLength(ref FPrivateKeyBlob, 0);
		}

		/// <summary>
		/// Dispatches on the property id by comparing its bytes against each known SB_KEYPROP
		/// constant in turn; the first match wins and an unknown id is ignored without error. The
		/// CNG provider handle arrives as an 8-byte big-endian value and does not change
		/// FOwnsProvHandle; each DSA component triggers UpdateDSAPublicKey; EC properties fill
		/// FDomainParams or the point fields.
		/// </summary>
		public override void SetKeyProp(byte[] propId, byte[] value)
		{
			byte[] pointX = null;
			byte[] pointY = null;
			if (SBUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_WIN32_CERTCONTEXT))
				FCertContext = SBCryptoProvUtils.__Global.GetPointerFromBuffer(value);
			else if (SBUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_RSA_RAWKEY))
				FRawRsaKey = SBCryptoProvUtils.__Global.GetBoolFromBuffer(value, false);
			else if (SBUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_WIN32_CONTAINERNAME))
				FKeyContainerName = SBStrUtils.__Global.UTF8ToStr(value);
			else if (SBUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_WIN32_PROVIDERNAME))
				FProviderName = SBStrUtils.__Global.UTF8ToStr(value);
			else if (SBUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_WIN32_KEYEXCHANGEPIN))
			{
				// An unchanged PIN is not resent; a new one is stored and sent to FProvHandle,
				// FCachedProvHandle and FPubProvHandle, whichever are open.
				if (!SBUtils.__Global.CompareContent(FKeyExchangePin, value))
				{
					FKeyExchangePin = SBUtils.__Global.CloneArray(value);
					if (FProvHandle != IntPtr.Zero)
						SetProviderPin(FProvHandle, 32, value);
					if (FCachedProvHandle != IntPtr.Zero)
						SetProviderPin(FCachedProvHandle, 32, value);
					if (FPubProvHandle != IntPtr.Zero)
						SetProviderPin(FPubProvHandle, 32, value);
				}
			}
			else if (SBUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_WIN32_SIGNATUREPIN))
			{
				if (!SBUtils.__Global.CompareContent(FSignaturePin, value))
				{
					FSignaturePin = SBUtils.__Global.CloneArray(value);
					if (FProvHandle != IntPtr.Zero)
						SetProviderPin(FProvHandle, 33, value);
					if (FCachedProvHandle != IntPtr.Zero)
						SetProviderPin(FCachedProvHandle, 33, value);
					if (FPubProvHandle != IntPtr.Zero)
						SetProviderPin(FPubProvHandle, 33, value);
				}
			}
			else if (SBUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_WIN32_CNG_KEY_HANDLE))
				FCngKeyHandle = SBCryptoProvUtils.__Global.GetPointerFromBuffer(value);
			else if (SBUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_WIN32_CNG_PROV_HANDLE))
				FProvHandle = (IntPtr)SBUtils.__Global.GetInt64BEFromByteArray(value, 0);
			else if (SBUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_DSA_P))
			{
				// Each DSA component is copied, passed through D and followed by
				// UpdateDSAPublicKey, which builds a key only once all four components are
				// present.
				FDsaP = SBCryptoProvWin32.__Global.D(SBUtils.__Global.CloneArray(value));
				UpdateDSAPublicKey();
			}
			else if (SBUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_DSA_Q))
			{
				FDsaQ = SBCryptoProvWin32.__Global.D(SBUtils.__Global.CloneArray(value));
				UpdateDSAPublicKey();
			}
			else if (SBUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_DSA_G))
			{
				FDsaG = SBCryptoProvWin32.__Global.D(SBUtils.__Global.CloneArray(value));
				UpdateDSAPublicKey();
			}
			else if (SBUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_DSA_Y))
			{
				FDsaY = SBCryptoProvWin32.__Global.D(SBUtils.__Global.CloneArray(value));
				UpdateDSAPublicKey();
			}
			else if (SBUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_EC_CURVE))
				FDomainParams.CurveOID = value;
			else if (SBUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_EC_CURVE_INT))
				FDomainParams.Curve = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(value, 0);
			else if (SBUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_EC_FIELD))
			{
				// Only the custom field OID is accepted, mapping to 24832; any other value throws.
				if (SBUtils.__Global.CompareContent(value, SBConstants.__Global.SB_OID_FLD_CUSTOM))
					FDomainParams.Field = 24832;
				else
					throw new SBCryptoProvWin32.EElWin32CryptoProviderError(ErrorUnsupportedValue, "Unknown elliptic curve field");
			}
			else if (SBUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_EC_FIELD_INT))
				FDomainParams.Field = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(value, 0);
			else if (SBUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_EC_FIELD_TYPE))
			{
				// SB_OID_FLD_TYPE_FP maps to 24577 and SB_OID_FLD_TYPE_F2M to 24578, the same
				// values Clone tests to choose between P and M with K1 to K3.
				if (SBUtils.__Global.CompareContent(value, SBConstants.__Global.SB_OID_FLD_TYPE_FP))
					FDomainParams.FieldType = 24577;
				else if (SBUtils.__Global.CompareContent(value, SBConstants.__Global.SB_OID_FLD_TYPE_F2M))
					FDomainParams.FieldType = 24578;
				else
					throw new SBCryptoProvWin32.EElWin32CryptoProviderError(ErrorUnsupportedValue, "Unknown elliptic curve field");
			}
			else if (SBUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_EC_FIELD_TYPE_INT))
				FDomainParams.FieldType = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(value, 0);
			else if (SBUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_EC_P))
				FDomainParams.P = SBUtils.__Global.CloneArray(value);
			else if (SBUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_EC_M))
				FDomainParams.M = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(value, 0);
			else if (SBUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_EC_K1))
				FDomainParams.K1 = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(value, 0);
			else if (SBUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_EC_K2))
				FDomainParams.K2 = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(value, 0);
			else if (SBUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_EC_K3))
				FDomainParams.K3 = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(value, 0);
			else if (SBUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_EC_A))
				FDomainParams.A = SBUtils.__Global.CloneArray(value);
			else if (SBUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_EC_B))
				FDomainParams.B = SBUtils.__Global.CloneArray(value);
			else if (SBUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_EC_N))
				FDomainParams.N = SBUtils.__Global.CloneArray(value);
			else if (SBUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_EC_H))
				FDomainParams.H = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(value, 0);
			else if (SBUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_EC_X))
				FDomainParams.X = SBUtils.__Global.CloneArray(value);
			else if (SBUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_EC_Y))
				FDomainParams.Y = SBUtils.__Global.CloneArray(value);
			else if (SBUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_EC_SEED))
				FDomainParams.Seed = SBUtils.__Global.CloneArray(value);
			else
			{
				int xSize, ySize;
				// The base point is decoded against the current domain parameters in two passes,
				// sizes first; a zero size in either coordinate throws, and the result becomes
				// FDomainParams.X and Y.
				if (SBUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_EC_BP))
				{
					xSize = 0;
					ySize = 0;
					SBECCommon.__Global.BufferToPoint(value, FDomainParams, ref pointX, ref xSize, ref pointY, ref ySize);
					if (xSize == 0 || ySize == 0)
						throw new SBCryptoProvWin32.EElWin32CryptoProviderError(ErrorUnsupportedValue, "Unsupported property value ({0})", "EC point");
					SBUtils.__Global.SetLength(ref pointX, xSize);
					SBUtils.__Global.SetLength(ref pointY, ySize);
					SBECCommon.__Global.BufferToPoint(value, FDomainParams, ref pointX, ref xSize, ref pointY, ref ySize);
					SBUtils.__Global.SetLength(ref pointX, xSize);
					SBUtils.__Global.SetLength(ref pointY, ySize);
					FDomainParams.X = pointX;
					FDomainParams.Y = pointY;
				}
				else if (SBUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_EC_QX))
				{
					FEcQX = SBUtils.__Global.CloneArray(value);
					// FEcPublicSet turns true only once both coordinates are non-empty, so QX and
					// QY may be set in either order.
					FEcPublicSet = (FEcQX == null ? 0 : FEcQX.Length) > 0 && (FEcQY == null ? 0 : FEcQY.Length) > 0;
				}
				else if (SBUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_EC_QY))
				{
					FEcQY = SBUtils.__Global.CloneArray(value);
					FEcPublicSet = (FEcQX == null ? 0 : FEcQX.Length) > 0 && (FEcQY == null ? 0 : FEcQY.Length) > 0;
				}
				else if (SBUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_EC_Q))
				{
					int valueLength = value == null ? 0 : value.Length;
					// For algorithm 29706 the value must be exactly 64 bytes: all 64 go to FEcQ,
					// bytes 0 to 31 become QX and bytes 32 to 63 become QY, each then reversed by
					// ChangeByteOrder; any other length throws.
					if (FAlgorithm == 29706)
					{
						if (valueLength != 64)
							throw new SBCryptoProvWin32.EElWin32CryptoProviderError(ErrorInvalidPropertyValue, "Invalid property value");
						SBUtils.__Global.SetLength(ref FEcQ, valueLength);
						SBUtils.__Global.SetLength(ref FEcQX, valueLength >> 1);
						SBUtils.__Global.SetLength(ref FEcQY, valueLength >> 1);
						SBUtils.__Global.SBMove(value, 0, FEcQ, 0, valueLength);
						int qxLength = FEcQX == null ? 0 : FEcQX.Length;
						SBUtils.__Global.SBMove(value, 0, FEcQX, 0, qxLength);
						SBUtils.__Global.SBMove(value, qxLength, FEcQY, 0, FEcQY == null ? 0 : FEcQY.Length);
						FEcQX = SBUtils.__Global.ChangeByteOrder(FEcQX);
						FEcQY = SBUtils.__Global.ChangeByteOrder(FEcQY);
						FEcPublicSet = true;
					}
					else
					{
						xSize = 0;
						ySize = 0;
						// An empty value is ignored and leaves the point as it was.
						if (valueLength < 1)
							return;
						byte pointFormat = value[0];
						// Decoding uses FDomainParams, so curve properties should be set before
						// the point.
						SBECCommon.__Global.BufferToPoint(value, FDomainParams, ref FEcQX, ref xSize, ref FEcQY, ref ySize);
						if (xSize == 0 || ySize == 0)
							throw new SBCryptoProvWin32.EElWin32CryptoProviderError(ErrorUnsupportedValue, "Unsupported property value ({0})", "EC point");
						SBUtils.__Global.SetLength(ref FEcQX, xSize);
						SBUtils.__Global.SetLength(ref FEcQY, ySize);
						SBECCommon.__Global.BufferToPoint(value, FDomainParams, ref FEcQX, ref xSize, ref FEcQY, ref ySize);
						SBUtils.__Global.SetLength(ref FEcQX, xSize);
						SBUtils.__Global.SetLength(ref FEcQY, ySize);
						FEcPublicSet = (FEcQX == null ? 0 : FEcQX.Length) > 0 && (FEcQY == null ? 0 : FEcQY.Length) > 0;
						SBUtils.__Global.SetLength(ref FEcQ, valueLength);
						SBUtils.__Global.SBMove(value, 0, FEcQ, 0, valueLength);
						// The first byte sets the point flags: 2 or 3 sets compression, 6 or 7
						// sets compression and hybrid, and any other value, such as 4, clears
						// both.
						if (pointFormat == 2 || pointFormat == 3)
							FEcCompressPoints = true;
						else if (pointFormat == 6 || pointFormat == 7)
						{
							FEcCompressPoints = true;
							FEcHybridPoints = true;
						}
						else
						{
							FEcCompressPoints = false;
							FEcHybridPoints = false;
						}
					}
				}
				else if (SBUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_EC_D))
				{
					// FEcPrivateSet follows whether the value is non-empty, so setting an empty
					// value unsets the private part.
					FEcD = SBUtils.__Global.CloneArray(value);
					FEcPrivateSet = (FEcD == null ? 0 : FEcD.Length) > 0;
				}
				else if (SBUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_EC_COMPRESS_POINTS))
					FEcCompressPoints = SBCryptoProvUtils.__Global.GetBoolFromBuffer(value, false);
				else if (SBUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_EC_HYBRID_POINTS))
					FEcHybridPoints = SBCryptoProvUtils.__Global.GetBoolFromBuffer(value, false);
				else if (SBUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_HASH_ALGORITHM))
					FHashAlgorithm = SBConstants.__Global.GetHashAlgorithmByOID(value);
				else if (SBUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_PARAMSET))
				{
					// The GOST parameter set also becomes the curve OID in FDomainParams.
					FGostParamSet = SBUtils.__Global.CloneArray(value);
					FDomainParams.CurveOID = value;
				}
				else if (SBUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_DIGEST_PARAMSET))
					FGostDigestParamSet = SBUtils.__Global.CloneArray(value);
				else if (SBUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_ENCRYPTION_PARAMSET))
					FGostEncryptionParamSet = SBUtils.__Global.CloneArray(value);
				else if (SBUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_STRLABEL))
					FStrLabel = SBUtils.__Global.CloneArray(value);
				else if (SBUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_SALT_SIZE))
					FSaltSize = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(value, 0);
			}
		}

		/// <summary>
		/// No attributes are stored: GetKeyAttribute always returns null and SetKeyAttribute
		/// ignores its arguments.
		/// </summary>
		public override byte[] GetKeyAttribute(byte[] name, ref bool isProtected, byte[] defaultValue = null)
		{
			return null;
		}

		public override void SetKeyAttribute(byte[] name, byte[] value, bool isProtected)
		{
		}

		/// <summary>
		/// Both preparation calls throw; CancelPreparation has nothing to undo and
		/// AsyncOperationFinished always reports false.
		/// </summary>
		public override void PrepareForEncryption(bool multiUsage = false)
		{
			throw new SBCryptoProvWin32.EElWin32CryptoProviderError(ErrorFeatureNotAvailable, "Unsupported feature");
		}

		public override void PrepareForSigning(bool multiUsage = false)
		{
			throw new SBCryptoProvWin32.EElWin32CryptoProviderError(ErrorFeatureNotAvailable, "Unsupported feature");
		}

		public override void CancelPreparation()
		{
		}

		public override bool AsyncOperationFinished()
		{
			return false;
		}

		/// <summary>
		/// Different algorithms compare unequal. Unless publicOnly, a secret key that cannot be
		/// exported throws, on either side, because its private parts cannot be read; publicOnly
		/// skips those parts (D, X). RSA compares properties and M, E and D, and DSA compares P, Q,
		/// G, X and Y. Keys matched by s compare curve, domain parameters, D and the Q coordinates.
		/// Any other algorithm compares unequal.
		/// </summary>
		public override bool Equals(SBCryptoProv.TElCustomCryptoKey key, bool publicOnly, SBCryptoProv.TElCPParameters parameters = null)
		{
			bool result = false;
			if (Algorithm != key.Algorithm)
				return result;
			result = true;
			if (!publicOnly && ((key.IsSecret && !key.IsExportable) || (IsSecret && !IsExportable)))
				throw new SBCryptoProvWin32.EElWin32CryptoProviderError(ErrorCantExportSecretKey, "Failed to export secret key");
			byte[] other, own;
			if (Algorithm == 29697)
			{
				result = result
					&& GetKeyProp((byte[])(SBCryptoProv.__Global.SB_KEYPROP_MGF_ALGORITHM), (byte[])null) == key.GetKeyProp((byte[])(SBCryptoProv.__Global.SB_KEYPROP_MGF_ALGORITHM), (byte[])null)
					&& GetKeyProp((byte[])(SBCryptoProv.__Global.SB_KEYPROP_KEYFORMAT), (byte[])null) == key.GetKeyProp((byte[])(SBCryptoProv.__Global.SB_KEYPROP_KEYFORMAT), (byte[])null);
				other = key.GetKeyProp((byte[])(SBCryptoProv.__Global.SB_KEYPROP_RSA_M), (byte[])null);
				// Lengths are compared before CompareMem so the byte comparison covers all of both
				// values; a 128-byte modulus never matches a 129-byte one, even when one is a
				// prefix of the other.
				result = result && (other == null ? 0 : other.Length) == (FRsaM == null ? 0 : FRsaM.Length)
					&& SBUtils.__Global.CompareMem(FRsaM, 0, other, 0, FRsaM == null ? 0 : FRsaM.Length);
				other = key.GetKeyProp((byte[])(SBCryptoProv.__Global.SB_KEYPROP_RSA_E), (byte[])null);
				result = result && (other == null ? 0 : other.Length) == (FRsaE == null ? 0 : FRsaE.Length)
					&& SBUtils.__Global.CompareMem(FRsaE, 0, other, 0, FRsaE == null ? 0 : FRsaE.Length);
				if (!publicOnly)
				{
					other = key.GetKeyProp((byte[])(SBCryptoProv.__Global.SB_KEYPROP_RSA_D), (byte[])null);
					own = GetKeyProp((byte[])(SBCryptoProv.__Global.SB_KEYPROP_RSA_D), (byte[])null);
					result = result && (other == null ? 0 : other.Length) == (own == null ? 0 : own.Length)
						&& SBUtils.__Global.CompareMem(own, 0, other, 0, own == null ? 0 : own.Length);
				}
			}
			else if (Algorithm == 29698)
			{
				other = key.GetKeyProp((byte[])(SBCryptoProv.__Global.SB_KEYPROP_DSA_P), (byte[])null);
				result = result && (other == null ? 0 : other.Length) == (FDsaP == null ? 0 : FDsaP.Length)
					&& SBUtils.__Global.CompareMem(FDsaP, 0, other, 0, FDsaP == null ? 0 : FDsaP.Length);
				other = key.GetKeyProp((byte[])(SBCryptoProv.__Global.SB_KEYPROP_DSA_Q), (byte[])null);
				result = result && (other == null ? 0 : other.Length) == (FDsaQ == null ? 0 : FDsaQ.Length)
					&& SBUtils.__Global.CompareMem(FDsaQ, 0, other, 0, FDsaQ == null ? 0 : FDsaQ.Length);
				other = key.GetKeyProp((byte[])(SBCryptoProv.__Global.SB_KEYPROP_DSA_G), (byte[])null);
				result = result && (other == null ? 0 : other.Length) == (FDsaG == null ? 0 : FDsaG.Length)
					&& SBUtils.__Global.CompareMem(FDsaG, 0, other, 0, FDsaG == null ? 0 : FDsaG.Length);
				if (!publicOnly)
				{
					other = key.GetKeyProp((byte[])(SBCryptoProv.__Global.SB_KEYPROP_DSA_X), (byte[])null);
					own = GetKeyProp((byte[])(SBCryptoProv.__Global.SB_KEYPROP_DSA_X), (byte[])null);
					result = result && (other == null ? 0 : other.Length) == (own == null ? 0 : own.Length)
						&& SBUtils.__Global.CompareMem(own, 0, other, 0, own == null ? 0 : own.Length);
				}
				other = key.GetKeyProp((byte[])(SBCryptoProv.__Global.SB_KEYPROP_DSA_Y), (byte[])null);
				result = result && (other == null ? 0 : other.Length) == (FDsaY == null ? 0 : FDsaY.Length)
					&& SBUtils.__Global.CompareMem(FDsaY, 0, other, 0, FDsaY == null ? 0 : FDsaY.Length);
			}
			else if (SBCryptoProvWin32.__Global.s(FAlgorithm))
			{
				// The EC branch starts from the curve comparison rather than from true, so a curve
				// mismatch makes the whole result false.
				result = SBUtils.__Global.CompareContent(GetKeyProp((byte[])(SBCryptoProv.__Global.SB_KEYPROP_EC_CURVE_INT), (byte[])null), key.GetKeyProp((byte[])(SBCryptoProv.__Global.SB_KEYPROP_EC_CURVE_INT), (byte[])null));
				other = key.GetKeyProp((byte[])(SBCryptoProv.__Global.SB_KEYPROP_EC_P), (byte[])null);
				own = FDomainParams.P;
				result = result && (own == null ? 0 : own.Length) == (other == null ? 0 : other.Length)
					&& SBUtils.__Global.CompareMem(own, 0, other, 0, own == null ? 0 : own.Length);
				other = key.GetKeyProp((byte[])(SBCryptoProv.__Global.SB_KEYPROP_EC_A), (byte[])null);
				own = FDomainParams.A;
				result = result && (own == null ? 0 : own.Length) == (other == null ? 0 : other.Length)
					&& SBUtils.__Global.CompareMem(own, 0, other, 0, own == null ? 0 : own.Length);
				other = key.GetKeyProp((byte[])(SBCryptoProv.__Global.SB_KEYPROP_EC_B), (byte[])null);
				own = FDomainParams.B;
				result = result && (own == null ? 0 : own.Length) == (other == null ? 0 : other.Length)
					&& SBUtils.__Global.CompareMem(own, 0, other, 0, own == null ? 0 : own.Length);
				other = key.GetKeyProp((byte[])(SBCryptoProv.__Global.SB_KEYPROP_EC_N), (byte[])null);
				own = FDomainParams.N;
				result = result && (own == null ? 0 : own.Length) == (other == null ? 0 : other.Length)
					&& SBUtils.__Global.CompareMem(own, 0, other, 0, own == null ? 0 : own.Length);
				other = key.GetKeyProp((byte[])(SBCryptoProv.__Global.SB_KEYPROP_EC_X), (byte[])null);
				own = FDomainParams.X;
				result = result && (own == null ? 0 : own.Length) == (other == null ? 0 : other.Length)
					&& SBUtils.__Global.CompareMem(own, 0, other, 0, own == null ? 0 : own.Length);
				other = key.GetKeyProp((byte[])(SBCryptoProv.__Global.SB_KEYPROP_EC_Y), (byte[])null);
				own = FDomainParams.Y;
				result = result && (own == null ? 0 : own.Length) == (other == null ? 0 : other.Length)
					&& SBUtils.__Global.CompareMem(own, 0, other, 0, own == null ? 0 : own.Length);
				if (!publicOnly)
				{
					other = key.GetKeyProp((byte[])(SBCryptoProv.__Global.SB_KEYPROP_EC_D), (byte[])null);
					result = result && (FEcD == null ? 0 : FEcD.Length) == (other == null ? 0 : other.Length)
						&& SBUtils.__Global.CompareMem(FEcD, 0, other, 0, FEcD == null ? 0 : FEcD.Length);
				}
				other = key.GetKeyProp((byte[])(SBCryptoProv.__Global.SB_KEYPROP_EC_QX), (byte[])null);
				result = result && (FEcQX == null ? 0 : FEcQX.Length) == (other == null ? 0 : other.Length)
					&& SBUtils.__Global.CompareMem(FEcQX, 0, other, 0, FEcQX == null ? 0 : FEcQX.Length);
				other = key.GetKeyProp((byte[])(SBCryptoProv.__Global.SB_KEYPROP_EC_QY), (byte[])null);
				result = result && (FEcQY == null ? 0 : FEcQY.Length) == (other == null ? 0 : other.Length)
					&& SBUtils.__Global.CompareMem(FEcQY, 0, other, 0, FEcQY == null ? 0 : FEcQY.Length);
			}
			else
				result = false;
			return result;
		}

		/// <summary>
		/// Marks the key persistent so DestroyPrivateKeyContainer keeps the created container;
		/// Update and Commit below do nothing.
		/// </summary>
		public override void Persistentiate(SBCryptoProv.TElCPParameters parameters = null)
		{
			FPersistent = true;
		}

		public override void Update(SBCryptoProv.TElCPParameters parameters = null)
		{
		}

		public override void Commit(SBCryptoProv.TElCPParameters parameters = null)
		{
		}

		/// <summary>
		/// Builds a blob from QX and QY for curves 25101, 25102 and 25103, each with its own magic
		/// value; other curves, non-EC algorithms and an empty coordinate throw. Layout: magic as
		/// four little-endian bytes, coordinate length as four little-endian bytes, then X, then Y.
		/// The shorter coordinate gets PrefixByteArray with value 0 up to the longer length: a
		/// 31-byte X and 32-byte Y give length 32, one leading byte on X, and a 72-byte blob.
		/// </summary>
		public byte[] GetCNGECCPublicKeyBlob()
		{
			if (!SBCryptoProvWin32.__Global.s(FAlgorithm))
				throw new SBCryptoProvWin32.EElWin32CryptoProviderError(ErrorFeatureNotAvailable, "Feature not available");
			int xLength = FEcQX == null ? 0 : FEcQX.Length;
			int yLength = FEcQY == null ? 0 : FEcQY.Length;
			if (xLength == 0 || yLength == 0)
				throw new SBCryptoProvWin32.EElWin32CryptoProviderError(ErrorInvalidKeyMaterial, "Invalid key material");
			uint magic;
			if (FDomainParams.Curve == 25101)
				magic = 827540293;
			else if (FDomainParams.Curve == 25102)
				magic = 861094725;
			else if (FDomainParams.Curve == 25103)
				magic = 894649157;
			else
				throw new SBCryptoProvWin32.EElWin32CryptoProviderError(ErrorInvalidKeyFormat, "Unsupported key material");
			byte[] y, x;
			int coordLength;
			if (xLength < yLength)
			{
				y = SBUtils.__Global.CloneArray(FEcQY);
				x = SBUtils.__Global.PrefixByteArray(FEcQX, yLength - xLength, 0);
				coordLength = yLength;
			}
			else if (yLength < xLength)
			{
				x = SBUtils.__Global.CloneArray(FEcQX);
				y = SBUtils.__Global.PrefixByteArray(FEcQY, xLength - yLength, 0);
				coordLength = xLength;
			}
			else
			{
				x = SBUtils.__Global.CloneArray(FEcQX);
				y = SBUtils.__Global.CloneArray(FEcQY);
				coordLength = xLength;
			}
			byte[] blob = null;
			SBUtils.__Global.SetLength(ref blob, 8 + 2 * coordLength);
			SBUtils.__Global.SBMove(x, 0, blob, 8, coordLength);
			SBUtils.__Global.SBMove(y, 0, blob, 8 + coordLength, coordLength);
			SBUtils.__Global.GetByteArrayFromDWordLE(magic, blob, 0);
			SBUtils.__Global.GetByteArrayFromDWordLE((uint)(coordLength), blob, 4);
			return blob;
		}

		public override SBCryptoProv.TElCustomCryptoKey.MetaClass GetMetaClass()
		{
			return Win32CryptoKey.Win32CryptoKeyClass.Instance;
		}

		/// <summary>
		/// Maps library modes to provider cipher mode values: 0 and 2 to 1, 3 to 4, 5 to 2,
		/// anything else to 0. ImportSymmetricKey calls it only for modes other than 1 and 5.
		/// </summary>
		private uint GetWin32CipherMode(int mode)
		{
			switch (mode)
			{
				case 2:
				case 0:
					return 1;
				case 3:
					return 4;
				case 5:
					return 2;
			}
			return 0;
		}

		public sealed class Win32CryptoKeyClass : SBCryptoProv.TElCustomCryptoKey.MetaClass
		{
			internal static readonly Win32CryptoKey.Win32CryptoKeyClass Instance = new Win32CryptoKey.Win32CryptoKeyClass();

			public Win32CryptoKeyClass()
			{
			}

			public override Type ActualType
			{
				get
				{
					return typeof(Win32CryptoKey);
				}
			}

			public override object @new(SBCryptoProv.TElCustomCryptoProvider provider)
			{
				return new Win32CryptoKey(provider);
			}
		}

	}
}
