/*
 * A table-based charset class whose only behavior here is naming itself and handing out its nested
 * metaclass singleton.
 */
using System;
using SBChSConvBase;
using static SBChSConvBase.__Global;

namespace csGB_2312
{
	public class TPlGB_2312 : TPlTableCharset
	{
		public override string GetClassNameStr() => "TPlGB_2312";

		public override TPlCharset.MetaClass GetMetaClass() => TPlGB_2312.MetaClass.Instance;

		public class MetaClass : TPlTableCharset.MetaClass
		{
			public static readonly MetaClass Instance = new MetaClass();

			protected internal MetaClass()
			{
			}

			public override Type ActualType()
			{
				return typeof(TPlGB_2312);
			}

			/// <summary>
			/// Every call builds a separate TPlGB_2312 object.
			/// </summary>
			public override object @new()
			{
				return new TPlGB_2312();
			}
		}
	}

}
