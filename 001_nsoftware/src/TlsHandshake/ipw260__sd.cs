using System;
using System.Diagnostics;

namespace TlsHandshake {
#region CcmAlgorithm
	internal class CcmAlgorithm:AeadSymmetricAlgorithm {
		/// <summary>	Initializes a new instance of the <see cref="CcmAlgorithm"/> class.	</summary>

		
		public CcmAlgorithm() {
			LegalBlockSizesValue = new System.Security.Cryptography.KeySizes[ 1] {
															  new System.Security.Cryptography.KeySizes(128,128,0)
														  };

			LegalKeySizesValue = new System.Security.Cryptography.KeySizes[ 1] {
														 new System.Security.Cryptography.KeySizes(128, 256, 64)
													 };

			validTagSizes = new System.Security.Cryptography.KeySizes[1] {
														 new System.Security.Cryptography.KeySizes(8,128,8)
													 };

			KeySizeValue = 256;
			BlockSizeValue = 128;
			FeedbackSizeValue = 128;

			SetTagLength(128);
		}

		/* Methods */

		
		public override ICryptoBlockTransform CreateEncryptorCore( byte[] key, byte[] nonce, byte[] associatedData) {
			return new CcmEncryptor(key, nonce, associatedData, GetTagLength(), FeedbackSizeValue);
		}

		/// <summary>	Creates a decryptor for the specified key, nonce, associated data and tag. 	</summary>
		///
		/// <param name="key">   	The encryption key to be used. 	</param>
		/// <param name="nonce">    	The nonce to be used. 	</param>
		/// <param name="associatedData">	The additional authenticated data. 	</param>
		/// <param name="tag"> The tag to be checked. 	</param>
		///
		/// <returns>	An <see cref="ICryptoBlockTransform"/> that decrypts data. 	</returns>

		
		public override ICryptoBlockTransform CreateDecryptorCore(byte[] key, byte[] nonce, byte[] associatedData, byte[] tag) {
			return new CcmDecryptor(key, nonce, associatedData, tag, GetTagLength(), FeedbackSizeValue);
		}

		/// <summary>	Implements GenerateKey for SymmetricAlgorithm. 	</summary>

		
		public override void GenerateKey() {
			SetKeyValue(SecureRandomSource.GenerateRandomBytes(KeySizeValue / 8));
		}

		/// <summary>	Implements GenerateIV for SymmetricAlgorithm. 	</summary>

		
		public override void GenerateIV() {
			// An 11-byte nonce leaves L = 15 - 11 = 4 length bytes in ProcessCcm.
			SetIvValue(SecureRandomSource.GenerateRandomBytes(11));
		}

		internal class CcmParameters {
			internal byte[] Key;

			internal byte[] Nonce;

			internal byte[] AssociatedData;

			internal byte[] Tag;

			/// <summary>
			/// Both constructors overwrite this from the tag length in bits.
			/// </summary>
			internal int TagSize = 12;
		}


		/// <summary>	Buffers the data and encrypts it in CCM mode when the final block is given.	</summary>

		
		internal class CcmEncryptor:CngBlockEncryptorBase, ICryptoBlockTransform {
			/// <summary>
			/// Nothing in this class clears dataBuffer, so an instance holds one message.
			/// </summary>
			private readonly ByteBuffer dataBuffer = new ByteBuffer();
			
			private readonly CcmParameters parameters = new CcmParameters();

			/// <summary>	Initializes a new instance of the <see cref="CcmEncryptor"/> class.	</summary>
			///
			/// <param name="key">   	The encryption key to be used. 	</param>
			/// <param name="nonce">    	The nonce to be used. 	</param>
			/// <param name="associatedData">	The additional authenticated data. 	</param>
			/// <param name="tagSizeBits">  		The tag length, in bits. 	</param>
			/// <param name="feedbackSize">	Size of the FeedbackSize feedback buffer. 	</param>

			
			internal CcmEncryptor( byte[] key, byte[] nonce, byte[] associatedData, int tagSizeBits, int feedbackSize) : base(nonce, 16, 16, System.Security.Cryptography.CipherMode.CBC, System.Security.Cryptography.PaddingMode.None, feedbackSize) {
				this.authenticatedMode = true;
				this.bufferInput = true;
				this.customFinalBlock = true;

				parameters.Nonce = nonce;
				parameters.Key = key;
				parameters.AssociatedData = associatedData;
				// Converts bits to bytes; the default 128 bits give a 16-byte tag.
				parameters.TagSize = tagSizeBits / 8;
			}

			
			protected override void FlushPending() {}

			public byte[] GetKey() { return parameters.Tag; }	//Tag
			public void SetKey(byte[] value) { parameters.Tag = value; }

			/// <summary>	Process input block.	</summary>
			///
			/// <param name="inputBuffer">	The input block. 	</param>
			/// <param name="inputOffset">	Offset within <paramref name="inputBuffer"/> to begin processing. 	</param>
			/// <param name="inputCount"> 	Total number of bytes from <paramref name="inputBuffer"/> to be processed. 	</param>
			/// <param name="outputBuffer">	The output block. 	</param>
			/// <param name="outputOffset">	Offset within <paramref name="outputBuffer"/> to begin processing. 	</param>
			
