using System;
using System.IO;
using System.Text;
using SBPGPEntities;

namespace SBPGPKeys
{
	/// <summary>Packet, fingerprint and armor helpers of the key classes (written with them).</summary>
	internal static class PGPKeyHelper
	{
		internal static int MPIBits(byte[] Mpi)
		{
			return Mpi == null || Mpi.Length < 2 ? 0 : (Mpi[0] << 8) | Mpi[1];
		}

		internal static byte[] SHA1(byte[] Data, int Count)
		{
			using (var h = System.Security.Cryptography.SHA1.Create())
				return h.ComputeHash(Data, 0, Count);
		}

		/// <summary>v4 fingerprint: SHA-1 over 0x99, the two-byte body length and the public-key packet body.</summary>
		internal static byte[] Fingerprint(TElPGPPublicKeyEntity Entity)
		{
			TElPGPPublicKeyEntity e = new TElPGPPublicKeyEntity();
			e.Assign(Entity);
			e.FPacketType = 6;
			e.FOldPacket = false;
			MemoryStream ms = new MemoryStream();
			e.Save(ms, null);
			byte[] packet = ms.ToArray();
			int len = BodyLength(packet);
			if (Entity.Version != 4)
				throw new SBPGPExceptions.EElPGPException("Only v4 keys are supported");
			byte[] data = new byte[3 + len];
			data[0] = 0x99;
			data[1] = (byte)(len >> 8);
			data[2] = (byte)len;
			Array.Copy(packet, packet.Length - len, data, 3, len);
			return SHA1(data, data.Length);
		}

		internal static bool CheckSum16(byte[] Data, int Count)
		{
			if (Count < 0)
				return false;
			int sum = 0;
			for (int i = 0; i < Count; i++)
				sum = (sum + Data[i]) & 0xFFFF;
			return Data[Count] == (byte)(sum >> 8) && Data[Count + 1] == (byte)sum;
		}

		internal static byte[] Take(byte[] Data, int Count)
		{
			byte[] r = new byte[Count];
			Array.Copy(Data, r, Count);
			return r;
		}

		internal static byte[] Slice(byte[] Data, int Index, int Count)
		{
			byte[] r = new byte[Count];
			Array.Copy(Data, Index, r, 0, Count);
			return r;
		}

		internal static int Tag(byte[] Packet)
		{
			return (Packet[0] & 0x40) != 0 ? Packet[0] & 0x3F : (Packet[0] >> 2) & 0x0F;
		}

		/// <summary>Reads a packet header at Pos (old or new format, definite length); Pos moves past the packet. Returns the tag.</summary>
		internal static int ReadHeader(byte[] Data, ref int Pos)
		{
			int b = Data[Pos++];
			if ((b & 0x80) == 0)
				throw new SBPGPExceptions.EElPGPInvalidPacketException("Invalid PGP packet");
			int tag, len;
			if ((b & 0x40) != 0)
			{
				tag = b & 0x3F;
				int l = Data[Pos++];
				if (l < 192)
					len = l;
				else if (l < 224)
					len = ((l - 192) << 8) + Data[Pos++] + 192;
				else if (l == 255)
				{
					len = (Data[Pos] << 24) | (Data[Pos + 1] << 16) | (Data[Pos + 2] << 8) | Data[Pos + 3];
					Pos += 4;
				}
				else
					throw new SBPGPExceptions.EElPGPInvalidPacketException("Partial lengths are not allowed in keys");
			}
			else
			{
				tag = (b >> 2) & 0x0F;
				switch (b & 3)
				{
					case 0: len = Data[Pos++]; break;
					case 1: len = (Data[Pos] << 8) | Data[Pos + 1]; Pos += 2; break;
					case 2: len = (Data[Pos] << 24) | (Data[Pos + 1] << 16) | (Data[Pos + 2] << 8) | Data[Pos + 3]; Pos += 4; break;
					default: len = Data.Length - Pos; break;
				}
			}
			if (len < 0 || Pos + len > Data.Length)
				throw new SBPGPExceptions.EElPGPInvalidPacketException("Truncated PGP packet");
			Pos += len;
			return tag;
		}

		/// <summary>Body length of a whole packet with definite length.</summary>
		internal static int BodyLength(byte[] Packet)
		{
			int pos = 0;
			ReadHeader(Packet, ref pos);
			int hdr = 1;
			if ((Packet[0] & 0x40) != 0)
				hdr += Packet[1] < 192 ? 1 : (Packet[1] < 224 ? 2 : 5);
			else
				hdr += new int[] { 1, 2, 4, 0 }[Packet[0] & 3];
			return Packet.Length - hdr;
		}

		/// <summary>The binary data of a stream, ASCII armor (RFC 4880 section 6.2) removed when present.</summary>
		internal static byte[] Dearmor(Stream Stream)
		{
			MemoryStream ms = new MemoryStream();
			Stream.CopyTo(ms);
			byte[] data = ms.ToArray();
			string text = data.Length > 0 && data[0] == (byte)'-' ? Encoding.ASCII.GetString(data) : null;
			if (text == null || !text.StartsWith("-----BEGIN PGP"))
				return data;
			string[] lines = text.Replace("\r", "").Split('\n');
			StringBuilder b64 = new StringBuilder();
			int i = 1;
			while (i < lines.Length && lines[i].Trim() != "")
				i++;
			for (i++; i < lines.Length && !lines[i].StartsWith("-----") && !lines[i].StartsWith("="); i++)
				b64.Append(lines[i].Trim());
			byte[] bin = Convert.FromBase64String(b64.ToString());
			if (i < lines.Length && lines[i].StartsWith("=") && lines[i].Substring(1).Trim() != Convert.ToBase64String(CRC24(bin)))
				throw new SBPGPExceptions.EElPGPException("Armor checksum mismatch");
			return bin;
		}

		internal static byte[] CRC24(byte[] Data)
		{
			int crc = 0xB704CE;
			foreach (byte d in Data)
			{
				crc ^= d << 16;
				for (int i = 0; i < 8; i++)
				{
					crc <<= 1;
					if ((crc & 0x1000000) != 0)
						crc ^= 0x1864CFB;
				}
			}
			return new byte[] { (byte)(crc >> 16), (byte)(crc >> 8), (byte)crc };
		}

		/// <summary>Writes Data, armored under the given type with the headers when Type is set.</summary>
		internal static void Write(Stream Stream, byte[] Data, string Type, SBStringList.TElStringList Headers, string Boundary)
		{
			if (Type == null)
			{
				Stream.Write(Data, 0, Data.Length);
				return;
			}
			if (!string.IsNullOrEmpty(Boundary))
				Type = Boundary;
			StringBuilder sb = new StringBuilder();
			sb.Append("-----BEGIN ").Append(Type).Append("-----\r\n");
			for (int i = 0; Headers != null && i < Headers.Count; i++)
				if (Headers[i] != "")
					sb.Append(Headers[i]).Append("\r\n");
			sb.Append("\r\n");
			string b64 = Convert.ToBase64String(Data);
			for (int i = 0; i < b64.Length; i += 64)
				sb.Append(b64.Substring(i, Math.Min(64, b64.Length - i))).Append("\r\n");
			sb.Append("=").Append(Convert.ToBase64String(CRC24(Data))).Append("\r\n");
			sb.Append("-----END ").Append(Type).Append("-----\r\n");
			byte[] bytes = Encoding.ASCII.GetBytes(sb.ToString());
			Stream.Write(bytes, 0, bytes.Length);
		}
	}
}
