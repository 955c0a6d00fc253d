/*
 * The Celtic ISO-8859-14 charset based on TPlASCII, registered through its metaclass in the static
 * constructor, with fixed alias, category and description strings.
 */
using System;
using SBChSConvBase;
using static SBChSConvBase.__Global;

namespace csISO_8859_14
{
	public class TPlISO_8859_14 : TPlASCII
	{
		static TPlISO_8859_14()
		{
			RegisterCharset(TPlISO_8859_14.MetaClass.Instance);
		}

		/// <summary>
		/// Seven names separated by commas without spaces, among them iso-celtic and iso-ir-199.
		/// </summary>
		protected internal override string GetAliases() => "iso-8859-14,iso_8859-14:1998,iso_8859-14,latin8,l8,iso-celtic,iso-ir-199";

		public override string GetCategory() => "Western European";

		public override string GetDescription() => "Celtic (ISO-8859-14)";

		public override string GetClassNameStr() => "TPlISO_8859_14";

		public override TPlCharset.MetaClass GetMetaClass() => TPlISO_8859_14.MetaClass.Instance;

		public class MetaClass : TPlASCII.MetaClass
		{
			public static readonly MetaClass Instance = new MetaClass();

			/// <summary>
			/// Instance supplies the shared copy used by GetMetaClass and by registration.
			/// </summary>
			protected internal MetaClass()
			{
			}

			public override Type ActualType()
			{
				return typeof(TPlISO_8859_14);
			}

			public override object @new()
			{
				return new TPlISO_8859_14();
			}
		}
	}
}
