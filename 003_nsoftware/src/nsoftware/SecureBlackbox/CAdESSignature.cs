/*
 * Wraps a core signature-settings object in a public CAdESSignature whose properties each forward
 * to one getter or setter on that object. Core errors from those calls are rethrown as
 * SecureBlackboxException. CadesSignatureSettings keeps the signing level, content type, digest,
 * scope and two option bitmasks. Named config properties map onto single bits of those masks, and
 * ApplySigOpts copies the bits onto a TElCMSSignature. CAdESSignatureList presents a store of core
 * settings objects as CAdESSignature items, wrapping them on read, unwrapping them on write, and
 * refusing changes when read-only. The file ends with the verifier's exception type and
 * event-argument classes.
 */
namespace nsoftware.SecureBlackbox {
    using System;
    using System.Collections;
    using System.ComponentModel;
    using System.Collections.Generic;
    
#pragma warning disable 1591

    /// <summary>
    /// Holds a single core settings object and exposes it through properties. The property names do
    /// not always match the core accessor they call, so check the getter body before relying on a
    /// name.
    /// </summary>
    public class CAdESSignature : ICloneable, IDisposable, Core.IDesignerProperties {
		/// <summary>
		/// The wrapped core object. After Dispose it is null, so any later property access or Clone
		/// raises NullReferenceException, which the catch blocks below do not translate.
		/// </summary>
		private Core.CadesSignatureSettings obj;

		/// <summary>
		/// Creates a fresh core settings object with the defaults set in the CadesSignatureSettings
		/// constructor.
		/// </summary>
		public CAdESSignature() {
			obj = new Core.CadesSignatureSettings();
		}

		/// <summary>
		/// Stores the given core object by reference, without a copy, so changes made through this
		/// wrapper show up wherever else that object is held, such as a signature list.
		/// </summary>
		internal CAdESSignature(Core.CadesSignatureSettings obj)
		{
			this.obj = obj;
		}

        /// <summary>
        /// Returns the same core instance, not a copy. CAdESSignatureList uses it to store core
        /// objects.
        /// </summary>
        internal Core.CadesSignatureSettings Unwrap()
		{
			return obj;
		}

		/// <summary>
		/// Read-only. The DefaultValue attributes in this class are designer metadata only and do
		/// not initialise anything.
		/// </summary>
		[DefaultValue(0)]
		public int ChainValidationDetails
		{
			get
			{
				// Only Core.SecureBlackboxErrorBase is converted to SecureBlackboxException; every
				// other exception type passes through unchanged. Every accessor in this class uses
				// the same pattern.
				try
				{
					return obj.GetReasonCode();
				}
				catch(Core.SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxException(ex);
				}
			}
		}

		[DefaultValue(ChainValidities.cvtValid)]
		public ChainValidities ChainValidationResult
		{
			get
			{
				try
				{
					// Casts the core integer to ChainValidities with no range check, so an integer
					// that matches no member yields an unnamed enum value rather than an error.
					return (ChainValidities) obj.GetChainValidityResult();
				}
				catch(Core.SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxException(ex);
				}
			}
		}

		/// <summary>
		/// A text form of a time. The setter passes the string straight to SetCreationDate, so any
		/// parsing or rejection of bad input happens there.
		/// </summary>
		[DefaultValue("")]
		public string ClaimedSigningTime
		{
			get
			{
				try
				{
					return obj.GetCreationDateText();
				}
				catch(Core.SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxException(ex);
				}
			}
			set
			{
				try
				{
					obj.SetCreationDate(value);
				}
				catch(Core.SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxException(ex);
				}
			}
		}

		/// <summary>
		/// Read-only integer taken from the core object's GetStatusCode.
		/// </summary>
		[DefaultValue(0)]
		public int CompatibilityErrors
		{
			get
			{
				try
				{
					return obj.GetStatusCode();
				}
				catch(Core.SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxException(ex);
				}
			}
		}

		/// <summary>
		/// Read-only, and filled from the core flag returned by ReadOverallValid.
		/// </summary>
		[DefaultValue(false)]
		public bool ContainsLongTermInfo
		{
			get
			{
				try
				{
					return obj.ReadOverallValid();
				}
				catch(Core.SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxException(ex);
				}
			}
		}

		/// <summary>
		/// Backed by the ContentType field of CadesSignatureSettings. That field is also reachable
		/// as the "ContentType" config property. SetContentType assigns without validation, so a
		/// null value is stored as is.
		/// </summary>
		[DefaultValue("")]
		public string ContentType
		{
			get
			{
				try
				{
					return obj.GetContentType();
				}
				catch(Core.SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxException(ex);
				}
			}
			set
			{
				try
				{
					obj.SetContentType(value);
				}
				catch(Core.SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxException(ex);
				}
			}
		}

		/// <summary>
		/// Read-only, and filled from ReadSignatureValidFlag on the core object.
		/// </summary>
		[DefaultValue(false)]
		public bool Countersigned
		{
			get
			{
				try
				{
					return obj.ReadSignatureValidFlag();
				}
				catch(Core.SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxException(ex);
				}
			}
		}

		/// <summary>
		/// Read-only, and filled from GetFullUri on the core object.
		/// </summary>
		[DefaultValue("")]
		public string EntityLabel
		{
			get
			{
				try
				{
					return obj.GetFullUri();
				}
				catch(Core.SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxException(ex);
				}
			}
		}

		[DefaultValue("")]
		public string HashAlgorithm
		{
			get
			{
				try
				{
					return obj.GetDigestAlgorithm();
				}
				catch(Core.SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxException(ex);
				}
			}
			set
			{
				try
				{
					obj.SetDigestAlgorithm(value);
				}
				catch(Core.SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxException(ex);
				}
			}
		}

		/// <summary>
		/// Read-only, and filled from GetReference on the core object.
		/// </summary>
		[DefaultValue("")]
		public string IssuerRDN
		{
			get
			{
				try
				{
					return obj.GetReference();
				}
				catch(Core.SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxException(ex);
				}
			}
		}

		/// <summary>
		/// Read-only, and filled from GetValidToText on the core object.
		/// </summary>
		[DefaultValue("")]
		public string LastArchivalTime
		{
			get
			{
				try
				{
					return obj.GetValidToText();
				}
				catch(Core.SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxException(ex);
				}
			}
		}

