using System;
using System.ComponentModel;
using System.IO;
using Common;
using TlsHandshake;

namespace nsoftware.@async.IPWorks {
    /// <summary>
    /// An attachment to an HTTP request e.g. a file or form field value.
    /// </summary>
    public class FileAttachment : System.ICloneable,System.IDisposable, IDescriptor {
        /// <summary>
        /// Wrapped attachment. It is null after Dispose, so the properties, SetData and Clone then
        /// throw NullReferenceException.
        /// </summary>
        private Attachment obj;

        /// <summary>
        /// Creates new fileAttachment object.
        /// </summary>
        public FileAttachment() {
            obj = new Attachment();
        }

        /// <summary>
        /// Creates new fileAttachment object.
        /// </summary>
        public FileAttachment(string fileName) {
            obj = new Attachment(fileName);
        }

        /// <summary>
        /// Creates new fileAttachment object.
        /// </summary>
        public FileAttachment(string name, string fileName) {
            obj = new Attachment(name, fileName);
        }

        /// <summary>
        /// Creates new fileAttachment object.
        /// </summary>
        public FileAttachment(string name, Stream inputStream) {
            obj = new Attachment(name, StreamAdapter.Wrap(inputStream));
        }

        /// <summary>
        /// Creates new fileAttachment object.
        /// </summary>
        public FileAttachment(string name, Stream inputStream, string encoding) {
            obj = new Attachment(name, StreamAdapter.Wrap(inputStream), encoding);
        }

        internal FileAttachment(Attachment obj) {
            this.obj = obj;
        }

        internal Attachment Unwrap() {
            return obj;
        }

        #region Properties
    
        /// <summary>
        ///  The content of this attachment as a byte array.
        /// </summary>
        public byte[] DataB {
            get {
                try {
                    return obj.GetBytes();
                } catch(MailException ex) {
                    // Same rule for every member: a MailException becomes IPWorksException, and
                    // other exceptions pass through.
                    throw new IPWorksException(ex);
                }
            }
            set {
                try {
                    // The array is cloned so that later edits to the caller's array do not change
                    // the attachment. null is passed on as null.
                    obj.SetData(value != null ? (byte[])value.Clone() : null);
                } catch(MailException ex) {
                    throw new IPWorksException(ex);
                }
            }
        }
    
        /// <summary>
        ///  The content of this attachment as a string.
        /// </summary>
        public string Data {
            get {
                try {
                    // Decoded with the attachment's own encoding. Text survives a set and get only
                    // as far as that encoding can represent it.
                    return TextCodec.DecodeText(obj.GetBytes(), obj.GetEncoding());
                } catch(MailException ex) {
                    throw new IPWorksException(ex);
                }
            }
            set {
                try {
                    // Encoded with the encoding the attachment holds at the moment of the call.
                    // Changing the encoding later does not re-encode data already set.
                    obj.SetData(TextCodec.EncodeText(value, obj.GetEncoding()));
                } catch(MailException ex) {
                    throw new IPWorksException(ex);
                }
            }
        }
    
        /// <summary>
        ///  Sets the content of this attachment from a part of a byte array.
        /// </summary>
        public void SetData(byte[] data, int offset, int length) {
            try {
                obj.SetContentRange(data, offset, length);
            } catch(MailException ex) {
                throw new IPWorksException(ex);
            }
        }
    
        /// <summary>
        ///  The filename if the attachment is a file.
        /// </summary>
        [DefaultValue("")]
        public string FileName {
            get {
                try {
                    return obj.GetDisplayName();
                } catch(MailException ex) {
                    throw new IPWorksException(ex);
                }
            }
            set {
                try {
                    obj.SetDescription(value);
                } catch(MailException ex) {
                    throw new IPWorksException(ex);
                }
            }
        }
    
        /// <summary>
        ///  This property allows a file to be attached as a stream.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
        public Stream InputStream {
            get {
                try {
                    return StreamAdapter.GetStream(obj.GetOwner());
                } catch(MailException ex) {
                    throw new IPWorksException(ex);
                }
            }
            set {
                try {
                    obj.SetOwner(StreamAdapter.Wrap(value));
                } catch(MailException ex) {
                    throw new IPWorksException(ex);
                }
            }
        }
    
        /// <summary>
        ///  The name of the form field, for multi-part attachments.
        /// </summary>
        [DefaultValue("")]
        public string Name {
            get {
                try {
                    return obj.GetName();
                } catch(MailException ex) {
                    throw new IPWorksException(ex);
                }
            }
            set {
                try {
                    obj.SetName(value);
                } catch(MailException ex) {
                    throw new IPWorksException(ex);
                }
            }
        }
    
        #endregion


        /// <summary>
        /// A repeated call finds obj null and only assigns null again.
        /// </summary>
        public void Dispose() {
            if (obj != null && obj is IDisposable)
                ((IDisposable) obj).Dispose();
            
            obj = null;
        }

        /// <summary>
        /// Wraps the attachment's own clone. This throws NullReferenceException after Dispose.
        /// </summary>
        public object Clone() {
            return new FileAttachment((Attachment) obj.Clone());
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public string[] GetDescriptiveProps() {
            // Returns an empty array when the wrapped object is not an IDescriptor, including
            // after Dispose.
            if (obj is IDescriptor)
                return ((IDescriptor) obj).GetDescriptiveProps();

            return new string[0];
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool GetShouldSerialize() {
            // False when the wrapped object is not an IDescriptor or has been disposed.
            return obj is IDescriptor && ((IDescriptor) obj).GetShouldSerialize();
        }

    }
}
