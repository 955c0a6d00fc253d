using System.Drawing.Design;
using System.Security.Cryptography;
using System.Security.Permissions;
using System.Runtime.ConstrainedExecution;

namespace sbx220x
{
#region Protocol records

  #region Event handler interfaces

  /// <summary>
  /// Callback contract for a client-side secure connection. Array parameters such as bool[] and
  /// string[] are reference types, so a handler can write values into them and the caller can read
  /// those values back.
  /// </summary>
  public interface mtQ
  {
    /// <summary>
    ///  Information about errors during data delivery.
    /// </summary>
    void FireError(int p0, string p1);
    /// <summary>
    ///  Notifies the component of the need to sign.
    /// </summary>
    void FireExternalSign(string p0, string p1, string p2, string p3, string[] p4);
    /// <summary>
    ///  Fires when the server's certificate needs to be validated.
    /// </summary>
    void FireTLSCertValidate(string p0, string p1, bool[] p2);
    /// <summary>
    ///  Tells the component whether a certificate is needed for the TLS handshake to proceed.
    /// </summary>
    void FireTLSCertNeeded(string p0, string p1);
    /// <summary>
    ///  Fires when a PSK key is needed for a TLS session.
    /// </summary>
    void FireTLSPSK(string p0, string p1);
    /// <summary>
    ///  Fires when a TLS handshake with the server is complete.
    /// </summary>
    void FireTLSHandshake(string p0, bool[] p1);
    /// <summary>
    ///  Fires when a secure connection has been successfully established.
    /// </summary>
    void FireTLSEstablished(string p0, string p1, string p2, byte[] p3, bool[] p4);
    /// <summary>
    ///  Fires when the TLS connection is gracefully closed by the server.
    /// </summary>
    void FireTLSShutdown(string p0);
    /// <summary>
    ///  Information messages from the component.
    /// </summary>
    void FireNotification(string p0, string p1);

  }

  /// <summary>
  /// Same TLS callback set as mtQ but without FireTLSPSK. A class implementing this contract never
  /// gets a PSK callback.
  /// </summary>
  public interface muK
  {
    /// <summary>
    ///  All errors will trigger this event; in the case of a socket-level error the connection will be closed.
    /// </summary>
    void FireError(int p0, string p1);
    /// <summary>
    ///  Notifies the component of the need to sign.
    /// </summary>
    void FireExternalSign(string p0, string p1, string p2, string p3, string[] p4);
    /// <summary>
    ///  Information messages from the component.
    /// </summary>
    void FireNotification(string p0, string p1);
    /// <summary>
    ///  Fires when the server's certificate needs to be validated.
    /// </summary>
    void FireTLSCertValidate(string p0, string p1, bool[] p2);
    /// <summary>
    ///  Tells the component whether a certificate is needed for the TLS handshake to proceed.
    /// </summary>
    void FireTLSCertNeeded(string p0, string p1);
    /// <summary>
    ///  Fires when a TLS handshake with the server is complete.
    /// </summary>
    void FireTLSHandshake(string p0, bool[] p1);
    /// <summary>
    ///  Fires when a secure connection has been successfully established.
    /// </summary>
    void FireTLSEstablished(string p0, string p1, string p2, byte[] p3, bool[] p4);
    /// <summary>
    ///  Fires when the TLS connection is gracefully closed by the server.
    /// </summary>
    void FireTLSShutdown(string p0);

  }

