/*
 * Wraps a SamlEntityData record as a public component. Each property calls the matching accessor
 * on the wrapped record and rethrows SecureBlackboxException2 as SecureBlackboxException.
 * SamlEntityData itself keeps each value in a plain field whose defaults are set in its
 * constructor, and exposes the same values as Get/Set pairs and properties. The wrapper also
 * offers disposal, cloning through CloneObject, and designer hooks that defer to the record when
 * it supports them. An entity built with the internal constructor shares its record with whoever
 * supplied it, such as the settings' local entity.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;


using Core;

namespace nsoftware.SecureBlackbox {
  public class SAMLEntity : System.ICloneable, System.IDisposable, IDesignerProperties {

    /// <summary>
    /// The wrapped record; set to null by Dispose, after which any member that reads it fails with
    /// NullReferenceException, which the catch blocks do not handle.
    /// </summary>
    private SamlEntityData obj;

    /// <summary>
    /// A new record starts with empty strings, zero flags, unsigned state and a signature
    /// validation code of 1.
    /// </summary>
    public SAMLEntity() {
      obj = new SamlEntityData();
    }

    /// <summary>
    /// Stores the given record by reference without copying, so changes made through this wrapper
    /// are visible to the record's other holders.
    /// </summary>
    internal SAMLEntity(SamlEntityData obj) {
      this.obj = obj;
    }
    
    /// <summary>
    /// Returns the same record instance, not a copy.
    /// </summary>
    internal SamlEntityData Unwrap() {
        return obj;
    }
    
    /// <summary>
    /// Information about the contact person for the entity.
    /// </summary>
    [DefaultValue("")]
    public string ContactPerson { // read-write!
      get {
          // Only SecureBlackboxException2 is translated; any other exception type propagates
          // unchanged. The same pattern is repeated in every property below.
          try {
            return obj.GetContactPerson();
          } catch(SecureBlackboxException2 _e)
          {
            throw new SecureBlackboxException(_e);
          }
      }
      set {
        try {
          // The value is stored as given, including null; the shown setter does no validation or
          // trimming.
          obj.SetContactPerson(value);
        } catch (SecureBlackboxException2 _e) {
          throw new SecureBlackboxException(_e);
        }
      }
    }
    
    /// <summary>
    /// If known, specifies the hash of the encryption key that is preferred by the IdP/SP entity.
    /// </summary>
    [DefaultValue("")]
    public string EncryptionKey { // read-write!
      get {
          try {
            return obj.GetEncryptionKey();
          } catch(SecureBlackboxException2 _e)
          {
            throw new SecureBlackboxException(_e);
          }
      }
      set {
        try {
          // Holds a key hash as a plain string; nothing in the shown setter checks its format.
          obj.SetEncryptionKey(value);
        } catch (SecureBlackboxException2 _e) {
          throw new SecureBlackboxException(_e);
        }
      }
    }
    
    /// <summary>
    /// Encryption methods supported by the entity.
    /// </summary>
    [DefaultValue("")]
    public string EncryptionMethods { // read-write!
      get {
          try {
            return obj.GetEncryptionMethods();
          } catch(SecureBlackboxException2 _e)
          {
            throw new SecureBlackboxException(_e);
          }
      }
      set {
        try {
          obj.SetEncryptionMethods(value);
        } catch (SecureBlackboxException2 _e) {
          throw new SecureBlackboxException(_e);
        }
      }
    }
    
    /// <summary>
    /// The EntityID for this entity.
    /// </summary>
    [DefaultValue("")]
    public string EntityID { // read-write!
      get {
          try {
            return obj.GetEntityId();
          } catch(SecureBlackboxException2 _e)
          {
            throw new SecureBlackboxException(_e);
          }
      }
      set {
        try {
          // Stored verbatim; no uniqueness or format check is made here.
          obj.SetEntityId(value);
        } catch (SecureBlackboxException2 _e) {
          throw new SecureBlackboxException(_e);
        }
      }
    }
    
    /// <summary>
    /// Flags for the entity.
    /// </summary>
    [DefaultValue(0)]
    public int Flags { // read-write!
      get {
          try {
            return obj.GetFlags();
          } catch(SecureBlackboxException2 _e)
          {
            throw new SecureBlackboxException(_e);
          }
      }
      set {
        try {
          // Any int is accepted and stored as-is; the default is 0.
          obj.SetFlags(value);
        } catch (SecureBlackboxException2 _e) {
          throw new SecureBlackboxException(_e);
        }
      }
    }
    
    /// <summary>
    /// Specifies Web Browser SSO profile service URL for this SP.
    /// </summary>
    [DefaultValue("")]
    public string IdPSSOLink { // read-write!
      get {
          try {
            return obj.GetIdpSsoLink();
          } catch(SecureBlackboxException2 _e)
          {
            throw new SecureBlackboxException(_e);
          }
      }
      set {
        try {
          obj.SetIdpSsoLink(value);
        } catch (SecureBlackboxException2 _e) {
          throw new SecureBlackboxException(_e);
        }
      }
    }
    
    /// <summary>
    /// Specifies supported name ID format for the entity.
    /// </summary>
    [DefaultValue("")]
    public string NameIDFormats { // read-write!
      get {
          try {
            return obj.GetNameIdFormats();
          } catch(SecureBlackboxException2 _e)
          {
            throw new SecureBlackboxException(_e);
          }
      }
      set {
        try {
          obj.SetNameIdFormats(value);
        } catch (SecureBlackboxException2 _e) {
          throw new SecureBlackboxException(_e);
        }
      }
    }
    
    /// <summary>
    /// Organizational display name for the entity.
    /// </summary>
    [DefaultValue("")]
    public string OrganizationDisplayName { // read-write!
      get {
          try {
            return obj.GetOrganizationDisplayName();
          } catch(SecureBlackboxException2 _e)
          {
            throw new SecureBlackboxException(_e);
          }
      }
      set {
        try {
          // Stored independently of OrganizationName; setting one does not change the other.
          obj.SetOrganizationDisplayName(value);
        } catch (SecureBlackboxException2 _e) {
          throw new SecureBlackboxException(_e);
        }
      }
    }
    
    /// <summary>
    /// Language code for the organization name.
    /// </summary>
    [DefaultValue("")]
    public string OrganizationLang { // read-write!
      get {
          try {
            return obj.GetOrganizationLang();
          } catch(SecureBlackboxException2 _e)
          {
            throw new SecureBlackboxException(_e);
          }
      }
      set {
        try {
          obj.SetOrganizationLang(value);
        } catch (SecureBlackboxException2 _e) {
          throw new SecureBlackboxException(_e);
        }
      }
    }
    
    /// <summary>
    /// Organizational name for the entity.
    /// </summary>
    [DefaultValue("")]
    public string OrganizationName { // read-write!
      get {
          try {
            return obj.GetOrganizationName();
          } catch(SecureBlackboxException2 _e)
          {
            throw new SecureBlackboxException(_e);
          }
      }
      set {
        try {
          obj.SetOrganizationName(value);
        } catch (SecureBlackboxException2 _e) {
          throw new SecureBlackboxException(_e);
        }
      }
    }
    
    /// <summary>
    /// Organizational URL for the entity.
    /// </summary>
    [DefaultValue("")]
    public string OrganizationURL { // read-write!
      get {
          try {
            return obj.GetOrganizationUrl();
          } catch(SecureBlackboxException2 _e)
          {
            throw new SecureBlackboxException(_e);
          }
      }
      set {
        try {
          obj.SetOrganizationUrl(value);
        } catch (SecureBlackboxException2 _e) {
          throw new SecureBlackboxException(_e);
        }
      }
    }
    
    /// <summary>
    /// Indicates the signature validation state.
    /// </summary>
    [DefaultValue(SignatureValidities.svtValid)]
    public SignatureValidities SignatureValidationResult { // read-only
      get {
          try {
            // The stored int is cast directly to the enum without a range check, so a code with no
            // named member is still returned. The record starts with code 1.
            return (SignatureValidities) obj.GetSignatureValidation();
          } catch(SecureBlackboxException2 _e)
          {
            throw new SecureBlackboxException(_e);
          }
      }
      
    }
    
    /// <summary>
    /// Indicates whether the IdP entity is signed.
    /// </summary>
    [DefaultValue(false)]
    public bool Signed { // read-only
      get {
          try {
            // Read-only through this wrapper. The backing field is protected internal, so only
            // derived or same-assembly code can change it from the default false.
            return obj.IsSigned();
          } catch(SecureBlackboxException2 _e)
          {
            throw new SecureBlackboxException(_e);
          }
      }
      
    }
    
    /// <summary>
    /// Specifies thumbprint of the certificate used to sign the entity.
    /// </summary>
    [DefaultValue("")]
    public string SignedWith { // read-only
      get {
          try {
            // Read-only like Signed; the value starts as an empty string.
            return obj.GetSignedWith();
          } catch(SecureBlackboxException2 _e)
          {
            throw new SecureBlackboxException(_e);
          }
      }
      
    }
    
    /// <summary>
    /// Specifies the hash of the signing key that is preferred by the IdP/SP entity.
    /// </summary>
    [DefaultValue("")]
    public string SigningKey { // read-write!
      get {
          try {
            return obj.GetSigningKey();
          } catch(SecureBlackboxException2 _e)
          {
            throw new SecureBlackboxException(_e);
          }
      }
      set {
        try {
          obj.SetSigningKey(value);
        } catch (SecureBlackboxException2 _e) {
          throw new SecureBlackboxException(_e);
        }
      }
    }
    
    /// <summary>
    /// Specifies the expiry time for the entity.
    /// </summary>
    [DefaultValue("")]
    public string ValidUntil { // read-write!
      get {
          try {
            return obj.GetValidUntil();
          } catch(SecureBlackboxException2 _e)
          {
            throw new SecureBlackboxException(_e);
          }
      }
      set {
        try {
          // Kept as a string; no date parsing or comparison happens in the shown accessors.
          obj.SetValidUntil(value);
        } catch (SecureBlackboxException2 _e) {
          throw new SecureBlackboxException(_e);
        }
      }
    }
    
    /// <summary>
    /// The null check makes repeated calls harmless. Disposing a wrapper built with the internal
    /// constructor also disposes the record it shares.
    /// </summary>
    public void Dispose() {
      if (null != obj)       {
        ((IDisposable)obj).Dispose();
      }
      
        obj = null;
    }

    public Object Clone() {
      // Wraps the record's own CloneObject result, so the new wrapper refers to a separate record
      // from this one.
      return new SAMLEntity((SamlEntityData) obj.CloneObject());
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public string[] GetDescriptiveProps() {
      // Falls back to an empty array when the record does not implement IDesignerProperties.
      if (obj is IDesignerProperties) return ((IDesignerProperties)obj).GetDescriptiveProps();
      return new string[0];
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public bool GetShouldSerialize() {
      // Returns false when the record does not implement IDesignerProperties.
      return (obj is IDesignerProperties) && (((IDesignerProperties)obj).GetShouldSerialize());
    }
    
  }

}
namespace Core {
public partial class SamlEntityData: CloneableItem {
  /// <summary>
  /// Multicast handler list built by the Changed accessors; null while no handler is attached.
  /// </summary>
  protected internal SimpleEventHandler2 ChangedDelegate;
  protected internal string ContactPersonData;
  protected internal string EncryptionKeyData;
  protected internal string EncryptionMethodsData;
  protected internal string EntityIdData;
  protected internal int FlagsData;
  protected internal string NameIdFormatsData;
  protected internal string OrganizationDisplayNameData;
  protected internal string OrganizationNameData;
  protected internal string OrganizationUrlData;
  protected internal string OrganizationLangData;
  /// <summary>
  /// Plain integer code behind the wrapper's enum property; the constructor sets it to 1.
  /// </summary>
  protected internal int SignatureValidationData;
  protected internal bool SignedData;
  protected internal string SignedWithData;
  protected internal string SigningKeyData;
  protected internal string ValidUntilData;
  public override CloneableItem NewInstance() { CloneableItem _retVal = new SamlEntityData(); return _retVal; }
  /// <summary>
  /// Rejects a source of any other type through ThrowInvalidObjectType.
  /// </summary>
  public override void CopyFrom(CloneableItem source)  { if (!(source is SamlEntityData)) ValueUtilities.ThrowInvalidObjectType(); }
  public void Reset()  {  }
  public string GetContactPerson()  { string _retVal = ContactPersonData; return _retVal; }
  public void SetContactPerson(string value)  { this.ContactPersonData = value; }
  public string GetEncryptionKey()  { string _retVal = EncryptionKeyData; return _retVal; }
  public void SetEncryptionKey(string value)  { this.EncryptionKeyData = value; }
  public string GetEncryptionMethods()  { string _retVal = EncryptionMethodsData; return _retVal; }
  public void SetEncryptionMethods(string value)  { this.EncryptionMethodsData = value; }
  public string GetEntityId()  { string _retVal = EntityIdData; return _retVal; }
  public void SetEntityId(string value)  { this.EntityIdData = value; }
  public int GetFlags()  { int _retVal = FlagsData; return _retVal; }
  public void SetFlags(int value)  { this.FlagsData = value; }
  public string GetNameIdFormats()  { string _retVal = NameIdFormatsData; return _retVal; }
  public void SetNameIdFormats(string value)  { this.NameIdFormatsData = value; }
  public string GetOrganizationDisplayName()  { string _retVal = OrganizationDisplayNameData; return _retVal; }
  public void SetOrganizationDisplayName(string value)  { this.OrganizationDisplayNameData = value; }
  public string GetOrganizationName()  { string _retVal = OrganizationNameData; return _retVal; }
  public void SetOrganizationName(string value)  { this.OrganizationNameData = value; }
  public string GetOrganizationUrl()  { string _retVal = OrganizationUrlData; return _retVal; }
  public void SetOrganizationUrl(string value)  { this.OrganizationUrlData = value; }
  public string GetOrganizationLang()  { string _retVal = OrganizationLangData; return _retVal; }
  public void SetOrganizationLang(string value)  { this.OrganizationLangData = value; }
  public int GetSignatureValidation()  { int _retVal = SignatureValidationData; return _retVal; }
  public bool IsSigned()  { bool _retVal = SignedData; return _retVal; }
  public string GetSignedWith()  { string _retVal = SignedWithData; return _retVal; }
  public string GetSigningKey()  { string _retVal = SigningKeyData; return _retVal; }
  public void SetSigningKey(string value)  { this.SigningKeyData = value; }
  public string GetValidUntil()  { string _retVal = ValidUntilData; return _retVal; }
  public void SetValidUntil(string value)  { this.ValidUntilData = value; }
  public string GetIdpSsoLink()  { string _retVal = default;return _retVal; }
  public void SetIdpSsoLink(string value)  {  }
  /// <summary>
  /// Sets every string field to "" rather than leaving it null, so a fresh record returns empty
  /// strings from its getters.
  /// </summary>
  public SamlEntityData()  { this.ContactPersonData = ""; this.EncryptionKeyData = ""; this.EncryptionMethodsData = ""; this.EntityIdData = ""; this.FlagsData = 0; this.NameIdFormatsData = ""; this.OrganizationDisplayNameData = ""; this.OrganizationNameData = ""; this.OrganizationUrlData = ""; this.OrganizationLangData = ""; this.SignatureValidationData = 1; this.SignedData = false; this.SignedWithData = ""; this.SigningKeyData = ""; this.ValidUntilData = "";  }
  public override void DisposeManaged()  { base.DisposeManaged(); }
  /// <summary>
  /// Combine and Remove rebuild the delegate chain on each subscription; removing the last handler
  /// sets the field back to null.
  /// </summary>
  public event SimpleEventHandler2 Changed { add { ChangedDelegate = System.Delegate.Combine(ChangedDelegate, value) as SimpleEventHandler2;	 } remove { ChangedDelegate = System.Delegate.Remove(ChangedDelegate, value) as SimpleEventHandler2;     } }
  // InitForSPEntry moved unchanged to SAMLEntity.SPEntry.cs (it names the identity provider's SP record).
  public string ContactPerson { get { return (this.GetContactPerson()); } set { this.SetContactPerson(value); } }
  public string EncryptionKey { get { return (this.GetEncryptionKey()); } set { this.SetEncryptionKey(value); } }
  public string EncryptionMethods { get { return (this.GetEncryptionMethods()); } set { this.SetEncryptionMethods(value); } }
  public string EntityId { get { return (this.GetEntityId()); } set { this.SetEntityId(value); } }
  public int Flags { get { return (this.GetFlags()); } set { this.SetFlags(value); } }
  public string NameIdFormats { get { return (this.GetNameIdFormats()); } set { this.SetNameIdFormats(value); } }
  public string OrganizationDisplayName { get { return (this.GetOrganizationDisplayName()); } set { this.SetOrganizationDisplayName(value); } }
  public string OrganizationName { get { return (this.GetOrganizationName()); } set { this.SetOrganizationName(value); } }
  public string OrganizationUrl { get { return (this.GetOrganizationUrl()); } set { this.SetOrganizationUrl(value); } }
  public string OrganizationLang { get { return (this.GetOrganizationLang()); } set { this.SetOrganizationLang(value); } }
  /// <summary>
  /// The last three properties have getters only, matching the read-only wrapper properties.
  /// </summary>
  public int SignatureValidationResult { get { return (this.GetSignatureValidation()); } }
  public bool Signed { get { return (this.IsSigned()); } }
  public string SignedWith { get { return (this.GetSignedWith()); } }
  public string SigningKey { get { return (this.GetSigningKey()); } set { this.SetSigningKey(value); } }
  public string ValidUntil { get { return (this.GetValidUntil()); } set { this.SetValidUntil(value); } }
};
}
