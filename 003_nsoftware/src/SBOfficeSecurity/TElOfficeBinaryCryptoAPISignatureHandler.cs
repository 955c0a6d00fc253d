/*
 * Computes and checks a signature over a binary compound-file Office document. Sign hashes the
 * storage tree through GenerateSignatureHash, then hashes that digest again together with eight
 * bytes of the sign time. In normal mode it RSA-signs the result with the certificate's key; in
 * async mode it wraps the result in a remote PKCS#1 signing request, and CompleteAsyncSign later
 * stores the returned signature. Validate rebuilds the same two-stage digest in InternalValidate,
 * tries the handler's certificate first, then tries each other certificate in CertStorage. The
 * InitiateAsyncSign overloads wrap Sign between BeginAsyncOperation and EndAsyncOperation.
 */
using SBOfficeCommon;
using SBOfficeBinaryCore;
using SBOffice;
using SBCompoundFile;
using System;
using System.Text;
using SBHashFunction;
using SBCryptoProv;
using SBPublicKeyCrypto;
using SBX509;
using SBCustomCertStorage;
using SBDCSec;
using SBDC;
using SBUtils;
using SBLists;
using SBStrUtils;
using SBDCDef;
using SBDateUtils;
using SBBaseClasses;
using SBConstants;
using SBBufferUtils;

namespace SBOfficeSecurity
{
	public class TElOfficeBinaryCryptoAPISignatureHandler : TElOfficeBinaryCustomSignatureHandler
	{
		/// <summary>
		/// Owned by the handler: Reset, SetCertificate and Sign(Cert) free it. Only Sign(Cert) and
		/// SetCertificate store clones here.
		/// </summary>
		internal TElX509Certificate FCertificate;
		/// <summary>
		/// Set by Validate to the certificate that ended the search. This is a plain reference to
		/// FCertificate or to a CertStorage item, so the handler does not own it.
		/// </summary>
		internal TElX509Certificate FSignerCertificate;
		internal TElCustomCertStorage FCertStorage;
		/// <summary>
		/// Both times are held as UTC FILETIME ticks. Only FSignTime goes into the signed digest.
		/// </summary>
		internal long FExpireTime;
		internal long FSignTime;
		/// <summary>
		/// An empty array means no signature yet, and Sign returns at once when this is non-empty.
		/// </summary>
		internal byte[] FSignature;

		/// <summary>
		/// Written only by Sign's async branch and handed back by EndAsyncOperation.
		/// </summary>
		internal TElDCAsyncState FAsyncState;
		internal bool FAsyncMode;
		internal TElDCParameters FAsyncPars;
		internal byte[] FAsyncData;

		/// <summary>
		/// Treats null as length 0, so every length check below accepts a null buffer.
		/// </summary>
		internal static int ArrayLength(byte[] Data)
		{
			return Data != null ? Data.Length : 0;
		}

		internal DateTime GetExpireTime()
		{
			DateTime result = DateTime.FromFileTimeUtc(FExpireTime);
			return result;
		}

		internal DateTime GetSignTime()
		{
			DateTime result = DateTime.FromFileTimeUtc(FSignTime);
			return result;
		}

		internal void SetExpireTime(DateTime Value)
		{
			// Only the sign time is part of the digest, but both setters refuse changes once the
			// signature is calculated.
			if (IsCalculated)
				throw new EElOfficeSecurityError(733464, "Cannot modify signature properties (signature already calculated)");
			FExpireTime = Value.ToFileTimeUtc();
		}

		internal void SetSignTime(DateTime Value)
		{
			if (IsCalculated)
				throw new EElOfficeSecurityError(733464, "Cannot modify signature properties (signature already calculated)");
			FSignTime = Value.ToFileTimeUtc();
		}

