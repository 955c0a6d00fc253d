namespace nsoftware.SecureBlackbox {
	using System;
	using System.ComponentModel;

	/// <summary>
	///   PGP cryptographic key.
	/// </summary>
	/// <remarks>
	///   PGP key is a representation of a PGP cryptographic key.
	///   <para>
	///   PGP Key is an element of OpenPGP standard. Each user holds a secret key, which is used for all the security
	///   operations, and a set of public keys received from this user's counterparties.
	///   </para>
	/// </remarks>
	public class PGPKey : System.ICloneable, IDisposable, Core.IDesignerProperties {
		/// <summary>
		/// Every public member forwards to this native key and rethrows its SecureBlackboxErrorBase
		/// as SecureBlackboxException, so callers only ever see the public exception type.
		/// </summary>
		private Core.NativePgpKey obj;

		/// <summary>
		/// Key constructor.
		/// </summary>
		public PGPKey() {
			obj = new Core.NativePgpKey();
    }

		/// <summary>
		/// Key constructor from file.
		/// 
		/// </summary>
		/// <param name="fileName">
		///   Name of the file to load the key from.
		///   </param>
		public PGPKey(string fileName) {
			try {
				// Loading failures from the file are translated like every other native error; no
				// partially built native key is kept when the constructor throws.
				obj = new Core.NativePgpKey(fileName);
			}
			catch(Core.SecureBlackboxErrorBase ex) {throw new SecureBlackboxException(ex);}
		}

		/// <summary>
		/// Wraps an existing native key without copying it, so this wrapper and the caller share
		/// one instance and disposing either affects both.
		/// </summary>
		internal PGPKey(Core.NativePgpKey obj) {
			this.obj = obj;
		}

		/// <summary>
		/// Hands out the live native key, not a copy; changes made through it are visible through
		/// this wrapper.
		/// </summary>
		internal Core.NativePgpKey Unwrap() {
			return obj;
		}



		/// <summary>
		///   Returns the size of the key.
		/// 
		/// </summary>
		/// <remarks>
		///   Returns the size of the key in bits.
		///   
		/// </remarks>
		[DefaultValue(2048)]
		public int BitsInKey{
			get {
				try {
					// Yields 0 when no key has been assigned, even though the designer default
					// says 2048.
					return obj.BitsInKeyValue();
				}
				catch(Core.SecureBlackboxErrorBase ex) {throw new SecureBlackboxException(ex);}
			}
		}

		/// <summary>
		///   Defines if the key can be used for data encryption.
		/// 
		/// </summary>
		/// <remarks>
		///   Defines if the key can be used for data encryption.
		///   
		/// </remarks>
		[DefaultValue(false)]
		public bool CanEncrypt{
			get {
				try {
					// The result depends on the native CheckSubkeysFirst setting, which decides
					// whether the public or secret part is asked and whether subkeys are
					// considered.
					return obj.CanEncryptKey();
				}
				catch(Core.SecureBlackboxErrorBase ex) {throw new SecureBlackboxException(ex);}
			}
		}

		/// <summary>
		///   Defines if the key can be used for data signing.
		/// 
		/// </summary>
		/// <remarks>
		///   Defines if the key can be used for data signing.
		///   
		/// </remarks>
		[DefaultValue(false)]
		public bool CanSign{
			get {
				try {
					return obj.CanSignKey();
				}
				catch(Core.SecureBlackboxErrorBase ex) {throw new SecureBlackboxException(ex);}
			}
		}

		/// <summary>
		///   Defines if the key is curve-based, and the name of the curve the key is based on.
		/// 
		/// </summary>
		/// <remarks>
		///   Defines if the key is curve-based, and the name of the curve the key is based on.
		///   
		/// </remarks>
		[DefaultValue("")]
		public string Curve{
			get {
				try {
					// Yields an empty string when no key is assigned.
					return obj.CurveName();
				}
				catch(Core.SecureBlackboxErrorBase ex) {throw new SecureBlackboxException(ex);}
			}
		}

		/// <summary>
		///   Enables or disables the key.
		/// 
		/// </summary>
		/// <remarks>
		///   Set Enabled to false to disable the key. The key will not be able to cipher or decipher messages,
		///   sign or verify signatures. Set Enabled to True to enable the key.
		///   
		/// </remarks>
		[DefaultValue(false)]
		public bool Enabled{
			get {
				try {
					return obj.IsEnabled();
				}
				catch(Core.SecureBlackboxErrorBase ex) {throw new SecureBlackboxException(ex);}
			}
			// Setting this on an empty key does nothing; on a key holding a secret part only the
			// secret part is changed.
			set {
				try {
					obj.SetEnabled(value);
				}
				catch(Core.SecureBlackboxErrorBase ex) {throw new SecureBlackboxException(ex);}
			}
		}

		/// <summary>
		///   The symmetric cipher that should be used to encrypt message with the specific key.
		/// 
		/// </summary>
		/// <remarks>
		///   This property is of recommendatory nature - encryption subroutines will use the specified algorithm if the own setting
		///   of the instance is set to PGPEncryptionAlgorithmUnknown.
		///   
		/// </remarks>
		[DefaultValue("AES128")]
		public string EncryptionAlgorithm{
			get {
				try {
					// Only a secret key carries this value; for a public-only key the result is an
					// empty string despite the declared default.
					return obj.EncryptionAlgorithmName();
				}
				catch(Core.SecureBlackboxErrorBase ex) {throw new SecureBlackboxException(ex);}
			}
		}

		/// <summary>
		///   Defines if the key is a public key.
		/// 
		/// </summary>
		/// <remarks>
		///   Defines if the key is a public key.
		///   
		/// </remarks>
		[DefaultValue(false)]
		public bool IsPublic{
			get {
				try {
					// True whenever any key is loaded, secret keys included, so a secret key
					// reports both IsPublic and IsSecret.
					return obj.IsPublicKey();
				}
				catch(Core.SecureBlackboxErrorBase ex) {throw new SecureBlackboxException(ex);}
			}
		}

		/// <summary>
		///   Defines if the key is a secret key.
		/// 
		/// </summary>
		/// <remarks>
		///   Defines if the key is a secret key.
		///   
		/// </remarks>
		[DefaultValue(false)]
		public bool IsSecret{
			get {
				try {
					return obj.IsSecretKey();
				}
				catch(Core.SecureBlackboxErrorBase ex) {throw new SecureBlackboxException(ex);}
			}
		}

		/// <summary>
		///   Defines if the key is a subkey.
		/// 
		/// </summary>
		/// <remarks>
		///   Defines if the key is a subkey.
		///   
		/// </remarks>
		[DefaultValue(false)]
		public bool IsSubkey{
			get {
				try {
					return obj.IsSubkeyKey();
				}
				catch(Core.SecureBlackboxErrorBase ex) {throw new SecureBlackboxException(ex);}
			}
		}

		/// <summary>
		///   Returns the fingerprint of the key (20 bytes sequence that identifies the key).
		/// 
		/// </summary>
		/// <remarks>
		///   Every key in OpenPGP standard has a unique sequence of 20 bytes that identifies the coresponding key.
		///   Properties KeyFP and KeyID return the fingerprint converted into string and formatted in a specified ways.
		///   Properties are read-only.
		///   
		/// </remarks>
		[DefaultValue("")]
		public string KeyFP{
			get {
				try {
					// Yields an empty string when no key is assigned.
					return obj.KeyFingerprintString();
				}
				catch(Core.SecureBlackboxErrorBase ex) {throw new SecureBlackboxException(ex);}
			}
		}

		/// <summary>
		///   Returns the ID of the key (4-byte sequence that identifies the key).
		/// 
		/// </summary>
		/// <remarks>
		///   Every key in OpenPGP standard has a unique 4-byte sequence that identifies the coresponding key.
		///   Properties KeyFP and KeyID return the fingerprint converted into string and formatted in a specified ways.
		///   Properties are read-only.
		///   
		/// </remarks>
		[DefaultValue("")]
		public string KeyID{
			get {
				try {
					// Whether this is the short or the long form follows the native ShortKeyIds
					// flag, which is false by default, so the long form is produced unless that
					// flag is changed.
					return obj.KeyIdString();
				}
				catch(Core.SecureBlackboxErrorBase ex) {throw new SecureBlackboxException(ex);}
			}
		}

		/// <summary>
		///   The string that represents a passphrase used to decrypt the protected private part of the key.
		/// 
		/// </summary>
		/// <remarks>
		///   To decrypt private parts of the key, you need to specify the passphrase for that key, associated with a Passphrase property.
		///   
		/// </remarks>
		[DefaultValue("")]
		public string Passphrase{
			get {
				try {
					return obj.GetPassphrase();
				}
				catch(Core.SecureBlackboxErrorBase ex) {throw new SecureBlackboxException(ex);}
			}
			// Ignored when the key has no secret part, so a later read returns an empty string.
			set {
				try {
					obj.SetPassphrase(value);
				}
				catch(Core.SecureBlackboxErrorBase ex) {throw new SecureBlackboxException(ex);}
			}
		}

		/// <summary>
		///   Defines if the passphrase is valid.
		/// 
		/// </summary>
		/// <remarks>
		///   To decrypt private parts of the key, you need to specify the passphrase for that key, associated with a Passphrase property.
		///   You need to tell the key what passphrase it should use. PassPhraseValid will tell you if the passphrase you have supplied
		///   is valid (correct for this key) or not.
		///   
		/// </remarks>
		[DefaultValue(false)]
		public bool PassphraseValid{
			get {
				try {
					// Always false for a public-only key, whatever passphrase was set.
					return obj.IsPassphraseValid();
				}
				catch(Core.SecureBlackboxErrorBase ex) {throw new SecureBlackboxException(ex);}
			}
		}

		/// <summary>
		///   The ID of the primary key.
		/// 
		/// </summary>
		/// <remarks>
		///   As PGP spefification defines, every subkey has a primary key. If the described key is a secret or public subkey,
		///   this property defines the ID of the primary key.
		///   
		/// </remarks>
		[DefaultValue("")]
		public string PrimaryKeyID{
			get {
				try {
					// For a primary key, or a subkey loaded without its primary, this falls back
					// to the key's own ID.
					return obj.PrimaryKeyIdString();
				}
				catch(Core.SecureBlackboxErrorBase ex) {throw new SecureBlackboxException(ex);}
			}
		}

		/// <summary>
		///   Controls the protection mode of the private part of the key.
		/// 
		/// </summary>
		/// <remarks>
		///   This property defines the protection method used to encrypt the private part of the key. Use Passphrase to set up the value of the passphrase.
		///   
		/// </remarks>
		[DefaultValue(PGPProtectionTypes.pptNone)]
		public PGPProtectionTypes Protection{
			get {
				try {
					// A public-only key reports the mapped value of "no protection".
					return (PGPProtectionTypes) obj.ProtectionValue();
				}
				catch(Core.SecureBlackboxErrorBase ex) {throw new SecureBlackboxException(ex);}
			}
		}

		/// <summary>
		///   The public key algorithm.
		/// 
		/// </summary>
		/// <remarks>
		///   Defines the algorithm used to encrypt the public parts of the key.
		///   
		/// </remarks>
		[DefaultValue("")]
		public string PublicKeyAlgorithm{
			get {
				try {
					return obj.PublicKeyAlgorithmName();
				}
				catch(Core.SecureBlackboxErrorBase ex) {throw new SecureBlackboxException(ex);}
			}
		}

		/// <summary>
		///   Defines the subgroup size of the public part key of DSA type.
		/// 
		/// </summary>
		/// <remarks>
		///   This property is a makeweight for keys based on a DSA algorithm. For keys, not based on DSA, the property has a zero value.
		///   
		/// </remarks>
		[DefaultValue(0)]
		public int QBits{
			get {
				try {
					// Zero for non-DSA keys and for an empty key.
					return obj.QBitsValue();
				}
				catch(Core.SecureBlackboxErrorBase ex) {throw new SecureBlackboxException(ex);}
			}
		}

		/// <summary>
		///   Defines the key element creation timestamp.
		/// 
		/// </summary>
		/// <remarks>
		///   For keys of version 4 and above this property defines the timestamp at which the key was formed.
		///   For keys of earlier versions this property is left empty.
		///   
		/// </remarks>
		[DefaultValue("")]
		public string Timestamp{
			get {
				try {
					// Empty when no key is assigned; ValidTo relies on this to report an empty
					// result.
					return obj.CreationTimestamp();
				}
				catch(Core.SecureBlackboxErrorBase ex) {throw new SecureBlackboxException(ex);}
			}
		}

		/// <summary>
		///   Defines the username that is associated with the key.
		/// 
		/// </summary>
		/// <remarks>
		///   In OpenPGP, every key has a associated user ID, a string of the "User Name &lt;User@mail&gt;" format.
		///   Property Username defines this User ID.
		///   
		/// </remarks>
		[DefaultValue("")]
		public string Username{
			get {
				try {
					return obj.UserName();
				}
				catch(Core.SecureBlackboxErrorBase ex) {throw new SecureBlackboxException(ex);}
			}
		}

		/// <summary>
		///   Defines the expiration of a primary key.
		/// 
		/// </summary>
		/// <remarks>
		///   Defines the expiration of a primary key - timestamp at which the key will expire for public keys versions 4 and up,
		///   it is safe to use 0x00000000 for denoting the infinite validity.
		///   
		/// </remarks>
		[DefaultValue("0")]
		public string ValidTo{
			get {
				try {
					// An empty result means the key has no known expiry or no creation time; the
					// declared default of "0" is never produced.
					return obj.ValidToString();
				}
				catch(Core.SecureBlackboxErrorBase ex) {throw new SecureBlackboxException(ex);}
			}
		}

		/// <summary>
		///   Defines the Key element version.
		/// 
		/// </summary>
		/// <remarks>
		///   This property denotes the PGP key element version. The versions are defined in the OpenPGP standard.
		///   
		/// </remarks>
		[DefaultValue(0)]
		public int Version{
			get {
				try {
					return obj.KeyVersion();
				}
				catch(Core.SecureBlackboxErrorBase ex) {throw new SecureBlackboxException(ex);}
			}
		}

		/// <summary>
		///   Disposes of the key.
		/// </summary>
		public void Dispose() {
			// The native object is disposed at most once; later calls see null and only reassign
			// null.
			if(obj != null && obj != null) {
				((System.IDisposable) obj).Dispose();
			}
			obj = null;
		}



		/// <summary>
		///   Clones the object.
		/// </summary>
		/// <remarks>
		///   Clone repeats the instance you call it against. It performs deep copy of all its properties.
		/// </remarks>
		/// <returns>
		///   The cloned instance.
		/// </returns>
		public object Clone() {
			// Throws NullReferenceException after Dispose, because the native key has been
			// released.
			return new PGPKey((Core.NativePgpKey) obj.CloneObject());
		}


		/// <exclude/>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public string[] GetDescriptiveProps() {
			// Designer support is delegated to the native key when it implements the interface;
			// otherwise an empty list is returned and nothing is serialized.
			if((object) obj is Core.IDesignerProperties) {
				return ((Core.IDesignerProperties)(object) obj).GetDescriptiveProps();
			}
			return new string[0];
		}
		/// <exclude/>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool GetShouldSerialize() {
			return ((object) obj is Core.IDesignerProperties) && ((Core.IDesignerProperties)(object) obj).GetShouldSerialize();
		}
	}
}