			protected override void ProcessBlocks( byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset) {
				// Data is only buffered here and no output is written. The whole message is
				// processed in place at TransformFinalBlock, because the CBC-MAC over the
				// plaintext is computed before any of it is encrypted.
				dataBuffer.AppendRange(inputBuffer, inputOffset, inputCount);
			}

			
			public override byte[] TransformFinalBlock( byte[] inputBuffer, int inputOffset, int inputCount) {
				dataBuffer.AppendRange(inputBuffer, inputOffset, inputCount);

				// ProcessCcm requires Tag to hold exactly TagSize bytes and fills it, so a fresh
				// array is allocated before each final call.
				parameters.Tag = new byte[parameters.TagSize];
				CcmCore.ProcessCcm(parameters, dataBuffer.GetBuffer(), 0, dataBuffer.GetLength(), true);
				return dataBuffer.ToArray();
			}
		}

		/// <summary>	Buffers the data and decrypts and verifies it in CCM mode when the final block is given.	</summary>

		
		internal class CcmDecryptor:CngBlockDecryptorBase, ICryptoBlockTransform {
			private readonly ByteBuffer dataBuffer = new ByteBuffer();
			private readonly CcmParameters parameters = new CcmParameters();

			/// <summary>	Initializes a new instance of the <see cref="CcmDecryptor"/> class.	</summary>
			///
			/// <param name="key">   	The encryption key to be used. 	</param>
			/// <param name="nonce">    	The nonce to be used. 	</param>
			/// <param name="associatedData">	The additional authenticated data. 	</param>
			/// <param name="tag">  		The tag to be checked. 	</param>
			/// <param name="tagSizeBits">  		The tag length, in bits. 	</param>
			/// <param name="feedbackSize"> the size of the FeedbackSize feedback buffer. 	</param>

			
			internal CcmDecryptor( byte[] key, byte[] nonce, byte[] associatedData, byte[] tag, int tagSizeBits, int feedbackSize) : base(nonce, 16, 16, System.Security.Cryptography.CipherMode.CBC, System.Security.Cryptography.PaddingMode.None, feedbackSize) {
				this.authenticatedMode = true;
				this.bufferInput = true;
				this.customFinalBlock = true;

				parameters.Nonce = nonce;
				parameters.Key = key;
				parameters.AssociatedData = associatedData;
				parameters.TagSize = tagSizeBits / 8;
				// This tag must hold exactly tagSizeBits / 8 bytes, or ProcessCcm throws "Invalid
				// parameter: tag."
				parameters.Tag = tag;
			}

			
			protected override void FlushPending() {}

			public byte[] GetKey() { return parameters.Tag; }	//Tag
			public void SetKey(byte[] value) { parameters.Tag = value; }

			/// <summary>	Process input block.	</summary>
			///
			/// <param name="inputBuffer">	The input block. 	</param>
			/// <param name="inputOffset">	Offset within <paramref name="inputBuffer"/> to begin processing. 	</param>
			/// <param name="inputCount"> 	Total number of bytes from <paramref name="inputBuffer"/> to be processed. 	</param>
			/// <param name="outputBuffer">	The output block. 	</param>
			/// <param name="outputOffset">	Offset within <paramref name="outputBuffer"/> to begin processing. 	</param>

			
			protected override void ProcessBlocks( byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset) {
				dataBuffer.AppendRange(inputBuffer, inputOffset, inputCount);
			}

			/// <summary>	Process final block and combined input block.	</summary>
			///
			/// <param name="inputBuffer">	The input block. 	</param>
			/// <param name="inputOffset">	Offset within <paramref name="inputBuffer"/> to begin processing. 	</param>
			/// <param name="inputCount"> 	Total number of bytes from <paramref name="inputBuffer"/> to be processed. 	</param>
			///
			/// <returns>	The decrypted data.	</returns>

			
			public override byte[] TransformFinalBlock( byte[] inputBuffer, int inputOffset, int inputCount) {
				dataBuffer.AppendRange(inputBuffer, inputOffset, inputCount);
				// Decrypts in place and throws if the MAC does not match, so the buffer is
				// returned only for data that passed the check.
				CcmCore.ProcessCcm(parameters, dataBuffer.GetBuffer(), 0, dataBuffer.GetLength(), false);
				return dataBuffer.ToArray();
			}
		}
	}
#endregion


#region GcmAlgorithm
	internal class GcmAlgorithm:AeadSymmetricAlgorithm {
		/// <summary>	Initializes a new instance of the <see cref="GcmAlgorithm"/> class.	</summary>

		
		public GcmAlgorithm() {
			LegalBlockSizesValue = new System.Security.Cryptography.KeySizes[ 1] {
															  new System.Security.Cryptography.KeySizes(128,128,0)
														  };

			LegalKeySizesValue = new System.Security.Cryptography.KeySizes[ 1] {
														 new System.Security.Cryptography.KeySizes(128,256,8)
													 };

			validTagSizes = new System.Security.Cryptography.KeySizes[1] {
														 new System.Security.Cryptography.KeySizes(96,128,8)
													 };

			KeySizeValue = 256;
			BlockSizeValue = 128;
			FeedbackSizeValue = 128;

			SetTagLength(96);
		}

