using System;
using System.ComponentModel;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using CertificateTools;
using Asn1Support;

using System.Text;

namespace nsoftware.IPWorks
{
/// <summary>
/// License provider that first reuses a key saved in the license context at runtime. Otherwise it
/// requests a key and saves it for later runtime use.
/// </summary>
internal class S3ExtraValues : LicenseProvider {
  /// <summary>
  /// Returns null only for a null context. In every other case it returns a ComponentLicense, with
  /// or without key bytes.
  /// </summary>
  public override License GetLicense(LicenseContext context, Type type, Object instance, bool allowExceptions){
    License l = null;
    // A null context yields no license and raises no exception, whatever allowExceptions says.
    if (context == null)
      return null;
    // check for cached license
    if(context.UsageMode == LicenseUsageMode.Runtime) {
      string cachedLic = null;
      // A failure to read the saved key is swallowed and treated as "no cached key", so the call
      // falls through to requesting a new one.
      try {
        cachedLic = context.GetSavedLicenseKey(type, null);
      }catch (Exception) {}
      if(cachedLic != null) {
        // The trailing "\0" gives the license a null-terminated byte buffer. Encoding.Default
        // depends on the platform (the ANSI code page on .NET Framework, UTF-8 on .NET Core), so
        // non-ASCII keys may produce different bytes on different runtimes.
        l = new ComponentLicense(System.Text.Encoding.Default.GetBytes(cachedLic + "\0"));
        ((LicensedComponent)instance).RuntimeLicense=cachedLic;
      }
      // At runtime a readable cached key ends the lookup. No new key is requested while one is
      // saved.
      if(l != null)
        return l;
    }
    // get a new license
    if(l == null) {
      string key = null;
      int validFor = 0;

      try {
        // Any exception from the request is swallowed and leaves key null. The caller then still
        // gets a license, and nothing is saved.
        key=LicenseHelper.RequestLicenseKey(96, type, ref validFor);
      }catch (Exception) {}
      // Only a key that was actually obtained is stored. A failed request leaves the context's
      // saved key unchanged.
      if(key!=null) {
        context.SetSavedLicenseKey(type, key);
      }
    }

    {
      // This is always the result once the cached-key path is not taken. A key requested and saved
      // above is not put into this license; it carries null, and the saved key is only used on a
      // later runtime call that reads it back from the context.
      return new ComponentLicense(null);
    }
  }
}
} // end namespace nsoftware.IPWorks

// begin nested classes
namespace nsoftware.IPWorks {
/// <summary>Provides data for the Connected event of the SMPP class.</summary>
  public class SMPPConnectedEventArgs : EventArgs {
    
    /// <summary>Return the connection StatusCode.</summary>
    /// <remarks>
/// Returns the BindResp status code from the SMSC.</remarks>
    public int StatusCode {
      get {
        return this._StatusCode;
      }
    }
/// <summary>Return the connection description.</summary>
    /// <remarks>
/// Returns the BindResp description received from the SMSC.</remarks>
    public string Description {
      get {
        return this._Description;
      }
    }
    
    internal string Charset;
    /// <summary>
    /// Fields are internal so the component can fill them before raising the event. Handlers only
    /// see the read-only getters and cannot alter these values.
    /// </summary>
    internal System.Int32 _StatusCode; 
    internal System.String _Description; 
    
    /// <summary>Creates a new instance of SMPPConnectedEventArgs.</summary>
    public SMPPConnectedEventArgs(){}
    
  }
}
namespace nsoftware.IPWorks {
/// <summary>Provides data for the ConnectionStatus event of the SMPP class.</summary>
  public class SMPPConnectionStatusEventArgs : EventArgs {
    
    /// <summary>Details about the connection status event reason.</summary>
    /// <remarks>
/// Indicates which event fired this event.</remarks>
    public string ConnectionEvent {
      get {
        return this._ConnectionEvent;
      }
    }
/// <summary>Return the connection StatusCode.</summary>
    /// <remarks>
/// Returns the StatusCode of the EnquireLinkResp PDU.</remarks>
    public int StatusCode {
      get {
        return this._StatusCode;
      }
    }
/// <summary>Return the connection description.</summary>
    /// <remarks>
/// Returns the description of the StatusCode of the EnquireLinkResp PDU.</remarks>
    public string Description {
      get {
        return this._Description;
      }
    }
    
