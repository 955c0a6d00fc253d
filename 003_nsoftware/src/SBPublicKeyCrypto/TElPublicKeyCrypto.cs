/*
 * Drives public key encryption, decryption, signing and verification over buffers or streams,
 * either synchronously or as Begin/End pairs run on a worker thread. Public methods check the busy
 * flag, operation support and the key, decode input into FInputSpool, then call the Internal
 * methods, which run the virtual Init, Update and Final hooks; in this class those hooks throw, so
 * a subclass must override them. Output goes to FOutput or FOutputStream through WriteToOutput,
 * Base64-encoded when OutputEncoding asks for it. Async calls set FBusy, and OnThreadTerminate
 * stores the worker's results, which the End methods poll for and hand back.
 */
using System;
using System.IO;
using SBAlgorithmIdentifier;
using SBBufferUtils;
using SBConstants;
using SBCryptoProv;
using SBCryptoProvUtils;
using SBCustomCrypto;
using SBEncoding;
using SBStreams;
using SBThreading;
using SBTypes;
using SBUtils;

namespace SBPublicKeyCrypto
{
	[SBTypes.PopulateAsyncMethods(true)]
	public partial class TElPublicKeyCrypto : SBCustomCrypto.TElCustomCrypto
	{
		/// <summary>
		/// Key used by every operation; its PublicKey or SecretKey flag is checked before each
		/// call, and its FCryptoKey and FProvider are consulted when choosing a provider.
		/// </summary>
		protected internal SBPublicKeyCrypto.TElPublicKeyMaterial FKeyMaterial;

		/// <summary>
		/// Collects results in buffer mode, where WriteToOutput appends to it. In stream mode it
		/// only holds the Base64 encoder's final tail before that tail is written out.
		/// </summary>
		protected internal byte[] FOutput;

		/// <summary>
		/// Target of WriteToOutput and of the Base64 tail whenever FOutputIsStream is true.
		/// </summary>
		protected internal System.IO.Stream FOutputStream;

		/// <summary>
		/// Selects FOutputStream over FOutput. The End methods also use it to tell which form of
		/// Begin started the pending operation.
		/// </summary>
		protected internal bool FOutputIsStream;

		/// <summary>
		/// Sent to the provider context as a property. When set, detached sign and verify take the
		/// data as raw bytes and skip Base64 decoding.
		/// </summary>
		protected internal bool FInputIsHash;

		protected internal TSBPublicKeyCryptoEncoding FInputEncoding;

		protected internal TSBPublicKeyCryptoEncoding FOutputEncoding;

		/// <summary>
		/// Input decoder state. DecodeInput restarts it on every call, while the stream loops start
		/// it once and keep it across blocks.
		/// </summary>
		protected internal TSBBase64Context FInB64Ctx;

		/// <summary>
		/// Output encoder state. Each Internal method starts it before its hooks run and finalizes
		/// it afterwards, so every WriteToOutput in between shares one encoding run.
		/// </summary>
		protected internal TSBBase64Context FOutB64Ctx;

		/// <summary>
		/// Holds decoded input, or in detached verification the decoded signature, for the hooks.
		/// The stream loops reuse it as a per-block decode buffer, so its contents change from
		/// block to block.
		/// </summary>
		protected internal byte[] FInputSpool;

		/// <summary>
		/// True from a Begin call until the matching End or CancelAsyncOperation. While it is set,
		/// setters do nothing and synchronous calls throw.
		/// </summary>
		protected internal bool FBusy;

		/// <summary>
		/// Set by OnThreadTerminate once the worker's results are stored; the End methods and
		/// CancelAsyncOperation poll it.
		/// </summary>
		protected internal bool FAsyncOperationFinished;

		protected internal TSBAsyncOperationFinishedEvent FOnAsyncOperationFinished;

		protected internal SBCryptoProv.TElCustomCryptoProvider FCryptoProvider = null;

		protected internal SBCryptoProv.TElCustomCryptoProviderManager FCryptoProviderManager = null;

		/// <summary>
		/// Provider context. When it exists, SetInputIsHash and SetHashAlgorithm also write into it
		/// and GetHashAlgorithm reads from it; Reset and Destroy release it.
		/// </summary>
		protected internal SBCryptoProv.TElCustomCryptoContext FContext;

		protected internal bool FAsyncOperationSucceeded;

		protected internal string FAsyncOperationError;

		/// <summary>
		/// Records which Begin method started the pending work, so that only the matching End
		/// method is accepted.
		/// </summary>
		protected internal TSBPublicKeyOperation FAsyncOperation;

		protected internal TSBPublicKeyVerificationResult FVerificationResult;

		protected internal SBThreading.TElThread FWorkingThread;

		/// <summary>
		/// Hash algorithm id used while no context exists; SetHashAlgorithm also pushes it into an
		/// existing context as an OID.
		/// </summary>
		protected internal int FHashAlg;

		/// <summary>
		/// Adds two entries to Params: the input-is-hash flag as a buffer and FHashAlg converted to
		/// its OID. These come from the same fields that SetInputIsHash and SetHashAlgorithm push
		/// into an existing FContext. Overrides can add further properties.
		/// </summary>
		protected internal virtual void AdjustContextProps(SBCryptoProv.TElCPParameters Params)
		{
			Params.Add(SBCryptoProv.__Global.SB_CTXPROP_INPUT_IS_HASH, SBCryptoProvUtils.__Global.GetBufferFromBool(FInputIsHash), 0);
			Params.Add(SBCryptoProv.__Global.SB_CTXPROP_HASH_ALGORITHM, SBConstants.__Global.GetOIDByHashAlgorithm(FHashAlg), 0);
		}

		/// <summary>
		/// Does nothing in this class.
		/// </summary>
		protected internal virtual void SaveContextProps()
		{
		}

		/// <summary>
		/// Replaces FInputSpool with the given bytes. They are decoded from Base64 when
		/// InputEncoding is Base64 and copied unchanged otherwise. The decoder is restarted each
		/// time, so each call handles one complete message on its own. Invalid Base64 throws
		/// EElPublicKeyCryptoError.
		/// </summary>
		protected internal void DecodeInput(byte[] InData, int InIndex, int InSize)
		{
			if (FInputEncoding == SBPublicKeyCrypto.TSBPublicKeyCryptoEncoding.pkeBinary)
			{
				// The spool is set to exactly InSize bytes, so nothing from an earlier call
				// remains past the new data.
				SBUtils.__Global.SetLength(ref FInputSpool, InSize);
				SBBufferUtils.__Global.SBMove(InData, InIndex, FInputSpool, 0, InSize);
			}
			else
			{
				// Restarting here drops any decoder state left by a stream operation or an earlier
				// signature decode.
				SBEncoding.__Global.B64InitializeDecoding(ref FInB64Ctx);
				int a;
				a = 0;
				// First pass, with a starting at 0, obtains in a the size the decoded output
				// needs. The spool is sized to a, and the same input is then decoded again into
				// it.
				SBEncoding.__Global.B64Decode(ref FInB64Ctx, InData, InIndex, InSize, ref FInputSpool, 0, ref a);
				SBUtils.__Global.SetLength(ref FInputSpool, a);
				// The second pass writes the decoded bytes; false means the text is not valid
				// Base64.
				if (!(SBEncoding.__Global.B64Decode(ref FInB64Ctx, InData, InIndex, InSize, ref FInputSpool, 0, ref a)))
				{
					throw new SBPublicKeyCrypto.EElPublicKeyCryptoError("Invalid Base64 encoding");
				}

				int b;
				bool c;
				b = 0;
				// Finalizing emits whatever the decoder still holds after the main pass. b reports
				// how many more bytes that needs. When b is positive, the spool grows to a + b and
				// the call repeats to write them after the first a bytes.
				c = SBEncoding.__Global.B64FinalizeDecoding(ref FInB64Ctx, ref FInputSpool, a, ref b);
				if (b > 0)
				{
					SBUtils.__Global.SetLength(ref FInputSpool, a + b);
					c = SBEncoding.__Global.B64FinalizeDecoding(ref FInB64Ctx, ref FInputSpool, a, ref b);
				}

				// c holds the outcome of the last finalize call; false is reported as invalid
				// Base64, just like a failure in the main pass.
				if (!(c))
				{
					throw new SBPublicKeyCrypto.EElPublicKeyCryptoError("Invalid Base64 encoding");
				}

			}

		}

		/// <summary>
		/// Copies Success, ErrorMessage and VerificationResult from the finished worker thread,
		/// then raises OnAsyncOperationFinished with the success flag. The handler runs before
		/// FAsyncOperationFinished is set, so inside it AsyncOperationFinished still reads false.
		/// FWorkingThread is cleared last; FBusy is left for the End methods or
		/// CancelAsyncOperation to clear.
		/// </summary>
		protected internal void OnThreadTerminate(System.Object Sender)
		{
			FAsyncOperationSucceeded = (FWorkingThread as SBPublicKeyCrypto.TElPublicKeyCryptoWorkingThread).Success;
			FAsyncOperationError = (FWorkingThread as SBPublicKeyCrypto.TElPublicKeyCryptoWorkingThread).ErrorMessage;
			FVerificationResult = (FWorkingThread as SBPublicKeyCrypto.TElPublicKeyCryptoWorkingThread).VerificationResult;
			if (FOnAsyncOperationFinished != null)
				FOnAsyncOperationFinished(this, FAsyncOperationSucceeded);
			FAsyncOperationFinished = true;
			FWorkingThread = null;
		}

		/// <summary>
		/// Encrypts all of FInputSpool in one Init, Update, Final run. FOutput is emptied first
		/// because WriteToOutput appends to it, and the encoder is reset so the hooks' writes are
		/// encoded from a clean state. EncryptFinal sits in a finally block, so it runs even when
		/// EncryptUpdate throws; that exception still propagates.
		/// </summary>
		protected internal void InternalEncrypt()
		{
			SBUtils.__Global.SetLength(ref FOutput, 0);
			if (FOutputEncoding == SBPublicKeyCrypto.TSBPublicKeyCryptoEncoding.pkeBase64)
			{
				SBEncoding.__Global.B64InitializeEncoding(ref FOutB64Ctx, 0, SBTypes.TSBEOLMarker.emNone, false);
			}

			this.EncryptInit();
			try
			{
				// A null spool is passed with size 0, so empty input still goes through
				// EncryptUpdate.
				EncryptUpdate(FInputSpool, 0, (FInputSpool != null) ? FInputSpool.Length : 0);
			}
			finally
			{
				this.EncryptFinal();
			}

			// After Final, the encoder may still hold bytes that do not yet form a full output
			// group. The first finalize call reports the tail size in b. FOutput then grows from a
			// to a + b, and the second call writes the tail after the existing output.
			if (FOutputEncoding == SBPublicKeyCrypto.TSBPublicKeyCryptoEncoding.pkeBase64)
			{
				int a;
				int b;
				b = 0;
				SBEncoding.__Global.B64FinalizeEncoding(ref FOutB64Ctx, ref FOutput, (FOutput != null) ? FOutput.Length : 0, ref b);
				a = (FOutput != null) ? FOutput.Length : 0;
				SBUtils.__Global.SetLength(ref FOutput, a + b);
				SBEncoding.__Global.B64FinalizeEncoding(ref FOutB64Ctx, ref FOutput, a, ref b);
				// In stream mode WriteToOutput has already sent the encoded body to OutStream, so
				// FOutput holds only the tail here. The tail is written and FOutput emptied.
				if (FOutputIsStream)
				{
					SBStreams.__Global.StreamWrite(FOutputStream, FOutput, 0, (FOutput != null) ? FOutput.Length : 0);
					SBUtils.__Global.SetLength(ref FOutput, 0);
				}

			}

		}

		/// <summary>
		/// Reads up to Count bytes into one temporary buffer; a Count of 0 means all remaining
		/// bytes, for example 1000 left gives Count 1000. Only the a bytes actually read are
		/// decoded into FInputSpool. The buffer form then runs with output sent to OutStream, so
		/// the whole input is held in memory at once.
		/// </summary>
		protected internal void InternalEncrypt(System.IO.Stream InStream, System.IO.Stream OutStream, int Count = 0)
		{
			int a;
			byte[] b;
			FOutputStream = OutStream;
			FOutputIsStream = true;
			if (Count == 0)
				Count = (int)SBStreams.__Global.StreamBytesRemaining(InStream);
			b = null;
			SBUtils.__Global.SetLength(ref b, Count);
			a = SBStreams.__Global.StreamReadAvailable(InStream, b, 0, Count);
			this.DecodeInput(b, 0, a);
			// The raw copy is freed before encrypting because the decoded form now lives in
			// FInputSpool.
			SBUtils.__Global.ReleaseArray(ref b);
			this.InternalEncrypt();
		}

		/// <summary>
		/// Same steps as the buffer form of InternalEncrypt, driving the Decrypt hooks and
		/// finishing the Base64 tail the same way.
		/// </summary>
		protected internal void InternalDecrypt()
		{
			SBUtils.__Global.SetLength(ref FOutput, 0);
			if (FOutputEncoding == SBPublicKeyCrypto.TSBPublicKeyCryptoEncoding.pkeBase64)
			{
				SBEncoding.__Global.B64InitializeEncoding(ref FOutB64Ctx, 0, SBTypes.TSBEOLMarker.emNone, false);
			}

			this.DecryptInit();
			try
			{
				DecryptUpdate(FInputSpool, 0, (FInputSpool != null) ? FInputSpool.Length : 0);
			}
			finally
			{
				this.DecryptFinal();
			}

			if (FOutputEncoding == SBPublicKeyCrypto.TSBPublicKeyCryptoEncoding.pkeBase64)
			{
				int a;
				int b;
				b = 0;
				SBEncoding.__Global.B64FinalizeEncoding(ref FOutB64Ctx, ref FOutput, (FOutput != null) ? FOutput.Length : 0, ref b);
				a = (FOutput != null) ? FOutput.Length : 0;
				SBUtils.__Global.SetLength(ref FOutput, a + b);
				SBEncoding.__Global.B64FinalizeEncoding(ref FOutB64Ctx, ref FOutput, a, ref b);
				if (FOutputIsStream)
				{
					SBStreams.__Global.StreamWrite(FOutputStream, FOutput, 0, (FOutput != null) ? FOutput.Length : 0);
					SBUtils.__Global.SetLength(ref FOutput, 0);
				}

			}

		}

		/// <summary>
		/// Built like the stream form of InternalEncrypt: the entire input is read and decoded
		/// before DecryptInit runs.
		/// </summary>
		protected internal void InternalDecrypt(System.IO.Stream InStream, System.IO.Stream OutStream, int Count = 0)
		{
			int a;
			byte[] b;
			FOutputStream = OutStream;
			FOutputIsStream = true;
			if (Count == 0)
				Count = (int)SBStreams.__Global.StreamBytesRemaining(InStream);
			b = null;
			SBUtils.__Global.SetLength(ref b, Count);
			a = SBStreams.__Global.StreamReadAvailable(InStream, b, 0, Count);
			this.DecodeInput(b, 0, a);
			SBUtils.__Global.ReleaseArray(ref b);
			this.InternalDecrypt();
		}

