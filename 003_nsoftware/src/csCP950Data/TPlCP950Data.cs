/*
 * A table-based charset type whose nested MetaClass acts as its factory: GetMetaClass returns the
 * shared Instance, which reports the type and builds new objects, and nothing in this class
 * registers it.
 */
using System;
using SBChSConvBase;
using static SBChSConvBase.__Global;

namespace csCP950Data
{
	public class TPlCP950Data : TPlTableCharset
	{
		public override string GetClassNameStr() => "TPlCP950Data";

		public override TPlCharset.MetaClass GetMetaClass() => TPlCP950Data.MetaClass.Instance;

		public class MetaClass : TPlTableCharset.MetaClass
		{
			public static readonly MetaClass Instance = new MetaClass();

			protected internal MetaClass()
			{
			}

			public override Type ActualType()
			{
				return typeof(TPlCP950Data);
			}

			public override object @new()
			{
				return new TPlCP950Data();
			}
		}
	}
}
