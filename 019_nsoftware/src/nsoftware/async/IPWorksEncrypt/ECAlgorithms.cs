namespace nsoftware.async.IPWorksEncrypt {
   /// <summary>The EC (Elliptic Curve) algorithm to be used.</summary>
   public enum ECAlgorithms {
      /// <summary>NIST P-256 curve</summary>
      eaSecp256r1,
      /// <summary>NIST P-384 curve</summary>
      eaSecp384r1,
      /// <summary>NIST P-521 curve</summary>
      eaSecp521r1,
      /// <summary>Ed25519 curve (signature-only)</summary>
      eaEd25519,
      /// <summary>Ed448 curve (signature-only)</summary>
      eaEd448,
      /// <summary>X25519 curve (key exchange only)</summary>
      eaX25519,
      /// <summary>X448 curve (key exchange only)</summary>
      eaX448,
      /// <summary>secp160k1 curve</summary>
      eaSecp160k1,
      /// <summary>secp192k1 curve</summary>
      eaSecp192k1,
      /// <summary>secp224k1 curve</summary>
      eaSecp224k1,
      /// <summary>secp256k1 curve</summary>
      eaSecp256k1,
      /// <summary>brainpoolP160r1 curve</summary>
      eaBrainpoolP160r1,
      /// <summary>brainpoolP192r1 curve</summary>
      eaBrainpoolP192r1,
      /// <summary>brainpoolP224r1 curve</summary>
      eaBrainpoolP224r1,
      /// <summary>brainpoolP256r1 curve</summary>
      eaBrainpoolP256r1,
      /// <summary>brainpoolP320r1 curve</summary>
      eaBrainpoolP320r1,
      /// <summary>brainpoolP384r1 curve</summary>
      eaBrainpoolP384r1,
      /// <summary>brainpoolP512r1 curve</summary>
      eaBrainpoolP512r1,
      /// <summary>brainpoolP160t1 curve</summary>
      eaBrainpoolP160t1,
      /// <summary>brainpoolP192t1 curve</summary>
      eaBrainpoolP192t1,
      /// <summary>brainpoolP224t1 curve</summary>
      eaBrainpoolP224t1,
      /// <summary>brainpoolP256t1 curve</summary>
      eaBrainpoolP256t1,
      /// <summary>brainpoolP320t1 curve</summary>
      eaBrainpoolP320t1,
      /// <summary>brainpoolP384t1 curve</summary>
      eaBrainpoolP384t1,
      /// <summary>brainpoolP512t1 curve</summary>
      eaBrainpoolP512t1
   }
}
