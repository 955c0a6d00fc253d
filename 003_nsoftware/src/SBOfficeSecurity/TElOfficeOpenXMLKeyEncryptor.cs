/*
 * Abstract base that subclasses complete by supplying key encryption, key decryption, and
 * conversion to and from an XML key-encryptor object. It holds an optional handler reference and
 * two user-info flags that start false.
 */
using SBOfficeXMLCore;

namespace SBOfficeSecurity
{
  public abstract class TElOfficeOpenXMLKeyEncryptor : SBBaseClasses.TSBDisposableBase
  {
    protected internal TElOfficeOpenXMLAgileEncryptionHandler FHandler;
    protected internal bool FUserInfoValid;

    protected internal bool FUserInfoChecked;

    protected internal abstract void EncryptEncryptionKey(byte[] Key);

    protected internal abstract byte[] DecryptEncryptionKey();

    protected internal abstract TElOfficeXMLKeyEncryptor CreateXMLKeyEncryptor();

    protected internal abstract void LoadFromXMLKeyEncryptor(TElOfficeXMLKeyEncryptor KeyEncryptor);

    public TElOfficeOpenXMLKeyEncryptor()
    : this(null)
    {
    }

    public TElOfficeOpenXMLKeyEncryptor(TElOfficeOpenXMLAgileEncryptionHandler Handler)
    {
      this.FHandler = Handler;
      this.FUserInfoValid = false;
      this.FUserInfoChecked = false;
    }

    public override void Destroy()
    {
      // Clears only the handler reference, without disposing the handler, before base teardown.
      this.FHandler = null;
      base.Destroy();
    }
  }
}
