namespace nsoftware.async.IPWorksEncrypt {
   /// <summary>The type of certificate store.</summary>
   public enum CertStoreTypes {
      /// <summary>The user store.</summary>
      cstUser,
      /// <summary>The local machine store (Windows only).</summary>
      cstMachine,
      /// <summary>A local PFX file.</summary>
      cstPFXFile,
      /// <summary>A base-64 encoded PFX string.</summary>
      cstPFXBlob,
      /// <summary>A local JKS file.</summary>
      cstJKSFile,
      /// <summary>A base-64 encoded JKS string.</summary>
      cstJKSBlob,
      /// <summary>A local PEM file.</summary>
      cstPEMKeyFile,
      /// <summary>A base-64 encoded PEM string.</summary>
      cstPEMKeyBlob,
      /// <summary>A local file containing a public key.</summary>
      cstPublicKeyFile,
      /// <summary>A base-64 encoded string containing a public key.</summary>
      cstPublicKeyBlob,
      /// <summary>A base-64 encoded string containing a public key in the openssh format.</summary>
      cstSSHPublicKeyBlob,
      /// <summary>A local PKCS#7 file.</summary>
      cstP7BFile,
      /// <summary>A base-64 encoded PKCS#7 string.</summary>
      cstP7BBlob,
      /// <summary>A local file containing a public key in the openssh format.</summary>
      cstSSHPublicKeyFile,
      /// <summary>A local file containing a private key in the PuTTY format (.ppk)</summary>
      cstPPKFile,
      /// <summary>A base-64 encoded string containing a private key in the PuTTY format (.ppk)</summary>
      cstPPKBlob,
      /// <summary>A local file that contains an xml-style RSA Key Pair.</summary>
      cstXMLFile,
      /// <summary>A base-64 encoded string that contains an xml-style RSA Key Pair.</summary>
      cstXMLBlob,
      /// <summary>A local file that contains a JSON Web Key (JWK).</summary>
      cstJWKFile,
      /// <summary>A string that contains a JSON Web Key (JWK).</summary>
      cstJWKBlob,
      /// <summary>An AsymmetricSecurityKey object.</summary>
      cstSecurityKey,
      /// <summary>A local BCFKS file.</summary>
      cstBCFKSFile,
      /// <summary>A BCFKS string.</summary>
      cstBCFKSBlob,
      /// <summary>A PKCS#11 certificate store.</summary>
      cstPKCS11,
      /// <summary>AUTO-DETECT</summary>
      cstAuto = 99
   }
}
