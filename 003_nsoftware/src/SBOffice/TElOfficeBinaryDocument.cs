/*
 * Reads, encrypts, decrypts and signs Office documents held in compound-file storage. Open loads
 * the storage and picks the document type from whichever root stream exists. It then loads the
 * encryption details, which may switch the format to an encrypted OpenXML package, and any
 * existing signatures into owned handlers. EncryptTo and DecryptTo copy the whole storage tree
 * through ProcessStorage, which sends each stream to a workbook, Word or PowerPoint routine; these
 * share handler block state and values such as FEncryptionHeaderSize and
 * FPPTNewOffsetToCurrentEdit between steps. Adding or removing signatures marks the _signatures
 * stream to be rebuilt on Flush or Close.
 */
using System;
using System.IO;

using SBCompoundFile;
using SBCustomCertStorage;
using SBDC;
using SBLists;
using SBOfficeBinaryCore;
using SBOfficeCommon;
using SBTypes;
using SBUtils;
using SBX509;
using SBZipUtils;

namespace SBOffice
{
[PopulateAsyncMethods (true)]
public class TElOfficeBinaryDocument : SBBaseClasses.TSBDisposableBase
{
	/// <summary>
	/// Holds the stream position of the FilePass record for the decrypt pass;
	/// AdjustOffsetsForDecrypt shifts only stored offsets greater than this value, and zero means
	/// no FilePass record was seen.
	/// </summary>
	internal struct DecryptFilePassState
	{
		public int FilePassOfs;
	}
	
	/// <summary>
	/// Same role for encryption: FilePassOfs is the output position where the inserted FilePass
	/// record starts, so only offsets beyond it are raised by that record's size.
	/// </summary>
	internal struct EncryptFilePassState
	{
		public int FilePassOfs;
	}
	
	/// <summary>
	/// Underlying compound file, opened by Open, closed by Close and exposed through Storage.
	/// </summary>
	internal TElCompoundFileStorage FStorage;
	internal TElOfficeDataSpaceMap FDataSpaceMap;
	internal TElOfficeDataSpaceDefinition FDataSpaceDefinition;
	/// <summary>
	/// All signature handlers of the open document, in index order; FOwnSignatureHandlers is the
	/// subset this object frees itself on Close or RemoveSignature.
	/// </summary>
	internal ArrayList FSignatureHandlers;
	internal ArrayList FOwnSignatureHandlers;
	/// <summary>
	/// Intermediate certificates shared with every handler; filled from the _signatures stream on
	/// load and written back by UpdateSignatureStream.
	/// </summary>
	internal TElMemoryCertStorage FIntermediateCertificatesStorage;
	internal TElOfficeCustomEncryptionHandler FEncryptionHandler;
	/// <summary>
	/// True when FEncryptionHandler was created by one of the Load...Encryption methods or
	/// ownership was handed over; Close frees the handler only in that case.
	/// </summary>
	internal bool FOwnEncryptionHandler;
	/// <summary>
	/// Set when loading finds encryption; it blocks SetEncryptionHandler and EncryptTo and is
	/// required by DecryptTo.
	/// </summary>
	internal bool FEncrypted;
	internal TSBOfficeDocumentFormat FDocumentFormat;
	internal TSBOfficeBinaryDocumentType FDocumentType;
	/// <summary>
	/// Offset of the current edit record in the PowerPoint Document stream, read from the Current
	/// User stream at load and used as the starting point of both PowerPoint passes.
	/// </summary>
	internal uint FPPTOffsetToCurrentEdit;
	/// <summary>
	/// Offset of the edit record written by the last PowerPoint pass; WriteCurrentUserStream stores
	/// it into the output Current User stream.
	/// </summary>
	internal uint FPPTNewOffsetToCurrentEdit;
	/// <summary>
	/// Length of the encryption header at the start of the Word table stream; set when loading or
	/// when the table stream is encrypted, and used to shift FIB offsets and to skip the header on
	/// decryption.
	/// </summary>
	internal int FEncryptionHeaderSize;
	/// <summary>
	/// Pending flag: while it is true, Close and Flush rebuild the _signatures stream before the
	/// storage is written.
	/// </summary>
	internal bool FUpdateSignatureStream;
	
	/// <summary>
	/// Passes the reference through an object local so the non-generic SBUtils FreeAndNil can serve
	/// any reference type, then stores the outcome back in the caller's variable.
	/// </summary>
	private static void FreeAndNil<T>(ref T Obj) where T : class
	{
		object o = Obj;
		SBUtils.__Global.FreeAndNil(ref o);
		Obj = (T)o;
	}
	
	/// <summary>
	/// Rewrites the _signatures stream from the current handlers: every intermediate certificate is
	/// copied in, and each handler that supports the CryptoAPI signature type adds its certificate
	/// info. Runs from Close and Flush while FUpdateSignatureStream is set, and clears that flag
	/// only after the write has succeeded.
	/// </summary>
	internal void UpdateSignatureStream()
	{
		TElCompoundFileStreamEntry entry = null;
		TElOfficeBinaryCustomSignatureHandler handler = null;
		TElOfficeCryptoAPIDigitalSignature signature = null;
		TElCompoundFileVirtualStream strm = null;
		byte[] cert = null;
		
		try
		{
			signature = new TElOfficeCryptoAPIDigitalSignature();
			
			for (int i = 0; i <= FIntermediateCertificatesStorage.Count - 1; i++)
			{
				cert = FIntermediateCertificatesStorage[i].CertificateBinary;
				signature.IntermediateCertificatesStore.AddCertificate(cert);
			}
			
			for (int i = 0; i <= FSignatureHandlers.Count - 1; i++)
			{
				handler = (FSignatureHandlers[i] as TElOfficeBinaryCustomSignatureHandler);
				// Handlers of other signature types, such as those stored in _xmlsignatures, add
				// nothing to this stream.
				if (handler.IsSignatureTypeSupported("urn:schemas-mivazo-com:signatures", TSBOfficeDocumentFormat.Binary))
					signature.AddCertificateInfo(handler.CreateCertificateInfo());
			}
			
			// An existing stream is reused so its directory entry stays in place; it is created
			// only on first signing.
			entry = FStorage.RootEntry.GetStream("_signatures");
			if (entry == null)
				entry = FStorage.RootEntry.CreateStream("_signatures");
			strm = entry.Stream;
			try
			{
				strm.Position = 0;
				signature.SaveToStream((Stream)strm);
				// Truncating to the written length drops trailing bytes left over when the new
				// content is shorter than the old.
				strm.Size = strm.Position;
			}
			finally
			{
				if (strm != null)
					strm.Close();
			}
		}
		finally
		{
			FreeAndNil(ref signature);
			SBUtils.__Global.ReleaseArray(ref cert);
		}
		FUpdateSignatureStream = false;
	}
	
	/// <summary>
	/// Presentations keep encrypted embedded storages and streams in a stream named
	/// EncryptedSummary; the other document types use one named encryption. ProcessStorage,
	/// DecryptTo and EncryptTo all take the name from here, so every step agrees on it.
	/// </summary>
	internal string GetEncryptionStreamName()
	{
		string result;
		
		if (FDocumentType == TSBOfficeBinaryDocumentType.Presentation)
			result = "EncryptedSummary";
		else
			result = "encryption";
		
		return result;
	}
	
	/// <summary>
	/// Decrypts a Workbook stream record by record. Record headers are written in plain form, the
	/// FilePass record is dropped, and a few record types keep plain bodies. Dropping FilePass
	/// moves every later byte back by its size, so a second pass over Dest lowers the absolute
	/// stream offsets held in records 0x20B, 0x85 and 0xFF. Dest must be readable and seekable for
	/// that pass, and EncryptionHandler must be a binary handler loaded for this document.
	/// </summary>
	internal void DecryptWorkbookStream(Stream Source, Stream Dest)
	{
		DecryptFilePassState VFilePass = new DecryptFilePassState();
		
		int VFilePassSize;
		TElOfficeWorkbookRecordInfo Info;
		long VPosition;
		int VShiftCount;
		int i;
		bool VIsEOF;
		bool VFirstBOF;
		
		VFilePass.FilePassOfs = 0;
		
		VFilePassSize = 0;
		
		Source.Position = 0;
		
		TElOfficeBinaryCustomEncryptionHandler Handler;
		Handler = (EncryptionHandler as TElOfficeBinaryCustomEncryptionHandler);
		// Every record goes through one handler state started at block 0, so the calls below must
		// stay in stream order.
		Handler.ResetBlock(FDocumentType, 0, true);
		
		Info = new TElOfficeWorkbookRecordInfo();
		try
		{
			// VIsEOF is true only before the first record: a non-BOF record there throws, while a
			// non-BOF record after a 0x0A record ends record parsing instead.
			VIsEOF = true;
			VFirstBOF = true;
			// A tail shorter than a 4-byte record header is left for the final DecryptBlock call
			// after the loop.
			while (Source.Position + 4 <= SBStreams.__Global.StreamSize(Source))
			{
				Info.LoadFromStream(Source);
				
				if (VFirstBOF)
				{
					if (Info.RecordType != 0x809)
					{
						if (VIsEOF)
							throw new EElOfficeDocumentError(733214, "Workbook BOF record not found");
						else
						{
							// Stepping back over the header just read lets the final DecryptBlock
							// call treat these bytes as unstructured data.
							Source.Position = Source.Position - 4;
							break;
						}
					}
					else
					{
						VFirstBOF = false;
						VIsEOF = false;
					}
				}
				
				// Only the first 0x2F (FilePass) record is removed. Its position and full size,
				// header included, are kept for the offset fix-up, and the handler still gets its
				// length with the true flag before Source skips the body. Example: a FilePass at
				// position 1000 with a 54-byte body gives VFilePassSize 58.
				if ((Info.RecordType == 0x2F) && (VFilePassSize == 0))
				{
					VFilePass.FilePassOfs = (int)(Source.Position - 4);
					VFilePassSize = 4 + Info.RecordSize;
					Handler.DecryptBlock(Source, Dest, 4 + Info.RecordSize, true);
					Source.Position = Source.Position + Info.RecordSize;
				}
				else
				{
					Info.SaveToStream(Dest);
					// For BOF and the other listed types the header goes out first, the handler is
					// called with the true flag over header plus body, and the body is then copied
					// unchanged, so these bodies stay in plain form in encrypted files.
					if ((Info.RecordType == 0x809) || (Info.RecordType == 0x194) || (Info.RecordType == 0x195) ||
						(Info.RecordType == 0xE1) || (Info.RecordType == 0x138) || (Info.RecordType == 0x196))
					{
						Handler.DecryptBlock(Source, Dest, 4 + Info.RecordSize, true);
						SBStreams.__Global.CopyStream(Source, Dest, Source.Position, Info.RecordSize, false);
					}
					else
					{
						// The first four body bytes of a 0x85 record hold a stream offset that the
						// fix-up pass rewrites, so they are copied unchanged; the handler then
						// gets 8 bytes with the true flag and the remaining RecordSize - 4 bytes
						// are decrypted.
						if (Info.RecordType == 0x85)
						{
							SBStreams.__Global.CopyStream(Source, Dest, Source.Position, 4, false);
							Handler.DecryptBlock(Source, Dest, 8, true);
							Handler.DecryptBlock(Source, Dest, Info.RecordSize - 4, false);
						}
						else
						{
							// A 0x0A record makes the next record subject to the BOF check again,
							// which is how parsing stops once the substreams end.
							if (Info.RecordType == 0x0a)
								VFirstBOF = true;
							
							Handler.DecryptBlock(Source, Dest, 4, true);
							Handler.DecryptBlock(Source, Dest, Info.RecordSize, false);
						}
					}
				}
			}
			
			// Whatever was not parsed as records, from the break point or a short tail, is
			// decrypted as one run.
			Handler.DecryptBlock(Source, Dest, SBStreams.__Global.StreamBytesRemaining(Source), false);
			
			// The fix-up runs only when a FilePass record was found at a non-zero position.
			if (VFilePass.FilePassOfs > 0)
			{
				Dest.Position = 0;
				VIsEOF = true;
				// Walks the decrypted records from the start; a substream that doesn't open with
				// BOF stops the walk, matching where the first pass stopped parsing.
				while (Dest.Position + 4 <= SBStreams.__Global.StreamSize(Dest))
				{
					Info.LoadFromStream(Dest);
					
					if (VIsEOF)
					{
						if (Info.RecordType == 0x809)
							VIsEOF = false;
						else
							break;
					}
					
					// VPosition is the start of the next record, so each branch may move Dest
					// freely and the loop still lands on a record boundary.
					VPosition = Dest.Position + Info.RecordSize;
					if (Info.RecordType == 0x20B)
					{
						// In a 0x20B record the first 12 body bytes are skipped and the rest is
						// read as 4-byte offsets. Example: a 20-byte body gives (20 - 12) >> 2 = 2
						// offsets, and each one greater than FilePassOfs is lowered by
						// VFilePassSize.
						Dest.Position = Dest.Position + 12;
						VShiftCount = (int)(VPosition - Dest.Position >> 2);
						AdjustOffsetsForDecrypt(ref VFilePass, Dest, VShiftCount, -VFilePassSize);
					}
					else
						if (Info.RecordType == 0x85)
							AdjustOffsetsForDecrypt(ref VFilePass, Dest, 1, -VFilePassSize);
						else
							if (Info.RecordType == 0xFF)
							{
								// A 0xFF record is read from body byte 2 as 8-byte entries whose
								// first 4 bytes are an offset and whose last 4 are skipped.
								// Example: an 18-byte body gives (18 - 2) >> 3 = 2 entries.
								Dest.Position = Dest.Position + 2;
								VShiftCount = (int)(VPosition - Dest.Position >> 3);
								for (i = 0; i <= VShiftCount - 1; i++)
								{
									AdjustOffsetsForDecrypt(ref VFilePass, Dest, 1, -VFilePassSize);
									Dest.Position = Dest.Position + 4;
								}
							}
							else
								if (Info.RecordType == 0x0A)
									VIsEOF = true;
					
					Dest.Position = VPosition;
				}
			}
		}
		finally
		{
			FreeAndNil(ref Info);
		}
	}
	