		/* Methods */

		/// <summary>	Creates a random key.	</summary>

		
		public override void GenerateKey() {
			SetKeyValue(SecureRandomSource.GenerateRandomBytes(KeySizeValue / 8));
		}
		/// <summary>	Creates a random 96-bit initialization vector.	</summary>

		
		public override void GenerateIV() {
			SetIvValue(SecureRandomSource.GenerateRandomBytes(12));
		}

		/// <summary>	Creates an encryptor for the specified key, initialization vector and associated data. 	</summary>
		///
		/// <param name="key">   	The encryption key to be used. 	</param>
		/// <param name="iv">    	The initialization vector to be used. 	</param>
		/// <param name="associatedData">	The additional authenticated data. 	</param>
		///
		/// <returns>	An <see cref="ICryptoBlockTransform"/> that encrypts data. 	</returns>

		
		public override ICryptoBlockTransform CreateEncryptorCore( byte[] key, byte[] iv, byte[] associatedData) {
			return new GcmEncryptor(key, iv, associatedData, GetTagLength(), FeedbackSizeValue);
		}

		/// <summary>	Creates a decryptor for the specified key, initialization vector, associated data and tag. 	</summary>
		///
		/// <param name="key">   	The encryption key to be used. 	</param>
		/// <param name="iv">    	The initialization vector to be used. 	</param>
		/// <param name="associatedData">	The additional authenticated data. 	</param>
		/// <param name="tag">	The tag to be checked. 	</param>
		///
		/// <returns>	An <see cref="ICryptoBlockTransform"/> that decrypts data. 	</returns>

		
		public override ICryptoBlockTransform CreateDecryptorCore(byte[] key, byte[] iv, byte[] associatedData, byte[] tag) {
			return new GcmDecryptor(key, iv, associatedData, tag, GetTagLength(), FeedbackSizeValue);
		}

		/// <summary>	Defines the GCM Mode for the AES encryption/authentication algorithm. 	</summary>
		///             
		/// <remarks>	Implementation of this class supports encryption only.  The tag is
		///         	computed when the final block is transformed.  The GcmDecryptor class 
		///         	handles decryption and authentication.
		///         	
		///         	AES keys from 128 to 256 bits are supported.  The data block size is always
		///         	128 bits for this implementation.
		///         	</remarks>

		
		internal class GcmEncryptor:CngBlockEncryptorBase, ICryptoBlockTransform {
			private byte[] nonce;
			private byte[] associatedData;
			private DigestState state = new DigestState();

			private int tagSizeBits = 96;

			/// <summary>	Initializes a new instance of the <see cref="GcmEncryptor"/> class.	</summary>
			///
			/// <param name="key">   	encryption key to be used. 	</param>
			/// <param name="iv">    	initialization vector to be used. 	</param>
			/// <param name="aad">	additional authenticated data. 	</param>
			/// <param name="tagBits">  		The tag length, in bits. 	</param>
			/// <param name="feedbackSize">	Size of the FeedbackSize feedback buffer. 	</param>

			
			internal GcmEncryptor( byte[] key, byte[] iv, byte[] aad, int tagBits, int feedbackSize) : base(iv, 16, 16, System.Security.Cryptography.CipherMode.CBC, System.Security.Cryptography.PaddingMode.None, feedbackSize) {
				this.authenticatedMode = true;
				this.bufferInput = true;
				this.customFinalBlock = true;

				state.WordBuffer = new uint[64];
				this.nonce = iv;
				this.associatedData = aad;
				this.tagSizeBits = tagBits;
				// ExpandKey fills WordBuffer with the key schedule and returns the round count,
				// which is kept in state.Position.
				state.Position = AesCipher.ExpandKey(key, 0, key.Length, state.WordBuffer, new uint[64]);
			}

			
			/// <summary>
			/// Replaces only the nonce, associated data and tag length. The expanded key is kept,
			/// so a new message under the same key needs no new key schedule.
			/// </summary>
			public override void SetNonce( byte[] iv, byte[] aad, int tagBits) {
				this.nonce = iv;
				this.associatedData = aad;
				this.tagSizeBits = tagBits;
			}

			
			protected override void FlushPending() {
				pendingBlock = EncryptCtr(pendingBlock);
			}

			
			protected byte[] EncryptCtr( byte[] inputBuffer) {
				// Unless state.BlockCount is 2, the state is reset and reloaded with the nonce and
				// associated data before this chunk. When it is 2, the state left by the previous
				// chunk is used as it is.
				if(state.BlockCount != 2) {
					GcmHelper.Reset(state);
					GcmHelper.SetIv(state, nonce);
					GcmHelper.SetAad(state, associatedData);
				}

				byte[] output = new byte[inputBuffer.Length];
				GcmHelper.Crypt(state, inputBuffer, output, true);	//true: Encrypt

				return output;
			}

