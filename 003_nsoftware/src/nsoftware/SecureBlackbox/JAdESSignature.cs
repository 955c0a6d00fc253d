namespace nsoftware.SecureBlackbox {
using System;
using System.ComponentModel;


using Core;

/** <summary>   Describes a JAdES signature.</summary> */
public class JAdESSignature : ICloneable, IDisposable, IDesignerProperties {

	/// <summary>
	/// The wrapped core object; every public property reads or writes it directly, so a disposed
	/// instance has none and any later access fails.
	/// </summary>
	JAdESSignatureCore obj;

	/**
	 * Creates an instance of JAdESSignature, using the default runtime license.
	 */
	public JAdESSignature() {
		obj = new JAdESSignatureCore();
	}

	/**
	 * Creates an instance of JAdESSignature around an existing internal signature object.
	 */
	internal JAdESSignature(JAdESSignatureCore obj) {
		this.obj = obj;
	}

	/// <summary>
	/// Returns the live core object, not a copy, so changes made through it show up in this
	/// wrapper.
	/// </summary>
	internal JAdESSignatureCore Unwrap() {
		return obj;
	}

	[DefaultValue(0)]
	public int ChainValidationDetails {
		// Returns the value of GetReasonCode on the core object as a plain integer, without any
		// conversion.
		get {
			try {
				return obj.GetReasonCode();
			} catch (SecureBlackboxErrorBase ex) {
				// Library errors are rewrapped so callers only see SecureBlackboxException; the
				// same pattern repeats in every accessor below.
				throw new SecureBlackboxException(ex);
			}
		}
	}
	
	/**
	 * Returns the result of the certification chain validation.
	 */
	

	[DefaultValue(ChainValidities.cvtValid)]
	public ChainValidities ChainValidationResult {
		get {
			try {
				// Casts the raw integer to the enum unchecked, so a value with no named member
				// passes through as is.
				return ((ChainValidities) obj.GetChainValidityResult());
			} catch (SecureBlackboxErrorBase ex) {
				throw new SecureBlackboxException(ex);
			}
		}
	}
	
	/** 
	 * Specifies the claimed time of signing. 
	 */
	

	[DefaultValue("")]
	public string ClaimedSigningTime {
		get {
			try {
				return obj.GetCreationDateText();
			} catch (SecureBlackboxErrorBase ex) {
				throw new SecureBlackboxException(ex);
			}
		}
		set {
			try {
				// The value goes to SetCreationDate as text, and the getter reads it back through
				// GetCreationDateText, so the two forms may differ.
				obj.SetCreationDate(value);
			} catch (SecureBlackboxErrorBase ex) {
				throw new SecureBlackboxException(ex);
			}
		}
	}

	[DefaultValue(0)]
	public int CompatibilityErrors {
		get {
			try {
				// Returns the core's GetStatusCode value unchanged.
				return obj.GetStatusCode();
			} catch (SecureBlackboxErrorBase ex) {
				throw new SecureBlackboxException(ex);
			}
		}
	}
	
	/**
	 * Reports whether this signature contains complete validation information and timestamp.
	 */
	

	[DefaultValue(false)]
	public bool ContainsLongTermInfo {
		get {
			try {
				// Reads ReadOverallValid on the core object.
				return obj.ReadOverallValid();
			} catch (SecureBlackboxErrorBase ex) {
				throw new SecureBlackboxException(ex);
			}
		}
	}
	
	/** 
	 * The signed data content type. 
	 * 
	 * <p>Content-type identifier as described in RFC 2045.</p>
	 */
	

	[DefaultValue("")]
	public string ContentType {
		get {
			try {
				return obj.GetContentType();
			} catch (SecureBlackboxErrorBase ex) {
				throw new SecureBlackboxException(ex);
			}
		}
		set {
			try {
				obj.SetContentType(value);
			} catch (SecureBlackboxErrorBase ex) {
				throw new SecureBlackboxException(ex);
			}
		}
	}
	
	/** 
	 * Reports whether the signature in question is a countersignature. 
	 */
	

	[DefaultValue(false)]
	public bool Countersigned {
		get {
			try {
				// Reads ReadSignatureValidFlag on the core object.
				return obj.ReadSignatureValidFlag();
			} catch (SecureBlackboxErrorBase ex) {
				throw new SecureBlackboxException(ex);
			}
		}
	}
	
	/** 
	 * The signed entity's label. 
	 */
	

	[DefaultValue("")]
	public string EntityLabel {
		get {
			try {
				// Read only: the value comes from GetFullUri and there is no setter.
				return obj.GetFullUri();
			} catch (SecureBlackboxErrorBase ex) {
				throw new SecureBlackboxException(ex);
			}
		}
	}
	
	/** 
	 * The hash algorithm used in the signature generation process. 
	 */
	

	[DefaultValue("SHA256")]
	public string HashAlgorithm {
		get {
			try {
				return obj.GetDigestAlgorithm();
			} catch (SecureBlackboxErrorBase ex) {
				throw new SecureBlackboxException(ex);
			}
		}
		set {
			try {
				// The core stores the algorithm name as given; the getter returns the same string.
				obj.SetDigestAlgorithm(value);
			} catch (SecureBlackboxErrorBase ex) {
				throw new SecureBlackboxException(ex);
			}
		}
	}
	
	/** 
	 * The issuer of the signer's certificate. 
	 * 
	 * <p>The Relative Distinguished Name of the certificate issuer.</p>
	 */
	

	[DefaultValue("")]
	public string IssuerRDN {
		get {
			try {
				// Reads GetReference on the core object.
				return obj.GetReference();
			} catch (SecureBlackboxErrorBase ex) {
				throw new SecureBlackboxException(ex);
			}
		}
	}
	
	/** 
	 * Specifies the JAdES version to use. 
	 */
	

	[DefaultValue(JAdESVersions.jav111)]
	public JAdESVersions JAdESVersion {
		get {
			try {
				return ((JAdESVersions) obj.GetVersion());
			} catch (SecureBlackboxErrorBase ex) {
				throw new SecureBlackboxException(ex);
			}
		}
		set {
			try {
				// Stored without a range check, unlike Level, so any integer cast from the enum is
				// kept.
				obj.SetVersion(((int) value));
			} catch (SecureBlackboxErrorBase ex) {
				throw new SecureBlackboxException(ex);
			}
		}
	}

	[DefaultValue("")]
	public string LastArchivalTime {
		get {
			try {
				// Reads GetValidToText on the core object.
				return obj.GetValidToText();
			} catch (SecureBlackboxErrorBase ex) {
				throw new SecureBlackboxException(ex);
			}
		}
	}
	
	/**
	 * Specifies the level of a JAdES signature (applicable for the JAdES version jav111 (JAdES 1.1.1)).
	 * 
	 * <p>Values outside of the supported range are rejected with an error.</p>
	 */
	

	[DefaultValue(JAdESSignatureLevels.jaslBaselineB)]
	public JAdESSignatureLevels Level {
		get {
			try {
				return ((JAdESSignatureLevels) obj.GetLevel());
			} catch (SecureBlackboxErrorBase ex) {
				throw new SecureBlackboxException(ex);
			}
		}
		set {
			try {
				// The core accepts only 1 to 5 and throws otherwise, so a cast like
				// (JAdESSignatureLevels)0 fails here.
				obj.SetLevel(((int) value));
			} catch (SecureBlackboxErrorBase ex) {
				throw new SecureBlackboxException(ex);
			}
		}
	}
	
	/**
	 * Specifies the value of TObjectType as defined by the 2019 version of JAdES.
	 */
	

	[DefaultValue("jose+json")]
	public string ObjectType {
		get {
			try {
				return obj.GetObjectType();
			} catch (SecureBlackboxErrorBase ex) {
				throw new SecureBlackboxException(ex);
			}
		}
		set {
			try {
				obj.SetObjectType(value);
			} catch (SecureBlackboxErrorBase ex) {
				throw new SecureBlackboxException(ex);
			}
		}
	}
	
	/** 
	 * If the signature is a countersignature, contains a reference to the parent's entity label. 
	 */
	

	[DefaultValue("")]
	public string ParentEntity {
		get {
			try {
				// Reads and writes the core's Uri value.
				return obj.GetUri();
			} catch (SecureBlackboxErrorBase ex) {
				throw new SecureBlackboxException(ex);
			}
		}
		set {
			try {
				obj.SetUri(value);
			} catch (SecureBlackboxErrorBase ex) {
				throw new SecureBlackboxException(ex);
			}
		}
	}
	
	/** 
	 * Policy hash value. 
	 * 
	 * <p>Specifies the policy hash value according to the 2019 version of JAdES. </p>
	 */
	

	[DefaultValue("")]
	public string PolicyHash {
		get {
			try {
				// The getter reads the hash as text while the setter passes the string to
				// SetSigPolicyHash.
				return obj.GetSigPolicyHashText();
			} catch (SecureBlackboxErrorBase ex) {
				throw new SecureBlackboxException(ex);
			}
		}
		set {
			try {
				obj.SetSigPolicyHash(value);
			} catch (SecureBlackboxErrorBase ex) {
				throw new SecureBlackboxException(ex);
			}
		}
	}
	
	/** 
	 * The signature policy hashing algorithm. 
	 * 
	 * <p>Specifies the signature policy's hash algorithm according to the 2019 version of JAdES.</p>
	 */
	

	[DefaultValue("")]
	public string PolicyHashAlgorithm {
		get {
			try {
				return obj.GetSigPolicyHashAlgorithm();
			} catch (SecureBlackboxErrorBase ex) {
				throw new SecureBlackboxException(ex);
			}
		}
		set {
			try {
				obj.SetSigPolicyHashAlgorithm(value);
			} catch (SecureBlackboxErrorBase ex) {
				throw new SecureBlackboxException(ex);
			}
		}
	}
	
	/** 
	 * The signature policy ID. 
	 * 
	 * <p>Specifies the policy identifier of the signature policy according to the 2019 version of JAdES.</p>
	 */
	

	[DefaultValue("")]
	public string PolicyID {
		get {
			try {
				return obj.GetSigPolicyId();
			} catch (SecureBlackboxErrorBase ex) {
				throw new SecureBlackboxException(ex);
			}
		}
		set {
			try {
				obj.SetSigPolicyId(value);
			} catch (SecureBlackboxErrorBase ex) {
				throw new SecureBlackboxException(ex);
			}
		}
	}
	
	/** 
	 * The URI to the signature policy document. 
	 * 
	 * <p>Specifies the signature policy document URI according to the 2019 version of JAdES.</p>
	 */
	

	[DefaultValue("")]
	public string PolicyURI {
		get {
			try {
				return obj.GetSigPolicyUri();
			} catch (SecureBlackboxErrorBase ex) {
				throw new SecureBlackboxException(ex);
			}
		}
		set {
			try {
				obj.SetSigPolicyUri(value);
			} catch (SecureBlackboxErrorBase ex) {
				throw new SecureBlackboxException(ex);
			}
		}
	}
	
	/** 
	 * The serial number of the signer's certificate. 
	 * 
	 * <p>The serial number of the signer's certificate.</p>
	 */
	

	public byte[] SerialNumber {
		get {
			try {
				// Reads GetData on the core object; the returned array may be null or empty when
				// there is no value.
				return obj.GetData();
			} catch (SecureBlackboxErrorBase ex) {
				throw new SecureBlackboxException(ex);
			}
		}
	}
	
	/** 
	 * Returns the binary security signature. 
	 * 
	 * <p>Returns the binary security signature.</p>
	 */
	

	public byte[] SignatureBytes {
		get {
			try {
				// Reads GetSignedDataBytes on the core object.
				return obj.GetSignedDataBytes();
			} catch (SecureBlackboxErrorBase ex) {
				throw new SecureBlackboxException(ex);
			}
		}
	}
	
	/** 
	 * Returns the result of the signature's cryptographic validation. 
	 * 
	 * <p>The result of the cryptographic validation of the signature.</p>
	 */
	

	[DefaultValue(SignatureValidities.svtValid)]
	public SignatureValidities SignatureValidationResult {
		get {
			try {
				return ((SignatureValidities) obj.GetSignatureValidityState());
			} catch (SecureBlackboxErrorBase ex) {
				throw new SecureBlackboxException(ex);
			}
		}
	}
	
	/** 
	 * The JAdES object describing the signed data, in its string form. 
	 */
	

	[DefaultValue("")]
	public string SignedData {
		get {
			try {
				return obj.GetSignedData();
			} catch (SecureBlackboxErrorBase ex) {
				throw new SecureBlackboxException(ex);
			}
		}
		set {
			try {
				// Parsed by the core into its JAdES object, and read back by serializing it again,
				// so the text returned may not match the text set.
				obj.SetSignedData(value);
			} catch (SecureBlackboxErrorBase ex) {
				throw new SecureBlackboxException(ex);
			}
		}
	}
	
	/** 
	 * Specifies the JAdES signed data type and hence the type of other properties. 
	 */
	

	[DefaultValue(JAdESSignedDataTypes.jasdtPayload)]
	public JAdESSignedDataTypes SignedDataType {
		get {
			try {
				return ((JAdESSignedDataTypes) obj.GetSignedDataType());
			} catch (SecureBlackboxErrorBase ex) {
				throw new SecureBlackboxException(ex);
			}
		}
		set {
			try {
				obj.SetSignedDataType(((int) value));
			} catch (SecureBlackboxErrorBase ex) {
				throw new SecureBlackboxException(ex);
			}
		}
	}
	
	/** 
	 * The subject key ID of the signer's certificate. 
	 * 
	 * <p>The subject key id of the signer's certificate.</p>
	 */
	

	public byte[] SubjectKeyID {
		get {
			try {
				// Reads GetPayload on the core object.
				return obj.GetPayload();
			} catch (SecureBlackboxErrorBase ex) {
				throw new SecureBlackboxException(ex);
			}
		}
	}
	
	/** 
	 * The subject of the signer's certificate. 
	 * 
	 * <p>The Relative Distinguished Name of the certificate subject.</p>
	 */
	

	[DefaultValue("")]
	public string SubjectRDN {
		get {
			try {
				// Reads GetLabel on the core object.
				return obj.GetLabel();
			} catch (SecureBlackboxErrorBase ex) {
				throw new SecureBlackboxException(ex);
			}
		}
	}
	
	/** 
	 * Reports whether the signature contains a timestamp. 
	 */
	

	[DefaultValue(false)]
	public bool Timestamped {
		get {
			try {
				// Reads ReadChainValidFlag on the core object.
				return obj.ReadChainValidFlag();
			} catch (SecureBlackboxErrorBase ex) {
				throw new SecureBlackboxException(ex);
			}
		}
	}
	
	/** 
	 * The validated time of signing. 
	 */
	

	[DefaultValue("")]
	public string ValidatedSigningTime {
		get {
			try {
				// Reads GetValidFromText on the core object.
				return obj.GetValidFromText();
			} catch (SecureBlackboxErrorBase ex) {
				throw new SecureBlackboxException(ex);
			}
		}
	}
	
	/** 
	 * The log of the JAdES signature validation process. 
	 * 
	 * <p>Contains the log describing all the actions performed during the signature validation process.</p>
	 */
	

	[DefaultValue("")]
	public string ValidationLog {
		get {
			try {
				return obj.GetLog();
			} catch (SecureBlackboxErrorBase ex) {
				throw new SecureBlackboxException(ex);
			}
		}
	}
	
	/**
	 * Disposes of the type.
	 */
	public void Dispose() {
		// The core is disposed only if it implements IDisposable; the field is cleared either way,
		// so a second call does nothing.
		if (obj != null && obj is IDisposable)
			((IDisposable)(obj)).Dispose();
		obj = null;
	}

	public object Clone() {
		// Deep copy through CloneObject; the new wrapper shares no core with this one. Calling
		// this after Dispose throws, because obj is null.
		return new JAdESSignature((JAdESSignatureCore) obj.CloneObject());
	}

	[EditorBrowsable(EditorBrowsableState.Never)]
	public string[] GetDescriptiveProps() {
		// Falls back to an empty array when the core does not provide designer data.
		if (obj is IDesignerProperties)
			return ((IDesignerProperties)obj).GetDescriptiveProps();
		return new string[]{};
	}

	[EditorBrowsable(EditorBrowsableState.Never)]
	public bool GetShouldSerialize() {
		return (obj is IDesignerProperties && ((IDesignerProperties)obj).GetShouldSerialize());
	}
// end of main class
}

}