	/// <summary>
	/// Encrypts a Workbook stream, the inverse of DecryptWorkbookStream. Right after the first BOF
	/// record it inserts a new FilePass record describing the handler, and every absolute offset
	/// pointing past the insertion point is raised by that record's size while the records are
	/// copied. Offsets are fixed in plaintext before encryption: in Dest directly for the plain
	/// 0x85 offset, and in the scratch Stream2 for 0x20B and 0xFF bodies, because their bytes reach
	/// Dest encrypted.
	/// </summary>
	internal void EncryptWorkbookStream(Stream Source, Stream Dest)
	{
		EncryptFilePassState VFilePass = new EncryptFilePassState();
		
		int VFilePassSize;
		TElOfficeWorkbookRecordInfo Info;
		Stream Stream2;
		TElOfficeWorkbookFilePass filePass;
		TElOfficeEncryptionInfo EncInfo;
		long VPosition;
		int VShiftCount;
		int i;
		bool VIsEOF;
		bool VFirstBOF;
		
		VFilePass.FilePassOfs = 0;
		VFilePassSize = 0;
		
		Source.Position = 0;
		
		TElOfficeBinaryCustomEncryptionHandler Handler;
		Handler = (EncryptionHandler as TElOfficeBinaryCustomEncryptionHandler);
		Handler.ResetBlock(FDocumentType, 0, true);
		
		Info = new TElOfficeWorkbookRecordInfo();
		
		Stream2 = new MemoryStream();
		try
		{
			VIsEOF = true;
			VFirstBOF = true;
			while (Source.Position + 4 <= SBStreams.__Global.StreamSize(Source))
			{
				Info.LoadFromStream(Source);
				
				if (VFirstBOF)
				{
					if (Info.RecordType != 0x809)
					{
						if (VIsEOF)
							throw new EElOfficeDocumentError(733214, "Workbook BOF record not found");
						else
						{
							Source.Position = Source.Position - 4;
							break;
						}
					}
					else
						VFirstBOF = false;
				}
				
				Info.SaveToStream(Dest);
				// 0x2F is in this list, so any FilePass record already in Source is copied with
				// its body in plain form.
				if ((Info.RecordType == 0x809) || (Info.RecordType == 0x2F) || (Info.RecordType == 0x194) ||
					(Info.RecordType == 0x195) || (Info.RecordType == 0xE1) || (Info.RecordType == 0x138) ||
					(Info.RecordType == 0x196))
				{
					Handler.EncryptBlock(Source, Dest, 4 + Info.RecordSize, true);
					SBStreams.__Global.CopyStream(Source, Dest, Source.Position, Info.RecordSize, false);
				}
				else
				{
					if (Info.RecordType == 0x85)
					{
						SBStreams.__Global.CopyStream(Source, Dest, Source.Position, 4, false);
						// Dest is rewound over the four plain bytes just copied so the offset can
						// be adjusted in place; AdjustOffsetsForEncrypt reads and rewrites exactly
						// 4 bytes, which leaves Dest after them again.
						Dest.Position = Dest.Position - 4;
						AdjustOffsetsForEncrypt(ref VFilePass, Dest, 1, VFilePassSize);
						Handler.EncryptBlock(Source, Dest, 8, true);
						Handler.EncryptBlock(Source, Dest, Info.RecordSize - 4, false);
					}
					else
						if (Info.RecordType == 0x20B)
						{
							// The body is copied into Stream2 first because its offsets must be
							// fixed before encryption; they start at body byte 12, one every 4
							// bytes.
							Stream2.SetLength(0);
							Stream2.Position = 0;
							SBStreams.__Global.CopyStream(Source, Stream2, Source.Position, Info.RecordSize, false);
							Stream2.Position = 12;
							AdjustOffsetsForEncrypt(ref VFilePass, Stream2, (int)(SBStreams.__Global.StreamSize(Stream2) - Stream2.Position >> 2), VFilePassSize);
							Stream2.Position = 0;
							Handler.EncryptBlock(Source, Dest, 4, true);
							Handler.EncryptBlock(Stream2, Dest, Info.RecordSize, false);
						}
						else
							if (Info.RecordType == 0xFF)
							{
								// Same plaintext fix-up for 0xFF: 8-byte entries from body byte 2,
								// adjusting the first 4 bytes of each.
								Stream2.SetLength(0);
								Stream2.Position = 0;
								SBStreams.__Global.CopyStream(Source, Stream2, Source.Position, Info.RecordSize, false);
								Stream2.Position = 2;
								VShiftCount = (int)(SBStreams.__Global.StreamSize(Stream2) - Stream2.Position >> 3);
								for (i = 0; i <= VShiftCount - 1; i++)
								{
									AdjustOffsetsForEncrypt(ref VFilePass, Stream2, 1, VFilePassSize);
									Stream2.Position = Stream2.Position + 4;
								}
								Stream2.Position = 0;
								Handler.EncryptBlock(Source, Dest, 4, true);
								Handler.EncryptBlock(Stream2, Dest, Info.RecordSize, false);
							}
							else
							{
								if (Info.RecordType == 0x0A)
									VFirstBOF = true;
								
								Handler.EncryptBlock(Source, Dest, 4, true);
								Handler.EncryptBlock(Source, Dest, Info.RecordSize, false);
							}
				}
				
				// VIsEOF stays true only through the first iteration, so this block runs once,
				// right after the first (BOF) record has been written.
				if (VIsEOF)
				{
					VIsEOF = false;
					VFilePass.FilePassOfs = (int)Dest.Position;
					
					// A FilePass header with size 0 is written as a placeholder; the real size is
					// patched in once the body length is known.
					Info.RecordType = 0x2F;
					Info.RecordSize = 0;
					Info.SaveToStream(Dest);
					
					EncInfo = new TElOfficeEncryptionInfo();
					filePass = new TElOfficeWorkbookFilePass();
					try
					{
						EncInfo.EncryptionVersionInfo = Handler.GetEncryptionVersionInfo();
						// A handler with major version 0 gets FilePass encryption type 0, which
						// writes no EncryptionInfo block; LoadWorkbookEncryption reads both types
						// 0 and 1 back.
						if (EncInfo.EncryptionVersionInfo.Major > 0)
							filePass.EncryptionType = 1;
						else
							filePass.EncryptionType = 0;
						
						filePass.SaveToStream(Dest);
						if (filePass.EncryptionType == 1)
							EncInfo.SaveToStream(Dest);
						
						Handler.SaveToStream(Dest, FDocumentType);
					}
					finally
					{
						FreeAndNil(ref filePass);
						FreeAndNil(ref EncInfo);
					}
					
					// Example: a FilePass starting at 1000 and ending at 1058 gives VFilePassSize
					// 58 and a patched body size of 54, and offsets above 1000 written afterwards
					// gain 58.
					VPosition = Dest.Position;
					VFilePassSize = (int)(VPosition - VFilePass.FilePassOfs);
					Dest.Position = VFilePass.FilePassOfs;
					Info.RecordSize = (ushort)(VFilePassSize - 4);
					Info.SaveToStream(Dest);
					Dest.Position = VPosition;
					
					// The inserted record's full length goes to the handler with the true flag,
					// mirroring the FilePass length DecryptWorkbookStream passes when it drops the
					// record.
					Handler.EncryptBlock(Source, Dest, VFilePassSize, true);
				}
			}
			
			Handler.EncryptBlock(Source, Dest, SBStreams.__Global.StreamBytesRemaining(Source), false);
		}
		finally
		{
			FreeAndNil(ref Stream2);
			FreeAndNil(ref Info);
		}
	}
	
	/// <summary>
	/// Copies one storage level of SourceStorage into DestStorage and recurses into substorages,
	/// encrypting or decrypting each stream along the way. Entries the handler places in the
	/// encryption stream are appended to it when encrypting, adding one descriptor each to
	/// EncDescriptors, and are skipped when decrypting because DecryptEmbeddedStorage restores them
	/// afterwards. Path is the slash-separated location of SourceStorage, ending in a slash, and
	/// drives both the handler's decisions and the stream dispatch.
	/// </summary>
	internal void ProcessStorage(TElCompoundFileStorageEntry SourceStorage, TElCompoundFileStorageEntry DestStorage, ArrayList EncDescriptors, string Path, bool Encrypt)
	{
		TElOfficeBinaryCustomEncryptionHandler Handler = (EncryptionHandler as TElOfficeBinaryCustomEncryptionHandler);
		
		TElCompoundFileCustomEntry entry = SourceStorage.GetFirstChild();
		
		string entryPath = null;
		byte[] ptr = null;
		TElCompoundFileStreamEntry sourceStream = null, destStream = null;
		TElCompoundFileVirtualStream Source = null;
		TElCompoundFileVirtualStream Dest = null;
		TElCompoundFileVirtualStream EncStream = null;
		
		try
		{
			while (entry != null)
			{
				if (entry is TElCompoundFileStorageEntry)
				{
					if (Handler.IsStorageEncryptedInEncryptionStream(Path + entry.Name, FDocumentType))
					{
						if (Encrypt)
						{
							// The encryption stream is opened lazily at the destination root, once
							// per ProcessStorage call, the first time an entry needs it.
							if (EncStream == null)
							{
								destStream = DestStorage.Storage.RootEntry.GetStream(GetEncryptionStreamName());
								if (destStream == null)
									destStream = DestStorage.Storage.RootEntry.CreateStream(GetEncryptionStreamName());
								EncStream = destStream.Stream;
								
								// A new encryption stream gets 8 bytes reserved at its start,
								// which WriteEncryptedStreamDescriptors later overwrites with the
								// encrypted offset and size of the descriptor table.
								if (EncStream.Size == 0)
								{
									SBUtils.__Global.SetLength(ref ptr, 8);
									EncStream.Write(ptr, 0, ptr != null ? ptr.Length : 0);
								}
							}
							__Global.AddStorageEntryToEncryptionStream(entry as TElCompoundFileStorageEntry, EncStream, EncDescriptors, FDocumentType, EncryptionHandler);
						}
					}
					else
						ProcessStorage(entry as TElCompoundFileStorageEntry, DestStorage.CreateSubStorage(entry.Name), EncDescriptors, Path + entry.Name + "/", Encrypt);
				}
				else
				{
					if (Handler.IsStreamEncryptedInEncryptionStream(Path + entry.Name, FDocumentType))
					{
						if (Encrypt)
						{
							if (EncStream == null)
							{
								destStream = DestStorage.Storage.RootEntry.GetStream(GetEncryptionStreamName());
								if (destStream == null)
									destStream = DestStorage.Storage.RootEntry.CreateStream(GetEncryptionStreamName());
								EncStream = destStream.Stream;
								
								if (EncStream.Size == 0)
								{
									SBUtils.__Global.SetLength(ref ptr, 8);
									EncStream.Write(ptr, 0, ptr != null ? ptr.Length : 0);
								}
							}
							__Global.AddStreamEntryToEncryptionStream(entry as TElCompoundFileStreamEntry, EncStream, EncDescriptors, FDocumentType, EncryptionHandler);
						}
					}
					else
					{
						// The root encryption stream of the source is never copied: on decryption
						// DecryptEmbeddedStorage unpacks it, and encryption builds a fresh one.
						if ((Path == "/") && (entry.Name == GetEncryptionStreamName()))
						{
							entry = SourceStorage.GetNextEntry(entry);
							continue;
						}
						sourceStream = (entry as TElCompoundFileStreamEntry);
						destStream = DestStorage.CreateStream(sourceStream.Name);
						Source = sourceStream.Stream;
						try
						{
							Source.Position = 0;
							Dest = destStream.Stream;
							try
							{
								Dest.Position = 0;
								entryPath = Path + sourceStream.Name;
								// Streams the handler leaves unencrypted are copied byte for byte;
								// the others are routed by document type and path, because
								// Workbook, the Word table streams, WordDocument and PowerPoint
								// Document each need a record-aware routine.
								if (Handler.IsStreamEncrypted(entryPath, FDocumentType))
								{
									if (FDocumentType == TSBOfficeBinaryDocumentType.Spreadsheet)
									{
										if (entryPath == "/Workbook")
										{
											if (Encrypt)
												EncryptWorkbookStream(Source, Dest);
											else
												DecryptWorkbookStream(Source, Dest);
										}
										else
											ProcessWorkbookRecords(Source, Dest, Encrypt);
									}
									else
										if (FDocumentType == TSBOfficeBinaryDocumentType.Document)
										{
											if ((entryPath == "/0Table") || (entryPath == "/1Table"))
											{
												if (Encrypt)
													EncryptWordStreamDefault(Source, Dest);
												else
													DecryptWordStreamDefault(Source, Dest);
											}
											else
												if (entryPath == "/WordDocument")
												{
													if (Encrypt)
														EncryptWordDocumentFib(Source, Dest);
													else
														DecryptWordDocumentFib(Source, Dest);
												}
												else
													ProcessRawStream(Source, Dest, Encrypt);
										}
										else
											if (FDocumentType == TSBOfficeBinaryDocumentType.Presentation)
											{
												if (entryPath == "/PowerPoint Document")
												{
													if (Encrypt)
														EncryptPowerPointStream(Source, Dest);
													else
														DecryptPowerPointStream(Source, Dest);
												}
												else
													if (entryPath == "/Pictures")
														ProcessPictureStream(Source, Dest, Encrypt);
											}
											else
												throw new EElOfficeDocumentError(733200, "Invalid document type");
								}
								else
									SBStreams.__Global.CopyStream((Stream)Source, (Stream)Dest, 0, Source.Size, true);
							}
							finally
							{
								Dest.Close();
							}
						}
						finally
						{
							Source.Close();
						}
					}
				}
				
				entry = SourceStorage.GetNextEntry(entry);
			}
			
			// Current User is rewritten only after the loop because it must carry
			// FPPTNewOffsetToCurrentEdit, which the PowerPoint Document pass sets; it is patched
			// only when the loop has created it in DestStorage.
			if ((Path == "/") && (FDocumentType == TSBOfficeBinaryDocumentType.Presentation))
			{
				destStream = DestStorage.GetStream("Current User");
				if (destStream != null)
				{
					Dest = destStream.Stream;
					try
					{
						WriteCurrentUserStream(Dest, Encrypt);
					}
					finally
					{
						Dest.Close();
					}
				}
			}
		}
		finally
		{
			if (EncStream != null)
				EncStream.Close();
			SBUtils.__Global.ReleaseArray(ref ptr);
			SBUtils.__Global.ReleaseString(ref entryPath);
		}
	}
	
