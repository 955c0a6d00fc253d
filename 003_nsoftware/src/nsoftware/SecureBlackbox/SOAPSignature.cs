/*
 * Public wrapper over one SoapSignatureSettings object that exposes its settings and results as
 * typed properties. Every accessor forwards to a getter or setter of the wrapped object and casts
 * between the public enums and the int codes it stores. Any SecureBlackboxErrorBase is turned into
 * a SecureBlackboxException, so the internal error type does not reach callers. The public
 * constructor creates a fresh settings object. The internal one wraps an existing object, which is
 * how the list wrapper hands out elements.
 */
namespace nsoftware.SecureBlackbox {
    using System;
    using System.Runtime.CompilerServices;
    using System.ComponentModel;

    using Core;

    public class SOAPSignature : System.ICloneable, System.IDisposable, IDesignerProperties {
      /// <summary>
      /// The wrapped settings; Dispose sets this to null, after which the other members cannot be
      /// used.
      /// </summary>
      SoapSignatureSettings obj;

      public SOAPSignature() {
        this.obj = new SoapSignatureSettings();
      }

      /// <summary>
      /// Wraps the given object without copying it, so changes made through this wrapper reach
      /// every other holder of that object, such as a settings list.
      /// </summary>
      internal SOAPSignature(SoapSignatureSettings obj) {
        this.obj = obj;
      }

      internal SoapSignatureSettings Unwrap() {
        return obj;
      }
    
        
        /// <summary>
        /// The enum is cast to and from the int code the settings object uses; DefaultValue only
        /// tells designers which value need not be serialized.
        /// </summary>
        [DefaultValue(XMLCanonicalizationMethods.cxcmNone)]
        public XMLCanonicalizationMethods CanonicalizationMethod {
          get {
            try {
              return (XMLCanonicalizationMethods) obj.GetCanonicalizationMethod();
            } catch (SecureBlackboxErrorBase e) {
              throw new SecureBlackboxException(e);
            }
          }
          set {
            try {
              obj.SetCanonicalizationMethod((int) (value));
            } catch (SecureBlackboxErrorBase e) {
              throw new SecureBlackboxException(e);
            }
          }
        }

        /// <summary>
        /// Read-only; the number comes from GetReasonCode.
        /// </summary>
        [DefaultValue(0)]
        public int ChainValidationDetails {
          get {
            try {
              return obj.GetReasonCode();
            } catch (SecureBlackboxErrorBase e) {
              throw new SecureBlackboxException(e);
            }
          }
        }
	  
        /// <summary>
        /// Read-only, cast from the int returned by GetChainValidityResult.
        /// </summary>
        [DefaultValue(ChainValidities.cvtValid)]
        public ChainValidities ChainValidationResult { 
          get {
            try {
              return (ChainValidities) obj.GetChainValidityResult();
            } catch (SecureBlackboxErrorBase e) {
              throw new SecureBlackboxException(e);
            }
          }
        }

        /// <summary>
        /// Reads through GetCreationDateText and writes through SetCreationDate.
        /// </summary>
        [DefaultValue("")]
        public string ClaimedSigningTime {
          get {
            try {
              return obj.GetCreationDateText();
            } catch (SecureBlackboxErrorBase e) {
              throw new SecureBlackboxException(e);
            }
          }
          set {
            try {
              obj.SetCreationDate(value);
            } catch (SecureBlackboxErrorBase e) {
              throw new SecureBlackboxException(e);
            }
          }
        }

        /// <summary>
        /// Read-only; the value comes from GetStatusCode.
        /// </summary>
        [DefaultValue(0)]
        public int CompatibilityErrors {
          get {
            try {
              return obj.GetStatusCode();
            } catch (SecureBlackboxErrorBase e) {
              throw new SecureBlackboxException(e);
            }
          }
        }

        /// <summary>
        /// Read-only; the flag comes from ReadOverallValid.
        /// </summary>
        [DefaultValue(false)]
        public bool ContainsLongTermInfo {
          get {
            try {
              return obj.ReadOverallValid();
            } catch (SecureBlackboxErrorBase e) {
              throw new SecureBlackboxException(e);
            }
          }
        }

        /// <summary>
        /// Read-only and taken from GetFullUri, whereas ParentEntity reads and writes GetUri and
        /// SetUri.
        /// </summary>
        [DefaultValue("")]
        public string EntityLabel {
          get {
            try {
              return obj.GetFullUri();
            } catch (SecureBlackboxErrorBase e) {
              throw new SecureBlackboxException(e);
            }
          }
        }
	  
        /// <summary>
        /// Both directions pass the algorithm as a string, through GetDigestAlgorithm and
        /// SetDigestAlgorithm.
        /// </summary>
        [DefaultValue("Unknown")]
        public string HashAlgorithm {
          get {
            try {
              return obj.GetDigestAlgorithm();
            } catch (SecureBlackboxErrorBase e) {
              throw new SecureBlackboxException(e);
            }
          }
          set {
            try {
              obj.SetDigestAlgorithm(value);
            } catch (SecureBlackboxErrorBase e) {
              throw new SecureBlackboxException(e);
            }
          }
        }
	  
