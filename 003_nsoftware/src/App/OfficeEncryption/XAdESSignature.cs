/*
 * Defines a signature element type and a typed list of it, each tagged with attributes that give
 * serialization names. The list builds new signatures through its factory overrides and casts
 * stored items back to the signature type on indexed access. Both CopyFrom overrides call a
 * type-check helper for a source of another type, then pass the source to the base copy.
 */
namespace App.OfficeEncryption
{
	[SerializableTypeAttribute("XAdESSignature", 1804, "")]
	public class XadesSignature : XadesElement
	{
		public override CryptoKeyBase CreateInstance()
		{
			CryptoKeyBase signature = new XadesSignature();
			return signature;
		}

		public override void CopyFrom(CryptoKeyBase source)
		{
			if (!(source is XadesSignature))
				EncryptionHelpers.ThrowInvalidType();
			base.CopyFrom(source);
		}

		public XadesSignature()
		{
		}
	}

	[CryptoListAttribute("XAdESSignatureList", "XAdESSignature")]
	public class XadesSignatureList : XadesCollection
	{
		public override ItemCollectionBase CreateInstance()
		{
			ItemCollectionBase list = new XadesSignatureList();
			return list;
		}

		public override CryptoKeyBase CreateItem()
		{
			CryptoKeyBase item = new XadesSignature();
			return item;
		}

		public XadesSignature this[int index]
		{
			get
			{
				XadesSignatureList list = this;
				return list.GetItem(index);
			}
		}

		public XadesSignature GetItem(int index)
		{
			XadesSignatureList list = this;
			// The cast throws InvalidCastException if the item at that index is not an
			// XadesSignature.
			XadesSignature signature = (XadesSignature)list.GetItemAt(index);
			return signature;
		}

		public override void CopyFrom(ItemCollectionBase source)
		{
			if (!(source is XadesSignatureList))
				EncryptionHelpers.ThrowInvalidType();
			base.CopyFrom(source);
		}

		public XadesSignatureList()
		{
		}
	}
}
