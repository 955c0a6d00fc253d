/*
 * Holds a signature extension record for a zip entity and converts it to and from its binary body.
 * The body holds a version, a hash algorithm ID, a length-prefixed block with an issuer name and a
 * serial number, and then a length-prefixed signature. LoadFromBuffer checks each length against
 * the bytes still left before it copies anything, and throws EElZipError on any mismatch.
 * SaveToBuffer compares against BodySize first, so a caller can learn how much room is needed
 * before anything is written. The instance owns its three byte arrays: Assign clones them and
 * Destroy releases them.
 */
using System;


using SBUtils;

namespace SBZipEntities
{
	public  class TElZipEntitySignatureExtension : TElZipEntityExtension
	{
		
		/// <summary>
		/// Loading accepts only 1; the constructor sets 1 and the Version property has no setter.
		/// </summary>
		protected internal uint FVersion;
		
		protected internal uint FHashAlgorithm;
		
		protected internal byte[] FIssuerName;
		
		protected internal byte[] FSerialNumber;
		
		protected internal byte[] FSignature;

		protected internal override int GetBodySize()
		{
			// The fixed 24 bytes are made up of three parts. The first is the 2-byte version, hash
			// ID and block length. The second is the 16-byte block header: two copies of the block
			// length, the issuer length and the serial length. The third is the 2-byte signature
			// length. For example, a 10-byte issuer, a 4-byte serial and a 128-byte signature give
			// 166.
			int Result = 24 + (FIssuerName == null ? 0 : ((Array)FIssuerName).Length) + (FSerialNumber == null ? 0 : ((Array)FSerialNumber).Length) + (FSignature == null ? 0 : ((Array)FSignature).Length);
			return Result;
		}

		public TElZipEntitySignatureExtension()
		{
			FExtensionType = 0x15;
			FVersion = 1;
			FHashAlgorithm = 0x8004;
			FIssuerName = SBUtils.__Global.EmptyArray();
			FSerialNumber = SBUtils.__Global.EmptyArray();
			FSignature = SBUtils.__Global.EmptyArray();
		}

		public override void Destroy()
		{
			SBUtils.__Global.ReleaseArray(ref FIssuerName);
			SBUtils.__Global.ReleaseArray(ref FSerialNumber);
			SBUtils.__Global.ReleaseArray(ref FSignature);
			base.Destroy();
		}

		public override void Assign(TElZipEntityExtension Source)
		{
			// The base part is copied before the type check, so a source of the wrong type has
			// already changed the base fields when the exception is thrown.
			base.Assign(Source);
			if (!(Source is TElZipEntitySignatureExtension))
			{
				throw new SBZipUtils.EElZipError("Invalid type cast");
			}
			FVersion = (Source as TElZipEntitySignatureExtension).Version;
			FHashAlgorithm = (Source as TElZipEntitySignatureExtension).HashAlgorithm;
			// Cloning keeps this instance from sharing arrays with the source, so destroying one
			// does not release the other's data.
			FIssuerName = SBBufferUtils.__Global.CloneArray((Source as TElZipEntitySignatureExtension).IssuerName);
			FSerialNumber = SBBufferUtils.__Global.CloneArray((Source as TElZipEntitySignatureExtension).SerialNumber);
			FSignature = SBBufferUtils.__Global.CloneArray((Source as TElZipEntitySignatureExtension).Signature);
		}

		public override void LoadFromBuffer(byte[] Buffer, int Index, int Size)
		{
			int fnl = 0;
			int temp = 0;
			// Eight bytes cover the three 2-byte header fields plus part of the block; every later
			// field is checked against Size as it is consumed.
			if (Size < 8)
			{
				throw new SBZipUtils.EElZipError("Extensions parsing error");
			}
			FVersion = SBZipUtils.__Global.BufferToUINT16(Buffer, Index);
			Index = Index + 2;
			Size = Size - 2;
			if (FVersion != 1)
			{
				throw new SBZipUtils.EElZipError("Extensions parsing error");
			}
			FHashAlgorithm = SBZipUtils.__Global.BufferToUINT16(Buffer, Index);
			Index = Index + 2;
			Size = Size - 2;
			fnl = (int)SBZipUtils.__Global.BufferToUINT16(Buffer, Index);
			Index = Index + 2;
			Size = Size - 2;
			// The block length must cover at least its 12-byte fixed part and must fit in what
			// remains.
			if (fnl < 12 || Size < fnl)
			{
				throw new SBZipUtils.EElZipError("Extensions parsing error");
			}
			int signsize = (int)SBZipUtils.__Global.BufferToUINT32(Buffer, Index);
			int snlo = (int)SBZipUtils.__Global.BufferToUINT32(Buffer, Index + 4);
			Index = Index + 8;
			Size = Size - 8;
			// The two 4-byte length copies must be equal, which rejects a block whose header
			// disagrees with itself.
			if (signsize != snlo || Size + 4 < signsize)
			{
				throw new SBZipUtils.EElZipError("Extensions parsing error");
			}
			temp = (int)SBZipUtils.__Global.BufferToUINT32(Buffer, Index);
			Index = Index + 4;
			Size = Size - 4;
			SBUtils.__Global.SetLength(ref FIssuerName, temp);
			SBBufferUtils.__Global.SBMove(Buffer, Index, FIssuerName, 0, temp);
			Index = Index + temp;
			Size = Size - temp;
			temp = (int)SBZipUtils.__Global.BufferToUINT32(Buffer, Index);
			Index = Index + 4;
			Size = Size - 4;
			if (Size < temp)
			{
				throw new SBZipUtils.EElZipError("Extensions parsing error");
			}
			SBUtils.__Global.SetLength(ref FSerialNumber, temp);
			SBBufferUtils.__Global.SBMove(Buffer, Index, FSerialNumber, 0, temp);
			Index = Index + temp;
			Size = Size - temp;
			// The issuer and serial lengths plus 8 must equal the repeated length minus 4. For
			// example, a 10-byte issuer and a 4-byte serial pass only when snlo is 26.
			if ((FSerialNumber == null ? 0 : ((Array)FSerialNumber).Length) + (FIssuerName == null ? 0 : ((Array)FIssuerName).Length) + 8 != snlo - 4)
			{
				throw new SBZipUtils.EElZipError("Extensions parsing error");
			}
			if (Size < 2)
			{
				throw new SBZipUtils.EElZipError("Extensions parsing error");
			}
			temp = (int)SBZipUtils.__Global.BufferToUINT16(Buffer, Index);
			// The signature must end the body exactly: the remaining bytes must be its 2-byte
			// length plus that many bytes, so any trailing data is rejected.
			if (Size != temp + 2)
			{
				throw new SBZipUtils.EElZipError("Extensions parsing error");
			}
			SBUtils.__Global.SetLength(ref FSignature, temp);
			// A zero-length signature leaves FSignature empty and skips the copy.
			if (temp > 0)
			{
				SBBufferUtils.__Global.SBMove(Buffer, Index + 2, FSignature, 0, temp);
			}
		}

