namespace nsoftware.async.IPWorksEncrypt {
   /// <summary>Specifies the KDF (key derivation function) to apply when computing a DH (Diffie-hellman) secret.</summary>
   public enum ECCComputeSecretKDFs {
      /// <summary>SHA-1</summary>
      ekdSHA1,
      /// <summary>SHA-256</summary>
      ekdSHA256,
      /// <summary>SHA-384</summary>
      ekdSHA384,
      /// <summary>SHA-512</summary>
      ekdSHA512,
      /// <summary>MD-2</summary>
      ekdMD2,
      /// <summary>MD-4</summary>
      ekdMD4,
      /// <summary>MD-5</summary>
      ekdMD5,
      /// <summary>HMAC-SHA-1</summary>
      ekdHMACSHA1,
      /// <summary>HMAC-SHA-256</summary>
      ekdHMACSHA256,
      /// <summary>HMAC-SHA-384</summary>
      ekdHMACSHA384,
      /// <summary>HMAC-SHA-512</summary>
      ekdHMACSHA512,
      /// <summary>HMAC-MD-5</summary>
      ekdHMACMD5,
      /// <summary>TLS (exactly 48 bytes output)</summary>
      ekdTLS,
      /// <summary>Concatenation KDF.</summary>
      ekdConcat
   }
}
