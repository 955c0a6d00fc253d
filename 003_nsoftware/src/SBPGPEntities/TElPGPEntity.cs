using System;
using System.IO;
using SBPGPExceptions;

// The packet base of SBPGPEntities (absent from the first commit), written from its first-commit subclasses (body in
// FBuffer, BodyLoaded after reading, BeforeSave filling FInternalBuffer, IsValidType, Assign/AssignTo) and callers
// (FOnRead/FOnWrite, Load/Save(null, null), LoadFromStream, OldPacket). Packet framing as RFC 4880 section 4.2:
// old-format and new-format headers, new-format partial body lengths.
namespace SBPGPEntities
{
	/// <summary>Reads up to Count bytes into Buffer at Index; returns how many were read, 0 at the end of data.</summary>
	public delegate int TSBPGPReadEvent(object Sender, byte[] Buffer, int Index, int Count);

	/// <summary>Writes Count bytes of Buffer from Index.</summary>
	public delegate void TSBPGPWriteEvent(object Sender, byte[] Buffer, int Index, int Count);

	public class TElPGPEntity : SBBaseClasses.TSBDisposableBase
	{
		protected internal byte FPacketType;
		/// <summary>The packet body as read.</summary>
		protected internal byte[] FBuffer;
		/// <summary>The packet body to write, filled by BeforeSave.</summary>
		protected internal byte[] FInternalBuffer;
		protected internal bool FOldPacket;
		protected internal TSBPGPReadEvent FOnRead;
		protected internal TSBPGPWriteEvent FOnWrite;

		protected internal virtual bool IsValidType(byte PacketType)
		{
			return PacketType == FPacketType;
		}

		protected internal virtual void BodyLoaded()
		{
		}

		protected internal virtual void BeforeSave()
		{
		}

		/// <summary>Reads one packet: from Stream when given, else through FOnRead. A type the class does not take
		/// raises EElPGPInvalidPacketTypeException; a header or body cut short raises EElPGPInvalidPacketException.</summary>
		public void Load(Stream Stream, object Reserved)
		{
			Func<byte[], int, int, int> read;
			if (Stream != null)
				read = (b, i, c) => Stream.Read(b, i, c);
			else if (FOnRead != null)
				read = (b, i, c) => FOnRead(this, b, i, c);
			else
				throw new EElPGPInvalidOperationException("No data source");
			int tag = ReadByte(read);
			if ((tag & 0x80) == 0)
				throw new EElPGPInvalidPacketException("Invalid PGP packet");
			MemoryStream body = new MemoryStream();
			byte type;
			if ((tag & 0x40) != 0)
			{
				type = (byte)(tag & 0x3F);
				CheckType(type);
				bool partial;
				do
				{
					int first = ReadByte(read);
					long len;
					partial = false;
					if (first < 192)
						len = first;
					else if (first < 224)
						len = ((first - 192) << 8) + ReadByte(read) + 192;
					else if (first == 255)
						len = ReadLength(read, 4);
					else
					{
						len = 1L << (first & 0x1F);
						partial = true;
					}
					CopyBody(read, body, len);
				}
				while (partial);
			}
			else
			{
				type = (byte)((tag >> 2) & 0x0F);
				CheckType(type);
				int lenType = tag & 3;
				if (lenType == 3)
					CopyBody(read, body, -1);
				else
					CopyBody(read, body, ReadLength(read, 1 << lenType));
			}
			FPacketType = type;
			FOldPacket = (tag & 0x40) == 0;
			FBuffer = body.ToArray();
			BodyLoaded();
		}

		public void LoadFromStream(Stream Stream)
		{
			Load(Stream, null);
		}

		/// <summary>Writes the packet (header and the body BeforeSave builds) to Stream when given, else through
		/// FOnWrite. Old-format headers when OldPacket is set (types below 16), new-format ones otherwise.</summary>
		public void Save(Stream Stream, object Reserved)
		{
			BeforeSave();
			int len = (FInternalBuffer == null) ? 0 : FInternalBuffer.Length;
			MemoryStream header = new MemoryStream();
			if (FOldPacket && FPacketType < 16)
			{
				int lenType = len < 0x100 ? 0 : (len < 0x10000 ? 1 : 2);
				header.WriteByte((byte)(0x80 | (FPacketType << 2) | lenType));
				for (int i = (1 << lenType) - 1; i >= 0; i--)
					header.WriteByte((byte)(len >> (8 * i)));
			}
			else
			{
				header.WriteByte((byte)(0xC0 | FPacketType));
				if (len < 192)
					header.WriteByte((byte)len);
				else if (len < 8384)
				{
					header.WriteByte((byte)(((len - 192) >> 8) + 192));
					header.WriteByte((byte)(len - 192));
				}
				else
				{
					header.WriteByte(255);
					for (int i = 3; i >= 0; i--)
						header.WriteByte((byte)(len >> (8 * i)));
				}
			}
			byte[] h = header.ToArray();
			if (Stream != null)
			{
				Stream.Write(h, 0, h.Length);
				if (len > 0)
					Stream.Write(FInternalBuffer, 0, len);
			}
			else if (FOnWrite != null)
			{
				FOnWrite(this, h, 0, h.Length);
				if (len > 0)
					FOnWrite(this, FInternalBuffer, 0, len);
			}
			else
				throw new EElPGPInvalidOperationException("No data destination");
		}

		public virtual void Assign(object Source)
		{
			if (Source is TElPGPEntity)
			{
				FPacketType = (Source as TElPGPEntity).FPacketType;
				FOldPacket = (Source as TElPGPEntity).FOldPacket;
			}
		}

		public virtual void AssignTo(object Dest)
		{
			if (Dest is TElPGPEntity)
				(Dest as TElPGPEntity).Assign(this);
		}

		public override void Destroy()
		{
			SBUtils.__Global.ReleaseArray(ref FBuffer);
			SBUtils.__Global.ReleaseArray(ref FInternalBuffer);
			base.Destroy();
		}

		public byte PacketType
		{
			get { return FPacketType; }
		}

		public bool OldPacket
		{
			get { return FOldPacket; }
			set { FOldPacket = value; }
		}

		private void CheckType(byte Type)
		{
			if (!IsValidType(Type))
				throw new EElPGPInvalidPacketTypeException("Invalid packet type");
		}

		private static int ReadByte(Func<byte[], int, int, int> Read)
		{
			byte[] b = new byte[1];
			if (Read(b, 0, 1) != 1)
				throw new EElPGPInvalidPacketException("Invalid PGP packet");
			return b[0];
		}

		private static long ReadLength(Func<byte[], int, int, int> Read, int Size)
		{
			long result = 0;
			for (int i = 0; i < Size; i++)
				result = (result << 8) | (uint)ReadByte(Read);
			return result;
		}

		/// <summary>Copies Length body bytes (to the end of data when negative); fewer bytes than announced is an
		/// invalid packet.</summary>
		private static void CopyBody(Func<byte[], int, int, int> Read, MemoryStream Body, long Length)
		{
			byte[] buf = new byte[65536];
			while (Length != 0)
			{
				int want = (Length < 0 || Length > buf.Length) ? buf.Length : (int)Length;
				int got = Read(buf, 0, want);
				if (got <= 0)
				{
					if (Length < 0)
						return;
					throw new EElPGPInvalidPacketException("Invalid PGP packet");
				}
				Body.Write(buf, 0, got);
				if (Length > 0)
					Length -= got;
			}
		}
	}
}
