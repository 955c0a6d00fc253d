/*
 * The ISO-8859-15 Western European charset over TPlASCII; type initialization registers its
 * metaclass, which reports the type and builds instances.
 */
using System;
using SBChSConvBase;
using static SBChSConvBase.__Global;

namespace csISO_8859_15
{
	public class TPlISO_8859_15 : TPlASCII
	{
		static TPlISO_8859_15()
		{
			// Runs once, before the first use of TPlISO_8859_15; accessing the nested MetaClass
			// alone does not run it.
			RegisterCharset(TPlISO_8859_15.MetaClass.Instance);
		}

		/// <summary>
		/// Six aliases, including both latin9 and Latin-9.
		/// </summary>
		protected internal override string GetAliases() => "iso-8859-15,iso_8859-15:1998,iso_8859-15,latin9,l9,Latin-9";

		public override string GetCategory() => "Western European";

		public override string GetDescription() => "Western European (ISO-8859-15)";

		public override string GetClassNameStr() => "TPlISO_8859_15";

		public override TPlCharset.MetaClass GetMetaClass() => TPlISO_8859_15.MetaClass.Instance;

		public class MetaClass : TPlASCII.MetaClass
		{
			public static readonly MetaClass Instance = new MetaClass();

			protected internal MetaClass()
			{
			}

			public override Type ActualType()
			{
				return typeof(TPlISO_8859_15);
			}

			public override object @new()
			{
				return new TPlISO_8859_15();
			}
		}
	}
}
