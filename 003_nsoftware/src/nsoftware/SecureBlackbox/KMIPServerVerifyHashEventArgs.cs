using System;

namespace nsoftware.SecureBlackbox {
		/// <summary>
	///   Provides data for the KMIPServerVerifyHash event.
	/// </summary>
	/// <remarks>
	///   Provides data for the KMIPServerVerifyHash event.
	/// </remarks>
	public class KMIPServerVerifyHashEventArgs : System.EventArgs {

		internal String Charset;
		internal long _ConnectionId;
		internal String _ObjectId;
		internal String _HashAlgorithm;
		/// <summary>
		/// The input to be hashed, or one chunk of it when streaming. Hash carries the expected
		/// digest.
		/// </summary>
		internal byte[] _Data;
		/// <summary>
		/// In streaming mode the digest can only be compared once the Final chunk arrives, so
		/// before that it is input only.
		/// </summary>
		internal byte[] _Hash;
		internal bool _InitIndicator;
		internal bool _FinalIndicator;
		/// <summary>
		/// Starts false, so a match counts as not valid unless the handler reports it.
		/// </summary>
		internal bool _IsValid;
		/// <summary>
		/// Set by the handler on the Init call. Matching it on later chunks lets one running hash
		/// be fed across calls.
		/// </summary>
		internal String _CorrelationValue;
		/// <summary>
		/// Defaults to 0, which means success. It is separate from IsValid, so a mismatch can still
		/// report a successful operation.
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
		///   If set, contains a unique identifier of the key used for verification.
		/// </summary>
		/// <remarks>
		///   This property contains a unique numerical identifier assigned to the key being
		///   used for verification.
		/// </remarks>
		public String ObjectId { get {return _ObjectId;} }
		/// <summary>
		///   Hash algorithm used to produce the hash given.
		/// </summary>
		/// <remarks>
		///   This property specifies the cryptographic algorithm that was used to produce the
		///   hash the client has submitted for verification. Possible values include:
		///   <list type="table">
		///   <listheader><description>Value</description><description>Description</description></listheader>
		///   <item><description>SHA1</description><description>Hash the input using SHA-1</description></item>
		///   <item><description>SHA224</description><description>Hash the input using SHA-224</description></item>
		///   <item><description>SHA256</description><description>Hash the input using SHA-256</description></item>
		///   <item><description>SHA384</description><description>Hash the input using SHA-384</description></item>
		///   <item><description>SHA512</description><description>Hash the input using SHA-512</description></item>
		///   <item><description>SHA3-224</description><description>Hash the input using SHA3-224</description></item>
		///   <item><description>SHA3-256</description><description>Hash the input using SHA3-256</description></item>
		///   <item><description>SHA3-384</description><description>Hash the input using SHA3-384</description></item>
		///   <item><description>SHA3-512</description><description>Hash the input using SHA3-512</description></item>
		///   <item><description>SHAKE128</description><description>Hash the input using XOF
		///   SHAKE128</description></item>
		///   <item><description>SHAKE256</description><description>Hash the input using XOF
		///   SHAKE256</description></item>
		///   <item><description>MD2</description><description>Hash the input using MD2</description></item>
		///   <item><description>MD5</description><description>Hash the input using MD5</description></item>
		///   <item><description>Tiger</description><description>Hash the input using Tiger</description></item>
		///   <item><description>RIPEMD128</description><description>Hash the input using
		///   RIPEMD128</description></item>
		///   <item><description>RIPEMD160</description><description>Hash the input using
		///   RIPEMD160</description></item>
		///   <item><description>Haraka256</description><description>Hash the input using
		///   Haraka-256</description></item>
		///   <item><description>Haraka512</description><description>Hash the input using
		///   Haraka-512</description></item>
		///   </list>
		/// </remarks>
		public String HashAlgorithm { get {return _HashAlgorithm;} }
		/// <summary>
		///   Input data to apply the hash operation to.
		/// </summary>
		/// <remarks>
		///   This property contains the input data to which the operation and hash algorithm
		///   identified in the respective properties has been applied.
		/// </remarks>
		public byte[] Data { get {return _Data;} }
		/// <summary>
		///   Hash the client wants to verify the input data against.
		/// </summary>
		/// <remarks>
		///   This property contains a hash the client wants to verify the input data against.
		/// </remarks>
		public byte[] Hash { get {return _Hash;} }
		/// <summary>
		///   Indicates the beginning of the operation, in stream mode.
		/// </summary>
		/// <remarks>
		///   This property evaluates to True if the client wants to initiate the
		///   stream-oriented operation. In this mode all data is sent in pieces, with the first
		///   chunk identified by <c>InitIndicator</c> evaluation to True, data chunks submitted
		///   sequentially, and the final chunk marked with <c>FinalIndicator</c> set to True
		///   True to signify the end of the stream.
		/// </remarks>
		public bool InitIndicator { get {return _InitIndicator;} }
		/// <summary>
		///   Indicates the end of the operation, in stream mode.
		/// </summary>
		/// <remarks>
		///   This property evaluates to True if the client wants to close the active
		///   stream-oriented operation by submitting the last chunk of data. The client keeps
		///   track of all the data chunks pushed and marks the last one with this flag set to
		///   True.
		/// </remarks>
		public bool FinalIndicator { get {return _FinalIndicator;} }
		/// <summary>
		///   Returns validity information for the hash.
		/// </summary>
		/// <remarks>
		///   This property returns True if the hash identified by the <c>Hash</c> property
		///   matches the hash of the input identified by the <c>Data</c> property, and False
		///   if they do not match.
		/// </remarks>
		public bool IsValid {
			get { return _IsValid; }
			set { _IsValid = value; }
		}
		/// <summary>
		///   Specifies the value of the correlation value.
		/// </summary>
		/// <remarks>
		///   This property allows to correlate a stream started with Init to the following
		///   operations, such as Update and and Final. The handler must supply this value on
		///   Init, and the caller will return it with any subsequent request.
		/// </remarks>
		public String CorrelationValue {
			get { return _CorrelationValue; }
			set { _CorrelationValue = value; }
		}
		/// <summary>
		///   Indicates the status of the hash verification operation.
		/// </summary>
		/// <remarks>
		///   The hash verification operation may succeed if this property is set to 0, that is
		///   default. If the value 1 is assigned instead, the operation will be considered
		///   failed, which may alter further KMIP handling.
		/// </remarks>
		public int OperationStatus {
			get { return _OperationStatus; }
			set { _OperationStatus = value; }
		}

		public KMIPServerVerifyHashEventArgs() { }

	}

}
