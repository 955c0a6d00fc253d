/*
 * Holds the payloads of several SFTP extended replies (a file checksum reply, a space-available
 * reply and a file-system statistics reply), along with a holder for one directory entry. Each
 * reply class keeps its wire bytes in the inherited FReplyData. LoadFromBuffer parses those bytes
 * into typed fields, and SaveToBuffer rebuilds the bytes from the fields. Assign copies an object
 * by making the source serialize itself, cloning its bytes and then parsing them, and AssignTo
 * delegates to the destination's Assign. Multi-byte numbers use big-endian order. TElSftpFileInfo
 * carries a name, a long name, a path and an attributes object that it owns.
 */
using System;

namespace SBSftpCommon
{
	public class TElSftpCheckFileReply : TElSftpExtendedReply
	{
		/// <summary>
		/// Per-block hashes, each exactly HashSize bytes long; LoadFromBuffer fills this list only
		/// when the algorithm name is recognised.
		/// </summary>
		internal SBLists.TElByteArrayList FHashes;
		
		/// <summary>
		/// Every byte after the algorithm name from the last load, kept even when the name is not
		/// recognised.
		/// </summary>
		internal byte[] FRawHashes;
		
		/// <summary>
		/// Set from the algorithm name when loading; 32767 marks a name this class does not
		/// recognise.
		/// </summary>
		internal int FHashAlgorithm;
		
		/// <summary>
		/// Converts the digest size from bits to bytes, so a 256-bit digest gives 32; a -1 result
		/// is passed through without shifting.
		/// </summary>
		internal int GetHashSize()
		{
			int Result = 0;
			Result = SBUtils.__Global.GetDigestSizeBits(FHashAlgorithm);
			if (Result != -1)
			{
				Result >>= 3;
			}
			return Result;
		}
		
		/// <summary>
		/// Throws EElSFTPError for any other reply type. The source serializes first so that the
		/// copied bytes reflect property changes made since its last load.
		/// </summary>
		public override void Assign(TElSftpExtendedReply Source)
		{
			if (!(Source is TElSftpCheckFileReply))
			{
				throw new EElSFTPError("Invalid parameter");
			}
			(Source as TElSftpCheckFileReply).SaveToBuffer();
			FReplyData = SBBufferUtils.__Global.CloneArray((Source as TElSftpCheckFileReply).ReplyData);
			LoadFromBuffer();
		}
		
		/// <summary>
		/// Checks the type the same way as Assign, then lets the destination pull from this object.
		/// </summary>
		public override void AssignTo(TElSftpExtendedReply Dest)
		{
			if (!(Dest is TElSftpCheckFileReply))
			{
				throw new EElSFTPError("Invalid parameter");
			}
			(Dest as TElSftpCheckFileReply).Assign(this);
		}
		
		public TElSftpCheckFileReply() : base()
		{
			FHashes = new SBLists.TElByteArrayList();
			FRawHashes = SBUtils.__Global.EmptyArray();
		}
		
		public override void Destroy()
		{
			// FreeAndNil takes an object by ref, so the field is routed through a local variable
			// and the result is written back.
			object hashes = FHashes;
			SBUtils.__Global.FreeAndNil(ref hashes);
			FHashes = (SBLists.TElByteArrayList)hashes;
			base.Destroy();
		}
		
