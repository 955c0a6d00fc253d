using System;
using Asn1Support;
using CertificateTools;
using System.Collections;
using System.Collections.Generic;

namespace nsoftware.IPWorks {
	/// <summary>
 /// Enumerator class for XMLAttribute.
 /// </summary>
	public class XMLAttributeEnumerator : IEnumerator<XMLAttribute>, System.Collections.IEnumerator, IDisposable  {
		/// <summary>
		/// Holds the reference until Dispose, which sets it to null. After that, MoveNext, Reset
		/// and Current throw NullReferenceException.
		/// </summary>
		private IEnumerator m_Enumerator;
		ObjectTransform Wrap;

		internal XMLAttributeEnumerator(IEnumerator enumerator, ObjectTransform wrap) {
			m_Enumerator = enumerator;
			Wrap = wrap;
		}

		#region IEnumerator Members
		/// <summary>
		/// Helper method for wrapping XMLAttributeEnumerator values.
		/// </summary>
		protected object WrapHelper(object o) {
			// Null entries skip the transform, so Current yields null for them.
			if (o != null) {
				return Wrap(o);
			}
			return null;
		}

		/// <summary>
  /// Returns the current element in the collection.
  /// </summary>

public XMLAttribute Current {
			get {
				// Throws InvalidCastException if the transform returns something other than an
				// XMLAttribute.
				return (XMLAttribute) WrapHelper(m_Enumerator.Current);
			}
		}

		object System.Collections.IEnumerator.Current {
			get {
				return WrapHelper(m_Enumerator.Current);
			}
		}
		
		/// <summary>
  /// Advances the enumerator to the next element in the collection.
  /// </summary>
  /// <returns>true if the enumerator was successfully advanced to the next element; false if the enumerator has passed the end of the collection.</returns>

public bool MoveNext() {
			return m_Enumerator.MoveNext();
		}
		/// <summary>
  /// Sets the enumerator to its initial position, which is before the first element in the collection.
  /// </summary>

public void Reset() {
			m_Enumerator.Reset();
		}
		
		/// <summary>
  /// Releases all resources used by the enumerator.
  /// </summary>

public void Dispose() {
			m_Enumerator = null;
		}
		#endregion
	}
}
