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

    public LibraryException(Exception cause, int code, String message) : base(message, cause)
    {
      this.code = code;
    }

    public int GetCode()
    {
      return code;
    }

    public String GetMessage()
    {
      return Message;
    }

    /// <summary>The message of a caught exception, for the text of a new error.</summary>
    public static String MessageOf(Exception e)
    {
      return e.Message;
    }
  }
}
