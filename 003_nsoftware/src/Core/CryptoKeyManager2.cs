/*
 * Manages one cryptographic key and one certificate for a component. It loads keys from bytes,
 * streams, files, JSON web keys or a certificate, generates or derives new keys, exports them as
 * JSON, PEM or DER-style output, and reads or writes single key values by name. Each import,
 * generation or derivation builds a temporary key-material object, replays the queued name=value
 * pairs in FKeyParams onto it through SetupKeyParams, and hands it to the current holder with
 * AssignKey before disposing the temporary. Within this class CurrentHolder is either null or the
 * owned DefaultHolder, and the loaders bind it to DefaultHolder on first use. Passwords come from
 * the caller or, when empty, from ReadPassword, which asks the owner through IPasswordEvents2;
 * derivation and export settings are read and written by case-insensitive name through GetConfig
 * and SetConfig.
 */
namespace Core
{
/// <summary>
/// Holds one key and one certificate for its owner. In the methods below, keyType 1 means the
/// public part, 2 the secret part, and any other value tries the secret part first. Format 4
/// selects JSON web key handling and 3 PEM handling; other values take the raw, DER-style or
/// automatic paths described at each method.
/// </summary>
[TypeInfoAttribute("CryptoKeyManager", 5378, "")]
public class CryptoKeyManager2 : ProviderSettings
{
	/// <summary>
	/// Delegate list kept by the PasswordNeeded add and remove accessors. ReadPassword does not
	/// read this list; it prompts through PasswordProvider.
	/// </summary>
	protected internal PasswordNeededEvent PasswordNeededHandler;
	/// <summary>
	/// Owned key holder created in the constructor. SetKey copies into it instead of keeping the
	/// caller's object, and SetKey(null) replaces it with a fresh empty instance.
	/// </summary>
	protected internal CryptoKey2 DefaultHolder;
	/// <summary>
	/// In this class's code this is either null or DefaultHolder. The loaders, GenerateKey and
	/// DeriveKey point it at DefaultHolder when it is null before they assign a key.
	/// </summary>
	protected internal CryptoKey2 CurrentHolder;
	/// <summary>
	/// Owned certificate holder; SetCertificate copies into it in the same way SetKey copies into
	/// DefaultHolder.
	/// </summary>
	protected internal CertificateEntry DefaultCertificateHolder;
	/// <summary>
	/// Null or DefaultCertificateHolder. Exporting a key to a certificate and importing from one
	/// both require it, its native certificate and that certificate's KeyMaterial to be non-null.
	/// </summary>
	protected internal CertificateEntry CurrentCertificate;
	/// <summary>
	/// Crypto provider passed to every key-material constructor in this class; the constructor and
	/// ResetToDefaults set it to null.
	/// </summary>
	protected internal SBCryptoProv.TElCustomCryptoProvider Prov;
	/// <summary>
	/// Queued "name=value" strings recorded by SetKeyParameter or SetKeyPropertyBytes while no key
	/// is loaded. SetupKeyParams replays them, in order, onto every new key material, and only
	/// ResetState or ResetToDefaults clear them.
	/// </summary>
	protected internal SBStringList.TElStringList FKeyParams;
	/// <summary>
	/// Set in the constructor when the owner implements IPasswordEvents2; while it is null,
	/// ReadPassword returns an empty string.
	/// </summary>
	protected internal IPasswordEvents2 PasswordProvider;
	/// <summary>
	/// Iteration count passed to both derivation paths in DeriveKey; SetDeriveIterations stores the
	/// value as given.
	/// </summary>
	protected internal int DeriveIterations;
	/// <summary>
	/// Chooses between the PKCS#5 v2 instance call and the static DeriveKeyMaterial path in
	/// DeriveKey; defaults to kdaPKCS5v2.
	/// </summary>
	protected internal SBSymmetricCrypto.TSBKeyDerivationAlgorithm FDerivationAlgorithm;
	/// <summary>
	/// Digest id passed to both derivation calls in DeriveKey. It is reset to 29441 and changed
	/// through SetHmacAlgorithm or the HMACAlgorithm config.
	/// </summary>
	protected internal int HmacAlgorithm;
	/// <summary>
	/// Per-instance Argon2 memory cost. DeriveKey copies it into the library-wide global only for
	/// the duration of one derivation.
	/// </summary>
	protected internal int Argon2MemoryCost;
	/// <summary>
	/// Per-instance Argon2 parallelism, swapped into its global together with Argon2MemoryCost.
	/// </summary>
	protected internal int Argon2Parallelism;
	/// <summary>
	/// Stored and returned through the TempPath config setting.
	/// </summary>
	protected internal string TempPath;
	/// <summary>
	/// Copied to EC key material's UseStandardFormat before PEM or DER-style export.
	/// </summary>
	protected internal bool UseStandardKeyFormat;
	/// <summary>
	/// Copied to EC key material's SaveKeyParams before PEM or DER-style export.
	/// </summary>
	protected internal bool SaveKeyParameters;
	/// <summary>
	/// Symmetric algorithm name for PEM output. When it is non-empty, its id is set as PEMAlgorithm
	/// on RSA, DSA, EC and EdDSA keys during PEM export.
	/// </summary>
	protected internal string PemAlgorithm;

	/// <summary>
	/// Returns the manager to its defaults without reallocating anything. Both owned holders are
	/// reset in place, both current pointers become null and the queued key parameters are dropped.
	/// Prov is left as it was, unlike ResetToDefaults. Because it dereferences the owned holders
	/// and the list, the constructor must create them before calling it.
	/// </summary>
	internal void ResetState()
	{
		this.DefaultHolder.ResetState();
		this.CurrentHolder = null;
		this.DefaultCertificateHolder.Reset();
		this.CurrentCertificate = null;
		this.FKeyParams.Clear();
		// Defaults are read from library globals at reset time, so a later change to those globals
		// affects only managers reset after it.
		this.DeriveIterations = SBSymmetricCrypto.__Global.G_DefDeriveKeyIterations;
		this.FDerivationAlgorithm = SBSymmetricCrypto.TSBKeyDerivationAlgorithm.kdaPKCS5v2;
		this.HmacAlgorithm = 29441;
		this.Argon2MemoryCost = SBSymmetricCrypto.__Global.G_Argon2MemoryCost;
		this.Argon2Parallelism = SBSymmetricCrypto.__Global.G_Argon2Parallelism;
		this.TempPath = "";
		this.UseStandardKeyFormat = false;
		this.SaveKeyParameters = false;
		this.PemAlgorithm = "";
	}

	/// <summary>
	/// Replays each queued entry onto NKey by splitting it at the first '='. For example,
	/// "SaltSize=32" yields the name "SaltSize" and the value "32". Entries with no '=' are
	/// skipped. Calls pass Silent as true, so names the key type does not support are ignored, but
	/// an unsupported key type still throws. Entries are applied in list order, so a later entry
	/// for the same name overwrites an earlier one.
	/// </summary>
	protected internal void SetupKeyParams(SBCustomCrypto.TElKeyMaterial NKey)
	{
		int count = this.FKeyParams.Count;
		for (int i = 0; i < count; i++)
		{
			string keyParam = this.FKeyParams[i];
			// Only the first '=' splits, so a value may itself contain '=': "a=b=c" gives the name
			// "a" and the value "b=c".
			int p = ValueUtilities.IndexOfOrdinal(keyParam, "=");
			if (p >= ValueUtilities.Zero())
				this.InternalSetKeyParam(NKey, ValueUtilities.SubstringSafe(keyParam, ValueUtilities.Zero(), p - ValueUtilities.Zero()), ValueUtilities.SubstringFrom(keyParam, p + 1), true);
		}
	}

	/// <summary>
	/// Applies one named value to NKey. It first checks for the name ProviderName, which is valid
	/// for any key, then dispatches on the runtime type of the key material, then compares names
	/// case-insensitively. Each branch converts Value with the converter's ParseIntValue,
	/// ParseBoolValue or ParseBytesValue, or with FormatRaw for text. With Silent false an unknown
	/// name throws code 1048580; with Silent true it is ignored. An unrecognised key type throws
	/// code 1048578 whatever Silent is.
	/// </summary>
	protected internal void InternalSetKeyParam(SBCustomCrypto.TElKeyMaterial NKey, string Name, string Value, bool Silent)
	{
		// Checked before the type tests, so ProviderName is accepted for public-key, symmetric and
		// HMAC material alike.
		if (ValueUtilities.EqualsIgnoreCase(Name, "ProviderName"))
			NKey.ProviderName = GetConverter().FormatRaw(Value);
		else if (NKey is SBPublicKeyCrypto.TElPublicKeyMaterial publicKey)
		{
			// CNGKeyHandle applies to every public-key type and falls back to 0 when Value does
			// not parse.
			if (ValueUtilities.EqualsIgnoreCase(Name, "CNGKeyHandle"))
				publicKey.CNGKeyHandle = GetConverter().ParseIntValueOr(Value, 0);
			else if (NKey is SBPublicKeyCrypto.TElRSAKeyMaterial rsaKey)
			{
				// RSA settings: StrLabel as text, SaltSize, MGFAlgorithm and TrailerField as
				// integers, and RawPublicKey as a boolean.
				if (ValueUtilities.EqualsIgnoreCase(Name, "StrLabel"))
					rsaKey.StrLabel = GetConverter().FormatRaw(Value);
				else if (ValueUtilities.EqualsIgnoreCase(Name, "SaltSize"))
					rsaKey.SaltSize = GetConverter().ParseIntValue(Value);
				else if (ValueUtilities.EqualsIgnoreCase(Name, "MGFAlgorithm"))
					rsaKey.MGFAlgorithm = GetConverter().ParseIntValue(Value);
				else if (ValueUtilities.EqualsIgnoreCase(Name, "TrailerField"))
					rsaKey.TrailerField = GetConverter().ParseIntValue(Value);
				else if (ValueUtilities.EqualsIgnoreCase(Name, "RawPublicKey"))
					rsaKey.RawPublicKey = GetConverter().ParseBoolValue(Value);
				else if (!Silent)
					ValueUtilities.ThrowWithCode(1048580, "Unsupported key parameter");
			}
			else if (NKey is SBPublicKeyCrypto.TElDSAKeyMaterial dsaKey)
			{
				// DSA accepts StrictKeyValidation as a boolean and P, Q, G, Y and X as byte
				// values.
				if (ValueUtilities.EqualsIgnoreCase(Name, "StrictKeyValidation"))
					dsaKey.StrictKeyValidation = GetConverter().ParseBoolValue(Value);
				else if (ValueUtilities.EqualsIgnoreCase(Name, "P"))
					dsaKey.P = GetConverter().ParseBytesValue(Value);
				else if (ValueUtilities.EqualsIgnoreCase(Name, "Q"))
					dsaKey.Q = GetConverter().ParseBytesValue(Value);
				else if (ValueUtilities.EqualsIgnoreCase(Name, "G"))
					dsaKey.G = GetConverter().ParseBytesValue(Value);
				else if (ValueUtilities.EqualsIgnoreCase(Name, "Y"))
					dsaKey.Y = GetConverter().ParseBytesValue(Value);
				else if (ValueUtilities.EqualsIgnoreCase(Name, "X"))
					dsaKey.X = GetConverter().ParseBytesValue(Value);
				else if (!Silent)
					ValueUtilities.ThrowWithCode(1048580, "Unsupported key parameter");
			}
			else if (NKey is SBPublicKeyCrypto.TElECKeyMaterial ecKey)
			{
				// EC accepts two point-encoding flags, the integer values FieldType, M, K1 to K4,
				// H and Curve, and byte values for the other names. H and Curve are integers while
				// the other single-letter names are bytes.
				if (ValueUtilities.EqualsIgnoreCase(Name, "CompressPoints"))
					ecKey.CompressPoints = GetConverter().ParseBoolValue(Value);
				else if (ValueUtilities.EqualsIgnoreCase(Name, "HybridPoints"))
					ecKey.HybridPoints = GetConverter().ParseBoolValue(Value);
				else if (ValueUtilities.EqualsIgnoreCase(Name, "FieldType"))
					ecKey.FieldType = GetConverter().ParseIntValue(Value);
				else if (ValueUtilities.EqualsIgnoreCase(Name, "M"))
					ecKey.M = GetConverter().ParseIntValue(Value);
				else if (ValueUtilities.EqualsIgnoreCase(Name, "K1"))
					ecKey.K1 = GetConverter().ParseIntValue(Value);
				else if (ValueUtilities.EqualsIgnoreCase(Name, "K2"))
					ecKey.K2 = GetConverter().ParseIntValue(Value);
				else if (ValueUtilities.EqualsIgnoreCase(Name, "K3"))
					ecKey.K3 = GetConverter().ParseIntValue(Value);
				else if (ValueUtilities.EqualsIgnoreCase(Name, "K4"))
					ecKey.K4 = GetConverter().ParseIntValue(Value);
				else if (ValueUtilities.EqualsIgnoreCase(Name, "D"))
					ecKey.D = GetConverter().ParseBytesValue(Value);
				else if (ValueUtilities.EqualsIgnoreCase(Name, "N"))
					ecKey.N = GetConverter().ParseBytesValue(Value);
				else if (ValueUtilities.EqualsIgnoreCase(Name, "H"))
					ecKey.H = GetConverter().ParseIntValue(Value);
				else if (ValueUtilities.EqualsIgnoreCase(Name, "A"))
					ecKey.A = GetConverter().ParseBytesValue(Value);
				else if (ValueUtilities.EqualsIgnoreCase(Name, "B"))
					ecKey.B = GetConverter().ParseBytesValue(Value);
				else if (ValueUtilities.EqualsIgnoreCase(Name, "X"))
					ecKey.X = GetConverter().ParseBytesValue(Value);
				else if (ValueUtilities.EqualsIgnoreCase(Name, "Y"))
					ecKey.Y = GetConverter().ParseBytesValue(Value);
				else if (ValueUtilities.EqualsIgnoreCase(Name, "Q"))
					ecKey.Q = GetConverter().ParseBytesValue(Value);
				else if (ValueUtilities.EqualsIgnoreCase(Name, "QX"))
					ecKey.QX = GetConverter().ParseBytesValue(Value);
				else if (ValueUtilities.EqualsIgnoreCase(Name, "QY"))
					ecKey.QY = GetConverter().ParseBytesValue(Value);
				else if (ValueUtilities.EqualsIgnoreCase(Name, "Base"))
					ecKey.Base = GetConverter().ParseBytesValue(Value);
				else if (ValueUtilities.EqualsIgnoreCase(Name, "P"))
					ecKey.P = GetConverter().ParseBytesValue(Value);
				else if (ValueUtilities.EqualsIgnoreCase(Name, "Curve"))
					ecKey.Curve = GetConverter().ParseIntValue(Value);
				else if (ValueUtilities.EqualsIgnoreCase(Name, "CurveOID"))
					ecKey.CurveOID = GetConverter().ParseBytesValue(Value);
				else if (ValueUtilities.EqualsIgnoreCase(Name, "Seed"))
					ecKey.Seed = GetConverter().ParseBytesValue(Value);
				else if (!Silent)
					ValueUtilities.ThrowWithCode(1048580, "Unsupported key parameter");
			}
			else if (NKey is SBPublicKeyCrypto.TElDHKeyMaterial dhKey)
			{
				// DH takes the byte values P, G, X, Y and PeerY, plus the PreserveGroupParameters
				// flag.
				if (ValueUtilities.EqualsIgnoreCase(Name, "P"))
					dhKey.P = GetConverter().ParseBytesValue(Value);
				else if (ValueUtilities.EqualsIgnoreCase(Name, "G"))
					dhKey.G = GetConverter().ParseBytesValue(Value);
				else if (ValueUtilities.EqualsIgnoreCase(Name, "X"))
					dhKey.X = GetConverter().ParseBytesValue(Value);
				else if (ValueUtilities.EqualsIgnoreCase(Name, "Y"))
					dhKey.Y = GetConverter().ParseBytesValue(Value);
				else if (ValueUtilities.EqualsIgnoreCase(Name, "PeerY"))
					dhKey.PeerY = GetConverter().ParseBytesValue(Value);
				else if (ValueUtilities.EqualsIgnoreCase(Name, "PreserveGroupParameters"))
					dhKey.PreserveGroupParameters = GetConverter().ParseBoolValue(Value);
				else if (!Silent)
					ValueUtilities.ThrowWithCode(1048580, "Unsupported key parameter");
			}
			else if (NKey is SBPublicKeyCrypto.TElElGamalKeyMaterial elGamalKey)
			{
				// ElGamal takes P, G, X and Y as bytes.
				if (ValueUtilities.EqualsIgnoreCase(Name, "P"))
					elGamalKey.P = GetConverter().ParseBytesValue(Value);
				else if (ValueUtilities.EqualsIgnoreCase(Name, "G"))
					elGamalKey.G = GetConverter().ParseBytesValue(Value);
				else if (ValueUtilities.EqualsIgnoreCase(Name, "X"))
					elGamalKey.X = GetConverter().ParseBytesValue(Value);
				else if (ValueUtilities.EqualsIgnoreCase(Name, "Y"))
					elGamalKey.Y = GetConverter().ParseBytesValue(Value);
				else if (!Silent)
					ValueUtilities.ThrowWithCode(1048580, "Unsupported key parameter");
			}
			else if (NKey is SBPublicKeyCrypto.TElSRPKeyMaterial)
			{
				// SRP material has no settable names here beyond ProviderName and CNGKeyHandle, so
				// any other name is ignored or rejected according to Silent.
				if (!Silent)
					ValueUtilities.ThrowWithCode(1048580, "Unsupported key parameter");
			}
			else if (NKey is SBPublicKeyCrypto.TElEdDSAKeyMaterial edDsaKey)
			{
				// EdDSA takes the validation flag and the PublicShare and SecretShare byte
				// strings.
				if (ValueUtilities.EqualsIgnoreCase(Name, "StrictKeyValidation"))
					edDsaKey.StrictKeyValidation = GetConverter().ParseBoolValue(Value);
				else if (ValueUtilities.EqualsIgnoreCase(Name, "PublicShare"))
					edDsaKey.PublicShare = GetConverter().ParseBytesValue(Value);
				else if (ValueUtilities.EqualsIgnoreCase(Name, "SecretShare"))
					edDsaKey.SecretShare = GetConverter().ParseBytesValue(Value);
				else if (!Silent)
					ValueUtilities.ThrowWithCode(1048580, "Unsupported key parameter");
			}
			else if (NKey is SBPublicKeyCrypto.TElMLDSAKeyMaterial mlDsaKey)
			{
				// ML-DSA also accepts Algorithm, a parameter-set name mapped to an id and then to
				// an OID. It accepts SecretKeyFormat too, parsed by ParseMlDsaSecretKeyFormat,
				// which throws on unknown text even when Silent is set.
				if (ValueUtilities.EqualsIgnoreCase(Name, "StrictKeyValidation"))
					mlDsaKey.StrictKeyValidation = GetConverter().ParseBoolValue(Value);
				else if (ValueUtilities.EqualsIgnoreCase(Name, "PublicShare"))
					mlDsaKey.PublicShare = GetConverter().ParseBytesValue(Value);
				else if (ValueUtilities.EqualsIgnoreCase(Name, "SecretShare"))
					mlDsaKey.SecretShare = GetConverter().ParseBytesValue(Value);
				else if (ValueUtilities.EqualsIgnoreCase(Name, "Seed"))
					mlDsaKey.Seed = GetConverter().ParseBytesValue(Value);
				else if (ValueUtilities.EqualsIgnoreCase(Name, "Algorithm"))
					mlDsaKey.AlgorithmOID = SBConstants.__Global.GetOIDByAlgorithm(CryptoHelpers.GetMlDsaParameterId(GetConverter().FormatRaw(Value)));
				else if (ValueUtilities.EqualsIgnoreCase(Name, "SecretKeyFormat"))
					mlDsaKey.SecretKeyFormat = this.ParseMlDsaSecretKeyFormat(Value);
				else if (!Silent)
					ValueUtilities.ThrowWithCode(1048580, "Unsupported key parameter");
			}
			else if (NKey is SBPublicKeyCrypto.TElMLKEMKeyMaterial mlKemKey)
			{
				// ML-KEM mirrors the ML-DSA branch, using the ML-KEM parameter-id lookup and
				// secret-format parser.
				if (ValueUtilities.EqualsIgnoreCase(Name, "StrictKeyValidation"))
					mlKemKey.StrictKeyValidation = GetConverter().ParseBoolValue(Value);
				else if (ValueUtilities.EqualsIgnoreCase(Name, "PublicShare"))
					mlKemKey.PublicShare = GetConverter().ParseBytesValue(Value);
				else if (ValueUtilities.EqualsIgnoreCase(Name, "SecretShare"))
					mlKemKey.SecretShare = GetConverter().ParseBytesValue(Value);
				else if (ValueUtilities.EqualsIgnoreCase(Name, "Seed"))
					mlKemKey.Seed = GetConverter().ParseBytesValue(Value);
				else if (ValueUtilities.EqualsIgnoreCase(Name, "Algorithm"))
					mlKemKey.AlgorithmOID = SBConstants.__Global.GetOIDByAlgorithm(CryptoHelpers.GetMlKemParameterId(GetConverter().FormatRaw(Value)));
				else if (ValueUtilities.EqualsIgnoreCase(Name, "SecretKeyFormat"))
					mlKemKey.SecretKeyFormat = this.ParseMlKemSecretKeyFormat(Value);
				else if (!Silent)
					ValueUtilities.ThrowWithCode(1048580, "Unsupported key parameter");
			}
			else if (NKey is SBPublicKeyCrypto.TElGOST94KeyMaterial gost94Key)
			{
				// GOST 94 takes Y, X and three parameter-set byte strings.
				if (ValueUtilities.EqualsIgnoreCase(Name, "Y"))
					gost94Key.Y = GetConverter().ParseBytesValue(Value);
				else if (ValueUtilities.EqualsIgnoreCase(Name, "X"))
					gost94Key.X = GetConverter().ParseBytesValue(Value);
				else if (ValueUtilities.EqualsIgnoreCase(Name, "ParamSet"))
					gost94Key.ParamSet = GetConverter().ParseBytesValue(Value);
				else if (ValueUtilities.EqualsIgnoreCase(Name, "DigestParamSet"))
					gost94Key.DigestParamSet = GetConverter().ParseBytesValue(Value);
				else if (ValueUtilities.EqualsIgnoreCase(Name, "EncryptionParamSet"))
					gost94Key.EncryptionParamSet = GetConverter().ParseBytesValue(Value);
				else if (!Silent)
					ValueUtilities.ThrowWithCode(1048580, "Unsupported key parameter");
			}
			else if (NKey is SBPublicKeyCrypto.TElGOST2001KeyMaterial gost2001Key)
			{
				// GOST 2001 takes Q, D and the same three parameter-set byte strings.
				if (ValueUtilities.EqualsIgnoreCase(Name, "Q"))
					gost2001Key.Q = GetConverter().ParseBytesValue(Value);
				else if (ValueUtilities.EqualsIgnoreCase(Name, "D"))
					gost2001Key.D = GetConverter().ParseBytesValue(Value);
				else if (ValueUtilities.EqualsIgnoreCase(Name, "ParamSet"))
					gost2001Key.ParamSet = GetConverter().ParseBytesValue(Value);
				else if (ValueUtilities.EqualsIgnoreCase(Name, "DigestParamSet"))
					gost2001Key.DigestParamSet = GetConverter().ParseBytesValue(Value);
				else if (ValueUtilities.EqualsIgnoreCase(Name, "EncryptionParamSet"))
					gost2001Key.EncryptionParamSet = GetConverter().ParseBytesValue(Value);
				else if (!Silent)
					ValueUtilities.ThrowWithCode(1048580, "Unsupported key parameter");
			}
			else
				ValueUtilities.ThrowWithCode(1048578, "Unsupported key type");
		}
		else if (NKey is SBSymmetricCrypto.TElSymmetricKeyMaterial symmetricKey)
		{
			// Symmetric material accepts only IV.
			if (ValueUtilities.EqualsIgnoreCase(Name, "IV"))
				symmetricKey.IV = GetConverter().ParseBytesValue(Value);
			else if (!Silent)
				ValueUtilities.ThrowWithCode(1048580, "Unsupported key parameter");
		}
		else if (NKey is SBHashFunction.TElHMACKeyMaterial hmacKey)
		{
			// HMAC material accepts only Nonce.
			if (ValueUtilities.EqualsIgnoreCase(Name, "Nonce"))
				hmacKey.Nonce = GetConverter().ParseBytesValue(Value);
			else if (!Silent)
				ValueUtilities.ThrowWithCode(1048580, "Unsupported key parameter");
		}
		else
			ValueUtilities.ThrowWithCode(1048578, "Unsupported key type");
	}

