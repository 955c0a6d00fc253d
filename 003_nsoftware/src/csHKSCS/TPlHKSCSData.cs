using System;
using SBChSConvBase;
using static SBChSConvBase.__Global;

namespace csHKSCS
{
	/// <summary>
	/// There is no static constructor, so nothing registers this table set from this class itself.
	/// GetClassNameStr and GetMetaClass are its only overrides.
	/// </summary>
	public class TPlHKSCSData : TPlTableCharset
	{
		public override string GetClassNameStr() => "TPlHKSCSData";

		public override TPlCharset.MetaClass GetMetaClass() => TPlHKSCSData.MetaClass.Instance;

		public class MetaClass : TPlTableCharset.MetaClass
		{
			public static readonly MetaClass Instance = new MetaClass();

			protected internal MetaClass()
			{
			}

			public override Type ActualType()
			{
				return typeof(TPlHKSCSData);
			}

			public override object @new()
			{
				return new TPlHKSCSData();
			}
		}

	}
}
