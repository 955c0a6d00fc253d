using System;

namespace nsoftware.SecureBlackbox {
		/// <summary>
	///   Provides data for the KMIPServerSign event.
	/// </summary>
	/// <remarks>
	///   Provides data for the KMIPServerSign event.
	/// </remarks>
	public class KMIPServerSignEventArgs : System.EventArgs {

		/// <summary>
		/// This one object serves both single-shot signing and each chunk of a streamed signing.
		/// The Init and Final flags tell which case applies.
		/// </summary>
		internal String Charset;
		internal long _ConnectionId;
		internal String _ObjectId;
		internal String _Algorithm;
		internal String _HashAlgorithm;
		/// <summary>
		/// When true, Data holds a digest, and HashAlgorithm names the algorithm that produced it.
		/// </summary>
		internal bool _InputIsHash;
		internal byte[] _Data;
		/// <summary>
		/// The stream flags can combine. Init alone starts a stream, neither flag marks a middle
		/// chunk, Final alone ends it, and both false with no correlation value means a one-shot
		/// call.
		/// </summary>
		internal bool _InitIndicator;
		internal bool _FinalIndicator;
		/// <summary>
		/// On the Init call this value starts as given by the caller, and the handler sets it.
		/// Later chunks of the same stream come back carrying that value, so it is the handler's
		/// key for per-stream state.
		/// </summary>
		internal String _CorrelationValue;
		/// <summary>
		/// Defaults to 0, which means success.
		/// </summary>
		internal int _OperationStatus;

		/// <summary>
		///   Contains a numeric connection identifier.
		/// </summary>
		/// <remarks>
		///   Contains a numeric identifier of a KMIP client connection.
		/// </remarks>
		public long ConnectionId { get {return _ConnectionId;} }
		/// <summary>
		///   If set, contains a unique identifier of the key used for signing.
		/// </summary>
		/// <remarks>
		///   This property contains a unique numerical identifier assigned to the key being
		///   used for signing.
		/// </remarks>
		public String ObjectId { get {return _ObjectId;} }
		/// <summary>
		///   The signature algorithm requested.
		/// </summary>
		/// <remarks>
		///   This property specifies the cryptographic signature algorithm requested by the
		///   client. Possible values (presented as string constants for ease of use):
		///   <list type="table">
		///   <listheader><description>Value</description><description>Description</description></listheader>
		///   <item><description>DSA</description><description>DSA</description></item>
		///   <item><description>RSA</description><description>RSA</description></item>
		///   <item><description>aRSA</description><description>RSASSA-PSS</description></item>
		///   <item><description>ECDSA</description><description>ECDSA</description></item>
		///   <item><description>ECGDSA</description><description>ECGDSA</description></item>
		///   <item><description>ECKCDSA</description><description>ECKCDSA</description></item>
		///   </list>
		/// </remarks>
		public String Algorithm { get {return _Algorithm;} }
		/// <summary>
		///   The hash algorithm expected by the client.
		/// </summary>
		/// <remarks>
		///   If the <c>InputIsHash</c> property is set to True, this property specifies the
		///   hashing algorithm the client expects for the from-hash signing operation. 
		///   Depending on the <c>DigitalSignatureAlgorithm</c> property value, possible values
		///   for this property include:
		///   <list type="table">
		///   <listheader><description>Value</description><description>Description</description></listheader>
		///   <item><description>DSA</description><description>no hashing expected (input is already a
		///   hash value)</description></item>
		///   <item><description>RSA</description><description>SHA1, SHA224, SHA256, SHA384, SHA512,
		///   SHA3-224, SHA3-256, SHA3-384, SHA3-512, SHAKE128, SHAKE256,
		///   MD2, MD5, Tiger, RIPEMD128, RIPEMD160</description></item>
		///   <item><description>aRSA</description><description>SHA1, SHA224, SHA256, SHA384, SHA512,
		///   SHA3-224, SHA3-256, SHA3-384, SHA3-512, SHAKE128, SHAKE256,
		///   MD2, MD5, Tiger, RIPEMD128, RIPEMD160</description></item>
		///   <item><description>ECDSA</description><description>SHA1, SHA224, SHA256, SHA384, SHA512,
		///   SHA3-224, SHA3-256, SHA3-384, SHA3-512, Haraka256, Haraka512</description></item>
		///   <item><description>ECGDSA</description><description>SHA1, SHA224, SHA256, SHA384,
		///   SHA512</description></item>
		///   <item><description>ECKCDSA</description><description>SHA1, SHA224, SHA256, SHA384,
		///   SHA512</description></item>
		///   </list>
		/// </remarks>
		public String HashAlgorithm { get {return _HashAlgorithm;} }
		/// <summary>
		///   Indicates whether this is a from-hash signing operation.
		/// </summary>
		/// <remarks>
		///   This property evaluates to True if the client has requested a from-hash signing
		///   operation. If this property is True, the <c>Data</c> property only contains a
		///   hash value of the input the client wishes to sign, rather than the input data
		///   itself.
		/// </remarks>
		public bool InputIsHash { get {return _InputIsHash;} }
		/// <summary>
		///   Input data submitted for signing.
		/// </summary>
		/// <remarks>
		///   This property contains the input data or hash submitted by the client for signing.
		/// </remarks>
		public byte[] Data { get {return _Data;} }
		/// <summary>
		///   Indicates the beginning of a signing operation, in stream mode.
		/// </summary>
		/// <remarks>
		///   This property evaluates to True if the client wants to initiate a
		///   stream-oriented signing operation. In this case the input may be provided in
		///   chunks, with the last chunk sent along with <c>FinalIndicator</c> set to True
		///   to signify the end of the stream.
		/// </remarks>
		public bool InitIndicator { get {return _InitIndicator;} }
		/// <summary>
		///   Indicates the end of a signing operation, in stream mode.
		/// </summary>
		/// <remarks>
		///   This property evaluates to True if the client wants to close the active
		///   stream-oriented signing operation by submitting the last chunk of data. The caller
		///   keeps track of all its own chunks, only closing the stream after submitting the
		///   last one.
		/// </remarks>
		public bool FinalIndicator { get {return _FinalIndicator;} }
		/// <summary>
		///   Specifies the value of the correlation value.
		/// </summary>
		/// <remarks>
		///   This property allows to correlate a stream started with Init to the following
		///   operations, such as Update and Fina. The handler must supply this value on Init,
		///   and the caller will return it with any subsequent request.
		/// </remarks>
		public String CorrelationValue {
			// Stored as given. Null or a value used by two streams at once is not rejected here.
			get { return _CorrelationValue; }
			set { _CorrelationValue = value; }
		}
		/// <summary>
		///   Indicates the status of the signing operation.
		/// </summary>
		/// <remarks>
		///   The signing operation may succeed if this property is set to 0, that is default.
		///   If the value 1 is assigned instead, the operation will be considered failed, which
		///   may alter further KMIP handling.
		/// </remarks>
		public int OperationStatus {
			get { return _OperationStatus; }
			set { _OperationStatus = value; }
		}

		/// <summary>
		/// The component fills the internal fields after construction. All of them are at their
		/// defaults until then.
		/// </summary>
		public KMIPServerSignEventArgs() { }

	}

}