	/// <summary>
	/// A document can be encrypted only while it is neither encrypted nor signed; EncryptTo
	/// enforces the same two conditions.
	/// </summary>
	internal bool GetEncryptable()
	{
		bool result = (!FEncrypted) && (!IsSigned);
		return result;
	}
	
	internal bool GetIsSigned()
	{
		bool result = SignatureHandlerCount > 0;
		return result;
	}
	
	/// <summary>
	/// Signing needs the binary format, and a spreadsheet must not be a shared workbook;
	/// AddSignature throws in the same cases.
	/// </summary>
	internal bool GetSignable()
	{
		bool result = (FDocumentFormat == TSBOfficeDocumentFormat.Binary) && (FDocumentType != TSBOfficeBinaryDocumentType.Spreadsheet || !__Global.IsSharedWorkbook(FStorage));
		return result;
	}
	
	internal int GetSignatureHandlerCount()
	{
		int result = FSignatureHandlers.Count;
		return result;
	}
	
	/// <summary>
	/// Once loading has found encryption, the handler built from the document has to stay, so
	/// replacing it throws; ownership is not changed here.
	/// </summary>
	internal void SetEncryptionHandler(TElOfficeCustomEncryptionHandler Value)
	{
		if (FEncrypted)
			throw new EElOfficeDocumentError(733203, "Cannot change encryption handler");
		
		FEncryptionHandler = Value;
	}
	
	internal TElOfficeBinaryCustomSignatureHandler GetSignatureHandler(int Index)
	{
		TElOfficeBinaryCustomSignatureHandler result;
		if ((Index < 0) || (Index >= FSignatureHandlers.Count))
			throw new EElOfficeDocumentError(733187, "Index out of bounds ({0})", Index);
		
		result = FSignatureHandlers[Index] as TElOfficeBinaryCustomSignatureHandler;
		
		return result;
	}
	
	/// <summary>
	/// Starts with empty collections and Unknown format and type; Open fills in format and type.
	/// </summary>
	public TElOfficeBinaryDocument()
	{
		FStorage = new TElCompoundFileStorage();
		FDataSpaceMap = new TElOfficeDataSpaceMap();
		FDataSpaceDefinition = new TElOfficeDataSpaceDefinition();
		FSignatureHandlers = new ArrayList();
		FOwnSignatureHandlers = new ArrayList();
		FIntermediateCertificatesStorage = new TElMemoryCertStorage((SBBaseClasses.TSBComponentBase)null);
		FOwnEncryptionHandler = false;
		FDocumentFormat = TSBOfficeDocumentFormat.Unknown;
		FDocumentType = TSBOfficeBinaryDocumentType.Unknown;
	}
	
	/// <summary>
	/// Close runs first so a pending _signatures update is written and owned handlers are freed
	/// before the collections and storage they use are released.
	/// </summary>
	public override void Destroy()
	{
		Close();
		FreeAndNil(ref FSignatureHandlers);
		FreeAndNil(ref FOwnSignatureHandlers);
		FreeAndNil(ref FIntermediateCertificatesStorage);
		FreeAndNil(ref FDataSpaceMap);
		FreeAndNil(ref FDataSpaceDefinition);
		FreeAndNil(ref FStorage);
		
		base.Destroy();
	}
	
	public void Open(Stream Stream)
	{
		Open(Stream, false, false);
	}
	
	public void Open(Stream Stream, bool OwnStream)
	{
		Open(Stream, OwnStream, false);
	}
	
	/// <summary>
	/// Close comes first, so reopening writes any pending signature changes to the previous storage
	/// and drops its handlers. The format is set to Binary before detection because
	/// LoadEncryptionInfo may switch it to OpenXML.
	/// </summary>
	public void Open(Stream Stream, bool OwnStream, bool ReadOnly)
	{
		Close();
		
		FStorage.Open(Stream, OwnStream, ReadOnly);
		
		FDocumentFormat = TSBOfficeDocumentFormat.Binary;
		
		DetectDocumentType();
	}
	
	/// <summary>
	/// Releases everything tied to the open storage. The signature stream is rebuilt before
	/// FStorage.Close so the change reaches the file; then owned handlers are freed, both lists
	/// emptied, and the encryption handler is freed only when owned.
	/// </summary>
	public void Close()
	{
		if (FUpdateSignatureStream)
			UpdateSignatureStream();
		
		int i = 0;
		for (i = 0; i <= FOwnSignatureHandlers.Count - 1; i++)
		{
			((TElOfficeBinaryCustomSignatureHandler)(FOwnSignatureHandlers[i])).Free();
			FOwnSignatureHandlers[i] = null;
		}
		
		FOwnSignatureHandlers.Clear();
		FSignatureHandlers.Clear();
		FIntermediateCertificatesStorage.Clear();
		
		if (FOwnEncryptionHandler)
			FreeAndNil(ref FEncryptionHandler);
		else
			FEncryptionHandler = null;
		FOwnEncryptionHandler = false;
		
		FDocumentFormat = TSBOfficeDocumentFormat.Unknown;
		FDocumentType = TSBOfficeBinaryDocumentType.Unknown;
		
		FEncrypted = false;
		
		FStorage.Close();
	}
	
	/// <summary>
	/// Writes a pending signature stream update into the storage before flushing it; the document
	/// stays open.
	/// </summary>
	public void Flush()
	{
		if (FUpdateSignatureStream)
			UpdateSignatureStream();
		
		FStorage.Flush();
	}
	
	/// <summary>
	/// Writes a decrypted copy to NewStream. An OpenXML package has its EncryptedPackage stream
	/// decrypted straight into NewStream; a binary document gets a new compound file built by
	/// ProcessStorage, after which the embedded storages and streams held in the encryption stream
	/// are unpacked into its root.
	/// </summary>
	public void DecryptTo(Stream NewStream)
	{
		SBUtils.__Global.CheckLicenseKey();
		
		if (SBUtils.__Global.SwSLicenseKeySet() && !SBUtils.__Global.SwSPackageIncluded(21))
			throw new SBBaseClasses.EElLicenseError("Your SecureBlackbox license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use.");
		
		if (1u != SBUtils.__Global.GetTimeLen())
			__Global.TickCounter();
		
		if (!FEncrypted)
			throw new EElOfficeDocumentError(733196, "Document is not encrypted");
		
		TElCompoundFileStreamEntry entry;
		TElCompoundFileVirtualStream strm;
		TElCompoundFileStorage Storage;
		
		if (FDocumentFormat == TSBOfficeDocumentFormat.OpenXML)
		{
			if (!(FEncryptionHandler is TElOfficeOpenXMLCustomEncryptionHandler))
				throw new EElOfficeDocumentError(733202, "Invalid encryption handler");
			
			entry = FStorage.RootEntry.GetStream("EncryptedPackage");
			if (entry == null)
				throw new EElOfficeDocumentError(733212, "EncryptedPackage stream entry not found");
			
			strm = entry.Stream;
			try
			{
				strm.Position = 0;
				((TElOfficeOpenXMLCustomEncryptionHandler)(FEncryptionHandler)).DecryptStream(strm, NewStream);
			}
			finally
			{
				strm.Close();
			}
		}
		else
		{
			if (!(FEncryptionHandler is TElOfficeBinaryCustomEncryptionHandler))
				throw new EElOfficeDocumentError(733202, "Invalid encryption handler");
			// CanEncrypt serves as the capability check in both directions, so a handler that
			// cannot encrypt this document type cannot decrypt it here either.
			if (!((TElOfficeBinaryCustomEncryptionHandler)(FEncryptionHandler)).CanEncrypt(FDocumentType))
				throw new EElOfficeDocumentError(733213, "Cannot encrypt document using this encryption handler");
			
			Storage = new TElCompoundFileStorage();
			try
			{
				Storage.CreateNew(NewStream, 3);
				
				ProcessStorage(FStorage.RootEntry, Storage.RootEntry, null, "/", false);
				
				// Read from the source storage, since ProcessStorage never copies the encryption
				// stream itself.
				entry = FStorage.RootEntry.GetStream(GetEncryptionStreamName());
				if (entry != null)
				{
					strm = entry.Stream;
					try
					{
						DecryptEmbeddedStorage(strm, Storage.RootEntry);
					}
					finally
					{
						strm.Close();
					}
				}
			}
			finally
			{
				FreeAndNil(ref Storage);
			}
		}
	}
	
	/// <summary>
	/// Writes an encrypted copy to NewStream as a new compound file. ProcessStorage encrypts each
	/// stream and fills EncDescriptors for entries moved into the encryption stream; the descriptor
	/// table is then appended to that stream and its location stored in the header. Only binary
	/// documents whose binary handler can encrypt this type are accepted.
	/// </summary>
	public void EncryptTo(Stream NewStream)
	{
		SBUtils.__Global.CheckLicenseKey();
		
		if (SBUtils.__Global.SwSLicenseKeySet() && !SBUtils.__Global.SwSPackageIncluded(21))
			throw new SBBaseClasses.EElLicenseError("Your SecureBlackbox license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use.");
		
		if (1u != SBUtils.__Global.GetTimeLen())
			__Global.TickCounter();
		
		if (IsEncrypted)
			throw new EElOfficeDocumentError(733215, "Cannot encrypt encrypted document");
		if (SignatureHandlerCount > 0)
			throw new EElOfficeDocumentError(733216, "Cannot encrypt signed document");
		
		if (FDocumentFormat != TSBOfficeDocumentFormat.Binary)
			throw new EElOfficeDocumentError(733199, "Invalid document format");
		if (!(FEncryptionHandler is TElOfficeBinaryCustomEncryptionHandler))
			throw new EElOfficeDocumentError(733202, "Invalid encryption handler");
		if (!((TElOfficeBinaryCustomEncryptionHandler)(FEncryptionHandler)).CanEncrypt(FDocumentType))
			throw new EElOfficeDocumentError(733213, "Cannot encrypt document using this encryption handler");
		
		TElCompoundFileStorage Storage;
		TElCompoundFileStreamEntry entry;
		TElCompoundFileVirtualStream strm;
		ArrayList EncDescriptors;
		int i;

		Storage = new TElCompoundFileStorage();
		
		try
		{
			Storage.CreateNew(NewStream, 3);
			
			EncDescriptors = new ArrayList();
			try
			{
				ProcessStorage(FStorage.RootEntry, Storage.RootEntry, EncDescriptors, "/", true);
				
				// The encryption stream exists in the new storage only when at least one entry was
				// placed in it.
				entry = Storage.RootEntry.GetStream(GetEncryptionStreamName());
				if (entry != null)
				{
					strm = entry.Stream;
					try
					{
						WriteEncryptedStreamDescriptors(strm, EncDescriptors);
					}
					finally
					{
						strm.Close();
					}
				}
			}
			finally
			{
				// The descriptors are freed here whether or not writing them succeeded.
				for (i = 0; i <= EncDescriptors.Count - 1; i++)
				{
					((TElOfficeEncryptedStreamDescriptor)(EncDescriptors[i])).Free();
					EncDescriptors[i] = null;
				}
				FreeAndNil(ref EncDescriptors);
			}
		}
		finally
		{
			FreeAndNil(ref Storage);
		}
	}
	
	public int AddSignature(TElOfficeBinaryCustomSignatureHandler Handler)
	{
		int result = AddSignature(Handler, false);
		return result;
	}
	
	/// <summary>
	/// Attaches a signature handler and returns its index. Reset clears the handler, which is then
	/// bound to this storage and the shared intermediate certificate store. With OwnHandler true
	/// the handler is freed by Close or RemoveSignature; otherwise the caller keeps it.
	/// </summary>
	public int AddSignature(TElOfficeBinaryCustomSignatureHandler Handler, bool OwnHandler)
	{
		SBUtils.__Global.CheckLicenseKey();
		
		if (SBUtils.__Global.SwSLicenseKeySet() && !SBUtils.__Global.SwSPackageIncluded(21))
			throw new SBBaseClasses.EElLicenseError("Your SecureBlackbox license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use.");
		
		if (1u != SBUtils.__Global.GetTimeLen())
			__Global.TickCounter();
		
		if (FDocumentFormat != TSBOfficeDocumentFormat.Binary)
			throw new EElOfficeDocumentError(733197, "Operation is not supported for this document format");
		if ((FDocumentType == TSBOfficeBinaryDocumentType.Spreadsheet) && __Global.IsSharedWorkbook(FStorage))
			throw new EElOfficeDocumentError(733208, "Cannot sign shared workbook");
		
		Handler.Reset();
		
		Handler.FStorage = Storage;
		Handler.FIntermediateCertificatesStorage = FIntermediateCertificatesStorage;
		
		// Only CryptoAPI-type handlers are stored in the _signatures stream, so only they make it
		// stale.
		if (Handler.IsSignatureTypeSupported("urn:schemas-mivazo-com:signatures", TSBOfficeDocumentFormat.Binary))
			FUpdateSignatureStream = true;
		
		// The returned index is the handler's position for the indexer and RemoveSignature;
		// removing an earlier handler shifts later indices down by one.
		int result = FSignatureHandlers.Add(Handler);
		
		if (OwnHandler)
			FOwnSignatureHandlers.Add(Handler);
		
		return result;
	}
	
