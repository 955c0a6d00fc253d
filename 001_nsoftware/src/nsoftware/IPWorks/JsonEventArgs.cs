using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Security.Permissions;
using norviNor;
namespace nsoftware.IPWorks {
    /// <summary>Exception thrown by the component.</summary>
    [Serializable]
    public class IPWorksJsonException : IPWorksException {
        /// <summary>Initializes a new instance of the IPWorksJsonException class.</summary>
        public IPWorksJsonException() : base() { }

        /// <summary>Initializes a new instance of the IPWorksJsonException class.</summary>
        public IPWorksJsonException(string msg) : base(msg) { }

        /// <summary>Initializes a new instance of the IPWorksJsonException class.</summary>
        public IPWorksJsonException(string msg, System.Exception e) : base(msg, e) { }

        /// <summary>Initializes a new instance of the IPWorksJsonException class from serialized data.</summary>
        protected IPWorksJsonException(SerializationInfo info, StreamingContext context)
            : base(info, context) { }

        /// <summary>
        /// Adds no data of its own, so serialization matches the base exception.
        /// </summary>
        [System.Security.SecurityCritical]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
        }
        /// <summary>
        /// Wraps an engine error for callers of the public API.
        /// </summary>
        internal IPWorksJsonException(VOw e) : base(e)
        {
        }

    }
    /// <summary>Fires every time characters are returned.</summary>
    public class JsonCharactersEventArgs : EventArgs {
        /// <summary>
		/// The characters being returned.
		/// </summary>
       public string Text {
          get { return _Text; }
       }

         /// <summary>
         /// Set by the firing component; empty-payload events below keep it for consistency with
         /// the other args.
         /// </summary>
         internal string Charset = null;
	       internal string _Text = null;
        public JsonCharactersEventArgs(){}
    }

    /// <summary>Fires when the component has been assembled from a JSON document.</summary>
    public class JsonEndDocumentEventArgs : EventArgs {
         /// <summary>
         /// Carries no data; subscribers only learn that the document ended.
         /// </summary>
         internal string Charset = null;
        public JsonEndDocumentEventArgs(){}
    }

    /// <summary>Fires when the end of a JSON Element has been assembled from a JSON document.</summary>
    public class JsonEndElementEventArgs : EventArgs {
        /// <summary>
		/// The name of the element.
		/// </summary>
       public string Element {
          get { return _Element; }
       }

         internal string Charset = null;
	       internal string _Element = null;
        public JsonEndElementEventArgs(){}
    }

    /// <summary>Information about errors during data delivery.</summary>
    public class JsonErrorEventArgs : EventArgs {
        /// <summary>
		/// The error code that is returned with this error.
		/// </summary>
       public int ErrorCode {
          get { return _ErrorCode; }
       }

		/// <summary>
		/// Text description of the error.
		/// </summary>
       public string Description {
          get { return _Description; }
       }
         /// <summary>
         /// Plain read-only data; the values are filled in internally before the event fires.
         /// </summary>
         internal string Charset = null;
	       internal int _ErrorCode = 0;
	       internal string _Description = null;
        public JsonErrorEventArgs(){}
    }

    /// <summary>Fires every time ignorable whitespace is returned.</summary>
    public class JsonIgnorableWhitespaceEventArgs : EventArgs {
        /// <summary>
		/// The returned whitespace.
		/// </summary>
       public string Text {
          get { return _Text; }
       }

         /// <summary>
         /// The text is whitespace only, which the parser reports apart from the characters it
         /// keeps.
         /// </summary>
         internal string Charset = null;
	       internal string _Text = null;
        public JsonIgnorableWhitespaceEventArgs(){}
    }

    /// <summary>Fires once for each piece of JSON received from the remote host.</summary>
    public class JsonJSONEventArgs : EventArgs {
        /// <summary>
		/// A piece of JSON received from the remote host.
		/// </summary>
       public string Text {
          get { return _Text; }
       }

         internal string Charset = null;
	       internal string _Text = null;
        public JsonJSONEventArgs(){}
    }

    /// <summary>Fires when the component has started assembling a JSON document.</summary>
    public class JsonStartDocumentEventArgs : EventArgs {
         /// <summary>
         /// Carries no data; subscribers only learn that assembling a document began.
         /// </summary>
         internal string Charset = null;
        public JsonStartDocumentEventArgs(){}
    }

    /// <summary>Fires when the start of a new JSON Element has been assembled from a JSON document.</summary>
    public class JsonStartElementEventArgs : EventArgs {
        /// <summary>
		/// The name of the element.
		/// </summary>
       public string Element {
          get { return _Element; }
       }

         /// <summary>
         /// Element holds the name exactly as the parser passes it in; it is not validated here.
         /// </summary>
         internal string Charset = null;
	       internal string _Element = null;
        public JsonStartElementEventArgs(){}
    }
}
