namespace SBPOP3Client
{
  using System;

  /// <summary>
  ///   Contains information about a message identifier.
  /// </summary>
  public struct TSBPOP3MessageID : IDisposable
  {
    /// <summary>
    ///   The index of the message.
    /// </summary>
    public int Index;
    /// <summary>
    ///   The unique identifier of the message.
    /// </summary>
    public string ID;
    
    /// <summary>
    /// Only ID is released; Index keeps its value. Because this is a struct, disposing a copy
    /// leaves the original's ID untouched.
    /// </summary>
    public void Dispose()
    {
      SBUtils.__Global.ReleaseString(ref ID);
    }

  }

}