	/// <summary>
	/// Detaches the handler at Index, which the indexer checks. If no remaining handler uses a
	/// signature stream of the same name, that stream is deleted; a shared one is marked for
	/// rebuild so it is rewritten without the removed handler. Owned handlers are then freed.
	/// </summary>
	public void RemoveSignature(int Index)
	{
		SBUtils.__Global.CheckLicenseKey();
		
		if (SBUtils.__Global.SwSLicenseKeySet() && !SBUtils.__Global.SwSPackageIncluded(21))
			throw new SBBaseClasses.EElLicenseError("Your SecureBlackbox license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use.");
		
		if (1u != SBUtils.__Global.GetTimeLen())
			__Global.TickCounter();
		
		TElOfficeBinaryCustomSignatureHandler handler = this[Index];
		
		FSignatureHandlers.RemoveAt(Index);
		
		TElOfficeBinaryCustomSignatureHandler h;
		int i;
		
		if (handler.SignatureStreamEntry != null)
		{
			bool wasUsed = false;
			
			for (i = 0; i <= FSignatureHandlers.Count - 1; i++)
			{
				h = (FSignatureHandlers[i] as TElOfficeBinaryCustomSignatureHandler);
				if ((h.SignatureStreamEntry != null) && (h.SignatureStreamEntry.Name == handler.SignatureStreamEntry.Name))
				{
					wasUsed = true;
					break;
				}
			}
			
			if (!wasUsed)
				handler.SignatureStreamEntry.Parent.DeleteStream(handler.SignatureStreamEntry.Name);
			else
				FUpdateSignatureStream = true;
			
			handler.Reset();
		}
		
		// Only a handler found in FOwnSignatureHandlers is freed; an unowned one stays alive for
		// the caller.
		i = FOwnSignatureHandlers.IndexOf(handler);
		if (i >= 0)
		{
			FOwnSignatureHandlers.RemoveAt(i);
			FreeAndNil(ref handler);
		}
	}
	
	/// <summary>
	/// Finishes a signature started asynchronously; a CryptoAPI-type handler marks _signatures for
	/// rebuild first, so the next Flush or Close writes the completed signature.
	/// </summary>
	public void CompleteAsyncSign(TElOfficeBinaryCustomSignatureHandler Handler, TElDCAsyncState State)
	{
		if (FDocumentFormat != TSBOfficeDocumentFormat.Binary)
			throw new EElOfficeDocumentError(733197, "Operation is not supported for this document format");
		if (Handler.IsSignatureTypeSupported("urn:schemas-mivazo-com:signatures", TSBOfficeDocumentFormat.Binary))
			FUpdateSignatureStream = true;
		
		Handler.CompleteAsyncSign(State);
	}
	
	public bool Encryptable
	{
		get
		{
			bool result = GetEncryptable();
			return result;
		}
	}
	
	public bool Signable
	{
		get
		{
			bool result = GetSignable();
			return result;
		}
	}
	
	public bool IsEncrypted { get { return FEncrypted; } }
	
	public bool IsSigned
	{
		get
		{
			bool result = GetIsSigned();
			return result;
		}
	}
	
	public TSBOfficeDocumentFormat DocumentFormat { get { return FDocumentFormat; } }
	
	public TSBOfficeBinaryDocumentType DocumentType { get { return FDocumentType; } }
	
	/// <summary>
	/// Setting goes through SetEncryptionHandler, which refuses changes on an encrypted document.
	/// </summary>
	public TElOfficeCustomEncryptionHandler EncryptionHandler
	{
		get
		{
			TElOfficeCustomEncryptionHandler result = FEncryptionHandler;
			return result;
		}
		set
		{
			SetEncryptionHandler(value);
		}
	}
	
	/// <summary>
	/// Only decides whether Close frees the current handler; Close resets it to false.
	/// </summary>
	public bool OwnEncryptionHandler
	{
		get
		{
			bool result = FOwnEncryptionHandler;
			return result;
		}
		set
		{
			FOwnEncryptionHandler = value;
		}
	}
	
	public int SignatureHandlerCount
	{
		get
		{
			int result = GetSignatureHandlerCount();
			return result;
		}
	}
	
	/// <summary>
	/// Index is checked by GetSignatureHandler, which throws outside 0 to Count - 1.
	/// </summary>
	[System.Runtime.CompilerServices.IndexerName("SignatureHandlers")]
	public TElOfficeBinaryCustomSignatureHandler this[int Index]
	{
		get
		{
			TElOfficeBinaryCustomSignatureHandler result = GetSignatureHandler(Index);
			return result;
		}
	}
	
	public TElCompoundFileStorage Storage { get { return FStorage; } }
	
	/// <summary>
	/// Reads Count 4-byte values from the current position and adds Shift to each one greater than
	/// FilePass.FilePassOfs, writing it back in place. The stream advances 4 bytes per value, and a
	/// short read ends the loop early. Example: with FilePassOfs 1000 and Shift -58, 5000 becomes
	/// 4942 while 900 stays.
	/// </summary>
	internal static void AdjustOffsetsForDecrypt(ref DecryptFilePassState FilePass, Stream Stream, int Count, int Shift)
	{
		byte[] v = null;
		
		try
		{
			SBUtils.__Global.SetLength(ref v, 4);
			
			while (Count > 0)
			{
				Count--;
				
				if (Stream.Read(v, 0, 4) != 4)
					break;
				
				int i = SBOfficeBinaryCore.__Global.BufferToInt32(v, 0);
				if (i > FilePass.FilePassOfs)
				{
					i = i + Shift;
					Stream.Position = Stream.Position - 4;
					SBOfficeBinaryCore.__Global.Int32ToBuffer(ref v, 0, i);
					Stream.Write(v, 0, 4);
				}
			}
		}
		finally
		{
			SBUtils.__Global.ReleaseArray(ref v);
		}
	}
	
	/// <summary>
	/// Same in-place fix-up for encryption, where Shift is the positive size of the inserted
	/// FilePass record; a value equal to FilePassOfs is left unchanged.
	/// </summary>
	internal static void AdjustOffsetsForEncrypt(ref EncryptFilePassState FilePass, Stream Stream, int Count, int Shift)
	{
		byte[] v = null;
		
		try
		{
			SBUtils.__Global.SetLength(ref v, 4);
			
			while (Count > 0)
			{
				Count--;
				
				if (Stream.Read(v, 0, 4) != 4)
					break;
				
				int i = SBOfficeBinaryCore.__Global.BufferToInt32(v, 0);
				if (i > FilePass.FilePassOfs)
				{
					i = i + Shift;
					Stream.Position = Stream.Position - 4;
					SBOfficeBinaryCore.__Global.Int32ToBuffer(ref v, 0, i);
					Stream.Write(v, 0, 4);
				}
			}
		}
		finally
		{
			SBUtils.__Global.ReleaseArray(ref v);
		}
	}
	
	/// <summary>
	/// Encrypts the PowerPoint Document stream by rebuilding it as a single edit. From the current
	/// edit record it follows the chain of edits through OffsetLastEdit, and for each persist id
	/// not yet seen it encrypts the whole referenced record into Dest with the cipher reset to that
	/// id. Newer edits come first, so each id keeps its latest version. Then it appends an
	/// encryption header record under a fresh id, a new persist directory and a new edit record,
	/// and sets FPPTNewOffsetToCurrentEdit.
	/// </summary>
	internal void EncryptPowerPointStream(Stream Source, Stream Dest)
	{
		TElOfficeBinaryCustomEncryptionHandler Handler =
			(EncryptionHandler as TElOfficeBinaryCustomEncryptionHandler);
		
		TElOfficePowerPointRecordHeader Header = new TElOfficePowerPointRecordHeader();
		TElOfficePowerPointUserEditAtom eUserAtom = new TElOfficePowerPointUserEditAtom();
		TElOfficePowerPointUserEditAtom nUserAtom = new TElOfficePowerPointUserEditAtom();
		TElOfficePowerPointPersistDirectoryAtom ePersistAtom = new TElOfficePowerPointPersistDirectoryAtom();
		TElOfficePowerPointPersistDirectoryAtom nPersistAtom = new TElOfficePowerPointPersistDirectoryAtom();
		
		try
		{
			// FPPTOffsetToCurrentEdit comes from the Current User stream read in
			// LoadPowerPointEncryption, so Open must have loaded a presentation.
			Source.Position = FPPTOffsetToCurrentEdit;
			Header.LoadFromStream(Source);
			if (Header.RecordType != 4085)
				throw new EElOfficeDocumentError(733210, "Invalid UserEditAtom");
			eUserAtom.LoadFromStream(Source, Header.RecordLength);
			
			Source.Position = eUserAtom.OffsetPersistDirectory;
			
			uint VOffsetLastEdit, VPersistId, VMaxPersistId;
			
			VOffsetLastEdit = eUserAtom.OffsetLastEdit;
			
			VMaxPersistId = 0;
			
			while (true)
			{
				// Each edit's directory offset must lead to a 6002 record; anything else throws.
				Header.LoadFromStream(Source);
				if (Header.RecordType != 6002)
					throw new EElOfficeDocumentError(733211, "Invalid PersistDirectoryAtom");
				ePersistAtom.LoadFromStream(Source, Header.RecordLength);
				
				int i, j;
				
				for (i = 0; i <= ePersistAtom.Count - 1; i++)
				{
					int o = (ePersistAtom[i].PersistOffsets != null) ? ePersistAtom[i].PersistOffsets.Length : 0;
					for (j = 0; j <= o - 1; j++)
					{
						// Objects must lie before the current edit record; a larger offset is
						// rejected as a malformed directory.
						if (ePersistAtom[i].PersistOffsets[j] > FPPTOffsetToCurrentEdit)
							throw new EElOfficeDocumentError(733211, "Invalid PersistDirectoryAtom");
						
						// Each directory entry covers consecutive ids starting at PersistId.
						// Example: PersistId 5 with three offsets stands for ids 5, 6 and 7.
						VPersistId = ePersistAtom[i].PersistId + (uint)j;
						
						// nPersistAtom collects the ids already written; the code treats
						// uint.MaxValue from GetOffsetById as absent, so older versions of an id
						// are skipped.
						if (nPersistAtom.GetOffsetById(VPersistId) == uint.MaxValue)
						{
							Handler.ResetBlock(FDocumentType, VPersistId, false);
							Source.Position = ePersistAtom[i].PersistOffsets[j];
							// The header is read only to learn RecordLength, then Source is
							// rewound so the 8-byte header is encrypted together with the body.
							Header.LoadFromStream(Source);
							Source.Position = ePersistAtom[i].PersistOffsets[j];
							nPersistAtom.AddPersistId(VPersistId, (uint)Dest.Position);
							Handler.EncryptBlock(Source, Dest, (int)(8 + Header.RecordLength), false);
							
							if (VPersistId > VMaxPersistId)
								VMaxPersistId = VPersistId;
						}
					}
				}
				
				// An OffsetLastEdit of 0 marks the oldest edit and ends the chain walk.
				if (VOffsetLastEdit == 0)
					break;
				else
				{
					Source.Position = VOffsetLastEdit;
					Header.LoadFromStream(Source);
					if (Header.RecordType != 4085)
						throw new EElOfficeDocumentError(733210, "Invalid UserEditAtom");
					nUserAtom.LoadFromStream(Source, Header.RecordLength);
					Source.Position = nUserAtom.OffsetPersistDirectory;
					VOffsetLastEdit = nUserAtom.OffsetLastEdit;
				}
			}
			
			// The encryption header gets the id after the largest one seen. Example: ids up to 7
			// give id 8, which is stored in EncryptSessionPersistIdRef so readers can find the
			// record.
			VMaxPersistId = VMaxPersistId + 1;
			
			eUserAtom.EncryptSessionPersistIdRef = VMaxPersistId;
			nPersistAtom.AddPersistId(VMaxPersistId, (uint)Dest.Position);
			
			// The header record is written with length 0 and patched once EncryptionInfo and the
			// handler data are in place; the persist directory below uses the same write, measure
			// and rewrite steps.
			long VStreamPosition = Dest.Position;
			
			Header.RecordVersion = 0;
			Header.RecordInstance = 0;
			// 0x2F14 equals 12052, the type LoadPowerPointEncryption expects at the session id's
			// offset; this record is written without going through the handler.
			Header.RecordType = 0x2F14;
			Header.RecordLength = 0;
			Header.SaveToStream(Dest);
			
			TElOfficeEncryptionInfo EncInfo = new TElOfficeEncryptionInfo();
			try
			{
				EncInfo.EncryptionVersionInfo = Handler.GetEncryptionVersionInfo();
				EncInfo.SaveToStream(Dest);
				Handler.SaveToStream(Dest, FDocumentType);
			}
			finally
			{
				FreeAndNil(ref EncInfo);
			}
			
			Header.RecordLength = (uint)(Dest.Position - VStreamPosition - 8);
			Dest.Position = VStreamPosition;
			Header.SaveToStream(Dest);
			// Dest ends up after the patched record; lengths here always exclude the 8-byte
			// header.
			Dest.Position = VStreamPosition + Header.RecordLength + 8;
			
			VStreamPosition = Dest.Position;
			
			Header.RecordVersion = 0;
			Header.RecordInstance = 0;
			Header.RecordType = 6002;
			Header.RecordLength = 0;
			Header.SaveToStream(Dest);
			
			nPersistAtom.SaveToStream(Dest);
			
			Header.RecordLength = (uint)(Dest.Position - VStreamPosition - 8);
			Dest.Position = VStreamPosition;
			Header.SaveToStream(Dest);
			Dest.Position = VStreamPosition + Header.RecordLength + 8;
			
			// Offset of the new edit record, later stored in Current User; this edit points to the
			// new directory with OffsetLastEdit 0, so the chain now has a single link.
			FPPTNewOffsetToCurrentEdit = (uint)Dest.Position;
			
			// The edit record declares a 32-byte length and SaveToStream gets true;
			// DecryptPowerPointStream writes 28 and false for the same record.
			Header.RecordType = 4085;
			Header.RecordLength = 32;
			Header.SaveToStream(Dest);
			eUserAtom.OffsetPersistDirectory = (uint)VStreamPosition;
			eUserAtom.OffsetLastEdit = 0;
			eUserAtom.SaveToStream(Dest, true);
		}
		finally
		{
			FreeAndNil(ref nPersistAtom);
			FreeAndNil(ref ePersistAtom);
			FreeAndNil(ref nUserAtom);
			FreeAndNil(ref eUserAtom);
			FreeAndNil(ref Header);
		}
	}
	
