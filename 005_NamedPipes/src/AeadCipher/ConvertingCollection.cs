/*
 * Presents a non-generic collection through a forward converter. Items read through CopyTo or
 * enumeration are converted, while Count, IsSynchronized and SyncRoot come straight from the
 * wrapped collection.
 */
using System;
using System.Collections;
namespace AeadCipher
{
	internal class ConvertingCollection : ICollection, IEnumerable
	{
		private ICollection innerCollection;

		protected bool isInverse;

		internal ObjectFilterCallback ForwardConverter;

		internal ObjectFilterCallback BackwardConverter;

		internal ConvertingCollection(ICollection collection, ObjectFilterCallback forwardConverter, ObjectFilterCallback backwardConverter, bool inverse)
		{
			innerCollection = collection;
			ForwardConverter = forwardConverter;
			BackwardConverter = backwardConverter;
			isInverse = inverse;
		}

		/// <summary>
		/// A null value returns null without calling the delegate, so the converter never sees
		/// null.
		/// </summary>
		protected object ConvertForward(object value)
		{
			if (value != null)
			{
				return ForwardConverter(value);
			}
			return null;
		}

		protected object ConvertBackward(object value)
		{
			if (value != null)
			{
				return BackwardConverter(value);
			}
			return null;
		}

		public void CopyTo(Array array, int index)
		{
			IEnumerator enumerator = ((IEnumerable)innerCollection).GetEnumerator();
			// Copying stops at the array's end instead of throwing. For example, with five items,
			// index 2 and an array of length 4, only the first two converted items land, in slots
			// 2 and 3.
			while (enumerator.MoveNext() && index < array.Length)
			{
				array.SetValue(ConvertForward(enumerator.Current), index++);
			}
		}

		public int Count
		{
			get
			{
				return innerCollection.Count;
			}
		}

		public bool IsSynchronized
		{
			get
			{
				return innerCollection.IsSynchronized;
			}
		}

		public object SyncRoot
		{
			get
			{
				return innerCollection.SyncRoot;
			}
		}

		public IEnumerator GetEnumerator()
		{
			// The enumerator receives the converter delegate, not this wrapper.
			return new ConvertingEnumerator2(((IEnumerable)innerCollection).GetEnumerator(), ForwardConverter);
		}
	}
}