			/// <summary>	Finalize encryption for the specified data.	</summary>
			///
			/// <param name="inputBuffer">		data buffer to be encrypted. 	</param>
			/// <param name="cbOffset"> 	offset within the data buffer. 	</param>
			/// <param name="cbData">   	count of data to be encrypted. 	</param>
			/// 
			/// <returns>   The cipher text output.  The tag is kept in the state.  	</returns>
			
			protected byte[] FinalizeEncryption( byte[] inputBuffer, int cbOffset, int cbData) {
				// Only the upper bound is checked here; a negative offset or count makes
				// Array.Copy throw.
				if(cbOffset + cbData > inputBuffer.Length) {
					throw new System.Exception("Offset and length combination goes beyond bounds of array.");
				}

				byte[] cipherText = new byte[cbData];

				Array.Copy(inputBuffer, cbOffset, cipherText, 0, cbData);
				cipherText = EncryptCtr(cipherText);

				// The tag length in bytes is tagSizeBits / 8, which is 12 for the default 96 bits.
				// The tag is computed after the last chunk and read back through GetKey.
				byte[] temp = new byte[tagSizeBits / 8];
				GcmHelper.ComputeTag(state, temp);
				state.ResultBytes = temp; 

				return cipherText;
			}

			/// <summary>	Combined in/out encryption.	</summary>
			///
			/// <param name="inputBuffer">	Plain text bytes. 	</param>
			/// <param name="inputOffset">	Offset of data buffer. 	</param>
			/// <param name="inputCount"> 	count of data in buffer. 	</param>
			///
			/// <returns>	a byte[] containing the encrypted cipher text.	</returns>

			
			public override byte[] TransformFinalBlock( byte[] inputBuffer, int inputOffset, int inputCount) {
				return FinalizeEncryption(inputBuffer, inputOffset, inputCount);
			}

			
			/// <summary>
			/// GetKey returns the computed tag, which is null until TransformFinalBlock has run.
			/// SetKey ignores its argument.
			/// </summary>
			public byte[] GetKey() { return state.ResultBytes; }
			public void SetKey(byte[] value) { }
		}


		/// <summary>	Defines the GCM Mode for the AES decryption/authentication algorithm.  	</summary>
		///             
		/// <remarks>	Decrypts the data and checks the tag when the final block is transformed.
		///             
		///             Throws if authentication fails.
		///             
		///             AES keys from 128 to 256 bits are supported.  The data block size is always
		///             128 bits for this implementation.
		///              </remarks>

		
		internal class GcmDecryptor:CngBlockDecryptorBase, ICryptoBlockTransform {
			private byte[] nonce;
			private byte[] associatedData;
			private byte[] tag;

			private DigestState state = new DigestState();

			private int tagSizeBits = 96;	//Tag length, in bits

			/// <summary>	Initializes a new instance of the <see cref="GcmDecryptor"/> class.	</summary>
			///             
			/// <param name="key">   	data block encryption key. 	</param>
			/// <param name="iv">    	initialization vector. 	</param>
			/// <param name="aad">	additional authenticated data. 	</param>
			/// <param name="expectedTag">  		The tag to be checked. 	</param>
			/// <param name="tagBits">	The tag length, in bits. 	</param>
			/// <param name="feedbackSize">	Size of the FeedbackSize feedback buffer. 	</param>

			
			internal GcmDecryptor( byte[] key, byte[] iv, byte[] aad, byte[] expectedTag, int tagBits, int feedbackSize) : base(iv, 16, 16, System.Security.Cryptography.CipherMode.CBC, System.Security.Cryptography.PaddingMode.None, feedbackSize) {
				this.authenticatedMode = true;
				this.bufferInput = true;
				this.customFinalBlock = true;

				state.WordBuffer = new uint[64];
				this.nonce = iv;
				this.associatedData = aad;
				this.tag = expectedTag;
				this.tagSizeBits = tagBits;
				state.Position = AesCipher.ExpandKey(key, 0, key.Length, state.WordBuffer, new uint[64]);
			}

			
			public override void SetNonce( byte[] iv, byte[] aad, byte[] expectedTag, int cbit) {
				this.nonce = iv;
				this.associatedData = aad;
				this.tag = expectedTag;
				this.tagSizeBits = cbit;
			}

			
			protected override void FlushPending() {
				pendingBlock = DecryptCtr(pendingBlock);
			}
			
