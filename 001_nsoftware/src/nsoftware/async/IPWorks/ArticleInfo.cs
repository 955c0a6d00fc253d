using System;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Drawing.Design;
using nsoftware.async.IPWorks;
namespace nsoftware.async.IPWorks {
	/// <summary>
	///   The type of parameter that holds information about an article on an NNTP server.
	/// </summary>
	public sealed class ArticleInfoList : System.Collections.Generic.IList<ArticleInfo>, System.Collections.IList, ICloneable {

		/// <summary>
		/// The backing list holds native handles. ArticleInfo wrappers are built on each read and
		/// stripped on each write, so a wrapper returned by this list shares state with the stored
		/// entry. Wrap and Unwrap accept both forms.
		/// </summary>
		System.Collections.IList m_List;
		/// <summary>
		/// This flag is fixed at construction. Every mutating member checks it, and IsReadOnly
		/// reports it rather than the backing list's own setting.
		/// </summary>
		bool readOnly;

		/// <summary>
		/// The list is used as given, not copied, so changes made through either reference are seen
		/// by the other.
		/// </summary>
		internal ArticleInfoList(System.Collections.IList list, bool readOnly) {
			this.m_List = list;
			this.readOnly = readOnly;
		}

		/// <summary>
		/// Adds a new element at the end of the collection.
		/// </summary>
		public void Add(ArticleInfo value) {
			if (this.readOnly) {
				throw new NotSupportedException("Operation prohibited: list is read-only.");
			}
			// A null value is stored as null. Any other value is reduced to its handle, so the
			// caller's wrapper and the stored entry share one handle.
			m_List.Add(UnwrapHelper(value));
		}
		
		/// <summary>   Determines whether the list contains a specific value.</summary>
		public bool Contains(ArticleInfo value) {
			// The backing list compares handles, so a wrapper obtained from this list is found
			// even though every read yields a new wrapper object.
			return m_List.Contains(UnwrapHelper(value));
		}

		/// <summary>   Searches for the specified object and returns the zero-based index of the first occurrence within the list.</summary>
		public int IndexOf(ArticleInfo value) {
			return m_List.IndexOf(UnwrapHelper(value));
		}

		/// <summary>   Inserts an element into the list at the specified index.</summary>
		public void Insert(int index, ArticleInfo value) {
			if (this.readOnly) {
				throw new NotSupportedException("Operation prohibited: list is read-only.");
			}
			m_List.Insert(index, UnwrapHelper(value));
		}

		/// <summary>   Removes the first occurrence of a specific value from the list.</summary>
		public bool Remove(ArticleInfo value) {
			if (this.readOnly) {
				throw new NotSupportedException("Operation prohibited: list is read-only.");
			}
			// Checked before removing because IList.Remove returns nothing. True means one
			// occurrence was present and has been removed.
			bool ret = m_List.Contains(UnwrapHelper(value));
			m_List.Remove(UnwrapHelper(value));
			return ret;
		}

		/// <summary>   Copies the collection to a one-dimensional System.Array.</summary>
		public void CopyTo(ArticleInfo[] array, int index) {
			System.Collections.IEnumerator e = GetEnumerator();
			// Copying stops when the array is full. Any remaining elements are left out without an
			// exception.
			while (e.MoveNext() && (index < array.Length))
				array.SetValue(WrapHelper(e.Current), index++);
		}

		/// <summary>   Returns an enumerator that can iterate through the collection.</summary>
		public System.Collections.Generic.IEnumerator<ArticleInfo> GetEnumerator() {
			// Each element is wrapped only when the enumerator reaches it.
			return new ArticleInfoEnumerator(this.m_List.GetEnumerator(), new FtpClient.WrapCallback(Wrap));
		}

		/// <summary>   Adds a new element at the end of the list.</summary>
		public int Add(object value) {
			if (this.readOnly) {
				throw new NotSupportedException("Operation prohibited: list is read-only.");
			}
			return m_List.Add(UnwrapHelper(value));
		}
		
		/// <summary>   Returns a value that determines whether the list contains a specific value.</summary>
		public bool Contains(object value) {
			return m_List.Contains(UnwrapHelper(value));
		}

		/// <summary>   Searches for the specified object and returns the zero-based index of the first occurrence within the list.</summary>
		public int IndexOf(object value) {
			return m_List.IndexOf(UnwrapHelper(value));
		}

		/// <summary>   Inserts an element into the list at the specified index.</summary>
		public void Insert(int index, object value) {
			if (this.readOnly) {
				throw new NotSupportedException("Operation prohibited: list is read-only.");
			}
			m_List.Insert(index, UnwrapHelper(value));
		}