    internal string Charset;
    internal System.String _ConnectionEvent; 
    internal System.Int32 _StatusCode; 
    internal System.String _Description; 
    
    /// <summary>Creates a new instance of SMPPConnectionStatusEventArgs.</summary>
    public SMPPConnectionStatusEventArgs(){}
    
  }
}
namespace nsoftware.IPWorks {
/// <summary>Provides data for the Disconnected event of the SMPP class.</summary>
  public class SMPPDisconnectedEventArgs : EventArgs {
    
    /// <summary>Return the StatusCode of the disconnect event.</summary>
    /// <remarks>
/// Returns the status code received from the SMSC.</remarks>
    public int StatusCode {
      get {
        return this._StatusCode;
      }
    }
/// <summary>Return the description of the disconnect event.</summary>
    /// <remarks>
/// Returns the unbind description received from the SMSC.</remarks>
    public string Description {
      get {
        return this._Description;
      }
    }
    
    internal string Charset;
    internal System.Int32 _StatusCode; 
    internal System.String _Description; 
    
    /// <summary>Creates a new instance of SMPPDisconnectedEventArgs.</summary>
    public SMPPDisconnectedEventArgs(){}
    
  }
}
namespace nsoftware.IPWorks {
/// <summary>Reports information about errors that occur during the operation of the SMPP class.</summary>
  public class SMPPErrorEventArgs : EventArgs {
    
    /// <summary>Returns the error code.</summary>
    /// <remarks>
/// If an operation completes with an error (i.e., the class fires the Error event with a description of the error), the ErrorCode property will be set to indicate the source of the error. Please refer to the 'SMPP Error Codes' table in the help file (see Error Handling within the introduction) for the message and explanation of this code.
/// <para/>
/// SMPP class error codes map directly to the result codes of the response PDU sent from the gateway. Please refer to the specifications of the particular SMS gateway for descriptions of these codes.</remarks>
    public int ErrorCode {
      get {
        return this._ErrorCode;
      }
    }
/// <summary>Returns the description of an error.</summary>
    /// <remarks>
/// This property contains a description of the error that occurred in plain text, e.g., ' (701) Cannot connect; already connected.'</remarks>
    public string Description {
      get {
        return this._Description;
      }
    }
    
    internal string Charset;
    internal System.Int32 _ErrorCode; 
    internal System.String _Description; 
    
    /// <summary>Creates a new instance of SMPPErrorEventArgs.</summary>
    public SMPPErrorEventArgs(){}
    
  }
}
namespace nsoftware.IPWorks {
/// <summary>Provides data for the MessageIn event of the SMPP class.</summary>
  public class SMPPMessageInEventArgs : EventArgs {
    