		internal void SetCertificate(TElX509Certificate Value)
		{
			// Assigning the same instance is a no-op. Otherwise the old certificate is freed and a
			// clone of a non-null Value is stored, so the caller keeps ownership of Value.
			if (FCertificate == Value)
				return;
			object OldCertificate = FCertificate;
			SBUtils.__Global.FreeAndNil(ref OldCertificate);
			FCertificate = null;
			if (Value == null)
				return;
			FCertificate = new TElX509Certificate(null);
			Value.Clone(FCertificate, true);
		}

		/// <summary>
		/// Sets up the fields Sign reads in async mode. Clearing FAsyncState means
		/// EndAsyncOperation returns null if Sign never reaches its async branch.
		/// </summary>
		internal void BeginAsyncOperation(TElDCParameters Pars, byte[] AdditionalData)
		{
			FAsyncMode = true;
			FAsyncPars = Pars;
			FAsyncState = null;
			FAsyncData = SBBufferUtils.__Global.CloneArray(AdditionalData);
		}

		/// <summary>
		/// Every InitiateAsyncSign overload calls this from a finally block, so async mode is
		/// switched off even when Sign throws. FAsyncData is left as it was.
		/// </summary>
		internal TElDCAsyncState EndAsyncOperation()
		{
			FAsyncMode = false;
			FAsyncPars = null;
			TElDCAsyncState result = FAsyncState;
			return result;
		}

		/// <summary>
		/// Signs first if needed, so FCertificate must be set or Sign throws. The hash id written
		/// here is the same constant that LoadFromCertificateInfo demands. The certificate bytes go
		/// through CloneArray, while Signature takes the FSignature array reference directly.
		/// </summary>
		protected internal override TElOfficeCertificateInfo CreateCertificateInfo()
		{
			if (!IsCalculated)
				Sign();
			TElOfficeCertificateInfo result = new TElOfficeCertificateInfo
			{
				ExpireTime = FExpireTime,
				SignTime = FSignTime,
				AlgIDHash = 32771,
				EncodedCertificate = SBBufferUtils.__Global.CloneArray(FCertificate.CertificateBinary),
				Signature = FSignature,
				SerialNumber = FCertificate.SerialNumber,
				IssuerBlob = FCertificate.WriteIssuer(),
				SignerName = FCertificate.SubjectName.CommonName,
				IssuerName = FCertificate.IssuerName.CommonName
			};
			return result;
		}

		protected internal override void LoadFromCertificateInfo(TElOfficeCertificateInfo CertInfo, TElCompoundFileStreamEntry StreamEntry)
		{
			base.LoadFromCertificateInfo(CertInfo, StreamEntry);
			// With no encoded certificate bytes, FCertificate keeps whatever it held before.
			if (ArrayLength(CertInfo.EncodedCertificate) > 0)
			{
				FCertificate = new TElX509Certificate(null);
				FCertificate.LoadFromBuffer(CertInfo.EncodedCertificate, 0, ArrayLength(CertInfo.EncodedCertificate));
			}
			// The times are copied before the hash id check, so a rejected record has already
			// overwritten them.
			FExpireTime = CertInfo.ExpireTime;
			FSignTime = CertInfo.SignTime;
			if (CertInfo.AlgIDHash != 32771)
				throw new EElOfficeSecurityError(733448, "Invalid hash algorithm");
			FSignature = CertInfo.Signature;
		}

