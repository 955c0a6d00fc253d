/*
 * Holds one encapsulated object of a key container file as a type buffer, a data buffer and an
 * attribute set, and converts it to and from an ASN.1 tag. LoadElementData reads a three-field
 * constructed tag into these members, and SaveElementData writes them back in the same order, so
 * the two must change together. The type buffer decides whether the object counts as a certificate
 * or as plain data.
 */
namespace SBCryptoProvBuiltIn
{
	#region Uses

	
	using SBUtils;
	using SBASN1Tree;
	using SBBufferUtils;
	using SBCryptoProv;

	#endregion

	/// <summary>
	/// Keeps encapsulated object.
	/// </summary>
	internal class TElBuiltInCryptoKeyContainerFileEncapsulatedObject : TElBuiltInCryptoKeyContainerFileEncapsulatedElement
	{
		#region Protected members

		// Encapsulated object type
		protected internal byte[] FObjectType;

		// Encapsulated object data
		protected internal byte[] FObjectData;

		#endregion

		#region Protected methods

		protected internal override void LoadElementData(TElASN1ConstrainedTag Tag)
		{
			// Accepts only a constructed tag with exactly three fields: two primitive OCTET
			// STRINGs (tag 4) for type and data, then a constructed SEQUENCE (tag 48) for
			// attributes; any other shape raises error 88127 before any member changes.
			if (
				(!Tag.IsConstrained) ||
				Tag.Count != 3 ||
				(!Tag.GetField(0).CheckType(4, false)) ||
				(!Tag.GetField(1).CheckType(4, false)) ||
				(!Tag.GetField(2).CheckType(48, true))
				)
				throw new EElBuiltInCryptoKeyContainerFileError(88127, "Unsupported element format");
			// Contents are taken as stored in the tag, without CloneArray, unlike the setters.
			FObjectType = ((TElASN1SimpleTag)Tag.GetField(0)).Content;
			FObjectData = ((TElASN1SimpleTag)Tag.GetField(1)).Content;
			FAttributes.LoadFromTag((TElASN1ConstrainedTag)Tag.GetField(2), false);
		}

		protected internal override void SaveElementData(TElASN1ConstrainedTag Tag)
		{
			// Clearing first drops any old fields; without it new fields would follow them and the
			// three-field check in LoadElementData would fail on reload.
			Tag.Clear();
			Tag.TagId = 48;

			TElASN1SimpleTag SimpleTag = (TElASN1SimpleTag)Tag.GetField(Tag.AddField(false));
			SimpleTag.TagId = 4;
			SimpleTag.Content = FObjectType;

			SimpleTag = (TElASN1SimpleTag)Tag.GetField(Tag.AddField(false));
			SimpleTag.TagId = 4;
			SimpleTag.Content = FObjectData;

			// The attributes go third, matching GetField(2) in LoadElementData.
			TElASN1ConstrainedTag ConstrTag = (TElASN1ConstrainedTag)Tag.GetField(Tag.AddField(true));
			ConstrTag.TagId = 48;
			FAttributes.SaveToTag(ConstrTag);
		}

		protected internal void SetObjectType(byte[] Buf)
		{
			// Stores the CloneArray result rather than the caller's array reference.
			FObjectType = SBBufferUtils.__Global.CloneArray(Buf);
		}

		protected internal void SetObjectData(byte[] Buf)
		{
			FObjectData = SBBufferUtils.__Global.CloneArray(Buf);
		}

		protected internal override TElBuiltInCryptoKeyContainerFileEncapsulatedElement CreateElement()
		{
			// The new element is bound to the same provider and owner as this one.
			TElBuiltInCryptoKeyContainerFileEncapsulatedElement result = new TElBuiltInCryptoKeyContainerFileEncapsulatedObject(FCryptoProvider, FOwner);
			return result;
		}

		#endregion

		#region Public methods

		public TElBuiltInCryptoKeyContainerFileEncapsulatedObject(TElCustomCryptoProvider CryptoProv, TElBuiltInCryptoKeyContainerFile Owner):
			 base(CryptoProv, Owner)
		{
			// Starts with both buffers at length zero.
			Reset();
		}

		public override void Destroy()
		{
			// Buffers are emptied before the base class tears down.
			Reset();
			base.Destroy();
		}

		public override void Reset()
		{
			base.Reset();
			SBUtils.__Global.SetLength(ref FObjectType, 0);
			SBUtils.__Global.SetLength(ref FObjectData, 0);
		}

		public override void Assign(TElBuiltInCryptoKeyContainerFileEncapsulatedElement Source)
		{
			base.Assign(Source);
			FObjectType = SBBufferUtils.__Global.CloneArray((Source as TElBuiltInCryptoKeyContainerFileEncapsulatedObject).FObjectType);
			FObjectData = SBBufferUtils.__Global.CloneArray((Source as TElBuiltInCryptoKeyContainerFileEncapsulatedObject).FObjectData);
		}

		public bool IsCertificateObject()
		{
			// True only when the type bytes match the X.509 certificate object type constant.
			bool result = SBBufferUtils.__Global.CompareContent(FObjectType, SBCryptoProv.__Global.SB_OBJTYPE_X509CERTIFICATE);
			return result;
		}

		public bool IsDataObject()
		{
			bool result = SBBufferUtils.__Global.CompareContent(FObjectType, SBCryptoProv.__Global.SB_OBJTYPE_DATA);
			return result;
		}

		#endregion

		#region Public properties

		public byte[] ObjectType
		{
			get
			{
				// Returns the stored array itself, so edits to it change this object.
				return FObjectType;
			}
			set
			{
                TElBuiltInCryptoKeyContainerFileEncapsulatedObject obj;
                obj = this;
                obj.SetObjectType(value);
            }
		}

		public byte[] ObjectData
		{
			get
			{
				return FObjectData;
			}
			set
			{
                TElBuiltInCryptoKeyContainerFileEncapsulatedObject obj;
                obj = this;
                obj.SetObjectData(value);
            }
		}

		#endregion
	}
}
