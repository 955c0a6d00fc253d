using System;
using System.Security.Cryptography;

namespace CertificateTools
{
	/// <summary>
	/// Base class for HMAC keyed hash algorithms.
	/// </summary>
	internal abstract class HmacBase : KeyedHashAlgorithm
	{

		/******************************************************************************/
		/*                                Constants                                   */
		/******************************************************************************/
		private const int InnerPadByte = 0x36;
		/// <summary>
		/// XORed over the whole block-sized key buffer to form the inner and outer pads.
		/// </summary>
		private const int OuterPadByte = 0x5C;

		#region Member Variables
		private Boolean _hashing;
		private HashFunction _innerHash;
		private HashFunction _outerHash;
		private string _hashName;
		private byte[] _innerPad;
		private byte[] _outerPad;
		private byte[] _buffer;
		private int _bufferCount;
		#endregion Member variables

		#region Public Methods
		///<summary>Constructs a new HMAC object by the generic name "HMAC".</summary>
		///<returns>An instance of the HMAC class.</returns>
		public new static HashAlgorithm CreateHmac()
		{
			return CreateByName("HMAC");
		}
			
		///<summary>Constructs a new HMAC object.</summary>
		///<param name="algName">The name of the HMAC implementation to use.</param>
		///<returns>A new instance of the specified class.</returns>
		///<exception cref="System.Security.Cryptography.CryptographicException">Thrown when an invalid algorithm name is specified.</exception>
		public static new HashAlgorithm CreateByName(string algName)
		{
			if (StringUtil.EqualsIgnoreCase(algName, "HMACSHA1"))
			{
				return new HmacSha1();
			}
			else if (StringUtil.EqualsIgnoreCase(algName, "HMACMD5"))
			{
				return new HmacMd5();
			}
			else if (StringUtil.EqualsIgnoreCase(algName, "HMACSHA224"))
			{
				return new HmacSha224();
			}
			else if (StringUtil.EqualsIgnoreCase(algName, "HMACSHA256"))
			{
				return new HmacSha256();
			}
			else if (StringUtil.EqualsIgnoreCase(algName, "HMACSHA384"))
			{
				return new HmacSha384();
			}
			else if (StringUtil.EqualsIgnoreCase(algName, "HMACSHA512"))
			{
				return new HmacSha512();
			}
			else if (StringUtil.EqualsIgnoreCase(algName, "HMACRIPEMD160"))
			{
				return new HmacRipemd160();
			}
			else
			{
				throw new CryptographicException("Keyed hash algorithm " + algName + " is not supported.");
			}
		}
	
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="algName">Algorithm name to use</param>
		protected HmacBase(string algName) : this(algName, null) 
		{
		}
		/// <summary>
		/// Overwritten by SetBlockSizeFor in the constructor before any pad is built.
		/// </summary>
		private int _blockSize = 64;

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="algName">Algorithm name to use</param>
		/// <param name="key">Key to use</param>
		protected HmacBase(string algName, byte[] key)
		{
			// Order matters. SetBlockSizeFor allocates the pads, and SetHashName creates
			// _innerHash, which SetKey uses to shorten long keys.
			SetBlockSizeFor(algName);
			SetHashName(algName);
			SetKey(key);
		}

		/// <summary>
		/// Sets the block size for the class.
		/// </summary>
		/// <param name="hashAlg">The name of the hash algorithm.</param>
		public void SetBlockSizeFor(string hashAlg) {
			// Block sizes in bytes: 64 for SHA-1/224/256, MD5, RIPEMD160 and BLAKE2S, and 128 for
			// SHA-384/512.
			if (StringUtil.EqualsIgnoreCase(hashAlg, "SHA1")) {
				_blockSize = 64;
			}
			else if (StringUtil.EqualsIgnoreCase(hashAlg, "SHA224")) {
				_blockSize = 64;
			}
			else if (StringUtil.EqualsIgnoreCase(hashAlg, "SHA256")) {
				_blockSize = 64;
			}
			else if (StringUtil.EqualsIgnoreCase(hashAlg, "SHA384")) {
				_blockSize = 128;
			}
			else if (StringUtil.EqualsIgnoreCase(hashAlg, "SHA512")) {
				_blockSize = 128;
			}
			else if (StringUtil.EqualsIgnoreCase(hashAlg, "MD5")) {
				_blockSize = 64;
			}
			else if (StringUtil.EqualsIgnoreCase(hashAlg, "RIPEMD160")) {
				_blockSize = 64;
			}
			else if (StringUtil.EqualsIgnoreCase(hashAlg, "BLAKE2S")) {
				_blockSize = 64;
			}
			else {
				throw new CryptographicException("Keyed hash algorithm " + hashAlg + " is not supported.");
			}
			
			_innerPad = new byte[_blockSize];
			_outerPad = new byte[_blockSize];
		}

