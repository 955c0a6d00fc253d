namespace nsoftware.ZenviRio {
using System;

	/// <summary>
	/// Provides a strongly typed enumerator for <see cref="QBCard" />.
	/// </summary>
	public class QBCardEnumerator : System.Collections.Generic.IEnumerator<QBCard>, System.IDisposable, System.Collections.IEnumerator
	{
        internal QBCardEnumerator(System.Collections.IEnumerator enumerator, App.Transactions.WrapDelegate wrap) 
        { 
            m_Enumerator = enumerator;
			Wrap = wrap;
        }

        protected object WrapHelper(object o) 
        {
			// Null elements stay null without calling Wrap; others are converted again on every
			// read of Current.
			return (o == null) ? null : Wrap.Invoke(o);
		}

		/// <summary>Gets the current <see cref="QBCard" />.</summary>
		public QBCard Current 
		{
			get 
			{
				// Throws InvalidCastException if Wrap returns something other than a QBCard.
				return (QBCard)WrapHelper(m_Enumerator.Current);
			}
		}

		object System.Collections.IEnumerator.Current
		{
			get 
			{
				return WrapHelper(m_Enumerator.Current);
			}
		}

		/// <summary>Advances the enumerator to the next element of the collection.</summary>
		public bool MoveNext()
		{
			return m_Enumerator.MoveNext();
		}

		/// <summary>Sets the enumerator to its initial position, which is before the first element in the collection.</summary>
		public void Reset()
		{

			m_Enumerator.Reset();
		}

        public void Dispose() 
        {
			// Only drops the inner enumerator; later calls on this instance throw
			// NullReferenceException.
			m_Enumerator = null;
        }

		private System.Collections.IEnumerator m_Enumerator = null;
        private App.Transactions.WrapDelegate Wrap;
	}

}
