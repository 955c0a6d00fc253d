/*
 * Four typed enumerators adapt a non-generic IEnumerator into generic ones, one each for
 * PackageProperty, Relationship, XMLAttribute and XMLElement. Only reads of Current go through the
 * Archiving.ObjectFilter delegate, and the result is cast to the element type. MoveNext and Reset
 * pass straight to the inner enumerator. Each read of Current calls the filter again.
 */
namespace nsoftware.@async.RalnoLor {
	
	public class PackagePropertyEnumerator : System.Collections.Generic.IEnumerator<PackageProperty> {
		private Archiving.ObjectFilter Wrap;
		private System.Collections.IEnumerator m_Enumerator = null;
		internal PackagePropertyEnumerator(System.Collections.IEnumerator enumerator, Archiving.ObjectFilter wrap) {
			m_Enumerator = enumerator;
			Wrap = wrap;
		}

		/// <summary>
		/// Null elements come back as null without calling Wrap, so the filter only ever sees
		/// non-null objects.
		/// </summary>
		protected object WrapHelper(object o) {
			return o == null ? null : Wrap(o);
		}

		public PackageProperty Current {
			// The cast throws InvalidCastException if Wrap returns something other than a
			// PackageProperty.
			get { return (PackageProperty)WrapHelper(m_Enumerator.Current); }
		}

		/// <summary>
		/// The non-generic Current runs the same filter, so both views of the enumerator yield the
		/// same wrapped object for each element.
		/// </summary>
		object System.Collections.IEnumerator.Current {
			get { return (object)WrapHelper(m_Enumerator.Current); }
		}

		public bool MoveNext() { return m_Enumerator.MoveNext(); }

		public void Reset() { m_Enumerator.Reset(); }

		/// <summary>
		/// Dispose only drops the reference and does not dispose the inner enumerator; any later
		/// MoveNext, Reset or Current throws NullReferenceException.
		/// </summary>
		public void Dispose() { m_Enumerator = null; }
	}			

	
	
	public class RelationshipEnumerator : System.Collections.Generic.IEnumerator<Relationship> {
		private Archiving.ObjectFilter Wrap;
		private System.Collections.IEnumerator m_Enumerator = null;
		internal RelationshipEnumerator(System.Collections.IEnumerator enumerator, Archiving.ObjectFilter wrap) {
			m_Enumerator = enumerator;
			Wrap = wrap;
		}

		/// <summary>
		/// Same null pass-through as in PackagePropertyEnumerator.
		/// </summary>
		protected object WrapHelper(object o) {
			return o == null ? null : Wrap(o);
		}

		public Relationship Current {
			get { return (Relationship)WrapHelper(m_Enumerator.Current); }
		}

		object System.Collections.IEnumerator.Current {
			get { return (object)WrapHelper(m_Enumerator.Current); }
		}

		public bool MoveNext() { return m_Enumerator.MoveNext(); }

		public void Reset() { m_Enumerator.Reset(); }

		public void Dispose() { m_Enumerator = null; }
	}			

	
	
	public class XMLAttributeEnumerator : System.Collections.Generic.IEnumerator<XMLAttribute> {
		private Archiving.ObjectFilter Wrap;
		private System.Collections.IEnumerator m_Enumerator = null;
		internal XMLAttributeEnumerator(System.Collections.IEnumerator enumerator, Archiving.ObjectFilter wrap) {
			m_Enumerator = enumerator;
			Wrap = wrap;
		}

		protected object WrapHelper(object o) {
			return o == null ? null : Wrap(o);
		}

		/// <summary>
		/// Wrap must return an XMLAttribute for non-null items, or the cast throws.
		/// </summary>
		public XMLAttribute Current {
			get { return (XMLAttribute)WrapHelper(m_Enumerator.Current); }
		}

		object System.Collections.IEnumerator.Current {
			get { return (object)WrapHelper(m_Enumerator.Current); }
		}

		public bool MoveNext() { return m_Enumerator.MoveNext(); }

		public void Reset() { m_Enumerator.Reset(); }

		public void Dispose() { m_Enumerator = null; }
	}			

	
	
	public class XMLElementEnumerator : System.Collections.Generic.IEnumerator<XMLElement> {
		private Archiving.ObjectFilter Wrap;
		private System.Collections.IEnumerator m_Enumerator = null;
		internal XMLElementEnumerator(System.Collections.IEnumerator enumerator, Archiving.ObjectFilter wrap) {
			m_Enumerator = enumerator;
			Wrap = wrap;
		}

		protected object WrapHelper(object o) {
			return o == null ? null : Wrap(o);
		}

		/// <summary>
		/// Wrap must return an XMLElement for non-null items, or the cast throws.
		/// </summary>
		public XMLElement Current {
			get { return (XMLElement)WrapHelper(m_Enumerator.Current); }
		}

		object System.Collections.IEnumerator.Current {
			get { return (object)WrapHelper(m_Enumerator.Current); }
		}

		public bool MoveNext() { return m_Enumerator.MoveNext(); }

		public void Reset() { m_Enumerator.Reset(); }

		/// <summary>
		/// After Dispose, every other member fails on the null inner enumerator.
		/// </summary>
		public void Dispose() { m_Enumerator = null; }
	}			
}
