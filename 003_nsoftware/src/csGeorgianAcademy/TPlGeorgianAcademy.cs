/*
 * A Georgian charset on top of TPlASCII that registers itself through its metaclass and describes
 * itself with literal strings.
 */
using System;
using SBChSConvBase;
using static SBChSConvBase.__Global;

namespace csGeorgianAcademy
{
	public class TPlGeorgianAcademy : TPlASCII
	{
		static TPlGeorgianAcademy()
		{
			RegisterCharset(TPlGeorgianAcademy.MetaClass.Instance);
		}

		/// <summary>
		/// A single alias, so the string holds no commas.
		/// </summary>
		protected internal override string GetAliases() => "georgian-academy";

		public override string GetCategory() => "South European";

		public override string GetDescription() => "Georgian (Academy)";

		public override string GetClassNameStr() => "TPlGeorgianAcademy";

		public override TPlCharset.MetaClass GetMetaClass() => TPlGeorgianAcademy.MetaClass.Instance;

		public class MetaClass : TPlASCII.MetaClass
		{
			public static readonly MetaClass Instance = new MetaClass();

			protected internal MetaClass()
			{
			}

			public override Type ActualType()
			{
				return typeof(TPlGeorgianAcademy);
			}

			/// <summary>
			/// Returns a new instance on every call, matching the type that ActualType reports.
			/// </summary>
			public override object @new()
			{
				return new TPlGeorgianAcademy();
			}
		}
	}
}