    /// <summary>Indicates the phone number of the sender of the message.</summary>
    /// <remarks>
/// Identifies the originator of a message. This can be a phone number (number plus optional prefix indicating origin country) or some other alphanumeric string.</remarks>
    public string SourceAddress {
      get {
        return this._SourceAddress;
      }
    }
/// <summary>Indictaes the delivery time of the message.</summary>
    /// <remarks>
/// Identifies an SC delivery time. The SMSC tells the ESME when to time to deliver the message. An empty value indicates immediate delivery.</remarks>
    public string ScheduleDeliveryTime {
      get {
        return this._ScheduleDeliveryTime;
      }
    }
/// <summary>Indicates how long a message will remain valid.</summary>
    /// <remarks>
/// Identifies the SMSC expiration time. This is the suggested validity period. An empty value indicates the SMSC default will be used. The value should conform to the absolute time format, even if the gateway does not support it.</remarks>
    public string ValidityPeriod {
      get {
        return this._ValidityPeriod;
      }
    }
/// <summary>Indicates the of the message.</summary>
    /// <remarks>
/// Contains the text of the message. If Base64 decoding is requested via the DataCoding property, this property will automatically decode the message into raw bytes and place them into the Message property.</remarks>
    public string Message {
      get {
        return this._Message;
      }
    }
/// <summary>Indicates the portion of the message within the message parts.</summary>
    /// <remarks>
/// This parameter specified the sequence number of the particular short message fragment. The sequence number is 1-based.</remarks>
    public int MessagePart {
      get {
        return this._MessagePart;
      }
    }
/// <summary>Indictates the number of parts used to send the message.</summary>
    /// <remarks>
/// This parameter shows how many message fragments comprise a long message. Please note that this element is a part of the UDH, located in the short_message field.</remarks>
    public int MessagePartCount {
      get {
        return this._MessagePartCount;
      }
    }
/// <summary>Indicates the unique id for the message sent.</summary>
    /// <remarks>
/// This parameter shows the unique reference number for a multipart message, allowing the different parts to be re-assembled. Please note that this is a part of the GSM User Data Header.</remarks>
    public int MessagePartReference {
      get {
        return this._MessagePartReference;
      }
    }
/// <summary>This parameter indicates the intended recipient of this message.</summary>
    /// <remarks>
/// This parameter contains the destination number for the message.</remarks>
    public string DestinationAddress {
      get {
        return this._DestinationAddress;
      }
    }
/// <summary>Indicates the ResponseErrorCode to be sent to the SMSC in the DeliverySmResp.</summary>
    /// <remarks>
/// This parameter indicates that the component should retry delivery of the message sent to the server. This is often used to give the application additional time to prepare the message if return true was hit in MessageIn. Please check the specifications of the particular SMS gateway for acceptable result codes to return.</remarks>
    public int ResponseErrorCode {
      get {
        return this._ResponseErrorCode;
      }
      // This is the only writable member of these message arguments, so a handler's answer to the
      // SMSC is passed back through it. An int defaults to 0 unless the component assigns
      // _ResponseErrorCode before raising the event.
      set {
        this._ResponseErrorCode = value;
      }
    }
    
    internal string Charset;
    internal System.String _SourceAddress; 
    internal System.String _ScheduleDeliveryTime; 
    internal System.String _ValidityPeriod; 
    internal System.String _Message; 
    internal System.Int32 _MessagePart; 
    internal System.Int32 _MessagePartCount; 
    internal System.Int32 _MessagePartReference; 
    internal System.String _DestinationAddress; 
    /// <summary>
    /// Handlers write here through ResponseErrorCode. Unlike the other fields, its value can change
    /// between raising the event and reading it back.
    /// </summary>
    internal System.Int32 _ResponseErrorCode; 
    
    /// <summary>Creates a new instance of SMPPMessageInEventArgs.</summary>
    public SMPPMessageInEventArgs(){}
    
  }
}
namespace nsoftware.IPWorks {
/// <summary>Provides data for the MessageStatus event of the SMPP class.</summary>
  public class SMPPMessageStatusEventArgs : EventArgs {
    
    /// <summary>Indicates the id of the Message the status event pertains to.</summary>
    public string MessageId {
      get {
        return this._MessageId;
      }
    }
/// <summary>Indictaes the state of the message.</summary>
    /// <remarks>
/// In SMPP 3.3 this parameter is referred to as as the &quot;stat&quot; parameter. This is an combined error and state parameter that can only hold one value. This library combines these into the State and Error codes to provide granular system removing the need for correlating results in lookup tables.
/// <para/>
/// These values may map to the error codes issued by the underlying GSM operator, user terminal or protocol handler.</remarks>
    public int MessageState {
      get {
        return this._MessageState;
      }
    }
/// <summary>Indicates the error code for the new message interface.</summary>
    /// <remarks>
/// In SMPP 3.3 this parameter is referred to as as the &quot;stat&quot; parameter. This is an combined error and state parameter that can only hold one value. This library combines these into the State and Error codes to provide granular system removing the need for correlating results in lookup tables.
/// <para/>
/// These values may map to the error codes issued by the underlying GSM operator, user terminal or protocol handler.</remarks>
    public int MessageError {
      get {
        return this._MessageError;
      }
    }
/// <summary>Final date for the message</summary>
    /// <remarks>
/// Indicates the final date of the message.</remarks>
    public string FinalDate {
      get {
        return this._FinalDate;
      }
    }
    
