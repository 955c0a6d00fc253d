/*
 * Defines the exception type for the web server component as a thin subclass of
 * SecureBlackboxException. Each of its constructors passes its arguments straight to the matching
 * base constructor.
 */
namespace nsoftware.SecureBlackbox {
  using System;
  using System.Runtime.Serialization;
  
  [Serializable]
  public class SecureBlackboxDcauthwebserverException : SecureBlackboxException {

    public SecureBlackboxDcauthwebserverException() {}

    public SecureBlackboxDcauthwebserverException(string msg) :
      base(msg)
      {}
    public SecureBlackboxDcauthwebserverException(string msg, Exception e) :
      base(msg, e)
      {}

    /// <summary>
    /// Lets serialization rebuild the exception from a SerializationInfo, as the Serializable
    /// attribute requires.
    /// </summary>
    protected SecureBlackboxDcauthwebserverException(SerializationInfo info, StreamingContext context) : base(info, context){}
    
    [System.Security.SecurityCritical]
    public override void GetObjectData(SerializationInfo info, StreamingContext context){
      base.GetObjectData(info, context);
    }

		/// <summary>
		/// Wraps a core exception so that it surfaces as this component's type. Only code in the
		/// same assembly can call it.
		/// </summary>
		internal SecureBlackboxDcauthwebserverException(SecureBlackboxCoreException e) :
      base(e)
      {}

  } // SecureBlackboxDcauthwebserverException

}