		/// <summary>
		/// Feeds one storage and its whole subtree into HashFunc in a fixed order, and Sign and
		/// InternalValidate must produce identical byte sequences through it. Children are split
		/// into storages and streams. At the root level, names found in the exclusion lists are
		/// dropped. Both groups are sorted by the same comparer. The input order is this storage's
		/// CLSID, then each stream's UTF-16 name followed by its content, then each sub-storage's
		/// name followed by its own recursive hash. For example, a root holding streams A and B and
		/// storage S with stream X, if sorted A, B, S, yields CLSID(root), "A", A bytes, "B", B
		/// bytes, "S", CLSID(S), "X", X bytes.
		/// </summary>
		protected internal void GenerateSignatureHash(TElCompoundFileStorageEntry StorageEntry, TElHashFunction HashFunc)
		{
			byte[] Buffer = null;
			ArrayList StorageEntries = new ArrayList();
			ArrayList StreamEntries = new ArrayList();
			try
			{
				for (TElCompoundFileCustomEntry entry = StorageEntry.GetFirstChild(); entry != null; entry = StorageEntry.GetNextEntry(entry))
				{
					if (entry is TElCompoundFileStorageEntry)
					{
						bool excluded = false;
						// Exclusion applies only to direct children of the root, so an entry with
						// the same name deeper in the tree is still hashed.
						if ((entry.Parent == FStorage.RootEntry) && (__Global.EXCLUDE_CRYPTOAPI_SIG_STORAGE_ENTRIES != null))
						{
							for (int i = 0; i < __Global.EXCLUDE_CRYPTOAPI_SIG_STORAGE_ENTRIES.Length; i++)
							{
								if (SBCompoundFile.__Global.CompareDirectoryEntryNames(__Global.EXCLUDE_CRYPTOAPI_SIG_STORAGE_ENTRIES[i], entry.Name) == 0)
								{
									excluded = true;
									break;
								}
							}
						}

						if (!excluded)
							StorageEntries.Add(entry);
					}
					else
					{
						bool excluded = false;
						if ((entry.Parent == FStorage.RootEntry) && (__Global.EXCLUDE_CRYPTOAPI_SIG_STREAM_ENTRIES != null))
						{
							for (int i = 0; i < __Global.EXCLUDE_CRYPTOAPI_SIG_STREAM_ENTRIES.Length; i++)
							{
								if (SBCompoundFile.__Global.CompareDirectoryEntryNames(__Global.EXCLUDE_CRYPTOAPI_SIG_STREAM_ENTRIES[i], entry.Name) == 0)
								{
									excluded = true;
									break;
								}
							}
						}

						if (!excluded)
							StreamEntries.Add(entry);
					}
				}

				TEntriesSortByPrintableName Cmp = new TEntriesSortByPrintableName();
				StreamEntries.Sort(Cmp);
				StorageEntries.Sort(Cmp);

				Guid StorageClassID = StorageEntry.CLSID;
				Buffer = StorageClassID.ToByteArray();
				HashFunc.Update(Buffer, 0, ArrayLength(Buffer));
				for (int i = 0; i < StreamEntries.Count; i++)
				{
					TElCompoundFileStreamEntry StreamEntry = StreamEntries[i] as TElCompoundFileStreamEntry;
					Buffer = Encoding.Unicode.GetBytes(StreamEntry.Name);
					HashFunc.Update(Buffer, 0, ArrayLength(Buffer));

					// The root Workbook stream is digested by its own routine instead of as raw
					// bytes.
					if ((StreamEntry.Parent == FStorage.RootEntry) && (StreamEntry.Name == "Workbook"))
					{
						TElCompoundFileVirtualStream FStream = StreamEntry.Stream;
						try
						{
							// The stream is rewound because it may already have been read from;
							// without this, the hash would miss the bytes before the current
							// position.
							FStream.Position = 0;
							__Global.UpdateDigestForWorkbookStream(FStream, HashFunc);
						}
						finally
						{
							FStream.Close();
						}

					}
					else if (!((StreamEntry.Parent == FStorage.RootEntry) && (StreamEntry.Name == "Current User") &&
						    FStorage.RootEntry.StreamExists("PowerPoint Document")))
					{
						TElCompoundFileVirtualStream FStream = StreamEntry.Stream;
						try
						{
							FStream.Position = 0;
							HashFunc.UpdateStream(FStream, 0);
						}
						finally
						{
							FStream.Close();
						}

					}
				}

				for (int i = 0; i < StorageEntries.Count; i++)
				{
					// Reusing the parameter is harmless here, because the CLSID and the child
					// lists were read from it before this loop.
					StorageEntry = StorageEntries[i] as TElCompoundFileStorageEntry;
					Buffer = Encoding.Unicode.GetBytes(StorageEntry.Name);
					HashFunc.Update(Buffer, 0, ArrayLength(Buffer));
					// The name is hashed before recursing. The recursive call then begins with the
					// child's CLSID.
					GenerateSignatureHash(StorageEntry, HashFunc);
				}
			}
			finally
			{
				object Obj = StreamEntries;
				SBUtils.__Global.FreeAndNil(ref Obj);
				Obj = StorageEntries;
				SBUtils.__Global.FreeAndNil(ref Obj);
				SBUtils.__Global.ReleaseArray(ref Buffer);
			}
		}

