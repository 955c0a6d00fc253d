/*
 * Declares only internal contracts, with no bodies: event, sink, stream and cipher interfaces that
 * other types in this namespace implement or call. Two interfaces build on others:
 * IVerifyCallbacks inherits ICertificateEvents2, and IStatusEvents inherits IEncryptedDataEvents,
 * so an implementer of either must also supply the base members. Many interfaces repeat
 * FireError(int, string), and several repeat FireProgress(long, int), with identical signatures,
 * so one class implementing many of them can satisfy each repeated member with a single public
 * method. Changing the parameters in one copy ends that sharing and forces a separate
 * implementation.
 */
namespace XmlEncryption {
   /// <summary>
   /// Implementers must supply these six methods plus every member inherited from IBaseCallbacks.
   /// </summary>
   internal interface IDataCallbacks : IBaseCallbacks {
      void SetHeader(string name, int index, string value);
      void SetFlags(string name, int index, bool[] flags);
      void WriteBlock(string name, byte[] data, bool last);
      void SetKeyName(string name, int index, string value);
      void SetTagName(string name, int index, string value);
      void SetPassword(string password);
   }

   internal interface IStreamSink {
      void WriteData(int kind, int offset, byte[] data, int length, string name);
      void ReportStatus(int code, string message);
      void Finish();
   }

   internal interface IMessageSink {
      void SetErrorCode(int code, string message);
      void BeginTransfer(int mode, string name, string type, bool enabled, string first, string second, string third);
      void SetLimits(int minimum, int maximum);
      void ProcessTag(byte[] key, string keyName, byte[] data, string dataName, int offset, int length);
   }

   internal interface IChunkStream {
      void WriteChunk(string name, byte[] buffer, int offset, int length);
      bool IsComplete();
      void ReadChunk(string name, byte[] buffer, int offset, int length);
      int GetCount();
      void SetAttribute(int index, string name, string value);
   }

   internal interface IBlockCipher {
      void EncryptBlock(byte[] buffer, int offset, int length, bool final);
      void DecryptBlock(byte[] buffer, int offset, int length, bool final);
      void HashBlock(byte[] buffer, int offset, int length, bool final);
      void VerifyBlock(byte[] buffer, int offset, int length, bool final);
      void SetAlgorithm(string algorithm);
   }

   /// <summary>
   /// Adds ApplyOptions to the three members inherited from ICertificateEvents2, so an implementer
   /// supplies four methods in all.
   /// </summary>
   internal interface IVerifyCallbacks : ICertificateEvents2 {
      void ApplyOptions(string first, string second, bool firstFlag, bool secondFlag, bool thirdFlag);
   }

   internal interface IEnvelopeEvents {
      void FireError(int errorCode, string description);
      /// <summary>
      /// FireRecipientInfo here takes four strings, unlike the two-string version in
      /// IRecipientEvents, so a class implementing both interfaces needs both overloads.
      /// </summary>
      void FireRecipientInfo(string issuer, string serialNumber, string subjectKeyIdentifier, string algorithm);
      void FireSignerCertInfo(string issuer, string serialNumber, string subjectKeyIdentifier, byte[] certificate);
      void FireLog(int logLevel, string message, string logType);
   }

   internal interface IEncryptedDataEvents {
      void FireEncryptedDataInfo(string name, int size, string value);
   }

   internal interface IProgressEvents {
      void FireError(int errorCode, string description);
      void FireProgress(long bytesProcessed, int percentProcessed);
   }

   internal interface IErrorEvents {
      void FireError(int errorCode, string description);
   }

   internal interface IAuditEvents {
      void FireError(int errorCode, string description);
      void FireLog(int logLevel, string message, string logType);
      /// <summary>
      /// This FireProgress takes a byte array and a name before the counters, so it does not match
      /// the two-argument FireProgress of the other event interfaces and must be implemented on its
      /// own.
      /// </summary>
      void FireProgress(byte[] data, string name, long bytesProcessed, int percentProcessed);
   }

