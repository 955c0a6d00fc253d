using SBKMIPConstants;
using SBKMIPEncodingCommon;
using static SBBufferUtils.__Global;
using static SBKMIPEncodingCommon.__Global;

// Written from their callers (TElKMIPObjectFactory, TElKMIPKeyValueFactory, the KMIP client engine), absent from the first
// commit: the Split Key, Secret Data, Opaque Object and PGP Key managed objects of the KMIP specification, and the plain
// key value (Key Material as a byte string), in the form of TElKMIPSymmetricKeyObject and TElKMIPTransparentSymmetricKeyValue.
namespace SBKMIPCommon
{
	/// <summary>A managed object made of a key block and the fields before it (written by KeyBlockObject's subclasses).</summary>
	public abstract class TElKMIPKeyBlockObject : TElKMIPObject
	{
		protected internal TElKMIPKeyBlock FKeyBlock;
		readonly byte[] FTag;

		protected internal TElKMIPKeyBlockObject(byte[] Tag) : base()
		{
			FTag = Tag;
			FKeyBlock = new TElKMIPKeyBlock();
		}

		public override void Destroy()
		{
			object o = FKeyBlock;
			SBUtils.__Global.FreeAndNil(ref o);
			FKeyBlock = (TElKMIPKeyBlock)o;
			base.Destroy();
		}

		protected internal virtual void Clear()
		{
			FKeyBlock.Clear();
		}

		protected internal abstract void SaveFields(TElKMIPNode ANode);

		/// <summary>Reads a child that is not the key block; false when its tag is not one of the object's fields.</summary>
		protected internal abstract bool LoadField(TElKMIPNode ANode);

		public override bool IsSet()
		{
			return FKeyBlock.IsSet();
		}

		public override void SaveToNode(TElKMIPNode ANode)
		{
			if (!IsSet())
				throw new EElKMIPError("Invalid Object");
			ANode.TagName = FTag;
			ANode.TagType = SB_KMIP_TYPE_STRUCTURE;
			SaveFields(ANode);
			FKeyBlock.SaveToNode(ANode[ANode.AddChildNode(null)]);
		}

		public override void LoadFromNode(TElKMIPNode ANode)
		{
			if (!CompareContent(ANode.TagName, FTag))
				throw new EElKMIPError("Wrong Tag Name");
			Clear();
			for (int i = 0; i < ANode.ChildNodesCount; i++)
			{
				if (CompareContent(ANode[i].TagName, SB_KMIP_TAG_KEY_BLOCK))
					FKeyBlock.LoadFromNode(ANode[i]);
				else
					LoadField(ANode[i]);
			}
			if (!IsSet())
				throw new EElKMIPError("Invalid Object");
		}

		public override void Assign(TElKMIPObject Source)
		{
			if (Source == null || Source.GetType() != GetType())
				throw new EElKMIPError("Invalid type cast");
			FKeyBlock.Assign((Source as TElKMIPKeyBlockObject).KeyBlock);
		}

		public TElKMIPKeyBlock KeyBlock
		{
			get { return FKeyBlock; }
		}
	}

	/// <summary>A Split Key: one part of a key split by the Split Key Method (parts, part identifier, threshold).</summary>
	public class TElKMIPSplitKeyObject : TElKMIPKeyBlockObject
	{
		protected internal int FSplitKeyParts;
		protected internal int FKeyPartIdentifier;
		protected internal int FSplitKeyThreshold;
		protected internal int FSplitKeyMethod;

		public TElKMIPSplitKeyObject() : base(SB_KMIP_TAG_SPLIT_KEY)
		{
		}

		protected internal override void Clear()
		{
			base.Clear();
			FSplitKeyParts = 0;
			FKeyPartIdentifier = 0;
			FSplitKeyThreshold = 0;
			FSplitKeyMethod = 0;
		}

		public override bool IsSet()
		{
			return base.IsSet() && FSplitKeyParts > 0 && FKeyPartIdentifier > 0 && FSplitKeyThreshold > 0 && FSplitKeyMethod > 0;
		}

		protected internal override void SaveFields(TElKMIPNode ANode)
		{
			ANode.AddChildNode(new TElKMIPNode(SB_KMIP_TAG_SPLIT_KEY_PARTS, SB_KMIP_TYPE_INTEGER, FSplitKeyParts));
			ANode.AddChildNode(new TElKMIPNode(SB_KMIP_TAG_KEY_PART_IDENTIFIER, SB_KMIP_TYPE_INTEGER, FKeyPartIdentifier));
			ANode.AddChildNode(new TElKMIPNode(SB_KMIP_TAG_SPLIT_KEY_THRESHOLD, SB_KMIP_TYPE_INTEGER, FSplitKeyThreshold));
			ANode.AddChildNode(new TElKMIPNode(SB_KMIP_TAG_SPLIT_KEY_METHOD, SB_KMIP_TYPE_ENUMERATION, FSplitKeyMethod));
		}