        /// <summary>
        /// Read-only; the text comes from GetReference.
        /// </summary>
        [DefaultValue("")]
        public string IssuerRDN {
          get {
            try {
              return obj.GetReference();
            } catch (SecureBlackboxErrorBase e) {
              throw new SecureBlackboxException(e);
            }
          }
        }

        /// <summary>
        /// Read-only; the text comes from GetValidToText.
        /// </summary>
        [DefaultValue("")]
        public string LastArchivalTime { 
          get {
            try {
              return obj.GetValidToText();
            } catch (SecureBlackboxErrorBase e) {
              throw new SecureBlackboxException(e);
            }
          }
        }
        
        /// <summary>
        /// Cast to and from the int level code; a new SoapXadesSigner starts its default settings
        /// at level value 2.
        /// </summary>
        [DefaultValue(AdESSignatureLevels.aslBaselineB)]
        public AdESSignatureLevels Level {
          get {
            try {
              return (AdESSignatureLevels) obj.GetSignatureLevel();
            } catch (SecureBlackboxErrorBase e) {
              throw new SecureBlackboxException(e);
            }
          }
          set {
            try {
              obj.SetSignatureLevel((int) (value));
            } catch (SecureBlackboxErrorBase e) {
              throw new SecureBlackboxException(e);
            }
          }
        }
	  
        [DefaultValue("")]
        public string ParentEntity {
          get {
            try {
              return obj.GetUri();
            } catch (SecureBlackboxErrorBase e) {
              throw new SecureBlackboxException(e);
            }
          }
          set {
            try {
              obj.SetUri(value);
            } catch (SecureBlackboxErrorBase e) {
              throw new SecureBlackboxException(e);
            }
          }
        }
        
        /// <summary>
        /// Read as text through GetSigPolicyHashText and written through SetSigPolicyHash.
        /// </summary>
        [DefaultValue("")]
        public string PolicyHash {
          get {
            try {
              return obj.GetSigPolicyHashText();
            } catch (SecureBlackboxErrorBase e) {
              throw new SecureBlackboxException(e);
            }
          }
          set {
            try {
              obj.SetSigPolicyHash(value);
            } catch (SecureBlackboxErrorBase e) {
              throw new SecureBlackboxException(e);
            }
          }
        }

        /// <summary>
        /// This and the next two policy properties each pair a getter and setter of the matching
        /// SigPolicy method, with strings passed as given.
        /// </summary>
        [DefaultValue("")]
        public string PolicyHashAlgorithm {
          get {
            try {
              return obj.GetSigPolicyHashAlgorithm();
            } catch (SecureBlackboxErrorBase e) {
              throw new SecureBlackboxException(e);
            }
          }
          set {
            try {
              obj.SetSigPolicyHashAlgorithm(value);
            } catch (SecureBlackboxErrorBase e) {
              throw new SecureBlackboxException(e);
            }
          }
        }
	  
        [DefaultValue("")]
        public string PolicyID {
          get {
            try {
              return obj.GetSigPolicyId();
            } catch (SecureBlackboxErrorBase e) {
              throw new SecureBlackboxException(e);
            }
          }
          set {
            try {
              obj.SetSigPolicyId(value);
            } catch (SecureBlackboxErrorBase e) {
              throw new SecureBlackboxException(e);
            }
          }
        }
        
        [DefaultValue("")]
        public string PolicyURI {
          get {
            try {
              return obj.GetSigPolicyUri();
            } catch (SecureBlackboxErrorBase e) {
              throw new SecureBlackboxException(e);
            }
          }
          set {
            try {
              obj.SetSigPolicyUri(value);
            } catch (SecureBlackboxErrorBase e) {
              throw new SecureBlackboxException(e);
            }
          }
        }
        
        /// <summary>
        /// Read-only; the bytes come from GetData.
        /// </summary>
        public byte[] SerialNumber {
          get {
            try {
              return obj.GetData();
            } catch (SecureBlackboxErrorBase e) {
              throw new SecureBlackboxException(e);
            }
          }
        }
	  
        /// <summary>
        /// Read-only; the bytes come from GetSignedDataBytes.
        /// </summary>
        public byte[] SignatureBytes {
          get {
            try {
              return obj.GetSignedDataBytes();
            } catch (SecureBlackboxErrorBase e) {
              throw new SecureBlackboxException(e);
            }
          }
        }
	  
