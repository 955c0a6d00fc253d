/*
 * The South European ISO-8859-3 charset over TPlASCII, which registers its metaclass at type
 * initialization and returns fixed alias, category and description text.
 */
using System;
using SBChSConvBase;
using static SBChSConvBase.__Global;

namespace csISO_8859_3
{
	public class TPlISO_8859_3 : TPlASCII
	{
		static TPlISO_8859_3()
		{
			RegisterCharset(TPlISO_8859_3.MetaClass.Instance);
		}
		
		/// <summary>
		/// Eight aliases, several of which differ only in separator or case, ending with a numeric
		/// entry.
		/// </summary>
		protected internal override string GetAliases() => "iso-8859-3,csISOLatin3,ISO_8859-3,ISO_8859-3:1988,iso-ir-109,l3,latin3,28593";

		public override string GetCategory() => "South European";

		public override string GetDescription() => "South European (ISO-8859-3)";

		public override string GetClassNameStr() => "TPlISO_8859_3";

		public override TPlCharset.MetaClass GetMetaClass() => TPlISO_8859_3.MetaClass.Instance;

		public class MetaClass : TPlASCII.MetaClass
		{
			/// <summary>
			/// Created on first use of the nested class.
			/// </summary>
			public static readonly MetaClass Instance = new MetaClass();

			protected internal MetaClass()
			{
			}

			public override Type ActualType()
			{
				return typeof(TPlISO_8859_3);
			}

			public override object @new()
			{
				return new TPlISO_8859_3();
			}
		}
	}
}