		/// <summary>
		/// Signs FInputSpool in one run in non-detached mode. SignFinal is in a finally block so
		/// the signer is finished even if SignUpdate throws. The Base64 tail is handled as in
		/// InternalEncrypt.
		/// </summary>
		protected internal void InternalSign()
		{
			SBUtils.__Global.SetLength(ref FOutput, 0);
			if (FOutputEncoding == SBPublicKeyCrypto.TSBPublicKeyCryptoEncoding.pkeBase64)
			{
				SBEncoding.__Global.B64InitializeEncoding(ref FOutB64Ctx, 0, SBTypes.TSBEOLMarker.emNone, false);
			}

			this.SignInit(false);
			try
			{
				SignUpdate(FInputSpool, 0, (FInputSpool != null) ? FInputSpool.Length : 0);
			}
			finally
			{
				this.SignFinal();
			}

			if (FOutputEncoding == SBPublicKeyCrypto.TSBPublicKeyCryptoEncoding.pkeBase64)
			{
				int a;
				int b;
				b = 0;
				SBEncoding.__Global.B64FinalizeEncoding(ref FOutB64Ctx, ref FOutput, (FOutput != null) ? FOutput.Length : 0, ref b);
				a = (FOutput != null) ? FOutput.Length : 0;
				SBUtils.__Global.SetLength(ref FOutput, a + b);
				SBEncoding.__Global.B64FinalizeEncoding(ref FOutB64Ctx, ref FOutput, a, ref b);
				if (FOutputIsStream)
				{
					SBStreams.__Global.StreamWrite(FOutputStream, FOutput, 0, (FOutput != null) ? FOutput.Length : 0);
					SBUtils.__Global.SetLength(ref FOutput, 0);
				}

			}

		}

		/// <summary>
		/// Unlike the stream forms of encrypt and decrypt, this method streams its input. It reads
		/// blocks of at most SB_PKC_BUFFER_SIZE bytes and feeds each to SignUpdate, keeping one
		/// Base64 decoder across blocks so a group split between two reads still decodes.
		/// SignFinal, release of the block buffer and the output Base64 tail all happen in the
		/// finally block.
		/// </summary>
		protected internal void InternalSign(System.IO.Stream InStream, System.IO.Stream OutStream, int Count = 0)
		{
			int a, b;
			byte[] c = null;
			if (Count == 0)
				Count = (int)SBStreams.__Global.StreamBytesRemaining(InStream);
			// The estimate gets no buffer, only the byte count, and its return value is not used.
			EstimateOutputSize(null, 0, Count, SBPublicKeyCrypto.TSBPublicKeyOperation.pkoSign);
			FOutputStream = OutStream;
			FOutputIsStream = true;
			// The input decoder starts once here, not per block, because Base64 groups can cross
			// block boundaries.
			if (FInputEncoding == SBPublicKeyCrypto.TSBPublicKeyCryptoEncoding.pkeBase64)
			{
				SBEncoding.__Global.B64InitializeDecoding(ref FInB64Ctx);
			}

			if (FOutputEncoding == SBPublicKeyCrypto.TSBPublicKeyCryptoEncoding.pkeBase64)
			{
				SBEncoding.__Global.B64InitializeEncoding(ref FOutB64Ctx, 0, SBTypes.TSBEOLMarker.emNone, false);
			}

			this.SignInit(false);
			SBUtils.__Global.SetLength(ref c, __Global.SB_PKC_BUFFER_SIZE);
			try
			{
				while (Count > 0)
				{
					// Asks for the smaller of the block size and the bytes still wanted. If the
					// block size were 4096 and Count 10000, reads would ask for 4096, 4096, then
					// 1808.
					a = SBStreams.__Global.StreamReadAvailable(InStream, c, 0, (int)SBUtils.__Global.Min((long)((c != null) ? c.Length : 0), (long)Count));
					if (FInputEncoding == SBPublicKeyCrypto.TSBPublicKeyCryptoEncoding.pkeBase64)
					{
						b = 0;
						// Same two-pass sizing as DecodeInput, but the decoder continues from the
						// previous block. FInputSpool is overwritten every block, so SignUpdate
						// sees only this block's decoded bytes, which may be zero.
						SBEncoding.__Global.B64Decode(ref FInB64Ctx, c, 0, a, ref FInputSpool, 0, ref b);
						SBUtils.__Global.SetLength(ref FInputSpool, b);
						if (!(SBEncoding.__Global.B64Decode(ref FInB64Ctx, c, 0, a, ref FInputSpool, 0, ref b)))
						{
							throw new SBPublicKeyCrypto.EElPublicKeyCryptoError("Invalid Base64 encoding");
						}

						this.SignUpdate(FInputSpool, 0, b);
					}
					else
					{
						this.SignUpdate(c, 0, a);
					}

					// Count drops by raw bytes read, so with Base64 input it counts encoded
					// characters, not decoded bytes.
					Count -= a;
				}

				// Characters still held by the decoder after the last block are decoded here, and
				// SignUpdate runs only when that yields bytes.
				if (FInputEncoding == SBPublicKeyCrypto.TSBPublicKeyCryptoEncoding.pkeBase64)
				{
					b = 0;
					// Sizing pass at offset 0: b reports the length, the spool is set to it, then
					// the second call writes the bytes.
					SBEncoding.__Global.B64FinalizeDecoding(ref FInB64Ctx, ref FInputSpool, 0, ref b);
					SBUtils.__Global.SetLength(ref FInputSpool, b);
					if (!(SBEncoding.__Global.B64FinalizeDecoding(ref FInB64Ctx, ref FInputSpool, 0, ref b)))
					{
						throw new SBPublicKeyCrypto.EElPublicKeyCryptoError("Invalid Base64 encoding");
					}

					if (b > 0)
					{
						this.SignUpdate(FInputSpool, 0, b);
					}

				}

			}
			finally
			{
				// Runs whether or not the loop threw, so the signer is finished before the buffer
				// is released.
				this.SignFinal();
				SBUtils.__Global.ReleaseArray(ref c);
				// SignFinal's data has already reached OutStream through WriteToOutput. Only the
				// encoder's tail remains; FOutput serves as scratch for it, and it is written only
				// when non-empty.
				if (FOutputEncoding == SBPublicKeyCrypto.TSBPublicKeyCryptoEncoding.pkeBase64)
				{
					b = 0;
					SBEncoding.__Global.B64FinalizeEncoding(ref FOutB64Ctx, ref FOutput, 0, ref b);
					SBUtils.__Global.SetLength(ref FOutput, b);
					if (b > 0)
					{
						SBUtils.__Global.SetLength(ref FOutput, b);
						SBEncoding.__Global.B64FinalizeEncoding(ref FOutB64Ctx, ref FOutput, 0, ref b);
						SBStreams.__Global.StreamWrite(FOutputStream, FOutput, 0, b);
					}

				}

			}

		}

		/// <summary>
		/// Detached signing of FInputSpool with SignInit(true). SignDetached fills the spool raw
		/// when InputIsHash is set and decoded otherwise. Output handling matches InternalSign.
		/// </summary>
		protected internal void InternalSignDetached()
		{
			SBUtils.__Global.SetLength(ref FOutput, 0);
			if (FOutputEncoding == SBPublicKeyCrypto.TSBPublicKeyCryptoEncoding.pkeBase64)
			{
				SBEncoding.__Global.B64InitializeEncoding(ref FOutB64Ctx, 0, SBTypes.TSBEOLMarker.emNone, false);
			}

			this.SignInit(true);
			try
			{
				SignUpdate(FInputSpool, 0, (FInputSpool != null) ? FInputSpool.Length : 0);
			}
			finally
			{
				this.SignFinal();
			}

			if (FOutputEncoding == SBPublicKeyCrypto.TSBPublicKeyCryptoEncoding.pkeBase64)
			{
				int a;
				int b;
				b = 0;
				SBEncoding.__Global.B64FinalizeEncoding(ref FOutB64Ctx, ref FOutput, (FOutput != null) ? FOutput.Length : 0, ref b);
				a = (FOutput != null) ? FOutput.Length : 0;
				SBUtils.__Global.SetLength(ref FOutput, a + b);
				SBEncoding.__Global.B64FinalizeEncoding(ref FOutB64Ctx, ref FOutput, a, ref b);
				if (FOutputIsStream)
				{
					SBStreams.__Global.StreamWrite(FOutputStream, FOutput, 0, (FOutput != null) ? FOutput.Length : 0);
					SBUtils.__Global.SetLength(ref FOutput, 0);
				}

			}

		}

		/// <summary>
		/// Same block loop as the stream form of InternalSign, in detached mode. Base64 decoding of
		/// the input applies only when InputIsHash is false; a hash is always read as raw bytes,
		/// whatever InputEncoding says.
		/// </summary>
		protected internal void InternalSignDetached(System.IO.Stream InStream, System.IO.Stream OutStream, int Count = 0)
		{
			int a, b;
			byte[] c = null;
			if (Count == 0)
				Count = (int)SBStreams.__Global.StreamBytesRemaining(InStream);
			EstimateOutputSize(null, 0, Count, SBPublicKeyCrypto.TSBPublicKeyOperation.pkoSignDetached);
			FOutputStream = OutStream;
			FOutputIsStream = true;
			// The same condition gates decoder start, per-block decoding and the final flush, so
			// all three stay consistent.
			if ((!(FInputIsHash) && FInputEncoding == SBPublicKeyCrypto.TSBPublicKeyCryptoEncoding.pkeBase64))
			{
				SBEncoding.__Global.B64InitializeDecoding(ref FInB64Ctx);
			}

			// FOutput is emptied because the output tail is built in it in the finally block.
			SBUtils.__Global.SetLength(ref FOutput, 0);
			if (FOutputEncoding == SBPublicKeyCrypto.TSBPublicKeyCryptoEncoding.pkeBase64)
			{
				SBEncoding.__Global.B64InitializeEncoding(ref FOutB64Ctx, 0, SBTypes.TSBEOLMarker.emNone, false);
			}

			this.SignInit(true);
			SBUtils.__Global.SetLength(ref c, __Global.SB_PKC_BUFFER_SIZE);
			try
			{
				while (Count > 0)
				{
					a = SBStreams.__Global.StreamReadAvailable(InStream, c, 0, (int)SBUtils.__Global.Min((long)((c != null) ? c.Length : 0), (long)Count));
					if ((!(FInputIsHash) && FInputEncoding == SBPublicKeyCrypto.TSBPublicKeyCryptoEncoding.pkeBase64))
					{
						b = 0;
						SBEncoding.__Global.B64Decode(ref FInB64Ctx, c, 0, a, ref FInputSpool, 0, ref b);
						SBUtils.__Global.SetLength(ref FInputSpool, b);
						if (!(SBEncoding.__Global.B64Decode(ref FInB64Ctx, c, 0, a, ref FInputSpool, 0, ref b)))
						{
							throw new SBPublicKeyCrypto.EElPublicKeyCryptoError("Invalid Base64 encoding");
						}

						this.SignUpdate(FInputSpool, 0, b);
					}
					else
					{
						this.SignUpdate(c, 0, a);
					}

					Count -= a;
				}

				// Flushes the input decoder only when it was used, so raw hash input has no flush
				// step.
				if ((!(FInputIsHash) && FInputEncoding == SBPublicKeyCrypto.TSBPublicKeyCryptoEncoding.pkeBase64))
				{
					b = 0;
					SBEncoding.__Global.B64FinalizeDecoding(ref FInB64Ctx, ref FInputSpool, 0, ref b);
					SBUtils.__Global.SetLength(ref FInputSpool, b);
					if (!(SBEncoding.__Global.B64FinalizeDecoding(ref FInB64Ctx, ref FInputSpool, 0, ref b)))
					{
						throw new SBPublicKeyCrypto.EElPublicKeyCryptoError("Invalid Base64 encoding");
					}

					if (b > 0)
					{
						this.SignUpdate(FInputSpool, 0, b);
					}

				}

			}
			finally
			{
				this.SignFinal();
				SBUtils.__Global.ReleaseArray(ref c);
				if (FOutputEncoding == SBPublicKeyCrypto.TSBPublicKeyCryptoEncoding.pkeBase64)
				{
					b = 0;
					// Sizing call for the output tail; FOutput is resized and written only when b
					// is positive.
					SBEncoding.__Global.B64FinalizeEncoding(ref FOutB64Ctx, ref FOutput, 0, ref b);
					if (b > 0)
					{
						SBUtils.__Global.SetLength(ref FOutput, b);
						SBEncoding.__Global.B64FinalizeEncoding(ref FOutB64Ctx, ref FOutput, 0, ref b);
						SBStreams.__Global.StreamWrite(FOutputStream, FOutput, 0, b);
					}

				}

			}

		}

		/// <summary>
		/// Non-detached verification of FInputSpool. If VerifyInit throws
		/// EElCryptoProviderInvalidSignatureError, the method returns pkvrInvalidSignature at once,
		/// before any data is fed; any other exception propagates. Otherwise the result comes from
		/// VerifyFinal in a finally block. If VerifyUpdate throws, that result is dropped and the
		/// exception propagates. Output from the verifier is Base64-finished as in InternalEncrypt.
		/// </summary>
		protected internal TSBPublicKeyVerificationResult InternalVerify()
		{
			SBUtils.__Global.SetLength(ref FOutput, 0);
			if (FOutputEncoding == SBPublicKeyCrypto.TSBPublicKeyCryptoEncoding.pkeBase64)
			{
				SBEncoding.__Global.B64InitializeEncoding(ref FOutB64Ctx, 0, SBTypes.TSBEOLMarker.emNone, false);
			}

			TSBPublicKeyVerificationResult __local_result;
			try
			{
				// No separate signature is passed in non-detached mode.
				VerifyInit(false, null, 0, 0);
			}
			catch (SBCryptoProv.EElCryptoProviderInvalidSignatureError )
			{
				__local_result = SBPublicKeyCrypto.TSBPublicKeyVerificationResult.pkvrInvalidSignature;
				return __local_result;
			}
			catch (Exception )
			{
				throw;
			}

			try
			{
				VerifyUpdate(FInputSpool, 0, (FInputSpool != null) ? FInputSpool.Length : 0);
			}
			finally
			{
				__local_result = this.VerifyFinal();
			}

			if (FOutputEncoding == SBPublicKeyCrypto.TSBPublicKeyCryptoEncoding.pkeBase64)
			{
				int a;
				int b;
				b = 0;
				SBEncoding.__Global.B64FinalizeEncoding(ref FOutB64Ctx, ref FOutput, (FOutput != null) ? FOutput.Length : 0, ref b);
				a = (FOutput != null) ? FOutput.Length : 0;
				SBUtils.__Global.SetLength(ref FOutput, a + b);
				SBEncoding.__Global.B64FinalizeEncoding(ref FOutB64Ctx, ref FOutput, a, ref b);
				if (FOutputIsStream)
				{
					SBStreams.__Global.StreamWrite(FOutputStream, FOutput, 0, (FOutput != null) ? FOutput.Length : 0);
					SBUtils.__Global.SetLength(ref FOutput, 0);
				}

			}

			return __local_result;
		}

