/*
 * Moves payload data between files, streams and byte arrays, and translates between several
 * integer code sets. The FileStream helpers V, b, l and i and the memory helpers U and K underlie
 * P, which gathers input from at most one source, and l and o, which route output to a file, a
 * caller's stream or a returned array. PP/PV, Po/Ph, PN/PT and Pb/O map numeric codes onto the
 * private mcet and os constants and back. Pm, H and V wrap an exception in a thrown zi. All
 * methods are static and share no mutable state.
 */
using System;
using System.IO;
using SBStreams;

namespace sbx220w
{
  public class Qys
  {
    /// <summary>
    /// Private code set used by PP and PV. PP returns only these values, and PV falls back to 4 for
    /// anything outside them.
    /// </summary>
    private const int mcetDefault = 1;
    private const int mcetFile = 2;
    private const int mcetMemoryBuffer = 3;
    private const int mcetTextBuffer = 4;
    private const int mcetByteArray = 5;
    private const int mcetSBBuffer = 6;
    private const int mcetStream = 7;

    /// <summary>
    /// Private status set produced by Po and PN and read by Pq, Ph and PT. osEof has a message in
    /// Pq, but no error code maps to it.
    /// </summary>
    private const int osSuccess = 1;
    private const int osFileNotFound = 2;
    private const int osAccessDenied = 3;
    private const int osWriteProtect = 4;
    private const int osUnsupported = 5;
    private const int osInvalidParam = 6;
    private const int osEof = 7;

    /// <summary>
    /// All four file helpers let other openers read the file at the same time. V and i need an
    /// existing file, while b and l create the file or truncate an existing one.
    /// </summary>
    public static Stream V(string tupFileName)
    {
      return new FileStream(tupFileName, FileMode.Open, FileAccess.Read, FileShare.Read);
    }
    
    public static Stream b(string tupFileName)
    {
      return new FileStream(tupFileName, FileMode.Create, FileAccess.Write, FileShare.Read);
    }
    
    public static Stream l(string tupFileName)
    {
      return new FileStream(tupFileName, FileMode.Create, FileAccess.ReadWrite, FileShare.Read);
    }
    
    public static Stream i(string tupFileName)
    {
      return new FileStream(tupFileName, FileMode.Open, FileAccess.ReadWrite, FileShare.Read);
    }
    
    /// <summary>
    /// Copies the bytes into a new MemoryStream and rewinds it so the first read starts at offset
    /// 0; null gives an empty stream.
    /// </summary>
    public static Stream U(Byte[] tupData)
    {
      Stream 
        ret = new MemoryStream();
      if (tupData != null)
        ret.Write(tupData, 0, tupData.Length);
      ret.Position = 0;
      return ret;
    }
    
    public static Stream J(Byte[] tupData)
    {
      return Qys.U(tupData);
    }
    
    /// <summary>
    /// Needs a seekable stream, because it sets Position to 0 and sizes the buffer from Length. The
    /// whole stream is read whatever the caller's Position was.
    /// </summary>
    public static Byte[] K(Stream tupStream)
    {
      Byte[] 
        ret = null;
      if (tupStream == null)
        ret = zE.d();
      else
      {
        tupStream.Position = 0;
        ret = zE.g(ret, (int) tupStream.Length);
        tupStream.Read(ret, 0, ret != null ? ret.Length : 0);
      }  
      return ret;
    }
    
    public static Byte[] d(Stream tupStream)
    {
      return Qys.K(tupStream);
    }
    
    /// <summary>
    /// Opens the file read-only, reads it through K, and passes the stream to zE.J in finally, so
    /// that step runs even when reading fails.
    /// </summary>
    public static Byte[] PA(string tupFileName)
    {
      Stream 
        data = Qys.V(tupFileName);
      try
      {
        return Qys.K(data);
      }
      finally
      {
        object disposable = data;
        zE.J(ref disposable);
        data = (Stream)disposable;
      }
    }
    
    /// <summary>
    /// Takes input bytes from a file name, then a stream, then an array, in that order of priority,
    /// after checking that they are not combined.
    /// </summary>
    public static Byte[] P(Byte[] tupData, string tupFileName, Stream tupStream, string hintedDataType, bool tuThrowIfAllNull)
    {
      // When tuThrowIfAllNull is false, this check never calls zE.R, and control continues to the
      // checks below.
      if ((tuThrowIfAllNull) && (zE.l(tupFileName)) && (tupStream == null) &&
          ((tupData == null) || (tupData.Length == 0)))
       zE.R(1048578, "Neither data filename nor a data stream have been provided");
      
      // Rejects a file name (zE.l false) together with a stream or a non-empty array, and a stream
      // together with a non-empty array. A stream plus new byte[0] passes both tests and reaches
      // the stream branch.
      if (((!zE.l(tupFileName)) && ((tupStream != null) || 
          ((tupData != null) && (tupData.Length > 0)))) ||
          ((tupStream != null) && (tupData != null) && (tupData.Length > 0)))
        zE.R(1048578, "Either data filename or data stream should be specified, but not both");
       
      // Existence is checked before opening, so a missing file goes to zE.R with 28311554 before
      // any FileStream is created.
      if ((!zE.l(tupFileName)) && (!File.Exists(tupFileName)))
        zE.R(28311554, "Data file does not exist");

      if (!zE.l(tupFileName))
      {
        Stream 
          data = Qys.V(tupFileName);
        try
        {
          return Qys.K(data);
        }
        finally
        {
          object disposable = data;
          zE.J(ref disposable);
          data = (Stream)disposable;
        }
      }
      else if (tupStream != null)
        return Qys.K(tupStream);
      else
        return zE.GT(tupData);
    }