			protected byte[] DecryptCtr( byte[] inputBuffer) {
				if(state.BlockCount != 2) {
					GcmHelper.Reset(state);
					GcmHelper.SetIv(state, nonce);
					GcmHelper.SetAad(state, associatedData);
				}

				byte[] output = new byte[inputBuffer.Length];
				GcmHelper.Crypt(state, output, inputBuffer, false);	//false: Decrypt

				return output;
			}
			/// <summary>	Finish decryption of the specified buffer.	</summary>
			///             
			/// <remarks>	This method completes the decryption process and performs authentication
			///         	as well.
			///         	
			///         	Minimum requirement of this method is that offset + count does not go
			///         	beyond the bounds of the cipher data array.
			///         	</remarks>
			///             
			/// <param name="inputBuffer">		encrypted data buffer. 	</param>
			/// <param name="cbOffset"> 	offset within cipher text buffer. 	</param>
			/// <param name="cbData">   	count of bytes to decrypt. 	</param>
			///
			/// <returns>	Decrypted data as byte[].	</returns>

			
			protected byte[] DecryptAndVerify( byte[] inputBuffer, int cbOffset, int cbData) {
				if(cbOffset + cbData > inputBuffer.Length) {
					throw new System.Exception("Offset and length combination goes beyond bounds of array.");
				}

				// An empty tag is accepted only when the tag length is zero. Otherwise the tag
				// must hold exactly tagSizeBits / 8 bytes, for example 12 for 96 bits.
				if(tag.Length == 0 && tagSizeBits != 0) {
					throw new MailException("Tag must be specified.");
				}

				string msg = "Failed to decrypt: invalid cipher/tag.";

				//Check for valid tag
				if(tagSizeBits / 8 != tag.Length) {
					throw new MailException(2001, msg);
				}

				byte[] rgbOut;
				byte[] cipherText = new byte[cbData];

				Array.Copy(inputBuffer, cbOffset, cipherText, 0, cbData);
				rgbOut = DecryptCtr(cipherText);

				byte[] temp = new byte[tag.Length];
				GcmHelper.ComputeTag(state, temp);

				// A wrong tag throws the same code 2001 and message as a wrong tag length. The
				// decrypted bytes are returned only after every tag byte matches.
				int diff = 0;
				for(int i = 0; i < tag.Length; i++) {
					diff |= temp[i] ^ tag[i];
				}
				if(diff != 0) {
					throw new MailException(2001, msg);
				}

				return rgbOut;
			}

			/// <summary>	Convenience method to combine authentication and decryption into a single call.	</summary>

			
			public override byte[] TransformFinalBlock( byte[] inputBuffer, int inputOffset, int inputCount) {
				return DecryptAndVerify(inputBuffer, inputOffset, inputCount);
			}

			
			public byte[] GetKey() { return tag; }
			public void SetKey(byte[] value) { tag = value; }
		}
	}
#endregion


#region EaxAlgorithm
	internal class EaxAlgorithm:AeadSymmetricAlgorithm {
		/// <summary>	Initializes a new instance of the <see cref="EaxAlgorithm"/> class.	</summary>

		
		public EaxAlgorithm() {
			LegalBlockSizesValue = new System.Security.Cryptography.KeySizes[ 1] {
															  new System.Security.Cryptography.KeySizes(128,128,0)
														  };

			LegalKeySizesValue = new System.Security.Cryptography.KeySizes[ 1] {
														 new System.Security.Cryptography.KeySizes(128, 256, 64)
													 };

			validTagSizes = new System.Security.Cryptography.KeySizes[1] {
														 new System.Security.Cryptography.KeySizes(8,128,8)
													 };

			KeySizeValue = 256;
			BlockSizeValue = 128;
			FeedbackSizeValue = 128;

			SetTagLength(96);
		}

		/* Methods */

		
		public override ICryptoBlockTransform CreateEncryptorCore( byte[] key, byte[] nonce, byte[] associatedData) {
			return new EaxEncryptor(key, nonce, associatedData, GetTagLength(), FeedbackSizeValue);
		}

		
		public override ICryptoBlockTransform CreateDecryptorCore(byte[] key, byte[] nonce, byte[] associatedData, byte[] tag) {
			return new EaxDecryptor(key, nonce, associatedData, tag, GetTagLength(), FeedbackSizeValue);
		}

		/// <summary>	Implements GenerateKey for SymmetricAlgorithm.	</summary>

		
		public override void GenerateKey() {
			SetKeyValue(SecureRandomSource.GenerateRandomBytes(KeySizeValue / 8));
		}

		/// <summary>	Implements GenerateIV for SymmetricAlgorithm.	</summary>

		
		public override void GenerateIV() {
			SetIvValue(SecureRandomSource.GenerateRandomBytes(11));
		}

		internal class EaxState {
			internal bool encrypting = false;

			internal byte[] tag;

			internal int tagSize = 12;

			internal byte[] nonceBlock = new byte[16];

			internal byte[] keyBuffer = new byte[24];

			internal byte[] headerBlock = new byte[16];

			internal byte[] ciphertextBlock = new byte[16];

			internal byte[] tagBlock = new byte[16];

			internal uint[] encryptKeys;

			internal uint[] decryptKeys;

			internal int rounds;

			internal byte[] nonce;

			internal ByteBuffer cmacState;


			internal byte[] nonceMac;

			internal byte[] headerMac;


			internal byte[] ciphertextMac;

			internal byte[] keyStream = null;

			internal int blockIndex = 0;


			internal long processedBits;

			internal long headerBits;
		}


