using System.Collections;


namespace ScriptHosting
{
	/// <summary>
	/// Converts each object that's enumerated to another object.
	/// </summary>
	internal sealed class TransformingEnumerator : IEnumerator
	{
		/// <summary>
		/// Applied lazily, each time Current is read, so every read calls the converter again.
		/// </summary>
		private ObjectConverter converter;

		private IEnumerator inner = null;

		/// <summary>
		/// Initializes a new instance of the <see cref="TransformingEnumerator"/> class with
		/// the specified underlying enumerator that will enumerate objects
		/// that need to be enumerated.
		/// </summary>
		internal TransformingEnumerator(IEnumerator enumerator, ObjectConverter transform)
		{
			inner = enumerator;
			converter = transform;
		}
			
		/// <summary>
		/// Converts the specified object with the transform delegate; null stays null.
		/// </summary>
		protected object Transform(object T)
		{
			return (T == null) ? (null) : (converter(T));
		}

		/// <summary>
		/// Gets the current object being enumerated.
		/// </summary>
		public object Current
		{
			get
			{
				return Transform(inner.Current);
			}
		}

		/// <summary>
		/// Advances the enumeration to the next element of the collection.
		/// </summary>
		public bool MoveNext()
		{
			// Moving and resetting go straight to the inner enumerator, and only values read
			// through Current are transformed.
			return inner.MoveNext();
		}

	
		/// <summary>
		/// Sets the enumerator to its initial position, which is before the first element in the collection.
		/// </summary>
		public void Reset()
		{
			inner.Reset();
		}
	}
}