		/// <summary>
		/// Streams the input through VerifyUpdate with the same block loop as the stream form of
		/// InternalSign. Here VerifyInit is called without a catch, so an invalid-signature error
		/// from it propagates rather than becoming pkvrInvalidSignature. VerifyFinal supplies the
		/// result in the finally block, before the buffer is released and the output tail written.
		/// </summary>
		protected internal TSBPublicKeyVerificationResult InternalVerify(System.IO.Stream InStream, System.IO.Stream OutStream, int Count = 0)
		{
			int a, b;
			byte[] c = null;
			if (Count == 0)
				Count = (int)SBStreams.__Global.StreamBytesRemaining(InStream);
			FOutputStream = OutStream;
			FOutputIsStream = true;
			if (FInputEncoding == SBPublicKeyCrypto.TSBPublicKeyCryptoEncoding.pkeBase64)
			{
				SBEncoding.__Global.B64InitializeDecoding(ref FInB64Ctx);
			}

			if (FOutputEncoding == SBPublicKeyCrypto.TSBPublicKeyCryptoEncoding.pkeBase64)
			{
				SBEncoding.__Global.B64InitializeEncoding(ref FOutB64Ctx, 0, SBTypes.TSBEOLMarker.emNone, false);
			}

			VerifyInit(false, null, 0, 0);
			SBUtils.__Global.SetLength(ref c, __Global.SB_PKC_BUFFER_SIZE);
			TSBPublicKeyVerificationResult __local_result;
			try
			{
				// Same block reading and incremental decoding as the stream form of InternalSign,
				// with VerifyUpdate in place of SignUpdate.
				while (Count > 0)
				{
					a = SBStreams.__Global.StreamReadAvailable(InStream, c, 0, (int)SBUtils.__Global.Min((long)((c != null) ? c.Length : 0), (long)Count));
					if (FInputEncoding == SBPublicKeyCrypto.TSBPublicKeyCryptoEncoding.pkeBase64)
					{
						b = 0;
						SBEncoding.__Global.B64Decode(ref FInB64Ctx, c, 0, a, ref FInputSpool, 0, ref b);
						SBUtils.__Global.SetLength(ref FInputSpool, b);
						if (!(SBEncoding.__Global.B64Decode(ref FInB64Ctx, c, 0, a, ref FInputSpool, 0, ref b)))
						{
							throw new SBPublicKeyCrypto.EElPublicKeyCryptoError("Invalid Base64 encoding");
						}

						VerifyUpdate(FInputSpool, 0, b);
					}
					else
					{
						VerifyUpdate(c, 0, a);
					}

					Count -= a;
				}

				if (FInputEncoding == SBPublicKeyCrypto.TSBPublicKeyCryptoEncoding.pkeBase64)
				{
					b = 0;
					SBEncoding.__Global.B64FinalizeDecoding(ref FInB64Ctx, ref FInputSpool, 0, ref b);
					SBUtils.__Global.SetLength(ref FInputSpool, b);
					if (!(SBEncoding.__Global.B64FinalizeDecoding(ref FInB64Ctx, ref FInputSpool, 0, ref b)))
					{
						throw new SBPublicKeyCrypto.EElPublicKeyCryptoError("Invalid Base64 encoding");
					}

					if (b > 0)
					{
						VerifyUpdate(FInputSpool, 0, b);
					}

				}

			}
			finally
			{
				// Taken before the cleanup below, so the result is stored even when the output
				// tail is written afterwards.
				__local_result = VerifyFinal();
				SBUtils.__Global.ReleaseArray(ref c);
				if (FOutputEncoding == SBPublicKeyCrypto.TSBPublicKeyCryptoEncoding.pkeBase64)
				{
					b = 0;
					SBEncoding.__Global.B64FinalizeEncoding(ref FOutB64Ctx, ref FOutput, 0, ref b);
					if (b > 0)
					{
						SBUtils.__Global.SetLength(ref FOutput, b);
						SBEncoding.__Global.B64FinalizeEncoding(ref FOutB64Ctx, ref FOutput, 0, ref b);
						SBStreams.__Global.StreamWrite(FOutputStream, FOutput, 0, b);
					}

				}

			}

			return __local_result;
		}

		/// <summary>
		/// Feeds FInputSpool to VerifyUpdate and returns VerifyFinal's result. It makes no
		/// VerifyInit call. The caller must already have run VerifyInit with the signature, as
		/// VerifyDetached and BeginVerifyDetached do, before the spool was refilled with the data.
		/// </summary>
		protected internal TSBPublicKeyVerificationResult InternalVerifyDetached()
		{
			TSBPublicKeyVerificationResult __local_result;
			try
			{
				VerifyUpdate(FInputSpool, 0, (FInputSpool != null) ? FInputSpool.Length : 0);
			}
			finally
			{
				__local_result = this.VerifyFinal();
			}

			return __local_result;
		}

		/// <summary>
		/// Streaming detached verification. The whole signature is read first, decoded by
		/// DecodeInput and handed to VerifyInit; the data stream then goes through the block loop.
		/// InCount and SigCount of 0 each mean all remaining bytes of their stream.
		/// </summary>
		protected internal TSBPublicKeyVerificationResult InternalVerifyDetached(System.IO.Stream InStream, System.IO.Stream SigStream, int InCount = 0, int SigCount = 0)
		{
			int a, b;
			byte[] c = null;
			if (InCount == 0)
				InCount = (int)SBStreams.__Global.StreamBytesRemaining(InStream);
			if (SigCount == 0)
				SigCount = (int)SBStreams.__Global.StreamBytesRemaining(SigStream);
			SBUtils.__Global.SetLength(ref c, SigCount);
			SBStreams.__Global.StreamRead(SigStream, c, 0, SigCount);
			// The signature is decoded by InputEncoding regardless of InputIsHash; only the data
			// side looks at InputIsHash.
			this.DecodeInput(c, 0, SigCount);
			// DecodeInput finalized FInB64Ctx while decoding the signature, so the decoder is
			// restarted before any data is decoded.
			if ((!(FInputIsHash) && FInputEncoding == SBPublicKeyCrypto.TSBPublicKeyCryptoEncoding.pkeBase64))
			{
				SBEncoding.__Global.B64InitializeDecoding(ref FInB64Ctx);
			}

			// The decoded signature is passed from FInputSpool, which the loop below overwrites
			// with data blocks. VerifyInit must therefore take what it needs from the signature
			// before returning.
			VerifyInit(true, FInputSpool, 0, (FInputSpool != null) ? FInputSpool.Length : 0);
			bool d;
			// d fixes once whether data blocks are Base64-decoded, using the same test as the
			// decoder restart above.
			d = (!(FInputIsHash) && FInputEncoding == SBPublicKeyCrypto.TSBPublicKeyCryptoEncoding.pkeBase64);
			// The buffer that held the raw signature is resized to the block size and reused for
			// data reads.
			SBUtils.__Global.SetLength(ref c, __Global.SB_PKC_BUFFER_SIZE);
			TSBPublicKeyVerificationResult __local_result;
			try
			{
				while (InCount > 0)
				{
					a = SBStreams.__Global.StreamReadAvailable(InStream, c, 0, (int)SBUtils.__Global.Min((long)((c != null) ? c.Length : 0), (long)InCount));
					if (d)
					{
						b = 0;
						SBEncoding.__Global.B64Decode(ref FInB64Ctx, c, 0, a, ref FInputSpool, 0, ref b);
						SBUtils.__Global.SetLength(ref FInputSpool, b);
						if (!(SBEncoding.__Global.B64Decode(ref FInB64Ctx, c, 0, a, ref FInputSpool, 0, ref b)))
						{
							throw new SBPublicKeyCrypto.EElPublicKeyCryptoError("Invalid Base64 encoding");
						}

						VerifyUpdate(FInputSpool, 0, b);
					}
					else
					{
						VerifyUpdate(c, 0, a);
					}

					InCount -= a;
				}

				if (d)
				{
					b = 0;
					SBEncoding.__Global.B64FinalizeDecoding(ref FInB64Ctx, ref FInputSpool, 0, ref b);
					SBUtils.__Global.SetLength(ref FInputSpool, b);
					if (!(SBEncoding.__Global.B64FinalizeDecoding(ref FInB64Ctx, ref FInputSpool, 0, ref b)))
					{
						throw new SBPublicKeyCrypto.EElPublicKeyCryptoError("Invalid Base64 encoding");
					}

					if (b > 0)
					{
						VerifyUpdate(FInputSpool, 0, b);
					}

				}

			}
			finally
			{
				// VerifyFinal runs even if reading or decoding threw; its result is returned only
				// when the loop completed.
				__local_result = VerifyFinal();
				SBUtils.__Global.ReleaseArray(ref c);
			}

			return __local_result;
		}

		/// <summary>
		/// Starts a signature; Detached chooses detached mode. This hook and the other Init,
		/// Update, Final and EstimateOutputSize hooks below throw "Unsupported operation" here, so
		/// a subclass needs its own override for each operation it offers.
		/// </summary>
		protected internal virtual void SignInit(bool Detached)
		{
			throw new SBPublicKeyCrypto.EElPublicKeyCryptoError("Unsupported operation");
		}

		/// <summary>
		/// The stream paths call this once per block, with sizes down to 0 when a Base64 block
		/// decodes to nothing, so overrides must accept any number of calls of any size.
		/// </summary>
		protected internal virtual void SignUpdate(byte[] Buffer, int Index, int Size)
		{
			throw new SBPublicKeyCrypto.EElPublicKeyCryptoError("Unsupported operation");
		}

		protected internal virtual void SignFinal()
		{
			throw new SBPublicKeyCrypto.EElPublicKeyCryptoError("Unsupported operation");
		}

		protected internal virtual void EncryptInit()
		{
			throw new SBPublicKeyCrypto.EElPublicKeyCryptoError("Unsupported operation");
		}

		protected internal virtual void EncryptUpdate(byte[] Buffer, int Index, int Size)
		{
			throw new SBPublicKeyCrypto.EElPublicKeyCryptoError("Unsupported operation");
		}

		protected internal virtual void EncryptFinal()
		{
			throw new SBPublicKeyCrypto.EElPublicKeyCryptoError("Unsupported operation");
		}

		protected internal virtual void DecryptInit()
		{
			throw new SBPublicKeyCrypto.EElPublicKeyCryptoError("Unsupported operation");
		}

		protected internal virtual void DecryptUpdate(byte[] Buffer, int Index, int Size)
		{
			throw new SBPublicKeyCrypto.EElPublicKeyCryptoError("Unsupported operation");
		}

		protected internal virtual void DecryptFinal()
		{
			throw new SBPublicKeyCrypto.EElPublicKeyCryptoError("Unsupported operation");
		}

		/// <summary>
		/// In detached mode Signature is the decoded signature in FInputSpool, which callers
		/// overwrite with data after this returns; non-detached paths pass null and 0.
		/// InternalVerify and VerifyDetached turn an EElCryptoProviderInvalidSignatureError thrown
		/// here into pkvrInvalidSignature.
		/// </summary>
		protected internal virtual void VerifyInit(bool Detached, byte[] Signature, int Index, int SigSize)
		{
			throw new SBPublicKeyCrypto.EElPublicKeyCryptoError("Unsupported operation");
		}

		protected internal virtual void VerifyUpdate(byte[] Buffer, int Index, int Size)
		{
			throw new SBPublicKeyCrypto.EElPublicKeyCryptoError("Unsupported operation");
		}

		/// <summary>
		/// The verify paths return its value and call it from finally blocks, so it can run after a
		/// failed update.
		/// </summary>
		protected internal virtual TSBPublicKeyVerificationResult VerifyFinal()
		{
			throw new SBPublicKeyCrypto.EElPublicKeyCryptoError("Unsupported operation");
		}

		/// <summary>
		/// Buffer callers treat the value as raw bytes and scale it for Base64 themselves. Stream
		/// and Begin paths call it with a null buffer or ignore the value.
		/// </summary>
		protected internal virtual int EstimateOutputSize(byte[] InBuffer, int InIndex, int InSize, TSBPublicKeyOperation Operation)
		{
			throw new SBPublicKeyCrypto.EElPublicKeyCryptoError("Unsupported operation");
		}

		/// <summary>
		/// Output sink. It Base64-encodes through FOutB64Ctx when OutputEncoding is Base64, then
		/// writes to FOutputStream in stream mode or appends to FOutput otherwise. The encoder
		/// keeps state between calls, so bytes not emitted by one call come out in a later call or
		/// in the finalize step of the Internal methods.
		/// </summary>
		protected internal virtual void WriteToOutput(byte[] Buffer, int Index, int Size)
		{
			int a;
			byte[] b = null;
			if (FOutputEncoding == SBPublicKeyCrypto.TSBPublicKeyCryptoEncoding.pkeBase64)
			{
				int c;
				c = 0;
				// Two-pass encode: the first call learns the encoded size in c, b is sized to c,
				// and the second call fills it.
				SBEncoding.__Global.B64Encode(ref FOutB64Ctx, Buffer, Index, Size, ref b, 0, ref c);
				SBUtils.__Global.SetLength(ref b, c);
				SBEncoding.__Global.B64Encode(ref FOutB64Ctx, Buffer, Index, Size, ref b, 0, ref c);
				if (FOutputIsStream)
				{
					SBStreams.__Global.StreamWrite(FOutputStream, b, 0, c);
				}
				else
				{
					// Appending grows FOutput by c per call; two writes of 12 characters leave it
					// 24 long.
					a = (FOutput != null) ? FOutput.Length : 0;
					SBUtils.__Global.SetLength(ref FOutput, a + c);
					SBBufferUtils.__Global.SBMove(b, 0, FOutput, a, c);
				}

				SBUtils.__Global.ReleaseArray(ref b);
			}
			else
			{
				if (FOutputIsStream)
				{
					SBStreams.__Global.StreamWrite(FOutputStream, Buffer, Index, Size);
				}
				else
				{
					// Binary output is appended unchanged; Size 0 leaves FOutput as it was.
					a = (FOutput != null) ? FOutput.Length : 0;
					SBUtils.__Global.SetLength(ref FOutput, a + Size);
					SBBufferUtils.__Global.SBMove(Buffer, Index, FOutput, a, Size);
				}

			}

		}

		/// <summary>
		/// Clears output and returns to buffer mode. The context is released through its own
		/// CryptoProvider, and only when both the context and that provider pass IsAlive.
		/// </summary>
		protected internal void Reset()
		{
			SBUtils.__Global.SetLength(ref FOutput, 0);
			FOutputStream = null;
			FOutputIsStream = false;
			if (SBUtils.__Global.IsAlive(FContext) && SBUtils.__Global.IsAlive(FContext.CryptoProvider))
			{
				FContext.CryptoProvider.ReleaseCryptoContext(ref FContext);
			}
		}

		/// <summary>
		/// These static queries go through TElPublicKeyCrypto.MetaClass.Instance, which is always
		/// the base descriptor. Here they therefore report no supported algorithm, the name "Empty"
		/// and the base description.
		/// </summary>
		protected internal static bool IsAlgorithmSupported(int Alg)
		{
			return SBPublicKeyCrypto.TElPublicKeyCrypto.MetaClass.Instance.IsAlgorithmSupported(Alg);
		}

		protected internal static bool IsAlgorithmSupported(byte[] OID)
		{
			return SBPublicKeyCrypto.TElPublicKeyCrypto.MetaClass.Instance.IsAlgorithmSupported(OID);
		}

		protected internal static string GetName()
		{
			return SBPublicKeyCrypto.TElPublicKeyCrypto.MetaClass.Instance.GetName();
		}

		protected internal static string GetDescription()
		{
			return SBPublicKeyCrypto.TElPublicKeyCrypto.MetaClass.Instance.GetDescription();
		}

