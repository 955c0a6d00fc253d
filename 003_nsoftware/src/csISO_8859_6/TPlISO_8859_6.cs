/*
 * The Arabic ISO-8859-6 charset over TPlASCII, registered through its metaclass when the type
 * initializes, with fixed identity strings.
 */
using System;
using SBChSConvBase;
using static SBChSConvBase.__Global;

namespace csISO_8859_6
{
	public class TPlISO_8859_6 : TPlASCII
	{
		static TPlISO_8859_6()
		{
			RegisterCharset(TPlISO_8859_6.MetaClass.Instance);
		}

		/// <summary>
		/// Eight aliases, including arabic and ECMA-114, ending with a numeric entry.
		/// </summary>
		protected internal override string GetAliases() => "iso-8859-6,arabic,csISOLatinArabic,ECMA-114,ISO_8859-6,ISO_8859-6:1987,iso-ir-127,28596";

		public override string GetCategory() => "Arabic";

		public override string GetDescription() => "Arabic (ISO-8859-6)";

		public override string GetClassNameStr() => "TPlISO_8859_6";

		public override TPlCharset.MetaClass GetMetaClass() => TPlISO_8859_6.MetaClass.Instance;

		public class MetaClass : TPlASCII.MetaClass
		{
			/// <summary>
			/// Shared by GetMetaClass and by the RegisterCharset call above.
			/// </summary>
			public static readonly MetaClass Instance = new MetaClass();

			protected internal MetaClass()
			{
			}

			public override Type ActualType()
			{
				return typeof(TPlISO_8859_6);
			}

			/// <summary>
			/// Returns a fresh instance each time.
			/// </summary>
			public override object @new()
			{
				return new TPlISO_8859_6();
			}
		}
	}
}