		/// <summary>
		/// Returns false without changing any field when the buffer is shorter than 4 bytes. On a
		/// parsing exception it returns false, unless DefaultExceptionHandler asks for a rethrow.
		/// </summary>
		public override bool LoadFromBuffer()
		{
			TElSftpCheckFileReply q;
			q = this;
			bool Result = false;
			string s = "";
			uint p = 0;
			uint j = 0;
			uint i = 0;
			// The total length serves as the read bound and as the limit for splitting hashes.
			i = (uint)(((FReplyData != null) ? ((System.Array)FReplyData).Length : 0));
			p = 0;
			if (((FReplyData != null) ? ((System.Array)FReplyData).Length : 0) < 4)
			{
				return Result;
			}
			// Clearing here keeps a reload from appending to old hashes, but a buffer that is too
			// short returns before this point and leaves the list as it was.
			FHashes.Clear();
			try
			{
				s = SBSSHUtils.__Global.ReadString(FReplyData, 0, (int)i);
				// Skips the 4-byte length prefix plus the name, so "sha1" leaves p at 8.
				p += SBSSHUtils.__Global.ReadLength(FReplyData, 0, (int)i) + 4;
				if (s == "md5")
				{
					FHashAlgorithm = 28930;
				}
				else
				{
					if (s == "sha1")
					{
						FHashAlgorithm = 28929;
					}
					else
					{
						if (s == "sha224")
						{
							FHashAlgorithm = 28935;
						}
						else
						{
							if (s == "sha256")
							{
								FHashAlgorithm = 28932;
							}
							else
							{
								if (s == "sha384")
								{
									FHashAlgorithm = 28933;
								}
								else
								{
									if (s == "sha512")
									{
										FHashAlgorithm = 28934;
									}
									else
									{
										if (s == "crc32")
										{
											FHashAlgorithm = 28938;
										}
										else
										{
											// An unrecognised name still loads successfully, with
											// only RawHashes filled.
											FHashAlgorithm = 32767;
										}
									}
								}
							}
						}
					}
				}
				FRawHashes = SBBufferUtils.__Global.CloneArray(FReplyData, (int)p, (((FReplyData != null) ? ((System.Array)FReplyData).Length : 0) - (int)p));
				if (FHashAlgorithm != 32767)
				{
					j = (uint)(q.HashSize);
					// Only whole hashes are taken. For example, with 20-byte hashes, p at 8 and a
					// 50-byte buffer, p moves 8→28→48, and the 2 trailing bytes are dropped.
					while ((p + (uint)(q.HashSize)) <= i)
					{
						q.Hashes.Add(SBStrUtils.__Global.Copy(FReplyData, (int)(p + 0), (int)j));
						p += j;
					}
				}
				// Reports success even for an unrecognised algorithm.
				Result = true;
			}
			catch (Exception ex)
			{
				if (SBBaseClasses.__Global.DefaultExceptionHandler(ex, ""))
					throw;
			}
			return Result;
		}
		
		/// <summary>
		/// Empties FReplyData first, so an unrecognised HashAlgorithm returns with an empty buffer.
		/// Otherwise it writes the encoded name followed by the Hashes entries back to back.
		/// RawHashes is never written.
		/// </summary>
		public override void SaveToBuffer()
		{
			TElSftpCheckFileReply q;
			q = this;
			SBUtils.__Global.SetLength(ref FReplyData, 0);
			string s = "";
			if (FHashAlgorithm == 28930)
			{
				s = "md5";
			}
			else
			{
				if (FHashAlgorithm == 28929)
				{
					s = "sha1";
				}
				else
				{
					if (FHashAlgorithm == 28935)
					{
						s = "sha224";
					}
					else
					{
						if (FHashAlgorithm == 28932)
						{
							s = "sha256";
						}
						else
						{
							if (FHashAlgorithm == 28933)
							{
								s = "sha384";
							}
							else
							{
								if (FHashAlgorithm == 28934)
								{
									s = "sha512";
								}
								else
								{
									if (FHashAlgorithm == 28938)
									{
										s = "crc32";
									}
									else
									{
										return;
									}
								}
							}
						}
					}
				}
			}
			byte[] nameBytes = SBUtils.__Global.BytesOfString(s);
			FReplyData = SBSSHUtils.__Global.WriteString(nameBytes, false);
			SBUtils.__Global.ReleaseArray(ref nameBytes);
			int i = 0;
			i = ((FReplyData != null) ? ((System.Array)FReplyData).Length : 0);
			int l = q.HashSize;
			// Grows the buffer to the name prefix plus Count × HashSize; for example, a 7-byte
			// prefix and three 16-byte hashes give 55 bytes.
			SBUtils.__Global.SetLength(ref FReplyData, i + (FHashes.Count * l));
			int j = 0;
			int stop = (int)(q.Hashes.Count - 1);
			j = 0;
			// The loop runs j from 0 to Count-1 and is skipped entirely when the list is empty.
			if (j <= stop)
			{
				stop++;
				do
				{
					// Hash j lands at offset i + j × l and copies exactly l bytes, so every entry
					// is expected to be at least HashSize long.
					SBBufferUtils.__Global.SBMove(q.Hashes[j], 0, FReplyData, i + (j * l), l);
					j++;
				}
				while (!(j == stop));
			}
		}
		
		/// <summary>
		/// Returns the live list, so entries added here are what SaveToBuffer writes.
		/// </summary>
		public SBLists.TElByteArrayList Hashes
		{
			get
			{
				return FHashes;
			}
		}
		
		/// <summary>
		/// Reflects the last LoadFromBuffer only; SaveToBuffer does not update it.
		/// </summary>
		public byte[] RawHashes
		{
			get
			{
				return FRawHashes;
			}
		}
		