	/// <summary>
	/// Asks the owner for a password through PasswordProvider, passing the prompt and two boxed
	/// out-values and unboxing them afterwards. It returns an empty string when there is no
	/// provider, when the handler leaves the password empty, or when the handler sets the cancel
	/// flag; a password typed before cancelling is discarded. Callers assign the result straight to
	/// a key's Passphrase, so cancelling leads to an attempt with an empty passphrase rather than
	/// stopping the operation.
	/// </summary>
	protected internal string ReadPassword(string prompt)
	{
		bool cancel = false;
		string password = "";
		if (this.PasswordProvider != null)
		{
			// The values are packed so the provider can write back both the password and the
			// cancel flag.
			string[] passwordBox = ValueUtilities.PackString(password);
			bool[] cancelBox = ValueUtilities.PackBool(cancel);
			this.PasswordProvider.FirePasswordNeeded(prompt, passwordBox, cancelBox);
			password = ValueUtilities.UnpackString(passwordBox);
			cancel = ValueUtilities.UnpackBool(cancelBox);
		}
		if (cancel)
			password = "";
		return password;
	}

	/// <summary>
	/// Imports a JSON web key from UTF-8 bytes. A symmetric algorithm name goes to
	/// ImportJwkSymmetric. Public-key id 29697 goes to the RSA importer, and ids 29701, 29702 and
	/// 29705 go to the EC importer. An empty algorithm tries RSA, EC, then symmetric, swallowing
	/// each failure, and throws "Invalid key data" only when all three fail; any other non-empty
	/// name throws "Unsupported key algorithm".
	/// </summary>
	protected internal void ImportKeyData(byte[] data, string algorithm, int keyType, string password)
	{
		// The state struct carries the caller's password and this instance into the static JWK
		// helpers, which call ReadPassword through Owner when the password is empty.
		CryptoKeyManager2.JwkImportState state = default(CryptoKeyManager2.JwkImportState);
		state.Password = password;
		state.Owner = this;
		string json = SBStrUtils.__Global.UTF8ToStr(data);
		int algorithmId = CryptoHelpers.GetSymmetricAlgorithmId(algorithm);
		// 32767 sends control on to the public-key lookup; any other result is treated as a
		// symmetric algorithm id.
		if (algorithmId != 32767)
			ImportJwkSymmetric(ref state, json);
		else
		{
			algorithmId = CryptoHelpers.GetPublicKeyAlgorithmId(algorithm);
			if (algorithmId == 29697)
				ImportJwkRsa(ref state, json, keyType);
			else if ((algorithmId == 29701) || (algorithmId == 29702) || (algorithmId == 29705))
				ImportJwkEc(ref state, json, keyType);
			else if (SBStrUtils.__Global.StringIsEmpty(algorithm))
			{
				// Each attempt made with an empty password calls ReadPassword again, so the user
				// can be prompted up to three times.
				bool imported = false;
				try
				{
					ImportJwkRsa(ref state, json, keyType);
					imported = true;
				}
				catch (System.Exception) { }
				if (!imported)
				{
					try
					{
						ImportJwkEc(ref state, json, keyType);
						imported = true;
					}
					catch (System.Exception) { }
					if (!imported)
					{
						try
						{
							ImportJwkSymmetric(ref state, json);
							imported = true;
						}
						catch (System.Exception) { }
						if (!imported)
							ValueUtilities.ThrowWithCode(1048580, "Invalid key data");
					}
				}
			}
			else
				ValueUtilities.ThrowWithCode(1048580, "Unsupported key algorithm");
		}
	}

	/// <summary>
	/// Loads RSA material into the current holder. The passphrase is always set, from password or
	/// from ReadPassword, even for keyType 1. keyType 1 tries LoadPublic and, if that throws, flips
	/// RawPublicKey and tries once more; a second failure propagates. keyType 2 loads only the
	/// secret part, and any other value tries the secret part, then the public part, then the
	/// public part with RawPublicKey flipped. If every attempt fails, AssignKey is never reached
	/// and the holder keeps its previous key.
	/// </summary>
	protected internal void LoadRsaKey(byte[] data, int keyType, string password)
	{
		SBPublicKeyCrypto.TElRSAKeyMaterial key = new SBPublicKeyCrypto.TElRSAKeyMaterial(this.Prov);
		try
		{
			// Queued parameters are applied before loading, so a queued RawPublicKey decides the
			// encoding of the first attempt.
			this.SetupKeyParams(key);
			// A null array is passed to the loader with length 0 rather than rejected here.
			int length = data != null ? data.Length : 0;
			if (!string.IsNullOrEmpty(password))
				key.Passphrase = password;
			else
				key.Passphrase = this.ReadPassword("Read password for key file");
			bool loaded;
			switch (keyType)
			{
				case 1:
					loaded = false;
					try
					{
						key.LoadPublic(data, 0, length);
						loaded = true;
					}
					catch (System.Exception) { }
					if (!loaded)
					{
						// Flipping RawPublicKey, rather than setting it, makes the retry use
						// whichever encoding the first attempt did not.
						key.RawPublicKey = !key.RawPublicKey;
						key.LoadPublic(data, 0, length);
					}
					break;
				case 2:
					key.LoadSecret(data, 0, length);
					break;
				default:
					loaded = false;
					try
					{
						key.LoadSecret(data, 0, length);
						loaded = true;
					}
					catch (System.Exception) { }
					if (!loaded)
					{
						try
						{
							key.LoadPublic(data, 0, length);
							loaded = true;
						}
						catch (System.Exception) { }
						if (!loaded)
						{
							key.RawPublicKey = !key.RawPublicKey;
							key.LoadPublic(data, 0, length);
						}
					}
					break;
			}
			// On first use the manager binds CurrentHolder to the owned DefaultHolder.
			if (this.CurrentHolder == null)
				this.CurrentHolder = this.DefaultHolder;
			this.CurrentHolder.AssignKey(key);
		}
		finally
		{
			// DisposeAndNull takes an object by reference, so the key is moved into an object
			// local, disposed and nulled there, and the null is cast back. The temporary is
			// disposed whether or not loading succeeded, so AssignKey is the only point where its
			// content reaches the holder.
			object disposable = key;
			ValueUtilities.DisposeAndNull(ref disposable);
			key = (SBPublicKeyCrypto.TElRSAKeyMaterial) disposable;
		}
	}

	/// <summary>
	/// Loads DSA material like LoadRsaKey but without the RawPublicKey retry. keyType 1 loads the
	/// public part only and 2 the secret part only; other values try the secret part and fall back
	/// to the public part, whose failure propagates.
	/// </summary>
	protected internal void LoadDsaKey(byte[] data, int keyType, string password)
	{
		SBPublicKeyCrypto.TElDSAKeyMaterial key = new SBPublicKeyCrypto.TElDSAKeyMaterial(this.Prov);
		try
		{
			this.SetupKeyParams(key);
			int length = data != null ? data.Length : 0;
			// The passphrase is set before the keyType switch, so a public-only load can also
			// prompt.
			if (!string.IsNullOrEmpty(password))
				key.Passphrase = password;
			else
				key.Passphrase = this.ReadPassword("Read password for key file");
			switch (keyType)
			{
				case 1:
					key.LoadPublic(data, 0, length);
					break;
				case 2:
					key.LoadSecret(data, 0, length);
					break;
				default:
					bool loaded = true;
					try
					{
						key.LoadSecret(data, 0, length);
					}
					catch (System.Exception)
					{
						loaded = false;
					}
					if (!loaded)
						key.LoadPublic(data, 0, length);
					break;
			}
			if (this.CurrentHolder == null)
				this.CurrentHolder = this.DefaultHolder;
			this.CurrentHolder.AssignKey(key);
		}
		finally
		{
			object disposable = key;
			ValueUtilities.DisposeAndNull(ref disposable);
			key = (SBPublicKeyCrypto.TElDSAKeyMaterial) disposable;
		}
	}

	/// <summary>
	/// Loads EdDSA material; unlike RSA and DSA, the passphrase is set only on the secret and
	/// fallback paths, so keyType 1 never prompts. If the holder already holds EdDSA material,
	/// loading only the public part into a holder that has a secret part merges just the public
	/// share, and loading only the secret part into a holder that has a public part merges just the
	/// secret share. This lets a pair be built from two files; every other case replaces the held
	/// key.
	/// </summary>
	protected internal void LoadEdDsaKey(byte[] data, int keyType, string password)
	{
		SBPublicKeyCrypto.TElEdDSAKeyMaterial key = new SBPublicKeyCrypto.TElEdDSAKeyMaterial(this.Prov);
		try
		{
			this.SetupKeyParams(key);
			int length = data != null ? data.Length : 0;
			switch (keyType)
			{
				case 1:
					key.LoadPublic(data, 0, length);
					break;
				case 2:
					if (!string.IsNullOrEmpty(password))
						key.Passphrase = password;
					else
						key.Passphrase = this.ReadPassword("Read password for key file");
					key.LoadSecret(data, 0, length);
					break;
				default:
					bool loaded = true;
					if (!string.IsNullOrEmpty(password))
						key.Passphrase = password;
					else
						key.Passphrase = this.ReadPassword("Read password for key file");
					try
					{
						key.LoadSecret(data, 0, length);
					}
					catch (System.Exception)
					{
						loaded = false;
					}
					if (!loaded)
						key.LoadPublic(data, 0, length);
					break;
			}
			if (this.CurrentHolder == null)
				this.CurrentHolder = this.DefaultHolder;
			// Merging requires both the holder's algorithm string "EDDSA" and EdDSA material in
			// FKey; otherwise AssignKey replaces the key.
			if ((this.CurrentHolder.Algorithm == "EDDSA") && (this.CurrentHolder.FKey is SBPublicKeyCrypto.TElEdDSAKeyMaterial existing))
			{
				// For example, after a secret file is loaded with keyType 2, loading a public file
				// with keyType 1 copies only PublicShare into the held key and keeps its
				// SecretShare.
				if ((keyType == 1) && this.CurrentHolder.IsSecretKeyPresent())
					existing.PublicShare = key.PublicShare;
				else if ((keyType == 2) && this.CurrentHolder.IsPublicKeyPresent())
					existing.SecretShare = key.SecretShare;
				else
					this.CurrentHolder.AssignKey(key);
			}
			else
				this.CurrentHolder.AssignKey(key);
		}
		finally
		{
			object disposable = key;
			ValueUtilities.DisposeAndNull(ref disposable);
			key = (SBPublicKeyCrypto.TElEdDSAKeyMaterial) disposable;
		}
	}

	/// <summary>
	/// Loads ML-DSA material with the same passphrase and merge rules as LoadEdDsaKey. Merging a
	/// secret part also carries Seed and SecretKeyFormat, so the held key's seed and format match
	/// the new SecretShare.
	/// </summary>
	protected internal void LoadMlDsaKey(byte[] data, int keyType, string password)
	{
		SBPublicKeyCrypto.TElMLDSAKeyMaterial key = new SBPublicKeyCrypto.TElMLDSAKeyMaterial(this.Prov);
		try
		{
			this.SetupKeyParams(key);
			int length = data != null ? data.Length : 0;
			switch (keyType)
			{
				case 1:
					key.LoadPublic(data, 0, length);
					break;
				case 2:
					if (!string.IsNullOrEmpty(password))
						key.Passphrase = password;
					else
						key.Passphrase = this.ReadPassword("Read password for key file");
					key.LoadSecret(data, 0, length);
					break;
				default:
					bool loaded = true;
					if (!string.IsNullOrEmpty(password))
						key.Passphrase = password;
					else
						key.Passphrase = this.ReadPassword("Read password for key file");
					try
					{
						key.LoadSecret(data, 0, length);
					}
					catch (System.Exception)
					{
						loaded = false;
					}
					if (!loaded)
						key.LoadPublic(data, 0, length);
					break;
			}
			if (this.CurrentHolder == null)
				this.CurrentHolder = this.DefaultHolder;
			// The holder's algorithm string must be "ML-DSA" for a merge to happen.
			if ((this.CurrentHolder.Algorithm == "ML-DSA") && (this.CurrentHolder.FKey is SBPublicKeyCrypto.TElMLDSAKeyMaterial existing))
			{
				if ((keyType == 1) && this.CurrentHolder.IsSecretKeyPresent())
					existing.PublicShare = key.PublicShare;
				else if ((keyType == 2) && this.CurrentHolder.IsPublicKeyPresent())
				{
					existing.SecretShare = key.SecretShare;
					existing.Seed = key.Seed;
					existing.SecretKeyFormat = key.SecretKeyFormat;
				}
				else
					this.CurrentHolder.AssignKey(key);
			}
			else
				this.CurrentHolder.AssignKey(key);
		}
		finally
		{
			object disposable = key;
			ValueUtilities.DisposeAndNull(ref disposable);
			key = (SBPublicKeyCrypto.TElMLDSAKeyMaterial) disposable;
		}
	}

	/// <summary>
	/// Loads ML-KEM material, mirroring LoadMlDsaKey but checking for the holder algorithm
	/// "ML-KEM".
	/// </summary>
	protected internal void LoadMlKemKey(byte[] data, int keyType, string password)
	{
		SBPublicKeyCrypto.TElMLKEMKeyMaterial key = new SBPublicKeyCrypto.TElMLKEMKeyMaterial(this.Prov);
		try
		{
			this.SetupKeyParams(key);
			int length = data != null ? data.Length : 0;
			switch (keyType)
			{
				case 1:
					key.LoadPublic(data, 0, length);
					break;
				case 2:
					if (!string.IsNullOrEmpty(password))
						key.Passphrase = password;
					else
						key.Passphrase = this.ReadPassword("Read password for key file");
					key.LoadSecret(data, 0, length);
					break;
				default:
					bool loaded = true;
					if (!string.IsNullOrEmpty(password))
						key.Passphrase = password;
					else
						key.Passphrase = this.ReadPassword("Read password for key file");
					try
					{
						key.LoadSecret(data, 0, length);
					}
					catch (System.Exception)
					{
						loaded = false;
					}
					if (!loaded)
						key.LoadPublic(data, 0, length);
					break;
			}
			if (this.CurrentHolder == null)
				this.CurrentHolder = this.DefaultHolder;
			if ((this.CurrentHolder.Algorithm == "ML-KEM") && (this.CurrentHolder.FKey is SBPublicKeyCrypto.TElMLKEMKeyMaterial existing))
			{
				if ((keyType == 1) && this.CurrentHolder.IsSecretKeyPresent())
					existing.PublicShare = key.PublicShare;
				else if ((keyType == 2) && this.CurrentHolder.IsPublicKeyPresent())
				{
					existing.SecretShare = key.SecretShare;
					existing.Seed = key.Seed;
					existing.SecretKeyFormat = key.SecretKeyFormat;
				}
				else
					this.CurrentHolder.AssignKey(key);
			}
			else
				this.CurrentHolder.AssignKey(key);
		}
		finally
		{
			object disposable = key;
			ValueUtilities.DisposeAndNull(ref disposable);
			key = (SBPublicKeyCrypto.TElMLKEMKeyMaterial) disposable;
		}
	}

	/// <summary>
	/// Loads EC material after setting Curve from the curve name, so data that does not carry its
	/// own curve can still be read. keyType 2 tries the secret part with UseStandardFormat true and
	/// then false, rethrowing only the second failure. The fallback path for other key types leaves
	/// that flag as it is.
	/// </summary>
	protected internal void LoadEcKey(byte[] data, string curve, string schemeParams, int keyType, string password)
	{
		SBPublicKeyCrypto.TElECKeyMaterial key = new SBPublicKeyCrypto.TElECKeyMaterial(this.Prov);
		try
		{
			this.SetupKeyParams(key);
			int length = data != null ? data.Length : 0;
			if (!string.IsNullOrEmpty(password))
				key.Passphrase = password;
			else
				key.Passphrase = this.ReadPassword("Read password for key file");
			// Curve is set after SetupKeyParams, so the curve argument overrides a queued Curve
			// parameter.
			key.Curve = CryptoHelpers.FindEcCurveId(curve);
			switch (keyType)
			{
				case 1:
					key.LoadPublic(data, 0, length);
					break;
				case 2:
					// There are two attempts: attempt 0 uses the standard format and attempt 1
					// does not. The break leaves the loop on the first success.
					for (int attempt = 0; attempt <= 1; attempt++)
					{
						key.UseStandardFormat = (attempt == 0);
						try
						{
							key.LoadSecret(data, 0, length);
							break;
						}
						catch (System.Exception)
						{
							// Only the last attempt's exception escapes; the first one is
							// discarded.
							if (attempt == 1)
								throw;
						}
					}
					break;
				default:
					bool loaded = true;
					try
					{
						key.LoadSecret(data, 0, length);
					}
					catch (System.Exception)
					{
						loaded = false;
					}
					if (!loaded)
						key.LoadPublic(data, 0, length);
					break;
			}
			if (this.CurrentHolder == null)
				this.CurrentHolder = this.DefaultHolder;
			this.CurrentHolder.AssignKey(key);
		}
		finally
		{
			object disposable = key;
			ValueUtilities.DisposeAndNull(ref disposable);
			key = (SBPublicKeyCrypto.TElECKeyMaterial) disposable;
		}
	}

