/*
 * The visual Hebrew ISO-8859-8 charset over TPlASCII; it registers its metaclass at type
 * initialization and serves as the base of TPlISO_8859_8i.
 */
using System;
using SBChSConvBase;
using static SBChSConvBase.__Global;

namespace csISO_8859_8
{
	public class TPlISO_8859_8 : TPlASCII
	{
		static TPlISO_8859_8()
		{
			RegisterCharset(TPlISO_8859_8.MetaClass.Instance);
		}

		/// <summary>
		/// Includes visual, which pairs with the logical alias of the derived -i charset.
		/// </summary>
		protected internal override string GetAliases() => "iso-8859-8,csISOLatinHebrew,hebrew,ISO_8859-8,ISO_8859-8:1988,iso-ir-138,visual,28598";

		public override string GetCategory() => "Hebrew";

		public override string GetDescription() => "Hebrew-Visual (ISO-8859-8)";

		public override string GetClassNameStr() => "TPlISO_8859_8";

		public override TPlCharset.MetaClass GetMetaClass() => TPlISO_8859_8.MetaClass.Instance;

		public class MetaClass : TPlASCII.MetaClass
		{
			public static readonly MetaClass Instance = new MetaClass();

			protected internal MetaClass()
			{
			}

			public override Type ActualType()
			{
				return typeof(TPlISO_8859_8);
			}

			/// <summary>
			/// Returns the base type; the metaclass of TPlISO_8859_8i overrides this to build its
			/// own type.
			/// </summary>
			public override object @new()
			{
				return new TPlISO_8859_8();
			}
		}
	}
}
