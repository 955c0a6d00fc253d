namespace nsoftware.SecureBlackbox { 
   using System.Collections;
   using System.Collections.Generic;
   
   ///<summary>
   /// An iterator that traverses the collection represented by a ConnectionInfoCollection instance.
   /// </summary>
   public class ConnectionInfoEnumerator : IEnumerator<ConnectionInfo>
   {
      private sbx220w.QyQ Wrap;
      /// <summary>
      /// Cleared by Dispose, after which MoveNext, Reset or Current throw NullReferenceException.
      /// </summary>
      private IEnumerator m_Enumerator = null;

      internal ConnectionInfoEnumerator(IEnumerator enumerator, sbx220w.QyQ wrap) {
         this.m_Enumerator = enumerator;
         this.Wrap = wrap;
      }

      /// <summary>
      /// A helper method that applies the correct wrapper to the given object.
      /// </summary>
      protected object WrapHelper(object o) {
         // Null items are returned as null without calling Wrap. The typed Current casts the
         // result, so Wrap must yield a ConnectionInfo or the read throws InvalidCastException.
         return o == null ? null : Wrap(o);
      }

      ///<summary> 
      /// The current item in the iterated collection. 
      /// </summary> 
      public ConnectionInfo Current { get { return (ConnectionInfo)this.WrapHelper(m_Enumerator.Current); } }

      /// <summary>
      /// Wrap runs again on every read, since nothing is cached between calls.
      /// </summary>
      object IEnumerator.Current { get { return this.WrapHelper(m_Enumerator.Current); } }

      ///<summary>
      /// Advances the iterator.
      /// </summary>
      /// <return> false if the end of the collection has been reached, true otherwise. </return>
      public bool MoveNext() { return m_Enumerator.MoveNext(); }

      ///<summary> 
      /// Reset the enumerator to its initial state.
      /// </summary>
      public void Reset() { m_Enumerator.Reset(); }

      ///<summary> 
      /// Frees resources associated with the iterator.
      /// </summary>
      public void Dispose() { m_Enumerator = null; }               
   }
}
