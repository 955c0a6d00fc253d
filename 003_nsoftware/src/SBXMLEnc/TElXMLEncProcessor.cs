/*
 * Holds the encryption settings and the key-encryption key used for XML encryption, and turns them
 * into ready cipher objects and RSA key material. GetSymmetricCrypto maps a method code and a key
 * length in bytes to a configured cipher, built by a factory bound to the shared crypto provider
 * manager. UpdateRSAKeyMaterial derives FRSAKeyMaterial from whatever key info
 * KeyEncryptionKeyData holds. FOwnRSAKeyMaterial records whether that material must be freed here.
 * The encrypted-data object is created on first read and freed in Destroy, together with any owned
 * RSA material.
 */
using System;
using SBUtils;
using SBX509;
namespace SBXMLEnc
{
	using TBytes = System.Byte[];
	using TSBBoolean = System.Boolean;
	
	public class TElXMLEncProcessor : SBXMLSec.TElXMLProcessor
	{
		protected internal string FMIMEType;
		/// <summary>
		/// Source of the key-encryption key. It is not owned: Destroy only drops the reference.
		/// UpdateRSAKeyMaterial checks its concrete type to decide where RSA material comes from.
		/// </summary>
		protected internal SBXMLSec.TElXMLKeyInfoData FKCKeyData;
		protected internal Int16 FEncryptedDataType;
		protected internal Int16 FEncryptionMethod;
		protected internal bool FEncryptKey;
		protected internal Int16 FKeyEncryptionType;
		protected internal Int16 FKeyTransportMethod;
		protected internal Int16 FKeyWrapMethod;
		/// <summary>
		/// Created on demand by GetEncryptedData and freed in Destroy.
		/// </summary>
		protected internal TElXMLEncryptedData FEncryptedData;
		protected internal SBPublicKeyCrypto.TElRSAKeyMaterial FRSAKeyMaterial;
		/// <summary>
		/// True only when FRSAKeyMaterial was exported from a PGP key in UpdateRSAKeyMaterial, so
		/// this object frees it on the next update or in Destroy. Material borrowed from RSA key
		/// info or from a certificate leaves it false.
		/// </summary>
		protected internal bool FOwnRSAKeyMaterial;
		