  /// <summary>
  /// Chain validation callbacks. The int[], string[] and bool[] parameters can carry the handler's
  /// answers back to the caller, as in the other contracts.
  /// </summary>
  public interface mvX
  {
    /// <summary>
    ///  Information about errors during data delivery.
    /// </summary>
    void FireError(int p0, string p1);
    /// <summary>
    ///  Fires when the validation process has started.
    /// </summary>
    void FireStart(int p0, int p1, bool p2, bool[] p3);
    /// <summary>
    ///  Notifies the component of the need to sign.
    /// </summary>
    void FireExternalSign(string p0, string p1, string p2, string p3, string[] p4);
    /// <summary>
    ///  Information messages from the component.
    /// </summary>
    void FireNotification(string p0, string p1);
    /// <summary>
    ///  Fires when a new certificate is needed to continue validating a chain.
    /// </summary>
    void FireChainElementNeeded(int p0, string p1, string p2);
    /// <summary>
    ///  Instructs to download a certificate from HTTPURL.
    /// </summary>
    void FireChainElementDownload(int p0, string p1, string p2, string p3, int[] p4);
    /// <summary>
    ///  Fires periodically during the chain validation process.
    /// </summary>
    void FireChainValidationProgress(string p0, string p1, string p2, int[] p3);
    /// <summary>
    ///  Notifies the component an Authority TSA needs to proceed.
    /// </summary>
    void FireTimestampRequest(string p0, string p1, string[] p2, bool[] p3);
    /// <summary>
    ///  Fires when the server's certificate needs to be validated.
    /// </summary>
    void FireTLSCertValidate(string p0, string p1, bool[] p2);
    /// <summary>
    ///  Fires when a TLS handshake with the server is complete.
    /// </summary>
    void FireTLSHandshake(string p0, bool[] p1);
    /// <summary>
    ///  Fires when a secure connection has been successfully established.
    /// </summary>
    void FireTLSEstablished(string p0, string p1, string p2, byte[] p3, bool[] p4);
    /// <summary>
    ///  Fires when the TLS connection is gracefully closed by the server.
    /// </summary>
    void FireTLSShutdown(string p0);
    /// <summary>
    ///  Tells the component whether a certificate is needed for the TLS handshake to proceed.
    /// </summary>
    void FireTLSCertNeeded(string p0, string p1);

  }

  public interface mrP : mrC
  {
    /// <summary>
    ///  Notifies the component of the need to sign.
    /// </summary>
    void FireExternalSign(string p0, string p1, string p2, string p3, string[] p4);
    /// <summary>
    ///  Allows inspecting the textual contents of the document being signed.
    /// </summary>
    void FireFormatText(string[] p0, int p1, int p2, string p3);
    /// <summary>
    ///  Allows inspecting the XML elements of the document being signed.
    /// </summary>
    void FireFormatElement(string[] p0, string[] p1, int p2, string p3, bool p4);
    /// <summary>
    ///  Notifies the component an Authority TSA needs to proceed.
    /// </summary>
    void FireTimestampRequest(string p0, string p1, string[] p2, bool[] p3);

  }

  /// <summary>
  /// Only error and notification callbacks. Implementers of this contract get no TLS or signing
  /// events.
  /// </summary>
  public interface muQ
  {
    /// <summary>
    ///  All errors will trigger this event; in the case of a socket-level error the connection will be closed.
    /// </summary>
    void FireError(int p0, string p1);
    /// <summary>
    ///  Information messages from the component.
    /// </summary>
    void FireNotification(string p0, string p1);

  }

  /// <summary>
  /// Members come in pairs that share a type: each int, string, bool or byte[] reader is followed
  /// by a one-argument method of the same type. Keep each pair together when changing the type of
  /// one member.
  /// </summary>
  public interface mvL
  {
    int It();
    void Eq(int p0);
    int IG();
    void EA(int p0);
    int Is();
    void Ej(int p0);
    int Ib();
    void EV(int p0);
    string If();
    void Ex(string p0);
    string Ic();
    void Et(string p0);
    string IP();
    void EG(string p0);
    bool Il();
    void Es(bool p0);
    byte[] IU();
    void Eb(byte[] p0);

  }

