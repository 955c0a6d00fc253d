/*
 * The Central European ISO-8859-2 charset on TPlASCII, registered from its static constructor
 * through the shared metaclass that also creates its instances.
 */
using System;
using SBChSConvBase;
using static SBChSConvBase.__Global;

namespace csISO_8859_2
{
	public class TPlISO_8859_2 : TPlASCII
	{
		static TPlISO_8859_2()
		{
			RegisterCharset(TPlISO_8859_2.MetaClass.Instance);
		}

		/// <summary>
		/// Nine comma-separated aliases, the last of which is a bare number.
		/// </summary>
		protected internal override string GetAliases() => "iso-8859-2,csISOLatin2,iso_8859-2,iso_8859-2:1987,iso8859-2,iso-ir-101,l2,latin2,28592";

		public override string GetCategory() => "Central European";

		public override string GetDescription() => "Central European (ISO-8859-2)";

		/// <summary>
		/// Returned as a literal, so it has to be updated if the class is renamed.
		/// </summary>
		public override string GetClassNameStr() => "TPlISO_8859_2";

		public override TPlCharset.MetaClass GetMetaClass() => TPlISO_8859_2.MetaClass.Instance;
		
		public class MetaClass : TPlASCII.MetaClass
		{
			public static readonly MetaClass Instance = new MetaClass();

			protected internal MetaClass()
			{
			}

			public override Type ActualType()
			{
				return typeof(TPlISO_8859_2);
			}

			public override object @new()
			{
				return new TPlISO_8859_2();
			}
		}
	}
}