	/// <summary>
	/// Dispatches by public-key algorithm id to the matching loader; this is the path for format 3
	/// and for data recognised as PEM. Ids 29701 and 29702 reach LoadEcKey here, while
	/// ImportKeyAuto also routes 29705 there. An empty algorithm tries RSA, DSA, then EC,
	/// swallowing failures, and throws "Invalid key data" when none loads. Any other name,
	/// including a symmetric one, throws "Unsupported key algorithm".
	/// </summary>
	protected internal void ImportKeyByAlgorithm(byte[] data, string algorithm, string curve, string schemeParams, int keyType, string password)
	{
		int algorithmId = CryptoHelpers.GetPublicKeyAlgorithmId(algorithm);
		if (algorithmId == 29697)
			this.LoadRsaKey(data, keyType, password);
		else if (algorithmId == 29698)
			this.LoadDsaKey(data, keyType, password);
		else if (algorithmId == 29707)
			this.LoadEdDsaKey(data, keyType, password);
		else if (algorithmId == 29708)
			this.LoadMlDsaKey(data, keyType, password);
		else if (algorithmId == 29709)
			this.LoadMlKemKey(data, keyType, password);
		else if ((algorithmId == 29702) || (algorithmId == 29701))
			this.LoadEcKey(data, curve, schemeParams, keyType, password);
		else if (SBStrUtils.__Global.StringIsEmpty(algorithm))
		{
			// This order differs from ImportKeyAuto, which tries EC before DSA and adds SRP as a
			// last guess.
			bool imported = false;
			try
			{
				this.LoadRsaKey(data, keyType, password);
				imported = true;
			}
			catch (System.Exception) { }
			if (!imported)
			{
				try
				{
					this.LoadDsaKey(data, keyType, password);
					imported = true;
				}
				catch (System.Exception) { }
				if (!imported)
				{
					try
					{
						this.LoadEcKey(data, curve, schemeParams, keyType, password);
						imported = true;
					}
					catch (System.Exception) { }
					if (!imported)
						ValueUtilities.ThrowWithCode(1048580, "Invalid key data");
				}
			}
		}
		else
			ValueUtilities.ThrowWithCode(1048580, "Unsupported key algorithm");
	}

	/// <summary>
	/// The broadest loader. A non-empty algorithm is looked up as symmetric, then as public key,
	/// then as a digest or hash name for HMAC, each lookup reached only when the previous one
	/// returns 32767. The public-key switch covers every loader in this class, including GOST, DH
	/// and SRP, which take no password. An empty algorithm tries RSA, EC, DSA and SRP in that order
	/// and throws "Invalid key data" if all fail.
	/// </summary>
	protected internal void ImportKeyAuto(byte[] data, string algorithm, string curve, string schemeParams, int keyType, string password)
	{
		if (!SBStrUtils.__Global.StringIsEmpty(algorithm))
		{
			int algorithmId = CryptoHelpers.GetSymmetricAlgorithmId(algorithm);
			// Symmetric bytes may be raw or encoded; LoadSymmetricKey decides by length which one
			// to assume first.
			if (algorithmId != 32767)
				this.LoadSymmetricKey(algorithmId, data);
			else
			{
				algorithmId = CryptoHelpers.GetPublicKeyAlgorithmId(algorithm);
				if (algorithmId != 32767)
				{
					switch (algorithmId)
					{
						case 29697:
							this.LoadRsaKey(data, keyType, password);
							break;
						case 29698:
							this.LoadDsaKey(data, keyType, password);
							break;
						case 29700:
							this.LoadGost94Key(data, keyType);
							break;
						case 29701:
						case 29702:
						case 29705:
							this.LoadEcKey(data, curve, schemeParams, keyType, password);
							break;
						case 29703:
							this.LoadDhKey(data, keyType);
							break;
						case 29704:
							this.LoadSrpKey(data, keyType);
							break;
						case 29706:
							this.LoadGost2001Key(data, keyType);
							break;
						case 29707:
							this.LoadEdDsaKey(data, keyType, password);
							break;
						case 29708:
							this.LoadMlDsaKey(data, keyType, password);
							break;
						case 29709:
							this.LoadMlKemKey(data, keyType, password);
							break;
						default:
							ValueUtilities.ThrowWithCode(1048580, "Unsupported key algorithm");
							break;
					}
				}
				else
				{
					// A name matched only as a digest or hash loads the bytes unchanged as an HMAC
					// key.
					algorithmId = CryptoHelpers.GetDigestAlgorithmId(algorithm);
					if (algorithmId == 32767)
						algorithmId = CryptoHelpers.GetHashAlgorithmId(algorithm);
					if (algorithmId != 32767)
						this.LoadHmacKey(data);
					else
						ValueUtilities.ThrowWithCode(1048580, "Unsupported key algorithm");
				}
			}
		}
		else
		{
			// Each failed attempt is discarded silently; with an empty password, the RSA, EC and
			// DSA attempts can each prompt again.
			bool imported = false;
			try
			{
				this.LoadRsaKey(data, keyType, password);
				imported = true;
			}
			catch (System.Exception) { }
			if (!imported)
			{
				try
				{
					this.LoadEcKey(data, curve, schemeParams, keyType, password);
					imported = true;
				}
				catch (System.Exception) { }
			}
			if (!imported)
			{
				try
				{
					this.LoadDsaKey(data, keyType, password);
					imported = true;
				}
				catch (System.Exception) { }
			}
			if (!imported)
			{
				try
				{
					this.LoadSrpKey(data, keyType);
					imported = true;
				}
				catch (System.Exception) { }
			}
			if (!imported)
				ValueUtilities.ThrowWithCode(1048580, "Invalid key data");
		}
	}

	/// <summary>
	/// Checks a byte length against the allowed range for a symmetric algorithm id. Listed ids have
	/// fixed ranges and any other id uses 1 to 56. Ids 28688 and 28706 are rejected outright in
	/// strict mode and otherwise allow 4 to 56 and 1 to 256. For example, id 28677 passes with 16
	/// bytes and fails with 20; id 28706 with 100 bytes fails strict but passes non-strict.
	/// </summary>
	protected internal bool IsValidSymmetricKeySize(int algorithm, int size, bool strict)
	{
		bool valid = true;
		// These defaults apply to ids not listed in the switch.
		int minSize = 1;
		int maxSize = 56;
		switch (algorithm)
		{
			case 28673:
				minSize = 1;
				maxSize = 32;
				break;
			case 28674:
				minSize = 8;
				maxSize = 8;
				break;
			case 28675:
				minSize = 24;
				maxSize = 24;
				break;
			case 28676:
				minSize = 1;
				maxSize = 16;
				break;
			case 28677:
				minSize = 16;
				maxSize = 16;
				break;
			case 28678:
				minSize = 24;
				maxSize = 24;
				break;
			case 28679:
				minSize = 32;
				maxSize = 32;
				break;
			// In strict mode this id always reports invalid, which makes LoadSymmetricKey try Load
			// before using the bytes directly.
			case 28688:
				if (strict)
				{
					valid = false;
					return valid;
				}
				minSize = 4;
				maxSize = 56;
				break;
			case 28689:
				minSize = 16;
				maxSize = 32;
				break;
			case 28690:
				minSize = 16;
				maxSize = 32;
				break;
			case 28691:
				minSize = 16;
				maxSize = 16;
				break;
			case 28692:
				minSize = 16;
				maxSize = 16;
				break;
			case 28693:
				minSize = 16;
				maxSize = 32;
				break;
			case 28706:
				if (strict)
				{
					valid = false;
					return valid;
				}
				minSize = 1;
				maxSize = 256;
				break;
		}
		if ((size < minSize) || (size > maxSize))
			valid = false;
		return valid;
	}

	/// <summary>
	/// Returns the holder itself, not a copy, so later loads into DefaultHolder are visible through
	/// a reference obtained earlier.
	/// </summary>
	public CryptoKey2 GetKey()
	{
		return this.CurrentHolder;
	}

	/// <summary>
	/// Copies a caller's key into the owned DefaultHolder, so later changes to the caller's object
	/// do not reach the manager. Passing null disposes the owned holder, replaces it with a new
	/// empty one and leaves CurrentHolder null. Passing the object already held as CurrentHolder
	/// does nothing.
	/// </summary>
	public void SetKey(CryptoKey2 value)
	{
		if (((object)value) != ((object)this.CurrentHolder))
		{
			if (StreamUtils.IsNotNull(value))
			{
				this.DefaultHolder.CopyFrom((CloneableItem)value);
				this.CurrentHolder = this.DefaultHolder;
			}
			else
			{
				// Disposing and then immediately reallocating keeps DefaultHolder non-null, which
				// the loaders rely on when they bind CurrentHolder to it.
				object holder = this.DefaultHolder;
				ValueUtilities.DisposeAndNull(ref holder);
				this.DefaultHolder = (CryptoKey2)holder;
				this.DefaultHolder = new CryptoKey2();
				this.CurrentHolder = null;
			}
		}
	}

	public CertificateEntry GetCertificate()
	{
		return this.CurrentCertificate;
	}

	/// <summary>
	/// Applies the same copy-or-reset rules as SetKey to the certificate holder.
	/// </summary>
	public void SetCertificate(CertificateEntry value)
	{
		if (((object)value) != ((object)this.CurrentCertificate))
		{
			if (StreamUtils.IsNotNull(value))
			{
				this.DefaultCertificateHolder.CopyFrom((CloneableItem)value);
				this.CurrentCertificate = this.DefaultCertificateHolder;
			}
			else
			{
				object holder = this.DefaultCertificateHolder;
				ValueUtilities.DisposeAndNull(ref holder);
				this.DefaultCertificateHolder = (CertificateEntry)holder;
				this.DefaultCertificateHolder = new CertificateEntry();
				this.CurrentCertificate = null;
			}
		}
	}

	/// <summary>
	/// Returns the curve name only for EC material. It returns an empty string when no key is
	/// loaded, and null when a non-EC key is loaded, because result keeps its default.
	/// </summary>
	public string GetCurveName()
	{
		string result = default;
		if ((this.CurrentHolder != null) && (this.CurrentHolder.NativeKey != null))
		{
			if (this.CurrentHolder.NativeKey is SBPublicKeyCrypto.TElECKeyMaterial ecKey)
				result = CryptoHelpers.FindEcCurveName(ecKey.Curve);
		}
		else
			result = "";
		return result;
	}

	public string GetEmptyString()
	{
		return "";
	}

	/// <summary>
	/// Converts the stored enum to text through CryptoHelpers for the DerivationAlgorithm config.
	/// </summary>
	public string GetDerivationAlgorithmName()
	{
		return CryptoHelpers.GetDerivationAlgorithmStr(this.FDerivationAlgorithm);
	}

	/// <summary>
	/// Names are compared case-insensitively. PKCS5 and PBKDF2 both select kdaPKCS5v2, and Argon2
	/// and Argon2id both select kdaArgon2id. Any other name throws code 1048580 and leaves the
	/// current algorithm unchanged.
	/// </summary>
	public void SetDerivationAlgorithm(string value)
	{
		if (ValueUtilities.EqualsIgnoreCase(value, "PKCS5") || ValueUtilities.EqualsIgnoreCase(value, "PBKDF2"))
			this.FDerivationAlgorithm = SBSymmetricCrypto.TSBKeyDerivationAlgorithm.kdaPKCS5v2;
		else if (ValueUtilities.EqualsIgnoreCase(value, "BCrypt"))
			this.FDerivationAlgorithm = SBSymmetricCrypto.TSBKeyDerivationAlgorithm.kdaBCrypt;
		else if (ValueUtilities.EqualsIgnoreCase(value, "BCrypt2a"))
			this.FDerivationAlgorithm = SBSymmetricCrypto.TSBKeyDerivationAlgorithm.kdaBCrypt2a;
		else if (ValueUtilities.EqualsIgnoreCase(value, "SCrypt"))
			this.FDerivationAlgorithm = SBSymmetricCrypto.TSBKeyDerivationAlgorithm.kdaSCrypt;
		else if (ValueUtilities.EqualsIgnoreCase(value, "Argon2") || ValueUtilities.EqualsIgnoreCase(value, "Argon2id"))
			this.FDerivationAlgorithm = SBSymmetricCrypto.TSBKeyDerivationAlgorithm.kdaArgon2id;
		else if (ValueUtilities.EqualsIgnoreCase(value, "Argon2i"))
			this.FDerivationAlgorithm = SBSymmetricCrypto.TSBKeyDerivationAlgorithm.kdaArgon2i;
		else if (ValueUtilities.EqualsIgnoreCase(value, "Argon2d"))
			this.FDerivationAlgorithm = SBSymmetricCrypto.TSBKeyDerivationAlgorithm.kdaArgon2d;
		else
			ValueUtilities.ThrowWithCode(1048580, "Invalid derivation algorithm");
	}

	public int GetDeriveIterations()
	{
		return this.DeriveIterations;
	}

	public void SetDeriveIterations(int value)
	{
		this.DeriveIterations = value;
	}

	public string GetHmacAlgorithmName()
	{
		return CryptoHelpers.GetDigestAlgorithmName(this.HmacAlgorithm);
	}

	/// <summary>
	/// Stores whatever id GetDigestAlgorithmId returns for the name.
	/// </summary>
	public void SetHmacAlgorithm(string value)
	{
		this.HmacAlgorithm = CryptoHelpers.GetDigestAlgorithmId(value);
	}

	/// <summary>
	/// Reads settings by case-insensitive name, formats numbers, text and booleans through the
	/// shared converter, and passes unknown names to the base class. PKCS11AlwaysAuthenticate is
	/// read-only here: it reports the loaded public key's AlwaysAuthenticate, or "false" when no
	/// public-key material is loaded.
	/// </summary>
	protected internal override string GetConfig(string name)
	{
		string result;
		if (ValueUtilities.EqualsIgnoreCase(name, "DeriveIterations"))
			result = GetConverter().FormatLong(this.GetDeriveIterations());
		else if (ValueUtilities.EqualsIgnoreCase(name, "DerivationAlgorithm"))
			result = GetConverter().FormatString(this.GetDerivationAlgorithmName());
		else if (ValueUtilities.EqualsIgnoreCase(name, "HMACAlgorithm"))
			result = GetConverter().FormatString(this.GetHmacAlgorithmName());
		else if (ValueUtilities.EqualsIgnoreCase(name, "Argon2MemoryCost"))
			result = GetConverter().FormatLong(this.Argon2MemoryCost);
		else if (ValueUtilities.EqualsIgnoreCase(name, "Argon2Parallelism"))
			result = GetConverter().FormatLong(this.Argon2Parallelism);
		else if (ValueUtilities.EqualsIgnoreCase(name, "TempPath"))
			result = GetConverter().FormatString(this.TempPath);
		else if (ValueUtilities.EqualsIgnoreCase(name, "UseStandardKeyFormat"))
			result = GetConverter().FormatBool(this.UseStandardKeyFormat);
		else if (ValueUtilities.EqualsIgnoreCase(name, "SaveKeyParameters"))
			result = GetConverter().FormatBool(this.SaveKeyParameters);
		else if (ValueUtilities.EqualsIgnoreCase(name, "PEMAlgorithm"))
			result = GetConverter().FormatString(this.PemAlgorithm);
		else if (SBStrUtils.__Global.StringEquals(name, "PKCS11AlwaysAuthenticate", true))
		{
			// The literal "false" bypasses the converter, unlike the formatted value below.
			result = "false";
			if ((this.CurrentHolder != null) && (this.CurrentHolder.NativeKey != null) && (this.CurrentHolder.NativeKey is SBPublicKeyCrypto.TElPublicKeyMaterial publicKey))
				result = GetConverter().FormatBool(publicKey.AlwaysAuthenticate);
		}
		else
			result = base.GetConfig(name);
		return result;
	}

	/// <summary>
	/// Writes the names GetConfig reads, except PKCS11AlwaysAuthenticate, which falls through to
	/// the base class. DerivationAlgorithm goes through SetDerivationAlgorithm and so throws on
	/// unknown names; the numeric settings store whatever ParseIntValue returns.
	/// </summary>
	protected internal override void SetConfig(string name, string value)
	{
		if (ValueUtilities.EqualsIgnoreCase(name, "DeriveIterations"))
			this.SetDeriveIterations(GetConverter().ParseIntValue(value));
		else if (ValueUtilities.EqualsIgnoreCase(name, "DerivationAlgorithm"))
			this.SetDerivationAlgorithm(GetConverter().FormatRaw(value));
		else if (ValueUtilities.EqualsIgnoreCase(name, "HMACAlgorithm"))
			this.SetHmacAlgorithm(GetConverter().FormatRaw(value));
		else if (ValueUtilities.EqualsIgnoreCase(name, "Argon2MemoryCost"))
			this.Argon2MemoryCost = GetConverter().ParseIntValue(value);
		else if (ValueUtilities.EqualsIgnoreCase(name, "Argon2Parallelism"))
			this.Argon2Parallelism = GetConverter().ParseIntValue(value);
		else if (ValueUtilities.EqualsIgnoreCase(name, "TempPath"))
			this.TempPath = GetConverter().FormatRaw(value);
		else if (ValueUtilities.EqualsIgnoreCase(name, "UseStandardKeyFormat"))
			this.UseStandardKeyFormat = GetConverter().ParseBoolValue(value);
		else if (ValueUtilities.EqualsIgnoreCase(name, "SaveKeyParameters"))
			this.SaveKeyParameters = GetConverter().ParseBoolValue(value);
		else if (ValueUtilities.EqualsIgnoreCase(name, "PEMAlgorithm"))
			this.PemAlgorithm = GetConverter().FormatRaw(value);
		else
			base.SetConfig(name, value);
	}

	/// <summary>
	/// Base state is cleared first, then this class's keys, queued parameters and settings are
	/// reset.
	/// </summary>
	protected internal override void ClearState()
	{
		base.ClearState();
		this.ResetState();
	}

	/// <summary>
	/// The owned holders and parameter list are created before ResetState, because ResetState
	/// resets them in place and would fail on nulls. The owner becomes the password provider only
	/// when it implements IPasswordEvents2; otherwise ReadPassword yields empty strings.
	/// </summary>
	public CryptoKeyManager2(object owner, object context) : base(owner, context)
	{
		if (owner is IPasswordEvents2)
			this.PasswordProvider = (IPasswordEvents2) owner;
		this.Prov = null;
		this.DefaultHolder = new CryptoKey2();
		this.DefaultCertificateHolder = new CertificateEntry();
		this.FKeyParams = new SBStringList.TElStringList();
		this.ResetState();
		RetrieverRegistrar.GetInstance().EnsureInitialized();
	}

	/// <summary>
	/// Disposes the owned holders and the parameter list before the base class. CurrentHolder and
	/// CurrentCertificate are not disposed separately, since in this class they only point at these
	/// owned objects or at null.
	/// </summary>
	public override void DisposeManaged()
	{
		object disposable = this.DefaultHolder;
		ValueUtilities.DisposeAndNull(ref disposable);
		this.DefaultHolder = (CryptoKey2) disposable;
		disposable = this.DefaultCertificateHolder;
		ValueUtilities.DisposeAndNull(ref disposable);
		this.DefaultCertificateHolder = (CertificateEntry) disposable;
		disposable = this.FKeyParams;
		ValueUtilities.DisposeAndNull(ref disposable);
		this.FKeyParams = (SBStringList.TElStringList) disposable;
		base.DisposeManaged();
	}

	/// <summary>
	/// Registers the single shared converter-and-factory instance; UnregisterKeyManager below
	/// reverses it with the same instance.
	/// </summary>
	public static void RegisterKeyManager()
	{
		RegisterMetaClass(CryptoKeyManager2.KeyManagerMetaClass.Instance92);
	}

