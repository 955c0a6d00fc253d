/*
 * Presents a list of core signature items as XMLSignature objects through IList. Core
 * XmlSignatureItem values are stored; each is wrapped into a new XMLSignature when read and
 * unwrapped back when written, searched or removed, and nulls pass through unchanged. A read-only
 * flag makes every mutator throw NotSupportedException. Core.SignatureList is the typed core
 * collection that can back the wrapper. It creates native XAdES lists and items and refuses to
 * copy from other collection types.
 */
using System;
using System.Collections;

namespace nsoftware.SecureBlackbox
{
    public sealed class XMLSignatureList : ICloneable, IList
    {
        /// <summary>
        /// Holds the core items that all reads and writes go through. m_ListObj is the same object
        /// when the list is a Core.SignatureList and null otherwise.
        /// </summary>
        private IList m_List;
        private Core.SignatureList m_ListObj;
        private bool readOnly;

        // constructs a stand-alone collection
        public XMLSignatureList()
        {
            m_ListObj = new Core.SignatureList();
            m_List = m_ListObj;
            readOnly = false;
        }

        // constructs a dependent collection
        internal XMLSignatureList(IList list, bool readOnly)
        {
            m_ListObj = null;
            m_List = list;
            this.readOnly = readOnly;
        }
        /// <summary>
        /// The unused dummy argument only separates this overload from the IList one, so that a
        /// SignatureList backing also keeps m_ListObj set.
        /// </summary>
        internal XMLSignatureList(Core.SignatureList list, bool readOnly, int dummy)
        {
            m_ListObj = list;
            m_List = list;
            this.readOnly = readOnly;
        }

        /// <summary>
        /// Returns null for lists built from a plain IList.
        /// </summary>
        internal object GetUnderlyingObject()
        {
            return m_ListObj;
        }

        public int Add(object value)
        {
            if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
            return m_List.Add(UnwrapHelper(value));
        }

        public bool Contains(object value)
        {
            return m_List.Contains(UnwrapHelper(value));
        }

        public int IndexOf(object value)
        {
            return m_List.IndexOf(UnwrapHelper(value));
        }

        public void Insert(int index, object value)
        {
            if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
            m_List.Insert(index, UnwrapHelper(value));
        }

        object IList.this[int index]
        {
            get
            {
                return WrapHelper(m_List[index]);
            }

            set
            {
                if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
                m_List[index] = UnwrapHelper(value);
            }
        }

        public void Remove(object value)
        {
            if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
            m_List.Remove(UnwrapHelper(value));
        }

        public void CopyTo(Array array, int index)
        {
            IEnumerator enumerator = m_List.GetEnumerator();

            // Copying stops at the array's end instead of failing, so elements that do not fit are
            // not copied.
            while (enumerator.MoveNext() && index < array.Length)
            {
                array.SetValue(WrapHelper(enumerator.Current), index++);
            }
        }

        /// <summary>
        /// Creates a new XMLSignature on every call, so two reads of the same index give different
        /// wrapper objects over the same core item.
        /// </summary>
        private static object Wrap(object o)
        {
            if (o is XMLSignature)
                return o;
            return new XMLSignature((Core.XmlSignatureItem)o);
        }
        private static object Unwrap(object o)
        {
            if (o is Core.XmlSignatureItem)
                return o;
            // Any value that is neither a core item nor an XMLSignature fails this cast with
            // InvalidCastException.
            return ((XMLSignature)o).Unwrap();
        }

        private object WrapHelper(object o)
        {
            if (o != null)
                return Wrap(o);
            return null;
        }

        private object UnwrapHelper(object o)
        {
            if (o != null)
                return Unwrap(o);
            return null;
        }

        public int Count
        {
            get { return m_List.Count; }
        }

        public bool IsSynchronized
        {
            get { return m_List.IsSynchronized; }
        }

        public object SyncRoot
        {
            get { return m_List.SyncRoot; }
        }

        public void AddRange(XMLSignatureList coll)
        {
            // Adds a clone of each item rather than the item itself, so the two lists do not share
            // signatures; Add still enforces the read-only check.
            foreach (XMLSignature item in coll)
                this.Add((XMLSignature)item.Clone());
        }

        public void Clear()
        {
            if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
            m_List.Clear();
        }

        public bool IsFixedSize
        {
            get { return m_List.IsFixedSize; }
        }

        public bool IsReadOnly
        {
            get { return readOnly; }
        }

        public void RemoveAt(int index)
        {
            if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
            m_List.RemoveAt(index);
        }

        public XMLSignature this[int index]
        {
            get
            {
                return (XMLSignature)WrapHelper(m_List[index]);
            }

            set
            {
                if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
                m_List[index] = UnwrapHelper(value);
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            // Wrap is used directly because ConvertingEnumerator already skips null elements.
            return new Core.ConvertingEnumerator(m_List.GetEnumerator(), new Core.ObjectTransformEvent(Wrap));
        }

        public object Clone()
        {
            Core.ObjectList arr = new Core.ObjectList();
            // Each signature is cloned and stored unwrapped in an ObjectList, so the copy holds
            // independent items and keeps the read-only setting. It is built with the IList
            // constructor, so its GetUnderlyingObject returns null.
            for (int i = 0; i < this.Count; i++)
                arr.Add(this[i] == null ? null : UnwrapHelper(this[i].Clone()));
            return new XMLSignatureList(arr, readOnly);
        }


    }
}


namespace Core
{
using System; 
using System.Collections; 
using System.Runtime.CompilerServices;
using nsoftware.SecureBlackbox; 
 
	[ClassInfo("XMLSignatureList","XMLSignature")]
	public class SignatureList : ItemList , IList
	{
		/// <summary>
		/// Factory overrides that produce the native XAdES collection and item types.
		/// </summary>
		public override ObjectCollection CreateInstance()
		{
			ObjectCollection result = new NativeXAdESSignatureList();
			return result; 
		}
 
		public override CloneableItem CreateItem()
		{
			CloneableItem result = new NativeXAdESSignature();
			return result; 
		}
 
		public XmlSignatureItem GetSignature(int index)
		{
			SignatureList self = this;
			XmlSignatureItem result;
			result = (XmlSignatureItem)self.GetItem(index);
 
			return result; 
		}
 
		/// <summary>
		/// Any source that is not a SignatureList is rejected through
		/// ValueUtilities.ThrowInvalidObjectType before the base copy runs.
		/// </summary>
		public override void CopyFrom(ObjectCollection source)
		{
			if(!(source is SignatureList))
			{
				ValueUtilities.ThrowInvalidObjectType();
			}
			base.CopyFrom(source); 
		}
 
		/// <summary>
		/// IndexerName gives the compiled indexer the property name SignatureItem. It has no setter
		/// and returns each item cast to XmlSignatureItem.
		/// </summary>
		[IndexerName("SignatureItem")]
		public XmlSignatureItem this[int index]
		{
			get
			{
				SignatureList self = this;
				{
					return self.GetSignature(index);
				}
			}
		}
 
	}
}