		/// <summary>   Gets or sets the element at the specified index in the list.</summary>
		object System.Collections.IList.this[int index] {
			get {
				// Each read builds a fresh wrapper, so two reads of one index give different
				// objects over the same handle.
				return WrapHelper(m_List[index]);
			}
			set {
				if (this.readOnly) {
					throw new NotSupportedException("Operation prohibited: list is read-only.");
				}
				m_List[index] = UnwrapHelper(value);
			}
		}

		/// <summary>   Removes the first occurrence of a specific value from the list.</summary>
		public void Remove(object value) {
			if (this.readOnly) {
				throw new NotSupportedException("Operation prohibited: list is read-only.");
			}
			m_List.Remove(UnwrapHelper(value));
		}

		/// <summary>   Copies the collection to a one-dimensional System.Array.</summary>
		public void CopyTo(System.Array array, int index) {
			System.Collections.IEnumerator e = ((System.Collections.IEnumerable)m_List).GetEnumerator();
			while (e.MoveNext() && (index < array.Length))
				array.SetValue(WrapHelper(e.Current), index++);
		}

		/// <summary>
		/// Elements already stored as ArticleInfo are returned as they are.
		/// Anything else must be an ArticleInfoHandle, or the cast throws InvalidCastException.
		/// </summary>
		static object Wrap(object o) {
			if (o is ArticleInfo)
				return o;
			return new ArticleInfo((FtpClient.ArticleInfoHandle)o);
		}

		/// <summary>
		/// A value that is neither a handle nor an ArticleInfo fails the cast with
		/// InvalidCastException.
		/// </summary>
		static object Unwrap(object o) {
			if (o is FtpClient.ArticleInfoHandle)
				return o;
			return ((ArticleInfo)o).Unwrap();
		}

		/// <summary>
		/// Null passes through in both directions, so the backing list may hold null entries.
		/// </summary>
		object WrapHelper(object o) { return o == null ? null : Wrap(o); }
		object UnwrapHelper(object o) { return o == null ? null : Unwrap(o); }

		/// <summary>   The number of elements currently contained in the ArticleInfoList.</summary>
		public int Count {
			get {
				return m_List.Count;
			}
		}

		/// <summary>Returns true if the ArticleInfoList is synchronized.</summary>
		public bool IsSynchronized {
			get {
				return m_List.IsSynchronized;
			}
		}

		/// <summary>Returns the synchronization root for the ArticleInfoList.</summary>
		public object SyncRoot {
			get {
				return m_List.SyncRoot;
			}
		}

		/// <summary>   Adds a range of objects at the end of the ArticleInfoList.</summary>
		public void AddRange(ArticleInfoList  coll) {
			// Each element is cloned, so the two lists share no handles afterwards. A read-only
			// target throws on the first element, while an empty source adds nothing and does not
			// throw.
			foreach (ArticleInfo o in coll)
				this.Add((ArticleInfo)o.Clone());
		}

		/// <summary>   Removes all objects from the ArticleInfoList.</summary>
		public void Clear() {
			if (this.readOnly) {
				throw new NotSupportedException("Operation prohibited: list is read-only.");
			}
			m_List.Clear();
		}
		
		/// <summary>
		/// These explicit interface members forward to the public ones, so the read-only check
		/// applies whichever interface the caller uses.
		/// </summary>
		void System.Collections.Generic.ICollection<ArticleInfo>.Clear() { this.Clear(); }
		void System.Collections.IList.Clear() { this.Clear(); }

		/// <summary>Returns true if the ArticleInfoList has a fixed size.</summary>
		public bool IsFixedSize {
			get {
				return m_List.IsFixedSize;
			}
		}

		/// <summary>   Returns a value that indicates if the List is readonly.</summary>
		public bool IsReadOnly {
			get {
				return this.readOnly;
			}
		}
		
		bool System.Collections.Generic.ICollection<ArticleInfo>.IsReadOnly { get { return this.IsReadOnly; } }
		bool System.Collections.IList.IsReadOnly { get { return this.IsReadOnly; } }

		/// <summary>   Removes the element at the specified index.</summary>
		public void RemoveAt(int index) {
			if (this.readOnly) {
				throw new NotSupportedException("Operation prohibited: list is read-only.");
			}
			m_List.RemoveAt(index);
		}

		void System.Collections.Generic.IList<ArticleInfo>.RemoveAt(int index) { this.RemoveAt(index); }
		void System.Collections.IList.RemoveAt(int index) { this.RemoveAt(index); }