	public static void UnregisterKeyManager()
	{
		UnregisterMetaClass(CryptoKeyManager2.KeyManagerMetaClass.Instance92);
	}

	/// <summary>
	/// Unlike ResetState, this keeps CurrentHolder pointing at the freshly reset DefaultHolder and
	/// also clears Prov. It leaves the certificate holder's content, TempPath,
	/// UseStandardKeyFormat, SaveKeyParameters and PemAlgorithm as they were.
	/// </summary>
	public void ResetToDefaults()
	{
		this.DefaultHolder.ResetState();
		this.CurrentHolder = this.DefaultHolder;
		this.CurrentCertificate = null;
		this.Prov = null;
		this.FKeyParams.Clear();
		this.DeriveIterations = SBSymmetricCrypto.__Global.G_DefDeriveKeyIterations;
		this.FDerivationAlgorithm = SBSymmetricCrypto.TSBKeyDerivationAlgorithm.kdaPKCS5v2;
		this.HmacAlgorithm = 29441;
		this.Argon2MemoryCost = SBSymmetricCrypto.__Global.G_Argon2MemoryCost;
		this.Argon2Parallelism = SBSymmetricCrypto.__Global.G_Argon2Parallelism;
	}

	/// <summary>
	/// Creates a new key in the current holder. A symmetric name generates symmetric material of
	/// keySize. A public-key name picks the material class by id, with scheme naming the EC curve
	/// or the ML-DSA or ML-KEM parameter set. A digest or hash name creates an HMAC key of keySize
	/// random bytes. Failures in generation or assignment are rethrown with "Failed to generate a
	/// key", and an unknown name throws "Unsupported key algorithm".
	/// </summary>
	public void GenerateKey(string algorithm, string scheme, string schemeParams, int keySize)
	{
		SBCustomCrypto.TElKeyMaterial key = null;
		byte[] keyBytes = null;
		// The holder is bound before any lookup, so even a call that throws leaves CurrentHolder
		// set.
		if (this.CurrentHolder == null)
			this.CurrentHolder = this.DefaultHolder;
		int algorithmId = CryptoHelpers.GetSymmetricAlgorithmId(algorithm);
		if (algorithmId != 32767)
		{
			key = new SBSymmetricCrypto.TElSymmetricKeyMaterial(this.Prov);
			try
			{
				this.SetupKeyParams(key);
				// SetupKeyParams is outside this inner try, so its errors are not wrapped with the
				// generation message.
				try
				{
					(key as SBSymmetricCrypto.TElSymmetricKeyMaterial).Algorithm = algorithmId;
					key.Generate(keySize);
					this.CurrentHolder.AssignKey(key);
				}
				catch (System.Exception ex)
				{
					StreamUtils.ThrowWithMessage(ex, "Failed to generate a key");
				}
			}
			finally
			{
				object disposable = key;
				ValueUtilities.DisposeAndNull(ref disposable);
				key = (SBCustomCrypto.TElKeyMaterial) disposable;
			}
		}
		else
		{
			algorithmId = CryptoHelpers.GetPublicKeyAlgorithmId(algorithm);
			if (algorithmId != 32767)
			{
				switch (algorithmId)
				{
					case 29697:
						key = new SBPublicKeyCrypto.TElRSAKeyMaterial(this.Prov);
						break;
					case 29698:
						key = new SBPublicKeyCrypto.TElDSAKeyMaterial(this.Prov);
						break;
					case 29699:
						key = new SBPublicKeyCrypto.TElElGamalKeyMaterial(this.Prov);
						break;
					case 29701:
					case 29702:
					case 29705:
						// For EC ids, scheme is the curve name, converted to a curve id before
						// queued parameters are applied. A queued Curve therefore overrides it
						// here, the reverse of LoadEcKey.
						key = new SBPublicKeyCrypto.TElECKeyMaterial(this.Prov);
						(key as SBPublicKeyCrypto.TElECKeyMaterial).Curve = CryptoHelpers.FindEcCurveId(scheme);
						break;
					case 29703:
						key = new SBPublicKeyCrypto.TElDHKeyMaterial(this.Prov);
						break;
					case 29704:
						key = new SBPublicKeyCrypto.TElSRPKeyMaterial(this.Prov);
						break;
					case 29707:
						key = new SBPublicKeyCrypto.TElEdDSAKeyMaterial(this.Prov);
						break;
					case 29708:
						key = new SBPublicKeyCrypto.TElMLDSAKeyMaterial(this.Prov);
						// An empty scheme leaves AlgorithmOID as constructed, unless a queued
						// Algorithm parameter sets it.
						if (!ValueUtilities.IsNullOrEmptyString(scheme))
							(key as SBPublicKeyCrypto.TElMLDSAKeyMaterial).AlgorithmOID = SBConstants.__Global.GetOIDByAlgorithm(CryptoHelpers.GetMlDsaParameterId(scheme));
						break;
					case 29709:
						key = new SBPublicKeyCrypto.TElMLKEMKeyMaterial(this.Prov);
						if (!ValueUtilities.IsNullOrEmptyString(scheme))
							(key as SBPublicKeyCrypto.TElMLKEMKeyMaterial).AlgorithmOID = SBConstants.__Global.GetOIDByAlgorithm(CryptoHelpers.GetMlKemParameterId(scheme));
						break;
					case 29700:
						key = new SBPublicKeyCrypto.TElGOST94KeyMaterial(this.Prov);
						break;
					case 29706:
						key = new SBPublicKeyCrypto.TElGOST2001KeyMaterial(this.Prov);
						break;
				}
				// Queued parameters are applied after the class-specific setup above, so they can
				// override it.
				try
				{
					this.SetupKeyParams(key);
					try
					{
						key.Generate(keySize);
						this.CurrentHolder.AssignKey(key);
					}
					catch (System.Exception ex)
					{
						StreamUtils.ThrowWithMessage(ex, "Failed to generate a key");
					}
				}
				finally
				{
					object disposable = key;
					ValueUtilities.DisposeAndNull(ref disposable);
					key = (SBCustomCrypto.TElKeyMaterial) disposable;
				}
			}
			else
			{
				algorithmId = CryptoHelpers.GetDigestAlgorithmId(algorithm);
				if (algorithmId == 32767)
					algorithmId = CryptoHelpers.GetHashAlgorithmId(algorithm);
				if (algorithmId != 32767)
				{
					key = new SBHashFunction.TElHMACKeyMaterial(this.Prov);
					try
					{
						this.SetupKeyParams(key);
						try
						{
							// For HMAC, keySize is the key length in bytes: a keySize of 32 yields
							// a 32-byte key.
							keyBytes = ValueUtilities.ResizeBytes(keyBytes, keySize);
							// Fills the whole buffer from the library's random generator before it
							// becomes the key.
							SBRandom.__Global.SBRndGenerate(keyBytes, 0, keyBytes != null ? keyBytes.Length : 0);
							(key as SBHashFunction.TElHMACKeyMaterial).Key = keyBytes;
							this.CurrentHolder.AssignKey(key);
						}
						catch (System.Exception ex)
						{
							StreamUtils.ThrowWithMessage(ex, "Failed to generate a key");
						}
					}
					finally
					{
						object disposable = key;
						ValueUtilities.DisposeAndNull(ref disposable);
						key = (SBCustomCrypto.TElKeyMaterial) disposable;
					}
				}
				else
					ValueUtilities.ThrowWithCode(1048580, "Unsupported key algorithm");
			}
		}
	}

	/// <summary>
	/// Derives a symmetric key of keyBits from password and salt into the current holder. A salt
	/// starting with "hex:" is hex-decoded after the prefix; otherwise it is taken as UTF-8. For
	/// example, "hex:0a0b" gives the two bytes 0x0A and 0x0B, while "abc" gives three bytes. PKCS#5
	/// v2 uses DeriveIterations and HmacAlgorithm, and every other algorithm goes through
	/// DeriveKeyMaterial with this instance's Argon2 settings. Failures are rethrown as "Failed to
	/// generate a key".
	/// </summary>
	public void DeriveKey(int keyBits, string password, string salt)
	{
		if (this.CurrentHolder == null)
			this.CurrentHolder = this.DefaultHolder;
		SBSymmetricCrypto.TElSymmetricKeyMaterial key;
		byte[] saltBytes;
		// The prefix test is ordinal and must match at position zero, so "HEX:" or a prefix later
		// in the string is treated as plain text.
		if (ValueUtilities.IndexOfOrdinal(salt, "hex:") == ValueUtilities.Zero())
			saltBytes = ValueUtilities.HexToBytes(ValueUtilities.SubstringFrom(salt, ValueUtilities.Zero() + 4));
		else
			saltBytes = SBStrUtils.__Global.StrToUTF8(salt);
		key = new SBSymmetricCrypto.TElSymmetricKeyMaterial(this.Prov);
		try
		{
			try
			{
				// Only kdaPKCS5v2 uses the instance DeriveKey; all other algorithms use the static
				// DeriveKeyMaterial.
				if (this.FDerivationAlgorithm == SBSymmetricCrypto.TSBKeyDerivationAlgorithm.kdaPKCS5v2)
					key.DeriveKey(keyBits, password, saltBytes, this.DeriveIterations, this.HmacAlgorithm);
				else
				{
					// Argon2 cost and parallelism are library globals. The previous values are
					// saved, replaced with this instance's settings for this one call, and
					// restored in finally even when derivation throws.
					int savedMemoryCost = SBSymmetricCrypto.__Global.G_Argon2MemoryCost;
					int savedParallelism = SBSymmetricCrypto.__Global.G_Argon2Parallelism;
					SBSymmetricCrypto.__Global.G_Argon2MemoryCost = this.Argon2MemoryCost;
					SBSymmetricCrypto.__Global.G_Argon2Parallelism = this.Argon2Parallelism;
					try
					{
						// The derived bytes become the key of the temporary material, which is
						// then assigned to the holder.
						key.Key = SBSymmetricCrypto.TElSymmetricKeyMaterial.MetaClass.Instance.DeriveKeyMaterial(keyBits, password, saltBytes, this.DeriveIterations, this.FDerivationAlgorithm, this.HmacAlgorithm);
					}
					finally
					{
						SBSymmetricCrypto.__Global.G_Argon2MemoryCost = savedMemoryCost;
						SBSymmetricCrypto.__Global.G_Argon2Parallelism = savedParallelism;
					}
				}
				this.CurrentHolder.AssignKey(key);
			}
			catch (System.Exception ex)
			{
				StreamUtils.ThrowWithMessage(ex, "Failed to generate a key");
			}
		}
		finally
		{
			object disposable = key;
			ValueUtilities.DisposeAndNull(ref disposable);
			key = (SBSymmetricCrypto.TElSymmetricKeyMaterial) disposable;
			// The salt bytes are released along with the temporary key whether or not derivation
			// succeeded.
			SBUtils.__Global.ReleaseArray(ref saltBytes);
		}
	}

	/// <summary>
	/// Serializes the current key to bytes. keyType 1 requires a public part, and keyType 2
	/// requires a secret part or a symmetric or HMAC key; other values export the public part
	/// whenever one exists, so a full key pair exports only its public part by default. Format 4
	/// yields JSON web key text as UTF-8, format 3 PEM for RSA, DSA, EC, EdDSA, ML-DSA and ML-KEM,
	/// and any other format raw HMAC or symmetric bytes or DER-style public-key output. Errors
	/// inside the export are rethrown as "Failed to export a key".
	/// </summary>
	public byte[] ExportKeyBytes(int format, int keyType, string password)
	{
		byte[] result = default;
		string passphrase = null;
		int size;
		byte[] buffer = null;
		if ((this.CurrentHolder != null) && (this.CurrentHolder.NativeKey != null))
		{
			var key = this.CurrentHolder.NativeKey;
			bool publicOnly = false;
			// These checks run outside the try below, so their errors keep their own code and are
			// not wrapped with the export message.
			switch (keyType)
			{
				case 1:
					if (this.CurrentHolder.HasPublicKey)
						publicOnly = true;
					else
						ValueUtilities.ThrowWithCode(1048578, "No public key is available");
					break;
				case 2:
					if (this.CurrentHolder.HasSecretKey || this.CurrentHolder.SymmetricOrHmac)
						publicOnly = false;
					else
						ValueUtilities.ThrowWithCode(1048578, "No secret key is available");
					break;
				default:
					if (this.CurrentHolder.HasPublicKey)
						publicOnly = true;
					else
						publicOnly = false;
					break;
			}
			try
			{
				if (format == 4)
				{
					SBJWCrypto.TElJWKey jwk = new SBJWCrypto.TElJWKey(null);
					try
					{
						jwk.LoadFromKeyMaterial(key);
						// A passphrase is requested only when secret material is being written and
						// none was passed; public exports keep a null passphrase.
						if (!string.IsNullOrEmpty(password))
							passphrase = password;
						else if (!publicOnly)
							passphrase = this.ReadPassword("Write password for JSON file");
						result = SBStrUtils.__Global.StrToUTF8(jwk.SaveToString(passphrase, publicOnly, false));
					}
					finally
					{
						object disposable = jwk;
						ValueUtilities.DisposeAndNull(ref disposable);
						jwk = (SBJWCrypto.TElJWKey) disposable;
					}
				}
				else if (format == 3)
				{
					if (key is SBPublicKeyCrypto.TElRSAKeyMaterial rsaKey)
					{
						try
						{
							// PEMEncode changes state on the held key itself, so finally turns it
							// off again before other exports or uses of the key.
							rsaKey.PEMEncode = true;
							// PemAlgorithm is applied only when set. The RSA, DSA, EC and EdDSA
							// branches apply it; the ML-DSA and ML-KEM branches do not.
							if (!string.IsNullOrEmpty(this.PemAlgorithm))
								rsaKey.PEMAlgorithm = CryptoHelpers.GetSymmetricAlgorithmId(this.PemAlgorithm);
							if (!string.IsNullOrEmpty(password))
								passphrase = password;
							else if (!publicOnly)
								passphrase = this.ReadPassword("Write password for PEM file");
							rsaKey.Passphrase = passphrase;
							// Whether SaveSecret or SavePublic runs depends on publicOnly, which
							// the keyType checks above computed.
							if (!publicOnly)
								result = rsaKey.SaveSecret();
							else
								result = rsaKey.SavePublic();
						}
						finally
						{
							rsaKey.PEMEncode = false;
						}
					}
					else if (key is SBPublicKeyCrypto.TElDSAKeyMaterial dsaKey)
					{
						try
						{
							dsaKey.PEMEncode = true;
							if (!string.IsNullOrEmpty(this.PemAlgorithm))
								dsaKey.PEMAlgorithm = CryptoHelpers.GetSymmetricAlgorithmId(this.PemAlgorithm);
							if (!string.IsNullOrEmpty(password))
								passphrase = password;
							else if (!publicOnly)
								passphrase = this.ReadPassword("Write password for PEM file");
							dsaKey.Passphrase = passphrase;
							if (!publicOnly)
								result = dsaKey.SaveSecret();
							else
								result = dsaKey.SavePublic();
						}
						finally
						{
							dsaKey.PEMEncode = false;
						}
					}
					else if (key is SBPublicKeyCrypto.TElECKeyMaterial ecKey)
					{
						try
						{
							ecKey.PEMEncode = true;
							if (!string.IsNullOrEmpty(this.PemAlgorithm))
								ecKey.PEMAlgorithm = CryptoHelpers.GetSymmetricAlgorithmId(this.PemAlgorithm);
							if (!string.IsNullOrEmpty(password))
								passphrase = password;
							else if (!publicOnly)
								passphrase = this.ReadPassword("Write password for PEM file");
							ecKey.Passphrase = passphrase;
							// EC output follows the UseStandardKeyFormat and SaveKeyParameters
							// configs.
							ecKey.UseStandardFormat = this.UseStandardKeyFormat;
							ecKey.SaveKeyParams = this.SaveKeyParameters;
							if (!publicOnly)
								result = ecKey.SaveSecret();
							else
								result = ecKey.SavePublic();
						}
						finally
						{
							ecKey.PEMEncode = false;
						}
					}
					else if (key is SBPublicKeyCrypto.TElEdDSAKeyMaterial edDsaKey)
					{
						try
						{
							edDsaKey.PEMEncode = true;
							// EdDSA PEM output also sets ASN1Encode; finally clears both flags.
							edDsaKey.ASN1Encode = true;
							if (!string.IsNullOrEmpty(this.PemAlgorithm))
								edDsaKey.PEMAlgorithm = CryptoHelpers.GetSymmetricAlgorithmId(this.PemAlgorithm);
							if (!string.IsNullOrEmpty(password))
								passphrase = password;
							else if (!publicOnly)
								passphrase = this.ReadPassword("Write password for PEM file");
							edDsaKey.Passphrase = passphrase;
							if (!publicOnly)
								result = edDsaKey.SaveSecret();
							else
								result = edDsaKey.SavePublic();
						}
						finally
						{
							edDsaKey.PEMEncode = false;
							edDsaKey.ASN1Encode = false;
						}
					}
					else if (key is SBPublicKeyCrypto.TElMLDSAKeyMaterial mlDsaKey)
					{
						try
						{
							mlDsaKey.PEMEncode = true;
							mlDsaKey.ASN1Encode = true;
							if (!string.IsNullOrEmpty(password))
								passphrase = password;
							else if (!publicOnly)
								passphrase = this.ReadPassword("Write password for PEM file");
							mlDsaKey.Passphrase = passphrase;
							if (!publicOnly)
								result = mlDsaKey.SaveSecret();
							else
								result = mlDsaKey.SavePublic();
						}
						finally
						{
							mlDsaKey.PEMEncode = false;
							mlDsaKey.ASN1Encode = false;
						}
					}
					else if (key is SBPublicKeyCrypto.TElMLKEMKeyMaterial mlKemKey)
					{
						try
						{
							mlKemKey.PEMEncode = true;
							mlKemKey.ASN1Encode = true;
							if (!string.IsNullOrEmpty(password))
								passphrase = password;
							else if (!publicOnly)
								passphrase = this.ReadPassword("Write password for PEM file");
							mlKemKey.Passphrase = passphrase;
							if (!publicOnly)
								result = mlKemKey.SaveSecret();
							else
								result = mlKemKey.SavePublic();
						}
						finally
						{
							mlKemKey.PEMEncode = false;
							mlKemKey.ASN1Encode = false;
						}
					}
					else
						ValueUtilities.ThrowWithCode(1048580, "Unsupported key file format");
				}
				else
				{
					// HMAC keys export their Key bytes directly, without any encoding step.
					if (key is SBHashFunction.TElHMACKeyMaterial hmacKey)
						result = hmacKey.Key;
					else if (key is SBSymmetricCrypto.TElSymmetricKeyMaterial symmetricKey)
					{
						// Two-pass save: the first call, with size 0, reports the size needed; the
						// buffer is resized to it and the second call writes the data.
						size = 0;
						symmetricKey.Save(ref buffer, 0, ref size);
						SBUtils.__Global.SetLength(ref buffer, size);
						symmetricKey.Save(ref buffer, 0, ref size);
						// The result is a clone, so the caller does not share the working buffer.
						result = SBBufferUtils.__Global.CloneArray(buffer);
					}
					else
					{
						// Remaining material is saved as public-key material. Only the listed
						// types receive the passphrase and encoding flags; others, such as DH or
						// GOST, are saved with their current settings.
						if (!string.IsNullOrEmpty(password))
							passphrase = password;
						else if (!publicOnly)
							passphrase = this.ReadPassword("Write password for DER file");
						if (key is SBPublicKeyCrypto.TElRSAKeyMaterial derRsaKey)
							derRsaKey.Passphrase = passphrase;
						else if (key is SBPublicKeyCrypto.TElDSAKeyMaterial derDsaKey)
							derDsaKey.Passphrase = passphrase;
						else if (key is SBPublicKeyCrypto.TElECKeyMaterial derEcKey)
						{
							derEcKey.Passphrase = passphrase;
							derEcKey.UseStandardFormat = this.UseStandardKeyFormat;
							derEcKey.SaveKeyParams = this.SaveKeyParameters;
						}
						else if (key is SBPublicKeyCrypto.TElEdDSAKeyMaterial derEdDsaKey)
						{
							derEdDsaKey.Passphrase = passphrase;
							derEdDsaKey.PEMEncode = false;
							derEdDsaKey.ASN1Encode = true;
						}
						else if (key is SBPublicKeyCrypto.TElMLDSAKeyMaterial derMlDsaKey)
						{
							derMlDsaKey.Passphrase = passphrase;
							derMlDsaKey.PEMEncode = false;
							derMlDsaKey.ASN1Encode = true;
						}
						else if (key is SBPublicKeyCrypto.TElMLKEMKeyMaterial derMlKemKey)
						{
							derMlKemKey.Passphrase = passphrase;
							derMlKemKey.PEMEncode = false;
							derMlKemKey.ASN1Encode = true;
						}
						try
						{
							if (!publicOnly)
								result = (key as SBPublicKeyCrypto.TElPublicKeyMaterial).SaveSecret();
							else
								result = (key as SBPublicKeyCrypto.TElPublicKeyMaterial).SavePublic();
						}
						finally
						{
							// The encoding flags are cleared again so the held key is not left in
							// ASN.1 mode.
							if (key is SBPublicKeyCrypto.TElEdDSAKeyMaterial)
							{
								(key as SBPublicKeyCrypto.TElEdDSAKeyMaterial).PEMEncode = false;
								(key as SBPublicKeyCrypto.TElEdDSAKeyMaterial).ASN1Encode = false;
							}
							else if (key is SBPublicKeyCrypto.TElMLDSAKeyMaterial)
							{
								(key as SBPublicKeyCrypto.TElMLDSAKeyMaterial).PEMEncode = false;
								(key as SBPublicKeyCrypto.TElMLDSAKeyMaterial).ASN1Encode = false;
							}
							else if (key is SBPublicKeyCrypto.TElMLKEMKeyMaterial)
							{
								(key as SBPublicKeyCrypto.TElMLKEMKeyMaterial).PEMEncode = false;
								(key as SBPublicKeyCrypto.TElMLKEMKeyMaterial).ASN1Encode = false;
							}
						}
					}
				}
			}
			catch (System.Exception ex)
			{
				StreamUtils.ThrowWithMessage(ex, "Failed to export a key");
			}
		}
		else
			ValueUtilities.ThrowWithCode(1048578, "No key provided");
		return result;
	}

