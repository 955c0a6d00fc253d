/*
 * A thread that calls P.d() once when it runs and discards any exception. The nested pl class
 * supplies the metaclass that GetMetaClass returns.
 */
using System;

namespace talvilin
{
	public class IhO : SBThreading.TElThread
	{
		protected Ihy P;
		protected override void Execute()
		{
			try
			{
				P.d();
			}
			catch (System.Exception)
			{
				
			}
		}
		
		public IhO(Ihy a): base(true)
		{
			P = a;
		}
		
		public override MetaClass GetMetaClass()
		{
			return IhO.pl.P;
		}
		
		public class pl : SBThreading.TElThread.MetaClass
		{
			internal readonly static IhO.pl P;
			public pl() : base()
			{
			}
			
			public override System.Type get_ActualType()
			{
				return typeof(IhO);
			}
			
			static pl()
			{
				P = new IhO.pl();
			}
		}
	}
}
