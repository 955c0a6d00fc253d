namespace nsoftware.IPWorksEncrypt {
   /// <summary>The EC (Elliptic Curve) algorithm to be used.</summary>
   public enum ECAlgorithms {
      /// <summary>NIST P-256 curve (a.k.a. X9.62 prime256v1, FIPS 186-4 / Suite B secp256r1) [eaSecp256r1]</summary>
      eaSecp256r1,
      /// <summary>NIST P-384 curve (a.k.a. SEC 2 secp384r1) [eaSecp384r1]</summary>
      eaSecp384r1,
      /// <summary>NIST P-521 curve (a.k.a. SEC 2 secp521r1) [eaSecp521r1]</summary>
      eaSecp521r1,
      /// <summary>Ed25519 curve (signature-only) [eaEd25519]</summary>
      eaEd25519,
      /// <summary>Ed448 curve (signature-only) [eaEd448]</summary>
      eaEd448,
      /// <summary>X25519 curve (key exchange only) [eaX25519]</summary>
      eaX25519,
      /// <summary>X448 curve (key exchange only) [eaX448]</summary>
      eaX448,
      /// <summary>secp160k1 curve [eaSecp160k1]</summary>
      eaSecp160k1,
      /// <summary>secp192k1 curve [eaSecp192k1]</summary>
      eaSecp192k1,
      /// <summary>secp224k1 curve [eaSecp224k1]</summary>
      eaSecp224k1,
      /// <summary>secp256k1 curve [eaSecp256k1]</summary>
      eaSecp256k1,
      /// <summary>brainpoolP160r1 curve [eaBrainpoolP160r1]</summary>
      eaBrainpoolP160r1,
      /// <summary>brainpoolP192r1 curve [eaBrainpoolP192r1]</summary>
      eaBrainpoolP192r1,
      /// <summary>brainpoolP224r1 curve [eaBrainpoolP224r1]</summary>
      eaBrainpoolP224r1,
      /// <summary>brainpoolP256r1 curve [eaBrainpoolP256r1]</summary>
      eaBrainpoolP256r1,
      /// <summary>brainpoolP320r1 curve [eaBrainpoolP320r1]</summary>
      eaBrainpoolP320r1,
      /// <summary>brainpoolP384r1 curve [eaBrainpoolP384r1]</summary>
      eaBrainpoolP384r1,
      /// <summary>brainpoolP512r1 curve [eaBrainpoolP512r1]</summary>
      eaBrainpoolP512r1,
      /// <summary>brainpoolP160t1 curve [eaBrainpoolP160t1]</summary>
      eaBrainpoolP160t1,
      /// <summary>brainpoolP192t1 curve [eaBrainpoolP192t1]</summary>
      eaBrainpoolP192t1,
      /// <summary>brainpoolP224t1 curve [eaBrainpoolP224t1]</summary>
      eaBrainpoolP224t1,
      /// <summary>brainpoolP256t1 curve [eaBrainpoolP256t1]</summary>
      eaBrainpoolP256t1,
      /// <summary>brainpoolP320t1 curve [eaBrainpoolP320t1]</summary>
      eaBrainpoolP320t1,
      /// <summary>brainpoolP384t1 curve [eaBrainpoolP384t1]</summary>
      eaBrainpoolP384t1,
      /// <summary>brainpoolP512t1 curve [eaBrainpoolP512t1]</summary>
      eaBrainpoolP512t1
   }
}