  /// <summary>
  /// Command-based client callbacks. FireProgress takes two long values and a bool[] the handler
  /// can write to.
  /// </summary>
  public interface myH
  {
    /// <summary>
    ///  This event is fired prior to authentication start.
    /// </summary>
    void FireBeforeAuth();
    /// <summary>
    ///  Information about command being sent to the remote side.
    /// </summary>
    void FireCommand(string p0);
    /// <summary>
    ///  Represents reply to the command.
    /// </summary>
    void FireCommandReply(string p0, string p1);
    /// <summary>
    ///  This event carries textual data from multiline server reply.
    /// </summary>
    void FireCommandReplyData(string p0, string p1);
    /// <summary>
    ///  Information about errors.
    /// </summary>
    void FireError(int p0, string p1);
    /// <summary>
    ///  Properties of the remote equipment and condition of the data transfer.
    /// </summary>
    void FireProgress(long p0, long p1, bool[] p2);
    /// <summary>
    ///  Notifies the component of the need to sign.
    /// </summary>
    void FireExternalSign(string p0, string p1, string p2, string p3, string[] p4);
    /// <summary>
    ///  Fires when the server's certificate needs to be validated.
    /// </summary>
    void FireTLSCertValidate(string p0, string p1, bool[] p2);
    /// <summary>
    ///  Tells the component whether a certificate is needed for the TLS handshake to proceed.
    /// </summary>
    void FireTLSCertNeeded(string p0, string p1);
    /// <summary>
    ///  Fires when a PSK key is needed for a TLS session.
    /// </summary>
    void FireTLSPSK(string p0, string p1);
    /// <summary>
    ///  Fires when a TLS handshake with the server is complete.
    /// </summary>
    void FireTLSHandshake(string p0, bool[] p1);
    /// <summary>
    ///  Fires when a secure connection has been successfully established.
    /// </summary>
    void FireTLSEstablished(string p0, string p1, string p2, byte[] p3, bool[] p4);
    /// <summary>
    ///  Fires when the TLS connection is gracefully closed by the server.
    /// </summary>
    void FireTLSShutdown(string p0);
    /// <summary>
    ///  Information messages from the component.
    /// </summary>
    void FireNotification(string p0, string p1);

  }

  /// <summary>
  /// Server-side callbacks. Every per-connection event takes a long as its first argument;
  /// FireAccept and FireNotification do not, so they cannot be tied to a connection through that
  /// value.
  /// </summary>
  public interface myC
  {
    /// <summary>
    ///  Signals authentication attempt with the client.
    /// </summary>
    void FireAuthAttempt(long p0, string p1, string p2, string p3, string p4, string p5, bool[] p6);
    /// <summary>
    ///  Notifies about incoming connection.
    /// </summary>
    void FireAccept(string p0, int p1, bool[] p2);
    /// <summary>
    ///  Information about errors during data delivery.
    /// </summary>
    void FireError(long p0, int p1, string p2);
    /// <summary>
    ///  Notifies about a new connection.
    /// </summary>
    void FireConnect(long p0, string p1, int p2);
    /// <summary>
    ///  Notifies about a closed connection.
    /// </summary>
    void FireDisconnect(long p0);
    /// <summary>
    ///  Signals successful completion of TLS handshake.
    /// </summary>
    void FireTLSEstablished(long p0);
    /// <summary>
    ///  Fires when a PSK key is needed for a TLS session.
    /// </summary>
    void FireTLSPSK(long p0, string p1, string[] p2, string[] p3);
    /// <summary>
    ///  Fires when a TLS connection is gracefully shut down by the client.
    /// </summary>
    void FireTLSShutdown(long p0);
    /// <summary>
    ///  Fires when a client certificate needs to be validated.
    /// </summary>
    void FireTLSCertValidate(long p0, bool[] p1);
    /// <summary>
    ///  Fires when an OCSP Status Request is received.
    /// </summary>
    void FireStatusRequest(long p0, string p1, byte[] p2, byte[] p3, byte[] p4, int[] p5, int[] p6, string[] p7, string[] p8, string[] p9);
    /// <summary>
    ///  Notifies the component of the need to sign.
    /// </summary>
    void FireExternalSign(long p0, string p1, string p2, string p3, string p4, string[] p5);
    /// <summary>
    ///  Information messages from the component.
    /// </summary>
    void FireNotification(string p0, string p1);

  }

