using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

// Written from the callers (Core.UserManagerCore): the user-file format of the absent SBUsers unit, which the first commit
// shows nowhere. Choices made here:
// - one user (GetData/SetData): its fields in a fixed order, strings as UTF-8 with a length, byte arrays with a length (-1 = none);
// - the file: the text "USERLIST", a version byte (1), a flag byte (0 = plain, 1 = password-protected), then the body
//   (user count and each user's data with its length);
// - with a password: PBKDF2-HMAC-SHA256 (16-byte salt, 10000 rounds) gives an AES-256 key and an HMAC-SHA256 key; the body is
//   AES-256-CBC with PKCS#7 padding under a 16-byte IV; salt, IV, ciphertext length, ciphertext and the HMAC over
//   salt..ciphertext follow the flag. A wrong password or any damage raises EElUserStorageError.
namespace SBUsers
{
	public partial class TElUniversalUser
	{
		public string AuthRealm = "";

		public TElUniversalUser() : this("")
		{
		}

		/// <summary>Pascal-style two-call form: a Data shorter than needed only gets Size set to the length needed.</summary>
		public void GetData(ref byte[] Data, ref int Size)
		{
			MemoryStream ms = new MemoryStream();
			BinaryWriter w = new BinaryWriter(ms, Encoding.UTF8);
			w.Write(FName ?? ""); w.Write(FPassword ?? ""); w.Write(FSalt ?? ""); w.Write(FUseSaltedPasswords);
			w.Write(Email ?? ""); w.Write(BasePath ?? ""); w.Write(Comment ?? ""); w.Write(AuthRealm ?? "");
			w.Write(OutgoingSpeedLimit); w.Write(IncomingSpeedLimit); w.Write(HashAlgorithm);
			w.Write(OTPValue); w.Write(PasswordLen); w.Write(OTPAlgorithm);
			WriteBytes(w, Cert); WriteBytes(w, KeySecret); WriteBytes(w, SSHKey);
			w.Flush();
			byte[] buf = ms.ToArray();
			if (Data != null && Data.Length >= buf.Length)
				Array.Copy(buf, Data, buf.Length);
			Size = buf.Length;
		}

		public void SetData(byte[] Data, int Size)
		{
			try
			{
				BinaryReader r = new BinaryReader(new MemoryStream(Data ?? new byte[0], 0, Size), Encoding.UTF8);
				FName = r.ReadString(); FPassword = r.ReadString(); FSalt = r.ReadString(); FUseSaltedPasswords = r.ReadBoolean();
				Email = r.ReadString(); BasePath = r.ReadString(); Comment = r.ReadString(); AuthRealm = r.ReadString();
				OutgoingSpeedLimit = r.ReadInt32(); IncomingSpeedLimit = r.ReadInt32(); HashAlgorithm = r.ReadInt32();
				OTPValue = r.ReadInt32(); PasswordLen = r.ReadInt32(); OTPAlgorithm = r.ReadInt32();
				Cert = ReadBytes(r); KeySecret = ReadBytes(r); SSHKey = ReadBytes(r);
			}
			catch (Exception)
			{
				throw new EElUserStorageError("Invalid user data");
			}
		}

		internal static void WriteBytes(BinaryWriter w, byte[] b)
		{
			w.Write(b == null ? -1 : b.Length);
			if (b != null) w.Write(b);
		}

		internal static byte[] ReadBytes(BinaryReader r)
		{
			int n = r.ReadInt32();
			if (n < -1 || n > r.BaseStream.Length - r.BaseStream.Position) throw new EndOfStreamException();
			return n < 0 ? null : r.ReadBytes(n);
		}
	}

	public partial class TElUniversalUsers
	{
		private static readonly byte[] FileMagic = Encoding.ASCII.GetBytes("USERLIST");

		public string FileName = "";
		public string FilePassword = "";

		public void Save()
		{
			using (FileStream f = new FileStream(FileName, FileMode.Create, FileAccess.Write))
				SaveToStream(f, FilePassword);
		}

		public void Load()
		{
			using (FileStream f = new FileStream(FileName, FileMode.Open, FileAccess.Read))
				LoadFromStream(f, FilePassword);
		}

		public void LoadFromStream(Stream Stream)
		{
			LoadFromStream(Stream, FilePassword);
		}