namespace Core {

using System;

using SBJAdESCore;
using SBUtils;

/// <summary>
/// Core state behind JAdESSignature, holding fields plus named config settings kept alongside the
/// base SignatureConfig settings.
/// </summary>
[ParamInfoAttribute("JAdESSignature", 13058, "")]
public class JAdESSignatureCore : SignatureConfig {
	protected internal int SignedDataTypeValue;
	protected internal int LevelValue;
	protected internal int VersionValue;
	protected internal string ContentTypeValue;
	protected internal string ObjectTypeValue;
	protected internal TElJAdESSigData FSignedData;
	protected internal bool DataBase64Enabled;
	protected internal string KeyIdValue;
	protected internal string CertUrl;
	protected internal byte[] CertThumbprintBytes;
	protected internal string ThumbprintHashAlgorithm;
	protected internal string ProtectedHeaderValue;
	protected internal string UnprotectedHeaderValue;
	protected internal TElJAdESSignerAttrs FSignerAttrs;
	protected internal TElJAdESSignerCommitments FSignerCommitments;
	/// <summary>
	/// Names are matched ignoring case; the base class is asked first, so its names also count.
	/// </summary>
	protected internal override bool HasConfigProperty(string a)
	{
		bool b = base.HasConfigProperty(a)
			|| ValueUtilities.EqualsIgnoreCase(a, "KeyId")
			|| ValueUtilities.EqualsIgnoreCase(a, "CertURL")
			|| ValueUtilities.EqualsIgnoreCase(a, "CertThumbprint")
			|| ValueUtilities.EqualsIgnoreCase(a, "ThumbprintHashAlgorithm")
			|| ValueUtilities.EqualsIgnoreCase(a, "DataBase64")
			|| ValueUtilities.EqualsIgnoreCase(a, "SignerAttrs")
			|| ValueUtilities.EqualsIgnoreCase(a, "SignerCommitments")
			|| ValueUtilities.EqualsIgnoreCase(a, "ProtectedHeader")
			|| ValueUtilities.EqualsIgnoreCase(a, "UnprotectedHeader");
		return b;
	}
	/// <summary>
	/// Byte values are formatted by FormatBytes and flags by FormatBool; SignerAttrs and
	/// SignerCommitments are serialized to JSON text. Unknown names go to the base.
	/// </summary>
	protected internal override string GetConfigProperty(string a)
	{
		string b;
		if (ValueUtilities.EqualsIgnoreCase(a, "KeyId")) {
			b = ComponentBase.ValueConverter.Default.FormatString(KeyIdValue);
		}
		else 
			if (ValueUtilities.EqualsIgnoreCase(a, "CertURL")) {
				b = ComponentBase.ValueConverter.Default.FormatString(CertUrl);
			}
			else 
				if (ValueUtilities.EqualsIgnoreCase(a, "CertThumbprint")) {
					b = ComponentBase.ValueConverter.Default.FormatBytes(CertThumbprintBytes);
				}
				else 
					if (ValueUtilities.EqualsIgnoreCase(a, "ThumbprintHashAlgorithm")) {
						b = ComponentBase.ValueConverter.Default.FormatString(ThumbprintHashAlgorithm);
					}
					else 
						if (ValueUtilities.EqualsIgnoreCase(a, "DataBase64")) {
							b = ComponentBase.ValueConverter.Default.FormatBool(DataBase64Enabled);
						}
						else 
							if (ValueUtilities.EqualsIgnoreCase(a, "ProtectedHeader")) {
								b = ComponentBase.ValueConverter.Default.FormatString(ProtectedHeaderValue);
							}
							else 
								if (ValueUtilities.EqualsIgnoreCase(a, "UnprotectedHeader")) {
									b = ComponentBase.ValueConverter.Default.FormatString(UnprotectedHeaderValue);
								}
								else 
									if (ValueUtilities.EqualsIgnoreCase(a, "SignerAttrs")) {
										b = ComponentBase.ValueConverter.Default.FormatString(JAdESConversions.SaveJAdESObjectToString(FSignerAttrs));
									}
									else 
										if (ValueUtilities.EqualsIgnoreCase(a, "SignerCommitments")) {
											b = ComponentBase.ValueConverter.Default.FormatString(JAdESConversions.SaveJAdESArrayToString(FSignerCommitments));
										}
										else {
											b = base.GetConfigProperty(a);
										}
		return b;
	}
	/// <summary>
	/// Each name is converted to its field's type; unknown names go to the base class.
	/// </summary>
	protected internal override void SetConfigProperty(string a, string b)
	{
		if (ValueUtilities.EqualsIgnoreCase(a, "KeyId")) {
			KeyIdValue = ComponentBase.ValueConverter.Default.FormatRaw(b);
		}
		else 
			if (ValueUtilities.EqualsIgnoreCase(a, "CertURL")) {
				CertUrl = ComponentBase.ValueConverter.Default.FormatRaw(b);
			}
			else 
				if (ValueUtilities.EqualsIgnoreCase(a, "CertThumbprint")) {
					CertThumbprintBytes = ComponentBase.ValueConverter.Default.ParseBytesValue(b);
				}
				else 
					if (ValueUtilities.EqualsIgnoreCase(a, "ThumbprintHashAlgorithm")) {
						// The hash name is passed through CheckHashAlgorithm before it is stored,
						// so a rejected name leaves the old value in place.
						ThumbprintHashAlgorithm = TspHelpers.CheckHashAlgorithm(ComponentBase.ValueConverter.Default.FormatRaw(b));
					}
					else 
						if (ValueUtilities.EqualsIgnoreCase(a, "DataBase64")) {
							// Text that cannot be parsed as a boolean gives false, not an error.
							DataBase64Enabled = ComponentBase.ValueConverter.Default.ParseBoolValueOr(b, false);
						}
						else 
							if (ValueUtilities.EqualsIgnoreCase(a, "ProtectedHeader")) {
								ProtectedHeaderValue = ComponentBase.ValueConverter.Default.FormatRaw(b);
							}
							else 
								if (ValueUtilities.EqualsIgnoreCase(a, "UnprotectedHeader")) {
									UnprotectedHeaderValue = ComponentBase.ValueConverter.Default.FormatRaw(b);
								}
								else 
									if (ValueUtilities.EqualsIgnoreCase(a, "SignerAttrs")) {
										// Loads into the existing object instead of replacing it,
										// so the reference held in FSignerAttrs stays the same.
										JAdESConversions.LoadJAdESObjectFromString(FSignerAttrs, ComponentBase.ValueConverter.Default.FormatRaw(b));
									}
									else 
										if (ValueUtilities.EqualsIgnoreCase(a, "SignerCommitments")) {
											JAdESConversions.LoadJAdESArrayFromString(FSignerCommitments, ComponentBase.ValueConverter.Default.FormatRaw(b));
										}
										else {
											base.SetConfigProperty(a, b);
										}
	}
	/// <summary>
	/// Restores the same defaults as the constructor; keep the two in step when a field is added.
	/// </summary>
	public override void ResetState()
	{
		base.ResetState();
		SignedDataTypeValue = 0;
		// Level 2 here matches Level being valid only from 1 to 5 in SetLevel.
		LevelValue = 2;
		VersionValue = 1;
		ContentTypeValue = "";
		ObjectTypeValue = "jose+json";
		DataBase64Enabled = true;
		// The owned objects are cleared, not recreated, so references to them stay valid.
		FSignedData.Clear();
		FSignerAttrs.Clear();
		FSignerCommitments.Clear();
		KeyIdValue = "";
		CertUrl = "";
		CertThumbprintBytes = ValueUtilities.EmptyBytes();
		ThumbprintHashAlgorithm = "";
		ProtectedHeaderValue = "";
		UnprotectedHeaderValue = "";
	}
	public override CloneableItem NewInstance()
	{
		CloneableItem a = new JAdESSignatureCore();
		return a;
	}
	/// <summary>
	/// Throws if the source is of another type. Signed data, attributes and commitments are copied
	/// by serializing and reloading, giving deep copies. The thumbprint array is shared with the
	/// source by reference.
	/// </summary>
	public override void CopyFrom(CloneableItem a)
	{
		JAdESSignatureCore b = this;
		if (!((object) a is JAdESSignatureCore)) {
			ValueUtilities.ThrowInvalidObjectType();
		}
		SignedDataTypeValue = ((object) a as JAdESSignatureCore).SignedDataTypeValue;
		LevelValue = ((object) a as JAdESSignatureCore).LevelValue;
		VersionValue = ((object) a as JAdESSignatureCore).VersionValue;
		ContentTypeValue = ((object) a as JAdESSignatureCore).ContentTypeValue;
		ObjectTypeValue = ((object) a as JAdESSignatureCore).ObjectTypeValue;
		DataBase64Enabled = ((object) a as JAdESSignatureCore).DataBase64Enabled;
		b.SetSignedData(((object) a as JAdESSignatureCore).GetSignedData());
		JAdESConversions.LoadJAdESObjectFromString(FSignerAttrs, JAdESConversions.SaveJAdESObjectToString(((object) a as JAdESSignatureCore).FSignerAttrs));
		JAdESConversions.LoadJAdESArrayFromString(FSignerCommitments, JAdESConversions.SaveJAdESArrayToString(((object) a as JAdESSignatureCore).FSignerCommitments));
		KeyIdValue = ((object) a as JAdESSignatureCore).KeyIdValue;
		CertUrl = ((object) a as JAdESSignatureCore).CertUrl;
		CertThumbprintBytes = ((object) a as JAdESSignatureCore).CertThumbprintBytes;
		ThumbprintHashAlgorithm = ((object) a as JAdESSignatureCore).ThumbprintHashAlgorithm;
		ProtectedHeaderValue = ((object) a as JAdESSignatureCore).ProtectedHeaderValue;
		UnprotectedHeaderValue = ((object) a as JAdESSignatureCore).UnprotectedHeaderValue;
		// Base settings are copied last, after this class's own fields.
		base.CopyFrom(a);
	}
	/** 
	 * The JAdES object. 
	 * 
	 * <p>The JAdES object describing the signed data.</p>
	 */
public string GetSignedData()
	{
		string a = JAdESConversions.SaveJAdESObjectToString(FSignedData);
		return a;
	}
public void SetSignedData(string a)
	{
		JAdESConversions.LoadJAdESObjectFromString(FSignedData, a);
	}
	/** 
	 * The JAdES signed data type 
	 * 
	 * <p>Indicates the JAdES signed data type and hence the type of other properties.</p>
	 */
public int GetSignedDataType()
	{
		int a = SignedDataTypeValue;
		return a;
	}
public void SetSignedDataType([LabelAttribute("JAdESSignedDataType")] int a)
	{
		SignedDataTypeValue = a;
	}
	/** 
	 * The JAdES level 
	 * 
	 * <p>Returns the level of a JAdES signature (applicable for the JAdES version jav111 (JAdES 1.1.1)).</p>
	 */
public int GetLevel()
	{
		int a = LevelValue;
		return a;
	}
public void SetLevel([LabelAttribute("JAdESSignatureLevels")] int a)
	{
		// Range 1 to 5 inclusive; for example, 0 or 6 throws error 1048580 and leaves the stored
		// level unchanged.
		if (a >= 1 && a <= 5) {
			LevelValue = a;
		}
		else {
			ValueUtilities.ThrowWithCode(1048580, "Unsupported level");
		}
	}
	/** 
	 * The JAdES profile 
	 * 
	 * <p>Returns the JAdES version used to sign a document: either the 2014 version of JAdES (jav111 (http://uri.etsi.org/19182/v1.1.1)), or the 2019 one (jav112 (http://uri.etsi.org/19182/v1.2.1)).</p>
	 */
public int GetVersion()
	{
		int a = VersionValue;
		return a;
	}
public void SetVersion([LabelAttribute("JAdESVersionEnum")] int a)
	{
		VersionValue = a;
	}
	/** 
	 * Specifies the content type. 
	 * 
	 * <p>Specifies the content-type identifier as described in RFC 2045.</p>
	 */
public string GetContentType()
	{
		string a = ContentTypeValue;
		return a;
	}
public void SetContentType(string a)
	{
		ContentTypeValue = a;
	}
	/** 
	 * Specifies the value of TObjectType as defined by the 2019 version of JAdES. 
	 */
public string GetObjectType()
	{
		string a = ObjectTypeValue;
		return a;
	}
public void SetObjectType(string a)
	{
		ObjectTypeValue = a;
	}
	/// <summary>
	/// Creates the three owned JAdES objects; ResetState and CopyFrom expect them to exist.
	/// </summary>
	public JAdESSignatureCore() : base()
	{
		SignedDataTypeValue = 0;
		LevelValue = 2;
		VersionValue = 1;
		ContentTypeValue = "";
		ObjectTypeValue = "jose+json";
		DataBase64Enabled = true;
		FSignedData = new TElJAdESSigData();
		FSignerAttrs = new TElJAdESSignerAttrs();
		FSignerCommitments = new TElJAdESSignerCommitments();
		KeyIdValue = "";
		CertUrl = "";
		CertThumbprintBytes = ValueUtilities.EmptyBytes();
		ThumbprintHashAlgorithm = "";
		ProtectedHeaderValue = "";
		UnprotectedHeaderValue = "";
	}
	/// <summary>
	/// Disposes each owned object and sets the field to null, then calls base cleanup; any later
	/// use of these fields fails.
	/// </summary>
	public override void DisposeManaged()
	{
		object object1 = this.FSignerAttrs;
		ValueUtilities.DisposeAndNull(ref object1);
		this.FSignerAttrs = (TElJAdESSignerAttrs) object1;
		object1 = this.FSignerCommitments;
		ValueUtilities.DisposeAndNull(ref object1);
		this.FSignerCommitments = (TElJAdESSignerCommitments) object1;
		object1 = this.FSignedData;
		ValueUtilities.DisposeAndNull(ref object1);
		this.FSignedData = (TElJAdESSigData) object1;
		base.DisposeManaged();
	}
	public string SignedDataText
	{
		get {
			JAdESSignatureCore a = this;
			return a.GetSignedData();
		}
		set {
			JAdESSignatureCore a = this;
			a.SetSignedData(value);
		}
	}
	[LabelAttribute("JAdESSignedDataType")]
	public int SignedDataType
	{
		get {
			JAdESSignatureCore a = this;
			return a.GetSignedDataType();
		}
		set {
			JAdESSignatureCore a = this;
			a.SetSignedDataType(value);
		}
	}
	[LabelAttribute("JAdESSignatureLevels")]
	public int Level
	{
		get {
			JAdESSignatureCore a = this;
			return a.GetLevel();
		}
		set {
			JAdESSignatureCore a = this;
			a.SetLevel(value);
		}
	}
	[LabelAttribute("JAdESVersionEnum")]
	public int Version
	{
		get {
			JAdESSignatureCore a = this;
			return a.GetVersion();
		}
		set {
			JAdESSignatureCore a = this;
			a.SetVersion(value);
		}
	}
	public string ContentType
	{
		get {
			JAdESSignatureCore a = this;
			return a.GetContentType();
		}
		set {
			JAdESSignatureCore a = this;
			a.SetContentType(value);
		}
	}
	public string ObjectType
	{
		get {
			JAdESSignatureCore a = this;
			return a.GetObjectType();
		}
		set {
			JAdESSignatureCore a = this;
			a.SetObjectType(value);
		}
	}
// end of class JAdESSignatureCore
}

}