  /// <summary>
  /// Like myC, but it carries FireTimestampRequest and FireTLSHandshake instead of
  /// FireStatusRequest. A handler written for one of these contracts does not satisfy the other.
  /// </summary>
  public interface myL
  {
    /// <summary>
    ///  Signals authentication attempt with the client.
    /// </summary>
    void FireAuthAttempt(long p0, string p1, string p2, string p3, string p4, string p5, bool[] p6);
    /// <summary>
    ///  Notifies about incoming connection.
    /// </summary>
    void FireAccept(string p0, int p1, bool[] p2);
    /// <summary>
    ///  Information about errors during data delivery.
    /// </summary>
    void FireError(long p0, int p1, string p2);
    /// <summary>
    ///  Notifies about a new connection.
    /// </summary>
    void FireConnect(long p0, string p1, int p2);
    /// <summary>
    ///  Notifies about a closed connection.
    /// </summary>
    void FireDisconnect(long p0);
    /// <summary>
    ///  Signals successful completion of TLS handshake.
    /// </summary>
    void FireTLSEstablished(long p0);
    /// <summary>
    ///  Fires when a PSK key is needed for a TLS session.
    /// </summary>
    void FireTLSPSK(long p0, string p1, string[] p2, string[] p3);
    /// <summary>
    ///  Fires when a TLS connection is gracefully shut down by the client.
    /// </summary>
    void FireTLSShutdown(long p0);
    /// <summary>
    ///  Fires when a client certificate needs to be validated.
    /// </summary>
    void FireTLSCertValidate(long p0, bool[] p1);
    /// <summary>
    ///  Notifies the component an Authority TSA needs to proceed.
    /// </summary>
    void FireTimestampRequest(long p0, string p1, byte[] p2, string[] p3, bool[] p4);
    /// <summary>
    ///  Notifies the component of the need to sign.
    /// </summary>
    void FireExternalSign(long p0, string p1, string p2, string p3, string p4, string[] p5);
    /// <summary>
    ///  Fires when a TLS handshake with the server is complete.
    /// </summary>
    void FireTLSHandshake(long p0, string p1, bool[] p2);
    /// <summary>
    ///  Information messages from the component.
    /// </summary>
    void FireNotification(string p0, string p1);

  }

  public interface muE
  {
    /// <summary>
    ///  All errors will trigger this event; in the case of a socket-level error the connection will be closed.
    /// </summary>
    void FireError(int p0, string p1);
    /// <summary>
    ///  Information messages from the component.
    /// </summary>
    void FireNotification(string p0, string p1);

  }

  /// <summary>
  /// FireSignatureValidated tags its int result with an attribute, so that value is meant to be
  /// read through that attribute's mapping, not as a plain count.
  /// </summary>
  public interface mrF
  {
    /// <summary>
    ///  Information about errors during data delivery.
    /// </summary>
    void FireError(int p0, string p1);
    /// <summary>
    ///  Information messages from the component.
    /// </summary>
    void FireNotification(string p0, string p1);
    /// <summary>
    ///  Fires when a signature is found in the document.
    /// </summary>
    void FireSignatureFound(string p0, byte[] p1, byte[] p2, bool p3, bool[] p4, bool[] p5);
    /// <summary>
    ///  Reports the outcome of a signature validation.
    /// </summary>
    void FireSignatureValidated(string p0, byte[] p1, byte[] p2, [EX("XMLSignatureValidity")] int p3);

  }