		public void SaveToStream(Stream Stream, string Password)
		{
			MemoryStream body = new MemoryStream();
			BinaryWriter w = new BinaryWriter(body);
			w.Write(Count);
			for (int i = 0; i < Count; i++)
			{
				byte[] data = null;
				int size = 0;
				this[i].GetData(ref data, ref size);
				data = new byte[size];
				this[i].GetData(ref data, ref size);
				TElUniversalUser.WriteBytes(w, data);
			}
			w.Flush();
			BinaryWriter o = new BinaryWriter(Stream);
			o.Write(FileMagic); o.Write((byte)1);
			if (string.IsNullOrEmpty(Password))
			{
				o.Write((byte)0); o.Write(body.ToArray());
			}
			else
			{
				byte[] salt = new byte[16], iv = new byte[16];
				using (RandomNumberGenerator rng = RandomNumberGenerator.Create()) { rng.GetBytes(salt); rng.GetBytes(iv); }
				byte[] encKey, macKey;
				DeriveKeys(Password, salt, out encKey, out macKey);
				byte[] ct;
				using (Aes aes = Aes.Create())
				using (ICryptoTransform t = aes.CreateEncryptor(encKey, iv))
					ct = t.TransformFinalBlock(body.ToArray(), 0, (int)body.Length);
				MemoryStream prot = new MemoryStream();
				BinaryWriter p = new BinaryWriter(prot);
				p.Write(salt); p.Write(iv); p.Write(ct.Length); p.Write(ct); p.Flush();
				byte[] mac;
				using (HMACSHA256 h = new HMACSHA256(macKey)) mac = h.ComputeHash(prot.ToArray());
				o.Write((byte)1); o.Write(prot.ToArray()); o.Write(mac);
			}
			o.Flush();
		}

		public void LoadFromStream(Stream Stream, string Password)
		{
			byte[] body;
			try
			{
				BinaryReader r = new BinaryReader(Stream);
				byte[] magic = r.ReadBytes(FileMagic.Length);
				if (!SBBufferUtils.__Global.CompareContent(magic, FileMagic) || r.ReadByte() != 1)
					throw new EElUserStorageError("Invalid user file");
				if (r.ReadByte() == 0)
				{
					MemoryStream rest = new MemoryStream();
					Stream.CopyTo(rest);
					body = rest.ToArray();
				}
				else
				{
					byte[] salt = r.ReadBytes(16), iv = r.ReadBytes(16);
					int n = r.ReadInt32();
					if (n < 0 || iv.Length != 16) throw new EndOfStreamException();
					byte[] ct = r.ReadBytes(n), mac = r.ReadBytes(32);
					byte[] encKey, macKey;
					DeriveKeys(Password ?? "", salt, out encKey, out macKey);
					MemoryStream prot = new MemoryStream();
					BinaryWriter p = new BinaryWriter(prot);
					p.Write(salt); p.Write(iv); p.Write(n); p.Write(ct); p.Flush();
					byte[] check;
					using (HMACSHA256 h = new HMACSHA256(macKey)) check = h.ComputeHash(prot.ToArray());
					if (!SBBufferUtils.__Global.CompareContent(check, mac))
						throw new EElUserStorageError("Invalid password or corrupted user file");
					using (Aes aes = Aes.Create())
					using (ICryptoTransform t = aes.CreateDecryptor(encKey, iv))
						body = t.TransformFinalBlock(ct, 0, ct.Length);
				}
			}
			catch (EElUserStorageError)
			{
				throw;
			}
			catch (Exception)
			{
				throw new EElUserStorageError("Invalid user file");
			}
			try
			{
				BinaryReader b = new BinaryReader(new MemoryStream(body));
				int count = b.ReadInt32();
				if (count < 0) throw new EndOfStreamException();
				for (int i = 0; i < count; i++)
				{
					byte[] data = TElUniversalUser.ReadBytes(b);
					TElUniversalUser user = new TElUniversalUser();
					user.SetData(data, data == null ? 0 : data.Length);
					if (string.IsNullOrEmpty(user.AuthRealm))
						user.AuthRealm = FAuthRealm;
					AddUser(user);
				}
			}
			catch (EElUserStorageError)
			{
				throw;
			}
			catch (Exception)
			{
				throw new EElUserStorageError("Invalid user file");
			}
		}

		private static void DeriveKeys(string Password, byte[] Salt, out byte[] EncKey, out byte[] MacKey)
		{
#pragma warning disable SYSLIB0060 // net10 marks the constructor obsolete; net48 has no static Pbkdf2
			using (Rfc2898DeriveBytes kdf = new Rfc2898DeriveBytes(Encoding.UTF8.GetBytes(Password), Salt, 10000, HashAlgorithmName.SHA256))
			{
				EncKey = kdf.GetBytes(32);
				MacKey = kdf.GetBytes(32);
			}
		}
	}
}
