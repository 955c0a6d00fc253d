/*
 * The Baltic ISO-8859-4 charset as a TPlASCII subclass; its static constructor registers the
 * metaclass, which then reports the type and creates instances.
 */
using System;
using SBChSConvBase;
using static SBChSConvBase.__Global;

namespace csISO_8859_4
{
	public class TPlISO_8859_4 : TPlASCII
	{
		static TPlISO_8859_4()
		{
			RegisterCharset(TPlISO_8859_4.MetaClass.Instance);
		}

		/// <summary>
		/// Eight comma-separated names, ending with a numeric alias.
		/// </summary>
		protected internal override string GetAliases() => "iso-8859-4,csISOLatin4,ISO_8859-4,ISO_8859-4:1988,iso-ir-110,l4,latin4,28594";
		
		public override string GetCategory() => "Central European";

		public override string GetDescription() => "Baltic (ISO-8859-4)";

		public override string GetClassNameStr() => "TPlISO_8859_4";

		/// <summary>
		/// Returns this class's nested Instance, not the TPlASCII one, so ActualType reports
		/// TPlISO_8859_4.
		/// </summary>
		public override TPlCharset.MetaClass GetMetaClass() => TPlISO_8859_4.MetaClass.Instance;

		public class MetaClass : TPlASCII.MetaClass
		{
			public static readonly MetaClass Instance = new MetaClass();

			protected internal MetaClass()
			{
			}

			public override Type ActualType()
			{
				return typeof(TPlISO_8859_4);
			}

			public override object @new()
			{
				return new TPlISO_8859_4();
			}
		}
	}
}
