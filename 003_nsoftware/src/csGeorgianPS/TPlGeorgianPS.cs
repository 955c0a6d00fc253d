/*
 * A Georgian charset class derived from TPlASCII, registered from its static constructor with the
 * shared metaclass that also serves as its factory.
 */
using System;
using SBChSConvBase;
using static SBChSConvBase.__Global;

namespace csGeorgianPS
{
	public class TPlGeorgianPS : TPlASCII
	{
		static TPlGeorgianPS()
		{
			RegisterCharset(TPlGeorgianPS.MetaClass.Instance);
		}

		protected internal override string GetAliases() => "georgian-ps";

		public override string GetCategory() => "South European";

		public override string GetDescription() => "Georgian (PS)";

		public override string GetClassNameStr() => "TPlGeorgianPS";

		public override TPlCharset.MetaClass GetMetaClass() => TPlGeorgianPS.MetaClass.Instance;

		public class MetaClass : TPlASCII.MetaClass
		{
			/// <summary>
			/// One shared metaclass object, created when the nested class is initialized and handed
			/// out by GetMetaClass.
			/// </summary>
			public static readonly MetaClass Instance = new MetaClass();

			protected internal MetaClass()
			{
			}

			public override Type ActualType()
			{
				return typeof(TPlGeorgianPS);
			}

			public override object @new()
			{
				return new TPlGeorgianPS();
			}
		}
	}
}