		/// <summary>
		/// Repeats Sign's two-stage digest, D2 = H(H(tree) followed by the 8-byte FSignTime), and
		/// checks FSignature against D2 with Cert's public key. A missing key maps to
		/// NoCertificate, and any other failure maps to InvalidSignature.
		/// </summary>
		protected internal TSBOfficeBinarySignatureValidationStatus InternalValidate(TElX509Certificate Cert)
		{
			TElHashFunction HashFunc = new TElHashFunction(28930, null, FCryptoProviderManager, null);
			TElRSAPublicKeyCrypto RSACrypto = new TElRSAPublicKeyCrypto(2, FCryptoProviderManager, null);
			byte[] DigestBuf = null;
			byte[] FileTimeBuf = null;
			try
			{
				GenerateSignatureHash(FStorage.RootEntry, HashFunc);
				DigestBuf = HashFunc.Finish();
				// Reset starts the second pass, so that pass hashes only the first digest and the
				// time bytes.
				HashFunc.Reset();
				HashFunc.Update(DigestBuf, 0, ArrayLength(DigestBuf));
				SBUtils.__Global.SetLength(ref FileTimeBuf, 8);
				SBOfficeBinaryCore.__Global.Int64ToBuffer(ref FileTimeBuf, 0, FSignTime);
				HashFunc.Update(FileTimeBuf, 0, ArrayLength(FileTimeBuf));
				DigestBuf = HashFunc.Finish();

				RSACrypto.KeyMaterial = Cert.KeyMaterial;

				// These settings must match the ones Sign uses, or the same signature will not
				// verify.
				RSACrypto.InputEncoding = TSBPublicKeyCryptoEncoding.pkeBinary;
				RSACrypto.OutputEncoding = TSBPublicKeyCryptoEncoding.pkeBinary;
				RSACrypto.InputIsHash = true;
				RSACrypto.HashAlgorithm = 28930;
				RSACrypto.UseAlgorithmPrefix = true;
				RSACrypto.CryptoType = TSBRSAPublicKeyCryptoType.rsapktPKCS1;
				TSBPublicKeyVerificationResult verificationResult = RSACrypto.VerifyDetached(DigestBuf, 0,
					ArrayLength(DigestBuf), FSignature, 0, ArrayLength(FSignature));
				if (verificationResult == TSBPublicKeyVerificationResult.pkvrSuccess)
					return TSBOfficeBinarySignatureValidationStatus.Valid;
				else if (verificationResult == TSBPublicKeyVerificationResult.pkvrKeyNotFound)
					return TSBOfficeBinarySignatureValidationStatus.NoCertificate;
				else
					return TSBOfficeBinarySignatureValidationStatus.InvalidSignature;
			}
			finally
			{
				object Obj = RSACrypto;
				SBUtils.__Global.FreeAndNil(ref Obj);
				Obj = HashFunc;
				SBUtils.__Global.FreeAndNil(ref Obj);
				SBUtils.__Global.ReleaseArray(ref FileTimeBuf);
				SBUtils.__Global.ReleaseArray(ref DigestBuf);
			}
		}

		protected internal override bool IsSignatureTypeSupported(string SigType, TSBOfficeDocumentFormat DocumentFormat)
		{
			// Accepts only the binary format with exactly this signature type string.
			return ((DocumentFormat == TSBOfficeDocumentFormat.Binary) && (SigType == "urn:schemas-mivazo-com:signatures"));
		}

