using System;
namespace nsoftware.async.IPWorks {
  #pragma warning disable CS1591

  /// <summary>Used to raise exceptions from the control.</summary>
  #if !MONOTOUCH && !__ANDROID__
  [System.Serializable]
  #endif
  public class IPWorksHtmlmailerException : IPWorksException {
    public IPWorksHtmlmailerException() : base() {}

    public IPWorksHtmlmailerException(string msg) : base(msg) {}

    public IPWorksHtmlmailerException(string msg, Exception e) : base (msg, e) {}

    #if !MONOTOUCH && !__ANDROID__
    protected IPWorksHtmlmailerException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) {}

    [System.Security.SecurityCritical]
    public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) {
      base.GetObjectData(info, context);
    }
    #endif

    internal IPWorksHtmlmailerException(norviNor.CoreException e) : base(e)
    {
	}
  }
  #pragma warning restore CS1591
}
