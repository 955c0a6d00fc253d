/*
 * The Baltic ISO-8859-13 charset over TPlASCII: its static constructor hands the metaclass to
 * RegisterCharset, and the overrides supply literal names and grouping.
 */
using System;
using SBChSConvBase;
using static SBChSConvBase.__Global;

namespace csISO_8859_13
{
	public class TPlISO_8859_13 : TPlASCII
	{
		static TPlISO_8859_13()
		{
			RegisterCharset(TPlISO_8859_13.MetaClass.Instance);
		}

		/// <summary>
		/// Five comma-separated aliases, from the full name down to the short form l7.
		/// </summary>
		protected internal override string GetAliases() => "iso-8859-13,iso_8859-13:1998,iso_8859-13,latin7,l7";

		public override string GetCategory() => "Central European";

		public override string GetDescription() => "Baltic (ISO-8859-13)";

		public override string GetClassNameStr() => "TPlISO_8859_13";

		public override TPlCharset.MetaClass GetMetaClass() => TPlISO_8859_13.MetaClass.Instance;

		public class MetaClass : TPlASCII.MetaClass
		{
			public static readonly MetaClass Instance = new MetaClass();

			protected internal MetaClass()
			{
			}

			public override Type ActualType()
			{
				return typeof(TPlISO_8859_13);
			}

			public override object @new()
			{
				return new TPlISO_8859_13();
			}
		}
	}
}