		/// <summary>   Gets or sets the element at the specified index in the collection.</summary>
		public ArticleInfo this[int index] {
			get {
				return (ArticleInfo)WrapHelper(m_List[index]);
			}
			set {
				if (this.readOnly) {
					throw new NotSupportedException("Operation prohibited: list is read-only.");
				}
				m_List[index] = UnwrapHelper(value);
			}
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() { return new FtpClient.WrappingEnumerator(m_List.GetEnumerator(), new FtpClient.WrapCallback(Wrap)); }
		
		/// <summary>
		///  Creates a deep copy of this list.
		/// </summary>
		public object Clone() {
			// The copy stores the handles of the cloned ArticleInfo objects, as this list does.
			// It keeps this list's read-only flag.
			FtpLogging.ObjectList newList = new FtpLogging.ObjectList();
			for (int i = 0; i < this.Count; ++i) {
				newList.Add(this[i] == null ? null : UnwrapHelper(this[i].Clone()));
			}
			return new ArticleInfoList(newList, this.readOnly);
		}
	 
	}

	/// <summary>   This enumerator allows several collections to return ArticleInfo enumerators.</summary>
	public class ArticleInfoEnumerator : System.Collections.Generic.IEnumerator<ArticleInfo>, System.Collections.IEnumerator, IDisposable {
		private System.Collections.IEnumerator m_Enumerator;
		FtpClient.WrapCallback Wrap;

		/// <summary>
		/// The callback decides how raw elements become ArticleInfo objects. Each access to Current
		/// runs it again and builds a new object.
		/// </summary>
		internal ArticleInfoEnumerator(System.Collections.IEnumerator enumerator, FtpClient.WrapCallback wrap) {
			this.m_Enumerator = enumerator;
			this.Wrap = wrap;
		}

		protected object WrapHelper(object o) { return o == null ? null : Wrap((object)o); }
		
		/// <summary>   Returns the current ArticleInfo.</summary>
		public ArticleInfo Current {
			get {
				return (ArticleInfo)WrapHelper(m_Enumerator.Current);
			}
		}

		object System.Collections.IEnumerator.Current {
			get {
				return WrapHelper(m_Enumerator.Current);
			}
		}

		/// <summary>   Moves to the next ArticleInfo.</summary>
		public bool MoveNext() {
			return m_Enumerator.MoveNext();
		}

		/// <summary>   Resets the enumeration back to the beginning.</summary>
		public void Reset() {
			m_Enumerator.Reset();
		}
		
		/// <summary>   Dispose implementation for this enumerator.</summary>
		public void Dispose() {
			// The inner enumerator is released here, not disposed. Any later MoveNext, Current or
			// Reset on this instance throws NullReferenceException.
			this.m_Enumerator = null;
		}
	}
	
	/// <summary>
	///   The type of parameter that holds information about an article on an NNTP server.
	/// </summary>
	public class ArticleInfo : FtpClient.IDescribable, ICloneable, IDisposable {

		#region Constructors

		/// <summary>
		/// Builds a new, independent handle. The internal constructor instead adopts an existing
		/// one.
		/// </summary>
		public ArticleInfo() {
			this.obj = new FtpClient.ArticleInfoHandle();
		}

		#endregion

		#region Properties

		/// <summary> The number of lines in the article body. Interpretation: The number of lines in the body of the article. Related Properties: ArticleSize</summary>
		[DefaultValue(0)]
		public long ArticleLines {
			get {
				try {
					// Only OAuthException from the handle is converted to IPWorksException. Other
					// exceptions pass through unchanged, including the NullReferenceException
					// raised after Dispose.
					return obj.GetArticleLines() ;
				} catch (FtpClient.OAuthException ex) {
					throw new IPWorksException(ex);
				}
			}
		}


		/// <summary> Article number for the article. Interpretation: This is the number that was sent back from the server in the article list. It corresponds to position of the article in the newsgroup and has no relation to the MessageId. Related Properties: MessageId</summary>
		[DefaultValue(0)]
		public long ArticleNumber {
			get {
				try {
					return obj.GetArticleNumber() ;
				} catch (FtpClient.OAuthException ex) {
					throw new IPWorksException(ex);
				}
			}
		}


		/// <summary> The number of bytes in the article. Interpretation: The number of bytes in the article, including headers, body, and end-of-line markers. Related Properties: ArticleLines</summary>
		[DefaultValue(0)]
		public long ArticleSize {
			get {
				try {
					return obj.GetArticleSize() ;
				} catch (FtpClient.OAuthException ex) {
					throw new IPWorksException(ex);
				}
			}
		}


