using System;

namespace nsoftware.SecureBlackbox {
		/// <summary>
	///   Provides data for the KMIPServerVerify event.
	/// </summary>
	/// <remarks>
	///   Provides data for the KMIPServerVerify event.
	/// </remarks>
	public class KMIPServerVerifyEventArgs : System.EventArgs {

		internal String Charset;
		internal long _ConnectionId;
		internal String _ObjectId;
		internal String _HashAlgorithm;
		internal bool _InputIsHash;
		/// <summary>
		/// With InputIsHash true, this holds a digest rather than the message itself.
		/// </summary>
		internal byte[] _Data;
		/// <summary>
		/// This holds the raw signature bytes and is read-only. The verdict goes into
		/// ValidationResult.
		/// </summary>
		internal byte[] _SignatureData;
		/// <summary>
		/// The flags combine the same way as in signing. Init starts a stream, Final ends it, and
		/// the correlation value links the chunks in between.
		/// </summary>
		internal bool _InitIndicator;
		internal bool _FinalIndicator;
		/// <summary>
		/// An int starting at 0. No mapping of values to meanings is defined in this type.
		/// </summary>
		internal int _ValidationResult;
		/// <summary>
		/// Set by the handler on the Init call. It comes back on every later chunk of the same
		/// stream.
		/// </summary>
		internal String _CorrelationValue;
		/// <summary>
		/// Defaults to 0, which means success. This reports whether the operation ran,
		/// independently of the signature verdict.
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
		///   The hash algorithm expected by the client.
		/// </summary>
		/// <remarks>
		///   If the <c>InputIsHash</c> property is set to True, this property specifies the
		///   hashing algorithm the client expects for the from-hash signature verification
		///   operation. 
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
		///   Indicates whether this is a from-hash signature verification operation.
		/// </summary>
		/// <remarks>
		///   This property evaluates to True if the client has requested a from-hash signature
		///   verification operation. If this property is True, the <c>Data</c> property only
		///   contains a hash value of the input the client submitted for verification, rather
		///   than the input data itself.
		/// </remarks>
		public bool InputIsHash { get {return _InputIsHash;} }
		/// <summary>
		///   Input data submitted for signature verification.
		/// </summary>
		/// <remarks>
		///   This property contains the input data or hash submitted by the client for
		///   signature verification.
		/// </remarks>
		public byte[] Data { get {return _Data;} }
		/// <summary>
		///   Signature data submitted for verification.
		/// </summary>
		/// <remarks>
		///   This property contains the signature bytes submitted by the client for
		///   verification. If the algorithm in use is DSA, RSA, aRSA, ECDSA, ECGDSA or ECKCDSA,
		///   then the signature is output as a sequence of bytes.
		/// </remarks>
		public byte[] SignatureData { get {return _SignatureData;} }
		/// <summary>
		///   Indicates the beginning of a signature verification operation, in stream mode.
		/// </summary>
		/// <remarks>
		///   This property evaluates to True if the client wants to initiate a
		///   stream-oriented signature verification operation. In this case the input may be
		///   provided in chunks, with the last chunk sent along with <c>FinalIndicator</c>
		///   set to True to signify the end of the stream.
		/// </remarks>
		public bool InitIndicator { get {return _InitIndicator;} }
		/// <summary>
		///   Indicates the end of a signature verification operation, in stream mode.
		/// </summary>
		/// <remarks>
		///   This property evaluates to True if the client wants to close the active
		///   stream-oriented signature verification operation by submitting the last chunk of
		///   data. The caller keeps track of all its own chunks, only closing the stream after
		///   submitting the last one.
		/// </remarks>
		public bool FinalIndicator { get {return _FinalIndicator;} }
		/// <summary>
		///   Indicates whether the data given corresponds to a valid signature or not.
		/// </summary>
		/// <remarks>
		///   This property holds the verdict on the signature submitted by the client, as
		///   assigned by your code.
		/// </remarks>
		public int ValidationResult {
			get { return _ValidationResult; }
			set { _ValidationResult = value; }
		}
		/// <summary>
		///   Specifies the value of the correlation value.
		/// </summary>
		/// <remarks>
		///   This property allows to correlate a stream started with Init to the following
		///   operations, such as Update and Fina. The handler must supply this value on Init,
		///   and the caller will return it with any subsequent request.
		/// </remarks>
		public String CorrelationValue {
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

		public KMIPServerVerifyEventArgs() { }

	}

}
