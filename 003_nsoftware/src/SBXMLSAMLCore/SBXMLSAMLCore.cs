/*
 * Encrypts and decrypts SAML XML elements with a freshly generated symmetric key that is wrapped
 * by the configured X.509 certificate. Protect builds an encryptor from EncryptionMethod and
 * KeyBits, generates the key and IV, and attaches the certificate for key transport. It then
 * encrypts the element and returns the saved result. Unprotect loads an encrypted element,
 * decrypts it with the same certificate and puts the result into the document in place of the
 * input. Before either operation a handler may adjust or replace the encryptor or decryptor, and
 * both operations call DoWorkCompleted even when they throw.
 */
using System;

namespace SBXMLSAMLCore
{
	
	/// <summary>
	/// Before XML encryption event. Use it to customize XMLEncryptor properies prior to encryption.
	/// </summary>
	public delegate void TSBSAMLXMLEncryptorPreparedEvent(object Sender, ref SBXMLEnc.TElXMLEncryptor XMLEncryptor);
	
	/// <summary>
	/// Before XML decryption event. Use it to customize XMLDecryptor properties prior to decryption.
	/// </summary>
	public delegate void TSBSAMLXMLDecryptorPreparedEvent(object Sender, ref SBXMLEnc.TElXMLDecryptor XMLDecryptor);
	
	public class TElSAMLEncryptionHandler : TElSAMLSecurityHandler
	{
		
		public TElSAMLEncryptionHandler() : base()
		{
			// A KeyBits value of 0 lets Protect choose its own key size for the methods that read
			// KeyBits.
			FEncryptionMethod = 1;
			FKeyBits = 0;
			FThrowExceptionOnFailure = true;
		}

		public override void Destroy()
		{
			base.Destroy();
		}

