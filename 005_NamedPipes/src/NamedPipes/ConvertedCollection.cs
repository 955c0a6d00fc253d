/*
 * Wraps a non-generic collection so that copied items pass through a forward converter, while
 * Count, IsSynchronized and SyncRoot come straight from the source. Enumeration is handed to
 * WrappingListEnumerator along with the same converter.
 */
using System;
using System.Collections;
using System.Collections.Generic;
namespace NamedPipes
{
	internal class ConvertedCollection : ICollection
	{
		private ICollection _source;
		protected bool IsReadOnly;
		internal ObjectTransform ForwardConverter;
		internal ObjectTransform ReverseConverter;
		internal ConvertedCollection(ICollection source, ObjectTransform forwardConverter, ObjectTransform reverseConverter, bool isReadOnly)
		{
			_source = source;
			ForwardConverter = forwardConverter;
			ReverseConverter = reverseConverter;
			IsReadOnly = isReadOnly;
		}
		/// <summary>
		/// Null items skip the converter and stay null, so the converter never receives null.
		/// </summary>
		protected object ConvertForward(object value)
		{
			if (value != null)
			{
				return ForwardConverter(value);
			}
			return null;
		}
		protected object ConvertReverse(object value)
		{
			if (value != null)
			{
				return ReverseConverter(value);
			}
			return null;
		}
		/// <summary>
		/// Stops silently once the array is full. For example, copying 5 source items to a 4-slot
		/// array at index 2 writes only slots 2 and 3.
		/// </summary>
		public void CopyTo(Array array, int index)
		{
			IEnumerator enumerator = _source.GetEnumerator();
			while (enumerator.MoveNext())
			{
				if (index >= array.Length)
				{
					break;
				}
				array.SetValue(ConvertForward(enumerator.Current), index++);
			}
		}
		public int Count
		{
			get
			{
				return _source.Count;
			}
		}
		public bool IsSynchronized
		{
			get
			{
				return _source.IsSynchronized;
			}
		}
		public object SyncRoot
		{
			get
			{
				return _source.SyncRoot;
			}
		}
		public IEnumerator GetEnumerator()
		{
			return new WrappingListEnumerator(_source.GetEnumerator(), ForwardConverter);
		}
	}
}
