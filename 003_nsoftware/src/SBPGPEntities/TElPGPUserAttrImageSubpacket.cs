/*
 * Holds an OpenPGP user attribute image subpacket: header version, image format, optional header
 * bytes and image data. SaveToBuffer writes a 16-byte header followed by the image. It works as a
 * size query: a caller passing a null or too-small buffer gets the needed size back in Size and
 * must call again. Assign and Compare work field by field against another image subpacket.
 */
using System;
using SBBufferUtils;
using SBPGPExceptions;
using SBUtils;

namespace SBPGPEntities
{
	public class TElPGPUserAttrImageSubpacket : TElPGPUserAttrSubpacket
	{
		protected internal byte FHeaderVersion;
		protected internal byte[] FHeaderBytes;
		protected internal byte FImageFormat;
		protected internal byte[] FImageData;

		/// <summary>
		/// Writes only when the header version is 1; for other versions neither Buffer nor Size is
		/// touched. A 1000-byte image needs Size 1016.
		/// </summary>
		protected internal override void SaveToBuffer(ref byte[] Buffer, ref int Size)
		{
			if (this.FHeaderVersion == 1)
			{
				if (Buffer == null || Size < 16 + ((this.FImageData != null) ? this.FImageData.Length : 0))
				{
					Size = 16 + ((this.FImageData != null) ? this.FImageData.Length : 0);
					return;
				}
				// Bytes 0 and 1 hold the header length 16, low byte first, and byte 2 holds the
				// header version.
				Buffer[0] = 16;
				Buffer[1] = 0;
				Buffer[2] = 1;
				Buffer[3] = this.FImageFormat;
				// When header bytes are present, exactly 12 are copied into bytes 4 to 15, so
				// FHeaderBytes needs at least 12. Otherwise that area is zero-filled.
				if (((this.FHeaderBytes != null) ? this.FHeaderBytes.Length : 0) > 0)
				{
					SBBufferUtils.__Global.SBMove(this.FHeaderBytes, 0, Buffer, 4, 12);
				}
				else
				{
                    int i;
                    for (i = 4; i <= 15; i++)
						Buffer[i] = 0;
				}
                SBBufferUtils.__Global.SBMove(this.FImageData, 0, Buffer, 16, ((this.FImageData != null) ? this.FImageData.Length : 0));
				Size = 16 + ((this.FImageData != null) ? this.FImageData.Length : 0);
			}
		}

		protected internal void SetImageData(byte[] Data)
		{
			this.FImageData = SBBufferUtils.__Global.CloneArray(Data);
		}

		/// <summary>
		/// Subpacket type 1 with empty image data.
		/// </summary>
		public TElPGPUserAttrImageSubpacket() : base()
		{
			this.FSubpacketType = 1;
			SBUtils.__Global.SetLength(ref this.FImageData, 0);
		}

		public override void Destroy()
		{
			SBUtils.__Global.ReleaseArray(ref this.FHeaderBytes);
			SBUtils.__Global.ReleaseArray(ref this.FImageData);
			base.Destroy();
		}

		/// <summary>
		/// base.Assign runs before the type check, so a wrong source type throws only after the
		/// base fields have been copied.
		/// </summary>
		public override void Assign(object Source)
		{
			base.Assign(Source);
			if (!(Source is TElPGPUserAttrImageSubpacket))
			{
				throw new EElPGPInvalidTypeCastException("Invalid type cast");
			}
			this.FHeaderVersion = (Source as TElPGPUserAttrImageSubpacket).FHeaderVersion;
			this.FImageFormat = (Source as TElPGPUserAttrImageSubpacket).FImageFormat;
			this.FImageData = SBBufferUtils.__Global.CloneArray((Source as TElPGPUserAttrImageSubpacket).FImageData);
			this.FHeaderBytes = SBBufferUtils.__Global.CloneArray((Source as TElPGPUserAttrImageSubpacket).FHeaderBytes);
		}

		public override void AssignTo(object Dest)
		{
			if (!(Dest is TElPGPUserAttrImageSubpacket))
			{
				throw new EElPGPInvalidTypeCastException("Invalid type cast");
			}
			(Dest as TElPGPUserAttrImageSubpacket).Assign(this);
		}

		/// <summary>
		/// True only for another image subpacket with the same format, image bytes and header
		/// bytes; header version is not compared. Lengths are compared before content, so null
		/// against an empty array counts as equal.
		/// </summary>
		public override bool Compare(TElPGPUserAttrSubpacket Source)
		{
			int len;
			bool result = false;
			if (!(Source is TElPGPUserAttrImageSubpacket))
			{
				return result;
			}
			if (this.ImageFormat != (Source as TElPGPUserAttrImageSubpacket).ImageFormat)
			{
				return result;
			}
			len = ((this.FImageData != null) ? this.FImageData.Length : 0);
			if (len != (((Source as TElPGPUserAttrImageSubpacket).FImageData != null) ? (Source as TElPGPUserAttrImageSubpacket).FImageData.Length : 0))
			{
				return result;
			}
			if (len > 0 && !SBBufferUtils.__Global.CompareMem(this.FImageData, 0, (Source as TElPGPUserAttrImageSubpacket).FImageData, 0, len))
			{
				return result;
			}

			len = ((this.FHeaderBytes != null) ? this.FHeaderBytes.Length : 0);
			if (len != (((Source as TElPGPUserAttrImageSubpacket).FHeaderBytes != null) ? (Source as TElPGPUserAttrImageSubpacket).FHeaderBytes.Length : 0))
			{
				return result;
			}
			if (len > 0 && !SBBufferUtils.__Global.CompareMem(this.FHeaderBytes, 0, (Source as TElPGPUserAttrImageSubpacket).FHeaderBytes, 0, len))
			{
				return result;
			}
			result = true;
			return result;
		}

		public byte HeaderVersion
		{
			get
			{
				return this.FHeaderVersion;
			}
			set
			{
				this.FHeaderVersion = value;
			}
		}
		public byte ImageFormat
		{
			get
			{
				return this.FImageFormat;
			}
			set
			{
				this.FImageFormat = value;
			}
		}
		public byte[] ImageData
		{
			get
			{
				return this.FImageData;
			}
			set
			{
				this.SetImageData(value);
			}
		}
	}
}
