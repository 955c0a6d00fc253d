/*
 * The Greek ISO-8859-7 charset as a TPlASCII subclass that registers its metaclass from the static
 * constructor and reports fixed identity strings.
 */
using System;
using SBChSConvBase;
using static SBChSConvBase.__Global;

namespace csISO_8859_7
{
	public class TPlISO_8859_7 : TPlASCII
	{
		static TPlISO_8859_7()
		{
			RegisterCharset(TPlISO_8859_7.MetaClass.Instance);
		}

		/// <summary>
		/// Ten comma-separated aliases, among them greek and greek8, ending with a numeric entry.
		/// </summary>
		protected internal override string GetAliases() => "iso-8859-7,csISOLatinGreek,ECMA-118,ELOT_928,greek,greek8,ISO_8859-7,ISO_8859-7:1987,iso-ir-126,28597";

		public override string GetCategory() => "South European";

		public override string GetDescription() => "Greek (ISO-8859-7)";

		public override string GetClassNameStr() => "TPlISO_8859_7";

		public override TPlCharset.MetaClass GetMetaClass() => TPlISO_8859_7.MetaClass.Instance;

		public class MetaClass : TPlASCII.MetaClass
		{
			public static readonly MetaClass Instance = new MetaClass();

			protected internal MetaClass()
			{
			}

			public override Type ActualType()
			{
				// Kept in step with @new below.
				return typeof(TPlISO_8859_7);
			}

			public override object @new()
			{
				return new TPlISO_8859_7();
			}
		}
	}
}
