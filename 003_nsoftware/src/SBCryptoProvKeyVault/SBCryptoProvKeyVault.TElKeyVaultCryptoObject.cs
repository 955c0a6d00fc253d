/*
 * Represents one named vault object through the crypto provider's object interface; besides the
 * key container, the name is its only local state. The name arrives through SetObjectProp with the
 * ID property and is returned as the object handle, the ID property and Name. Size, exportability
 * and data bytes are asked of TElKeyVaultCryptoProvider by that name. The object always reports
 * itself as persistent and, for the object-type property, as an X.509 certificate. Writing data,
 * Commit and Update raise errors, while attribute writes and Persistentiate do nothing.
 */
using System;
using System.IO;
using SBCryptoProv;
using SBBufferUtils;
using SBConstants;
using SBStreams;
using SBStrUtils;
using SBUtils;

namespace SBCryptoProvKeyVault
{
	internal class TElKeyVaultCryptoObject : TElCustomCryptoObject
	{
		protected internal string FName;

		protected internal override bool GetIsExportable()
		{
			// Exportability, like GetSize and GetData, is answered by the provider for FName.
			bool result = (FCryptoProvider as TElKeyVaultCryptoProvider).InternalIsObjectExportable(FName);
			return result;
		}

		protected internal override bool GetIsPersistent()
		{
			bool result = true;
			return result;
		}

		protected internal override string GetObjectHandle()
		{
			string result = FName;
			return result;
		}

		protected internal override long GetSize()
		{
			long result = (FCryptoProvider as TElKeyVaultCryptoProvider).InternalGetObjectSize(FName);
			return result;
		}

		protected internal void SetKeyContainer(TElCustomCryptoKeyContainer Container)
		{
			FKeyContainer = Container;
		}

		/// <summary>
		/// Starts from Reset, so a new object has no container and no name until SetObjectProp
		/// supplies one.
		/// </summary>
		public TElKeyVaultCryptoObject(TElCustomCryptoProvider CryptoProvider) : base(CryptoProvider)
		{
			Reset();
		}

		public override void Destroy()
		{
			SBUtils.__Global.ReleaseString(ref FName);
			base.Destroy();
		}

		public override void Clear()
		{
			Reset();
		}

		public override TElCustomCryptoObject Clone(TElCPParameters Params = null)
		{
			// The clone shares this object's provider, key container and name.
			TElCustomCryptoObject clone = new TElKeyVaultCryptoObject(FCryptoProvider);
			(clone as TElKeyVaultCryptoObject).FKeyContainer = FKeyContainer;
			(clone as TElKeyVaultCryptoObject).FName = FName;
			return clone;
		}

		public override void Commit(TElCPParameters Params = null)
		{
			throw new EElKeyVaultCryptoProviderError(88066, "Feature not available");
		}

		public override byte[] GetData()
		{
			return (FCryptoProvider as TElKeyVaultCryptoProvider).InternalGetObjectData(FName);
		}

		public override void GetData(Stream Stream)
		{
			// Writes the whole data array to the stream, and releases the local array afterwards
			// even when Write throws.
			byte[] data = GetData();
			try
			{
				Stream.Write(data, 0, (data == null) ? 0 : data.Length);
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref data);
			}
		}

		public override byte[] GetObjectAttribute(byte[] AttrID, ref bool AProtected, byte[] Default = null)
		{
			// No attributes are stored, so the caller's default is returned.
			byte[] result = Default;
			return result;
		}

		public override byte[] GetObjectProp(byte[] PropID, byte[] Default = null)
		{
			byte[] result;
			if (SBBufferUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_OBJPROP_OBJECT_TYPE))
			{
				result = (byte[])SBCryptoProv.__Global.SB_OBJTYPE_X509CERTIFICATE;
			}
			else if (SBBufferUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_OBJPROP_ID))
			{
				// The name is turned back into bytes, the reverse of how SetObjectProp stores it.
				result = SBUtils.__Global.BytesOfString(FName);
			}
			else
			{
				result = Default;
			}
			return result;
		}

		public override void Persistentiate(TElCPParameters Params = null)
		{
		}

		public override void PutData(byte[] Data, int StartIndex, int Count)
		{
			throw new EElKeyVaultCryptoProviderError(88067, "Unsupported operation");
		}

		public override void PutData(Stream Stream)
		{
			// Reads the stream to its end and passes the bytes to the array overload, which raises
			// the unsupported-operation error.
			byte[] data = SBStreams.__Global.StreamReadAll(Stream);
			try
			{
				PutData(data, 0, (data == null) ? 0 : data.Length);
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref data);
			}
		}

		public override void Reset()
		{
			FKeyContainer = null;
			SBUtils.__Global.ReleaseString(ref FName);
		}

		public override void SetObjectAttribute(byte[] AttrID, byte[] AttrValue, bool AProtected)
		{
		}

		public override void SetObjectProp(byte[] PropID, byte[] Value)
		{
			// Only the ID property is kept; other property IDs are ignored.
			if (SBBufferUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_OBJPROP_ID))
			{
				FName = SBUtils.__Global.StringOfBytes(Value);
			}
		}

		public override void Update(TElCPParameters Params = null)
		{
			throw new EElKeyVaultCryptoProviderError(88066, "Feature not available");
		}

		public string Name
		{
			get
			{
				return FName;
			}
		}

		public override TElCustomCryptoObject.MetaClass GetMetaClass()
		{
			return MetaClass.Instance;
		}

		/// <summary>
		/// Lets the provider create this object type by class reference, passing the provider to
		/// the constructor.
		/// </summary>
		public new class MetaClass : TElCustomCryptoObject.MetaClass
		{
			public static readonly MetaClass Instance = new MetaClass();

			protected internal MetaClass()
			{
			}
			public override Type ActualType()
			{
				return typeof(TElKeyVaultCryptoObject);
			}

			public override object CreateInstance(TElCustomCryptoProvider CryptoProvider)
			{
				return new TElKeyVaultCryptoObject(CryptoProvider);
			}
		}
	}
}
