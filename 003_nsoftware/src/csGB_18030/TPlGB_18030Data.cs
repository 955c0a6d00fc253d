/*
 * A table-driven charset with no static constructor, so no registration happens here; GetMetaClass
 * returns its nested MetaClass singleton.
 */
using System;
using SBChSConvBase;
using static SBChSConvBase.__Global;

namespace csGB_18030
{
	public class TPlGB_18030Data : TPlTableCharset
	{
		public override string GetClassNameStr() => "TPlGB_18030Data";

		public override TPlCharset.MetaClass GetMetaClass() => TPlGB_18030Data.MetaClass.Instance;

		public class MetaClass : TPlTableCharset.MetaClass
		{
			public static readonly MetaClass Instance = new MetaClass();

			protected internal MetaClass()
			{
			}

			public override Type ActualType()
			{
				return typeof(TPlGB_18030Data);
			}

			public override object @new()
			{
				// Each call yields a new object, not a cached one.
				return new TPlGB_18030Data();
			}
		}
	}
}