		public int HashAlgorithm
		{
			get
			{
				return FHashAlgorithm;
			}
			set
			{
				FHashAlgorithm = value;
			}
		}
		
		/// <summary>
		/// Derived from HashAlgorithm on each read, not stored.
		/// </summary>
		public int HashSize
		{
			get
			{
				TElSftpCheckFileReply q;
				q = this;
				return q.GetHashSize();
			}
		}
	}
	
	
	/// <summary>
	/// Wire layout is four 64-bit counts followed by a 32-bit allocation-unit size, 36 bytes in
	/// all.
	/// </summary>
	public class TElSftpSpaceAvailableReply : TElSftpExtendedReply
	{
		internal long FBytesOnDevice;
		
		internal long FUnusedBytesOnDevice;
		
		internal long FBytesAvailableToUser;
		
		internal long FUnusedBytesAvailableToUser;
		
		internal uint FBytesPerAllocationUnit;
		
		public override void Assign(TElSftpExtendedReply Source)
		{
			if (!(Source is TElSftpSpaceAvailableReply))
			{
				throw new EElSFTPError("Invalid parameter");
			}
			(Source as TElSftpSpaceAvailableReply).SaveToBuffer();
			FReplyData = SBBufferUtils.__Global.CloneArray((Source as TElSftpSpaceAvailableReply).ReplyData);
			LoadFromBuffer();
		}
		
		public override void AssignTo(TElSftpExtendedReply Dest)
		{
			if (!(Dest is TElSftpSpaceAvailableReply))
			{
				throw new EElSFTPError("Invalid parameter");
			}
			(Dest as TElSftpSpaceAvailableReply).Assign(this);
		}
		
		public override bool LoadFromBuffer()
		{
			int l = 0;
			bool Result = false;
			l = (((FReplyData != null) ? ((System.Array)FReplyData).Length : 0));
			// A buffer shorter than 36 bytes leaves every field unchanged and returns false.
			if (((FReplyData != null) ? ((System.Array)FReplyData).Length : 0) < 36)
			{
				return Result;
			}
			try
			{
				// Reads at offsets 0, 8, 16 and 24, then takes 4 bytes at 32; this order must
				// match SaveToBuffer.
				FBytesOnDevice = SBSSHUtils.__Global.ReadUINT64(FReplyData, 0, l);
				FUnusedBytesOnDevice = SBSSHUtils.__Global.ReadUINT64(FReplyData, 8, l);
				FBytesAvailableToUser = SBSSHUtils.__Global.ReadUINT64(FReplyData, 16, l);
				FUnusedBytesAvailableToUser = SBSSHUtils.__Global.ReadUINT64(FReplyData, 24, l);
				FBytesPerAllocationUnit = SBSSHUtils.__Global.ReadLength(FReplyData, 32, l);
				Result = true;
			}
			catch (Exception ex)
			{
				if (SBBaseClasses.__Global.DefaultExceptionHandler(ex, ""))
					throw;
			}
			return Result;
		}
		
		/// <summary>
		/// Produces 4 × 8 + 4 = 36 bytes, the exact size LoadFromBuffer requires.
		/// </summary>
		public override void SaveToBuffer()
		{
			byte[][] parts = new byte[][]{ SBBufferUtils.__Global.GetByteArrayFromInt64BE(FBytesOnDevice), 
				SBBufferUtils.__Global.GetByteArrayFromInt64BE(FUnusedBytesOnDevice), 
				SBBufferUtils.__Global.GetByteArrayFromInt64BE(FBytesAvailableToUser), 
				SBBufferUtils.__Global.GetByteArrayFromInt64BE(FUnusedBytesAvailableToUser), 
				SBBufferUtils.__Global.GetByteArrayFromDWordBE(FBytesPerAllocationUnit) };
			FReplyData = SBBufferUtils.__Global.SBConcatArrays(parts[0], parts[1], parts[2], parts[3], parts[4]);
			int i = 0;
			int stop = 4;
			i = 0;
			// Releases the five temporary arrays, with i running from 0 to 4.
			if (i <= stop)
			{
				stop++;
				do
				{
					SBUtils.__Global.ReleaseArray(ref parts[i]);
					i++;
				}
				while (!(i == stop));
			}
		}
		
		public long BytesOnDevice
		{
			get
			{
				return FBytesOnDevice;
			}
			set
			{
				FBytesOnDevice = value;
			}
		}
		
		public long UnusedBytesOnDevice
		{
			get
			{
				return FUnusedBytesOnDevice;
			}
			set
			{
				FUnusedBytesOnDevice = value;
			}
		}
		
