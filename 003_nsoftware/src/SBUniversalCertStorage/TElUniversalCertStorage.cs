// Absent from the first commit, written from its callers: the built-in KMIP server (TElKMIPBuiltInServer, its
// only user that opens it) and the storage engines Core/UrlCertificateStorage.cs and CadesSigning/CertificateStorage.cs.
// One list of objects, each a certificate (kind 0), a key material (kind 1) or another object (kind 2), with its ID (the
// built-in server's object group) and its attributes (name -> values, as the server stores them). Removing an object
// leaves its slot empty, so indices stay valid within an open storage. Open(ID) reads the file ID (none yet: empty) and
// Commit writes it back, for the built-in crypto provider only: a "SBUNICERTSTORAGE1" header and per object its kind, ID,
// body (certificate DER; key algorithm and the key's own Save form) and attributes, all length-prefixed. Other providers
// (KMIP, Apple, key vault: declarations) and chain building raise "unsupported"; the lookup finds nothing.
using System;
using System.Collections.Generic;
using System.IO;
using SBCustomCrypto;
using SBPublicKeyCrypto;
using SBSymmetricCrypto;
using SBX509;

namespace SBUniversalCertStorage
{
	public class TElUniversalCertificateLookup : SBCustomCertStorage.TElCertificateLookup
	{
		public TElUniversalCertificateLookup(SBBaseClasses.TSBComponentBase AOwner) : base(AOwner)
		{
		}
	}

	public class TElUniversalCertStorage : SBBaseClasses.TSBDisposableBase
	{
		static readonly byte[] FileHeader = System.Text.Encoding.ASCII.GetBytes("SBUNICERTSTORAGE1");

		internal class TElUniversalStorageObject
		{
			public int Kind;
			public object Value;
			public byte[] ID;
			public Dictionary<string, List<byte[]>> Attributes = new Dictionary<string, List<byte[]>>();
		}

		readonly List<TElUniversalStorageObject> FObjects = new List<TElUniversalStorageObject>();
		string FFileName;

		static void Unsupported() { throw new EElUniversalCertStorageError("Universal certificate storages are not supported"); }

		public SBCryptoProv.TElCustomCryptoProvider CryptoProvider { get; set; }
		public bool ReadOnly { get; set; }
		/// <summary>The curve CreateKey gives EC keys (-1: the key material's default).</summary>
		public int DefaultECCurve { get; set; } = -1;
		public int Count { get { return FObjects.Count; } }
		/// <summary>The certificate or key material at Index (null once removed).</summary>
		public dynamic this[int Index] { get { return FObjects[Index] != null ? FObjects[Index].Value : null; } }

		internal TElUniversalStorageObject get_Objects(int Index) { return FObjects[Index]; }
		public byte[] get_KeyIDs(int Index) { return FObjects[Index].ID; }
		public byte[] get_CertificateIDs(int Index) { return FObjects[Index].ID; }

		public void Open() { Unsupported(); }

		public void Open(string ID)
		{
			if (!(CryptoProvider is SBCryptoProvBuiltIn.TElBuiltInCryptoProvider))
				Unsupported();
			Clear();
			FFileName = ID;
			if (!File.Exists(ID))
				return;
			BinaryReader r = new BinaryReader(new MemoryStream(File.ReadAllBytes(ID)));
			byte[] header = r.ReadBytes(FileHeader.Length);
			if (SBUtils.__Global.StringOfBytes(header) != SBUtils.__Global.StringOfBytes(FileHeader))
				throw new EElUniversalCertStorageError("Not a certificate storage file");
			TElPublicKeyCryptoFactory factory = new TElPublicKeyCryptoFactory();
			try
			{
				while (r.BaseStream.Position < r.BaseStream.Length)
				{
					TElUniversalStorageObject obj = new TElUniversalStorageObject();
					obj.Kind = r.ReadInt32();
					obj.ID = r.ReadBytes(r.ReadInt32());
					int algorithm = r.ReadInt32();
					byte[] body = r.ReadBytes(r.ReadInt32());
					if (obj.Kind == 0)
					{
						TElX509Certificate cert = new TElX509Certificate(null);
						cert.LoadFromBuffer(body);
						obj.Value = cert;
					}
					else if (SBConstants.__Global.IsSymmetricKeyAlgorithm(algorithm))
					{
						TElSymmetricKeyMaterial key = new TElSymmetricKeyMaterial(algorithm);
						key.Load(body, 0, body.Length);
						key.KeyID = obj.ID;
						obj.Value = key;
					}
					else
					{
						TElKeyMaterial key = factory.CreateKeyInstance(algorithm);
						key.Load(new MemoryStream(body), body.Length);
						key.KeyID = obj.ID;
						obj.Value = key;
					}
					for (int n = r.ReadInt32(); n > 0; n--)
					{
						List<byte[]> values = new List<byte[]>();
						obj.Attributes[r.ReadString()] = values;
						for (int m = r.ReadInt32(); m > 0; m--)
							values.Add(r.ReadBytes(r.ReadInt32()));
					}
					FObjects.Add(obj);
				}
			}
			finally
			{
				factory.Free();
			}
		}

