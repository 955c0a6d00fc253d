/*
 * The logical Hebrew charset as a subclass of TPlISO_8859_8, which replaces only its identity
 * strings and metaclass and registers that metaclass in its own static constructor.
 */
using System;
using SBChSConvBase;
using static SBChSConvBase.__Global;
using csISO_8859_8;

namespace csISO_8859_8i
{
	public class TPlISO_8859_8i : TPlISO_8859_8
	{
		static TPlISO_8859_8i()
		{
			RegisterCharset(TPlISO_8859_8i.MetaClass.Instance);
		}

		protected internal override string GetAliases() => "iso-8859-8-i,logical,38598";

		public override string GetCategory() => "Hebrew";

		public override string GetDescription() => "Hebrew-Logical (ISO-8859-8-i)";
		
		public override string GetClassNameStr() => "TPlISO_8859_8i";

		public override TPlCharset.MetaClass GetMetaClass() => TPlISO_8859_8i.MetaClass.Instance;

		public new class MetaClass : TPlISO_8859_8.MetaClass
		{
			public new static readonly MetaClass Instance = new MetaClass();

			protected internal MetaClass()
			{
			}

			public override Type ActualType()
			{
				return typeof(TPlISO_8859_8i);
			}

			public override object @new()
			{
				return new TPlISO_8859_8i();
			}
		}
	}
}