		/// <summary>
		/// The getter casts SigningLevel to AdESSignatureLevels. The setter stores the enum's
		/// integer value with no validation, so any integer cast to the enum is accepted.
		/// </summary>
		[DefaultValue(AdESSignatureLevels.aslBaselineB)]
		public AdESSignatureLevels Level
		{
			get
			{
				try
				{
					return (AdESSignatureLevels) obj.GetSigningLevel();
				}
				catch(Core.SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxException(ex);
				}
			}
			set
			{
				try
				{
					obj.SetSigningLevel((int) value);
				}
				catch(Core.SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxException(ex);
				}
			}
		}

		/// <summary>
		/// Read-only. It returns the MessageDigest field, which starts as an empty string and can
		/// only be changed from inside the core layer.
		/// </summary>
		[DefaultValue("")]
		public string MessageDigest
		{
			get
			{
				try
				{
					return obj.GetMessageDigest();
				}
				catch(Core.SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxException(ex);
				}
			}
		}

		/// <summary>
		/// Read and written through GetUri and SetUri on the core object.
		/// </summary>
		[DefaultValue("")]
		public string ParentEntity
		{
			get
			{
				try
				{
					return obj.GetUri();
				}
				catch(Core.SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxException(ex);
				}
			}
			set
			{
				try
				{
					obj.SetUri(value);
				}
				catch(Core.SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxException(ex);
				}
			}
		}

		/// <summary>
		/// The getter reads the text form from GetSigPolicyHashText, and the setter hands the
		/// string to SetSigPolicyHash.
		/// </summary>
		[DefaultValue("")]
		public string PolicyHash
		{
			get
			{
				try
				{
					return obj.GetSigPolicyHashText();
				}
				catch(Core.SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxException(ex);
				}
			}
			set
			{
				try
				{
					obj.SetSigPolicyHash(value);
				}
				catch(Core.SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxException(ex);
				}
			}
		}

		[DefaultValue("")]
		public string PolicyHashAlgorithm
		{
			get
			{
				try
				{
					return obj.GetSigPolicyHashAlgorithm();
				}
				catch(Core.SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxException(ex);
				}
			}
			set
			{
				try
				{
					obj.SetSigPolicyHashAlgorithm(value);
				}
				catch(Core.SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxException(ex);
				}
			}
		}

		[DefaultValue("")]
		public string PolicyID
		{
			get
			{
				try
				{
					return obj.GetSigPolicyId();
				}
				catch(Core.SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxException(ex);
				}
			}
			set
			{
				try
				{
					obj.SetSigPolicyId(value);
				}
				catch(Core.SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxException(ex);
				}
			}
		}

		[DefaultValue("")]
		public string PolicyURI
		{
			get
			{
				try
				{
					return obj.GetSigPolicyUri();
				}
				catch(Core.SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxException(ex);
				}
			}
			set
			{
				try
				{
					obj.SetSigPolicyUri(value);
				}
				catch(Core.SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxException(ex);
				}
			}
		}

		/// <summary>
		/// Looks up a name from PublicKeyAlgorithmIndex with
		/// CryptoHelpers.FindPublicKeyAlgorithmName. Until that index changes, the result is
		/// whatever name the lookup gives for the initial 0x7FFF.
		/// </summary>
		[DefaultValue("")]
		public string PublicKeyAlgorithm
		{
			get
			{
				try
				{
					return obj.GetPublicKeyAlgorithm();
				}
				catch(Core.SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxException(ex);
				}
			}
		}

		/// <summary>
		/// Read-only. It returns the core Scope2 field, which is 0 on a new or reset object.
		/// </summary>
		[DefaultValue(0)]
		public int Scope
		{
			get
			{
				try
				{
					return obj.GetScope();
				}
				catch(Core.SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxException(ex);
				}
			}
		}

		/// <summary>
		/// Returns the array from GetData as is. This wrapper makes no copy, so whether callers
		/// share the core's buffer depends on GetData.
		/// </summary>
		public byte[] SerialNumber
		{
			get
			{
				try
				{
					return obj.GetData();
				}
				catch(Core.SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxException(ex);
				}
			}
		}

		/// <summary>
		/// Read-only byte array taken from GetSignedDataBytes on the core object.
		/// </summary>
		public byte[] SignatureBytes
		{
			get
			{
				try
				{
					return obj.GetSignedDataBytes();
				}
				catch(Core.SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxException(ex);
				}
			}
		}

		[DefaultValue(SignatureValidities.svtValid)]
		public SignatureValidities SignatureValidationResult
		{
			get
			{
				try
				{
					// Same unchecked integer-to-enum cast as ChainValidationResult.
					return (SignatureValidities) obj.GetSignatureValidityState();
				}
				catch(Core.SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxException(ex);
				}
			}
		}

		/// <summary>
		/// Read-only byte array taken from GetPayload on the core object.
		/// </summary>
		public byte[] SubjectKeyID
		{
			get
			{
				try
				{
					return obj.GetPayload();
				}
				catch(Core.SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxException(ex);
				}
			}
		}

		/// <summary>
		/// Read-only, and filled from GetLabel on the core object.
		/// </summary>
		[DefaultValue("")]
		public string SubjectRDN
		{
			get
			{
				try
				{
					return obj.GetLabel();
				}
				catch(Core.SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxException(ex);
				}
			}
		}

		/// <summary>
		/// Read-only, and filled from ReadChainValidFlag on the core object.
		/// </summary>
		[DefaultValue(false)]
		public bool Timestamped
		{
			get
			{
				try
				{
					return obj.ReadChainValidFlag();
				}
				catch(Core.SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxException(ex);
				}
			}
		}

		/// <summary>
		/// Read-only, and filled from GetValidFromText on the core object.
		/// </summary>
		[DefaultValue("")]
		public string ValidatedSigningTime
		{
			get
			{
				try
				{
					return obj.GetValidFromText();
				}
				catch(Core.SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxException(ex);
				}
			}
		}

		/// <summary>
		/// Read-only text taken from GetLog on the core object.
		/// </summary>
		[DefaultValue("")]
		public string ValidationLog
		{
			get
			{
				try
				{
					return obj.GetLog();
				}
				catch(Core.SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxException(ex);
				}
			}
		}

        /// <summary>
        /// Disposes the core object if it is IDisposable, then drops the reference. A second call
        /// does nothing because of the null check. If this wrapper came from a list, the object it
        /// disposes is the same one the list still holds.
        /// </summary>
        public void Dispose() {
			if ((obj != null) && (obj is IDisposable)) ((IDisposable)obj).Dispose();
			obj = null;
		}