		/// <summary>
		/// Returns the name of the hash algorithm.
		/// </summary>
		public string GetHashName() {
			return _hashName;
		}
		
		/// <summary>
		/// Sets the hash algorithm for the class.
		/// </summary>
		/// <param name="hashAlg">The name of the hash algorithm.</param>
		public void SetHashName(string hashAlg) {
			_hashName = hashAlg;
			_innerHash = new HashFunction();
			_innerHash.WriteText(_hashName);
			_outerHash = new HashFunction();
			_outerHash.WriteText(_hashName);
	
			_hashing = false;
			// In bits, e.g. a 32-byte SHA-256 digest gives 256.
			HashSizeValue = (_innerHash.GetHashSize() * 8);
			HashValue = new byte[HashSizeValue / 8];
		}
		
		/// <summary>
		/// Returns the secret key for the current keyed hash algorithm.
		/// <returns>The secret key. The field cannot be null.</returns>
		/// </summary>
		public override byte[] Key {
			get {
				return base.Key;
			}
			set {
				SetKey(value);
			}
		}

		/// <summary>
		/// Sets the secret key for the current keyed hash algorithm.
		/// </summary>
		/// <param name="key">The secret key to use.</param>
		/// <exception cref="System.Security.Cryptography.CryptographicException">Thrown if hashing has already begun.</exception>
		public void SetKey(byte[] key)
		{
			// The key is locked from the first HashCore call until Initialize runs.
			if (_hashing) {
				throw new CryptographicException("Cannot set key once hashing has begun.");
			}
			if (key == null) {
				// A null key becomes empty, so the pads are pure 0x36 and 0x5C bytes.
				KeyValue = new byte[0];
			}
			else if (key.Length > _blockSize)
			{
				// Keys longer than the block are replaced by their digest, e.g. a 100-byte key
				// under SHA-256 becomes 32 bytes.
				KeyValue = _innerHash.Compute(key);
			}
			else
			{
				KeyValue = (byte[])key.Clone();
			}
			// Zeroing first means a shorter new key leaves no bytes of the previous key in the
			// pads.
			for (int i = 0; i < _blockSize; i++)
			{
				byte bs = (byte)(_innerPad[i] = (_outerPad[i] = 0));
			}

			Array.Copy(KeyValue, 0, _innerPad, 0, KeyValue.Length);
			Array.Copy(KeyValue, 0, _outerPad, 0, KeyValue.Length);

			for (int i = 0; i < _blockSize; i++)
			{
				_innerPad[i] ^= InnerPadByte;
				_outerPad[i] ^= OuterPadByte;
			}
		}

		public string HashName {
			get { return GetHashName(); }
			set {
				SetBlockSizeFor(value);
				SetHashName(value);
				SetKey(KeyValue);
			}
		}

		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
		}

		public override void Initialize()
		{
			_hashing = false;
			_bufferCount = 0;
			_innerHash.Reset();
			_outerHash.Reset();
		}

		protected override void HashCore(byte[] rgb, int start, int len)
		{
			// The first call primes the inner hash with the inner pad and allocates the block
			// buffer.
			if (!_hashing)
			{
				_innerHash.Reset();
				_innerHash.WriteBlock(_innerPad, 0, _blockSize, false);
				
				_buffer = new byte[_blockSize];
				_hashing = true;
			}

			int count = 0;
			// Input is regrouped into block-sized chunks. Only full chunks are written before
			// HashFinal.
			while (count < len)
			{
				int temp = Math.Min(_buffer.Length - _bufferCount, (len - count));
				Array.Copy(rgb, (start + count), _buffer, _bufferCount, temp);
				_bufferCount += temp;
				count += temp;
				if (_bufferCount == _buffer.Length)
				{
					_innerHash.Write(_buffer, false);
					_bufferCount = 0;
				}
			}			
		}

		protected override byte[] HashFinal()
		{
			_innerHash.WriteBlock(_buffer, 0, _bufferCount, true);
			_bufferCount = 0;
			byte[] hashBytes = _innerHash.ReadBlock();
			
			// Result is H(outer pad || inner digest).
			_outerHash.Reset();
			_outerHash.WriteBlock(_outerPad, 0, _blockSize, false);
			_outerHash.Write(hashBytes, true);
			Array.Copy(_outerHash.ReadBlock(), 0, HashValue, 0, (HashSizeValue / 8));
			
			return HashValue;
		}
		#endregion
	}
}
