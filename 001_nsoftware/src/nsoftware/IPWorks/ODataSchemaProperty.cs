/*
 * Wraps a TypeUsage as ODataSchemaProperty, exposing read-only properties that each forward to one
 * TypeUsage method and rethrow NativeException as IPWorksException. Clone copies the inner object
 * and Dispose releases it. The IDescriptiveProps members delegate to the inner object when it
 * supports that interface.
 */
using System;
using System.ComponentModel;
using CertificateTools;


namespace nsoftware.IPWorks{
	[System.ComponentModel.TypeConverter(typeof(ExpandableObjectConverter))]
	public class ODataSchemaProperty: System.ICloneable, System.IDisposable, IDescriptiveProps {
		private TypeUsage obj;
    
		public ODataSchemaProperty() {
			this.obj = new TypeUsage();
		}

		/// <summary>
		/// Shares the given TypeUsage without copying it.
		/// </summary>
		internal ODataSchemaProperty(TypeUsage obj) {
			this.obj = obj;
		}
		
		internal TypeUsage Unwrap() { return obj; }
	
		[System.ComponentModel.DefaultValue("")]
		public string Attributes {
			get {
				try {
					return obj.GetAttributeText();
				}
				catch (NativeException e) {
					throw new IPWorksException(e);
				}
			}
		}

		[System.ComponentModel.DefaultValue("")]
		public string Description {
			get {
				try {
					return obj.GetLongDescription();
				}
				catch (NativeException e) {
					throw new IPWorksException(e);
				}
			}
		}

		[System.ComponentModel.DefaultValue(false)]
		public bool IsComplexType {
			get {
				try {
					// IsComplexType reads IsUserType; the attribute's default of false does not
					// set the value.
					return obj.IsUserType();
				}
				catch (NativeException e) {
					throw new IPWorksException(e);
				}
			}
		}

		[System.ComponentModel.DefaultValue("")]
		public string Name {
			get {
				try {
					return obj.GetName();
				}
				catch (NativeException e) {
					throw new IPWorksException(e);
				}
			}
		}

		[System.ComponentModel.DefaultValue(false)]
		public bool Nullable {
			get {
				try {
					return obj.IsNullable();
				}
				catch (NativeException e) {
					throw new IPWorksException(e);
				}
			}
		}

		[System.ComponentModel.DefaultValue("")]
		public string SchemaType {
			get {
				try {
					return obj.GetTypeName();
				}
				catch (NativeException e) {
					throw new IPWorksException(e);
				}
			}
		}

		[System.ComponentModel.DefaultValue("")]
		public string Summary {
			get {
				try {
					return obj.GetSummary();
				}
				catch (NativeException e) {
					throw new IPWorksException(e);
				}
			}
		}

		/// <summary>
		/// After Dispose, obj is null, so getters and Clone throw NullReferenceException, which is
		/// not translated to IPWorksException.
		/// </summary>
		public void Dispose() 
		{
			if (obj != null && obj is System.IDisposable) 
			{
				((System.IDisposable)obj).Dispose(); 
			}
			obj = null;
		}

		public Object Clone() {
			return new ODataSchemaProperty((TypeUsage)obj.Clone());
		}

		[System.ComponentModel.EditorBrowsable(EditorBrowsableState.Never)]
		public String[] GetDescriptiveProps() {
			if (obj is IDescriptiveProps) {
				return ((IDescriptiveProps)obj).GetDescriptiveProps();
			} else {
				// Returns an empty array here, and false from GetShouldSerialize, when TypeUsage
				// lacks IDescriptiveProps.
				return new string[0];
			}
		}

		[System.ComponentModel.EditorBrowsable(EditorBrowsableState.Never)]
		public bool GetShouldSerialize() {
			return ((obj is IDescriptiveProps) && ((IDescriptiveProps)obj).GetShouldSerialize());
		}
	}
}
