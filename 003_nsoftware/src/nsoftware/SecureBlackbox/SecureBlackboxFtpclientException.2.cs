using System;
using System.Runtime.Serialization;

namespace nsoftware.SecureBlackbox
{
  /// <summary>
  /// The exception that is thrown when a SecureBlackbox exception occurs.
  /// </summary>
  [Serializable]
  public class SecureBlackboxFtpclientException : SecureBlackboxException
  {

    /// <summary>
    /// Constructors forward directly to the base exception.
    /// </summary>
    public SecureBlackboxFtpclientException() { }

    /// <summary>
    /// Initializes a new instance of the <see cref="SecureBlackboxFtpclientException">SecureBlackboxException</see> class with a specified error
    /// message.
    /// </summary>
    /// <param name="msg">A message that describes the error.</param>
    public SecureBlackboxFtpclientException(String msg) : base(msg) { }
    public SecureBlackboxFtpclientException(String msg, Exception e) : base(msg, e) { }
    /// <summary>
    /// Needed so the exception can be deserialized, for example across application domains.
    /// </summary>
    protected SecureBlackboxFtpclientException(SerializationInfo info, StreamingContext context) : base(info, context) { }

    /// <summary>
    /// Adds no state of its own; overriding it keeps the security attribute on the serialization
    /// path.
    /// </summary>
    [System.Security.SecurityCritical]
    public override void GetObjectData(SerializationInfo info, StreamingContext context)
    {
      base.GetObjectData(info, context);
    }
    /// <summary>
    /// Wraps an internal library error in the public exception type.
    /// </summary>
    internal SecureBlackboxFtpclientException(sbx220exc e) : base(e) { }

  }
}
