using System;
using System.ComponentModel;
using System.Security.Permissions;
using nsoftware.@async.IPWorks;

namespace nsoftware.@async.IPWorks {
    ///<summary>The S3Metadata type is used to store user defined metadata information about an object.</summary>
    public class S3Metadata: TlsHandshake.IDescriptor, ICloneable, IDisposable
    {
    

		/// <summary>
		/// Null after Dispose. From then on, Name, Value and Clone throw NullReferenceException
		/// rather than IPWorksException.
		/// </summary>
		private TlsHandshake.MetadataHeader obj;

        ///<summary> 
        ///  <para>Creates a new instance of this type.</para> 
        ///</summary>
        public S3Metadata() {
            obj = new TlsHandshake.MetadataHeader();
        }
        #pragma warning disable

		///<summary>This constructor is provided to allow simple setting of common S3 metadata properties during instantiation.</summary>
		public S3Metadata(string name, string value)
		{
			obj = new TlsHandshake.MetadataHeader(name, value);
		}
		#pragma warning restore

        /// <summary>
        /// Wraps the given header without copying it, so changes made here reach every holder of
        /// that instance.
        /// </summary>
        internal S3Metadata(TlsHandshake.MetadataHeader obj) {
            this.obj = obj;
        }

		internal TlsHandshake.MetadataHeader Unwrap() { return obj; }

        /// <summary>
        ///   <para>The key, or name, for this metadata item.</para>
        ///</summary>
        /// <remarks>
        ///  <para>A string specifying the metadata key or name.</para>
        ///</remarks>
        [DefaultValue("")]
        public string Name {
            get {
				// Only MailException is turned into IPWorksException; other exceptions pass
				// through. Value follows the same pattern.
				try{
					return obj.GetName();
				}catch(TlsHandshake.MailException ex){
					throw new IPWorksException((TlsHandshake.MailException) ex);
				}
            }
            set {
				try{
					obj.SetName(value);
				}
				catch(TlsHandshake.MailException ex){
					throw new IPWorksException((TlsHandshake.MailException) ex);
				}
            }
        }

        /// <summary>
        ///   <para>The value to be associated to the metadata key or name.</para>
        ///</summary>
        /// <remarks>
        ///  <para>A string specifying the value of the metadata item.</para>
        ///</remarks>
        [DefaultValue("")]
        public string Value {
            get {
				try{
					return obj.GetValue();
				}catch(TlsHandshake.MailException ex){
					throw new IPWorksException((TlsHandshake.MailException) ex);
				}
            }
            set {
				try{
					obj.SetValue(value);
				}
				catch(TlsHandshake.MailException ex){
					throw new IPWorksException((TlsHandshake.MailException) ex);
				}
            }
        }


		/// <summary>
		///  <para>Releases the wrapped metadata item.</para>
		/// </summary>
		public void Dispose() {
			// Disposes the header only when it implements IDisposable; a second call does nothing
			// because obj is null.
			if (obj != null && obj is System.IDisposable){
		        ((System.IDisposable) obj).Dispose();
			}
			obj = null;
		}
		/// <summary>
		///  <para>Returns a string array containing the properties of this class that are non-default and should be serialized.</para>
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public string[] GetDescriptiveProps()
		{
			if (obj is TlsHandshake.IDescriptor)
			{
				return (obj as TlsHandshake.IDescriptor).GetDescriptiveProps();
			}
			return new string[0];
		}
		/// <summary>
		///  <para>Returns true if the class has non-default properties that should be serialized.</para>
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool GetShouldSerialize()
		{
			return (obj is TlsHandshake.IDescriptor && (obj as TlsHandshake.IDescriptor).GetShouldSerialize());
		}


		/// <summary>
		///  <para>Copies all the property values of this S3Metadata to a new copy.</para>
		/// </summary>
		public object Clone()
		{
			// Wraps the header's clone, so the result holds a different internal instance.
			return new S3Metadata((TlsHandshake.MetadataHeader) obj.Clone());
		}

		
	}
}
