using System;
using System.IO;
using SBUtils;
using SBBaseClasses;
using SBBufferUtils;
using SBRDN;
using SBStrUtils;
using SBAlgorithmIdentifier;
using SBCryptoProv;
using SBX509Ext;
using SBDSA;
using SBEncoding;
using SBRSA;
using SBPublicKeyCrypto;
using SBPEM;

namespace SBX509
{
	/// <summary>
	/// Represents an instance of an X.509 certificate.
	/// </summary>
	public partial class TElX509Certificate : SBBaseClasses.TSBControlBase
	{
		/// <summary>
		/// Destroys the instance of the component.
		/// </summary>
		public override void Destroy()
		{
			// ClearData runs first, while the owned objects freed below still exist.
			ClearData();
			object tempObj = FCACert;
			SBUtils.__Global.FreeAndNil(ref tempObj);
			FCACert = (TElX509Certificate)tempObj;
			tempObj = FtbsCertificate;
			SBUtils.__Global.FreeAndNil(ref tempObj);
			FtbsCertificate = (TElTBSCertificate)tempObj;
			SBUtils.__Global.ReleaseArray(ref FPData);
			tempObj = FCertificateExtensions;
			SBUtils.__Global.FreeAndNil(ref tempObj);
			FCertificateExtensions = (SBX509Ext.TElCertificateExtensions)tempObj;
			tempObj = FIssuerRDN;
			SBUtils.__Global.FreeAndNil(ref tempObj);
			FIssuerRDN = (SBRDN.TElRelativeDistinguishedName)tempObj;
			tempObj = FSubjectRDN;
			SBUtils.__Global.FreeAndNil(ref tempObj);
			FSubjectRDN = (SBRDN.TElRelativeDistinguishedName)tempObj;
			FIssuerName.Release();
			FSubjectName.Release();
			FNewSubject.Release();
			FNewIssuer.Release();
			// Only this field is checked before being freed; the others are passed to FreeAndNil
			// as they are.
			if (SBUtils.__Global.IsAlive(FSignatureAlgorithm))
			{
				tempObj = FSignatureAlgorithm;
				SBUtils.__Global.FreeAndNil(ref tempObj);
				FSignatureAlgorithm = (SBAlgorithmIdentifier.TElAlgorithmIdentifier)tempObj;
			}
			// These references are only set to null here, not freed.
			FCryptoProvider = null;
			FSigningKey = null;
			FKeyMaterial = null;
			FCertStorage = null;
			FChain = null;
			FCryptoProviderManager = null;
			SBUtils.__Global.ReleaseArray(ref FPublicKeyBlob);
			// The base class is destroyed last, after all fields of this class are released.
			base.Destroy();
		}

		/// <summary>
		/// Detects the certificate file's format.
		/// </summary>
		/// <param name="FileName">
		/// The name of the file.
		/// </param>
		/// <returns>
		/// Returns the detected file format.
		/// </returns>
		public static int DetectCertFileFormat(string FileName)
		{
			return SBX509.TElX509Certificate.DetectCertFileFormatByPath(SBX509.TElX509Certificate.MetaClass.Instance, FileName);
		}

		/// <summary>
		/// Detects the certificate file's format.
		/// </summary>
		/// <param name="Stream">
		/// The stream containing the certificate.
		/// </param>
		/// <returns>
		/// Returns the detected file format.
		/// </returns>
		public static int DetectCertFileFormat(System.IO.Stream Stream)
		{
			return SBX509.TElX509Certificate.DetectCertStreamFormat(SBX509.TElX509Certificate.MetaClass.Instance, Stream);
		}

		/// <summary>
		/// Detects the certificate file's format.
		/// </summary>
		/// <param name="Buffer">
		/// The buffer containing the certificate data.
		/// </param>
		/// <param name="Index">
		/// Specifies the start index of the data within <c>Buffer</c>.
		/// </param>
		/// <param name="Size">
		/// Specifies the number of bytes to be used from <c>Buffer</c>, starting with <c>Index</c>.
		/// </param>
		/// <returns>
		/// Returns the detected file format.
		/// </returns>
		public static int DetectCertFileFormat(byte[] Buffer, int Index, int Size)
		{
			return SBX509.TElX509Certificate.DetectCertBufferFormat(SBX509.TElX509Certificate.MetaClass.Instance, Buffer, Index, Size);
		}

		/// <summary>
		/// Detects the key file's format.
		/// </summary>
		/// <param name="Stream">
		/// The stream containing the key.
		/// </param>
		/// <param name="Password">
		/// The password to be used in case of encrypted key file.
		/// </param>
		/// <returns>
		/// Returns the detected key format.
		/// </returns>
		public static int DetectKeyFileFormat(System.IO.Stream Stream, string Password)
		{
			return SBX509.TElX509Certificate.DetectKeyStreamFormat(SBX509.TElX509Certificate.MetaClass.Instance, Stream, Password);
		}

		/// <summary>
		/// Detects the key file's format.
		/// </summary>
		/// <param name="FileName">
		/// The name of the file containg the key.
		/// </param>
		/// <param name="Password">
		/// The password to be used in case of encrypted key file.
		/// </param>
		/// <returns>
		/// Returns the detected key format.
		/// </returns>
		public static int DetectKeyFileFormat(string FileName, string Password)
		{
			return SBX509.TElX509Certificate.DetectKeyFileFormatByPath(SBX509.TElX509Certificate.MetaClass.Instance, FileName, Password);
		}