		/// <summary>
		/// KeySize is in bytes. The branches for codes 1, 2 and 6 accept only 16, 24 or 32 and
		/// throw otherwise, while codes 0, 3, 4 and 5 ignore it. For example, code 6 with KeySize
		/// 24 yields the middle identifier in GCM mode, with a 16-byte tag and no padding.
		/// </summary>
		protected internal SBSymmetricCrypto.TElSymmetricCrypto GetSymmetricCrypto(Int16 AMethod, int KeySize)
		{
			SBSymmetricCrypto.TElSymmetricCryptoFactory factory;
			SBSymmetricCrypto.TElSymmetricCrypto result;
			factory = new SBSymmetricCrypto.TElSymmetricCryptoFactory();
			// The factory lives only for this call. It is freed in finally even when creating an
			// instance or checking the key size throws, and the returned cipher outlives it.
			factory.CryptoProviderManager = FCryptoProviderManager;
			try
			{
				switch (AMethod)
				{
					case 0:
						result = factory.CreateInstance(28675, SBSymmetricCrypto.TSBSymmetricCryptoMode.cmCBC);
						break;
					case 1:
						if (KeySize == 16)
						{
							result = factory.CreateInstance(28677, SBSymmetricCrypto.TSBSymmetricCryptoMode.cmCBC);
						}
						else if (KeySize == 24)
						{
							result = factory.CreateInstance(28678, SBSymmetricCrypto.TSBSymmetricCryptoMode.cmCBC);
						}
						else if (KeySize == 32)
						{
							result = factory.CreateInstance(28679, SBSymmetricCrypto.TSBSymmetricCryptoMode.cmCBC);
						}
						else
						{
							throw new SBXMLDefs.EElXMLEncryptionError(726017, "The length of AES key is either 128, 192 or 256 bits.");
						}
						break;
					case 6:
						if (KeySize == 16)
						{
							result = factory.CreateInstance(28677, SBSymmetricCrypto.TSBSymmetricCryptoMode.cmGCM);
						}
						else if (KeySize == 24)
						{
							result = factory.CreateInstance(28678, SBSymmetricCrypto.TSBSymmetricCryptoMode.cmGCM);
						}
						else if (KeySize == 32)
						{
							result = factory.CreateInstance(28679, SBSymmetricCrypto.TSBSymmetricCryptoMode.cmGCM);
						}
						else
						{
							throw new SBXMLDefs.EElXMLEncryptionError(726017, "The length of AES key is either 128, 192 or 256 bits.");
						}
						// GCM gets a fixed 16-byte authentication tag.
						result.TagSize = 16;
						break;
					case 2:
						if (KeySize == 16)
						{
							result = factory.CreateInstance(28697, SBSymmetricCrypto.TSBSymmetricCryptoMode.cmCBC);
						}
						else if (KeySize == 24)
						{
							result = factory.CreateInstance(28698, SBSymmetricCrypto.TSBSymmetricCryptoMode.cmCBC);
						}
						else if (KeySize == 32)
						{
							result = factory.CreateInstance(28699, SBSymmetricCrypto.TSBSymmetricCryptoMode.cmCBC);
						}
						else
						{
							throw new SBXMLDefs.EElXMLEncryptionError(726018, "The length of Camellia key is either 128, 192 or 256 bits.");
						}
						break;
					case 3:
						result = factory.CreateInstance(28674, SBSymmetricCrypto.TSBSymmetricCryptoMode.cmCBC);
						break;
					case 4:
						result = factory.CreateInstance(28673, SBSymmetricCrypto.TSBSymmetricCryptoMode.cmDefault);
						break;
					case 5:
						result = factory.CreateInstance(28704, SBSymmetricCrypto.TSBSymmetricCryptoMode.cmDefault);
						break;
					default:
						result = null;
						break;
				}
				// Unknown codes arrive here as null and are reported as an incorrect method, so
				// callers never receive a null cipher.
				if (result == null)
				{
					throw new SBXMLDefs.EElXMLEncryptionError(726029, "The encryption method is incorrect.");
				}
				// Every mode except GCM uses PKCS5 padding. GCM handles any data length, so its
				// padding is turned off.
				if (AMethod != 6)
				{
					result.Padding = SBSymmetricCrypto.TSBSymmetricCipherPadding.cpPKCS5;
				}
				else
				{
					result.Padding = SBSymmetricCrypto.TSBSymmetricCipherPadding.cpNone;
				}
			}
			finally
			{
				object tempObject;
				tempObject = factory;
				SBUtils.__Global.FreeAndNil(ref tempObject);
				factory = (SBSymmetricCrypto.TElSymmetricCryptoFactory)tempObject;
			}
			return result;
		}
		