		protected internal override TElOfficeCustomSecurityHandler NewInstance()
		{
			return new TElOfficeBinaryCryptoAPISignatureHandler();
		}

		public TElOfficeBinaryCryptoAPISignatureHandler(TSBComponentBase Owner) : base(Owner)
		{
			// Both times start at the converted OLE date 0, and the empty FSignature lets the
			// first Sign run.
			FExpireTime = SBDateUtils.__Global.DateTimeFromOADate(0).ToFileTimeUtc();
			FSignTime = FExpireTime;
			FCertificate = null;
			FSignerCertificate = null;
			SBUtils.__Global.SetLength(ref FSignature, 0);

			FAsyncMode = false;
			FAsyncState = null;
			FAsyncPars = null;
			FAsyncData = SBUtils.__Global.EmptyArray();
		}

		public TElOfficeBinaryCryptoAPISignatureHandler() : this(null)
		{
		}

		public override void Destroy()
		{
			// Reset frees the owned certificate before the base class tears down.
			Reset();
			SBUtils.__Global.ReleaseArray(ref FSignature);
			base.Destroy();
		}

		public override string GetName()
		{
			string result = "Binary CryptoAPI Digital Signature";
			return result;
		}

		/// <summary>
		/// Restores the constructor defaults and frees the owned certificate. CertStorage and
		/// SignerCertificate keep their values.
		/// </summary>
		public override void Reset()
		{
			base.Reset();
			object OldCertificate = FCertificate;
			SBUtils.__Global.FreeAndNil(ref OldCertificate);
			FCertificate = null;
			FExpireTime = SBDateUtils.__Global.DateTimeFromOADate(0).ToFileTimeUtc();
			FSignTime = FExpireTime;
			SBUtils.__Global.SetLength(ref FSignature, 0);
			FAsyncMode = false;
			FAsyncState = null;
			FAsyncPars = null;
			FAsyncData = SBUtils.__Global.EmptyArray();
		}