		/// <summary>	Encrypts the data and computes the tag when the final block is given.	</summary>

		
		internal class EaxEncryptor:CngBlockEncryptorBase, ICryptoBlockTransform {
			private readonly byte[] key;
			private readonly EaxState state = new EaxState();

			
			internal EaxEncryptor( byte[] key, byte[] nonce, byte[] associatedData, int tagSize, int feedbackSize) : base(nonce, 16, 16, System.Security.Cryptography.CipherMode.CBC, System.Security.Cryptography.PaddingMode.None, feedbackSize) {
				this.authenticatedMode = true;
				this.bufferInput = true;
				this.customFinalBlock = true;

				//Standard options
				this.key = key;
				GcmCore.InitializeState(this.state, true, key, nonce, associatedData, tagSize);
			}

			
			/// <summary>
			/// Re-initializes the state with the key kept from the constructor.
			/// </summary>
			public override void SetNonce(byte[] nonce, byte[] associatedData, int tagSize) {
				GcmCore.InitializeState(this.state, true, this.key, nonce, associatedData, tagSize);
			}

			
			protected override void FlushPending() {}

			
			/// <summary>
			/// Data blocks are handed to GcmCore.ProcessBlocks together with the output buffer, not
			/// held here until the final block.
			/// </summary>
			protected override void ProcessBlocks( byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset) {
				GcmCore.ProcessBlocks(this.state, inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset);
			}

			
			public override byte[] TransformFinalBlock( byte[] inputBuffer, int inputOffset, int inputCount) {
				byte[] cipherText = new byte[inputCount];
				// ProcessFinal fills a fresh tag array on each final call, and GetKey reads it
				// back.
				this.state.tag = new byte[state.tagSize];

				Array.Copy(inputBuffer, inputOffset, cipherText, 0, inputCount);
				GcmCore.ProcessFinal(this.state, cipherText, state.tag);

				return cipherText;
			}

			
			public byte[] GetKey() { return state.tag; }
			public void SetKey(byte[] value) { }
		}


		/// <summary>	Decrypts the data and checks the tag when the final block is given. 	</summary>

		
		internal class EaxDecryptor:CngBlockDecryptorBase, ICryptoBlockTransform {
			private readonly byte[] key;
			private readonly EaxState state = new EaxState();

			
			internal EaxDecryptor( byte[] key, byte[] nonce, byte[] associatedData, byte[] tag, int tagSize, int feedbackSize) : base(nonce, 16, 16, System.Security.Cryptography.CipherMode.CBC, System.Security.Cryptography.PaddingMode.None, feedbackSize) {
				this.authenticatedMode = true;
				this.bufferInput = true;
				this.customFinalBlock = true;

				//Standard options
				this.key = key;
				this.state.tag = tag;
				GcmCore.InitializeState(this.state, false, key, nonce, associatedData, tagSize);
			}

			
			public override void SetNonce(byte[] nonce, byte[] associatedData, byte[] tag, int cbit) {
				this.state.tag = tag;
				GcmCore.InitializeState(this.state, false, key, nonce, associatedData, cbit);
			}

			
			protected override void FlushPending() {}

			
			protected override void ProcessBlocks( byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset) {
				GcmCore.ProcessBlocks(this.state, inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset);
			}

			
			public override byte[] TransformFinalBlock( byte[] inputBuffer, int inputOffset, int inputCount) {
				// state.tagSize is used as a byte count here. The stored tag must have that many
				// bytes, and an empty tag passes only when it is zero.
				if(state.tag.Length == 0 && state.tagSize != 0) {
					throw new MailException("Tag must be specified.");
				}

				string msg = "Failed to decrypt: invalid cipher/tag.";

				//Check for valid tag
				if(state.tagSize != state.tag.Length) {
					throw new MailException(2001, msg);
				}

				byte[] rgbOut = new byte[inputCount];
				byte[] tag = new byte[state.tagSize];

				Array.Copy(inputBuffer, inputOffset, rgbOut, 0, inputCount);
				GcmCore.ProcessFinal(this.state, rgbOut, tag);

				// Decryption runs before this check, but rgbOut is returned only when every
				// computed tag byte matches. Any mismatch throws code 2001, the same as a length
				// mismatch.
				int diff = 0;
				for(int i = 0; i < state.tagSize; i++) {
					diff |= tag[i] ^ state.tag[i];
				}
				if(diff != 0) {
					throw new MailException(2001, msg);
				}

				return rgbOut;
			}

			
			public byte[] GetKey() { return state.tag; }
			public void SetKey(byte[] value) { this.state.tag = value; }
		}
	}
#endregion


#region XtsTransform
	/// <summary>
	/// XTS over sectors. Each 16-byte block is XORed with the tweak, encrypted or decrypted, and
	/// XORed again, and the tweak is then multiplied by x for the next block.
	/// </summary>
	internal class XtsTransform : System.Security.Cryptography.ICryptoTransform, IDisposable {
		/* Constants */
		private const int BlockSize = 16;

		/* Fields */
		private uint[] tweakKeys;
		private byte[] tweak;
		private long sectorNumber;
		private int sectorBlock;