		public override SBXMLCore.TElXMLDOMElement Protect(SBXMLCore.TElXMLDOMDocument Document, SBXMLCore.TElXMLDOMElement Elem)
		{
			SBXMLEnc.TElXMLEncryptor xmlEncOld, xmlEncNew;
			SBXMLSec.TElXMLKeyInfoX509Data x509KeyInfo;
			SBXMLSec.TElXMLKeyInfoSymmetricData symKeyInfo;
			bool freeEnc;
			int KeySize, IVSize;
			object freed;
			
			freeEnc = true;
			xmlEncOld = new SBXMLEnc.TElXMLEncryptor(null);
			try {
				xmlEncOld.EncryptedDataType = 0;
				xmlEncOld.EncryptKey = true;
				xmlEncOld.EncryptionMethod = FEncryptionMethod;
				xmlEncOld.KeyTransportMethod = 1;
				xmlEncOld.KeyEncryptionType = 0;
				// KeySize and IVSize are in bytes and are multiplied by 8 for generation. Only
				// methods 1, 2 and 6 read KeyBits: for example, KeyBits 192 gives KeySize 24 and
				// Generate(192), while KeyBits 0 gives 32 bytes. Method 4 generates no IV, and any
				// code not listed falls back to a 16-byte key and IV.
				switch (EncryptionMethod) {
					case 0:
						KeySize = 24;
						IVSize = 8;
						break;
					case 1:
					case 2:
					case 6:
						if (FKeyBits == 0)
							KeySize = 32;
						else
							KeySize = FKeyBits / 8;
						
						IVSize = 16;
						break;
					case 3:
						KeySize = 8;
						IVSize = 8;
						break;
					case 4:
						KeySize = 16;
						IVSize = 0;
						break;
					case 5:
						KeySize = 16;
						IVSize = 16;
						break;
					default:
						KeySize = 16;
						IVSize = 16;
						break;
				}
				symKeyInfo = new SBXMLSec.TElXMLKeyInfoSymmetricData(true);
				try {
					symKeyInfo.Key.Generate(KeySize * 8);
					if (IVSize > 0)
						symKeyInfo.Key.GenerateIV(IVSize * 8);
					
					xmlEncOld.KeyData = symKeyInfo;
					x509KeyInfo = new SBXMLSec.TElXMLKeyInfoX509Data(false);
					try {
						x509KeyInfo.Certificate = FCertificate;
						xmlEncOld.KeyEncryptionKeyData = x509KeyInfo;
						// Only RSA key material gets its hash algorithm set; other key types are
						// passed on unchanged.
						if ((x509KeyInfo.Certificate.KeyMaterial as SBPublicKeyCrypto.TElRSAKeyMaterial) != null)
							(x509KeyInfo.Certificate.KeyMaterial as SBPublicKeyCrypto.TElRSAKeyMaterial).HashAlgorithm = 28932;
						
						xmlEncNew = xmlEncOld;
						if (FOnXMLEncryptorPrepared != null) {
							FOnXMLEncryptorPrepared(this, ref xmlEncNew);
							// If the handler returned a different encryptor, the one built here is
							// freed and freeEnc is cleared, so the outer finally leaves the
							// handler's object alone. The inner finally blocks still clear the key
							// data references on whichever encryptor is in use.
							if (!Object.ReferenceEquals(xmlEncNew, xmlEncOld)) {
								freed = xmlEncOld;
								SBUtils.__Global.FreeAndNil(ref freed);
								xmlEncOld = xmlEncNew;
								freeEnc = false;
							}
							
						}
						
						xmlEncOld.Encrypt(Elem);
						return xmlEncOld.Save(Document);
					} finally {
						freed = x509KeyInfo;
						SBUtils.__Global.FreeAndNil(ref freed);
						xmlEncOld.KeyEncryptionKeyData = null;
					}
				} finally {
					freed = symKeyInfo;
					SBUtils.__Global.FreeAndNil(ref freed);
					xmlEncOld.KeyData = null;
				}
			} finally {
				if (freeEnc) {
					freed = xmlEncOld;
					SBUtils.__Global.FreeAndNil(ref freed);
				}
				
				// This runs whether or not encryption succeeded, including when an exception is
				// propagating.
				DoWorkCompleted(true);
			}
			
		}

		public override bool Unprotect(SBXMLCore.TElXMLDOMDocument Document, SBXMLCore.TElXMLDOMElement Input, out SBXMLCore.TElXMLDOMElement Output)
		{
			SBXMLEnc.TElXMLDecryptor xmlDecrOld, xmlDecrNew;
			SBXMLSec.TElXMLKeyInfoX509Data x509KeyInfo;
			bool freeDecr;
			bool result;
			object freed;
			Output = null;
			result = false;
			freeDecr = true;
			xmlDecrOld = new SBXMLEnc.TElXMLDecryptor();
			try {
				xmlDecrOld.Load(Input);
				// Only elements whose key is itself encrypted, with key-encryption type 0, are
				// handled. Otherwise the method returns false with Output null and the document
				// untouched.
				if (xmlDecrOld.EncryptKey && (xmlDecrOld.KeyEncryptionType == 0)) {
					x509KeyInfo = new SBXMLSec.TElXMLKeyInfoX509Data(false);
					try {
						x509KeyInfo.Certificate = FCertificate;
						xmlDecrOld.KeyEncryptionKeyData = x509KeyInfo;
						xmlDecrNew = xmlDecrOld;
						if (FOnXMLDecryptorPrepared != null) {
							FOnXMLDecryptorPrepared(this, ref xmlDecrNew);
							if (!Object.ReferenceEquals(xmlDecrNew, xmlDecrOld)) {
								freed = xmlDecrOld;
								SBUtils.__Global.FreeAndNil(ref freed);
								xmlDecrOld = xmlDecrNew;
								freeDecr = false;
							}
							
						}
						
						FDecryptionResult = xmlDecrOld.Decrypt(Document);
						// The decrypted node replaces Input under Input's parent, so Input must
						// have a parent. The decryptor's reference is then cleared now that the
						// node belongs to the document. Output is set whenever a node comes back,
						// but the method returns true only when the decryption code is 0.
						if (xmlDecrOld.DecryptedNode != null) {
							Output = xmlDecrOld.DecryptedNode as SBXMLCore.TElXMLDOMElement;
							Input.ParentNode.ReplaceChild(xmlDecrOld.DecryptedNode, Input);
							xmlDecrOld.DecryptedNode = null;
							result = FDecryptionResult == 0;
						}
						
					} finally {
						freed = x509KeyInfo;
						SBUtils.__Global.FreeAndNil(ref freed);
						xmlDecrOld.KeyEncryptionKeyData = null;
					}
				}
				
			} finally {
				if (freeDecr) {
					freed = xmlDecrOld;
					SBUtils.__Global.FreeAndNil(ref freed);
				}
				
				DoWorkCompleted(false);
			}
			
			return result;
		}

