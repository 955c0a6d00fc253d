/*
 * The Romanian ISO-8859-16 charset as a TPlASCII subclass that passes its metaclass to
 * RegisterCharset when initialized and answers identity queries with literals.
 */
using System;
using SBChSConvBase;
using static SBChSConvBase.__Global;

namespace csISO_8859_16
{
	public class TPlISO_8859_16 : TPlASCII
	{
		static TPlISO_8859_16()
		{
			RegisterCharset(TPlISO_8859_16.MetaClass.Instance);
		}

		/// <summary>
		/// Six comma-separated names, among them latin10 and l10.
		/// </summary>
		protected internal override string GetAliases() => "iso-8859-16,iso_8859-16:2001,iso_8859-16,latin10,l10,iso-ir-226";

		public override string GetCategory() => "South European";

		public override string GetDescription() => "Romanian (ISO-8859-16)";

		public override string GetClassNameStr() => "TPlISO_8859_16";

		public override TPlCharset.MetaClass GetMetaClass() => TPlISO_8859_16.MetaClass.Instance;
		
		public class MetaClass : TPlASCII.MetaClass
		{
			public static readonly MetaClass Instance = new MetaClass();

			protected internal MetaClass()
			{
			}

			public override Type ActualType()
			{
				return typeof(TPlISO_8859_16);
			}

			/// <summary>
			/// Each call constructs a separate instance, and nothing is cached.
			/// </summary>
			public override object @new()
			{
				return new TPlISO_8859_16();
			}
		}
	}
}