		/// <summary> Date and time the article was posted. Interpretation: Date and time the article was posted, in string format as specified in RFC 2822.</summary>
		[DefaultValue("")]
		public string Date {
			get {
				try {
					return obj.GetDate() ;
				} catch (FtpClient.OAuthException ex) {
					throw new IPWorksException(ex);
				}
			}
		}


		/// <summary> The name of the message poster. Interpretation: The name of the message poster, they will often also have an email address listed after the name which is used when replying privately.</summary>
		[DefaultValue("")]
		public string From {
			get {
				try {
					return obj.GetFrom() ;
				} catch (FtpClient.OAuthException ex) {
					throw new IPWorksException(ex);
				}
			}
		}


		/// <summary> The message id associated with an article. Interpretation: This is the place to reference an article. It is a text value not a numeric value. Though arguably not the easiest to use for a tech savvy developer it is the preferred method because it global in scope. With RFC 850 a server could end up returning a different article for a given article id, however with RFC 977 an Message id which can also be used to reference an article. Related Properties: ArticleNumber</summary>
		[DefaultValue("")]
		public string MessageId {
			get {
				try {
					return obj.GetMessageId() ;
				} catch (FtpClient.OAuthException ex) {
					throw new IPWorksException(ex);
				}
			}
		}


		/// <summary> A list of additional headers in the article.</summary>
		[DefaultValue("")]
		public string OtherHeaders {
			get {
				try {
					return obj.GetOtherHeaders() ;
				} catch (FtpClient.OAuthException ex) {
					throw new IPWorksException(ex);
				}
			}
		}


		/// <summary> References associated with the article. This field is part of RFC standards 850, 1036, and 977 Interpretation: This is a list of messages separated by spaces. Since the message is base on a string rather than a number it is fairly safe to say that if this value does not exist then the article in question was not specified in RFC 977.</summary>
		[DefaultValue("")]
		public string References {
			get {
				try {
					return obj.GetReferences() ;
				} catch (FtpClient.OAuthException ex) {
					throw new IPWorksException(ex);
				}
			}
		}


		/// <summary> Subject of the article. Interpretation: The subject of the article.</summary>
		[DefaultValue("")]
		public string Subject {
			get {
				try {
					return obj.GetSubject() ;
				} catch (FtpClient.OAuthException ex) {
					throw new IPWorksException(ex);
				}
			}
		}


		#endregion

		#region Fields

		/// <summary>
		/// All state lives in this handle. A wrapper handed out by ArticleInfoList shares it with
		/// the list entry, so disposing that wrapper also disposes the handle the list still holds.
		/// </summary>
		private FtpClient.ArticleInfoHandle obj;

		#endregion
		#region Constructors

		/// <summary>
		///   Disposes this class.
		/// </summary>
		public void Dispose() {
			// Because obj is cleared afterwards, a second call does nothing. A handle that is not
			// IDisposable is simply dropped.
			if (this.obj != null && this.obj is IDisposable) 
				((IDisposable)this.obj).Dispose();
			this.obj = null;
		}

		#endregion

		internal FtpClient.ArticleInfoHandle Unwrap() { return this.obj; }
		/// <summary>
		/// Adopts the handle without copying it, so the caller and this wrapper share one handle.
		/// </summary>
		internal ArticleInfo(FtpClient.ArticleInfoHandle obj) { this.obj = obj; }
		/// <summary>
		///   Creates a deep copy of this ArticleInfo.
		/// </summary>
		public object Clone() {
			// The copy is made by the handle's own Clone. It throws NullReferenceException once
			// this instance is disposed.
			return new ArticleInfo((FtpClient.ArticleInfoHandle)this.obj.Clone());
		}

        [System.ComponentModel.EditorBrowsable(EditorBrowsableState.Never)]
		public string[] GetDescriptiveProps() 
		{
			// After Dispose the handle is null and fails this test, so a disposed instance reports
			// an empty array.
			if (this.obj is FtpClient.IDescribable) 
				return ((FtpClient.IDescribable)this.obj).GetDescriptiveProps();
			return new string[0];
		}

		[System.ComponentModel.EditorBrowsable(EditorBrowsableState.Never)]
		public bool GetShouldSerialize() 
		{
			// Returns false after Dispose, or when the handle does not describe itself.
			return (this.obj is FtpClient.IDescribable) && ((FtpClient.IDescribable)this.obj).GetShouldSerialize();
		}

	}
}
