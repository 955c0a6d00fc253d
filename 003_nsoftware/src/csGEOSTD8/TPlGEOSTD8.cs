/*
 * An ASCII-derived Georgian charset: type initialization passes its metaclass to RegisterCharset,
 * and the remaining overrides return fixed names, aliases and grouping text.
 */
using System;
using SBChSConvBase;
using static SBChSConvBase.__Global;

namespace csGEOSTD8
{
	public class TPlGEOSTD8 : TPlASCII
	{
		/// <summary>
		/// Runs once, before the first instance or static member of TPlGEOSTD8 is used; reading
		/// MetaClass.Instance alone does not trigger it, because the nested class is a separate
		/// type.
		/// </summary>
		static TPlGEOSTD8()
		{
			RegisterCharset(TPlGEOSTD8.MetaClass.Instance);
		}

		protected internal override string GetAliases() => "geostd8,geo8-gov";

		public override string GetCategory() => "South European";

		public override string GetDescription() => "Georgian (GEOSTD8)";

		public override string GetClassNameStr() => "TPlGEOSTD8";

		public override TPlCharset.MetaClass GetMetaClass() => TPlGEOSTD8.MetaClass.Instance;

		public class MetaClass : TPlASCII.MetaClass
		{
			public static readonly MetaClass Instance = new MetaClass();

			protected internal MetaClass()
			{
			}

			public override Type ActualType()
			{
				return typeof(TPlGEOSTD8);
			}

			public override object @new()
			{
				return new TPlGEOSTD8();
			}
		}
	}
}
