using System;
using System.Collections;
using System.Collections.Generic;
using CertificateTools;
namespace nsoftware.IPWorks {
	// Absent from the shipped files; written in the form of the other typed enumerators for the
	// generic GetEnumerator of FileAttachmentList.
	public class FileAttachmentEnumerator : System.Collections.Generic.IEnumerator<FileAttachment>  {

		internal FileAttachmentEnumerator(IEnumerator enumerator, ObjectTransform wrap) {
			this.m_Enumerator = enumerator;
			Wrap = wrap;
		}
		protected Object WrapHelper(Object o) {
			if (o != null) {
				return Wrap(o);
			}
			return null;
		}

		private IEnumerator m_Enumerator;
		private ObjectTransform Wrap;
		#region IEnumerator Methods
		public FileAttachment Current {
			get {
				return (FileAttachment) this.WrapHelper(m_Enumerator.Current);
			}
		}
		Object IEnumerator.Current {
			get {
				return this.WrapHelper(m_Enumerator.Current);
			}
		}
		public bool MoveNext() {
			return m_Enumerator.MoveNext();
		}
		public void Reset() {
			m_Enumerator.Reset();
		}

		public void Dispose() {
			this.m_Enumerator = null;
		}
		#endregion
	}
}