		public void Sign()
		{
			byte[] HashBuffer = null;
			byte[] Buffer = null;
			byte[] SigBuffer = null;
			try
			{
				// An existing signature makes Sign a silent no-op. This check comes before every
				// precondition. After an async Sign, FSignature is empty but IsCalculated is true,
				// so a second call throws instead.
				if (ArrayLength(FSignature) != 0)
					return;
				if (FStorage == null)
					throw new EElOfficeSecurityError(733205, "The signature handler is not attached to a document");
				if (IsCalculated)
					throw new EElOfficeSecurityError(733473, "Cannot sign (signature already calculated)");
				// Only three public key algorithm ids are accepted, and a certificate with any
				// other id is reported as missing.
				if (!SBUtils.__Global.IsAlive(FCertificate) || (FCertificate.PublicKeyAlgorithm != 0
					&& FCertificate.PublicKeyAlgorithm != 12
					&& FCertificate.PublicKeyAlgorithm != 11))
					throw new EElOfficeSecurityError(733471, "No certificate");

				if (FStorage.RootEntry.StreamExists("\tDRMContent"))
					throw new EElOfficeSecurityError(733474, "Cannot sign protected document");

				if (SBOffice.__Global.IsSharedWorkbook(FStorage))
					throw new EElOfficeSecurityError(733208, "Cannot sign shared workbook");

				// The sign time must be settled before hashing because its eight bytes are part of
				// the signed digest. The setter succeeds here because IsCalculated was checked
				// above.
				if (SBDateUtils.__Global.DateTimeEquals(SignTime, SBDateUtils.__Global.EmptyDateTime()))
					SignTime = SBDateUtils.__Global.UTCNow();

				TElHashFunction HashFunc = new TElHashFunction(28930, null, FCryptoProviderManager, null);
				try
				{
					GenerateSignatureHash(FStorage.RootEntry, HashFunc);
					HashBuffer = HashFunc.Finish();
					HashFunc.Reset();
					HashFunc.Update(HashBuffer, 0, ArrayLength(HashBuffer));
					SBUtils.__Global.SetLength(ref Buffer, 8);
					SBOfficeBinaryCore.__Global.Int64ToBuffer(ref Buffer, 0, FSignTime);
					HashFunc.Update(Buffer, 0, ArrayLength(Buffer));
					HashBuffer = HashFunc.Finish();
				}
				finally
				{
					object Obj = HashFunc;
					SBUtils.__Global.FreeAndNil(ref Obj);
				}

				// In async mode no local signature is made: FSignature stays empty while
				// FCalculated is still set, and CompleteAsyncSign supplies the bytes later.
				if (FAsyncMode)
				{
					string Tn = null;
					FAsyncState = SBDCDef.__Global.DefaultDCRequestFactory().CreatePKCS1SignRequest("MainOperation", HashBuffer,
						28930, false, FAsyncData, FAsyncPars, ref Tn);
					FSignature = SBUtils.__Global.EmptyArray();
				}
				else
				{
					TElRSAPublicKeyCrypto RSACrypto = new TElRSAPublicKeyCrypto(SBConstants.__Global.SB_OID_RSAENCRYPTION, FCryptoProviderManager, null);
					try
					{
						RSACrypto.KeyMaterial = FCertificate.KeyMaterial;

						RSACrypto.InputEncoding = TSBPublicKeyCryptoEncoding.pkeBinary;
						RSACrypto.OutputEncoding = TSBPublicKeyCryptoEncoding.pkeBinary;
						RSACrypto.InputIsHash = true;
						RSACrypto.HashAlgorithm = 28930;
						RSACrypto.UseAlgorithmPrefix = true;
						RSACrypto.CryptoType = TSBRSAPublicKeyCryptoType.rsapktPKCS1;

						int SigSize = 0;
						// The first call uses SigSize 0 to learn the needed size. The buffer is
						// then resized, and the second call writes the signature.
						RSACrypto.SignDetached(HashBuffer, 0, ArrayLength(HashBuffer), ref SigBuffer, 0, ref SigSize);
						SBUtils.__Global.SetLength(ref SigBuffer, SigSize);

						RSACrypto.SignDetached(HashBuffer, 0, ArrayLength(HashBuffer), ref SigBuffer, 0, ref SigSize);
						SBUtils.__Global.SetLength(ref SigBuffer, SigSize);

						FSignature = SigBuffer;
					}
					finally
					{
						object Obj = RSACrypto;
						SBUtils.__Global.FreeAndNil(ref Obj);
					}
				}
				FCalculated = true;
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref HashBuffer);
				SBUtils.__Global.ReleaseArray(ref SigBuffer);
				SBUtils.__Global.ReleaseArray(ref Buffer);
			}
		}

		/// <summary>
		/// The preconditions run before the old certificate is freed, so a rejected call leaves it
		/// in place. A failure inside Sign happens after the replacement.
		/// </summary>
		public void Sign(TElX509Certificate Cert)
		{
			if (ArrayLength(FSignature) != 0)
				return;
			if (FStorage == null)
				throw new EElOfficeSecurityError(733205, "The signature handler is not attached to a document");
			if (IsCalculated)
				throw new EElOfficeSecurityError(733473, "Cannot sign (signature already calculated)");

			object OldCertificate = FCertificate;
			SBUtils.__Global.FreeAndNil(ref OldCertificate);
			FCertificate = new TElX509Certificate(null);
			Cert.Clone(FCertificate, true);

			Sign();
		}

