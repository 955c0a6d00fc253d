// Written from its callers (Core/SftpComponent.cs and Core/SshSession.cs, absent from every file): the in-memory key
// storage, a list of keys read from and written to a file of public keys, one OpenSSH public-key line each.
using System.IO;

namespace SBSSHKeyStorage
{
	public class TElSSHMemoryKeyStorage : TElSSHCustomKeyStorage
	{
		public TElSSHMemoryKeyStorage(SBBaseClasses.Component AOwner) { }

		/// <summary>Adds the public keys of FileName (lines that do not parse are skipped).</summary>
		public void LoadPublic(string FileName)
		{
			foreach (string Line in File.ReadAllLines(FileName))
			{
				if (Line.Trim().Length == 0 || Line.TrimStart().StartsWith("#"))
					continue;
				byte[] Buf = SBStrUtils.__Global.StrToUTF8(Line.Trim());
				TElSSHKey Key = new TElSSHKey();
				if (Key.LoadPublicKey(Buf, Buf.Length) == 0)
					Add(Key);
			}
		}

		/// <summary>Writes the public keys, one line each.</summary>
		public void SavePublic(string FileName)
		{
			using (FileStream Stream = new FileStream(FileName, FileMode.Create, FileAccess.Write))
				for (int i = 0; i < Count; i++)
					this[i].SavePublicKey(Stream, SBTypes.TSBEOLMarker.emLF);
		}
	}
}