		/// <summary>
		/// Detects the key file's format.
		/// </summary>
		/// <param name="Buffer">
		/// The buffer containing the key data.
		/// </param>
		/// <param name="Index">
		/// Specifies the start index of the data within <c>Buffer</c>.
		/// </param>
		/// <param name="Size">
		/// Specifies the number of bytes to be used from <c>Buffer</c>, starting with <c>Index</c>.
		/// </param>
		/// <param name="Password">
		/// The password to be used in case of encrypted key file.
		/// </param>
		/// <returns>
		/// Returns the detected key format.
		/// </returns>
		public static int DetectKeyFileFormat(byte[] Buffer, int Index, int Size, string Password)
		{
			return SBX509.TElX509Certificate.DetectKeyBufferFormat(SBX509.TElX509Certificate.MetaClass.Instance, Buffer, Index, Size, Password);
		}

		/// <summary>
		/// Compares this certificate with another one.
		/// </summary>
		/// <param name="Other">
		/// The other certificate.
		/// </param>
		/// <returns>
		/// Returns TRUE if the certificates are equal, and FALSE otherwise.
		/// </returns>
		public bool Equals(SBX509.TElX509Certificate Other)
		{
			SBX509.TElX509Certificate self = this;
			byte[] ownBinary = self.CertificateBinary;
			byte[] otherBinary = Other.CertificateBinary;
			// Other must not be null, because its CertificateBinary is read directly. The cheaper
			// checks come first: binary lengths (a null binary counts as 0), serial number and
			// validity dates, then the SHA-1 hashes and both names. The first mismatch stops the
			// chain.
			var isEqual = ((ownBinary == null) ? (0) : ownBinary.Length) == ((otherBinary == null) ? (0) : otherBinary.Length) && SBBufferUtils.__Global.CompareContent(self.SerialNumber, Other.SerialNumber) && self.ValidFrom == Other.ValidFrom && self.ValidTo == Other.ValidTo && SBBufferUtils.__Global.CompareMD160(self.GetHashSHA1(), Other.GetHashSHA1()) && SBRDN.__Global.CompareRDN(self.IssuerRDN, Other.IssuerRDN) && SBRDN.__Global.CompareRDN(self.SubjectRDN, Other.SubjectRDN);
			return isEqual;
		}

		/// <summary>
		/// Compares the encoded data of this certificate with that of another one.
		/// </summary>
		/// <param name="Other">
		/// The other certificate.
		/// </param>
		/// <returns>
		/// Returns TRUE if the certificates are identical, or FALSE otherwise.
		/// </returns>
		public bool SameCertificate(SBX509.TElX509Certificate Other)
		{
			bool isSame;
			// A null or no longer alive Other is never the same certificate.
			if (!SBUtils.__Global.IsAlive(Other))
			{
				isSame = false;
			}
			else
			{
				// The byte comparison runs only once both certificate sizes are equal.
				isSame = FCertificateSize == Other.FCertificateSize && SBBufferUtils.__Global.CompareMem(FPData, 0, Other.FPData, 0, FCertificateSize);
			}
			return isSame;
		}

		/// <summary>
		/// Creates a copy of the certificate.
		/// </summary>
		/// <param name="Dest">
		/// The destination certificate instance that will receive the copy.
		/// </param>
		/// <param name="CopyPrivateKey">
		/// Set this to True to copy the private key, if any, along with the certificate.
		/// </param>
		public void Clone(SBX509.TElX509Certificate Dest, bool CopyPrivateKey = true)
		{
			SBX509.TElX509Certificate self = this;
			// A certificate with no loaded data leaves Dest untouched, including its key material.
			if (FAllSize == 0)
			{
				return;
			}
			if (SBUtils.__Global.IsAlive(Dest))
			{
				Dest.LoadFromBuffer(FPData);
				Dest.StorageName = self.StorageName;
				// Dest receives the same chain reference, not a copy of the chain.
				Dest.FChain = FChain;
				Dest.FFriendlyName = FFriendlyName;
				Dest.FGroup = FGroup;
				Dest.FSource = FSource;
				Dest.FOutputStoreFormat = FOutputStoreFormat;
				// Dest's existing key material is freed first, so when this certificate has none,
				// Dest ends up without key material.
				if (SBUtils.__Global.IsAlive(Dest.FKeyMaterial))
				{
					object tempObj = Dest.FKeyMaterial;
					SBUtils.__Global.FreeAndNil(ref tempObj);
					Dest.FKeyMaterial = (SBPublicKeyCrypto.TElPublicKeyMaterial)tempObj;
				}
				if (SBUtils.__Global.IsAlive(FKeyMaterial))
				{

					Dest.FKeyMaterial = FKeyMaterial.Clone() as SBPublicKeyCrypto.TElPublicKeyMaterial;
					// Without the private key, the clone keeps only the public part and BelongsTo
					// is reset to 0.
					if (!CopyPrivateKey)
					{
						Dest.FKeyMaterial.ClearSecret();
						Dest.BelongsTo = 0;
					}
					else
					{
						Dest.BelongsTo = self.BelongsTo;
					}
				}
			}
		}