		/// <summary>
		/// Picks a provider in this order. First comes FCryptoProvider, if it supports the
		/// operation with the key's crypto key. With a manager, next is the key material's own
		/// provider if the manager allows it and it supports the operation, else the manager's
		/// pick. Without a manager, the key's provider is used if it supports the operation, else
		/// the default manager's pick. Support is tested with GetOperationCode's value, flags 0 and
		/// Pars.
		/// </summary>
		protected internal virtual SBCryptoProv.TElCustomCryptoProvider GetSuitableCryptoProvider(TSBPublicKeyOperation Operation, int Algorithm, SBCryptoProv.TElCPParameters Pars)
		{
			SBCryptoProv.TElCustomCryptoProvider __local_result;
			SBCryptoProv.TElCustomCryptoKey cryptokey;
			int opertype;
			
			opertype = GetOperationCode(Operation);
			if (FKeyMaterial != null)
				cryptokey = FKeyMaterial.FCryptoKey;
			else
				cryptokey = null;

			// An explicit provider is used only if it supports the operation; otherwise selection
			// falls through to the key and manager rules.
			if ((FCryptoProvider != null) && FCryptoProvider.IsOperationSupported(opertype, Algorithm, (uint)0, cryptokey, Pars))
			{
				__local_result = FCryptoProvider;
			}
			else if (FCryptoProviderManager != null)
			{
				if ((FKeyMaterial != null) && (FKeyMaterial.FProvider != null) && FCryptoProviderManager.IsProviderAllowed(FKeyMaterial.FProvider) && FKeyMaterial.FProvider.IsOperationSupported(opertype, Algorithm, (uint)0, cryptokey, Pars))
				{
					__local_result = FKeyMaterial.FProvider;
				}
				else
				{
					__local_result = FCryptoProviderManager.GetSuitableProvider(opertype, Algorithm, (uint)0, cryptokey, Pars);
				}

			}
			else if ((FKeyMaterial != null) && (FKeyMaterial.FProvider != null) && FKeyMaterial.FProvider.IsOperationSupported(opertype, Algorithm, (uint)0, cryptokey, Pars))
			{
				__local_result = FKeyMaterial.FProvider;
			}
			else
			{
				__local_result = SBCryptoProvManager.__Global.DefaultCryptoProviderManager().GetSuitableProvider(opertype, Algorithm, (uint)0, 
					cryptokey, Pars);
			}

			return __local_result;
		}

		/// <summary>
		/// Both capability getters throw here. The Supports properties call them before every
		/// operation, so a subclass must override them for any operation to start.
		/// </summary>
		protected internal virtual bool GetSupportsEncryption()
		{
			throw new SBPublicKeyCrypto.EElPublicKeyCryptoError("Unsupported operation");
		}

		protected internal virtual bool GetSupportsSigning()
		{
			throw new SBPublicKeyCrypto.EElPublicKeyCryptoError("Unsupported operation");
		}

		/// <summary>
		/// Ignored while busy, without error, so the worker keeps using the key it started with.
		/// </summary>
		protected internal virtual void SetKeyMaterial(SBPublicKeyCrypto.TElPublicKeyMaterial Material)
		{
			if (FBusy)
				return;
			FKeyMaterial = Material;
		}

		/// <summary>
		/// Sets the field and, when a context exists, the matching context property, so both agree;
		/// a silent no-op while busy.
		/// </summary>
		protected internal void SetInputIsHash(bool Value)
		{
			if (FBusy)
				return;
			FInputIsHash = Value;
			if (FContext != null)
				FContext.SetContextProp(SBCryptoProv.__Global.SB_CTXPROP_INPUT_IS_HASH, SBCryptoProvUtils.__Global.GetBufferFromBool(Value));
		}

		/// <summary>
		/// Silent no-op while busy; a new encoding applies to the next operation.
		/// </summary>
		protected internal void SetInputEncoding(TSBPublicKeyCryptoEncoding Value)
		{
			if (FBusy)
				return;
			FInputEncoding = Value;
		}

		protected internal void SetOutputEncoding(TSBPublicKeyCryptoEncoding Value)
		{
			if (FBusy)
				return;
			FOutputEncoding = Value;
		}

		/// <summary>
		/// Blocked while busy, but the event accessors below change the handler directly, without
		/// this check.
		/// </summary>
		protected internal void SetOnAsyncOperationFinished(TSBAsyncOperationFinishedEvent Value)
		{
			if (FBusy)
				return;
			FOnAsyncOperationFinished = Value;
		}

		/// <summary>
		/// Returns SB_ALGORITHM_UNKNOWN while busy without touching the context. With a context,
		/// the hash OID stored there is mapped back to an algorithm id, so the value reflects the
		/// provider's setting; without one, FHashAlg is returned.
		/// </summary>
		protected internal int GetHashAlgorithm()
		{
			int __local_result;
			if (FBusy)
			{
				__local_result = SBConstants.__Global.SB_ALGORITHM_UNKNOWN;
				return __local_result;
			}

			if (FContext != null)
				__local_result = SBConstants.__Global.GetAlgorithmByOID(FContext.GetContextProp(SBCryptoProv.__Global.SB_CTXPROP_HASH_ALGORITHM, null), false);
			else
				__local_result = FHashAlg;

			return __local_result;
		}

		/// <summary>
		/// Ignored while busy. Otherwise stores the id and, when a context exists, writes its OID
		/// there too.
		/// </summary>
		protected internal void SetHashAlgorithm(int Value)
		{
			if (FBusy)
				return;
			FHashAlg = Value;
			if (FContext != null)
				FContext.SetContextProp(SBCryptoProv.__Global.SB_CTXPROP_HASH_ALGORITHM, SBConstants.__Global.GetOIDByHashAlgorithm(Value));
		}

		/// <summary>
		/// A missing key always throws. The key's own validity check runs only when the global
		/// G_CheckKeyIntegrityBeforeUse is on.
		/// </summary>
		protected internal void OptionallyCheckKeyMaterialValidity()
		{
			if (FKeyMaterial == null)
				throw new SBPublicKeyCrypto.EElPublicKeyCryptoError("Key not found");
			if (__Global.G_CheckKeyIntegrityBeforeUse && !FKeyMaterial.GetValid())
				throw new SBPublicKeyCrypto.EElPublicKeyCryptoError("The key is invalid");
		}

		public TElPublicKeyCrypto(byte[] OID, SBCryptoProv.TElCustomCryptoProvider CryptoProvider = null) : this(CryptoProvider)
		{
		}

		public TElPublicKeyCrypto(int Alg, SBCryptoProv.TElCustomCryptoProvider CryptoProvider = null) : this(CryptoProvider)
		{
		}

		/// <summary>
		/// Starts idle, with binary input and output and no key. CryptoProvider becomes the first
		/// choice in GetSuitableCryptoProvider; with no manager, the key's provider or the default
		/// manager is used after it.
		/// </summary>
		public TElPublicKeyCrypto(SBCryptoProv.TElCustomCryptoProvider CryptoProvider = null) : base()
		{
			FKeyMaterial = null;
			FInputEncoding = SBPublicKeyCrypto.TSBPublicKeyCryptoEncoding.pkeBinary;
			FOutputEncoding = SBPublicKeyCrypto.TSBPublicKeyCryptoEncoding.pkeBinary;
			FBusy = false;
			FAsyncOperationFinished = false;
			FAsyncOperationSucceeded = false;
			FOnAsyncOperationFinished = null;
			FWorkingThread = null;
			FAsyncOperationError = "";
			FCryptoProvider = CryptoProvider;
		}

		public TElPublicKeyCrypto(byte[] OID, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider) : this(Manager, CryptoProvider)
		{
		}

		public TElPublicKeyCrypto(int Alg, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider) : this(Manager, CryptoProvider)
		{
		}

		/// <summary>
		/// Also stores Manager, which GetSuitableCryptoProvider consults when FCryptoProvider is
		/// null or does not support an operation.
		/// </summary>
		public TElPublicKeyCrypto(SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider) : base()
		{
			FKeyMaterial = null;
			FInputEncoding = SBPublicKeyCrypto.TSBPublicKeyCryptoEncoding.pkeBinary;
			FOutputEncoding = SBPublicKeyCrypto.TSBPublicKeyCryptoEncoding.pkeBinary;
			FBusy = false;
			FAsyncOperationFinished = false;
			FAsyncOperationSucceeded = false;
			FOnAsyncOperationFinished = null;
			FWorkingThread = null;
			FAsyncOperationError = "";
			FCryptoProvider = CryptoProvider;
			FCryptoProviderManager = Manager;
		}

		/// <summary>
		/// Releases the provider context the same way Reset does, frees the output and spool
		/// arrays, and drops the key, stream, provider, manager and worker references before the
		/// base cleanup.
		/// </summary>
		public override void Destroy()
		{
			if (SBUtils.__Global.IsAlive(FContext) && SBUtils.__Global.IsAlive(FContext.CryptoProvider))
			{
				FContext.CryptoProvider.ReleaseCryptoContext(ref FContext);
			}

			SBUtils.__Global.ReleaseArrays(ref FOutput, ref FInputSpool);
			FKeyMaterial = null;
			FOutputStream = null;
			FCryptoProvider = null;
			FCryptoProviderManager = null;
			FContext = null;
			FWorkingThread = null;
			base.Destroy();
		}

		/// <summary>
		/// Both parameter methods do nothing in this class.
		/// </summary>
		public virtual void LoadParameters(SBAlgorithmIdentifier.TElAlgorithmIdentifier AlgorithmIdentifier)
		{
		}

		public virtual void SaveParameters(SBAlgorithmIdentifier.TElAlgorithmIdentifier AlgorithmIdentifier)
		{
		}

		/// <summary>
		/// Synchronous detached verification from buffers; it needs a key with a public part. The
		/// signature is decoded into FInputSpool and given to VerifyInit first. An
		/// invalid-signature error there returns pkvrInvalidSignature before the data is even
		/// decoded.
		/// </summary>
		public TSBPublicKeyVerificationResult VerifyDetached(byte[] InBuffer, int InIndex, int InSize, byte[] SigBuffer, int SigIndex, int SigSize)
		{
			TSBPublicKeyVerificationResult __local_result;
			// Checks run in this order: pending async work, signing support, a public key, then
			// optional validity. Each failure throws before any state changes.
			if (FBusy)
				throw new SBPublicKeyCrypto.EElPublicKeyCryptoError("Async operation pending");
			if (!(this.SupportsSigning))
				throw new SBPublicKeyCrypto.EElPublicKeyCryptoError("Unsupported operation");
			if (FKeyMaterial == null || !(FKeyMaterial.PublicKey))
				throw new SBPublicKeyCrypto.EElPublicKeyCryptoError("Public key not found");
			this.OptionallyCheckKeyMaterialValidity();
			this.DecodeInput(SigBuffer, SigIndex, SigSize);
			try
			{
				VerifyInit(true, FInputSpool, 0, (FInputSpool != null) ? FInputSpool.Length : 0);
			}
			catch (SBCryptoProv.EElCryptoProviderInvalidSignatureError )
			{
				__local_result = SBPublicKeyCrypto.TSBPublicKeyVerificationResult.pkvrInvalidSignature;
				return __local_result;
			}
			catch (Exception )
			{
				throw;
			}

			// The data is put into the reused spool after VerifyInit has already been given the
			// signature. A hash is copied raw; other data is decoded by InputEncoding.
			if (!(FInputIsHash))
				this.DecodeInput(InBuffer, InIndex, InSize);
			else
			{
				SBUtils.__Global.SetLength(ref FInputSpool, InSize);
				SBBufferUtils.__Global.SBMove(InBuffer, InIndex, FInputSpool, 0, InSize);
			}
			// Only Update and Final remain, and they rely on the VerifyInit call above.
			__local_result = this.InternalVerifyDetached();
			return __local_result;
		}

		/// <summary>
		/// Stream form; after the same checks, InternalVerifyDetached does all reading, decoding
		/// and verification.
		/// </summary>
		public TSBPublicKeyVerificationResult VerifyDetached(System.IO.Stream InStream, System.IO.Stream SigStream, int InCount = 0, int SigCount = 0)
		{
			TSBPublicKeyVerificationResult __local_result;
			if (FBusy)
				throw new SBPublicKeyCrypto.EElPublicKeyCryptoError("Async operation pending");
			if (!(this.SupportsSigning))
				throw new SBPublicKeyCrypto.EElPublicKeyCryptoError("Unsupported operation");
			if (FKeyMaterial == null || !(FKeyMaterial.PublicKey))
				throw new SBPublicKeyCrypto.EElPublicKeyCryptoError("Public key not found");
			this.OptionallyCheckKeyMaterialValidity();
			__local_result = this.InternalVerifyDetached(InStream, SigStream, InCount, SigCount);
			return __local_result;
		}

		/// <summary>
		/// Buffer encryption with a size query. If the estimate exceeds OutSize and OutSize is 0,
		/// OutSize is set to the estimate and nothing is encrypted, so the caller can allocate and
		/// call again; a smaller nonzero OutSize throws. After the run, output longer than OutSize
		/// throws "Internal error" rather than being cut short.
		/// </summary>
		public void Encrypt(byte[] InBuffer, int InIndex, int InSize, ref byte[] OutBuffer, int OutIndex, ref int OutSize)
		{
			int a;
			if (FBusy)
				throw new SBPublicKeyCrypto.EElPublicKeyCryptoError("Async operation pending");
			if (!(this.SupportsEncryption))
				throw new SBPublicKeyCrypto.EElPublicKeyCryptoError("Unsupported operation");
			if (FKeyMaterial == null || !(FKeyMaterial.PublicKey))
				throw new SBPublicKeyCrypto.EElPublicKeyCryptoError("Public key not found");
			this.OptionallyCheckKeyMaterialValidity();
			// Input is decoded before the estimate, so the estimate is based on decoded bytes.
			this.DecodeInput(InBuffer, InIndex, InSize);
			a = this.EstimateOutputSize(FInputSpool, 0, (FInputSpool != null) ? FInputSpool.Length : 0, SBPublicKeyCrypto.TSBPublicKeyOperation.pkoEncrypt);
			SBUtils.__Global.SetLength(ref FOutput, 0);
			if (FOutputEncoding == SBPublicKeyCrypto.TSBPublicKeyCryptoEncoding.pkeBase64)
			{
				// Base64 turns each started group of 3 bytes into 4 characters. An estimate of 256
				// gives (256 + 2) / 3 = 86, times 4 = 344.
				a = (a + 2) / 3 * 4;
			}

			if (a > OutSize)
			{
				if (OutSize == 0)
				{
					OutSize = a;
					return;
				}

				throw new SBPublicKeyCrypto.EElPublicKeyCryptoError("Output buffer is too small");
			}

			// A previous stream call leaves FOutputIsStream true, so buffer mode is restored here
			// before running.
			FOutputIsStream = false;
			this.InternalEncrypt();
			if (((FOutput != null) ? FOutput.Length : 0)> OutSize)
			{
				throw new SBPublicKeyCrypto.EElPublicKeyCryptoError("Internal error");
			}

			// OutSize becomes the real length, which may be below the estimate.
			OutSize = (FOutput != null) ? FOutput.Length : 0;
			SBBufferUtils.__Global.SBMove(FOutput, 0, OutBuffer, OutIndex, OutSize);
		}

		/// <summary>
		/// Stream encryption: after the checks, InternalEncrypt reads the input and writes to
		/// OutStream. The estimate sees only Count, and its value is not used.
		/// </summary>
		public void Encrypt(System.IO.Stream InStream, System.IO.Stream OutStream, int Count = 0)
		{
			if (FBusy)
				throw new SBPublicKeyCrypto.EElPublicKeyCryptoError("Async operation pending");
			if (!(this.SupportsEncryption))
				throw new SBPublicKeyCrypto.EElPublicKeyCryptoError("Unsupported operation");
			if (FKeyMaterial == null || !(FKeyMaterial.PublicKey))
				throw new SBPublicKeyCrypto.EElPublicKeyCryptoError("Public key not found");
			this.OptionallyCheckKeyMaterialValidity();
			EstimateOutputSize(null, 0, Count, SBPublicKeyCrypto.TSBPublicKeyOperation.pkoEncrypt);
			this.InternalEncrypt(InStream, OutStream, Count);
		}