		public long BytesAvailableToUser
		{
			get
			{
				return FBytesAvailableToUser;
			}
			set
			{
				FBytesAvailableToUser = value;
			}
		}
		
		public long UnusedBytesAvailableToUser
		{
			get
			{
				return FUnusedBytesAvailableToUser;
			}
			set
			{
				FUnusedBytesAvailableToUser = value;
			}
		}
		
		public uint BytesPerAllocationUnit
		{
			get
			{
				return FBytesPerAllocationUnit;
			}
			set
			{
				FBytesPerAllocationUnit = value;
			}
		}
	}
	
	
	/// <summary>
	/// Wire layout is eleven 64-bit values, 88 bytes in all, read and written in the same field
	/// order.
	/// </summary>
	public class TElSftpStatVFSReply : TElSftpExtendedReply
	{
		internal ulong FBSize;
		
		internal ulong FFRSize;
		
		internal ulong FBlocks;
		
		internal ulong FBFree;
		
		internal ulong FBAvail;
		
		internal ulong FFiles;
		
		internal ulong FFFree;
		
		internal ulong FFAvail;
		
		internal ulong FFSid;
		
		internal ulong FFlag;
		
		internal ulong FNamemax;
		
		/// <summary>
		/// Reads 8 bytes at CurPos against the full buffer length and advances CurPos by 8, so
		/// consecutive calls walk the fields in order.
		/// </summary>
		internal ulong ReadNextUInt64(ref int CurPos)
		{
			ulong Result = 0;
			Result = (ulong)SBSSHUtils.__Global.ReadUINT64(FReplyData, CurPos, ((FReplyData != null) ? ((System.Array)FReplyData).Length : 0));
			CurPos = CurPos + 8;
			return Result;
		}
		
		public override void Assign(TElSftpExtendedReply Source)
		{
			if (!(Source is TElSftpStatVFSReply))
			{
				throw new EElSFTPError("Invalid parameter");
			}
			(Source as TElSftpStatVFSReply).SaveToBuffer();
			FReplyData = SBBufferUtils.__Global.CloneArray((Source as TElSftpStatVFSReply).ReplyData);
			LoadFromBuffer();
		}
		
		public override void AssignTo(TElSftpExtendedReply Dest)
		{
			if (!(Dest is TElSftpStatVFSReply))
			{
				throw new EElSFTPError("Invalid parameter");
			}
			(Dest as TElSftpStatVFSReply).Assign(this);
		}
		
		public override bool LoadFromBuffer()
		{
			TElSftpStatVFSReply q;
			q = this;
			int l = 0;
			bool Result = false;
			// 88 = 11 × 8, so every read below has its bytes available.
			if (((FReplyData != null) ? ((System.Array)FReplyData).Length : 0) >= 88)
			{
				l = 0;
				try
				{
					// The field order must stay in step with the parts array in SaveToBuffer.
					FBSize = q.ReadNextUInt64(ref l);
					FFRSize = q.ReadNextUInt64(ref l);
					FBlocks = q.ReadNextUInt64(ref l);
					FBFree = q.ReadNextUInt64(ref l);
					FBAvail = q.ReadNextUInt64(ref l);
					FFiles = q.ReadNextUInt64(ref l);
					FFFree = q.ReadNextUInt64(ref l);
					FFAvail = q.ReadNextUInt64(ref l);
					FFSid = q.ReadNextUInt64(ref l);
					FFlag = q.ReadNextUInt64(ref l);
					FNamemax = q.ReadNextUInt64(ref l);
					Result = true;
				}
				catch (Exception ex)
				{
					if (SBBaseClasses.__Global.DefaultExceptionHandler(ex, ""))
						throw;
				}
			}
			return Result;
		}
		