		/// <summary>
		/// Creates a copy of the certificate.
		/// </summary>
		/// <param name="Dest">
		/// The destination certificate instance that will receive the copy.
		/// </param>
		/// <param name="CryptoProvider">
		/// The crypto provider that will be used for all non-core cryptographic operations with the destination
		/// certificate instance.
		/// </param>
		public void Clone(SBX509.TElX509Certificate Dest, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
		{
			SBX509.TElX509Certificate self = this;
			if (FAllSize == 0)
			{
				return;
			}
			if (SBUtils.__Global.IsAlive(Dest))
			{
				// CryptoProvider is assigned before LoadFromBuffer, so the load already runs with
				// the destination's provider. This overload copies neither the chain nor any key
				// material.
				Dest.CryptoProvider = CryptoProvider;
				Dest.LoadFromBuffer(FPData);
				Dest.StorageName = self.StorageName;
				Dest.FFriendlyName = FFriendlyName;
				Dest.FGroup = FGroup;
				Dest.FSource = FSource;
				Dest.FOutputStoreFormat = FOutputStoreFormat;
			}
		}

		/// <summary>
		/// Creates a copy of the certificate.
		/// </summary>
		/// <param name="Dest">
		/// The destination certificate instance that will receive the copy.
		/// </param>
		/// <param name="CopyPrivateKey">
		/// Set this to True to copy the private key, if any, along with the certificate.
		/// </param>
		/// <param name="CryptoProvider">
		/// The crypto provider that will be used for all non-core cryptographic operations with the destination
		/// certificate instance.
		/// </param>
		public void Clone(SBX509.TElX509Certificate Dest, bool CopyPrivateKey, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
		{
			SBX509.TElX509Certificate self = this;
			if (FAllSize == 0)
			{
				return;
			}
			if (SBUtils.__Global.IsAlive(Dest))
			{
				// CryptoProvider is assigned before loading, as in the overload above.
				Dest.CryptoProvider = CryptoProvider;
				Dest.LoadFromBuffer(FPData);
				Dest.StorageName = self.StorageName;
				Dest.FChain = FChain;
				Dest.FFriendlyName = FFriendlyName;
				Dest.FGroup = FGroup;
				Dest.FSource = FSource;
				Dest.FOutputStoreFormat = FOutputStoreFormat;
				object tempObj;
				// The key is transferred by saving it to memory and loading it back into Dest.
				// This happens only when key material and a private key exist and CopyPrivateKey
				// is set.
				if (SBUtils.__Global.IsAlive(FKeyMaterial) && CopyPrivateKey && self.PrivateKeyExists)
				{
					tempObj = new System.IO.MemoryStream();
					System.IO.MemoryStream keyStream = (System.IO.MemoryStream)tempObj;
					try
					{
						self.SaveKeyToStream(keyStream);
						// Rewinding is required because saving leaves the position at the end of
						// the stream, and the load would read nothing.
						keyStream.Position = 0L;
						Dest.LoadKeyFromStream(keyStream, 0);
					}
					finally
					{
						// The stream is freed even if saving or loading throws.
						tempObj = keyStream;
						SBUtils.__Global.FreeAndNil(ref tempObj);
						keyStream = (System.IO.MemoryStream)tempObj;
					}
				}
			}
		}

		/// <summary>
		/// Invalidates the certificate by clearing its data.
		/// </summary>
		public void Invalidate()
		{
			ClearData();
		}

		/// <summary>
		/// Tests whether the provided key corresponds to the public key contained within the certificate.
		/// </summary>
		/// <param name="KeyBuffer">
		/// The buffer containing the private key.
		/// </param>
		public bool KeyCorresponds(byte[] KeyBuffer)
		{
			SBX509.TElX509Certificate self = this;
			byte[] certBuf0 = null, certBuf1 = null, certBuf2 = null, certBuf3 = null, keyBuf0 = null, keyBuf1 = null, keyBuf2 = null, keyBuf3 = null, keyBuf4 = null;
			int certLen0, certLen1, certLen2, certLen3, keyLen0, keyLen1, keyLen2, keyLen3, keyLen4;
			SBPublicKeyCrypto.TElECKeyMaterial ecKey;
			SBPublicKeyCrypto.TElEdDSAKeyMaterial edKey;
			SBPublicKeyCrypto.TElMLDSAKeyMaterial mldsaKey;
			SBPublicKeyCrypto.TElMLKEMKeyMaterial mlkemKey;
			bool result;
			try
			{
				result = false;
				if (self.PublicKeyAlgorithm == 0 || 
					self.PublicKeyAlgorithm == 11 || 
					self.PublicKeyAlgorithm == 12)
				{
					certLen0 = 0;
					certLen1 = 0;
					SBUtils.__Global.SetLength(ref certBuf0, certLen0);
					SBUtils.__Global.SetLength(ref certBuf1, certLen1);
					// GetRSAParams is called twice. This first call gets empty buffers, so it only
					// reports the needed lengths in certLen0 and certLen1. The buffers are resized
					// to those lengths, and the second call fills them.
					self.GetRSAParams(ref certBuf0, ref certLen0, ref certBuf1, ref certLen1);
					SBUtils.__Global.SetLength(ref certBuf0, certLen0);
					SBUtils.__Global.SetLength(ref certBuf1, certLen1);
					self.GetRSAParams(ref certBuf0, ref certLen0, ref certBuf1, ref certLen1);
					SBUtils.__Global.SetLength(ref certBuf0, certLen0);
					SBUtils.__Global.SetLength(ref certBuf1, certLen1);
					keyLen0 = 0;
					keyLen1 = 0;
					keyLen2 = 0;
					SBUtils.__Global.SetLength(ref keyBuf0, keyLen0);
					SBUtils.__Global.SetLength(ref keyBuf1, keyLen1);
					SBUtils.__Global.SetLength(ref keyBuf2, keyLen2);
					// This uses the same two-pass pattern as the certificate side. The first
					// decode only sizes keyBuf0 to keyBuf2, and only the second decode's return
					// value decides whether any comparison happens.
					SBRSA.__Global.DecodePrivateKey(KeyBuffer, ref keyBuf0, ref keyLen0, ref keyBuf1, ref keyLen1, ref keyBuf2, ref keyLen2);
					SBUtils.__Global.SetLength(ref keyBuf0, keyLen0);
					SBUtils.__Global.SetLength(ref keyBuf1, keyLen1);
					SBUtils.__Global.SetLength(ref keyBuf2, keyLen2);
					if (SBRSA.__Global.DecodePrivateKey(KeyBuffer, ref keyBuf0, ref keyLen0, ref keyBuf1, ref keyLen1, ref keyBuf2, ref keyLen2))
					{
						SBUtils.__Global.SetLength(ref keyBuf0, keyLen0);
						SBUtils.__Global.SetLength(ref keyBuf1, keyLen1);
						// Only the first two decoded values take part, and they must match the two
						// values read from the certificate. A key that fails to decode leaves the
						// result false.
						result = SBX509.__Global.CompareInt32Mem(keyBuf0, certBuf0) && SBX509.__Global.CompareInt32Mem(certBuf1, keyBuf1);
					}
				}
				else if (self.PublicKeyAlgorithm == 4)
				{
					certLen0 = 0;
					certLen1 = 0;
					certLen2 = 0;
					certLen3 = 0;
					SBUtils.__Global.SetLength(ref certBuf0, certLen0);
					SBUtils.__Global.SetLength(ref certBuf1, certLen1);
					SBUtils.__Global.SetLength(ref certBuf2, certLen2);
					SBUtils.__Global.SetLength(ref certBuf3, certLen3);
					self.GetDSSParams(ref certBuf0, ref certLen0, ref certBuf1, ref certLen1, ref certBuf2, ref certLen2, ref certBuf3, ref certLen3);
					SBUtils.__Global.SetLength(ref certBuf0, certLen0);
					SBUtils.__Global.SetLength(ref certBuf1, certLen1);
					SBUtils.__Global.SetLength(ref certBuf2, certLen2);
					SBUtils.__Global.SetLength(ref certBuf3, certLen3);
					self.GetDSSParams(ref certBuf0, ref certLen0, ref certBuf1, ref certLen1, ref certBuf2, ref certLen2, ref certBuf3, ref certLen3);
					SBUtils.__Global.SetLength(ref certBuf0, certLen0);
					SBUtils.__Global.SetLength(ref certBuf1, certLen1);
					SBUtils.__Global.SetLength(ref certBuf2, certLen2);
					SBUtils.__Global.SetLength(ref certBuf3, certLen3);
					keyLen0 = 0;
					keyLen1 = 0;
					keyLen2 = 0;
					keyLen3 = 0;
					keyLen4 = 0;
					SBUtils.__Global.SetLength(ref keyBuf0, keyLen0);
					SBUtils.__Global.SetLength(ref keyBuf1, keyLen1);
					SBUtils.__Global.SetLength(ref keyBuf2, keyLen2);
					SBUtils.__Global.SetLength(ref keyBuf3, keyLen3);
					SBUtils.__Global.SetLength(ref keyBuf4, keyLen4);
					// The first decode learns the lengths of all five outputs. The buffers are
					// resized to them before the second decode fills them.
					SBDSA.__Global.DecodePrivateKey(KeyBuffer, keyBuf0, ref keyLen0, ref keyBuf1, ref keyLen1, ref keyBuf2, ref keyLen2, ref keyBuf3, ref keyLen3, ref keyBuf4, ref keyLen4);
					SBUtils.__Global.SetLength(ref keyBuf0, keyLen0);
					SBUtils.__Global.SetLength(ref keyBuf1, keyLen1);
					SBUtils.__Global.SetLength(ref keyBuf2, keyLen2);
					SBUtils.__Global.SetLength(ref keyBuf3, keyLen3);
					SBUtils.__Global.SetLength(ref keyBuf4, keyLen4);
					if (SBDSA.__Global.DecodePrivateKey(KeyBuffer, keyBuf0, ref keyLen0, ref keyBuf1, ref keyLen1, ref keyBuf2, ref keyLen2, ref keyBuf3, ref keyLen3, ref keyBuf4, ref keyLen4))
					{
						SBUtils.__Global.SetLength(ref keyBuf0, keyLen0);
						SBUtils.__Global.SetLength(ref keyBuf1, keyLen1);
						SBUtils.__Global.SetLength(ref keyBuf2, keyLen2);
						SBUtils.__Global.SetLength(ref keyBuf3, keyLen3);
						// The four certificate values are compared pairwise with the first four
						// key values, and all of them must match.
						result = SBX509.__Global.CompareInt32Mem(certBuf0, keyBuf0) && SBX509.__Global.CompareInt32Mem(certBuf1, keyBuf1) && SBX509.__Global.CompareInt32Mem(certBuf2, keyBuf2) && SBX509.__Global.CompareInt32Mem(certBuf3, keyBuf3);
					}
				}
				else if (self.PublicKeyAlgorithm == 21)
				{
					try
					{
						ecKey = new SBPublicKeyCrypto.TElECKeyMaterial();
						try
						{
							ecKey.Assign(self.KeyMaterial);
							// The temporary key starts as a copy of the certificate's key
							// material, so the given secret is checked against the same
							// parameters. A null KeyBuffer is passed as zero length.
							ecKey.LoadSecret(KeyBuffer, 0, (KeyBuffer == null) ? (0) : KeyBuffer.Length);
							result = ecKey.Equals(self.KeyMaterial, true);
						}
						finally
						{
							object tempObj = ecKey;
							SBUtils.__Global.FreeAndNil(ref tempObj);
							ecKey = (SBPublicKeyCrypto.TElECKeyMaterial)tempObj;
						}
					}
					catch (System.Exception ex)
					{
						// An exception from loading or comparing goes to DefaultExceptionHandler.
						// It is rethrown only when the handler returns true; otherwise the method
						// returns false. The temporary key material has already been freed by this
						// point.
						if (SBBaseClasses.__Global.DefaultExceptionHandler(ex, self.InternalObjectID))
						{
							throw;
						}
					}
				}
				else if (self.PublicKeyAlgorithm == 88 || 
					self.PublicKeyAlgorithm == 90 || 
					self.PublicKeyAlgorithm == 89 || 
					self.PublicKeyAlgorithm == 91)
				{
					try
					{
						edKey = new SBPublicKeyCrypto.TElEdDSAKeyMaterial();
						try
						{
							edKey.Assign(self.KeyMaterial);
							edKey.ClearSecret();
							edKey.LoadSecret(KeyBuffer, 0, (KeyBuffer == null) ? (0) : KeyBuffer.Length);
							result = edKey.Equals(self.KeyMaterial, true);
						}
						finally
						{
							object tempObj = edKey;
							SBUtils.__Global.FreeAndNil(ref tempObj);
							edKey = (SBPublicKeyCrypto.TElEdDSAKeyMaterial)tempObj;
						}
					}
					catch (System.Exception ex)
					{
						if (SBBaseClasses.__Global.DefaultExceptionHandler(ex, self.InternalObjectID))
						{
							throw;
						}
					}
				}
				else if (SBX509.__Global.IsMLDSAPublicKeyAlgorithm(self.PublicKeyAlgorithm))
				{
					try
					{
						mldsaKey = new SBPublicKeyCrypto.TElMLDSAKeyMaterial();
						try
						{
							mldsaKey.Assign(self.KeyMaterial);
							mldsaKey.ClearSecret();
							mldsaKey.LoadSecret(KeyBuffer, 0, (KeyBuffer == null) ? (0) : KeyBuffer.Length);
							result = mldsaKey.Equals(self.KeyMaterial, true);
						}
						finally
						{
							object tempObj = mldsaKey;
							SBUtils.__Global.FreeAndNil(ref tempObj);
							mldsaKey = (SBPublicKeyCrypto.TElMLDSAKeyMaterial)tempObj;
						}
					}
					catch (System.Exception ex)
					{
						if (SBBaseClasses.__Global.DefaultExceptionHandler(ex, self.InternalObjectID))
						{
							throw;
						}
					}
				}
				else if (SBX509.__Global.IsMLKEMPublicKeyAlgorithm(self.PublicKeyAlgorithm))
				{
					try
					{
						mlkemKey = new SBPublicKeyCrypto.TElMLKEMKeyMaterial();
						try
						{
							mlkemKey.Assign(self.KeyMaterial);
							mlkemKey.ClearSecret();
							mlkemKey.LoadSecret(KeyBuffer, 0, (KeyBuffer == null) ? (0) : KeyBuffer.Length);
							result = mlkemKey.Equals(self.KeyMaterial, true);
						}
						finally
						{
							object tempObj = mlkemKey;
							SBUtils.__Global.FreeAndNil(ref tempObj);
							mlkemKey = (SBPublicKeyCrypto.TElMLKEMKeyMaterial)tempObj;
						}
					}
					catch (System.Exception ex)
					{
						if (SBBaseClasses.__Global.DefaultExceptionHandler(ex, self.InternalObjectID))
						{
							throw;
						}
					}
				}
				else if (self.PublicKeyAlgorithm == 23)
				{
					// For this id and the next, the result is true without KeyBuffer being
					// examined. Any id not handled by these branches leaves the result false.
					result = true;
				}
				else if (self.PublicKeyAlgorithm == 24)
				{
					result = true;
				}
			}
			finally
			{
				// This runs on every exit, including exceptions rethrown by the handlers above.
				SBUtils.__Global.ReleaseArrays(ref certBuf0, ref certBuf1, ref certBuf2, ref certBuf3, ref keyBuf0, ref keyBuf1, ref keyBuf2, ref keyBuf3, ref keyBuf4);
			}
			return result;
		}

		/// <summary>
		/// Loads the certificate from the specified binary buffer.
		/// </summary>
		/// <param name="Buffer">
		/// The buffer containing the certificate.
		/// </param>
		public void LoadFromBuffer(byte[] Buffer)
		{
			SBX509.TElX509Certificate self = this;
			self.LoadFromBuffer(Buffer, 0, (Buffer == null) ? (0) : Buffer.Length);
		}

		/// <summary>
		/// Loads the certificate from the specified binary buffer.
		/// </summary>
		/// <param name="Buffer">
		/// The buffer containing the certificate.
		/// </param>
		/// <param name="StartIndex">
		/// Specifies the start index of the data within <c>Buffer</c>.
		/// </param>
		/// <param name="Count">
		/// Specifies the number of bytes to be used from <c>Buffer</c>, starting with <c>StartIndex</c>.
		/// </param>
		public void LoadFromBuffer(byte[] Buffer, int StartIndex, int Count)
		{
			SBX509.TElX509Certificate self = this;
			int decodedSize;
			byte[] decoded = null, source = null;
			// decodedSize starts as Count. For Base64 input it serves as the output capacity, and
			// the decoder reduces it to the bytes actually produced. For raw input it stays the
			// final size.
			decodedSize = Count;
			// A partial range is copied into source starting at index 0. For example, a 100-byte
			// Buffer with StartIndex 10 and Count 50 copies bytes 10 to 59. All later checks and
			// copies then work from index 0.
			if (StartIndex != 0 || Count < ((Buffer == null) ? (0) : Buffer.Length))
			{
				SBUtils.__Global.SetLength(ref source, Count);
				SBBufferUtils.__Global.SBMove(Buffer, StartIndex, source, 0, Count);
			}
			else
			{
				source = SBBufferUtils.__Global.CloneArray(Buffer);
			}
			// The Base64 Unicode check comes before the plain Base64 check. Input that is neither
			// is taken as raw binary.
			if (SBPEM.__Global.IsBase64UnicodeSequence(source, 0, (source == null) ? (0) : source.Length))
			{
				SBUtils.__Global.SetLength(ref decoded, decodedSize);
				SBEncoding.__Global.Base64UnicodeDecode(source, ref decoded, ref decodedSize);
			}
			else if (SBPEM.__Global.IsBase64Sequence(source, 0, (source == null) ? (0) : source.Length))
			{
				SBUtils.__Global.SetLength(ref decoded, decodedSize);
				SBEncoding.__Global.Base64Decode(source, ref decoded, ref decodedSize);
			}
			else
			{
				decoded = source;
			}
			ClearData();
			FCertificateExtensions.ClearExtensions();
			// The size check runs after ClearData, so an oversized input still discards the
			// previously loaded certificate before throwing. The limit applies to decoded bytes:
			// 32768 passes and 32769 throws.
			if (decodedSize > 32768)
			{
				throw new EElX509Error(20494, "Certificate is too long");
			}
			FAllSize = decodedSize;
			SBUtils.__Global.SetLength(ref FPData, FAllSize);
			SBBufferUtils.__Global.SBMove(decoded, 0, FPData, 0, FAllSize);
			SBUtils.__Global.ReleaseArray(ref decoded);
			SBUtils.__Global.ReleaseArray(ref source);
			// If ReadCertificate throws, FErrorCode stays 255. It becomes 0 only after a
			// successful parse.
			FErrorCode = 255;
			self.ReadCertificate();
			FErrorCode = 0;
		}

		/// <summary>
		/// Loads the certificate from the specified PEM buffer.
		/// </summary>
		/// <param name="Buffer">
		/// The buffer containing the PEM data.
		/// </param>
		/// <param name="PassPhrase">
		/// The passphrase used to decrypt the PEM data.
		/// </param>
		public int LoadFromBufferPEM(byte[] Buffer, string PassPhrase)
		{
			SBX509.TElX509Certificate self = this;
			// A null Buffer passes Count 0 and so yields 7425.
			int result = self.LoadFromBufferPEM(Buffer, 0, (Buffer == null) ? (0) : Buffer.Length, PassPhrase);
			return result;
		}

		/// <summary>
		/// Loads the certificate from the specified PEM buffer. If the buffer also contains a private key,
		/// the key is loaded as well.
		/// </summary>
		/// <param name="Buffer">
		/// The buffer containing the PEM data.
		/// </param>
		/// <param name="StartIndex">
		/// Specifies the start index of the data within <c>Buffer</c>.
		/// </param>
		/// <param name="Count">
		/// Specifies the number of bytes to be used from <c>Buffer</c>, starting with <c>StartIndex</c>.
		/// </param>
		/// <param name="Passphrase">
		/// The passphrase used to decrypt the PEM data.
		/// </param>
		public int LoadFromBufferPEM(byte[] Buffer, int StartIndex, int Count, string Passphrase)
		{
			SBX509.TElX509Certificate self = this;
			byte[] source, block;
			string header = null;
			int beginPos, endPos, endLineLen;
			byte[] decoded = null;
			int decodedSize, decodeResult, keyResult, result;
			if (Count <= 0)
			{
				// A Count of zero or less returns 7425 before the buffer is examined.
				result = 7425;
				return result;
			}
			source = null;
			if (StartIndex != 0 || Count < ((Buffer == null) ? (0) : Buffer.Length))
			{
				SBUtils.__Global.SetLength(ref source, Count);
				SBBufferUtils.__Global.SBMove(Buffer, StartIndex, source, 0, Count);
			}
			else
			{
				source = SBBufferUtils.__Global.CloneArray(Buffer);
			}
			beginPos = SBStrUtils.__Global.SBPos(SBX509Ext.__Global.PEM_CERTIFICATE_BEGIN_LINE, source, 0);
			endPos = SBStrUtils.__Global.SBPos(SBX509Ext.__Global.PEM_CERTIFICATE_END_LINE, source, 0);
			endLineLen = SBUtils.__Global.ConstLength(SBX509Ext.__Global.PEM_CERTIFICATE_END_LINE);
			// If the plain certificate markers are missing or out of order, the X509 variant of
			// the markers is tried. If that also fails, the result is 7425 and nothing is loaded.
			if (beginPos < 0 || endPos < 0 || beginPos > endPos)
			{
				beginPos = SBStrUtils.__Global.SBPos(SBX509Ext.__Global.PEM_CERTIFICATEX509_BEGIN_LINE, source, 0);
				endPos = SBStrUtils.__Global.SBPos(SBX509Ext.__Global.PEM_CERTIFICATEX509_END_LINE, source, 0);
				endLineLen = SBUtils.__Global.ConstLength(SBX509Ext.__Global.PEM_CERTIFICATEX509_END_LINE);
				if (beginPos < 0 || endPos < 0 || beginPos > endPos)
				{
					result = 7425;
					return result;
				}
			}
			// The length covers the begin line through the whole end line. For example, beginPos
			// 5, endPos 900 and a 25-character end line copy 920 bytes starting at position 5.
			block = SBStrUtils.__Global.SBCopy(source, beginPos, endPos - beginPos + endLineLen);
			decodedSize = (block == null) ? (0) : block.Length;
			SBUtils.__Global.SetLength(ref decoded, decodedSize);
			decodeResult = SBPEM.__Global.Decode(block, ref decoded, Passphrase, ref decodedSize, ref header);
			result = decodeResult;
			if (decodeResult == 0)
			{
				SBUtils.__Global.SetLength(ref decoded, decodedSize);
				try
				{
					self.LoadFromBuffer(decoded);
				}
				catch (System.Exception)
				{
					result = 7426;
				}
			}
			else
			{
				// A PEM decode failure returns its code at once, and no private key block is
				// looked for. A parse failure of the decoded certificate instead gives 7426 and
				// still continues to the key search.
				return result;
			}
			// Key blocks are tried in a fixed order: RSA, DSA, DH, EC, EdDSA, then the generic
			// private key. Only the first one found is loaded.
			beginPos = SBStrUtils.__Global.SBPos(SBX509Ext.__Global.PEM_RSA_PRIVATE_KEY_BEGIN_LINE, source, 0);
			endPos = SBStrUtils.__Global.SBPos(SBX509Ext.__Global.PEM_RSA_PRIVATE_KEY_END_LINE, source, 0);
			if (beginPos >= 0 && endPos >= 0 && beginPos < endPos)
			{
				block = SBStrUtils.__Global.SBCopy(source, beginPos, endPos + SBUtils.__Global.ConstLength(SBX509Ext.__Global.PEM_RSA_PRIVATE_KEY_END_LINE));
				keyResult = self.LoadKeyFromBufferPEM(block, Passphrase);
				// A key load failure replaces the certificate result only when
				// FReportErrorOnPartialLoad is set. Otherwise the certificate's own result, which
				// may be 0 or 7426, is returned.
				if (keyResult != 0 && FReportErrorOnPartialLoad)
				{
					result = keyResult;
				}
				return result;
			}
			beginPos = SBStrUtils.__Global.SBPos(SBX509Ext.__Global.PEM_DSA_PRIVATE_KEY_BEGIN_LINE, source, 0);
			endPos = SBStrUtils.__Global.SBPos(SBX509Ext.__Global.PEM_DSA_PRIVATE_KEY_END_LINE, source, 0);
			if (beginPos >= 0 && endPos >= 0 && beginPos < endPos)
			{
				block = SBStrUtils.__Global.SBCopy(source, beginPos, endPos + SBUtils.__Global.ConstLength(SBX509Ext.__Global.PEM_DSA_PRIVATE_KEY_END_LINE));
				keyResult = self.LoadKeyFromBufferPEM(block, Passphrase);
				if (keyResult != 0 && FReportErrorOnPartialLoad)
				{
					result = keyResult;
				}
				return result;
			}
			beginPos = SBStrUtils.__Global.SBPos(SBX509Ext.__Global.PEM_DH_PRIVATE_KEY_BEGIN_LINE, source, 0);
			endPos = SBStrUtils.__Global.SBPos(SBX509Ext.__Global.PEM_DH_PRIVATE_KEY_END_LINE, source, 0);
			if (beginPos >= 0 && endPos >= 0 && beginPos < endPos)
			{
				block = SBStrUtils.__Global.SBCopy(source, beginPos, endPos + SBUtils.__Global.ConstLength(SBX509Ext.__Global.PEM_DH_PRIVATE_KEY_END_LINE));
				keyResult = self.LoadKeyFromBufferPEM(block, Passphrase);
				if (keyResult != 0 && FReportErrorOnPartialLoad)
				{
					result = keyResult;
				}
				return result;
			}
			beginPos = SBStrUtils.__Global.SBPos(SBX509Ext.__Global.PEM_EC_PRIVATE_KEY_BEGIN_LINE, source, 0);
			endPos = SBStrUtils.__Global.SBPos(SBX509Ext.__Global.PEM_EC_PRIVATE_KEY_END_LINE, source, 0);
			if (beginPos >= 0 && endPos >= 0 && beginPos < endPos)
			{
				block = SBStrUtils.__Global.SBCopy(source, beginPos, endPos + SBUtils.__Global.ConstLength(SBX509Ext.__Global.PEM_EC_PRIVATE_KEY_END_LINE));
				keyResult = self.LoadKeyFromBufferPEM(block, Passphrase);
				if (keyResult != 0 && FReportErrorOnPartialLoad)
				{
					result = keyResult;
				}
				return result;
			}
			beginPos = SBStrUtils.__Global.SBPos(SBX509Ext.__Global.PEM_EDDSA_PRIVATE_KEY_BEGIN_LINE, source, 0);
			endPos = SBStrUtils.__Global.SBPos(SBX509Ext.__Global.PEM_EDDSA_PRIVATE_KEY_END_LINE, source, 0);
			if (beginPos >= 0 && endPos >= 0 && beginPos < endPos)
			{
				block = SBStrUtils.__Global.SBCopy(source, beginPos, endPos + SBUtils.__Global.ConstLength(SBX509Ext.__Global.PEM_EDDSA_PRIVATE_KEY_END_LINE));
				keyResult = self.LoadKeyFromBufferPEM(block, Passphrase);
				if (keyResult != 0 && FReportErrorOnPartialLoad)
				{
					result = keyResult;
				}
				return result;
			}
			beginPos = SBStrUtils.__Global.SBPos(SBX509Ext.__Global.PEM_PRIVATE_KEY_BEGIN_LINE, source, 0);
			endPos = SBStrUtils.__Global.SBPos(SBX509Ext.__Global.PEM_PRIVATE_KEY_END_LINE, source, 0);
			if (beginPos >= 0 && endPos >= 0 && beginPos < endPos)
			{
				block = SBStrUtils.__Global.SBCopy(source, beginPos, endPos + SBUtils.__Global.ConstLength(SBX509Ext.__Global.PEM_PRIVATE_KEY_END_LINE));
				keyResult = self.LoadKeyFromBufferPEM(block, Passphrase);
				if (keyResult != 0 && FReportErrorOnPartialLoad)
				{
					result = keyResult;
				}
			}
			return result;
		}

		/// <summary>
		/// Loads the certificate's corresponding key from the specified binary buffer.
		/// </summary>
		/// <param name="Buffer">
		/// The buffer containing the key.
		/// </param>
		public void LoadKeyFromBuffer(byte[] Buffer)
		{
			SBX509.TElX509Certificate self = this;
			self.LoadKeyFromBuffer(Buffer, 0, (Buffer == null) ? (0) : Buffer.Length);
		}

		/// <summary>
		/// Loads the certificate's corresponding key from the specified binary buffer.
		/// </summary>
		/// <param name="Buffer">
		/// The buffer containing the key.
		/// </param>
		/// <param name="StartIndex">
		/// Specifies the start index of the data within <c>Buffer</c>.
		/// </param>
		/// <param name="Count">
		/// Specifies the number of bytes to be used from <c>Buffer</c>, starting with <c>StartIndex</c>.
		/// </param>
		public void LoadKeyFromBuffer(byte[] Buffer, int StartIndex, int Count)
		{
			byte[] decoded = null;
			int decodedSize;
			byte[] source = null;
			// Without key material the call does nothing and Buffer is ignored.
			if (!SBUtils.__Global.IsAlive(FKeyMaterial))
			{
				return;
			}
			// The old secret is cleared before the Count check, so a Count of 0 removes the loaded
			// secret and loads nothing.
			FKeyMaterial.ClearSecret();
			if (Count == 0)
			{
				return;
			}
			decodedSize = Count;
			if (StartIndex != 0 || Count < ((Buffer == null) ? (0) : Buffer.Length))
			{
				SBUtils.__Global.SetLength(ref source, Count);
				SBBufferUtils.__Global.SBMove(Buffer, StartIndex, source, 0, Count);
			}
			else
			{
				source = SBBufferUtils.__Global.CloneArray(Buffer);
			}
			// Decoding follows the same order as for certificates: Base64 Unicode, then Base64,
			// then raw. No size limit applies here.
			if (SBPEM.__Global.IsBase64UnicodeSequence(source, 0, (source == null) ? (0) : source.Length))
			{
				SBUtils.__Global.SetLength(ref decoded, decodedSize);
				SBEncoding.__Global.Base64UnicodeDecode(source, ref decoded, ref decodedSize);
			}
			else if (SBPEM.__Global.IsBase64Sequence(source, 0, (source == null) ? (0) : source.Length))
			{
				SBUtils.__Global.SetLength(ref decoded, decodedSize);
				SBEncoding.__Global.Base64Decode(source, ref decoded, ref decodedSize);
			}
			else
			{
				decoded = source;
			}
			FKeyMaterial.LoadSecret(decoded, 0, decodedSize);
			SBUtils.__Global.ReleaseArray(ref decoded);
			SBUtils.__Global.ReleaseArray(ref source);
		}

		/// <summary>
		/// Loads the certificate's corresponding key from the specified PEM buffer.
		/// </summary>
		/// <param name="Buffer">
		/// The buffer containing the PEM data.
		/// </param>
		/// <param name="PassPhrase">
		/// The passphrase used to decrypt the PEM data.
		/// </param>
		public int LoadKeyFromBufferPEM(byte[] Buffer, string PassPhrase)
		{
			SBX509.TElX509Certificate self = this;
			int result = self.LoadKeyFromBufferPEM(Buffer, 0, (Buffer == null) ? (0) : Buffer.Length, PassPhrase);
			return result;
		}
	}
}