        /// <summary>
        /// Produces an independent wrapper around the core object's own CloneObject result, so the
        /// copy shares no state with this one. Throws NullReferenceException after Dispose.
        /// </summary>
        public object Clone() {
			return new CAdESSignature((Core.CadesSignatureSettings)obj.CloneObject());
		}

        /// <summary>
        /// Returns the core object's designer property names, or an empty array when the core
        /// object does not implement Core.IDesignerProperties.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public string[] GetDescriptiveProps() {
            if (obj is Core.IDesignerProperties)
                return ((Core.IDesignerProperties) obj).GetDescriptiveProps();
            return new string[0];
        }

        /// <summary>
        /// Returns false when the core object does not implement Core.IDesignerProperties, and
        /// otherwise forwards its answer.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool GetShouldSerialize() {
            return (obj is Core.IDesignerProperties) ? ((Core.IDesignerProperties) obj).GetShouldSerialize() : false;
        }
    }
#pragma warning restore 1591
}
namespace Core {
    using nsoftware.SecureBlackbox;
    

    /// <summary>
    /// Core settings for one CAdES signature. Scalar fields and two option masks are set through
    /// accessors or named config properties and are copied onto a CMS signature by ApplySigOpts.
    /// </summary>
    public class CadesSignatureSettings : SignatureConfig {
        /// <summary>
        /// Plain integer with no range check. The constructor and ResetState set it to 0.
        /// </summary>
        protected internal int SigningLevel;
        /// <summary>
        /// Index passed to CryptoHelpers.FindPublicKeyAlgorithmName. It starts at 0x7FFF.
        /// </summary>
        protected internal int PublicKeyAlgorithmIndex;
        protected internal string MessageDigest;
        protected internal string ContentType;
        /// <summary>
        /// Exposed read-only through GetScope and the Scope property.
        /// </summary>
        protected internal int Scope2;
        /// <summary>
        /// Each bit is one CMS signing option. A bit set here forces the option on, a bit set in
        /// ExcludedOptions forces it off, and a bit in neither leaves the signature's own setting
        /// alone. SetFlag keeps the two masks disjoint.
        /// </summary>
        protected internal int RequiredOptions;
        protected internal int ExcludedOptions;
        /// <summary>
        /// Attribute lists owned by this object. DisposeManaged disposes them, ResetState clears
        /// them, and CopyFrom copies into them.
        /// </summary>
        protected internal RawAttributeList PrimaryOptionSet;
        protected internal RawAttributeList SecondaryOptionSet;
        /// <summary>
        /// Pushes the option masks onto a CMS signature one bit at a time. The calls cover the 19
        /// single bits from 1 (2^0) to 262144 (2^18), which are the same bits the config properties
        /// use. Example: RequiredOptions = 5 and ExcludedOptions = 2 turns bits 1 and 4 on, clears
        /// bit 2, and leaves the other 16 bits as the signature had them.
        /// </summary>
        protected internal void ApplySigOpts(SBCMS.TElCMSSignature Signature) {
            SigningOptionsContext context = new SigningOptionsContext();
            context.Owner = this;
            context.Signature = Signature;
            // Returns without changes when StreamUtils.IsNotNull reports the signature as absent,
            // so a missing target is not an error.
            if (!StreamUtils.IsNotNull(context.Signature)) return;
            // Each call touches only its own bit, so the order of these calls does not affect the
            // result. Bits above 262144 in the masks are not applied.
            ApplySigningFlag(ref context, 1);
            ApplySigningFlag(ref context, 2);
            ApplySigningFlag(ref context, 4);
            ApplySigningFlag(ref context, 8);
            ApplySigningFlag(ref context, 16);
            ApplySigningFlag(ref context, 32);
            ApplySigningFlag(ref context, 64);
            ApplySigningFlag(ref context, 128);
            ApplySigningFlag(ref context, 256);
            ApplySigningFlag(ref context, 512);
            ApplySigningFlag(ref context, 1024);
            ApplySigningFlag(ref context, 2048);
            ApplySigningFlag(ref context, 4096);
            ApplySigningFlag(ref context, 8192);
            ApplySigningFlag(ref context, 16384);
            ApplySigningFlag(ref context, 32768);
            ApplySigningFlag(ref context, 65536);
            ApplySigningFlag(ref context, 131072);
            ApplySigningFlag(ref context, 262144);
        }

        public int GetSigningLevel() {
            int result = 0;
            result = SigningLevel;
            return result;
        }

        /// <summary>
        /// Stores any integer, with no validation against AdESSignatureLevels.
        /// </summary>
        public void SetSigningLevel(int value) {
            SigningLevel = value;
        }

        /// <summary>
        /// The name comes from a lookup on each call; no name is stored.
        /// </summary>
        public string GetPublicKeyAlgorithm() {
            string result = null;
            result = CryptoHelpers.FindPublicKeyAlgorithmName(PublicKeyAlgorithmIndex);
            return result;
        }

        public string GetMessageDigest() {
            string result = null;
            result = MessageDigest;
            return result;
        }

        public string GetContentType() {
            string result = null;
            result = ContentType;
            return result;
        }

        /// <summary>
        /// Plain assignment; the config setter for "ContentType" writes the same field.
        /// </summary>
        public void SetContentType(string value) {
            ContentType = value;
        }

        public int GetScope() {
            int result = 0;
            result = Scope2;
            return result;
        }

        /// <summary>
        /// Returns true only when every bit of flag is in RequiredOptions. An excluded flag and a
        /// flag in neither mask both return false, so this cannot tell "forced off" from "not set".
        /// Example: RequiredOptions = 1 gives IsFlagSet(1) true and IsFlagSet(3) false.
        /// </summary>
        public bool IsFlagSet(int flag) {
            bool result = false;
            if ((RequiredOptions & flag) == flag)
                result = true;
            else if ((ExcludedOptions & flag) == flag)
                result = false;
            else result = false;
            return result;
        }

        /// <summary>
        /// Moves flag into one mask and removes it from the other. Example: RequiredOptions = 0 and
        /// ExcludedOptions = 8, then SetFlag(8, true), gives RequiredOptions = 8 and
        /// ExcludedOptions = 0. Once a bit has been set either way, only ResetState or CopyFrom
        /// returns it to the "neither" state.
        /// </summary>
        public void SetFlag(int flag, bool enabled) {
            if (enabled) {
                RequiredOptions |= flag;
                ExcludedOptions &= ~(flag);
            }
            else {
                ExcludedOptions |= flag;
                RequiredOptions &= ~(flag);
            }
        }