	/// <summary>
	/// Creates the file before the export runs and disposes the stream in finally, so the file
	/// exists even if the export then throws.
	/// </summary>
	public void ExportKeyToFile(string fileName, int format, int keyType, string password)
	{
		System.IO.Stream stream = ValueUtilities.CreateFileWrite(fileName);
		try
		{
			this.ExportKeyToStream(stream, format, keyType, password);
		}
		finally
		{
			object disposable = stream;
			ValueUtilities.DisposeAndNull(ref disposable);
			stream = (System.IO.Stream) disposable;
		}
	}

	/// <summary>
	/// Writes the same output as ExportKeyBytes directly to stream, with the same keyType checks,
	/// passphrase rules, flag resets and error wrapping. The symmetric branch uses the stream
	/// overload of Save instead of the two-pass buffer.
	/// </summary>
	public void ExportKeyToStream(System.IO.Stream stream, int format, int keyType, string password)
	{
		string passphrase = null;
		if ((this.CurrentHolder != null) && (this.CurrentHolder.NativeKey != null))
		{
			var key = this.CurrentHolder.NativeKey;
			bool publicOnly = false;
			switch (keyType)
			{
				case 1:
					if (this.CurrentHolder.HasPublicKey)
						publicOnly = true;
					else
						ValueUtilities.ThrowWithCode(1048578, "No public key is available");
					break;
				case 2:
					if (this.CurrentHolder.HasSecretKey || this.CurrentHolder.SymmetricOrHmac)
						publicOnly = false;
					else
						ValueUtilities.ThrowWithCode(1048578, "No secret key is available");
					break;
				default:
					if (this.CurrentHolder.HasPublicKey)
						publicOnly = true;
					else
						publicOnly = false;
					break;
			}
			try
			{
				if (format == 4)
				{
					SBJWCrypto.TElJWKey jwk = new SBJWCrypto.TElJWKey(null);
					try
					{
						jwk.LoadFromKeyMaterial(key);
						if (!string.IsNullOrEmpty(password))
							passphrase = password;
						else if (!publicOnly)
							passphrase = this.ReadPassword("Write password for JSON file");
						// The JSON text is written to the stream as UTF-8 bytes.
						SBStreams.__Global.StreamWrite(stream, SBStrUtils.__Global.StrToUTF8(jwk.SaveToString(passphrase, publicOnly, false)));
					}
					finally
					{
						object disposable = jwk;
						ValueUtilities.DisposeAndNull(ref disposable);
						jwk = (SBJWCrypto.TElJWKey) disposable;
					}
				}
				else if (format == 3)
				{
					if (key is SBPublicKeyCrypto.TElRSAKeyMaterial rsaKey)
					{
						try
						{
							rsaKey.PEMEncode = true;
							if (!string.IsNullOrEmpty(this.PemAlgorithm))
								rsaKey.PEMAlgorithm = CryptoHelpers.GetSymmetricAlgorithmId(this.PemAlgorithm);
							if (!string.IsNullOrEmpty(password))
								passphrase = password;
							else if (!publicOnly)
								passphrase = this.ReadPassword("Write password for PEM file");
							rsaKey.Passphrase = passphrase;
							if (!publicOnly)
								rsaKey.SaveSecret(stream);
							else
								rsaKey.SavePublic(stream);
						}
						finally
						{
							rsaKey.PEMEncode = false;
						}
					}
					else if (key is SBPublicKeyCrypto.TElDSAKeyMaterial dsaKey)
					{
						try
						{
							dsaKey.PEMEncode = true;
							if (!string.IsNullOrEmpty(this.PemAlgorithm))
								dsaKey.PEMAlgorithm = CryptoHelpers.GetSymmetricAlgorithmId(this.PemAlgorithm);
							if (!string.IsNullOrEmpty(password))
								passphrase = password;
							else if (!publicOnly)
								passphrase = this.ReadPassword("Write password for PEM file");
							dsaKey.Passphrase = passphrase;
							if (!publicOnly)
								dsaKey.SaveSecret(stream);
							else
								dsaKey.SavePublic(stream);
						}
						finally
						{
							dsaKey.PEMEncode = false;
						}
					}
					else if (key is SBPublicKeyCrypto.TElECKeyMaterial ecKey)
					{
						try
						{
							ecKey.PEMEncode = true;
							if (!string.IsNullOrEmpty(this.PemAlgorithm))
								ecKey.PEMAlgorithm = CryptoHelpers.GetSymmetricAlgorithmId(this.PemAlgorithm);
							if (!string.IsNullOrEmpty(password))
								passphrase = password;
							else if (!publicOnly)
								passphrase = this.ReadPassword("Write password for PEM file");
							ecKey.Passphrase = passphrase;
							ecKey.UseStandardFormat = this.UseStandardKeyFormat;
							ecKey.SaveKeyParams = this.SaveKeyParameters;
							if (!publicOnly)
								ecKey.SaveSecret(stream);
							else
								ecKey.SavePublic(stream);
						}
						finally
						{
							ecKey.PEMEncode = false;
						}
					}
					else if (key is SBPublicKeyCrypto.TElEdDSAKeyMaterial edDsaKey)
					{
						try
						{
							edDsaKey.PEMEncode = true;
							edDsaKey.ASN1Encode = true;
							if (!string.IsNullOrEmpty(this.PemAlgorithm))
								edDsaKey.PEMAlgorithm = CryptoHelpers.GetSymmetricAlgorithmId(this.PemAlgorithm);
							if (!string.IsNullOrEmpty(password))
								passphrase = password;
							else if (!publicOnly)
								passphrase = this.ReadPassword("Write password for PEM file");
							edDsaKey.Passphrase = passphrase;
							if (!publicOnly)
								edDsaKey.SaveSecret(stream);
							else
								edDsaKey.SavePublic(stream);
						}
						finally
						{
							edDsaKey.PEMEncode = false;
							edDsaKey.ASN1Encode = false;
						}
					}
					else if (key is SBPublicKeyCrypto.TElMLDSAKeyMaterial mlDsaKey)
					{
						try
						{
							mlDsaKey.PEMEncode = true;
							mlDsaKey.ASN1Encode = true;
							if (!string.IsNullOrEmpty(password))
								passphrase = password;
							else if (!publicOnly)
								passphrase = this.ReadPassword("Write password for PEM file");
							mlDsaKey.Passphrase = passphrase;
							if (!publicOnly)
								mlDsaKey.SaveSecret(stream);
							else
								mlDsaKey.SavePublic(stream);
						}
						finally
						{
							mlDsaKey.PEMEncode = false;
							mlDsaKey.ASN1Encode = false;
						}
					}
					else if (key is SBPublicKeyCrypto.TElMLKEMKeyMaterial mlKemKey)
					{
						try
						{
							mlKemKey.PEMEncode = true;
							mlKemKey.ASN1Encode = true;
							if (!string.IsNullOrEmpty(password))
								passphrase = password;
							else if (!publicOnly)
								passphrase = this.ReadPassword("Write password for PEM file");
							mlKemKey.Passphrase = passphrase;
							if (!publicOnly)
								mlKemKey.SaveSecret(stream);
							else
								mlKemKey.SavePublic(stream);
						}
						finally
						{
							mlKemKey.PEMEncode = false;
							mlKemKey.ASN1Encode = false;
						}
					}
					else
						ValueUtilities.ThrowWithCode(1048580, "Unsupported key file format");
				}
				else
				{
					// HMAC keys are written as raw key bytes, while symmetric material uses its
					// own stream serializer.
					if (key is SBHashFunction.TElHMACKeyMaterial hmacKey)
						SBStreams.__Global.StreamWrite(stream, hmacKey.Key);
					else if (key is SBSymmetricCrypto.TElSymmetricKeyMaterial symmetricKey)
						symmetricKey.Save(stream);
					else
					{
						if (!string.IsNullOrEmpty(password))
							passphrase = password;
						else if (!publicOnly)
							passphrase = this.ReadPassword("Write password for DER file");
						if (key is SBPublicKeyCrypto.TElRSAKeyMaterial derRsaKey)
							derRsaKey.Passphrase = passphrase;
						else if (key is SBPublicKeyCrypto.TElDSAKeyMaterial derDsaKey)
							derDsaKey.Passphrase = passphrase;
						else if (key is SBPublicKeyCrypto.TElECKeyMaterial derEcKey)
						{
							derEcKey.Passphrase = passphrase;
							derEcKey.UseStandardFormat = this.UseStandardKeyFormat;
							derEcKey.SaveKeyParams = this.SaveKeyParameters;
						}
						else if (key is SBPublicKeyCrypto.TElEdDSAKeyMaterial derEdDsaKey)
						{
							derEdDsaKey.Passphrase = passphrase;
							derEdDsaKey.PEMEncode = false;
							derEdDsaKey.ASN1Encode = true;
						}
						else if (key is SBPublicKeyCrypto.TElMLDSAKeyMaterial derMlDsaKey)
						{
							derMlDsaKey.Passphrase = passphrase;
							derMlDsaKey.PEMEncode = false;
							derMlDsaKey.ASN1Encode = true;
						}
						else if (key is SBPublicKeyCrypto.TElMLKEMKeyMaterial derMlKemKey)
						{
							derMlKemKey.Passphrase = passphrase;
							derMlKemKey.PEMEncode = false;
							derMlKemKey.ASN1Encode = true;
						}
						try
						{
							if (!publicOnly)
								(key as SBPublicKeyCrypto.TElPublicKeyMaterial).SaveSecret(stream);
							else
								(key as SBPublicKeyCrypto.TElPublicKeyMaterial).SavePublic(stream);
						}
						finally
						{
							if (key is SBPublicKeyCrypto.TElEdDSAKeyMaterial)
							{
								(key as SBPublicKeyCrypto.TElEdDSAKeyMaterial).PEMEncode = false;
								(key as SBPublicKeyCrypto.TElEdDSAKeyMaterial).ASN1Encode = false;
							}
							else if (key is SBPublicKeyCrypto.TElMLDSAKeyMaterial)
							{
								(key as SBPublicKeyCrypto.TElMLDSAKeyMaterial).PEMEncode = false;
								(key as SBPublicKeyCrypto.TElMLDSAKeyMaterial).ASN1Encode = false;
							}
							else if (key is SBPublicKeyCrypto.TElMLKEMKeyMaterial)
							{
								(key as SBPublicKeyCrypto.TElMLKEMKeyMaterial).PEMEncode = false;
								(key as SBPublicKeyCrypto.TElMLKEMKeyMaterial).ASN1Encode = false;
							}
						}
					}
				}
			}
			catch (System.Exception ex)
			{
				StreamUtils.ThrowWithMessage(ex, "Failed to export a key");
			}
		}
		else
			ValueUtilities.ThrowWithCode(1048578, "No key provided");
	}

	/// <summary>
	/// Copies the current key into the current certificate's key material through Assign, so the
	/// certificate changes, not the key holder. Both a loaded key and a certificate with key
	/// material must be present; otherwise code 1048578 is thrown.
	/// </summary>
	public void ExportKeyToCertificate()
	{
		if ((this.CurrentHolder != null) && (this.CurrentHolder.NativeKey != null))
		{
			if ((this.CurrentCertificate != null) && (this.CurrentCertificate.NativeCertificate != null) && (this.CurrentCertificate.NativeCertificate.KeyMaterial != null))
			{
				try
				{
					this.CurrentCertificate.NativeCertificate.KeyMaterial.Assign(this.CurrentHolder.NativeKey);
				}
				catch (System.Exception ex)
				{
					StreamUtils.ThrowWithMessage(ex, "Failed to export a key");
				}
			}
			else
				ValueUtilities.ThrowWithCode(1048578, "No certificate provided");
		}
		else
			ValueUtilities.ThrowWithCode(1048578, "No key provided");
	}

	/// <summary>
	/// Format 4 imports a JSON web key, 3 uses ImportKeyByAlgorithm and 2 uses ImportKeyAuto, each
	/// with errors rethrown as "Failed to import a key". Any other format checks for PEM and, if
	/// found, uses ImportKeyByAlgorithm, whose errors are rethrown. Data that is not PEM goes to
	/// ImportKeyAuto and then to the JSON importer, discarding their errors, and "Invalid key data"
	/// is thrown if both fail.
	/// </summary>
	public void ImportKeyBytes(byte[] data, int format, string algorithm, string curve, string schemeParams, int keyType, string password)
	{
		bool imported;
		switch (format)
		{
			case 4:
				try
				{
					this.ImportKeyData(data, algorithm, keyType, password);
				}
				catch (System.Exception ex)
				{
					StreamUtils.ThrowWithMessage(ex, "Failed to import a key");
				}
				break;
			case 3:
				try
				{
					this.ImportKeyByAlgorithm(data, algorithm, curve, schemeParams, keyType, password);
				}
				catch (System.Exception ex)
				{
					StreamUtils.ThrowWithMessage(ex, "Failed to import a key");
				}
				break;
			case 2:
				try
				{
					this.ImportKeyAuto(data, algorithm, curve, schemeParams, keyType, password);
				}
				catch (System.Exception ex)
				{
					StreamUtils.ThrowWithMessage(ex, "Failed to import a key");
				}
				break;
			default:
				imported = false;
				// PEM input is committed to one path; a failure here does not fall back to the
				// JSON importer.
				if (SBPEM.__Global.IsPEMSequence(data))
				{
					try
					{
						this.ImportKeyByAlgorithm(data, algorithm, curve, schemeParams, keyType, password);
						imported = true;
					}
					catch (System.Exception ex)
					{
						StreamUtils.ThrowWithMessage(ex, "Failed to import a key");
					}
				}
				else
				{
					try
					{
						this.ImportKeyAuto(data, algorithm, curve, schemeParams, keyType, password);
						imported = true;
					}
					catch (System.Exception) { }
					if (!imported)
					{
						try
						{
							this.ImportKeyData(data, algorithm, keyType, password);
							imported = true;
						}
						catch (System.Exception) { }
					}
				}
				// Reached with imported still false only on the non-PEM path, after both attempts
				// failed.
				if (!imported)
					ValueUtilities.ThrowWithCode(1048580, "Invalid key data");
				break;
		}
	}

	/// <summary>
	/// Opens the file for reading and disposes the stream afterwards, even when the import fails.
	/// </summary>
	public void ImportKeyFromFile(string fileName, int format, string algorithm, string curve, string schemeParams, int keyType, string password)
	{
		System.IO.Stream stream = ValueUtilities.OpenFileRead(fileName);
		try
		{
			this.ImportKeyFromStream(stream, format, algorithm, curve, schemeParams, keyType, password);
		}
		finally
		{
			object disposable = stream;
			ValueUtilities.DisposeAndNull(ref disposable);
			stream = (System.IO.Stream) disposable;
		}
	}

	/// <summary>
	/// Reads from the stream's current position to its end, so a caller that has already consumed
	/// part of the stream imports only the rest.
	/// </summary>
	public void ImportKeyFromStream(System.IO.Stream stream, int format, string algorithm, string curve, string schemeParams, int keyType, string password)
	{
		byte[] data = SBStreams.__Global.StreamReadAllFromCurrentPosition(stream);
		this.ImportKeyBytes(data, format, algorithm, curve, schemeParams, keyType, password);
	}

	/// <summary>
	/// Copies the current certificate's key material into the current holder. CurrentHolder is
	/// bound to DefaultHolder first, even when no certificate is present.
	/// </summary>
	public void ImportKeyFromCertificate()
	{
		if (this.CurrentHolder == null)
			this.CurrentHolder = this.DefaultHolder;
		if ((this.CurrentCertificate != null) && (this.CurrentCertificate.NativeCertificate != null) && (this.CurrentCertificate.NativeCertificate.KeyMaterial != null))
		{
			try
			{
				this.CurrentHolder.AssignKey(this.CurrentCertificate.NativeCertificate.KeyMaterial);
			}
			catch (System.Exception ex)
			{
				StreamUtils.ThrowWithMessage(ex, "Failed to import a key");
			}
		}
		else
			ValueUtilities.ThrowWithCode(1048578, "No certificate provided");
	}