		public override void SaveToBuffer()
		{
			// Explicit ulong-to-long casts are unchecked by default, so values above long.MaxValue
			// keep their 64-bit pattern.
			byte[][] parts = new byte[][]{ SBBufferUtils.__Global.GetByteArrayFromInt64BE((long)FBSize), 
				SBBufferUtils.__Global.GetByteArrayFromInt64BE((long)FFRSize), 
				SBBufferUtils.__Global.GetByteArrayFromInt64BE((long)FBlocks), 
				SBBufferUtils.__Global.GetByteArrayFromInt64BE((long)FBFree), 
				SBBufferUtils.__Global.GetByteArrayFromInt64BE((long)FBAvail), 
				SBBufferUtils.__Global.GetByteArrayFromInt64BE((long)FFiles), 
				SBBufferUtils.__Global.GetByteArrayFromInt64BE((long)FFFree), 
				SBBufferUtils.__Global.GetByteArrayFromInt64BE((long)FFAvail), 
				SBBufferUtils.__Global.GetByteArrayFromInt64BE((long)FFSid), 
				SBBufferUtils.__Global.GetByteArrayFromInt64BE((long)FFlag), 
				SBBufferUtils.__Global.GetByteArrayFromInt64BE((long)FNamemax) };
			FReplyData = SBBufferUtils.__Global.SBConcatMultipleArrays(new byte[][]{ parts[0], parts[1], parts[2], parts[3], parts[4], parts[5], parts[6], parts[7], parts[8], parts[9], parts[10] });
			int i = 0;
			// A stop value of 10 covers all eleven parts, indices 0 through 10.
			int stop = 10;
			i = 0;
			if (i <= stop)
			{
				stop++;
				do
				{
					SBUtils.__Global.ReleaseArray(ref parts[i]);
					i++;
				}
				while (!(i == stop));
			}
		}
		
		public ulong BSize
		{
			get
			{
				return FBSize;
			}
			set
			{
				FBSize = value;
			}
		}
		
		public ulong FRSize
		{
			get
			{
				return FFRSize;
			}
			set
			{
				FFRSize = value;
			}
		}
		
		public ulong Blocks
		{
			get
			{
				return FBlocks;
			}
			set
			{
				FBlocks = value;
			}
		}
		
		public ulong BFree
		{
			get
			{
				return FBFree;
			}
			set
			{
				FBFree = value;
			}
		}
		
		public ulong BAvail
		{
			get
			{
				return FBAvail;
			}
			set
			{
				FBAvail = value;
			}
		}
		
		public ulong Files
		{
			get
			{
				return FFiles;
			}
			set
			{
				FFiles = value;
			}
		}
		
		public ulong FFree
		{
			get
			{
				return FFFree;
			}
			set
			{
				FFFree = value;
			}
		}
		
		public ulong FAvail
		{
			get
			{
				return FFAvail;
			}
			set
			{
				FFAvail = value;
			}
		}
		
		public ulong FSid
		{
			get
			{
				return FFSid;
			}
			set
			{
				FFSid = value;
			}
		}
		
		public ulong Flag
		{
			get
			{
				return FFlag;
			}
			set
			{
				FFlag = value;
			}
		}
		
		public ulong Namemax
		{
			get
			{
				return FNamemax;
			}
			set
			{
				FNamemax = value;
			}
		}
	}
	
	
	/// <summary>
	/// Describes one directory entry and owns its attributes object, which is created in the
	/// constructor and freed in Destroy.
	/// </summary>
	public class TElSftpFileInfo : SBBaseClasses.TSBDisposableBase
	{
		internal string FName;
		
		internal string FLongName;
		
		internal string FPath;
		
		internal TElSftpFileAttributes FAttributes;
		
		/// <summary>
		/// FPath is not set here, so Path stays null until it is assigned.
		/// </summary>
		public TElSftpFileInfo() : base()
		{
			FName = "";
			FLongName = "";
			FAttributes = new TElSftpFileAttributes();
		}
		
		public override void Destroy()
		{
			object attributes = FAttributes;
			SBUtils.__Global.FreeAndNil(ref attributes);
			FAttributes = (TElSftpFileAttributes)attributes;
			SBUtils.__Global.ReleaseString(ref FName);
			SBUtils.__Global.ReleaseString(ref FLongName);
			base.Destroy();
		}
		
		/// <summary>
		/// Copies the strings, then copies the attributes into the target's existing attributes
		/// object, so the target keeps its own instance; the target must be non-null.
		/// </summary>
		public void CopyTo(TElSftpFileInfo FileInfo)
		{
			FileInfo.FName = FName;
			FileInfo.FLongName = FLongName;
			FileInfo.FPath = FPath;
			FAttributes.CopyTo(FileInfo.Attributes);
		}
		
		public string Name
		{
			get
			{
				return FName;
			}
			set
			{
				FName = value;
			}
		}
		
		public string LongName
		{
			get
			{
				return FLongName;
			}
			set
			{
				FLongName = value;
			}
		}
		
		public string Path
		{
			get
			{
				return FPath;
			}
			set
			{
				FPath = value;
			}
		}
		
		/// <summary>
		/// Read-only reference to the owned object; changes made through it alter this entry
		/// directly.
		/// </summary>
		public TElSftpFileAttributes Attributes
		{
			get
			{
				return FAttributes;
			}
		}
	}
}