        /// <summary>
        /// Case-insensitive check of the base names plus 20 local names: ContentType and 19 CmsOpt
        /// options. The leading false only seeds the chain. This list must match the branches of
        /// GetConfigProperty and SetConfigProperty, or a name would be reported as present without
        /// being handled locally.
        /// </summary>
        protected internal override bool HasConfigProperty(string name) {
            bool result = false;
            result = (false || 
            base.HasConfigProperty(name) || 
            ValueUtilities.EqualsIgnoreCase(name, "ContentType") || 
            ValueUtilities.EqualsIgnoreCase(name, "CmsOptInsertMessageDigests") || 
            ValueUtilities.EqualsIgnoreCase(name, "CmsOptInsertSigningTime") || 
            ValueUtilities.EqualsIgnoreCase(name, "CmsOptInsertContentType") || 
            ValueUtilities.EqualsIgnoreCase(name, "CmsOptUseGeneralizedTimeFormat") || 
            ValueUtilities.EqualsIgnoreCase(name, "CmsOptIncludeCertToMessage") || 
            ValueUtilities.EqualsIgnoreCase(name, "CmsOptIncludeCertToAttributes") || 
            ValueUtilities.EqualsIgnoreCase(name, "CmsOptImzagerMIMCompatibility") || 
            ValueUtilities.EqualsIgnoreCase(name, "CmsOptForceSigningCertificateV2Usage") || 
            ValueUtilities.EqualsIgnoreCase(name, "CmsOptAnnexKArchiveTimestampV2Mode") || 
            ValueUtilities.EqualsIgnoreCase(name, "CmsOptDigitPADSSCompatibility") || 
            ValueUtilities.EqualsIgnoreCase(name, "CmsOptCompareRDNAsStrings") || 
            ValueUtilities.EqualsIgnoreCase(name, "CmsOptIgnoreDERReqInArchiveTimestamps") || 
            ValueUtilities.EqualsIgnoreCase(name, "CmsOptSkipEnvContentInfoOnSigArchival") || 
            ValueUtilities.EqualsIgnoreCase(name, "CmsOptUseGenericSigAlgorithmOIDs") || 
            ValueUtilities.EqualsIgnoreCase(name, "CmsOptUsePlainContentForTimestampHashes") || 
            ValueUtilities.EqualsIgnoreCase(name, "CmsOptUseATSHashIndexV1") || 
            ValueUtilities.EqualsIgnoreCase(name, "CmsOptCheckATSHashIndexElements") || 
            ValueUtilities.EqualsIgnoreCase(name, "CmsOptDEREncodeContentForATSv2") || 
            ValueUtilities.EqualsIgnoreCase(name, "CmsOptUseATSHashIndexV3"));
            return result;
        }

        /// <summary>
        /// Maps each CmsOpt name to one bit, in the same order ApplySigOpts uses, and formats
        /// IsFlagSet as a boolean. An excluded option therefore reads back as false, just like an
        /// unset one. Names that match no branch fall through to the base class.
        /// </summary>
        protected internal override string GetConfigProperty(string name) {
            CadesSignatureSettings self = this;
            string result = null;
            if (ValueUtilities.EqualsIgnoreCase(name, "ContentType")) {
                // Returns the field formatted with FormatString, whereas SetConfigProperty stores
                // FormatRaw of its input.
                result = ComponentBase.ValueConverter.Default.FormatString(ContentType);
            }
            else if (ValueUtilities.EqualsIgnoreCase(name, "CmsOptInsertMessageDigests")) {
                result = ComponentBase.ValueConverter.Default.FormatBool(self.IsFlagSet(1));
            }
            else if (ValueUtilities.EqualsIgnoreCase(name, "CmsOptInsertSigningTime")) {
                result = ComponentBase.ValueConverter.Default.FormatBool(self.IsFlagSet(2));
            }
            else if (ValueUtilities.EqualsIgnoreCase(name, "CmsOptInsertContentType")) {
                result = ComponentBase.ValueConverter.Default.FormatBool(self.IsFlagSet(4));
            }
            else if (ValueUtilities.EqualsIgnoreCase(name, "CmsOptUseGeneralizedTimeFormat")) {
                result = ComponentBase.ValueConverter.Default.FormatBool(self.IsFlagSet(8));
            }
            else if (ValueUtilities.EqualsIgnoreCase(name, "CmsOptIncludeCertToMessage")) {
                result = ComponentBase.ValueConverter.Default.FormatBool(self.IsFlagSet(16));
            }
            else if (ValueUtilities.EqualsIgnoreCase(name, "CmsOptIncludeCertToAttributes")) {
                result = ComponentBase.ValueConverter.Default.FormatBool(self.IsFlagSet(32));
            }
            else if (ValueUtilities.EqualsIgnoreCase(name, "CmsOptImzagerMIMCompatibility")) {
                result = ComponentBase.ValueConverter.Default.FormatBool(self.IsFlagSet(64));
            }
            else if (ValueUtilities.EqualsIgnoreCase(name, "CmsOptForceSigningCertificateV2Usage")) {
                result = ComponentBase.ValueConverter.Default.FormatBool(self.IsFlagSet(128));
            }
            else if (ValueUtilities.EqualsIgnoreCase(name, "CmsOptAnnexKArchiveTimestampV2Mode")) {
                result = ComponentBase.ValueConverter.Default.FormatBool(self.IsFlagSet(256));
            }
            else if (ValueUtilities.EqualsIgnoreCase(name, "CmsOptDigitPADSSCompatibility")) {
                result = ComponentBase.ValueConverter.Default.FormatBool(self.IsFlagSet(512));
            }
            else if (ValueUtilities.EqualsIgnoreCase(name, "CmsOptCompareRDNAsStrings")) {
                result = ComponentBase.ValueConverter.Default.FormatBool(self.IsFlagSet(1024));
            }
            else if (ValueUtilities.EqualsIgnoreCase(name, "CmsOptIgnoreDERReqInArchiveTimestamps")) {
                result = ComponentBase.ValueConverter.Default.FormatBool(self.IsFlagSet(2048));
            }
            else if (ValueUtilities.EqualsIgnoreCase(name, "CmsOptSkipEnvContentInfoOnSigArchival")) {
                result = ComponentBase.ValueConverter.Default.FormatBool(self.IsFlagSet(4096));
            }
            else if (ValueUtilities.EqualsIgnoreCase(name, "CmsOptUseGenericSigAlgorithmOIDs")) {
                result = ComponentBase.ValueConverter.Default.FormatBool(self.IsFlagSet(8192));
            }
            else if (ValueUtilities.EqualsIgnoreCase(name, "CmsOptUsePlainContentForTimestampHashes")) {
                result = ComponentBase.ValueConverter.Default.FormatBool(self.IsFlagSet(16384));
            }
            else if (ValueUtilities.EqualsIgnoreCase(name, "CmsOptUseATSHashIndexV1")) {
                result = ComponentBase.ValueConverter.Default.FormatBool(self.IsFlagSet(32768));
            }
            else if (ValueUtilities.EqualsIgnoreCase(name, "CmsOptCheckATSHashIndexElements")) {
                result = ComponentBase.ValueConverter.Default.FormatBool(self.IsFlagSet(65536));
            }
            else if (ValueUtilities.EqualsIgnoreCase(name, "CmsOptDEREncodeContentForATSv2")) {
                result = ComponentBase.ValueConverter.Default.FormatBool(self.IsFlagSet(131072));
            }
            else if (ValueUtilities.EqualsIgnoreCase(name, "CmsOptUseATSHashIndexV3")) {
                result = ComponentBase.ValueConverter.Default.FormatBool(self.IsFlagSet(262144));
            }
            else {
                    result = base.GetConfigProperty(name);
            }
            return result;
        }