	/// <summary>
	/// Decrypts a PowerPoint Document stream stored as a single edit, the form
	/// EncryptPowerPointStream produces. Every persisted object except the encryption header record
	/// is decrypted with the cipher reset to its id and laid out in Dest in directory order; then a
	/// new persist directory and edit record are appended and FPPTNewOffsetToCurrentEdit is set for
	/// WriteCurrentUserStream.
	/// </summary>
	internal void DecryptPowerPointStream(Stream Source, Stream Dest)
	{
		TElOfficeBinaryCustomEncryptionHandler Handler =
			(EncryptionHandler as TElOfficeBinaryCustomEncryptionHandler);
		
		TElOfficePowerPointRecordHeader Header = new TElOfficePowerPointRecordHeader();
		TElOfficePowerPointUserEditAtom UserAtom = new TElOfficePowerPointUserEditAtom();
		TElOfficePowerPointPersistDirectoryAtom eIndexAtom = new TElOfficePowerPointPersistDirectoryAtom();
		TElOfficePowerPointPersistDirectoryAtom nIndexAtom = new TElOfficePowerPointPersistDirectoryAtom();
		
		try
		{
			Source.Position = FPPTOffsetToCurrentEdit;
			Header.LoadFromStream(Source);
			if ((Header.RecordType != 4085) || (Header.RecordLength < 32))
				throw new EElOfficeDocumentError(733210, "Invalid UserEditAtom");
			UserAtom.LoadFromStream(Source, Header.RecordLength);
			// A non-zero OffsetLastEdit means more than one edit, which this pass rejects.
			if (UserAtom.OffsetLastEdit > 0)
				throw new EElOfficeDocumentError(733210, "Invalid UserEditAtom");
			Source.Position = UserAtom.OffsetPersistDirectory;
			
			Header.LoadFromStream(Source);
			if (Header.RecordType != 6002)
				throw new EElOfficeDocumentError(733211, "Invalid PersistDirectoryAtom");
			eIndexAtom.LoadFromStream(Source, Header.RecordLength);
			
			uint VPersistId;
			long VStreamPosition;
			int i, j;
			
			for (i = 0; i <= eIndexAtom.Count - 1; i++)
			{
				int o = (eIndexAtom[i].PersistOffsets != null ? eIndexAtom[i].PersistOffsets.Length : 0);
				for (j = 0; j <= o - 1; j++)
				{
					VPersistId = eIndexAtom[i].PersistId + (uint)j;
					
					// The encryption header record is left out of the decrypted stream.
					if (UserAtom.EncryptSessionPersistIdRef == VPersistId)
						continue;
					
					Handler.ResetBlock(FDocumentType, VPersistId, false);
					Source.Position = eIndexAtom[i].PersistOffsets[j];
					VStreamPosition = Dest.Position;
					// The header is decrypted on its own and read back from Dest, since its
					// RecordLength is known only in plaintext; the body then follows with the same
					// handler state.
					Handler.DecryptBlock(Source, Dest, 8, false);
					Dest.Position = VStreamPosition;
					Header.LoadFromStream(Dest);
					Handler.DecryptBlock(Source, Dest, Header.RecordLength, false);
					nIndexAtom.AddPersistId(VPersistId, (uint)VStreamPosition);
				}
			}
			
			VStreamPosition = Dest.Position;
			Header.RecordVersion = 0;
			Header.RecordInstance = 0;
			// 0x1772 and 0xff5 equal 6002 and 4085, the persist directory and edit record types
			// checked on load.
			Header.RecordType = 0x1772;
			Header.RecordLength = 0;
			Header.SaveToStream(Dest);
			
			nIndexAtom.SaveToStream(Dest);
			
			Header.RecordLength = (uint)(Dest.Position - VStreamPosition - 8);
			Dest.Position = VStreamPosition;
			Header.SaveToStream(Dest);
			Dest.Position = VStreamPosition + Header.RecordLength + 8;
			
			FPPTNewOffsetToCurrentEdit = (uint)Dest.Position;
			Header.RecordType = 0xff5;
			Header.RecordLength = 28;
			Header.SaveToStream(Dest);
			UserAtom.OffsetPersistDirectory = (uint)VStreamPosition;
			UserAtom.SaveToStream(Dest, false);
		}
		finally
		{
			FreeAndNil(ref nIndexAtom);
			FreeAndNil(ref eIndexAtom);
			FreeAndNil(ref UserAtom);
			FreeAndNil(ref Header);
		}
	}
	
	/// <summary>
	/// Encrypts a Word table stream: writes EncryptionInfo and the handler's header at the start of
	/// Dest, stores that size in FEncryptionHeaderSize, then encrypts the source after it.
	/// EncryptWordDocumentFib reads FEncryptionHeaderSize to shift FIB offsets, so the table stream
	/// has to be processed before WordDocument for the value to be current.
	/// </summary>
	internal void EncryptWordStreamDefault(Stream Source, Stream Dest)
	{
		Source.Position = 0;
		TElOfficeBinaryCustomEncryptionHandler Handler =
			(EncryptionHandler as TElOfficeBinaryCustomEncryptionHandler);
		
		TElOfficeEncryptionInfo EncInfo = new TElOfficeEncryptionInfo();
		try
		{
			EncInfo.EncryptionVersionInfo = Handler.GetEncryptionVersionInfo();
			EncInfo.SaveToStream(Dest);
			Handler.SaveToStream(Dest, FDocumentType);
			FEncryptionHeaderSize = (int)Dest.Position;
		}
		finally
		{
			FreeAndNil(ref EncInfo);
		}
		
		Handler.ResetBlock(FDocumentType, 0, true);
		
		// The header length goes to the handler with the true flag, the same call
		// DecryptWordStreamDefault makes with the header size before decrypting the rest.
		Handler.EncryptBlock(Source, Dest, Dest.Position, true);
		Handler.EncryptBlock(Source, Dest, SBStreams.__Global.StreamBytesRemaining(Source), false);
	}
	
	internal void DecryptWordStreamDefault(Stream Source, Stream Dest)
	{
		// Skips the plain header whose size LoadWordEncryption recorded, so Dest receives only the
		// decrypted table data.
		Source.Position = FEncryptionHeaderSize;
		TElOfficeBinaryCustomEncryptionHandler Handler =
			(EncryptionHandler as TElOfficeBinaryCustomEncryptionHandler);
		
		Handler.ResetBlock(FDocumentType, 0, true);
		Handler.DecryptBlock(Source, Dest, Source.Position, true);
		Handler.DecryptBlock(Source, Dest, SBStreams.__Global.StreamBytesRemaining(Source), false);
	}
	
	/// <summary>
	/// Encrypts the WordDocument stream after rewriting its leading FIB: flag 0x100 marks
	/// encryption, 0x8000 is added for a major-version-0 handler, Key receives the header size, and
	/// the FIB's offsets into the table stream are shifted by that size because the table stream
	/// grew by the header. LoadWordEncryption reads these same flags.
	/// </summary>
	internal void EncryptWordDocumentFib(Stream Source, Stream Dest)
	{
		Source.Position = 0;
		
		TElOfficeBinaryCustomEncryptionHandler Handler =
			(EncryptionHandler as TElOfficeBinaryCustomEncryptionHandler);
		
		Handler.ResetBlock(FDocumentType, 0, true);
		
		Stream Stream2 = new MemoryStream();
		TElOfficeWordFIB Fib = new TElOfficeWordFIB();
		try
		{
			Fib.LoadFromStream(Source);
			
			Fib.FIBBase.Flags = (ushort)(Fib.FIBBase.Flags | 256);
			if (Handler.GetEncryptionVersionInfo().Major == 0)
				Fib.FIBBase.Flags = (ushort)(Fib.FIBBase.Flags | 32768);
			
			Fib.FIBBase.Key = (uint)FEncryptionHeaderSize;
			Fib.FIBRgFcLcb.ChangeOffsets(FEncryptionHeaderSize);
			Fib.SaveToStream(Stream2);
			
			Stream2.Position = 0;
			
			// The first 68 FIB bytes stay plain: the handler gets their length with the true flag,
			// the bytes are copied unchanged, and the rest of the rewritten FIB is encrypted.
			Handler.EncryptBlock(Stream2, Dest, 68, true);
			SBStreams.__Global.CopyStream(Stream2, Dest, 0, 68, false);
			Handler.EncryptBlock(Stream2, Dest, SBStreams.__Global.StreamSize(Stream2) - Stream2.Position, false);
		}
		finally
		{
			FreeAndNil(ref Fib);
			FreeAndNil(ref Stream2);
		}
		// The body after the FIB in Source is encrypted with the same handler state, continuing
		// where the FIB ended.
		Handler.EncryptBlock(Source, Dest, SBStreams.__Global.StreamBytesRemaining(Source), false);
	}
	
	/// <summary>
	/// Reverses EncryptWordDocumentFib: the stream is decrypted with its first 68 bytes copied
	/// plain, then the FIB in Dest is read back, its encryption flags cleared, Key zeroed and table
	/// offsets moved back by FEncryptionHeaderSize.
	/// </summary>
	internal void DecryptWordDocumentFib(Stream Source, Stream Dest)
	{
		TElOfficeWordFIB Fib;
		
		Source.Position = 0;
		
		TElOfficeBinaryCustomEncryptionHandler Handler =
			(EncryptionHandler as TElOfficeBinaryCustomEncryptionHandler);
		
		Handler.ResetBlock(FDocumentType, 0, true);
		Handler.DecryptBlock(Source, Dest, 68, true);
		SBStreams.__Global.CopyStream(Source, Dest, Source.Position, 68, false);
		Handler.DecryptBlock(Source, Dest, SBStreams.__Global.StreamBytesRemaining(Source), false);
		
		Dest.Position = 0;
		Fib = new TElOfficeWordFIB();
		try
		{
			Fib.LoadFromStream(Dest);
			// 32511 is 0x7EFF, which clears exactly bits 0x100 and 0x8000.
			Fib.FIBBase.Flags = (ushort)(Fib.FIBBase.Flags & 32511);
			Fib.FIBBase.Key = 0;
			Fib.FIBRgFcLcb.ChangeOffsets(-FEncryptionHeaderSize);
			Dest.Position = 0;
			Fib.SaveToStream(Dest);
		}
		finally
		{
			FreeAndNil(ref Fib);
		}
	}
	
	/// <summary>
	/// Encrypts or decrypts a whole stream as one run from block 0, for streams that need no
	/// knowledge of their structure.
	/// </summary>
	internal void ProcessRawStream(Stream Source, Stream Dest, bool Encrypt)
	{
		Source.Position = 0;
		TElOfficeBinaryCustomEncryptionHandler Handler =
			(EncryptionHandler as TElOfficeBinaryCustomEncryptionHandler);
		
		Handler.ResetBlock(FDocumentType, 0, true);
		if (Encrypt)
			Handler.EncryptBlock(Source, Dest, SBStreams.__Global.StreamBytesRemaining(Source), false);
		else
			Handler.DecryptBlock(Source, Dest, SBStreams.__Global.StreamBytesRemaining(Source), false);
	}
	