    internal string Charset;
    internal System.String _MessageId; 
    internal System.Int32 _MessageState; 
    internal System.Int32 _MessageError; 
    internal System.String _FinalDate; 
    
    /// <summary>Creates a new instance of SMPPMessageStatusEventArgs.</summary>
    public SMPPMessageStatusEventArgs(){}
    
  }
}
namespace nsoftware.IPWorks {
/// <summary>Provides data for the PITrail event of the SMPP class.</summary>
  public class SMPPPITrailEventArgs : EventArgs {
    
    /// <summary>Indicates the direction of trail data (Inbound, Outbound, or Internal)</summary>
    /// <remarks>
/// Indicates the direction of the trailed data, and is one of the following values:
/// &lt;table&gt;
/// &lt;i&gt;Value&lt;/i&gt;&lt;i&gt;Meaning&lt;/i&gt;
/// 0(Outbound)Outbound indicates the PDU was sent to the SMSC
/// 1(Inbound)Inbound indicates the PDU was received from the SMSC
/// 2(Internal)Data
/// &lt;/table&gt;</remarks>
    public int Direction {
      get {
        return this._Direction;
      }
    }
/// <summary>Indicates the raw PDU itself.</summary>
    /// <remarks>
/// This is the PDU that is sent to and from the SMSC.</remarks>
    public byte[] PDUB {
      // This returns the internal array itself, not a copy. A handler that writes into it changes
      // the bytes later seen through PDU.
      get {
        return this._PDUB;
      }
    }
/// <summary>Indicates the PDU in Unicode string format.</summary>
    /// <remarks>
/// This is the Unicode string version of the PDUB property. It is asigned by taking the data from the byte array of PDUB and converting it to the charset defined by the Charset. 
/// <para/>
/// PDU is a read-only property.</remarks>
    public string PDU {
      get {
        // This is decoded from PDUB with Charset on every read, so each access builds a new
        // string. It reflects any change made to the PDUB array in between.
        return EncodingHelper.ToText(this.PDUB, Charset);
      }
    }
/// <summary>Indicates the length in bytes of the PDU.</summary>
    /// <remarks>
/// This indicates the 'command length' field of the SMPP PDU and shows how long this PDU is in bytes.</remarks>
    public int CommandLength {
      get {
        return this._CommandLength;
      }
    }
/// <summary>Indictaes the identifier for the type of PDU.</summary>
    /// <remarks>
/// Contains the command ID of the SMPP PDU. See SMPP Primer for a full description of these commands.</remarks>
    public int CommandId {
      get {
        return this._CommandId;
      }
    }
/// <summary>Indicates a textual description of the PDU Id.</summary>
    /// <remarks>
/// Contains a textual description of the SMPP PDU command identifier.</remarks>
    public string CommandDescription {
      get {
        return this._CommandDescription;
      }
    }
/// <summary>Indicates the Command Status of the PDU.</summary>
    /// <remarks>
/// Indicates the command status of the PDU. The status code can be further decoded by checking the PDU itself.</remarks>
    public string CommandStatus {
      get {
        return this._CommandStatus;
      }
    }
/// <summary>Indicates the sequence number of the PDU.</summary>
    /// <remarks>
/// Contains the sequence number of the SMPP PDU.</remarks>
    public int SequenceNumber {
      get {
        return this._SequenceNumber;
      }
    }
    
    /// <summary>
    /// Decodes PDUB into PDU. It must be set before a handler reads that property.
    /// </summary>
    internal string Charset;
    internal System.Int32 _Direction; 
    /// <summary>
    /// The raw PDU bytes that PDU decodes with Charset.
    /// </summary>
    internal byte[] _PDUB; 
    internal System.Int32 _CommandLength; 
    internal System.Int32 _CommandId; 
    internal System.String _CommandDescription; 
    /// <summary>
    /// This is kept as text, unlike the integer status codes of the other events, so handlers
    /// cannot compare it numerically without parsing.
    /// </summary>
    internal System.String _CommandStatus; 
    internal System.Int32 _SequenceNumber; 
    
