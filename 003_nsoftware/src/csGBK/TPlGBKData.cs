/*
 * A TPlTableCharset subclass that only names itself and exposes a nested metaclass, whose shared
 * Instance is what GetMetaClass returns.
 */
using System;
using SBChSConvBase;
using static SBChSConvBase.__Global;

namespace csGBK
{
	public class TPlGBKData : TPlTableCharset
	{
		/// <summary>
		/// The string is kept equal to the class name by hand.
		/// </summary>
		public override string GetClassNameStr() => "TPlGBKData";

		public override TPlCharset.MetaClass GetMetaClass() => TPlGBKData.MetaClass.Instance;

		public class MetaClass : TPlTableCharset.MetaClass
		{
			public static readonly MetaClass Instance = new MetaClass();

			protected internal MetaClass()
			{
			}

			public override Type ActualType()
			{
				return typeof(TPlGBKData);
			}

			public override object @new()
			{
				return new TPlGBKData();
			}
		}

	}
}
