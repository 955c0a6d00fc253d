// Moved unchanged from SAMLEntity.cs: the member of Core.SamlEntityData the identity provider host calls
// with its SP record (SBSAMLIdentityProvider.TElSAMLServiceProviderInfo), built with the IdP.
namespace Core {
public partial class SamlEntityData {
  /// <summary>
  /// Fills every field from an SP record. Key fields hold the SHA-256 hash of each certificate and
  /// are "" when the certificate is absent.
  /// </summary>
  public void InitForSPEntry(SBSAMLIdentityProvider.TElSAMLServiceProviderInfo SPInfo)
    {
      ContactPersonData = SPInfo.ContactPerson;
      if (SPInfo.EncryptionCertificate != null)
      {
        EncryptionKeyData = SBBufferUtils.__Global.BinaryToString(SBBufferUtils.__Global.DigestToByteArray256(SPInfo.EncryptionCertificate.GetHashSHA256()));
      }
      else
      {
        EncryptionKeyData = "";
      }
      if (SPInfo.SigningCertificate != null)
      {
        SigningKeyData = SBBufferUtils.__Global.BinaryToString(SBBufferUtils.__Global.DigestToByteArray256(SPInfo.SigningCertificate.GetHashSHA256()));
      }
      else
      {
        SigningKeyData = "";
      }
      EncryptionMethodsData = SPInfo.EncryptionMethods;
      EntityIdData = SPInfo.EntityID;
      // Flags are not taken from the SP record and are always reset to 0.
      FlagsData = 0;
      NameIdFormatsData = SPInfo.NameIDFormats;
      OrganizationDisplayNameData = SPInfo.OrganizationDisplayName;
      OrganizationNameData = SPInfo.OrganizationName;
      OrganizationUrlData = SPInfo.OrganizationURL;
      OrganizationLangData = SPInfo.OrganizationLang;
      SignatureValidationData = SamlBindingConverters.ConvertSignatureValidity(SPInfo.SignatureValidationResult);
      SignedData = SPInfo.Signed;
      // SignedWith is filled only when the record is signed and also carries its signing
      // certificate. Otherwise it is "".
      if ((SPInfo.Signed) && (SPInfo.MetaSigningCertificate != null))
      {
        SignedWithData = SBBufferUtils.__Global.BinaryToString(SBBufferUtils.__Global.DigestToByteArray256(SPInfo.MetaSigningCertificate.GetHashSHA256()));
      }
      else
      {
        SignedWithData = "";
      }
      // The SP record supplies no expiry, so ValidUntil is cleared.
      ValidUntilData = "";
    }
}
}
