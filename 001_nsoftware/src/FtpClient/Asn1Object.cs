/*
 * Decodes ASN.1 tag-length-value elements from byte buffers, possibly across several calls, and
 * re-encodes them through an AsnNode. Decode drives it: DecodeHeader reads the tag and length,
 * DecodeContent captures the content bytes, and FinishDecoding consumes any end-of-contents pair
 * and records where the element ended. When data runs short, a stage returns the offset it reached
 * without setting its flag. Calling Decode again with a longer buffer then resumes from
 * HeaderComplete and IsComplete. Subclasses override DecodeContent, OnDecoded and EncodeTo, and
 * OidNames is a static table from attribute OIDs to short names.
 */
using System;
using System.Collections;
namespace FtpClient
{
	internal class Asn1Object
	{
		public const int TypeMismatchCode = 222;
		internal int ExpectedTag = 5;
		internal byte[] Content = new byte[0];
		/// <summary>
		/// Tag byte plus length octets, assigned only when a definite-length header completes.
		/// </summary>
		internal int HeaderLength;
		internal int Tag;
		internal int ContentLength;
		internal bool IsIndefinite;
		internal bool CheckTag = true;
		internal bool Valid = true;
		internal bool HeaderComplete;
		/// <summary>
		/// Once IsComplete is true, Decode returns at once, so an instance decodes a single
		/// element.
		/// </summary>
		internal bool IsComplete;
		private int startOffset;
		private int endOffset;
		public static Hashtable OidNames;
		static Asn1Object()
		{
			OidNames = new Hashtable();
			ArrayUtil._oJH(OidNames, "1.2.840.113549.1.9.1", "E");
			ArrayUtil._oJH(OidNames, "2.5.4.3", "CN");
			ArrayUtil._oJH(OidNames, "2.5.4.6", "C");
			ArrayUtil._oJH(OidNames, "2.5.4.7", "L");
			ArrayUtil._oJH(OidNames, "2.5.4.8", "S");
			ArrayUtil._oJH(OidNames, "2.5.4.9", "STREET");
			ArrayUtil._oJH(OidNames, "2.5.4.10", "O");
			ArrayUtil._oJH(OidNames, "2.5.4.11", "OU");
			ArrayUtil._oJH(OidNames, "2.5.4.12", "T");
			ArrayUtil._oJH(OidNames, "2.5.4.17", "PostalCode");
			ArrayUtil._oJH(OidNames, "2.5.4.20", "Phone");
			ArrayUtil._oJH(OidNames, "2.5.4.4", "SN");
			ArrayUtil._oJH(OidNames, "2.5.4.42", "G");
			ArrayUtil._oJH(OidNames, "2.5.4.43", "I");
			ArrayUtil._oJH(OidNames, "0.9.2342.19200300.100.1.25", "DC");
			ArrayUtil._oJH(OidNames, "0.9.2342.19200300.100.1.1", "UID");
			ArrayUtil._oJH(OidNames, "2.5.4.5", "SERIALNUMBER");
		}
		public static string LookupOidName(string oid)
		{
			return (string) ArrayUtil._gnH(OidNames, oid);
		}
		/// <summary>
		/// Decodes a whole element in one call without the resume state: byte 0 becomes ExpectedTag
		/// and all bytes after the length octets become Content. A long-form length byte such as
		/// 0x82 skips 2 + 2 = 4 header bytes; Content is sized from data.Length, not from the
		/// encoded length.
		/// </summary>
		public void DecodeTlv(byte[] data)
		{
			this.SetValid(true);
			this.SetExpectedTag((data[0] & 65535) & 255);
			int lengthByte = (data[1] & 65535) & 255;
			if (lengthByte < 128)
			{
				this.Content = StringUtil._U8H(data, 2, data.Length - 2);
				return;
			}
			int lengthBytes = lengthByte & 127;
			this.Content = StringUtil._U8H(data, 2 + lengthBytes, data.Length - 2 - lengthBytes);
		}
		public void SetExpectedTag(int tag)
		{
			this.ExpectedTag = tag;
		}
		public void SetCheckTag(bool value)
		{
			this.CheckTag = value;
		}
		public void SetValid(bool value)
		{
			this.Valid = value;
		}
		public bool IsValid()
		{
			return this.Valid;
		}
		public virtual void EncodeTo(AsnNode encoder)
		{
			encoder._70h(this.Content, this.ExpectedTag);
		}
		public void DecodeAll(byte[] data)
		{
			this.Decode(data, 0);
			if (!this.IsComplete)
			{
				throw new OAuthException(447, "No more data.");
			}
		}
		public virtual int Decode(byte[] data, int offset)
		{
			if (this.IsComplete)
			{
				return offset;
			}
			if (!this.HeaderComplete)
			{
				this.startOffset = offset;
				offset = this.DecodeHeader(data, offset);
				if (!this.HeaderComplete)
				{
					return offset;
				}
				// A zero definite length completes here, skipping the tag check, DecodeContent and
				// OnDecoded; e.g. 05 00 ends at this point.
				if (!this.IsIndefinite && this.ContentLength == 0)
				{
					this.IsComplete = true;
					this.endOffset = offset;
					return offset;
				}
				if (this.CheckTag)
				{
					this.CheckTagMatch();
				}
			}
			offset = this.DecodeContent(data, offset);
			if (this.IsComplete)
			{
				this.OnDecoded();
			}
			return offset;
		}
		/// <summary>
		/// If fewer than ContentLength bytes remain, offset comes back unchanged and nothing is
		/// marked, so the next Decode retries from the content start.
		/// </summary>
		protected internal virtual int DecodeContent(byte[] data, int offset)
		{
			if (this.IsIndefinite)
			{
				throw new OAuthException(702, "Not implemented.");
			}
			if (this.HeaderComplete && offset + this.ContentLength <= data.Length)
			{
				this.Content = StringUtil._U8H(data, offset, this.ContentLength);
				offset += this.ContentLength;
				this.IsComplete = true;
			}
			else
			{
				return offset;
			}
			offset = this.FinishDecoding(data, offset);
			return offset;
		}
		protected internal virtual void OnDecoded()
		{
		}
		protected internal void AppendContent(byte[] data, int offset, int length)
		{
			byte[] combined = new byte[this.Content.Length + length];
			Array.Copy(this.Content, 0, combined, 0, this.Content.Length);
			Array.Copy(data, offset, combined, this.Content.Length, length);
			this.Content = combined;
		}
		public byte[] ExtractRaw(byte[] data)
		{
			return StringUtil._U8H(data, this.startOffset, this.endOffset - this.startOffset);
		}
		public int DecodeHeader(byte[] data, int offset)
		{
			if (data.Length - offset < 2)
			{
				return offset;
			}
			this.Tag = this.ReadByte(data, offset++);
			int headerLength = 1;
			if ((this.Tag & 31) == 31)
			{
				throw new OAuthException(305, "Unsupported version.");
			}
			int lengthByte = this.ReadByte(data, offset++);
			headerLength++;
			// A 00 00 pair, the end-of-contents marker, is reported complete without setting
			// HeaderComplete.
			this.IsComplete = (this.Tag & -33) == 0 && (lengthByte & -33) == 0;
			if (this.IsComplete)
			{
				return offset;
			}
			// Long form: the low seven bits count up to four big-endian length bytes; e.g. 30 82
			// 01 F4 gives ContentLength 500 and HeaderLength 4.
			if ((lengthByte & 128) > 0)
			{
				lengthByte = (byte) (lengthByte & -129);
				this.IsIndefinite = lengthByte == 0;
				if (this.IsIndefinite)
				{
					this.HeaderComplete = true;
					return offset;
				}
				if (lengthByte > 4)
				{
					throw new OAuthException(446, "Error decoding.");
				}
				this.ContentLength = 0;
				// Returning offset - 2 points back at the tag, so the whole header is read again
				// on the next call.
				if (offset + lengthByte > data.Length)
				{
					return offset - 2;
				}
				for (int index = 0; index < lengthByte; index++)
				{
					this.ContentLength = (this.ContentLength << 8) | this.ReadByte(data, offset++);
					headerLength++;
				}
			}
			else
			{
				this.ContentLength = lengthByte;
			}
			this.HeaderComplete = true;
			this.HeaderLength = headerLength;
			return offset;
		}
		protected internal int ReadByte(byte[] data, int offset)
		{
			return (data[offset] & 65535) & 255;
		}
		public virtual byte[] GetEncoded()
		{
			return this.Encode()._Jjb;
		}
		public EncodedBlock Encode()
		{
			AsnNode encoder = new AsnNode();
			this.EncodeTo(encoder);
			return encoder._cIF();
		}
		/// <summary>
		/// Bit 0x20 is cleared on both sides, so primitive and constructed forms of a tag match,
		/// e.g. expected 0x30 with found 0x10.
		/// </summary>
		protected internal void CheckTagMatch()
		{
			if ((this.Tag & -33) != (this.ExpectedTag & -33))
			{
				throw new OAuthException(TypeMismatchCode, "ASN type mismatch. Expected: " + this.ExpectedTag.ToString() + " Found: " + this.Tag.ToString());
			}
		}
		public void AdoptDecodedTag()
		{
			this.ExpectedTag = this.Tag;
		}
		/// <summary>
		/// Indefinite forms need 00 00 at offset and step over it; with under two bytes left it
		/// returns without completing, and any other bytes throw 446.
		/// </summary>
		public int FinishDecoding(byte[] data, int offset)
		{
			if (this.IsIndefinite)
			{
				if (offset + 1 >= data.Length)
				{
					return offset;
				}
				if (this.ReadByte(data, offset) == 0 && this.ReadByte(data, offset + 1) == 0)
				{
					offset += 2;
				}
				else
				{
					throw new OAuthException(446, "Error decoding.");
				}
			}
			this.IsComplete = true;
			this.endOffset = offset;
			return offset;
		}
		/// <summary>
		/// Definite form: true while offset is before startOffset + HeaderLength + ContentLength,
		/// e.g. 10 + 2 + 5 = 17.
		/// </summary>
		public bool HasMoreElements(byte[] data, int offset)
		{
			if (this.IsIndefinite)
			{
				return offset + 1 < data.Length && !((data[offset] & 65535) == 0 && (data[offset + 1] & 65535) == 0);
			}
			return offset < this.startOffset + this.HeaderLength + this.ContentLength;
		}
	}
}