        /// <summary>
        /// Parses each CmsOpt value with ParseBoolValue and hands it to SetFlag. Writing "false"
        /// therefore records the bit in ExcludedOptions, so ApplySigOpts will actively clear that
        /// option, which a fresh object would leave untouched. Unknown names go to the base class.
        /// </summary>
        protected internal override void SetConfigProperty(string name, string value) {
            CadesSignatureSettings self = this;
            if (ValueUtilities.EqualsIgnoreCase(name, "ContentType")) {
                // Stores the result of FormatRaw on the raw string; no boolean or other parsing
                // applies here.
                ContentType = ComponentBase.ValueConverter.Default.FormatRaw(value);
            }
            else if (ValueUtilities.EqualsIgnoreCase(name, "CmsOptInsertMessageDigests")) {
                self.SetFlag(1, ComponentBase.ValueConverter.Default.ParseBoolValue(value));
            }
            else if (ValueUtilities.EqualsIgnoreCase(name, "CmsOptInsertSigningTime")) {
                self.SetFlag(2, ComponentBase.ValueConverter.Default.ParseBoolValue(value));
            }
            else if (ValueUtilities.EqualsIgnoreCase(name, "CmsOptInsertContentType")) {
                self.SetFlag(4, ComponentBase.ValueConverter.Default.ParseBoolValue(value));
            }
            else if (ValueUtilities.EqualsIgnoreCase(name, "CmsOptUseGeneralizedTimeFormat")) {
                self.SetFlag(8, ComponentBase.ValueConverter.Default.ParseBoolValue(value));
            }
            else if (ValueUtilities.EqualsIgnoreCase(name, "CmsOptIncludeCertToMessage")) {
                self.SetFlag(16, ComponentBase.ValueConverter.Default.ParseBoolValue(value));
            }
            else if (ValueUtilities.EqualsIgnoreCase(name, "CmsOptIncludeCertToAttributes")) {
                self.SetFlag(32, ComponentBase.ValueConverter.Default.ParseBoolValue(value));
            }
            else if (ValueUtilities.EqualsIgnoreCase(name, "CmsOptImzagerMIMCompatibility")) {
                self.SetFlag(64, ComponentBase.ValueConverter.Default.ParseBoolValue(value));
            }
            else if (ValueUtilities.EqualsIgnoreCase(name, "CmsOptForceSigningCertificateV2Usage")) {
                self.SetFlag(128, ComponentBase.ValueConverter.Default.ParseBoolValue(value));
            }
            else if (ValueUtilities.EqualsIgnoreCase(name, "CmsOptAnnexKArchiveTimestampV2Mode")) {
                self.SetFlag(256, ComponentBase.ValueConverter.Default.ParseBoolValue(value));
            }
            else if (ValueUtilities.EqualsIgnoreCase(name, "CmsOptDigitPADSSCompatibility")) {
                self.SetFlag(512, ComponentBase.ValueConverter.Default.ParseBoolValue(value));
            }
            else if (ValueUtilities.EqualsIgnoreCase(name, "CmsOptCompareRDNAsStrings")) {
                self.SetFlag(1024, ComponentBase.ValueConverter.Default.ParseBoolValue(value));
            }
            else if (ValueUtilities.EqualsIgnoreCase(name, "CmsOptIgnoreDERReqInArchiveTimestamps")) {
                self.SetFlag(2048, ComponentBase.ValueConverter.Default.ParseBoolValue(value));
            }
            else if (ValueUtilities.EqualsIgnoreCase(name, "CmsOptSkipEnvContentInfoOnSigArchival")) {
                self.SetFlag(4096, ComponentBase.ValueConverter.Default.ParseBoolValue(value));
            }
            else if (ValueUtilities.EqualsIgnoreCase(name, "CmsOptUseGenericSigAlgorithmOIDs")) {
                self.SetFlag(8192, ComponentBase.ValueConverter.Default.ParseBoolValue(value));
            }
            else if (ValueUtilities.EqualsIgnoreCase(name, "CmsOptUsePlainContentForTimestampHashes")) {
                self.SetFlag(16384, ComponentBase.ValueConverter.Default.ParseBoolValue(value));
            }
            else if (ValueUtilities.EqualsIgnoreCase(name, "CmsOptUseATSHashIndexV1")) {
                self.SetFlag(32768, ComponentBase.ValueConverter.Default.ParseBoolValue(value));
            }
            else if (ValueUtilities.EqualsIgnoreCase(name, "CmsOptCheckATSHashIndexElements")) {
                self.SetFlag(65536, ComponentBase.ValueConverter.Default.ParseBoolValue(value));
            }
            else if (ValueUtilities.EqualsIgnoreCase(name, "CmsOptDEREncodeContentForATSv2")) {
                self.SetFlag(131072, ComponentBase.ValueConverter.Default.ParseBoolValue(value));
            }
            else if (ValueUtilities.EqualsIgnoreCase(name, "CmsOptUseATSHashIndexV3")) {
                self.SetFlag(262144, ComponentBase.ValueConverter.Default.ParseBoolValue(value));
            }
            else {
                base.SetConfigProperty(name, value);
            }
        }

