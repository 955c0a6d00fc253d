/*
 * Defines a XAdES signature element and a typed list of such elements. Each class returns fresh
 * instances of its own exact type and accepts copies only from a source of its own type, passing
 * the actual copying to the base class.
 */
namespace App.Events
{
	/// <summary>
	/// Represents a XAdES signature element.
	/// </summary>
	[ElementInfoAttribute("XAdESSignature", 1804, "")]
	public class XadesSignature : SignatureNode
	{
		public override KmipElementBase CreateInstance()
		{
			KmipElementBase instance = new XadesSignature(); return instance;
		}

		public override void CopyFrom(KmipElementBase source)
		{
			// A null source also fails this check, since `is` returns false for null, so it
			// reaches ThrowInvalidType before the base copy runs.
			if (!(source is XadesSignature))
				KmipErrors.ThrowInvalidType();

			base.CopyFrom(source);
		}
	}

    /// <summary>
    /// You can use this class to perform collection-based operations on contained XAdESSignature items.
    /// </summary>
    [ListElementAttribute("XAdESSignatureList", "XAdESSignature")]
    public class XadesSignatureList : SignatureCollection
    {
		public override ContainerNode CreateList()
		{
			ContainerNode list = new XadesSignatureList(); return list;
		}

		public override KmipElementBase CreateItem()
		{
			// Items built for this list are XadesSignature, which is what the cast in GetSignature
			// expects.
			KmipElementBase item = new XadesSignature(); return item;
		}

		public XadesSignature GetSignature(int index)
		{ XadesSignatureList list = this; XadesSignature signature = (XadesSignature)list.GetItem(index); return signature; }

		public override void CopyFromList(ContainerNode source)
		{
			// Same type check as in XadesSignature.CopyFrom, applied to the whole list.
			if (!(source is XadesSignatureList))
				KmipErrors.ThrowInvalidType();

			base.CopyFromList(source);
		}
#pragma warning disable
		/// <summary>
		/// IndexerName keeps the indexer's metadata name as Item; reads go through GetSignature.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("Item")]
		public XadesSignature this[int index]
		{ get { XadesSignatureList list = this; return list.GetSignature(index); } }
#pragma warning restore
	}

}