  public interface mrL
  {
    /// <summary>
    ///  Information about errors during data delivery.
    /// </summary>
    void FireError(int p0, string p1);
    /// <summary>
    ///  Notifies the component of the need to sign.
    /// </summary>
    void FireExternalSign(string p0, string p1, string p2, string p3, string[] p4);
    /// <summary>
    ///  Asks the application to resolve a reference.
    /// </summary>
    void FireResolveReference(int p0, string p1);
    /// <summary>
    ///  Allows inspecting the textual contents of the document being signed.
    /// </summary>
    void FireFormatText(string[] p0, int p1, int p2, string p3);
    /// <summary>
    ///  Allows inspecting the XML elements of the document being signed.
    /// </summary>
    void FireFormatElement(string[] p0, string[] p1, int p2, string p3, bool p4);
    /// <summary>
    ///  Information messages from the component.
    /// </summary>
    void FireNotification(string p0, string p1);

  }

  public interface mrS
  {
    /// <summary>
    ///  Information about errors during data delivery.
    /// </summary>
    void FireError(int p0, string p1);
    /// <summary>
    ///  Information messages from the component.
    /// </summary>
    void FireNotification(string p0, string p1);

  }

  #endregion //Event handler interfaces

  #region Event arg classes

  /// <summary>
  /// All three values are passed by ref, so a handler's changes to the totals or the status text
  /// are seen by the caller.
  /// </summary>
  public delegate void mvB(object sender, ref long bytesTotal, ref long bytesDone, ref string status);
  public delegate long mvH(object sender);
  public delegate byte[] mvQ(byte[] buffer);

  #endregion

#endregion




  #region OtherClasses (internal)
  internal sealed class Qt : Qv
  {
    public bool T()
    {
      return this.v;
    }
  }

  internal sealed class oi : on
  {
    /// <summary>
    /// Parses an expression that is either absolute or relative. Returns null when the expression
    /// is empty after normalisation.
    /// </summary>
    public static on C(string xPath, SBXMLPath.TElXPath parent)
    {
      // Normalises the text before the emptiness check, so input that normalises to nothing
      // returns null rather than reaching the index below.
      xPath = on.m(on.v(xPath));
      on res = null;
      // This check must stay before xPath[0]; an empty string would make that index throw.
      if (SBXMLPath.__Global.L(xPath) == 0)
        return res;
      // A leading '/' picks the oy parser; anything else goes to oW. Both receive the normalised
      // text and the same parent.
      if (xPath[0] == '/')
        res = oy.T(xPath, parent);
      else
        res = oW.U(xPath, parent);
      return res;
    }
  }
  internal sealed class oC : on
  {
    /// <summary>
    /// Tries several parsers in a fixed order and returns the first non-null result. The result is
    /// null when the input is empty or when every attempt fails.
    /// </summary>
    public static on P(string xPath, SBXMLPath.TElXPath parent)
    {
      on idx = null;
      // This length check runs on the text as given, before normalisation.
      if (SBXMLPath.__Global.L(xPath) == 0)
        return idx;
      // The normalisation calls here run in the reverse order from oi.C, so the two methods can
      // see different text for the same input.
      xPath = on.v(on.m(xPath));
      // The od parser always gets the first attempt, so the others run only when it returns null.
      idx = od.b(xPath, parent);
      if (idx == null && SBXMLPath.__Global.L(xPath) > 0)
        if (xPath[0] == '(' && xPath[SBXMLPath.__Global.L(xPath) - 1] == ')')
        {
          // Takes the span after the opening parenthesis with length minus 2 characters; for a
          // five-character input the arguments are 1 and 3. The inner text is normalised again
          // before parsing.
          idx = oS.b(on.v(on.m(SBXMLPath.__Global.L(xPath, 1, SBXMLPath.__Global.L(xPath) - 2))), parent);
          if (idx == null)
            return idx;
        }
        else
        {
          // Fallback chain for everything else: oL first, then oJ, then oP. Reordering it changes
          // which parser wins when more than one would accept the same text.
          idx = oL.U(xPath, parent);
          if (idx == null)
          {
            idx = oJ.L(xPath, parent); 
            if (idx == null)
              idx = oP.g(xPath, parent);
          }
        }
      // Null here means no parser accepted the expression.
      return idx;
    }
  }
  #endregion //OtherClasses
}
