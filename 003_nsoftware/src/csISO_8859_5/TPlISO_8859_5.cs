/*
 * The ISO-8859-5 Cyrillic charset on TPlASCII; the static constructor passes its metaclass to
 * RegisterCharset, and the remaining overrides return literal category, description and class name
 * strings.
 */
using System;
using SBChSConvBase;
using static SBChSConvBase.__Global;

namespace csISO_8859_5
{
	public class TPlISO_8859_5 : TPlASCII
	{
		static TPlISO_8859_5()
		{
			// Runs once, before the first use of TPlISO_8859_5; touching only MetaClass.Instance
			// does not run it.
			RegisterCharset(TPlISO_8859_5.MetaClass.Instance);
		}

		/// <summary>
		/// Seven aliases are listed, including the generic name cyrillic and the numeric entry 28595.
		/// </summary>
		protected internal override string GetAliases() => "iso-8859-5,csISOLatinCyrillic,cyrillic,ISO_8859-5,ISO_8859-5:1988,iso-ir-144,28595";

		public override string GetCategory() => "Cyrillic";

		public override string GetDescription() => "Cyrillic (ISO-8859-5)";

		public override string GetClassNameStr() => "TPlISO_8859_5";

		public override TPlCharset.MetaClass GetMetaClass() => TPlISO_8859_5.MetaClass.Instance;

		public class MetaClass : TPlASCII.MetaClass
		{
			public static readonly MetaClass Instance = new MetaClass();

			protected internal MetaClass()
			{
			}

			public override Type ActualType()
			{
				return typeof(TPlISO_8859_5);
			}

			public override object @new()
			{
				// A new object per call.
				return new TPlISO_8859_5();
			}
		}
	}
}