    /// <summary>
    /// Routes the contents of tupData to a file, to tupStream, or into the returned array. Only the
    /// last case returns data; the others return the zE.d() result.
    /// </summary>
    public static Byte[] l(Stream tupData, string tupFileName, Stream tupStream, string hintedDataType)
    {
      Byte[] ret = zE.d();

      if ((!zE.l(tupFileName)) && (tupStream != null))
        zE.R(1048578, "Either output filename or output stream should be specified, but not both");
      
      // dataLen is 0 for a null source, which skips every copy below.
      long dataLen;
      if (tupData != null)
        dataLen = SBStreams.__Global.StreamSize(tupData);
      else
        dataLen = 0;
      
      if (!zE.l(tupFileName))
      {
        // b truncates an existing file, so a null or empty source still leaves an empty file
        // behind.
        Stream 
          output = Qys.b(tupFileName);
        try
        {
          if (dataLen > 0)
          {
            SBStreams.__Global.CopyStream(tupData, output, 0, 
              dataLen, false);
          }
        }
        finally
        {
          // The output stream reaches zE.J in finally even if the copy fails.
          object disposable = output;
          zE.J(ref disposable);
          output = (Stream)disposable;
        }    
      } // if (!zE.l(tupFileName))
      else if (tupStream != null)
      {
        if (dataLen > 0)
        {
          SBStreams.__Global.CopyStream(tupData, tupStream, 0, 
            dataLen, true);
        }  
      }
      else
      {
        if (dataLen > 0)
        {
          // K rewinds tupData to 0, so the returned bytes cover the whole source regardless of its
          // position.
          ret = Qys.K(tupData);
        }  
      }
      
      return ret;
    }

    /// <summary>
    /// Byte-array counterpart of the stream router l. It writes to the file or to tupStream, and
    /// otherwise returns zE.GT(tupData) whatever its length.
    /// </summary>
    public static Byte[] o(Byte[] tupData, string tupFileName, Stream tupStream, string hintedDataType)
    {
      Byte[] ret = zE.d();

      if ((!zE.l(tupFileName)) && (tupStream != null))
        zE.R(1048578, "Either output filename or output stream should be specified, but not both");
       
      if (!zE.l(tupFileName))
      {
        Stream 
          output = Qys.b(tupFileName);
        try
        {
          if (tupData != null && tupData.Length > 0)
          {
            output.Write(tupData, 0, tupData != null ? tupData.Length : 0);
          }  
        }
        finally
        {
          object disposable = output;
          zE.J(ref disposable);
          output = (Stream)disposable;
        }
      } // if (!zE.l(tupFileName))
      else if (tupStream != null)
      {
        if (tupData != null && tupData.Length > 0)
        {
          tupStream.Write(tupData, 0, tupData != null ? tupData.Length : 0);
        }  
      }
      else
      {
        ret = zE.GT(tupData);
      }
      
      return ret;
    }
    
    /// <summary>
    /// Maps external codes onto mcet constants, and several inputs share one result. For example, 2
    /// and 10 both give mcetFile, 20 and 23 give mcetSBBuffer, and unlisted codes such as 8 give
    /// mcetByteArray.
    /// </summary>
    public static int PP(int code)
    {
      switch (code)
       {
         case 0: return mcetDefault;
         case 2: 
         case 10: return mcetFile;
         case 12: return mcetTextBuffer;
         case 3: return mcetMemoryBuffer;
         case 20:
         case 23: return mcetSBBuffer;
         case 1: return mcetStream;
       }
       return mcetByteArray;
    }
    
    /// <summary>
    /// Reverse of PP but not an exact inverse: PV(PP(10)) is 2 and PV(PP(20)) is 23, while
    /// PV(PP(8)) returns 8 through mcetByteArray.
    /// </summary>
    public static int PV(int code)
    {
      switch (code)
      {
        case mcetDefault: return 0;
        case mcetFile: return 2;
        case mcetMemoryBuffer: return 3;
        case mcetTextBuffer: return 12;
        case mcetByteArray: return 8;
        case mcetSBBuffer: return 23;
        case mcetStream: return 1;
        default: return 4;
       }
    }
    