		protected internal override bool LoadField(TElKMIPNode ANode)
		{
			if (CompareContent(ANode.TagName, SB_KMIP_TAG_SPLIT_KEY_PARTS))
				FSplitKeyParts = ANode.ValueAsInteger;
			else if (CompareContent(ANode.TagName, SB_KMIP_TAG_KEY_PART_IDENTIFIER))
				FKeyPartIdentifier = ANode.ValueAsInteger;
			else if (CompareContent(ANode.TagName, SB_KMIP_TAG_SPLIT_KEY_THRESHOLD))
				FSplitKeyThreshold = ANode.ValueAsInteger;
			else if (CompareContent(ANode.TagName, SB_KMIP_TAG_SPLIT_KEY_METHOD))
				FSplitKeyMethod = ANode.ValueAsInteger;
			else
				return false;
			return true;
		}

		public override void Assign(TElKMIPObject Source)
		{
			base.Assign(Source);
			TElKMIPSplitKeyObject S = (TElKMIPSplitKeyObject)Source;
			FSplitKeyParts = S.FSplitKeyParts;
			FKeyPartIdentifier = S.FKeyPartIdentifier;
			FSplitKeyThreshold = S.FSplitKeyThreshold;
			FSplitKeyMethod = S.FSplitKeyMethod;
		}

		public int SplitKeyParts { get { return FSplitKeyParts; } set { FSplitKeyParts = value; } }
		public int KeyPartIdentifier { get { return FKeyPartIdentifier; } set { FKeyPartIdentifier = value; } }
		public int SplitKeyThreshold { get { return FSplitKeyThreshold; } set { FSplitKeyThreshold = value; } }
		public int SplitKeyMethod { get { return FSplitKeyMethod; } set { FSplitKeyMethod = value; } }
	}

	/// <summary>Secret Data (Secret Data Type: 1 password, 2 seed) in a key block.</summary>
	public class TElKMIPSecretDataObject : TElKMIPKeyBlockObject
	{
		protected internal int FSecretDataType;

		public TElKMIPSecretDataObject() : base(SB_KMIP_TAG_SECRET_DATA)
		{
		}

		protected internal override void Clear()
		{
			base.Clear();
			FSecretDataType = 0;
		}

		public override bool IsSet()
		{
			return base.IsSet() && FSecretDataType > 0;
		}

		protected internal override void SaveFields(TElKMIPNode ANode)
		{
			ANode.AddChildNode(new TElKMIPNode(SB_KMIP_TAG_SECRET_DATA_TYPE, SB_KMIP_TYPE_ENUMERATION, FSecretDataType));
		}

		protected internal override bool LoadField(TElKMIPNode ANode)
		{
			if (!CompareContent(ANode.TagName, SB_KMIP_TAG_SECRET_DATA_TYPE))
				return false;
			FSecretDataType = ANode.ValueAsInteger;
			return true;
		}

		public override void Assign(TElKMIPObject Source)
		{
			base.Assign(Source);
			FSecretDataType = ((TElKMIPSecretDataObject)Source).FSecretDataType;
		}

		public int SecretDataType { get { return FSecretDataType; } set { FSecretDataType = value; } }
	}

	/// <summary>A PGP Key (its PGP Key Version) in a key block.</summary>
	public class TElKMIPPGPKeyObject : TElKMIPKeyBlockObject
	{
		protected internal int FPGPKeyVersion;

		public TElKMIPPGPKeyObject() : base(SB_KMIP_TAG_PGP_KEY)
		{
		}

		protected internal override void Clear()
		{
			base.Clear();
			FPGPKeyVersion = 0;
		}

		public override bool IsSet()
		{
			return base.IsSet() && FPGPKeyVersion > 0;
		}

		protected internal override void SaveFields(TElKMIPNode ANode)
		{
			ANode.AddChildNode(new TElKMIPNode(SB_KMIP_TAG_PGP_KEY_VERSION, SB_KMIP_TYPE_INTEGER, FPGPKeyVersion));
		}

		protected internal override bool LoadField(TElKMIPNode ANode)
		{
			if (!CompareContent(ANode.TagName, SB_KMIP_TAG_PGP_KEY_VERSION))
				return false;
			FPGPKeyVersion = ANode.ValueAsInteger;
			return true;
		}

		public override void Assign(TElKMIPObject Source)
		{
			base.Assign(Source);
			FPGPKeyVersion = ((TElKMIPPGPKeyObject)Source).FPGPKeyVersion;
		}

		public int PGPKeyVersion { get { return FPGPKeyVersion; } set { FPGPKeyVersion = value; } }
	}

	/// <summary>An Opaque Object: a typed value the server does not interpret.</summary>
	public class TElKMIPOpaqueObject : TElKMIPObject
	{
		protected internal int FOpaqueDataType;
		protected internal byte[] FOpaqueDataValue;