		/// <summary>
		/// Same size-query contract as the buffer form of Encrypt, but it requires the secret part
		/// of the key.
		/// </summary>
		public void Decrypt(byte[] InBuffer, int InIndex, int InSize, ref byte[] OutBuffer, int OutIndex, ref int OutSize)
		{
			int a;
			if (FBusy)
				throw new SBPublicKeyCrypto.EElPublicKeyCryptoError("Async operation pending");
			if (!(this.SupportsEncryption))
				throw new SBPublicKeyCrypto.EElPublicKeyCryptoError("Unsupported operation");
			if (FKeyMaterial == null || !(FKeyMaterial.SecretKey))
				throw new SBPublicKeyCrypto.EElPublicKeyCryptoError("Secret key not found");
			this.OptionallyCheckKeyMaterialValidity();
			this.DecodeInput(InBuffer, InIndex, InSize);
			a = this.EstimateOutputSize(FInputSpool, 0, (FInputSpool != null) ? FInputSpool.Length : 0, SBPublicKeyCrypto.TSBPublicKeyOperation.pkoDecrypt);
			if (FOutputEncoding == SBPublicKeyCrypto.TSBPublicKeyCryptoEncoding.pkeBase64)
			{
				a = (a + 2) / 3 * 4;
			}

			if (a > OutSize)
			{
				if (OutSize == 0)
				{
					OutSize = a;
					return;
				}

				throw new SBPublicKeyCrypto.EElPublicKeyCryptoError("Output buffer is too small");
			}

			FOutputIsStream = false;
			this.InternalDecrypt();
			if (((FOutput != null) ? FOutput.Length : 0)> OutSize)
			{
				throw new SBPublicKeyCrypto.EElPublicKeyCryptoError("Internal error");
			}

			OutSize = (FOutput != null) ? FOutput.Length : 0;
			SBBufferUtils.__Global.SBMove(FOutput, 0, OutBuffer, OutIndex, OutSize);
		}

		/// <summary>
		/// Stream decryption needs the secret key; InternalDecrypt reads the whole input and writes
		/// to OutStream.
		/// </summary>
		public void Decrypt(System.IO.Stream InStream, System.IO.Stream OutStream, int Count = 0)
		{
			if (FBusy)
				throw new SBPublicKeyCrypto.EElPublicKeyCryptoError("Async operation pending");
			if (!(this.SupportsEncryption))
				throw new SBPublicKeyCrypto.EElPublicKeyCryptoError("Unsupported operation");
			if (FKeyMaterial == null || !(FKeyMaterial.SecretKey))
				throw new SBPublicKeyCrypto.EElPublicKeyCryptoError("Secret key not found");
			this.OptionallyCheckKeyMaterialValidity();
			EstimateOutputSize(null, 0, Count, SBPublicKeyCrypto.TSBPublicKeyOperation.pkoDecrypt);
			this.InternalDecrypt(InStream, OutStream, Count);
		}

		/// <summary>
		/// Same size-query contract as the buffer form of Encrypt, producing a non-detached
		/// signature with the secret key.
		/// </summary>
		public void Sign(byte[] InBuffer, int InIndex, int InSize, ref byte[] OutBuffer, int OutIndex, ref int OutSize)
		{
			int a;
			if (FBusy)
				throw new SBPublicKeyCrypto.EElPublicKeyCryptoError("Async operation pending");
			if (!(this.SupportsSigning))
				throw new SBPublicKeyCrypto.EElPublicKeyCryptoError("Unsupported operation");
			if (FKeyMaterial == null || !(FKeyMaterial.SecretKey))
				throw new SBPublicKeyCrypto.EElPublicKeyCryptoError("Secret key not found");
			this.OptionallyCheckKeyMaterialValidity();
			this.DecodeInput(InBuffer, InIndex, InSize);
			a = this.EstimateOutputSize(FInputSpool, 0, (FInputSpool != null) ? FInputSpool.Length : 0, SBPublicKeyCrypto.TSBPublicKeyOperation.pkoSign);
			if (FOutputEncoding == SBPublicKeyCrypto.TSBPublicKeyCryptoEncoding.pkeBase64)
			{
				a = (a + 2) / 3 * 4;
			}

			if (a > OutSize)
			{
				if (OutSize == 0)
				{
					OutSize = a;
					return;
				}

				throw new SBPublicKeyCrypto.EElPublicKeyCryptoError("Output buffer is too small");
			}

			FOutputIsStream = false;
			this.InternalSign();
			if (((FOutput != null) ? FOutput.Length : 0)> OutSize)
			{
				throw new SBPublicKeyCrypto.EElPublicKeyCryptoError("Internal error");
			}

			OutSize = (FOutput != null) ? FOutput.Length : 0;
			SBBufferUtils.__Global.SBMove(FOutput, 0, OutBuffer, OutIndex, OutSize);
		}

		/// <summary>
		/// Stream signing makes no estimate call here; the stream form of InternalSign makes its
		/// own.
		/// </summary>
		public void Sign(System.IO.Stream InStream, System.IO.Stream OutStream, int Count = 0)
		{
			if (FBusy)
				throw new SBPublicKeyCrypto.EElPublicKeyCryptoError("Async operation pending");
			if (!(this.SupportsSigning))
				throw new SBPublicKeyCrypto.EElPublicKeyCryptoError("Unsupported operation");
			if (FKeyMaterial == null || !(FKeyMaterial.SecretKey))
				throw new SBPublicKeyCrypto.EElPublicKeyCryptoError("Secret key not found");
			this.OptionallyCheckKeyMaterialValidity();
			this.InternalSign(InStream, OutStream, Count);
		}

		/// <summary>
		/// Detached signing into a buffer. When InputIsHash is set the input is copied raw,
		/// otherwise it is decoded by InputEncoding. The estimate and size query then follow the
		/// buffer form of Encrypt.
		/// </summary>
		public void SignDetached(byte[] InBuffer, int InIndex, int InSize, ref byte[] OutBuffer, int OutIndex, ref int OutSize)
		{
			int a;
			if (FBusy)
				throw new SBPublicKeyCrypto.EElPublicKeyCryptoError("Async operation pending");
			if (!(this.SupportsSigning))
				throw new SBPublicKeyCrypto.EElPublicKeyCryptoError("Unsupported operation");
			if (FKeyMaterial == null || !(FKeyMaterial.SecretKey))
				throw new SBPublicKeyCrypto.EElPublicKeyCryptoError("Secret key not found");
			this.OptionallyCheckKeyMaterialValidity();
			if (!(FInputIsHash))
				this.DecodeInput(InBuffer, InIndex, InSize);
			else
			{
				SBUtils.__Global.SetLength(ref FInputSpool, InSize);
				SBBufferUtils.__Global.SBMove(InBuffer, InIndex, FInputSpool, 0, InSize);
			}

			a = this.EstimateOutputSize(FInputSpool, 0, (FInputSpool != null) ? FInputSpool.Length : 0, SBPublicKeyCrypto.TSBPublicKeyOperation.pkoSignDetached);
			if (FOutputEncoding == SBPublicKeyCrypto.TSBPublicKeyCryptoEncoding.pkeBase64)
			{
				a = (a + 2) / 3 * 4;
			}

			if (a > OutSize)
			{
				if (OutSize == 0)
				{
					OutSize = a;
					return;
				}

				throw new SBPublicKeyCrypto.EElPublicKeyCryptoError("Output buffer is too small");
			}

			FOutputIsStream = false;
			this.InternalSignDetached();
			if (((FOutput != null) ? FOutput.Length : 0)> OutSize)
			{
				throw new SBPublicKeyCrypto.EElPublicKeyCryptoError("Internal error");
			}

			OutSize = (FOutput != null) ? FOutput.Length : 0;
			SBBufferUtils.__Global.SBMove(FOutput, 0, OutBuffer, OutIndex, OutSize);
		}

		/// <summary>
		/// After the checks, the stream form of InternalSignDetached handles estimate, decoding and
		/// output.
		/// </summary>
		public void SignDetached(System.IO.Stream InStream, System.IO.Stream OutStream, int Count = 0)
		{
			if (FBusy)
				throw new SBPublicKeyCrypto.EElPublicKeyCryptoError("Async operation pending");
			if (!(this.SupportsSigning))
				throw new SBPublicKeyCrypto.EElPublicKeyCryptoError("Unsupported operation");
			if (FKeyMaterial == null || !(FKeyMaterial.SecretKey))
				throw new SBPublicKeyCrypto.EElPublicKeyCryptoError("Secret key not found");
			this.OptionallyCheckKeyMaterialValidity();
			this.InternalSignDetached(InStream, OutStream, Count);
		}

		/// <summary>
		/// Verification of input that carries its own signature, into a buffer. On a size query
		/// (OutSize 0 and estimate larger), it sets OutSize and returns pkvrFailure without
		/// verifying. Otherwise it returns InternalVerify's result and copies any output into
		/// OutBuffer.
		/// </summary>
		public TSBPublicKeyVerificationResult Verify(byte[] InBuffer, int InIndex, int InSize, ref byte[] OutBuffer, int OutIndex, ref int OutSize)
		{
			TSBPublicKeyVerificationResult __local_result;
			int a;
			if (FBusy)
				throw new SBPublicKeyCrypto.EElPublicKeyCryptoError("Async operation pending");
			if (!(this.SupportsSigning))
				throw new SBPublicKeyCrypto.EElPublicKeyCryptoError("Unsupported operation");
			if (FKeyMaterial == null || !(FKeyMaterial.PublicKey))
				throw new SBPublicKeyCrypto.EElPublicKeyCryptoError("Public key not found");
			this.OptionallyCheckKeyMaterialValidity();
			this.DecodeInput(InBuffer, InIndex, InSize);
			a = this.EstimateOutputSize(FInputSpool, 0, (FInputSpool != null) ? FInputSpool.Length : 0, SBPublicKeyCrypto.TSBPublicKeyOperation.pkoSignDetached);
			if (FOutputEncoding == SBPublicKeyCrypto.TSBPublicKeyCryptoEncoding.pkeBase64)
			{
				a = (a + 2) / 3 * 4;
			}

			if (a > OutSize)
			{
				if (OutSize == 0)
				{
					OutSize = a;
					__local_result = SBPublicKeyCrypto.TSBPublicKeyVerificationResult.pkvrFailure;
					return __local_result;
				}

				throw new SBPublicKeyCrypto.EElPublicKeyCryptoError("Output buffer is too small");
			}

			FOutputIsStream = false;
			__local_result = this.InternalVerify();
			if (((FOutput != null) ? FOutput.Length : 0)> OutSize)
			{
				throw new SBPublicKeyCrypto.EElPublicKeyCryptoError("Internal error");
			}

			OutSize = (FOutput != null) ? FOutput.Length : 0;
			SBBufferUtils.__Global.SBMove(FOutput, 0, OutBuffer, OutIndex, OutSize);
			return __local_result;
		}

		/// <summary>
		/// Stream verification; the result of the stream form of InternalVerify is returned
		/// unchanged.
		/// </summary>
		public TSBPublicKeyVerificationResult Verify(System.IO.Stream InStream, System.IO.Stream OutStream, int Count = 0)
		{
			TSBPublicKeyVerificationResult __local_result;
			if (FBusy)
				throw new SBPublicKeyCrypto.EElPublicKeyCryptoError("Async operation pending");
			if (!(this.SupportsSigning))
				throw new SBPublicKeyCrypto.EElPublicKeyCryptoError("Unsupported operation");
			if (FKeyMaterial == null || !(FKeyMaterial.PublicKey))
				throw new SBPublicKeyCrypto.EElPublicKeyCryptoError("Public key not found");
			this.OptionallyCheckKeyMaterialValidity();
			__local_result = this.InternalVerify(InStream, OutStream, Count);
			return __local_result;
		}

		/// <summary>
		/// Throws in this class; only an override can decrypt a key.
		/// </summary>
		public virtual SBCustomCrypto.TElKeyMaterial DecryptKey(byte[] EncKey, int EncKeyStartIndex, int EncKeySize, byte[] EncKeyAlgOID, byte[] EncKeyAlgParams)
		{
			throw new SBPublicKeyCrypto.EElPublicKeyCryptoError("Unsupported operation");
		}

		/// <summary>
		/// Starts encryption on a worker thread. Input decoding and the estimate run on the calling
		/// thread, so their errors surface here. Then FBusy is set, the async flags cleared and a
		/// self-freeing worker started with StreamInput false. Finish with the buffer form of
		/// EndEncrypt.
		/// </summary>
		public void BeginEncrypt(byte[] InBuffer, int InIndex, int InSize)
		{
			if (FBusy)
				throw new SBPublicKeyCrypto.EElPublicKeyCryptoError("Async operation pending");
			if (!(this.SupportsEncryption))
				throw new SBPublicKeyCrypto.EElPublicKeyCryptoError("Unsupported operation");
			if (FKeyMaterial == null || !(FKeyMaterial.PublicKey))
				throw new SBPublicKeyCrypto.EElPublicKeyCryptoError("Public key not found");
			this.OptionallyCheckKeyMaterialValidity();
			this.DecodeInput(InBuffer, InIndex, InSize);
			this.EstimateOutputSize(FInputSpool, 0, (FInputSpool != null) ? FInputSpool.Length : 0, SBPublicKeyCrypto.TSBPublicKeyOperation.pkoEncrypt);
			// From here on, setters are ignored and other operations throw until an End method or
			// CancelAsyncOperation clears FBusy.
			FBusy = true;
			FOutputIsStream = false;
			FAsyncOperationFinished = false;
			FAsyncOperationSucceeded = false;
			FAsyncOperationError = "";
			FAsyncOperation = SBPublicKeyCrypto.TSBPublicKeyOperation.pkoEncrypt;
			FWorkingThread = new SBPublicKeyCrypto.TElPublicKeyCryptoWorkingThread(this);
			(FWorkingThread as SBPublicKeyCrypto.TElPublicKeyCryptoWorkingThread).StreamInput = false;
			(FWorkingThread as SBPublicKeyCrypto.TElPublicKeyCryptoWorkingThread).Operation = SBPublicKeyCrypto.TSBPublicKeyOperation.pkoEncrypt;
			// The thread frees itself when done, and OnThreadTerminate clears FWorkingThread.
			FWorkingThread.FreeOnTerminate = true;
			(FWorkingThread as SBPublicKeyCrypto.TElPublicKeyCryptoWorkingThread).Resume();
		}