		private readonly uint[] encryptKeys = new uint[64];
		private readonly uint[] decryptKeys = new uint[64];
		private int rounds = 10;
		public int SectorSize = 512;

		private bool encrypting;
		protected byte[] buffer;
		private bool disposed;

		internal XtsTransform(byte[] key) {
			// The first half of the key is the data key and the second half the tweak key, so a
			// 64-byte key gives two 32-byte AES keys. Both halves have the same length, so the
			// data key's round count also serves the tweak key.
			int split = key.Length / 2;

			tweakKeys = new uint[64];

			uint[] tweakDecryptKeys = new uint[64];
			buffer = new byte[BlockSize];
			// ExpandKey returns the round count, which is used for every block and tweak
			// operation.
			this.rounds = AesCipher.ExpandKey(key, 0, split, this.encryptKeys, this.decryptKeys);	//Data context
			AesCipher.ExpandKey(key, split, split, tweakKeys, tweakDecryptKeys);				//Tweak context
		}

		internal XtsTransform(byte[] key, bool encrypt) : this(key) {
			this.encrypting = encrypt;
		}

		/* Methods */
		public bool IsReusable() { return true; }
		public bool SupportsMultipleBlocks() { return true; }

		public int GetInputBlockSize() { return BlockSize; }
		public int GetOutputBlockSize() { return BlockSize; }

		public int TransformBlock(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset) {
			// Only whole blocks are processed. The returned count tells the caller how many bytes
			// were consumed; the rest must be passed again.
			inputCount = (inputCount / BlockSize) * BlockSize;

			Process(inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset, false);
			return inputCount;
		}

		/// <summary>
		/// Output length equals input length, and a trailing partial block goes through ciphertext
		/// stealing. Inputs of 1 to 15 bytes throw.
		/// </summary>
		public byte[] TransformFinalBlock(byte[] inputBuffer, int inputOffset, int inputCount) {
			byte[] rgbOut = new byte[inputCount];
			Process(inputBuffer, inputOffset, inputCount, rgbOut, 0, true);

			return rgbOut;
		}

		/// <summary>
		/// Encrypts in place and overwrites the direction set in the constructor. The whole array
		/// is one final piece, so a length that is not a multiple of 16 goes through ciphertext
		/// stealing.
		/// </summary>
		public void EncryptSector(byte[] data, long sector) {
			this.encrypting = true;
			SetSectorNumber(sector);
			Process(data, 0, data.Length, data, 0, true);
		}

		/// <summary>
		/// Decrypts in place, like EncryptSector. Later TransformBlock calls on this instance keep
		/// decrypting.
		/// </summary>
		public void DecryptSector(byte[] data, long sector) {
			this.encrypting = false;
			SetSectorNumber(sector);
			Process(data, 0, data.Length, data, 0, true);
		}

		public void SetSectorNumber(long sector) {
			this.sectorNumber = sector;
			this.sectorBlock = 0;

			// A new tweak is built on every call, so the sector starts from its encrypted number
			// and not from a tweak advanced by earlier blocks.
			this.tweak = new byte[BlockSize];
			this.ComputeTweak();
		}

		public void SetSectorSize(int size) { this.SectorSize = size; }

		private void ComputeTweak() {
			// The tweak is the sector number encrypted under the tweak key.
			StringUtil.PutInt64(this.sectorNumber, this.tweak, 0, BlockSize);
			AesCipher.EncryptBlock(this.tweak, this.tweakKeys, this.rounds);
		}

		/// <summary>
		/// Multiplies the tweak by x in GF(2^128), with byte 0 as the least significant byte. The
		/// top bit of byte 15 falls out and is folded back into byte 0 as 0x87. For example, 15
		/// zero bytes followed by 0x80 become 0x87 followed by zeros.
		/// </summary>
		private void MultiplyTweak() {
			//Shift tweak left by one.
			byte carry = 0;
			byte n = 0;

			for(int i = 0; i < BlockSize; i++) {
				n = (byte)((this.tweak[i] >> 7) & 1);
				// Addition binds tighter than &, so this is ((b << 1) + carry) & 0xFF. With 0xC3
				// and a carry of 1 it gives 0x87.
				this.tweak[i] = (byte)((this.tweak[i] << 1) + carry & 0xFF);
				carry = n;
			}

			// After the loop, n holds the bit shifted out of byte 15.
			if(n != 0) {
				this.tweak[0] ^= 0x87;
			}
		}

		private void CryptBlock() {
			if(this.encrypting) {
				AesCipher.EncryptBlock(this.buffer, this.encryptKeys, this.rounds);
			}
			else {
				AesCipher.DecryptBlock(this.buffer, this.decryptKeys, this.rounds);
			}
		}

