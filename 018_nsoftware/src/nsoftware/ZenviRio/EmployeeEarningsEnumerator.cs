/*
 * Gives a typed view of EmployeeEarnings over an untyped IEnumerator. Moving and resetting are
 * forwarded to the inner enumerator. Each Current read converts the raw item through the supplied
 * wrap delegate, and the typed property casts that result.
 */
namespace nsoftware.ZenviRio {
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using App.Transactions;
	
	public class EmployeeEarningsEnumerator : IEnumerator<EmployeeEarnings>
	{
  
		private App.Transactions.WrapDelegate Wrap;
		private IEnumerator m_Enumerator = null;

		internal EmployeeEarningsEnumerator(IEnumerator enumerator, App.Transactions.WrapDelegate wrap)
		{
			m_Enumerator = enumerator;
			Wrap = wrap;
		}

		protected Object WrapHelper(Object o)
		{
			// A null item skips the delegate and stays null.
			return (o == null) ? null : Wrap.Invoke(o);	
		}
    
		public EmployeeEarnings Current
		{
			get
			{
				return (EmployeeEarnings)WrapHelper(m_Enumerator.Current);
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
			// Clears only the reference, so later MoveNext, Reset or Current calls throw
			// NullReferenceException.
			m_Enumerator = null;
		}

	}
}