		public override object Clone()
		{
			throw new EElSAMLError("Unsupported operation");
		}

		/// <summary>
		/// The operation result.
		/// </summary>
		public int DecryptionResult {
			// Holds the code from the last Decrypt call made in Unprotect; it is not reset when
			// Unprotect skips decryption, so it can be stale.
			get {
			    return this.FDecryptionResult;
			}
			set {
			    this.FDecryptionResult = value;
			}
		}

		public SBX509.TElX509Certificate Certificate {
			get {
			    return this.FCertificate;
			}
			set {
			    this.FCertificate = value;
			}
		}

		public short EncryptionMethod {
			get {
			    return this.FEncryptionMethod;
			}
			set {
			    this.FEncryptionMethod = value;
			}
		}

		public int KeyBits {
			get {
			    return this.FKeyBits;
			}
			set {
			    this.FKeyBits = value;
			}
		}

		public bool ThrowExceptionOnFailure {
			get {
			    return this.FThrowExceptionOnFailure;
			}
			set {
			    this.FThrowExceptionOnFailure = value;
			}
		}
		protected internal SBX509.TElX509Certificate FCertificate;
		protected internal int FDecryptionResult;
		protected internal short FEncryptionMethod;
		protected internal int FKeyBits;
		protected internal bool FThrowExceptionOnFailure;
		
		/// <summary>
		/// XML encryptor properties can be changed before encryption (onXMLEncryptorPrepared)
		/// </summary>
		public event TSBSAMLXMLEncryptorPreparedEvent OnXMLEncryptorPrepared {
			add {
				FOnXMLEncryptorPrepared = System.Delegate.Combine(FOnXMLEncryptorPrepared, value) as TSBSAMLXMLEncryptorPreparedEvent;
			}
			remove {
				FOnXMLEncryptorPrepared = System.Delegate.Remove(FOnXMLEncryptorPrepared, value) as TSBSAMLXMLEncryptorPreparedEvent;
			}
		}
		/// <summary>
		/// Read only by Protect, and null when no handler is attached.
		/// </summary>
		protected internal TSBSAMLXMLEncryptorPreparedEvent FOnXMLEncryptorPrepared;

		/// <summary>
		/// XML decryptor properties can be changed before decryption (onXMLDecryptorPrepared)
		/// </summary>
		public event TSBSAMLXMLDecryptorPreparedEvent OnXMLDecryptorPrepared {
			add {
				FOnXMLDecryptorPrepared = System.Delegate.Combine(FOnXMLDecryptorPrepared, value) as TSBSAMLXMLDecryptorPreparedEvent;
			}
			remove {
				FOnXMLDecryptorPrepared = System.Delegate.Remove(FOnXMLDecryptorPrepared, value) as TSBSAMLXMLDecryptorPreparedEvent;
			}
		}
		protected internal TSBSAMLXMLDecryptorPreparedEvent FOnXMLDecryptorPrepared;
	}}
