using System;
using System.Collections;
using System.Collections.Generic;
namespace nsoftware.ZenviRio {
	/*<summary> 
		Enumerates ItemLine type elements. 
	</summary>*/
	public class ItemLineEnumerator: System.Collections.Generic.IEnumerator<ItemLine>, IDisposable, System.Collections.IEnumerator{

		internal ItemLineEnumerator(System.Collections.IEnumerator enumerator,App.Transactions.WrapDelegate wrap){
			m_Enumerator = enumerator;
			Wrap = wrap;
		}

		private App.Transactions.WrapDelegate Wrap;
		/// <summary>
		/// A null raw element stays null and never reaches Wrap.
		/// </summary>
		protected object WrapHelper(object o){
			return (o==null?null:Wrap(o));
		}


		private System.Collections.IEnumerator m_Enumerator = null;

		// Gets current element in the ItemLineEnumerator
		public ItemLine Current{
			// Wrap runs on every read, and its result must be an ItemLine or the cast throws.
			get{return (ItemLine)WrapHelper(m_Enumerator.Current);}
		}
		object System.Collections.IEnumerator.Current {
			get{return (object)WrapHelper(m_Enumerator.Current);}
		}

		// Returns false if moved past last element
		public bool MoveNext() {
			return m_Enumerator.MoveNext();
		}

		// Resets the enumerator
		public void Reset() {
			m_Enumerator.Reset();
		}

		//Disposes the enumerator
		public void Dispose() {
			// Drops the raw enumerator without disposing it, so any later call throws.
			m_Enumerator = null;
		}

	}
}
