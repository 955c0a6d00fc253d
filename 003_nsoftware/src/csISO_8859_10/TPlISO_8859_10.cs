/*
 * The ISO-8859-10 charset on TPlASCII, which registers its metaclass when the class is initialized
 * and returns its aliases, category and description as literals.
 */
using System;
using SBChSConvBase;
using static SBChSConvBase.__Global;

namespace csISO_8859_10
{
	public class TPlISO_8859_10 : TPlASCII
	{
		static TPlISO_8859_10()
		{
			RegisterCharset(TPlISO_8859_10.MetaClass.Instance);
		}

		/// <summary>
		/// Seven comma-separated names, including a year-suffixed form and two short forms (latin6,
		/// l6).
		/// </summary>
		protected internal override string GetAliases() => "iso-8859-10,iso_8859-10:1992,iso_8859-10,latin6,l6,csISOLatin6,iso-ir-157";

		public override string GetCategory() => "Central European";

		public override string GetDescription() => "Nordic (ISO-8859-10)";

		public override string GetClassNameStr() => "TPlISO_8859_10";

		public override TPlCharset.MetaClass GetMetaClass() => TPlISO_8859_10.MetaClass.Instance;

		public class MetaClass : TPlASCII.MetaClass
		{
			/// <summary>
			/// The shared object returned by GetMetaClass.
			/// </summary>
			public static readonly MetaClass Instance = new MetaClass();

			protected internal MetaClass()
			{
			}

			public override Type ActualType()
			{
				return typeof(TPlISO_8859_10);
			}

			public override object @new()
			{
				return new TPlISO_8859_10();
			}
		}
	}
}
