/*
 * Base for objects that hold a HandshakeBase from which they draw a cancellation token; without
 * one, they hand out a default token, which never cancels. Clone makes a shallow copy that shares
 * the same HandshakeBase.
 */
using System;
using System.Threading;
namespace TlsHandshake {
  internal abstract class CancellableBase : EnvironmentInfo, ICloneable
  {
    internal HandshakeBase cancellation;
    public void SetCancellation(HandshakeBase source)
    {
      cancellation = source;
    }

    public CancellationToken GetCancellationToken()
    {
      // The field is read once into a local, so the null check and the call act on the same object
      // even if SetCancellation runs in between.
      HandshakeBase source = cancellation;
      if (source == null)
        return new CancellationToken();
      return source.GetCancellationToken();
    }
    public virtual object Clone()
    {
      return MemberwiseClone();
    }
    public virtual bool Equals9(object other)
    {
      return base.Equals(other);
    }
    public override int GetHashCode()
    {
      return base.GetHashCode();
    }
    public virtual string GetName()
    {
      return null;
    }
    public virtual void CopyFrom(CancellableBase other)
    {
    }
  }
}