	/// <summary>
	/// Encrypts or decrypts the Pictures stream record by record, restarting the cipher at block 0
	/// for every piece: the 8-byte header, each fixed-size field and the remaining data are
	/// separate runs. Sizes are read from plaintext, which is Source when encrypting and Dest when
	/// decrypting. Types other than 0xF007 and 0xF018 to 0xF117 are rejected, and in-range types
	/// outside 0xF01A to 0xF020 other than 0xF007 are reported as unsupported.
	/// </summary>
	internal void ProcessPictureStream(Stream Source, Stream Dest, bool Encrypt)
	{
		// Field lengths of a 0xF007 record, 36 bytes in total, each processed as its own run.
		int[] OfficeArtBlipEntityLength = { 1, 1, 16, 2, 4, 4, 4, 1, 1, 1, 1 };
		TElOfficeBinaryCustomEncryptionHandler Handler =
			(EncryptionHandler as TElOfficeBinaryCustomEncryptionHandler);
		Source.Position = 0;
		TElOfficePowerPointRecordHeader Header = new TElOfficePowerPointRecordHeader();
		byte[] CompressionFlag = null;

		try
		{
			// The loop stops when fewer than 8 bytes remain; such a tail is not written to Dest.
			while (Source.Position + 8 <= SBStreams.__Global.StreamSize(Source))
			{
				Handler.ResetBlock(FDocumentType, 0, false);

				long VPosition;

				// When decrypting, the header is decrypted into Dest and read back from there,
				// since only plaintext gives its type and length.
				if (Encrypt)
				{
					VPosition = Source.Position;
					Header.LoadFromStream(Source);
					Source.Position = VPosition;
					Handler.EncryptBlock(Source, Dest, 8, false);
				}
				else
				{
					VPosition = Dest.Position;
					Handler.DecryptBlock(Source, Dest, 8, false);
					Dest.Position = VPosition;
					Header.LoadFromStream(Dest);
				}

				if (((Header.RecordType != 0xF007) && (Header.RecordType < 0xF018 || Header.RecordType > 0xF117)))
					throw new EElOfficeDocumentError(733217, "Invalid OfficeArtBStoreContainerFileBlock");

				// Rejects a record whose declared length runs past the end of Source.
				if (Source.Position + Header.RecordLength > SBStreams.__Global.StreamSize(Source))
					throw new EElOfficeDocumentError(733217, "Invalid OfficeArtBStoreContainerFileBlock");

				long VStreamSize = Header.RecordLength;
				if ((Header.RecordType >= 0xF01A) && (Header.RecordType <= 0xF020))
				{
					if (VStreamSize < 16)
						throw new EElOfficeDocumentError(733217, "Invalid OfficeArtBStoreContainerFileBlock");

					Handler.ResetBlock(FDocumentType, 0, false);
					if (Encrypt)
						Handler.EncryptBlock(Source, Dest, 16, false);
					else
						Handler.DecryptBlock(Source, Dest, 16, false);
					VStreamSize -= 16;
					
					// For the listed type and instance pairs a single 16-byte field follows the
					// header; all other records in this range carry a second 16-byte field.
					if (!((Header.RecordType == 0xF01A && Header.RecordInstance == 0x3D5)
						 || (Header.RecordType == 0xF01B && Header.RecordInstance == 0x217)
						 || (Header.RecordType == 0xF01C && Header.RecordInstance == 0x543)
						 || (Header.RecordType == 0xF01D && (Header.RecordInstance == 0x46B || Header.RecordInstance == 0x6E3))
						 || (Header.RecordType == 0xF01E && Header.RecordInstance == 0x6E1)
						 || (Header.RecordType == 0xF01F && Header.RecordInstance == 0x7A9)
						 || (Header.RecordType == 0xF020 && Header.RecordInstance == 0x6E5)))
					{
						if (VStreamSize < 16)
							throw new EElOfficeDocumentError(733217, "Invalid OfficeArtBStoreContainerFileBlock");
						Handler.ResetBlock(FDocumentType, 0, false);
						if (Encrypt)
							Handler.EncryptBlock(Source, Dest, 16, false);
						else
							Handler.DecryptBlock(Source, Dest, 16, false);
						VStreamSize -= 16;
					}

					// 0xF01A to 0xF01C then have a 34-byte field and the rest a 1-byte field;
					// whatever remains is one final run.
					if ((Header.RecordType >= 0xF01A) && (Header.RecordType <= 0xF01C))
					{
						if (VStreamSize < 34)
							throw new EElOfficeDocumentError(733217, "Invalid OfficeArtBStoreContainerFileBlock");
						Handler.ResetBlock(FDocumentType, 0, false);
						if (Encrypt)
							Handler.EncryptBlock(Source, Dest, 34, false);
						else
							Handler.DecryptBlock(Source, Dest, 34, false);
						VStreamSize -= 34;
					}
					else
					{
						if (VStreamSize < 1)
							throw new EElOfficeDocumentError(733217, "Invalid OfficeArtBStoreContainerFileBlock");
						Handler.ResetBlock(FDocumentType, 0, false);
						if (Encrypt)
							Handler.EncryptBlock(Source, Dest, 1, false);
						else
							Handler.DecryptBlock(Source, Dest, 1, false);
						VStreamSize -= 1;
					}

					Handler.ResetBlock(FDocumentType, 0, false);
					if (Encrypt)
						Handler.EncryptBlock(Source, Dest, VStreamSize, false);
					else
						Handler.DecryptBlock(Source, Dest, VStreamSize, false);
				}
				else
				{
					if (Header.RecordType == 0xF007)
					{
						if (OfficeArtBlipEntityLength != null)
							for (int i = 0; i < OfficeArtBlipEntityLength.Length; i++)
							{
								if (VStreamSize < OfficeArtBlipEntityLength[i])
									throw new EElOfficeDocumentError(733217, "Invalid OfficeArtBStoreContainerFileBlock");

								Handler.ResetBlock(FDocumentType, 0, false);
								if (Encrypt)
									Handler.EncryptBlock(Source, Dest, OfficeArtBlipEntityLength[i], false);
								else
									Handler.DecryptBlock(Source, Dest, OfficeArtBlipEntityLength[i], false);
								VStreamSize -= OfficeArtBlipEntityLength[i];
							}
						
						// After the 36 fixed bytes, position minus 3 is body offset 33, the ninth
						// field, and its value is the length of the next run. It is read from the
						// plaintext side and the position restored.
						SBUtils.__Global.SetLength(ref CompressionFlag, 1);
						if (Encrypt)
						{
							VPosition = Source.Position;
							Source.Position = Source.Position - 3;
							Source.Read(CompressionFlag, 0, 1);
							Source.Position = VPosition;
						}
						else
						{
							VPosition = Dest.Position;
							Dest.Position = Dest.Position - 3;
							Dest.Read(CompressionFlag, 0, 1);
							Dest.Position = VPosition;
						}
						// Example: a value of 20 makes the next 20 bytes one run and leaves
						// VStreamSize - 20 for the last run; 0 skips the extra run.
						if (CompressionFlag[0] > 0)
						{
							if (VStreamSize < CompressionFlag[0])
								throw new EElOfficeDocumentError(733217, "Invalid OfficeArtBStoreContainerFileBlock");

							Handler.ResetBlock(FDocumentType, 0, false);
							if (Encrypt)
								Handler.EncryptBlock(Source, Dest, CompressionFlag[0], false);
							else
								Handler.DecryptBlock(Source, Dest, CompressionFlag[0], false);
							VStreamSize -= CompressionFlag[0];
						}
						Handler.ResetBlock(FDocumentType, 0, false);
						if (Encrypt)
							Handler.EncryptBlock(Source, Dest, VStreamSize, false);
						else
							Handler.DecryptBlock(Source, Dest, VStreamSize, false);
					}
					else
						throw new EElOfficeDocumentError(733218, "Unsupported OfficeArtBStoreContainerFileBlock");
				}
			}
		}
		finally
		{
			FreeAndNil(ref Header);
			SBUtils.__Global.ReleaseArray(ref CompressionFlag);
		}
	}

	/// <summary>
	/// Handles spreadsheet streams other than Workbook with the same record rules as the workbook
	/// routines, but no FilePass is added or removed and no offsets change, so 0x2F is just one of
	/// the types with a plain body. A first record that isn't BOF ends parsing, and the whole
	/// stream is then processed as one run.
	/// </summary>
	internal void ProcessWorkbookRecords(Stream Source, Stream Dest, bool Encrypt)
	{
		Source.Position = 0;
		TElOfficeBinaryCustomEncryptionHandler Handler =
			(EncryptionHandler as TElOfficeBinaryCustomEncryptionHandler);
		
		Handler.ResetBlock(FDocumentType, 0, true);
		
		TElOfficeWorkbookRecordInfo Info = new TElOfficeWorkbookRecordInfo();
		try
		{
			bool VFirstBOF = true;
			while (Source.Position + 4 <= SBStreams.__Global.StreamSize(Source))
			{
				Info.LoadFromStream(Source);
				
				if (VFirstBOF)
				{
					if (Info.RecordType != 0x809)
					{
						Source.Position = Source.Position - 4;
						break;
					}
					else
						VFirstBOF = false;
				}
				
				Info.SaveToStream(Dest);
				if ((Info.RecordType == 0x809) || (Info.RecordType == 0x2F) || (Info.RecordType == 0x194) ||
					(Info.RecordType == 0x195) || (Info.RecordType == 0xE1) || (Info.RecordType == 0x138) ||
					(Info.RecordType == 0x196))
				{
					if (Encrypt)
						Handler.EncryptBlock(Source, Dest, 4 + Info.RecordSize, true);
					else
						Handler.DecryptBlock(Source, Dest, 4 + Info.RecordSize, true);
					SBStreams.__Global.CopyStream(Source, Dest, Source.Position, Info.RecordSize, false);
				}
				else
				{
					if (Info.RecordType == 0x85)
					{
						SBStreams.__Global.CopyStream(Source, Dest, Source.Position, 4, false);
						if (Encrypt)
						{
							Handler.EncryptBlock(Source, Dest, 8, true);
							Handler.EncryptBlock(Source, Dest, Info.RecordSize - 4, false);
						}
						else
						{
							Handler.DecryptBlock(Source, Dest, 8, true);
							Handler.DecryptBlock(Source, Dest, Info.RecordSize - 4, false);
						}
					}
					else
					{
						// After 0x0A the next record must be BOF or parsing stops, leaving the
						// rest to the call after the loop.
						if (Info.RecordType == 0x0A)
							VFirstBOF = true;
						
						if (Encrypt)
						{
							Handler.EncryptBlock(Source, Dest, 4, true);
							Handler.EncryptBlock(Source, Dest, Info.RecordSize, false);
						}
						else
						{
							Handler.DecryptBlock(Source, Dest, 4, true);
							Handler.DecryptBlock(Source, Dest, Info.RecordSize, false);
						}
					}
				}
			}
			
			if (Encrypt)
				Handler.EncryptBlock(Source, Dest, SBStreams.__Global.StreamBytesRemaining(Source), false);
			else
				Handler.DecryptBlock(Source, Dest, SBStreams.__Global.StreamBytesRemaining(Source), false);
		}
		finally
		{
			FreeAndNil(ref Info);
		}
	}
	
	/// <summary>
	/// Patches 8 bytes at offset 12 of the Current User stream: a 32-bit value that
	/// LoadPowerPointEncryption reads as marking encryption when it equals 0xF3D1C4DF, then the new
	/// current-edit offset. The stream must hold at least 20 bytes.
	/// </summary>
	internal void WriteCurrentUserStream(Stream Stream, bool Encrypt)
	{
		byte[] SBData = null;
		
		if (SBStreams.__Global.StreamSize(Stream) < 20)
			throw new EElOfficeDocumentError(733229, "Invalid Current User stream size");
		
		try
		{
			SBUtils.__Global.SetLength(ref SBData, 8);
			if (Encrypt)
				SBZipUtils.__Global.UINT32ToBuffer(ref SBData, 0, 0xF3D1C4DF);
			else
				SBZipUtils.__Global.UINT32ToBuffer(ref SBData, 0, 0xE391C05F);
			// FPPTNewOffsetToCurrentEdit must already be set by the PowerPoint Document pass.
			SBZipUtils.__Global.UINT32ToBuffer(ref SBData, 4, FPPTNewOffsetToCurrentEdit);
			
			Stream.Position = 12;
			Stream.Write(SBData, 0, SBData != null ? SBData.Length : 0);
		}
		finally
		{
			SBUtils.__Global.ReleaseArray(ref SBData);
		}
	}
	
	/// <summary>
	/// Reads the Current User stream to get the current edit offset and the encryption marker. If
	/// encrypted, it follows the edit record and persist directory to the record named by
	/// EncryptSessionPersistIdRef and builds an owned handler from its EncryptionInfo. A missing
	/// stream or a mismatching record ends the search, which can leave FEncrypted set without a
	/// handler.
	/// </summary>
	internal void LoadPowerPointEncryption()
	{
		TElCompoundFileStreamEntry entry;
		TElCompoundFileVirtualStream strm;
		TElOfficePowerPointRecordHeader Header;
		TElOfficePowerPointUserEditAtom eUserAtom;
		TElOfficePowerPointPersistDirectoryAtom ePersist;
		TElOfficeBinaryCustomEncryptionHandler Handler;
		TElOfficeEncryptionInfo Info;
		byte[] VBuffer = null;
		uint VOffset;
		
		entry = FStorage.RootEntry.GetStream("Current User");
		if (entry == null)
			return;
		
		try
		{
			strm = entry.Stream;
			try
			{
				// A Current User stream under 20 bytes can't hold the marker and offset at bytes
				// 12 to 19, so the document is treated as unencrypted.
				if (strm.Size < 20)
					return;
				
				SBUtils.__Global.SetLength(ref VBuffer, 8);
				
				strm.Position = 12;
				strm.Read(VBuffer, 0, VBuffer != null ? VBuffer.Length : 0);
				
				FPPTOffsetToCurrentEdit = SBZipUtils.__Global.BufferToUINT32(VBuffer, 4);
				if (SBZipUtils.__Global.BufferToUINT32(VBuffer, 0) == 0xF3D1C4DF)
					FEncrypted = true;
			}
			finally
			{
				FreeAndNil(ref strm);
			}
			
			if (!(FEncrypted))
				return;
			
			entry = FStorage.RootEntry.GetStream("PowerPoint Document");
			if (entry == null)
				return;
			
			strm = entry.Stream;
			Header = new TElOfficePowerPointRecordHeader();
			eUserAtom = new TElOfficePowerPointUserEditAtom();
			ePersist = new TElOfficePowerPointPersistDirectoryAtom();
			try
			{
				strm.Position = FPPTOffsetToCurrentEdit;
				Header.LoadFromStream((Stream)strm);
				if ((Header.RecordType == 4085) && (Header.RecordLength >= 32))
				{
					eUserAtom.LoadFromStream((Stream)strm, Header.RecordLength);
					
					strm.Position = eUserAtom.OffsetPersistDirectory;
					Header.LoadFromStream((Stream)strm);
					if (Header.RecordType == 6002)
					{
						ePersist.LoadFromStream((Stream)strm, Header.RecordLength);
						
						VOffset = ePersist.GetOffsetById(eUserAtom.EncryptSessionPersistIdRef);
						
						// The encryption header record must lie between the previous edit and the
						// directory; with OffsetLastEdit 0 that is any offset below the directory.
						if ((VOffset >= eUserAtom.OffsetLastEdit) && (VOffset < eUserAtom.OffsetPersistDirectory))
						{
							strm.Position = VOffset;
							Header.LoadFromStream((Stream)strm);
							// 12052 equals 0x2F14, the type EncryptPowerPointStream writes for
							// this record; EncryptionInfo follows its 8-byte header.
							if (Header.RecordType == 12052)
							{
								Info = new TElOfficeEncryptionInfo();
								try
								{
									Info.LoadFromStream((Stream)strm);
									
									Handler = __Global.GetBinaryEncryptionHandler(Info.EncryptionVersionInfo);
									FEncryptionHandler = Handler;
									if (FEncryptionHandler != null)
									{
										FOwnEncryptionHandler = true;
										// The handler reads its own data directly after
										// EncryptionInfo.
										Handler.LoadFromStream(strm, FDocumentType);
									}
								}
								finally
								{
									FreeAndNil(ref Info);
								}
							}
						}
					}
				}
			}
			finally
			{
				FreeAndNil(ref ePersist);
				FreeAndNil(ref eUserAtom);
				FreeAndNil(ref Header);
				strm.Close();
			}
		}
		finally
		{
			SBUtils.__Global.ReleaseArray(ref VBuffer);
		}
	}
	