		/// <summary>
		/// SecretKey asks for material that can decrypt: for certificates it requires a private
		/// key, and for PGP it goes straight to the secret-key path. FRSAKeyMaterial ends up null
		/// when no RSA key is found, for example when FKCKeyData is null or a certificate's key
		/// material is not RSA.
		/// </summary>
		protected internal void UpdateRSAKeyMaterial(bool SecretKey)
		{
			object tempObject;
			SBX509.TElX509Certificate cert;
			int i;
			SBPGPKeys.TElPGPCustomPublicKey pub;
			SBPGPKeys.TElPGPCustomSecretKey sec;
			SBPublicKeyCrypto.TElPublicKeyMaterial rsa;
			// The previous result is dropped first and freed only if owned, so repeated calls
			// neither leak exported keys nor free borrowed ones.
			if (FOwnRSAKeyMaterial)
			{
				tempObject = FRSAKeyMaterial;
				SBUtils.__Global.FreeAndNil(ref tempObject);
				FRSAKeyMaterial = (SBPublicKeyCrypto.TElRSAKeyMaterial)tempObject;
			}
			else
			{
				FOwnRSAKeyMaterial = false;
				FRSAKeyMaterial = null;
			}
			if (FKCKeyData == null)
			{
				return;
			}
			// RSA key info is borrowed as it is, without checking SecretKey.
			if (FKCKeyData is SBXMLSec.TElXMLKeyInfoRSAData)
			{
				FOwnRSAKeyMaterial = false;
				FRSAKeyMaterial = (FKCKeyData as SBXMLSec.TElXMLKeyInfoRSAData).RSAKeyMaterial;
			}
			else if (FKCKeyData is SBXMLSec.TElXMLKeyInfoX509Data)
			{
				cert = null;
				// An explicit certificate takes precedence over the storage. Within the storage,
				// the entry that starts the first chain is preferred, and index 0 is used
				// otherwise.
				if ((FKCKeyData as SBXMLSec.TElXMLKeyInfoX509Data).Certificate != null)
				{
					cert = (FKCKeyData as SBXMLSec.TElXMLKeyInfoX509Data).Certificate;
				}
				else if ((FKCKeyData as SBXMLSec.TElXMLKeyInfoX509Data).CertStorage != null && (FKCKeyData as SBXMLSec.TElXMLKeyInfoX509Data).CertStorage.Count > 0)
				{
					if ((FKCKeyData as SBXMLSec.TElXMLKeyInfoX509Data).CertStorage.ChainCount > 0)
					{
						cert = (FKCKeyData as SBXMLSec.TElXMLKeyInfoX509Data).CertStorage[(FKCKeyData as SBXMLSec.TElXMLKeyInfoX509Data).CertStorage.get_Chains(0)];
					}
					else
					{
						cert = (FKCKeyData as SBXMLSec.TElXMLKeyInfoX509Data).CertStorage[0];
					}
					// When decrypting and the chosen certificate has no private key, the whole
					// storage is scanned for the first certificate that has one. cert stays null
					// if none do.
					if (SBUtils.__Global.IsAlive(cert) && SecretKey && !cert.PrivateKeyExists)
					{
						cert = null;
						{
							for (i = 0; i <= (FKCKeyData as SBXMLSec.TElXMLKeyInfoX509Data).CertStorage.Count - 1; i++)
							{
								if ((FKCKeyData as SBXMLSec.TElXMLKeyInfoX509Data).CertStorage[i].PrivateKeyExists)
								{
									cert = (FKCKeyData as SBXMLSec.TElXMLKeyInfoX509Data).CertStorage[i];
									break;
								}
							}
						}
					}
				}
				// Final filter: the key must be RSA, and when SecretKey is set the certificate
				// must hold the private key. Otherwise FRSAKeyMaterial stays null.
				if (SBUtils.__Global.IsAlive(cert) && cert.KeyMaterial is SBPublicKeyCrypto.TElRSAKeyMaterial && ((SecretKey && cert.PrivateKeyExists) || !SecretKey))
				{
					FOwnRSAKeyMaterial = false;
					FRSAKeyMaterial = cert.KeyMaterial as SBPublicKeyCrypto.TElRSAKeyMaterial;
				}
			}
			else if (FKCKeyData is SBXMLSec.TElXMLKeyInfoPGPData)
			{
				// Material exported from PGP keys is a new object that this processor owns.
				FOwnRSAKeyMaterial = true;
				rsa = null;
				// For encryption the public key is tried first. If there is none, the public half
				// of a secret key or secret subkey is used.
				if (!SecretKey)
				{
					if ((FKCKeyData as SBXMLSec.TElXMLKeyInfoPGPData).PublicKey != null)
					{
						pub = (FKCKeyData as SBXMLSec.TElXMLKeyInfoPGPData).PublicKey;
					}
					else if ((FKCKeyData as SBXMLSec.TElXMLKeyInfoPGPData).SecretKey != null)
					{
						if ((FKCKeyData as SBXMLSec.TElXMLKeyInfoPGPData).SecretKey is SBPGPKeys.TElPGPSecretKey)
						{
							pub = ((FKCKeyData as SBXMLSec.TElXMLKeyInfoPGPData).SecretKey as SBPGPKeys.TElPGPSecretKey).PublicKey;
						}
						else if ((FKCKeyData as SBXMLSec.TElXMLKeyInfoPGPData).SecretKey is SBPGPKeys.TElPGPSecretSubkey)
						{
							pub = ((FKCKeyData as SBXMLSec.TElXMLKeyInfoPGPData).SecretKey as SBPGPKeys.TElPGPSecretSubkey).PublicKey;
						}
						else
						{
							pub = null;
						}
					}
					else
					{
						pub = null;
					}
					if (pub != null)
					{
						rsa = pub.ExportKeyMaterial();
					}
				}
				// Reached when SecretKey is set or no public key gave material. It uses the secret
				// key, or else the secret part linked from a public key or subkey.
				if (rsa == null)
				{
					if ((FKCKeyData as SBXMLSec.TElXMLKeyInfoPGPData).SecretKey != null)
					{
						sec = (FKCKeyData as SBXMLSec.TElXMLKeyInfoPGPData).SecretKey;
					}
					else if ((FKCKeyData as SBXMLSec.TElXMLKeyInfoPGPData).PublicKey != null)
					{
						if ((FKCKeyData as SBXMLSec.TElXMLKeyInfoPGPData).PublicKey is SBPGPKeys.TElPGPPublicKey)
						{
							sec = ((FKCKeyData as SBXMLSec.TElXMLKeyInfoPGPData).PublicKey as SBPGPKeys.TElPGPPublicKey).SecretKey;
						}
						else if ((FKCKeyData as SBXMLSec.TElXMLKeyInfoPGPData).PublicKey is SBPGPKeys.TElPGPPublicSubkey)
						{
							sec = ((FKCKeyData as SBXMLSec.TElXMLKeyInfoPGPData).PublicKey as SBPGPKeys.TElPGPPublicSubkey).SecretKey;
						}
						else
						{
							sec = null;
						}
					}
					else
					{
						sec = null;
					}
					if (sec != null)
					{
						rsa = sec.ExportKeyMaterial(false);
					}
				}
				// An export that is not RSA is freed at once, so only RSA material is kept.
				if (rsa is SBPublicKeyCrypto.TElRSAKeyMaterial)
				{
					FRSAKeyMaterial = rsa as SBPublicKeyCrypto.TElRSAKeyMaterial;
				}
				else
				{
					tempObject = rsa;
					SBUtils.__Global.FreeAndNil(ref tempObject);
					rsa = (SBPublicKeyCrypto.TElPublicKeyMaterial)tempObject;
				}
			}
		}
		
