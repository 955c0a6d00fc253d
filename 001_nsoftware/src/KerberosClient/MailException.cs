using System;

namespace KerberosClient
{
  /// <summary>
  /// Holds a numeric code next to the message. The constants below mark the ranges.
  /// </summary>
  internal class MailException : Exception
  {
    // Positive values should be used to represent SocketException errors.  Note that 
    // these values may conflict with IPWorks error values, but since these are system-level
    // errors, we are not using any of our special values for these.

    // We define the constants below for consistency.

    public const int ErrorUnknown = -1;		// an unknown system error occurred.
    public const int ErrorNone = 0;		// no error
    public const int ErrorGeneric = 699;		// First internal error value.
    public const int ErrorSystem = 700;	// error not related to socket interface


    public static string GetMessage(Exception ex)
    {
      // A type initializer failure carries its real cause in the inner exception, so both messages
      // are joined.
      if(ex is TypeInitializationException) return ex.Message + "\r\n" + ex.InnerException.Message;
      return ex.Message;
    }

    public static string GetTrimmedMessage(Exception ex, bool trim)
    {
      string msg = GetMessage(ex);
      if(msg!=null && trim)
      {
        // This trims only space, tab, CR and LF, not other whitespace. An all-blank message
        // becomes empty.
        int s=0, f=msg.Length-1;
        for(; s<=f; s++)
          if(msg[s]!=' ' && msg[s]!='\t' && msg[s]!='\r' && msg[s]!='\n')
            break;
        for(; f>=0; f--)
          if(msg[f]!=' ' && msg[f]!='\t' && msg[f]!='\r' && msg[f]!='\n')
            break;
        if(s>f) msg = "";
        else msg = TextUtil._2QC(msg, s, f+1);
      }
      return msg;
    }

    public static string GetMessageOrDefault(Exception e, string defaultMessage)
    {
      string msg = GetMessage(e);
      if(msg!=null && msg.Length>0) return msg;
      return defaultMessage;
    }

    public static int GetErrorCode(Exception ex)
    {
      return ResolveErrorCode(ex);
    }

    private static int ResolveErrorCode(Exception e)
    {
      if(e is MailException)
      {
        return ((MailException)e).ErrorCode();
      }

      if(e is System.Net.Sockets.SocketException)
      {
        // This helper selects the raw ErrorCode or the SocketErrorCode enum value, depending on
        // the platform.
        if(PlatformInfo._7Be())
          return ((System.Net.Sockets.SocketException)e).ErrorCode;
        else
          return (int)((System.Net.Sockets.SocketException)e).SocketErrorCode;
      }

      // Non-socket exceptions all map to ErrorSystem.
      return ErrorSystem;	// return unknown error for now
    }

    private static string ResolveMessage(Exception e)
    {
      if(e is MailException)
      {
        return ((MailException)e).DescriptiveMessage();
      }
      return "System error: " + GetMessage(e);
    }

    private int errorCode = ErrorNone;

    public MailException(Exception ex, int ec, string msg) : base(msg, ex)
    {
      this.errorCode = ec;
    }

    public MailException(int ec, string msg) : this(null, ec, msg)
    {
    }

    public MailException(string msg) : this(0, msg)
    {
    }

    public MailException(Exception ex, string msg) : this(ex, ResolveErrorCode(ex), msg)
    {
    }

    /// <summary>
    /// This keeps the inner exception's code and message, so wrapping a MailException preserves its
    /// code.
    /// </summary>
    public MailException(Exception ex) : this(ex, ResolveMessage(ex))
    {
    }

    public virtual int ErrorCode()
    {
      return errorCode;
    }

    public virtual string DescriptiveMessage()
    {
      return this.Message;
    }
  }
}