		/// <summary>
		/// An unsigned handler throws. An empty signature, such as an async sign that was never
		/// completed, gives InvalidSignature. A missing certificate gives NoCertificate. Any result
		/// other than InvalidSignature from a candidate, including NoCertificate, ends the search
		/// and records that candidate as the signer. If every candidate fails, the final
		/// InvalidSignature is returned and FSignerCertificate keeps its previous value.
		/// </summary>
		public TSBOfficeBinarySignatureValidationStatus Validate()
		{
			SBUtils.__Global.CheckLicenseKey();

			if (SBUtils.__Global.SwSLicenseKeySet() && !SBUtils.__Global.SwSPackageIncluded(21))
		        throw new EElLicenseError("Your SecureBlackbox license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use.");

			if (FStorage == null)
				throw new EElOfficeSecurityError(733205, "The signature handler is not attached to a document");
			if (!IsCalculated)
				throw new EElOfficeSecurityError(733475, "Cannot validate (signature is not calculated)");

			if (ArrayLength(FSignature) == 0)
				return TSBOfficeBinarySignatureValidationStatus.InvalidSignature;

			if (!SBUtils.__Global.IsAlive(FCertificate))
				return TSBOfficeBinarySignatureValidationStatus.NoCertificate;

			TSBOfficeBinarySignatureValidationStatus result = InternalValidate(FCertificate);
			if (result != TSBOfficeBinarySignatureValidationStatus.InvalidSignature)
			{
				FSignerCertificate = FCertificate;
				return result;
			}

			if (SBUtils.__Global.IsAlive(FCertStorage))
			{
				for (int i = 0; i < FCertStorage.Count; i++)
				{
					// Skips the handler's own certificate only when it is the same instance, not
					// when it is an equal copy.
					if (FCertStorage[i] != FCertificate)
					{
						result = InternalValidate(FCertStorage[i]);
						if (result != TSBOfficeBinarySignatureValidationStatus.InvalidSignature)
						{
							FSignerCertificate = FCertStorage[i];
							return result;
						}
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Returns the request state that Sign built, or null if Sign returned early because a
		/// signature already existed. The other overloads differ only in passing Pars, a
		/// certificate and additional data; omitted values become null and an empty array.
		/// </summary>
		public TElDCAsyncState InitiateAsyncSign()
		{
			BeginAsyncOperation(null, SBUtils.__Global.EmptyArray());
			TElDCAsyncState result;
			try
			{
				Sign();
			}
			finally
			{
				result = EndAsyncOperation();
			}
			return result;
		}

		/// <summary>
		/// Replaces the certificate through Sign(Cert) before hashing.
		/// </summary>
		public TElDCAsyncState InitiateAsyncSign(TElX509Certificate Certificate)
		{
			BeginAsyncOperation(null, SBUtils.__Global.EmptyArray());
			TElDCAsyncState result;
			try
			{
				Sign(Certificate);
			}
			finally
			{
				result = EndAsyncOperation();
			}
			return result;
		}

		/// <summary>
		/// Pars goes into the signing request that Sign creates.
		/// </summary>
		public TElDCAsyncState InitiateAsyncSign(TElDCParameters Pars)
		{
			BeginAsyncOperation(Pars, SBUtils.__Global.EmptyArray());
			TElDCAsyncState result;
			try
			{
				Sign();
			}
			finally
			{
				result = EndAsyncOperation();
			}
			return result;
		}

		public TElDCAsyncState InitiateAsyncSign(TElDCParameters Pars, TElX509Certificate Certificate)
		{
			BeginAsyncOperation(Pars, SBUtils.__Global.EmptyArray());
			TElDCAsyncState result;
			try
			{
				Sign(Certificate);
			}
			finally
			{
				result = EndAsyncOperation();
			}
			return result;
		}

		/// <summary>
		/// AdditionalData goes into the signing request that Sign creates.
		/// </summary>
		public TElDCAsyncState InitiateAsyncSign(byte[] AdditionalData)
		{
			BeginAsyncOperation(null, AdditionalData);
			TElDCAsyncState result;
			try
			{
				Sign();
			}
			finally
			{
				result = EndAsyncOperation();
			}
			return result;
		}

		public TElDCAsyncState InitiateAsyncSign(TElX509Certificate Certificate, byte[] AdditionalData)
		{
			BeginAsyncOperation(null, AdditionalData);
			TElDCAsyncState result;
			try
			{
				Sign(Certificate);
			}
			finally
			{
				result = EndAsyncOperation();
			}
			return result;
		}

		public TElDCAsyncState InitiateAsyncSign(TElDCParameters Pars, byte[] AdditionalData)
		{
			BeginAsyncOperation(Pars, AdditionalData);
			TElDCAsyncState result;
			try
			{
				Sign();
			}
			finally
			{
				result = EndAsyncOperation();
			}
			return result;
		}

		/// <summary>
		/// Combines the certificate replacement with both request inputs.
		/// </summary>
		public TElDCAsyncState InitiateAsyncSign(TElDCParameters Pars, TElX509Certificate Certificate, byte[] AdditionalData)
		{
			BeginAsyncOperation(Pars, AdditionalData);
			TElDCAsyncState result;
			try
			{
				Sign(Certificate);
			}
			finally
			{
				result = EndAsyncOperation();
			}
			return result;
		}

		/// <summary>
		/// Takes the first operation response message found in State and stores its result as the
		/// signature without checking it, so call Validate afterwards to verify it.
		/// </summary>
		public override void CompleteAsyncSign(TElDCAsyncState State)
		{
			TElDCBaseMessage Message = State.FindMessageByType(TElDCOperationResponseMessage.MetaClass.Instance);
			if (Message == null)
				throw new EElOfficeSecurityError(733512, "Bad asynchronous operation state");

			FSignature = (Message as TElDCOperationResponseMessage).OperationResult;
		}

		/// <summary>
		/// Converted through UTC FILETIME ticks. The value is not part of the signed digest.
		/// </summary>
		public DateTime ExpireTime
		{
			get
			{
				return GetExpireTime();
			}

			set
			{
				SetExpireTime(value);
			}
		}

		public DateTime SignTime
		{
			get
			{
				return GetSignTime();
			}

			set
			{
				SetSignTime(value);
			}
		}

		public TElX509Certificate Certificate
		{
			get
			{
				return FCertificate;
			}

			set
			{
				SetCertificate(value);
			}
		}

		/// <summary>
		/// Returns the base class's storage. This class has no setter for it.
		/// </summary>
		public TElCustomCertStorage IntermediateCertificatesStorage
		{
			get
			{
				return FIntermediateCertificatesStorage;
			}
		}

		/// <summary>
		/// Null until Validate finds a certificate that does not give InvalidSignature.
		/// </summary>
		public TElX509Certificate SignerCertificate
		{
			get
			{
				return FSignerCertificate;
			}
		}

		/// <summary>
		/// Not owned, so Reset and Destroy leave it alone. Only Validate reads it, as a fallback
		/// list of signer candidates.
		/// </summary>
		public TElCustomCertStorage CertStorage
		{
			get
			{
				return FCertStorage;
			}

			set
			{
				FCertStorage = value;
			}
		}

		/// <summary>
		/// Class-reference factory that lets the framework create this handler type. GetMetaClass
		/// returns the single Instance.
		/// </summary>
		public class MetaClass : TElOfficeBinaryCustomSignatureHandler.MetaClass
		{
			protected internal MetaClass() : base()
			{
			}

			public override Type ActualType()
			{
				return typeof(TElOfficeBinaryCryptoAPISignatureHandler);
			}

			public override Object @new(TSBComponentBase Owner)
			{
				return new TElOfficeBinaryCryptoAPISignatureHandler(Owner);
			}

			public override Object @new()
			{
				return new TElOfficeBinaryCryptoAPISignatureHandler();
			}

			public static readonly MetaClass Instance = new MetaClass();
		}

		public override TElOfficeCustomSecurityHandler.MetaClass GetMetaClass()
		{
			return TElOfficeBinaryCryptoAPISignatureHandler.MetaClass.Instance;
		}
	}
}
