/*
 * The HP Roman-8 charset as a TPlASCII subclass whose static constructor registers its metaclass;
 * the other overrides return fixed identity strings.
 */
using System;
using SBChSConvBase;
using static SBChSConvBase.__Global;

namespace csHPRoman8
{
	public class TPlHPRoman8 : TPlASCII
	{
		static TPlHPRoman8()
		{
			RegisterCharset(TPlHPRoman8.MetaClass.Instance);
		}

		/// <summary>
		/// Five comma-separated names with no spaces between them, in mixed lower and mixed case.
		/// </summary>
		protected internal override string GetAliases() => "hp-roman8,roman8,r8,csHPRoman8,X-roman8";
		
		public override string GetCategory() => "Western European";

		public override string GetDescription() => "HP Roman-8";
		
		public override string GetClassNameStr() => "TPlHPRoman8";

		public override TPlCharset.MetaClass GetMetaClass() => TPlHPRoman8.MetaClass.Instance;

		public class MetaClass : TPlASCII.MetaClass
		{
			public static readonly MetaClass Instance = new MetaClass();

			protected internal MetaClass()
			{
			}

			public override Type ActualType()
			{
				return typeof(TPlHPRoman8);
			}

			/// <summary>
			/// Gives a fresh object per call.
			/// </summary>
			public override object @new()
			{
				return new TPlHPRoman8();
			}
		}
	}
}
