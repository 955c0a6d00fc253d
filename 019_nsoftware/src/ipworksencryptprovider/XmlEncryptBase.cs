/*
 * Virtual hooks for encryption settings and for FireEncryptedDataInfo, all of which do nothing
 * here. The getters return "3DES", false and empty strings until a subclass overrides them.
 * XmlDecryptor reports algorithm, key name and element info through these hooks.
 */
namespace ipworksencryptprovider {
  internal class XmlEncryptBase : QHU, QvD
  {
    public XmlEncryptBase(object sender, object p) : base(sender, p)
    {
    }

    public virtual void FireEncryptedDataInfo(string EncryptedSignatureId, int DataSize, string MimeType)
    {
    }

    public virtual void set_Algorithm(string value)
    {
    }

    public virtual string get_Algorithm()
    {
      return "3DES";
    }

    public virtual void set_CompressEncryptedData(bool value)
    {
    }

    public virtual bool get_CompressEncryptedData()
    {
      return false;
    }

    public virtual void set_KeyName(string value)
    {
    }

    public virtual string get_KeyName()
    {
      return "";
    }

    public virtual void set_KeyPassword(string value)
    {
    }

    public virtual string get_KeyPassword()
    {
      return "";
    }
  }
}
