/*
 * Represents a TLS extension that carries two flags, PSKOnly and PSKWithDHE, and converts them to
 * and from a byte payload. SetExtensionData parses bytes into the flags, and GetExtensionData
 * builds bytes from them, so a round trip keeps only these two flags. The other overrides report
 * fixed answers about where the extension may appear, and Assign copies both flags from another
 * instance.
 */
#pragma warning disable 1591

using SBTypes;
using SBSSLConstants;
using SBBaseClasses;
namespace SBSSLCommon {
#pragma warning restore 1591

/// <summary>
/// The TElPSKExchangeModesSSLExtension class is used to present information about offered key exchange modes.
/// </summary>
public class TElPSKExchangeModesSSLExtension : TElCustomSSLExtension {
  /// <summary>
  /// Set when mode byte 0 appears in parsed data; a new instance starts with both flags true.
  /// </summary>
  protected internal bool FPSKOnly;
  protected internal bool FPSKWithDHE;

  /// <include file='..\..\ssldocs.xml' path='docs/member[@name="TElPSKExchangeModesSSLExtension_SetExtensionType"]/*' />
  protected internal override void SetExtensionType(int Value) {
  }

  /// <include file='..\..\ssldocs.xml' path='docs/member[@name="TElPSKExchangeModesSSLExtension_GetExtensionType"]/*' />
  protected internal override int GetExtensionType() {
    // Fixed type code; SetExtensionType ignores its argument, so this value cannot be changed.
    int result = 45;
    return result;
  }

  /// <include file='..\..\ssldocs.xml' path='docs/member[@name="TElPSKExchangeModesSSLExtension_SetExtensionData"]/*' />
  protected internal override void SetExtensionData(byte[] Value) {
    int i;
    int count;

    // The flags are cleared right after the base call, so a payload that is null, empty or shorter
    // than its declared length leaves both flags false instead of keeping earlier values.
    base.SetExtensionData(Value);
    FPSKOnly = false;
    FPSKWithDHE = false;
    count = (Value != null) ? Value.Length : 0;
    if (count < 1) {
      return;
    }

    // The first byte is a length; for example, {3,0} claims three mode bytes but has only one, so
    // parsing stops here.
    if (Value[0] + 1 > count) {
      return;
    }

    // Each byte after the first is checked: 0 sets PSKOnly, 1 sets PSKWithDHE, and other values
    // are ignored, so {2,0,1} sets both.
    for (i = 1; i < count; i++) {
      if (Value[i] == 0) {
        FPSKOnly = true;
      } else {
        if (Value[i] == 1) {
          FPSKWithDHE = true;
        }
      }
    }
  }

  /// <include file='..\..\ssldocs.xml' path='docs/member[@name="TElPSKExchangeModesSSLExtension_GetExtensionData"]/*' />
  protected internal override byte[] GetExtensionData() {
    byte[] result;
    // Writes a length byte and then the mode bytes, 0 before 1, which is the layout
    // SetExtensionData reads; with both flags false, the payload is a lone zero length byte.
    if (FPSKOnly) {
      if (FPSKWithDHE) {
        result = SBBufferUtils.__Global.GetByteArrayFromBytes(2, 0, 1);
      } else {
        result = SBBufferUtils.__Global.GetByteArrayFromBytes(1, 0);
      }
    } else if (FPSKWithDHE) {
      result = SBBufferUtils.__Global.GetByteArrayFromBytes(1, 1);
    } else {
      result = SBBufferUtils.__Global.GetByteArrayFromByte(0);
    }
    return result;
  }

  /// <include file='..\..\ssldocs.xml' path='docs/member[@name="TElPSKExchangeModesSSLExtension_GetSupportedByTLS10"]/*' />
  protected internal override bool GetSupportedByTLS10() {
    // Not offered under TLS 1.0; it is supported in TLS 1.3, is not allowed in HelloRetryRequest,
    // and is placed in ClientHello.
    bool result = false;
    return result;
  }

  /// <include file='..\..\ssldocs.xml' path='docs/member[@name="TElPSKExchangeModesSSLExtension_GetSupportedByTLS13"]/*' />
  protected internal override bool GetSupportedByTLS13() {
    bool result = true;
    return result;
  }

  /// <include file='..\..\ssldocs.xml' path='docs/member[@name="TElPSKExchangeModesSSLExtension_GetTLS13AllowedInHelloRetryRequest"]/*' />
  protected internal override bool GetTLS13AllowedInHelloRetryRequest() {
    bool result = false;
    return result;
  }

  /// <include file='..\..\ssldocs.xml' path='docs/member[@name="TElPSKExchangeModesSSLExtension_GetTLS13Disposition"]/*' />
  protected internal override TSBSSLExtensionDisposition GetTLS13Disposition() {
    TSBSSLExtensionDisposition result = TSBSSLExtensionDisposition.tedClientHello;
    return result;
  }

  /// <include file='..\..\ssldocs.xml' path='docs/member[@name="TElPSKExchangeModesSSLExtension_GetTLS13SupportedDispositions"]/*' />
  protected internal override int GetTLS13SupportedDispositions() {
    int result = 1;
    return result;
  }

  /// <include file='..\..\ssldocs.xml' path='docs/member[@name="TElPSKExchangeModesSSLExtension_TElPSKExchangeModesSSLExtension_Create"]/*' />
  public TElPSKExchangeModesSSLExtension() {
    // Both modes are on by default, so GetExtensionData yields {2,0,1} until a flag is cleared.
    FPSKOnly = true;
    FPSKWithDHE = true;
  }

  /// <include file='..\..\ssldocs.xml' path='docs/member[@name="TElPSKExchangeModesSSLExtension_Destroy"]/*' />
  public override void Destroy() {
    base.Destroy();
  }

  /// <include file='..\..\ssldocs.xml' path='docs/member[@name="TElPSKExchangeModesSSLExtension_Assign"]/*' />
  public override void Assign(TElCustomSSLExtension Source) {
    // The type check runs before base.Assign, so a wrong source throws EConvertError before any
    // state is copied.
    if (!(Source is TElPSKExchangeModesSSLExtension)) {
      throw new EConvertError("Invalid object type");
    }
    base.Assign(Source);
    this.FPSKOnly = ((Source as TElPSKExchangeModesSSLExtension)).FPSKOnly;
    this.FPSKWithDHE = ((Source as TElPSKExchangeModesSSLExtension)).FPSKWithDHE;
  }

  /// <include file='ssldocs.xml' path='docs/member[@name="TElPSKExchangeModesSSLExtension_PSKOnly"]/*' />
  public bool PSKOnly {
    get {
      return this.FPSKOnly;
    }
    set {
      this.FPSKOnly = value;
    }
  }

  /// <include file='ssldocs.xml' path='docs/member[@name="TElPSKExchangeModesSSLExtension_PSKWithDHE"]/*' />
  public bool PSKWithDHE {
    get {
      return this.FPSKWithDHE;
    }
    set {
      this.FPSKWithDHE = value;
    }
  }

} // class TElPSKExchangeModesSSLExtension

} // namespace SBSSLCommon
