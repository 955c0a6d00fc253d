namespace nsoftware.IPWorksEncrypt {
   /// <summary>The type of certificate store.</summary>
   public enum CertStoreTypes {
      /// <summary>The user store, which is an area of storage that is assigned per user</summary>
      cstUser,
      /// <summary>Machine Store (Windows Only). The local machine store, which is an area of storage that is assigned per computer.<para></para><para>Machine stores are accessed based on access control list (ACL) settings. By default, if a certificate needs to be saved, it will fail unless the user running the program has elevated permissions.</para><para></para><para>Additionally, machine stores may not be accessible depending on the machine type. Please see the Certificate Management article under Programming Considerations in the help files for more information.</para></summary>
      cstMachine,
      /// <summary>A local file containing the private key, public key, and certificate chain.</summary>
      cstPFXFile,
      /// <summary>A base-64 encoded string containing the private key, public key, and certificate chain.</summary>
      cstPFXBlob,
      /// <summary>A local file containing the private key, public key, and certificate chain in the JKS format.</summary>
      cstJKSFile,
      /// <summary>A base-64 encoded string containing the private key, public key, and certificate chain in the JKS format.</summary>
      cstJKSBlob,
      /// <summary>A local file containing the private key, public key, and certificate chain in the PEM format.</summary>
      cstPEMKeyFile,
      /// <summary>A base-64 encoded string containing the private key, public key, and certificate chain in the PEM format.</summary>
      cstPEMKeyBlob,
      /// <summary>A local file containing a public key in the PKCS#8 format.</summary>
      cstPublicKeyFile,
      /// <summary>A base-64 encoded string containing a public key in the PKCS#8 format.</summary>
      cstPublicKeyBlob,
      /// <summary>A base-64 encoded string containing a public key in the openssh format.</summary>
      cstSSHPublicKeyBlob,
      /// <summary>A local file containing a certificate and CRLs following PKCS#7/P7B (file extensions .P7B and .P7C) or PKCS#7/P7M (file extension .P7M).</summary>
      cstP7BFile,
      /// <summary>A base-64 encoded string containing a certificate and CRLs following PKCS#7/P7B (file extensions .P7B and .P7C) or PKCS#7/P7M (file extension .P7M).</summary>
      cstP7BBlob,
      /// <summary>A local file containing a public key in the openssh format (Ex: id_ecdsa.pub)</summary>
      cstSSHPublicKeyFile,
      /// <summary>A local file containing a private key in the PuTTY format (.ppk)</summary>
      cstPPKFile,
      /// <summary>A base-64 encoded string containing a private key in the PuTTY format (.ppk)</summary>
      cstPPKBlob,
      /// <summary>A local file that contains an xml-style RSA Key Pair (with private key). </summary>
      cstXMLFile,
      /// <summary>A base-64 encoded string that contains an xml-style RSA Key Pair (with private key). </summary>
      cstXMLBlob,
      /// <summary>A local file that contains a JSON Web Key (JWK), including private key if present.</summary>
      cstJWKFile,
      /// <summary>A string that contains a JSON Web Key (JWK), including private key if present.</summary>
      cstJWKBlob,
      /// <summary>An AsymmetricSecurityKey object.<para>This store is only supported on the .NET Framework platform (because the AsymmetricSecurityKey class is not available on other platforms) and allows having the class take as input (or return as output) an AsymmetricSecurityKey.</para></summary>
      cstSecurityKey,
      /// <summary>A local file containing an certificate store in the BCFKS (Bouncy Castle FIPS Keystore) format.<para>This store is currently only supported on the Java platform.</para></summary>
      cstBCFKSFile,
      /// <summary>A string that contains an certificate store in the BCFKS (Bouncy Castle FIPS Keystore) format.<para>This store is currently only supported on the Java platform.</para></summary>
      cstBCFKSBlob,
      /// <summary>A PKCS#11 certificate store.</summary>
      cstPKCS11,
      /// <summary>AUTO-DETECT</summary>
      cstAuto = 99
   }
}