    /// <summary>Creates a new instance of SMPPPITrailEventArgs.</summary>
    public SMPPPITrailEventArgs(){}
    
  }
}
namespace nsoftware.IPWorks {
/// <summary>Provides data for the ReadyToSend event of the SMPP class.</summary>
  public class SMPPReadyToSendEventArgs : EventArgs {
    
    internal string Charset;
    
    /// <summary>Creates a new instance of SMPPReadyToSendEventArgs.</summary>
    public SMPPReadyToSendEventArgs(){}
    
  }
}
namespace nsoftware.IPWorks {
/// <summary>Provides data for the SSLServerAuthentication event of the SMPP class.</summary>
  public class SMPPSSLServerAuthenticationEventArgs : EventArgs {
    
    /// <summary>Indicates the certificate received from the server.</summary>
    /// <remarks>
/// The certificate received from the server, in DER format. The raw bytes of the certificate are represented in a String, with each byte given as a character in the string, ending with a null character.</remarks>
    public byte[] CertEncodedB {
      // This returns the internal array itself. Writes to it change what CertEncoded decodes.
      get {
        return this._CertEncodedB;
      }
    }
    public string CertEncoded {
      get {
        // This is decoded from CertEncodedB with Charset on each read. The same DER bytes can give
        // different text under different charsets.
        return EncodingHelper.ToText(this.CertEncodedB, Charset);
      }
    }
/// <summary>Indicates the subject of the certificate.</summary>
    /// <remarks>
/// The subject of the certificate, presented in one-line string format.</remarks>
    public string CertSubject {
      get {
        return this._CertSubject;
      }
    }
/// <summary>Indicates the issuer of the certificate.</summary>
    /// <remarks>
/// The issuer of the certificate, presented in one-line string format.</remarks>
    public string CertIssuer {
      get {
        return this._CertIssuer;
      }
    }
/// <summary>Indicates the validation status of the issuer.</summary>
    /// <remarks>
/// The validity status of the certificate. This will be a message indicating any errors encountered in trying to validate the certificate.</remarks>
    public string Status {
      get {
        return this._Status;
      }
    }
/// <summary>Tells the component whether or not to accept the server certificate as valid.</summary>
    /// <remarks>
/// This property determines whether or not the component will accept the certificate. If this property is set in the event handler then the SSL connection will complete.</remarks>
    public bool Accept {
      get {
        return this._Accept;
      }
      // A bool defaults to false, so the certificate is rejected unless a handler sets this to
      // true or the component preset _Accept before raising the event.
      set {
        this._Accept = value;
      }
    }
    
    /// <summary>
    /// Decodes CertEncodedB into CertEncoded. It must be set before a handler reads that property.
    /// </summary>
    internal string Charset;
    internal System.Byte[] _CertEncodedB; 
    internal System.String _CertSubject; 
    internal System.String _CertIssuer; 
    internal System.String _Status; 
    /// <summary>
    /// Handlers write here through Accept, so its value after the handler returns is the decision
    /// that counts.
    /// </summary>
    internal System.Boolean _Accept; 
    
    /// <summary>Creates a new instance of SMPPSSLServerAuthenticationEventArgs.</summary>
    public SMPPSSLServerAuthenticationEventArgs(){}
    
  }
}
namespace nsoftware.IPWorks {
/// <summary>Provides data for the SSLStatus event of the SMPP class.</summary>
  public class SMPPSSLStatusEventArgs : EventArgs {
    
    /// <summary>Message describing the SSL event.</summary>
    /// <remarks>
/// The Message parameter describes the underlying SSL event. Information similar to what is displayed in the SSLLog control is sent here.</remarks>
    public string Message {
      get {
        return this._Message;
      }
    }
    
    internal string Charset;
    internal System.String _Message; 
    
    /// <summary>Creates a new instance of SMPPSSLStatusEventArgs.</summary>
    public SMPPSSLStatusEventArgs(){}
    
  }
}
// end nested classes