		/// <summary>
		/// Stream variant: the worker receives the streams and Count and does the reading itself.
		/// FOutputIsStream being true ties it to the parameterless EndEncrypt.
		/// </summary>
		public void BeginEncrypt(System.IO.Stream InStream, System.IO.Stream OutStream, int Count = 0)
		{
			if (FBusy)
				throw new SBPublicKeyCrypto.EElPublicKeyCryptoError("Async operation pending");
			if (!(this.SupportsEncryption))
				throw new SBPublicKeyCrypto.EElPublicKeyCryptoError("Unsupported operation");
			if (FKeyMaterial == null || !(FKeyMaterial.PublicKey))
				throw new SBPublicKeyCrypto.EElPublicKeyCryptoError("Public key not found");
			this.OptionallyCheckKeyMaterialValidity();
			EstimateOutputSize(null, 0, Count, SBPublicKeyCrypto.TSBPublicKeyOperation.pkoEncrypt);
			FBusy = true;
			FOutputIsStream = true;
			FAsyncOperationFinished = false;
			FAsyncOperationSucceeded = false;
			FAsyncOperationError = "";
			FAsyncOperation = SBPublicKeyCrypto.TSBPublicKeyOperation.pkoEncrypt;
			FWorkingThread = new SBPublicKeyCrypto.TElPublicKeyCryptoWorkingThread(this);
			(FWorkingThread as SBPublicKeyCrypto.TElPublicKeyCryptoWorkingThread).StreamInput = true;
			(FWorkingThread as SBPublicKeyCrypto.TElPublicKeyCryptoWorkingThread).InStream = InStream;
			(FWorkingThread as SBPublicKeyCrypto.TElPublicKeyCryptoWorkingThread).OutStream = OutStream;
			(FWorkingThread as SBPublicKeyCrypto.TElPublicKeyCryptoWorkingThread).Count = Count;
			(FWorkingThread as SBPublicKeyCrypto.TElPublicKeyCryptoWorkingThread).Operation = SBPublicKeyCrypto.TSBPublicKeyOperation.pkoEncrypt;
			FWorkingThread.FreeOnTerminate = true;
			(FWorkingThread as SBPublicKeyCrypto.TElPublicKeyCryptoWorkingThread).Resume();
		}

		/// <summary>
		/// Polls every 50 ms until the worker finishes. On failure, FBusy is cleared and the
		/// worker's message, or a default one, is thrown as EElPublicKeyCryptoAsyncError. If
		/// OutSize is 0 and output exists, OutSize is set and false returned with FBusy still set
		/// and FOutput kept, so the call can be repeated with a buffer. A too-small nonzero buffer
		/// throws and also leaves FBusy set.
		/// </summary>
		public bool EndEncrypt(ref byte[] OutBuffer, int OutIndex, ref int OutSize)
		{
			bool __local_result;
			if (!(FBusy))
				throw new SBPublicKeyCrypto.EElPublicKeyCryptoError("No async operation pending");
			// Accepts only a pending buffer-based encryption; any other pending operation is
			// rejected.
			if (FOutputIsStream || !(FAsyncOperation == SBPublicKeyCrypto.TSBPublicKeyOperation.pkoEncrypt))
				throw new SBPublicKeyCrypto.EElPublicKeyCryptoError("Incorrect function call");
			while (!(FAsyncOperationFinished))
			{
				SBThreading.__Global.Sleep(50);
			}

			__local_result = false;
			if (!(FAsyncOperationSucceeded))
			{
				FBusy = false;
				if (((FAsyncOperationError != null) ? FAsyncOperationError.Length : 0) > 0)
					throw new SBPublicKeyCrypto.EElPublicKeyCryptoAsyncError(FAsyncOperationError);
				else
					throw new SBPublicKeyCrypto.EElPublicKeyCryptoAsyncError("Async operation failed");
			}

			if (OutSize < ((FOutput != null) ? FOutput.Length : 0))
			{
				if (OutSize == 0)
				{
					OutSize = (FOutput != null) ? FOutput.Length : 0;
					return __local_result;
				}

				throw new SBPublicKeyCrypto.EElPublicKeyCryptoError("Output buffer is too small");
			}

			SBBufferUtils.__Global.SBMove(FOutput, 0, OutBuffer, OutIndex, (FOutput != null) ? FOutput.Length : 0);
			OutSize = (FOutput != null) ? FOutput.Length : 0;
			FBusy = false;
			__local_result = true;
			return __local_result;
		}

		/// <summary>
		/// Ends a stream-based BeginEncrypt. The output is already in OutStream, so only success is
		/// checked before FBusy is cleared.
		/// </summary>
		public void EndEncrypt()
		{
			if (!(FBusy))
				throw new SBPublicKeyCrypto.EElPublicKeyCryptoError("No async operation pending");
			if (!(FOutputIsStream) || !(FAsyncOperation == SBPublicKeyCrypto.TSBPublicKeyOperation.pkoEncrypt))
				throw new SBPublicKeyCrypto.EElPublicKeyCryptoError("Incorrect function call");
			while (!(FAsyncOperationFinished))
			{
				SBThreading.__Global.Sleep(50);
			}

			if (!(FAsyncOperationSucceeded))
			{
				FBusy = false;
				if (((FAsyncOperationError != null) ? FAsyncOperationError.Length : 0) > 0)
					throw new SBPublicKeyCrypto.EElPublicKeyCryptoAsyncError(FAsyncOperationError);
				else
					throw new SBPublicKeyCrypto.EElPublicKeyCryptoAsyncError("Async operation failed");
			}

			FBusy = false;
		}

		/// <summary>
		/// Asynchronous decryption of a buffer with the secret key, prepared like the buffer form
		/// of BeginEncrypt.
		/// </summary>
		public void BeginDecrypt(byte[] InBuffer, int InIndex, int InSize)
		{
			if (FBusy)
				throw new SBPublicKeyCrypto.EElPublicKeyCryptoError("Async operation pending");
			if (!(this.SupportsEncryption))
				throw new SBPublicKeyCrypto.EElPublicKeyCryptoError("Unsupported operation");
			if (FKeyMaterial == null || !(FKeyMaterial.SecretKey))
				throw new SBPublicKeyCrypto.EElPublicKeyCryptoError("Secret key not found");
			this.OptionallyCheckKeyMaterialValidity();
			this.DecodeInput(InBuffer, InIndex, InSize);
			this.EstimateOutputSize(FInputSpool, 0, (FInputSpool != null) ? FInputSpool.Length : 0, SBPublicKeyCrypto.TSBPublicKeyOperation.pkoDecrypt);
			FBusy = true;
			FOutputIsStream = false;
			FAsyncOperationFinished = false;
			FAsyncOperationSucceeded = false;
			FAsyncOperationError = "";
			FAsyncOperation = SBPublicKeyCrypto.TSBPublicKeyOperation.pkoDecrypt;
			FWorkingThread = new SBPublicKeyCrypto.TElPublicKeyCryptoWorkingThread(this);
			(FWorkingThread as SBPublicKeyCrypto.TElPublicKeyCryptoWorkingThread).StreamInput = false;
			(FWorkingThread as SBPublicKeyCrypto.TElPublicKeyCryptoWorkingThread).Operation = SBPublicKeyCrypto.TSBPublicKeyOperation.pkoDecrypt;
			FWorkingThread.FreeOnTerminate = true;
			(FWorkingThread as SBPublicKeyCrypto.TElPublicKeyCryptoWorkingThread).Resume();
		}

		/// <summary>
		/// Stream variant; the worker reads the input and writes to OutStream itself.
		/// </summary>
		public void BeginDecrypt(System.IO.Stream InStream, System.IO.Stream OutStream, int Count = 0)
		{
			if (FBusy)
				throw new SBPublicKeyCrypto.EElPublicKeyCryptoError("Async operation pending");
			if (!(this.SupportsEncryption))
				throw new SBPublicKeyCrypto.EElPublicKeyCryptoError("Unsupported operation");
			if (FKeyMaterial == null || !(FKeyMaterial.SecretKey))
				throw new SBPublicKeyCrypto.EElPublicKeyCryptoError("Secret key not found");
			this.OptionallyCheckKeyMaterialValidity();
			EstimateOutputSize(null, 0, Count, SBPublicKeyCrypto.TSBPublicKeyOperation.pkoDecrypt);
			FBusy = true;
			FOutputIsStream = true;
			FAsyncOperationFinished = false;
			FAsyncOperationSucceeded = false;
			FAsyncOperationError = "";
			FAsyncOperation = SBPublicKeyCrypto.TSBPublicKeyOperation.pkoDecrypt;
			FWorkingThread = new SBPublicKeyCrypto.TElPublicKeyCryptoWorkingThread(this);
			(FWorkingThread as SBPublicKeyCrypto.TElPublicKeyCryptoWorkingThread).StreamInput = true;
			(FWorkingThread as SBPublicKeyCrypto.TElPublicKeyCryptoWorkingThread).InStream = InStream;
			(FWorkingThread as SBPublicKeyCrypto.TElPublicKeyCryptoWorkingThread).OutStream = OutStream;
			(FWorkingThread as SBPublicKeyCrypto.TElPublicKeyCryptoWorkingThread).Count = Count;
			(FWorkingThread as SBPublicKeyCrypto.TElPublicKeyCryptoWorkingThread).Operation = SBPublicKeyCrypto.TSBPublicKeyOperation.pkoDecrypt;
			FWorkingThread.FreeOnTerminate = true;
			(FWorkingThread as SBPublicKeyCrypto.TElPublicKeyCryptoWorkingThread).Resume();
		}

		/// <summary>
		/// Same waiting, failure and size-query behaviour as the buffer form of EndEncrypt, for a
		/// buffer-based decryption.
		/// </summary>
		public bool EndDecrypt(ref byte[] OutBuffer, int OutIndex, ref int OutSize)
		{
			bool __local_result;
			if (!(FBusy))
				throw new SBPublicKeyCrypto.EElPublicKeyCryptoError("No async operation pending");
			if (FOutputIsStream || !(FAsyncOperation == SBPublicKeyCrypto.TSBPublicKeyOperation.pkoDecrypt))
				throw new SBPublicKeyCrypto.EElPublicKeyCryptoError("Incorrect function call");
			while (!(FAsyncOperationFinished))
			{
				SBThreading.__Global.Sleep(50);
			}

			__local_result = false;
			if (!(FAsyncOperationSucceeded))
			{
				FBusy = false;
				if (((FAsyncOperationError != null) ? FAsyncOperationError.Length : 0) > 0)
					throw new SBPublicKeyCrypto.EElPublicKeyCryptoAsyncError(FAsyncOperationError);
				else
					throw new SBPublicKeyCrypto.EElPublicKeyCryptoAsyncError("Async operation failed");
			}

			if (OutSize < ((FOutput != null) ? FOutput.Length : 0))
			{
				if (OutSize == 0)
				{
					OutSize = (FOutput != null) ? FOutput.Length : 0;
					return __local_result;
				}

				throw new SBPublicKeyCrypto.EElPublicKeyCryptoError("Output buffer is too small");
			}

			SBBufferUtils.__Global.SBMove(FOutput, 0, OutBuffer, OutIndex, (FOutput != null) ? FOutput.Length : 0);
			OutSize = (FOutput != null) ? FOutput.Length : 0;
			FBusy = false;
			__local_result = true;
			return __local_result;
		}

		/// <summary>
		/// Ends a stream-based BeginDecrypt; only success is checked.
		/// </summary>
		public void EndDecrypt()
		{
			if (!(FBusy))
				throw new SBPublicKeyCrypto.EElPublicKeyCryptoError("No async operation pending");
			if (!(FOutputIsStream) || !(FAsyncOperation == SBPublicKeyCrypto.TSBPublicKeyOperation.pkoDecrypt))
				throw new SBPublicKeyCrypto.EElPublicKeyCryptoError("Incorrect function call");
			while (!(FAsyncOperationFinished))
			{
				SBThreading.__Global.Sleep(50);
			}

			if (!(FAsyncOperationSucceeded))
			{
				FBusy = false;
				if (((FAsyncOperationError != null) ? FAsyncOperationError.Length : 0) > 0)
					throw new SBPublicKeyCrypto.EElPublicKeyCryptoAsyncError(FAsyncOperationError);
				else
					throw new SBPublicKeyCrypto.EElPublicKeyCryptoAsyncError("Async operation failed");
			}

			FBusy = false;
		}

		/// <summary>
		/// Asynchronous non-detached signing of a buffer with the secret key.
		/// </summary>
		public void BeginSign(byte[] InBuffer, int InIndex, int InSize)
		{
			if (FBusy)
				throw new SBPublicKeyCrypto.EElPublicKeyCryptoError("Async operation pending");
			if (!(this.SupportsSigning))
				throw new SBPublicKeyCrypto.EElPublicKeyCryptoError("Unsupported operation");
			if (FKeyMaterial == null || !(FKeyMaterial.SecretKey))
				throw new SBPublicKeyCrypto.EElPublicKeyCryptoError("Secret key not found");
			this.OptionallyCheckKeyMaterialValidity();
			this.DecodeInput(InBuffer, InIndex, InSize);
			this.EstimateOutputSize(FInputSpool, 0, (FInputSpool != null) ? FInputSpool.Length : 0, SBPublicKeyCrypto.TSBPublicKeyOperation.pkoSign);
			FBusy = true;
			FOutputIsStream = false;
			FAsyncOperationFinished = false;
			FAsyncOperationSucceeded = false;
			FAsyncOperationError = "";
			FAsyncOperation = SBPublicKeyCrypto.TSBPublicKeyOperation.pkoSign;
			FWorkingThread = new SBPublicKeyCrypto.TElPublicKeyCryptoWorkingThread(this);
			(FWorkingThread as SBPublicKeyCrypto.TElPublicKeyCryptoWorkingThread).StreamInput = false;
			(FWorkingThread as SBPublicKeyCrypto.TElPublicKeyCryptoWorkingThread).Operation = SBPublicKeyCrypto.TSBPublicKeyOperation.pkoSign;
			FWorkingThread.FreeOnTerminate = true;
			(FWorkingThread as SBPublicKeyCrypto.TElPublicKeyCryptoWorkingThread).Resume();
		}

		/// <summary>
		/// Stream variant of BeginSign; the worker gets the streams and Count.
		/// </summary>
		public void BeginSign(System.IO.Stream InStream, System.IO.Stream OutStream, int Count = 0)
		{
			if (FBusy)
				throw new SBPublicKeyCrypto.EElPublicKeyCryptoError("Async operation pending");
			if (!(this.SupportsSigning))
				throw new SBPublicKeyCrypto.EElPublicKeyCryptoError("Unsupported operation");
			if (FKeyMaterial == null || !(FKeyMaterial.SecretKey))
				throw new SBPublicKeyCrypto.EElPublicKeyCryptoError("Secret key not found");
			this.OptionallyCheckKeyMaterialValidity();
			EstimateOutputSize(null, 0, Count, SBPublicKeyCrypto.TSBPublicKeyOperation.pkoSign);
			FBusy = true;
			FOutputIsStream = true;
			FAsyncOperationFinished = false;
			FAsyncOperationSucceeded = false;
			FAsyncOperationError = "";
			FAsyncOperation = SBPublicKeyCrypto.TSBPublicKeyOperation.pkoSign;
			FWorkingThread = new SBPublicKeyCrypto.TElPublicKeyCryptoWorkingThread(this);
			(FWorkingThread as SBPublicKeyCrypto.TElPublicKeyCryptoWorkingThread).StreamInput = true;
			(FWorkingThread as SBPublicKeyCrypto.TElPublicKeyCryptoWorkingThread).InStream = InStream;
			(FWorkingThread as SBPublicKeyCrypto.TElPublicKeyCryptoWorkingThread).OutStream = OutStream;
			(FWorkingThread as SBPublicKeyCrypto.TElPublicKeyCryptoWorkingThread).Count = Count;
			(FWorkingThread as SBPublicKeyCrypto.TElPublicKeyCryptoWorkingThread).Operation = SBPublicKeyCrypto.TSBPublicKeyOperation.pkoSign;
			FWorkingThread.FreeOnTerminate = true;
			(FWorkingThread as SBPublicKeyCrypto.TElPublicKeyCryptoWorkingThread).Resume();
		}

