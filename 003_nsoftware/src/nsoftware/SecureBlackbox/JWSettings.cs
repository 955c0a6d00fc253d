using System;

#pragma warning disable 1591

namespace nsoftware.SecureBlackbox {
	/// <summary>
	/// Public wrapper over the core settings store, turning core errors into
	/// SecureBlackboxException.
	/// </summary>
	public class JWSettings : System.ICloneable, System.IDisposable, Core.IDesignerProperties
	{
		private Core.JwsSettingsStore obj;
		public JWSettings () 
		{
			this.obj = new Core.JwsSettingsStore();
		}
		
		/// <summary>
		/// Wraps an existing store without copying it, so changes made here reach the component
		/// that owns that store.
		/// </summary>
		internal JWSettings(Core.JwsSettingsStore obj)
		{
			this.obj = obj;
		}

		internal Core.JwsSettingsStore Unwrap()
		{
			return this.obj;
		}

		/// <summary>
		/// The JSON header parameter used to specify the signing key ID (applies to JSON JWS encoding only).
		/// </summary>
		[System.ComponentModel.DefaultValue("kid")]
		public string KeyHeaderParams
		{
			get
			{
				try
				{
					return obj.GetKeyHeaderParams();
				}
				catch(Core.SecureBlackboxErrorBase __ex)
				{
					throw new SecureBlackboxException(__ex);
				}
			}
			set
			{
				try
				{
					obj.SetKeyHeaderParams(value);
				}
				catch(Core.SecureBlackboxErrorBase __ex)
				{
					throw new SecureBlackboxException(__ex);
				}
			}
		}

		/// <summary>
		/// The protected JSON header in JSON format (applies to JSON JWS encoding only).
		/// </summary>
		[System.ComponentModel.DefaultValue("")]
		public string ProtectedHeader
		{
			get
			{
				try
				{
					return obj.GetProtectedHeader();
				}
				catch(Core.SecureBlackboxErrorBase __ex)
				{
					throw new SecureBlackboxException(__ex);
				}
			}
			set
			{
				try
				{
					obj.SetProtectedHeader(value);
				}
				catch(Core.SecureBlackboxErrorBase __ex)
				{
					throw new SecureBlackboxException(__ex);
				}
			}
		}

		/// <summary>
		/// The unprotected JSON header in JSON format (applies to JSON JWS encoding only).
		/// </summary>
		[System.ComponentModel.DefaultValue("")]
		public string UnprotectedHeader
		{
			get
			{
				try
				{
					return obj.GetUnprotectedHeader();
				}
				catch(Core.SecureBlackboxErrorBase __ex)
				{
					throw new SecureBlackboxException(__ex);
				}
			}
			set
			{
				try
				{
					obj.SetUnprotectedHeader(value);
				}
				catch(Core.SecureBlackboxErrorBase __ex)
				{
					throw new SecureBlackboxException(__ex);
				}
			}
		}

		/// <summary>
		/// The unprotected JSON header parameters to use when hashing (applies to JSON JWS encoding only).
		/// </summary>
		[System.ComponentModel.DefaultValue("")]
		public string UnprotectedHeaderParams
		{
			get
			{
				try
				{
					return obj.GetUnprotectedHeaderParams();
				}
				catch(Core.SecureBlackboxErrorBase __ex)
				{
					throw new SecureBlackboxException(__ex);
				}
			}
			set
			{
				try
				{
					obj.SetUnprotectedHeaderParams(value);
				}
				catch(Core.SecureBlackboxErrorBase __ex)
				{
					throw new SecureBlackboxException(__ex);
				}
			}
		}

		/// <summary>
		/// After Dispose the wrapped store is null, so any further property access fails.
		/// </summary>
		public void Dispose()
		{
			if(this.obj != null && this.obj != null)
				((IDisposable)(this.obj)).Dispose();
			this.obj = null;
		}

		/// <summary>
		/// The clone wraps a copied store, so editing the clone does not change this instance.
		/// </summary>
		public Object Clone() 
		{
			return new JWSettings((Core.JwsSettingsStore)obj.CloneObject());
		}

		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public string[] GetDescriptiveProps()
		{
			return obj is Core.IDesignerProperties ? ((Core.IDesignerProperties)obj).GetDescriptiveProps() : new string[0];
		}

		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public bool GetShouldSerialize()
		{
			return (obj is Core.IDesignerProperties) && ((Core.IDesignerProperties)obj).GetShouldSerialize();
		}
	} // class JWSettings

} // namespace nsoftware.SecureBlackbox