        /// <summary>
        /// Returns a new instance with constructor defaults, not a copy of this one.
        /// </summary>
        public override CloneableItem NewInstance() {
            CloneableItem result = null;
            result = new CadesSignatureSettings();
            return result;
        }

        /// <summary>
        /// Only accepts another CadesSignatureSettings; otherwise it calls
        /// ValueUtilities.ThrowInvalidObjectType. Scalars and strings are assigned, the two
        /// attribute lists are copied into this object's existing lists, and the base class copies
        /// its own state last.
        /// </summary>
        public override void CopyFrom(CloneableItem source) {
            if (!(source is CadesSignatureSettings))
                ValueUtilities.ThrowInvalidObjectType();
            SigningLevel = ((source as CadesSignatureSettings).SigningLevel);
            PublicKeyAlgorithmIndex = ((source as CadesSignatureSettings).PublicKeyAlgorithmIndex);
            MessageDigest = ((source as CadesSignatureSettings).MessageDigest);
            ContentType = ((source as CadesSignatureSettings).ContentType);
            Scope2 = ((source as CadesSignatureSettings).Scope2);
            RequiredOptions = ((source as CadesSignatureSettings).RequiredOptions);
            ExcludedOptions = ((source as CadesSignatureSettings).ExcludedOptions);
            PrimaryOptionSet.CopyFrom(((source as CadesSignatureSettings).PrimaryOptionSet));
            SecondaryOptionSet.CopyFrom(((source as CadesSignatureSettings).SecondaryOptionSet));
            base.CopyFrom(source);
        }

        /// <summary>
        /// These defaults must stay the same as the ones in ResetState, so that a reset object
        /// matches a new one.
        /// </summary>
        public CadesSignatureSettings() : base () {
            {
                SigningLevel = ((int)0);
                PublicKeyAlgorithmIndex = ((int)0x7FFF);
                MessageDigest = "";
                ContentType = "";
                Scope2 = ((int)0);
                RequiredOptions = ((int)0);
                ExcludedOptions = ((int)0);
                PrimaryOptionSet = new RawAttributeList();
                SecondaryOptionSet = new RawAttributeList();
            }
        }

        /// <summary>
        /// The lists are passed through an object variable because a ref argument must match the
        /// parameter's declared type exactly. The nulled result is then written back into each
        /// typed field. The base class is disposed after the subclass fields.
        /// </summary>
        public override void DisposeManaged() {
            object temp = default(object);
            temp = PrimaryOptionSet;
            ValueUtilities.DisposeAndNull(ref temp);
            PrimaryOptionSet = ((RawAttributeList)temp);
            temp = SecondaryOptionSet;
            ValueUtilities.DisposeAndNull(ref temp);
            SecondaryOptionSet = ((RawAttributeList)temp);
            base.DisposeManaged();
        }

        /// <summary>
        /// Resets the base class first, then restores the constructor defaults. The attribute lists
        /// are cleared rather than replaced, so the existing list instances remain in use.
        /// </summary>
        public override void ResetState() {
            base.ResetState();
            SigningLevel = ((int)0);
            PublicKeyAlgorithmIndex = ((int)0x7FFF);
            MessageDigest = "";
            ContentType = "";
            Scope2 = ((int)0);
            RequiredOptions = ((int)0);
            ExcludedOptions = ((int)0);
            PrimaryOptionSet.Clear();
            SecondaryOptionSet.Clear();
        }

        /// <summary>
        /// Read-only view of Scope2 through GetScope.
        /// </summary>
        public int Scope {
            get {
                CadesSignatureSettings self = this;
                return self.GetScope();
            }
        }

        /// <summary>
        /// Another accessor pair for the SigningLevel field, with no validation.
        /// </summary>
        public int Level {
            get {
                CadesSignatureSettings self = this;
                return self.GetSigningLevel();
            }
            set {
                CadesSignatureSettings self = this;
                self.SetSigningLevel(value);
            }
        }

        /// <summary>
        /// Bundles the options owner and the target signature so each ApplySigningFlag call gets
        /// both. Passing it by ref avoids copying the struct on each of the 19 calls.
        /// </summary>
        internal struct SigningOptionsContext
        {
            public CadesSignatureSettings Owner;
            public SBCMS.TElCMSSignature Signature;
        }


        /// <summary>
        /// RequiredOptions is checked first, so a bit present in both masks would be switched on. A
        /// bit in neither mask leaves SigningOptions unchanged. Example: with SigningOptions = 6
        /// and flag 2 excluded, 6 &amp; ~2 gives 4.
        /// </summary>
        internal static void ApplySigningFlag(ref SigningOptionsContext context, int flag)
        {
            if ((context.Owner.RequiredOptions & flag) == flag)
                context.Signature.SigningOptions |= flag;
            else if ((context.Owner.ExcludedOptions & flag) == flag)
                context.Signature.SigningOptions &= ~(flag);
        }

    }
}
namespace nsoftware.SecureBlackbox {
    using System;
    using System.Collections;
    using System.ComponentModel;
    using System.Collections.Generic;
    
#pragma warning disable 1591

    /// <summary>
    /// Presents a store of core settings objects as CAdESSignature items. Reads create wrappers,
    /// writes store the unwrapped core objects, and every mutator checks the read-only flag first.
    /// </summary>
    public sealed class CAdESSignatureList : ICloneable, IList, ICollection, IEnumerable {
		/// <summary>
		/// The store every operation goes through. It may hold core objects, wrappers or nulls, and
		/// Wrap and Unwrap accept both kinds.
		/// </summary>
		private IList m_List;
		/// <summary>
		/// Set only when the store is an InternalSignatureList. The IList constructor leaves it
		/// null, so GetUnderlyingObject returns null for such lists.
		/// </summary>
		private Core.InternalSignatureList m_ListObj;
		private bool readOnly;

		/// <summary>
		/// Uses a new InternalSignatureList as both the store and the underlying object, and starts
		/// writable.
		/// </summary>
		public CAdESSignatureList() {
			m_ListObj = new Core.InternalSignatureList();
			m_List = m_ListObj;
			readOnly = false;
		}