    /// <summary>
    /// osSuccess and unknown statuses both give an empty message, so an empty result alone does not
    /// mean success.
    /// </summary>
    public static string Pq(int op_status)
    {
      switch (op_status)
      {
        case osSuccess: return "";
        case osFileNotFound: return "No such file";
        case osAccessDenied: return "Access denied";
        case osWriteProtect: return "Write protect";
        case osUnsupported: return "Unsupported";
        case osInvalidParam: return "Invalid parameter";
        case osEof: return "Eof";
        default: return "";
       }
    }
    
    /// <summary>
    /// Po and PN map identically: 0 to osSuccess, 103426 and 103427 both to osFileNotFound, and any
    /// unlisted code to osUnsupported.
    /// </summary>
    public static int Po(int err)
    {
      switch (err)
      {
        case 0: return osSuccess;
        case 103426:
        case 103427:
          return osFileNotFound;
        case 103429: return osAccessDenied;
        case 103443: return osWriteProtect;
        case 103511: return osInvalidParam;
      }
      return osUnsupported;
    }

    /// <summary>
    /// Ph and PT map identically. osFileNotFound always gives 103426, so 103427 does not survive a
    /// Po-then-Ph round trip, and osEof falls to 104448.
    /// </summary>
    public static int Ph(int op_status)
    {
      switch (op_status)
      {
        case osSuccess: return 0;
        case osFileNotFound: return 103426;
        case osAccessDenied: return 103429;
        case osWriteProtect: return 103443;
        case osUnsupported: return 103474;
        case osInvalidParam: return 103511;
        default: return 104448;
      }
    }
    
    public static int PN(int err)
    {
      switch (err)
      {
        case 0: return osSuccess;
        case 103426:
        case 103427:
          return osFileNotFound;
        case 103429: return osAccessDenied;
        case 103443: return osWriteProtect;
        case 103511: return osInvalidParam;
      }
      return osUnsupported;
    }

    public static int PT(int op_status)
    {
      switch (op_status)
      {
        case osSuccess: return 0;
        case osFileNotFound: return 103426;
        case osAccessDenied: return 103429;
        case osWriteProtect: return 103443;
        case osUnsupported: return 103474;
        case osInvalidParam: return 103511;
        default: return 104448;
      }
    }

    /// <summary>
    /// Treats 200 through 299 as success and every other value, including 300, as osInvalidParam.
    /// </summary>
    public static int Pb(int err)
    {
      if (err >= 200 && err < 300)
        return osSuccess;
      return osInvalidParam;
    }
    
    /// <summary>
    /// base_err is compared with osSuccess, while secondary_err is tested by range. So (1, 204)
    /// gives 204, (1, 500) gives 200, (2, 204) gives 400 and (2, 500) gives 500.
    /// </summary>
    public static int O(int base_err, int secondary_err)
    {
      if (base_err == osSuccess)
        if (Qys.Pb(secondary_err) == osSuccess)
          return secondary_err;
        else
          return 200;
      else if (Qys.Pb(secondary_err) == osSuccess)
        return 400;
      return secondary_err;
    }
    
    /// <summary>
    /// A null exception returns without throwing; otherwise a zi is always thrown with QsK.R(exc)
    /// and QsK.c(0, zE.f(), exc).
    /// </summary>
    public static void Pm(Exception exc)
    {
      if (exc == null)
        return;

      throw new zi(exc, QsK.R(exc), QsK.c(0, zE.f(), exc));
    }

    /// <summary>
    /// Always throws; additionalMsg goes to QsK.c with 0 as its first argument.
    /// </summary>
    public static void H(Exception exc, string additionalMsg)
    {
      throw new zi(exc, QsK.R(exc), QsK.c(0, additionalMsg, exc));
    }

    /// <summary>
    /// A zero errcode is replaced by QsK.R(exc) first, so zi and QsK.c receive the same value. This
    /// overload is unrelated to the file-opening V(string).
    /// </summary>
    public static void V(Exception exc, int errcode, string additionalMsg)
    {
      if (errcode == 0)
        errcode = QsK.R(exc);
      throw new zi(exc, errcode, QsK.c(errcode, additionalMsg, exc));
    }
    
    /// <summary>
    /// Appends the separator only if tuSource lacks a trailing one, then adds SBB and a
    /// 20-character random string. For /tmp with separator /, the result is /tmp/SBB followed by 20
    /// characters.
    /// </summary>
    public static string Ps(string tuSource)
    {
      string 
        tmp = new string(Qys.l(), 1),
        tuTarget = (SBStrUtils.__Global.StringEndsWith(tuSource, tmp) ? tuSource : tuSource + tmp) + 
          "SBB" + SBRandom.__Global.SBRndString(20);
      return tuTarget;
    }
    
    /// <summary>
    /// Parameterless overload that sits beside l(string) and the stream router l.
    /// </summary>
    public static char l()
    {
      return Path.DirectorySeparatorChar;
    }

}
}
