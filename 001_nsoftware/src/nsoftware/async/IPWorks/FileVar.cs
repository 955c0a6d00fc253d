using System;
using System.ComponentModel;
using System.IO;
using Common;
using TlsHandshake;

namespace nsoftware.@async.IPWorks {
    /// <summary>
    /// A file to be uploaded over FTP/S, HTTP/S or similar services.
    /// </summary>
    public class FileVar : System.ICloneable,System.IDisposable, IDescriptor {
        /// <summary>
        /// Wrapped file. It is null after Dispose, so the properties, SetInputData and Clone then
        /// throw NullReferenceException.
        /// </summary>
        private NativeFileVar obj;

        /// <summary>
        /// Creates new file object.
        /// </summary>
        public FileVar() {
            obj = new NativeFileVar();
        }

        /// <summary>
        /// Creates new file object.
        /// </summary>
        public FileVar(string name, string fileName) {
            obj = new NativeFileVar(name, fileName);
        }

        /// <summary>
        /// Creates new file object.
        /// </summary>
        public FileVar(string name, Stream inputStream) {
            obj = new NativeFileVar(name, StreamAdapter.Wrap(inputStream));
        }


        /// <summary>
        /// Creates new file object.
        /// </summary>
        public FileVar(string name, byte[] inputData) {
            // The array is cloned so that later edits to the caller's array do not change the data
            // to upload. null is passed on as null.
            obj = new NativeFileVar(name, inputData != null ? (byte[])inputData.Clone() : null);
        }

        internal FileVar(NativeFileVar obj) {
            this.obj = obj;
        }

        internal NativeFileVar Unwrap() {
            return obj;
        }

        #region Properties
    
        /// <summary>
        ///  Declares the type of file being uploaded.
        /// </summary>
        [DefaultValue("")]
        public string ContentType {
            get {
                try {
                    return obj.GetContentType();
                } catch(MailException ex) {
                    // Same rule for every member: a MailException becomes IPWorksException, and
                    // other exceptions pass through.
                    throw new IPWorksException(ex);
                }
            }
            set {
                try {
                    obj.SetContentType(value);
                } catch(MailException ex) {
                    throw new IPWorksException(ex);
                }
            }
        }
    
        /// <summary>
        ///  The path to the file on the local system.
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
        ///  The data of this file as a byte array.
        /// </summary>
        public byte[] InputDataB {
            // Write-only, with no getter. The array is cloned for the same reason as in the
            // constructor.
            set {
                try {
                    obj.SetInputData(value != null ? (byte[])value.Clone() : null);
                } catch(MailException ex) {
                    throw new IPWorksException(ex);
                }
            }
        }
    
        /// <summary>
        ///  The data of this file as a string.
        /// </summary>
        public string InputData {
            set {
                try {
                    // Encoded with the encoding the file holds when this is set. This property
                    // cannot be read back.
                    obj.SetInputData(TextCodec.EncodeText(value, obj.GetEncoding()));
                } catch(MailException ex) {
                    throw new IPWorksException(ex);
                }
            }
        }
    
        /// <summary>
        ///  Sets the data of this file from a part of a byte array.
        /// </summary>
        public void SetInputData(byte[] inputData, int offset, int length) {
            try {
                // offset and length choose the part of inputData that is passed on. Errors from
                // that range check surface as IPWorksException only if they are raised as
                // MailException.
                obj.SetInputData(new byte[0]);
                obj.AppendInputData(inputData, offset, length);
            } catch(MailException ex) {
                throw new IPWorksException(ex);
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
                    return StreamAdapter.GetStream(obj.GetInputStream());
                } catch(MailException ex) {
                    throw new IPWorksException(ex);
                }
            }
            set {
                try {
                    obj.SetInputStream(StreamAdapter.Wrap(value));
                } catch(MailException ex) {
                    throw new IPWorksException(ex);
                }
            }
        }
    
        /// <summary>
        ///  The name of the input field as it will be passed to the server.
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
        /// Wraps the wrapped file's own clone. This throws NullReferenceException after Dispose.
        /// </summary>
        public object Clone() {
            return new FileVar((NativeFileVar) obj.Clone());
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
            return obj is IDescriptor && ((IDescriptor) obj).GetShouldSerialize();
        }

    }
}