	/// <summary>
	/// Reads the FIB at the start of WordDocument. Flag 0x100 marks encryption; with 0x8000 also
	/// set, a version 0.0 handler is created and no header is read. Otherwise EncryptionInfo and
	/// the handler data are read from the start of the table stream chosen by flag 0x200, and their
	/// combined size becomes FEncryptionHeaderSize.
	/// </summary>
	internal void LoadWordEncryption()
	{
		TElCompoundFileStreamEntry entry1;
		TElCompoundFileVirtualStream strm1, strm2;
		TElOfficeWordFIBBase FIBBase;
		TElOfficeBinaryCustomEncryptionHandler Handler;
		string tableStreamName = null;
		TElOfficeEncryptionInfo Info;
		TSBOfficeVersion VVersion = new TSBOfficeVersion();
		
		entry1 = FStorage.RootEntry.GetStream("WordDocument");
		if (entry1 == null)
			return;
		
		strm1 = entry1.Stream;
		FIBBase = new TElOfficeWordFIBBase();
		try
		{
			strm1.Position = 0;
			FIBBase.LoadFromStream((Stream)strm1);
			
			// A wrong identifier means the stream isn't read as a Word FIB, so the type drops to
			// Unknown and no encryption is loaded.
			if (FIBBase.Ident != 0xA5EC)
			{
				FDocumentType = TSBOfficeBinaryDocumentType.Unknown;
				return;
			}
			
			if ((FIBBase.Flags & 0x100) > 0)
			{
				FEncrypted = true;
				
				if ((FIBBase.Flags & 0x8000) > 0)
				{
					VVersion.Major = 0;
					VVersion.Minor = 0;
					FEncryptionHandler = __Global.GetBinaryEncryptionHandler(VVersion);
					
					if (FEncryptionHandler != null)
						FOwnEncryptionHandler = true;
				}
				else
				{
					// A zero Key leaves FEncrypted set but creates no handler.
					if (FIBBase.Key == 0)
						return;
					
					if ((FIBBase.Flags & 0x200) > 0)
						tableStreamName = "1Table";
					else
						tableStreamName = "0Table";
					
					entry1 = FStorage.RootEntry.GetStream(tableStreamName);
					if (entry1 == null)
						return;
					
					strm2 = entry1.Stream;
					Info = new TElOfficeEncryptionInfo();
					try
					{
						strm2.Position = 0;
						Info.LoadFromStream((Stream)strm2);
						
						Handler = __Global.GetBinaryEncryptionHandler(Info.EncryptionVersionInfo);
						FEncryptionHandler = Handler;
						if (FEncryptionHandler != null)
						{
							FOwnEncryptionHandler = true;
							Handler.LoadFromStream(strm2, FDocumentType);
							FEncryptionHeaderSize = (int)strm2.Position;
						}
					}
					finally
					{
						FreeAndNil(ref Info);
						strm2.Close();
					}
				}
			}
		}
		finally
		{
			FreeAndNil(ref FIBBase);
			strm1.Close();
			SBUtils.__Global.ReleaseString(ref tableStreamName);
		}
	}
	
	/// <summary>
	/// Scans the first substream of Workbook for a 0x2F (FilePass) record, from the record after
	/// BOF up to and including the first 0x0A record. FilePass type 1 is followed by EncryptionInfo
	/// that selects the handler; type 0 uses a version 0.0 handler; either handler then reads its
	/// own data. Any other type sets FEncrypted without a handler.
	/// </summary>
	internal void LoadWorkbookEncryption()
	{
		TSBOfficeVersion Version = new TSBOfficeVersion();
		
		TElCompoundFileStreamEntry entry = FStorage.RootEntry.GetStream("Workbook");
		if (entry == null)
			return;
		
		TElCompoundFileVirtualStream strm = entry.Stream;
		
		TElOfficeWorkbookRecordInfo Info = new TElOfficeWorkbookRecordInfo();
		
		try
		{
			strm.Position = 0;
			Info.LoadFromStream((Stream)strm);
			
			// A Workbook that doesn't start with BOF is treated as unencrypted.
			if (Info.RecordType == 0x809)
			{
				strm.Position = strm.Position + Info.RecordSize;
				// The RecordType test sees the record read in the previous pass, so a 0x0A record
				// is read and skipped before the loop stops.
				while ((strm.Position + 4 <= strm.Size) && (Info.RecordType != 0xA))
				{
					Info.LoadFromStream((Stream)strm);
					if (Info.RecordType == 0x2F)
					{
						FEncrypted = true;
						
						TElOfficeWorkbookFilePass FilePass = new TElOfficeWorkbookFilePass();
						
						TElOfficeEncryptionInfo EncInfo = new TElOfficeEncryptionInfo();
						
						try
						{
							FilePass.LoadFromStream((Stream)strm);
							
							TElOfficeBinaryCustomEncryptionHandler Handler;
							if (FilePass.EncryptionType == 1)
							{
								EncInfo.LoadFromStream((Stream)strm);
								Handler = __Global.GetBinaryEncryptionHandler(EncInfo.EncryptionVersionInfo);
								FEncryptionHandler = Handler;
								if (FEncryptionHandler != null)
								{
									FOwnEncryptionHandler = true;
									Handler.LoadFromStream(strm, FDocumentType);
								}
							}
							else
								if (FilePass.EncryptionType == 0)
								{
									Version.Major = 0;
									Version.Minor = 0;
									Handler = __Global.GetBinaryEncryptionHandler(Version);
									FEncryptionHandler = Handler;
									if (FEncryptionHandler != null)
									{
										FOwnEncryptionHandler = true;
										Handler.LoadFromStream(strm, FDocumentType);
									}
								}
						}
						finally
						{
							FreeAndNil(ref EncInfo);
							FreeAndNil(ref FilePass);
						}
						
						break;
					}
					strm.Position = strm.Position + Info.RecordSize;
				}
			}
		}
		finally
		{
			FreeAndNil(ref Info);
			strm.Close();
		}
	}
	
	/// <summary>
	/// Builds an owned OpenXML handler from the required EncryptionInfo stream; the handler reads
	/// its data after EncryptionInfo, and no matching handler leaves FEncryptionHandler null.
	/// </summary>
	internal void LoadOpenXmlEncryption()
	{
		TElCompoundFileStreamEntry entry;
		TElCompoundFileVirtualStream strm;
		TElOfficeEncryptionInfo Info;
		
		entry = FStorage.RootEntry.GetStream("EncryptionInfo");
		if (entry == null)
			throw new EElOfficeSecurityError(733228, "EncryptionInfo stream entry not found");
		
		strm = entry.Stream;
		Info = new TElOfficeEncryptionInfo();
		try
		{
			strm.Position = 0;
			Info.LoadFromStream((Stream)strm);
			
			TElOfficeOpenXMLCustomEncryptionHandler Handler =
				__Global.GetOpenXMLEncryptionHandler(Info.EncryptionVersionInfo);
			FEncryptionHandler = Handler;
			if (FEncryptionHandler != null)
			{
				FOwnEncryptionHandler = true;
				Handler.LoadFromStream(strm);
			}
		}
		finally
		{
			FreeAndNil(ref Info);
			strm.Close();
		}
	}
	
	/// <summary>
	/// Checks the DataSpaces storage for the layout of an encrypted OpenXML package: a parseable
	/// Version stream, a map with one entry binding StrongEncryptionDataSpace to EncryptedPackage,
	/// a definition naming StrongEncryptionTransform, and a transform header with the expected ID,
	/// name, type 1 and reader major version 1. A map of any other shape changes nothing and binary
	/// detection continues; a matching map with missing or wrong parts throws.
	/// </summary>
	internal void LoadDataSpaces()
	{
		TElCompoundFileStorageEntry EncryptionStorageEntry;
		TElCompoundFileStorageEntry SubStorageEntry;
		TElCompoundFileStreamEntry DataSpaceMapEntry;
		TElCompoundFileStreamEntry StrongeEcnryptionDataSpaceEntry;
		TElCompoundFileStreamEntry TransformInfoEntry;
		TElCompoundFileVirtualStream DataSpaceMapStream;
		TElCompoundFileVirtualStream StrongeEcnryptionDataSpaceStream;
		TElCompoundFileVirtualStream TransformInfoStream;
		TElOfficeDataSpaceVersionInfo DataSpaceVersion;
		TElOfficeTransformInfoHeader TransformHeader;
		TElOfficeEncryptionTransformInfo EncryptionTransform;
		
		EncryptionStorageEntry = FStorage.RootEntry.GetSubStorage("\u0006DataSpaces");
		if (EncryptionStorageEntry == null)
			return;
		
		DataSpaceMapEntry = EncryptionStorageEntry.GetStream("Version");
		if (DataSpaceMapEntry == null)
			throw new EElOfficeSecurityError(733219, "DataSpaces\\Version stream entry not found");
		
		DataSpaceMapStream = DataSpaceMapEntry.Stream;
		DataSpaceVersion = new TElOfficeDataSpaceVersionInfo();
		try
		{
			DataSpaceMapStream.Position = 0;
			// The version info is only parsed, which fails on a malformed stream, and then
			// discarded.
			DataSpaceVersion.LoadFromStream((Stream)DataSpaceMapStream);
		}
		finally
		{
			FreeAndNil(ref DataSpaceVersion);
			DataSpaceMapStream.Close();
		}
		
		DataSpaceMapEntry = EncryptionStorageEntry.GetStream("DataSpaceMap");
		if (DataSpaceMapEntry == null)
			throw new EElOfficeSecurityError(733220, "DataSpaceMap stream entry not found");
		DataSpaceMapStream = DataSpaceMapEntry.Stream;
		try
		{
			DataSpaceMapStream.Position = 0;
			FDataSpaceMap.LoadFromStream((Stream)DataSpaceMapStream);
		}
		finally
		{
			DataSpaceMapStream.Close();
		}
		
		if ((FDataSpaceMap.Count == 1) && (FDataSpaceMap[0].DataSpaceName == "StrongEncryptionDataSpace") &&
			(FDataSpaceMap[0].Count == 1) && (FDataSpaceMap[0][0].ReferenceComponentType == 0) &&
			(FDataSpaceMap[0][0].ReferenceComponent == "EncryptedPackage"))
		{
			FDocumentFormat = TSBOfficeDocumentFormat.OpenXML;
			FEncrypted = true;
			
			SubStorageEntry = EncryptionStorageEntry.GetSubStorage("DataSpaceInfo");
			if (SubStorageEntry == null)
				throw new EElOfficeSecurityError(733221, "DataSpaceInfo storage entry not found");
			
			StrongeEcnryptionDataSpaceEntry = SubStorageEntry.GetStream("StrongEncryptionDataSpace");
			if (StrongeEcnryptionDataSpaceEntry == null)
				throw new EElOfficeSecurityError(733223, "StrongEncryptionDataSpace stream entry not found");
			
			StrongeEcnryptionDataSpaceStream = StrongeEcnryptionDataSpaceEntry.Stream;
			
			try
			{
				StrongeEcnryptionDataSpaceStream.Position = 0;
				FDataSpaceDefinition.LoadFromStream((Stream)StrongeEcnryptionDataSpaceStream);
				
				if ((FDataSpaceDefinition.Count != 1) || (FDataSpaceDefinition[0] != "StrongEncryptionTransform"))
					throw new EElOfficeSecurityError(733226, "Invalid DataSpaceDefinition TransformReference entry");
			}
			finally
			{
				StrongeEcnryptionDataSpaceStream.Close();
			}
			
			SubStorageEntry = EncryptionStorageEntry.GetSubStorage("TransformInfo");
			
			if (SubStorageEntry == null)
				throw new EElOfficeSecurityError(733222, "DataSpaces\\TransformInfo storage entry not found");
			
			SubStorageEntry = SubStorageEntry.GetSubStorage("StrongEncryptionTransform");
			if (SubStorageEntry == null)
				throw new EElOfficeSecurityError(733224, "DataSpaces\\TransformInfo\\StrongEncryptionTransform storage entry not found");
			
			TransformInfoEntry = SubStorageEntry.GetStream("\x6Primary");
			if (TransformInfoEntry == null)
				throw new EElOfficeSecurityError(733225, "DataSpaces\\TransformInfo\\StrongEncryptionTransform\\Primary stream entry not found");
			
			TransformInfoStream = TransformInfoEntry.Stream;
			TransformHeader = new TElOfficeTransformInfoHeader();
			EncryptionTransform = new TElOfficeEncryptionTransformInfo();
			
			try
			{
				TransformInfoStream.Position = 0;
				TransformHeader.LoadFromStream((Stream)TransformInfoStream);
				if ((TransformHeader.TransformID != "{FF9A3F03-56EF-4613-BDD5-5A41C1D07246}") ||
					(TransformHeader.TransformName != "Microsoft.Container.EncryptionTransform") ||
					(TransformHeader.TransformType != 1) || (TransformHeader.ReaderVersion.Major != 1))
					throw new EElOfficeSecurityError(733227, "Invalid TransformInfoHeader");
				EncryptionTransform.LoadFromStream((Stream)TransformInfoStream);
			}
			finally
			{
				FreeAndNil(ref EncryptionTransform);
				FreeAndNil(ref TransformHeader);
				TransformInfoStream.Close();
			}
			
			LoadOpenXmlEncryption();
			
			// A WordDocument substorage marks the package as a Word document; otherwise the
			// detected type stays.
			if (FStorage.RootEntry.SubStorageExists("WordDocument"))
				FDocumentType = TSBOfficeBinaryDocumentType.Document;
		}
	}
	
