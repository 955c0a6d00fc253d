/*
 * The ISO-8859-11 Thai charset as a TPlASCII subclass that registers its metaclass from a static
 * constructor and reports fixed identity strings.
 */
using System;
using SBChSConvBase;
using static SBChSConvBase.__Global;

namespace csISO_8859_11
{
	public class TPlISO_8859_11 : TPlASCII
	{
		static TPlISO_8859_11()
		{
			RegisterCharset(TPlISO_8859_11.MetaClass.Instance);
		}

		/// <summary>
		/// Only one alias is listed.
		/// </summary>
		protected internal override string GetAliases() => "iso-8859-11";

		public override string GetCategory() => "South-West Asian";

		public override string GetDescription() => "Thai (ISO-8859-11/TIS-620)";

		public override string GetClassNameStr() => "TPlISO_8859_11";

		public override TPlCharset.MetaClass GetMetaClass() => TPlISO_8859_11.MetaClass.Instance;

		public class MetaClass : TPlASCII.MetaClass
		{
			public static readonly MetaClass Instance = new MetaClass();

			protected internal MetaClass()
			{
			}

			public override Type ActualType()
			{
				return typeof(TPlISO_8859_11);
			}

			/// <summary>
			/// Creates a new TPlISO_8859_11 on each call, while the metaclass itself stays shared.
			/// </summary>
			public override object @new()
			{
				return new TPlISO_8859_11();
			}
		}
	}
}
