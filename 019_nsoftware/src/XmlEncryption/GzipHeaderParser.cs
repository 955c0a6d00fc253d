/*
 * Walks a gzip header as a StreamStateMachine. Each state sets how many bytes the next field
 * needs, OnChunk receives them, and setting the count to 0 ends the header. The order is the magic
 * and method bytes, the flag byte, and six fixed bytes. Then come the optional fields the flags
 * announce: extra field (4), file name (8), comment (16) and header CRC (2). Only the flags and
 * the extra-field length are read; other contents are skipped.
 */
using System.ComponentModel.Design;

namespace XmlEncryption
{
	internal sealed class GzipHeaderParser : StreamStateMachine
	{
		internal int flags = 0;
		/// <summary>
		/// States: 100 magic and method, 110 flags, 120 fixed bytes, 130 extra length, 131 extra
		/// data, 140 name, 150 comment, 160 header CRC.
		/// </summary>
		internal int state = 100;
		internal ByteBuffer buffer = new ByteBuffer();
		public GzipHeaderParser()
		{
			this.SetBytesNeeded(3);
			this.state = 100;
		}
		public override void OnChunk(byte[] data, int offset, int count)
		{
			switch (this.state)
			{
			case 100:
                this.state = 110;
                SetBytesNeeded(1);
				break;
			case 110:
				// The flag bits decide which optional states follow.
				this.flags = ((int)data[offset]);
				this.state = 120;
				// Modification time, extra flags and OS byte, passed over unread.
				this.SetBytesNeeded(6);
				break;
			case 120:
				if ((this.flags & 4) != 0)
				{
					this.state = 130;
					this.SetBytesNeeded(2);
				}
				else
				{
					if ((this.flags & 8) != 0)
					{
						this.state = 140;
						this.SetBytesNeeded(1);
					}
					else
					{
						if ((this.flags & 16) != 0)
						{
							this.state = 150;
							this.SetBytesNeeded(1);
						}
						else
						{
							if ((this.flags & 2) != 0)
							{
								this.state = 160;
								this.SetBytesNeeded(2);
							}
							else
							{
								this.SetBytesNeeded(0);
							}
						}
					}
				}
				break;
			case 130:
			{
				int low = (int)(data[offset] & 255);
				int high = (int)(data[offset + 1] & 255);
				// Little-endian: bytes 0x10 and 0x02 give 16 + 512 = 528 bytes of extra data.
				int extraLength = low + (high << 8);
				// A zero-length extra field moves straight to the next optional field.
				if (extraLength > 0)
				{
					this.state = 131;
					this.SetBytesNeeded(extraLength);
				}
				else
				{
					if ((this.flags & 8) != 0)
					{
						this.state = 140;
						this.SetBytesNeeded(1);
					}
					else
					{
						if ((this.flags & 16) != 0)
						{
							this.state = 150;
							this.SetBytesNeeded(1);
						}
						else
						{
							if ((this.flags & 2) != 0)
							{
								this.state = 160;
								this.SetBytesNeeded(2);
							}
							else
							{
								this.SetBytesNeeded(0);
							}
						}
					}
				}
				break;
			}
			case 131:
				this.SetBytesNeeded(0);
				if ((this.flags & 8) != 0)
				{
					this.state = 140;
					this.SetBytesNeeded(1);
				}
				else
				{
					if ((this.flags & 16) != 0)
					{
						this.state = 150;
						this.SetBytesNeeded(1);
					}
					else
					{
						if ((this.flags & 2) != 0)
						{
							this.state = 160;
							this.SetBytesNeeded(2);
						}
						else
						{
							this.SetBytesNeeded(0);
						}
					}
				}
				break;
			case 140:
			{
				// The name arrives one byte per call until its zero terminator; until then the
				// state stays 140 and one more byte is asked for.
				byte nameByte = (byte)(data[offset] & 255);
				if (nameByte == 0)
				{
					if ((this.flags & 16) != 0)
					{
						this.state = 150;
						this.SetBytesNeeded(1);
					}
					else
					{
						if ((this.flags & 2) != 0)
						{
							this.state = 160;
							this.SetBytesNeeded(2);
						}
						else
						{
							this.SetBytesNeeded(0);
						}
					}
				}
				break;
			}
			case 150:
			{
				byte commentByte = (byte)(data[offset] & 255);
				// The comment is read the same way, byte by byte, until its zero terminator.
				if (commentByte == 0)
				{
					if ((this.flags & 2) != 0)
					{
						this.state = 160;
						this.SetBytesNeeded(2);
					}
					else
					{
						this.SetBytesNeeded(0);
					}
				}
				break;
			}
			case 160:
				this.SetBytesNeeded(0);
				break;
			}
		}
	}
}
