using System;

namespace App.Transfers
{
  /// <summary>
  /// Error raised by the transfer engines: a numeric code (the HTTP status for server errors) and
  /// a description.
  /// </summary>
  public class LibraryException : Exception
  {
    private int code;

    public LibraryException(int code, String message) : base(message)
    {
      this.code = code;
    }

    public int G()
    {
      return code;
    }
  }
}
