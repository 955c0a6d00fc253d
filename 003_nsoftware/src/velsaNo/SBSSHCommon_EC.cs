/*
 * Holds identity data for one key (owner, timestamp, comment, fingerprint bytes and a
 * use-fingerprint flag) behind plain accessor pairs. It also has a holder class with one static
 * Default slot that starts out null.
 */
namespace velsaNo
{
  internal sealed class SSHKeyIdentity
  {
    protected internal zz FOwner;
    protected internal long FTimestamp;
    protected internal string FComment;
    protected internal byte[] FFingerprint;
    protected internal bool FUseFingerprint;


    public void SetOwner(zz value) => FOwner = value;

    public long GetTimestamp() => FTimestamp;


    public void SetTimestamp(long value) => FTimestamp = value;


    public string GetComment() => FComment;


    public void SetComment(string value) => FComment = value;


    public byte[] GetFingerprint() => FFingerprint;


    /// <summary>
    /// The array reference is stored as given, so later changes the caller makes show through
    /// GetFingerprint.
    /// </summary>
    public void SetFingerprint(byte[] value) => FFingerprint = value;


    public bool GetUseFingerprint() => FUseFingerprint;


    public void SetUseFingerprint(bool value) => FUseFingerprint = value;
    
  }

  internal sealed class SSHCommonHolder
  {
    public SSHCommonHolder() : base()
    {
    }
    /// <summary>
    /// Every caller in the process shares this slot, and it stays null until something assigns it.
    /// </summary>
    public static zX Default = null;
  }

}
