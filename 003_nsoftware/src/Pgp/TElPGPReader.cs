/*
 * Reads OpenPGP data from a stream or file, decrypting, decompressing, dearmoring and checking
 * signatures, and writes the recovered literal data to a caller stream, a file or, for .tar
 * payloads, to each extracted entry. DecryptAndVerify drives a chain of TElPGPProcessingUnit
 * objects in FProcessingUnits. Synchronize feeds input chunks into the first unit and pumps output
 * down the chain, while unit callbacks such as ProcessingUnitNewStream append units, wire keyrings
 * and passphrase handlers, and choose the destination stream. Signatures found during processing
 * are collected in FSignatures and checked after the loop against contexts in the three hashing
 * pools, together with FV5LiteralMD built from the literal packet. VerifyDetached skips the unit
 * chain and hashes the source directly. FDestStream, FFreeOnExit, FTempStream and FIsTarArchive
 * are shared run state that each run resets and releases in its finally blocks.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.IO;
using SBBaseClasses;
using SBCustomFSAdapter;
using SBDiskFSAdapter;
using SBLists;
using SBPGPConstants;
using SBPGPEntities;
using SBPGPExceptions;
using SBPGPKeys;
using SBPGPMD;
using SBPGPStreams;
using SBPGPUtils;
using SBStrUtils;
using SBStreams;
using SBTar;
using SBUtils;
using SBTypes;

namespace Pgp
{
	/// <summary>
	/// Per-run state lives in instance fields that each DecryptAndVerify or VerifyDetached call
	/// resets at its start.
	/// </summary>
	[SBTypes.PopulateAsyncMethods(true)]
	public class TElPGPReader : TSBComponentBase
	{
		
		/// <summary>
		/// Ordered chain of processing units: unit 0 receives raw input in Synchronize, and each
		/// later unit receives the output of the one before it. A unit is appended whenever a
		/// non-atomic inner stream is found.
		/// </summary>
		internal TSBDisposableObjectList FProcessingUnits;

		/// <summary>
		/// TElPGPSignature objects gathered during a run, either from ProcessingUnitSignature or
		/// parsed from a detached signature, and freed by ClearSignatures.
		/// </summary>
		internal TSBDisposableObjectList FSignatures;

		/// <summary>
		/// Input consumed by the first unit (skipped plus processed bytes), captured in the step
		/// where DecryptAndVerify sees processing finish.
		/// </summary>
		internal long FProcessedLength;
		
		/// <summary>
		/// Running total of bytes read from FSourceStream, used as the progress position when the
		/// input length is undefined.
		/// </summary>
		internal long FTotalRead;
		
		/// <summary>
		/// True only while DecryptAndVerifyFile or VerifyDetachedFile runs. It switches output
		/// routing from OutputStream and OnCreateOutputStream to files named by OutputFile or
		/// OnRequestOutputFile.
		/// </summary>
		internal Boolean FFileInput;
		
		internal Boolean FOutputFileOpened;
		
		internal String FOutputFile;
		
		internal TSBPGPArmoredEvent FOnArmored;
		
		internal TSBPGPCompressedEvent FOnCompressed;
		
		internal TSBPGPEncryptedEvent FOnEncrypted;
		
		internal TSBPGPCreateOutputStreamEvent FOnCreateOutputStream;
		
		internal TSBPGPRequestOutputFileEvent FOnRequestOutputFile;
		
		internal TSBPGPSignedEvent FOnSigned;
		
		internal TSBPGPProgressEvent FOnProgress;
		
		internal TSBPGPPassphraseEvent FOnPassphrase;
		
		internal TSBPGPKeyPassphraseEvent FOnKeyPassphrase;
		
		internal TSBPGPSignaturesEvent FOnSignatures;
		
		internal TSBPGPFileExtractionStartEvent FOnFileExtractionStart;
		
		internal TSBPGPFileExtractionFinishEvent FOnFileExtractionFinish;
		
		internal TSBPGPMultipleFilesFoundEvent FOnMultipleFilesFound;
		
		internal TSBPGPTemporaryStreamEvent FOnTemporaryStream;
		
		internal TElPGPKeyring FDecryptingKeys;
		
		internal TElPGPKeyring FVerifyingKeys;
		
		/// <summary>
		/// Hash contexts for binary (class 0x00) signatures, looked up by algorithm and salt.
		/// </summary>
		internal TElPGPHashingPool FHashingPool;
		
		/// <summary>
		/// Hash contexts for text (class 0x01) signatures with CompMode false; these are checked
		/// first for text signatures.
		/// </summary>
		internal TElPGPHashingPool FTextHashingPool;
		
		/// <summary>
		/// Second set of text-signature contexts with CompMode true, consulted only when the first
		/// text pool does not give the needed result.
		/// </summary>
		internal TElPGPHashingPool FBuggyTextHashingPool;
		
		internal Stream FOutputStream;
		
		internal String FPassphrase;
		
		internal String FKeyPassphrase;
		
		internal int FEncryptionAlgorithm;
		
		internal int FAEADAlgorithm;
		
		internal int FCompressionAlgorithm;
		
		internal TSBPGPProtectionType FProtection;
		
		internal TSBPGPMemoryConsumptionStrategy FMemoryConsumptionStrategy;
		
		internal Boolean FIgnoreDataPacketLengths;
		
		internal TElCustomFileSystemAdapter FDefaultFSAdapter;
		
		internal TElCustomFileSystemAdapter FFileSystemAdapter;
		
		/// <summary>
		/// When true and no count is given, input is read until Read returns 0 instead of up to the
		/// stream size, and progress totals are reported as -1.
		/// </summary>
		internal Boolean FUndefInputLength;
		
		/// <summary>
		/// Literal-data metadata passed to every key Verify call. It holds a format byte, a
		/// name-length byte, the UTF-8 name and a 4-byte big-endian timestamp, or six zero bytes
		/// before any literal packet is seen.
		/// </summary>
		internal byte[] FV5LiteralMD;
		
		/// <summary>
		/// Where Synchronize writes the output of an atomic unit; when null, the recovered data is
		/// read and dropped.
		/// </summary>
		protected internal Stream FDestStream;
		
		protected internal Stream FSourceStream;
		
		/// <summary>
		/// Temporary stream from CreateTemporaryStream, handed to cleartext-verifying streams. At
		/// the end of DecryptAndVerify it is freed or, when not owned, truncated and rewound.
		/// </summary>
		protected internal Stream FTempStream;
		
		/// <summary>
		/// Whether FDestStream belongs to the reader and must be freed at the end of
		/// DecryptAndVerify. It is false for OutputStream and is set by handlers of
		/// OnCreateOutputStream and OnTemporaryStream.
		/// </summary>
		protected internal Boolean FFreeOnExit;
		
		/// <summary>
		/// Ownership flag for FTempStream: true for the MemoryStream fallback, otherwise whatever
		/// the OnTemporaryStream handler sets.
		/// </summary>
		protected internal Boolean FDestroyTempStream;
		
		/// <summary>
		/// True when the literal data is buffered in FDestStream to be split into tar entries after
		/// processing. It also suppresses the single-file finish event.
		/// </summary>
		protected internal Boolean FIsTarArchive;
		
		/// <summary>
		/// Input bytes still to read in Synchronize; -1 means unlimited, so reading stops only at a
		/// zero-byte read.
		/// </summary>
		protected internal long FBytesLeft;
		
		/// <summary>
		/// Name and time of the literal packet (empty for cleartext-signed data), reported through
		/// OnFileExtractionFinish when a run ends without tar extraction.
		/// </summary>
		protected internal String FLastExtractedFilename;
		
		protected internal DateTime FLastExtractedTimestamp;
		
		/// <summary>
		/// Called by a processing unit when it discovers an inner stream. Unenveloping and
		/// cleartext-verifying streams are atomic: their output is final data, so Synchronize
		/// drains them into FDestStream and no further unit is added. Every other stream type gets
		/// a new unit appended at the end to receive its output. The method also wires the stream's
		/// callbacks, keyrings and hashing pools to this reader, and chooses the destination for
		/// cleartext-signed data.
		/// </summary>
		internal void ProcessingUnitNewStream(Object Sender, TElPGPStream Stream, ref Boolean Atomic)
		{
			TElPGPReader Self = this;
			
			if ((Stream is TElPGPUnenvelopingStream) || (Stream is TElPGPClearTextVerifyingStream))
			{
				Atomic = true;
			}
			else
			{
				Atomic = false;
			}
			// Decrypting streams look up keys in FDecryptingKeys and ask for passphrases through
			// this reader's handlers. StreamKeyIDs raises OnEncrypted, and StreamProcessingStart
			// records the algorithms.
			if (Stream is TElPGPDecryptingStream)
			{
				(Stream as TElPGPDecryptingStream).Keyring = FDecryptingKeys;
				(Stream as TElPGPDecryptingStream).FOnPassphrase = StreamPassphrase;
				(Stream as TElPGPDecryptingStream).FOnKeyPassphrase = StreamKeyPassphrase;
				(Stream as TElPGPDecryptingStream).FOnKeyIDs = StreamKeyIDs;
				(Stream as TElPGPDecryptingStream).FOnDecryptionStart = StreamProcessingStart;
			}
			else
			{
				// The unenveloping stream gets the three hashing pools that
				// ProcessingUnitHashAlgorithm fills and that DecryptAndVerify later reads for
				// verification.
				if (Stream is TElPGPUnenvelopingStream)
				{
					(Stream as TElPGPUnenvelopingStream).HashingPool = FHashingPool;
					(Stream as TElPGPUnenvelopingStream).TextHashingPool = FTextHashingPool;
					(Stream as TElPGPUnenvelopingStream).BuggyTextHashingPool = FBuggyTextHashingPool;
					(Stream as TElPGPUnenvelopingStream).FOnInfo = UnenvelopingStreamInfo;

				}
				else
				{
					if (Stream is TElPGPDearmoringStream)
					{
						(Stream as TElPGPDearmoringStream).FOnInfo = StreamInfo;

					}
					else
					{
						// Cleartext-signed data is checked by the stream itself against
						// FVerifyingKeys and reported through StreamSignatures; here the reader
						// only decides where its text goes.
						if (Stream is TElPGPClearTextVerifyingStream)
						{
							(Stream as TElPGPClearTextVerifyingStream).FOnKeyIDs = StreamKeyIDs;
							(Stream as TElPGPClearTextVerifyingStream).FOnSignatures = StreamSignatures;
							(Stream as TElPGPClearTextVerifyingStream).Keyring = FVerifyingKeys;
							// For stream input, OutputStream takes precedence and is never freed
							// by the reader. Otherwise the OnCreateOutputStream handler may supply
							// a stream and its ownership flag, with an empty name and zero time
							// because cleartext has no literal packet.
							if (!FFileInput)
							{
								if (FOutputStream != null)
								{
									FDestStream = FOutputStream;
									FFreeOnExit = false;
								}
								else
								{
									if (FOnCreateOutputStream != null)
									{
										FOnCreateOutputStream(this, "", new DateTime(0), ref FDestStream, ref FFreeOnExit);
									}
								}
								(Stream as TElPGPClearTextVerifyingStream).TempStream = Self.CreateTemporaryStream();
								FLastExtractedFilename = SBStrUtils.__Global.EmptyString;
								FLastExtractedTimestamp = SBDateUtils.__Global.EmptyDateTime();
								if (FOnFileExtractionStart != null)
								{
									FOnFileExtractionStart(this, "", new DateTime(0));
								}
							}
							else
							{
								// For file input, OutputFile is used if set, otherwise
								// OnRequestOutputFile may supply a name. With no name, FDestStream
								// is left unchanged.
								String FileName = FOutputFile;
								if ((SBStrUtils.__Global.SBLength(FileName) == 0) && (FOnRequestOutputFile != null))
								{
									FOnRequestOutputFile(this, "", new DateTime(0), ref FileName);
								}
								if (SBStrUtils.__Global.SBLength(FileName) > 0)
								{
									// FileMode.Create truncates an existing file, and the reader
									// owns this stream and frees it after the run.
									FDestStream = new FileStream(FileName, FileMode.Create);
									FFreeOnExit = true;
								}
								FLastExtractedFilename = SBStrUtils.__Global.EmptyString;
								FLastExtractedTimestamp = SBDateUtils.__Global.EmptyDateTime();
								if (FOnFileExtractionStart != null)
								{
									FOnFileExtractionStart(this, "", new DateTime(0));
								}
							}
						}
						else
						{
							// The algorithm is read on discovery and again when decompression
							// starts, through StreamProcessingStart; OnCompressed fires on
							// discovery.
							if (Stream is TElPGPDecompressingStream)
							{
								(Stream as TElPGPDecompressingStream).FOnDecompressionStart = StreamProcessingStart;
								FCompressionAlgorithm = (Stream as TElPGPDecompressingStream).Algorithm;
								if (FOnCompressed != null)
								{
									FOnCompressed(this);
								}
							}
						}
					}
				}
			}
			// Only non-atomic streams need a downstream unit to consume their output.
			if (!Atomic)
			{
				FProcessingUnits.Add(Self.CreateProcessingUnit());
			}
		}

		/// <summary>
		/// Called when a unit finishes. Its remaining output is drained in 64 KiB chunks into the
		/// next unit, which is then finalized, so completion cascades down the chain. For the last
		/// unit, or a sender not in the list, nothing happens; a last atomic unit is drained by
		/// Synchronize instead.
		/// </summary>
		internal void ProcessingUnitFinish(Object Sender)
		{
			int UnitPos;
			byte[] Buffer = null;
			int BytesRead;
			UnitPos = FProcessingUnits.IndexOf(Sender);
			if ((UnitPos >= 0) && (UnitPos < FProcessingUnits.Count - 1))
			{
				SBUtils.__Global.SetLength(ref Buffer, 65536);
				try {
				do
				{
					// Reading until Read returns 0 empties the finished unit before the next one
					// is told that no more input follows.
					BytesRead = (FProcessingUnits[UnitPos] as TElPGPProcessingUnit).Read(ref Buffer, 65536);
					(FProcessingUnits[UnitPos + 1] as TElPGPProcessingUnit).Write(Buffer, 0, BytesRead);
				}
				while (!(BytesRead == 0));
				} finally { SBUtils.__Global.ReleaseArray(ref Buffer); }
				(FProcessingUnits[UnitPos + 1] as TElPGPProcessingUnit).NFinalize();
			}
		}

		/// <summary>
		/// Wraps each signature entity reported by a unit in a TElPGPSignature kept in FSignatures
		/// until verification after the run.
		/// </summary>
		internal void ProcessingUnitSignature(Object Sender, TElPGPSignatureEntity Sig)
		{
			FSignatures.Add(new TElPGPSignature(Sig));
		}

		/// <summary>
		/// Registers a hash context for a signature announced before its data, so the data is
		/// hashed as it streams through. Class 0x00 goes to the binary pool. Class 0x01 goes to
		/// both text pools, one with CompMode false and one with CompMode true, so that either form
		/// of text hashing can be tried later. Other classes add nothing.
		/// </summary>
		internal void ProcessingUnitHashAlgorithm(Object Sender, int HashAlg, int SigClass, byte SigVersion, byte[] Salt)
		{
			if (SigClass == 0x00)
			{
				FHashingPool.Add(HashAlg, Salt, true);

			}
			else
			{
				if (SigClass == 0x01)
				{
					FTextHashingPool.Add(HashAlg, Salt, true);
					FTextHashingPool.DataIsText = true;
					FTextHashingPool.CompMode = false;
					FBuggyTextHashingPool.Add(HashAlg, Salt, true);
					FBuggyTextHashingPool.DataIsText = true;
					FBuggyTextHashingPool.CompMode = true;
				}
			}
		}

		/// <summary>
		/// Supplies the passphrase for a secret key. A non-empty KeyPassphrase property is returned
		/// without raising OnKeyPassphrase, with Cancel also set true. Otherwise the handler
		/// decides both values, and when there is no handler Cancel is set true.
		/// </summary>
		internal void StreamKeyPassphrase(Object Sender, TElPGPCustomSecretKey Key, ref String Passphrase, ref Boolean Cancel)
		{
			if (((FKeyPassphrase == null) ? 0 : FKeyPassphrase.Length) > 0)
			{
				Passphrase = FKeyPassphrase;
				Cancel = true;

			}
			else
			{
				if (FOnKeyPassphrase != null)
				{
					FOnKeyPassphrase(this, Key, ref Passphrase, ref Cancel);

				}
				else
				{
					Cancel = true;
				}
			}
		}

		/// <summary>
		/// Same pattern as StreamKeyPassphrase, for the passphrase a decrypting stream asks for
		/// without naming a key: the Passphrase property first, then OnPassphrase.
		/// </summary>
		internal void StreamPassphrase(Object Sender, ref String Passphrase, ref Boolean Cancel)
		{
			if (((FPassphrase == null) ? 0 : FPassphrase.Length) > 0)
			{
				Passphrase = FPassphrase;
				Cancel = true;

			}
			else
			{
				if (FOnPassphrase != null)
				{
					FOnPassphrase(this, ref Passphrase, ref Cancel);

				}
				else
				{
					Cancel = true;
				}
			}
		}

		/// <summary>
		/// Forwards the armor boundary and headers of a dearmoring stream to OnArmored; other
		/// senders are ignored.
		/// </summary>
		internal void StreamInfo(Object Sender)
		{
			if ((Sender is TElPGPDearmoringStream) && (FOnArmored != null))
			{
				FOnArmored(this, (Sender as TElPGPDearmoringStream).Boundary, (Sender as TElPGPDearmoringStream).Headers);
			}
		}

		/// <summary>
		/// Called once the unenveloping stream has read the literal packet header. It rebuilds
		/// FV5LiteralMD from that header and then picks FDestStream. The choices are OutputStream,
		/// a buffer for a .tar payload that is split after the run, a caller stream from
		/// OnCreateOutputStream or, for file input, a file named by OutputFile or
		/// OnRequestOutputFile.
		/// </summary>
		internal void UnenvelopingStreamInfo(Object Sender)
		{
			Boolean NeedExtract;
			Boolean Temp;
			Boolean TempB;
			byte[] Fname = SBStrUtils.__Global.StrToUTF8((Sender as TElPGPUnenvelopingStream).Filename);
			int FnameLen = (Fname == null) ? 0 : Fname.Length;
			uint Ts = SBPGPUtils.__Global.DateTimeToTimestamp((Sender as TElPGPUnenvelopingStream).Timestamp);
			
			// For the 5-byte name a.txt in binary mode the array is 2+5+4 = 11 bytes: 'b', then 5,
			// the name at indexes 2..6, and the timestamp at 7..10 with its most significant byte
			// first.
			SBUtils.__Global.SetLength(ref FV5LiteralMD, 2 + FnameLen + 4);
			if ((Sender as TElPGPUnenvelopingStream).TextMode)
			{
				FV5LiteralMD[0] = (byte)'t';

			}
			else
			{
				FV5LiteralMD[0] = (byte)'b';
			}
			FV5LiteralMD[1] = (byte)(FnameLen);
			SBBufferUtils.__Global.SBMove(Fname, 0, FV5LiteralMD, 2, FnameLen);
			FV5LiteralMD[FnameLen + 2] = (byte)((byte)((Ts >> 24) & 0xFF));
			FV5LiteralMD[FnameLen + 3] = (byte)((byte)((Ts >> 16) & 0xFF));
			FV5LiteralMD[FnameLen + 4] = (byte)((byte)((Ts >> 8) & 0xFF));
			FV5LiteralMD[FnameLen + 5] = (byte)((Ts & 0xFF));
			// Reset before routing, so only a .tar payload accepted below sets it.
			FIsTarArchive = false;
			NeedExtract = true;
			if (!FFileInput)
			{
				TempB = true;
				// A caller-set OutputStream takes all data unchanged, even for a .tar name, and no
				// tar extraction is attempted.
				if (FOutputStream != null)
				{
					FDestStream = FOutputStream;
					FFreeOnExit = false;
					NeedExtract = true;

				}
				else
				{
					// The extension is lower-cased with the invariant culture, so a name such as
					// BACKUP.TAR also counts as a tar archive.
					if (SBStrUtils.__Global.CompareStr(SBStrUtils.__Global.SBExtractFileExt((Sender as TElPGPUnenvelopingStream).Filename).ToLower(System.Globalization.CultureInfo.InvariantCulture),
						".tar") == 0)
					{
						NeedExtract = true;
						// OnMultipleFilesFound may clear NeedExtract to receive the archive as a
						// single file through OnCreateOutputStream instead.
						if (FOnMultipleFilesFound != null)
						{
							FOnMultipleFilesFound(this, (Sender as TElPGPUnenvelopingStream).Filename, ref NeedExtract);
						}
						if (NeedExtract)
						{
							FIsTarArchive = true;
							FDestStream = null;
							// A handler may supply the buffer stream and its ownership flag. With
							// none, a reader-owned MemoryStream holds the whole archive until
							// extraction.
							if (FOnTemporaryStream != null)
							{
								FOnTemporaryStream(this, ref FDestStream, ref FFreeOnExit);
							}
							if (FDestStream == null)
							{
								FDestStream = new MemoryStream();
								FFreeOnExit = true;
							}
							// Per-entry start events fire during tar extraction, so the
							// single-file start event is skipped here.
							TempB = false;

						}
						else
						{
							if (FOnCreateOutputStream != null)
							{
								FOnCreateOutputStream(this, (Sender as TElPGPUnenvelopingStream).Filename,
									(Sender as TElPGPUnenvelopingStream).Timestamp, ref FDestStream, ref FFreeOnExit);
							}
						}

					}
					else
					{
						if (FOnCreateOutputStream != null)
						{
							FOnCreateOutputStream(this, (Sender as TElPGPUnenvelopingStream).Filename,
								(Sender as TElPGPUnenvelopingStream).Timestamp, ref FDestStream, ref FFreeOnExit);
						}
					}
				}
				FLastExtractedFilename = (Sender as TElPGPUnenvelopingStream).Filename;
				FLastExtractedTimestamp = SBDateUtils.__Global.DateTimeClone((Sender as TElPGPUnenvelopingStream).Timestamp);
				if (TempB)
				{
					if (FOnFileExtractionStart != null)
					{
						FOnFileExtractionStart(this, (Sender as TElPGPUnenvelopingStream).Filename,
							(Sender as TElPGPUnenvelopingStream).Timestamp);
					}
				}

			}
			else
			{
				Temp = true;
				// In file mode a set OutputFile disables tar detection, and the archive is written
				// to that file as a single file.
				if (SBStrUtils.__Global.SBLength(FOutputFile) == 0)
				{
					if (SBStrUtils.__Global.CompareStr(SBStrUtils.__Global.SBExtractFileExt((Sender as TElPGPUnenvelopingStream).Filename).ToLower(System.Globalization.CultureInfo.InvariantCulture), ".tar") == 0)
					{
						NeedExtract = true;
						if (FOnMultipleFilesFound != null)
						{
							FOnMultipleFilesFound(this, (Sender as TElPGPUnenvelopingStream).Filename, ref NeedExtract);
						}
						if (NeedExtract)
						{
							FIsTarArchive = true;
							FDestStream = null;
							if (FOnTemporaryStream != null)
							{
								FOnTemporaryStream(this, ref FDestStream, ref FFreeOnExit);
							}
							if (FDestStream == null)
							{
								FDestStream = new MemoryStream();
								FFreeOnExit = true;
							}
							Temp = false;
						}
					}
				}
				// Temp stays true for non-tar payloads and for a tar payload the handler chose not
				// to extract.
				if (Temp)
				{
					String FName = FOutputFile;
					if ((SBStrUtils.__Global.SBLength(FName) == 0) && (FOnRequestOutputFile != null))
					{
						FOnRequestOutputFile(this, (Sender as TElPGPUnenvelopingStream).Filename,
							(Sender as TElPGPUnenvelopingStream).Timestamp, ref FName);
					}
					// Without a file name the destination is left unchanged and no file is
					// created.
					if (SBStrUtils.__Global.SBLength(FName) > 0)
					{
						FDestStream = new FileStream(FName, FileMode.Create);
						FFreeOnExit = true;
					}
					FLastExtractedFilename = (Sender as TElPGPUnenvelopingStream).Filename;
					FLastExtractedTimestamp = SBDateUtils.__Global.DateTimeClone((Sender as TElPGPUnenvelopingStream).Timestamp);
					if (FOnFileExtractionStart != null)
					{
						FOnFileExtractionStart(this, (Sender as TElPGPUnenvelopingStream).Filename,
							(Sender as TElPGPUnenvelopingStream).Timestamp);
					}
				}
			}
		}

		/// <summary>
		/// Reports recipient key IDs of an encrypted packet through OnEncrypted, with its
		/// protection type and whether it was symmetric. For cleartext-signed data it reports the
		/// signer key IDs through OnSigned.
		/// </summary>
		internal void StreamKeyIDs(Object Sender, byte[][] KeyIDs)
		{
			if (Sender is TElPGPDecryptingStream)
			{
				if (FOnEncrypted != null)
				{
					FOnEncrypted(this, KeyIDs, (Sender as TElPGPDecryptingStream).EncryptedProtection,
						(Sender as TElPGPDecryptingStream).SymmetricallyEncrypted);
				}

			}
			else
			{
				if (Sender is TElPGPClearTextVerifyingStream)
				{
					if (FOnSigned != null)
					{
						FOnSigned(this, KeyIDs, TSBPGPSignatureType.stCleartext);
					}
				}
			}
		}

		internal void StreamSignatures(Object Sender, TElPGPSignature[] Signatures, TSBPGPSignatureValidity[] Validities)
		{
			if (FOnSignatures != null)
			{
				FOnSignatures(this, Signatures, Validities);
			}
		}

		/// <summary>
		/// Captures algorithm details when decryption or decompression starts, so the
		/// EncryptionAlgorithm, Protection, AEADAlgorithm and CompressionAlgorithm properties
		/// reflect the last such stream in the run.
		/// </summary>
		internal void StreamProcessingStart(Object Sender)
		{
			if (Sender is TElPGPDecryptingStream)
			{
				FEncryptionAlgorithm = (Sender as TElPGPDecryptingStream).Algorithm;
				FProtection = (Sender as TElPGPDecryptingStream).Protection;
				FAEADAlgorithm = (Sender as TElPGPDecryptingStream).AEADAlgorithm;

			}
			else
			{
				if (Sender is TElPGPDecompressingStream)
				{
					FCompressionAlgorithm = (Sender as TElPGPDecompressingStream).Algorithm;
				}
			}
		}

		/// <summary>
		/// Frees each TElPGPSignature, then empties the list.
		/// </summary>
		internal void ClearSignatures()
		{
			int i;

			for (i = 0; i <= FSignatures.Count - 1; i++)
			{
				(FSignatures[i] as TElPGPSignature).Free();
			}
			FSignatures.Clear();
		}

		internal void DoProgress(long Processed, long Total, out Boolean Cancel)
		{
			// Cancel starts false, so a missing handler, or one that leaves it alone, lets
			// processing continue.
			Cancel = false;
			if (FOnProgress != null)
			{
				FOnProgress(this, Processed, Total, ref Cancel);
			}
		}

		/// <summary>
		/// Besides storing the keyring, pushes it into decrypting streams already in the chain, so
		/// a change made during a run, for example from an event handler, reaches them.
		/// </summary>
		internal void SetDecryptingKeys(TElPGPKeyring Value)
		{
			FDecryptingKeys = Value;
			int i;

			for (i = 0; i <= FProcessingUnits.Count - 1; i++)
			{
				if ((FProcessingUnits[i] as TElPGPProcessingUnit).Stream is TElPGPDecryptingStream)
				{
					((FProcessingUnits[i] as TElPGPProcessingUnit).Stream as TElPGPDecryptingStream).Keyring = Value;
				}
			}
		}

		/// <summary>
		/// Same as SetDecryptingKeys, for cleartext-verifying streams already in the chain.
		/// </summary>
		internal void SetVerifyingKeys(TElPGPKeyring Value)
		{
			FVerifyingKeys = Value;
			int i;

			for (i = 0; i <= FProcessingUnits.Count - 1; i++)
			{
				if ((FProcessingUnits[i] as TElPGPProcessingUnit).Stream is TElPGPClearTextVerifyingStream)
				{
					((FProcessingUnits[i] as TElPGPProcessingUnit).Stream as TElPGPClearTextVerifyingStream).Keyring = Value;
				}
			}
		}

		/// <summary>
		/// Lets OnTemporaryStream supply a stream and say whether the reader owns it.
		/// FDestroyTempStream is cleared first, so a handler that leaves the flag alone keeps its
		/// own stream. The fallback is a reader-owned MemoryStream, and the result is remembered in
		/// FTempStream for cleanup at the end of DecryptAndVerify.
		/// </summary>
		internal Stream CreateTemporaryStream()
		{
			Stream Result = null;
			
			FDestroyTempStream = false;
			if (FOnTemporaryStream != null)
			{
				FOnTemporaryStream(this, ref Result, ref FDestroyTempStream);
			}
			if (Result == null)
			{
				Result = new MemoryStream();
				FDestroyTempStream = true;
			}
			FTempStream = Result;
			return Result;
		}

		/// <summary>
		/// Frees each unit, then empties the list; DecryptAndVerify calls this before a run and
		/// after the processing loop.
		/// </summary>
		protected internal void ClearProcessingUnits()
		{
			int i;

			for (i = 0; i <= FProcessingUnits.Count - 1; i++)
			{
				(FProcessingUnits[i] as TElPGPProcessingUnit).Free();
			}
			FProcessingUnits.Clear();
		}

		/// <summary>
		/// Creates a unit wired to this reader's four callbacks. MemoryConsumptionStrategy and
		/// IgnoreDataPacketLengths are copied at creation, so later property changes do not reach
		/// units already in the chain.
		/// </summary>
		protected internal TElPGPProcessingUnit CreateProcessingUnit()
		{
			TElPGPProcessingUnit Result = new TElPGPProcessingUnit();
			
			Result.OnNewStream += ProcessingUnitNewStream;
			Result.OnFinish += ProcessingUnitFinish;
			Result.OnSignature += ProcessingUnitSignature;
			Result.OnHashAlgorithm += ProcessingUnitHashAlgorithm;
			Result.FMemoryConsumptionStrategy = FMemoryConsumptionStrategy;
			Result.FIgnoreDataPacketLengths = FIgnoreDataPacketLengths;
			return Result;
		}

		/// <summary>
		/// One step of the pump. It reads at most one 64 KiB chunk from the source, feeds it to the
		/// first unit, and finalizes that unit when input is exhausted. It then moves all pending
		/// output from each unit to the next and writes the output of a final atomic unit to
		/// FDestStream. It throws EElPGPReaderException when a bounded step moved no bytes at all,
		/// or when finalizing the first unit failed without being rethrown.
		/// </summary>
		protected internal void Synchronize()
		{
			TElPGPReader Self = this;
			
			int i, BytesRead;
			Boolean InputDone;
			byte[] Buffer = null;
			Boolean IsAnyRead;
			Boolean ExceptionOccured;
			Boolean IsUnlimited;
			

			if (FProcessingUnits.Count == 0)
			{
				return;

			}

			// With FBytesLeft at 200000, successive steps read 65536, 65536, 65536 and then 3392
			// bytes, leaving 0.
			IsUnlimited = FBytesLeft < 0;
			SBUtils.__Global.SetLength(ref Buffer, 65536);
			try {
			IsAnyRead = false;
			long ReadSize;
			if (IsUnlimited)
			{
				ReadSize = 65536;

			}
			else
			{
				ReadSize = SBPGPUtils.__Global.Min64(65536, FBytesLeft);
			}
			BytesRead = (int)FSourceStream.Read(Buffer, 0, ((int)ReadSize));
			if (!IsUnlimited)
			{
				FBytesLeft = FBytesLeft - BytesRead;
			}
			FTotalRead = FTotalRead + BytesRead;
			(FProcessingUnits[0] as TElPGPProcessingUnit).Write(Buffer, 0, BytesRead);
			ExceptionOccured = false;
			try
			{
				// Unlimited input ends at the first zero-byte read; bounded input ends when the
				// stream position reaches the stream size.
				if (IsUnlimited)
				{
					InputDone = BytesRead == 0;

				}
				else
				{
					InputDone = SBStreams.__Global.StreamPosition(FSourceStream) >= SBStreams.__Global.StreamSize(FSourceStream);
				}
				if (InputDone)
				{
					(FProcessingUnits[0] as TElPGPProcessingUnit).NFinalize();
				}
			}
			catch (Exception E)
			{
				// DefaultExceptionHandler decides whether to rethrow now. Otherwise the failure is
				// remembered, the pumping below still runs, and it is then reported as an
				// end-of-data error.
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, Self.InternalObjectID))
				{
					throw;
				}
				ExceptionOccured = true;
			}
			if (BytesRead != 0)
			{
				IsAnyRead = true;
			}
			// Units are pumped front to back, so data released by one unit reaches the next within
			// the same step.
			for (i = 0; i <= FProcessingUnits.Count - 2; i++)
			{
				do
				{
					BytesRead = (FProcessingUnits[i] as TElPGPProcessingUnit).Read(ref Buffer, 65536);
					(FProcessingUnits[i + 1] as TElPGPProcessingUnit).Write(Buffer, 0, BytesRead);
					if (BytesRead > 0)
					{
						IsAnyRead = true;
					}
				}
				while(!(BytesRead == 0));
			}
			// Output is taken from the last unit only when it is atomic; otherwise the chain has
			// no final consumer yet.
			if ((FProcessingUnits[FProcessingUnits.Count - 1] as TElPGPProcessingUnit).Atomic)
			{
				do
				{
					BytesRead = (FProcessingUnits[FProcessingUnits.Count - 1] as TElPGPProcessingUnit).Read(ref Buffer, 65536);
					if (BytesRead > 0)
					{
						IsAnyRead = true;
					}
					// With no destination the chunks are still read, which keeps the unit
					// draining, but they are discarded.
					if (FDestStream != null)
					{
						FDestStream.Write(Buffer, 0, BytesRead);
					}
				}
				while (!(BytesRead == 0));
			}
			} finally { SBUtils.__Global.ReleaseArray(ref Buffer); }
			// For bounded input, a step in which no unit read or produced any byte means the data
			// ended before processing completed. Unlimited input is exempt from this check.
			if (((!IsAnyRead) && (!IsUnlimited)) || (ExceptionOccured))
			{
				throw new EElPGPReaderException("Unexpected end of data");
			}
		}

		/// <summary>
		/// Finds the signer's public key in VerifyingKeys by key ID and verifies the signature with
		/// a clone of the given hash context plus FV5LiteralMD. A missing keyring or key gives
		/// svNoKey, and a failed check gives svCorrupted.
		/// </summary>
		protected internal TSBPGPSignatureValidity VerifySignature(TElPGPSignature Signature, SBHashFunction.TElHashFunction HashFunction)
		{
			TSBPGPSignatureValidity result;
			
			TElPGPCustomPublicKey KeyX = null;
			byte[] KeyID;
			int VRes;
			SBHashFunction.TElHashFunction HFunc;
			KeyID = new byte[8];
			

			if (FVerifyingKeys == null)
			{
				result = TSBPGPSignatureValidity.svNoKey;
				return result;
			}

            KeyID = (byte[])Signature.SignerKeyID();
			VRes = FVerifyingKeys.FindPublicKeyByID((byte[])KeyID, ref KeyX, 0);
			TSBPGPSignatureValidity Validity;
			// A positive result from FindPublicKeyByID counts as found, with KeyX set to the
			// matching key.
			if (VRes > 0)
			{
				HFunc = HashFunction.Clone();
				if (KeyX.Verify(HFunc, Signature, FV5LiteralMD))
				{
					Validity = TSBPGPSignatureValidity.svValid;
				}
				else
				{
					Validity = TSBPGPSignatureValidity.svCorrupted;
				}
			}
			else
			{
				Validity = TSBPGPSignatureValidity.svNoKey;
			}
			result = Validity;
			return result;
		}

		/// <summary>
		/// Returns the caller's adapter if one is set, otherwise the disk adapter created in the
		/// constructor.
		/// </summary>
		protected internal TElCustomFileSystemAdapter CurrentFSAdapter()
		{
			TElCustomFileSystemAdapter result;
			
			if (FFileSystemAdapter == null)
			{
				result = FDefaultFSAdapter;

			}
			else
			{
				result = FFileSystemAdapter;
			}
			return result;
		}

		protected internal void SetFileSystemAdapter(TElCustomFileSystemAdapter Value)
		{
			FFileSystemAdapter = Value;
		}

		/// <summary>
		/// Sets defaults: EncryptionAlgorithm -1 marks that nothing has been decrypted yet, and a
		/// disk adapter serves file access until another is assigned.
		/// </summary>
		public TElPGPReader(Component AOwner)
		{
			FProcessingUnits = new TSBDisposableObjectList();
			FSignatures = new TSBDisposableObjectList();
			FHashingPool = new TElPGPHashingPool();
			FTextHashingPool = new TElPGPHashingPool();
			FBuggyTextHashingPool = new TElPGPHashingPool();
			FFileSystemAdapter = null;
			FDefaultFSAdapter = new TElDiskFileSystemAdapter();
			FFileInput = false;
			FOutputFileOpened = false;
			FEncryptionAlgorithm = -1;
			FAEADAlgorithm = 0x00;
			FCompressionAlgorithm = 0x00;
			FProcessedLength = 0;
			FProtection = TSBPGPProtectionType.ptNone;
			FMemoryConsumptionStrategy = TSBPGPMemoryConsumptionStrategy.mcsGreedy;
			FIgnoreDataPacketLengths = false;
			FUndefInputLength = false;
			FLastExtractedFilename = SBStrUtils.__Global.EmptyString;
			FLastExtractedTimestamp = SBDateUtils.__Global.EmptyDateTime();
			FTempStream = null;
		}

		public TElPGPReader() : this((Component)null)
		{
		}

		/// <summary>
		/// Frees the owned lists, pools and adapters, including any adapter assigned through
		/// FileSystemAdapter. Keyrings, OutputStream and the temporary stream are only dropped, not
		/// freed, as they belong to the caller or were already handled at the end of each run.
		/// </summary>
		public override void Destroy()
		{
			Object Ref;
			
			TElPGPReader Self = this;
			
			Self.ClearProcessingUnits();
			Ref = FProcessingUnits;
			SBUtils.__Global.FreeAndNil(ref Ref);
			FProcessingUnits = (TSBDisposableObjectList)Ref;
			Self.ClearSignatures();
			Ref = FSignatures;
			SBUtils.__Global.FreeAndNil(ref Ref);
			FSignatures = (TSBDisposableObjectList)Ref;
			Ref = FHashingPool;
			SBUtils.__Global.FreeAndNil(ref Ref);
			FHashingPool = (TElPGPHashingPool)Ref;
			Ref = FTextHashingPool;
			SBUtils.__Global.FreeAndNil(ref Ref);
			FTextHashingPool = (TElPGPHashingPool)Ref;
			Ref = FBuggyTextHashingPool;
			SBUtils.__Global.FreeAndNil(ref Ref);
			FBuggyTextHashingPool = (TElPGPHashingPool)Ref;
			Ref = FDefaultFSAdapter;
			SBUtils.__Global.FreeAndNil(ref Ref);
			FDefaultFSAdapter = (TElCustomFileSystemAdapter)Ref;
			SBUtils.__Global.ReleaseString(ref FOutputFile);
			FDecryptingKeys = null;
			FVerifyingKeys = null;
			FOutputStream = null;
			FTempStream = null;
			SBUtils.__Global.ReleaseString(ref FPassphrase, true);
			SBUtils.__Global.ReleaseString(ref FKeyPassphrase, true);
			Ref = FFileSystemAdapter;
			SBUtils.__Global.FreeAndNil(ref Ref);
			FFileSystemAdapter = (TElCustomFileSystemAdapter)Ref;
			base.Destroy();
		}

		/// <summary>
		/// Opens the file through the current adapter with write sharing denied and raises the
		/// adapter error on a non-zero status. It then runs DecryptAndVerify with FFileInput set,
		/// so output goes to files. The source stream is freed and FFileInput cleared even when
		/// processing throws.
		/// </summary>
		public void DecryptAndVerifyFile(String ASourceFile)
		{
			TElPGPReader Self = this;
			
			TElCustomFileSystemAdapter FSAdapter;
			int Status;
			Object Ref;

			FSAdapter = Self.CurrentFSAdapter();
			Status = FSAdapter.GetFileStream(ASourceFile, (uint)1, TSBFileShareMode.ssmDenyWrite, ref FSourceStream);
			if (Status != 0)
			{
				SBCustomFSAdapter.__Global.RaiseVFSAdapterError(Status, ASourceFile);

			}
			FFileInput = true;
			FOutputFileOpened = false;
			try
			{
				Self.DecryptAndVerify(FSourceStream);
			}
			finally
			{
				Ref = FSourceStream;
				SBUtils.__Global.FreeAndNil(ref Ref);
				FSourceStream = (Stream)Ref;
				FFileInput = false;
			}
		}

		/// <summary>
		/// Opens both files the same way. If the signature file fails to open, the already opened
		/// source is freed before the error is raised. Both streams are freed after verification,
		/// whether or not it throws.
		/// </summary>
		public void VerifyDetachedFile(String ASourceFile, String ASignatureFile)
		{
			TElPGPReader Self = this;
			
			Stream SigStream = null;
			TElCustomFileSystemAdapter FSAdapter;
			int Status;
			Object Ref;


			FSAdapter = Self.CurrentFSAdapter();
			Status = FSAdapter.GetFileStream(ASourceFile, (uint)1, TSBFileShareMode.ssmDenyWrite, ref FSourceStream);
			if (Status != 0)
			{
				SBCustomFSAdapter.__Global.RaiseVFSAdapterError(Status, ASourceFile);
			}
			Status = FSAdapter.GetFileStream(ASignatureFile, (uint)1, TSBFileShareMode.ssmDenyWrite, ref SigStream);
			if (Status != 0)
			{
				Ref = FSourceStream;
				SBUtils.__Global.FreeAndNil(ref Ref);
				FSourceStream = (Stream)Ref;
				SBCustomFSAdapter.__Global.RaiseVFSAdapterError(Status, ASignatureFile);
			}
			FFileInput = true;
			try
			{
				Self.VerifyDetached(FSourceStream, SigStream);
			}
			finally
			{
				Ref = FSourceStream;
				SBUtils.__Global.FreeAndNil(ref Ref);
				FSourceStream = (Stream)Ref;
				Ref = SigStream;
				SBUtils.__Global.FreeAndNil(ref Ref);
				SigStream = (Stream)Ref;
				FFileInput = false;
			}
		}

		/// <summary>
		/// Runs the whole pipeline over ASourceStream, or over its next Count bytes when Count is
		/// non-zero. It resets per-run state, starts a single processing unit, and loops
		/// Synchronize with progress reports until the chain finishes or the handler cancels. It
		/// then verifies the collected signatures, splits a buffered tar archive into entries, and
		/// finally releases the destination and temporary streams according to their ownership
		/// flags.
		/// </summary>
		public void DecryptAndVerify(Stream ASourceStream, long Count = 0)
		{
			TElPGPReader Self = this;
			
			TSBPGPSignatureValidity SigValidity;
			int AlgIndex;
			bool IsAnyReady;
			Boolean Cancel;
			TElPGPSignature[] Sigs = null;
			TSBPGPSignatureValidity[] Vals = null;
			int i;
			byte[][] KeyIDs = null;
			TElTarReaderLow TarReader;
			TElFileTarHeaderLow Header;
			Stream OutStream;
			Boolean Handled;
			String Name = null;
			String FileName = null;
			DateTime MTime;
			Object Ref;
			MTime = new DateTime(0);

			SBUtils.__Global.CheckLicenseKey();
			// Stops with EElLicenseError when a license key is set but does not include the
			// package this method requires.
			if (SBUtils.__Global.SwSLicenseKeySet() && !SBUtils.__Global.SwSPackageIncluded(2))
			{
				throw new EElLicenseError(
					"Your SecureBlackbox license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use.");
			}
			if (1 - SBUtils.__Global.GetTimeLen() != 0)
			{
				SBPGPUtils.__Global.TickCounter();
			}
			SBRandom.__Global.SBRndSeed(SBUtils.__Global.EmptyArray());
			FIsTarArchive = false;
			FDestroyTempStream = false;
			FDestStream = null;
			FSourceStream = ASourceStream;
			// Count 0 means the rest of the stream, for example 200000 bytes for a 200000-byte
			// stream at position 0, or -1 (unlimited) when UndefInputLength is set.
			if (Count == 0)
			{
				if (FUndefInputLength)
				{
					FBytesLeft = -1;

				}
				else
				{
					FBytesLeft = SBStreams.__Global.StreamSize(FSourceStream) - SBStreams.__Global.StreamPosition(FSourceStream);
				}
			}
			else
			{
				FBytesLeft = Count;
			}
			// Six zero bytes stand for the metadata until UnenvelopingStreamInfo sees a literal
			// packet, and verification uses them for data without one.
			SBUtils.__Global.SetLength(ref FV5LiteralMD, 6);
            SBBufferUtils.__Global.FillByteArray(FV5LiteralMD, 0, ((FV5LiteralMD == null) ? 0 : FV5LiteralMD.Length), ((byte)(0)));
			Self.ClearProcessingUnits();
			Self.ClearSignatures();
			FEncryptionAlgorithm = -1;
			FAEADAlgorithm = 0x00;
			FCompressionAlgorithm = 0x00;
			FProtection = TSBPGPProtectionType.ptNone;
			FHashingPool.Clear();
			FTextHashingPool.Clear();
			FBuggyTextHashingPool.Clear();
			FTotalRead = 0;
			// The chain always starts with one unit; the rest are appended as inner streams are
			// found.
			FProcessingUnits.Add(Self.CreateProcessingUnit());
			long Pos, Tot;
			try
			{
				try
				{
					do
					{
						// The loop ends when every unit has finished, when the last unit has
						// finished, or when the progress handler sets Cancel. After a cancel, the
						// finish event, signature checks and tar extraction below still run on
						// what was processed.
						IsAnyReady = true;
						Self.Synchronize();
						for (i = 0; i <= FProcessingUnits.Count - 1; i++)
						{
							IsAnyReady = IsAnyReady && (FProcessingUnits[i] as TElPGPProcessingUnit).Finished;
						}
						if (FProcessingUnits.Count > 0)
						{
							IsAnyReady = (!IsAnyReady) ? (FProcessingUnits[FProcessingUnits.Count - 1] as TElPGPProcessingUnit).Finished : true;
							if (IsAnyReady)
							{
								// ProcessedLength is recorded only in the step where completion is
								// detected.
								FProcessedLength = (FProcessingUnits[0] as TElPGPProcessingUnit).SkippedLength + (FProcessingUnits[0] as TElPGPProcessingUnit).ProcessedLength;
							}
						}
						if (FUndefInputLength)
						{
							// With an undefined length, progress reports the bytes read so far
							// against a total of -1. Otherwise it reports the stream position
							// against position plus bytes still to read, so a 1000-byte input read
							// in one chunk shows 1000 of 1000.
							Pos = FTotalRead;
							Tot = -1;

						}
						else
						{
							Pos = SBStreams.__Global.StreamPosition(FSourceStream);
							Tot = Pos + FBytesLeft;
						}
						Self.DoProgress(Pos, Tot, out Cancel);
						IsAnyReady = (!IsAnyReady) ? Cancel : true;
					}
					while(!(IsAnyReady));
					// For a tar payload the finish events come per entry during extraction
					// instead.
					if (!FIsTarArchive)
					{
						if (FOnFileExtractionFinish != null)
						{
							FOnFileExtractionFinish(this, FLastExtractedFilename, FLastExtractedTimestamp);
						}
					}
				}
				finally
				{
					// Units are freed whether or not the loop throws, before any signature is
					// checked.
					Self.ClearProcessingUnits();
				}
				// Signer IDs go to OnSigned first. Each signature is then checked against the pool
				// for its type, and all results go to OnSignatures in one call.
				if (FSignatures.Count > 0)
				{
					KeyIDs = new byte[FSignatures.Count][];
					for (i = 0; i <= FSignatures.Count - 1; i++)
					{
						KeyIDs[i] = (FSignatures[i] as TElPGPSignature).SignerKeyID();
					}
					if (FOnSigned != null)
					{
						FOnSigned(this, KeyIDs, TSBPGPSignatureType.stNormal);
					}
					Sigs = new TElPGPSignature[FSignatures.Count];
					Vals = new TSBPGPSignatureValidity[FSignatures.Count];
					for (i = 0; i <= FSignatures.Count - 1; i++)
					{
						// Signatures that are not document signatures are reported as svCorrupted
						// without any check.
						if ((FSignatures[i] as TElPGPSignature).IsDocumentSignature())
						{
							if (!(FSignatures[i] as TElPGPSignature).IsTextSignature)
							{
								AlgIndex = FHashingPool.GetContextByAlgorithm((FSignatures[i] as TElPGPSignature).HashAlgorithm,
									(FSignatures[i] as TElPGPSignature).Salt);
								if (AlgIndex >= 0)
								{
									SigValidity = Self.VerifySignature(FSignatures[i] as TElPGPSignature, FHashingPool[AlgIndex]);

								}
								else
								{
									SigValidity = TSBPGPSignatureValidity.svUnknownAlgorithm;
								}
								Sigs[i] = FSignatures[i] as TElPGPSignature;
								Vals[i] = SigValidity;

							}
							else
							{
								AlgIndex = FTextHashingPool.GetContextByAlgorithm((FSignatures[i] as TElPGPSignature).HashAlgorithm,
									(FSignatures[i] as TElPGPSignature).Salt);
								if (AlgIndex >= 0)
								{
									SigValidity = Self.VerifySignature(FSignatures[i] as TElPGPSignature, FTextHashingPool[AlgIndex]);

								}
								else
								{
									SigValidity = TSBPGPSignatureValidity.svUnknownAlgorithm;
								}
								// Any result other than svValid from the CompMode false pool leads
								// to a second attempt with the CompMode true pool. The second
								// result replaces the first, even when it is svUnknownAlgorithm.
								if (SigValidity != TSBPGPSignatureValidity.svValid)
								{
									AlgIndex = FBuggyTextHashingPool.GetContextByAlgorithm((FSignatures[i] as TElPGPSignature).HashAlgorithm,
										(FSignatures[i] as TElPGPSignature).Salt);
									if (AlgIndex >= 0)
									{
										SigValidity = Self.VerifySignature(FSignatures[i] as TElPGPSignature, FBuggyTextHashingPool[AlgIndex]);

									}
									else
									{
										SigValidity = TSBPGPSignatureValidity.svUnknownAlgorithm;
									}
								}
								Sigs[i] = FSignatures[i] as TElPGPSignature;
								Vals[i] = SigValidity;
							}

						}
						else
						{
							Sigs[i] = FSignatures[i] as TElPGPSignature;
							Vals[i] = TSBPGPSignatureValidity.svCorrupted;
						}
					}
					if (FOnSignatures != null)
					{
						FOnSignatures(this, Sigs, Vals);
					}
					Sigs = null;
					Vals = null;
				}
				// The buffered archive is rewound and each entry is offered to the caller for
				// extraction.
				if (FIsTarArchive)
				{
					SBStreams.__Global.SetStreamPosition(FDestStream, 0);
					TarReader = new TElTarReaderLow(FDestStream);
					try
					{
						for (i = 0; i <= TarReader.FilesCount - 1; i++)
						{
							try
							{
								Header = TarReader[i];
							}
							catch (Exception E)
							{
								// A header that cannot be read stops extraction of the remaining
								// entries unless the handler rethrows.
								if (SBBaseClasses.__Global.DefaultExceptionHandler(E, Self.InternalObjectID))
								{
									throw;
								}
								break;
							}
							Name = Header.Name;
							MTime = Header.MTime;
							OutStream = null;
							Handled = true;
							// For stream input, OnCreateOutputStream may supply an entry stream.
							// Handled starts true, so the reader frees that stream after
							// extraction unless the handler clears the flag.
							if (!FFileInput)
							{
								if (FOnCreateOutputStream != null)
								{
									FOnCreateOutputStream(this, Name, MTime, ref OutStream, ref Handled);
								}

							}
							else
							{
								// For file input the handler must give a file name for each entry,
								// and OutputFile is not used here; an empty name skips the entry.
								FileName = "";
								if (FOnRequestOutputFile != null)
								{
									FOnRequestOutputFile(this, Name, MTime, ref FileName);
								}
								if (SBStrUtils.__Global.SBLength(FileName) > 0)
								{
									OutStream = new FileStream(FileName, FileMode.Create);
									Handled = true;
								}
							}
							// Entries with no output stream are skipped without any events.
							if (OutStream != null)
							{
								if (FOnFileExtractionStart != null)
								{
									FOnFileExtractionStart(this, Name, MTime);
								}
								TarReader.ExtractToStream(i, OutStream);
								if (FOnFileExtractionFinish != null)
								{
									FOnFileExtractionFinish(this, Name, MTime);
								}
								if (Handled)
								{
									Ref = OutStream;
									SBUtils.__Global.FreeAndNil(ref Ref);
									OutStream = (Stream)Ref;
								}
							}
						}
					}
					finally
					{
						Ref = TarReader;
						SBUtils.__Global.FreeAndNil(ref Ref);
						TarReader = (TElTarReaderLow)Ref;
					}
				}
			}
			finally
			{
				SBUtils.__Global.ReleaseString(ref Name);
				SBUtils.__Global.ReleaseString(ref FileName);
				// Runs on success and on failure. FDestStream is freed only when owned but always
				// forgotten. A reader-owned temporary stream is freed, while one the caller owns
				// is truncated and rewound, so no stream carries over into the next run.
				if (FFreeOnExit)
				{
					Ref = FDestStream;
					SBUtils.__Global.FreeAndNil(ref Ref);
					FDestStream = (Stream)Ref;
				}
				FDestStream = null;
				if (FTempStream != null)
				{
					if (FDestroyTempStream)
					{
						Ref = FTempStream;
						SBUtils.__Global.FreeAndNil(ref Ref);
						FTempStream = (Stream)Ref;

					}
					else
					{
						FTempStream.SetLength(0);
						FTempStream.Position = 0;
					}
				}
				FIsTarArchive = false;
			}
		}

		/// <summary>
		/// Checks detached signatures over ASourceStream without processing units or output
		/// streams. The signature data, armored or binary, is parsed into FSignatures and announced
		/// through OnSigned. The source is then hashed in 64 KiB chunks into pools set up from the
		/// signatures' algorithms and salts, and each signature's validity is reported through
		/// OnSignatures. A count of 0 means the rest of the stream, or unlimited when
		/// UndefInputLength is set.
		/// </summary>
		public void VerifyDetached(Stream ASourceStream, Stream ASignatureStream, long SourceStreamCount = 0, long SignatureStreamCount = 0)
		{
			TElPGPReader Self = this;
			
			TElPGPSignatureEntity SigEntity;
			MemoryStream SigStream;
			MemoryStream DearmoredStream;
			byte[] Buffer = null;
			TSBPGPSignatureValidity SigValidity;
			int i, AlgIndex;
			Boolean NeedText, NeedDoc;
			int BytesRead;
			long ReadSize;
			byte[][] KeyIDs = null;
			TElPGPSignature[] Sigs = null;
			TSBPGPSignatureValidity[] Vals = null;
			Object Ref;

			SBUtils.__Global.CheckLicenseKey();
			if (SBUtils.__Global.SwSLicenseKeySet() && !SBUtils.__Global.SwSPackageIncluded(2))
			{
				throw new EElLicenseError(
					"Your SecureBlackbox license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use.");
			}
			if (1 - SBUtils.__Global.GetTimeLen() != 0)
			{
				SBPGPUtils.__Global.TickCounter();
			}
			if (SourceStreamCount == 0)
			{
				if (FUndefInputLength)
				{
					SourceStreamCount = -1;

				}
				else
				{
					SourceStreamCount = SBStreams.__Global.StreamSize(ASourceStream) - SBStreams.__Global.StreamPosition(ASourceStream);
				}
			}
			if (SignatureStreamCount == 0)
			{
				if (FUndefInputLength)
				{
					SignatureStreamCount = -1;

				}
				else
				{
					SignatureStreamCount = SBStreams.__Global.StreamSize(ASignatureStream) - SBStreams.__Global.StreamPosition(ASignatureStream);
				}
			}
			SBUtils.__Global.SetLength(ref FV5LiteralMD, 6);
            SBBufferUtils.__Global.FillByteArray(FV5LiteralMD, 0, ((FV5LiteralMD == null) ? 0 : FV5LiteralMD.Length), ((byte)(0)));
			FEncryptionAlgorithm = -1;
			FAEADAlgorithm = 0x00;
			FCompressionAlgorithm = 0x00;
			FProtection = TSBPGPProtectionType.ptNone;
			Self.ClearSignatures();
			SigStream = new MemoryStream();
			// The signature data is taken from a single Read: with a known count the buffer is
			// exactly that size, and with an undefined length at most 65536 bytes are read.
			if (SignatureStreamCount < 0)
			{
				BytesRead = 65536;

			}
			else
			{
				BytesRead = (int)SignatureStreamCount;
			}
			SBUtils.__Global.SetLength(ref Buffer, BytesRead);
			BytesRead = ASignatureStream.Read(Buffer, 0, (Buffer == null) ? 0 : Buffer.Length);
			SigStream.Write(Buffer, 0, BytesRead);
			KeyIDs = new byte[0][];
			// Binary OpenPGP packets start with a tag byte whose top bit is set, so a first byte
			// with bit 7 clear is taken as ASCII armor and dearmored into a fresh stream. On
			// failure both streams are freed and the exception passes on.
			if ((((Buffer == null) ? 0 : Buffer.Length) > 0) && (Buffer[0] & 128) == 0)
			{
				DearmoredStream = new MemoryStream();
				SigStream.Position = 0;
				try
				{
					try
					{
						DearmorStream(SigStream, DearmoredStream, (int)SignatureStreamCount);
					}
					finally
					{
						Ref = SigStream;
						SBUtils.__Global.FreeAndNil(ref Ref);
						SigStream = (MemoryStream)Ref;
						SBUtils.__Global.ReleaseArray(ref Buffer);
					}
				}
				catch (Exception)
				{
					Ref = DearmoredStream;
					SBUtils.__Global.FreeAndNil(ref Ref);
					DearmoredStream = (MemoryStream)Ref;
					throw;
				}
				SigStream = DearmoredStream;
			}
			SigStream.Position = 0;
			SigEntity = new TElPGPSignatureEntity();
			try
			{
				// Signature packets are read back to back until the stream ends, reusing one
				// entity object. A packet that fails to load throws after both objects are freed.
				while (SigStream.Position < SigStream.Length)
				{
					SigEntity.LoadFromStream(SigStream);
					FSignatures.Add(new TElPGPSignature(SigEntity));
					SBUtils.__Global.SetLength(ref KeyIDs, ((KeyIDs == null) ? 0 : KeyIDs.Length) + 1);
					KeyIDs[((KeyIDs == null) ? 0 : KeyIDs.Length) - 1] = (byte[])SigEntity.KeyID;
				}
			}
			finally
			{
				Ref = SigStream;
				SBUtils.__Global.FreeAndNil(ref Ref);
				SigStream = (MemoryStream)Ref;
				Ref = SigEntity;
				SBUtils.__Global.FreeAndNil(ref Ref);
				SigEntity = (TElPGPSignatureEntity)Ref;
			}

            if (FOnSigned != null)
            {
                FOnSigned(this, KeyIDs, TSBPGPSignatureType.stDetached);
            }
            // Pools are set up fresh for this call. Binary signatures hash in the plain pool and
            // text signatures in both text pools, and NeedDoc and NeedText skip pools that no
            // signature uses.
            FHashingPool.Clear();
            FTextHashingPool.Clear();
            FBuggyTextHashingPool.Clear();
            FHashingPool.DataIsText = false;
            FTextHashingPool.DataIsText = true;
            FTextHashingPool.CompMode = false;
			FBuggyTextHashingPool.DataIsText = true;
			FBuggyTextHashingPool.CompMode = true;
			NeedText = false;
			NeedDoc = false;
			for (i = 0; i <= FSignatures.Count - 1; i++)
			{
				if (!(FSignatures[i] as TElPGPSignature).IsTextSignature)
				{
					FHashingPool.Add((FSignatures[i] as TElPGPSignature).HashAlgorithm,
						(FSignatures[i] as TElPGPSignature).Salt, true);
					NeedDoc = true;

				}
				else
				{
					FTextHashingPool.Add((FSignatures[i] as TElPGPSignature).HashAlgorithm,
						(FSignatures[i] as TElPGPSignature).Salt, true);
					FBuggyTextHashingPool.Add((FSignatures[i] as TElPGPSignature).HashAlgorithm,
						(FSignatures[i] as TElPGPSignature).Salt, true);
					NeedText = true;
				}
			}
			SBUtils.__Global.SetLength(ref Buffer, 65536);
			// With a known count of 70000 the reads are 65536 and then 4464 bytes, after which the
			// count reaches 0 and the loop ends. A zero-byte read ends it in every case.
			for (;;)
			{
				if (FUndefInputLength)
				{
					ReadSize = 65536;

				}
				else
				{
					ReadSize = SBPGPUtils.__Global.Min64(65536, SourceStreamCount);
				}
				BytesRead = ASourceStream.Read(Buffer, 0, ((int)ReadSize));
				if (BytesRead == 0)
				{
					break;
				}
				if (NeedDoc)
				{
					FHashingPool.Update(Buffer, 0, (int)BytesRead);
				}
				if (NeedText)
				{
					FTextHashingPool.Update(Buffer, 0, (int)BytesRead);
					FBuggyTextHashingPool.Update(Buffer, 0, (int)BytesRead);
				}
				if (!FUndefInputLength)
				{
					SourceStreamCount = SourceStreamCount - BytesRead;
					if (SourceStreamCount <= 0)
						break;
				}
			}
			SBUtils.__Global.ReleaseArray(ref Buffer);
			if (NeedDoc)
			{
				FHashingPool.NFinalize();
			}
			if (NeedText)
			{
				FTextHashingPool.NFinalize();
				FBuggyTextHashingPool.NFinalize();
			}
			Sigs = new TElPGPSignature[FSignatures.Count];
			Vals = new TSBPGPSignatureValidity[FSignatures.Count];
			for (i = 0; i <= FSignatures.Count - 1; i++)
			{
				if ((FSignatures[i] as TElPGPSignature).IsTextSignature)
				{
					AlgIndex = FTextHashingPool.GetContextByAlgorithm((FSignatures[i] as TElPGPSignature).HashAlgorithm,
						(FSignatures[i] as TElPGPSignature).Salt);
					if (AlgIndex < 0)
					{
						SigValidity = TSBPGPSignatureValidity.svUnknownAlgorithm;
						
					}
					else
					{
						SigValidity = Self.VerifySignature(FSignatures[i] as TElPGPSignature, FTextHashingPool[AlgIndex]);
						// Here the CompMode true pool is tried only when the first check returns
						// svCorrupted; svNoKey from the first pool stands.
						if (SigValidity == TSBPGPSignatureValidity.svCorrupted)
						{
							AlgIndex = FBuggyTextHashingPool.GetContextByAlgorithm((FSignatures[i] as TElPGPSignature).HashAlgorithm,
								(FSignatures[i] as TElPGPSignature).Salt);
							if (AlgIndex >= 0)
							{
								SigValidity = Self.VerifySignature(FSignatures[i] as TElPGPSignature, FBuggyTextHashingPool[AlgIndex]);
							}
						}
					}
					Sigs[i] = FSignatures[i] as TElPGPSignature;
					Vals[i] = SigValidity;

				}
				else
				{
					AlgIndex = FHashingPool.GetContextByAlgorithm((FSignatures[i] as TElPGPSignature).HashAlgorithm,
						(FSignatures[i] as TElPGPSignature).Salt);
					if (AlgIndex < 0)
					{
						SigValidity = TSBPGPSignatureValidity.svUnknownAlgorithm;
						
					}
					else
					{
						SigValidity = Self.VerifySignature(FSignatures[i] as TElPGPSignature, FHashingPool[AlgIndex]);

					}
					Sigs[i] = FSignatures[i] as TElPGPSignature;
					Vals[i] = SigValidity;
				}
			}
			// Every parsed signature is checked here, whether or not it is a document signature.
			if (FOnSignatures != null)
			{
				FOnSignatures(this, Sigs, Vals);
			}
			Sigs = null;
			Vals = null;
		}

		/// <summary>
		/// Symmetric algorithm of the last decrypting stream in the run, or -1 when nothing was
		/// decrypted.
		/// </summary>
		public int EncryptionAlgorithm
		{
			get {
				return FEncryptionAlgorithm;
			}
		}

		public int CompressionAlgorithm
		{
			get {
				return FCompressionAlgorithm;
			}
		}

		public int AEADAlgorithm
		{
			get {
				return FAEADAlgorithm;
			}
		}

		public TSBPGPProtectionType Protection
		{
			get {
				return FProtection;
			}
		}

		/// <summary>
		/// Bytes consumed by the first unit, set when DecryptAndVerify detects completion;
		/// VerifyDetached leaves it unchanged.
		/// </summary>
		public long ProcessedLength
		{
			get {
				return FProcessedLength;
			}
		}

		/// <summary>
		/// With stream input, all literal data goes to this stream and tar detection is skipped.
		/// The reader never frees it.
		/// </summary>
		public Stream OutputStream
		{
			get {
				return FOutputStream;
			}

set	{
				FOutputStream = value;
			}
		}

		/// <summary>
		/// Setting it also updates decrypting streams already in the chain.
		/// </summary>
		public TElPGPKeyring DecryptingKeys
		{
			get {
				return FDecryptingKeys;
			}

set	{
				SetDecryptingKeys(value);
			}
		}

		public TElPGPKeyring VerifyingKeys
		{
			get {
				return FVerifyingKeys;
			}

set	{
				SetVerifyingKeys(value);
			}
		}

		/// <summary>
		/// Used only with file input, where it names the single output file. When it is empty,
		/// OnRequestOutputFile is asked and .tar payloads may be split into entries.
		/// </summary>
		public String OutputFile
		{
			get {
				return FOutputFile;
			}

set	{
				FOutputFile = value;
			}
		}

		/// <summary>
		/// When non-empty, answers every passphrase request from a decrypting stream without
		/// raising OnPassphrase.
		/// </summary>
		public String Passphrase
		{
			get {
				return FPassphrase;
			}

set	{
				FPassphrase = value;
			}
		}

		public String KeyPassphrase
		{
			get {
				return FKeyPassphrase;
			}

set	{
				FKeyPassphrase = value;
			}
		}

		/// <summary>
		/// Copied into each processing unit when it is created.
		/// </summary>
		public TSBPGPMemoryConsumptionStrategy MemoryConsumptionStrategy
		{
			get {
				return FMemoryConsumptionStrategy;
			}

set	{
				FMemoryConsumptionStrategy = value;
			}
		}

		/// <summary>
		/// Returns null when none is assigned; an assigned adapter is freed in Destroy.
		/// </summary>
		public TElCustomFileSystemAdapter FileSystemAdapter
		{
			get {
				return FFileSystemAdapter;
			}
			
			set {
				SetFileSystemAdapter(value);
			}
		}

		public Boolean IgnoreDataPacketLengths
		{
			get {
				return FIgnoreDataPacketLengths;
			}

set	{
				FIgnoreDataPacketLengths = value;
			}
		}

		/// <summary>
		/// With a zero count, true makes reading run until a zero-byte read and makes progress
		/// report a total of -1.
		/// </summary>
		public Boolean UndefInputLength
		{
			get {
				return FUndefInputLength;
			}

set	{
				FUndefInputLength = value;
			}
		}

		/// <summary>
		/// Accessors combine and remove delegates, so several handlers may be attached; for events
		/// with ref arguments, values set by one handler reach the next.
		/// </summary>
		public event TSBPGPArmoredEvent OnArmored
		{
			add {
				FOnArmored = (TSBPGPArmoredEvent) Delegate.Combine(FOnArmored, value);
			}

			remove {
				FOnArmored = (TSBPGPArmoredEvent) Delegate.Remove(FOnArmored, value);
			}
		}

		public event TSBPGPCompressedEvent OnCompressed
		{
			add {
				FOnCompressed = (TSBPGPCompressedEvent) Delegate.Combine(FOnCompressed, value);
			}

			remove {
				FOnCompressed = (TSBPGPCompressedEvent) Delegate.Remove(FOnCompressed, value);
			}
		}

		public event TSBPGPEncryptedEvent OnEncrypted
		{
			add {
				FOnEncrypted = (TSBPGPEncryptedEvent) Delegate.Combine(FOnEncrypted, value);
			}

			remove {
				FOnEncrypted = (TSBPGPEncryptedEvent) Delegate.Remove(FOnEncrypted, value);
			}
		}

		/// <summary>
		/// Raised for each destination the reader needs in stream mode. The handler sets the stream
		/// and whether the reader may free it.
		/// </summary>
		public event TSBPGPCreateOutputStreamEvent OnCreateOutputStream
		{
			add {
				FOnCreateOutputStream = (TSBPGPCreateOutputStreamEvent) Delegate.Combine(FOnCreateOutputStream, value);
			}

			remove {
				FOnCreateOutputStream = (TSBPGPCreateOutputStreamEvent) Delegate.Remove(FOnCreateOutputStream, value);
			}
		}

		public event TSBPGPRequestOutputFileEvent OnRequestOutputFile
		{
			add {
				FOnRequestOutputFile = (TSBPGPRequestOutputFileEvent) Delegate.Combine(FOnRequestOutputFile, value);
			}

			remove {
				FOnRequestOutputFile = (TSBPGPRequestOutputFileEvent) Delegate.Remove(FOnRequestOutputFile, value);
			}
		}

		public event TSBPGPKeyPassphraseEvent OnKeyPassphrase
		{
			add {
				FOnKeyPassphrase = (TSBPGPKeyPassphraseEvent) Delegate.Combine(FOnKeyPassphrase, value);
			}

			remove {
				FOnKeyPassphrase = (TSBPGPKeyPassphraseEvent) Delegate.Remove(FOnKeyPassphrase, value);
			}
		}

		public event TSBPGPPassphraseEvent OnPassphrase
		{
			add {
				FOnPassphrase = (TSBPGPPassphraseEvent) Delegate.Combine(FOnPassphrase, value);
			}

			remove {
				FOnPassphrase = (TSBPGPPassphraseEvent) Delegate.Remove(FOnPassphrase, value);
			}
		}

		public event TSBPGPProgressEvent OnProgress
		{
			add {
				FOnProgress = (TSBPGPProgressEvent) Delegate.Combine(FOnProgress, value);
			}

			remove {
				FOnProgress = (TSBPGPProgressEvent) Delegate.Remove(FOnProgress, value);
			}
		}

		public event TSBPGPSignedEvent OnSigned
		{
			add {
				FOnSigned = (TSBPGPSignedEvent) Delegate.Combine(FOnSigned, value);
			}

			remove {
				FOnSigned = (TSBPGPSignedEvent) Delegate.Remove(FOnSigned, value);
			}
		}

		public event TSBPGPSignaturesEvent OnSignatures
		{
			add {
				FOnSignatures = (TSBPGPSignaturesEvent) Delegate.Combine(FOnSignatures, value);
			}

			remove {
				FOnSignatures = (TSBPGPSignaturesEvent) Delegate.Remove(FOnSignatures, value);
			}
		}

		public event TSBPGPFileExtractionStartEvent OnFileExtractionStart
		{
			add {
				FOnFileExtractionStart = (TSBPGPFileExtractionStartEvent) Delegate.Combine(FOnFileExtractionStart, value);
			}

			remove {
				FOnFileExtractionStart = (TSBPGPFileExtractionStartEvent) Delegate.Remove(FOnFileExtractionStart, value);
			}
		}

		public event TSBPGPFileExtractionFinishEvent OnFileExtractionFinish
		{
			add {
				FOnFileExtractionFinish = (TSBPGPFileExtractionFinishEvent) Delegate.Combine(FOnFileExtractionFinish, value);
			}

			remove {
				FOnFileExtractionFinish = (TSBPGPFileExtractionFinishEvent) Delegate.Remove(FOnFileExtractionFinish, value);
			}
		}

		public event TSBPGPMultipleFilesFoundEvent OnMultipleFilesFound
		{
			add {
				FOnMultipleFilesFound = (TSBPGPMultipleFilesFoundEvent) Delegate.Combine(FOnMultipleFilesFound, value);
			}

			remove {
				FOnMultipleFilesFound = (TSBPGPMultipleFilesFoundEvent) Delegate.Remove(FOnMultipleFilesFound, value);
			}
		}

		/// <summary>
		/// Raised for a tar buffer and for the cleartext temporary stream. A handler that leaves
		/// the stream null gets a reader-owned MemoryStream.
		/// </summary>
		public event TSBPGPTemporaryStreamEvent OnTemporaryStream
		{
			add {
				FOnTemporaryStream = (TSBPGPTemporaryStreamEvent) Delegate.Combine(FOnTemporaryStream, value);
			}

			remove {
				FOnTemporaryStream = (TSBPGPTemporaryStreamEvent) Delegate.Remove(FOnTemporaryStream, value);
			}
		}

        /// <summary>
        /// Dearmors InStream into OutStream in one pass using a short-lived dearmoring stream,
        /// freed even when ProcessStream throws. VerifyDetached passes the signature count, which
        /// is -1 for an undefined length.
        /// </summary>
        internal static void DearmorStream(Stream InStream, Stream OutStream, Int32 Count = 0)
        {
            TElPGPDearmoringStream Stream = new TElPGPDearmoringStream();
            try
            {
                Stream.ProcessStream(InStream, OutStream, Count);
            }
            finally
            {
                Object Ref = Stream;
                SBUtils.__Global.FreeAndNil(ref Ref);
                Stream = (TElPGPDearmoringStream)Ref;
            }
        }
	}
}