		/// <summary>Writes the objects back to the file Open(ID) read.</summary>
		public void Commit()
		{
			if (ReadOnly || FFileName == null)
				return;
			MemoryStream ms = new MemoryStream();
			BinaryWriter w = new BinaryWriter(ms);
			w.Write(FileHeader);
			foreach (TElUniversalStorageObject obj in FObjects)
			{
				if (obj == null)
					continue;
				byte[] body;
				int algorithm = 0;
				if (obj.Value is TElX509Certificate)
					((TElX509Certificate)obj.Value).SaveToBuffer(out body);
				else
				{
					MemoryStream keyStream = new MemoryStream();
					((TElKeyMaterial)obj.Value).Save(keyStream);
					body = keyStream.ToArray();
					algorithm = ((TElKeyMaterial)obj.Value).Algorithm;
				}
				byte[] id = obj.ID ?? new byte[0];
				w.Write(obj.Kind);
				w.Write(id.Length);
				w.Write(id);
				w.Write(algorithm);
				w.Write(body.Length);
				w.Write(body);
				w.Write(obj.Attributes.Count);
				foreach (KeyValuePair<string, List<byte[]>> attr in obj.Attributes)
				{
					w.Write(attr.Key);
					w.Write(attr.Value.Count);
					foreach (byte[] value in attr.Value)
					{
						w.Write(value.Length);
						w.Write(value);
					}
				}
			}
			w.Flush();
			File.WriteAllBytes(FFileName, ms.ToArray());
		}

		int AddObject(int Kind, object Value, byte[] ID)
		{
			TElUniversalStorageObject obj = new TElUniversalStorageObject();
			obj.Kind = Kind;
			obj.Value = Value;
			obj.ID = (ID != null && ID.Length > 0) ? ID : SBUtils.__Global.BytesOfString(Guid.NewGuid().ToString("N"));
			if (Value is TElKeyMaterial)
				((TElKeyMaterial)Value).KeyID = obj.ID;
			FObjects.Add(obj);
			return FObjects.Count - 1;
		}

		public int Add(TElX509Certificate Certificate) { return Add(Certificate, true); }

		public int Add(TElX509Certificate Certificate, bool CopyPrivateKey) { return Add(Certificate, CopyPrivateKey, false, null); }

		/// <summary>Adds a copy of Certificate under CertID (a new ID when empty); returns its index.</summary>
		public int Add(TElX509Certificate Certificate, bool CopyPrivateKey, bool Exportable, byte[] CertID)
		{
			TElX509Certificate copy = new TElX509Certificate(null);
			Certificate.Clone(copy, CopyPrivateKey);
			return AddObject(0, copy, CertID);
		}

		/// <summary>Adds a copy of Key (a public-key material's secret part only when CopySecret) under KeyID; returns its index.</summary>
		public int AddKey(TElKeyMaterial Key, bool CopySecret, byte[] KeyID)
		{
			TElKeyMaterial copy = Key.Clone();
			if (!CopySecret && copy is TElPublicKeyMaterial && ((TElPublicKeyMaterial)copy).SecretKey)
			{
				byte[] blob = ((TElPublicKeyMaterial)Key).SavePublic();
				copy.Free();
				copy = CreatePublicKey(Key.Algorithm);
				((TElPublicKeyMaterial)copy).LoadPublic(blob, 0, blob.Length);
			}
			return AddObject(1, copy, KeyID);
		}

		static TElKeyMaterial CreatePublicKey(int Algorithm)
		{
			TElPublicKeyCryptoFactory factory = new TElPublicKeyCryptoFactory();
			try
			{
				return factory.CreateKeyInstance(Algorithm);
			}
			finally
			{
				factory.Free();
			}
		}

		/// <summary>Generates a key of Algorithm and Bits under KeyID: a symmetric key, or a key pair stored as its private
		/// and its public half; returns the index of the first.</summary>
		public int CreateKey(int Algorithm, int Bits, byte[] KeyID)
		{
			TElKeyMaterial key;
			if (SBConstants.__Global.IsSymmetricKeyAlgorithm(Algorithm))
				key = new TElSymmetricKeyMaterial(Algorithm);
			else
			{
				key = CreatePublicKey(Algorithm);
				if (key == null)
					throw new EElUniversalCertStorageError("Failed to add key");
				if (key is TElECKeyMaterial && DefaultECCurve != -1)
					((TElECKeyMaterial)key).Curve = DefaultECCurve;
			}
			try
			{
				key.Generate(Bits);
				int Result = AddKey(key, true, KeyID);
				if (key is TElPublicKeyMaterial)
					AddKey(key, false, FObjects[Result].ID);
				return Result;
			}
			finally
			{
				key.Free();
			}
		}

		/// <summary>The index of the first key at or after StartIndex stored under KeyID, or -1.</summary>
		public int FindKey(byte[] KeyID, int StartIndex)
		{
			for (int i = Math.Max(StartIndex, 0); i < FObjects.Count; i++)
				if (FObjects[i] != null && FObjects[i].Kind == 1 && SBBufferUtils.__Global.CompareContent(FObjects[i].ID, KeyID))
					return i;
			return -1;
		}

		public void Remove(int Index) { RemoveObject(Index); }

		public void RemoveKey(int Index) { RemoveObject(Index); }

		public void RemoveObject(int Index)
		{
			if (FObjects[Index] != null && FObjects[Index].Value is SBBaseClasses.TSBDisposableBase)
				((SBBaseClasses.TSBDisposableBase)FObjects[Index].Value).Free();
			FObjects[Index] = null;
		}

		public void Clear()
		{
			for (int i = 0; i < FObjects.Count; i++)
				RemoveObject(i);
			FObjects.Clear();
		}

		public int FindFirst(TElUniversalCertificateLookup Lookup) { return -1; }
		public int FindNext(TElUniversalCertificateLookup Lookup) { return -1; }
		public TElX509CertificateChain BuildChain(TElX509Certificate Certificate) { Unsupported(); return null; }

		public override void Destroy()
		{
			Clear();
			base.Destroy();
		}
	}
}
