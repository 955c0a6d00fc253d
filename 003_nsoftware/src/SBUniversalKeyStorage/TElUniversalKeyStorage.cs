// Absent from the first commit, written from its callers (CryptoKeyStorage's engine Core.Pkcs11KeyStorage): the key
// storage. It holds copies of the key materials added to it. A storage is opened in memory (Open(), CreateNew(false)) or on a
// file (Open(ID), CreateNew(true, ID)); Commit writes a file storage back. The first-commit context class works over a
// provider's key container, whose built-in file form is not in the build, so the file is written here from the callers:
// records of (algorithm, key ID, the key's own Save form), each length-prefixed, after a "SBKEYSTORAGE1" header: public-key
// materials (RSA, DSA, EC, EdDSA ...) and symmetric keys (the key value); other key materials raise "Unsupported key type" on
// Commit. A provider-backed open (CryptoProvider set: the PKCS#11 path) raises "Cryptoprovider not found": no such provider is built.
using System;
using System.Collections.Generic;
using System.IO;
using SBCustomCrypto;
using SBPublicKeyCrypto;

namespace SBUniversalKeyStorage
{
	public class TElUniversalKeyStorage : SBBaseClasses.TSBDisposableBase
	{
		static readonly byte[] FileHeader = System.Text.Encoding.ASCII.GetBytes("SBKEYSTORAGE1");

		readonly List<TElKeyMaterial> FKeys = new List<TElKeyMaterial>();
		bool FOpened;
		bool FPersistent;
		string FID = "";

		public TElUniversalKeyStorage() : base()
		{
		}

		public SBCryptoProv.TElCustomCryptoProvider CryptoProvider { get; set; }

		public bool Opened { get { return FOpened; } }

		public int KeyCount
		{
			get
			{
				CheckOpened();
				return FKeys.Count;
			}
		}

		public TElKeyMaterial this[int Index]
		{
			get
			{
				CheckOpened();
				return FKeys[Index];
			}
		}

		void CheckOpened()
		{
			if (!FOpened)
				throw new EElUniversalKeyStorageError(__Global.SStorageNotOpen);
		}

		void CheckClosed()
		{
			if (FOpened)
				throw new EElUniversalKeyStorageError(__Global.SStorageAlreadyOpen);
		}

		public void CreateNew(bool Persistent)
		{
			CreateNew(Persistent, "");
		}

		public void CreateNew(bool Persistent, string ID)
		{
			CheckClosed();
			FPersistent = Persistent;
			FID = ID ?? "";
			FKeys.Clear();
			FOpened = true;
		}

		public void Open()
		{
			CheckClosed();
			if (CryptoProvider != null)
				throw new EElUniversalKeyStorageError(__Global.SCryptoProviderNotFound);
			FPersistent = false;
			FID = "";
			FOpened = true;
		}

		public void Open(string ID)
		{
			CheckClosed();
			byte[] data = File.ReadAllBytes(ID);
			List<TElKeyMaterial> keys = Parse(data);
			FKeys.Clear();
			FKeys.AddRange(keys);
			FPersistent = true;
			FID = ID;
			FOpened = true;
		}

		public void Refresh()
		{
			CheckOpened();
		}

		public void Commit()
		{
			CheckOpened();
			if (!FPersistent)
				return;
			MemoryStream ms = new MemoryStream();
			ms.Write(FileHeader, 0, FileHeader.Length);
			BinaryWriter w = new BinaryWriter(ms);
			foreach (TElKeyMaterial key in FKeys)
			{
				if (!(key is TElPublicKeyMaterial) && !(key is SBSymmetricCrypto.TElSymmetricKeyMaterial))
					throw new EElUniversalKeyStorageError(__Global.ERROR_KS_UNSUPPORTED_KEY_TYPE, __Global.SUnsupportedKeyType);
				MemoryStream body = new MemoryStream();
				key.Save(body);
				byte[] id = key.KeyID ?? new byte[0];
				w.Write(key.Algorithm);
				w.Write(id.Length);
				w.Write(id);
				w.Write((int)body.Length);
				w.Write(body.ToArray());
			}
			w.Flush();
			File.WriteAllBytes(FID, ms.ToArray());
		}

		public void Close()
		{
			ClearKeys();
			FOpened = false;
		}

		static List<TElKeyMaterial> Parse(byte[] Data)
		{
			for (int i = 0; i < FileHeader.Length; i++)
				if (Data.Length <= i || Data[i] != FileHeader[i])
					throw new EElUniversalKeyStorageError(__Global.ERROR_KS_OBJECT_NOT_FOUND, "Not a key storage file");
			List<TElKeyMaterial> keys = new List<TElKeyMaterial>();
			BinaryReader r = new BinaryReader(new MemoryStream(Data, FileHeader.Length, Data.Length - FileHeader.Length));
			TElPublicKeyCryptoFactory factory = new TElPublicKeyCryptoFactory();
			try
			{
				while (r.BaseStream.Position < r.BaseStream.Length)
				{
					int algorithm = r.ReadInt32();
					byte[] id = r.ReadBytes(r.ReadInt32());
					byte[] body = r.ReadBytes(r.ReadInt32());
					TElKeyMaterial key;
					if (SBConstants.__Global.IsSymmetricKeyAlgorithm(algorithm))
					{
						key = new SBSymmetricCrypto.TElSymmetricKeyMaterial(algorithm);
						((SBSymmetricCrypto.TElSymmetricKeyMaterial)key).Load(body, 0, body.Length);
					}
					else
					{
						key = factory.CreateKeyInstance(algorithm);
						if (key == null)
							throw new EElUniversalKeyStorageError(__Global.ERROR_KS_UNSUPPORTED_KEY_TYPE, __Global.SUnsupportedKeyType);
						key.Load(new MemoryStream(body), body.Length);
					}
					key.KeyID = id;
					keys.Add(key);
				}
			}
			catch (EndOfStreamException)
			{
				throw new EElUniversalKeyStorageError(__Global.ERROR_KS_OBJECT_NOT_FOUND, "Not a key storage file");
			}
			finally
			{
				factory.Free();
			}
			return keys;
		}

		/// <summary>Adds a copy of Key (its secret part only when CopySecret) under KeyID; returns its index.</summary>
		public int AddKey(TElKeyMaterial Key, bool CopySecret, byte[] KeyID)
		{
			CheckOpened();
			TElKeyMaterial copy = Key.Clone();
			if (!CopySecret && copy is TElPublicKeyMaterial && ((TElPublicKeyMaterial)copy).SecretKey)
			{
				TElPublicKeyMaterial pub = (TElPublicKeyMaterial)Key;
				copy.Free();
				TElPublicKeyCryptoFactory factory = new TElPublicKeyCryptoFactory();
				try
				{
					copy = factory.CreateKeyInstance(pub.Algorithm);
				}
				finally
				{
					factory.Free();
				}
				byte[] blob = pub.SavePublic();
				((TElPublicKeyMaterial)copy).LoadPublic(blob, 0, blob.Length);
			}
			copy.KeyID = KeyID;
			FKeys.Add(copy);
			return FKeys.Count - 1;
		}

		public void RemoveKey(int Index)
		{
			CheckOpened();
			TElKeyMaterial key = FKeys[Index];
			FKeys.RemoveAt(Index);
			key.Free();
		}

		public void ClearKeys()
		{
			while (FKeys.Count > 0)
				RemoveKey(FKeys.Count - 1);
		}

		public override void Destroy()
		{
			foreach (TElKeyMaterial key in FKeys)
				key.Free();
			FKeys.Clear();
			base.Destroy();
		}
	}
}
