/*
 * Declares internal contracts for data channels, byte sinks and length sources. It also provides a
 * dictionary enumerator that passes keys through unchanged and runs each value through a
 * ValueTransform when it is read. Position and order come entirely from the wrapped enumerator,
 * and the wrapper adds only the transform.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace norsarix {
	internal delegate object ValueTransform(object value);
    internal interface IDataChannel
    {
		void WriteString(String text);

		void SetEnabled(bool enabled);

		bool Matches(String text);

		void Store(byte[] buffer, int offset, int count);

		void SetLimit(int limit);

		void Begin();

		void Initialize();

		void Release();

		bool IsActive();
    }
    internal interface IDataSink
    {
        void Put(byte[] buffer, int offset, int count);
    }
    internal interface ILengthProvider
    {
        long GetLength();
    }
    internal sealed class FieldTable
    {
        internal static Dictionary<String, int> FieldIds;
    }
    internal sealed class ConvertingDictionaryEnumerator: System.Collections.IDictionaryEnumerator
    {
        private ValueTransform transform;
        private System.Collections.IDictionaryEnumerator inner = null;
        internal ConvertingDictionaryEnumerator(System.Collections.IDictionaryEnumerator source, ValueTransform valueTransform)
        {
            inner = source;
            transform = valueTransform;
        }
        protected object Convert(object value)
        {
            // A null value short-circuits here, so the transform never receives null.
            if (value == null) return null;
            return transform(value);
        }
        public System.Collections.DictionaryEntry Entry
        {
            // Builds a fresh entry on each read, so Value is converted again on every access of
            // Entry or Current, and a transform with side effects runs each time.
            get { return new System.Collections.DictionaryEntry(Key, Value); }
        }
        public object Key
        {
            get { return inner.Key; }
        }
        public object Value
        {
            get { return Convert(inner.Value); }
        }
        public bool MoveNext()
        {
            return inner.MoveNext();
        }
        public void Reset()
        {
            inner.Reset();
        }
        public object Current
        {
            get { return Entry; }
        }
    }
}