		public override bool SaveToBuffer(ref byte[] Buffer, int Index, ref int Size)
		{
			TElZipEntitySignatureExtension __self = this;
			byte[] sne = null;
			bool Result = false;
			// If the buffer is too small, nothing is written; the method returns false and puts
			// the needed size in Size, so the caller can grow the buffer and call again.
			if (Size < __self.BodySize)
			{
				Result = false;
				Size = __self.BodySize;
				return Result;
			}
			// The issuer/serial block is built on its own first. That way its total length can be
			// written twice into its own header and once more as the 2-byte prefix in front of it.
			SBUtils.__Global.SetLength(ref sne, 16 + (FIssuerName == null ? 0 : ((Array)FIssuerName).Length) + (FSerialNumber == null ? 0 : ((Array)FSerialNumber).Length));
			SBZipUtils.__Global.UINT32ToBuffer(ref sne, 0, (uint)(sne == null ? 0 : ((Array)sne).Length));
			SBZipUtils.__Global.UINT32ToBuffer(ref sne, 4, (uint)(sne == null ? 0 : ((Array)sne).Length));
			SBZipUtils.__Global.UINT32ToBuffer(ref sne, 8, (uint)(FIssuerName == null ? 0 : ((Array)FIssuerName).Length));
			SBBufferUtils.__Global.SBMove(FIssuerName, 0, sne, 12, (FIssuerName == null ? 0 : ((Array)FIssuerName).Length));
			SBZipUtils.__Global.UINT32ToBuffer(ref sne, 12 + (FIssuerName == null ? 0 : ((Array)FIssuerName).Length), (uint)(FSerialNumber == null ? 0 : ((Array)FSerialNumber).Length));
			SBBufferUtils.__Global.SBMove(FSerialNumber, 0, sne, 16 + (FIssuerName == null ? 0 : ((Array)FIssuerName).Length), (FSerialNumber == null ? 0 : ((Array)FSerialNumber).Length));
			SBZipUtils.__Global.UINT16ToBuffer(ref Buffer, Index, FVersion);
			SBZipUtils.__Global.UINT16ToBuffer(ref Buffer, Index + 2, FHashAlgorithm);
			SBZipUtils.__Global.UINT16ToBuffer(ref Buffer, Index + 4, (uint)(sne == null ? 0 : ((Array)sne).Length));
			SBBufferUtils.__Global.SBMove(sne, 0, Buffer, Index + 6, (sne == null ? 0 : ((Array)sne).Length));
			// The signature length comes straight after the block, followed by the signature
			// bytes.
			SBZipUtils.__Global.UINT16ToBuffer(ref Buffer, Index + 6 + (sne == null ? 0 : ((Array)sne).Length), (uint)(FSignature == null ? 0 : ((Array)FSignature).Length));
			SBBufferUtils.__Global.SBMove(FSignature, 0, Buffer, Index + 8 + (sne == null ? 0 : ((Array)sne).Length), (FSignature == null ? 0 : ((Array)FSignature).Length));
			SBUtils.__Global.ReleaseArray(ref sne);
			Result = true;
			Size = __self.BodySize;
			return Result;
		}

		public  uint Version
		{
			get
			{
				return FVersion;
			}
		}


		public uint HashAlgorithm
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


		public  byte[] IssuerName
		{
			get
			{
				return FIssuerName;
			}
			set
			{
				FIssuerName = value;
			}
		}


		public  byte[] SerialNumber
		{
			get
			{
				return FSerialNumber;
			}
			set
			{
				FSerialNumber = value;
			}
		}


		public  byte[] Signature
		{
			get
			{
				return FSignature;
			}
			set
			{
				FSignature = value;
			}
		}
	}
} // namespace SBZipEntities