		/// <summary>
		/// Adopts the given store by reference. Changes made through this list are made to that
		/// store.
		/// </summary>
		internal CAdESSignatureList(IList list, bool readOnly) {
			m_ListObj = null;
			m_List = list;
			this.readOnly = readOnly;
		}

		/// <summary>
		/// The dummy parameter only separates this overload from the IList one; its value is not
		/// used.
		/// </summary>
		internal CAdESSignatureList(Core.InternalSignatureList list, bool readOnly, int dummy) {
			m_ListObj = list;
			m_List = list;
			this.readOnly = readOnly;
		}

		/// <summary>
		/// Returns the typed core list, or null when the list was built from a plain IList.
		/// </summary>
		internal object GetUnderlyingObject() {
			return m_ListObj;
		}

		/// <summary>
		/// Stores the unwrapped core object, so the caller's wrapper and this list share one core
		/// instance. Changes through either are visible to both.
		/// </summary>
		public int Add(object value) {
			if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			return m_List.Add(UnwrapHelper(value));
		}

		/// <summary>
		/// Compares unwrapped core objects, so two different wrappers around the same core object
		/// count as equal here.
		/// </summary>
		public bool Contains(object value) {
			return m_List.Contains(UnwrapHelper(value));
		}

		public int IndexOf(object value) {
			return m_List.IndexOf(UnwrapHelper(value));
		}

		public void Insert(int index, object value) {
			if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			m_List.Insert(index, UnwrapHelper(value));
		}

		/// <summary>
		/// Each get creates a new wrapper, so two reads of the same index return different
		/// CAdESSignature references around the same core object.
		/// </summary>
		object System.Collections.IList.this[int index] {
			get { return WrapHelper(m_List[index]); }
			set {
				if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
				m_List[index] = UnwrapHelper(value);
			}
		}

		public void Remove(object value) {
			if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			m_List.Remove(UnwrapHelper(value));
		}

        /// <summary>
        /// Copies wrapped items starting at index and stops silently when the array is full instead
        /// of throwing. Null entries are copied as null.
        /// </summary>
        public void CopyTo(Array array, int index) {
			System.Collections.IEnumerator ei = m_List.GetEnumerator();
			while ((ei.MoveNext()) && (index < array.Length))
				array.SetValue(WrapHelper(ei.Current), index++);
		}

		/// <summary>
		/// Passes existing wrappers through and wraps anything else as a core settings object. Any
		/// other type raises InvalidCastException.
		/// </summary>
		private static object Wrap(object o) {
			if (o is CAdESSignature)
				return o;
			else
				return new CAdESSignature((Core.CadesSignatureSettings)o);
		}

		/// <summary>
		/// Passes core objects through and unwraps anything else as a CAdESSignature. Any other
		/// type raises InvalidCastException.
		/// </summary>
		private static object Unwrap(object o) {
			if (o is Core.CadesSignatureSettings)
				return o;
			else
				return ((CAdESSignature)o).Unwrap();
		}

		/// <summary>
		/// Wraps the item but lets null through as null.
		/// </summary>
		private object WrapHelper(object o) {
			if (o != null)
				return Wrap(o);
			else
				return null;
		}

		/// <summary>
		/// Unwraps the item but lets null through as null.
		/// </summary>
		private object UnwrapHelper(object o) {
			if (o != null)
				return Unwrap(o);
			else
				return null;
		}

		public int Count { get { return m_List.Count; } }

		public bool IsSynchronized { get { return m_List.IsSynchronized; } }

		public object SyncRoot { get { return m_List.SyncRoot; } }

		/// <summary>
		/// Adds clones of the other list's items rather than the items themselves, so the two lists
		/// do not share core objects. Each item goes through Add, so a read-only target throws on
		/// the first item.
		/// </summary>
		public void AddRange(CAdESSignatureList coll) {
			foreach(CAdESSignature item in coll)
				Add((CAdESSignature)item.Clone());
		}

		public void Clear() {
			if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			m_List.Clear();
		}

		public bool IsFixedSize { get { return m_List.IsFixedSize; } }

		/// <summary>
		/// Reports only this wrapper's flag, not whether the store itself is read-only.
		/// </summary>
		public bool IsReadOnly { get { return readOnly; } }

		public void RemoveAt(int index) {
			if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			m_List.RemoveAt(index);
		}

		/// <summary>
		/// Typed form of the indexer. The getter allocates a new wrapper each time, and the setter
		/// stores the unwrapped core object.
		/// </summary>
		public CAdESSignature this[int index] {
			get { return (CAdESSignature)WrapHelper(m_List[index]); }
			set {
				if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
				m_List[index] = UnwrapHelper(value);
			}
		}

		/// <summary>
		/// Wraps items lazily as the enumeration advances, using Wrap without the null check that
		/// WrapHelper adds.
		/// </summary>
		IEnumerator System.Collections.IEnumerable.GetEnumerator() {
			return new Core.ConvertingEnumerator(m_List.GetEnumerator(), new Core.ObjectTransformEvent(Wrap));
		}

		/// <summary>
		/// Builds a deep copy: each item is cloned through CAdESSignature.Clone and stored
		/// unwrapped in a new ObjectList, and nulls stay null. The copy keeps the read-only flag,
		/// but because it is built with the IList constructor, its GetUnderlyingObject returns
		/// null.
		/// </summary>
		public object Clone() {
			Core.ObjectList coll = new Core.ObjectList();
			for(int i = 0; i < this.Count; i++) {
				coll.Add(this[i] == null ? null : UnwrapHelper(this[i].Clone()));
			}
			return new CAdESSignatureList((IList)coll, this.readOnly);
		}
	}

#pragma warning restore 1591
}
namespace Core {
    using System.Collections;

    /// <summary>
    /// Core collection of signature settings. Its factory methods let the base collection create
    /// empty lists and new items of the right types.
    /// </summary>
    [ClassInfoAttribute("CAdESSignatureList", "CAdESSignature")]
    public class InternalSignatureList : ConfigEntryList, IList {
        /// <summary>
        /// Returns a new, empty list of this type.
        /// </summary>
        public override ObjectCollection CreateInstance() {
            ObjectCollection result = null;
            result = new InternalSignatureList();
            return result;
        }

