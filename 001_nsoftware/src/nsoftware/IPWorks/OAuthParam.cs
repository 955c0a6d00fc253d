using System;
using System.ComponentModel;
using Asn1Support;
using CertificateTools;
namespace nsoftware.IPWorks {
    /// <summary>
    /// A user-configured OAuth parameter.
    /// </summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class OAuthParam : System.ICloneable, System.IDisposable, IDescriptiveProps
    {

        // The following class is wrapped by this class.
        NameValueEntry obj;

        public OAuthParam()
        {
            obj = new NameValueEntry();

        }

        public OAuthParam(string name, string value)
        {
            obj = new NameValueEntry(name, value);

        }

        /// <summary>
        /// The given NameValueEntry is wrapped without copying, so changes through this wrapper
        /// reach every other holder of that entry.
        /// </summary>
        internal OAuthParam(NameValueEntry obj)
        {
            this.obj = obj;
        }

        /// <summary>
        /// Provides access to the wrapped object.
        /// </summary>
        internal NameValueEntry Unwrap()
        {
            return obj;
        }

        /// <summary>
        /// The name of the OAuth parameter.
        /// </summary>
        [DefaultValue("")]
        public string Name {
                get {
                    try {
                        // NativeException from the inner entry is rethrown as IPWorksException,
                        // and other exceptions pass through.
                        return (string)(obj.GetName());
                    }
                    catch(NativeException e){
                        throw new IPWorksException(e);
                    }
                }

                set {
                    try {
                        obj.SetName(value);
                    }
                    catch(NativeException e){
                        throw new IPWorksException(e);
                    }
                }

        }
        /// <summary>
        /// The value of the OAuth parameter.
        /// </summary>
        [DefaultValue("")]
        public string Value {
                get {
                    try {
                        return (string)(obj.GetValue());
                    }
                    catch(NativeException e){
                        throw new IPWorksException(e);
                    }
                }

                set {
                    try {
                        obj.SetValue(value);
                    }
                    catch(NativeException e){
                        throw new IPWorksException(e);
                    }
                }

        }
        
        

        /** <summary>Releases resources used by the component.</summary> */
        public void Dispose()
        {
            // After Dispose, Name, Value and Clone throw NullReferenceException, which is not
            // turned into IPWorksException.
            if (obj != null && obj is System.IDisposable)
                ((System.IDisposable) obj).Dispose();
            obj = null;
        }

        /** <summary>Creates a copy of the object and returns it.</summary> */
        public object Clone()
        {
            // This wraps a clone of the inner entry, so the copy and this parameter can change
            // independently.
            return new OAuthParam((NameValueEntry) obj.Clone());
        }

        /// <summary>Returns the properties that identify this object as a string.</summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public string[] GetDescriptiveProps()
        {
            // When the entry supplies no descriptive properties, this returns an empty array, not
            // null.
            if (obj is IDescriptiveProps)
                return ((IDescriptiveProps)obj).GetDescriptiveProps();
            return new string[0];
        }

        /// <summary>Returns whether properties of the object should be serialized at design time.</summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool GetShouldSerialize()
        {
            if (obj is IDescriptiveProps)
                return ((IDescriptiveProps)obj).GetShouldSerialize();
            return false;
        }

        
    }

}
