/*
 * Presents an untyped IEnumerator as a typed sequence of DepositLine. MoveNext and Reset go
 * straight to the inner enumerator. Each Current read passes the inner item through the wrap
 * delegate given at construction.
 */
namespace nsoftware.ZenviRio {
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using App.Transactions;
	
	public class DepositLineEnumerator : IEnumerator<DepositLine>
	{
  
		private App.Transactions.WrapDelegate Wrap;
		private IEnumerator m_Enumerator = null;

		internal DepositLineEnumerator(IEnumerator enumerator, App.Transactions.WrapDelegate wrap)
		{
			m_Enumerator = enumerator;
			Wrap = wrap;
		}

		protected Object WrapHelper(Object o)
		{
			// Null items come back as null without calling the delegate. Other items go through
			// the delegate on every read, not once per item.
			return (o == null) ? null : Wrap.Invoke(o);	
		}
    
		public DepositLine Current
		{
			get
			{
				return (DepositLine)WrapHelper(m_Enumerator.Current);
			}
		}

		object IEnumerator.Current
		{
			get
			{
				return WrapHelper(m_Enumerator.Current);
			}
		}

		public bool MoveNext()
		{
			return m_Enumerator.MoveNext();
		}

		public void Reset()
		{
			m_Enumerator.Reset();
		}

		public void Dispose()
		{
			m_Enumerator = null;
		}

	}
}