   internal interface IFailureEvents {
      void FireError(int errorCode, string description);
   }

   internal interface ITransferEvents {
      void FireError(int errorCode, string description);
      void FireProgress(long bytesProcessed, int percentProcessed);
   }

   internal interface IStreamEvents {
      void FireError(int errorCode, string description);
      void FireProgress(long bytesProcessed, int percentProcessed);
   }

   internal interface IBufferEvents {
      void FireError(int errorCode, string description);
      void FireProgress(long bytesProcessed, int percentProcessed);
   }

   internal interface IHeaderEvents {
      void FireError(int errorCode, string description);
      /// <summary>
      /// FireHeaderParam has the same signature here as in IRecipientEvents, so one public method
      /// can serve both interfaces.
      /// </summary>
      void FireHeaderParam(string name, string value, int dataType);
      void FireSignerInfo(string keyId, string algorithm);
   }

   internal interface IHashEvents {
      void FireError(int errorCode, string description);
      void FireProgress(long bytesProcessed, int percentProcessed);
   }

   internal interface ISignatureEvents {
      void FireError(int errorCode, string description);
      void FireSignatureInfo(string name, bool valid);
      void FireStatus(string message);
      /// <summary>
      /// This four-argument FireProgress matches the one in IStatusEvents, so one method can serve
      /// both, but it is a distinct overload from the two-argument FireProgress elsewhere.
      /// </summary>
      void FireProgress(long bytesProcessed, int percentProcessed, int operation, bool[] flags);
   }

   internal interface IFaultEvents {
      void FireError(int errorCode, string description);
   }

   internal interface IAlertEvents {
      void FireError(int errorCode, string description);
   }

   internal interface IKeyEvents {
      void FireError(int errorCode, string description);
      void FireProgress(long bytesProcessed, int percentProcessed);
   }

   /// <summary>
   /// Because it inherits IEncryptedDataEvents, a reference of this type also exposes
   /// FireEncryptedDataInfo, and an implementer must provide it.
   /// </summary>
   internal interface IStatusEvents : IEncryptedDataEvents {
      void FireError(int errorCode, string description);
      void FireStatus(string message);
      void FireProgress(long bytesProcessed, int percentProcessed, int operation, bool[] flags);
   }

   internal interface IRecipientEvents {
      void FireError(int errorCode, string description);
      void FireHeaderParam(string name, string value, int dataType);
      void FireRecipientInfo(string keyId, string algorithm);
   }

   internal interface ICipherEvents {
      void FireError(int errorCode, string description);
      void FireProgress(long bytesProcessed, int percentProcessed);
   }

   internal interface ICertificateEvents2 {
      void FireError(int errorCode, string description);
      /// <summary>
      /// SetRecipient takes the same four strings as FireRecipientInfo in IEnvelopeEvents, but the
      /// two are separate members by name and each needs its own implementation.
      /// </summary>
      void SetRecipient(string issuer, string serialNumber, string subjectKeyIdentifier, string algorithm);
      void SetSignerCert(string issuer, string serialNumber, string subjectKeyIdentifier, byte[] certificate);
   }

   internal interface IStreamWriter {
      void SetEnabled(bool enabled);
      void Write(byte[] buffer, int offset, int count);
      void SetIndex(int index);
      void Reset();
      void Flush();
      void SetName(string name);
      bool IsSupported(string name);
      void Close();
      bool IsOpen();
   }

   internal interface ISizeProvider {
      /// <summary>
      /// Returns a long, so the reported length is not limited to the int range used by the offset
      /// and count parameters elsewhere in these interfaces.
      /// </summary>
      long GetLength();
   }

   internal interface IBlobStore {
      void Load(byte[] data);
      void Save(byte[] data);
      void SetResult(int code, string message);
   }

   internal interface IAppendable {
      void Append(byte[] buffer, int offset, int count);
   }
}