		/// <summary>
		/// The object is bound to the processor's crypto provider manager only when it is created;
		/// a later manager change does not reach an existing instance.
		/// </summary>
		protected internal TElXMLEncryptedData GetEncryptedData()
		{
			TElXMLEncryptedData result;
			if (FEncryptedData == null)
			{
				FEncryptedData = new TElXMLEncryptedData();
				FEncryptedData.CryptoProviderManager = FCryptoProviderManager;
			}
			result = FEncryptedData;
			return result;
		}
		
		
		public TElXMLEncProcessor(SBBaseClasses.Component AOwner) : base(AOwner)
		{
			FMIMEType = SBXMLDefs.__Global.EmptyXMLString;
			FKCKeyData = null;
			FEncryptedDataType = 0;
			FEncryptionMethod = 0;
			FEncryptKey = false;
			FKeyEncryptionType = 0;
			FKeyTransportMethod = 0;
			FKeyWrapMethod = 0;
			FEncryptedData = null;
			FRSAKeyMaterial = null;
			FOwnRSAKeyMaterial = false;
		}
		
		public TElXMLEncProcessor() : this(null)
		{
		}
		
		/// <summary>
		/// The encrypted data is freed whether it was created here or assigned through
		/// EncryptedData. The RSA material is freed only if owned, and the key info is only
		/// dereferenced.
		/// </summary>
		public override void Destroy()
		{
			object tempObject;
			tempObject = FEncryptedData;
			SBUtils.__Global.FreeAndNil(ref tempObject);
			FEncryptedData = (TElXMLEncryptedData)tempObject;
			if (FOwnRSAKeyMaterial)
			{
				tempObject = FRSAKeyMaterial;
				SBUtils.__Global.FreeAndNil(ref tempObject);
				FRSAKeyMaterial = (SBPublicKeyCrypto.TElRSAKeyMaterial)tempObject;
			}
			else
			{
				FRSAKeyMaterial = null;
			}
			FKCKeyData = null;
			SBUtils.__Global.ReleaseString(ref FMIMEType);
			base.Destroy();
		}
		
		public SBXMLSec.TElXMLKeyInfoData KeyEncryptionKeyData
		{
			get
			{
				return FKCKeyData;
			}
			set
			{
				FKCKeyData = value;
			}
		}
		
		/// <summary>
		/// Reading creates the object on demand. Assigning stores the given reference, and Destroy
		/// frees whatever is held at that point.
		/// </summary>
		public TElXMLEncryptedData EncryptedData
		{
			get
			{
				return GetEncryptedData();
			}
			set
			{
				FEncryptedData = value;
			}
		}
	}
	
}
