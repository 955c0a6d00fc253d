namespace PaymentGateway {
  /// <summary>The components whose engines are request classes (they receive the engine's errors).</summary>
  internal interface IInPayComponent : ErrorListener {}
  /// <summary>The components that take Config settings.</summary>
  internal interface IComponentSettings {}

  /// <summary>Firewall settings a component keeps for its connections.</summary>
  internal sealed class FirewallSettings {}

  /// <summary>Proxy settings a component keeps for its connections.</summary>
  internal sealed class ProxyData : nsoftware.core.ibp50u {}

  /// <summary>A certificate in its encoded (DER) form.</summary>
  internal sealed class CertificateData : nsoftware.core.ibp50jz {
    private readonly byte[] encoded;
    public CertificateData(byte[] encoded) { this.encoded = encoded; }
    public byte[] GetEncoded() { return encoded; }
  }
}