		/// <summary>
		/// Same contract as the buffer form of EndEncrypt, for a buffer-based signature.
		/// </summary>
		public bool EndSign(ref byte[] OutBuffer, int OutIndex, ref int OutSize)
		{
			bool __local_result;
			if (!(FBusy))
				throw new SBPublicKeyCrypto.EElPublicKeyCryptoError("No async operation pending");
			if (FOutputIsStream || !(FAsyncOperation == SBPublicKeyCrypto.TSBPublicKeyOperation.pkoSign))
				throw new SBPublicKeyCrypto.EElPublicKeyCryptoError("Incorrect function call");
			while (!(FAsyncOperationFinished))
			{
				SBThreading.__Global.Sleep(50);
			}

			__local_result = false;
			if (!(FAsyncOperationSucceeded))
			{
				FBusy = false;
				if (((FAsyncOperationError != null) ? FAsyncOperationError.Length : 0) > 0)
					throw new SBPublicKeyCrypto.EElPublicKeyCryptoAsyncError(FAsyncOperationError);
				else
					throw new SBPublicKeyCrypto.EElPublicKeyCryptoAsyncError("Async operation failed");
			}

			if (OutSize < ((FOutput != null) ? FOutput.Length : 0))
			{
				if (OutSize == 0)
				{
					OutSize = (FOutput != null) ? FOutput.Length : 0;
					return __local_result;
				}

				throw new SBPublicKeyCrypto.EElPublicKeyCryptoError("Output buffer is too small");
			}

			SBBufferUtils.__Global.SBMove(FOutput, 0, OutBuffer, OutIndex, (FOutput != null) ? FOutput.Length : 0);
			OutSize = (FOutput != null) ? FOutput.Length : 0;
			FBusy = false;
			__local_result = true;
			return __local_result;
		}

		/// <summary>
		/// Ends a stream-based BeginSign.
		/// </summary>
		public void EndSign()
		{
			if (!(FBusy))
				throw new SBPublicKeyCrypto.EElPublicKeyCryptoError("No async operation pending");
			if (!(FOutputIsStream) || !(FAsyncOperation == SBPublicKeyCrypto.TSBPublicKeyOperation.pkoSign))
				throw new SBPublicKeyCrypto.EElPublicKeyCryptoError("Incorrect function call");
			while (!(FAsyncOperationFinished))
			{
				SBThreading.__Global.Sleep(50);
			}

			if (!(FAsyncOperationSucceeded))
			{
				FBusy = false;
				if (((FAsyncOperationError != null) ? FAsyncOperationError.Length : 0) > 0)
					throw new SBPublicKeyCrypto.EElPublicKeyCryptoAsyncError(FAsyncOperationError);
				else
					throw new SBPublicKeyCrypto.EElPublicKeyCryptoAsyncError("Async operation failed");
			}

			FBusy = false;
		}

		/// <summary>
		/// Asynchronous detached signing of a buffer. Input is decoded by InputEncoding here,
		/// whereas SignDetached copies it raw when InputIsHash is set.
		/// </summary>
		public void BeginSignDetached(byte[] InBuffer, int InIndex, int InSize)
		{
			if (FBusy)
				throw new SBPublicKeyCrypto.EElPublicKeyCryptoError("Async operation pending");
			if (!(this.SupportsSigning))
				throw new SBPublicKeyCrypto.EElPublicKeyCryptoError("Unsupported operation");
			if (FKeyMaterial == null || !(FKeyMaterial.SecretKey))
				throw new SBPublicKeyCrypto.EElPublicKeyCryptoError("Secret key not found");
			this.OptionallyCheckKeyMaterialValidity();
			this.DecodeInput(InBuffer, InIndex, InSize);
			this.EstimateOutputSize(FInputSpool, 0, (FInputSpool != null) ? FInputSpool.Length : 0, SBPublicKeyCrypto.TSBPublicKeyOperation.pkoSignDetached);
			FBusy = true;
			FOutputIsStream = false;
			FAsyncOperationFinished = false;
			FAsyncOperationSucceeded = false;
			FAsyncOperationError = "";
			FAsyncOperation = SBPublicKeyCrypto.TSBPublicKeyOperation.pkoSignDetached;
			FWorkingThread = new SBPublicKeyCrypto.TElPublicKeyCryptoWorkingThread(this);
			(FWorkingThread as SBPublicKeyCrypto.TElPublicKeyCryptoWorkingThread).StreamInput = false;
			(FWorkingThread as SBPublicKeyCrypto.TElPublicKeyCryptoWorkingThread).Operation = SBPublicKeyCrypto.TSBPublicKeyOperation.pkoSignDetached;
			FWorkingThread.FreeOnTerminate = true;
			(FWorkingThread as SBPublicKeyCrypto.TElPublicKeyCryptoWorkingThread).Resume();
		}

		/// <summary>
		/// Stream variant of BeginSignDetached.
		/// </summary>
		public void BeginSignDetached(System.IO.Stream InStream, System.IO.Stream OutStream, int Count = 0)
		{
			if (FBusy)
				throw new SBPublicKeyCrypto.EElPublicKeyCryptoError("Async operation pending");
			if (!(this.SupportsSigning))
				throw new SBPublicKeyCrypto.EElPublicKeyCryptoError("Unsupported operation");
			if (FKeyMaterial == null || !(FKeyMaterial.SecretKey))
				throw new SBPublicKeyCrypto.EElPublicKeyCryptoError("Secret key not found");
			this.OptionallyCheckKeyMaterialValidity();
			EstimateOutputSize(null, 0, Count, SBPublicKeyCrypto.TSBPublicKeyOperation.pkoSignDetached);
			FBusy = true;
			FOutputIsStream = true;
			FAsyncOperationFinished = false;
			FAsyncOperationSucceeded = false;
			FAsyncOperationError = "";
			FAsyncOperation = SBPublicKeyCrypto.TSBPublicKeyOperation.pkoSignDetached;
			FWorkingThread = new SBPublicKeyCrypto.TElPublicKeyCryptoWorkingThread(this);
			(FWorkingThread as SBPublicKeyCrypto.TElPublicKeyCryptoWorkingThread).StreamInput = true;
			(FWorkingThread as SBPublicKeyCrypto.TElPublicKeyCryptoWorkingThread).InStream = InStream;
			(FWorkingThread as SBPublicKeyCrypto.TElPublicKeyCryptoWorkingThread).OutStream = OutStream;
			(FWorkingThread as SBPublicKeyCrypto.TElPublicKeyCryptoWorkingThread).Count = Count;
			(FWorkingThread as SBPublicKeyCrypto.TElPublicKeyCryptoWorkingThread).Operation = SBPublicKeyCrypto.TSBPublicKeyOperation.pkoSignDetached;
			FWorkingThread.FreeOnTerminate = true;
			(FWorkingThread as SBPublicKeyCrypto.TElPublicKeyCryptoWorkingThread).Resume();
		}

		/// <summary>
		/// Same contract as the buffer form of EndEncrypt, for a buffer-based detached signature.
		/// </summary>
		public bool EndSignDetached(ref byte[] OutBuffer, int OutIndex, ref int OutSize)
		{
			bool __local_result;
			if (!(FBusy))
				throw new SBPublicKeyCrypto.EElPublicKeyCryptoError("No async operation pending");
			if (FOutputIsStream || !(FAsyncOperation == SBPublicKeyCrypto.TSBPublicKeyOperation.pkoSignDetached))
				throw new SBPublicKeyCrypto.EElPublicKeyCryptoError("Incorrect function call");
			while (!(FAsyncOperationFinished))
			{
				SBThreading.__Global.Sleep(50);
			}

			__local_result = false;
			if (!(FAsyncOperationSucceeded))
			{
				FBusy = false;
				if (((FAsyncOperationError != null) ? FAsyncOperationError.Length : 0) > 0)
					throw new SBPublicKeyCrypto.EElPublicKeyCryptoAsyncError(FAsyncOperationError);
				else
					throw new SBPublicKeyCrypto.EElPublicKeyCryptoAsyncError("Async operation failed");
			}

			if (OutSize < ((FOutput != null) ? FOutput.Length : 0))
			{
				if (OutSize == 0)
				{
					OutSize = (FOutput != null) ? FOutput.Length : 0;
					return __local_result;
				}

				throw new SBPublicKeyCrypto.EElPublicKeyCryptoError("Output buffer is too small");
			}

			SBBufferUtils.__Global.SBMove(FOutput, 0, OutBuffer, OutIndex, (FOutput != null) ? FOutput.Length : 0);
			OutSize = (FOutput != null) ? FOutput.Length : 0;
			FBusy = false;
			__local_result = true;
			return __local_result;
		}

		/// <summary>
		/// Ends a stream-based BeginSignDetached.
		/// </summary>
		public void EndSignDetached()
		{
			if (!(FBusy))
				throw new SBPublicKeyCrypto.EElPublicKeyCryptoError("No async operation pending");
			if (!(FOutputIsStream) || !(FAsyncOperation == SBPublicKeyCrypto.TSBPublicKeyOperation.pkoSignDetached))
				throw new SBPublicKeyCrypto.EElPublicKeyCryptoError("Incorrect function call");
			while (!(FAsyncOperationFinished))
			{
				SBThreading.__Global.Sleep(50);
			}

			if (!(FAsyncOperationSucceeded))
			{
				FBusy = false;
				if (((FAsyncOperationError != null) ? FAsyncOperationError.Length : 0) > 0)
					throw new SBPublicKeyCrypto.EElPublicKeyCryptoAsyncError(FAsyncOperationError);
				else
					throw new SBPublicKeyCrypto.EElPublicKeyCryptoAsyncError("Async operation failed");
			}

			FBusy = false;
		}

		/// <summary>
		/// Asynchronous verification of a buffer that carries its own signature, with the public
		/// key.
		/// </summary>
		public void BeginVerify(byte[] InBuffer, int InIndex, int InSize)
		{
			if (FBusy)
				throw new SBPublicKeyCrypto.EElPublicKeyCryptoError("Async operation pending");
			if (!(this.SupportsSigning))
				throw new SBPublicKeyCrypto.EElPublicKeyCryptoError("Unsupported operation");
			if (FKeyMaterial == null || !(FKeyMaterial.PublicKey))
				throw new SBPublicKeyCrypto.EElPublicKeyCryptoError("Public key not found");
			this.OptionallyCheckKeyMaterialValidity();
			this.DecodeInput(InBuffer, InIndex, InSize);
			this.EstimateOutputSize(FInputSpool, 0, (FInputSpool != null) ? FInputSpool.Length : 0, SBPublicKeyCrypto.TSBPublicKeyOperation.pkoVerify);
			FBusy = true;
			FOutputIsStream = false;
			FAsyncOperationFinished = false;
			FAsyncOperationSucceeded = false;
			FAsyncOperationError = "";
			FAsyncOperation = SBPublicKeyCrypto.TSBPublicKeyOperation.pkoVerify;
			FWorkingThread = new SBPublicKeyCrypto.TElPublicKeyCryptoWorkingThread(this);
			(FWorkingThread as SBPublicKeyCrypto.TElPublicKeyCryptoWorkingThread).StreamInput = false;
			(FWorkingThread as SBPublicKeyCrypto.TElPublicKeyCryptoWorkingThread).Operation = SBPublicKeyCrypto.TSBPublicKeyOperation.pkoVerify;
			FWorkingThread.FreeOnTerminate = true;
			(FWorkingThread as SBPublicKeyCrypto.TElPublicKeyCryptoWorkingThread).Resume();
		}

		/// <summary>
		/// Stream variant of BeginVerify.
		/// </summary>
		public void BeginVerify(System.IO.Stream InStream, System.IO.Stream OutStream, int Count = 0)
		{
			if (FBusy)
				throw new SBPublicKeyCrypto.EElPublicKeyCryptoError("Async operation pending");
			if (!(this.SupportsSigning))
				throw new SBPublicKeyCrypto.EElPublicKeyCryptoError("Unsupported operation");
			if (FKeyMaterial == null || !(FKeyMaterial.PublicKey))
				throw new SBPublicKeyCrypto.EElPublicKeyCryptoError("Public key not found");
			this.OptionallyCheckKeyMaterialValidity();
			EstimateOutputSize(null, 0, Count, SBPublicKeyCrypto.TSBPublicKeyOperation.pkoVerify);
			FBusy = true;
			FOutputIsStream = true;
			FAsyncOperationFinished = false;
			FAsyncOperationSucceeded = false;
			FAsyncOperationError = "";
			FAsyncOperation = SBPublicKeyCrypto.TSBPublicKeyOperation.pkoVerify;
			FWorkingThread = new SBPublicKeyCrypto.TElPublicKeyCryptoWorkingThread(this);
			(FWorkingThread as SBPublicKeyCrypto.TElPublicKeyCryptoWorkingThread).StreamInput = true;
			(FWorkingThread as SBPublicKeyCrypto.TElPublicKeyCryptoWorkingThread).InStream = InStream;
			(FWorkingThread as SBPublicKeyCrypto.TElPublicKeyCryptoWorkingThread).OutStream = OutStream;
			(FWorkingThread as SBPublicKeyCrypto.TElPublicKeyCryptoWorkingThread).Count = Count;
			(FWorkingThread as SBPublicKeyCrypto.TElPublicKeyCryptoWorkingThread).Operation = SBPublicKeyCrypto.TSBPublicKeyOperation.pkoVerify;
			FWorkingThread.FreeOnTerminate = true;
			(FWorkingThread as SBPublicKeyCrypto.TElPublicKeyCryptoWorkingThread).Resume();
		}

		/// <summary>
		/// Like the buffer form of EndEncrypt, and also hands back FVerificationResult. On the
		/// size-query return, VerificationResult is left untouched.
		/// </summary>
		public bool EndVerify(ref byte[] OutBuffer, int OutIndex, ref int OutSize, ref TSBPublicKeyVerificationResult VerificationResult)
		{
			bool __local_result;
			if (!(FBusy))
				throw new SBPublicKeyCrypto.EElPublicKeyCryptoError("No async operation pending");
			if (FOutputIsStream || !(FAsyncOperation == SBPublicKeyCrypto.TSBPublicKeyOperation.pkoVerify))
				throw new SBPublicKeyCrypto.EElPublicKeyCryptoError("Incorrect function call");
			while (!(FAsyncOperationFinished))
			{
				SBThreading.__Global.Sleep(50);
			}

			__local_result = false;
			if (!(FAsyncOperationSucceeded))
			{
				FBusy = false;
				if (((FAsyncOperationError != null) ? FAsyncOperationError.Length : 0) > 0)
					throw new SBPublicKeyCrypto.EElPublicKeyCryptoAsyncError(FAsyncOperationError);
				else
					throw new SBPublicKeyCrypto.EElPublicKeyCryptoAsyncError("Async operation failed");
			}

			if (OutSize < ((FOutput != null) ? FOutput.Length : 0))
			{
				if (OutSize == 0)
				{
					OutSize = (FOutput != null) ? FOutput.Length : 0;
					return __local_result;
				}

				throw new SBPublicKeyCrypto.EElPublicKeyCryptoError("Output buffer is too small");
			}

			SBBufferUtils.__Global.SBMove(FOutput, 0, OutBuffer, OutIndex, (FOutput != null) ? FOutput.Length : 0);
			OutSize = (FOutput != null) ? FOutput.Length : 0;
			VerificationResult = FVerificationResult;
			FBusy = false;
			__local_result = true;
			return __local_result;
		}

