/*
 * Abstract base for mail objects. Clone is a shallow MemberwiseClone, equality and hashing use the
 * base behavior, and GetDisplayName and CopyFrom do nothing unless overridden.
 */
namespace KerberosClient
{
  internal abstract class MailEntity : EnvironmentInfo, System.ICloneable
  {
    protected MailEntity()
    {
    }

    public virtual object Clone()
    {
      return this.MemberwiseClone();
    }

    public override bool Equals2(object obj)
    {
      return base.Equals(obj);
    }

    public override int GetHashCode()
    {
      return base.GetHashCode();
    }

    public virtual string GetDisplayName()
    {
      return null;
    }

    public virtual void CopyFrom(MailEntity obj)
    {
    }
  }
}
