using System;
using System.Text;
using System.Runtime.InteropServices;
using System.ComponentModel;
using System.Security.Permissions;
using nsoftware.SecureBlackbox;
using sbx220w;
namespace nsoftware.SecureBlackbox {
   internal sealed class OfficequicksignerExtraValues:LicenseProvider {
      public override System.ComponentModel.License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions) {
         int errcode = 0;
         K sblicense = null;
         // Without a licence context there is nothing to read or save a key through, so no licence
         // object is returned at all. This is the only path that returns null.
         if (context == null) {
            return null;
         }
         // At runtime the key saved at build time is tried first. The block further down runs at
         // design time, or at runtime when no saved key was found.
         if (context.UsageMode == LicenseUsageMode.Runtime) {
            string key = null;
            // In partial trust reading the saved key may be denied. The SecurityException is
            // swallowed so the key stays null and creation falls through to the later path instead
            // of failing.
            try { key = context.GetSavedLicenseKey(type, null); } catch (System.Security.SecurityException) { }
            if (key != null) {
               // The key is encoded with the system's default ANSI code page and a terminating
               // zero byte is appended. The same key can therefore produce different bytes on
               // machines with different code pages.
               sblicense = new K(System.Text.Encoding.Default.GetBytes(key + "\0"));
               // This assumes the licensed instance is an Officequicksigner. Any other type passed
               // as instance throws InvalidCastException here, and a null instance throws
               // NullReferenceException on the next line.
               Officequicksigner theObject = (Officequicksigner)instance;
               // The saved key is copied onto the component so it stays visible after creation.
               theObject.RuntimeLicense = key;
            }
            // A key was found and accepted, so this returns at once and skips both the lookup and
            // the save below.
            if (sblicense != null) {
               return sblicense;
            }
         }
         // This is always true here, because a non-null value returned above. It runs at design
         // time, and at runtime when no saved key exists or reading it was denied.
         if (sblicense == null) {
            String key = null;
            // Any exception from the lookup is swallowed and leaves the key null. The error code
            // passed by reference is not examined afterwards.
            try { key = sbx220w.f.S(813, type, ref errcode); } catch (Exception) { }
            if (key != null) {
               // Saving the key through the context lets it be embedded when the application is
               // built. A later runtime call then finds it on the first path.
               context.SetSavedLicenseKey(type, key);
            }
         }
         // Every path that does not return earlier ends here, including a failed lookup. So apart
         // from a null context the caller always gets a non-null licence object.
         return new K(null);
      }
   }

   /// <summary>
   ///  The exception that is thrown when an Officequicksigner operation fails.
   /// </summary>
   [Serializable]
   public class SecureBlackboxOfficesignerException : SecureBlackboxException {
      public SecureBlackboxOfficesignerException() : base() { }
      public SecureBlackboxOfficesignerException(string msg) : base(msg) { }
      public SecureBlackboxOfficesignerException(string msg, System.Exception e) : base(msg, e) { }

      /// <summary>
      /// The [Serializable] attribute needs this protected constructor so the exception can be
      /// rebuilt from SerializationInfo when it is deserialized. Removing it breaks that round
      /// trip.
      /// </summary>
      protected SecureBlackboxOfficesignerException(
        System.Runtime.Serialization.SerializationInfo info,
        System.Runtime.Serialization.StreamingContext context) : base(info, context) {}

      /// <summary>
      /// The override keeps SecurityCritical to match the overridden member. It adds no fields of
      /// its own, so only the base state is serialized.
      /// </summary>
      [System.Security.SecurityCritical]
      override public void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) {
         base.GetObjectData(info, context);
      }

      /// <summary>
      /// This wraps an internal error object so callers see only this public exception type.
      /// </summary>
      internal SecureBlackboxOfficesignerException(sbx220w.zi e) : base(e) { }
   }

   // Event classes

   /// <summary>
   ///   Information about errors during data processing.
   /// </summary>
   /// <remarks>
   ///   The event is fired in case of exceptional conditions occured during data processing.
   /// </remarks>
   public class OfficesignerErrorEventArgs : System.EventArgs {
      public int ErrorCode {
         get { return _ErrorCode; }
      }
      /// <summary>
      /// The internal fields are filled in by the component before the handler runs. Public
      /// properties without a setter are read-only for handlers.
      /// </summary>
      internal int _ErrorCode = 0;

      public string Description {
         get { return _Description; }
      }
      internal string _Description = null;

      public OfficesignerErrorEventArgs() {}

      /// <summary>
      /// Each event args type carries an internal charset that handlers cannot see. It defaults to
      /// null.
      /// </summary>
      internal String Charset = null;
   }

   /// <summary>
   ///   Fired when loading has ended.
   /// </summary>
   /// <remarks>
   ///   The event is fired once when loading of the document has ended and the document is ready
   ///   for signing. If needed, this is a good place to specify timestamping server and invoke the timestamping procedures.
   /// </remarks>
   public class OfficesignerDocumentLoadedEventArgs : System.EventArgs {
      public bool Cancel {
         get { return _Cancel; }
         set { _Cancel = value; }
      }
      /// <summary>
      /// Cancel starts false, so loading proceeds unless a handler sets it.
      /// </summary>
      internal bool _Cancel = false;

      public OfficesignerDocumentLoadedEventArgs() {}

      internal String Charset = null;
   }

   /// <summary>
   ///   This event is fired in signing process.
   /// </summary>
   /// <remarks>
   ///   This event only fires if an external signature is requested using the <c>OfficesignerSignExternalParams</c> call.
   /// </remarks>
   public class OfficesignerExternalSignEventArgs : System.EventArgs {
      public string OperationId {
         get { return _OperationId; }
      }
      internal string _OperationId = null;

      public string HashAlgorithm {
         get { return _HashAlgorithm; }
      }
      internal string _HashAlgorithm = null;

      public string Pars {
         get { return _Pars; }
      }
      internal string _Pars = null;

      public string Data {
         get { return _Data; }
      }
      internal string _Data = null;

      public string SignedData {
         get { return _SignedData; }
         set { _SignedData = value; }
      }
      /// <summary>
      /// SignedData is the only writable member here. It starts null and is what the handler hands
      /// back after signing Data with HashAlgorithm.
      /// </summary>
      internal string _SignedData = null;

      public OfficesignerExternalSignEventArgs() {}

      internal String Charset = null;
   }

   /// <summary>
   ///   Reports information during the processing of documents.
   /// </summary>
   /// <remarks>
   ///   The Notification event may be fired during the various stages of processing. Among other things,
   ///   it may be used to log the data being sent to validation and signing services.
   /// </remarks>
   public class OfficesignerNotificationEventArgs : System.EventArgs {
      public string EventID {
         get { return _EventID; }
      }
      internal string _EventID = null;

      public string EventParam {
         get { return _EventParam; }
      }
      internal string _EventParam = null;

      public OfficesignerNotificationEventArgs() {}

      internal String Charset = null;
   }

   /// <summary>
   ///   Fired when a signature has been found during the preparation stage.
   /// </summary>
   /// <remarks>
   ///   The event is fired for every signature present on the document to let the calling application
   ///   decide whether it should be validated.
   /// </remarks>
   public class OfficesignerSignatureFoundEventArgs : System.EventArgs {
      public int Index {
         get { return _Index; }
      }
      internal int _Index = 0;

      public string IssuerRDN {
         get { return _IssuerRDN; }
      }
      internal string _IssuerRDN = null;

      public byte[] SerialNumber {
         get { return _SerialNumber; }
      }
      internal byte[] _SerialNumber = null;

      public byte[] SubjectKeyID {
         get { return _SubjectKeyID; }
      }
      internal byte[] _SubjectKeyID = null;

      public bool CertFound {
         get { return _CertFound; }
      }
      internal bool _CertFound = false;

      /// <summary>
      ///   defines whether this signature should be validated along with the rest of the document.
      /// </summary>
      /// <remarks>
      ///   Use this parameter to validate the signature and the certificate manually.
      /// </remarks>
      public bool ValidateSignature {
         get { return _ValidateSignature; }
         set { _ValidateSignature = value; }
      }
      /// <summary>
      /// Both flags start false, so a found signature and its chain are not validated unless the
      /// handler opts in.
      /// </summary>
      internal bool _ValidateSignature = false;

      /// <summary>
      ///   defines whether the certificate chain corresponding to this signature should be checked when the document is processed.
      /// </summary>
      /// <remarks>
      ///   Use this parameter to validate the signature and the certificate manually.
      /// </remarks>
      public bool ValidateChain {
         get { return _ValidateChain; }
         set { _ValidateChain = value; }
      }
      internal bool _ValidateChain = false;

      public OfficesignerSignatureFoundEventArgs() {}

      internal String Charset = null;
   }

   /// <summary>
   ///   Fired when a signature has been validated.
   /// </summary>
   /// <remarks>
   ///   The event is fired once for every signature validated in the document.
   /// </remarks>
   public class OfficesignerSignatureValidatedEventArgs : System.EventArgs {
      public int Index {
         get { return _Index; }
      }
      internal int _Index = 0;

      public string IssuerRDN {
         get { return _IssuerRDN; }
      }
      internal string _IssuerRDN = null;

      public byte[] SerialNumber {
         get { return _SerialNumber; }
      }
      internal byte[] _SerialNumber = null;

      public byte[] SubjectKeyID {
         get { return _SubjectKeyID; }
      }
      internal byte[] _SubjectKeyID = null;

      public int ValidationResult {
         get { return _ValidationResult; }
      }
      internal int _ValidationResult = 0;

      public OfficesignerSignatureValidatedEventArgs() {}

      internal String Charset = null;
   }

   /// <summary>
   ///   Fired when signature timestamp has been found during the preparation stage.
   /// </summary>
   public class OfficesignerTimestampFoundEventArgs : System.EventArgs {
      public int Index {
         get { return _Index; }
      }
      internal int _Index = 0;

      public string IssuerRDN {
         get { return _IssuerRDN; }
      }
      internal string _IssuerRDN = null;

      public byte[] SerialNumber {
         get { return _SerialNumber; }
      }
      internal byte[] _SerialNumber = null;

      public byte[] SubjectKeyID {
         get { return _SubjectKeyID; }
      }
      internal byte[] _SubjectKeyID = null;

      public bool CertFound {
         get { return _CertFound; }
      }
      internal bool _CertFound = false;

      /// <summary>
      ///   Defines whether this timestamp should be validated along with the rest of the document.
      /// </summary>
      /// <remarks>
      ///   Use this parameter to validate the timestamp and the certificate manually.
      /// </remarks>
      public bool ValidateTimestamp {
         get { return _ValidateTimestamp; }
         set { _ValidateTimestamp = value; }
      }
      /// <summary>
      /// These flags also start false, so timestamps are skipped unless the handler opts in.
      /// </summary>
      internal bool _ValidateTimestamp = false;

      /// <summary>
      ///   Defines whether the certificate chain corresponding to this timestamp should be checked when the document is processed.
      /// </summary>
      /// <remarks>
      ///   Use this parameter to validate the timestamp and the certificate manually.
      /// </remarks>
      public bool ValidateChain {
         get { return _ValidateChain; }
         set { _ValidateChain = value; }
      }
      internal bool _ValidateChain = false;

      public OfficesignerTimestampFoundEventArgs() {}

      internal String Charset = null;
   }

   /// <summary>
   ///   Fires when a timestamp request is about to be issued.
   /// </summary>
   /// <remarks>
   ///   This event fires when a signing timestamp is requested via OfficesignerSignTimestamp.
   /// </remarks>
   public class OfficesignerTimestampRequestEventArgs : System.EventArgs {
      public string TSA {
         get { return _TSA; }
      }
      internal string _TSA = null;

      public string TimestampRequest {
         get { return _TimestampRequest; }
      }
      internal string _TimestampRequest = null;

      public string TimestampResponse {
         get { return _TimestampResponse; }
         set { _TimestampResponse = value; }
      }
      /// <summary>
      /// TimestampResponse and SuppressDefault are read back after the handler returns. Both start
      /// unset, so by default no response is supplied and default handling is not suppressed.
      /// </summary>
      internal string _TimestampResponse = null;

      public bool SuppressDefault {
         get { return _SuppressDefault; }
         set { _SuppressDefault = value; }
      }
      internal bool _SuppressDefault = false;

      public OfficesignerTimestampRequestEventArgs() {}

      internal String Charset = null;
   }

   /// <summary>
   ///   Fired when signature timestamp has been validated.
   /// </summary>
   public class OfficesignerTimestampValidatedEventArgs : System.EventArgs {
      public int Index {
         get { return _Index; }
      }
      internal int _Index = 0;

      public string IssuerRDN {
         get { return _IssuerRDN; }
      }
      internal string _IssuerRDN = null;

      public byte[] SerialNumber {
         get { return _SerialNumber; }
      }
      internal byte[] _SerialNumber = null;

      public byte[] SubjectKeyID {
         get { return _SubjectKeyID; }
      }
      internal byte[] _SubjectKeyID = null;

      public string Time {
         get { return _Time; }
      }
      internal string _Time = null;

      public int ValidationResult {
         get { return _ValidationResult; }
      }
      internal int _ValidationResult = 0;

      public int ChainValidationResult {
         get { return _ChainValidationResult; }
      }
      internal int _ChainValidationResult = 0;

      public int ChainValidationDetails {
         get { return _ChainValidationDetails; }
      }
      internal int _ChainValidationDetails = 0;

      public OfficesignerTimestampValidatedEventArgs() {}

      internal String Charset = null;
   }

   /// <summary>
   ///   Fires when the server has requested a client certificate for TLS authentication.
   /// </summary>
   /// <remarks>
   ///   This event is fired in response to a TLS server requesting client certificate for authentication.
   ///   In this event the application can examine the list of CA distinguished names sent by the server and
   ///   supply one or more appropriate certificates by using the CertStore and CertSubject properties.
   /// </remarks>
   public class OfficesignerTLSCertNeededEventArgs : System.EventArgs {
      public string Host {
         get { return _Host; }
      }
      internal string _Host = null;

      /// <summary>
      ///   The list of CA names sent by the server.
      /// </summary>
      public string CANames {
         get { return _CANames; }
      }
      internal string _CANames = null;

      public OfficesignerTLSCertNeededEventArgs() {}

      internal String Charset = null;
   }

   /// <summary>
   ///   Information about the server certificate and validation outcome.
   /// </summary>
   public class OfficesignerTLSCertValidateEventArgs : System.EventArgs {
      public string ServerHost {
         get { return _ServerHost; }
      }
      internal string _ServerHost = null;

      public string ServerIP {
         get { return _ServerIP; }
      }
      internal string _ServerIP = null;

      public bool Accept {
         get { return _Accept; }
         set { _Accept = value; }
      }
      /// <summary>
      /// Accept starts false, so the handler must set it for the server certificate to be accepted.
      /// </summary>
      internal bool _Accept = false;

      public OfficesignerTLSCertValidateEventArgs() {}

      internal String Charset = null;
   }

   /// <summary>
   ///   Fires when a secure session is successfully established.
   /// </summary>
   /// <remarks>
   ///   This event is fired when a secure session initiated by the component
   ///   is successfully established. You can use this event to do extended
   ///   logging of connection parameters, or to perform additional validation.
   ///   For example, you can check if the server has sent the required certificate.
   /// </remarks>
   public class OfficesignerTLSEstablishedEventArgs : System.EventArgs {
      public string Host {
         get { return _Host; }
      }
      internal string _Host = null;

      public string Version {
         get { return _Version; }
      }
      internal string _Version = null;

      public string Ciphersuite {
         get { return _Ciphersuite; }
      }
      internal string _Ciphersuite = null;

      public byte[] ConnectionId {
         get { return _ConnectionId; }
      }
      internal byte[] _ConnectionId = null;

      public bool Abort {
         get { return _Abort; }
         set { _Abort = value; }
      }
      /// <summary>
      /// Abort starts false, so the session continues unless the handler sets it.
      /// </summary>
      internal bool _Abort = false;

      public OfficesignerTLSEstablishedEventArgs() {}

      internal String Charset = null;
   }

   /// <summary>
   ///   Fires when SSL handshake is initiated.
   /// </summary>
   /// <remarks>
   ///   This event is fired when a new secure session is requested.
   ///   In this event you can check the peer certificate and provide a suitable client
   ///   certificate for mutual authentication with the server.
   /// </remarks>
   public class OfficesignerTLSHandshakeEventArgs : System.EventArgs {
      public string Host {
         get { return _Host; }
      }
      internal string _Host = null;

      public bool Abort {
         get { return _Abort; }
         set { _Abort = value; }
      }
      /// <summary>
      /// Abort starts false here as well, so the handshake continues unless the handler sets it.
      /// </summary>
      internal bool _Abort = false;

      public OfficesignerTLSHandshakeEventArgs() {}

      internal String Charset = null;
   }

   /// <summary>
   ///   Fires when the secure session is being closed.
   /// </summary>
   /// <remarks>
   ///   This event is fired when the secure session is being closed. This may occur
   ///   due to network event, error or server policy, or maybe requested by the
   ///   application. Log connection details or perform additional checks here.
   /// </remarks>
   public class OfficesignerTLSShutdownEventArgs : System.EventArgs {
      public string Host {
         get { return _Host; }
      }
      internal string _Host = null;

      public OfficesignerTLSShutdownEventArgs() {}

      internal String Charset = null;
   }

   /// <summary>
   ///   Fired for each element in the cert path down to trusted CA.
   /// </summary>
   public class OfficesignerChainValidationProgressEventArgs : System.EventArgs {
      public string EventKind {
         get { return _EventKind; }
      }
      internal string _EventKind = null;

      public string CertRDN {
         get { return _CertRDN; }
      }
      internal string _CertRDN = null;

      public string CACertRDN {
         get { return _CACertRDN; }
      }
      internal string _CACertRDN = null;

      public int Action {
         get { return _Action; }
         set { _Action = value; }
      }
      /// <summary>
      /// Action is writable and starts at 0. The handler's value is read back once the event
      /// returns.
      /// </summary>
      internal int _Action = 0;

      public OfficesignerChainValidationProgressEventArgs() {}

      internal String Charset = null;
   }

   /// <summary>
   ///   Fires when the certificate validation has finished.
   /// </summary>
   public class OfficesignerChainValidatedEventArgs : System.EventArgs {
      public int Index {
         get { return _Index; }
      }
      internal int _Index = 0;

      public string SubjectRDN {
         get { return _SubjectRDN; }
      }
      internal string _SubjectRDN = null;

      public int ValidationResult {
         get { return _ValidationResult; }
      }
      internal int _ValidationResult = 0;

      public int ValidationDetails {
         get { return _ValidationDetails; }
      }
      internal int _ValidationDetails = 0;

      public OfficesignerChainValidatedEventArgs() {}

      internal String Charset = null;
   }

   /// <summary>
   ///   Fired when an additional chain element has to be downloaded.
   /// </summary>
   /// <remarks>
   ///   This event is fired when a chain element is to be downloaded from a specified URI or a default location
   ///   especified explicitly (such as the OCSP, CRL, or TSP (timestamp) default location).
   /// </remarks>
   public class OfficesignerChainElementDownloadEventArgs : System.EventArgs {
      public int Kind {
         get { return _Kind; }
      }
      internal int _Kind = 0;

      public string CertRDN {
         get { return _CertRDN; }
      }
      internal string _CertRDN = null;

      public string CACertRDN {
         get { return _CACertRDN; }
      }
      internal string _CACertRDN = null;

      public string Location {
         get { return _Location; }
      }
      internal string _Location = null;

      public int Action {
         get { return _Action; }
         set { _Action = value; }
      }
      /// <summary>
      /// Action starts at 0 unless the handler changes it.
      /// </summary>
      internal int _Action = 0;

      public OfficesignerChainElementDownloadEventArgs() {}

      internal String Charset = null;
   }

   /// <summary>
   ///   Fires when additional cert path element is required.
   /// </summary>
   /// <remarks>
   ///   This event is fired when chain validation requires additional certificates, or other chain element (CRLs, OCSP responses, etc.).
   ///   The verification process is blocked until the event execution is finished.
   /// </remarks>
   public class OfficesignerChainElementNeededEventArgs : System.EventArgs {
      public int Kind {
         get { return _Kind; }
      }
      internal int _Kind = 0;

      public string CertRDN {
         get { return _CertRDN; }
      }
      internal string _CertRDN = null;

      public string CACertRDN {
         get { return _CACertRDN; }
      }
      internal string _CACertRDN = null;

      public OfficesignerChainElementNeededEventArgs() {}

      internal String Charset = null;
   }

   /// <summary>
   ///   Fired when an additional chain element has been downloaded and a decision has to be made whether it has to be preserved in the offline storage.
   /// </summary>
   /// <remarks>
   ///   This event is fired when a chain element has been downloaded from the internet during the validation process (e.g. fetching the certificate from the location in URI, fetching an OCSP response or a CRL directly, fetching a timestamp)
   ///   and the decision has to be made whether to store it offline.
   /// </remarks>
   public class OfficesignerChainElementStoreEventArgs : System.EventArgs {
      public int Kind {
         get { return _Kind; }
      }
      internal int _Kind = 0;

      public byte[] Body {
         get { return _Body; }
      }
      internal byte[] _Body = null;

      public string URI {
         get { return _URI; }
         // URI can be changed by the handler. It starts as null when the component leaves it
         // unset.
         set { _URI = value; }
      }
      internal string _URI = null;

      public OfficesignerChainElementStoreEventArgs() {}

      internal String Charset = null;
   }

   /// <summary>
   ///   Fires every time a Supercore protocol traffic has to be passed to a client.
   /// </summary>
   /// <remarks>
   ///   This event is used by cloud/iframe integration modules to intercept the Supercore
   ///   protocol request intended for the client and to get the connection id(s).
   /// </remarks>
   public class OfficesignerSupercoreInterceptEventArgs : System.EventArgs {
      public int OpId {
         get { return _opId; }
      }
      internal int _opId = 0;

      public string Id {
         get { return _id; }
      }
      internal string _id = null;

      public object Obj {
         get { return _obj; }
      }
      internal object _obj = null;

      /// <summary>
      /// Unlike the other event args types, Charset is public and settable here, so interception
      /// code can read or override it.
      /// </summary>
      public string Charset {
         get { return _charset; }
         set { _charset = value; }
      }
      internal string _charset = null;
   }
}