		private void Process(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset, bool final) {
			if(inputCount == 0) {
				return;
			}

			// At least one full block is required, because stealing needs a full block to borrow
			// from. Zero bytes return above without touching the tweak.
			if(inputCount < BlockSize) {
				throw new System.Security.Cryptography.CryptographicException("Invalid Input.");
			}

			int nblocks = inputCount / BlockSize;
			int extra = inputCount % BlockSize;

			if(!final && extra > 0) {
				throw new System.Security.Cryptography.CryptographicException("Invalid Input.");
			}

			// With a trailing partial block, the last full block is held back for stealing, so
			// only till blocks run through the loop.
			int till = (extra == 0) ? nblocks : nblocks - 1;

			// Without a prior SetSectorNumber call, the tweak is built here from sectorNumber,
			// which starts at 0.
			if(this.tweak == null) {
				this.tweak = new byte[BlockSize];

				ComputeTweak();
			}

			int offset = 0;
			int rem = inputCount;

			for(offset = 0; offset < till && rem > 0; rem -= BlockSize, offset++) {
				Array.Copy(inputBuffer, inputOffset, buffer, 0, BlockSize);
				inputOffset += BlockSize;

				// Every SectorSize / BlockSize blocks (32 with the default 512), the sector number
				// advances and the tweak is recomputed from it instead of multiplied. SectorSize
				// must be at least 16, or this divisor is zero. sectorBlock carries over between
				// calls, so boundaries are counted from the start of the sector.
				if(this.sectorBlock >= this.SectorSize / BlockSize) {
					++this.sectorNumber;
					this.sectorBlock = 0;
					this.ComputeTweak();
				}
				++this.sectorBlock;

				for(int i = 0; i < BlockSize; i++) {
					this.buffer[i] ^= this.tweak[i];
				}

				CryptBlock();

				for(int i = 0; i < BlockSize; i++) {
					this.buffer[i] ^= this.tweak[i];
				}

				MultiplyTweak();

				Array.Copy(this.buffer, 0, outputBuffer, outputOffset, BlockSize);
				outputOffset += BlockSize;
			}

			// A call ending on a whole number of sectors advances the tweak here, so the next call
			// starts in the next sector.
			if(this.sectorBlock >= this.SectorSize / BlockSize) {
				++this.sectorNumber;
				this.sectorBlock = 0;
				this.ComputeTweak();
			}

			// Ciphertext stealing for a trailing partial block. The last full block and the extra
			// bytes are processed together. The output holds the merged full block first, then the
			// first extra bytes of the stolen block. For example, 40 bytes give one regular block,
			// then a 16-byte block and an 8-byte tail.
			if(extra > 0) {
				byte[] t = new byte[BlockSize];

				// Decryption uses the two tweaks in swapped order. The last full block needs the
				// next tweak, so the current one is saved in t and restored for the merged block.
				// Encryption uses the current tweak first and advances it afterwards.
				if(!this.encrypting) {
					Array.Copy(this.tweak, 0, t, 0, BlockSize);
					MultiplyTweak();
				}

				// This reads the last full block; the partial bytes that follow it are read at the
				// next copy.
				Array.Copy(inputBuffer, inputOffset, this.buffer, 0, BlockSize);
				inputOffset += BlockSize;

				for(int i = 0; i < BlockSize; i++) {
					this.buffer[i] ^= this.tweak[i];
				}

				CryptBlock();

				for(int i = 0; i < BlockSize; i++) {
					this.buffer[i] ^= this.tweak[i];
				}

				if(this.encrypting) {
					MultiplyTweak();
				}

				// y keeps the leading extra bytes of that result for the tail of the output. The
				// bytes of buffer past extra stay in place and fill out the merged block behind
				// the partial input.
				byte[] y = new byte[extra];
				Array.Copy(this.buffer, 0, y, 0, extra);
				Array.Copy(inputBuffer, inputOffset, this.buffer, 0, extra);

				if(!this.encrypting) {
					Array.Copy(t, 0, this.tweak, 0, BlockSize);					
				}

				for(int i = 0; i < BlockSize; i++) {
					this.buffer[i] ^= this.tweak[i];
				}

				CryptBlock();

				for(int i = 0; i < BlockSize; i++) {
					this.buffer[i] ^= this.tweak[i];
				}

				Array.Copy(this.buffer, 0, outputBuffer, outputOffset, BlockSize);
				outputOffset += BlockSize;

				Array.Copy(y, 0, outputBuffer, outputOffset, extra);
			}
		}

		public virtual bool CanReuseTransform
		{
			get { return IsReusable (); }
		}

		public virtual bool CanTransformMultipleBlocks
		{
			get { return SupportsMultipleBlocks (); }
		}

		public virtual int InputBlockSize
		{
			get { return GetInputBlockSize (); }
		}

		public virtual int OutputBlockSize
		{
			get { return GetOutputBlockSize (); }
		}


		// ICryptoTransform methods

		/// <summary>
		/// Releases the resources used by this transform.
		/// </summary>
		
		protected virtual void Dispose4 (bool disposing)
		{
			// This only sets the flag; the key schedules are left as they are.
			if (!this.disposed)
			{
				this.disposed = true;
			}
		}

		~XtsTransform()
		{
			Dispose4(false);
		}

		/// <summary>
		/// Releases all resources used by this transform.
		/// </summary>
		public void Dispose ()
		{
			Dispose4 (true);
		}
	}
#endregion
}