	/// <summary>
	/// Chooses where encryption is described. A DataSpaces storage is checked first, and if it
	/// proves an OpenXML package nothing else is read. Without it, an Unknown-type file with both
	/// EncryptionInfo and EncryptedPackage streams is taken as an encrypted OpenXML package.
	/// Otherwise the binary loader for the detected type runs, and Unknown loads nothing.
	/// </summary>
	internal void LoadEncryptionInfo()
	{
		if (FStorage.RootEntry.SubStorageExists("\u0006DataSpaces"))
		{
			LoadDataSpaces();
			if (FDocumentFormat == TSBOfficeDocumentFormat.OpenXML)
				return;
		}
		else
			if (((FDocumentType == TSBOfficeBinaryDocumentType.Unknown) && FStorage.RootEntry.StreamExists("EncryptionInfo")) &&
				FStorage.RootEntry.StreamExists("EncryptedPackage"))
			{
				FDocumentFormat = TSBOfficeDocumentFormat.OpenXML;
				FEncrypted = true;
				LoadOpenXmlEncryption();
				return;
			}
		
		if (FDocumentType == TSBOfficeBinaryDocumentType.Document)
			LoadWordEncryption();
		else
			if (FDocumentType == TSBOfficeBinaryDocumentType.Spreadsheet)
				LoadWorkbookEncryption();
			else
				if (FDocumentType == TSBOfficeBinaryDocumentType.Presentation)
					LoadPowerPointEncryption();
	}
	
	/// <summary>
	/// Creates one owned handler per signature found: one per certificate info in the _signatures
	/// stream and one per stream in the _xmlsignatures storage. An unsupported handler stands in
	/// when no handler is registered for the type, and a load failure yields an invalid handler
	/// holding the message unless DefaultExceptionHandler asks to rethrow. A failure reading
	/// _signatures itself adds one invalid handler for the whole stream.
	/// </summary>
	internal void LoadSignatures()
	{
		TElCompoundFileStorageEntry entry1;
		TElCompoundFileStreamEntry entry2;
		TElCompoundFileCustomEntry entry3;
		TElOfficeBinaryCustomSignatureHandler Handler;
		TElOfficeCryptoAPIDigitalSignature Signature;
		TElCompoundFileVirtualStream strm;
		TElX509Certificate Cert;
		byte[] cert2 = null;
		
		try
		{
			entry2 = FStorage.RootEntry.GetStream("_signatures");
			if (entry2 != null)
			{
				try
				{
					Signature = new TElOfficeCryptoAPIDigitalSignature();
					strm = entry2.Stream;
					
					try
					{
						strm.Position = 0;
						Signature.LoadFromStream((Stream)strm);
						
						// Intermediate certificates that fail to parse are skipped under the same
						// DefaultExceptionHandler rule.
						for (int i = 0; i <= Signature.IntermediateCertificatesStore.Count - 1; i++)
						{
							cert2 = Signature.IntermediateCertificatesStore[i].CertificateData;
							
							Cert = new TElX509Certificate((SBBaseClasses.TSBComponentBase)null);
							try
							{
								Cert.LoadFromBuffer(cert2, 0, cert2 != null ? cert2.Length : 0);
								FIntermediateCertificatesStorage.Add(Cert, true);
							}
							catch (Exception E)
							{
								if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
									throw;
							}
							FreeAndNil(ref Cert);
						}
						
						for (int i = 0; i <= Signature.CertificateInfoCount - 1; i++)
						{
							Handler = __Global.GetBinarySignatureHandler("urn:schemas-mivazo-com:signatures");
							if (Handler != null)
							{
								try
								{
									// Every handler from _signatures shares entry2, which
									// RemoveSignature compares by name before deleting the stream.
									Handler.LoadFromCertificateInfo(Signature[i], entry2);
									Handler.FIntermediateCertificatesStorage = FIntermediateCertificatesStorage;
								}
								catch (Exception E)
								{
									if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
										throw;
									
									FreeAndNil(ref Handler);
									Handler = new TElOfficeBinaryInvalidSignatureHandler((SBBaseClasses.TSBComponentBase)null);
									Handler.LoadFromStream(null, entry2);
									((TElOfficeBinaryInvalidSignatureHandler)(Handler)).FErrorMessage = E.Message;
								}
							}
							else
							{
								Handler = new TElOfficeBinaryUnsupportedSignatureHandler((SBBaseClasses.TSBComponentBase)null);
								Handler.LoadFromStream(null, entry2);
							}
							FSignatureHandlers.Add(Handler);
							FOwnSignatureHandlers.Add(Handler);
						}
					}
					finally
					{
						strm.Close();
						FreeAndNil(ref Signature);
					}
				}
				catch (Exception E)
				{
					if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
						throw;
					
					Handler = new TElOfficeBinaryInvalidSignatureHandler((SBBaseClasses.TSBComponentBase)null);
					Handler.LoadFromStream(null, entry2);
					((TElOfficeBinaryInvalidSignatureHandler)(Handler)).FErrorMessage = E.Message;
					FSignatureHandlers.Add(Handler);
					FOwnSignatureHandlers.Add(Handler);
				}
			}
			
			entry1 = FStorage.RootEntry.GetSubStorage("_xmlsignatures");
			if (entry1 != null)
			{
				entry3 = entry1.GetFirstChild();
				while (entry3 != null)
				{
					if (entry3 is TElCompoundFileStreamEntry)
					{
						entry2 = entry3 as TElCompoundFileStreamEntry;
						Handler = __Global.GetBinarySignatureHandler("urn:schemas-mivazo-com:xmlsignatures");
						if (Handler != null)
						{
							try
							{
								strm = entry2.Stream;
								try
								{
									strm.Position = 0;
									Handler.LoadFromStream(strm, entry2);
								}
								finally
								{
									strm.Close();
								}
							}
							catch (Exception E)
							{
								if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
									throw;
								
								FreeAndNil(ref Handler);
								Handler = new TElOfficeBinaryInvalidSignatureHandler((SBBaseClasses.TSBComponentBase)null);
								Handler.LoadFromStream(null, entry2);
								((TElOfficeBinaryInvalidSignatureHandler)(Handler)).FErrorMessage = E.Message;
							}
						}
						else
						{
							Handler = new TElOfficeBinaryUnsupportedSignatureHandler((SBBaseClasses.TSBComponentBase)null);
							Handler.LoadFromStream(null, entry2);
						}
						FSignatureHandlers.Add(Handler);
						FOwnSignatureHandlers.Add(Handler);
					}
					entry3 = entry1.GetNextEntry(entry3);
				}
			}
		}
		finally
		{
			SBUtils.__Global.ReleaseArray(ref cert2);
		}
	}
	
	/// <summary>
	/// Picks the type from the first root stream found, in the order WordDocument, Workbook,
	/// PowerPoint Document, then loads encryption and signatures. Encryption comes first because
	/// its loaders dispatch on the type and may change the format or type.
	/// </summary>
	internal void DetectDocumentType()
	{
		if (FStorage.RootEntry.StreamExists("WordDocument"))
			FDocumentType = TSBOfficeBinaryDocumentType.Document;
		else
			if (FStorage.RootEntry.StreamExists("Workbook"))
				FDocumentType = TSBOfficeBinaryDocumentType.Spreadsheet;
			else
				if (FStorage.RootEntry.StreamExists("PowerPoint Document"))
					FDocumentType = TSBOfficeBinaryDocumentType.Presentation;
				else
					FDocumentType = TSBOfficeBinaryDocumentType.Unknown;
		
		LoadEncryptionInfo();
		LoadSignatures();
	}
	
	/// <summary>
	/// Unpacks the encryption stream into StorageEntry. Its first 8 bytes, decrypted from block 0,
	/// give the offset and size of the descriptor table, which must end exactly at the end of the
	/// stream. The table, also decrypted from block 0, is a count followed by descriptors; each
	/// descriptor's data is decrypted with the cipher reset to its Block, then written as a plain
	/// stream when Flags is 1 or otherwise parsed as a compound file whose root is copied into
	/// StorageEntry.
	/// </summary>
	internal void DecryptEmbeddedStorage(Stream EncStream, TElCompoundFileStorageEntry StorageEntry)
	{
		TElOfficeBinaryCustomEncryptionHandler Handler;
		
		EncStream.Position = 0;
		
		byte[] v = null;
		Stream Ptr1 = null;
		Stream Ptr2 = null;
		int VDescriptorsCount;
		int i;
		TElOfficeEncryptedStreamDescriptor Descriptor;
		TElCompoundFileVirtualStream Dest;
		TElCompoundFileStorage Storage;
		
		try
		{
			if (SBStreams.__Global.StreamSize(EncStream) < 8)
				return;
			
			SBUtils.__Global.SetLength(ref v, 8);
			EncStream.Read(v, 0, 8);
			// Two zero header words mean the descriptor header was never written, so there is
			// nothing to unpack.
			if ((SBOfficeBinaryCore.__Global.BufferToInt32(v, 0) == 0) &&
				(SBOfficeBinaryCore.__Global.BufferToInt32(v, 4) == 0))
				return;
			
			EncStream.Position = 0;
			
			Handler = EncryptionHandler as TElOfficeBinaryCustomEncryptionHandler;
			
			Handler.ResetBlock(FDocumentType, 0, false);
			
			Ptr1 = new MemoryStream();
			try
			{
				Handler.DecryptBlock(EncStream, Ptr1, 8, false);
				
				SBUtils.__Global.SetLength(ref v, 8);
				Ptr1.Position = 0;
				Ptr1.Read(v, 0, 8);
				EncStream.Position = SBOfficeBinaryCore.__Global.BufferToInt32(v, 0);
				VDescriptorsCount = SBOfficeBinaryCore.__Global.BufferToInt32(v, 4);
				// Example: header words 1000 and 84 require a stream of exactly 1084 bytes.
				if (EncStream.Position + VDescriptorsCount != SBStreams.__Global.StreamSize(EncStream))
					throw new EElOfficeSecurityError(733209, "Invalid encryption stream");
				
				Ptr1.SetLength(0);
				Ptr1.Position = 0;
				Handler.ResetBlock(FDocumentType, 0, false);
				Handler.DecryptBlock(EncStream, Ptr1, VDescriptorsCount, false);
				Ptr1.Position = 0;
				
				Ptr1.Read(v, 0, 4);
				VDescriptorsCount = SBOfficeBinaryCore.__Global.BufferToInt32(v, 0);
				for (i = 0; i <= VDescriptorsCount - 1; i++)
				{
					Descriptor = new TElOfficeEncryptedStreamDescriptor();
					try
					{
						Descriptor.LoadFromStream(Ptr1);
						// Each descriptor's range must lie within the stream before any of it is
						// decrypted.
						if (Descriptor.StreamOffset + Descriptor.StreamSize > SBStreams.__Global.StreamSize(EncStream))
							throw new EElOfficeSecurityError(733209, "Invalid encryption stream");
						
						if (Descriptor.Flags == 1)
						{
							Dest = StorageEntry.CreateStream(Descriptor.StreamName).Stream;
							try
							{
								Handler.ResetBlock(FDocumentType, Descriptor.Block, false);
								EncStream.Position = Descriptor.StreamOffset;
								Handler.DecryptBlock(EncStream, Dest, Descriptor.StreamSize, false);
							}
							finally
							{
								Dest.Close();
							}
						}
						else
						{
							Ptr2 = new MemoryStream();
							try
							{
								Handler.ResetBlock(FDocumentType, Descriptor.Block, false);
								EncStream.Position = Descriptor.StreamOffset;
								Handler.DecryptBlock(EncStream, Ptr2, Descriptor.StreamSize, false);
								Ptr2.Position = 0;
								
								Storage = new TElCompoundFileStorage();
								try
								{
									// The decrypted bytes are opened read-only as a compound file
									// and its root entries are copied into StorageEntry.
									Storage.Open(Ptr2, false, true);
									SBCompoundFile.__Global.CopyStorage(Storage.RootEntry, StorageEntry);
								}
								finally
								{
									FreeAndNil(ref Storage);
								}
							}
							finally
							{
								FreeAndNil(ref Ptr2);
							}
						}
					}
					finally
					{
						FreeAndNil(ref Descriptor);
					}
				}
			}
			finally
			{
				FreeAndNil(ref Ptr1);
			}
		}
		finally
		{
			SBUtils.__Global.ReleaseArray(ref v);
		}
	}
	
	/// <summary>
	/// Completes the encryption stream built by ProcessStorage. The table, a 4-byte count followed
	/// by the descriptors, is appended at the current end and encrypted from block 0; then the 8
	/// bytes reserved at position 0 are overwritten with the table's offset and size, also
	/// encrypted from block 0. DecryptEmbeddedStorage reads this layout back. Example: a 1000-byte
	/// stream and an 84-byte table give header words 1000 and 84 and a 1084-byte result.
	/// </summary>
	internal void WriteEncryptedStreamDescriptors(Stream EncStream, ArrayList Descriptors)
	{
		TElOfficeBinaryCustomEncryptionHandler Handler =
			(EncryptionHandler as TElOfficeBinaryCustomEncryptionHandler);
		
		byte[] v = null;
		Stream Ptr = new MemoryStream();
		try
		{
			SBUtils.__Global.SetLength(ref v, 8);
			SBOfficeBinaryCore.__Global.Int32ToBuffer(ref v, 0, Descriptors.Count);
			
			Ptr.Write(v, 0, 4);
			for (int i = 0; i <= Descriptors.Count - 1; i++)
				((TElOfficeEncryptedStreamDescriptor)(Descriptors[i])).SaveToStream(Ptr);
			
			// Both header words are taken before the table is appended, so the offset is the old
			// end of the stream.
			SBOfficeBinaryCore.__Global.Int32ToBuffer(ref v, 0, (int)SBStreams.__Global.StreamSize(EncStream));
			SBOfficeBinaryCore.__Global.Int32ToBuffer(ref v, 4, (int)SBStreams.__Global.StreamSize(Ptr));
			Ptr.Position = 0;
			EncStream.Position = SBStreams.__Global.StreamSize(EncStream);
			Handler.ResetBlock(FDocumentType, 0, false);
			Handler.EncryptBlock(Ptr, EncStream, SBStreams.__Global.StreamSize(Ptr), false);
			
			Ptr.SetLength(0);
			Ptr.Position = 0;
			Ptr.Write(v, 0, 8);
			Ptr.Position = 0;
			EncStream.Position = 0;
			Handler.ResetBlock(FDocumentType, 0, false);
			Handler.EncryptBlock(Ptr, EncStream, SBStreams.__Global.StreamSize(Ptr), false);
		}
		finally
		{
			FreeAndNil(ref Ptr);
			SBUtils.__Global.ReleaseArray(ref v);
		}
	}
}
}