		public TElKMIPOpaqueObject() : base()
		{
			FOpaqueDataValue = SBUtils.__Global.EmptyArray();
		}

		public override bool IsSet()
		{
			return FOpaqueDataType > 0 && FOpaqueDataValue != null && FOpaqueDataValue.Length > 0;
		}

		public override void SaveToNode(TElKMIPNode ANode)
		{
			if (!IsSet())
				throw new EElKMIPError("Invalid Object");
			ANode.TagName = SB_KMIP_TAG_OPAQUE_OBJECT;
			ANode.TagType = SB_KMIP_TYPE_STRUCTURE;
			ANode.AddChildNode(new TElKMIPNode(SB_KMIP_TAG_OPAQUE_DATA_TYPE, SB_KMIP_TYPE_ENUMERATION, FOpaqueDataType));
			ANode.AddChildNode(new TElKMIPNode(SB_KMIP_TAG_OPAQUE_DATA_VALUE, SB_KMIP_TYPE_BYTE_STRING, FOpaqueDataValue));
		}

		public override void LoadFromNode(TElKMIPNode ANode)
		{
			if (!CompareContent(ANode.TagName, SB_KMIP_TAG_OPAQUE_OBJECT))
				throw new EElKMIPError("Wrong Tag Name");
			FOpaqueDataType = 0;
			FOpaqueDataValue = SBUtils.__Global.EmptyArray();
			for (int i = 0; i < ANode.ChildNodesCount; i++)
			{
				if (CompareContent(ANode[i].TagName, SB_KMIP_TAG_OPAQUE_DATA_TYPE))
					FOpaqueDataType = ANode[i].ValueAsInteger;
				else if (CompareContent(ANode[i].TagName, SB_KMIP_TAG_OPAQUE_DATA_VALUE))
					FOpaqueDataValue = CloneArray(ANode[i].ValueAsByteArray);
			}
			if (!IsSet())
				throw new EElKMIPError("Invalid Object");
		}

		public override void Assign(TElKMIPObject Source)
		{
			if (!(Source is TElKMIPOpaqueObject))
				throw new EElKMIPError("Invalid type cast");
			FOpaqueDataType = ((TElKMIPOpaqueObject)Source).FOpaqueDataType;
			FOpaqueDataValue = CloneArray(((TElKMIPOpaqueObject)Source).FOpaqueDataValue);
		}

		public int OpaqueDataType { get { return FOpaqueDataType; } set { FOpaqueDataType = value; } }
		public byte[] OpaqueDataValue { get { return FOpaqueDataValue; } set { FOpaqueDataValue = CloneArray(value); } }
	}

	/// <summary>A key value whose Key Material is the key's bytes (raw, PKCS#1/#8, X.509 ... key formats).</summary>
	public class TElKMIPPlaintextKeyValue : TElKMIPBasePlaintextKeyValue
	{
		protected internal byte[] FKeyMaterial;

		public TElKMIPPlaintextKeyValue(byte[] KeyMaterial = null)
		{
			FKeyMaterial = CloneArray(KeyMaterial);
		}

		protected internal override void Clear()
		{
			base.Clear();
			FKeyMaterial = SBUtils.__Global.EmptyArray();
		}

		public override bool IsSet()
		{
			return FKeyMaterial != null && FKeyMaterial.Length > 0;
		}

		public override void SaveToNode(TElKMIPNode ANode)
		{
			if (!IsSet())
				throw new EElKMIPError("Invalid Key Value");
			ANode.TagName = SB_KMIP_TAG_KEY_VALUE;
			ANode.TagType = SB_KMIP_TYPE_STRUCTURE;
			ANode.AddChildNode(new TElKMIPNode(SB_KMIP_TAG_KEY_MATERIAL, SB_KMIP_TYPE_BYTE_STRING, FKeyMaterial));
			if (FAttributes.IsSet())
				FAttributes.SaveToParentNode(ANode);
		}

		public override void LoadFromNode(TElKMIPNode ANode)
		{
			if (!CompareContent(ANode.TagName, SB_KMIP_TAG_KEY_VALUE))
				throw new EElKMIPError("Wrong Tag Name");
			Clear();
			int TempNode = LoadAttributesFromNode(ANode);
			FKeyMaterial = CloneArray(ANode[TempNode].ValueAsByteArray);
			if (!IsSet())
				throw new EElKMIPError("Invalid Key Value");
		}

		public override void Assign(TElKMIPKeyValue Source)
		{
			if (!(Source is TElKMIPPlaintextKeyValue))
				throw new EElKMIPError("Invalid type cast");
			FAttributes.Assign((Source as TElKMIPPlaintextKeyValue).FAttributes);
			FKeyMaterial = CloneArray((Source as TElKMIPPlaintextKeyValue).FKeyMaterial);
		}

		public byte[] KeyMaterial { get { return FKeyMaterial; } set { FKeyMaterial = CloneArray(value); } }
	}
}
