/*
 * Exception type that carries an integer error code next to its message. The static helpers turn
 * any exception into a message or a code: MailException keeps its own code, SocketException maps
 * to a socket error number, and anything else becomes SystemError. Constructors that take only an
 * inner exception derive both the code and the text from it.
 */
using System;
using System.Net.Sockets;
namespace TlsHandshake {
  internal class MailException : Exception
  {
    public const int NotSet = -1;
    public const int NoError = 0;
    public const int ProtocolError = 699;
    public const int SystemError = 700;
    private int errorCode;
    public static String GetMessage(Exception error)
    {
      // A type initializer failure carries the useful detail in its inner exception, so both
      // messages are joined with CRLF.
      if (error is TypeInitializationException)
        return error.Message + "\r\n" + error.InnerException.Message;
      return error.Message;
    }

    /// <summary>
    /// With trim set, strips spaces, tabs, CR and LF from both ends. A message made only of these
    /// becomes "".
    /// </summary>
    public static String GetTrimmedMessage(Exception error, bool trim)
    {
      String message = GetMessage(error);
      if (message != null && trim)
      {
        int first;
        int last;
        for (first = 0, last = message.Length - 1; first <= last &&
          (message[first] == ' ' || message[first] == '\t' || message[first] == '\r' || message[first] == '\n');
          first++)
          ;
        while (first <= last &&
          (message[last] == ' ' || message[last] == '\t' || message[last] == '\r' || message[last] == '\n'))
          last--;
        if (first > last)
          message = "";
        else
          message = StringUtil.SubstringRange(message, first, (last + 1));
      }
      return message;
    }
    public static String GetMessageOrDefault(Exception error, String defaultMessage)
    {
      String message = GetMessage(error);
      if (message != null && message.Length != 0)
        return message;
      else
        return defaultMessage;
    }
    public static int ErrorCodeOf(Exception error)
    {
      return ResolveErrorCode(error);
    }
    private static int ResolveErrorCode(Exception error)
    {
      if (error is MailException)
        return ((MailException) error).GetErrorCode();
      else if (error is SocketException)
      {
        // Chooses between the SocketError enum value and the native ErrorCode, as LicenseChecker
        // decides.
        if (!LicenseChecker.UseNativeSocketErrors())
          return (int) ((SocketException)error).SocketErrorCode;
        else
          return ((SocketException)error).ErrorCode;
      }      
      else
        return SystemError;
    }
    private static String DescribeError(Exception error)
    {
      if (error is MailException)
        return ((MailException)error).GetErrorMessage();
      else
        return "System error: " + GetMessage(error);
    }

    public MailException(Exception inner, int code, String message) : base( message, inner)
    {
      errorCode = code;
    }
    public MailException(int code, String message) : this(null, code, message)
    {
    }

    /// <summary>
    /// A message-only exception gets code 0, which is NoError.
    /// </summary>
    public MailException(String message) : this(0, message)
    {
    }

    public MailException(Exception inner, String message) : this(inner, ResolveErrorCode(inner), message)
    {
    }

    /// <summary>
    /// For a non-MailException inner exception, the message is prefixed with "System error: " and
    /// the code is resolved by the chained constructor.
    /// </summary>
    public MailException(Exception inner) : this(inner, DescribeError(inner))
    {
    }

    public virtual int GetErrorCode()
    {
      return errorCode;
    }

    public virtual String GetErrorMessage()
    {
      return Message;
    }
  }
}
