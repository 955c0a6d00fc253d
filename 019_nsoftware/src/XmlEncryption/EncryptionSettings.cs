/*
 * Supplies default encryption settings: every setter stores nothing, KeyName and KeyInfoName
 * return empty strings, IsKeyInfoRequired returns false, and Algorithm returns "3DES" when
 * Argon2Engine.nx() is true and "AES256" otherwise.
 */
namespace XmlEncryption {
  internal class EncryptionSettings : XmlTransformer, Zo {
    public EncryptionSettings(object i, object z): base(i, z) {
    }
    
    public virtual void FireEncryptedDataInfo(string name, int index, string info) {
    }
    
    public virtual void SetKeyName(string keyName) {
    }
    
    public virtual string Algorithm() {
      return (Argon2Engine.nx() ? "3DES" : "AES256");
    }
    
    public virtual void SetRequireKeyInfo(bool required) {
    }
    
    public virtual bool IsKeyInfoRequired() {
      return false;
    }
    
    public virtual void SetAlgorithm(string algorithm) {
    }
    
    public virtual string KeyName() {
      return "";
    }
    
    public virtual void SetKeyInfoName(string keyInfoName) {
    }
    
    public virtual string KeyInfoName() {
      return "";
    }
  }
}