        /// <summary>
        /// The setter goes through SetSignatureType. Code 1 also sets canonicalization code 3 and
        /// code 2 sets 1. Any other value becomes 0, and re-setting the current value does nothing.
        /// </summary>
        [DefaultValue(SOAPSignatureTypes.sstWSSSignature)]
        public SOAPSignatureTypes SignatureType {
          get {
            try {
              return (SOAPSignatureTypes) obj.GetSignatureType();
            } catch (SecureBlackboxErrorBase e) {
              throw new SecureBlackboxException(e);
            }
          }
          set {
            try {
              obj.SetSignatureType((int) (value));
            } catch (SecureBlackboxErrorBase e) {
              throw new SecureBlackboxException(e);
            }
          }
        }

        /// <summary>
        /// Read-only, cast from the int returned by GetSignatureValidityState.
        /// </summary>
        [DefaultValue(SignatureValidities.svtValid)]
        public SignatureValidities SignatureValidationResult {
          get {
            try {
              return (SignatureValidities) obj.GetSignatureValidityState();
            } catch (SecureBlackboxErrorBase e) {
              throw new SecureBlackboxException(e);
            }
          }
        }

        /// <summary>
        /// Read-only; the bytes come from GetPayload.
        /// </summary>
        public byte[] SubjectKeyID {
          get {
            try {
              return obj.GetPayload();
            } catch (SecureBlackboxErrorBase e) {
              throw new SecureBlackboxException(e);
            }
          }
        }
        
        /// <summary>
        /// Read-only; the text comes from GetLabel.
        /// </summary>
        [DefaultValue("")]
        public string SubjectRDN {
          get {
            try {
              return obj.GetLabel();
            } catch (SecureBlackboxErrorBase e) {
              throw new SecureBlackboxException(e);
            }
          }
        }
        
        /// <summary>
        /// Read-only; the flag comes from ReadChainValidFlag.
        /// </summary>
        [DefaultValue(false)]
        public bool Timestamped {
          get {
            try {
              return obj.ReadChainValidFlag();
            } catch (SecureBlackboxErrorBase e) {
              throw new SecureBlackboxException(e);
            }
          }
        }
        
        /// <summary>
        /// Read-only; the text comes from GetValidFromText.
        /// </summary>
        [DefaultValue("")]
        public string ValidatedSigningTime {
          get {
            try {
              return obj.GetValidFromText();
            } catch (SecureBlackboxErrorBase e) {
              throw new SecureBlackboxException(e);
            }
          }
        }
	  
        /// <summary>
        /// Read-only; the text comes from GetLog.
        /// </summary>
        [DefaultValue("")]
        public string ValidationLog {
          get {
            try {
              return obj.GetLog();
            } catch (SecureBlackboxErrorBase e) {
              throw new SecureBlackboxException(e);
            }
          }
        }
        
        /// <summary>
        /// Cast to and from the int version code through GetXadesVersion and SetXadesVersion.
        /// </summary>
        [DefaultValue(XAdESVersions.xav132)]
        public XAdESVersions XAdESVersion {
          get {
            try {
              return (XAdESVersions) obj.GetXadesVersion();
            } catch (SecureBlackboxErrorBase e) {
              throw new SecureBlackboxException(e);
            }
          }
          set {
            try {
              obj.SetXadesVersion((int) (value));
            } catch (SecureBlackboxErrorBase e) {
              throw new SecureBlackboxException(e);
            }
          }
        }
	  
        /// <summary>
        /// Reads and writes XmlElementText through GetXmlElement and SetXmlElement, which store the
        /// string exactly as given.
        /// </summary>
        [DefaultValue("")]
        public string XMLElement {
          get {
            try {
              return obj.GetXmlElement();
            } catch (SecureBlackboxErrorBase e) {
              throw new SecureBlackboxException(e);
            }
          }
          set {
            try {
              obj.SetXmlElement(value);
            } catch (SecureBlackboxErrorBase e) {
              throw new SecureBlackboxException(e);
            }
          }
        }
	  
	  
        public void Dispose() {
          // Disposes the settings object only if it implements IDisposable, then drops the
          // reference either way; a second call finds null and does nothing more.
          if (obj != null && obj is System.IDisposable) ((System.IDisposable) obj).Dispose();
          obj = null;
        }

        public object Clone() {
          // The clone wraps whatever CloneObject returns in a new wrapper, cast back to
          // SoapSignatureSettings.
          return new SOAPSignature((SoapSignatureSettings) obj.CloneObject());
        }

        [System.ComponentModel.EditorBrowsable(EditorBrowsableState.Never)]
        public string[] GetDescriptiveProps() {
          // Falls back to an empty array when the settings object does not implement
          // IDesignerProperties.
          if (obj is IDesignerProperties) return ((IDesignerProperties) obj).GetDescriptiveProps();
          return new string[0];
        }

        [System.ComponentModel.EditorBrowsable(EditorBrowsableState.Never)]
        public bool GetShouldSerialize() {
          // False unless the settings object implements IDesignerProperties and reports true
          // itself.
          return (obj is IDesignerProperties && ((IDesignerProperties) obj).GetShouldSerialize());        
        }

	}

}