	/// <summary>
	/// Returns a key value as bytes. Handle, PubHandle and Label are read from the underlying
	/// provider key for every key type, and yield an empty array when there is no provider key;
	/// other names depend on the material type. An unsupported name throws 1048580, an unknown
	/// public-key type 1048578, and a key that is neither public-key, symmetric nor HMAC material
	/// 1048577.
	/// </summary>
	public byte[] GetKeyPropertyBytes(string name)
	{
		byte[] result = default;
		if ((this.CurrentHolder != null) && (this.CurrentHolder.NativeKey != null))
		{
			var key = this.CurrentHolder.NativeKey;
			if (SBStrUtils.__Global.StringEquals(name, "Handle", true))
			{
				if (key.CryptoKey != null)
					result = key.CryptoKey.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_PKCS11_KEY_HANDLE, SBUtils.__Global.EmptyArray());
				else
					result = ValueUtilities.EmptyBytes();
			}
			else if (SBStrUtils.__Global.StringEquals(name, "PubHandle", true))
			{
				if (key.CryptoKey != null)
					result = key.CryptoKey.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_PKCS11_PUBKEY_HANDLE, SBUtils.__Global.EmptyArray());
				else
					result = ValueUtilities.EmptyBytes();
			}
			else if (SBStrUtils.__Global.StringEquals(name, "Label", true))
			{
				if (key.CryptoKey != null)
					result = key.CryptoKey.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_PKCS11_LABEL, SBUtils.__Global.EmptyArray());
				else
					result = ValueUtilities.EmptyBytes();
			}
			else if (key is SBPublicKeyCrypto.TElPublicKeyMaterial)
			{
				// Only byte-valued names are handled here; integer and boolean settings are read
				// through GetKeyProperty.
				if (key is SBPublicKeyCrypto.TElRSAKeyMaterial rsaKey)
				{
					if (SBStrUtils.__Global.StringEquals(name, "PublicModulus", true))
						result = rsaKey.PublicModulus;
					else if (SBStrUtils.__Global.StringEquals(name, "PublicExponent", true))
						result = rsaKey.PublicExponent;
					else if (SBStrUtils.__Global.StringEquals(name, "PrivateExponent", true))
						result = rsaKey.PrivateExponent;
					else
						ValueUtilities.ThrowWithCode(1048580, "Unsupported key parameter");
				}
				else if (key is SBPublicKeyCrypto.TElDSAKeyMaterial dsaKey)
				{
					if (SBStrUtils.__Global.StringEquals(name, "P", true))
						result = dsaKey.P;
					else if (SBStrUtils.__Global.StringEquals(name, "Q", true))
						result = dsaKey.Q;
					else if (SBStrUtils.__Global.StringEquals(name, "G", true))
						result = dsaKey.G;
					else if (SBStrUtils.__Global.StringEquals(name, "Y", true))
						result = dsaKey.Y;
					else if (SBStrUtils.__Global.StringEquals(name, "X", true))
						result = dsaKey.X;
					else
						ValueUtilities.ThrowWithCode(1048580, "Unsupported key parameter");
				}
				else if (key is SBPublicKeyCrypto.TElECKeyMaterial ecKey)
				{
					if (SBStrUtils.__Global.StringEquals(name, "D", true))
						result = ecKey.D;
					else if (SBStrUtils.__Global.StringEquals(name, "N", true))
						result = ecKey.N;
					else if (SBStrUtils.__Global.StringEquals(name, "A", true))
						result = ecKey.A;
					else if (SBStrUtils.__Global.StringEquals(name, "B", true))
						result = ecKey.B;
					else if (SBStrUtils.__Global.StringEquals(name, "X", true))
						result = ecKey.X;
					else if (SBStrUtils.__Global.StringEquals(name, "Y", true))
						result = ecKey.Y;
					else if (SBStrUtils.__Global.StringEquals(name, "Q", true))
						result = ecKey.Q;
					else if (SBStrUtils.__Global.StringEquals(name, "QX", true))
						result = ecKey.QX;
					else if (SBStrUtils.__Global.StringEquals(name, "QY", true))
						result = ecKey.QY;
					else if (SBStrUtils.__Global.StringEquals(name, "Base", true))
						result = ecKey.Base;
					else if (SBStrUtils.__Global.StringEquals(name, "P", true))
						result = ecKey.P;
					else if (SBStrUtils.__Global.StringEquals(name, "CurveOID", true))
						result = ecKey.CurveOID;
					else if (SBStrUtils.__Global.StringEquals(name, "Seed", true))
						result = ecKey.Seed;
					else
						ValueUtilities.ThrowWithCode(1048580, "Unsupported key parameter");
				}
				else if (key is SBPublicKeyCrypto.TElDHKeyMaterial dhKey)
				{
					if (SBStrUtils.__Global.StringEquals(name, "P", true))
						result = dhKey.P;
					else if (SBStrUtils.__Global.StringEquals(name, "G", true))
						result = dhKey.G;
					else if (SBStrUtils.__Global.StringEquals(name, "X", true))
						result = dhKey.X;
					else if (SBStrUtils.__Global.StringEquals(name, "Y", true))
						result = dhKey.Y;
					else if (SBStrUtils.__Global.StringEquals(name, "PeerY", true))
						result = dhKey.PeerY;
					else
						ValueUtilities.ThrowWithCode(1048580, "Unsupported key parameter");
				}
				else if (key is SBPublicKeyCrypto.TElElGamalKeyMaterial elGamalKey)
				{
					if (SBStrUtils.__Global.StringEquals(name, "P", true))
						result = elGamalKey.P;
					else if (SBStrUtils.__Global.StringEquals(name, "G", true))
						result = elGamalKey.G;
					else if (SBStrUtils.__Global.StringEquals(name, "X", true))
						result = elGamalKey.X;
					else if (SBStrUtils.__Global.StringEquals(name, "Y", true))
						result = elGamalKey.Y;
					else
						ValueUtilities.ThrowWithCode(1048580, "Unsupported key parameter");
				}
				else if (key is SBPublicKeyCrypto.TElSRPKeyMaterial srpKey)
				{
					// A_small and Asmall return the same value, as do B_small and Bsmall.
					if (SBStrUtils.__Global.StringEquals(name, "Salt", true))
						result = srpKey.Salt;
					else if (SBStrUtils.__Global.StringEquals(name, "N", true))
						result = srpKey.N;
					else if (SBStrUtils.__Global.StringEquals(name, "G", true))
						result = srpKey.G;
					else if (SBStrUtils.__Global.StringEquals(name, "X", true))
						result = srpKey.X;
					else if (SBStrUtils.__Global.StringEquals(name, "A", true))
						result = srpKey.A;
					else if (SBStrUtils.__Global.StringEquals(name, "A_small", true) || SBStrUtils.__Global.StringEquals(name, "Asmall", true))
						result = srpKey.A_small;
					else if (SBStrUtils.__Global.StringEquals(name, "K", true))
						result = srpKey.K;
					else if (SBStrUtils.__Global.StringEquals(name, "B", true))
						result = srpKey.B;
					else if (SBStrUtils.__Global.StringEquals(name, "B_small", true) || SBStrUtils.__Global.StringEquals(name, "Bsmall", true))
						result = srpKey.B_small;
					else if (SBStrUtils.__Global.StringEquals(name, "V", true))
						result = srpKey.V;
					else if (SBStrUtils.__Global.StringEquals(name, "U", true))
						result = srpKey.U;
					else if (SBStrUtils.__Global.StringEquals(name, "S", true))
						result = srpKey.S;
					else
						ValueUtilities.ThrowWithCode(1048580, "Unsupported key parameter");
				}
				else if (key is SBPublicKeyCrypto.TElEdDSAKeyMaterial edDsaKey)
				{
					if (SBStrUtils.__Global.StringEquals(name, "PublicShare", true))
						result = edDsaKey.PublicShare;
					else if (SBStrUtils.__Global.StringEquals(name, "SecretShare", true))
						result = edDsaKey.SecretShare;
					else
						ValueUtilities.ThrowWithCode(1048580, "Unsupported key parameter");
				}
				else if (key is SBPublicKeyCrypto.TElMLDSAKeyMaterial mlDsaKey)
				{
					if (SBStrUtils.__Global.StringEquals(name, "PublicShare", true))
						result = mlDsaKey.PublicShare;
					else if (SBStrUtils.__Global.StringEquals(name, "SecretShare", true))
						result = mlDsaKey.SecretShare;
					else if (SBStrUtils.__Global.StringEquals(name, "Seed", true))
						result = mlDsaKey.Seed;
					else
						ValueUtilities.ThrowWithCode(1048580, "Unsupported key parameter");
				}
				else if (key is SBPublicKeyCrypto.TElMLKEMKeyMaterial mlKemKey)
				{
					if (SBStrUtils.__Global.StringEquals(name, "PublicShare", true))
						result = mlKemKey.PublicShare;
					else if (SBStrUtils.__Global.StringEquals(name, "SecretShare", true))
						result = mlKemKey.SecretShare;
					else if (SBStrUtils.__Global.StringEquals(name, "Seed", true))
						result = mlKemKey.Seed;
					else
						ValueUtilities.ThrowWithCode(1048580, "Unsupported key parameter");
				}
				else if (key is SBPublicKeyCrypto.TElGOST94KeyMaterial gost94Key)
				{
					if (SBStrUtils.__Global.StringEquals(name, "P", true))
						result = gost94Key.P;
					else if (SBStrUtils.__Global.StringEquals(name, "Q", true))
						result = gost94Key.Q;
					else if (SBStrUtils.__Global.StringEquals(name, "A", true))
						result = gost94Key.A;
					else if (SBStrUtils.__Global.StringEquals(name, "Y", true))
						result = gost94Key.Y;
					else if (SBStrUtils.__Global.StringEquals(name, "X", true))
						result = gost94Key.X;
					else if (SBStrUtils.__Global.StringEquals(name, "ParamSet", true))
						result = gost94Key.ParamSet;
					else if (SBStrUtils.__Global.StringEquals(name, "DigestParamSet", true))
						result = gost94Key.DigestParamSet;
					else if (SBStrUtils.__Global.StringEquals(name, "EncryptionParamSet", true))
						result = gost94Key.EncryptionParamSet;
					else
						ValueUtilities.ThrowWithCode(1048580, "Unsupported key parameter");
				}
				else if (key is SBPublicKeyCrypto.TElGOST2001KeyMaterial gost2001Key)
				{
					if (SBStrUtils.__Global.StringEquals(name, "Q", true))
						result = gost2001Key.Q;
					else if (SBStrUtils.__Global.StringEquals(name, "D", true))
						result = gost2001Key.D;
					else if (SBStrUtils.__Global.StringEquals(name, "ParamSet", true))
						result = gost2001Key.ParamSet;
					else if (SBStrUtils.__Global.StringEquals(name, "DigestParamSet", true))
						result = gost2001Key.DigestParamSet;
					else if (SBStrUtils.__Global.StringEquals(name, "EncryptionParamSet", true))
						result = gost2001Key.EncryptionParamSet;
					else
						ValueUtilities.ThrowWithCode(1048580, "Unsupported key parameter");
				}
				else
					ValueUtilities.ThrowWithCode(1048578, "Unsupported key type");
			}
			else if (key is SBSymmetricCrypto.TElSymmetricKeyMaterial symmetricKey)
			{
				if (SBStrUtils.__Global.StringEquals(name, "IV", true))
					result = symmetricKey.IV;
				else
					ValueUtilities.ThrowWithCode(1048580, "Unsupported key parameter");
			}
			else if (key is SBHashFunction.TElHMACKeyMaterial hmacKey)
			{
				if (SBStrUtils.__Global.StringEquals(name, "Nonce", true))
					result = hmacKey.Nonce;
				else
					ValueUtilities.ThrowWithCode(1048580, "Unsupported key parameter");
			}
			else
				ValueUtilities.ThrowWithCode(1048577, "Unsupported key parameter");
		}
		else
			ValueUtilities.ThrowWithCode(1048578, "No key provided");
		return result;
	}

	/// <summary>
	/// Writes a key value from bytes, cloning value so later changes to the caller's array do not
	/// reach the key. RSA and SRP material accept no names here. With no key loaded, the pair is
	/// queued in FKeyParams as "name=" plus the converter's byte text, which SetupKeyParams later
	/// parses back with ParseBytesValue. Queued names the next key does not support are then
	/// dropped silently.
	/// </summary>
	public void SetKeyPropertyBytes(string name, byte[] value)
	{
		if ((this.CurrentHolder != null) && (this.CurrentHolder.NativeKey != null))
		{
			var key = this.CurrentHolder.NativeKey;
			if (key is SBPublicKeyCrypto.TElPublicKeyMaterial)
			{
				if (key is SBPublicKeyCrypto.TElRSAKeyMaterial)
				{
					// RSA rejects every name here, including the ones GetKeyPropertyBytes can
					// read.
					ValueUtilities.ThrowWithCode(1048580, "Unsupported key parameter");
				}
				else if (key is SBPublicKeyCrypto.TElDSAKeyMaterial dsaKey)
				{
					if (SBStrUtils.__Global.StringEquals(name, "P", true))
						dsaKey.P = SBBufferUtils.__Global.CloneArray(value);
					else if (SBStrUtils.__Global.StringEquals(name, "Q", true))
						dsaKey.Q = SBBufferUtils.__Global.CloneArray(value);
					else if (SBStrUtils.__Global.StringEquals(name, "G", true))
						dsaKey.G = SBBufferUtils.__Global.CloneArray(value);
					else if (SBStrUtils.__Global.StringEquals(name, "Y", true))
						dsaKey.Y = SBBufferUtils.__Global.CloneArray(value);
					else if (SBStrUtils.__Global.StringEquals(name, "X", true))
						dsaKey.X = SBBufferUtils.__Global.CloneArray(value);
					else
						ValueUtilities.ThrowWithCode(1048580, "Unsupported key parameter");
				}
				else if (key is SBPublicKeyCrypto.TElECKeyMaterial ecKey)
				{
					if (SBStrUtils.__Global.StringEquals(name, "D", true))
						ecKey.D = SBBufferUtils.__Global.CloneArray(value);
					else if (SBStrUtils.__Global.StringEquals(name, "N", true))
						ecKey.N = SBBufferUtils.__Global.CloneArray(value);
					else if (SBStrUtils.__Global.StringEquals(name, "A", true))
						ecKey.A = SBBufferUtils.__Global.CloneArray(value);
					else if (SBStrUtils.__Global.StringEquals(name, "B", true))
						ecKey.B = SBBufferUtils.__Global.CloneArray(value);
					else if (SBStrUtils.__Global.StringEquals(name, "X", true))
						ecKey.X = SBBufferUtils.__Global.CloneArray(value);
					else if (SBStrUtils.__Global.StringEquals(name, "Y", true))
						ecKey.Y = SBBufferUtils.__Global.CloneArray(value);
					else if (SBStrUtils.__Global.StringEquals(name, "Q", true))
						ecKey.Q = SBBufferUtils.__Global.CloneArray(value);
					else if (SBStrUtils.__Global.StringEquals(name, "QX", true))
						ecKey.QX = SBBufferUtils.__Global.CloneArray(value);
					else if (SBStrUtils.__Global.StringEquals(name, "QY", true))
						ecKey.QY = SBBufferUtils.__Global.CloneArray(value);
					else if (SBStrUtils.__Global.StringEquals(name, "Base", true))
						ecKey.Base = SBBufferUtils.__Global.CloneArray(value);
					else if (SBStrUtils.__Global.StringEquals(name, "P", true))
						ecKey.P = SBBufferUtils.__Global.CloneArray(value);
					else if (SBStrUtils.__Global.StringEquals(name, "CurveOID", true))
						ecKey.CurveOID = SBBufferUtils.__Global.CloneArray(value);
					else if (SBStrUtils.__Global.StringEquals(name, "Seed", true))
						ecKey.Seed = SBBufferUtils.__Global.CloneArray(value);
					else
						ValueUtilities.ThrowWithCode(1048580, "Unsupported key parameter");
				}
				else if (key is SBPublicKeyCrypto.TElDHKeyMaterial dhKey)
				{
					if (SBStrUtils.__Global.StringEquals(name, "P", true))
						dhKey.P = SBBufferUtils.__Global.CloneArray(value);
					else if (SBStrUtils.__Global.StringEquals(name, "G", true))
						dhKey.G = SBBufferUtils.__Global.CloneArray(value);
					else if (SBStrUtils.__Global.StringEquals(name, "X", true))
						dhKey.X = SBBufferUtils.__Global.CloneArray(value);
					else if (SBStrUtils.__Global.StringEquals(name, "Y", true))
						dhKey.Y = SBBufferUtils.__Global.CloneArray(value);
					else if (SBStrUtils.__Global.StringEquals(name, "PeerY", true))
						dhKey.PeerY = SBBufferUtils.__Global.CloneArray(value);
					else
						ValueUtilities.ThrowWithCode(1048580, "Unsupported key parameter");
				}
				else if (key is SBPublicKeyCrypto.TElElGamalKeyMaterial elGamalKey)
				{
					if (SBStrUtils.__Global.StringEquals(name, "P", true))
						elGamalKey.P = SBBufferUtils.__Global.CloneArray(value);
					else if (SBStrUtils.__Global.StringEquals(name, "G", true))
						elGamalKey.G = SBBufferUtils.__Global.CloneArray(value);
					else if (SBStrUtils.__Global.StringEquals(name, "X", true))
						elGamalKey.X = SBBufferUtils.__Global.CloneArray(value);
					else if (SBStrUtils.__Global.StringEquals(name, "Y", true))
						elGamalKey.Y = SBBufferUtils.__Global.CloneArray(value);
					else
						ValueUtilities.ThrowWithCode(1048580, "Unsupported key parameter");
				}
				else if (key is SBPublicKeyCrypto.TElSRPKeyMaterial)
				{
					ValueUtilities.ThrowWithCode(1048580, "Unsupported key parameter");
				}
				else if (key is SBPublicKeyCrypto.TElEdDSAKeyMaterial edDsaKey)
				{
					if (SBStrUtils.__Global.StringEquals(name, "PublicShare", true))
						edDsaKey.PublicShare = SBBufferUtils.__Global.CloneArray(value);
					else if (SBStrUtils.__Global.StringEquals(name, "SecretShare", true))
						edDsaKey.SecretShare = SBBufferUtils.__Global.CloneArray(value);
					else
						ValueUtilities.ThrowWithCode(1048580, "Unsupported key parameter");
				}
				else if (key is SBPublicKeyCrypto.TElMLDSAKeyMaterial mlDsaKey)
				{
					if (SBStrUtils.__Global.StringEquals(name, "PublicShare", true))
						mlDsaKey.PublicShare = SBBufferUtils.__Global.CloneArray(value);
					else if (SBStrUtils.__Global.StringEquals(name, "SecretShare", true))
						mlDsaKey.SecretShare = SBBufferUtils.__Global.CloneArray(value);
					else if (SBStrUtils.__Global.StringEquals(name, "Seed", true))
						mlDsaKey.Seed = SBBufferUtils.__Global.CloneArray(value);
					else
						ValueUtilities.ThrowWithCode(1048580, "Unsupported key parameter");
				}
				else if (key is SBPublicKeyCrypto.TElMLKEMKeyMaterial mlKemKey)
				{
					if (SBStrUtils.__Global.StringEquals(name, "PublicShare", true))
						mlKemKey.PublicShare = SBBufferUtils.__Global.CloneArray(value);
					else if (SBStrUtils.__Global.StringEquals(name, "SecretShare", true))
						mlKemKey.SecretShare = SBBufferUtils.__Global.CloneArray(value);
					else if (SBStrUtils.__Global.StringEquals(name, "Seed", true))
						mlKemKey.Seed = SBBufferUtils.__Global.CloneArray(value);
					else
						ValueUtilities.ThrowWithCode(1048580, "Unsupported key parameter");
				}
				else if (key is SBPublicKeyCrypto.TElGOST94KeyMaterial gost94Key)
				{
					if (SBStrUtils.__Global.StringEquals(name, "Y", true))
						gost94Key.Y = SBBufferUtils.__Global.CloneArray(value);
					else if (SBStrUtils.__Global.StringEquals(name, "X", true))
						gost94Key.X = SBBufferUtils.__Global.CloneArray(value);
					else if (SBStrUtils.__Global.StringEquals(name, "ParamSet", true))
						gost94Key.ParamSet = SBBufferUtils.__Global.CloneArray(value);
					else if (SBStrUtils.__Global.StringEquals(name, "DigestParamSet", true))
						gost94Key.DigestParamSet = SBBufferUtils.__Global.CloneArray(value);
					else if (SBStrUtils.__Global.StringEquals(name, "EncryptionParamSet", true))
						gost94Key.EncryptionParamSet = SBBufferUtils.__Global.CloneArray(value);
					else
						ValueUtilities.ThrowWithCode(1048580, "Unsupported key parameter");
				}
				else if (key is SBPublicKeyCrypto.TElGOST2001KeyMaterial gost2001Key)
				{
					if (SBStrUtils.__Global.StringEquals(name, "Q", true))
						gost2001Key.Q = SBBufferUtils.__Global.CloneArray(value);
					else if (SBStrUtils.__Global.StringEquals(name, "D", true))
						gost2001Key.D = SBBufferUtils.__Global.CloneArray(value);
					else if (SBStrUtils.__Global.StringEquals(name, "ParamSet", true))
						gost2001Key.ParamSet = SBBufferUtils.__Global.CloneArray(value);
					else if (SBStrUtils.__Global.StringEquals(name, "DigestParamSet", true))
						gost2001Key.DigestParamSet = SBBufferUtils.__Global.CloneArray(value);
					else if (SBStrUtils.__Global.StringEquals(name, "EncryptionParamSet", true))
						gost2001Key.EncryptionParamSet = SBBufferUtils.__Global.CloneArray(value);
					else
						ValueUtilities.ThrowWithCode(1048580, "Unsupported key parameter");
				}
				else
					ValueUtilities.ThrowWithCode(1048578, "Unsupported key type");
			}
			else if (key is SBSymmetricCrypto.TElSymmetricKeyMaterial symmetricKey)
			{
				if (SBStrUtils.__Global.StringEquals(name, "IV", true))
					symmetricKey.IV = SBBufferUtils.__Global.CloneArray(value);
				else
					ValueUtilities.ThrowWithCode(1048580, "Unsupported key parameter");
			}
			else if (key is SBHashFunction.TElHMACKeyMaterial hmacKey)
			{
				if (SBStrUtils.__Global.StringEquals(name, "Nonce", true))
					hmacKey.Nonce = SBBufferUtils.__Global.CloneArray(value);
				else
					ValueUtilities.ThrowWithCode(1048580, "Unsupported key parameter");
			}
			else
				ValueUtilities.ThrowWithCode(1048578, "Unsupported key type");
		}
		else
		{
			// The queued entry applies to every key created later, until ResetState or
			// ResetToDefaults clears the list.
			FKeyParams.Add(name + "=" + GetConverter().FormatBytes(value));
		}
	}

	/// <summary>
	/// Returns a key value as text through the converter. ProviderName works for any key. Handle
	/// and PubHandle are read as 64-bit integers from the provider property buffer at offset 0, and
	/// Label as UTF-8, each yielding an empty string when there is no provider key. Other names
	/// depend on the material type and cover the byte, integer and boolean values handled elsewhere
	/// in this class. Unsupported names throw 1048580, and an unrecognised key type or a missing
	/// key throws 1048578.
	/// </summary>
	public string GetKeyProperty(string name)
	{
		string result = default;
		if ((this.CurrentHolder != null) && (this.CurrentHolder.NativeKey != null))
		{
			var key = this.CurrentHolder.NativeKey;
			if (SBStrUtils.__Global.StringEquals(name, "ProviderName", true))
			{
				result = GetConverter().FormatString(key.ProviderName);
				// Returns at once, so the provider name is available for every key type.
				return result;
			}
			if (SBStrUtils.__Global.StringEquals(name, "Handle", true))
			{
				if (key.CryptoKey != null)
					result = ValueUtilities.LongToString(SBCryptoProvUtils.__Global.GetInt64PropFromBuffer(key.CryptoKey.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_PKCS11_KEY_HANDLE, SBUtils.__Global.EmptyArray()), 0));
				else
					result = "";
			}
			else if (SBStrUtils.__Global.StringEquals(name, "PubHandle", true))
			{
				if (key.CryptoKey != null)
					result = ValueUtilities.LongToString(SBCryptoProvUtils.__Global.GetInt64PropFromBuffer(key.CryptoKey.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_PKCS11_PUBKEY_HANDLE, SBUtils.__Global.EmptyArray()), 0));
				else
					result = "";
			}
			else if (SBStrUtils.__Global.StringEquals(name, "Label", true))
			{
				if (key.CryptoKey != null)
					result = SBStrUtils.__Global.UTF8ToStr(key.CryptoKey.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_PKCS11_LABEL, SBUtils.__Global.EmptyArray()));
				else
					result = "";
			}
			else if (key is SBPublicKeyCrypto.TElPublicKeyMaterial publicKey)
			{
				if (SBStrUtils.__Global.StringEquals(name, "CNGKeyHandle", true))
				{
					// The handle is converted to a pointer-sized value and then to long before
					// formatting.
					result = GetConverter().FormatLong((long) (System.IntPtr) publicKey.CNGKeyHandle);
					return result;
				}
				if (key is SBPublicKeyCrypto.TElRSAKeyMaterial rsaKey)
				{
					if (SBStrUtils.__Global.StringEquals(name, "StrLabel", true))
						result = GetConverter().FormatString(rsaKey.StrLabel);
					else if (SBStrUtils.__Global.StringEquals(name, "SaltSize", true))
						result = GetConverter().FormatLong(rsaKey.SaltSize);
					else if (SBStrUtils.__Global.StringEquals(name, "MGFAlgorithm", true))
						result = GetConverter().FormatLong(rsaKey.MGFAlgorithm);
					else if (SBStrUtils.__Global.StringEquals(name, "TrailerField", true))
						result = GetConverter().FormatLong(rsaKey.TrailerField);
					else if (SBStrUtils.__Global.StringEquals(name, "RawPublicKey", true))
						result = GetConverter().FormatBool(rsaKey.RawPublicKey);
					else if (SBStrUtils.__Global.StringEquals(name, "PublicModulus", true))
						result = GetConverter().FormatBytes(rsaKey.PublicModulus);
					else if (SBStrUtils.__Global.StringEquals(name, "PublicExponent", true))
						result = GetConverter().FormatBytes(rsaKey.PublicExponent);
					else if (SBStrUtils.__Global.StringEquals(name, "PrivateExponent", true))
						result = GetConverter().FormatBytes(rsaKey.PrivateExponent);
					else
						ValueUtilities.ThrowWithCode(1048580, "Unsupported key parameter");
				}
				else if (key is SBPublicKeyCrypto.TElDSAKeyMaterial dsaKey)
				{
					if (SBStrUtils.__Global.StringEquals(name, "StrictKeyValidation", true))
						result = GetConverter().FormatBool(dsaKey.StrictKeyValidation);
					else if (SBStrUtils.__Global.StringEquals(name, "P", true))
						result = GetConverter().FormatBytes(dsaKey.P);
					else if (SBStrUtils.__Global.StringEquals(name, "Q", true))
						result = GetConverter().FormatBytes(dsaKey.Q);
					else if (SBStrUtils.__Global.StringEquals(name, "G", true))
						result = GetConverter().FormatBytes(dsaKey.G);
					else if (SBStrUtils.__Global.StringEquals(name, "Y", true))
						result = GetConverter().FormatBytes(dsaKey.Y);
					else if (SBStrUtils.__Global.StringEquals(name, "X", true))
						result = GetConverter().FormatBytes(dsaKey.X);
					else
						ValueUtilities.ThrowWithCode(1048580, "Unsupported key parameter");
				}
				else if (key is SBPublicKeyCrypto.TElECKeyMaterial ecKey)
				{
					// Field and FieldBits can be read here but have no setter in
					// InternalSetKeyParam or SetKeyPropertyBytes.
					if (SBStrUtils.__Global.StringEquals(name, "CompressPoints", true))
						result = GetConverter().FormatBool(ecKey.CompressPoints);
					else if (SBStrUtils.__Global.StringEquals(name, "HybridPoints", true))
						result = GetConverter().FormatBool(ecKey.HybridPoints);
					else if (SBStrUtils.__Global.StringEquals(name, "FieldType", true))
						result = GetConverter().FormatLong(ecKey.FieldType);
					else if (SBStrUtils.__Global.StringEquals(name, "Field", true))
						result = GetConverter().FormatLong(ecKey.Field);
					else if (SBStrUtils.__Global.StringEquals(name, "FieldBits", true))
						result = GetConverter().FormatLong(ecKey.FieldBits);
					else if (SBStrUtils.__Global.StringEquals(name, "M", true))
						result = GetConverter().FormatLong(ecKey.M);
					else if (SBStrUtils.__Global.StringEquals(name, "K1", true))
						result = GetConverter().FormatLong(ecKey.K1);
					else if (SBStrUtils.__Global.StringEquals(name, "K2", true))
						result = GetConverter().FormatLong(ecKey.K2);
					else if (SBStrUtils.__Global.StringEquals(name, "K3", true))
						result = GetConverter().FormatLong(ecKey.K3);
					else if (SBStrUtils.__Global.StringEquals(name, "K4", true))
						result = GetConverter().FormatLong(ecKey.K4);
					else if (SBStrUtils.__Global.StringEquals(name, "D", true))
						result = GetConverter().FormatBytes(ecKey.D);
					else if (SBStrUtils.__Global.StringEquals(name, "N", true))
						result = GetConverter().FormatBytes(ecKey.N);
					else if (SBStrUtils.__Global.StringEquals(name, "H", true))
						result = GetConverter().FormatLong(ecKey.H);
					else if (SBStrUtils.__Global.StringEquals(name, "A", true))
						result = GetConverter().FormatBytes(ecKey.A);
					else if (SBStrUtils.__Global.StringEquals(name, "B", true))
						result = GetConverter().FormatBytes(ecKey.B);
					else if (SBStrUtils.__Global.StringEquals(name, "X", true))
						result = GetConverter().FormatBytes(ecKey.X);
					else if (SBStrUtils.__Global.StringEquals(name, "Y", true))
						result = GetConverter().FormatBytes(ecKey.Y);
					else if (SBStrUtils.__Global.StringEquals(name, "Q", true))
						result = GetConverter().FormatBytes(ecKey.Q);
					else if (SBStrUtils.__Global.StringEquals(name, "QX", true))
						result = GetConverter().FormatBytes(ecKey.QX);
					else if (SBStrUtils.__Global.StringEquals(name, "QY", true))
						result = GetConverter().FormatBytes(ecKey.QY);
					else if (SBStrUtils.__Global.StringEquals(name, "Base", true))
						result = GetConverter().FormatBytes(ecKey.Base);
					else if (SBStrUtils.__Global.StringEquals(name, "P", true))
						result = GetConverter().FormatBytes(ecKey.P);
					else if (SBStrUtils.__Global.StringEquals(name, "Curve", true))
						result = GetConverter().FormatLong(ecKey.Curve);
					else if (SBStrUtils.__Global.StringEquals(name, "CurveOID", true))
						result = GetConverter().FormatBytes(ecKey.CurveOID);
					else if (SBStrUtils.__Global.StringEquals(name, "Seed", true))
						result = GetConverter().FormatBytes(ecKey.Seed);
					else
						ValueUtilities.ThrowWithCode(1048580, "Unsupported key parameter");
				}
				else if (key is SBPublicKeyCrypto.TElDHKeyMaterial dhKey)
				{
					if (SBStrUtils.__Global.StringEquals(name, "P", true))
						result = GetConverter().FormatBytes(dhKey.P);
					else if (SBStrUtils.__Global.StringEquals(name, "G", true))
						result = GetConverter().FormatBytes(dhKey.G);
					else if (SBStrUtils.__Global.StringEquals(name, "X", true))
						result = GetConverter().FormatBytes(dhKey.X);
					else if (SBStrUtils.__Global.StringEquals(name, "Y", true))
						result = GetConverter().FormatBytes(dhKey.Y);
					else if (SBStrUtils.__Global.StringEquals(name, "PeerY", true))
						result = GetConverter().FormatBytes(dhKey.PeerY);
					else if (SBStrUtils.__Global.StringEquals(name, "PreserveGroupParameters", true))
						result = GetConverter().FormatBool(dhKey.PreserveGroupParameters);
					else
						ValueUtilities.ThrowWithCode(1048580, "Unsupported key parameter");
				}
				else if (key is SBPublicKeyCrypto.TElElGamalKeyMaterial elGamalKey)
				{
					if (SBStrUtils.__Global.StringEquals(name, "P", true))
						result = GetConverter().FormatBytes(elGamalKey.P);
					else if (SBStrUtils.__Global.StringEquals(name, "G", true))
						result = GetConverter().FormatBytes(elGamalKey.G);
					else if (SBStrUtils.__Global.StringEquals(name, "X", true))
						result = GetConverter().FormatBytes(elGamalKey.X);
					else if (SBStrUtils.__Global.StringEquals(name, "Y", true))
						result = GetConverter().FormatBytes(elGamalKey.Y);
					else
						ValueUtilities.ThrowWithCode(1048580, "Unsupported key parameter");
				}
				else if (key is SBPublicKeyCrypto.TElSRPKeyMaterial srpKey)
				{
					if (SBStrUtils.__Global.StringEquals(name, "Salt", true))
						result = GetConverter().FormatBytes(srpKey.Salt);
					else if (SBStrUtils.__Global.StringEquals(name, "N", true))
						result = GetConverter().FormatBytes(srpKey.N);
					else if (SBStrUtils.__Global.StringEquals(name, "G", true))
						result = GetConverter().FormatBytes(srpKey.G);
					else if (SBStrUtils.__Global.StringEquals(name, "X", true))
						result = GetConverter().FormatBytes(srpKey.X);
					else if (SBStrUtils.__Global.StringEquals(name, "A", true))
						result = GetConverter().FormatBytes(srpKey.A);
					else if (SBStrUtils.__Global.StringEquals(name, "A_small", true) || SBStrUtils.__Global.StringEquals(name, "Asmall", true))
						result = GetConverter().FormatBytes(srpKey.A_small);
					else if (SBStrUtils.__Global.StringEquals(name, "K", true))
						result = GetConverter().FormatBytes(srpKey.K);
					else if (SBStrUtils.__Global.StringEquals(name, "B", true))
						result = GetConverter().FormatBytes(srpKey.B);
					else if (SBStrUtils.__Global.StringEquals(name, "B_small", true) || SBStrUtils.__Global.StringEquals(name, "Bsmall", true))
						result = GetConverter().FormatBytes(srpKey.B_small);
					else if (SBStrUtils.__Global.StringEquals(name, "V", true))
						result = GetConverter().FormatBytes(srpKey.V);
					else if (SBStrUtils.__Global.StringEquals(name, "U", true))
						result = GetConverter().FormatBytes(srpKey.U);
					else if (SBStrUtils.__Global.StringEquals(name, "S", true))
						result = GetConverter().FormatBytes(srpKey.S);
					else
						ValueUtilities.ThrowWithCode(1048580, "Unsupported key parameter");
				}
				else if (key is SBPublicKeyCrypto.TElEdDSAKeyMaterial edDsaKey)
				{
					if (SBStrUtils.__Global.StringEquals(name, "StrictKeyValidation", true))
						result = GetConverter().FormatBool(edDsaKey.StrictKeyValidation);
					else if (SBStrUtils.__Global.StringEquals(name, "PublicShare", true))
						result = GetConverter().FormatBytes(edDsaKey.PublicShare);
					else if (SBStrUtils.__Global.StringEquals(name, "SecretShare", true))
						result = GetConverter().FormatBytes(edDsaKey.SecretShare);
					else
						ValueUtilities.ThrowWithCode(1048580, "Unsupported key parameter");
				}
				else if (key is SBPublicKeyCrypto.TElMLDSAKeyMaterial mlDsaKey)
				{
					// Algorithm maps the stored OID back to an algorithm id and then to a name.
					// SecretKeyFormat text comes from FormatMlDsaSecretKeyFormat and can be fed
					// back to SetKeyParameter, except "unknown", which the parser rejects.
					if (SBStrUtils.__Global.StringEquals(name, "StrictKeyValidation", true))
						result = GetConverter().FormatBool(mlDsaKey.StrictKeyValidation);
					else if (SBStrUtils.__Global.StringEquals(name, "PublicShare", true))
						result = GetConverter().FormatBytes(mlDsaKey.PublicShare);
					else if (SBStrUtils.__Global.StringEquals(name, "SecretShare", true))
						result = GetConverter().FormatBytes(mlDsaKey.SecretShare);
					else if (SBStrUtils.__Global.StringEquals(name, "Seed", true))
						result = GetConverter().FormatBytes(mlDsaKey.Seed);
					else if (SBStrUtils.__Global.StringEquals(name, "Algorithm", true))
						result = GetConverter().FormatString(CryptoHelpers.FindPublicKeyAlgorithmName(SBConstants.__Global.GetAlgorithmByOID(mlDsaKey.AlgorithmOID, false)));
					else if (SBStrUtils.__Global.StringEquals(name, "SecretKeyFormat", true))
						result = this.FormatMlDsaSecretKeyFormat(mlDsaKey.SecretKeyFormat);
					else
						ValueUtilities.ThrowWithCode(1048580, "Unsupported key parameter");
				}
				else if (key is SBPublicKeyCrypto.TElMLKEMKeyMaterial mlKemKey)
				{
					if (SBStrUtils.__Global.StringEquals(name, "StrictKeyValidation", true))
						result = GetConverter().FormatBool(mlKemKey.StrictKeyValidation);
					else if (SBStrUtils.__Global.StringEquals(name, "PublicShare", true))
						result = GetConverter().FormatBytes(mlKemKey.PublicShare);
					else if (SBStrUtils.__Global.StringEquals(name, "SecretShare", true))
						result = GetConverter().FormatBytes(mlKemKey.SecretShare);
					else if (SBStrUtils.__Global.StringEquals(name, "Seed", true))
						result = GetConverter().FormatBytes(mlKemKey.Seed);
					else if (SBStrUtils.__Global.StringEquals(name, "Algorithm", true))
						result = GetConverter().FormatString(CryptoHelpers.FindPublicKeyAlgorithmName(SBConstants.__Global.GetAlgorithmByOID(mlKemKey.AlgorithmOID, false)));
					else if (SBStrUtils.__Global.StringEquals(name, "SecretKeyFormat", true))
						result = this.FormatMlKemSecretKeyFormat(mlKemKey.SecretKeyFormat);
					else
						ValueUtilities.ThrowWithCode(1048580, "Unsupported key parameter");
				}
				else if (key is SBPublicKeyCrypto.TElGOST94KeyMaterial gost94Key)
				{
					if (SBStrUtils.__Global.StringEquals(name, "P", true))
						result = GetConverter().FormatBytes(gost94Key.P);
					else if (SBStrUtils.__Global.StringEquals(name, "Q", true))
						result = GetConverter().FormatBytes(gost94Key.Q);
					else if (SBStrUtils.__Global.StringEquals(name, "A", true))
						result = GetConverter().FormatBytes(gost94Key.A);
					else if (SBStrUtils.__Global.StringEquals(name, "Y", true))
						result = GetConverter().FormatBytes(gost94Key.Y);
					else if (SBStrUtils.__Global.StringEquals(name, "X", true))
						result = GetConverter().FormatBytes(gost94Key.X);
					else if (SBStrUtils.__Global.StringEquals(name, "ParamSet", true))
						result = GetConverter().FormatBytes(gost94Key.ParamSet);
					else if (SBStrUtils.__Global.StringEquals(name, "DigestParamSet", true))
						result = GetConverter().FormatBytes(gost94Key.DigestParamSet);
					else if (SBStrUtils.__Global.StringEquals(name, "EncryptionParamSet", true))
						result = GetConverter().FormatBytes(gost94Key.EncryptionParamSet);
					else
						ValueUtilities.ThrowWithCode(1048580, "Unsupported key parameter");
				}
				else if (key is SBPublicKeyCrypto.TElGOST2001KeyMaterial gost2001Key)
				{
					if (SBStrUtils.__Global.StringEquals(name, "Q", true))
						result = GetConverter().FormatBytes(gost2001Key.Q);
					else if (SBStrUtils.__Global.StringEquals(name, "D", true))
						result = GetConverter().FormatBytes(gost2001Key.D);
					else if (SBStrUtils.__Global.StringEquals(name, "ParamSet", true))
						result = GetConverter().FormatBytes(gost2001Key.ParamSet);
					else if (SBStrUtils.__Global.StringEquals(name, "DigestParamSet", true))
						result = GetConverter().FormatBytes(gost2001Key.DigestParamSet);
					else if (SBStrUtils.__Global.StringEquals(name, "EncryptionParamSet", true))
						result = GetConverter().FormatBytes(gost2001Key.EncryptionParamSet);
					else
						ValueUtilities.ThrowWithCode(1048580, "Unsupported key parameter");
				}
				else
					ValueUtilities.ThrowWithCode(1048578, "Unsupported key type");
			}
			else if (key is SBSymmetricCrypto.TElSymmetricKeyMaterial symmetricKey)
			{
				if (SBStrUtils.__Global.StringEquals(name, "IV", true))
					result = GetConverter().FormatBytes(symmetricKey.IV);
				else
					ValueUtilities.ThrowWithCode(1048580, "Unsupported key parameter");
			}
			else if (key is SBHashFunction.TElHMACKeyMaterial hmacKey)
			{
				if (SBStrUtils.__Global.StringEquals(name, "Nonce", true))
					result = GetConverter().FormatBytes(hmacKey.Nonce);
				else
					ValueUtilities.ThrowWithCode(1048580, "Unsupported key parameter");
			}
			else
				ValueUtilities.ThrowWithCode(1048578, "Unsupported key type");
		}
		else
			ValueUtilities.ThrowWithCode(1048578, "No key provided");
		return result;
	}

	/// <summary>
	/// With a key loaded, the value is applied at once with Silent false, so an unknown name
	/// throws. Without a key, it is queued as plain "name=value" text and applied later in silent
	/// mode, where an unknown or misspelled name is ignored.
	/// </summary>
	public void SetKeyParameter(string name, string value)
	{
		if ((this.CurrentHolder != null) && (this.CurrentHolder.NativeKey != null))
		{
			this.InternalSetKeyParam(this.CurrentHolder.NativeKey, name, value, false);
		}
		else
		{
			FKeyParams.Add(name + "=" + value);
		}
	}

	/// <summary>
	/// Property form of GetKey and SetKey; setting copies into the owned holder.
	/// </summary>
	public CryptoKey2 KeyMaterial
	{
		get
		{
			return this.GetKey();
		}
		set
		{
			this.SetKey(value);
		}
	}

	/// <summary>
	/// Property form of GetCertificate and SetCertificate; setting copies into the owned
	/// certificate holder.
	/// </summary>
	public CertificateEntry Certificate
	{
		get
		{
			return this.GetCertificate();
		}
		set
		{
			this.SetCertificate(value);
		}
	}

	/// <summary>
	/// Handlers are combined into and removed from PasswordNeededHandler; ReadPassword prompts
	/// through PasswordProvider instead.
	/// </summary>
	[EventInfoAttribute("PasswordNeeded")]
	public event PasswordNeededEvent PasswordNeeded
	{
		add
		{
			this.PasswordNeededHandler = System.Delegate.Combine(this.PasswordNeededHandler, value) as PasswordNeededEvent;
		}
		remove
		{
			this.PasswordNeededHandler = System.Delegate.Remove(this.PasswordNeededHandler, value) as PasswordNeededEvent;
		}
	}

	/// <summary>
	/// Every instance uses the same static converter, which is also the factory passed to the
	/// register and unregister calls.
	/// </summary>
	public override ComponentBase.ValueConverter GetConverter()
	{
		return CryptoKeyManager2.KeyManagerMetaClass.Instance92;
	}

	public static void RegisterMetaClass(ComponentBase.ValueConverter metaClass)
	{
		ProviderSettings.ProviderFactory.Instance.Open2();
	}

	public static void UnregisterMetaClass(ComponentBase.ValueConverter metaClass)
	{
		ProviderSettings.ProviderFactory.Instance.Close2();
	}

	/// <summary>
	/// Trims and lower-cases the converter's raw text, then maps "plain", "seed", "expanded-key"
	/// and "both" to the enum, with empty text also meaning seed. For example, " Expanded-Key "
	/// becomes "expanded-key" and maps to mdskfExpandedKey. Any other text throws code 1048580 with
	/// "Invalid value".
	/// </summary>
	internal SBPublicKeyCrypto.TSBMLDSASecretKeyFormat ParseMlDsaSecretKeyFormat(string Value)
	{
		string text = ValueUtilities.ToLowerSafe(ValueUtilities.TrimOrEmpty(this.GetConverter().FormatRaw(Value)));
		SBPublicKeyCrypto.TSBMLDSASecretKeyFormat result;
		if (SBStrUtils.__Global.StringEquals(text, "plain", true))
			result = SBPublicKeyCrypto.TSBMLDSASecretKeyFormat.mdskfPlain;
		else if (ValueUtilities.IsNullOrEmptyString(text) || SBStrUtils.__Global.StringEquals(text, "seed", true))
			result = SBPublicKeyCrypto.TSBMLDSASecretKeyFormat.mdskfSeed;
		else if (SBStrUtils.__Global.StringEquals(text, "expanded-key", true))
			result = SBPublicKeyCrypto.TSBMLDSASecretKeyFormat.mdskfExpandedKey;
		else if (SBStrUtils.__Global.StringEquals(text, "both", true))
			result = SBPublicKeyCrypto.TSBMLDSASecretKeyFormat.mdskfBoth;
		else
			throw new SecureBlackboxErrorBase(1048580, "Invalid value");
		return result;
	}

	/// <summary>
	/// Applies the same mapping for ML-KEM, with empty text again meaning seed.
	/// </summary>
	internal SBPublicKeyCrypto.TSBMLKEMSecretKeyFormat ParseMlKemSecretKeyFormat(string Value)
	{
		string text = ValueUtilities.ToLowerSafe(ValueUtilities.TrimOrEmpty(this.GetConverter().FormatRaw(Value)));
		SBPublicKeyCrypto.TSBMLKEMSecretKeyFormat result;
		if (SBStrUtils.__Global.StringEquals(text, "plain", true))
			result = SBPublicKeyCrypto.TSBMLKEMSecretKeyFormat.mkskfPlain;
		else if (ValueUtilities.IsNullOrEmptyString(text) || SBStrUtils.__Global.StringEquals(text, "seed", true))
			result = SBPublicKeyCrypto.TSBMLKEMSecretKeyFormat.mkskfSeed;
		else if (SBStrUtils.__Global.StringEquals(text, "expanded-key", true))
			result = SBPublicKeyCrypto.TSBMLKEMSecretKeyFormat.mkskfExpandedKey;
		else if (SBStrUtils.__Global.StringEquals(text, "both", true))
			result = SBPublicKeyCrypto.TSBMLKEMSecretKeyFormat.mkskfBoth;
		else
			throw new SecureBlackboxErrorBase(1048580, "Invalid value");
		return result;
	}

	/// <summary>
	/// Static helper that reaches the manager through state. It takes the password from state or
	/// from ReadPassword, parses json as an octet-sequence JSON web key, and converts it into
	/// symmetric material with the queued parameters applied. It then assigns the material to the
	/// owner's current holder and records the key's ID as UTF-8 bytes. The parsed key and the
	/// temporary material are disposed in nested finally blocks.
	/// </summary>
	internal static void ImportJwkSymmetric(ref CryptoKeyManager2.JwkImportState state, string json)
	{
		SBJWCrypto.TElJWKey jwk = new SBJWCrypto.TElJWKey(null);
		SBSymmetricCrypto.TElSymmetricKeyMaterial key;
		string password;
		object disposable;
		try
		{
			if (!string.IsNullOrEmpty(state.Password))
				password = state.Password;
			else
				password = state.Owner.ReadPassword("Read password for JSON file");
			jwk.LoadFromString(json, password, SBJWCrypto.TSBJWKeyUse.jwuseUnknown, SBJWCrypto.TSBJWKeyType.jwkOctetSequence);
			key = new SBSymmetricCrypto.TElSymmetricKeyMaterial(state.Owner.Prov);
			try
			{
				state.Owner.SetupKeyParams(key);
				jwk.SaveToKeyMaterial(key, false);
				if (state.Owner.CurrentHolder == null)
					state.Owner.CurrentHolder = state.Owner.DefaultHolder;
				state.Owner.CurrentHolder.AssignKey(key);
				// KeyId is set after AssignKey, from the JSON key's ID.
				state.Owner.CurrentHolder.KeyId = SBStrUtils.__Global.StrToUTF8(jwk.KeyID);
			}
			finally
			{
				disposable = key;
				ValueUtilities.DisposeAndNull(ref disposable);
				key = (SBSymmetricCrypto.TElSymmetricKeyMaterial) disposable;
			}
		}
		finally
		{
			disposable = jwk;
			ValueUtilities.DisposeAndNull(ref disposable);
			jwk = (SBJWCrypto.TElJWKey) disposable;
		}
	}

	/// <summary>
	/// RSA variant: keyType 1 converts with the second argument true, keyType 2 with false, and any
	/// other value tries false first and retries with true when that throws.
	/// </summary>
	internal static void ImportJwkRsa(ref CryptoKeyManager2.JwkImportState state, string json, int keyType)
	{
		SBJWCrypto.TElJWKey jwk = new SBJWCrypto.TElJWKey(null);
		SBPublicKeyCrypto.TElRSAKeyMaterial key;
		string password;
		object disposable;
		try
		{
			if (!string.IsNullOrEmpty(state.Password))
				password = state.Password;
			else
				password = state.Owner.ReadPassword("Read password for JSON file");
			jwk.LoadFromString(json, password, SBJWCrypto.TSBJWKeyUse.jwuseUnknown, SBJWCrypto.TSBJWKeyType.jwkRSA);
			key = new SBPublicKeyCrypto.TElRSAKeyMaterial(state.Owner.Prov);
			try
			{
				state.Owner.SetupKeyParams(key);
				switch (keyType)
				{
					case 1:
						jwk.SaveToKeyMaterial(key, true);
						break;
					case 2:
						jwk.SaveToKeyMaterial(key, false);
						break;
					default:
						bool loaded = false;
						try
						{
							jwk.SaveToKeyMaterial(key, false);
							loaded = true;
						}
						catch (System.Exception) { }
						if (!loaded)
							jwk.SaveToKeyMaterial(key, true);
						break;
				}
				if (state.Owner.CurrentHolder == null)
					state.Owner.CurrentHolder = state.Owner.DefaultHolder;
				state.Owner.CurrentHolder.AssignKey(key);
				state.Owner.CurrentHolder.KeyId = SBStrUtils.__Global.StrToUTF8(jwk.KeyID);
			}
			finally
			{
				disposable = key;
				ValueUtilities.DisposeAndNull(ref disposable);
				key = (SBPublicKeyCrypto.TElRSAKeyMaterial) disposable;
			}
		}
		finally
		{
			disposable = jwk;
			ValueUtilities.DisposeAndNull(ref disposable);
			jwk = (SBJWCrypto.TElJWKey) disposable;
		}
	}

	/// <summary>
	/// EC variant with the same keyType handling as ImportJwkRsa, parsing the JSON as an
	/// elliptic-curve key.
	/// </summary>
	internal static void ImportJwkEc(ref CryptoKeyManager2.JwkImportState state, string json, int keyType)
	{
		SBJWCrypto.TElJWKey jwk = new SBJWCrypto.TElJWKey(null);
		SBPublicKeyCrypto.TElECKeyMaterial key;
		string password;
		object disposable;
		try
		{
			if (!string.IsNullOrEmpty(state.Password))
				password = state.Password;
			else
				password = state.Owner.ReadPassword("Read password for JSON file");
			jwk.LoadFromString(json, password, SBJWCrypto.TSBJWKeyUse.jwuseUnknown, SBJWCrypto.TSBJWKeyType.jwkEllipticCurve);
			key = new SBPublicKeyCrypto.TElECKeyMaterial(state.Owner.Prov);
			try
			{
				state.Owner.SetupKeyParams(key);
				switch (keyType)
				{
					case 1:
						jwk.SaveToKeyMaterial(key, true);
						break;
					case 2:
						jwk.SaveToKeyMaterial(key, false);
						break;
					default:
						bool loaded = false;
						try
						{
							jwk.SaveToKeyMaterial(key, false);
							loaded = true;
						}
						catch (System.Exception) { }
						if (!loaded)
							jwk.SaveToKeyMaterial(key, true);
						break;
				}
				if (state.Owner.CurrentHolder == null)
					state.Owner.CurrentHolder = state.Owner.DefaultHolder;
				state.Owner.CurrentHolder.AssignKey(key);
				state.Owner.CurrentHolder.KeyId = SBStrUtils.__Global.StrToUTF8(jwk.KeyID);
			}
			finally
			{
				disposable = key;
				ValueUtilities.DisposeAndNull(ref disposable);
				key = (SBPublicKeyCrypto.TElECKeyMaterial) disposable;
			}
		}
		finally
		{
			disposable = jwk;
			ValueUtilities.DisposeAndNull(ref disposable);
			jwk = (SBJWCrypto.TElJWKey) disposable;
		}
	}

	/// <summary>
	/// Loads symmetric bytes. When the length fits the strict range for the algorithm, data is used
	/// directly as the key; otherwise Load tries to parse it as an encoded key, and if that throws,
	/// the looser range decides between using data directly and rethrowing. For example, 16 bytes
	/// for id 28677 become the key directly. 100 bytes for id 28706 go through Load first and, if
	/// that fails, still become the key, since 1 to 256 allows them.
	/// </summary>
	internal void LoadSymmetricKey(int algorithm, byte[] data)
	{
		SBSymmetricCrypto.TElSymmetricKeyMaterial key = new SBSymmetricCrypto.TElSymmetricKeyMaterial(algorithm, this.Prov);
		try
		{
			this.SetupKeyParams(key);
			int length = data != null ? data.Length : 0;
			if (this.IsValidSymmetricKeySize(algorithm, length, true))
			{
				// The raw bytes are assigned as given, with no parsing step.
				key.Key = data;
			}
			else
			{
				try
				{
					key.Load(data, 0, length);
				}
				catch (System.Exception)
				{
					if (this.IsValidSymmetricKeySize(algorithm, length, false))
						key.Key = data;
					else
						throw;
				}
			}
			if (this.CurrentHolder == null)
				this.CurrentHolder = this.DefaultHolder;
			this.CurrentHolder.AssignKey(key);
		}
		finally
		{
			object disposable = key;
			ValueUtilities.DisposeAndNull(ref disposable);
			key = (SBSymmetricCrypto.TElSymmetricKeyMaterial) disposable;
		}
	}

	/// <summary>
	/// DH loading sets no passphrase: keyType 1 loads the public part, 2 the secret part, and any
	/// other value tries the secret part and then the public part.
	/// </summary>
	internal void LoadDhKey(byte[] data, int keyType)
	{
		SBPublicKeyCrypto.TElDHKeyMaterial key = new SBPublicKeyCrypto.TElDHKeyMaterial(this.Prov);
		try
		{
			this.SetupKeyParams(key);
			int length = data != null ? data.Length : 0;
			switch (keyType)
			{
				case 1:
					key.LoadPublic(data, 0, length);
					break;
				case 2:
					key.LoadSecret(data, 0, length);
					break;
				default:
					bool loaded = true;
					try
					{
						key.LoadSecret(data, 0, length);
					}
					catch (System.Exception)
					{
						loaded = false;
					}
					if (!loaded)
						key.LoadPublic(data, 0, length);
					break;
			}
			if (this.CurrentHolder == null)
				this.CurrentHolder = this.DefaultHolder;
			this.CurrentHolder.AssignKey(key);
		}
		finally
		{
			object disposable = key;
			ValueUtilities.DisposeAndNull(ref disposable);
			key = (SBPublicKeyCrypto.TElDHKeyMaterial) disposable;
		}
	}

	/// <summary>
	/// SRP loading follows the DH pattern; ImportKeyAuto also uses it as the last guess when the
	/// algorithm is empty.
	/// </summary>
	internal void LoadSrpKey(byte[] data, int keyType)
	{
		SBPublicKeyCrypto.TElSRPKeyMaterial key = new SBPublicKeyCrypto.TElSRPKeyMaterial(this.Prov);
		try
		{
			this.SetupKeyParams(key);
			int length = data != null ? data.Length : 0;
			switch (keyType)
			{
				case 1:
					key.LoadPublic(data, 0, length);
					break;
				case 2:
					key.LoadSecret(data, 0, length);
					break;
				default:
					bool loaded = true;
					try
					{
						key.LoadSecret(data, 0, length);
					}
					catch (System.Exception)
					{
						loaded = false;
					}
					if (!loaded)
						key.LoadPublic(data, 0, length);
					break;
			}
			if (this.CurrentHolder == null)
				this.CurrentHolder = this.DefaultHolder;
			this.CurrentHolder.AssignKey(key);
		}
		finally
		{
			object disposable = key;
			ValueUtilities.DisposeAndNull(ref disposable);
			key = (SBPublicKeyCrypto.TElSRPKeyMaterial) disposable;
		}
	}

	/// <summary>
	/// GOST 94 loading follows the DH pattern, without a passphrase.
	/// </summary>
	internal void LoadGost94Key(byte[] data, int keyType)
	{
		SBPublicKeyCrypto.TElGOST94KeyMaterial key = new SBPublicKeyCrypto.TElGOST94KeyMaterial(this.Prov);
		try
		{
			this.SetupKeyParams(key);
			int length = data != null ? data.Length : 0;
			switch (keyType)
			{
				case 1:
					key.LoadPublic(data, 0, length);
					break;
				case 2:
					key.LoadSecret(data, 0, length);
					break;
				default:
					bool loaded = true;
					try
					{
						key.LoadSecret(data, 0, length);
					}
					catch (System.Exception)
					{
						loaded = false;
					}
					if (!loaded)
						key.LoadPublic(data, 0, length);
					break;
			}
			if (this.CurrentHolder == null)
				this.CurrentHolder = this.DefaultHolder;
			this.CurrentHolder.AssignKey(key);
		}
		finally
		{
			object disposable = key;
			ValueUtilities.DisposeAndNull(ref disposable);
			key = (SBPublicKeyCrypto.TElGOST94KeyMaterial) disposable;
		}
	}

	/// <summary>
	/// GOST 2001 loading follows the same pattern as GOST 94.
	/// </summary>
	internal void LoadGost2001Key(byte[] data, int keyType)
	{
		SBPublicKeyCrypto.TElGOST2001KeyMaterial key = new SBPublicKeyCrypto.TElGOST2001KeyMaterial(this.Prov);
		try
		{
			this.SetupKeyParams(key);
			int length = data != null ? data.Length : 0;
			switch (keyType)
			{
				case 1:
					key.LoadPublic(data, 0, length);
					break;
				case 2:
					key.LoadSecret(data, 0, length);
					break;
				default:
					bool loaded = true;
					try
					{
						key.LoadSecret(data, 0, length);
					}
					catch (System.Exception)
					{
						loaded = false;
					}
					if (!loaded)
						key.LoadPublic(data, 0, length);
					break;
			}
			if (this.CurrentHolder == null)
				this.CurrentHolder = this.DefaultHolder;
			this.CurrentHolder.AssignKey(key);
		}
		finally
		{
			object disposable = key;
			ValueUtilities.DisposeAndNull(ref disposable);
			key = (SBPublicKeyCrypto.TElGOST2001KeyMaterial) disposable;
		}
	}

	/// <summary>
	/// The bytes are used unchanged as the HMAC key; this method applies no length check.
	/// </summary>
	internal void LoadHmacKey(byte[] data)
	{
		SBHashFunction.TElHMACKeyMaterial key = new SBHashFunction.TElHMACKeyMaterial(this.Prov);
		try
		{
			this.SetupKeyParams(key);
			key.Key = data;
			if (this.CurrentHolder == null)
				this.CurrentHolder = this.DefaultHolder;
			this.CurrentHolder.AssignKey(key);
		}
		finally
		{
			object disposable = key;
			ValueUtilities.DisposeAndNull(ref disposable);
			key = (SBHashFunction.TElHMACKeyMaterial) disposable;
		}
	}

	/// <summary>
	/// Maps the enum to the text that ParseMlDsaSecretKeyFormat accepts, using "unknown" for any
	/// other value, then formats it through the converter.
	/// </summary>
	internal string FormatMlDsaSecretKeyFormat(SBPublicKeyCrypto.TSBMLDSASecretKeyFormat Value)
	{
		string result;
		switch (Value)
		{
			case SBPublicKeyCrypto.TSBMLDSASecretKeyFormat.mdskfPlain:
				result = "plain";
				break;
			case SBPublicKeyCrypto.TSBMLDSASecretKeyFormat.mdskfSeed:
				result = "seed";
				break;
			case SBPublicKeyCrypto.TSBMLDSASecretKeyFormat.mdskfExpandedKey:
				result = "expanded-key";
				break;
			case SBPublicKeyCrypto.TSBMLDSASecretKeyFormat.mdskfBoth:
				result = "both";
				break;
			default:
				result = "unknown";
				break;
		}
		result = this.GetConverter().FormatString(result);
		return result;
	}

	/// <summary>
	/// Applies the same mapping for the ML-KEM format, with "unknown" for unlisted values.
	/// </summary>
	internal string FormatMlKemSecretKeyFormat(SBPublicKeyCrypto.TSBMLKEMSecretKeyFormat Value)
	{
		string result;
		switch (Value)
		{
			case SBPublicKeyCrypto.TSBMLKEMSecretKeyFormat.mkskfPlain:
				result = "plain";
				break;
			case SBPublicKeyCrypto.TSBMLKEMSecretKeyFormat.mkskfSeed:
				result = "seed";
				break;
			case SBPublicKeyCrypto.TSBMLKEMSecretKeyFormat.mkskfExpandedKey:
				result = "expanded-key";
				break;
			case SBPublicKeyCrypto.TSBMLKEMSecretKeyFormat.mkskfBoth:
				result = "both";
				break;
			default:
				result = "unknown";
				break;
		}
		result = this.GetConverter().FormatString(result);
		return result;
	}

	/// <summary>
	/// Factory and converter for this component; its one static instance is what GetConverter
	/// returns and what the register and unregister calls pass.
	/// </summary>
	public class KeyManagerMetaClass : ProviderSettings.ProviderFactory
	{
		public static readonly CryptoKeyManager2.KeyManagerMetaClass Instance92;

		protected internal KeyManagerMetaClass() { }

		/// <summary>
		/// Instance92 is created once, in the static constructor, before the class is first used.
		/// </summary>
		static KeyManagerMetaClass()
		{
			Instance92 = new CryptoKeyManager2.KeyManagerMetaClass();
		}

		public override System.Type GetComponentType()
		{
			return typeof(CryptoKeyManager2);
		}

		/// <summary>
		/// Creates a manager for owner and context, which sets up its holders, parameter list and
		/// defaults in its constructor.
		/// </summary>
		public override object CreateComponent(object owner, object context)
		{
			return new CryptoKeyManager2(owner, context);
		}

		/// <summary>
		/// Open2 and Close2 call back into the static register and unregister methods, passing this
		/// instance.
		/// </summary>
		public override void Open2()
		{
			CryptoKeyManager2.RegisterMetaClass(this);
		}

		public override void Close2()
		{
			CryptoKeyManager2.UnregisterMetaClass(this);
		}
	}

	/// <summary>
	/// Carries the caller's password and the owning manager into the static JWK import helpers. It
	/// is passed by ref, so one value serves every import attempt.
	/// </summary>
	internal struct JwkImportState
	{
		public string Password;
		public CryptoKeyManager2 Owner;
	}
}
}