		/// <summary>
		/// Ends a stream-based BeginVerify and returns the worker's verification result.
		/// </summary>
		public TSBPublicKeyVerificationResult EndVerify()
		{
			TSBPublicKeyVerificationResult __local_result;
			if (!(FBusy))
				throw new SBPublicKeyCrypto.EElPublicKeyCryptoError("No async operation pending");
			if (!(FOutputIsStream) || !(FAsyncOperation == SBPublicKeyCrypto.TSBPublicKeyOperation.pkoVerify))
				throw new SBPublicKeyCrypto.EElPublicKeyCryptoError("Incorrect function call");
			while (!(FAsyncOperationFinished))
			{
				SBThreading.__Global.Sleep(50);
			}

			if (!(FAsyncOperationSucceeded))
			{
				FBusy = false;
				if (((FAsyncOperationError != null) ? FAsyncOperationError.Length : 0) > 0)
					throw new SBPublicKeyCrypto.EElPublicKeyCryptoAsyncError(FAsyncOperationError);
				else
					throw new SBPublicKeyCrypto.EElPublicKeyCryptoAsyncError("Async operation failed");
			}

			__local_result = FVerificationResult;
			FBusy = false;
			return __local_result;
		}

		/// <summary>
		/// Unlike the other Begin methods, VerifyInit runs on the calling thread with the decoded
		/// signature, before the data replaces it in FInputSpool. An invalid-signature error from
		/// it is not caught and reaches the caller. The work left matches the buffer form of
		/// InternalVerifyDetached, which expects VerifyInit to be done.
		/// </summary>
		public void BeginVerifyDetached(byte[] InBuffer, int InIndex, int InSize, byte[] SigBuffer, int SigIndex, int SigSize)
		{
			if (FBusy)
				throw new SBPublicKeyCrypto.EElPublicKeyCryptoError("Async operation pending");
			if (!(this.SupportsSigning))
				throw new SBPublicKeyCrypto.EElPublicKeyCryptoError("Unsupported operation");
			if (FKeyMaterial == null || !(FKeyMaterial.PublicKey))
				throw new SBPublicKeyCrypto.EElPublicKeyCryptoError("Public key not found");
			this.OptionallyCheckKeyMaterialValidity();
			this.DecodeInput(SigBuffer, SigIndex, SigSize);
			VerifyInit(true, FInputSpool, 0, (FInputSpool != null) ? FInputSpool.Length : 0);
			if (!(FInputIsHash))
				this.DecodeInput(InBuffer, InIndex, InSize);
			else
			{
				SBUtils.__Global.SetLength(ref FInputSpool, InSize);
				SBBufferUtils.__Global.SBMove(InBuffer, InIndex, FInputSpool, 0, InSize);
			}

			FBusy = true;
			FOutputIsStream = false;
			FAsyncOperationFinished = false;
			FAsyncOperationSucceeded = false;
			FAsyncOperationError = "";
			FAsyncOperation = SBPublicKeyCrypto.TSBPublicKeyOperation.pkoVerifyDetached;
			FWorkingThread = new SBPublicKeyCrypto.TElPublicKeyCryptoWorkingThread(this);
			(FWorkingThread as SBPublicKeyCrypto.TElPublicKeyCryptoWorkingThread).StreamInput = false;
			(FWorkingThread as SBPublicKeyCrypto.TElPublicKeyCryptoWorkingThread).Operation = SBPublicKeyCrypto.TSBPublicKeyOperation.pkoVerifyDetached;
			FWorkingThread.FreeOnTerminate = true;
			(FWorkingThread as SBPublicKeyCrypto.TElPublicKeyCryptoWorkingThread).Resume();
		}

		/// <summary>
		/// Nothing is read here; both streams and both counts go to the worker, so reading and
		/// decoding errors show up only in EndVerifyDetached.
		/// </summary>
		public void BeginVerifyDetached(System.IO.Stream InStream, System.IO.Stream SigStream, int InCount = 0, int SigCount = 0)
		{
			if (FBusy)
				throw new SBPublicKeyCrypto.EElPublicKeyCryptoError("Async operation pending");
			if (!(this.SupportsSigning))
				throw new SBPublicKeyCrypto.EElPublicKeyCryptoError("Unsupported operation");
			if (FKeyMaterial == null || !(FKeyMaterial.PublicKey))
				throw new SBPublicKeyCrypto.EElPublicKeyCryptoError("Public key not found");
			this.OptionallyCheckKeyMaterialValidity();
			FBusy = true;
			FOutputIsStream = true;
			FAsyncOperationFinished = false;
			FAsyncOperationSucceeded = false;
			FAsyncOperationError = "";
			FAsyncOperation = SBPublicKeyCrypto.TSBPublicKeyOperation.pkoVerifyDetached;
			FWorkingThread = new SBPublicKeyCrypto.TElPublicKeyCryptoWorkingThread(this);
			(FWorkingThread as SBPublicKeyCrypto.TElPublicKeyCryptoWorkingThread).StreamInput = true;
			(FWorkingThread as SBPublicKeyCrypto.TElPublicKeyCryptoWorkingThread).InStream = InStream;
			(FWorkingThread as SBPublicKeyCrypto.TElPublicKeyCryptoWorkingThread).SigStream = SigStream;
			(FWorkingThread as SBPublicKeyCrypto.TElPublicKeyCryptoWorkingThread).Count = InCount;
			(FWorkingThread as SBPublicKeyCrypto.TElPublicKeyCryptoWorkingThread).SigCount = SigCount;
			(FWorkingThread as SBPublicKeyCrypto.TElPublicKeyCryptoWorkingThread).Operation = SBPublicKeyCrypto.TSBPublicKeyOperation.pkoVerifyDetached;
			FWorkingThread.FreeOnTerminate = true;
			(FWorkingThread as SBPublicKeyCrypto.TElPublicKeyCryptoWorkingThread).Resume();
		}

		/// <summary>
		/// Does not check FOutputIsStream, so it ends either form of BeginVerifyDetached and
		/// returns the stored verification result.
		/// </summary>
		public TSBPublicKeyVerificationResult EndVerifyDetached()
		{
			TSBPublicKeyVerificationResult __local_result;
			if (!(FBusy))
				throw new SBPublicKeyCrypto.EElPublicKeyCryptoError("No async operation pending");
			if (FAsyncOperation != SBPublicKeyCrypto.TSBPublicKeyOperation.pkoVerifyDetached)
				throw new SBPublicKeyCrypto.EElPublicKeyCryptoError("Incorrect function call");
			while (!(FAsyncOperationFinished))
			{
				SBThreading.__Global.Sleep(50);
			}

			if (!(FAsyncOperationSucceeded))
			{
				FBusy = false;
				if (((FAsyncOperationError != null) ? FAsyncOperationError.Length : 0) > 0)
					throw new SBPublicKeyCrypto.EElPublicKeyCryptoAsyncError(FAsyncOperationError);
				else
					throw new SBPublicKeyCrypto.EElPublicKeyCryptoAsyncError("Async operation failed");
			}

			__local_result = FVerificationResult;
			FBusy = false;
			return __local_result;
		}

		/// <summary>
		/// Asks the worker to terminate, then waits for OnThreadTerminate to mark it finished
		/// before clearing FBusy. The outcome fields of the cancelled run stay as the worker left
		/// them. With no running worker, it only clears FBusy.
		/// </summary>
		public void CancelAsyncOperation()
		{
			if (FBusy && FWorkingThread != null)
			{
				FWorkingThread.Terminate();
				while (!(FAsyncOperationFinished))
				{
					SBThreading.__Global.Sleep(50);
				}

			}

			FBusy = false;
		}

		/// <summary>
		/// The setter goes through SetKeyMaterial and has no effect while busy.
		/// </summary>
		public SBPublicKeyCrypto.TElPublicKeyMaterial KeyMaterial
		{
			get
			{
				return FKeyMaterial;
			}

			set
			{
				this.SetKeyMaterial(value);
			}
		}

		/// <summary>
		/// Reading this on the base class throws, because GetSupportsEncryption throws there.
		/// </summary>
		public bool SupportsEncryption
		{
			get
			{
				return this.GetSupportsEncryption();
			}

		}

		public bool SupportsSigning
		{
			get
			{
				return this.GetSupportsSigning();
			}

		}

		/// <summary>
		/// Setting it while busy has no effect; otherwise the context property is updated too.
		/// </summary>
		public bool InputIsHash
		{
			get
			{
				return FInputIsHash;
			}

			set
			{
				this.SetInputIsHash(value);
			}

		}

		public TSBPublicKeyCryptoEncoding InputEncoding
		{
			get
			{
				return FInputEncoding;
			}

			set
			{
				this.SetInputEncoding(value);
			}

		}

		public TSBPublicKeyCryptoEncoding OutputEncoding
		{
			get
			{
				return FOutputEncoding;
			}

			set
			{
				this.SetOutputEncoding(value);
			}

		}

		public bool Busy
		{
			get
			{
				return FBusy;
			}

		}

		/// <summary>
		/// Reads SB_ALGORITHM_UNKNOWN while busy, and the context's value when a context exists.
		/// </summary>
		public int HashAlgorithm
		{
			get
			{
				return this.GetHashAlgorithm();
			}

			set
			{
				this.SetHashAlgorithm(value);
			}

		}

		/// <summary>
		/// Becomes true only after OnAsyncOperationFinished has been raised.
		/// </summary>
		public bool AsyncOperationFinished
		{
			get
			{
				return FAsyncOperationFinished;
			}

		}

		/// <summary>
		/// These accessors combine and remove delegates on the field directly, so unlike
		/// SetOnAsyncOperationFinished they also work while busy.
		/// </summary>
		public event TSBAsyncOperationFinishedEvent OnAsyncOperationFinished
		{
			add
			{
				FOnAsyncOperationFinished = System.Delegate.Combine(FOnAsyncOperationFinished, value) as TSBAsyncOperationFinishedEvent;
			}

			remove
			{
				FOnAsyncOperationFinished = System.Delegate.Remove(FOnAsyncOperationFinished, value) as TSBAsyncOperationFinishedEvent;
			}

		}

		/// <summary>
		/// Virtual access to the descriptor; the static helpers above use MetaClass.Instance
		/// directly instead.
		/// </summary>
		public virtual MetaClass GetMetaClass()
		{
			return TElPublicKeyCrypto.MetaClass.Instance;
		}

		/// <summary>
		/// Base answer: no algorithm is supported, whether asked by id or by OID.
		/// </summary>
		protected internal static bool CheckAlgorithmSupported(TElPublicKeyCrypto.MetaClass metaClass, int Alg)
		{
			bool result = false;
			return result;
		}

		protected internal static bool CheckAlgorithmSupported(TElPublicKeyCrypto.MetaClass metaClass, byte[] OID)
		{
			bool result = false;
			return result;
		}

		/// <summary>
		/// Default name and description returned by the base descriptor.
		/// </summary>
		protected internal static string GetDefaultName(TElPublicKeyCrypto.MetaClass metaClass)
		{
			string result = "Empty";
			return result;
		}

		protected internal static string GetDefaultDescription(TElPublicKeyCrypto.MetaClass metaClass)
		{
			string result = "Base class for public key encryption. Do not instantiate.";
			return result;
		}

		/// <summary>
		/// Maps an operation to the code given to providers' IsOperationSupported and
		/// GetSuitableProvider: Encrypt 1, Decrypt 2, Sign 3, SignDetached 4, Verify 5,
		/// VerifyDetached 6, KeyAgreement 9, anything else 0. For example,
		/// GetSuitableCryptoProvider called for pkoVerify tests support with code 5.
		/// </summary>
		internal static int GetOperationCode(TSBPublicKeyOperation OpType)
		{
			int result;
			switch (OpType)
			{
				case SBPublicKeyCrypto.TSBPublicKeyOperation.pkoEncrypt:
					result = 1;
					break;
				case SBPublicKeyCrypto.TSBPublicKeyOperation.pkoDecrypt:
					result = 2;
					break;
				case SBPublicKeyCrypto.TSBPublicKeyOperation.pkoSign:
					result = 3;
					break;
				case SBPublicKeyCrypto.TSBPublicKeyOperation.pkoSignDetached:
					result = 4;
					break;
				case SBPublicKeyCrypto.TSBPublicKeyOperation.pkoVerify:
					result = 5;
					break;
				case SBPublicKeyCrypto.TSBPublicKeyOperation.pkoVerifyDetached:
					result = 6;
					break;
				case SBPublicKeyCrypto.TSBPublicKeyOperation.pkoKeyAgreement:
					result = 9;
					break;
				default:
					result = 0;
					break;
			}

			return result;
		}

		/// <summary>
		/// Descriptor kept as a singleton in Instance, which the static constructor creates. Its
		/// virtual queries delegate to the static helpers of TElPublicKeyCrypto, and its Create
		/// overloads build TElPublicKeyCrypto objects; a derived descriptor can override each of
		/// them.
		/// </summary>
		public class MetaClass
		{
			public static readonly SBPublicKeyCrypto.TElPublicKeyCrypto.MetaClass Instance;

			protected internal MetaClass() : base()
			{
			}

			static MetaClass()
			{
				Instance = new TElPublicKeyCrypto.MetaClass();
			}

			public virtual System.Type ActualType()
			{
				return typeof(TElPublicKeyCrypto);
			}

			/// <summary>
			/// Lets the descriptor be used wherever a System.Type is expected, yielding
			/// ActualType's result.
			/// </summary>
			public static implicit operator System.Type(SBPublicKeyCrypto.TElPublicKeyCrypto.MetaClass aInst)
			{
				return aInst.ActualType();
			}

			protected internal virtual bool IsAlgorithmSupported(int Alg)
			{
				return TElPublicKeyCrypto.CheckAlgorithmSupported(this, Alg);
			}

			protected internal virtual bool IsAlgorithmSupported(byte[] OID)
			{
				return TElPublicKeyCrypto.CheckAlgorithmSupported(this, OID);
			}

			protected internal virtual string GetName()
			{
				return TElPublicKeyCrypto.GetDefaultName(this);
			}

			protected internal virtual string GetDescription()
			{
				return TElPublicKeyCrypto.GetDefaultDescription(this);
			}

			/// <summary>
			/// Each Create overload calls the constructor with the same arguments and returns the
			/// new object typed as object.
			/// </summary>
			public virtual object Create(byte[] OID, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			{
				return new SBPublicKeyCrypto.TElPublicKeyCrypto(OID, CryptoProvider);
			}

			public virtual object Create(int Alg, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			{
				return new SBPublicKeyCrypto.TElPublicKeyCrypto(Alg, CryptoProvider);
			}

			public virtual object Create(SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			{
				return new SBPublicKeyCrypto.TElPublicKeyCrypto(CryptoProvider);
			}

			public virtual object Create(byte[] OID, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			{
				return new SBPublicKeyCrypto.TElPublicKeyCrypto(OID, Manager, CryptoProvider);
			}

			public virtual object Create(int Alg, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			{
				return new SBPublicKeyCrypto.TElPublicKeyCrypto(Alg, Manager, CryptoProvider);
			}

			public virtual object Create(SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			{
				return new SBPublicKeyCrypto.TElPublicKeyCrypto(Manager, CryptoProvider);
			}

			public virtual object Create()
			{
				return new SBPublicKeyCrypto.TElPublicKeyCrypto();
			}
		}
	}
}