        /// <summary>
        /// Creates items with the CadesSignatureSettings constructor defaults.
        /// </summary>
        public override CloneableItem CreateItem() {
            CloneableItem result = null;
            result = new CadesSignatureSettings();
            return result;
        }

        /// <summary>
        /// Casts the base item to CadesSignatureSettings, so an item of another type raises
        /// InvalidCastException.
        /// </summary>
        public CadesSignatureSettings GetSignatureAt(int index) {
            InternalSignatureList self = this;
            CadesSignatureSettings result = default (CadesSignatureSettings);
            result = ((CadesSignatureSettings)self.GetItem(index));
            return result;
        }

        public InternalSignatureList() {
        }

        public override void DisposeManaged() {
            base.DisposeManaged();
        }

        /// <summary>
        /// Accepts only another InternalSignatureList. The copying itself is done by the base
        /// class.
        /// </summary>
        public override void CopyFrom(ObjectCollection source) {
            if (!(source is InternalSignatureList))
                ValueUtilities.ThrowInvalidObjectType();
            base.CopyFrom(source);
        }

        /// <summary>
        /// IndexerName gives this read-only indexer the metadata name SignatureItem instead of the
        /// default Item.
        /// </summary>
        [System.Runtime.CompilerServices.IndexerName("SignatureItem")]
        public CadesSignatureSettings this[int index] {
            get {
                InternalSignatureList self = this;
                return self.GetSignatureAt(index);
            }
        }
    }
}
namespace nsoftware.SecureBlackbox {
    using System;
    using System.Collections;
    using System.ComponentModel;
    using System.Runtime.InteropServices;
    using System.Collections.Generic;
    
#pragma warning disable 1591

    /// <summary>
    /// Has no members of its own. ComVisible(false) keeps it out of COM type exposure.
    /// </summary>
    [ComVisible(false)]
    public class AboutCAdESSignerTypeEditor : Core.TypeEditorBase {
    }

    /// <summary>
    /// Marked Serializable. The internal constructor wraps a core error the same way the property
    /// getters above do.
    /// </summary>
    [System.Serializable]
    public class SecureBlackboxCAdESVerifierException : SecureBlackboxException {
		public SecureBlackboxCAdESVerifierException() : base() {}
        public SecureBlackboxCAdESVerifierException(string msg) : base(msg) {}

		public SecureBlackboxCAdESVerifierException(string msg, Exception e) : base(msg, e) {
		}
        
        internal SecureBlackboxCAdESVerifierException(Core.SecureBlackboxErrorBase e) : base(e) {
        }
    }

    /// <summary>
    /// The internal fields are filled by the component before the event is raised. Only Charset can
    /// be changed by a handler.
    /// </summary>
    public class CAdESVerifierSupercoreInterceptEventArgs : EventArgs {
        internal string _charset; 

		internal int _opId;

		internal string _id;

		internal object _obj;

		public int OpId {
			get { return _opId; }
		}

		public string Id {
			get { return _id; }
		}

		public Object Obj {
			get { return _obj; }
		}

        public string Charset {
            get { return _charset; }
            set { _charset = value; }
        }

	}

	/// <summary>
	/// Action is the only value a handler can change. Here Charset is an internal field rather than
	/// a public property.
	/// </summary>
	public class CAdESVerifierChainElementDownloadEventArgs : EventArgs {
        internal string Charset; 

		internal int _Kind;

		internal string _CertRDN;

		internal string _CACertRDN;

		internal string _Location;

		internal int _Action;

		public int Kind {
			get { return _Kind; }
		}

		public string CertRDN {
			get { return _CertRDN; }
		}

		public string CACertRDN {
			get { return _CACertRDN; }
		}

		public string Location {
			get { return _Location; }
		}

		public int Action {
			get { return _Action; }
			set { _Action = value; }
		}

	}

	/// <summary>
	/// Every public member is read-only, so a handler can only inspect Kind and the two names.
	/// </summary>
	public class CAdESVerifierChainElementNeededEventArgs : EventArgs {
        internal string Charset; 

		internal int _Kind;

		internal string _CertRDN;

		internal string _CACertRDN;

		public int Kind {
			get { return _Kind; }
		}

		public string CertRDN {
			get { return _CertRDN; }
		}

		public string CACertRDN {
			get { return _CACertRDN; }
		}

	}

	/// <summary>
	/// Index, names and results are read-only; a handler can only set Cancel.
	/// </summary>
	public class CAdESVerifierChainValidatedEventArgs : EventArgs {
        internal string Charset; 

		internal int _Index;

		internal string _EntityLabel;

		internal string _SubjectRDN;

		internal int _ValidationResult;

		internal int _ValidationDetails;

		internal bool _Cancel;

		public int Index {
			get { return _Index; }
		}

		public string EntityLabel {
			get { return _EntityLabel; }
		}

		public string SubjectRDN {
			get { return _SubjectRDN; }
		}

		public int ValidationResult {
			get { return _ValidationResult; }
		}

		public int ValidationDetails {
			get { return _ValidationDetails; }
		}

		public bool Cancel {
			get { return _Cancel; }
			set { _Cancel = value; }
		}

	}

	/// <summary>
	/// EventKind and the names are read-only; a handler can only change Action.
	/// </summary>
	public class CAdESVerifierChainValidationProgressEventArgs : EventArgs {
        internal string Charset; 

		internal string _EventKind;

		internal string _CertRDN;

		internal string _CACertRDN;

		internal int _Action;

		public string EventKind {
			get { return _EventKind; }
		}

		public string CertRDN {
			get { return _CertRDN; }
		}

		public string CACertRDN {
			get { return _CACertRDN; }
		}

		public int Action {
			get { return _Action; }
			set { _Action = value; }
		}

	}

	/// <summary>
	/// Carries an error code and text that the handler can read but not change.
	/// </summary>
	public class CAdESVerifierErrorEventArgs : EventArgs {
        internal string Charset; 

		internal int _ErrorCode;

		internal string _Description;

		public int ErrorCode {
			get { return _ErrorCode; }
		}

		public string Description {
			get { return _Description; }
		}

	}

	/// <summary>
	/// Cancel is the only value here, and a handler can set it.
	/// </summary>
	public class CAdESVerifierLoadedEventArgs : EventArgs {
        internal string Charset; 

		internal bool _Cancel;

		public bool Cancel {
			get { return _Cancel; }
			set { _Cancel = value; }
		}

	}

    
#pragma warning restore 1591
}
